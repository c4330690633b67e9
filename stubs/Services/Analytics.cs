// Stand-in for Unity Analytics (UnityEngine.Analytics): nothing is sent; each custom event is written to standard output ("Analytics: name key=value") and kept in Events.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        /// <summary>The events logged since the last EngineLoop.Reset, as "name key=value ..." (for tests).</summary>
        public static readonly List<string> Events = new List<string>();

        static Analytics()
        {
            EngineLoop.onReset += Events.Clear;
        }

        public static bool enabled { get; set; }

        public static AnalyticsResult CustomEvent(string customEventName) { return CustomEvent(customEventName, null); }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string line = customEventName + (eventData == null ? "" : string.Concat(eventData.Select(p => " " + p.Key + "=" + p.Value)));
            Events.Add(line);
            System.Console.Out.WriteLine("Analytics: " + line);
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency) { return AnalyticsResult.Ok; }
    }
}
