/*
 * Lists PvP stages as toggles in one ToggleGroup and reports the chosen stage key through a
 * callback. SetCondition loads the club or non-club stage list for the mode. If the mode changed
 * from an earlier one, it selects the first stage through SetStage, which also fires the callback.
 * It rebuilds rows only when the object is active in the hierarchy.
 */
using System.Collections.Generic;
using System.Linq;
using GameLib;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// PvP 스테이지 스크롤
/// </summary>
public class ExtendScrollPvpStage : ScrollLimitedController
{
	/// <summary>
	/// 스테이지 그룹
	/// </summary>
	public ToggleGroup tg;

	private List<GameLib.StageParam> invenStage = new List<GameLib.StageParam>();
	private string SelectedStageKey;
	private System.Action<string> onCallback;
	private GameLib.UIHelper.PvpMode? mode = null;

	/// <summary>
	/// 초기 설정 메서드.
	/// </summary>
	/// <param name="pSelectedStageKey">선택된 스테이지</param>
	/// <param name="pCallback">선택작업</param>
	public void SetCondition(GameLib.UIHelper.PvpMode pMode, string pSelectedStageKey, System.Action<string> pCallback)
	{
		SelectedStageKey = pSelectedStageKey;
		onCallback = pCallback;

		// 모드가 바뀌면서...
		bool bIsChanged = mode != null && mode != pMode &&
			GameLib.UIHelper.PvpMode.CLUB.ContainEqualss(mode.Value, pMode);
		// On the first call mode is still null, so bIsChanged is false and the given key stays
		// selected.
		if (pMode == GameLib.UIHelper.PvpMode.CLUB)
			invenStage = GameLib.NetTable.GetStageParamList(1, "stage_club", true);
		else
			invenStage = GameLib.NetTable.GetStageParamList(1, "stage_club", false);

		mode = pMode;
		// First() throws if the loaded stage list is empty.
		if (bIsChanged)
			SetStage(invenStage.First().stage_key);

		// When inactive, the new list and key are kept but no rows are built until a later
		// SetCondition runs while active.
		if (gameObject.activeInHierarchy == false)
			return;

		this.gridMaxAmount = invenStage.Count;
		Init();
	}

	protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
	{
		ItemPvpStage item = obj.GetComponentInChildren<ItemPvpStage>();
		item.Index = itemIdx;
		item.btnStage.group = null; // 강제로 중복 토글 막기
		item.OnUpdate(invenStage[itemIdx].stage_key, SelectedStageKey == invenStage[itemIdx].stage_key);
		item.SetListenner(SetStage);
		// The row rejoins the group only after OnUpdate has set its own on or off state.
		item.btnStage.group = tg;
	}

	/// <summary>
	/// 스테이지 설정 콜백
	/// </summary>
	/// <param name="pSelectStage">스테이지 키값</param>
	private void SetStage(string pSelectStage)
	{
		SelectedStageKey = pSelectStage;
		if (onCallback != null)
			onCallback(SelectedStageKey);
	}
}
