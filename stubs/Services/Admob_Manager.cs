// Stand-in for the AdMob wrapper: interstitials and the banner, filled when hasFill is on.
using UnityEngine;

public class Admob_Manager : MonoBehaviour
{
    [Header("Fill")]
    public bool                 hasFill;

    public bool                 bannerShown { get; private set; }

    private Ui_Manager          ui_Manager;
    private bool                interstitialLoaded;

    private void Awake() 
    {
        ui_Manager              = GameObject.FindWithTag("Ui_Manager").GetComponent<Ui_Manager>();
    }

    private void Start()
    {
        // The banner loads at launch, and its loaded callback asks the game to show it (not once ads are removed).
        ui_Manager.ShowBanner();
    }

    public void RequestInterstitial ()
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
        print("AdMob: interstitial shown");
        // Closed at once, as the SDK's closed callback would report it.
        ui_Manager.IntersitialAdClosed();
    }

    public void ShowBanner ()
    {
        bannerShown = hasFill;
        print("AdMob: banner " + (bannerShown ? "shown" : "not filled"));
    }

    public void HideBanner ()
    {
        bannerShown = false;
        print("AdMob: banner hidden");
    }
}
