/*
 * Plays the game end to end through the GameTest base. Each test sets saved progress in PlayerData
 * or PlayerPrefs, calls Start, then feeds clicks, keys, touches and waits through Play and
 * WaitFor. It then checks the resulting panels, texts, music and player state, looked up by name
 * through Panel and Text. Together the tests follow the menu, tutorial, countdown, run, death or
 * goal, the follow-up panels and the way back to the menu. The last ones cover settings, what
 * reaches the PlayerPrefs file, the drawing order within a frame and how layout and resolutions
 * follow the screen size.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test a job of the game, played from the example's scene as a player would.
/// </summary>
public class JobTests : GameTest
{
    [Fact]
    public void MenuShowsSavedProgressAndPlaysItsMusic()
    {
        // SaveCrystalsForLevel takes the level, the collected count and the total, as the texts
        // 5/5 and 1/4 below show.
        PlayerData.SetPlayerLevel(3);
        PlayerData.SaveCrystalsForLevel(1, 5, 5);
        PlayerData.SaveCrystalsForLevel(2, 1, 4);
        Start();

        Assert.Equal("5/5", Text("levelSelectPanel", "Level1Text"));
        Assert.Equal("1/4", Text("levelSelectPanel", "Level2Text"));
        // At player level 3, levels 1 and 2 show their own sprites, level 3 shows newLevel and the
        // two beyond it are locked.
        Assert.Equal(new[] { "level1", "level2", "newLevel", "locked", "locked" }, scene.Gui.levels.Select(level => level.GetComponent<Image>().sprite.name));
        Assert.Equal(new[] { true, false, false, false, false }, scene.Gui.frames.Select(frame => frame.activeSelf));
        Assert.Equal("levelSelectionMusic", Music.clip.name);
        Assert.True(Music.isPlaying);
        Assert.StartsWith("Press S", scene.Gui.tutorialLeft.text);
    }

    [Fact]
    public void PickingALevelLoadsItAndShowsTheStatusBar()
    {
        PlayerData.SetPlayerLevel(2);
        Start();
        // Unlike level 1, level 2 opens its start box at once with the tutorial hidden.
        Play("click 2");

        Assert.Equal(2, scene.Camera.GetComponent<LevelLogic>().LevelId);
        Assert.False(Panel("levelSelectPanel").activeSelf);
        Assert.True(Panel("statusBar").activeSelf);
        Assert.True(Panel("levelStartBox").activeSelf);
        Assert.False(Panel("tutorial").activeSelf);
    }

    [Fact]
    public void TutorialExplainsTheKeysAndAClickStartsTheCountdown()
    {
        Start();
        // With no saved progress, level 1 opens the tutorial first and holds back the start box
        // until the tutorial is clicked.
        Play("click 1");
        Assert.True(Panel("tutorial").activeSelf);
        Assert.False(Panel("levelStartBox").activeSelf);
        Assert.Contains("slide", Text("tutorial", "TutorialLeft"));
        Assert.Contains("jump", Text("tutorial", "TutorialRight"));

        Play("click tutorial");
        Assert.False(Panel("tutorial").activeSelf);
        Assert.True(Panel("levelStartBox").activeSelf);
    }

    [Fact]
    public void CountdownShowsTheStartBoxAndRunsThreeTwoOne()
    {
        PlayerData.SetPlayerLevel(2);
        PlayerData.SaveCrystalsForLevel(2, 4, 9);
        Start();
        Play("click 2");

        Assert.Equal("Find the artifact", Text("levelStartBox", "Title"));
        Assert.Equal(Localisation.GetLocaText("artifact/2"), Text("levelStartBox", "ArtifactText"));
        // The start box shows the saved record of 4 of 9 and the level's artifact text from
        // Localisation.
        Assert.Equal("4 / 9 crystals", Text("levelStartBox", "Crystals"));
        Assert.Equal("newLevel", scene.Gui.levelStartImage.sprite.name);
        // The countdown reads 3 at once, 2 after 1 s and 1 after 1.9 s. The player stays in Intro
        // until some point between 1.9 and 2.1 s, then runs.
        Assert.Equal("3", scene.Gui.countdownText.text);
        Play("wait 1");
        Assert.Equal("2", scene.Gui.countdownText.text);
        Assert.Equal(PlayerState.Intro, Player.state);
        Play("wait 0.9");
        Assert.Equal("1", scene.Gui.countdownText.text);

        Play("wait 0.2");
        Assert.Equal(PlayerState.Running, Player.state);
        // By then the player has covered less than 2 units, the boulder is within half a unit of
        // it, and the start box and countdown are hidden.
        Assert.InRange(Player.position.x, Player.startPositionX, Player.startPositionX + 2);
        Assert.InRange(Renderer.boulderPosition.x, Player.position.x - 0.5f, Player.position.x + 0.5f);
        Assert.False(Panel("levelStartBox").activeSelf);
        Assert.False(Panel("countdownText").activeSelf);
    }

    [Fact]
    public void RunningJumpsSlidesAndCollectsCrystals()
    {
        PlayerData.SetPlayerLevel(2);
        Start();
        Play("click 2");
        WaitFor(() => Player.state == PlayerState.Running);

        // Level 2: a gap at 15, a rock at 28 under a crystal, a beam at 40.
        WaitFor(() => Player.position.x >= 13.8f);
        // A short press of A clears the gap at 15. The right-hand touch, the side whose tutorial
        // text mentions jump, clears the rock at 28.
        Play("key A down", "wait 0.3", "key A up");
        WaitFor(() => Player.position.x >= 26.8f);
        Play("touch right", "wait 0.3", "touch none");
        WaitFor(() => Player.position.x >= 38.5f);
        // S is held from 38.5 to 41.2, so the slide lasts past the beam at 40.
        Play("key S down");
        WaitFor(() => Player.position.x >= 41.2f);
        Play("key S up");
        WaitFor(() => Player.position.x >= 46);

        Assert.Equal(PlayerState.Running, Player.state);
        // At 46 units the status bar reads 6 of 9 crystals and 46 of 80 m.
        Assert.Equal(": 6 / 9", Text("statusBar", "Crystals"));
        Assert.Equal("46 / 80 m", Text("statusBar", "Progress"));
    }

    [Fact]
    public void DeathShowsTheGameOverPanelAfterTheAdWhenDue()
    {
        // Level 3's rock at 15 ends this run without any input.
        PlayerData.SetPlayerLevel(3);
        // One death short of the scene's deathsToAd of 3.
        PlayerPrefs.SetInt("deaths", 2);
        Start();
        Play("click 3");
        WaitFor(() => Player.state == PlayerState.Dead);
        float boulderX = Renderer.boulderPosition.x;

        Assert.Equal("deathMusic", Music.clip.name);
        // The gameover panel appears between 1.6 and 1.8 s after death, while the boulder rolls
        // more than 10 units on.
        Play("wait 1.6");
        Assert.True(Renderer.boulderPosition.x > boulderX + 10);
        Assert.False(Panel("levelGameoverBox").activeSelf);
        Play("wait 0.2");
        Assert.True(Panel("levelGameoverBox").activeSelf);
        Assert.Equal("Overrun!", Text("levelGameoverBox", "Title"));
        // The player dies at 14 or 15 of the 100 metres. The death count is back to 0 once this
        // third death reaches deathsToAd and the panel shows.
        Assert.Matches("You made it 1[45] of 100 meters.", Text("levelGameoverBox", "Description"));
        Assert.Equal(0, PlayerPrefs.GetInt("deaths"));
    }

    [Fact]
    public void GoalUnlocksTheNextLevelSavesTheRecordAndShowsSuccess()
    {
        Start();
        // With invincible set, the run reaches the goal without any input.
        Player.invincible = true;
        Play("click 1", "click tutorial");
        WaitFor(() => Music.clip.name == "winMusic");

        // Finishing level 1 unlocks level 2 and stores this run's 6 crystals as the record.
        Assert.Equal(2, PlayerData.PlayerLevel);
        Assert.Equal(6, PlayerData.GetCollectedCrystalsForLevel(1));
        Play("wait 1.6");
        Assert.False(Panel("levelSuccessBox").activeSelf);
        Play("wait 0.2");
        // The success panel follows the same 1.6 to 1.8 s delay and shows 6 of the level's 7
        // crystals and the unlock.
        Assert.True(Panel("levelSuccessBox").activeSelf);
        Assert.Equal("6 / 7 crystals", Text("levelSuccessBox", "Crystals"));
        Assert.EndsWith("Level 2 unlocked!", Text("levelSuccessBox", "Description"));
        Assert.Equal("level1", scene.Gui.levelGoal.artifact.sprite.name);
        // With crystals missing and a next level to play, only the first two goal buttons are
        // active; RuleTests covers the other cases.
        Assert.Equal(new[] { true, true, false, false }, scene.Gui.levelGoal.btns.Select(button => button.activeSelf));

        float boulderX = Renderer.boulderPosition.x;
        Play("wait 0.5");
        // After the goal the boulder stands still for the next 0.5 s, and the camera's fourth
        // AudioSource is not playing.
        Assert.Equal(boulderX, Renderer.boulderPosition.x);
        Assert.False(scene.Camera.GetComponentsInChildren<AudioSource>()[3].isPlaying);
    }

    [Fact]
    public void PanelsRetryGoToTheNextLevelAndBackToTheMenu()
    {
        PlayerData.SaveCrystalsForLevel(1, 7, 7);
        Start();
        Player.invincible = true;
        Play("click 1", "click tutorial");
        WaitFor(() => Panel("levelSuccessBox").activeSelf);
        // next loads level 2 straight into its start box.
        Play("click next");
        Assert.Equal(2, scene.Camera.GetComponent<LevelLogic>().LevelId);
        Assert.True(Panel("levelStartBox").activeSelf);

        // Clearing invincible lets level 2's gap end the run.
        Player.invincible = false;
        WaitFor(() => Panel("levelGameoverBox").activeSelf);
        // retry hides the gameover panel and restarts the level in Intro with its start box
        // showing. The next death offers menu, which shows the level menu and hides the status
        // bar.
        Play("click retry");
        Assert.False(Panel("levelGameoverBox").activeSelf);
        Assert.True(Panel("levelStartBox").activeSelf);
        Assert.Equal(PlayerState.Intro, Player.state);

        WaitFor(() => Panel("levelGameoverBox").activeSelf);
        Play("click menu");
        Assert.True(Panel("levelSelectPanel").activeSelf);
        Assert.False(Panel("statusBar").activeSelf);
    }

    [Fact]
    public void FinalLevelContinuesToTheOutroAndBackToTheMenu()
    {
        PlayerData.SetPlayerLevel(5);
        Start();
        Player.invincible = true;
        Play("click 5");
        // Level 5's run gets a larger limit of 20 for WaitFor.
        WaitFor(() => Panel("levelSuccessBox").activeSelf, 20);
        // On the last level only the third goal button is active.
        Assert.Equal(new[] { false, false, true, false }, scene.Gui.levelGoal.btns.Select(button => button.activeSelf));

        Play("click win");
        Assert.True(Panel("outro").activeSelf);
        Assert.False(Panel("statusBar").activeSelf);
        // At first Commands.Run reports the outro click as not done. The outro text appears
        // between 5.9 and 6.1 s, and only then does the click close the outro and show the menu.
        Assert.False(Commands.Run(scene, "click outro"));
        Play("wait 5.9");
        Assert.Equal(string.Empty, scene.Gui.outroMiddleText.text);
        Play("wait 0.2");
        Assert.Equal("You found every artifact. Touch here to return to the menu.", scene.Gui.outroMiddleText.text);
        Play("click outro");
        Assert.False(Panel("outro").activeSelf);
        Assert.True(Panel("levelSelectPanel").activeSelf);
    }

    [Fact]
    public void SettingsToggleSoundAndTimerAndOpenTheLinks()
    {
        Start();
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        // Console output is captured so the opened links can be checked. The finally block
        // restores it even if an assertion fails.
        Console.SetOut(printed);
        try
        {
            Play("click settings", "click sound");
            // A sound value of 1 means muted: music volume 0 and only the second icon shown.
            Assert.Equal(1, PlayerPrefs.GetInt("sound"));
            Assert.Equal(new[] { false, true }, scene.Gui.soundIcons.Select(icon => icon.activeSelf));
            Assert.Equal(0, Music.volume);

            // Stopping the music first shows that turning sound back on starts it again at volume
            // 1.
            Music.Stop();
            Play("click sound");
            Assert.Equal(0, PlayerPrefs.GetInt("sound"));
            Assert.Equal(new[] { true, false }, scene.Gui.soundIcons.Select(icon => icon.activeSelf));
            Assert.True(Music.isPlaying);
            Assert.Equal(1, Music.volume);

            // Each link prints an Opened URL line. timer is switched on before close hides the
            // settings panel.
            Play("click facebook", "click privacy", "click timer", "click close");
            Assert.Contains("Opened URL: https://www.facebook.com/", printed.ToString());
            Assert.Contains("Opened URL: https://legal.studio.example/", printed.ToString());
            Assert.False(Panel("settingsPanel").activeSelf);
        }
        finally
        {
            Console.SetOut(console);
        }

        Play("click 1", "click tutorial", "wait 2.5");
        Assert.True(scene.Gui.timerText.gameObject.activeSelf);
        // With the timer on, its text is visible and reads 00:00:02 after the 2.5 s wait.
        Assert.Equal("00:00:02", scene.Gui.timerText.text);
    }

    [Fact]
    public void ProgressAndSoundAreInThePlayerPrefsFile()
    {
        Start();
        Player.invincible = true;
        Play("click settings", "click sound", "click close", "click 1", "click tutorial");
        WaitFor(() => PlayerData.PlayerLevel == 2);
        // Save runs before the reads, so the player level, level 1's record and the muted sound
        // are written to the file under the keys level, level1_collected and sound.
        PlayerPrefs.Save();

        PlayerPrefs.FilePath = PlayerPrefs.FilePath;
        Assert.Equal(2, PlayerPrefs.GetInt("level"));
        Assert.Equal(6, PlayerPrefs.GetInt("level1_collected"));
        Assert.Equal(1, PlayerPrefs.GetInt("sound"));
    }

    [Fact]
    public void EachFrameDrawsTheLevelAndThenTheGui()
    {
        PlayerData.SetPlayerLevel(2);
        Start();
        Play("click 2", "wait 2.5");
        // The tutorial is shown over a running level, so one stepped frame holds both level and
        // GUI quads.
        scene.Camera.GetComponent<GameGuiManager>().ShowTutorialGui();
        Host.Frame(Commands.Step);

        string[] materials = GL.Quads.Select(quad => quad.Material.name).ToArray();
        int lastTile = Array.LastIndexOf(materials, "tiles");
        Assert.True(lastTile > 0);
        // Every tiles quad comes before the first tutorial quad, so the level is drawn before the
        // GUI.
        Assert.True(Array.IndexOf(materials, "tutorial") > lastTile);
        string[] textures = GL.Quads.Take(lastTile + 1).Select(quad => quad.Texture.name).ToArray();
        Assert.Contains("Tiles1024/floor", textures);
        Assert.Contains("Tiles1024/boulder", textures);
        GL.Quad player = GL.Quads.First(quad => quad.Texture.name == "Tiles1024/player");
        Assert.Equal((float)PlayerAnimation.Running / 7, player.TexCoords[0].y, 4);
        // The player's texture row is PlayerAnimation.Running over 7. Its x is its distance from
        // the view's left edge at scrollX - 3, divided by the view's 8 * 16 / 9 units of width.
        Assert.Equal((Player.position.x - Renderer.scrollX + 3) / (8 * 16 / 9f), player.Vertices[0].x, 3);
    }

    [Fact]
    public void CanvasLabelsTexturesAndFrameRateFollowTheDevice()
    {
        Screen.width = 1600;
        Screen.height = 1200;
        Start();
        // At 4:3 (1600 by 1200) the canvas scaler matches width (0); after Host.Reset, 16:9 at
        // 1920 by 1080 matches height (1).
        Assert.Equal(0, scene.Canvas.GetComponent<CanvasScaler>().matchWidthOrHeight);

        Screen.width = 1920;
        Screen.height = 1080;
        Host.Reset();
        Start();
        Assert.Equal(1, scene.Canvas.GetComponent<CanvasScaler>().matchWidthOrHeight);
        // At 1920 by 1080, tiles use 1024 and artifacts 512.
        Assert.Equal(1024, ResolutionManager.TileResolution);
        Assert.Equal(512, ResolutionManager.ArtifactResolution);

        Play("click settings", "wait 0.5");
        Assert.Equal("Settings", Text("settingsPanel", "Title"));
        // The settings title comes out in English, and the game runs at 60 frames per second
        // within 1.
        Assert.Equal(60, scene.Game.Fps, 1);
    }
}
