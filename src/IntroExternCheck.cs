/*
 * An intro UI state that decides how the player signs in before server selection. OnEnter hides
 * the sign-in buttons and requests file caching. OnUpdate waits for that caching callback and for
 * AccountConfiguration to initialise, then routes the player. With no stored account ID, or a
 * guest with no auth value, it shows the agreement (once) and the sign-in buttons. A guest with
 * auth goes straight to server select, and any other account type runs the SDK login check. It
 * then keeps polling Escape, gated by _isUseAbleBack, which is cleared while an SDK check or a
 * guest confirmation is under way.
 */
using GameLib;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class IntroExternCheck : UIBaseState
{
    /// <summary>
    /// When true, SetActivatePlatformSignBtn hides the guest button whatever argument it is given.
    /// </summary>
    public static bool _IsLive = false;

    public GameObject logConatiner;

    public Button btnGuest;

    public Button btnGoogle;

    public Button btnIOS;

    public Button btnNaver;
    /// <summary>
    /// Static, so it outlives this state object; once set, later registrations skip the agreement
    /// web view.
    /// </summary>
    public static bool _isShowedAgreement;

    [SerializeField]
    private bool _isUseAbleBack = false;

    /// <summary>
    /// Set only by the caching callback; OnUpdate will not route until it is true.
    /// </summary>
    private bool _isEnd = false;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnEnter()
    {
        SetActivatePlatformSignBtn(false);
        logConatiner.SetActive(false);
        this.gameObject.SetActive(true);

        this._isEnd = false;
        // _isEnd is reset just before the request, so re-entering the state waits for a fresh
        // callback instead of reusing the last one.
        SingletonWithMono<BundleManager>.Instance.RequestCachingFile(() =>
        {
            this._isEnd = true;
        });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override IEnumerator OnUpdate()
    {
        while (true)
        {
            // AccountConfiguration.Instance is read only after this loop, so the IsInit check
            // keeps the account fields from being read before initialisation.
            if (AccountConfiguration.IsInit() && this._isEnd)
            {
                break;
            }

            yield return WaitSecond.EndOfFrame;
        }

        if (string.IsNullOrEmpty(AccountConfiguration.Instance.AccountID))
        {
            StartCoroutine(this.OnRegisterNewUser());
        }
        else
        {
            GameLib.BuildConfiguration.AccountType type = AccountConfiguration.Instance.AccountType;
            if (type == GameLib.BuildConfiguration.AccountType.Guest)
            {
                if (!string.IsNullOrEmpty(AccountConfiguration.Instance.AccountAuth))
                {
                    UISceneController.Instance.ChangePage(UISceneController.Page.SERVER_SELECT);
                }
                else
                {
                    StartCoroutine(this.OnRegisterNewUser());
                }
            }
            else
            {
                StartCoroutine(CheckSDKPlatForm(type));
            }
        }

        // This loop has no exit, so the back-key handling lasts until the state's coroutine is
        // stopped from outside.
        while (true)
        {
            yield return null;

            if (Input.GetKeyUp(KeyCode.Escape) && this._isUseAbleBack)
            {
                if (UISceneController.Instance.IsShowAlert())
                {
                    // An alert is hidden only when its popup state is not IDLE.
                    if (UISceneController.Instance.compAlert.STATEPOP != AlertBox.State.IDLE)
                    {
                        UISceneController.Instance.HideAlert();
                    }
                }
                else
                {
                    // The exit popup runs to completion first, and Escape inside it is handled by
                    // the popup's own loop rather than this one.
                    yield return StartCoroutine(this.OnShowExitPop());
                    yield return WaitSecond.EndOfFrame;
                }

                yield return WaitSecond.EndOfFrame;
            }
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private IEnumerator OnShowExitPop()
    {
        // A local flag captured by OnExitGame; any choice, confirm or cancel, clears it and ends
        // the wait loop below.
        bool _isWait = true;

        yield return WaitSecond.EndOfFrame;

        AlertBox.AlertParam param = new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 500), 
            NetTable.GetSystemTxt("app_exit_confirm"), 32, "message_btn_confirm", "message_btn_cancel");

        void OnExitGame(AlertBox.UserSelect pResult)
        {
            if (pResult == AlertBox.UserSelect.CONFIRM)
            {
                    Application.Quit();
            }

            _isWait = false;
        }

        UISceneController.Instance.AlertBox(param, OnExitGame);

        // Escape while the popup is not IDLE hides it and leaves without the selection callback
        // running.
        while (_isWait)
        {
            if (Input.GetKeyUp(KeyCode.Escape) && UISceneController.Instance.compAlert.STATEPOP != AlertBox.State.IDLE)
            {
                UISceneController.Instance.HideAlert();
                break;
            }

            yield return null;
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private IEnumerator CheckSDKPlatForm(GameLib.BuildConfiguration.AccountType pAccountType)
    {
        // The back key stays blocked until ShowSignPlatform re-enables it.
        this._isUseAbleBack = false;

        yield return StartCoroutine(SingletonWithMono<NPluginController>.Instance.SDK_Init(pAccountType));

        // -1 means no result yet; each SDK callback casts its status enum into this int and the
        // loops below poll until it is 0 or more, with 0 handled as the failure path.
        int signStatus = -1;
        
        var isNaver = pAccountType == GameLib.BuildConfiguration.AccountType.Naver;
        
        var isGoogle = pAccountType == GameLib.BuildConfiguration.AccountType.Google;

        var isGamecenter = pAccountType == GameLib.BuildConfiguration.AccountType.GameCenter;

        // Only an already logged-in account that is not Naver, GameCenter or Google skips the
        // login, with status 1. For example, a logged-in Naver account still goes through
        // SDK_DoLogin.
        if (SingletonWithMono<NPluginController>.Instance.SDK_IsLoggedIn(pAccountType) && !isNaver)
        {
            if (!isGamecenter && !isGoogle)
            {
                signStatus = 1;
            }
        }

        if (signStatus < 0)
        {
            StartCoroutine(ShowComputeLoader());

            // The result may arrive through the callback after this coroutine returns, so the loop
            // below keeps polling until a value has been written.
            yield return StartCoroutine(SingletonWithMono<NPluginController>.Instance.SDK_DoLogin(pAccountType, (NPluginController.SDKLOGIN_STATUS pResultLogin) =>
            {
                signStatus = (int)pResultLogin;
            }));

            while (true)
            {
                if (signStatus >= 0)
                {
                    break;
                }
                yield return WaitSecond.EndOfFrame;
            }

            // A login result of 0 hides the loader and returns the player to the sign-in buttons
            // without loading a token.
            if (signStatus == 0)
            {
                UISceneController.Instance.CompueteLoader(false);

                this.ShowSignPlatform();
                yield break;
            }

            // The status is reset so the next loop waits for the token result and does not exit on
            // the login value still held.
            signStatus = -1;
            yield return StartCoroutine(SingletonWithMono<NPluginController>.Instance.SDK_LOADAUTH(pAccountType, (NPluginController.SDKTOKEN_STATUS pResultAuth) =>
            {
                signStatus = (int)pResultAuth;
            }));

            while (true)
            {
                if (signStatus >= 0)
                {
                    break;
                }
                yield return WaitSecond.EndOfFrame;
            }

            UISceneController.Instance.CompueteLoader(false);
        }

        // Status 0 here means the token step returned 0; the account is logged out and the buttons
        // shown again. Any other status copies the SDK ID, token and type into the configuration,
        // calls Update once all three are set, and then opens server select.
        if (signStatus == 0)
        {
            int outSingStatus = -1;
            yield return StartCoroutine(SingletonWithMono<NPluginController>.Instance.SDK_DoLogout(pAccountType, (NPluginController.SDKLOGOUT_STATUS pResultOut) =>
            {
                outSingStatus = (int)pResultOut;
            }));

            while (true)
            {
                if (outSingStatus >= 0)
                {
                    break;
                }
                yield return WaitSecond.EndOfFrame;
            }

            this.ShowSignPlatform();
        }
        else
        {
            AccountConfiguration.Instance.AccountID = SingletonWithMono<NPluginController>.Instance.SDK_AccountID(pAccountType);
            AccountConfiguration.Instance.AccountAuth = SingletonWithMono<NPluginController>.Instance.SDK_TOKEN(pAccountType);
            AccountConfiguration.Instance.AccountType = pAccountType;
            AccountConfiguration.Instance.Update();

            UISceneController.Instance.ChangePage(UISceneController.Page.SERVER_SELECT);
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private IEnumerator ShowComputeLoader()
    {
        // The loader is only switched on here; CheckSDKPlatForm turns it off after the login or
        // token step.
        UISceneController.Instance.CompueteLoader(true);

        yield return WaitSecond.EndOfFrame;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private IEnumerator OnRegisterNewUser()
    {
        // Because the flag is static, the agreement appears at most once per run, and only after
        // it finishes are the buttons shown.
        if (!IntroExternCheck._isShowedAgreement)
            yield return StartCoroutine(this.ShowGameAgreement());

        this.ShowSignPlatform();

        yield break;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetActivatePlatformSignBtn(bool pActivate)
    {
        btnNaver.gameObject.SetActive(pActivate);
        // Guest visibility ignores pActivate and follows _IsLive alone, while the iOS button is
        // always hidden.
        btnGuest.gameObject.SetActive(!_IsLive);
        btnGoogle.gameObject.SetActive(pActivate);
        btnIOS.gameObject.SetActive(false);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ShowSignPlatform()
    {
        this._isUseAbleBack = true;
        this.SetActivatePlatformSignBtn(true);
        logConatiner.SetActive(true);

        // Listeners are cleared before each AddListener so repeated calls to ShowSignPlatform do
        // not stack duplicate handlers on the same button.
        btnGuest.onClick.RemoveAllListeners();
        btnGuest.onClick.AddListener(delegate ()
        {
            AlertBox.OnCallbackUserSelected OnCallbackUserSelected = delegate (AlertBox.UserSelect pResult)
            {
                if (pResult == AlertBox.UserSelect.CONFIRM)
                {
                    this._isUseAbleBack = false;

                    // Confirming a guest clears AccountID and sets the type to Guest before
                    // leaving for server select; cancelling leaves everything unchanged.
                    AccountConfiguration.Instance.AccountType = GameLib.BuildConfiguration.AccountType.Guest;
                    AccountConfiguration.Instance.AccountID = string.Empty;
                    UISceneController.Instance.ChangePage(UISceneController.Page.SERVER_SELECT);
                }
            };
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400), GameLib.NetTable.GetSystemTxt("ERROR_GUESTLOGIN_WARNING"), 32, "message_btn_confirm", "message_btn_cancel"), OnCallbackUserSelected);
        });

        btnNaver.onClick.RemoveAllListeners();
        btnNaver.onClick.AddListener(delegate ()
        {
            StartCoroutine(this.RegisterSDKPlatForm(GameLib.BuildConfiguration.AccountType.Naver));
        });

        btnGoogle.interactable = true;
        btnGoogle.onClick.RemoveAllListeners();
        btnGoogle.onClick.AddListener(delegate ()
        {
            StartCoroutine(this.RegisterSDKPlatForm(GameLib.BuildConfiguration.AccountType.Google));
        });
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private IEnumerator RegisterSDKPlatForm(GameLib.BuildConfiguration.AccountType pAccountType)
    {
        // The button panel is hidden during the check; ShowSignPlatform turns it back on if login
        // or token loading returns 0.
        logConatiner.SetActive(false);
        yield return StartCoroutine(this.CheckSDKPlatForm(pAccountType));
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private IEnumerator ShowGameAgreement()
    {
        // The loader is shown around the web agreement call, with a frame yielded on each side so
        // the UI can update.
        UISceneController.Instance.CompueteLoader(true, false);
        yield return WaitSecond.EndOfFrame;
        SingletonWithMono<NPluginController>.Instance.ShowWebAgreement();

        yield return WaitSecond.EndOfFrame;
        UISceneController.Instance.CompueteLoader(false, false);
        // Set only after the agreement call and the loader shutdown, so an interrupted coroutine
        // leaves it false.
        _isShowedAgreement = true;
        yield return WaitSecond.EndOfFrame;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnLeave()
    {
        // Leaving only deactivates the object; the static flags and button listeners stay as they
        // were.
        this.gameObject.SetActive(false);
    }
}
