/*
 * Fills a limited scroll grid with monthly products (table type "m") and buys them after a
 * confirmation. SetCondition keeps the caller's product list, merges it with price-table rows into
 * _iapProducts, sizes the grid and calls Init. Each row update binds an ItemIAPMonthlyAmount to
 * its table row and to the received product with the same prod_id. It also routes the item's
 * purchase and info-popup requests back here. A confirmed purchase goes to the IAP module; on
 * completion the bought product's remain_days is set and the grid is redrawn.
 */
using System;
using UnityEngine;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

using GameLib;
using static GameLib.NetData;

public class ExtendScrollMonthlyAmount : ScrollLimitedController
{
    //-----------------------------------------------------------------------------------
    // < variables >

    UIStore _ctrl;
    List<ExchangeParam> _iapProducts = new List<ExchangeParam>();
    /// <summary>
    /// This is the caller's list itself, not a copy, so later writes to its products, such as
    /// remain_days, change the caller's objects too.
    /// </summary>
    List<IAP_Product> _reciveProducts;

    /// <summary>
    /// Outer handler for info popups; it may stay null, in which case requests are dropped.
    /// </summary>
    UIStore.OnCallbackOpenPopObtainInfo onOpenPopObtainInfoCallback;


    //-----------------------------------------------------------------------------------
    // < methods >

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetListenner(UIStore.OnCallbackOpenPopObtainInfo pCallback)
    {
        onOpenPopObtainInfoCallback = pCallback;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetCondition(List<IAP_Product> pList, UIStore pCtrl)
    {
        _reciveProducts = pList;
        _ctrl = pCtrl;

        // Cleared first so that calling SetCondition again replaces the rows instead of appending
        // to them.
        _iapProducts.Clear();
        _iapProducts.AddRange(GetIntergrationProducts(_reciveProducts, "m"));
        gridMaxAmount = _iapProducts.Count;

        Init(true, null);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnUpdateItemControll(Int32 itemIdx, GameObject obj)
    {
        ItemIAPMonthlyAmount ctrl = obj.GetComponentInChildren<ItemIAPMonthlyAmount>();
        ctrl.Index = itemIdx;

        IAP_Product product = null;
        // Linear search by prod_id; product stays null when no received product matches, and that
        // null is passed on to the item.
        for (Int32 i = 0; i < _reciveProducts.Count; i++)
        {
            if (_reciveProducts[i].prod_id.Equals(_iapProducts[itemIdx].prod_id))
            {
                product = _reciveProducts[i];
                break;
            }
        }

        ctrl.OnUpdate(_iapProducts[itemIdx], product);
        ctrl.SetListenner(new ItemIAPMonthlyAmount.OnCallbackRequestPurchase(this.OnSelectIAP_ITEM));
        ctrl.SetListenner(new UIStore.OnCallbackOpenPopObtainInfo(this._OnCallbackOpenPopObtainInfo));
    }


    // UI event
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSelectIAP_ITEM(BuildConfiguration.StoreType pStore, string pProductID, float pPrice, String pMsg)
    {
        // Opens a selectable 800 by 500 alert with the item's message; only a YES answer starts
        // the purchase, and any other answer does nothing.
        _ctrl.alert.DoCommand(AlertBox.Act.OPEN, new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(800, 500), pMsg), delegate(AlertBox.UserSelect pInputResult) 
        {
            if (pInputResult == AlertBox.UserSelect.YES)
            {
                DoIAP(pStore, pProductID, -1, pPrice);
            }
        });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void DoIAP(BuildConfiguration.StoreType pStore, string pProductID, Int64 pReciveUserSeq, float pPrice)
    {
        // Registered before the purchase starts below; it matches the bought product by
        // store_prod_id, not prod_id.
        _ctrl.iapModule.SetIAPObsanorCompleteListener(delegate(Int32 rNowVipLev, Int32 rChgVipLev, Int32 rReal, Int32 rBonus) 
        {
            // 프로모션이 이미 진행되었다.
            {
                IAP_Product product = null;
                for (Int32 i = 0; i < _reciveProducts.Count; i++)
                {
                    if (_reciveProducts[i].store_prod_id.Equals(pProductID))
                    {
                        product = _reciveProducts[i];
                        break;
                    }
                }

                if (product == null)
                {
                    // With no matching product, nothing changes and the grid isn't redrawn.
                    return;
                }

                product.remain_days = 29;
                // The redraw shows the new value because each row update looks up _reciveProducts
                // again.
                UpdateItems();
            }
        });

        _ctrl.iapModule.DoIAPObsanor(pStore, pProductID, pPrice, pReciveUserSeq, string.Empty);
    }

    [MethodImpl(MethodImplOptions.NoInlining)] // get replication list
    private List<ExchangeParam> GetIntergrationProducts(List<IAP_Product> pList, string pType)
    {
        Int32 store = (Int32)BuildConfiguration.BUILD_TARGET_STORE;
        List<ExchangeParam> targetList = new List<ExchangeParam>();
        List<ExchangeParam> rList = NetTable.GetExchangeParamList(pType, store);

        for (int i = 0; i < pList.Count; i++)
        {
            // Unlike the cash grid, products aren't filtered by gift; any product whose prod_id
            // has a positive-price row is kept.
            ExchangeParam srcItem = null;
            for (Int32 j = 0; j < rList.Count; j++)
            {
                if (rList[j].prod_id.Equals(pList[i].prod_id) && rList[j].price > 0)
                {
                    srcItem = rList[j];
                    break;
                }
            }

            // 테이블 데이터 중 일치된 것이 아니면 제외한다.
            if (srcItem == null)
            {
                continue;
            }

            srcItem.amount = pList[i].base_ruby;
            srcItem.amount_bonus = pList[i].bonus_ruby;
            srcItem.store_prod_id = pList[i].store_prod_id;
            srcItem.twice = pList[i].twice; // 156 v1.3 Cash 지급 수정
            //v1.3
            srcItem.fam_event = pList[i].fam_event;
            // remain_days is copied here only once; the completion callback updates the received
            // product, not this row.
            srcItem.remain_days = pList[i].remain_days;

            targetList.Add(srcItem);
        }

        return targetList;
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    void _OnCallbackOpenPopObtainInfo(string pProdID, ObtainObj[] pObtains)
    {
        if (onOpenPopObtainInfoCallback != null)
        {
            onOpenPopObtainInfoCallback.Invoke(pProdID, pObtains);
        }
    }
}
