/*
 * Builds, in one constructor, the objects the game's scripts are wired to: the camera object with
 * the game's components and its audio source, the canvas with nine panels of buttons, labels and
 * images, and placeholder sprites, clips and materials known only by name. Each button made
 * through button() is also recorded with a short click name and the action it stands for. This
 * lets Click trigger a button by name without any pointer hit testing. Commands and Describe then
 * read Camera, Player, Game and Panels.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene as the engine would load it: the camera's object with the game's
/// scripts, the canvas with its panels and buttons, the placeholder assets and the inspector values.
/// Engine scenes are not written, so this is the host's part.
/// </summary>
public class Scene
{
    public readonly GameObject Camera = new GameObject("Main Camera");
    public readonly GameObject Canvas = new GameObject("Canvas");
    public readonly GameController Game;
    public readonly NewGUI Gui;
    public readonly PlayerLogic Player;
    public readonly GameObject[] Panels;

    /// <summary>
    /// Each entry holds a click name, the button and its action, in creation order. Click returns
    /// the first match, so this order decides between buttons that share a name.
    /// </summary>
    readonly List<Tuple<string, Button, Action>> buttons = new List<Tuple<string, Button, Action>>();

    public Scene()
    {
        Camera.AddComponent<Camera>();
        AudioSource music = Camera.AddComponent<AudioSource>();
        Camera.AddComponent<LevelLogic>();
        Camera.AddComponent<LevelRenderer>().material = new Material { name = "tiles" };
        Player = Camera.AddComponent<PlayerLogic>();
        Player.jumpLandSound = clip("jumpLand");
        Player.slideSound = clip("slide");
        Player.fallSound = clip("fall");
        Player.collideSound = clip("collide");
        Player.jumpSounds = new[] { clip("jump1"), clip("jump2") };
        Camera.AddComponent<BoulderLogic>();
        GameGuiManager drawnGui = Camera.AddComponent<GameGuiManager>();
        drawnGui.transparentMaterial = new Material { name = "transparent" };
        drawnGui.opaqueMaterial = new Material { name = "opaque" };
        drawnGui.tutorialMaterial = new Material { name = "tutorial" };
        Camera.AddComponent<RenderManager>();
        Game = Camera.AddComponent<GameController>();
        Camera.AddComponent<UnityDebugFeatures>();

        Canvas.AddComponent<CanvasScaler>();
        // Three aspect ratios for the scaler: 4:3 ≈ 1.33, 16:9 ≈ 1.78 and 19.5:9 ≈ 2.17.
        Canvas.AddComponent<AspectRatioScaler>().ratioConfigs = new List<AspectRatioConfig>
        {
            new AspectRatioConfig { deviceName = "4:3", aspectRatio = 4f / 3f, scaleFactor = 0f },
            new AspectRatioConfig { deviceName = "16:9", aspectRatio = 16f / 9f, scaleFactor = 1f },
            new AspectRatioConfig { deviceName = "iPhone X", aspectRatio = 19.5f / 9f, scaleFactor = 1f, deviceType = 2 },
        };
        Gui = Canvas.AddComponent<NewGUI>();
        // The camera's AudioSource goes to NewGUI, and Describe reports the music from that same
        // source.
        Gui.soundMusic = music;
        Gui.deathsToAd = 3;
        Gui.locked = new Sprite { name = "locked" };
        Gui.newLevel = new Sprite { name = "newLevel" };
        Gui.levelSprites = new Sprite[LevelLogic.LevelCount];
        Gui.levels = new Button[LevelLogic.LevelCount];
        Gui.frames = new GameObject[LevelLogic.LevelCount];

        GameObject levelSelectPanel = panel("levelSelectPanel", true);
        for (int i = 0; i < LevelLogic.LevelCount; i++)
        {
            // A fresh variable on each pass, so button 3 calls gui_OnLevelSelected(3). A lambda
            // capturing i itself would see the value i holds after the loop ends.
            int level = i + 1;
            Gui.levelSprites[i] = new Sprite { name = "level" + level };
            // The click name is the bare digit and the object name is Level plus the digit, so
            // click 2 selects level 2. The button is stored at index level - 1.
            Gui.levels[i] = button("" + level, "Level" + level, levelSelectPanel, () => Game.gui_OnLevelSelected(level));
            Gui.frames[i] = new GameObject("Frame" + level, levelSelectPanel);
            // The frame's Image has a sprite, so Describe shows it as Frame1=completeFrame
            // whenever the frame object is active.
            Gui.frames[i].AddComponent<Image>().sprite = new Sprite { name = "completeFrame" };
        }
        button("settings", "Settings", levelSelectPanel, Gui.ShowSettings);

        // Only levelSelectPanel starts active; every other panel stays hidden until something
        // activates it.
        GameObject statusBar = panel("statusBar", false);
        // The crystal and progress labels go to GameGuiManager on the camera, not to NewGUI.
        Camera.GetComponent<GameGuiManager>().crystalCountText = text("Crystals", statusBar);
        Camera.GetComponent<GameGuiManager>().levelProgressText = text("Progress", statusBar);
        Gui.timerText = text("Timer", statusBar);
        // The timer label starts hidden inside its panel.
        Gui.timerText.gameObject.SetActive(false);

        GameObject tutorial = panel("tutorial", false);
        button("tutorial", "Tutorial", tutorial, Game.gui_OnTutorialFinished);
        Gui.tutorialLeft = text("TutorialLeft", tutorial);
        Gui.tutorialRight = text("TutorialRight", tutorial);

        GameObject levelStartBox = panel("levelStartBox", false);
        Gui.levelStartImage = image("Artifact", levelStartBox);
        Gui.levelStartTitle = text("Title", levelStartBox);
        Gui.levelStartArtifact = text("ArtifactText", levelStartBox);
        Gui.levelStartCrystals = text("Crystals", levelStartBox);

        GameObject countdownText = panel("countdownText", false);
        // This panel's label sits on the panel object itself rather than on a child.
        Gui.countdownText = countdownText.AddComponent<TextMeshProUGUI>();

        GameObject levelSuccessBox = panel("levelSuccessBox", false);
        FillLevelGoal goal = levelSuccessBox.AddComponent<FillLevelGoal>();
        goal.artifact = image("Artifact", levelSuccessBox);
        goal.titleText = text("Title", levelSuccessBox);
        goal.subTitleText = text("SubTitle", levelSuccessBox);
        goal.crystalText = text("Crystals", levelSuccessBox);
        goal.descText = text("Description", levelSuccessBox);
        // This order fixes which label each field below gets: menu goes left, retry right, win
        // middle, and next to buttonNext.
        goal.btns = new GameObject[]
        {
            button("menu", "Menu", levelSuccessBox, Game.gui_OnMenuButtonClicked).gameObject,
            button("retry", "Retry", levelSuccessBox, Game.gui_OnRetryButtonClicked).gameObject,
            button("win", "Continue", levelSuccessBox, Game.gui_OnWinButtonClicked).gameObject,
            button("next", "Next", levelSuccessBox, Game.gui_OnNextLevelButtonClicked).gameObject,
        };
        // GetComponentInChildren finds the label that button() adds as a child, because the
        // button's own object has only an Image and a Button.
        goal.buttonLeft = goal.btns[0].GetComponentInChildren<TextMeshProUGUI>();
        goal.buttonRight = goal.btns[1].GetComponentInChildren<TextMeshProUGUI>();
        goal.buttonMiddle = goal.btns[2].GetComponentInChildren<TextMeshProUGUI>();
        goal.buttonNext = goal.btns[3].GetComponentInChildren<TextMeshProUGUI>();
        Gui.levelGoal = goal;

        GameObject levelGameoverBox = panel("levelGameoverBox", false);
        FillGameover gameover = levelGameoverBox.AddComponent<FillGameover>();
        gameover.titleText = text("Title", levelGameoverBox);
        gameover.descText = text("Description", levelGameoverBox);
        // The game-over box reuses the click names menu and retry. Click takes the success box's
        // buttons first, since they were added earlier, unless their panel is inactive.
        gameover.buttonLeft = button("menu", "Menu", levelGameoverBox, Game.gui_OnMenuButtonClicked).GetComponentInChildren<TextMeshProUGUI>();
        gameover.buttonRight = button("retry", "Retry", levelGameoverBox, Game.gui_OnRetryButtonClicked).GetComponentInChildren<TextMeshProUGUI>();
        Gui.gameover = gameover;
        Gui.gameOverPanel = levelGameoverBox;

        GameObject outro = panel("outro", false);
        Gui.outroSubText = text("SubText", outro);
        Gui.outroMiddleText = text("MiddleText", outro);
        Gui.outroBtn = button("outro", "OutroButton", outro, Gui.HideOutroText);

        GameObject settingsPanel = panel("settingsPanel", false);
        // The settings title label gets a ReplaceKey with the key settings/title.
        text("Title", settingsPanel).gameObject.AddComponent<ReplaceKey>().locaKey = "settings/title";
        button("close", "Close", settingsPanel, Gui.HideSettings);
        Button sound = button("sound", "Sound", settingsPanel, Gui.ToggleSound);
        // Both icons are children of the sound button. SoundOff is hidden below, so the on icon is
        // the one shown at first.
        Gui.soundIcons = new GameObject[] { new GameObject("SoundOn", sound.gameObject), new GameObject("SoundOff", sound.gameObject) };
        Gui.soundIcons[0].AddComponent<Image>().sprite = new Sprite { name = "soundOn" };
        Gui.soundIcons[1].AddComponent<Image>().sprite = new Sprite { name = "soundOff" };
        Gui.soundIcons[1].SetActive(false);
        button("timer", "Timer", settingsPanel, Gui.ToggleTimer);
        button("facebook", "Facebook", settingsPanel, Gui.VisitFacebook);
        button("privacy", "Privacy", settingsPanel, Gui.VisitPrivacyPolicy);
        Gui.settingsPanel = settingsPanel;

        Game.levelSelectionMusic = clip("levelSelectionMusic");
        Game.inLevelMusic = clip("inLevelMusic");
        Game.winMusic = clip("winMusic");
        Game.deathMusic = clip("deathMusic");
        Game.clickSound = clip("click");
        Game.rumbleRockSound = clip("rumbleRock");
        Game.outroMusic = clip("outroMusic");
        Game.collectItemSound = clip("collectItem");
        Game.levelSelectPanel = levelSelectPanel;
        Game.newGui = Gui;
        Game.statusBar = statusBar;
        Game.levelStartBox = levelStartBox;
        Game.levelSuccessBox = levelSuccessBox;
        Game.levelGameoverBox = levelGameoverBox;
        Game.countdownText = countdownText;
        Game.tutorial = tutorial;
        Game.outro = outro;

        // Describe lists the active panels in this order.
        Panels = new[] { levelSelectPanel, statusBar, tutorial, levelStartBox, countdownText, levelSuccessBox, levelGameoverBox, outro, settingsPanel };
    }

    /// <summary>
    /// Calls what the onClick of the first button of that name calls, where the button's object is
    /// active and the button enabled; false where there is none.
    /// </summary>
    public bool Click(string name)
    {
        foreach (Tuple<string, Button, Action> entry in buttons)
        {
            // A button counts only while it is enabled and its object and every parent are active,
            // so buttons on hidden panels are skipped.
            if (entry.Item1 == name && entry.Item2.enabled && entry.Item2.gameObject.activeInHierarchy)
            {
                entry.Item3();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Each panel is a direct child of the canvas. While inactive, its buttons are hidden from
    /// Click and its contents from Describe.
    /// </summary>
    GameObject panel(string name, bool active)
    {
        GameObject panel = new GameObject(name, Canvas);
        panel.SetActive(active);
        return panel;
    }

    Button button(string clickName, string name, GameObject parent, Action onClick)
    {
        GameObject obj = new GameObject(name, parent);
        // The background Image gets no sprite, so Describe shows only the bracketed button and its
        // label.
        obj.AddComponent<Image>();
        Button button = obj.AddComponent<Button>();
        // This label, named after the button plus Text, is the one the FillLevelGoal and
        // FillGameover fields receive.
        text(name + "Text", obj);
        // The click name is recorded here, not the object name, and Click matches on it.
        buttons.Add(Tuple.Create(clickName, button, onClick));
        return button;
    }

    static TextMeshProUGUI text(string name, GameObject parent)
    {
        return new GameObject(name, parent).AddComponent<TextMeshProUGUI>();
    }

    static Image image(string name, GameObject parent)
    {
        return new GameObject(name, parent).AddComponent<Image>();
    }

    static AudioClip clip(string name)
    {
        // Placeholder clips carry only a name, which Describe prints for the music.
        return new AudioClip { name = name };
    }
}
