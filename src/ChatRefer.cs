/*
 * Routes chat between the network controller and the chat UI. Outgoing whisper, couple, family,
 * public, motion-macro and signboard messages are checked against a send ban, stripped of
 * rich-text tags and passed to netController or NetManager. Server results and incoming messages
 * become LogComponent entries in one shared chatLogList, which each tab reads through filters; a
 * new entry reaches baseLog only when the visible tab would show it. It also tracks the current
 * chat window, one popup plus one child popup, and a click-blocking overlay that follows them.
 * Page changes set the window layout, and a '║' suffix on text carries a motion ID.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using GameLib;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;
using UnityEngine.UI;

public partial class ChatRefer : UIBehaviour {
    /// <summary>
    /// Indexed by the nick colour number the server sends with a message; LogComponent falls back
    /// to index 0 for any number past the end.
    /// </summary>
    public static readonly string[] NICK_COLOR_TAG = new string[] { "#FFFFFF", "#47C83E", "#003399", "#8041D9", "#FF5E00", "#FFD700", "#FF0000", "#8DFEC6", "#FF84FF" };
    /// <summary>
    /// Two entries only: LogComponent picks index 0 for a male sender and 1 for a female sender of
    /// a couple line.
    /// </summary>
    public static readonly string[] COUPLE_COLOR_TAG = new string[] { "#5C92FF", "#FF58E5" };
    public static readonly string FAM_COLOR_TAG = "#3DB7CC";

    public static readonly string[] SIGNBOARD_COLOR_TAG = new string[] { "#FFFFFFFF", "#F15F5FFF", "#FF8224FF", "#86E57FFF", "#99E000FF", "#6799FFFF", "#A566FFFF", "#F361DCFF" };

    /// <summary>
    /// Signature of the listener that plays a received motion; it gets the sender's nickname and
    /// the motion_key looked up from the motion table, not the motion ID.
    /// </summary>
    public delegate void OnReceiveMotionMacro(string userNick, string pMotionKey);
    /// <summary>
    /// Holds one listener at a time; SetMotionCallBack replaces any earlier one rather than adding
    /// to it.
    /// </summary>
    OnReceiveMotionMacro onReceiveMotion;

    public void SetMotionCallBack(OnReceiveMotionMacro callback)
    {
        onReceiveMotion = callback;
    }

    /// <summary>
    /// Emoticon key to sprite cache; it starts empty and is filled on the first GetEmoticon call,
    /// and InitReservedDic and ClearAll empty it so it is rebuilt later.
    /// </summary>
    Dictionary<string, Sprite> emoticonDictionary = new Dictionary<string, Sprite>();
	
	[SerializeField]
	private ChatUINetController       netController;

    /// <summary>
    /// Colour tags for signboard lines: ReceiveBoardMsgFromServer indexes it directly with the
    /// sender's colour index and uses its last entry for rejection notices, so it must not be empty
    /// when a board message arrives.
    /// </summary>
    public List<string> boardColorTagList = new List<string>();
    /// <summary>
    /// Optional hook that rewrites an incoming public-chat nickname before it is filtered, logged
    /// or compared with the user's own nickname.
    /// </summary>
    public event System.Func<string, string> NickNameCheckEvent;

    /// <summary>
    /// Pairs of (motion description text, motion ID) built by InitReservedDic; EncodeMotionMsg
    /// searches outgoing text for the description keys.
    /// </summary>
    List<KeyValuePair<string, string>> motionList = new List<KeyValuePair<string, string>>();

    /// <summary>
    /// Chatting LogBase
    /// </summary>
    List<LogComponent> chatLogList = new List<LogComponent>();
	[Range(1, 100)]
	public int    maxLogCount; 

	public Sprite[] vipLvIcons;

	public GameObject prevent;
	public Transform  chatBaseItems;

	public Transform canvasChat;
	public Transform canvasPop;
	public ChatLogBase baseLog;
	public ChatSignBoardBase baseSignBoard;
	public ChatSmall chatSmall;
	public ChatOrigin chatOrigin;
	
	/// <summary>
	/// Send-ban tracker: each send path checks IsBanned first, and RecordTime is called whenever
	/// the user's own message is confirmed or echoed back.
	/// </summary>
	ChatBanTimer banTimer = new ChatBanTimer { stampInterval = 5, banSpan = 4f, banTime = 30f };

	bool bNewWhisper     = false;
	bool bNewCoupleChat  = false;
	/// <summary>
	/// Current public channel, starting at 1; it is replaced only when ChangePublicChannel confirms
	/// a switch.
	/// </summary>
	int  nowChannelNum   = 1;

	ChatNetHandler.CoupleOnState coupleOnState = ChatNetHandler.CoupleOnState.OFF;

	#region ▶ [ WINDOW ]
	public enum WINDOW_TYPE
	{
		NOT_VISIBLE,
		MAIN_SMALL,
		MAIN_EXPEND,
		OBSERVER_EXPAND
	}

	private WINDOW_TYPE _nowWindowMode = WINDOW_TYPE.NOT_VISIBLE;
	/// <summary>
	/// Setting the mode also shows the couple-state object only in MAIN_SMALL when the user has a
	/// couple (couple_seq &gt; 0), and hides it in every other mode.
	/// </summary>
	WINDOW_TYPE nowWindowMode
	{
		get { return _nowWindowMode; }
		set 
		{ 
			_nowWindowMode = value; 

			if(mainObj_coupleState != null) 
			{
                mainObj_coupleState.SetActive((_nowWindowMode == WINDOW_TYPE.MAIN_SMALL && NetManager.user.couple_seq > 0));
            }
		}
	}

	WINDOW_TYPE expandWindowType = WINDOW_TYPE.NOT_VISIBLE;
	/// <summary>
	/// The setter ignores MAIN_SMALL and NOT_VISIBLE, so through this property only MAIN_EXPEND or
	/// OBSERVER_EXPAND can be stored; CheckWindowStatus writes the field directly.
	/// </summary>
	public WINDOW_TYPE ExpandWindowType
	{
		get { return expandWindowType; }
		set
		{
			if( value == WINDOW_TYPE.MAIN_SMALL || value == WINDOW_TYPE.NOT_VISIBLE )
				return;

			expandWindowType = value;

		}
	}

	bool bQuiet = false;
	/// <summary>
	/// chatOrigin is told only when the value actually changes, so setting the same value twice
	/// does nothing.
	/// </summary>
	public bool IsQuiet
	{
		get { return bQuiet; }
		set
		{
			if( bQuiet != value ) {
				bQuiet = value;
				chatOrigin.UpdateQuietPlayeModeBeforeCheck(value);
			}
		}
	}

	#endregion

	#region ▶ [ CHAT_EVENT ]
	public enum CHAT_TYPE
	{
		COMMON = 0,
		WHISPER,
		COUPLE,
		FAM,
		ALL,
		OBSERVER
	};
	CHAT_TYPE nowChatType = CHAT_TYPE.COMMON;

	ChatPopBase currentPopup;
	ChatPopBase currentChildPopup;
	ChatWindowBase currentWindow;

	public enum CHAT_POPUP_TYPE
	{
		NONE,

		EMOTICON,
		SIGNBOARD, //chat_popup_billboard_message
		SIGNBOARD_REVIEW, //chat_popup_billboard_review
		CHANNEL_SELECT,
		MACRO
	}

	/// <summary>
	/// The overlay is wired once here: a click on it closes the child popup if any, else the popup,
	/// else collapses the expanded main window back to the small one.
	/// </summary>
	protected override void Start() {
		base.Start();

		// Motion and emoticon data depend on bundles and tables that finish loading later, so this
		// runs as a coroutine that waits for them.
		StartCoroutine( InitReservedDic() );

		// Existing listeners are removed first so that a second Start cannot register the click
		// handler twice.
		prevent.GetComponent<Button>().onClick.RemoveAllListeners();
		prevent.GetComponent<Button>().onClick.AddListener(()=>{
			if(prevent.activeInHierarchy) {
				if(currentChildPopup != null) {
					CloseChildPopup();
				} else if(currentPopup != null) {
					ClosePopup();
				} else if(nowWindowMode == WINDOW_TYPE.MAIN_EXPEND)	ShowPreviousWindow(WINDOW_TYPE.MAIN_SMALL);
			}
		});
	}

	protected override void OnDisable() {
        StopCoroutine("InitReservedDic");
        StopCoroutine("ClearAll");
	}

    /// <summary>
    /// Waits one frame, then takes exactly one branch and ends, because both branches end with
    /// yield break; netController.currentState is set to READY either way.
    /// </summary>
    public IEnumerator ClearAll()
    {
        while (true)
        {
            yield return WaitSecond.EndOfFrame;

            // With the main connection up the chat is only made ready; with it down (logout, restart)
            // the logs, new-message flags and window are reset once.
            if (NetUDPController.Instance.isMainEnabled)
            {
                netController.currentState = ChatState.READY;
                yield break;
            }
            else
            {
                ClearChatLog(true);

                if (chatOrigin != null)
                {
                    chatOrigin.SetNewCoupleChat(false);
                    chatOrigin.SetNewWhisper(false);
                    chatOrigin.ClearWhisperTarget();
                }

                if (chatSmall != null)
                {
                    chatSmall.SetNewCoupleChat(false);
                    chatSmall.SetNewWhisper(false);
                }

                HideChatWindow();

                if (emoticonDictionary != null)
                    emoticonDictionary.Clear();

                netController.currentState = ChatState.READY;
                yield break;
            }
        }
    }

	/// <summary>
	/// Either empties the whole log or removes only lines of pChatType, then redraws the visible
	/// log with the same filter GetLogList uses for the ALL tab or with the current single type.
	/// </summary>
	public void ClearChatLog(bool bClearAll = false, CHAT_TYPE pChatType = CHAT_TYPE.COMMON)
	{
		if(bClearAll) {
			chatLogList.Clear();
		} else {
			chatLogList.RemoveAll(x=>x.chatType == pChatType);
		}

		if(baseLog.gameObject.activeInHierarchy) {
			if(nowChatType == CHAT_TYPE.ALL)	baseLog.RefreshChatLog(GetAllChatTypeFilterList());
			else								baseLog.RefreshChatLog(GetChatLogList(nowChatType));
		}
	}

	public List<LogComponent> GetLogList() {
		// The COMMON tab also shows OBSERVER lines, so observer chat appears alongside public
		// chat; ALL goes through the duplicate filter and every other tab sees only its own type.
		switch (nowChatType) {
		case CHAT_TYPE.ALL:
			return GetAllChatTypeFilterList();
		case CHAT_TYPE.COMMON:
			return GetChatLogList(nowChatType, CHAT_TYPE.OBSERVER);
		default:
			return GetChatLogList(nowChatType);
		}
	}

	/// <summary>
	/// Works on a copy and collapses runs of notice lines (empty nickname) that share a message but
	/// differ in type, which AddNotifyMsg creates when it posts to every tab. Example: four copies
	/// typed COMMON, WHISPER, COUPLE, FAM at positions 0 to 3; index 1 is removed and i steps back,
	/// so index 0 is compared again with the next copy until one remains.
	/// </summary>
	public List<LogComponent> GetAllChatTypeFilterList() {
		List<LogComponent> retList = new List<LogComponent>(chatLogList);
		for(int i = 0; i < retList.Count - 1; i++) {
			if(retList[i].userNickname.Equals(string.Empty) && retList[i + 1].userNickname.Equals(string.Empty)) {
				if(retList[i].message.Equals(retList[i + 1].message) && retList[i].chatType != retList[i + 1].chatType) {
					retList.RemoveAt(i + 1);
					i--;
				}
			}
		}
		return retList;
	}

	List<LogComponent> GetChatLogList(CHAT_TYPE pType) {
		List<LogComponent> subList = new List<LogComponent>();
		for(int i = 0; i < chatLogList.Count; i++) {
			if(chatLogList[i].chatType == pType)
				subList.Add(chatLogList[i]);
		}
		return subList;
	}

	List<LogComponent> GetChatLogList(CHAT_TYPE pType1, CHAT_TYPE pType2) {
		List<LogComponent> subList = new List<LogComponent>();
		for(int i = 0; i < chatLogList.Count; i++) {
			if(chatLogList[i].chatType == pType1 || chatLogList[i].chatType == pType2)
				subList.Add(chatLogList[i]);
		}
		return subList;
	}

	public List<string> WhisperLog
	{
		get { return netController.GetWhisperLog; }
	}

	/// <summary>
	/// A non-null parent shows the log under that parent through InitData; null hides it and parks
	/// it under chatBaseItems with unit scale and zero position so it can be attached again later.
	/// </summary>
	public void ActivateChatLog(RectTransform parent = null) {
		bool bParent = parent != null;

		baseLog.gameObject.SetActive(bParent);

		if(bParent) {
			baseLog.InitData(parent);
		} else {
			baseLog.transform.SetParent(chatBaseItems);
            baseLog.transform.localScale = Vector3.one;
            baseLog.transform.localPosition = Vector3.zero; 
        }
	}

	/// <summary>
	/// Unlike ActivateChatLog, the signboard is always activated, even when it is only being parked
	/// under chatBaseItems.
	/// </summary>
	public void ActivateBillBoard(RectTransform parent = null) {
		bool bParent = parent != null;

		baseSignBoard.gameObject.SetActive(true);

		if(bParent) {
			baseSignBoard.InitBillBoard(parent);
		} else {
			baseSignBoard.transform.SetParent(chatBaseItems);

			baseSignBoard.transform.localScale    = Vector3.one;
			baseSignBoard.transform.localPosition = Vector3.zero; 
		}
	}
	#endregion ▶ 

	// 미리 예약된 이모티콘 데이터, 지연로드로 인해서 비워졌던 버그 수정
	IEnumerator InitReservedDic() {
		// The bundle wait applies only when bundles are in use; otherwise only the table load
		// below is awaited.
		while(!SingletonWithMono<BundleManager>.Instance.isLoadComplete && SingletonWithMono<BundleManager>.Instance.useBundle)
			yield return null;

		while(!NetTable.isLoadComplete)
			yield return null;

		motionList.Clear();

		List<MotionParam> paramList = NetTable.GetMotionList();
		for(int i = 0; i < paramList.Count; i++) {
			string motionID = paramList[i].motion_id;
			ObjectTextParam objParam = NetTable.GetObjectTextParam(motionID);
			// Motions without a text entry are skipped, so they can never be detected by
			// description in EncodeMotionMsg.
			if(objParam != null) motionList.Add( new KeyValuePair<string, string>(objParam.des, motionID) );
		}

		// Clearing the cache makes the next GetEmoticon rebuild it from the now-loaded table.
		emoticonDictionary.Clear();
	}
	
	/// <summary>
	/// Shows the overlay under a given parent at a sibling index so it sits behind whatever should
	/// stay clickable. When hiding, it stays visible only if it was under canvasPop while the
	/// expanded main window is current, and it is always returned to canvasChat at index 0.
	/// </summary>
	void SetPrevent(bool bShow, Transform parents = null, int idx = 0) {
		if(bShow) {
			prevent.gameObject.SetActive(true);
			prevent.transform.SetParent(parents);
			prevent.transform.SetSiblingIndex(idx);
		} else {
			bShow = ( prevent.transform.parent.Equals(canvasPop) && currentWindow == chatOrigin && nowWindowMode == WINDOW_TYPE.MAIN_EXPEND);

			prevent.gameObject.SetActive(bShow);
			prevent.transform.SetParent(canvasChat);
			prevent.transform.SetSiblingIndex(0);
		}
	}
	#region ▶ [ EMOTICON ]

	/// <summary>
	/// Emoticon messages carry a table key; the key is replaced by the emoticon's uvcode, and an
	/// unknown key is kept as the text.
	/// </summary>
	string ReplaceEmoticons(string key) {
		EmoticonParam emotParam = NetTable.GetEmoticonParamValue(key);
		if(emotParam != null)	return emotParam.uvcode;
		else					return key;
	}

	public Sprite GetEmoticon(string key) {
		// The cache is built lazily from the whole emoticon table on first use; Dictionary.Add
		// throws if the table holds the same key twice.
		if(emoticonDictionary.Count == 0) {
			List<EmoticonParam> plist = NetTable.GetEmoticonList();
			for(int i = 0; i < plist.Count; i++) {
				EmoticonParam paramData = plist[i];
				emoticonDictionary.Add(paramData.key, ResourceManager.LoadSpriteICO( string.Format("Emoticon/{0}", paramData.value) ) );
			}
		}

		// Any key not in the table gives null, so callers must handle a missing sprite.
		if(emoticonDictionary.ContainsKey(key))		return emoticonDictionary[key];
		else										return null;
	}

	public void HideChatWindow() {
		// Calling this with no current window does nothing, including leaving the overlay
		// untouched.
		if( null == currentWindow )
			return;

		// The mode is reset before OnLeave and SetPrevent, since SetPrevent(false) reads
		// nowWindowMode to decide whether the overlay stays.
		nowWindowMode = WINDOW_TYPE.NOT_VISIBLE;
		currentWindow.OnLeave();
		currentWindow = null;

		SetPrevent(false);
	}
	
	/// <summary>
	/// Returns to a mode through BackToPreviousWindow instead of OnEnter, so the window keeps its
	/// earlier layout. Only MAIN_SMALL and MAIN_EXPEND assign a window; any other mode leaves no
	/// current window after the hide.
	/// </summary>
	public void ShowPreviousWindow(WINDOW_TYPE type)
	{
		if( nowWindowMode == type )
			return;

		HideChatWindow();

		nowWindowMode = type;
		switch( nowWindowMode )
		{
		case ChatRefer.WINDOW_TYPE.MAIN_SMALL :
			currentWindow = chatSmall;
			SetPrevent(false);
			break;
		case ChatRefer.WINDOW_TYPE.MAIN_EXPEND :
			currentWindow = chatOrigin;
			SetPrevent(true, canvasChat);
			break;
		}

		if( null != currentWindow )
			currentWindow.BackToPreviousWindow();
	}


	public void ShowChatWindow(CHAT_TYPE pType, string pTargetNick = "") {
		// 튜토리얼중 채팅창 열리지 않음
		if(UISceneController.Instance.tutorialMgr != null)	return;

		SetChatType(pType);

		// The layout depends on the stored expand type: MAIN_EXPEND gives 771 by 720, while
		// OBSERVER_EXPAND, or a type never set, gives 1100 by 650.
		Vector2 windowSize = ExpandWindowType != WINDOW_TYPE.MAIN_EXPEND ? new Vector2(1100f, 650f) : new Vector2(771f, 720f);
        ShowChatWindow( expandWindowType, ChatWindowBase.AnchorAndPivot.LeftBottom, Vector2.zero, windowSize ); 

		// The tab is forced after the window opens so an optional whisper target can be set on the
		// expanded view.
		chatOrigin.OnChangeTabEnforce(pType, pTargetNick);
	}

	public void ShowChatWindow( WINDOW_TYPE mode, ChatWindowBase.AnchorAndPivot anchorAndPivot, Vector2 position, Vector2 sizeDelta )
	{
		// Always closes the current window first, so reopening the same mode runs OnLeave and
		// OnEnter again.
		HideChatWindow();
		nowWindowMode = mode;

		switch( mode )
		{
		case ChatRefer.WINDOW_TYPE.MAIN_SMALL :
			currentWindow = chatSmall;
			SetPrevent(false);
			break;
		case ChatRefer.WINDOW_TYPE.MAIN_EXPEND :
			// In a tutorial the mode is still recorded as MAIN_EXPEND but no window is set, so
			// OnEnter is skipped and nothing is shown.
			if(UISceneController.Instance.tutorialMgr == null) {
				currentWindow = chatOrigin;
				SetPrevent(true, canvasChat);
			}
			break;
		case ChatRefer.WINDOW_TYPE.OBSERVER_EXPAND :
			currentWindow = chatOrigin;
			// The observer view uses the same window as the expanded view but without the overlay;
			// SetPrevent ignores the parent when hiding.
			SetPrevent(false, canvasChat);
			break;
		}

		if( null != currentWindow )
			currentWindow.OnEnter(anchorAndPivot, position, sizeDelta);
	}

	/// <summary>
	/// Falls back to the small window first and then resizes whichever window is current after that
	/// switch.
	/// </summary>
	public void ResizeChatWindow( ChatWindowBase.AnchorAndPivot anchorAndPivot, Vector2 position, Vector2 sizeDelta )
	{
		if( null != currentWindow )
		{
			ShowPreviousWindow( ChatRefer.WINDOW_TYPE.MAIN_SMALL );
			currentWindow.ResizeWindow( anchorAndPivot, position, sizeDelta );
		}
	}

	public void ReturnToOriginWindow()
	{
		if( null != currentWindow )
			currentWindow.ReturnToOriginSize();
	}

	public ChatRefer.WINDOW_TYPE GetWindowType()
	{
		return nowWindowMode;
	}

	/// <summary>
	/// ClosePopup closes only the child popup when one is open, so two calls close the child and
	/// then the parent popup.
	/// </summary>
	public void AllClosePopup() {
		ClosePopup();
		ClosePopup();
	}
	
	// 팝업이 열기 전 Close 및 지정된 팝업 오픈
	public bool IsCurrentOpend<T>() where T : ChatPopBase {
		if(currentPopup == null || !(currentPopup is T))
			return false;

		return true;
	}

	public T GetCurrentPopup<T>() where T : ChatPopBase {
		if(false == IsCurrentOpend<T>())
			return null;

		return currentPopup as T;
	}

	public bool IsOpenPopup() {
		return (currentPopup != null);
	}

	/// <summary>
	/// Closes what is open, then looks for the first T under canvasPop; T must also carry a
	/// ChatPopBase. If none is found it returns null and no popup becomes current.
	/// </summary>
	public T OpenChatPopup<T>(ChatPopBase.PopAlign align = ChatPopBase.PopAlign.Left) where T : MonoBehaviour {
		ClosePopup();

		T popup = RecursiveFinder.FindChildComponent<T>(canvasPop);

		if(popup != null) {
			currentPopup = popup.GetComponent<ChatPopBase>();
			currentPopup.OnEnter();
			currentPopup.SetAlign(align);
			// The overlay goes under canvasPop at index 0, behind every popup, so a click outside
			// the popup closes it.
			SetPrevent(true, canvasPop);
		}

		return popup;
	}

	public void ClosePopup() {
		if(currentChildPopup != null) {
			CloseChildPopup();
			return;
		}

		if(currentPopup == null)
			return;

		currentPopup.OnLeave();
		SetPrevent(false);
		currentPopup = null;
	}

	// 자식 팝업 지원
	public bool IsOpenChildPopup() {
		return (currentChildPopup != null);
	}

	/// <summary>
	/// Only the child slot is replaced; the parent popup stays open underneath it.
	/// </summary>
	public T OpenChatChildPopup<T>(ChatPopBase.PopAlign align = ChatPopBase.PopAlign.Left) where T : MonoBehaviour {
		CloseChildPopup();

		T popup = RecursiveFinder.FindChildComponent<T>(canvasPop);

		if(popup != null) {
			currentChildPopup = popup.GetComponent<ChatPopBase>();
			currentChildPopup.OnEnter();
			currentChildPopup.SetAlign(align);
			// The overlay is placed one index below the child popup, so it covers the parent popup
			// but not the child.
			SetPrevent(true, canvasPop, currentChildPopup.rectTransform.GetSiblingIndex() - 1);
		}

		return popup;
	}

	public void CloseChildPopup() {
		if(currentChildPopup == null) return;

		currentChildPopup.OnLeave();
		// Moves the overlay back to index 0 under canvasPop, behind the parent popup that is still
		// open.
		SetPrevent(true, canvasPop);
		currentChildPopup = null;
	}
	#endregion ▶ 

	#region ▶ [ PUBLIC CHANNEL ]

	// 공용채팅
	public void RequestChannelList() {
		netController.OnChatRequestChanelList();
	}

	/// <summary>
	/// The text is parsed as a 16-bit number. Any positive value requests that channel, -99 asks to
	/// re-enter the current one, and zero, other negatives, non-numbers or out-of-range values are
	/// reported as a channel that does not exist.
	/// </summary>
	public void RequestChangeChannel(string channelNum) {
        short channelNo;

        if(Int16.TryParse(channelNum, out channelNo)) {
			if(channelNo > 0) {
				netController.OnChatRequestChangeChanel(channelNo);
			} else if(channelNo == -99) {
				netController.OnChatRequestChangeChanel(nowChannelNum);
			} else {
				FailToChangeChannel(ChatNetHandler.EnterResult.NO_EXIST_CHANEL);
			}
		} else {
			FailToChangeChannel(ChatNetHandler.EnterResult.NO_EXIST_CHANEL);
		}
    }

	

    /// <summary>
    /// Last known result of entering a channel; the expanded window reads it to show channel
    /// status.
    /// </summary>
    ChatNetHandler.EnterResult channelEnterState = ChatNetHandler.EnterResult.READY;
    public ChatNetHandler.EnterResult GetChannelEnterState()
    {
        return channelEnterState;
    }

	/// <summary>
	/// FULL_CHANNEL and NO_EXIST_CHANEL do not overwrite an ALREADY_ENTER_ROOM state, while the
	/// other two results always replace it; a notice is then posted to the current tab.
	/// </summary>
	public void FailToChangeChannel(ChatNetHandler.EnterResult enterResult) {
		string str = string.Empty;

		switch (enterResult) {
		case ChatNetHandler.EnterResult.FULL_CHANNEL:
            channelEnterState = channelEnterState == ChatNetHandler.EnterResult.ALREADY_ENTER_ROOM ? channelEnterState : ChatNetHandler.EnterResult.FULL_CHANNEL;
            str = NetTable.GetUITxt("chatting_channel_full_retry");
			break;
		case ChatNetHandler.EnterResult.NO_EXIST_CHANEL:
            channelEnterState = channelEnterState == ChatNetHandler.EnterResult.ALREADY_ENTER_ROOM ? channelEnterState : ChatNetHandler.EnterResult.NO_EXIST_CHANEL;
            str = NetTable.GetUITxt("chatting_channel_none");
			break;
		case ChatNetHandler.EnterResult.NO_EXIST_EMPTYCHANEL:
            channelEnterState = enterResult;
            str = NetTable.GetUITxt("chatting_channel_notice");
			break;
        case ChatNetHandler.EnterResult.ALREADY_ENTER_ROOM:
            channelEnterState = enterResult;
            str = "ALREADY_ENTER_ROOM";
            break;
		}

		// A result outside the four cases leaves the text empty, and that empty notice is still
		// posted.
		AddNotifyMsg(str);

		if(nowWindowMode == WINDOW_TYPE.MAIN_EXPEND) {
			chatOrigin.UpdateChannelState(channelEnterState);
		}
		
	}

	public void UpdateChannelEnterState(ChatNetHandler.EnterResult enterResult) {
		channelEnterState = enterResult;

		if(nowWindowMode == WINDOW_TYPE.MAIN_EXPEND) {
			chatOrigin.UpdateChannelState(channelEnterState);
		}
	}

	/// <summary>
	/// Public lines of the old channel are dropped before the success notice, so the COMMON tab
	/// starts with only that notice.
	/// </summary>
	public void ChangePublicChannel( int channelNum ) {
		ClearChatLog(false, CHAT_TYPE.COMMON);

		channelEnterState = ChatNetHandler.EnterResult.CLEAR;
		AddNotifyMsg( string.Format(NetTable.GetUITxt("chatting_channel_success"), channelNum), false, CHAT_TYPE.COMMON );
		nowChannelNum = channelNum;

		if( nowWindowMode == WINDOW_TYPE.MAIN_EXPEND )
		{
			chatOrigin.UpdateChanelText();
		}
    }

	public int GetNowPublicChannel() {
		return nowChannelNum;
	}
	#endregion ▶ 

	#region ▶ [ SEND/RECEIVE ]

	/// <summary>
	/// Switching to the whisper or couple tab clears that tab's new-message marker; selecting the
	/// tab that is already current changes nothing.
	/// </summary>
	public void SetChatType( CHAT_TYPE type ) {
		if(nowChatType == type) return;
		else							nowChatType = type;

		if(bNewWhisper && nowChatType == CHAT_TYPE.WHISPER)		SetNewWhisperFlag(false);

		if(bNewCoupleChat && nowChatType == CHAT_TYPE.COUPLE)	SetNewCoupleFlag(false);

		if(baseLog.gameObject.activeInHierarchy)				baseLog.SetFittedLog();
	}

	public CHAT_TYPE GetChatType() {
		return nowChatType;
	}

    /// <summary>
    /// Both windows mirror the same marker, and a call with the current value is skipped.
    /// </summary>
    void SetNewWhisperFlag(bool bNew)
    {
        if (bNewWhisper == bNew)
        {
            return;
        }

		bNewWhisper = bNew;
		chatOrigin.SetNewWhisper( bNewWhisper );

		chatSmall.SetNewWhisper( bNewWhisper );
	}

	// 상대방이 보내는 귓속말,  SEND_INVISIBLE
	public void SendWhisperToServer(bool isTxt, string targetNickName, string msg) {
		// Checks run in order: ban, then whispering to oneself, then an empty target; only when
		// all pass is the text cleaned and sent.
		if(banTimer.IsBanned()) {
			string banText = string.Format( NetTable.GetUITxt("chatting_input_ban"), banTimer.GetRemainBanTime());
			AddNotifyMsg(banText);
		} else if(targetNickName.Equals(NetManager.user.nickname)) {
			AddNotifyMsg(NetTable.GetUITxt("chatting_whisper_id_me"));
		} else if(string.IsNullOrEmpty(targetNickName)) {
			AddNotifyMsg(NetTable.GetUITxt("chatting_whisper_id_none"));
		} else {
            // Rich-text tags are removed first; if nothing remains, nothing is sent and no notice
            // is shown.
            msg = RemoveInvalidString(msg);

            if(!string.IsNullOrEmpty(msg))
            {
                netController.OnChatRequestSendWhisperMsg(targetNickName, isTxt, msg);
            }
		}
	}

	public void ReceiveWhisperResult(ChatNetHandler.WhisperResult pResult, string toNick, bool isEmot, string pMsg, uint nickColor = 0) {
		switch (pResult) {
		// Nickname and offline failures show a modal alert, while rejection and friend-only
		// results are logged as notices naming the target.
		case ChatNetHandler.WhisperResult.NO_EXIST_NICK:
			UISceneController.Instance.AlertBox( new AlertBox.AlertParam( AlertBox.AlertType.CONFIRM, new Vector2(600f, 300f), 
				NetTable.GetUITxt("chatting_whisper_id_retry"), 32, "message_btn_confirm", "message_btn_cancel") );
			break;
		case ChatNetHandler.WhisperResult.NO_EXIST_SERVERUSER:
			UISceneController.Instance.AlertBox( new AlertBox.AlertParam( AlertBox.AlertType.CONFIRM, new Vector2(600f, 300f), 
				NetTable.GetUITxt("chatting_whisper_id_offline"), 32, "message_btn_confirm", "message_btn_cancel") );
			break;
		case ChatNetHandler.WhisperResult.DENY_WHISPER:
			AddNotifyMsg( string.Format( NetTable.GetUITxt("chatting_channel_reject"), toNick) );
			break;
		case ChatNetHandler.WhisperResult.FRIEND_ONLY:
			AddNotifyMsg( string.Format( NetTable.GetUITxt("chatting_channel_onlyfriend"), toNick) );
			break;
		case ChatNetHandler.WhisperResult.CLEAR:
			// The server confirms before the line is shown, so the user's own whisper appears only
			// after CLEAR and also starts a new ban-timer record.
			ReceiveWhisper( isEmot, true, toNick, pMsg, nickColor );
			banTimer.RecordTime();
			break;
		}
	}

	/// <summary>
	/// 귓 내가 보낸 클리어 메시지, SEND_VISIBLE
	/// </summary>
	public void ReceiveWhisperFromServer(string pFrNick, bool pIsEmot, string pMsg, uint nickColor = 0) {
		ReceiveWhisper( pIsEmot, false, pFrNick, pMsg, nickColor );
	}

	// 로그 UI 표기
	void ReceiveWhisper(bool isEmot, bool bSended, string userNick, string msg, uint nickColor = 0) {
		LogComponent newWhisper = null;

		// The new-whisper marker is raised only for incoming whispers while the whisper tab is not
		// selected.
		if( (bSended || nowChatType == CHAT_TYPE.WHISPER) == false )
			SetNewWhisperFlag( true );

		newWhisper = new LogComponent( bSended ? WHISPER_TYPE.SEND : WHISPER_TYPE.RECEIVE, userNick,
			isEmot ? ReplaceEmoticons(msg) : msg, nickColor );
		chatLogList.Add(newWhisper);

		if(baseLog.gameObject.activeInHierarchy) {
			// The line is shown at once only on the whisper or ALL tab; other tabs get it from
			// chatLogList when they are next drawn.
			if(nowChatType == CHAT_TYPE.WHISPER || nowChatType == CHAT_TYPE.ALL)
				baseLog.UpdateLog(newWhisper);
		}
    }
	#endregion ▶ 

	#region ▶ [ COUPLE ]
	// 부부 채팅
	

	public void SetCoupleOnState(ChatNetHandler.CoupleOnState state)
	{
		// The main couple-state object is refreshed on every state change, before the
		// window-specific updates.
		coupleOnState = state;
		UpdateMainCoupleState();

		if(coupleOnState == ChatNetHandler.CoupleOnState.NO_COUPLE)
		{
			// The no-couple message is shown only after the user has clicked the couple tab, so a
			// state pushed without that click stays silent.
			if(netController.bClickChatCoupleTab == true)
				chatOrigin.NotCoupleMessage(true);
		}
		else
		{
			chatOrigin.UpdateCoupleState();
		}
	}

	// 데이트 입장후 커플바 오류 수정
	public void UpdateMainCoupleState()
	{
		if(mainObj_coupleState != null) 
		{
            mainObj_coupleState.SetActive((GetWindowType() == WINDOW_TYPE.MAIN_SMALL && NetManager.user.couple_seq > 0));
        }
    }

	public ChatNetHandler.CoupleOnState GetCoupleOnState()
	{
		return coupleOnState;
	}
	#endregion ▶ 

	#region ▶ [ COUPLE_CHAT ]
	void SetNewCoupleFlag(bool bNew) {
		if(bNewCoupleChat == bNew) return;

		bNewCoupleChat = bNew;
		chatOrigin.SetNewCoupleChat(bNewCoupleChat);

		chatSmall.SetNewCoupleChat(bNewCoupleChat);
	}

	public void SendCoupleChatToServer(bool isTxt, string msg) {
		if(banTimer.IsBanned()) {
			string banText = string.Format( NetTable.GetUITxt("chatting_input_ban"), banTimer.GetRemainBanTime());
			AddNotifyMsg(banText);
		} else {
            msg = RemoveInvalidString(msg);

            if (!string.IsNullOrEmpty(msg))
            {
                netController.OnChatRequestSendCoupleMsg(isTxt, msg);
            }
        }
	}

	public void RecieveCoupleChatResult(ChatNetHandler.CoupleSendResult pResult, string toNick, bool isTxtOnly, string pMsg) {
		// NOT_ON and NO_COUPLE update the state and show an alert without logging; CLEAR marks the
		// couple as on and logs the sent line; any other result is ignored.
		if ( pResult == ChatNetHandler.CoupleSendResult.NOT_ON) {
			SetCoupleOnState(ChatNetHandler.CoupleOnState.OFF);

			UISceneController.Instance.AlertBox( new AlertBox.AlertParam( AlertBox.AlertType.CONFIRM, new Vector2(600f, 300f), 
				NetTable.GetUITxt("couple_chat_off"), 32, "message_btn_confirm", "message_btn_cancel") );
			return;
		} else if( pResult == ChatNetHandler.CoupleSendResult.NO_COUPLE) {
			SetCoupleOnState(ChatNetHandler.CoupleOnState.NO_COUPLE);

			UISceneController.Instance.AlertBox( new AlertBox.AlertParam( AlertBox.AlertType.CONFIRM, new Vector2(600f, 300f), 
				NetTable.GetUITxt("couple_chat_solo"), 32, "message_btn_confirm", "message_btn_cancel") );
			return;
		} else if(pResult == ChatNetHandler.CoupleSendResult.CLEAR) {
			SetCoupleOnState(ChatNetHandler.CoupleOnState.ON);
			ReceiveCoupleChat(isTxtOnly, true, toNick, pMsg);

			banTimer.RecordTime();
		}
	}

	public void ReceiveCoupleChatFromServer(string pCoupleNick, bool pIsEmot, string pMsg) {
		ReceiveCoupleChat( pIsEmot, false, pCoupleNick, pMsg );
	}

	void ReceiveCoupleChat(bool pIsEmot, bool bSended, string userNick, string msg) {
		if(!bSended && nowChatType != CHAT_TYPE.COUPLE)	SetNewCoupleFlag(true);

		// The sender's gender is inferred from the user's own: a sent line is male when the user
		// is "m", and a received line comes from the partner, so it is male when the user is "f".
		bool bSenderMale = bSended ? NetManager.user.GetGender().Equals("m") : NetManager.user.GetGender().Equals("f");

		LogComponent newCouple = new LogComponent(true, bSenderMale, (bSended)? WHISPER_TYPE.SEND : WHISPER_TYPE.RECEIVE
                , userNick, pIsEmot ? ReplaceEmoticons(msg) : msg, 0);
		chatLogList.Add(newCouple);

		if(baseLog.gameObject.activeInHierarchy) {
			if(nowChatType == CHAT_TYPE.ALL || nowChatType == CHAT_TYPE.COUPLE) {
				baseLog.UpdateLog(newCouple);
			}
		}
	}

	// 부부파괴
	public void SendCoupleBreakToServer(long pSeq) {
		netController.OnChatRequestSendCoupleBreak(pSeq);
	}

	#endregion ▶ 

	#region ▶ [ FAM ]
	
	/// <summary>
	/// 길드채팅 보내기.
	/// </summary>
	/// <param name="isTxt">문자인지 아닌지</param>
	/// <param name="msg">메시지</param>
	public void SendFamChatToServer(bool isTxt, string msg) {
        string banText;

		if(banTimer.IsBanned()) {
			banText = string.Format( NetTable.GetUITxt("chatting_input_ban"), banTimer.GetRemainBanTime());
			AddNotifyMsg(banText);
		} else {
            msg = RemoveInvalidString(msg);

            if (!string.IsNullOrEmpty(msg))
            {
                netController.OnFamChatRequest(isTxt, msg);
            }
        }
	}

	public void ReceiveFamChatFromServer(bool isEmot, string userNick, string msg, uint nickColor = 0) {
		// Text lines may end with a motion suffix; it is split off before logging and the motion
		// ID is passed to PageCheckEvent, while emoticon lines skip this.
		string sendMsg = isEmot ? ReplaceEmoticons(msg) : msg;
		string mID = string.Empty;
		
		if(isEmot == false){
			sendMsg = DecodeMotionMsg(sendMsg, out mID);
			PageCheckEvent(userNick, mID);
		}
		
		LogComponent famText = new LogComponent( CHAT_TYPE.FAM, userNick, sendMsg, nickColor );
		chatLogList.Add(famText);

		if(baseLog.gameObject.activeInHierarchy) {
			if(nowChatType == CHAT_TYPE.FAM || nowChatType == CHAT_TYPE.ALL)
				baseLog.UpdateLog(famText);
		}

        // The ban timer counts the user's own family messages as they come back from the server,
        // matched without regard to case.
        if (NetManager.user.nickname.ToLower() == userNick.ToLower())
        {
            banTimer.RecordTime();
        }
	}	
	#endregion ▶ 

	#region ▶ [ COMMON MSG ]
	public void SendChatToServer(bool isTxt, string msg) {
		string banText;

		if(banTimer.IsBanned()) {
			banText = string.Format( NetTable.GetUITxt("chatting_input_ban"), banTimer.GetRemainBanTime());
		} else {
            msg = RemoveInvalidString(msg);
            // After the tags are removed, a motion suffix may be appended, so the server receives
            // the text plus '║' and a motion ID.
            msg = EncodeMotionMsg(msg);

			if(!string.IsNullOrEmpty(msg))
				netController.OnChatRequestSendBroadMsg(isTxt, msg);
			
			return;
		}

		// Reached only when banned, because the sending branch returns first.
		AddNotifyMsg(banText);
	}

    string EncodeMotionMsg(string pMsg)
    {
        // Finds every motion whose description appears in the text, keeps those the user owns, and
        // appends the greatest motion ID in string order. Example: text containing two owned
        // descriptions with IDs "m10" and "m2" gets "║m2" appended, since "m2" sorts after "m10".
        var motionFindData = motionList.Where(m => pMsg.Contains(m.Key));
        if(motionFindData != null)
        {
            var orderedFind = motionFindData.Where(m => NetManager.invenCostume.MotionExistsID(m.Value)).OrderByDescending(m => m.Value);
            if(0 < orderedFind.Count())
            {
                pMsg += "║" + orderedFind.First().Value;
            }
        }

        return pMsg;
    }
    /// <summary>
    /// Splits on '║': the part before it is the shown text and the part after it, if any, is the
    /// motion ID; text without the mark is returned whole with an empty ID.
    /// </summary>
    string DecodeMotionMsg(string pMsg, out string pMotionID)
    {
        pMotionID = string.Empty;

        string[] splitedStr = pMsg.Split(new char[] { '║' });
        if(1 < splitedStr.Length)
            pMotionID = splitedStr[1];

        return splitedStr[0];
    }
    /// <param name="isEmot">문자인지 이모티콘인지</param>
    /// <param name="userNick">문자 송신 유저 닉네임</param>
    /// <param name="msg">문자 데이터</param>
    public void ReceiveChatFromServer(bool isEmot, string userNick, string msg, uint chatCate, uint nickColor = 0) {

        try
        {
            // The nickname is rewritten before everything else, so filtering, the own-message
            // check and the log all use the rewritten name.
            if (NickNameCheckEvent != null)
            {
                userNick = NickNameCheckEvent(userNick);
            }

            string sendMsg = isEmot ? ReplaceEmoticons(msg) : msg;

            if ( isEmot == false)
            {
                string mID = string.Empty;
                sendMsg = DecodeMotionMsg(sendMsg, out mID);

                PageCheckEvent(userNick, mID);
            }

            // Only other users are filtered. A MESSAGE cutoff drops the line and may post a
            // rejection notice; a NICKNAME cutoff drops it without a notice. The filter is given
            // the raw message, not the decoded text.
            if (!NetManager.user.nickname.Equals(userNick))
            {
                FilterHelper.CutoffType blackFilter = FilterHelper.IsContainCutoffList(userNick, msg);

                if (blackFilter == FilterHelper.CutoffType.MESSAGE)
                {
                    if (FilterHelper.IsSignUserBanWord())
                    {
                        AddNotifyMsg(string.Format(NetTable.GetUITxt("chatting_reject_msg"), userNick), false, CHAT_TYPE.COMMON);
                    }
                    
                    return;
                }
                else if (blackFilter == FilterHelper.CutoffType.NICKNAME)
                {
                    return;
                }
            }

            // Category 2 marks an observer line; every other category is logged as public chat.
            LogComponent newChat = new LogComponent((chatCate == 2) ? CHAT_TYPE.OBSERVER : CHAT_TYPE.COMMON, userNick, sendMsg, nickColor);
            chatLogList.Add(newChat);

            if (baseLog.gameObject.activeInHierarchy)
            {
                if (nowChatType == CHAT_TYPE.COMMON)
                    baseLog.UpdateLog(newChat);
                else if (nowChatType == CHAT_TYPE.ALL)
                    baseLog.UpdateLog(newChat);
                else if (nowChatType == CHAT_TYPE.OBSERVER)
                    baseLog.UpdateLog(newChat);
            }

            // Any exception raised in this block is caught below and discarded, so a failure drops
            // the incoming message without further effect.
            if (NetManager.user.nickname.ToLower() == userNick.ToLower())
            {
                banTimer.RecordTime();
            }
        }
        catch (Exception)
        {

        }
    }

	/// <summary>
	/// A banned user's macro is dropped without a notice. A motion the user does not own is cleared
	/// to an empty ID, but the text is still sent.
	/// </summary>
	public void SendMotionMacroToServer(string motionID, string msg) {
		if(banTimer.IsBanned())
			return;

		msg = RemoveInvalidString(msg);
		if(false == NetManager.invenCostume.MotionExistsID(motionID))
			motionID = string.Empty;
		
		if(!string.IsNullOrEmpty(msg))
			netController.OnChatRequestMacro(motionID, msg);
	}

	/// <summary>
	/// The text goes through the normal public-chat path, and the motion ID sent alongside it is
	/// then passed to PageCheckEvent separately.
	/// </summary>
	public void ReceiveMotionMacroFromServer(string userNick, string motionID, string msg, uint chatCate, uint nickColor = 0) {
		if (userNick.ToLower().Equals(NetManager.user.nickname.ToLower())) {
            banTimer.RecordTime();
        }
        ReceiveChatFromServer(false, userNick, msg, chatCate, nickColor);
		PageCheckEvent(userNick, motionID);
    }

	/// <summary>
	/// The motion ID is turned into its motion_key through the motion table; an unknown ID or no
	/// listener means nothing is played.
	/// </summary>
	void SendMotionCallback(string pUserNick, string pMotionID) {
		if (onReceiveMotion != null) {
			MotionParam mParam = NetTable.GetMotionParam(pMotionID);

			if (mParam != null)	onReceiveMotion(pUserNick, mParam.motion_key);
		}
	}

  
    
	/// <summary>
	/// In the game-room and date pages every sender's motion is played; on any other page only the
	/// user's own motion is played, and an empty ID never is.
	/// </summary>
	void PageCheckEvent(string userNick, string motionID) {
		if (UISceneController.Instance.current == null)
			return;

		if (string.IsNullOrEmpty(motionID))
			return;

		switch (UISceneController.Instance.current.DEFINE_PAGE) {
			case UISceneController.Page.MAIN_PAGE_GAMEROOM:
			case UISceneController.Page.MAIN_PAGE_DATE:
				SendMotionCallback(userNick, motionID);
				break;
			default:
				if (NetManager.user.nickname.Equals(userNick))
					SendMotionCallback(userNick, motionID);
				break;
		}
    }


	/// <summary>
	/// An empty message after tag removal shows an alert and sends nothing; otherwise the loader is
	/// shown until the server callback answers on every path.
	/// </summary>
	public void SendBoardMsgToServer(int colorIdx, string msg, Texture2D pPictureData ) {
		msg = RemoveInvalidString(msg);

		if(string.IsNullOrEmpty(msg)) {
			UISceneController.Instance.AlertBox( new AlertBox.AlertParam( AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f),
            NetTable.GetUITxt("chatting_billboard_none"), 32, "message_btn_confirm", "message_btn_cancel") );
			return;
		}

        UISceneController.Instance.TCPLoader(true);

        string SendMsg = msg;
        int SendColorIdx = colorIdx;
        Texture2D SendPictureData = pPictureData;

        NetManager.BoardRegister(SendMsg, SendColorIdx, SendPictureData, (GameLib.NetManager.ErrorCode errCode, int qOrder) =>
        {
			if (errCode == NetManager.ErrorCode.ERROR_CHATTING_BILLBOARD_NOTICE_01 )
			{
				// For this notice the server sends a wait in seconds; the alert shows whole days
				// plus one, or 0 when negative. Example: 90000 seconds is 1 day and 1 hour, so
				// Days is 1 and the alert shows 2.
				System.TimeSpan timeSpanData = System.TimeSpan.FromSeconds(qOrder);
				string billBoardNotice = string.Format(NetTable.GetSystemTxt(errCode.ToString()), qOrder < 0 ? 0 : timeSpanData.Days + 1);
				UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), billBoardNotice, 32, "message_btn_confirm", "message_btn_cancel"));
				UISceneController.Instance.TCPLoader(false);
				return;
			}
			else if (errCode != NetManager.ErrorCode.NONE)
			{
				string txt = NetTable.GetSystemTxt(errCode.ToString());
				UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), txt, 32, "message_btn_confirm", "message_btn_cancel"));
				UISceneController.Instance.TCPLoader(false);
				return;
			}

            // On success the profile is asked to refresh and qOrder is placed into the
            // confirmation text.
            CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
            string noticeTxt = string.Format(NetTable.GetUITxt("chatting_billboard_notice1"), qOrder);
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800f, 400f), noticeTxt, 32, "message_btn_confirm", "message_btn_cancel"));
            UISceneController.Instance.TCPLoader(false);
        });
    }

	public void ReceiveBoardMsgFromServer(int colorIdx, string userNick, string msg, int pImgIdx) {
		// Board messages are dropped completely while the signboard is hidden; they are not stored
		// for later.
		if(baseSignBoard.gameObject.activeInHierarchy == false) {
			return;
		}

		// The same cutoff filter as public chat applies, but a rejection notice is shown on the
		// board itself using the last colour tag.
		if(!NetManager.user.nickname.Equals(userNick)) {
			FilterHelper.CutoffType blackFilter = FilterHelper.IsContainCutoffList(userNick, msg);

			if (blackFilter == FilterHelper.CutoffType.MESSAGE)
			{
				if (FilterHelper.IsSignUserBanWord())
				{
					baseSignBoard.ShowBillBoardMessage(boardColorTagList[boardColorTagList.Count - 1],
						string.Format(NetTable.GetUITxt("chatting_reject_msg"), userNick), pImgIdx);
				}

				return;
			}
			else if (blackFilter == FilterHelper.CutoffType.NICKNAME)
			{
				return;
			}
		}

		// colorIdx indexes boardColorTagList directly, so the sender's index must lie within that
		// list.
		baseSignBoard.ShowBillBoardMessage( boardColorTagList[colorIdx], userNick + " : " + msg, pImgIdx);
	}

	public void SendBoardReportToServer(long pSeq, int pReason, string pNickname)  { // 게시판 신고 사유 추가
		// The loader stays on until the report callback returns, and each callback path turns it
		// off.
		UISceneController.Instance.TCPLoader(true);
		
		// 게시판 신고 사유 추가
		NetManager.BoardReport(pSeq, pReason, (errCode) => {
            if (errCode != NetManager.ErrorCode.NONE)
            {
                string txt = NetTable.GetSystemTxt( errCode.ToString() );
                UISceneController.Instance.AlertBox( new AlertBox.AlertParam( AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), 
                    txt, 32, "message_btn_confirm", "message_btn_cancel"));
                UISceneController.Instance.TCPLoader(false);
                return;
            }

            var confirmTxt = $"{string.Format(NetTable.GetUITxt("chatting_billboard_report_confirm2"), pNickname)}";
			UISceneController.Instance.AlertBox( new AlertBox.AlertParam( AlertBox.AlertType.CONFIRM, new Vector2(800f, 400f), 
					confirmTxt, 32, "message_btn_confirm", "message_btn_cancel"));
            UISceneController.Instance.TCPLoader(false);
		});
	}
	#endregion ▶ 

	/// <summary>
	/// A notice goes to one tab: fixType, or the expanded window's tab when fixType is ALL. With
	/// bEveryWhere it is copied to the first four types, COMMON, WHISPER, COUPLE and FAM, and
	/// GetAllChatTypeFilterList later collapses those copies.
	/// </summary>
	public void AddNotifyMsg(string msg, bool bEveryWhere = false, CHAT_TYPE fixType = CHAT_TYPE.ALL) {
		LogComponent newLog = null;
		int count = !bEveryWhere ? 1 : 4;
		for(int i = 0; i < count; i++) {
			newLog = new LogComponent( !bEveryWhere ? (fixType != CHAT_TYPE.ALL ? fixType : chatOrigin.nowChatType) : (CHAT_TYPE)i, string.Empty, msg, 0);
            chatLogList.Add( newLog );
		}

		// Only the last created copy is pushed to the visible log, and in the expanded window a
		// notice for a different tab than the one shown is not pushed at all.
		if(baseLog.gameObject.activeInHierarchy) {
			if( nowWindowMode == WINDOW_TYPE.MAIN_EXPEND && fixType != CHAT_TYPE.ALL ) {
				if(fixType != chatOrigin.nowChatType)	return;
			}

			baseLog.UpdateLog(newLog);
		}
	}

	/// <summary>
	/// The lazy pattern removes each tag up to the nearest '&gt;'; for example
	/// "&lt;b&gt;hi&lt;/b&gt;" becomes "hi", while a lone '&lt;' with no closing '&gt;' is kept.
	/// </summary>
	Regex richTextRegex = new Regex("<.*?>");

	private string RemoveInvalidString(string msg) {
		return richTextRegex.Replace(msg, string.Empty);
	}

	public partial class LogComponent
	{
		public CHAT_TYPE chatType;
		public WHISPER_TYPE whisperType = WHISPER_TYPE.NONE;
		public bool bCouple; // 부부채팅을 했는지 안했는지 판단하기 위한 플래그
		public string message;
		public string userNickname;

		public string nick_color;

		// Whisper line: the sender's nick colour index picks from NICK_COLOR_TAG.
		public LogComponent(WHISPER_TYPE pWhisperType, string pNick, string pMsg, uint pNickColor)
			: this(CHAT_TYPE.WHISPER, pNick, pMsg, pNickColor)
		{
			whisperType = pWhisperType;
		}

		// Couple line: the name is coloured by the sender's gender (COUPLE_COLOR_TAG: male, female).
		public LogComponent(bool pCouple, bool pSenderMale, WHISPER_TYPE pWhisperType, string pNick, string pMsg, uint pNickColor)
			: this(CHAT_TYPE.COUPLE, pNick, pMsg, pNickColor)
		{
			bCouple = pCouple;
			whisperType = pWhisperType;
			nick_color = COUPLE_COLOR_TAG[pSenderMale ? 0 : 1];
		}

		public LogComponent(CHAT_TYPE pChatType, string pNick, string pMsg, uint pNickColor)
		{
			chatType = pChatType;
			userNickname = pNick;
			message = pMsg;
			// A colour number at or past the length of NICK_COLOR_TAG falls back to index 0; for
			// example 20 gives the first tag.
			nick_color = NICK_COLOR_TAG[pNickColor < NICK_COLOR_TAG.Length ? pNickColor : 0];
		}
	}

    public enum WHISPER_TYPE : int
    {
        NONE,
        SEND,
        RECEIVE
    }
    public enum ChatViewType
    {
        Basic,
        GameRoom,
        DateRoom,
    }
    /// <summary>
    /// Chosen from the loaded page by CheckGameRoom; other code reads it through GetChatViewType.
    /// </summary>
    ChatViewType chatViewType = ChatViewType.Basic;
    public ChatViewType GetChatViewType() => chatViewType;
	#region UI 변화에 따른 제어
	/// <summary>
	/// The view type is set before the window layout so both follow the same page.
	/// </summary>
	public void OnChangePage( UISceneController.Page loadedPage)
	{
        CheckGameRoom(loadedPage);
        CheckWindowStatus(loadedPage);
	}

    void CheckGameRoom( UISceneController.Page loadedPage)
    {
        // The matching room, game room, tournament and NONE pages all count as GameRoom, the date
        // page as DateRoom, and any other page as Basic.
        switch ( loadedPage)
        {
            default:
                chatViewType = ChatViewType.Basic;
                break;                           
            case UISceneController.Page.MAIN_PAGE_MATCHINGROOM:
            case UISceneController.Page.MAIN_PAGE_GAMEROOM:
            case UISceneController.Page.MAIN_PAGE_TOURNAMENT:
            case UISceneController.Page.NONE:
                chatViewType = ChatViewType.GameRoom;
                break;
            case UISceneController.Page.MAIN_PAGE_DATE:
                chatViewType = ChatViewType.DateRoom;
                break;
        }
    }
	void CheckWindowStatus( UISceneController.Page currentPage )
	{
		// Each page either shows the small window with its own position and size or hides the
		// chat. The couple page keeps whatever expand type was set before, while the others set
		// MAIN_EXPEND. Tournament pages also close any open popup.
		switch( currentPage )
		{
		case UISceneController.Page.MAIN_PAGE_MATCHINGROOM :
		case UISceneController.Page.MAIN_PAGE_GAMEROOM : 
		case UISceneController.Page.MAIN_PAGE_DATE : 
			expandWindowType = WINDOW_TYPE.MAIN_EXPEND;
			ShowChatWindow( ChatRefer.WINDOW_TYPE.MAIN_SMALL, ChatWindowBase.AnchorAndPivot.LeftBottom, new Vector2(5f, 0f), new Vector2(426f, 181f) ); 
			break;
        case UISceneController.Page.MAIN_PAGE_COUPLE:
            ShowChatWindow( ChatRefer.WINDOW_TYPE.MAIN_SMALL, ChatWindowBase.AnchorAndPivot.LeftBottom, new Vector2( 13f, 30f ), new Vector2( 472f, 181f ) ); break;
		case UISceneController.Page.MAIN_PAGE_USER_TOURNAMENT:
		case UISceneController.Page.MAIN_PAGE_TOURNAMENT:
			{
				if(IsOpenPopup())
					ClosePopup();

				expandWindowType = WINDOW_TYPE.MAIN_EXPEND;
				HideChatWindow();
			}break;
		case UISceneController.Page.MAIN_PAGE_LOBBY : 
			expandWindowType = WINDOW_TYPE.MAIN_EXPEND;
			ShowChatWindow( ChatRefer.WINDOW_TYPE.MAIN_SMALL, ChatWindowBase.AnchorAndPivot.LeftBottom, new Vector2(11f, 34f), new Vector2(418f, 181f) ); 
			break;
		case UISceneController.Page.MAIN_DEFAULT:
			expandWindowType = WINDOW_TYPE.MAIN_EXPEND;
			ShowChatWindow( ChatRefer.WINDOW_TYPE.MAIN_SMALL, ChatWindowBase.AnchorAndPivot.LeftBottom, Vector2.zero, new Vector2(426f, 181f) ); 
			break;
		default : HideChatWindow(); break;
		}
	}
    #endregion
    #region ▶ [EqualChecker]
    /// <summary>
    /// The typed text has ban words replaced before it goes through the normal public send path,
    /// with its ban check and motion encoding.
    /// </summary>
    private void OnHotChatTextResult(string text)
    {
        string f_text = FilterHelper.ReplaceBanword(text, FilterHelper.FilterType.CHAT);
        SendChatToServer(true, f_text);
        SingletonWithMono<NPluginController>.Instance.HideKeyboard();
    }
    /// <summary>
    /// Opens the device keyboard with OnHotChatTextResult as the callback for the entered text.
    /// </summary>
    public void OpenHotChat()
    {
        SingletonWithMono<NPluginController>.Instance.ShowKeyboard(true
            , new NKeyboard.KeyBoardIputType[] { NKeyboard.KeyBoardIputType.ALPHA_ALL }
            , 30
            , NetTable.GetUITxt("common_taxt_null")
            , string.Empty
            , OnHotChatTextResult, null, null, null
        );
    }
    #endregion

    #region ▶ [ COUPLE STATE OBJECT ]
    /// <summary>
    /// Set from outside through SetMain_coupleState and null until then, which is why each use is
    /// guarded.
    /// </summary>
    GameObject mainObj_coupleState;

    public void SetMain_coupleState(GameObject pCoupleState)
    {
        mainObj_coupleState = pCoupleState;
    }
    #endregion
}
