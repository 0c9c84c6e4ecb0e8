/*
 * Plain serializable holders, one per screen, each keeping a panel object, its CanvasGroup and the
 * widgets the Ui_Manager drives. Holding no logic of their own beyond two small methods, they are
 * filled from outside: GameScene.Panel fills every null field by reflection, naming each created
 * object after its field. Commands.Screen finds the screens by the thisPanel field they all share.
 * Initialized fields and value fields are kept as set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Main_Gui
{
    [Header("Panel")]
    public GameObject       thisPanel;
    /// <summary>
    /// Filled with the panel's own CanvasGroup.
    /// </summary>
    public CanvasGroup      thisCanvasGroup;
    /// <summary>
    /// The object holding the InputManager that drags turn the ball with.
    /// </summary>
    public GameObject       touchPanel;

    [Header("Buttons")]
    public Button           settings_Btn;
    public Button           shop_Btn;
    public Button           achievements_Btn;
    public Button           leaderBoard_Btn;
    public Button           crossPromotion_Btn;
}

[System.Serializable]
public class Settings_Gui
{
    [Header("Panel")]
    public GameObject       thisPanel;
    public CanvasGroup      thisCanvasGroup;

    [Header("Buttons")]
    public Button           rate_Btn;
    public Button           facebook_Btn;
    public Button           twitter_Btn;
    public Button           back_Btn;
    public Toggle           music_Toggle;
    public Toggle           sound_Toggle;

    /// <summary>
    /// Placeholders: empty sprites named after their fields.
    /// </summary>
    [Header("Sprites")]
    public Sprite           soundIsOn;
    public Sprite           soundIsOff;
    public Sprite           musicIsOn;
    public Sprite           musicIsOff;
}

[System.Serializable]
public class Game_Gui
{
    [Header("Panel")]
    public GameObject       thisPanel;
    public CanvasGroup      thisCanvasGroup;

    [Header("Items")]
    public Button           pause_Btn;
    public Text             score_Txt;
    /// <summary>
    /// Shown while a revived run waits for the tap that continues it.
    /// </summary>
    public GameObject       bar;

    /// <summary>
    /// The score setting for the rate prompt, set to 5 by GameScene.
    /// </summary>
    [Header("Values")]
    public int              rateScore;
}

[System.Serializable]
public class Shop_Gui
{
    [Header("Panel")]
    public GameObject       thisPanel;
    public CanvasGroup      thisCanvasGroup;

    [Header("Buttons")]
    public Button           facebookReward_Btn;
    public Button           twitterReward_Btn;
    public Button           unlockAll_Btn;
    public Button           premium_Btn;
    public Button           restorePurchases_Btn;
    public Button           back_Btn;

    [Header("Items")]
    public Text             consumables_Txt;
    public GameObject       shopMesh;
    public GameObject       facebookRewardAvailable;
    public GameObject       facebookRewardNotAvailable;
    public GameObject       twitterRewardAvailable;
    public GameObject       twitterRewardNotAvailable;

    [Header("Sprites")]
    public Sprite           premiumLocked;
    public Sprite           premiumUnlocked;

    [Header("Shop Buttons")]
    public RectTransform    btn1_Row1;
    public RectTransform    btn2_Row1;
    public RectTransform    btn3_Row1;
    public RectTransform    btn1_Row2;
    public RectTransform    scrollView;
    /// <summary>
    /// Starts as an empty list, never null, so Panel's null check leaves it alone.
    /// </summary>
    public List<GameObject> ShopButtons = new List<GameObject>();

    [Header("Values")]
    public int              rewardSocialMedia;
    /// <summary>
    /// The two colours of a failed purchase's flash, from start to target.
    /// </summary>
    public Color            failBuyStart;
    public Color            failBuyTarget;

    /// <summary>
    /// Hides the four template buttons the shop buttons are copied from.
    /// </summary>
    public void CloseDefault_Items ()
    {
        // Only the templates are hidden; copies made from them stay shown.
        btn1_Row1.gameObject.SetActive(false);
        btn2_Row1.gameObject.SetActive(false);
        btn3_Row1.gameObject.SetActive(false);
        btn1_Row2.gameObject.SetActive(false);
    }
}

[System.Serializable]
public class Pause_Gui
{
    [Header("Panel")]
    public GameObject       thisPanel;
    public CanvasGroup      thisCanvasGroup;

    [Header("Buttons")]
    public Button           resume_Btn;
    public Button           menu_Btn;
}

[System.Serializable]
public class GameOver_Gui
{
    [Header("Panel")]
    public GameObject       thisPanel;
    public CanvasGroup      thisCanvasGroup;

    [Header("Buttons")]
    public Button           restart_Btn;
    public Button           menu_Btn;
    public Button           rate_Btn;
    public Button           revive_Btn;
    public Button           consumables_Btn;
    public Button           share_Btn;

    [Header("Items")]
    public Text             score_Txt;
    public Text             bestScore_Txt;
    /// <summary>
    /// The object shown for a new record, renamed RecordBadge by GameScene.
    /// </summary>
    public GameObject       highscoreImage;

    /// <summary>
    /// The coins a rewarded video pays: the run's score.
    /// </summary>
    [HideInInspector]
    public int              rewardNumber;

    /// <summary>
    /// Stores the run's score as the coins a rewarded video pays.
    /// </summary>
    public void SetRewardNumber (int score)
    {
        rewardNumber = score;
    }
}

[System.Serializable]
public class Tutorial_Gui
{
    [Header("Panel")]
    public GameObject       thisPanel;
    public CanvasGroup      thisCanvasGroup;
}

[System.Serializable]
public class Animation_Gui
{
    [Header("Panel")]
    public GameObject       thisPanel;
    public CanvasGroup      thisCanvasGroup;
}

[System.Serializable]
public class Loading_Gui
{
    [Header("Panel")]
    public GameObject       thisPanel;
    public CanvasGroup      thisCanvasGroup;

    /// <summary>
    /// Set to 1 by GameScene.
    /// </summary>
    [Header("Values")]
    public float            Loading_Delay;
}
