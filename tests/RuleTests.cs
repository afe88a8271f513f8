/*
 * Checks the rules behind the game's flow, either by running level 2 frame by frame or by calling
 * FillLevelGoal and Gameover directly. startRunningOnLevel2 brings the jump and slide tests to a
 * running player. airTime then steps frames of Commands.Step while the player is jumping, timing
 * the jump and recording its peak.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on: the boulder, the jump and the slide, progress, the goal panel's
/// buttons and the death count toward the ad.
/// </summary>
public class RuleTests : GameTest
{
    void startRunningOnLevel2()
    {
        PlayerData.SetPlayerLevel(2);
        Start();
        Play("click 2");
        WaitFor(() => Player.state == PlayerState.Running);
    }

    /// <summary>
    /// Frames until the player lands, with the highest point reached.
    /// </summary>
    float airTime(out float peak)
    {
        float time = 0;
        peak = 0;
        do
        {
            Host.Frame(Commands.Step);
            time += Commands.Step;
            // y falls as the player rises, so the peak is the smallest y. The do-while steps at
            // least one frame even if the jump ends at once.
            peak = Mathf.Min(peak, Player.position.y);
        }
        while (Player.state == PlayerState.Jumping);
        return time;
    }

    [Fact]
    public void BoulderRollsInFollowsThePlayerAndRollsAwayOnDeath()
    {
        PlayerData.SetPlayerLevel(2);
        Start();
        Play("click 2", "wait 1");
        // One second into the countdown the boulder is about 2.5 units behind the player.
        Assert.InRange(Renderer.boulderPosition.x - Player.position.x, -2.6f, -2.4f);

        WaitFor(() => Player.state == PlayerState.Running);
        float boulderX = Renderer.boulderPosition.x;
        Play("wait 0.5");
        // While the player runs, the boulder moves 5 units in 0.5 s, 10 per second, and the scroll
        // sits at its x.
        Assert.Equal(boulderX + 5, Renderer.boulderPosition.x, 1);
        Assert.Equal(Renderer.boulderPosition.x, Renderer.scrollX);

        // The gap at 15 ends the run; the boulder rolls on while the scroll eases to a stop.
        WaitFor(() => Player.state == PlayerState.Dead);
        Play("wait 1");
        float scrollX = Renderer.scrollX;
        boulderX = Renderer.boulderPosition.x;
        Play("wait 1");
        Assert.Equal(scrollX, Renderer.scrollX);
        // A second after death the scroll has stopped, while the boulder keeps its 10 units per
        // second.
        Assert.Equal(boulderX + 10, Renderer.boulderPosition.x, 1);
    }

    [Fact]
    public void HeldJumpHoversLongerThanAReleasedOneToTheSamePeak()
    {
        startRunningOnLevel2();
        float heldPeak;
        // A is held from the first frame for the held jump; the released jump is a tap after
        // letting go.
        Input.SetKey(KeyCode.A, true);
        float held = airTime(out heldPeak);

        float releasedPeak;
        Play("key A up", "key A down", "key A up");
        float released = airTime(out releasedPeak);

        Assert.Equal(-2.0f, heldPeak, 2);
        Assert.Equal(-2.0f, releasedPeak, 2);
        // Both jumps reach y -2.0, but the held one stays up 0.6 to 0.7 s against 0.3 to 0.45 s.
        Assert.InRange(held, 0.6f, 0.7f);
        Assert.InRange(released, 0.3f, 0.45f);
    }

    [Fact]
    public void JumpAskedForJustBeforeLandingIsDoneOnLanding()
    {
        startRunningOnLevel2();
        Play("key A down", "key A up");
        WaitFor(() => Player.position.y < -1.9f);
        WaitFor(() => Player.position.y > -1.0f);
        // A is pressed while falling, below -1.0. 0.1 s later the player is jumping again and
        // above -0.5, so the early press was kept.
        Play("key A down");
        WaitFor(() => Player.state != PlayerState.Jumping || Player.position.y >= 0);
        Play("wait 0.1");

        Assert.Equal(PlayerState.Jumping, Player.state);
        Assert.True(Player.position.y < -0.5f);
    }

    [Fact]
    public void SlideReleasedEarlyEndsAfterTheMinimumWhileAHeldOneGoesOn()
    {
        startRunningOnLevel2();
        Play("key S down", "wait 0.5");
        Assert.Equal(PlayerState.Sliding, Player.state);
        // A held slide is still going at 0.5 s and ends within 0.02 s of release. A tap slides at
        // least 0.25 s and ends by 0.35 s.
        Play("key S up", "wait 0.02");
        Assert.Equal(PlayerState.Running, Player.state);

        Play("key S down", "key S up", "wait 0.25");
        Assert.Equal(PlayerState.Sliding, Player.state);
        Play("wait 0.1");
        Assert.Equal(PlayerState.Running, Player.state);
    }

    [Fact]
    public void ReplayingAnOlderLevelUnlocksNothingAndKeepsTheBetterRecord()
    {
        PlayerData.SetPlayerLevel(3);
        PlayerData.SaveCrystalsForLevel(1, 7, 7);
        Start();
        Player.invincible = true;
        Play("click 1", "click tutorial");
        WaitFor(() => Panel("levelSuccessBox").activeSelf);

        // Replaying level 1 at player level 3 leaves the level at 3, keeps the 7 of 7 record and
        // shows no unlock.
        Assert.Equal(3, PlayerData.PlayerLevel);
        Assert.Equal(7, PlayerData.GetCollectedCrystalsForLevel(1));
        Assert.Equal("7 / 7 crystals", Text("levelSuccessBox", "Crystals"));
        Assert.DoesNotContain("unlocked", Text("levelSuccessBox", "Description"));
    }

    [Fact]
    public void GoalPanelButtonsFollowTheCase()
    {
        Start();
        FillLevelGoal goal = scene.Gui.levelGoal;
        // Fill's first two numbers are collected and total crystals, and its last is the level. 3
        // of 7 activates the first two buttons, 7 of 7 the first and fourth, and the last level
        // with other flags only the third.
        goal.Fill(3, 7, true, true, false, null, 1);
        Assert.Equal(new[] { true, true, false, false }, goal.btns.Select(button => button.activeSelf));
        goal.Fill(7, 7, true, true, false, null, 1);
        Assert.Equal(new[] { true, false, false, true }, goal.btns.Select(button => button.activeSelf));
        goal.Fill(7, 7, true, false, true, null, LevelLogic.LevelCount);
        Assert.Equal(new[] { false, false, true, false }, goal.btns.Select(button => button.activeSelf));
    }

    [Fact]
    public void OnlyDeathsAboveLevelTwoCountTowardTheAd()
    {
        Start();
        scene.Gui.levelID = 2;
        // At level 2 a death adds nothing to the count. At level 3 each of the two deaths adds one
        // and shows the gameover panel.
        scene.Gui.Gameover(5, 80, PlayerDeathType.Falling);
        Assert.Equal(0, PlayerPrefs.GetInt("deaths"));
        Assert.Equal("You fell!", Text("levelGameoverBox", "Title"));

        scene.Gui.levelID = 3;
        scene.Gui.Gameover(5, 100, PlayerDeathType.Overran);
        scene.Gui.Gameover(5, 100, PlayerDeathType.Overran);
        Assert.Equal(2, PlayerPrefs.GetInt("deaths"));
        Assert.True(Panel("levelGameoverBox").activeSelf);
    }
}
