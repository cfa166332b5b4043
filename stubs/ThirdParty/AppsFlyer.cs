// Stand-in for the AppsFlyer Unity plugin (static class AppsFlyer, global namespace): the calls src/ makes. There is
// no attribution service here; each call is only written to the log.
using System.Collections.Generic;

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key)
    {
        UnityEngine.Debug.Log("[AppsFlyer] setAppsFlyerKey");
    }

    public static void setAppID(string appId)
    {
        UnityEngine.Debug.Log("[AppsFlyer] setAppID " + appId);
    }

    public static void init(string devKey, string callbackObject)
    {
        UnityEngine.Debug.Log("[AppsFlyer] init, callbacks to " + callbackObject);
    }

    public static void loadConversionData(string callbackObject)
    {
        UnityEngine.Debug.Log("[AppsFlyer] loadConversionData " + callbackObject);
    }

    public static void updateServerUninstallToken(string token)
    {
        UnityEngine.Debug.Log("[AppsFlyer] updateServerUninstallToken " + token);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        var parts = new List<string>();
        if (eventValues != null)
            foreach (var kv in eventValues)
                parts.Add(kv.Key + "=" + kv.Value);
        UnityEngine.Debug.Log("[AppsFlyer] " + eventName + " " + string.Join(", ", parts.ToArray()));
    }
}
