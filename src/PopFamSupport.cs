/*
 * Shows a popup for contributing to one of three family support tracks and sends the supply
 * request when confirmed. InitData reads the server's count, experience and level, looks up the
 * track's experience cap in a table, and fills in the level text, tip, progress bars, price and
 * confirm-button state. OnEnter wires the buttons, and OnSupport sends the request with
 * OnResultSupply as its reply handler. The registered callback is cleared in OnLeave, so
 * SetSupportListener has to be called again after each close.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using System.Collections.Generic;

public class PopFamSupport : UIBasePopup
{
    public delegate void OnSupportCallback();
    /// <summary>
    /// Set through SetSupportListener; invoked on success and on the two lock/max-level errors.
    /// </summary>
    OnSupportCallback onSupportCallback = null;

    public Slider sliderExpNow, sliderExpAfter;
    public Text txtRevalue, txtFCoin, txtLv, txtTip;
    public Image imgRevalue;

    public Button btnConfirm, btnCancel, btnClose;

    FamHelper.SupportType supportType;
    /// <summary>
    /// todaySupport is today's support count, and a negative value marks support as unavailable
    /// (alternate tip, confirm disabled).
    /// </summary>
    int nowExp, maxExp, todaySupport;

    public override void OnEnter()
    {
        SetInteraction();
    }

    public override void OnLeave()
    {
        onSupportCallback = null;
        base.OnLeave();
    }

    public void InitData(FamHelper.SupportType pType, int pFamLv, NetData.FamSupply pSupportInfo)
    {
        todaySupport = pSupportInfo.cnt;
        nowExp = pSupportInfo.exp;

        supportType = pType;
        // If the table lookup returns null, or the type matches none of the cases, maxExp keeps
        // whatever value it held before.
        switch (pType)
        {
            case FamHelper.SupportType.b:
                {
                    FamBuffParam buffParam = NetTable.GetFamBuffParam(pSupportInfo.lvl);
                    if (buffParam != null)
                        maxExp = buffParam.buff_exp;
                }
                break;

            case FamHelper.SupportType.s:
                {
                    FamStoreParam storeParam = NetTable.GetFamStoreParam(pSupportInfo.lvl);
                    if (storeParam != null)
                        maxExp = storeParam.store_exp;
                }
                break;
            case FamHelper.SupportType.m:
                {
                    FamMarkParam markParam = NetTable.GetFamMarkParamMarkLevel(pSupportInfo.lvl);
                    if (markParam != null)
                        maxExp = markParam.mark_exp;
                }
                break;
        }

        int releaseLv = FamHelper.GetReleaseFamLv(supportType, pSupportInfo.lvl); //解鎖當下技能條等級
        // For example, family level 3 with releaseLv 5 gives overLv true: the level text shows the
        // limit with 5 and confirm is disabled.
        bool overLv = pFamLv < releaseLv; //超過本家等級
        txtLv.text = overLv ? string.Format(NetTable.GetUITxt("fam_Support_LimitLv"), releaseLv) : string.Format(NetTable.GetUITxt("common_level"), pSupportInfo.lvl);
        txtTip.text = todaySupport >= 0 ? NetTable.GetUITxt("fam_Support_info_text") : NetTable.GetUITxt("fam_Support_info_text_01");
        // Confirm is blocked when the level is locked or todaySupport is negative.
        UpdateConfirmBtn(overLv || todaySupport < 0);
        UpdateSlider();
        UpdateSupportPrice();
    }

    void UpdateConfirmBtn(bool pLimit)
    {
        // A disabled Button component ignores clicks; the gray sprite is only the visual cue.
        btnConfirm.enabled = !pLimit;
        btnConfirm.GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg(!pLimit ? SprRefer.BUTTON_BG.GREEN : SprRefer.BUTTON_BG.GRAY);
    }

    public void SetSupportListener(OnSupportCallback pCallback)
    {
        onSupportCallback = pCallback;
    }

    void SetInteraction()
    {
        // Listeners are cleared first so repeated OnEnter calls don't stack duplicate OnSupport or
        // OnClose handlers.
        btnConfirm.onClick.RemoveAllListeners();
        btnConfirm.onClick.AddListener(OnSupport);

        btnCancel.onClick.RemoveAllListeners();
        btnCancel.onClick.AddListener(OnClose);

        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(OnClose);
    }

    void UpdateSlider()
    {
        // Ratios of current experience to the cap, e.g. 30/100 gives 0.3; the "after" bar adds
        // SUPPORT_EXP and is clamped by the slider's range if it overshoots.
        sliderExpNow.value = (float)nowExp / (float)maxExp;
        sliderExpAfter.value = (float)(nowExp + FamHelper.SUPPORT_EXP) / (float)maxExp;
    }

    void UpdateSupportPrice()
    {
        // Once todaySupport reaches MAX_SUPPORT_BY_DEN the price icon switches currency; the
        // amount itself comes from GetSupportPrice for the same count.
        imgRevalue.sprite = todaySupport >= FamHelper.MAX_SUPPORT_BY_DEN ? SprRefer.Instance.GetMoneySprite(UIHelper.Money.rb.ToString()) : SprRefer.Instance.GetMoneySprite(UIHelper.Money.dn.ToString());
        txtRevalue.text = string.Format(NetTable.GetUITxt("common_number3"), FamHelper.GetSupportPrice(todaySupport));
        txtFCoin.text = string.Format(NetTable.GetUITxt("common_number3"), FamHelper.SUPPORT_REWARD_FPOINT);
    }

    void OnSupport()
    {
        // The loader stays up until OnResultSupply hides it, whatever the result.
        UISceneController.Instance.TCPLoader(true);

        NetManager.ReqSupplyFam(supportType, OnResultSupply);
    }

    void OnRefresh()
    {
        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_FAM_INFO);
    }

    void ShowErrorCode(NetManager.ErrorCode errCode)
    {
        AlertBox.AlertParam param = new AlertBox.AlertParam(
         AlertBox.AlertType.CONFIRM,
         new Vector2(700, 400),
         NetTable.GetSystemTxt(errCode.ToString()),
         32,
         "message_btn_confirm",
         "message_btn_cancel");

        UISceneController.Instance.AlertBox(param);
    }

    void OnClose()
    {
        SingletonWithMono<PopupManager>.Instance.ClosePopup();
    }

    void OnResultSupply(NetManager.ErrorCode pErrCode, int pObtainFc)
    {
        UISceneController.Instance.TCPLoader(false);

        switch (pErrCode)
        {
            case NetManager.ErrorCode.NONE:
                {
                    // The callback is only invoked if the caller registered one since the last
                    // OnLeave.
                    if (onSupportCallback != null)
                        onSupportCallback();

                    NetData.ObtainObj objParam = new NetData.ObtainObj();
                    objParam.type = UIHelper.ObtainType.money.ToString();
                    objParam.id = UIHelper.Money.fc.ToString();
                    // qty_days carries the amount of coins obtained for display in PopGetItem.
                    objParam.qty_days = pObtainFc;

                    PopGetItem popObtain = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopGetItem>();
                    popObtain.SetItem(new List<NetData.ObtainObj>() { objParam });
                    CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                }
                break;

            // Both errors alert, still invoke the callback like a success, then close this popup.
            case NetManager.ErrorCode.ERROR_FAM_SUPPOET_EXP_LOCK:
            case NetManager.ErrorCode.ERROR_FAM_SUPPOET_MAXLV:
                {
                    ShowErrorCode(pErrCode);
                    if (onSupportCallback != null)
                        onSupportCallback();
                    SingletonWithMono<PopupManager>.Instance.ClosePopup();
                }
                break;

            // Not in a family: REFRESH_FAM_INFO is dispatched so listeners reload, and the popup
            // closes.
            case NetManager.ErrorCode.ERROR_FAM_NOT_JOIN:
                ShowErrorCode(pErrCode);
                OnRefresh();
                SingletonWithMono<PopupManager>.Instance.ClosePopup();
                break;

            // Any other error only alerts; the popup stays open so the user can retry or cancel.
            default:
                ShowErrorCode(pErrCode);
                break;
        }
    }
}
