/*
 * Wraps the Google Mobile Ads singleton rewarded video and a separate interstitial behind the
 * AdNetwork interface. Start registers the rewarded-video handlers, requests a first video and
 * creates the interstitial. The handlers turn SDK callbacks into the base events: a reward becomes
 * OnFinished and a close becomes OnClosed. Show plays a loaded video; if none is ready, it sets
 * loadAndShow and requests one, which the loaded handler then plays. ShowInterstitial shows the
 * interstitial when it is loaded and otherwise only requests it, so a later call is needed to show
 * it.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;

public class AdmobNetwork : AdNetwork
{
    [SerializeField]
    private string andFallback = "YOUR_ANDROID_INTERSTITIAL_ID";
    [SerializeField]
    private string iosFallback = "YOUR_IOS_INTERSTITIAL_ID";
    private string fallback;
    private InterstitialAd admobFallback;
    /// <summary>
    /// One AdRequest built in Start is reused for both rewarded-video and interstitial loads.
    /// </summary>
    private AdRequest request;
    private bool fallbackEnabled;
    /// <summary>
    /// Set when Show had to request a video; the next load success plays it, and the next success
    /// or failure clears it.
    /// </summary>
    private bool loadAndShow;
    private bool loading;
    void Start () {
        fallback = andFallback;
        request = new AdRequest.Builder().Build();
        RewardBasedVideoAd.Instance.OnAdFailedToLoad += new EventHandler<GoogleMobileAds.Api.AdFailedToLoadEventArgs>(RewardBasedVideoAd_Instance_OnAdFailedToLoad);
        RewardBasedVideoAd.Instance.OnAdLoaded += new EventHandler<System.EventArgs>(RewardBasedVideoAd_Instance_OnAdLoaded);
        RewardBasedVideoAd.Instance.OnAdRewarded += new EventHandler<GoogleMobileAds.Api.Reward>(RewardBasedVideoAd_Instance_OnAdRewarded);
        RewardBasedVideoAd.Instance.OnAdClosed += new EventHandler<System.EventArgs>(RewardBasedVideoAd_Instance_OnAdClosed);

        Load();
        // The interstitial uses fallback, which Start has just set to the Android fallback id.
        admobFallback = new InterstitialAd(fallback);
        admobFallback.OnAdFailedToLoad += new EventHandler<AdFailedToLoadEventArgs>(Fallback_OnAdFailedToLoad);
        admobFallback.OnAdClosed += new EventHandler<EventArgs>(Fallback_OnAdClosed);
        admobFallback.OnAdLoaded += new EventHandler<EventArgs>(AdmobFallback_OnAdLoaded);
        
    }

    void AdmobFallback_OnAdLoaded(object sender, EventArgs e)
    {
        
    }

    void Fallback_OnAdClosed(object sender, EventArgs e)
    {
        MyAnalytics.LogEvent("interstial shown","Ads");
    }

    void Fallback_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        MyAnalytics.LogEvent("interstial fail","Ads");
    }

    void RewardBasedVideoAd_Instance_OnAdRewarded(object sender, GoogleMobileAds.Api.Reward e)
    {
        OnFinished(myNetwork);
    }

    void RewardBasedVideoAd_Instance_OnAdClosed(object sender, System.EventArgs e)
    {
        OnClosed(myNetwork);
    }

    void RewardBasedVideoAd_Instance_OnAdLoaded(object sender, System.EventArgs e)
    {
        OnLoadedVideo(myNetwork);
        if(loadAndShow)
        {
            Show();
        }
        // Cleared after every load, so a later preload does not play an ad nobody asked for.
        loadAndShow = false;
    }

    void RewardBasedVideoAd_Instance_OnAdFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs e)
    {
        OnFailToLoad(myNetwork);
        // The failure goes to AdMediation, which may move on to the next network in its chain.
        loadAndShow = false;
    }

    public override void Load()
    {
        // Skips the request while a video is already loaded and waiting.
        if(!RewardBasedVideoAd.Instance.IsLoaded())
        {
            RewardBasedVideoAd.Instance.LoadAd(request, currentId);
        }
    }

    public override bool IsReady()
    {
        return RewardBasedVideoAd.Instance.IsLoaded();
    }

    public override void ShowInterstitial()
    {
		// No interstitial is shown or requested once the diamond purchase is owned.
		if(GameController.instance.diamond.Purchased)
		{
			return;
		}
        if(admobFallback.IsLoaded())
        {
            admobFallback.Show();
        }
        else
        {
            admobFallback.LoadAd(request);
        }
    }

    public override void Show()
    {
        if(IsReady())
        {
            RewardBasedVideoAd.Instance.Show();
        }
        else
        {
            loadAndShow = true;
            Load();
        }
    }
}
