/*
 * Filters the player's coupon inventory down to the coupons that fit the current purchase, then
 * feeds them to a limited scroll grid of ItemCoupon slots. One of the three SetCondition overloads
 * must be called first. Each overload stores the selection callback and, for costume or deco
 * purchases, the shop item and a dictionary of item keys to assigned coupon sequence numbers. It
 * then runs UpdateCommon, which rebuilds couponList and the grid count. OnUpdateItemControll later
 * reads couponList, the stored shop parameters and the dictionary for each visible slot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
public class ExtendScrollUseCoupon : ScrollLimitedController
{
    public ToggleGroup toggleGroup;

    /// <summary>
    /// Filtered and sorted copy of the inventory, indexed directly by the grid's item index.
    /// </summary>
    List<GameLib.NetData.Coupon> couponList;
    PopItemBuy.OnSelectCouponCallback callback;

    GameLib.ShopHelper.CostumeShopParam itemParam;
    GameLib.DecoShopParam decoParam;
    /// <summary>
    /// Maps an item key to a coupon_seq; it must be non-null whenever itemParam or decoParam is
    /// set, because OnUpdateItemControll reads it without a null check.
    /// </summary>
    Dictionary<string, int> couponDicList;

    /// <summary>
    /// その他の購入で使用
    /// </summary>
    /// <param name="pPriceType"></param>
    /// <param name="pCallback"></param>
    public void SetCondition(GameLib.ShopHelper.PriceType pPriceType, PopItemBuy.OnSelectCouponCallback pCallback)
    {
        decoParam = null;
        itemParam = null;
        couponDicList = null;
        callback = pCallback;
        UpdateCommon(pPriceType);
    }

    /// <summary>
    /// 의상 상점에서 사용
    /// </summary>
    /// <param name="pPriceType"></param>
    /// <param name="pCallback"></param>
    /// <param name="pItemParam"></param>
    /// <param name="pCouponDicList"></param>
    public void SetCondition(GameLib.ShopHelper.PriceType pPriceType, GameLib.ShopHelper.CostumeShopParam pItemParam, Dictionary<string, int> pCouponDicList, PopItemBuy.OnSelectCouponCallback pCallback)
    {
        decoParam = null;
        callback = pCallback;
        itemParam = pItemParam;
        couponDicList = pCouponDicList;
        UpdateCommon(pPriceType);
    }

    /// <summary>
    /// 데코 상점에서 사용
    /// </summary>
    /// <param name="pDecoShopParam"></param>
    /// <param name="pCouponDicList"></param>
    /// <param name="pCallback"></param>
    public void SetCondition(GameLib.DecoShopParam pDecoShopParam, Dictionary<string, int> pCouponDicList, PopItemBuy.OnSelectCouponCallback pCallback)
    {
        itemParam = null;
        callback = pCallback;
        decoParam = pDecoShopParam;
        couponDicList = pCouponDicList;
        // Deco purchases always filter as Normal price with the deco flag, so only DECO-type
        // coupons survive.
        UpdateCommon(GameLib.ShopHelper.PriceType.Normal, true);
    }

    void UpdateCommon(GameLib.ShopHelper.PriceType pPriceType, bool pDecoShop = false)
    {
        // 設定済みを解除
        foreach (var tog in toggleGroup.ActiveToggles())
        {
            // Listeners are stripped before the toggles are switched off, so clearing the group
            // does not invoke the previous selection handlers.
            tog.onValueChanged.RemoveAllListeners();
        }

        toggleGroup.SetAllTogglesOff();

        // 보유한 쿠폰
        couponList = new List<GameLib.NetData.Coupon>(GameLib.NetManager.invenCoupon);

        // ブランド商品で使用できない商品を除外する
        couponList.RemoveAll(x =>
        {
            // A true value removes the coupon. It stays true for coupons with no type and for
            // price types other than Brand and Normal, so those coupons are always dropped. For
            // example, a COSTUME coupon at Normal price outside the deco shop gives false and is
            // kept.
            bool canWear = true;
            var type = GameLib.UIHelper.GetCouponType(x.coupon_id);
            if (type != null)
            {
                // コネ、ブランド商品で使用できないクーポンをすべて除く（両立はNG）
                if (pPriceType == GameLib.ShopHelper.PriceType.Brand)
                {
                    canWear = !type.Equals(GameLib.UIHelper.CouponType.LUXURY);
                }
                // コネ、ブランド商品なのにLUXURYである場合タオル帽子でも使用できない
                else if (pPriceType == GameLib.ShopHelper.PriceType.Normal)
                {
                    // デコクーポン、衣装クーポンであれば表示する
                    if (pDecoShop)
                    {
                        canWear = !type.Equals(GameLib.UIHelper.CouponType.DECO);
                    }
                    else
                    {
                        canWear = !type.Equals(GameLib.UIHelper.CouponType.COSTUME);
                    }
                }
            }

            // 期限が切れていれば使用できない
            return x.possession_dt < GameLib.NetManager.ServerTime ? true : canWear;
        });
        // 獲得時間が古い順
        couponList.Sort((x, y) => x.possession_dt.CompareTo(y.possession_dt) != 0 ? x.possession_dt.CompareTo(y.possession_dt) : 0);

        gridMaxAmount = couponList.Count;

        // Once the grid has loaded, the existing slots are refreshed; before that, the grid is
        // initialised instead.
        if (isCompleteGridLoad)
        {
            UpdateItems();
        }
        else
        {
            Init();
        }
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        var itemCoupon = obj.GetComponentInChildren<ItemCoupon>();

        // All slots share one group, so selecting a coupon turns off the others.
        itemCoupon.togCoupon.group = toggleGroup;
        {
            // 事前登録を解除
            itemCoupon.RemoveTogListeners();

            // 衣装購入での購入
            if (itemParam != null || decoParam != null)
            {
                // Uses deco_id when buying decos, otherwise the costume itemID.
                var key = itemParam == null ? decoParam.deco_id : itemParam.itemID;

                // 購入可能リストに現在のクーポンがあるか
                // コンテナ内のクーポン
                if (couponDicList.ContainsValue(couponList[itemIdx].coupon_seq))
                {
                    // 現在の衣装に適用されているか
                    var useCoupon =
                        couponDicList.ContainsKey(key) ?
                        couponDicList[key].Equals(couponList[itemIdx].coupon_seq) : false;
                    itemCoupon.UseToggle(useCoupon);
                    itemCoupon.UpdateToggle(useCoupon);
                }
                // コンテナ外のクーポン
                else
                {
                    // An unassigned coupon stays usable but starts switched off.
                    itemCoupon.UseToggle(true);
                    itemCoupon.UpdateToggle(false);
                }
            }
            // その他での購入
            else
            {
                // Without shop parameters, the toggle's on/off state is left as it was.
                itemCoupon.UseToggle(true);
            }
        }

        itemCoupon.UpdateSlot(couponList[itemIdx], callback);
    }
}
