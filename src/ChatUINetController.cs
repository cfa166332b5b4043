/*
 * Runs the chat channel connection as a state machine and relays chat traffic between the server
 * handler and the chat UI. SetTransition maps each transition to a ChatState through SetState.
 * Each STATE_ coroutine loops while currentState still equals its own state, and the connect
 * states poll Request_WhereAmI about every 3 seconds. OnReciveWhere routes each reply to a handler
 * that moves to CONNECT_MAIN or CONNECT_P2P, or asks to leave a room. Server callbacks queue
 * ChatParam entries in two queues, and two pump coroutines drain them into ChatRefer and speech
 * bubbles. Requests that expect a reply run under timeout coroutines that resend up to
 * NET_ERROR_MAXRETRY times, then offer a retry or quit dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

using GameLib;

public partial class ChatUINetController : GameLib.ControllerBase<ChatState>
{
	/// <summary>
	/// OnCoupleComplete, OnWeddingComplete and OnCoupleBreakComplete set this to true; nothing in
	/// this class sets it back to false.
	/// </summary>
	public static bool bWeddingOrCouple;
	private bool _bClickChatCoupleTab = false;

	//	클릭한 탭에 따라 데이터 갱신을 다르게 요청
	public bool bClickChatCoupleTab
	{
		// Read-once flag: the getter returns the stored value and clears it. After
		// RequestCoupleOn(true), the first read gives true and the second gives false.
		get { bool result = _bClickChatCoupleTab; _bClickChatCoupleTab = false; return result; }
		set { _bClickChatCoupleTab = value; }
	}

	/// <summary>
	/// 통신채널 라인에 접속된 상태인가?
	/// </summary>
	public bool isConnected = false;
	public bool IsConnected
	{
		// Connected means any state ordered after CONNECT_FIRE in the enum. Reordering ChatState
		// changes this result and the BEGIN_CONNECT gates below.
		get{ return currentState > ChatState.CONNECT_FIRE; }
	}

	/// <summary>
	/// Assigned in STATE_READY from NetUDPController.Instance.chatHandler; the request methods call
	/// it directly, so they rely on STATE_READY having run.
	/// </summary>
	private ChatNetHandler netHandler = null;
	/// <summary>
	/// Fetched with GetComponent from the same GameObject in STATE_READY.
	/// </summary>
	private ChatRefer chatUI = null;

	/// <summary>
	/// Built by casting the raw uint from the server in OnReciveWhere, so 0, 1 and 2 map to NO,
	/// Chanel and Room.
	/// </summary>
	public enum ChanelState { NO, Chanel, Room }

	public partial class ChatParam 
	{
		public ChatType chatType;
		public string nick;
		public uint nickColor;
		public uint chatCategory;
		/// <summary>
		/// Only one of emot and msg is shown; showTxt picks emot whenever it is non-empty.
		/// </summary>
		private string emot;
		private string msg;
		/// <summary>
		/// Holds extras that depend on the type, which the pumps read by position: the motion ID
		/// for Macro, the color and image index for SignBoard, and the result enum for WhisperTo
		/// and CoupleTo.
		/// </summary>
		public object[] param;

		/// <summary>
		/// Callers that pass string.Empty for emot, such as macro, sign board and notice, are
		/// treated as plain text.
		/// </summary>
		public bool IsEmot { get{ return !string.IsNullOrEmpty(emot); } }
		public string showTxt { get{ return IsEmot ? emot : msg; } }

		/// <summary>
		/// Main constructor; the shorter overloads set nickColor and chatCategory to 0 where they
		/// are not supplied.
		/// </summary>
		public ChatParam(ChatType pChatType, string pNick, uint pNickColor, uint pChatCategory, string pEmot, string pMsg, object[] pParam)
		{
			chatType = pChatType;
			nick = pNick;
			nickColor = pNickColor;
			chatCategory = pChatCategory;
			emot = pEmot;
			msg = pMsg;
			param = pParam;
		}

		public ChatParam(ChatType pChatType, string pNick, uint pNickColor, string pEmot, string pMsg, object[] pParam)
			: this(pChatType, pNick, pNickColor, 0, pEmot, pMsg, pParam) { }

		public ChatParam(ChatType pChatType, string pNick, string pEmot, string pMsg, object[] pParam)
			: this(pChatType, pNick, 0, 0, pEmot, pMsg, pParam) { }
	}

    public delegate void OnCallbackPeerRequestResult(long pToSeq, ChatNetHandler.PeerResult pResult);

    /// <summary>
    /// Broad and Macro entries go to messageQeue; the other types go to globalMessageQeue.
    /// </summary>
    public enum ChatType { Broad, WhisperFr, WhisperTo, Macro, SignBoard, Notice, CoupleFr, CoupleTo, FAM }

    /// <summary>
    /// Fed only after BEGIN_CONNECT has passed, and cleared on entry to ENFORCE_CONNECT and
    /// BEGIN_CONNECT. OnSendMsgUI drains it, and that pump starts only in CONNECT_MAIN and
    /// CONNECT_P2P.
    /// </summary>
    private Queue<ChatParam> messageQeue = new Queue<ChatParam>();
	/// <summary>
	/// Cleared in STATE_READY and drained by OnSendPermanetMsgUI, which STATE_READY starts, so
	/// whispers and notices flow even before a channel is joined.
	/// </summary>
	private Queue<ChatParam> globalMessageQeue = new Queue<ChatParam>();
	
	/// <summary>
	/// Nicknames from recent whispers, most recent first, kept by SetAddWishperLog.
	/// </summary>
	private Queue<string> whisperLogQeue = new Queue<string>();
	/// <summary>
	/// Returns a new list on each call, so callers cannot change the log.
	/// </summary>
	public List<string> GetWhisperLog { get{ return new List<string>(whisperLogQeue); } }

	/// <summary>
	/// Set when a connect state runs out of retries. While it is true, a newly started connect
	/// coroutine ends at once; the dialog retry and every SetTransition clear it.
	/// </summary>
	private bool isHold = false;
	/// <summary>
	/// The connect states wait in 0.5 second steps while this is true. This class only ever sets it
	/// to true (at start and on pause), so they stay parked until a caller clears it.
	/// </summary>
	public bool FirstHold = true;
	/// <summary>
	/// Counts WhereAmI attempts in the current connect state and is reset on each state entry.
	/// </summary>
	private int connect_accessAmount = 0;



	/// <summary>
	/// True while a channel list request is outstanding; the reply clears it and ends the
	/// DoFunCheckTimeOut loop.
	/// </summary>
	private bool isDoLogic = false;
	private int doAccAmount = 0;

	/// <summary>
	/// Shared by whisper and couple sends, so either reply clears it. Starting one send also resets
	/// the other's retry count.
	/// </summary>
	private bool isDoHideLogic = false;
    private int doHideAccAmount = 0;

	/// <summary>
	/// Used with prevMsg and prevTime to drop repeated whispers; OnChatReciveCouple also writes
	/// them.
	/// </summary>
	private string prevNick;
	private string prevMsg;
	private float prevTime;

	/// <summary>
	/// On resume, a live session beyond BEGIN_CONNECT (except P2P) whose main UDP link is no longer
	/// alive gets its keep-alive time zeroed. It is then forced back to CONNECT_FIRE to find its
	/// place again.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			FirstHold = true;
		}
		else
		{
			if (currentState > ChatState.BEGIN_CONNECT && currentState != ChatState.CONNECT_P2P)
			{
				if (GameLib.NetUDPController.Instance.mainHandler.isNetAlive == false)
				{
					netHandler.reciveKeepAliveTime = 0.0f;
					SetTransition(ChAT_TRANSITION.TO_DISCONNECT, true);
				}
			}
		}
	}

	/// <summary>
	/// Forces a reconnect check unless the active scene is the PVP combine stage or a PVE stage is
	/// running.
	/// </summary>
	public void SetFireCheck()
	{
		Scene activeScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
		if (activeScene.name == UISceneController.GetSceneName(UISceneController.Scene.PVPCombineStage) ||
		    GameLib.PVEHelper.CheckPVEStage())
			return;

		SetTransition(ChAT_TRANSITION.TO_DISCONNECT, true);
    }

    /// <summary>
    /// Every case clears isHold before SetState, so a transition also ends a stalled retry. A value
    /// not listed here changes no state.
    /// </summary>
    public void SetTransition(ChAT_TRANSITION pTransition, bool pForce = false)
	{
		isStateChanged = false;

		switch (pTransition)
		{
			case ChAT_TRANSITION.TO_PVP:
			{
				isHold = false;
				SetState(ChatState.CONNECT_P2P, pForce);
			}
			break;

			case ChAT_TRANSITION.TO_DISCONNECT:
			{
				isHold = false;
				SetState(ChatState.CONNECT_FIRE , pForce);
			}
			break;

			case ChAT_TRANSITION.TO_ENFORCE_CONNECT:
			{
				isHold = false;
				SetState(ChatState.ENFORCE_CONNECT, pForce);
			}
			break;

			case ChAT_TRANSITION.TO_BEGIN_CONNECT:
			{
				isHold = false;
				SetState(ChatState.BEGIN_CONNECT, pForce);
			}
			break;

			case ChAT_TRANSITION.TO_MAIN:
			{
				isHold = false;
				SetState(ChatState.CONNECT_MAIN, pForce);
			}
			break;
		}
	}

	/// <summary>
	/// The waits only happen when not yet connected. They step one frame at a time until the main
	/// UDP link is enabled and its change is complete, with no time limit.
	/// </summary>
	protected IEnumerator STATE_READY()
	{
		if(IsConnected == false)
		{
			while(GameLib.NetUDPController.Instance.isMainEnabled == false)
			{
				yield return WaitSecond.EndOfFrame;
			}

			//	엔포스 리스너와 겹친다. 끈다아~
			while(GameLib.NetUDPController.Instance.isChangeComplete == false)
			{
				yield return WaitSecond.EndOfFrame;
			}

			if(netHandler == null)
				netHandler = GameLib.NetUDPController.Instance.chatHandler;

			//UI 컨트롤러 선할당
			if(chatUI == null)
				chatUI = GetComponent<ChatRefer>();
		}

		//글로벌 메시지큐 버린다.
		globalMessageQeue.Clear();

		// The global pump starts before the first connect attempt, so notices and whispers are
		// shown during connection.
		StartCoroutine("OnSendPermanetMsgUI");

		//시작은 죽은 상태
		SetTransition(ChAT_TRANSITION.TO_BEGIN_CONNECT);
	}

	/// <summary>
	/// Polls where the server has placed this client. For example, with NET_ERROR_MAXRETRY at 3,
	/// attempts 1 to 3 each send WhereAmI and wait 3 seconds; attempt 4 stops and shows the dialog.
	/// </summary>
	protected IEnumerator STATE_CONNECT_FIRE()
	{
		if(isHold)
		{
			yield break;
		}

		// Parked here until FirstHold is cleared, so no retry is counted while the app is held.
		while(FirstHold)
		{
			yield return WaitSecond.Get(0.5f);
		}

		connect_accessAmount = 0;

		// Ends when an OnReciveWhere reply causes a transition away from CONNECT_FIRE.
		while(currentState == ChatState.CONNECT_FIRE)
		{
			if(PVEHelper.CheckPVEStage() == false)
			if(UISceneController.Instance.compLoader.IsShowing(PreventLoader.Type.UDP) == false)
				UISceneController.Instance.UDPLoader(true);

			yield return WaitSecond.EndOfFrame;

			connect_accessAmount++;
			if(connect_accessAmount > BuildConfiguration.NET_ERROR_MAXRETRY)
			{	
				isHold = true;
				UISceneController.Instance.UDPLoader(false);

				// OK clears isHold and forces CONNECT_FIRE again with a fresh count; cancel quits
				// the application.
				ShowMsgSelectAble(NetTable.GetSystemTxt("ERROR_NET_SOCKET_TIMEOUT"),
					delegate() { 
						isHold = false;
						SetTransition(ChAT_TRANSITION.TO_DISCONNECT, true); 
					},
					delegate() { Application.Quit(); });

				yield break;
			}

			GameLib.NetUDPController.Instance.chatHandler.Request_WhereAmI();

			float accessTime = 0;
			// Uses unscaled time so a paused time scale still lets the 3 second wait run out.
			while(accessTime < 3.0f)
			{
				accessTime += Time.unscaledDeltaTime;

				yield return WaitSecond.EndOfFrame;
			}
		}
	}

	/// <summary>
	/// Same polling as CONNECT_FIRE, but first drops queued chat and asks for forced entry to the
	/// channel the UI currently shows.
	/// </summary>
	protected IEnumerator STATE_ENFORCE_CONNECT()
	{
		if(isHold)
		{
			yield break;
		}

		while(FirstHold)
		{
			yield return WaitSecond.Get(0.5f);
		}

		connect_accessAmount = 0;
		messageQeue.Clear();

		OnChatRequestChangeChanel(UISceneController.Instance.chatRefer.GetNowPublicChannel(), true);

		while(currentState == ChatState.ENFORCE_CONNECT)
		{
			//	초기 세팅이 끝나기 전에는 강제 전환중
			//	로더가 있다면 패스한다.
			if(PVEHelper.CheckPVEStage() == false)
			if(UISceneController.Instance.compLoader.IsShowing(PreventLoader.Type.UDP) == false)
				UISceneController.Instance.UDPLoader(true);

			yield return WaitSecond.EndOfFrame;

			connect_accessAmount++;
			if(connect_accessAmount > BuildConfiguration.NET_ERROR_MAXRETRY)
			{	
				isHold = true;
				UISceneController.Instance.UDPLoader(false);

				ShowMsgSelectAble(NetTable.GetSystemTxt("ERROR_NET_SOCKET_TIMEOUT"),
					delegate()
					{
						isHold = false;
						SetTransition(ChAT_TRANSITION.TO_ENFORCE_CONNECT, true);
					},
					delegate() { Application.Quit(); });

				yield break;
			}

			GameLib.NetUDPController.Instance.chatHandler.Request_WhereAmI();

			float accessTime = 0;
			while(accessTime < 3.0f)
			{
				accessTime += Time.unscaledDeltaTime;

				yield return WaitSecond.EndOfFrame;
			}
		}
	}

	/// <summary>
	/// Asks for normal entry to channel 0 and then polls. The loader is shown only by
	/// OnChatRequestChangeChanel, not inside this loop.
	/// </summary>
	protected IEnumerator STATE_BEGIN_CONNECT()
	{
		if(isHold)
		{
			yield break;
		}

		while(FirstHold)
		{
			yield return WaitSecond.Get(0.5f);
		}

		connect_accessAmount = 0;
		messageQeue.Clear();
		// The enter result arrives in OnReciveEnterToChanel, but the state changes only through
		// the WhereAmI replies.
		OnChatRequestChangeChanel(0);

		while(currentState == ChatState.BEGIN_CONNECT)
		{
			yield return WaitSecond.EndOfFrame;

			connect_accessAmount++;
			if(connect_accessAmount > BuildConfiguration.NET_ERROR_MAXRETRY)
			{	
				isHold = true;
				UISceneController.Instance.UDPLoader(false);

				ShowMsgSelectAble(NetTable.GetSystemTxt("ERROR_NET_SOCKET_TIMEOUT"),
					delegate()
					{
						isHold = false;
						SetTransition(ChAT_TRANSITION.TO_BEGIN_CONNECT, true); 
					},

					delegate() { Application.Quit(); });

				yield break;
			}

			GameLib.NetUDPController.Instance.chatHandler.Request_WhereAmI();

			float accessTime = 0;
			while(accessTime < 3.0f)
			{
				accessTime += Time.unscaledDeltaTime;

				yield return WaitSecond.EndOfFrame;
			}
		}
	}



	
	/// <summary>
	/// Stopping by name before starting keeps a single OnSendMsgUI pump running across repeated
	/// entries to this state.
	/// </summary>
	protected IEnumerator STATE_CONNECT_MAIN()
	{
		StopCoroutine("OnSendMsgUI");
		StartCoroutine("OnSendMsgUI");

		while(currentState == ChatState.CONNECT_MAIN)
		{
			yield return WaitSecond.EndOfFrame;
		}
	}

	protected IEnumerator STATE_CONNECT_P2P()
	{
		StopCoroutine("OnSendMsgUI");
		StartCoroutine("OnSendMsgUI");
		// Needs chatUI, so STATE_READY must have run first.
		chatUI.UpdateChannelEnterState(ChatNetHandler.EnterResult.CLEAR);

		while(currentState == ChatState.CONNECT_P2P)
		{
			yield return WaitSecond.EndOfFrame;
		}
	}

	/// <summary>
	/// Each timeout retries by starting a fresh coroutine that sends the request again. doAccAmount
	/// is reset by the caller and by the dialog retry, so the retry limit counts across restarts.
	/// </summary>
	private IEnumerator DoFunCheckTimeOut(System.Action pFunRequest)
	{
		UISceneController.Instance.UDPLoader(true);
		float mTime = 0.0f;
		// The request is sent at once; each replacement coroutine started on timeout sends it
		// again.
		pFunRequest();

		while(isDoLogic)
		{
			// Time.deltaTime is scaled, so a time scale of 0 stops this count.
			mTime += Time.deltaTime;

			if(mTime > GameLib.BuildConfiguration.TIMEOUT_LIMIT)
			{	
				// With NET_ERROR_MAXRETRY at 3, the request is sent 4 times (the first try plus 3
				// retries) before the dialog appears. The dialog's OK resets the count for another
				// 4 sends.
				if(doAccAmount < GameLib.BuildConfiguration.NET_ERROR_MAXRETRY)
				{
					doAccAmount++;
					StartCoroutine(DoFunCheckTimeOut(pFunRequest));
				}
				else
				{
					UISceneController.Instance.UDPLoader(false);
					ShowMsgSelectAble(NetTable.GetSystemTxt("ERROR_NET_SOCKET_TIMEOUT"),
					delegate()
					{
						doAccAmount = 0;
						StartCoroutine(DoFunCheckTimeOut(pFunRequest));
					},

					delegate() { Application.Quit(); });
				}

				yield break;
			}

			yield return WaitSecond.EndOfFrame;
		}

		// Reached only when the reply cleared isDoLogic; a timed-out instance leaves the loader to
		// its replacement.
		UISceneController.Instance.UDPLoader(false);
	}

	/// <summary>
	/// Same retry scheme as DoFunCheckTimeOut but without the loader, so whisper and couple sends
	/// do not block the screen.
	/// </summary>
	private IEnumerator DoHideFuncCheckTimeOut(System.Action pFunRequest)
	{
		float mTime = 0.0f;
		pFunRequest();

		while(isDoHideLogic)
		{
			mTime += Time.deltaTime;

			if(mTime > GameLib.BuildConfiguration.TIMEOUT_LIMIT)
			{	
				if(doHideAccAmount < GameLib.BuildConfiguration.NET_ERROR_MAXRETRY)
				{
					doHideAccAmount++;
					StartCoroutine(DoHideFuncCheckTimeOut(pFunRequest));
				}
				else
				{
					ShowMsgSelectAble(NetTable.GetSystemTxt("ERROR_NET_SOCKET_TIMEOUT"),
					delegate()
					{
						doHideAccAmount = 0;
						StartCoroutine(DoHideFuncCheckTimeOut(pFunRequest));
					},

					delegate() { Application.Quit(); });
				}

				yield break;
			}

			yield return WaitSecond.EndOfFrame;
		}
	}



////////////////	각종 이벤트 콜백 다루는 곳.
	public void OnReciveWhere(uint pState, int pNumber)
	{
		ChatUINetController.ChanelState state = (ChatUINetController.ChanelState)pState;

		if(currentState == ChatState.CONNECT_FIRE)
		{
			OnResultConnectFireCheck(state, pNumber);
			return;
		}

		if(currentState == ChatState.BEGIN_CONNECT || currentState == ChatState.ENFORCE_CONNECT)
		{
			OnResultBeginConnectWhere(state, pNumber);
			return;
		}
	}

	/// <summary>
	/// NO forces channel entry. Chanel goes to CONNECT_MAIN on that channel. Room goes to P2P only
	/// if the player is in, or heading to, the PVP combine stage, or is on a game room or date
	/// page; otherwise it asks to leave the room.
	/// </summary>
	private void OnResultConnectFireCheck(ChatUINetController.ChanelState pState, int pNumber)
	{
		switch (pState)
		{
			case ChatUINetController.ChanelState.NO:
			{
				SetTransition(ChAT_TRANSITION.TO_ENFORCE_CONNECT);
				break;
			}

			case ChatUINetController.ChanelState.Room:
			{
				// PVP 콤바인 로비
				Scene currentScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
				string sceneName = currentScene.name;
				string combineStage = UISceneController.GetSceneName(UISceneController.Scene.PVPCombineStage);

				if(combineStage.Equals(sceneName))
				{
					UISceneController.Instance.UDPLoader(false);
					SetTransition(ChAT_TRANSITION.TO_PVP);
					return;
				}
				
				// Covers a scene load in progress: no current page yet, but the target is the
				// combine stage.
				if(UISceneController.Instance.current == null &&
				   UISceneController.Instance.MoveToScne == UISceneController.Scene.PVPCombineStage)
				{
					UISceneController.Instance.UDPLoader(false);
					SetTransition(ChAT_TRANSITION.TO_PVP);
					return;
				}
				
				if (UISceneController.Instance.current == null ||
				    !UISceneController.Instance.current.DEFINE_PAGE.ContainEqualss(UISceneController.Page.MAIN_PAGE_GAMEROOM, 
				                                                                   UISceneController.Page.MAIN_PAGE_DATE))	
				{
					// 다른방에 있을경우 이전방으로 나가기
					GameLib.NetUDPController.Instance.chatHandler.Request_ExitRoom();
					// After the exit request the state stays CONNECT_FIRE, so the next WhereAmI
					// poll checks again.
					break;
				}
				

				UISceneController.Instance.UDPLoader(false);
				SetTransition(ChAT_TRANSITION.TO_PVP);
					
				break;
			}
			case ChatUINetController.ChanelState.Chanel:
			{
				UISceneController.Instance.UDPLoader(false);
				SetTransition(ChAT_TRANSITION.TO_MAIN);
				chatUI.ChangePublicChannel(pNumber);

			   break;
			}
		}
	}

	/// <summary>
	/// A NO answer is not handled here, so polling goes on. Unlike the fire check, a null current
	/// page goes straight to P2P instead of leaving the room.
	/// </summary>
	private void OnResultBeginConnectWhere(ChatUINetController.ChanelState pState, int pNumber)
	{
		switch (pState)
		{
			case ChatUINetController.ChanelState.Room:
			{
				if(UISceneController.Instance.current != null &&
				   !UISceneController.Instance.current.DEFINE_PAGE.ContainEqualss(UISceneController.Page.MAIN_PAGE_GAMEROOM, 
																				  UISceneController.Page.MAIN_PAGE_DATE)) // 게임룸이 아닐경우
				{
					GameLib.NetUDPController.Instance.chatHandler.Request_ExitRoom();
				}
				else
				{
					SetTransition(ChAT_TRANSITION.TO_PVP);
					UISceneController.Instance.UDPLoader(false);
				}
				break;
			}

			case ChatUINetController.ChanelState.Chanel:
			{
				UISceneController.Instance.UDPLoader(false);
				SetTransition(ChAT_TRANSITION.TO_MAIN);
				chatUI.ChangePublicChannel(pNumber);
				break;
			}
		}
	}

	/// <summary>
	/// The UDP loader is skipped in PVE stages and is not shown twice.
	/// </summary>
	public void OnChatRequestChangeChanel(int pChanelNum = 0, bool pEnforce = false )
	{
		if(PVEHelper.CheckPVEStage() == false)
		{
			if(UISceneController.Instance.compLoader.IsShowing(PreventLoader.Type.UDP) == false)
				UISceneController.Instance.UDPLoader(true);
		}
			


		if( pEnforce == true )
			netHandler.Request_EnforceToChannel(pChanelNum);
		else
			netHandler.Request_EnterToChannel(pChanelNum);
	}
	
	/// <summary>
	/// Only ALREADY_ENTER_ROOM changes state here. CLEAR just switches the UI channel and leaves
	/// the transition to the WhereAmI reply. The failure results only hide the loader and let the
	/// UI report the reason.
	/// </summary>
	public void OnReciveEnterToChanel(ChatNetHandler.EnterResult pResult, int pChanelNum)
	{
		switch (pResult)
		{
			case ChatNetHandler.EnterResult.ALREADY_ENTER_ROOM:
			{
				// With no current page, the player cannot be on a game room page, so the room is
				// left.
				if(UISceneController.Instance.current == null)
				{
					GameLib.NetUDPController.Instance.chatHandler.Request_ExitRoom();
				}
				else 
				if(!UISceneController.Instance.current.DEFINE_PAGE.ContainEqualss(UISceneController.Page.MAIN_PAGE_GAMEROOM, UISceneController.Page.MAIN_PAGE_DATE)) // 게임룸이 아닐경우
				{
					GameLib.NetUDPController.Instance.chatHandler.Request_ExitRoom();
				}
				else
				{
					// 전장에서 채널로 이미접속일 경우 이고 로비 또는 친구방일 경우 채널 state로 이동
					UISceneController.Instance.UDPLoader(false);
					SetTransition(ChAT_TRANSITION.TO_MAIN);
					chatUI.ChangePublicChannel(pChanelNum);
				}
				break;
			}
			case ChatNetHandler.EnterResult.CLEAR:
			{
				UISceneController.Instance.UDPLoader(false);
				chatUI.ChangePublicChannel(pChanelNum);
				break;
			}

			case ChatNetHandler.EnterResult.NO_EXIST_EMPTYCHANEL:// 채팅방이 꽉 찼거나 입장요청한 채널이 없을 경우
			case ChatNetHandler.EnterResult.FULL_CHANNEL:// 채팅방이 꽉 찼거나 입장요청한 채널이 없을 경우
			case ChatNetHandler.EnterResult.NO_EXIST_CHANEL:// 채팅방이 꽉 찼거나 입장요청한 채널이 없을 경우
			{
				UISceneController.Instance.UDPLoader(false);
				chatUI.FailToChangeChannel(pResult);
				break;
			}
		}
	}


	public void OnChatRequestChanelList()
	{
		// Before BEGIN_CONNECT has been passed, requests are ignored rather than queued, so nothing
		// reaches the server before a channel is known.
		if(currentState <= ChatState.BEGIN_CONNECT)
		{
			return;
		}

		// Set before StartCoroutine because the coroutine runs up to its first yield inside that
		// call and checks isDoLogic there.
		isDoLogic = true;
		doAccAmount = 0;

		StartCoroutine(DoFunCheckTimeOut(delegate()
		{
			netHandler.Request_ChanelList();	
		}));
	}

	/// <summary>
	/// Only clears isDoLogic, which ends the timeout loop and hides the loader.
	/// </summary>
	public void OnChatReciveChanelList(int pMaxChanel, List<int> pJoinAbleChanel)
	{
		isDoLogic = false;
	}

	public void OnChatRequestSendBroadMsg(bool pIsTxtOnly, string pMsg)
	{
		if(currentState <= ChatState.BEGIN_CONNECT)
		{
			return;
		}
		netHandler.Request_SendMsg(pIsTxtOnly, pMsg);
	}

	/// <summary>
	/// Broadcasts that arrive before BEGIN_CONNECT has passed are dropped, not held.
	/// </summary>
	public void OnChatReciveMsg(string pNick, string pEmot, string pMsg, uint pNickColor, uint pChatCate)
	{
		if(currentState <= ChatState.BEGIN_CONNECT)
		{
			return;
		}

		messageQeue.Enqueue(new ChatParam(ChatType.Broad, pNick, pNickColor, pChatCate, pEmot, pMsg, null));
	}

	public void OnChatRequestMacro(string pMotionID, string pMsg)
	{	
		if(currentState <= ChatState.BEGIN_CONNECT)
		{
			return;
		}
		netHandler.Request_SendPvpMsg(pMotionID, pMsg);
	}

	public void OnChatReciveMacro(string pNick, string pMotionID, string pMsg, uint pNickColor, uint pChatCate)
	{
		// A macro always shows a speech bubble, but it is added to the chat list only after
		// BEGIN_CONNECT.
		if (currentState > ChatState.BEGIN_CONNECT)
		{
			messageQeue.Enqueue(new ChatParam(ChatType.Macro, pNick, pNickColor, pChatCate, string.Empty, pMsg, new object[] { pMotionID }));
		}

		BroadCastByChat(pNick, pMsg);
	}
	
	public void OnFamChatRequest(bool pIsTxtOnly, string pMsg)
	{
		if (currentState <= ChatState.BEGIN_CONNECT)
		{
			return;
		}

		netHandler.Request_SendFamMsg(pIsTxtOnly, pMsg);
	}

	/// <summary>
	/// Queued on the global queue, but still dropped before BEGIN_CONNECT has passed.
	/// </summary>
	public void OnFamChatRecive(string pNick, string emot, string pMsg, uint pNickColor)
	{
		if(currentState <= ChatState.BEGIN_CONNECT)
		{
			return;
		}

		globalMessageQeue.Enqueue(new ChatParam(ChatType.FAM, pNick, pNickColor, emot, pMsg, null));
	}

	/// <summary>
	/// No state gate: sign boards and notices are queued in any state.
	/// </summary>
	public void OnChatReciveSignBoard(string pNick, string pMsg, int pColorIdx, int pImageIdx)
	{
		globalMessageQeue.Enqueue(new ChatParam(ChatType.SignBoard, pNick, 0, string.Empty, pMsg, new object[] { pColorIdx, pImageIdx }));
	}

	public void OnChatReciveNotice(string pMsg)
	{
		globalMessageQeue.Enqueue(new ChatParam(ChatType.Notice, "GM", 0, string.Empty, pMsg, null));
	}

	public void OnChatReceiveNoticeKey(string pKey)
	{
		// The key is looked up when the notice arrives, not when it is shown.
		globalMessageQeue.Enqueue(new ChatParam(ChatType.Notice, "GM", 0, string.Empty, NetTable.GetUITxt(pKey), null));
	}

	/// <summary>
	/// Uses &lt; rather than &lt;=, so whispers may be sent while still in BEGIN_CONNECT, unlike
	/// broadcasts.
	/// </summary>
	public void OnChatRequestSendWhisperMsg(string pNick, bool pIsTxtOnly, string pMsg)
	{
		if(currentState < ChatState.BEGIN_CONNECT)
		{
			return;
		}

		isDoHideLogic = true;
		doHideAccAmount = 0;

		StartCoroutine(DoHideFuncCheckTimeOut(delegate()
		{
			netHandler.Request_SendWhisperMsg(pNick, pIsTxtOnly, pMsg);
		}));
	}

	public void OnChatReciveResultWhisper(ChatNetHandler.WhisperResult pResult, string toNick, string pEmot, string pMsg, uint pNickColor)
	{
		if(currentState < ChatState.BEGIN_CONNECT)
		{
			return;
		}

		isDoHideLogic = false;
		// The result enum rides in param[0] and is cast back in OnSendPermanetMsgUI.
		globalMessageQeue.Enqueue(new ChatParam(ChatType.WhisperTo, toNick, pNickColor, pEmot, pMsg, new object [] { pResult }));
		SetAddWishperLog(toNick);
	}

	public void OnChatReciveWhisper(string pFrNick, string pEmot, string pMsg, uint pNickColor)
	{
		if(currentState < ChatState.BEGIN_CONNECT)
			return;

		// Drops a repeat within 0.5 seconds: the same nick and text at 10.0s and 10.3s shows once,
		// but a third at 10.6s shows again.
		if(prevNick == pFrNick && prevMsg == pMsg && Time.time - prevTime < 0.5f)
			return;

		prevNick = pFrNick;
		prevMsg = pMsg;
		prevTime = Time.time;
		globalMessageQeue.Enqueue(new ChatParam(ChatType.WhisperFr, pFrNick, pNickColor, pEmot, pMsg, null));
		SetAddWishperLog(pFrNick);
	}

	public void RequestCoupleOn(bool bClickTab = false)
	{
		netHandler.Request_CoupleIsOn();
		// Set after the request is sent, for the reply handling to read once.
		bClickChatCoupleTab = bClickTab;
	}

	private Action<ChatNetHandler.CoupleOnState> coupleIsOnCallback;

	public void SetIsOnListenner(Action<ChatNetHandler.CoupleOnState> pcallback)
	{
		coupleIsOnCallback = pcallback;
	}

	public void ClearOnListenner()
	{
		coupleIsOnCallback = null;
	}

	public void OnCoupleIsOnResult(ChatNetHandler.CoupleOnState pResult)
	{
        // The callback fires only when the server agrees with the local couple_seq: a couple state
        // other than NO_COUPLE when the seq is positive, or NO_COUPLE when it is 0 or less. The UI
        // is updated either way.
        bool bActiveMsgPoin = (GameLib.NetManager.user.couple_seq > 0 && pResult != ChatNetHandler.CoupleOnState.NO_COUPLE) ||
                              (GameLib.NetManager.user.couple_seq <= 0 && pResult == ChatNetHandler.CoupleOnState.NO_COUPLE);

        if (coupleIsOnCallback != null && bActiveMsgPoin)
		    coupleIsOnCallback.Invoke(pResult);

		chatUI.SetCoupleOnState(pResult);
	}

	public void OnCoupleConnectionNotice()
	{
		// The notice needs a partner record with a seq of 0 or more and a non-empty nickname.
		if (GameLib.NetManager.coupleUser == null)
			return;
		
		if(GameLib.NetManager.coupleUser.user_seq < 0)
			return;

		if(string.IsNullOrEmpty(GameLib.NetManager.coupleUser.nickname))
			return;

		UISceneController.Instance.AddNotice(string.Format(NetTable.GetUITxt("chatting_input_couple"), GameLib.NetManager.coupleUser.nickname));
	}

	public void OnChatRequestSendCoupleMsg(bool pIsTxtOnly, string pMsg)
	{
		if(currentState < ChatState.BEGIN_CONNECT)
		{
			return;
		}

		// Shares isDoHideLogic and doHideAccAmount with whisper sends.
		isDoHideLogic = true;
		doHideAccAmount = 0;

		StartCoroutine(DoHideFuncCheckTimeOut(delegate()
		{
			netHandler.Request_CoupleSendMsg(pIsTxtOnly, pMsg);
		}));
	}	

	public void OnChatRequestSendCoupleBreak(long pSeq)
	{
		netHandler.Request_CoupleBreakSendMsg(pSeq);
	}

	public void OnChatReciveResultCouple(ChatNetHandler.CoupleSendResult pResult, string toNick, string pEmot, string pMsg)
	{
		if(currentState < ChatState.BEGIN_CONNECT)
		{
			return;
		}

		isDoHideLogic = false;
		globalMessageQeue.Enqueue(new ChatParam(ChatType.CoupleTo, toNick, pEmot, pMsg, new object [] { pResult }));
	}

	public void OnChatReciveCouple(string pFrNick, string pEmot, string pMsg)
	{
		if(currentState < ChatState.BEGIN_CONNECT)
			return;
		
		// Whispers get no duplicate check here, but these fields are updated, so an identical
		// whisper from the same nick within 0.5 seconds is dropped.
		prevNick = pFrNick;
		prevMsg = pMsg;
		prevTime = Time.time;
		globalMessageQeue.Enqueue(new ChatParam(ChatType.CoupleFr, pFrNick, pEmot, pMsg, null));
	}

	public void RequestPeerRegister(long pToSeq) { netHandler.Request_PeerRegister(pToSeq); }

	OnCallbackPeerRequestResult onPeerRequestResultCallback;

	/// <summary>
	/// Holds a single listener; each call replaces the previous one.
	/// </summary>
	public void SetListenner(OnCallbackPeerRequestResult pCallback) { onPeerRequestResultCallback = pCallback; }

	public void OnPeerFollowResult(long pToSeq, ChatNetHandler.PeerResult pResult)
	{
		if(onPeerRequestResultCallback != null)
			onPeerRequestResultCallback.Invoke(pToSeq, pResult);
	}

	public void OnPeerRequestedOtherPlayer(long pToSeq, string pFrNick, string pToNick)
	{
		// Shows the other party's name: if the local nickname equals pFrNick, pToNick is used,
		// otherwise pFrNick.
		string messageRuselt = 
			string.Format(NetTable.GetUITxt("friend_alarm_friendrequest"), GameLib.NetManager.user.nickname.Equals(pFrNick) ? pToNick : pFrNick);
		
		UISceneController.Instance.AddNotice(messageRuselt);
	}

	public void OnPeerComplete(long pToSeq, string pFrNick, string pToNick)
	{
		string messageRuselt = 
			string.Format(NetTable.GetUITxt("friend_alarm_friendcomplete"), GameLib.NetManager.user.nickname.Equals(pFrNick) ? pToNick : pFrNick);
		
		UISceneController.Instance.AddNotice(messageRuselt);
	}

	public void RequestCouple(long pSeq) { netHandler.Request_Couple(pSeq); }

	public void OnCoupleRequestedOtherPlayer(long pToSeq, string pFrNick, string pToNick)
	{
		string messageRuselt = 
			string.Format(NetTable.GetUITxt("pvp_ingame_couple_request"), GameLib.NetManager.user.nickname.Equals(pFrNick) ? pToNick : pFrNick);
		
		UISceneController.Instance.AddNotice(messageRuselt);
	}

	public void OnCoupleComplete(long pSeq1, long pSeq2, string pFrNick, string pToNick)
	{
		bWeddingOrCouple = true;

		string messageRuselt = 
			string.Format(NetTable.GetUITxt("pvp_ingame_couple_achieve"), GameLib.NetManager.user.nickname.Equals(pFrNick) ? pToNick : pFrNick);
		
		UISceneController.Instance.AddNotice(messageRuselt);

		// The partner is whichever seq is not the local user's. With a local seq of 7, pSeq1 of 7
		// and pSeq2 of 9, both fields become 9.
		GameLib.NetManager.coupleUser.user_seq = GameLib.NetManager.user.couple_seq = 
			pSeq1.Equals(GameLib.NetManager.user.user_seq) ? pSeq2 : pSeq1;

		CustomEventManager.DispatchEvent(CustomEvt.BE_COUPLE);
	}

	public void OnWeddingComplete(long pSeq1, long pSeq2, string pNick1, string pNick2)
	{
		// If neither seq matches the local user, the couple fields stay unchanged, but the notice
		// and event still go out.
		if(pSeq1 == GameLib.NetManager.user.user_seq)
		{
			GameLib.NetManager.coupleUser.user_seq = GameLib.NetManager.user.couple_seq = pSeq2;
		}
		else if(pSeq2 == GameLib.NetManager.user.user_seq)
		{
			GameLib.NetManager.coupleUser.user_seq = GameLib.NetManager.user.couple_seq = pSeq1;
		}

		bWeddingOrCouple = true;
		
		string messageRuselt = 
			string.Format(NetTable.GetUITxt("chatting_input_wedding"), pNick1, pNick2);
		
		chatUI.AddNotifyMsg(messageRuselt, false, ChatRefer.CHAT_TYPE.COMMON);

		CustomEventManager.DispatchEvent(CustomEvt.BE_COUPLE);
	}

	public void OnCoupleBreakComplete() 
	{
		bWeddingOrCouple = true;
		GameLib.NetManager.IsNeedCostumeRefresh = true;
	}

	public void OnReciveNice(long pToSeq, ChatNetHandler.NiceResult pResult)
	{
		CustomEventManager.DispatchEvent(CustomEvt.BE_NICE, pToSeq, pResult);
	}


	public void OnReceiveTournamentNotice(uint pNum, string pType, string pTeam, uint pRound, short pMinutes)
	{
		if(GameLib.NetManager.IsOpenGmTournament() == false)
			CustomEventManager.DispatchEvent(CustomEvt.UPDATE_BADGE_OBJECT);

		string message = string.Empty;
		// A round of 5 selects the notice with minutes; any other round selects the score notice
		// with the round text.
		bool isScore = !pRound.Equals(5);

		string type = GameLib.TournamentHelper.GetTournamentTypeToString(pType);
		string team = GameLib.TournamentHelper.GetTeamToString(pTeam);
		
		message = isScore ? 
			String.Format(NetTable.GetUITxt("gm_tournament_notice_score"), pNum, type, team, GameLib.TournamentHelper.GetRoundToString((int)pRound)) :
			String.Format(NetTable.GetUITxt("gm_tournament_notice"), pNum, type, team, pMinutes);

		UISceneController.Instance.AddNotice(message);
	}

	public void OnReceiveUserTournamentStartNotice(string pTournamentName, bool bForceStart)
	{
		string message = string.Format(NetTable.GetUITxt("user_tournament_information_53"), pTournamentName);
		UISceneController.Instance.AddNotice(message);

		if(bForceStart)
		{
			CustomEventManager.DispatchEvent(CustomEvt.REFRESH_TOURNAMENT);
		}
	}

	public void OnReceiveTournamnetMessage(string pTeam)
	{
		string message = string.Empty;

		if(UISceneController.Instance.CurPage == UISceneController.Page.MAIN_PAGE_TOURNAMENT)
		{
			// The text key is built from 12 plus the team enum value. A value of 1 gives
			// gm_tournament_information_13_00. TeamType.s is passed to ConvertEnum with the team
			// string.
			message = NetTable.GetUITxt ("gm_tournament_information_"
				+ (12 + (int)GameUtil.ConvertEnum<GameLib.TournamentHelper.TeamType>(pTeam, GameLib.TournamentHelper.TeamType.s))
				+ "_00");

			UISceneController.Instance.AddNotice(message);
		}
	}

	public void OnReceiveWorldTournamentNotice(uint pNum, string pType, string pTeam, uint pRound, short pMinutes)
	{
		if(GameLib.NetManager.IsOpenWorldTournament() == false)
			CustomEventManager.DispatchEvent(CustomEvt.UPDATE_BADGE_OBJECT);

		string message = string.Empty;
		bool isScore = !pRound.Equals(5);
		
		string type = GameLib.TournamentHelper.GetTournamentTypeToString(pType);
		string team = GameLib.TournamentHelper.GetTeamToString(pTeam);
		
		message = isScore ? 
			String.Format(NetTable.GetUITxt("word_tournament_notice_score"), pNum, type, team, GameLib.TournamentHelper.GetRoundToString((int)pRound)) :
			String.Format(NetTable.GetUITxt("word_tournament_notice"), pNum, type, team, pMinutes);

		UISceneController.Instance.AddNotice(message);
	}

	/// <summary>
	/// Shows at most one message every 0.5 seconds and checks every frame while the queue is empty.
	/// A macro's speech bubble was already shown on arrival, so here it only reaches the chat list.
	/// </summary>
	IEnumerator OnSendMsgUI()
	{
		ChatParam msg;
		ChatType type;
		while (true)
		{
			//메시지큐가 있으면ㅂ처리
			if (messageQeue.Count > 0)
			{
				msg = messageQeue.Dequeue();
				type = msg.chatType;
				switch (type)
				{
					case ChatType.Broad:
					{
						if (msg.IsEmot)
						{
							BroadCastByEmoticon(msg.nick, msg.showTxt);
						}
						else
						{
							BroadCastByChat(msg.nick, msg.showTxt);
						}

						chatUI.ReceiveChatFromServer(msg.IsEmot, msg.nick, msg.showTxt, msg.chatCategory, msg.nickColor);
						break;
					}

					case ChatType.Macro:
					{
						chatUI.ReceiveMotionMacroFromServer(msg.nick, (string)msg.param[0], msg.showTxt, msg.chatCategory, msg.nickColor);
						break;
					}
				}

				yield return WaitSecond.Get(0.5f);
			}
			else
			{
				yield return WaitSecond.EndOfFrame;
			}
		}
	}

	/// <summary>
	/// Same pacing as OnSendMsgUI. A type not listed here is dropped but still costs the 0.5 second
	/// wait.
	/// </summary>
	IEnumerator OnSendPermanetMsgUI()
	{
		ChatParam msg;
		ChatType type;
		while (true)
		{
			//글로벌 메시지 처리
			if (globalMessageQeue.Count > 0)
			{
				msg = globalMessageQeue.Dequeue();
				type = msg.chatType;
				switch (type)
				{
					case ChatType.WhisperFr:
					{
						if (msg.IsEmot)
						{
							BroadCastByEmoticon(msg.nick, msg.showTxt);
						}
						else
						{
							BroadCastByChat(msg.nick, msg.showTxt);
						}
						chatUI.ReceiveWhisperFromServer(msg.nick, msg.IsEmot, msg.showTxt, msg.nickColor);
						break;
					}

					case ChatType.WhisperTo:
					{
						chatUI.ReceiveWhisperResult((ChatNetHandler.WhisperResult)msg.param[0], msg.nick, msg.IsEmot, msg.showTxt, msg.nickColor);
						break;
					}

					case ChatType.SignBoard:
					{
						chatUI.ReceiveBoardMsgFromServer((int)msg.param[0], msg.nick, msg.showTxt, (int)msg.param[1]);
						break;
					}
					
					case ChatType.CoupleFr:
					{
						chatUI.ReceiveCoupleChatFromServer(msg.nick, msg.IsEmot, msg.showTxt);
						break;
					}
					
					case ChatType.CoupleTo:
					{
						chatUI.RecieveCoupleChatResult((ChatNetHandler.CoupleSendResult)msg.param[0], msg.nick, msg.IsEmot, msg.showTxt);
						break;
					}

					case ChatType.Notice:
					{
						UISceneController.Instance.AddNotice(msg.showTxt);
						break;
					}

					case ChatType.FAM:
					{
						// FAM entries with a null nick or text are discarded.
						if(msg.nick == null || msg.showTxt == null)
							break;

						chatUI.ReceiveFamChatFromServer(msg.IsEmot, msg.nick, msg.showTxt, msg.nickColor);
						break;
					}
				}

				yield return WaitSecond.Get(0.5f);
			}
			else
			{
				yield return WaitSecond.EndOfFrame;
			}
		}
		
	}

    private void BroadCastByEmoticon(string pNick, string pEmoticon)
	{
		object[] emoticonArgs = new object[] { pNick, pEmoticon };

		// No emoticon bubble on the lobby page; a null current page does not skip it.
		if( UISceneController.Instance.current != null )
		if( UISceneController.Instance.current.DEFINE_PAGE == UISceneController.Page.MAIN_PAGE_LOBBY )
			return;

		// Searched for with FindObjectOfType on every call. SendMessage with DontRequireReceiver
		// does not fail if nothing handles the message.
		PropsManager propsMgr = FindObjectOfType<PropsManager>();
		if (propsMgr != null)
		{
			propsMgr.SendMessage("OnReciveEmoticonBubble", emoticonArgs, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void BroadCastByChat(string pNick, string pChatDocn)
	{
		PropsManager propsMgr = PropsManager.Instance;

		if (propsMgr != null)
			propsMgr.OnReciveSpeechBubble(pNick, pChatDocn);
	}


	
	/// <summary>
	/// The alert always shows the ERROR_NET_SOCKET_TIMEOUT text. YES runs pFunOK; any other choice
	/// runs pFunCancle.
	/// </summary>
	private void ShowMsgSelectAble(string pMsg, System.Action pFunOK, System.Action pFunCancle)
	{
		UISceneController.Instance.AlertBox(
			new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE,
				                       new Vector2(700.0f, 500.0f),
				                       NetTable.GetSystemTxt("ERROR_NET_SOCKET_TIMEOUT"),
				                       32,
				                       "message_btn_confirm",
				                       "message_btn_cancel",
				                       string.Empty,
				                       string.Empty),

				delegate(AlertBox.UserSelect pInputResult)
				{
					switch (pInputResult)
					{
						case AlertBox.UserSelect.YES:
						{
							pFunOK();
							break;
						}

						default:
						{
							pFunCancle();
							break;
						}
					}
				});
	}

	public void OnRecivePlanSPermission(long pSeq)
	{
		UISceneController.Instance.AddNotice(NetTable.GetUITxt("vote_pop_get_b"));
	}

	/// <summary>
	/// Moves pNick to the front and removes its older entries. For example, [a, b, c] with b added
	/// becomes [b, a, c]. Only the first 11 names are kept (indexes 0 to 10).
	/// </summary>
	private void SetAddWishperLog(string pNick)
	{
		string curNick = string.Empty;

		List<string> table = new List<string>();
		while(whisperLogQeue.Count > 0)
		{
			curNick = whisperLogQeue.Dequeue();

			if(curNick.Equals(pNick))
				continue;

			table.Add(curNick);
		}
		
		table.Insert(0, pNick);

		whisperLogQeue.Clear();
		for(int i=0; i<table.Count; i++)
		{
			if(i > 10) continue;
			whisperLogQeue.Enqueue(table[i]);
		}
	}
}
