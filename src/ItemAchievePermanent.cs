/*
 * Drives one permanent achievement row. OnUpdate redraws the text, progress, reward, button and
 * category icon using achiev_no, then RewardBtnAction rewires the reward button. A click opens a
 * box-selection popup when the reward has selectable boxes and otherwise sends an empty list.
 * OnReward then forwards the index, id, achiev_no and the choices to the listener.
 */
using GameLib;
using static GameLib.NetData;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemAchievePermanent : ItemAchieve
{
	public delegate void OnCallbackPermanentReward(int pIdx, string pQid, int pQlev, List<SelectSbox> pSboxList);

	public Sprite[] referSprCatePermanent;

	private AchievePermanent data;
	private OnCallbackPermanentReward callback;

	public override void SetListenner(OnCallbackPermanentReward pCallback)
	{
		callback = pCallback;
	}

	public override void OnUpdate(AchievePermanent pData, bool bForceUpdate = false)
	{
		// The redraw is skipped when the same data arrives again, unless it is forced.
		if (!bForceUpdate && data == pData)
		{
			return;
		}
		data = pData;
		UpdateTxt(data.achiev_id, data.to_num, data.achiev_no);
		UpdateProgress(data.achiev_id, data.achiev_num, data.to_num);
		UpdateReward(data.achiev_id, data.achiev_no);
		UpdateRewardBtn();
		// The category is taken from the achievement id, not from a separate field.
		UpdateCateICO(data.achiev_id);
		RewardBtnAction();
	}

	protected override void RewardBtnAction()
	{
		// Handlers are removed before rewiring so that each update leaves at most one. The
		// interactable state follows success, while a complete achievement leaves no handler at
		// all.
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
			callback(Index, data.achiev_id, data.achiev_no, pSboxList);
		}
	}

	protected override void UpdateCateICO(string pCate)
	{
		// The lower-cased first letter of the id is matched against the start of story, battle,
		// grow and friend. For example, an id beginning with "B" picks sprite 1; an unmatched
		// letter keeps the old sprite.
		string text = pCate.Substring(0, 1).ToLower();
		if (UIHelper.PermanentQuestCondition.story.ToString().StartsWith(text))
		{
			sprCate.sprite = referSprCatePermanent[0];
		}
		else if (UIHelper.PermanentQuestCondition.battle.ToString().StartsWith(text))
		{
			sprCate.sprite = referSprCatePermanent[1];
		}
		else if (UIHelper.PermanentQuestCondition.grow.ToString().StartsWith(text))
		{
			sprCate.sprite = referSprCatePermanent[2];
		}
		else if (UIHelper.PermanentQuestCondition.friend.ToString().StartsWith(text))
		{
			sprCate.sprite = referSprCatePermanent[3];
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
