/*
 * Shows a popup listing the current type's quests, plus one recommender when exactly one is given.
 * Each row either claims a reward through a server request or closes the popup and jumps to
 * another page. InitData picks the quest type and fills the texts, then UpdateGrid sorts the rows
 * and wires the row action. A successful claim sets bBadgeRefresh, so OnLeave dispatches a badge
 * update. A jump sets bMove, which OnLeave passes to the close listener. SetCloseListener must be
 * called again for each opening, because OnLeave clears the listener after using it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using GameLib;
using static GameLib.NetData;

public class PopBonusQuest : UIBasePopup
{
	/// <summary>
	/// Row find_type value that is not a page enum name. OnMove's default branch compares against
	/// it and opens the attendance reward popup instead of changing page.
	/// </summary>
	private static readonly string POP_ATTEND_REWARD = "PopAttendReward";

	public delegate void OnCloseCallback(bool pIsMove);

	public delegate void OnRewardActionCallback(bool pIsReceive, GuideMissionParam pQuest);

	/// <summary>
	/// Invoked at most once per close from OnLeave, then set to null, so a listener does not carry
	/// over into the next opening of this popup.
	/// </summary>
	private PopBonusQuest.OnCloseCallback onCloseCallback;

	public Text txtTitle;

	public Text txtRecommenderLevel;

	public Text txtRecommenderNickname;

	public Text txtDesc;

	public GameObject objRecommend;

	public Button btnClose;

	public ExtendScrollBonusQuest grid;

	public Gradation gradationRecommendNickName;

	/// <summary>
	/// Reset in OnEnter and set only after a successful reward claim. OnLeave reads it to send a
	/// single badge update, however many rewards were claimed.
	/// </summary>
	private bool bBadgeRefresh;

	/// <summary>
	/// True only when the popup closes because a row asked to navigate. OnLeave hands this value to
	/// the close listener.
	/// </summary>
	private bool bMove;

	/// <summary>
	/// Quest type chosen in InitData. It picks the title text and is compared with the types in
	/// each reward reply.
	/// </summary>
	private int nowQuestType;

	public void SetCloseListener(PopBonusQuest.OnCloseCallback pCallback)
	{
		this.onCloseCallback = pCallback;
	}

	/// <summary>
	/// Both flags are reset on every entry, so values from an earlier opening never reach OnLeave.
	/// </summary>
	public override void OnEnter()
	{
		this.bBadgeRefresh = false;
		this.SetInteraction();
		this.bMove = false;
	}

	public override void OnLeave()
	{
		if (this.bBadgeRefresh)
		{
			CustomEventManager.DispatchEvent(CustomEvt.UPDATE_BADGE_OBJECT, new object[0]);
		}
		if (this.onCloseCallback != null)
		{
			this.onCloseCallback(this.bMove);
		}
		this.onCloseCallback = null;
		base.OnLeave();
	}

	private void SetInteraction()
	{
		// Clearing listeners before adding one keeps repeated entries from stacking handlers;
		// otherwise one click would call ClosePopup once per earlier entry.
		this.btnClose.onClick.RemoveAllListeners();
		this.btnClose.onClick.AddListener(new UnityAction(PopupManager.Instance.ClosePopup));
	}

	public void InitData(List<NewbieQuestInfo> pQuestList, List<RecommendObj> pRecommender)
	{
		// A quest entry in hotTimeStatus wins. If there is none, the first list item's type is
		// used, and an empty list gives 0. Example: hotTimeStatus null and first quest_type 1
		// gives 1.
		this.nowQuestType = ((NetManager.hotTimeStatus == null || NetManager.hotTimeStatus.quest == null) ? ((pQuestList.Count <= 0) ? 0 : pQuestList[0].quest_type) : NetManager.hotTimeStatus.quest.quest_type);
		// D2 pads the type to two digits, so type 1 reads the key guidemission_pop_title_01 and
		// type 0 reads guidemission_pop_title_00.
		this.txtTitle.text = NetTable.GetUITxt(string.Format("guidemission_pop_title_{0:D2}", this.nowQuestType));
		// Only types 0 and 1 log an event; any other type logs nothing.
		if (this.nowQuestType == 0)
		{
			FirebaseLogEvnet.Instance.FirebaseLogEvent("NEW_USER_QUEST_BUTTON_TOUCH");
		}
		else if (this.nowQuestType == 1)
		{
			FirebaseLogEvnet.Instance.FirebaseLogEvent("RETURN_USER_QUEST_BUTTON_TOUCH");
		}
		// Exactly one recommender shows the panel and the alternate notice. Zero or two or more
		// hide the panel and use the plain notice.
		if (pRecommender.Count.Equals(1))
		{
			this.objRecommend.SetActive(true);
			this.txtDesc.text = NetTable.GetUITxt("guidemission_pop_notice_01");
			// The common_level text is used as a format string with the recommender's lvl as
			// argument {0}.
			this.txtRecommenderLevel.text = string.Format(NetTable.GetUITxt("common_level"), pRecommender[0].lvl);
			this.txtRecommenderNickname.text = pRecommender[0].nickname;
			this.gradationRecommendNickName.Init(pRecommender[0].deco_n, null);
		}
		else
		{
			this.objRecommend.SetActive(false);
			this.txtDesc.text = NetTable.GetUITxt("guidemission_pop_notice");
		}
		this.UpdateGrid(pQuestList);
	}

	private void UpdateGrid(List<NewbieQuestInfo> pQuestList)
	{
		// Sorts the caller's list in place, ascending by quest_no, so the caller also sees the new
		// order.
		pQuestList.Sort((NewbieQuestInfo x, NewbieQuestInfo y) => x.quest_no.CompareTo(y.quest_no));
		// The row action picks between the two paths. pIsReceive true claims the reward by
		// mission_id; false navigates by find_type.
		this.grid.SetMoveSceneListener(delegate(bool pIsReceive, GuideMissionParam pQuest)
		{
			if (pIsReceive)
			{
				this.OnRewardReceive(pQuest.mission_id);
			}
			else
			{
				this.OnMove(pQuest.find_type);
			}
		});
		this.grid.SetCondition(pQuestList);
		// Moves the grid back to a zero anchored position after each rebuild.
		this.grid.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
	}

	private void OnMove(string pPageType)
	{
		// Set before ClosePopup so the flag is already true whenever OnLeave reads it and reports
		// the close as a move.
		this.bMove = true;
		PopupManager.Instance.ClosePopup();
		// Strings that match no Page name become NONE and fall to the default branch. There only
		// POP_ATTEND_REWARD does anything more than close the popup. Each handler below runs after
		// the close was requested, so its alerts and loaders belong to the underlying scene.
		UISceneController.Page page = GameUtil.ConvertEnum<UISceneController.Page>(pPageType, UISceneController.Page.NONE);
		switch (page)
		{
		case UISceneController.Page.MAIN_PAGE_GARDEN:
			this.OnOpenGarden();
			return;
		case UISceneController.Page.MAIN_PAGE_STORYMODE:
			this.OnOpenSceario();
			return;
		case UISceneController.Page.MAIN_PAGE_COSTUME_STORE:
			this.OnOpenCostumeStore();
			return;
		case UISceneController.Page.MAIN_PAGE_ITEMSHOP:
			this.OnOpenItemShop();
			return;
		case UISceneController.Page.MAIN_PAGE_MAGIC_CARD:
			this.OnOpenMagicCard();
			return;
		case UISceneController.Page.MAIN_PAGE_FAM:
			this.OnOpenFam();
			return;
		case UISceneController.Page.MAIN_PAGE_BM_QUEST:
			this.OnOpenBmQuest();
			return;
		case UISceneController.Page.MAIN_PAGE_COUPLE:
			this.OnOpenCouple();
			return;
		case UISceneController.Page.MAIN_PAGE_SECRET_CUBE:
			this.OnOpenSecretCube();
			return;
		case UISceneController.Page.MAIN_PAGE_MAIL_BOX:
			this.OnOpenMailBox();
			return;
		case UISceneController.Page.MAIN_PAGE_MYBAG:
			this.OnOpenBag();
			return;
		case UISceneController.Page.MAIN_PAGE_COSTUME:
			this.OnOpenCostumeBag();
			return;
		case UISceneController.Page.MAIN_PAGE_RANKING:
			this.OnOpenIdolStar(UIHelper.CheckPage.RANKING);
			return;
		case UISceneController.Page.MAIN_PAGE_PERMANENT_QUEST:
			this.OnOpenCommonQuest();
			return;
		case UISceneController.Page.MAIN_PAGE_PERIOD_QUEST:
			this.OnOpenPeriodQuest();
			return;
		case UISceneController.Page.MAIN_PAGE_IDOL:
			this.OnOpenIdolStar(UIHelper.CheckPage.IDOLSTAR);
			return;
		case UISceneController.Page.MAIN_PAGE_FRIEND:
			// The friend page opens at once, with no level check or request.
			UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_FRIEND, false, true, false);
			return;
		case UISceneController.Page.MAIN_PAGE_SCOREBATTLE:
			this.OnOpenScoreBattle();
			return;
		case UISceneController.Page.MAIN_PAGE_LOBBY:
			this.OnOpenDancingHall();
			return;
		default:
			if (pPageType.Equals(PopBonusQuest.POP_ATTEND_REWARD))
			{
				PopupManager.Instance.OpenPopup<PopAttendReward>();
			}
			return;
		}
	}

	private void OnRewardReceive(string pQuestId)
	{
		// The loader stays up until the reply arrives. The callback hides it first, before either
		// the error path or the success path runs.
		UISceneController.Instance.TCPLoader(true);
		NetManager.RequestNewbieQuestComplete(pQuestId, delegate(NetManager.ErrorCode pErrorCode, List<NewbieQuestInfo> pQuestList, List<RecommendObj> pRecommender)
		{
			UISceneController.Instance.TCPLoader(false);
			if (pErrorCode != NetManager.ErrorCode.SUCCESS)
			{
				// Same alert as ShowErrorCode, built inline.
				UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt(pErrorCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
				return;
			}
			// noneOfCurrentType ends up true only when the server returns quests and none of them share the
			// type shown now. An empty reply leaves it false and rebuilds the grid with no rows.
			bool noneOfCurrentType = false;
			if (pQuestList.Count > 0)
			{
				noneOfCurrentType = true;
				for (int i = 0; i < pQuestList.Count; i++)
				{
					if (pQuestList[i].quest_type == this.nowQuestType)
					{
						noneOfCurrentType = false;
						break;
					}
				}
			}
			// Example: nowQuestType 1 and a reply with types [0, 0] keeps the current rows and
			// calls UpdateLastQuest. A reply containing any type-1 quest, or an empty reply,
			// rebuilds the grid.
			if (!noneOfCurrentType)
			{
				this.UpdateGrid(pQuestList);
			}
			else
			{
				this.grid.UpdateLastQuest();
			}
			// Reached only on success; the error branch returns earlier and leaves the badge flag
			// unchanged.
			this.bBadgeRefresh = true;
		});
	}

	private void OnOpenDancingHall()
	{
		// Lobby entry is gated at level 5 and reuses the FAM level-lack text.
		if (NetManager.user.lvl < 5)
		{
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt("ERROR_FAM_LEVEL_LACK"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
			return;
		}
		UISceneController.Instance.TCPLoader(true);
		NetManager.CodyRefresh(delegate(NetManager.ErrorCode err, List<Codi> coordiList)
		{
			UISceneController.Instance.TCPLoader(false);
			if (err == NetManager.ErrorCode.SUCCESS)
			{
				// Stores the refreshed list globally before the page change, so the lobby page
				// opens with it.
				NetManager.invenCodies = coordiList;
				UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_LOBBY, true, true, false);
			}
			else
			{
				this.ShowErrorCode(err);
			}
		});
	}

	private void OnOpenSceario()
	{
		// Builds a window of episodes around LastEpi. LastEpi 1 gives [1, 2]. With a maximum of
		// 10, LastEpi 10 gives [9, 10], and LastEpi 4 gives [3, 4, 5].
		int currentEpisode = GameConfiguration.Instance.LastEpi;
		int[] episode;
		if (currentEpisode == 1)
		{
			episode = new int[]
			{
				currentEpisode,
				currentEpisode + 1
			};
		}
		else if (currentEpisode >= MainUISenarioSelect.GetMaxEpisode())
		{
			episode = new int[]
			{
				currentEpisode - 1,
				currentEpisode
			};
		}
		else
		{
			episode = new int[]
			{
				currentEpisode - 1,
				currentEpisode,
				currentEpisode + 1
			};
		}
		bool allRecorded = true;
		int episodeIndex = 0;
		// allRecorded stays true only if every episode in the window already has a record. One missing
		// record triggers a fetch for the whole window before the page changes.
		while (episodeIndex < episode.Length)
		{
			if (allRecorded && !MainUISenarioSelect.IsExistRecord(episode[episodeIndex]))
			{
				allRecorded = false;
			}
			episodeIndex++;
		}
		if (!allRecorded)
		{
			// The page change waits in the callback until the requested records have arrived.
			MainUISenarioSelect.RequestRecordWithRating(episode, delegate
			{
				UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_STORYMODE, false, true, false);
			});
		}
		else
		{
			UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_STORYMODE, false, true, false);
		}
	}

	private void OnOpenCostumeStore()
	{
		UISceneController.Instance.TCPLoader(true);
		// On success the page is changed first, so current refers to the costume store. The
		// product list is then stored before the store's tab refresh reads it.
		NetManager.CostumeEnterRequest(delegate(NetManager.ErrorCode errCode, BadgeSaleInfo pBadgeSaleInfo, List<Codi> coordis)
		{
			UISceneController.Instance.TCPLoader(false);
			if (errCode == NetManager.ErrorCode.SUCCESS)
			{
				UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_COSTUME_STORE, false, true, false);
				ShopHelper.SetProductList(pBadgeSaleInfo);
				UISceneController.Instance.current.GetComponent<MainUICostumeStore>().UpdateTabEnforce();
			}
			else
			{
				this.ShowErrorCode(errCode);
			}
		});
	}

	private void OnOpenItemShop()
	{
		UISceneController.Instance.TCPLoader(true);
		// Two requests run in a chain with the loader held between them. It is hidden in the outer
		// failure branch or in the inner callback. The cool-time result is captured and passed to
		// the item shop after the second reply.
		NetManager.GachaCoolTimeRefresh(delegate(NetManager.ErrorCode errCode, CoolTimeGacha list)
		{
			if (errCode != NetManager.ErrorCode.SUCCESS)
			{
				this.ShowErrorCode(errCode);
				UISceneController.Instance.TCPLoader(false);
			}
			else
			{
				NetManager.CostumeItemRequest(0, new List<string>(), delegate(NetManager.ErrorCode pError, List<CostumeItemProduct> pItemList)
				{
					UISceneController.Instance.TCPLoader(false);
					if (pError == NetManager.ErrorCode.SUCCESS)
					{
						ShopHelper.SetProductList(pItemList);
						UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_ITEMSHOP, false, true, false);
						UISceneController.Instance.current.GetComponent<MainUIItemShop>().InitData(UIHelper.CheckPage.ITEMSHOP, list, string.Empty);
					}
					else
					{
						this.ShowErrorCode(pError);
					}
				});
			}
		});
	}

	private void OnOpenCouple()
	{
		UISceneController.Instance.TCPLoader(true);
		NetManager.CoupleOnEnterRequest(NetManager.user.user_seq, true, delegate(NetManager.ErrorCode errCode, List<CoupleInQuery> pResult)
		{
			UISceneController.Instance.TCPLoader(false);
			if (errCode == NetManager.ErrorCode.SUCCESS)
			{
				// Both static flags are set before the page change, so the new couple page reads
				// the new values.
				ChatUINetController.bWeddingOrCouple = false;
				MainUIDefault.IsRefreshAvatar = true;
				UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_COUPLE, false, true, false);
				// An empty or null result opens the no-couple category with no data. Otherwise it
				// opens the info category with the first entry.
				bool hasCouple = pResult != null && pResult.Count > 0;
				UISceneController.Instance.current.GetComponent<MainUICouple>().InitData((!hasCouple) ? null : pResult[0]);
				UISceneController.Instance.current.GetComponent<MainUICouple>().UpdateCategoryEnforce((!hasCouple) ? MainUICouple.Category.NOT : MainUICouple.Category.INFO, true);
			}
			else
			{
				this.ShowErrorCode(errCode);
			}
		});
	}

	private void OnOpenFam()
	{
		if (NetManager.user.lvl < 5)
		{
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt("ERROR_FAM_LEVEL_LACK"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
			return;
		}
		UISceneController.Instance.TCPLoader(true);
		// Three outcomes follow success. No fam info clears the user's fam fields, with auth 8 and
		// empty names, and opens the page with nulls. Exactly one entry copies the user's own
		// member data and then asks for attendance. More than one entry only hides the loader and
		// stays put.
		NetManager.ReqFAM_MemberWithInfo(-1, true, delegate(NetManager.ErrorCode errCode, List<FamInfo> pInfo, List<Friend> pList, List<FamWeekUserInfo> pTodayInfo)
		{
			if (errCode == NetManager.ErrorCode.SUCCESS)
			{
				if (pInfo == null || pInfo.Count == 0)
				{
					UISceneController.Instance.TCPLoader(false);
					NetManager.user.fam_seq = 0;
					NetManager.user.fam_nm = string.Empty;
					NetManager.user.auth = 8;
					NetManager.user.contribute = 0;
					NetManager.user.fam_mark = string.Empty;
					NetManager.user.fam_color = string.Empty;
					UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_FAM, false, true, false);
					UISceneController.Instance.current.GetComponent<MainUIFam>().SetMyFamInfo(null, null, null, null);
				}
				else if (pInfo.Count == 1)
				{
					// Looks for the current user's own row in the member list by user_seq. If the
					// user is absent, their fam fields keep their old values.
					Friend friend = null;
					for (int i = 0; i < pList.Count; i++)
					{
						if (pList[i].user_seq == NetManager.user.user_seq)
						{
							friend = pList[i];
							break;
						}
					}
					if (friend != null)
					{
						NetManager.user.fam_seq = friend.fam_seq;
						NetManager.user.fam_nm = friend.fam_nm;
						NetManager.user.auth = friend.auth;
						NetManager.user.fam_color = friend.fam_color;
						NetManager.user.contribute = friend.contribute;
						NetManager.user.fam_mark = friend.fam_mark;
					}
					// The loader is hidden only in this inner callback. Then the page opens with
					// the first fam info, the members, attendance and the day's info.
					NetManager.ReqInqueryAttendFam(delegate(NetManager.ErrorCode err, FamAttendStatus pAttend)
					{
						UISceneController.Instance.TCPLoader(false);
						if (err != NetManager.ErrorCode.SUCCESS)
						{
							this.ShowErrorCode(err);
							return;
						}
						UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_FAM, false, true, false);
						UISceneController.Instance.current.GetComponent<MainUIFam>().SetMyFamInfo(pInfo[0], pList, pAttend, pTodayInfo);
					});
				}
				else
				{
					UISceneController.Instance.TCPLoader(false);
				}
			}
			else
			{
				UISceneController.Instance.TCPLoader(false);
				this.ShowErrorCode(errCode);
			}
		});
	}

	private void OnOpenScoreBattle()
	{
		// The level check decides the message. A low level shows the level-lack text even when the
		// battle is also disabled; being disabled alone shows scorebattle_off.
		bool levelTooLow = NetManager.user.lvl < UIHelper.SCOREBATTLE_OPEN_LV;
		if (levelTooLow || NetManager.DisableScoreBattle)
		{
			string systemTxt;
			if (!levelTooLow)
			{
				systemTxt = NetTable.GetUITxt("scorebattle_off");
			}
			else
			{
				systemTxt = NetTable.GetSystemTxt("ERROR_FAM_LEVEL_LACK");
			}
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), systemTxt, 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
			return;
		}
		UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_SCOREBATTLE, false, true, false);
	}

	private void OnOpenGarden()
	{
		// Level is checked before the enable flag, so a low-level user never sees the coming-soon
		// text.
		bool levelTooLow = (NetManager.user.lvl < UIHelper.GARDEN_OPEN_LV);
		if (levelTooLow)
		{
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt("ERROR_GARDEN_LEVEL_LACK"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
			return;
		}
		if (!NetManager.EnableGarden)
		{
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt("common_comingsoon"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
			return;
		}
		UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_GARDEN, true, true, false);
	}

	private void OnOpenSecretCube()
	{
		UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_SECRET_CUBE, false, true, false);
	}

	private void OnOpenMagicCard()
	{
		UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_MAGIC_CARD, false, true, false);
	}

	private void OnOpenBmQuest()
	{
		UISceneController.Instance.TCPLoader(true);
		NetManager.SpecialAchieveInQuery(delegate(NetManager.ErrorCode errCode, List<SpecialInQuery> bmQuestList)
		{
			if (errCode == NetManager.ErrorCode.SUCCESS)
			{
				// A null or empty list shows a coming-soon alert and hides the loader before
				// returning, because the shared hide at the end is skipped.
				if (bmQuestList == null || bmQuestList.Count == 0)
				{
					UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt("common_comingsoon"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
					UISceneController.Instance.TCPLoader(false);
					return;
				}
				UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_BM_QUEST, false, true, false);
				UISceneController.Instance.current.GetComponent<MainUIBmQuest>().InitData(bmQuestList);
			}
			else
			{
				this.ShowErrorCode(errCode);
			}
			// Hides the loader after both the success and error branches.
			UISceneController.Instance.TCPLoader(false);
		});
	}

	private void OnOpenBag()
	{
		// Without a pending refresh the bag opens at once, with no request.
		if (!NetManager.IsNeedBagRefresh)
		{
			UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_MYBAG, false, true, false);
			return;
		}
		UISceneController.Instance.TCPLoader(true);
		NetManager.CostumeItemRefresh(delegate(NetManager.ErrorCode pError)
		{
			UISceneController.Instance.TCPLoader(false);
			if (pError != NetManager.ErrorCode.SUCCESS)
			{
				this.ShowErrorCode(pError);
			}
			else
			{
				UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_MYBAG, false, true, false);
			}
		});
	}

	private void OnOpenCostumeBag()
	{
		UISceneController.Instance.TCPLoader(true);
		NetManager.CodyRefresh(delegate(NetManager.ErrorCode err, List<Codi> coordiList)
		{
			UISceneController.Instance.TCPLoader(false);
			if (err == NetManager.ErrorCode.SUCCESS)
			{
				UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_COSTUME, false, true, false);
			}
			else
			{
				this.ShowErrorCode(err);
			}
		});
	}

	private void OnOpenCommonQuest()
	{
		UISceneController.Instance.TCPLoader(true);
		NetManager.AchievePermenetRefresh(string.Empty, UIHelper.PermanentQuestCondition.all, delegate(NetManager.ErrorCode pResultCode, List<AchievePermanent> pData)
		{
			UISceneController.Instance.TCPLoader(false);
			if (pResultCode == NetManager.ErrorCode.SUCCESS)
			{
				UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_PERMANENT_QUEST, false, true, false);
				// The cast assumes the page just opened has a MainUIQuest as current; the period
				// quest handler relies on the same thing.
				MainUIQuest mainUIQuest = UISceneController.Instance.current as MainUIQuest;
				mainUIQuest.OnReciveData(pData);
			}
			else
			{
				this.ShowErrorCode(pResultCode);
			}
		});
	}

	private void OnOpenPeriodQuest()
	{
		UISceneController.Instance.TCPLoader(true);
		NetManager.AchievePeriodRefresh(string.Empty, UIHelper.PeriodQuestCondition.all, delegate(NetManager.ErrorCode pResultCode, List<AchievePeriod> pData)
		{
			UISceneController.Instance.TCPLoader(false);
			if (pResultCode == NetManager.ErrorCode.SUCCESS)
			{
				UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_PERIOD_QUEST, false, true, false);
				MainUIQuest mainUIQuest = UISceneController.Instance.current as MainUIQuest;
				mainUIQuest.OnReciveData(pData);
			}
			else
			{
				this.ShowErrorCode(pResultCode);
			}
		});
	}

	private void OnOpenMailBox()
	{
		UISceneController.Instance.TCPLoader(true);
		NetManager.ReqMailProductsRefresh(0, new List<string>(), delegate(NetManager.ErrorCode pErrCode, BadgeSaleInfo pBadgeSaleInfo, List<CostumeItemProduct> pItemList)
		{
			UISceneController.Instance.TCPLoader(false);
			if (pErrCode == NetManager.ErrorCode.SUCCESS)
			{
				ShopHelper.SetProductList(pBadgeSaleInfo);
				ShopHelper.SetProductList(pItemList);
				UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_MAIL_BOX, false, true, false);
			}
			else
			{
				this.ShowErrorCode(pErrCode);
			}
		});
	}

	private void OnOpenIdolStar(UIHelper.CheckPage pCheckPage)
	{
		// Captured by the IDOLSTAR callback, which assigns it only after the page has changed.
		MainUIIdolStar page = null;
		switch (pCheckPage)
		{
		case UIHelper.CheckPage.IDOLSTAR:
			UISceneController.Instance.TCPLoader(true);
			NetManager.ReqInqueryFashionValid(delegate(NetManager.ErrorCode pErrCode, bool pIsOpen, int pRemainSec)
			{
				UISceneController.Instance.TCPLoader(false);
				if (pErrCode != NetManager.ErrorCode.SUCCESS)
				{
					this.ShowErrorCode(pErrCode);
					return;
				}
				UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_IDOL, false, true, false);
				page = (UISceneController.Instance.current as MainUIIdolStar);
				page.InitBtns(UIHelper.CheckPage.IDOLSTAR, pIsOpen);
			});
			return;
		case UIHelper.CheckPage.RANKING:
			// Only when both tournament rank flags are disabled does it query top rankers and open
			// the ranking page. Even then it needs all three top_rankers lists to be non-null, or
			// nothing opens. Otherwise it opens the idol page with ranking buttons and false.
			if (NetManager.DisableTournamentRank && NetManager.DisableWorldTournamentRank)
			{
				UISceneController.Instance.TCPLoader(true);
				NetManager.InQueryTopRanker(delegate(NetManager.ErrorCode errCode, InQueryRankingInfo season, InQueryRankingInfo week, InQueryRankingInfo honor)
				{
					UISceneController.Instance.TCPLoader(false);
					if (errCode == NetManager.ErrorCode.SUCCESS)
					{
						if (season.top_rankers != null && week.top_rankers != null && honor.top_rankers != null)
						{
							UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_RANKING, false, true, false);
							(UISceneController.Instance.current as MainUIRanking).InitData(UIHelper.CheckPage.RANKING, season, week, honor, false);
						}
					}
					else
					{
						this.ShowErrorCode(errCode);
					}
				});
				return;
			}
			UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_IDOL, false, true, false);
			page = (UISceneController.Instance.current as MainUIIdolStar);
			page.InitBtns(UIHelper.CheckPage.RANKING, false);
			return;
		}
	}

	/// <summary>
	/// Looks up system text keyed by the error enum's name and shows it in a confirm alert of the
	/// same fixed size used throughout this class.
	/// </summary>
	private void ShowErrorCode(NetManager.ErrorCode errCode)
	{
		UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt(errCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
	}
}
