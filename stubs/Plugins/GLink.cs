// Stand-in for the Naver Cafe SDK "GLink" (IGLink, GLinkAndroid, GLinkNaverIdAndroid; src/ has GLink, GLinkNaverId,
// IGLinkNaverId and IGLinkStatistics). There is no Naver Cafe app or account here: the widget keeps its settings and
// only logs, and a Naver sign-in is never completed.
using UnityEngine;

public interface IGLink
{
    void startWidget();
    void stopWidget();
    void executeHome();
    void setShowWidgetWhenUnloadSDK(bool isShow);
    void setWidgetStartPosition(bool isLeft, int heightPercentage);
    void syncGameUserId(string gameUserId);
}

public class GLinkAndroid : IGLink
{
    private bool widgetShown;
    private bool showWhenUnload;
    private bool startLeft;
    private int startHeightPercent;
    private string gameUserId = string.Empty;

    public void startWidget()
    {
        widgetShown = true;
    }

    public void stopWidget()
    {
        widgetShown = false;
    }

    public void executeHome()
    {
        Debug.Log("[GLink] cafe home: no Naver Cafe on this device");
    }

    public void setShowWidgetWhenUnloadSDK(bool isShow)
    {
        showWhenUnload = isShow;
    }

    public void setWidgetStartPosition(bool isLeft, int heightPercentage)
    {
        startLeft = isLeft;
        startHeightPercent = heightPercentage;
    }

    public void syncGameUserId(string gameUserId)
    {
        this.gameUserId = gameUserId ?? string.Empty;
    }
}

public class GLinkNaverIdAndroid : IGLinkNaverId
{
    private bool loggedIn;

    public void init(string clientId, string clientSecret)
    {
    }

    public void login()
    {
        Debug.Log("[GLink] Naver sign-in not completed: no Naver account on this device");
    }

    public void logout()
    {
        loggedIn = false;
    }

    public bool isLogin()
    {
        return loggedIn;
    }

    public void getProfile()
    {
    }
}
