/*
 * Runs one story-mode rhythm battle. Start loads the stage parameters, calls the Init methods in a
 * fixed order, plays the intro and starts the MusicStation. When the music ends, Start shows the
 * win or lose result. During play, MusicStation drives the stage through the callbacks registered
 * in InitMusicStation. Chabo start and end feed the preview board, dances, score, fever gauge and
 * mission panel, while measure updates drive the countdown and tutorial tips. totalScore, checked
 * against the three stepScore thresholds, decides the star markers, the switch to showtime (isWin)
 * and the final result. Update eases the bars toward those values each frame, and RetryGame resets
 * the shared state before restarting Start.
 */
using GameLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using static BaseStageForm<StageForm>;
using DifficultyMode = GameLib.UIHelper.Scenario;

public class StoryStage : StageBase
{
    /// <summary>
    /// Spawn-point object names looked up with GameObject.Find. ReformToStage sends ally i to entry
    /// i and enemy i to entry i + 3, so the first three names are ally slots and the last three are
    /// enemy slots.
    /// </summary>
    private string[] arrFormationNames = { "Formation1", "Formation2", "Formation3", "Formation4", "Formation5", "Formation6" };

    public Image judgeCount;
    /// <summary>
    /// Count-in sprites shown one per beat by OnJudgeHelperCount, in array order.
    /// </summary>
    public Sprite[] judgeCountSpr;

    public RectTransform helperTip;
    public Text helperTxt;

    public GameObject enemyStatusUI;
    public Image resultEnemyKO;
    public Image enemyProfilePicture;

    // Buttons
    public Toggle btnCam;
    public Toggle btnStageBack;

    public Text txtStageLabel;

    // [PROPERTIES]
    // HP-Bar
    private float HPBAR_MAX_LEGNTH;
    /// <summary>
    /// Index 0 is the growing score bar that Update resizes. Index 1 is passed to the highlight
    /// effect with the fever bar pieces.
    /// </summary>
    public RectTransform[] hpBar;
    /// <summary>
    /// The three score thresholds, copied in Start from the stage's resultscore1..3. Index 2 is the
    /// showtime/win line and the full width of the HP bar.
    /// </summary>
    public int[] stepScore;
    /// <summary>
    /// Star markers along the HP bar. SetScore places each one at HPBAR_MAX_LEGNTH * stepScore[k] /
    /// stepScore[2], so index 2 always sits at the bar's full length.
    /// </summary>
    public Image[] stepScoreImages;
    /// <summary>
    /// Marker sprites: [0] is used once totalScore has reached a marker's threshold, [1] while it
    /// is still below it.
    /// </summary>
    public Sprite[] stepScorePointSrcs;

    /// <summary>
    /// Effect moved onto the newest reached marker and shown for 1.5 seconds by
    /// OnArrivedNextScoreStep.
    /// </summary>
    public GameObject eff_score;

    //소지 점수에 따른 단계를 위해서 있습니다 랭크와는 다릅니다
    private int prevScoreStep = 0;//이전단계를 지오해 레벨업 이벤트 처리용
    private int currentScoreStep = 0;//소지단계를 계산해 레벨업 이벤트 처리용
    // Score
    public ShieldInt totalScore;
    /// <summary>
    /// Updated only through ScoreAddRun, so it trails totalScore by about 0.7 seconds plus the
    /// 20-frame roll.
    /// </summary>
    public Text txtScore;
    public Image ScoreTitle;
    // Helper Params
    private int getScore;
    /// <summary>
    /// Set just before the music starts. Until then, Update keeps the HP bar at its static width
    /// and the fever fill at zero.
    /// </summary>
    public bool isAlive;

    // Chabo Preview Canvas
    public Story_ChaboPreview chaboPreview;


    // FeverBar
    public float currentFeverScore = 0;
    /// <summary>
    /// Counts successful notes hit during fever, one per note, in MusicStation_NoteResult.
    /// </summary>
    public int totalGetFeverCoin = 0;
    /// <summary>
    /// Per-note fever coin value shown by the note effect, taken from the stage parameter den in
    /// Start.
    /// </summary>
    public int valueFeverCoin = 0;
    /// <summary>
    /// Upper clamp for currentFeverScore; fever starts when the gauge reaches it. Update shows
    /// currentFeverScore / MAX_FEVER_SCORE as the fill amount.
    /// </summary>
    public const int MAX_FEVER_SCORE = 15000;
    public Image[] feverBar;

    /// <summary>
    /// When true, Start skips the loading and setup block and begins at the camera intro.
    /// </summary>
    public bool isRetry = false;

    // mission panel
    public bool isMissionComplete = false;
    /// <summary>
    /// Progress value shown as "count/objective" in the mission panel. Some mission types
    /// accumulate it and others overwrite it with a MusicStation counter.
    /// </summary>
    public int missionCompleteCount = 0;
    public Text txtMission;
    public Sprite[] missionRewardIcons;
    public Image missionRewardImage;
    public Text missionRewardValue;
    /// <summary>
    /// Cached mission description. The panel text itself is built from missionParam.des.
    /// </summary>
    private string missionTxt;

    public Image missionDoingTitle;
    public Image missionSuccessTitle;
    public Image missionFailTitle;

    public GameObject eff_mission;

    public GameObject missionContainer;
    public RectTransform rectCanvas;

    // Note Level Mark
    public Image[] noteLevelMark;
    /// <summary>
    /// Shows the level number only while the NORMAL mark is the visible one.
    /// </summary>
    public Text noteLevelNumber;

    /// <summary>
    /// 스토리스테이지 노트레벨 마크
    /// </summary>
    public enum STORYSTAGE_NOTE_LEVEL_MARK : int
    {
        /// <summary>
        /// The enum values double as indexes into noteLevelMark, so the array order in the scene
        /// must match.
        /// </summary>
        PRACTICE = 0,
        NORMAL = 1,
        FINISH = 2,
        FEVER = 3,
        SHOWTIME = 4,
    }

    private enum Helper : int
    {
        /// <summary>
        /// Cast to int, these values form the UI text keys "ingame_guide_01" to "ingame_guide_04"
        /// in ShowHelper.
        /// </summary>
        INPUT_KEY = 1,
        PREVIEW = 2,
        CLEAR = 3,
        SHOWTIME = 4,
    }

    // Chabo Information
    public Text textChaboInfo;

    // Extra Scene UI
    public Story_Result_Success_UI resultSuccessUI;
    public Story_Result_Fail_UI resultFailUI;

    // Attack Ball
    public Story_Prop_AttackBall attackBallManager;
    public Story_Prop_NoteEffect noteEffectManager;
    public Story_Prop_CameraEffect stageCameraEffect;

    public Story_Prop_Display_Boss displayBossUI;
    public InGamePause_UI displayPauseUI;

    public Story_AutoPanel autoPanel;

    // toggle button sprites
    public Sprite[] cameraButtonSprites;
    public Sprite[] backgroundToggleButtonSprites;

    public Button pauseButton;

    // hand effect tails
    public GameObject[] handTails;

    // circle effects
    public GameObject[] underCircles;

    public PropsManager propManager;

    public bool isSendResult = false;

    public enum STAGE_SFX : int
    {
        /// <summary>
        /// The enum order must match sfxClips: PlaySFX indexes the clip array by the enum's integer
        /// value.
        /// </summary>
        ingame_damage,
        ingame_ko_effect,
        ingame_ko_fever_effect,
        ingame_ko_score,
        ingame_previewnote_change,
        ingame_result_lose,
        ingame_result_numberroll,
        ingame_result_win,
        ingame_result_win_effect,
        ingame_star_score_01,
        ingame_star_score_02,
        ingame_reward_cd_rise,
        ingame_reward_cd_spin,
        ingame_reward_get,
        ingame_boss_bgm_01,
        bonusgame_bgm,
        ingame_bonus_den,
        ingame_fever,
        ingame_showtime,
        ingame_result_stamp,
        ingame_misson_clear
    };

    // Fever points per judge (never filled before: every scored chabo threw here): 3 for PERFECT down to 0 for BAD.
    private Dictionary<MUSICSTATION_TOUCH_TEMPO_JUDGE, int> feverPointDic = new Dictionary<MUSICSTATION_TOUCH_TEMPO_JUDGE, int>
    {
        { MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT, 3 }, { MUSICSTATION_TOUCH_TEMPO_JUDGE.GREAT, 2 }, { MUSICSTATION_TOUCH_TEMPO_JUDGE.COOL, 1 },
        { MUSICSTATION_TOUCH_TEMPO_JUDGE.BAD, 0 }, { MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS, 0 }
    };
    /// <summary>
    /// Used only for finish chabos below level 100, to turn the level into the note count that
    /// divides the fever gain.
    /// </summary>
    private Dictionary<int, int> finishLevelDic;

    public GameObject finishShow;
    public GameObject feverShow;
    public GameObject feverBarEffect;
    public GameObject raiseupBar;
    public GameObject feverTitle;
    public GameObject showtimeTitle;
    public GameObject showtimeBackEffect;
    public GameObject hpBarBack;

    public AudioClip[] sfxClips;

    /// <summary>
    /// Next slot on the preview board to fill. It resets to 0 when a new group of four chabos is
    /// previewed and advances once per settled chabo.
    /// </summary>
    public int previewChaboIdx;

    /// <summary>
    /// Dance clip keys picked in InitDance. They are indexed by finish number, clamped to 0..100.
    /// </summary>
    private List<string> finishDanceAnis;
    /// <summary>
    /// Dance clip keys indexed directly by the current chabo number, so the list needs more entries
    /// than the highest chabo number played.
    /// </summary>
    private List<string> normalDanceAnis;

    private IngameHelper _ingameHelper;
    /// <summary>
    /// Lets OnApplicationPause open the pause menu. It is true only from the end of the countdown
    /// until Start clears it after the music ends.
    /// </summary>
    private bool _isShowPauseable;

    /// <summary>
    /// Created on first use, so callers can use it before Start without setup. It reuses an
    /// existing IngameHelper on this object if one is already there.
    /// </summary>
    public IngameHelper ingameHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            if (_ingameHelper == null)
            {
                _ingameHelper = gameObject.GetorAddComponent<IngameHelper>();
            }
            return _ingameHelper;
        }
    }

    TutorialStory tutoStory = null;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnDisable()
    {
		// Cancels every active LeanTween tween, not only those started by this stage.
		LeanTween.cancelAll();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PlaySFX(STAGE_SFX pStageSFXEnum)
    {
        // Throws if sfxClips has fewer entries than the enum value being played.
        musicStation.PlaySFX(sfxClips[(int)pStageSFXEnum]);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ReformToStage()
    {
        //전투장
        for (int i = 0; i < EnterTo.myTeam.member.Length; i++)
        {
            if (EnterTo.myTeam.member[i] == null) continue;
            GameObject p = GameObject.Find(arrFormationNames[i]);
            EnterTo.myTeam.member[i].transform.position = p.transform.position;
            EnterTo.myTeam.member[i].transform.SetParent(null);
            EnterTo.myTeam.member[i].transform.localScale = Vector3.one;
            EnterTo.myTeam.member[i].ReadyStoryMode(underCircles[0], true);
            EnterTo.myTeam.member[i].ReadyQualityMode();
        }

        //적군
        for (int i = 0; i < EnterTo.enemyTeam.member.Length; i++)
        {
            if (EnterTo.enemyTeam.member[i] == null) continue;
            GameObject p = GameObject.Find(arrFormationNames[i + 3]);
            EnterTo.enemyTeam.member[i].transform.position = p.transform.position;
            EnterTo.enemyTeam.member[i].transform.SetParent(null);
            EnterTo.enemyTeam.member[i].transform.localScale = Vector3.one;
            EnterTo.enemyTeam.member[i].ReadyStoryMode(underCircles[0], true);
            EnterTo.enemyTeam.member[i].ReadyQualityMode();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void InitEnvironment()
    {
        ingameHelper.SetBackgroundObj(EnterTo.param.map, true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void InitAvatars()
    {
        for (int i = 0; i < EnterTo.myTeam.member.Length; i++)
        {
            EnterTo.myTeam.member[i].gameObject.transform.rotation = Quaternion.identity;
            EnterTo.myTeam.member[i].Show();
            EnterTo.myTeam.member[i].HideVehicle();
            EnterTo.myTeam.member[i].Idle(false);
        }

        EnterTo.enemyTeam.ReleaseTeam();

        int idx = 0;
        NPCParam npcParam = NetTable.GetNPCParam(EnterTo.param.npc1sn);
        if (EnterTo.param.npc1sn != null)
            EnterTo.enemyTeam.EnterTo(AvatarFactory.CreateAvatar(new AvatarBase(npcParam), true), idx++);

        npcParam = NetTable.GetNPCParam(EnterTo.param.npc2sn);
        if (EnterTo.param.npc2sn != null)
            EnterTo.enemyTeam.EnterTo(AvatarFactory.CreateAvatar(new AvatarBase(npcParam), true), idx++);

        npcParam = NetTable.GetNPCParam(EnterTo.param.npc3sn);
        if (EnterTo.param.npc3sn != null)
            EnterTo.enemyTeam.EnterTo(AvatarFactory.CreateAvatar(new AvatarBase(npcParam), true), idx++);

        for (int i = 0; i < EnterTo.enemyTeam.member.Length; i++)
        {
            if (EnterTo.enemyTeam.member[i] == null) continue;
            EnterTo.enemyTeam.member[i].gameObject.transform.rotation = Quaternion.identity;
            EnterTo.enemyTeam.member[i].Show();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void InitMusicStation()
    {
        this.musicStation = UnityEngine.Object.FindObjectOfType<MusicStation>();
        this.musicStation.isAutoKeyNote = EnterTo.isAutoKeyNote;
        this.musicStation.isCrownAutoNote = EnterTo.crown_auto;
        this.musicStation.isClassicRule = false;
        this.musicStation.SetControlMode(MUSICSTATION_CONTROLL_MODE.STANDARD, MUSICSTATION_NOTE_SKIN.NORMAL);
        this.musicStation.InsertDisc(new MusicStation.MusicStationDisc(EnterTo.param.music, EnterTo.param.mode, EnterTo.param.difficulty, 0), this.randomIndexer);

		this.musicStation.stateCallback += new MusicStation.StateCallback(this.MusicStation_State);
		this.musicStation.startChaboCallback += new MusicStation.StartChaboCallback(this.MusicStation_ChaboStart);
		this.musicStation.endCahboCallback += new MusicStation.EndChaboCallback(this.MusicStation_ChaboEnd);
		this.musicStation.resultNoteCallback += new MusicStation.ResultNoteCallback(this.MusicStation_NoteResult);
		this.musicStation.updateMadiCallback += new MusicStation.UpdateMadiCallback(this.MusicStation_UpdateMadi);
		// The same measure event feeds MusicStation_CountDown as well. That handler unsubscribes
		// itself once the countdown ends, and RetryGame subscribes it again.
		this.musicStation.updateMadiCallback += new MusicStation.UpdateMadiCallback(this.MusicStation_CountDown);

		this.autoPanel = UnityEngine.Object.FindObjectOfType<Story_AutoPanel>();

		if (this.autoPanel && DynamicEnvironment.IsStoryAuto)
		{
			this.autoPanel.SetMusicStation(this.musicStation);

			if (!this.autoPanel.isCrown)
			{
				// Assigning null drops every existing tempo-result subscriber, so in auto play
				// without crown only this stage's handler, added next, remains. The null must come
				// before the +=.
				this.musicStation.resultTempoCallback = null;
			}
		}

		this.musicStation.resultTempoCallback += new MusicStation.ResultTempoCallback(this.MusicStation_ResultTempoCallback);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void InitUI()
    {
        stageCamera = FindObjectOfType<GameLib.StageCameraController>();

        if(UISceneController.Instance.isTutorialMgr() == true &&
            UISceneController.Instance.Tutorial.nowPhase == TutorialMgr.Phase.A1)
        {
            this.tutoStory = UnityEngine.Object.FindObjectOfType<TutorialStory>();
        }
        // set up Chabo info
        this.SetChabo(0, this.musicStation.musicInfo.totalChabo);

		// set up current level info
		this.SetLevel(this.musicStation.keynoteParams[0].level, false, false, false);

        // set up enemy profile picture
        string imgKey = NetTable.GetNPCParam(EnterTo.param.npc1sn).key;
        SetEnemyProfileImage(ResourceManager.LoadSpriteICO(string.Format("npc/{0}", imgKey)));

		this.prevScoreStep = 0;
		this.currentScoreStep = 0;

		// set up score step info
		this.SetScore(0);
		// Called directly because SetScore only refreshes markers when the step changes, and after
		// a reset to 0 the step may already be 0.
		this.OnArrivedNextScoreStep();

		//초기에는 감춥니다 설정에따라 보일겁니다.
		this.chaboPreview.SetChaboHide();

        UpdateMissionPanel();
        UpdateMissionDo();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void InitDance()
    {
        this.finishDanceAnis = new List<string>();

        List<GameLib.MotionParam> finishtList = NetTable.GetMotionParamListType(GameLib.MotionParam.MotionType.f);
        // Sorted by motion_id so that, with the random indexer enabled, the same index sequence
        // picks the same motions.
        finishtList.Sort((x, y) => x.motion_id.CompareTo(y.motion_id));
        int finishCount = this.musicStation.musicInfo.totalFinish + 1;

        for (int i = 0; i < finishCount; i++)
        {
            if (finishtList.Count <= 0)
            {
                break;
            }

            GameLib.MotionParam motion;
            if (!this.randomIndexer.isEnabled)
                motion = finishtList[UnityEngine.Random.Range(0, finishtList.Count)];
            else
                motion = finishtList[this.randomIndexer.GetValue(this.randomIndexer.latestOffset, finishtList.Count)];

            this.finishDanceAnis.Add(motion.motion_key);
            finishtList.Remove(motion);
        }

        if (finishtList.Count > 0)
        {
            // One extra finish dance is chosen with UnityEngine.Random even when the random
            // indexer is enabled.
            this.finishDanceAnis.Add(finishtList[UnityEngine.Random.Range(0, finishtList.Count)].motion_key);
        }

        // This list is not sorted, unlike the finish list.
        List<GameLib.MotionParam> normalList = NetTable.GetMotionParamListType(GameLib.MotionParam.MotionType.d);
        int totalChabo = this.musicStation.musicInfo.totalChabo + 1;
        this.normalDanceAnis = new List<string>();
        for (int i = 0; i < totalChabo; i++)
        {
            if (normalList.Count <= 0)
            {
                break;
            }

            GameLib.MotionParam motion;
            if (!this.randomIndexer.isEnabled)
                motion = normalList[UnityEngine.Random.Range(0, normalList.Count)];
            else
                motion = normalList[this.randomIndexer.GetValue(this.randomIndexer.latestOffset, normalList.Count)];

            this.normalDanceAnis.Add(motion.motion_key);
            normalList.Remove(motion);
        }

        LoadAni();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void LoadAni()
    {
        // Registers the chosen dance clips on every AvatarAnimator present in the scene, allies
        // and enemies alike.
        AvatarAnimator[] animators = FindObjectsOfType<AvatarAnimator>();
        for (int j = 0; j < animators.Length; j++)
            animators[j].AddAnimations(AvatarAnimationType.Dance, finishDanceAnis, normalDanceAnis);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    IEnumerator ShowBossIntro()
    {
        AvatarController[] players = FindObjectsOfType<AvatarController>();
        for (int i = 0; i < players.Length; i++)
        {
            // Vector3.up is (0, 1, 0), so the x and z scales become zero and the avatar vanishes
            // without being deactivated.
            players[i].transform.localScale = Vector3.up;
            players[i].avatarProps.HideCircle();
        }

        AvatarController leader = EnterTo.enemyTeam.GetLeader();
        leader.transform.localScale = Vector3.one;

        // The episode is zero-padded to two digits, so episode 3 gives "animation_boss_03_intro".
        string animationName = string.Format("animation_boss_{0:00}_intro", EnterTo.param.episode);
        string animationNameReady = string.Format("animation_boss_{0:00}_ko_ready", EnterTo.param.episode);
        string animationNameKo = string.Format("animation_boss_{0:00}_ko_loop", EnterTo.param.episode);
        leader.avatarAnimator.CheckAndAddAnimation(ResourceManager.LoadBossAnimation, animationName, 
                                                                                    animationNameReady, 
                                                                                    animationNameKo);
        leader.avatarAnimator.ani.CrossFade(animationName);

        GameObject effBossIntro = GameObject.Instantiate(UnityEngine.Resources.Load<GameObject>(string.Format("Effect/effect_boss_{0:00}_intro", EnterTo.param.episode)));
        effBossIntro.transform.position = leader.transform.position;

        PlaySFX(StoryStage.STAGE_SFX.ingame_boss_bgm_01);

        stageCamera.ShowBossIntro();
        while (leader.avatarAnimator.isPlaying == true)
        {
            yield return WaitSecond.EndOfFrame;
        }

        Animation ani = stageCamera.GetComponent<Animation>();
        while (ani.isPlaying == true)
        {
            yield return WaitSecond.EndOfFrame;
        }

        // Game time stays frozen until after the camera fade-in below. The restore to 1 at the end
        // must run, or the stage stays paused.
        Time.timeScale = 0;

        string bossName = GameLib.NetTable.GetObjectTextParam(EnterTo.param.npc1sn).title;
        displayBossUI.Turn = true;
        yield return StartCoroutine(displayBossUI.Show(bossName));

        displayBossUI.Turn = false;

        stageCameraEffect.Turn = true;
        yield return StartCoroutine(stageCameraEffect.FadeIn());

        GameObject.DestroyImmediate(effBossIntro);

        leader.Idle(true);

        for (int i = 0; i < players.Length; i++)
        {
            players[i].transform.localScale = Vector3.one;
            players[i].avatarProps.ShowCircle();
        }

        Time.timeScale = 1;

        yield return 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    IEnumerator ShowFever()
    {
        PlaySFX(StoryStage.STAGE_SFX.ingame_fever);
        ShowBarHighlight();

        yield return WaitSecond.Get(0.8f);

        ingameHelper.ActiveFeverMode(feverShow, true);
        feverTitle.SetActive(true);

        while (MusicStation.isFever == true)
        {
            yield return WaitSecond.EndOfFrame;
        }
        ingameHelper.ActiveFeverMode(feverShow, false);
        feverTitle.SetActive(false);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    IEnumerator ShowShowtime()
    {
        // Read before SetFeverStatus(false) clears the fever flag, so that the earlier state is
        // kept.
        musicStation.isFeverToShowtime = MusicStation.isFever;
        musicStation.SetFeverStatus(false, 5);
        musicStation.isShowtime = true;

        /* 쇼타임각성 */
        if (true == feverTitle.activeSelf)
        {
            feverTitle.SetActive(false);
            raiseupBar.SetActive(false);
        }

        PlaySFX(StoryStage.STAGE_SFX.ingame_ko_effect);
        PlaySFX(StoryStage.STAGE_SFX.ingame_showtime);
        resultEnemyKO.gameObject.SetActive(true);

        stageCamera.StartShowtime();

        yield return WaitSecond.Get(0.5f);

        EnterTo.enemyTeam.Ko(EnterTo.isBossStage, EnterTo.episodeIndex);

        for(int i = 0 ;i < EnterTo.myTeam.member.Length; ++i)
        {
            // Index 0, the leader, gets the third circle image; every other member gets the
            // second.
            if(i == 0)
            {
                EnterTo.myTeam.member[i].avatarProps.HideCircle();
                EnterTo.myTeam.member[i].ReadyStoryMode(underCircles[2], true);//쇼타임 원이미지
                EnterTo.myTeam.member[i].ReadyQualityMode();//초기화
            }
            else
            {
                EnterTo.myTeam.member[i].avatarProps.HideCircle();
                EnterTo.myTeam.member[i].ReadyStoryMode(underCircles[1], true);//쇼타임원이미지
                EnterTo.myTeam.member[i].ReadyQualityMode();//초기화
            }           
        }

        stepScoreImages[0].gameObject.SetActive(false);
        stepScoreImages[1].gameObject.SetActive(false);
        stepScoreImages[2].gameObject.SetActive(false);

        ShowBarHighlight();

        yield return WaitSecond.Get(0.8f);

        txtScore.gameObject.SetActive(false);
        ScoreTitle.gameObject.SetActive(false);
        hpBar[0].gameObject.SetActive(false);

        showtimeBackEffect.gameObject.SetActive(true);
        showtimeTitle.gameObject.SetActive(true);

        // Setting NORMAL and then SHOWTIME a frame later makes the showtime colours start from the
        // normal state, whatever the colours were before.
        ingameHelper.ChangeStageColorsState(STAGE_STATE.NORMAL);

        yield return WaitSecond.EndOfFrame;

        ingameHelper.ChangeStageColorsState(STAGE_STATE.SHOWTIME);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void MusicStation_State(MusicStation.MUSICSTATION_STATE pState)
    {
        switch (pState)
        {
            case MusicStation.MUSICSTATION_STATE.INSERT_DISC:
                break;
            case MusicStation.MUSICSTATION_STATE.DISPLAYING_MUSIC_INFO:
                break;
            case MusicStation.MUSICSTATION_STATE.DISPLAYING_MUSIC_READY:
                chaboPreview.SetChaboShow();
                break;
            case MusicStation.MUSICSTATION_STATE.DISPLAYING_MUSIC_PLAYING:
                break;
            case MusicStation.MUSICSTATION_STATE.COUNTDOWN_END:
                _isShowPauseable = true;
                break;
            case MusicStation.MUSICSTATION_STATE.FINISH_START:
                // The finish effect is skipped when the chabo that led into the finish ended in a
                // MISS.
                if (this.musicStation.prop_TouchTempo.latestJudge != MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS)
                {
                    ingameHelper.SHOW_FINISH_FX(this.finishShow, !isWin && !MusicStation.isFever, true, !MusicStation.isFever);
                }
                this.chaboPreview.SetChaboHide();
                break;
            case MusicStation.MUSICSTATION_STATE.FINISH_END:
                ingameHelper.SHOW_FINISH_FX(this.finishShow, true, false, !MusicStation.isFever);
                // After showtime has started (isWin), the preview stays hidden for the rest of the
                // song.
                if( !isWin)
                {
                    this.chaboPreview.SetChaboShow();
                }
                break;

            case MusicStation.MUSICSTATION_STATE.FEVER_START:
                this.chaboPreview.SetChaboHide();
                break;
            case MusicStation.MUSICSTATION_STATE.FEVER_END:

                // Each fever run starts the gauge from zero again.
                SetFeverScore(0);

                if (musicStation.isFinish == false && musicStation.isShowtime == false)
                {
                    this.chaboPreview.SetChaboShow();
                }
                break;
            case MusicStation.MUSICSTATION_STATE.SHOWTIME_START:
                this.chaboPreview.Hide();
                break;
            case MusicStation.MUSICSTATION_STATE.SHOWTIME_END:

                break;
            case MusicStation.MUSICSTATION_STATE.DISPLAYING_MUSIC_END:
                stageCamera.EndDance();
                break;
            case MusicStation.MUSICSTATION_STATE.DISPLAYING_UI_SHOWING:
                StartCoroutine(ShowUI());
                break;
            case MusicStation.MUSICSTATION_STATE.DISPLAYING_UI_HIDING:
                StartCoroutine(HideUI());
                break;

            default:
                break;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void MusicStation_NoteResult(MusicStation_Prop_Note pNote, bool pIsSuccess, bool pIsFinish, bool pIsChance)
    {
        if (pIsSuccess)
        {
            if (isWin)
            {
                StartCoroutine(noteEffectManager.ShowBonusScore(pNote.transform.position));
            }

            if (MusicStation.isFever)
            {
                this.totalGetFeverCoin++;
                StartCoroutine(noteEffectManager.ShowFeverCoin(pNote.transform.position, this.valueFeverCoin));
                PlaySFX(StoryStage.STAGE_SFX.ingame_bonus_den);
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void MusicStation_CountDown(int pCurrentMadi, int pCurrentAni)
    {
        if (pCurrentMadi >= this.musicStation.musicInfo.startMADI)
            return;

        if ((this.musicStation.musicInfo.startMADI - 1) == pCurrentMadi)
        {
            StartCoroutine(this.ShowBeginMissionFx(this.musicStation.musicInfo.beat));
            this.musicStation.updateMadiCallback -= new MusicStation.UpdateMadiCallback(this.MusicStation_CountDown);
        }
        else if (pCurrentMadi == 1)
        {
            RectTransform rtObj = missionContainer.GetComponent<RectTransform>();
            rtObj.anchoredPosition = new Vector2(0f, -150f);
            missionContainer.SetActive(true);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void MusicStation_UpdateMadi(int pCurrentMadi, int pCurrentAni)
    {
        if (pCurrentMadi < this.musicStation.musicInfo.startMADI)
            return;

        if (!this.musicStation.prop_TouchTempo.IsTouchActivate())
            return;
        
        if (EnterTo.episodeIndex > 1) return;
        if (EnterTo.difficulty_mode != DifficultyMode.NORMAL) return;

        if (judgeCount.isActiveAndEnabled) return;

        // Started by name so that MusicStation_ResultTempoCallback and RetryGame can stop it with
        // StopCoroutine(string).
        StartCoroutine("OnJudgeHelperCount");

        if (!MusicStation.isFever && !this.musicStation.isFinish && !this.musicStation.isShowtime)
            StartCoroutine(ShowHelper(Helper.INPUT_KEY));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    IEnumerator ShowBeginMissionFx(float pMusicInfoBeat)
    {
        RectTransform missionCotainerRectTransform = missionContainer.GetComponent<RectTransform>();
        float timer = (pMusicInfoBeat * 2.0f);

        LeanTween.scale(missionContainer, new Vector3(1.3f, 1.3f, 1.3f), timer)
                .setEase(LeanTweenType.punch);

        yield return null;

        // Subtracts the frame already spent so the move ends together with the punch.
        timer -= Time.deltaTime;
        float offsetY = rectCanvas.sizeDelta.y > GameUtil.DefaultHeight ? (rectCanvas.sizeDelta.y - GameUtil.DefaultHeight) / 2f : 0f;

        LeanTween.move(missionCotainerRectTransform, new Vector3(-519f, 302f + offsetY, 0f), timer)
                .setEase(LeanTweenType.linear)
                .setOnComplete(() =>
                {
                    if (tutoStory != null)
                    {
                        this.tutoStory.SetActiveBtnSkip();
                    }
                });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    IEnumerator ShowHelper(Helper pIdx)
    {
        if (0 < EnterTo.episodeIndex)
        {
            helperTip.gameObject.SetActive(true);
            helperTip.localScale = new Vector3(1f, 1f, 1f);

            string tipKey = string.Format("ingame_guide_{0:D2}", (int)pIdx);
            this.helperTxt.text = NetTable.GetUITxt(tipKey);

            yield return WaitSecond.EndOfFrame;

            switch (pIdx)
            {
                case Helper.PREVIEW:
                    float staticCanvasHeight = helperTip.parent.GetComponent<RectTransform>().rect.height;
                    float currentHeightRatio = staticCanvasHeight / GameUtil.DefaultHeight;

                    // The height scales with the canvas ratio, with an extra push for tall
                    // canvases. A ratio of 1.2 gives 140 * (1.2 + 0.4) = 224.
                    helperTip.anchoredPosition = new Vector2(300f, 140f * (currentHeightRatio + ((currentHeightRatio > 1) ? (currentHeightRatio - 1) * 2 : 0)));
                    helperTip.anchorMin = new Vector2(.5f, .5f);
                    helperTip.anchorMax = new Vector2(.5f, .5f);
                    helperTip.pivot = new Vector2(.5f, .5f);

                    helperTxt.rectTransform.anchoredPosition = new Vector2(0, -10);
                    helperTip.sizeDelta = new Vector2(helperTxt.preferredWidth + 60, helperTip.sizeDelta.y);
                    helperTip.GetComponentInChildren<Image>().rectTransform.localScale = new Vector3(1, -1, 1);
                    break;

                case Helper.CLEAR:
                    // The bubble is parented to the marker only to set its anchors and position in
                    // the marker's space. Reparenting back below keeps its world position, because
                    // SetParent keeps world position by default.
                    helperTip.SetParent(stepScoreImages[0].rectTransform);

                    helperTip.anchorMin = new Vector2(.0f, 1.0f);
                    helperTip.anchorMax = new Vector2(.0f, 1.0f);
                    helperTip.pivot = new Vector2(1.0f, .5f);

                    helperTip.sizeDelta = new Vector2(helperTxt.preferredWidth + 60, helperTip.sizeDelta.y);
                    helperTip.anchoredPosition = new Vector2(60, -120);

                    helperTip.GetComponentInChildren<Image>().rectTransform.localScale = new Vector3(1, -1, 1);

                    helperTxt.rectTransform.anchoredPosition = new Vector2(0, -10);
                    helperTip.SetParent(judgeCount.rectTransform.parent);
                    break;

                case Helper.SHOWTIME:
                    helperTip.SetParent(stepScoreImages[2].rectTransform);

                    helperTip.anchorMin = new Vector2(0, 1);
                    helperTip.anchorMax = new Vector2(0, 1);
                    helperTip.pivot = new Vector2(1, 0.5f);

                    helperTip.anchoredPosition = stepScoreImages[2].rectTransform.anchoredPosition;

                    helperTip.sizeDelta = new Vector2(helperTxt.preferredWidth + 60, helperTip.sizeDelta.y);
                    helperTip.anchoredPosition = new Vector2(60, -120);

                    helperTip.GetComponentInChildren<Image>().rectTransform.localScale = new Vector3(1, -1, 1);

                    helperTxt.rectTransform.anchoredPosition = new Vector2(0, -10);

                    helperTip.SetParent(judgeCount.rectTransform.parent);
                    break;

                case Helper.INPUT_KEY:
                    float height = helperTip.parent.GetComponent<RectTransform>().rect.height;
                    float ratio = height / GameUtil.DefaultHeight;

                    // Tall canvases move the tip down by half the extra height. With 200 extra
                    // units, y = 60 - 100 = -40.
                    helperTip.anchoredPosition = new Vector2(380, 60 - ((ratio > 1) ? Mathf.Abs(GameUtil.DefaultHeight - height) / 2f : 0));
                    helperTip.anchorMin = new Vector2(.5f, .5f);
                    helperTip.anchorMax = new Vector2(.5f, .5f);
                    helperTip.pivot = new Vector2(.5f, .5f);

                    helperTxt.rectTransform.anchoredPosition = new Vector2(0, 10);
                    helperTip.sizeDelta = new Vector2(helperTxt.preferredWidth + 60, helperTip.sizeDelta.y);
                    // Flipping the image on x mirrors the bubble tail, while the other layouts
                    // flip it on y.
                    helperTip.GetComponentInChildren<Image>().rectTransform.localScale = new Vector3(-1, 1, 1);
                    break;

                default:
                    break;
            }

            yield return WaitSecond.Get(3f);

            helperTip.gameObject.SetActive(false);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    IEnumerator OnJudgeHelperCount()
    {
        yield return WaitSecond.Get(this.musicStation.musicInfo.beat - 0.1f);

        judgeCount.gameObject.SetActive(true);

        int i = 0;
        while (i < this.judgeCountSpr.Length)
        {
            LeanTween.cancel(this.judgeCount.gameObject);
            this.judgeCount.sprite = this.judgeCountSpr[i];

            this.judgeCount.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            LeanTween.scale(this.judgeCount.gameObject, new Vector3(0.5f, 0.5f, 0.5f), this.musicStation.musicInfo.beat * 0.5f).
                        setEase(LeanTweenType.punch).
                        setIgnoreTimeScale(true);

            yield return WaitSecond.Get(this.musicStation.musicInfo.beat);

            i++;
        }

        judgeCount.gameObject.SetActive(false);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void MusicStation_ChaboStart(int pLevel, int pCurrentChabo, int pTotalChabo, bool pIsFinish)
    {
        this.SetChabo(pCurrentChabo, pTotalChabo);
        this.SetLevel(pIsFinish ? 0 : pLevel, pIsFinish, MusicStation.isFever, MusicStation.isShowtimeMode);

        if (pIsFinish)
            return;

        // The count shifts by one after chabo 21 and by one more every 17 chabos after that. For
        // example, chabo 21 fits with 21 % 4 == 1, chabo 22 also fits with (22 - 1) % 4 == 1, and
        // chabo 38 does not with (38 - 2) % 4 == 0.
        var skipChabo = pCurrentChabo <= 21 ? 0 : 1;
        skipChabo += (int)(Mathf.Clamp(pCurrentChabo - 21, 0, 1000) / 17f);
        bool isFit = ((pCurrentChabo - skipChabo) % 4) == 1;
        if (!isFit)
            return;

        var pos = new List<Vector3>();

        int iSend = 0;
        var trotCount = 0;

        foreach (var item in this.chaboPreview.attackChaboPreviewBoard)
        {
            if (item.isClear == false)
            {
                continue;
            }

            pos.Add(item.transform.position);
            trotCount += item.noteCount;
            ++iSend;
        }

        // The attack fires only if all four preview slots were cleared. Its score comes from the
        // total notes of those slots.
        if (iSend >= 4)
        {
            int iScore = (int)EnterTo.myTeam.GetStoryPreviewScore(trotCount);

            // Caps the bonus one point below the top threshold. For example, with a threshold of
            // 10000, a total of 9500 and a bonus of 800, the bonus becomes 499 and the total 9999.
            iScore = this.totalScore.RawValue + iScore < this.stepScore[2] ? iScore : this.stepScore[2] - this.totalScore.RawValue - 1;

            if (this.isWin == false)
            {
                StartCoroutine(this.attackBallManager.SetBall(pos.ToArray(), iScore, !this.isWin));
                SetScore(totalScore.RawValue + iScore);

                if (this.totalScore.RawValue >= this.stepScore[2])
                {
                    this.isWin = true;
                    StartCoroutine(ShowShowtime());
                }
            }
        }

        this.previewChaboIdx = 0;

        string[] trot = new string[4];
        int i = 0;
        while (i < 4)
        {
            // Slots past the last chabo stay null. Near the end of the song, the preview receives
            // fewer than four notes.
            if (pCurrentChabo + i <= this.musicStation.musicInfo.totalChabo)
            {
                trot[i] = this.musicStation.keynoteParams[pCurrentChabo - 1 + i].note;
            }

            i++;
        }

        this.chaboPreview.SetChabo(trot);
        this.PlaySFX(STAGE_SFX.ingame_previewnote_change);

        if (!MusicStation.isFever)
        {
            this.chaboPreview.SetChaboShow();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ForceCheckFeverTime()
    {
        if (!MusicStation.isFever)
        {
            if (this.isFeverScoreFull)
            {
                this.musicStation.SetFeverStatus(true, 5);
                StartCoroutine(this.ShowFever());
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ForceCheckShowtime()
    {
        if (!this.isWin)
        {
            if (this.totalScore.RawValue >= this.stepScore[2])
            {
                this.isWin = true;
                StartCoroutine(ShowShowtime());
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void MusicStation_ChaboEnd(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, int pLevel, int pCurrentChabo, bool pIsFinish)
    {
        float correctCount = this.musicStation.prop_NoteBoard.GetTotalCorrectCount();

        if (autoPanel != null && !autoPanel.isCrown && autoPanel.currentState == AUTO_STATE.PLAY && DynamicEnvironment.IsStoryAuto)
        {
            BaseStageForm<StageForm>.EnterTo.myTeam.Dance(normalDanceAnis[pCurrentChabo], this.musicStation.musicInfo.danceSpeed);
            BaseStageForm<StageForm>.EnterTo.enemyTeam.Dance(normalDanceAnis[pCurrentChabo], this.musicStation.musicInfo.danceSpeed);
            return;
        }

        if (pResultJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS)
        {
            // The miss animation plays only when MusicStation has a miss penalty count.
            if (this.musicStation.countMissPanelty > 0)
            {
                BaseStageForm<StageForm>.EnterTo.myTeam.Miss();
            }

            if (!MusicStation.isFever)
            {
                this.chaboPreview.SetChabo(this.previewChaboIdx++, 0f);
            }
            else if (!this.musicStation.isFinish && this.musicStation.feverStep % 2 == 1)
            {
                this.chaboPreview.SetChabo(this.previewChaboIdx++, 1.0f);
            }

            if (!isWin)
            {
                BaseStageForm<StageForm>.EnterTo.enemyTeam.Dance(pIsFinish ? finishDanceAnis[Mathf.Clamp(this.musicStation.currentFinishChabo - 1, 0, 100)] : normalDanceAnis[pCurrentChabo],
                                                            this.musicStation.musicInfo.danceSpeed);
            }
        }
        else
        {
            if (!MusicStation.isFever)
            {
                BaseStageForm<StageForm>.EnterTo.myTeam.Dance(pIsFinish ? finishDanceAnis[Mathf.Clamp(this.musicStation.currentFinishChabo - 1, 0, 100)] : normalDanceAnis[pCurrentChabo],
                                                              this.musicStation.musicInfo.danceSpeed);
                // The slot fill is the share of correct notes, as a float. For example, 3 correct
                // at level 4 gives 0.75.
                this.chaboPreview.SetChabo(previewChaboIdx++, correctCount / pLevel);
            }
            else if (!this.musicStation.isFinish && this.musicStation.feverStep % 2 == 1)
            {
                this.chaboPreview.SetChabo(this.previewChaboIdx++, 1.0f);
                BaseStageForm<StageForm>.EnterTo.myTeam.Dance(normalDanceAnis[pCurrentChabo], this.musicStation.musicInfo.danceSpeed);
            }
            else if (this.musicStation.isFinish)
            {
                BaseStageForm<StageForm>.EnterTo.myTeam.Dance(finishDanceAnis[Mathf.Clamp(this.musicStation.currentFinishChabo - 1, 0, 100)],
                                                              this.musicStation.musicInfo.danceSpeed);
            }

            // Levels of 100 and above carry the note count in the last two digits, so 104 becomes
            // 4. A finish outside showtime counts as 0.
            int curChabo = (pIsFinish == false || this.musicStation.isShowtime) ? (pLevel >= 100 ? (pLevel % 100) : pLevel) : 0;
            int curChaboDanceCondition = pIsFinish == false ? 
                curChabo : 
                (pLevel < 100 ? finishLevelDic[pLevel] : curChabo);

            // A PERFECT key carries the perfect combo clamped to 1..6, so a combo of 8 gives
            // "PERFECT6". Other judges use just their name, such as "GREAT".
            string judgeKey = pResultJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT ? (pResultJudge.ToString() + Mathf.Clamp(this.musicStation.comboPerfect, 1, 6).ToString()) : (pResultJudge.ToString());

            if (this.isWin)
            {
                // After showtime has started, every settled chabo uses the finish formula with a
                // 1.3 bonus, and no further showtime or fever checks run.
                this.getScore = (int)(BaseStageForm<StageForm>.EnterTo.myTeam.GetStoryFinishScore(curChabo, correctCount, judgeKey) * 1.3f);
                this.SetScore(this.totalScore.RawValue + this.getScore);
                StartCoroutine(attackBallManager.SetBall(this.musicStation.prop_NoteBoard.GetSuccessNotesPos(), this.getScore, !this.isWin));
            }
            else
            {
                // The fever factor binds only to the normal-score branch of the conditional, so
                // finish chabos get no fever bonus.
                this.getScore = (int)(pIsFinish
                                        ? BaseStageForm<StageForm>.EnterTo.myTeam.GetStoryFinishScore(curChabo, correctCount, judgeKey)
                                        : BaseStageForm<StageForm>.EnterTo.myTeam.GetStoryNormalScore(curChabo, correctCount, judgeKey) * (MusicStation.isFever ? 1.3f : 1f));
                this.SetScore(this.totalScore.RawValue + this.getScore);
                StartCoroutine(attackBallManager.SetBall(this.musicStation.prop_NoteBoard.GetSuccessNotesPos(), this.getScore, !this.isWin));

                if (this.totalScore.RawValue >= this.stepScore[2])
                {
                    this.isWin = true;
                    StartCoroutine(ShowShowtime());
                }
                else
                {
                    BaseStageForm<StageForm>.EnterTo.enemyTeam.Dance(pIsFinish ? finishDanceAnis[Mathf.Clamp(this.musicStation.currentFinishChabo - 1, 0, 100)] : normalDanceAnis[pCurrentChabo],
                                                              musicStation.musicInfo.danceSpeed);

                    // The gauge fills only outside fever, with at least one correct note and a
                    // nonzero note count. The NONE check also keeps the dictionary lookup on keys
                    // it contains.
                    if (MusicStation.isFever == false && correctCount > 0 && curChaboDanceCondition > 0)
                    {
                        if (pResultJudge != MUSICSTATION_TOUCH_TEMPO_JUDGE.NONE)
                        {
                            // Gain is (judge points + perfect combo clamped to 0..2) * correct
                            // share * 100. For example, a full PERFECT chabo with combo 3 adds (3
                            // + 2) * 1 * 100 = 500, so 30 of them fill the 15000 gauge.
                            AddFeverScore((int)((feverPointDic[pResultJudge] + Mathf.Clamp(musicStation.comboPerfect, 0, 2)) * (correctCount / curChaboDanceCondition) * 100f));

                            if (isFeverScoreFull)
                            {
                                this.musicStation.SetFeverStatus(true, 5);
                                StartCoroutine(ShowFever());
                            }
                        }
                    }
                }
            }

            this.getScore = 0;
        }

        // is mission ?
        if (this.isMissionComplete) return;

        String mt = EnterTo.missionParam.type;
        int objV = EnterTo.missionParam.objective;

        if (mt.Equals("xperfect"))
        {
            // Counts one for each settled chabo that ends with a perfect combo above 1.
            missionCompleteCount += (this.musicStation.comboPerfect > 1) ? 1 : 0;
            if (missionCompleteCount >= objV)
            {
                isMissionComplete = true;
                UpdateMissionSuccese(isMissionComplete);
            }
            else
            {
                UpdateMissionDo();
            }
        }
        else if (mt.Equals("perfect"))
        {
            missionCompleteCount = musicStation.countPerfect;
            if (missionCompleteCount < objV)
            {
                UpdateMissionDo();
            }
            else
            {
                isMissionComplete = true;
                UpdateMissionSuccese(isMissionComplete);
            }
        }
        else if (mt.Equals("great"))
        {
            missionCompleteCount = musicStation.countGreat;
            if (missionCompleteCount >= objV)
            {
                isMissionComplete = true;
                UpdateMissionSuccese(isMissionComplete);
            }
            else
            {
                UpdateMissionDo();
            }
        }
        else if (mt.Equals("cool"))
        {
            missionCompleteCount = musicStation.countCool;
            if (missionCompleteCount < objV)
            {
                UpdateMissionDo();
            }
            else
            {
                isMissionComplete = true;
                UpdateMissionSuccese(isMissionComplete);
            }
        }
        else if (mt.Equals("fever"))
        {
            missionCompleteCount = musicStation.countFever;
            if (missionCompleteCount < objV)
            {
                UpdateMissionDo();
            }
            else
            {
                isMissionComplete = true;
                UpdateMissionSuccese(isMissionComplete);
            }
        }
        else if (mt.Equals("bad"))
        {
            // Bad and miss missions are caps: reaching the objective shows the fail title instead
            // of success.
            missionCompleteCount = musicStation.countBad;
            if (missionCompleteCount >= objV)
            {
                isMissionComplete = false;
                UpdateMissionSuccese(isMissionComplete);
            }
            else
            {
                UpdateMissionDo();
            }
        }
        else if (mt.Equals("miss"))
        {
            missionCompleteCount = musicStation.countMiss;
            if (missionCompleteCount >= objV)
            {
                isMissionComplete = false;
                UpdateMissionSuccese(isMissionComplete);
            }
            else
            {
                UpdateMissionDo();
            }
        }
        else if (mt.Equals("showtime"))
        {
            // Succeeds if showtime is running by the objective chabo, and fails once the current
            // chabo passes it.
            missionCompleteCount = musicStation.currentCHABO;
            if (missionCompleteCount <= objV && this.musicStation.isShowtime)
            {
                isMissionComplete = true;
                UpdateMissionSuccese(isMissionComplete);
            }
            else if (missionCompleteCount > objV)
            {
                isMissionComplete = false;
                UpdateMissionSuccese(isMissionComplete);
            }
            else
            {
                UpdateMissionDo();
            }
        }

        // Refreshes the text after the title change. A successful mission shows its reward icon
        // instead of the progress text.
        UpdateMissionPanel();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void MusicStation_ResultTempoCallback(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, bool pisBomb, bool pIsFinish)
    {
        if (judgeCount.isActiveAndEnabled)
        {
            if (BaseStageForm<StageForm>.EnterTo.episodeIndex <= 1 && BaseStageForm<StageForm>.EnterTo.difficulty_mode == DifficultyMode.NORMAL)
            {
                base.StopCoroutine("OnJudgeHelperCount");
                LeanTween.cancel(this.judgeCount.gameObject);
                judgeCount.gameObject.SetActive(false);

                if (pResultJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS)
                {
                    if (!MusicStation.isFever && !this.musicStation.isFinish && !this.musicStation.isShowtime)
                    {
                        StartCoroutine(ShowHelper(Helper.PREVIEW));
                    }
                }
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void ShowBarHighlight()
    {
        if (MusicStation_Defender.isDenfenceOn)
        {
            return;
        }

        raiseupBar.SetActive(true);

        StartCoroutine(new GameTimer().Interval(1, () => { raiseupBar.SetActive(false); }));

        StartCoroutine(ingameHelper.ShowBarHighlight(new GameObject[] { hpBar[1].gameObject, feverBar[1].gameObject, feverBar[2].gameObject },
                                                    new GameObject[] { hpBarBack.gameObject },
                                                    musicStation,
                                                    new GameObject[] { hpBar[0].gameObject },
                                                    new GameObject[] { showtimeBackEffect.gameObject }));
    }

    // Update is called once per frame
    [MethodImpl(MethodImplOptions.NoInlining)]
    void Update()
    {
        if (this.isAlive)
        {
            if (this.totalScore.RawValue > 0 && this.hpBar[0].gameObject.activeSelf)
            {
                var widthPercentage = ((float)totalScore.RawValue / (float)this.stepScore[2]);
                // Width is HPBAR_MAX_LEGNTH times the share plus a 40-unit base, capped at +40.
                // Once the threshold is reached it jumps to +70. Half the threshold gives
                // HPBAR_MAX_LEGNTH * 0.5 + 40.
                float targetWidth = widthPercentage >= 1 ? (HPBAR_MAX_LEGNTH + 70) : Mathf.Min(HPBAR_MAX_LEGNTH * widthPercentage + 40, HPBAR_MAX_LEGNTH + 40);
                // Moving 3% of the gap each frame gives a smooth slide, so the bar keeps easing
                // for a while after the score changes.
                float width = Mathf.Lerp(hpBar[0].sizeDelta.x, targetWidth, 0.03f);

                this.hpBar[0].sizeDelta = new Vector2(width, 43f);
            }
            else if (this.totalScore.RawValue <= 0 && this.hpBar[0].gameObject.activeSelf)
            {
                // A zero score collapses the bar to its 40-unit base and hides it. The next branch
                // shows it again once the score is positive.
                this.hpBar[0].sizeDelta = new Vector2(40f, 43f);
                this.hpBar[0].gameObject.SetActive(false);
            }
            else if (this.totalScore.RawValue > 0 && !this.hpBar[0].gameObject.activeSelf)
            {
                this.hpBar[0].gameObject.SetActive(true);
            }

            float staticFeverUpSpeed = 0.03f;
            feverBar[0].fillAmount = Mathf.Lerp(feverBar[0].fillAmount, currentFeverScore / MAX_FEVER_SCORE, staticFeverUpSpeed);
        }
        else
        {
            if (this.totalScore.RawValue <= 0 && this.hpBar[0].gameObject.activeSelf)
            {
                this.hpBar[0].sizeDelta = new Vector2(40f, 43f);
                this.hpBar[0].gameObject.SetActive(false);
            }
            else if (this.totalScore.RawValue > 0 && !this.hpBar[0].gameObject.activeSelf)
            {
                this.hpBar[0].gameObject.SetActive(true);
            }
            else
            {
                this.hpBar[0].sizeDelta = new Vector2(Mathf.Min(HPBAR_MAX_LEGNTH * ((float)totalScore.RawValue / (float)this.stepScore[2]) + 40, HPBAR_MAX_LEGNTH + 40), 43);
            }

            feverBar[0].fillAmount = 0f;
        }

        if (Input.GetKeyUp(KeyCode.Escape) && this.displayPauseUI != null)
        {
            // Auto play without crown ignores Escape entirely.
            if (this.autoPanel != null && !this.autoPanel.isCrown && DynamicEnvironment.IsStoryAuto)
            {
                return;
            }

            if (this.musicStation.isPlaying && !this.displayPauseUI.gameObject.activeSelf && this.pauseButton.gameObject.activeSelf && this.pauseButton.interactable)
            {
                this.displayPauseUI.gameObject.SetActive(true);
            }
            else if (this.displayPauseUI.gameObject.activeSelf && this.displayPauseUI.btnContinue != null)
            {
                // A second Escape acts like pressing Continue, unless the menu is already closing.
                if (!this.displayPauseUI.IsClosing)
                {
                    this.displayPauseUI.btnContinue.onClick.Invoke();
                }
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetFeverScore(float pScore)
    {
        // Clamped to 0..MAX_FEVER_SCORE. Negative values become 0.
        this.currentFeverScore = Mathf.Clamp(pScore, 0, MAX_FEVER_SCORE);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddFeverScore(float pScore)
    {
        // The clamp stops the gauge at 15000, so isFeverScoreFull only becomes true through
        // reaching that cap.
        this.currentFeverScore = Mathf.Clamp(this.currentFeverScore + pScore, 0, MAX_FEVER_SCORE);
    }

    public bool isFeverScoreFull
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return this.currentFeverScore >= MAX_FEVER_SCORE;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetScore(int pScore)
    {
        // A value of 0 always passes, so a reset also restarts the text roll even when the total
        // was already 0.
        if (this.totalScore.RawValue != pScore || pScore == 0)
        {
            // Captured before the raw value changes so that the delayed roll starts from the old
            // number.
            int preTotalScore = this.totalScore.RawValue;

            this.totalScore.RawValue = pScore;
            StartCoroutine(new GameTimer().Interval(0.7f, () =>
            {
                if (!LeanTween.isTweening(this.txtScore.gameObject))
                {
                    LeanTween.moveLocalY(this.txtScore.gameObject, 20f, 0.5f).setEase(LeanTweenType.punch);
                }

                StartCoroutine(this.ScoreAddRun(preTotalScore, pScore));
            }));
        }

        this.stepScoreImages[0].rectTransform.anchoredPosition = new Vector2(HPBAR_MAX_LEGNTH * this.stepScore[0] / this.stepScore[2], 2);
        this.stepScoreImages[1].rectTransform.anchoredPosition = new Vector2(HPBAR_MAX_LEGNTH * this.stepScore[1] / this.stepScore[2], 2);
        this.stepScoreImages[2].rectTransform.anchoredPosition = new Vector2(HPBAR_MAX_LEGNTH * this.stepScore[2] / this.stepScore[2], 2);

		// The thresholds are checked from the top down, so the highest one reached wins.
		if (this.totalScore.RawValue >= this.stepScore[2])
		{
            this.currentScoreStep = 3;
        }
		else if (this.totalScore.RawValue >= this.stepScore[1])
		{
			this.currentScoreStep = 2;
		}
        else if (this.totalScore.RawValue >= this.stepScore[0])
        {
            this.currentScoreStep = 1;
        }
		else
		{
			this.currentScoreStep = 0;
		}

        if (this.currentScoreStep != prevScoreStep)
        {
            this.OnArrivedNextScoreStep();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnArrivedNextScoreStep()
    {
        this.stepScoreImages[0].sprite = this.totalScore.RawValue < this.stepScore[0] ? this.stepScorePointSrcs[1] : this.stepScorePointSrcs[0];
        this.stepScoreImages[1].sprite = this.totalScore.RawValue < this.stepScore[1] ? this.stepScorePointSrcs[1] : this.stepScorePointSrcs[0];
        this.stepScoreImages[2].sprite = this.totalScore.RawValue < this.stepScore[2] ? this.stepScorePointSrcs[1] : this.stepScorePointSrcs[0];

		if (currentScoreStep > 0)
		{
			eff_score.SetActive(true);
			// Step k places the effect on marker k - 1, at that marker's x and 22 units below.
			eff_score.transform.localPosition = new Vector3(this.stepScoreImages[this.currentScoreStep - 1].GetComponent<RectTransform>().anchoredPosition.x, 
                                                            -22f, 
                                                            0f);

            LeanTween.delayedCall(1.5f, () =>
            {
                eff_score.SetActive(false);
            });
		}
		else
		{
			eff_score.SetActive(false);
		}

        this.prevScoreStep = this.currentScoreStep;

		if (BaseStageForm<StageForm>.EnterTo.episodeIndex > 1 || BaseStageForm<StageForm>.EnterTo.difficulty_mode != DifficultyMode.NORMAL)
		{
			return;
		}

		// tuto
		if (currentScoreStep == 1)
		{
			StartCoroutine(ShowHelper(Helper.CLEAR));
		}

		if (currentScoreStep == 3)
		{
			// tuto
			StartCoroutine(ShowHelper(Helper.SHOWTIME));
		}
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public IEnumerator ScoreAddRun(int pStart, int pEnd)
    {
        int dif = pEnd - pStart;

        for (int i = 0; i < 20; ++i)
        {
            this.txtScore.text = string.Format("{0:###,###,###,##0}", pStart += dif / 20);
            yield return WaitSecond.EndOfFrame;
        }

        this.txtScore.text = string.Format("{0:###,###,###,##0}", pEnd);

        yield break;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetLevel(int pLevel, bool pIsFinish, bool pIsFever, bool pIsShowtime)
    {
        for (int i = 0; i < noteLevelMark.Length; i++) {

            if (pIsFinish == true && i == (int)STORYSTAGE_NOTE_LEVEL_MARK.FINISH) {
                noteLevelMark[i].gameObject.SetActive(true);
            } else if (pIsShowtime == true && i == (int)STORYSTAGE_NOTE_LEVEL_MARK.SHOWTIME) {
                noteLevelMark[i].gameObject.SetActive(true);
            } else if (pIsFever == true && i == (int)STORYSTAGE_NOTE_LEVEL_MARK.FEVER) {
                noteLevelMark[i].gameObject.SetActive(true);
            } else if (pIsFinish == false && pIsFever == false && pIsShowtime == false && pLevel < 4 && i == (int)STORYSTAGE_NOTE_LEVEL_MARK.PRACTICE) {
                noteLevelMark[i].gameObject.SetActive(true);
            } else if (pIsFinish == false && pIsFever == false && pIsShowtime == false && pLevel > 3 && i == (int)STORYSTAGE_NOTE_LEVEL_MARK.NORMAL) {
                noteLevelMark[i].gameObject.SetActive(true);
                noteLevelNumber.text = pLevel.ToString();
            } else {
                noteLevelMark[i].gameObject.SetActive(false);
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetChabo(int pCurrentChabo, int pTotalChabo)
    {
        // Rich-text sizes make the current chabo larger than the total, as "3 / 40".
        textChaboInfo.text = string.Format(@"<size=24>{0}</size> / <size=18>{1}</size>", pCurrentChabo, pTotalChabo);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetEnemyProfileImage(Sprite pEnemyProfilePicture)
    {
        this.enemyProfilePicture.sprite = pEnemyProfilePicture;
    }

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override IEnumerator ShowUI()
    {
        RectTransform _RectTransform = this.enemyStatusUI.GetComponent<RectTransform>();
        Vector2 v = Vector2.zero;

        for (int i = 0; i < 100; ++i)
        {
            _RectTransform.anchoredPosition = Vector2.Lerp(_RectTransform.anchoredPosition, v, 10.0f * Time.deltaTime);
            yield return WaitSecond.Get(0.01f);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override IEnumerator HideUI()
    {
        RectTransform _RectTransform = this.enemyStatusUI.GetComponent<RectTransform>();
        Vector2 v = new Vector2(0.0f, 350.0f);

        RectTransform _missionRectTransform = this.missionContainer.GetComponent<RectTransform>();
        Vector2 missionV = new Vector2(-519.0f, 652.0f);

        if (this.tutoStory != null && this.tutoStory.tutoSupport.uiCtrl.btSkip.gameObject.activeSelf)
        {
            this.tutoStory.tutoSupport.uiCtrl.btSkip.gameObject.SetActive(false);
        }

        for (int i = 0; i < 100; ++i)
        {
            _RectTransform.anchoredPosition = Vector2.Lerp(_RectTransform.anchoredPosition, v, 10.0f * Time.deltaTime);
            _missionRectTransform.anchoredPosition = Vector2.Lerp(_missionRectTransform.anchoredPosition, missionV, 10.0f * Time.deltaTime);

            yield return WaitSecond.Get(0.01f);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnApplicationPause(bool pauseStatus)
    {
        if (_isShowPauseable == false)
        {
            return;
        }

        if (pauseStatus)
        {
            if (this.displayPauseUI.gameObject.activeSelf == false && this.pauseButton.interactable == true)
            {
                if (pauseButton.isActiveAndEnabled)
                {
                    if (this.autoPanel != null && !this.autoPanel.isCrown && DynamicEnvironment.IsStoryAuto)
                    {
                        return;
                    }

                    this.displayPauseUI.gameObject.SetActive(true);
                }
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override IEnumerator Start()
    {
        this._isShowPauseable = false;
        MusicStation.isCoupleMode = false;
        this.totalScore = new ShieldInt { RawValue = 0 };

        this.displayPauseUI.SetExitListenner(() =>
        {
            this.OnExit();
        });

        if (this.isRetry == false)
        {
            bool hasPlayTouchTuto = GameConfiguration.IsInit() && GameConfiguration.Instance.IsTutoComplete(TutorialMgr.Phase.A2);
            if (hasPlayTouchTuto == false)
            {
                FirebaseLogEvnet.Instance.FirebaseLogEvent("TUTORIAL_STORY_1_1_PLAY");
            }

            // The pause button stays disabled until tutorial phase A2 is complete.
            this.pauseButton.interactable = hasPlayTouchTuto;
            this.pauseButton.onClick.AddListener(() =>
            {
                this.displayPauseUI.gameObject.SetActive(true);
            });

            yield return StartCoroutine(this.HideUI());

            this.propManager = FindObjectOfType<PropsManager>();
            this.isPlayerMode = FindObjectOfType<UISceneController>() != null;

            if (NetTable.isLoadComplete == false)
            {
                NetTable.LoadForce(true);
            }

            string scenario = UIHelper.ConvertScenario(EnterTo.difficulty_mode);
            EnterTo.param = NetTable.GetStoryParam(EnterTo.episodeIndex, EnterTo.stageIndex, scenario);

            this.stepScore[0] = EnterTo.param.resultscore1;
            this.stepScore[1] = EnterTo.param.resultscore2;
            this.stepScore[2] = EnterTo.param.resultscore3;
            this.valueFeverCoin = EnterTo.param.den;

            // With no mission, the stage falls back to mission "m001", with a reward of 30 of type
            // "dn".
            if (BaseStageForm<StageForm>.EnterTo.missionParam == null || string.IsNullOrEmpty(BaseStageForm<StageForm>.EnterTo.missionParam.id))
            {
                BaseStageForm<StageForm>.EnterTo.missionParam = NetTable.GetStoryMissionParam("m001");
                BaseStageForm<StageForm>.EnterTo.missionParam.reward_type = "dn";
                BaseStageForm<StageForm>.EnterTo.missionParam.reward_value = 30;
            }

            // Reward icon index: 0 for dn, 1 for rb, 2 for any other type.
            int missionRewardSpriteIndex = 0;
            if (BaseStageForm<StageForm>.EnterTo.missionParam.reward_type.Equals(GameLib.UIHelper.Money.dn.ToString()))
            {
                missionRewardSpriteIndex = 0;
            }
            else if (BaseStageForm<StageForm>.EnterTo.missionParam.reward_type.Equals(GameLib.UIHelper.Money.rb.ToString()))
            {
                missionRewardSpriteIndex = 1;
            }
            else
            {
                missionRewardSpriteIndex = 2;
            }

            missionRewardValue.text = System.String.Format(" x{0}", BaseStageForm<StageForm>.EnterTo.missionParam.reward_value);
            missionRewardImage.sprite = this.missionRewardIcons[missionRewardSpriteIndex];

            missionRewardImage.gameObject.SetActive(false);
            txtMission.gameObject.SetActive(false);

            // Each setup step reports its progress to the loading scene when one exists.
            if (this.isPlayerMode == true && UISceneController.Instance.compSynScene != null)
                UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.1f);

            this.InitEnvironment();

            if (this.isPlayerMode == true && UISceneController.Instance.compSynScene != null)
                UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.4f);

            this.InitAvatars();

            if (this.isPlayerMode == true && UISceneController.Instance.compSynScene != null)
                UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.6f);

            this.InitMusicStation();

            if (this.isPlayerMode == true && UISceneController.Instance.compSynScene != null)
                UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.7f);

            this.InitUI();

            if (this.isPlayerMode == true && UISceneController.Instance.compSynScene != null)
                UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.8f);

            this.InitDance();
            this.ReformToStage();

            if (this.isPlayerMode == true && UISceneController.Instance.compSynScene != null)
                UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(1f);

            ingameHelper.SetToggle(btnCam, btnStageBack, txtStageLabel, false, true);

            // Ready all players for scene
            EnterTo.myTeam.Idle();
            EnterTo.enemyTeam.Idle();

            // Episode 0 always turns the background on; other episodes follow the player's
            // setting.
            ingameHelper.SetTurnBackground(txtStageLabel, EnterTo.episodeIndex != 0 ? GameConfiguration.Instance.IngameBg : true);
            yield return WaitSecond.EndOfFrame;

            if (EnterTo.isBossStage == true)
            {
                if (isPlayerMode == true && UISceneController.Instance.compSynScene != null)
                    UISceneController.Instance.compSynScene.Delete();

                EnterTo.myTeam.member[0].HideProfile();

                yield return StartCoroutine(ShowBossIntro());

                EnterTo.myTeam.member[0].ReadyStoryMode(underCircles[0], true);
                EnterTo.myTeam.member[0].ReadyQualityMode();
            }
            else
            {
                stageCameraEffect.Turn = true;
                yield return StartCoroutine(stageCameraEffect.FadeIn());

                if (this.isPlayerMode == true && UISceneController.Instance.compSynScene != null)
                    UISceneController.Instance.compSynScene.Delete();
            }
        }

        stageCamera.ShowIntro();
        yield return StartCoroutine(stageCameraEffect.FadeOut());

        stageCameraEffect.Turn = false;
        yield return StartCoroutine(this.musicStation.ShowMusicInfo());

        // The song starts only after the camera leaves its normal intro state.
        while (this.stageCamera.currentState == STAGE_CAMERA_STATE.NORMAL_INTRO)
        {
            yield return 0;
        }

        this.isWin = false;
        this.prevScoreStep = 0;
        this.currentScoreStep = 0;

        // Score and markers are reset here as well, so a retry begins from zero.
        this.SetScore(0);
        this.OnArrivedNextScoreStep();

        this.isAlive = true;
        this.ingameHelper.SetTurnCameraDance(GameConfiguration.Instance.IngameCamMove);

        this.musicStation.PlayMusic(GameLib.CrownHelper.CrownType.s, false);

        // Waits for playback to begin before waiting for it to end, so the end loop cannot exit
        // before the music has started.
        while (this.musicStation.isPlaying == false)
        {
            yield return 0;
        }

        while (this.musicStation.isPlaying == true)
        {
            yield return WaitSecond.Get(1f);
        }

        float volume = 1f;
        // Holds in 0.1 second steps while the counter runs down, setting the player volume from
        // the configured BGM volume on each pass. The player is then stopped and its volume reset
        // to 1.
        while (volume >= 0.0f)
        {
            this.musicStation.musicPlayer.volume = GameConfiguration.Instance.GetBgmVolume(true);

            yield return WaitSecond.Get(0.1f);

            volume -= 0.1f;
        }

        yield return WaitSecond.Get(1f);

        musicStation.musicPlayer.Stop();
        musicStation.musicPlayer.volume = 1f;

        finishShow.SetActive(false);
        feverShow.SetActive(false);

        this._isShowPauseable = false;

        AvatarAnimator leaderAnimator = EnterTo.myTeam.GetLeader().avatarAnimator;

        // Removes the dance clips this stage added from the leader's animator, so that they do not
        // carry over.
        for (int j = 0; j < normalDanceAnis.Count; j++)
        {
            if (leaderAnimator.ani[normalDanceAnis[j]] != null)
                leaderAnimator.ani.RemoveClip(normalDanceAnis[j]);
        }

        for (int j = 0; j < finishDanceAnis.Count; j++)
        {
            if (leaderAnimator.ani[finishDanceAnis[j]] != null)
                leaderAnimator.ani.RemoveClip(finishDanceAnis[j]);
        }

        EnterTo.myTeam.Idle();

        bool isAutoMode = this.autoPanel != null &&
                        DynamicEnvironment.IsStoryAuto;

        // Episode 0 and below end here without a result screen.
        if (EnterTo == null ||
            EnterTo.episodeIndex <= 0)
        {
            // tuto skip
            yield break;
        }

        if (isAutoMode)
        {
            if(!this.autoPanel.isCrown)
            {
                // In auto play without crown, the score is set just above the first threshold so
                // the stage always counts as cleared.
                totalScore.RawValue = stepScore[0] + 100;
            }

            this.autoPanel.SetTransition(AUTO_STATE.REWARD);
        }

        // Clearing needs any one of the three thresholds.
        if (this.totalScore.RawValue >= stepScore[2] ||
            this.totalScore.RawValue >= stepScore[1] ||
            this.totalScore.RawValue >= stepScore[0])
        {
            // win
            if (this.totalScore.RawValue < stepScore[2] && this.totalScore.RawValue > stepScore[0])
            {
                DynamicEnvironment.SyncType = SyncScene.SyncType.STAR_2;
            }

            this.resultSuccessUI.gameObject.SetActive(true);
            StartCoroutine(this.resultSuccessUI.Show(this, this.musicStation));
            EnterTo.myTeam.Win();
            this.stageCamera.StoryWin();

            yield return WaitSecond.Get(5f);

            for (int i = 0; i < EnterTo.enemyTeam.member.Length; i++)
            {
                EnterTo.enemyTeam.member[i].avatarProps.HideCircle();
            }

            EnterTo.enemyTeam.ReleaseTeam();
        }
        else
        {
            Debug.LogFormat("Lose {0}", totalScore.RawValue);

            this.resultFailUI.gameObject.SetActive(true);
            this.resultFailUI.Show(this.autoPanel);
            EnterTo.myTeam.Lose();
            EnterTo.enemyTeam.Win();
            this.stageCamera.StoryLose();

            // The enemy leader says the stage's lose line, if one exists, in a speech bubble.
            string loseMessage = NetTable.GetNpcMentTextParam(EnterTo.param.lose_msg, 0).des;
            if (!string.IsNullOrEmpty(loseMessage))
            {
                this.propManager.ShowSpeechBubble(EnterTo.enemyTeam.GetLeader(), loseMessage, 300f, PropsManager.SpeechBubble.STORY_FAIL);
            }
        }
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnExit(bool bTutoScene = false)
    {
        FindObjectOfType<MusicStation>().Pause();

        if(this.autoPanel != null)
        {
            this.autoPanel.OnExitInGame(false, true);
        }
        else
        {
            EnterTo.enemyTeam.ReleaseTeam();

            EnterTo.myTeam.ReleaseMember(1);
            EnterTo.myTeam.ReleaseMember(2);
            EnterTo.myTeam.GetLeader().ReadyMenuMode();
            EnterTo.myTeam.GetLeader().Hide();

            GameLib.DynamicEnvironment.SetSelectSenarioIndex(GameLib.UIHelper.ConvertScenario(EnterTo.param.storytype),
                                                                                                EnterTo.episodeIndex,
                                                                                                EnterTo.stageIndex);
        }

        UISceneController.Instance.ChangePage(!bTutoScene ? UISceneController.Page.MAIN_PAGE_STORYMODE : UISceneController.Page.MAIN_DEFAULT,
                                            true,
                                            true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void UpdateMissionPanel()
    {
        if (EnterTo.missionParam == null)
        {
            missionContainer.SetActive(false);
            return;
        } else
        {
            if (isMissionComplete)
            {
                missionRewardImage.gameObject.SetActive(true);
                txtMission.gameObject.SetActive(false);
            }
            else
            {
                if (string.IsNullOrEmpty(missionTxt))
                {
                    missionTxt = EnterTo.missionParam != null ? EnterTo.missionParam.des : System.String.Empty;
                }
                txtMission.text = System.String.Format("<size=21>{0}</size>\n<size=26>{1}/{2}</size>", EnterTo.missionParam.des, missionCompleteCount, EnterTo.missionParam.objective);

                missionRewardImage.gameObject.SetActive(false);
                txtMission.gameObject.SetActive(true);

                eff_mission.SetActive(false);
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void UpdateMissionSuccese(bool pIsSucess)
    {
        missionDoingTitle.gameObject.SetActive(false);
        missionFailTitle.gameObject.SetActive(!pIsSucess);
        missionSuccessTitle.gameObject.SetActive(pIsSucess);

        if (pIsSucess)
        {
            PlaySFX(StoryStage.STAGE_SFX.ingame_misson_clear);
            eff_mission.SetActive(true);
            LeanTween.delayedCall(this.gameObject, 4f, () =>
            {
                eff_mission.SetActive(false);
            });
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void UpdateMissionDo()
    {
        // Shows only the in-progress title.
        missionSuccessTitle.gameObject.SetActive(false);
        missionDoingTitle.gameObject.SetActive(true);
        missionFailTitle.gameObject.SetActive(false);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RetryGame()
    {
        this.resultFailUI.gameObject.SetActive(false);

        // showtime ui hide
        {
            finishShow.SetActive(false);
            feverShow.SetActive(false);
        }

        {
            helperTip.gameObject.SetActive(false);

            StopCoroutine("OnJudgeHelperCount");
            LeanTween.cancel(this.judgeCount.gameObject);
            judgeCount.gameObject.SetActive(false);
        }

        for (int i = 0; i < BaseStageForm<StageForm>.EnterTo.myTeam.member.Length; i++)
        {
            BaseStageForm<StageForm>.EnterTo.myTeam.member[i].ReadyMenuMode();
            BaseStageForm<StageForm>.EnterTo.myTeam.member[i].ReadyStoryMode(underCircles[0], true);
            BaseStageForm<StageForm>.EnterTo.myTeam.member[i].ReadyQualityMode();
            BaseStageForm<StageForm>.EnterTo.myTeam.member[i].Idle(true);
        }

        for (int i = 0; i < BaseStageForm<StageForm>.EnterTo.enemyTeam.member.Length; i++)
        {
            BaseStageForm<StageForm>.EnterTo.enemyTeam.member[i].Idle(true);
        }

        string[] trot = new string[4];
        // Loads the first four chabos into the preview, leaving slots past the song's end null.
        for (int i = 0; i < 4; ++i)
        {
            if (1 + i <= this.musicStation.musicInfo.totalChabo)
            {
                trot[i] = this.musicStation.keynoteParams[i].note;
            }
        }

        this.SetChabo(0, this.musicStation.musicInfo.totalChabo);
        this.chaboPreview.SetChabo(trot);

        {
            chaboPreview.SetChaboHide();
            SetLevel(musicStation.keynoteParams[0].level, false, false, false);
            currentFeverScore = 0;
        }

        this.totalGetFeverCoin = 0;
		this.prevScoreStep = 0;
        this.currentScoreStep = 0;

        SetScore(0);
        OnArrivedNextScoreStep();

		// Showtime hid these markers, so a retry shows them again.
		this.stepScoreImages[0].gameObject.SetActive(true);
		this.stepScoreImages[1].gameObject.SetActive(true);
		this.stepScoreImages[2].gameObject.SetActive(true);

		this.musicStation.isShowtime = false;
		this.musicStation.SetFeverStatus(false, 5);

		this.isMissionComplete = false;
        this.missionCompleteCount = 0;
        UpdateMissionPanel();
        UpdateMissionDo();

        ingameHelper.ChangeStageColorsState(STAGE_STATE.NORMAL);
        // MusicStation_CountDown removed itself before the song started, so it is added again for
        // the replay.
        this.musicStation.updateMadiCallback += new MusicStation.UpdateMadiCallback(this.MusicStation_CountDown);

        // using propmanager
        // clear speech bubbles
        this.propManager.Clear();

        // The previous Start coroutine has already finished, so this starts a fresh run of the
        // stage flow.
        StartCoroutine(Start());
    }
}
