/*
 * Shows one limited-time offer whose product tiers depend on the purchase count buy_cnt. The panel
 * shows the offer's price, remaining time and counts, lists the tiered products in a scrolling
 * grid, and sends purchases. InitData stores the offer and binds the buttons; UpdateBaseInfo
 * refreshes the texts and restarts a countdown coroutine. UpdatePlusRewards resets the product
 * list, then UpdatePlusGrid searches for the tier that contains buy_cnt, fetching further pages
 * through OnPlusRequest and ReqPlusProductList until it finds one or a page comes back empty.
 * After a successful purchase, RefreshPlusProductList reloads page 1 and runs both update steps
 * again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;

public class UIPlusStore : MonoBehaviour
{
    /// <summary>
    /// OnPlusBuy invokes this with plus_id, store_prod_id and pay_qty, but only when store_prod_id
    /// is non-empty.
    /// </summary>
    public delegate void OnBuyCallback(string pPlusId, string pStoreProdId, int pPrice);
    /// <summary>
    /// ShowLoader calls this with true when a request starts and false when it finishes, so the
    /// owner controls the loading overlay.
    /// </summary>
    public delegate void OnPackageLoader(bool pIsActive);
    private OnBuyCallback               onBuyCallback;
    private UIPackage.OnShowObtainInfoCallback onShowObtainInfoCallback;
    private OnPackageLoader             onPackageLoaderCallback;
    /// <summary>
    /// X offset of the price text while the currency icon is visible; UpdateBaseInfo uses 0 when
    /// the icon is hidden.
    /// </summary>
    private static readonly int         PRICE_TXT_POS_X = 32;

    public GameObject   objRemainTime;
    public GameObject   objBuyCnt;
    public GameObject   objItemInfo;
    public GameObject   objItemInfoWithBasic;
    public GameObject   objRewardComplete;

    public Text         txtMyBuyCnt;
    public Text         txtRemainTime;
    public Text         txtRemainCnt;
    public Text         txtBuyPrice;
    
    public Button       btnBuy;
    public Button       btnInfo;
    public Image        imgBuyMonetary;

    public ExtendScrollPlusProductInfo plusGrid;
    public ExtendScrollPlusProductInfo plusGrid_s;
    [SerializeField] private RewardBase plusRewardBase = null;

    private PlusStoreInfo               plusStoreInfo = null;
    private ObtainObj                   basicProduct = null;
    private List<PlusProduct>           plusProductList = new List<PlusProduct>();
    private ExtendScrollPlusProductInfo nowGrid = null;
    private Coroutine                   coroutineRemainTime = null;
    private AlertBox                    alertBox = null;
    /// <summary>
    /// True when basicProduct has a type, an id and a positive qty_days; it picks plusGrid_s and
    /// the with-basic layout.
    /// </summary>
    private bool                        bExistBasicItem = false;
    /// <summary>
    /// bLastPage is set once a fetched page is empty; bWaitFoundSlot stays true while the grid has
    /// not yet located the tier holding buy_cnt.
    /// </summary>
    private bool                        bLastPage = false, bWaitFoundSlot = false;
    /// <summary>
    /// Last page whose items were appended; reset to 1 by UpdatePlusRewards and advanced only by
    /// non-empty pages.
    /// </summary>
    private int                         nowPage = 0;
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetListeners(OnBuyCallback pBuyCallback, UIPackage.OnShowObtainInfoCallback pShowObtainInfoCallback, OnPackageLoader pPackageLoaderCallback)
    {
        onBuyCallback = pBuyCallback;
        onShowObtainInfoCallback = pShowObtainInfoCallback;
        onPackageLoaderCallback = pPackageLoaderCallback;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnDisable()
    {
        // When the offer has ended and the player bought at least once, closing the panel asks for
        // badge state to be recomputed.
        if (plusStoreInfo != null && plusStoreInfo.to_dt <= NetManager.ServerTime && plusStoreInfo.my_buy_cnt > 0)
        {
            CustomEventManager.DispatchEvent(CustomEvt.UPDATE_BADGE_OBJECT);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void InitData(PlusStoreInfo pPlusStoreInfo, ObtainObj pBasicProduct, List<PlusProduct> pPlusList, AlertBox pAlertBox)
    {
        plusStoreInfo = pPlusStoreInfo;
        basicProduct = pBasicProduct;
        alertBox = pAlertBox;

        UpdateBaseInfo();
        UpdatePlusRewards(pPlusList);

        // Listeners are cleared first so repeated InitData calls don't stack duplicate handlers on
        // the same buttons.
        btnBuy.onClick.RemoveAllListeners();
        btnBuy.onClick.AddListener(OnPlusBuy);

        // Evaluated once here and captured by the info-button lambda; the button is shown only for
        // the ebox, wbox and sbox pay types.
        UIHelper.ObtainType basicProductType = UIHelper.ToEnumObtain(plusStoreInfo.pay_type);
        btnInfo.gameObject.SetActive(basicProductType == UIHelper.ObtainType.ebox || basicProductType == UIHelper.ObtainType.wbox || basicProductType == UIHelper.ObtainType.sbox);
        btnInfo.onClick.RemoveAllListeners();
        btnInfo.onClick.AddListener(delegate ()
        {
            if (onShowObtainInfoCallback != null)
            {
                onShowObtainInfoCallback(basicProductType, plusStoreInfo.pay_id);
            }
        });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateBaseInfo()
    {
        bool bFreeProduct = false;

        txtMyBuyCnt.text = string.Format(NetTable.GetUITxt("plusstore_number"), plusStoreInfo.my_buy_cnt, plusStoreInfo.buy_max_cnt);
        // Each call replaces the timer coroutine; RefreshPlusProductList calls this again after a
        // purchase.
        if (coroutineRemainTime != null)
        {
            StopCoroutine(coroutineRemainTime);
        }
        coroutineRemainTime = StartCoroutine(UpdateRemainTime(plusStoreInfo.to_dt));
        // A pay_type that maps to ObtainType.exception hides the currency icon and formats pay_qty
        // with the "common_android_price" text instead.
        bFreeProduct = UIHelper.ToEnumObtain(plusStoreInfo.pay_type) == UIHelper.ObtainType.exception;
        
        txtRemainCnt.text = string.Format(NetTable.GetUITxt("plusstore_number_01"), plusStoreInfo.buy_cnt);

        imgBuyMonetary.sprite           = bFreeProduct == false ? RewardHelper.GetRewardItemSprite(plusStoreInfo.pay_type, plusStoreInfo.pay_id) : null;
        imgBuyMonetary.gameObject.SetActive(bFreeProduct == false);
        txtBuyPrice.rectTransform.anchoredPosition      = new Vector2(bFreeProduct == false ? PRICE_TXT_POS_X : 0, 0);
        txtBuyPrice.text                = bFreeProduct == false ? string.Format(NetTable.GetUITxt("common_number3"), plusStoreInfo.pay_qty) : string.Format(NetTable.GetUITxt("common_android_price"), plusStoreInfo.pay_qty);

        // UpdateInactiveBuy only greys and disables; nothing in this class restores the color or
        // interactable state.
        if (plusStoreInfo.my_buy_cnt >= plusStoreInfo.buy_max_cnt)
        {
            UpdateInactiveBuy();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdatePlusRewards(List<PlusProduct> pList)
    {
        plusProductList.Clear();
        // Products are copied into plusProductList, so pages appended later don't alter the
        // caller's pList.
        pList.ListEvent((product) => { plusProductList.Add(product); });

        // For example, type "a", id "b" and qty_days 0 give false, so the plain layout is shown
        // and plusGrid is used.
        bExistBasicItem = (string.IsNullOrEmpty(basicProduct.type) || string.IsNullOrEmpty(basicProduct.id) || basicProduct.qty_days <= 0) == false;
        objItemInfo.SetActive(bExistBasicItem == false);
        objItemInfoWithBasic.SetActive(bExistBasicItem);
        if (bExistBasicItem == true)
        {
            plusRewardBase.UpdateReward(basicProduct.type, basicProduct.id, basicProduct.qty_days, null, true, true, RewardHelper.TEXT_TYPE.SUPRISE_STORE);
        }
        
        nowPage = 1;
        // The given list counts as page 1; if it is empty there is nothing further to fetch.
        bLastPage = pList.Count == 0;
        bWaitFoundSlot = true;

        UpdatePlusGrid();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnPlusRequest(bool bMoveNext)
    {
        // The grid calls this while scrolling; it fetches only when bMoveNext is true and more
        // pages may exist.
        if (bLastPage == true)
        {
            return;
        }

        if (bMoveNext == false)
        {
            return;
        }

        ReqPlusProductList(nowPage + 1);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ReqPlusProductList(int pReqPage)
    {
        ShowLoader(true);

        // The first argument is false here and true in RefreshPlusProductList.
        NetManager.ReqInqueryPlusProduct(false, pReqPage, (pErrCode, pPlusStoreInfo, pBasicProduct, pPlusList) =>
        {
            ShowLoader(false);

            if (pErrCode == NetManager.ErrorCode.ERROR_SUCCESS)
            {
                // A null list leaves all state as it was; the loader is already hidden.
                if (pPlusList == null)
                {
                    return;
                }

                // An empty page ends paging; if the search is still pending, UpdatePlusGrid shows
                // whatever is loaded without a matching tier.
                bLastPage = pPlusList.Count == 0;
                if (bLastPage == true)
                {
                    if (bWaitFoundSlot == true)
                    {
                        UpdatePlusGrid();
                    }
                    return;
                }

                nowPage = pReqPage;

                // Each new page is sorted before it is appended; UpdatePlusGrid sorts the whole
                // list again anyway.
                pPlusList.Sort((x, y) => x.psl_seq.CompareTo(y.psl_seq));
                pPlusList.ListEvent((product) => { plusProductList.Add(product); });

                if (bWaitFoundSlot == true)
                {
                    UpdatePlusGrid();
                }
                else
                {
                    // Once the tier has been found, later pages only enlarge the existing grid,
                    // with no re-Init and no scroll jump.
                    nowGrid.gridMaxAmount = plusProductList.Count;
                    nowGrid.UpdateItems();
                }
            }
            else
            {
                ShowAlertBox(AlertBox.AlertType.CONFIRM, NetTable.GetSystemTxt(pErrCode.ToString()));
            }
        });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdatePlusGrid()
    {
        // Nothing was loaded and no more pages exist, so the grid is left untouched.
        if (bLastPage == true && plusProductList.Count == 0)
        {
            return;
        }

        // The search takes the first product whose range buy_fr..buy_to includes buy_cnt; for
        // example, with buy_cnt 7 and ranges 1-5 and 6-10, nowIdx becomes 1.
        int buyCnt = plusStoreInfo.buy_cnt, nowIdx = -1;
        if (bWaitFoundSlot == true)
        {
            for (int i = 0; i < plusProductList.Count; i++)
            {
                PlusProduct product = plusProductList[i];
                if (product.buy_fr <= buyCnt && product.buy_to >= buyCnt)
                {
                    nowIdx = i;
                    break;
                }
            }
        }

        // With a count of zero or less no tier search is needed, so the grid is built without
        // fetching more pages.
        if (buyCnt <= 0)
        {
            bWaitFoundSlot = false;
        }
        
        // No match yet and more pages remain, so the next page is requested; its callback
        // re-enters UpdatePlusGrid, and this repeats until a match or an empty page.
        if (bWaitFoundSlot == true && nowIdx < 0 && bLastPage == false)
        {
            OnPlusRequest(true);
            return;
        }

        plusProductList.Sort((x, y) => x.psl_seq.CompareTo(y.psl_seq));
        
        nowGrid = bExistBasicItem == false ? plusGrid : plusGrid_s;
        nowGrid.SetCondition(bExistBasicItem, plusStoreInfo.buy_cnt, plusProductList, onShowObtainInfoCallback);
        // Rebuilds the grid from the start and registers OnPlusRequest as its paging callback.
        nowGrid.Init(0, false, OnPlusRequest);

        if (nowIdx >= 0)
        {
            bWaitFoundSlot = false;

            // The grid scrolls to the matching tier only when the list holds more items than fit
            // in view.
            if (plusProductList.Count > nowGrid.gridMinViewAmount)
            {
                nowGrid.MoveGridItems(nowIdx, true);
            }
        }

        // Hides a loader that may have been left on by the paging requests.
        ShowLoader(false);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private IEnumerator UpdateRemainTime(DateTime expireDt)
    {
        // Each pass waits until the displayed value would next change, so the coroutine wakes
        // rarely while much time remains.
        float waitTick = 1f;
        TimeSpan expireTs;

        while (true)
        {
            // At expiry the buy button is greyed, the ended text is shown, the completion marker
            // appears if the player bought at least once, and the coroutine stops.
            if (NetManager.ServerTime >= expireDt)
            {
                UpdateInactiveBuy();
                txtRemainTime.text = NetTable.GetUITxt("plusstore_time_4");
                objRewardComplete.SetActive(plusStoreInfo.my_buy_cnt > 0);
                yield break;
            }
            
            waitTick = 1f;
            expireTs = expireDt - NetManager.ServerTime;

            if (expireTs.TotalDays > 1)
            {
                txtRemainTime.text = string.Format(NetTable.GetUITxt("plusstore_time_1"), expireTs.Days, expireTs.Hours);
                // For example, 2 days 5.25 hours left gives TotalHours 53.25 and a fraction of
                // 0.25, so the wait is 3600 - 900 = 2700 seconds, until the next whole hour.
                waitTick = 3600 - (((float)expireTs.TotalHours - (int)expireTs.TotalHours) * 3600);
            }
            else if (expireTs.TotalHours > 1)
            {
                txtRemainTime.text = string.Format(NetTable.GetUITxt("plusstore_time_2"), expireTs.Hours, expireTs.Minutes);
                // For example, TotalMinutes 90.5 waits 30 seconds, until the minute count drops.
                waitTick = 60 - (((float) expireTs.TotalMinutes - (int) expireTs.TotalMinutes) * 60);
            }
            else
            {
                // During the last minute the text shows 1 instead of 0.
                txtRemainTime.text = string.Format(NetTable.GetUITxt("plusstore_time_3"), expireTs.Minutes > 0 ? expireTs.Minutes : 1);
                waitTick = 1f;
            }

            yield return WaitSecond.Get(waitTick);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateInactiveBuy()
    {
        imgBuyMonetary.color = Color.gray;
        btnBuy.interactable = false;

        txtBuyPrice.color = Color.gray;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnPlusBuy()
    {
        // A non-empty store_prod_id hands the purchase to onBuyCallback, with no balance check or
        // confirmation here.
        if (string.IsNullOrEmpty(plusStoreInfo.store_prod_id) == false)
        {
            onBuyCallback?.Invoke(plusStoreInfo.plus_id, plusStoreInfo.store_prod_id, plusStoreInfo.pay_qty);
            return;
        }

        // pay_id is parsed as a Money value; when it matches no member, payObj is null and the
        // balance checks are skipped.
        object payObj = GameUtil.ConvertEnumObjectDefaultNull<UIHelper.Money>(plusStoreInfo.pay_id);
        // If the price exceeds the ruby (rb) or den (dn) balance, the charge popup for that
        // currency opens instead of a purchase.
        if (payObj != null && (UIHelper.Money)payObj == UIHelper.Money.rb && plusStoreInfo.pay_qty > NetManager.monetary.rb)
        {
            ShowChargePopup(true);
        }
        else if (payObj != null && (UIHelper.Money)payObj == UIHelper.Money.dn && plusStoreInfo.pay_qty > NetManager.monetary.dn)
        {
            ShowChargePopup(false);
        }
        else
        {
            // Only a confirmed choice sends the purchase; basicProduct's fields go with it.
            ShowAlertBox(AlertBox.AlertType.SELECTABLE, NetTable.GetUITxt("plusstore_00"), delegate ()
            {
                ShowLoader(true);
                NetManager.ReqPurchaseStoreProduct(plusStoreInfo.plus_id, basicProduct.type, basicProduct.id, basicProduct.qty_days, plusStoreInfo.pay_type, plusStoreInfo.pay_id, plusStoreInfo.pay_qty, (pErrCode) =>
                {
                    ShowLoader(false);

                    if (pErrCode == NetManager.ErrorCode.ERROR_SUCCESS)
                    {
                        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                        // After a success the profile is refreshed, and confirming the alert
                        // reloads page 1 through RefreshPlusProductList.
                        ShowAlertBox(AlertBox.AlertType.CONFIRM, NetTable.GetUITxt("plusstore_08"), RefreshPlusProductList);
                    }
                    else if (pErrCode == NetManager.ErrorCode.ERROR_PLUSSTORE_11)
                    {
                        // This error code is answered with the ruby charge popup rather than a
                        // text alert.
                        ShowChargePopup(true);
                    }
                    else
                    {
                        ShowAlertBox(AlertBox.AlertType.CONFIRM, NetTable.GetSystemTxt(pErrCode.ToString()));
                    }
                });
            });
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RefreshPlusProductList()
    {
        ShowLoader(true);
        // The reply replaces plusStoreInfo, but pBasicProduct is ignored, so basicProduct keeps
        // the value from InitData.
        NetManager.ReqInqueryPlusProduct(true, 1, (pErrCode, pPlusStoreInfo, pBasicProduct, pPlusList) =>
        {
            ShowLoader(false);

            if (pErrCode == NetManager.ErrorCode.ERROR_SUCCESS)
            {
                // A missing part of the reply returns early and keeps the previous offer and list.
                if (pPlusStoreInfo == null || pPlusList == null)
                    return;

                plusStoreInfo = pPlusStoreInfo;
                UpdateBaseInfo();
                UpdatePlusRewards(pPlusList);
            }
            else
            {
                ShowAlertBox(AlertBox.AlertType.CONFIRM, NetTable.GetSystemTxt(pErrCode.ToString()));
            }
        }
        );
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ShowAlertBox(AlertBox.AlertType pAlertType, string pMsg, Action pCallback = null)
    {
        // The callback runs only on Confirm; any other choice just closes the box.
        alertBox.DoCommand(AlertBox.Act.OPEN, new AlertBox.AlertParam(pAlertType, new Vector2(700.0f, 400.0f), pMsg, 32, "message_btn_confirm", "message_btn_cancel"),
            (pSelect) =>
            {
                switch(pSelect)
                {
                    case AlertBox.UserSelect.Confirm:
                        pCallback?.Invoke();
                        break;
                }
            });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ShowChargePopup(bool isRuby)
    {
        string txt = isRuby ? NetTable.GetUITxt("plusstore_01") : NetTable.GetUITxt("den_lack");
        UIStore.IAP iapType = isRuby ? UIStore.IAP.RUBY : UIStore.IAP.DEN;

        // Confirming opens the in-app store for the currency that was short.
        ShowAlertBox(AlertBox.AlertType.SELECTABLE, txt, () => UISceneController.Instance.SpwanStoreIAP(iapType));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ShowLoader(bool pIsActive)
    {
        // Without a registered listener, loader requests are silently ignored.
        if (onPackageLoaderCallback != null)
        {
            onPackageLoaderCallback(pIsActive);
        }
    }
}
