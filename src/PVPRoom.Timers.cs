/*
 * Runs the timed loops of a PVP room screen as coroutines that share the pvpNet requester and the
 * room's flags and player list. OnUpdate waits for a handler, switches the UI to the room state,
 * starts a once-per-second refresh of avatar buttons, then re-requests room data every five
 * seconds. Two countdowns, one for a quiet player and one for a silent owner, post a chat notice
 * each second and end in BackToMain with an alert unless CheckQuietPlayerFire or CheckMasterFire
 * clears their flag first. The exit routine sends a leave request, then keeps polling location
 * until its retry cap.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameLib;

public partial class PVPRoom : BaseRoom
{
    public override IEnumerator OnUpdate()
    {
        // Holds every request below until a handler exists and no UDP state change is pending.
        while (pvpNet.Handler == null || GameLib.NetUDPController.Instance.isStateChanged)
            yield return WaitSecond.EndOfFrame;

        pvpNet.SetTransition = PVPUINetController.PVPUIState.ROOM;
        pvpNet.RequestHideInviteAble(false);

        yield return WaitSecond.EndOfFrame;

        StartCoroutine(CoroutineOtherUsersAvatarShowing());

        // When this returns false the coroutine ends here, so the five-second polling never runs,
        // while the avatar refresh started above keeps going.
        if (GameLib.DynamicEnvironment.CheckBundleMsgRestart() == false)
            yield break;

        while(true)
        {
            pvpNet.RequestHideRoomInfo();

            if(info.teamMode == PVPLobby_NetHandler.PVPDataRoom.TeamMode.BATTLE_PARTY)
                pvpNet.RequestHideBattlePartyInfo();

            if (_reserveOrder > 0)
                pvpNet.RequestHidePlayerMove(true);

            if (IsThisMode(UIHelper.PvpMode.WEDDING) || IsThisMode(UIHelper.PvpMode.LOVE_PARTY))
            {
                // Stopping by name before restarting keeps only one UpdateCoupleMission running;
                // the string form of StopCoroutine only stops coroutines that were started with
                // the same string.
                StopCoroutine("UpdateCoupleMission");
                StartCoroutine("UpdateCoupleMission");
            }
            yield return WaitSecond.Get(5.0f);
        }
    }

    protected virtual IEnumerator CoroutineHU()
    {
        int pHU = 0;
        int pHUMax = 10;
        // pHU runs from 0 to 10, so the body runs at most 11 times, with a one-second wait before
        // every pass but the first. Notices count 10 down to 1, and the pass at pHU 10 posts
        // nothing but still checks the flag, giving roughly ten seconds.
        while (_quietPlayerFire && gameObject.activeInHierarchy && pHU <= pHUMax)
        {
            if (pHU > 0)
                yield return WaitSecond.Get(1.0f);

            if (pHU < pHUMax)
            {
                int ostep_sec = pHUMax - pHU;
                string pMsg = string.Format(NetTable.GetUITxt("pvp_room_hush_player"), ostep_sec);
                UISceneController.Instance.chatRefer.AddNotifyMsg(pMsg, false, ChatRefer.CHAT_TYPE.ALL);
            }
            pHU += 1;

            CheckQuietPlayerFire();
            if (_quietPlayerFire == false)
            {
                UISceneController.Instance.chatRefer.AddNotifyMsg(NetTable.GetUITxt("pvp_room_leave_owner_end"), false, ChatRefer.CHAT_TYPE.ALL);

                if (_quietPlayerAutoReady != PVPRoom.ConfigState.NONE)
                    _quietPlayerAutoReady = PVPRoom.ConfigState.NONE;
                yield break;
            }
        }

        // Reached whenever the loop condition fails rather than through the break above, including
        // when the object goes inactive.
        UISceneController.Instance.BackToMain();
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam
        (
          AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f),
          NetTable.GetUITxt("pvp_roomlist_hush_leave_player"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty
        ), null);
    }

    protected virtual IEnumerator CoroutineTurnOver()
    {
        int pStep = 0;
        string pMsg;
        // Fifteen passes post 15 down to 1. Here the flag is checked before each one-second wait,
        // unlike CoroutineHU.
        while (_masterFire && gameObject.activeInHierarchy && pStep < 15)
        {
            int pStep_sec = 15 - pStep;
            pMsg = string.Format(NetTable.GetUITxt("pvp_room_leave_owner"), pStep_sec);
            UISceneController.Instance.chatRefer.AddNotifyMsg(pMsg, false, ChatRefer.CHAT_TYPE.ALL);

            CheckMasterFire();
            if (_masterFire == false)
            {
                UISceneController.Instance.chatRefer.AddNotifyMsg(NetTable.GetUITxt("pvp_room_leave_owner_end"), false, ChatRefer.CHAT_TYPE.ALL);
                // Auto-ready is cleared only for quiet rooms.
                if (info.isQuiet && _quietPlayerAutoReady != PVPRoom.ConfigState.NONE)
                    _quietPlayerAutoReady = PVPRoom.ConfigState.NONE;
                yield break;
            }

            pStep += 1;
            yield return WaitSecond.Get(1.0f);
        }

        //방쪽에 마스터가 오래도록 조용한 상태면
        UISceneController.Instance.BackToMain();
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam
        (
          AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), NetTable.GetUITxt("pvp_roomlist_leave_owner"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty
        ), null);    
    }

	protected virtual IEnumerator DoReqExitProcess()
    {
        UISceneController.Instance.UDPLoader(true);
        pvpNet.RequestHideExitRoom();
        // The counter is reset on every start, so choosing OK in the alert below re-sends the exit
        // request with a fresh retry budget.
        try_access_exitCnt = 0;
        yield return WaitSecond.EndOfFrame;

        pvpNet.RequestHideWhereAmI();
        yield return WaitSecond.EndOfFrame;

        // Only passing the retry cap ends this loop. The count rises before the check, so with a
        // cap of 3 the loop polls at counts 1 to 3, three seconds apart, and shows the alert at 4.
        while (true)
        {
            ++try_access_exitCnt;
            if (try_access_exitCnt > GameLib.BuildConfiguration.NET_ERROR_MAXRETRY)
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam
                    (
                      AlertBox.AlertType.SELECTABLE, new Vector2(800.0f, 500.0f),
                      NetTable.GetSystemTxt("ERROR_NET_INSTABILITY"), 32,
                      "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty
                    ),
                    pUserInput =>
                    {
                        switch (pUserInput)
                        {
                            case AlertBox.UserSelect.OK:
                                // Unity cannot start a coroutine on an inactive GameObject, so a
                                // retry is only attempted while this one is active.
                                if (gameObject.activeSelf)
                                    StartCoroutine("DoReqExitProcess");
                                break;

                            default:
                                DoBack();
                                UISceneController.Instance.ChangeScene(UISceneController.Scene.Main, true, null, false);
                                break;
                        }
                    });
                yield break;
            }

            pvpNet.RequestHideWhereAmI();
            yield return WaitSecond.Get(3.0f);
        }
    }

	protected virtual IEnumerator CoroutineOtherUsersAvatarShowing()
    {
        while (true)
        {
            for (int n = 0; n < playerList.Count; n++)
            {
                if (playerList[n] == null)
                    continue;

                bool pHasAvatar = (playerList[n].GetAvatar() != null);
                uint pSlot = playerList[n].Slot;

                // Slots are one-based here: slot 1 drives btnOpenElement[0].
                Avatar_UI.btnOpenElement[pSlot - 1].gameObject.SetActive(pHasAvatar);
            }
            yield return WaitSecond.Get(1.0f);
        }
    }

    protected IEnumerator CoroutineUpdateCoupleID()
    {
        // The calls run one after another: the user's avatar gets the partner's seq, then the
        // partner's avatar gets the user's. The second call does not begin until the first avatar
        // has loaded.
        yield return StartCoroutine(OnWaitUpdateOnceCoupleID(NetManager.user.user_seq, NetManager.user.couple_seq));
        yield return StartCoroutine(OnWaitUpdateOnceCoupleID(NetManager.user.couple_seq, NetManager.user.user_seq));
    }

    protected virtual IEnumerator OnWaitUpdateOnceCoupleID(long pFind_seq, long pCouple_seq)
    {
        // A player missing from playerList ends the routine without setting anything. Otherwise it
        // polls every second until an avatar exists.
        PlayerInfo pInfo = PVPRoomHelper.GetPlayerInfo<PVP_PlayerInfo>(playerList, pFind_seq);
        if (pInfo == null)
            yield break;

        while (pInfo.GetAvatar() == null)
            yield return WaitSecond.Get(1.0f);

        pInfo.GetAvatar().avatarBase.couple_seq = pCouple_seq;
    }

    protected void OnCallbackSelectedBan(AlertBox.UserSelect pInputResult, uint pSlot)
    {
        // Only OK sends the ban; any other choice does nothing.
        if (pInputResult == AlertBox.UserSelect.OK)
        {
            pvpNet.RequestHideBan(pSlot);
        }
    }

    protected void OnCallbackChanceLevel(BaseRoom.PlayerInfo ownInfo, int pChanceLevel)
    {
        pvpNet.RequestChanceLevel(ownInfo.Slot, (uint)pChanceLevel);
    }
}
