using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// Loads and shows one interstitial at a time, replacing any earlier ad on each request.
/// </summary>
public class InterstitialGoogleAd : MonoBehaviour
{
    private InterstitialAd interstitial;

    private void Start()
    {
        string appId = "YOUR_ADMOB_APP_ID";

        // On iOS, lets the app pause while a full-screen ad is shown.
        MobileAds.SetiOSAppPauseOnBackground(true);

        MobileAds.Initialize(appId);  // iOS     
        
    }   

    public void RequestInterstitialAd()
    {
        RequestInterstitial();
    }

    public void ShowInterstitialAd()
    {
        ShowInterstitial();
    }

    private void RequestInterstitial()
    {
        string adUnitId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";  // iOS

        // Destroys the earlier ad before a new one replaces it, so its native object is released.
        if (interstitial != null)
        {
            interstitial.Destroy();
        }

        // Initialize an InterstitialAd.
        this.interstitial = new InterstitialAd(adUnitId);

        // Called when an ad request has successfully loaded.
        this.interstitial.OnAdLoaded += HandleInterstitialLoaded;
        // Called when an ad request failed to load.
        this.interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
        // Called when an ad is shown.
        this.interstitial.OnAdOpening += HandleInterstitialOpened;
        // Called when the ad is closed.
        this.interstitial.OnAdClosed += HandleInterstitialClosed;
        // Called when the ad click caused the user to leave the application.
        this.interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;

        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();

        // Load the interstitial with the request.
        this.interstitial.LoadAd(request);

    }

    private void ShowInterstitial()
    {
        // Nothing is shown if the ad has not finished loading; a request must come well before the
        // show call.
        if (this.interstitial.IsLoaded())
        {
            this.interstitial.Show();
        }
    }


    public void HandleInterstitialLoaded(object sender, System.EventArgs args)
    {
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
    }

    public void HandleInterstitialOpened(object sender, System.EventArgs args)
    {       
        // The play count is reset only when an ad actually opens, so a failed load leaves the
        // count in place.
        PlayerSettings.Instance.ResetPlayCountForAds();
    }

    public void HandleInterstitialClosed(object sender, System.EventArgs args)
    {
        // After closing, the ad cannot be shown again, so a new request is needed before the next
        // show.
        interstitial.Destroy();  
        
    }

    public void HandleInterstitialLeftApplication(object sender, System.EventArgs args)
    {
        // The ad stays open while the user is away; it is destroyed when it closes.
    }


}
