// Stand-in for the Appodeal ad service SDK: no ad network, so nothing loads by itself; only the host's
// SetLoaded call marks an ad type loaded, and show() plays a loaded ad through the registered listener.
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Common
{
    public interface IInterstitialAdListener
    {
        void onInterstitialLoaded(bool isPrecache);
        void onInterstitialShown();
        void onInterstitialClosed();
    }

    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded(bool isPrecache);
        void onRewardedVideoShown();
        void onRewardedVideoClosed(bool finished);
        void onRewardedVideoFinished(double amount, string name);
    }
}

namespace AppodealAds.Unity.Api
{
    public class Appodeal
    {
        public const int INTERSTITIAL = 3;
        public const int REWARDED_VIDEO = 128;

        /// <summary>What a watched rewarded video reports to onRewardedVideoFinished.</summary>
        const double REWARD_AMOUNT = 1;
        const string REWARD_NAME = "reward";

        // Host-facing records of the calls made.
        public static int InitializedAdTypes { get; private set; }
        public static IInterstitialAdListener InterstitialListener { get; private set; }
        public static IRewardedVideoAdListener RewardedVideoListener { get; private set; }

        static int loaded;

        public static void initialize(string appKey, int adTypes, bool hasConsent)
        {
            InitializedAdTypes |= adTypes;
        }

        public static void setChildDirectedTreatment(bool value) { }
        public static void disableLocationPermissionCheck() { }
        public static void disableWriteExternalStoragePermissionCheck() { }
        public static void setInterstitialCallbacks(IInterstitialAdListener listener) { InterstitialListener = listener; }
        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) { RewardedVideoListener = listener; }

        public static bool isLoaded(int adTypes)
        {
            return adTypes != 0 && (loaded & adTypes) == adTypes;
        }

        /// <summary>Shows a loaded ad as if it were watched to its end, and unloads it; false when none is loaded.</summary>
        public static bool show(int adTypes)
        {
            if ((adTypes & INTERSTITIAL) == INTERSTITIAL && isLoaded(INTERSTITIAL))
            {
                loaded &= ~INTERSTITIAL;
                if (InterstitialListener != null)
                {
                    InterstitialListener.onInterstitialShown();
                    InterstitialListener.onInterstitialClosed();
                }
                return true;
            }
            if ((adTypes & REWARDED_VIDEO) == REWARDED_VIDEO && isLoaded(REWARDED_VIDEO))
            {
                loaded &= ~REWARDED_VIDEO;
                if (RewardedVideoListener != null)
                {
                    RewardedVideoListener.onRewardedVideoShown();
                    RewardedVideoListener.onRewardedVideoFinished(REWARD_AMOUNT, REWARD_NAME);
                    RewardedVideoListener.onRewardedVideoClosed(true);
                }
                return true;
            }
            return false;
        }

        /// <summary>The only way an ad becomes loaded (a test's own call); tells the listeners as the service would.</summary>
        public static void SetLoaded(int adTypes, bool isLoadedNow)
        {
            if (isLoadedNow) loaded |= adTypes; else loaded &= ~adTypes;
            if (!isLoadedNow) return;
            if ((adTypes & INTERSTITIAL) == INTERSTITIAL && InterstitialListener != null) InterstitialListener.onInterstitialLoaded(false);
            if ((adTypes & REWARDED_VIDEO) == REWARDED_VIDEO && RewardedVideoListener != null) RewardedVideoListener.onRewardedVideoLoaded(false);
        }

        /// <summary>Forgets every call and load (the test host calls it).</summary>
        public static void Reset()
        {
            loaded = 0;
            InitializedAdTypes = 0;
            InterstitialListener = null;
            RewardedVideoListener = null;
        }
    }
}
