using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using static PVPLobby_NetHandler;
using GameLib;

// PVPRoom PVPLobby 공통 부분을 Base에 넣는다.

public abstract class BaseRoom : UIBaseState
{
    // 네트웍 통신 UI Contoroller
    public PVPUINetController pvpNet;

    // 룸에 대한 정보
    [SerializeField]
    protected RoomInfo info = new RoomInfo();

    protected PVPLobby_NetHandler.BattlePartyInfo battlePartyInfo;
    protected bool _userAuto;
    protected uint _reserveOrder;

    /// <summary>
    /// Marks that per-game properties have been set up, so the setup runs only once per game.
    /// </summary>
    protected bool _OneGameStartSetting = false;//매게임마다 프로퍼티 생성 설정때한번

    /// <summary>
    /// Set once game start begins so a repeated start packet does not start the game again.
    /// </summary>
    protected bool bRecvPlay = false; // 게임을 시작하기 시작했으니 다시 시작하지 못하도록 막아 주자.

    protected static readonly float SYNC_TIME = 6;

    // 현재 방의 모드
    public UIHelper.PvpMode GetMode
    {
        get { return info.GetMode; }
    }

    public bool OneGameStartSetting
    {
        get { return _OneGameStartSetting; }
        set { _OneGameStartSetting = value; }
    }

    public bool RecvPlay
    {
        get { return bRecvPlay; }
        set { bRecvPlay = value; }
    }

    #region UI States Enum

    // 게임 상태 모드
    public enum ConfigState
    {
        NONE = 0,
        CONFIG,
    }

    // 유저 슬롯 상태
    public enum UserState
    {
        /// <summary>
        /// The numeric values are kept as they stand because slot states are converted from the
        /// server's uint status in OnUpdateSlotStatus.
        /// </summary>
        EMPTY = 0,
        IDLE = 1,
        READY = 2,
        LOCK = 8,
        MASTER = 9,
    }

    // 팀 정보
    public enum Team
    {
        /// <summary>
        /// NOT_PLAY uses 9 rather than the next number, so team values cannot be treated as a
        /// contiguous range.
        /// </summary>
        NONE = 0,
        BLUE = 1,
        RED = 2,
        GREEN = 3,
        NOT_PLAY = 9,
    }

    // 찬스모드 레벨
    public enum Chance
    {
        NONE = 0,
        LEVEL1 = 1,
        LEVEL2 = 2,
        LEVEL3 = 3,
        LEVEL4 = 4,
        LEVEL5 = 5,
    }

    // 방 잠금 표시 상태
    public enum LockDownState
    {
        NONE = 0,
        DISPLAY = 1,
        HIDE = 2,
        PASS_HIDE = 3,
    }

    #endregion

    #region CreateTurn

    // 플레이어 중에 플레이어 행동영역에 정보를 취합하기 위한 구조체
    // 슬롯 번호, 유저 시퀀스, 슬롯 상태, 팀 상태
    // 이외의 플레이어 정보(아바타, 의상, 상태효과 등)에 대한 정보는 foeach 해서
    // 슬롯을 돌고 해당 정보에 대한 첫번치 데이터를 가져와서 처리한다.
    public class PlayerInfo
    {
        public long Seq;                // 유저 시퀀스
        public uint Slot;               // 유저 슬롯
        public UserState state;         // 유저 슬롯 상태(비워있슴, 대기중, 준비됨, 잠김, 마스터)
        public Team team;               // 팀 정보 (없음, 블루, 레드)

        /**
       * 서버 실시간 변경 안됨. 방 입장시에만 적용.
       */
        public Chance chanceLevel;      //찬스모드 레벨
        public String vehicleId; //탈것 아이디
        private AvatarController _avatar;

        public PVPSYNC syncResult;

        public PlayerInfo(long pSeq, uint pSlot, UserState pState, Team pTeam, Chance pChanceLevel = Chance.NONE, string pVehicleID = "")
        {
            Seq = pSeq;
            Slot = pSlot;
            state = pState;
            team = pTeam;
            chanceLevel = pChanceLevel;
            vehicleId = pVehicleID;
        }

        #region Avatar Method
        public void RegAvatar(AvatarController pAvatar)
        {
            // Any previously registered avatar is torn down first, so a slot never holds two live
            // avatars.
            DelAvatar();

            _avatar = pAvatar;
        }

        public void DelAvatar()
        {
            // The avatar leaves room mode before its GameObject is destroyed, since it cannot be
            // called after destruction. DestroyImmediate removes it within this frame.
            if (_avatar != null)
            {
                _avatar.ExitRoomMode();
                GameObject.DestroyImmediate(_avatar.gameObject);
            }

            // The reference is cleared even when nothing was registered, so calling this twice is
            // harmless.
            _avatar = null;
        }

        public AvatarController GetAvatar()
        {
            return _avatar;
        }
        #endregion
    }

    // 방 정보
    public class RoomInfo
    {
        public int Seq;
        public uint Mode;
        public uint Cate;
        public uint Phase;
        public uint MasterSlot;
        public uint bgColor;
        public uint txtColor;
        public uint maxSlot;
        public uint tournType;
        public PVPResult Status;
        public bool isVip;
        public bool isAlreadyPlay;
        public bool isMovable;
        public bool isQuiet;
        public bool isGradeOff;
        public bool isTmPointType;
        public bool hasFreepass;
        public bool isPassLock;
        public PVPDataRoom.TeamMode teamMode;
        public PVPDataRoom.ObserverMode observerMode;
        public string topic;
        public string stage;
        public string music;
        public LockDownState lockDownDisplay;

        public RoomInfo() { }

        /// <summary> A copy of another room's settings (field by field). </summary>
        public RoomInfo(RoomInfo pOther)
        {
            foreach (System.Reflection.FieldInfo field in typeof(RoomInfo).GetFields())
                field.SetValue(this, field.GetValue(pOther));
        }

        public UIHelper.PvpMode GetMode
        {
            // Mode and Cate are cast straight to the enums; an unknown server value yields an
            // unnamed enum value rather than an error.
            get { return (UIHelper.PvpMode)(int)Mode; }
        }

        public UIHelper.PvpCategory GetCate
        {
            get { return (UIHelper.PvpCategory)(int)Cate; }
        }

        public override string ToString()
        {
            // Debug text listing every field in declaration order; keep the index list in step
            // when adding fields.
            return string.Format("seq = {0}  Mode = {1}  Cate = {2}  Phase = {3}  MasterSlot = {4}  bgColor = {5}  txtColor = {6}  maxSlot = {7}  tournType = {8}  Status = {9}  isVip = {10}  isAlreadyPlay = {11}  isMovable = {12}  isQuiet = {13}  isGradeOff = {14}  isTmPointType = {15}  hasFreepass = {16}  isPassLock = {17}  teamMode = {18}  observerMode = {19}  topic = {20}  stage = {21}  music = {22}  lockDownDisplay = {23}",
                new object[] { Seq, Mode, Cate, Phase, MasterSlot, bgColor, txtColor, maxSlot, tournType, Status, isVip, isAlreadyPlay, isMovable, isQuiet, isGradeOff, isTmPointType, hasFreepass, isPassLock, teamMode, observerMode, topic, stage, music, lockDownDisplay });
        }

        // 방 설정 정보 적용
        public void ApplyConfigInfo(uint pRoomMode, uint pRoomCategory, string pRoomName, bool pIsLockDown, uint pBGColor, uint pTxtColor, PVPDataRoom.ObserverMode pObSet, bool pIsQuiet, string pStage, string pMusic, uint pPhase, PVPDataRoom.TeamMode pTeamMode, bool pPasswordLock)
        {
            Mode = pRoomMode;
            Cate = pRoomCategory;
            topic = pRoomName;
            lockDownDisplay = GetDisPlayType(pIsLockDown, pPasswordLock);
            bgColor = pBGColor;
            txtColor = pTxtColor;
            observerMode = pObSet;
            isQuiet = pIsQuiet;
            stage = pStage;
            music = pMusic;
            Phase = pPhase;
            teamMode = pTeamMode;
            isPassLock = pPasswordLock;
        }

        private static LockDownState GetDisPlayType(bool pIsLockDown, bool pPasswordLock)
        {
            // The lock-down flag wins over the password flag: lock-down true gives DISPLAY
            // whatever the password flag; otherwise password true gives PASS_HIDE, false gives
            // HIDE.
            if (pIsLockDown)
                return LockDownState.DISPLAY;

            return pPasswordLock ? LockDownState.PASS_HIDE : LockDownState.HIDE;
        }

        // 서버에서 받은 방 정보 적용
        public void ApplyRoomInfo(PVPDataRoom pData)
        {
            Seq = pData.Seq;
            Status = pData.Status;
            MasterSlot = pData.MasterSlot;
            isVip = pData.isVip;
            isAlreadyPlay = pData.isAlreadyPlay;
            maxSlot = pData.maxSlot;
            isMovable = pData.isMovable;
            // The server sends flags as numbers: toggleGrade 0 means grade on (as the room's
            // grade button reads it), and only hasFreepass 1 or quiteMode 1 count as true, so
            // any other value reads as false.
            isGradeOff = pData.toggleGrade != 0;
            tournType = pData.tournType;
            hasFreepass = pData.hasFreepass == 1;
            bool quiet = pData.quiteMode == 1;

            // Room-level fields are set before the shared config step, which then overwrites Mode,
            // Cate, topic, colors, stage, music, Phase, team and lock fields from the same packet.
            ApplyConfigInfo(pData.Mode, pData.Cate, pData.topic, pData.LockDown, pData.bgColor, pData.txtColor, pData.observerMode, quiet, pData.stage, pData.music, pData.Phase, pData.teamMode, pData.isPassLock);
        }

        public static bool operator !=(RoomInfo pInfo, PVPDataRoom pData)
        {
            return !(pInfo == pData);
        }

        public static bool operator ==(RoomInfo pInfo, PVPDataRoom pData)
        {
            // A null on either side is equal only when both are null, so a null RoomInfo never
            // reads as matching server data.
            if (object.ReferenceEquals(pInfo, null) || object.ReferenceEquals(pData, null))
                return object.ReferenceEquals(pInfo, null) && object.ReferenceEquals(pData, null);

            // Only stage, music, phase and team mode are compared; a change in topic, colors, lock
            // state or any other field still counts as equal. The string fields must be non-null
            // on the RoomInfo side or this throws.
            return pInfo.stage.Equals(pData.stage)
                && pInfo.music.Equals(pData.music)
                && pInfo.Phase == pData.Phase
                && pInfo.teamMode == pData.teamMode;
        }

        /// <summary>
        /// Equals and GetHashCode keep reference semantics, so the RoomInfo-to-PVPDataRoom
        /// operators never affect collections or dictionary lookups.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Decrements both color indices in place; each call shifts them again, so it must run once
        /// per received value. A value of 0 wraps to uint.MaxValue.
        /// </summary>
        public void VipColorToArrayValue()
        {
            txtColor--;
            bgColor--;
        }

        // 설정이 같으면 true, 다르면 새 설정을 적용하고 false
        public bool CheckSet(byte pRoomMode, byte pRoomCategory, string pRoomName, bool pIsLockDown, byte pBGColor, byte pTxtColor, PVPDataRoom.ObserverMode pObSet, bool pIsQuiet, string pStage, string pMusic, byte pPhase, PVPDataRoom.TeamMode pTeamMode, bool pPasswordLock)
        {
            // Lock state is compared through the derived display value, so lock and password pairs
            // that map to the same LockDownState count as unchanged here, while isPassLock is
            // still compared on its own below.
            bool sameDisplay = lockDownDisplay == GetDisPlayType(pIsLockDown, pPasswordLock);

            // topic, stage and music are compared with Equals on the stored values, so a null
            // stored string throws instead of reading as a difference.
            if (Mode == pRoomMode
                && Cate == pRoomCategory
                && topic.Equals(pRoomName)
                && sameDisplay
                && bgColor == pBGColor
                && txtColor == pTxtColor
                && observerMode == pObSet
                && isQuiet == pIsQuiet
                && stage.Equals(pStage)
                && music.Equals(pMusic)
                && Phase == pPhase
                && teamMode == pTeamMode
                && isPassLock == pPasswordLock)
            {
                return true;
            }

            // Only the differing path writes the new settings and recomputes isMovable; a matching
            // call leaves isMovable as it was.
            ApplyConfigInfo(pRoomMode, pRoomCategory, pRoomName, pIsLockDown, pBGColor, pTxtColor, pObSet, pIsQuiet, pStage, pMusic, pPhase, pTeamMode, pPasswordLock);
            // Example: ObserverMode.NOT_ALLOW gives isMovable false; any other observer mode gives
            // true. This overrides the value last taken from ApplyRoomInfo.
            isMovable = observerMode != PVPDataRoom.ObserverMode.NOT_ALLOW;
            return false;
        }
    }

    public delegate List<PVPRoomHelper.ObserverInfo.Observer> GetObserverList();
    public delegate List<T> GetPlayerList<T>() where T : PlayerInfo;
    public delegate RoomInfo GetRoomInfo();

    #endregion

    #region UpdateTurn

    public enum MoveResultPos
    {
        /// <summary>
        /// FAIL is 0, the default of an unset byte, so an absent result reads as failure.
        /// </summary>
        FAIL = 0,
        PLAYER,
        OBSERVER,
    }
    public enum ObserverActionMode
    {
        JOIN_OBSERVER = 0,
        RESERVE_PLAYER,
        RESERVE_CANCEL,
        MIDDLE_ENTRY,
        /// <summary>
        /// NONE is 255 so it sits outside the real action values and fits in a byte.
        /// </summary>
        NONE = 255
    }
    #region AllCallBack
    //========================= Network CallBack =========================
    // 공용(PVPLobby, PVPRoom)

    // 해당 채널이 변경되었을때,
    public virtual void OnUpdateCurrentChannel(uint pWhere, int pNumber) { }

    // 새로운 방정보가 넘어왔을때 
    public virtual void OnRefresh_ROOM(PVPDataRoom pData, bool pisRejoin = false) { }

    // 배틀파트 정보가 넘어왔을때
    public virtual void OnRefresh_BattlePartyInfo(BattlePartyInfo pInfo) { }

    // 특정 슬롯 정보가 변경되었을때
    public virtual void OnUpdateSlotStatus(uint pUpdateSlot, uint pUpdateStatus) { }

    // 특정 슬롯 팀 정보가 변경되었을때
    public virtual void OnUpdateSlotTeam(uint pUpdateSlot, uint pUpdateTeam) { }

    // 방 설정이 변경되었을때
    public virtual void OnUpdateConfiguration(byte pRoomMode, byte pRoomCategory, string pRoomName, bool pIsLockDown, byte pBGColor, byte pTxtColor, PVPDataRoom.ObserverMode pObSet, bool pIsQuiet, String pStage, String pMusic, byte pPhase, PVPDataRoom.TeamMode pTeamMode, byte[] pSlot, bool pPasswordLock, byte pCrewGroup, byte pCrew) { }

    //<< League Plan 2016
    public virtual void OnInviteNewRoom(int pRoomSeq, string pPassword) { }
    //>> League Plan 2016

    //========================= Network CallBack =========================
    // 방설정 완료 패킷(PVPRoom)

    // 방 설정 수정 결과 패킷이 넘어왔을때
    public virtual void OnReciveRoomStatus(PVPResult pStatus) { }

    //<< Beatup Plan 2016
    // 게임 시작하지 못할 경우 버튼을 다시 활성화 시켜주자.
    // OnUpdateSyncStatus, OnUpdate_BattlePartyInfo, OnUpdate_BattlePartyGroupInfo 등의 조건으로
    // 게임시작을 시도할경우, 시도에 실패 할 경우, 실패 처리
    //>> Beatup Plan 2016
    public virtual void OnBeginFailur() { }

    // 메인 방에 유저가 추가되었을때
    public virtual void OnEnterUser(long pEnterSeq, uint pEnterSlot, BaseRoom.UserState pEnterState, BaseRoom.Team pTeam, bool pAutoSpwanAvatar = true, string pVehicleId = "") { }

    // 메인 방에 유저가 나갔을때
    public virtual void OnReciveExitUser(long pUserSeq, uint pExitSlot, uint pMasterSlot, bool pVip, uint pBgColor, uint pTxtColor) { }

    // 메인 방에 방장이 변경되었을때
    public virtual void OnUpdateRoomMasterInfo(uint pPrevSlot, uint pNowSlot, uint pVip, uint pBgIdx, uint pTxtIdx) { }

    // 메인 방에 플레이어 자리(예약)를 구매후 보고 받을때,
    public virtual void OnReservePlayer(uint pResult, uint pOrder) { }

    //========================= Network CallBack =========================
    // 플레이어 움직임(Ready, UnReady, Move)
    public virtual void OnMoveSlot(bool pBroadCast, Int64 pUserSeq, byte pAfterMovePos, byte pSlot, byte pMasterSlot, byte pVipRoom, byte pBackgroundBg, byte pTitleColor, byte pMoveResult = 0) { }

    //========================= Network CallBack =========================
    // 옵져버 관련 내용(PVPRoom or PVPObserver)

    // 옵져버 슬롯으로 입장했을때(입장만 하고 레디 버튼 누르지 않았을때)
    public virtual void OnEnterObserver(uint pSlot, Int64 pSeq, string pNick, string pDeco) { }

    // 옵져버 목록이 넘어왔을때(디코 정보 / 방장 시퀀스 / 시퀀스)
    public virtual void OnReceiveObserverList(PVPRoomHelper.ObserverInfo pObserverInfo) { }

    // 방장이 옵져버를 강퇴했을때
    public virtual void OnReceiveObserverBan(Int64 pSenderSeq, uint pObSlot, long pUserSeq) { }

    // 방장이 플레이어를 강퇴했을때
    public virtual void OnUpdateBanUser(uint pBanSlot) { }

    //========================= Network CallBack =========================
    // (PVPLobby + PVPRoom)
    public virtual void OnShowInvitePeerPop(List<long> pInviteList) { }

    //========================= Network CallBack =========================
    // 게임시작 유져 모드
    #region Refresh BattlePartyGroup

    // 배틀파트 그룹인포가 넘어왔을때
    public virtual void OnReceiveBattlePartyGroupInfo(BattlePartyGroupInfo pInfo) { }

    #region PVPPlayerActionButton UI CallBack

    public delegate void OnClickedCommonUI();
    public delegate bool OnValidPermissionFun(bool pNeedMaster, string pMsg = null);
    public delegate bool OnValidBundleVersion();

    public delegate void OnClickedBTGroupInfoUI(int pGroup);
    public delegate void OnClickedFunAvatarUI(uint pSlotIdx);

    #endregion

    #endregion

    // 비코디이미지, 오토아바타이미지 선택에 대한 결과를 서버로 보내자.
    public virtual void OnResultCodyUpdateFromServer(int pCodySeq, PVPCodyMount pResult) { }
    public virtual void OnResultVehicleUpdateFromServer(string pVehicleId, PVPVehicleWear pResult) { }

    public virtual void OnUpdateCostumeByP2P(uint pSlot, Int64 pSeq, string pUpdateCostumeIDs) { }
    public virtual void OnUpdateVehicleByP2P(uint pSlot, Int64 pSeq, string pUpdateCostumeIDs) { }
    public virtual void OnReceiveSendEffectByP2P(Int64 pSenderSeq, uint pTargetSlot) { }
    public virtual void OnCompleteShareCostume(uint pSlot, Int64 pSeq) { }
    public virtual void OnCompleteShareChanceLevel(uint pSlot, uint pChanceLevel) { }
    public virtual void OnCompleteShareChanceLevelList(Int64 pSenderSeq, Int64 pTargetSeq, string pSlot, string pChanceLevel) { }

    public virtual void OnCommonBegin(string pMusic, string pStageKey, bool pIsPlayer, byte[] pBeatupKey) { }
    public virtual void OnBeginPVPGame(string pMusic, string pStageKey) { }
    public virtual void OnBeginPVPBeatupGame(string pMusic, string pStageKey, byte[] pBeatupKey) { }
    public virtual void OnBeginObserverUser(string pMusic, string pStageKey) { }

    /// <summary> 비트업방 또는 배트업 관전방에서만 사용 </summary> 
    public virtual void OnBeginAllSync(int pRemainTime) { }

    public virtual void OnUpdateSyncStatus(uint pSlot, Int64 pSeq, PVPSYNC pResult) { }

    #endregion

    #endregion

    public virtual void UpdateGradeOnOffUI(int pIsUse) { }
}
