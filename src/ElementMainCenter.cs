/*
 * Runs the main screen's centre menu, where each top-level button either opens a sub-menu popup or
 * switches to another page. Init binds the buttons by index to the MainPage values and sets the
 * level-lock overlays. OnOpenPage checks defaultPage.IsChanging, sets it, and dispatches to the
 * handler for the page. Handlers that stay on this screen (popups, alerts and error boxes) clear
 * the flag again. Handlers that leave usually show the TCP loader, send a NetManager request, and
 * in the callback either change UISceneController's page or call ShowErrorCode. Sub-menu buttons
 * in the popup grid come back through FunctionInvoke, which picks a handler by the button's sprite
 * key.
 */
using GameLib;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ElementMainCenter : UIBehaviour {

	/// <summary>
	/// Lock overlays indexed in step with openLvl; txtPrevent holds the matching level-requirement
	/// labels.
	/// </summary>
	public GameObject[] objPrevent;
	public GameObject objPopup;
	public Text[] txtPrevent;
	public Image imgTitle;
	public Sprite[] sprTitle;
   public ExtendScrollSubMenu grid;
	public Button[] mainBtns;
	public Button closePopupBtns;

	/// <summary>
	/// Level thresholds for the lock overlays, one per objPrevent slot.
	/// </summary>
	private readonly int[] openLvl = new int[] { 5, 10 };
   private MainUIDefault defaultPage;

   /// <summary>
   /// Values double as indexes into mainBtns, so the buttons must be ordered Dancing, Challenge,
   /// Fam, Shopping, Couple, Garden in the inspector.
   /// </summary>
   public enum MainPage
   {
		Dancing,
		Challenge,
		Fam,
      Shopping,
      Couple,
      Garden
   }

	/// <summary>
	/// Signature of the callback the sub-menu grid invokes when one of its buttons is pressed.
	/// </summary>
	public delegate void OnCallBackSubButton(SubMenuParam pParam);

	/// <summary>
	/// Reset to the closed popup and restore the chat window each time this object is enabled.
	/// </summary>
	protected override void OnEnable()
	{
		ClosePopup();
	}

	public void Init(MainUIDefault pDefaultPage)
	{
		// RemoveAllListeners first so calling Init again rebinds the buttons instead of stacking
		// duplicate handlers.
		for (int i = 0; i < mainBtns.Length; i++) {
    		// Copy of the index taken for the lambda; capturing i directly would give every button
    		// the loop's final value.
    		int argCaptVal0 = i;
			mainBtns[i].onClick.RemoveAllListeners();
			mainBtns[i].onClick.AddListener(() => OnOpenPage((MainPage)argCaptVal0));
		}

		UpdateLock();

		defaultPage = pDefaultPage;

		closePopupBtns.onClick.RemoveAllListeners();
		closePopupBtns.onClick.AddListener(() => ClosePopup());
	}

	private void UpdateLock()
	{
		for (int i=0; i<objPrevent.Length; ++i) {
			// An overlay is shown while the user is below its threshold. For example, at level 7
			// slot 0 (needs 5) is hidden and slot 1 (needs 10) stays visible.
			objPrevent[i].gameObject.SetActive((GameLib.NetManager.user.lvl < openLvl[i]));
			txtPrevent[i].text = string.Format(GameLib.NetTable.GetUITxt("common_level_lack"), openLvl[i]);
		}
	}

   private void OnOpenPage(MainPage page)
   {
	   // Clicks are ignored while a page change is in progress, while this menu is inactive, or
	   // while a popup is open.
	   if (defaultPage.IsChanging)
			return;
	   else if (!gameObject.activeInHierarchy)
			return;
		else if (SingletonWithMono<PopupManager>.Instance.IsOpend())
			return;

	   // Set before dispatch. Every branch that does not leave this screen must clear it, or all
	   // later main-button clicks stay blocked.
	   defaultPage.IsChanging = true;

      switch (page)
      {
      case MainPage.Fam: 
			FirebaseLogEvnet.Instance.FirebaseLogEvent("FAM_BUTTON_TOUCH");
			OnOpenFam();
         break;
      case MainPage.Garden: 
			FirebaseLogEvnet.Instance.FirebaseLogEvent("GARDEN_BUTTON_TOUCH");
			OnOpenGarden();
         break;
      case MainPage.Challenge: OnOpenChallenge();
         break;
      case MainPage.Shopping: OnOpenShop();
         break;
      case MainPage.Dancing: OnOpenDancing();
         break;
      case MainPage.Couple: 
			FirebaseLogEvnet.Instance.FirebaseLogEvent("COUPLE_BUTTON_TOUCH");
			OnOpenCouple();
         break;
      }
   }

   /// <summary>
   /// Opens the popup filled with the "dancing" sub-menu. The flag is cleared at once because no
   /// page change happens here.
   /// </summary>
   private void OnOpenDancing()
   {
		UpdateGrid("dancing");

		// The chat window is hidden while the popup covers the screen; ClosePopup brings it back.
		UISceneController.Instance.chatRefer.HideChatWindow();

		objPopup.SetActive(true);

		imgTitle.sprite = sprTitle[2];

      defaultPage.IsChanging = false;
   }

   /// <summary>
   /// Refreshes the user's coordinate list from the server before entering the lobby.
   /// </summary>
   private void OnOpenDancingHall()
   {
      UISceneController.Instance.TCPLoader(true);

		GameLib.NetManager.CodyRefresh(delegate(GameLib.NetManager.ErrorCode err, List<GameLib.NetData.Codi> coordiList)
			{
				UISceneController.Instance.TCPLoader(false);
				if (err == GameLib.NetManager.ErrorCode.OK)
				{
					FirebaseLogEvnet.Instance.FirebaseLogEvent("DANCING_HALL_BUTTON_TOUCH");
					// Stored globally before the page change so the lobby page finds the fresh
					// list.
					NetManager.invenCodies = coordiList;
					UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_LOBBY, true);
				}
				else
				{
					ShowErrorCode(err);
				}
			});
   }

   private void OnOpenGmTournament()
   {
		// All three tournament entries refuse to start while isDenfenceOn is set and show the same
		// alert.
		if (!MusicStation_Defender.isDenfenceOn) {
			// Registration type is set before the request so it is already in place when the
			// tournament page opens.
			DynamicEnvironment.ToGamePageRegistType = UIHelper.RegistType.GM;
			UISceneController.Instance.TCPLoader(true);
			NetManager.ReqTournamentEnter(1, delegate(GameLib.NetManager.ErrorCode err)
				{
					UISceneController.Instance.TCPLoader(false);
					if (err == GameLib.NetManager.ErrorCode.OK) {
						FirebaseLogEvnet.Instance.FirebaseLogEvent("GM_TOURNAMENT_BUTTON_TOUCH");
						UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_TOURNAMENT, true);
					}
					else {
						ShowErrorCode(err);

						// This failure also triggers a badge refresh through CustomEventManager
						// after the error box is shown.
						if (err == GameLib.NetManager.ErrorCode.ERROR_TOURNAMENT_FAIL_00) {
							CustomEventManager.DispatchEvent(CustomEvt.UPDATE_BADGE_OBJECT, new object[] { });
						}
					}
				});


		}
		else {
			UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("gm_tournament_lack_00"));
		}

   }

   private void OnOpenUserTournament()
   {
		if (!MusicStation_Defender.isDenfenceOn) {
			// A user tournament number of 0, including when hotTimeStatus is null, means there is
			// none to join directly, so the list is opened instead.
			int userTournamentNo = (NetManager.hotTimeStatus == null ? 0 : NetManager.hotTimeStatus.user_tournament_no);
			if (userTournamentNo > 0) {
				FirebaseLogEvnet.Instance.FirebaseLogEvent("TOURNAMENT_BUTTON_TOUCH");
				DynamicEnvironment.ToGamePageRegistType = UIHelper.RegistType.USER;
				DynamicEnvironment.UserTournamentId = userTournamentNo;
				DynamicEnvironment.UserTournamentPassword = string.Empty;
				UISceneController.Instance.TCPLoader(true);
				NetManager.ReqTournamentEnter(1, delegate(GameLib.NetManager.ErrorCode pErrorCode)
					{
						if (pErrorCode != GameLib.NetManager.ErrorCode.OK) {
							// This error falls back to the tournament list. The loader stays on
							// because OnUserTournamentList turns it on again and hides it in its
							// own callback.
							if (pErrorCode == GameLib.NetManager.ErrorCode.ERROR_USER_TOURNAMENT_05) {
								OnUserTournamentList();
							}
							else {
								UISceneController.Instance.TCPLoader(false);
								ShowErrorCode(pErrorCode);
							}
						}
						else {
							UISceneController.Instance.TCPLoader(false);
							UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_TOURNAMENT);
						}
					});
			}
			else {
				FirebaseLogEvnet.Instance.FirebaseLogEvent("TOURNAMENT_BUTTON_TOUCH");
				OnUserTournamentList();
			}

		}
		else {
			UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("gm_tournament_lack_00"));
		}

   }

   private void OnOpenWorldTournament()
   {
		if (!MusicStation_Defender.isDenfenceOn) {
			// Keep-alive on the main UDP handler is turned off before switching to the world
			// server.
			if (NetUDPController.Instance.isMainEnabled) {
				NetUDPController.Instance.mainHandler.isKeepAliveEnabled = false; 
			}
			// Set before the request and cleared on every failure path, so the flag is true only
			// while a world entry is in progress or has succeeded.
			DynamicEnvironment.IsWorldServer = true;

	      UISceneController.Instance.TCPLoader(true);
			
			NetManager.ReqWorldGameEnter(delegate(GameLib.NetManager.ErrorCode pErrorCode)
				{
					if (pErrorCode != GameLib.NetManager.ErrorCode.OK) {
						UISceneController.Instance.TCPLoader(false);
						DynamicEnvironment.IsWorldServer = false;
						ShowErrorCode(pErrorCode);
					}
					else if (NetManager.user.GetSeq() > 0L && !string.IsNullOrEmpty(NetManager.user.GetToken()) && !string.IsNullOrEmpty(NetManager.user.GetKeepAliveKEY())) {
						// The loader is left on here; OnOpenWorldTournamentEnter hides it in its
						// callback.
						OnOpenWorldTournamentEnter();
					}
					else {
						UISceneController.Instance.TCPLoader(false);
						DynamicEnvironment.IsWorldServer = false;
					}
				});
		}
		else {
			UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("gm_tournament_lack_00"));
		}
   }

	/// <summary>
	/// Second step of world-tournament entry: joins the tournament on the world server with GM
	/// registration.
	/// </summary>
	private void OnOpenWorldTournamentEnter()
	{
		DynamicEnvironment.ToGamePageRegistType = UIHelper.RegistType.GM;
		NetManager.ReqTournamentEnter(1, delegate(GameLib.NetManager.ErrorCode err)
			{
				UISceneController.Instance.TCPLoader(false);
				if (err == GameLib.NetManager.ErrorCode.OK) {
					UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_TOURNAMENT, true);
				}
				else {
					// On failure the world-server flag is undone, so later requests do not assume
					// the world server.
					DynamicEnvironment.IsWorldServer = false;
					ShowErrorCode(err);

					if (err == GameLib.NetManager.ErrorCode.ERROR_TOURNAMENT_FAIL_00) {
						CustomEventManager.DispatchEvent(CustomEvt.UPDATE_BADGE_OBJECT, new object[] { });
					}
				}
			});
	}

	/// <summary>
	/// Fetches the user-tournament listing and opens its page; a successful reply with null info
	/// only hides the loader.
	/// </summary>
	private void OnUserTournamentList()
	{
		UISceneController.Instance.TCPLoader(true);
		NetManager.ReqUserTournamentList(delegate(NetManager.ErrorCode pErrorCode, GameLib.NetData.UserTournamentInfo pUserTournamentInfo)
			{
				UISceneController.Instance.TCPLoader(false);
				if (pErrorCode == NetManager.ErrorCode.OK) {
					if (pUserTournamentInfo != null) {
						// Cached on NetManager before the page change so the user-tournament page
						// can read it.
						NetManager.UserTournamentInfo = pUserTournamentInfo;
						UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_USER_TOURNAMENT);
						DynamicEnvironment.ToGamePageRegistType = UIHelper.RegistType.USER;
					}
				}
				else {
					ShowErrorCode(pErrorCode);
				}
			});
	}

   /// <summary>
   /// Opens the popup with the "challenge" sub-menu and title sprite 0; no page change, so the flag
   /// is cleared.
   /// </summary>
   private void OnOpenChallenge()
   {
		UpdateGrid("challenge");

		UISceneController.Instance.chatRefer.HideChatWindow();
		objPopup.SetActive(true);

		imgTitle.sprite = sprTitle[0];

		defaultPage.IsChanging = false;
   }

   /// <summary>
   /// Opens the popup with the "shop" sub-menu and title sprite 1.
   /// </summary>
   private void OnOpenShop()
   {
		UpdateGrid("shop");

		imgTitle.sprite = sprTitle[1];

		UISceneController.Instance.chatRefer.HideChatWindow();
		objPopup.SetActive(true);

		defaultPage.IsChanging = false;
   }

	/// <summary>
	/// Public entry that opens the popup with the "dressroom" sub-menu and title sprite 3; it does
	/// not go through OnOpenPage's guards.
	/// </summary>
	public void OnOpenDress()
	{
		UpdateGrid("dressroom");

		UISceneController.Instance.chatRefer.HideChatWindow();
		objPopup.SetActive(true);

		imgTitle.sprite = sprTitle[3];

		defaultPage.IsChanging = false;
	}

	public void ClosePopup()
	{
		// Undoes the HideChatWindow call made when the popup opened.
		UISceneController.Instance.chatRefer.ShowPreviousWindow(ChatRefer.WINDOW_TYPE.MAIN_SMALL);
		objPopup.SetActive(false);
	}

   /// <summary>
   /// Opens story mode, first making sure rating records exist for the last episode played and its
   /// neighbours.
   /// </summary>
   private void OnOpenSceario()
   {
		FirebaseLogEvnet.Instance.FirebaseLogEvent("STORY_BUTTON_TOUCH");
		DynamicEnvironment.storyMode = DynamicEnvironment.StoryMode.Normal;

		string mode = GameConfiguration.Instance.LastScenerioMode;

		int epi = GameConfiguration.Instance.LastEpi;
		int[] epiWithRating;
		// Window around the last episode, clipped at both ends. Episode 1 gives {1,2}; episode 4
		// below the maximum gives {3,4,5}; the maximum episode M gives {M-1,M}.
		if (epi == 1)
			epiWithRating = new int[]{ epi, epi+1 };
		else if (epi < MainUISenarioSelect.GetMaxEpisode())
			epiWithRating = new int[]{ epi-1, epi, epi+1 };
		else
			epiWithRating = new int[]{ epi-1, epi };

		bool completedAll = true;
		for (int i=0; i<epiWithRating.Length; ++i) {
			if (!MainUISenarioSelect.IsExistRecord(epiWithRating[i])) {
				completedAll = false;
				break;
			}
		}
		// If any episode in the window has no record, they are all requested and the page changes
		// in that request's callback. Otherwise the page changes at once.
		if (!completedAll) {
			MainUISenarioSelect.RequestRecordWithRating(epiWithRating, () => { UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_STORYMODE, false, true, false); } );
		}
		else {
			UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_STORYMODE, false, true, false);
		}
   }

   private void OnOpenCostumeStore()
   {
      UISceneController.Instance.TCPLoader(true);
		GameLib.NetManager.CostumeEnterRequest(delegate(GameLib.NetManager.ErrorCode errCode, GameLib.NetData.BadgeSaleInfo pBadgeSaleInfo, List<GameLib.NetData.Codi> coordis)
			{
				UISceneController.Instance.TCPLoader(false);
				if (errCode == GameLib.NetManager.ErrorCode.OK) {
					FirebaseLogEvnet.Instance.FirebaseLogEvent("AVATAR_BUTTON_TOUCH");
					// The page is changed before the product list is set, so that current refers
					// to the costume store when UpdateTabEnforce runs.
					UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_COSTUME_STORE, false, true, false);
					GameLib.ShopHelper.SetProductList(pBadgeSaleInfo);
					UISceneController.Instance.current.GetComponent<MainUICostumeStore>().UpdateTabEnforce();
				}
				else {
					ShowErrorCode(errCode);
				}
			});

   }

   /// <summary>
   /// Two chained requests: gacha cool-times first, then the item list. The loader is hidden either
   /// in the inner callback or on outer failure.
   /// </summary>
   private void OnOpenItemShop()
   {
      UISceneController.Instance.TCPLoader(true);

		GameLib.NetManager.GachaCoolTimeRefresh(delegate(GameLib.NetManager.ErrorCode errCode, GameLib.NetData.CoolTimeGacha list)
			{
				if (errCode == GameLib.NetManager.ErrorCode.OK) {
					GameLib.NetManager.CostumeItemRequest(0, new List<string>(), delegate(GameLib.NetManager.ErrorCode pError, List<GameLib.NetData.CostumeItemProduct> pItemList)
						{
							UISceneController.Instance.TCPLoader(false);
							if (pError == GameLib.NetManager.ErrorCode.OK) {
								FirebaseLogEvnet.Instance.FirebaseLogEvent("ITEM_SHOP_BUTTON_TOUCH");
								GameLib.ShopHelper.SetProductList(pItemList);
								UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_ITEMSHOP, false, true, false);
								// The cool-time data from the first request is passed into the new
								// item shop page.
								UISceneController.Instance.current.GetComponent<MainUIItemShop>().InitData(GameLib.UIHelper.CheckPage.ITEMSHOP, list, string.Empty);
							}
							else {
								ShowErrorCode(pError);
							}
						});
 
				}
				else
				{
					ShowErrorCode(errCode);
					UISceneController.Instance.TCPLoader(false);
				}
			});
   }

	private void OnOpenVipTicketShop()
	{
		// When the VIP ticket shop is disabled, nothing happens except clearing the change flag.
		if (!NetManager.EnableVipTicketShop) {
			defaultPage.IsChanging = false;
			return;
		}

		UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_ITEMSHOP, false, true, false);
		UISceneController.Instance.current.GetComponent<MainUIItemShop>().InitData(GameLib.UIHelper.CheckPage.VIP_TICKETSHOP);
	}

   private void OnOpenCouple()
   {
      UISceneController.Instance.TCPLoader(true);
		// Asks for the user's own couple state. A non-empty result means the user is in a couple,
		// and only its first entry is used.
		GameLib.NetManager.CoupleOnEnterRequest(GameLib.NetManager.user.user_seq, true, delegate(GameLib.NetManager.ErrorCode errCode, List<GameLib.NetData.CoupleInQuery> pResult)
			{
				UISceneController.Instance.TCPLoader(false);
				if (errCode == GameLib.NetManager.ErrorCode.OK) {
					// These static flags are set before the page change so the couple page sees
					// them when it opens.
					ChatUINetController.bWeddingOrCouple = false;
					MainUIDefault.IsRefreshAvatar = true;
					UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_COUPLE, false, true, false);
					bool couple = pResult != null && pResult.Count > 0;
					UISceneController.Instance.current.GetComponent<MainUICouple>().InitData(couple ? pResult[0] : null);
					// The couple page opens on the INFO category for a user in a couple, otherwise
					// on NOT.
					UISceneController.Instance.current.GetComponent<MainUICouple>().UpdateCategoryEnforce(couple ? MainUICouple.Category.INFO : MainUICouple.Category.NOT, true);
				}
				else
				{
					ShowErrorCode(errCode);
				}
			});
   }

   private void OnOpenFam()
   {
		// The same level threshold as lock slot 0 in openLvl.
		if (NetManager.user.lvl < 5) {
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
				AlertBox.AlertType.CONFIRM, 
				new Vector2(700, 400),
				NetTable.GetSystemTxt("ERROR_FAM_LEVEL_LACK"),
				32,
				"message_btn_confirm",
				"message_btn_cancel",
				string.Empty,
				string.Empty));
			defaultPage.IsChanging = false;
			return;
		}

		UISceneController.Instance.TCPLoader(true);
		NetManager.ReqFAM_MemberWithInfo(
			-1, 
			true, 
			delegate(NetManager.ErrorCode errCode, List<GameLib.NetData.FamInfo> pInfo, List<GameLib.NetData.Friend> pList, List<GameLib.NetData.FamWeekUserInfo> pTodayInfo) {
				if (errCode == NetManager.ErrorCode.OK) {
					// An empty result means the user belongs to no fam, so every fam field on the
					// local user is cleared.
					if (pInfo == null || pInfo.Count == 0) {
						UISceneController.Instance.TCPLoader(false);

						// A costume refresh is flagged only when the user had been in a fam before
						// and has now left.
						if (NetManager.user.fam_seq > 0)
							NetManager.IsNeedCostumeRefresh = true;

						NetManager.user.fam_seq = 0;
						NetManager.user.fam_nm = string.Empty;
						NetManager.user.auth = (int)MainUIFam.FamAuth.Normal;
						NetManager.user.contribute = 0;
						NetManager.user.fam_mark = string.Empty;
						NetManager.user.fam_color = string.Empty;
						UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_FAM, false, true, false);
						UISceneController.Instance.current.GetComponent<MainUIFam>().SetMyFamInfo(null, null, null, null);
					}
					else if (pInfo.Count == 1) {
						GameLib.NetData.Friend myInFamInfo = null;
						for (int i = 0; i < pList.Count; i++) {
							if (pList[i].user_seq == NetManager.user.user_seq) {
								myInFamInfo = pList[i];
								break;
							}
						}
						if (myInFamInfo != null) {
							// A change of fam sequence also flags a costume refresh.
							if (NetManager.user.fam_seq != myInFamInfo.fam_seq)
								NetManager.IsNeedCostumeRefresh = true;

							NetManager.user.fam_seq = myInFamInfo.fam_seq;
							NetManager.user.fam_nm = myInFamInfo.fam_nm;
							NetManager.user.auth = myInFamInfo.auth;
							NetManager.user.fam_color = myInFamInfo.fam_color;
							NetManager.user.contribute = myInFamInfo.contribute;
							NetManager.user.fam_mark = myInFamInfo.fam_mark;
						}

						// Attendance status is fetched as well, and the loader stays on until it
						// returns so the fam page opens with complete data.
						NetManager.ReqInqueryAttendFam(delegate(NetManager.ErrorCode err, GameLib.NetData.FamAttendStatus pAttend) {
							if (err == NetManager.ErrorCode.OK) {
								UISceneController.Instance.TCPLoader(false);
								UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_FAM, false, true, false);
								UISceneController.Instance.current.GetComponent<MainUIFam>().SetMyFamInfo(pInfo[0], pList, pAttend, pTodayInfo);
							}
							else {
								UISceneController.Instance.TCPLoader(false);
								ShowErrorCode(err);
							}
						});
					}
					else {
						UISceneController.Instance.TCPLoader(false);
					}
				}
				else {
					UISceneController.Instance.TCPLoader(false);
					ShowErrorCode(errCode);
				}
			});
   }

	private void OnOpenScoreBattle()
	{
		// Score battle needs level 3 and must not be disabled on the server. The alert says which
		// of the two conditions failed, checking level first.
		bool notEnoughFamLv = (NetManager.user.lvl < 3);
		if (!notEnoughFamLv && !NetManager.DisableScoreBattle) {
			FirebaseLogEvnet.Instance.FirebaseLogEvent("SCORE_BATTLE_BUTTON_TOUCH");
			UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_SCOREBATTLE, false, true, false);
		}
		else {
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
				AlertBox.AlertType.CONFIRM, 
				new Vector2(700, 400),
				notEnoughFamLv ? NetTable.GetSystemTxt("ERROR_FAM_LEVEL_LACK") : GameLib.NetTable.GetUITxt("scorebattle_off"),
				32,
				"message_btn_confirm",
				"message_btn_cancel",
				string.Empty,
				string.Empty));
			defaultPage.IsChanging = false;
		}
	}

   private void OnOpenGarden()
	{
		// The same level threshold as lock slot 1 in openLvl; after that the server switch decides
		// between "coming soon" and opening the page.
		if (NetManager.user.lvl < 10) {
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
				AlertBox.AlertType.CONFIRM, 
				new Vector2(700, 400),
				NetTable.GetSystemTxt("ERROR_GARDEN_LEVEL_LACK"),
				32,
				"message_btn_confirm",
				"message_btn_cancel",
				string.Empty,
				string.Empty));
			defaultPage.IsChanging = false;
		}
		else {
			if (!NetManager.EnableGarden) {
				UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
					AlertBox.AlertType.CONFIRM, 
	            new Vector2(700, 400),
	            NetTable.GetUITxt("common_comingsoon"),
	            32,
	            "message_btn_confirm",
	            "message_btn_cancel",
	            string.Empty,
	            string.Empty));
				defaultPage.IsChanging = false;
			}
			else {
				UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_GARDEN, true, true, false);
			}
		}
   }

   /// <summary>
   /// Shows the system text whose key is the enum member's name, then clears the change flag. This
   /// is what lets failure callbacks end the change without resetting the flag themselves.
   /// </summary>
   private void ShowErrorCode(GameLib.NetManager.ErrorCode errCode)
   {
      UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
         AlertBox.AlertType.CONFIRM, 
         new Vector2(700, 400),
         NetTable.GetSystemTxt(errCode.ToString()),
         32,
         "message_btn_confirm",
         "message_btn_cancel",
         string.Empty,
         string.Empty));
      defaultPage.IsChanging = false;
   }

	/// <summary>
	/// Fills the popup grid with the sub-menu entries for the given menu type and routes their
	/// presses to FunctionInvoke.
	/// </summary>
	private void UpdateGrid(string pMenuType)
	{
		grid.SetCondition(pMenuType, new OnCallBackSubButton(FunctionInvoke));
	}

	/// <summary>
	/// Handles a sub-menu press. The level gate comes first, then the button's sprite key picks a
	/// handler. A null or unmapped key falls through to the event-story check.
	/// </summary>
	private void FunctionInvoke(SubMenuParam pParam)
	{
		// Rejects the press when the user's level is below the entry's limit_level and shows the
		// level-lack message.
		if (NetManager.user.GetLevel() < pParam.limit_level)
		{
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
				AlertBox.AlertType.CONFIRM, 
				new Vector2(700, 400),
				GameLib.NetTable.GetSystemTxt("ERROR_FAM_LEVEL_LACK"),
				32,
				"message_btn_confirm",
				"message_btn_cancel",
				string.Empty,
				string.Empty));
			return;
		}

		string key = pParam.enable_sprite;
		if (key != null) 
		{
			int iKey = 0;
			// Built lazily on the first press and kept in a static field, so all instances share
			// it.
			if (_dicSubNameMap == null) {
				_dicSubNameMap = new Dictionary<string, int>(11) {
					{ "BtnStory", 0 },
					{ "BtnScore", 1 },
					{ "BtnAvatar", 2 },
					{ "BtnItem", 3 },
					{ "BtnVIPticket", 4 },
					{ "BtnDeco", 5 },
					{ "BtnDancing", 6 },
					{ "BtnGMTournament", 7 },
					{ "BtnTournament", 8 },
					{ "BtnWorldTournament", 9 },
					{ "BtnCoupleshop", 10 },
				};
			}

			if (_dicSubNameMap.TryGetValue(key, out iKey))
			{
				switch (iKey)
				{
				// 스토리
				case 0: OnOpenSceario();
					return;
					// 채보
				case 1: OnOpenScoreBattle();
					return;
					// 아바타샵
				case 2: OnOpenCostumeStore();
					return;
					// 아이템
				case 3: OnOpenItemShop();
					return;

				// VIP ticket shop.
				case 4:
					OnOpenVipTicketShop();
					return;

					// 잡화점
				case 5: MainUIDecoShop.OpenPage(defaultPage);
					return;
					// 댄싱홀
				case 6: OnOpenDancingHall();
					return;
					// GM토너먼트
				case 7: OnOpenGmTournament();
					return;
					// 유저토너먼트
				case 8: OnOpenUserTournament();
					return;
					// 월드토너먼트	
				case 9: OnOpenWorldTournament();
					return;
					// 커플숍
				case 10:
					UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
						AlertBox.AlertType.CONFIRM, 
						new Vector2(700, 400),
	                    GameLib.NetTable.GetUITxt("common_comingsoon"),
	                    32,
	                    "message_btn_confirm",
	                    "message_btn_cancel",
	                    string.Empty,
	                    string.Empty));
					return;

				default:
					break;
				}
			}

		}

		// Reached only when the key did not match a mapped button; a positive event_story_num
		// opens the event story named by the same sprite key.
		if (pParam.event_story_num > 0) {
			GameLib.UIHelper.OnOpenEventStory (pParam.enable_sprite);
		}

	}

	/// <summary>
	/// Maps sub-menu sprite keys to the switch indexes in FunctionInvoke; null until the first
	/// lookup.
	/// </summary>
	private static Dictionary<string, int> _dicSubNameMap;
}
