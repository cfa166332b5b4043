// Stand-in for what the native sign-in plugins (Naver, iOS Game Center) share: the SDK starts (IsInit from the
// next frame), but this device has no such app or account, so a sign-in always reports that it was not completed
// and no id or token exists.
using UnityEngine;

public abstract class NativeSignIn : MonoBehaviour
{
    public delegate void OnCallbackLogin(bool isSuccess);

    protected string receiver;
    protected bool isInit;
    protected bool isLoggedIn;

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

    public virtual void Login(OnCallbackLogin pCallback)
    {
        NativeDevice.Later(this, () =>
        {
            if (pCallback != null)
                pCallback(false);
        });
    }
}
