// Stand-in for the Google Analytics tracker component: prints each session, event and screen and keeps the last ones for tests.
using System;
using System.Globalization;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    /// <summary>True once StartSession was called.</summary>
    public static bool SessionStarted { get; private set; }

    /// <summary>Last event as "category/action/label value", e.g. "Gameplay/EndLevel3/WIN 75".</summary>
    public static string LastEvent { get; private set; }

    /// <summary>Last screen title, e.g. "Level3".</summary>
    public static string LastScreen { get; private set; }

    public void StartSession()
    {
        SessionStarted = true;
        Console.WriteLine("[GA] session start");
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        LastEvent = eventCategory + "/" + eventAction + "/" + eventLabel + " " + value.ToString(CultureInfo.InvariantCulture);
        Console.WriteLine("[GA] event " + LastEvent);
    }

    public void LogScreen(string title)
    {
        LastScreen = title;
        Console.WriteLine("[GA] screen " + title);
    }

    /// <summary>For tests: forgets the session and the last event and screen.</summary>
    public static void ResetForTest()
    {
        SessionStarted = false;
        LastEvent = null;
        LastScreen = null;
    }
}
