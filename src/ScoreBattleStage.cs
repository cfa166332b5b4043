/*
 * Runs one score-battle rhythm stage by moving through SCORE_BATTLE_STATE values with SetState,
 * each value having a matching STATE_ coroutine. Initialization waits for the UI, init and avatar
 * helper components, then finds the MusicStationScoreBattle, loads the disc and subscribes to its
 * callbacks. Later states play a timed intro, start the music and reach ENDING through FinishGame.
 * During play, each tempo callback turns a judged step into points added to resultInfo, and note
 * hits in crazy time add multipliers that the next tempo callback uses. OnApplicationPause moves
 * the music forward after a short background pause, or leaves the stage through ForceExit and
 * ExitFlow.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

using GameLib;
using static GameLib.NetData;
using static GameLib.CrownHelper;

public class ScoreBattleStage : ControllerBase<SCORE_BATTLE_STATE>
{
	/// <summary>
	/// Running results for the stage: score is added to on every tempo callback, while the judge
	/// counts are overwritten each time from musicStation's counters.
	/// </summary>
	public class SCORE_INFO
	{
		public ShieldInt score = new ShieldInt();
		public ShieldInt xPefect = new ShieldInt();
		public ShieldInt Perfect = new ShieldInt();
		public ShieldInt Great = new ShieldInt();
		public ShieldInt Cool = new ShieldInt();
		public ShieldInt Bad = new ShieldInt();
		public ShieldInt Miss = new ShieldInt();
	}

	/// <summary>
	/// Each value is cast to an index into sfxClips, so the order of that array has to match the
	/// order declared here, starting at ATTACK_BGM = 0.
	/// </summary>
	public enum STAGE_SFX 
	{
		ATTACK_BGM = 0,
		ingame_result_win,
		ingame_result_win_effect,
		ingame_result_numberroll,

		ingame_boss_bgm_01,
	}

	public AudioClip[]	sfxClips = null;

	public MusicStationScoreBattle musicStation = null;
	public Story_Prop_NoteEffect noteEffectManager = null; // 지속 노트 효과 매니저

	public bool isEditorMode	= false;
	public bool isFinishGame 	= false;
	public bool isShowCutScene	= false;
	public bool isCrazyTime		= false;

	public bool isGradeOn = false;

	/// <summary>
	/// Set by ForceExit; when true, STATE_ENDING stops after hiding the UI and leaves the page
	/// change to ExitFlow.
	/// </summary>
	private bool isForceExit 	= false;
		

	public string rewardGem	 	= string.Empty;

	public ScoreBattleResult resultUI = null;
	public Story_Result_Popup storyResultPopup = null;

	/// <summary>
	/// Passed to InsertDisc when the disc is loaded in STATE_INIT.
	/// </summary>
	public RandomIndexGenerator randomIndexer = new RandomIndexGenerator();

	public List<string> finishDanceAnis = new List<string> ();	// 마지막 코러스 춤
	public List<string> normalDanceAnis	= new List<string> ();	// 마지막 코러스 이외 춤
	public List<string> scoreBattleAnis	= new List<string> ();	// 스코어배틀 마지막에 보유하고 있던 경우

	public AvatarController ownAvatar	= null;
	public AvatarController enemyAvatar	= null;
	public AvatarController bossAvatar	= null;

	public SCORE_INFO resultInfo 		= null;

	/// <summary>
	/// Copied from the entry form at the end of STATE_INIT and compared with each successful note's
	/// key during crazy time.
	/// </summary>
	private string 					bonusKey;

	private ScoreBattleUI 			_scoreBattleUI 	= null;
	/// <summary>
	/// Gets or adds the component on first access, so the null checks in STATE_INIT's first two
	/// loops normally pass on their first pass.
	/// </summary>
	public ScoreBattleUI 			uiMgr
	{
		get
		{
			if(_scoreBattleUI == null) _scoreBattleUI = gameObject.GetComponent< ScoreBattleUI >();
			if(_scoreBattleUI == null) _scoreBattleUI = gameObject.AddComponent< ScoreBattleUI >();
			return _scoreBattleUI;
		}
	}
	
	
	private ScoreBattleInit 		_init			= null;
	public ScoreBattleInit 			initMgr
	{
		get
		{
			if(_init == null) _init = gameObject.GetComponent< ScoreBattleInit >();
			if(_init == null) _init = gameObject.AddComponent< ScoreBattleInit>();
			return _init;
		}
	}
		
	private ScoreBattleAvatarMgr 	_avatarMgr		= null;
	public ScoreBattleAvatarMgr 	avatarMgr
	{
		get
		{
			if(_avatarMgr == null) _avatarMgr = gameObject.GetComponent< ScoreBattleAvatarMgr >();
			if(_avatarMgr == null) _avatarMgr = gameObject.AddComponent< ScoreBattleAvatarMgr >();
			return _avatarMgr;
		}
	}

	/// <summary>
	/// Raised by successful bonus-key notes in crazy time, then used and reset to zero by the next
	/// tempo callback. Each bonus note is worth 1 percent.
	/// </summary>
	private float bonusKeynoteCnt = 0.0f;
	private float CrownKeynoteCnt = 0.0f;

	/// <summary>
	/// Recorded when the app is paused and read on resume to work out how far the music should have
	/// moved.
	/// </summary>
	protected float lastHideTime;
	protected float lastMusicTime;

	public void PlaySFX(STAGE_SFX pStageSFXEnum)
	{
		musicStation.PlaySFX(sfxClips[(int)pStageSFXEnum]);
	}

	/// <summary>
	/// The order matters here: the helpers are readied first, musicStation is looked up only once
	/// the init helper reports WAIT_MUSICSTATION, and the callbacks are subscribed after the disc
	/// is inserted.
	/// </summary>
	protected IEnumerator STATE_INIT()
	{
		while (true)
		{
			if(uiMgr != null)
			{
				StartCoroutine(uiMgr.HideUI(0.0f));
				break;
			}

			yield return null;
		}

		while (true)
		{
			if(initMgr != null)
			{
				initMgr.Ready(this);
				uiMgr.Ready(this);
				avatarMgr.Ready(this);
				uiMgr.InitFx();
				break;
			}

			yield return null;
		}

		while (true)
		{
			if(initMgr.currentState == SCORE_BATTLE_INIT.WAIT_MUSICSTATION)
			{
				musicStation = FindObjectOfType<MusicStationScoreBattle>();
				musicStation.isAutoKeyNote = BaseStageForm<ScoreBattleStageForm>.EnterTo.isAutoKeyNote;
				break;
			}

			yield return null;
		}

		musicStation.isCrownAutoNote = false;
		musicStation.isClassicRule = false;
		musicStation.SetControlMode(MUSICSTATION_CONTROLL_MODE.STANDARD, MUSICSTATION_NOTE_SKIN.NORMAL);
		musicStation.InsertDisc(new MusicStation.MusicStationDisc(BaseStageForm<ScoreBattleStageForm>.EnterTo.musicID, BaseStageForm<ScoreBattleStageForm>.EnterTo.modeLevel, 2), randomIndexer);

		musicStation.stateCallback += OnCallback_MusicstationState;
		musicStation.startChaboCallback += OnCallback_MusicstationBeginChabo;
		musicStation.endCahboCallback += OnCallback_MusicstationEndChabo;

		musicStation.updateMadiCallback += OnCallback_MusicstationUpdateMadi;
		musicStation.resultTempoCallback += OnCallback_MusicstationTempCallback;
		musicStation.resultNoteCallback += MusicStation_NoteResult;
		MusicStation.isCoupleMode = false;
		isGradeOn = BaseStageForm<ScoreBattleStageForm>.EnterTo.isGradeOn;
		yield return null;

		if (UISceneController.Instance.compSynScene != null)
			UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.6f);

		yield return null;

		bonusKey = BaseStageForm<ScoreBattleStageForm>.EnterTo.bonusKeynote;

		SetState(SCORE_BATTLE_STATE.WAIT_INITCOMPLTE);
	}

	/// <summary>
	/// After init reports DONE, this removes the loading scene and plays a timed intro: 2 s of
	/// music info, 3 s of the walk to centre and 4.5 s of the VS focus. That is about 9.5 s plus a
	/// few frames before BEGIN.
	/// </summary>
	IEnumerator STATE_WAIT_INITCOMPLTE()
	{
		while (true)
		{
            if (initMgr.currentState == SCORE_BATTLE_INIT.DONE )
			{
				yield return WaitSecond.EndOfFrame;

				if (UISceneController.Instance.compSynScene != null)
					UISceneController.Instance.compSynScene.Delete();

				yield return WaitSecond.EndOfFrame;
				
				uiMgr.SetToggle();
				uiMgr.GetStageCam.ShowIntro();
				
				StartCoroutine(musicStation.ShowMusicInfo());
				yield return WaitSecond.Get(2.0f);
				
				StartCoroutine(avatarMgr.WALK_TO_CENTER());
				yield return WaitSecond.Get(3f); // 보스 듀엣 걷기 끝까지 기다림

				uiMgr.GetStageCam.BeginFamFocusVS();
				yield return WaitSecond.Get(4.5f);

				break;
			}

			yield return null;
		}

		SetState(SCORE_BATTLE_STATE.BEGIN);
	}



	IEnumerator STATE_BEGIN()
	{
		// A fresh SCORE_INFO is created before the music starts, so the score for this run starts
		// at zero.
		resultInfo = new SCORE_INFO();

		uiMgr.onCallbackCrazyTime += OnCrazyTime;

		yield return WaitSecond.Get(0.26f);

		avatarMgr.MOVE_TO_DANCE_POS();

		StartCoroutine(uiMgr.ShowUI());
		// MUSIC_PLAY runs on its own rather than as a state, so it keeps going after the state
		// switches to PLAY one frame later.
		StartCoroutine(MUSIC_PLAY());

		yield return null;

		SetState(SCORE_BATTLE_STATE.PLAY);
	}

	/// <summary>
	/// Waits in order for the station to stop, then the audio player to stop, then currentMadi to
	/// reach finishMADI, and only then calls FinishGame.
	/// </summary>
	IEnumerator MUSIC_PLAY()
	{
		if(uiMgr.btnCam.isOn) { uiMgr.GetStageCam.StartDance(); }
		else { uiMgr.GetStageCam.StopPVPCamera(); }

		musicStation.PlayMusic(CrownType.b, true);

		while (musicStation.isPlaying)
		{
			yield return WaitSecond.EndOfFrame;
		}

		while (musicStation.musicPlayer.isPlaying)
		{
			yield return WaitSecond.EndOfFrame;
		}

		while (musicStation.currentMadi < musicStation.musicInfo.finishMADI)
		{
			yield return WaitSecond.EndOfFrame;
		}

		FinishGame();
	}

	/// <summary>
	/// isFinishGame is public, so if it gets set without FinishGame, this loop notices it on the
	/// next frame and calls FinishGame to enter ENDING.
	/// </summary>
	IEnumerator STATE_PLAY()
	{
		while (true)
		{
			if(isFinishGame)
			{
				if(currentState != SCORE_BATTLE_STATE.ENDING)
				{
					FinishGame();
				}

				break;
			}

			yield return WaitSecond.EndOfFrame;
		}
	}

	public void FinishGame()
	{
		// Guard that makes repeated calls, from MUSIC_PLAY and STATE_PLAY, enter ENDING only once.
		if(currentState == SCORE_BATTLE_STATE.ENDING) 
		{
			return;
		}

		isFinishGame = true;
		SetState(SCORE_BATTLE_STATE.ENDING);
	}

	/// <summary>
	/// Tears down the play view and hides the UI. On a forced exit it stops there; otherwise it
	/// shows the results and the story popup, then waits until the state leaves ENDING.
	/// </summary>
	IEnumerator STATE_ENDING()
	{
		avatarMgr.fxFinishShow.SetActive(false);

		uiMgr.btnCam.interactable = false;
		StartCoroutine(musicStation.VisibleUI(false));
		musicStation.musicPlayer.Stop();

		avatarMgr.RemoveAnis();
		avatarMgr.ReleaseEM();
		uiMgr.GetStageCam.BeginFamWin();
		avatarMgr.MoveWin();
		yield return StartCoroutine(uiMgr.HideUI(0.0f));

		if(isForceExit)
		{
			yield break;
		}

		yield return StartCoroutine(resultUI.Show());

		ScoreBattleDone result = resultUI.getResult;
		// The first two flags compare before and after; for example, a level going from 3 to 4
		// passes true for the level change.
		yield return StartCoroutine(storyResultPopup.AllShowRun(result.before.lvl != result.after.lvl, result.before.episode != result.after.episode, result.after.lvl, result.after.episode));

		while (currentState == SCORE_BATTLE_STATE.ENDING)
		{
			yield return null;
		}
	}

	private void OnCrazyTime()
	{
		StartCoroutine(ShowCutScene());
	}

	// 컷씬 시간에 재생되어야함
	IEnumerator ShowCutScene()
	{		
		// isCrazyTime is set here and cleared nowhere in this class, so crazy-time scoring stays
		// on for the rest of the song. Music is paused and ATTACK_BGM loops on the sfx player
		// during the cut scene.
		isCrazyTime = true;
		isShowCutScene = true;
		uiMgr.btnCam.interactable = !isShowCutScene;

		avatarMgr.fxFinishShow.SetActive(false);
		uiMgr.GetStageCam.BeginFamFocusFX();
		StartCoroutine(musicStation.VisibleUI(false));
		musicStation.PauseIgnoreTimeScale();

		musicStation.sfxPlayer.loop = true;
		musicStation.sfxPlayer.clip = sfxClips[(int)STAGE_SFX.ATTACK_BGM];
		musicStation.sfxPlayer.Play();

		yield return StartCoroutine(uiMgr.HideUI(1.0f));

		yield return StartCoroutine(avatarMgr.DO_KICK_NPC());

		// If the game finished during the kick, the looping sfx is stopped and cleared, and the
		// boss entrance and the resume steps are skipped.
		if(isFinishGame)
		{
			musicStation.sfxPlayer.Stop();
			musicStation.sfxPlayer.loop = false;
			musicStation.sfxPlayer.clip = null;
			isShowCutScene = false;
			yield break;
		}

		yield return StartCoroutine(avatarMgr.SHOW_BOSS_NPC());

		musicStation.sfxPlayer.Stop();
		musicStation.sfxPlayer.loop = false;
		musicStation.sfxPlayer.clip = null;

		StartCoroutine(uiMgr.ShowUI());
		yield return StartCoroutine(musicStation.VisibleUI(true));

		musicStation.PauseIgnoreTimeScale();
		musicStation.isShowtime = true;

		if(uiMgr.btnCam.isOn) { uiMgr.GetStageCam.StartDance(); }
		else { uiMgr.GetStageCam.StopPVPCamera(); }

		isShowCutScene = false;
		uiMgr.btnCam.interactable = !isShowCutScene;
	}

	/// <summary>
	/// Only the ready, finish-start and finish-end states act here: the ready state starts the UI
	/// timer, and the finish states turn the finish effect on or off.
	/// </summary>
	private void OnCallback_MusicstationState(MusicStation.MUSICSTATION_STATE pState)
	{
		switch (pState)
		{
		case MusicStation.MUSICSTATION_STATE.DISPLAYING_MUSIC_INFO:
		{

		}
			break;

		case MusicStation.MUSICSTATION_STATE.DISPLAYING_MUSIC_READY:
		{
			StartCoroutine(uiMgr.BEGIN_MUSICTIMER());
		}
			break;

		case MusicStation.MUSICSTATION_STATE.DISPLAYING_MUSIC_PLAYING:
		{

		}
			break;

		case MusicStation.MUSICSTATION_STATE.FINISH_START:
		{
			avatarMgr.SHOW_FINISH_FX(true);
		}
			break;

		case MusicStation.MUSICSTATION_STATE.FINISH_END:
		{
			avatarMgr.SHOW_FINISH_FX(false);
		}
			break;
		}
	}

	private void OnCallback_MusicstationBeginChabo(int pLev, int pCurrentChabo, int pTotalChabo, bool pIsFinish)
	{

	}

	private void OnCallback_MusicstationEndChabo(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, int pLevel, int pCurrentChabo, bool pIsFinish)
	{
		// Dance results are ignored outside PLAY and during the cut scene. Otherwise the miss
		// penalty count is cleared before the avatar dances.
		if(currentState != SCORE_BATTLE_STATE.PLAY) return;
		if(isShowCutScene) return;

		musicStation.countMissPanelty = 0;
		avatarMgr.DO_DANCE(pResultJudge, pCurrentChabo, pIsFinish);
	}

	private void OnCallback_MusicstationUpdateMadi(int pCurrentMadi, int pCurrentAni)
	{

	}

	/// <summary>
	/// Score for one step is LevelCoef × ChaboCoef × NoteCount × (1 + owner% / 100) × (1 + finish%
	/// / 100, when finishing). For example, with LevelCoef 2, ChaboCoef 1.5, 4 notes, grading off
	/// and finishing, the score is 2 × 1.5 × 4 × 1.1 = 13.2. In crazy time with 3 bonus notes and a
	/// crown value of 0.5, this becomes 13.2 × 1.03 × 1.5 ≈ 20.39, and the note-board bonus is
	/// added before truncating to int.
	/// </summary>
	private void OnCallback_MusicstationTempCallback(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, bool pisBomb, bool pIsFinish)
	{
		bool isFinish = musicStation.isFinish;

		int rankValue;
		// In crazy time the LEVEL_SCORES index is fixed at 8. Otherwise it comes from
		// keynoteParams for currentCHABO - 1.
		if(isCrazyTime == true)
		{
			rankValue = 8;
		}
		else
		{
			rankValue = musicStation.keynoteParams.ListFindIdxEvent(musicStation.currentCHABO - 1, (param) => param.level, 0);
		}

		int levelIdx = rankValue;
		// The combo count is clamped to 1 to 6, so a PERFECT with comboPerfect 9 gives the key
		// "PERFECT6" and a PERFECT with 0 gives "PERFECT1". Other judges look up their plain enum
		// name.
		string ComboKey = string.Format("{0}{1}", pResultJudge, Mathf.Clamp(musicStation.comboPerfect, 1,6));

		float LevelCoef = AvatarTeamBase.LEVEL_SCORES[levelIdx];
		float ChaboCoef = AvatarTeamBase.CHABO_JUDGE_COE[pResultJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT ? ComboKey : pResultJudge.ToString()];

		float NoteCount = musicStation.prop_NoteBoard.GetTotalCorrectCount();

		float AvatarOwnerCoef = 0f;
		// With grading off, finishing still gives a 10 percent boost. With grading on, both
		// coefficients are percentages taken from the player's avatar, and MISS or any other judge
		// gives 0.
		float AvatarFinishCoef = 10f;

		if(isGradeOn)
		{
			switch (pResultJudge)
			{
			case MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT:
				AvatarOwnerCoef = ownAvatar.avatarBase.PERFECT_INC;
				break;
			case MUSICSTATION_TOUCH_TEMPO_JUDGE.GREAT:
				AvatarOwnerCoef = ownAvatar.avatarBase.GREAT_INC;
				break;
			case MUSICSTATION_TOUCH_TEMPO_JUDGE.COOL:
				AvatarOwnerCoef = ownAvatar.avatarBase.COOL_INC;
				break;
			case MUSICSTATION_TOUCH_TEMPO_JUDGE.BAD:
				AvatarOwnerCoef = ownAvatar.avatarBase.BAD_INC;
				break;
			default:
				AvatarOwnerCoef = 0;
				break;
			}

			AvatarFinishCoef = ownAvatar.avatarBase.FINISH_INC;
		}

		float score = LevelCoef * ChaboCoef * NoteCount * (1 + AvatarOwnerCoef * 0.01f) * (isFinish ? 1 + AvatarFinishCoef * 0.01f : 1);

		ShieldInt pointScore = new ShieldInt { RawValue = 0 };

		if(isCrazyTime == true)
		{
			pointScore.RawValue = (int)(score * (1 + bonusKeynoteCnt * 0.01f) * (1.0f + CrownKeynoteCnt) + musicStation.prop_NoteBoard.GetBunusScore(pResultJudge));
		}
		else
		{
			pointScore.RawValue = (int)(score + musicStation.prop_NoteBoard.GetBunusScore(pResultJudge));
		}

		// Cleared after every tempo result, so bonus notes only affect the step that follows them.
		bonusKeynoteCnt = 0.0f;
		CrownKeynoteCnt = 0.0f;
			
		resultInfo.score.RawValue += pointScore.RawValue;
		resultInfo.xPefect.RawValue = musicStation.comboPerfect;

		resultInfo.Perfect.RawValue = musicStation.countPerfect;
		resultInfo.Great.RawValue = musicStation.countGreat;

		resultInfo.Cool.RawValue = musicStation.countCool;
		resultInfo.Bad.RawValue = musicStation.countBad;
		resultInfo.Miss.RawValue = musicStation.countMiss;

		// The score popup shows only for non-miss steps that earned points; the total above is
		// updated either way.
		if (pResultJudge != MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS && pointScore.RawValue > 0)
		{
			StartCoroutine(uiMgr.AddScore(pointScore, musicStation.prop_NoteBoard.GetSuccessNotesPos()));
		}
	}

	/// <summary>
	/// Only successful notes during crazy time count. Each one shows a bonus popup, and a note
	/// whose key matches bonusKey also adds 1 to the bonus count and the HeroScore skill value to
	/// the crown count.
	/// </summary>
	private void MusicStation_NoteResult(MusicStation_Prop_Note pNote, bool pIsSuccess, bool pIsFinish, bool pIsChance = false)
	{
		if(pIsSuccess)
		{
			if (isCrazyTime)
			{
				StartCoroutine(noteEffectManager.ShowBonusScore(pNote.transform.position));

				if(pNote.key.Equals(bonusKey))
				{
					bonusKeynoteCnt += 1.0f;
					CrownKeynoteCnt += musicStation.ActiveSkill(CrownEffect.HeroScore, BaseStageForm<ScoreBattleStageForm>.EnterTo.BossIdx, 0.0f);
				}
			}
		}
	}

	/// <summary>
	/// On pause, the station registers a touch and the real time and music time are saved. On
	/// resume, an absence of 17 s or more forces an exit; a shorter one moves the music forward.
	/// lastHideTime starts at 0, so a resume with no earlier pause does nothing. A null
	/// musicStation forces an exit on either event.
	/// </summary>
	protected virtual void OnApplicationPause(bool pIsPaused)
	{
		if (musicStation == null)
		{
			ForceExit();
			return;
		}

		if (pIsPaused)
		{
			musicStation.prop_TouchTempo.Touch();
			lastHideTime = Time.realtimeSinceStartup;
			// 종료 시점에서 프로모드 진행도 체크
			lastMusicTime = musicStation.musicPlayer.time;
			return;
		}

		// 히든 후 일정 시간 이상 지났을때
		if (lastHideTime > 0)
		{
			float elapsed = Time.realtimeSinceStartup - lastHideTime;
			if (elapsed >= 17f)
			{
				ForceExit();
			}
			else
			{
				var passedMusicTime = lastMusicTime + Time.realtimeSinceStartup - lastHideTime;
				int destinationMadi = musicStation.currentMadi;
				// For example, a music time of 30 s, 5 s away and timeMADI 2 give (30 + 5) / 2 =
				// 17, plus 1, so currentMadi becomes 18, capped at totalMADI.
				musicStation.currentMadi = Mathf.Min(musicStation.musicInfo.totalMADI, (int)(passedMusicTime / musicStation.musicInfo.timeMADI) + 1);

				int passedChabo = CalculatePassedChabo(musicStation.currentMadi);

				// The play UI is shown again only if the jump crossed from before startMADI - 1 to
				// at or past it.
				if (musicStation.currentMadi >= musicStation.musicInfo.startMADI - 1 && destinationMadi < musicStation.musicInfo.startMADI - 1)
				{
					StartCoroutine(musicStation.VisibleUI(true));
				}

				// The seek is clamped to musicInfo.time - 1, and the skipped step is recorded as a
				// miss with one more miss penalty. Any exception here, or a player that is no
				// longer playing, forces an exit.
				try
				{
					musicStation.musicPlayer.time = Mathf.Min(passedMusicTime, musicStation.musicInfo.time - 1);
					musicStation.currentCHABO = passedChabo;
					musicStation.prop_TouchTempo.Touch();
					musicStation.prop_TouchTempo.latestJudge = MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS;
					musicStation.countMissPanelty++;
				}
				catch (System.Exception)
				{
					ForceExit();
				}

				if (musicStation.musicPlayer.isPlaying)
				{
					if (musicStation.display_musicReady.gameObject.activeInHierarchy)
					{
						musicStation.display_musicReady.gameObject.SetActive(false);
					}
				}
				else
				{
					ForceExit();
				}
			}
		}
	}

	/// <summary>
	/// For example, passMadi 18 with startMADI 5 gives 18 - 5 + 2 = 15, which is then counted by
	/// GetPassedChaboBaseMode.
	/// </summary>
	public int CalculatePassedChabo(int passMadi)
	{
		// 초입 1 체보 계산량 추가됨
		int SubValue = passMadi - musicStation.musicInfo.startMADI + 2;

		return GetPassedChaboBaseMode(SubValue);
	}

	/// <summary>
	/// Within the first 40 counts, each even value adds one, 41 adds one, and 42 to 45 add none, so
	/// the first 45 give 21. After that the same pattern repeats on a cycle of 45. For example, 15
	/// gives 7 and 50 gives 21 + 2 = 23. Zero or negative input gives 0.
	/// </summary>
	private int GetPassedChaboBaseMode(int pPassedMadi)
	{
		int totalPassed = 0;

		for (int passedMadi = 1; passedMadi <= pPassedMadi; passedMadi++)
		{
			if (passedMadi <= 40)
			{
				totalPassed += passedMadi % 2 == 0 ? 1 : 0;
			}
			else
			{
				if (passedMadi <= 45)
				{
					totalPassed += passedMadi == 41 ? 1 : 0;
				}
				else
				{
					if (passedMadi % 45 != 0 && passedMadi % 45 <= 40)
					{
						totalPassed += (passedMadi % 45) % 2 == 0 ? 1 : 0;
					}
					else
					{
						totalPassed += passedMadi % 45 == 41 ? 1 : 0;
					}
				}
			}
		}

		return totalPassed;
	}

	/// <summary>
	/// Marks the forced exit and shows a confirm box with the disconnect text. Both buttons run the
	/// same handler, which unpauses the station if needed, resets timeScale to 1 and starts
	/// ExitFlow. Exceptions are swallowed, and isForceExit is only set when UISceneController
	/// exists.
	/// </summary>
	public virtual void ForceExit()
	{
		try
		{
			if (UISceneController.Instance != null)
			{
				isForceExit = true;
				UISceneController.Instance.AlertBox(
					new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt("ERROR_PVP_INGAME_NET_DISCONNECT"),
						32, "message_btn_confirm", "message_btn_cancel"
					)
					, (AlertBox.UserSelect pExit) =>
					{
						if(musicStation != null)
						{
							if(musicStation.isPaused)
							{
								musicStation.Pause();
							}
						}

						Time.timeScale = 1.0f;

						StartCoroutine(ExitFlow());
					}
				);
			}
		}
		catch (System.Exception)
		{
			
		}
	}

	/// <summary>
	/// Does the same teardown as STATE_ENDING without the win move or results, then returns to the
	/// main page.
	/// </summary>
	IEnumerator ExitFlow()
	{
		avatarMgr.fxFinishShow.SetActive(false);

		uiMgr.btnCam.interactable = false;
		StartCoroutine(musicStation.VisibleUI(false));
		musicStation.musicPlayer.Stop();

		avatarMgr.RemoveAnis();
		avatarMgr.ReleaseEM();
		uiMgr.GetStageCam.BeginFamWin();
		yield return StartCoroutine(uiMgr.HideUI(0.0f));
		
		UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_DEFAULT, false, true, false);
	}
}
