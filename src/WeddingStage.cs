/*
 * Runs one two-player wedding dance round as a chain of state coroutines, from setup through
 * validation, intro, a synchronized start, music play, score exchange and the result screen. Each
 * STATE_ coroutine does its work and then idles each frame until currentState moves on, so the
 * order of SetState calls drives the whole flow. Music-station callbacks, network receive handlers
 * and the score calculator feed events back into these coroutines through flags such as
 * _isBeginRecive and isRecivedResult. The UI, avatar, score and setup components are created
 * lazily on the same GameObject and shared by every state.
 */
using System.Net.Sockets;
using GameLib;
using static GameLib.NetData;

using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using System;

public class WeddingStage : MultiStageBase
{
    /// <summary>
    /// Values are cast to int and passed to PlaySFX, so their order must match the sound list the
    /// base class plays from.
    /// </summary>
    public enum STAGE_SFX
    {
        wedding_intro,
        synchro_perfect,
        wedding_result_phototime,
        ingame_result_lose,
        wedding_misson_success
    }

    private Wedding_NetHandler _castNetHandler = null;
    /// <summary>
    /// Casts baseNetHandle once and caches it; an explicit cast throws if the handler is of another
    /// type.
    /// </summary>
    public Wedding_NetHandler netHandler
    {
        get
        {
            if (_castNetHandler == null)
                _castNetHandler = (Wedding_NetHandler)baseNetHandle;
            return _castNetHandler;
        }
    }

    private WeddingInit _prepare = null;
    /// <summary>
    /// Returns the WeddingInit on this GameObject, adding one on first use, so every caller shares
    /// a single instance.
    /// </summary>
    public WeddingInit prepare
    {
        get
        {
            if (_prepare == null)
            {
                _prepare = gameObject.GetComponent<WeddingInit>();
                if (_prepare == null)
                    _prepare = gameObject.AddComponent<WeddingInit>();
            }
            return _prepare;
        }
    }

    private WeddingUI _uiMrg = null;
    /// <summary>
    /// Same get-or-add pattern as prepare; the cached WeddingUI is what every state and callback
    /// talks to.
    /// </summary>
    public WeddingUI uiCtrl
    {
        get
        {
            if (_uiMrg == null)
            {
                _uiMrg = gameObject.GetComponent<WeddingUI>();
                if (_uiMrg == null)
                    _uiMrg = gameObject.AddComponent<WeddingUI>();
            }

            return _uiMrg;
        }
    }

    private WeddingScoreCalculator _scoreCal = null;
    /// <summary>
    /// Get-or-add WeddingScoreCalculator; DoPlayMusic subscribes to its onResultCalUserScore event.
    /// </summary>
    public WeddingScoreCalculator scoreCal
    {
        get
        {
            if (_scoreCal == null)
            {
                _scoreCal = gameObject.GetComponent<WeddingScoreCalculator>();
                if (_scoreCal == null)
                    _scoreCal = gameObject.AddComponent<WeddingScoreCalculator>();
            }
            return _scoreCal;
        }
    }

    private WeddingAvatarMgr _avatarMgr = null;
    /// <summary>
    /// Get-or-add WeddingAvatarMgr, used for dance, finish effects and result motions.
    /// </summary>
    public WeddingAvatarMgr avatarCtrl
    {
        get
        {
            if (_avatarMgr == null)
            {
                _avatarMgr = gameObject.GetComponent<WeddingAvatarMgr>();
                if (_avatarMgr == null)
                    _avatarMgr = gameObject.AddComponent<WeddingAvatarMgr>();
            }
            return _avatarMgr;
        }
    }

    /// <summary>
    /// Absolute deadline in realtimeSinceStartup seconds; STATE_READY uses it as the last point a
    /// non-master client waits for the begin signal.
    /// </summary>
    float LAST_TIMEOUT_PT = 0f;

    /// <summary>
    /// The deadline is set before the base init runs, so the 40 seconds include all loading time;
    /// e.g. entering at 100s gives a deadline of 140s.
    /// </summary>
    protected override IEnumerator STATE_INIT()
    {
        LAST_TIMEOUT_PT = UnityEngine.Time.realtimeSinceStartup + 40f;
        yield return StartCoroutine(base.STATE_INIT());

        // Components get the stage reference first, then prepare.Ready receives HideUI as a
        // callback to use during setup.
        uiCtrl.Ready(this);
        avatarCtrl.Ready(this);
        scoreCal.Ready(this);

        yield return StartCoroutine(prepare.Ready(this, uiCtrl.gameObject, uiCtrl.HideUI, "Editor"));

        while (currentState == MULTI_STATE.INIT)
            yield return WaitSecond.EndOfFrame;
    }
    /// <summary>
    /// Wires the music station callbacks into this stage and the score calculator, then sets up
    /// dance picking from the track's finish and step totals before waiting for players.
    /// </summary>
    protected IEnumerator STATE_WAIT()
    {
        prepare.InitEnvironment(uiCtrl);
        prepare.InitMusicStation(this, randomIndexer, OnMusicStation_State, null, OnMusicStation_BeginChabo, OnMusicStation_EndChabo, scoreCal.OnMusicStation_ResultTempo);
        prepare.InitPickDance(musicStation.musicInfo.totalFinish, musicStation.musicInfo.totalChabo, this, randomIndexer);
        prepare.InitDance(this);

        yield return StartCoroutine(prepare.WaitPlayer(this));

        while (currentState == MULTI_STATE.WAIT)
            yield return WaitSecond.EndOfFrame;
    }

    /// <summary>
    /// Checks the room before building anything, and force-exits when the pairing is not usable.
    /// </summary>
    protected IEnumerator STATE_ALLOC()
    {
        FirebaseLogEvnet.Instance.FirebaseLogEvent("IN_GAME", "GAMEMODE", DynamicEnvironment.SyncPrevPvpMode.ToString());

        bool isValidate = true;
        // A null or exited player fails the check; so does any room not holding exactly two
        // players unless this client is an observer.
        for (int j = 0; j < inPlayers.Count; j++)
        {
            if (inPlayers[j] == null || inPlayers[j].state == NET_PLAYER_STATE.EXIT || (inPlayers.Count != 2 && !myPlayer.isObserver))
            {
                isValidate = false;
                break;
            }
        }

        if (inPlayers.Count == 0)
            isValidate = false;

        // Even for observers the first two players must exist, have avatars and share the same
        // couple_lvl; e.g. levels 3 and 4 fail and lead to ForceExit(0L).
        if (inPlayers.Count < 2
            || inPlayers[0].avatarController == null || inPlayers[0].avatarController.avatarBase == null
            || inPlayers[1].avatarController == null || inPlayers[1].avatarController.avatarBase == null
            || inPlayers[0].avatarController.avatarBase.couple_lvl != inPlayers[1].avatarController.avatarBase.couple_lvl)
            isValidate = false;

        if (!isValidate)
        {
            ForceExit(0L);
        }
        else
        {
            // When the room allows observers, a playing client sends the player info through the
            // observer component before avatars are placed.
            if (multiStageForm.isAllowObserver && !myPlayer.isObserver)
                yield return StartCoroutine(observer.SET_PLAYER_INFO(inPlayers));

            prepare.InitAvatars(this, avatarCtrl, ownArrow);
            prepare.InitAvatarPosition(avatarCtrl, inPlayers);

            if (UISceneController.Instance.compSynScene != null)
                UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(1f);

            // Mission parameters come from the first player's couple_lvl, which the check above
            // made equal to the second player's.
            uiCtrl.InitMissionParam(inPlayers[0].avatarController.avatarBase.couple_lvl);

            uiCtrl.SetToggle();
            uiCtrl.ActivateStageBackBtn(false);
            yield return StartCoroutine(uiCtrl.InitUI());

            // The loading scene is deleted only after InitUI finishes, so the player never sees a
            // half-built stage.
            if (UISceneController.Instance.compSynScene != null)
                UISceneController.Instance.compSynScene.Delete();

            SetState(MULTI_STATE.SHOW_FX);
        }

        while (currentState == MULTI_STATE.ALLOC)
            yield return WaitSecond.EndOfFrame;
    }
    /// <summary>
    /// Plays the photo-time sound and a five-second camera dance, then the track info, then moves
    /// to READY.
    /// </summary>
    protected IEnumerator STATE_SHOW_FX()
    {
        PlaySFX((int)STAGE_SFX.wedding_result_phototime);

        uiCtrl.GetStageCam.StartDance();
        yield return WaitSecond.Get(5f);

        uiCtrl.GetStageCam.EndDance();
        yield return StartCoroutine(musicStation.ShowMusicInfo());

        SetState(MULTI_STATE.READY);

        while (currentState == MULTI_STATE.SHOW_FX)
            yield return WaitSecond.EndOfFrame;
    }
    /// <summary>
    /// Starts music in sync: observers request sync info, the master broadcasts the begin signal,
    /// and other players wait for it.
    /// </summary>
    protected IEnumerator STATE_READY()
    {
        if (myPlayer.isObserver)
        {
            yield return StartCoroutine(observer.REQ_SYNC_INFO());
        }
        else if (myPlayer.isMaster)
        {
            // The master waits 2 seconds, then calls SetBeginGame every 0.1s for 1.5s (about 15
            // sends) before starting its own music.
            yield return WaitSecond.Get(2f);

            float refreshServerpt = UnityEngine.Time.realtimeSinceStartup;

            while (UnityEngine.Time.realtimeSinceStartup - refreshServerpt < 1.5f)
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
            // Polls every 0.01s for up to 8 seconds; a received begin signal only starts the music
            // once at least 3.5 seconds have passed, so the client starts no earlier than that.
            float sttime = UnityEngine.Time.realtimeSinceStartup;

            while (UnityEngine.Time.realtimeSinceStartup - sttime < 8f)
            {
                yield return WaitSecond.Get(0.01f);

                if (_isBeginRecive == true && UnityEngine.Time.realtimeSinceStartup - sttime >= 3.5f)
                {
                    SetState(MULTI_STATE.BEGIN_MUSIC);
                    yield break;
                }
            }

            // With no begin signal, a dead connection force-exits. A live connection waits for it
            // until the deadline, then starts the music anyway.
            if (_isBeginRecive == false)
            {
                if (netHandler.isNetAlive)
                {
                    // Once the 40-second deadline from STATE_INIT has passed, the music starts
                    // without a signal.
                    if (LAST_TIMEOUT_PT < UnityEngine.Time.realtimeSinceStartup)
                    {
                        SetState(MULTI_STATE.BEGIN_MUSIC);
                        yield break;
                    }

                    // Otherwise it keeps polling until the signal arrives or the deadline passes,
                    // then falls through to BEGIN_MUSIC.
                    while (!_isBeginRecive && LAST_TIMEOUT_PT >= UnityEngine.Time.realtimeSinceStartup)
                        yield return WaitSecond.Get(0.01f);
                }
                else
                {
                    ForceExit(0L);

                    while (currentState == MULTI_STATE.READY)
                        yield return WaitSecond.EndOfFrame;
                    yield break;
                }
            }

            SetState(MULTI_STATE.BEGIN_MUSIC);
        }

        while (currentState == MULTI_STATE.READY)
            yield return WaitSecond.EndOfFrame;
    }
    /// <summary>
    /// Shows the UI, enables the back button and starts playback on its own coroutine so this state
    /// can keep idling.
    /// </summary>
    protected IEnumerator STATE_BEGIN_MUSIC()
    {
        uiCtrl.ShowUI();
        uiCtrl.ActivateStageBackBtn(true);
        StartCoroutine(DoPlayMusic());

        while (currentState == MULTI_STATE.BEGIN_MUSIC)
            yield return WaitSecond.EndOfFrame;
    }
    /// <summary>
    /// Hooks score results to network broadcasting, plays the track, and enters ENDING once both
    /// the station and its player stop.
    /// </summary>
    IEnumerator DoPlayMusic()
    {
        scoreCal.onResultCalUserScore += OnResultCompleteCalUserScore;
        musicStation.PlayMusic(CrownHelper.CrownType.d);

        while (musicStation.isPlaying)
            yield return WaitSecond.EndOfFrame;

        while (musicStation.musicPlayer.isPlaying)
            yield return WaitSecond.EndOfFrame;

        // The comparison relies on MULTI_STATE order, so a state already at or past ENDING is not
        // pushed back.
        if (currentState < MULTI_STATE.ENDING)
            SetState(MULTI_STATE.ENDING);
    }
    /// <summary>
    /// Stops the player and raises DISPLAYING_MUSIC_END through the station callback, which ends
    /// the wait loops in DoPlayMusic.
    /// </summary>
    public void OnClearWplp()
    {
        musicStation.musicPlayer.Stop();
        musicStation.stateCallback.Invoke(MusicStation.MUSICSTATION_STATE.DISPLAYING_MUSIC_END);
    }

    /// <summary>
    /// Clears dance animations and hides the UI; observers then leave for the room page, while
    /// players report the result until the server answers.
    /// </summary>
    private IEnumerator STATE_ENDING()
    {
        avatarCtrl.finishShow.SetActive(false);
        yield return StartCoroutine(avatarCtrl.DELETE_ANIMS());

        uiCtrl.HideUI();
        yield return WaitSecond.Get(1f);

        if (myPlayer.isObserver)
        {
            if (UISceneController.Instance.compSynScene != null)
                UISceneController.Instance.compSynScene.Delete();

            yield return StartCoroutine(observer.SHOW_MOVE_ROOM());

            // Every AvatarController in the scene is destroyed before the page change.
            var avatarControllers = FindObjectsOfType<AvatarController>();
            for (int i = 0; i < avatarControllers.Length; i++)
                DestroyImmediate(avatarControllers[i].gameObject);

            UnityEngine.Time.timeScale = 1f;
            GameLib.DynamicEnvironment.SetFinishMode(UIHelper.GameMode.PVP_CLEAR);

            UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_GAMEROOM, false, true, false);
        }
        else
        {
            // Start of the 15-second window for getting a result from the server.
            float loopCheckTerm = UnityEngine.Time.realtimeSinceStartup;

            while (isRecivedResult == false)
            {
                // After 15 seconds without a result, the client force-exits by its nickname when
                // the avatar data exists, otherwise with 0L.
                if (UnityEngine.Time.realtimeSinceStartup - loopCheckTerm > 15f)
                {
                    if (myPlayer != null && myPlayer.avatarController != null && myPlayer.avatarController.avatarBase != null)
                        ForceExit(myPlayer.avatarController.avatarBase.GetNickname());
                    else
                        ForceExit(0L);

                    while (currentState == MULTI_STATE.ENDING)
                        yield return WaitSecond.EndOfFrame;

                    continue;
                }

                long totalScore = 0;
                long[] bufferUsers;
                int[] bufferScores;

                // At most two players are reported; e.g. scores 1200 and 800 give arrays of length
                // 2 and totalScore 2000.
                int calMaxCnt = Mathf.Min(inPlayers.Count, 2);
                bufferUsers = new long[calMaxCnt];
                bufferScores = new int[calMaxCnt];
                for (int i = 0; i < calMaxCnt; i++)
                {
                    bufferUsers[i] = inPlayers[i].user_seq;
                    bufferScores[i] = inPlayers[i].score.RawValue;
                    totalScore += inPlayers[i].score.RawValue;
                }

                int countPairFind = 0;
                // Counts steps from 1 to currentCHABO on which exactly two players' judgeResults
                // hold PERFECT; indexes past a player's array are skipped.
                for (int i = 1; i <= musicStation.currentCHABO; i++)
                {
                    int pairCheckSum = 0;
                    int temp = i % 2;
                    bool pair = true;
                    if (temp == 0)
                        pair = false;
                    else if (temp == 1)
                        pair = false;

                    if (pair)
                        continue;

                    for (int j = 0; j < inPlayers.Count; j++)
                    {
                        if (i < inPlayers[j].judgeResults.Length && inPlayers[j].judgeResults[i] == (int)MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT)
                            pairCheckSum++;
                    }

                    if (pairCheckSum == 2)
                        countPairFind++;
                }

                // The result is sent again every 0.5s until OnReciveGameResult sets
                // isRecivedResult.
                netHandler.SetGameResult(musicStation.maxComboPerfect, musicStation.countPerfect, musicStation.countGreat, musicStation.countCool, musicStation.countBad, musicStation.countMiss, bufferUsers.Length, bufferUsers, bufferScores, totalScore, countPairFind);
                yield return WaitSecond.Get(0.5f);
            }
        }

        while (currentState == MULTI_STATE.ENDING)
            yield return WaitSecond.EndOfFrame;
    }

    /// <summary>
    /// Logs the result event and idles while SHOW_RESULT plays the result screen.
    /// </summary>
    protected IEnumerator STATE_GAME_RESULT()
    {
        FirebaseLogEvnet.Instance.FirebaseLogEvent("RESULT", "GAMEMODE", DynamicEnvironment.SyncPrevPvpMode.ToString());

        while (currentState == MULTI_STATE.GAME_RESULT)
            yield return WaitSecond.EndOfFrame;
    }

    /// <summary>
    /// Maps music station phases to UI and avatar reactions: intro logo, start timer, and finish
    /// message and effect on and off.
    /// </summary>
    private void OnMusicStation_State(MusicStation.MUSICSTATION_STATE pState)
    {
        switch (pState)
        {
            case MusicStation.MUSICSTATION_STATE.DISPLAYING_MUSIC_INFO:
                {
                    StartCoroutine(uiCtrl.SHOW_INTROLOGO());
                    break;
                }
            case MusicStation.MUSICSTATION_STATE.DISPLAYING_MUSIC_READY:
                {
                    StartCoroutine(uiCtrl.BEGIN_MUSICTIMER());
                    break;
                }
            case MusicStation.MUSICSTATION_STATE.FINISH_START:
                {
                    StartCoroutine(SHOW_FINISH_MSG());
                    avatarCtrl.SHOW_FINISH_FX(true);
                    break;
                }
            case MusicStation.MUSICSTATION_STATE.FINISH_END:
                {
                    avatarCtrl.SHOW_FINISH_FX(false);
                    break;
                }
        }
    }
    /// <summary>
    /// For observers the miss penalty is set to 1 at the start of each step.
    /// </summary>
    private void OnMusicStation_BeginChabo(int pLev, int pCurrentChabo, int pTotalChabo, bool pIsFinish)
    {
        if (myPlayer.isObserver)
            musicStation.countMissPanelty = 1;
    }
    /// <summary>
    /// Each finished step triggers the avatar dance for its judge result.
    /// </summary>
    private void OnMusicStation_EndChabo(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, int pLevel, int pCurrentChabo, bool pIsFinish)
    {
        StartCoroutine(avatarCtrl.DO_DANCE(pResultJudge, pCurrentChabo, pIsFinish));
    }

    /// <summary>
    /// Sets isRecivedResult first, so the reporting loop in STATE_ENDING stops even when the result
    /// is null and the client force-exits.
    /// </summary>
    public void OnReciveGameResult(Wedding_NetHandler.WeddingResult pResult)
    {
        isRecivedResult = true;

        if (pResult == null)
        {
            ForceExit(0L);
            return;
        }

        if (myPlayer.isObserver)
            return;

        var inPlayer = new List<NetPlayer>();

        try
        {
            // The result screen starts only once; repeated packets arriving in GAME_RESULT do
            // nothing.
            if (currentState != MULTI_STATE.GAME_RESULT)
            {
                SetState(MULTI_STATE.GAME_RESULT);
                // The clear flags are set only for a result of 1 in the matching mode: IsClearWp
                // for WEDDING and IsClearLp for LOVE_PARTY.
                GameLib.DynamicEnvironment.IsClearWp = BaseStageForm<NetStageForm>.EnterTo.stageMode == NetStageForm.STAGE_MODE.WEDDING && pResult.result == 1;
                GameLib.DynamicEnvironment.IsClearLp = BaseStageForm<NetStageForm>.EnterTo.stageMode == NetStageForm.STAGE_MODE.LOVE_PARTY && pResult.result == 1;
                StartCoroutine(SHOW_RESULT(pResult, inPlayer.ToArray()));
            }
        }
        catch (Exception)
        {
            ForceExit(0L);
        }
    }
    /// <summary>
    /// Plays the result motion, then for a success loads observer friend info and shows the photo
    /// scene; for a failure shows the lose camera and sound.
    /// </summary>
    private IEnumerator SHOW_RESULT(Wedding_NetHandler.WeddingResult pResult, NetPlayer[] pNetPlayers)
    {
        var result = (pResult.result == 1);
        var seqRand = (int)pResult.randSeed;

        yield return StartCoroutine(avatarCtrl.RESULT_MOTION(result));

        if (result)
        {
            bool bReqComplete = false;
            var errorCode = NetManager.ErrorCode.CLEAR;
            var friendList = new List<Friend>();

            UISceneController.Instance.UDPLoader(true);
            // The loader stays up until the callback runs; on an error friendList stays empty and
            // the error code is passed on to CLEAR_AVATAR_INIT.
            NetManager.FriendsInqueryInformation(pResult.observerSeqs,
                (NetManager.ErrorCode pError, List<Friend> resultList) =>
                {
                    UISceneController.Instance.UDPLoader(false);

                    if (pError == NetManager.ErrorCode.CLEAR)
                        friendList = resultList;

                    bReqComplete = true;
                    errorCode = pError;
                });

            // Blocks the result sequence until the friend request completes.
            while (bReqComplete == false)
                yield return WaitSecond.EndOfFrame;

            for (int i = 0; i < inPlayers.Count; i++)
            {
                if (inPlayers[i] == null)
                    continue;

                if (inPlayers[i].avatarController == null || inPlayers[i].avatarController.avatarCanvas == null)
                    continue;

                inPlayers[i].avatarController.HideProfile();
                inPlayers[i].avatarController.avatarProps.HideCircle();
            }

            uiCtrl.GetStageCam.ShowWeddingSuccess();
            PlaySFX((int)STAGE_SFX.wedding_result_phototime);

            avatarCtrl.CLEAR_AVATAR_INIT(errorCode == NetManager.ErrorCode.CLEAR, seqRand % 3, inPlayers, friendList);
        }
        else
        {
            uiCtrl.GetStageCam.StartPVPResult();
            PlaySFX((int)STAGE_SFX.ingame_result_lose);
        }

        // The player's own arrow stays visible only after a failure.
        if (ownArrow != null)
            ownArrow.gameObject.SetActive(!result);

        var myNickforAni = String.Empty;
        var opNickforAni = String.Empty;

        // Nicknames are filled only when exactly two players remain, otherwise both stay empty.
        if (inPlayers.Count == 2)
        {
            myNickforAni = inPlayers[0].GetNick;
            opNickforAni = inPlayers[1].GetNick;
        }

        // WEDDING picks from 3 result variants, other modes from 5; e.g. seed 7 gives (7%3)+1 = 2
        // in WEDDING, and (7%5)+1 = 3 for the second index.
        var cnt = 5;
        if (BaseStageForm<NetStageForm>.EnterTo.stageMode == NetStageForm.STAGE_MODE.WEDDING)
            cnt = 3;

        uiCtrl.ShowResultUI(result, (seqRand % cnt) + 1, (seqRand % 5) + 1, myNickforAni, opNickforAni);
    }

    /// <summary>
    /// Sends the same score packet twice on consecutive frames, then the do loop exits through
    /// break.
    /// </summary>
    private IEnumerator SEND_RESULT_SCORE(int pScore, bool pIsSuccess, int pLatestJudge, int pCombo, int pPetState, int pCurrentChabo, bool pisBomb)
    {
        int HOP_COUNT = 2;
        int hopCnt = 0;
        do
        {
            while (hopCnt++ < HOP_COUNT)
            {
                netHandler.BroadCastScore(pScore, pIsSuccess, pLatestJudge, pCombo, pPetState, pCurrentChabo, pisBomb);
                yield return 0; //1 frame양보함
            }

            break;
        }
        while (true);
    }

    /// <summary>
    /// The local score goes to the peers and is also applied to myPlayer at once, with its own
    /// endpoint.
    /// </summary>
    private void OnResultCompleteCalUserScore(int pScore, bool pIsSuccess, int pLatestJudge, int pCombo, int pPetState, int pCurrentChabo, bool pisBomb)
    {
        StartCoroutine(SEND_RESULT_SCORE(pScore, pIsSuccess, pLatestJudge, pCombo, pPetState, pCurrentChabo, pisBomb));
        OnUpdateUserScore(myPlayer.user_seq, pScore, pIsSuccess, pLatestJudge, pCombo, pPetState, pCurrentChabo, pisBomb, myPlayer.ep);
    }
    /// <summary>
    /// Applies one score update to a player and refreshes the team total; the do/while(false) lets
    /// the guard leave with break.
    /// </summary>
    private void OnUpdateUserScore(long pUserSeq, int pScore, bool pIsSuccess, int pLatestJudge, int pCombo, int pPetState, int pCurrentChabo, bool pisBomb, IPEndPoint pIPEndPoint)
    {
        do
        {
            NetPlayer _user = GetPlayer(pUserSeq);
            // Nothing is updated while the user is unknown or the state is below BEGIN_MUSIC.
            if (_user == null || currentState < MULTI_STATE.BEGIN_MUSIC)
                break;

            // An exited player keeps its last score and judge, but its endpoint and judge effect
            // are still updated.
            if (_user.state != NET_PLAYER_STATE.EXIT)
            {
                _user.score.RawValue = pScore;
                // The success flag is stored as LOAD_COMPLETE or LOAD_FAIL in the player state.
                _user.state = (pIsSuccess == false) ? NET_PLAYER_STATE.LOAD_FAIL : NET_PLAYER_STATE.LOAD_COMPLETE;
                _user.latestJudge = pLatestJudge;
                _user.currentChabo = pCurrentChabo;
                _user.combo = pCombo;
                _user.petState = pPetState;

                // The judge is recorded only when pCurrentChabo is inside judgeResults, which is
                // the array the pair count in STATE_ENDING reads.
                if (_user.judgeResults.Length > pCurrentChabo)
                    _user.judgeResults[pCurrentChabo] = pLatestJudge;
            }
            _user.ep = pIPEndPoint;
            ShowJudgeFx(_user, pisBomb);
            // The total sums every non-null player in the room, including exited ones.
            int totalScore = 0;
            for (int i = 0; i < inPlayers.Count; i++)
            {
                if (inPlayers[i] == null)
                    continue;

                totalScore += inPlayers[i].score.RawValue;
            }

            uiCtrl.UPDATE_SCORE_USER(totalScore);
        }
        while (false);
    }

    /// <summary>
    /// Shows judge effects over other players' avatars; the local avatar and avatars without an
    /// entry in avatar_eff_judge_dic are skipped.
    /// </summary>
    void ShowJudgeFx(NetPlayer pUser, bool pisBomb)
    {
        if (pUser.avatarController.isMyAvatar)
            return;

        if (avatar_eff_judge_dic.ContainsKey(pUser.avatarController) == false)
            return;

        // The same int is cast to both enums, so JUDGE_INDEX must keep the numeric values of
        // MUSICSTATION_TOUCH_TEMPO_JUDGE.
        var result = (MUSICSTATION_TOUCH_TEMPO_JUDGE)pUser.latestJudge;
        var index = (Avatar_Judge_Effect.JUDGE_INDEX)pUser.latestJudge;

        switch (result)
        {
            case MUSICSTATION_TOUCH_TEMPO_JUDGE.NONE:
                break;
            case MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT:
                {
                    // A PERFECT with a combo above 1 also shows the combo count.
                    if (pUser.combo > 1)
                        avatar_eff_judge_dic[pUser.avatarController].Show(index, pUser.combo, pisBomb);
                    else
                        avatar_eff_judge_dic[pUser.avatarController].Show(index, pisBomb);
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
            default:
                break;
        }
    }

    public void SetBeginGame()
    {
        netHandler.BeginGame();
    }
    /// <summary>
    /// Only sets the flag; STATE_READY polls it to start the music.
    /// </summary>
    public void OnReciveBeginGame()
    {
        _isBeginRecive = true;
    }

    public override void OnReciveEnterPlayer(long[] user_seqs, IPEndPoint[] ipEndPoints, int[] states, bool pLoadingComplete, int pFailCnt, long[] pFailUser)
    {
        base.OnReciveEnterPlayer(user_seqs, ipEndPoints, states, pLoadingComplete, pFailCnt, pFailUser);
    }
    /// <summary>
    /// An echo of this client's own judge only refreshes its endpoint, since the local score was
    /// already applied in OnResultCompleteCalUserScore.
    /// </summary>
    public void OnReciveP2PJudge(long pUserSeq, int pScore, bool pIsSuccess, int pLatestJudge, int pCombo, int pPetState, int pCurrentChabo, bool pisBomb, IPEndPoint pIPEndPoint)
    {
        if (pUserSeq == myPlayer.user_seq)
        {
            myPlayer.ep = pIPEndPoint;
            return;
        }

        OnUpdateUserScore(pUserSeq, pScore, pIsSuccess, pLatestJudge, pCombo, pPetState, pCurrentChabo, pisBomb, pIPEndPoint);
    }

    /// <summary>
    /// Hands forced cleanup of dance animations to the avatar manager.
    /// </summary>
    protected override void ENFORCE_DELETE_ANIM()
    {
        if (avatarCtrl != null)
            avatarCtrl.ENFORCE_DELETE_ANIMS();
    }
}
