// Stand-in for the Unity Ads wrapper: rewarded videos, filled when hasFill is on.
using UnityEngine;

public class UnityAds_Manager : MonoBehaviour
{
    [Header("Fill")]
    public bool                         hasFill;

    public static event System.Action   rewardedEvent;

    private bool                        rewardedLoaded;

    private void Start()
    {
        LoadRewardAds();
    }

    private void LoadRewardAds ()
    {
        rewardedLoaded = hasFill;
    }

    public bool HasRewardedVideo ()
    {
        return rewardedLoaded;
    }

    public void ShowRewardAds ()
    {
        rewardedLoaded = false;
        print("Unity Ads: rewarded video shown");
        // Watched to its end: the reward is paid, then the next video loads.
        rewardedEvent?.Invoke();
        LoadRewardAds();
    }
}
