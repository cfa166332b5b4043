/*
 * Handles the network callbacks of a PVP room that move users between player and observer slots,
 * keep the observer roster, apply bans, and change outfits and vehicles for the local and remote
 * players. Observers are kept per slot in observerInfoList, and each roster change ends by
 * flattening those groups into observerUserList through UpdateObserverUserList, which also
 * refreshes the chat and status UI. Outfit and vehicle changes are compared with what the avatar
 * already wears. A matching local request shows an alert. A matching or ignored peer update is
 * acknowledged with RequestHideP2PCompleteCostume, and any other change is queued through
 * AddPool_ChangePlayerCostume.
 */
using System.Collections.Generic;
using System.Linq;
using GameLib;
using static GameLib.NetData;
using UnityEngine;

public partial class PVPRoom : BaseRoom
{
    public override void OnMoveSlot(bool pBroadCast, long pUserSeq, byte pAfterMovePos, byte pSlot, byte pMasterSlot, byte pVipRoom, byte pBackgroundBg, byte pTitleColor, byte pMoveResult = 0)
    {
        // Only the non-broadcast call reads pMoveResult; a broadcast call goes straight to the
        // slot handling below.
        if (pBroadCast == false)
        {
            PVPLobby_NetHandler.PVPResult result = (PVPLobby_NetHandler.PVPResult)pMoveResult;
            // An empty key marks success, and only OBSERVER leaves it empty, so every other result
            // code ends in an alert.
            string pString = string.Empty;
            switch (result)
            {
            case PVPLobby_NetHandler.PVPResult.OBSERVER:
                break;
            case PVPLobby_NetHandler.PVPResult.NOT_AVAILABLE_OBSERVER:
                pString = "NOT_AVAILABLE_OBSERVER";
                break;
            case PVPLobby_NetHandler.PVPResult.OBSERVER_FULL:
                pString = "OBSERVER_FULL";
                break;
            case PVPLobby_NetHandler.PVPResult.PLAYER_FULL:
                pString = "PLAYER_FULL";
                break;
            case PVPLobby_NetHandler.PVPResult.ROOM_NOEXIST:
                pString = "ROOM_NOEXIST";
                break;
            case PVPLobby_NetHandler.PVPResult.NOT_OWN_TICKET:
                pString = "NOT_OWN_TICKET";
                break;
            case PVPLobby_NetHandler.PVPResult.NOT_COUPLE_WITH_MASTER:
                pString = "NOT_COUPLE_WITH_MASTER";
                break;
            case PVPLobby_NetHandler.PVPResult.NOT_ALLOW_SAME_GENDER:
                pString = "NOT_ALLOW_SAME_GENDER";
                break;
            case PVPLobby_NetHandler.PVPResult.NOT_ACHIEVE_CONDITION_WP:
                pString = "ERROR_GAMEROOM_WEDDING_CREATRFAIL";
                break;
            case PVPLobby_NetHandler.PVPResult.NOT_ACHIEVE_CONDITION_LP:
                pString = "ERROR_GAMEROOM_LOVE_CREATRFAIL";
                break;
            case PVPLobby_NetHandler.PVPResult.ALREADY_WP_PLAYED:
                pString = "ALREADY_WP_PLAYED";
                break;
            case PVPLobby_NetHandler.PVPResult.MAX_COUPLE_GRADE:
                pString = "MAX_COUPLE_GRADE";
                break;
            case PVPLobby_NetHandler.PVPResult.NOT_FAM_USER_CREATE:
                pString = "ERROR_FAMBATTLEPARTY_NOT_JOIN_00";
                break;
            case PVPLobby_NetHandler.PVPResult.OTHER_FAM_GAME:
                pString = "ERROR_FAMBATTLEPARTY_NOT_JOIN_01";
                break;
            case PVPLobby_NetHandler.PVPResult.NOT_FAM_USER_JOIN:
                pString = "ERROR_FAMBATTLEPARTY_NOT_JOIN_02";
                break;
            default:
                // Codes not matched by either switch fall to OBSERVER_UNKNOWN_ERROR, so an
                // unlisted value still produces a message instead of passing as success.
                switch (result)
                {
                case PVPLobby_NetHandler.PVPResult.ALREADY_PLAY:
                    pString = "ERROR_ALREADY_PLAY";
                    break;
                case PVPLobby_NetHandler.PVPResult.ALREADY_NOEXIST:
                    pString = "ERROR_ALONE_USER";
                    break;
                case PVPLobby_NetHandler.PVPResult.ALREADY_FULL:
                    pString = "ERROR_ALREADY_OBSERVER";
                    break;
                default:
                    pString = "OBSERVER_UNKNOWN_ERROR";
                    break;
                }
                break;
            }
            if (!string.IsNullOrEmpty(pString))
            {
                // For every failure except ALREADY_NOEXIST, room info and the observer list (slot
                // 0) are requested before the alert is shown.
                if (result != PVPLobby_NetHandler.PVPResult.ALREADY_NOEXIST)
                {
                    this.pvpNet.RequestHideRoomInfo();
                    this.pvpNet.RequestHideObserverList(0u);
                }
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new UnityEngine.Vector2(700f, 400f), NetTable.GetSystemTxt(pString), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
                // Returning here keeps a failed move from running the slot handling below.
                OnReceiveObserverAction();
                return;
            }
        }

        // This point is reached by any broadcast and by a non-broadcast OBSERVER result.
        BaseRoom.MoveResultPos afterMovePos = (BaseRoom.MoveResultPos)pAfterMovePos;
        pvpNet.RequestHideRoomInfo();
        if (afterMovePos == BaseRoom.MoveResultPos.PLAYER)
        {
            // A user who becomes a player is removed from every observer group before the UI is
            // changed.
            OnLeaveObserver(pUserSeq);
            // When the local user becomes a player, the reserve order is cleared and chat returns
            // to the small main window with the room's quiet flag.
            if (pUserSeq == GameLib.NetManager.user.user_seq)
            {
                this._reserveOrder = 0u;
                UISceneController.Instance.chatRefer.ExpandWindowType = ChatRefer.WINDOW_TYPE.MAIN_EXPEND;
                UISceneController.Instance.chatRefer.IsQuiet = this.info.isQuiet;
                UISceneController.Instance.chatRefer.ShowChatWindow(ChatRefer.WINDOW_TYPE.MAIN_SMALL, ChatWindowBase.AnchorAndPivot.LeftBottom, new UnityEngine.Vector2(5f, 0f), new UnityEngine.Vector2(426f, 181f));
                this.Status_UI.UpdateUI_Silence(this.info.isQuiet);
                DynamicEnvironment.ChanceLevel = 0;
            }
        }
        else if (afterMovePos == BaseRoom.MoveResultPos.OBSERVER && pBroadCast)
        {
            // Only broadcast moves into an observer slot request that slot's observer list; the
            // local non-broadcast case relies on OnReceiveObserverAction below.
            this.pvpNet.RequestHideObserverList(pSlot);
        }

        // OnReceiveObserverAction runs only for the local non-broadcast result, never for
        // broadcasts.
        if (pBroadCast)
            return;
        this.OnReceiveObserverAction();
    }

	/// <summary>
	/// Removes every entry with this seq from all slot groups, so a user listed under several slots
	/// is dropped from each of them.
	/// </summary>
	private void OnLeaveObserver(long pUserSeq){
		for (int vi = 0; vi < observerInfoList.Count; vi++){
			observerInfoList[vi].observerList.RemoveAll(delegate(PVPRoomHelper.ObserverInfo.Observer x){ return x.userSeq == pUserSeq; });
		}

		UpdateObserverUserList();
	}

	/// <summary>
	/// Adds an observer under its slot and creates the slot group on first use; a seq already
	/// present in that group is left as it is, so its nick and deco are not updated.
	/// </summary>
	public override void OnEnterObserver(uint pSlot, long pSeq, string pNick, string pDeco)
	{
		int viObsIdx = GetObserverSlotIdx(pSlot);
		if (viObsIdx == -1)
		{
			observerInfoList.Add(new PVPRoomHelper.ObserverInfo(pSlot, new List<PVPRoomHelper.ObserverInfo.Observer>()));
			int viSlotIdx = observerInfoList.Count - 1;
			observerInfoList[viSlotIdx].observerList.Add(new PVPRoomHelper.ObserverInfo.Observer(pSeq, pNick, pDeco));
		}
		else
		{
			PVPRoomHelper.ObserverInfo currentInfo = observerInfoList[viObsIdx];

			int idx = -1;
			for (int vi = 0; vi < currentInfo.observerList.Count; vi++)
			{
				if (currentInfo.observerList[vi].userSeq == pSeq)
				{
					idx = vi;
					break;
				}
			}

			if (idx == -1)
			{
				PVPRoomHelper.ObserverInfo.Observer vorObeserver = new PVPRoomHelper.ObserverInfo.Observer(pSeq, pNick, pDeco);
				currentInfo.observerList.Add(vorObeserver);
			}
		}

		UpdateObserverUserList();
	}

	/// <summary>
	/// For a known slot, only the observer list reference is swapped and the group's other fields
	/// stay. For a new slot, the received object itself is stored.
	/// </summary>
	public override void OnReceiveObserverList(PVPRoomHelper.ObserverInfo pObserverInfo)
	{
		int viObsIdx = GetObserverSlotIdx(pObserverInfo.slot);
		if (viObsIdx == -1)
		{
			observerInfoList.Add(pObserverInfo);
		}
		else
		{
			observerInfoList[viObsIdx].observerList = pObserverInfo.observerList;
		}

		UpdateObserverUserList();
	}

	public override void OnReceiveObserverBan(long pSenderSeq, uint pObSlot, long pUserSeq)
	{
		// Bans are honored only when the sender is the current master; a missing master or any
		// other sender makes the call a no-op.
		BaseRoom.PlayerInfo pMaster = PVPRoomHelper.GetMasterPlayer<PVPRoom.PVP_PlayerInfo>(this.playerList);
		if (pMaster == null || pMaster.Seq != pSenderSeq)
			return;
		// A banned local user gets the alert and leaves the game room; the list is not rebuilt
		// because the screen is being left.
		if (pUserSeq == GameLib.NetManager.user.user_seq)
		{
			this.OnReceiveObserverAction();
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new UnityEngine.Vector2(700f, 500f), NetTable.GetSystemTxt("UDP_PVP_WASBANNED"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), this.OnBackCallBackFunc);
			return;
		}
		else
		{
			// A slot with no group is skipped, but the flat list below is still rebuilt.
			int viIdx = GetObserverSlotIdx(pObSlot);
			if (viIdx >= 0)
				observerInfoList[viIdx].observerList.RemoveAll(delegate (PVPRoomHelper.ObserverInfo.Observer x) { return x.userSeq == pUserSeq; });
		}

		UpdateObserverUserList();
	}

	/// <summary>
	/// The flat list follows group order and then insertion order inside each group. Duplicates
	/// across groups are kept as they are.
	/// </summary>
	private void UpdateObserverUserList(){
		observerUserList.Clear();

		for (int vi = 0; vi < observerInfoList.Count; vi++){
			observerUserList.AddRange(observerInfoList[vi].observerList);
		}
			
		bool isMyObserver = PVPRoomHelper.isMyObserverInfo(observerUserList);
		BaseRoom.PlayerInfo vpMyInfo = PVPRoomHelper.GetMyPlayerInfo<PVPRoom.PVP_PlayerInfo>(this.playerList);

		// The window-type check makes the switch to observer chat happen once, so later rebuilds
		// do not reset the chat or status UI.
		if (isMyObserver == true && UISceneController.Instance.chatRefer.GetWindowType() != ChatRefer.WINDOW_TYPE.OBSERVER_EXPAND){
			UISceneController.Instance.chatRefer.ExpandWindowType = ChatRefer.WINDOW_TYPE.OBSERVER_EXPAND;
			UISceneController.Instance.chatRefer.IsQuiet = false;

			bool isAlreadyPlay = (info.isAlreadyPlay == true);
			Avatar_UI.UpdateUI_UserElementEnforceClose(-1);
			// isMyObserver is true inside this block, so the silence flag passed here is always
			// false.
			Status_UI.UpdateUI_Silence(info.isQuiet && !isMyObserver);
			// A game already in play selects MIDDLE_ENTRY; otherwise the observer is shown as
			// RESERVE_PLAYER.
			Status_UI.UpdateUI_Observer(isMyObserver, isAlreadyPlay == true ? BaseRoom.ObserverActionMode.MIDDLE_ENTRY : BaseRoom.ObserverActionMode.RESERVE_PLAYER);
		}

		// The master flag needs the local player entry to exist with state MASTER; the count
		// covers all groups together.
		bool isMaster = (vpMyInfo != null && vpMyInfo.state == BaseRoom.UserState.MASTER);
		Status_UI.UpdateUI_ObserverList(isMaster, observerUserList.Count);
	}

	public override void OnUpdateBanUser(uint pBanSlot){
		// A banned slot is cleared the same way as an exit, with the banned flag set.
		DeleteUser(pBanSlot, true);
	}

	private void DeleteUser(uint pExitUser, bool pIsBanned){
		// An unknown slot is a no-op and leaves _isMemChange untouched.
		PVP_PlayerInfo vpExitUser = PVPRoomHelper.GetPlayerInfo<PVP_PlayerInfo>(playerList, pExitUser);
		if (vpExitUser == null)
			return;

		_isMemChange = true;

		if (vpExitUser.Seq == GameLib.NetManager.user.user_seq){
			// A banned local user only gets the alert and returns to the game room; the slot is
			// not cleared here.
			if (pIsBanned == true){
				OnReceiveObserverAction();

				UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new UnityEngine.Vector2(700f, 500f), NetTable.GetSystemTxt("UDP_PVP_WASBANNED"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), OnConfirmBackToGameRoom);
				return;
			}
		}

		// Slots are 1-based while UI indices are 0-based, e.g. slot 3 maps to index 2.
		int vidx		= ((int)vpExitUser.Slot - 1);
		Avatar_Ctrl.Update3D_LightSpot(vidx, vpExitUser.team, vpExitUser, false);
		Avatar_UI.UpdateUI_UserReady(vidx, BaseRoom.UserState.EMPTY);

		vpExitUser.DelAvatar();
		// The slot is refilled with an EMPTY placeholder with seq 0. Because it is removed and
		// then added, the placeholder moves to the end of playerList.
		PVP_PlayerInfo vpNew = new PVP_PlayerInfo(0, pExitUser, BaseRoom.UserState.EMPTY, BaseRoom.Team.NONE, BaseRoom.Chance.NONE, string.Empty);
		playerList.Remove(vpExitUser);
		playerList.Add(vpNew);
	}

	public override void OnShowInvitePeerPop(List<long> pInviteList){
		List<long> vlInviteList = new List<long>();
		// A null invite list becomes an empty one, so the friend query always gets a list.
		if (pInviteList != null){
			vlInviteList.AddRange(pInviteList);
		}
		
		GameLib.NetManager.FriendsInqueryInformation(vlInviteList, OnReqInviteList);
	}

	/// <summary>배틀파티에 필요한 친목회 정보</summary>
	public override void OnReceiveBattlePartyGroupInfo(PVPLobby_NetHandler.BattlePartyGroupInfo pInfo){
		Status_UI.UpdateUI_CrewInfo(pInfo);

		// The config popup is updated only if it is the current popup.
		PopPvpRoomConfig vpPop = SingletonWithMono<PopupManager>.Instance.GetCurrentPopup<PopPvpRoomConfig>();
		if (vpPop != null){
			vpPop.OnRecvClearInfo(pInfo);
		}
	}

	public override void OnResultCodyUpdateFromServer(int pCodySeq, PVPLobby_NetHandler.PVPCodyMount pResult){
		GameLib.NetData.Codi vTarget = null;
		// The first inventory entry whose slot equals pCodySeq is used; if none matches, vTarget
		// stays null.
		for (int vi = 0; vi < NetManager.invenCodies.Count; vi++){
			if (NetManager.invenCodies[vi].slot == pCodySeq){
				vTarget = NetManager.invenCodies[vi];
				break;
			}
		}

		// Without a local player entry, the server result is dropped.
		PVP_PlayerInfo vpOwnInfo = PVPRoomHelper.GetPlayerInfo<PVP_PlayerInfo>(this.playerList, GameLib.NetManager.user.user_seq, true);
		if (vpOwnInfo == null){
			return;
		}

		List<Costume> vlCostume = PVPRoomHelper.GetConvertCBase(vTarget, vpOwnInfo.vehicleId);
		// Picking the outfit already worn shows costum_already_select and sends nothing.
		bool isEqualCody = PVPRoomHelper.IsEqualCody(PVPRoomHelper.GetEquippedOwnCB(vpOwnInfo.GetAvatar().avatarBase), vlCostume);
		if (isEqualCody == true){
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new UnityEngine.Vector2(700f, 500f), NetTable.GetUITxt("costum_already_select"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
			return;
		}

		Extension.ListEvent(playerList, x => { });

		// The new outfit is sent in string form before the local change is queued; after queuing,
		// the avatar is resynced to its vehicle.
		OnSendIntervalMyCostume(vpOwnInfo, PVPRoomHelper.GetConvertCBToStr(vlCostume));

		AddPool_ChangePlayerCostume(true, vpOwnInfo, vlCostume, null);
		AvatarController vpAvatar = vpOwnInfo.GetAvatar();
		vpAvatar.avatarAnimator.SyncToVehicle();
	}

	public override void OnResultVehicleUpdateFromServer(string pVehicleId, PVPLobby_NetHandler.PVPVehicleWear pResult){
		PVP_PlayerInfo vpOwnInfo = PVPRoomHelper.GetPlayerInfo<PVP_PlayerInfo>(this.playerList, GameLib.NetManager.user.user_seq, true);
		if (vpOwnInfo == null){
			return;
		}

		List<Costume> vlCostume = null;
		bool isDuplicate = false;
		// With no pending outfit, the duplicate test uses vehicleId and the list is built from the
		// avatar's current costume.
		if (vpOwnInfo.updateCostume == null){
			isDuplicate = (vpOwnInfo.vehicleId.Equals(pVehicleId) == true);
			vlCostume = PVPRoomHelper.GetAddVehicle(vpOwnInfo.GetAvatar().avatarBase.costume, pVehicleId);
		}else{
			// A pending outfit is edited in place, so changes here also change
			// vpOwnInfo.updateCostume.
			vlCostume = vpOwnInfo.updateCostume;

			Costume vTarget = null;
			for (int vi = 0; vi < vlCostume.Count; vi++){
				// Only the first vehicle part is found and removed before the new id is added, so
				// the list keeps one vehicle entry from this step.
				if (vlCostume[vi].PARTS == UIHelper.PartsCostume.v){
					vTarget = vlCostume[vi];
					break;
				}
			}

			if (vTarget != null){
				isDuplicate = (vTarget.ID.Equals(pVehicleId) == true);
				vlCostume.Remove(vTarget);
			}

			CostumeBaseExtension.Add(vlCostume, pVehicleId);
		}

		// An empty vehicle id never raises the duplicate alert, so it always goes on to the
		// costume change.
		if (isDuplicate == true && string.IsNullOrEmpty(pVehicleId) == false){
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new UnityEngine.Vector2(700f, 500f), NetTable.GetUITxt("costum_already_select"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
			return;
		}

		Extension.ListEvent(playerList, x => { });

		AddPool_ChangePlayerCostume(true, vpOwnInfo, vlCostume, null);
		AvatarController vpAvatar = vpOwnInfo.GetAvatar();
		vpAvatar.avatarAnimator.SyncToVehicle();
	}

	public override void OnUpdateCostumeByP2P(uint pSlot, long pSeq, string pUpdateCostumeIDs){
		PVP_PlayerInfo vpOwnInfo = PVPRoomHelper.GetPlayerInfo<PVP_PlayerInfo>(this.playerList, GameLib.NetManager.user.user_seq, true);

		// The target must match both slot and seq.
		PVP_PlayerInfo vpTarget = PVPRoomHelper.GetPlayerInfo<PVP_PlayerInfo>(this.playerList, pSlot, true, pSeq);
		// Updates for a missing target or for the local player are ignored but still acknowledged
		// with the local slot and seq.
		if (vpTarget == null || vpTarget == vpOwnInfo){
			if (vpOwnInfo != null)
				pvpNet.RequestHideP2PCompleteCostume(vpOwnInfo.Slot, vpOwnInfo.Seq);
			return;
		}

		List<Costume> vlCostume = PVPRoomHelper.GeConvertStrToCB(pUpdateCostumeIDs);
		// A peer outfit identical to what the target already wears is acknowledged without queuing
		// a change.
		bool isEqual = PVPRoomHelper.IsEqualCody(PVPRoomHelper.GetEquippedOwnCB(vpTarget.GetAvatar().avatarBase), vlCostume);
		if (isEqual == true){
			if (vpOwnInfo != null)
				pvpNet.RequestHideP2PCompleteCostume(vpOwnInfo.Slot, vpOwnInfo.Seq);
			return;
		}

		if (vpOwnInfo != null){
			AddPool_ChangePlayerCostume(false, vpTarget, vlCostume, () => {
				AvatarController vpAvatar = vpOwnInfo.GetAvatar();
			});
		}else{
			AddPool_ChangePlayerCostume(false, vpTarget, vlCostume, null);
		}
	}

	public override void OnUpdateVehicleByP2P(uint pSlot, long pSeq, string pUpdateCostumeIDs){
		PVP_PlayerInfo vpOwnInfo = PVPRoomHelper.GetPlayerInfo<PVP_PlayerInfo>(this.playerList, GameLib.NetManager.user.user_seq, true);

		PVP_PlayerInfo vpTarget = PVPRoomHelper.GetPlayerInfo<PVP_PlayerInfo>(this.playerList, pSlot, true, pSeq);
		// Unlike the costume path, a missing or local target returns here with no acknowledgement.
		if (vpTarget == null || vpTarget == vpOwnInfo)
			return;

		// The target's current costume, with no vehicle id given, is the base, and the peer's
		// parts are appended to it.
		List<Costume> vlCostume = PVPRoomHelper.GetAddVehicle(vpTarget.GetAvatar().avatarBase.costume, null);
		vlCostume.AddRange(PVPRoomHelper.GeConvertStrToCB(pUpdateCostumeIDs));
		bool isEqual = PVPRoomHelper.IsEqualCody(PVPRoomHelper.GetEquippedOwnCB(vpTarget.GetAvatar().avatarBase), vlCostume);

		if (isEqual == true)
		{
			if (vpOwnInfo != null)
				pvpNet.RequestHideP2PCompleteCostume(vpOwnInfo.Slot, vpOwnInfo.Seq);
		}
		else
			AddPool_ChangePlayerCostume(false, vpTarget, vlCostume, null);
	}

	/// <summary>다른 유저의 효과 연출 정보 수신</summary>
	public override void OnReceiveSendEffectByP2P(long pSenderSeq, uint pTargetSlot){
		// The sender is found by seq and the target by slot; if either is missing, no effect is
		// shown.
		BaseRoom.PlayerInfo vpSender	= PVPRoomHelper.GetPlayerInfo<PVP_PlayerInfo>(this.playerList, pSenderSeq);
		BaseRoom.PlayerInfo vpTarget	= PVPRoomHelper.GetPlayerInfo<PVP_PlayerInfo>(this.playerList, pTargetSlot);
		if (vpSender == null || vpTarget == null)
			return;

		// A sender without an avatar plays the effect at couple level 0.
		int vi = 0;
		if (vpSender.GetAvatar() != null){
			vi = vpSender.GetAvatar().avatarBase.couple_lvl;
		}
		Avatar_UI.UpdateUI_SendEffect(vi, (int)vpSender.Slot, (int)vpTarget.Slot);
	}
}
