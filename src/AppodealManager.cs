using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using UnityEngine;

/// <summary>
/// Handles both interstitial and rewarded video events and shares one completion hook between them.
/// </summary>
public class AppodealManager : Singleton<AppodealManager>, IInterstitialAdListener, IRewardedVideoAdListener
{
    /// <summary>
    /// One subscriber slot for a closed interstitial and a fully watched rewarded video, so the
    /// handler cannot tell which happened.
    /// </summary>
    public AdShown onAdShownAction;

    public delegate void AdShown();

    void Start()
    {
        const string appKey = "YOUR_APPODEAL_APP_KEY";
        Appodeal.setChildDirectedTreatment(true); // set it with your age checker
        Appodeal.disableLocationPermissionCheck();
        Appodeal.disableWriteExternalStoragePermissionCheck();
        // Only interstitial and rewarded video are requested, matching the two listener interfaces
        // registered below.
        Appodeal.initialize(appKey, Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO, false);
        Appodeal.setInterstitialCallbacks(this);
        Appodeal.setRewardedVideoCallbacks(this);
    }

    public void ShowInterstatial()
    {
        // When no interstitial is ready, nothing is shown and onAdShownAction never fires, so
        // callers must not wait on it.
        if (Appodeal.isLoaded(Appodeal.INTERSTITIAL))
        {
            Appodeal.show(Appodeal.INTERSTITIAL);
        }
    }

    public  void TestIntegration()
    {
    }

    #region INTERSTITIAL callbacks

    public void onInterstitialLoaded(bool isPrecache)
    {
        // Called when interstitial was loaded (precache flag shows if the loaded ad is precache one).
        print("Interstitial loaded");
    }

    public void onInterstitialFailedToLoad()
    {
        // Called when interstitial failed to load. 
        print("Interstitial failed");
    }

    public void onInterstitialShown()
    {
        // Called when interstitial is shown.
        print("Interstitial opened");
    }

    public void onInterstitialClosed()
    {
        // Called when interstitial is closed.
        print("Interstitial closed");
        // Runs on every close, whether or not the ad was watched.
        if (onAdShownAction != null)
        {
            onAdShownAction();
        }
    }

    public void onInterstitialClicked()
    {
        // Called when interstital was clicked
        print("Interstitial clicked");
    }

    public void onInterstitialExpired()
    {
        // Called when interstital has expired
        print("Interstitial expired");
    }

    #endregion

    #region Rewarded Video callbacks

    public void onRewardedVideoLoaded(bool isPrecache)
    {
        // Called when rewarded video was loaded (precache flag shows if the loaded ad is precache one).
        print("Video loaded");
    }

    public void onRewardedVideoFailedToLoad()
    {
        // Called when rewarded video failed to load. 
        print("Video failed");
    }

    public void onRewardedVideoShown()
    {
        // Called when rewarded video is shown.
        print("Video shown");
    }

    /// <summary>
    /// Does not invoke onAdShownAction, even when finished is true; that happens in
    /// onRewardedVideoFinished.
    /// </summary>
    public void onRewardedVideoClosed(bool finished)
    {
        // Called when rewarded video is closed.
        // finished flag shows if the user finished watching till the end
        print("Video closed");
    }

    public void onRewardedVideoFinished(double amount, string name)
    {
        // Called when rewarded video is viewed until the end. Use this event to issue a reward in your game/app.
        // Information about reward is provided in arguments - the amount of reward and its name (you can set any reward in Appodeal.Ru) 

        print("Reward: " + amount + " " + name);
        // No listener may be set, so the hook is skipped when null.
        if (onAdShownAction != null)
        {
            onAdShownAction();
        }
    }

    public void onRewardedVideoExpired()
    {
        // Called when rewarded video has expired
        print("Video expired");
    }


    #endregion
}
