/*
 * Fills a limited scroll grid with package products and buys them after a confirmation.
 * SetCondition keeps the caller's product list, merges it with price-table rows into _iapProducts,
 * sizes the grid and calls Init. Each row update binds an ItemIAPPack to its table row and to the
 * received product with the same prod_id. A confirmed purchase goes to the IAP module. Its
 * completion callback raises the product's purchase count, redraws the grid and then updates the
 * VIP display.
 */
using System;
using UnityEngine;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

using GameLib;
using static GameLib.NetData;

public class ExtendScrollPackage : ScrollLimitedController
{
    //-----------------------------------------------------------------------------------
    // < variables >

    UIStore _ctrl;
    List<ExchangeParam> _iapProducts = new List<ExchangeParam>();
    /// <summary>
    /// This is the caller's list itself, so the purchase count written after a purchase lands on
    /// the caller's objects.
    /// </summary>
    List<IAP_Product> _reciveProducts;


    //-----------------------------------------------------------------------------------
    // < methods >

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetCondition(List<IAP_Product> pList, UIStore pCtrl)
    {
        _reciveProducts = pList;
        _ctrl = pCtrl;

        // Cleared first so that a repeated SetCondition replaces the rows.
        _iapProducts.Clear();
        // Goods type k picks the package rows from the price table for the current build store.
        _iapProducts.AddRange(GetIntergrationProducts(_reciveProducts, "k"));
        gridMaxAmount = _iapProducts.Count;

        Init(true, null);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnUpdateItemControll(Int32 itemIdx, GameObject obj)
    {
        ItemIAPPack ctrl = obj.GetComponentInChildren<ItemIAPPack>();
        ctrl.Index = itemIdx;

        // product stays null when no received product shares the row's prod_id.
        IAP_Product product = null;
        for (Int32 i = 0; i < _reciveProducts.Count; i++)
        {
            if (_reciveProducts[i].prod_id.Equals(_iapProducts[itemIdx].prod_id))
            {
                product = _reciveProducts[i];
                break;
            }
        }

        ctrl.OnUpdate(_iapProducts[itemIdx], product);
        ctrl.SetListenner(new ItemIAPPack.OnCallbackRequestPurchase(this.OnSelectIAP_ITEM), _ctrl.ShowMsgSmall);
    }

    // UI event
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSelectIAP_ITEM(BuildConfiguration.StoreType pStore, string pProductID, float pPrice, String pMsg)
    {
        // Only a YES in the 800 by 500 selectable alert starts the purchase.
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
        // Registered before the purchase starts below; the bought product is found by
        // store_prod_id.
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
                    // An unmatched product returns early, which also skips the VIP handling below.
                    return;
                }

                // Clamped at max_buy: with max_buy 3, a curr_buy of 2 becomes 3, and a curr_buy of
                // 3 stays 3.
                product.curr_buy = Mathf.Min(product.curr_buy + 1, product.max_buy); // 1회 증가
                // Row updates read _reciveProducts again, so the new count is shown.
                UpdateItems();
            }

            // VIP 레벨 업이 되었습니다.
            if (!rNowVipLev.Equals(rChgVipLev))
            {
                // Different levels mean a grade change to announce; equal levels only refresh the
                // VIP display.
                _ctrl.ShowVipGradeUp(rNowVipLev, rChgVipLev);
            }
            else
            {
                _ctrl.UpdateVIP();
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
            ExchangeParam srcItem = null;
            for (Int32 j = 0; j < rList.Count; j++)
            {
                // Each received product takes the first table row with its prod_id and a positive
                // price.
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
            srcItem.twice = pList[i].twice;
            srcItem.fam_event = pList[i].fam_event;
            // Unlike the monthly grid, remain_days isn't copied here; only the amount, id, twice
            // and event fields are.
            targetList.Add(srcItem);
        }

        return targetList;
    }
}
