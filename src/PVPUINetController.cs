/*
 * Sends PVP lobby, room, tournament and date commands to the server through a PVPLobby_NetHandler,
 * using each PVPUICommand name as the message string, and filters the replies before passing them
 * to whichever UI page is active. Requests go out on two paths. RequestHandler shows the UDP
 * loader, stores the command in commandRequest and starts a timeout coroutine that resends until a
 * reply clears it. The other path sends once and tracks nothing. Each reply handler first passes a
 * gate (IsValidRecive, IsValidHideRecive or IsDateValid) that compares the command with the
 * current state and the pending request, then calls CheckValid to hide the loader and clear the
 * pending request.
 */
using System.Collections;
using GameLib;
using System.Collections.Generic;
using System.Linq;

public class PVPUINetController : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// The member names travel as the message strings through ToString(), so renaming a member
    /// changes what is sent. REQ_ members name outgoing requests; REC_ members are keys for the
    /// receive gates, and REQ_CHANGROOM also serves as a receive key in IsValidHideRecive.
    /// </summary>
    public enum PVPUICommand {
        NONE = 0,
        REQ_CONDITIONSHOWROOMS, REQ_ROOMSTATUS, REQ_SPWANROOM , 
        REQ_IMMEDITLY_JOINROOM , REQ_JOINROOM , REQ_JOIN_USER,
        REQ_OBSERVER_USER, REQ_ROOMHISTORY, REQ_PLAYERHISTORY,
        REQ_ROOMINFO ,REQ_EXITROOM , REQ_SLOT_LOCK , REQ_CONFIG ,
        REQ_WHEREAMI, REQ_ACTIVEROOM, REQ_SLOT_READY,REQ_BEGIN_GAME,
        REQ_BEGIN_BEATUP_GAME, REQ_PREVENT_ROOM, REQ_BAN_USER, REQ_IM_FINE,
        REQ_INVITEABLE,  REQ_INVITE_LIST, REQ_IVITE_PEER, REQ_SET_TEAM,
        REQ_CODY_CHANGE, REQ_CODY_SHARE, REQ_CODY_COMP, REQ_SYNC_CHK,
        REQ_SYNC_RES, REQ_BATTLEPARTY_INFO, REQ_BATTLEPARTY_CONFIG, REQ_BATTLEPARTY_GROUP,                  
        REQ_CONNECT_USER_INFO, REQ_OBSERVER_JOIN, REQ_OBSERVER_WITH, REQ_OBSERVER_LIST,
        REQ_OBSERVER_BAN, REQ_PLAY_INFO, REQ_ROOM_DETAIL, REQ_USER_PHOTO,
        REQ_OBSERVER_MOVE, REQ_PLAYER_RESERVE, REQ_EFFECT_SHARE, REQ_CHANCE_LEVEL,
        REQ_LIST_CHANCE_LEVEL, REQ_MASTER_MANDATE,REQ_TOGGLE_GRADE,REQ_WEAR_VEHICLE, REQ_CONFIGROOM, REQ_CHANGROOM,
        REC_SHOWROOM, REC_ROOMHISTORY, REC_PLAYERHISTORY, REC_ROOMJOIN,
        REC_ROOMUPDATE, REC_ROOMJOIN_USER, REC_ROOMEXIT_USER, REC_SLOT_LOCK,
        REC_CONFIG , REC_SLOT_READY, REC_PREVENT_ROOM, REC_BEGIN_GAME,
        REC_BEGIN_BEATUP_GAME, REC_WHEREAMI, REC_ACTIVEROOM, REC_BAN_USER,
        REC_INVITE_LIST, REC_SET_TEAM, REC_CODY_CHAGE, REC_CODY_SHARE,
        REC_CODY_COMP, REC_SYNC_CHK, REC_SYNC_RES, REC_BATTLEPARTY_INFO,
        REC_BATTLEPARTY_CONFIG, REC_BATTLEPARTY_GROUP, REC_CONNECT_USER_INFO, REC_OBSERVER_JOIN,
        REC_OBSERVER_LIST, REC_OBSERVER_BAN, REC_PLAY_INFO, REC_ROOM_DETAIL,
        REC_USER_PHOTO, REC_OBSERVER_MOVE, REC_PLAYER_RESERVE, REC_EFFECT_SHARE,
        REC_CHANCE_LEVEL, REC_LIST_CHANCE_LEVEL, REC_MASTER_MANDATE,REC_TOGGLE_GRADE, REC_WEAR_VEHICLE,
        REQ_JOIN_TOURNAMENT, REQ_JOIN_TOURNAMENT_MATCH, REQ_TOURNAMENT_MATCHING_EXIT, REQ_JOIN_USER_TOURNAMENT,
        REQ_USER_TOURNAMENT_LOBBY_KEEP, REQ_USER_TOURNAMENT_LOBBY_EXIT, REQ_USER_TOURNAMENT_IVITE_PEER, REQ_USER_TOURNAMENT_BANISH,
        REQ_DATE_MATCHING, REQ_DATE_CANCEL, REQ_DATE_COUPLE, REQ_REDATE_COUPLE,
        REQ_DATE_SOMETHING_COUPLE, REQ_DATE_GIFT, REQ_DATE_MESSAGE, REQ_DATE_LEAVE,
        REC_DATE_MATCHING, REC_DATE_JOIN, REC_DATE_COUPLE, REC_DATE_GIFT,
        REC_DATE_MESSAGE, REC_DATE_LEAVE,        
    }
    
    /// <summary>
    /// The page the PVP UI is on. Other code writes it through SetTransition, and the receive gates
    /// read it to decide which replies still apply.
    /// </summary>
    public enum PVPUIState {
        NONE = 0, SELECT ,SPWAN , FIND ,LIST ,ROOM ,CHANGE,Date
    }
 
    //dates
    public DateRoom dateRoom;

    /// <summary>
    /// Page references that the reply handlers forward to. Each handler checks isActiveAndEnabled
    /// first, so a page that is assigned but hidden gets no updates.
    /// </summary>
    public PVPUILobby UILobby;
    public BaseRoom UIRoom;
    public TournamentUILobby UITournLobby;
    public TournamentUIReady UITournReady;

    [UnityEngine.SerializeField]
    private PVPUICommand commandRequest;
	[UnityEngine.SerializeField]
	private PVPUIState state;

    [UnityEngine.SerializeField]
    private PVPLobby_NetHandler netHandler;

    /// <summary>
    /// Number of timed-out resends made for the current tracked request. RequestHandler and the
    /// alert's OK choice reset it to 0.
    /// </summary>
    private int retryAmount;
    /// <summary>
    /// Handle of the newest timeout coroutine. Each retry replaces it, so EnforceStopSendPacket
    /// always stops the latest loop.
    /// </summary>
    private UnityEngine.Coroutine recvTimeCheckRoutine;

    #region Date

    /// <summary>
    /// Tracked, so the REC_DATE_MATCHING reply is accepted only while commandRequest is still
    /// REQ_DATE_MATCHING and the state is LIST.
    /// </summary>
    public void RequestDateMatching(object[] pParam)
    {
        RequestHandler(PVPUICommand.REQ_DATE_MATCHING, pParam);
    }

    /// <summary>
    /// Sent directly, so it changes neither commandRequest nor the loader.
    /// </summary>
    public void RequestDateCancel()
    {
        netHandler.SendMessage(PVPUICommand.REQ_DATE_CANCEL.ToString());
    }

    public void RequestDateCouple()
    {
        RequestHandler(PVPUICommand.REQ_DATE_COUPLE,dateRoom.somethingUserSeq);
    }
    public void RequestReDateCouple()
    {
        RequestHandler(PVPUICommand.REQ_REDATE_COUPLE, dateRoom.somethingUserSeq);
    }

    /// <summary>
    /// The answer is stored in DateHelper.isAnswer so OnReceiveDateAnswerSuccess can resend the
    /// same answer after a failure, or finish the couple when it was a yes.
    /// </summary>
    public void RequestDateCoupleAnswer(bool pisAnswer)
    {
        DateHelper.isAnswer = pisAnswer;
        // The answer goes out as a byte: 1 for accept and 0 for decline.
        RequestHandler(PVPUICommand.REQ_DATE_SOMETHING_COUPLE, dateRoom.somethingUserSeq , DateHelper.isAnswer ? (byte)1 : (byte)0);
    }
    public void RequestDateGiftMessage(NetData.DateStoreProduct pItem)
    {
        // The gift is sent once, with no loader and no timeout, and stock_type is sent in its
        // string form.
        SendMessage(PVPUICommand.REQ_DATE_GIFT, dateRoom.somethingUserSeq, pItem.stock_type.ToString(), pItem.stock_id, pItem.stock_amount);
    }
    public void RequestDateMsgPhoto(byte pColorIdx, string pUrl, string pMessage)
    {
        SendMessage(PVPUICommand.REC_DATE_MESSAGE, dateRoom.somethingUserSeq, pUrl, pMessage, pColorIdx);
    }

    public void RequestDateRoomOut()
    {
        SendMessage(PVPUICommand.REQ_DATE_LEAVE);
    }

    public void OnReceiveDateWaiting()
    {
        if(!IsDateValid(PVPUICommand.REC_DATE_MATCHING))
            return;

        // The search popup opens only when the lobby is the current page; on any other page the
        // gated reply is consumed and nothing is shown.
        if (UISceneController.Instance.current is PVPUILobby)
        {
            PopDateSearch popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopDateSearch>();
            if (popup != null)
                popup.SetNetController(this);
        }
    }

    public void OnReceiveDateSuccessMatching(long pUserSeq)
    {

        // If no search popup is open, OnReceiveDateWaiting is tried once to open one, and the
        // matched user is dropped if it still cannot be found.
        PopDateSearch popup = SingletonWithMono<PopupManager>.Instance.GetCurrentPopup<PopDateSearch>();
        if (popup == null)
        {
            OnReceiveDateWaiting();
            popup = SingletonWithMono<PopupManager>.Instance.GetCurrentPopup<PopDateSearch>();
            if (popup == null)
                return;
        }
        popup.ReceiveSomethingUser(pUserSeq);
    }

    public void OnReceiveDateJoin(long pUserSeq1, long pUserSeq2)
    {
        // Fills dateRoom from the date page on first use and keeps any existing reference; if both
        // are missing, the join is ignored.
        if ((this.dateRoom = dateRoom ?? UISceneController.Instance.GetUIPageBase<DateRoom>(UISceneController.Page.MAIN_PAGE_DATE)) == null)
            return;

        dateRoom.SetAvatarInfo(pUserSeq1, pUserSeq2);
    }
    public void OnReceiveDateUserCoupleAlready()
    {
        if(!IsDateValid(PVPUICommand.REC_DATE_COUPLE))
            return;

        // Here the local user already has a partner. The confirmation names that partner and the
        // new user, and only a positive choice sends REQ_REDATE_COUPLE.
        dateRoom.CoupleBreakConfirm(NetTable.GetUIFormat("dancinghall_gameroom_date_02_03", NetManager.coupleUser.nickname, dateRoom.somethingUserName), (userSelected) =>
        {
            if (userSelected)
                RequestReDateCouple();
        });
    }

    public void OnReceiveDateSendSuccess(bool pisSuccess)
    {
        if(!IsDateValid(PVPUICommand.REC_DATE_COUPLE))
            return;

        // A failure sends REQ_DATE_COUPLE again through RequestHandler, which restarts the timeout
        // with retryAmount at 0.
        if (!pisSuccess)
            RequestDateCouple();
    }
    public void OnReceiveDateCoupleRequest(long pUserSeq, bool pisAlreadyCouple)
    {
        // Couple requests from anyone other than the user in the date room are ignored, which also
        // keeps the reply gate from running for them.
        long mSomethingUserSeq = dateRoom.somethingUserSeq;
        if (!mSomethingUserSeq.Equals(pUserSeq))
            return;

        // Both prompts reply through RequestDateCoupleAnswer with the user's choice, so closing
        // either one with a decline still sends an answer of 0.
        if (pisAlreadyCouple)
        {
            dateRoom.CoupleBreakConfirm(NetTable.GetUIFormat("dancinghall_gameroom_date_02_05", dateRoom.somethingUserName, NetManager.coupleUser.nickname),(userSelect) => RequestDateCoupleAnswer(userSelect)
            );
        }
        else
        {
            UISceneController.Instance.ShowAlertBox(
                AlertBox.AlertParam.alertParam_selectable_700_400.SetContents(NetTable.GetUIFormat("dancinghall_gameroom_date_02_04", dateRoom.somethingUserName)),
                (userSelect) => RequestDateCoupleAnswer(userSelect)
            );            
        }

    }
    public void OnReceiveDateAnswerSuccess(bool pisSuccess, bool pisNotCoupleExist)
    {
        if (IsDateValid(PVPUICommand.REC_DATE_COUPLE))
        {
            // The flag that the couple no longer exists takes priority: the room is left no matter
            // whether the answer succeeded.
            if (pisNotCoupleExist)
                dateRoom.OnPrevLeave(null);
            else if (pisSuccess)
            {
                // A successful decline needs nothing more. A failed send repeats the stored answer
                // below.
                if (DateHelper.isAnswer)
                    SuccessCouple();
            }
            else
                RequestDateCoupleAnswer(DateHelper.isAnswer);
        }
    }
    public void OnReceiveDateSuccessCouple(bool pisCouple)
    {
        // A refusal only shows an alert; the local couple fields stay unchanged.
        if (!pisCouple)
        {
            UISceneController.Instance.ShowAlertBox(
            AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("dancinghall_gameroom_date_02_09"),
            null,
            null);
            return;
        }
        SuccessCouple();
    }
    void SuccessCouple()
    {
        // The message is built once and used on both branches: as text on the opened profile, or
        // in a plain alert when the profile is already open.
        string msg = NetTable.GetUIFormat("dancinghall_gameroom_date_02_06", dateRoom.somethingUserName);

        if (!DateHelper.isOpenUserData)
            NetManager.GetDateUserInfo(dateRoom.somethingUserSeq, (pInfo) => { dateRoom.SuccessOpenUserData(pInfo, msg); });
        else
            UISceneController.Instance.ShowAlertBox(
            AlertBox.AlertParam.alertParam_confirm_700_400.SetContents(msg),
            null,
            null);

        // couple_seq and the grade are set before the server refresh, so the local user shows the new
        // partner even while that request is in flight.
        NetManager.user.couple_seq = dateRoom.SomethingUserinfo.user_seq;
        NetManager.user.couple_lvl = 1;   // a new couple's grade: couple modes open at once (isCouple)
        // The room is updated after the local fields are set, so it reads the new couple values.
        // The refresh that follows runs asynchronously.
        dateRoom.SuccessCouple();
        UISceneController.Instance.RequestCoupleOnData(false
            , ( errCode , pResult ) =>
            {   if ( errCode == NetManager.ErrorCode.SUCESS )
                {
                    // Runs only on a successful refresh. A failed refresh leaves the locally set
                    // couple values in place without these flags.
                    ChatUINetController.bWeddingOrCouple = false;
                    MainUIDefault.IsRefreshAvatar = true;
                }
            }
        );
    }
    public void OnReceiveDateGift(string pGiftType, string pGiftID, int pGiftAmount)
    {
        // The chat notice is posted even when the popup is null; in that case the item text passed
        // to the format is empty.
        SingletonWithMono<PopupManager>.Instance.WaitingPopup<PopDateGiftReceve>((popup) =>
        {
            string str = string.Empty;
            if (popup != null)
                str = popup.Init(dateRoom.somethingUserName, pGiftType, pGiftID, pGiftAmount);

            string msg = NetTable.GetUIFormat("dancinghall_gameroom_date_09_04", dateRoom.somethingUserName, NetManager.user.nickname, str);
            UISceneController.Instance.chatRefer.AddNotifyMsg(msg, false, ChatRefer.CHAT_TYPE.COMMON);

        });
    }
    public void OnReceiveDatePhotoMessage(long pRevUserSeq, byte pColorIdx, string pUrl, string pMessage)
    {
        dateRoom.RegistPhoto(pRevUserSeq, pColorIdx, pUrl, pMessage);
    }
    public void OnReceiveDateRoomLeave()
    {
        // Ignored unless the date room is the current page, so a late leave notice cannot pull the
        // user off another page.
        if (!(UISceneController.Instance.current is DateRoom))
            return;

        // The room is torn down and the main page shown before open popups are closed, and the
        // alert goes last so that the closing steps leave it up.
        dateRoom.OnDateRommLeave();
        UISceneController.Instance.BackToMain();

        SingletonWithMono<PopupManager>.Instance.ClosePopup();
        UISceneController.Instance.chatRefer.CloseChildPopup();
        UISceneController.Instance.chatRefer.ClosePopup();

        UISceneController.Instance.ShowAlertBox(
            AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("dancinghall_gameroom_date_06"),
            null,
            null);
    }
    /// <summary>
    /// Gate for date replies. Matching accepts only a pending REQ_DATE_MATCHING in LIST state.
    /// Couple replies accept any of the three couple requests in Date state. Every other command
    /// fails.
    /// </summary>
    private bool IsDateValid(PVPUICommand pReciveCommand)
    {
        bool isValid = false;
        switch (pReciveCommand)
        {
            case PVPUICommand.REC_DATE_MATCHING:
                isValid = commandRequest == PVPUICommand.REQ_DATE_MATCHING && state == PVPUIState.LIST;
                break;

            case PVPUICommand.REC_DATE_COUPLE:
                if (commandRequest.ContainEqualss(
                    PVPUICommand.REQ_DATE_SOMETHING_COUPLE,
                    PVPUICommand.REQ_DATE_COUPLE,
                    PVPUICommand.REQ_REDATE_COUPLE
                    ))
                    isValid = state == PVPUIState.Date;
                else
                    isValid = false;
                break;
        }
        // isHide defaults to true here, so the loader is hidden even when the reply is rejected,
        // and the pending request is cleared only on a pass.
        CheckValid(pReciveCommand, isValid);
        return isValid;
    }
    #endregion
    /// <summary>
    /// Write-only: nothing outside can read the state back, but the gates depend on every page
    /// change being reported here.
    /// </summary>
    public PVPUIState SetTransition
    {
        set { this.state = value; }
    }
    
    public PVPLobby_NetHandler Handler
    {
        get { return netHandler; }
    }

    public int SendRetryCount
    {
        get { return retryAmount; }
    }

    /// <summary>
    /// Runs as a coroutine. It waits frame by frame for the UDP controller to come up, switches it
    /// to the PVP lobby transition, and waits until that change finishes before resolving the
    /// handler.
    /// </summary>
    IEnumerator Start()
    {
        while (!GameLib.NetUDPController.Instance.isMainEnabled)
            yield return WaitSecond.EndOfFrame;

        GameLib.NetUDPController.Instance.SetTransition(GameLib.NET_UDP_CONTROLLER_TRANSITION.PVP_LOBBY);
        while (GameLib.NetUDPController.Instance.isStateChanged)
            yield return WaitSecond.EndOfFrame;

        // RequestHideInviteAble is the only sender that checks netHandler for null, so any other
        // call before this point relies on an inspector assignment.
        if (netHandler == null)
        {
            netHandler = GameLib.NetUDPController.Instance.subHandler.GetComponent<PVPLobby_NetHandler>();
        }
    }

    /// <summary>
    /// Sends once, then counts frame time while a reply is still pending. Once a reply clears
    /// commandRequest the loop just ends.
    /// </summary>
    private IEnumerator OnReciveTimeCheck(System.Action pFunRequest)
    {
        float mCheckTime = 0;
        // Sending inside the coroutine means each retry below resends the same request with the
        // same arguments.
        pFunRequest();
        while (commandRequest != PVPUICommand.NONE)
        {
            // Time.deltaTime is scaled by Time.timeScale, so the timeout runs on game time.
            mCheckTime += UnityEngine.Time.deltaTime;
            if (mCheckTime > BuildConfiguration.TIMEOUT_LIMIT)
            {
                // Example with NET_ERROR_MAXRETRY of 2: the first send times out (0 < 2, so
                // retryAmount becomes 1, resend), then the second (1 < 2, becomes 2, resend), and
                // the third timeout fails 2 < 2 and shows the alert, after three sends in total.
                if (retryAmount < BuildConfiguration.NET_ERROR_MAXRETRY)
                {                
                    retryAmount++;
                    recvTimeCheckRoutine = StartCoroutine(OnReciveTimeCheck(pFunRequest));
                }
                else
                {
                    UISceneController.Instance.AlertBox(
                        new AlertBox.AlertParam(
                        AlertBox.AlertType.SELECTABLE, new UnityEngine.Vector2(700, 500),
                        NetTable.GetSystemTxt("ERROR_NET_SOCKET_TIMEOUT"), 32,
                        "message_btn_confirm", "message_btn_cancel",
                        string.Empty, string.Empty
                    ),
                    (pUserInput) =>
                    {
                        if (pUserInput == AlertBox.UserSelect.OK)
                        {
                            retryAmount = 0;
                            // OK starts a fresh round of retries. Cancel drops the pending request
                            // and hides the loader, so any late reply to a request-matched gate is
                            // rejected.
                            recvTimeCheckRoutine = StartCoroutine(OnReciveTimeCheck(pFunRequest));
                        }
                        else
                        {
                            commandRequest = PVPUICommand.NONE;
                            UISceneController.Instance.UDPLoader(false);                  
                        }
                    });
                }
                // Every timeout ends this loop; a retry continues in the new coroutine that was
                // just started, so only one loop counts at a time.
                yield break;
            }
            yield return WaitSecond.EndOfFrame;
        }
    }

    /// <summary>
    /// Does nothing if no tracked request was ever sent. The loader is left as it is for the caller
    /// to hide.
    /// </summary>
    public void EnforceStopSendPacket()
    {
        if (recvTimeCheckRoutine == null) return;

        StopCoroutine(recvTimeCheckRoutine);
        commandRequest = PVPUICommand.NONE;
        retryAmount = 0;
    }

    /// <summary>
    /// The order matters. commandRequest must be set before StartCoroutine, because the coroutine
    /// runs up to its first yield at once; with NONE its loop would exit right after sending, and
    /// no timeout would run.
    /// </summary>
    private void RequestHandler(PVPUICommand pFunction, params object[] arg)
    {
        UISceneController.Instance.UDPLoader(true);

        retryAmount = 0;
        commandRequest = pFunction;
        recvTimeCheckRoutine = StartCoroutine(OnReciveTimeCheck(
            () => netHandler.SendMessage(pFunction.ToString(), arg))
            );
    }

    /// <summary>
    /// Untracked send: no loader, no timeout, and commandRequest is left alone.
    /// </summary>
    private void SendMessage(PVPUICommand pFunction, params object[] arg)
    {
        netHandler.SendMessage(pFunction.ToString(), arg);
    }

    public void RequestHistoryPlayer()
    {
        RequestHandler(PVPUICommand.REQ_PLAYERHISTORY);
    }

    public void RequestHistoryRooms()
    {
        RequestHandler(PVPUICommand.REQ_ROOMHISTORY);
    }

    public void RequestShowRoomList(UIHelper.PvpMode pMode, UIHelper.PvpCategory pCate, UIHelper.PvpRoomQuiteMode pQuiteMode, byte pFindBPM)
    {
        // The leading true is the first argument of REQ_CONDITIONSHOWROOMS; the enums follow as
        // bytes.
        RequestHandler(PVPUICommand.REQ_CONDITIONSHOWROOMS, true, (byte)pMode, (byte)pCate, (byte)pQuiteMode, pFindBPM);
    }

    public void RequestRoomDetail(int pRoomSeq)
    {
        RequestHandler(PVPUICommand.REQ_ROOM_DETAIL, pRoomSeq);
    }

    public void RequestUserPhoto(long pUserSeq)
    {
        RequestHandler(PVPUICommand.REQ_USER_PHOTO, pUserSeq);
    }
    public void RequestHideSpwanRoom(string pTitle, string pPass, uint pBgColor, uint pTxtColor, uint pObserverMode, UIHelper.PvpMode pMode, UIHelper.PvpCategory pCate, UIHelper.PvpRoomQuiteMode pQuiteMode, string music, int pBPM)
    {
        // Mode and category go out as int, but quiet mode and BPM as byte. The password flag is 0
        // for a null or empty password and 1 otherwise, followed by the password itself. The byte
        // cast is unchecked, so a BPM of 300 is sent as 44.
        object[] arg = new object[] { (int)pMode, (int)pCate, pTitle, (string.IsNullOrEmpty(pPass)) ? 0 : 1, pPass, pBgColor, pTxtColor, pObserverMode, (byte)pQuiteMode, music, (byte)pBPM };
        netHandler.SendMessage(PVPUICommand.REQ_SPWANROOM.ToString(), arg);
    }

    /// <summary>
    /// disposable
    /// </summary>
    public void RequestHideRoomStatus(int pRoomNum)
    {
        netHandler.SendMessage(PVPUICommand.REQ_ROOMSTATUS.ToString(),pRoomNum);
    }

    /// <summary>
    /// disposable pMode, quietMode, bpm
    /// </summary>
    public void RequestHideQuickJoin(UIHelper.PvpMode pMode, UIHelper.PvpRoomQuiteMode pQuiteMode ,byte pFIndBPM)
    {
        // The argument order is mode, BPM, then quiet mode, which differs from the parameter
        // order.
        netHandler.SendMessage(PVPUICommand.REQ_IMMEDITLY_JOINROOM.ToString(), new object[] { (byte)pMode, pFIndBPM, (byte)pQuiteMode });
    }

    /// <summary>
    /// disposable
    /// </summary>
    public void RequestHideJoinByRoomNum(int pRoomNum, string pPass)
    {
        netHandler.SendMessage(PVPUICommand.REQ_JOINROOM.ToString(), new object[]{pRoomNum, pPass});
    }

    /// <summary>
    /// disposable
    /// </summary>
    public void RequestHideInviteAble(bool isAble)
    {
        // The only sender that skips silently when no handler has been resolved yet.
        if (netHandler != null)
            netHandler.SendMessage(PVPUICommand.REQ_INVITEABLE.ToString(), isAble);
    }
    
    /// <summary>
    /// disposable
    /// </summary>
    public void RequestHideJoinRoomWithPeer(long pSeq, string pPw)
    {
        netHandler.SendMessage(PVPUICommand.REQ_JOIN_USER.ToString(),new object[]{ pSeq, pPw});
    }

    /// <summary>
    /// disposable
    /// </summary>
    public void RequestHideObserverRoomWithPeer(long pSeq, string pPw)
    {
        netHandler.SendMessage(PVPUICommand.REQ_OBSERVER_USER.ToString(), new object[] { pSeq, pPw });
    }

    /// <summary>
    /// disposable
    /// </summary>
    public void RequestHideConnectUserInfo(long pSeq)
    {        
        netHandler.SendMessage(PVPUICommand.REQ_CONNECT_USER_INFO.ToString(), new object[] { pSeq });
    }

    /// <summary>
    /// disposable
    /// </summary>
    public void RequestHideObserverList(uint pObserverSlot)
    {
        netHandler.SendMessage(PVPUICommand.REQ_OBSERVER_LIST.ToString(), new object[] { pObserverSlot });
    }

    /// <summary>
    /// disposable
    /// </summary>
    public void RequestHideObserverJoin(int pRoomSeq, string pPass)
    {
        netHandler.SendMessage(PVPUICommand.REQ_OBSERVER_JOIN.ToString(), new object[] { pRoomSeq, pPass });
    }

    /// <summary>
    /// disposable
    /// </summary>
    public void RequestHideObserverWithPeer(long pUserSeq, string pPass)
    {
        netHandler.SendMessage(PVPUICommand.REQ_OBSERVER_WITH.ToString(), new object[] { pUserSeq, pPass });
    }

    /// <summary>
    /// disposable
    /// </summary>
    public void RequestHideObserverBan(long pUserSeq)
    {
        netHandler.SendMessage(PVPUICommand.REQ_OBSERVER_BAN.ToString(), new object[] { pUserSeq });
    }

    /// <summary>
    /// disposable
    /// </summary>
    public void RequestHideRoomInfo()
    {        
        netHandler.SendMessage(PVPUICommand.REQ_ROOMINFO.ToString());
    }

    public void RequestChangeRoom(bool pIsPlayer, int pRoomSeq, string pPassword)
    {
        // The reply comes back through OnReciveJoinRoom with pisReJoin set, and is gated as
        // REQ_CHANGROOM in ROOM or CHANGE state.
        RequestHandler(PVPUICommand.REQ_CHANGROOM ,pIsPlayer, pRoomSeq, pPassword);
    }

    /// <summary>
    /// disposable
    /// </summary>
    public void RequestHideBattlePartyInfo()
    {
        netHandler.SendMessage(PVPUICommand.REQ_BATTLEPARTY_INFO.ToString());
    }

    public void RequestChangePVPRoomConfig(
        byte pMode, byte pCategory, string pRoomName, byte pIsOpen, string pTxtPass,
        byte pBGColor, byte pTextColor, byte pObType, byte pIsQuiet,
        string pStage, string pMusic, byte pBPM,
        byte pPhase, byte pTeamMode, byte pCrowGroup, byte pCrow)
    {
        RequestHandler(PVPUICommand.REQ_CONFIGROOM, pMode, pCategory, pRoomName, pIsOpen, pTxtPass,
            pBGColor, pTextColor, pObType, pIsQuiet,
            pStage, pMusic, pBPM,
            pPhase, pTeamMode, pCrowGroup, pCrow            
        );
    }

    /// <summary>
    /// The error flag is true, so any call to this method fails to compile.
    /// </summary>
    [System.Obsolete("Use RequestChangePVPRoomConfig", true)]
    public void RequestChangeRoomConfig(string pStage, string pMusic, uint pPhase,uint pTeamMode = 0)
    {
        RequestHandler(
            PVPUICommand.REQ_CONFIG,
            pStage, pMusic, pPhase, pTeamMode
            );
    }

    /// <summary>
    /// The error flag is true, so any call to this method fails to compile.
    /// </summary>
    [System.Obsolete("Use RequestChangePVPRoomConfig", true)]
    public void RequestChangeRoomBTConfig(string pStage, string pMusic, uint pDiff, uint pGroup, uint pCrew)
    {
        RequestHandler(
            PVPUICommand.REQ_BATTLEPARTY_CONFIG,
            pStage, pMusic, pDiff, pGroup, pCrew
            );
    }

    public void RequestLockSlot(uint pSlotIdx, uint pSlotState)
    {
        RequestHandler(
            PVPUICommand.REQ_SLOT_LOCK,
            pSlotIdx, pSlotState
            );
    }

    /// <summary>
    /// A ready slot is sent as 2 and a not-ready slot as 1.
    /// </summary>
    public void RequestSlotReady(bool pIsReady)
    {
        RequestHandler(
            PVPUICommand.REQ_SLOT_READY,
            (pIsReady) ? 2u : 1u
            );
    }

    public void RequestSlotTeam(uint pSelectTeam)
    {
        RequestHandler(
            PVPUICommand.REQ_SET_TEAM,
            pSelectTeam
            );
    }

    /// <summary>
    /// disposable
    /// </summary>
    public void RequestHidePreventEnterRoom(bool pAllow)
    {
        netHandler.SendMessage(
            PVPUICommand.REQ_PREVENT_ROOM.ToString(), 
            pAllow
            );
    }

    /// <summary>
    /// The REC_BEGIN_GAME reply is accepted only in ROOM state, and only once while
    /// UIRoom.OneGameStartSetting stays false.
    /// </summary>
    public void RequestGameBegin(string pMusic, string pStageKey)
    {
        RequestHandler(
            PVPUICommand.REQ_BEGIN_GAME,
            pMusic, pStageKey
            );
    }

    public void RequestBeatupGameBegin(string pMusic, string pStageKey)
    {
        RequestHandler(
            PVPUICommand.REQ_BEGIN_BEATUP_GAME,
            pMusic, pStageKey
            );
    }

    /// <summary>
    /// disposable
    /// </summary>
    public void RequestHideExitRoom()
    {
        netHandler.SendMessage(PVPUICommand.REQ_EXITROOM.ToString());
    }

    /// <summary>
    /// disposable
    /// </summary>
    public void RequestHideWhereAmI()
    {
        netHandler.SendMessage(PVPUICommand.REQ_WHEREAMI.ToString());        
    }

    /// <summary>
    /// disposable
    /// </summary>
    public void RequestHideBan(uint pSlot)
    {
        netHandler.SendMessage(PVPUICommand.REQ_BAN_USER.ToString(),pSlot);
    }

    /// <summary>
    /// disposable
    /// </summary>
    public void RequestHideSendEffect(uint pSlot)
    {
        netHandler.SendMessage(PVPUICommand.REQ_EFFECT_SHARE.ToString(), pSlot);
    }

    /// <summary>
    /// disposable
    /// </summary>
    public void RequestHideMasterMandate(uint pSlot)
    {
        netHandler.SendMessage(PVPUICommand.REQ_MASTER_MANDATE.ToString(), pSlot);
    }

    public void RequestInviteList(uint pType)
    {
        RequestHandler(PVPUICommand.REQ_INVITE_LIST,
            pType
        );
    }

    /// <summary>
    /// disposable
    /// </summary>
    public void RequestHideInvitePeer(long pUserSeq,uint pType)
    {
        netHandler.SendMessage(PVPUICommand.REQ_IVITE_PEER.ToString(),
            new object[] { pUserSeq, pType }
        );
    }

    /// <summary>
    /// disposable
    /// </summary>
    public void RequestHideBattlePartyGroupInfo(int pGroup, int pMode)
    {
        netHandler.SendMessage(PVPUICommand.REQ_BATTLEPARTY_GROUP.ToString(),
            new object[] { pGroup, pMode }
        );
    }

    /// <summary>
    /// Sent directly, but its REC_PLAY_INFO reply passes through IsValidRecive, which hides the
    /// loader either way.
    /// </summary>
    public void RequestPlayInfo()
    {
        netHandler.SendMessage(PVPUICommand.REQ_PLAY_INFO.ToString());
    }

    public void RequestCodyChange(int pCodySeq)
    {
        RequestHandler(
            PVPUICommand.REQ_CODY_CHANGE,
            pCodySeq
            );
    }

    /// <summary>
    /// The non-broadcast move result is the reply to this request; it is gated as REC_OBSERVER_MOVE
    /// in ROOM state.
    /// </summary>
    public void RequestObserverMove()
    {
        RequestHandler(
            PVPUICommand.REQ_OBSERVER_MOVE
        );
    }

    /// <summary>
    /// disposable
    /// </summary>
    public void RequestHidePlayerMove(bool pReserve)
    {
        // Reserving is sent as 1 and cancelling as 0.
        netHandler.SendMessage(PVPUICommand.REQ_PLAYER_RESERVE.ToString(),
            new object[] { (uint)((pReserve) ? 1 : 0) });
    }

    /// <summary>
    /// The mapping is inverted compared with the reserve flag: true is sent as 0 and false as 1.
    /// </summary>
    public void RequestToggleGrade(bool pToggle)
    {
        netHandler.SendMessage(PVPUICommand.REQ_TOGGLE_GRADE.ToString(),
            new object[] { (uint)((pToggle) ? 0 : 1) }
            );
    }

    public void RequestWearVehicle(string pVehicleId)
    {
        RequestHandler(PVPUICommand.REQ_WEAR_VEHICLE, pVehicleId);
    }

    /// <summary>
    /// disposable
    /// </summary>
    public void RequestHideP2PUpdateCostume(uint pSlot, long pSeq, string pUpdateCostumeIDs)
    {
        netHandler.SendMessage(PVPUICommand.REQ_CODY_SHARE.ToString(),
            new object[] { pSlot, pSeq, pUpdateCostumeIDs }
            );
    }

    /// <summary>
    /// disposable
    /// </summary>
    public void RequestHideP2PCompleteCostume(uint pSlot, long pSeq)
    {
        netHandler.SendMessage(PVPUICommand.REQ_CODY_COMP.ToString(), 
            new object[] { pSlot, pSeq }
            );
    }

    /// <summary>
    /// disposable
    /// </summary>
    public void RequestHideBeginSync(int pRemainTime)
    {
        netHandler.SendMessage(PVPUICommand.REQ_SYNC_CHK.ToString(),
            new object[] { pRemainTime }
            );
    }

    /// <summary>
    /// disposable
    /// </summary>
    public void ResponseSync(uint pSlot, long pSeq, PVPLobby_NetHandler.PVPSYNC pSyncResult)
    {
        netHandler.SendMessage(PVPUICommand.REQ_SYNC_RES.ToString(),
            new object[] { pSlot, pSeq, pSyncResult }
            );
    }

    /// <summary>
    /// disposable
    /// </summary>
    public void RequestChanceLevel(uint pSlot, uint pChanceLevel)
    {
        netHandler.SendMessage(PVPUICommand.REQ_CHANCE_LEVEL.ToString(),
            new object[] { pSlot, pChanceLevel }
            );
    }
    /// <summary>
    /// disposable
    /// </summary>
    public void RequestChanceLevelList(long pSenderSeq, long pTargetSeq, string pSlot, string pChanceLevel)
    {
        netHandler.SendMessage(PVPUICommand.REQ_LIST_CHANCE_LEVEL.ToString(), new object[]{
            pSenderSeq, pTargetSeq, pSlot, pChanceLevel
        });
    }
    /// <summary>
    /// The tournament requests here are all untracked. Their replies reach the tournament pages
    /// without passing any gate.
    /// </summary>
    public void RequestJoinByTournId(string pTournId, byte pRound)
    {
        netHandler.SendMessage(PVPUICommand.REQ_JOIN_TOURNAMENT.ToString(),
            new object[] { pTournId, pRound }
        );
    }

    public void RequestJoinByTournIdMatching(string pTournId, byte pRound)
    {
        netHandler.SendMessage(PVPUICommand.REQ_JOIN_TOURNAMENT_MATCH.ToString(),
            new object[] { pTournId, pRound }
        );
    }

    public void RequestExitTournMatching(string pTournId, byte pRound)
    {
        netHandler.SendMessage(PVPUICommand.REQ_TOURNAMENT_MATCHING_EXIT.ToString(),
            new object[] { pTournId, pRound }
        );
    }

    public void RequestJoinByUserTournId(int pTournId)
    {
        netHandler.SendMessage(PVPUICommand.REQ_JOIN_USER_TOURNAMENT.ToString(),
            new object[] { pTournId }
        );
    }

    public void RequestKeepTournLobby()
    {
        netHandler.SendMessage(PVPUICommand.REQ_USER_TOURNAMENT_LOBBY_KEEP.ToString());
    }

    public void RequestExitTournLobby()
    {
        netHandler.SendMessage(PVPUICommand.REQ_USER_TOURNAMENT_LOBBY_EXIT.ToString());
    }

    public void RequestTournInvitePeer(int pTournId, long pUserSeq)
    {
        netHandler.SendMessage(PVPUICommand.REQ_USER_TOURNAMENT_IVITE_PEER.ToString(),
            new object[] { pTournId, pUserSeq }
        );
    }

    public void RequestTournBanish(int pTournId, long pUserSeq)
    {
        netHandler.SendMessage(PVPUICommand.REQ_USER_TOURNAMENT_BANISH.ToString(),
            new object[] { pTournId, pUserSeq }
        );
    }


    public void OnReceiveConnectUserInfo(PVPLobby_NetHandler.ConnectUserInfo pUserInfo)
    {
        // The gate passes in LIST, FIND or CHANGE state; in CHANGE it also hides the loader and
        // clears the pending request.
        if (!IsValidHideRecive(PVPUICommand.REC_CONNECT_USER_INFO))
            return;
        
        if (UILobby != null && UILobby.isActiveAndEnabled)
            UILobby.OnReceiveConnectUserInfo(pUserInfo);
    }

    public void OnRecivePlayerHistorySeqList(List<long> pSeqs)
    {
        if (!IsValidRecive(PVPUICommand.REC_PLAYERHISTORY))
            return;
        
        if (UILobby != null && UILobby.isActiveAndEnabled)
                UILobby.OnReciveShowPlayerHistoryList(pSeqs);
    }

    public void OnReceiveConnectUserPhoto(long pSeq, string pUrl)
    {
        if (!IsValidRecive(PVPUICommand.REC_USER_PHOTO))
            return;
        
        if (UILobby != null && UILobby.isActiveAndEnabled)
            UILobby.OnReceiveConnectUserPhoto(pSeq, pUrl);


        // After a passing reply, the first entry of photoReqList is removed. If any remain, the
        // photo for the new first key is requested, so queued photos go out one tracked request at
        // a time.
        if (UILobby.viewer.photoReqList.Count > 0)
        {
            long mKey = UILobby.viewer.photoReqList.First().Key;
            UILobby.viewer.photoReqList.Remove(mKey);

            if (UILobby.viewer.photoReqList.Count > 0)
            {
                KeyValuePair<long, string> mPair = UILobby.viewer.photoReqList.First();
                RequestUserPhoto(mPair.Key);
            }
        }

    }

    public void OnReciveRoomHistorySeqList(List<int> pSeqs)
    {
        if (!IsValidRecive(PVPUICommand.REC_ROOMHISTORY))
            return;
        
        if (UILobby != null && UILobby.isActiveAndEnabled)
            UILobby.OnReciveShowRoomHistoryList(pSeqs);
    }

    public void OnReciveRoomSeqList(List<int> pSeqs)
    {
        if (!IsValidRecive(PVPUICommand.REC_SHOWROOM))
            return;
        
        if (UILobby != null && UILobby.isActiveAndEnabled)
            UILobby.OnReciveShowRoomList(pSeqs);
    }

    /// <summary>
    /// No gate: every slot item is forwarded as long as the lobby is active.
    /// </summary>
    public void OnReciveHideRoomSlot(PVPLobby_NetHandler.RListObj pResult)
    {
        if (UILobby != null && UILobby.isActiveAndEnabled)
            UILobby.OnReciveShowRoomItem(pResult);
    }

    public void OnReceiveRoomDetail(PVPLobby_NetHandler.PVPRoomDetail pResult)
    {
        if (!IsValidRecive(PVPUICommand.REC_ROOM_DETAIL))
            return;
        
        if (UILobby != null && UILobby.isActiveAndEnabled)
            UILobby.OnReceiveRoomDetail(pResult);
    }

    public void OnReciveJoinRoom(PVPLobby_NetHandler.PVPResult pResult, PVPLobby_NetHandler.PVPDataRoom pData, bool pisReJoin = false)
    {
        // While the tournament ready page is active, joins skip the gate and the lobby result path
        // entirely.
        if (UITournReady != null && UITournReady.isActiveAndEnabled)
        {
            StartCoroutine(OnReciveJoinRoomTourn(pResult, pData));
            return;
        }

        // A normal join is gated as REC_ROOMJOIN (LIST, FIND or CHANGE state). A rejoin from
        // RequestChangeRoom is gated as REQ_CHANGROOM (ROOM or CHANGE state).
        if (!IsValidHideRecive((!pisReJoin) ? PVPUICommand.REC_ROOMJOIN : PVPUICommand.REQ_CHANGROOM))
            return;

        bool isLobbyActive = (UILobby != null) ? UILobby.isActiveAndEnabled : false;
        // The lobby is told about every result that passes the gate, and isLobbyActive says
        // whether it is showing.
        UILobby.OnReciveJoinRoomResult(pResult, isLobbyActive, pisReJoin);

        switch (pResult)
        {
            // Only a cleared or observer result moves to the game room page. The room is refreshed
            // after the page change, so it fills a page that is already active.
            case PVPLobby_NetHandler.PVPResult.CLEAR:
            case PVPLobby_NetHandler.PVPResult.OBSERVER:
                UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_GAMEROOM, false, true, true);
                UIRoom.OnRefresh_ROOM(pData, false);
                break;
        }
    }

    private IEnumerator OnReciveJoinRoomTourn(PVPLobby_NetHandler.PVPResult pResult, PVPLobby_NetHandler.PVPDataRoom pData)
    {
        UITournReady.OnReciveJoinRoomResult(pResult);

        if (pResult == PVPLobby_NetHandler.PVPResult.OBSERVER)
            UITournReady.OnBeginObserverUser(pData);
        else if (pResult == PVPLobby_NetHandler.PVPResult.CLEAR)
        {
            // Waits with no time limit until the room page exists and is active, then fills it
            // with the joined room data.
            while (UIRoom == null || !UIRoom.isActiveAndEnabled)
                yield return WaitSecond.EndOfFrame;

            UIRoom.OnRefresh_ROOM(pData, false);
        }
    }

    public void OnReciveUpdateRoom(PVPLobby_NetHandler.PVPDataRoom pData)
    {
        if (IsValidHideRecive(PVPUICommand.REC_ROOMUPDATE))
        {
            // Room updates stop once the game start has been set up, so a late update cannot
            // redraw the room mid-start.
            if (UIRoom != null && UIRoom.isActiveAndEnabled && !UIRoom.OneGameStartSetting)
                UIRoom.OnRefresh_ROOM(pData, false);
        }
    }

    public void OnReceiveBattlePartyInfo(PVPLobby_NetHandler.BattlePartyInfo pInfo)
    {
        if (!IsValidHideRecive(PVPUICommand.REC_BATTLEPARTY_INFO))
            return;
        
        if (UIRoom != null && UIRoom.isActiveAndEnabled)
            UIRoom.OnRefresh_BattlePartyInfo(pInfo);
    }

    public void OnReceiveInviteNewRoom(int pRoomSeq, string pPassword)
    {
        if (UIRoom == null || !UIRoom.isActiveAndEnabled)
            return;
        UIRoom.OnInviteNewRoom(pRoomSeq, pPassword);
    }

    public void OnReciveLockSlot(PVPLobby_NetHandler.PVPLockResult pStateSlot, uint pSlotIdx)
    {
        if (!IsValidRecive(PVPUICommand.REC_SLOT_LOCK))
            return;

        if (UIRoom == null || !UIRoom.isActiveAndEnabled)
            return;

        // SLOT_NOCHANGE leaves the slot as it is. SLOT_LOCKED becomes LOCK, and any other result
        // becomes IDLE.
        if (pStateSlot != PVPLobby_NetHandler.PVPLockResult.SLOT_NOCHANGE)
        {
            BaseRoom.UserState mState = BaseRoom.UserState.IDLE;

            if (pStateSlot == PVPLobby_NetHandler.PVPLockResult.SLOT_LOCKED)
                mState = BaseRoom.UserState.LOCK;
            UIRoom.OnUpdateSlotStatus(pSlotIdx, (uint)mState);
        }
    }

    public void OnReciveUpdateReady(uint pSlot, uint pSlotStatus)
    {
        if (!IsValidRecive(PVPUICommand.REC_SLOT_READY))
            return;

        if (UIRoom != null && UIRoom.isActiveAndEnabled)
            UIRoom.OnUpdateSlotStatus(pSlot, pSlotStatus);
    }

    public void OnReciveUpdateTeamSelect(uint pSlot, uint pSlotStatus)
    {
        if (!IsValidRecive(PVPUICommand.REC_SET_TEAM))
            return;

        if (UIRoom != null && UIRoom.isActiveAndEnabled)
            UIRoom.OnUpdateSlotTeam(pSlot, pSlotStatus);
    }

    public void OnReciveUpdateConfigRoom(
        byte pRoomMode, byte pRoomCategory, string pRoomName, bool pIsLockDown, 
        byte pBGColor, byte pTxtColor, PVPLobby_NetHandler.PVPDataRoom.ObserverMode pObSet, bool pIsQuiet,
        string pStage, string pMusic, byte pPhase, PVPLobby_NetHandler.PVPDataRoom.TeamMode pTeamMode, byte[] pSlot, bool pPasswordLock,
        byte pCrewGroup, byte pCrew)
    {
        if (!IsValidRecive(PVPUICommand.REC_CONFIG))
            return;

        if (UIRoom != null && UIRoom.isActiveAndEnabled)
            UIRoom.OnUpdateConfiguration(
                pRoomMode, pRoomCategory, pRoomName, pIsLockDown, pBGColor, pTxtColor, pObSet, pIsQuiet,
                pStage, pMusic, pPhase, pTeamMode, pSlot, pPasswordLock,
                pCrewGroup, pCrew
                );

    }

    /// <summary>
    /// The error flag is true, so this cannot be called. Its body only runs the config gate.
    /// </summary>
    [System.Obsolete("Use OnReciveUpdateConfigRoom", true)]
    public void OnReciveUpdateConfig(string pStage, string pMusic, uint pPhase, PVPLobby_NetHandler.PVPDataRoom.TeamMode pTeamMode)
    {
        if (!IsValidRecive(PVPUICommand.REC_CONFIG))
            return;
    }

    [System.Obsolete("Use OnReciveUpdateConfigRoom", true)]
    public void OnReceiveUpdateBTConfig(string pStage, string pMusic, uint pPhase, uint pGroup, uint pCrew)
    {
        if (!IsValidRecive(PVPUICommand.REC_BATTLEPARTY_CONFIG))
            return;
    }

    public void OnRecivePreventEnterRoom(PVPLobby_NetHandler.PVPResult pRoomStatus)
    {
        if (IsValidHideRecive(PVPUICommand.REC_PREVENT_ROOM))
        {
        	if(UIRoom != null && UIRoom.isActiveAndEnabled)
            {   UIRoom.OnReciveRoomStatus(pRoomStatus);              
            }
        }
    }

    public void OnReciveBeginGame(PVPLobby_NetHandler.PVPGameBegin pResult, string pMusic, string pStageKey)
    {
        if (!IsValidRecive(PVPUICommand.REC_BEGIN_GAME))
            return;

        // OneGameStartSetting makes the start one-shot. Once set, later begin replies of either
        // kind, and room updates, are dropped while it stays true.
        if (UIRoom == null || !UIRoom.isActiveAndEnabled || UIRoom.OneGameStartSetting)
            return;

        // Both flags are set before the result is checked, so a FAIL also counts as the one
        // handled start.
        UIRoom.OneGameStartSetting = true;
        UIRoom.RecvPlay = true;

        if (pResult == PVPLobby_NetHandler.PVPGameBegin.FAIL)
        {
            UISceneController.Instance.AlertBox(
                new AlertBox.AlertParam(
                        AlertBox.AlertType.CONFIRM, new UnityEngine.Vector2(800, 500),
                        NetTable.GetUITxt("pvproom_not_ready_all"), 32,
                        "message_btn_confirm", "message_btn_cancel",
                        string.Empty, string.Empty
                ),null);
            UIRoom.OnBeginFailur();
        }
        else
            UIRoom.OnBeginPVPGame(pMusic, pStageKey);
    }

    public void OnReciveBeginBeatupGame(PVPLobby_NetHandler.PVPGameBegin pResult,string pMusic,string pStageKey, byte[] pBeatupKey)
    {
        if (!IsValidRecive(PVPUICommand.REC_BEGIN_BEATUP_GAME))
            return;

        // Shares the one-shot flag with OnReciveBeginGame, so only the first begin reply of either
        // kind is acted on.
        if (UIRoom == null || !UIRoom.isActiveAndEnabled || UIRoom.OneGameStartSetting)
            return;

        UIRoom.OneGameStartSetting = true;
        UIRoom.RecvPlay = true;

        if (pResult == PVPLobby_NetHandler.PVPGameBegin.FAIL)
        {
            UISceneController.Instance.AlertBox(
                new AlertBox.AlertParam(
                        AlertBox.AlertType.CONFIRM, new UnityEngine.Vector2(800, 500),
                        NetTable.GetUITxt("pvproom_not_ready_all"), 32,
                        "message_btn_confirm", "message_btn_cancel",
                        string.Empty, string.Empty
                ),null);
            UIRoom.OnBeginFailur();
        }
        else
            UIRoom.OnBeginPVPBeatupGame(pMusic, pStageKey,pBeatupKey);
    }

    /// <summary>
    /// Unlike the two begin handlers, this neither checks nor sets OneGameStartSetting. The gate
    /// also accepts it while the tournament ready page is active.
    /// </summary>
    public void OnRecivePLAYINFO(PVPLobby_NetHandler.PVPGameBegin pResult, string pMusic, string pStageKey)
    {
        if (!IsValidRecive(PVPUICommand.REC_PLAY_INFO))
            return;

        if (UIRoom == null)
            return;

        if (!UIRoom.isActiveAndEnabled)
            return;

        if (pResult == PVPLobby_NetHandler.PVPGameBegin.FAIL)
        {
            UISceneController.Instance.AlertBox(
                new AlertBox.AlertParam(
                        AlertBox.AlertType.CONFIRM, new UnityEngine.Vector2(800, 500),
                        NetTable.GetUITxt("pvproom_not_ready_all"), 32,
                        "message_btn_confirm", "message_btn_cancel",
                        string.Empty, string.Empty
                ), null);
            UIRoom.OnBeginFailur();
        }
        else
            UIRoom.OnBeginObserverUser(pMusic, pStageKey);
    }

    public void OnReciveEnterRoom(long pSeq, uint pSlot, uint pTeam)
    {
        if (!IsValidHideRecive(PVPUICommand.REC_ROOMJOIN_USER))
            return;

        if (UIRoom != null && UIRoom.isActiveAndEnabled)
            UIRoom.OnEnterUser(pSeq, pSlot, BaseRoom.UserState.IDLE, (BaseRoom.Team)pTeam, true, string.Empty);
    }

    public void OnReciveExitRoom(long pUserSeq, uint pSlot, uint pMasterSlot, bool pVip, uint pBgColor, uint pTxtColor, uint pToggleGrade)
    {
        if (!IsValidHideRecive(PVPUICommand.REC_ROOMEXIT_USER))
            return;

        if (UIRoom != null && UIRoom.isActiveAndEnabled)
        {
            UIRoom.OnReciveExitUser(pUserSeq, pSlot, pMasterSlot, pVip, pBgColor, pTxtColor);
            UIRoom.UpdateGradeOnOffUI((int)pToggleGrade);
        }
    }

    /// <summary>
    /// A disconnect uses the same exit path as a normal leave, with VIP set to false and both
    /// colour indexes set to 1.
    /// </summary>
    public void OnReciveDisconnectRoom(long pUserSeq, uint pSlot, uint pMasterSlot, uint pToggleGrade)
    {
        if (!IsValidHideRecive(PVPUICommand.REC_ROOMEXIT_USER))
            return;

        if (UIRoom != null && UIRoom.isActiveAndEnabled)
        {
            UIRoom.OnReciveExitUser(pUserSeq, pSlot, pMasterSlot, false, 1, 1);
            UIRoom.UpdateGradeOnOffUI((int)pToggleGrade);
        }
    }
    /// <summary>
    /// disposable
    /// </summary>
    public void OnReceiveMoveSlotResult(bool pBroadCast, long pUserSeq, byte pAfterMovePos, byte pSlot, byte pMasterSlot, byte pVipRoom, byte pBackgroundBg, byte pTitleColor, byte pMoveResult = 0)
    {
        // Broadcast moves skip the gate. The mover's own result is gated as REC_OBSERVER_MOVE,
        // which also hides the loader and clears the pending request.
        if (pBroadCast)
        {
            if (UIRoom != null && UIRoom.isActiveAndEnabled)
                UIRoom.OnMoveSlot(pBroadCast, pUserSeq, pAfterMovePos, pSlot, pMasterSlot, pVipRoom, pBackgroundBg, pTitleColor, pMoveResult);
        }
        else if (IsValidRecive(PVPUICommand.REC_OBSERVER_MOVE))
        {
            if (UIRoom != null && UIRoom.isActiveAndEnabled)
                UIRoom.OnMoveSlot(pBroadCast, pUserSeq, pAfterMovePos, pSlot, pMasterSlot, pVipRoom, pBackgroundBg, pTitleColor, pMoveResult);
        }
    }
    /// <summary>
    /// disposable
    /// </summary>
    public void OnReceiveReserveResult(uint pResult, uint pOrder)
    {
        if (!IsValidHideRecive(PVPUICommand.REC_PLAYER_RESERVE))
            return;

        if (UIRoom != null && UIRoom.isActiveAndEnabled)
            UIRoom.OnReservePlayer(pResult, pOrder);

    }

    /// <summary>
    /// The three observer callbacks skip every gate and depend only on the room page being active.
    /// </summary>
    public void OnReciveEnterRoomObserver(uint pSlot, long pSeq, string pNick, string pDeco)
    {
        if (UIRoom != null)
        {
            if (UIRoom.isActiveAndEnabled)
                UIRoom.OnEnterObserver(pSlot, pSeq, pNick, pDeco);
        }
    }

    public void OnReceiveObserverList(PVPRoomHelper.ObserverInfo pObserverInfo)
    {
        if (UIRoom != null)
        {
            if (UIRoom.isActiveAndEnabled)
                UIRoom.OnReceiveObserverList(pObserverInfo);
        }
    }

    public void OnReceiveObserverBan(long pSenderSeq, uint pObSlot, long pUserSeq)
    {
        if (UIRoom != null)
        {
            if (UIRoom.isActiveAndEnabled)
                UIRoom.OnReceiveObserverBan(pSenderSeq, pObSlot, pUserSeq);
        }
    }

    public void OnReciveWhereIAm(uint pWhere, int pNumber)
    {
        if (IsValidHideRecive(PVPUICommand.REC_WHEREAMI))
        {
            // Valid in ROOM, LIST or Date state. Each active page gets the location, so more than
            // one may update.
            if (dateRoom != null && dateRoom.isActiveAndEnabled)
                dateRoom.UpdateWhereAmI(pWhere , pNumber);

            if (UIRoom != null && UIRoom.isActiveAndEnabled)
                UIRoom.OnUpdateCurrentChannel(pWhere, pNumber);

            if (UILobby != null && UILobby.isActiveAndEnabled)
                UILobby.UpdateWhereAmI(pWhere, pNumber);
        }
    }

    public void OnReciveBanResult(uint pSlot, uint pResult)
    {
        if (IsValidHideRecive(PVPUICommand.REC_BAN_USER))
        {
            if (UIRoom != null && UIRoom.isActiveAndEnabled)
            {
                // Only a result of 1 removes the user from the slot; any other result leaves the
                // room unchanged.
                if (pResult == 1)
                    UIRoom.OnUpdateBanUser(pSlot);
            }
        }
    }

    public void OnReceiveMasterMandateResult(uint pResult, uint pPrevSlot, uint pNowSlot, uint pVip, uint pBgIdx, uint pTitleIdx, uint pToggleGrade)
    {
        string errorDesc;
        if (!IsValidHideRecive(PVPUICommand.REC_MASTER_MANDATE))
            return;

        // A result of 0 updates the room only while it is active. Otherwise the alert below opens:
        // 1 selects leader_error1, 2 or 3 selects leader_error2, and any other value leaves
        // errorDesc empty.
        if ((UIRoom != null) && UIRoom.isActiveAndEnabled && pResult == 0)
        {
            UIRoom.OnUpdateRoomMasterInfo(pPrevSlot, pNowSlot, pVip, pBgIdx, pTitleIdx);
        }
        else
        {
            errorDesc = string.Empty;
            if (pResult == 1)
                errorDesc = "leader_error1";
            else if (pResult == 2 || pResult == 3)
                errorDesc = "leader_error2";

            UISceneController.Instance.AlertBox(
                new AlertBox.AlertParam(
                        AlertBox.AlertType.CONFIRM, new UnityEngine.Vector2(800, 500),
                        NetTable.GetUITxt(errorDesc), 32,
                        "message_btn_confirm", "message_btn_cancel",
                        string.Empty, string.Empty
                ),  null);
        }
    }


    public void OnReceiveToggleGrade(uint pToggleGrade)
    {
        if (!IsValidHideRecive(PVPUICommand.REC_TOGGLE_GRADE))
            return;

        if ((UIRoom != null) && UIRoom.isActiveAndEnabled)
            UIRoom.UpdateGradeOnOffUI((int)pToggleGrade);
    }

    public void OnReceiveWearVehicle(string pVehicleId, PVPLobby_NetHandler.PVPVehicleWear pResult)
    {
        if (!IsValidRecive(PVPUICommand.REC_WEAR_VEHICLE))
            return;

        if (UIRoom != null && UIRoom.isActiveAndEnabled)
            UIRoom.OnResultVehicleUpdateFromServer(pVehicleId, pResult);
    }

    public void OnReceiveWearVehicleOther(uint pSlot, long pSeq, string pUpdateCodyIds)
    {
        // Gated as REC_CODY_SHARE, so vehicle updates from other players are accepted only in ROOM
        // state.
        if (!IsValidHideRecive(PVPUICommand.REC_CODY_SHARE))
            return;

        if (UIRoom != null && UIRoom.isActiveAndEnabled)
            UIRoom.OnUpdateVehicleByP2P(pSlot, pSeq, pUpdateCodyIds);
    }

    public void OnReciveInviteAbleList(List<long> pInviteList)
    {
        if (!IsValidRecive(PVPUICommand.REC_INVITE_LIST))
            return;

        if (UIRoom != null && UIRoom.isActiveAndEnabled)
            UIRoom.OnShowInvitePeerPop(pInviteList);
    }

    public void OnReceiveBattlePartyGroup(PVPLobby_NetHandler.BattlePartyGroupInfo pInfo)
    {
        if (!IsValidHideRecive(PVPUICommand.REC_BATTLEPARTY_GROUP))
            return;

        if (UIRoom != null && UIRoom.isActiveAndEnabled)
            UIRoom.OnReceiveBattlePartyGroupInfo(pInfo);
    }

    public void OnReciveCodyChange(int pCodySeq, PVPLobby_NetHandler.PVPCodyMount pResult)
    {
        if (!IsValidRecive(PVPUICommand.REC_CODY_CHAGE))
            return;

        if (UIRoom != null && UIRoom.isActiveAndEnabled)
            UIRoom.OnResultCodyUpdateFromServer(pCodySeq, pResult);
    }

    public void OnReciveCodyShare(uint pSlot, long pSeq, string pUpdateCodyIds)
    {
        if (!IsValidHideRecive(PVPUICommand.REC_CODY_SHARE))
            return;

        if (UIRoom != null && UIRoom.isActiveAndEnabled)
            UIRoom.OnUpdateCostumeByP2P(pSlot, pSeq, pUpdateCodyIds);
    }

    /// <summary>
    /// disposable
    /// </summary>
    public void OnReciveCodyShareComp(uint pSlot, long pSeq)
    {
        if (!IsValidHideRecive(PVPUICommand.REC_CODY_COMP))
            return;

        if (UIRoom != null && UIRoom.isActiveAndEnabled)
            UIRoom.OnCompleteShareCostume(pSlot, pSeq);
    }

    /// <summary>
    /// The four-argument overload goes to the PVP lobby and the three-argument overload to the
    /// tournament lobby; neither is gated.
    /// </summary>
    public void OnReciveInviteMsg(string pByUserNick, int pByRoomSeq, string pByRoomPass, uint pInviteType)
    {
        if (UILobby != null && UILobby.isActiveAndEnabled)
            UILobby.OnReciveInviteMsg(pByUserNick, pByRoomSeq, pByRoomPass, pInviteType);
    }

    public void OnReciveInviteMsg(string pByUserNick, int pByRoomSeq, string pByRoomPass)
    {
        if (UITournLobby != null && UITournLobby.isActiveAndEnabled)
            UITournLobby.OnReciveInviteMsg(pByUserNick, pByRoomSeq, pByRoomPass);
    }

    public void OnReciveTournMatchingResult(byte pResult, long pSeq)
    {
        if (UITournReady != null && UITournReady.isActiveAndEnabled)
            UITournReady.OnReciveMatchingResult(pResult, pSeq);
    }

    public void OnReciveUtournBanish(int pUtournId, long pUserseq)
    {
        if (UITournReady != null && UITournReady.isActiveAndEnabled)
            UITournReady.OnUserTournamentBanish(pUtournId, pUserseq);
    }

    /// <summary>
    /// disposable
    /// </summary>
    public void OnReciveBeginSync(int pRemainTime)
    {
        if (!IsValidHideRecive(PVPUICommand.REC_SYNC_CHK))
            return;

        // Stored before the page check, so remainTime is kept even when the room page is inactive.
        remainTime = pRemainTime;

        if (UIRoom != null && UIRoom.isActiveAndEnabled)
            UIRoom.OnBeginAllSync(pRemainTime);
    }

    // The last remaining sync time the server sent.
    public int remainTime;

    public void OnReciveSyncStatus(uint pSlot, long pSeq, PVPLobby_NetHandler.PVPSYNC pResult)
    {
        if (!IsValidHideRecive(PVPUICommand.REC_SYNC_RES))
            return;

        if (UIRoom != null && UIRoom.isActiveAndEnabled)
            UIRoom.OnUpdateSyncStatus(pSlot, pSeq, pResult);
    }
    
    public void OnReceiveEffectSend(long pSenderSeq, uint pTargetSlot)
    {
        if (!IsValidHideRecive(PVPUICommand.REC_EFFECT_SHARE))
            return;

        if (UIRoom != null && UIRoom.isActiveAndEnabled)
            UIRoom.OnReceiveSendEffectByP2P(pSenderSeq, pTargetSlot);
    }

    public void OnReciveChanceLevel(uint pTargetSlot, uint pChanceLevel)
    {
        if (!IsValidHideRecive(PVPUICommand.REC_CHANCE_LEVEL))
            return;

        if (UIRoom != null && UIRoom.isActiveAndEnabled)
            UIRoom.OnCompleteShareChanceLevel(pTargetSlot, pChanceLevel);
    }

    public void OnReciveChanceLevelList(long pSenderSeq, long pTargetSeq, string pTargetSlot, string pChanceLevel)
    {
        if (!IsValidHideRecive(PVPUICommand.REC_LIST_CHANCE_LEVEL))
            return;

        if (UIRoom != null && UIRoom.isActiveAndEnabled)
            UIRoom.OnCompleteShareChanceLevelList(pSenderSeq, pTargetSeq, pTargetSlot, pChanceLevel);
    }

    /// <summary>
    /// Gate for replies that can arrive without a tracked request. It checks only the state and
    /// never compares commandRequest. Commands not listed fail, and REC_ACTIVEROOM always fails
    /// here.
    /// </summary>
    private bool IsValidHideRecive(PVPUICommand pReciveCommand)
    {
        bool isValid = false;
        switch (pReciveCommand)
        {
            case PVPUICommand.REC_ROOMJOIN:
            case PVPUICommand.REC_CONNECT_USER_INFO:
                if (state == PVPUIState.LIST)
                    isValid = true;
                if (state == PVPUIState.FIND)
                    isValid = true;
                if (state == PVPUIState.CHANGE)
                    isValid = true;
				break;
                
			case PVPUICommand.REC_ROOMUPDATE:
			case PVPUICommand.REC_ROOMJOIN_USER:
			case PVPUICommand.REC_ROOMEXIT_USER:
			case PVPUICommand.REC_PREVENT_ROOM:
			case PVPUICommand.REC_BAN_USER:
            case PVPUICommand.REC_CODY_SHARE:
            case PVPUICommand.REC_CODY_COMP:
            case PVPUICommand.REC_SYNC_CHK:
            case PVPUICommand.REC_SYNC_RES:
            case PVPUICommand.REC_BATTLEPARTY_INFO:
            case PVPUICommand.REC_BATTLEPARTY_GROUP:
			case PVPUICommand.REC_PLAYER_RESERVE:
            case PVPUICommand.REC_EFFECT_SHARE:
            case PVPUICommand.REC_CHANCE_LEVEL:
            case PVPUICommand.REC_LIST_CHANCE_LEVEL:
            case PVPUICommand.REC_MASTER_MANDATE:
				if (state == PVPUIState.ROOM)
					isValid = true;
				break;
                
			case PVPUICommand.REC_WHEREAMI:
                if (state == PVPUIState.ROOM || state == PVPUIState.LIST || state == PVPUIState.Date)
                    isValid = true;
				break;
                
			case PVPUICommand.REC_ACTIVEROOM:
                isValid = false;
				break;

            // A request name used as a receive key. It is what OnReciveJoinRoom passes for a
            // rejoin after RequestChangeRoom.
            case PVPUICommand.REQ_CHANGROOM:
                if (state == PVPUIState.ROOM || state == PVPUIState.CHANGE)
                    isValid = true;
                break;
        }
        // The loader is hidden, and on a pass the pending request cleared, only in CHANGE state or
        // for REQ_CHANGROOM. A REC_ROOMUPDATE in ROOM state, for example, leaves a pending tracked
        // request and its timeout running.
        CheckValid(pReciveCommand, isValid,  state == PVPUIState.CHANGE || pReciveCommand == PVPUICommand.REQ_CHANGROOM  );
        return isValid;
    }

    /// <summary>
    /// Gate for replies to tracked requests. History, photo, room-detail and room-list replies must
    /// match the pending request. The room replies need ROOM state instead, and REC_PLAY_INFO also
    /// passes while the tournament ready page is active.
    /// </summary>
    private bool IsValidRecive(PVPUICommand pReciveCommand)
    {
        bool isValid = false;

        switch (pReciveCommand)
        {
            case PVPUICommand.REC_USER_PHOTO:
                if (this.commandRequest == PVPUICommand.REQ_USER_PHOTO)
                    isValid = true;
                break;
            //disposables
            case PVPUICommand.REC_SLOT_LOCK:
            case PVPUICommand.REC_CONFIG:
            case PVPUICommand.REC_SLOT_READY:
            case PVPUICommand.REC_BEGIN_GAME:
            case PVPUICommand.REC_BEGIN_BEATUP_GAME:
            case PVPUICommand.REC_ACTIVEROOM:
            case PVPUICommand.REC_INVITE_LIST:
            case PVPUICommand.REC_SET_TEAM:
            case PVPUICommand.REC_CODY_CHAGE:
            case PVPUICommand.REC_BATTLEPARTY_CONFIG:
            case PVPUICommand.REC_OBSERVER_MOVE:
                if (this.state == PVPUIState.ROOM)
                    isValid = true;
                break;
            case PVPUICommand.REC_PLAY_INFO:
                if (this.state == PVPUIState.ROOM)
                    isValid = true;
                else if ( UITournReady != null && UITournReady.isActiveAndEnabled)
                    isValid = true;

                break;
            case PVPUICommand.REC_SHOWROOM:
                // A room list passes only if it was requested and the UI is still on FIND or LIST,
                // so a list arriving after the user enters a room is dropped.
                if (this.commandRequest == PVPUICommand.REQ_CONDITIONSHOWROOMS)
                {
                    if ( this.state == PVPUIState.FIND || this.state == PVPUIState.LIST)
                            isValid = true;
                }
                break;

            case PVPUICommand.REC_ROOMHISTORY:
                if (this.commandRequest == PVPUICommand.REQ_ROOMHISTORY)
                    isValid = true;
                break;

            case PVPUICommand.REC_PLAYERHISTORY:
                if (this.commandRequest == PVPUICommand.REQ_PLAYERHISTORY)
                    isValid = true;
                break;
            case PVPUICommand.REC_ROOM_DETAIL:
                if (this.commandRequest == PVPUICommand.REQ_ROOM_DETAIL)
                    isValid = true;
                break;
            case PVPUICommand.REC_WEAR_VEHICLE:
                if (this.state == PVPUIState.ROOM)
                    isValid = true;
                break;
        }
        // The default isHide is used here, so every reply that reaches this gate hides the loader
        // whether or not it passes.
        CheckValid(pReciveCommand, isValid);
        return isValid;
    }

    /// <summary>
    /// Hides the loader when isHide is true. It clears commandRequest only on a pass that also
    /// hides, which ends any running OnReciveTimeCheck loop on its next frame.
    /// </summary>
    private void CheckValid(PVPUICommand pReciveCommand, bool isValid, bool isHide = true)
    {
        if (isHide)
            UISceneController.Instance.UDPLoader(false);

        if (isValid && isHide)
            commandRequest = PVPUICommand.NONE;
    }

}
