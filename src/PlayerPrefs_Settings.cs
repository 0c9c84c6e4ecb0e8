/*
 * Static load and save pairs for the sound, music and rate pop-up settings, each stored as an int
 * under its own PlayerPrefs key.
 */
using UnityEngine;

/// <summary>
/// Saved settings; bools are kept as 1 or 0 and are on at first launch.
/// </summary>
public static class PlayerPrefs_Settings
{
    private const string    soundKey        = "Sound";
    private const string    musicKey        = "Music";
    private const string    ratePopUpKey    = "RatePopUp";

    public static bool LoadSoundSetUp ()
    {
        // Any stored value other than 1, such as 0 or 2, reads as off.
        return PlayerPrefs.GetInt(soundKey, 1) == 1;
    }

    public static void SaveSoundSetUp (bool isOn)
    {
        PlayerPrefs.SetInt(soundKey, isOn ? 1 : 0);
    }

    public static bool LoadMusicSetUp ()
    {
        return PlayerPrefs.GetInt(musicKey, 1) == 1;
    }

    public static void SaveMusicSetUp (bool isOn)
    {
        PlayerPrefs.SetInt(musicKey, isOn ? 1 : 0);
    }

    public static bool LoadShowRatePopUp ()
    {
        return PlayerPrefs.GetInt(ratePopUpKey, 1) == 1;
    }

    public static void SaveCanShowRatePopUp (bool canShow)
    {
        PlayerPrefs.SetInt(ratePopUpKey, canShow ? 1 : 0);
    }
}
