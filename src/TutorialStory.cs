/*
 * Runs the first tutorial episode as a chain of states: a spoken prologue, a guided music stage,
 * an epilogue, then a return to the main page. OnEnable prepares a fixed StageForm and starts
 * INIT. After that, each STATE_ coroutine waits while currentState still equals its own value, and
 * nearly every step hands off by calling SetState, usually from inside a TutoPlay callback once
 * the player closes the guide box. The music station is paused and its playback time pinned at
 * chosen measures so that each guide box appears over a frozen frame. Shared fields (failCount,
 * pSource, isOwnBundle, bCamRenderOverlay) carry results from one state, or one button callback,
 * to a later one.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GameLib;

/// <summary>
/// 튜토리얼 하나의 스토리 구성해담당한다.
/// </summary>


public class TutorialStory : ControllerBase<TUTORIAL_STORYMODE>
{
    //선택된 튜토리얼 에피소드
    public static readonly int TUTORIAL_EPI;

    //단일 스토리(음악 한곡) 단위의 튜토리얼 
    public StoryStage storyStage;

    //로딩용 캔버스
    public GameObject loadCanvas;
    //눌러야하는 곳 가리키는 패널 이펙트
    public GameObject eff_panel;
    //눌러야하는 곳 가리키는 바 이펙트
    public GameObject eff_touch;
    //눌러야하는 곳 가리키는 버튼 이펙트
    public GameObject eff_input;
    //로딩 배경 이미지
    public RawImage imgLoadingBG;
    //로딩바
    public Slider progress;
    //튜토리얼 동안 스토리스테이지 오브젝트
    public GameObject[] storyIngameObjects;

    //튜토리얼 헬퍼 클래스
    public TutorialSupport tutoSupport;
    //베이스 뮤직
    AudioSource pSource;
    //카메라 화면 상태체크
    bool bCamRenderOverlay;
    #region 튜토리얼 상태 처리 상수값
    /// <summary>
    /// Guide-box size passed to TutoPlay by most steps; only the intro and keynote steps pass
    /// 810x214 instead.
    /// </summary>
    readonly Vector2 HORDER_SIZE_NORMAL = new Vector2(940f, 214f);
    #endregion
    //번들로 가져왓는가
    bool isOwnBundle;
    //실패횟수
    int failCount = 0;
    //===============================================

    /// <summary>
    /// 초기화
    /// 여기에 초기화가 오면 UIDataBind의 Awake쪽에 오류가 나기 때문에 OnEnable쪽으로 옮김
    /// </summary>
    protected override void OnEnable()
    {
        /// <summary>
        /// 튜토리얼 스테이지 씬 진입시점에 로비에서 나가질 않아서
        /// 로비에 배치된 주인공 영웅이 화면 열렸을때 프리팹이 파괴되어 있지 않음.
        /// 강제로 숨긴다.
        /// </summary>
        foreach (var item in storyIngameObjects)
        {
            // These stay hidden until STATE_PLAY_READY turns them back on.
            item.SetActive(false);
        }

        // All three pointer effects start off; each state turns its own effect on and off through
        // the SetEff methods below.
        eff_panel.SetActive(false);
        eff_touch.SetActive(false);
        eff_input.SetActive(false);
        loadCanvas.SetActive(false);

        // The loading bar starts empty each time; STATE_PLAY_READY fills it.
        progress.value = 0;

        // A fresh StageForm on every enable, so the team that STATE_INIT fills never carries
        // members over from an earlier run.
        StageForm.EnterTo = new StageForm();
        // 지정된 스테이지 설정
        StageForm.EnterTo.episodeIndex = TUTORIAL_EPI;
        // Stage 1 matches the prologue scenario index that STATE_PROLOGUE_SPEECH loads; the
        // epilogue uses 2.
        StageForm.EnterTo.stageIndex = 1;
        StageForm.EnterTo.difficulty_mode = UIHelper.Scenario.NORMAL;
        StageForm.EnterTo.isBossStage = false;

        // Shown before the tutorial table is loaded and before the state machine starts.
        UISceneController.Instance.Tutorial.ShowA1();
        // 튜토리얼 헬퍼 가져오기
        tutoSupport = GetComponent<TutorialSupport>();

        //튜토리얼 시작할때 테이블 초기화
        tutoSupport.LoadTutoTable(TutorialMgr.Phase.A1);

        //start로 가면 늦음. 그래서 영웅 삭제 시점 이 전까지 수행되어야함
        currentState = TUTORIAL_STORYMODE.INIT;
        base.OnEnable();

        // currentState is already INIT here, so this call is what starts the first state's
        // coroutine, not just a value change.
        SetState(TUTORIAL_STORYMODE.INIT);
    }

    /// <summary>
    /// 상태값 초기화
    /// </summary>
    /// <returns></returns>
    IEnumerator STATE_INIT()
    {
        // + 초기화 작업 TutoSuppoert
        tutoSupport.TutoInit();

        //영웅 가져오기
        string[] npc = new string[] { (NetManager.user.sex == UIHelper.Gender.m.ToString() ? "default_male" : "default_female"), "npc001", "npc002" };
        // Creates three avatars in npc order: the player's default body chosen by gender, then the
        // two NPCs.
        List<AvatarController> avatarInTuto = new List<AvatarController>();
        AvatarBase avatar;
        for (int i = 0; i < npc.Length; i++)
        {
            // Index 0 chooses "default_male" only when the user's sex string equals Gender.m; any
            // other value gets the female default.
            avatar = new AvatarBase(NetTable.GetNPCParam(npc[i]));
            avatarInTuto.Add(AvatarFactory.CreateAvatar(avatar, false));
            avatarInTuto[i].Show();
            if (i == 0)
            {
                avatarInTuto[i].avatarBase.nickname = NetManager.user.nickname;
            }
            avatarInTuto[i].SyncToAvatarBase();
            // Each avatar is shown and synced, left visible for one frame, then hidden, so all
            // three exist but none stays on screen.
            yield return WaitSecond.EndOfFrame;
            avatarInTuto[i].Hide();
        }

        //정식 팀에 참여 
        StageForm.EnterTo.myTeam.EnterTo(avatarInTuto[0], 0);
        // Team slots 0 to 2 follow the same order as avatarInTuto, so the player always fills slot
        // 0.
        StageForm.EnterTo.myTeam.EnterTo(avatarInTuto[1], 1);
        StageForm.EnterTo.myTeam.EnterTo(avatarInTuto[2], 2);

        // Runs only after all three avatars are built, since the loop above yields a frame per
        // avatar.
        SetState(TUTORIAL_STORYMODE.PROLOGUE_SPEECH);
    }

    #region 프롤로그 관련
    /// <summary>
    /// 대화하기
    /// </summary>
    /// <returns></returns>
    IEnumerator STATE_PROLOGUE_SPEECH()
    {
        // Captured by the skip-button lambda below, so it must be assigned before the button is
        // re-enabled.
        InGamePause_UI senarioSkipUI = null;

        // 시나리오 씬 로드
        DynamicEnvironment.SetSelectSenarioIndex(UIHelper.Scenario.NORMAL, TUTORIAL_EPI, 1);
        // Loaded additively so the tutorial scene and this controller stay alive;
        // ExitSenarioNGoToReady unloads it again.
        AsyncOperation loadOperation = SceneManager.LoadSceneAsync(UISceneController.GetSceneName(UISceneController.Scene.Senario), LoadSceneMode.Additive);
        while (!loadOperation.isDone)
            yield return WaitSecond.EndOfFrame;

        // The decoded dialogue list is used only for its length, to detect the last line further
        // down.
        Senario senario = NJson.Decode<Senario>(ResourceManager.LoadSenario(string.Format("senario_{0}_{1}", TUTORIAL_EPI, 1)).text);
        // The player comes from the scenario scene just loaded, so this lookup must follow the
        // wait on loadOperation.
        SenarioPlayer senarioPlayer = GameObject.FindObjectOfType<SenarioPlayer>();
        senarioPlayer.Init(UISenario.CalledScene.STORY);
        while (!senarioPlayer.setDataComplete)
            yield return WaitSecond.EndOfFrame;

        // 스킵 버튼 설정
        Button btnSkip = GameObject.Find("BtnSkip").GetComponent<Button>();
        // The button is hidden for one frame while its handlers are swapped, so a tap can't reach
        // the scene's own handler in between.
        btnSkip.gameObject.SetActive(false);
        yield return WaitSecond.EndOfFrame;

        // The true argument includes inactive children, so the pause popup is found even while it
        // is hidden.
        senarioSkipUI = btnSkip.transform.parent.GetComponentInChildren<InGamePause_UI>(true);
        // Leaving through the popup passes bSkip = true, which jumps straight to TUTOA1_END and
        // skips the whole music stage.
        senarioSkipUI.SetExitListenner(() => { StartCoroutine(ExitSenarioNGoToReady(true)); });
        // Replaces whatever the scenario scene wired up: the button now only opens the
        // confirmation popup.
        btnSkip.onClick.RemoveAllListeners();
        btnSkip.onClick.AddListener(() => { senarioSkipUI.gameObject.SetActive(true); });
        btnSkip.gameObject.SetActive(true);

        // LoadingScene
        List<LoadingSceneParam> randomParam = new List<LoadingSceneParam>();
        // Only loading-scene entries of type 1 are candidates for the background.
        int ranType = 1;
        for (int i = 0; i < NetTable.loadinSceneList.Count; i++)
        {
            var param = NetTable.loadinSceneList[i];
            if (NetTable.loadinSceneList[i].type == ranType)
                randomParam.Add(NetTable.loadinSceneList[i]);
        }
        // Integer Random.Range excludes the upper bound; with 3 candidates ranValue is 0, 1 or 2.
        int ranValue = UnityEngine.Random.Range(0, randomParam.Count);
        var p = randomParam[ranValue];
        // The background is set now, while the dialogue plays, so it is ready when loadCanvas is
        // shown on exit.
        imgLoadingBG.texture = ResourceManager.LoadSyncTexture(p.imgs);

        // 대화가 끝나면 준비 상태로
        while (currentState == TUTORIAL_STORYMODE.PROLOGUE_SPEECH)
        {
            // The end is reached at the last dialogue index, e.g. phase 11 of 12 lines;
            // ExitSenarioNGoToReady then changes the state, which ends this loop.
            if (senarioPlayer.currentPhase >= senario.dialouge.Count - 1)
                yield return StartCoroutine(ExitSenarioNGoToReady());
            yield return WaitSecond.EndOfFrame;
        }
    }

    /// <summary>
    /// Shared by both scenario scenes' skip popups (bSkip true) and by the natural end of the
    /// prologue (bSkip false).
    /// </summary>
    IEnumerator ExitSenarioNGoToReady(bool bSkip = false)
    {
        // 스킵하면 바로 종료
        if (bSkip)
        {
            // Records tutorial step 1 as done, the same record STATE_PLAY_INTRO writes, so
            // skipping still counts as completing it.
            GameConfiguration.Instance.SetTutoProgress(1, true);
            SetState(TUTORIAL_STORYMODE.TUTOA1_END);
            yield break;
        }

        // 어둡게
        UISceneController.Instance.SetFader(ScreenFader.Type.FadeIn, Color.black, 0.3f, 0.0f, true);
        // A short wait lets the fade start before sounds are cleared and the loading canvas
        // appears.
        yield return WaitSecond.Get(0.1f);

        /// 음악 정리 후 시작
        SingletonWithMono<SoundManager>.Instance.ClearAllSound();
        // Stays up through STATE_PLAY_READY and is hidden only when the stage camera finishes its
        // intro.
        loadCanvas.SetActive(true);

        // The scene handle is taken before objects are destroyed, and its build index is used for
        // the unload below.
        var senarioScene = SceneManager.GetSceneByName(UISceneController.GetSceneName(UISceneController.Scene.Senario));
        foreach (var item in GameObject.FindObjectsOfType<AvatarController>())
        {
            // Removes every AvatarController that FindObjectsOfType reports, including the ones
            // STATE_INIT created.
            GameObject.DestroyImmediate(item.gameObject);
        }

        // 신마스터 씬 언로드
        SceneManager.UnloadSceneAsync(senarioScene.buildIndex);

        // 키노트마스터 준비 상태로 변경
        SetState(TUTORIAL_STORYMODE.PLAY_READY);
    }
    #endregion

    #region 미션 인트로 설명
    /// <summary>
    /// 플레이 전 준비
    /// Dynamic 및 Stage 오브젝트 준비시점이다.
    /// </summary>
    /// <returns></returns>
    IEnumerator STATE_PLAY_READY()
    {
        // Re-shows the stage objects that OnEnable hid.
        foreach (var item in storyIngameObjects)
        {
            item.SetActive(true);
        }

        // GameObject.Find only returns active objects, so a missing or already hidden pause button
        // yields null and is left alone.
        GameObject gameInGameObj = GameObject.Find("btn_Pause");
        if (null != gameInGameObj)
            gameInGameObj.SetActive(false);
        // 준비작업 예) 번들 다운로드
        var loadComplete = false;

        // 스토리 파라미터 로드
        StoryParam param = NetTable.GetStoryParam(DynamicEnvironment.EpisodeIndex, DynamicEnvironment.StageIndex);

        // 사전 다운로딩
        if (SingletonWithMono<BundleManager>.Instance.useBundle)
        {
            // With bundles, the stage music fills the first quarter of the bar, e.g. pRatio 0.5
            // shows 0.125.
            yield return StartCoroutine(SingletonWithMono<BundleManager>.Instance.BeginCachingMusic(BundleManager.Audio.BGM, param.music, () => { loadComplete = true; },
                (float pRatio) => {
                    progress.value = pRatio * 0.25f;
                }));

            // FAKE_BGM fills the second quarter, e.g. pRatio 0.5 shows 0.25 + 0.125 = 0.375.
            yield return StartCoroutine(SingletonWithMono<BundleManager>.Instance.BeginCachingMusic(BundleManager.Audio.BGM, FAKE_BGM, () => { loadComplete = true; },
                (float pRatio) => {
                    progress.value = 0.25f + pRatio * 0.25f;
                }));
            // Tells STATE_PLAY_FINISH that FAKE_BGM came from a bundle and must be unloaded.
            isOwnBundle = true;
        }
        else
        {
            // Without bundles nothing is cached, so the wait below passes at once and the bar
            // stays at 0 until the next loop.
            loadComplete = true;
        }

        // Both caching coroutines are awaited above, so with bundles this normally passes on the
        // first check.
        while (!loadComplete)
            yield return null;

        //키노트 마스터 로드
        while (true)
        {
            // Waits for storyStage to create its music station, which every later state reads.
            if (storyStage.musicStation != null)
                break;

            // Creeps the bar forward while waiting, e.g. from 0.5 it takes 50 frames to reach 1.
            progress.value += 0.01f;
            yield return WaitSecond.EndOfFrame;
        }

        // 키노트마스터 상태 변경
        SetState(TUTORIAL_STORYMODE.PLAY_INTRO);
    }


    /// <summary>
    /// Id of the background track: cached in PLAY_READY, loaded into pSource in PLAY_INTRO,
    /// unloaded in PLAY_FINISH.
    /// </summary>
    private static readonly string FAKE_BGM = "k9001";
    /// <summary>
    /// 미션인트로 : 카메라 줌인 
    /// </summary>
    /// <returns></returns>
    IEnumerator STATE_PLAY_INTRO()
    {
        // Polls each frame until the stage camera reports it has reached NORMAL_INTRO.
        while (true)
        {
            //카메라가 줌인끝나면
            if (storyStage.stageCamera != null && storyStage.stageCamera.currentState == STAGE_CAMERA_STATE.NORMAL_INTRO)
            {
                // 로딩 팝업 종료
                loadCanvas.SetActive(false);
                // Marks tutorial step 1 as done as soon as the stage is on screen, before any
                // guide box appears.
                GameConfiguration.Instance.SetTutoProgress(1, true);

                // - 배경음악 출력
                pSource = gameObject.AddComponent<AudioSource>();
                AudioClip mp = ResourceManager.LoadLocalMusic(FAKE_BGM);
                pSource.clip = mp;
                pSource.loop = true;
                // Volume is read once here, so later volume changes do not reach this source.
                pSource.volume = GameConfiguration.Instance.GetBgmVolume(true);

                // - 준비(음악) # Music
                //프리드로우 생성
                BuildDummyNote();


                // pSource is started only once the station's own player is playing, so the two
                // begin together.
                while (true)
                {
                    //음악 시작되면
                    if (storyStage.musicStation.musicPlayer.isPlaying)
                    {
                        // A null clip would leave pSource silent, so Play is skipped.
                        if (null != mp)
                            pSource.Play();
                        // 해당 노트 진행
                        float NOTE_STEP1_TIME = (storyStage.musicStation.musicInfo.startMADI - 1) * storyStage.musicStation.musicInfo.timeMADI + 0.1f;
                        // Stops 0.1 s into the measure before startMADI: with startMADI 3 and
                        // timeMADI 2 s, (3 - 1) × 2 + 0.1 = 4.1 s.
                        yield return new WaitUntil(() => storyStage.musicStation.musicPlayer.time > NOTE_STEP1_TIME);

                        //일시정지
                        storyStage.musicStation.Pause();

                        //노트 시간 고정
                        storyStage.musicStation.musicPlayer.time = NOTE_STEP1_TIME;

                        //박스 세팅
                        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState, new Vector2(810, 214), () =>
                        {
                            SetState(TUTORIAL_STORYMODE.PLAY_KEYNOTE);
                        }));

                        // The PLAY_KEYNOTE state is started by the TutoPlay callback, not by this loop.
                        while (currentState == TUTORIAL_STORYMODE.PLAY_INTRO)
                            yield return WaitSecond.EndOfFrame;
                        // The first break leaves the music wait loop and the break below leaves
                        // the camera loop, ending this state's coroutine.
                        break;
                    }
                    yield return WaitSecond.EndOfFrame;
                }
                break;
            }
            yield return WaitSecond.EndOfFrame;
        }
    }

    /// <summary>
    /// 튜토리얼 플레이 모드시 키노트 강제 출력하도록 노트 더미 만들어 놓는곳.
    /// </summary>
    void BuildDummyNote()
    {
        // Keeps the stage's note count or falls back to 50 when there are none: 30 params give 30
        // dummies, null or empty gives 50.
        int noteCount = (storyStage.musicStation.keynoteParams == null || storyStage.musicStation.keynoteParams.Count == 0) ? 50 : storyStage.musicStation.keynoteParams.Count;
        storyStage.musicStation.keynoteParams = new List<KeynoteParam>(new KeynoteParam[noteCount]);
        for (int i = 0; i < noteCount; i++)
        {
            // Every entry becomes the same note "6" at level 0, the same key later forced through
            // InputKey("6").
            storyStage.musicStation.keynoteParams[i] = new KeynoteParam() { note = "6", level = 0 };
        }
    }

    /// <summary>
    /// 스킵 버튼 활성화
    /// </summary>
    public void SetActiveBtnSkip()
    {
        // Wires the skip popup's four buttons to CallbackOk, CallbackCancel, CallbackReTuto and
        // CallbackStopTuto.
        tutoSupport.uiCtrl.SetBtSkipListener(CallbackOk, CallbackCancel, CallbackReTuto, CallbackStopTuto);
        tutoSupport.uiCtrl.btSkip.gameObject.SetActive(true);
    }

    /// <summary>
    /// 한 박자 동안 대기 후 캔버스 재개
    /// </summary>
    /// <returns></returns>
    IEnumerator CamReadyCountCheck()
    {
        // One beat measured in unscaled time, so the countdown still runs when Time.timeScale is
        // 0; a 0.5 s beat restores after about 0.5 s.
        float remainTime = storyStage.musicStation.musicInfo.beat;
        while (remainTime > 0f)
        {
            remainTime -= Time.unscaledDeltaTime;
            yield return WaitSecond.EndOfFrame;
        }
        // Undoes the SetCamRender(false) that CallbackCancel applies just before starting this
        // coroutine.
        tutoSupport.uiCtrl.SetCamRender(true, Tutorial_UI.CanvasName.SKIP);
    }
    #endregion

    #region 5초미만
    /// <summary>
    /// 키모드를 사인에 의한 인터벌 모드
    /// </summary>
    /// <returns></returns>
    IEnumerator STATE_PLAY_KEYNOTE()
    {
        //튜토리얼 키노트 배경 이펙트
        SetEffKeyPanel(true);
        // The panel effect is on while this box is shown and is turned off only in the callback,
        // before the input step begins.
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState, new Vector2(810, 214), () =>
        {
            //ui 정리하고
            SetEffKeyPanel(false);
            //input 튜토리얼 시작
            SetState(TUTORIAL_STORYMODE.PLAY_KEYNOTE_INPUT);
        }));

        // Keeps the coroutine alive until the callback has moved to PLAY_KEYNOTE_INPUT.
        while (currentState == TUTORIAL_STORYMODE.PLAY_KEYNOTE)
            yield return WaitSecond.EndOfFrame;
    }

    /// <summary>
    /// 키노트 인터벌 달성 알림
    /// </summary>
    /// <returns></returns>
    IEnumerator STATE_PLAY_KEYNOTE_INPUT()
    {
        //박스 세팅
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState, HORDER_SIZE_NORMAL, () =>
        {
            // The button effect is turned on only after TutoPlay returns, so this callback
            // switches it off again when the step ends.
            SetEffInput(false);
            storyStage.musicStation.Pause();
            ((MusicStation_Prop_NoteBoard)storyStage.musicStation.prop_NoteBoard).InputKey("6");
            SetState(TUTORIAL_STORYMODE.PLAY_INPUT_RESULT);
        }));

        //버튼 이펙트 켜기
        SetEffInput(true);

        //상태값 완료 체크
        while (currentState == TUTORIAL_STORYMODE.PLAY_KEYNOTE_INPUT)
            yield return WaitSecond.EndOfFrame;
    }

    /// <summary>
    /// 키모드를 누른 판정
    /// </summary>
    /// <returns></returns>
    IEnumerator STATE_PLAY_INPUT_RESULT()
    {
        // A one-second pause lets the forced key's result show before the next box covers it.
        yield return WaitSecond.Get(1f);

        //박스 세팅
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState, HORDER_SIZE_NORMAL, () =>
        {
            // 튜토리얼 키노트 배경 이펙트
            SetEffKeyPanel(false);
            // 다음 튜토리얼 판정
            SetState(TUTORIAL_STORYMODE.PLAY_JUDGEMENT_PREV);
        }));

        // 튜토리얼 키노트 배경 이펙트
        SetEffKeyPanel(true);
        //일시정지
        storyStage.musicStation.Pause();

        //상태값 완료 체크
        while (true)
        {
            // Set to PLAY_JUDGEMENT_PREV by the callback above; until then the coroutine just
            // waits.
            if (currentState != TUTORIAL_STORYMODE.PLAY_INPUT_RESULT)
                break;
            yield return WaitSecond.EndOfFrame;
        }
    }

    /// <summary>
    /// 판정이 이루어지는곳~!
    /// </summary>
    /// <returns></returns>
    IEnumerator STATE_PLAY_JUDGEMENT_PREV()
    {
        //박스 세팅
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState, HORDER_SIZE_NORMAL, () =>
        {
            //일시정지
            storyStage.musicStation.Pause();
            // The music is paused before the judgement state, which pauses again after pinning the
            // time.
            SetState(TUTORIAL_STORYMODE.PLAY_JUDGEMENT);
        }));

        //터치 설명
        SetEffTouchBar(true);

        //상태값 완료 체크
        while (true)
        {
            if (currentState != TUTORIAL_STORYMODE.PLAY_JUDGEMENT_PREV)
                break;
            yield return WaitSecond.EndOfFrame;
        }
    }

    /// <summary>
    /// 판정 체험
    /// </summary>
    /// <returns></returns>
    IEnumerator STATE_PLAY_JUDGEMENT()
    {
        // The touch-bar effect is turned on again here because the previous state left it on only
        // for its own box.
        SetEffTouchBar(true);
        //판정가능 마디 진입
        float NOTE_STEP6_TIME = storyStage.musicStation.musicInfo.startMADI * storyStage.musicStation.musicInfo.timeMADI;
        // Stops exactly at the start of measure startMADI: with startMADI 3 and timeMADI 2 s, 3 ×
        // 2 = 6 s, one measure after the intro stop minus its 0.1 s.
        yield return new WaitUntil(() => storyStage.musicStation.musicPlayer.time >= NOTE_STEP6_TIME);
        //일시정지
        storyStage.musicStation.Pause();
        //노트값 고정
        storyStage.musicStation.musicPlayer.time = NOTE_STEP6_TIME;

        //상태값 도달시 까지 대기
        bool isHold = true;
        // isHold is cleared only by this callback, so the wait below lasts until the player closes
        // the box.
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState, HORDER_SIZE_NORMAL, () =>
        {
            SetEffTouchBar(false);
            // Simulates a tap on the tempo bar so the player sees a judgement without touching it.
            storyStage.musicStation.prop_TouchTempo.Touch();
            isHold = false;
        }));
        while (isHold)
            yield return WaitSecond.EndOfFrame;

        //일시정지
        storyStage.musicStation.Pause();
        // Waits 0.7 s so the simulated touch's result is visible before the next box.
        yield return WaitSecond.Get(0.7f);

        //일시정지
        storyStage.musicStation.Pause();
        //박스 세팅
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState+1, HORDER_SIZE_NORMAL, () =>
        {
            storyStage.musicStation.Pause();
            SetState(TUTORIAL_STORYMODE.PLAY_FREE_INPUT);
            // The mask canvas is switched off so the player can touch freely in PLAY_FREE_INPUT.
            tutoSupport.uiCtrl.SetActivateMaskCanvas(false);
        }));

        while (currentState == TUTORIAL_STORYMODE.PLAY_JUDGEMENT)
            yield return WaitSecond.EndOfFrame;
    }

    /// <summary>
    /// 자유 인풋 튜토리얼
    /// </summary>
    /// <returns></returns>
    IEnumerator STATE_PLAY_FREE_INPUT()
    {
        // 목표 마디 도달시
        float limitMadi = (float)(storyStage.musicStation.musicInfo.startMADI + 2 + (failCount * 2)) * storyStage.musicStation.musicInfo.timeMADI + storyStage.musicStation.musicInfo.beat;
        // The target grows two measures per failure: with startMADI 3, timeMADI 2 s and beat 0.5
        // s, failCount 0 gives (3 + 2) × 2 + 0.5 = 10.5 s and failCount 1 gives 14.5 s.
        while (storyStage.musicStation.musicPlayer.time <= limitMadi)
            yield return WaitSecond.EndOfFrame;

        // A quarter beat more, e.g. 0.125 s for a 0.5 s beat, before latestJudge is read.
        yield return WaitSecond.Get(storyStage.musicStation.musicInfo.beat / 4);

        //일시정지
        storyStage.musicStation.Pause();

        //판정 0이면 실패.
        if (storyStage.musicStation.prop_TouchTempo.latestJudge != MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS
            && storyStage.musicStation.prop_TouchTempo.latestJudge != MUSICSTATION_TOUCH_TEMPO_JUDGE.NONE)
        {
            //성공
            //박스 세팅
            yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState + 2, HORDER_SIZE_NORMAL, () =>
            {
                //잘못 입력 하면 다시 입력 받기 위하여.
                storyStage.musicStation.countMissPanelty = 0;
                SetState(TUTORIAL_STORYMODE.PLAY_FREE_SKIP);
                tutoSupport.uiCtrl.SetActivateMaskCanvas(false);
            }));
        }
        else if (failCount < 5)
        {
            // Up to five misses each retry through PLAY_FREE_FAIL; failCount then reaches 5 and
            // the next miss takes the forced branch below.
            failCount++;
            //박스 세팅
            yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState + 1, HORDER_SIZE_NORMAL, () =>
            {
                //잘못 입력 하면 다시 입력 받기 위하여.
                storyStage.musicStation.countMissPanelty = 0;
                // PLAY_FREE_FAIL only pauses and returns here, and the larger failCount pushes
                // limitMadi two measures further on.
                SetState(TUTORIAL_STORYMODE.PLAY_FREE_FAIL);
                tutoSupport.uiCtrl.SetActivateMaskCanvas(false);
            }));
        }
        else
        {
            //실패 한도 초과시 강제 입력
            ((MusicStation_Prop_NoteBoard)storyStage.musicStation.prop_NoteBoard).InputKey("6");
            // The forced branch feeds key "6" by code and points at the touch bar, then joins the
            // success path at PLAY_FREE_SKIP.
            SetEffTouchBar(true);
            yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState + 3, HORDER_SIZE_NORMAL, () =>
            {
                storyStage.musicStation.countMissPanelty = 0;
                // Same ending as the success branch, but shown with a different box (state + 3
                // instead of + 2).
                SetState(TUTORIAL_STORYMODE.PLAY_FREE_SKIP);
                tutoSupport.uiCtrl.SetActivateMaskCanvas(false);
            }));
        }

        // Covers all three branches: each callback moves the state away from PLAY_FREE_INPUT.
        while (currentState == TUTORIAL_STORYMODE.PLAY_FREE_INPUT)
            yield return WaitSecond.EndOfFrame;
    }

    /// <summary>
    /// 자유 인풋 튜토리얼
    /// </summary>
    /// <returns></returns>
    IEnumerator STATE_PLAY_FREE_FAIL()
    {
        // One frame passes before pausing so the previous state's coroutine can see the state
        // change and finish.
        yield return WaitSecond.EndOfFrame;

        //일시정지
        storyStage.musicStation.Pause();
        //재도전
        SetState(TUTORIAL_STORYMODE.PLAY_FREE_INPUT);
    }

    /// <summary>
    /// 자유 인풋 튜토리얼
    /// </summary>
    /// <returns></returns>
    IEnumerator STATE_PLAY_FREE_SKIP()
    {
        //강제로 피버상태 주입
        if (storyStage.musicStation.isPaused)
            storyStage.musicStation.Pause();
        //채워놓고 실행시키여
        storyStage.SetFeverScore(16000);
        // The fever score is set first and the check forced after it; the two waits below then
        // wait for fever mode and its first step.
        storyStage.ForceCheckFeverTime();
        yield return new WaitUntil(() => { return MusicStation.isFever; });
        yield return new WaitUntil(() => { return storyStage.musicStation.feverStep > 0; });

        //일시정지
        storyStage.musicStation.Pause();

        //박스 세팅
        bool isHolde = true;
        // Two boxes in a row: the first only releases isHolde; the second moves on to
        // PLAY_SCORE_DESC.
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState + 2, HORDER_SIZE_NORMAL, () =>
        {
            isHolde = false;
        }));
        // Once the first box closes, isHolde is already false, so the second box's wait relies on
        // currentState instead.
        while (isHolde)
            yield return WaitSecond.EndOfFrame;

        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState + 3, HORDER_SIZE_NORMAL, () =>
        {
            isHolde = false;
            SetState(TUTORIAL_STORYMODE.PLAY_SCORE_DESC);
            tutoSupport.uiCtrl.SetActivateMaskCanvas(false);
        }));

        while (currentState == TUTORIAL_STORYMODE.PLAY_FREE_SKIP)
            yield return WaitSecond.EndOfFrame;
    }

    /// <summary>
    /// 미션인트로 : 튜토 현재 점수
    /// </summary>
    /// <returns></returns>
    IEnumerator STATE_PLAY_SCORE_DESC()
    {
        //일시정지
        storyStage.musicStation.Pause();

        // 출력 다될때까지 대기
        int limitMadi = storyStage.musicStation.musicInfo.startMADI + ((failCount + 1) * 2) + 7;
        // Waits until measure startMADI + (failCount + 1) × 2 + 7 is reached, e.g. 3 + 2 + 7 = 12
        // with no failures, or until showtime has already started.
        yield return new WaitUntil(() => limitMadi <= storyStage.musicStation.currentMadi || storyStage.musicStation.isShowtime);

        //숫자 증가
        storyStage.SetScore(storyStage.stepScore[2] + 1000);
        storyStage.ForceCheckShowtime();
        // The state changes right away, so the wait loop below normally ends on its first check.
        SetState(TUTORIAL_STORYMODE.PLAY_SHOWTIME_DESC);

        while (currentState == TUTORIAL_STORYMODE.PLAY_SCORE_DESC)
            yield return WaitSecond.EndOfFrame;
    }

    /// <summary>
    /// 미션인트로 : 튜토 피버타임 노출
    /// </summary>
    /// <returns></returns>
    IEnumerator STATE_PLAY_SHOWTIME_DESC()
    {
        //피버타임 도달
        yield return new WaitUntil(() => { return storyStage.musicStation.isShowtime; });
        //출력시간 확인
        yield return new WaitUntil(() => { return storyStage.musicStation.showtimeStep > 0; });

        //일시정지
        storyStage.musicStation.Pause();
        //박스 세팅
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState + 2, HORDER_SIZE_NORMAL, () =>
        {
            //일시 정지
            storyStage.musicStation.Pause();
            //진행
            SetState(TUTORIAL_STORYMODE.PLAY_FINISH);
            // Like the earlier steps, the mask is lifted as the state moves on, here for the rest
            // of the song.
            tutoSupport.uiCtrl.SetActivateMaskCanvas(false);
        }));

        // Ends once the box callback has moved the state to PLAY_FINISH.
        while (currentState == TUTORIAL_STORYMODE.PLAY_SHOWTIME_DESC)
            yield return WaitSecond.EndOfFrame;
    }

    /// <summary>
    /// 수상판단 후 마무리
    /// </summary>
    /// <returns></returns>
    IEnumerator STATE_PLAY_FINISH()
    {
        // - 곡이 끝날때까지 대기
        while (true)
        {
            // Ends early if the state was changed elsewhere, e.g. a skip to TUTOA1_END, so none of
            // the cleanup below runs.
            if (currentState != TUTORIAL_STORYMODE.PLAY_FINISH)
                yield break;
            // The rest of the song plays out; cleanup starts only when the station's player stops.
            if (!storyStage.musicStation.musicPlayer.isPlaying)
                break;
            yield return WaitSecond.EndOfFrame;
        }

        //스테이지 스크립트 종료
        storyStage.enabled = false;
        // Waits two seconds after the stage script is disabled before the skip UI and stage
        // objects are removed.
        yield return WaitSecond.Get(2);

        // The skip button is hidden first; an open skip popup is then closed through its Continue
        // button, so that button's listeners run as if the player pressed it.
        tutoSupport.uiCtrl.btSkip.gameObject.SetActive(false);
        //캔버스 팝업 닫기.
        if (tutoSupport.uiCtrl.skipPopupUI.gameObject.activeSelf)
            tutoSupport.uiCtrl.skipPopupUI.btnContinue.onClick.Invoke();

        // - 튜토리얼 종료 연출
        foreach (var item in storyIngameObjects)
        {
            // Destroyed rather than hidden, since the tutorial stage does not run again after this
            // point.
            GameObject.DestroyImmediate(item);
        }

        // - 몹, 곡 정리
        foreach (var item in GameObject.FindObjectsOfType<AvatarController>())
        {
            GameObject.DestroyImmediate(item.gameObject);
        }
        // Background_Stage is looked up by name; GameObject.Find only returns it while it is
        // active.
        GameObject.DestroyImmediate(GameObject.Find("Background_Stage"));

        // Gets the AudioSource added in STATE_PLAY_INTRO; it stays on the object and is only
        // stopped.
        AudioSource p = gameObject.GetComponent<AudioSource>();
        if (p != null && p.clip != null)
            p.Stop();
        // 폰 음악 정리
        if (isOwnBundle)
        {
            // Unloaded only when PLAY_READY cached it from a bundle.
            ResourceManager.UnLoadMusic(FAKE_BGM);
        }

        // 페이드 아웃 어둡게
        UISceneController.Instance.SetFader(ScreenFader.Type.FadeIn, Color.black, 1f, 0.0f, true);
        // Waits half of the one-second fade before the epilogue starts; STATE_EPILOGUE_SPEECH
        // fades back out once its scene has loaded.
        yield return WaitSecond.Get(0.5f);

        // Moves on to the epilogue, which loads scenario 2 on top of the faded screen.
        SetState(TUTORIAL_STORYMODE.EPILOGUE_SPEECH);
    }
    #endregion

    #region 튜토리얼 스킵(확인창 튀어나오면 화면 연출 정지용)
    /// <summary>
    /// ㄹㅇ나가기
    /// </summary>
    void CallbackOk()
    {
        /// # BTN_1
        UISceneController.Instance.Tutorial.Done();
        // Ends the tutorial record first, then leaves the stage through storyStage.OnExit(true).
        storyStage.OnExit(true);
    }

    /// <summary>
    /// 다시하기
    /// </summary>
    void CallbackCancel()
    {
        /// # BTN_2
        //캠버스 재설정 및 재개
        tutoSupport.uiCtrl.SetCamRender(false, Tutorial_UI.CanvasName.SKIP);
        // The SKIP canvas camera stays off for one beat; CamReadyCountCheck turns it back on.
        StartCoroutine(CamReadyCountCheck());
    }

    /// <summary>
    /// 튜토 다시보기 : 팝업용
    /// </summary>
    void CallbackReTuto()
    {
        //  ASK_BTN_RE
        //음악재생
        if (pSource != null)
            pSource.UnPause();
        //캠버스 온오프
        if (bCamRenderOverlay)
            tutoSupport.uiCtrl.SetCamRender(true, Tutorial_UI.CanvasName.DIC);
    }

    /// <summary>
    /// 튜토리얼 스킵
    /// </summary>
    void CallbackStopTuto()
    {
        //  ASK_BTN_RE
        //음악정지
        if (pSource != null)
            pSource.Pause();
        //캠버스 온오프
        bCamRenderOverlay = tutoSupport.uiCtrl.IsCamScreen(Tutorial_UI.CanvasName.DIC);
        // The overlay state is saved before hiding it, so CallbackReTuto restores DIC only if it
        // was showing.
        if (bCamRenderOverlay)
            tutoSupport.uiCtrl.SetCamRender(false, Tutorial_UI.CanvasName.DIC);
    }
    #endregion

    #region 에파종료 및 엔딩 처리
    /// <summary>
    /// 엔딩 직전 대화
    /// </summary>
    /// <returns></returns>
    IEnumerator STATE_EPILOGUE_SPEECH()
    {
        // Same setup as the prologue, but with scenario index 2 and a fade-out once the scene has
        // loaded.
        InGamePause_UI senarioSkipUI = null;

        // 시나리오 씬 로드
        DynamicEnvironment.SetSelectSenarioIndex(UIHelper.Scenario.NORMAL, TUTORIAL_EPI, 2);
        AsyncOperation loadOperation = SceneManager.LoadSceneAsync(UISceneController.GetSceneName(UISceneController.Scene.Senario), LoadSceneMode.Additive);
        while (!loadOperation.isDone)
            yield return WaitSecond.EndOfFrame;

        // Fades back out from the black that STATE_PLAY_FINISH faded in.
        UISceneController.Instance.SetFader(ScreenFader.Type.FadeOut, Color.black, 1f, 0.0f, false);

        // Only the dialogue count is used, to detect the epilogue's last line.
        Senario senario = NJson.Decode<Senario>(ResourceManager.LoadSenario(string.Format("senario_{0}_{1}", TUTORIAL_EPI, 2)).text);
        SenarioPlayer senarioPlayer = GameObject.FindObjectOfType<SenarioPlayer>();
        senarioPlayer.Init(UISenario.CalledScene.STORY);
        while (!senarioPlayer.setDataComplete)
            yield return WaitSecond.EndOfFrame;

        // 스킵 버튼 설정
        Button btnSkip = GameObject.Find("BtnSkip").GetComponent<Button>();
        btnSkip.gameObject.SetActive(false);
        yield return WaitSecond.EndOfFrame;

        senarioSkipUI = btnSkip.transform.parent.GetComponentInChildren<InGamePause_UI>(true);
        // Skipping here also goes through ExitSenarioNGoToReady(true), which writes step 1
        // progress and jumps to TUTOA1_END.
        senarioSkipUI.SetExitListenner(() => { StartCoroutine(ExitSenarioNGoToReady(true)); });
        btnSkip.onClick.RemoveAllListeners();
        btnSkip.onClick.AddListener(() => { senarioSkipUI.gameObject.SetActive(true); });
        btnSkip.gameObject.SetActive(true);

        // 대화가 끝나면 종료
        while (currentState == TUTORIAL_STORYMODE.EPILOGUE_SPEECH)
        {
            // When the last line is reached, SetState moves to TUTOA1_END directly, without the
            // prologue's fade and scene unload.
            if (senarioPlayer.currentPhase >= senario.dialouge.Count - 1)
                SetState(TUTORIAL_STORYMODE.TUTOA1_END);
            yield return WaitSecond.EndOfFrame;
        }
    }

    /// <summary>
    /// 엔딩 : 보상 받고 종료
    /// </summary>
    /// <returns></returns>
    IEnumerator STATE_TUTOA1_END()
    {
        // Closes the tutorial record before leaving for the main page.
        UISceneController.Instance.Tutorial.Done();
        // Leaves for the main lobby page.
        UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_DEFAULT, true, true, false);

        // Keeps the coroutine alive while the state remains TUTOA1_END.
        while (true)
        {
            if (currentState != TUTORIAL_STORYMODE.TUTOA1_END)
                break;
            yield return WaitSecond.EndOfFrame;
        }
    }

    public delegate void CallBackCover();
    #endregion

    #region 이펙트 표현
    /// <summary>
    /// Each effect method has the same shape: show or hide, and on show attach to a named scene
    /// object at its origin with a fixed scale.
    /// </summary>
    void SetEffTouchBar(bool pActive)
    {
        eff_touch.gameObject.SetActive(pActive);
        if (pActive)
        {
            // The effect is attached under TempoBar, so it follows that object; hiding it leaves
            // it attached there.
            GameObject root = GameObject.Find("TempoBar");
            eff_touch.transform.SetParent(root.transform);
            eff_touch.transform.localPosition = Vector3.zero;
            // The scale is set in the new parent's local space, so the effect's size on screen
            // depends on TempoBar's scale.
            eff_touch.transform.localScale = new Vector3(150f, 150f, 200f);
        }
    }

    void SetEffKeyPanel(bool pActive)
    {
        eff_panel.gameObject.SetActive(pActive);
        if (pActive)
        {
            // Attached under the normal keynote board background.
            GameObject root = GameObject.Find("Keynote_Board_BG_normal");
            eff_panel.transform.SetParent(root.transform);
            eff_panel.transform.localPosition = Vector3.zero;
            eff_panel.transform.localScale = new Vector3(190f, 190f, 190f);
        }
    }

    void SetEffInput(bool pActive)
    {
        eff_input.gameObject.SetActive(pActive);
        if (pActive)
        {
            // Attached under the Btn_Note_R1 button, which STATE_PLAY_KEYNOTE_INPUT points the
            // player at.
            GameObject root = GameObject.Find("Btn_Note_R1");
            eff_input.transform.SetParent(root.transform);
            eff_input.transform.localPosition = Vector3.zero;
            eff_input.transform.localScale = new Vector3(123f, 123f, 123f);
        }
    }
    #endregion
}
