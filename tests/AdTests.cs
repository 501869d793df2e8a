/*
 * Tests ADManager and the back-key plugin by reading what the ad calls print to the captured
 * console. Each test builds its objects with Make, advances frames with Host.Run, and then checks
 * network readiness flags or the log. Shown keeps only the " shown" lines in print order, so the
 * array assertions also check the order of the calls.
 */
using System.Linq;
using admob;
using Heyzap;
using StartApp;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class AdTests : SceneTest
{
    /// <summary>
    /// The leading space in " shown" keeps words such as "shows" from matching, and Trim drops
    /// line-end whitespace so the entries compare exactly.
    /// </summary>
    string[] Shown() => log.ToString().Split('\n').Where(l => l.Contains(" shown")).Select(l => l.Trim()).ToArray();

    [Fact]
    public void StartUpLoadsEveryNetworkShowsSplashAndBannerAndKeepsOneManager()
    {
        var first = Make("ApplovinRewarded").AddComponent<ADManager>();
        Host.Run(Time.deltaTime);
        Assert.True(Admob.Instance().isInterstitialReady());
        Assert.True(Advertisement.IsReady());
        Assert.True(HZInterstitialAd.IsAvailable());
        Assert.True(AppLovin.HasPreloadedInterstitial());
        Assert.Equal(new[] { "StartApp splash shown (BLAZE, LANDSCAPE)", "AdMob banner defaultBanner shown at position 2" }, Shown());
        Assert.Contains("A rewarded video was successfully loaded.", log.ToString());

        // A second manager made after the first is gone one frame later, while the first survives;
        // the UnityEngine.Object bool conversion is false for a destroyed object.
        var second = Make("ADManager").AddComponent<ADManager>();
        Host.Run(Time.deltaTime);
        Assert.False(second);
        Assert.True(first);
    }

    [Fact]
    public void InterstitialOnRequestIsShownOnceByTheNextUpdate()
    {
        Make("ApplovinRewarded").AddComponent<ADManager>();
        Host.Run(Time.deltaTime);
        ADManager.showInterstitial = true;
        // Three frames give Update several chances to show the ad, so the count of 1 proves the
        // flag is cleared on the first show and the interstitial is loaded again afterwards.
        Host.Run(3 * Time.deltaTime);
        Assert.Equal(1, Logged("AdMob interstitial shown"));
        Assert.False(ADManager.showInterstitial);
        Assert.True(Admob.Instance().isInterstitialReady());
    }

    [Fact]
    public void FailedShowsTheFirstReadyAdDownItsOrder()
    {
        HZInterstitialAd.Fetch();
        HZIncentivizedAd.Fetch();
        Advertisement.Initialize("game");
        Admob.Instance().loadInterstitial();
        StartAppWrapper.loadAd();
        // Five calls with five networks loaded give only four distinct shows: the fifth call falls
        // to StartApp again, so StartApp stays ready after a show.
        for (int i = 0; i < 5; i++) ADManager.Failed();
        AppLovin.PreloadInterstitial();
        // Once AppLovin is preloaded it wins over StartApp on both calls, so it comes earlier in
        // the order and stays ready after showing.
        ADManager.Failed();
        ADManager.Failed();
        Assert.Equal(new[]
        {
            "Heyzap incentivized ad shown", "Unity Ads video shown", "AdMob interstitial shown", "StartApp ad shown",
            "StartApp ad shown", "AppLovin interstitial shown", "AppLovin interstitial shown"
        }, Shown());
    }

    [Fact]
    public void RewardedAdIsUnityAdsWithItsRewardThenHeyzaps()
    {
        var manager = Make("ADManager").AddComponent<ADManager>();
        Advertisement.Initialize("game");
        manager.ShowRewardedAd();
        // The first call takes Unity Ads and logs the reward; the second call finds that video
        // used and falls to Heyzap.
        manager.ShowRewardedAd();
        Assert.Equal(new[] { "Unity Ads rewardedVideo shown", "Heyzap incentivized ad shown" }, Shown());
        Assert.Contains("Give Reward", log.ToString());
    }

    [Fact]
    public void BannersAreShownAndRemovedByNameAndPlayHidesTheBanner()
    {
        ADManager.ShowNativeBanner_SmallLeft(1);
        ADManager.ShowNativeBanner_SmallRight(1);
        ADManager.ShowNativeBanner_Medium(1);
        ADManager.ShowNativeBanner_Large(1);
        ADManager.HideNativeBanner("M");
        Assert.Equal(1, Logged("removed"));
        ADManager.HideAllADS();
        // Logged counts over the whole log, so 4 means HideAllADS removed the three native banners
        // still up after M.
        Assert.Equal(4, Logged("removed"));

        ADManager.ShowBanner(2, AdSize.SmartBanner);
        Make("Player", "Player").AddComponent<Animator>();
        Make("GameManager").AddComponent<GameManager>();
        // One frame with a Player animator and a GameManager is enough for the default banner to
        // be removed.
        Host.Run(Time.deltaTime);
        Assert.Contains("AdMob banner defaultBanner removed", log.ToString());
    }

    [Fact]
    public void RemoveAdShowsNoAd()
    {
        // With this preference set, none of the interstitial, back, failure, pause, banner or
        // native paths below may print a show.
        PlayerPrefs.SetInt("RemoveAD", 1);
        Make("ApplovinRewarded").AddComponent<ADManager>();
        ADManager.showInterstitial = true;
        Host.Run(2 * Time.deltaTime);
        ADManager.BackPress();
        ADManager.Failed();
        ADManager.Cleared();
        ADManager.Paused();
        ADManager.ShowBanner(2, AdSize.SmartBanner);
        ADManager.ShowNativeBanner_Large(1);
        Assert.Empty(Shown());
    }

    [Fact]
    public void BackKeyShowsAStartAppAdWhileOneIsLoadedElseQuits()
    {
        Make("StartAppBackPlugin").AddComponent<StartAppBackPlugin>();
        Host.Run(Time.deltaTime);
        Host.ReleaseKey(KeyCode.Escape);
        // Host.Run returns true while the app keeps running; the first Escape finds a StartApp ad
        // loaded and shows it instead of quitting.
        Assert.True(Host.Run(Time.deltaTime));
        Assert.Equal(new[] { "StartApp ad shown" }, Shown());
        Host.ReleaseKey(KeyCode.Escape);
        // With the ad spent, the next Escape quits, so Run returns false.
        Assert.False(Host.Run(Time.deltaTime));
    }
}
