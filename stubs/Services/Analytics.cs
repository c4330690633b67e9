// Stand-in for Unity Analytics (UnityEngine.Analytics): nothing is sent; each custom event is written to standard output ("Analytics: name key=value") and kept in Events.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>The events logged since the last EngineLoop.Reset, as "name key=value ..." (for tests).</summary>
        public static readonly List<string> Events = new List<string>();

        static Analytics()
        {
            EngineLoop.onReset += Events.Clear;
        }

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string line = customEventName + string.Concat(eventData.Select(p => " " + p.Key + "=" + p.Value));
            Events.Add(line);
            System.Console.Out.WriteLine("Analytics: " + line);
        }
    }
}
