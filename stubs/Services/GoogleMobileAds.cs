// Stand-in for the AdMob plugin (GoogleMobileAds.Api): no ad network; loads fail on the next frame with OnAdFailedToLoad and nothing is shown, unless a test set AdsStandIn.FinishAdsForTest.
using System;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public static class MobileAds
    {
        public static void Initialize(string appId) { }
    }

    public class AdRequest
    {
        AdRequest() { }

        public class Builder
        {
            public Builder AddTestDevice(string deviceId) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    static class AdLoad
    {
        internal const string NoFill = "No fill: ad stand-in has no ad network";

        // Answers a load on the next frame: loaded only while a test asks for finished ads.
        internal static void Answer(Action loaded, Action<AdFailedToLoadEventArgs> failed)
        {
            NextFrame.Post(delegate
            {
                if (AdsStandIn.FinishAdsForTest) loaded();
                else failed(new AdFailedToLoadEventArgs { Message = NoFill });
            });
        }
    }

    public class RewardBasedVideoAd
    {
        static readonly RewardBasedVideoAd instance = new RewardBasedVideoAd();
        public static RewardBasedVideoAd Instance { get { return instance; } }

        bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        RewardBasedVideoAd()
        {
            UnityEngine.EngineLoop.onReset += delegate { loaded = false; };
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            AdLoad.Answer(
                delegate { loaded = true; if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty); },
                delegate (AdFailedToLoadEventArgs e) { if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, e); });
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            NextFrame.Post(delegate
            {
                if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
                if (OnAdStarted != null) OnAdStarted(this, EventArgs.Empty);
                if (AdsStandIn.FinishAdsForTest && OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = "reward", Amount = 1 });
                if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
            });
        }
    }

    public class InterstitialAd
    {
        bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request)
        {
            AdLoad.Answer(
                delegate { loaded = true; if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty); },
                delegate (AdFailedToLoadEventArgs e) { if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, e); });
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            NextFrame.Post(delegate
            {
                if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
                if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
            });
        }

        public void Destroy() { loaded = false; }
    }
}
