/*
 * Lazily created singleton that sends one-pair AppsFlyer rich events and marks events in
 * PlayerPrefs, so callers can check for the mark and log an event only once.
 */
using System.Collections.Generic;
using UnityEngine;

public class AppsFlyerLogEvent
{
    private static AppsFlyerLogEvent _Instance;

    public static AppsFlyerLogEvent Instance
    {
        get
        {
            if (_Instance != null)
                return _Instance;
            return _Instance = new AppsFlyerLogEvent();
        }
    }

    /// <summary>
    /// Builds a one-entry dictionary keyed by the event name, e.g. ("FirstOpen", "App_FirstOpen")
    /// sends FirstOpen with {FirstOpen: App_FirstOpen}.
    /// </summary>
    public void AppsFlyerEventLog(string eventName, string eventParameter)
    {
        Dictionary<string, string> eventValue = new Dictionary<string, string>();
        eventValue.Add(eventName, eventParameter);
        AppsFlyer.trackRichEvent(eventName, eventValue);
        eventValue.Clear();
    }
    public void SavePlayerPrefs(string eventName)
    {
        // The stored string is only a marker, because HasPlayerPrefs checks just the key.
        PlayerPrefs.SetString(eventName, "EventLogInit");
    }

    public bool HasPlayerPrefs(string eventName)
    {
        return PlayerPrefs.HasKey(eventName);
    }
}
