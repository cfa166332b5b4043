/*
 * Shows one auto-clear result entry, either as a single-run reward row or as a summary with a
 * level bar. OnUpdate picks the mode from the sign of pCount and switches between the objOnce and
 * objTotal groups. The summary either animates the bar from the before values to the after values
 * in the ExpTween coroutine, or sets the final values at once when pCompleteEft is true. The
 * coroutine handle is kept so OnDisable can stop a running animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using GameLib;
using static GameLib.NetData;

public class ItemAutoClear : ScrollItem
{
    //-----------------------------------------------------
    #region Editor

    public Text txtExp;
    public Text txtDen;
    public Text txtPoint;
    public Text txtTitle;

    public GameObject objOnce;
    public GameObject objTotal;

    //-------------------------------------------------------
    //総計結果用

    public Text txtUserInfo;
    public Text txtSliderExp;
    public Text txtTotalExp;
    public Text txtTotalDen;
    public Text txtTotalSp;
    public Slider sliderExp;

    #endregion

    //------------------------------------------------------
    //Interfaces
    #region Interface

    protected override void OnDisable()
    {
        // Stops the level bar animation through the handle kept when it was started.
        if (expTweenRoutine != null)
        {
            StopCoroutine(expTweenRoutine);
            expTweenRoutine = null;
        }
    }

    private Coroutine expTweenRoutine;

    public void OnUpdate(int pCount, GameLib.NetData.ImmediateGameResult.StoryHistory pHistory, bool pCompleteEft, int pBonusDn = 0, int pBonusExp = 0, int pBonusSp = 0)
    {
        // Example: pCount 0 shows the single-run row titled with step 1. pCount -1 shows the
        // summary.
        bool isOnce = pCount >= 0;

        //-------------------------------------
        objOnce.SetActive(isOnce);
        objTotal.SetActive(!isOnce);

        //-------------------------------------
        if (isOnce)
        {	//ゲーム報酬
            UpdateOnceResult(pCount, pHistory);
        }
        else
        {	//ストーリー報酬
            UpdateTotalResult(pCompleteEft, pHistory, pBonusDn, pBonusExp, pBonusSp);
        }
    }

    #endregion

    //--------------------------------------------------------
    #region Private
    void UpdateOnceResult(int pCount, GameLib.NetData.ImmediateGameResult.StoryHistory resultData)
    {
        var exp = resultData.base_reward.exp;
        var den = resultData.base_reward.den;

        txtTitle.text = string.Format(NetTable.GetUITxt("story_ready_direct_step"), (pCount + 1));
        txtExp.text = string.Format(NetTable.GetUITxt("common_number3"), exp);
        txtDen.text = string.Format(NetTable.GetUITxt("common_number3"), den);
        txtPoint.text = string.Format(NetTable.GetUITxt("common_number3"), resultData.base_reward.sp);

        //-------------------------------------
        //レアドロップ報酬

        List<ObtainObj> exReward = resultData.ex_reward;
        // Slots past exReward.Count are hidden. Rewards past the number of slots are not shown.
        for (int i = 0; i < rewardBases.Length; ++i)
        {
            bool isActive = i < exReward.Count;
            rewardBases[i].gameObject.SetActive(isActive);
            if (isActive == false) { continue; }

            rewardBases[i].UpdateReward(exReward[i]);
        }
    }

    [SerializeField]
    private RewardBase[] rewardBases;

    void UpdateTotalResult(bool pCompleteEft, GameLib.NetData.ImmediateGameResult.StoryHistory pResult, int pBonusDn = 0, int pBonusExp = 0, int pBonusSp = 0)
    {
        if (!pCompleteEft)
        {	//レベルアップ演出
            UpdateUserInfo(pResult.before.lvl);
            // The label starts at the old level, and ExpTween raises it while the bar fills.
            expTweenRoutine = StartCoroutine(ExpTween(pResult));
        }
        else
        {
            UpdateUserInfo(pResult.after.lvl);
            // Example: exp 30 of max_exp 120 gives 0.25, which {0:P2} shows as 25.00 with a
            // percent sign.
            float exp = ((float)pResult.after.exp / pResult.after.max_exp);
            sliderExp.value = exp;
            txtSliderExp.text = String.Format("{0:P2}", exp);
        }

        //--------------------------------
        string exTxtExp;
        string exTxtDen;
        string exTxtSp;
        {
            // With a nonzero bonus, the base amount and "(+bonus)" are each wrapped in their own
            // color tag and formatted with N0 group separators, e.g. 1,200(+300). With a zero
            // bonus, the plain UI number format is used instead.
            exTxtExp = pBonusExp != 0 ? string.Format("<color=#FFFFFF>{0:N0}</color><color=#22FF22>(+{1:N0})</color>", pResult.base_reward.exp, pBonusExp) : string.Format(NetTable.GetUITxt("common_number3"), pResult.base_reward.exp);
            exTxtDen = pBonusDn != 0 ? string.Format("<color=#FFFFFF>{0:N0}</color><color=#22FF22>(+{1:N0})</color>", pResult.base_reward.den, pBonusDn) : string.Format(NetTable.GetUITxt("common_number3"), pResult.base_reward.den);
            exTxtSp = pBonusSp != 0 ? string.Format("<color=#FFFFFF>{0:N0}</color><color=#22FF22>(+{1:N0})</color>", pResult.base_reward.sp, pBonusSp) : string.Format(NetTable.GetUITxt("common_number3"), pResult.base_reward.sp);
        }

        txtTotalExp.text = exTxtExp;
        txtTotalDen.text = exTxtDen;
        txtTotalSp.text = exTxtSp;
    }



    void UpdateUserInfo(int pLv)
    {
        // The level text is joined to the player's nickname with a space.
        var lvTxt = string.Format(NetTable.GetUITxt("common_level"), pLv);
        txtUserInfo.text = string.Format("{0} {1}", lvTxt, NetManager.user.nickname);
    }

    IEnumerator ExpTween(GameLib.NetData.ImmediateGameResult.StoryHistory pResult)
    {
        var beforeData = pResult.before;
        var afterData = pResult.after;

        // The number of levels gained. Zero or less means no level-up.
        int expLvCount = afterData.lvl - beforeData.lvl;
        bool isLvUp = expLvCount > 0;

        float lastExp = (float)beforeData.exp / beforeData.max_exp;
        float targetExp = (float)afterData.exp / afterData.max_exp;
        // The total bar distance, measured in bar fractions. Example: before 0.8, after 0.3, two
        // levels gained gives (1 - 0.8) + 0.3 + 1 = 1.5. Without a level-up it is the plain
        // difference.
        float dropExp = isLvUp ? (1.0f - lastExp) + targetExp + (expLvCount - 1) : targetExp - lastExp;

        float tweenTime = 1.0f;
        float timeCounter = 0f;

        while (true)
        {
            timeCounter += Time.deltaTime;
            // Each frame advances by its share of the total distance, so the bar covers dropExp in
            // about tweenTime seconds.
            lastExp += dropExp / tweenTime * Time.deltaTime;

            // Passing a full bar raises the shown level by one and wraps the fraction back below
            // 1.
            if (lastExp > 1.0f)
            {
                ++pResult.before.lvl;
                --expLvCount;
                --lastExp;
                UpdateUserInfo(pResult.before.lvl);
            }


            txtSliderExp.text = String.Format("{0:P2}", lastExp);
            sliderExp.value = lastExp;

            // Once tweenTime has passed, the bar snaps to the exact final fraction, so
            // frame-timing drift never leaves it off.
            if (timeCounter > tweenTime)
            {
                sliderExp.value = (float)afterData.exp / afterData.max_exp;
                txtSliderExp.text = String.Format("{0:P2}", sliderExp.value);
                break;
            }

            // Waits one frame between steps.
            yield return null;
        }
    }

    #endregion


    //--------------------------------------------------------
}
//------------------------------- EOF -----------------------------//
