/*
 * Runs a networked multiplayer music stage as a state machine over MULTI_STATE. It reacts to
 * messages passed in from a net handler. Slot data received in INIT builds randomIndexer and moves
 * to WAIT. In WAIT, enter-player messages update each player's state and endpoint until loading
 * completes, then move to ALLOC, or to ENFORCE_TO_ROOM when some users failed to load. Later slot
 * data goes to _slotCallback, which STATE_INIT subscribes to the observer. Every forced-exit path
 * runs ExitProcess first, then shows an alert or changes page, and subclasses must override
 * ENFORCE_DELETE_ANIM because the base version throws.
 */
using System;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using UnityEngine.SceneManagement;
using GameLib;
using UnityEngine.UI;

public class MultiStageBase : ControllerBase<MultiStageBase.MULTI_STATE> {
	public static readonly float TIME_OUT = 30.0f;                                   // 타임반응 TIMEOUT
	public static readonly Vector2 VEC_X14 = new Vector2(14.0f, 0.0f);
	public static long EDITOR_OWN_SEQ = 2;
    #region ENUM
    /// <summary>
    /// SHOW_FX is declared last, but its value 99 places it numerically between ALLOC and READY.
    /// </summary>
    public enum MULTI_STATE
    {
		INIT = -99,
		WAIT = -98,
		ALLOC = 0,
		READY = 100,
		BEGIN_MUSIC = 200,
        ENDING = 600,
		GAME_RESULT = 700,
		ENFORCE_TO_ROOM = 999,

        SHOW_FX = 99,
    }
    #endregion

    #region DELEGATE
    /// <summary>
    /// Receives the state current at arrival and the raw slot string; OnReciveSlotData invokes it
    /// for every non-INIT slot message.
    /// </summary>
    public delegate void OnReciveSlotResultCallback(MULTI_STATE pState, string pResult);
	
    #endregion

	public AudioClip[] sfxClips;
	public MusicStationPVP musicStation;

	[HideInInspector]
	public bool isWin;

	[HideInInspector]
	public bool isEditorMode;

	[NonSerialized]
	public bool isBeginRecived;
	[NonSerialized]
	public bool isRecivedResult;

	public PVPStage_Result resultWindow;
	public Story_Result_Popup storyResultPopup;

	protected GameObject ownArrow;

	#region PLAY_SFX
	/// <summary>
	/// The int is used directly as an index into sfxClips, so a value outside the array throws
	/// IndexOutOfRangeException.
	/// </summary>
	public void PlaySFX(int pStageSFXEnum)
	{
		musicStation.PlaySFX (sfxClips [pStageSFXEnum]);
	}
	#endregion

    #region NET_HANDLE
    private MultiStage_NetHandler _netHandler;
    public MultiStage_NetHandler baseNetHandle
    {
        set { _netHandler = value; }
        get { return _netHandler; }
    }
    #endregion

    #region ETC_VARIABLE
    public string[] failUserNick;
    public List<NetPlayer> inPlayers;
    #endregion

    #region PUBLIC_FUNCTION
    /// <summary>
    /// Builds a new list on each call, empty when no player matches; inPlayers must already be
    /// assigned, which happens in OnReciveEnterPlayer once loading completes.
    /// </summary>
    public List<NetPlayer> GetPlayerList(NET_PLAYER_GROUP pGroup)
    {
        List<NetPlayer> rtValue = new List<NetPlayer>();

        for (int i = 0; i < inPlayers.Count; i++)
        {
            if (inPlayers[i].group == pGroup)
                rtValue.Add(inPlayers[i]);
        }

        return rtValue;
    }
    #endregion

    #region COMMON_VARIABLE
    public NetPlayer myPlayer;
    public NetStageForm multiStageForm;
    public ObserverMode observer;
    public Dictionary<AvatarController, Avatar_Judge_Effect> avatar_eff_judge_dic;
    
    public RandomIndexGenerator randomIndexer;
    #endregion

    public List<string> finishDanceAnis;
    public List<string> normalDanceAnis;

    #region INIT_PROCESS
    /// <summary>
    /// Linear search returning the first player with the given sequence, or null; observers are
    /// looked up separately through observer.GetPlayer.
    /// </summary>
    public NetPlayer GetPlayer(long pUserSeq)
    {
        for (int i = 0; i < inPlayers.Count; i++)
        {
            if (inPlayers[i].user_seq == pUserSeq)
                return inPlayers[i];
        }

        return null;
    }

    [System.Diagnostics.DebuggerHidden]
    protected virtual System.Collections.IEnumerator STATE_INIT()
    {
        ///게임초기화.
        ///

        ///옵저버 init
        observer.Init(this);
        // The handler is added with += rather than assigned, so running STATE_INIT twice would
        // deliver each slot result to the observer twice.
        _slotCallback += observer.OnReciverSlotResult;

        yield return WaitSecond.EndOfFrame;
    }
    #endregion

    #region FINISH_PROCESS
    [System.Diagnostics.DebuggerHidden]
    public System.Collections.IEnumerator SHOW_FINISH_MSG()
    {
        // The finish message stays visible for 3 seconds and is then hidden, unless the coroutine
        // is stopped first, for example by StopAllCoroutines in ExitProcess.
        musicStation.msg_finish.SetActive(true);

        yield return WaitSecond.Get(3.0f);

        musicStation.msg_finish.SetActive(false);
    }

    [System.Diagnostics.DebuggerHidden]
    protected System.Collections.IEnumerator STATE_ENFORCE_TO_ROOM()
    {
        // Only the first failing nickname is shown; with no names, ForceExit(0L) is used, and a
        // sequence of 0 always passes ForceExit's own-player check.
        if (failUserNick.Length > 0)
            ForceExit(failUserNick[0]);
        else
            ForceExit(0L);

        // Keeps the coroutine alive until something else changes the state, such as the alert flow
        // leaving the stage.
        while (currentState == MULTI_STATE.ENFORCE_TO_ROOM)
            yield return WaitSecond.EndOfFrame;
    }

    /// <summary>
    /// 방장에 의한 강제시작 및 강제종료를 위해서 추가
    /// </summary>
	/// <param name="pState"></param> 종료값
	public void ENFORCE_MOVE_STATE_OBSERVER(MULTI_STATE pState)
	{
		// Applies the requested state directly with no checks on the current state.
		SetState(pState);
	}
    #endregion

    #region NET_STAGE_RECV_HANDLE

    public void SetServerData(int pSlot, string pData)
    {
        baseNetHandle.SetData(pSlot, pData);
    }

    public void GetServerData(int pSlot)
    {
        baseNetHandle.GetData(pSlot);
    }

    private OnReciveSlotResultCallback _slotCallback;
    public bool _isBeginRecive = false;
    /// <summary>
    /// Strings shorter than 2 characters are ignored. In INIT the data is a comma-separated integer
    /// list, so "3,1,2" becomes {3,1,2} for the RandomIndexGenerator; a non-numeric entry makes
    /// int.Parse throw FormatException before the state changes.
    /// </summary>
    public virtual void OnReciveSlotData(string pData)
    {
        if (pData.Length < 2)
            return;

        if (currentState == MULTI_STATE.INIT)
        {
            string[] strSplit = pData.Split(',');

            int[] slotDataArr = new int[strSplit.Length];

            for (int i = 0; i < strSplit.Length; i++)
                slotDataArr[i] = int.Parse(strSplit[i]);

            ///slot Indexer 생성.
            randomIndexer = new RandomIndexGenerator(slotDataArr);

            ///input_state
            SetState(MULTI_STATE.WAIT);
        }
        else if (_slotCallback != null)
        {
            _slotCallback(currentState, pData);
        }
    }
	#endregion

    #region NET_STAGE_RECV_HANDLE
    /// <summary>
    /// Zero means no pause has been recorded yet, so the resume branch of OnApplicationPause skips
    /// its resync until the first pause.
    /// </summary>
    protected float lastHideTime = 0f;
	protected float lastMusicTime = 0f;

	/// <summary>
	/// Active players are searched first and observers second; an unknown sequence is ignored.
	/// </summary>
	public virtual void OnReciveUpdatePlayer(long pUserSeq, IPEndPoint pEndPoint)
    {
        NetPlayer pPlayer = GetPlayer(pUserSeq);

        if (pPlayer != null)
        {
            pPlayer.ep = pEndPoint;
        }
        else
        {
            pPlayer = observer.GetPlayer(pUserSeq);

            if (pPlayer != null)
                pPlayer.ep = pEndPoint;
        }
    }

    public void SetEnterPlayer(NET_PLAYER_STATE pState, int pRankPT)
    {
        baseNetHandle.EnterPlayer((int)pState, pRankPT);
    }
	/// <summary>
	/// The arrays are parallel by index, so ipEndPoints and states must be at least as long as
	/// user_seqs. In WAIT, players come from multiStageForm because inPlayers is not built until
	/// loading completes.
	/// </summary>
	public virtual void OnReciveEnterPlayer(long[] user_seqs, IPEndPoint[] ipEndPoints, int[] states, bool pLoadingComplete, int pFailCnt, long[] pFailUser)
	{
        if (currentState == MULTI_STATE.WAIT)
        {
            for (int i = 0; i < user_seqs.Length; i++)
            {
                NetPlayer player = multiStageForm.GetPlayer(user_seqs[i]);
                if (player != null)
                {
                    // Only a WAIT player with a positive state advances: it becomes EXIT when the
                    // value equals EXIT, otherwise READY.
                    if (player.state == NET_PLAYER_STATE.WAIT && states[i] > 0)
                        player.state = (states[i] == (int)NET_PLAYER_STATE.EXIT ? NET_PLAYER_STATE.EXIT : NET_PLAYER_STATE.READY);

                    player.ep = ipEndPoints[i];
                }
            }

            if (pLoadingComplete)
            {
                // inPlayers is rebuilt here from the non-observer list, so GetPlayer below
                // searches that fresh list.
                inPlayers = multiStageForm.GetNotObserverPlayerList();

                if (pFailCnt > 0)
                {
                    if (inPlayers != null && inPlayers.Count > 0)
                    {
                        // pFailUser must hold at least pFailCnt entries; an entry stays null when
                        // the user cannot be resolved to an avatar with a nickname.
                        failUserNick = new string[pFailCnt];
                        for (int i = 0; i < pFailCnt; i++)
                        {
                            NetPlayer failPlayer = GetPlayer(pFailUser[i]);
                            if (failPlayer != null && failPlayer.avatarController != null && failPlayer.avatarController.avatarBase != null)
                                failUserNick[i] = failPlayer.avatarController.avatarBase.GetNickname();
                        }

                        ///Do_Exit!
                        SetState(MULTI_STATE.ENFORCE_TO_ROOM);
                    }
                    else
                    {
                        SetState(MULTI_STATE.ALLOC);
                    }
                }
                else
                {
                    SetState(MULTI_STATE.ALLOC);
                }
            }
        }
        else
        {
            NetPlayer currentPlayer;

            for (int j = 0; j < user_seqs.Length; j++)
            {
                currentPlayer = GetPlayer(user_seqs[j]);

                if (currentPlayer != null)
                {
                    // After WAIT, a positive state only marks a non-WAIT player as EXIT, when it
                    // equals EXIT or the value 4; any other value leaves the state unchanged.
                    if (currentPlayer.state != NET_PLAYER_STATE.WAIT && states[j] > 0)
                        currentPlayer.state = (states[j] == (int)NET_PLAYER_STATE.EXIT || states[j] == 4 ? NET_PLAYER_STATE.EXIT : currentPlayer.state);

                    currentPlayer.ep = ipEndPoints[j];
                }
            }
        }
    }
    #endregion

    #region OVERRIDE
    /// <summary>
    /// When pausing, it records the real time and the music position. On resume, a gap under 17
    /// seconds moves the music forward by the time spent away and counts one MISS penalty. A longer
    /// gap, or music that stopped, exits the game. A missing musicStation or handler exits
    /// immediately in either direction.
    /// </summary>
    protected virtual void OnApplicationPause(bool pIsPaused)
    {
        if (musicStation == null || baseNetHandle == null)
		{
			ForceExit (0L);
			return;
		}

		if (pIsPaused)
		{
			musicStation.prop_TouchTempo.Touch();
			baseNetHandle.SendKeepAlive ();
			lastHideTime = Time.realtimeSinceStartup;
			lastMusicTime = musicStation.musicPlayer.time;
		}
		else
		{
			baseNetHandle.SendKeepAlive ();

			if (lastHideTime > 0.0f)
			{
				float untilGap = Time.realtimeSinceStartup - lastHideTime;
				if (untilGap < 17.0f)
				{
					float destMusicTime = lastMusicTime + Time.realtimeSinceStartup - lastHideTime;
					int destIdx = musicStation.currentMadi;
					// Example: paused at 50 s and resumed 5 s later gives destMusicTime 55; with
					// timeMADI 2 that is (int)27.5 + 1 = bar 28, capped at totalMADI.
					musicStation.currentMadi = Mathf.Min(musicStation.musicInfo.totalMADI, (int)(destMusicTime / musicStation.musicInfo.timeMADI) + 1);
					int destChabo = CalculatePassedChabo(musicStation.currentMadi);
					// The UI is made visible only when the jump crosses from before bar startMADI
					// - 1 to that bar or later.
					if (musicStation.currentMadi >= musicStation.musicInfo.startMADI - 1)
					{
						if (destIdx < musicStation.musicInfo.startMADI - 1)
						{
							StartCoroutine(musicStation.VisibleUI(true));
						}
					}

					try
					{
						///음악시간체크!
						musicStation.musicPlayer.time = Mathf.Min (destMusicTime, musicStation.musicInfo.time - 1.0f);
						musicStation.currentCHABO = destChabo;
						musicStation.prop_TouchTempo.Touch ();
						musicStation.prop_TouchTempo.latestJudge = MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS;
						musicStation.countMissPanelty++;
					}
					catch(Exception)
					{
						ForceExit(0L);
						return;
					}

					///음악정지체크
					if (!musicStation.musicPlayer.isPlaying)
					{
						ForceExit(myPlayer != null ? myPlayer.user_seq : 0L);
					}
					else if (musicStation.display_musicReady.gameObject.activeInHierarchy)
					{
						musicStation.display_musicReady.gameObject.SetActive (false);
					}
				}
				else
				{
					ForceExit(myPlayer != null ? myPlayer.user_seq : 0L);
				}
			}
		}
    }
	
	/// <param name="passMadi">The pass madi.  already +1 (imp + 1)  </param>
	public int CalculatePassedChabo(int passMadi)
	{
        switch (BaseStageForm<NetStageForm>.EnterTo.stageMode)
        {
            case NetStageForm.STAGE_MODE.BATTLE_PARTY:
            case NetStageForm.STAGE_MODE.FAM_BATTLE_PARTY:
            case NetStageForm.STAGE_MODE.COUPLE_BATTLE_PARTY:
                return GetPassedChaboBattleParty(passMadi - musicStation.musicInfo.startMADI + 2); //already +1 (imp + 1)

            case NetStageForm.STAGE_MODE.WEDDING:
            case NetStageForm.STAGE_MODE.LOVE_PARTY:
            case NetStageForm.STAGE_MODE.BEATUP:
            default:
                return GetPassedChaboBaseMode(passMadi - musicStation.musicInfo.startMADI + 2); //already +1 (imp + 1)
        }
	}

    #region GETPASSCHABO

	/// <summary>
	/// Counts bars 1 up to pPassedMadi - 1. Each even bar up to 32 adds one, bar 33 adds one and
	/// bars 34 to 37 add none. From 38 on, the pattern repeats on i % 37, so 39 gives remainder 2
	/// and adds one. With 25, bars 1 to 24 give 12.
	/// </summary>
	private int GetPassedChaboBattleParty (int pPassedMadi)
	{
		int resultChabo = 0;
        for (int i = 1; i < pPassedMadi; i++)
        {
            if (i <= 32)
                resultChabo += (i % 2 == 0) ? 1 : 0;
            else if (i > 37)
            {
                int remainder = i % 37;

                if (remainder > 32 || remainder == 0)
                    resultChabo += (remainder == 33) ? 1 : 0;
                else
                    resultChabo += (remainder % 2 == 0) ? 1 : 0;
            }
            else
                resultChabo += (i == 33) ? 1 : 0;
        }

		return resultChabo;
	}

	/// <summary>
	/// Same pattern as the battle-party count, with 40, 41 and a cycle of 45. This loop includes
	/// pPassedMadi itself, so 25 counts bars 1 to 25 and still gives 12.
	/// </summary>
	private int GetPassedChaboBaseMode (int pPassedMadi)
	{
		int resultChabo = 0;

		for (int i = 1; i <= pPassedMadi; i++)
		{
			if (i <= 40)
				resultChabo += (i % 2 == 0) ? 1 : 0;
			else if (i > 45)
			{
				int remainder = i % 45;

				if (remainder > 40 || remainder == 0)
					resultChabo += (remainder == 41) ? 1 : 0;
				else
					resultChabo += (remainder % 2 == 0) ? 1 : 0;
			}
			else
				resultChabo += (i == 41) ? 1 : 0;
		}

		return resultChabo;
	}

    #endregion

    /// <summary>
    /// Leaves only when the sequence is 0, is the local player's or no local player exists; another
    /// user's sequence does nothing, and any exception is swallowed.
    /// </summary>
    public virtual void ForceExit(long pUserSeq)
    {
        try
        {
            if (myPlayer == null || pUserSeq == 0L || (myPlayer != null && pUserSeq == myPlayer.user_seq))
            {
                ExitProcess (true);
                DoMoveToSceneLOBBY(NetTable.GetSystemTxt("ERROR_PVP_INGAME_NET_DISCONNECT"));
            }
        }
        catch (System.Exception)
        { }
    }

    /// <summary>
    /// The nickname fills the format string, and pMoveROOM true sends the player to the game room
    /// instead of the lobby.
    /// </summary>
    public void ForceExit(string pNick)
    {
		try
		{
			string pMsg = string.Format(NetTable.GetSystemTxt("ERROR_PVP_USER_LOADING_DISCONNECT_ROOM"), pNick);
			ExitProcess (true);
			DoMoveToSceneLOBBY(pMsg, true);
		}
		catch (Exception)
		{}
    }

	public void ForceExitObserver()
	{
		try
		{
			ExitProcess(true);
			if (musicStation != null)
			{
				// Pause is called here only when isPaused is already true, the opposite condition
				// from ExitProcess.
				if(musicStation.isPaused)
					musicStation.Pause();
			}
			Time.timeScale = 1.0f;

			DynamicEnvironment.SetFinishMode(UIHelper.GameMode.PVP_EXIT);

			if (BaseStageForm<NetStageForm>.EnterTo.isTournamentMode)
			{
				UISceneController.Instance.TCPLoader (true);
				// The page changes inside the callback whatever error code the tournament request
				// returns.
				NetManager.ReqTournamentEnter(1, delegate(NetManager.ErrorCode err)
				{
					UISceneController.Instance.TCPLoader (false);
					UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_TOURNAMENT, false, true, false);
				});
			}
			else
			{
				UISceneController.Instance.ChangePage( UISceneController.Page.MAIN_PAGE_LOBBY, false, true, false );
			}
		}
		catch (Exception)
		{
		}
	}

    /// <summary>
    /// Coroutines and tweens are stopped before pausing and destroying avatars, so nothing running
    /// later touches destroyed objects. EXIT is sent only when the connection is alive and the
    /// caller asks for it.
    /// </summary>
    protected virtual void ExitProcess(bool pCallExitEnterPlayer)
    {
        StopAllCoroutines();

        LeanTween.cancelAll();

        if (musicStation != null && !musicStation.isPaused)
        {
            musicStation.Pause();
        }

        if (baseNetHandle != null && baseNetHandle.isNetAlive)
        {
			if (pCallExitEnterPlayer)
			{
				baseNetHandle.EnterPlayer((int)NET_PLAYER_STATE.EXIT, BaseStageForm<NetStageForm>.EnterTo.rankPT);
			}
        }

        ///애니메이션정리.
        ENFORCE_DELETE_ANIM();

        // Searches the whole scene, so avatars not linked to any NetPlayer are destroyed too.
        AvatarController[] avators = FindObjectsOfType<AvatarController>();

        for (int i = 0; i < avators.Length; i++)
        {
            DestroyImmediate(avators[i].gameObject);
        }
    }
    
    protected virtual void ENFORCE_DELETE_ANIM()
    {
        throw new Exception("You Must Override This Method");
    }

    /// <summary>
    /// Does nothing beyond resetting timeScale when no UISceneController instance exists. The
    /// callback ignores which button was chosen, so both buttons lead to the same page change.
    /// </summary>
    protected virtual void DoMoveToSceneLOBBY( string pMsg, bool pMoveROOM = false )
    {
        Time.timeScale = 1.0f;

        if (UISceneController.Instance != null)
        {
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), pMsg, 32, "message_btn_confirm", "message_btn_cancel"), delegate (AlertBox.UserSelect pExit)
            {
                if (musicStation != null && musicStation.isPaused)
                    musicStation.Pause();

                Time.timeScale = 1.0f;

                // PVP_CLEAR is set only for a move to the room outside tournament mode; every
                // other case records PVP_EXIT.
                DynamicEnvironment.SetFinishMode(pMoveROOM && !BaseStageForm<NetStageForm>.EnterTo.isTournamentMode ? UIHelper.GameMode.PVP_CLEAR : UIHelper.GameMode.PVP_EXIT);

                if (BaseStageForm<NetStageForm>.EnterTo.isTournamentMode)
                {
                    UISceneController.Instance.TCPLoader(true);
                    NetManager.ReqTournamentEnter(1, delegate (NetManager.ErrorCode err)
                    {
                        UISceneController.Instance.TCPLoader(false);
                        UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_TOURNAMENT, false, true, false);
                    });
                }
                else
                    UISceneController.Instance.ChangePage(!pMoveROOM ? UISceneController.Page.MAIN_PAGE_LOBBY : UISceneController.Page.MAIN_PAGE_GAMEROOM, false, true, false);
            });
        }
    }

    /// <summary>
    /// Destroys each entered player's avatar and clears the reference so no destroyed object stays
    /// referenced. It then removes EXIT players, repeating while GetExitPlayerIdx still reports
    /// one. A null player list is replaced with an empty one, and exceptions, including from
    /// ENFORCE_DELETE_ANIM, are swallowed.
    /// </summary>
    protected virtual void OnDestroy()
    {
        try
        {
            ENFORCE_DELETE_ANIM();

            if (BaseStageForm<NetStageForm>.EnterTo != null)
            {
                if (BaseStageForm<NetStageForm>.EnterTo.players != null)
                {
                    for (int i = 0; i < BaseStageForm<NetStageForm>.EnterTo.players.Count; i++)
                    {
                        if (BaseStageForm<NetStageForm>.EnterTo.players[i].avatarController != null)
                        {
                            DestroyImmediate(BaseStageForm<NetStageForm>.EnterTo.players[i].avatarController.gameObject);
                            BaseStageForm<NetStageForm>.EnterTo.players[i].avatarController = null;
                        }
                    }

                    while (BaseStageForm<NetStageForm>.EnterTo.GetExitPlayerIdx() > -1)
                        BaseStageForm<NetStageForm>.EnterTo.players.RemoveAll(delegate (NetPlayer user) { return user.state == NET_PLAYER_STATE.EXIT; });
                }
                else
                    BaseStageForm<NetStageForm>.EnterTo.players = new List<NetPlayer> ();
            }
        }
        catch (System.Exception)
        { }
    }
    #endregion
}
