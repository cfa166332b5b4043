/*
 * Runs a fashion audition panel that shows the week's theme and period, the user's vote count,
 * entry and vote buttons, a paged ranking grid with three tabs, and a 3D avatar preview.
 * SetAuditionInfo seeds the state from a first ranker response. Tab clicks and grid paging then go
 * through ReqFashionRankList, whose callback updates nowPage, bLastPage and nowRankTab before
 * UpdateGrid refills the list. Tapping a ranker fetches that user and swaps the preview avatar,
 * removing the old one with AvatarExit first. OnEnter wires the buttons and OnLeave tears the
 * avatar down.
 */
using GameLib;
using static GameLib.NetData;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ElementFashionAudition : BaseElementFashion
{
	/// <summary>
	/// Each value doubles as an index into btnRankTabs and, through ToString, as the tab name sent
	/// to the server; none (-1) means "keep the current tab".
	/// </summary>
	public enum RANK_TAB
	{
		none = -1,
		m = 0,
		f,
		t
	}

	public delegate void OnDetailCallback(long pUserSeq);

	public Sprite sprEnable;

	public Sprite sprDisbale;

	public Text txtTheme;

	public Text txtPeriod;

	public Text txtVoteCnt;

	public Text txtRegist;

	public Text txtNotRank;

	public Outline outlineVote;

	public Button[] btnRankTabs;

	public Button btnRegist;

	public Button btnVote;

	public Button btnDressCode;

	public GameObject avatarParent;

	public GameObject objDummyAvatar;

	public GameObject objNotRank;

	public GameObject objGridRect;

	public GameObject objOverlap;

	public GameObject objRegistNew;

	public GameObject objVoteNew;

	public ExtendScrollFashionRank grid;

	public AvatarBackground avatarBg;

	private Action onVoteRefreshCallback;

	private AvatarController avatar;

	private FashionInfo auditionInfo;

	private RANK_TAB nowRankTab;

	private static readonly Vector3 AVATAR_SCALE = new Vector3(190f, 190f, 190f);

	private static readonly Vector3 AVATAR_POSITION = new Vector3(0f, -235f, 0f);

	private static readonly Quaternion AVATAR_ROTATION = Quaternion.Euler(new Vector3(0f, 1f, 0f));

	private GameLib.NetData.User.Costume myCostume;

	private string strTheme;

	private string strPeriod;

	/// <summary>
	/// Chooses the grid's start index in UpdateGrid: true starts at item 0, false starts at the
	/// list's end, which suits loading a previous page.
	/// </summary>
	private bool bShowFirstItem;

	/// <summary>
	/// True when the last response held no rankers. It blocks next-page requests, and UpdateGrid
	/// then leaves the grid's previous contents in place.
	/// </summary>
	private bool bLastPage;

	/// <summary>
	/// Page of the last non-empty response; while it is 0, OnRequest ignores all paging.
	/// </summary>
	private int nowPage;

	public void SetVoteRefreshListener(Action pCallback)
	{
		onVoteRefreshCallback = pCallback;
	}

	public override void OnEnter()
	{
		base.gameObject.SetActive(true);
		objOverlap.SetActive(true);
		SetInteraction();
		ExtendScrollFashionDressCode.initDressCodeList();
	}

	public override void OnLeave()
	{
		AvatarExit();
		objOverlap.SetActive(false);
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Always resets to tab m. bShowFirstItem and bLastPage are set before UpdateGrid, which reads
	/// both.
	/// </summary>
	public void SetAuditionInfo(FashionInfo pAuditionInfo, FashionRanker pRankerInfo, List<GameLib.NetData.User> pUser)
	{
		auditionInfo = pAuditionInfo;
		nowRankTab = RANK_TAB.m;
		nowPage = pRankerInfo.page;
		bShowFirstItem = true;
		// One flag serves as both "nothing to show" and "last page", so an empty first response
		// hides the grid and also blocks paging.
		bool isEmpty = pRankerInfo.IsEmptyRankerInfo(NetManager.user.user_seq);
		bLastPage = isEmpty;
		UpdateAuditionInfo(pRankerInfo.list);
		UpdateBtnStates();
		UpdateGrid(pRankerInfo.list, isEmpty);
		UpdateRankTabBtnSprite();
		InitAvatar(pUser);
	}

	private void SetInteraction()
	{
		btnRegist.onClick.RemoveAllListeners();
		btnRegist.onClick.AddListener(OnCostumeRegist);
		btnVote.onClick.RemoveAllListeners();
		btnVote.onClick.AddListener(OnOpenFashionVote);
		btnDressCode.onClick.RemoveAllListeners();
		btnDressCode.onClick.AddListener(OnOpenDressCode);
		// Each iteration keeps its own local tab value for the closure. RemoveAllListeners keeps
		// repeated OnEnter calls from stacking handlers.
		for (int i = 0; i < btnRankTabs.Length; i++)
		{
			RANK_TAB type = (RANK_TAB)i;
			btnRankTabs[i].onClick.RemoveAllListeners();
			btnRankTabs[i].onClick.AddListener(delegate
			{
				UpdateTab(type);
			});
		}
	}

	private void UpdateAuditionInfo(List<FashionRanker.RankerInfo> pRankerList)
	{
		MissionTxtParam missionTxtParam = NetTable.GetMissionTxtParam(auditionInfo.last_week_id);
		txtTheme.text = (strTheme = ((missionTxtParam != null) ? missionTxtParam.title : string.Empty));
		txtPeriod.text = (strPeriod = ((missionTxtParam != null) ? missionTxtParam.des : string.Empty));
		// The vote count is the user's own entry's fashion value, or 0 when the user is not in the
		// list.
		int myIndex = -1;
		for (int i = 0; i < pRankerList.Count; i++)
		{
			if (pRankerList[i].user_seq == NetManager.user.user_seq)
			{
				myIndex = i;
				break;
			}
		}
		txtVoteCnt.text = string.Format(NetTable.GetUITxt("common_number3"), (myIndex >= 0) ? pRankerList[myIndex].fashion : 0);
		txtRegist.text = ((!auditionInfo.enter_yn.Equals("y")) ? NetTable.GetUITxt("fashionista_audition_button_00") : NetTable.GetUITxt("fashionista_audition_button_01"));
	}

	private void UpdateBtnStates()
	{
		bool isEntered = auditionInfo.enter_yn.Equals("y");
		bool isVoteOpen = auditionInfo.vote_yn.Equals("y");
		// Voting needs both an entry and an open vote.
		btnVote.interactable = (isEntered && isVoteOpen);
		outlineVote.enabled = (isEntered && isVoteOpen);
		objRegistNew.SetActive(!isEntered);
		// checkNew may be null; the badge shows only when fashion_cnt is above 0.
		objVoteNew.SetActive(NetManager.checkNew != null && NetManager.checkNew.fashion_cnt > 0);
	}

	private void OnCostumeRegist()
	{
		UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_COSTUME_AUDITION);
		MainUICostumeAudition mainUICostumeAudition = UISceneController.Instance.current as MainUICostumeAudition;
		// myCostume comes from InitAvatar and is null when no user was supplied.
		mainUICostumeAudition.SetAuditionInfo(strTheme, strPeriod, myCostume);
	}

	private void OnOpenFashionVote()
	{
		UISceneController.Instance.TCPLoader(true);
		NetManager.ReqInqueryFashionVoteInfo(false, delegate(NetManager.ErrorCode pError, FashionVoteInfo pVoteInfo, List<GameLib.NetData.User> pFirstUser, List<GameLib.NetData.User> pSecondUser)
		{
			UISceneController.Instance.TCPLoader(false);
			// An OK reply with null vote info does nothing. ERROR_FASHIONISTA_TIME_LACK_01 shows
			// its alert and then returns to the main page.
			if (NetManager.ErrorCode.OK == pError)
			{
				if (pVoteInfo != null)
				{
					// The preview avatar is removed before the popup opens. The close callback
					// lets the owner refresh the panel.
					AvatarExit();
					PopFashionVote popFashionVote = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopFashionVote>();
					popFashionVote.InitData(strTheme, pVoteInfo);
					popFashionVote.SetCloseCallback(delegate
					{
						if (onVoteRefreshCallback != null)
						{
							onVoteRefreshCallback();
						}
					});
				}
			}
			else
			{
				ShowErrCode(pError);
				if (pError == NetManager.ErrorCode.ERROR_FASHIONISTA_TIME_LACK_01)
				{
					UISceneController.Instance.BackToMain();
				}
			}
		});
	}

	private void OnOpenDressCode()
	{
		SingletonWithMono<PopupManager>.Instance.OpenPopup<PopFashionDressCodeBuy>();
	}

	private void UpdateTab(RANK_TAB pTab)
	{
		if (nowRankTab != pTab)
		{
			// Tab m starts at page 0 and the other tabs at page 1. nowRankTab only changes after a
			// successful reply.
			int pReqPage = (pTab != RANK_TAB.m) ? 1 : 0;
			ReqFashionRankList(pReqPage, pTab);
		}
	}

	private void ReqFashionRankList(int pReqPage, RANK_TAB pTab = RANK_TAB.none)
	{
		// none is used for paging and reuses the current tab.
		string tabName = (pTab == RANK_TAB.none) ? nowRankTab.ToString() : pTab.ToString();
		UISceneController.Instance.TCPLoader(true);
		NetManager.ReqInqueryFashionRanker(tabName, pReqPage, delegate(NetManager.ErrorCode pError, FashionRanker pRankerInfo)
		{
			UISceneController.Instance.TCPLoader(false);
			if (NetManager.ErrorCode.OK != pError)
			{
				ShowErrCode(pError);
				return;
			}
			// For example, an empty page 1 sets isEmpty and bLastPage, so the "not ranked" text
			// shows. An empty page 3 sets only bLastPage, so the grid stays visible. Page 0
			// decides emptiness through IsEmptyRankerInfo instead.
			bLastPage = (pRankerInfo.list.Count == 0);
			bool isEmpty = pReqPage <= 1 && bLastPage;
			if (pReqPage == 0)
			{
				isEmpty = pRankerInfo.IsEmptyRankerInfo(NetManager.user.user_seq);
				bLastPage = isEmpty;
			}
			// On an empty page nowPage keeps the last loaded page, so paging stays anchored to
			// real data.
			if (!bLastPage)
			{
				nowPage = pRankerInfo.page;
			}
			if (pTab != RANK_TAB.none)
			{
				nowRankTab = pTab;
				UpdateRankTabBtnSprite();
			}
			UpdateGrid(pRankerInfo.list, isEmpty);
		});
	}

	private void UpdateGrid(List<FashionRanker.RankerInfo> pRankingList, bool pIsEmpty)
	{
		objGridRect.gameObject.SetActive(!pIsEmpty);
		objNotRank.SetActive(pIsEmpty);
		if (pIsEmpty)
		{
			// Tab m tells the user they have not joined; other tabs say there is no ranking.
			txtNotRank.text = ((nowRankTab != RANK_TAB.m) ? NetTable.GetUITxt("fashionista_audition_notrank") : NetTable.GetUITxt("fashionista_audition_notjoin"));
		}
		if (!bLastPage)
		{
			// The grid shows rankers by ascending rank, whatever order the server sends.
			pRankingList.Sort((FashionRanker.RankerInfo x, FashionRanker.RankerInfo y) => x.rank.CompareTo(y.rank));
			// The detail handler replaces the avatar only when the reply holds a non-null first
			// user, and shows that user's vote count in txtVoteCnt.
			grid.SetDetailListener(delegate(long pUserSeq)
			{
				UISceneController.Instance.TCPLoader(true);
				NetManager.ReqInqueryJoinedFashion(pUserSeq, delegate(NetManager.ErrorCode pError, List<GameLib.NetData.User> pUser, int pFashion)
				{
					UISceneController.Instance.TCPLoader(false);
					if (NetManager.ErrorCode.OK == pError)
					{
						if (pUser != null && pUser.Count > 0 && pUser[0] != null)
						{
							AvatarExit();
							UpdateAvatar(pUser[0]);
							objDummyAvatar.SetActive(false);
							txtVoteCnt.text = string.Format(NetTable.GetUITxt("common_number3"), pFashion);
						}
					}
					else
					{
						ShowErrCode(pError);
					}
				});
			});
			grid.SetCondition(pRankingList);
			grid.Init((!bShowFirstItem) ? pRankingList.Count : 0, false, OnRequest);
			// Auto-scrolls to the user's own row only on tab m and only when the list is longer
			// than the grid's minimum view.
			if (pRankingList.Count > grid.gridMinViewAmount && nowRankTab == RANK_TAB.m)
			{
				int myIndex = -1;
				for (int i = 0; i < pRankingList.Count; i++)
				{
					if (pRankingList[i].user_seq == NetManager.user.user_seq)
					{
						myIndex = i;
						break;
					}
				}
				if (myIndex >= 0)
				{
					grid.MoveGridItems(myIndex, true);
				}
			}
		}
	}

	/// <summary>
	/// bNextPage false means the previous page. For example, with nowPage 3 a previous request asks
	/// for page 2 with bShowFirstItem false, and a next request asks for page 4 unless bLastPage is
	/// set.
	/// </summary>
	private void OnRequest(bool bNextPage)
	{
		if (nowPage == 0)
		{
			return;
		}
		if (!bNextPage && nowPage > 1)
		{
			bShowFirstItem = false;
			ReqFashionRankList(nowPage - 1);
		}
		else if (bNextPage && !bLastPage)
		{
			bShowFirstItem = true;
			ReqFashionRankList(nowPage + 1);
		}
	}

	private void UpdateRankTabBtnSprite()
	{
		// With nowRankTab as none the index is -1, so every tab gets the disabled sprite.
		int tabIndex = (int)nowRankTab;
		for (int i = 0; i < btnRankTabs.Length; i++)
		{
			bool isSelected = i == tabIndex;
			btnRankTabs[i].GetComponent<Image>().sprite = ((!isSelected) ? sprDisbale : sprEnable);
		}
	}

	private void InitAvatar(List<GameLib.NetData.User> pUser)
	{
		// The dummy avatar stands in whenever there is no usable first user.
		bool hasUser = pUser != null && pUser.Count > 0 && null != pUser[0];
		objDummyAvatar.SetActive(!hasUser);
		myCostume = (hasUser ? pUser[0].costume : null);
		UpdateAvatar(hasUser ? pUser[0] : null);
	}

	private void UpdateAvatar(GameLib.NetData.User pUser)
	{
		if (pUser != null)
		{
			// This overwrites the avatar field that AvatarExit destroys, so the detail path calls
			// AvatarExit before it.
			avatar = AvatarFactory.CreateAvatar(new AvatarBase(pUser), true);
			avatar.transform.SetParent(avatarParent.transform);
			avatar.transform.localScale = AVATAR_SCALE;
			avatar.transform.localPosition = AVATAR_POSITION;
			avatar.transform.localRotation = AVATAR_ROTATION;
			avatar.ReadyFashionMode();
			avatar.JumpDownAndMyMotion(true);
			avatar.UnsetIdoleStarEffect();
			avatar.UnsetScoreStarEffect();
		}
		// The background is set even without a user, using an empty string.
		avatarBg.SetData((pUser != null) ? pUser.deco.r : string.Empty, true, true);
	}

	private void AvatarExit()
	{
		if (avatar != null)
		{
			avatar.ExitFashionMode();
			// The field is cleared after the destroy, so later AvatarExit calls only turn off the
			// background effect.
			UnityEngine.Object.DestroyImmediate(avatar.gameObject);
			avatar = null;
		}
		avatarBg.SetEffectActive(false);
	}

	private void ShowErrCode(NetManager.ErrorCode errCode)
	{
		// The alert text is looked up by the error code's enum name.
		UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt(errCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty));
	}
}
