/*
 * Shows one accumulated-reward slot. SetData works out from the reward flags and the current count
 * whether the reward can be claimed and stores that in isBlank. It then tints the visuals, wires
 * the claim button and fills a RewardBase on the same object. Update reads isBlank every frame to
 * pulse the slot while it is claimable, so SetData must run first.
 */
using UnityEngine;
using UnityEngine.UI;
using Mathf = UnityEngine.Mathf;
using Time = UnityEngine.Time;

using static GameLib.NetData;
using System;
using GameLib;

public class AccumulateRewardItem : MonoBehaviour 
{
    public delegate void OnGetAccuReward(int pIndex);

    public Image icon;
    public Image hat;
    public Image bg;
    public Text txtAmount;
    public Text txtGoal;
    public Button btnGetReward;

    /// <summary>
    /// 받을 수 있는 상태인지
    /// </summary>
    bool isBlank;

    /// <summary>
    /// Only the success branch makes the slot claimable: complete is not "y", pCurNum has reached
    /// reward_num and success is "y". Every other case, including a count below the goal, greys it
    /// out.
    /// </summary>
    public void SetData(int pCurNum, EventRouletteInfo.AccuReward pInfo, OnGetAccuReward pCallback, UIPackage.OnShowObtainInfoCallback pShowObtainInfoCallback)
    {
        if(txtGoal != null) { txtGoal.text = pInfo.reward_num.ToString(); }

        //완료
        if (pInfo.complete.Equals("y"))
        {
            isBlank = false;
        }
        //실패
        else if (pCurNum < pInfo.reward_num)
        {
            isBlank = false;
        }
        //성공
        else if (pInfo.success.Equals("y"))
        {
            isBlank = true;
        }
        //대기
        else
        {
            isBlank = false;
        }

        bg.gameObject.SetActive(isBlank);
        if(isBlank)
        {
            {
                icon.color = Color.white;
                hat.color = Color.white;
                // While claimable, the amount is drawn in opaque yellow; the slot's own Image
                // colour is left to Update's pulse.
                txtAmount.color = new Color(255.0f/255.0f, 240.0f/255.0f, 00.0f/255.0f, 255.0f/255.0f);
            }
        }
        else
        {
            Color col = new Color(0.5f, 0.5f, 0.5f, 0.5f);
            {
                icon.color = col;
                hat.color = col;
                // Multiplying by the grey gives the dimmed yellow (0.5, about 0.47, 0, 0.5).
                txtAmount.color = new Color(255.0f/255.0f, 240.0f/255.0f, 00.0f/255.0f, 255.0f/255.0f) * col;

                GetComponent<Image>().color = col;
            }
        }

        // Clearing first stops a reused item from firing callbacks left over from an earlier
        // SetData.
        btnGetReward.onClick.RemoveAllListeners();
        btnGetReward.onClick.AddListener(() => { if (pCallback != null) { pCallback(pInfo.reward_no); } });

		//그릇
		RewardBase pReward = gameObject.GetComponent<RewardBase>();
		// Without a RewardBase the method ends here, after the claim button is already wired.
		if (pReward == null) { return; }
		pReward.gameObject.SetActive(true);
		pReward.UpdateReward(pInfo.reward_type.ConvertEnum<UIHelper.ObtainType>(UIHelper.ObtainType.energy), pInfo.reward_id, pInfo.reward_qty, null, true);
		UIHelper.ObtainType type = UIHelper.ToEnumObtain(pInfo.reward_type);

		Button pRewardInfo = pReward.btnRewardInfo;
		// The info button is shown only for ebox, wbox and sbox rewards.
		pRewardInfo.gameObject.SetActive(type == UIHelper.ObtainType.ebox || type == UIHelper.ObtainType.wbox || type == UIHelper.ObtainType.sbox);
		pRewardInfo.onClick.RemoveAllListeners();
		pRewardInfo.onClick.AddListener(()=>
		{
			if(pShowObtainInfoCallback != null)
			{
				pShowObtainInfoCallback(type, pInfo.reward_id);
			}
		});
    }

    void Update()
    {
        if (isBlank)
        {
			// val1 runs between 0.5 and 1 on a two-second cycle, e.g. 0.5 at fixedTime 0 and 1 at
			// fixedTime 1. val2 is offset by one second, so bg brightens while the slot dims.
			float val1 = (1.0f - Mathf.Abs(Time.fixedTime % 2.0f - 1.0f) * 0.5f);
			float val2 = (1.0f - Mathf.Abs((Time.fixedTime + 1.0f) % 2.0f - 1.0f) * 0.5f);
            Color col = new Color(val1, val1, val1, val1);

            GetComponent<Image>().color = col;
            bg.color = new Color(1.0f * val2, 1.0f * val2, 1.0f * val2, Mathf.Clamp01(1.0f * val2));
        }
    }
}
