/*
 * Opens a web view on a fixed URL with 50-pixel margins on every side at Start, and on each Escape
 * press hides and destroys that view and opens it again. ShowWebA builds a "WebView" GameObject
 * with a WebViewObject and a RectTransform only when no view is held, then initializes it with an
 * empty message callback, sets the margins, loads the URL and shows it. ShowWeb does the same
 * setup but writes an empty string into the page through JavaScript rather than loading a URL.
 */
using UnityEngine;

public class WebViewTest : MonoBehaviour
{
    WebViewObject WView;
    void Start()
    {
        ShowWebA("http://webview-host.example:20831/file/movie.html", 50, 50, 50, 50);
    }
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (WView != null)
            {
                WView.SetVisibility(false);
                // Destroys the whole "WebView" GameObject, including its RectTransform, before a
                // fresh object is created on every Escape.
                DestroyImmediate(WView.gameObject);
                ShowWebA("http://webview-host.example:20831/file/movie.html", 50, 50, 50, 50);

            }

        }
    }
    public void ShowWebA(string pUrl, int pLeft = 0, int pTop = 80, int pRight = 0, int pBottom = 0)
    {
        // After the Escape handler destroys the object, WView compares equal to null through
        // Unity's overloaded equality, so a new view is built here.
        if (WView == null)
        {
            WView = new GameObject("WebView").AddComponent<WebViewObject>();
            RectTransform trnasform = WView.gameObject.AddComponent<RectTransform>();
            WView.gameObject.name = "WebView";
            trnasform.transform.localScale = Vector3.one;
            trnasform.transform.localPosition = Vector3.zero;
            trnasform.SetAsLastSibling();
        }
        // Init, margins and visibility are applied on every call, also when an existing view is
        // reused.
        WView.Init(msg => { }, false);
        WView.SetMargins(pLeft, pTop, pRight, pBottom);
        WView.LoadURL(pUrl);
        WView.SetVisibility(true);
    }
    public void ShowWeb(string pUrl, int pLeft = 0, int pTop = 0, int pRight = 0, int pBottom = 0)
    {
        if (WView == null)
        {
            WView = new GameObject("WebView").AddComponent<WebViewObject>();
            RectTransform trnasform = WView.gameObject.AddComponent<RectTransform>();
            WView.gameObject.name = "WebView";
            trnasform.transform.localScale = Vector3.one;
            trnasform.transform.localPosition = Vector3.zero;
            trnasform.SetAsLastSibling();
        }
        WView.Init(msg => { }, false);
        WView.SetMargins(pLeft, pTop, pRight, pBottom);
        WView.SetVisibility(true);
        WView.EvaluateJS("document.write('');");
    }
}
