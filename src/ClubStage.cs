/*
 * Runs one four-player networked club dance round as a state machine over CLUB_STATE, with one
 * STATE_ coroutine per state that does its work and then waits until SetState moves currentState
 * on. Shared random slot data ends INIT, the player list ends WAIT, and ALLOC sets up avatars and
 * UI before READY starts voting. After voting, one music playback drives PRTIME, partner
 * selection, DANCE_READY and DANCE through the music station's measure and chabo callbacks.
 * Network callbacks (OnRecive..., OnResult...) update the shared NetPlayer list and the _isResult
 * flags that the state coroutines poll. ENDING, GAME_RESULT and ForceExit close the round, and
 * ForceExit returns the player to the lobby or game room.
 */
#define ENABLE_LOG //로그를 사용할 경우(배포시에는 주석처리 할 것)

using GameLib;
using static GameLib.UIHelper;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

//년 CLUB단계를 조작하는 스크립트. 
public partial class ClubStage : ControllerBase<CLUB_STATE>
{
    /// <summary>
    /// Indexed by the STAGE_SFX value cast to int, so the clips must be assigned in the same order
    /// as the enum members.
    /// </summary>
    public AudioClip[] sfxClips;
    /// <summary>
    /// Each member's numeric value, 0 through 7, is the index PlaySFX uses in sfxClips.
    /// </summary>
    public enum STAGE_SFX
    {
        voice_fighting,
        ingame_result_win,
        ingame_result_score,
        synchro_perfect,
        limit_countDown,
        choice,
        completeCouple,
        Intro
    }

    /// <summary>
    /// Measure offsets counted from BEGIN_MADI at which the round changes phase. The static
    /// constructor at the end sets them to 16, 17, 18, 19, 25 and 26.
    /// </summary>
    private static readonly int
        FINISH_MADI_PRTIME,
        READY_MADI_PARTHNER_SELECT,
        CHNAGE_MADI_PARTNER_SELECT,
        BEGIN_MADI_PARTHNER_SELECT,
        FINISH_MADI_PARTHNER_SELECT,
        BEGIN_MADI_DANCE;

    [SerializeField]
    public MusicStationPVP musicStation;
    public bool isWin = false;
    public bool isEditorMode = false;

    /// <summary>
    /// Filled in OnReciveEnterPlayer with the nicknames of players who failed loading. An entry
    /// stays null when that player or its avatar cannot be found, and STATE_ENFORCE_TO_ROOM reads
    /// only the first entry.
    /// </summary>
    public string[] failUserNick;
    /// <summary>
    /// Taken from clubStageForm.players once loading completes. STATE_ALLOC continues only when it
    /// holds exactly four non-null players, none of them exited.
    /// </summary>
    public List<NetPlayer> inPlayers;
    public NetPlayer myPlayer;

    public NetStageForm clubStageForm;
    public ClubStage_NetHandler netHandler;
    /// <summary>
    /// Judge effect per avatar. OnUpdatePlayerScore shows effects only for avatars that are not the
    /// local one and have an entry here.
    /// </summary>
    public Dictionary<AvatarController, Avatar_Judge_Effect> avatar_eff_judge_dic;
    /// <summary>
    /// Built in OnReciveSlotData from the shared comma-separated slot data before the state moves
    /// to WAIT, so every client seeds music, dance and position setup alike.
    /// </summary>
    public RandomIndexGenerator randomIndexer;

    public List<string> finishDanceAnis;
    public List<string> normalDanceAnis;

    /// <summary>
    /// parthnerIdx counts partner-selection rounds: it is reset to 0 in STATE_PARTHNER_SELECT and
    /// incremented every third measure. beginDanceIdx cycles through 1 to 13 to pick DANCE
    /// animations.
    /// </summary>
    int parthnerIdx, beginDanceIdx;
    /// <summary>
    /// One ChoiceResult per voter, filled by OnResultTotalVote. STATE_VOTE_RESULT_WAIT holds until
    /// it has four entries.
    /// </summary>
    List<ChoiceResult> _rec_VOTE_RESULT;
    Queue<ChoiceResultExtend> _rec_CHOICE_LADY_RESULT = new Queue<ChoiceResultExtend>();   // the partner pick's dashes
    public PVPStage_Result resultWindow;
    public Story_Result_Popup storyResultPopup;
    /// <summary>
    /// Start measure copied from musicInfo.startMADI in STATE_PLAY_MUSIC. All the measure offsets
    /// above are added to it.
    /// </summary>
    int BEGIN_MADI;
    /// <summary>
    /// A received dash is animated only when its toSeq equals this value, and SetShareDashToLady
    /// sends it with every local dash.
    /// </summary>
    public long nowLadySeq;

    /// <summary>
    /// _isResultVote and _isResultInGameCouple mark a result as accepted, so later replies are
    /// ignored. _isResultGame, set when the server result arrives, keeps DoPlayMusic and
    /// OnMusicStation_EndChabo from entering ENDING. _isBeginRecive is set by OnReciveShareBegin.
    /// </summary>
    public bool _isResultVote,
                _isResultInGameCouple,
                _isResultGame,
                _isBeginRecive;

    /// <summary>
    /// Realtime and music position recorded when the app pauses. On resume the music is moved ahead
    /// by the time spent away. A value of 0 or less means no pause was recorded.
    /// </summary>
    public float lastHideTime;
    public float lastMusicTime;

    public int GetNowParthnerIdx
    {
        get { return this.parthnerIdx; }
    }

    /// <summary>
    /// Throws if the enum value's index is past the end of sfxClips.
    /// </summary>
    public void PlaySFX(STAGE_SFX pStageSFXEnum)
    {
        this.musicStation.PlaySFX(sfxClips[(int)pStageSFXEnum]);
    }


    [SerializeField]
    private ClubInit _prepare;
    /// <summary>
    /// Find-or-add getter: it keeps trying GetComponent and then AddComponent on this GameObject
    /// until the field is non-null, so callers get a component rather than null.
    /// </summary>
    public ClubInit prepare
    {
        get
        {
            while (null == _prepare)
            {
                _prepare = gameObject.GetComponent<ClubInit>();

                if (null == _prepare)
                    _prepare = gameObject.AddComponent<ClubInit>();
            }

            return _prepare;
        }
    }

    [SerializeField]
    private ClubUI _clubUI;
    /// <summary>
    /// Same find-or-add pattern as prepare, for ClubUI.
    /// </summary>
    public ClubUI uiCtrl
    {
        get
        {
            while (null == _clubUI)
            {
                _clubUI = gameObject.GetComponent<ClubUI>();

                if (null == _clubUI)
                    _clubUI = gameObject.AddComponent<ClubUI>();
            }

            return _clubUI;
        }
    }

    [SerializeField]
    private ClubAvatarMgr _clubAvatarMgr;
    /// <summary>
    /// Same find-or-add pattern as prepare, for ClubAvatarMgr.
    /// </summary>
    public ClubAvatarMgr avatarMgr
    {
        get
        {
            while (null == _clubAvatarMgr)
            {
                _clubAvatarMgr = gameObject.GetComponent<ClubAvatarMgr>();

                if (null == _clubAvatarMgr)
                    _clubAvatarMgr = gameObject.AddComponent<ClubAvatarMgr>();
            }

            return _clubAvatarMgr;
        }
    }

    [SerializeField]
    private ClubScoreCalculater _clubRuler;
    /// <summary>
    /// Same find-or-add pattern as prepare, for ClubScoreCalculater. It also receives the music
    /// station's tempo results.
    /// </summary>
    public ClubScoreCalculater clubRuler
    {
        get
        {
            while (null == _clubRuler)
            {
                _clubRuler = gameObject.GetComponent<ClubScoreCalculater>();

                if (null == _clubRuler)
                    _clubRuler = gameObject.AddComponent<ClubScoreCalculater>();
            }

            return _clubRuler;
        }
    }

    /// <summary>
    /// Linear search by user_seq that returns the first match or null. It throws if inPlayers has
    /// not been assigned yet.
    /// </summary>
    public NetPlayer GetPlayer(long pUserSeq)
    {
        for (int i = 0; i < this.inPlayers.Count; ++i)
        {
            if (this.inPlayers[i].user_seq == pUserSeq)
            {
                return this.inPlayers[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the position in inPlayers, or -1 when the user is not there.
    /// </summary>
    public int GetPlayerIdx(long pUserSeq)
    {
        for (int i = 0; i < this.inPlayers.Count; ++i)
        {
            if (this.inPlayers[i].user_seq == pUserSeq)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Builds a new list on every call and keeps the players in inPlayers order.
    /// </summary>
    public List<NetPlayer> GetPlayerList(NET_PLAYER_GROUP pGroup)
    {
        List<NetPlayer> lPlayerList = new List<NetPlayer>();

        for (int i = 0; i < this.inPlayers.Count; ++i)
        {
            if (this.inPlayers[i].group == pGroup)
            {
                lPlayerList.Add(this.inPlayers[i]);
            }
        }
        return lPlayerList;
    }

    /// <summary>
    /// Absolute realtime deadline, set 40 s after STATE_INIT begins. A non-master in STATE_READY
    /// stops waiting for the begin signal once it passes.
    /// </summary>
    private float LAST_TIMEOUT_PT;

#region INIT
    /// <summary>
    /// Readies UI, avatars and scoring with this stage before the prepare step. The state leaves
    /// INIT only when OnReciveSlotData accepts the slot data and sets WAIT.
    /// </summary>
    protected IEnumerator STATE_INIT()
    {
        // For example, if INIT starts at realtime 5 s, the deadline is 45 s.
        LAST_TIMEOUT_PT = Time.realtimeSinceStartup + 40f;

        this.uiCtrl.Ready(this);
        this.avatarMgr.Ready(this);
        this.clubRuler.Ready(this);

        // The ready step takes the shared seed, which leaves INIT (it waited for INIT to end first, so never began).
        yield return StartCoroutine(this.prepare.Ready(this));

        while (this.currentState == CLUB_STATE.INIT)
            yield return WaitSecond.EndOfFrame;
    }

    protected IEnumerator STATE_WAIT()
    {
        this.prepare.InitEnvironment(this.uiCtrl);

        // Routes music station events to this class: state changes, measure updates, chabo begin
        // and end. Tempo judgements go straight to clubRuler.
        this.prepare.InitMusicStation(this, this.randomIndexer, new MusicStation.StateCallback(this.OnMusicStation_State),
                                                                        new MusicStation.UpdateMadiCallback(this.OnMusicStation_UpdateMadi),
                                                                        new MusicStation.StartChaboCallback(this.OnMusicStation_BeginChabo),
                                                                        new MusicStation.EndChaboCallback(this.OnMusicStation_EndChabo),
                                                                        new MusicStation.ResultTempoCallback(this.clubRuler.OnMusicStation_ResultTempo));

        // Uses randomIndexer, which OnReciveSlotData always assigns before it sets WAIT.
        this.prepare.InitDance(musicStation.musicInfo.totalFinish, musicStation.musicInfo.totalChabo, this, this.randomIndexer);

        // OnReciveEnterPlayer ends WAIT by setting ALLOC or ENFORCE_TO_ROOM once loading is
        // complete.
        yield return StartCoroutine(this.prepare.WaitPlayer(this));

        while (this.currentState == CLUB_STATE.WAIT)
            yield return WaitSecond.EndOfFrame;
    }

    /// <summary>
    /// Sets up avatars, UI and the intro when all four players loaded, then moves to READY. Any
    /// other player set exits the local player.
    /// </summary>
    protected IEnumerator STATE_ALLOC()
    {
        FirebaseLogEvnet.Instance.FirebaseLogEvent("IN_GAME", "GAMEMODE",
            GameLib.DynamicEnvironment.SyncPrevPvpMode.ToString());

        bool lLoadedAllPlayer = true;

        for (int i = 0; i < this.inPlayers.Count; ++i)
        {
            // The Count != 4 test runs on the first pass, so a room of any size other than four
            // fails at i = 0. For example, three players give false immediately.
            if (this.inPlayers[i] == null || this.inPlayers[i].state == NET_PLAYER_STATE.EXIT || this.inPlayers.Count != 4)
            {
                lLoadedAllPlayer = false;
                break;
            }
        }

        // An empty list never enters the loop above, so it is rejected here.
        if (this.inPlayers.Count == 0)
        {
            lLoadedAllPlayer = false;
        }

        if (lLoadedAllPlayer)
        {
            // Avatars are created before positions are assigned to them from the shared random
            // indexer.
            this.prepare.InitAvatars(this, this.avatarMgr);
            this.prepare.InitAvatarPosition(this.avatarMgr, this.inPlayers, this.randomIndexer);

            this.uiCtrl.SetToggle();
            this.uiCtrl.ActivateStageBackBtn(false);
            this.uiCtrl.SetTurnCameraDance(true);
            yield return StartCoroutine(this.uiCtrl.InitUI(this.inPlayers.Count));

            if ( UISceneController.Instance.compSynScene != null )
                UISceneController.Instance.compSynScene.Delete();
        
            this.PlaySFX(STAGE_SFX.Intro);

            yield return StartCoroutine(this.musicStation.ShowMusicInfo());

            if ( UISceneController.Instance.compSynScene != null )
                UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(1f);

            SetState( CLUB_STATE.READY );

            while (this.currentState == CLUB_STATE.INIT)
                yield return WaitSecond.EndOfFrame;
        }
        else
        {
            // Passing 0 makes ForceExit take its exit path for the local player.
            this.ForceExit(0);
        }
    }
    /// <summary>
    /// The master broadcasts the begin signal, and the other clients wait for it. Both sides reach
    /// VOTE about 3.5 s into READY.
    /// </summary>
    protected IEnumerator STATE_READY()
    {
        if ( this.myPlayer.isMaster )
        {
            yield return WaitSecond.Get(2f);

            float _timer2 = Time.realtimeSinceStartup;

            // Sends every 0.1 s for 1.5 s, about fifteen sends, so a lost packet is likely
            // followed by another.
            while (Time.realtimeSinceStartup - _timer2 < 1.5f)
            {
                SetShareBegin();
                yield return WaitSecond.Get(0.1f);
            }

            yield return WaitSecond.EndOfFrame;

            SetState(CLUB_STATE.VOTE);
            yield break;
        }

        // A received signal counts only after 3.5 s, which matches the master's 2 s wait plus 1.5
        // s of sending. Otherwise the client polls every 10 ms for up to 8 s.
        float recvTime = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup - recvTime < 8f)
        {
            yield return WaitSecond.Get(0.01f);

            if (this._isBeginRecive && Time.realtimeSinceStartup - recvTime >= 3.5f)
            {
                SetState(CLUB_STATE.VOTE);
                yield break;
            }
        }

        // Without a begin signal, exit only if the network is dead; otherwise wait for it until the
        // init deadline, then voting starts.
        if (this._isBeginRecive == false)
        {
            if (netHandler.isNetAlive == false)
            {
                ForceExit(0);
                yield break;
            }
            if (LAST_TIMEOUT_PT < Time.realtimeSinceStartup)
            {
                SetState(CLUB_STATE.VOTE);
                yield break;
            }
            // Ends on the signal or at the 40 s init deadline, and either way the state becomes
            // VOTE below.
            while (!this._isBeginRecive && LAST_TIMEOUT_PT >= Time.realtimeSinceStartup)
                yield return WaitSecond.Get(0.01f);
        }

        SetState(CLUB_STATE.VOTE);

        while (this.currentState == CLUB_STATE.READY)
            yield return WaitSecond.EndOfFrame;
    }
    /// <summary>
    /// Camera stop, UI, vote animation and vote buttons start together. The vote message coroutine
    /// runs for TIME_VOTE, and the buttons are disabled only after it returns.
    /// </summary>
    protected IEnumerator STATE_VOTE()
    {
        this.uiCtrl.GetStageCam.StopPVPCamera();
        StartCoroutine(this.uiCtrl.ShowUI());
        StartCoroutine(this.avatarMgr.RUN_VOTEANIM(this.inPlayers));
        this.avatarMgr.ACTIVATE_VOTEBTN(this.inPlayers, this.myPlayer);

        yield return StartCoroutine(this.uiCtrl.SHOW_DO_VOTEMSG(TIME_VOTE));

        this.avatarMgr.DEACTIVATE_VOTEBTN();

        SetState( CLUB_STATE.VOTE_RESULT_WAIT );

        while (this.currentState == CLUB_STATE.VOTE)
            yield return WaitSecond.EndOfFrame;
    }
    /// <summary>
    /// Polls every 0.3 s and asks the server again while no complete vote result has been accepted.
    /// It ends only when four distinct voters are recorded.
    /// </summary>
    protected IEnumerator STATE_VOTE_RESULT_WAIT()
    {
        this.uiCtrl.HIDE_ALL_VOTEMSG();
        yield return null;

        bool lWaitTimeOut = false;
        while (this._rec_VOTE_RESULT == null || this._rec_VOTE_RESULT.Count < 4)
        {
            if (!lWaitTimeOut && _isResultVote == false)
                RequestTotalVote();
            yield return WaitSecond.Get(.3f);
        }

        this.uiCtrl.HIDE_ALL_VOTEMSG();

        SetState( CLUB_STATE.PLAY_MUSIC );

        while (this.currentState == CLUB_STATE.VOTE_RESULT_WAIT)
            yield return WaitSecond.EndOfFrame;
    }
    /// <summary>
    /// Music plays in its own coroutine so it keeps running through the states that follow. This
    /// state hands over to PRTIME at once.
    /// </summary>
    protected IEnumerator STATE_PLAY_MUSIC()
    {
        this.uiCtrl.ActivateStageBackBtn(true);

        this.uiCtrl.HIDE_ALL_VOTEMSG();

        BEGIN_MADI = musicStation.musicInfo.startMADI;

        StartCoroutine(DoPlayMusic());

        SetState( CLUB_STATE.PRTIME );
        while (this.currentState == CLUB_STATE.PLAY_MUSIC)
            yield return WaitSecond.EndOfFrame;
    }
#endregion
    
#region MUSIC
    /// <summary>
    /// PRTIME and READY_PARTHNER do no work of their own. OnMusicStation_UpdateMadi and
    /// OnMusicStation_EndChabo act and change state on music events.
    /// </summary>
    protected IEnumerator STATE_PRTIME()
    {
        while (this.currentState == CLUB_STATE.PRTIME)
            yield return WaitSecond.EndOfFrame;
    }
    protected IEnumerator STATE_READY_PARTHNER()
    {
        while (this.currentState == CLUB_STATE.READY_PARTHNER)
            yield return WaitSecond.EndOfFrame;
    }
    /// <summary>
    /// CHECK_CHOICE_LADY is started by name because STATE_DANCE_READY stops it by name, and Unity's
    /// StopCoroutine(string) stops only coroutines started with a string.
    /// </summary>
    protected IEnumerator STATE_PARTHNER_SELECT()
    {
        this.parthnerIdx = 0;
        StartCoroutine(avatarMgr.MOVE_PARTHNER_POSITION(this.inPlayers, 0f, true));
        StartCoroutine("CHECK_CHOICE_LADY");

        while (this.currentState == CLUB_STATE.PARTHNER_SELECT)
            yield return WaitSecond.EndOfFrame;
    }

    /// <summary>
    /// Takes one queued partner pick per frame and never ends on its own. A pick repeating an
    /// earlier (index, fromSeq) pair or sent by the local player is dropped, and the rest are
    /// recorded in _dashManSeqs. A dash animation plays only when the pick belongs to the current
    /// round and targets the current lady. For example, with parthnerIdx 1 and nowLadySeq L, a pick
    /// (1, A, L) makes A dash, and a second (1, A, L) is ignored.
    /// </summary>
    IEnumerator CHECK_CHOICE_LADY()
    {
        // Starts each selection with an empty record so dashes from an earlier round do not count
        // as duplicates.
        this._dashManSeqs.Clear();

        while (true)
        {
            if (this._rec_CHOICE_LADY_RESULT.Count <= 0)
            {
                yield return WaitSecond.EndOfFrame;
                continue;
            }

            ChoiceResultExtend lResult = this._rec_CHOICE_LADY_RESULT.Dequeue();

            bool lAlreadyExistInManSeq = false;

            for (int i = 0; i < this._dashManSeqs.Count; i++)
            {
                if (this._dashManSeqs[i].index == lResult.index &&
                    this._dashManSeqs[i].fromSeq == lResult.fromSeq)
                {
                    lAlreadyExistInManSeq = true;
                    break;
                }
            }

            if (!lAlreadyExistInManSeq)
            {
                if (this.myPlayer.user_seq != lResult.fromSeq)
                {
                    this._dashManSeqs.Add(lResult);

                    if (this.parthnerIdx == lResult.index)
                    {
                        if (this.nowLadySeq == lResult.toSeq)
                        {
                            StartCoroutine(avatarMgr.DASH_LADY(this.inPlayers, lResult.fromSeq));
                        }
                    }
                }
            }

            yield return WaitSecond.EndOfFrame;
        }
    }

    /// <summary>
    /// Returns the live list, not a copy. It is cleared when selection starts and again when DANCE
    /// begins.
    /// </summary>
    public List<ChoiceResultExtend> GetDashMans
    {
        get { return _dashManSeqs; }
    }

    public partial class ChoiceResult
    {
        public long fromSeq;
        public long toSeq;

        public ChoiceResult(long pFromSeq, long pToSeq)
        {
            fromSeq = pFromSeq;
            toSeq = pToSeq;
        }
    }
    /// <summary>
    /// Adds the round or group index to a pick. In server couple results, index 1 to 3 gives group
    /// 0 to 2, and negative indexes are skipped.
    /// </summary>
    public class ChoiceResultExtend : ChoiceResult
    {
        public int index;
        public ChoiceResultExtend(int pIdx, long pFromSeq, long pToSeq)
            : base(pFromSeq, pToSeq)
        {
            this.index = pIdx;
        }
    }

    /// <summary>
    /// Ends partner selection: stops pick handling, hides selection buttons and message, and clears
    /// light pins after 0.25 s. It then asks for the couple result every 0.1 s until one is applied
    /// or the state moves on. The move to DANCE comes from the measure callback at BEGIN_MADI + 26.
    /// </summary>
    protected IEnumerator STATE_DANCE_READY()
    {
        StartCoroutine(avatarMgr.MOVE_PARTHNER_POSITION(this.inPlayers, 0.26f, true));
        StopCoroutine("CHECK_CHOICE_LADY");
        this.avatarMgr.DEACTIVATE_LADY_SELECTBTN();
        this.avatarMgr.DEACTIVATE_DASHMAN_SELECTBTN();
        this.uiCtrl.SHOW_PARTHNERCHOICE_MSG(false);

        yield return WaitSecond.Get(0.25f);

        this.avatarMgr.REMOVEALL_LIGHTPIN();

        bool _checkInGameCouple = false;
        while (!_isResultInGameCouple && this.currentState == CLUB_STATE.DANCE_READY)
        {
            if (!_checkInGameCouple && !_isResultInGameCouple)
            {
                RequestTotalInGameCouple();
            }

            yield return WaitSecond.Get(0.1f);
        }

        while (this.currentState == CLUB_STATE.DANCE_READY)
            yield return WaitSecond.EndOfFrame;
    }
    /// <summary>
    /// Clears dash records and the miss penalty so the dance starts from zero, then shows the touch
    /// input panel.
    /// </summary>
    protected IEnumerator STATE_DANCE()
    {
        this._dashManSeqs.Clear();
        musicStation.countMissPanelty = 0;
        this.uiCtrl.SHOW_INPUTPANNEL(true);

        this.uiCtrl.stageCamera.StartClubBase();

        StartCoroutine(this.uiCtrl.SHOW_DANCETIME_MSG());

        while (this.currentState == CLUB_STATE.DANCE)
            yield return WaitSecond.EndOfFrame;
    }
    /// <summary>
    /// Logs the result event, returns avatars to partner positions while hiding the UI, and starts
    /// the end animation after 1 s. GAME_RESULT is set by OnResultGame, not here.
    /// </summary>
    protected IEnumerator STATE_ENDING()
    {
        FirebaseLogEvnet.Instance.FirebaseLogEvent("RESULT", "GAMEMODE",
            GameLib.DynamicEnvironment.SyncPrevPvpMode.ToString());

        yield return WaitSecond.EndOfFrame;

        this.avatarMgr.finishShow.SetActive(false);

        this.uiCtrl.stageCamera.StartClubBase();
        StartCoroutine(avatarMgr.MOVE_PARTHNER_POSITION(this.inPlayers, 0.8f, true));
        StartCoroutine(this.uiCtrl.HideUI());

        yield return WaitSecond.Get(1);
        StartCoroutine(this.avatarMgr.END_GAME());

        while (this.currentState == CLUB_STATE.ENDING)
            yield return WaitSecond.EndOfFrame;
    }

    protected IEnumerator STATE_GAME_RESULT()
    {
        while (this.currentState == CLUB_STATE.GAME_RESULT)
            yield return WaitSecond.EndOfFrame;
    }

    /// <summary>
    /// Players who failed loading send the player back to the game room with a message naming the
    /// first one. Otherwise the exit goes to the lobby.
    /// </summary>
    protected IEnumerator STATE_ENFORCE_TO_ROOM()
    {
        if (this.failUserNick.Length > 0)
        {
            ForceExit(failUserNick[0]);
        }
        else
        {
            ForceExit(0);
        }

        while (this.currentState == CLUB_STATE.ENFORCE_TO_ROOM)
            yield return WaitSecond.EndOfFrame;
    }
    #endregion

    /// <summary>
    /// Subscribes the score callback before playback starts. It waits until the station reports
    /// playing, then until the audio player stops. ENDING is set only if the last chabo or the
    /// server result has not already ended the round.
    /// </summary>
    IEnumerator DoPlayMusic()
    {
        this.clubRuler.onResultScore += this.OnResultScore;
        this.musicStation.PlayMusic( CrownHelper.CrownType.d, false );

        while (this.musicStation.isPlaying == false)
            yield return WaitSecond.EndOfFrame;
        while (this.musicStation.musicPlayer.isPlaying)
            yield return WaitSecond.EndOfFrame;

        if (this.currentState != CLUB_STATE.ENDING && !this._isResultGame)
        {
            SetState(CLUB_STATE.ENDING);
        }
    }

    List<ChoiceResultExtend> _dashManSeqs = new List<ChoiceResultExtend>();   // the pick's dash men

    #region CALLBACK
    /// <summary>
    /// Local score from clubRuler is broadcast to others and applied to the local player directly,
    /// because OnReciveShareScore skips the local player's own echo.
    /// </summary>
    private void OnResultScore(int pScore, bool pIsSuccess, int pLatestJudge, int pCombo, int pPetState, int pCurrentChabo, bool pisBomb)
    {
        this.SetShareScore(pScore, pIsSuccess, pLatestJudge, pCombo, pPetState, pCurrentChabo, pisBomb );
        this.OnUpdatePlayerScore(this.myPlayer.user_seq, pScore, pIsSuccess, pLatestJudge, pCombo, pPetState, pCurrentChabo, pisBomb, this.myPlayer.ep);
    }
#endregion
#region NET_UPDATE
    /// <summary>
    /// Applies one player's score update and refreshes the rank panels. It is ignored before DANCE,
    /// which relies on the CLUB_STATE order putting the dance and later states at or after DANCE.
    /// Unknown users are dropped, and an exited player keeps its stats but still gets its endpoint
    /// updated.
    /// </summary>
    private void OnUpdatePlayerScore(long pUserSeq, int pScore, bool pIsSuccess, int pLatestJudge, int pCombo, int pPetState, int pCurrentChabo, bool pisBomb, System.Net.IPEndPoint pIPEndPoint)
    {
        if (this.currentState >= CLUB_STATE.DANCE)
        {
            NetPlayer lPlayer = this.GetPlayer(pUserSeq);
            if (lPlayer == null)
            {
                return;
            }

            if (lPlayer.state != NET_PLAYER_STATE.EXIT)
            {
                lPlayer.score.RawValue = pScore;
                // A failed update leaves the player in SCORE, and a successful one marks it DONE.
                lPlayer.state = (!pIsSuccess ? NET_PLAYER_STATE.SCORE : NET_PLAYER_STATE.DONE);
                lPlayer.latestJudge = pLatestJudge;
                lPlayer.currentChabo = (pCurrentChabo);
                lPlayer.combo = pCombo;
                lPlayer.petState = pPetState;

                // Stores the judge only when the chabo index fits the per-player judge array.
                if (lPlayer.judgeResults.Length > pCurrentChabo)
                    lPlayer.judgeResults[lPlayer.currentChabo] = pLatestJudge;
            }

            lPlayer.ep = pIPEndPoint;

            if (!lPlayer.avatarController.isMyAvatar && avatar_eff_judge_dic.ContainsKey(lPlayer.avatarController))
            {
                // The same integer is read both as a tempo judge and as an effect index, so the
                // two enums must number their judges alike.
                MUSICSTATION_TOUCH_TEMPO_JUDGE lResult = (MUSICSTATION_TOUCH_TEMPO_JUDGE)lPlayer.latestJudge;
                Avatar_Judge_Effect.JUDGE_INDEX lIdx = (Avatar_Judge_Effect.JUDGE_INDEX)lPlayer.latestJudge;

                switch (lResult)
                {
                    case MUSICSTATION_TOUCH_TEMPO_JUDGE.GREAT:
                    case MUSICSTATION_TOUCH_TEMPO_JUDGE.COOL:
                    case MUSICSTATION_TOUCH_TEMPO_JUDGE.BAD:
                    case MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS:
                        {
                            avatar_eff_judge_dic[lPlayer.avatarController].Show(lIdx, pisBomb);
                            break;
                        }
                    case MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT:
                        {
                            // Combo counts are shown only for PERFECT and only above 1. For
                            // example, a combo of 1 shows a plain PERFECT.
                            if (lPlayer.combo > 1)
                                avatar_eff_judge_dic[lPlayer.avatarController].Show(lIdx, lPlayer.combo, pisBomb);
                            else avatar_eff_judge_dic[lPlayer.avatarController].Show(lIdx, pisBomb);
                            break;
                        }
                    default: break;
                }
            }

            // Sorting a copy leaves inPlayers in its original order, which other code indexes by
            // position. List.Sort is not stable, so tied scores may swap places.
            var lTmpPlayers = new List<NetPlayer>(this.inPlayers);
            lTmpPlayers.Sort(
                delegate(NetPlayer x, NetPlayer y)
                {
                    return y.score.RawValue.CompareTo(x.score.RawValue);
                });

            // One panel per rank, highest score first. The player list must have at least as many
            // entries as there are panels.
            for (int i = 0; i < this.uiCtrl.panel_PlayerRanks.Length; i++)
            {
                this.uiCtrl.panel_PlayerRanks[i].Set(0, lTmpPlayers[i].avatarController.avatarBase.GetNickname(),
                                                        i,
                                                        lTmpPlayers[i].score.RawValue,
                                                        lTmpPlayers[i].avatarController.GetPetID(),
                                                        lTmpPlayers[i].petState,
                                                        lTmpPlayers[i].chancelevel,
                                                        lTmpPlayers[i].avatarController.isMyAvatar,
                                                        0);
            }
        }
    }
    #endregion

    /// <summary>
    /// Maps music station phases to stage visuals. The flower text at the finish start appears only
    /// while still in PRTIME.
    /// </summary>
    private void OnMusicStation_State(MusicStation.MUSICSTATION_STATE pState)
    {
        switch (pState)
        {
            case MusicStation.MUSICSTATION_STATE.COUNTDOWN_END:
                this.uiCtrl.prtimeObj.SetActive(false);
                break;
            case MusicStation.MUSICSTATION_STATE.DISPLAYING_MUSIC_INFO:
                StartCoroutine(this.uiCtrl.SHOW_CLUB_LOGO());
                break;
            case MusicStation.MUSICSTATION_STATE.DISPLAYING_MUSIC_READY:
                StartCoroutine(this.uiCtrl.BEGIN_MUSICTIMER());
                break;
            case MusicStation.MUSICSTATION_STATE.DISPLAYING_MUSIC_PLAYING:
                this.uiCtrl.prtimeObj.SetActive(true);
                break;
            case MusicStation.MUSICSTATION_STATE.FINISH_START:
                StartCoroutine(this.avatarMgr.SHOW_FINISH_MSG());
                this.avatarMgr.SHOW_FINISH_FX(true);
                if (this.currentState == CLUB_STATE.PRTIME)
                {
                    StartCoroutine(this.uiCtrl.SHOW_FLOWERFX_TEXT());
                }
                break;
            case MusicStation.MUSICSTATION_STATE.FINISH_END:
                this.avatarMgr.SHOW_FINISH_FX(false);
                break;
            default: break;
        }
    }
    /// <summary>
    /// Drives the round's state changes from the current measure. With BEGIN_MADI 10:
    /// READY_PARTHNER starts at measure 26, the partner-position move and message come at 27, and
    /// PARTHNER_SELECT starts at 28. From measure 29 on, every third measure (29, 32) starts a
    /// selection round while parthnerIdx is below 2. At 35 the counter only advances and
    /// DANCE_READY begins, and DANCE starts at 36.
    /// </summary>
    private void OnMusicStation_UpdateMadi(int pCurrentMadi, int pCurrentAni)
    {
        switch (this.currentState)
        {
            case CLUB_STATE.PRTIME:
                {
                    
                    // Offset from the start measure, clamped at 0. For example, with BEGIN_MADI
                    // 10, measure 14 gives 4 and shows dash message 2, and measure 9 gives 0.
                    int lTargetMadi = Mathf.Max(0, pCurrentMadi - BEGIN_MADI);

                    if ( lTargetMadi % 2 == 0 )
                    {
                        StartCoroutine(this.uiCtrl.SHOW_OWN_DASHMSG(( lTargetMadi > 0 ) ? ( lTargetMadi / 2 ) : 0));
                    }

                    if (pCurrentMadi >= BEGIN_MADI + FINISH_MADI_PRTIME)
                    {
                        musicStation.countMissPanelty++;
                        SetState(CLUB_STATE.READY_PARTHNER);
                    }
                }

                break;
            case CLUB_STATE.READY_PARTHNER:
                {
                    musicStation.countMissPanelty++;
                    if (pCurrentMadi == this.BEGIN_MADI + READY_MADI_PARTHNER_SELECT)
                    {
                        StartCoroutine(avatarMgr.MOVE_PARTHNER_POSITION(this.inPlayers, 0, false));
                        StartCoroutine(this.uiCtrl.SHOW_PARTHNERSTATE_MSG());
                    }

                    if (pCurrentMadi >= this.BEGIN_MADI + CHNAGE_MADI_PARTNER_SELECT)
                        SetState(CLUB_STATE.PARTHNER_SELECT);
                }
                break;
            case CLUB_STATE.PARTHNER_SELECT:
                {
                    musicStation.prop_TouchTempo.Hide();
                    // Measures before BEGIN_MADI + 19 clamp to offset 0 and therefore also count
                    // as a round start.
                    int lTargetMadi = Mathf.Max(0, pCurrentMadi - BEGIN_MADI - BEGIN_MADI_PARTHNER_SELECT);
                    if (lTargetMadi % 3 == 0)
                    {
                        if (this.parthnerIdx < 2)
                        {
                            this.avatarMgr.DEACTIVATE_DASHMAN_SELECTBTN();
                            this.avatarMgr.DEACTIVATE_LADY_SELECTBTN();
                            this.avatarMgr.REMOVEALL_LIGHTPIN();
                            StartCoroutine(avatarMgr.MOVE_PARTHNER_POSITION(this.inPlayers, 0, true));
                            avatarMgr.MOVE_PARTHNER_LADY_POSITION(this.inPlayers, parthnerIdx, 1);
                            avatarMgr.ACTIVATE_LADY_SELECTBTN(this.inPlayers, this.myPlayer, parthnerIdx, new System.Action(() => uiCtrl.SHOW_PARTHNERCHOICE_MSG(false)));
                            this.uiCtrl.SHOW_PARTHNERCHOICE_MSG(true);
                        }
                        ++this.parthnerIdx;
                    }
                    if (pCurrentMadi >= BEGIN_MADI + FINISH_MADI_PARTHNER_SELECT)
                    {
                        SetState(CLUB_STATE.DANCE_READY);
                    }
                    break;
                }
            case CLUB_STATE.DANCE_READY:
                if (pCurrentMadi >= BEGIN_MADI + BEGIN_MADI_DANCE)
                {
                    musicStation.countMissPanelty = 0;
                    SetState(CLUB_STATE.DANCE);
                }
                break;
            default: break;
        }
    }
    /// <summary>
    /// Used only as a per-chabo network check: a missing or dead handler exits the local player.
    /// </summary>
    private void OnMusicStation_BeginChabo(int pLev, int pCurrentChabo, int pTotalChabo, bool pIsFinish)
    {
        if (this.netHandler == null
         || this.netHandler.isNetAlive == false)
        {
            this.ForceExit(0);
        }
    }

    /// <summary>
    /// Reacts to each finished chabo according to the state. In PRTIME it moves avatars by the vote
    /// result and plays the PR dance. During selection it counts misses. In DANCE it plays dance
    /// animations and ends the round at the last chabo.
    /// </summary>
    private void OnMusicStation_EndChabo(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, int pLevel, int pCurrentChabo, bool pIsFinish)
    {
        switch (this.currentState)
        {
            case CLUB_STATE.PRTIME:
                {
                    if (pCurrentChabo < 5)
                    {
                        musicStation.countMissPanelty = 0;
                        StartCoroutine(avatarMgr.MOVE_PRTIME_DASH_POSITION(this.inPlayers, this._rec_VOTE_RESULT, pCurrentChabo));
                    }
                    if (pCurrentChabo < 6)
                        StartCoroutine(avatarMgr.MOVE_PR_BASE_POSITION(this.inPlayers, (pCurrentChabo == 5) ? -1 : pCurrentChabo));

                    if (pIsFinish)
                    {
                        uiCtrl.SHOW_INPUTPANNEL(false);
                        musicStation.prop_TouchTempo.Hide();
                        uiCtrl.stageCamera.StartClubSelectParthner();

                        StartCoroutine(avatarMgr.MOVE_PARTHNER_POSITION(this.inPlayers, 0f, false));
                    }
                    StartCoroutine(avatarMgr.PRTIME_DANCE(pResultJudge, pCurrentChabo, pIsFinish));
                    break;
                }
            case CLUB_STATE.PARTHNER_SELECT:
                {
                    musicStation.countMissPanelty++;
                    break;
                }
            case CLUB_STATE.DANCE_READY:
                {
                    musicStation.countMissPanelty++;
                    break;
                }
            case CLUB_STATE.DANCE:
                {
                    // Only chabos after 12 dance. The index runs 1, 2 ... 13, and when it is above
                    // 12 it resets to 0 before the increment, so it wraps back to 1.
                    if (pCurrentChabo > 12)
                    {
                        if (this.beginDanceIdx > 12)
                        {
                            this.beginDanceIdx = 0;
                        }
                        ++this.beginDanceIdx;

                        StartCoroutine(avatarMgr.DO_DANCE(this.beginDanceIdx, pResultJudge, pCurrentChabo, pIsFinish));
                    }

                    // Can end the round before the music stops. The state check and _isResultGame
                    // keep DoPlayMusic or a late result from setting ENDING twice.
                    if (!this._isResultGame && pCurrentChabo >= musicStation.musicInfo.totalChabo && this.currentState != CLUB_STATE.ENDING)
                    {
                        SetState(CLUB_STATE.ENDING);
                    }
                    break;
                }
        }
    }
    #region SEND_PACKET
    /// <summary>
    /// Thin senders to netHandler. Replies come back through the OnRecive and OnResult methods
    /// below.
    /// </summary>
    public void SetServerData(int pSlot, string pData)
    {
        this.netHandler.SetData(pSlot, pData);
    }

    public void GetServerData(int pSlot)
    {
        this.netHandler.GetData(pSlot);
    }

    public void SetEnterPlayer(NET_PLAYER_STATE pState, int pRankPT)
    {
        this.netHandler.EnterPlayer((int)pState, pRankPT);
    }

    /// <summary>
    /// Outside WAIT, updates already known players only. A player whose state is not NONE becomes
    /// EXIT on a reported EXIT or DISCONNECT, and other reports keep the old state. In WAIT,
    /// players not yet seen are marked ENTER or EXIT. Once loading is complete, the form's list is
    /// adopted and the state moves to ENFORCE_TO_ROOM if anyone failed, or to ALLOC otherwise.
    /// </summary>
    public void OnReciveEnterPlayer(long[] user_seqs, System.Net.IPEndPoint[] ipEndPoints, int[] states, bool pLoadingComplete, int pFailCnt, long[] pFailUser)
    {
        NetPlayer lPlayer;

        if (this.currentState != CLUB_STATE.WAIT)
        {
            for (int i = 0; i < user_seqs.Length; i++)
            {
                lPlayer = this.GetPlayer(user_seqs[i]);
                if (lPlayer != null)
                {
                    if (lPlayer.state != NET_PLAYER_STATE.NONE && states[i] > 0)
                    {
                        // user_seqs, ipEndPoints and states are parallel arrays, so the other two
                        // must be at least as long as user_seqs.
                        lPlayer.state = (states[i] == (int)NET_PLAYER_STATE.EXIT || states[i] == (int)NET_PLAYER_STATE.DISCONNECT) ? NET_PLAYER_STATE.EXIT : lPlayer.state;
                    }
                    lPlayer.ep = ipEndPoints[i];
                }
            }
            return;
        }

        for (int i = 0; i < user_seqs.Length; ++i)
        {
            // Looks players up in clubStageForm, because inPlayers is assigned from the form only
            // below.
            lPlayer = this.clubStageForm.GetPlayer(user_seqs[i]);
            if (lPlayer == null)
            {
                continue;
            }
            if (lPlayer.state == NET_PLAYER_STATE.NONE && states[i] > 0)
            {
                lPlayer.state = states[i] == (int)NET_PLAYER_STATE.EXIT ? NET_PLAYER_STATE.EXIT : NET_PLAYER_STATE.ENTER;
            }
            lPlayer.ep = ipEndPoints[i];
        }

        if (pLoadingComplete)
        {
            // Assigns the same list object, so changes to inPlayers also show in
            // clubStageForm.players.
            this.inPlayers = this.clubStageForm.players;
            if (pFailCnt > 0 && this.inPlayers != null && this.inPlayers.Count > 0)
            {
                failUserNick = new string[pFailCnt];

                // pFailUser must hold at least pFailCnt entries.
                for (int i = 0; i < pFailCnt; i++)
                {
                    lPlayer = GetPlayer(pFailUser[i]);

                    if (lPlayer != null && lPlayer.avatarController != null && lPlayer.avatarController.avatarBase != null)
                    {
                        failUserNick[i] = lPlayer.avatarController.avatarBase.GetNickname();
                    }
                }

                SetState(CLUB_STATE.ENFORCE_TO_ROOM);
                return;
            }

            SetState(CLUB_STATE.ALLOC);
        }
    }

    /// <summary>
    /// Refreshes a player's network endpoint and ignores users not in inPlayers.
    /// </summary>
    public void OnReciveUpdatePlayer(long pUserSeq, System.Net.IPEndPoint pEndPoint)
    {
        NetPlayer lPlayer = this.GetPlayer(pUserSeq);

        if (lPlayer == null)
        {
            return;
        }
        lPlayer.ep = pEndPoint;
    }

    public void SetShareBegin()
    {
        this.netHandler.BeginShare();
    }

    /// <summary>
    /// Read by the non-master branch of STATE_READY.
    /// </summary>
    public void OnReciveShareBegin()
    {
        _isBeginRecive = true;
    }

    public void SetShareScore(int pScore, bool pIsSuccess, int pLatestJudge, int pCombo, int pPetState, int pCurrentChabo, bool pisBomb)
    {
        this.netHandler.ScoreShare(pScore, pIsSuccess, pLatestJudge, pCombo, pPetState, pCurrentChabo, pisBomb);
    }

    /// <summary>
    /// The local player's own echoed score only refreshes its endpoint, because OnResultScore has
    /// already applied that score locally.
    /// </summary>
    public void OnReciveShareScore(long pUserSeq, int pScore, bool pIsSuccess, int pLatestJudge, int pCombo, int pPetState, int pCurrentChabo, bool pisBomb, System.Net.IPEndPoint pIPEndPoint)
    {
        if (pUserSeq != this.myPlayer.user_seq)
        {
            this.OnUpdatePlayerScore(pUserSeq, pScore, pIsSuccess, pLatestJudge, pCombo, pPetState, pCurrentChabo, pisBomb, pIPEndPoint);
        }
        else
        {
            this.myPlayer.ep = pIPEndPoint;
        }
    }

    /// <summary>
    /// Accepted only while in INIT and when the data has at least two characters. Later copies are
    /// ignored once the state has moved to WAIT. For example, "3,0,2,1" gives the index list [3, 0,
    /// 2, 1]. A non-numeric entry makes int.Parse throw.
    /// </summary>
    public void OnReciveSlotData(string pData)
    {
        int[] randomIndexList;
        if (pData.Length >= 2)
        {
            if (this.currentState == CLUB_STATE.INIT)
            {
                string[] arrs = pData.Split(',');
                randomIndexList = new int[arrs.Length];
                for (int i = 0; i < arrs.Length; i++)
                {
                    randomIndexList[i] = int.Parse(arrs[i]);
                }
                randomIndexer = new RandomIndexGenerator(randomIndexList);

                this.SetState(CLUB_STATE.WAIT);
            }
        }
    }

    public void SetOwnVoteResult(long pToUserSeq)
    {
        this.netHandler.SetVote(pToUserSeq);
    }

    public void RequestTotalVote()
    {
        this.netHandler.GetVoteResult();
    }

    public void OnResultTotalVote(long[] fromUserSeqs, long[] toUserSeqs)
    {
        // Only the first complete vote result (four voters) is kept while the request is retried,
        // and one vote per voter is kept, using the first entry for each fromSeq.
        if (_isResultVote)
            return;

        _isResultVote = true;

        if (this._rec_VOTE_RESULT == null)
        {
            this._rec_VOTE_RESULT = new List<ChoiceResult>();
        }
        else
        {
            // Each reply is rebuilt from scratch, so a partial earlier reply cannot mix with a
            // newer one.
            this._rec_VOTE_RESULT.Clear();
        }

        for (int i = 0; i < fromUserSeqs.Length; i++)
        {
            bool lIsExistInFromSeq = false;
            for (int k = 0; k < this._rec_VOTE_RESULT.Count; k++)
            {
                if (this._rec_VOTE_RESULT[k].fromSeq == fromUserSeqs[i])
                {
                    lIsExistInFromSeq = true;
                    break;
                }
            }

            if (lIsExistInFromSeq)
            {
                continue;
            }
            this._rec_VOTE_RESULT.Add(new ChoiceResult(fromUserSeqs[i], toUserSeqs[i]));
        }

        // For example, a reply with only three distinct voters leaves three entries and clears the
        // flag, so the next poll in STATE_VOTE_RESULT_WAIT asks again.
        if (this._rec_VOTE_RESULT.Count < 4)
            _isResultVote = false;
    }

    /// <summary>
    /// The local dash is animated at once when it belongs to the current round and the man is the
    /// logged-in user. The choice is always sent with the current lady. OnReciveShareChoiceToLady
    /// drops the echoed copy because it comes from the local player.
    /// </summary>
    public void SetShareDashToLady(int pIdx, long pManSeq)
    {
        if (this.parthnerIdx == pIdx)
        {
            if (GameLib.NetManager.user.user_seq == pManSeq)
            {
                StartCoroutine(avatarMgr.DASH_LADY(inPlayers, pManSeq));
            }
        }
        this.netHandler.SetDashToLady(pIdx, pManSeq, this.nowLadySeq);
    }

    /// <summary>
    /// Picks are queued only during PARTHNER_SELECT and never for the local player's own seq.
    /// CHECK_CHOICE_LADY removes repeated picks.
    /// </summary>
    public void OnReciveShareChoiceToLady(int pIdx, long pManSeq, long pChoicedLadySeq)
    {
        if (currentState != CLUB_STATE.PARTHNER_SELECT)
            return;

        if (myPlayer.user_seq == pManSeq)
            return;

        ChoiceResultExtend cResult = new ChoiceResultExtend(pIdx, pManSeq, pChoicedLadySeq);

        if (_rec_CHOICE_LADY_RESULT.Contains(cResult))
            return;

        _rec_CHOICE_LADY_RESULT.Enqueue(cResult);
    }

    public void SetCompleteGameCouple(long pChoiceMan, int pIndex)
    {
        netHandler.SetGameCouple(pIndex, pChoiceMan);
    }

    /// <summary>
    /// Applies a couple announcement once. If either the lady or the man already has a gameCouple
    /// above 0, the announcement is ignored. When the local player is one of the pair, it stores
    /// the partner and group max(0, pGroup - 1). For example, pGroup 2 gives group 1 and pGroup 0
    /// gives 0.
    /// </summary>
    public void OnReciveShareGameCouple(long pLady, int pGroup, long pMan)
    {
        NetPlayer lPlayer = GetPlayer(pLady);
        if (lPlayer != null)
        {
            if (lPlayer.gameCouple > 0)
                return;
        }

        NetPlayer cPlayer = GetPlayer(pMan);
        if (cPlayer != null)
        {
            if (cPlayer.gameCouple > 0)
                return;
        }

        StartCoroutine(uiCtrl.SHOW_FX_COUPLECOMPLETE());
        StartCoroutine(avatarMgr.COMPLETE_GAMECOUPLE(pGroup, pLady, pMan));

        if (myPlayer.user_seq == pMan)
        {
            myPlayer.gameCouple = pLady;
            myPlayer.group = (NET_PLAYER_GROUP)Mathf.Max(0, pGroup - 1);
        }
        if (myPlayer.user_seq == pLady)
        {
            myPlayer.gameCouple = pMan;
            myPlayer.group = (NET_PLAYER_GROUP)Mathf.Max(0, pGroup - 1);
        }
    }

    public void RequestTotalInGameCouple()
    {
        netHandler.GetInGameCoupleResult();
    }

    /// <summary>
    /// Applies the server's couple list once: fromSeq is the lady and toSeq the man, and both get
    /// each other's seq and group index - 1. Negative indexes are skipped. A lady whose man is not
    /// found is cleared to no couple and group NONE. Heart counters are added after all pairs are
    /// set.
    /// </summary>
    public void OnReciveResultGameCoupleFromServer(List<ChoiceResultExtend> pResult)
    {
        if (this._isResultInGameCouple)     return;
        this._isResultInGameCouple = true;

        int f_idx = 0, s_idx = 0, t_idx = 0;

        for (int i = 0; i < pResult.Count; i++)
        {
            switch (pResult[i].index)
            {
                case 1: ++f_idx; break;
                case 2: ++s_idx; break;
                case 3: ++t_idx; break;
                default: break;
            }
        }

        // An index 1, 2 or 3 that appears more than twice raises a confirm alert unless one is
        // already showing. Processing continues either way.
        if (f_idx > 2 ||
            s_idx > 2 ||
            t_idx > 2)
        {
            if (!UISceneController.Instance.IsShowAlert())
                UISceneController.Instance.AlertBox(
                    new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                                            new Vector2(800f, 500f), "Call DEV!!!", 32,
                                            "message_btn_confirm", "message_btn_cancel"), null);
        }

        for (int i = 0; i < pResult.Count; i++)
        {
            if (pResult[i].index < 0)
            {
                continue;
            }

            NetPlayer pMan = GetPlayer(pResult[i].toSeq);
            NetPlayer pLady = GetPlayer(pResult[i].fromSeq);

            if (pLady != null && pMan != null)
            {
                pLady.gameCouple = pMan.user_seq;
                pMan.gameCouple = pLady.user_seq;

                // Index 1, 2 and 3 give group values 0, 1 and 2.
                pLady.group = (NET_PLAYER_GROUP)(pResult[i].index - 1);
                pMan.group = (NET_PLAYER_GROUP)(pResult[i].index - 1);
            }
            else if (pLady != null && pMan == null)
            {
                pLady.gameCouple = 0;
                pLady.group = NET_PLAYER_GROUP.NONE;
            }
        }

        avatarMgr.ADD_SYNCHEARTCOUNTER();
    }

    /// <summary>
    /// Reports the first four players at most, their scores in inPlayers order, plus the local
    /// station's judge counts and chance data.
    /// </summary>
    public void SetPLAY_END()
    {
        int lPlayerCount = Mathf.Min(this.inPlayers.Count, 4);
        long[] lGame_User_Seq = new long[lPlayerCount];
        int[] lScores = new int[lPlayerCount];

        for (int i = 0; i < lPlayerCount; i++)
        {
            lGame_User_Seq[i] = this.inPlayers[i].user_seq;
            lScores[i] = this.inPlayers[i].score.RawValue;
        }
        this.netHandler.END_GAME(this.musicStation.maxComboPerfect,
                               this.musicStation.countPerfect,
                               this.musicStation.countGreat,
                               this.musicStation.countCool,
                               this.musicStation.countBad,
                               this.musicStation.countMiss,
                               this.avatarMgr.SyncPerfect,
                               lGame_User_Seq.Length,
                               lGame_User_Seq,
                               lScores,
                               this.musicStation.musicstationDisc.chanceLevel,
                               musicStation.countChance);
    }

    #endregion
    #region RECV_PACKET
    /// <summary>
    /// Sets _isResultGame first, so neither the music loop nor the last chabo can move to ENDING
    /// afterwards. A null result exits. A repeat result arriving while already in GAME_RESULT is
    /// dropped. Unknown users are skipped, and any exception while copying stats exits. The rank is
    /// the 1-based position of the local player in the result's user order, or 99 if absent. For
    /// example, the order B, me, C, D gives rank 2.
    /// </summary>
    public void OnResultGame(ClubStage_NetHandler.ClubResult pResult)
    {
        _isResultGame = true;

        if (pResult == null)
        {
            ForceExit(0);
            return;
        }

        int lMyRank = 99;

        var lNetPlayers = new List<NetPlayer>();

        try
        {
            if (this.currentState == CLUB_STATE.GAME_RESULT)
                return;

            this.SetState(CLUB_STATE.GAME_RESULT);

            for (int i = 0; i < pResult.user_seqs.Length; i++)
            {
                NetPlayer lPlayer = GetPlayer(pResult.user_seqs[i]);
                if (lPlayer == null)
                {
                    continue;
                }
                lPlayer.score.RawValue = pResult.scores[i];
                lPlayer.xPerfect = pResult.xperfects[i];
                lPlayer.Perfect = pResult.perfects[i];
                lPlayer.Great = pResult.greats[i];
                lPlayer.Cool = pResult.cools[i];
                lPlayer.Bad = pResult.bads[i];
                lPlayer.Miss = pResult.misss[i];
                lPlayer.state = NET_PLAYER_STATE.END;
            }
            for (int i = 0; i < pResult.user_seqs.Length; i++)
            {
                NetPlayer lPlayer = GetPlayer(pResult.user_seqs[i]);
                if (lPlayer == null)
                {
                    continue;
                }
                lPlayer.score.RawValue = pResult.scores[i];
                lPlayer.xPerfect = pResult.xperfects[i];
                lPlayer.Perfect = pResult.perfects[i];
                lPlayer.Great = pResult.greats[i];
                lPlayer.Cool = pResult.cools[i];
                lPlayer.Bad = pResult.bads[i];
                lPlayer.Miss = pResult.misss[i];
                lNetPlayers.Add(lPlayer);
            }

            // Positions count only players found in inPlayers, because lNetPlayers skips unknown
            // users.
            for (int i = 0; i < pResult.user_seqs.Length; i++)
            {
                if (lNetPlayers.Count > i)
                {
                    if (lNetPlayers[i].user_seq == this.myPlayer.user_seq)
                        lMyRank = i + 1;
                }
            }
        }
        catch (System.Exception)
        {
            ForceExit(0);
            return;
        }

        StartCoroutine(this.SHOW_RESULT(lMyRank, pResult, lNetPlayers.ToArray()));
    }

    /// <summary>
    /// Plays the result formation, camera and sound. After 1 s it applies the rewards to user data
    /// and shows the result window. After 3 s more it shows a level-up popup, then a new-episode
    /// popup, waiting for each popup's callback before continuing.
    /// </summary>
    IEnumerator SHOW_RESULT(int pMyRank, ClubStage_NetHandler.ClubResult pResult, NetPlayer[] pNetPlayers)
    {
        bool isPopupNext = false;

        yield return StartCoroutine(this.avatarMgr.SHOW_RESULT_FORMATION(pResult.user_seqs, pResult.scores));

        this.uiCtrl.stageCamera.StartPVPResult();
        this.PlaySFX(STAGE_SFX.ingame_result_win);
        yield return WaitSecond.Get(1f);

        GameLib.NetManager.SetUserAddDen(pResult.reward_den + pResult.bonus_den);
        GameLib.NetManager.SetUserUpdateExp(pResult.after_level, pResult.after_exp, pResult.after_max_exp);
        // Read before SetUserUpdateRouletteTicket is called, so prevTicket keeps the ticket count
        // from before that call.
        GameLib.GameConfiguration.Instance.prevTicket = GameLib.NetManager.monetary.to;
        GameLib.NetManager.SetUserUpdateRouletteTicket(pResult.after_to);

        GameUtil.PopRouletteTicket(GameLib.NetManager.monetary.to, GameLib.GameConfiguration.Instance.prevTicket);

        resultWindow.Show(pMyRank,
                          pResult.reward_den,
                          pResult.bonus_den,
                          pResult.reward_exp,
                          pResult.bonus_exp,
                          pResult.before_level,
                          pResult.before_exp,
                          pResult.before_max_exp,
                          pResult.after_level,
                          pResult.after_exp,
                          pResult.after_max_exp,
                          myPlayer,
                          pNetPlayers,
                          pResult.battlepoint,
                          pResult.couplePoint,
                          pResult.apply_pet,
                          pResult.apply_djbox,
                          pResult.apply_kiss,
                          pResult.sync_perfect,
                          pResult.bonus_cp,
                          pResult.buff_exp,
                          pResult.buff_den,
                          pResult.buff_jewel,
                          pResult.buff_cp,
                          pResult.buff_bp,
                          pResult.bonus_bp,
                          pResult.vip_room);

        yield return WaitSecond.Get(3f);

        if (storyResultPopup != null)
        {
            isPopupNext = false;
            if (pResult.before_level != pResult.after_level)
            {
                storyResultPopup.Show(Story_Result_Popup.STORYMODE_RESULT_POPUP_STATE.LEVEL_UP, pResult.after_level, () => { isPopupNext = true; });
                while (isPopupNext == false)
                    yield return WaitSecond.EndOfFrame;

                yield return WaitSecond.Get(.5f);
            }
            if (pResult.before_episode != pResult.after_episode)
            {
                isPopupNext = false;
                storyResultPopup.Show(Story_Result_Popup.STORYMODE_RESULT_POPUP_STATE.NEW_EPISODE_OPEN, pResult.after_episode, () => { isPopupNext = true; });
                while (isPopupNext == false)
                    yield return WaitSecond.EndOfFrame;
            }
        }
    }

    #endregion

    #region 앱베이스 홈버튼 대응(pause)
    /// <summary>
    /// On pause, records the time and keeps the connection alive. On resume after less than 17 s,
    /// moves the music, measure and chabo ahead by the time spent away and counts the missed touch
    /// as a MISS. A longer absence, a missing station or handler, or a stopped player exits.
    /// </summary>
    void OnApplicationPause(bool pIsPaused)
    {
        if (pIsPaused)
        {
            if (this.musicStation == null || this.netHandler == null)
            {
                this.ForceExit(0);
                return;
            }

            if (this.musicStation != null && this.netHandler != null)
            {
                this.musicStation.prop_TouchTempo.Touch();
                this.netHandler.SendKeepAlive();
                this.lastHideTime = Time.realtimeSinceStartup;
                this.lastMusicTime = this.musicStation.musicPlayer.time;
            }
            return;
        }

        if (this.musicStation == null || this.netHandler == null)
        {
            this.ForceExit(0);
            return;
        }

        this.netHandler.SendKeepAlive();

        if (this.lastHideTime <= 0f)
        {
            return;
        }

        const float MAX_SECOND = 17f;
        // For example, paused at music time 40 s and away for 5 s gives a target of 45 s. With
        // timeMADI 2, that gives measure min(totalMADI, 23.5) = 23 after the int cast.
        float lPassSecond = (float)(Time.realtimeSinceStartup - lastHideTime);

        if (lPassSecond < MAX_SECOND)
        {
            float lTargetTime = lastMusicTime + Time.realtimeSinceStartup - lastHideTime;
            this.musicStation.currentMadi = (int)Mathf.Min(this.musicStation.musicInfo.totalMADI, (lTargetTime / this.musicStation.musicInfo.timeMADI) + 1);

            // Counts the touches expected before the target measure. Measures 1 to 12 touch on
            // even numbers, 13 touches once, 14 to 17 never, and 18 to 27 touch on even numbers.
            // After that a 29-measure cycle touches on even residues up to 24 and on 25. For
            // example, lTotalMadi 16 checks measures 1 to 15 and gives 6 + 1 = 7.
            int lTotalMadi = (this.musicStation.currentMadi - this.musicStation.musicInfo.startMADI) + 2;
            int lTotalTouch = 0;
            for (int i = 1; i < lTotalMadi; i++)
            {
                if (i <= 12)
                {
                    lTotalTouch += (i % 2 == 0 ? 1 : 0);
                }
                else if (i <= 17)
                {
                    lTotalTouch += (i == 13 ? 1 : 0);
                }
                else if (i <= 27)
                {
                    lTotalTouch += (i % 2 == 0 ? 1 : 0);
                }
                else
                {
                    int lRest = i - 27;
                    int lMod = lRest % 29;

                    if (lMod > 24)
                    {
                        lTotalTouch += (lMod == 25 ? 1 : 0);
                    }
                    else
                    {
                        lTotalTouch += (lRest % 29 % 2 == 0 ? 1 : 0);
                    }
                }
            }

            try
            {
                // Clamped to one second before musicInfo.time, and any exception while seeking
                // exits.
                this.musicStation.musicPlayer.time = Mathf.Min(lTargetTime, this.musicStation.musicInfo.time - 1f);
                this.musicStation.currentCHABO = lTotalTouch;
                this.musicStation.prop_TouchTempo.Touch();
                this.musicStation.prop_TouchTempo.latestJudge = MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS;
                this.musicStation.countMissPanelty++;
            }
            catch (Exception)
            {
                this.ForceExit(0);
                return;
            }

            if (!this.musicStation.musicPlayer.isPlaying)
            {
                this.ForceExit(this.myPlayer != null ? this.myPlayer.user_seq : 0);
                return;
            }

            if (this.musicStation.display_musicReady.gameObject.activeInHierarchy)
            {
                this.musicStation.display_musicReady.gameObject.SetActive(false);
            }
        }
        else
        {
            this.ForceExit(this.myPlayer != null ? this.myPlayer.user_seq : 0);
        }
    }
    #endregion
    
    #region 강제종료
    /// <summary>
    /// Acts only for seq 0, the local player's seq, or when there is no local player. Any other
    /// player's seq does nothing. Sends EXIT, then offers the lobby with a disconnect message.
    /// Exceptions are swallowed so an exit never throws back to the caller.
    /// </summary>
    public void ForceExit(long pUserSeq)
    {
        try
        {
            if (this.myPlayer == null || pUserSeq == 0 || pUserSeq == this.myPlayer.user_seq)
            {
                this.ExitProcess(true);
                this.DoMoveToSceneLOBBY(GameLib.NetTable.GetSystemTxt("ERROR_PVP_INGAME_NET_DISCONNECT"), false);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Leaves without sending EXIT and offers a return to the game room with a message that
    /// includes the nickname.
    /// </summary>
    public void ForceExit(string pNick)
    {
        try
        {
            string lMsg;

            this.ExitProcess( false );
            lMsg = string.Format(GameLib.NetTable.GetSystemTxt("ERROR_PVP_USER_LOADING_DISCONNECT_ROOM"), pNick);
            
            this.DoMoveToSceneLOBBY(lMsg, true);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Stops every coroutine on this behaviour, which ends the running state coroutine. It pauses
    /// music still playing, reports EXIT only when asked and the network is alive, and destroys
    /// every AvatarController object in the scene immediately.
    /// </summary>
    private void ExitProcess( bool pCallExitEnterPlayer )
    {
        base.StopAllCoroutines();

        if (this.musicStation != null && !this.musicStation.isPaused) 
        {
          this.musicStation.Pause();
        }

        if (this.netHandler != null)
        {
            if (this.netHandler.isNetAlive)
            {
                if (pCallExitEnterPlayer)
                {
                    this.netHandler.EnterPlayer((int)NET_PLAYER_STATE.EXIT, BaseStageForm<NetStageForm>.EnterTo.rankPT);
                }
            }
        }

        AvatarController[] lAvatarControllers = GameObject.FindObjectsOfType<AvatarController>();
        for (int i = 0; i < lAvatarControllers.Length; i++)
        {
            GameObject.DestroyImmediate(lAvatarControllers[i].gameObject);
        }
    }

    /// <summary>
    /// Navigation happens only from the alert's callback, on either button. No alert and no page
    /// change happen when UISceneController.Instance is null.
    /// </summary>
    private void DoMoveToSceneLOBBY(string pMsg, bool pMoveROOM)
    {
        if (UISceneController.Instance != null)
        {
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), pMsg, 32, "message_btn_confirm", "message_btn_cancel"), delegate(AlertBox.UserSelect pExit)
                                    {
                                        if (this.musicStation != null && this.musicStation.isPaused)
                                        {
                                            this.musicStation.Pause();
                                        }

                                        // Leaving for the lobby sets finish mode PVP_EXIT, and
                                        // returning to the room sets PVP_CLEAR.
                                        GameLib.DynamicEnvironment.SetFinishMode(!pMoveROOM ? GameMode.PVP_EXIT : GameMode.PVP_CLEAR);
                                        UISceneController.Instance.ChangePage((!pMoveROOM ? UISceneController.Page.MAIN_PAGE_LOBBY : UISceneController.Page.MAIN_PAGE_GAMEROOM), false, true, false);
                                    });
        }
    }

    /// <summary>
    /// Destroys the avatar objects held by the shared entry form's players and clears their
    /// references. It then drops exited players, or creates an empty player list when none exists.
    /// Exceptions are swallowed.
    /// </summary>
    void OnDestroy()
    {
        try
        {
            if (BaseStageForm<NetStageForm>.EnterTo != null)
            {
                if (BaseStageForm<NetStageForm>.EnterTo.players != null)
                {
                    for (int i = 0; i < BaseStageForm<NetStageForm>.EnterTo.players.Count; i++)
                    {
                        if (BaseStageForm<NetStageForm>.EnterTo.players[i].avatarController != null)
                        {
                            GameObject.DestroyImmediate(BaseStageForm<NetStageForm>.EnterTo.players[i].avatarController.gameObject);
                            BaseStageForm<NetStageForm>.EnterTo.players[i].avatarController = null;
                        }
                    }
                    // RemoveAll is repeated while GetExitPlayerIdx returns 0 or more.
                    while (BaseStageForm<NetStageForm>.EnterTo.GetExitPlayerIdx() > -1)
                    {
                        BaseStageForm<NetStageForm>.EnterTo.players.RemoveAll(user => user.state == NET_PLAYER_STATE.EXIT);
                    }
                }
                else
                {
                    BaseStageForm<NetStageForm>.EnterTo.players = new List<NetPlayer>();
                }
            }
        }
        catch (Exception)
        {
        }
    }
    #endregion

    /// <summary>
    /// Assigns the measure offsets used by OnMusicStation_UpdateMadi and the timing values.
    /// TIME_VOTE, 10, is what STATE_VOTE passes to SHOW_DO_VOTEMSG.
    /// </summary>
    static ClubStage()
    {
        FINISH_MADI_PRTIME = 16;
        READY_MADI_PARTHNER_SELECT = 17;
        CHNAGE_MADI_PARTNER_SELECT = 18;
        BEGIN_MADI_PARTHNER_SELECT = 19;
        FINISH_MADI_PARTHNER_SELECT = 25;
        BEGIN_MADI_DANCE = 26;

        TIME_OUT = 30;
        TIME_VOTE = 10f;
    }
    public static readonly float
        TIME_OUT,
        TIME_VOTE;
}
