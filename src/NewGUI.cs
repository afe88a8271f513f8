/*
 * Drives the menu and in-level screens: it fills the level-selection buttons from PlayerData, sets
 * up the level-start and success panels, and shows the game-over panel, sometimes after a video
 * ad. It also runs the outro text delay, the sound toggle and a seconds timer. The "sound"
 * PlayerPrefs key is shared with PlayerLogic: 1 means muted and 0 means sound on. RegisterCallback
 * must run before HideOutroText, and before ToggleSound unmutes, because both call into the
 * GameController. The "deaths" key counts deaths between ads.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Analytics;
using System.Collections.Generic;
using System;
using UnityEngine.Advertisements;

public class NewGUI : MonoBehaviour
{
    public Button[] levels;
    public GameObject[] frames;
    public Sprite locked;
    public Sprite newLevel;
    public Sprite[] levelSprites;
    public Image levelStartImage;
    public TextMeshProUGUI levelStartTitle;
    public TextMeshProUGUI levelStartArtifact;
    public TextMeshProUGUI levelStartCrystals;
    public TextMeshProUGUI countdownText;
    public TextMeshProUGUI tutorialLeft;
    public TextMeshProUGUI tutorialRight;
    public TextMeshProUGUI outroSubText;
    public TextMeshProUGUI outroMiddleText;
    public TextMeshProUGUI timerText;
    public Button outroBtn;
    public GameObject gameOverPanel;
    public FillLevelGoal levelGoal;
    public FillGameover gameover;
    /// <summary>
    /// The 1-based id of the current level, read by the start, success and game-over methods; it
    /// must be set before they run.
    /// </summary>
    public int levelID = -1;
    public int deathsToAd;
    public AudioSource soundMusic;
    public GameObject[] soundIcons;
    public GameObject settingsPanel;
    private GameController gameController;
    private float timeToNextSecond = 1f;
    private TimeSpan timer;


    void Start ()
    {
        // Restores the muted state saved by ToggleSound; soundIcons[0] is the sound-on icon and
        // soundIcons[1] is the muted icon.
        if(PlayerPrefs.GetInt("sound") == 1)
        {
            soundMusic.volume = 0;
            soundIcons[0].SetActive(false);
            soundIcons[1].SetActive(true);
        }
        timer = new TimeSpan();
    }

    public void RegisterCallback(GameController callback)
    {
        gameController = callback;
    }

    public void ShowLevelSelection()
    {
        // Level ids are 1-based, so button index i-1 is level i; frames and levelSprites need at
        // least as many entries as levels.
        int i = 1;
        foreach (Button level in levels)
        {
            level.GetComponentInChildren<TextMeshProUGUI>().text = PlayerData.GetCollectedCrystalsForLevel(i) + "/" + PlayerData.GetTotalCrystalsForLevel(i);
            frames[i - 1].SetActive(false);
            // Levels above PlayerLevel show as locked and the current level uses the newLevel
            // sprite. Finished levels show their own sprite, plus a frame when every crystal was
            // collected; a finished level with no saved counts reads 0/0 and also gets the frame.
            if (PlayerData.PlayerLevel < i)
            {
                level.GetComponent<Image>().sprite = locked;
            }
            else if (PlayerData.PlayerLevel == i)
            {
                level.GetComponent<Image>().sprite = newLevel;
            }
            else
            {
                level.GetComponent<Image>().sprite = levelSprites[i - 1];
                if (PlayerData.GetTotalCrystalsForLevel(i) == PlayerData.GetCollectedCrystalsForLevel(i))
                    frames[i - 1].SetActive(true);
            }
            i++;
        }
        tutorialLeft.text = Localisation.GetLocaText("level/helpSlide");
        tutorialRight.text = Localisation.GetLocaText("level/helpJump");
        outroSubText.text = Localisation.GetLocaText("game/gameOver1");
    }
    public void SetOutrotext()
    {
        StartCoroutine(ShowOutroText());
    }

    /// <summary>
    /// The outro button stays disabled and the middle text blank for six seconds before the second
    /// outro line appears.
    /// </summary>
    IEnumerator ShowOutroText()
    {
        outroBtn.enabled = false;
        outroMiddleText.text = string.Empty;
        yield return new WaitForSeconds(6.0f);
        outroBtn.enabled = true;
        outroMiddleText.text = Localisation.GetLocaText("game/gameOver2");
    }

    public void HideOutroText()
    {
        gameController.HideOutro();
    }

    public void SetStartImage(int collectedCrystals, int totalCrystals)
    {
        // For a levelID above PlayerLevel neither branch runs, so the image keeps its previous
        // sprite.
        if (levelID < PlayerData.PlayerLevel)
        {
            levelStartImage.sprite = levelSprites[levelID - 1];
        }
        else if (levelID == PlayerData.PlayerLevel)
        {
            levelStartImage.sprite = newLevel;
        }

        levelStartArtifact.text = Localisation.GetLocaText("artifact/" + levelID);
        levelStartTitle.text = Localisation.GetLocaText("level/goal");
        // The localised text's %collected% and %total% markers are filled with the counts.
        levelStartCrystals.text = Localisation.GetLocaText("level/finalCrystals", new Placeholder { Name = "%collected%", Value = collectedCrystals.ToString() },
                                                                                  new Placeholder { Name = "%total%", Value = totalCrystals.ToString() });
    }
    public void LevelSuccess(int collectedCrystals, int totalCrystals, bool crystalsImproved, bool showLevelUnlock, bool wasFinalLevel)
    {
        AnalyticsEvent.Custom("level_won", new Dictionary<string, object>
        { { "level", levelID },
          { "crystals", collectedCrystals },
        });
        
        levelGoal.Fill(collectedCrystals, totalCrystals, crystalsImproved, showLevelUnlock, wasFinalLevel, levelSprites[levelID - 1] ,levelID);
    }
    public void Gameover(float progress, float total, PlayerDeathType type)
    {
        gameover.Fill(progress, total, type);
        // Only deaths on levels above 2 count toward the ad.
        if (levelID > 2)
        {
            PlayerPrefs.SetInt("deaths", PlayerPrefs.GetInt("deaths") + 1);
        }
        
        // Once the death count reaches deathsToAd and the video placement is ready, the ad plays
        // first and the panel opens from HandleShowResult; otherwise the panel opens at once.
        if (PlayerPrefs.GetInt("deaths") >= deathsToAd && Advertisement.IsReady("video"))
        {
            ShowOptions options = new ShowOptions();

            options.resultCallback = HandleShowResult;
            Advertisement.Show("video", options);
        }

        else
        {
            gameOverPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Every ad result, whether finished, skipped or failed, resets the death counter and then
    /// shows the game-over panel.
    /// </summary>
    private void HandleShowResult(ShowResult result)
    {
        PlayerPrefs.SetInt("deaths", 0);
        gameOverPanel.SetActive(true);
    }


    /// <summary>
    /// Maps setTo from 0 to 1 onto the digits 1 to 3, truncating: 0 gives 1, 0.5 gives int(2.4995)
    /// = 2, and 1 gives int(3.999) = 3.
    /// </summary>
    public void SetCountdown(float setTo)
    {
        int res = (int)((setTo * 2.999f) + 1f);
        countdownText.text = res.ToString();
    }

    /// <summary>
    /// Unmuting also restarts the level music through the registered GameController.
    /// </summary>
    public void ToggleSound()
    {
        if(PlayerPrefs.GetInt("sound") == 0)
        {
            PlayerPrefs.SetInt("sound", 1);
            soundIcons[0].SetActive(false);
            soundIcons[1].SetActive(true);
            soundMusic.volume = 0;
        }
        else
        {
            PlayerPrefs.SetInt("sound", 0);
            soundIcons[0].SetActive(true);
            soundIcons[1].SetActive(false);
            soundMusic.volume = 1;
            gameController.PlayLevelMusic();
        }
    }
    /// <summary>
    /// Only visibility changes; Update keeps counting while the text is hidden.
    /// </summary>
    public void ToggleTimer()
    {
        if (timerText.gameObject.activeSelf)
        {
            timerText.gameObject.SetActive(false);
        }
        else
        {
            timerText.gameObject.SetActive(true);
        }
    }
    public void ShowSettings()
    {
        settingsPanel.SetActive(true);
    }
    public void HideSettings()
    {
        settingsPanel.SetActive(false);
    }

    /// <summary>
    /// Opens the studio's social page in the system browser.
    /// </summary>
    public void VisitFacebook()
    {
        Application.OpenURL("https://www.facebook.com/ExampleStudio/");
    }
    /// <summary>
    /// Opens the game's privacy policy page in the system browser.
    /// </summary>
    public void VisitPrivacyPolicy()
    {
        Application.OpenURL("https://legal.studio.example/en_US/privacy/crystalrunner");
    }

    /// <summary>
    /// Counts whole seconds: when the countdown runs out it adds exactly one second and resets to
    /// 1, so any overshoot is dropped. A 1.3 s frame still adds only 1 s. TimeSpan.ToString shows
    /// the value as hh:mm:ss.
    /// </summary>
    void Update () {
        timeToNextSecond -= Time.deltaTime;
        if(timeToNextSecond <= 0)
        {
            timer = timer.Add(TimeSpan.FromSeconds(1));
            timerText.text = timer.ToString();
            timeToNextSecond = 1f;
        }
	}
}
