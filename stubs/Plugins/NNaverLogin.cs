// Stand-in for the native Naver sign-in plugin: the SDK starts (IsInit from the next frame), but this device has no
// Naver app or account, so a sign-in always reports that it was not completed and no id, token or e-mail exists.
using UnityEngine;

public class NNaverLogin : MonoBehaviour
{
    public delegate void OnCallbackLogin(bool isSuccess);

    private string receiver;
    private bool isInit;
    private bool isLoggedIn;

    public bool IsInit
    {
        get { return isInit; }
    }

    public bool IsLoggedIn
    {
        get { return isLoggedIn; }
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
        NativeDevice.Later(this, () =>
        {
            if (pCallback != null)
                pCallback(false);
        });
    }

    public void Logout()
    {
        isLoggedIn = false;
    }

    public string GetEmail()
    {
        return string.Empty;
    }
}
