/*
 * Shows a popup listing the items a box or package can yield and, for a selection box, lets the
 * player pick one of them. A caller registers optional open, complete and select listeners, then
 * calls Init. Init fires the open callback, drops costume items that UIHelper reports as not
 * wearable, and sets the height, title, notice and grid for the call type. Closing runs OnLeave,
 * which fires the complete callback and hands the select callback the picked item, or null if
 * nothing was picked. Listeners must be set before Init, because the selection-box branch checks
 * for a select callback there.
 */
using System;
using System.Collections.Generic;
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;

public class PopObtainInfo : UIBasePopup
{
    public enum CallType
    {
        NONE = 0,
        EBOX,
        WBOX,
        SBOX,
        PACKAGE,
    }

    public delegate void OnSelectItemCallback(ObtainObj pItemInfo, string pItemName = "");

    /// <summary>
    /// The open callback is cleared in Init and the other two in OnLeave, so each fires at most
    /// once per registration.
    /// </summary>
    private System.Action onOpenCallBack = null;
    private System.Action onCompleteCallBack = null;
    private OnSelectItemCallback onSelectCallBack = null;

    private CallType nowCallType = CallType.NONE;
    /// <summary>
    /// Panel heights. Only SBOX uses HEIGHT_EXPAND, and every branch keeps the current width.
    /// </summary>
    private static readonly int HEIGHT_DEFAULT = 478;
    private static readonly int HEIGHT_EXPAND = 546;
    /// <summary>
    /// A pTitleKey of "3" gives the UI text key "pakage_3".
    /// </summary>
    private static readonly string PACKAGE_KEY = "pakage_{0}";

    public Text txtTitle = null;
    public Text txtNotice = null;
    public Button btnClose = null;
    public RectTransform rectTransformPop = null;
    public ExtendScrollObtainInfo grid = null;

    /// <summary>
    /// SetSelectListener replaces this with the caller's dictionary by reference, so entries the
    /// caller adds later are seen by OnSelectItem.
    /// </summary>
    private Dictionary<string, int> selectDic = new Dictionary<string, int>();
    /// <summary>
    /// Init resets this to null, so closing without a pick reports null to the select callback.
    /// </summary>
    private ObtainObj selectItem = null;
    /// <summary>
    /// When true, the popup is closed through PopupManager and OnLeave also runs base.OnLeave. When
    /// false, OnClose calls OnLeave itself.
    /// </summary>
    private bool bDefaultPopup = false;

    public void SetOpenListener(System.Action pCallback)
    {
        onOpenCallBack = pCallback;
    }

    public void SetCompleteListener(System.Action pCallback)
    {
        onCompleteCallBack = pCallback;
    }

    public void SetSelectListener(Dictionary<string, int> pSelectDic, OnSelectItemCallback pCallback)
    {
        selectDic = pSelectDic;
        onSelectCallBack = pCallback;
    }

    public override void OnEnter()
    {
        // Clearing first keeps re-entry from registering OnClose twice.
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(OnClose);
    }

    public override void OnLeave()
    {
        // Both callbacks are nulled after firing so that a second OnLeave does not report again.
        if (onCompleteCallBack != null)
        {
            onCompleteCallBack();
            onCompleteCallBack = null;
        }

        if (onSelectCallBack != null)
        {
            onSelectCallBack(selectItem);
            onSelectCallBack = null;
        }

        if (bDefaultPopup)
        {
            // Runs only for default popups; a non-default popup closed by OnClose skips the base
            // handling.
            base.OnLeave();
        }

        nowCallType = CallType.NONE;
    }

    /// <summary>
    /// 타입 결정권이 있는 경우
    /// </summary>
    /// <param name="pObtainType">획득 타입</param>
    /// <param name="pEventBoxViewType">뷰 타입</param>
    /// <param name="pTitleKey">타이틀로 표시할 TxtObj 번역 키</param>
    /// <param name="pObtainList">표시할 상자 리스트</param>
    /// <param name="pIsDefaultPopup">기본 팝업 여부</param>
    public void Init(UIHelper.ObtainType pObtainType,
                     UIHelper.EventBoxViewType pEventBoxViewType,
                     string pTitleKey,
                     List<ObtainObj> pObtainList,
                     bool pIsDefaultPopup = true)
    {
        // Only ebox, wbox and sbox are mapped; any other ObtainType does nothing. PACKAGE is
        // reachable only through the CallType overload.
        switch (pObtainType)
        {
            case UIHelper.ObtainType.ebox:
                Init(CallType.EBOX, pEventBoxViewType, pTitleKey, pObtainList, pIsDefaultPopup); break;
            case UIHelper.ObtainType.wbox:
                Init(CallType.WBOX, pEventBoxViewType, pTitleKey, pObtainList, pIsDefaultPopup); break;
            case UIHelper.ObtainType.sbox:
                Init(CallType.SBOX, pEventBoxViewType, pTitleKey, pObtainList, pIsDefaultPopup); break;
        }
    }

    /// <summary>
    /// 타입 결정권이 없는 경우
    /// </summary>
    /// <param name="pCallType">확인 타입</param>
    /// <param name="pEventBoxViewType">뷰 타입</param>
    /// <param name="pTitleKey">타이틀로 표시할 TxtObj 번역 키</param>
    /// <param name="pObtainList">표시할 상자 리스트</param>
    /// <param name="pIsDefaultPopup">기본 팝업 여부</param>
    public void Init(CallType pCallType,
                     UIHelper.EventBoxViewType pEventBoxViewType,
                     string pTitleKey,
                     List<ObtainObj> pObtainList,
                     bool pIsDefaultPopup = true)
    {
        // Fires before any state or view is set.
        if (onOpenCallBack != null)
        {
            onOpenCallBack();
            onOpenCallBack = null;
        }
        nowCallType = pCallType;
        bDefaultPopup = pIsDefaultPopup;
        selectItem = null;

        // Keeps every non-costume item, and only those costume items whose id IsCostumeWearable
        // accepts. The list passed in is not changed.
        string notWearCostume = UIHelper.ObtainType.costume.ToString();
        var filteringList = new List<ObtainObj>();
        for (int i = 0; i < pObtainList.Count; i++)
        {
            if (!pObtainList[i].type.Equals(notWearCostume) || UIHelper.IsCostumeWearable(pObtainList[i].id)) filteringList.Add(pObtainList[i]);
        }

        switch (nowCallType)
        {
            case CallType.EBOX:
                rectTransformPop.sizeDelta = new Vector2(rectTransformPop.sizeDelta.x, HEIGHT_DEFAULT);
                txtTitle.text = NetTable.GetObjTxtTitle(pTitleKey);
                txtNotice.text = NetTable.GetUITxt("eventbox_notice");
                grid.SetCondition(filteringList, pEventBoxViewType, false);
                break;
            case CallType.WBOX:
                rectTransformPop.sizeDelta = new Vector2(rectTransformPop.sizeDelta.x, HEIGHT_DEFAULT);
                txtTitle.text = NetTable.GetObjTxtTitle(pTitleKey);
                txtNotice.text = NetTable.GetUITxt("wbox_notice");
                grid.SetCondition(filteringList, pEventBoxViewType, false);
                break;
            case CallType.SBOX:
                rectTransformPop.sizeDelta = new Vector2(rectTransformPop.sizeDelta.x, HEIGHT_EXPAND);
                txtTitle.text = NetTable.GetObjTxtTitle(pTitleKey);
                txtNotice.text = NetTable.GetUITxt("sbox_notice");

                // Only this branch passes true as the third argument. OnSelectItem is attached
                // only if a select callback was registered before Init.
                if (onSelectCallBack != null)
                {
                    grid.SetCondition(filteringList, pEventBoxViewType, true, OnSelectItem);
                }
                else
                {
                    //상점일 경우 전체 노출이므로 프리뷰 분기처리 없이 뿌린다
                    grid.SetCondition(filteringList, pEventBoxViewType, true);
                }
                break;
            case CallType.PACKAGE:
                rectTransformPop.sizeDelta = new Vector2(rectTransformPop.sizeDelta.x, HEIGHT_DEFAULT);
                // Package titles come from UI text built with PACKAGE_KEY, not from
                // GetObjTxtTitle.
                txtTitle.text = NetTable.GetUITxt(string.Format(PACKAGE_KEY, pTitleKey));
                txtNotice.text = NetTable.GetUITxt("month_package_costume_notice_00");
                grid.SetCondition(filteringList, pEventBoxViewType, false);
                break;
        }
    }

    private void OnClose()
    {
        // Non-default popups are not closed by the manager, so OnLeave is called here to fire the
        // callbacks.
        if (bDefaultPopup) SingletonWithMono<PopupManager>.Instance.ClosePopup();
        else OnLeave();
    }

    private void OnSelectItem(ObtainObj pItemInfo, string pItemName)
    {
        // The same message, with the item name filled in, is used for both refusals below.
        string contents = string.Format(NetTable.GetUITxt("sbox_notice_01"), pItemName);

        // 영구
        if (NetManager.invenCostume.IsExpireInfinity(UIHelper.ToEnumObtain(pItemInfo.type), pItemInfo.id))
        {
            // Reached when the costume inventory reports infinite expiry for this item. The alert
            // is shown, and the popup stays open with nothing picked.
            UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContents(contents));
            return;
        }

        // 선택권은 1개만
        if (Extension.CheckKey(selectDic, pItemInfo.id) == false)
        {
            // The id is not yet in selectDic, so it is picked at once and the popup closes.
            selectItem = pItemInfo;
            OnClose();
            return;
        }

        // The id was already chosen. A stored quantity of 0 or an item qty_days of 0 refuses it.
        // For example, a stored 7 with qty_days 7 passes and picks it again.
        int dicItemQty = selectDic[pItemInfo.id];
        // 영구는 아닌데 1개씩 들어와서 2개 이상일 경우
        if (dicItemQty == 0 || pItemInfo.qty_days == 0)
        {
            UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContents(contents));
            return;
        }

        // 그 외
        selectItem = pItemInfo;
        OnClose();
    }
}
