/*
 * Shows the rewards of stages cleared with clear tickets: level and nickname, exp, den and sp with
 * any bonus, the exp gauge and a grid of extra rewards. InitData stores the result and callback,
 * fills the texts and gauge, collects the drop item ids of each used stage into itemIdList, and
 * only then sorts data.ex_reward and passes it to extendStageReward. The sort ranks rewards with
 * SetOrderIdx, which reads itemIdList, so the ids must be collected before UpdateGrid runs.
 * Leaving the popup raises a profile refresh event and runs the caller's callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

public class PopClearTicketResult : GameLib.UIBasePopup
{
	private MainUISenarioSelect.OnRefreshUseClearTicket clearTicketCallback;
	private readonly int MAX_GEMCOUNT;

	public Text txtLevelAndNicname;
	public Text txtExpPer;
	public Text txtExp;
	public Text txtDen;
	public Text txtSp;
	public ExtendScrollStageRewardInfo extendStageReward;
	public Button btnClose;
	public Slider expGage;

	private GameLib.NetData.ImmediateAllGameResult data;
	private List<string> itemIdList = new List<string>();
	private List<string> checkStrs = new List<string>();
	private List<GameLib.UIHelper.Ticket> checkTickets = new List<GameLib.UIHelper.Ticket>();

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void OnEnter()
	{
		// Back navigation is turned off on entry, leaving the close button to dismiss the popup.
		UISceneController.Instance.IsAllowMoveBack = false;
		SetInteraction();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void InitData(GameLib.NetData.ImmediateAllGameResult pData, string pModeStr, int episode, int[] pUseStageNums, MainUISenarioSelect.OnRefreshUseClearTicket pClearTicketCallback)
	{
		data = pData;
		clearTicketCallback = pClearTicketCallback;
		UpdateText();
		UpdateScrollbar();
		// itemIdList is only appended to, so a second InitData call on the same instance keeps the
		// ids gathered before.
		for (int i = 0; i < pUseStageNums.Length; i++)
		{
			GameLib.StoryParam storyParam = GameLib.NetTable.GetStoryParam(episode, pUseStageNums[i], pModeStr);
			itemIdList.AddRange(storyParam.dropDetailList);
		}
		UpdateGrid();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void SetInteraction()
	{
		btnClose.onClick.RemoveAllListeners();
		btnClose.onClick.AddListener(() => SingletonWithMono<PopupManager>.Instance.ClosePopup());
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void UpdateText()
	{
		txtLevelAndNicname.text = string.Format(GameLib.NetTable.GetUITxt("common_level2"), GameLib.NetManager.user.GetLevel(), GameLib.NetManager.user.GetNickname());
		// With a bonus, the base shows in white and the bonus in green, so base 1200 with bonus
		// 300 reads 1,200(+300) in an English culture; without one, only the base goes through
		// common_number3.
		txtExp.text = (data.plus_reward.TotalExp != 0)
			? string.Format("<color=#FFFFFF>{0:N0}</color><color=#22FF22>(+{1:N0})</color>", data.base_reward.exp, data.plus_reward.TotalExp)
			: string.Format(GameLib.NetTable.GetUITxt("common_number3"), data.base_reward.exp);
		txtDen.text = (data.plus_reward.TotalDen != 0)
			? string.Format("<color=#FFFFFF>{0:N0}</color><color=#22FF22>(+{1:N0})</color>", data.base_reward.den, data.plus_reward.TotalDen)
			: string.Format(GameLib.NetTable.GetUITxt("common_number3"), data.base_reward.den);
		txtSp.text = (data.plus_reward.TotalSP != 0)
			? string.Format("<color=#FFFFFF>{0:N0}</color><color=#22FF22>(+{1:N0})</color>", data.base_reward.sp, data.plus_reward.TotalSP)
			: string.Format(GameLib.NetTable.GetUITxt("common_number3"), data.base_reward.sp);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void UpdateScrollbar()
	{
		// The float casts stop integer division from truncating the ratio: exp 300 of max_exp 1200
		// gives 0.25, which P2 shows as a percentage with two decimals.
		expGage.value = (float)data.after.exp / (float)data.after.max_exp;
		txtExpPer.text = string.Format("{0:P2}", expGage.value);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void UpdateSortReward()
	{
		// The sort is ascending, so lower ranks come first; List.Sort is not stable, so rewards
		// with equal ranks can come out in any order.
		data.ex_reward.Sort((x, y) => SetOrderIdx(x.type, x.id).CompareTo(SetOrderIdx(y.type, y.id)));
	}

	/// <summary>
	/// Ranks fall into bands: ebox at 0, then gems by prefix position and grade, then tickets from
	/// checkStrs.Count * MAX_GEMCOUNT + 1, then costumes by their position in itemIdList. Anything
	/// unmatched gets the value one past the last costume slot.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private int SetOrderIdx(string pTargetType, string pTargetId)
	{
		int matchIdx = -1;
		GameLib.UIHelper.ObtainType obtainType = GameLib.UIHelper.ToEnumObtain(pTargetType);
		switch (obtainType)
		{
		case GameLib.UIHelper.ObtainType.ebox:
			return 0;
		case GameLib.UIHelper.ObtainType.gem:
		{
			int gemGrade = 0;
			// The last id character is the gem grade; a non-digit leaves gemGrade at 0, which fails
			// the range check and sends the gem to the end.
			int.TryParse(pTargetId.Substring(pTargetId.Length - 1, 1), out gemGrade);
			// The first id character picks the gem's band by its position in checkStrs.
			string gemPrefix = pTargetId.Substring(0, 1);
			for (int i = 0; i < checkStrs.Count; i++)
			{
				if (checkStrs[i].Equals(gemPrefix))
				{
					matchIdx = i;
					break;
				}
			}
			if (matchIdx > -1 && gemGrade > 0 && gemGrade <= MAX_GEMCOUNT)
			{
				// Each prefix position covers MAX_GEMCOUNT ranks in a row, ordered by grade within
				// the band.
				return matchIdx * MAX_GEMCOUNT + gemGrade;
			}
			break;
		}
		case GameLib.UIHelper.ObtainType.ticket:
			for (int k = 0; k < checkTickets.Count; k++)
			{
				// A ticket matches when its enum name from ToString equals the reward id.
				if (checkTickets[k].ToString().Equals(pTargetId))
				{
					matchIdx = k;
					break;
				}
			}
			if (matchIdx > -1)
			{
				return checkStrs.Count * MAX_GEMCOUNT + 1 + matchIdx;
			}
			break;
		case GameLib.UIHelper.ObtainType.costume:
			for (int j = 0; j < itemIdList.Count; j++)
			{
				// Costumes keep the order their ids were collected in from the stages' drop lists,
				// and a duplicate id takes its first position.
				if (itemIdList[j].Equals(pTargetId))
				{
					matchIdx = j;
					break;
				}
			}
			if (matchIdx > -1)
			{
				return checkStrs.Count * MAX_GEMCOUNT + 1 + checkTickets.Count + matchIdx;
			}
			break;
		}
		// Unmatched gems, tickets and costumes, and every other reward type, share this last rank.
		return checkStrs.Count * MAX_GEMCOUNT + 1 + checkTickets.Count + itemIdList.Count;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void UpdateGrid()
	{
		UpdateSortReward();
		extendStageReward.SetCondition(data);
		extendStageReward.UpdateGrid();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void OnLeave()
	{
		// The event is raised and the callback run before base.OnLeave.
		CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
		if (clearTicketCallback != null)
		{
			clearTicketCallback();
		}
		base.OnLeave();
	}
}
