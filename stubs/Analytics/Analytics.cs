// Stand-in for Unity Analytics: prints each custom event.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        /// <summary>Prints e.g. "[Analytics] LevelEnded level=3 score=75 win=1".</summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var line = new StringBuilder("[Analytics] ").Append(customEventName);
            if (eventData != null)
            {
                foreach (KeyValuePair<string, object> pair in eventData)
                    line.Append(' ').Append(pair.Key).Append('=').Append(Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
            }
            Console.WriteLine(line.ToString());
            // Always Ok in this stub; Unity Analytics sends the event to its service and can
            // report failures.
            return AnalyticsResult.Ok;
        }
    }
}
