using UnityEngine;
using System;

public class NGameCenter : MonoBehaviour
{
    private static string CALLBACK_GAMECENTER_CLOSEUI = "OnResultGameCenterCloseUI";


    public OnCallbackLogin _OnCallbackLogin;
    public OnCallbackAccecssToken _OnCallbackToken;
    public OnCallbackCloseGameCenterUI _OnCallbackCloseGameCenterUI;
    public delegate void OnCallbackLogin(bool isSuccess);
    public delegate void OnCallbackAccecssToken(bool isSuccess);
    public delegate void OnCallbackCloseGameCenterUI();

 


    private string userid;
    private string accesstoken;
    private AndroidJavaObject _Connector;
    private AndroidJavaObject Java
    {
        get
        {
            if (_Connector == null)
            {
#if UNITY_ANDROID
                using (AndroidJavaClass jc = new AndroidJavaClass("lib.belbetec.com.clubaudition.gamecenter.GoogleGamesManager"))
                {
                    _Connector = jc.CallStatic<AndroidJavaObject>("getInstance");
                }
#endif
            }
            return _Connector;
        }
    }
    /// <summary>
    /// 初期化。
    /// </summary>
    public void Init(string pReciveObj)
    {
        Java.Call("Init", pReciveObj, CALLBACK_GAMECENTER_CLOSEUI);
    }

    public bool IsInit { get { return Java.Call<bool>("IsInit"); } }

    public bool IsLoggedIn { get { return Java.Call<bool>("IsConnected"); } }

    //ログイン
    public void Login(OnCallbackLogin pCallback)
    {
        RemoveAllHandler();
        _OnCallbackLogin = pCallback;
        Java.Call("Login", new string[] { "OnResultLogin" });
    }

    public void GetToken(OnCallbackAccecssToken pCallback)
    {
        RemoveAllHandler();
        _OnCallbackToken = pCallback;
        Java.Call("GetAccessToken", "OnResultToken");
    }

    public string ID
    {
        get { return userid; }
    }
    public string TOKEN
    {
        get { return this.accesstoken; }
    }

    public void LogOut()
    {
        userid = string.Empty;
        accesstoken = string.Empty;
        Java.Call("LogOut");
    }

    public void ShowLeaderBoardUI(OnCallbackCloseGameCenterUI pCallback)
    {
        RemoveAllHandler();
        _OnCallbackCloseGameCenterUI = pCallback;
        Java.Call("ShowLeaderBoardUI");
    }

    public void ShowSelctLeaderBoardUI(OnCallbackCloseGameCenterUI pCallback)
    {
        RemoveAllHandler();
        _OnCallbackCloseGameCenterUI = pCallback;
        Java.Call("ShowSelectLeaderBoardUI", "YOUR_LEADERBOARD_ID");
    }

    public void SubmitScore(int score)
    {
        Java.Call("SubmitLeaderBoardScore", "YOUR_LEADERBOARD_ID", (long)score);
    }

    public void ShowAchievementUI(OnCallbackCloseGameCenterUI pCallback)
    {
        RemoveAllHandler();
        _OnCallbackCloseGameCenterUI = pCallback;
        Java.Call("ShowAchievementUI");
    }

    public void AchievementUnLock(int level)
    {
        if (level >= 3)
        {
            Java.Call("UnLockAchievement", "YOUR_ACHIEVEMENT_ID_LEVEL_3"); 
        }
        if (level >= 5)
        {
            Java.Call("UnLockAchievement", "YOUR_ACHIEVEMENT_ID_LEVEL_5"); 
        }
        if (level >= 10)
        {
            Java.Call("UnLockAchievement", "YOUR_ACHIEVEMENT_ID_LEVEL_10"); 
        }
        if (level >= 15)
        {
            Java.Call("UnLockAchievement", "YOUR_ACHIEVEMENT_ID_LEVEL_15"); 
        }
        if (level >= 20)
        {
            Java.Call("UnLockAchievement", "YOUR_ACHIEVEMENT_ID_LEVEL_20"); 
        }
    }

    public void RemoveAllHandler()
    {
        _OnCallbackCloseGameCenterUI = null;
        _OnCallbackLogin = null;
        _OnCallbackToken = null;
    }

    public void OnResultLogin(string result)
    {
        string[] results = result.Split('|');
        string id = results.Length > 0 ? results[0] : string.Empty;

        string errMsg = results.Length > 2 ? results[2] : string.Empty;

        bool isLogined = string.IsNullOrEmpty(errMsg);
        if (isLogined)
            this.userid = id;

        if (_OnCallbackLogin != null)
            _OnCallbackLogin(isLogined);
    }
    public void OnResultToken(string token)
    {
        if (!string.IsNullOrEmpty(token))
            this.accesstoken = token;

        if (_OnCallbackToken != null)
            _OnCallbackToken(!string.IsNullOrEmpty(token));
    }
    public void OnResultGameCenterCloseUI(string pResult)
    {
        if (pResult.Equals("true"))
        {
            if (_OnCallbackCloseGameCenterUI != null)
                _OnCallbackCloseGameCenterUI();
        }
        else
        {
            RemoveAllHandler();
        }
    }

    //共通
    public void OnActivityResult(int requestCode, int resultCode)
    {
        Java.Call("OnActivityResult", new object[] { requestCode, resultCode });
    }
}
