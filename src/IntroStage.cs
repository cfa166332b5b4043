/*
 * Runs a sample rhythm round in a MusicStation inside an intro page and keeps a running score from
 * its callbacks. OnEnter resets per-round state, hooks the station's callbacks and inserts the
 * disc only on the first entry, places the touch keys and starts play. The station's state
 * callback drives the remaining-time coroutine, the sliding info panel and the replay button.
 * Chabo callbacks, gated by a flag that madi updates set, start a beat-timed count image and a
 * tip. ReGame simply runs OnLeave then OnEnter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class IntroStage : IntroBundleBase
{
	public MusicStation musicStation;
	public MusicStation_Prop_Display_MusicReady prop_Display_MusicReady;
	
	public Button btnBack;
	public Button btnTitle;

	public Button btnReGame;
	public Image judgeCount;
	public Sprite[] judgeCountSpr;

	public GameObject helperTip;
	
	public GameObject stageUI;
	public RectTransform infoParent;
	public RectTransform successParent;
	private readonly Vector2 touchPos = Vector2.down;
	
	public Slider timeSlider;
	public Text txtRemainTime;
	public Text txtScore;
	
	
	/// <summary>
	/// Set once EndChabo reports the current chabo has reached totalChabo; cleared only in OnEnter.
	/// </summary>
	private bool isResult = false;
	
	/// <summary>
	/// Stays false until a madi update reaches startMADI, so BeginChabo ignores earlier chabos in
	/// each round.
	/// </summary>
	private bool startChabo;
	
	/// <summary>
	/// Keeps callbacks from being added again when ReGame re-enters; without it each handler would
	/// run once per entry, adding score several times per judgement.
	/// </summary>
	private bool isInit; 
	private AvatarGradeParam avatarGradeParam;
	private float sumScore = 0;

	protected override void Awake()
	{
		btnTitle.onClick.AddListener(EndSendMessage);
		btnBack.onClick.AddListener(BackBtnEvent);
		
		btnReGame.onClick.AddListener(ReGame);
	}
	

	public override void OnEnter()
	{
		base.OnEnter();
        
		mainCtrl.audioSource.Pause();
		isResult = false;
		startChabo = false;
		sumScore = 0;
		// Parks the success panel 195 up; EndSendMessage tweens it to zero.
		successParent.anchoredPosition = Vector2.up * 195;
		btnReGame.gameObject.SetActive(false);
		btnReGame.transform.localScale = Vector3.zero;
		avatarGradeParam = NetTable.GetGradeParamList().FirstOrDefault();
		
		txtRemainTime.text = "00:00";
		txtScore.text = "0";
		
		
		
		musicStation.gameObject.SetActive(true);
		
		// With the bundle download already complete, the success panel slides in at once and the
		// back button is hidden.
		if (SingletonWithMono<BundleManager>.Instance.isDownComplete)
		{
			EndSendMessage();
		}
		
		if (isInit == false)
		{
			musicStation.isAutoKeyNote = false;
			musicStation.isCrownAutoNote = false;
			musicStation.isClassicRule = false;

			{
				musicStation.stateCallback += MusicStation_State;
				musicStation.startChaboCallback += OnMusicStation_BeginChabo;
				musicStation.updateMadiCallback += MusicStation_UpdateMadi;
				musicStation.endCahboCallback += OnMusicStation_EndChabo;
				musicStation.resultTempoCallback += OnMusicStation_ResultTempo;
			}

			musicStation.SetControlMode(MUSICSTATION_CONTROLL_MODE.STANDARD, MUSICSTATION_NOTE_SKIN.NORMAL);
			musicStation.InsertDisc(new MusicStation.MusicStationDisc("k9002",21,2),new RandomIndexGenerator());
		}
		
		// Key parents are moved on every entry, not only the first, to x of -504 and 504.
		MusicStation_Prop_TouchNote[] prop_TouchNoteKeys = musicStation.prop_TouchNoteKeys;
		
		prop_TouchNoteKeys[0].transform.parent.GetComponentAndEvent<RectTransform>((rect) =>
		{
			rect.anchoredPosition = touchPos.SetX(-504);
		} );
		prop_TouchNoteKeys[1].transform.parent.GetComponentAndEvent<RectTransform>((rect) =>
		{
			rect.anchoredPosition = touchPos.SetX(504);
		} );

		musicStation.PlayMusic(CrownHelper.CrownType.s);
		
		isInit = true;  
	}

	public override void OnLeave()
	{
		// Coroutines are stopped before hiding so the timer and count loops cannot keep writing to
		// UI while the station is inactive.
		StopAllCoroutines();
        
		musicStation.StopAllCoroutines();
		musicStation.StartCoroutine(musicStation.VisibleUI(false));
		mainCtrl.audioSource.UnPause();
		judgeCount.gameObject.SetActive(false);
		
		helperTip.SetActive(false);
		
		// Returns the info panel to the same spot the UI_HIDING tween uses.
		infoParent.anchoredPosition = Vector2.right * 300;
		successParent.anchoredPosition = Vector2.up * 195;
		
		prop_Display_MusicReady.AllHide();
		musicStation.AllHideMsgJudge();
		musicStation.gameObject.SetActive(false);
		base.OnLeave();
	}

	/// <summary>
	/// Because isInit is already true, re-entry only resets round state, positions and play,
	/// keeping the existing callbacks and disc.
	/// </summary>
	void ReGame()
	{
		OnLeave();
		OnEnter();
	}
	
	void BackBtnEvent()
	{
		// Calls the base implementation, not this class's override, so the success-panel tween
		// does not run on this path.
		if (SingletonWithMono<BundleManager>.Instance.isDownComplete)
		{
			base.EndSendMessage();
			return;
		}
		
		UISceneController.Instance.ChangePage(UISceneController.Page.QUESTION_BUNDLE,false,true);
	}
	
	protected override void EndSendMessage()
	{
		LeanTween.move(successParent, Vector2.zero, 1.5f).setEaseOutCubic();
		btnBack.gameObject.SetActive(false);
	}
	
	public void EndGame()
	{	
		btnReGame.gameObject.SetActive(true);
		// Grows from the zero scale set in OnEnter to full size over one second.
		LeanTween.scale(btnReGame.gameObject, Vector2.one, 1f).setEaseOutCubic();
	}
	
	
	private void MusicStation_State(MusicStation.MUSICSTATION_STATE pState)
	{
		switch (pState)
		{
			case MusicStation.MUSICSTATION_STATE.DISPLAYING_MUSIC_READY:
				StartCoroutine(MusicTimerIEnumerator());
				break;
			case MusicStation.MUSICSTATION_STATE.DISPLAYING_UI_SHOWING:
				LeanTween.move(infoParent, Vector2.zero, 1.5f).setEaseOutCubic();
				break;
			case MusicStation.MUSICSTATION_STATE.DISPLAYING_UI_HIDING:
				LeanTween.move(infoParent, Vector2.right * 300, 1.5f).setEaseOutCubic();
				break;
			case MusicStation.MUSICSTATION_STATE.DISPLAYING_MUSIC_END:
				EndGame();
				break;
		}
	}
	
	/// <summary>
	/// Counts down from musicInfo.time against the player's time each frame; e.g. 125 total and 20
	/// played gives 105 left, text "01:45" and slider 0.84.
	/// </summary>
	IEnumerator MusicTimerIEnumerator()
	{
		float time = 0 ;
		float tempTime = musicStation.musicPlayer.time;
		
		
		var tempMusicTime = musicStation.musicInfo.time;
		time = tempMusicTime - tempTime;
		
		while (time > 0)
		{
			tempTime = musicStation.musicPlayer.time;
			time = tempMusicTime - tempTime;
			
			timeSlider.value = 1 - tempTime / tempMusicTime;
			
			int sec = (int)(time % 60);
			int min = (int)(time / 60);
			
			txtRemainTime.text = string.Format("{0:00}:{1:00}",min,sec);
			yield return WaitSecond.EndOfFrame;
		}
		
	}
	
	private void OnMusicStation_BeginChabo(int pLev, int pCurrentChabo, int pTotalChabo, bool pIsFinish)
	{
		if (startChabo == false)
			return;
			
			
		// An already visible count means one is running, so a second is not started on top of it.
		if (judgeCount.isActiveAndEnabled)
			return;
			
		if (gameObject.activeInHierarchy == false)
			return;
			
		StartCoroutine(OnJudgeHelperCount());
		// The count still starts during fever or finish; only the tip is skipped then and in
		// showtime.
		if (MusicStation.isFever || musicStation.isFinish)
		{
			return;
		}
		if (musicStation.isShowtime == false)
		{
			helperTip.SetActive(true);
			GameTimer.CallInterval(this, 3.0f, () =>
			{
				helperTip.SetActive(false);
			});
			
		}
	}
	
	private void MusicStation_UpdateMadi(int pCurrentMadi, int pCurrentAni)
	{
		if (pCurrentMadi < musicStation.musicInfo.startMADI)
		{
			return;
		}

		startChabo = true;
	}
	
	
	/// <summary>
	/// Waits one beat less 0.1, then shows each sprite for one beat with a half-beat punch; with
	/// beat 0.5 and four sprites it appears at 0.4s and hides at 2.4s.
	/// </summary>
	IEnumerator OnJudgeHelperCount()
	{
		yield return WaitSecond.Get(musicStation.musicInfo.beat - 0.1f);
		judgeCount.gameObject.SetActive(true);
		for (var i = 0; i < judgeCountSpr.Length; i++)
		{
			// Cancels the previous sprite's tween so scales do not stack.
			LeanTween.cancel(judgeCount.gameObject);
			judgeCount.sprite = judgeCountSpr[i];
			judgeCount.transform.localScale = new Vector3(1, 1, 1);
			LeanTween.scale(judgeCount.gameObject, new Vector3(0.5f, 0.5f, 0.5f), musicStation.musicInfo.beat * 0.5f).
				setEase(LeanTweenType.punch).setIgnoreTimeScale(true);
			yield return WaitSecond.Get(musicStation.musicInfo.beat);
		}

		judgeCount.gameObject.SetActive(false);
	}

	private void OnMusicStation_EndChabo(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, int pLevel, int pCurrentChabo, bool pIsFinish)
	{
		musicStation.countMissPanelty = 0; //난이도에 따라.

		if (pCurrentChabo >= musicStation.musicInfo.totalChabo && isResult == false)
		{
			isResult = true;
		}
	}
	
	
	

	private void OnMusicStation_ResultTempo(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, bool pisBomb, bool pIsFinish)
	{
		List<KeynoteParam> keyNoteParam = musicStation.keynoteParams;

		int sn = musicStation.currentCHABO - 1;
		
		//단계별 점수
		var levScore = AvatarTeamBase.LEVEL_SCORES.GetValue(pIsFinish ? 0 : keyNoteParam.Count <= sn ? 1 : keyNoteParam[sn].level, 0f);

		float bonusScore = 0;

		// PERFECT keys add the perfect combo clamped to 1..6, e.g. combo 9 reads "PERFECT6" and
		// combo 0 "PERFECT1"; other judges use their enum name.
		var chaboScore = AvatarTeamBase.CHABO_JUDGE_COE[pResultJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT ? pResultJudge + Mathf.Clamp(musicStation.comboPerfect, 1, 6).ToString() : pResultJudge.ToString()];

		//총 배수
		var rate = musicStation.prop_NoteBoard.GetTotalCorrectCount(); 
			
		
		float addScore = 0;
		
		// With bonusScore 0 and the finish factor 1, e.g. levScore 10, chaboScore 1.5, rate 4,
		// ChanceRank 2 and countNoteChance 1 give 10 × 1.5 × 4 × 1.2 = 72 plus the board bonus.
		addScore = (levScore * chaboScore * rate * (1 + bonusScore * 0.01f) *
		            (1 + musicStation.ChanceRank * 0.1f * musicStation.countNoteChance)) * (!pIsFinish ? 1f : 1f + (0) * 0.01f) + musicStation.prop_NoteBoard.GetBunusScore(pResultJudge);
		
		// Adds to the running total and shows it with group separators and no decimals.
		txtScore.text = (sumScore += addScore).ToString("n0");
	}
}
