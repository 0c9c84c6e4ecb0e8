/*
 * Static wrappers that read and write saved progress in PlayerPrefs, one key per value: a run-once
 * flag, the consumables count, the best score, the Facebook and Twitter reward flags, whether ads
 * may show, and whether players are locked. Flags default to 1, or true, when no value has been
 * saved, and the counts default to 0. The save methods only set values in PlayerPrefs and do not
 * call PlayerPrefs.Save themselves.
 */
using UnityEngine;

/// <summary>
/// Saved progress; bools are kept as 1 or 0.
/// </summary>
public static class PlayerPrefs_Saves
{
    private const string    runOnlyOnceKey      = "RunOnlyOnce";
    private const string    consumablesKey      = "Consumables";
    private const string    bestScoreKey        = "BestScore";
    private const string    facebookRewardKey   = "FacebookReward";
    private const string    twitterRewardKey    = "TwitterReward";
    private const string    canShowAdsKey       = "CanShowAds";
    private const string    lockedPlayersKey    = "LockedPlayers";

    public static bool LoadRunOnlyOnce ()
    {
        // A missing key reads as 1, so this is true on first launch until SaveRunOnlyOnce(false)
        // is stored.
        return PlayerPrefs.GetInt(runOnlyOnceKey, 1) == 1;
    }

    public static void SaveRunOnlyOnce (bool value)
    {
        PlayerPrefs.SetInt(runOnlyOnceKey, value ? 1 : 0);
    }

    public static int LoadConsumables ()
    {
        return PlayerPrefs.GetInt(consumablesKey, 0);
    }

    /// <summary>
    /// Adds change to the saved coins; the shop passes minus the price.
    /// </summary>
    public static void SaveConsumables (int change)
    {
        // This reads the saved total and adds the change to it: with 50 saved and a change of -30,
        // the stored total becomes 20.
        PlayerPrefs.SetInt(consumablesKey, LoadConsumables() + change);
    }

    public static int LoadBestScore ()
    {
        return PlayerPrefs.GetInt(bestScoreKey, 0);
    }

    /// <summary>
    /// Saves score and returns true only when it beats the saved best.
    /// </summary>
    public static bool SaveBestScore (int score)
    {
        // Ties do not count: with a best of 40, a score of 40 returns false and stores nothing,
        // while 41 is stored and returns true. When nothing is saved, the best reads as 0, so any
        // positive score becomes the new best.
        if (score <= LoadBestScore()) return false;

        PlayerPrefs.SetInt(bestScoreKey, score);
        return true;
    }

    public static bool LoadFacebookReward ()
    {
        // The reward reads as available until false is stored for it.
        return PlayerPrefs.GetInt(facebookRewardKey, 1) == 1;
    }

    public static void SaveFacebookReward (bool isAvailable)
    {
        PlayerPrefs.SetInt(facebookRewardKey, isAvailable ? 1 : 0);
    }

    public static bool LoadTwitterReward ()
    {
        return PlayerPrefs.GetInt(twitterRewardKey, 1) == 1;
    }

    public static void SaveTwitterReward (bool isAvailable)
    {
        PlayerPrefs.SetInt(twitterRewardKey, isAvailable ? 1 : 0);
    }

    public static bool LoadCanShowAds ()
    {
        // Ads are allowed until false is stored.
        return PlayerPrefs.GetInt(canShowAdsKey, 1) == 1;
    }

    public static void SaveCanShowAds (bool canShow)
    {
        PlayerPrefs.SetInt(canShowAdsKey, canShow ? 1 : 0);
    }

    public static bool LoadLockedPlayers ()
    {
        // Players read as locked until false is stored.
        return PlayerPrefs.GetInt(lockedPlayersKey, 1) == 1;
    }

    public static void SaveLockedPlayers (bool areLocked)
    {
        PlayerPrefs.SetInt(lockedPlayersKey, areLocked ? 1 : 0);
    }
}
