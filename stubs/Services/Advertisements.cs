// Stand-in for Unity Ads (UnityEngine.Advertisements, pre-4.0 API): ready once initialised; a shown ad plays to its end at once (printed) and answers ShowResult.Finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static bool initialized;

        static Advertisement()
        {
            EngineLoop.onReset += delegate { initialized = false; };
        }

        public static void Initialize(string gameId, bool testMode) { initialized = true; }

        public static bool IsReady() { return initialized; }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Console.Out.WriteLine("Unity Ads: " + placementId + " ad played to its end");
            showOptions.resultCallback(ShowResult.Finished);
        }
    }
}
