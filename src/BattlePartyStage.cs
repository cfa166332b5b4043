/*
 * Runs a networked party battle in which players dance against a boss NPC, as a coroutine state
 * machine on top of MultiStageBase. Each STATE_ coroutine does its work, may call SetState, and
 * then idles until currentState moves on. Four helper components (init, UI, score calculator,
 * avatar manager) are fetched or added lazily on the same GameObject, and STATE_INIT hands them
 * this stage through Ready before they are used. Music-station callbacks switch between ace and
 * perfect dance modes and step a shuffled ace order held in aceOrderGroup, aceOrderIdx and
 * aceOrderCnt. Scores arrive from the local calculator and from peers through OnUpdateUserScore,
 * and at the end a player client resends its tallies until OnReciveGameResult takes the server
 * result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class BattlePartyStage : MultiStageBase
{
	/// <summary>
	/// Stays NONE until the first switch madi. After that, OnMusicStation_UpdateMadi only toggles
	/// between ACE_BATTLE and PERFECT_BATTLE.
	/// </summary>
	public enum DanceState
	{
		NONE,
		ACE_BATTLE,
		PERFECT_BATTLE
	}

	/// <summary>
	/// PlaySFX is called in this class with the bare integers 0, 1, 2 and 7. Their positions here
	/// are ingame_bp_intro, ingame_bp_intro_hidden, ingame_bp_ace and ingame_result_win, so
	/// reordering these members changes which index names which entry.
	/// </summary>
	public enum STAGE_SFX
	{
		ingame_bp_intro,
		ingame_bp_intro_hidden,
		ingame_bp_ace,
		synchro_perfect,
		ingame_bp_grand,
		ingame_bp_fantastic,
		vioce_fighting,
		ingame_result_win,
		ingame_result_lose,
		ingame_result_score,
		ingame_result_numberroll
	}

	/// <summary>
	/// GetCalculateAceChabo folds chabo counts above this value by modulo. For example, 40 becomes
	/// 6, while 34 itself stays 34.
	/// </summary>
	private static readonly int ACE_CYCLE_CHABO = 34;

	/// <summary>
	/// A folded chabo count divisible by this marks a point where the ace turn advances.
	/// </summary>
	private static readonly int ACE_ALONE_CHABO = 4;

	/// <summary>
	/// At a folded chabo divisible by this, OnMusicStation_EndChabo dances with the current ace
	/// before advancing, instead of after.
	/// </summary>
	private static readonly int ACE_FINISH_CHABO = 16;

	/// <summary>
	/// Once aceOrderCnt + 1 reaches this, SHOW_NOTIFIATION_ACE returns false and the finish notice
	/// is shown instead of an ace notice.
	/// </summary>
	private static readonly int Finish_COUNT = 4;

	/// <summary>
	/// A -1 sentinel with two uses: as an index it means no current ace in aceOrderIdx and
	/// aceOrderCnt, and as a slot it is passed to DO_ACE_DANCE to mean every slot.
	/// </summary>
	public static readonly int ALL_SLOT = -1;

	public BattlePartyStage.DanceState nowMode;

	public NetPlayer bossNPC;

	private BattlePary_NetHandler _castNetHandler;

	/// <summary>
	/// Counts ace advances in the current ace round. It starts at -1 and is reset to -1 when the
	/// round ends in InCreaseNotiIndex.
	/// </summary>
	private int aceOrderCnt;

	/// <summary>
	/// Index into aceOrderGroup of the current ace, or ALL_SLOT. It must be checked before
	/// indexing, because -1 is not a valid index.
	/// </summary>
	public int aceOrderIdx;

	/// <summary>
	/// Slot numbers of the non-boss players in shuffled order. It is rebuilt by GetAceOrdering one
	/// madi before each ace mode starts.
	/// </summary>
	public int[] aceOrderGroup;

	/// <summary>
	/// Filled by OnReciveEnterPlayer (1 in editor mode) and passed to the observer and to
	/// InitAvatars.
	/// </summary>
	public int crewGROUP;

	public int crewID;

	/// <summary>
	/// Expected party size, set in STATE_INIT. STATE_ALLOC rejects other player counts, ace indices
	/// wrap by it, and ENDING caps the reported players at it.
	/// </summary>
	public int playerCnt;

	private BattlePartyInit _prepare;
	private BattlePartyUI _uiMrg;
	private BattlePartyScoreCalcuater _scoreCal;
	private BattleParyAvatarMgr _avatarMgr;
	/// <summary>
	/// Absolute realtime deadline, 40 s after STATE_INIT starts. Non-master clients in STATE_READY
	/// start the music once it passes, even without the begin signal.
	/// </summary>
	private float LAST_TIMEOUT_PT;

	/// <summary>
	/// Reads through avatarCtrl, whose getter adds the avatar manager component if it is missing.
	/// </summary>
	public bool IsHiddenBoss => avatarCtrl != null && avatarCtrl.IsHiddenBoss;

	/// <summary>
	/// Casts baseNetHandle once and caches the result. The cast throws if the base handler is of
	/// another type.
	/// </summary>
	public BattlePary_NetHandler netHandler
	{
		get
		{
			if (_castNetHandler == null)
			{
				_castNetHandler = (BattlePary_NetHandler)baseNetHandle;
			}
			return _castNetHandler;
		}
	}

	/// <summary>
	/// Returns the component from this GameObject, adding one if none exists, and caches it.
	/// uiCtrl, scoreCal and avatarCtrl below follow the same pattern.
	/// </summary>
	public BattlePartyInit prepare
	{
		get
		{
			if (_prepare == null)
			{
				_prepare = base.gameObject.GetComponent<BattlePartyInit>();
			}
			if (_prepare == null)
			{
				_prepare = base.gameObject.AddComponent<BattlePartyInit>();
			}
			return _prepare;
		}
	}

	public BattlePartyUI uiCtrl
	{
		get
		{
			if (_uiMrg == null)
			{
				_uiMrg = base.gameObject.GetComponent<BattlePartyUI>();
			}
			if (_uiMrg == null)
			{
				_uiMrg = base.gameObject.AddComponent<BattlePartyUI>();
			}
			return _uiMrg;
		}
	}


	public BattlePartyScoreCalcuater scoreCal
	{
		get
		{
			if(_scoreCal == null)
			{
				_scoreCal = base.gameObject.GetComponent<BattlePartyScoreCalcuater>();
			}
			if(_scoreCal == null)
			{
				_scoreCal = base.gameObject.AddComponent<BattlePartyScoreCalcuater>();
			}
			return _scoreCal;
		}
	}

	public BattleParyAvatarMgr avatarCtrl
	{
		get
		{
			if (_avatarMgr == null)
			{
				_avatarMgr = base.gameObject.GetComponent<BattleParyAvatarMgr>();
			}
			if (_avatarMgr == null)
			{
				_avatarMgr = base.gameObject.AddComponent<BattleParyAvatarMgr>();
			}
			return _avatarMgr;
		}
	}

	/// <summary>
	/// The base init runs first. Then playerCnt is fixed: 2 for couple mode, 4 otherwise.
	/// </summary>
	protected override IEnumerator STATE_INIT()
	{
		LAST_TIMEOUT_PT = Time.realtimeSinceStartup + 40f;
		yield return StartCoroutine(base.STATE_INIT());
		// The party's size, as the room's start check counts it (was never set, so every party force-exited).
		playerCnt = BaseStageForm<NetStageForm>.EnterTo.stageMode == NetStageForm.STAGE_MODE.COUPLE_BATTLE_PARTY ? 2 : 4;
		// The UI, avatar and score components get this stage through Ready before prepare.Ready
		// runs with HideUI as its callback.
		uiCtrl.Ready(this);
		avatarCtrl.Ready(this);
		scoreCal.Ready(this);
		// Both counters start at ALL_SLOT, so the first InCreaseNotiIndex brings them to 0.
		aceOrderIdx = (aceOrderCnt = BattlePartyStage.ALL_SLOT);
		yield return StartCoroutine(prepare.Ready(this, uiCtrl.gameObject, new Action(uiCtrl.HideUI), string.Empty));
		// Every state coroutine ends with a loop like this, idling until SetState elsewhere moves
		// currentState on.
		while (currentState == MULTI_STATE.INIT)
		{
			yield return WaitSecond.EndOfFrame;
		}
	}

	/// <summary>
	/// Order matters here: InitMusicStation wires this class's callbacks into the station, and
	/// InitPickDance then reads musicStation.musicInfo for its totals.
	/// </summary>
	protected IEnumerator STATE_WAIT()
	{
		prepare.InitEnvironment(uiCtrl);
		prepare.InitMusicStation(this, randomIndexer, OnMusicStation_State, OnMusicStation_UpdateMadi, OnMusicStation_BeginChabo, OnMusicStation_EndChabo, scoreCal.OnMusicStation_ResultTempo);
		prepare.InitPickDance(musicStation.musicInfo.totalFinish, musicStation.musicInfo.totalChabo, this, randomIndexer);
		prepare.InitDance(this);
		yield return StartCoroutine(prepare.WaitPlayer(this));
		while (currentState == MULTI_STATE.WAIT)
		{
			yield return WaitSecond.EndOfFrame;
		}
	}

	/// <summary>
	/// The party is rejected, with ForceExit(0), if any player is null or has exited, or if a
	/// non-observer sees a player count other than playerCnt. For example, three players in a
	/// couple party fail. The separate empty check is needed because the loop never runs on an
	/// empty list.
	/// </summary>
	protected IEnumerator STATE_ALLOC()
	{
		FirebaseLogEvnet.Instance.FirebaseLogEvent("IN_GAME", "GAMEMODE", DynamicEnvironment.SyncPrevPvpMode.ToString());
		bool isValid = true;
		for (int i = 0; i < inPlayers.Count; i++)
		{
			if (inPlayers[i] == null || inPlayers[i].state == NET_PLAYER_STATE.EXIT || (inPlayers.Count != playerCnt && !myPlayer.isObserver))
			{
				isValid = false;
				break;
			}
		}
		if (inPlayers.Count == 0)
		{
			isValid = false;
		}
		if (!isValid)
		{
			ForceExit(0L);
		}
		else
		{
			// Only non-observers send player info, and only when the room allows observers.
			if (multiStageForm.isAllowObserver && !myPlayer.isObserver)
			{
				yield return StartCoroutine(observer.SET_PLAYER_INFO(inPlayers, crewGROUP, crewID));
			}
			prepare.InitAllocateCamAnim(uiCtrl.GetStageCam);
			prepare.InitAvatars(this, avatarCtrl, crewGROUP, crewID, ownArrow);
			prepare.InitAvatarPosition(avatarCtrl, inPlayers);
			// Boss judgements for the whole song are computed here from total chabo, boss
			// parameters and randomIndexer.
			scoreCal.CalculateBossJudgement(musicStation.musicInfo.totalChabo, avatarCtrl.bossParam, randomIndexer);
			// The sync loading scene is set to full progress now and deleted only after the UI has
			// finished initializing.
			if (UISceneController.Instance.compSynScene != null)
			{
				UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(1f);
			}
			uiCtrl.SetToggle();
			uiCtrl.ActivateStageBackBtn(false);
			yield return StartCoroutine(uiCtrl.InitUI(inPlayers.Count));
			if (UISceneController.Instance.compSynScene != null)
			{
				UISceneController.Instance.compSynScene.Delete();
			}
			SetState(MULTI_STATE.SHOW_FX);
		}
		while (currentState == MULTI_STATE.ALLOC)
		{
			yield return WaitSecond.EndOfFrame;
		}
	}

	protected IEnumerator STATE_SHOW_FX()
	{
		if (IsHiddenBoss)
		{
			avatarCtrl.fx_battleparty_hidden.transform.SetParent(uiCtrl.GetStageCam.gameObject.transform);
			avatarCtrl.fx_battleparty_hidden.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
			avatarCtrl.fx_battleparty_hidden.transform.localPosition = new Vector3(0f, 0.2f, 1f);
			avatarCtrl.fx_battleparty_hidden.transform.localRotation = Quaternion.Euler(new Vector3(0f, -180f, 0f));
			PlaySFX(1);
			PlaySFX(0);
			avatarCtrl.fx_battleparty_hidden.SetActive(true);
		}
		else
		{
			PlaySFX(0);
		}
		uiCtrl.GetStageCam.ShowBattleBossNPC();
		yield return WaitSecond.Get(5f);
		avatarCtrl.fx_battleparty_hidden.transform.SetParent(base.transform);
		avatarCtrl.fx_battleparty_hidden.SetActive(false);
		yield return WaitSecond.EndOfFrame;
		uiCtrl.GetStageCam.ShowBattleUsers();
		yield return WaitSecond.Get(5f);
		uiCtrl.GetStageCam.EndDance();
		yield return StartCoroutine(musicStation.ShowMusicInfo());
		SetState(MULTI_STATE.READY);
		while (currentState == MULTI_STATE.SHOW_FX)
		{
			yield return WaitSecond.EndOfFrame;
		}
	}

	/// <summary>
	/// The three roles handle the start differently. Observers request sync info and wait for the
	/// state to change elsewhere. The master waits 2 s, then sends BeginGame every 0.1 s for 1.5 s
	/// (about 15 sends) and starts the music. Other players wait for the begin signal, with
	/// fallbacks.
	/// </summary>
	protected IEnumerator STATE_READY()
	{
		if (myPlayer.isObserver)
		{
			yield return StartCoroutine(observer.REQ_SYNC_INFO());
		}
		else if (myPlayer.isMaster)
		{
			yield return WaitSecond.Get(2f);
			float beginTime = Time.realtimeSinceStartup;
			while (Time.realtimeSinceStartup - beginTime < 1.5f)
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
			float waitUpdate = Time.realtimeSinceStartup;
			while (Time.realtimeSinceStartup - waitUpdate < 8f)
			{
				yield return WaitSecond.Get(0.01f);
				// Music starts no earlier than 3.5 s into the wait. A signal at 1 s starts the
				// music at about 3.5 s; a signal at 5 s starts it at about 5 s.
				if (_isBeginRecive && Time.realtimeSinceStartup - waitUpdate >= 3.5f)
				{
					SetState(MULTI_STATE.BEGIN_MUSIC);
					yield break;
				}
			}
			// After 8 s without the signal: a dead connection force-exits, a passed 40 s deadline
			// starts at once, and otherwise the client waits for the signal or the deadline and
			// then starts.
			if (!_isBeginRecive)
			{
				if (!netHandler.isNetAlive)
				{
					ForceExit(0L);
					while (currentState == MULTI_STATE.READY)
					{
						yield return WaitSecond.EndOfFrame;
					}
					yield break;
				}
				else if (LAST_TIMEOUT_PT < Time.realtimeSinceStartup)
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
			SetState(MULTI_STATE.BEGIN_MUSIC);
		}
		while (currentState == MULTI_STATE.READY)
		{
			yield return WaitSecond.EndOfFrame;
		}
	}

	protected IEnumerator STATE_BEGIN_MUSIC()
	{
		uiCtrl.ShowUI();
		uiCtrl.ActivateStageBackBtn(true);
		// DoPlayMusic is started without being awaited, so this state only idles while the music
		// plays.
		StartCoroutine(DoPlayMusic());
		while (currentState == MULTI_STATE.BEGIN_MUSIC)
		{
			yield return WaitSecond.EndOfFrame;
		}
		yield break;
	}

	/// <summary>
	/// Subscribes both score handlers, plays the song, and waits first for the station and then for
	/// its player to stop. The state moves to ENDING only if it is still earlier in MULTI_STATE
	/// order, since OnMusicStation_EndChabo may already have moved it.
	/// </summary>
	private IEnumerator DoPlayMusic()
	{
		scoreCal.onResultCalUserScore += OnResultCompleteCalUserScore;
		scoreCal.onResultCalBossScore += OnResultCompleteCalBossScore;
		musicStation.PlayMusic(CrownHelper.CrownType.d, false);
		while (musicStation.isPlaying)
		{
			yield return WaitSecond.EndOfFrame;
		}
		while (musicStation.musicPlayer.isPlaying)
		{
			yield return WaitSecond.EndOfFrame;
		}
		if (currentState < MULTI_STATE.ENDING)
		{
			SetState(MULTI_STATE.ENDING);
		}
		yield break;
	}

	/// <summary>
	/// Clears the finish effect, animations and UI, then waits 1 s. Observers then destroy every
	/// AvatarController object, reset timeScale and return to the game room page.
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
			GameLib.AvatarController[] destroyAvatars = FindObjectsOfType<GameLib.AvatarController>();
			for (int i = 0; i < destroyAvatars.Length; i++)
			{
				DestroyImmediate(destroyAvatars[i].gameObject);
			}
			Time.timeScale = 1f;
			DynamicEnvironment.SetFinishMode(UIHelper.GameMode.PVP_CLEAR);
			UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_GAMEROOM, false, true, false);
		}
		else
		{
			// A player client resends its tallies every 0.5 s until isRecivedResult is set. After
			// 15 s without a result it calls ForceExit, with the nickname when the avatar chain
			// exists and with 0L otherwise, and then waits while the state stays ENDING.
			float waitStart = Time.realtimeSinceStartup;
			while (!isRecivedResult)
			{
				if (Time.realtimeSinceStartup - waitStart > 15f)
				{
					if (myPlayer != null && myPlayer.avatarController != null && myPlayer.avatarController.avatarBase != null)
					{
						ForceExit(myPlayer.avatarController.avatarBase.GetNickname());
					}
					else
					{
						ForceExit(0L);
					}
					while (currentState == MULTI_STATE.ENDING)
					{
						yield return WaitSecond.EndOfFrame;
					}
					continue;
				}
				// Reports at most playerCnt players, taken from the front of inPlayers.
				int userLength = Mathf.Min(inPlayers.Count, playerCnt);
				long[] userSeqs = new long[userLength];
				int[] scores = new int[userLength];
				long totalScore = 0L;
				for (int i = 0; i < userLength; i++)
				{
					userSeqs[i] = inPlayers[i].user_seq;
					scores[i] = inPlayers[i].score.RawValue;
					totalScore += (long)inPlayers[i].score.RawValue;
				}
				int fantasticCnt = 0;
				int grandCnt = 0;
				int syncCnt = 0;
				// Counts only chabos where cha_j / 17 is even and cha_j % 17 is 0, or cha_j / 17
				// is odd and cha_j % 17 is from 1 to 16. Starting at 18, the kept chabos are
				// 18–34, 52–68, 86–102 and so on.
				for (int cha_j = 18; cha_j < musicStation.currentCHABO; cha_j++)
				{
					int section = cha_j / 17 % 2;
					int step = cha_j % 17;
					bool skip = true;
					if (section == 0 && step == 0)
					{
						skip = false;
					}
					else if (section == 1 && 0 < step && step < 17)
					{
						skip = false;
					}
					if (skip)
					{
						continue;
					}
					// goodCnt counts the non-boss players whose judge at this chabo is 1. A count
					// of 2, 3 or 4 adds to the sync, grand or fantastic tally; 0 or 1 adds
					// nothing.
					int goodCnt = 0;
					for (int user_j = 0; user_j < inPlayers.Count; user_j++)
					{
						if (inPlayers[user_j].user_seq != BattleParyAvatarMgr.BOSS_SEQ)
						{
							if (inPlayers[user_j].judgeResults[cha_j] == 1)
							{
							    goodCnt++;
							}
						}
					}
					switch (goodCnt)
					{
					case 2:
						syncCnt++;
						break;
					case 3:
						grandCnt++;
						break;
					case 4:
						fantasticCnt++;
						break;
					}
				}
				netHandler.SetGameResult(musicStation.maxComboPerfect, musicStation.countPerfect, musicStation.countGreat, musicStation.countCool, musicStation.countBad, musicStation.countMiss, userSeqs.Length, userSeqs, scores, bossNPC.score.RawValue, totalScore, fantasticCnt, grandCnt, syncCnt);
				yield return WaitSecond.Get(0.5f);
			}
		}
		while (currentState == MULTI_STATE.ENDING)
		{
			yield return WaitSecond.EndOfFrame;
		}
	}

	/// <summary>
	/// Only logs the result event, then idles. The result display is driven from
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
	/// Maps music-station phases to the UI: the intro logo, then the start timer, then the finish
	/// message with finish effects turned on at FINISH_START and off at FINISH_END.
	/// </summary>
	private void OnMusicStation_State(MusicStation.MUSICSTATION_STATE pState)
	{
		switch (pState)
		{
		case MusicStation.MUSICSTATION_STATE.DISPLAYING_MUSIC_INFO:
			StartCoroutine(uiCtrl.SHOW_BATTLE_INTROLOGO());
			break;
		case MusicStation.MUSICSTATION_STATE.DISPLAYING_MUSIC_READY:
			StartCoroutine(uiCtrl.BEGIN_MUSICTIMER());
			break;
		case MusicStation.MUSICSTATION_STATE.DISPLAYING_MUSIC_PLAYING:
			break;
		case MusicStation.MUSICSTATION_STATE.FINISH_START:
			StartCoroutine(SHOW_FINISH_MSG());
			avatarCtrl.SHOW_FINISH_FX(true);
			break;
		case MusicStation.MUSICSTATION_STATE.FINISH_END:
			avatarCtrl.SHOW_FINISH_FX(false);
			break;
		}
	}

	/// <summary>
	/// Stores the new mode first. NONE shows nothing. Other modes show their effect for one madi's
	/// play time, and going from PERFECT_BATTLE back to ACE_BATTLE also returns the couple avatars
	/// to their ace positions.
	/// </summary>
	private void UPDATE_DANCEMODE(BattlePartyStage.DanceState pState)
	{
		BattlePartyStage.DanceState danceState = nowMode;
		nowMode = pState;
		if (nowMode == BattlePartyStage.DanceState.NONE)
		{
			return;
		}
		StartCoroutine(uiCtrl.SHOW_DANCEMODE_FX(pState, musicStation.madiPlayTime));
		if (danceState == BattlePartyStage.DanceState.PERFECT_BATTLE && nowMode == BattlePartyStage.DanceState.ACE_BATTLE)
		{
			StartCoroutine(avatarCtrl.COUPLE_REVERT_ACE_POSITION(inPlayers));
		}
	}

	/// <summary>
	/// Announces the ace at index aceOrderCnt + 1, wrapped by playerCnt, without advancing any
	/// counter. For example, aceOrderCnt -1 announces aceOrderGroup[0]. It returns true even when
	/// no player holds that slot, and false only when the index reaches Finish_COUNT.
	/// </summary>
	private bool SHOW_NOTIFIATION_ACE()
	{
		int pIDX = aceOrderCnt + 1;
		if (pIDX >= BattlePartyStage.Finish_COUNT)
		{
			return false;
		}
		int pSlot = aceOrderGroup[pIDX % playerCnt];
		int viewIdx = -1;
		for (int i = 0; i < inPlayers.Count; i++)
		{
			if (inPlayers[i].slot == pSlot)
			{
				viewIdx = i;
				break;
			}
		}
		if (viewIdx > -1)
		{
			string pName = inPlayers[viewIdx].avatarController.avatarBase.GetNickname();
			PlaySFX(2);
			StartCoroutine(uiCtrl.SHOW_ACE_NOTIFICATION(pName, musicStation.madiPlayTime * 2f));
		}
		return true;
	}

	private void OnMusicStation_UpdateMadi(int pCurrentMadi, int pCurrentAni)
	{
		// Modes switch on a 37-madi cycle starting one madi before startMADI. isBeforeSwitchMadi fires one madi
		// earlier still, so the ace order and the first notice are ready before ACE_BATTLE begins.
		bool isSwitchMadi = (pCurrentMadi - (musicStation.musicInfo.startMADI - 1)) % 37 == 0;
		bool isBeforeSwitchMadi = (pCurrentMadi - (musicStation.musicInfo.startMADI - 2)) % 37 == 0;
		// With startMADI 5, modes switch at madi 4, 41, 78 and so on, and isBeforeSwitchMadi fires
		// at 3, 40, 77.
		if (isSwitchMadi)
		{
			BattlePartyStage.DanceState danceState = nowMode;
			if (danceState == BattlePartyStage.DanceState.NONE || danceState == BattlePartyStage.DanceState.PERFECT_BATTLE)
			{
				UPDATE_DANCEMODE(BattlePartyStage.DanceState.ACE_BATTLE);
			}
			else if (danceState == BattlePartyStage.DanceState.ACE_BATTLE)
			{
				UPDATE_DANCEMODE(BattlePartyStage.DanceState.PERFECT_BATTLE);
			}
		}
		// The order is rebuilt only when the next switch leads into ACE_BATTLE. The first ace is
		// announced, and both counters move from -1 to 0.
		if (isBeforeSwitchMadi && (nowMode == BattlePartyStage.DanceState.NONE || nowMode == BattlePartyStage.DanceState.PERFECT_BATTLE))
		{
			aceOrderGroup = GetAceOrdering();
			SHOW_NOTIFIATION_ACE();
			InCreaseNotiIndex();
		}
	}

	/// <summary>
	/// Observers have countMissPanelty set to 1 every chabo. In ace mode, a player who is not the
	/// current ace gets one more penalty point per chabo. The ace, or any player when the index is
	/// ALL_SLOT, has the count reset unless its latest judge is 5.
	/// </summary>
	private void OnMusicStation_BeginChabo(int pLev, int pCurrentChabo, int pTotalChabo, bool pIsFinish)
	{
		if (myPlayer.isObserver)
		{
			musicStation.countMissPanelty = 1;
		}
		if (nowMode == BattlePartyStage.DanceState.ACE_BATTLE && 
			aceOrderIdx != ALL_SLOT && aceOrderGroup[aceOrderIdx] != myPlayer.slot)
		{
			musicStation.countMissPanelty++;
		}
		else if (nowMode == BattlePartyStage.DanceState.ACE_BATTLE && myPlayer.latestJudge != 5)
		{
			musicStation.countMissPanelty = 0;
		}
		// Short-circuiting means the next ace is announced only at ace boundaries. When no ace is
		// left, the finish notice is shown instead.
		if (nowMode == BattlePartyStage.DanceState.ACE_BATTLE && 
			IsPrevIncreaseNotiIdx(pCurrentChabo) && !SHOW_NOTIFIATION_ACE())
		{
			StartCoroutine(uiCtrl.SHOW_FINISH_NOTIFICATION(musicStation.madiPlayTime * 2f));
		}
	}

	/// <summary>
	/// In ace mode at a folded chabo divisible by 4, the ace turn advances. For example, at chabo
	/// 16 the current ace dances and then the turn advances; at chabo 8 the turn advances first and
	/// the new ace dances; at chabo 6 nothing advances. The Clamp maps ALL_SLOT to index 0 here.
	/// </summary>
	private void OnMusicStation_EndChabo(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, int pLevel, int pCurrentChabo, bool pIsFinish)
	{
		BattlePartyStage.DanceState danceState = nowMode;
		if (danceState == BattlePartyStage.DanceState.ACE_BATTLE)
		{
			if (IsPrevIncreaseNotiIdx(pCurrentChabo))
			{
				if (IsAfterInCreaseNotiIdx(pCurrentChabo))
				{
					StartCoroutine(avatarCtrl.DO_ACE_DANCE(pResultJudge, aceOrderGroup[Mathf.Clamp(aceOrderIdx, 0, playerCnt - 1)], pCurrentChabo, pIsFinish));
					InCreaseNotiIndex();
				}
				else
				{
					InCreaseNotiIndex();
					StartCoroutine(avatarCtrl.DO_ACE_DANCE(pResultJudge, (aceOrderIdx != ALL_SLOT) ? aceOrderGroup[aceOrderIdx] : ALL_SLOT, pCurrentChabo, pIsFinish));
				}
			}
			else
			{
				StartCoroutine(avatarCtrl.DO_ACE_DANCE(pResultJudge, (aceOrderIdx != ALL_SLOT) ? aceOrderGroup[aceOrderIdx] : ALL_SLOT, pCurrentChabo, pIsFinish));
			}
		}
		else if (danceState == BattlePartyStage.DanceState.PERFECT_BATTLE)
		{
			StartCoroutine(avatarCtrl.DO_PERFECT_DANCE(pResultJudge, pCurrentChabo, pIsFinish));
		}
		// The boss score updates every chabo in any mode. Reaching totalChabo moves to ENDING
		// unless the state is already ENDING or a result has arrived.
		scoreCal.OnMusicStation_ResultTempoBoss(pIsFinish);
		if (pCurrentChabo >= musicStation.musicInfo.totalChabo && currentState != MULTI_STATE.ENDING && !isRecivedResult)
		{
			SetState(MULTI_STATE.ENDING);
		}
	}

	/// <summary>
	/// isRecivedResult is set first so STATE_ENDING stops resending even for a null result. A
	/// repeated call returns once the state is GAME_RESULT. Result arrays are read in parallel with
	/// userSeqs, and any exception, such as a shorter array, force-exits.
	/// </summary>
	public void OnReciveGameResult(BattlePary_NetHandler.BattleResult pResult)
	{
		isRecivedResult = true;
		if (pResult == null)
		{
			ForceExit(0L);
			return;
		}
		if (myPlayer.isObserver)
		{
			return;
		}
		var results = new List<NetPlayer>();
		try
		{
			if (currentState == MULTI_STATE.GAME_RESULT)
			{
				return;
			}
			SetState(MULTI_STATE.GAME_RESULT);
			// The first pass also marks each known player END; the second collects the players in
			// result order for the result window.
			for (int i = 0; i < pResult.userSeqs.Length; i++)
			{
				NetPlayer player = GetPlayer(pResult.userSeqs[i]);
				if (player != null)
				{
					player.score.RawValue = pResult.scores[i];
					player.xPerfect = pResult.xPerfect[i];
					player.Perfect = pResult.perfect[i];
					player.Great = pResult.great[i];
					player.Cool = pResult.cool[i];
					player.Bad = pResult.bad[i];
					player.Miss = pResult.miss[i];
					player.state = NET_PLAYER_STATE.END;
				}
			}
			for (int i = 0; i < pResult.userSeqs.Length; i++)
			{
				NetPlayer netPlayer = GetPlayer(pResult.userSeqs[i]);
				if (netPlayer == null)
				{
					continue;
				}
				netPlayer.score.RawValue = pResult.scores[i];
				netPlayer.xPerfect = pResult.xPerfect[i];
				netPlayer.Perfect = pResult.perfect[i];
				netPlayer.Great = pResult.great[i];
				netPlayer.Cool = pResult.cool[i];
				netPlayer.Bad = pResult.bad[i];
				netPlayer.Miss = pResult.miss[i];
				results.Add(netPlayer);
			}
			// The rank argument is always 1.
			StartCoroutine(SHOW_RESULT(1, pResult, results.ToArray()));
		}
		catch (Exception)
		{
			ForceExit(0L);
		}
	}

	/// <summary>
	/// Plays the result motion and win sound, then after 1 s applies den, experience and roulette
	/// tickets before showing the score, message and result window. After 3 s it shows the level-up
	/// and new-episode popups one at a time, each waiting for its close callback.
	/// </summary>
	private IEnumerator SHOW_RESULT(int pMyRank, BattlePary_NetHandler.BattleResult pResult, NetPlayer[] pNetPlayers)
	{
		avatarCtrl.RESULT_MOTION(pResult.isWinState);
		uiCtrl.GetStageCam.StartPVPResult();
		PlaySFX(7);
		yield return WaitSecond.Get(1f);
		GameLib.NetManager.SetUserAddDen(pResult.den + pResult.bonus_den);
		GameLib.NetManager.SetUserUpdateExp(pResult.after_lev, pResult.after_exp, pResult.after_maxExp);
		// The old ticket count is saved before the update so PopRouletteTicket can compare it with
		// the new one.
		GameLib.GameConfiguration.Instance.prevTicket = NetManager.monetary.to;
		NetManager.SetUserUpdateRouletteTicket(pResult.after_to);
		GameUtil.PopRouletteTicket(NetManager.monetary.to, GameLib.GameConfiguration.Instance.prevTicket);
		StartCoroutine(uiCtrl.SHOW_RESULT_SC(pResult.BossScore, pResult.SumOfUserScore, pResult.BonusScore, pResult.FantaCnt, pResult.GrandCnt, pResult.SyncCnt));
		StartCoroutine(uiCtrl.SHOW_RESULT_MSG(pResult.isWinState));
		resultWindow.Show(pMyRank, pResult.den, pResult.bonus_den, pResult.exp, pResult.bonus_exp, pResult.before_lev, pResult.before_exp, pResult.before_maxExp, pResult.after_lev, pResult.after_exp, pResult.after_maxExp, myPlayer, pNetPlayers, pResult.bp, pResult.cp, pResult.petOn, pResult.djBoxOn, pResult.kissOn, pResult.syncPerfectOn, pResult.bonus_cp, pResult.buff_exp, pResult.buff_den, pResult.buff_Gem, pResult.buff_cp, pResult.buff_bp, pResult.bonus_bp, pResult.vipOn);
		yield return WaitSecond.Get(3f);
		// The level-up and episode pop-ups are skipped when no popup is assigned.
		if (storyResultPopup == null)
		{
			yield break;
		}
		bool isPopupNext = false;
		if (pResult.before_lev != pResult.after_lev)
		{
			storyResultPopup.Show(Story_Result_Popup.STORYMODE_RESULT_POPUP_STATE.LEVEL_UP, pResult.after_lev, delegate ()
			{
				isPopupNext = true;
			});
			while (!isPopupNext)
			{
				yield return WaitSecond.EndOfFrame;
			}
			yield return WaitSecond.Get(0.5f);
		}
		if (pResult.before_epi != pResult.after_epi)
		{
			// Reset so the episode popup waits for its own callback, not the level-up one.
			isPopupNext = false;
			storyResultPopup.Show(Story_Result_Popup.STORYMODE_RESULT_POPUP_STATE.NEW_EPISODE_OPEN, pResult.after_epi, delegate ()
			{
				isPopupNext = true;
			});
			while (!isPopupNext)
			{
				yield return WaitSecond.EndOfFrame;
			}
		}
	}

	/// <summary>
	/// Broadcasts the same score twice, one frame apart, because yield return 0 resumes on the next
	/// frame.
	/// </summary>
	private IEnumerator SEND_RESULT_SCORE(int pScore, bool pIsSuccess, int pLatestJudge, int pCombo, int pPetState, int pCurrentChabo, bool pisBomb)
	{
		for (int i = 0; i < 2; i++)
		{
			netHandler.BroadCastScore(pScore, pIsSuccess, pLatestJudge, pCombo, pPetState, pCurrentChabo, pisBomb);
			yield return 0;
		}
		yield break;
	}

	/// <summary>
	/// The local player's score is broadcast to peers and applied locally with the player's current
	/// endpoint.
	/// </summary>
	private void OnResultCompleteCalUserScore(int pScore, bool pIsSuccess, int pLatestJudge, int pCombo, int pPetState, int pCurrentChabo, bool pisBomb)
	{
		StartCoroutine(SEND_RESULT_SCORE(pScore, pIsSuccess, pLatestJudge, pCombo, pPetState, pCurrentChabo, pisBomb));
		OnUpdateUserScore(myPlayer.user_seq, pScore, pIsSuccess, pLatestJudge, pCombo, pPetState, pCurrentChabo, pisBomb, myPlayer.ep);
	}

	/// <summary>
	/// The boss score is applied only locally; it is not broadcast.
	/// </summary>
	private void OnResultCompleteCalBossScore(int pScore, bool pIsSuccess, int pLatestJudge, int pCombo, int pPetState, int pCurrentChabo, bool pisBomb)
	{
		OnUpdateUserScore(bossNPC.user_seq, pScore, pIsSuccess, pLatestJudge, pCombo, pPetState, pCurrentChabo, pisBomb, bossNPC.ep);
	}

	/// <summary>
	/// Updates are ignored for unknown players or before BEGIN_MUSIC. An exited player keeps its
	/// stats but still gets its endpoint and judge effect updated. The judge is stored only when
	/// the chabo is within judgeResults, which STATE_ENDING reads. The totals are then rebuilt from
	/// all players: non-boss scores are summed and the boss score is assigned.
	/// </summary>
	private void OnUpdateUserScore(long pUserSeq, int pScore, bool pIsSuccess, int pLatestJudge, int pCombo, int pPetState, int pCurrentChabo, bool pisBomb, IPEndPoint pIPEndPoint)
	{
		NetPlayer player = GetPlayer(pUserSeq);
		if (player == null || currentState < MULTI_STATE.BEGIN_MUSIC)
		{
			return;
		}
		if (player.state != NET_PLAYER_STATE.EXIT)
		{
			player.score.RawValue = pScore;
			player.state = ((!pIsSuccess) ? NET_PLAYER_STATE.CLEAR_FAIL : NET_PLAYER_STATE.CLAER_SUCCESS);
			player.latestJudge = pLatestJudge;
			player.currentChabo = pCurrentChabo;
			player.combo = pCombo;
			player.petState = pPetState;
			if (pCurrentChabo >= 0 && player.judgeResults.Length > pCurrentChabo)
			{
				player.judgeResults[pCurrentChabo] = pLatestJudge;
			}
		}
		player.ep = pIPEndPoint;
		ShowJudgeFx(player, pisBomb);
		int userScore = 0;
		int bossScore = 0;
		for (int i = 0; i < inPlayers.Count; i++)
		{
			if (inPlayers[i] == null)
			{
				continue;
			}
			if (inPlayers[i].user_seq != BattleParyAvatarMgr.BOSS_SEQ)
			{
				userScore += inPlayers[i].score.RawValue;
			}
			else
			{
				bossScore = inPlayers[i].score.RawValue;
			}
		}
		uiCtrl.UPDATE_SCORE_USER(userScore);
		uiCtrl.UPDATE_SCORE_BOSS(bossScore);
	}

	/// <summary>
	/// Effects are skipped for the local avatar and for avatars without an entry in
	/// avatar_eff_judge_dic. The stored judge is cast to both enums by value. PERFECT with a combo
	/// above 1 shows the combo; judges outside the listed cases show nothing.
	/// </summary>
	private void ShowJudgeFx(NetPlayer pUser, bool pisBomb)
	{
		if (pUser.avatarController.isMyAvatar)
		{
			return;
		}
		if (!avatar_eff_judge_dic.ContainsKey(pUser.avatarController))
		{
			return;
		}
		MUSICSTATION_TOUCH_TEMPO_JUDGE latestJudge = (MUSICSTATION_TOUCH_TEMPO_JUDGE)pUser.latestJudge;
		Avatar_Judge_Effect.JUDGE_INDEX pIndex = (Avatar_Judge_Effect.JUDGE_INDEX)pUser.latestJudge;
		switch (latestJudge)
		{
		case MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT:
			if (pUser.combo > 1)
			{
				avatar_eff_judge_dic[pUser.avatarController].Show(pIndex, pUser.combo, pisBomb);
			}
			else
			{
				avatar_eff_judge_dic[pUser.avatarController].Show(pIndex, pisBomb);
			}
			break;
		case MUSICSTATION_TOUCH_TEMPO_JUDGE.GREAT:
		case MUSICSTATION_TOUCH_TEMPO_JUDGE.COOL:
		case MUSICSTATION_TOUCH_TEMPO_JUDGE.BAD:
		case MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS:
			avatar_eff_judge_dic[pUser.avatarController].Show(pIndex, pisBomb);
			break;
		}
	}

	protected override void ENFORCE_DELETE_ANIM()
	{
		if (avatarCtrl != null)
		{
			avatarCtrl.ENFORCE_DELETE_ANIMS();
		}
	}

	/// <summary>
	/// Collects the non-boss slots and then, once per slot, swaps position 0 with an index from
	/// randomIndexer, clamped to at least 0. For example, [1,2,3,4] with indices 2, 0, 3, 1 becomes
	/// [3,2,1,4], then [3,2,1,4], [4,2,1,3] and finally [2,4,1,3].
	/// </summary>
	private int[] GetAceOrdering()
	{
		int[] slots = inPlayers
			.Where((NetPlayer x) => x.user_seq != BattleParyAvatarMgr.BOSS_SEQ)
			.Select((NetPlayer x) => x.slot)
			.ToArray();
		for (int i = 0; i < slots.Length; i++)
		{
			int swapIndex = Mathf.Max(0, randomIndexer.GetValue(randomIndexer.latestOffset, slots.Length));
			int firstSlot = slots[0];
			slots[0] = slots[swapIndex];
			slots[swapIndex] = firstSlot;
		}
		
		return slots;
	}

	/// <summary>
	/// Values up to 34 pass through unchanged; larger values are reduced modulo 34. For example, 34
	/// stays 34, 35 becomes 1 and 68 becomes 0.
	/// </summary>
	private int GetCalculateAceChabo(int pCurrentChabo)
	{
		int result = pCurrentChabo;
		if (pCurrentChabo > ACE_CYCLE_CHABO)
		{
			result = pCurrentChabo % ACE_CYCLE_CHABO;
		}
		return result;
	}

	private bool IsPrevIncreaseNotiIdx(int pCurrentChabo)
	{
		return GetCalculateAceChabo(pCurrentChabo) % ACE_ALONE_CHABO == 0;
	}

	private bool IsAfterInCreaseNotiIdx(int pCurrentChabo)
	{
		return GetCalculateAceChabo(pCurrentChabo) % ACE_FINISH_CHABO == 0;
	}

	/// <summary>
	/// Advances both counters. When aceOrderIdx reaches playerCnt it wraps while aceOrderCnt is
	/// below 4; otherwise both counters reset to ALL_SLOT. With playerCnt 4 from -1, five calls
	/// give indices 0, 1, 2, 3 and then ALL_SLOT. With playerCnt 2, the indices go 0, 1, 0, 1 and
	/// then ALL_SLOT.
	/// </summary>
	private void InCreaseNotiIndex()
	{
		aceOrderIdx++;
		aceOrderCnt++;
		if (aceOrderIdx < playerCnt)
		{
			return;
		}
		aceOrderIdx = ((aceOrderCnt < 4) ? (aceOrderIdx % playerCnt) : BattlePartyStage.ALL_SLOT);
		if (aceOrderIdx == BattlePartyStage.ALL_SLOT)
		{
			aceOrderCnt = BattlePartyStage.ALL_SLOT;
		}
	}

	public void SetBeginGame()
	{
		netHandler.BeginGame();
	}

	/// <summary>
	/// Sets the flag that the non-master wait in STATE_READY polls.
	/// </summary>
	public void OnReciveBeginGame()
	{
		_isBeginRecive = true;
	}

	public void OnReciveEnterPlayer(long[] user_seqs, IPEndPoint[] ipEndPoints, int[] states, bool pLoadingComplete, int pFailCnt, long[] pFailUser, int pGroupID, int pCrewID)
	{
		// Base handling runs first, then the crew values are stored (both 1 in editor mode).
		base.OnReciveEnterPlayer(user_seqs, ipEndPoints, states, pLoadingComplete, pFailCnt, pFailUser);
		crewGROUP = ((!isEditorMode) ? pGroupID : 1);
		crewID = ((!isEditorMode) ? pCrewID : 1);
	}

	public void OnReciveP2PJudge(long pUserSeq, int pScore, bool pIsSuccess, int pLatestJudge, int pCombo, int pPetState, int pCurrentChabo, bool pisBomb, IPEndPoint pIPEndPoint)
	{
		// An echo of the local player's own judge only refreshes its endpoint; judges from others
		// go through OnUpdateUserScore.
		if (pUserSeq == myPlayer.user_seq)
		{
			myPlayer.ep = pIPEndPoint;
			return;
		}
		OnUpdateUserScore(pUserSeq, pScore, pIsSuccess, pLatestJudge, pCombo, pPetState, pCurrentChabo, pisBomb, pIPEndPoint);
	}
}
