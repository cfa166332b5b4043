/*
 * Holds client-wide session state in static fields on one static class, so scenes pass values to
 * each other by writing a property and having a later scene read it. It covers the kick reason,
 * the attendance date, bundle version numbers, the connected server and world-server switching,
 * story and event-story selection, PvP search options, quality mode and tournament settings.
 * ToPvpMode, SyncType and SyncViewerType return their value and reset it to a default, so each
 * stored value is consumed by one read. IsGmTournament also changes its backing field when read.
 * Clear resets most, but not all, fields for a fresh session.
 */
using System;
using System.Collections.Generic;

namespace GameLib
{
    public static class DynamicEnvironment
    {
        //클라이언트 최초 진입 전에는 settable하지 않음
        public enum Kick
        {
            /// <summary>
            /// NONE is both the starting value of _kickReason and the value Clear restores; the
            /// other members record why the session was ended.
            /// </summary>
            NONE,
            BLOCK,		//밴유저
            DUPLICATE,	//재접
            VERSION,		//구버전
            ETC,			//기타
        };

        /// <summary>
        /// Null means no attendance has been recorded this session; Clear sets it back to null.
        /// </summary>
        private static DateTime? _attendDate;		        //출석을 체크한 날짜
        public static DateTime? AttendDate
        {
            get { return _attendDate; }
            set { _attendDate = value; }
        }

        //  출석체크 UI에서 사용
        public static bool IsChangeAttendDay
        {
            get
            {
                // Only the date parts are compared with the server clock, so the time of day is
                // ignored: a date saved at 23:50 and a server time of 00:05 the next day give
                // true. With no saved date the result is also true, so a fresh session counts as a
                // new day.
                if (_attendDate != null)
                {
                    DateTime savedDate = (DateTime)_attendDate;
                    return (savedDate.Date != NetManager.ServerTime.Date);   //  출석을 체크한것과 지금이 다른것..
                }
                return true;
            }
        }

        private static Kick _kickReason = Kick.NONE;		//장시간 통신 단절등으로 발생된 강제퇴장의 사유
        public static Kick kickReason     //강제퇴장 사유
        {
            get { return _kickReason; }
            set { _kickReason = value; }
        }

        /// <summary>
        /// This and ClientBundleVersion both start at 0, so IsCorrectBundleVersion passes (0 &gt;=
        /// 0) until either is assigned.
        /// </summary>
        private static int _reciveServerBundleVersion = 0;    //서버에서 받아온 유일번호
        public static int ReciveServerBundleVersion
        {
            get { return _reciveServerBundleVersion; }
            set { _reciveServerBundleVersion = value; }
        }

        private static int _clientBundleVersion = 0;    //클라이언트에서 가지고 있는 유일번호
        public static int ClientBundleVersion
        {
            get { return _clientBundleVersion; }
            set { _clientBundleVersion = value; }
        }

        public static bool IsCorrectBundleVersion
        {
            get
            {
                // The client may be ahead of the server but not behind: client 12 against server
                // 13 gives false, while 13 against 13 or 14 against 13 gives true.
                return ClientBundleVersion >= ReciveServerBundleVersion;
            }
        }

        //  접속 종료시킬꺼냐? 2016-12
        public static bool CheckBundleMsgRestart()
        {
            // On a version match this returns true and shows nothing; otherwise it raises the
            // alert and returns false so the caller can stop its flow.
            if (IsCorrectBundleVersion)
            {
                return true;
            }
            ShowNotBundleMsgRestart();
            return false;
        }

        //  접속 종료시킬꺼냐 띄우기.. 2016-12
        public static void ShowNotBundleMsgRestart()
        {
            // The alert text comes from a system string key; confirming runs
            // GameUtil.RestartAppForAOS, and no second callback is passed.
            UISceneController.Instance.ShowAlertBox(
                                            AlertBox.AlertParam.alertParam_confirm_700_500.SetContentsBySystemKey("ERROR_BUNDLEVERSION_CHECK")
                                            , GameUtil.RestartAppForAOS, null);
        }

       private static bool _showedPacakage = false;       //패키지 광고 보여줬는지 체크
       public static bool ShowedPackaged
        {
            get { return _showedPacakage; }
            set { _showedPacakage = value; }
        }

        //이벤트 키
        private static List<string> EventKey = new List<string>();
        /// <summary>
        /// The getter hands out the stored list itself, so callers that add or remove keys change
        /// the shared list directly; Clear replaces it with a new empty list.
        /// </summary>
        public static List<string> SetEventKey
        {
            get { return EventKey; }
            set { EventKey = value; }
        }
        //이벤트 키
        public static Queue<string> GetEventQueue 
        {
            // A new queue is copied from the list on every read, so dequeuing from it leaves the
            // stored keys intact; a null list yields an empty queue.
            get { return SetEventKey != null ? new Queue<string>(SetEventKey) : new Queue<string>(); }
        }

        private static bool _showedPlusStore = false;       //플러그 스토어 보여줬는지 체크
        public static bool ShowedPlusStore
        {
            get { return _showedPlusStore; }
            set { _showedPlusStore = value; }
        }

        private static bool _showedSupriseStore;            //돌발 슬롯 보여줬는지 체크
        public static bool ShowedSurpriseStore
        {
            get { return _showedSupriseStore; }
            set { _showedSupriseStore = value; }
        }

        private static bool _showedPayEvent;                //결제 이벤트 보여줬는지 체크
        public static bool ShowedPayEvent
        {
            get { return _showedPayEvent; }
            set { _showedPayEvent = value; }
        }

        //로그인 시 서버에 박혀있는 IP,port
        private static Connecter.GameServer _gameServer = null;
        public static Connecter.GameServer RemotServer
        {
            get { return _gameServer; }
            set {
                // Assigning a server also points NowGameServer at its server entry, so the two
                // stay in step; the assigned value is dereferenced here and must not be null.
                _gameServer = value;
                _nowGameServer = _gameServer.server;
            }
        }
        /// <summary>
        /// Has no setter of its own; only the RemotServer and IsWorldServer setters change it.
        /// </summary>
        private static Connecter.GameServer.GameServerInformation _nowGameServer;//현재 접속 서버
        public static Connecter.GameServer.GameServerInformation NowGameServer
        {
            get { return _nowGameServer; }
        }

        private static string _nowServerTxT = string.Empty;    //서버 문구
        public static string NowServerTxT
        {
            // Null or empty both read back as an empty string, so callers never receive null even
            // after null is assigned.
            get { return !string.IsNullOrEmpty(_nowServerTxT) ? _nowServerTxT : string.Empty; }
            set { _nowServerTxT = value; }
        }

        private static string _nowServerID = string.Empty;	//현재 서버ID
        public static string NowServerID
        {
            get { return !string.IsNullOrEmpty(_nowServerID) ? _nowServerID : string.Empty; }
            set { _nowServerID = value; }
        }

        private static string _video = string.Empty;
        public static string VideoPath
        {
            get { return !string.IsNullOrEmpty(_video) ? _video : string.Empty; }
            set { _video = value; }
        }

        private static int _serverNum = 0;         //현재 서버 넘버
        public static int ServerNum
        {
            get {
                // The ID is re-parsed on every read and the result overwrites _serverNum; "3"
                // gives 3, while an empty or non-numeric ID gives 0 because TryParse writes 0 when
                // it fails.
                int.TryParse(NowServerID, out _serverNum);
                return _serverNum;
            }
        }

        /// <summary>
        /// This and the two write-only fields below are read only by the IsWorldServer setter,
        /// which hands them to NetManager when the world server is switched off; -1 is the unset
        /// value.
        /// </summary>
        private static long _originUserSeq = -1;		//기존 유저 시퀀스	-- 월드에 접속해서 보내줄때를 위해
        public static long OriginUserSeq
        {
            set { _originUserSeq = value; }
        }

        private static string _originToken = string.Empty;
        public static string OriginToken
        {
            set { _originToken = value; }
        }

        private static string _originKa = string.Empty;
        public static string OriginKa
        {
            set { _originKa = value; }
        }

        private static bool isWorldServer = false;        //월드서버 자료
        public static bool IsWorldServer
        {
            get { return isWorldServer; }
            set
            {
                isWorldServer = value;
                // Picks the world-server or normal entry from _gameServer, so RemotServer must be
                // assigned before this setter runs.
                _nowGameServer = (isWorldServer == (true)) ? _gameServer.wgServer : _gameServer.server;
                // Leaving the world server, or assigning false again, turns off keep-alive on the
                // main UDP handler when that handler is enabled, then restores the stored origin
                // sequence, token and Ka through NetManager.
                if (isWorldServer == false)
                {
                    if (NetUDPController.Instance.isMainEnabled)
                    {
                        NetUDPController.Instance.mainHandler.isKeepAliveEnabled = false;
                    }

                    NetManager.SetChangeMyServerInfos(_originUserSeq, _originToken, _originKa);
                }
            }
           
        }

        private static bool _isAuto = false;        //콘티뉴 여부
        public static bool IsStoryAuto
        {
            get { return _isAuto; }
            set { _isAuto = value; }
        }

        private static int _autoPlayCnt = 0;//자동진행 카운트
        public static int AutoPlayCount
        {
            get { return _autoPlayCnt; }
            set { _autoPlayCnt = value; }
        }

        private static int _chanceLevel = 0;        //찬스연출 레벨
        public static int ChanceLevel
        {
            get { return _chanceLevel; }
            set { _chanceLevel = value; }
        }

        private static string _mpID = null;//찬스맵 스테이지
        public static string MP_ID
        {
            get { return _mpID; }
            set { _mpID = value; }
        }

        public enum StoryMode
        {
            Normal = 0,
            Event = 1
        }

        private static StoryMode _storyMode;
        public static StoryMode storyMode 
        {
            get { return _storyMode; }
            set { _storyMode = value; }
        }

        private static string _eventStoryHero = null; //이벤트 스토리
        public static string EventStoryHero
        {
            get { return _eventStoryHero; }
            set { _eventStoryHero = value; }
        }

        public static int EventStoryEpisode
        {
            get
            {
                // Looked up from the table by the current hero on every read; 0 is returned when
                // no entry is found.
                int episode = 0;
                EventStoryParam eventStoryParam = NetTable.GetEventStoryParamHeroine(_eventStoryHero);
                if (eventStoryParam != null)
                    episode = eventStoryParam.episode;

                return episode;
            }
        }

        static EventStoryParam _eventStoryPatam = null;
        public static EventStoryParam EventStoryParam
        {
            get { return _eventStoryPatam; }
            set { _eventStoryPatam = value; }
        }
        //이벤트 스토리 보낸 값
        public static void SetSelectEventStoryIndex(int pNextStage = -1)
        {
            // -1 is the sentinel for "keep the current stage"; _eventStoryPatam must already be
            // set, because its stage and mode are read here and below.
            if (pNextStage.Equals(-1))
                pNextStage = _eventStoryPatam.stage;

            // Replaces the stored parameter with the table entry for the same hero and mode at the
            // chosen stage.
            _eventStoryPatam = NetTable.GetEventStoryParam(_eventStoryHero, _eventStoryPatam.mode, 1, pNextStage);
        }

        //이벤트 스토리 보낸 값
        public static void SetSelectEventStory(string pNextMode = null, int pNextStage = -1)
        {
            // A null or empty mode keeps the current one, and a stage of -1 keeps the current
            // stage, so either part can be changed on its own.
            if (string.IsNullOrEmpty(pNextMode))
                pNextMode = _eventStoryPatam.mode;

            if (pNextStage.Equals(-1))
                pNextStage = _eventStoryPatam.stage;

            _eventStoryPatam = NetTable.GetEventStoryParam(_eventStoryHero, pNextMode, 1, pNextStage);
        }


        /// <summary>
        /// -1 marks "nothing selected"; Clear restores both indexes to -1.
        /// </summary>
        private static int SelectStageIndex = -1;   //선택된 구간
        private static int SelectEpisodeIndex = -1; //선택된 에피소드

        static bool SelectBossStage = false;        //선택된 보스 스테이지
        public static int EpisodeIndex
        {
            get { return SelectEpisodeIndex; }
        }
        public static int StageIndex
        {
            get { return SelectStageIndex; }
        }
        public static bool IsBoss
        {
            get { return SelectBossStage; }
        }

        static UIHelper.Scenario SelectSenarioMode = UIHelper.Scenario.NORMAL;

        public static UIHelper.Scenario SenarioMode
        {
            get { return SelectSenarioMode; }
        }

        public static string SenarioModeString
        {
            get { return UIHelper.ConvertScenario(SelectSenarioMode); }
        }

        public static void SetSelectSenarioIndex(UIHelper.Scenario pMode, int pEpiIndex, int pStageIndex)
        {
            SelectSenarioMode = pMode;
            SelectEpisodeIndex = pEpiIndex;
            SelectStageIndex = pStageIndex;

            string strType = UIHelper.ConvertScenario(pMode);
            int bossIndex = 0;

            // Counts the story entries in the selected episode whose type string matches the
            // chosen scenario mode.
            var storyList = NetTable.GetStoryList();
            for (var i = 0; i < storyList.Count; i++)
            {
                StoryParam param = storyList[i];
                if (param.episode.Equals(SelectEpisodeIndex))
                {
                    if (param.storytype.Equals(strType))
                        bossIndex++;
                }
            }

            // The selected stage is treated as the boss stage when its index equals that count: if
            // episode 2 has 5 matching entries, stage 5 sets IsBoss and stage 4 does not.
            SelectBossStage = SelectStageIndex.Equals(bossIndex);
        }
        //상점스토리 보낸값
        public static StoryParam GetStoryParam()
        {
            // Looks up with the stored mode, episode and stage, so SetSelectSenarioIndex must run
            // first; otherwise both indexes are still -1.
            string type = UIHelper.ConvertScenario(SelectSenarioMode);
            return NetTable.GetStoryParam(SelectEpisodeIndex, SelectStageIndex, type);
        }

        //게임이 끝났을때 돌아가는 모드
        static UIHelper.GameMode GameMode = UIHelper.GameMode.NONE;

        public static UIHelper.GameMode FinishMode
        {
            get { return GameMode; }
        }

        public static void SetFinishMode(UIHelper.GameMode pFinishMode)
        {
            GameMode = pFinishMode;
        }

        //이전모드로 돌아가야 할경우를 위해..
        static UIHelper.PvpMode toPvpMode = UIHelper.PvpMode.ALL;
        public static UIHelper.PvpMode ToPvpMode
        {
            get
            {
                // Reading returns the stored mode and resets it to ALL, so a second read without a
                // new assignment gives ALL.
                UIHelper.PvpMode mode = toPvpMode;
                toPvpMode = UIHelper.PvpMode.ALL;
                return mode;
            }
            set { toPvpMode = value; }
        }

        //pvp
        static UIHelper.ScoreBattleRankMode toScoreBTMode = UIHelper.ScoreBattleRankMode.HARD;
        public static UIHelper.ScoreBattleRankMode ToScoreBTMode
        {
            get { return toScoreBTMode; }
            set { toScoreBTMode = value; }
        }

        //상태 동기화 화면 처리용
        static SyncScene.SyncType syncType = SyncScene.SyncType.TIP;
        public static SyncScene.SyncType SyncType
        {
            get
            {
                // Read-once like ToPvpMode: the value is returned and the field falls back to TIP.
                SyncScene.SyncType type = syncType;
                syncType = SyncScene.SyncType.TIP;
                return type;
            }
            set { syncType = value; }
        }

        static SyncScene.ViewerType syncViewerType = SyncScene.ViewerType.NONE;
        public static SyncScene.ViewerType SyncViewerType
        {
            get
            {
                // Read-once: the value is returned and the field falls back to NONE.
                SyncScene.ViewerType viewerType = syncViewerType;
                syncViewerType = SyncScene.ViewerType.NONE;
                return viewerType;
            }
            set { syncViewerType = value; }
        }

        //  빠른 시작?? 2016/12
        static UIHelper.PvpMode syncPrevPvpMode = UIHelper.PvpMode.MOTION;
        public static UIHelper.PvpMode SyncPrevPvpMode
        {
            get { return syncPrevPvpMode; }
            set { syncPrevPvpMode = value; }
        }

        /// <summary> Set when the player turned down the mission change offered after a cleared wedding or love party. </summary>
        public static bool HadAlert;

        static bool _isClearWp = false;
        public static bool IsClearWp
        {
            get { return _isClearWp; }
            set { _isClearWp = value; }
        }

        static bool _isClearLp = false;
        public static bool IsClearLp
        {
            get { return _isClearLp; }
            set { _isClearLp = value; }
        }

        static UIHelper.PvpMode _findPvpMode = UIHelper.PvpMode.ALL;                    //Pvp모드
        static UIHelper.PvpCategory _findPvpCate = UIHelper.PvpCategory.ALL;            //Pvp 생성 방법(ex 게임모드..)
        static UIHelper.PvpRoomQuiteMode _findPvpQuiteMode = UIHelper.PvpRoomQuiteMode.IGNORE;    //중도퇴장 모드 

        static byte _bpm_idx = 0;   //bpm기본
        public static UIHelper.PvpMode FindPvpMode { get { return _findPvpMode; } }
        public static UIHelper.PvpCategory FindPvpCate { get { return _findPvpCate; } }
        public static UIHelper.PvpRoomQuiteMode FindPvpQuiteMode { get { return _findPvpQuiteMode; } }
        static public byte bpm_idx { get { return _bpm_idx; } }

        /// <summary>
        /// Sets all four search options together; Clear calls this with ALL, ALL, IGNORE and 0 to
        /// restore the defaults.
        /// </summary>
        public static void UpdatePvpRoomFindOption(UIHelper.PvpMode pMode, UIHelper.PvpCategory pCate, UIHelper.PvpRoomQuiteMode pQuite, byte pFindBPM)
        {
            _findPvpMode = pMode;
            _findPvpCate = pCate;
            _findPvpQuiteMode = pQuite;
            _bpm_idx = pFindBPM;
        }

        //  인게임 퀄리티 설정
        static UIHelper.QualityMode _curQualityuMode = UIHelper.QualityMode.NONE;
        public static UIHelper.QualityMode CurQualityMode
        {
            get { return _curQualityuMode; }
            set { _curQualityuMode = value; }
        }

        public static PVPRoomHelper.QUALITY GetQualityType()
        {
            // HIGH is returned before GameConfiguration is initialized and for NONE or any
            // unmatched mode; otherwise the per-mode setting is cast straight to QUALITY, so the
            // stored numbers must match that enum's values.
            if (!GameConfiguration.IsInit())
            {
                return PVPRoomHelper.QUALITY.HIGH;
            }

            switch (_curQualityuMode)
            {
                case UIHelper.QualityMode.PVP:
                    return (PVPRoomHelper.QUALITY)GameConfiguration.Instance.quality;
                case UIHelper.QualityMode.STORY:
                    return (PVPRoomHelper.QUALITY)GameConfiguration.Instance.qualityStory;
                case UIHelper.QualityMode.SCORE_BATTLE:
                    return (PVPRoomHelper.QUALITY)GameConfiguration.Instance.qualityScoreBattle;
                case UIHelper.QualityMode.EVENT_STORY:
                    return (PVPRoomHelper.QUALITY)GameConfiguration.Instance.qualityEventStory;
                case UIHelper.QualityMode.FAM:
                    return (PVPRoomHelper.QUALITY)GameConfiguration.Instance.qualityFam;
                default:
                    return PVPRoomHelper.QUALITY.HIGH;
            }
        }

        public static bool isQualityTypeCheck(bool bMyAvatar)
        {
            // LOW quality answers true for every avatar; MEDIUM answers true only for other
            // players' avatars (bMyAvatar false); HIGH answers false.
            if (isQualityTypeCheck())
            {
                return true;
            }

            if (_curQualityuMode != UIHelper.QualityMode.NONE)
            {
                if (GetQualityType() == PVPRoomHelper.QUALITY.MEDIUM)
                {
                    return !bMyAvatar;
                }
            }
            return false;
        }

        public static bool isQualityTypeCheck()
        {
            // With mode NONE this returns false without consulting the configuration.
            if (_curQualityuMode != UIHelper.QualityMode.NONE)
            {

                if (GetQualityType() == PVPRoomHelper.QUALITY.LOW)
                {
                    return true;
                }
            }
            return false;
        }

        //  현재가 GM토너먼트 모드이냐?!
        static UIHelper.RegistType _gamePageRegistType;
        public static UIHelper.RegistType ToGamePageRegistType
        {
            get { return _gamePageRegistType; }
            set { _gamePageRegistType = value; }
        }

        public static bool IsGmTournament
        {
            get
            {
                // Reading has a side effect: any value other than GM or USER is rewritten to USER,
                // while GM stays in place until it is assigned again.
                bool result = _gamePageRegistType == UIHelper.RegistType.GM;
                if (result == false)
                {
                    if (_gamePageRegistType != UIHelper.RegistType.USER)
                    {
                        _gamePageRegistType = UIHelper.RegistType.USER;
                    }
                }
                return result;
            }
        }

        //  토너먼트 캐릭 모드
        static int _tournamentTeamIdx;
        public static int TournamentTeamIdx
        {
            get { return _tournamentTeamIdx; }
        }

        static int _tournamentModeIdx;
        public static int TournamentModeIdx
        {
            get { return _tournamentModeIdx; }
        }

        static bool _isTournamentGradeOff;
        public static bool IsTournamentGradeOff
        {
            get { return _isTournamentGradeOff; }
        }

        /// <summary>
        /// The only way to set these three tournament fields; Clear does not reset them.
        /// </summary>
        public static void SetTournamentInfo(int pTeamIdx, int pModeIdx, bool pIsGardeOff)
        {
            _tournamentTeamIdx = pTeamIdx;
            _tournamentModeIdx = pModeIdx;
            _isTournamentGradeOff = pIsGardeOff;
          
        }

        static int _userTournamentId;
        public static int UserTournamentId
        {
            get { return _userTournamentId; }
            set { _userTournamentId = value; }
        }

        static string _userTournamentPassword;
        public static string UserTournamentPassword
        {
            get { return _userTournamentPassword; }
            set { _userTournamentPassword = value; }
        }

        public static void Clear()
        {
            // isWorldServer is assigned directly below, not through IsWorldServer, so no
            // keep-alive change or NetManager call happens and _nowGameServer keeps its last
            // value. ShowedPlusStore, ShowedSurpriseStore, ShowedPayEvent, the event story fields
            // and the tournament fields are not reset here.
            EventKey = new List<string>();
            _showedPacakage = false;
            _gameServer = null;
            _kickReason = Kick.NONE;
            isWorldServer = false;
            _nowServerTxT = string.Empty;
            _nowServerID = string.Empty;
            // ServerNum overwrites this from NowServerID on its next read, so after Clear that
            // read gives 0 through the empty ID.
            _serverNum = 0;
            _attendDate = default(DateTime?);
            _originUserSeq = -1;
            _originToken = string.Empty;
            _originKa = string.Empty;

            SelectStageIndex = -1;
            SelectEpisodeIndex = -1;
            SelectBossStage = false;
            SelectSenarioMode = UIHelper.Scenario.NORMAL;
            GameMode = UIHelper.GameMode.NONE;
            toPvpMode = UIHelper.PvpMode.ALL;
            toScoreBTMode = UIHelper.ScoreBattleRankMode.HARD;

            _curQualityuMode = UIHelper.QualityMode.NONE;
        
            // Assigned through the property, which has no extra logic, so this matches a direct
            // field write.
            ChanceLevel = 0;
            UpdatePvpRoomFindOption(UIHelper.PvpMode.ALL, UIHelper.PvpCategory.ALL, UIHelper.PvpRoomQuiteMode.IGNORE, 0);
        }
    }
}
