/*
 * Drives a ranking page that tracks the selected period tab (daily, week or season) and wires the
 * tab, detail and "my data" buttons. Ready must run first, because the button handlers read the
 * stored page and season string. The handlers query the player's own rank, then open either the
 * ranking list page or the my-rank popup. nowTab is shared state: UpdateTab and SetNowSeason write
 * it, and the list page receives it.
 */
using System;
using GameLib;
using static GameLib.UIHelper;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MakeRanking : MonoBehaviour, IRanking {
	MainUIRanking			pageRanking;
	// 날짜 탭
	RankSeason				nowTab;
	string					currentSeason;
	/// <summary>
	/// Tab order is index 0 daily, 1 week, 2 season; CheckTab and GetTabIdx map button positions
	/// through this list.
	/// </summary>
	System.Collections.Generic.List<RankSeason>		rankingType = new System.Collections.Generic.List<RankSeason> { RankSeason.daily, RankSeason.week, RankSeason.season };

	
	#region 틀 작업
	
	public void Ready(MainUIRanking pPage, string pStrSeason) {
		pageRanking		= pPage;

		currentSeason	= pStrSeason;
	}

	public bool CheckTab(Button pBtn, int pIdx, Action pUpdateTabAction) {
		// An index past the list returns false, so the caller can stop creating tab buttons after
		// the third.
		if(pIdx >= GetTypeCnt()) return false;

		var	pSeason = rankingType[pIdx];

		pBtn.GetComponentInChildren<Text>().text = NetTable.GetUITxt(string.Format("ranking_{0}", pSeason.ToString().ToLower()));
		pBtn.onClick.AddListener(()=>{ UpdateTab(pSeason, pUpdateTabAction); });

		return true;
	}

	public bool CheckDetail(Button pBtn, int pIdx) {
		// The button index is cast straight to RankType, so button order must follow the enum's
		// values.
		var	type = (RankType)pIdx;

		pBtn.onClick.AddListener(()=>{ OnOpenRankingList(type); 	});

		return true;
	}

	public void CheckSubButton(Button pBtn, System.Action pMyRankAction) {
		pBtn.GetComponentInChildren<Text>().text = NetTable.GetUITxt("ranking_mydata");
		pBtn.onClick.AddListener(()=>{ OnOpenSubButton(pMyRankAction); });
	}

	public void CheckTip(Text pText) {
		pText.text = string.Empty;
	}

	public TheGuide.GUIDETYPE CheckHelp() {
		return TheGuide.GUIDETYPE.RANKING;
	}
	#endregion

	#region 탭 개발
	public void UpdateTab(RankSeason pSeason, Action pUpdateTabAction, bool enForce = false) {
		// Unless enForce is set, reselecting the current tab skips the refresh callback.
		if(!enForce)
		if(nowTab == pSeason) return;

		nowTab = pSeason;

		// 탭 갱신
		pUpdateTabAction();
	}

	public int GetTypeCnt() {
		return rankingType.Count;
	}

	public int GetTabIdx(int pIdx) {
		// Casts the int to RankSeason and returns its list position, or -1 if that value is absent
		// from the list.
		return GetTabIdx((RankSeason)pIdx);
	}

	public bool IsNowTab(int pIdx) {
		var	idx = GetTabIdx(pIdx);
		// A -1 position yields false, so the list is never indexed out of range.
		return (idx != -1) ? rankingType[idx] == GetNowSeason() : false;
	}

	public int GetTabIdx(RankSeason pSeason) {
		var	result = -1;
		for(var idx = 0;idx < rankingType.Count;++idx) {
			if(rankingType[idx] == pSeason) {
				result = idx;
				break;
			}
		}
		return result;
	}

	public int GetTabIdx() {
		return GetTabIdx(nowTab);
	}

	public void SetNowSeason(RankSeason pSeason) {
		nowTab = pSeason;
	}

	public RankSeason GetNowSeason() {
		return nowTab;
	}

    public MainUIRanking.AvatarDataType GetNowAvatarType(RankType pRankType)
    {
        if (pRankType == RankType.fp)
        {
            return MainUIRanking.AvatarDataType.FAM;
        }
        else if(pRankType == RankType.cp)
        {
            return MainUIRanking.AvatarDataType.COUPLE;
        }

        return MainUIRanking.AvatarDataType.NONE;
    }
	#endregion
	
	#region 핸들러
	void OnOpenRankingList(RankType pRankType) {
		UISceneController.Instance.TCPLoader(true);
		NetManager.InQueryOwnRank((pErrCode, pOwnRank) => {
			// The loader is hidden before branching, so it closes on both success and error.
			UISceneController.Instance.TCPLoader(false);
			if(pErrCode == NetManager.ErrorCode.None) {
				// The page is changed first because the next line casts the new current page to
				// MainUIRankingList.
				UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_RANKING_LIST, false, true);
				
				(UISceneController.Instance.current as MainUIRankingList).InitData(CheckPage.RANKING, nowTab, pRankType, currentSeason, pOwnRank);
				
			} else {
				pageRanking.ShowErrCode(pErrCode);
			}
		});
	}

	
	public void OnOpenSubButton(Action pMyRankAction) {
		UISceneController.Instance.TCPLoader(true);
		NetManager.InQueryOwnRank((pErrCode, pOwnRank) => {
			UISceneController.Instance.TCPLoader(false);
			if(pErrCode == NetManager.ErrorCode.None) {
				var	pupMyRank	=	PopupManager.Instance.OpenPopup<PopMyRank>();

				// Always uses RankType.sp, whatever tab is selected.
				pupMyRank.InitData(RankType.sp, currentSeason, pOwnRank, pMyRankAction);
			} else {
				pageRanking.ShowErrCode(pErrCode);
			}
		});
	}
	#endregion

	public bool ActiveNewBadge()
    {
		// A null checkNew gives false; otherwise any positive period counter shows the badge.
		if (NetManager.checkNew != null)
        {
			if (NetManager.checkNew.rank_season > 0 || NetManager.checkNew.rank_daily > 0 ||
				NetManager.checkNew.rank_week > 0)
			{
				return true;
			}
        }

		return false;
    }
}
