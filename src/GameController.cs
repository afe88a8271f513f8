/*
 * Runs the game flow through level selection, tutorial, countdown, play, death, goal and outro. It
 * reacts to events from the player, boulder and GUI components on the same object. Start connects
 * those events, builds the audio channels and then enters level selection, and each state method
 * resets or shows the pieces it needs. Update runs the pre-play countdown, averages the frame
 * rate, steps per-channel volume fades and passes level progress to the GUI.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameController : MonoBehaviour
{

	/// <summary>
	/// Of these states, only ReadyToPlay does any work of its own in Update.
	/// </summary>
	public enum State
	{
		LevelSelection,
		ReadyToPlay,
		Playing,
		Dead,
		Goal,
		Tutorial,
        Outro
	}

    public AudioClip levelSelectionMusic;
    public AudioClip inLevelMusic;
	public AudioClip winMusic;
	public AudioClip deathMusic;
	public AudioClip clickSound;
	public AudioClip rumbleRockSound;

    public AudioClip outroMusic;

    public AudioClip collectItemSound;

    public GameObject levelSelectPanel;

	public NewGUI newGui;
	public GameObject statusBar;

	public GameObject levelStartBox;
	public GameObject levelSuccessBox;
    public GameObject levelGameoverBox;

    public GameObject countdownText;

	public GameObject tutorial;

    public GameObject outro;

    public bool DebugModeOn = true;

    public float audioFadeSpeed = 5.0f;

    /// <summary>
    /// In seconds. Also used as the boulder's roll-in duration.
    /// </summary>
    public const float CountdownDuration = 2.0f;

    LevelLogic levelLogic;
	LevelRenderer levelRenderer;
	PlayerLogic player;
	BoulderLogic boulder;
	GameGuiManager gui;
	State state;

	/// <summary>
	/// Decremented every frame in every state, but only read in ReadyToPlay.
	/// </summary>
	float countdown = 0.0f;

    float currentFps = 0;
    float lastFpsSampleTime;
    int fpsSampleCount = 0;
    float accumulatedFpsSamples = 0.0f;
    public float Fps { get { return currentFps; } }

    /// <summary>
    /// Player x recorded at OnLastValidProgress. It is shown as progress once the player is falling
    /// or dead.
    /// </summary>
    float playerFinalProgress;
    int numCrystalsCollected;

    /// <summary>
    /// Count is not a channel; it sizes the per-channel arrays.
    /// </summary>
    enum AudioChannel { Music, PlayerEffects, UiOrItemEffects, RumbleRock, Count };
    enum AudioEffect { None, FadeIn, FadeOut };

    /// <summary>
    /// Parallel to audioEffects, both indexed by (int)AudioChannel.
    /// </summary>
    AudioSource[] audioChannels;
    AudioEffect[] audioEffects;

    public event LevelEndEventHandler OnLevelEnd;

    // Use this for initialization
    void Start()
	{
        // -1 leaves the frame rate to the platform default.
        Application.targetFrameRate = -1;

        audioChannels = new AudioSource[(int)AudioChannel.Count];
        audioEffects = new AudioEffect[(int)AudioChannel.Count];

        // Music reuses the AudioSource already on the object, and the other channels get new
        // components.
        audioChannels[(int)AudioChannel.Music] = gameObject.GetComponent<AudioSource>();

        for (int i = 1; i < (int)AudioChannel.Count; ++i)
        {
            audioChannels[i] = gameObject.AddComponent<AudioSource>();
        }

        for(int i=0;i<(int)AudioChannel.Count;++i)
        {
            audioChannels[i].playOnAwake = false;
            audioEffects[i] = AudioEffect.None;
        }
        levelLogic = GetComponent<LevelLogic>();

		player = GetComponent<PlayerLogic>();
        // The player plays its sounds on its own channel, so they don't cut off music or UI
        // sounds.
        player.audioSource = audioChannels[(int)AudioChannel.PlayerEffects];
        player.OnLastValidProgress += player_OnLastValidProgress;
		player.OnDeath += player_OnDeath;
		player.OnGoal += player_OnGoal;
        player.OnItemCollected += player_OnItemCollected;

		boulder = GetComponent<BoulderLogic>();
		boulder.OnRolledOut += boulder_OnRolledOut;

		levelRenderer = GetComponent<LevelRenderer>();

		gui = GetComponent<GameGuiManager>();
		gui.OnLevelSelected += gui_OnLevelSelected;
        gui.OnOutroClicked += gui_OnOutroClicked;

        fpsSampleCount = 0;
        accumulatedFpsSamples = 0.0f;
        lastFpsSampleTime = Time.time;

        newGui.RegisterCallback(this);

        LevelSelection();
	}

    // Update is called once per frame
    void Update()
	{
		countdown -= Time.deltaTime;

        // timeScale divided by the scaled deltaTime gives real frames per second: at timeScale 0.5
        // with a real frame of 0.02 s, deltaTime is 0.01 and the sample is 50.
        accumulatedFpsSamples += (Time.timeScale / Time.deltaTime);
        ++fpsSampleCount;

        // Publishes the average of the samples from each window of at least 0.1 s, then starts a
        // new window.
        if ((Time.time - lastFpsSampleTime) >= 0.1f)
        {
            currentFps = accumulatedFpsSamples / fpsSampleCount;

            accumulatedFpsSamples = 0.0f;
            fpsSampleCount = 0;

            lastFpsSampleTime = Time.time;
        }

        switch (state)
		{
			case State.LevelSelection:
			break;
			case State.ReadyToPlay:
            // Passes the remaining fraction, falling from 1 to 0 and clamped at 0.
            newGui.SetCountdown(Mathf.Max(countdown/CountdownDuration, 0.0f));
				if (countdown <= 0.0f)
				{
					// Runs once, because Play leaves the ReadyToPlay state.
					Play();
				}
			break;
			case State.Playing:
			break;
			case State.Dead:
			break;
			case State.Goal:
			break;
            case State.Tutorial:
                break;
		}

        for(int i=0;i<(int)AudioChannel.Count;++i)
        {
            switch(audioEffects[i])
            {
                case AudioEffect.FadeIn:
                {
                    AudioSource source = audioChannels[i];
                    // With audioFadeSpeed 5, a fade from 0 to full volume takes 0.2 s.
                    source.volume += (audioFadeSpeed*Time.deltaTime);

                    if(source.volume >= 1.0f)
                    {
                        source.volume = 1.0f;
                        audioEffects[i] = AudioEffect.None;
                    } 
                    break;
                }

                case AudioEffect.FadeOut:
                {
                    AudioSource source = audioChannels[i];
                    source.volume -= (audioFadeSpeed * Time.deltaTime);

                    if(source.volume <= 0.0f)
                    {
                        // Stops the channel without fading. The volume is left at zero or below,
                        // but playOnChannel sets it again on the next play.
                        stopChannel((AudioChannel)i, false);
                        audioEffects[i] = AudioEffect.None;
                    }
                    break;
                }
            }
        }

		// While alive, progress is capped at the goal. After falling or dying, the last valid
		// progress is shown.
		if (player.state != PlayerState.Falling && player.state != PlayerState.Dead)
		{
			gui.SetLevelProgress( Mathf.Min(player.position.x, levelLogic.Goal), levelLogic.Goal);
		} else
		{
			gui.SetLevelProgress( playerFinalProgress, levelLogic.Goal );
		}
    }

    public void gui_OnLevelSelected(int levelId)
    {
        levelSelectPanel.SetActive(false);
        newGui.levelID = levelId;
        statusBar.SetActive(true);
		playOnChannel(AudioChannel.UiOrItemEffects, clickSound, false, AudioEffect.None);
		levelLogic.LoadLevel(levelId);
		// Level 1 goes through the tutorial first, and gui_OnTutorialFinished then starts the
		// countdown.
		if (levelId == 1) {
			Tutorial ();
		} else {
			ReadyToPlay ();
		}
    }

    public void gui_OnTutorialFinished()
	{
		tutorial.SetActive(false);
		ReadyToPlay();
    }

    public void gui_OnRetryButtonClicked()
    {
        if(levelSuccessBox.activeSelf)
        {
            levelSuccessBox.SetActive(false);
        }

        if(levelGameoverBox.activeSelf)
        {
            levelGameoverBox.SetActive(false);
        }

        playOnChannel(AudioChannel.UiOrItemEffects, clickSound, false, AudioEffect.None);
        // Reloads the current level from scratch before the countdown.
        levelLogic.LoadLevel(levelLogic.LevelId);
        ReadyToPlay();
    }

    public void gui_OnNextLevelButtonClicked()
    {
        if (levelSuccessBox.activeSelf)
        {
            levelSuccessBox.SetActive(false);
        }

        if (levelGameoverBox.activeSelf)
        {
            levelGameoverBox.SetActive(false);
        }
        playOnChannel(AudioChannel.UiOrItemEffects, clickSound, false, AudioEffect.None);
        // The GUI and the level logic both move to the following level id.
        newGui.levelID = levelLogic.LevelId + 1;
        levelLogic.LoadLevel(levelLogic.LevelId + 1);
        ReadyToPlay();
    }

	public void gui_OnMenuButtonClicked()
	{
        playOnChannel(AudioChannel.UiOrItemEffects, clickSound, false, AudioEffect.None);
        LevelSelection();
	}

    public void gui_OnWinButtonClicked()
    {
        if(levelSuccessBox.activeSelf)
        {
            levelSuccessBox.SetActive(false);
        }

        StartCoroutine(ShowOutroGui());
        // The outro music plays once without looping.
        playOnChannel(AudioChannel.Music, outroMusic, false, AudioEffect.None);
    }

    void gui_OnOutroClicked(object sender, EventArgs e)
    {
        playOnChannel(AudioChannel.UiOrItemEffects, clickSound, false, AudioEffect.None);

        LevelSelection();
    }

    void LevelSelection()
    {
        if(levelSuccessBox.activeSelf)
        {
            levelSuccessBox.SetActive(false);
        }

        if(levelGameoverBox.activeSelf)
        {
            levelGameoverBox.SetActive(false);
        }

        newGui.ShowLevelSelection();
        levelSelectPanel.SetActive(true);
        statusBar.SetActive(false);
        state = State.LevelSelection;
		levelRenderer.enabled = false;
		playOnChannel(AudioChannel.Music, levelSelectionMusic, true, AudioEffect.None);
        // Playback starts 3.7 s into the clip.
        audioChannels[(int)AudioChannel.Music].time = 3.7f;
	}

    public void PlayLevelMusic()
    {
        playOnChannel(AudioChannel.Music, levelSelectionMusic, true, AudioEffect.None);
    }

    public void Tutorial()
	{
		state = State.Tutorial;
        player.Reset(true);
		boulder.Reset();
		levelRenderer.enabled = true;
		tutorial.SetActive(true);
	}

    /// <summary>
    /// The player is reset before the boulder because BoulderLogic.Reset reads the player's intro
    /// position, start position and speed.
    /// </summary>
    public void ReadyToPlay()
    {
        state = State.ReadyToPlay;
		player.Reset(true);
        player.Startup();
		boulder.Reset();
		boulder.RollIn(CountdownDuration);
		countdownText.SetActive(true);
		gui.SetLevelCountdown(1.0f);
        newGui.SetCountdown(1.0f);
		gui.SetLevelCrystalCount(0, levelLogic.TotalCrystals);
        newGui.SetStartImage(PlayerData.GetCollectedCrystalsForLevel(levelLogic.LevelId), levelLogic.TotalCrystals);
        levelStartBox.SetActive(true);
        levelRenderer.enabled = true;
        playOnChannel(AudioChannel.Music, inLevelMusic, true, AudioEffect.None);

		// The rumble starts at volume 0 and fades in through Update.
		playOnChannel(AudioChannel.RumbleRock, rumbleRockSound, true, AudioEffect.FadeIn);

		// The countdown matches the roll-in, so the boulder reaches the player as play starts.
		countdown = CountdownDuration;

		// The crystal count starts over on each attempt.
		numCrystalsCollected = 0;
	}

    public void Play()
    {
        state = State.Playing;

        countdownText.SetActive(false);
        levelStartBox.SetActive(false);
		player.Run();
		boulder.Roll();
        gui.ShowLevelGui();
    }

    /// <summary>
    /// Moves to the Goal state, saves unlock and crystal progress, rolls the boulder out and shows
    /// the success panel after a delay.
    /// </summary>
    void player_OnGoal(object sender, EventArgs e)
    {
        state = State.Goal;

        bool crystalProgressImproved = false;
        bool levelUnlocked = false;

		// Only clearing the furthest unlocked level raises PlayerLevel. The unlock is reported
		// only while the id is below LevelCount.
		if (PlayerData.PlayerLevel == levelLogic.LevelId)
		{
			PlayerData.SetPlayerLevel(levelLogic.LevelId + 1);

            if (levelLogic.LevelId < LevelLogic.LevelCount)
            {
                levelUnlocked = true;
            }
		}

		// Uses <=, so equalling the saved count also saves and reports an improvement.
		if (PlayerData.GetCollectedCrystalsForLevel(levelLogic.LevelId) <= numCrystalsCollected)
		{
			PlayerData.SaveCrystalsForLevel(levelLogic.LevelId, numCrystalsCollected, levelLogic.TotalCrystals);
            crystalProgressImproved = true;
		}
        boulder.Rollout();

        // A level counts as final when its id equals LevelCount.
        var wasFinalLevel = levelLogic.LevelId == LevelLogic.LevelCount;

        // The panel appears 1.7 s later, while the boulder rolls out and the win music plays.
        StartCoroutine(ShowLevelGoalGuiIn(1.7f, crystalProgressImproved, levelUnlocked, wasFinalLevel));
        playOnChannel(AudioChannel.Music, winMusic, false, AudioEffect.None);
    }

    void player_OnDeath(PlayerLogic sender, PlayerDeathType type)
    {
        state = State.Dead;
        playOnChannel(AudioChannel.Music, deathMusic, false, AudioEffect.None);
        // On death the rumble fades out. At the goal it stops at once when the boulder rolls out.
        stopChannel(AudioChannel.RumbleRock, true);
		boulder.RollAway();
        var wasFinalLevel = levelLogic.LevelId == LevelLogic.LevelCount;

        StartCoroutine(ShowLevelDeathGuiIn(1.7f, type, wasFinalLevel));
    }

    void player_OnLastValidProgress(object sender, EventArgs e)
    {
        playerFinalProgress = player.position.x;
    }

    void player_OnItemCollected(PlayerLogic player, LevelElementReference item)
    {
        if (item.Element.isCrystal)
        {
            ++numCrystalsCollected;
			gui.SetLevelCrystalCount(numCrystalsCollected, levelLogic.TotalCrystals);
            playOnChannel(AudioChannel.UiOrItemEffects, collectItemSound, false, AudioEffect.None);
        }
        // Every collected item is removed from the level by its StartX, whether or not it is a
        // crystal.
        levelLogic.RemoveItem(item.StartX);
    }

    void boulder_OnRolledOut(object sender, EventArgs e)
    {
        stopChannel(AudioChannel.RumbleRock, false);
    }

    IEnumerator ShowLevelGoalGuiIn(float seconds, bool crystalsImproved, bool levelUnlocked, bool wasFinalLevel)
    {
        // OnLevelEnd is raised as soon as the coroutine starts, before the delay.
        if(OnLevelEnd != null)
        {
            OnLevelEnd(levelLogic.LevelId, true, wasFinalLevel);
        }

        yield return new WaitForSeconds(seconds);

        levelSuccessBox.SetActive(true);
        newGui.LevelSuccess(numCrystalsCollected, levelLogic.TotalCrystals, crystalsImproved, levelUnlocked, wasFinalLevel);
    }

    IEnumerator ShowLevelDeathGuiIn(float seconds, PlayerDeathType type, bool wasFinalLevel)
    {
        if(OnLevelEnd != null)
        {
            OnLevelEnd(levelLogic.LevelId, false, wasFinalLevel);
        }

        yield return new WaitForSeconds(seconds);

        // The game-over panel is filled through newGui. Unlike the goal path, no box is activated
        // here.
        newGui.Gameover(playerFinalProgress, levelLogic.Goal, type);
    }

    IEnumerator ShowOutroGui()
    {
        levelRenderer.enabled = false; // hide renderer, to hide the scrolling background and player

        // Waits until the end of the frame before hiding the status bar and showing the outro.
        yield return new WaitForEndOfFrame();

        statusBar.SetActive(false);
        newGui.SetOutrotext();
        outro.SetActive(true);
    }

    public void HideOutro()
    {
        outro.SetActive(false);
        gui_OnMenuButtonClicked();
    }

    void playOnChannel(AudioChannel audioChannel, AudioClip clip, bool looping, AudioEffect effect)
    {
        // GetInt returns 0 when the "sound" key is missing, so sound plays by default. When the
        // value is not 0, nothing changes, including the pending effect.
        if (PlayerPrefs.GetInt("sound") == 0)
        {
            // A fade-in starts from silence, and every other play starts at full volume.
            audioChannels[(int)audioChannel].volume = effect == AudioEffect.FadeIn ? 0.0f : 1.0f;

            audioChannels[(int)audioChannel].clip = clip;

            audioChannels[(int)audioChannel].loop = looping;
            audioChannels[(int)audioChannel].Play();

            audioEffects[(int)audioChannel] = effect;
		}
    }

    void stopChannel(AudioChannel audioChannel, bool fade)
    {
        if(fade)
        {
            // A fading stop only marks the channel. Update lowers the volume and stops the channel
            // when it reaches zero.
            audioEffects[(int)audioChannel] = AudioEffect.FadeOut;
        }
        else
        {
            audioChannels[(int)audioChannel].Stop();
        }
    }
}
