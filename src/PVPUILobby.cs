/*
 * Drives the PVP lobby screen. Entering shows the player's avatar, waits for the network handler
 * and chat to be ready, then opens the room list and starts a loop that shows queued invitations
 * one at a time. Every room request uses a two-step handshake. SetUDPCommand stores the command
 * and its parameters. OnValidCheckDoUDPCommand then polls the server with a where-am-I query until
 * UpdateWhereAmI answers. DoReqCommand next resends the stored request every 3 seconds until a
 * reply handler clears isReqDuringCommand. Replies are forwarded to the room list, record and
 * friends sub-pages, and join results become alerts, retries or a page change.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameLib;

public class PVPUILobby : UIBaseState
{
    /// <summary>
    /// Selects which request DoReqCommand sends. NONE, HISTORY_ROOM and HISTORY_PLAYER have no case
    /// in SetUDPCommand, so they take no arguments and go straight to the handshake.
    /// </summary>
    public enum DO_COMMAND
    {
        NONE = 0,
        LIST,
        JOIN_NUM,
        JOIN_RAN,
        SPWAN,
        HISTORY_ROOM,
        HISTORY_PLAYER,
        PLAY_WITH,
        JOIN_OBSERVER,
        OBSERVER_WITH,
        ROOM_DETAIL,
        USER_PHOTO,
    }
    /// <summary>
    /// An invitation waiting in msgInviteList until OnShowInviteMsg can show it.
    /// </summary>
    private struct InviteMsg
    {
		/// <summary>
		/// Nickname of the inviter, formatted into the alert text.
		/// </summary>
		public string byUserNick;
        /// <summary>
        /// Room password, passed on unchanged when the invite is accepted.
        /// </summary>
        public string byRoomPW;
        /// <summary>
        /// Room number, sent as the room argument of JOIN_NUM or JOIN_OBSERVER when accepted.
        /// </summary>
        public int byRoomSeq;
        
		/// <summary>
		/// 1 selects the play text and JOIN_NUM; any other value selects the watch text and
		/// JOIN_OBSERVER.
		/// </summary>
		public uint inviteType;
    }
    /// <summary>
    /// Sends every request. Its Handler must be non-null before OnUpdate opens the room list.
    /// </summary>
    public PVPUINetController pvpNet;
    public PVPSubPageRoomList viewer;
    public PvpSubPageRecord recordViewer;
    public PVPConnectFriends connectFriends;
    /// <summary>
    /// Slid in from x -433 to x 8 by ShowBaseElement and snapped back to -433 in OnLeave; it
    /// parents the avatar.
    /// </summary>
    public GameObject avatarContainer;    
    public GameObject overlapLobby;


    /// <summary>
    /// Reference taken from NetManager.MyAvatar in ShowBaseElement and destroyed in OnLeave.
    /// </summary>
    private AvatarController myAvatar = null;
    /// <summary>
    /// Last command passed to SetUDPCommand. DoReqCommand reads it on every resend, so a newer call
    /// changes what an active loop sends.
    /// </summary>
    private DO_COMMAND commandStatus = DO_COMMAND.NONE;
    /// <summary>
    /// Loop condition of DoReqCommand. It is set true in UpdateWhereAmI, and every reply handler
    /// except OnReciveShowRoomItem sets it false.
    /// </summary>
    bool isReqDuringCommand = false;

    private long doReqRoomWithUserSeq = 0;
    /// <summary>
    /// OnEnter sets this to -1, so it has a value before any JOIN_NUM, JOIN_OBSERVER or ROOM_DETAIL
    /// supplies one.
    /// </summary>
    private int doReqRoomNum = 0;
    
    /// <summary>
    /// Counts where-am-I attempts in OnValidCheckDoUDPCommand. It is reset there and in
    /// UpdateWhereAmI.
    /// </summary>
    private int doAccessAmount = 0;

    private long doReqPhotoUserSeq = 0;

    /// <summary>
    /// The doReq fields below are staged by SetUDPCommand and read when DoReqCommand builds the
    /// request. OnEnter resets some of them, but never assigns doReqRoomPass or
    /// doReqRoomWithUserSeq.
    /// </summary>
    UIHelper.PvpCategory doReqCate;
    UIHelper.PvpMode doReqMode;
    UIHelper.PvpRoomQuiteMode doReqQuietMode;

    string doReqRooName;
    string doReqRoomPass;
    uint doReqBgColor;
    uint doReqTxtColor;
    uint doReqObserverMode;

    /// <summary>
    /// Set only by JOIN_RAN, but also sent with LIST, so a list request carries the value from the
    /// last quick join or the 0 set by OnEnter.
    /// </summary>
    byte findBPM;

    /// <summary>
    /// These record whether the most recent SetUDPCommand was PLAY_WITH or OBSERVER_WITH.
    /// OnReciveJoinRoomResult uses them to pick the retry command.
    /// </summary>
    bool isSendPlayWith = false;
    bool isSendWatchWith = false;
    
    /// <summary>
    /// Makes OnLeave run once per entry. OnLeave deactivates the object, which fires OnDisable,
    /// which calls OnLeave again and returns here.
    /// </summary>
    bool isCallOnLeave = false;
    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void OnEnter()
    {
        // OnEnter resets the lobby's request state and shows the page. Back navigation stays off
        // until OnUpdate finds tutorial phase A5 complete.
        pvpNet.SetTransition = PVPUINetController.PVPUIState.NONE;

        doReqRoomNum = -1;
        doReqMode = UIHelper.PvpMode.ALL;
        doReqCate = UIHelper.PvpCategory.ALL;
        doReqQuietMode =  UIHelper.PvpRoomQuiteMode.IGNORE;
        
        doReqRooName = string.Empty;
        doReqBgColor = 1;
        doReqTxtColor = 1;

        findBPM = 0;

        doReqObserverMode = 0;

        isSendPlayWith = false;

        gameObject.SetActive(true);
        overlapLobby.SetActive(true);
        

        DynamicEnvironment.CurQualityMode = UIHelper.QualityMode.NONE;

        UISceneController.Instance.IsAllowMoveBack = false;
        
        isCallOnLeave = false;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void OnLeave()
    {
        // Guards against the re-entry through OnDisable and against a second explicit call.
        // OnEnter clears the flag.
        if (isCallOnLeave) return;
        isCallOnLeave = true;

        if (UISceneController.Instance && UISceneController.Instance.chatRefer)
            UISceneController.Instance.chatRefer.SetMotionCallBack(null);

        UISceneController.Instance.HideAlert();

        pvpNet.RequestHideInviteAble(false);
        viewer.OnLeave();
        recordViewer.OnLeave();
        connectFriends.OnLeave();

        // Restores the tween start position used by ShowBaseElement, so the next entry slides in
        // from the same place.
        avatarContainer.GetComponent<RectTransform>().anchoredPosition = new Vector2(-433f, -32f);
        if (myAvatar != null)
        {
            // Destroys the avatar ShowBaseElement reparented under the container. The field is
            // nulled so later checks treat it as gone.
            GameObject.DestroyImmediate(myAvatar.gameObject);
            myAvatar = null;
        }
        // Stopping by name works because OnUpdate starts this coroutine by the same string name.
        StopCoroutine("OnShowInviteMsg");
        DynamicEnvironment.SetFinishMode(UIHelper.GameMode.NONE);
        SingletonWithMono<PopupManager>.Instance.ClosePopup();
        // Pending invitations are dropped, so none from this visit shows on the next entry.
        msgInviteList.Clear();

        avatarContainer.SetActive(false);
        overlapLobby.SetActive(false);
        gameObject.SetActive(false);

    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void OnDisable()
    {
        // The base handler runs first, then teardown. The isCallOnLeave guard makes this a no-op
        // when OnLeave itself caused the disable.
        base.OnDisable();
        OnLeave();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override IEnumerator OnUpdate()
    {
        // Started without waiting, so the avatar animates while the waits below run.
        StartCoroutine(ShowBaseElement());
        CheckWpLpItem();

        // Each wait yields one frame at a time. The room list is not opened until the handler
        // exists, no state change is in progress, and chat reaches READY.
        while (pvpNet.Handler == null)
            yield return WaitSecond.EndOfFrame;

        while (NetUDPController.Instance.isStateChanged)
            yield return WaitSecond.EndOfFrame;

        // Forces the chat connection when the main connection is down; otherwise the READY wait
        // below could not finish.
        if (!NetUDPController.Instance.mainHandler.isNetAlive)
            NetUDPController.Instance.chatHandler.chat.SetTransition(ChAT_TRANSITION.TO_ENFORCE_CONNECT, true);

        while (NetUDPController.Instance.chatHandler.chat.currentState < ChatState.READY) //준비완료가 안되면 기다린다.
            yield return WaitSecond.EndOfFrame;
        viewer.gameObject.SetActive(true);
        viewer.OnEnter();
        // Stopped before restarting, so repeated OnUpdate calls leave only one drain loop running.
        StopCoroutine("OnShowInviteMsg");
        StartCoroutine("OnShowInviteMsg");

        if (!GameConfiguration.Instance.IsTutoComplete((int)TutorialMgr.Phase.A5))
        {
            // Rechecked because the waits above can span the page being left.
            if (gameObject.activeSelf)
                UISceneController.Instance.Tutorial.Show(DEFINE_PAGE, true);
        }
        else
        {
            UISceneController.Instance.IsAllowMoveBack = true;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private IEnumerator ShowBaseElement()
    {
        // Cancels earlier tweens, snaps to x -433 with a zero-length move, then springs to x 8
        // over 0.5 s after a 0.2 s delay.
        LeanTween.cancel(avatarContainer);
        LeanTween.move(avatarContainer.GetComponent<RectTransform>(), new Vector3(-433f, -32f), 0f);
        avatarContainer.SetActive(true);
        LeanTween.move(avatarContainer.GetComponent<RectTransform>(), new Vector3(8f, -32f), 0.5f).setDelay(0.2f).setEase(LeanTweenType.easeSpring);
        connectFriends.OnEnter();

        // One frame passes before the avatar is taken and placed. A second frame passes before it
        // is shown and set idle.
        yield return WaitSecond.EndOfFrame;
        myAvatar = NetManager.MyAvatar;
        myAvatar.transform.parent = avatarContainer.transform;
        myAvatar.transform.localPosition = new Vector3(216f, -268, 1f);
        myAvatar.transform.localScale = new Vector3(300f, 300f, 300f);
        // Turned 180 degrees about Y, together with the scale of 300 and the local position inside
        // the container.
        myAvatar.transform.localRotation = Quaternion.AngleAxis(180f, new Vector3(0, 1f, 0));

        yield return WaitSecond.EndOfFrame;
        myAvatar.Show();
        myAvatar.Idle(true);
        // Replays chat motions on the avatar. The null check covers motions arriving after OnLeave
        // destroyed it.
        UISceneController.Instance.chatRefer.SetMotionCallBack(
            delegate(string pNick, string motionIdx) {
                if (myAvatar != null)
                    myAvatar.MyMotion(motionIdx, false, false);
            });
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void CheckWpLpItem()
    {
        // Runs when either clear flag or the bag-refresh flag is set. Only the two clear flags are
        // reset here; the loader shown next is hidden in onCompleteUpdatePVP.
        if (DynamicEnvironment.IsClearWp || DynamicEnvironment.IsClearLp || NetManager.IsNeedBagRefresh)
        {
            DynamicEnvironment.IsClearWp = false;
            DynamicEnvironment.IsClearLp = false;
            UISceneController.Instance.TCPLoader(true);
            NetManager.CostumeItemRefresh(onCompleteUpdatePVP);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SetUDPCommand(DO_COMMAND pStatus, params object[] args)
    {
        // Both flags are updated before argument validation. A call that returns early still
        // changes commandStatus and these flags, but starts no request.
        commandStatus = pStatus;
        isSendPlayWith = (this.commandStatus == DO_COMMAND.PLAY_WITH);
        isSendWatchWith = (this.commandStatus == DO_COMMAND.OBSERVER_WITH);

        switch (pStatus)
        {
            case DO_COMMAND.LIST:
                // The args are unboxed with exact casts, so each one must be boxed as the listed
                // type; for example, an int in a uint slot throws InvalidCastException. LIST takes
                // mode, category, quiet mode.
                if (args == null || args.Length < 3) return;
                doReqMode = (UIHelper.PvpMode)args[0];
                doReqCate = (UIHelper.PvpCategory)args[1];
                doReqQuietMode = (UIHelper.PvpRoomQuiteMode)args[2];
                break;

            case DO_COMMAND.SPWAN:
                // SPWAN takes mode, category, room name, password, background colour, text colour,
                // observer mode, quiet mode, in that order.
                if (args == null || args.Length < 8)
                {
                    return;
                }
                doReqMode = (UIHelper.PvpMode)args[0];
                doReqCate = (UIHelper.PvpCategory)args[1];
                doReqRooName = (string)args[2];
                doReqRoomPass = (string)args[3];
                doReqBgColor = (uint)args[4];
                doReqTxtColor = (uint)args[5];
                doReqObserverMode = (uint)args[6];
                doReqQuietMode = (UIHelper.PvpRoomQuiteMode)args[7];
                break;

            case DO_COMMAND.PLAY_WITH:
            case DO_COMMAND.OBSERVER_WITH:
                // Expects the user sequence as a long and then the room password.
                if (args == null || args.Length < 2)
                {
                    return;
                }
                doReqRoomWithUserSeq = (long)args[0];
                doReqRoomPass = (string)args[1];
                break;

            case DO_COMMAND.ROOM_DETAIL:
                if (args == null || args.Length < 1)
                {
                    return;
                }
                doReqRoomNum = (int)args[0];
                break;

            case DO_COMMAND.JOIN_NUM:
            case DO_COMMAND.JOIN_OBSERVER:
                // Expects room number as int and then password, the layout OnShowInviteMsg sends
                // when an invite is accepted.
                if (args == null || args.Length < 2)
                {
                    return;
                }
                doReqRoomNum = (int)args[0];
                doReqRoomPass = (string)args[1];
                break;
            case DO_COMMAND.JOIN_RAN:
                // JOIN_RAN order is mode, quiet mode, then a byte stored in findBPM.
                if (args == null) return;
                if (args.Length < 3) return;
                doReqMode = (UIHelper.PvpMode)args[0];
                doReqQuietMode = (UIHelper.PvpRoomQuiteMode)args[1];
                findBPM = (byte)args[2];
                break;
            case DO_COMMAND.USER_PHOTO:
                // Requires two arguments but reads only the first, the user sequence.
                if (args == null || args.Length < 2) return;
                doReqPhotoUserSeq = (long)args[0];
                break;
        } // switch (status) 


        // Every accepted command shows the loader and starts the where-am-I handshake. The command
        // itself is sent later from DoReqCommand.
        UISceneController.Instance.UDPLoader(true);
        StartCoroutine("OnValidCheckDoUDPCommand");
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private IEnumerator OnValidCheckDoUDPCommand()
    {
        // With NET_ERROR_MAXRETRY at 3, passes 1 to 3 send a query and pass 4 raises the alert.
        // Each pass waits one frame, then one more frame plus 3 seconds after sending.
        doAccessAmount = 0;

        while (true)
        {
            yield return WaitSecond.EndOfFrame;

            doAccessAmount++;
            if (doAccessAmount > BuildConfiguration.NET_ERROR_MAXRETRY)
            {                
                // Gives up and lets the user choose to restart the whole handshake through
                // AlertMsg.
                this.AlertMsg();
                yield break;
            }

            pvpNet.RequestHideWhereAmI();

            yield return WaitSecond.EndOfFrame;
            yield return WaitSecond.Get(3f);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void UpdateWhereAmI(uint pWhere, int pNumber)
    {
        // Reply to the where-am-I query. It ends the polling loop and resets the attempt count
        // before acting.
        StopCoroutine("OnValidCheckDoUDPCommand");

        doAccessAmount = 0;
        // For pWhere 2 it asks to exit the room and polls again instead of sending the command.
        // Any other value moves on to DoReqCommand.
        if (pWhere == 2)
        {
            pvpNet.RequestHideExitRoom();

            StartCoroutine("OnValidCheckDoUDPCommand");
            return;
        }

        isReqDuringCommand = true;
        UISceneController.Instance.UDPLoader(true);
        // Restarted so only one resend loop runs. It uses whatever commandStatus holds at this
        // point.
        StopCoroutine("DoReqCommand");
        StartCoroutine("DoReqCommand");
    }
    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private IEnumerator DoReqCommand()
    {
        // Sends immediately, then every 3 seconds. The flag is checked only after each wait, so a
        // reply ends the loop within one interval. NONE sends nothing and still loops.
        while (isReqDuringCommand)
        {
            switch (commandStatus)
            {
                case DO_COMMAND.JOIN_OBSERVER:
                    pvpNet.RequestHideObserverJoin(doReqRoomNum, doReqRoomPass);
                    break;
                case DO_COMMAND.OBSERVER_WITH:
                    pvpNet.RequestHideObserverRoomWithPeer(doReqRoomWithUserSeq, doReqRoomPass);
                    break;
                case DO_COMMAND.ROOM_DETAIL:
                    pvpNet.RequestRoomDetail(doReqRoomNum);
                    break;
                case DO_COMMAND.USER_PHOTO:
                    pvpNet.RequestUserPhoto(doReqPhotoUserSeq);
                    break;
                case DO_COMMAND.PLAY_WITH:
                    pvpNet.RequestHideJoinRoomWithPeer(doReqRoomWithUserSeq, doReqRoomPass);
                    break;
                case DO_COMMAND.HISTORY_PLAYER:
                    pvpNet.RequestHistoryPlayer();
                    break;
                case DO_COMMAND.HISTORY_ROOM:
                    pvpNet.RequestHistoryRooms();
                    break;
                case DO_COMMAND.LIST:
                    pvpNet.RequestShowRoomList(doReqMode, doReqCate, doReqQuietMode, findBPM);
                    break;
                case DO_COMMAND.JOIN_RAN:
                    pvpNet.RequestHideQuickJoin(doReqMode, doReqQuietMode, findBPM);
                    break;
                case DO_COMMAND.JOIN_NUM:
                    pvpNet.RequestHideJoinByRoomNum(doReqRoomNum, doReqRoomPass);
                    break;
                case DO_COMMAND.SPWAN:
                    // Battle-party modes take the first entry of their battle party list, which
                    // expects a non-empty list. That entry's bpm and GetRandomBPMIdx of it are
                    // sent. Other modes send the literal "RND_2" and index 3.
                    var pCurrent = (Extension.ContainEqualss(doReqMode, UIHelper.PvpMode.BATTLE_PARTY, UIHelper.PvpMode.FAM_BATTLE_PARTY, UIHelper.PvpMode.COUPLE_BATTLE_PARTY)
                        ? NetTable.GetBattlePartyList(doReqMode).First()
                        : null);
                    pvpNet.RequestHideSpwanRoom(doReqRooName, doReqRoomPass, doReqBgColor, doReqTxtColor, doReqObserverMode, doReqMode, doReqCate, doReqQuietMode,
                                (pCurrent != null ? pCurrent.bpm : "RND_2"), pCurrent == null ? 3 : PVPRoomHelper.GetRandomBPMIdx(pCurrent.bpm));
                    break;
            }

            yield return WaitSecond.Get(3f);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void OnReciveShowRoomList(List<int> pData)
    {
        // Clears the resend flag and hands the room numbers to the room list sub-page.
        isReqDuringCommand = false;
        viewer.SetRoomResults(pData);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void OnReciveShowRoomHistoryList(List<int> pData)
    {
        isReqDuringCommand = false;
        recordViewer.SetRoomResults(pData);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void OnReciveShowPlayerHistoryList(List<long> pData)
    {
        isReqDuringCommand = false;
        recordViewer.SetPlayerResults(pData);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void OnReciveShowRoomItem(PVPLobby_NetHandler.RListObj pResult)
    {
        // Per-room updates are dropped while the lobby is hidden. They go to every sub-page that
        // is active, and do not touch the resend flag.
        if (!gameObject.activeSelf)
            return;
        if (viewer.gameObject.activeSelf)
            viewer.UpdateRoomSlot(pResult);
        if (recordViewer.gameObject.activeSelf)
            recordViewer.UpdateRoomSlot(pResult);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void MoveToRecord()
    {
        // Logs an analytics event, then swaps sub-pages by sliding the room list down and entering
        // the record view; MoveToList reverses this.
        FirebaseLogEvnet.Instance.FirebaseLogEvent("DANCING_HALL_LAST_RECORD");
        viewer.OnMoveToDown();
        recordViewer.OnEnter();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void MoveToList()
    {
        viewer.OnMoveToUP();
        recordViewer.OnLeave();
    }

    /// <summary>
    /// Filled by OnReciveInviteMsg whenever an invite arrives. It is drained one at a time by
    /// OnShowInviteMsg and cleared in OnLeave.
    /// </summary>
    Queue<InviteMsg> msgInviteList = new Queue<InviteMsg>();
    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void OnReciveInviteMsg(string pByUserNick, int pByRoomSeq, string pByRoomPass, uint pInviteType)
    {
		InviteMsg m = new InviteMsg();
        m.byUserNick = pByUserNick;
        m.byRoomPW = pByRoomPass;
        m.byRoomSeq = pByRoomSeq;
        m.inviteType = pInviteType;

        // Only queued here. Display waits for the drain loop and an idle alert box.
        this.msgInviteList.Enqueue(m);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private IEnumerator OnShowInviteMsg()
    {
        while (true)
        {

            // Checked every 0.5 s. An invite is shown only when the alert box is idle, so invites
            // never replace another alert.
            if (msgInviteList.Count > 0 && UISceneController.Instance.compAlert.STATEPOP == AlertBox.State.IDLE)
            {
                InviteMsg pMsg = msgInviteList.Dequeue();

                // inviteType is a uint: 1 invites to play, 2 to watch (see PVPRoom's invite requests).
                string strInvite = pMsg.inviteType == 1 ?
                            string.Format(NetTable.GetUITxt("inviteplayer_receive"), pMsg.byUserNick, 3f) :
                            string.Format(NetTable.GetUITxt("invitewatch_receive"), pMsg.byUserNick, 3f);

				// YES reuses the SetUDPCommand path with room number and password. Any other
				// choice just drops the invite.
				UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400), strInvite, 32, "message_btn_confirm", "message_btn_cancel"), delegate(AlertBox.UserSelect pInputResult)
                {
                    switch (pInputResult)
                    {
                        case AlertBox.UserSelect.YES:
                            SetUDPCommand((pMsg.inviteType == 1 ? PVPUILobby.DO_COMMAND.JOIN_NUM : PVPUILobby.DO_COMMAND.JOIN_OBSERVER),
                                new object[]{pMsg.byRoomSeq, pMsg.byRoomPW});
                            break;
                    }
                });
                // After 5 seconds the invite alert is hidden if it can be closed, so unanswered
                // invites expire and the next one can show.
                yield return WaitSecond.Get(5f);

                if (UISceneController.Instance.compAlert.IsCloseAble())
                    UISceneController.Instance.HideAlert();
            }

            yield return WaitSecond.Get(0.5f);
        } //end of while 
    } // end of OnShowInviteMsg()

    /// <summary>
    /// Static callback for the costume refresh. It hides the TCP loader and, on any error, shows
    /// the system text keyed by the error code's name.
    /// </summary>
    private static void onCompleteUpdatePVP(NetManager.ErrorCode pError)
    {
        UISceneController.Instance.TCPLoader(false);

        if (pError != NetManager.ErrorCode.NONE)
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(pError.ToString()),32,"message_btn_confirm","message_btn_cancel"));
    }
    
    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void OnReceiveRoomDetail(PVPLobby_NetHandler.PVPRoomDetail pResult)
    {
        // The resend flag is cleared even when the page is hidden. The detail is delivered only
        // when both the lobby and the room list are active in the hierarchy.
        isReqDuringCommand = false;
        if(!gameObject.activeInHierarchy)
            return;
        if(!viewer.gameObject.activeInHierarchy)
            return;
        viewer.OnReceiveDetailInfo(pResult);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void OnReciveJoinRoomResult(PVPLobby_NetHandler.PVPResult pResult, bool pisLobby, bool pisChangeRoom)
    {
        // Stays true for every failure. With pisChangeRoom true, the page then changes to the
        // lobby. Only CLEAR and OBSERVER set it false.
        bool bJUMP = true;

        isReqDuringCommand = false;
        // Every join outcome ends the resend loop and hides the loader, before the outcome is
        // shown.
        UISceneController.Instance.UDPLoader(false);

        switch (pResult)
        {
            case PVPLobby_NetHandler.PVPResult.UNCORRECT_PW:
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 350), NetTable.GetSystemTxt("ERROR_DANCE_JOIN_PASSWORD"),32,"message_btn_confirm","message_btn_cancel"));
                break;

            case PVPLobby_NetHandler.PVPResult.NO_EXIST_ROOMUSER:
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 350), NetTable.GetSystemTxt("ERROR_ROOM_NOT_ENTER"),32,"message_btn_confirm","message_btn_cancel"));
                break;

            case PVPLobby_NetHandler.PVPResult.WHITOUT_PWFOR_WITHPLAY:
                // Asks for a password and resends with the same user sequence, choosing the watch
                // or play command from the last request's flag.
                var pBringPw = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopJoinRoomByPW>();
                
                pBringPw.SetListenner(delegate(string pPw) {
                    if (isSendWatchWith)
                        SetUDPCommand(DO_COMMAND.OBSERVER_WITH, new object[]{doReqRoomWithUserSeq, pPw});
                    else
                        SetUDPCommand(DO_COMMAND.PLAY_WITH, new object[]{doReqRoomWithUserSeq, pPw});
                });
                break;

            case PVPLobby_NetHandler.PVPResult.NEED_VIPPERMISSION:
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 350), NetTable.GetSystemTxt("ERROR_VIP_ROOM"),32,"message_btn_confirm","message_btn_cancel"));
                break;
            case PVPLobby_NetHandler.PVPResult.NOT_FRESHMAN:        // 초보자방
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 350), NetTable.GetSystemTxt("ERROR_FRESHMAN"),32,"message_btn_confirm","message_btn_cancel"));
                break;

            case PVPLobby_NetHandler.PVPResult.NOT_AVAILABLE_OBSERVER:
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 350), NetTable.GetSystemTxt("NOT_AVAILABLE_OBSERVER"),32,"message_btn_confirm","message_btn_cancel"), delegate(AlertBox.UserSelect pSelect)
                {
                    if (pSelect != AlertBox.UserSelect.YES) return;
                    // After confirming, it changes to the lobby page only when the request did not
                    // come from the lobby.
                    if (pisLobby) return;
                    UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_LOBBY, false, true, false);
                });
                break;
            case PVPLobby_NetHandler.PVPResult.OBSERVER_FULL:
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 350), NetTable.GetSystemTxt("OBSERVER_FULL"),32,"message_btn_confirm","message_btn_cancel"));
                break;

            case PVPLobby_NetHandler.PVPResult.NOT_OWN_TICKET:          //pass권한 없음.
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 350), NetTable.GetSystemTxt("NOT_OWN_TICKET"),32,"message_btn_confirm","message_btn_cancel"));
                break;

            case PVPLobby_NetHandler.PVPResult.NOT_COUPLE_WITH_MASTER:          //현재 상태에서 마스터와 파트너 관계를 맺을 수 없음
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 350), NetTable.GetSystemTxt("NOT_COUPLE_WITH_MASTER"),32,"message_btn_confirm","message_btn_cancel"));
                break;
            case PVPLobby_NetHandler.PVPResult.NOT_ALLOW_SAME_GENDER:
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 350), NetTable.GetSystemTxt("NOT_ALLOW_SAME_GENDER"),32,"message_btn_confirm","message_btn_cancel"));
                break;
            case PVPLobby_NetHandler.PVPResult.NOT_ACHIEVE_CONDITION_WP:
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 350), NetTable.GetSystemTxt("ERROR_GAMEROOM_WEDDING_CREATRFAIL"),32,"message_btn_confirm","message_btn_cancel"));
                break;
            case PVPLobby_NetHandler.PVPResult.NOT_ACHIEVE_CONDITION_LP:
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 350), NetTable.GetSystemTxt("ERROR_GAMEROOM_LOVE_CREATRFAIL"),32,"message_btn_confirm","message_btn_cancel"));
                break;
            case PVPLobby_NetHandler.PVPResult.ALREADY_WP_PLAYED:
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 350), NetTable.GetSystemTxt("ALREADY_WP_PLAYED"),32,"message_btn_confirm","message_btn_cancel"));
                break;
            case PVPLobby_NetHandler.PVPResult.MAX_COUPLE_GRADE:
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 350), NetTable.GetSystemTxt("MAX_COUPLE_GRADE"),32,"message_btn_confirm","message_btn_cancel"));
                break;
                //------------------------ 패밀리 배틀 파티 관련 --------------------
            case PVPLobby_NetHandler.PVPResult.NOT_FAM_USER_CREATE:
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 350), NetTable.GetSystemTxt("ERROR_FAMBATTLEPARTY_NOT_JOIN_00"),32,"message_btn_confirm","message_btn_cancel"));
                break;
            case PVPLobby_NetHandler.PVPResult.OTHER_FAM_GAME:
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 350), NetTable.GetSystemTxt("ERROR_FAMBATTLEPARTY_NOT_JOIN_01"),32,"message_btn_confirm","message_btn_cancel"));
                break;
            case PVPLobby_NetHandler.PVPResult.NOT_FAM_USER_JOIN:
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 350), NetTable.GetSystemTxt("ERROR_FAMBATTLEPARTY_NOT_JOIN_02"),32,"message_btn_confirm","message_btn_cancel"));
                break;
                //------------------------ 커플 배틀 파티 관련 --------------------
            case PVPLobby_NetHandler.PVPResult.NOT_COUPLE_USER_JOIN:
            case PVPLobby_NetHandler.PVPResult.OTHER_COUPLE_GAME:
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 350), NetTable.GetUITxt("couplebattleparty_not_join"),32,"message_btn_confirm","message_btn_cancel"));
                break;
                //------------------------ 토너먼트 매칭 관련 --------------------
            case PVPLobby_NetHandler.PVPResult.NOT_TOURNAMENT_TIME:
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 350), NetTable.GetUITxt("gm_tournament_information_button_01_05"),32,"message_btn_confirm","message_btn_cancel"));
                break;
            case PVPLobby_NetHandler.PVPResult.NOT_TOURNAMENT_JOIN:
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 350), NetTable.GetUITxt("gm_tournament_information_button_01_06"),32,"message_btn_confirm","message_btn_cancel"));
                break;
            //------------------------ 라운드 별 입장 체크 --------------------
            case PVPLobby_NetHandler.PVPResult.NOT_ROUND_PASS:
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 350), NetTable.GetUITxt("gm_tournament_information_20"),32,"message_btn_confirm","message_btn_cancel"));
                break;

            case PVPLobby_NetHandler.PVPResult.CLEAR:
                bJUMP = false;
                break;

            case PVPLobby_NetHandler.PVPResult.OBSERVER:
                // A successful watch join turns invite acceptance off before staying in the room.
                pvpNet.RequestHideInviteAble(false);
                bJUMP = false;
                break;

            case PVPLobby_NetHandler.PVPResult.ALREADY_OTHERJOINROOM:
                // Asks to leave the other room as well as showing the alert.
                pvpNet.RequestHideExitRoom();
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 350), NetTable.GetSystemTxt("UDP_PVP_NET_INSTABILITY"),32,"message_btn_confirm","message_btn_cancel"));
                break;

            case PVPLobby_NetHandler.PVPResult.ALREADY_NOEXIST:
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 350), NetTable.GetSystemTxt("UDP_PVP_SEARCHROOM_EMPTY"),32,"message_btn_confirm","message_btn_cancel"));
                break;

            case PVPLobby_NetHandler.PVPResult.ALREADY_PLAY:
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 350), NetTable.GetSystemTxt("ERROR_ALREADY_PLAY"),32,"message_btn_confirm","message_btn_cancel"));
                break;

            case PVPLobby_NetHandler.PVPResult.ALREADY_FULL:
                // When the full room was reached through play-with, the user may watch instead;
                // this resends OBSERVER_WITH for the same user with an empty password.
                if (isSendPlayWith)
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400), NetTable.GetUITxt("playerfull_watch"),32,"message_btn_confirm","message_btn_cancel"), delegate(AlertBox.UserSelect pSelect) {
                        if (pSelect != AlertBox.UserSelect.YES) return;
                        SetUDPCommand(DO_COMMAND.OBSERVER_WITH, new object[]{doReqRoomWithUserSeq, string.Empty});
                    });
                else
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 350), NetTable.GetSystemTxt("ERROR_ALREADY_FULL"),32,"message_btn_confirm","message_btn_cancel"));
                break;

            default:
                // Any unlisted result is shown as its enum name.
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 350), pResult.ToString(),32,"message_btn_confirm","message_btn_cancel"));
                break;
        }

        if (bJUMP && pisChangeRoom)
            UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_LOBBY, false, false, false);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void OnReceiveConnectUserInfo(PVPLobby_NetHandler.ConnectUserInfo pUserInfo)
    {
        isReqDuringCommand = false;
        // Clears the resend flag and forwards the info to the friends panel.
        connectFriends.OnReceiveUserInfo(pUserInfo);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void OnReceiveConnectUserPhoto(long pSeq, string pUrl)
    {
        isReqDuringCommand = false;
        // The photo goes to both the room list and the friends panel, which each pick out the user
        // sequence they need.
        viewer.OnReceiveUserPhoto(pSeq, pUrl);
        connectFriends.OnReceiveUserPhoto(pSeq, pUrl);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void AlertMsg()
    {
        // Hides the loader and offers a retry. YES restarts polling from attempt 0, but only while
        // the page is still active. Declining leaves no request running.
        UISceneController.Instance.UDPLoader(false);
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(800, 500), NetTable.GetSystemTxt("ERROR_NET_INSTABILITY"),32,"message_btn_confirm","message_btn_cancel"), delegate (AlertBox.UserSelect pUserInput)
        {
            if (pUserInput != AlertBox.UserSelect.YES) return;
            if (!gameObject.activeSelf) return;
            
            UISceneController.Instance.UDPLoader(true);
            StartCoroutine("OnValidCheckDoUDPCommand");
        });
    }
}
