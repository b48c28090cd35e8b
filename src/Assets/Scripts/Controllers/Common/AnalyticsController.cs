using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

namespace Assets.Scripts.Controllers.Common
{
    public class AnalyticsController : MonoBehaviour
    {
        /// <summary>
        /// Sends a custom event and returns what the analytics service answered.
        /// </summary>
        public AnalyticsResult LogEvent(string eventName, IDictionary<string, object> parameters)
        {
            return UnityEngine.Analytics.Analytics.CustomEvent(eventName, parameters);
        }
    }
}
