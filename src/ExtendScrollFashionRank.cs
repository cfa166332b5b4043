/*
 * Fills a limited scroll grid with fashion ranking entries. Each item gets a rank sprite and the
 * detail callback stored beforehand by SetDetailListener.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExtendScrollFashionRank : ScrollLimitedController
{
	private List<GameLib.NetData.FashionRanker.RankerInfo> rankList = new List<GameLib.NetData.FashionRanker.RankerInfo>();

	private ElementFashionAudition.OnDetailCallback onDetailCallback;

	public Sprite[] sprRank;

	public ExtendScrollFashionRank(){}

	public void SetDetailListener(ElementFashionAudition.OnDetailCallback pCallback)
	{
		onDetailCallback = pCallback;
	}

	public void SetCondition(List<GameLib.NetData.FashionRanker.RankerInfo> pRankerList)
	{
		rankList = pRankerList;
		// Only the list and grid size change here; nothing redraws the items.
		gridMaxAmount = rankList.Count;
	}

	protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
	{
		ItemFashionRank item = obj.GetComponent<ItemFashionRank>();
		Sprite spr = null;

		// Rank 1 maps to sprRank[0]. Ranks outside 1 to sprRank.Length get a null sprite.
		int rank = rankList[itemIdx].rank - 1;
		if(rank < sprRank.Length && rank >= 0)
			spr = sprRank[rank];

		item.OnUpdate(rankList[itemIdx], spr, onDetailCallback);
		item.gradationNickName.SetViewPos(1.1f, -3.15f);
	}
}
