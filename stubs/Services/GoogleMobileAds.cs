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

    public class RewardBasedVideoAd
    {
        // A launch (EngineLoop.Reset) gets a new one, with nothing loaded or subscribed.
        public static RewardBasedVideoAd Instance { get; private set; } = new RewardBasedVideoAd();

        bool loaded;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad { add { } remove { } } // no load fails
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        static RewardBasedVideoAd()
        {
            UnityEngine.EngineLoop.onReset += delegate { Instance = new RewardBasedVideoAd(); };
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            NextFrame.Post(delegate { loaded = true; OnAdLoaded(this, EventArgs.Empty); });
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            loaded = false;
            Console.Out.WriteLine("AdMob: rewarded video played to its end");
            OnAdRewarded(this, new Reward());
            OnAdClosed(this, EventArgs.Empty);
        }
    }

    public class InterstitialAd
    {
        bool loaded;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad { add { } remove { } } // no load fails
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request)
        {
            NextFrame.Post(delegate { loaded = true; OnAdLoaded(this, EventArgs.Empty); });
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            loaded = false;
            Console.Out.WriteLine("AdMob: interstitial played to its end");
            OnAdClosed(this, EventArgs.Empty);
        }
    }
}
