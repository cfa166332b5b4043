/*
 * Forwards game calls to native plugin components: push messaging and tokens, the soft keyboard,
 * in-app purchases, account SDK login, leaderboards, permissions, review popups and profile
 * photos. Most plugins are initialised with this object's name. A web page is shown by filling
 * webUrlQueue and building a WebViewObject under wViewContainer. A coroutine then loads the first
 * queued URL, and OnExitWebView either loads the next URL or tears the view down and fires the
 * stored close callback. SDK login, logout and token coroutines poll a status integer each frame
 * until a plugin result arrives, then report through an Action. Profile image callbacks re-encode
 * the file at _ProfileManager.imgPath and send it through NetManager.ChangePhoto.
 */
using GameLib;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using System;
using System.Collections.Generic;

public class NPluginController : SingletonWithMono<NPluginController>
{
    public NKeyboard NKeyboard;
    public NDeviceChecker NDeviceChecker;
    public GCM NGCM;
    private WebViewObject WView;
    public GameObject wViewContainer;
    public GameObject uiEvent;
    public GameObject uiNotice;
    public GameObject uiMovie;
    public GameObject uiObsanor;
    public RectTransform wViewPrevent;
    public Button btnNoticeExit;
    public Button btnNoticeBack;
    public Button btnMovieExit;
    public Button btnEventExit;
    public Button btnObsanorExit;
    public Toggle toggleShow;

    /// <summary>
    /// Set by ShowWebMovie and both ShowObsanorWeb overloads, but not by ShowWebAgreement.
    /// OnExitWebView invokes it when the queue is empty and then clears it.
    /// </summary>
    Action onWebCloseCallback;
    /// <summary>
    /// URLs still to show in the current web session. ShowNativeActivity dequeues the first, and
    /// each OnExitWebView dequeues the next. The queue overload of ShowObsanorWeb stores the
    /// caller's own queue, so that instance is drained.
    /// </summary>
    Queue<string> webUrlQueue;

    public void InitGCM ()
    {
        NGCM.Init(name);
    }

	public void RegisterToken ()
    {
        NGCM.RequestToken();
    }

	/// <summary>
	/// Returns an empty string instead of calling through when NGCM is unassigned; RequestHash
	/// below does the same.
	/// </summary>
	public string RequestSignature ()
    {
        if (null != NGCM)
            return NGCM.RequestSignature();

        return string.Empty;
    }

	public string RequestHash ()
    {
        if (null != NGCM)
            return NGCM.RequestHash();

        return string.Empty;
    }

	/// <summary>
	/// False when NGCM is unassigned, otherwise the plugin's own answer.
	/// </summary>
	public bool CheckGenuine ()
    {
        return null != NGCM && true == NGCM.CheckGenuine();
    }

	public void RegisterAlram (string pTitle, string pDesc, int pDelay)
    {
        NGCM.OnRequestAlram(pTitle, pDesc, pDelay);
    }

	public void RemoveAlram ()
    {
        NGCM.RemoveAlram();
    }

	public string Token
    {
        get
        {
            return NGCM.Token;
		}
	}

    public bool IsTokenComplete
    {
        get
        {
            return NGCM.IsCompleteToken;
        }
    }

    public void InitKeyboard()
    {
        NKeyboard.Init(name);
    }

    public void ShowKeyboard(bool pAutoHide
                                    , NKeyboard.KeyBoardIputType[] pInputTypes
                                    , int pMaxLen
                                    , string pHint
                                    , string pText
                                    , NKeyboard.OnCallbackTextResult pCallbackComplete
                                    , NKeyboard.OnCallbackTextResult pCallbackChanged
                                    , NInputFieldCtrl.OnCallbackHide pCallbackHide
                                    , NInputFieldCtrl.OnCallbackChangedLayer pCallbackLayer)
    {
        // The keyboard is shown first and the four listeners are attached afterwards, each
        // replacing whatever the plugin's setter held before.
        NKeyboard.Show(pAutoHide, pInputTypes, pMaxLen, pHint, pText);
        NKeyboard.SetResultListenner(pCallbackComplete);
        NKeyboard.SetChangedListenner(pCallbackChanged);
        NKeyboard.SetHideListenner(pCallbackHide);
        NKeyboard.SetChangedKeyboardLayerListenner(pCallbackLayer);
    }

    public void HideKeyboard()
    {
        if (null != NKeyboard)
            NKeyboard.Hide();
    }

    public bool IsInitKeyboard
    {
        get
        {
            return NKeyboard.IsReady;
        }
    }

    /// <summary>
    /// Opens the movie panel for one URL with pBackSame true, so the blocker rect is pinned to the
    /// top edge instead of covering the whole screen.
    /// </summary>
    public void ShowWebMovie(string pUrl, Vector4 pMargin, Action pCallback)
    {
        onWebCloseCallback = pCallback;

        uiMovie.SetActive(true);
        webUrlQueue = new Queue<string>(new string[] { pUrl });

        ShowWeb(pMargin.x, pMargin.y, pMargin.z, pMargin.w, true);

        // Clearing listeners before adding keeps a single handler across repeated opens. Stacked
        // handlers would call OnExitWebView several times per click and dequeue several URLs at
        // once.
        btnMovieExit.onClick.RemoveAllListeners();
        btnMovieExit.onClick.AddListener(OnClickMovieExit);
    }

    public void ShowObsanorWeb(string pUrl, Vector4 pMargin, Action pCallback)
    {
        onWebCloseCallback = pCallback;

        uiObsanor.SetActive(true);
        webUrlQueue = new Queue<string>(new string[] { pUrl });

        ShowWeb(pMargin.x, pMargin.y, pMargin.z, pMargin.w, false);

        btnObsanorExit.onClick.RemoveAllListeners();
        btnObsanorExit.onClick.AddListener(OnClickObsanorExit);
    }

    /// <summary>
    /// Shows the queued URLs one after another in the same view. The exit button, or a page message
    /// matching the close script, advances to the next URL, and the close callback runs only after
    /// the last one.
    /// </summary>
    public void ShowObsanorWeb(Queue<string> pUrls, Vector4 pMargin, Action pCallback)
    {
        onWebCloseCallback = pCallback;

        uiObsanor.SetActive(true);
        webUrlQueue = pUrls;

        ShowWeb(pMargin.x, pMargin.y, pMargin.z, pMargin.w, false);

        btnObsanorExit.onClick.RemoveAllListeners();
        btnObsanorExit.onClick.AddListener(OnClickObsanorQueueExit);
    }

    /// <summary>
    /// The margin is 80 units on every side only when GameUtil.IsIPhoneX is true, otherwise zero.
    /// BuildConfiguration.AGREE_CERT is passed as the close script, so the view closes itself when
    /// the page sends a message equal to it.
    /// </summary>
    public void ShowWebAgreement()
    {
        _isOpenAgreement = true;

        Vector4 margin = false == GameUtil.IsIPhoneX ? Vector4.zero : new Vector4(80.0f, 80.0f, 80.0f, 80.0f);
        string url = BuildConfiguration.HOST_AGREEMENT(AccountConfiguration.Instance.AccountType);
        webUrlQueue = new Queue<string>(new string[] { url });

        ShowWeb(BuildConfiguration.AGREE_CERT, margin.x, margin.y, margin.z, margin.w, false);
    }

    /// <summary>
    /// Same as the overload below, but it also gives ShowNativeActivity a message that closes the
    /// view.
    /// </summary>
    private void ShowWeb(string pJS, float pLeft = 0.0f, float pTop = 80.0f, float pRight = 0.0f, float pBottom = 0.0f, bool pBackSame = false)
    {
        Vector4 size = BuildWebView(pLeft, pTop, pRight, pBottom, pBackSame);
        StartCoroutine(ShowNativeActivity(size.x, size.y, size.z, size.w, pJS));
    }

    private void ShowWeb(float pLeft = 0.0f, float pTop = 80.0f, float pRight = 0.0f, float pBottom = 0.0f, bool pBackSame = false)
    {
        Vector4 size = BuildWebView(pLeft, pTop, pRight, pBottom, pBackSame);
        StartCoroutine(ShowNativeActivity(size.x, size.y, size.z, size.w));
    }

    /// <summary>
    /// Scales the margins from reference units to pixels by the canvas scaleFactor and sizes the
    /// wViewPrevent blocker. With scaleFactor 1.5 and pTop 80, the returned top margin is 120. When
    /// pBackSame is false, the blocker is centred and 200 units larger than the reference
    /// resolution on both axes. When it is true, the blocker is pinned at its top edge with height
    /// reference height minus pBottom. pBottom is still unscaled at that point: with 1280x720 and
    /// pBottom 100, the size is 1480x620.
    /// </summary>
    private Vector4 BuildWebView(float pLeft = 0.0f, float pTop = 80.0f, float pRight = 0.0f, float pBottom = 0.0f, bool pBackSame = false)
    {
        _isOpenWeb = true;

        wViewContainer.SetActive(true);

        float factor = wViewContainer.GetComponent<Canvas>().scaleFactor;
        Vector2 viewSize = wViewContainer.GetComponent<CanvasScaler>().referenceResolution;

        wViewPrevent.pivot = false == pBackSame ? new Vector2(0.5f, 0.5f) : new Vector2(0.5f, 1.0f);
        wViewPrevent.anchoredPosition = false == pBackSame ? new Vector2(0.0f, 0.0f) : new Vector2(0.0f, viewSize.y * 0.5f);
        wViewPrevent.sizeDelta = false == pBackSame ? new Vector2(viewSize.x + 200, viewSize.y + 200) : new Vector2(viewSize.x + 200, viewSize.y - pBottom);

        pTop *= factor;

        // Created lazily. OnExitWebView destroys it and sets WView to null, so every session gets
        // a fresh WebViewObject parented to the container.
        if (WView == null)
        {
            WView = new GameObject("WebView").AddComponent<WebViewObject>();
            RectTransform wRect = WView.gameObject.AddComponent<RectTransform>();
            WView.gameObject.name = "WebView";
            WView.transform.SetParent(wViewContainer.transform);
            wRect.transform.localScale = Vector3.one;
            wRect.transform.localPosition = Vector3.zero;
            wRect.SetAsLastSibling();
        }

        pLeft *= factor;
        pRight *= factor;
        pBottom *= factor;

        return new Vector4(pLeft, pTop, pRight, pBottom);
    }

    /// <summary>
    /// The first callback compares each page message with pJS and closes the view on a match; the
    /// other two callbacks ignore their messages. Margins, URL and visibility are applied one frame
    /// after Init. webUrlQueue must hold at least one URL here, since Queue.Dequeue throws on an
    /// empty queue.
    /// </summary>
    private IEnumerator ShowNativeActivity(float pLeft, float pTop, float pRight, float pBottom, string pJS = "")
    {
        WView.Init((msg) =>
        {
            if (pJS == msg)
                OnExitWebView();
        },
        false,
        string.Empty, 
        (msg) => { }, 
        (msg) => { }, 
        true);

        yield return WaitSecond.EndOfFrame;

        WView.SetMargins((int)pLeft, (int)pTop, (int)pRight, (int)pBottom);
        WView.LoadURL(webUrlQueue.Dequeue());
        WView.SetVisibility(true);

        yield return WaitSecond.EndOfFrame;
    }

    /// <summary>
    /// Unity passes true when the app pauses and false on resume. The native view is hidden while
    /// paused and shown again afterwards, but only if a view currently exists.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (WView == null)
            return;

        if (true == pauseStatus)
            WView.SetVisibility(false);
        else
            WView.SetVisibility(true);
    }

    /// <summary>
    /// Public so both the exit buttons and the web view's message callback can reach it. It reads
    /// webUrlQueue, which only the Show methods assign, so it expects a web session to have been
    /// opened first.
    /// </summary>
    public void OnExitWebView()
    {
        // While URLs remain, the next one is loaded into the same view and the method returns
        // early, leaving panels, flags and the callback untouched.
        if (true == webUrlQueue.Count > 0)
        {
            if (null != WView)
            {
                WView.LoadURL(webUrlQueue.Dequeue());
                return;
            }
        }

        // The callback runs before the view is destroyed and the flags are cleared, so
        // IsOpenedWebView still reads true inside it.
        if (null != onWebCloseCallback)
            onWebCloseCallback();

        if (null != WView)
        {
            WView.SetVisibility(false);

            // DestroyImmediate removes the view at once rather than at the end of the frame. WView
            // is nulled below so the next BuildWebView builds a new one.
            DestroyImmediate(WView.gameObject);
        }

        // All four panels are switched off regardless of which one was opened.
        uiEvent.SetActive(false);
        uiNotice.SetActive(false);
        uiMovie.SetActive(false);
        uiObsanor.SetActive(false);

        wViewContainer.SetActive(false);

        WView = null;
        onWebCloseCallback = null;
        _isOpenWeb = false;

        _isOpenAgreement = false;
    }

    /// <summary>
    /// Set only by ShowWebAgreement and cleared when the web view finally closes.
    /// </summary>
    bool _isOpenAgreement;
    public bool IsOpenAgreement
    {
        get
        {
            return _isOpenAgreement;
        }
    }

    /// <summary>
    /// Set by BuildWebView for every web session and cleared by OnExitWebView.
    /// </summary>
    bool _isOpenWeb;
    public bool IsOpenedWebView
    {
        get
        {
            return _isOpenWeb;
        }
    }

    public NIAP NIAP;
    public NIOSIAP NIIAP;

    public void Init_NIAP()
    {
        NIAP.Init(name);
    }

    public void OnSetUp_NIAP(NIAP.OnResultReConsumeAmount pCallback)
    {
        NIAP.SetUp(pCallback);
    }

    public void DO_RECONSUME()
    {
        NIAP.ReConSume();
    }

    public void OnPurchase_AOS(string pProductID, string pPayLoad, NIAP.OnResultPurhcaseCallback pCallback)
    {
        // The result listener is registered after Purchase is called.
        NIAP.Purchase(pProductID, pPayLoad);
        NIAP.SetLisntener(pCallback);
    }

    public void SetConsumableItemListener(NIAP.OnResultPurhcaseCallback pCallback)
    {
        NIAP.SetReConsumeListener(pCallback);
    }

    public void OnPurchase_IOS(string pProductID, string pPayLoad, NIOSIAP.OnResultPurchaseCallback pCallback)
    {
    }

    public NInviteFriend _InviteFriend;
	public void InviteFriends()
    {
        _InviteFriend.Open();
    }

	public NNativeUtil _nativeUtil;
	public void OpenReviewPopup()
    {
        // Once the stored flag is true, the popup is never opened again.
        if (true == AccountConfiguration.Instance.IsReview)
            return;

        _nativeUtil.OpenReviewPopup(name);
    }

	public void OnCallbackReview(string pReview)
    {
        // Only the exact, case-sensitive reply "y" sets IsReview to true; any other string sets it
        // to false.
        AccountConfiguration.Instance.IsReview = pReview.Equals("y");
    }

	public NProfileManager _ProfileManager;

    /// <summary>
    /// Collects garbage before handing control to the camera. The callback method name defaults to
    /// the name of OnReciveProfileImagePath in this class.
    /// </summary>
    public void OpenCamera(NProfileManager.OnCompleteChange pCallback, string pCallbackMethodName = "OnReciveProfileImagePath")
    {
        System.GC.Collect();
        _ProfileManager.OpenCamera(this, pCallback, pCallbackMethodName);
    }

    public void OpenAlbum(NProfileManager.OnCompleteChange pCallback, string pCallbackMethodName = "OnReciveProfileImagePath")
    {
        System.GC.Collect();
        _ProfileManager.OpenAlbum(this, pCallback, pCallbackMethodName);
    }

    public NGameCenter _GameCenter;

    public NIOSGameCenter _IOSGameCenter;

    public NNaverLogin _NaverLogin;
    
    /// <summary>
    /// For Naver, GameCenter and Google accounts, Init is called only if the SDK is not yet
    /// initialised. The coroutine then yields each frame until IsInit turns true. Any other account
    /// type finishes at once.
    /// </summary>
    public IEnumerator SDK_Init(BuildConfiguration.AccountType pAccountType)
    {
        if (BuildConfiguration.AccountType.Naver == pAccountType)
        {
            if (false == _NaverLogin.IsInit)
                _NaverLogin.Init(name);

            while (false == _NaverLogin.IsInit)
                yield return WaitSecond.EndOfFrame;
        }
        else if (BuildConfiguration.AccountType.GameCenter == pAccountType)
        {
            if (false == _IOSGameCenter.IsInit)
                _IOSGameCenter.Init(name);

            while (false == _IOSGameCenter.IsInit)
                yield return WaitSecond.EndOfFrame;
        }
        else if (BuildConfiguration.AccountType.Google == pAccountType)
        {
            if (false == _GameCenter.IsInit)
                _GameCenter.Init(name);

            while (false == _GameCenter.IsInit)
                yield return WaitSecond.EndOfFrame;
        }
    }

    /// <summary>
    /// Any account type other than the three SDKs counts as logged in.
    /// </summary>
    public bool SDK_IsLoggedIn(BuildConfiguration.AccountType pAccountType)
    {
        if (BuildConfiguration.AccountType.Naver == pAccountType)
            return _NaverLogin.IsLoggedIn;

        if (BuildConfiguration.AccountType.Google == pAccountType)
            return _GameCenter.IsLoggedIn;

        if (BuildConfiguration.AccountType.GameCenter == pAccountType)
            return _IOSGameCenter.IsLoggedIn;

        return true;
    }

    public bool IOS_GAMECENTER_TRY_LOGIN
    {
        get
        {
            return _IOSGameCenter.bTryLogin;
        }
    }

    public enum SDKLOGIN_STATUS
    {
        FAIL = 0,
        SUCCESS,
    }

    /// <summary>
    /// status starts at -1, meaning pending. The plugin callback sets 0 or 1, which casts to FAIL
    /// or SUCCESS.
    /// </summary>
    public IEnumerator SDK_DoLogin(BuildConfiguration.AccountType pAccountType, Action<SDKLOGIN_STATUS> pCallback)
    {
        int status = -1;

        if (BuildConfiguration.AccountType.Naver == pAccountType)
        {
            _NaverLogin.Login((isLogined) => { status = true == isLogined ? 1 : 0; });
        }
        else if (BuildConfiguration.AccountType.Google == pAccountType)
        {
            _GameCenter.Login((isLogined) => { status = true == isLogined ? 1 : 0; });
        }
        else if (BuildConfiguration.AccountType.GameCenter == pAccountType)
        {
            // If an iOS Game Center login was already tried, FAIL is reported at once without
            // calling Login again.
            if (true == IOS_GAMECENTER_TRY_LOGIN)
                status = 0;
            else
                _IOSGameCenter.Login((isLogined) => { status = true == isLogined ? 1 : 0; });
        }

        while (status < 0)
            yield return WaitSecond.EndOfFrame;

        pCallback((SDKLOGIN_STATUS)status);
    }

    public enum SDKLOGOUT_STATUS
    {
        FAIL = 0,
        SUCCESS,
    }

    /// <summary>
    /// An account that is not logged in reports SUCCESS immediately. Otherwise the plugin logout is
    /// called and the loop polls SDK_IsLoggedIn each frame, setting status to 1 once it reads
    /// false.
    /// </summary>
    public IEnumerator SDK_DoLogout(BuildConfiguration.AccountType pAccountType, Action<SDKLOGOUT_STATUS> pCallback = null)
    {
        if (false == SDK_IsLoggedIn(pAccountType))
        {
            if (null != pCallback)
                pCallback(SDKLOGOUT_STATUS.SUCCESS);
            yield break;
        }

        int status = -1;

        if (BuildConfiguration.AccountType.Naver == pAccountType)
            _NaverLogin.Logout();
        else if (BuildConfiguration.AccountType.Google == pAccountType)
            _GameCenter.LogOut();
        else if (BuildConfiguration.AccountType.GameCenter == pAccountType)
            _IOSGameCenter.LogOut();

        while (status < 0)
        {
            yield return WaitSecond.EndOfFrame;

            if (false == SDK_IsLoggedIn(pAccountType))
                status = 1;
        }

        if (null != pCallback)
            pCallback((SDKLOGOUT_STATUS)status);
    }

    public enum SDKTOKEN_STATUS
    {
        FAIL = 0,
        SUCCESS,
    }

    /// <summary>
    /// Only Google accounts request a token; every other type reports SUCCESS without calling a
    /// plugin.
    /// </summary>
    public IEnumerator SDK_LOADAUTH(BuildConfiguration.AccountType pAccountType, Action<SDKTOKEN_STATUS> pCallback)
    {
        int status = -1;

        if (BuildConfiguration.AccountType.Google == pAccountType)
            _GameCenter.GetToken((isTokend) => { status = true == isTokend ? 1 : 0; });
        else
            status = 1;

        while (status < 0)
            yield return WaitSecond.EndOfFrame;

        pCallback((SDKTOKEN_STATUS)status);
    }

    /// <summary>
    /// Returns an empty string for account types other than the three SDKs; SDK_TOKEN below does
    /// the same.
    /// </summary>
    public string SDK_AccountID(BuildConfiguration.AccountType pAccountType)
    {
        string id = string.Empty;

        if (BuildConfiguration.AccountType.Naver == pAccountType)
            id = _NaverLogin.ID;
        else if (BuildConfiguration.AccountType.Google == pAccountType)
            id = _GameCenter.ID;
        else if (BuildConfiguration.AccountType.GameCenter == pAccountType)
            id = _IOSGameCenter.ID;

        return id;
    }

    public string SDK_TOKEN(BuildConfiguration.AccountType pAccountType)
    {
        string token = string.Empty;

        if (BuildConfiguration.AccountType.Naver == pAccountType)
            token = _NaverLogin.TOKEN;
        else if (BuildConfiguration.AccountType.Google == pAccountType)
            token = _GameCenter.TOKEN;
        else if (BuildConfiguration.AccountType.GameCenter == pAccountType)
            token = _IOSGameCenter.TOKEN;

        return token;
    }

    public void GameCenterLeaderBoardUI(NGameCenter.OnCallbackCloseGameCenterUI handler)
    {
        _GameCenter.ShowLeaderBoardUI(handler);
    }

    public void GameCenterShowSelctLeaderBoardUI(NGameCenter.OnCallbackCloseGameCenterUI handler)
    {
        _GameCenter.ShowSelctLeaderBoardUI(handler);
    }

    public void GameCenterSubmitScore(int score)
    {
        _GameCenter.SubmitScore(score);
    }

    public void GameCenterAchievementUI(NGameCenter.OnCallbackCloseGameCenterUI handler)
    {
        _GameCenter.ShowAchievementUI(handler);
    }

    public void GameCenterAchievementUnLock(int level)
    {
        _GameCenter.AchievementUnLock(level);
    }

    public void GameCenterOnActivityResult(int requestCode, int resultCode)
    {
        _GameCenter.OnActivityResult(requestCode, resultCode);
    }

    public NPermission permission;

    public void DoCheckPermission(Action<bool> pCallback)
    {
        permission.DoCheckPermission(name, pCallback);
    }

    #region Call Back
    /// <summary>
    /// Expects "requestCode|resultCode". For example, "12|0" forwards requestCode 12 and resultCode
    /// 0. Convert.ToInt32 throws on non-numeric parts, and a string without '|' makes result[1]
    /// throw.
    /// </summary>
    public void OnReciveActivityResult(string results)
    {
        string[] result = results.Split('|');
        int requestCode = System.Convert.ToInt32(result[0]);
        int resultCode = System.Convert.ToInt32(result[1]);

        GameCenterOnActivityResult(requestCode, resultCode);
    }

    /// <summary>
    /// The path is ignored; the profile callback is told true whenever one is set.
    /// </summary>
    public void OnSignBoardSendImage(string pPath)
    {
        if(null != _ProfileManager.callback)
            _ProfileManager.callback(true);
    }

    /// <summary>
    /// pPath is ignored; the image is read from _ProfileManager.imgPath through GetProfilePhoto. An
    /// empty result reports false and hides the loader. Otherwise the image pool is cleared and the
    /// Base64 JPEG is sent, and OnResultChangePhoto finishes the flow.
    /// </summary>
    public void OnReciveProfileImagePath(string pPath) 
    { 
        string profilePhoto = GetProfilePhoto();

        if (string.IsNullOrEmpty(profilePhoto))
        {
            if (null != _ProfileManager.callback)
                _ProfileManager.callback(false);

            UISceneController.Instance.TCPLoader(false);
            return;
        }

        SimpleSingletonWithMono<NetImagePool>.Instance.Clear(true);

        GameLib.NetManager.ChangePhoto(true, profilePhoto, OnResultChangePhoto);
    }

    /// <summary>
    /// The initial 192x192 size does not bind the result, because LoadImage resizes the texture to
    /// the decoded image. The image is then resized to 192 with the Average filter, JPEG-encoded
    /// and Base64-encoded.
    /// </summary>
    public string GetProfilePhoto()
    {     
        string profilePath = _ProfileManager.imgPath;

        try
        {
            Texture2D texture = new Texture2D(192, 192);
            texture.LoadImage(System.IO.File.ReadAllBytes(profilePath));
            Texture2D resizedTexture = GameUtil.ResizeTexture(texture, GameUtil.ImageFilterMode.Average, 192);
            byte[] imageBytes = resizedTexture.EncodeToJPG();
            return System.Convert.ToBase64String(imageBytes);
        }
        catch (Exception e)
        {
            // Any read or decode failure yields an empty string.
            return string.Empty;
        }
    }

    /// <summary>
    /// pProfile true returns the same 192 resize as GetProfilePhoto. Otherwise the image is scaled
    /// to fit inside 716x400 while keeping its aspect ratio: 1432x600 gives ratios 2 and 1.5,
    /// factor 2, result 716x300. Small images grow, so 358x200 becomes 716x400. Returns null on any
    /// failure.
    /// </summary>
    public Texture2D GetProfileTexture(bool pProfile = true) {

        string profilePath = _ProfileManager.imgPath;

        Texture2D p = null;

        try
        {           
            Texture2D texture = new Texture2D(192, 192);
            texture.LoadImage(System.IO.File.ReadAllBytes(profilePath));

            if (true == pProfile)
            {
                p = GameUtil.ResizeTexture(texture, GameUtil.ImageFilterMode.Average, 192);
                return p;
            }

            float widthRatio = (float)texture.width / 716;
            float heightRatio = (float)texture.height / 400;

            float factor = widthRatio > heightRatio ? widthRatio : heightRatio;

            TextureScale.Bilinear(texture, (int)(texture.width / factor), (int)(texture.height / factor));
            texture.Apply();

            p = texture;
        }
        catch (Exception e)
        {
            p = null;
        }

        return p;
    }

	#endregion

    #region Local Func
    /// <summary>
    /// All three exit handlers close or advance the web view the same way, through OnExitWebView.
    /// </summary>
    private void OnClickMovieExit()
    {
        OnExitWebView();
    }

    private void OnClickObsanorExit()
    {
        OnExitWebView();
    }

    private void OnClickObsanorQueueExit()
    {
        OnExitWebView();
    }

    /// <summary>
    /// On success, a profile refresh event is dispatched. On failure, an error alert is shown, and
    /// for ERROR_PROFILE_IMAGE_BLOCK_00 the block time is stored and the refresh is dispatched too.
    /// The callback argument is true only for that block error code, so a success passes false. The
    /// loader is hidden in every case.
    /// </summary>
    private void OnResultChangePhoto(GameLib.NetManager.ErrorCode pError, string[] pMessages, string pResult)
    {
        if (GameLib.NetManager.ErrorCode.SUCCESS == pError)
        {
            CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
        }
        else
        {
            UISceneController.Instance.ErrorAlertBox(pError, PreventLoader.Type.None, null);

            if (GameLib.NetManager.ErrorCode.ERROR_PROFILE_IMAGE_BLOCK_00 == pError)
            {
                System.DateTime block = default(System.DateTime);
                // ProfileBlockTime changes only when a first message exists and parses as a
                // DateTime; otherwise the stored value is kept.
                if (pMessages != null && pMessages.Length >= 1 && true == System.DateTime.TryParse(pMessages[0], out block))
                    GameLib.NetManager.ProfileBlockTime = block;

                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
            }
        }

        if (null != _ProfileManager.callback)
            _ProfileManager.callback(pError == GameLib.NetManager.ErrorCode.ERROR_PROFILE_IMAGE_BLOCK_00);

        UISceneController.Instance.TCPLoader(false);
    }
    #endregion
}
