/*
 * Parses one typed command at a time and drives the host with it. Each accepted command sets the
 * engine's input or screen state, then advances the game by whole frames of Step seconds through
 * Host.Frame, so the next frame sees what was set. Keys, touches, the mouse and the screen size
 * change only through their own commands. Run reports whether a line was understood, and Describe
 * then turns the active panels, the player and the camera's music into text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's typed commands, one a line, run on a scene at a fixed frame step, and what a player
/// would see after each.
/// </summary>
public static class Commands
{
    /// <summary>
    /// One frame of a 60 frames-per-second game; wait turns seconds into a count of these.
    /// </summary>
    public const float Step = 1.0f / 60.0f;

    public const string Usage = "commands: wait SECONDS | key A|S down|up | touch left|right|none | click NAME | mouse X Y down|up | screen W H";

    /// <summary>
    /// False where the line is no command or names no button that can be clicked.
    /// </summary>
    public static bool Run(Scene scene, string line)
    {
        // Removing empty entries lets words be separated by several spaces. Each branch checks the
        // word count first, so a line with extra words matches no command and returns false.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 2 && words[0] == "wait")
        {
            // Seconds are rounded to whole frames: wait 0.5 gives 0.5 / (1/60) = 30 frames, and
            // wait 0.01 gives 0.6, rounded to 1. Zero or a negative time runs no frame, and a
            // number float.Parse cannot read throws instead of returning false.
            int frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Step);
            for (int i = 0; i < frames; i++)
            {
                Host.Frame(Step);
            }
        }
        else if (words.Length == 3 && words[0] == "key" && (words[1] == "A" || words[1] == "S"))
        {
            // Only the word down presses the key; any other third word releases it.
            Input.SetKey(words[1] == "A" ? KeyCode.A : KeyCode.S, words[2] == "down");
            Host.Frame(Step);
        }
        else if (words.Length == 2 && words[0] == "touch")
        {
            // Any word other than left, including none, picks the right quarter. The next line
            // then replaces none with an empty touch list, and otherwise puts one touch at mid
            // height, a quarter or three quarters across the current screen.
            float x = words[1] == "left" ? 0.25f : 0.75f;
            Input.touches = words[1] == "none" ? new Touch[0] : new[] { new Touch { position = new Vector2(x * Screen.width, Screen.height / 2) } };
            Host.Frame(Step);
        }
        else if (words.Length == 2 && words[0] == "click")
        {
            // A failed click returns before any frame runs, so the game does not advance.
            if (!scene.Click(words[1]))
            {
                return false;
            }
            Host.Frame(Step);
        }
        else if (words.Length == 4 && words[0] == "mouse")
        {
            // X and Y are screen pixels, and z stays 0. Only button 0 is set: down presses it and
            // any other word releases it.
            Input.mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
            Input.SetMouseButton(0, words[3] == "down");
            Host.Frame(Step);
        }
        else if (words.Length == 3 && words[0] == "screen")
        {
            // The new size takes effect in the frame that follows, which the next line runs.
            Screen.width = int.Parse(words[1]);
            Screen.height = int.Parse(words[2]);
            Host.Frame(Step);
        }
        else
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The active panels with their texts, images and buttons, then the player and the music.
    /// </summary>
    public static string Describe(Scene scene)
    {
        StringBuilder text = new StringBuilder();
        foreach (GameObject panel in scene.Panels)
        {
            // Panels that are inactive themselves or under an inactive parent are left out.
            if (!panel.activeInHierarchy)
            {
                continue;
            }
            text.Append(panel.name + ":");
            // Goes through the panel and its children in order. An Image without a sprite, such as
            // a button's background, and an empty label add nothing.
            foreach (Component component in panel.GetComponentsInChildren<Component>())
            {
                if (component is Button button)
                {
                    text.Append(" [" + button.name + (button.enabled ? "]" : " (disabled)]"));
                }
                else if (component is Image image && image.sprite != null)
                {
                    text.Append(" " + image.name + "=" + image.sprite.name);
                }
                else if (component is TextMeshProUGUI label && label.text != string.Empty)
                {
                    // Line breaks are written as \n so that each panel stays on one output line.
                    text.Append(" " + label.name + "=\"" + label.text.Replace("\n", "\\n") + "\"");
                }
            }
            text.AppendLine();
        }
        // This is the AudioSource the scene also passes to the GUI as soundMusic.
        AudioSource music = scene.Camera.GetComponent<AudioSource>();
        text.AppendLine(string.Format(CultureInfo.InvariantCulture, "player: {0} x={1:0.00} y={2:0.00}", scene.Player.state, scene.Player.position.x, scene.Player.position.y));
        text.Append(string.Format(CultureInfo.InvariantCulture, "music: {0} {1} volume {2:0.0}; fps {3:0}",
            music.clip == null ? "none" : music.clip.name, music.isPlaying ? "playing" : "stopped", music.volume, scene.Game.Fps));
        return text.ToString();
    }
}
