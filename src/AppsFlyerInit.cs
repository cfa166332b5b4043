/*
 * Sets up the AppsFlyer SDK at startup and keeps this object alive across scene loads. It passes
 * each Firebase messaging token to AppsFlyer as the uninstall token, and logs a FirstOpen event
 * the first time the app runs.
 */
using Firebase.Messaging;
using UnityEngine;

public class AppsFlyerInit : MonoBehaviour
{
    void Start()
    {
        DontDestroyOnLoad(this);
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APP_ID");
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");
        AppsFlyer.loadConversionData("appsflyer");
        FirebaseMessaging.TokenReceived += OnTokenReceived;
        // The key is saved only after the event is sent, so FirstOpen is logged once and skipped
        // on later launches while the PlayerPrefs key remains.
        if (!AppsFlyerLogEvent.Instance.HasPlayerPrefs("FirstOpen"))
        {
            AppsFlyerLogEvent.Instance.AppsFlyerEventLog("FirstOpen", "App_FirstOpen");
            AppsFlyerLogEvent.Instance.SavePlayerPrefs("FirstOpen");
        }
    }

    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        AppsFlyer.updateServerUninstallToken(token.Token);
    }
}
