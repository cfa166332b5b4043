/*
 * Runs a popup for linking a second sign-in account (Google or Naver) to the current one, or for
 * showing which two account types are already linked. Open reads NetManager.login_plus to choose
 * between the login canvas and the info canvas. A login button asks for confirmation, then
 * SDKLoginPlatform runs SDK init, login and auth in order and sends the resulting token and id to
 * the server. On success it marks the link, refreshes the parent popup set through SetParentPopup,
 * and hides itself. isBackAble is cleared while the SDK steps run, so Close keeps the panel open
 * during that time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
public class PopMPInfo : MonoBehaviour
{
    #region ui member
    [SerializeField]
    GameObject mp_login = null;//로긴 캔버스
    [SerializeField]
    GameObject mp_info = null;//정보 캔버스
    [SerializeField]
    Button BtnGoogle = null;//구글 로긴버튼
    [SerializeField]
    Button BtnNaver = null;//네이버 로긴버튼
    [SerializeField]
    Button BtnClose = null;//닫기단추
    [SerializeField]
    Image masterLoginImage = null;//마스터 로긴타입 이미지
    [SerializeField]
    Image subLoginImage = null;//섭 로긴타입 이미지
    [SerializeField]
    Text masterLoginText = null;//마스터 이름
    [SerializeField]
    Text subLoginText = null;//섭 이름
    [SerializeField]
    Sprite[] loginTypeSprite = null;//로긴타입 그림들(google naver gamecenter)
    #endregion
    /// <summary>
    /// False only while SDKLoginPlatform is waiting on the SDK; Close reads it to decide whether a
    /// back request may hide the panel.
    /// </summary>
    bool isBackAble;//panel뒤 panel로의 접근허용상태
    PopOption parentPopup;//부모 팝업기능
    //init
    void Start()
    {
        if (true)
        {
            BtnGoogle.onClick.AddListener(() => this.ActiveMPLogin(GameLib.BuildConfiguration.AccountType.Google));//구글Panel 초기화
        }
        if (true)
        {
            BtnNaver.onClick.AddListener(() => this.ActiveMPLogin(GameLib.BuildConfiguration.AccountType.Naver));//네이버 Panel 초기화
        }
        if (true)
        {
            // The close button hides the panel directly and does not check isBackAble.
            BtnClose.onClick.AddListener(() => this.gameObject.SetActive(false));//닫기단추 처리등록
        }
    }
    //부모 팝업 설정
    public void SetParentPopup(PopOption pParentPopup)
    {
        this.parentPopup = pParentPopup;
    }
    //Panel을 키운다.
    public void Open()
    {
        if ((true))
        {
            // A null link state leaves the panel untouched and inactive; true or false picks which
            // of the two canvases is shown.
            bool? login_plus = GameLib.NetManager.login_plus;
            if (login_plus != null)
            {
                this.mp_login.SetActive(!login_plus.Value);
                this.mp_info.SetActive(login_plus.Value);
                isBackAble = true;

                if (login_plus.Value)
                    ActiveMPInfo();
                else
                {
                    // Hides the button for the account type already in use, so a player signed in
                    // with Google sees only the Naver button.
                    this.BtnGoogle.gameObject.SetActive(!(GameLib.AccountConfiguration.Instance.AccountType == GameLib.BuildConfiguration.AccountType.Google));
                    this.BtnNaver.gameObject.SetActive(!(GameLib.AccountConfiguration.Instance.AccountType == GameLib.BuildConfiguration.AccountType.Naver));
                    // In the linked branch the panel is activated later, inside the server
                    // callback in ActiveMPInfo.
                    this.gameObject.SetActive(true);
                }
            }
        }
    }

    // 로긴처리
    void ActiveMPLogin(GameLib.BuildConfiguration.AccountType pType)
    {
        // Only Google and Naver are accepted. The SDK coroutine starts only from the alert's
        // confirm callback.
        if (pType.ContainEqualss(GameLib.BuildConfiguration.AccountType.Google, GameLib.BuildConfiguration.AccountType.Naver))
            UISceneController.Instance.ShowAlertBox(AlertBox.AlertParam.alertParam_selectable_700_400.SetContentsByUIKey("login_linkag_00"),
                () => { StartCoroutine(SDKLoginPlatform(pType)); }
                , null);
    }
    IEnumerator SDKLoginPlatform(GameLib.BuildConfiguration.AccountType pType)
    {
        Coroutine coShow;
        string token;
        string id;
        // A value of -1 means no result yet. The SDK callbacks cast their result to int, and 0 is
        // treated as failure.
        int signStatus = -1;

        coShow = StartCoroutine(this.ShowComputeLoader());
        isBackAble = false;// 뒤 panel 접근 불가

        #region login
        //Login SDK 초기화
        yield return StartCoroutine(SingletonWithMono<NPluginController>.Instance.SDK_Init(pType));

        //SDK 로그인 시작
        yield return StartCoroutine(SingletonWithMono<NPluginController>.Instance.SDK_DoLogin(pType, (pResultLogin) => { signStatus = (int)pResultLogin; }));
        // Polls once per frame until the login callback sets a non-negative status.
        while (signStatus < 0)
        {
            yield return WaitSecond.EndOfFrame;
        }
        // On login failure the loader is hidden and back access is restored before the auth step
        // is reached.
        if (signStatus == 0)//실패시
        {
            UISceneController.Instance.CompueteLoader(false);
            isBackAble = true;
            yield break;
        }
        #endregion

        //인증처리
        signStatus = -1;
        // signStatus was reset to -1 just before this, so the following loop waits for the auth
        // result rather than reusing the login result.
        yield return StartCoroutine(SingletonWithMono<NPluginController>.Instance.SDK_LOADAUTH(pType, (pResultAuth) => { signStatus = (int)pResultAuth; }));
        while (signStatus < 0)
        {
            yield return WaitSecond.EndOfFrame;
        }
        // The loader is hidden and back access is restored whether auth succeeded or failed.
        StopCoroutine(coShow);
        UISceneController.Instance.CompueteLoader(false);
        isBackAble = true;
        if (signStatus == 0)//실패시
            yield break;

        // The id and token are read only after auth succeeded, and both are passed to the server.
        id = SingletonWithMono<NPluginController>.Instance.SDK_AccountID(pType);
        token = SingletonWithMono<NPluginController>.Instance.SDK_TOKEN(pType);

        GameLib.NetManager.SetSigninPlusInfo(token, id, pType,
            () =>
            {
                GameLib.NetManager.login_plus = true;
                UISceneController.Instance.ShowAlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("login_linkag_01"), null, null);
                // Runs only in the server's success callback and needs SetParentPopup to have been
                // called first.
                this.parentPopup.UpdateMPInfo();
                this.gameObject.SetActive(false);
            });
    }
    //로드 화면 보여주기
    IEnumerator ShowComputeLoader()
    {
        // Turns the loader on and finishes after one frame; hiding the loader is done elsewhere
        // through CompueteLoader(false).
        UISceneController.Instance.CompueteLoader(true);
        yield return WaitSecond.EndOfFrame;
    }
    //로긴타입정보 보여주기
    void ActiveMPInfo()
    {
        // The panel is shown only once the server returns the two linked login types as ints.
        GameLib.NetManager.ReqSigninPlusInfo((p1st, p2nd) => {
            this.gameObject.SetActive(true);
            this.SetLoginInfo(this.masterLoginImage, this.masterLoginText, p1st);
            this.SetLoginInfo(this.subLoginImage, this.subLoginText, p2nd);
        });
    }
    //로긴타입 정보 계산
    void SetLoginInfo(Image pImage, Text pText, int pLoginType)
    {
        GameLib.BuildConfiguration.AccountType pType;
        // Values other than Google, Naver or GameCenter fall to default and leave the image and
        // text unchanged.
        pType = (GameLib.BuildConfiguration.AccountType)pLoginType;
        switch (pType)
        {
            case GameLib.BuildConfiguration.AccountType.Google:
                // Sprite indices 0, 1 and 2 must follow the google, naver, gamecenter order of
                // loginTypeSprite.
                pImage.sprite = loginTypeSprite[0];
                pText.text = GameLib.NetTable.GetUITxt("in_google");
                break;
            case GameLib.BuildConfiguration.AccountType.Naver:
                pImage.sprite = loginTypeSprite[1];
                pText.text = GameLib.NetTable.GetUITxt("in_naver");
                break;
            case GameLib.BuildConfiguration.AccountType.GameCenter:
                pImage.sprite = loginTypeSprite[2];
                pText.text = GameLib.NetTable.GetUITxt("in_gamecenter");
                break;
            default:
                break;
        }
    }
    //panel 닫는다.
    public bool Close()
    {
        // Returns true whenever the panel is active, which consumes the back request even when
        // isBackAble keeps it open. False lets the caller handle the request.
        if (this.gameObject.activeInHierarchy)
        {
            if (isBackAble)
                this.gameObject.SetActive(false);
            return true;
        }
        return false;
    }
}
