/*
 * Draws one crew member row in a scroll list whose layout depends on ExtendScrollFamUser.GridType.
 * OnUpdate runs a fixed sequence: it sizes the row, fills profile fields from the Friend data and
 * then weekly activity, clears old listeners, shows or hides buttons and panels while attaching
 * new listeners, and finally sets the dimmed overlay. The two listener fields are read only when a
 * click happens, so they may be set before or after OnUpdate. Optional texts and marks are cleared
 * before data is applied, so a reused row does not keep another member's values.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemFamUser : ScrollItem
{
	#region 전역변수 선언
	/// <summary>
	/// Upper limit on the weekly battle count shown in the row.
	/// </summary>
	private static readonly int MAX_BATTLE_VIEW_CNT = 9999;

	private MainUIFam.OnSelectUserCallback onSelectUserListener;
	private MainUIFam.OnUserDetailCalback onUserDetailListener;

	public Gradation gradationNickName;	// 크루 닉네임 그레이디언트
	public RectTransform _rectTransform;
	public AvatarThumb avatarThumb;
	public Image imgGrade;
	public Image imgEmot;
	public Image imgRibbon;

	public Text txtLv;
	public Text txtNick;
	public Text txtLastCon;
	public Text txtContribute;
	public Text txtRibbon;
	public Text txtConfirm;
	public Text txtCancel;
	public Text txtWeekSupport;
	public Text txtWeekBattle;

	public Toggle tgSelect;

	public Button btnConfirm;
	public Button btnCancel;
	public Button btnCoMaster;
	public Button btnManager;

	public GameObject objDimmed;	// 차단 해지 클릭 문제로 만든 Dimmed
	public GameObject objContribute;
	public GameObject objTodayInfo;
	public GameObject objAttend;
	public GameObject objLastCon;
	public GameObject objEmot;
	#endregion

	#region 함수
	public void SetSelectUserListener(MainUIFam.OnSelectUserCallback pCallback)
	{
		onSelectUserListener = pCallback;
	}

	public void SetUserDetailListener(MainUIFam.OnUserDetailCalback pCallback)
	{
		onUserDetailListener = pCallback;
	}

	public void OnUpdate(ExtendScrollFamUser.GridType pGridType, ExtendScrollFamUser.FamUserInfo pUser, bool pSelect = false)
	{
		UpdateSizeDelta(pGridType);
		UpdateUserInfo(pUser.userInfo);
		UpdateTodayInfo(pUser.weekInfo);
		// Listeners are removed before ActivateObject sets tgSelect.isOn. That way, setting the
		// toggle value does not fire a handler left over from the previous member.
		ResetInteraction();
		ActivateObject(pGridType, pUser.userInfo, pSelect);
		// This runs last because it reads the toggle state that ActivateObject has just set.
		ActivateDimmed(pGridType);

	}

	private void UpdateSizeDelta(ExtendScrollFamUser.GridType pGridType)
	{
		// Attend and Popup rows get their own widths. All other grid types use 757, and the height
		// is always 86.
		if(pGridType == ExtendScrollFamUser.GridType.Attend)
			_rectTransform.sizeDelta = new Vector2(701, 86);
		else if(pGridType == ExtendScrollFamUser.GridType.Popup)
			_rectTransform.sizeDelta = new Vector2(676, 86);
		else
			_rectTransform.sizeDelta = new Vector2(757, 86);

		/* 퇴출관리의 차단해지 기능을 썼을 때, 목록이  위로 튀는 현상을 방지하기 위해, 높이의 고정값을 104~106으로 두었으나, 차단해지 기능을 없애고
		 * 탈퇴자 항목의 높이를 렌더링하면서 context의 width가 리스트 하단의 content의 width보다 커지는 버그가 있으니,
		 * 구체적인 수치로 넣어주도록 한다
		 */
	}

	//직위 버튼 색상 설정
	private void UpdateActionSprite(int pAuth)
	{
		// An auth value of 1 selects the red background; any other value selects blue.
		btnConfirm.GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg(pAuth == 1 ? SprRefer.BUTTON_BG.RED : SprRefer.BUTTON_BG.BLUE);
	}
	#endregion

	#region 내부 함수
	//크루원 정보 business logic
	#region UpdateUserInfo
	private void UpdateUserInfo(GameLib.NetData.Friend pUserInfo)
	{
		// Level and contribution are formatted into templates taken from the UI text table.
		txtLv.text = string.Format(GameLib.NetTable.GetUITxt("common_level"), pUserInfo.lvl);
		txtNick.text = pUserInfo.nickname;
		txtContribute.text = string.Format(GameLib.NetTable.GetUITxt("fam_info_SupportFund"), pUserInfo.contribute);

		// last_con is split as minutes into days, hours and minutes. For example, 1500 gives d=1
		// and h=1, so the days text shows 1. For 90, d is 0, h is 1 and m is 30, so the hours text
		// shows 1.
		int temp_time = pUserInfo.last_con, d = 0, h = 0, m = 0;
		d = temp_time / (60 * 24);
		temp_time -= d * 1440;
		h = temp_time / 60;
		temp_time -= h * 60;
		m = temp_time;

		if(d > 0)
			txtLastCon.text = string.Format(GameLib.NetTable.GetUITxt("friend_list_lastconnect1"), d);
		else if(h > 0)
			txtLastCon.text = string.Format(GameLib.NetTable.GetUITxt("friend_list_lastconnect2"), h);
		else
			txtLastCon.text = string.Format(GameLib.NetTable.GetUITxt("friend_list_lastconnect3"), m);

		avatarThumb.SetData(pUserInfo.sex, pUserInfo.costume.w, pUserInfo.costume.f, pUserInfo.photo, false);

		int gradeId = pUserInfo.grade;
		string gradePath = GameLib.UIHelper.GetIconPath(GameLib.UIHelper.ICO.dancergrade, gradeId.ToString());
		imgGrade.sprite = GameLib.ResourceManager.LoadSpriteICO(gradePath);

		GameLib.EmoticonParam emoticon = GameLib.NetTable.GetEmoticonParamKey(pUserInfo.costume.e);
		// When the emoticon key has no table entry, the sprite is set to null so a reused row does
		// not keep an old icon.
		imgEmot.sprite = (emoticon != null) ? GameLib.ResourceManager.LoadSpriteICO(GameLib.UIHelper.GetIconPath(GameLib.UIHelper.ICO.emoticon, emoticon.value)) : null;

		// The ribbon appears only for authority values ordered below NONE.
		bool isShowRibbon = pUserInfo.auth < Authority.NONE;
		imgRibbon.gameObject.SetActive(isShowRibbon);
		// The text is cleared first, so an authority shown without a matching case gets an empty
		// ribbon label.
		txtRibbon.text = string.Empty;
		if(isShowRibbon == true)
		{
			imgRibbon.sprite = SprRefer.Instance.GetFamAuthSprite(pUserInfo.auth);
			switch(pUserInfo.auth)
			{
				case Authority.LEADER:
					txtRibbon.text = GameLib.NetTable.GetUITxt("fam_info_master_rb");
					break;
				case Authority.SUB_MASTER:
					txtRibbon.text = GameLib.NetTable.GetUITxt("fam_info_second_master_rb");
					break;
				case Authority.MANAGER:
					txtRibbon.text = GameLib.NetTable.GetUITxt("fam_info_three_master_rb");
					break;
				default:
					break;
			}
		}

		// The gradient on the nickname is rebuilt from the member's deco value.
		gradationNickName.Init(pUserInfo.deco);
	}
	#endregion

	//금주의 활동
	#region UpdateTodayInfo
	private void UpdateTodayInfo(GameLib.NetData.FamWeekUserInfo pWeekInfo)
	{
		// If week info is null or has user_seq 0, the week texts and attend mark are left cleared.
		txtWeekBattle.text = string.Empty;
		txtWeekSupport.text = string.Empty;
		objAttend.SetActive(false);
		if(pWeekInfo == null)
			return;

		if (pWeekInfo.user_seq == 0)
			return;

		// The battle count is capped for display, so 12000 shows as 9999.
		txtWeekBattle.text = string.Format(GameLib.NetTable.GetUITxt("fam_Week_battle"), pWeekInfo.battle_cnt <= ItemFamUser.MAX_BATTLE_VIEW_CNT ? pWeekInfo.battle_cnt : ItemFamUser.MAX_BATTLE_VIEW_CNT);
		txtWeekSupport.text = string.Format(GameLib.NetTable.GetUITxt("fam_Week_SupportFund"), pWeekInfo.supply_cnt);
		// The attend mark shows only when att_yn is exactly "y".
		objAttend.SetActive(pWeekInfo.att_yn.Equals("y"));
	}
	#endregion

	//objDimmed.SetActive
	#region ActivateDimmed
	private void ActivateDimmed(ExtendScrollFamUser.GridType pGridType)
	{
		// Only Exile rows are dimmed, and only while the toggle is off.
		objDimmed.SetActive(!tgSelect.isOn && pGridType == ExtendScrollFamUser.GridType.Exile);
	}
	#endregion

	//object.SetActive
	#region ActivateObject
	private void ActivateObject(ExtendScrollFamUser.GridType pGridType, GameLib.NetData.Friend pFriend, bool pSelect)
	{
		// Each grid type decides which action buttons and info panels are visible. Attend, Popup
		// and any other type fall to the default case, which shows only the contribution panel.
		switch(pGridType)
		{
			case ExtendScrollFamUser.GridType.ChangeManagers:
				{
					btnConfirm.gameObject.SetActive(false);
					// Manager and sub-master rows can be cleared, while ordinary members get both
					// promotion buttons. Leader rows show none of these buttons.
					btnCancel.gameObject.SetActive(pFriend.auth == Authority.MANAGER || pFriend.auth == Authority.SUB_MASTER);
					btnManager.gameObject.SetActive(pFriend.auth == Authority.NONE);
					btnCoMaster.gameObject.SetActive(pFriend.auth == Authority.NONE);
					objContribute.SetActive(false);
					objTodayInfo.SetActive(false);
					txtConfirm.text = GameLib.NetTable.GetUITxt("fam_info_set_smaster_entrust");
					txtCancel.text = GameLib.NetTable.GetUITxt("fam_info_set_smaster_clear");
				}
				break;
			case ExtendScrollFamUser.GridType.ChangeMaster:
				{
					// The confirm button is hidden on the current leader's row.
					btnConfirm.gameObject.SetActive(pFriend.auth != Authority.LEADER);
					btnCancel.gameObject.SetActive(false);
					btnManager.gameObject.SetActive(false);
					btnCoMaster.gameObject.SetActive(false);
					objContribute.SetActive(false);
					objTodayInfo.SetActive(false);
					txtConfirm.text = GameLib.NetTable.GetUITxt("fam_info_set_master_entrust");
				}
				break;
			case ExtendScrollFamUser.GridType.Pending:
				{
					txtConfirm.text = GameLib.NetTable.GetUITxt("fam_info_set_wait_confirm");
					txtCancel.text = GameLib.NetTable.GetUITxt("fam_info_set_wait_cancel");

					btnConfirm.gameObject.SetActive(true);
					btnCancel.gameObject.SetActive(true);
					btnManager.gameObject.SetActive(false);
					btnCoMaster.gameObject.SetActive(false);
					objContribute.SetActive(false);
					objTodayInfo.SetActive(false);
				}
				break;
			case ExtendScrollFamUser.GridType.Exile:
			case ExtendScrollFamUser.GridType.WeekInfo:
				{
					btnConfirm.gameObject.SetActive(false);
					btnCancel.gameObject.SetActive(false);
					btnManager.gameObject.SetActive(false);
					btnCoMaster.gameObject.SetActive(false);
					objContribute.gameObject.SetActive(false);
					objTodayInfo.SetActive(true);
				}
				break;
			// 식별이 안되거나, 항목이 없는 경우에는 꺼둠
			default:
				{
					btnConfirm.gameObject.SetActive(false);
					btnCancel.gameObject.SetActive(false);
					btnManager.gameObject.SetActive(false);
					btnCoMaster.gameObject.SetActive(false);
					objContribute.SetActive(true);
					objTodayInfo.SetActive(false);
				}
				break;
		}

		// Last-connect info shows only for the Exile, Attend and Popup types. The emoticon is
		// hidden for WeekInfo and Exile.
		objLastCon.SetActive(pGridType == ExtendScrollFamUser.GridType.Exile || pGridType == ExtendScrollFamUser.GridType.Attend || pGridType == ExtendScrollFamUser.GridType.Popup);
		objEmot.SetActive(pGridType != ExtendScrollFamUser.GridType.WeekInfo && pGridType != ExtendScrollFamUser.GridType.Exile);

		// A disabled toggle is forced off whatever pSelect says.
		tgSelect.isOn = tgSelect.enabled ? pSelect : false;

		// Each lambda captures this row's pFriend. The third argument is -1 for confirm and
		// cancel, 1 for the co-master button and 2 for the manager button.
		btnConfirm.onClick.AddListener(() =>
		{
			if(onSelectUserListener != null)
				onSelectUserListener(true, pFriend, -1);
		});
		btnCancel.onClick.AddListener(() =>
		{
			if(onSelectUserListener != null)
				onSelectUserListener(false, pFriend, -1);
		});
		btnCoMaster.onClick.AddListener(() =>
		{
			if(onSelectUserListener != null)
				onSelectUserListener(true, pFriend, 1);
		});
		btnManager.onClick.AddListener(() =>
		{
			if(onSelectUserListener != null)
				onSelectUserListener(true, pFriend, 2);
		});
		// In Exile rows the toggle reports its on or off state as a selection. In other rows any
		// change opens the member's details. Dimming is then re-evaluated, so checking an Exile
		// row clears its overlay.
		tgSelect.onValueChanged.AddListener((bool pOn) =>
		{
			if(onUserDetailListener != null && pGridType != ExtendScrollFamUser.GridType.Exile)
				onUserDetailListener(pFriend);
			else if(onSelectUserListener != null && pGridType == ExtendScrollFamUser.GridType.Exile)
				onSelectUserListener(pOn, pFriend, -1);

			ActivateDimmed(pGridType);
		});
	}
	#endregion

	//Button resetInteraction
	#region ResetInteraction
	private void ResetInteraction()
	{
		// Every button and the toggle are cleared so each OnUpdate leaves exactly one listener.
		btnConfirm.onClick.RemoveAllListeners();
		btnCancel.onClick.RemoveAllListeners();
		btnCoMaster.onClick.RemoveAllListeners();
		btnManager.onClick.RemoveAllListeners();
		tgSelect.onValueChanged.RemoveAllListeners();
	}
	#endregion
	#endregion
}
