/*
 * Lets the player change one of four names (profile nickname, family name, a nickname paid for
 * with a ticket, or a couple nickname) by checking the typed text locally before sending a server
 * request. Init stores the type, the current name and the ticket sequence, then fills the labels,
 * the pay icon and the input limit. OnEnter clears the field and rebinds the buttons. Confirm
 * compares the rb balance with GetNameChangePrice, then hands the text to a per-type check that
 * shows an alert on the first failing rule. It asks for confirmation and sends the request behind
 * the TCP loader. Successful changes dispatch REFRESH_PROFILE, pass the new name to the optional
 * callback and close the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GameLib;

public class PopChangeName : UIBasePopup
{
    /// <summary>
    /// Selects which labels, limits, price and server request the popup uses; set by Init and read
    /// by UpdateInfos, the confirm handler and GetNameChangePrice.
    /// </summary>
    public enum Name_Type
    {
        nickname,
        fam,
        nickTicket,
        couple_nickname
    }

    public delegate void OnRefreshNameCallback(string pName);

    /// <summary>
    /// Set through SetRefreshNameListener, cleared in OnLeave and called with the new name only
    /// after a successful change, so a listener must be registered again for each opening.
    /// </summary>
    private OnRefreshNameCallback onRefreshNameCallback;
    private Name_Type nowType;

    /// <summary>
    /// Compared against NetManager.monetary.rb before any request; for nickTicket the balance check
    /// is skipped, so the nickname price returned for that type is not used there.
    /// </summary>
    private readonly int NICK_NAME_CHANGE_PRICE = 100;
    private readonly int FAM_NAME_CHANGE_PRICE = 500;
    private readonly int COUPLE_NAME_CHANGE_PRICE = 300; //프로필 닉네임 변경은 300 우드 들어 가지만 커플 닉네임 최초 변경은 0 우드다.
    /// <summary>
    /// The nickname limit is checked against the trimmed text; the family limit is applied only as
    /// the input field's MaxLen, and the couple limit serves as both field limit and trimmed check.
    /// </summary>
    private readonly int NICK_NAME_MAX_LENGTH = 15;
    private readonly int FAM_NAME_MAX_LENGTH = 20;
    private readonly int COUPLE_NICK_NAME_MAX_LENGTH = 30;
    private readonly int NAME_INPUT_SPACE = 10; //인풋 필드는 NICK_NAME_MAX_LENGTH 보다 공백 포함 10를 더 길게 입력 받는다.

    public Image imgPay;
    public Button btnConfirm;
    public Button btnCancel;

    public Text txtTitle;
    public Text txtDesc1;
    public Text txtDesc2;
    public Text txtDesc3;
    public Text txtChangeType;
    public Text txtNotice;

    public NInputFieldCtrl inputName;

    /// <summary>
    /// Current name given to Init; it rejects unchanged input and fills the confirm messages. For
    /// couple_nickname an empty or null value marks a first setting that is free and needs no
    /// confirmation.
    /// </summary>
    private string originName;

    /// <summary>
    /// Sent only with the ticket nickname request; stays 0 when Init is called without it.
    /// </summary>
    private int nickTicket_seq = 0;

    public void SetRefreshNameListener(OnRefreshNameCallback pCallback)
    {
        onRefreshNameCallback = pCallback;
    }

    /// <summary>
    /// Clearing the text keeps a name typed during an earlier opening from being submitted again.
    /// </summary>
    public override void OnEnter()
    {
        inputName.text = string.Empty;
        SetInteraction();
    }

    public override void OnLeave()
    {
        base.OnLeave();

        if (onRefreshNameCallback != null)
            onRefreshNameCallback = null;
    }

    /// <summary>
    /// Until Init runs, nowType keeps its default value nickname and originName is null, so it
    /// should be called before the player can press confirm.
    /// </summary>
    public void Init(Name_Type pType, string pOriginName, int pNickTicket_seq = 0)
    {
        originName = pOriginName;
        nowType = pType;
        nickTicket_seq = pNickTicket_seq;
        UpdateInfos();
    }

    private void UpdateInfos()
    {
        // The icon is switched on first because a previous first-time couple setup may have hidden
        // it; otherwise it would stay hidden for the other types.
        imgPay.gameObject.SetActive(true);
        switch (nowType)
        {
            case Name_Type.fam:
                inputName.MaxLen = FAM_NAME_MAX_LENGTH;
                inputName.Hint = NetTable.GetUITxt("fam_newname");
                imgPay.sprite = RewardHelper.GetRewardItemSprite(UIHelper.Money.rb.ToString());
                txtTitle.text = NetTable.GetUITxt("fam_popup");
                txtDesc1.text = NetTable.GetUITxt("fam_notice1");
                txtDesc2.text = NetTable.GetUITxt("fam_notice2");
                txtDesc3.text = NetTable.GetUITxt("fam_notice3");
                txtChangeType.text = NetTable.GetUITxt("fam_name");
                txtNotice.text = NetTable.GetUITxt("creat_char_nickname_02");
                break;
            // Same limit and texts as the plain nickname, except that the icon shows the ticket
            // item instead of rb and the third description uses a different key.
            case Name_Type.nickTicket:
                inputName.MaxLen = NICK_NAME_MAX_LENGTH + NAME_INPUT_SPACE;
                inputName.Hint = NetTable.GetUITxt("nickname_notice1");
                imgPay.sprite = RewardHelper.GetRewardItemSprite(UIHelper.Ticket.ni.ToString());
                txtTitle.text = NetTable.GetUITxt("nickname_popup");
                txtDesc1.text = NetTable.GetUITxt("nickname_notice1");
                txtDesc2.text = NetTable.GetUITxt("nickname_notice2");
                txtDesc3.text = NetTable.GetUITxt("nickname_notice6");
                txtChangeType.text = NetTable.GetUITxt("creat_char_nickname_03");
                txtNotice.text = NetTable.GetUITxt("creat_char_nickname_02");
                break;
            case Name_Type.couple_nickname:
                inputName.MaxLen = COUPLE_NICK_NAME_MAX_LENGTH;
                inputName.Hint = NetTable.GetUITxt("couple_nickname_notice6");
                // An empty current couple name means a first setting: the pay icon is hidden, its
                // sprite cleared and only the first description shown, matching the price of 0
                // from GetNameChangePrice.
                bool _isEmpty = string.IsNullOrEmpty(originName);
                imgPay.gameObject.SetActive(!_isEmpty);
                imgPay.sprite = _isEmpty ? null : RewardHelper.GetRewardItemSprite(UIHelper.Money.rb.ToString());
                txtTitle.text = NetTable.GetUITxt("couple_nickname_popup");
                txtDesc1.text = _isEmpty ? NetTable.GetUITxt("couple_nickname_notice8") : NetTable.GetUITxt("couple_nickname_notice1");
                txtDesc2.text = _isEmpty ? string.Empty : NetTable.GetUITxt("couple_nickname_notice2");
                txtDesc3.text = _isEmpty ? string.Empty : NetTable.GetUITxt("couple_nickname_notice3");
                txtChangeType.text = NetTable.GetUITxt("couple_nickname_des1");
                txtNotice.text = NetTable.GetUITxt("couple_nickname_notice7");
                break;
            case Name_Type.nickname:
                inputName.MaxLen = NICK_NAME_MAX_LENGTH + NAME_INPUT_SPACE;
                inputName.Hint = NetTable.GetUITxt("nickname_notice1");
                imgPay.sprite = RewardHelper.GetRewardItemSprite(UIHelper.Money.rb.ToString());
                txtTitle.text = NetTable.GetUITxt("nickname_popup");
                txtDesc1.text = NetTable.GetUITxt("nickname_notice1");
                txtDesc2.text = NetTable.GetUITxt("nickname_notice2");
                txtDesc3.text = NetTable.GetUITxt("nickname_notice3");
                txtChangeType.text = NetTable.GetUITxt("creat_char_nickname_03");
                txtNotice.text = NetTable.GetUITxt("creat_char_nickname_02");
                break;
            // No case matches, so the labels keep whatever text they last had.
            default:
                break;
        }
    }

    private void SetInteraction()
    {
        // Removing listeners first stops handlers from piling up each time OnEnter runs; otherwise
        // one click would send the request once per opening.
        btnConfirm.onClick.RemoveAllListeners();
        btnCancel.onClick.RemoveAllListeners();
        btnCancel.onClick.AddListener(() => { SingletonWithMono<PopupManager>.Instance.ClosePopup(); });
        btnConfirm.onClick.AddListener(() =>
        {
            // The balance check runs before any name validation, so a short balance shows the
            // charge popup even for an empty or invalid name. For nickTicket no balance is
            // checked here, because the request for that type goes through the ticket call.
            if (nowType != Name_Type.nickTicket && NetManager.monetary.rb < GetNameChangePrice())
            {
                ShowChargePopup();
                return;
            }

            // Taken as typed, without trimming; each handler trims only where its own rules need
            // it.
            string _changeName = inputName.text;
            switch (nowType)
            {
                case Name_Type.nickname:
                    OnNickNameChange(_changeName, false);
                    break;
                case Name_Type.fam:
                    OnFamNameChange(_changeName);
                    break;
                case Name_Type.nickTicket:
                    OnNickNameChange(_changeName, true);
                    break;
                case Name_Type.couple_nickname:
                    OnCoupleNickNameChangeCheck(_changeName);
                    break;
                default:
                    break;
            }
        });
    }

    //유저 닉네임 변경
    private void OnNickNameChange(string pChangeName, bool pIsTicket)
    {
        AlertBox.AlertParam alertParam = null;

        // Checks run in order: empty or blank, banned word, trimmed length, same as current. The
        // first failure shows its alert and returns, so e.g. originName "abc" with input "abc"
        // passes three checks and stops at the fourth.
        if (string.IsNullOrEmpty(pChangeName) || FilterHelper.IsInBlank(pChangeName))
        {
            ShowAlertBox(NetTable.GetUITxt("nickname_notice5"));
            return;
        }

        if (FilterHelper.IsBanword(pChangeName, FilterHelper.FilterType.LOGIN))
        {
            ShowAlertBox(NetTable.GetUITxt("nickname_notice4"));
            return;
        }

        // Example: two spaces, sixteen letters and two spaces make 20 characters, which the
        // 25-character field accepts, but the trimmed length 16 exceeds 15 and the change is
        // refused.
        if (pChangeName.Trim().Length > NICK_NAME_MAX_LENGTH)
        {
            alertParam = new AlertBox.AlertParam(
            AlertBox.AlertType.CONFIRM,
            new Vector2(800.0f, 400.0f), // 캔버스 사이즈 기준 값
            NetTable.GetUITxt("creat_char_fail_03"),
            32,
            "message_btn_confirm", "message_btn_cancel",
            string.Empty, string.Empty);

            UISceneController.Instance.AlertBox(alertParam, null);
            return;
        }

        // Comparison is ordinal and untrimmed, so "abc " and "abc" count as different names.
        if (pChangeName.Equals(originName))
        {
            ShowAlertBox(NetTable.GetUITxt("nickname_same"));
            return;
        }

        // The text table entry receives the current name as {0} and the new one as {1}.
        string _msg = string.Format(NetTable.GetUITxt("nickname_confirm"), originName, pChangeName);

        UISceneController.Instance.AlertBox(
            new AlertBox.AlertParam
            (
                AlertBox.AlertType.SELECTABLE, new Vector2(700.0f, 400.0f), _msg, 32,
                "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty),

                (userSelect) =>
                {
                    if (userSelect == AlertBox.UserSelect.OK)
                    {
                        // The loader is shown before the request and hidden first in each
                        // callback, before the result is handled.
                        UISceneController.Instance.TCPLoader(true);
                        // Only the ticket request sends nickTicket_seq; both paths report through
                        // CheckNickNameChangeResult.
                        if (pIsTicket)
                            NetManager.UpdateUserNickName_NickTicket(nickTicket_seq, pChangeName, (errCode) =>
                            {
                                UISceneController.Instance.TCPLoader(false);
                                CheckNickNameChangeResult(errCode, pChangeName);
                            });
                        else
                            NetManager.UpdateUserNickName(pChangeName, (errCode) =>
                            {
                                UISceneController.Instance.TCPLoader(false);
                                CheckNickNameChangeResult(errCode, pChangeName);
                            });
                    }
                });
    }

    /// <summary>
    /// On success the account is refreshed before anything is reported. If that refresh fails, only
    /// its error text is shown; the callback is not called and the popup stays open, even though
    /// the change request returned success.
    /// </summary>
    private void CheckNickNameChangeResult(NetManager.ErrorCode pErrCode, string pChangeName)
    {
        switch (pErrCode)
        {
            case NetManager.ErrorCode.ERROR_SUCCESS:
                NetManager.AccountRefresh((err) =>
                {
                    if (err == NetManager.ErrorCode.ERROR_SUCCESS)
                    {
                        ShowAlertBox(string.Format(NetTable.GetUITxt("nickname_complete"), pChangeName));
                        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                    }
                    else
                    {
                        // This shows the text for the refresh error err.
                        ShowAlertBox(NetTable.GetSystemTxt(err.ToString()));
                        return;
                    }
                    if (onRefreshNameCallback != null)
                        onRefreshNameCallback(pChangeName);

                    SingletonWithMono<PopupManager>.Instance.ClosePopup();
                });
                break;
            // This code leads to the charge popup rather than a plain error alert.
            case NetManager.ErrorCode.ERROR_STORYMODE_RESULT_SHORTAGE_RUBY_0:
                ShowChargePopup();
                break;
            // Any other code is shown through its system text, and the popup stays open for
            // another try.
            default:
                ShowAlertBox(NetTable.GetSystemTxt(pErrCode.ToString()));
                break;
        }
    }

    //패밀리 이름 변경
    private void OnFamNameChange(string pChangeName)
    {
        // Family checks: empty, banned word, whitespace only, same as current. Unlike the nickname
        // path there is no IsInBlank check and no length check beyond the field's MaxLen.
        if (string.IsNullOrEmpty(pChangeName))
        {
            ShowAlertBox(NetTable.GetUITxt("fam_create_name_non"));
            return;
        }

        if (FilterHelper.IsBanword(pChangeName, FilterHelper.FilterType.LOGIN))
        {
            ShowAlertBox(NetTable.GetUITxt("nickname_notice4"));
            return;
        }

        // The trimmed copy only detects an all-whitespace entry; the untrimmed name is what gets
        // compared and sent.
        string _filterText = pChangeName.Trim();
        if (string.IsNullOrEmpty(_filterText))
        {
            ShowAlertBox(NetTable.GetUITxt("fam_create_name_non"));
            return;
        }

        if (pChangeName.Equals(originName))
        {
            ShowAlertBox(NetTable.GetUITxt("fam_nameerror"));
            return;
        }

        string _msg = string.Format(NetTable.GetUITxt("famnick_confirm"), originName, pChangeName);

        UISceneController.Instance.AlertBox(
            new AlertBox.AlertParam
            (
                AlertBox.AlertType.SELECTABLE, new Vector2(700.0f, 400.0f), _msg, 32,
                "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty),
                (userSelect) =>
                {
                    switch (userSelect)
                    {
                        case AlertBox.UserSelect.OK:
                            UISceneController.Instance.TCPLoader(true);
                            // On success this path shows the completion text directly, with no
                            // account refresh; an rb shortage reported by the server opens the
                            // charge popup.
                            NetManager.ReqUpdateFamName(pChangeName, (pErrCode) =>
                            {
                                UISceneController.Instance.TCPLoader(false);
                                switch (pErrCode)
                                {
                                    case NetManager.ErrorCode.ERROR_SUCCESS:
                                        ShowAlertBox(string.Format(NetTable.GetUITxt("famnick_complete"), pChangeName));
                                        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                                        if (onRefreshNameCallback != null)
                                            onRefreshNameCallback(pChangeName);
                                        SingletonWithMono<PopupManager>.Instance.ClosePopup();
                                        break;
                                    case NetManager.ErrorCode.ERROR_FAM_NAME_CHANGE_RB_LACK:
                                        ShowChargePopup();
                                        break;
                                    default:
                                        ShowAlertBox(NetTable.GetSystemTxt(pErrCode.ToString()));
                                        break;
                                }
                            });
                            // Any choice other than OK simply closes the alert, leaving the popup
                            // open with the typed name.
                            return;
                        default:
                            return;
                    }
                });
    }

    /// <summary>
    /// Same order as the nickname checks, with couple texts and the 30-character trimmed limit.
    /// When the current couple name is empty, the request is sent without a confirmation step.
    /// </summary>
    private void OnCoupleNickNameChangeCheck(string pChangeName)
    {
        if (string.IsNullOrEmpty(pChangeName) || FilterHelper.IsInBlank(pChangeName))
        {
            ShowAlertBox(NetTable.GetUITxt("couple_nickname_notice4"));
            return;
        }

        if (FilterHelper.IsBanword(pChangeName, FilterHelper.FilterType.LOGIN))
        {
            ShowAlertBox(NetTable.GetUITxt("couple_nickname_fail1"));
            return;
        }

        if (pChangeName.Trim().Length > COUPLE_NICK_NAME_MAX_LENGTH)
        {
            AlertBox.AlertParam _param = new AlertBox.AlertParam(
            AlertBox.AlertType.CONFIRM,
            new Vector2(800.0f, 400.0f), // 캔버스 사이즈 기준 값
            NetTable.GetUITxt("creat_char_fail_03"),
            32,
            "message_btn_confirm", "message_btn_cancel",
            string.Empty, string.Empty);

            UISceneController.Instance.AlertBox(_param, null);
            return;
        }

        if (pChangeName.Equals(originName))
        {
            ShowAlertBox(NetTable.GetUITxt("couple_nickname_notice5"));
            return;
        }

        // An empty input was already rejected above, so reaching here with an empty originName
        // always means a non-empty first name.
        if (string.IsNullOrEmpty(originName))
        {
            OnCoupleNickNameChange(pChangeName, true);
            return;
        }

        string _msg = string.Format(NetTable.GetUITxt("couple_nickname_confirm"), originName, pChangeName);

        UISceneController.Instance.AlertBox(
            new AlertBox.AlertParam
            (
                AlertBox.AlertType.SELECTABLE, new Vector2(700.0f, 400.0f), _msg, 32,
                "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty),
                (userSelect) =>
                {
                    switch (userSelect)
                    {
                        case AlertBox.UserSelect.OK:
                            OnCoupleNickNameChange(pChangeName, false);
                            return;
                        default:
                            return;
                    }
                });
    }

    //커플 이름 변경
    private void OnCoupleNickNameChange(string pChangeName, bool pIsFirst)
    {
        UISceneController.Instance.TCPLoader(true);
        // Both the old and the new name are sent; on a first setting the old one is empty or null.
        NetManager.UpdateCoupleNickName(originName, pChangeName, (pErrCode) =>
        {
            UISceneController.Instance.TCPLoader(false);
            switch (pErrCode)
            {
                case NetManager.ErrorCode.ERROR_SUCCESS:
                    {
                        // pIsFirst only picks the success text; the request and the rest of the
                        // handling are the same.
                        string _msgKey = !pIsFirst ? "couple_nickname_complete" : "couple_nickname_success";
                        // Uses the shared preset alertParam_confirm_700_400 and sets its text,
                        // instead of building a new AlertParam as the other handlers do.
                        UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContents(string.Format(NetTable.GetUITxt(_msgKey), pChangeName)), null);
                        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                        if (onRefreshNameCallback != null)
                            onRefreshNameCallback(pChangeName);
                        SingletonWithMono<PopupManager>.Instance.ClosePopup();
                    }
                    break;
                case NetManager.ErrorCode.ERROR_COUPLE_RUBY_01:
                    ShowChargePopup();
                    break;
                // These two codes close the popup and dispatch REFRESH_COUPLE_INFO, with category
                // INFO here and NOT below, so the couple view reloads accordingly.
                case NetManager.ErrorCode.ERROR_COUPLE_NICKNAME_01:
                    {
                        UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsBySystemKey(pErrCode.ToString()), null);
                        SingletonWithMono<PopupManager>.Instance.ClosePopup();
                        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_COUPLE_INFO, MainUICouple.Category.INFO);
                        break;
                    }
                case NetManager.ErrorCode.ERROR_COUPLE_NOT_1:
                    {
                        UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsBySystemKey(pErrCode.ToString()), null);
                        SingletonWithMono<PopupManager>.Instance.ClosePopup();
                        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_COUPLE_INFO, MainUICouple.Category.NOT);
                        break;
                    }
                // Other codes only show the system text; the popup stays open.
                default:
                    UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsBySystemKey(pErrCode.ToString()), null);
                    break;
            }
        });
    }

    /// <summary>
    /// Example: couple_nickname with originName "" returns 0, so the balance check passes for any
    /// rb of 0 or more; with a current couple name it returns 300. Both nickname and nickTicket
    /// fall through to 100.
    /// </summary>
    private int GetNameChangePrice()
    {
        Name_Type _type = nowType;

        if (_type == Name_Type.fam)
            return FAM_NAME_CHANGE_PRICE;

        if (_type == Name_Type.couple_nickname)
            return string.IsNullOrEmpty(originName) ? 0 : COUPLE_NAME_CHANGE_PRICE;
        //커플 초기 설정시 무료이지만 변경시 비용

        return NICK_NAME_CHANGE_PRICE;
    }

    /// <summary>
    /// OK opens the IAP store on the ruby page; cancel just closes the alert and leaves the name
    /// popup open.
    /// </summary>
    private void ShowChargePopup()
    {
        UISceneController _controller = UISceneController.Instance;
        _controller.AlertBox(
        new AlertBox.AlertParam
        (
        AlertBox.AlertType.SELECTABLE, new Vector2(700.0f, 400.0f), NetTable.GetUITxt("ruby_lack"), 32,
        "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty),
        (_userSelect) => { if (_userSelect == AlertBox.UserSelect.OK) UISceneController.Instance.SpwanStoreIAP(UIStore.IAP.RUBY); });
    }

    /// <summary>
    /// A confirm-only alert with no result handler, so showing it never changes the popup's state
    /// or closes it.
    /// </summary>
    private void ShowAlertBox(string pMsg)
    {
        UISceneController.Instance.AlertBox(
                new AlertBox.AlertParam(
                AlertBox.AlertType.CONFIRM,
                new Vector2(700.0f, 400.0f), // 캔버스 사이즈 기준 값
                pMsg, 32,
                "message_btn_confirm", "message_btn_cancel",
                string.Empty, string.Empty), null);
    }
}
