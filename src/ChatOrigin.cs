/*
 * Drives the full-size chat window. It shows tabs for common, whisper, couple and fam chat,
 * filters typed text for banned words and sends it through the chatRefer call for the current tab,
 * and moves the window above the on-screen keyboard. OnEnter reads the view type, caches layout
 * heights once, then calls InitWindow, which wires listeners and forces the current tab, and
 * finally applies the normal or expanded layout. Every tab change goes through OnChangeTab, which
 * checks membership and the world-server flag, swaps tab sprites and refreshes buttons, input
 * sizes and the couple indicator. Keyboard height reports from the input fields start a delayed
 * resize, and hiding the keyboard cancels it and restores the window size.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class ChatOrigin : ChatWindowBase
{
	/// <summary>
	/// Current tab. Tab buttons cast their array index to CHAT_TYPE, so tabBtns and objHighlight
	/// must be ordered to match the enum values.
	/// </summary>
	public ChatRefer.CHAT_TYPE nowChatType;

	public Sprite tabSelectSpr;
	public Sprite tabUnselectSpr;
	/// <summary>
	/// Each of these pairs holds the normal sprite at index 0 and the quiet-mode sprite at index 1,
	/// as UpdateQuietPlayeMode picks them.
	/// </summary>
	public Sprite[] sprEmotAndNot;
	public Sprite[] sprMacroAndNot;
	public Sprite[] sprChatInputAndNot;

	public Button[] tabBtns;

	/// <summary>
	/// Paired by index with txtTargets to list recent whisper partners, so at most
	/// btnTargets.Length entries are shown.
	/// </summary>
	public Button[] btnTargets;
	public GameObject[] objHighlight;

	public GameObject objChannel;

	public GameObject coupleState;
	public GameObject coupleState_On;
	public GameObject coupleState_Off;

	public GameObject objWhisTarget;
	public GridLayoutGroup tabGridGroup;

	public RectTransform inputRect;
	public RectTransform tabRect;

	public Button btnCutoff;
	public Button btnInput;
	public Button btnEmot;
	public Button btnMacro;
	public Button btnBillBoard;
	public Button btnClose;
	public Button btnRetry;
	public Button btnWhisLog;
	public Image imgBg;
	public Image imgArrow;

	public Text txtChannel;
	public Text[] txtTargets;

	public NInputFieldCtrl chatInput;
	public NInputFieldCtrl targetInput;
	public NInputFieldCtrl channelInput;

	/// <summary>
	/// Re-read from chatRefer on every OnEnter. It chooses the channel label text and whether the
	/// channel controls appear.
	/// </summary>
	ChatRefer.ChatViewType viewType;

	/// <summary>
	/// True while the whisper-partner list is expanded. ResetShorcut sets it back to false.
	/// </summary>
	private bool bTargetShow = false;
	/// <summary>
	/// -1 means not measured yet. UpdateHeightData fills each of these once, so later changes to
	/// the canvas or screen size are not picked up.
	/// </summary>
	private float fCanvasHeight = -1;
	private float fInputAreaHeight = -1;
	private float fScreenHeight = -1;
	/// <summary>
	/// Last keyboard height reported by an input field, with 0 meaning hidden. It lets repeated
	/// reports of the same height be ignored.
	/// </summary>
	private int keyboardHeight = 0;

	/// <summary>
	/// Stops the keyboard coroutine, which is started by name, so a delayed resize cannot run on a
	/// disabled window.
	/// </summary>
	protected override void OnDisable()
	{
		StopCoroutine("RequestCoupleState");
		StopCoroutine("OpenKeyBoard");
	}

	/// <summary>
	/// viewType must be read before InitWindow, because the channel label and button visibility set
	/// there depend on it. Heights are measured before any keyboard resize has moved inputRect.
	/// </summary>
	public override void OnEnter(ChatWindowBase.AnchorAndPivot anchorpivot, Vector2 anchoredPosition, Vector2 sizeDelta)
	{
		this.gameObject.SetActive(true);

		viewType = chatRefer.GetChatViewType();

		UpdateHeightData();

		InitWindow(anchorpivot, anchoredPosition, sizeDelta);

		coupleState.SetActive(false);

		UpdateUI();

		ActivateBtns();
	}

	/// <summary>
	/// Canvas height comes from the grandparent RectTransform. The input area's top edge is its
	/// anchored y plus its height, and the screen height is in pixels. OpenKeyBoard uses all three
	/// to turn a pixel keyboard height into canvas units.
	/// </summary>
	private void UpdateHeightData()
	{
		if (fCanvasHeight == -1)
			fCanvasHeight = base.transform.parent.parent.GetComponent<RectTransform>().sizeDelta.y;

		if (fInputAreaHeight == -1)
			fInputAreaHeight = inputRect.anchoredPosition.y + inputRect.sizeDelta.y;

		if (fScreenHeight == -1)
			fScreenHeight = Screen.height;
	}

	public override void OnLeave()
	{
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// SetBtns runs before the forced tab change so the listeners exist first. Forcing the tab
	/// applies sprites and input sizes even when nowChatType is unchanged.
	/// </summary>
	protected override void InitWindow(ChatWindowBase.AnchorAndPivot anchorpivot, Vector2 anchoredPosition, Vector2 sizeDelta)
	{
		base.InitWindow(anchorpivot, anchoredPosition, sizeDelta);
		SetBtns();
		UpdateChanelText();

		OnChangeTabEnforce(this.nowChatType);
	}

	/// <summary>
	/// Any result other than CLEAR blanks the channel label. Button visibility is refreshed for
	/// every result.
	/// </summary>
	public void UpdateChannelState(ChatNetHandler.EnterResult state)
	{
		ActivateBtns();

		switch (state)
		{
		case ChatNetHandler.EnterResult.CLEAR:
			UpdateChanelText();
			break;
		default:
			txtChannel.text = string.Empty;
			break;
		}
	}

	/// <summary>
	/// Whisper tools show only on WHISPER. The channel input and label need COMMON, Basic view and
	/// a CLEAR enter state. Retry shows on COMMON whenever the state is not CLEAR. Example: COMMON
	/// in DateRoom with CLEAR shows neither the channel input nor retry.
	/// </summary>
	private void ActivateBtns()
	{
		ChatNetHandler.EnterResult state = chatRefer.GetChannelEnterState();

		btnWhisLog.gameObject.SetActive(nowChatType == ChatRefer.CHAT_TYPE.WHISPER);
		targetInput.gameObject.SetActive(nowChatType == ChatRefer.CHAT_TYPE.WHISPER);
		channelInput.gameObject.SetActive(nowChatType == ChatRefer.CHAT_TYPE.COMMON && viewType == ChatRefer.ChatViewType.Basic && state == ChatNetHandler.EnterResult.CLEAR);
		btnRetry.gameObject.SetActive(nowChatType == ChatRefer.CHAT_TYPE.COMMON && state != ChatNetHandler.EnterResult.CLEAR);
        objChannel.gameObject.SetActive(nowChatType == ChatRefer.CHAT_TYPE.COMMON && viewType == ChatRefer.ChatViewType.Basic && state == ChatNetHandler.EnterResult.CLEAR);
    }

	/// <summary>
	/// View types not listed here leave the label text as it was.
	/// </summary>
	public void UpdateChanelText()
	{
		switch (viewType)
		{
		case ChatRefer.ChatViewType.Basic:
			txtChannel.text = NetTable.GetUIFormat("chatting_tap_channel", chatRefer.GetNowPublicChannel());
			break;
		case ChatRefer.ChatViewType.DateRoom:
			txtChannel.text = NetTable.GetUITxt("MAIN_PAGE_DATE");
			break;
		case ChatRefer.ChatViewType.GameRoom:
			if (DynamicEnvironment.IsWorldServer == true)
				txtChannel.text = NetTable.GetUITxt("world_tournament_03");
			else
				txtChannel.text = NetTable.GetUITxt("chatting_tap_gameroom");
			break;
		}
	}

	/// <summary>
	/// Places the window one window-width to the left, then tweens it to the origin over 0.3
	/// seconds.
	/// </summary>
	private void SetAnimation(Vector2 windowSize)
	{
		RectTransform rt = base.GetComponent<RectTransform>();
		rt.anchoredPosition = new Vector2(-windowSize.x, 0.0f);

		LeanTween.move(rt, Vector2.zero, 0.3f);
	}

	/// <summary>
	/// Each button listener is removed before it is added again, so calling InitWindow on every
	/// OnEnter does not stack duplicate handlers.
	/// </summary>
	private void SetBtns()
	{
		btnCutoff.onClick.RemoveAllListeners();
		btnCutoff.onClick.AddListener(delegate ()
		{
			chatRefer.OpenChatPopup<ChatCutoff>(ChatPopBase.PopAlign.Center);
		});

		btnEmot.onClick.RemoveAllListeners();
		btnEmot.onClick.AddListener(delegate ()
		{
			OnEmoticon();
		});

		btnMacro.onClick.RemoveAllListeners();
		btnMacro.onClick.AddListener(delegate ()
		{
			OnMacro();
		});

		btnClose.gameObject.SetActive(true);
		btnClose.onClick.RemoveAllListeners();
		btnClose.onClick.AddListener(delegate ()
		{
			OnClose();
		});

		btnRetry.onClick.RemoveAllListeners();
		btnRetry.onClick.AddListener(delegate ()
		{
			chatRefer.RequestChangeChannel("-99");
		});

		btnBillBoard.onClick.RemoveAllListeners();
        btnBillBoard.onClick.AddListener(delegate ()
        {
            OnBillBoard();
        });

        btnWhisLog.onClick.RemoveAllListeners();
		btnWhisLog.onClick.AddListener(delegate ()
		{
			OnWhisperShortcut();
		});

		btnInput.gameObject.SetActive(true);

		objChannel.SetActive(true);

		chatInput.SetChangedLayerHeight(OnOpenKeyboard);
		targetInput.SetChangedLayerHeight(OnOpenKeyboard);
		channelInput.SetChangedLayerHeight(OnOpenKeyboard);

		targetInput.SetHideListenner(OnHideKeyboard);
		channelInput.SetHideListenner(OnHideKeyboard);
		chatInput.SetHideListenner(OnHideKeyboard);

		chatInput.SetCompleteTextListenner(delegate (string msg)
		{
			SendInputMessage();
		});

		targetInput.SetCompleteTextListenner(delegate (string pMsg)
		{
			targetInput.text = pMsg;
			OnHideKeyboard();
		});

		// Empty text only closes the keyboard. Otherwise the channel change is requested and the
		// field is cleared before the keyboard closes.
		channelInput.SetCompleteTextListenner(delegate (string msg)
		{
			if (string.IsNullOrEmpty(msg))
			{
				OnHideKeyboard();
				return;
			}

			chatRefer.RequestChangeChannel(msg);
			channelInput.text = string.Empty;
			OnHideKeyboard();
		});

		for (int i = 0; i < tabBtns.Length; i++)
		{
			// Copies the index for the closure. The for-loop variable is shared, so without this
			// copy every button would use tabBtns.Length.
			int idx = i;
			tabBtns[idx].onClick.RemoveAllListeners();
			tabBtns[idx].onClick.AddListener(delegate () { OnChangeTab((ChatRefer.CHAT_TYPE)idx); });
		}
	}

	/// <summary>
	/// A repeated height is ignored. A height of 0 is recorded but starts no resize, because
	/// OnHideKeyboard restores the size. Example: reports of 600 and then 600 start only one
	/// coroutine.
	/// </summary>
	private void OnOpenKeyboard(int pHeight)
	{
		if (keyboardHeight == pHeight)
			return;

		keyboardHeight = pHeight;

		if (pHeight == 0)
			return;

		StartCoroutine("OpenKeyBoard", pHeight);
	}

	public void ClearWhisperTarget()
	{
		this.targetInput.text = string.Empty;
		this.targetInput.inputText.text = string.Empty;
	}

	/// <summary>
	/// Waits 0.3 seconds, then scales the pixel height into canvas units. Example: canvas 1280,
	/// screen 2560 and pHeight 800 give 400. With an input top of 100, the window's y becomes 1280
	/// - 400 - 100 = 780, using a fixed 771x720 size anchored at the bottom left.
	/// </summary>
	private IEnumerator OpenKeyBoard(int pHeight)
	{
		yield return WaitSecond.Get(0.3f);

		float fKeyboardHeight = fCanvasHeight * pHeight / fScreenHeight;
		float fKeyboardY = fCanvasHeight - fKeyboardHeight - fInputAreaHeight;

		ResizeWindow(AnchorAndPivot.LeftBottom, new Vector2(0f, fKeyboardY), new Vector2(771f, 720f));

		ResetShorcut();
	}

	/// <summary>
	/// Resetting keyboardHeight to 0 lets the next report of the same height trigger a resize
	/// again, and any pending delayed resize is cancelled.
	/// </summary>
	private void OnHideKeyboard()
	{
		keyboardHeight = 0;

		StopCoroutine("OpenKeyBoard");

		ReturnToOriginSize();
	}


	/// <summary>
	/// Empty input sends nothing. Text is filtered for banned words before sending, and the field
	/// is cleared only after a send on one of the four handled tab types.
	/// </summary>
	private void SendInputMessage()
	{
		if (string.IsNullOrEmpty(chatInput.text) == false)
		{
			if (this.nowChatType == ChatRefer.CHAT_TYPE.COMMON)
			{
				chatRefer.SendChatToServer(true, FilterHelper.ReplaceBanword(this.chatInput.text, FilterHelper.FilterType.CHAT));
				chatInput.text = string.Empty;
			}
			else if (this.nowChatType == ChatRefer.CHAT_TYPE.WHISPER)
			{
				// The whisper target is taken from targetInput exactly as typed.
				chatRefer.SendWhisperToServer(true, this.targetInput.text, FilterHelper.ReplaceBanword(this.chatInput.text, FilterHelper.FilterType.CHAT));
				chatInput.text = string.Empty;
			}
			else if (this.nowChatType == ChatRefer.CHAT_TYPE.COUPLE)
			{
				chatRefer.SendCoupleChatToServer(true, FilterHelper.ReplaceBanword(this.chatInput.text, FilterHelper.FilterType.CHAT));
				chatInput.text = string.Empty;
			}
			else if (this.nowChatType == ChatRefer.CHAT_TYPE.FAM)
			{
				chatRefer.SendFamChatToServer(true, FilterHelper.ReplaceBanword(this.chatInput.text, FilterHelper.FilterType.CHAT));
				chatInput.text = string.Empty;
			}
		}
	}

	/// <summary>
	/// A nickname is applied only for WHISPER and only when it is non-empty. COUPLE or FAM falls
	/// back to COMMON when the user's matching seq is below 1. The switch is always forced.
	/// </summary>
	public void OnChangeTabEnforce(ChatRefer.CHAT_TYPE pType, string pTargetNick = "")
	{

		if (pType == ChatRefer.CHAT_TYPE.WHISPER)
		{

			if (string.IsNullOrEmpty(pTargetNick) == false)
				this.targetInput.text = pTargetNick;
		}
		else if (pType == ChatRefer.CHAT_TYPE.COUPLE)
		{
			// A COUPLE request that passes here must still pass the coupleUser.user_seq check in
			// OnChangeTab.
			if (NetManager.user.couple_seq < 1)
				pType = ChatRefer.CHAT_TYPE.COMMON;
		}
		else if (pType == ChatRefer.CHAT_TYPE.FAM)
		{
			if (NetManager.user.fam_seq < 1)
				pType = ChatRefer.CHAT_TYPE.COMMON;
		}

		OnChangeTab(pType, true);
	}

	/// <summary>
	/// Shows the solo-couple alert. Only when pIsMainChat is true does confirming force the COMMON
	/// tab.
	/// </summary>
	public void NotCoupleMessage(bool pIsMainChat)
	{
		UISceneController.Instance.ShowAlertBox(AlertBox.AlertParam.alertParam_confirm_600_300.SetContentsByUIKey("couple_chat_solo"), delegate ()
		{
			if (!pIsMainChat) return;

			OnChangeTab(ChatRefer.CHAT_TYPE.COMMON, true);
		}, null);
	}

	/// <summary>
	/// Quiet mode is refreshed first for the current tab, so clicking the already-selected tab
	/// still updates it. Failed membership or world-server checks return before anything changes.
	/// After that the old tab is deselected, the new one is stored and pushed to chatRefer, and the
	/// dependent UI is refreshed.
	/// </summary>
	private void OnChangeTab(ChatRefer.CHAT_TYPE idx, bool bForce = false)
	{
		UpdateQuietPlayeMode(chatRefer.IsQuiet && nowChatType == ChatRefer.CHAT_TYPE.COMMON);

		if (nowChatType == idx && bForce == false)
			return;

		switch (idx)
		{
		case ChatRefer.CHAT_TYPE.WHISPER:
			if (DynamicEnvironment.IsWorldServer == true)
			{
				UISceneController.Instance.ShowAlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("world_tournament_04"));
				return;
			}
			break;
		case ChatRefer.CHAT_TYPE.COUPLE:

			if (NetManager.coupleUser.user_seq < 1)
			{
				NotCoupleMessage(false);

				return;
			}
			break;
		case ChatRefer.CHAT_TYPE.FAM:
			if (NetManager.user.fam_seq < 1)
			{
				UISceneController.Instance.AlertBox(
					new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(600, 300),
					NetTable.GetUITxt("fam_chat_solo"), 32, "message_btn_confirm", "message_btn_cancel", "", ""), null);
				return;
			}
			break;
		}

		UpdateTabSprite((int)nowChatType, false);

		nowChatType = idx;

		UpdateQuietPlayeMode(chatRefer.IsQuiet && nowChatType == ChatRefer.CHAT_TYPE.COMMON);

		chatRefer.SetChatType(this.nowChatType);
		if(this.nowChatType == ChatRefer.CHAT_TYPE.COUPLE)
		{
			// Entering the couple tab starts polling for the couple's online state.
			StartCoroutine(RequestCoupleState());
		}

		ActivateBtns();
		ResetShorcut();

		UpdateCoupleState();

		UpdateInputSize();

		UpdateTabSprite((int)nowChatType, true);
	}

	/// <summary>
	/// Waits until UISceneController reports the network complete, then polls every frame until the
	/// chat handler's state, cast to int, reaches 5. It then shows the off indicator when the user
	/// has no couple_seq, and otherwise requests the couple-on state.
	/// </summary>
	private IEnumerator RequestCoupleState()
	{
		while (UISceneController.Instance.IsCompleteNet == false)
			yield return null;

		int nState = -1;
		while (nState < 5)
		{
			nState = (int)NetUDPController.Instance.chatHandler.chat.currentState;
			yield return null;
		}

		if (NetManager.user.couple_seq < 1)
		{
			coupleState_Off.SetActive(true);
			coupleState_On.SetActive(false);
		}
		else
		{
			NetUDPController.Instance.chatHandler.chat.RequestCoupleOn(true);
		}
	}

	/// <summary>
	/// The indicator shows only on the COUPLE tab. If chatRefer reports a state that is neither ON
	/// nor OFF, both children are hidden.
	/// </summary>
	public void UpdateCoupleState()
	{
		this.coupleState.SetActive(this.nowChatType == ChatRefer.CHAT_TYPE.COUPLE);

		ChatNetHandler.CoupleOnState state = chatRefer.GetCoupleOnState();
		this.coupleState_On.SetActive(state == ChatNetHandler.CoupleOnState.ON);
		this.coupleState_Off.SetActive(state == ChatNetHandler.CoupleOnState.OFF);
	}

	/// <summary>
	/// Two layouts are chosen by whether the window type is OBSERVER_EXPAND. The expanded one uses
	/// a darker background, a taller log, tabs anchored bottom-right with narrower cells and no tab
	/// background, and hides the cutoff button.
	/// </summary>
	private void UpdateUI()
	{
		bool bExpand = chatRefer.GetWindowType() == ChatRefer.WINDOW_TYPE.OBSERVER_EXPAND;

		imgBg.color = !bExpand ? new Color(0f, 0f, 0f, 0.3f) : new Color(0f, 0f, 0f, 0.5f);

		logRect.offsetMax = !bExpand ? new Vector2(-28.1f, -162f) : new Vector2(-28.1f, -80f);

		// The chained assignment gives the pivot and both anchors the same point.
		this.tabRect.pivot = tabRect.anchorMin = tabRect.anchorMax = !bExpand ? new Vector2(0.0f, 1f) : new Vector2(1f, 0.0f);
		this.tabRect.anchoredPosition = !bExpand ? new Vector2(-20f, -81.8f) : new Vector2(-14f, 26f);
		this.tabRect.sizeDelta = !bExpand ? new Vector2(780f, 76f) : new Vector2(530f, 76f);

		this.tabGridGroup.childAlignment = !bExpand ? TextAnchor.MiddleLeft : TextAnchor.MiddleRight;
		this.tabGridGroup.cellSize = !bExpand ? new Vector2(162f, 59f) : new Vector2(120f, 59f);

		this.tabRect.GetComponent<Image>().enabled = !bExpand;

		this.btnEmot.GetComponent<RectTransform>().anchoredPosition = !bExpand ? new Vector2(629f, 5f) : new Vector2(421.5f, 5f);
		this.btnMacro.GetComponent<RectTransform>().anchoredPosition = !bExpand ? new Vector2(705f, 5f) : new Vector2(494.5f, 5f);

		this.btnCutoff.gameObject.SetActive(!bExpand);

		UpdateInputSize();

		UISceneController.Instance.chatRefer.ActivateChatLog(logRect);
	}

	private void UpdateInputSize()
	{
		// The observer layout applies only when the window is OBSERVER_EXPAND inside a GameRoom
		// view.
		bool bObserverInGameRoom = chatRefer.GetWindowType() == ChatRefer.WINDOW_TYPE.OBSERVER_EXPAND && viewType == ChatRefer.ChatViewType.GameRoom;
		if (bObserverInGameRoom)
			UpdateObserverInputSize();
		else
			UpdateNormalInputSize();
	}

	/// <summary>
	/// COMMON outside Basic view and FAM get the widest field, COUPLE and WHISPER get narrower
	/// ones, and COMMON in Basic view falls to the last branch.
	/// </summary>
	private void UpdateNormalInputSize()
	{
		bool bInBasicView = (viewType == ChatRefer.ChatViewType.Basic);

		if ((nowChatType == ChatRefer.CHAT_TYPE.COMMON && bInBasicView == false) || nowChatType == ChatRefer.CHAT_TYPE.FAM)
		{
			this.chatInput.GetComponent<RectTransform>().anchoredPosition = new Vector2(-360, 9);
			this.chatInput.GetComponent<RectTransform>().sizeDelta = new Vector2(590, 63.85f);

			this.btnInput.GetComponent<RectTransform>().anchoredPosition = new Vector2(-367, 0);
			this.btnInput.GetComponent<RectTransform>().sizeDelta = new Vector2(604, 72);
		}
		else if (nowChatType == ChatRefer.CHAT_TYPE.COUPLE)
		{
			this.chatInput.GetComponent<RectTransform>().anchoredPosition = new Vector2(-142, 9);
			this.chatInput.GetComponent<RectTransform>().sizeDelta = new Vector2(370f, 63.85f);

			this.btnInput.GetComponent<RectTransform>().anchoredPosition = new Vector2(-146, 0);
			this.btnInput.GetComponent<RectTransform>().sizeDelta = new Vector2(380, 72);
		}
		else if (nowChatType == ChatRefer.CHAT_TYPE.WHISPER)
		{
			this.chatInput.GetComponent<RectTransform>().anchoredPosition = new Vector2(-101f, 9);
			this.chatInput.GetComponent<RectTransform>().sizeDelta = new Vector2(330f, 63.85f);

			this.btnInput.GetComponent<RectTransform>().anchoredPosition = new Vector2(-105, 6);
			this.btnInput.GetComponent<RectTransform>().sizeDelta = new Vector2(340, 69);
		}
		else
		{
			this.chatInput.GetComponent<RectTransform>().anchoredPosition = new Vector2(-168, 9);
			this.chatInput.GetComponent<RectTransform>().sizeDelta = new Vector2(400f, 63.85f);

			this.btnInput.GetComponent<RectTransform>().anchoredPosition = new Vector2(-174, 6);
			this.btnInput.GetComponent<RectTransform>().sizeDelta = new Vector2(414, 69);
		}
	}

	/// <summary>
	/// COMMON and FAM share one size, WHISPER is the narrowest, and any other type keeps whatever
	/// size it had before.
	/// </summary>
	private void UpdateObserverInputSize()
	{
		if (nowChatType == ChatRefer.CHAT_TYPE.COMMON || nowChatType == ChatRefer.CHAT_TYPE.FAM)
		{
			this.chatInput.GetComponent<RectTransform>().anchoredPosition = new Vector2(-525, 9);
			this.chatInput.GetComponent<RectTransform>().sizeDelta = new Vector2(385f, 63.85f);

			this.btnInput.GetComponent<RectTransform>().anchoredPosition = new Vector2(-528, 6);
			this.btnInput.GetComponent<RectTransform>().sizeDelta = new Vector2(390, 69);
		}
		else
		{
			if (nowChatType == ChatRefer.CHAT_TYPE.WHISPER)
			{
				this.chatInput.GetComponent<RectTransform>().anchoredPosition = new Vector2(-265, 9);
				this.chatInput.GetComponent<RectTransform>().sizeDelta = new Vector2(123f, 63.85f);

				this.btnInput.GetComponent<RectTransform>().anchoredPosition = new Vector2(-267, 6);
				this.btnInput.GetComponent<RectTransform>().sizeDelta = new Vector2(128, 69);
			}
			else if (nowChatType == ChatRefer.CHAT_TYPE.COUPLE)
			{
				this.chatInput.GetComponent<RectTransform>().anchoredPosition = new Vector2(-311, 9);
				this.chatInput.GetComponent<RectTransform>().sizeDelta = new Vector2(175f, 63.85f);

				this.btnInput.GetComponent<RectTransform>().anchoredPosition = new Vector2(-314, 6);
				this.btnInput.GetComponent<RectTransform>().sizeDelta = new Vector2(180, 69);
			}
		}
	}

	/// <summary>
	/// idx must be a valid index into both tabBtns and objHighlight.
	/// </summary>
	private void UpdateTabSprite(int idx, bool bSelect)
	{
		this.tabBtns[idx].GetComponent<Image>().sprite = !bSelect ? this.tabUnselectSpr : this.tabSelectSpr;
		this.objHighlight[idx].SetActive(bSelect);
	}

	/// <summary>
	/// Applies only while the COMMON tab is selected, because quiet mode affects only common chat.
	/// </summary>
	public void UpdateQuietPlayeModeBeforeCheck(bool bQuietPlayerTab)
	{
		if (nowChatType != ChatRefer.CHAT_TYPE.COMMON)
			return;

		UpdateQuietPlayeMode(bQuietPlayerTab);
	}

	/// <summary>
	/// Quiet mode swaps in the index-1 sprites and disables the emoticon and macro buttons and the
	/// chat input.
	/// </summary>
	private void UpdateQuietPlayeMode(bool bQuietPlayerTab)
	{
		btnEmot.image.sprite = sprEmotAndNot[!bQuietPlayerTab ? 0 : 1];
		btnEmot.enabled = !bQuietPlayerTab;

		btnMacro.image.sprite = sprMacroAndNot[!bQuietPlayerTab ? 0 : 1];
		btnMacro.enabled = !bQuietPlayerTab;

		btnInput.image.sprite = sprChatInputAndNot[!bQuietPlayerTab ? 0 : 1];
		chatInput.interactable = !bQuietPlayerTab;
		chatInput.inputText.interactable = !bQuietPlayerTab;

	}

	/// <summary>
	/// The popup is configured only when the returned object is a ChatEmoticon. On the whisper tab
	/// it is given the current target nickname.
	/// </summary>
	private void OnEmoticon()
	{
		if (chatRefer.OpenChatPopup<ChatEmoticon>(ChatPopBase.PopAlign.Center) is ChatEmoticon chatEmot)
		{
			chatEmot.SetTargetNickName(nowChatType == ChatRefer.CHAT_TYPE.WHISPER ? targetInput.text : string.Empty);
			ResetShorcut();
		}
	}

	private void OnMacro()
	{
		if (chatRefer.OpenChatPopup<ChatMacro>(ChatPopBase.PopAlign.Center) is ChatMacro chatMacro)
		{
			chatMacro.SetTargetNickName(nowChatType == ChatRefer.CHAT_TYPE.WHISPER ? targetInput.text : string.Empty);
			ResetShorcut();
		}
	}

	/// <summary>
	/// On the world server the sign board is blocked with the same alert used for whispers.
	/// </summary>
	private void OnBillBoard()
	{
		if (DynamicEnvironment.IsWorldServer == true)
		{
			UISceneController.Instance.ShowAlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("world_tournament_04"));
			return;
		}

		chatRefer.OpenChatPopup<ChatSignBoard>(ChatPopBase.PopAlign.Left);
		ResetShorcut();
	}

	/// <summary>
	/// Collapses the whisper-partner list. The arrow's -1 y scale flips it to the collapsed look.
	/// </summary>
	private void ResetShorcut()
	{
		bTargetShow = false;
		imgArrow.transform.localScale = new Vector3(1f, -1f, 1f);
		objWhisTarget.SetActive(false);
	}

	/// <summary>
	/// Toggles the list and the arrow. A null or empty whisper log hides the list again while
	/// bTargetShow stays true, so the next click flips it back to false.
	/// </summary>
	private void OnWhisperShortcut()
	{
		bTargetShow = !bTargetShow;

		objWhisTarget.SetActive(bTargetShow);

		imgArrow.transform.localScale = !bTargetShow ? new Vector3(1f, -1f, 1f) : new Vector3(1f, 1f, 1f);

		if (!bTargetShow) return;

		List<string> targets = chatRefer.WhisperLog;
		targets = (targets != null) ? targets : new List<string>();

		int targetCnt = targets.Count;
		if (targetCnt == 0)
		{
			objWhisTarget.SetActive(false);
			return;
		}

		for (int i = 0; i < btnTargets.Length; i++)
		{
			int idx = i;
			bool bExist = idx < targets.Count;

			btnTargets[idx].gameObject.SetActive(bExist);

			if (bExist == false) continue;

			txtTargets[idx].text = targets[idx];
			btnTargets[idx].onClick.RemoveAllListeners();
			// Each closure captures its own idx and the targets list read during this call.
			btnTargets[idx].onClick.AddListener(delegate () { OnWhisper(targets[idx]); });
		}
	}

	/// <summary>
	/// Clicking a partner does nothing outside the whisper tab. Otherwise it fills the target field
	/// and collapses the list.
	/// </summary>
	private void OnWhisper(string pTargetNick)
	{
		if (nowChatType != ChatRefer.CHAT_TYPE.WHISPER)
			return;

		targetInput.text = pTargetNick;

		ResetShorcut();
	}

	/// <summary>
	/// Hides the close button and returns to the previous window, passing MAIN_SMALL.
	/// </summary>
	private void OnClose()
	{
		this.btnClose.gameObject.SetActive(false);
		chatRefer.ShowPreviousWindow(ChatRefer.WINDOW_TYPE.MAIN_SMALL);
	}
}
