/*
 * Supplies a limited scroll list with score battle reward rows, giving each slot its score cut,
 * gem text, count and gem icon. SetCondition must run before rows are drawn, because it fills the
 * three arrays and the row count that OnUpdateItemControll indexes.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class ExtendScrollScoreBatRewardInfo : ScrollLimitedController
{
	private ScoreBattleParam scoreBattleData = null;
	private int[] rewardScoreData = null;
	private string[] rewardGemData = null;
	private int[] rewardDenData = null;
	private bool bCanTodayData;

	public void SetCondition(ScoreBattleParam pScoreBattleData, bool pCanTodayData)
	{
		scoreBattleData = pScoreBattleData;
		bCanTodayData = pCanTodayData;
		rewardScoreData = scoreBattleData.GetReverseRewardScoreArr();
		rewardGemData = scoreBattleData.GetReverseRewardGemArr();
		rewardDenData = scoreBattleData.GetReverseRewardDenArr();
		
		// gridMaxAmount is set only when all three arrays have the same length; otherwise it keeps
		// its earlier value.
		if (rewardScoreData.Length == rewardGemData.Length && rewardGemData.Length == rewardDenData.Length)
		{
			gridMaxAmount= rewardScoreData.Length;
		}
	}
	
	protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
	{
		ItemScoreBatRewdInfoSlot controller = obj.GetComponent<ItemScoreBatRewdInfoSlot>();

		controller.Index = itemIdx;
		// The icon key counts down from the end: with 5 rows, item 0 uses drop followed by 5 and
		// item 4 uses drop followed by 1.
		string strDrop = UIHelper.GetIconPath(UIHelper.ICO.gem, string.Format("{0}{1}",scoreBattleData.drop,(gridMaxAmount - itemIdx)));
		// When today's data is not allowed, -1 is passed as the score, and the slot draws that as
		// an unavailable, covered row.
		controller.OnUpdate((bCanTodayData == true ? rewardScoreData[itemIdx] : -1), rewardGemData[itemIdx], rewardDenData[itemIdx], ResourceManager.LoadSpriteICO(strDrop));
	}
}
