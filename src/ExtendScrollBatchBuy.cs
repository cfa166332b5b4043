/*
 * Drives a scrolling grid of costumes for batch purchase, where picking a costume opens a coupon
 * row directly below its row. SetCondition stores the lists and flags and resets the selection, so
 * it must run before the grid fills any cells. SetSelectCondition is handed to every costume cell
 * as its select callback: it works out how many extra slots to insert, then refreshes or
 * initialises the grid. OnUpdateItemControll maps each grid index back to a costume index,
 * skipping the inserted slots. Coupons are found by looking up an item ID in the coupon
 * dictionary, then finding the inventory coupon with that sequence number.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExtendScrollBatchBuy : ScrollLimitedController
{
    PopBatchPurchase.OnExceptCallback onExceptCallback;

    /// <summary>
    /// Where the selected costume sits within its pair of cells, which decides how many slots are
    /// inserted and where the coupon slot goes.
    /// </summary>
    public enum CouponSlotCheck
    {
        NONE = 0,
        FIRST,
        SECOND,
        LAST_ODD
    }

    public enum SlotType
    {
        EMPTY = 0,
        COUPON,
        COSTUME
    }

    List<GameLib.ShopHelper.CostumeShopParam> showList;
    List<GameLib.ShopHelper.CostumeShopParam> exceptList;
    Dictionary<string, int> couponDinList;
    GameLib.UIHelper.Period buyPeriod;

    bool bGift;
    bool bRemoveMode;
    bool bLuxuryTag;
    bool bCostumTag;

    GameLib.ShopHelper.CostumeShopParam couponTargetParam;
    /// <summary>
    /// Grid index of the last selected costume; -1 until one is picked.
    /// </summary>
    int itemSlotIdx;
    /// <summary>
    /// Number of slots inserted after the selected row: 2, or 3 when the last costume stands alone
    /// in its row, and 0 when no row is open.
    /// </summary>
    int plusIdx;
    CouponSlotCheck couponSlotCheck;
    /// <summary>
    /// Grid index of the one inserted slot drawn as a coupon; always itemSlotIdx + 2.
    /// </summary>
    int targetCouponIdx;

    PopBatchPurchase.OnSelectCouponCallback callback;

    /// <summary>
    /// Costume cells updated since the last reset, searched by UpdatePriceSelectSlot; cleared on
    /// each SetCondition and each selection change.
    /// </summary>
    List<ItemBatchBuy> itemList = new List<ItemBatchBuy>();
    public void SetExceptListener(PopBatchPurchase.OnExceptCallback pCallback)
    {
        onExceptCallback = pCallback;
    }
    public void SetCondition(bool pRemoveMode, GameLib.UIHelper.Period pPeriod, bool pGift, List<GameLib.ShopHelper.CostumeShopParam> pEquip, List<GameLib.ShopHelper.CostumeShopParam> pExcept, Dictionary<string, int> pCouponDicList, PopBatchPurchase.OnSelectCouponCallback pCallback)
    {
        itemList.Clear();

        callback = pCallback;
        bGift = pGift;
        bRemoveMode = pRemoveMode;
        // True when the inventory holds at least one luxury coupon; it is passed to every cell
        // together with the costume flag below.
        bLuxuryTag = GameLib.NetManager.invenCoupon.Exists(pParam => { return GameLib.UIHelper.GetCouponType(pParam.coupon_id) == GameLib.UIHelper.CouponType.LUXURY; });
        bCostumTag = GameLib.NetManager.invenCoupon.Exists(pParam => { return GameLib.UIHelper.GetCouponType(pParam.coupon_id) == GameLib.UIHelper.CouponType.COSTUME; });
        buyPeriod = pPeriod;
        showList = pEquip;
        exceptList = pExcept;
        couponDinList = pCouponDicList;

        itemSlotIdx = -1;
        plusIdx = 0;
        couponSlotCheck = CouponSlotCheck.NONE;

        // No coupon row is open yet, so the grid holds one cell per costume.
        gridMaxAmount = showList.Count;
    }
    public void UpdatePeriod(GameLib.UIHelper.Period pPeriod)
    {
        buyPeriod = pPeriod;
        UpdateItems();
    }
    public void UpdateExceptList(List<GameLib.ShopHelper.CostumeShopParam> pExcept)
    {
        // The new list is read only when cells are next updated; this call does not refresh the
        // grid.
        exceptList = pExcept;
    }
    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        int showIdx = itemIdx;
        // Example: with item 0 selected as FIRST and plusIdx 2, grid index 4 shows costume 2,
        // while indices up to itemSlotIdx + plusIdx map straight through.
        if (couponSlotCheck != CouponSlotCheck.NONE && itemIdx > itemSlotIdx + plusIdx)
            showIdx = itemIdx - plusIdx;

        ItemBatchBuy bathItem = obj.GetComponentInChildren<ItemBatchBuy>();

        // The inserted range starts after couponIdx. For FIRST it skips the partner cell, so
        // selecting 0 gives slots 2 and 3. For SECOND it starts right after the item, so selecting
        // 1 gives 2 and 3. For LAST_ODD, selecting a lone last item 4 gives 5, 6 and 7.
        int couponIdx = itemSlotIdx + (couponSlotCheck == CouponSlotCheck.LAST_ODD || couponSlotCheck == CouponSlotCheck.SECOND ? 0 : 1);
        int maxidx = couponIdx + plusIdx;
        if(couponSlotCheck != CouponSlotCheck.NONE && itemIdx > couponIdx && itemIdx <= maxidx)
        {
            // Only targetCouponIdx gets the coupon picker; the other inserted slots stay empty,
            // and none of them go into itemList.
            bathItem.OnUpdate(couponTargetParam, (itemIdx == targetCouponIdx ? SlotType.COUPON : SlotType.EMPTY), couponDinList, callback);
            return;
        }

        itemList.Add(bathItem);

        string id = showList[showIdx].itemID;
        bool tagExpect = exceptList.Exists(x => x.itemID.Equals(id));

        bathItem.OnUpdate(GetCouponDicParam(showList[showIdx].itemID), showList[showIdx], bRemoveMode, buyPeriod, bGift, tagExpect, new bool[] { bLuxuryTag, bCostumTag }, showIdx, SlotType.COSTUME, SetSelectCondition, (pExcept, pID) => { if (onExceptCallback != null) { onExceptCallback(pExcept, pID); } });
    }
    public void UpdatePriceSelectSlot()
    {
        // Relies on itemSlotIdx and couponTargetParam from the latest selection; only the first
        // matching cell is repriced.
        for (int j = 0; j < itemList.Count; j++)
        {
            if (itemList[j].IsSameCustumShopParam(couponTargetParam) == true)
            {
                itemList[j].UpdateSalePrice(GetCouponDicParam(showList[itemSlotIdx].itemID));
                break;
            }
        }
    }

    private GameLib.NetData.Coupon GetCouponDicParam(string pShopParamId)
    {
        GameLib.NetData.Coupon resultCouponParam = null;

        // couponDinList maps an item ID to a coupon sequence number; the result is null when the
        // ID has no entry or no inventory coupon carries that number.
        bool isExists = couponDinList.ContainsKey(pShopParamId);
        if(isExists == true)
        {
            for(int i = 0; i < GameLib.NetManager.invenCoupon.Count ; i++)
            {
                if(GameLib.NetManager.invenCoupon[i].coupon_seq.Equals(couponDinList[pShopParamId]))
                {
                    resultCouponParam = GameLib.NetManager.invenCoupon[i];
                    break;
                }
            }
        }

        return resultCouponParam;
    }
    public int GetCouponDicSale(string pShopParamId)
    {
        GameLib.NetData.Coupon resultCouponParam = GetCouponDicParam(pShopParamId);
        // 0 when no coupon applies to the item.
        return (resultCouponParam != null ? resultCouponParam.GetCouponSaleRate() : 0);
    }
    public int GetCouponDicSeq(string pShopParamId)
    {
        GameLib.NetData.Coupon resultCouponParam = GetCouponDicParam(pShopParamId);
        return (resultCouponParam != null ? resultCouponParam.coupon_seq : 0);
    }

    void SetSelectCondition(GameLib.ShopHelper.CostumeShopParam pItemShopParam, int pItemIdx)
    {
        itemList.Clear();

        plusIdx = 0;
        // Picking the already selected costume closes the coupon row; plusIdx stays 0 from the
        // reset above.
        if (couponSlotCheck != CouponSlotCheck.NONE && itemSlotIdx == pItemIdx)
        {
            couponSlotCheck = CouponSlotCheck.NONE;
        }
        else if (pItemIdx % 2 != 0)
        {
            couponSlotCheck = CouponSlotCheck.SECOND;
            plusIdx = 2;
        }
        else if (showList.Count - 1 == pItemIdx)
        {
            couponSlotCheck = CouponSlotCheck.LAST_ODD;
            plusIdx = 3;
        }
        else
        {
            couponSlotCheck = CouponSlotCheck.FIRST;
            plusIdx = 2;
        }

        itemSlotIdx = pItemIdx;
        couponTargetParam = pItemShopParam;
        targetCouponIdx = itemSlotIdx + 2;

        // Example: with 5 costumes and the last one selected, the grid holds 8 cells.
        gridMaxAmount = showList.Count + plusIdx;
        // Until the grid has finished loading, a full Init is used instead of a refresh.
        if (isCompleteGridLoad == true)
        {
            UpdateItems();
        }
        else
        {
            Init(true, null);
        }
    }
}
