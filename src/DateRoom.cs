/*
 * Runs a two-avatar room screen as a UI state. On entry it shows the object, hooks the chat motion
 * and nickname callbacks, and starts a back-button delay and a where-am-I check. Avatars are built
 * by CreateAvatar only once both the local and the fetched other-user AvatarBase exist and the
 * object is active, so whichever of OnEnter or the friend-info callback runs second does the
 * building. Leaving is blocked by backable until the delay ends or OnDateRommLeave runs, and then
 * OnPrevLeave asks the server to hide the exit-room and where-am-I state. The popup methods at the
 * end hand their work to room_UI or pvpNet.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using GameLib;
using static GameLib.NetData;

public class DateRoom : UIBaseState 
{
    /// <summary>
    /// Indexed by slot: slot 0 (local user) sits at x -60, slot 1 (other user) at x 60.
    /// </summary>
    private static readonly float[] AVATAR_POSX = new float[] { -60, 60 };
    private static readonly float AVATAR_POSY = 0;

    private static readonly float AVATAR_SCALE = 220;
    private static readonly float AVATAR_ROTATION = 180;
    // 아마도 데이트룸 특징적으로 인해 로비에서보다 더 멀리 내밀어 둬야 하는거 같사옵니다. 캐릭터 머리카락에 의해 가려지지 않게끔...
    private static readonly float AVATAR_POSADDZ = 179.86f;

    private static readonly float WAIT_BACK_TIME    = 2f;

    [SerializeField] Transform myAvatarParent       = null;
    [SerializeField] Transform somethingAvatarParent   = null;
    
    [SerializeField] DateRoom_UI room_UI            = null;

    public PVPUINetController pvpNet;

    private AvatarController myAvatar;
    private AvatarController somethingAvatar;

    private AvatarBase myAvatarBase;
    private AvatarBase somethingAvatarBase;

    /// <summary>
    /// Reset to false by each friend-info fetch and set true when avatars are built, so each fetch
    /// builds at most one pair.
    /// </summary>
    private bool InitAvatar;

    /// <summary>
    /// Returns -1 until the other user's info has arrived.
    /// </summary>
    public long somethingUserSeq { get { return somethingAvatarBase == null ? -1 : somethingAvatarBase.user_seq; } }
    public string somethingUserName { get { return DateHelper.GetSomethingUserName(somethingAvatarBase); } }
    public AvatarBase SomethingUserinfo { get { return somethingAvatarBase; } }

    #region Public

    public override void OnEnter()
    {
        // While false, OnPrevLeave returns without leaving; WaitBackTime or OnDateRommLeave sets
        // it true.
        backable = false;

        gameObject.SetActive(true);

        // Builds here only if the friend data already arrived; otherwise it returns early and the
        // fetch callback builds later.
        CreateAvatar();

        room_UI.OnEnter(this);

        UISceneController.Instance.chatRefer.SetMotionCallBack(OnBeginAvtarMotionByChatMacro);
        UISceneController.Instance.chatRefer.NickNameCheckEvent += CheckChatNickName;

        StartCoroutine(CheckWhereAmI());
        // Started by name so that StopCoroutine("WaitBackTime") in OnDateRommLeave can find and
        // stop it.
        StartCoroutine("WaitBackTime");
    }

    /// <summary>
    /// Swaps only the other user's raw nickname for the display name from DateHelper; every other
    /// name passes through unchanged.
    /// </summary>
    private string CheckChatNickName(string pNickName)
    {
        if (somethingAvatarBase != null && somethingAvatarBase.nickname.Equals(pNickName))
            return somethingUserName;

        return pNickName;
    }

    void OnApplicationQuit()
    {
        OnPrevLeave();
    }

    public void OnDateRommLeave()
    {
        // Leaving is allowed at once instead of after the delay.
        StopCoroutine("WaitBackTime");
        backable = true;
    }

    public override void OnPrevLeave(System.Action onCallBack = null)
    {
        // The request is dropped and onCallBack is not invoked.
        if (backable == false)
        {
            return;
        }

        base.OnPrevLeave(onCallBack);

        pvpNet.RequestHideExitRoom();

        pvpNet.RequestHideWhereAmI();
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            if(NetUDPController.Instance.mainHandler != null)
                NetUDPController.Instance.mainHandler.SendKeepAlive();

            // Stopping everything also kills WaitBackTime; it is started again on resume while
            // backable is still false.
            StopAllCoroutines();
        }
        else
        {
            if (NetUDPController.Instance.mainHandler != null)
                NetUDPController.Instance.mainHandler.SendKeepAlive();

            // The where-am-I request is sent again after resume.
            StartCoroutine(CheckWhereAmI());

            if (backable == false)
                StartCoroutine("WaitBackTime");
        }
    }
    #endregion

    #region WaitForBackButton
    protected IEnumerator WaitBackTime()
    {
        yield return WaitSecond.Get(WAIT_BACK_TIME);
        backable = true;
    }
    #endregion

    #region WhereAmI
    protected IEnumerator CheckWhereAmI()
    {
        ChatUINetController FindChat = NetUDPController.Instance.mainHandler.chat;

        // The where-am-I request is held back until the chat controller has cleared FirstHold and
        // reached at least CONNECT_P2P, the room chat.
        while (FindChat.FirstHold)
            yield return null;

        // ChatState values are compared by order, so any state at or past CONNECT_P2P ends the
        // wait.
        while (FindChat.currentState < ChatState.CONNECT_P2P)
            yield return null;

        pvpNet.RequestHideWhereAmI();
    }

    public void UpdateWhereAmI(uint pWhere, int pNumber)
    {
        //나를 못찾았다.
        bool isNeedExitRoom = pWhere == 1;
        // Only a value of 1 triggers leaving; any other value keeps the room open.
        if(isNeedExitRoom)
        {
            pvpNet.OnReceiveDateRoomLeave();
            return;
        }
    }
    #endregion

    #region AvatarSetting
    public override void OnLeave()
    {
        room_UI.OnLeave();

        gameObject.SetActive(false);

        DestroyAvatar(myAvatar);
        DestroyAvatar(somethingAvatar);

        // With both bases null, CreateAvatar does nothing until a new fetch supplies them.
        myAvatarBase = somethingAvatarBase = null;

        UISceneController.Instance.chatRefer.NickNameCheckEvent -= CheckChatNickName;
    }

    void DestroyAvatar(AvatarController pAvatar)
    {
        if (pAvatar == null)
            return;

        // Room mode is exited before the object is destroyed.
        pAvatar.ExitRoomMode();

        Destroy(pAvatar.gameObject);
    }

    public void SetAvatarInfo(long pUserSeq1, long pUserSeq2)
    {
        // The seq that is not the local user's is queried: local 10 with (10, 20) queries 20, and
        // with (20, 10) it also queries 20.
        bool isOwner = NetManager.user.user_seq == pUserSeq1;

        InitAvatar = false;
        DateHelper.isOpenUserData = false;

        List<long> seqs = new List<long>();
        seqs.Add(isOwner ? pUserSeq2 : pUserSeq1);

        NetManager.FriendsInqueryInformation(seqs, delegate (NetManager.ErrorCode errorCode, List<Friend> list)
        {
            if (errorCode != NetManager.ErrorCode.Success)
            {
                // On failure no avatars are built and InitAvatar stays false.
                UISceneController.Instance.ErrorAlertBox(PreventLoader.Type.TCP, errorCode);
                return;
            }

            UISceneController.Instance.TCPLoader(false);

            myAvatarBase = new AvatarBase(NetManager.user);
            // The list is expected to hold the one requested user at index 0.
            somethingAvatarBase = new AvatarBase(list[0]);

            CreateAvatar();
        });
    }

    void CreateAvatar() 
    {
        if (myAvatarBase == null || somethingAvatarBase == null)
            return;

        if (gameObject.activeInHierarchy == false)
            return;

        if (InitAvatar == true)
            return;

        InitAvatar = true;

        myAvatar = SetAvatarInfo(myAvatarBase, myAvatarParent, 0);
        somethingAvatar = SetAvatarInfo(somethingAvatarBase, somethingAvatarParent, 1);

    }

    AvatarController SetAvatarInfo(AvatarBase pAvatarBase, Transform pParent, int pSlot)
    {
        AvatarController avatarController = AvatarFactory.CreateAvatar(pAvatarBase, true);

        avatarController.transform.SetParent(pParent);
        avatarController.transform.localScale = Vector3.one * AVATAR_SCALE;
        // x comes from the slot, and z keeps the created avatar's own local z plus the offset.
        avatarController.transform.localPosition = new Vector3(AVATAR_POSX[pSlot], AVATAR_POSY, avatarController.transform.localPosition.z + AVATAR_POSADDZ);
        
        avatarController.transform.localRotation = Quaternion.Euler(new Vector3(0, AVATAR_ROTATION, 0));

        avatarController.HideVehicle();
        
        avatarController.Show();
        avatarController.Idle(false);
        // Slot 0 enters date-room mode with its canvas offset at once, while slot 1 stays in menu
        // mode until UpdateSomethingAvatar runs.
        if (pSlot == 0)
        {
            avatarController.ReadyDateRoomMode();
            SetCanvasPos(avatarController, 0);
        }
        else
        {
            avatarController.ReadyMenuMode();
        }

        return avatarController;
    }
    #endregion

    private void OnBeginAvtarMotionByChatMacro(string pNick, string pMotionID)
    {
        if (myAvatar == null)
            return;

        if (somethingAvatar == null)
            return;

        AvatarController avatarController = null;

        // Any nickname other than the local user's animates the other avatar.
        if (NetManager.user.nickname.Equals(pNick))
            avatarController = myAvatar;
        else
            avatarController = somethingAvatar;

        avatarController.MyMotion(pMotionID, false, false);
    }

    #region DateRoom
    public void UpdateSomethingAvatar()
    {
        // Needs somethingAvatar to have been built by CreateAvatar first.
        somethingAvatar.ReadyDateRoomMode();
        SetCanvasPos(somethingAvatar, 1);
    }

    void SetCanvasPos(AvatarController pAvatar, int pSlot)
    {
        float facting = 0.3f;
        float uppose = 0.45f;

        // Even slots get +0.3 and odd slots -0.3 horizontally, so slot 0 gets (0.3, 0.45) and slot
        // 1 gets (-0.3, 0.45).
        pAvatar.avatarCanvas.SetAvatarCorrectionPos(pSlot % 2 != 0 ? -facting : facting, uppose);
    }
    #endregion

    #region 데이트 관련팝업
    public void SuccessOpenUserData(DateUserInfo pInfo, string pAlertMessage)
    {
        room_UI.SuccessOpenUserData(pInfo, pAlertMessage);
    }

    public void SendPhotoMessage(int pColorIdx, string pMessage, string pUrl)
    {
        // The colour index is narrowed to a byte, and the URL is passed before the message.
        pvpNet.RequestDateMsgPhoto((byte)pColorIdx, pUrl, pMessage);
    }

    public void RegistPhoto(long pRevUserSeq, byte pColorIdx, string pMessage, string pUrl)
    {
        room_UI.RegistPhoto(pRevUserSeq, pColorIdx, pUrl, pMessage);
    }

    public void RegistReport(string pUrl)
    {
        room_UI.RegistReport(pUrl);
    }

    public void CoupleBreakConfirm(string pBaseMsg, System.Action<bool> pCallback)
    {
        // The result is the caller's message, a blank line, then the table text.
        string msg = string.Format("{0}\n\n{1}", pBaseMsg, NetTable.GetUITxt("couple_parting_msg7"));

        UISceneController.Instance.InputBox(32, new AlertBox.AlertParam(AlertBox.AlertType.IUPUT_FIELD, new Vector2(700f, 500f), msg, 28, "message_btn_confirm", "message_btn_cancel", string.Empty, NetTable.GetUITxt("out_word")),

        delegate (AlertBox.UserSelect pUserSelect, string pKey) 
        {
            if(pUserSelect == AlertBox.UserSelect.YES)
            {
                // The typed text must match the out_warning4 table text exactly; on a mismatch the
                // out_miss alert is shown and pCallback is never called.
                if (pKey.CompareTo(NetTable.GetUITxt("out_warning4")) != 0)
                {
                    UISceneController.Instance.ShowAlertBox(AlertBox.AlertParam.alertParam_selectable_700_400.SetContentsByUIKey("out_miss"));
                    return;
                }
            
                if(pCallback != null)
                    pCallback(true);
            }
            else
            {
                // Any choice other than YES reports false.
                if (pCallback != null)
                    pCallback(false);
            }
        });
    }

    public void SuccessCouple()
    {
        room_UI.SuccessCouple();
    }
    #endregion
}
