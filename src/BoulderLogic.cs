/*
 * Moves the boulder and the level's scroll offset with a small state machine, writing both
 * straight into the LevelRenderer each frame. Callers step it through Wait, RollIn, Roll, Rollout
 * and RollAway with the public methods. Reset goes back to Wait and takes start positions and
 * speed from the PlayerLogic on the same object. In Rollout the boulder and the scroll slow down
 * to rest, and OnRolledOut is raised when the boulder stops.
 */
using UnityEngine;
using System;

public class BoulderLogic : MonoBehaviour
{
    public event EventHandler OnRolledOut;

    public float boulderBrakeAccel = 8.0f;
    public float scrollEaseOutAccel = 12.0f;
    public bool letScrollEaseOut;

    BoulderState state;
    LevelRenderer levelRenderer;
    PlayerLogic player;

    float xVel;
    float xVelCamera;
    float scrollXVel;
    float rollinDuration;
    /// <summary>
    /// Stays -1 until RollIn records the time the roll-in started.
    /// </summary>
    float startTime = -1.0f;

    // Use this for initialization
    void Start()
    {
        levelRenderer = GetComponent<LevelRenderer>();
        player = GetComponent<PlayerLogic>();
        Reset();
    }

    // Update is called once per frame
    void Update()
    {
        switch (state)
        {
            case BoulderState.Wait:
                break;
            case BoulderState.RollIn:
                float elapsed = Time.time - startTime;
                // t runs from 0 to 1 over rollinDuration and is not clamped, so it keeps growing
                // if RollIn lasts longer than that.
                float t = elapsed / rollinDuration;
                // Linear blend from 5 units behind the player at t = 0 to the player's x at t = 1;
                // a player at 20 with t = 0.5 gives 17.5.
                levelRenderer.boulderPosition.x = t * player.position.x + (1.0f - t) * (player.position.x - 5.0f);
                break;
            case BoulderState.Roll:
                xVel = player.speed;
                levelRenderer.boulderPosition.x += Time.deltaTime * xVel;

                // The scroll only follows the boulder forward and is never pulled back.
                if (levelRenderer.scrollX <= levelRenderer.boulderPosition.x)
                {
                    levelRenderer.scrollX = levelRenderer.boulderPosition.x;
                }
                break;
            case BoulderState.Rollout:
                levelRenderer.boulderPosition.x += Time.deltaTime * xVel;
                if (letScrollEaseOut)
                {
                    levelRenderer.scrollX += Time.deltaTime * scrollXVel;
                }
                else
                {
                    levelRenderer.scrollX = levelRenderer.boulderPosition.x;
                }
                // With the default 8 per second squared, a boulder moving at 4 comes to rest after
                // 0.5 s.
                xVel -= boulderBrakeAccel * Time.deltaTime;
                scrollXVel -= scrollEaseOutAccel * Time.deltaTime;

                // When the boulder stops, its speed is clamped to zero and OnRolledOut is raised.
                if (xVel < 0)
                {
                    xVel = 0;

                    if (OnRolledOut != null)
                    {
                        OnRolledOut(this, null);
                    }
                }
                if (scrollXVel < 0)
                {
                    scrollXVel = 0;
                }
                break;
            // The boulder keeps a constant speed while the scroll slows down, so the boulder pulls
            // ahead of the view.
            case BoulderState.RollAway:
                levelRenderer.boulderPosition.x += Time.deltaTime * xVel;
                levelRenderer.scrollX += Time.deltaTime * scrollXVel;

                scrollXVel -= scrollEaseOutAccel * Time.deltaTime;

                if (scrollXVel < 0)
                {
                    scrollXVel = 0;
                }
				break;
        }
    }

    /// <summary>
    /// Relies on Start having found the LevelRenderer and PlayerLogic. Both velocities start at the
    /// player's speed.
    /// </summary>
    public void Reset()
    {
        state = BoulderState.Wait;
        levelRenderer.boulderPosition = new Vector3(player.introPositionX, 0, 0);
        levelRenderer.scrollX = player.startPositionX;
        xVel = player.speed;
        scrollXVel = player.speed;
    }

    public void RollIn(float duration)
    {
        // Repeated calls during a roll-in do not restart the timer.
        if (state == BoulderState.RollIn)
            return;

        state = BoulderState.RollIn;
        startTime = Time.time;
        rollinDuration = duration;
    }

    public void Roll()
    {
        state = BoulderState.Roll;
    }

    public void Rollout()
    {
        state = BoulderState.Rollout;
    }

    public void RollAway()
    {
        state = BoulderState.RollAway;
    }
}
