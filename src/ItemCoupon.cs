/*
 * Shows one coupon as a toggle with its reward icon and forwards each toggle change, together with
 * the coupon, to a selection callback.
 */
using UnityEngine;
using UnityEngine.UI;

using GameLib;

using NetData = GameLib.NetData;

public class ItemCoupon : ScrollItem
{
    public Toggle togCoupon;
    public Image imgCoupon;
    public GameObject objDim;


    public void RemoveTogListeners()
    {
        togCoupon.onValueChanged.RemoveAllListeners();
    }

    /// <summary>
    /// Adds a listener without clearing earlier ones; RemoveTogListeners drops them before the slot
    /// is reused.
    /// </summary>
    public void UpdateSlot(NetData.Coupon pCouponData, PopItemBuy.OnSelectCouponCallback pCallback)
    {
        UpdateData(pCouponData);
        togCoupon.onValueChanged.AddListener((pActive)=>
        {
            if (pCallback != null)
            {
                pCallback(pCouponData, pActive);
            }
        });
    }

    public void UpdateToggle(bool pActive)
    {
        // Setting isOn raises onValueChanged when the value changes, so the selection callback
        // fires.
        togCoupon.isOn = pActive;
    }

    public void UseToggle(bool pActive)
    {
        // Disabling the toggle also shows the dim overlay.
        togCoupon.interactable = pActive;
        objDim.SetActive(!pActive);
    }

    public void UpdateData(NetData.Coupon pCouponData)
    {
        imgCoupon.sprite        = RewardHelper.GetRewardItemSprite(UIHelper.ObtainType.coupon, pCouponData.coupon_id, false);
    }
}
