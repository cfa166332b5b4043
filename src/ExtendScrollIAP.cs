/*
 * Fills a limited scroll grid with cash products and buys them in-app. SetCondition must run
 * first: it keeps the UIStore, builds rows by matching the player's own received products to
 * price-table rows, sizes the grid and calls Init. Each row update binds an ItemIAPCash to its row
 * and routes its purchase request to DoIAP. DoIAP's completion callback clears the bought row's
 * twice flag and refreshes the currency and VIP display.
 */
using System;
using UnityEngine;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

using GameLib;
using static GameLib.NetData;

public class ExtendScrollIAP : ScrollLimitedController
{

    //-----------------------------------------------------------------------------------
    // < variables >

    static readonly int OWN = 0; // me

    UIStore _ctrl;
    /// <summary>
    /// Rows shown in the grid; a row's position in this list is the item index passed to
    /// OnUpdateItemControll.
    /// </summary>
    List<ExchangeParam> _iapProducts = new List<ExchangeParam>();


    //-----------------------------------------------------------------------------------
    // < methods >

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetCondition(List<IAP_Product> pList, UIStore pCtrl)
    {
        _ctrl = pCtrl;

        // The type key is UIHelper.Money.rb as text, so only table rows of that type can be
        // matched.
        _iapProducts = GetIntergrationProducts(pList, UIHelper.Money.rb.ToString());
        gridMaxAmount = _iapProducts.Count;

        Init(true, null);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnUpdateItemControll(Int32 itemIdx, GameObject obj)
    {
        ItemIAPCash ctrl = obj.GetComponentInChildren<ItemIAPCash>();

        ctrl.Index = itemIdx;
        ctrl.OnUpdate(_iapProducts[itemIdx]);
        // The listener is rebound on each update, so a reused row object calls this controller.
        ctrl.SetListenner(new ItemIAPCash.OnCallbackRequestPurchase(this.OnSelectIAP_ITEM));
    }

    // UI event
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSelectIAP_ITEM(BuildConfiguration.StoreType pStore, string pProductID, float pPrice, Action pFun)
    {
        // Buys straight away with no confirmation; passing -1 as the recipient makes the
        // completion callback search for the row with a positive price.
        DoIAP(pStore, pProductID, -1, pPrice, pFun);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void DoIAP(BuildConfiguration.StoreType pStore, string pProductID, Int64 pReciveUserSeq, float pPrice, Action pFun)
    {
        // Registered before the purchase starts below; it receives the old and new VIP levels and
        // the real and bonus amounts.
        _ctrl.iapModule.SetIAPObsanorCompleteListener(delegate(Int32 rNowVipLev, Int32 rChgVipLev, Int32 rReal, Int32 rBonus)
        {
            if (pFun != null)
            {
                Int32 k = -1;
                // twice이벤트가 있으면 지워진다.
                if (pReciveUserSeq > 0)
                {
                    // 일부 캐쉬에 이벤트를 걸어서 1회만 얻을 수 있게 한다.
                    for (Int32 i = 0; i < _iapProducts.Count; i++)
                    {
                        if (_iapProducts[i].store_prod_id.Equals(pProductID) && _iapProducts[i].price < 0)
                        {
                            k = i;
                            break;
                        }
                    }
                }
                else
                {
                    // 156 v1.3 Cash 지급 수정
                    for (Int32 i = 0; i < _iapProducts.Count; i++)
                    {
                        if (_iapProducts[i].store_prod_id.Equals(pProductID) && _iapProducts[i].price > 0)
                        {
                            k = i;
                            break;
                        }
                    }
                }

                if (k > -1)
                {
                    // The row is changed in place, and pFun is called only after this.
                    _iapProducts[k].twice = 0;
                }

                pFun();
            }

            _ctrl.assetsInfo.UpdateHolder(rReal, rBonus);

            // VIP 레벨 업이 되었습니다.
            if (!rNowVipLev.Equals(rChgVipLev))
            {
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
            // Skips products whose gift value isn't OWN (0).
            if (pList[i].gift.Equals(OWN) == false)
            {
                continue;
            }

            ExchangeParam srcItem = null;
            for (Int32 j = 0; j < rList.Count; j++)
            {
                // The first table row with the same prod_id and a positive price wins; of rows
                // priced -1 and 4.99, the 4.99 row is taken.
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

            // Values are written onto the matched table object itself. Two received products with
            // one prod_id resolve to the same object, which is added twice and holds the later
            // product's values.
            srcItem.amount = pList[i].base_ruby;
            srcItem.amount_bonus = pList[i].bonus_ruby;
            srcItem.store_prod_id = pList[i].store_prod_id;
            srcItem.twice = pList[i].twice;
            //v1.3
            srcItem.fam_event = pList[i].fam_event;
            srcItem.rb_event = pList[i].rb_event;
            // Turns a remaining-seconds count into an absolute time: with prom_bonus_sec 3600 the
            // time is one hour after the current server time.
            srcItem.prom_bonus_time = NetManager.ServerTime.AddSeconds(pList[i].prom_bonus_sec);

            targetList.Add(srcItem);
        }

        return targetList;
    }
}
