/*
 * Shows one stage row in the clear-ticket popup: an episode-stage label, drop rewards, a selection
 * cover and a ticket count. SetStageInfo must run first, since it stores the mode, data and
 * callback that SelectSlot and UpdateCount read. A click passes the row's slotIndex to that
 * callback.
 */
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class ItemStageInfo : ScrollItem
{
	public Button btnStageSlot;

	public GameObject objSlotCover;

	public Text txtStage;

	public Text txtClearTicketCnt;

	[SerializeField]
	private RewardBase[] rewardBases;

	private UIHelper.Scenario mode;

	private PopUseClearTicket.ExpendSenarioParam senarioData;

	private PopUseClearTicket.OnSelectSlotListener selectCallback;

	public void SetStageInfo(PopUseClearTicket.ExpendSenarioParam pSenarioData, UIHelper.Scenario pMode, PopUseClearTicket.OnSelectSlotListener pCallback)
	{
		// In a capped scenario mode, a row with a maxCount of 0 or less is exhausted: its button
		// is disabled and the cover stays on whatever isSelect holds.
		bool isExhausted = UIHelper.ISScenarioMax(pMode) && pSenarioData.maxCount <= 0;
		btnStageSlot.enabled = !isExhausted;
		mode = pMode;
		selectCallback = pCallback;
		senarioData = pSenarioData;
		btnStageSlot.onClick.RemoveAllListeners();
		btnStageSlot.onClick.AddListener(delegate
		{
			SelectSlot();
		});
		txtStage.text = string.Format("{0}-{1}", pSenarioData.param.episode, pSenarioData.param.stage);
		RewardHelper.UpdateRewardAllStrArray(rewardBases, senarioData.stageParam.dropDetailList);
		UpdateSlotState(!isExhausted && senarioData.isSelect);
        UpdateCount();
    }

	public void SelectSlot()
	{
		if (selectCallback != null)
		{
			selectCallback(senarioData.slotIndex);
		}
	}

	public void UpdateSlotState(bool pSelect)
	{
		objSlotCover.SetActive(!pSelect);
	}

	public void UpdateCount()
	{
		// Uncapped modes show only the selected ticket count.
		if (!UIHelper.ISScenarioMax(mode))
		{
			txtClearTicketCnt.text = string.Format("{0}", senarioData.tsCount);
			return;
		}
	
		int todayClear = senarioData.param.today_clear; // 이미 클리어된 횟수
		int selectedCount = senarioData.tsCount;        // 선택한 소탕 횟수

		int maxCount = UIHelper.ScenarioMaxClearCount(mode); // 전체 가능한 횟수
		int usedCount = todayClear + selectedCount;          // 이미 클리어한 + 선택한 횟수

		string colorStr;
		// The used count is black once the row's maxCount reaches the daily cap or any tickets are
		// selected, otherwise green; e.g. today_clear 1, tsCount 2 and cap 3 give a black "3/3".
		if (senarioData.maxCount >= maxCount || selectedCount != 0)
		{
			colorStr = "<color=#000000>";
		}
		else
		{
			colorStr = "<color=#00ff00>";
		}

		txtClearTicketCnt.text = $"{colorStr}{usedCount}</color>/{maxCount}";
	}
}
