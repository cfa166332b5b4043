// Stand-in for the unity-webview plugin's WebViewObject (a MonoBehaviour, global namespace): the calls src/ uses.
// There is no browser on this device: the object keeps its state (callbacks, margins, visibility, current URL) and
// writes each URL to the log; no page is loaded, so no page ever calls back.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    private Action<string> onMessage;
    private Action<string> onError;
    private Action<string> onLoaded;

    public string Url { get; private set; }
    public bool Visibility { get; private set; }
    public int MarginLeft { get; private set; }
    public int MarginTop { get; private set; }
    public int MarginRight { get; private set; }
    public int MarginBottom { get; private set; }

    public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null, Action<string> ld = null, bool enableWKWebView = false)
    {
        onMessage = cb;
        onError = err;
        onLoaded = ld;
    }

    public void LoadURL(string url)
    {
        Url = url;
        Debug.Log("[WebView] " + url);
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
        MarginLeft = left;
        MarginTop = top;
        MarginRight = right;
        MarginBottom = bottom;
    }

    public void SetVisibility(bool v)
    {
        Visibility = v;
    }

    public void EvaluateJS(string js)
    {
        Debug.Log("[WebView] script ignored (no page): " + js);
    }
}
