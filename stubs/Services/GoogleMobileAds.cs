// Stand-in for the AdMob plugin (GoogleMobileAds.Api): every ad loads on the next frame; a shown ad plays to its end at once (printed): a rewarded video raises OnAdRewarded, then OnAdClosed.
using System;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs { }

    public class Reward : EventArgs { }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    // What both kinds of ad do alike.
    public class FullScreenAd
    {
        readonly string kind;
        bool loaded;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad { add { } remove { } } // no load fails
        public event EventHandler<EventArgs> OnAdLoaded, OnAdClosed;

        protected FullScreenAd(string kind) { this.kind = kind; }

        public void LoadAd(AdRequest request, string adUnitId = null)
        {
            NextFrame.Post(delegate { loaded = true; OnAdLoaded(this, EventArgs.Empty); });
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            loaded = false;
            Console.Out.WriteLine("AdMob: " + kind + " played to its end");
            Played();
            OnAdClosed(this, EventArgs.Empty);
        }

        protected virtual void Played() { }
    }

    public class RewardBasedVideoAd : FullScreenAd
    {
        // A launch (EngineLoop.Reset) gets a new one, with nothing loaded or subscribed.
        public static RewardBasedVideoAd Instance { get; private set; } = new RewardBasedVideoAd();

        public event EventHandler<Reward> OnAdRewarded;

        static RewardBasedVideoAd()
        {
            UnityEngine.EngineLoop.onReset += delegate { Instance = new RewardBasedVideoAd(); };
        }

        RewardBasedVideoAd() : base("rewarded video") { }

        protected override void Played() { OnAdRewarded(this, new Reward()); }
    }

    public class InterstitialAd : FullScreenAd
    {
        public InterstitialAd(string adUnitId) : base("interstitial") { }
    }
}
