/*
 * Runs observer mode, where a client joins a multiplayer stage already in progress and rebuilds
 * its state from data that the players write into numbered room slots. Playing clients publish
 * each player's record (SET_PLAYER_INFO) and a per-mode progress snapshot (SendSyncInfomation) by
 * writing the same value several times. The observer polls those slots (REQ_PLAYER_INFO,
 * REQ_SYNC_INFO). Replies come back through OnReciverSlotResult, which tells player records from
 * snapshots by the stage state. Received players are turned into avatars, and when the music
 * station reports it is ready, the stored snapshot is applied to music time, scores and positions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ObserverMode : MonoBehaviour
{
    /// <summary>
    /// Room slot that carries the game-progress snapshot. Player records use 1 + slot instead, so
    /// they stay clear of this slot while slot is below 7.
    /// </summary>
    public static readonly int SET_TIMESLOT_IDX = 8;
    /// <summary>
    /// Used as a repeat count for writes to the room slots, not as an index bound.
    /// </summary>
    public static readonly int MAX_SLOT_IDX = 6;
    /// <summary>
    /// Prefix on a snapshot payload; the receiver splits on it and parses element 1 as JSON.
    /// </summary>
    public static readonly string SERIAL_SYNC_KEY = "SYNC";
    /// <summary>
    /// Prefix on a player record, followed by "crewGroup|crewId|json".
    /// </summary>
    public static readonly string SERIAL_AVATAR_KEY = "SERIAL";

    public MultiStageBase stage;

    public GameObject container;

    public Text ment;

    public Button btnObserverExit;

    [SerializeField]
    private List<GameLib.NetPlayer> _observerList;

    /// <summary>
    /// Player records received by this observer, unique by seq; REQ_PLAYER_INFO stops polling when
    /// its count equals the number of players it still needs.
    /// </summary>
    private List<SerialPLAYER> _reciveSerialPlayer;

    /// <summary>
    /// Set by SetGameSyncInfo and read by REQ_SYNC_INFO to end its polling loop.
    /// </summary>
    private bool _isSyncComplete;

    #region container
    /// <summary>
    /// Snapshot structs filled by SetGameSyncInfo for the current mode and read later by
    /// OnReciverMusicstation_State; any that were not received remain null.
    /// </summary>
    private WeddingPartyStruct wplpStruct = null;
    private BattlePartyStruct battlePartyStruct = null;
    private ModeStruct baseStruct = null;
    #endregion

    /// <summary>
    /// Resets every observer list, snapshot and flag, so it has to run before any of the request
    /// coroutines start.
    /// </summary>
    public void Init(MultiStageBase pStage)
    {
        _observerList = new List<GameLib.NetPlayer>();
        _reciveSerialPlayer = new List<SerialPLAYER>();

        stage = pStage;
        battlePartyStruct = null;
        wplpStruct = null;
        baseStruct = null;
        _isSyncComplete = false;

        // False when no entry form exists, so ordinary players never see the exit button.
        bool _active = BaseStageForm<NetStageForm>.EnterTo != null ? BaseStageForm<NetStageForm>.EnterTo.isObserverMode : false;
    
        btnObserverExit.gameObject.SetActive(_active);

        container.SetActive(false);
        if (_active)
        {
            // Clears old listeners first so that calling Init again does not stack several exit
            // handlers on the button.
            btnObserverExit.onClick.RemoveAllListeners();
            btnObserverExit.onClick.AddListener(() => { stage.ForceExitObserver(); });
        }       
    }

    public void AddObserver(GameLib.NetPlayer pObserver)
    {
        _observerList.Add(pObserver);
    }

    public void RemoveObserver(GameLib.NetPlayer pObserver)
    {
        _observerList.Remove(pObserver);
    }

    public List<GameLib.NetPlayer> GetObservers()
    {
        return _observerList;
    }

    /// <summary>
    /// Linear search through the observers; returns the first one with a matching user_seq, or
    /// null.
    /// </summary>
    public GameLib.NetPlayer GetPlayer(long pUserSeq)
    {
        for (int i = 0; i < _observerList.Count; ++i)
        {
            if (_observerList[i].user_seq == pUserSeq)
                return _observerList[i];
        }

        return null;
    }

#region Status1, Init A State
    /// <summary>
    /// Runs on a playing client. For each player it writes one record to slot 1 + slot, six times
    /// 0.05 s apart, and then waits a frame before the next player. With crew group 3 and crew id
    /// 12, the payload reads "SERIAL3|12|" followed by the JSON.
    /// </summary>
    public IEnumerator SET_PLAYER_INFO(List<GameLib.NetPlayer> pInPlayer, int pCrewGroup = 0, int pCrewId = 0)
    {
        int _set = 0;
        for (int i = 0; i < pInPlayer.Count; ++i)
        {
            SerialPLAYER _player = new SerialPLAYER();
            _player.seq = pInPlayer[i].user_seq;
            _player.slot = pInPlayer[i].slot;
            // The group enum is sent as an int; INTERPOLATE_SPWAN_AVATAR casts it back.
            _player.group = (int)pInPlayer[i].group;
            _player.master = pInPlayer[i].isMaster;
            _set = 1 + _player.slot;

            string _serialJson = SERIAL_AVATAR_KEY + pCrewGroup + "|" + pCrewId + "|" + NJson.Encode(_player);

            for (int retry_idx = 0; retry_idx < MAX_SLOT_IDX; ++retry_idx)
            {
                stage.SetServerData(_set, _serialJson);

                yield return WaitSecond.Get(0.05f);
            }

            yield return WaitSecond.EndOfFrame;
        }
    }

    /// <summary>
    /// 룸의 모든 유저 정보를 요청한다. 각 유저마다 최대 3번 까지 요청한다.
    /// </summary>
    public IEnumerator REQ_PLAYER_INFO()
    {
        ment.text = GameLib.NetTable.GetUITxt("watch_guide1");
        container.SetActive(true);

        // _reqCount is the capacity minus the players already present on the stage (user_seq >
        // -1). A wedding room has capacity 2, so with one player already present only 1 record is
        // needed, and none leaves the loop and goes straight to ALLOC.
        int _maxCount = GetMaxUserCnt();
        List<GameLib.NetPlayer> _onboardInplayers = BaseStageForm<NetStageForm>.EnterTo.GetNotObserverPlayerList();

        int _reqCount = _maxCount;
        for (int i = 0; i < stage.inPlayers.Count; ++i)
        {
            if (stage.inPlayers[i].user_seq > -1)
                _reqCount--;
        }

        if (_reqCount > 0)
        {
            // Ends only when the received count equals _reqCount exactly. Replies arrive
            // asynchronously through OnReciverSlotResult, so each pass simply polls again.
            while (_reciveSerialPlayer.Count != _reqCount)
            {
                for (int i = 0; i < _onboardInplayers.Count; ++i)
                {
                    int _idx = 1 + _onboardInplayers[i].slot;

                    SerialPLAYER _findedPlayer = null;
                    // Records are matched by slot here, although OnReciveSerialPlayer removes
                    // duplicates by seq.
                    for (int x = 0; x < _reciveSerialPlayer.Count; ++x)
                    {
                        if (_reciveSerialPlayer[x].slot == _onboardInplayers[i].slot)
                        {
                            _findedPlayer = _reciveSerialPlayer[x];
                            break;
                        }
                    }

                    // A player still missing gets three reads of its slot, one frame apart. Every
                    // player, found or not, then costs a 0.1 s wait per pass.
                    if (_findedPlayer == null)
                    {
                        int _tryCnt = 0;
                        while (_tryCnt < 3)
                        {
                            /// 인덱스(Slot Index) 1부터 시작 
                            stage.GetServerData(_idx);
                            yield return WaitSecond.EndOfFrame;

                            ++_tryCnt;
                        }
                    }

                    yield return WaitSecond.Get(0.1f);
                }

                yield return WaitSecond.EndOfFrame;
            }

            // Started as its own coroutine, so this coroutine ends after one more frame without
            // waiting for the avatars.
            StartCoroutine(INTERPOLATE_SPWAN_AVATAR());
        }  
        else
        {
            stage.ENFORCE_MOVE_STATE_OBSERVER(MultiStageBase.MULTI_STATE.ALLOC);
        }

        yield return WaitSecond.EndOfFrame;
    }

    /// <summary>
    /// 최대 수용 가능한 플레이어 수 계산
    /// </summary>
    private int GetMaxUserCnt()
    {
        int _count = 0;
        switch(BaseStageForm<NetStageForm>.EnterTo.stageMode)
        {
            case NetStageForm.STAGE_MODE.WEDDING:
            case NetStageForm.STAGE_MODE.LOVE_PARTY:
                _count = 2;
                break;
            default:
                // For every other mode, capacity is the number of non-observer players currently
                // in the entry form.
                _count = BaseStageForm<NetStageForm>.EnterTo.GetNotObserverPlayerList().Count;
                break;
        }

        return _count;
    }

    /// <summary>
    /// Stores a record only if the stage has no player with that seq yet and the list does not
    /// already hold it, so the repeated slot writes add each player once.
    /// </summary>
    private void OnReciveSerialPlayer(SerialPLAYER pSerial)
    {
        GameLib.NetPlayer _player = stage.GetPlayer(pSerial.seq);

        if (_player == null)
        {
            bool rc = false;
            for (int i = 0; i < _reciveSerialPlayer.Count; ++i)
            {
                if (_reciveSerialPlayer[i].seq == pSerial.seq)
                {
                    rc = true;
                    break;
                }
            }

            if (rc == false)
                _reciveSerialPlayer.Add(pSerial);
        }
    }

    /// <summary>
    /// Callback on a playing client; each call starts a new coroutine that writes a fresh snapshot.
    /// </summary>
    public void OnReciverUpdateMadi(int pCurrentMadi, int pCurrentAni)
    {
        StartCoroutine(SendSyncInfomation(pCurrentMadi, pCurrentAni));
    }

    /// <summary>
    /// 옵저버 모드를 진입한 Clien는 이전에 수행한 Animation 및
    /// Madi를 Sync 해야 하므로 Sync Callback 받는다.
    /// </summary>
    public void OnReciverMusicstation_State(MusicStation.MUSICSTATION_STATE pState)
    {
        if (pState != MusicStation.MUSICSTATION_STATE.DISPLAYING_MUSIC_READY)
            return;

        // Hides the ready display if it is showing, before the snapshot is applied.
        if (stage.musicStation.display_musicReady.gameObject.activeInHierarchy)
            stage.musicStation.display_musicReady.gameObject.SetActive(false);

        // Any exception in the block leaves the stage through ForceExit(0L). That includes a
        // snapshot that never arrived: the null struct reaching SyncMusicstation throws. The
        // container is hidden only when the block succeeds.
        try
        {
            var _currentMode = BaseStageForm<NetStageForm>.EnterTo.stageMode;

            switch (_currentMode)
            {
                case NetStageForm.STAGE_MODE.WEDDING:
                case NetStageForm.STAGE_MODE.LOVE_PARTY:
                    SyncMusicstation(wplpStruct);

                    WeddingStage _stage = FindObjectOfType<WeddingStage>();
                    _stage.uiCtrl.UPDATE_PREV_SYNC_CNT(wplpStruct.syncPerfectCnt);
                    _stage.uiCtrl.UPDATE_PREV_PERFECT_CNT(wplpStruct.perfectCnt);
                    _stage.uiCtrl.UPDATE_SCORE_USER(wplpStruct.nowScore);
                    _stage.uiCtrl.ShowMissionPanel(true);
                    break;
                case NetStageForm.STAGE_MODE.VERSUS_SINGLE:
                case NetStageForm.STAGE_MODE.VERSUS_TEAM:
                case NetStageForm.STAGE_MODE.COUPLE:
                    SyncMusicstation(baseStruct);
                    break;
                case NetStageForm.STAGE_MODE.BATTLE_PARTY:
                case NetStageForm.STAGE_MODE.FAM_BATTLE_PARTY:
                case NetStageForm.STAGE_MODE.COUPLE_BATTLE_PARTY:
                    SyncMusicstation(battlePartyStruct);

                    BattlePartyStage _bpStage = FindObjectOfType<BattlePartyStage>();
                    _bpStage.aceOrderGroup = battlePartyStruct.aceOrderGroup;
                    _bpStage.aceOrderIdx = battlePartyStruct.aceOrderIdx;
                    _bpStage.nowMode = battlePartyStruct.nowMode;
                    _bpStage.bossNPC.score.RawValue = battlePartyStruct.bossScore;

                    // Position names are numbered from 1, so position number = slot index + 1. It
                    // goes up even for empty entries, which keeps each rank tied to its own
                    // position.
                    int _slotTranfer = 1;
                    // Rebuilds the rank order: entry rankIdx becomes the player whose slot equals
                    // positionOrder[rankIdx], and the last match wins. If positionOrder is
                    // {2,0,1}, entry 0 holds the slot-2 player. positionOrder needs at least as
                    // many entries as players, or the exception handler exits.
                    for (int rankIdx = 0; rankIdx < _bpStage.multiStageForm.players.Count; ++rankIdx)
                    {
                        _bpStage.multiStageForm.players[rankIdx] = null;

                        for (int playerIdx = 0; playerIdx < _bpStage.inPlayers.Count; ++playerIdx)
                        {
                            if (_bpStage.inPlayers[playerIdx].slot == battlePartyStruct.positionOrder[rankIdx])
                            {
                                _bpStage.multiStageForm.players[rankIdx] = _bpStage.inPlayers[playerIdx];
                            }
                        }
                    }

                    for (int slotIdx = 0; slotIdx < _bpStage.multiStageForm.players.Count; ++slotIdx)
                    {
                        if (_bpStage.multiStageForm.players[slotIdx] != null)
                        {
                            // Moves each ranked player's avatar to the position and rotation of
                            // the scene object with that name; an entry with no matching player
                            // stays null and is skipped.
                            GameObject _position = GameObject.Find(string.Format(BattleParyAvatarMgr.BASE_POSITION, 1, 1, _slotTranfer));
                            _bpStage.multiStageForm.players[slotIdx].avatarController.transform.position = _position.transform.position;
                            _bpStage.multiStageForm.players[slotIdx].avatarController.transform.rotation = _position.transform.rotation;
                        }

                        _slotTranfer++;
                    }
                    break;
                default:
                    break;
            }

            container.SetActive(false);
        }
        catch(System.Exception)
        {
            stage.ForceExit(0L);
        }
    }

    /// <summary>
    /// Seeks the music to the snapshot. The passed chabo count is worked out from the bar, and the
    /// time is clamped to one second before the end: 185.3 s on a 180 s track becomes 179 s. It
    /// then registers one touch, judges it a MISS and adds one to the miss penalty count.
    /// </summary>
    private void SyncMusicstation(ModeStruct pSyncData)
    {
        int _currentCHABO = 0;

        _currentCHABO = stage.CalculatePassedChabo(pSyncData.currentMadi);
        stage.musicStation.currentMadi = pSyncData.currentMadi;
        stage.musicStation.musicPlayer.time = Mathf.Min(pSyncData.passedTime,  stage.musicStation.musicInfo.time - 1.0f);

        stage.musicStation.currentCHABO = _currentCHABO;
        stage.musicStation.prop_TouchTempo.Touch();
        stage.musicStation.prop_TouchTempo.latestJudge = MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS;
        stage.musicStation.countMissPanelty++;
    }

    /// <summary>
    /// 옵저버 모드는 진행 중인 게임의 Madi 상태값에 대한 Client SyncData를 받아야 한다.
    /// </summary>
    public IEnumerator REQ_SYNC_INFO()
    {
        // Ten-second budget in unscaled time, so a paused or slowed time scale does not stretch
        // it.
        float _waitTime = 10.0f;

        while(true)
        {
            // Requests the snapshot slot once per frame; the reply arrives through
            // OnReciverSlotResult and sets _isSyncComplete.
            stage.GetServerData(SET_TIMESLOT_IDX);

            _waitTime -= Time.unscaledDeltaTime;
            yield return WaitSecond.EndOfFrame;

            if (_isSyncComplete == true)
                break;

            // Once the budget runs out without a snapshot, an alert is shown if a scene controller
            // exists. Either button leaves observer mode, since the callback ignores pExit. The
            // loop ends either way.
            if (_waitTime < 0.0f)
            {
                if (_isSyncComplete == false && UISceneController.Instance != null)
                {
                    // 호스트의 Sync 삽입 실패 
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), GameLib.NetTable.GetSystemTxt("ERROR_PVP_INGAME_NET_DISCONNECT"), 32, "message_btn_confirm", "message_btn_cancel"), (pExit) => 
                    {
                        stage.ForceExitObserver();
                    });
                }
                break;
            }
        }
    }

    /// <summary>
    /// Builds the snapshot for the current mode. Modes not listed leave the payload as an empty
    /// string, and it is still written.
    /// </summary>
    private IEnumerator SendSyncInfomation(int pCurrentMadi, int pCurrentAni)
    {
        string _serialJson = string.Empty;

        var _currentMode = BaseStageForm<NetStageForm>.EnterTo.stageMode;

        switch (_currentMode)
        {
            case NetStageForm.STAGE_MODE.BATTLE_PARTY:
            case NetStageForm.STAGE_MODE.FAM_BATTLE_PARTY:
            case NetStageForm.STAGE_MODE.COUPLE_BATTLE_PARTY:
                BattlePartyStruct _bpState = new BattlePartyStruct();
                _bpState.passedTime = stage.musicStation.musicPlayer.time;
                _bpState.currentMadi = pCurrentMadi;
            
                BattlePartyStage _bpStage = FindObjectOfType<BattlePartyStage>();

                _bpState.nowMode = _bpStage.nowMode;
                _bpState.aceOrderIdx = _bpStage.aceOrderIdx;
                _bpState.aceOrderGroup = _bpStage.aceOrderGroup; 

                _bpState.bossScore = _bpStage.bossNPC.score.RawValue;
                
                int _positionIndex = 0;
                // Stores each entry's slot in rank order; the observer reverses this mapping in
                // OnReciverMusicstation_State.
                _bpState.positionOrder = new int[_bpStage.multiStageForm.players.Count];
                for (int i = 0; i < _bpStage.multiStageForm.players.Count; ++i)
                {
                    _bpState.positionOrder[_positionIndex] = _bpStage.multiStageForm.players[i].slot;
                    _positionIndex++;
                }

                _serialJson = SERIAL_SYNC_KEY + NJson.Encode(_bpState);
                break;
            case NetStageForm.STAGE_MODE.WEDDING:
            case NetStageForm.STAGE_MODE.LOVE_PARTY:
               WeddingPartyStruct _wplpStruct = new WeddingPartyStruct();
               _wplpStruct.passedTime = stage.musicStation.musicPlayer.time;
               _wplpStruct.currentMadi = pCurrentMadi;
            
               WeddingStage _wpStage = FindObjectOfType<WeddingStage>();
               _wplpStruct.perfectCnt = _wpStage.uiCtrl.nowPerfect;
               _wplpStruct.nowScore = _wpStage.uiCtrl.nowScore;
               _wplpStruct.syncPerfectCnt = _wpStage.uiCtrl.nowSync;

               _serialJson = SERIAL_SYNC_KEY + NJson.Encode(_wplpStruct);
                break;
            case NetStageForm.STAGE_MODE.VERSUS_SINGLE:
            case NetStageForm.STAGE_MODE.VERSUS_TEAM:
            case NetStageForm.STAGE_MODE.COUPLE:
                ModeStruct _mbStruct = new ModeStruct();
                _mbStruct.passedTime = stage.musicStation.musicPlayer.time;
                _mbStruct.currentMadi = pCurrentMadi;
                _serialJson = SERIAL_SYNC_KEY + NJson.Encode(_mbStruct);
                break;
            default:
                break;
        }

        // Writes the same snapshot to slot 8 six times, one frame apart.
        for (int i = 0; i < MAX_SLOT_IDX; ++i)
        {
            stage.SetServerData(SET_TIMESLOT_IDX, _serialJson);
            yield return WaitSecond.EndOfFrame;
        }
    }
#endregion

#region Status2, Handling Main Status
    /// <summary>
    /// Init A State에서 RoomSlot 01~06까지 Update된 값을 Callback받아 Serialized된 UserEntity객체, Game Sync객체를 파싱한다.
    /// </summary>
    /// <param name="pState">State where received data</param>
    public void OnReciverSlotResult(MultiStageBase.MULTI_STATE pState, string pData)
    {
        // The stage state tells the two payload kinds apart: WAIT means a player record and READY
        // means a snapshot. Data that arrives in any other state is dropped.
        if (IsValidState_ReciveUsers(pState))
        {
            SetInitPlayerInfo(pData.Split(new string[] { SERIAL_AVATAR_KEY }, System.StringSplitOptions.None));
            return;
        }

        if (IsValidState_ReciveGameSync(pState))
        {
            SetGameSyncInfo(pData.Split(new string[] { SERIAL_SYNC_KEY }, System.StringSplitOptions.None));
            return;
        }
    }

    private void SetInitPlayerInfo(string[] pInfo)
    {
        /// 밴드 아바타는 서버로부터 받아오기 때문에 1번 인덱스에 있다
        /// 캐쉬 메모리에 저장되어 있기 때문에 SerialPLAYER 객체만 파싱하여 보내면 된다.
        if (pInfo.Length > 1 && string.IsNullOrEmpty(pInfo[1]) == false)
        {
            // From "3|12|json" this gives crew group "3", crew id "12" and the JSON. The record is
            // used only when both the crew id and the JSON are non-empty.
            string[] _serialInfo = pInfo[1].Split('|');
            if (_serialInfo.Length > 2 && string.IsNullOrEmpty(_serialInfo[1]) == false && string.IsNullOrEmpty(_serialInfo[2]) == false)
            {
                SerialPLAYER _serialPlayer = NJson.Decode<SerialPLAYER>(_serialInfo[2]);
                OnReciveSerialPlayer(_serialPlayer);

                var _stageMode = BaseStageForm<NetStageForm>.EnterTo.stageMode;
                switch(_stageMode)
                {
                    case NetStageForm.STAGE_MODE.BATTLE_PARTY:
                    case NetStageForm.STAGE_MODE.FAM_BATTLE_PARTY:
                    case NetStageForm.STAGE_MODE.COUPLE_BATTLE_PARTY:
                        BattlePartyStage _bpStage = FindObjectOfType<BattlePartyStage>();

                        int _crewGroup = 0;
                        // On a parse failure TryParse outputs 0, so the crew group or id becomes
                        // 0.
                        int.TryParse(_serialInfo[0], out _crewGroup);

                        int _crewId = 0;
                        int.TryParse(_serialInfo[1], out _crewId);

                        _bpStage.crewGROUP = _crewGroup;
                        _bpStage.crewID = _crewId;
                        break;
                    default:
                        break;
                }
            }
        }
    } 

    private void SetGameSyncInfo(string[] pInfo)
    {
        /// 게임 상태 정보를 파싱하여 객체로 정의한다
        if (pInfo.Length > 1)
        {
            if (string.IsNullOrEmpty(pInfo[1]) == false)
            {
                var _stage = BaseStageForm<NetStageForm>.EnterTo.stageMode;
                switch(_stage)
                {
                    case NetStageForm.STAGE_MODE.WEDDING:
                    case NetStageForm.STAGE_MODE.LOVE_PARTY:
                        wplpStruct = NJson.Decode<WeddingPartyStruct>(pInfo[1]);
                        break;
                    case NetStageForm.STAGE_MODE.VERSUS_SINGLE:
                    case NetStageForm.STAGE_MODE.VERSUS_TEAM:
                    case NetStageForm.STAGE_MODE.COUPLE:
                        baseStruct = NJson.Decode<ModeStruct>(pInfo[1]);
                        break;
                    case NetStageForm.STAGE_MODE.BATTLE_PARTY:
                    case NetStageForm.STAGE_MODE.FAM_BATTLE_PARTY:
                    case NetStageForm.STAGE_MODE.COUPLE_BATTLE_PARTY:
                        battlePartyStruct = NJson.Decode<BattlePartyStruct>(pInfo[1]);
                        break;
                    default:
                        break;
                }

                // Moves to BEGIN_MUSIC and marks sync done even for a mode with no matching case,
                // where no struct gets stored.
                stage.ENFORCE_MOVE_STATE_OBSERVER(MultiStageBase.MULTI_STATE.BEGIN_MUSIC);
                _isSyncComplete = true;
            }
        }
    }

#endregion

#region Status3, Terminal Status - Go To Game Main
    /// <summary>
    /// SerialPLAYER의 정보를 감안하여 AvatarFactory를 통해 실제 Avatar Serialized Object 얻어온다.
    /// </summary>
    public IEnumerator INTERPOLATE_SPWAN_AVATAR()
    {
        // Asks the server for the avatar data of every received seq, waits for the callback, then
        // creates a NetPlayer for each result that matches a received record.
        int _findIdx = -1;

        List<GameLib.NetData.Friend> reciveAvatars = new List<GameLib.NetData.Friend>();

        bool _loadingComplete = false;

        List<long> _seqList = new List<long>();
        for (int i = 0; i < _reciveSerialPlayer.Count; ++i)
        {
            _seqList.Add(_reciveSerialPlayer[i].seq);
        }

        GameLib.NetManager.FriendsInqueryInformation(_seqList, (pErrorCode, pResultAvatars) =>
        {
            // The callback ignores the reply when this object is inactive.
            if (gameObject.activeSelf == false)
                return;

            if (pErrorCode == GameLib.NetManager.ErrorCode.SUCCESS)
            {
                reciveAvatars = pResultAvatars;
            }
            else
            {
                // On failure the stage is exited and reciveAvatars stays empty, so the loop below
                // makes no players and the state still moves to ALLOC.
                stage.ForceExit(0L);
            }
            _loadingComplete = true;
        });

        // The wait continues until a reply arrives. An error reply leaves observer mode with the
        // disconnect alert, and no avatar is made.
        while(_loadingComplete == false)
        {
            yield return WaitSecond.EndOfFrame;
        }

        System.Net.IPEndPoint _fakeIP = new System.Net.IPEndPoint(System.Net.IPAddress.Parse("0.0.0.0"), 0);

        for (int i = 0; i < reciveAvatars.Count; ++i)
        {
            _findIdx = -1;

            for (int j = 0; j < _reciveSerialPlayer.Count; ++j)
            {
                if (_reciveSerialPlayer[j].seq == reciveAvatars[i].user_seq)
                {
                    _findIdx = j;
                    break;
                }
            }

            if (_findIdx > -1)
            {
                SerialPLAYER _activeSerial = _reciveSerialPlayer[_findIdx];

                GameLib.NetPlayer _netPlayer = stage.GetPlayer(reciveAvatars[i].user_seq);

                // Skips a seq that the stage already has with an avatar, so repeated runs do not
                // create a second avatar.
                bool isDuplicated = (_netPlayer != null) && (_netPlayer.avatarController != null);
                
                if (isDuplicated == false)
                {
                    GameLib.AvatarController _avatar = GameLib.AvatarFactory.CreateAvatar(new GameLib.AvatarBase(reciveAvatars[i]), true);
                    // Created as TEAM_A, then given the group from the record.
                    GameLib.NetPlayer _player = new GameLib.NetPlayer(_activeSerial.seq, _avatar, _fakeIP, _activeSerial.slot, _activeSerial.master, 0, GameLib.NET_PLAYER_GROUP.TEAM_A);
                    _player.group = (GameLib.NET_PLAYER_GROUP)_activeSerial.group;

                    if (stage.inPlayers.Contains(_player) == false)
                        stage.inPlayers.Add(_player);

                    // Also registered in the entry form's player list unless that list already has
                    // the seq.
                    if (BaseStageForm<NetStageForm>.EnterTo.GetPlayer(_player.user_seq) == null)
                        BaseStageForm<NetStageForm>.EnterTo.players.Add(_player);
                }
            }
        }

        stage.ENFORCE_MOVE_STATE_OBSERVER(MultiStageBase.MULTI_STATE.ALLOC);
    }

    /// <summary>
    /// Shows the second guide text for two seconds and leaves the container showing.
    /// </summary>
    public IEnumerator SHOW_MOVE_ROOM()
    {
        ment.text = GameLib.NetTable.GetUITxt("watch_guide2");
        container.SetActive(true);

        yield return WaitSecond.Get(2.0f);
    }
#endregion

    /// <summary>
    /// True for either receive state, WAIT or READY.
    /// </summary>
    private bool IsValidReciveState(MultiStageBase.MULTI_STATE pReciveedSlotState)
    {
        return IsValidState_ReciveUsers(pReciveedSlotState) || IsValidState_ReciveGameSync(pReciveedSlotState);
    }

    private bool IsValidState_ReciveUsers(MultiStageBase.MULTI_STATE pReciveedSlotState)
    {
        return pReciveedSlotState == MultiStageBase.MULTI_STATE.WAIT;
    }

    private bool IsValidState_ReciveGameSync(MultiStageBase.MULTI_STATE pReciveedSlotState)
    {
        return pReciveedSlotState == MultiStageBase.MULTI_STATE.READY;
    }

#region Class Struct
    /// <summary>
    /// Base snapshot: music playback time in seconds and the current bar.
    /// </summary>
    public class ModeStruct
    {
        public float passedTime;
        public int currentMadi;
    }

    /// <summary>
    /// Battle-party snapshot: dance mode, ace order, boss score and, in positionOrder, the slot of
    /// each ranked player.
    /// </summary>
    public class BattlePartyStruct : ModeStruct
    {
        public BattlePartyStage.DanceState nowMode;
        public int[] aceOrderGroup;
        public int aceOrderIdx;

        public int bossScore;
        public int[] positionOrder;
    }

    /// <summary>
    /// Wedding and love-party snapshot of the score counters; isClear is never set by the code
    /// shown.
    /// </summary>
    public class WeddingPartyStruct : ModeStruct
    {
        public int perfectCnt;
        public int syncPerfectCnt;
        public int nowScore;
        public bool isClear;
    }

    [SerializeField]
    public class SerialPLAYER
    {
        public long seq;
        public int slot;
        public int group;
        public bool master;
    }
#endregion
}
