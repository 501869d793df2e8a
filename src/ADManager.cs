/*
 * Central ad controller: it starts AdMob, Unity Ads, Heyzap, StartApp and AppLovin once, keeps a
 * single instance across scenes, and exposes static calls that show ads at game moments. Most
 * public entry points first read the PlayerPrefs key RemoveAD and act only when it is 0. Unity
 * returns 0 when the key is absent, so ads run until a purchase writes 1. The back-press, failure,
 * clear and pause calls each walk a fixed network order, show the first ready ad and end with
 * StartApp. AdMob interstitials can also be requested through the static showInterstitial flag,
 * which Update consumes on a later frame.
 */
using admob;
using Heyzap;
using StartApp;
using UnityEngine;
using UnityEngine.Advertisements;

public class ADManager : MonoBehaviour
{
    /// <summary>
    /// Created in Start; when StartApp delivers an ad, it shows it at once through an
    /// AdDisplayListenerImplementation.
    /// </summary>
    public static StartAppWrapper.AdEventListener adEventListener;
    private StartAppWrapper.VideoListener videoListener;
    /// <summary>
    /// Request flag read by Update; set it true to show one AdMob interstitial as soon as one is
    /// ready.
    /// </summary>
    public static bool showInterstitial;

    /// <summary>
    /// Starts a Heyzap incentivized fetch on every call, then prefers Unity's rewardedVideo
    /// placement and falls back to Heyzap only if it already has one loaded; if neither is ready,
    /// nothing shows. This call does not check RemoveAD.
    /// </summary>
    public void ShowRewardedAd()
    {
        HZIncentivizedAd.Fetch();
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
        else if (HZIncentivizedAd.IsAvailable())
        {
            HZIncentivizedAd.Show();
        }
    }

    /// <summary>
    /// Only logs the outcome; a finished Unity rewarded video grants nothing here beyond the log
    /// line.
    /// </summary>
    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("Give Reward");
                break;
            case ShowResult.Skipped:
                Debug.Log("AD Skipped");
                break;
            case ShowResult.Failed:
                Debug.LogError("AD Failed");
                break;
        }
    }

    /// <summary>
    /// AppLovin events arrive as strings and are matched by substring; only a hidden rewarded video
    /// does work, loading the next one so a rewarded ad is ready for the following request.
    /// </summary>
    private void onAppLovinEventReceived(string ev)
    {
        if (ev.Contains("REWARDAPPROVEDINFO"))
            Debug.Log("give reward");

        else if (ev.Contains("LOADEDREWARDED"))
            //A rewarded video was successfully loaded.
            Debug.Log("A rewarded video was successfully loaded.");

        else if (ev.Contains("LOADREWARDEDFAILED"))
            //A rewarded video failed to load.
            Debug.Log("A rewarded video failed to load.");

        else if (ev.Contains("HIDDENREWARDED"))
        {
            //A rewarded video was closed.  Preload the next rewarded video.
            Debug.Log("A rewarded video was closed.  Preload the next rewarded video.");
            AppLovin.LoadRewardedInterstitial();
        }
    }

    public class AdEventListenerImplementation : StartAppWrapper.AdEventListener
    {
        private StartAppWrapper.AdDisplayListener adDisplayListener = new AdDisplayListenerImplementation();

        public void onReceiveAd()
        {
            Debug.Log("Ad received");
            StartAppWrapper.showAd(adDisplayListener);
        }

        public void onFailedToReceiveAd()
        {
            Debug.Log("Ad failed to receive");
        }
    }

    public class AdDisplayListenerImplementation : StartAppWrapper.AdDisplayListener
    {
        public void adHidden()
        {
            Debug.Log("Ad Hidden");
        }

        public void adDisplayed()
        {
            Debug.Log("Ad Displayed");
        }

        public void adClicked()
        {
            Debug.Log("Ad Clicked");
        }
    }

    public class VideoListenerImplementation : StartAppWrapper.VideoListener
    {
        public void onVideoCompleted()
        {
            Debug.Log("Rewarded Video Completed");
        }
    }

    /// <summary>
    /// One-time SDK setup. DontDestroyOnLoad keeps this object across scene loads, and timeScale is
    /// set to 1 so play runs at normal speed.
    /// </summary>
    private void Start()
    {
        DontDestroyOnLoad(gameObject);
        Time.timeScale = 1;
        Admob.Instance().initAdmob("YOUR_ADMOB_BANNER_ID",
            "YOUR_ADMOB_INTERSTITIAL_ID");
        // Loads the first AdMob interstitial right after init so Update can show it once
        // showInterstitial is set.
        Admob.Instance().loadInterstitial();
        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_DEFAULT);
        HZInterstitialAd.Fetch();
        StartAppWrapper.init();
        AppLovin.SetSdkKey("YOUR_APPLOVIN_SDK_KEY");
        AppLovin.InitializeSdk();
        AppLovin.PreloadInterstitial();
        AppLovin.SetUnityAdListener("ApplovinRewarded");
        AppLovin.LoadRewardedInterstitial();

        // The listeners are built before setVideoListener so StartApp receives a non-null video
        // listener.
        adEventListener = new AdEventListenerImplementation();
        videoListener = new VideoListenerImplementation();

        StartAppWrapper.setVideoListener(videoListener);
        StartAppWrapper.disableReturnAds();
        ShowStartappSplash();
        ShowBanner(2, AdSize.SmartBanner);
    }

    /// <summary>
    /// FindObjectsOfType counts this object too, so a value above 1 means an earlier manager
    /// already exists; the newer copy destroys itself, leaving the one kept by DontDestroyOnLoad.
    /// </summary>
    private void Awake()
    {
        if (FindObjectsOfType<ADManager>().Length > 1) Destroy(gameObject);
    }

    /// <summary>
    /// Runs every frame while ads are enabled. When the flag is set and AdMob has an interstitial
    /// ready, it shows it, requests the next one and clears the flag, so one request shows one ad.
    /// Otherwise it requests a load each frame, which also refills AdMob after the static calls
    /// below show an interstitial without loading another.
    /// </summary>
    private void Update()
    {
        if (PlayerPrefs.GetInt("RemoveAD") == 0)
        {
            if (showInterstitial && Admob.Instance().isInterstitialReady())
            {
                Admob.Instance().showInterstitial();
                Admob.Instance().loadInterstitial(); // load next interstitial
                showInterstitial = false;
            }
            else
            {
                Admob.Instance().loadInterstitial();
            }
        }
    }

    /// <summary>
    /// Removes the four native banner instances by name, plus the default banner; each removal is
    /// skipped once RemoveAD is nonzero, so call this before setting it.
    /// </summary>
    public static void HideAllADS()
    {
        HideNativeBanner("SL");
        HideNativeBanner("SR");
        HideNativeBanner("M");
        HideNativeBanner("L");
        ADManager.HideBanner();
    }

    public static void ShowStartappSplash()
    {
        if (PlayerPrefs.GetInt("RemoveAD") == 0)
        {
            StartAppWrapper.showSplash(new StartAppWrapper.SplashConfig()
                .setTheme(StartAppWrapper.SplashConfig.Theme.BLAZE)
                .setOrientation(StartAppWrapper.SplashConfig.Orientation.LANDSCAPE)
                );
        }
    }

    /// <summary>
    /// The banner is tracked under the name defaultBanner, which HideBanner removes.
    /// </summary>
    public static void ShowBanner(int pos, AdSize size)
    {
        if (PlayerPrefs.GetInt("RemoveAD") == 0)
        {
            Admob.Instance().showBannerRelative(size, pos, 0, "defaultBanner");
        }
    }

    public static void HideBanner()
    {
        if (PlayerPrefs.GetInt("RemoveAD") == 0)
        {
            Admob.Instance().removeBanner("defaultBanner");
        }
    }

    /// <summary>
    /// Native banners are 280 wide with heights 80, 132 or 250; the last argument is the instance
    /// name that HideNativeBanner takes.
    /// </summary>
    public static void ShowNativeBanner_SmallLeft(int pos)
    {
        if (PlayerPrefs.GetInt("RemoveAD") == 0)
        {
            Admob.Instance().showNativeBannerRelative(new AdSize(280, 80), pos, 0, string.Empty, "SR");
        }
    }

    public static void ShowNativeBanner_SmallRight(int pos)
    {
        if (PlayerPrefs.GetInt("RemoveAD") == 0)
        {
            Admob.Instance().showNativeBannerRelative(new AdSize(280, 80), pos, 0, string.Empty, "SL");
        }
    }

    public static void ShowNativeBanner_Medium(int pos)
    {
        if (PlayerPrefs.GetInt("RemoveAD") == 0)
        {
            Admob.Instance().showNativeBannerRelative(new AdSize(280, 132), pos, 0, string.Empty, "M");
        }
    }

    public static void ShowNativeBanner_Large(int pos)
    {
        if (PlayerPrefs.GetInt("RemoveAD") == 0)
        {
            Admob.Instance().showNativeBannerRelative(new AdSize(280, 250), pos, 0, string.Empty, "L");
        }
    }

    public static void HideNativeBanner(string instance)
    {
        if (PlayerPrefs.GetInt("RemoveAD") == 0)
        {
            Admob.Instance().removeNativeBanner(instance);
        }
    }

    /// <summary>
    /// Order: Heyzap interstitial, Unity Ads default placement, AppLovin preloaded interstitial,
    /// then StartApp. After AppLovin or StartApp shows an ad, the next one loads at once so the
    /// chain has a ready ad next time.
    /// </summary>
    public static void BackPress()
    {
        if (PlayerPrefs.GetInt("RemoveAD") == 0)
        {
            if (HZInterstitialAd.IsAvailable())
            {
                HZInterstitialAd.Show();
            }
            else if (Advertisement.IsReady())
            {
                Advertisement.Show();
            }
            else if (AppLovin.HasPreloadedInterstitial())
            {
                AppLovin.ShowInterstitial();
                AppLovin.PreloadInterstitial();
            }
            else
            {
                StartAppWrapper.showAd();
                StartAppWrapper.loadAd();
            }
        }
    }

    /// <summary>
    /// Led by a Heyzap incentivized ad, with AdMob before StartApp. For example, with Heyzap and
    /// Unity not ready and AppLovin preloaded, AppLovin shows an ad and preloads its next one.
    /// </summary>
    public static void Failed()
    {
        if (PlayerPrefs.GetInt("RemoveAD") == 0)
        {
            if (HZIncentivizedAd.IsAvailable())
            {
                HZIncentivizedAd.Show();
            }
            else if (Advertisement.IsReady())
            {
                Advertisement.Show();
            }
            else if (AppLovin.HasPreloadedInterstitial())
            {
                AppLovin.ShowInterstitial();
                AppLovin.PreloadInterstitial();
            }
            else if (Admob.Instance().isInterstitialReady())
            {
                Admob.Instance().showInterstitial();
            }
            else
            {
                StartAppWrapper.showAd();
                StartAppWrapper.loadAd();
            }
        }
    }

    /// <summary>
    /// Order for a cleared level: Unity Ads, AppLovin, Heyzap incentivized, AdMob, then StartApp.
    /// </summary>
    public static void Cleared()
    {
        if (PlayerPrefs.GetInt("RemoveAD") == 0)
        {
            if (Advertisement.IsReady())
            {
                Advertisement.Show();
            }
            else if (AppLovin.HasPreloadedInterstitial())
            {
                AppLovin.ShowInterstitial();
                AppLovin.PreloadInterstitial();
            }
            else if (HZIncentivizedAd.IsAvailable())
            {
                HZIncentivizedAd.Show();
            }
            else if (Admob.Instance().isInterstitialReady())
            {
                Admob.Instance().showInterstitial();
            }
            else
            {
                StartAppWrapper.showAd();
                StartAppWrapper.loadAd();
            }
        }
    }

    /// <summary>
    /// The pause order puts Heyzap incentivized second, ahead of AppLovin; AdMob and StartApp
    /// remain last.
    /// </summary>
    public static void Paused()
    {
        if (PlayerPrefs.GetInt("RemoveAD") == 0)
        {
            if (Advertisement.IsReady())
            {
                Advertisement.Show();
            }
            else if (HZIncentivizedAd.IsAvailable())
            {
                HZIncentivizedAd.Show();
            }
            else if (AppLovin.HasPreloadedInterstitial())
            {
                AppLovin.ShowInterstitial();
                AppLovin.PreloadInterstitial();
            }
            else if (Admob.Instance().isInterstitialReady())
            {
                Admob.Instance().showInterstitial();
            }
            else
            {
                StartAppWrapper.showAd();
                StartAppWrapper.loadAd();
            }
        }
    }
}
