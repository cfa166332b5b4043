using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using GameLib;
using static GameLib.NetData;
using System;
using static PVPLobby_NetHandler;

public partial class PVPRoom : BaseRoom {
    /// <summary> Common Mehtod </summary>
    /// <param name="pNeedMaster">마스터 필요한지</param>
    /// <param name="pMsg">현재 메소드로 못하는 경우 메세지 표시 여부, 기본 null</param>
    private bool IsAbleFun(bool pNeedMaster, string pMsg = null) {
        bool ret = false;
        string msg = string.Empty;

        BaseRoom.PlayerInfo OwnPlayer = PVPRoomHelper.GetMyPlayerInfo<PVP_PlayerInfo>(playerList);
        if (OwnPlayer == null) {
            if (PVPRoomHelper.isMyObserverInfo(observerUserList)) {
                msg = "watch_touchbar";
            }
        }
        else {
            // A spectator has no player entry, so it gets the spectator notice and false; a
            // non-spectator with no player entry gets false with no alert.
            ret = !_systemLock && (pNeedMaster ? OwnPlayer.state == BaseRoom.UserState.MASTER : OwnPlayer.state != BaseRoom.UserState.READY);

            // Message priority: a caller-supplied key wins, then the lock notice, then the default
            // for the kind of check that failed.
            if (!ret) {
                // 1. 메세지 등록
                if (pMsg != null) {
                    msg = pMsg;
                }
                // 2. 잠김 여부 : 캐릭터 변경, 조각, 아이템 장착
                else if (_systemLock) {
                    msg = "pvproom_start_not_use";
                }
                // 3. 메세지 없으면 기본 메세지 표시
                else {
                    msg = pNeedMaster ? "pvproom_set_owner" : "pvproom_ready_not_use";
                }
            }
        }

        // The alert is raised here, so callers that get false only need to return.
        if (!string.IsNullOrEmpty(msg)) {
            UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_500.SetContentsByUIKey(msg));
        }

        return ret;
    }

    /// <summary> Element Btn Click을 통한 메소드 </summary>
    private void OpenElementUI(uint pSlot) {
        BaseRoom.PlayerInfo myPlayerInfo = PVPRoomHelper.GetMyPlayerInfo<PVP_PlayerInfo>(playerList);
        BaseRoom.PlayerInfo GoalPlayerInfo = null;

        if (myPlayerInfo == null) {
            return;
        }

        // 설정
        bool IsMyInfo = pSlot == myPlayerInfo.Slot;
        bool show_Married = false;
        bool show_Porposed = false;
        int my_CoupleLVL = 0;
        long my_user_seq = -1;
        if (myPlayerInfo.GetAvatar() != null) {
            my_CoupleLVL = myPlayerInfo.GetAvatar().avatarBase.couple_lvl;
            my_user_seq = myPlayerInfo.GetAvatar().avatarBase.user_seq;
        }

        GoalPlayerInfo = PVPRoomHelper.GetPlayerInfo<PVP_PlayerInfo>(playerList, pSlot);

        if (GoalPlayerInfo != null) {
            if (GoalPlayerInfo.GetAvatar() != null) {
                // The couple link is read only as the target's couple_seq matching my user_seq. If
                // my avatar is missing, my_user_seq stays -1 and no real sequence matches it.
                if (GoalPlayerInfo.GetAvatar().avatarBase.couple_seq == my_user_seq) {
                    show_Married = true;
                }
            }
        }

        // The add-friend option shows for any non-friend target, including my own slot when
        // isFriend is false.
        if (GoalPlayerInfo != null && GoalPlayerInfo.GetAvatar() != null && !GoalPlayerInfo.GetAvatar().avatarBase.isFriend) {
            show_Porposed = true;
        }

        // The UI slot array is zero-based while room slots start at 1, so slot 1 maps to index 0.
        Avatar_UI.UpdateUI_UserElement((int)pSlot - 1, IsMyInfo, myPlayerInfo.state == BaseRoom.UserState.MASTER, show_Married, show_Porposed, my_CoupleLVL, info.isQuiet);
    }

    /// <summary> Element > View > 선택시 상세 팝업 호출</summary>
    private void OpenDetailPop(uint pSlot) {
        BaseRoom.PlayerInfo GoalPlayerInfo = null;

        if (playerList != null) {
            GoalPlayerInfo = PVPRoomHelper.GetPlayerInfo<PVP_PlayerInfo>(playerList, pSlot);
            if (GoalPlayerInfo != null) {
                // Assumes the player at this slot always has an avatar; GetAvatar() is not
                // null-checked here, unlike in OpenElementUI.
                User user = GoalPlayerInfo.GetAvatar().avatarBase;
                PopPeerDetail detail = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopPeerDetail>();
                detail.Ready(user, PopPeerDetail.From.PVP_ROOM);
            }
        }
    }

    /// <summary> 그룹 멤버 칭찬하기</summary>
    private void OnResultLikeUser(object[] args) {
        PopPeerDetail popUser = SingletonWithMono<PopupManager>.Instance.GetCurrentPopup<PopPeerDetail>();
        // The result is dropped unless the detail popup is still open, since the count refresh
        // below writes into it.
        if (args == null || args.Length < 2 || popUser == null || !popUser.gameObject.activeSelf) {
            return;
        }

        if (!base.gameObject.activeInHierarchy) {
            return;
        }

        // args[0] must be the liked user's long sequence and args[1] a NiceResult; any other boxed
        // type throws on the cast.
        long pUserSeq = (long)args[0];
        ChatNetHandler.NiceResult pNice = (ChatNetHandler.NiceResult)args[1];
        if (pNice == ChatNetHandler.NiceResult.CLEAR) {
            NetManager.InCreaseLikeUser(pUserSeq);
            foreach (BaseRoom.PlayerInfo info in playerList) {
                if (info.Seq == pUserSeq) {
                    User user = info.GetAvatar().avatarBase;
                    // Both nice counters go up locally so the popup matches without another fetch;
                    // only the first player with that sequence is updated.
                    user.nice++;
                    user.nice_a++;

                    popUser.RefreshNiceCount(true);
                    break;
                }
            }
        }
        else {
            // OVER_NICE maps to the vote-limit text, and every other failure maps to the general
            // vote-failure text.
            string alertMsg = pNice == ChatNetHandler.NiceResult.OVER_NICE ? GameLib.NetManager.ErrorCode.ERROR_VOTE_LIMITED.ToString() : GameLib.NetManager.ErrorCode.ERROR_VOTE_FAIL.ToString();

        UISceneController.Instance.AlertBox(
            new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), SingletonWithMono<GameLib.FontManager>.Instance.GetText(GameLib.FontManager.TableType.SYSTEM, alertMsg))
            );
        }
    }

    /// <summary> 커플 조각 정보 업데이트 </summary>
    IEnumerator OnWaitUpdateCoupleSeq() {
        // Waiting one frame lets the player list and avatars settle before the name colours are
        // read.
        yield return null;

        if (base.gameObject.activeSelf) {
            for (int i = 0; i < playerList.Count; i++) {
                if (playerList[i].GetAvatar() != null) {
                    long userSeq = playerList[i].GetAvatar().avatarBase.user_seq;
                    long coupleSeq = playerList[i].GetAvatar().avatarBase.couple_seq;

                    // Players are handled one at a time; the loop holds until each update is done
                    // so it does not race a refresh.
                    yield return StartCoroutine(OnWaitUpdateOnceCoupleSeq(userSeq, coupleSeq));
                }
            }
        }
    }

    IEnumerator OnWaitUpdateOnceCoupleSeq(long pFind_seq, long pCouple_seq) {
        yield return null;
        if (base.gameObject.activeSelf) {
            // The index is searched again after the yield because the list can change in between;
            // a player who left is skipped.
            int findIndex = playerList.FindIndex(fl => fl.Seq == pFind_seq && fl.GetAvatar() != null);
            if (findIndex != -1) {
                playerList[findIndex].GetAvatar().avatarBase.couple_seq = pCouple_seq;
            }
        }
    }

    /// <summary> Slot 잠금 세팅 요청
    /// Method는 파라미터값에 대한 기존값 반전 형태 처리
    /// </summary>
    private void ReqSetLockSlot(uint pSlot) {
        BaseRoom.PlayerInfo info = PVPRoomHelper.GetPlayerInfo<PVP_PlayerInfo>(playerList, pSlot);

        // Toggle: an empty or missing slot is locked with 1, a LOCK slot is unlocked with 0, and
        // an occupied slot sends nothing.
        if (info == null || info.state == BaseRoom.UserState.EMPTY) {
            pvpNet.RequestLockSlot(pSlot, 1);
        }
        else if (info.state == BaseRoom.UserState.LOCK) {
            pvpNet.RequestLockSlot(pSlot, 0);
        }
    }

    /// <summary> 슬롯 유저 친구 요청 전송</summary>
    private void ReqSetAddUser(uint pSlot) {
        BaseRoom.PlayerInfo info = PVPRoomHelper.GetPlayerInfo<PVP_PlayerInfo>(playerList, pSlot);
        if (info != null) {
            NetUDPController.Instance.chatHandler.Request_PeerRegister(info.Seq);
            UISceneController.Instance.AlertBox(
                new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("friend_alarm_send_addfriend"))
                );
        }
    }

    /// <summary> 슬롯 유저 강퇴 요청 - 선톡</summary>
    private void ReqSetKickUser(uint pSlot) {
        BaseRoom.PlayerInfo info = PVPRoomHelper.GetPlayerInfo<PVP_PlayerInfo>(playerList, pSlot);
        if (info == null) {
            return;
        }

        // Kicking needs a confirm step, and the request goes out only on SELECTED.
        UISceneController.Instance.AlertBox(
            new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(800, 300), NetTable.GetUITxt("pvproom_gameroom_kick"))
            , (AlertBox.UserSelect res) => {
                OnCallbackSelectedBan(res, pSlot);
            }
        );
    }

    /// <summary> 난입후 이펙트 숨김 처리 </summary>
    private void ReqSendEffect(uint pSlot) {
        BaseRoom.PlayerInfo info = PVPRoomHelper.GetPlayerInfo<PVP_PlayerInfo>(playerList, pSlot);
        if (info == null) {
            return;
        }

        pvpNet.RequestHideSendEffect(pSlot);
    }

    /// <summary> 각 팀 대표 넘기기 </summary>
    private void ReqSendMasterChange(uint pSlot) {
        BaseRoom.PlayerInfo info = PVPRoomHelper.GetPlayerInfo<PVP_PlayerInfo>(playerList, pSlot);
        if (info == null) {
            return;
        }

        pvpNet.RequestHideMasterMandate(pSlot);
    }

    /// <summary> 설정 
    /// 설정 Play 기준 신부님 선행 체크
    /// </summary>
    private void ReqSetConfig() {
        // Wedding and love-party rooms never open room settings; each shows its own notice
        // instead.
        if (IsThisMode(UIHelper.PvpMode.WEDDING)) {
            UISceneController.Instance.AlertBox(
            new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("pvp_gameroom_weddingparty_notsetting"))
            );

            return;
        }

        if (IsThisMode(UIHelper.PvpMode.LOVE_PARTY)) {
            UISceneController.Instance.AlertBox(
            new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("pvp_gameroom_loveparty_notsetting"))
            );

            return;
        }

        PopPvpRoomConfig popRoomConfig = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopPvpRoomConfig>();
        if (popRoomConfig == null) {
            return;
        }

        // IsAbleFun is passed on so the popup applies the same master/ready/lock rules as this
        // screen.
        popRoomConfig.OnInitialized(
            info
            , battlePartyInfo
            , pvpNet
            , IsAbleFun
        );
    }

    /// <summary> 슬롯 팀 설정 요청 
    /// 1. 4 vs 4 & 1 vs 1 (그룹 매칭 or 매칭 안함)
    /// 2. 2v2v2 & 3v3 (매칭 여부 상관없음)
    /// 위 둘 모드는 풀 같이 사용, 그룹매칭 체크 중 가용 팀 선택에서는 0, 1 이 노출
    /// </summary>
    private void ReqSetTeam(BaseRoom.Team pSetTeam) {
        // The team value is sent as its raw enum number, so the enum order must match the server's
        // team ids.
        pvpNet.RequestSlotTeam((uint)pSetTeam);
    }


    /// <summary> 찬스 팝업 열기 - 선택 불가 표시 체크 여부는 외부에서 </summary>
    private void ReqSetChance() {
        if (!IsAbleFun(false)) {
            return;
        }

        PVP_PlayerInfo ownInfo = PVPRoomHelper.GetMyPlayerInfo<PVP_PlayerInfo>(playerList);
        if (ownInfo == null) {
            return;
        }

        PopPvpRoomChance ChanceInfo = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopPvpRoomChance>();
        ChanceInfo.SetListenner(
            (int res) => {
                // The popup hands back the chosen chance level, which is sent for the own slot.
                OnCallbackChanceLevel(ownInfo, res);
            }
        );
    }

    /// <summary> 탈 것 변경 </summary>
    private void OpenVehicleSelect() {
        List<Costume> Vehicles = NetManager.invenCostume.GetCostumesListParts(UIHelper.PartsCostume.v);
        // With no owned vehicles the popup is never opened.
        if (Vehicles.Count <= 0) {
            UISceneController.Instance.AlertBox(
            new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("ride_not_error"))
            );

            return;
        }

        PopPvpRoomVehicle vPop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopPvpRoomVehicle>();
        vehiclePopup = vPop;
        vPop.SetListenner(OnSelectVehicle);
    }

    /// <summary> 초대 리스트 전송 요청 </summary>
    private void OnReqInviteList(uint pType) {
        pvpNet.RequestInviteList(pType);
    }

    /// <summary> 코디 선택 </summary>
    private void ReqCody() {
        PopPvpCody popCodyPopup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopPvpCody>();
        popCodyPopup.SetListenner(OnSelectCody);
    }

    /// <summary> 탈 것 선택 요청 </summary>
    private void ReqVehicle() {
        pvpNet.RequestWearVehicle(NetManager.user.costume.v);
    }

    /// <summary> 준비 상태 변환 </summary>
    private void ReqSetReady() {
        BaseRoom.PlayerInfo myInfo = PVPRoomHelper.GetMyPlayerInfo<PVP_PlayerInfo>(playerList);
        if (myInfo == null) {
            return;
        }

        // 잠김 상태
        if (_systemLock) {
            UISceneController.Instance.AlertBox(
                new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 500), NetTable.GetUITxt("pvproom_start_not_use"))
            );
            return;
        }
        // 상태가 준비도 준비해제도 아닌경우 리턴
        else if (!(myInfo.state == BaseRoom.UserState.IDLE || myInfo.state == BaseRoom.UserState.READY)) {
            return;
        }

        // 첫 클릭상황이라면 닫기
        if (myInfo.state == BaseRoom.UserState.IDLE) {
            Status_UI.UpdateUI_CrewInfoClose();

            // 선톡 : 스테미나 | 커플파티 때는 회색Btn으로 노출불가
            if(!_useStemina && !Extension.ContainEqualss<UIHelper.PvpMode>(info.GetMode, new UIHelper.PvpMode[] { UIHelper.PvpMode.WEDDING, UIHelper.PvpMode.LOVE_PARTY })) {
                Status_UI.ShowNoticeMsg(info.teamMode == PVPDataRoom.TeamMode.BATTLE_PARTY, NetTable.GetUITxt(GetBattlePartyNotiMessage()));
            }
        }

        // IDLE sends true (ready) and READY sends false (unready).
        pvpNet.RequestSlotReady( myInfo.state == BaseRoom.UserState.IDLE );
    }

    /// <summary> 방 입장 막기
    /// 연습 일 때 입장 막기
    /// </summary>
    IEnumerator OnPreventEnterRoom() {
        yield return null;

        // The room is closed to new entries and the start waits for the server's ALREADY_PLAY.
        yield return StartCoroutine(BeginGameDelay());
    }

    /// <summary> 입장 방 풀기 : 배틀 파티 체크 들어옴 </summary>
    IEnumerator OnAllowEnterRoom() {
        yield return null;

        // The start failed: the room is opened again and the start flags are reset.
        yield return StartCoroutine(WaitBeginFailur());
    }

    #region ============================= 배틀 파티 처리 요청 =============================

    private void ReqBTGroupInfo(int pGroup) {
        pvpNet.RequestHideBattlePartyGroupInfo(pGroup, (int)info.Mode);
    }

    /// <summary> 시작 요청 </summary>
    private void ReqSetBegin() {
        string strErrMessage = string.Empty;

        // 자물쇠 상황
        if (_systemLock) {
            strErrMessage = NetTable.GetUITxt("pvproom_start_not_use");
        }
        else {
            // 방장 체크
            BaseRoom.PlayerInfo playerInfo = PVPRoomHelper.GetMyPlayerInfo<PVP_PlayerInfo>(playerList);
            if (playerInfo == null) {
                return;
            }

            if (playerInfo.state != BaseRoom.UserState.MASTER) {
                strErrMessage = NetTable.GetUITxt("pvproom_set_owner");
            }
            else {
                // 마스터 파이어 중단
                StopMasterFireTimer();

                // An active curtain means a costume change is running, so starting is refused.
                if (SingletonWithMono<PoolManager>.Instance.CheckActive(pref_Curtain.name)) {
                    strErrMessage = NetTable.GetUITxt("pvproom_not_start_costumechange");
                }
                else {
                    bool waitForceStart = false;
                    strErrMessage = PVPRoomHelper.GetBeginErrorMsg(info, playerList, out waitForceStart);
                    if (string.IsNullOrEmpty(strErrMessage)) {
                        // waitForceStart asks the master to confirm a lone start; cancelling
                        // ends it quietly.
                        if (waitForceStart) {
                            UISceneController.Instance.AlertBox(
                                    AlertBox.AlertParam.alertParam_selectable_700_400.SetContents(NetTable.GetUITxt("pvp_single_play")),
                                    (AlertBox.UserSelect res) => {
                                        // 취소시 즉시 실패
                                        if (res != AlertBox.UserSelect.OK) {
                                            return;
                                        }
                                        else {
                                            StartCoroutine(OnPreventEnterRoom());
                                        }
                                    }
                                );
                        }
                        else {
                            StartCoroutine(OnPreventEnterRoom());
                        }
                    }
                }
            }
        }

        if (!string.IsNullOrEmpty(strErrMessage)) {
            UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_500.SetContents(strErrMessage));
            return;
        }
    }

    #endregion

    /// <summary> 타임 지나면 대전 전환 </summary>
    private void OnObserverAction() {
        // A running observer action is not started a second time.
        if (_reqObserverAction) {
            return;
        }

        StartCoroutine("DoReq_ObserverMode_Action");
    }

    IEnumerator OnReqObserverAction() {
        yield return null;
    }
}
