/*
 * Runs a fam info panel that shows and edits one fam. SetBaseInfo stores the attend status, wires
 * every button, toggle, dropdown and input listener, and then opens the panel in view mode, so it
 * has to run before any other action. Clicks go through UpdateGridType, which sets the inherited
 * nowGridType. That choice decides whether the user grid lists members, two-week attendance,
 * pending applicants, or the exile, master or manager selection modes, and OnUserSelect routes
 * grid selections by it. Server calls go through NetManager and show the TCP loader while they
 * wait. On success the code patches the local famInfo or NetManager.user, then reports to the
 * owner through the two stored callbacks or fires a REFRESH_FAM_INFO event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using static GameLib.NetData;
using GameLib;
using ErrorCode = GameLib.NetManager.ErrorCode;

/// <summary>
/// Element class for FamInfo
/// </summary>
public class ElementFamInfo : BaseFamInfo {

	/// <summary>
	/// The dropdown handler casts the selected option index straight to this enum, so the order of
	/// these values must match the order of the four options added in SetInteraction.
	/// </summary>
	public enum SortType {
		Grade = 0,    // 학년
		Name,           // 이름
		TodayInfo,      // 오늘한마디
		Login,           // 접속순
	}

	/// <summary>
	/// Receives the camp status in OnOpenFamBattle just before the page switches to the fam battle
	/// page.
	/// </summary>
	public FamSubPageInfo subPage;
	public MainUIFamBattle battlePage;

	// buttons
	public Button btnSecession;
	public Button btnManage;
	public Button btnComplete;
	public Button btnNameChange;
	public Button btnModiCate;
	public Button btnAttend;
	public Button btnAttendReward;
	public Button btnGarden;
	public Button btnBattle;
	public Button btnVsBattle;
	public Button btnModiNotice;

	// 'Bottom' Buttons
	public Button btnFamUser;
	public Button btnPendUser;
	public Button btnExile;
	public Button btnExileConfirm;
	public Button btnExileCancel;
	public Button btnSetMaster;
	public Button btnSetManagers;
	public Button btnFamMarkSet;
	public Button btnWeekInfo; // 2주간 출석(d=0-1)을 확인하는 버튼

	public Toggle tgAutoJoin;
	public Toggle tgManualJoin;

	public Dropdown dropSort;

	public Text txtLastAttend;
	public Text txtNowAttend;

	public NInputFieldCtrl inputNotice;

	public GameObject objManage;
	public GameObject objInfo;
	public GameObject objAttend;
	public GameObject objUserManage;
	public GameObject objNameInbox;	//!< 길드 이름 표시(설정시 버튼 아님)

	/// <summary>
	/// Holds the user_seq values ticked in Exile grid mode. It is cleared each time the Exile mode
	/// is entered and after a successful banish request.
	/// </summary>
	private List<long> exileList = new List<long>(); // 추방목록
	/// <summary>
	/// Set only by SetManagerMode. UpdateTodayInfoText reads it to force the list label while
	/// managing.
	/// </summary>
	private bool bManageMode;
	/// <summary>
	/// Set after a pending applicant is accepted. The next grid type change calls the refresh
	/// callback once and then clears the flag.
	/// </summary>
	private bool bRefreshList;
	/// <summary>
	/// OnAttend changes done and today on this object directly, so the panel redraws without a new
	/// server query.
	/// </summary>
	private FamAttendStatus attendInfo;

	private MainUIFam.OnModifyFamInfoCallback onModifyFamInfoCallback;
	private MainUIFam.OnRefreshFamUserList onRefreshUserListCallback;

	public ElementFamInfo() {}

	#region PUBLIC
	public void SetModifyListener(MainUIFam.OnModifyFamInfoCallback pCallback) {
		onModifyFamInfoCallback = pCallback;
	}

	public void SetRefreshUserListListener(MainUIFam.OnRefreshFamUserList pCallback) {
		onRefreshUserListCallback = pCallback;
	}

	/// <summary>
	/// attendInfo is stored first because UpdateAttendInfo reads it at the end.
	/// SetManagerMode(false) then forces the Normal grid, and UpdateBtnAuthor runs last to fix
	/// which buttons are shown for the player's authority.
	/// </summary>
	public void SetBaseInfo(FamInfo pFamInfo, List<Friend> pFamUserList, FamAttendStatus pAttend, List<FamWeekUserInfo> pWeekInfo) {
		attendInfo = pAttend;
		SetInteraction();
		SetBaseInfo(pFamInfo, pFamUserList, pWeekInfo);
		inputNotice.text = famInfo.notice;
		SetManagerMode(false);
		UpdateAttendInfo();
		UpdateBtnAuthor();
	}
	#endregion

	#region PRIVATE
	/// <summary>
	/// Each UI listener is removed before it is added again, so calling SetBaseInfo more than once
	/// does not stack duplicate handlers.
	/// </summary>
	private void SetInteraction() {
		btnSecession.onClick.RemoveAllListeners();
		btnSecession.onClick.AddListener(OnSecession);

		btnManage.onClick.RemoveAllListeners();
		btnManage.onClick.AddListener(() => {
			SetManagerMode(true);
		});

		btnComplete.onClick.RemoveAllListeners();
		btnComplete.onClick.AddListener(() => {
			CheckModifyJoinType();
		});

		btnNameChange.onClick.RemoveAllListeners();
		btnNameChange.onClick.AddListener(OnChangeFamName);

		btnExile.onClick.RemoveAllListeners();
		btnExile.onClick.AddListener(() => {
			UpdateGridType(ExtendScrollFamUser.GridType.Exile);
		});

		btnExileCancel.onClick.RemoveAllListeners();
		btnExileCancel.onClick.AddListener(() => {
			// Cancel returns to the WeekInfo view and leaves exileList as it is. The list is
			// cleared the next time Exile mode is entered.
			UpdateGridType(ExtendScrollFamUser.GridType.WeekInfo);
		});

		btnExileConfirm.onClick.RemoveAllListeners();
		btnExileConfirm.onClick.AddListener(() => {
			OnExileUsers();
		});

		btnFamMarkSet.onClick.RemoveAllListeners();
		btnFamMarkSet.onClick.AddListener(() => {
			OnOpenFamMarkSet();
		});

		grid.SetDetailListener(OnDetail);
		grid.SetSelectListener(OnUserSelect);

		btnModiCate.onClick.RemoveAllListeners();
		btnModiCate.onClick.AddListener(OnChangeFamCategory);
		btnAttend.onClick.RemoveAllListeners();
		btnAttend.onClick.AddListener(OnAttend);

		btnWeekInfo.onClick.RemoveAllListeners();
		btnWeekInfo.onClick.AddListener(() => {
			// Flips between WeekInfo and Normal on each click.
			UpdateGridType(nowGridType == ExtendScrollFamUser.GridType.WeekInfo ? ExtendScrollFamUser.GridType.Normal : ExtendScrollFamUser.GridType.WeekInfo);
		});

		btnAttendReward.onClick.RemoveAllListeners();
		btnAttendReward.onClick.AddListener(() => {
			SingletonWithMono<PopupManager>.Instance.OpenPopup<PopFamAttendReward>();
		});

		btnGarden.onClick.RemoveAllListeners();
		btnGarden.onClick.AddListener(ShowCommingSoon);
		btnBattle.onClick.RemoveAllListeners();
		btnBattle.onClick.AddListener(OnOpenFamBattle);
		btnVsBattle.onClick.RemoveAllListeners();
		btnVsBattle.onClick.AddListener(ShowCommingSoon);

		tgAutoJoin.onValueChanged.RemoveAllListeners();
		// The toggle only changes its own colour here (green when on, blue when off).
		// CheckModifyJoinType reads the toggle state when Complete is pressed.
		tgAutoJoin.onValueChanged.AddListener((pOn) => {
			Image imgBtn = tgAutoJoin.GetComponent<Image>();
			imgBtn.sprite = SprRefer.Instance.GetButtonBg( pOn ? SprRefer.BUTTON_BG.GREEN : SprRefer.BUTTON_BG.BLUE );
		});

		tgManualJoin.onValueChanged.RemoveAllListeners();
		tgManualJoin.onValueChanged.AddListener((pOn) => {
			Image imgBtn = tgManualJoin.GetComponent<Image>();
			imgBtn.sprite = SprRefer.Instance.GetButtonBg( pOn ? SprRefer.BUTTON_BG.GREEN : SprRefer.BUTTON_BG.BLUE );
		});

		btnModiNotice.onClick.RemoveAllListeners();
		btnModiNotice.onClick.AddListener(() => {
			// The notice field stays disabled until this button is pressed. The button enables it,
			// selects it and simulates a click to start editing.
			inputNotice.enabled = true;
			EventSystem.current.SetSelectedGameObject(inputNotice.gameObject, null);
			inputNotice.OnPointerClick(null);
		});

		// When editing ends, the field is disabled again and CheckModifyNotice sends the text only
		// if it changed.
		inputNotice.SetCompleteTextListenner((string msg) => {
			inputNotice.enabled = false;
			CheckModifyNotice();
		});

		#region DROPDOWN
		// Clearing first keeps the options from being added twice when setup runs again.
		dropSort.options.Clear();
		dropSort.AddOptions(new List<Dropdown.OptionData>() {
			new Dropdown.OptionData(NetTable.GetUITxt("friend_list_sorting_class")),
			new Dropdown.OptionData(NetTable.GetUITxt("friend_list_sorting_name")),
			new Dropdown.OptionData(NetTable.GetUITxt("friend_list_sorting_donation")),
			new Dropdown.OptionData(NetTable.GetUITxt("friend_list_sorting_connect"))
			});
		dropSort.onValueChanged.RemoveAllListeners();
		dropSort.onValueChanged.AddListener((value) => {
			grid.Sort((SortType)value);
		});
		#endregion

		btnFamUser.onClick.RemoveAllListeners();
		btnFamUser.onClick.AddListener(() => {
			UpdateGridType(ExtendScrollFamUser.GridType.WeekInfo);
		});
		btnPendUser.onClick.RemoveAllListeners();
		btnPendUser.onClick.AddListener(() => {
			UpdateGridType(ExtendScrollFamUser.GridType.Pending);
		});
		btnSetMaster.onClick.RemoveAllListeners();
		btnSetMaster.onClick.AddListener(() => {
			// Flips between ChangeMaster and WeekInfo. The manager button below does the same with
			// ChangeManagers.
			UpdateGridType(nowGridType == ExtendScrollFamUser.GridType.ChangeMaster ? ExtendScrollFamUser.GridType.WeekInfo : ExtendScrollFamUser.GridType.ChangeMaster);
		});
		btnSetManagers.onClick.RemoveAllListeners();
		btnSetManagers.onClick.AddListener(() => {
			UpdateGridType(nowGridType == ExtendScrollFamUser.GridType.ChangeManagers ? ExtendScrollFamUser.GridType.WeekInfo : ExtendScrollFamUser.GridType.ChangeManagers);
		});
	}

	private void UpdateBtnAuthor() {
		// Any authority value below Authority.NONE counts as management rights. SetManagerMode
		// uses the same threshold and rejects values at or above NONE.
		bool bAuth = NetManager.user.auth < Authority.NONE;

		btnManage.gameObject.SetActive( bAuth );
		btnModiNotice.gameObject.SetActive( bAuth );

		bool bMaster = NetManager.user.auth == Authority.LEADER;
		btnNameChange.gameObject.SetActive(bMaster);
		// Setting enabled to false stops clicks on the button, and the gray colour marks it.
		// UpdateGridBtns recomputes these colours on every later grid change.
		btnSetMaster.enabled = bMaster;
		btnSetManagers.enabled = bMaster;
		btnSetMaster.GetComponent<Image>().color = bMaster == false ? Color.gray : Color.white;
		btnSetManagers.GetComponent<Image>().color = bMaster == false ? Color.gray : Color.white;
	}

	// 출석 : 캐릭터가 길드에 대한 기여정도. unit독립.
	private void UpdateAttendInfo() {
		// Today's count and yesterday's count use the same format text.
		txtNowAttend.text = string.Format(NetTable.GetUITxt("fam_info_attend_count"), attendInfo.today);

		// done == 1 means the player has already attended today. In that case the attend button is
		// hidden and the reward button is shown instead.
		bool bAttend = attendInfo.done == 1;
		btnAttend.gameObject.SetActive( bAttend == false );
		btnAttendReward.gameObject.SetActive( bAttend == true );

		// 유저리스트에서 User의 출석을 동기화한다.
		FamWeekUserInfo myWeekInfo = null;
		// Looks for the player's own row in the week list by user_seq. If the player attended,
		// att_yn is set to "y" and the grid redraws, so the mark shows without a reload. If no row
		// matches, nothing changes.
		for(int i=0; i<famWeekInfoList.Count; i++) {
			if(famWeekInfoList[i].user_seq.Equals(NetManager.user.user_seq)) {
				myWeekInfo = famWeekInfoList[i];
				break;
			}
		}
		if(myWeekInfo != null) {
			if(bAttend) {
				myWeekInfo.att_yn = "y";
				grid.UpdateItems();
			}
		}

		txtLastAttend.text = string.Format(NetTable.GetUITxt("fam_info_attend_count"), attendInfo.yesterday);
	}

	// 2주간 출석을 확인하는 현재상태를 업데이트
	private void UpdateTodayInfoText() {
		// The label offers the two-week view unless WeekInfo is already shown. In manage mode it
		// always shows the list text.
		bool bWeek = nowGridType != ExtendScrollFamUser.GridType.WeekInfo;
		if (bManageMode) {
			bWeek = false;
		}
		btnWeekInfo.GetComponentInChildren<Text>().text = bWeek ? NetTable.GetUITxt("fam_info_attend_2_Week") : NetTable.GetUITxt("fam_info_attend_2_list");
	}

	/// <summary>
	/// Replaces both lists and takes curr_user from the list count. It then forces a redraw of the
	/// current grid type even when that type has not changed.
	/// </summary>
	public void UpdateFamUserList(List<Friend> pUserList, List<FamWeekUserInfo> pWeekInfoList) {
		famUserList = pUserList;
		famWeekInfoList = pWeekInfoList;
		famInfo.curr_user = pUserList.Count;
		UpdateFamCnt();

		UpdateGridType(nowGridType, true);
	}

	private void UpdateGridType(ExtendScrollFamUser.GridType pGridType, bool enforce = false) {
		// Without enforce, asking for the current type does nothing. For example, pressing the
		// member button while WeekInfo is shown changes nothing.
		if (nowGridType == pGridType && enforce == false) {
			return;
		}

		// 가입승인 사용 체크
		if(pGridType == ExtendScrollFamUser.GridType.Pending) {
			// A confirm value of "n" matches automatic joining, the same as tgAutoJoin's state in
			// SetManagerMode, so there are no pending applicants to show. The alert is shown and
			// nowGridType stays as it was.
			if(famInfo.confirm.Equals("n")) {
				ShowAlertBox(NetTable.GetUITxt("fam_info_set_auto_join_pop"));
				return;
			}
		}

		nowGridType = pGridType;

		UpdateTodayInfoText();

		// Runs the member refresh that was put off after an applicant was accepted.
		if(bRefreshList) {
			bRefreshList = false;
			if(onRefreshUserListCallback != null) {
				onRefreshUserListCallback();
			}
		}

		// Pending fetches its rows from the server, and the grid fills in the callback. Every
		// other type redraws locally from famUserList.
		switch(nowGridType) {
		case ExtendScrollFamUser.GridType.Pending:
			ReqPendingList();
			break;
		case ExtendScrollFamUser.GridType.Exile:
			ResetExileList();
			UpdateGrid(famUserList);
			UpdateGridBtns();
			break;
		default:
			UpdateGrid(famUserList);
			UpdateGridBtns();
			break;
		}
	}

	/// <summary>
	/// The grid and the bottom buttons update only after a successful reply. On failure the error
	/// code is shown.
	/// </summary>
	private void ReqPendingList() {
		UISceneController.Instance.TCPLoader(true);
		NetManager.ReqWaitFAMUserList((errCode, pList, pTodayInfo) => {
			UISceneController.Instance.TCPLoader(false);
			if(errCode == ErrorCode.SUCCESS) {
				UpdateGrid(pList);
				UpdateGridBtns();
			} else {
				ShowErrorCode(errCode);
			}
		});
	}

	private void UpdateGridBtns() {
		// The pending button turns green in Pending mode, and the member button turns green in
		// every other mode.
		btnFamUser.GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg( nowGridType == ExtendScrollFamUser.GridType.Pending ? SprRefer.BUTTON_BG.BLUE : SprRefer.BUTTON_BG.GREEN );
		btnPendUser.GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg( nowGridType == ExtendScrollFamUser.GridType.Pending ? SprRefer.BUTTON_BG.GREEN : SprRefer.BUTTON_BG.BLUE );

		bool bAuth = NetManager.user.auth == Authority.LEADER;
		// Master and manager buttons show gray while their own mode is active or when the player
		// is not the leader.
		btnSetMaster.GetComponent<Image>().color = nowGridType != ExtendScrollFamUser.GridType.ChangeMaster && bAuth == true ? Color.white : Color.gray;
		btnSetManagers.GetComponent<Image>().color = nowGridType != ExtendScrollFamUser.GridType.ChangeManagers && bAuth == true ? Color.white : Color.gray;

		// In Exile mode the exile button is swapped for the confirm and cancel pair.
		btnExile.gameObject.SetActive(nowGridType != ExtendScrollFamUser.GridType.Exile);
		btnExileConfirm.gameObject.SetActive(nowGridType == ExtendScrollFamUser.GridType.Exile);
		btnExileCancel.gameObject.SetActive(nowGridType == ExtendScrollFamUser.GridType.Exile);
	}

	/// <summary>
	/// What pOn means depends on the mode. In ChangeManagers, unticking demotes and passes the
	/// friend's current auth. For example, unticking a friend whose auth is SUB_MASTER calls
	/// OnChangeManager(true, friend, SUB_MASTER), which shows the sub-master clear message. Normal
	/// and WeekInfo ignore selections.
	/// </summary>
	private void OnUserSelect(bool pOn, Friend pFriend, int pAuth) {
		switch(nowGridType) {
		case ExtendScrollFamUser.GridType.ChangeManagers:
			OnChangeManager(!pOn, pFriend, pOn ? pAuth : pFriend.auth);
			break;
		case ExtendScrollFamUser.GridType.ChangeMaster:
			OnChangeMaster(pFriend.user_seq);
			break;
		case ExtendScrollFamUser.GridType.Pending:
			if(pOn) {
				OnAdmissionUser(pFriend.user_seq);
			} else {
				OnRejectUser(pFriend.user_seq);
			}
			break;
		case ExtendScrollFamUser.GridType.Exile:
			OnManageExileList(pOn, pFriend.user_seq);
			break;
		default :
			break;
		}
	}

	/// <summary>
	/// On success the attend status is updated locally (done = 1, today + 1) and then redrawn. The
	/// reward text depends on whether yesterday's count is above zero.
	/// </summary>
	private void OnAttend() {
		UISceneController.Instance.TCPLoader(true);
		NetManager.ReqSetAttend((errCode, pAttend) => {
			UISceneController.Instance.TCPLoader(false);
			if(errCode == ErrorCode.SUCCESS) {
				attendInfo.done = 1;
				attendInfo.today = attendInfo.today + 1;

				if(attendInfo.yesterday > 0) {
					ShowAlertBox(NetTable.GetUITxt("fam_info_attend_reward_text_pop"));
				} else {
					ShowAlertBox(NetTable.GetUITxt("fam_info_attend_reward_text_pop_01"));
				}

				UpdateAttendInfo();
			} else {
				ShowErrorCode(errCode);
				// ERROR_FAM_NOT_JOIN fires the refresh event so the owner can reload the fam
				// state.
				if(errCode == ErrorCode.ERROR_FAM_NOT_JOIN) {
					OnRefresh();
				}
			}
		});
	}

	/// <summary>
	/// Entering manage mode needs authority below NONE, while leaving it is always allowed. Leaving
	/// forces the Normal grid. Entering asks for WeekInfo without enforce, so nothing redraws if
	/// WeekInfo is already shown.
	/// </summary>
	private void SetManagerMode(bool pManage) {
		if(pManage == true) {
			if(NetManager.user.auth >= Authority.NONE) {
				UISceneController.Instance
					.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
					                                  new Vector2(700,400), NetTable.GetUITxt("fam_info_set_nopermission")));
				return;
			}
		}

		bManageMode = pManage;

		objManage.SetActive(bManageMode);
		objUserManage.SetActive(bManageMode);

		objInfo.SetActive(!bManageMode);
		objAttend.SetActive(!bManageMode);
		// The name box shows only for the leader while managing.
		objNameInbox.SetActive( bManageMode == true && NetManager.user.auth == Authority.LEADER );

		// Moves the category text left while managing.
		txtCategory.rectTransform.anchoredPosition = bManageMode == false ? new Vector2(-13.0f, 2.0f) : new Vector2(-86.0f, 2.0f);

		if(bManageMode == true) {
			// confirm "n" turns on the automatic toggle and "y" the manual one. Any other value
			// leaves both toggles off.
			tgAutoJoin.isOn = famInfo.confirm.Equals("n");
			tgManualJoin.isOn = famInfo.confirm.Equals("y");
			tgAutoJoin.GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg( tgAutoJoin.isOn ? SprRefer.BUTTON_BG.GREEN : SprRefer.BUTTON_BG.BLUE );
			tgManualJoin.GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg( tgManualJoin.isOn ? SprRefer.BUTTON_BG.GREEN : SprRefer.BUTTON_BG.BLUE );
			inputNotice.enabled = false;
			inputNotice.text = famInfo.notice;
			UpdateGridType(ExtendScrollFamUser.GridType.WeekInfo);
		} else {
			UpdateGridType(ExtendScrollFamUser.GridType.Normal, true);
		}
	}

	/// 공지 수정 체크
	private void CheckModifyNotice() {
		// If the text is unchanged, no request is sent.
		if(famInfo.notice.Equals(inputNotice.text)) {
			return;
		}
		// Banned words are replaced before sending. On success the filtered text is stored and
		// written back into the field.
		string strNotice = FilterHelper.ReplaceBanword(inputNotice.text, FilterHelper.FilterType.CHAT);
		NetManager.ReqSetFamNotic(strNotice, (errCode) => {
			UISceneController.Instance.TCPLoader(false);
			if(errCode == ErrorCode.SUCCESS) {
				famInfo.notice = strNotice;
				inputNotice.text = strNotice;
				UpdateNotice();
				ShowAlertBox(NetTable.GetUITxt("fam_info_set_notice_complete"));
			} else {
				ShowErrorCode(errCode);
			}
		});
	}

	/// 가입방식 수정 체크
	private void CheckModifyJoinType() {
		// The automatic toggle maps to "n", otherwise "y". If this matches the current value, the
		// method only leaves manage mode. The request receives true when joining is manual.
		string strJoinType = tgAutoJoin.isOn ? "n" : "y";

		if(strJoinType.Equals(famInfo.confirm)) {
			SetManagerMode(false);
			return;
		}

		UISceneController.Instance.TCPLoader(true);
		NetManager.ReqSetFamAcceptProcess(!tgAutoJoin.isOn, (errCode) => {
			UISceneController.Instance.TCPLoader(false);
			if(errCode == ErrorCode.SUCCESS) {
				famInfo.confirm = strJoinType;
				UpdateJoinType();
				ShowAlertBox(NetTable.GetUITxt("fam_info_set_join_type_complete"));

				SetManagerMode(false);

				// The member list is refreshed only after a switch to automatic joining.
				if(strJoinType.Equals("n")) {
					if(onRefreshUserListCallback != null) {
						onRefreshUserListCallback();
					}
				}
			} else {
				ShowErrorCode(errCode);
			}
		});
	}

	/// 길드 카테고리 변경
	private void OnChangeFamCategory () {
		PopFamCategorySet popSet = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopFamCategorySet>();
		popSet.InitData(PopFamCategorySet.SetType.CHANGE, new int[] {famInfo.ctg1, famInfo.ctg2, famInfo.ctg3}, (pCateList) => {
			SendChangeFamCategory(pCateList);
		});
	}

	/// 길드 카테고리 변경 전송
	private void SendChangeFamCategory (List<int> pCateList) {
		// Copies the chosen categories into an array for the request.
		int[] cateArr = new int[pCateList.Count];
		for(int i=0; i<pCateList.Count; i++) {
			cateArr[i] = pCateList[i];
		}

		UISceneController.Instance.TCPLoader(true);
		NetManager.ReqSetFamCtg(cateArr, (errCode) => {
			UISceneController.Instance.TCPLoader(false);

			if(errCode == ErrorCode.SUCCESS) {
				// Fills three slots and pads the unused ones with -1. For example, choosing [4, 7]
				// gives ctg1 = 4, ctg2 = 7 and ctg3 = -1. The loop assumes at most three
				// categories.
				int[] tmpCate = new int[] {-1, -1, -1};
				for(int i=0; i<cateArr.Length; i++) {
					tmpCate[i] = cateArr[i];
				}
				famInfo.ctg1 = tmpCate[0];
				famInfo.ctg2 = tmpCate[1];
				famInfo.ctg3 = tmpCate[2];
				UpdateFamCategory();

				if(onModifyFamInfoCallback != null) {
					onModifyFamInfoCallback(famInfo);
				}

				ShowAlertBox(NetTable.GetUITxt("fam_info_set_category_complete"));
			} else {
				ShowErrorCode(errCode);
			}
		});
	}

	/// 유저 추방
	private void OnExileUsers() {
		// An empty selection shows an alert and sends nothing.
		if(exileList.Count == 0) {
			ShowAlertBox(NetTable.GetUITxt("fam_info_set_deportation_pop"));
			return;
		}

		UISceneController.Instance
			.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE,
			                                  new Vector2(700, 400), NetTable.GetUITxt("fam_info_set_deportation_complete_pop"), 32),(userSelect) => {
			if(userSelect == AlertBox.UserSelect.YES) {
				SendExileUsers();
			}
		});
	}

	/// 유저 추방 전송
	private void SendExileUsers() {
		UISceneController.Instance.TCPLoader(true);
		// Sends every ticked seq in one request. On success the list is cleared, the Normal grid
		// is forced, and the owner reloads the members.
		NetManager.ReqSetFamBanish(exileList.ToArray(), (errCode) => {
			UISceneController.Instance.TCPLoader(false);
			if(errCode == ErrorCode.SUCCESS) {
				exileList.Clear();
				UpdateGridType(ExtendScrollFamUser.GridType.Normal, true);
				if(onRefreshUserListCallback != null) {
					onRefreshUserListCallback();
				}
			} else {
				ShowErrorCode(errCode);
			}
		});
	}

	/// 유저 관리자 임명
	private void OnChangeManager(bool pDemote, Friend pFriend, int pAuth) {
		// Picks the confirm text from two facts: whether the target auth is SUB_MASTER, and
		// whether this is a promotion or a demotion.
		string tmpMsg = "";
		if(pAuth == Authority.SUB_MASTER) {
			tmpMsg = pDemote == false ? NetTable.GetUITxt("fam_info_set_smaster_entrust_pop_01") : NetTable.GetUITxt("fam_info_set_smaster_clear_pop_01");
		} else {
			tmpMsg = pDemote == false ? NetTable.GetUITxt("fam_appointmanager") : NetTable.GetUITxt("fam_managerfire");
		}

		UISceneController.Instance
			.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE,
			                                  new Vector2(700, 400), tmpMsg, 32), (userSelect) => {
			if(userSelect == AlertBox.UserSelect.YES) {
				UISceneController.Instance.TCPLoader(true);
				NetManager.ReqSetFamManager(pFriend.user_seq, pDemote, pAuth, (errCode) => {
					UISceneController.Instance.TCPLoader(false);
					if(errCode == ErrorCode.SUCCESS) {
						if(pAuth == Authority.SUB_MASTER) {
							ShowAlertBox(pDemote == false ? NetTable.GetUITxt("fam_info_set_smaster_entrust_pop") : NetTable.GetUITxt("fam_info_set_smaster_clear_pop"));
						} else {
							// The manager messages are formatted with the friend's nickname.
							ShowAlertBox(string.Format(pDemote == false ? NetTable.GetUITxt("fam_mtext") : NetTable.GetUITxt("fam_mtext_erasure"), pFriend.nickname));
						}
						if(onRefreshUserListCallback != null) {
							onRefreshUserListCallback();
						}
					} else {
						ShowErrorCode(errCode);
					}
				});
			}
		});
	}

	/// 마스터 변경
	private void OnChangeMaster(long userSeq) {
		// After a successful handover the player's local auth becomes NONE, and the refresh event
		// reloads the panel.
		UISceneController.Instance
			.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE,
			                                  new Vector2(700, 400), NetTable.GetUITxt("fam_info_set_master_entrust_pop"), 32),(userSelect) => {
			if(userSelect == AlertBox.UserSelect.YES) {
				UISceneController.Instance.TCPLoader(true);
				NetManager.ReqSetFamMaster(userSeq, (errCode) => {
					UISceneController.Instance.TCPLoader(false);
					if(errCode == ErrorCode.SUCCESS) {
						NetManager.user.auth = Authority.NONE;
						OnRefresh();
					} else {
						ShowErrorCode(errCode);
					}
				});
			}
		});
	}

	/// 유저 승인
	private void OnAdmissionUser(long userSeq) {
		// On success the fam count goes up and the row leaves the pending grid. bRefreshList makes
		// the next grid change reload the member list.
		UISceneController.Instance.TCPLoader(true);
		NetManager.ReqAcceptFamMember(new long[]{userSeq}, (errCode) => {
			UISceneController.Instance.TCPLoader(false);
			if(errCode == ErrorCode.SUCCESS) {
				bRefreshList = true;
				ChangeFamCnt(true);
				grid.RemoveUserFromGrid(userSeq);
			} else {
				ShowErrorCode(errCode);
			}
		});
	}

	/// 유저 승인 거부
	private void OnRejectUser(long userSeq) {
		// A rejection only removes the row from the grid. The count and member list stay the same.
		UISceneController.Instance.TCPLoader(true);
		NetManager.ReqSetFamReject(new long[]{userSeq}, (errCode) => {
			UISceneController.Instance.TCPLoader(false);
			if(errCode == ErrorCode.SUCCESS) {
				grid.RemoveUserFromGrid(userSeq);
			} else {
				ShowErrorCode(errCode);
			}
		});
	}

	/// 길드 탈퇴
	private void OnSecession() {
		// After the player confirms, the leave request is sent. The loader is hidden in the
		// failure branch only.
		UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400), NetTable.GetUITxt("fam_leave_pop"), 32), (userSelect) => {
			if(userSelect == AlertBox.UserSelect.YES) {
				UISceneController.Instance.TCPLoader(true);

				NetManager.ReqSendLeaveFam((pErrCode) => {
					if(ErrorCode.SUCCESS == pErrCode) {
						// On success the fam chat log is cleared, each fam field of
						// NetManager.user is reset, and the owner receives null instead of a fam.
						UISceneController.Instance.chatRefer.ClearChatLog(false, ChatRefer.CHAT_TYPE.FAM);
						NetManager.user.fam_seq = 0;
						NetManager.user.fam_nm = string.Empty;
						NetManager.user.fam_color = string.Empty;
						NetManager.user.contribute = 0;
						NetManager.user.fam_mark = string.Empty;
						NetManager.user.auth = Authority.NONE;
						ShowAlertBox(NetTable.GetUITxt("fam_leave_confirm_pop"));
						if(onModifyFamInfoCallback != null) {
							onModifyFamInfoCallback(null);
						}
					} else {
						UISceneController.Instance.TCPLoader(false);
						ShowErrorCode(pErrCode);
					}
				});
			}
		});
	}

	/// 길드 마크 변경 완료
	private void OnCompleteFamMarkSet(string pMarkName) {
		// Used as the completion callback of the mark popup. It stores the new mark name, redraws
		// it and passes famInfo to the owner.
		famInfo.fam_mark = pMarkName;
		UpdateFamMark();
		if(onModifyFamInfoCallback != null) {
			onModifyFamInfoCallback(famInfo);
		}
	}

	/// 길드이름 변경
	private void OnChangeFamName () {
		// The popup's listener applies the new name to both NetManager.user and famInfo, then
		// fires both owner callbacks.
		PopChangeName popName = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopChangeName>();
		popName.Init(PopChangeName.Name_Type.fam, famInfo.fam_nm);
		popName.SetRefreshNameListener((pFamName) => {
			NetManager.user.fam_nm = pFamName;
			famInfo.fam_nm = pFamName;
			UpdateFamName();
			if(onModifyFamInfoCallback != null) {
				onModifyFamInfoCallback(famInfo);
			}
			if(onRefreshUserListCallback != null) {
				onRefreshUserListCallback();
			}
		});
	}

	/// 추방멤버 초기화
	private void ResetExileList() {
		exileList.Clear();
	}

	/// 추방멤버 리스트
	private void OnManageExileList(bool pOn, long pSeq) {
		// Adding does not check for an existing entry, and Remove drops only the first matching
		// seq.
		if(pOn) {
			// 추방메니저 리스트 추가
			exileList.Add(pSeq);
		} else {
			// 추방메니저 리스트 삭제
			exileList.Remove(pSeq);
		}
	}

	/// 길드 전투.
	private void OnOpenFamBattle() {
		// Opens the battle page only when exactly two camp status entries come back. Any other
		// count fires the refresh event.
		UISceneController.Instance.TCPLoader(true);
		NetManager.ReqInQueryFamCampStatus((pErrCode, campInfos) => {
			UISceneController.Instance.TCPLoader(false);

			if (ErrorCode.SUCCESS == pErrCode) {
				if (campInfos.camp_status.Count == 2) {
					battlePage.campInfo = campInfos;
					UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_FAM_BATTLE, false, true, false);
				} else {
					OnRefresh();
				}
			} else {
				ShowErrorCode(pErrCode);
				if(pErrCode == ErrorCode.ERROR_FAM_NOT_JOIN) {
					OnRefresh();
				}
			}
		});
	}

	/// 길드 마크 변경
	private void OnOpenFamMarkSet() {
		// The mark popup gets the level of the first support entry. An empty list opens nothing.
		UISceneController.Instance.TCPLoader(true);
		NetManager.ReqInQuerySupplyFam(FamHelper.SupportType.m, (pErrCode, pSupportInfo) => {
			UISceneController.Instance.TCPLoader(false);
			if(pErrCode == ErrorCode.SUCCESS) {
				if(pSupportInfo.Count > 0) {
					PopFamMarkSet popSet = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopFamMarkSet>();
					popSet.InitData(pSupportInfo[0].lvl, famInfo.fam_mark, OnCompleteFamMarkSet);
				}
			} else {
				ShowErrorCode(pErrCode);
				if(pErrCode == ErrorCode.ERROR_FAM_NOT_JOIN) {
					OnRefresh();
				}
			}
		});
	}

	/// 새로고침 콜백요청
	private void OnRefresh() {
		// Only raises the event. The reload itself is done by whoever listens for
		// REFRESH_FAM_INFO.
		CustomEventManager.DispatchEvent(CustomEvt.REFRESH_FAM_INFO);
	}
	#endregion
}
