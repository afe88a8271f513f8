/*
 * Runs the player as a per-frame state machine. Update moves x at the current speed and works out
 * y for jumps and falls, with y growing toward the floor (a jump goes negative). It then checks
 * LevelLogic cells for floor, obstacles and items, and raises OnItemCollected,
 * OnLastValidProgress, OnDeath and OnGoal. Touches and the A/S keys are read after the physics
 * step and become Jump, Slide and their release calls. LevelRenderer receives the position and
 * animation each frame. LevelRenderer and LevelLogic must sit on the same GameObject. Start calls
 * Reset(false) and Startup begins the intro run.
 */
using System;
using UnityEngine;

public delegate void PlayerDeathHandler(PlayerLogic player, PlayerDeathType type);
public delegate void PlayerCollectedItemHandler(PlayerLogic player, LevelElementReference item);

/// <summary>
/// Standing waits before the start and Intro is the speed-up run-in; Running, Jumping and Sliding
/// are the playable states; Falling leads to Dead.
/// </summary>
public enum PlayerState
{
    Standing,
    Intro,
    Running,
	Jumping,
	Sliding,
	Dead,
    Falling
}

public class PlayerLogic : MonoBehaviour
{
    public PlayerState state;
    public bool invincible;

	public AudioClip jumpLandSound;
	public AudioClip slideSound;
	public AudioClip fallSound;
	public AudioClip collideSound;
	public AudioClip[] jumpSounds;

	public float introSpeed = 5.0f;
	/// <summary>
	/// The inspector value is kept in endSpeed at Start; speed itself is changed during the intro
	/// and restored by Run.
	/// </summary>
	public float speed = 10.0f;
    public float startPositionX = 2.0f;
	/// <summary>
	/// Y grows toward the floor, so the negative pubJumpVel moves upward and the rise acceleration
	/// slows it. The hover acceleration applies after the apex while jump is held, and the stronger
	/// fall acceleration applies after JumpRelease.
	/// </summary>
	public float pubJumpYRiseAcc = 100.0f;
	public float pubJumpYHoverAcc = 20.0f;
	public float pubJumpYFallAcc = 150.0f;
	public float pubJumpVel = -20.0f;
	/// <summary>
	/// A slide lasts maxSlideSeconds unless released early; SlideRelease keeps it to at least
	/// minSlideSeconds.
	/// </summary>
	public float maxSlideSeconds = 1.0f;
	public float minSlideSeconds = 0.3f;
	
	[HideInInspector] public Vector3 position;
	[HideInInspector] public AudioSource audioSource;

	/// <summary>
	/// Start time of the intro, set by Startup; it drives the speed ramp.
	/// </summary>
	private float startTime = -1;
	[HideInInspector] public float introDuration;
	[HideInInspector] public float introPositionX;
	private float endSpeed;

	private float yVel;

	private float jumpYRiseAcc;
	private float jumpYFallAcc;
	private float slideCountdown;

	private LevelRenderer levelRenderer;
	private LevelLogic level;

	private bool wantSlide;
	private bool wantJump;
	private float wantJumpSince;
	
	private bool goalReached;

	private bool touchJump;
	private bool touchSlide;

	/// <summary>
	/// A jump pressed while airborne is kept and replayed on landing only if it is at most this
	/// old.
	/// </summary>
	public const float JumpTimingToleranceSec = 0.1f;

	private bool jumpRising;
	private float jumpStartTime;

    private PlayerDeathType deathType;
    public event EventHandler OnLastValidProgress;
    public event PlayerDeathHandler OnDeath;
    public event EventHandler OnGoal;
    public event PlayerCollectedItemHandler OnItemCollected;

    void Start()
	{
		levelRenderer = GetComponent<LevelRenderer>();
		level = GetComponent<LevelLogic>();

		if (audioSource == null) 
        {
			audioSource = GetComponent<AudioSource>();
		}

		position.x = startPositionX;
		endSpeed = speed;

		// Reset writes to levelRenderer, so the components must be fetched before it runs.
		Reset(false);
	}

    /// <summary>
    /// With intro set, the player is placed back by the distance a linear 2 s ramp from introSpeed
    /// to endSpeed covers. For example, with speeds 5 and 10 the average is 7.5, so 15 units, and
    /// introPositionX = 2 - 15 = -13.
    /// </summary>
    public void Reset(bool intro)
    {
        state = PlayerState.Standing;

        if (intro)
        {
            introDuration = 2.0f;
            introPositionX = startPositionX - (endSpeed + introSpeed) / 2.0f * introDuration;
        }
        else
        {
            introPositionX = startPositionX;
        }

        position = new Vector3(introPositionX, 0.0f);
        speed = endSpeed;

        levelRenderer.playerPosition = position;
        levelRenderer.playerAnimation = PlayerAnimation.Standing;

        wantSlide = false;
        wantJump = false;

        goalReached = false;
    }

    private void processInput()
    {
        // Input is ignored before the start, during the intro, while falling or dead, and after
        // the goal.
        if (state == PlayerState.Intro || state == PlayerState.Dead || state == PlayerState.Standing || state == PlayerState.Falling || goalReached)
        {
            return;
        }

        bool touchOnRightScreen = false;
        bool touchOnLeftScreen = false;
        for (int i = 0; i < Input.touches.Length; i++)
        {
            Touch touch = Input.touches[i];
            // Screen.width / 2 is integer division; a touch exactly on the centre line counts as
            // the left (slide) side.
            if (touch.position.x > Screen.width / 2)
            {
                touchOnRightScreen = true;
            }
            else
            {
                touchOnLeftScreen = true;
            }
        }

        // touchJump and touchSlide keep the previous frame's touch state, so a held touch triggers
        // Jump or Slide once and the release fires when the last touch lifts.
        if (touchOnRightScreen && !touchJump)
        {
            touchJump = true;
            Jump();
        }
        else if (!touchOnRightScreen && touchJump)
        {
            touchJump = false;
            JumpRelease();
        }

        if (touchOnLeftScreen && !touchSlide)
        {
            touchSlide = true;
            Slide();
        }
        else if (!touchOnLeftScreen && touchSlide)
        {
            touchSlide = false;
            SlideRelease();
        }

        // The A and S keys mirror the right and left touch halves.
        if (Input.GetKeyDown(KeyCode.A))
        {
            Jump();
        }
        if (Input.GetKeyUp(KeyCode.A))
        {
            JumpRelease();
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            Slide();
        }
        if (Input.GetKeyUp(KeyCode.S))
        {
            SlideRelease();
        }
    }

	/// <summary>
	/// Looks up the cell at row (int)y and column (int)x; both casts truncate toward zero. A cell
	/// without collision corners collides over its whole area.
	/// </summary>
	private LevelElementReference getCollidingElement(float x, float y)
    {
		LevelElementReference check = level.GetElementReference((Niveau)(int)y, (int)x);

		if (check == null)
        {
			return null;
		}

		Vector3[] corners = check.Element.collisionCorners;
		if (corners != null)
        {
			// The test point is made relative to the cell origin, in the same space as the
			// corners.
			Vector3 point = new Vector3(x - check.StartX, y - check.StartY);
			Vector3 edge;

			for (int i = 0; i < corners.Length - 1; i++)
            {
				edge = corners[i + 1] - corners[i];
				// Each edge is tested with the z part of a 2D cross product; a positive value on
				// any edge puts the point outside. The corners must therefore be ordered so that
				// inside points give zero or less on every edge, and points on an edge count as
				// hits.
				if (Vector3.Cross(edge, point - corners[i]).z > 0)
                {
					return null;
				}
			}

			// The closing edge from the last corner back to the first completes the polygon.
			edge = corners[0] - corners[corners.Length - 1];
			if (Vector3.Cross(edge, point - corners[corners.Length - 1]).z > 0)
            {
				return null;
			}
		}

		return check;
	}

	private LevelElementReference getCollidingItemElement(float x, float y)
    {
		// Only the column picks the item cell; y is checked against the item's own ItemY, not a
		// row.
		LevelElementReference check = level.GetElementReference(Niveau.Item, (int)x);

		if (check == null)
        {
			return null;
		}

		Vector3[] corners = check.Element.collisionCorners;
		if (corners != null)
        {
			Vector3 point = new Vector3(x - check.StartX, y - check.ItemY);
			Vector3 edge;

			for (int i = 0; i < corners.Length - 1; i++)
            {
				edge = corners[i + 1] - corners[i];
				if (Vector3.Cross(edge, point - corners[i]).z > 0)
                {
					return null;
				}
			}

			edge = corners[0] - corners[corners.Length - 1];
			if (Vector3.Cross(edge, point - corners[corners.Length - 1]).z > 0)
            {
				return null;
			}
		}
        else
        {
			// An item without corners occupies one unit of height: for example, 0 <= y - ItemY <
			// 1.
			float diff = y - check.ItemY;
			if (diff < 0 || diff >= 1)
            {
				return null;
			}
		}

		return check;
	}
	
	private void Update()
    {
		// Horizontal motion for the playable and falling states; Intro moves itself in its own
		// case with the ramped speed.
		if (state == PlayerState.Running || state == PlayerState.Jumping || state == PlayerState.Sliding || state == PlayerState.Falling)
        {
			position.x += Time.deltaTime * speed;
		}

		switch (state)
		{
		case PlayerState.Intro:
            {
			    // The speed ramps linearly from introSpeed to endSpeed over 2 s, matching the
			    // introDuration set in Reset. For example, at 1 s with speeds 5 and 10 it is 7.5.
			    float lerpVal = (Time.time - startTime) / 2.0f;
			    speed = (1 - lerpVal) * introSpeed + lerpVal * endSpeed;

			    position.x += Time.deltaTime * speed;
			    break;
            }
		case PlayerState.Running:
			checkGoal();
			break;
		case PlayerState.Jumping:

			float thisAcc;
			if (jumpRising)
            {
				thisAcc = jumpYRiseAcc;
			}
            else
            {
				thisAcc = jumpYFallAcc;
			}
			
			float newYVel = yVel + thisAcc * Time.deltaTime;

			float vDur = Time.deltaTime;
			// When this step would pass the apex, the frame is rebuilt exactly: y snaps to the
			// apex height and yVel to 0, and only the time since the apex is integrated with the
			// fall acceleration. With -20 and 100, the rise takes 0.2 s and the apex is (-20 + 10)
			// * 0.2 = -2. A frame at 0.21 s then applies 0.01 s of falling.
			if (jumpRising && newYVel > 0)
            {
				float riseDurToZero = pubJumpVel / -pubJumpYRiseAcc;
				
				float expectedNow = Time.time - (jumpStartTime + riseDurToZero);
				jumpRising = false;

				vDur = expectedNow;
				thisAcc = jumpYFallAcc;

				yVel = 0.0f;
				position.y = (pubJumpVel + pubJumpYRiseAcc * riseDurToZero * 0.5f) * riseDurToZero;
			}

			// Constant-acceleration step: displacement = (v + a*dt/2)*dt.
			position.y += (yVel + thisAcc * vDur * 0.5f) * vDur;
			yVel += thisAcc * vDur;

			checkGoal();
			break;
		case PlayerState.Sliding:
			slideCountdown -= Time.deltaTime;
			if (slideCountdown <= 0)
            {
				Run();
			}

			checkGoal();
			break;
		case PlayerState.Falling:

			// A falling player dies once y passes half a unit below floor level, while x keeps
			// advancing through the first block.
			if (position.y > 0.5f)
            {
				Die(PlayerDeathType.Falling);
			} else {
				position.y += (yVel + pubJumpYHoverAcc * Time.deltaTime) * Time.deltaTime;
				yVel += pubJumpYHoverAcc * Time.deltaTime;
			}
			break;
        case PlayerState.Dead:
            // Only a falling death keeps moving so the body drops out of view; a collision death
            // stops in place.
            if (deathType == PlayerDeathType.Falling)
            {
                position.x += Time.deltaTime * speed;
                position.y += (yVel + pubJumpYHoverAcc * Time.deltaTime) * Time.deltaTime;
                yVel += pubJumpYHoverAcc * Time.deltaTime;
            }
            break;
        }

        if (state != PlayerState.Dead)
        {
            // If the cell under the player gives no footing, the cell half a unit ahead is also
            // tried so gaps are not hit too soon.
            LevelElementReference floor = getCollidingElement(position.x, (int)Niveau.Floor);
		    if (floor == null || !floor.Element.isCarrying || floor.Element.isKilling)
            {
			    floor = getCollidingElement(position.x + 0.5f, (int)Niveau.Floor);
		    }

		    // Both obstacle rows are probed 0.2 ahead, in fixed rows rather than at the player's
		    // y; the states checked below decide whether a jump or slide clears them.
		    LevelElementReference lowObstacle = getCollidingElement(position.x + 0.2f, (int)Niveau.FloorObstacle);
		    LevelElementReference highObstacle = getCollidingElement(position.x + 0.2f, (int)Niveau.CeilingObstacle0);

		    LevelElementReference item = null;

		    // x is swept from 0.7 ahead back over the distance covered this frame, so long frames
		    // do not skip items. At each x, points from position.y + 2 are stepped by 0.2 up to
		    // itemTestHeight, and the exact end point is also tested. Nothing here removes an
		    // item, so the same item can be reported several times in one frame and over later
		    // frames.
		    float itemTestHeight = state == PlayerState.Sliding ? 0.75f : 1.1f;
		    for (float xTest = 0.7f; xTest > -Time.deltaTime * speed; xTest -= 0.1f)
            {
			    for (float yTest = 0.0f; yTest < itemTestHeight; yTest += 0.2f)
                {
				    item = getCollidingItemElement(position.x + xTest, position.y + 2f - yTest);
                    if(item != null && OnItemCollected != null)
                        OnItemCollected(this, item);
			    }
			    
			    item = getCollidingItemElement(position.x + xTest, position.y + 2f - itemTestHeight);
                if(item != null && OnItemCollected != null)
                    OnItemCollected(this, item);
		    }

		    // Killing floor cells hurt only a player on the ground; a jump passes over them.
		    if (floor != null && floor.Element.isKilling && !goalReached && !invincible) 
            {
			    if (state == PlayerState.Running || state == PlayerState.Sliding) 
                {
				    GetPierced();
                    return;
			    }
		    }

		    if (floor != null && floor.Element.isCarrying)
            {
			    // Landing happens when a jump reaches floor level over a carrying cell. Run puts y
			    // back to 0, then a buffered slide is preferred, then a buffered jump if it is
			    // recent enough; otherwise the landing sound plays.
			    if (state == PlayerState.Jumping && position.y >= 0)
                {
				    Run();

				    if (wantSlide)
                    {
					    Slide();
				    }
                    else if (wantJump && Time.time - wantJumpSince < JumpTimingToleranceSec)
                    {
					    Jump();
				    }
                    else
                    {
					    playSound(jumpLandSound);
				    }
			    }
		    }
            else if (!goalReached && !invincible)
            {
			    // With no carrying floor, the player falls unless airborne in a jump (y < 0), so
			    // jumps can clear gaps; goal or invincibility prevents the fall.
			    if ((state == PlayerState.Running || state == PlayerState.Sliding || (state == PlayerState.Jumping && position.y >= 0)))
                {
				    Fall();
                    return;
			    }
		    }

		    if (lowObstacle != null && lowObstacle.Element.isKilling && !goalReached && !invincible)
            {
			    // A low obstacle also hits a jumping player who is less than one unit above the
			    // floor.
			    if (state == PlayerState.Running || state == PlayerState.Sliding || (state == PlayerState.Jumping && position.y > -1.0f))
                {
				    HitLowObstacle();
                    return;
			    }
            }

		    if (highObstacle != null && highObstacle.Element.isKilling && !goalReached && !invincible)
            {
            
			    // High obstacles hit running and jumping players; sliding passes under them.
			    if (state == PlayerState.Running || (state == PlayerState.Jumping))
                {
				    HitHighObstacle();
                    return;
			    }
		    }
        }

		// Every death or fall path above returns early, so the renderer position and input are
		// skipped for that frame.
		levelRenderer.playerPosition = position;
		processInput();
	}

	/// <summary>
	/// Called only from Running, Jumping and Sliding; goalReached makes OnGoal fire once.
	/// </summary>
	private void checkGoal()
    {
		if (goalReached)
        {
			return;
		}

		if (position.x >= level.Goal)
        {
			Goal();
			return;
		}

	}

	/// <summary>
	/// OnLastValidProgress is raised before OnDeath so listeners can record progress first.
	/// </summary>
	private void HitHighObstacle()
    {
        if (OnLastValidProgress != null)
            OnLastValidProgress(this, null);
		
		Die(PlayerDeathType.Overran);
	}

	/// <summary>
	/// Same order as HitHighObstacle: progress event, then a collision death.
	/// </summary>
	private void HitLowObstacle()
    {
        if (OnLastValidProgress != null)
            OnLastValidProgress(this, null);

        Die(PlayerDeathType.Overran);
	}

	/// <summary>
	/// A killing floor cell gives a collision-type death, not a falling one.
	/// </summary>
	private void GetPierced()
    {
        if (OnLastValidProgress != null)
            OnLastValidProgress(this, null);

        Die(PlayerDeathType.Overran);
	}

	/// <summary>
	/// Repeat calls do nothing. A sliding pose is kept, and death comes later in Update once y
	/// passes 0.5. yVel carries on from its current value.
	/// </summary>
	public void Fall()
    {
		if (state == PlayerState.Falling)
        {
			return;
		}

		state = PlayerState.Falling;
        if (levelRenderer.playerAnimation !=  PlayerAnimation.Sliding)
            levelRenderer.playerAnimation = PlayerAnimation.JumpingOrFalling;

        if (OnLastValidProgress != null)
            OnLastValidProgress(this, null);
	}

	/// <summary>
	/// OnDeath is raised before the state changes, so handlers still see the player's previous
	/// state.
	/// </summary>
	public void Die(PlayerDeathType deathType)
    {
        if (OnDeath != null)
            OnDeath(this, deathType);

		state = PlayerState.Dead;
        this.deathType = deathType;

        if (deathType == PlayerDeathType.Falling)
        {
            levelRenderer.playerAnimation = PlayerAnimation.DeadFalling;
            playSound(fallSound);
		}
        else
        {
			levelRenderer.playerAnimation = PlayerAnimation.DeadColliding;
			playSound(collideSound);
		}


	}

	/// <summary>
	/// Repeat calls during the intro are ignored so startTime is not restarted.
	/// </summary>
	public void Startup()
    {
		if (state == PlayerState.Intro)
        {
			return;
		}

		state = PlayerState.Intro;
		startTime = Time.time;

		position.y = 0;
		yVel = 0;
		slideCountdown = 0;

		levelRenderer.playerAnimation = PlayerAnimation.Running;
	}
	
	/// <summary>
	/// Restoring speed to endSpeed ends the intro ramp; y and the slide timer go back to ground
	/// values.
	/// </summary>
	public void Run()
    {
		if (state == PlayerState.Running)
        {
			return;
		}

		speed = endSpeed;
		state = PlayerState.Running;
		position.y = 0;
		yVel = 0;
		slideCountdown = 0;

		levelRenderer.playerAnimation = PlayerAnimation.Running;
	}

	/// <summary>
	/// Event first, then the flag; the flag stops input and all hazard checks, but the player keeps
	/// moving.
	/// </summary>
	public void Goal()
    {
        if (OnGoal != null)
            OnGoal(this, null);

		goalReached = true;
	}

	/// <summary>
	/// During a jump the request is only buffered with its time for the landing check in Update. A
	/// new jump starts from floor level with the hover acceleration for the descent. Random.Range
	/// with ints excludes the upper bound, so any jump sound can be picked.
	/// </summary>
	public void Jump()
    {
		if (state == PlayerState.Jumping)
        {
			wantJump = true;
			wantJumpSince = Time.time;
			return;
		}

		state = PlayerState.Jumping;
		wantJump = false;
		position.y = 0;
		yVel = pubJumpVel;
		jumpRising = true;

		jumpStartTime = Time.time;

		jumpYRiseAcc = pubJumpYRiseAcc;
		jumpYFallAcc = pubJumpYHoverAcc;

		levelRenderer.playerAnimation = PlayerAnimation.JumpingOrFalling;
		
		if (jumpSounds.Length > 0)
        {
			playSound(jumpSounds[UnityEngine.Random.Range(0, jumpSounds.Length)]);
		}
	}

	/// <summary>
	/// Clears any buffered jump and makes the descent after the apex use the stronger fall
	/// acceleration; the rise itself is unchanged.
	/// </summary>
	public void JumpRelease()
    {
		wantJump = false;
		
		if (state != PlayerState.Jumping)
        {
			return;
		}

		jumpYFallAcc = pubJumpYFallAcc;
	}

	/// <summary>
	/// A slide asked for mid-air is remembered and done on landing.
	/// </summary>
	public void Slide()
    {
		if (state == PlayerState.Sliding)
        {
			return;
		}
		else if (state == PlayerState.Jumping)
        {
			wantSlide = true;
			return;
		}

		state = PlayerState.Sliding;
		wantSlide = false;
		position.y = 0;
		yVel = 0;
		slideCountdown = maxSlideSeconds;

		levelRenderer.playerAnimation = PlayerAnimation.Sliding;
		playSound(slideSound);
	}

	/// <summary>
	/// Taking away max - min from the countdown gives a minimum slide length. With 1 and 0.3, a
	/// release at 0.1 s leaves 0.9 - 0.7 = 0.2, so the slide ends at 0.3 s; a release at 0.5 s
	/// leaves -0.2, so it ends on the next frame.
	/// </summary>
	public void SlideRelease()
    {
		wantSlide = false;
		if (state != PlayerState.Sliding)
        {
			return;
		}

		slideCountdown -= (maxSlideSeconds - minSlideSeconds);
	}

    /// <summary>
    /// Plays only when the "sound" key is 0 (not muted); each clip replaces whatever the shared
    /// source was playing.
    /// </summary>
    private void playSound(AudioClip clip)
    {
        if (PlayerPrefs.GetInt("sound") == 0)
        {
            if (audioSource != null)
            {
                audioSource.clip = clip;
                audioSource.Play();
            }
        }
        
    }
}
