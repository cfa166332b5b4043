/*
 * Shows player rankings in a limited scroll view. SetCondition must run before rows are filled,
 * because it sets the row count that OnUpdateItemControll indexes rankList by.
 */
using static GameLib.NetData;
using System.Collections.Generic;
using UnityEngine;

public class ExtendScrollRanking : ScrollLimitedController
{
	private MainUIRankingList.OnDetailCallback onDetailCallBack;

	private string strPtPrefixKey;

	private List<InQueryRank.Ranking> rankList = new List<InQueryRank.Ranking>();

	private Color32 pointColor;

	public void SetDetailListener(MainUIRankingList.OnDetailCallback callback)
	{
		onDetailCallBack = callback;
	}

	public void SetCondition(string pStrPtPrefixKey, Color32 pPointColor, List<InQueryRank.Ranking> list)
	{
		strPtPrefixKey = pStrPtPrefixKey;
		rankList = list;
		pointColor = pPointColor;
		gridMaxAmount = rankList.Count;
	}

	protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
	{
		ItemRankingSlot slot = obj.GetComponent<ItemRankingSlot>();
		Sprite rankSpr = null;
		// Only ranks 1 to 3 get a medal sprite, looked up at index rank-1; the rest show none.
		if (rankList[itemIdx].rank <= 3)
		{
			rankSpr = SprRefer.Instance.GetRankSprite(rankList[itemIdx].rank - 1);
		}
		// A null listener is skipped, and the field is read when the click happens.
		slot.OnUpdate(strPtPrefixKey, rankList[itemIdx], rankSpr, pointColor, delegate(long userSeq)
		{
			if (onDetailCallBack != null)
			{
				onDetailCallBack(userSeq);
			}
		});
		slot.gradationNickName.SetViewPos(2.35f, -4.45f);
	}
}
