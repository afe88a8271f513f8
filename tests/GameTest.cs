using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays on a new scene of the example, with its own PlayerPrefs file and progress
/// reset to the first level.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected Scene scene;

    protected GameTest()
    {
        PlayerPrefs.FilePath = Path.GetTempFileName();
        Host.Reset();
        PlayerData.SetPlayerLevel(1);
        for (int level = 1; level <= LevelLogic.LevelCount; level++)
        {
            PlayerData.SaveCrystalsForLevel(level, 0, 0);
        }
    }

    public void Dispose()
    {
        File.Delete(PlayerPrefs.FilePath);
    }

    protected void Start()
    {
        scene = new Scene();
        Host.Frame(Commands.Step);
    }

    protected void Play(params string[] commands)
    {
        foreach (string command in commands)
        {
            Assert.True(Commands.Run(scene, command), command);
        }
    }

    /// <summary>
    /// Runs frames until the condition holds, failing after the given seconds.
    /// </summary>
    protected void WaitFor(Func<bool> condition, float seconds = 10)
    {
        for (float time = 0; !condition(); time += Commands.Step)
        {
            Assert.True(time < seconds, "timed out");
            Host.Frame(Commands.Step);
        }
    }

    protected GameObject Panel(string name)
    {
        return scene.Panels.First(panel => panel.name == name);
    }

    protected string Text(string panel, string name)
    {
        return Panel(panel).GetComponentsInChildren<TextMeshProUGUI>().First(text => text.name == name).text;
    }

    protected PlayerLogic Player { get { return scene.Player; } }

    protected LevelRenderer Renderer { get { return scene.Camera.GetComponent<LevelRenderer>(); } }

    protected AudioSource Music { get { return scene.Camera.GetComponent<AudioSource>(); } }
}
