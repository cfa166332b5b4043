/*
 * Shows one bag item with its icon, title and time left until expiry, and reports a click through
 * the callback set by SetListener. OnUpdate takes the icon and title from the item store table for
 * item types and from RewardHelper for any other type. UpdateRemainTime then turns expire_dt into
 * localized text and a badge sprite chosen by day count.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using System;

public class BagItemSlot : ScrollItem
{
    private ExtendScrollBagItem.OnSelectItemCallback onSelectCallback;

    public Button btnSelect;
    public GameObject objEmpty;
    public GameObject objSlot;
    public Image imgItem;
    public Image imgRemainBg;
    public Text txtTitle;
    public Text txtRemain;

    public void SetListener(ExtendScrollBagItem.OnSelectItemCallback pCallback)
    {
        onSelectCallback = pCallback;
    }

    public void OnUpdate(ExtendScrollBagItem.CouponItem pParam)
    {
        bool isItem = (pParam != null) ? true : false;
        objEmpty.SetActive(!isItem);
        objSlot.SetActive(isItem);

        // Cleared even for an empty slot, so a slot that becomes empty keeps no click handler from
        // its previous item.
        btnSelect.onClick.RemoveAllListeners();
        if (isItem)
        {
            if (pParam.obtainType == UIHelper.ObtainType.item)
            {
                ItemStoreParam param = NetTable.GetItemStoreParam(pParam.item_id);
                imgItem.sprite = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.item, param.thumb));
                txtTitle.text = NetTable.GetObjTxtTitle(param.item_id);
            }
            else
            {
                RewardData data = RewardHelper.GetRewardData(pParam.obtainType, pParam.item_id, null, false, RewardHelper.TEXT_TYPE.NONE);
                imgItem.sprite = data.sprRewardItem;
                txtTitle.text = data.strRewardName;
            }

            UpdateRemainTime(pParam.expire_dt);
            
            btnSelect.onClick.AddListener(() =>
            {
                if (onSelectCallback != null)
                    onSelectCallback(pParam.item_id, pParam.obtainType);
            });
        }
    }

    private void UpdateRemainTime(DateTime pExpireDt)
    {
        // An expiry on the same date as DateTime.MaxValue marks a permanent item, which gets its
        // own text and the sprite for -1.
        DateTime permanentDate = DateTime.MaxValue.Date;
        if(permanentDate.Equals(pExpireDt.Date))
        {
            txtRemain.text = NetTable.GetUITxt("store_costume_purchase_365");
            imgRemainBg.sprite = SprRefer.Instance.GetRemainDaySprites(-1);
            return;
        }

        TimeSpan deltaTime = pExpireDt - NetManager.ServerTime;
        float daysLeft = (float)deltaTime.TotalDays;

        if (daysLeft >= 1)
        {
            // Days are rounded to the nearest whole number, so 1.6 days left shows 2 and uses the
            // sprite for 2.
            int totalDays = Mathf.RoundToInt(daysLeft);
            txtRemain.text = string.Format(NetTable.GetUITxt("store_costume_period"), totalDays);
            imgRemainBg.sprite = SprRefer.Instance.GetRemainDaySprites(totalDays);
            return;
        }

        if (deltaTime.TotalHours >= 1)
        {
            // Uses the Hours component, so 5 hours 40 minutes left shows 5.
            txtRemain.text = string.Format(NetTable.GetUITxt("costume_period_time"), deltaTime.Hours);
        }

        if (deltaTime.TotalSeconds > 0 && deltaTime.TotalHours < 1)
        {
            txtRemain.text = string.Format(NetTable.GetUITxt("costume_period_minute"), deltaTime.Minutes);
        }

        // At or past expiry this replaces any text set above.
        if (deltaTime.TotalSeconds <= 0)
        {
            txtRemain.text = NetTable.GetUITxt("costume_period_over");
        }

        // Every case under one day, including an expired one, uses the sprite for 0.
        imgRemainBg.sprite = SprRefer.Instance.GetRemainDaySprites(0);
    }
}
