/*
 * Renders one ranking reward row: a rank label or medal, and reward entries from the param's list,
 * shown in the rewardBases slots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;

public class ItemRankingRewardSlot : ScrollItem
{
	public Image imgRank;
	public Text txtRank;
	
	[SerializeField]
	RewardBase[] rewardBases;



	// ***********************************************************
	// Function
	// ***********************************************************
	public void UpdateRewardSlot(RankRewwardParam pBaseParam, Sprite spr)
	{
		// Rank
		if ( pBaseParam.IsPercent == false && pBaseParam.rank_fr == pBaseParam.rank_to )
		{
			// A single non-percent rank such as 2 to 2 shows placing text. Ranges and percent
			// bands use a two-value format with rank_fr and rank_to.
			this.txtRank.text = string.Format(NetTable.GetUITxt("ranking_placing1"), pBaseParam.rank_to);
		}
		else
		{
			this.txtRank.text = string.Format(NetTable.GetUITxt(pBaseParam.IsPercent == false ? "ranking_reward_rank1" : "ranking_reward_rank3"), pBaseParam.rank_fr, pBaseParam.rank_to);
		}

		// The medal replaces the text when rank_to is at most 3. A band of 1 to 3 shows the
		// sprite, 1 to 4 shows text, and percent bands follow the same test.
		bool bRankMark = pBaseParam.rank_to <= 3;

		if ( bRankMark == true )
		{
			this.imgRank.sprite = spr;
		}

		this.imgRank.gameObject.SetActive(bRankMark);
		this.txtRank.gameObject.SetActive(!bRankMark);

		// Reward
		this.UpdateReward(pBaseParam);
	}
	private void UpdateReward(RankRewwardParam pBaseParam)
	{
		List<ObtainObj> rewards = pBaseParam.rewards;

		for ( int i = 0; i < this.rewardBases.Length; ++i )
		{
			// Slots beyond the reward count are hidden, and rewards beyond the slot count are not
			// shown.
			bool isSucceess = i < rewards.Count;

			this.rewardBases[i].gameObject.SetActive(isSucceess);

			if ( isSucceess == true )
			{
				this.rewardBases[i].UpdateReward(rewards[i]);
			}
		}
	}
}
