/*
 * Lists rank rewards for one season and type. SetCondition filters the shared reward table into
 * nowShowList and sets the row count; OnUpdateItemControll then fills each row from that list.
 */
using GameLib;
using System.Collections.Generic;
using UnityEngine;

public class ExtendScrollRankingReward : ScrollLimitedController
{
	private UIHelper.RankSeason rankSeason;

	private List<RankRewwardParam> nowShowList = new List<RankRewwardParam>();

	public Sprite[] sprRank;

	public void SetCondition(UIHelper.RankSeason pSeason, string pNowType)
	{
		rankSeason = pSeason;
		// A row matches when rank_type equals the season name, an underscore and the type, for
		// example "S_t" for season S and type t.
		string rankType = string.Format("{0}_{1}", rankSeason.ToString(), pNowType);
		nowShowList.Clear();
		for (int i = 0; i < NetTable.rankRewardParamList.Count; i++)
		{
			RankRewwardParam rankRewwardParam = NetTable.rankRewardParamList[i];
			if (rankRewwardParam.rank_type.Equals(rankType))
			{
				nowShowList.Add(rankRewwardParam);
			}
		}
		gridMaxAmount = nowShowList.Count;
	}

	protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
	{
		ItemRankingRewardSlot slot = obj.GetComponent<ItemRankingRewardSlot>();
		Sprite rankSpr = null;
		// A rank_to of 1 to 3 picks sprRank[rank_to-1]; higher values get no sprite.
		if (nowShowList[itemIdx].rank_to < 4)
		{
			rankSpr = sprRank[nowShowList[itemIdx].rank_to - 1];
		}
		slot.UpdateRewardSlot(nowShowList[itemIdx], rankSpr);
	}
}
