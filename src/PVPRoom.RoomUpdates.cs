/*
 * Applies server-pushed updates to the room's local state and UI. Room refreshes, slot status and
 * team changes, configuration, entries, exits, master changes, observer reservations and room
 * invites are all handled here. OnRefresh_ROOM rebuilds the roster through OnEnterUser.
 * OnUpdateConfiguration replays team and ready changes through OnUpdateSlotTeam and
 * OnUpdateSlotStatus. Exits and master messages converge on UpdateMasterInfo, which can call
 * OnBeginFailur. All handlers share playerList, the observer lists, info, and the flags
 * _systemLock, _isMemChange, _reserveOrder, isObWait and isCancelOut.
 */
using System.Collections.Generic;
using UnityEngine;
using GameLib;
using LitJson;

// 対人ルーム.

public partial class PVPRoom : BaseRoom
{
    // 방 정보 갱신
    public override void OnRefresh_ROOM(PVPLobby_NetHandler.PVPDataRoom pData, bool pisRejoin)
    {
        // In Unity a destroyed object compares equal to null, so a refresh arriving while the room
        // is being torn down is dropped here, and one arriving while it is hidden is dropped just
        // below.
        if (this.gameObject == null)
            return;

        if (gameObject.activeSelf == false)
            return;

        if (pisRejoin)                                                          // 강제 해체시 user_seq 데이터가 초기화되므로, 갱신 해줘야 한다.
        {
            // On a rejoin the stored user_seq is reset, so every avatar of the old list is
            // deleted before the list is cleared and rebuilt.
            playerList.ListEvent(DelObject);
            playerList.Clear();
            // Observer data is emptied together with the players, and UpdateObserverUserList runs
            // so the observer UI does not show entries from before the rejoin.
            observerInfoList.Clear();
            UpdateObserverUserList();
        }

        // 방 seq가 0이 아닐 경우 메모리에서 방정보 요청이 누락된 경우
        if (PVPRoomHelper.IsValidUser(pData.UserSeq) == false
            || PVPRoomHelper.IsValidRoomSeq(pData.Seq) == false
            || GameLib.NetUDPController.Instance.mainHandler.isNetAlive == false)
        {
            // isObWait is set by OnInviteNewRoom, so while a room-move prompt is pending an
            // invalid refresh only marks isCancelOut instead of starting the exit.
            if(isObWait == true)
            {
                isCancelOut = true;
                return;
            }
            else
            {
                // Back navigation is blocked before the exit coroutine starts, so the user cannot
                // leave by another path while it runs.
                UISceneController.Instance.IsAllowMoveBack = false;
                StartCoroutine("DoReqExitProcess");
                return;
            }
        }
        if (IsCorrectVersion() == false)
            return;

        // In battle-party mode, a missing battlePartyInfo or a crew group or crew below 1 makes it
        // call pvpNet.RequestHideBattlePartyInfo.
        if(pData.teamMode == PVPLobby_NetHandler.PVPDataRoom.TeamMode.BATTLE_PARTY)
        {
            if (battlePartyInfo == null || battlePartyInfo.CrewGroup < 1 || battlePartyInfo.Crew < 1)
            {
                pvpNet.RequestHideBattlePartyInfo();
            }
        }

        // 기본 무대 설정
        UpdateConfigsQuietAutoReady(pData, null, ConfigState.CONFIG);
        info.ApplyRoomInfo(pData);
        // Slots are 1-based and a negative seq marks an empty slot; for UserSeq {100, -1, 205},
        // users enter slots 1 and 3. The slot arrays are indexed in parallel, so they must be at
        // least as long as UserSeq. Spawning is deferred (false) and done once at AddSpwan below.
        for (int i = 0; i < pData.UserSeq.Length; ++i)
        {
            if (pData.UserSeq[i] > -1)
                OnEnterUser(pData.UserSeq[i], (uint)(i + 1), (UserState)pData.SlotStatus[i], (Team)pData.SlotTeamStatus[i], false, pData.SlotVehicleID[i]);
        }

        // A null result means the local user holds no stage slot, which the code below treats as
        // watching.
        PVP_PlayerInfo myPlayer = PVPRoomHelper.GetMyPlayerInfo<PVP_PlayerInfo>(playerList);

        // Quiet chat applies only when the local user is on stage.
        UISceneController.Instance.chatRefer.IsQuiet = info.isQuiet && myPlayer != null;
        
        // A pending start lock is released once membership has changed, and only the master
        // re-runs OnAllowEnterRoom.
        if (_systemLock && _isMemChange)
        {
            _systemLock = false;
            if (myPlayer != null && myPlayer.state == UserState.MASTER)
            {
                StartCoroutine(OnAllowEnterRoom());
            }
        }

        // When observers are allowed but no observer info is held, RequestHideObserverList(0) is
        // called.
        if (info.observerMode != PVPLobby_NetHandler.PVPDataRoom.ObserverMode.NOT_ALLOW)
        {
            if (observerInfoList == null || observerInfoList.Count == 0)
            {
                pvpNet.RequestHideObserverList(0);
            }
        }

        Avatar_Ctrl.OnRefreshSlotCount((int)info.maxSlot);
        Avatar_Ctrl.AddSpwan();
        // Avatars are refreshed with true unless the room reports ALREADY_PLAY.
        Avatar_Ctrl.OnRefreshROOM((info.Status != PVPLobby_NetHandler.PVPResult.ALREADY_PLAY));

        Avatar_UI.OnRefreshROOM();
        Status_UI.OnRefreshROOM(info, _systemLock, (myPlayer != null));
        // The hide notice appears only on a change from a non-NONE state into HIDE; a change out
        // of NONE is stored silently.
        if (_lockDownDisplay != info.lockDownDisplay)
        {
            if (_lockDownDisplay != LockDownState.NONE && info.lockDownDisplay == LockDownState.HIDE)
                UISceneController.Instance.chatRefer.AddNotifyMsg(NetTable.GetUITxt("dancinghall_lobby_hide_notice_00"), false, ChatRefer.CHAT_TYPE.ALL);
            _lockDownDisplay = info.lockDownDisplay;
        }

        if (myPlayer != null)
        {
            if (myPlayer.state == UserState.MASTER)
            {
                // The master path and the non-master path each run their check only while no start
                // lock is active and their own flag is still false.
                if (_systemLock == false && _masterFire == false)
                    CheckMasterFire();
            }
            else if (_systemLock == false && _quietPlayerFire == false)
            {
                CheckQuietPlayerFire();
            }

            _gradeOff = pData.toggleGrade;
            Status_UI.UpdateGradeOnOffUI(_gradeOff);
            StartCoroutine("UpdateCoupleMission");

            // The top panel is blocked while a start is locked or while the local player is READY.
            bool activeReady = _systemLock || (myPlayer.state == UserState.READY);
            Status_UI.SetPreventTopPanel(activeReady);

            if (info.observerMode != PVPLobby_NetHandler.PVPDataRoom.ObserverMode.NOT_ALLOW)
            {
                Status_UI.UpdateUI_Observer(false, ObserverActionMode.JOIN_OBSERVER);
            }
        }
        else if (info.observerMode != PVPLobby_NetHandler.PVPDataRoom.ObserverMode.NOT_ALLOW)
        {
            // Off stage, the button mode is MIDDLE_ENTRY during a game, RESERVE_CANCEL when
            // already queued (_reserveOrder > 0), and otherwise RESERVE_PLAYER.
            ObserverActionMode observerMode;
            if (info.isAlreadyPlay)
                observerMode = ObserverActionMode.MIDDLE_ENTRY;
            else if (_reserveOrder > 0)
                observerMode = ObserverActionMode.RESERVE_CANCEL;
            else
                observerMode = ObserverActionMode.RESERVE_PLAYER;

            Status_UI.UpdateUI_ObserverBtn(true, observerMode, _reserveOrder);
        }
    }

    // 배틀 파티 정보 갱신
    public override void OnRefresh_BattlePartyInfo(PVPLobby_NetHandler.BattlePartyInfo pInfo)
    {
        // It runs while battlePartyInfo still holds the previous value, so the old and new party
        // data are both reachable at that point.
        UpdateConfigsQuietAutoReady(null, pInfo, ConfigState.CONFIG);
        battlePartyInfo = pInfo;
        Status_UI.UpdateUI_BattlePartyInfo(battlePartyInfo);
    }

    // 슬롯 상태 수신 ( 준비 여부 )
    public override void OnUpdateSlotStatus(uint pUpdateSlot, uint pUpdateStatus)
    {
        // 무대 슬롯정보 업데이트
        PVP_PlayerInfo player = PVPRoomHelper.GetPlayerInfo<PVP_PlayerInfo>(playerList, pUpdateSlot);
        if (player == null)
            return;

        // The raw status is cast to UserState, and UI calls take a 0-based index, so slot 3 maps
        // to index 2.
        player.state = (UserState)pUpdateStatus;
        Avatar_UI.UpdateUI_UserReady((int)player.Slot - 1, player.state);
        
        Avatar_Ctrl.Update3D_SetUnderCircle((int)player.Slot - 1, player.state, true);
        
        PVP_PlayerInfo myPlayerinfo = PVPRoomHelper.GetMyPlayerInfo<PVP_PlayerInfo>(playerList);
                
        if(myPlayerinfo != null)
        {
            bool activeReady = _systemLock || (myPlayerinfo.state == UserState.READY);
            Status_UI.SetPreventTopPanel(activeReady);

            // The auto-ready setting is cleared once the local player is READY. It is also cleared
            // when the local user has no slot.
            if (_quietPlayerAutoReady != ConfigState.NONE
                && myPlayerinfo.state == UserState.READY)
            {
                _quietPlayerAutoReady = ConfigState.NONE;
            }
        }
        else
        {
            _quietPlayerAutoReady = ConfigState.NONE;
        }
    }

    // 슬롯 팀 수신 ( 무대에서 팀이 변경될 때 )
    public override void OnUpdateSlotTeam(uint pUpdateSlot, uint pUpdateTeam)
    {
        PVP_PlayerInfo player = PVPRoomHelper.GetPlayerInfo<PVP_PlayerInfo>(playerList, pUpdateSlot);
        if (player == null)
            return;

        // The light spot's last argument is true only when the slot holds a positive seq.
        player.team = (Team)pUpdateTeam;
        Avatar_Ctrl.Update3D_LightSpot((int)player.Slot - 1, player.team, player, (player.Seq > 0));
    }

    // 타이틀 유저의 슬롯 갱신 정보와 내부 슬롯팀 정보 검사.
    private bool CheckSlotTeam(byte[] pSlots)
    {
        // Teams are compared by list position, not by slot number. pSlots[i] is matched against
        // playerList[i], so pSlots must be at least playerList.Count long.
        for (int i = 0; i < playerList.Count; i++)
        {
            if ((int)playerList[i].team != pSlots[i])
            {
                return false;
            }
        }

        return true;
    }

    // 환경설정 데이터 수신
    public override void OnUpdateConfiguration(byte pRoomMode, byte pRoomCategory, string pRoomName, bool pIsLockDown, byte pBGColor, byte pTxtColor,
                                                PVPLobby_NetHandler.PVPDataRoom.ObserverMode pObSet, bool pIsQuiet, string pStage, string pMusic, byte pPhase,
                                                    PVPLobby_NetHandler.PVPDataRoom.TeamMode pTeamMode, byte[] pSlot, bool pPasswordLock, byte pCrewGroup, byte pCrew)
    {
        // Any exception thrown during the update is caught and discarded, leaving whatever was
        // applied before it in place.
        try
        {
            // The change branch runs when CheckSet returns false, the crew values differ from
            // battlePartyInfo, or any team differs. The || chain short-circuits, so later checks
            // are skipped once one fails.
            bool slotTeamChanged = false;

            // 데이터를 갱신하고, 화면 출력.
            if (info.CheckSet(pRoomMode, pRoomCategory, pRoomName, pIsLockDown, pBGColor, pTxtColor, pObSet, pIsQuiet, pStage, pMusic, pPhase, pTeamMode, pPasswordLock) == false
                || (battlePartyInfo != null && battlePartyInfo.Equals(pCrewGroup, pCrew) == false)
                || CheckSlotTeam(pSlot) == false)
            {
                // 맴버중 한명이라도 팀 갱신 데이터와 다를경우 체크
                slotTeamChanged = true;
                _systemLock = false;

                // 강제 패배 횟수 및 Lockdown 해제 유무데이터 초기화, 예이팅 상태 강제 해제
                InitFireCount(ConfigState.CONFIG);

                // Each player's team is reset from pSlot by list position. When the READY check on
                // a player returns false, that slot is pushed back to IDLE through
                // OnUpdateSlotStatus, which also refreshes the panel and auto-ready state.
                for (int i = 0; i < playerList.Count; i++)
                {
                    uint slot = playerList[i].Slot;
                    OnUpdateSlotTeam(slot, pSlot[i]);

                    if (PVPRoomHelper.CheckPlayerAvatarinfoNotState(playerList[i], UserState.READY) == false)
                    {
                        OnUpdateSlotStatus(slot, (byte)UserState.IDLE);
                    }
                }

                // The notice key depends on whether quiet mode is now on.
                string noticeMsg = NetTable.GetUITxt(info.isQuiet ? "pvp_room_hush_set_change" : "pvp_gameroom_ready_cancel");

                Status_UI.ShowNoticeMsg(info.teamMode == PVPLobby_NetHandler.PVPDataRoom.TeamMode.BATTLE_PARTY, noticeMsg);
            }


            PVP_PlayerInfo myPlayer = PVPRoomHelper.GetMyPlayerInfo<PVP_PlayerInfo>(playerList);

            // Quiet settings and chat quiet are re-applied only when a change was detected.
            if (slotTeamChanged)
            {
                UpdateConfigQuiet(ConfigState.CONFIG);
                UISceneController.Instance.chatRefer.IsQuiet = info.isQuiet && myPlayer != null;
            }

            Status_UI.OnRefreshROOM(info, _systemLock, (myPlayer != null));
            // In battle-party mode, every configuration message closes the crew info UI and calls
            // RequestHideBattlePartyInfo, whether or not anything changed.
            if(info.teamMode == PVPLobby_NetHandler.PVPDataRoom.TeamMode.BATTLE_PARTY)
            {
                Status_UI.UpdateUI_CrewInfoClose();
                pvpNet.RequestHideBattlePartyInfo();
            }
        }
        catch (System.Exception)
        {
        }
    }

    // 방 참가 요청 결과 수신
    public override void OnInviteNewRoom(int pRoomSeq, string pPassword)
    {
        // Marks the pending move so that OnRefresh_ROOM sets isCancelOut instead of exiting while
        // the prompt is open.
        isObWait = true;
        AlertBox.AlertParam param = AlertBox.AlertParam.alertParam_selectable_700_400.SetContentsByUIKey("mode_move");

        // On confirm, the room change is requested as a player when the local user is absent from
        // observerUserList, and as an observer otherwise.
        UISceneController.Instance.ShowAlertBox(param, () =>
        {
            isCancelOut = true;
            // Players move as players and observers as observers.
            OnReqChangeRoom(!PVPRoomHelper.isMyObserverInfo(observerUserList), pRoomSeq, pPassword);
        }, null);
        
        //일정 시간 동안 alert 응답이 없을 시 방 나가기 수행
        UISceneController.Instance.CheckAlertAutoHide(5.0f, () => { OnCancelChangeRoom(false); });
    }

    // 강제 해체, 학생교사 모드 전환 데이터 수신
    public override void OnReciveRoomStatus(PVPLobby_NetHandler.PVPResult pStatus)
    {
        // Only stored here. OnRefresh_ROOM reads info.Status to decide the avatar refresh
        // argument.
        info.Status = pStatus;
    }

    // 무대 시작 실패 수신
    public override void OnBeginFailur()
    {
        UISceneController.Instance.chatRefer.AddNotifyMsg(NetTable.GetUITxt("pvproom_not_ready_all"), false, ChatRefer.CHAT_TYPE.ALL);
        // Clearing the start lock and the one-game start flag lets a later start proceed.
        // UpdateMasterInfo also calls this after a master change during a locked start.
        _systemLock = false;

        _OneGameStartSetting = false;
    }

    // 방 인원 입장 수신
    public override void OnEnterUser(long pEnterSeq, uint pEnterSlot, UserState pEnterState, Team pTeam, bool pAutoSpwanAvatar = true, string pVehicleId = "")
    {
        // Entries are ignored while the room is inactive, so callers in a hidden room add nobody.
        if (gameObject.activeSelf == false)
        {
            return;
        }

        PVP_PlayerInfo player = new PVP_PlayerInfo(pEnterSeq, pEnterSlot, pEnterState, pTeam, Chance.NONE, pVehicleId);

        // 본인이 입장했을 경우
        if (pEnterSeq == GameLib.NetManager.user.user_seq)
        {
            // Entering a slot removes the local user from the reservation queue, so the reserve
            // order drops to 0.
            _reserveOrder = 0;
        }

        PVP_PlayerInfo prevPlayer = PVPRoomHelper.GetPlayerInfo<PVP_PlayerInfo>(playerList, pEnterSlot);
        // The local player is looked up before the list changes, so the master check below uses
        // the roster as it stood before this entry.
        PVP_PlayerInfo myPlayer = PVPRoomHelper.GetMyPlayerInfo<PVP_PlayerInfo>(playerList);
        // When the slot is occupied by a different seq, the old avatar is removed and replaced.
        // When the seq is the same, the player is updated in place.
        if (prevPlayer != null)
        {
            // 인원이 다르다면
            if (prevPlayer.Seq != player.Seq)
            {
                Avatar_UI.UpdateUI_UserElementEnforceClose((int)prevPlayer.Slot - 1);
                prevPlayer.DelAvatar();
                playerList.Remove(prevPlayer);

                playerList.Add(player);
                _isMemChange = true;

                // 이전에 강퇴 인원 카운트를 갖고있다면, 내 룸슬롯 인원에게 룸 리더에게 전송에게 정보 전송
                if (myPlayer != null
                    && myPlayer.state == UserState.MASTER)
                {
                    SendChanceLevelInfo(myPlayer.Seq, player.Seq);
                }
            }
            else
            {
                prevPlayer.team = pTeam;
                // MASTER is kept over an incoming state: a master re-sent as READY stays MASTER.
                prevPlayer.state = (prevPlayer.state != UserState.MASTER) ? pEnterState : UserState.MASTER;
                prevPlayer.vehicleId = pVehicleId;
            }
        }
        else if (playerList.Count < 6)
        {
            // 방 데이터에서 유저 정보 갱신. - 유저 데이터 갱신중 MASTER 정보를 보냈을 수도 있으니, 삭제하지 않고 갱신한다.
            int overlapIdx = -1;
            // A new player is added only if the roster has fewer than 6 members and the seq is not
            // already listed. Seqs of 0 or below never count as duplicates.
            for (int i = 0; i < playerList.Count; ++i)
            {
                if (playerList[i].Seq == player.Seq && playerList[i].Seq > 0)
                {
                    overlapIdx = i;
                    break;
                }
            }
            if (overlapIdx < 0)
            {
                playerList.Add(player);
                _isMemChange = true;
            }
        }

        // OnRefresh_ROOM passes false and spawns once after its loop; single entries spawn
        // immediately.
        if (pAutoSpwanAvatar)
        {
            Avatar_Ctrl.AddSpwan();
            Avatar_Ctrl.OnRefreshROOM(true);
        }
    }

    // 유저 퇴장
    public override void OnReciveExitUser(long pUserSeq, uint pExitSlot, uint pMasterSlot, bool pVip, uint pBgColor, uint pTxtColor)
    {
        // Slot 255 marks an observer leaving. The observer is removed from every group and from
        // the flat list, and the list button stays visible only if the local user is master.
        if (pExitSlot == 255)          // 관전
        {
            for (int i = 0; i < observerInfoList.Count; i++)
            {
                observerInfoList[i].observerList.RemoveAll(_ => _.userSeq == pUserSeq);
            }

            observerUserList.RemoveAll(_ => _.userSeq == pUserSeq);
            PVP_PlayerInfo master = PVPRoomHelper.GetMasterPlayer<PVP_PlayerInfo>(playerList);
            bool ObserverOn = (master != null && master.Seq.Equals(GameLib.NetManager.user.user_seq));
            Status_UI.UpdateUI_ObserverList(ObserverOn, observerUserList.Count);
            return;
        }
        
        // 무대에서 퇴장
        DeleteUser(pExitSlot, true);
        // The slot is looked up after DeleteUser runs. If nothing is found there, or the user
        // found is the local user, master info is left untouched.
        PVP_PlayerInfo exitUser = PVPRoomHelper.GetPlayerInfo<PVP_PlayerInfo>(playerList, pExitSlot);
        if (exitUser == null)
            return;

        if (exitUser.Seq == GameLib.NetManager.user.user_seq)       // 추방
            return;

        UpdateMasterInfo(pMasterSlot, pVip, pBgColor, pTxtColor);
    }

    // 마스터 설정값 갱신 수신
    public override void OnUpdateRoomMasterInfo(uint pPrevSlot, uint pNowSlot, uint pVip, uint pBgIdx, uint pTxtIdx)
    {
        PVP_PlayerInfo prev = PVPRoomHelper.GetPlayerInfo<PVP_PlayerInfo>(playerList, pPrevSlot);

        PVP_PlayerInfo now = PVPRoomHelper.GetPlayerInfo<PVP_PlayerInfo>(playerList, pNowSlot);
        // If either slot is unknown locally, room info and, in battle-party mode, battle-party
        // info are requested instead of applying the change.
        if (prev == null || now == null)
        {
            pvpNet.RequestHideRoomInfo();
            if (info.teamMode == PVPLobby_NetHandler.PVPDataRoom.TeamMode.BATTLE_PARTY)
            {
                pvpNet.RequestHideBattlePartyInfo();
            }
            return;
        }

        // The vip flag arrives as a number, and only 1 counts as true.
        UpdateMasterInfo(pNowSlot, (pVip == 1), pBgIdx, pTxtIdx);
    }

    void UpdateMasterInfo(uint pMasterSlot, bool pVip, uint pBgColor, uint pTxtColor)
    {
        PVP_PlayerInfo prevMaster = PVPRoomHelper.GetMasterPlayer<PVP_PlayerInfo>(playerList);

        PVP_PlayerInfo newMaster = PVPRoomHelper.GetPlayerInfo<PVP_PlayerInfo>(playerList, pMasterSlot);

        // newMaster is dereferenced without a check, so pMasterSlot must be an occupied slot. Work
        // is done only when there was no master or the master's slot changed.
        if (prevMaster == null || prevMaster.Slot != newMaster.Slot)
        {
            if (_systemLock)
            {
                OnBeginFailur();                                // 원래부터 마스터였다면 시스템이 시작을 해주지만, 마스터 교체된 직후라면 시스템이 해주지 못한다.
            }

            // The former master is demoted to IDLE before the new one is promoted, so only one
            // player holds MASTER in this list.
            if (prevMaster != null)
                prevMaster.state = UserState.IDLE;

            newMaster.state = UserState.MASTER;
        
            Avatar_Ctrl.Update3D_MasterCircles(playerList);     // 방금 변경된 마스터 정보 갱신 처리

            Status_UI.UpdateUI_BeginNReadyBtn(newMaster.state);
            Status_UI.UpdateUI_SummaryInfo(info.topic, info.Seq, info.Cate, pVip, pBgColor, pTxtColor);
        }

        // Whenever the local user is the master, the observer list button is shown with the
        // current count.
        if (newMaster.Seq.Equals(GameLib.NetManager.user.user_seq))
        {
            Status_UI.UpdateUI_ObserverList(true, observerUserList.Count);
        }

        // Mirrors the refresh path, except that OnAllowEnterRoom restarts only if the former
        // master was the local user.
        if (_systemLock && _isMemChange)
        {
            _systemLock = false;
            if (prevMaster != null && prevMaster.Seq == GameLib.NetManager.user.user_seq)
            {
                StartCoroutine(OnAllowEnterRoom());
            }
        }
    }
    
    // 관전자 예약 / 예약 취소
    public override void OnReservePlayer(uint pResult, uint pOrder)
    {
        // Observer action handling runs before the result is examined, for every result code.
        OnReceiveObserverAction();

        // Result 255 shows an error alert and 1 does nothing. Any other result stores pOrder:
        // order 3 shows RESERVE_CANCEL with 3, while order 0 shows RESERVE_PLAYER.
        switch (pResult)
        {
            case 255:
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt("ERROR_OBSERVER_PLAYSLOT"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
                break;
            case 1:
                break;
            default:
                bool result = PVPRoomHelper.isMyObserverInfo(observerUserList);
                _reserveOrder = pOrder;
                Status_UI.UpdateUI_ObserverBtn(result, (_reserveOrder != 0) ? ObserverActionMode.RESERVE_CANCEL : ObserverActionMode.RESERVE_PLAYER, _reserveOrder);
                break;
        }
    }
}
