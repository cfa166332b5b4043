/*
 * Sends lobby requests to the server and turns the server's replies into calls on a
 * PVPUINetController. Each REQ_ method takes its arguments, usually unboxed from an object array,
 * and sends them as a named server message through Call, addressed to the server handle that Init
 * borrows from the main UDP handler. Each receive method reads its message fields strictly in wire
 * order, wraps them in holders such as PVPDataRoom, RListObj or BattlePartyInfo where needed, and
 * hands them to the controller. The isChnageRoom flag ties a room-change request to the next
 * sJoinRoom reply. ConvertDataRoom is the shared decoder for the join, config-join and room-info
 * replies. Init must run before anything else, because requests need the server handle and replies
 * need the controller.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;

public partial class PVPLobby_NetHandler : GameLib.NetUDPHandler
{
    /// <summary>
    /// Receives every decoded reply. Init sets it by searching the scene, so it is null until Init
    /// runs, and stays null if the scene has no PVPUINetController.
    /// </summary>
    private PVPUINetController pvpNetController;
    /// <summary>
    /// REQ_CHANGROOM sets this flag and sJoinRoom clears it after passing it on. That way the join
    /// reply that follows a room change is reported as a change, not as a fresh entry.
    /// </summary>
    private bool isChnageRoom;

    // 로비 서버에 요청 show_yn              Y or N
    private void REQ_DATE_MATCHING(params object[] pParam)
    {
        // pParam goes to Call as given, with no count or type checks here, so callers must supply
        // the fields the qDateMatching message expects.
        Call("qDateMatching", new GameLib.NetUser[] { server }, pParam);
    }

    // slot_idx search_level  findmale
    // 서버에 데이트 취소 요청
    private void REQ_DATE_CANCEL()
    {
        Call("qDateCancel", server);
    }

    
    // or_num target_seq couple_yn
    private void REQ_DATE_COUPLE(params object[] pParam)
    {
        // Like the other date requests, this passes pParam straight through without casting or
        // checking.
        Call("qDateCouple", new GameLib.NetUser[] { server }, pParam);
    }

    // 요청 x
    private void REQ_REDATE_COUPLE(params object[] pParam)
    {
        Call("qReDateCouple", new GameLib.NetUser[] { server }, pParam);
    }


    // target_seq send coupon_yn
    private void REQ_DATE_SOMETHING_COUPLE(params object[] pParam)
    {
        // The method name and the message name differ; the server only sees qDateCoupleRes.
        Call("qDateCoupleRes", new GameLib.NetUser[] { server }, pParam);
    }

    private void REQ_DATE_GIFT(params object[] pParam)
    {
        Call("qDateGiftPopUp", new GameLib.NetUser[] { server }, pParam);
    }

    private void REC_DATE_MESSAGE(params object[] pParam)
    {
        // Despite its REC prefix, this sends a request: it posts qDateMsgPhoto with the given
        // parameters.
        Call("qDateMsgPhoto", new GameLib.NetUser[] { server }, pParam);
    }


    /////////////////////////
    /// 응답
    ///////////////////////
    // sDateWaiting
    private void sDateWaiting(GameLib.NetMessage pNetMsg)
    {
        // The message has no fields; only its arrival matters.
        pvpNetController.OnReceiveDateWaiting();
    }

    // bDateSuccess
    private void bDateSuccess(GameLib.NetMessage pNetMsg)
    {
        // The room number is read as a 64-bit value here, while bDateJoinRoom reads a 32-bit room
        // number.
        long roomNum = pNetMsg.Int64;
        pvpNetController.OnReceiveDateSuccessMatching(roomNum);
    }


    // bDateJoinRoom
    private void bDateJoinRoom(GameLib.NetMessage pNetMsg)
    {
        bool canBuyItem = false;
        Int32 roomNum = pNetMsg.Int32;
        // A zero byte means the item can be bought. Any other value makes the handler return
        // without notifying the controller.
        canBuyItem = pNetMsg.UInt8 == 0;
        Int64 maleSeq = pNetMsg.Int64;
        Int64 femaleSeq = pNetMsg.Int64;
        // The return comes only after both user sequences are read, so the whole message is
        // consumed on either path.
        if (canBuyItem == false) return;
        pvpNetController.OnReceiveDateJoin(maleSeq, femaleSeq);
    }

    // sDateCoupleAlready
    private void sDateCoupleAlready(GameLib.NetMessage pNetMsg)
    {
        pvpNetController.OnReceiveDateUserCoupleAlready();
    }

    /*
     * target_seq send bool
     */
    // sDateCouple
    private void sDateCouple(GameLib.NetMessage pNetMsg)
    {
        // Zero means the send succeeded. bDateCoupleRes uses one for success, so each reply keeps
        // its own convention.
        bool success = pNetMsg.UInt8 == 0;

        pvpNetController.OnReceiveDateSendSuccess(success);
    }

    /*
     * answerSeq 128, send 1
     */
    // bDateCouple
    private void bDateCouple(GameLib.NetMessage pNetMsg)
    {
        Int64 answerSeq = 0;
        bool isGiftWrap = false;
        answerSeq = pNetMsg.Int64;
        // Only the value one marks the request as gift-wrapped; zero or any other byte reads as
        // plain.
        isGiftWrap = pNetMsg.UInt8 == 1;
        pvpNetController.OnReceiveDateCoupleRequest(answerSeq, isGiftWrap);
    }

    /*
     * answer_seq, answer
     */
    private void sDateCoupleRes(GameLib.NetMessage pNetMsg)
    {
        byte byteAnswer = 0;
        bool isSuccess = false;
        byteAnswer = pNetMsg.UInt8;
        // One byte yields three outcomes. 0 gives success; 2 gives failure with the no-reset flag
        // set; any other value, for example 1, gives false for both flags.
        isSuccess = byteAnswer == 0;
        bool isNoReset = byteAnswer == 2;
        pvpNetController.OnReceiveDateAnswerSuccess(isSuccess, isNoReset);
    }

    /*
     * target seq, send, 
     */
    // bDatecoupleRes
    private void bDateCoupleRes(GameLib.NetMessage pNetMsg)
    {
        // In this reply, success is the value one.
        bool isSuccess = pNetMsg.UInt8 == 1;
        pvpNetController.OnReceiveDateSuccessCouple(isSuccess);
    }

    /// <summary>
    ///  target_seq  gift_path  text_gift,
    /// </summary>
    // bDateGiftPopUp
    private void bDateGiftPopUp(GameLib.NetMessage pNetMsg)
    {
        string giftPath, giftText;
        int packageNum;

        // Both strings come first on the wire, then the 32-bit package number.
        giftPath = pNetMsg.String;
        giftText = pNetMsg.String;
        packageNum = pNetMsg.Int32;
        pvpNetController.OnReceiveDateGift(giftPath, giftText, packageNum);
    }

    /// <summary>
    ///target_seq msg_path ment msg_type
    /// </summary>
    // bDateMsgPhoto
    private void bDateMsgPhoto(GameLib.NetMessage pNetMsg)
    {
        Int64 targetSeq = pNetMsg.Int64;
        string msgPath = pNetMsg.String;
        string giftText = pNetMsg.String;
        byte msgType = pNetMsg.UInt8;
        // The controller takes the message type before the path and text, which is a different
        // order from the read order.
        pvpNetController.OnReceiveDatePhotoMessage(targetSeq, msgType, msgPath, giftText);
    }


    public PVPLobby_NetHandler Init()
    {
        // Keep-alive is turned off for this handler before it takes over the main handler's
        // connection fields.
        isKeepAliveEnabled = false;

        // 메인에 설정한 서버 측 핸들러로 교체한다.
        server = GameLib.NetUDPController.Instance.mainHandler.server;
        // The client and owner come from the same main handler as the server handle, so all three
        // refer to one connection setup.
        netUdpClient = GameLib.NetUDPController.Instance.mainHandler.netUdpClient;
        owner = GameLib.NetUDPController.Instance.mainHandler.owner;
        // Looked up once, here. The receive handlers use this reference without a null check.
        pvpNetController = UnityEngine.Object.FindObjectOfType<PVPUINetController>();
        // Cleared so that a stale room-change flag cannot mark the first join reply after setup.
        isChnageRoom = false;
        // Returns the handler itself so creation and setup can be chained.
        return this;
    }

    private void REQ_EXITROOM()
    {
        Call("qLeave", server);
    }

    // 검색 요청
    private void REQ_PLAYERHISTORY()
    {
        Call("qUserHist", server);
    }

    // 검색 요청
    private void REQ_ROOMHISTORY()
    {
        Call("qRoomHist", server);
    }

    // 룸 리스트 요청
    private void REQ_CONDITIONSHOWROOMS(object[] param)
    {
        // The open flag in param[0] goes out as 1 when true and 0 when false. param[0] must be a
        // boxed bool.
        byte OpenClosePass = 1;
        if ((bool)param[0] == false)
            OpenClosePass = 0;
        // RequestShowRoomList passes mode, category, quiet mode and BPM, in that order.
        byte mode = (byte)param[1];
        // Each of these is a direct unbox, so the caller must box real byte values. A boxed int
        // here throws InvalidCastException before anything is sent.
        byte Cate = (byte)param[2];
        byte quiet = (byte)param[3];
        byte bpm = (byte)param[4];
        // The server handle goes last, after the five filter bytes.
        Call("qRoomIdList", OpenClosePass, mode, Cate, quiet, bpm, server);
    }

    // 방의 상태를 요청
    public void REQ_ROOMSTATUS(int pRoomNumber)
    {
        Call("qRoomStatus", pRoomNumber, server);
    }

    // 방의 연결된 유저 정보를 요청
    public void REQ_ROOM_DETAIL(params object[] param)
    {
        // Only param[0] is used, and it must be a boxed int.
        Call("qRoomDetail", (int)param[0], server);
    }

    // 방을 입장
    private void REQ_IMMEDITLY_JOINROOM(params object[] param)
    {
        // Unlike REQ_JOINROOM, the parameters are passed through unchanged.
        Call("qJoinQuick", new GameLib.NetUser[] { server }, param);
    }

    // 방을 입장
    private void REQ_JOINROOM(params object[] param)
    {
        // param[0] must be a boxed int and param[1] a string or null. A failed cast throws before
        // the message is sent.
        int roomNum = (int)param[0];
        string password = (string)param[1];
        Call("qJoinRoom", roomNum, password, server);
    }

    // 마치 같은방에 사람이 들어온 것처럼 
    private void REQ_JOIN_USER(params object[] param)
    {
        // The user sequence must be boxed as long; a boxed int does not unbox to long.
        long userSeq = (long)param[0];
        string password = (string)param[1];
        Call("qPlayWith", userSeq, password, server);
    }

    // 마치 관람자가 들어온 것처럼 
    private void REQ_OBSERVER_USER(params object[] param)
    {
        long userSeq = (long)param[0];
        string password = (string)param[1];
        // Sends the same qWatchWith message, with the same argument types, as REQ_OBSERVER_WITH.
        Call("qWatchWith", userSeq, password, server);
    }

    // 대기실에 들어와 있는 유저의 정보를 요청
    private void REQ_CONNECT_USER_INFO(params object[] param)
    {
        long userSeq = (long)param[0];
        Call("qUserSimple", userSeq, server);
    }

    // 유저의 프로필 사진을 요청
    private void REQ_USER_PHOTO(params object[] param)
    {
        long userSeq = (long)param[0];
        Call("qPhoto", userSeq, server);
    }

    // 대기실을 만듬, REQ_ROOMINFO를 이용해서 입장.
    private void REQ_SPWANROOM(params object[] param)
    {
        // RequestHideSpwanRoom's order: mode, category, title, locked flag (boxed int), password,
        // bg and text colour, observer mode (boxed uint), quiet mode, music, BPM (boxed byte).
        byte roomMode = (byte)(int)param[0];
        // Mode, category and the locked flag are unboxed as int, then narrowed to byte. Narrowing
        // keeps only the low byte, so 300 would go out as 44.
        byte roomCate = (byte)(int)param[1];
        // Title, password and music go through ToString, so any boxed type is accepted, but a null
        // entry throws NullReferenceException.
        string roomTitle = param[2].ToString();
        byte roomLocked = (byte)(int)param[3];
        string roomPass = param[4].ToString();
        // The colours and observer mode arrive as boxed uint, so they need the uint unbox before
        // narrowing.
        byte roomBg = (byte)(uint)param[5];
        byte roomTxt = (byte)(uint)param[6];
        byte roomObserveMode = (byte)(uint)param[7];
        // Quiet mode and BPM must already be boxed bytes, because they are unboxed straight to
        // byte.
        byte roomQuite = (byte)param[8];
        string roomMusic = param[9].ToString();
        byte roomBpm = (byte)param[10];
        // Eleven room fields go out in this fixed order, followed by the server handle.
        Call("qMakeRoom", roomMode, roomCate, roomTitle, roomLocked, roomPass, roomBg, roomTxt, roomObserveMode, roomQuite, roomMusic, roomBpm, server);
    }

    // 대기실을 만듬, REQ_ROOMINFO를 이용해서 입장.
    private void REQ_ROOMINFO()
    {
        Call("qRoomInfo", server);
    }

    //// 대전모드 정보 요청
    private void REQ_BATTLEPARTY_INFO()
    {
        Call("qBtInfo", server);
    }

    private void REQ_CONFIGROOM(params object[] param)
    {
        Call("qConfigRoom", new GameLib.NetUser[] { server }, param);
    }

    private void REQ_CHANGROOM(params object[] pParam)
    {
        // bPlayer chooses between the player form and the watcher form of the change request. Both
        // forms send the room number and password.
        bool bPlayer = (bool)pParam[0];
        int nRoomNum = (int)pParam[1];
        string sPassword = (string)pParam[2];
        // The flag is raised before sending so that the sJoinRoom reply to this change is reported
        // as a room change.
        isChnageRoom = true;
        Call(bPlayer ? "qChangeRoom" : "qChangeRoomWatch", new GameLib.NetUser[] { server }, nRoomNum, sPassword);
    }

    // REQ_CONFIGROOM
    // 설정 변경 요청
    [System.Obsolete("Use REQ_CONFIGROOM", true)]
    private void REQ_CONFIG(params object[] param)
    {
        // The Obsolete attribute carries the error flag, so any call to this method is a compile
        // error.
        string roomTitle = (string)param[0];
        string roomPass = (string)param[1];
        byte roomObserveMode = (byte)(uint)param[2];
        byte roomQuite = (byte)(uint)param[3];
        Call("qConfig", roomTitle, roomPass, roomObserveMode, roomQuite, server);
    }

    // REQ_CONFIGROOM
    // 설정 변경 요청
    [System.Obsolete("Use REQ_BATTLEPARTY_CONFIG", true)]
    private void REQ_BATTLEPARTY_CONFIG(params object[] param)
    {
        // Also marked obsolete with the error flag, so compiled code cannot call it.
        string roomTitle = (string)param[0];
        string roomPass = (string)param[1];
        byte roomObserveMode = (byte)(uint)param[2];
        byte roomQuite = (byte)(uint)param[3];
        byte roomGradeOff = (byte)(uint)param[4];
        Call("qBtConfig", roomTitle, roomPass, roomObserveMode, roomQuite, roomGradeOff, server);
    }

    // 슬롯 Lock/Open 토글
    private void REQ_SLOT_LOCK(params object[] param)
    {
        byte SlotNum = (byte)(uint)param[0];// 변경하고자 하는 슬롯번호
        byte ToggleSlot = (byte)(uint)param[1];// true:대기실 false:대전
        Call("qLockSlot", SlotNum, ToggleSlot, server);
    }

    private void REQ_SLOT_READY(params object[] param)
    {
        byte SlotNum = (byte)(uint)param[0];// 변경하고자 하는 슬롯번호
        Call("qReady", SlotNum, server);
    }

    // 게임시작 여부 토글
    private void REQ_PREVENT_ROOM(bool pAllow)
    {
        byte bAllow = 0;
        // The value is inverted on the wire: allowing play sends 0, and blocking it sends 1.
        if (pAllow == false) bAllow = 1;
        Call("qLockRoom", bAllow, server);
    }

    private void REQ_BEGIN_GAME(params object[] param)
    {
        string roomPass = (string)param[0];
        string masterPass = (string)param[1];

        Call("qPlay", roomPass, masterPass, server);
    }

    // 비트업 vs 비트업 대전 시작
    private void REQ_BEGIN_BEATUP_GAME(params object[] param)
    {
        string roomPass = (string)param[0];
        string masterPass = (string)param[1];
        Call("qBeatPlay", roomPass, masterPass, server);
    }

    // 대기실에서 보이는 나의 상태 확인
    private void REQ_WHEREAMI()
    {
        Call("qAmIRoom", server);
    }

    // 강제 퇴장
    private void REQ_BAN_USER(uint pBanSlot)
    {
        // The slot is narrowed to one byte, so 257, for example, would go out as 1.
        Call("qBanish", (byte)pBanSlot, server);
    }

    private void REQ_IM_FINE(string pHash)
    {
        Call("qImFine", pHash, server);
    }

    // 초대 받을 수 있음
    private void REQ_INVITEABLE(bool isAble)
    {
        // The flag selects one of two message names instead of being sent as a value.
        Call(isAble ? "qInvitedOn" : "qInvitedOff", server);
    }

    // 초대 리스트 받기
    private void REQ_INVITE_LIST(params object[] param)
    {
        uint orderBy = (uint)param[0];// 0: 최근접속순, 1: 가나다순
        Call("qFriends", (byte)orderBy, server);
    }

    // 초대 요청
    private void REQ_IVITE_PEER(params object[] param)
    {
        long userseq = (long)param[0];
        // The room id is a boxed uint narrowed to one byte, unlike the 32-bit room numbers used by
        // the join requests.
        byte roomId = (byte)(uint)param[1];
        Call("qInvite", userseq, roomId, server);
    }

    // 팀 선택
    private void REQ_SET_TEAM(params object[] param)
    {
        byte team = (byte)(uint)param[0];
        Call("qTeam", team, server);
    }

    // 배틀파티 단원 설정
    private void REQ_BATTLEPARTY_GROUP(params object[] param)
    {
        // Both values are turned into text and converted with ConvertString instead of being
        // unboxed directly, so the caller's boxed type need not be byte.
        Call("qBtGroup", param[0].ToString().ConvertString<byte>(), param[1].ToString().ConvertString<byte>(), server);
    }

    // 플레이 정보 요청
    private void REQ_PLAY_INFO()
    {
        Call("qPlayInfo", server);
    }

    //// 코디 마운트 체인지 요청
    private void REQ_CODY_CHANGE(params object[] param)
    {
        int pCodyNum = (int)param[0];
        // The cody number is narrowed from int to short. In the default unchecked context, larger
        // values keep only their low 16 bits.
        Call("qCodyMount", (short)pCodyNum, server);
    }

    //// 코디 마운트 체인지 요청
    private void REQ_RIDE_CHANGE(params object[] param)
    {
        // Sends qWearVehi, the same message REQ_WEAR_VEHICLE sends, but gets the id through
        // ToString rather than a string cast.
        string pCodyNum = param[0].ToString();
        Call("qWearVehi", pCodyNum, server);
    }

    //// 코디 정보 공유
    private void REQ_CODY_SHARE(params object[] param)
    {
        uint target = (uint)param[0];
        long codyUserSeq = (long)param[1];
        string codyID = (string)param[2];
        // target is a boxed uint narrowed to one byte before sending.
        Call("shareCody", (byte)target, codyUserSeq, codyID, server);
    }

    //// 코디 정보 공유
    private void REQ_CODY_COMP(params object[] param)
    {
        uint target = (uint)param[0];
        long codyUserSeq = (long)param[1];
        Call("shareCompCody", (byte)target, codyUserSeq, server);
    }

            

    private void REQ_SYNC_CHK(params object[] param)
    {
        Call("sync_check", (int)param[0], server);
    }

    private void REQ_SYNC_RES(params object[] param)
    {
        uint target = (uint)param[0];
        long MyUserSeq = (long)param[1];
        // param[2] must be a boxed PVPSYNC. It goes out as its ordinal: WAIT is 0, CANCLE 1 and
        // COMPLETE 2.
        byte syncStatus = (byte)(int)(PVPSYNC)param[2];
        Call("sync_res", (byte)target, MyUserSeq, syncStatus, server);
    }

    private void REQ_EFFECT_SHARE(uint pSlot)
    {
        Call("shareEffect", (byte)pSlot, server);
    }

    /// 방장 위임
    private void REQ_MASTER_MANDATE(uint pSlot)
    {
        Call("qBossYield", (byte)pSlot, server);
    }

    /// 툴팁 정보 변경
    private void REQ_TOGGLE_GRADE(params object[] param)
    {
        uint pToggleGrade = (uint)param[0];
        Call("qToggleGrade", (byte)pToggleGrade, server);
    }

    // 착용 차량 변경
    private void REQ_WEAR_VEHICLE(params object[] param)
    {
        string vehicleId = (string)param[0];
        Call("qWearVehi", vehicleId, server);
    }

    /// 하트(방 안 멘트) 버튼 전송
    private void REQ_CHANCE_LEVEL(params object[] param)
    {
        uint target = (uint)param[0];
        uint roomMent = (uint)param[1]; // 36 5 버튼
        // Both values are narrowed to single bytes before sending.
        Call("shareChanceLevel", (byte)target, (byte)roomMent, server);
    }

    /// 하트(방 안 멘트) 리스트 전송
    private void REQ_LIST_CHANCE_LEVEL(params object[] param)
    {
        long targetSeq = (long)param[0];
        long roomMentSeq = (long)param[1];
        string photoMent = (string)param[2];
        string photo1m = (string)param[3];
        Call("shareChanceLevelList", targetSeq, roomMentSeq, photoMent, photo1m, server);
    }

    /// 관전자가 관전방으로 이동
    private void REQ_OBSERVER_MOVE(params object[] param)
    {
        // The parameters are ignored; the message carries no fields.
        Call("qGoToWch", server);
    }

    /// 플레이어 예약
    private void REQ_PLAYER_RESERVE(params object[] param)
    {
        uint canReserve = (uint)param[0];
        Call("qPlayRsrv", (byte)canReserve, server);
    }

    /// 관전자가 방 입장
    private void REQ_OBSERVER_JOIN(params object[] param)
    {
        int roomNum = (int)param[0];// 입장하고자 하는 방번호
        string roomPass = (string)param[1];// 비밀번호
        Call("qWatchRoom", roomNum, roomPass, server);
    }

    /// 유저와 같은 방 관전
    private void REQ_OBSERVER_WITH(params object[] param)
    {
        long UserSeq = (long)param[0];
        string roomPass = (string)param[1];// 비밀번호
        Call("qWatchWith", UserSeq, roomPass, server);
    }

    /// 관전자의 리스트 요청
    private void REQ_OBSERVER_LIST(params object[] param)
    {
        uint orderBy = (uint)param[0];// 최근접속순, 가나다순
        Call("qWatchers", (byte)orderBy, server);
    }

    /// 관전자 밴
    private void REQ_OBSERVER_BAN(params object[] param)
    {
        long UserSeq = (long)param[0];
        Call("qBanWch", UserSeq, server);
    }

#region bReceive

    #region ReceiveUserInfo
    private void sUserSimple(GameLib.NetMessage pNetMsg)
    {
        // C# evaluates constructor arguments left to right, so the wire order is: sequence, nick,
        // two 32-bit ints for level and grade, then gender, hair, face, the photo-use byte and the
        // decorated nick.
        ConnectUserInfo userInfo = new ConnectUserInfo
        (
            pNetMsg.Int64
            , pNetMsg.String
            , pNetMsg.Int32
            , pNetMsg.Int32
            , pNetMsg.String
            , pNetMsg.String
            , pNetMsg.String
            , pNetMsg.UInt8
            , pNetMsg.String
        );

        pvpNetController.OnReceiveConnectUserInfo(userInfo);
    }

    public partial class ConnectUserInfo
    {
        public long userSeq;
        public string nickName;
		public string gender;
		public string hair;
		public string face;
        public int lvl;
        public int grade;
        public Photo photo;
        public string deco_nick;

        /// <summary>
        /// Fills every field except the sequence with nulls and zeros. The zero photo flag makes
        /// photo.use "n".
        /// </summary>
        public ConnectUserInfo(long pSeq) : this(pSeq, null, 0, 0, null, null, null, 0, null) { }
        public ConnectUserInfo(long pSeq, string pNick, int pLvl, int pGrade, string pGender, string pHair, string pFace, uint pUsePhoto, string pDecoNick)
        {
            userSeq = pSeq; nickName = pNick; lvl = pLvl; grade = pGrade;
            gender = pGender; hair = pHair; face = pFace;
            // The URL starts empty. This message only supplies the use flag, and any nonzero byte
            // gives "y".
            photo = new Photo(string.Empty, pUsePhoto != 0u ? "y" : "n");
            deco_nick = pDecoNick;
        }
    }

    public partial class Photo
    {
		public string use;
        public string url;

        public Photo(string pUrl, string pUse) { url = pUrl; use = pUse; }
    }

	private void sPhoto(GameLib.NetMessage pNetMsg)
	{
        Int64 UserSeq = pNetMsg.Int64;
        string Url = pNetMsg.String;
        pvpNetController.OnReceiveConnectUserPhoto(UserSeq, Url);
	}

    private void sUserHist(GameLib.NetMessage pNetMsg)
    {
        List<long> userSeqList = null;
        // The count is a single byte, so the list holds at most 255 sequences. A count of zero
        // yields an empty list, never null.
        byte numOfSeq = pNetMsg.UInt8;
        uint i = 0;

        userSeqList = new List<long>();
        for (; i < numOfSeq; i++)
        {
            userSeqList.Add(pNetMsg.Int64);
        }
        pvpNetController.OnRecivePlayerHistorySeqList(userSeqList);
    }

    private void sRoomHist(GameLib.NetMessage pNetMsg)
    {
        List<int> dataNumList = null;
        int i = 0;
        // A leading count byte precedes the 32-bit room numbers, so a reply lists at most 255
        // rooms.
        byte numOfRoomNum = pNetMsg.UInt8;

        dataNumList = new List<int>();
        for (; i < numOfRoomNum; i++)
        {
            dataNumList.Add(pNetMsg.Int32);
        }
        pvpNetController.OnReciveRoomHistorySeqList(dataNumList);
    }

    private void sRoomIdList(GameLib.NetMessage pNetMsg)
    {
        List<int> dataNumList = null;
        int i = 0;
        // Same layout as sRoomHist; only the controller callback differs.
        byte numOfRoomNum = pNetMsg.UInt8;

        dataNumList = new List<int>();
        for (; i < numOfRoomNum; i++)
        {
            dataNumList.Add(pNetMsg.Int32);
        }
        pvpNetController.OnReciveRoomSeqList(dataNumList);
    }

    public partial class RListObj
    {
        /// <summary>
        /// One room row as built by sRoomStatus. The constructor copies its arguments with no
        /// checks.
        /// </summary>
        public int roomNum;
        public uint mode;
        public uint cate;

        public uint mCnt, fCnt, maxCnt;
        public uint state, bgColor, txtColor;

        public string title;

        public bool opened;
        public bool vip;
        public uint observerMode;

        public uint quiteMode;
        public uint gradeOffMode;

        public RListObj(int pRoomNum, uint pMode, uint pCate, uint pMCnt, uint pFCnt, uint pMaxCnt, uint pState, string pTitle, bool pOpened, bool pVip,
                        uint pBgColor, uint pTxtColor, uint pObserverMode, uint pQuiteMode, uint pGradeOffMode)
        {
            roomNum = pRoomNum; mode = pMode; cate = pCate;
            mCnt = pMCnt; fCnt = pFCnt; maxCnt = pMaxCnt; state = pState;
            title = pTitle; opened = pOpened; vip = pVip;
            bgColor = pBgColor; txtColor = pTxtColor; observerMode = pObserverMode;
            quiteMode = pQuiteMode; gradeOffMode = pGradeOffMode;
        }
    }

    private void sRoomStatus(GameLib.NetMessage pNetMsg)
    {
        Int32 roomSeq = pNetMsg.Int32;
        // The playing state is read second on the wire but ends up in the state field of RListObj.
        uint PlayingState = pNetMsg.UInt8;

        uint mode = pNetMsg.UInt8;
        uint cate = pNetMsg.UInt8;
        uint mCnt = pNetMsg.UInt8;
        uint fCnt = pNetMsg.UInt8;
        uint maxCnt = pNetMsg.UInt8;
        string title = pNetMsg.String;


        // Open is the value zero while VIP is the value one, so each of these two bytes has its
        // own convention.
        bool opened = pNetMsg.UInt8 == 0;
        bool vip = pNetMsg.UInt8 == 1;

        uint bgColor = pNetMsg.UInt8;
        uint txtColor = pNetMsg.UInt8;

        uint observerMode = pNetMsg.UInt8;

        uint quiteMode = pNetMsg.UInt8;
        uint gradeOffMode = pNetMsg.UInt8;
        RListObj roomSlot = new RListObj(roomSeq, mode, cate, mCnt, fCnt, maxCnt, PlayingState, title, opened, vip,
                                        bgColor, txtColor, observerMode, quiteMode, gradeOffMode);
        pvpNetController.OnReciveHideRoomSlot(roomSlot);
    }

    public partial class PVPRoomDetail
    {
        public partial class PlayerInfo
        {
            public long userseq;
			public string gender;
			public string head;
			public string face;
			public string nick;
			public uint lvl;
            public short grade;
            public string deco_nick;

            public Photo photo;

            public PlayerInfo(long pSeq, string pGender, string pHead, string pFace, string pNick, uint pLvl, short pGrade, Photo pPhoto, string pDecoNick)
            {
                userseq = pSeq; gender = pGender; head = pHead; face = pFace; nick = pNick;
                lvl = pLvl; grade = pGrade; photo = pPhoto; deco_nick = pDecoNick;
            }
        }

        public int roomSeq;
        public string musicID;
        public uint diff;
        public uint obCnt;
        public uint quiteMode;
        public uint toggleGrade;
        public List<PlayerInfo> playerList;
        public PVPRoomDetail(int pRoomNum, string pMusicID, uint pDiff, uint pObCnt, List<PlayerInfo> pList, uint pQuiteMode, uint pToggleGrade)
        {
            roomSeq = pRoomNum;
            musicID = pMusicID;
            diff = pDiff;
            obCnt = pObCnt;
            // A null list is replaced with an empty one, so playerList is never null after
            // construction.
            playerList = pList ?? new List<PlayerInfo>();
            quiteMode = pQuiteMode;
            toggleGrade = pToggleGrade;
        }
    }
    private void sRoomDetail(GameLib.NetMessage pNetMsg)
    {
        int roomSeq = pNetMsg.Int32;
        string musicID = pNetMsg.String;
        uint diff = pNetMsg.UInt8;
        // The player count comes before the players. The observer count, quiet mode and grade
        // toggle follow them, so the tail can only be read once every player record has been
        // consumed.
        uint nowCnt = pNetMsg.UInt8;
        List<PVPRoomDetail.PlayerInfo> playerList = new List<PVPRoomDetail.PlayerInfo>();

        for (uint i = 0; i < nowCnt; i++)
        {
            Int64 seq = pNetMsg.Int64;
            string gender = pNetMsg.String;
            string hair = pNetMsg.String;
            string face = pNetMsg.String;
            string nick = pNetMsg.String;
            uint lvl = pNetMsg.UInt8;
            // Grade is the only 16-bit field in a player record.
            short grade = pNetMsg.Int16;
            uint useToggle = pNetMsg.UInt8;
            string decoNick = pNetMsg.String;

            // The photo use field carries only a y/n flag built from the toggle byte. The url
            // field is left empty until the photo is requested.
            playerList.Add(new PVPRoomDetail.PlayerInfo(seq, gender, hair, face, nick, lvl, grade, new Photo(string.Empty, useToggle != 0u ? "y" : "n"), decoNick));
        }

        uint obCnt = pNetMsg.UInt8;
        uint QuiteMode = pNetMsg.UInt8;
        uint ToggleGrade = pNetMsg.UInt8;

        PVPRoomDetail roomDetail = new PVPRoomDetail(roomSeq, musicID, diff, obCnt, playerList, QuiteMode, ToggleGrade);
        pvpNetController.OnReceiveRoomDetail(roomDetail);
    }

    private void sJoinRoom(GameLib.NetMessage pNetMsg)
    {
        PVPResult tempResult;
        PVPDataRoom tempData = null;

        // ConvertDataRoom reads the whole room block and returns the join result separately
        // through the out parameter.
        tempData = ConvertDataRoom(pNetMsg, out tempResult);
        pvpNetController.OnReciveJoinRoom(tempResult, tempData, isChnageRoom);
        // Cleared after the controller call, so only one join reply is flagged per room change.
        isChnageRoom = false;
    }

    private void sJoinRoomConfig(GameLib.NetMessage pNetMsg)
    {
        PVPResult tempResult;
        PVPDataRoom tempData = null;

        tempData = ConvertDataRoom(pNetMsg, out tempResult);
        // Always reported as a change. The isChnageRoom flag is neither read nor cleared here.
        pvpNetController.OnReciveJoinRoom(tempResult, tempData, true);
    }

    private void sRoomInfo(GameLib.NetMessage pNetMsg)
    {
        PVPDataRoom tempData = null;
        PVPResult tempResult;
        // The result code is decoded, but only the room data goes to the controller.
        tempData = ConvertDataRoom(pNetMsg, out tempResult);
        pvpNetController.OnReciveUpdateRoom(tempData);
    }

    private void sBtInfo(GameLib.NetMessage pNetMsg)
    {
        BattlePartyInfo info = null;
        uint tempResult;
        // As in sRoomInfo, the out result is not forwarded; the same byte is also stored in the
        // returned info's Status.
        info = ConvertDataBTInfo(pNetMsg, out tempResult);
        pvpNetController.OnReceiveBattlePartyInfo(info);
    }

    // bInviteNewRoom
    private void bInviteNewRoom(GameLib.NetMessage pNetMsg)
    {
        int roomId = pNetMsg.Int32;
        string roomPass = pNetMsg.String;
        pvpNetController.OnReceiveInviteNewRoom(roomId, roomPass);
    }

    // bConfigRoom
    private void bConfigRoom(GameLib.NetMessage pNetMsg)
    {
        byte byteState, byteMode;
        bool success;
        string roomTitle;

        bool roomPublic;

        byte observerMode, roomQuiteMode, gradeOffMode;
        PVPDataRoom.ObserverMode canObserver;
        bool useToggle;
        string Music, StageID;

        byte CateNum, BattlyParty;
        PVPDataRoom.TeamMode TeamSystem;
        byte[] BP_HeroSlot; // 서버에선 6개의 자리 리턴, 클라에선 상시 4개 // 고정
        bool bpMyColor;

        // Zero means the config change succeeded. On failure, every field is still read, logged,
        // and then forwarded.
        success = pNetMsg.UInt8 == 0;

        byteState = pNetMsg.UInt8;
        byteMode = pNetMsg.UInt8;

        roomTitle = pNetMsg.String;

        // Public is the value zero.
        roomPublic = pNetMsg.UInt8 == 0 ? true : false;
        roomQuiteMode = pNetMsg.UInt8;
        gradeOffMode = pNetMsg.UInt8;
        // The byte is cast straight to the enum, so a value past FAM_ONLY becomes an unnamed
        // ObserverMode value.
        canObserver = (PVPDataRoom.ObserverMode)pNetMsg.UInt8;
		useToggle = pNetMsg.UInt8 == 1;

        Music = pNetMsg.String;
        StageID = pNetMsg.String;

        CateNum = pNetMsg.UInt8;
        TeamSystem = (PVPDataRoom.TeamMode)pNetMsg.UInt8;

        // Exactly six slot bytes are read here; the colour, party and observer-mode bytes follow
        // them.
        BP_HeroSlot = new byte[6];
        for (int i = 0; i < BP_HeroSlot.Length; ++i)
        {
            BP_HeroSlot[i] = pNetMsg.UInt8;
        }
        bpMyColor = pNetMsg.UInt8 == 1 ? true : false;

        BattlyParty = pNetMsg.UInt8;
        // This second observer byte is separate from canObserver, read earlier, and both go to the
        // controller.
        observerMode = pNetMsg.UInt8;

        if (success == false)
            Debug.LogErrorFormat("{0}\n{1}\n{2}\n{3}\n{4}\n{5}\n{6}\n{7}\n{8}\n{9}\n{10}\n{11}\n{12}\n{13}\n{14}\n", byteState, byteMode, roomTitle, roomPublic, roomQuiteMode, gradeOffMode, canObserver, useToggle, Music, StageID, CateNum, TeamSystem, bpMyColor, BattlyParty, observerMode);
        pvpNetController.OnReciveUpdateConfigRoom(byteState, byteMode, roomTitle, roomPublic, roomQuiteMode, gradeOffMode, canObserver, useToggle, Music, StageID, CateNum, TeamSystem, BP_HeroSlot, bpMyColor, BattlyParty, observerMode);
    }

    // bConfig
    [System.Obsolete("Use bConfigRoom", true)]
    private void bConfig(GameLib.NetMessage pNetMsg)
    {
        // Marked obsolete with the error flag, so no compiled code can reference it.
        string roomTitle, StageID;
        uint Cate;

        roomTitle = pNetMsg.String;

        StageID = pNetMsg.String;

        Cate = pNetMsg.UInt8;
        PVPDataRoom.TeamMode TeamSystem = (PVPDataRoom.TeamMode)pNetMsg.UInt8;
        pvpNetController.OnReciveUpdateConfig(roomTitle, StageID, Cate, TeamSystem);
    }

    // bBtConfig
    [System.Obsolete("Use bConfigRoom", true)]
    private void bBtConfig(GameLib.NetMessage pNetMsg)
    {
        // Marked obsolete with the error flag, like bConfig.
        string roomTitle, StageID;

        roomTitle = pNetMsg.String;
        StageID = pNetMsg.String;
        uint battlePartyHeroSlot = pNetMsg.UInt8;
        uint battlePartyMyColor = pNetMsg.UInt8;
        uint battlePartyModeGroup = pNetMsg.UInt8;
        pvpNetController.OnReceiveUpdateBTConfig(roomTitle, StageID, battlePartyHeroSlot, battlePartyMyColor, battlePartyModeGroup);
    }

    // bLockSLot
    private void bLockSLot(GameLib.NetMessage pNetMsg)
    {
        uint slot = pNetMsg.UInt8;
        uint lockState = pNetMsg.UInt8;
        // The lock byte is cast to PVPLockResult: 0 is opened, 1 is locked and 2 is unchanged.
        pvpNetController.OnReciveLockSlot((PVPLockResult)lockState, slot);
    }

    // bReady
    private void bReady(GameLib.NetMessage pNetMsg)
    {
        uint slot = pNetMsg.UInt8;
        uint readyState = pNetMsg.UInt8;
        pvpNetController.OnReciveUpdateReady(slot, readyState);
    }

    // bTeam
    private void bTeam(GameLib.NetMessage pNetMsg)
    {
        uint slot = pNetMsg.UInt8;
        uint teamState = pNetMsg.UInt8;
        pvpNetController.OnReciveUpdateTeamSelect(slot, teamState);
    }

    // bLockRoom
    private void bLockRoom(GameLib.NetMessage pNetMsg)
    {
        uint result = pNetMsg.UInt8;
        // Cast to PVPResult, so 0 reads as CLEAR.
        pvpNetController.OnRecivePreventEnterRoom((PVPResult)result);
    }

    // bPlay
    private void bPlay(GameLib.NetMessage pNetMsg)
    {
        uint result = pNetMsg.UInt8;
        string sRoomPass = pNetMsg.String;
        string sMasterPass = pNetMsg.String;
        // Under PVPGameBegin, 0 is FAIL and 1 is CLEAR.
        pvpNetController.OnReciveBeginGame((PVPGameBegin)result, sRoomPass, sMasterPass);
    }

    // bBeatPlay
    private void bBeatPlay(GameLib.NetMessage pNetMsg)
    {
        uint result = pNetMsg.UInt8;
        string sRoomPass = pNetMsg.String;
        string sMasterPass = pNetMsg.String;
        // The array initializer reads the six bytes left to right, in slot order.
        byte[] BP_HeroSlot = new byte[] { pNetMsg.UInt8, pNetMsg.UInt8, pNetMsg.UInt8, pNetMsg.UInt8, pNetMsg.UInt8, pNetMsg.UInt8 };
        pvpNetController.OnReciveBeginBeatupGame((PVPGameBegin)result, sRoomPass, sMasterPass, BP_HeroSlot);
    }

    // sPlayInfo
    private void sPlayInfo(GameLib.NetMessage pNetMsg)
    {
        uint result = pNetMsg.UInt8;
        string sRoomPass = pNetMsg.String;
        string sMasterPass = pNetMsg.String;
        pvpNetController.OnRecivePLAYINFO((PVPGameBegin)result, sRoomPass, sMasterPass);
    }

    

    // bEnter
    private void bEnter(GameLib.NetMessage pNetMsg)
    {
        Int64 userSeq = 0;
        uint teamState = 0;
        uint targetSlot;

        // The user comes from the message sender, not from the payload; the body carries only the
        // team and the slot.
        userSeq = pNetMsg.sender;
        teamState = pNetMsg.UInt8;
        targetSlot = pNetMsg.UInt8;
        pvpNetController.OnReciveEnterRoom(userSeq, teamState, targetSlot);
    }

    // bQuit
    private void bQuit(GameLib.NetMessage pNetMsg)
    {
        Int64 userSeq = 0;
        uint targetSlot;
        uint teamState;
        bool isBeginner = false;
        uint newMasterSlot;

        userSeq = pNetMsg.sender;
        targetSlot = pNetMsg.UInt8;
        teamState = pNetMsg.UInt8;
        // Only the value one marks a beginner.
        isBeginner = pNetMsg.UInt8 == 1;
        newMasterSlot = pNetMsg.UInt8;
        uint nextSlot = pNetMsg.UInt8;
        uint nextTeam = pNetMsg.UInt8;

        // In a date room, a quit is handled only as leaving the date, and the slot fields read
        // above do not reach the controller.
        if (UISceneController.Instance.current is DateRoom)
        {
            pvpNetController.OnReceiveDateRoomLeave();
            return;
        }

        pvpNetController.OnReciveExitRoom(userSeq, targetSlot, teamState, isBeginner, newMasterSlot, nextSlot, nextTeam);
    }

    // sGotoWch
    private void sGoToWch(GameLib.NetMessage pNetMsg)
    {
        Int64 userSeq = 0;
        byte oldSlot_targetSlot, oldTeam_teamState;
        byte masterLock_observerLock, gameObserverLock_observerGameLock;
        byte lock_masterLock, prevent_teamLock;
        byte gradeOff;

        userSeq = pNetMsg.sender;
        // Unlike bMoveUser, this message starts with a grade-off byte, placed before the slot
        // fields.
        gradeOff = pNetMsg.UInt8;
        oldSlot_targetSlot = pNetMsg.UInt8;
        oldTeam_teamState = pNetMsg.UInt8;

        masterLock_observerLock = pNetMsg.UInt8;
        gameObserverLock_observerGameLock = pNetMsg.UInt8;

        lock_masterLock = pNetMsg.UInt8;
        prevent_teamLock = pNetMsg.UInt8;
        // The same date-room check as in bQuit; the move result is not reported in that scene.
        if (UISceneController.Instance.current is DateRoom)
        {
            pvpNetController.OnReceiveDateRoomLeave();
            return;
        }

        // The leading false marks this as the watch move; bMoveUser passes true.
        pvpNetController.OnReceiveMoveSlotResult(
        false
            , userSeq
            , oldSlot_targetSlot
            , oldTeam_teamState
            , masterLock_observerLock
            , gameObserverLock_observerGameLock
            , lock_masterLock
            , prevent_teamLock
            , gradeOff);
    }

    // bMoveUser
    private void bMoveUser(GameLib.NetMessage pNetMsg)
    {
        Int64 userSeq = 0;
        byte oldSlot_targetSlot, oldTeam_teamState;
        byte masterLock_observerLock, gameObserverLock_observerGameLock;
        byte lock_masterLock, prevent_teamLock;

        userSeq = pNetMsg.sender;
        oldSlot_targetSlot = pNetMsg.UInt8;
        oldTeam_teamState = pNetMsg.UInt8;

        masterLock_observerLock = pNetMsg.UInt8;
        gameObserverLock_observerGameLock = pNetMsg.UInt8;

        lock_masterLock = pNetMsg.UInt8;
        prevent_teamLock = pNetMsg.UInt8;

        // Passes true and a grade-off of zero, because this message has no grade-off field.
        pvpNetController.OnReceiveMoveSlotResult(
            true
            , userSeq
            , oldSlot_targetSlot
            , oldTeam_teamState
            , masterLock_observerLock
            , gameObserverLock_observerGameLock
            , lock_masterLock
            , prevent_teamLock
            , 0);
    }

    // sPlayRsrv
    private void sPlayRsrv(GameLib.NetMessage pNetMsg)
    {
        uint fromResult = pNetMsg.UInt8;
        uint slotIndex = pNetMsg.UInt8;
        pvpNetController.OnReceiveReserveResult(fromResult, slotIndex);
    }

    // bEntWch
    private void bEntWch(GameLib.NetMessage pNetMsg)
    {
        uint targetSlot;
        string nickName = "";
        Int64 userSeq = 0;
        string wearGrade;

        targetSlot = pNetMsg.UInt8;
        nickName = pNetMsg.String;
        // The user is taken from sender, not from the payload.
        userSeq = pNetMsg.sender;
        wearGrade = pNetMsg.String;
        pvpNetController.OnReciveEnterRoomObserver(targetSlot, userSeq, nickName, wearGrade);
    }

    // sWatchers
    private void sWatchers(GameLib.NetMessage pNetMsg)
    {
        uint totalCnt = 0;
        byte sortMode, paging;
        string userName; Int64 userSeq; string grade;
        PVPRoomHelper.ObserverInfo observerInfo = null;

        // Paging comes first, then the sort mode and the count. Each observer record is a
        // sequence, a name and a grade.
        paging = pNetMsg.UInt8;
        sortMode = pNetMsg.UInt8;
        // The count is a single byte, so one message lists at most 255 observers.
        totalCnt = pNetMsg.UInt8;
        observerInfo = new PVPRoomHelper.ObserverInfo(sortMode, new List<PVPRoomHelper.ObserverInfo.Observer>());
        for (uint i = 0; i < totalCnt; ++i)
        {
            userSeq = pNetMsg.Int64;
            userName = pNetMsg.String;
            grade = pNetMsg.String;
            observerInfo.observerList.Add(new PVPRoomHelper.ObserverInfo.Observer(userSeq, userName, grade));
        }
        pvpNetController.OnReceiveObserverList(observerInfo);
    }

    // bBanWch
    private void bBanWch(GameLib.NetMessage pNetMsg)
    {
        Int64 banUserSeq;
        uint sucess;
        Int64 observerSeq;

        // The banning user is the sender, while the banned observer's sequence is in the payload.
        banUserSeq = pNetMsg.sender;
        sucess = pNetMsg.UInt8;
        observerSeq = pNetMsg.Int64;
        pvpNetController.OnReceiveObserverBan(banUserSeq, sucess, observerSeq);
    }

    // bDisconnect
    private void bDisconnect(GameLib.NetMessage pNetMsg)
    {
        Int64 DisconnectUserSeq = 0;
        uint targetSlot, wearGrade;
        bool isBeginner;
        uint newMasterSlot;

        DisconnectUserSeq = pNetMsg.sender;
        targetSlot = pNetMsg.UInt8;
        wearGrade = pNetMsg.UInt8;
        isBeginner = pNetMsg.UInt8 == 1 ? true : false;
        newMasterSlot = pNetMsg.UInt8;
        uint nextSlot = pNetMsg.UInt8;
        uint nextTeam = pNetMsg.UInt8;
        // The controller call takes only the slot, wear grade and next team from the payload
        // fields.
        pvpNetController.OnReciveDisconnectRoom(DisconnectUserSeq, targetSlot, wearGrade, nextTeam);
    }

    // sYouAreRoom
    private void sYouAreRoom(GameLib.NetMessage pNetMsg)
    {
        uint result;
        int roomSeq;

        result = pNetMsg.UInt8;
        roomSeq = pNetMsg.Int32;
        pvpNetController.OnReciveWhereIAm(result, roomSeq);
    }

    // bBanish
    private void bBanish(GameLib.NetMessage pNetMsg)
    {
        uint targetSlot, showTimerhmmss;

        targetSlot = pNetMsg.UInt8;
        showTimerhmmss = pNetMsg.UInt8;

        pvpNetController.OnReciveBanResult(targetSlot, showTimerhmmss);
    }

    // bBossYield
    private void bBossYield(GameLib.NetMessage pNetMsg)
    {
        uint fromSlot, toSlot;
        uint wearGrade, state, group, team, score;

        fromSlot = pNetMsg.UInt8;
        toSlot = pNetMsg.UInt8;

        // After the two slots come five one-byte state values, read in this order.
        wearGrade = pNetMsg.UInt8;
        state = pNetMsg.UInt8;
        group = pNetMsg.UInt8;
        team = pNetMsg.UInt8;
        score = pNetMsg.UInt8;

        pvpNetController.OnReceiveMasterMandateResult(fromSlot, toSlot, wearGrade, state, group, team, score);
    }

    // bToggleGrade
    private void bToggleGrade(GameLib.NetMessage pNetMsg)
    {
        uint toggleGrade = pNetMsg.UInt8;
        pvpNetController.OnReceiveToggleGrade(toggleGrade);
    }

    // bWearVehi
    private void bWearVehi(GameLib.NetMessage pNetMsg)
    {
        // Unlike most b-messages, this one carries the user sequence in the payload instead of
        // using sender.
        Int64 userSeq = pNetMsg.Int64;
        uint targetSlot = pNetMsg.UInt8;
        string vehicleID = pNetMsg.String;

        pvpNetController.OnReceiveWearVehicleOther(targetSlot, userSeq, vehicleID);
    }

    // sFriends
    private void sFriends(GameLib.NetMessage pNetMsg)
    {
        // A count byte precedes the sequences, so the list holds at most 255 entries.
        uint resNum = pNetMsg.UInt8;
        List<Int64> userSeqList = new List<Int64>();

        for (uint i = 0; i < resNum; ++i)
        {
            userSeqList.Add(pNetMsg.Int64);
        }
        pvpNetController.OnReciveInviteAbleList(userSeqList);
    }

    // sInvite
    private void sInvite(GameLib.NetMessage pNetMsg)
    {
        // Wire order is nick, 32-bit room number, password, then the spawn position byte.
        string nickName = pNetMsg.String;

        int roomNum = pNetMsg.Int32;
        string password = pNetMsg.String;

        uint spawnPosition = pNetMsg.UInt8;

        pvpNetController.OnReciveInviteMsg(nickName, roomNum, password, spawnPosition);
    }

    // sBtGroup
    private void sBtGroup(GameLib.NetMessage pNetMsg)
    {
        uint groupNum = pNetMsg.UInt8;

        List<BattlePartyGroupInfo.ClearInfo> ClearInfoList = new List<BattlePartyGroupInfo.ClearInfo>();
        if (groupNum >= 0)
        {
            // Each row is a crew byte followed by a 32-bit clear count, and the number of rows is
            // given by this byte.
            uint Row = pNetMsg.UInt8;
            for (uint i = 0; i < Row; ++i)
            {
                BattlePartyGroupInfo.ClearInfo DetailInfo = new BattlePartyGroupInfo.ClearInfo();
                DetailInfo.crew = pNetMsg.UInt8;
                DetailInfo.clearCnt = pNetMsg.Int32;
                ClearInfoList.Add(DetailInfo);
            }
        }

        BattlePartyGroupInfo groupInfo = new BattlePartyGroupInfo(groupNum, ClearInfoList);
        pvpNetController.OnReceiveBattlePartyGroup(groupInfo);
    }

    // sCodyMount
    private void sCodyMount(GameLib.NetMessage pNetMsg)
    {
        // The cody id arrives as 16 bits and is widened to Int32 for the controller.
        Int32 codyId = pNetMsg.Int16;
        PVPCodyMount canChageCody = (PVPCodyMount)pNetMsg.UInt8;
        pvpNetController.OnReciveCodyChange(codyId, canChageCody);
    }

    // sToggleGrade
    private void sToggleGrade(GameLib.NetMessage pNetMsg)
    {
        uint isGradeShow = pNetMsg.UInt8;
    }

    // qWearVehi
    private void qWearVehi(GameLib.NetMessage pNetMsg)
    {
        int vehicleId = pNetMsg.Int16;
    }

    // sWearVehi
    private void sWearVehi(GameLib.NetMessage pNetMsg)
    {
        PVPVehicleWear isEquip = PVPVehicleWear.FAIL;
        string vehicleId = null;
        isEquip = (PVPVehicleWear)pNetMsg.UInt8;
        vehicleId = pNetMsg.String;
        // Only a CLEAR result reaches the controller; a FAIL reply is read and then ignored.
        if (isEquip == PVPVehicleWear.CLEAR)
            pvpNetController.OnReceiveWearVehicle(vehicleId, isEquip);
    }

    private void shareCody(GameLib.NetMessage pNetMsg)
    {
        uint toggleCode = pNetMsg.UInt8;
        Int64 targetSeq = pNetMsg.Int64;
        string codyID = pNetMsg.String;
        pvpNetController.OnReciveCodyShare(toggleCode, targetSeq, codyID);
    }

    private void shareCompCody(GameLib.NetMessage pNetMsg)
    {
        uint toggleCode = pNetMsg.UInt8;
        Int64 targetSeq = pNetMsg.Int64;
        pvpNetController.OnReciveCodyShareComp(toggleCode, targetSeq);
    }

    private void sync_check(GameLib.NetMessage pNetMsg)
    {
        int orign = pNetMsg.Int32;
        pvpNetController.OnReciveBeginSync(orign);
    }

    /// <summary>
    /// The values are 0, 1 and 2 in declaration order. REQ_SYNC_RES sends them as bytes and
    /// sync_res casts the byte back, so this order must match the other side.
    /// </summary>
    public enum PVPSYNC
    {
        WAIT,
        CANCLE,
        COMPLETE,
    }

    private void sync_res(GameLib.NetMessage pNetMsg)
    {
        uint target = pNetMsg.UInt8;
        Int64 targetSeq = pNetMsg.Int64;
        PVPSYNC state = (PVPSYNC)pNetMsg.UInt8;
        pvpNetController.OnReciveSyncStatus(target, targetSeq, state);
    }

    private void shareEffect(GameLib.NetMessage pNetMsg)
    {
        // The target is the sender, not a payload field.
        Int64 targetSeq = pNetMsg.sender;
        uint isShowEffect = pNetMsg.UInt8;
        pvpNetController.OnReceiveEffectSend(targetSeq, isShowEffect);
    }

    private void shareChanceLevel(GameLib.NetMessage pNetMsg)
    {
        uint target = pNetMsg.UInt8;
        uint roomMent = pNetMsg.UInt8;
        pvpNetController.OnReciveChanceLevel(target, roomMent);
    }
    private void shareChanceLevelList(GameLib.NetMessage pNetMsg)
    {
        Int64 target = pNetMsg.Int64;
        Int64 roomMent = pNetMsg.Int64;
        string photoMent = pNetMsg.String;
        string photo1m = pNetMsg.String;
        pvpNetController.OnReciveChanceLevelList(target, roomMent, photoMent, photo1m);
    }
#endregion


#region BattlePartyInfo

    public partial class BattlePartyInfo
    {
        public uint Status;
        /// <summary>
        /// Crew group and crew are stored per PvpMode. pvpMode selects which entry the CrewGroup
        /// and Crew properties read and write.
        /// </summary>
        private Dictionary<GameLib.UIHelper.PvpMode, uint> CrewGroupDic = new Dictionary<GameLib.UIHelper.PvpMode, uint>();
        private Dictionary<GameLib.UIHelper.PvpMode, uint> CrewDic = new Dictionary<GameLib.UIHelper.PvpMode, uint>();

        public GameLib.UIHelper.PvpMode pvpMode;
        public uint CrewGroup
        {
            // A mode with no entry reads as 0, the default passed to GetValue.
            get { return CrewGroupDic.GetValue<GameLib.UIHelper.PvpMode, uint>(pvpMode, 0); }
            // Writes go through AddCheck to the entry for the current pvpMode.
            set { CrewGroupDic.AddCheck<GameLib.UIHelper.PvpMode, uint>(pvpMode, value); }
        }
        public uint Crew
        {
            get { return CrewDic.GetValue<GameLib.UIHelper.PvpMode, uint>(pvpMode, 0); }
            set { CrewDic.AddCheck<GameLib.UIHelper.PvpMode, uint>(pvpMode, value); }
        }

        public int ClearCnt;

        public BattlePartyInfo(uint pStatus, uint pCrewGroup, uint pCrew, int pClearCnt, GameLib.UIHelper.PvpMode pMode)
        {
            Status = pStatus;
            // pvpMode is set before CrewGroup and Crew because those setters store their values
            // under whatever mode is current.
            pvpMode = pMode;
            CrewGroup = pCrewGroup;
            Crew = pCrew;
            ClearCnt = pClearCnt;
        }

        /// <summary>
        /// A copy of another crew setting, read under pMode; the per-mode values are copied too.
        /// </summary>
        public BattlePartyInfo(BattlePartyInfo pOther, GameLib.UIHelper.PvpMode pMode)
        {
            Status = pOther.Status;
            ClearCnt = pOther.ClearCnt;
            // Both dictionaries are copied, so later writes to this object do not change pOther's
            // per-mode values.
            CrewGroupDic = new Dictionary<GameLib.UIHelper.PvpMode, uint>(pOther.CrewGroupDic);
            CrewDic = new Dictionary<GameLib.UIHelper.PvpMode, uint>(pOther.CrewDic);
            // After the switch, reads use pMode's entries; for example, they return 0 if pOther
            // never stored a value for pMode.
            pvpMode = pMode;
        }

        /// <summary>
        /// Compares only the current mode's group and crew. Status, ClearCnt and the other modes
        /// are ignored.
        /// </summary>
        public bool Equals(uint pCrewGroup, uint pCrew)
        {
            return CrewGroup == pCrewGroup && Crew == pCrew;
        }

        public bool Equals(BattlePartyInfo pInfo)
        {
            // pInfo is read under its own pvpMode, so two objects set to different modes compare
            // different entries.
            return CrewGroup == pInfo.CrewGroup && Crew == pInfo.Crew;
        }
    }

    /// <summary>
    /// 대전파티의 단원의 상영으로 보여지는 정보를 관리하는 클래스
    /// </summary>
    public class BattlePartyGroupInfo
    {
        public uint groupNum;
        public List<ClearInfo> clearInfoList = new List<ClearInfo>();

        public BattlePartyGroupInfo(uint pGroupNum, List<ClearInfo> pClearList)
        {
            groupNum = pGroupNum;
            clearInfoList = pClearList ?? new List<ClearInfo>();
        }

        public override string ToString()
        {
            StringBuilder buffer = new StringBuilder();
            for (int i = 0; i < clearInfoList.Count; i++)
            {
                buffer.AppendFormat("{0}", clearInfoList[i].ToString());
            }
            // For group 2 with rows (1, 5) and (3, 0), this gives "2 : {", a newline, "\t1 : 5,\t3
            // : 0,", a newline and "}".
            return string.Format("{0} : {{\n{1}\n}}", groupNum, buffer.ToString());
        }

        public ClearInfo GetClearInfo(uint pCrew)
        {
            // Linear search that returns the first row for the crew, or null when no row matches.
            for (int i = 0; i < clearInfoList.Count; i++)
            {
                if (clearInfoList[i].crew == pCrew)
                {
                    return clearInfoList[i];
                }
            }
            return null;
        }

        public class ClearInfo
        {
            public uint crew;
            public int clearCnt;
            public override string ToString()
            {
                return string.Format("\t{0} : {1},", crew, clearCnt);
            }
        }
    }


#endregion
#endregion

    // UdpRoom에서 사용하는 방정보
    public partial class PVPDataRoom
    {
        /// <summary>
        /// Decoded from a byte by ordinal: SOLO 0, TEAM 1, CLUB 2, BATTLE_PARTY 3.
        /// </summary>
        public enum TeamMode
        {
            SOLO,
            TEAM,
            CLUB,
            BATTLE_PARTY
        }

        /// <summary>
        /// Cast from the wire byte: NOT_ALLOW 0, ALL 1, FAM_ONLY 2.
        /// </summary>
        public enum ObserverMode
        {
            NOT_ALLOW,
            ALL,
            FAM_ONLY
        }

        public int Seq;

        public byte Mode;
        public byte Cate;
		public byte Phase;
        public byte MasterSlot;
        public PVPResult Status;

        /// <summary>
        /// When ConvertDataRoom builds the room, UserSeq, SlotStatus, SlotTeamStatus and
        /// SlotVehicleID each hold six entries, indexed by slot.
        /// </summary>
        public Int64[] UserSeq;
        public byte maxSlot;
        public byte[] SlotStatus;
        public byte bgColor, txtColor;
        public byte[] SlotTeamStatus;
        public byte quiteMode;
        public byte toggleGrade;
        public bool LockDown;
        public bool isVip;
        public bool isAlreadyPlay;
        public bool isMovable;
        public bool isPassLock;

        public byte roundId;
		public byte tournType;
		public byte hasFreepass;

		public string topic, stage, music, tournId;

        public TeamMode teamMode;
        public string[] SlotVehicleID;

        public ObserverMode observerMode;

        public PVPDataRoom(int pSeq, PVPResult pStatus, byte pMode, byte pCate, string pTopic, byte pPhase, string pStage, string pMusic, byte pMasterSlot,
                           Int64[] pUserSeq, byte pMaxSlot, byte[] pSlotStatus, byte pTeamMode, byte[] pSlotTeamStatus, bool pLockDown,
                           byte pIsVip, byte pObserverMode, byte pBgColor, byte pTxtColor, byte pQuiteMode, byte pToggleGrade,
                           byte pIsAlreadyPlay, byte pIsMovable, string pTournId, byte pRoundId, byte pTournType, byte pHasFreepass, bool pIsPassLock, string[] pSlotVehicleID)
        {
            Seq = pSeq; Status = pStatus; Mode = pMode; Cate = pCate; topic = pTopic; Phase = pPhase;
            stage = pStage; music = pMusic; MasterSlot = pMasterSlot;
            UserSeq = pUserSeq; maxSlot = pMaxSlot; SlotStatus = pSlotStatus; teamMode = (TeamMode)pTeamMode; SlotTeamStatus = pSlotTeamStatus;
            // isVip, isAlreadyPlay and isMovable are true only for the byte value one; the team
            // and observer bytes are cast to their enums.
            LockDown = pLockDown; isVip = pIsVip == 1; observerMode = (ObserverMode)pObserverMode;
            bgColor = pBgColor; txtColor = pTxtColor; quiteMode = pQuiteMode; toggleGrade = pToggleGrade;
            isAlreadyPlay = pIsAlreadyPlay == 1; isMovable = pIsMovable == 1;
            // hasFreepass keeps the raw byte, unlike the flags above that are converted to bool.
            tournId = pTournId; roundId = pRoundId; tournType = pTournType; hasFreepass = pHasFreepass;
            isPassLock = pIsPassLock; SlotVehicleID = pSlotVehicleID;
        }
    }

    // 방리스트에서 방을 선택했을 때 요청.   qJoinRoom
    // 초대받은 사람이 방을 선택했을 때 요청 qJoinQuick
    // 방설정 변경시 요청           qConfigRoom

    // 리턴   sJoinRoom
    public enum PVPResult
    {
        /// <summary>
        /// Values 0 to 14 run in declaration order. The date codes restart at 21, the family and
        /// couple codes at 31 and the tournament codes at 51, each counting up from there, so
        /// NOT_ROUND_PASS is 53.
        /// </summary>
        CLEAR,    // b 성공
        ALREADY_PLAY, // c  플레이 중
        ALREADY_FULL, // d 방에 사람 꽉참
        ALREADY_NOEXIST, // e 방에 사람이 없음 / 하시만 초대기능으로 들어갈 때는 방에 혼자 존재하면 들어가짐 qJoinQuick
        ALREADY_OTHERJOINROOM, //f 이미 다른 룸에 접속중     // 하지만 초대기능으로 재 입장할 때는 리턴하지않음. qJoinQuick

        UNCORRECT_PW, // g 비밀번호 틀림     // qJoinRoom
        NO_EXIST_ROOMUSER,  // h 존재하지않는유저  // qEnterRoom

        WHITOUT_PWFOR_WITHPLAY, // i 같이온 경우에는 반드시 비번 요청 qJoinUser

        NEED_VIPPERMISSION, // j vip만 입장가능 qEnterRoom qJoinRoom(이 때 false 보내면 NEED_VIP)
        NOT_FRESHMAN, // k 신인만 입장할 수 있는 방 ( 
        OBSERVER, // l 플레이어용 방에 관전하려고 할 때 리턴. qWatchRoom
        NOT_AVAILABLE_OBSERVER, // m 관전불가    / 관전금지 / 가족관전
        OBSERVER_FULL, // n 관전자 풀 / 관전자 방에 사람이 가득참
        PLAYER_FULL,    // o 플레이어 풀 / 플레이어 방에 사람이 가득참

        ROOM_NOEXIST,   // p 방이 존재하지 않음

        /// <summary>
        /// 1:1 랭킹 데이트 방 추가
        /// </summary>
        NOT_OWN_TICKET = 21,        //u 데이트룸 티켓 없음
        NOT_COUPLE_WITH_MASTER,     //v 주인과 짝이 아님
        NOT_ALLOW_SAME_GENDER,      //w 주인과 성별이 동일
        NOT_ACHIEVE_CONDITION_WP,   //x 승리조건 불만족
        NOT_ACHIEVE_CONDITION_LP,   //y 패배조건 불만족
        ALREADY_WP_PLAYED,      //z 이미 승리곡을 플레이함
        MAX_COUPLE_GRADE,      //￠ 맥스 궁합에서의 데이트 입장
        /// <summary>
        /// The explicit 31 skips 28 to 30; MAX_COUPLE_GRADE before it is 27.
        /// </summary>
        NOT_FAM_USER_CREATE = 31,       //￡ 패밀리 계정이 아님(방만들기)
        OTHER_FAM_GAME,     // ¤ 다른 패밀리 게임 진행중
        NOT_FAM_USER_JOIN,     // ¥ 패밀리 계정이 아님(입장)
        NOT_COUPLE_USER_JOIN,  //9 최대 £궁합(최대4번까지)
        OTHER_COUPLE_GAME,     // : 다른 £궁합 게임 진행중

        /// <summary>
        /// The explicit 51 starts the tournament block. A wire byte that falls between blocks casts
        /// to an unnamed PVPResult.
        /// </summary>
        NOT_TOURNAMENT_TIME = 51,     //t 토너먼트 시간아님
        NOT_TOURNAMENT_JOIN,  //s 토너먼트 입장조건 불만족(Lv등등)
        NOT_ROUND_PASS, //r 전단계 라운드 통과자 아님
    }

    // bConfigRoom
    public enum PVPGameBegin
    {
        /// <summary>
        /// FAIL is 0 and CLEAR is 1, matching the byte read by bPlay, bBeatPlay and sPlayInfo.
        /// </summary>
        FAIL,
        CLEAR
    }

    public enum PVPCodyMount
    {
        FAIL,
        CLEAR
    }

    public enum PVPLockResult
    {
        /// <summary>
        /// Ordinals 0, 1 and 2 decode the lock byte from bLockSLot.
        /// </summary>
        SLOT_OPEND,
        SLOT_LOCKED,
        SLOT_NOCHANGE
    }

    public enum PVPVehicleWear
    {
        /// <summary>
        /// Here CLEAR is 0 and FAIL is 1, the reverse of PVPGameBegin and PVPCodyMount.
        /// </summary>
        CLEAR,
        FAIL
    }


    /// <summary>
    /// 토너먼트 추가
    /// </summary>

    private void REQ_JOIN_TOURNAMENT(params object[] param)
    {
        string tournId = (string)param[0];
        // roundId must be boxed as a byte, because it is unboxed directly.
        byte roundId = (byte)param[1];

        Call("qJoinTourn", tournId, roundId, server);
    }


    private void REQ_JOIN_TOURNAMENT_MATCH(params object[] param)
    {
        string tournId = (string)param[0];
        byte roundId = (byte)param[1];

        Call("qTournTeamMatching", tournId, roundId, server);
    }

    private void REQ_TOURNAMENT_MATCHING_EXIT(params object[] param)
    {
        string tournId = (string)param[0];
        byte roundId = (byte)param[1];

        Call("qTournTeamCancel", tournId, roundId, server);
    }

    private void REQ_JOIN_USER_TOURNAMENT(params object[] param)
    {
        // The slot number goes out as a full int, unlike the byte slots used by the room requests.
        int pSlotNum = (int)param[0];
        Call("qJoinUtourn", pSlotNum, server);
    }


    // 초대리스트 갱신
    private void REQ_USER_TOURNAMENT_LOBBY_KEEP()
    {
        Call("qUtournLobbyKeep", server);
    }

    // 강제퇴장
    private void REQ_USER_TOURNAMENT_LOBBY_EXIT()
    {
        Call("qUtournLobbyOut", server);
    }

    // 토너먼트 초대
    private void REQ_USER_TOURNAMENT_IVITE_PEER(params object[] param)
    {
        int slotNum = (int)param[0];
        long userSeq = (long)param[1];

        Call("qUtournInvite", slotNum, userSeq, server);
    }

    // 강제퇴장
    private void REQ_USER_TOURNAMENT_BANISH(params object[] param)
    {
        int slotNum = (int)param[0];
        long userSeq = (long)param[1];

        Call("qUtournBanish", slotNum, userSeq, server);
    }
    private void bTimerTourn(GameLib.NetMessage pNetMsg)
    {
        // The 16-bit timer value is widened to int and fed to the same begin-sync callback as
        // sync_check.
        Int16 timerNum = pNetMsg.Int16;
        pvpNetController.OnReciveBeginSync(timerNum);
    }

    /// <summary>
    /// 토너먼트팀원 매칭 결과 수신
    /// </summary>
    private void bTournTeamMatching(GameLib.NetMessage pNetMsg)
    {
        byte roundId = pNetMsg.UInt8;
        Int64 userSeq = pNetMsg.Int64;

        pvpNetController.OnReciveTournMatchingResult(roundId, userSeq);
    }


    // 토너먼트 초대
    private void bUtournInvite(GameLib.NetMessage pNetMsg)
    {
        string roomPass;
        Int32 roomSeq;
        string nickName;

        roomPass = pNetMsg.String;
        roomSeq = pNetMsg.Int32;
        nickName = pNetMsg.String;
        // This overload of OnReciveInviteMsg takes the password, room and nick in that order,
        // unlike the four-argument call in sInvite.
        pvpNetController.OnReciveInviteMsg(roomPass, roomSeq, nickName);
    }

    // 강제 퇴장 명령 수신
    private void bUtournBanish(GameLib.NetMessage pNetMsg)
    {
        int nowRound;
        Int64 userSeq;
        nowRound = pNetMsg.Int32;
        userSeq = pNetMsg.Int64;

        pvpNetController.OnReciveUtournBanish(nowRound, userSeq);
    }

    /// <summary>
    /// Static decoder shared by sJoinRoom, sJoinRoomConfig and sRoomInfo. It reads one room block
    /// in a fixed order and returns the result code through pResult.
    /// </summary>
    public static PVPDataRoom ConvertDataRoom(GameLib.NetMessage pNetMsg, out PVPResult pResult)
    {
        Int32 tempSeq;              // 순번
        byte tempResult, tempMode, tempCat;
        string title;
        string StageNum, Music, tournId;

        byte Phase, MasterSlot;

        Int64[] UserSeqList;
        byte maxSlot;
        byte[] TeamStatusList, SlotStatusList;
        byte TeamSystem;

        bool LockDown;
        byte isVip, observerMode;
		byte bgColor, txtColor;
        byte quiteMode, toggleGrade;
		byte isAlreadyPlay, isMovable, pass;
        byte Round, Type;
        bool isPassLock;
        string[] vehicleIDList;

        tempSeq = pNetMsg.Int32;
        tempResult = pNetMsg.UInt8;
        tempMode = pNetMsg.UInt8;
        tempCat = pNetMsg.UInt8;
        title = pNetMsg.String;
        Phase = pNetMsg.UInt8;
        StageNum = pNetMsg.String;
        Music = pNetMsg.String;
        MasterSlot = pNetMsg.UInt8;

        // The slot arrays are sized for six slots, but this first block only carries slots 0 to 3.
        // Slots 4 and 5 arrive later, after the toggle grade byte.
        UserSeqList = new Int64[6];
        for (int i = 0; i < 4; i++)
            UserSeqList[i] = pNetMsg.Int64;
        maxSlot = pNetMsg.UInt8;

        SlotStatusList = new byte[6];
        for (int i = 0; i < 4; i++)
            SlotStatusList[i] = pNetMsg.UInt8;
        TeamSystem = pNetMsg.UInt8;

        TeamStatusList = new byte[6];
        for (int i = 0; i < 4; i++)
            TeamStatusList[i] = pNetMsg.UInt8;

        LockDown = pNetMsg.UInt8 == 1 ? true : false;
        isVip = pNetMsg.UInt8;
        observerMode = pNetMsg.UInt8;
        bgColor = pNetMsg.UInt8;
        txtColor = pNetMsg.UInt8;
        quiteMode = pNetMsg.UInt8;
        toggleGrade = pNetMsg.UInt8;

        // These reads fill the last two slots as three pairs: users, then slot status, then team
        // status. For example, a user in slot 5 has its sequence read here, not in the first
        // block.
        UserSeqList[4] = pNetMsg.Int64;
        UserSeqList[5] = pNetMsg.Int64;
        SlotStatusList[4] = pNetMsg.UInt8;
        SlotStatusList[5] = pNetMsg.UInt8;
        TeamStatusList[4] = pNetMsg.UInt8;
        TeamStatusList[5] = pNetMsg.UInt8;

        isAlreadyPlay = pNetMsg.UInt8;
        isMovable = pNetMsg.UInt8;
        pass = pNetMsg.UInt8;
        tournId = pNetMsg.String;
        Round = pNetMsg.UInt8;
        Type = pNetMsg.UInt8;
        isPassLock = pNetMsg.UInt8 == 1 ? true : false;

        vehicleIDList = new string[6];
        // Six vehicle ids follow, one per slot, in slot order.
        for (int i = 0; i < vehicleIDList.Length; i++)
            vehicleIDList[i] = pNetMsg.String;

        // The result byte is cast without a range check, so an unlisted code becomes an unnamed
        // PVPResult.
        pResult = (PVPResult)tempResult;

		// The pass byte is given to the constructor as pHasFreepass.
		PVPDataRoom ct = new PVPDataRoom(tempSeq, pResult, tempMode, tempCat, title, Phase, StageNum, Music, MasterSlot,
                                         UserSeqList, maxSlot, SlotStatusList, TeamSystem, TeamStatusList, LockDown,
                                         isVip, observerMode, bgColor, txtColor, quiteMode, toggleGrade,
                                         isAlreadyPlay, isMovable, tournId, Round, Type, pass, isPassLock, vehicleIDList);
		return ct;
    }

    public BattlePartyInfo ConvertDataBTInfo(GameLib.NetMessage pNetMsg, out uint pResult)
    {
        uint tempResult, MyGroup, MyCrew;
        tempResult = pNetMsg.UInt8;
        MyGroup = pNetMsg.UInt8;
        MyCrew = pNetMsg.UInt8;
        Int32 ClearCnt = pNetMsg.Int32;
        pResult = tempResult;
        // Reads the mode from the controller's UIRoom, so Init must already have found the
        // controller. The result byte also becomes the new info's Status.
        return new BattlePartyInfo(tempResult, MyGroup, MyCrew, ClearCnt, pvpNetController.UIRoom.GetMode);
    }
}
