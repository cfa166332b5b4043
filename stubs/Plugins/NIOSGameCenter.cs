// Stand-in for the native iOS Game Center sign-in plugin: the SDK starts (IsInit from the next frame), but there is
// no Game Center here, so a sign-in always reports that it was not completed; the auth data stays empty.
using UnityEngine;

public class NIOSGameCenter : MonoBehaviour
{
    public delegate void OnCallbackLogin(bool isSuccess);

    /// <summary>Game Center identity-verification data sent to the account server.</summary>
    public class IOSGameCenterAuth
    {
        public string app_bundle_id = string.Empty;
        public string player_id = string.Empty;
        public string public_key_url = string.Empty;
        public string signature = string.Empty;
        public string salt = string.Empty;
        public string timestamp = string.Empty;
    }

    private string receiver;
    private bool isInit;
    private bool isLoggedIn;
    private bool tryLogin;
    private readonly IOSGameCenterAuth auth = new IOSGameCenterAuth();

    public bool IsInit
    {
        get { return isInit; }
    }

    public bool IsLoggedIn
    {
        get { return isLoggedIn; }
    }

    /// <summary>True once a sign-in was tried.</summary>
    public bool bTryLogin
    {
        get { return tryLogin; }
    }

    public IOSGameCenterAuth gameCenterAuth
    {
        get { return auth; }
    }

    public string ID
    {
        get { return string.Empty; }
    }

    public string TOKEN
    {
        get { return string.Empty; }
    }

    public void Init(string pReceiver)
    {
        receiver = pReceiver;
        NativeDevice.Later(this, () => isInit = true);
    }

    public void Login(OnCallbackLogin pCallback)
    {
        tryLogin = true;
        NativeDevice.Later(this, () =>
        {
            if (pCallback != null)
                pCallback(false);
        });
    }

    public void LogOut()
    {
        isLoggedIn = false;
    }
}
