/*
 * Builds the bag list from coupons and costume items, both wrapped as CouponItem so they share
 * item_id, expire_dt and an obtain type. SetCondition gathers and sorts the coupons, appends the
 * costume items, drops expired entries and pads with nulls to whole rows. It then builds or
 * refreshes the grid, whose cells are filled by OnUpdateItemControll.
 */
using GameLib;
using static GameLib.NetData;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ExtendScrollBagItem : ScrollLimitedController
{
    public class CouponItem : CostumeItem
    {
        public GameLib.UIHelper.ObtainType obtainType;

        public CouponItem(CostumeItem pCostumeItem)
        {
            item_id = pCostumeItem.item_id;
            expire_dt = pCostumeItem.expire_dt;
            obtainType = GameLib.UIHelper.ObtainType.item;
        }

        /// <summary>
        /// For coupons, possession_dt serves as the expiry that SetCondition filters on.
        /// </summary>
        public CouponItem(Coupon pCoupon)
        {
            item_id = pCoupon.coupon_id;
            expire_dt = pCoupon.possession_dt;
            obtainType = GameLib.UIHelper.ObtainType.coupon;
        }
    }

    public delegate void OnSelectItemCallback(string pItem, GameLib.UIHelper.ObtainType pObtainType);

    private OnSelectItemCallback onSelectItemCallback;
    private List<CouponItem> nowShowList = null;

    #region Request Callback

    public void SetCondition(OnSelectItemCallback pCallback)
    {
        onSelectItemCallback = pCallback;

        nowShowList = new List<CouponItem>();

        List<Coupon> nCouponList = new List<Coupon>(NetManager.invenCoupon);
        // Orders coupons by reg_dt ascending. The inventory is copied first, so the shared list is
        // not reordered.
        nCouponList.Sort((x, y) => {
            if (x.reg_dt.CompareTo(y.reg_dt) != 0)
            {
                return x.reg_dt.CompareTo(y.reg_dt);
            }
            else{
                return 0;
            }
        });

        for (int i = 0; i < nCouponList.Count; i++)
        {
            nowShowList.Add(new CouponItem(nCouponList[i]));
        }

        for (int k = 0; k < NetManager.invenCostume.ItemsList.Count; k++)
        {
            nowShowList.Add(new CouponItem(NetManager.invenCostume.ItemsList[k]));
        }

        // Runs after both sources are merged, so any entry whose expiry is before server time is
        // dropped, whether coupon or costume.
        nowShowList.RemoveAll(x => x.expire_dt < NetManager.ServerTime);

        AddEmptySlot();

        gridMaxAmount = nowShowList.Count;

        if (isCompleteGridLoad)
        {
            UpdateItems();
        }
        else
        {
            Init();
        }
    }

    private void AddEmptySlot()
    {
        int delta = 0;

        // An empty list still gets one full row of empty cells. Otherwise the last row is filled,
        // e.g. 7 items with gridMaxRow 4 get 1 null, making 8.
        if (nowShowList.Count <= 0)
        {
            delta = gridMaxRow;
        }
        else
        {
            if (nowShowList.Count % gridMaxRow > 0)
            {
                delta = gridMaxRow - (nowShowList.Count % gridMaxRow);
            }
        }

        for (int i = 0; i < delta; ++i)
        {
            nowShowList.Add(null);
        }
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        BagItemSlot item = obj.GetComponent<BagItemSlot>();
        // The entry may be null padding, and the listener is set again on every update.
        item.OnUpdate(nowShowList[itemIdx]);
        item.SetListener(onSelectItemCallback);
    }
    #endregion
}
