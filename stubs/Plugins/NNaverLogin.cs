// Stand-in for the native Naver sign-in plugin (see NativeSignIn): no Naver app or account here, so no e-mail exists.
public class NNaverLogin : NativeSignIn
{
    public void Logout()
    {
        isLoggedIn = false;
    }

    public string GetEmail()
    {
        return string.Empty;
    }
}
