// Stand-in for the native iOS Game Center sign-in plugin (see NativeSignIn): there is no Game Center here, so the
// auth data stays empty.
public class NIOSGameCenter : NativeSignIn
{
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

    private bool tryLogin;
    private readonly IOSGameCenterAuth auth = new IOSGameCenterAuth();

    /// <summary>True once a sign-in was tried.</summary>
    public bool bTryLogin
    {
        get { return tryLogin; }
    }

    public IOSGameCenterAuth gameCenterAuth
    {
        get { return auth; }
    }

    public override void Login(OnCallbackLogin pCallback)
    {
        tryLogin = true;
        base.Login(pCallback);
    }

    public void LogOut()
    {
        isLoggedIn = false;
    }
}
