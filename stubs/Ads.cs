// Stand-ins for the ad networks, which are services and are not rebuilt here: Unity Ads
// (UnityEngine.Advertisements), AdMob (admob), Heyzap, StartApp and AppLovin, with only the members
// src/ calls. An ad unit is loaded by its network's own load call and its ready call tells so;
// showing it logs one line and uses it up, and showing with nothing loaded shows nothing.
using System;
using UnityEngine;

/// <summary>The ad units loaded, and the banners shown, across the networks below.</summary>
internal static class AdUnits
{
    internal static readonly System.Collections.Generic.HashSet<string> loaded = new();

    internal static void Load(string unit) => loaded.Add(unit);

    internal static bool Ready(string unit) => loaded.Contains(unit);

    internal static bool Show(string unit)
    {
        if (!loaded.Remove(unit)) return false;
        Debug.Log(unit + " shown");
        return true;
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        const string DefaultPlacement = "video";

        /// <summary>Loads the default placement and rewardedVideo.</summary>
        public static void Initialize(string gameId)
        {
            AdUnits.Load("Unity Ads " + DefaultPlacement);
            AdUnits.Load("Unity Ads rewardedVideo");
        }

        public static bool IsReady(string placementId = DefaultPlacement) => AdUnits.Ready("Unity Ads " + placementId);

        public static void Show(string placementId = DefaultPlacement, ShowOptions options = null)
        {
            if (AdUnits.Show("Unity Ads " + placementId)) options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}

namespace admob
{
    public class AdSize
    {
        /// <summary>As wide as the screen, as high as it suits.</summary>
        public static readonly AdSize SmartBanner = new(0, 0);
        public readonly int width, height;

        public AdSize(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Admob
    {
        static Admob instance;

        public static Admob Instance() => instance ??= new Admob();

        public void initAdmob(string bannerId, string interstitialId) => Debug.Log("AdMob initialised");
        public void loadInterstitial() => AdUnits.Load("AdMob interstitial");
        public bool isInterstitialReady() => AdUnits.Ready("AdMob interstitial");
        public void showInterstitial() => AdUnits.Show("AdMob interstitial");

        public void showBannerRelative(AdSize size, int position, int marginY, string instanceName) =>
            ShowBanner("AdMob banner " + instanceName, size, position);

        public void removeBanner(string instanceName) => RemoveBanner("AdMob banner " + instanceName);

        public void showNativeBannerRelative(AdSize size, int position, int marginY, string nativeID, string instanceName) =>
            ShowBanner("AdMob native banner " + instanceName, size, position);

        public void removeNativeBanner(string instanceName) => RemoveBanner("AdMob native banner " + instanceName);

        static void ShowBanner(string banner, AdSize size, int position)
        {
            AdUnits.Load(banner);
            Debug.Log($"{banner} shown at position {position}");
        }

        static void RemoveBanner(string banner)
        {
            if (AdUnits.loaded.Remove(banner)) Debug.Log(banner + " removed");
        }
    }
}

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_DEFAULT = 0;

        public static void Start(string publisherId, int options) => Debug.Log("Heyzap started");
    }

    public static class HZInterstitialAd
    {
        public static void Fetch() => AdUnits.Load("Heyzap interstitial");
        public static bool IsAvailable() => AdUnits.Ready("Heyzap interstitial");
        public static void Show() => AdUnits.Show("Heyzap interstitial");
    }

    public static class HZIncentivizedAd
    {
        public static void Fetch() => AdUnits.Load("Heyzap incentivized ad");
        public static bool IsAvailable() => AdUnits.Ready("Heyzap incentivized ad");
        public static void Show() => AdUnits.Show("Heyzap incentivized ad");
    }
}

namespace StartApp
{
    public static class StartAppWrapper
    {
        public interface AdEventListener
        {
            void onReceiveAd();
            void onFailedToReceiveAd();
        }

        public interface AdDisplayListener
        {
            void adHidden();
            void adDisplayed();
            void adClicked();
        }

        public interface VideoListener
        {
            void onVideoCompleted();
        }

        public class SplashConfig
        {
            public enum Theme
            {
                BLAZE
            }

            public enum Orientation
            {
                LANDSCAPE
            }

            Theme theme;
            Orientation orientation;

            public SplashConfig setTheme(Theme value)
            {
                theme = value;
                return this;
            }

            public SplashConfig setOrientation(Orientation value)
            {
                orientation = value;
                return this;
            }

            public override string ToString() => theme + ", " + orientation;
        }

        /// <summary>Told when a rewarded video completes; the stand-in plays no video.</summary>
        static VideoListener videoListener;

        public static void init() => Debug.Log("StartApp initialised");
        public static void loadAd() => AdUnits.Load("StartApp ad");
        public static void showAd() => AdUnits.Show("StartApp ad");

        public static void showAd(AdDisplayListener listener)
        {
            if (AdUnits.Show("StartApp ad")) listener.adDisplayed();
        }

        /// <summary>Shows a loaded ad for the back key: true when one was shown.</summary>
        public static bool onBackPressed(string gameObjectName) => AdUnits.Show("StartApp ad");

        public static void showSplash(SplashConfig config = null) =>
            Debug.Log("StartApp splash shown" + (config == null ? "" : " (" + config + ")"));

        public static void setVideoListener(VideoListener listener) => videoListener = listener;

        public static void disableReturnAds()
        {
            // Return ads are shown when the player comes back to the app, which never leaves here.
        }
    }
}

public static class AppLovin
{
    static string listenerName;

    public static void SetSdkKey(string sdkKey)
    {
        // The stand-in serves no account: any key will do.
    }

    public static void InitializeSdk() => Debug.Log("AppLovin initialised");
    public static void PreloadInterstitial() => AdUnits.Load("AppLovin interstitial");
    public static bool HasPreloadedInterstitial() => AdUnits.Ready("AppLovin interstitial");
    public static void ShowInterstitial() => AdUnits.Show("AppLovin interstitial");

    /// <summary>Names the object that gets the SDK's events.</summary>
    public static void SetUnityAdListener(string gameObjectName) => listenerName = gameObjectName;

    public static void LoadRewardedInterstitial() =>
        GameObject.Find(listenerName)?.SendMessage("onAppLovinEventReceived", "LOADEDREWARDED");
}
