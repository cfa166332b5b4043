/*
 * Runs one battle stage in which the player's avatar dances against a queue of NPC opponents until
 * the song ends or the opponents are cleared. Each STATE_ coroutine matches a FAM_STATE value and
 * calls SetState for the next step: INIT sets up helpers and the MusicStation, WAIT_INITCOMPLTE
 * plays the intro, BEGIN starts the song, PLAY polls isFinishGame, and ENDING shows the result.
 * MusicStation callbacks drive the dances and score during play, and uiMgr's NPC-change event
 * either swaps in the next opponent through a cutscene or ends the game. isFinishGame,
 * isShowCutScene and isLastShowCutScene are the shared flags that these coroutines and callbacks
 * check to hand control to one another.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using GameLib;

using Random = UnityEngine.Random;

/// <summary>
/// 64Battle에서 FAM_STATE 별로 작동할 기능들을 정의하고 관리하는 최상위 객체
/// 게임을 세부적으로 플레이할 수 있도록 변수 등록 및 관리
/// </summary>
public class FamStage : GameLib.ControllerBase<FAM_STATE>
{
    /// <summary>
    /// Each value is used as an index into sfxClips, so the clips must be assigned in this order.
    /// For example, ingame_result_lose plays sfxClips[4].
    /// </summary>
    public enum STAGE_SFX
    {
        ATTACK_BGM = 0,
        ingame_result_win,              // 게임 승리 시 사운드
        ingame_result_win_effect,       // 게임 승리 시 이펙트
        ingame_result_numberroll,       // 점수 올라가는 사운드
        ingame_result_lose,             // 게임 패배 시 사운드
    }

    /// <summary>
    /// PlaySFX indexes this array by STAGE_SFX value. DO_CHNAGE_NPC loops slot 0 on the
    /// MusicStation's own sfx player during the NPC swap cutscene.
    /// </summary>
    public AudioClip[] sfxClips;
    public MusicStation musicStation;
    public bool isEditorMode;

    /// <summary>상대가 몇 명 있든간에 종료되어야할 때는 true</summary>
    public bool isFinishGame = false;


    /// <summary>마지막 CutScene만 보여줄 때 true</summary>
    public bool isLastShowCutScene = false;

    /// <summary>컷씬 보여주는 중 true</summary>
    public bool isShowCutScene = false;

    

    /// <summary>BACK KEY로 들어온 PAUSE UI</summary>
    public InGamePause_UI pauseUI;
    /// <summary>정상플레이해서 승리했을 때의 UI</summary>
    public FamResult_SuccessUI successUI;
    /// <summary>정상플레이해서 패배했을 때의 UI</summary>
    public FamResult_FailUI failUI;

    /// <summary>마무리 동작이 없는 아바타용</summary>
    public List<string> finishDanceAnis;
    /// <summary>기본 동작(1,2) 아바타용</summary>
    public List<string> normalDanceAnis;
    /// <summary>타 모드에는 없고 오직 여기만 사용하는 아바타의 마무리 동작</summary>
    public List<string> famOnlyAnis;

    /// <summary>스테이지에 모습을 드러낸 내 아바타</summary>
    public AvatarController ownAvatar;
    /// <summary>스테이지에 모습을 드러낸 적 아바타</summary>
    public List<AvatarController> enemyAvatars;

    /// <summary>곡의 결과를 기록할 변수</summary>
    public SCORE_INFO resultInfo;

    /// <summary>판정별 점수 2배 확률</summary>
    public Dictionary<FamHelper.BuffType, float> buffJudgement;

    /// <summary>
    /// Holds the running result for one song. STATE_BEGIN creates a new instance before MUSIC_PLAY
    /// starts playback. score is added to on every tempo callback. The other fields are overwritten
    /// each time with the MusicStation's current counters, so xPefect holds the Perfect combo as of
    /// the last callback, not the best one.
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

    /// <summary>랜덤 인덱서</summary>
    public RandomIndexGenerator randomIndexer = new RandomIndexGenerator();



    /// <summary>
    /// 스테이지의 sfx를 실행할 때 무조건 여기로 호출해서 하도록
    /// </summary>
    /// <param name="pStageSFXEnum"></param>
    public void PlaySFX(STAGE_SFX pStageSFXEnum)
    {
        // sfxClips must be at least as long as the largest STAGE_SFX value plus one, or this index
        // throws.
        musicStation.PlaySFX(sfxClips[(int)pStageSFXEnum]);
    }



    /// <summary>
    /// Fam UI 컨트롤러
    /// </summary>
    public FamUI uiMgr
    {
        get
        {
            // The FamUI component on this GameObject is looked up once and cached. If there is
            // none, one is added, so after the first get this property cannot return null.
            if (_famUI == null)
            {
                _famUI = gameObject.GetComponent<FamUI>();
                if (_famUI == null)
                {
                    _famUI = gameObject.AddComponent<FamUI>();
                }
            }
            return _famUI;
        }
    }

    FamUI _famUI = null;

    /// <summary>
    /// Fam 초기화 집행자
    /// </summary>
    public FamInit initMgr
    {
        get
        {
            // Same find-or-add caching as uiMgr. The second check adds a FamInit only when none
            // was found on the GameObject.
            if (_init == null)
            {
                _init = gameObject.GetComponent<FamInit>();
            }

            if (_init == null)
            {
                _init = gameObject.AddComponent<FamInit>();
            }
            return _init;
        }
    }

    FamInit _init = null;

    /// <summary>
    /// Fam 아바타의 출력과 관련한 집행자
    /// </summary>
    public FamAvatars avatarMgr
    {
        get
        {
            // Same find-or-add caching for the FamAvatars component on this GameObject.
            if (_avatarMgr == null)
            {
                _avatarMgr = gameObject.GetComponent<FamAvatars>();
            }

            if (_avatarMgr == null)
            {
                _avatarMgr = gameObject.AddComponent<FamAvatars>();
            }

            return _avatarMgr;
        }
    }

    FamAvatars _avatarMgr = null;



    /// <summary>
    /// 게임 종료(정상적으로 플레이했을 때 승리/패배)
    /// </summary>
    /// <param name="pLastCustScene"></param>
    public void FinishGame(bool pLastCustScene = false)
    {
        // This method is reached from MUSIC_PLAY, STATE_PLAY and OnCallbackChangeNPC. The guard
        // keeps a later call from re-entering ENDING or overwriting isLastShowCutScene once the
        // ending has begun.
        if (this.currentState == FAM_STATE.ENDING)
        {
            return;
        }

        // Both flags are set before the state change: STATE_ENDING reads isLastShowCutScene, and
        // STATE_PLAY and DO_CHNAGE_NPC read isFinishGame.
        isLastShowCutScene = pLastCustScene;
        isFinishGame = true;
        SetState(FAM_STATE.ENDING);
    }



    /// <summary>상태 초기화</summary>
    protected IEnumerator STATE_INIT()
    {
        // 딜레이시간
        while (uiMgr == null)
        {
            yield return null;
        }
        // The UI is hidden at once (0 duration) so nothing shows while the helpers set up.
        uiMgr.HideUI(0.0f);

        while (initMgr == null)
        {
            yield return null;
        }

        // 초기화 시작
        initMgr.Ready(this);
        // Each helper gets this stage through Ready; InitFx runs after uiMgr.Ready.
        uiMgr.Ready(this);
        avatarMgr.Ready(this);
        uiMgr.InitFx();

        // 초기화 완료 상태로 넘어갈 떄까지 대기
        while (initMgr.currentState != FAM_INIT.WAIT_MUSICSTATION)
        {
            // The MusicStation is looked up only after initMgr reports WAIT_MUSICSTATION, so the
            // station can be expected to exist by the time FindObjectOfType runs.
            yield return null;
        }

        // 판떼기 찾기
        musicStation = FindObjectOfType<MusicStation>();
        // Auto play comes from the entry data, while crown auto notes and classic rules are always
        // turned off for this mode.
        musicStation.isAutoKeyNote = FamStageForm.EnterTo.isAutoKeyNote;
        musicStation.isCrownAutoNote = false;

        // 스테이지 진입 시, 세팅된 곡으로 판떼기 진입
        musicStation.isClassicRule = false;
        musicStation.SetControlMode(MUSICSTATION_CONTROLL_MODE.STANDARD, MUSICSTATION_NOTE_SKIN.NORMAL);
        // The disc is built from the song and level chosen on entry, and it shares this stage's
        // randomIndexer.
        musicStation.InsertDisc(new MusicStation.MusicStationDisc(FamStageForm.EnterTo.musicID,
            FamStageForm.EnterTo.modeLevel, 2), randomIndexer);

        // 판떼기로 식입한 곡의 이벤트 처리
        musicStation.stateCallback += this.OnCallback_MusicstationState;
        musicStation.startChaboCallback += this.OnCallback_MusicstationBeginChabo;
        musicStation.endCahboCallback += this.OnCallback_MusicstationEndChabo;
        musicStation.updateMadiCallback += this.OnCallback_MusicstationUpdateMadi;
        musicStation.resultTempoCallback += this.OnCallback_MusicstationTempCallback;

        MusicStation.isCoupleMode = false;
        yield return null;

        // The pause UI's exit button is routed to OnCallbackExitGameClick, which tears the stage
        // down and goes back to the lobby page.
        pauseUI.SetExitListenner(OnCallbackExitGameClick);

        // The loading scene is optional. Its progress is updated only when it exists, and
        // WAIT_INITCOMPLTE deletes it later.
        if (UISceneController.Instance.compSynScene != null)
        {
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.6f);
        }
        yield return null;

        // 초기화 완료
        SetState(FAM_STATE.WAIT_INITCOMPLTE);
    }

    /// <summary>initMgr.currentState을 FAM_INIT.DONE으로 보내어 초기화 완료시 다음 작업 진행</summary>
    IEnumerator STATE_WAIT_INITCOMPLTE()
    {
        // Waits for initMgr to reach DONE, the step after WAIT_MUSICSTATION.
        while (initMgr.currentState != FAM_INIT.DONE)
        {
            yield return null;
        }

        yield return WaitSecond.EndOfFrame;

        if (UISceneController.Instance.compSynScene != null)
        {
            UISceneController.Instance.compSynScene.Delete();
        }

        yield return WaitSecond.EndOfFrame;

        // The back-key watcher starts only after loading is finished and keeps running for as long
        // as this component runs coroutines.
        StartCoroutine(CheckInputBack());

        uiMgr.SetToggle();
        uiMgr.GetStageCam.ShowIntro();
        StartCoroutine(musicStation.ShowMusicInfo());
        // The fixed waits here, between the music info, the walk to center and the VS focus, set
        // the pace of the intro. Changing them moves the moment BEGIN starts.
        yield return WaitSecond.Get(2);

        base.StartCoroutine(avatarMgr.WALK_TO_CENTER());

        yield return WaitSecond.Get(3.0f);

        uiMgr.GetStageCam.BeginFamFocusVS();
        yield return WaitSecond.Get(4.5f);

        SetState(FAM_STATE.BEGIN);
    }

    /// <summary>곡 시작 전 초기 설정 구간</summary>
    IEnumerator STATE_BEGIN()
    {
        // The pause button becomes usable only here, at song start. CheckInputBack and
        // OnApplicationPause both check that it is interactable.
        uiMgr.pauseButton.interactable = true;

        resultInfo = new SCORE_INFO();
        // The NPC-change event is subscribed here rather than in INIT, so opponent swaps can only
        // begin once a song is under way.
        uiMgr.onCallbckChangeNPC += this.OnCallbackChangeNPC;

        StartCoroutine(
            avatarMgr.MOVE_TO_DANCE_POS()
            );

        uiMgr.ShowUI();
        // MUSIC_PLAY runs on its own and calls FinishGame when playback ends, so PLAY only has to
        // poll the flag.
        StartCoroutine(MUSIC_PLAY());

        yield return null;

        SetState(FAM_STATE.PLAY);
    }


    /// <summary>실제 곡 플레이 루틴</summary>
    IEnumerator STATE_PLAY()
    {
        // Checks isFinishGame once per frame. The inner state check stops FinishGame from being
        // called again when the state is already ENDING.
        while (true)
        {
            if (isFinishGame)
            {
                if (this.currentState != FAM_STATE.ENDING)
                {
                    FinishGame(false);
                }
                yield break;
            }
            else
            {
                yield return WaitSecond.EndOfFrame;
            }
        }
    }

    /// <summary>라스트 컷씬 대기</summary>
    IEnumerator STATE_ENDING()
    {
        // When every NPC is already cleared, the ending starts at once. Otherwise it waits until
        // both the note board and the audio player have stopped.
        if (!uiMgr.IsAcllClearNPC())
        {
            // 플레이 상태라면 대기
            while (musicStation.isPlaying)
            {
                yield return WaitSecond.EndOfFrame;
            }

            while (musicStation.musicPlayer.isPlaying)
            {
                yield return WaitSecond.EndOfFrame;
            }
        }

        this.avatarMgr.fxFinishShow.SetActive(false);

        this.uiMgr.ShowDoubleMent(false);

        // (2017-06-26.move.code.faster.bgn)
        // 이동 코드가 빨리 호출되지 않는 문제가 있어서 카메라 버튼 누를 수 없는 설정을 밀어 넣음
        uiMgr.btnCam.interactable = false;
        // (2017-06-26.move.code.faster.end)

        // 최종 승패 판정
        bool param_isWin = uiMgr.IsWinGame();

        // The board and the stage UI are hidden, and the loop below waits for uiMgr's LeanTween
        // fade to finish before the music is stopped.
        StartCoroutine(musicStation.VisibleUI(false));
        uiMgr.HideUI(0f);

        while (LeanTween.isTweening(uiMgr.gameObject))
        {
            yield return WaitSecond.EndOfFrame;
        }

        musicStation.musicPlayer.Stop();

        // An NPC swap cutscene may still be running. DO_CHNAGE_NPC clears isShowCutScene on both
        // of its exits, which releases this wait.
        while (isShowCutScene)
        {
            yield return WaitSecond.EndOfFrame;
        }

        if (isLastShowCutScene)
        {
            // The kick index is capped at 4. For example, nowEnIdx 6 kicks index 4 and nowEnIdx 2
            // kicks index 2.
            var int_kickIndex = Mathf.Min( uiMgr.nowEnIdx, 4 );
            uiMgr.GetStageCam.BeginFamFocusFX();
            yield return StartCoroutine( avatarMgr.DO_KICK_NPC(int_kickIndex) );

            avatarMgr.fxKO.SetActive( false );
        }

        avatarMgr.RemoveAnis();

        // The result is taken from uiMgr.IsWinGame before the UI was hidden. A win also calls
        // ReleaseEM; a loss passes the current opponent index to MoveFail.
        if (param_isWin)
        {
            uiMgr.GetStageCam.BeginFamWin();
            avatarMgr.MoveWin();

            StartCoroutine(successUI.Show());

            avatarMgr.ReleaseEM();
        }
        else
        {
            uiMgr.GetStageCam.BeginFamLose();
            avatarMgr.MoveFail(uiMgr.nowEnIdx);
            StartCoroutine(failUI.Show());
        }

        // Keeps this coroutine alive until something outside it moves the state away from ENDING.
        while (this.currentState == FAM_STATE.ENDING)
        {
            yield return null;
        }
    }

    /// <summary>곡 플레이 종료 처리</summary>
    IEnumerator MUSIC_PLAY()
    {
        // The camera mode follows the camera toggle: StartDance when it is on, StopPVPCamera when
        // it is off. DO_CHNAGE_NPC makes the same choice again after a swap.
        if (uiMgr.btnCam.isOn)
        {
            uiMgr.GetStageCam.StartDance();
        }
        else
        {
            uiMgr.GetStageCam.StopPVPCamera();
        }

        // 플레이 시작
        musicStation.PlayMusic(CrownHelper.CrownType.f);

        // Both the note board's isPlaying and the audio player's isPlaying must turn false before
        // the game ends, so the track's tail is not cut off.
        while (musicStation.isPlaying)
        {
            yield return WaitSecond.EndOfFrame;
        }

        while (musicStation.musicPlayer.isPlaying)
        {
            yield return WaitSecond.EndOfFrame;
        }

        // Called with no argument, so a song that simply runs out ends without the last kick
        // cutscene.
        FinishGame();

        yield break;
    }

    /// <summary>
    /// 판정 콜백
    /// </summary>
    /// <param name="pState"></param>
    void OnCallback_MusicstationState(MusicStation.MUSICSTATION_STATE pState)
    {
        // Only READY and the two FINISH states do anything. READY starts the UI music timer, and
        // FINISH_START/FINISH_END turn the avatar finish effect on and off.
        switch (pState)
        {
            case MusicStation.MUSICSTATION_STATE.DISPLAYING_MUSIC_INFO:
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

    /// <param name="pLev"></param>
    /// <param name="pCurrentChabo"></param>
    /// <param name="pTotalChabo"></param>
    /// <param name="pIsFinish"></param>
    void OnCallback_MusicstationBeginChabo(int pLev, int pCurrentChabo, int pTotalChabo, bool pIsFinish)
    {

    }

    /// <summary>
    /// 판정 콜백
    /// </summary>
    /// <param name="pResultJudge"></param>
    /// <param name="pCurrentChabo"></param>
    void OnCallback_MusicstationEndChabo(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, int pLevel, int pCurrentChabo, bool pIsFinish)
    {
        // Judgements are ignored outside PLAY and while an NPC swap cutscene runs, so no dance
        // starts during the intro, the ending or a cutscene.
        if (currentState != FAM_STATE.PLAY || isShowCutScene)
        {
            return;
        }

        // 무조건 오답시 체력 다는거 막는 코드
        musicStation.countMissPanelty = 0;

        // The dance coroutine gets the judgement, the chabo index and the finish flag as they are.
        StartCoroutine(avatarMgr.DO_DANCE(pResultJudge, pCurrentChabo, pIsFinish));
    }

    /// <summary>
    /// 판정 콜백
    /// </summary>
    /// <param name="pCurrentMadi"></param>
    /// <param name="pCurrentAni"></param>
    void OnCallback_MusicstationUpdateMadi(int pCurrentMadi, int pCurrentAni)
    {
    }


    /// <param name="pIsFinish"></param>
    void OnCallback_MusicstationTempCallback(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, bool pisBomb, bool pIsFinish)
    {
        bool isFinish = musicStation.isFinish;
        // The level comes from the current chabo's key-note params, which treats currentCHABO as
        // 1-based. During the finish section, LEVEL_SCORES[0] is used instead.
        int level = !isFinish ? musicStation.keynoteParams[musicStation.currentCHABO - 1].level : 0;

        string tKeyName = "";

        // For PERFECT only, the coefficient key gets the Perfect combo clamped to 1..6. For
        // example, combo 0 gives "PERFECT1" and combo 9 gives "PERFECT6". Other judgements use
        // their plain enum name, so CHABO_JUDGE_COE needs every one of these keys.
        int tInt = Mathf.Clamp(musicStation.comboPerfect, 1, 6);
        tKeyName = pResultJudge.ToString() + tInt.ToString();

        float noteCoe = AvatarTeamBase.CHABO_JUDGE_COE[pResultJudge != MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT ? pResultJudge.ToString() : tKeyName];
        float countCorrect = musicStation.prop_NoteBoard.GetTotalCorrectCount();
        float typeInc = 0f;
        int effectIndex = -1;

        // MISS and any other judgement not listed keep typeInc 0 and effectIndex -1, which means
        // no avatar bonus and no chance of doubling.
        switch (pResultJudge)
        {
            case MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT:
                typeInc = ownAvatar.avatarBase.PERFECT_INC;
                effectIndex = (int)HitEffect.EffType.perfect;
                break;
            case MUSICSTATION_TOUCH_TEMPO_JUDGE.GREAT:
                typeInc = ownAvatar.avatarBase.GREAT_INC;
                effectIndex = (int)HitEffect.EffType.great;
                break;
            case MUSICSTATION_TOUCH_TEMPO_JUDGE.COOL:
                typeInc = ownAvatar.avatarBase.COOL_INC;
                effectIndex = (int)HitEffect.EffType.cool;
                break;
            case MUSICSTATION_TOUCH_TEMPO_JUDGE.BAD:
                typeInc = ownAvatar.avatarBase.BAD_INC;
                effectIndex = (int)HitEffect.EffType.bad;
                break;
        }


        // The score is level score × coefficient × correct-note count × (1 + avatar bonus%) × (1 +
        // finish bonus% during the finish section), plus the board's bonus, then truncated. For
        // example, 100 × 1.5 × 4 × 1.10 outside the finish section with a bonus of 0 gives 660.
        int total = (int)(AvatarTeamBase.LEVEL_SCORES[level] * noteCoe * countCorrect * (1 + typeInc * 0.01f) *
            (!isFinish ? 1 : (1 + ownAvatar.avatarBase.FINISH_INC * 0.01f))
            + musicStation.prop_NoteBoard.GetBunusScore(pResultJudge));

        if (effectIndex > -1)
        {
            // The HitEffect index is cast straight to BuffType, so the two enums must have
            // matching numbers, and buffJudgement must hold every key or the lookup throws. The
            // value is a percent chance: with 25, a roll from 0 to 100 of 25 or less doubles
            // total.
            float effectInc = buffJudgement[(FamHelper.BuffType)(effectIndex)];
            float rand = UnityEngine.Random.Range(0, 100.0f);
            if (rand <= effectInc)
            {
                total *= 2;
                if (total > 0)
                {
                    StartCoroutine(avatarMgr.SHOW_DOUBLE_SCORE());
                    uiMgr.ShowDoubleMent(true);
                }
            }
        }

        // Only score is added to. The judgement counts are copied from the MusicStation, replacing
        // the previous values.
        resultInfo.score.RawValue += total;
        resultInfo.xPefect.RawValue = musicStation.comboPerfect;
        resultInfo.Perfect.RawValue = musicStation.countPerfect;
        resultInfo.Great.RawValue = musicStation.countGreat;
        resultInfo.Cool.RawValue = musicStation.countCool;
        resultInfo.Bad.RawValue = musicStation.countBad;
        resultInfo.Miss.RawValue = musicStation.countMiss;

        // Damage numbers appear at the hit notes' position only for non-MISS judgements with a
        // positive total.
        if (pResultJudge != MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS)
        {
            if (total > 0)
            {
                StartCoroutine(uiMgr.AddDMG(total, musicStation.prop_NoteBoard.GetSuccessNotesPos()));
            }
        }
    }

    
    

    /// <summary>NPC를 교체해라</summary>
    void OnCallbackChangeNPC()
    {
        // NNI 사인이 나왔거나 NPC가 죽었거나
        if (uiMgr.nowEnIdx == 0 || uiMgr.IsAcllClearNPC())
        {
            // 게임 종료야
            FinishGame(true);
        }
        else
        {
            // 다음꺼 넣어
            StartCoroutine(DO_CHNAGE_NPC());
        }
    }

    /// <summary>
    /// Kicks out the current opponent and brings in the next one while play is paused.
    /// isShowCutScene blocks judgements, the back key and the app-pause popup for the whole
    /// sequence.
    /// </summary>
    IEnumerator DO_CHNAGE_NPC()
    {
        this.isShowCutScene = true;
        this.uiMgr.pauseButton.interactable = !this.isShowCutScene;
        this.uiMgr.btnCam.interactable = !this.isShowCutScene;

        // For example, nowEnIdx 2 kicks index 1 and inserts index 2. nowEnIdx 6 kicks index 5 and
        // inserts index 4, because the insert index is capped at 4.
        int killIdx = Mathf.Max(0, this.uiMgr.nowEnIdx - 1);
        int addIdx = Mathf.Min(4, this.uiMgr.nowEnIdx);

        this.avatarMgr.fxFinishShow.SetActive(false);
        uiMgr.GetStageCam.BeginFamFocusFX();

        // 판떼기 끔
        uiMgr.ShowDoubleMent(false);
        this.StartCoroutine(this.musicStation.VisibleUI(false));

        // 멈춰라
        musicStation.PauseIgnoreTimeScale();

        // SE 멈추지 않게 하기
        this.musicStation.sfxPlayer.loop = true;
        // With the music paused, sfxClips[0] plays looping on the station's sfx player so the
        // cutscene still has sound. Both exits below stop the loop and clear the clip.
        this.musicStation.sfxPlayer.clip = this.sfxClips[0];
        this.musicStation.sfxPlayer.Play();

        // 판떼기 끔
        uiMgr.HideUI(1.0f);

        while (LeanTween.isTweening(uiMgr.gameObject))
        {
            yield return WaitSecond.EndOfFrame;
        }

        // 처치용 모션과 이펙트를 재생함
        yield return StartCoroutine(avatarMgr.DO_KICK_NPC(killIdx));

        // 만약 종료 플래그가 세워져있을 때는 여기서 끝냄
        if (this.isFinishGame)
        {
            this.musicStation.sfxPlayer.Stop();
            this.musicStation.sfxPlayer.loop = false;
            this.musicStation.sfxPlayer.clip = null;
            this.isShowCutScene = false;
            yield break;
        }

        yield return StartCoroutine(avatarMgr.INSERT_NEW_NPC(addIdx));

        // 이벤트 효과가 새로 들어옴
        StartCoroutine(avatarMgr.SHOW_VSFX());

        // SE 멈추게 하기
        this.musicStation.sfxPlayer.Stop();
        this.musicStation.sfxPlayer.loop = false;
        this.musicStation.sfxPlayer.clip = null;

        uiMgr.ShowUI();
        // The board is made fully visible again before the pause call below, which is the same one
        // that stopped play earlier.
        yield return StartCoroutine(this.musicStation.VisibleUI(true));

        // 풀려라
        musicStation.PauseIgnoreTimeScale();

        if (this.uiMgr.btnCam.isOn)
        {
            this.uiMgr.GetStageCam.StartDance();
        }
        else
        {
            this.uiMgr.GetStageCam.StopPVPCamera();
        }

        // The pause and camera buttons are enabled again only once the flag has been cleared.
        this.isShowCutScene = false;
        this.uiMgr.pauseButton.interactable = !this.isShowCutScene;
        this.uiMgr.btnCam.interactable = !this.isShowCutScene;
    }

    /// <summary>BACK KEY 입력 감시</summary>
    IEnumerator CheckInputBack()
    {
        while (true)
        {
            // The buttons are checked for null on every frame, so the watcher does nothing until
            // the pause UI and the pause button exist.
            if (Input.GetKeyUp(KeyCode.Escape) && pauseUI != null && uiMgr.pauseButton != null)
            {
                // 이펙트 중에는 포즈 안됨
                if (isShowCutScene)
                {
                    // During a cutscene the key is ignored. The extra end-of-frame wait only
                    // delays the next check.
                    yield return WaitSecond.EndOfFrame;
                }
                else if (musicStation.isPlaying &&
                    !pauseUI.gameObject.activeSelf &&
                    uiMgr.pauseButton.gameObject.activeSelf &&
                    uiMgr.pauseButton.interactable)
                {
                    pauseUI.gameObject.SetActive(true);
                }
                else if (pauseUI.gameObject.activeSelf)
                {
                    // A second back press while the pause UI is open acts as its Continue button,
                    // unless the popup is already closing.
                    if (pauseUI.btnContinue != null && !pauseUI.IsClosing)
                    {
                        pauseUI.btnContinue.onClick.Invoke();
                    }
                }
            }

            yield return null;
        }
    }

    #region Exit Stage

    /// <summary>
    /// Unity calls this when the app loses focus. The popup opens under the same conditions as the
    /// back key, so going to the background during play leaves the game paused.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            if (pauseUI != null)
            {
                // (2017-06-29) 이펙트 중에는 포즈 안됨
                if (uiMgr.pauseButton != null &&
                    !isShowCutScene && musicStation.isPlaying &&
                    !pauseUI.gameObject.activeSelf &&
                    uiMgr.pauseButton.gameObject.activeSelf &&
                    uiMgr.pauseButton.interactable)
                {
                    pauseUI.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>정상플레이해서 승리/종료했을 때 버튼 누르면 호출</summary>
    void OnCallbackExitGameClick()
    {
        // The MusicStation is looked up again by type rather than through the musicStation field.
        GameObject.FindObjectOfType<MusicStation>().Pause();

        // (2017-06-26.fam.crash.bgn)
        // 로딩화면 없이 로비로 돌려 보내면서 개 박살나는 문제 해결하기
        FamStageForm.EnterTo.ClearAvatar();

        FamStage famStage = GameObject.FindObjectOfType<FamStage>();
        if (famStage != null)
        {
            // Each enemy entry is checked for null, taken out of versus mode and destroyed right
            // away. The own avatar's whole GameObject is destroyed after that.
            for (int i = 0; i < famStage.enemyAvatars.Count; ++i)
            {
                if (famStage.enemyAvatars[i] != null)
                {
                    famStage.enemyAvatars[i].ExitVersusMode();
                    GameObject.DestroyImmediate(famStage.enemyAvatars[i]);
                }
            }

            if (famStage.ownAvatar != null)
            {
                famStage.ownAvatar.ExitVersusMode();
                GameObject.DestroyImmediate(famStage.ownAvatar.gameObject);
            }
        }

        // The page change happens last, after the avatars are gone.
        UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_FAM_BATTLE);

        // (2017-06-26.fam.crash.end)
    }

    #endregion
}
