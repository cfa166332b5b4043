/*
 * Drives one periodic achievement row. OnUpdate redraws the text, progress, reward, button and
 * category icon from the data, then RewardBtnAction rewires the reward button. A click either
 * opens a box-selection popup or sends an empty choice. OnReward then forwards the row index, id,
 * duration and chosen boxes to the listener set through SetListenner.
 */
using GameLib;
using static GameLib.NetData;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemAchievePeriod : ItemAchieve
{
	public delegate void OnCallbackPeriodReward(int pIdx, string pQId, string pDur, List<SelectSbox> pSboxList);

	public Sprite[] referSprCatePeriod;

	private AchievePeriod data;
	private OnCallbackPeriodReward callback;

	public override void SetListenner(OnCallbackPeriodReward pCallback)
	{
		callback = pCallback;
	}

	public override void OnUpdate(AchievePeriod pData, bool bForceUpdate = false)
	{
		// Passing the same data again without bForceUpdate skips the whole redraw.
		if (!bForceUpdate && data == pData)
		{
			return;
		}
		data = pData;
		// This row passes 0 to UpdateTxt and a fixed 1 to UpdateReward, where the permanent row
		// passes achiev_no.
		UpdateTxt(data.achiev_id, data.to_num, 0);
		UpdateProgress(data.achiev_id, data.achiev_num, data.to_num);
		UpdateReward(data.achiev_id, 1);
		UpdateRewardBtn();
		UpdateCateICO(data.dur);
		RewardBtnAction();
	}

	protected override void RewardBtnAction()
	{
		// Clearing the listeners first stops repeated updates from stacking click handlers. A
		// completed achievement keeps its button but gets no handler.
		btnReward.onClick.RemoveAllListeners();
		btnReward.interactable = IsRewardAble();
		if (IsCleared())
		{
			return;
		}
		btnReward.onClick.AddListener(delegate
		{
			if (rewardBase.sboxParamList.Count > 0)
			{
				PopObtainSelect popObtainSelect = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopObtainSelect>();
				popObtainSelect.Init(rewardBase.sboxParamList, delegate(List<SelectSbox> pSboxList)
				{
					OnReward(pSboxList);
				});
			}
			else
			{
				OnReward(new List<SelectSbox>());
			}
		});
	}

	private void OnReward(List<SelectSbox> pSboxList)
	{
		if (callback != null)
		{
			callback(Index, data.achiev_id, data.dur, pSboxList);
		}
	}

	protected override void UpdateCateICO(string pCate)
	{
		// The values d, w and m map to sprites 0, 1 and 2; any other value leaves the current
		// sprite in place.
		if (pCate == UIHelper.PeriodQuestCondition.d.ToString())
		{
			sprCate.sprite = referSprCatePeriod[0];
		}
		else if (pCate == UIHelper.PeriodQuestCondition.w.ToString())
		{
			sprCate.sprite = referSprCatePeriod[1];
		}
		else if (pCate == UIHelper.PeriodQuestCondition.m.ToString())
		{
			sprCate.sprite = referSprCatePeriod[2];
		}
	}

	protected override bool IsCleared()
	{
		if (data.complete.Equals("y"))
		{
			return true;
		}
		return false;
	}

	protected override bool IsRewardAble()
	{
		if (data.success.Equals("y"))
		{
			return true;
		}
		return false;
	}

	protected override string GetID()
	{
		return data.achiev_id;
	}
}
