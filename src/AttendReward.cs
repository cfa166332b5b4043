/*
 * Fills one attendance-reward cell with its day number, claimed state, optional VIP badge and
 * reward. UpdateItemInfo drives the rest: it calls UpdateBg, calls UpdateVipReward when a VIP
 * sprite is given, and passes the reward to RewardBase with two callbacks that report true or
 * false to the caller's popup callback. An optional last-attend sprite is applied after
 * RewardBase, so it replaces the reward icon that RewardBase set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GameLib;

public class AttendReward : UIBehaviour
{
    public delegate void OnPopObtainCheckCallBack(bool pActiveObtatin);

    public GameObject     objCheck;
    public Image          imgVip;
    public Image          bgNotCheck;
    public Image          bgCheck;
    public Image          bgVip;
    public Text           txtDays;

    public RewardBase rewardBase;

    /// <summary>
    /// Cancels LeanTween tweens on the check object so they stop when the cell is disabled.
    /// </summary>
    protected override void OnDisable()
    {
        if (gameObject != null && objCheck != null)
            LeanTween.cancel(objCheck);
    }

    public void UpdateItemSize(Vector2 pTargetSize)
    {
        rewardBase.imgReward.GetComponent<RectTransform>().sizeDelta = pTargetSize;
    }

    public void UpdateItemInfo(AttendParam param, bool bCheck, bool thisTime, OnPopObtainCheckCallBack pObtainPopCallback, Sprite sprVip = null, Sprite sprBonusLastAttend = null)
    {
        // The check mark appears only for a day claimed before the current one; a claimed current
        // day gets the claimed background but no check.
        objCheck.SetActive(bCheck && !thisTime);
        txtDays.text = param.days.ToString();
        UpdateBg(bCheck, thisTime);

        if(sprVip != null)
        {
            UpdateVipReward(sprVip);
        }

        rewardBase.UpdateReward(param,
            () =>
            {
                pObtainPopCallback(true);
            },
            () =>
            {
                pObtainPopCallback(false);
            }
        );

        if (sprBonusLastAttend != null)
            rewardBase.imgReward.sprite = sprBonusLastAttend;
    }

    void UpdateBg( bool bGet, bool thisTime )
    {
        bgCheck.gameObject.SetActive(bGet);
        bgNotCheck.gameObject.SetActive(!bGet);

        // Only a day that is claimed and not the current one (bGet true, thisTime false) turns
        // grey; every other combination stays white.
        bgCheck.color = (bGet && !thisTime) ? Color.gray : Color.white;
        rewardBase.imgReward.color = (bGet && !thisTime) ? Color.gray : Color.white;
        txtDays.color = (bGet && !thisTime) ? Color.gray : Color.white;
        rewardBase.txtRewardCount.color = (bGet && !thisTime) ? Color.gray : Color.white;
        
        // The VIP images are optional fields, so they are tinted only when assigned.
        if (imgVip != null)
            imgVip.color = (bGet && !thisTime) ? Color.gray : Color.white;

        if (bgVip != null)
            bgVip.color = (bGet && !thisTime) ? Color.gray : Color.white;
    }

    void UpdateVipReward(Sprite sprVip)
    {
        bool activeVip = (sprVip != null);

        bgVip.gameObject.SetActive(activeVip);

        imgVip.gameObject.SetActive(activeVip);
        imgVip.sprite = sprVip;
    }
}
