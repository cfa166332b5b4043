/*
 * Runs one networked PVP dance round as a chain of coroutine states on top of MultiStageBase: INIT
 * readies the helper components, WAIT builds the music station and waits for players, ALLOC lays
 * out avatars and UI, READY lines up the start with the master, BEGIN_MUSIC plays, ENDING reports
 * the result and GAME_RESULT shows rewards. Each state coroutine does its work and then spins a
 * frame at a time until currentState changes, so the next step comes from SetState here or from
 * network callbacks such as OnReciveEnterPlayer, OnReciveBeginGame and OnReciveGameResult. Local
 * score events are broadcast to peers and applied through OnUpdateUserScore, which also takes peer
 * judges from OnReciveP2PJudge.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameLib;

public class PVPStages : MultiStageBase
{
	/// <summary>
	/// Absolute deadline on the realtimeSinceStartup clock, set when INIT starts; READY uses it to
	/// bound how long a non-master waits for the begin event. Entering INIT at 100 s gives a
	/// deadline of 140 s.
	/// </summary>
	private float LAST_TIMEOUT_PT;

	private PVPStages_NetHandler _castNetHandler;
	/// <summary>
	/// Casts baseNetHandle once and caches it; the cast throws if the base handler is not a
	/// PVPStages_NetHandler.
	/// </summary>
	public PVPStages_NetHandler netHandler
	{
		get
		{
			if(_castNetHandler == null)
			{
				_castNetHandler = (PVPStages_NetHandler)baseNetHandle;
			}

			return _castNetHandler;
		}
	}

	private PVPStagesInit _prepare;
	/// <summary>
	/// Like the accessors below, this fetches the component through GetorAddComponent on first read
	/// and caches it, so every state works on the same instance.
	/// </summary>
	public PVPStagesInit prepare
	{
		get
		{
			if( _prepare == null )
			{
				_prepare = gameObject.GetorAddComponent<PVPStagesInit>();
			}

			return _prepare;
		}
	}

	private PVPStagesUI _uiMrg;
	public PVPStagesUI uiCtrl
	{
		get
		{
			if( _uiMrg == null )
			{
				_uiMrg = gameObject.GetorAddComponent<PVPStagesUI>();
			}

			return _uiMrg;
		}
	}

	private PVPStagesScoreCalcuater _scoreCal;
	public PVPStagesScoreCalcuater scoreCal
	{
		get
		{
			if( _scoreCal == null )
			{
				_scoreCal = gameObject.GetorAddComponent<PVPStagesScoreCalcuater>();
			}

			return _scoreCal;
		}
	}

	private PVPStagesAvatarMgr _avatarMgr;
	public PVPStagesAvatarMgr avatarCtrl
	{
		get
		{
			if( _avatarMgr == null )
			{
				_avatarMgr = gameObject.GetorAddComponent<PVPStagesAvatarMgr>();
			}

			return _avatarMgr;
		}
	}

	private IngameHelper _ingameHelper;
	public IngameHelper ingameHelper
	{
		get
		{
			if( _ingameHelper == null )
			{
				_ingameHelper = gameObject.GetorAddComponent<IngameHelper>();
			}

			return _ingameHelper;
		}
	}

	/// <summary>
	/// The deadline is set before the base init runs, so base initialisation time counts against
	/// it. The UI, avatar and score components are given this stage before prepare.Ready, which
	/// receives the UI object and uiCtrl.HideUI as its callback.
	/// </summary>
	protected override IEnumerator STATE_INIT()
	{
		LAST_TIMEOUT_PT = Time.realtimeSinceStartup + 40.0f; //초기화 과정이 넘 오래 걸리면 타임아웃 시켜버린다.
		
		yield return StartCoroutine(base.STATE_INIT ());
		
		uiCtrl.Ready (this);
		avatarCtrl.Ready (this);
		scoreCal.Ready (this);

		yield return StartCoroutine( prepare.Ready (this, uiCtrl.gameObject, uiCtrl.HideUI, string.Empty ) );

        while (currentState == MULTI_STATE.INIT)
        {
            yield return WaitSecond.EndOfFrame;
        }
    }

    protected IEnumerator STATE_WAIT()
	{
		//Prepare Components
		prepare.InitEnvironment(this);
		// Must run before InitPickDance, which reads musicStation.musicInfo; the callbacks passed
		// here drive the avatar dances, the end of the round and score tempo results.
		prepare.InitMusicStation( this, randomIndexer, OnMusicStation_State, OnMusicStation_UpdateMadi, OnMusicStation_BeginChabo,
							OnMusicStation_EndChabo, scoreCal.OnMusicStation_ResultTempo);
		prepare.InitPickDance(musicStation.musicInfo.totalFinish, musicStation.musicInfo.totalChabo, this, randomIndexer);
		prepare.InitDance(this);

		// After the players are awaited, the move to ALLOC comes from OnReciveEnterPlayer once
		// loading is reported complete.
		yield return StartCoroutine( prepare.WaitPlayer(this) );

        while (currentState == MULTI_STATE.WAIT)
        {
            yield return WaitSecond.EndOfFrame;
        }
    }

	protected IEnumerator STATE_ALLOC()
	{
		FirebaseLogEvnet.Instance.FirebaseLogEvent("IN_GAME", "GAMEMODE", DynamicEnvironment.SyncPrevPvpMode.ToString());

		// Counts non-null players not in EXIT; for [A in EXIT, null, B in SYNC] the count is 1 and
		// the round goes on, while a count of 0 force-exits.
		int startCnt = 0;
		
		for(int i = 0; i < inPlayers.Count; i ++)
		{
			if(inPlayers[i] != null)
			{
				if (inPlayers[i].state != NET_PLAYER_STATE.EXIT)
				{
					startCnt++;
				}
			}
		}
		
		bool isStart = startCnt > 0;
		
		if (isStart == false)
		{
			ForceExit(0);
		}
		else
		{
			// Player info is sent to the observer flow only when the room allows observers and
			// this client is itself playing.
			if( multiStageForm.isAllowObserver && myPlayer.isObserver == false )
			{
				yield return StartCoroutine(observer.SET_PLAYER_INFO(inPlayers, 0, 0));
			}

			prepare.InitAvatars(this, avatarCtrl, ownArrow); 
			prepare.InitAvatarPosition(avatarCtrl); 

			// The loading scene is pushed to full progress before the UI is built and deleted
			// right after, so it covers the InitUI wait.
			if( UISceneController.Instance.compSynScene != null )
			{
				UISceneController.Instance.compSynScene.SetOnProgressCalcaulte( 1.0f );
			}

			uiCtrl.SetToggle();
			uiCtrl.ActivateStageBackBtn(false);
			yield return StartCoroutine(uiCtrl.InitUI(inPlayers));

			if( UISceneController.Instance.compSynScene != null )
			{
				UISceneController.Instance.compSynScene.Delete();
			}

			uiCtrl.ShowIntro();

			yield return StartCoroutine(musicStation.ShowMusicInfo());

			SetState(MULTI_STATE.READY);
		}

		while (currentState == MULTI_STATE.ALLOC)
		{
			yield return WaitSecond.EndOfFrame;
		}
	}

	/// <summary>
	/// Three roles: an observer asks for sync info, the master sends the begin event, and other
	/// players wait for it before BEGIN_MUSIC.
	/// </summary>
	protected IEnumerator STATE_READY()
	{
		if (myPlayer.isObserver)
		{
			yield return StartCoroutine(observer.REQ_SYNC_INFO());
		}
		else if (myPlayer.isMaster)
		{
			yield return WaitSecond.Get(2.0f);

			float time = Time.realtimeSinceStartup;

			// After a 2 s pause the master sends BeginGame every 0.1 s for 1.5 s, about 15 sends,
			// so one lost send does not keep peers from seeing the begin event.
			while( Time.realtimeSinceStartup - time < 1.5f )
			{
				SetBeginGame();
				yield return WaitSecond.Get(0.1f);
			}

			yield return WaitSecond.EndOfFrame;

			SetState(MULTI_STATE.BEGIN_MUSIC);
			yield break;
		}
		else
		{
			float timeChkReceiveDataFromMaster = Time.realtimeSinceStartup;

			// Polls every 0.01 s for up to 8 s; even with the flag set it holds until 3.5 s have
			// passed, which matches the master's 2 s pause plus its 1.5 s send window.
			while (Time.realtimeSinceStartup - timeChkReceiveDataFromMaster < 8.0f)
			{
				yield return WaitSecond.Get(0.01f);

				//시작이벤트를 받으면서 첫싱크 타임아웃을 잡아준다
				if (_isBeginRecive && Time.realtimeSinceStartup - timeChkReceiveDataFromMaster >= 3.5f)
				{
					SetState(MULTI_STATE.BEGIN_MUSIC);
					yield break;
				}
			}

			// No begin event within 8 s: a dead connection exits the round, and a live joiner waits for
			// it until the init deadline and then moves on to BEGIN_MUSIC, so it never stays stuck in READY.
			if( _isBeginRecive == false )
			{
				if( !netHandler.isNetAlive )
				{
					ForceExit(0);

					while (currentState == MULTI_STATE.READY)
					{
						yield return WaitSecond.EndOfFrame;
					}
					yield break;
				}
				else if( LAST_TIMEOUT_PT < Time.realtimeSinceStartup )
				{
					SetState(MULTI_STATE.BEGIN_MUSIC);
					yield break;
				}
				else
				{
					while (!_isBeginRecive && LAST_TIMEOUT_PT >= Time.realtimeSinceStartup)
					{
						yield return WaitSecond.Get(0.01f);
					}
				}
			}

			// Reached when the begin flag arrived too late for the polling loop, during the
			// deadline wait, or when the deadline ran out.
			SetState(MULTI_STATE.BEGIN_MUSIC);
		}

		while (currentState == MULTI_STATE.READY)
		{
			yield return WaitSecond.EndOfFrame;
		}
	}
	
	/// <summary>
	/// Caps the user arrays sent with the game result; with 8 entries in inPlayers only the first 6
	/// are reported.
	/// </summary>
	private static readonly int MAX_USER_SLOT = 6;
	protected IEnumerator STATE_BEGIN_MUSIC()
	{
		uiCtrl.ShowUI();
		uiCtrl.ActivateStageBackBtn(true);

		// Started without waiting on it, so the music keeps playing while this state loop runs and
		// DoPlayMusic makes the move to ENDING itself.
		StartCoroutine(DoPlayMusic());

		while(currentState == MULTI_STATE.BEGIN_MUSIC)
		{
			yield return WaitSecond.EndOfFrame;
		}
	}

    private IEnumerator DoPlayMusic()
    {
        // The score handler is attached before PlayMusic so the first judged results already reach
        // OnResultCompleteCalUserScore.
        scoreCal.onResultCalUserScore += OnResultCompleteCalUserScore;

        // Tournament rounds play with the f crown type (HEALS) and all others with d (DOUBLE).
        musicStation.PlayMusic(BaseStageForm<NetStageForm>.EnterTo.isTournamentMode ? GameLib.CrownHelper.CrownType.f : GameLib.CrownHelper.CrownType.d, false);

        while (musicStation.isPlaying)
        {
            yield return WaitSecond.EndOfFrame;
        }

        while (musicStation.musicPlayer.isPlaying)
        {
            yield return WaitSecond.EndOfFrame;
        }

        // Relies on MULTI_STATE being ordered: if OnMusicStation_EndChabo already moved to ENDING,
        // or the result already moved to GAME_RESULT, the state is left alone.
        if (currentState < MULTI_STATE.ENDING)
            SetState(MULTI_STATE.ENDING);
    }

	/// <summary>
	/// Clears the finish effect, animations and UI and waits 1 s. An observer then leaves for the
	/// room or tournament page, while a player keeps sending its result until OnReciveGameResult
	/// sets isRecivedResult, force-exiting after 15 s.
	/// </summary>
	private IEnumerator STATE_ENDING()
	{
		avatarCtrl.finishShow.SetActive(false);
		avatarCtrl.DELETE_ANIMS();
		uiCtrl.HideUI();

		yield return WaitSecond.Get(1f);

		if (myPlayer.isObserver)
		{
			if (UISceneController.Instance.compSynScene != null)
			{
				UISceneController.Instance.compSynScene.Delete();
			}

			yield return StartCoroutine(observer.SHOW_MOVE_ROOM());

			// Destroys every AvatarController object in the scene at once, before the page change.
			AvatarController[] avatars = FindObjectsOfType<AvatarController>();
			for (int i = 0; i < avatars.Length; i++)
			{
				DestroyImmediate(avatars[i].gameObject);
			}

			Time.timeScale = 1f;
			DynamicEnvironment.SetFinishMode(UIHelper.GameMode.PVP_EXIT);

			if (BaseStageForm<NetStageForm>.EnterTo.isTournamentMode)
			{
				UISceneController.Instance.TCPLoader(true);
				// The TCP loader stays up during the tournament enter request and is hidden in the
				// callback before changing page, whatever error code comes back.
				NetManager.ReqTournamentEnter(1, (NetManager.ErrorCode err) =>
				{
					UISceneController.Instance.TCPLoader(false);
					UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_TOURNAMENT, false, true, false);
				});
			}
			else
			{
				UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_GAMEROOM, false, true, false);
			}
		}
		else
		{
			float waitStartTime = Time.realtimeSinceStartup;

			while (isRecivedResult == false)
			{
				if (Time.realtimeSinceStartup - waitStartTime > 15f)
				{
					if (myPlayer != null && myPlayer.avatarController != null && myPlayer.avatarController.avatarBase != null)
					{
						// Passes the local nickname to ForceExit when the avatar chain is set up,
						// and 0 otherwise.
						ForceExit(myPlayer.avatarController.avatarBase.GetNickname());
					}
					else
					{
						ForceExit(0);
					}

					while (currentState == MULTI_STATE.ENDING)
					{
						yield return WaitSecond.EndOfFrame;
					}
				}
				else
				{
					int userCount = Mathf.Min(inPlayers.Count, MAX_USER_SLOT);
					long[] userSeqs = new long[userCount];
					int[] scores = new int[userCount];

					// userSeqs and scores are parallel arrays taken from the first userCount
					// entries of inPlayers.
					for (int i = 0; i < userCount; i++)
					{
						userSeqs[i] = inPlayers[i].user_seq;
						scores[i] = inPlayers[i].score.RawValue;
					}

					int syncPerfectA = avatarCtrl.GetSyncPerfect_A;
					int syncPerfectB = avatarCtrl.GetSyncPerfect_B;
					int syncPerfectC = avatarCtrl.GetSyncPerfect_C;

					MUSICSTATION_CONTROLL_MODE controlMode = BaseStageForm<NetStageForm>.EnterTo.musicStationControlMode;
					// Takes the sync-perfect count of the local player's team; any group other
					// than TEAM_A or TEAM_B uses the C count.
					int syncPerfect = (myPlayer.group == NET_PLAYER_GROUP.TEAM_A) ? syncPerfectA
						: (myPlayer.group == NET_PLAYER_GROUP.TEAM_B) ? syncPerfectB : syncPerfectC;

					// The first value is the bubble board's totalLastPangCount for control modes
					// other than STANDARD and BEATUP, and maxComboPerfect for those two.
					netHandler.SetGameResult(
						(controlMode != MUSICSTATION_CONTROLL_MODE.STANDARD && controlMode != MUSICSTATION_CONTROLL_MODE.BEATUP) ? musicStation.bubble_NoteBoard.totalLastPangCount : musicStation.maxComboPerfect,
						musicStation.countPerfect,
						musicStation.countGreat,
						musicStation.countCool,
						musicStation.countBad,
						musicStation.countMiss,
						syncPerfect,
						userSeqs.Length,
						userSeqs,
						scores,
						musicStation.musicstationDisc.chanceLevel,
						musicStation.countChance);

					// Resent every 0.5 s, so about 30 sends go out before the 15 s timeout.
					yield return WaitSecond.Get(0.5f);
				}
			}
		}

		while (currentState == MULTI_STATE.ENDING)
		{
			yield return WaitSecond.EndOfFrame;
		}
	}

	/// <summary>
	/// Only logs the analytics event; the result screen is driven by SHOW_RESULT, started from
	/// OnReciveGameResult.
	/// </summary>
	protected IEnumerator STATE_GAME_RESULT()
	{
		FirebaseLogEvnet.Instance.FirebaseLogEvent("RESULT", "GAMEMODE", DynamicEnvironment.SyncPrevPvpMode.ToString());

		while (currentState == MULTI_STATE.GAME_RESULT)
		{
			yield return WaitSecond.EndOfFrame;
		}
	}
    
    /// <summary>
    /// Maps music station phases to stage effects: the couple intro in COUPLE mode, the music
    /// timer, the finish effect on and off, and the end-of-dance camera. The other listed phases do
    /// nothing.
    /// </summary>
    void OnMusicStation_State(MusicStation.MUSICSTATION_STATE pState)
	{
		switch (pState)
		{
			case MusicStation.MUSICSTATION_STATE.DISPLAYING_MUSIC_INFO:
			{
				if (BaseStageForm<NetStageForm>.EnterTo.stageMode == NetStageForm.STAGE_MODE.COUPLE)
				{
					StartCoroutine(avatarCtrl.SHOW_COUPLE_INTRO());
				}

				break;
			}

			case MusicStation.MUSICSTATION_STATE.DISPLAYING_MUSIC_READY:
			{
				StartCoroutine(uiCtrl.BEGIN_MUSICTIMER());
				break;
			}
			
			case MusicStation.MUSICSTATION_STATE.DISPLAYING_MUSIC_PLAYING:
			{
				break;
			}
			case MusicStation.MUSICSTATION_STATE.FINISH_START:
			{
				avatarCtrl.SHOW_FINISH_FX(true);
				break;
			}
			case MusicStation.MUSICSTATION_STATE.FINISH_END:
			{
				avatarCtrl.SHOW_FINISH_FX(false);
				break;
			}
			case MusicStation.MUSICSTATION_STATE.FEVER_START:
			{
				break;
			}
			case MusicStation.MUSICSTATION_STATE.FEVER_END:
			{
				break;
			}
			case MusicStation.MUSICSTATION_STATE.SHOWTIME_START:
			{
				break;
			}
			case MusicStation.MUSICSTATION_STATE.SHOWTIME_END:
			{
				break;
			}
			case MusicStation.MUSICSTATION_STATE.DISPLAYING_MUSIC_END:
			{
                ingameHelper.GetStageCam.EndDance();
				break;
			}
		}
	}
	/// <summary>
	/// Outside BEATUP, each bar after startMADI and up to finishMADI plays a normal dance as
	/// PERFECT. The index works out to pCurrentAni modulo the animation count: ani 7 with 5
	/// animations gives 2.
	/// </summary>
	void OnMusicStation_UpdateMadi(int pCurrentMadi, int pCurrentAni)
	{
		if(BaseStageForm<NetStageForm>.EnterTo.musicStationControlMode != MUSICSTATION_CONTROLL_MODE.BEATUP)
		{
			if (pCurrentMadi > musicStation.musicInfo.startMADI && pCurrentMadi <= musicStation.musicInfo.finishMADI)
			{
				StartCoroutine(avatarCtrl.DO_DANCE(MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT, pCurrentAni % avatarCtrl.GetNormalDanceAniCount() - 1 + 1, false));
			}
		}
	}

	void OnMusicStation_BeginChabo(int pLev, int pCurrentChabo, int pTotalChabo, bool pIsFinish)
	{
	}

	/// <summary>
	/// Plays the dance for the judged section. Once the last section ends, it moves to ENDING
	/// unless ENDING is already current or the result has arrived, which can be earlier than
	/// DoPlayMusic's own move.
	/// </summary>
	void OnMusicStation_EndChabo(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, 	int pLevel, int pCurrentChabo, bool pIsFinish)
	{
		StartCoroutine(avatarCtrl.DO_DANCE(pResultJudge, pCurrentChabo, pIsFinish));
		
		if(pCurrentChabo >= musicStation.musicInfo.totalChabo && currentState != MULTI_STATE.ENDING && isRecivedResult == false)
		{
			SetState(MULTI_STATE.ENDING);
		}
	}
	
	/// <summary>
	/// The received flag is set first so the resend loop in ENDING stops even when the result is
	/// null. A null result force-exits, observers stop here, and a repeat while already in
	/// GAME_RESULT is ignored. The per-user arrays are read by the same index as userSeqs, unknown
	/// user seqs are skipped, and any exception force-exits.
	/// </summary>
	public void OnReciveGameResult(MultiStage_NetHandler.MultiStageResult pResult)
	{
		isRecivedResult = true;

		if(pResult == null)
		{
			ForceExit(0);
			return;
		}

		if(myPlayer.isObserver == true)
		{
			return;
		}
		
		try
		{
			if(currentState == MULTI_STATE.GAME_RESULT)
			{
				return;
			}

			// The state is set before the stats are copied, so a later duplicate result returns at
			// the GAME_RESULT check.
			SetState(MULTI_STATE.GAME_RESULT);

			for(int i = 0; i < pResult.userSeqs.Length; i ++)
			{
				GameLib.NetPlayer 	curNetPlayer = GetPlayer(pResult.userSeqs[i]);
				
				if (curNetPlayer != null)
				{
					curNetPlayer.score.RawValue = pResult.scores[i];

					curNetPlayer.xPerfect = pResult.xPerfect[i];
					curNetPlayer.Perfect  = pResult.perfect[i];
					curNetPlayer.Great = pResult.great[i];
					curNetPlayer.Cool = pResult.cool[i];
					curNetPlayer.Bad = pResult.bad[i];
					curNetPlayer.Miss = pResult.miss[i];
					curNetPlayer.chancelevel = pResult.chanceLevel[i];
					curNetPlayer.state = NET_PLAYER_STATE.END;
				}
			}

			// Builds the player list handed to SHOW_RESULT, in the order of pResult.userSeqs and
			// without unknown seqs.
			List<GameLib.NetPlayer> notObserversNetPlayer = new List<NetPlayer>();
			for(int i = 0; i < pResult.userSeqs.Length; i ++)
			{
				GameLib.NetPlayer 	curNetPLayer = GetPlayer(pResult.userSeqs[i]);
				
				if(curNetPLayer != null)
				{
					curNetPLayer.score.RawValue = pResult.scores[i];
					curNetPLayer.xPerfect = pResult.xPerfect[i];
					curNetPLayer.Perfect = pResult.perfect[i];
					curNetPLayer.Great = pResult.great[i];
					curNetPLayer.Cool = pResult.cool[i];
					curNetPLayer.Bad = pResult.bad[i];
					curNetPLayer.Miss = pResult.miss[i];
					curNetPLayer.chancelevel = pResult.chanceLevel[i];
					notObserversNetPlayer.Add(curNetPLayer);
				}
			}

			StartCoroutine(SHOW_RESULT(1, pResult, notObserversNetPlayer.ToArray()));
		}
		catch(System.Exception)
		{
			ForceExit(0);
		}
	}
	
	/// <summary>
	/// Members are passed to PlaySFX as int, so their order sets the sound index; ingame_result_win
	/// is 1.
	/// </summary>
	public enum STAGE_SFX
    {
        voice_fighting,
		ingame_result_win,
		ingame_result_win_effect,
		ingame_result_lose,
		ingame_result_score,
		synchro_perfect,
	}
	
	/// <summary>
	/// Plays result motions, the result camera and the win sound, then after 1 s applies the
	/// rewards to local account data and opens the result window. After another 3 s it shows the
	/// level-up and episode popups in turn, each waiting for its close callback.
	/// </summary>
	private IEnumerator SHOW_RESULT(int pMyRank, MultiStage_NetHandler.MultiStageResult pResult, GameLib.NetPlayer[] pNetPlayers)
	{
		avatarCtrl.OnResultMotion(pNetPlayers);
		ingameHelper.GetStageCam.StartPVPResult();

		PlaySFX ((int)STAGE_SFX.ingame_result_win);
		
		yield return WaitSecond.Get(1f);

		NetManager.SetUserAddDen(pResult.den + pResult.bonus_den);
		NetManager.SetUserUpdateExp(pResult.after_lev, pResult.after_exp, pResult.after_maxExp);
		// The old ticket count is stored before the ticket update so PopRouletteTicket can compare
		// the new count with it.
		GameConfiguration.Instance.prevTicket = NetManager.monetary.to;
		NetManager.SetUserUpdateRouletteTicket(pResult.after_to);
		GameUtil.PopRouletteTicket(NetManager.monetary.to, GameConfiguration.Instance.prevTicket);

		resultWindow.Show(pMyRank,
		                  pResult.den,
		                  pResult.bonus_den,
		                  pResult.exp,
		                  pResult.bonus_exp,
		                  pResult.before_lev,
		                  pResult.before_exp,
		                  pResult.before_maxExp,
		                  pResult.after_lev,
		                  pResult.after_exp,
		                  pResult.after_maxExp,
						  myPlayer,
						  pNetPlayers,
		                  pResult.bp,
		                  pResult.cp,
		                  pResult.petOn,
		                  pResult.djBoxOn,
		                  pResult.kissOn,
		                  pResult.syncPerfectOn,
		                  pResult.bonus_cp,
						  pResult.buff_exp,
						  pResult.buff_den,
						  pResult.buff_Gem,
						  pResult.buff_cp,
						  pResult.buff_bp,
						  pResult.bonus_bp,
						  pResult.vipOn);

        yield return WaitSecond.Get(3f);

		// Without a story popup the sequence ends at the result window.
		if (storyResultPopup == null)
		{
			yield break;
		}

		// One flag serves both popups; it is reset before each wait.
		bool isPopupNext = false;

		if (pResult.before_lev != pResult.after_lev)
		{
			storyResultPopup.Show(Story_Result_Popup.STORYMODE_RESULT_POPUP_STATE.LEVEL_UP, pResult.after_lev, () => { isPopupNext = true; });
			while(isPopupNext == false) { yield return WaitSecond.EndOfFrame; }

			yield return WaitSecond.Get(0.5f);
		}

		if(pResult.before_epi != pResult.after_epi)
		{
			isPopupNext = false;
			storyResultPopup.Show(Story_Result_Popup.STORYMODE_RESULT_POPUP_STATE.NEW_EPISODE_OPEN, pResult.after_epi, () => { isPopupNext = true; });
			while (isPopupNext == false) { yield return WaitSecond.EndOfFrame; }
		}
	}

	/// <summary>
	/// Broadcasts the local score to peers and applies the same values to the local player, using
	/// its own endpoint.
	/// </summary>
	void OnResultCompleteCalUserScore(int pScore, bool pIsSuccess, int pLatestJudge, int pCombo, int pPetState, int pCurrentChabo, bool pisBomb, float pBeatupDanceGauge)
	{
		StartCoroutine(SEND_RESULT_SCORE(pScore, pIsSuccess, pLatestJudge, pCombo, pPetState, pCurrentChabo, pisBomb, pBeatupDanceGauge));
		OnUpdateUserScore(myPlayer.user_seq, pScore, pIsSuccess, pLatestJudge, pCombo, pPetState, pCurrentChabo, pisBomb, pBeatupDanceGauge, myPlayer.ep);
	} 

	/// <summary>
	/// Sends the same score on two consecutive frames; yield return 0 waits one frame.
	/// </summary>
	IEnumerator SEND_RESULT_SCORE(int pScore, bool pIsSuccess, int pLatestJudge, int pCombo, int pPetState, int pCurrentChabo, bool pisBomb, float pBeatupDanceGauge)
	{
		for(int i = 0; i < 2; ++i)
		{
			netHandler.BroadCastScore(pScore, pIsSuccess, pLatestJudge, pCombo, pPetState, pCurrentChabo, pisBomb, pBeatupDanceGauge);
			yield return 0;
		}
	}
	
	void OnUpdateUserScore(long pUserSeq, int pScore, bool pIsSuccess, int pLatestJudge, int pCombo, int pPetState, int pCurrentChabo, bool pisBomb, float pBeatupDanceGauge, System.Net.IPEndPoint pIPEndPoint)
	{
		// Updates that come before BEGIN_MUSIC are dropped; this relies on MULTI_STATE being ordered.
		if(currentState < MULTI_STATE.BEGIN_MUSIC)
		{
			return;
		}

		// Unknown user seqs and players without an avatar animator are dropped.
		GameLib.NetPlayer player = GetPlayer(pUserSeq);
		
		if (player == null)
		{
			return;
		}

        if (player.avatarController == null || player.avatarController.avatarAnimator == null)
            return;

        // For an exited player only the endpoint is stored, and the judge effect uses the
        // latestJudge kept from earlier updates.
        if(player.state == NET_PLAYER_STATE.EXIT)
		{
			player.ep = pIPEndPoint;
			ShowJudgeFx(player, pisBomb);
			return;
		}
		player.score.RawValue = pScore;
		
		if (BaseStageForm<NetStageForm>.EnterTo.musicStationControlMode == MUSICSTATION_CONTROLL_MODE.BEATUP)
		{
			// In BEATUP, success means a dance gauge above 0 rather than the success flag.
			player.state = (pBeatupDanceGauge > 0.0f) ? NET_PLAYER_STATE.SUCCESS : NET_PLAYER_STATE.FAIL;
			player.combo = pCombo;
		}
		else
		{
			player.state = (pIsSuccess == true) ? NET_PLAYER_STATE.SUCCESS : NET_PLAYER_STATE.FAIL;
			player.combo = pCombo;
		}
		
		player.latestJudge = pLatestJudge;
		player.currentChabo = pCurrentChabo;
		player.petState = pPetState;

		// Written only when the section index is in range; with 40 slots, section 40 is not
		// stored.
		if(player.judgeResults.Length > pCurrentChabo)
		{
			player.judgeResults[pCurrentChabo] = pLatestJudge;
		}

		player.ep = pIPEndPoint;

		ShowJudgeFx(player, pisBomb);
	}
	
	/// <summary>
	/// Shows the judge effect over other players' avatars only: the local avatar and avatars
	/// missing from avatar_eff_judge_dic are skipped. latestJudge is cast to both judge enums, so
	/// their numeric values must line up, and values outside the listed cases show nothing.
	/// </summary>
	void ShowJudgeFx(GameLib.NetPlayer pUser, bool pisBomb)
	{
		if(pUser == null)
		{
			return;
		}

		if(pUser.avatarController == null)
		{
			return;
		}

		if(pUser.avatarController.isMyAvatar)
		{
			return;
		}

		if(avatar_eff_judge_dic.ContainsKey(pUser.avatarController) == false)
		{
			return;
		}
		
		MUSICSTATION_TOUCH_TEMPO_JUDGE	judge = (MUSICSTATION_TOUCH_TEMPO_JUDGE)pUser.latestJudge;
		Avatar_Judge_Effect.JUDGE_INDEX	index = (Avatar_Judge_Effect.JUDGE_INDEX)pUser.latestJudge;

		switch(judge)
		{
		case MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT:
		{
			// The combo count is shown only for a PERFECT with combo above 1 outside BEATUP.
			if(pUser.combo > 1 && BaseStageForm<NetStageForm>.EnterTo.musicStationControlMode != MUSICSTATION_CONTROLL_MODE.BEATUP)
			{
				avatar_eff_judge_dic[pUser.avatarController].Show(index, pUser.combo, pisBomb);
			}
			else
			{
				avatar_eff_judge_dic[pUser.avatarController].Show(index, pisBomb);
			}

			break;
		}
		case MUSICSTATION_TOUCH_TEMPO_JUDGE.GREAT:
		case MUSICSTATION_TOUCH_TEMPO_JUDGE.COOL:
		case MUSICSTATION_TOUCH_TEMPO_JUDGE.BAD:
		case MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS:
		{
			avatar_eff_judge_dic[pUser.avatarController].Show(index, pisBomb);
			break;
		}
		}
	}
	
	public override void OnReciveEnterPlayer (long[] user_seqs, System.Net.IPEndPoint[] ipEndPoints, int[] states, bool pLoadingComplete, int pFailCnt, long[] pFailUser)
	{
		// An observer moves on through its own flow (ObserverMode.REQ_PLAYER_INFO, started in WAIT once the
		// stage is laid out), never on the players' loading notice, which can come before its WAIT ran.
		if(BaseStageForm<NetStageForm>.EnterTo.isObserverMode)
		{
			return;
		}

		// While waiting, players still in NONE take a sync state from their state code, and every
		// known player's endpoint is stored; user_seqs, ipEndPoints and states are read as
		// parallel arrays.
		if(currentState == MULTI_STATE.WAIT)
		{
			//Report Sync
			for(int i = 0; i < user_seqs.Length; i ++)
			{
				NetPlayer netPlayer = multiStageForm.GetPlayer(user_seqs[i]);
				
				if(netPlayer != null)
				{
					if(netPlayer.state == NET_PLAYER_STATE.NONE && states[i] > 0)
					{
						// State code 3 gives VIEW_SYNC, any other positive code gives SYNC, and 0
						// leaves NONE.
						netPlayer.state = (states[i] == 3) ? NET_PLAYER_STATE.VIEW_SYNC : NET_PLAYER_STATE.SYNC;
					}
					
					netPlayer.ep = ipEndPoints[i];
				}
			}
			
			//Check Game start
			if(pLoadingComplete == true)
			{
				// inPlayers is refreshed from the non-observer list before ALLOC reads it. Modes
				// other than VERSUS_SINGLE go straight to ALLOC, while VERSUS_SINGLE needs at
				// least one state code of 1 and otherwise goes to ENFORCE_TO_ROOM.
				inPlayers = multiStageForm.GetNotObserverPlayerList();

				if(BaseStageForm<NetStageForm>.EnterTo.stageMode != NetStageForm.STAGE_MODE.VERSUS_SINGLE)
				{
					SetState(MULTI_STATE.ALLOC);
					return;
				}
				
				bool isStart = false;

				for (int i = 0 ; i < states.Length ; i ++)
				{
					if (states[i] == 1)
					{
						isStart = true;
						break;
					}
				}
				
				if(isStart == true)
				{
					SetState(MULTI_STATE.ALLOC);
				}
				else
				{
					SetState(MULTI_STATE.ENFORCE_TO_ROOM);
				}
			}
		}
		else
		{
			// Outside WAIT, a player already out of NONE with state code 3 or 4 becomes VIEW_SYNC,
			// and endpoints are refreshed.
			for(int i = 0; i < user_seqs.Length; i ++)
			{
				NetPlayer netPlayer = GetPlayer(user_seqs[i]);
				
				if(netPlayer != null)
				{
					if(netPlayer.state != NET_PLAYER_STATE.NONE && (states[i] == 3 || states[i] == 4))
					{
						netPlayer.state = NET_PLAYER_STATE.VIEW_SYNC;
					}
					
					netPlayer.ep = ipEndPoints[i];
				}
			}
		}
	}
	
	protected override void ENFORCE_DELETE_ANIM()
	{
		if(avatarCtrl != null)
		{
			avatarCtrl.ENFORCE_DELETE_ANIMS ();
		}
	}
	
	/// <summary>
	/// Called repeatedly by the master during its READY send window.
	/// </summary>
	public void SetBeginGame()
	{
		netHandler.BeginGame();
	}

	/// <summary>
	/// Both begin notices set the same flag that non-master players poll in READY.
	/// </summary>
	public void OnReciveBeginGame()
	{
		_isBeginRecive = true;
	}

	public void OnReciveBeginBeatupGame()
	{
		_isBeginRecive = true;
	}

	/// <summary>
	/// The echo of the local player's own judge only refreshes its endpoint; judges from peers go
	/// through OnUpdateUserScore.
	/// </summary>
	public void OnReciveP2PJudge (long pUserSeq, int pScore, bool pIsSuccess, int pLatestJudge, 
	                              int pCombo, int pPetState, int pCurrentChabo, bool pisBomb, float pBeatupDanceGauge, System.Net.IPEndPoint pIPEndPoint)
	{
		if(pUserSeq == myPlayer.user_seq)
		{
			myPlayer.ep = pIPEndPoint;
			return;
		}
		
		OnUpdateUserScore(pUserSeq, pScore, pIsSuccess, pLatestJudge, pCombo, pPetState, pCurrentChabo, pisBomb, pBeatupDanceGauge, pIPEndPoint);
	}
}
