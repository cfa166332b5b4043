/*
 * Runs a popup where the player either upgrades a gem or couple material into its next level, or
 * sells gems, tickets or couple materials, or picks a cube count to hand back through a callback.
 * InitData must run first: it stores the mode, type, key and owned count, fills the titles and the
 * per-unit value through UpdateBaseData, finds the next-level item for upgrades, and resets the
 * scroll bar. The scroll bar, the plus/minus buttons and the max button all end in
 * UpdateScrollValue, which recomputes the shared modifyCount, refreshes the count and cost texts,
 * and enables or greys the action buttons. The action button opens a confirm alert whose callback
 * sends the matching NetManager request with modifyCount. On success the request shows a result or
 * an exchange effect, dispatches refresh events and closes the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using GameLib;
using static GameLib.NetMsg.Request;
using static GameLib.NetData;
using System.Linq;

/// <summary>
/// Popup class; its handlers read fields set by InitData, so InitData has to be called before the
/// player can press anything.
/// </summary>
public class PopGemManage : UIBasePopup 
{
    /// <summary>
    /// Only the cube button invokes this, passing the key and chosen count; OnLeave clears it.
    /// </summary>
    private OnResultCallback onResultCallback;

    /// <summary>
    /// Instantiated by EffectAnimation, which reads a RectTransform and a GemExchangeEffect from
    /// it.
    /// </summary>
    public GameObject prefabExchange;
    public Button btnClose;
    public Button btnAction;
    public Button btnPlus;
    public Button btnMinus;
    public Button btnMax;
    /// <summary>
    /// Shown instead of btnAction when the type is Cube; it returns the count through the callback
    /// and sends no request.
    /// </summary>
    public Button btnCube;
    public Image imgAction;
    public Image imgCost;
    public Text txtMatGemCount;
    public Text txtTitle;
    public Text txtNeedCntDesc;
    public Text txtConfirm;
    public Text txtChangeValue;
    public Text txtCostType;
    public Text txtCost;
    /// <summary>
    /// Position 0..1 maps linearly onto a count from 1 to the number of selectable units.
    /// </summary>
    public Scrollbar scrollBar;

    /// <summary>
    /// Shows the item being consumed in upgrade mode.
    /// </summary>
    [SerializeField]
    private RewardBase matRewardBase;
    /// <summary>
    /// Shows the next-level item produced in upgrade mode.
    /// </summary>
    [SerializeField]
    private RewardBase targetRewardBase;
    /// <summary>
    /// Shows the item and the full owned quantity in sell mode.
    /// </summary>
    [SerializeField]
    private RewardBase sellRewardBase;

    /// <summary>
    /// Visible only outside upgrade mode, the reverse of objExchange.
    /// </summary>
    public GameObject objSell;
    public GameObject objExchange;

    /// <summary>
    /// Next-level gem for a gem upgrade; its up_value is the currency cost of each upgrade.
    /// </summary>
    private GemParam upgradeGem;

    private string originKey;
    /// <summary>
    /// Per-unit value: sell price for sells and gem/cube revalue; for a couple material upgrade,
    /// its upgrade_cost.
    /// </summary>
    private int originValue;
    /// <summary>
    /// Item category used for reward display, names and the effect; set in UpdateBaseData.
    /// </summary>
    private UIHelper.ObtainType originType;

    private Mode nowMode;
    private Type nowType;
    /// <summary>
    /// Owned count, rounded down in upgrade mode to a whole number of steps (5 for gems, 10 for
    /// couple materials).
    /// </summary>
    private int maxGemCnt;
    /// <summary>
    /// Selected count: in upgrade mode the number of upgrades, each using one step of items;
    /// otherwise the number of items.
    /// </summary>
    private int modifyCount;

    private CoupleItemStoreParam upgradeCpItem;
    /// <summary>
    /// Currency cost per couple material upgrade, taken from the current item's upgrade_cost.
    /// </summary>
    private int upgradeCpItemCost;

    /// <summary>
    /// Owned amount shown in the material count text: the monetary entry for the key, or for couple
    /// materials the unrounded owned count.
    /// </summary>
    private object objTarget;


    /// <summary>
    /// Write-only; the caller sets it before a Cube popup is used.
    /// </summary>
    public OnResultCallback OnResultListener
    {
        set { onResultCallback = value; }
    }

    public override void OnEnter()
    {
        SetInteraction();
    }

    public override void OnLeave()
    {
        // Drops the cube result handler so it is not carried past this popup's lifetime.
        onResultCallback = null;
        base.OnLeave();
    }

    /// <summary>
    /// Step1 : Init Data
    /// </summary>
    /// <param name="pMode"></param>
    /// <param name="pType"></param>
    /// <param name="gemKey"></param>
    /// <param name="pGemCnt"></param>
    public void InitData(Mode pMode, Type pType, string gemKey, int pGemCnt)
    {
        // Setting mode and type first matters because every later step branches on them.
        nowMode = pMode;
        nowType = pType;
        originKey = gemKey;
        maxGemCnt = pGemCnt;

        if (nowMode == Mode.Upgrade)
        {
            // Rounds down to whole steps, e.g. 23 gems become 20 (four upgrades), 37 couple
            // materials become 30 (three upgrades).
            if (pType == Type.Gem)
                maxGemCnt = pGemCnt - (pGemCnt % 5);
            else if (pType == Type.CoupleMaterial)
                maxGemCnt = pGemCnt - (pGemCnt % 10);
        }

        // Swaps the upgrade layout and the sell layout.
        objExchange.SetActive(nowMode == Mode.Upgrade);
        objSell.SetActive(nowMode != Mode.Upgrade);
        // Runs before the upgrade/sell display so originType and originValue are ready for the
        // reward views.
        UpdateBaseData(gemKey);

        // Overwritten below for couple materials, so this value is only shown for the gem path.
        objTarget = NetManager.monetary[originKey];

        if (nowMode == Mode.Upgrade)
        {
            switch (nowType)
            {
                case Type.Gem:
                    {
                        // Next-level gem lookup; the key of the result becomes the target shown on
                        // the right.
                        upgradeGem = GetNextLevelGem(originKey);
                        UpdateUpgradeData(upgradeGem.gem_key);
                        break;
                    }
                case Type.CoupleMaterial:
                    {
                        // Also yields the per-upgrade cost through the out parameter.
                        upgradeCpItem = GetNextLevelCoupleItem(originKey, out upgradeCpItemCost);
                        UpdateUpgradeData(upgradeCpItem.couple_item_id);
                        // The unrounded owned count is shown as the couple material owned amount.
                        objTarget = pGemCnt;
                        break;
                    }
            }
        }
        else
            UpdateSellData();

        // Locks the slider and plus/minus buttons when not even one upgrade is possible.
        ActivateScrollBar();

        // Resetting to the start selects one unit (or zero when nothing can be chosen).
        scrollBar.value = 0f;
        // Called directly because setting the value to 0 when it is already 0 raises no change
        // event, and the texts still need filling.
        UpdateScrollValue(0f);
    }

    /// <summary>
    /// Update Base Info
    /// </summary>
    private void UpdateBaseData(string pGemKey)
    {
        // Stays empty for branches that set no text, e.g. the Cube confirm label, whose button is
        // hidden.
        string titleStr = string.Empty;
        string confirmStr = string.Empty;

        switch (nowMode)
        {
            case Mode.Upgrade:
                {
                    // Only Gem and CoupleMaterial have upgrade branches; other types leave the
                    // texts empty.
                    switch (nowType)
                    {
                        case Type.Gem:
                            {
                                titleStr = NetTable.GetUITxt("bag_gem_info_exchange");
                                confirmStr = NetTable.GetUITxt("bag_gem_info_exchange");

                                // The argument 5 matches the gem step count used for rounding and
                                // for the material total.
                                txtNeedCntDesc.text = string.Format(NetTable.GetUITxt("bag_gem_info_exchange_des_25"), 5);
                                break;
                            }
                        case Type.CoupleMaterial:
                            {
                                titleStr = NetTable.GetUITxt("couple_item_info_enchant");
                                confirmStr = NetTable.GetUITxt("bag_gem_info_exchange");
                                txtNeedCntDesc.text = string.Format(NetTable.GetUITxt("bag_gem_info_exchange_des_25"), 10);

                                originType = UIHelper.ObtainType.ringmt;

                                var targetItem = NetTable.GetCoupleItemStoreParam(pGemKey);
                                // A missing table entry gives a per-unit cost of 0 rather than
                                // failing.
                                originValue = targetItem == null ? 0 : targetItem.upgrade_cost;
                                break;
                            }
                    }

                    break;
                }
            case Mode.Sell:
                {
                    switch (nowType)
                    {
                        case Type.Gem:
                            {
                                titleStr = NetTable.GetUITxt("bag_gem_sell_title");
                                confirmStr = NetTable.GetUITxt("bag_gem_sell_sell");

                                break;
                            }
                        case Type.Cube:
                            {
                                titleStr = NetTable.GetUITxt("secretcube_extraction_pop");

                                break;
                            }
                        case Type.Ticket:
                            {
                                titleStr = NetTable.GetUITxt("sell_ticket");
                                confirmStr = NetTable.GetUITxt("bag_gem_sell_sell");

                                originType = UIHelper.ObtainType.ticket;
                                // Ticket prices come from UIHelper, not the gem table.
                                originValue = UIHelper.GetTicketPrice(pGemKey);    // Get Ticket Fix Value

                                break;
                            }
                        case Type.CoupleMaterial:
                            {
                                titleStr = NetTable.GetUITxt("couple_item_info_sell");
                                confirmStr = NetTable.GetUITxt("bag_gem_sell_sell");

                                originType = UIHelper.ObtainType.ringmt;

                                var targetItem = NetTable.GetCoupleItemStoreParam(pGemKey);
                                // Per-unit sell price; 0 if the item is not in the table.
                                originValue = targetItem == null ? 0 : targetItem.sell_value;

                                break;
                            }
                    }

                    break;
                }
        }

        txtTitle.text = titleStr;
        txtConfirm.text = confirmStr;

        // Runs after the switch and overrides category and value for gems and cubes in both modes.
        if (nowType == Type.Gem || nowType == Type.Cube)
        {
            originType = UIHelper.ObtainType.gem;

            GemParam gemParam = null;

            // Linear search for the first matching key; a missing key leaves the value at 0.
            for (int i = 0; i < NetTable.gemParamList.Count; i++)
            {
                if (NetTable.gemParamList[i].gem_key.Equals(pGemKey))
                {
                    gemParam = NetTable.gemParamList[i];
                    break;
                }
            }

            originValue = gemParam == null ? 0 : gemParam.revalue;
        }

        // Exactly one of the two action buttons is visible.
        btnAction.gameObject.SetActive(nowType != Type.Cube);
        btnCube.gameObject.SetActive(nowType == Type.Cube);
    }

    /// <summary>
    /// Set Button EventHandle
    /// </summary>
    private void SetInteraction()
    {
        // Each button clears its listeners first so calling this again does not stack duplicate
        // handlers.
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(delegate()
        {
            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        });

        btnPlus.onClick.RemoveAllListeners();
        btnPlus.onClick.AddListener(delegate()
        {
            UpdateModifyCount(true);
        });

        btnMinus.onClick.RemoveAllListeners();
        btnMinus.onClick.AddListener(delegate()
        {
            UpdateModifyCount(false);
        });

        btnMax.onClick.RemoveAllListeners();
        btnMax.onClick.AddListener(delegate()
        {
            // Step size here must match UpdateModifyCount and UpdateScrollValue.
            int stepCount = nowType == Type.Gem ? 5 : 10;

            // Nothing to move when only one unit is selectable, e.g. Gem upgrade with maxGemCnt 5,
            // or a sell of a single item.
            if ((nowMode == Mode.Upgrade ? stepCount : 1) >= maxGemCnt)
                return;

            // Jumping to 1 fires UpdateScrollValue, which selects the top count.
            scrollBar.value = 1f;
        });

        btnAction.onClick.RemoveAllListeners();
        btnAction.onClick.AddListener(delegate()
        {
            ShowConfirmMsg();
        });

        btnCube.onClick.RemoveAllListeners();
        btnCube.onClick.AddListener(delegate ()
        {
            // Hands back the original key and current count before the popup closes.
            if (onResultCallback != null)
                onResultCallback(originKey, modifyCount);

            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        });

        scrollBar.onValueChanged.RemoveAllListeners();
        // All count changes flow through this handler, including those made by setting
        // scrollBar.value in code.
        scrollBar.onValueChanged.AddListener(UpdateScrollValue);

    }

    /// <summary>
    /// Update Modify Count 
    /// </summary>
    private void UpdateModifyCount(bool pPlus)
    {
        // Steps the count by one and moves the scroll bar to match; the bar's change event then
        // recomputes everything.
        bool bUpgradeMode = (nowMode == Mode.Upgrade);

        int stepCount = nowType == Type.Gem ? 5 : 10;
        // Number of selectable units: upgrades in upgrade mode, items otherwise, e.g. 20 gems with
        // step 5 gives 4.
        int gemCount = bUpgradeMode ? maxGemCnt / stepCount : maxGemCnt;

        int newValue = pPlus ? modifyCount + 1 : modifyCount - 1;

        // Keeps the count within 1..gemCount; with gemCount 1 both directions stop here, before
        // the division below.
        if (newValue > gemCount || newValue < 1)
            return;

        modifyCount = newValue;
        // Inverse of the mapping in UpdateScrollValue, e.g. gemCount 5 and count 3 gives 0.5,
        // which maps back to 3.
        scrollBar.value = (float)(modifyCount - 1) / (gemCount - 1);
    }

    /// <summary>
    /// Use scrollbar value
    /// </summary>
    /// <param name="pValue"></param>
    private void UpdateScrollValue(float pValue)
    {
        // Turns a scroll position into modifyCount and refreshes texts and the action button
        // state.
        bool bUpgradeMode = (nowMode == Mode.Upgrade);
        bool bEnable;

        int stepCount = nowType == Type.Gem ? 5 : 10;
        int gemCount = bUpgradeMode ? maxGemCnt / stepCount : maxGemCnt;

        // This inverts the slider mapping. With gemCount 4 and value 0.5, RoundToInt(1.5) rounds
        // to even and gives 2, so the count is 3. The result is at least 1 when gemCount is at
        // least 1. If gemCount is 0, the count is 0.
        modifyCount = gemCount > 0 ? Mathf.RoundToInt((gemCount-1) * pValue) + 1 : 0;

        if (bUpgradeMode)
        {
            // Shows the owned amount and the items consumed, e.g. 3 upgrades × 5 = 15 gems.
            txtMatGemCount.text = string.Format(NetTable.GetUITxt("myinfo_exp"), objTarget, modifyCount * stepCount);
            txtChangeValue.text = string.Format(NetTable.GetUITxt("myinfo_payment"), modifyCount);

            // Per-upgrade currency cost: the next gem's up_value or the couple item's
            // upgrade_cost.
            int modifyCostValue = nowType == Type.Gem ? upgradeGem.up_value : upgradeCpItemCost;
            int costValue = modifyCount * modifyCostValue;

            txtCost.text = string.Format(NetTable.GetUITxt("myinfo_payment"), costValue);
            // Allowed only with at least one upgrade and enough dn, e.g. 3 × 100 = 300 must not
            // exceed the balance.
            bEnable = (modifyCount > 0 && costValue <= NetManager.monetary.dn );      
        }
        else
        {
            txtChangeValue.text = string.Format(NetTable.GetUITxt("myinfo_payment"), modifyCount); 
            // Shows the total earned, e.g. 4 items × 50 = 200.
            txtCost.text = string.Format(NetTable.GetUITxt("myinfo_payment"), modifyCount * originValue);
            bEnable = (modifyCount > 0);
        }

        UpdateActionBtn(bEnable);
    }

    /// <summary>
    /// Decides whether the count can be adjusted at all.
    /// </summary>
    private void ActivateScrollBar()
    {
        bool bEnable;

        switch (nowMode)
        {
            case Mode.Upgrade:
                {
                    switch (nowType)
                    {
                        case Type.Gem:
                            {
                                // maxGemCnt is already rounded to whole steps, so this means at
                                // least one upgrade is possible.
                                bEnable = maxGemCnt >= 5;
                                break;
                            }
                        case Type.CoupleMaterial:
                            {
                                bEnable = maxGemCnt >= 10;
                                break;
                            }
                        default:
                            bEnable = true;
                            break;
                    }

                    break;
                }
            case Mode.Sell:
                {
                    bEnable = true;
                    break;
                }
            default:
                bEnable = true;
                break;
        }

        // With the controls disabled, gemCount is 0 and modifyCount stays 0, so the action button
        // is also greyed.
        scrollBar.enabled = bEnable;

        btnPlus.enabled = bEnable;
        btnMinus.enabled = bEnable;
    }

    /// <summary>
    /// Update Upgrade Info
    /// </summary>
    private void UpdateUpgradeData(string pUpdadeKey)
    {
        // Uses the same category for source and target, so UpdateBaseData must have set originType
        // first.
        matRewardBase.UpdateReward(originType, originKey);
        targetRewardBase.UpdateReward(originType, pUpdadeKey);
    }

    /// <summary>
    /// Update Sell Info
    /// </summary>
    private void UpdateSellData()
    {
        // Displays the full owned quantity, not the selected count.
        sellRewardBase.UpdateReward(originType, originKey, maxGemCnt);
    }


    /// <summary>
    /// Show Msg Box
    /// </summary>
    private void ShowConfirmMsg()
    {
        // Define Name
        string gemName = NetTable.GetObjTxtTitle(UIHelper.GetObjectKeyWithUnderLine(originType.ToString(), originKey));

        //  Set AlertBox Param
        AlertBox.AlertParam param = AlertBox.AlertParam.alertParam_selectable_700_400;
        string msg = string.Empty;
        // Stays null for combinations without a branch, such as Cube or Ticket upgrades.
        System.Action callback = null;

        switch (nowMode)
        {
            case Mode.Upgrade:
                {
                    msg = string.Format(NetTable.GetUITxt("bag_gem_trans"), gemName);

                    if (nowType == Type.Gem)
                    {
                        // Gem upgrade sends without the name because the result is shown through
                        // the exchange effect.
                        callback = OnSendUpgrade;
                    }
                    else if (nowType == Type.CoupleMaterial)
                    {
                        callback = delegate()
                        {
                            OnSendUpgradeRingMt(gemName);
                        };
                    }

                    break;
                }
            case Mode.Sell:
                {
                    msg = string.Format(NetTable.GetUITxt("bag_gem_sell"), gemName);

                    if (nowType == Type.Gem)
                    {
                        callback = delegate ()
                        {
                            OnSendSell(gemName);
                        };
                    }
                    else if (nowType == Type.CoupleMaterial)
                    {
                        callback = delegate ()
                        {
                            OnSendSellRingMt(gemName);
                        };
                    }
                    else if (nowType == Type.Ticket)
                    {
                        callback = delegate ()
                        {
                            OnSendSellTicket(gemName);
                        };
                    }

                    break;
                }
        }

        // The chosen request is sent only from the alert's callback.
        UISceneController.Instance.ShowAlertBox(param.SetContents(msg), callback);
    }

    /// <summary>
    /// Update BTN enabled
    /// </summary>
    /// <param name="bEnable">If true : Active</param>
    private void UpdateActionBtn(bool bEnable)
    {
        // Updates both action buttons together, so whichever one is visible reflects the same
        // state.
        btnAction.enabled = bEnable;
        imgAction.sprite = (SprRefer.Instance.GetButtonBg(bEnable ? SprRefer.BUTTON_BG.BLUE : SprRefer.BUTTON_BG.GRAY));

        // The cost text, its type label and its icon are greyed together with the button.
        txtCost.color = txtCostType.color = imgCost.color = (bEnable ? Color.white : Color.gray);

        btnCube.enabled = bEnable;
        btnCube.GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg(bEnable ? SprRefer.BUTTON_BG.BLUE : SprRefer.BUTTON_BG.GRAY); ;
    }

    /// <summary>
    /// Send Sell Ticket
    /// </summary>
    private void OnSendSellTicket(string pName)
    {
        // Sends the selected ticket count; the result handler shows earnings computed locally from
        // count × unit price.
        NetManager.SellTicket(originKey, modifyCount, delegate() {
            string msg = string.Format(NetTable.GetUITxt("bag_gem_sell_complete"),
                pName, modifyCount * originValue);

            UISceneController.Instance.ShowAlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContents(msg));
            // Closes the popup right after queuing the success alert.
            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        });
    }

    /// <summary>
    /// Send Sell
    /// </summary>
    private void OnSendSell(string pGemName)
    {
        // Shows the network loader; the response handler hides it on both success and failure.
        UISceneController.Instance.TCPLoader(true);

        // The sell request takes a list, here holding one entry with the key and count.
        ParamGem paramGem = new ParamGem(this.originKey, this.modifyCount);
        List<ParamGem> gemList = new List<ParamGem>();

        gemList.Add(paramGem);

        NetManager.SellGem(gemList, delegate (NetManager.ErrorCode errCode) {
            if (errCode == NetManager.ErrorCode.NONE)
            {
                // Earnings are computed on the client as count × unit value, not read from the
                // response.
                string msg = string.Format(NetTable.GetUITxt("bag_gem_sell_complete"),
                    pGemName,
                    modifyCount * originValue);

                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                    AlertBox.AlertType.CONFIRM,
                    new UnityEngine.Vector2(700f, 400f),
                    msg,
                    32,
                    "message_btn_confirm",
                    "message_btn_cancel"));

                // Profile and bag are refreshed so currency and inventory match the sale.
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_BAG, false);
                SingletonWithMono<PopupManager>.Instance.ClosePopup();
            }
            else
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                    AlertBox.AlertType.CONFIRM,
                    new UnityEngine.Vector2(700f, 400f),
                    NetTable.GetSystemTxt(errCode.ToString()),
                    32,
                    "message_btn_confirm",
                    "message_btn_cancel"));
            }

            UISceneController.Instance.TCPLoader(false);
        });
    }

    /// <summary>
    /// Send Sell Ring Mt
    /// </summary>
    private void OnSendSellRingMt(string pName)
    {
        UISceneController.Instance.TCPLoader(true);

        NetManager.ReqSellCoupleItem(originKey, modifyCount, delegate (NetManager.ErrorCode pErrCode, SellCoupleItemInfo pData) {
            // Loader is hidden first, before any alert is shown.
            UISceneController.Instance.TCPLoader(false);

            switch (pErrCode)
            {
                case NetManager.ErrorCode.NONE:
                    {
                        string msg = string.Format(NetTable.GetUITxt("bag_gem_sell_complete"),
                           pName,
                           modifyCount * originValue);

                        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                           AlertBox.AlertType.CONFIRM,
                           new UnityEngine.Vector2(700f, 400f),
                           msg,
                           32,
                           "message_btn_confirm",
                           "message_btn_cancel"));

                        // Only the profile is refreshed here; the bag refresh is not dispatched on
                        // this path.
                        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                        SingletonWithMono<PopupManager>.Instance.ClosePopup();
                    }
                    break;
                default:
                    {
                        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                            AlertBox.AlertType.CONFIRM,
                            new UnityEngine.Vector2(700f, 400f),
                            NetTable.GetSystemTxt(pErrCode.ToString()),
                            32,
                            "message_btn_confirm",
                            "message_btn_cancel"),
                            delegate(AlertBox.UserSelect pSelect)
                            {
                                // Follow-up actions run only when the player picks YES on the
                                // error alert.
                                if (pSelect != AlertBox.UserSelect.YES) return;

                                switch (pErrCode)
                                {
                                    // These codes close the popup and reload the couple storage
                                    // view.
                                    case NetManager.ErrorCode.ERROR_COUPLE_RING_06:
                                    case NetManager.ErrorCode.ERROR_COUPLE_RING_07:
                                    case NetManager.ErrorCode.ERROR_COUPLE_RING_14:
                                        SingletonWithMono<PopupManager>.Instance.ClosePopup();
                                        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_COUPLE_INFO, MainUICouple.Category.STORAGE, false);
                                        break;
                                    // This code closes the popup and switches the couple view to
                                    // the NOT category.
                                    case NetManager.ErrorCode.ERROR_COUPLE_NOT_4:
                                        SingletonWithMono<PopupManager>.Instance.ClosePopup();
                                        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_COUPLE_INFO, MainUICouple.Category.NOT);
                                        break;
                                }
                            });
                    }
                    break;
            }
        });
    }

    /// <summary>
    /// Send Upgrade Ring Mt
    /// </summary>
    private void OnSendUpgradeRingMt(string pName)
    {
        // Sends a couple material upgrade; the request is only sent when the key ends in a digit.
        int number;

        if(!int.TryParse(originKey.Substring(originKey.Length - 1, 1), out number))
        {
            return;
        }

        UISceneController.Instance.TCPLoader(true);

        // Sends the source key, the currency name, the total cost (unit cost × count) and the
        // count.
        NetManager.ReqUpgradeCoupleItem(
            originKey, 
            UIHelper.Money.dn.ToString(),
            upgradeCpItemCost * modifyCount, 
            modifyCount, delegate (NetManager.ErrorCode pErrCode, UpgradeCoupleItemInfo pData)
            {
                UISceneController.Instance.TCPLoader(false);

                switch (pErrCode)
                {
                    case NetManager.ErrorCode.NONE:
                        {
                            // Builds the reward entry shown after the effect: the next-level item
                            // in the upgraded amount.
                            ObtainObj pTargetObtain = new ObtainObj();
                            pTargetObtain.type = UIHelper.ObtainType.ringmt.ToString();
                            pTargetObtain.id = upgradeCpItem.couple_item_id;
                            pTargetObtain.qty_days = modifyCount;


                            // The effect closes this popup and later opens the reward popup.
                            EffectAnimation(pTargetObtain);
                        }
                        break;
                    default:
                        {
                            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                                AlertBox.AlertType.CONFIRM,
                                new UnityEngine.Vector2(700f, 400f),
                                NetTable.GetSystemTxt(pErrCode.ToString()),
                                32,
                                "message_btn_confirm",
                                "message_btn_cancel"),
                                delegate(AlertBox.UserSelect pSelect)
                                {
                                    if (pSelect != AlertBox.UserSelect.YES) return;

                                    switch (pErrCode)
                                    {
                                        // These codes close the popup and reload the couple
                                        // storage view, like the sell error path.
                                        case NetManager.ErrorCode.ERROR_COUPLE_RING_02:
                                        case NetManager.ErrorCode.ERROR_COUPLE_RING_03:
                                        case NetManager.ErrorCode.ERROR_COUPLE_RING_04:
                                        case NetManager.ErrorCode.ERROR_COUPLE_RING_05:
                                        case NetManager.ErrorCode.ERROR_COUPLE_RING_13:
                                            SingletonWithMono<PopupManager>.Instance.ClosePopup();
                                            CustomEventManager.DispatchEvent(CustomEvt.REFRESH_COUPLE_INFO, MainUICouple.Category.STORAGE, false);
                                            break;
                                        // This code closes the popup and switches the couple view
                                        // to the NOT category.
                                        case NetManager.ErrorCode.ERROR_COUPLE_NOT_3:
                                            SingletonWithMono<PopupManager>.Instance.ClosePopup();
                                            CustomEventManager.DispatchEvent(CustomEvt.REFRESH_COUPLE_INFO, MainUICouple.Category.NOT);
                                            break;
                                    }
                                });
                        }
                        break;
                }
            });
    }

    /// <summary>
    /// Plays the exchange effect, then shows the obtained item and refreshes bag, profile and
    /// couple views.
    /// </summary>
    private void EffectAnimation(ObtainObj pTargetObtain)
    {
        // Parented to the popup's parent, not the popup, and stretched with zero offsets to fill
        // it.
        GameObject effectObj = Instantiate(prefabExchange, Vector2.zero, Quaternion.identity);
        effectObj.transform.SetParent(transform.parent);
        effectObj.transform.localScale = Vector3.one;

        RectTransform rTransform = effectObj.GetComponent<RectTransform>();
        rTransform.anchoredPosition = Vector3.zero;
        rTransform.offsetMin = Vector2.zero;
        rTransform.offsetMax = Vector2.zero;

        // The popup closes before the effect starts; the effect's delegate keeps working from
        // captured values.
        SingletonWithMono<PopupManager>.Instance.ClosePopup();

        GemExchangeEffect exchangeEffect = effectObj.GetComponent<GemExchangeEffect>();
        // The effect shows the consumed item; its finish callback opens the reward popup.
        exchangeEffect.InitGemData(this.originType, this.originKey, delegate {
            PopGetItem getItem = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopGetItem>();

            List<ObtainObj> pTargetObtainList = new List<ObtainObj>();
            pTargetObtainList.Add(pTargetObtain);

            getItem.Set3DItem(pTargetObtainList, true);
            // The refresh events are sent only after the player finishes the reward popup.
            getItem.SetCompleteListener(delegate {
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_BAG, false);
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_COUPLE_INFO, MainUICouple.Category.STORAGE, false);
            });
        });
    }

    /// <summary>
    /// Send Upgrade Gem
    /// </summary>
    private void OnSendUpgrade()
    {
        UISceneController.Instance.TCPLoader(true);

        // The request names the target (next-level) gem and the number of upgrades, not the source
        // gem.
        NetManager.ExchangeGem(upgradeGem.gem_key, modifyCount, delegate (NetManager.ErrorCode errCode) {
            if (errCode == NetManager.ErrorCode.NONE)
            {
                ObtainObj pTargetObtain = new ObtainObj();
                pTargetObtain.type = UIHelper.ObtainType.gem.ToString();
                pTargetObtain.id = upgradeGem.gem_key;
                pTargetObtain.qty_days = modifyCount;

                EffectAnimation(pTargetObtain);
            }
            else
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                    AlertBox.AlertType.CONFIRM,
                    new UnityEngine.Vector2(700f, 400f),
                    NetTable.GetSystemTxt(errCode.ToString()),
                    32,
                    "message_btn_confirm",
                    "message_btn_cancel"));
            }

            // Loader is hidden after either outcome.
            UISceneController.Instance.TCPLoader(false);
        });
    }

    /// <summary>
    /// Get NextLevel Gem
    /// </summary>
    /// <param name="gemKey"></param>
    public static GemParam GetNextLevelGem(string gemKey)
    {
        string gemStr = gemKey.Substring(0, 1);

        List<GemParam> findResult = new List<GemParam>();

        for (int i = 0; i < NetTable.gemParamList.Count; i++)
        {
            GemParam pGem = NetTable.gemParamList[i];

            if (pGem.gem_key.Contains(gemStr))
            {
                findResult.Add(pGem);
            }
        }

        findResult.Sort(delegate (GemParam x, GemParam y)
        {
            return string.Compare(x.gem_key, y.gem_key);
        });

        // Stops one short of the end, so the last key has no next level.
        for (int i = 0; i < findResult.Count - 1; i++)
        {
            if (findResult[i].gem_key.Equals(gemKey))
            {
                return findResult[i + 1];
            }
        }

        return null;
    }

    /// <summary>
    /// Get next level Couple Item.
    /// </summary>
    /// <param name="coupleItemKey"></param>
    public static CoupleItemStoreParam GetNextLevelCoupleItem(string coupleItemKey, out int upgradeValue)
    {
        List<CoupleItemStoreParam> coupleItemParamList;

        string tempStr = Regex.Replace(coupleItemKey, @"[0-9]", string.Empty);

        coupleItemParamList = NetTable.GetCoupleItemStoreParamList(tempStr);

        // Sorts the list returned by the table lookup in place.
        coupleItemParamList.Sort( delegate(CoupleItemStoreParam x, CoupleItemStoreParam y)
        {
            return string.Compare(x.couple_item_id, y.couple_item_id);
        });

        for(int i = 0; i < coupleItemParamList.Count; ++i)
        {
            // The last item has no next level, so the search ends before it.
            if(i >= coupleItemParamList.Count - 1)
            {
                break;
            }
            if(coupleItemParamList[i].couple_item_id.Equals(coupleItemKey))
            {
                upgradeValue = coupleItemParamList[i].upgrade_cost;
                return coupleItemParamList[i + 1];
            }
        }

        upgradeValue = 0;

        return null;
    }

    /// <summary>
    /// Upgrade exchanges items for the next level; Sell covers selling and the cube count choice.
    /// </summary>
    public enum Mode
    {
        Upgrade,
        Sell
    }

    /// <summary>
    /// Cube is only handled in sell mode and uses the callback button instead of a server request.
    /// </summary>
    public enum Type
    {
        Gem,
        Cube,
        Ticket,
        CoupleMaterial
    }

    /// <summary>
    /// Receives the original key and the chosen count from the cube button.
    /// </summary>
    public delegate void OnResultCallback(string pKey, int pCount);
}
