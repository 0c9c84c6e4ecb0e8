/*
 * Runs the whole menu layer of the game. It wires every button and toggle on the main, settings,
 * shop, pause, game and game-over panels, and moves between them with alpha fades. It keeps
 * whichGuiIsOpen in step so the Escape key always knows what to do. Start builds two instances of
 * each playable character, restores the saved selection and fills the shop lists, and each of
 * those steps relies on lists filled by the step before. Score and Consumables belong to the
 * current run and are written to prefs at game over, while purchases, social rewards and shop
 * unlocks write to prefs at once. Rewarded videos, interstitials and the banner go through the ad
 * managers and are gated by the saved can-show-ads flag; ad completion comes back through static
 * events that are subscribed only while this component is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class Ui_Manager : MonoBehaviour
{
    [Header ("Store Stuff")]
    public ALManager alManager;
    public InAppManager inAppManager;

    [Header("References")]
    public Level_Manager level_Manager;
    public FollowMovement followMovement;
    public PlayerPrefs_Players playerPrefs_Players;
    public Audio_Manager audio_Manager;
    public ShareManager shareManager;
    public PackagesManager packagesManager;
    public InputManager inputManager;
    public ColorManager colorManager;

    [Header("Ads References")]
    public Chartboost_Manager chartboost_Manager;
    public UnityAds_Manager unityAds_Manager;
    public Admob_Manager admob_Manager;

    [Header("Main Guis")]
    public Main_Gui main_Gui;
    public Settings_Gui settings_Gui;
    public Game_Gui game_Gui;
    public Shop_Gui shop_Gui;
    public Pause_Gui pause_Gui;
    public GameOver_Gui gameOver_Gui;
    public Tutorial_Gui tutorial_Gui;
    public Animation_Gui animation_Gui;
    public Loading_Gui loading_Gui;

    [Header("Base Materials")]
    public Material gameBaseMaterial;
    public Material shopBaseMaterial;

    /// <summary>
    /// Rebuilt by PlayersSetUp with one entry per Players_SetUp entry at the same index, so
    /// anything assigned in the inspector is replaced at Start.
    /// </summary>
    public PlayersValues[] Players_Values;
    /// <summary>
    /// Movement component of the game instance shown now. It is reassigned whenever the selection
    /// changes, and every begin, reset and stop call in this class goes to it.
    /// </summary>
    public PlayerMovement playerMovement { get; set; }

    /// <summary>
    /// Consumables picked up in the current run only. SaveGameOver hands it to the save call, and
    /// the menu, restart and revive paths set it back to zero.
    /// </summary>
    public int Consumables { get; set; }
    public int Score { get; set; }
    /// <summary>
    /// Set by Revive and cleared by ContinueRevive, so it is true only between a rewarded revive
    /// and the moment play continues.
    /// </summary>
    [HideInInspector] public bool isRevive;
           
    /// <summary>
    /// Filled by Shop_Initialize in shop-button order, so index i belongs to Players_SetUp entry i.
    /// SetSelectedPlayer and UnlockAllPlayers rely on that pairing.
    /// </summary>
    List<GameObject> SelectedGOs = new List<GameObject>();
    List<GameObject> UnLockedGOs = new List<GameObject>();
    /// <summary>
    /// Interstitial pacing: an ad is allowed once roundsCounter reaches roundsAds, or once
    /// timeBetweenInterstitial seconds have passed since the last one. Starting at 3 rounds and at
    /// -300 seconds makes the very first game over eligible on both counts.
    /// </summary>
    private int roundsCounter = 3;
    private int roundsAds = 3;
    private float lastTimeInterstitial = -300f;
    private float timeBetweenInterstitial = 300f;

    private void Awake()
    {
        //Increase the cap from 200 to 2500
        DOTween.SetTweensCapacity(2500, 2500);

        // Run this only once. 
        if (PlayerPrefs_Saves.LoadRunOnlyOnce())
        {
            // Seeds the saved consumables on first launch and then clears the flag. Without saving
            // false, this block would run again on every launch.
            PlayerPrefs_Saves.SaveConsumables(0);
            // Important line!
            PlayerPrefs_Saves.SaveRunOnlyOnce(false);
            PlayerPrefs.Save();
        }

        // Check FB reward button if available
        if (PlayerPrefs_Saves.LoadFacebookReward())
        {
            // Shows either the available badge or the spent badge for each social reward, based on
            // its saved flag, so shop_Gui must already be assigned when Awake runs.
            IsFacebookRewardAvailable(true);
        }
        else
        {
            IsFacebookRewardAvailable(false);
        }

        // Check TW reward button if available
        if (PlayerPrefs_Saves.LoadTwitterReward())
        {
            IsTwitterRewardAvailable(true);
        }
        else
        {
            IsTwitterRewardAvailable(false);
        }

        // Reset Score
        Consumables = 0;
        Score = 0;
    }

    void Start()
    {
        // Order matters here. PlayersSetUp fills Players_Values and LoadSelectedPlayer searches
        // it. CanvasInitialize runs Shop_Initialize, which fills SelectedGOs, and only after that
        // can SetSelectedPlayer index SelectedGOs.
        PlayersSetUp();
        int selectedPlayer = LoadSelectedPlayer();          
        CanvasInitialize();
        SetSelectedPlayer(selectedPlayer);
        Loading();
        SetStateRestoreBtn();
        SetPremiumButton_Initialize();

        // Run only once
        if (!PlayerPrefs_Saves.LoadLockedPlayers())
        {
            // UnlockAllPlayers writes the flag back as false, so once the flag reads false, every
            // later launch re-applies the unlock and hides the lock overlays that Shop_Initialize
            // has just turned on.
            UnlockAllPlayers(false);
        }
    }
    private void OnEnable()
    {
        // Both ad managers raise static events. Adding here and removing in OnDisable ties the
        // subscription to this component's enabled lifetime. The handler reads Last_AdButton to
        // decide which reward to grant.
        Chartboost_Manager.rewardedEvent += RewardedCompleted;
        UnityAds_Manager.rewardedEvent += RewardedCompleted;
    }

    private void OnDisable()
    {
        Chartboost_Manager.rewardedEvent -= RewardedCompleted;
        UnityAds_Manager.rewardedEvent -= RewardedCompleted;
    }

    /// <summary>
    /// Unity reports the Android hardware back key as KeyCode.Escape, so this check drives back
    /// navigation.
    /// </summary>
    void Update()
    {
        // Watch Back Button of Android
        if (Input.GetKeyDown(KeyCode.Escape))
            Android_BackButton();
    }

    /// <summary>
    /// Every listener plays a click or back sound after its action. AddListener adds to any
    /// existing listeners, and this runs once from Start; a second call would make each click run
    /// its action twice.
    /// </summary>
    void CanvasInitialize()
    {
        // Main Gui
        main_Gui.settings_Btn.onClick.AddListener(() => { OpenSettings(); audio_Manager.MenuClick(); });
        main_Gui.shop_Btn.onClick.AddListener(() => { OpenShop(); audio_Manager.MenuClick(); });
        main_Gui.achievements_Btn.onClick.AddListener(() => { ShowAchievements(); audio_Manager.MenuClick(); });
        main_Gui.leaderBoard_Btn.onClick.AddListener(() => { ShowLeaderBoards(); audio_Manager.MenuClick(); });

        // InitToggles sets isOn before the toggle listeners below are added, so restoring the
        // saved state does not call HandleMusic or HandleSound and plays no click.
        InitToggles();

        // Settings Gui
        settings_Gui.rate_Btn.onClick.AddListener(() => { Rate(); audio_Manager.MenuBack(); });
        settings_Gui.facebook_Btn.onClick.AddListener(() => { LinkFacebookSimple(); audio_Manager.MenuBack(); });
        settings_Gui.twitter_Btn.onClick.AddListener(() => { LinkTwitterSimple(); audio_Manager.MenuBack(); });
        settings_Gui.back_Btn.onClick.AddListener(() => { CloseSettings(); audio_Manager.MenuBack(); });
        settings_Gui.music_Toggle.onValueChanged.AddListener((bool status) => { HandleMusic(status); audio_Manager.MenuClick(); });
        settings_Gui.sound_Toggle.onValueChanged.AddListener((bool status) => { HandleSound(status); audio_Manager.MenuClick(); });

        // Game Gui
        game_Gui.pause_Btn.onClick.AddListener(() => { PauseGame(); audio_Manager.MenuClick(); });

        // Shop Gui
        Shop_Initialize();
        // Shop_Initialize walks shop_Gui.ShopButtons as it stands at this moment; only buttons
        // already in that list get a click listener and entries in SelectedGOs and UnLockedGOs.
        shop_Gui.CloseDefault_Items();
        shop_Gui.facebookReward_Btn.onClick.AddListener(() => { LinkFacebookReward(); audio_Manager.MenuClick(); });
        shop_Gui.twitterReward_Btn.onClick.AddListener(() => { LinkTwitterReward(); audio_Manager.MenuClick(); });
        shop_Gui.unlockAll_Btn.onClick.AddListener(() => { PurchaseUnlockAll(); audio_Manager.MenuClick(); });
        shop_Gui.premium_Btn.onClick.AddListener(() => { PurchasePremium(); audio_Manager.MenuClick(); });
        shop_Gui.restorePurchases_Btn.onClick.AddListener(() => { RestorePurchases(); audio_Manager.MenuClick(); });
        shop_Gui.back_Btn.onClick.AddListener(() => { CloseShop(); audio_Manager.MenuBack(); });

        // Pause Gui
        pause_Gui.resume_Btn.onClick.AddListener(() => { ResumeGame(); audio_Manager.MenuClick(); });
        pause_Gui.menu_Btn.onClick.AddListener(() => { PauseMainMenu(); audio_Manager.MenuClick(); });

        // GameOver Gui
        gameOver_Gui.restart_Btn.onClick.AddListener(() => { Restart(); audio_Manager.MenuClick(); });
        gameOver_Gui.menu_Btn.onClick.AddListener(() => { GameOverMainMenu(); audio_Manager.MenuClick(); });
        gameOver_Gui.rate_Btn.onClick.AddListener(() => { Rate(); audio_Manager.MenuClick(); });
        // Each of these two buttons records which reward was asked for before calling AdLogic,
        // because RewardedCompleted reads Last_AdButton when an ad reports completion.
        gameOver_Gui.revive_Btn.onClick.AddListener(() => { Last_AdButton = LastPressed_AdButton.Revive; AdLogic(); audio_Manager.MenuClick(); });
        gameOver_Gui.consumables_Btn.onClick.AddListener(() => { Last_AdButton = LastPressed_AdButton.EarnConsumable; AdLogic(); audio_Manager.MenuClick(); });
        gameOver_Gui.share_Btn.onClick.AddListener(() => { shareManager.Share(Score); audio_Manager.MenuClick(); });
    }

    void SetConsumablesTexts()
    {
        // Shows the saved total, not this run's Consumables, so it must be called after any save
        // that changes that total.
        shop_Gui.consumables_Txt.text = "" + PlayerPrefs_Saves.LoadConsumables();
    }

    //Activates/Deactivates the cross promotion button, taking the state (true or false) as parameter.
    public void SetCrossPromotionState(bool state)
    {
        main_Gui.crossPromotion_Btn.gameObject.SetActive(state);
    }


    /// <summary>
    /// Called only by iOS (have to activate on the iOS button on Shop GUI)
    /// </summary>
    public void RestorePurchases()
    {
        // Restore Parchases for iOS (important!)
        if (packagesManager.whichStore == App_Stores.IOS)
        {
            inAppManager.RestorePurchases(); 
        }
    }

    public void SetStateRestoreBtn()
    {
        // The restore button is visible only for the iOS store value, matching the guard in
        // RestorePurchases.
        if (packagesManager.whichStore == App_Stores.IOS)
        {
            shop_Gui.restorePurchases_Btn.gameObject.SetActive(true);
        }
        else
        {
            shop_Gui.restorePurchases_Btn.gameObject.SetActive(false);
        }
    }

    public void SetPremiumButton_Purchase()
    {
        shop_Gui.premium_Btn.GetComponent<Image>().sprite = shop_Gui.premiumUnlocked;
    }

    public void SetPremiumButton_Initialize()
    {
        // if has not already unlocked ads
        if (PlayerPrefs_Saves.LoadCanShowAds())
        {
            // When LoadCanShowAds is true, premium has not been bought and the locked sprite is
            // shown; UnlockPremium clears the flag and swaps to the unlocked sprite.
            shop_Gui.premium_Btn.GetComponent<Image>().sprite = shop_Gui.premiumLocked;
        }
        else
        {
            shop_Gui.premium_Btn.GetComponent<Image>().sprite = shop_Gui.premiumUnlocked;
        }
    }

    public void PurchasePremium()
    {
        // Only starts the purchase through inAppManager; nothing in this method changes saved
        // state.
        inAppManager.PurchaseNoAds();
    }

    public void PurchaseUnlockAll()
    {
        inAppManager.PurchaseAllPlayers();
    }

    public void UnlockPremium()
    {
        // Clearing this flag turns off every ad path in this class. AdLogic grants rewards
        // directly, IntersitialAdLogic goes straight to game over, and ShowBanner does nothing.
        PlayerPrefs_Saves.SaveCanShowAds(false);
        PlayerPrefs.Save();

        SetPremiumButton_Purchase();
        HideBanner();
    }

    public void UnlockAllPlayers(bool playSound)
    {
        // Hides every lock overlay collected by Shop_Initialize. It then marks each Players_SetUp
        // entry unlocked both in prefs and in memory, so Unlock_Selected treats each one as
        // selectable right away.
        for (int i = 0; i < UnLockedGOs.Count; i++)
        {
            UnLockedGOs[i].SetActive(false);
        }
        for (int i = 0; i < playerPrefs_Players.Players_SetUp.Length; i++)
        {
            PlayerPrefs_Players.UnLockPlayer(playerPrefs_Players.Players_SetUp[i].columnName);
            playerPrefs_Players.Players_SetUp[i].status = "unlocked";
        }

        // Saves the flag that Start checks. PlayerPrefs.Save writes prefs to disk now instead of
        // when the app quits.
        PlayerPrefs_Saves.SaveLockedPlayers(false);
        PlayerPrefs.Save();

        // Start passes false so the unlock it re-applies at launch makes no sound.
        if (playSound)
        {
            audio_Manager.InApp();
        }
    }

    public void LinkFacebookReward()
    {
        // The reward is granted once: its flag is cleared and saved before the page opens, and
        // later taps only open the page. Invoke finds SetConsumablesTexts by name and runs it
        // after half a second, so that string must match the method name.
        if (PlayerPrefs_Saves.LoadFacebookReward())
        {
            // Passes rewardSocialMedia to the same save call that every other consumable change in
            // this class goes through.
            PlayerPrefs_Saves.SaveConsumables(shop_Gui.rewardSocialMedia);
            PlayerPrefs_Saves.SaveFacebookReward(false);
            PlayerPrefs.Save();
            IsFacebookRewardAvailable(false);
            Invoke("SetConsumablesTexts", 0.5f);
        }
        Application.OpenURL("https://www.facebook.com/samplegamestudio/");
    }

    public void LinkFacebookSimple()
    {
        Application.OpenURL("https://www.facebook.com/samplegamestudio/");
    }

    /// <summary>
    /// Exactly one of the two badges is active at any time.
    /// </summary>
    public void IsFacebookRewardAvailable(bool isAvailable)
    {
        shop_Gui.facebookRewardAvailable.SetActive(isAvailable);
        shop_Gui.facebookRewardNotAvailable.SetActive(!isAvailable);
    }

    public void LinkTwitterReward()
    {
        // Same one-time grant as LinkFacebookReward but with its own saved flag, so each network's
        // reward can be claimed once.
        if (PlayerPrefs_Saves.LoadTwitterReward())
        {
            PlayerPrefs_Saves.SaveConsumables(shop_Gui.rewardSocialMedia);
            PlayerPrefs_Saves.SaveTwitterReward(false);
            PlayerPrefs.Save();
            IsTwitterRewardAvailable(false);
            Invoke("SetConsumablesTexts", 0.5f);
        }
        Application.OpenURL("https://twitter.com/samplegamestudio/");
    }

    public void LinkTwitterSimple()
    {
        Application.OpenURL("https://twitter.com/samplegamestudio/");
    }

    public void IsTwitterRewardAvailable(bool isAvailable)
    {
        shop_Gui.twitterRewardAvailable.SetActive(isAvailable);
        shop_Gui.twitterRewardNotAvailable.SetActive(!isAvailable);
    }

    public void ShowAchievements()
    {
        // Show Achievements if Google or IOS
        if (packagesManager.whichStore == App_Stores.Google || packagesManager.whichStore == App_Stores.IOS)
        {
            // Any other store value, such as Amazon, gets the coming-soon popup instead.
            alManager.ShowAchievements();
        }
        else
        {
            MessagePopUp();
        }
    }

    public void ShowLeaderBoards()
    {
        // Show LeaderBoards if Google or IOS
        if (packagesManager.whichStore == App_Stores.Google || packagesManager.whichStore == App_Stores.IOS)
        {
            alManager.ShowLeaderboards();
        }
        else
        {
            MessagePopUp();
        }
    }

    public void Rate()
    {
        // A store value other than the three checked here opens nothing.
        if (packagesManager.whichStore == App_Stores.Amazon)
        {
            Application.OpenURL(packagesManager.AmazonUrlRate);
        }
        else if (packagesManager.whichStore == App_Stores.Google)
        {
            Application.OpenURL(packagesManager.GoogleUrlRate);
        }
        else if (packagesManager.whichStore == App_Stores.IOS)
        {
            Application.OpenURL(packagesManager.IOSUrlRate);
        }
    }

    // Checks the number of score to show the native message.
    public void OpenRatePopUp(int Score)
    {
        // The parameter shadows the Score property. For example, with rateScore at 50, a score of
        // 49 never prompts, while 50 or more prompts only while the saved rate flag is still true.
        if (Score >= game_Gui.rateScore)
        {
            if (PlayerPrefs_Settings.LoadShowRatePopUp())
            {
                NativeRatePopUp();
            }
        }
    }

    //Shows a native (robot) popup to ask the player if he/she wants to rate the game.
    public void NativeRatePopUp()
    {
        string storeUrl = string.Empty;
        if (packagesManager.whichStore == App_Stores.Amazon)
        {
            storeUrl = packagesManager.AmazonUrlRate;
        }
        else if (packagesManager.whichStore == App_Stores.Google)
        {
            storeUrl = packagesManager.GoogleUrlRate;
        }

        string title = "Do you Like this Game?";
        string message = "Please take a moment to rate it.\nThank you!";
        // These labels are also the keys that RatePopUpClosed switches on, and the callback
        // receives the pressed label, so a label must be changed in both places.
        string[] buttons = new string[] { "Rate App", "No,Thanks", "Later" };

        NPBinding.UI.ShowAlertDialogWithMultipleButtons(title, message, buttons, RatePopUpClosed);
    }

    void RatePopUpClosed(string _buttonPressed)
    {
        // A label that matches no case leaves the saved flag unchanged.
        switch (_buttonPressed)
        {
            // Rate App and No,Thanks turn the prompt off for good; Later leaves it on for a later round.
            case "Rate App":
                PlayerPrefs_Settings.SaveCanShowRatePopUp(false);
                Rate();
                break;
            case "No,Thanks":
                PlayerPrefs_Settings.SaveCanShowRatePopUp(false);
                break;
            case "Later":
                PlayerPrefs_Settings.SaveCanShowRatePopUp(true);
                break;
        }
    }

    public void MessagePopUp()
    {
        // Single-button notice with an empty callback; closing it has no effect on state.
        NPBinding.UI.ShowAlertDialogWithSingleButton("Not Available !", "Coming Soon !", "Ok", (_buttonPressed) => { });
    }

    public void StartGame()
    {
        // Movement starts before the fade, so play begins while the menu fades out. Only the score
        // text is reset here; Score itself is zeroed by Awake and by the paths back to the menu.
        audio_Manager.MenuClick();
        playerMovement.Begin();
        followMovement.gameCanPlay = true;
        ResetScore();

        // StopCoroutine with a string stops only coroutines started with that same string, which
        // is why every transition in this class is started by name; restarting ends any earlier
        // run.
        StopCoroutine("StartGame_CR");
        StartCoroutine("StartGame_CR");
    }

    //Fades out the main menu and fades in the Game Screen
    IEnumerator StartGame_CR()
    {
        // Between makes the back key do nothing during the fade. Each loop adds deltaTime divided
        // by the duration to t, so at 60 fps a 0.3 s fade takes about 18 frames, and SmoothStep
        // eases its start and end.
        SetWhichGuiIsOpen(WhichGuiIsOpen.Between);

        // Disable Main_Gui Panel Button's Interractability
        main_Gui.thisCanvasGroup.interactable = false;

        float t = 0;
        float lerpDuration = 0.3f;
        while (t < 1)
        {
            t += Time.deltaTime / lerpDuration;
            main_Gui.thisCanvasGroup.alpha = Mathf.Lerp(1f, 0f, Mathf.SmoothStep(0, 1, t));
            yield return null;
        }
        // The main panel's alpha and interactable flag are restored after it is hidden, so it
        // shows normally the next time it is activated.
        main_Gui.thisPanel.SetActive(false);
        // Enable Main_Gui Panel Button's Interractability
        main_Gui.thisCanvasGroup.alpha = 1f;
        main_Gui.thisCanvasGroup.interactable = true;

        // The game panel comes in transparent and not interactable, and it only accepts input once
        // it is fully faded in.
        game_Gui.thisPanel.SetActive(true);
        game_Gui.thisCanvasGroup.alpha = 0f;
        game_Gui.thisCanvasGroup.interactable = false;

        t = 0;
        lerpDuration = 0.3f;
        while (t < 1)
        {
            t += Time.deltaTime / lerpDuration;
            game_Gui.thisCanvasGroup.alpha = Mathf.Lerp(0f, 1f, Mathf.SmoothStep(0, 1, t));
            yield return null;
        }

        game_Gui.thisCanvasGroup.interactable = true;
        SetWhichGuiIsOpen(WhichGuiIsOpen.Game_Gui);
    }

    //Fades out the main menu and fades in the Settings screen.
    void OpenSettings()
    {
        StopCoroutine("OpenSettings_CR");
        StartCoroutine("OpenSettings_CR");
    }

    void CloseSettings()
    {
        StopCoroutine("CloseSettings_CR");
        StartCoroutine("CloseSettings_CR");
    }

    IEnumerator OpenSettings_CR()
    {
        // Uses animation_Gui as a cover: it fades in over 0.25 s, the panels are swapped
        // underneath while it is opaque, and then it fades out. Plain Lerp makes these fades
        // linear, and the shop transitions use the same pattern.
        SetWhichGuiIsOpen(WhichGuiIsOpen.Between);
        animation_Gui.thisPanel.SetActive(true);
        animation_Gui.thisCanvasGroup.alpha = 0f;

        float t = 0;
        float lerpDuration = 0.25f;
        while (t < 1)
        {
            t += Time.deltaTime / lerpDuration;
            animation_Gui.thisCanvasGroup.alpha = Mathf.Lerp(0f, 1f, t);
            yield return null;
        }
        // touchPanel is switched off and back on together with the main panel in every menu swap.
        main_Gui.thisPanel.SetActive(false);
        main_Gui.touchPanel.SetActive(false);

        settings_Gui.thisPanel.SetActive(true);

        t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / lerpDuration;
            animation_Gui.thisCanvasGroup.alpha = Mathf.Lerp(1f, 0f, t);
            yield return null;
        }
        animation_Gui.thisPanel.SetActive(false);
        SetWhichGuiIsOpen(WhichGuiIsOpen.Settings_Gui);
    }

    IEnumerator CloseSettings_CR()
    {
        SetWhichGuiIsOpen(WhichGuiIsOpen.Between);
        animation_Gui.thisPanel.SetActive(true);
        animation_Gui.thisCanvasGroup.alpha = 0f;

        float t = 0;
        float lerpDuration = 0.25f;
        while (t < 1)
        {
            t += Time.deltaTime / lerpDuration;
            animation_Gui.thisCanvasGroup.alpha = Mathf.Lerp(0f, 1f, t);
            yield return null;
        }
        main_Gui.thisPanel.SetActive(true);
        main_Gui.touchPanel.SetActive(true);

        // Turn the panels off.
        settings_Gui.thisPanel.SetActive(false);

        t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / lerpDuration;
            animation_Gui.thisCanvasGroup.alpha = Mathf.Lerp(1f, 0f, t);
            yield return null;
        }
        animation_Gui.thisPanel.SetActive(false);
        // Back on the main menu the state becomes CanQuit, so the next back press quits the
        // application.
        SetWhichGuiIsOpen(WhichGuiIsOpen.CanQuit);
    }

    void InitToggles()
    {
        // Sprites are set here by hand, because at this point no toggle listener exists yet to
        // update them.
        bool sound = PlayerPrefs_Settings.LoadSoundSetUp();
        if (sound)
        {
            settings_Gui.sound_Toggle.isOn = true;
            settings_Gui.sound_Toggle.GetComponent<Image>().sprite = settings_Gui.soundIsOn;
        }
        else
        {
            settings_Gui.sound_Toggle.isOn = false;
            settings_Gui.sound_Toggle.GetComponent<Image>().sprite = settings_Gui.soundIsOff;
        }

        bool music = PlayerPrefs_Settings.LoadMusicSetUp();
        if (music)
        {
            settings_Gui.music_Toggle.isOn = true;
            settings_Gui.music_Toggle.GetComponent<Image>().sprite = settings_Gui.musicIsOn;
        }
        else
        {
            settings_Gui.music_Toggle.isOn = false;
            settings_Gui.music_Toggle.GetComponent<Image>().sprite = settings_Gui.musicIsOff;
        }
    }

    void HandleMusic(bool status)
    {
        if (status)
        {
            // Turning music on restores audio_Manager's configured background volume rather than a
            // fixed level. Either choice is saved so InitToggles restores it at the next launch.
            audio_Manager.SetBackGroundMusicVolume(audio_Manager.backgroundMusicVolume);
            settings_Gui.music_Toggle.GetComponent<Image>().sprite = settings_Gui.musicIsOn;
            PlayerPrefs_Settings.SaveMusicSetUp(true);
        }
        else
        {
            audio_Manager.SetBackGroundMusicVolume(0);
            settings_Gui.music_Toggle.GetComponent<Image>().sprite = settings_Gui.musicIsOff;
            PlayerPrefs_Settings.SaveMusicSetUp(false);
        }
    }

    void HandleSound(bool status)
    {
        if (status)
        {
            // Sound switches between 1 and 0, while music switches between the stored background
            // level and 0.
            audio_Manager.SetAudioListernerVolume(1);
            settings_Gui.sound_Toggle.GetComponent<Image>().sprite = settings_Gui.soundIsOn;
            PlayerPrefs_Settings.SaveSoundSetUp(true);
        }
        else
        {
            audio_Manager.SetAudioListernerVolume(0);
            settings_Gui.sound_Toggle.GetComponent<Image>().sprite = settings_Gui.soundIsOff;
            PlayerPrefs_Settings.SaveSoundSetUp(false);
        }
    }

    public void IncreaseScore()
    {
        // Default amount is 1.
        IncreaseScore(1);
    }

    public void IncreaseScore(int amount)
    {
        // The intense track starts only when Score lands exactly on 20. Going from 19 to 21 with
        // amount 2 skips it, and it fires at most once per run because Score only rises until it
        // is reset.
        Score += amount;
        game_Gui.score_Txt.text = Score + "";

        if (Score == 20)
            audio_Manager.IntenseMusic();
    }

    public void ResetScore()
    {
        // Only the on-screen text is reset; Score is zeroed by Awake, PauseMainMenu, Restart and
        // GameOverMainMenu.
        game_Gui.score_Txt.text = 0 + "";
    }

    public void IncreaseConsumables()
    {
        // Counts this run only; it reaches prefs only through SaveGameOver.
        Consumables++;
    }

    public void PauseGame()
    {
        SetWhichGuiIsOpen(WhichGuiIsOpen.Pause_Gui);
        // A time scale of 0 freezes anything driven by Time.deltaTime, including the fades in this
        // class; ResumeGame and PauseMainMenu set it back to 1.
        Time.timeScale = 0f;
        game_Gui.thisPanel.SetActive(false);
        pause_Gui.thisPanel.SetActive(true);
    }

    // When the player plays the rewarded video, the game doesn't stop, therefore we want to resume playing after pause.
    public void ContinueRevive()
    {
        // Undoes what Revive set up: it hides the bar, shows the pause button again, and restarts
        // movement and follow.
        SetWhichGuiIsOpen(WhichGuiIsOpen.Game_Gui);
        isRevive = false;
        audio_Manager.MenuClick();
        game_Gui.bar.SetActive(false);
        game_Gui.pause_Btn.gameObject.SetActive(true);
        playerMovement.Begin();
        followMovement.gameCanPlay = true;
    }

    void OpenShop()
    {
        // Refreshes the shop total before the fade, so the number is already correct when the shop
        // appears.
        SetConsumablesShop();
        StopCoroutine("OpenShop_CR");
        StartCoroutine("OpenShop_CR");
    }

    void CloseShop()
    {
        SetConsumablesTexts();
        StopCoroutine("CloseShop_CR");
        StartCoroutine("CloseShop_CR");
    }

    IEnumerator OpenShop_CR()
    {
        // Same covered swap as OpenSettings_CR, but it ends in the Shop_Gui state so that the back
        // key closes the shop.
        SetWhichGuiIsOpen(WhichGuiIsOpen.Between);
        animation_Gui.thisPanel.SetActive(true);
        animation_Gui.thisCanvasGroup.alpha = 0f;

        float t = 0;
        float lerpDuration = 0.25f;
        while (t < 1)
        {
            t += Time.deltaTime / lerpDuration;
            animation_Gui.thisCanvasGroup.alpha = Mathf.Lerp(0f, 1f, t);
            yield return null;
        }
        main_Gui.thisPanel.SetActive(false);
        main_Gui.touchPanel.SetActive(false);

        // Setting Up Gui
        shop_Gui.thisPanel.SetActive(true);
        t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / lerpDuration;
            animation_Gui.thisCanvasGroup.alpha = Mathf.Lerp(1f, 0f, t);
            yield return null;
        }
        animation_Gui.thisPanel.SetActive(false);
        SetWhichGuiIsOpen(WhichGuiIsOpen.Shop_Gui);
    }

    IEnumerator CloseShop_CR()
    {
        // Mirror of OpenShop_CR; it ends in CanQuit because the main menu is showing again.
        SetWhichGuiIsOpen(WhichGuiIsOpen.Between);
        animation_Gui.thisPanel.SetActive(true);
        animation_Gui.thisCanvasGroup.alpha = 0f;

        float t = 0;
        float lerpDuration = 0.25f;
        while (t < 1)
        {
            t += Time.deltaTime / lerpDuration;
            animation_Gui.thisCanvasGroup.alpha = Mathf.Lerp(0f, 1f, t);
            yield return null;
        }
        main_Gui.thisPanel.SetActive(true);
        main_Gui.touchPanel.SetActive(true);

        // Turn the panels off.
        shop_Gui.thisPanel.SetActive(false);

        // Setting Up Gui
        t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / lerpDuration;
            animation_Gui.thisCanvasGroup.alpha = Mathf.Lerp(1f, 0f, t);
            yield return null;
        }
        animation_Gui.thisPanel.SetActive(false);
        SetWhichGuiIsOpen(WhichGuiIsOpen.CanQuit);
    }

    //The shop is completed on runtime. 1st and 3rd buttons (on sides) have different positions than the (middle) second button.
    public void SetUpShop()
    {
        // Lays out one cloned button per Players_SetUp entry in a three-column grid. The three
        // row-1 templates give the column X values, and the gap between row 1 and row 2 gives the
        // row spacing. The list is cleared first so that ShopButtons holds only this build.
        shop_Gui.ShopButtons.Clear();

        int playersCount = playerPrefs_Players.Players_SetUp.Length;
        Vector2 tempBtnSize = shop_Gui.btn1_Row1.rect.size;

        float tempYDiff = Mathf.Abs(shop_Gui.btn1_Row2.localPosition.y - shop_Gui.btn1_Row1.localPosition.y);

        float tempBtn1X = shop_Gui.btn1_Row1.localPosition.x;
        float tempBtn2X = shop_Gui.btn2_Row1.localPosition.x;
        float tempBtn3X = shop_Gui.btn3_Row1.localPosition.x;

        float tempBtnY = shop_Gui.btn1_Row1.localPosition.y;

        // Get ScrollView size parameters with current anchors.
        Vector2 tempScrollViewSize = shop_Gui.scrollView.rect.size;

        //Change Size of ScrollView and calculate Button Rows.
        float tempYScrollViewSize;

        // Base content height reaches past the first row: the row's distance from the top, plus
        // half the button's width, plus 20 units.
        tempYScrollViewSize = Mathf.Abs(tempBtnY) + (shop_Gui.btn1_Row1.rect.size.x / 2) + 20;

        // extraRowsCount is the number of rows beyond the first, which is count/3 rounded up,
        // minus 1. With 7 players, 7/3 gives 2 with a remainder, so there are 2 extra rows; 9
        // gives 3, minus 1 for the exact multiple, which is also 2. With 0 players the result is
        // -1 and the loop below adds nothing.
        int extraRowsCount = playersCount;
        extraRowsCount /= 3;
        if (playersCount % 3 == 0)
        {
            extraRowsCount--;
        }

        for (int i = 0; i < extraRowsCount; i++)
        {
            tempYScrollViewSize = tempYScrollViewSize + tempYDiff;
        }

        // The content never becomes shorter than the scroll view's current height.
        if (tempYScrollViewSize <= tempScrollViewSize.y)
        {
            tempYScrollViewSize = tempScrollViewSize.y;
        }

        // Support 2 size.
        shop_Gui.scrollView.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, tempScrollViewSize.x);
        shop_Gui.scrollView.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, tempYScrollViewSize);

        // Draw Button.
        int orderCounter = 0;
        float tempBtnX = 0;
        float tempBtnYIncrement = tempBtnY;
        // The column comes from i % 3, and orderCounter moves one row spacing down every third
        // button. With 7 players, buttons 0 to 2 sit at tempBtnY, 3 to 5 at one spacing lower, and
        // button 6 alone at two spacings lower in the first column.
        for (int i = 0; i < playersCount; i++)
        {
            // Set central row button X value.
            if (i % 3 == 0)
            {
                tempBtnX = tempBtn1X;
            }
            else if (i % 3 == 1)
            {
                tempBtnX = tempBtn2X;
            }
            else if (i % 3 == 2)
            {
                tempBtnX = tempBtn3X;
            }

            // Draw additional buttons.
            if (orderCounter == 3)
            {
                tempBtnYIncrement -= tempYDiff;
                orderCounter = 0;
            }

            // Instantiate Button.
            GameObject TempGO = Instantiate(shop_Gui.btn1_Row1.gameObject);
            // Passing true keeps the world position during reparenting; the local position is set
            // explicitly below anyway.
            TempGO.transform.SetParent(shop_Gui.scrollView.transform, true);// Make it as a child of scrollView to use unity mask.
            TempGO.SetActive(true);//Turn on object to instantiate

            TempGO.name = "Button " + playerPrefs_Players.Players_SetUp[i].columnName;

            // Add item to list.
            shop_Gui.ShopButtons.Add(TempGO);

            // Set recttransform.
            RectTransform TempGORect = TempGO.GetComponent<RectTransform>();
            TempGORect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, tempBtnSize.x);
            TempGORect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, tempBtnSize.y);
            TempGORect.localPosition = new Vector3(tempBtnX, tempBtnYIncrement, 0);

            orderCounter++;
        }
    }

    public void DestroyShopButtons()
    {
        // Destroys the button objects but leaves their entries in ShopButtons; SetUpShop clears
        // the list before it rebuilds.
        int tempCount = shop_Gui.ShopButtons.Count;
        for (int i = 0; i < tempCount; i++)
        {
            DestroyImmediate(shop_Gui.ShopButtons[i]);
        }
    }

    public void Shop_Initialize()
    {
        // Initialize Shop Buttons.
        int counter = shop_Gui.ShopButtons.Count;
        // Button i is paired with Players_SetUp[i], so ShopButtons must be in that order, which is
        // the order SetUpShop builds.
        for (int i = 0; i < counter; i++)
        {
            GameObject ShopButton = shop_Gui.ShopButtons[i];
            Button tempButton = ShopButton.GetComponent<Button>();

            // Get childs of button.
            Image playerImg = ShopButton.GetComponentsInChildren<Transform>(true)[1].gameObject.GetComponent<Image>();
            GameObject selectedGO = ShopButton.GetComponentsInChildren<Transform>(true)[2].gameObject;
            GameObject unlockGO = ShopButton.GetComponentsInChildren<Transform>(true)[4].gameObject;
            Text priceTxt = ShopButton.GetComponentsInChildren<Transform>(true)[6].gameObject.GetComponent<Text>();

            // Add selected GO to list
            SelectedGOs.Add(selectedGO);
            UnLockedGOs.Add(unlockGO);

            // Add onClickListener to buttons.
            PlayersSetUp temp = playerPrefs_Players.Players_SetUp[i];
            // temp is a fresh local on each iteration, so every listener captures its own entry
            // and not the loop's last one.
            tempButton.onClick.AddListener(() => { Unlock_Selected(temp, unlockGO, unlockGO.GetComponent<Image>()); });
            playerImg.sprite = temp.shopSprite;

            // Set up unlock.
            if (temp.status.Equals("unlocked"))
            {
                // A status that is neither string leaves the overlay as the template had it.
                unlockGO.SetActive(false);
            }
            else if (temp.status.Equals("locked"))
            {
                unlockGO.SetActive(true);
            }

            // Set up price.
            priceTxt.text = "" + temp.price;
        }
    }

    void SetConsumablesShop()
    {
        // Same refresh as SetConsumablesTexts, reading the saved total.
        shop_Gui.consumables_Txt.text = "" + PlayerPrefs_Saves.LoadConsumables();
    }

    void Unlock_Selected(PlayersSetUp value, GameObject unLockItems, Image Unlock_Img)
    {
        // There are three outcomes. An unlocked entry is simply selected. A locked entry with
        // enough saved consumables is paid for and selected. Otherwise the lock image flashes and
        // nothing is selected. For example, at a price of 100 with 120 saved, -100 is passed to
        // the save call and the entry unlocks; with 80 saved, the flash runs instead.
        bool allFine = false;

        if (value.status.Equals("unlocked"))
        {
            allFine = true;
            audio_Manager.Select();
        }
        else if (value.status.Equals("locked"))
        {
            if (PlayerPrefs_Saves.LoadConsumables() >= value.price)
            {
                PlayerPrefs_Saves.SaveConsumables(-value.price);
                PlayerPrefs_Players.UnLockPlayer(value.columnName);
                unLockItems.SetActive(false);
                value.status = "unlocked";

                allFine = true;
                audio_Manager.UnlockSucceed();
            }
            else if (PlayerPrefs_Saves.LoadConsumables() < value.price)
            {
                StartCoroutine(FailBuy_CR(Unlock_Img));
                audio_Manager.UnlockFailed();
            }
        }

        // Selecting hides every instance and then shows only the chosen entry's game and shop
        // instances. value.index is used as the position in Players_Values and SelectedGOs, and
        // the name is saved so LoadSelectedPlayer picks this entry at the next launch.
        if (allFine)
        {
            SetConsumablesShop();

            ResetPlayers();
            SetSelectedPlayer(value.index);
            Players_Values[value.index].player.SetActive(true);
            Players_Values[value.index].shopPlayer.SetActive(true);
            playerMovement = Players_Values[value.index].playerMovement;

            // Change Random Colors
            playerMovement.ChangeRandomColor();

            PlayerPrefs_Players.SaveSelectedPlayer_Name(value.columnName);
        }
    }

    IEnumerator FailBuy_CR(Image tempImage)
    {
        // Tints toward failBuyTarget over 0.15 s and back over another 0.15 s. This coroutine is
        // not started by name, so a quick second tap runs a second flash alongside the first.
        Color startColor = shop_Gui.failBuyStart;
        Color targetColor = shop_Gui.failBuyTarget;

        float t = 0;
        float lerpDuration = 0.15f;
        while (t < 1)
        {
            t += Time.deltaTime / lerpDuration;
            tempImage.color = Color.Lerp(startColor, targetColor, t);
            yield return null;
        }

        t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / lerpDuration;
            tempImage.color = Color.Lerp(targetColor, startColor, t);
            yield return null;
        }
    }


    void PlayersSetUp()
    {
        // Each entry gets a game instance under a new root object and a shop instance under
        // shopMesh. The shop copy loses its movement and physics components and keeps only its
        // child named Mesh, and the results are stored in Players_Values at the same index.
        GameObject PlayersParent = new GameObject("Players Parent"); //for clean

        int playersCount = playerPrefs_Players.Players_SetUp.Length;
        Players_Values = new PlayersValues[playersCount];

        // Instantiate players.
        for (int i = 0; i < playersCount; i++)
        {
            PlayersSetUp tempPlayer = playerPrefs_Players.Players_SetUp[i];

            // Instantiate "game" mesh.
            GameObject TempPlayer = Instantiate(tempPlayer.player);
            TempPlayer.transform.SetParent(PlayersParent.transform);
            TempPlayer.name = tempPlayer.columnName;
            TempPlayer.SetActive(false);

            // Instantiate "shop" mesh.
            GameObject TempShopPlayer = Instantiate(tempPlayer.player);
            TempShopPlayer.transform.SetParent(shop_Gui.shopMesh.transform);
            TempShopPlayer.transform.localPosition = new Vector3(0f, 0f, 0f);
            TempShopPlayer.name = tempPlayer.columnName + "Shop";
            // GetChild(0) is taken to hold the MeshRenderer. The shop copy gets shopBaseMaterial
            // so that its outline can be set separately from the game copy.
            TempShopPlayer.transform.GetChild(0).GetComponent<MeshRenderer>().material = shopBaseMaterial;
            TempShopPlayer.SetActive(false);

            //Disable Mover Scripts
            Destroy(TempShopPlayer.GetComponent<PlayerMovement>());
            Destroy(TempShopPlayer.GetComponent<Rigidbody>());
            Destroy(TempShopPlayer.GetComponent<SphereCollider>());

            // Disable Unnecessary Stuffs
            foreach (Transform child in TempShopPlayer.transform)
            {
                if (child.name == "Mesh")
                    child.localPosition = new Vector3(0f, 0f, 0f);
                else
                    child.gameObject.SetActive(false);
            }

            //Create Serialized Player
            PlayersValues setUp = new PlayersValues();
            setUp.columnName = tempPlayer.columnName;
            setUp.player = TempPlayer;
            setUp.shopPlayer = TempShopPlayer;
            setUp.playerMovement = TempPlayer.GetComponent<PlayerMovement>();
            setUp.outlineWidth = playerPrefs_Players.Players_SetUp[i].outlineWidth;
            Players_Values[i] = setUp;
        }
    }

    int LoadSelectedPlayer()
    {
        // Matches the saved name against columnName, and on a match shows that entry's two
        // instances and returns its index. With no match, entry 0 is saved, shown and given random
        // colours, so at least one player must be configured.
        string selectedName = PlayerPrefs_Players.LoadSelectedPlayer_Name();
        bool playerFound = false;

        for (int i = 0; i < Players_Values.Length; i++)
        {
            if (Players_Values[i].columnName.Equals(selectedName))
            {
                // Turn On
                Players_Values[i].player.SetActive(true);
                Players_Values[i].shopPlayer.SetActive(true);
                playerMovement = Players_Values[i].playerMovement;
                playerFound = true;

                return i;
            }
        }

        // Assign the default player.
        if (!playerFound)
        {
            // Save the default.
            PlayerPrefs_Players.SaveSelectedPlayer_Name(Players_Values[0].columnName);

            Players_Values[0].player.SetActive(true);
            Players_Values[0].shopPlayer.SetActive(true);
            playerMovement = Players_Values[0].playerMovement;

            // Change Random Colors
            playerMovement.ChangeRandomColor();

            print("No Player Found");
            return 0;
        }

        return 0;
    }

    void ResetPlayers()
    {
        //all players off
        for (int i = 0; i < Players_Values.Length; i++)
        {
            Players_Values[i].player.SetActive(false);
            Players_Values[i].shopPlayer.SetActive(false);
        }
    }

    void SetSelectedPlayer(int tempSelected)
    {
        // Only the chosen shop button keeps its selected marker. The shop outline is twice the
        // game outline, so a width of 0.01 becomes 0.02. tempSelected must be a valid index into
        // both SelectedGOs and Players_Values.
        int selectedCounter = SelectedGOs.Count;
        for (int i = 0; i < selectedCounter; i++)
        {
            SelectedGOs[i].SetActive(false);
        }

        SelectedGOs[tempSelected].SetActive(true);
        gameBaseMaterial.SetFloat("_Outline", Players_Values[tempSelected].outlineWidth);
        shopBaseMaterial.SetFloat("_Outline", Players_Values[tempSelected].outlineWidth * 2f);
    }

    // From Pause Gui.
    public void ResumeGame()
    {
        SetWhichGuiIsOpen(WhichGuiIsOpen.Game_Gui);
        Time.timeScale = 1f;
        game_Gui.thisPanel.SetActive(true);
        pause_Gui.thisPanel.SetActive(false);
    }

    //From Pause_Gui to Main_Gui
    public void PauseMainMenu()
    {
        audio_Manager.LightMusic();
        Score = 0;
        Consumables = 0;
        // The time scale returns to 1 before the coroutine starts, because its fades advance by
        // Time.deltaTime, which stays at 0 while paused.
        Time.timeScale = 1f;
        StopCoroutine("PauseMainMenu_CR");
        StartCoroutine("PauseMainMenu_CR");
    }

    public IEnumerator PauseMainMenu_CR()
    {
        // Play stops before the cover fades in, and the level, follow position and player are
        // reset only while the cover is fully opaque, so the resets are never seen.
        SetWhichGuiIsOpen(WhichGuiIsOpen.Between);
        followMovement.gameCanPlay = false;
        playerMovement.SetCanPlay(false);
        animation_Gui.thisPanel.SetActive(true);
        animation_Gui.thisCanvasGroup.alpha = 0f;

        float t = 0;
        float lerpDuration = 0.2f;
        while (t < 1)
        {
            t += Time.deltaTime / lerpDuration;

            animation_Gui.thisCanvasGroup.alpha = Mathf.Lerp(0f, 1f, Mathf.SmoothStep(0, 1, t));
            yield return null;
        }
        pause_Gui.thisPanel.SetActive(false);
        main_Gui.thisPanel.SetActive(true);
        main_Gui.touchPanel.SetActive(true);

        // Reset Everything
        level_Manager.LevelReset();
        followMovement.PositionReset();
        playerMovement.ResetEverything();

        t = 0;
        lerpDuration = 0.2f;
        while (t < 1)
        {
            t += Time.deltaTime / lerpDuration;
            animation_Gui.thisCanvasGroup.alpha = Mathf.Lerp(1f, 0f, Mathf.SmoothStep(0, 1, t));
            yield return null;
        }
        animation_Gui.thisPanel.SetActive(false);
        SetWhichGuiIsOpen(WhichGuiIsOpen.CanQuit);
    }

    //From Game_Gui to GameOver_Gui
    public void SaveGameOver()
    {
        PlayerPrefs_Saves.SaveConsumables(Consumables);
        // SaveBestScore returns whether Score is a new best; only in that case is the badge shown
        // and alManager.Synchronize called.
        bool tempScoreRecord = PlayerPrefs_Saves.SaveBestScore(Score);
        PlayerPrefs.Save();

        SetConsumablesTexts();

        if (tempScoreRecord)
        {
            gameOver_Gui.highscoreImage.SetActive(true);
            alManager.Synchronize();
        }
        else
        {
            gameOver_Gui.highscoreImage.SetActive(false);
        }
    }

    public void CloseGameGuiGameOver()
    {
        StopCoroutine("CloseGameGuiGameOver_CR");
        StartCoroutine("CloseGameGuiGameOver_CR");
    }

    IEnumerator CloseGameGuiGameOver_CR()
    {
        // Fades the game panel out over 0.5 s, then restores its alpha and interactable flag for
        // next time. It then hands over to IntersitialAdLogic, which opens the game-over panel
        // right away or after an interstitial closes.
        SetWhichGuiIsOpen(WhichGuiIsOpen.Between);
        main_Gui.touchPanel.SetActive(false);
        game_Gui.thisCanvasGroup.interactable = false;

        float t = 0;
        float lerpDuration = 0.5f;
        while (t < 1)
        {
            t += Time.deltaTime / lerpDuration;
            game_Gui.thisCanvasGroup.alpha = Mathf.Lerp(1f, 0f, Mathf.SmoothStep(0, 1, t));
            yield return null;
        }
        game_Gui.thisPanel.SetActive(false);

        game_Gui.thisCanvasGroup.interactable = true;
        game_Gui.thisCanvasGroup.alpha = 1;
        IntersitialAdLogic();
    }

    public void OpenGameOver()
    {
        StopCoroutine("OpenGameOver_CR");
        StartCoroutine("OpenGameOver_CR");
    }

    IEnumerator OpenGameOver_CR()
    {
        // Texts are filled first and the panel is shown at 0 alpha. After 0.5 s of scaled time it
        // fades in, and only then may the rating popup appear, so the popup always sits over a
        // fully shown panel.
        gameOver_Gui.SetRewardNumber(Score);
        gameOver_Gui.score_Txt.text = "" + Score;
        gameOver_Gui.bestScore_Txt.text = "" + PlayerPrefs_Saves.LoadBestScore();

        gameOver_Gui.thisPanel.SetActive(true);
        gameOver_Gui.thisCanvasGroup.alpha = 0f;

        yield return new WaitForSeconds(0.5f);

        float t = 0;
        float lerpDuration = 0.25f;
        while (t < 1)
        {
            t += Time.deltaTime / lerpDuration;
            gameOver_Gui.thisCanvasGroup.alpha = Mathf.Lerp(0f, 1f, Mathf.SmoothStep(0, 1, t));
            yield return null;
        }

        OpenRatePopUp(Score);
    }

    void OpenGameOverImmediately()
    {
        // Applies the end state of both the close and open coroutines at once, with no fade and no
        // rating popup; IntersitialAdClosed calls it.
        game_Gui.thisPanel.SetActive(false);
        game_Gui.thisCanvasGroup.interactable = true;
        game_Gui.thisCanvasGroup.alpha = 1;

        gameOver_Gui.SetRewardNumber(Score);
        gameOver_Gui.score_Txt.text = "" + Score;
        gameOver_Gui.bestScore_Txt.text = "" + PlayerPrefs_Saves.LoadBestScore();

        gameOver_Gui.thisPanel.SetActive(true);
        gameOver_Gui.thisCanvasGroup.alpha = 1f;
    }

    //GameOver_Gui to Game_Gui
    public void Restart()
    {
        // Clears the run counters and the score text before the covered reset. Restart_CR
        // re-enables the ad buttons and starts movement while the cover is opaque.
        audio_Manager.LightMusic();
        Score = 0;
        Consumables = 0;
        ResetScore();
        StopCoroutine("Restart_CR");
        StartCoroutine("Restart_CR");
    }

    IEnumerator Restart_CR()
    {
        SetWhichGuiIsOpen(WhichGuiIsOpen.Between);
        animation_Gui.thisPanel.SetActive(true);
        animation_Gui.thisCanvasGroup.alpha = 0f;

        float t = 0;
        float lerpDuration = 0.25f;
        while (t < 1)
        {
            t += Time.deltaTime / lerpDuration;
            animation_Gui.thisCanvasGroup.alpha = Mathf.Lerp(0f, 1f, Mathf.SmoothStep(0, 1, t));
            yield return null;
        }
        main_Gui.touchPanel.SetActive(true);
        gameOver_Gui.thisPanel.SetActive(false);
        game_Gui.thisPanel.SetActive(true);

        // The ad buttons are re-enabled here so that each new game over allows one use of each.
        ResetAdButtons();
        level_Manager.LevelReset();
        playerMovement.ResetEverything();
        playerMovement.Begin();
        followMovement.gameCanPlay = true;

        t = 0;
        lerpDuration = 0.25f;
        while (t < 1)
        {
            t += Time.deltaTime / lerpDuration;
            animation_Gui.thisCanvasGroup.alpha = Mathf.Lerp(1f, 0f, Mathf.SmoothStep(0, 1, t));
            yield return null;
        }
        animation_Gui.thisPanel.SetActive(false);
        SetWhichGuiIsOpen(WhichGuiIsOpen.Game_Gui);
    }

    //GameOver_Gui to Main_Gui
    public void GameOverMainMenu()
    {
        audio_Manager.LightMusic();
        Score = 0;
        Consumables = 0;
        StopCoroutine("GameOverMainMenu_CR");
        StartCoroutine("GameOverMainMenu_CR");
    }

    IEnumerator GameOverMainMenu_CR()
    {
        SetWhichGuiIsOpen(WhichGuiIsOpen.Between);
        animation_Gui.thisPanel.SetActive(true);
        animation_Gui.thisCanvasGroup.alpha = 0f;

        float t = 0;
        float lerpDuration = 0.25f;
        while (t < 1)
        {
            t += Time.deltaTime / lerpDuration;
            animation_Gui.thisCanvasGroup.alpha = Mathf.Lerp(0f, 1f, Mathf.SmoothStep(0, 1, t));
            yield return null;
        }
        gameOver_Gui.thisPanel.SetActive(false);
        main_Gui.thisPanel.SetActive(true);
        main_Gui.touchPanel.SetActive(true);

        ResetAdButtons();
        level_Manager.LevelReset();
        playerMovement.ResetEverything();

        t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / lerpDuration;
            animation_Gui.thisCanvasGroup.alpha = Mathf.Lerp(1f, 0f, Mathf.SmoothStep(0, 1, t));
            yield return null;
        }
        animation_Gui.thisPanel.SetActive(false);
        SetWhichGuiIsOpen(WhichGuiIsOpen.CanQuit);
    }

    //GameOver_Gui to Game_Gui
    public void Revive()
    {
        // Clears only Consumables, so Score carries on into the revived run. LevelResetRevive is
        // used instead of LevelReset, and the bar stays shown and the pause button hidden until
        // ContinueRevive.
        isRevive = true;
        Consumables = 0;
        main_Gui.touchPanel.SetActive(true);
        gameOver_Gui.thisPanel.SetActive(false);
        game_Gui.thisPanel.SetActive(true);

        game_Gui.bar.SetActive(true);
        game_Gui.pause_Btn.gameObject.SetActive(false);

        level_Manager.LevelResetRevive();
        playerMovement.ResetEverything();
    }

    void Loading()
    {
        StopCoroutine("Loading_CR");
        StartCoroutine("Loading_CR");
    }

    IEnumerator Loading_CR()
    {
        //Activate everything and set alpha to 0.
        main_Gui.thisPanel.SetActive(true);
        settings_Gui.thisPanel.SetActive(true);
        game_Gui.thisPanel.SetActive(true);
        pause_Gui.thisPanel.SetActive(true);
        shop_Gui.thisPanel.SetActive(true);
        gameOver_Gui.thisPanel.SetActive(true);
        animation_Gui.thisPanel.SetActive(true);
        loading_Gui.thisPanel.SetActive(true);

        settings_Gui.thisCanvasGroup.alpha = 0f;
        game_Gui.thisCanvasGroup.alpha = 0f;
        pause_Gui.thisCanvasGroup.alpha = 0f;
        shop_Gui.thisCanvasGroup.alpha = 0f;
        gameOver_Gui.thisCanvasGroup.alpha = 0f;
        animation_Gui.thisCanvasGroup.alpha = 0f;
        loading_Gui.thisCanvasGroup.alpha = 0f;

        yield return new WaitForSeconds(loading_Gui.Loading_Delay);

        //Activate alphas
        settings_Gui.thisCanvasGroup.alpha = 1f;
        game_Gui.thisCanvasGroup.alpha = 1f;
        pause_Gui.thisCanvasGroup.alpha = 1f;
        shop_Gui.thisCanvasGroup.alpha = 1f;
        gameOver_Gui.thisCanvasGroup.alpha = 1f;
        animation_Gui.thisCanvasGroup.alpha = 1f;
        loading_Gui.thisCanvasGroup.alpha = 1f;

        //The panels off.
        settings_Gui.thisPanel.SetActive(false);
        game_Gui.thisPanel.SetActive(false);
        shop_Gui.thisPanel.SetActive(false);
        pause_Gui.thisPanel.SetActive(false);
        gameOver_Gui.thisPanel.SetActive(false);
        animation_Gui.thisPanel.SetActive(false);
        loading_Gui.thisPanel.SetActive(false);
    }

    // Used for Android Back Button
    public WhichGuiIsOpen whichGuiIsOpen { get; set; }

    void SetWhichGuiIsOpen(WhichGuiIsOpen guiIsOpen)
    {
        // Every transition sets Between at its start and its final state at its end;
        // Android_BackButton reads only this value.
        whichGuiIsOpen = guiIsOpen;
    }

    void Android_BackButton()
    {
        // Between returns before the back sound, so presses during a transition are ignored. A
        // state with no case here only plays the back sound.
        switch (whichGuiIsOpen)
        {
            case WhichGuiIsOpen.Between:
                return;
            case WhichGuiIsOpen.CanQuit:
                Application.Quit();
                break;
            case WhichGuiIsOpen.Settings_Gui:
                CloseSettings();
                break;
            case WhichGuiIsOpen.Shop_Gui:
                CloseShop();
                break;
            case WhichGuiIsOpen.Game_Gui:
                PauseGame();
                break;
            case WhichGuiIsOpen.Pause_Gui:
                ResumeGame();
                break;
        }
        audio_Manager.MenuBack();
    }

    // Ads.
    public LastPressed_AdButton Last_AdButton { get; set; }

    void SetState_RewardedButtons(bool state)
    {
        // Revive and consumables buttons are always shown or hidden together.
        if (state)
        {
            //rewarded ads are on
            gameOver_Gui.revive_Btn.gameObject.SetActive(true);
            gameOver_Gui.consumables_Btn.gameObject.SetActive(true);
        }
        else
        {
            //rewarded ads are off
            gameOver_Gui.revive_Btn.gameObject.SetActive(false);
            gameOver_Gui.consumables_Btn.gameObject.SetActive(false);
        }
    }

    public void ResetAdButtons()
    {
        // Undoes the dimmed, non-interactable look that RewardedCompleted gives a used button;
        // Restart_CR and GameOverMainMenu_CR call it.
        gameOver_Gui.consumables_Btn.GetComponent<CanvasGroup>().interactable = true;
        gameOver_Gui.consumables_Btn.GetComponent<CanvasGroup>().alpha = 1;
        gameOver_Gui.revive_Btn.GetComponent<CanvasGroup>().interactable = true;
        gameOver_Gui.revive_Btn.GetComponent<CanvasGroup>().alpha = 1;
    }

    void AdLogic()
    {
        // If the player has no ads enabled, the complete method is called.
        if (!PlayerPrefs_Saves.LoadCanShowAds())
        {
            RewardedCompleted();
            return;
        }

        // Else if is found from UnityAds, it plays first!
        if (unityAds_Manager.HasRewardedVideo())
        {
            unityAds_Manager.ShowRewardAds();
        }
        // second, Chartboost.
        else if (chartboost_Manager.HasRewardedVideo())
        {
            chartboost_Manager.ShowRewardedVideo();
        }
    }

    public void IsRewardedVideo_Available()
    {
        // If the player has no ads enabled, the complete method is called.
        if (!PlayerPrefs_Saves.LoadCanShowAds())
        {
            SetState_RewardedButtons(true);
            return;
        }

        bool hasChartboostRW = chartboost_Manager.HasRewardedVideo();
        bool hasUnityAdsRW = unityAds_Manager.HasRewardedVideo();

        // If no rewarded video is available, then turn State of Revive button to false.
        if (!hasChartboostRW && !hasUnityAdsRW)
        {
            SetState_RewardedButtons(false);
        }
        else if (hasChartboostRW || hasUnityAdsRW)
        {
            SetState_RewardedButtons(true);
        }
    }

    public void RewardedCompleted()
    {
        // IF the player watched the video to get the reward
        if (Last_AdButton == LastPressed_AdButton.EarnConsumable)
        {
            PlayerPrefs_Saves.SaveConsumables(gameOver_Gui.rewardNumber);
            gameOver_Gui.consumables_Btn.GetComponent<CanvasGroup>().interactable = false;
            gameOver_Gui.consumables_Btn.GetComponent<CanvasGroup>().alpha = 0.4f;

            SetConsumablesTexts();
            audio_Manager.Reward();
        }
        // ELSE IF the player watched the video to revive.
        else if (Last_AdButton == LastPressed_AdButton.Revive)
        {
            Revive();
            gameOver_Gui.revive_Btn.GetComponent<CanvasGroup>().interactable = false;
            gameOver_Gui.revive_Btn.GetComponent<CanvasGroup>().alpha = 0.4f;

            audio_Manager.Reward();
        }
        IsRewardedVideo_Available();
        PlayerPrefs.Save();
    }


    public void IntersitialAdLogic()
    {
        // If the player has no ads enabled, the complete method is called.
        if (!PlayerPrefs_Saves.LoadCanShowAds())
        {
            OpenGameOver();
            return;
        }

        // Check how many rounds the player has played.
        roundsCounter++;

        // Cache Video just in case.
        CacheInterstitials();

        bool isAdmobIntersitial = false;

        // If the player has played x number of rounds, or if the time since the last ad reached the time length between ads.
        if (roundsCounter >= roundsAds || Time.time - lastTimeInterstitial >= timeBetweenInterstitial)
        {
            // Check If Chartboost Intersitial is available
            bool hasChartboostInterstitial = chartboost_Manager.HasInterstitial();
            // Check If Admob Intersitial is available
            bool hasAdmobInterstitial = admob_Manager.HasInterstitial();
            // First try to show Chartboost Intersitial
            if (hasChartboostInterstitial)
            {
                chartboost_Manager.ShowInterstitial();
                roundsCounter = 0; // Reset counter.
                lastTimeInterstitial = Time.time; // Set the time of last ad.
                isAdmobIntersitial = false;
            }
            // Second try to show Admob Intersitial
            else if (hasAdmobInterstitial)
            {
                admob_Manager.ShowInterstitial();
                roundsCounter = 0; // Reset counter.
                lastTimeInterstitial = Time.time; // Set the time of last ad.

                isAdmobIntersitial = true;
            }
        }

        //If no Admob intersitial has been shown, open the game over screen now.
        if (!isAdmobIntersitial)
        {
            OpenGameOver();
        }
    }

    public void CacheInterstitials()
    {
        // Requests only for networks that report nothing ready, so a loaded interstitial is not
        // requested again.
        if (!chartboost_Manager.HasInterstitial())
        {
            chartboost_Manager.CacheIntersitial();
        }
        if (!admob_Manager.HasInterstitial())
        {
            admob_Manager.RequestInterstitial();
        }
    }

    public void IntersitialAdClosed()
    {
        OpenGameOverImmediately();
    }

    public void ShowBanner()
    {
        // The banner is gated on the same flag, while HideBanner is unconditional so that
        // UnlockPremium can always remove a banner that is showing.
        if (PlayerPrefs_Saves.LoadCanShowAds())
            admob_Manager.ShowBanner();
    }

    public void HideBanner()
    {
        admob_Manager.HideBanner();
    }
}
