// Stand-in for the Google Analytics tracker component: prints each session, event and screen.
using System;
using System.Globalization;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public void StartSession()
    {
        Console.WriteLine("[GA] session start");
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Console.WriteLine("[GA] event " + eventCategory + "/" + eventAction + "/" + eventLabel + " " + value.ToString(CultureInfo.InvariantCulture));
    }

    public void LogScreen(string title)
    {
        Console.WriteLine("[GA] screen " + title);
    }
}
