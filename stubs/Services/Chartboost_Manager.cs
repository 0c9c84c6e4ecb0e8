// Stand-in for the Chartboost SDK wrapper: rewarded videos and interstitials, filled when hasFill is on.
using UnityEngine;

public class Chartboost_Manager : MonoBehaviour
{
    [Header("Fill")]
    public bool                         hasFill;

    public static event System.Action   rewardedEvent;

    private bool                        rewardedLoaded;
    private bool                        interstitialLoaded;

    private void Start()
    {
        CacheRewardedVideo();
    }

    private void CacheRewardedVideo ()
    {
        rewardedLoaded = hasFill;
    }

    public bool HasRewardedVideo ()
    {
        return rewardedLoaded;
    }

    public void ShowRewardedVideo ()
    {
        rewardedLoaded = false;
        print("Chartboost: rewarded video shown");
        // Watched to its end: the reward is paid, then the next video loads.
        rewardedEvent?.Invoke();
        CacheRewardedVideo();
    }

    public void CacheIntersitial ()
    {
        interstitialLoaded = hasFill;
    }

    public bool HasInterstitial ()
    {
        return interstitialLoaded;
    }

    public void ShowInterstitial ()
    {
        interstitialLoaded = false;
        print("Chartboost: interstitial shown");
    }
}
