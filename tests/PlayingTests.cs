// Playing: launch, the run, rings, gaps, coins, music, pause, game over, revive and ads, played through the example's scene and commands; then the branches they rest on.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayingTests : GameTest
{
    /// <summary>
    /// Capped at 900 steps, so an unmet condition ends the loop and the next assertion reports it.
    /// </summary>
    private static void Until(System.Func<bool> done)
    {
        for (int i = 0; i < 900 && !done(); i++) SceneLoop.Step();
    }

    private string Music => Commands.MusicHeard(ui.audio_Manager);
    private float Z => Ball.transform.position.z;
    /// <summary>
    /// When the button is interactable, the press goes through, so a false result has also pressed
    /// it.
    /// </summary>
    private bool Greyed(Button b) => Commands.Run("press " + b.name) == b.name + " is not interactable";

    // NextRing() that skips a passed ring while it closes.
    private Obstacle Ring() => ui.level_Manager.chunks.Where(c => c.gameObject.activeInHierarchy && c.ObstaclesCollider[0].enabled && c.transform.position.z > Z)
                                                      .OrderBy(c => c.transform.position.z).First();

    private enum Aim { Colour, Other, Gap }

    // A part's centre (not on the ring of slabs); for a gap, away from all parts.
    private float Target(Obstacle ring, Aim aim)
    {
        MeshRenderer[] parts = ring.transform.GetChild(0).GetComponentsInChildren<MeshRenderer>();
        // Negating the summed part positions aims opposite their mean, the side of the ring
        // farthest from the parts.
        if (aim == Aim.Gap) return Angle(-parts.Aggregate(Vector3.zero, (sum, p) => sum + p.transform.position));
        return Angle(parts.First(p => (p.name == Ball.myColor.colorString) == (aim == Aim.Colour)).transform.position);
    }

    // Rolls through the next ring as a player does, re-aiming with short drags while it turns or rocks.
    private void Roll(Aim aim)
    {
        Until(() => ui.level_Manager.chunks.Any(c => c.gameObject.activeSelf));
        Obstacle ring = Ring();
        int score = ui.Score;
        // Ends on a new score, a burst, the ball 2 past the ring, or 900 rounds.
        for (int i = 0; i < 900 && ui.Score == score && Ball.mesh.activeSelf && Z < ring.transform.position.z + 2; i++)
        {
            // The difference is wrapped into -180..180: target 10 with the ball at 350 gives (10 -
            // 350 + 540) % 360 - 180 = 20.
            float turn = (Target(ring, aim) - Angle(Ball.mesh.transform.position) + 540) % 360 - 180;
            // Drag counts tenths of a degree (drag 600 turns 60 degrees), so each drag is at most
            // 20 degrees; within 6 degrees the loop just steps.
            if (Mathf.Abs(turn) > 6) Do("drag " + (int)(Mathf.Clamp(turn, -20, 20) * 10));
            else SceneLoop.Step();
        }
    }

    // Score 19 as passes would give it, a real pass, and the music's crossfade.
    private void ReachTwenty()
    {
        // 19 direct increments, then one real pass makes 20.
        for (int i = 0; i < 19; i++) ui.IncreaseScore();
        PassRing();
        Wait(1.1f);
    }

    // Die() at any ring.
    private void Crash()
    {
        Roll(Aim.Other);
        Assert.False(Ball.mesh.activeSelf);
        Wait(1.5f);
    }

    // ---------------------------------------------------------------- playing

    [Fact]
    public void Launch_ShowsMenuWithSavedBallAndSettings()
    {
        PlayerPrefs_Players.UnLockPlayer("Cube");
        PlayerPrefs_Players.SaveSelectedPlayer_Name("Cube");
        PlayerPrefs_Settings.SaveSoundSetUp(false);
        // Saved before the scene is built, as a previous session would leave them.
        PlayerPrefs.Save();
        ui = GameScene.Build();
        SceneLoop.Load();
        // Only 0.5 s of the 1.2 s that Launch waits, so the loading screen is still up.
        Wait(0.5f);
        Assert.True(Shown(ui.loading_Gui.thisPanel));
        Assert.NotEqual("", Commands.Run("tap")); // the loading screen takes the touch
        Wait(0.7f);
        Assert.False(Shown(ui.loading_Gui.thisPanel) || Shown(ui.game_Gui.thisPanel) || Shown(ui.gameOver_Gui.thisPanel));
        Assert.True(Shown(ui.main_Gui.thisPanel));
        // Index 1 holds Cube, the ball saved as selected.
        Assert.Same(ui.Players_Values[1].playerMovement, Ball);
        Assert.True(Ball.gameObject.activeSelf && !ui.Players_Values[0].player.activeSelf);
        Assert.True(ui.settings_Gui.music_Toggle.isOn && !ui.settings_Gui.sound_Toggle.isOn);
        // Sound off sets the listener volume to 0 while the music still plays at 0.60.
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal("light (0.60)", Music);
    }

    [Fact]
    public void Tap_StartsRunWithGameScreenAndFollowingCamera()
    {
        Launch();
        Do("tap");
        Wait(0.45f);
        Assert.False(Shown(ui.main_Gui.thisPanel));
        // 0.45 s into the fade the game screen is partly visible; by 0.7 s its alpha is 1.
        Assert.InRange(ui.game_Gui.thisCanvasGroup.alpha, 0.05f, 0.95f);
        Wait(0.25f);
        Assert.Equal(1, ui.game_Gui.thisCanvasGroup.alpha);
        float z = Z;
        Do("drag 300");
        Wait(0.5f);
        Assert.True(Z > z + 4);
        Vector3 camera = ui.followMovement.transform.position;
        Assert.Equal(0, camera.x);
        // The camera keeps x 0 and follows 6 behind the ball.
        Assert.Equal(Z - 6, camera.z, 3);
    }

    [Fact]
    public void Drag_SteersBallRoundRingEasedOnRelease()
    {
        Launch();
        StartRun();
        Do("drag 600");
        // Right after the drag the ball is short of 60 degrees, and it eases to 60 within 0.2 s.
        Assert.InRange(Angle(Ball.mesh.transform.position), 55, 59.5f);
        Wait(0.2f);
        Assert.Equal(60, Angle(Ball.mesh.transform.position), 0);
    }

    [Fact]
    public void PassRing_ScoresRecoloursSpeedsUpAndAddsRing()
    {
        Launch();
        StartRun();
        Obstacle passed = Ring();
        float z = Z;
        Wait(0.1f);
        // 0.6 in 0.1 s: the run starts at 6 a second.
        Assert.Equal(0.6, Z - z, 0.01);
        PassRing();
        Assert.Equal("1", ui.game_Gui.score_Txt.text);
        Assert.Contains(Ring().transform.GetChild(0).GetComponentsInChildren<MeshRenderer>(), p => p.name == Ball.myColor.colorString);
        Assert.Equal(48, ui.level_Manager.chunks.Where(c => c.gameObject.activeSelf).Max(c => c.transform.position.z));
        z = Z;
        Wait(0.1f);
        Assert.InRange(passed.transform.localScale.x, 0.01f, 0.99f);
        Wait(0.4f);
        // 3.125 in 0.5 s is 6.25 a second, faster after the pass.
        Assert.Equal(3.125, Z - z, 0.01);
        Assert.Equal(Ball.myColor.colorValue, Ball.playerMat.color);
        Assert.False(passed.gameObject.activeSelf);
    }

    [Fact]
    public void Gap_PassedThroughBringsNextChunkAndClosesRing()
    {
        Launch();
        StartRun();
        for (int lap = 0; lap < 4; lap++)
        {
            Ball.unbeatable = true; // the debug flag takes the ball on to the gap, the fourth ring of each seven (six that score)
            Until(() => ui.Score == 3 + 6 * lap);
            Ball.unbeatable = false;
            // The same chunks[6] must be inactive before each gap and active after it, so chunks
            // are used again lap after lap.
            Obstacle gap = Ring(), next = ui.level_Manager.chunks[6];
            Assert.True(gap.dontIncludePlayerColor);
            Assert.False(next.gameObject.activeSelf);
            Assert.DoesNotContain(Ball.myColor.colorString, gap.transform.GetChild(0).GetComponentsInChildren<MeshRenderer>().Select(p => p.name));
            Roll(Aim.Gap);
            Wait(0.3f);
            Assert.True(Ball.mesh.activeSelf && next.gameObject.activeSelf);
            Assert.Equal(3 + 6 * lap, ui.Score);
            // The chunk brought by the gap is placed 36 beyond it.
            Assert.Equal(gap.transform.position.z + 36, next.transform.position.z);
            Assert.True(gap.transform.localScale.x < 1);
            Wait(0.5f);
            Assert.False(gap.gameObject.activeSelf);
        }
    }

    [Fact]
    public void WrongColour_BurstsBallSavesBestAndShowsGameOver()
    {
        Launch();
        StartRun();
        PassRing();
        Crash();
        Assert.True(Ball.DeathParticles[0].isPlaying && ui.audio_Manager.Lose_Audio.isPlaying);
        // The burst's particles take the ball's colour.
        Assert.Equal(Ball.myColor.colorValue, Ball.DeathParticles[0].colorOverLifetime.color.colorMax);
        Assert.Equal(1, PlayerPrefs_Saves.LoadBestScore());
        Assert.True(Shown(ui.gameOver_Gui.thisPanel) && Shown(ui.gameOver_Gui.highscoreImage));
        Assert.Equal(1, ui.gameOver_Gui.thisCanvasGroup.alpha);
        Assert.Equal("1 1", ui.gameOver_Gui.score_Txt.text + " " + ui.gameOver_Gui.bestScore_Txt.text);
    }

    [Fact]
    public void Coins_CollectedCountAndAreSaved_MissedOnesHidden()
    {
        Launch();
        StartRun();
        Ball.unbeatable = true; // the debug flag takes the ball on to the ring of slabs
        // Child 3 of each chunk is taken to be its coin.
        GameObject[] coins = ui.level_Manager.chunks.Select(c => c.transform.GetChild(3).gameObject).ToArray();
        Wait(1f); // at angle 0, over the first chunk's coin
        Assert.Equal(1, ui.Consumables);
        Assert.False(coins[0].activeSelf);
        Assert.True(ui.audio_Manager.Consumable_Audio.isPlaying);
        Assert.True(SceneLoop.Objects.First(o => o.name == "CoinParticle").GetComponent<ParticleSystem>().isPlaying);

        Do("drag 450"); // away from the coin before the slabs
        Until(() => ui.Score == 2);
        int collected = ui.Consumables;
        Until(() => ui.Score == 3);
        Wait(0.3f);
        Assert.True(ui.level_Manager.chunks[2].gameObject.activeSelf);
        Assert.False(coins[2].activeSelf);
        Assert.Equal(collected, ui.Consumables);
        // Coins collected during the run are saved only at game over.
        Assert.Equal(0, PlayerPrefs_Saves.LoadConsumables());
        Ball.unbeatable = false;
        Crash();
        Assert.Equal(collected, PlayerPrefs_Saves.LoadConsumables());
    }

    [Fact]
    public void Music_IntenseAtTwentyFromSamePosition_LightAgainOnRestart()
    {
        Launch();
        StartRun();
        Assert.Equal("light (0.60)", Music);
        ReachTwenty();
        Assert.Equal("intense (0.60)", Music);
        // The intense track starts from the light track's position, which here matches Time.time
        // to one decimal.
        Assert.Equal(Time.time, ui.audio_Manager.IntenseMusic_Audio.time, 1);
        Crash();
        Do("press restart_Btn");
        Wait(1.1f);
        Assert.Equal("light (0.60)", Music);
    }

    [Fact]
    public void Pause_FreezesResumesAndMenuResetsLevel()
    {
        Launch();
        StartRun();
        Do("press pause_Btn");
        Assert.True(Shown(ui.pause_Gui.thisPanel) && !Shown(ui.game_Gui.thisPanel));
        float z = Z;
        Wait(1f);
        // While paused, the ball does not move in a full second.
        Assert.Equal(z, Z);
        Do("press resume_Btn");
        Wait(0.2f);
        Assert.True(Shown(ui.game_Gui.thisPanel));
        // 0.2 s at 6 a second is 1.2, so more than 1 shows the run resumed.
        Assert.True(Z > z + 1);

        Do("back");
        Assert.True(Shown(ui.pause_Gui.thisPanel));
        Do("press menu_Btn");
        Wait(0.5f);
        Assert.True(Shown(ui.main_Gui.thisPanel) && !Shown(ui.pause_Gui.thisPanel));
        // Going to the menu puts the ball back at 0 and deactivates every chunk; the next run's
        // first ring is at 12.
        Assert.Equal(0, Z);
        Assert.DoesNotContain(ui.level_Manager.chunks, c => c.gameObject.activeSelf);
        StartRun();
        Assert.Equal(12, Ring().transform.position.z);
    }

    [Fact]
    public void GameOver_RestartRunsAtOnceOrMenuReturns()
    {
        Launch();
        StartRun();
        PassRing();
        Crash();
        Do("press restart_Btn");
        Wait(0.6f);
        Assert.False(Shown(ui.gameOver_Gui.thisPanel));
        Assert.True(Shown(ui.game_Gui.thisPanel) && Ball.mesh.activeSelf);
        Assert.Equal("0", ui.game_Gui.score_Txt.text);
        // After 0.6 s the restarted ball is between 0.5 and 4, so the run began at once.
        Assert.InRange(Z, 0.5f, 4);
        Assert.Equal(12, Ring().transform.position.z);

        Die(); // below the best: no record badge
        Assert.Equal("0", ui.gameOver_Gui.score_Txt.text);
        Assert.Equal("1", ui.gameOver_Gui.bestScore_Txt.text);
        Assert.False(Shown(ui.gameOver_Gui.highscoreImage));
        Do("press menu_Btn");
        Wait(0.6f);
        Assert.False(Shown(ui.gameOver_Gui.thisPanel));
        Assert.True(Shown(ui.main_Gui.thisPanel) && Ball.mesh.activeSelf);
        Assert.Equal(0, Z);
    }

    [Fact]
    public void Revive_ByVideoShowsBarThenTapContinuesWithScore_OncePerGameOver()
    {
        Launch();
        StartRun();
        PassRing();
        Crash();
        Assert.Contains("rewarded video shown", Printed(() => Do("press revive_Btn")));
        Assert.False(Shown(ui.gameOver_Gui.thisPanel) || Shown(ui.game_Gui.pause_Btn.gameObject));
        Assert.True(Shown(ui.game_Gui.bar));
        float z = Z;
        Wait(0.5f);
        // The revived ball waits in place until a tap.
        Assert.Equal(z, Z);

        Do("tap");
        Assert.True(Shown(ui.game_Gui.pause_Btn.gameObject) && !Shown(ui.game_Gui.bar));
        Roll(Aim.Colour);
        // 1 from before the burst plus 1 after the revive.
        Assert.Equal("2", ui.game_Gui.score_Txt.text);
        Crash(); // once per game over, until a new run
        Assert.True(Greyed(ui.gameOver_Gui.revive_Btn));
        Do("press restart_Btn");
        Wait(0.6f);
        Die();
        // After a restart, revive is offered again, and this call presses it.
        Assert.False(Greyed(ui.gameOver_Gui.revive_Btn));
    }

    [Fact]
    public void Ads_InterstitialOnFirstGameOverThenEveryThirdRoundOrFiveMinutes_BannerShown()
    {
        Launch();
        Assert.True(ui.admob_Manager.bannerShown);
        string[] rounds = new string[4];
        for (int i = 0; i < 4; i++)
        {
            if (i == 0) StartRun();
            else { Do("press restart_Btn"); Wait(0.6f); }
            rounds[i] = Printed(Die);
            Assert.True(Shown(ui.gameOver_Gui.thisPanel));
        }
        // Ads show on the first game over and on the fourth, not on the two between.
        Assert.Contains("Chartboost: interstitial shown", rounds[0]);
        Assert.DoesNotContain("interstitial", rounds[1] + rounds[2]);
        Assert.Contains("Chartboost: interstitial shown", rounds[3]);
        Do("press menu_Btn");
        // 300 s, five minutes, on the menu brings an interstitial at the next game over.
        Wait(300);
        StartRun();
        Assert.Contains("Chartboost: interstitial shown", Printed(Die));
    }

    // ---------------------------------------------------------------- branches and error paths

    [Fact]
    public void BackKey_DuringTransitionsIsIgnored()
    {
        Launch();
        StartRun();
        Do("press pause_Btn");
        Do("press menu_Btn");
        // Back during each fade changes nothing: the menu stays, no pause and no quit.
        Do("back"); // while the menu fades in
        Wait(0.5f);
        Assert.True(Shown(ui.main_Gui.thisPanel));
        Assert.False(Shown(ui.game_Gui.thisPanel) || Shown(ui.pause_Gui.thisPanel));
        Do("tap");
        Wait(0.2f);
        Do("back"); // while the game screen fades in
        Assert.False(SceneLoop.QuitRequested || Shown(ui.pause_Gui.thisPanel));
        Wait(0.5f);
        Roll(Aim.Other);
        Do("back"); // while the game screen fades out
        Wait(1.5f);
        Assert.True(Shown(ui.gameOver_Gui.thisPanel) && !Shown(ui.pause_Gui.thisPanel));
    }

    [Fact]
    public void Music_OffInSettingsNeverHeard_SoundEffectsOffLeaveItHeard()
    {
        PlayerPrefs_Settings.SaveMusicSetUp(false);
        Launch();
        Assert.Equal("none", Music);
        StartRun();
        ReachTwenty();
        Assert.Equal("none", Music);
        Crash();
        Do("press restart_Btn");
        Wait(1.1f);
        Assert.Equal("none", Music);

        SceneLoop.Clear();
        PlayerPrefs_Settings.SaveMusicSetUp(true);
        PlayerPrefs_Settings.SaveSoundSetUp(false);
        Launch();
        Assert.Equal("light (0.60)", Music);
        StartRun();
        ReachTwenty();
        Assert.Equal("intense (0.60)", Music);
    }

    [Fact]
    public void Ads_ChartboostEmpty_AdMobThenGameOverAtOnce_NoneFilled_NoAd()
    {
        Launch();
        // Chartboost with no fill hands the interstitial to AdMob, and game over opens within 0.6
        // s.
        ui.chartboost_Manager.hasFill = false;
        StartRun();
        string shown = Printed(() =>
        {
            SteerToPart(false);
            Until(() => !Ball.mesh.activeSelf);
            Wait(0.6f);
        });
        Assert.Contains("AdMob: interstitial shown", shown);
        Assert.True(Shown(ui.gameOver_Gui.thisPanel));
        Assert.Equal(1, ui.gameOver_Gui.thisCanvasGroup.alpha);

        SceneLoop.Clear();
        Launch();
        ui.chartboost_Manager.hasFill = ui.admob_Manager.hasFill = false;
        StartRun();
        // With both networks empty, no interstitial is shown, yet game over still opens.
        Assert.DoesNotContain("interstitial", Printed(Die));
        Assert.True(Shown(ui.gameOver_Gui.thisPanel));
    }

    [Fact]
    public void Ads_Removed_NoInterstitialNoBannerAndRewardsWithoutVideo()
    {
        PlayerPrefs_Saves.SaveCanShowAds(false);
        // Set before waking, so the scene starts without ads and with no fill from either rewarded
        // network.
        Launch(ui => ui.unityAds_Manager.hasFill = ui.chartboost_Manager.hasFill = false);
        Assert.False(ui.admob_Manager.bannerShown);
        StartRun();
        // Revive is granted with no video: the bar shows though nothing printed "shown".
        Assert.DoesNotContain("shown", Printed(() => { Die(); Do("press revive_Btn"); }));
        Assert.True(Shown(ui.game_Gui.bar));
    }

    [Fact]
    public void Ads_RewardedFromChartboostWhenUnityAdsEmpty_ButtonsHiddenWhenNoneFills()
    {
        Launch(ui => ui.unityAds_Manager.hasFill = false);
        StartRun();
        Die();
        ui.chartboost_Manager.hasFill = false;
        // Chartboost is emptied after this game over opened, yet this press still plays its video.
        Assert.Contains("Chartboost: rewarded video shown", Printed(() => Do("press revive_Btn")));
        Do("tap");
        Crash();
        // At the next game over, with no network filled, both video buttons are hidden.
        Assert.False(Shown(ui.gameOver_Gui.revive_Btn.gameObject) || Shown(ui.gameOver_Gui.consumables_Btn.gameObject));
    }

    [Fact]
    public void Ads_RemovedInShop_BannerHidden()
    {
        Launch();
        ui.inAppManager.MarkPaid(InAppManager.NoAdsId);
        Do("press shop_Btn");
        Wait(0.6f);
        Do("press premium_Btn");
        Assert.False(PlayerPrefs_Saves.LoadCanShowAds());
        // Buying ad removal in the shop also hides the banner.
        Assert.False(ui.admob_Manager.bannerShown);
    }
}
