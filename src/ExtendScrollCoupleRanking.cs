/*
 * Shows couple rankings in a limited scroll view. SetCondition stores the entries, the point key
 * and the colour, and sets the row count; OnUpdateItemControll then fills each row from the entry
 * at its index. Detail clicks pass both sequence numbers to the listener, which is read at click
 * time, so a later SetDetailListener still applies.
 */
using static GameLib.NetData;
using System.Collections.Generic;
using UnityEngine;

public class ExtendScrollCoupleRanking : ScrollLimitedController
{
	private MainUIRankingList.OnCoupleDetailCallback onDetailCallBack;

	private string strPtPrefixKey;

	private List<InQueryRankCP.Ranking> rankList = new List<InQueryRankCP.Ranking>();

	private Color32 pointColor;

	public void SetDetailListener(MainUIRankingList.OnCoupleDetailCallback callback)
	{
		onDetailCallBack = callback;
	}

	public void SetCondition(string pStrPtPrefixKey, Color32 pPointColor, List<InQueryRankCP.Ranking> list)
	{
		strPtPrefixKey = pStrPtPrefixKey;
		rankList = list;
		pointColor = pPointColor;
		gridMaxAmount = rankList.Count;
	}

	protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
	{
		ItemRankingCoupleSlot slot = obj.GetComponent<ItemRankingCoupleSlot>();
		Sprite rankSpr = null;
		// Ranks 1 to 3 get a medal sprite at index rank-1 (rank 2 uses index 1); all other rows
		// pass null.
		if (rankList[itemIdx].rank <= 3)
		{
			rankSpr = SprRefer.Instance.GetRankSprite(rankList[itemIdx].rank - 1);
		}
		slot.OnUpdate(strPtPrefixKey, rankList[itemIdx], rankSpr, pointColor, delegate(long userSeq, long coupleSeq)
		{
			if (onDetailCallBack != null)
			{
				onDetailCallBack(userSeq, coupleSeq);
			}
		});
		Extension.ArrayEvent(slot.gradationNickName, delegate(Gradation gr)
		{
			gr.SetViewPos(2.35f, -4.45f);
		});
	}
}
