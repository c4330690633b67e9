// Stand-in for Unity Ads (UnityEngine.Advertisements, pre-4.0 API): no ad network; never ready, Show answers ShowResult.Failed on the next frame unless a test set AdsStandIn.FinishAdsForTest.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
        public string gamerSid { get; set; }
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }
        public static bool isSupported { get { return true; } }
        public static bool testMode { get; private set; }

        public static void Initialize(string gameId) { Initialize(gameId, false); }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
            Advertisement.testMode = testMode;
        }

        public static bool IsReady() { return IsReady(null); }
        public static bool IsReady(string placementId) { return isInitialized && AdsStandIn.FinishAdsForTest; }

        public static void Show() { Show(null, null); }
        public static void Show(string placementId) { Show(placementId, null); }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
            Action<ShowResult> callback = showOptions != null ? showOptions.resultCallback : null;
            if (callback != null) NextFrame.Post(delegate { callback(result); });
        }
    }
}
