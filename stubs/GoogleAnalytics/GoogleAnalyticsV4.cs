// Stand-in for Google Analytics for Unity (GoogleAnalyticsV4): each hit is kept in memory and written to the log, none is sent.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public int sessionTimeout = 1800;
    public List<string> hits = new List<string>();

    public void StartSession()
    {
        Hit("StartSession");
    }

    public void StopSession()
    {
        Hit("StopSession");
    }

    public void LogScreen(string title)
    {
        Hit("LogScreen", title);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Hit("LogEvent", eventCategory, eventAction, eventLabel, value);
    }

    public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
    {
        Hit("LogTiming", timingCategory, timingInterval, timingName, timingLabel);
    }

    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode)
    {
        Hit("LogTransaction", transID, affiliation, revenue, tax, shipping, currencyCode);
    }

    /// <summary>
    /// Where the plug-in would send a hit, this keeps a line such as LogScreen(Town) and logs it.
    /// </summary>
    void Hit(string kind, params object[] values)
    {
        string hit = kind + "(" + string.Join(", ", values) + ")";
        hits.Add(hit);
        Debug.Log("GoogleAnalyticsV4 " + hit);
    }
}
