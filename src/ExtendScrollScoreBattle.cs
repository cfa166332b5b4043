/*
 * Fills a limited scroll list with score battle rankers. Each slot gets its Ranking entry, a medal
 * sprite for ranks one to three, and the callback stored by SetDetailListener. SetCondition
 * replaces the list and sets the row count.
 */
using System.Collections.Generic;
using UnityEngine;
using GameLib;

public class ExtendScrollScoreBattle : ScrollLimitedController
{
	private MainUIScoreBattle.OnDetailCallback onDetailCallback = null;

	public Sprite[] sprRank;

	private List<GameLib.NetData.ScoreBattleRankers.Ranking> rankList = new List<GameLib.NetData.ScoreBattleRankers.Ranking>();

	public void SetDetailListener(MainUIScoreBattle.OnDetailCallback pCallback)
	{
		this.onDetailCallback = pCallback;
	}

	public void SetCondition(List<GameLib.NetData.ScoreBattleRankers.Ranking> list)
	{	
		rankList = list;
		gridMaxAmount = rankList.Count;
	}

	protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
	{
		ItemScoreBattleSlot controller = obj.GetComponent<ItemScoreBattleSlot>();
		controller.Index = itemIdx;

		Sprite sprtRank = null;
		
		// An index past the end of the list gives null, and that slot is not updated.
		var info = rankList.Count > itemIdx ? rankList[itemIdx] : null;

		if (info != null)
		{
			// Ranks 1 to 3 map to sprRank[0] to sprRank[2]; rank 0, a negative rank or a rank
			// above 3 keeps a null sprite.
			if (info.rank <= 3 && info.rank > 0)
			{
				sprtRank = sprRank[info.rank -1];
			}		
			
			controller.OnUpdate(info, sprtRank, this.onDetailCallback);
			controller.gradationNickName.SetViewPos(1.8f, -1.7f);
		}
	}
}
