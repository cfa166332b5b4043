/*
 * A Unity UI page state shows a row of menu buttons for either the idol-star page or the ranking
 * page, and sends each click to a network request that opens a follow-up page. InitBtns finds the
 * PageButton entry for the requested page and, on the ranking page, drops disabled tournament
 * entries from it. It gives that entry's strElementContents to contentsMarks and its sprites to
 * UpdateBtnImages, then rebinds the click listeners. Each click handler turns the loader on with
 * TCPLoader(true) and calls a NetManager query. The callback turns the loader off, then either
 * changes page and hands over the data or shows an alert through ShowErrorCode.
 */
using System;
using System.Collections.Generic;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class MainUIIdolStar : UIBaseState
{
	/// <summary>
	/// Pairs the inherited page and strElementContents with one sprite per button slot; the
	/// trimming in InitBtns treats btns and strElementContents as index-aligned arrays.
	/// </summary>
	[Serializable]
	public class PageButton : CustomEventMarkData
	{
		public Sprite[] btns;
	}

	[SerializeField]
	private PageButton[] pageBtns;

	[SerializeField]
	private Button[] btns;

	[SerializeField]
	private ElementContentsMark[] contentsMarks;

	[SerializeField]
	private GameObject[] objNew;

	[SerializeField]
	private Sprite sprFashionOff;

	/// <summary>
	/// Copied into the inherited preve every time the state is entered.
	/// </summary>
	[SerializeField]
	private UIBaseState prevPage;

	/// <summary>
	/// Indexed in parallel with btns by UpdateBtnImages, so it needs an entry for every slot a page
	/// shows.
	/// </summary>
	public Image[] imgBtns;

	public GridLayoutGroup gridLayout;

	/// <summary>
	/// The default cell size is used when a page has fewer than three sprites, and the small size
	/// when it has three or more.
	/// </summary>
	private static readonly Vector2 SIZE_DEFAULT = new(500f, 500f);

	private static readonly Vector2 SIZE_SMALL = new(418f, 418f);

	private static readonly int SPACE_DEFAULT = 100;

	private static readonly int SPACE_SMALL = 0;

	/// <summary>
	/// The slot that shows sprFashionOff on the IDOLSTAR page while fashion is closed.
	/// </summary>
	private readonly int FashionIdx = 1;

	/// <summary>
	/// Stored together with isFashionOpen so the parameterless InitBtns can redraw with the last
	/// page and fashion flag.
	/// </summary>
	private UIHelper.CheckPage btnPage;

	private bool isFashionOpen;

	public override void OnEnter()
	{
		preve = prevPage;
		// Passing false and null clears the content marks until InitBtns supplies the page's IDs.
		UIHelper.SetActiveChangeContentsID(contentsMarks, false, null);
		base.gameObject.SetActive(true);
	}

	public void InitBtns()
	{
		// Before the two-argument overload has run, btnPage holds the enum's default value and
		// isFashionOpen is false.
		InitBtns(btnPage, isFashionOpen);
	}

	public void InitBtns(UIHelper.CheckPage pBtnPage, bool pIsFashionOpen = false)
	{
		btnPage = pBtnPage;
		isFashionOpen = pIsFashionOpen;
		PageButton pageButton = null;
		// A linear scan that keeps the last matching entry; if nothing matches, pageButton stays
		// null, contentsMarks get null, and UpdateBtnImages returns without touching the images.
		int pageBtnCount = pageBtns.Length;
		int i = 0;
		while (true)
		{
			if (i >= pageBtnCount)
			{
				break;
			}
			if (pageBtns[i].page == btnPage)
			{
				pageButton = pageBtns[i];
			}
			i++;
		}
		if ((NetManager.DisableTournamentRank || NetManager.DisableWorldTournamentRank) && btnPage == UIHelper.CheckPage.RANKING && pageButton != null)
		{
			// Builds a new entry so the serialized PageButton keeps its full arrays for later
			// calls.
			PageButton trimmedButton = new PageButton();
			trimmedButton.page = pageButton.page;
			// Both arrays shrink by one slot for each tournament flag that is set, matching the
			// number of entries the copy below skips.
			int removedCount = (NetManager.DisableTournamentRank && NetManager.DisableWorldTournamentRank) ? 2 : 1;
			trimmedButton.strElementContents = new string[pageButton.strElementContents.Length - removedCount];
			trimmedButton.btns = new Sprite[pageButton.btns.Length - removedCount];
			int srcIdx = 0;
			int dstIdx = 0;
			// For example, with three sprites and only DisableWorldTournamentRank set, sources 0
			// and 1 go to slots 0 and 1 and source 2 is skipped; with only DisableTournamentRank
			// set, sources 0 and 2 go to slots 0 and 1. The bound is btns.Length, so
			// strElementContents must be at least as long.
			for (srcIdx = 0; srcIdx < pageButton.btns.Length; srcIdx++)
			{
				if (!NetManager.DisableTournamentRank || srcIdx != 1)
				{
					if (NetManager.DisableWorldTournamentRank && srcIdx == 2)
					{
						continue;
					}
					trimmedButton.strElementContents[dstIdx] = pageButton.strElementContents[srcIdx];
					trimmedButton.btns[dstIdx] = pageButton.btns[srcIdx];
					dstIdx++;
				}
			}
			pageButton = trimmedButton;
		}
		UIHelper.SetActiveChangeContentsID(contentsMarks, true, (pageButton != null) ? pageButton.strElementContents : null);
		// Only IDOLSTAR and RANKING update images and listeners; any other page sets the content
		// marks but leaves the buttons as the previous call left them.
		switch (btnPage)
		{
		case UIHelper.CheckPage.IDOLSTAR:
			BaseMain<Main>.Instance.UpdateBackText(NetTable.GetUITxt("MAIN_PAGE_IDOL"));
			// Each flag drives the objNew badge at the same index: the first slot is never marked,
			// and the second is marked when checkNew reports fashion_enter or fashion_cnt above
			// zero.
			UpdateBtnImages(pageButton, btnPage, isFashionOpen, new bool[2]
			{
				false,
				NetManager.checkNew != null && (NetManager.checkNew.fashion_enter > 0 || NetManager.checkNew.fashion_cnt > 0)
			});
			btns[0].ClearAndAddListener(OnOpenNiceRank);
			btns[1].ClearAndAddListener(OnOpenFashionRank);
			break;
		case UIHelper.CheckPage.RANKING:
			BaseMain<Main>.Instance.UpdateBackText(NetTable.GetUITxt("MAIN_PAGE_RANKING"));
			UpdateBtnImages(pageButton, btnPage, isFashionOpen, new bool[2]
			{
				NetManager.checkNew != null && (NetManager.checkNew.rank_season > 0 || NetManager.checkNew.rank_week > 0 || NetManager.checkNew.rank_daily > 0),
				false
			});
			btns[0].ClearAndAddListener(OnOpenRanking);
			// These branches follow the trimming above: with one flag set, slot 1 opens whichever
			// tournament remains, and slot 2 loses its listener.
			if (NetManager.DisableTournamentRank && NetManager.DisableWorldTournamentRank)
			{
				btns[1].onClick.RemoveAllListeners();
				btns[2].onClick.RemoveAllListeners();
			}
			else if (NetManager.DisableTournamentRank || NetManager.DisableWorldTournamentRank)
			{
				// The flags are read again when the button is clicked, not when InitBtns runs.
				btns[1].ClearAndAddListener(delegate
				{
					if (NetManager.DisableTournamentRank)
					{
						OnOpenWorldTournament();
					}
					else
					{
						OnOpenTournament();
					}
				});
				btns[2].onClick.RemoveAllListeners();
			}
			else
			{
				btns[1].ClearAndAddListener(OnOpenTournament);
				btns[2].ClearAndAddListener(OnOpenWorldTournament);
			}
			break;
		}
	}

	public override void OnLeave()
	{
		base.gameObject.SetActive(false);
	}

	private void UpdateBtnImages(PageButton pTargetPageBtn, UIHelper.CheckPage pBtnPage, bool pIsFashionOpen = false, bool[] pObjNew = null)
	{
		if (pTargetPageBtn == null)
		{
			return;
		}
		int btnCount = pTargetPageBtn.btns.Length;
		// With two sprites the grid uses 500 cells and 100 spacing; with three it uses 418 cells
		// and 0 spacing.
		bool useDefaultSize = btnCount < 3;
		for (int i = 0; i < btns.Length; i++)
		{
			if (i < btnCount)
			{
				btns[i].gameObject.SetActive(value: true);
				// A closed fashion slot shows the off sprite, and its image stops catching pointer
				// raycasts.
				bool isFashionClosed = pBtnPage == UIHelper.CheckPage.IDOLSTAR && i == FashionIdx && !pIsFashionOpen;
				imgBtns[i].sprite = (isFashionClosed ? sprFashionOff : pTargetPageBtn.btns[i]);
				imgBtns[i].raycastTarget = !isFashionClosed;
				Vector2 temp = Vector2.zero;
				gridLayout.cellSize = (useDefaultSize ? SIZE_DEFAULT : SIZE_SMALL);
				gridLayout.spacing = temp.SetX(useDefaultSize ? SPACE_DEFAULT : SPACE_SMALL);
			}
			else
			{
				btns[i].gameObject.SetActive(value: false);
				// Stops at the first unused slot, so only the button at index btnCount is hidden. This
				// works because there are at most three buttons and at least two are always shown.
				break;
			}
		}
		// A badge is shown only when pObjNew has a true entry at its index; a null or shorter
		// array hides the rest.
		for (int j = 0; j < objNew.Length; j++)
		{
			objNew[j].gameObject.SetActive(pObjNew != null && j < pObjNew.Length && pObjNew[j]);
		}
	}

	private void OnOpenNiceRank()
	{
		// When the feature is disabled, the handler shows an alert with the off text and sends no
		// request.
		if (NetManager.DisableNiceRank)
		{
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt("wonderful_audition_off"), 32, "message_btn_confirm", "message_btn_cancel"));
		}
		else
		{
			UISceneController.Instance.TCPLoader(true);
			NetManager.InQueryRankNiceSeason(delegate(NetManager.ErrorCode pErrCode, List<string> pSeasonList)
			{
				UISceneController.Instance.TCPLoader(false);
				// NETWORK_IGNORE is the code that leads to the page change; the new current state
				// is then cast to MainUINiceRank and given the season list.
				if (pErrCode == NetManager.ErrorCode.NETWORK_IGNORE)
				{
					FirebaseLogEvnet.Instance.FirebaseLogEvent("NICE_IDOL_BUTTON_TOUCH");
					UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_NICE_RANK, false, true);
					MainUINiceRank niceRankPage = UISceneController.Instance.current as MainUINiceRank;
					niceRankPage.InitData(pSeasonList);
				}
				else
				{
					ShowErrorCode(pErrCode);
				}
			});
		}
	}

	private void OnOpenFashionRank()
	{
		if (NetManager.DisableFashionistas)
		{
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt("fashionista_audition_off"), 32, "message_btn_confirm", "message_btn_cancel"));
		}
		else
		{
			UISceneController.Instance.TCPLoader(true);
			// Two requests are chained, so the loader stays on until the second callback ends or
			// the first one fails, which is why the failure branch turns it off itself.
			NetManager.CostumeProductsRefresh(false, delegate(NetManager.ErrorCode error, NetData.BadgeSaleInfo pBadgeSaleInfo)
			{
				if (error == NetManager.ErrorCode.NETWORK_IGNORE)
				{
					ShopHelper.SetProductList(pBadgeSaleInfo);
					// The refresh flag is true only when checkNew exists and its fashion_enter
					// counter is zero.
					bool pIsNeedFashionEnterRefresh = NetManager.checkNew != null && NetManager.checkNew.fashion_enter == 0;
					NetManager.FashionEnterRequest("m", 0, pIsNeedFashionEnterRefresh, delegate(NetManager.ErrorCode pErrCode, NetData.FashionInfo pAuditionInfo, NetData.FashionRanker pRankerInfo, List<NetData.User> pUserInfo)
					{
						UISceneController.Instance.TCPLoader(false);
						if (pErrCode == NetManager.ErrorCode.NETWORK_IGNORE)
						{
							// If the request succeeds but either info is null, the loader is
							// turned off and nothing else happens.
							if (pAuditionInfo != null && pRankerInfo != null)
							{
								FirebaseLogEvnet.Instance.FirebaseLogEvent("FASHION_BUTTON_TOUCH");
								UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_FASHIONISTA, false, true);
								MainUIFashionRank fashionRankPage = UISceneController.Instance.current as MainUIFashionRank;
								fashionRankPage.SetFashionAuditionInfo(pAuditionInfo, pRankerInfo, pUserInfo);
							}
						}
						else
						{
							ShowErrorCode(pErrCode);
						}
					});
				}
				else
				{
					UISceneController.Instance.TCPLoader(false);
					ShowErrorCode(error);
				}
			});
		}
	}

	private void OnOpenRanking()
	{
		UISceneController.Instance.TCPLoader(true);
		NetManager.InQueryTopRanker(delegate(NetManager.ErrorCode errCode, NetData.InQueryRankingInfo season, NetData.InQueryRankingInfo week, NetData.InQueryRankingInfo honor)
		{
			UISceneController.Instance.TCPLoader(false);
			if (errCode == NetManager.ErrorCode.NETWORK_IGNORE)
			{
				// All three top-ranker lists must be non-null; otherwise the user stays on this
				// page with no alert.
				if (season.top_rankers != null && week.top_rankers != null && honor.top_rankers != null)
				{
					FirebaseLogEvnet.Instance.FirebaseLogEvent("RANKING_BUTTON_TOUCH");
					UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_RANKING, false, true);
					// Set on the newly entered state right after ChangePage and before its data is
					// initialised.
					UISceneController.Instance.current.doPrevOnLeave = true;
					(UISceneController.Instance.current as MainUIRanking).InitData(UIHelper.CheckPage.RANKING, season, week, honor);
				}
			}
			else
			{
				ShowErrorCode(errCode);
			}
		});
	}

	private void OnOpenTournament()
	{
		UISceneController.Instance.TCPLoader(true);
		NetManager.InQueryTournamentTopRanker(false, delegate(NetManager.ErrorCode errCode, NetData.TournamentRankingInfo pUserOpens, NetData.TournamentRankingInfo pUserPersons, NetData.TournamentRankingInfo pGmPersons, NetData.TournamentRankingInfo pGmCouples, NetData.TournamentRankingInfo pGmFams)
		{
			UISceneController.Instance.TCPLoader(false);
			if (errCode == NetManager.ErrorCode.NETWORK_IGNORE)
			{
				FirebaseLogEvnet.Instance.FirebaseLogEvent("TOURNAMET_RANKING_BUTTON_TOUCH");
				UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_RANKING, false, true);
				// The five infos are passed to InitData in the same order the callback receives
				// them.
				UISceneController.Instance.current.doPrevOnLeave = true;
				(UISceneController.Instance.current as MainUIRanking).InitData(UIHelper.CheckPage.TOURNAMENT, new NetData.TournamentRankingInfo[5] { pUserOpens, pUserPersons, pGmPersons, pGmCouples, pGmFams });
			}
			else
			{
				ShowErrorCode(errCode);
			}
		});
	}

	private void OnOpenWorldTournament()
	{
		// The main UDP keep-alive is turned off and IsWorldServer is set before the world request
		// starts; every failure path before the ranking page opens sets IsWorldServer back to
		// false.
		if (NetUDPController.Instance.isMainEnabled)
		{
			NetUDPController.Instance.mainHandler.isKeepAliveEnabled = false;
		}
		DynamicEnvironment.IsWorldServer = true;
		UISceneController.Instance.TCPLoader(true);
		NetManager.ReqWorldGameEnter(delegate(NetManager.ErrorCode err)
		{
			if (err == NetManager.ErrorCode.NETWORK_IGNORE)
			{
				// The flow continues only when the user has a positive seq and a non-empty token
				// and keep-alive key; otherwise the loader is turned off and the flag is reset
				// without an alert.
				if (NetManager.user.GetSeq() > 0 && !string.IsNullOrEmpty(NetManager.user.GetToken()) && !string.IsNullOrEmpty(NetManager.user.GetKeepAliveKEY()))
				{
					OnOpenWorldTournamentEnter();
				}
				else
				{
					UISceneController.Instance.TCPLoader(false);
					DynamicEnvironment.IsWorldServer = false;
				}
			}
			else
			{
				UISceneController.Instance.TCPLoader(false);
				DynamicEnvironment.IsWorldServer = false;
				ShowErrorCode(err);
			}
		});
	}

	private void OnOpenWorldTournamentEnter()
	{
		// The true argument selects the world query; this callback turns off the loader that
		// OnOpenWorldTournament turned on.
		NetManager.InQueryTournamentTopRanker(true, delegate(NetManager.ErrorCode errCode, NetData.TournamentRankingInfo pUserOpens, NetData.TournamentRankingInfo pUserPersons, NetData.TournamentRankingInfo pGmPersons, NetData.TournamentRankingInfo pGmCouples, NetData.TournamentRankingInfo pGmFams)
		{
			// On success, IsWorldServer stays true while the world ranking page is shown.
			UISceneController.Instance.TCPLoader(false);
			if (errCode == NetManager.ErrorCode.NETWORK_IGNORE)
			{
				UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_RANKING, false, true);
				UISceneController.Instance.current.doPrevOnLeave = true;
				(UISceneController.Instance.current as MainUIRanking).InitDataWorld(UIHelper.CheckPage.WORLD_TOURNAMENT, new NetData.TournamentRankingInfo[3] { pGmPersons, pGmCouples, pGmFams });
			}
			else
			{
				DynamicEnvironment.IsWorldServer = false;
				ShowErrorCode(errCode);
			}
		});
	}

	private void ShowErrorCode(NetManager.ErrorCode errCode)
	{
		// The alert text is looked up by the error code's enum name.
		UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt(errCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel"));
	}
}
