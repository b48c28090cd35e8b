/*
 * Sends gameplay analytics to two services: Unity Analytics through the inherited LogEvent, and a
 * Google Analytics component that Awake finds in the scene. Each Google call is skipped while no
 * such component was found. The level methods return only the Unity Analytics result.
 */
using System.Collections.Generic;
using Assets.Scripts.Controllers.Common;
using UnityEngine;
using UnityEngine.Analytics;

namespace Assets.Scripts.Controllers.Game
{
    public class SeasonsAnalyticsController : AnalyticsController
    {
        public GoogleAnalyticsV4 GoogleAnalytics;

        /// <summary>
        /// Awake sets this to the most recently awakened instance, and other code reaches the
        /// controller through it.
        /// </summary>
        public static SeasonsAnalyticsController Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
            GoogleAnalytics = FindObjectOfType<GoogleAnalyticsV4>();
        }

        public void GALogEvent(string category, string action, string label, long param)
        {
            if (GoogleAnalytics)
            {
                GoogleAnalytics.LogEvent(category, action, label, param);
            }
        }

        public void GALogScreen(string title)
        {
            if (GoogleAnalytics)
            {
                GoogleAnalytics.LogScreen(title);
            }
        }

        public AnalyticsResult LogLevelStarted(int level)
        {
            const string eventName = "LevelStarted";

            var parameters = new Dictionary<string, object>
            {
                {"level", level}
            };

            var analyticsResult = LogEvent(eventName, parameters);
            if (GoogleAnalytics)
            {
                // The Google names come from ScenesController's current level index, not from the
                // level argument. With index 3, the screen is Level3 and the event action is
                // StartLevel3.
                GoogleAnalytics.LogScreen("Level" + ScenesController.Instance.CurrentLevelIndex);
                GoogleAnalytics.LogEvent("Gameplay", "StartLevel" + ScenesController.Instance.CurrentLevelIndex, string.Empty, 1);
            }

            return analyticsResult;
        }

        public AnalyticsResult LogLevelEnded(int level, float score, bool win)
        {
            const string eventName = "LevelEnded";

            // The score is scaled by 100 in both services. A score of 0.756 goes to Unity
            // Analytics as 75.6 and to Google as the truncated integer 75. The win flag is sent as
            // 1 or 0.
            var parameters = new Dictionary<string, object>
            {
                {"level", level},
                {"score", score*100},
                {"win", win ? 1 : 0},
            };

            if (GoogleAnalytics)
            {
                GoogleAnalytics.LogEvent("Gameplay", "EndLevel" + ScenesController.Instance.CurrentLevelIndex,
                    win ? "WIN" : "LOSE", (int) (score*100));
            }

            return LogEvent(eventName, parameters);
        }
    }
}
