/*
 * Shows family rankings in a limited scroll view. SetCondition stores the entries, the point key
 * and the colour, and sets the row count; OnUpdateItemControll fills each row from its entry. Here
 * the detail listener is handed to the slot in a separate call after OnUpdate.
 */
using static GameLib.NetData;
using System.Collections.Generic;
using UnityEngine;

public class ExtendScrollFamRanking : ScrollLimitedController
{
	private MainUIRankingList.OnFamDetailCallback onFamDetailCallback;

	private string strPtPrefixKey;

	private List<InQueryRankFam.Ranking> showList;

	private Color32 pointColor;

	public void SetDetailListener(MainUIRankingList.OnFamDetailCallback pCallback)
	{
		onFamDetailCallback = pCallback;
	}

	public void SetCondition(string pStrPtPrefixKey, Color32 pPointColor, List<InQueryRankFam.Ranking> pViewList)
	{
		strPtPrefixKey = pStrPtPrefixKey;
		showList = pViewList;
		pointColor = pPointColor;
		gridMaxAmount = showList.Count;
	}

	protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
	{
		ItemRankingFamSlot slot = obj.GetComponent<ItemRankingFamSlot>();
		Sprite sprite = null;
		int rank = showList[itemIdx].rank;
		// The top three ranks map to sprite index rank-1; for example, rank 3 uses index 2.
		if (rank <= 3)
		{
			sprite = SprRefer.Instance.GetRankSprite(rank - 1);
		}
		slot.OnUpdate(strPtPrefixKey, showList[itemIdx], sprite, pointColor);
		slot.SetDetailListener(delegate(long pSeq)
		{
			if (onFamDetailCallback != null)
			{
				onFamDetailCallback(pSeq);
			}
		});
	}
}
