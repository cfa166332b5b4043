/*
 * Shows a profile popup for another user. Ready stores the User, fills texts, ranks, costume slots
 * and a 3D avatar, then wires buttons whose visibility depends on where the popup was opened from.
 * The nice control works as a press gauge: a short tap sends a nice, over UDP or through
 * NetManager, once 21600 s (six hours) have passed since NetManager.checkNew.last_nice_time, while
 * a press held past half a second only shows a bubble. The couple, family and divorce buttons
 * chain network inquiries whose callbacks hide a loader and open further popups. OnEnter wires the
 * exit button, and OnLeave stops coroutines, destroys the avatar and clears userInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GameLib;
using static GameLib.NetData;

/// <summary>
/// All UI references are Inspector-assigned; BuildAvatarThumb needs objParts, imgSlots and
/// imgThumbs to hold one entry per costume slot, eight in all.
/// </summary>
public class PopPeerDetail : UIBasePopup
{
	/// <summary>
	/// Chooses which action buttons SetActionFromByCaller shows.
	/// </summary>
	public enum From
	{
		NORMAL_PAGE,
		PVP_LOBBY,
		PVP_ROOM
	}

	public delegate void OnCallbackReport(long pSeq);

	public AvatarGesture gesture;
	public GameObject avatarContainer;

	public GameObject objNice;
	public GameObject objNiceEft;
	public GameObject objNiceBg;

	public Button btnExit;
	public Button btnDetailCouple;
	public Button btnDetailFam;
	public Button btnWishList;

	public Text txtCoupleNick;
	public Text txtFamName;
	public Text txtRemainTxt;
	public Text txtRank_S;
	public Text txtRank_D;
	public Text txtRank_L;
	public Text txtRank_C;
	public Text txtRank_F;
	public Text txtTournWin;
	public Text txtTournHost;
	public Text txtNiceBubble;
	public Text txtNiceCnt;

	public Button btnPlayWith;
	public Button btnWhisper;
	public Button btnMsg;
	public Button btnReqPeer;
	public Button btnReport;

	public Sprite[] sprReferArrow;
	/// <summary>
	/// Index 0 is used when the user is already a friend and the request button is disabled, index
	/// 1 otherwise.
	/// </summary>
	public Sprite[] sprReferBtn;
	/// <summary>
	/// Index 1 marks a couple, index 0 a non-couple.
	/// </summary>
	public Sprite[] sprHeartAndBroken;

	public Sprite sprOwn;
	public Sprite sprNotOwn;
	public Sprite sprBrandOwn;
	public Sprite sprBrandNotOwn;

	public Image[] imgThumbs;
	public Image[] imgSlots;
	public Image imgCoupleHeart;
	public Image imgNice;

	/// <summary>
	/// Per-slot placeholders, shown when the matching costume slot shows no icon.
	/// </summary>
	public GameObject[] objParts;	//modul version

	public EventTrigger triggerNice;
	public AvatarThumb avatarThumb;
	public AvatarBackground avatarBg;
	public Image imgVehicleGrade;
	/// <summary>
	/// Indexed by riding grade minus one, clamped at zero.
	/// </summary>
	public Sprite[] sprVehicleGrade;

	/// <summary>
	/// Created by ShowAvatar and destroyed in OnLeave.
	/// </summary>
	private AvatarController showAvatar = null;
	/// <summary>
	/// Seconds the nice control has been held, counted by NicePressTimer and read on pointer up to
	/// tell a tap from a long press.
	/// </summary>
	private float nicePressTime = 0;
	/// <summary>
	/// Cleared on pointer up or in OnLeave to end the NicePressTimer loop.
	/// </summary>
	private bool bPressNice = false;

	/// <summary>
	/// When set, a nice goes through the UDP chat handler instead of NetManager.NiceToUser.
	/// </summary>
	private bool isUDPNice;

	private User userInfo;


	// ================================================================================================= Start Methods
	public void Ready(User pData, From pForm = From.NORMAL_PAGE, bool pIsUDPNice = false)
	{
		// Init clears every action listener, so the message listener has to be added after it
		// returns.
		Init(pData, pForm, pIsUDPNice);

		OnBtnActionMsg(pData.GetNickname());
	}

	private void Init(
		User pData,
		From	pCaller,
		bool	pIsUDPNice)
	{
		bool isShow;

		// Must be set before the Build calls, which all read userInfo.
		userInfo = pData;

		isUDPNice = pIsUDPNice;

		BuildText();
		BuildCoupleNFamAction();
		BuildAvatarThumb();
		ShowAvatar();

		avatarBg.SetData(pData.deco.r, true, true);

		objNice.SetActive(false);

		// pAlreadyPeer is true when friendship equals UIHelper.FriendType.f; this call also clears
		// listeners, so the wish-list and report listeners are added after it.
		SetActionFromByCaller(pCaller,
			userInfo.friendship == UIHelper.FriendType.f);

		OnBtnActionWishList();
		OnBtnActionReport(userInfo.GetSeq());

		// With nice ranking disabled, the count, its background and the gauge are hidden and no
		// press trigger is added, so the control does nothing.
		isShow = !NetManager.DisableNiceRank;
		txtNiceCnt.gameObject.SetActive(isShow);
		objNiceBg.SetActive(isShow);
		imgNice.gameObject.SetActive(isShow);

		if(isShow)
		{
			// 좋아요 게이지바 표시
			CalcNiceable();

			// 좋아요 롱프레스 이벤트 설정
			OnTriggerActionLike();
		}
	}

	private void OnUserNice()
	{
		// The UDP path shows no loader and skips OnNiceResult, so no count refresh happens here.
		if(isUDPNice)
		{
			NetUDPController.Instance.chatHandler.RequestNice(userInfo.user_seq);

			return;
		}
        
		// Hidden again in OnNiceResult.
		UISceneController.Instance.TCPLoader(true);

		NetManager.NiceToUser(userInfo.user_seq, OnNiceResult);
	}

	private void OnRequestFamInfo()
	{
		// Hidden again in OnResult_ReqFamInfo.
		UISceneController.Instance.TCPLoader(true);

		int pFamSeq = userInfo.fam_seq;

		// Only member info is asked for, not the apply list.
		bool pIsRequestApplyList = false;

		NetManager.OnResultFam_MemberWithInfo pCallback = OnResult_ReqFamInfo;

		NetManager.ReqFAM_MemberWithInfo(pFamSeq, pIsRequestApplyList, pCallback);
	}

	private void OnRequestDivorceInquery()
	{
		// Stays up across two requests and is hidden in the inner callback of
		// OnResult_DivorceInfo.
		UISceneController.Instance.UDPLoader(true);

		NetManager.InQueryDivorce(userInfo.user_seq, OnResult_DivorceInfo);
	}

	private void OnRequestCoupleInQuery()
	{
		// Asks for the partner's friend record; OnResult_FriendInfo then requests couple details
		// before the loader is hidden.
		UISceneController.Instance.UDPLoader(true);

		List<long> list = new List<long>();
		list.Add(userInfo.couple_seq);

		NetManager.FriendsInqueryInformation(
			list,
			OnResult_FriendInfo);
	}
	// ----------------------------------------------------------------------------------------------- Total Layout
	private void BuildCoupleNFamAction()
	{
		// A family exists only for a fam_seq above zero; at zero or below the button is disabled
		// and gets no listener.
		bool bHasFamilyTouchEvent = (userInfo.GetFamSeq() > 0);

		btnDetailCouple.onClick.RemoveAllListeners();
		btnDetailFam.onClick.RemoveAllListeners();
		btnDetailFam.enabled = bHasFamilyTouchEvent;

		Image[] renders = btnDetailCouple.GetComponentsInChildren<Image>();

		// A couple opens the couple inquiry; otherwise the same button opens the divorce inquiry.
		if(userInfo.GetIsCouple())
		{
			imgCoupleHeart.sprite = sprHeartAndBroken[1];

			btnDetailCouple.onClick.AddListener(OnRequestCoupleInQuery);
		}
		else
		{
			imgCoupleHeart.sprite = sprHeartAndBroken[0];

			btnDetailCouple.onClick.AddListener(OnRequestDivorceInquery);
		}

		renders = btnDetailFam.GetComponentsInChildren<Image>();

		// Each child Image is tinted from the button's own color block: the normal color with a
		// family, the disabled color without.
		for(int i = 0 ; i < renders.Length ; i++)
		{
			Image pRender = renders[i];

			Color pColor;

			if(bHasFamilyTouchEvent)
			{
				pColor = btnDetailFam.colors.normalColor;
			}
			else
			{
				pColor = btnDetailFam.colors.disabledColor;
			}

			pRender.color = pColor;
		}
		if(bHasFamilyTouchEvent)
		{
			btnDetailFam.onClick.AddListener(OnRequestFamInfo);
		}

		avatarThumb.SetData(userInfo.sex,
			userInfo.costume.w,
			userInfo.costume.f,
			userInfo.photo,
			true);
	}

	private void BuildText()
	{
		txtFamName.text = userInfo.fam_nm;
		txtCoupleNick.text = userInfo.couple_nick;

		// Falls back to the enter_info text when the user's status message is null or empty.
		txtRemainTxt.text = !string.IsNullOrEmpty(userInfo.GetMent())	? userInfo.GetMent()
																		: NetTable.GetUITxt("enter_info");

		if(!NetManager.DisableNiceRank)
		{
			RefreshNiceCount(false);
		}

		User.Rank pRank = userInfo.GetRank();

		// A rank of zero or below shows the hyphen text; for example, sp = 12 formats
		// ranking_placing1 with 12.
		txtRank_S.text = pRank.sp <= 0	? NetTable.GetUITxt("ranking_hyphen1")
										: string.Format(NetTable.GetUITxt("ranking_placing1"), pRank.sp);
		txtRank_D.text = pRank.bp <= 0	? NetTable.GetUITxt("ranking_hyphen1")
										: string.Format(NetTable.GetUITxt("ranking_placing1"), pRank.bp);
		txtRank_L.text = pRank.exp <= 0	? NetTable.GetUITxt("ranking_hyphen1")
										: string.Format(NetTable.GetUITxt("ranking_placing1"), pRank.exp);
		txtRank_C.text = pRank.cp <= 0	? NetTable.GetUITxt("ranking_hyphen1")
										: string.Format(NetTable.GetUITxt("ranking_placing1"), pRank.cp);
		txtRank_F.text = pRank.fp <= 0	? NetTable.GetUITxt("ranking_hyphen1")
										: string.Format(NetTable.GetUITxt("ranking_placing1"), pRank.fp);

		User.Tournament pTournament = userInfo.GetTournament();

		// Win and host counts share one format key.
		txtTournWin.text = string.Format(NetTable.GetUITxt("user_tournament_information_08"), pTournament.win);
		txtTournHost.text = string.Format(NetTable.GetUITxt("user_tournament_information_08"), pTournament.host);
	}

	private void BuildAvatarThumb()
	{
		// Fixed slot order; index i matches objParts[i], imgSlots[i] and imgThumbs[i], and the
		// last entry, v, also drives the vehicle grade below.
		string[]									src = new string[]
													{
														userInfo.costume.w, userInfo.costume.x, userInfo.costume.y, userInfo.costume.z,
														userInfo.costume.f, userInfo.costume.a, userInfo.costume.b, userInfo.costume.v
													};
		AvatarCostumeParam							param;
		RidingGradeParam							param_grade;

		// On any length mismatch the method returns before touching a slot or the vehicle grade
		// image.
		if(src.Length != objParts.Length || src.Length != imgSlots.Length)
		{
			return;
		}

		if(src.Length == imgThumbs.Length)
		{
			for(var i = 0 ; i < imgSlots.Length ; i++)
			{
				string path = src[i];

				//check if equip avatar equipment 
				var is_equip = !string.IsNullOrEmpty(path);

				//check if equipment is part of a set item
				var is_set = false;

				//check if equipment is a brand product
				var is_brand = false;
				
				if(is_equip)
				{
					param = NetTable.GetAvatarCostumeParam(path);
					is_equip = param != null;
					// An unknown costume path leaves this slot shown as empty and the loop goes on
					// to the later slots.

					is_set = is_equip && param.set_id > 0;
					// For a set item, only the slot ShopHelper reports as the set's top part shows
					// the icon; the set's other slots hide it but still get an owned frame through
					// is_set.
					if(is_set)
					{
						var top = ShopHelper.GetSetItemTopParts(param.set_id);
						is_equip = (i == top);

						// When the matched entry has view 6, another entry of the same set with a
						// different view is looked up and used for the icon and the brand check; a
						// null result makes is_brand false.
						var top_type = 6;
						if (param.view == top_type) {
							param = NetTable.GetAvatarCostumeParamSetIDAndNotEqualsView(param.set_id, top_type);
						}

						is_brand = ((param != null) && ShopHelper.IsBrandProduct(param.view));
					} else {
						is_brand = is_equip && ShopHelper.IsBrandProduct(param.view);
					}

					if(is_equip)
					{
						Sprite spr = ResourceManager.LoadSpriteICO(param.iconPath);

						imgThumbs[i].sprite = spr;
					}
				}

				// Brand and owned gives sprBrandOwn, brand and not owned sprBrandNotOwn, otherwise
				// sprOwn or sprNotOwn; a set slot counts as owned even with its icon hidden.
				imgSlots[i].sprite = is_brand ? (is_equip || is_set) ? sprBrandOwn : sprBrandNotOwn : (is_equip || is_set) ? sprOwn : sprNotOwn;

				// The placeholder and the icon are always opposite.
				objParts[i].SetActive(!is_equip);
				imgThumbs[i].gameObject.SetActive(is_equip);
			}
		}
		else
		{
			return;
		}

		if(!string.IsNullOrEmpty(userInfo.costume.v))
		{
			param_grade = NetTable.GetRidingGradeParam(userInfo.costume.v);

			// For example, grade 3 picks index 2, while grade 0 and grade 1 both pick index 0.
			imgVehicleGrade.sprite = sprVehicleGrade[Mathf.Max(0, param_grade.grade - 1)];
		}
		
		imgVehicleGrade.gameObject.SetActive(!string.IsNullOrEmpty(userInfo.costume.v));
	}

	public void SetPreventGesture(bool prevent)
	{
		// With no gesture component this call does nothing; when preventing, the avatar size is
		// also reset.
		if(gesture != null)
		{
			gesture.SetPrevent(prevent);

			if(prevent)
			{
				gesture.ResetAvatarSize();
			}
		}
	}

	private void ShowAvatar()
	{
		// Gestures stay blocked while the avatar is built and attached, and are released at the
		// end.
		SetPreventGesture(true);

		showAvatar = AvatarFactory.CreateAvatar(new AvatarBase(userInfo), true);

		// A pet is added only when the costume has a non-empty c entry.
		if(!string.IsNullOrEmpty(userInfo.costume.c))
		{
			showAvatar.SetPet(new Pet(userInfo.costume.c));

			showAvatar.ShowPet();
		}

		showAvatar.transform.parent = avatarContainer.transform;
		showAvatar.transform.localPosition = new Vector3(0, 0, -300f);
		showAvatar.transform.localScale = Vector3.one * 220f;
		showAvatar.transform.localRotation = Quaternion.AngleAxis(180, new Vector3(0, 1, 0));

		if(gesture != null)
		{
			gesture.avatar = showAvatar;
		}

		UIHelper.ChangeLayer(showAvatar.transform, avatarContainer.layer);

		showAvatar.Idle(true);
		showAvatar.Show();
		showAvatar.ReadyCommonMode(false);

		SetPreventGesture(false);
	}

	private void SetActionFromByCaller(
		From	pCaller,
		bool	pAlreadyPeer)
	{
		// Listeners and nice triggers are cleared first so a reused popup does not stack duplicate
		// handlers.
		btnMsg.onClick.RemoveAllListeners();
		btnPlayWith.onClick.RemoveAllListeners();
		btnReqPeer.onClick.RemoveAllListeners();
		btnWhisper.onClick.RemoveAllListeners();
		btnWishList.onClick.RemoveAllListeners();
		btnReport.onClick.RemoveAllListeners();

		triggerNice.triggers.Clear();

		btnReqPeer.enabled = !pAlreadyPeer;
		btnReqPeer.GetComponent<Image>().sprite = pAlreadyPeer ? sprReferBtn[0] : sprReferBtn[1];

		// Visibility has to be set before the OnBtnAction calls below, because each adds its
		// listener only when its button is active.
		switch(pCaller)
		{
			case From.PVP_LOBBY: {
				// 친구 추가, 대전 하기 버튼 활성화
				btnMsg.gameObject.SetActive(true);
				btnReqPeer.gameObject.SetActive(true);
				btnPlayWith.gameObject.SetActive(true);
				btnWhisper.gameObject.SetActive(false);
				break;
			}
			case From.PVP_ROOM: {
				// 귓속말 버튼 활성화
				btnMsg.gameObject.SetActive(false);
				btnReqPeer.gameObject.SetActive(false);
				btnPlayWith.gameObject.SetActive(false);
				btnWhisper.gameObject.SetActive(true);
				break;
			}
			case From.NORMAL_PAGE: {
				btnMsg.gameObject.SetActive(true);
				btnReqPeer.gameObject.SetActive(false);
				btnPlayWith.gameObject.SetActive(false);
				btnWhisper.gameObject.SetActive(false);
				break;
			}
		}

		// The report button is hidden on every caller path, so the later OnBtnActionReport call
		// adds no listener.
		btnReport.gameObject.SetActive(false);

		OnBtnActionWhisper();
		OnBtnActionRequestPeer();
		OnBtnActionPlayWith();
	}

	private void OnBtnActionWhisper()
	{
		if(btnWhisper.gameObject.activeSelf)
		{
			btnWhisper.onClick.AddListener(() => {
				// Reads the nickname first, then closes this popup and opens a whisper chat to
				// that nick.
				string nick = userInfo.GetNickname();

				PopupManager.Instance.ClosePopup();

				UISceneController.Instance.chatRefer.ShowChatWindow(ChatRefer.CHAT_TYPE.WHISPER, nick);
			});
		}
	}

	private void OnBtnActionMsg(string pNick)
	{
		if(btnMsg.gameObject.activeSelf)
		{
			// pNick is captured from Ready, not read from userInfo at click time.
			btnMsg.onClick.AddListener(() => {
				PopupManager.Instance.ClosePopup();

				PopMail pMailPop = PopupManager.Instance.OpenPopup<PopMail>();

				pMailPop.SetMode(PopMail.MailMode.SEND, 
					-1, -1L, 
					pNick, string.Empty,
					false,
					string.Empty,
					false);
			});
		}
	}

	private void OnBtnActionRequestPeer()
	{
		if(btnReqPeer.gameObject.activeSelf)
		{
			btnReqPeer.onClick.AddListener(() => {
				// Sends only while the UDP main handler reports a live connection; otherwise the
				// click does nothing.
				if(NetUDPController.Instance.mainHandler.isNetAlive)
				{
					NetUDPController.Instance.chatHandler.chat.RequestPeerRegister(userInfo.user_seq);

					UISceneController.Instance.AlertBox(
						new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
						new Vector2(800f, 500f),
						NetTable.GetUITxt("friend_alarm_send_addfriend")));
				}
			});
		}
	}

	private void OnBtnActionPlayWith()
	{
		if(btnPlayWith.gameObject.activeSelf)
		{
			btnPlayWith.onClick.AddListener(() => {
				UIBaseState pCurState = UISceneController.Instance.current;

				// Outside the PVP lobby state the click does nothing.
				if(pCurState is PVPUILobby)
				{
					(pCurState as PVPUILobby).SetUDPCommand(
						PVPUILobby.DO_COMMAND.PLAY_WITH,
						userInfo.user_seq, string.Empty);
				}
			});
		}
	}

	private void OnBtnActionReport(long pSeq)
	{
		if(btnReport.gameObject.activeSelf)
		{
			btnReport.onClick.AddListener(() => {});
		}
	}

	private void OnBtnActionWishList()
	{
		if(btnWishList.gameObject.activeSelf)
		{
			// Not clickable on one's own profile.
			btnWishList.interactable = !(userInfo.user_seq == NetManager.user.user_seq);

			btnWishList.onClick.AddListener(() => {
	            // Does nothing until GameConfiguration reports it is initialised.
	            if(GameConfiguration.IsInit()) {
					string msg = string.Format(NetTable.GetUITxt("wanthave_confirm"), userInfo.nickname);

					UISceneController.Instance.AlertBox(
						new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE,
							new Vector2(700f, 400f), msg),
						(result) => {
							// Only a YES choice adds the entry.
							if(result == AlertBox.UserSelect.YES)
							{
								this.AddWishList();
							}
						});
	            }
			});
		}
	}
	// ----------------------------------------------------------------------------------------------- Button Proc
	private bool IsEmptyCostumeSlot()
	{
		// True only when all seven wearable parts are empty; the vehicle v is not checked.
		if(!string.IsNullOrEmpty(userInfo.costume.w)
			|| !string.IsNullOrEmpty(userInfo.costume.x)
			|| !string.IsNullOrEmpty(userInfo.costume.y)
			|| !string.IsNullOrEmpty(userInfo.costume.z)
			|| !string.IsNullOrEmpty(userInfo.costume.f)
			|| !string.IsNullOrEmpty(userInfo.costume.a)
			|| !string.IsNullOrEmpty(userInfo.costume.b))
		{
			return false;
		}

		return true;
	}

	private void AddWishList()
	{
		// Disabled first, so it stays disabled on every path, including both alert paths.
		btnWishList.interactable = false;

		if(IsEmptyCostumeSlot())
		{
			UISceneController.Instance.AlertBox(
				new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
					new Vector2(700f, 400f), NetTable.GetUITxt("wanthave_null")));

			return;
		}

		// A result of -1 means no free wish-list slot for this sex.
		int pEmptySlot = GameConfiguration.Instance.GetEmptySlotNum(userInfo.sex);

		if(pEmptySlot == -1)
		{
			UISceneController.Instance.AlertBox(
				new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
					new Vector2(700f, 400f), NetTable.GetUITxt("wanthave_full")));
		}
		else
		{
			// Stores the seven wearable parts, without vehicle or pet.
			GameConfiguration.WishItem pItem = new GameConfiguration.WishItem { slotNum = pEmptySlot,
				nickName = userInfo.nickname, gender = userInfo.sex,
				w = userInfo.costume.w, x = userInfo.costume.x, y = userInfo.costume.y, z = userInfo.costume.z,
				f = userInfo.costume.f, a = userInfo.costume.a, b = userInfo.costume.b };

			GameConfiguration.Instance.AddWishList(pItem);
		}
	}
	// ----------------------------------------------------------------------------------------------- Else
	// TimerGauge
	private float CalcNiceable()
	{
		float pDiffSec;

		// For example, 5400 s since the last nice gives fillAmount 0.25 and returns 16200 s; past
		// 21600 s the gauge stays full and the return is zero or negative.
		TimeSpan pTimeSpan = NetManager.ServerTime - NetManager.checkNew.last_nice_time;
		pDiffSec = (float)pTimeSpan.TotalSeconds;

		float pRateGauge = pDiffSec / 21600f;

		imgNice.fillAmount = pRateGauge >= 1.0f ? 1.0f : pRateGauge;

		return 21600f - pDiffSec;
	}

	private void OnTriggerActionLike()
	{
		if(!triggerNice.gameObject.activeSelf)
		{
			return;
		}

		EventTrigger.Entry pEntryBtn = new EventTrigger.Entry();

		// Restarting the coroutine ensures only one press timer runs at a time.
		pEntryBtn.eventID = EventTriggerType.PointerDown;
		pEntryBtn.callback.AddListener((pEvent) => {
			StopCoroutine("NicePressTimer");
			StartCoroutine("NicePressTimer");
		});

		triggerNice.triggers.Add(pEntryBtn);

		pEntryBtn = new EventTrigger.Entry();

		pEntryBtn.eventID = EventTriggerType.PointerUp;
		pEntryBtn.callback.AddListener((pEvent) => {
			// Ends the timer loop and hides the long-press bubble.
			bPressNice = false;
			objNice.SetActive(false);

			// A hold of 0.5 s or more counted as a long press, so no nice is sent.
			if(nicePressTime >= 0.5f)
			{
				return;
			}

			float pLeftSec = CalcNiceable();

			if(pLeftSec > 0.0f)
			{
				float pRestSecForCalc = pLeftSec;

				// Worked example: 16200 s left gives 4 hours 30 minutes; 3599.5 s gives 0 hours
				// and a ceiling of 60 minutes, which rolls over to 1 hour 0 minutes.
				int pHourCnt = Mathf.FloorToInt(pRestSecForCalc / 3600);
				pRestSecForCalc -= pHourCnt * 3600;
				int pMinuteCnt = Mathf.CeilToInt(pRestSecForCalc / 60);

				if(pMinuteCnt >= 60)
				{
					pHourCnt++;
					pMinuteCnt -= 60;
				}

				// Under an hour, the minute-only text is used.
				if(pHourCnt < 1)
				{
					UISceneController.Instance.AlertBox(
						new AlertBox.AlertParam(
							AlertBox.AlertType.CONFIRM,
							new Vector2(700.0f, 400.0f),
							string.Format(NetTable.GetUITxt("vote_impossible2"), pMinuteCnt)));
				}
				else
				{
					UISceneController.Instance.AlertBox(
						new AlertBox.AlertParam(
							AlertBox.AlertType.CONFIRM,
							new Vector2(700.0f, 400.0f),
							string.Format(NetTable.GetUITxt("vote_impossible1"), pHourCnt, pMinuteCnt)));
				}

				return;
			}

			// A nice to oneself is refused, but only after the cooldown check has passed.
			if(NetManager.user.user_seq == userInfo.user_seq)
			{
				UISceneController.Instance.AlertBox(
					new AlertBox.AlertParam(
						AlertBox.AlertType.CONFIRM,
						new Vector2(700.0f, 400.0f),
						NetTable.GetUITxt("vote_fail")));

				return;
			}

			OnUserNice();
		});

		triggerNice.triggers.Add(pEntryBtn);
	}

	IEnumerator NicePressTimer()
	{
		nicePressTime = 0;
		bPressNice = true;

		// Runs until pointer up, OnLeave or the popup going inactive; the bubble appears once
		// after more than 0.5 s held.
		while(bPressNice && gameObject.activeInHierarchy)
		{
			nicePressTime += Time.deltaTime;

			if(nicePressTime > 0.5f && !objNice.activeInHierarchy)
			{
				objNice.SetActive(true);
			}

			// Advances one frame per iteration, so nicePressTime sums frame deltas.
			yield return WaitSecond.EndOfFrame;
		}
	}

	public void RefreshNiceCount(bool pShowEft = true)
	{
		if(pShowEft)
		{
			// The effect path runs after a successful nice; BuildText calls with false to only
			// fill texts.
			UISceneController.Instance.AddNotice(NetTable.GetUITxt("notice_vote"), 3.0f, false);

			objNiceEft.SetActive(true);

			StartCoroutine("WaitForNiceEft");

			// Resets the cooldown to now, so CalcNiceable empties the gauge.
			NetManager.checkNew.last_nice_time = NetManager.ServerTime;

			CalcNiceable();
		}

		long pNowCnt = userInfo.GetNice();
		// Both counts are capped at 999999999 before formatting.
		pNowCnt = (pNowCnt >= 999999999) ? 999999999 : pNowCnt;

		long pAlltimeCnt = userInfo.GetNiceAll();
		pAlltimeCnt = (pAlltimeCnt >= 999999999) ? 999999999 : pAlltimeCnt;

		txtNiceBubble.text = string.Format(NetTable.GetUITxt("vote_number"), pNowCnt);

		string pNowNice = UIHelper.GetType_CntStr(pNowCnt);
		string pAlltimeNice = UIHelper.GetType_CntStr(pAlltimeCnt);

		// Shows the current count with the all-time count in brackets, each formatted by
		// UIHelper.GetType_CntStr.
		txtNiceCnt.text = string.Format("{0}({1})", pNowNice, pAlltimeNice);

	}

	private void OnNiceResult(NetManager.ErrorCode pErrCode)
	{
		UISceneController.Instance.TCPLoader(false);

		if(pErrCode == NetManager.ErrorCode.SUCCESS)
		{
			// The counts on userInfo are bumped here only when NetManager.InCreaseLikeUser returns
			// false.
			if(NetManager.InCreaseLikeUser(userInfo.user_seq) == false)
			{
				userInfo.nice ++;
				userInfo.nice_a ++;
			}

			RefreshNiceCount();
		}
		else
		{
			UISceneController.Instance.ErrorAlertBox(pErrCode);
		}
	}

	IEnumerator WaitForNiceEft()
	{
		// Hides the nice effect one second after RefreshNiceCount shows it.
		yield return WaitSecond.Get(1f);

		objNiceEft.SetActive(false);
	}

	public override void OnEnter()
	{
		// Cleared before adding, so re-entering the popup leaves one close handler.
		btnExit.onClick.RemoveAllListeners();
		btnExit.onClick.AddListener(() => {          
			PopupManager.Instance.ClosePopup();
		});

		objNice.SetActive(false);

		objNiceEft.SetActive(false);
	}

	public override void OnLeave()
	{
		this.nicePressTime = 0;

		// Stopped by name, matching the string names used to start them.
		StopCoroutine("NicePressTimer");
		StopCoroutine("WaitForNiceEft");

		if(showAvatar != null)
		{
			showAvatar.ExitCommonMode();

			// Unparented before destruction so it leaves the container at once.
			showAvatar.transform.parent = null;
			DestroyImmediate(showAvatar.gameObject);
		}

		userInfo = null;

		bPressNice = false;

		base.OnLeave();
	}

	private void OnResult_ReqFamInfo(
		NetManager.ErrorCode			pErrorCode,
		List<FamInfo>					pFam,
		List<Friend>					pMember,
		List<FamWeekUserInfo>			pTodayInfo)
	{
		UISceneController.Instance.TCPLoader(false);

		if(pErrorCode != NetManager.ErrorCode.SUCCESS)
		{
			UISceneController.Instance.ErrorAlertBox(pErrorCode);
		}
		else
		{
			// Passes the first family entry, or null when the list is null or empty.
			SingletonWithMono<PopupManager>.Instance.OpenPopup<PopFamInfo>().SetFamInfo(
				(pFam != null && pFam.Count > 0) ? pFam[0] : null,
				pMember);
		}
	}

	private void OnResult_DivorceInfo(
		NetManager.ErrorCode	pError,
		DivorceResult			pResult)
	{
		if(pError != NetManager.ErrorCode.SUCCESS)
		{
			UISceneController.Instance.ErrorAlertBox(pError, PreventLoader.Type.UDP);

			return;
		}

		if(pResult == null)
		{
			UISceneController.Instance.ErrorAlertBoxUI("breakingcouple_info_error_data", PreventLoader.Type.UDP);

			return;
		}

		// ex_seq 0=>없음, > 0 =>정상, < 0 => 탈퇴중
		if(pResult.ex_seq == 0)
		{
			UISceneController.Instance.ErrorAlertBoxUI("breakingcouple_pop_error", PreventLoader.Type.UDP);

			return;
		}

		// A negative ex_seq means the former partner is withdrawing, so only this user's record is
		// requested.
		bool bWithDrawal = pResult.ex_seq < 0;

		List<long> list = new List<long>();
		list.Add(userInfo.user_seq);

		if(bWithDrawal == false)
		{
			list.Add(pResult.ex_seq);
		}

		NetManager.FriendsInqueryInformation(
			list,
			(pErr, pData) => {
				UISceneController.Instance.UDPLoader(false);

				if(pErr != NetManager.ErrorCode.SUCCESS)
				{
					UISceneController.Instance.ErrorAlertBox(pErr);
				}
				else
				{
					// Two records are needed for a normal former partner and one for a withdrawal;
					// otherwise no popup opens, with the loader already hidden.
					if((bWithDrawal == false && (pData.Count < 2 || pData[0] == null || pData[1] == null))
						|| (bWithDrawal == true && (pData.Count < 1 || pData[0] == null)))
					{
						return;
					}

					PopDivorceInformation pPop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopDivorceInformation>(); 
					// The second record is null in the withdrawal case.
					pPop.Init(pData[0], bWithDrawal == false ? pData[1] : null, pResult);
				}
			});
	}

	private void OnResult_FriendInfo(NetManager.ErrorCode pErorCode, List<Friend> pResultAvatarCouple)
	{
		if(pErorCode == NetManager.ErrorCode.SUCCESS)
		{
			// Exactly one friend entry is expected, the partner for couple_seq; otherwise only the
			// loader is hidden.
			if(pResultAvatarCouple != null && pResultAvatarCouple.Count == 1 && pResultAvatarCouple[0] != null)
			{
				// Both avatar bases are built before the couple request, and the callback uses
				// them.
				AvatarBase coupleBase1 = new AvatarBase(userInfo);
				AvatarBase coupleBase2 = new AvatarBase(pResultAvatarCouple[0]);

				NetManager.CoupleInformation(userInfo.couple_seq,
					(pErorCodeInfo, pResultCoupleInfo) => {

					// The UDP loader is hidden in this inner callback; on the path with no single
					// partner it is hidden in the outer else.
					UISceneController.Instance.UDPLoader(false);

					if(pErorCodeInfo == NetManager.ErrorCode.SUCCESS)
					{
						// An empty couple info list opens nothing.
						if(pResultCoupleInfo == null || pResultCoupleInfo.Count <= 0)
						{
							return;
						}

						// These flags are set just before the couple popup opens.
						ChatUINetController.bWeddingOrCouple = false;
						MainUIDefault.IsRefreshAvatar = true;

						PopCoupleInformation pPop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopCoupleInformation>();   
						pPop.Init(coupleBase1, coupleBase2, pResultCoupleInfo[0]);
					}
					else
					{
						UISceneController.Instance.ErrorAlertBox(pErorCodeInfo);
					}
				});            
			}
			else
			{
				UISceneController.Instance.UDPLoader(false);
			}
		}
		else
		{
			UISceneController.Instance.ErrorAlertBox(pErorCode, PreventLoader.Type.UDP);
		}
	}
}
