/*
 * Runs the date room screen. On entry it springs the chat buttons and bottom bar into view, builds
 * one category panel per enum value, locks the partner's details and starts a five-minute heart
 * refill timer. Opening the details needs a confirm dialog and a currency check for 100; after
 * that the info, picture and gift buttons work. Photos that arrive are kept newest first in a list
 * that exists only between OnEnter and OnLeave. A looping flash on a background image marks unseen
 * photos from the partner.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

using GameLib;
using static GameLib.NetData;

public class DateRoom_UI : UIBehaviour {

	/// <summary>
	/// Start positions for the tweens in OnEnter, indexed by call order: 0 hot chat, 1 macro, 2
	/// emoticon, 3 bottom bar. The three chat buttons start stacked at one point and fan out to
	/// different x values in POS_SHOW.
	/// </summary>
	protected static readonly Vector2[] POS_HIDE = {
		new Vector2(-80, 232),
		new Vector2(-80, 232),
		new Vector2(-80, 232),
		new Vector2(0, -200)
	};
	protected static readonly Vector2[] POS_SHOW = {
		new Vector2(190, 232),
		new Vector2(115, 232),
		new Vector2(40, 232),
		new Vector2(0, 0)
	};
	/// <summary>
	/// SetTween reads only indices 0 to 3 of these arrays.
	/// </summary>
	protected static readonly float[] MOVE_TIME = {0.3f, 0.3f, 0.3f, 0.3f, 0.8f};
	protected static readonly float[] MOVE_DELAY = {0.2f, 0.2f, 0.2f, 0};

	/// <summary>
	/// The info box slides from x 1800 to 860 in Awake, so this runs once per component and not on
	/// every OnEnter.
	/// </summary>
	protected static readonly Vector2 TEAM_POS_ORG = new Vector2(1800f, 185f);
	protected static readonly Vector2 TEAM_POS_MOVE = new Vector2(860f, 185f);
	protected static readonly float TEAM_MOVE_TIME = 0.3f;

	#region DEFINE
	[SerializeField] private DateRoom_Category dateRoom_Category    = default(DateRoom_Category);

	[SerializeField] private RectTransform rectEmoticon             = default(RectTransform);	// 이모티콘
	[SerializeField] private RectTransform rectMacro                = default(RectTransform);	// 매크로
	[SerializeField] private RectTransform rectHot                  = default(RectTransform);	// H톡
	[SerializeField] private RectTransform rectBottm                = default(RectTransform);	// 하단 버튼
	[SerializeField] private RectTransform rectInfoBox              = default(RectTransform);	// 정보뷰
	[SerializeField] private RectTransform rectCategoryParent       = default(RectTransform);	// 카테고리 부모

	[SerializeField] private ButtonFx      btnEmoticon              = default(ButtonFx);			// 이모티콘
	[SerializeField] private ButtonFx      btnMacro                 = default(ButtonFx);			// 매크로
	[SerializeField] private ButtonFx      btnHotChat               = default(ButtonFx);			// H톡
	[SerializeField] private ButtonFx      btnInfo                  = default(ButtonFx);			// 목록 정보
	[SerializeField] private ButtonFx      btnPicture               = default(ButtonFx);			// 사진
	[SerializeField] private ButtonFx      btnGift                  = default(ButtonFx);
	[SerializeField] private ButtonFx      btnHeart                 = default(ButtonFx);			// 하트
	[SerializeField] private ButtonFx      btnOpen                  = default(ButtonFx);

	[SerializeField] private UnityEngine.UI.Image imgHeart			= default(UnityEngine.UI.Image);
	[SerializeField] private Text txtHeartTimer						= default(Text);
	[SerializeField] private Text txtOpenDen						= default(Text);

	[SerializeField] GameObject objLock								= default(GameObject);
	[SerializeField] GameObject objHaert								= default(GameObject);


	[SerializeField] DateRoom_UserThume userThume   = default(DateRoom_UserThume);
	[SerializeField] PVPUINetController pvpNet   = default(PVPUINetController);
	[SerializeField] UnityEngine.UI.Image imgTweenBg = default(UnityEngine.UI.Image);

	/// <summary>
	/// Set in OnEnter; somethingUser and every partner lookup assume OnEnter has already run.
	/// </summary>
	private DateRoom room;
	private List<DateRoom_Category> dateCategories;
	/// <summary>
	/// Null outside the OnEnter to OnLeave span; RegistPhoto, RegistReport and ViewPictureData
	/// return early while it is null.
	/// </summary>
	private List<GlobalBoardObj> photoMessageList;
	// 커플방 여부
	private bool isCouple;

	#endregion

	#region OVERRIDE
	private User somethingUser {
		get { return room.SomethingUserinfo; }
	}
	/// <summary>
	/// Listeners are added here once, so repeated OnEnter calls do not stack handlers. The gift
	/// button is hidden when the iOS option is on.
	/// </summary>
	protected override void Awake() {
		btnEmoticon.onClick.AddListener(()=> {
			UISceneController.Instance.chatRefer.OpenChatPopup<ChatEmoticon>(ChatPopBase.PopAlign.Center);
		});
		btnMacro.onClick.AddListener(()=>{
			UISceneController.Instance.chatRefer.OpenChatPopup<ChatMacro>(ChatPopBase.PopAlign.Center);
		});
		btnHotChat.onClick.AddListener(UISceneController.Instance.chatRefer.OpenHotChat);
		btnInfo.onClick.AddListener(ViewSomehingUserinfo);
		btnPicture.onClick.AddListener(ViewPictureData);
		btnGift.onClick.AddListener(ViewGift);
		btnHeart.onClick.AddListener(SendHeart);
		btnOpen.onClick.AddListener(OpenSomethingUserData);

        rectInfoBox.anchoredPosition = TEAM_POS_ORG;
		LeanTween.move(rectInfoBox, (Vector3)TEAM_POS_MOVE, TEAM_MOVE_TIME).setEase (LeanTweenType.easeSpring);

        btnGift.gameObject.SetActive(!NetManager.EnableIOSOption);
	}

	/// <summary>
	/// Runs only once because of the null guard, so re-entering the room reuses the same panels.
	/// The first entry reuses the serialized template and the rest are cloned under
	/// rectCategoryParent; four enum values give the template plus three clones.
	/// </summary>
	private void CreateCategories() {
		if (dateCategories != null) {
			return ;
		}
		dateCategories = new List<DateRoom_Category>();
		DateHelper.DateRoomCategory[] datas = ((DateHelper.DateRoomCategory[])System.Enum.GetValues(typeof(DateHelper.DateRoomCategory)));

		for(int i = 0; i < datas.Length; i++) {
			var item = i == 0 ? dateRoom_Category : ResourceManager.Instantiate<DateRoom_Category>(dateRoom_Category.gameObject, rectCategoryParent);
			dateCategories.Add(item);
		}
		// The 100 shown here matches the amount checked in OpenSomethingUserData.
		txtOpenDen.text = NetTable.GetUIFormat("common_number3", 100);
	}
	#endregion

	#region EVENT Exciter
	public void OnEnter(DateRoom pRoom) {
		gameObject.SetActive(true);
		// Clears any leftover photo flash before the room is filled again.
		this.UpdateStatus(false);

		room = pRoom;

		isCouple = false;

		int idx = 0;
		SetTween(rectHot, idx++);
		SetTween(rectMacro, idx++);
		SetTween(rectEmoticon, idx++);
		SetTween(rectBottm, idx++);

		CreateCategories();
		// The list index is cast to the category, so panel i shows the category whose value is i.
		// This call passes no data, which leaves the panels locked.
		dateCategories.ListEvent((pidx, item)=> {
			item.initDateCateogry((DateHelper.DateRoomCategory)pidx);
		});

		// 사진 읽어둠
		objLock.SetActive(true);
		userThume.HideUserInfo();
		pvpNet.SetTransition = PVPUINetController.PVPUIState.Date;
		photoMessageList = new List<GlobalBoardObj>();
		StartCoroutine(HeartTimer());
	}

	private void SetTween(RectTransform pRect, int pIdx) {
		pRect.anchoredPosition = POS_HIDE[pIdx];
		LeanTween.move(pRect, POS_SHOW[pIdx], MOVE_TIME[pIdx]).setDelay(MOVE_DELAY[pIdx]).setEase (LeanTweenType.easeSpring);
	}

	/// <summary>
	/// StopAllCoroutines also ends HeartTimer. OnEnter must have run first, since photoMessageList
	/// is cleared without a null check.
	/// </summary>
	public void OnLeave() {
		StopAllCoroutines();
		gameObject.SetActive(false);
		photoMessageList.Clear();
		photoMessageList = null;
		this.UpdateStatus(false);
	}
	#endregion

	#region BUTTON EVENT
	/// <summary>
	/// Order is confirm dialog, then currency check, then server fetch. The success path passes an
	/// empty message, so ShowAlert shows nothing.
	/// </summary>
	private void OpenSomethingUserData() {
		ShowAlertSelect("dancinghall_gameroom_date_05_01", ()=> {
			if(NetManager.monetary.CheckMonetary(UIHelper.Money.rb, 100)) {
				NetManager.GetDateUserInfo(somethingUser.user_seq, (pInfo)=> {
					SuccessOpenUserData(pInfo, string.Empty);
				});
			}
		});
	}

	/// <summary>
	/// Public so a caller can pass its own message; ShowAlert is called with isTable false and
	/// skips an empty string. It sets the shared DateHelper flag, which unlocks the info, picture
	/// and gift buttons.
	/// </summary>
	public void SuccessOpenUserData(DateUserInfo pInfo, string pAlertMessage) {
		ShowAlert(pAlertMessage, null, false);

		DateHelper.isOpenUserData = true;
		objLock.SetActive(false);
		userThume.SetInfo(somethingUser);
		dateCategories.ListEvent((pidx, item)=> {
			item.initDateCateogry((DateHelper.DateRoomCategory)pidx, pInfo.GetInfo((DateHelper.DateRoomCategory)pidx));
		});
		room.UpdateSomethingAvatar();
	}

	/// <summary>
	/// Shows the locked alert and returns false until user data has been opened.
	/// </summary>
	private bool CheckUserData() {
		if(!DateHelper.isOpenUserData) {
			ShowAlert("dancinghall_gameroom_date_05_00");
		}
		return DateHelper.isOpenUserData;
	}

	private void ViewSomehingUserinfo() {
		if(!CheckUserData()) {
			return ;
		}
        PopPeerDetail popUp = PopupManager.Instance.OpenPopup<PopPeerDetail>();
        if (popUp == null) { return; }
        popUp.Ready(somethingUser, PopPeerDetail.From.NORMAL_PAGE);
    }

	// 사진보기
	private void ViewPictureData() {
		if(!CheckUserData()) {
			return ;
		}
		if(photoMessageList == null ) {
			return ;
		}

		// The flash is cleared because opening the viewer counts as seeing the new photos.
		UpdateStatus(false);
		ChatViewDatePicture picture =
			UISceneController.Instance.chatRefer.OpenChatPopup<ChatViewDatePicture>(ChatPopBase.PopAlign.Center);
		if(picture != null) {
			// 연 시점에 확인
			picture.OnInitNotCheck(photoMessageList, 0);
		}
	}

	// 선물하기
	private void ViewGift() {
		if(!CheckUserData()) {
			return ;
		}
		PopDateGiftStore.OpenPopup();
	}

	/// <summary>
	/// Uses real time, so the time scale has no effect. Example: after 90 s the fill is 0.3 and the
	/// remaining 210 s shows as 03:30. The loop ends at 300 s when the fill reaches 1 and the heart
	/// can be sent.
	/// </summary>
	IEnumerator HeartTimer() {
		float time_1, time_2;
		time_1 = Time.realtimeSinceStartup;
		objHaert.SetActive(false);
		imgHeart.fillAmount = 0;

		while(imgHeart.fillAmount < 1) {
			yield return null;

			time_2 = Time.realtimeSinceStartup - time_1;	// 경과한 시간
			imgHeart.fillAmount = time_2 / 300f;	// 하트 표시양
			time_2 = 300 - time_2;						// 표시해줄 시간
			txtHeartTimer.text = string.Format("{0:00}:{1:00}", 	// 표시해줄 시간
					Mathf.FloorToInt(time_2 / 60), Mathf.FloorToInt(time_2 % 60));
		}

		txtHeartTimer.text = NetTable.GetUITxt("dancinghall_gameroom_date_02");
		imgHeart.fillAmount = 1;
		objHaert.SetActive(true);
	}

	/// <summary>
	/// While the timer is running, this only warns. After it finishes, it offers a couple request,
	/// or, once a couple, shows the partner's name instead.
	/// </summary>
	private void SendHeart() {
		if(imgHeart.fillAmount < 1) {
			ShowAlert("dancinghall_gameroom_date_02_01");
			return ;
		}
		if(!isCouple) {
			ShowAlertSelect("dancinghall_gameroom_date_02_02", ()=> {
				pvpNet.RequestDateCouple();
			});
		}
		else {
			ShowAlert(NetTable.GetUIFormat("dancinghall_gameroom_date_02_08", room.somethingUserName), null, false);
		}
	}

	/// <summary>
	/// The stored sender is swapped. With a local seq of 10 and a partner seq of 20, an event
	/// carrying 10 is stored as 20 and flashes if no viewer is open; any other value is stored as
	/// 10.
	/// </summary>
	public void RegistPhoto(long pRevUserSeq, byte pColorIdx, string pMessage, string pUrl) {
		if(photoMessageList == null) {
			return ;
		}
		if(!pRevUserSeq.Equals(NetManager.user.user_seq)) {
			pRevUserSeq = NetManager.user.user_seq;
		}
		else {
			pRevUserSeq = room.somethingUserSeq;
		}

		GlobalBoardObj photoMessage = new GlobalBoardObj();
		photoMessage.sb_seq = 0;
		photoMessage.user_seq = pRevUserSeq;
		photoMessage.color = pColorIdx;
		photoMessage.message = pMessage;
		photoMessage.url = pUrl;
		photoMessage.imgidx = 1;
		photoMessage.rprt = "n";
		photoMessage.send_dt = System.DateTime.Now;

		// Inserted at the front so the viewer, opened at index 0, shows the newest photo first.
		photoMessageList.Insert(0, photoMessage);

		ChatViewDatePicture popup = UISceneController.Instance.chatRefer.GetCurrentPopup<ChatViewDatePicture>();
		if(popup != null) {
			popup.OnUpdate(photoMessageList, true);
		}
		else {
			if(pRevUserSeq.Equals(room.somethingUserSeq)) {
				UpdateStatus(true);
			}
		}
	}

	/// <summary>
	/// Marks only the first photo with a matching url. The open viewer is refreshed even when
	/// nothing matched.
	/// </summary>
	public void RegistReport(string pUrl) {
		int idx = -1;
		if(photoMessageList == null) {
			return ;
		}
		for(int i = 0; i < photoMessageList.Count; i++) {
			if(photoMessageList[i].url.Equals(pUrl)) {
				idx = i;
				break;
			}
		}
		if(idx >= 0) {
			photoMessageList[idx].rprt = "y";
		}
		ChatViewDatePicture popup = UISceneController.Instance.chatRefer.GetCurrentPopup<ChatViewDatePicture>();
		if(popup != null) {
			popup.OnUpdate(photoMessageList, false);
		}
	}

	// 커플 요청 성공
	public void SuccessCouple() {
		isCouple = true;
		StopAllCoroutines();

		imgHeart.fillAmount = 1;
		txtHeartTimer.text = NetTable.GetUITxt("dancinghall_gameroom_date_02_07");
	}
	#endregion

	#region Viewer
	/// <summary>
	/// A null or empty key shows nothing. The default isTable of true treats pKey as a UI text key.
	/// </summary>
	private void ShowAlert(string pKey, System.Action pOkAction = null, bool isTable = true) {
		if(string.IsNullOrEmpty(pKey)) {
			return ;
		}
		UISceneController.Instance.ShowAlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey(pKey, isTable), pOkAction, null);
	}

	private void ShowAlertSelect(string pKey, System.Action pOkAction = null, bool isTable = true) {
		if(string.IsNullOrEmpty(pKey)) {
			return ;
		}
		UISceneController.Instance.ShowAlertBox(AlertBox.AlertParam.alertParam_selectable_700_400.SetContentsByUIKey(pKey, isTable), pOkAction, null);
	}
	#endregion

	#region Tween

	/// <summary>
	/// Ping-pongs the alpha between 1 and 0.2 at 0.35 s per half. Each completion starts the next
	/// tween, so the loop runs until StopAni cancels it.
	/// </summary>
	void AniPlay() {
    LeanTween.color(imgTweenBg.GetComponent<RectTransform>(), new Color(1, 1, 1, 1), 0.35f)
		.setEase(LeanTweenType.linear)
		.setOnComplete(() => {
			LeanTween.color(imgTweenBg.GetComponent<RectTransform>(), new Color(1, 1, 1, 0.2f), 0.35f)
				.setEase(LeanTweenType.linear)
				.setOnComplete(() => {
					AniPlay();
				});
		});
		}

		void StopAni()
		{
				// Cancels the tween and resets the image to white and hidden, but only while a
				// tween is running.
				if(LeanTween.isTweening(imgTweenBg.gameObject)) {
						LeanTween.cancel(imgTweenBg.gameObject);
						imgTweenBg.color = Color.white;
						imgTweenBg.gameObject.SetActive(false);
				}
		}
	
		/// <summary>
		/// Always restarts from a stopped state, so calling it twice with true does not start two
		/// loops.
		/// </summary>
		public void UpdateStatus(bool pBtnAble) {
	    StopAni();
	    imgTweenBg.gameObject.SetActive(pBtnAble);
	    if(pBtnAble) {
	        AniPlay();
	    }
	}

	#endregion
}
