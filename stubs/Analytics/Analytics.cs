// Stand-in for Unity Analytics: prints each custom event and keeps the last one for tests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized,
        AnalyticsDisabled,
        TooManyItems,
        SizeLimitReached,
        TooManyRequests,
        InvalidData,
        UnsupportedPlatform
    }

    public static class Analytics
    {
        /// <summary>Name of the last custom event (null if none).</summary>
        public static string LastEventName { get; private set; }

        /// <summary>Copy of the last custom event's data (null if none).</summary>
        public static Dictionary<string, object> LastEventData { get; private set; }

        /// <summary>Prints e.g. "[Analytics] LevelEnded level=3 score=75 win=1".</summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            LastEventName = customEventName;
            LastEventData = eventData == null ? null : new Dictionary<string, object>(eventData);

            var line = new StringBuilder("[Analytics] ").Append(customEventName);
            if (eventData != null)
            {
                foreach (KeyValuePair<string, object> pair in eventData)
                    line.Append(' ').Append(pair.Key).Append('=').Append(Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
            }
            Console.WriteLine(line.ToString());
            return AnalyticsResult.Ok;
        }
    }
}
