/*
 * Supplies the tournament-specific behaviour for the ranking page: tab labels, tab selection, the
 * detail button that opens the full ranking list, and the reward popup. The current tab is kept in
 * nowTab as a RankTournament value, and its integer value doubles as the tab index used everywhere
 * else. Ready must be called first, because the reward popup and the ranking-list error path both
 * use the stored page. Opening the list runs a network query for the player's own rank and only
 * changes page when that query succeeds.
 */
using GameLib;
using static GameLib.NetData;
using static GameLib.UIHelper;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MakeTournamentRanking : MonoBehaviour, IRanking
{
	// ================================================================================================================

	private MainUIRanking pageRanking;
	private RankTournament nowTab;
	/// <summary>
	/// Only the slot with this index gets a detail button, so CheckDetail returns true and adds a
	/// listener for pIdx 2 and returns false for every other index.
	/// </summary>
	private readonly int allRankingIdx = 2;

	// ----------------------------------------------------------------------------------------------------------------

	public bool ActiveNewBadge()
	{
		// Tournament ranking never shows the new badge.
		return false;
	}

	// ----------------------------------------------------------------------------------------------------------------

	public bool CheckDetail(Button pBtn, int pIdx)
	{
		bool bVis = (pIdx==allRankingIdx);
		if ( bVis )
		{
			pBtn.onClick.AddListener( () =>
			{
				OnOpenRankingList();
			});
		}

		return bVis;
	}

	// ----------------------------------------------------------------------------------------------------------------

	void OnOpenRankingList()
	{
		// The loader is shown before the query, and both the success and error branches hide it,
		// so it does not stay on screen.
		UISceneController.Instance.TCPLoader(true);
		NetManager.InQueryTournamentOwnRank( (errCode,myInfo) =>
		{
			UISceneController.Instance.TCPLoader(false);
			if ( errCode == NetManager.ErrorCode.NONE )
			{
				// The cast relies on ChangePage having just made the ranking-list page current.
				// The own-rank entry passed along is taken at the current tab's index, or null
				// when the response list is empty.
				UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_RANKING_LIST, false, true, false);
				(UISceneController.Instance.current as MainUIRankingList).InitData( GameLib.UIHelper.CheckPage.TOURNAMENT, nowTab, myInfo.Count==0?null:myInfo[GetTabIdx()] );
			}
			else
			{
				// Uses the page stored by Ready, so Ready must already have run.
				pageRanking.ShowErrCode(errCode);
			}
		});
	}

	// ----------------------------------------------------------------------------------------------------------------

	public TheGuide.GUIDETYPE CheckHelp()
	{
		// The help button always opens the same guide type, whatever tab is selected.
		return TheGuide.GUIDETYPE.DANCERGRADE;
	}

	// ----------------------------------------------------------------------------------------------------------------

	public void CheckSubButton(Button pBtn, Action pMyRankAction)
	{
		pBtn.onClick.AddListener( () =>
		{
			OnOpenSubButton( pMyRankAction );
		});
		// The sub button's label comes from the UI text table.
		pBtn.GetComponentInChildren<Text>().text = NetTable.GetUITxt("tourank_reward");
	}

	// ----------------------------------------------------------------------------------------------------------------

	public void CheckTip(Text pText)
	{
		pText.text = string.Empty;
	}

	// ----------------------------------------------------------------------------------------------------------------

	public bool CheckTab(Button pBtn, int pIdx, Action pUpdateTabAction)
	{
		// Buttons are shown only for indices 0 to 4, because GetTypeCnt is 5; for example, pIdx 5
		// returns false and gets no listener.
		bool bVis = (pIdx < GetTypeCnt());

		if ( bVis )
		{
			RankTournament pSeason = (RankTournament)pIdx;
			// The text key is the enum member's name, so RankTournament.gm_fam looks up "gm_fam".
			pBtn.GetComponentInChildren<Text>(true).text = GameLib.NetTable.GetUITxt( string.Format("{0}", pSeason.ToString()) );
			pBtn.onClick.AddListener( () => 
			{
				UpdateTab( pSeason, pUpdateTabAction );
			});
		}

		return bVis;
	}

	// ----------------------------------------------------------------------------------------------------------------

	public void UpdateTab( RankTournament pSeason, Action pUpdateTabAction, bool enForce=false)
	{
		// Selecting the tab that is already active does nothing unless enForce is set. nowTab is
		// updated before the callback runs, so the callback sees the new season.
		if ( nowTab != pSeason || enForce )
		{
			SetNowSeason(pSeason);
			pUpdateTabAction();
		}
	}

	// ----------------------------------------------------------------------------------------------------------------

	public void SetNowSeason( RankTournament pSeason )
	{
		nowTab = pSeason;
	}

	// ----------------------------------------------------------------------------------------------------------------

	public RankTournament GetNowSeason()
	{
		return nowTab;
	}

	// ----------------------------------------------------------------------------------------------------------------

	public MainUIRanking.AvatarDataType GetNowAvatarType()
	{
		// Family and couple tournaments need special avatar data; every other season maps to NONE.
		if ( GetNowSeason() == RankTournament.gm_fam )
		{
			return MainUIRanking.AvatarDataType.FAM;
		}
		if ( GetNowSeason() == RankTournament.gm_couple )
		{
			return MainUIRanking.AvatarDataType.COUPLE;
		}

		return MainUIRanking.AvatarDataType.NONE;
	}

	// ----------------------------------------------------------------------------------------------------------------

	public bool IsNowTab( int pIdx )
	{
		// Tab index and enum value are the same number, so this compares against the cast of
		// nowTab.
		return pIdx == (int)GetNowSeason();
	}

	// ----------------------------------------------------------------------------------------------------------------

	public void SetNowSeason( int pIdx )
	{
		SetNowSeason( (RankTournament)pIdx );
	}

	// ----------------------------------------------------------------------------------------------------------------

	public int GetTabIdx( RankTournament pSeason )
	{
		// Tab indices follow the RankTournament values one to one.
		return (int)pSeason;
	}

	// ----------------------------------------------------------------------------------------------------------------

	public int GetTabIdx()
	{
		return GetTabIdx( nowTab );
	}

	// ----------------------------------------------------------------------------------------------------------------

	public int GetTabIdx( int pIdx )
	{
		return pIdx;
	}

	// ----------------------------------------------------------------------------------------------------------------

	public int GetTypeCnt()
	{
		// Five tournament tabs; CheckTab hides any button at index 5 or above.
		return 5;
	}

	// ----------------------------------------------------------------------------------------------------------------

	public void OnOpenSubButton( Action pMyRankAction )
	{
		// Hides the family chairs and the rankers so the reward popup is shown over an empty
		// stage.
		for ( int i = 0; i < pageRanking.objFamChairs.Length; ++i )
		{
			pageRanking.objFamChairs[i].gameObject.SetActive(false);
		}

		pageRanking.HideRankers( GetTabIdx() );

		// Holds one reward-id list per entry of rankAllData, at the same index.
		List<string>[] rewardIds = new List<string>[pageRanking.rankAllData.Count];
		int i2;

		for ( int i = 0; i < pageRanking.rankAllData.Count; ++i )
		{
			List<TournamentRankingInfo.RewardData> rewards = pageRanking.rankAllData[i].tabRewards;
			rewardIds[i] = new List<string>();
			for ( i2 = 0; i2 < rewards.Count; ++i2 )
			{
				// Chooses the male or female costume id by the player's gender, so each reward
				// contributes one id.
				string id = (NetManager.user.GetGender()==AVATAR_GENDER.MALE) ? rewards[i2].costume_id_m : rewards[i2].costume_id_f;
				rewardIds[i].Add(id);
			}
		}

		PopNiceReward popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopNiceReward>();
		popup.InitData( UIHelper.CheckPage.TOURNAMENT, rewardIds );
		// Closing the popup shows the rankers again, restoring what HideRankers hid.
		popup.SetCloseListener(() =>
		{
			pageRanking.ShowRankers();
		});
	}

	// ----------------------------------------------------------------------------------------------------------------

	public void Ready( MainUIRanking pPage )
	{
		pageRanking = pPage;
	}

	// ================================================================================================================
}
