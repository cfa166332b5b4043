/*
 * Runs one event-story rhythm battle scene, from loading through the intro, the ace pick, play,
 * and the result screen. The EVENT_STORY_STATE coroutines move the scene forward: INIT sets up the
 * helper components and the music station, WAIT_INITCOMPLTE plays the intro, BEGIN starts the
 * music, PLAY watches for the end, and ENDING shows the result. A second layer, CHECK_STATE,
 * handles the cutscenes inside the battle through OnChangeState and ChangeState. Music-station
 * callbacks feed each judged bar into the avatars, the attack states and the score calculator. The
 * calculator's results come back through the score handlers into two SCORE_INFO records.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using GameLib;
using UnityEngine.UI;

/// <summary>
/// EventStory
/// Date : 2020-08-14
/// </summary>
public class EventStoryStage : ControllerBase<EVENT_STORY_STATE>
{
    /// <summary>
    /// Battle-phase state, set only by OnChangeState. PLAYER_CHANGE_S uses its value when it builds
    /// the next bar layout, so it must be updated before those calls.
    /// </summary>
    public CHECK_STATE curState;

    public AudioClip[] sfxClips;
    /// <summary>
    /// Filled in STATE_INIT from the last digit of the bpm parameter. It always holds three modes,
    /// and RetryGame copies it back into playModeList.
    /// </summary>
    private List<PLAY_MODE> playModeSettingList; // 스토리 정보에서 받아온 3개 모드
    /// <summary>
    /// The modes still to be played. Each Remove_ChoicePlayMode call removes one, so the count
    /// drops by one each time and also drives the CHECK_STATE arithmetic in PLAYER_CHANGE_S.
    /// </summary>
    public List<PLAY_MODE> playModeList; // 텔레포트 모드 화면에서 보여줄 2~4개 모드
    public PLAY_MODE curPlayMode; // 1개 선택된 모드

    public Story_AutoPanel autoPanel;
    public MusicStationEventStory musicStation;
    public bool isEditorMode = false;

    /// <summary>
    /// Set by FinishGame. STATE_PLAY polls it every frame to leave the play loop.
    /// </summary>
    private bool isFinishGame = false;
    /// <summary>
    /// True while a selection cutscene is running. The bar-end callback and the Escape handler
    /// ignore input while it is set, and the pause button is disabled.
    /// </summary>
    public bool isShowCutScene = false;

    public PropsManager propManager;
    public EventStoryResult_SuccessUI resultSuccessUI;
    public EventStoryResult_FailUI resultFailUI;
    public InGamePause_UI pauseUI;
    /// <summary>
    /// The same instance is passed to the music disc and to the enemy judgement calculation, so
    /// both draw from one random sequence.
    /// </summary>
    public RandomIndexGenerator randomIndexer = new RandomIndexGenerator();

    public List<string> finishDanceAnis;
    public List<string> normalDanceAnis;
    public List<string> eventStoryAnis;

    // 자동갱신될 스코어
    public AvatarController ownAvatar;
    public AvatarController enemyAvatar;
    /// <summary>
    /// Created fresh in STATE_BEGIN. Until then OnUpdateUserScore drops any score result, because
    /// it returns when the record is null.
    /// </summary>
    SCORE_INFO myteamInfo;
    SCORE_INFO enemyTeamInfo;

    /// <summary>
    /// Set once the player's score passes the GetScoreOver(30, true) check. After that the Finish
    /// banner is no longer shown or hidden. STATE_BEGIN resets it.
    /// </summary>
    private bool isWin = false;
    /// <summary>
    /// Copied from musicStation.isCurrentMadiSkip at each bar start. When true, the bar-end handler
    /// treats that bar as a MISS and zeroes the player's score.
    /// </summary>
    private bool skipTempo = false;
    /// <summary>
    /// When true, STATE_WAIT_INITCOMPLTE skips the wait for init and skips adding its event
    /// handlers, so those handlers are not subscribed a second time.
    /// </summary>
    public bool isRetry;

    public Dictionary<AvatarController, Avatar_Judge_Effect> avatar_eff_judge_dic;

    public enum ATTACK_STATE
    {
        NONE,
        ATTACK, // 보너스
        ATTACK_CHECK, // 보너스 체크
        BOMB_ATTACK, // 폭탄 공격
        BOMB_ATTACK_CHECK, // 폭탄 체크
    }

    /// <summary>
    /// The first three values, 0 to 2, are produced by arithmetic on the play-mode list counts in
    /// PLAYER_CHANGE_S, so their order and numbering must stay as they are.
    /// </summary>
    public enum CHECK_STATE
    {
        FISRT_BATTLE = 0,
        SECOND_BATTLE,
        ACE_BATTLE,
        GAME_END,
        ACE_SELECT,
        ACE_SELECT_S,
        PLAYER_CHANGE,
        PLAYER_CHANGE_S,
    }

    /// <summary>
    /// The int value of each mode is passed to PVEHelper.Get_Keytype. The two FEVER modes take the
    /// fever set-up path instead of BuildChaboEventStory.
    /// </summary>
    public enum PLAY_MODE
    {
        KEY2 = 20,
        KEY4 = 41,
        KEY2_FEVER = 22,
        KEY4_FEVER = 43,
    }

    public enum SIGN_STATE
    {
        ACE_BATTLE = 0,
        WARNING_ATTACK,
        TEAM_WORK,
    }

    /// <summary>
    /// Each value is used as an index into sfxClips, so the array must be ordered to match. The
    /// code also uses indexes 0 and 1 directly for the intro loop and the countdown loop.
    /// </summary>
    public enum STAGE_SFX
    {
        /// <summary> 2021-05-25 : 인게임 오프닝 </summary>
        ingame_bp_intro = 0,
        /// <summary> 2021-06-10 : 댄스 클럽 상대 리듬 선택 </summary>
        clubdance_countdown,
        /// <summary> 2021-06-11 : 댄스 클럽 상대 리듬 선택 </summary>
        clubdance_choice,
        /// <summary> 2021-06-15 : 인게임 피버 캐릭터 </summary>
        ingame_fever,
        /// <summary> 2021-06-16 : 인게임 결과 - 패배 </summary>
        ingame_result_lose,
        /// <summary> 2021-06-16 : 인게임 결과 - 승리 </summary>
        ingame_result_win,
        /// <summary> 2021-06-16 : 인게임 결과 - 승리 이펙트 </summary>
        ingame_result_win_effect,
        /// <summary> 2021-06-16 : 인게임 결과 - 도장 </summary>
        ingame_result_stamp,
        /// <summary> 2021-06-16 : 인게임 결과 - 숫자 조정 </summary>
        ingame_result_numberroll,
        ingame_fam_double
    }

    /// <summary>
    /// Looks up the clip by the enum's position in sfxClips. If the inspector array is shorter than
    /// the enum, this throws.
    /// </summary>
    public void PlaySFX(STAGE_SFX pStageSFXEnum)
    {
        musicStation.PlaySFX(sfxClips[(int)pStageSFXEnum]);
    }

    #region Singleton

    private EventStoryUI _eventStoryUI;
    private EventStoryInit _init;
    private EventStoryAvatarMgr _avatarMgr;
    private EventStoryScoreCalcurator _calculator;
    private IngameHelper _ingameHelper;

    /// <summary>
    /// Each manager property adds the component to this GameObject on first access and then returns
    /// the cached reference, so every manager lives on the stage object.
    /// </summary>
    public EventStoryUI uiMgr
    {
        get
        {
            if (_eventStoryUI == null)
                _eventStoryUI = Extension.GetorAddComponent<EventStoryUI>(gameObject);

            return _eventStoryUI;
        }
    }

    public EventStoryInit initMgr
    {
        get
        {
            if (_init == null)
                _init = Extension.GetorAddComponent<EventStoryInit>(gameObject);

            return _init;
        }
    }

    public EventStoryAvatarMgr avatarMgr
    {
        get
        {
            if (_avatarMgr == null)
                _avatarMgr = Extension.GetorAddComponent<EventStoryAvatarMgr>(gameObject);

            return _avatarMgr;
        }
    }

    public EventStoryScoreCalcurator calculator
    {
        get
        {
            if (_calculator == null)
                _calculator = Extension.GetorAddComponent<EventStoryScoreCalcurator>(gameObject);

            return _calculator;
        }
    }

    public IngameHelper ingameHelper
    {
        get
        {
            if (_ingameHelper == null)
                _ingameHelper = Extension.GetorAddComponent<IngameHelper>(gameObject);

            return _ingameHelper;
        }
    }

    #endregion Singleton

    #region ShowUI CallBack

    #region UI Call

    /// <summary>
    /// Resets the scene for another attempt after a loss and sends the state machine back to
    /// WAIT_INITCOMPLTE, which replays the intro and ace selection.
    /// </summary>
    public void RetryGame()
    {
        // 결과창 off
        resultFailUI.gameObject.SetActive(false);

        avatarMgr.SetAvatars_InitPos();
        EventStoryForm.EnterTo.myTeam.Idle();

        EventStoryForm.EnterTo.enemyTeam.Idle();
        this.isFinishGame = false;

        // 1개 선택된 모드 저장
        this.uiMgr.playIdx = 0;
        this.musicStation.SetFeverStatus(false, 5);
        // Rebuilds the list from the three-mode setting, so the retry again starts with all three
        // modes and picks one at random.
        this.playModeList = new List<PLAY_MODE>(this.playModeSettingList);
        // Random.Range with int arguments excludes the maximum, so with three modes this picks 0,
        // 1 or 2.
        this.uiMgr.modeIdx = UnityEngine.Random.Range(0, playModeList.Count);
        Remove_ChoicePlayMode();
        this.musicStation.ChangeCurrentMode(this.curPlayMode);
        this.musicStation.InitData();

        this.musicStation.SetTouchKey(PVEHelper.Get_Keytype((int)this.curPlayMode));
        this.propManager.Clear();

        // isRetry is not changed here, so the next state still runs the listener set-up unless
        // isRetry was set somewhere else.
        this.SetState(EVENT_STORY_STATE.WAIT_INITCOMPLTE);
    }

    #endregion UI Call

    #region Init 메소드

    /// <summary>
    /// Finds the scene objects, readies the helper components in order, waits for init to reach
    /// WAIT_MUSICSTATION, then configures and subscribes the music station before moving on to
    /// WAIT_INITCOMPLTE.
    /// </summary>
    IEnumerator STATE_INIT()
    {
        while (true)
        {
            // uiMgr creates its component on access, so this loop and the next one normally finish
            // on their first pass.
            if (this.uiMgr != null)
            {
                this.propManager = FindObjectOfType<PropsManager>();
                break;
            }

            yield return null;
        }

        while (true)
        {
            if (this.initMgr != null)
            {
                avatarMgr.Ready(this);
                initMgr.Ready(this);
                uiMgr.Ready(this);
                calculator.Ready(this);

                uiMgr.HideTitle();
                uiMgr.HideUI();
                yield return StartCoroutine(uiMgr.InitFx());
                break;
            }

            yield return null;
        }

        // The music-station set-up below must wait until the init component reports this stage.
        while (initMgr.currentState != EVENT_STORY_INIT.WAIT_MUSICSTATION)
            yield return null;

        string bpm = EventStoryForm.EnterTo.GetParam().bpm;
        int Oneof10RandomInt = -1;
        // Parses only the last character of the bpm string. For example, "121" gives 1 and "128"
        // gives 8. If the string is empty or ends in a non-digit, result is false and both lists
        // are left as they were.
        bool result = !string.IsNullOrEmpty(bpm) && Int32.TryParse(bpm.Substring(bpm.Length - 1, 1), out Oneof10RandomInt);
        if (result)
        {
            // A last digit of 1 swaps the fever mode to KEY4_FEVER. Any other digit keeps
            // KEY2_FEVER. KEY2 and KEY4 are always in the set.
            if (Oneof10RandomInt == 1)
                playModeSettingList = new List<PLAY_MODE> { PLAY_MODE.KEY2, PLAY_MODE.KEY4, PLAY_MODE.KEY4_FEVER };
            else
                playModeSettingList = new List<PLAY_MODE> { PLAY_MODE.KEY2, PLAY_MODE.KEY4, PLAY_MODE.KEY2_FEVER };

            playModeList = new List<PLAY_MODE>(playModeSettingList); // 스토리 정보에서 받아온 3개 모드
        }

        // Picks the first mode before the disc is inserted, because InsertDisc needs the key type
        // of curPlayMode.
        this.uiMgr.modeIdx = UnityEngine.Random.Range(0, playModeList.Count);
        Remove_ChoicePlayMode();

        // The station is looked up here, so fields assigned in the inspector are replaced. Crown
        // auto also turns on auto key notes.
        musicStation = FindObjectOfType<MusicStationEventStory>();
        musicStation.isCrownAutoNote = EventStoryForm.EnterTo.isCrownAuto;
        musicStation.isAutoKeyNote = EventStoryForm.EnterTo.isCrownAuto || EventStoryForm.EnterTo.isAutoKeyNote;
        musicStation.SetControlMode(MUSICSTATION_CONTROLL_MODE.STANDARD, MUSICSTATION_NOTE_SKIN.NORMAL);
        musicStation.isClassicRule = false;
        musicStation.InsertDisc(new MusicStation.MusicStationDisc(PVEHelper.Get_Keytype((int)this.curPlayMode), EventStoryForm.EnterTo.musicID, EventStoryForm.EnterTo.GetParam().mode_level, 1), randomIndexer, playModeSettingList);

        musicStation.ChangeCurrentMode(this.curPlayMode);
        // These four subscriptions connect the station's bar and state events to the handlers
        // further down.
        musicStation.stateCallback += MusicStation_State;
        musicStation.startChaboCallback += MusicStation_ChaboStart;
        musicStation.endCahboCallback += OnCallback_MusicstationEndChabo;
        musicStation.updateMadiCallback += MusicStation_UpdateMadi;

        autoPanel = FindObjectOfType<Story_AutoPanel>();
        // In story auto mode without a crown, any existing resultTempoCallback subscribers are
        // dropped before this scene's handler is added.
        if (autoPanel != null && DynamicEnvironment.IsStoryAuto)
        {
            autoPanel.SetMusicStation(musicStation);
            if (!autoPanel.isCrown)
                musicStation.resultTempoCallback = null;
        }

        musicStation.resultTempoCallback += OnCallback_MusicstationTempCallback;

        MusicStation.isCoupleMode = false;

        yield return null;

        pauseUI.SetExitListenner(OnCallbackExitGameClick);

        if (UISceneController.Instance.compSynScene != null)
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.6f);

        yield return null;

        // Reports 0.6 progress to the loading scene before moving to the next state.
        SetState(EVENT_STORY_STATE.WAIT_INITCOMPLTE);
    }

    /// <summary>
    /// Waits for init to finish, removes the loading scene, connects the UI and calculator events,
    /// resets the per-run counters, and plays a timed intro: 2 s, then 3 s, 4 s and 0.5 s. It ends
    /// by starting ace selection.
    /// </summary>
    IEnumerator STATE_WAIT_INITCOMPLTE()
    {
        if (!isRetry)
        {
            // Init 컴포넌트의 상태가 완료가 되면 실행됨
            while (initMgr.currentState != EVENT_STORY_INIT.DONE)
                yield return null;

            yield return WaitSecond.EndOfFrame;

            ////////////////////////////////////////////////
            /// 스타트씬과 본 씬의 비디오가 매칭되지 않아서 강제로 구문을 두어서 넘김
            if (UISceneController.Instance.compSynScene != null)
                UISceneController.Instance.compSynScene.Delete();

            yield return WaitSecond.EndOfFrame;
            ////////////////////////////////////////////////

            uiMgr.SetChangeStateListener(OnChangeState);
            uiMgr.SetInteraction();
            calculator.onResultCalUserScore += OnResultCompleteCalUserScore;
            calculator.onResultCalEnemyScore += OnResultCompleteCalEnemyScore;
        }

        uiMgr.HideFever();
        uiMgr.HideFinish();

        // Resets the defense charges and clears three member score slots for each team on every
        // run, including retries.
        EventStoryForm.EnterTo.curDefenseCount = EventStoryForm.EnterTo.defenseCount;
        EventStoryForm.EnterTo.myMemberScores = new int[3];
        EventStoryForm.EnterTo.enemyMemberScores = new int[3];

        musicStation.sfxPlayer.loop = true;
        musicStation.sfxPlayer.clip = sfxClips[0];
        musicStation.sfxPlayer.Play();

        // StopCoroutine by string only stops coroutines started by string, so the Escape watcher
        // is started by name. This way a retry restarts it instead of running two copies.
        StopCoroutine("CheckInputBack");
        StartCoroutine("CheckInputBack");

        ingameHelper.GetStageCam.ShowIntro();
        yield return WaitSecond.Get(2.0f);

        ingameHelper.GetStageCam.BeginFamFocusVS();
        uiMgr.ShowMusicInfo();
        uiMgr.ShowTitle();

        avatarMgr.WALK_TO_CENTER();

        yield return WaitSecond.Get(3.0f);

        ingameHelper.GetStageCam.BeginFamFocusVS();

        yield return WaitSecond.Get(4.0f);

        uiMgr.HideTitle();

        yield return WaitSecond.Get(0.5f);

        this.musicStation.sfxPlayer.Stop();
        this.musicStation.sfxPlayer.loop = false;
        this.musicStation.sfxPlayer.clip = null;

        // The ACE_SELECT cutscene ends with SetState(BEGIN). The loop below keeps this coroutine
        // alive until that state change happens.
        OnChangeState(CHECK_STATE.ACE_SELECT);

        while (currentState == EVENT_STORY_STATE.WAIT_INITCOMPLTE)
            yield return null;
    }

    #endregion Init 메소드

    #region Begin 메소드

    /// <summary>
    /// Enters the first battle, clears both sides' attack and penalty counters and the score
    /// records, precomputes the enemy's judgements for the whole song, then starts the music and
    /// switches to PLAY.
    /// </summary>
    IEnumerator STATE_BEGIN()
    {
        // FISRT_BATTLE has no case in ChangeState, so this call only records curState.
        OnChangeState(CHECK_STATE.FISRT_BATTLE);

        musicStation.attState = calculator.enemyAttState = ATTACK_STATE.NONE;
        calculator.countMissPanelty = musicStation.attackStep = 0;

        uiMgr.playIdx = 0;
        skipTempo = isWin = false;
        myteamInfo = new SCORE_INFO();
        enemyTeamInfo = new SCORE_INFO();

        uiMgr.SetScore_Attack(0, false);

        uiMgr.UpdateGageBar(0, 0, true);
        uiMgr.UpdateGageBar_AttackBomb(0, false, 0f);

        avatarMgr.DanceToMovePos();

        uiMgr.ShowUI();

        // Enemy results for every bar are worked out before the music starts, using the event
        // parameters of the team member picked by playIdx.
        yield return StartCoroutine(calculator.CalculateEnemyJudgement(musicStation.musicInfo.totalChabo, EventStoryForm.EnterTo.eventParams[uiMgr.myTeamIdx[uiMgr.playIdx]], randomIndexer));

        uiMgr.pauseButton.interactable = true;

        // MUSIC_PLAY is started without waiting for it, so the state can move to PLAY while the
        // song runs.
        StartCoroutine(MUSIC_PLAY());

        yield return null;

        SetState(EVENT_STORY_STATE.PLAY);
    }

    #endregion Begin 메소드

    #region Play 메소드

    /// <summary>
    /// Checks once per frame whether the game has been finished. It calls FinishGame only if the
    /// state has not already reached ENDING.
    /// </summary>
    IEnumerator STATE_PLAY()
    {
        while (true)
        {
            if (isFinishGame)
            {
                if (currentState != EVENT_STORY_STATE.ENDING)
                    FinishGame();

                break;
            }

            yield return WaitSecond.EndOfFrame;
        }
    }

    /// <summary>
    /// Plays the song and waits until both the station's playing flag and the audio source have
    /// stopped, so trailing audio finishes before the game ends.
    /// </summary>
    IEnumerator MUSIC_PLAY()
    {
        ingameHelper.GetStageCam.StopPVPCamera();
        musicStation.PlayMusic(CrownHelper.CrownType.s, true);
        musicStation.SetSkillInfoList(EventStoryForm.EnterTo.myTeam.member[uiMgr.myTeamIdx[uiMgr.playIdx]].avatarBase, CrownHelper.CrownType.s);

        while (musicStation.isPlaying)
            yield return WaitSecond.EndOfFrame;

        while (musicStation.musicPlayer.isPlaying)
            yield return WaitSecond.EndOfFrame;

        // GAME_END also calls FinishGame inside ChangeState. The guard in FinishGame makes the
        // second call return early once ENDING is set.
        OnChangeState(CHECK_STATE.GAME_END);
        FinishGame();
    }

    #endregion Play 메소드

    #region Enging 메소드

    /// <summary>
    /// Stops play visuals and audio, records whether the song was nearly complete, then shows the
    /// result after 3 s and stays alive until the state changes.
    /// </summary>
    IEnumerator STATE_ENDING()
    {
        ingameHelper.GetStageCam.EndDance();

        StartCoroutine(musicStation.VisibleUI(false));
        uiMgr.HideUI();
        uiMgr.HideFever();
        uiMgr.HideFinish();
        uiMgr.UpdateSignBoard(SIGN_STATE.ACE_BATTLE, false);
        uiMgr.UpdateSignBoard(SIGN_STATE.WARNING_ATTACK, false);
        musicStation.musicPlayer.Stop();

        isShowCutScene = false;

        // The song counts as finished when at most 5 bars were left. For example, with 64 total
        // bars, 60 played gives 4 and "y", while 50 played gives 14 and "n".
        int compareChabo = uiMgr.GetTotalChabo(playModeSettingList) - uiMgr.GetCurrentChabo();
        if (compareChabo <= 5)
            EventStoryForm.EnterTo.musicEnd = "y";
        else
            EventStoryForm.EnterTo.musicEnd = "n";

        // 3초 뒤에 게임 종료 팝업
        yield return WaitSecond.Get(3f);
        StartCoroutine(ShowResult(uiMgr.GetWin(true)));
        while (currentState == EVENT_STORY_STATE.ENDING)
            yield return null;
    }

    /// <summary>
    /// Sets the finish flag and moves to ENDING. Calls made while the state is already ENDING
    /// return without doing anything.
    /// </summary>
    public void FinishGame(bool pLastCustScene = false)
    {
        if (currentState == EVENT_STORY_STATE.ENDING)
            return;

        this.isFinishGame = true;

        SetState(EVENT_STORY_STATE.ENDING);
    }

    /// <summary>
    /// Makes the mode at uiMgr.modeIdx current and removes it from the list. If modeIdx is -1 or
    /// not below the list count, RemoveAt throws.
    /// </summary>
    public void Remove_ChoicePlayMode()
    {
        curPlayMode = playModeList[uiMgr.modeIdx];
        playModeList.RemoveAt(uiMgr.modeIdx);
    }

    #endregion Enging 메소드

    #region Cutsceen 메소드

    /// <summary>
    /// Counts down the ace choice. A crown run waits about 2 s without showing the text. Otherwise
    /// the text shows 5 down to 0 and the wait is about 6 s. ACE_SELECT_S fires when the counter
    /// reaches -1.
    /// </summary>
    IEnumerator AceCheckTimer()
    {
        bool isCrown = musicStation.isCrownAutoNote;

        int i = isCrown ? 2 : 6;
        uiMgr.txtAceMent.gameObject.SetActive(!isCrown);

        // For example, i = 6: the first pass shows 5, the sixth pass shows 0, and the seventh pass
        // takes i to -1 and ends the loop.
        while (true)
        {
            if (--i < 0)
            {
                if (i <= 0)
                    OnChangeState(CHECK_STATE.ACE_SELECT_S);

                break;
            }

            if (!isCrown)
                uiMgr.UpdateAceMent(i);

            yield return WaitSecond.Get(1f);
        }
    }

    /// <summary>
    /// Counts down the mode choice in the same way as AceCheckTimer. If no mode was chosen by the
    /// end, it picks a random remaining mode and selects its button.
    /// </summary>
    IEnumerator PlayerChangeTimer()
    {
        // The choice is automatic on a crown run, or when the player is not currently winning. In
        // that case the wait is about 2 s and no text is shown.
        bool isAutoSelect = !uiMgr.GetWin(true) || musicStation.isCrownAutoNote;

        int i = isAutoSelect ? 2 : 6;
        uiMgr.txtModeMent.gameObject.SetActive(!isAutoSelect);

        while (true)
        {
            if (--i < 0)
            {
                // modeIdx of -1 means no mode has been chosen yet.
                if (i <= 0 && uiMgr.modeIdx == -1)
                {
                    uiMgr.modeIdx = UnityEngine.Random.Range(0, playModeList.Count);
                    uiMgr.SelectMode(uiMgr.GetRandomBtnIdx(uiMgr.modeIdx));
                }

                break;
            }

            if (!isAutoSelect)
                uiMgr.UpdateModeMent(i);

            yield return WaitSecond.Get(1f);
        }
    }

    #endregion Cutsceen 메소드

    /// <summary>
    /// Records the new phase and runs its coroutine. The UI also receives this method as its state
    /// listener.
    /// </summary>
    private void OnChangeState(CHECK_STATE pState)
    {
        curState = pState;

        StartCoroutine(ChangeState(pState));
    }

    /// <summary>
    /// Handles each cutscene or battle phase. A coroutine is used because several phases wait
    /// between steps. StartCoroutine runs the body up to its first yield at once, so steps before
    /// any wait happen during the OnChangeState call.
    /// </summary>
    IEnumerator ChangeState(CHECK_STATE pState)
    {
        switch (pState)
        {
            // Disables pause, loops the countdown clip, and starts the ace timer, which later
            // switches to ACE_SELECT_S.
            case CHECK_STATE.ACE_SELECT:
                {
                    isShowCutScene = true;
                    uiMgr.pauseButton.interactable = !isShowCutScene;

                    musicStation.sfxPlayer.loop = true;
                    musicStation.sfxPlayer.clip = sfxClips[1];
                    musicStation.sfxPlayer.Play();

                    uiMgr.SetActiveAce(true);
                    this.StartCoroutine("AceCheckTimer");
                }
                break;

            // Reached from the timer or from a UI selection. Stopping the timer here keeps it from
            // firing a second selection.
            case CHECK_STATE.ACE_SELECT_S:
                {
                    musicStation.sfxPlayer.Stop();
                    musicStation.sfxPlayer.loop = false;
                    musicStation.sfxPlayer.clip = null;

                    uiMgr.SetActiveAce(false);
                    this.StopCoroutine("AceCheckTimer");

                    // If the player made no choice, one of the three members is picked at random.
                    if (uiMgr.aceIdx < 0)
                        uiMgr.aceIdx = UnityEngine.Random.Range(0, 3);

                    uiMgr.myTeamIdx = uiMgr.Order_Sort(uiMgr.aceIdx);
                    uiMgr.enemyTeamIdx = uiMgr.Order_Sort(0);

                    yield return WaitSecond.Get(1f);

                    isShowCutScene = false;
                    SetState(EVENT_STORY_STATE.BEGIN);

                    break;
                }

            // PLAYER_CHANGE_S passes through here twice. The first time, the cutscene flag is
            // still set, so pause stays off. The second time, the flag is clear, so pause is
            // turned back on. The ACE_BATTLE sign is shown only for the third battle.
            case CHECK_STATE.SECOND_BATTLE:
            case CHECK_STATE.ACE_BATTLE:
                {
                    if (pState == CHECK_STATE.ACE_BATTLE)
                        uiMgr.UpdateSignBoard(SIGN_STATE.ACE_BATTLE, true);

                    uiMgr.pauseButton.interactable = !isShowCutScene;

                    break;
                }

            // Ends the game from inside the battle. MUSIC_PLAY reaches this case when the song
            // runs out.
            case CHECK_STATE.GAME_END:
                {
                    FinishGame();

                    break;
                }

            // Pauses the music and shows the choice of remaining modes with a countdown.
            // PlayerChangeTimer or the UI then leads to PLAYER_CHANGE_S.
            case CHECK_STATE.PLAYER_CHANGE:
                {
                    isShowCutScene = true;
                    uiMgr.pauseButton.interactable = !isShowCutScene;

                    uiMgr.finishShow.SetActive(false);
                    uiMgr.feverShow.SetActive(false);
                    EventStoryForm.EnterTo.myTeam.Idle();
                    EventStoryForm.EnterTo.enemyTeam.Idle();
                    StartCoroutine(musicStation.VisibleUI(false));

                    musicStation.PauseIgnoreTimeScale();
                    yield return WaitSecond.Get(1f);

                    musicStation.sfxPlayer.loop = true;
                    musicStation.sfxPlayer.clip = sfxClips[1];
                    musicStation.sfxPlayer.Play();

                    uiMgr.SetActiveChaboCount(false);
                    uiMgr.SetActiveMode(true, playModeList);
                    this.StartCoroutine("PlayerChangeTimer");
                }
                break;

            // Switches to the chosen mode, rebuilds the bar layout for the new battle, brings the
            // music UI back, and ends the cutscene.
            case CHECK_STATE.PLAYER_CHANGE_S:
                {
                    // Uses the count from before the removal. With 3 settings and 2 left, this
                    // gives 1 (SECOND_BATTLE). With 1 left, it gives 2 (ACE_BATTLE). curState is
                    // updated before the layout calls below read it.
                    OnChangeState((CHECK_STATE)(playModeSettingList.Count - playModeList.Count));

                    Remove_ChoicePlayMode();

                    musicStation.ChangeCurrentMode(this.curPlayMode);
                    musicStation.SetTouchKey(PVEHelper.Get_Keytype((int)this.curPlayMode));

                    StopCoroutine("PlayerChangeTimer");

                    yield return WaitSecond.Get(2.0f);

                    uiMgr.UPDATE_THUMB_TEXTURE();
                    avatarMgr.DanceToMovePos();
                    yield return WaitSecond.Get(2.0f);

                    // Same set-up as COUNTDOWN_END in MusicStation_State. Fever modes get a fever
                    // bar count, and the other modes get a built bar layout.
                    if (this.curPlayMode == PLAY_MODE.KEY2_FEVER || this.curPlayMode == PLAY_MODE.KEY4_FEVER)
                    {
                        this.musicStation.SetFeverStatus(true, this.musicStation.TargetMadiCnt_includeSaveMadi(this.curPlayMode, this.curState));
                        this.musicStation.Set_FeverKeyNoteParams(this.curPlayMode);
                        this.musicStation.Set_TargetKeyNoteParams(this.curPlayMode);
                    }
                    else
                    {
                        this.musicStation.BuildChaboEventStory(this.curPlayMode, this.curState);
                        this.musicStation.Set_TargetKeyNoteParams(this.curPlayMode);
                    }

                    musicStation.SetSkillInfoList(EventStoryForm.EnterTo.myTeam.member[uiMgr.myTeamIdx[uiMgr.playIdx]].avatarBase, CrownHelper.CrownType.s);
                    yield return StartCoroutine(musicStation.VisibleUI(true));

                    musicStation.PauseIgnoreTimeScale();

                    isShowCutScene = false;
                    // After the removal, list + 1 equals the earlier count, so this gives the same
                    // battle again, now with isShowCutScene false so the pause button is
                    // re-enabled.
                    OnChangeState((CHECK_STATE)(playModeSettingList.Count - (playModeList.Count + 1)));

                    break;
                }
        }

        yield return null;
    }

    #region Init 콜백 메소드

    /// <summary>
    /// Reacts to music-station phase events by setting up the current mode when the countdown ends
    /// and by showing or hiding the Finish and Fever banners.
    /// </summary>
    void MusicStation_State(MusicStation.MUSICSTATION_STATE pState)
    {
        switch(pState)
        {
            case MusicStation.MUSICSTATION_STATE.COUNTDOWN_END:
                {
                    uiMgr.pauseButton.interactable = true;

                    if (this.curPlayMode == PLAY_MODE.KEY2_FEVER || this.curPlayMode == PLAY_MODE.KEY4_FEVER)
                    {
                        this.musicStation.SetFeverStatus(true, this.musicStation.TargetMadiCnt_includeSaveMadi(this.curPlayMode, this.curState));
                        this.musicStation.Set_FeverKeyNoteParams(this.curPlayMode);
                        this.musicStation.Set_TargetKeyNoteParams(this.curPlayMode);
                    }
                    else
                    {
                        this.musicStation.BuildChaboEventStory(this.curPlayMode, this.curState);
                        this.musicStation.Set_TargetKeyNoteParams(this.curPlayMode);
                    }
                }
                break;

            // The Finish banner shows only on a non-fever bar, when the last judgement was not a
            // MISS, and before the player has won.
            case MusicStation.MUSICSTATION_STATE.FINISH_START:
                {
                    if (!musicStation.isFeverChabo && musicStation.prop_TouchTempo.latestJudge != MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS && !isWin)
                        uiMgr.ShowFinish();
                }
                break;
            case MusicStation.MUSICSTATION_STATE.FINISH_END:
                {
                    if (!musicStation.isFeverChabo && musicStation.prop_TouchTempo.latestJudge != MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS && !isWin)
                        uiMgr.HideFinish();

                    uiMgr.UpdateState();
                }
                break;

            case MusicStation.MUSICSTATION_STATE.FEVER_START:
                {
                    uiMgr.ShowFever();
                }
                break;

            case MusicStation.MUSICSTATION_STATE.FEVER_END:
                {
                    uiMgr.HideFever();
                }
                break;
        }
    }

    /// <summary>
    /// 묘목 시작시
    /// </summary>
    void MusicStation_ChaboStart(int pLevel, int pCurrentChabo, int pTotalChabo, bool pIsFinish)
    {
        // Sets the skip flag for the bar that is starting and applies any attack that begins on
        // it.
        skipTempo = musicStation.isCurrentMadiSkip;

        uiMgr.SetChabo(pCurrentChabo);

        if (uiMgr.GetAttack(true))
        {
            uiMgr.UpdateGageBar_AttackBomb(0, false, 0f);

            // Range(0, 100) returns 0 to 99. With percentAttackBomb at 30, values 0 to 29 give a
            // bomb, which is 30 out of 100.
            bool isBombAttack = UnityEngine.Random.Range(0, 100) < EventStoryForm.EnterTo.percentAttackBomb;
            calculator.enemyAttState = isBombAttack ? ATTACK_STATE.BOMB_ATTACK : ATTACK_STATE.ATTACK;
        }

        // The player's side comes under attack. The bar-end and tempo callbacks then settle it
        // with a defense charge, a PERFECT, or a penalty.
        if (uiMgr.GetAttack(false))
        {
            uiMgr.SetScore_Attack(0, false);
            musicStation.attState = ATTACK_STATE.ATTACK;

            uiMgr.UpdateSignBoard(SIGN_STATE.WARNING_ATTACK, true);
        }
    }

    /// <summary>
    /// 묘목 종료 리듬 판정 값이 나왔음
    /// </summary>
    void OnCallback_MusicstationEndChabo(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, int pLevel, int pCurrentChabo, bool pIsFinish)
    {
        // Processes one judged bar: updates the gauge, makes both avatars dance or react, and
        // advances each side's attack or penalty state. It is ignored outside PLAY and during
        // cutscenes.
        if (currentState != EVENT_STORY_STATE.PLAY)
            return;

        if (isShowCutScene)
            return;

        // A skipped bar counts as a MISS. The player's raw score is set to 0 and the enemy result
        // for the bar is still worked out.
        if (skipTempo)
        {
            pResultJudge = MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS;

            uiMgr.UpdateTextScore(myteamInfo.score.RawValue = 0);
            calculator.OnMusicStation_ResultTempoEnemy(pIsFinish);
        }

        uiMgr.UpdateGageUI(myteamInfo.score.RawValue, enemyTeamInfo.score.RawValue, pResultJudge != MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS);

        if (pResultJudge != MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS)
        {
            // During fever, the player's avatar dances only on odd feverStep bars or on finish
            // bars. Being under ATTACK_CHECK blocks dancing.
            if (MusicStation.isFever)
            {
                if (musicStation.attState != ATTACK_STATE.ATTACK_CHECK)
                {
                    // Clamp keeps the finish index between 0 and 100. For example,
                    // currentFinishChabo 0 maps to 0 and 3 maps to 2.
                    if (!musicStation.isFinish && musicStation.feverStep % 2 == 1)
                        ownAvatar.Dance(normalDanceAnis[pCurrentChabo], musicStation.musicInfo.danceSpeed);
                    else if (musicStation.isFinish)
                        ownAvatar.Dance(finishDanceAnis[Mathf.Clamp(musicStation.currentFinishChabo - 1, 0, 100)], musicStation.musicInfo.danceSpeed);
                }
            }
            else if (musicStation.attState != ATTACK_STATE.ATTACK_CHECK)
            {
                ownAvatar.Dance(pIsFinish ? finishDanceAnis[Mathf.Clamp(musicStation.currentFinishChabo - 1, 0, 100)] : normalDanceAnis[pCurrentChabo], musicStation.musicInfo.danceSpeed);
            }

            // 결과창 보여줌
            if (uiMgr.GetScoreOver(30, true))
                isWin = true;
        }
        else
        {
            // An attack that hits on a skipped bar uses one defense charge if any are left.
            // Otherwise it applies a penalty of 2 bars in fever modes and 1 bar in other modes.
            if (musicStation.attState == ATTACK_STATE.ATTACK && skipTempo)
            {
                // 폭탄을 청산할 경우에는 여기서 폭탄을 청산한다
                if (EventStoryForm.EnterTo.curDefenseCount > 0)
                {
                    EventStoryForm.EnterTo.curDefenseCount--;
                    uiMgr.UpdateSignBoard(SIGN_STATE.TEAM_WORK, true);

                    musicStation.attState = ATTACK_STATE.NONE;
                }
                else
                {
                    musicStation.attackStep = curPlayMode == PLAY_MODE.KEY2_FEVER || curPlayMode == PLAY_MODE.KEY4_FEVER ? 2 : 1;
                    musicStation.countMissPanelty = musicStation.attackStep;

                    avatarMgr.PlayAttack(true);
                    musicStation.attState = ATTACK_STATE.ATTACK_CHECK;
                }

                uiMgr.UpdateSignBoard(SIGN_STATE.WARNING_ATTACK, false);
            }

            // For example, with attackStep 2: penalty 1 plays Miss, penalty 0 plays Idle and
            // clears the state. With attackStep 1: penalty 0 plays Miss and clears it.
            if (musicStation.attState == ATTACK_STATE.ATTACK_CHECK)
            {
                if (musicStation.attackStep - 1 == musicStation.countMissPanelty)
                    ownAvatar.Miss();
                else if (musicStation.attackStep == 2 && musicStation.attackStep - 2 == musicStation.countMissPanelty)
                    ownAvatar.Idle(true);

                if (musicStation.countMissPanelty == 0)
                    musicStation.attState = ATTACK_STATE.NONE;
            }
            else if (musicStation.countMissPanelty > 0)
                ownAvatar.Miss();
        }

        // The enemy works the same way. A bomb penalty with attackStep 4 plays Miss at penalty 3
        // and Idle at penalty 2, and clears the state at 0.
        if (calculator.enemyAttState == ATTACK_STATE.BOMB_ATTACK_CHECK)
        {
            if (calculator.attackStep - 1 == calculator.countMissPanelty)
                enemyAvatar.Miss();
            else if (calculator.attackStep == 4 && calculator.attackStep - 2 == calculator.countMissPanelty)
                enemyAvatar.Idle(true);

            if (calculator.countMissPanelty == 0)
                calculator.enemyAttState = ATTACK_STATE.NONE;
        }
        else if (calculator.enemyAttState == ATTACK_STATE.ATTACK_CHECK)
        {
            if (calculator.attackStep - 1 == calculator.countMissPanelty)
                enemyAvatar.Miss();
            else if (calculator.attackStep == 2 && calculator.attackStep - 2 == calculator.countMissPanelty)
                enemyAvatar.Idle(true);

            if (calculator.countMissPanelty == 0)
                calculator.enemyAttState = ATTACK_STATE.NONE;
        }
        else
        {
            // An enemy that is not under a penalty dances every bar, picking a finish or normal
            // animation the same way as the player's avatar.
            enemyAvatar.Dance(pIsFinish ? finishDanceAnis[Mathf.Clamp(musicStation.currentFinishChabo - 1, 0, 100)] : normalDanceAnis[pCurrentChabo], musicStation.musicInfo.danceSpeed);
        }

        uiMgr.UpdateState();
    }

    /// <summary>
    /// 내부 알고리즘에 의한 마디 갱신 콜백
    /// </summary>
    void MusicStation_UpdateMadi(int pCurrentMadi, int pCurrentAni)
    {
    }

    /// <summary>
    /// 리듬 판정 결과를 리턴함
    /// </summary>
    void OnCallback_MusicstationTempCallback(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, bool pisBomb, bool pIsFinish)
    {
        // Passes every judgement to the calculator for both teams, then settles a pending attack
        // on the player.
        calculator.OnMusicStation_ResultTempo(pResultJudge, pisBomb, pIsFinish);
        calculator.OnMusicStation_ResultTempoEnemy(pIsFinish);

        if (musicStation.attState == ATTACK_STATE.ATTACK)
        {
            // A PERFECT blocks the attack. Otherwise a defense charge is used if there is one. If
            // none are left, the avatar is hit and moves to ATTACK_CHECK.
            if (pResultJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT)
            {
                avatarMgr.PlayDefense(true);
                musicStation.attState = ATTACK_STATE.NONE;
            }
            else if (EventStoryForm.EnterTo.curDefenseCount > 0)
            {
                EventStoryForm.EnterTo.curDefenseCount--;
                uiMgr.UpdateSignBoard(SIGN_STATE.TEAM_WORK, true);
                musicStation.attState = ATTACK_STATE.NONE;
            }
            else
            {
                avatarMgr.PlayAttack(true);
                musicStation.attState = ATTACK_STATE.ATTACK_CHECK;
            }

            uiMgr.UpdateSignBoard(SIGN_STATE.WARNING_ATTACK, false);
        }
    }

    #endregion Init 콜백 메소드

    #region UI CallBack

    // 우측상단의 나가기 Button의 Callback CallBack Click
    void OnCallbackExitGameClick()
    {
        // Leaves the battle: pauses the music, releases the enemy team and members 1 and 2, puts
        // the leader into hidden menu mode, and returns to the event story ready page.
        if (autoPanel != null)
            autoPanel.OnExitInGame(false, true);

        musicStation.Pause();
        EventStoryForm.EnterTo.enemyTeam.ReleaseTeam();

        EventStoryForm.EnterTo.myTeam.ReleaseMember(1);
        EventStoryForm.EnterTo.myTeam.ReleaseMember(2);

        EventStoryForm.EnterTo.myTeam.GetLeader().ReadyMenuMode();
        EventStoryForm.EnterTo.myTeam.GetLeader().Hide();
        EventStoryForm.EnterTo.myTeam.GetLeader().Idle(true);

        UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_EVENTSTORY_READY, true, true, false);
    }

    #endregion UI CallBack

    #endregion ShowUI CallBack

    #region temp

    /// <summary>
    /// Checks Escape once per frame for the life of the scene. It is ignored during cutscenes.
    /// Otherwise it opens the pause UI, or presses Continue if the pause UI is already open and not
    /// closing.
    /// </summary>
    IEnumerator CheckInputBack()
    {
        while (true)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                if (pauseUI != null && uiMgr.pauseButton != null)
                {
                    if (isShowCutScene)
                        yield return WaitSecond.EndOfFrame;
                    else
                    {
                        // Pause opens only while music plays and the pause button is both visible
                        // and interactable, the same rule as OnApplicationPause.
                        if (musicStation.isPlaying && !pauseUI.gameObject.activeSelf && uiMgr.pauseButton.gameObject.activeSelf && uiMgr.pauseButton.interactable)
                        {
                            pauseUI.gameObject.SetActive(true);
                        }
                        else
                        {
                            if (pauseUI.gameObject.activeSelf && pauseUI.btnContinue != null && !pauseUI.IsClosing)
                            {
                                pauseUI.btnContinue.onClick.Invoke();
                            }
                        }
                    }
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Unity calls this when the app is paused or resumed. Only a pause opens the pause UI. A
    /// resume does nothing here.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseUI != null)
        {
            if (pauseStatus)
            {
                if (uiMgr.pauseButton != null && !isShowCutScene && musicStation.isPlaying)
                {
                    if (!pauseUI.gameObject.activeSelf && uiMgr.pauseButton.gameObject.activeSelf && uiMgr.pauseButton.interactable == true)
                    {
                        pauseUI.gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plays the win or lose sequence. On a win, the success panel is awaited before the enemy
    /// circles are hidden and the enemy team is released.
    /// </summary>
    IEnumerator ShowResult(bool pIsWin)
    {
        if (autoPanel != null && DynamicEnvironment.IsStoryAuto)
            autoPanel.SetTransition(AUTO_STATE.REWARD);

        if (pIsWin)
        {
            ingameHelper.GetStageCam.StoryWin();
            EventStoryForm.EnterTo.myTeam.Win();

            resultSuccessUI.gameObject.SetActive(true);
            yield return WaitSecond.Get(0.5f);
            yield return StartCoroutine(resultSuccessUI.Show(autoPanel));

            // 캐릭터 서클 off
            for (int i = 0; i < EventStoryForm.EnterTo.enemyTeam.member.Length; i++)
            {
                EventStoryForm.EnterTo.enemyTeam.member[i].avatarProps.HideCircle();
            }

            EventStoryForm.EnterTo.enemyTeam.ReleaseTeam();
        }
        else
        {
            ingameHelper.GetStageCam.StoryLose();
            EventStoryForm.EnterTo.myTeam.Lose();
            EventStoryForm.EnterTo.enemyTeam.Win();

            resultFailUI.gameObject.SetActive(true);
            // The fail panel runs without being awaited, so the enemy speech bubble appears while
            // it plays.
            StartCoroutine(resultFailUI.Show(autoPanel));

            // The bubble appears only when the lose message looks up to non-empty text.
            NpcMentTextParam ment = NetTable.GetNpcMentTextParam(EventStoryForm.EnterTo.GetParam().lose_msg, 0);

            var str = ment != null ? ment.des : string.Empty;

            if (!string.IsNullOrEmpty(str))
                propManager.ShowSpeechBubble(enemyAvatar, str, 300f, PropsManager.SpeechBubble.STORY_FAIL);
        }
    }

    #endregion temp

    #region Score

    /// <summary>
    /// Calculator result for the player: stores it, refreshes the score text, and sets the bomb
    /// gauge with a 0.5 duration. The enemy handler below adds to its bomb score instead.
    /// </summary>
    private void OnResultCompleteCalUserScore(int pScore, int pAttackBombScore, bool pIsSuccess, int pLatestJudge, int pCombo, int pPetState, int pCurrentChabo, bool pisBomb)
    {
        OnUpdateUserScore(true, pScore, pIsSuccess, pLatestJudge, pCombo, pPetState, pCurrentChabo, pisBomb);

        uiMgr.UpdateTextScore(myteamInfo.score.RawValue);
        uiMgr.UpdateGageBar_AttackBomb(pAttackBombScore, true, 0.5f);
    }

    private void OnResultCompleteCalEnemyScore(int pScore, int pAttackBombScore, bool pIsSuccess, int pLatestJudge, int pCombo, int pPetState, int pCurrentChabo, bool pisBomb)
    {
        OnUpdateUserScore(false, pScore, pIsSuccess, pLatestJudge, pCombo, pPetState, pCurrentChabo, pisBomb);

        uiMgr.UpdateTextScore(enemyTeamInfo.score.RawValue, false);
        uiMgr.AddScore_AttackBomb(pAttackBombScore, false);
    }

    /// <summary>
    /// Copies the score into the chosen team's record. The judgement counts are read from
    /// musicStation whichever team is passed.
    /// </summary>
    private void OnUpdateUserScore(bool pIsMyTeam, int pScore, bool pIsSuccess, int pLatestJudge, int pCombo, int pPetState, int pCurrentChabo, bool pisBomb)
    {
        SCORE_INFO info = null;

        if (pIsMyTeam)
            info = myteamInfo;
        else
            info = enemyTeamInfo;

        // The records are null until STATE_BEGIN, so results that arrive earlier are dropped.
        if (info == null)
            return;

        info.score.RawValue = pScore;
        info.xPefect.RawValue = musicStation.comboPerfect;
        info.Perfect.RawValue = musicStation.countPerfect;
        info.Great.RawValue = musicStation.countGreat;
        info.Cool.RawValue = musicStation.countCool;
        info.Bad.RawValue = musicStation.countBad;
        info.Miss.RawValue = musicStation.countMiss;
    }

    #endregion Score
}
