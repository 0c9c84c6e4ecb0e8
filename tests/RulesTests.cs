// The rules the game rests on, on the built and loaded scene's components.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the loaded scene's color manager, ball, saves, interstitial logic and level manager
/// through members inherited from GameTest, and checks their rules against fixed numbers. Each test
/// starts with Launch; the speed, chunk and revive tests then call StartRun before stepping or
/// activating anything. Palette reads the color names straight from the color manager, so the color
/// tests follow whatever list the scene holds.
/// </summary>
public class RulesTests : GameTest
{
    /// <summary>
    /// Names come out in customColors order, so index lookups below line up with Palette.
    /// </summary>
    private string[] Palette => ui.colorManager.customColors.Select(c => c.colorString).ToArray();

    [Fact]
    public void ColorManager_GetColorsKeepAndIncludeCases()
    {
        Launch();
        foreach (string remove in Palette)
        {
            // These four pairs are every combination of keep and included.
            foreach ((bool keep, bool included) in new[] { (false, true), (false, false), (true, true), (true, false) })
            {
                // Asking for two colors while excluding one shows where the removed color and the
                // player color end up.
                List<CustomColor> colors = ui.colorManager.GetColors(2, remove, keep, included, out CustomColor player);
                string[] names = colors.Select(c => c.colorString).ToArray();
                Assert.Equal(2, names.Distinct().Count());
                Assert.Equal(keep, names.Contains(remove));
                // A kept removed color is placed last in the list.
                if (keep) Assert.Equal(remove, names.Last());
                Assert.Equal(included, names.Contains(player.colorString));
                Assert.NotEqual(remove, player.colorString);
            }
        }
    }

    [Fact]
    public void ColorManager_GetDifferentColorNeverTheRemovedOne()
    {
        Launch();
        // Forty draws with Blue excluded are expected to reach all three other colors.
        string[] drawn = Enumerable.Range(0, 40).Select(_ => ui.colorManager.GetDifferentColor("Blue").colorString).ToArray();
        Assert.DoesNotContain("Blue", drawn);
        Assert.Equal(3, drawn.Distinct().Count());
    }

    [Fact]
    public void ColorManager_UnknownNameFallsBackToFirst()
    {
        Launch();
        // Purple is not in the palette, so the first entry is returned, while a known name such as
        // Green resolves to its own index.
        Assert.Same(ui.colorManager.customColors[0], ui.colorManager.NameToCustomColor("Purple"));
        Assert.Same(ui.colorManager.customColors[2], ui.colorManager.NameToCustomColor("Green"));
    }

    [Fact]
    public void ColorManager_SequenceNeverRepeatsInARow()
    {
        Launch();
        string[] drawn = Enumerable.Range(0, 100).Select(_ => ui.colorManager.GetRandomCustomColor_Sequence().colorString).ToArray();
        // Zip pairs each draw with the next one, so any back-to-back repeat fails.
        Assert.All(drawn.Zip(drawn.Skip(1)), pair => Assert.NotEqual(pair.First, pair.Second));
        Assert.Equal(4, drawn.Distinct().Count());
    }

    [Fact]
    public void PlayerMovement_TriggerObstacleWinColourAndUnbeatable()
    {
        Launch();
        string own = Ball.myColor.colorString, other = Palette.First(c => c != own);
        // Win and the ball's own color pass, another color does not, and unbeatable lets any color
        // pass.
        Assert.True(Ball.Trigger_Obstacle("Win"));
        Assert.True(Ball.Trigger_Obstacle(own));
        Assert.False(Ball.Trigger_Obstacle(other));
        Ball.unbeatable = true;
        Assert.True(Ball.Trigger_Obstacle(other));
    }

    [Fact]
    public void PlayerMovement_SpeedStepsAndIsCapped()
    {
        Launch();
        StartRun();
        float Speed()
        {
            // The z distance covered in one Step times 60 gives units per second, as if a step
            // lasted 1/60 s.
            float z = Ball.transform.position.z;
            SceneLoop.Step();
            return (Ball.transform.position.z - z) * 60;
        }
        Assert.Equal(6, Speed(), 2);
        Ball.IncreaseMovementSpeed(false);
        // A false step adds 0.25, so 6 becomes 6.25.
        Assert.Equal(6.25f, Speed(), 2);
        for (int i = 0; i < 5; i++) Ball.IncreaseMovementSpeed(true);
        // Each true step adds 1: 6.25 plus five steps gives 11.25.
        Assert.Equal(11.25f, Speed(), 2);
        Ball.IncreaseMovementSpeed(true);
        // One more true step would give 12.25, but the speed is capped at 12.
        Assert.Equal(12, Speed(), 2);
        Ball.IncreaseMovementSpeed(true);
        Ball.IncreaseMovementSpeed(false);
        Assert.Equal(12, Speed(), 2);
    }

    [Fact]
    public void Saves_ConsumablesAddAndSubtract()
    {
        Launch();
        PlayerPrefs_Saves.SaveConsumables(30);
        PlayerPrefs_Saves.SaveConsumables(25);
        Assert.Equal(55, PlayerPrefs_Saves.LoadConsumables());
        // A negative amount subtracts: 55 - 50 = 5.
        PlayerPrefs_Saves.SaveConsumables(-50);
        Assert.Equal(5, PlayerPrefs_Saves.LoadConsumables());
    }

    [Fact]
    public void Saves_BestScoreRecordOnlyAboveSaved()
    {
        Launch();
        Assert.True(PlayerPrefs_Saves.SaveBestScore(5));
        // Only a score strictly above the saved best counts as a record, so an equal 5 does not.
        Assert.False(PlayerPrefs_Saves.SaveBestScore(5));
        Assert.False(PlayerPrefs_Saves.SaveBestScore(3));
        Assert.Equal(5, PlayerPrefs_Saves.LoadBestScore());
        Assert.True(PlayerPrefs_Saves.SaveBestScore(6));
        Assert.Equal(6, PlayerPrefs_Saves.LoadBestScore());
    }

    [Fact]
    public void Interstitial_FirstGameOverThenEveryThreeRoundsOr300Seconds()
    {
        Launch();
        // Chartboost fills and is tried first; a shown interstitial is no longer loaded.
        bool Shows()
        {
            ui.IntersitialAdLogic();
            return !ui.chartboost_Manager.HasInterstitial();
        }
        // Calls one to four show, skip, skip, show, so an ad comes on the first game over and then
        // every third.
        Assert.Equal(new[] { true, false, false, true }, Enumerable.Range(0, 4).Select(_ => Shows()).ToArray());
        Wait(290);
        Assert.False(Shows());
        // 290 + 11 = 301 s since the last show passes the 300 s limit.
        Wait(11);
        Assert.True(Shows());
    }

    [Fact]
    public void Level_ChunksInOrderTwelveApartWrapAndQueueWithoutGap()
    {
        Launch();
        StartRun();
        Level_Manager level = ui.level_Manager;
        for (int i = 0; i < 4; i++) level.LevelChunkActivation();
        // Seven chunks sit 12 apart, from 12 to 84.
        Assert.Equal(new[] { 12f, 24, 36, 48, 60, 72, 84 }, level.chunks.Select(c => c.transform.position.z));
        level.LevelChunkActivation();
        // A fifth activation moves the first chunk to 96, 12 past the last one.
        Assert.Equal(96, level.chunks[0].transform.position.z);

        foreach (string next in new[] { "Rotate", "Move", "Lock", "Wrap", "Still", "Plain" })
        {
            Obstacle chunk = level.chunks.First(c => c.name == next);
            CustomColor color = level.DequeuActiveChunk();
            Assert.Same(chunk.GetPlayerColor(), color);
            // The dequeued color must also name a renderer under the chunk's first child.
            Assert.Contains(color.colorString, chunk.transform.GetChild(0).GetComponentsInChildren<MeshRenderer>().Select(r => r.name));
        }
    }

    [Fact]
    public void Level_ReviveRestartsFromTheChunkTheRunEndedAt()
    {
        Launch();
        StartRun();
        PassRing();
        Die();
        Do("press revive_Btn");
        Do("tap");
        SceneLoop.Step();
        Assert.Equal("Rotate", NextRing().name);
        Assert.Equal(12, NextRing().transform.position.z);
        // After revive the run restarts at the ring it died at, Rotate at z 12, with the first
        // chunk inactive.
        Assert.False(ui.level_Manager.chunks[0].gameObject.activeSelf);
        Assert.Contains(Ball.myColor.colorString, NextRing().meshRenderers.Select(r => r.name));
    }
}
