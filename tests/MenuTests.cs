// Game over's coin video, rate prompt and share, then settings, shop, store, game services, cross promotion and the back key, played through the example's scene and commands; then their branches.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;
using static System.Math;

public class MenuTests : GameTest
{
    /// <summary>
    /// The two social pages that the settings and shop buttons are expected to open, compared in
    /// order against SceneLoop.OpenedURLs.
    /// </summary>
    private const string Facebook = "https://www.facebook.com/samplegamestudio/", Twitter = "https://twitter.com/samplegamestudio/";

    // Quits as Unity does (saving prefs) and launches again.
    private void Relaunch()
    {
        PlayerPrefs.Save();
        // Clearing drops the whole scene, so Launch builds, wakes and loads it again from whatever
        // the saved prefs hold.
        SceneLoop.Clear();
        Launch();
    }

    // Press, then the fade.
    private void Open(string button)
    {
        Do("press " + button);
        // 0.6 s covers a panel's fade; StartRun waits 0.7 s for the game screen instead.
        Wait(0.6f);
    }

    // Rolls on unbeatable (debug flag) to score 5, then bursts on the still ring.
    private void GameOverAtFive()
    {
        // With the flag set, the ball keeps scoring without being steered; the loop gives up after
        // 3000 steps, and the next assertion reports that.
        Ball.unbeatable = true;
        for (int i = 0; i < 3000 && ui.Score < 5; i++) SceneLoop.Step();
        Ball.unbeatable = false;
        Assert.Equal(5, ui.Score);
        Die();
    }


    private Transform ShopButton(string ball) => ui.shop_Gui.ShopButtons.First(b => b.name == "Button " + ball).transform;

    private bool Locked(string ball) => ShopButton(ball).Find("Lock").gameObject.activeSelf;

    /// <summary>
    /// Coins are read back from the saved prefs, not from the running game, so a value only counts
    /// once it is saved.
    /// </summary>
    private static int Coins => PlayerPrefs_Saves.LoadConsumables();

    /// <summary>
    /// Both must hold: the music toggle governs what plays and the sound toggle governs the
    /// listener's volume, as the settings test turns off each one.
    /// </summary>
    private bool Silent => Commands.MusicHeard(ui.audio_Manager) == "none" && AudioListener.volume == 0;

    private Obstacle Chunk(string name) => ui.level_Manager.chunks.First(c => c.name == name);

    /// <summary>
    /// Colour names of the palette, used to check that ring parts and pickups are named after real
    /// colours.
    /// </summary>
    private string[] Palette => ui.colorManager.customColors.Select(c => c.colorString).ToArray();

    // Turn about the axis, -180..180.
    private static float Turn(Transform t) => (Angle(t.localRotation * Vector3.down) + 180) % 360 - 180;

    [Fact]
    public void EarnCoins_VideoPaysTheScoreThenGreysOutUntilNextRun()
    {
        Launch();
        StartRun();
        GameOverAtFive();
        int coins = Coins;
        // The first press plays the video and pays the run's score of 5 as coins; the second press
        // is refused because the button is greyed.
        Do("press consumables_Btn");
        Assert.Equal("consumables_Btn is not interactable", Commands.Run("press consumables_Btn"));
        Assert.Equal(coins + 5, Coins);
        Open("restart_Btn");
        Die();
        // Do asserts no refusal, so this shows a new run makes the coin video available again.
        Do("press consumables_Btn");
    }

    [Fact]
    public void RatePrompt_AsksFromRateScoreAndRateAppOpensStore()
    {
        Launch();
        StartRun();
        // A run scoring 0 is expected to open no prompt; the run scoring 5 below does.
        Die();
        Assert.Null(NPBinding.UI.OpenTitle);
        Open("restart_Btn");
        GameOverAtFive();
        Assert.Equal("Do you Like this Game?", NPBinding.UI.OpenTitle);
        Do("answer Rate App");
        Assert.Equal(new[] { ui.packagesManager.GoogleUrlRate }, SceneLoop.OpenedURLs);
        // Answering Rate App also saves that the pop-up is not to be shown again.
        Assert.False(PlayerPrefs_Settings.LoadShowRatePopUp());
    }

    [Fact]
    public void Share_SharesTheRunsScore()
    {
        Launch();
        StartRun();
        PassRing();
        Die();
        Do("press share_Btn");
        // The shared text carries the score of the run just ended, 1 after one passed ring.
        Assert.Equal("I scored 1 points! Can you beat me?", ui.shareManager.lastShared);
    }

    [Fact]
    public void Settings_TogglesAppliedSavedRestoredLinksAndBack()
    {
        Launch();
        Open("settings_Btn");
        Do("toggle music_Toggle");
        Do("toggle sound_Toggle");
        // Music off gives "none" and sound off gives listener volume 0.
        Assert.True(Silent);
        foreach (string b in new[] { "rate", "facebook", "twitter" }) Do("press " + b + "_Btn");
        Assert.Equal(new[] { ui.packagesManager.GoogleUrlRate, Facebook, Twitter }, SceneLoop.OpenedURLs);
        Open("back_Btn");
        Assert.True(Shown(ui.main_Gui.thisPanel) && !Shown(ui.settings_Gui.thisPanel));

        Relaunch();
        // After saving and relaunching, both toggles come back off and the game is still silent.
        Assert.True(Silent && !ui.settings_Gui.music_Toggle.isOn && !ui.settings_Gui.sound_Toggle.isOn);
        Open("settings_Btn");
        Do("toggle music_Toggle");
        // Turning music back on resumes the light track at volume 0.60.
        Assert.Equal("light (0.60)", Commands.MusicHeard(ui.audio_Manager));
    }

    [Fact]
    public void Shop_BuyLockedBallWithCoinsSelectOwnedRemembered()
    {
        Launch();
        PlayerPrefs_Saves.SaveConsumables(60);
        Open("shop_Btn");
        // The coin label shows the 60 coins saved after launch as soon as the shop opens.
        Assert.Equal("60", ui.shop_Gui.consumables_Txt.text);
        Do("press Button Cube");
        // 60 - 10 = 50 is the price the test expects for Cube.
        Assert.Equal(10, Coins);
        Assert.False(Locked("Cube"));
        Assert.True(Ball.name == "Cube" && Shown(Ball.gameObject));
        // The Selected marker is shown on the second button (Cube) only.
        Assert.Equal(new[] { false, true, false }, ui.shop_Gui.ShopButtons.Select(b => b.transform.Find("Selected").gameObject.activeSelf));
        Do("press Button Ball");
        Assert.Equal("Ball", Ball.name);
        Do("press Button Cube");
        // Pressing an owned ball selects it again at no cost: the coins stay at 10.
        Assert.Equal(10, Coins);

        Relaunch();
        Assert.True(Ball.name == "Cube" && !Locked("Cube"));
    }

    [Fact]
    public void Services_OpenOnGoogleAndNewBestIsReported()
    {
        Launch();
        string printed = Printed(() => { Do("press achievements_Btn"); Do("press leaderBoard_Btn"); });
        Assert.Contains("achievements opened", printed);
        Assert.Contains("leaderboards opened", printed);
        // On the default store no Not Available dialog opens.
        Assert.Null(NPBinding.UI.OpenTitle);
        StartRun();
        PassRing();
        Die();
        // The new best of 1 from this run is the score reported to the leaderboard.
        Assert.Equal(1, ui.alManager.reportedScore);
    }

    [Fact]
    public void BackKey_ClosesSettingsThenQuitsFromMainMenu()
    {
        Launch();
        Do("back");
        Assert.False(SceneLoop.QuitRequested);
        Open("settings_Btn");
        Do("back");
        Wait(0.6f);
        Assert.True(Shown(ui.main_Gui.thisPanel) && !Shown(ui.settings_Gui.thisPanel));
        Assert.False(SceneLoop.QuitRequested);
        // After the settings panel has faded back, a press on the main menu requests a quit, where
        // the press just after launch did not.
        Do("back");
        Assert.True(SceneLoop.QuitRequested);
    }

    [Fact]
    public void CrossPromotion_ButtonShownOrHidden()
    {
        Launch();
        ui.SetCrossPromotionState(false);
        // Hidden, the button refuses the command with "is not shown"; shown again, the press goes
        // through.
        Assert.Equal("crossPromotion_Btn is not shown", Commands.Run("press crossPromotion_Btn"));
        ui.SetCrossPromotionState(true);
        Do("press crossPromotion_Btn");
    }

    [Fact]
    public void ObstacleEffects_TurnScrollRockCloseAndColour()
    {
        Launch();
        // Seven activations, so each chunk whose effect is timed below is active.
        for (int i = 0; i < 7; i++) ui.level_Manager.LevelChunkActivation();
        Effect_Rotate spin = Chunk("Rotate").GetComponent<Effect_Rotate>();
        Transform group = Chunk("Lock").transform.GetChild(0), rocker = Chunk("Wrap").transform.GetChild(0);
        Transform[] slabs = Chunk("Move").GetComponent<Effect_Move>().transforms;
        float[] xs = slabs.Select(s => s.localPosition.x).ToArray();
        Wait(0.5f);
        // 10 to 20 degrees in 0.5 s means a spin of 20 to 40 degrees a second.
        Assert.InRange(Turn(spin.transform), 9.9f, 20.1f);
        // 22.5 degrees at 0.5 s and 45 at 1 s: the rocking ring turns a steady 45 degrees a
        // second.
        Assert.InRange(Turn(rocker), 21.5f, 23.5f);
        Wait(0.5f);
        Assert.InRange(Turn(rocker), 44, 46);
        Wait(0.5f);
        // At 1.5 s one slab has moved past x 4.5 while two of the three first slabs have moved to
        // a lower x than they started at.
        Assert.Equal(1, slabs.Count(s => s.localPosition.x > 4.5f));
        Assert.Equal(2, Enumerable.Range(0, 3).Count(i => slabs[i].localPosition.x < xs[i]));
        Wait(0.6f);
        // By 2.1 s the group stands at -60 degrees; the loop then steps until it has turned back
        // to about 0.
        Assert.InRange(Turn(group), -61, -59);
        for (int i = 0; i < 300 && Turn(group) < -1; i++) SceneLoop.Step();
        Assert.InRange(Turn(group), -1, 1);

        float Respin() { spin.gameObject.SetActive(false); spin.gameObject.SetActive(true); return spin.speed; }
        // Twenty re-activations must give both signs of speed, so the direction is picked afresh
        // on each enable.
        Assert.Equal(2, Enumerable.Range(0, 20).Select(_ => Sign(Respin())).Distinct().Count());
        ui.Score = 10;
        // With the score at 10, the speed picked on enable is between 60 and 80 in size.
        Assert.InRange(Abs(Respin()), 60, 80);

        string[] parts = Chunk("Plain").meshRenderers.Select(r => r.name).ToArray(), locks = group.GetComponentsInChildren<MeshRenderer>().Select(r => r.name).ToArray();
        Assert.Equal(3, parts.Intersect(Palette).Count());
        // Six renderers in the group: the first three names repeat as the last three, and they
        // name three different colours.
        Assert.Equal(locks.Take(3), locks.Skip(3));
        Assert.Equal(3, locks.Distinct().Count());

        Chunk("Still").CloseObstacle();
        // The still ring closes at once, with no shrink.
        Assert.False(Chunk("Still").gameObject.activeSelf);
        Chunk("Plain").CloseObstacle();
        Chunk("Move").CloseObstacle();
        xs = slabs.Select(s => s.localPosition.x).ToArray();
        Wait(0.25f);
        // The plain ring shrinks over time: partway at 0.25 s and inactive by 0.55 s.
        Assert.InRange(Chunk("Plain").transform.localScale.x, 0.01f, 0.99f);
        Wait(0.3f);
        Assert.False(Chunk("Plain").gameObject.activeSelf || Chunk("Move").gameObject.activeSelf);
        // Each slab slides 3 further outward as the ring closes: x -2 ends at -5 and x 2 at 5.
        Assert.Equal(xs.Select(x => x + (x < 0 ? -3 : 3)), slabs.Select(s => s.localPosition.x), (a, b) => Abs(a - b) < 0.01f);
    }

    [Fact]
    public void ColorPickup_NamedFromSequenceVanishesWhenTouched()
    {
        Launch();
        StartRun();
        GameObject pickup = Chunk("Plain").GetComponentsInChildren<ColorChanger>()[0].gameObject;
        string old = pickup.name;
        Assert.Contains(old, Palette);
        // Steps until the ball is 0.5 past the pickup, capped at 120 steps.
        for (int i = 0; i < 120 && Ball.transform.position.z < pickup.transform.position.z + 0.5f; i++) SceneLoop.Step();
        Wait(0.05f);
        Assert.False(pickup.activeSelf);

        for (int i = 0; i < 7; i++) ui.level_Manager.LevelChunkActivation();
        Assert.True(pickup.activeSelf);
        // After another lap of activations the pickup is shown again under a new colour name.
        Assert.NotEqual(old, pickup.name);
    }

    [Fact]
    public void ShopPreview_SelectedBallRollsSwaysAndLoopsAt50()
    {
        Launch();
        Open("shop_Btn");
        Transform mesh = ui.shop_Gui.shopMesh.transform, preview = mesh.parent;
        // Of the preview's meshes only the selected ball's, BallShop, is active.
        Assert.Equal(new[] { "BallShop" }, mesh.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
        Quaternion roll = mesh.localRotation;
        (float x, float z)[] seen = Enumerable.Range(0, 660).Select(_ => { SceneLoop.Step(); return (mesh.localPosition.x, preview.position.z); }).ToArray();
        // Over 660 steps the preview sways sideways between x -1 and 1.
        Assert.Equal((-1.0, 1.0), (Round(seen.Min(s => s.x), 1), Round(seen.Max(s => s.x), 1)));
        // Its z stays under 50 and falls back at least once, so the preview loops.
        Assert.True(seen.Max(s => s.z) < 50 && seen.Zip(seen.Skip(1)).Any(p => p.Second.z < p.First.z));
        Assert.NotEqual(roll, mesh.localRotation);
    }

    [Fact]
    public void EditorHelpers_SetupSetUpShopDestroyShopButtons()
    {
        // Built but not loaded, so the helpers below work on a scene that has not woken.
        ui = GameScene.Build();
        Obstacle plain = Chunk("Plain");
        Transform ring = plain.transform.GetChild(0);
        Assert.Equal(ring.GetComponentsInChildren<MeshRenderer>(true), plain.meshRenderers);
        Assert.Equal(ring.GetComponentsInChildren<Collider>(true), plain.ObstaclesCollider);
        Assert.Equal(new[] { "ChunkActivation", "ChunkDeActivation" }, new[] { plain.ActivationCollider.name, plain.DeActivationCollider.name });
        // Each of the three groups of the Lock ring holds two renderers.
        Assert.Equal(new[] { "Group0 Group0", "Group1 Group1", "Group2 Group2" }, Chunk("Lock").groupRenderers.Select(g => string.Join(" ", g.meshRenderers.Select(r => r.name))));

        Shop_Gui shop = ui.shop_Gui;
        Assert.Equal(new[] { "Button Ball", "Button Cube", "Button Star" }, shop.ShopButtons.Select(b => b.name));
        Vector3 At(int i) => shop.ShopButtons[i].transform.localPosition;
        // Buttons sit three to a row: index i goes to x = -300 + 300 * (i % 3) and y = -200 - 300
        // * (i / 3), so At(1) is (0, -200).
        Assert.Equal(new[] { new Vector3(-300, -200, 0), new Vector3(0, -200, 0), new Vector3(300, -200, 0) }, new[] { At(0), At(1), At(2) });
        Assert.Equal(1000, shop.scrollView.rect.height);
        ui.DestroyShopButtons();
        Assert.DoesNotContain(SceneLoop.Objects, go => go.name.StartsWith("Button "));
        ui.playerPrefs_Players.Players_SetUp = Enumerable.Range(0, 10).Select(i => new PlayersSetUp { columnName = "P" + i }).ToArray();
        ui.SetUpShop();
        Assert.Equal(10, shop.ShopButtons.Count);
        Assert.Equal(new Vector3(-300, -500, 0), At(3));
        Assert.Equal(new Vector3(-300, -1100, 0), At(9));
        // For ten buttons in four rows the height is 200 + 125 + 20 + 3 * 300 = 1245; the three
        // default buttons gave 1000.
        Assert.Equal(200 + 125 + 20 + 3 * 300, shop.scrollView.rect.height);
    }

    [Fact]
    public void Shop_TooFewCoinsFailsWithFlashAndSound()
    {
        Launch();
        PlayerPrefs_Saves.SaveConsumables(30);
        Open("shop_Btn");
        // Star costs more than the 30 saved coins, so the buy fails.
        Do("press Button Star");
        Assert.True(ui.audio_Manager.UnlockFailed_Audio.isPlaying);
        Image lockImage = ShopButton("Star").Find("Lock").GetComponent<Image>();
        float green = 1;
        // Within 24 steps the lock's green drops near 0 and then returns to white.
        for (int i = 0; i < 24; i++) { SceneLoop.Step(); green = Min(green, lockImage.color.g); }
        Assert.InRange(green, 0, 0.05f);
        Assert.Equal(Color.white, lockImage.color);
        Assert.Equal(30, Coins);
        Assert.True(Locked("Star") && Ball.name == "Ball");
    }

    [Fact]
    public void Shop_SocialRewardsPaidOnlyOnce()
    {
        Launch();
        Open("shop_Btn");
        // Each button is pressed twice; the reward is paid once per network (25 + 25 = 50), but
        // the page opens on every press.
        for (int i = 0; i < 2; i++) { Do("press facebookReward_Btn"); Do("press twitterReward_Btn"); }
        Assert.Equal(50, Coins);
        Assert.Equal(new[] { Facebook, Twitter, Facebook, Twitter }, SceneLoop.OpenedURLs);
        Wait(0.6f);
        Assert.Equal("50", ui.shop_Gui.consumables_Txt.text);
        Assert.False(ui.shop_Gui.facebookRewardAvailable.activeSelf || ui.shop_Gui.twitterRewardAvailable.activeSelf);
        Relaunch();
        Open("shop_Btn");
        Do("press facebookReward_Btn");
        // The paid state survives a relaunch: a further press adds nothing and the badge stays
        // hidden.
        Assert.True(Coins == 50 && !ui.shop_Gui.facebookRewardAvailable.activeSelf);
    }

    [Fact]
    public void BackKey_ShopGamePauseAndTransitions()
    {
        Launch();
        Open("shop_Btn");
        Do("back");
        Wait(0.6f);
        Assert.True(Shown(ui.main_Gui.thisPanel) && !Shown(ui.shop_Gui.thisPanel));
        Do("press settings_Btn");
        // Back is pressed during the settings fade-in and is ignored.
        Do("back");
        Wait(0.6f);
        Assert.True(Shown(ui.settings_Gui.thisPanel) && !SceneLoop.QuitRequested);
        Open("back_Btn");
        Do("tap");
        // Back while the game screen fades in neither pauses nor quits.
        Do("back");
        Wait(0.7f);
        Assert.True(Time.timeScale == 1 && !SceneLoop.QuitRequested);
        // Once the game screen is up, back pauses with timeScale 0, and back again resumes.
        Do("back");
        Assert.True(Time.timeScale == 0 && Shown(ui.pause_Gui.thisPanel));
        Do("back");
        Assert.True(Time.timeScale == 1 && Shown(ui.game_Gui.thisPanel) && !Shown(ui.pause_Gui.thisPanel));
    }

    [Fact]
    public void Store_UnpaidNothingPaidUnlocksAllAndRemovesAds()
    {
        Launch();
        Open("shop_Btn");
        Image premium = ui.shop_Gui.premium_Btn.GetComponent<Image>();
        Do("press unlockAll_Btn");
        Do("press premium_Btn");
        // Unpaid, both buttons change nothing: balls stay locked, ads stay on and no purchase
        // sound plays.
        Assert.True(Locked("Cube") && Locked("Star") && PlayerPrefs_Saves.LoadCanShowAds() && !ui.audio_Manager.InApp_Audio.isPlaying);
        Assert.Same(ui.shop_Gui.premiumLocked, premium.sprite);

        ui.inAppManager.MarkPaid(InAppManager.AllPlayersId);
        ui.inAppManager.MarkPaid(InAppManager.NoAdsId);
        Do("press unlockAll_Btn");
        Do("press premium_Btn");
        Assert.False(Locked("Cube") || Locked("Star") || PlayerPrefs_Saves.LoadCanShowAds());
        Assert.True(ui.audio_Manager.InApp_Audio.isPlaying);
        Assert.Same(ui.shop_Gui.premiumUnlocked, premium.sprite);
        Do("press Button Star");
        // Star is selected as an owned ball, with no coins spent.
        Assert.True(Ball.name == "Star" && Coins == 0);
    }

    [Fact]
    public void Store_RestorePurchasesOnlyOnIOS()
    {
        Launch();
        ui.inAppManager.MarkPaid(InAppManager.NoAdsId);
        Open("shop_Btn");
        // On the default store the restore button is hidden, and calling RestorePurchases directly
        // leaves ads on.
        Assert.Equal("restorePurchases_Btn is not shown", Commands.Run("press restorePurchases_Btn"));
        ui.RestorePurchases();
        Assert.True(PlayerPrefs_Saves.LoadCanShowAds());

        SceneLoop.Clear();
        // The store is set in the callback so that the scene wakes already on iOS.
        Launch(ui => ui.packagesManager.whichStore = App_Stores.IOS);
        ui.inAppManager.MarkPaid(InAppManager.NoAdsId);
        Open("shop_Btn");
        Do("press restorePurchases_Btn");
        Assert.False(PlayerPrefs_Saves.LoadCanShowAds());
    }

    [Fact]
    public void Services_NotAvailableDialogOnAmazon()
    {
        Launch(ui => ui.packagesManager.whichStore = App_Stores.Amazon);
        string printed = Printed(() => Do("press achievements_Btn"));
        Assert.Equal("Not Available !", NPBinding.UI.OpenTitle);
        Do("answer Ok");
        Assert.Null(NPBinding.UI.OpenTitle);
        printed += Printed(() => Do("press leaderBoard_Btn"));
        Assert.Equal("Not Available !", NPBinding.UI.OpenTitle);
        // Neither button prints that a service was opened.
        Assert.DoesNotContain("opened", printed);
    }
}
