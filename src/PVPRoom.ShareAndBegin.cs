using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using GameLib;
using static GameLib.NetData;
using static GameLib.UIHelper;

public partial class PVPRoom : BaseRoom {
	[MethodImpl(MethodImplOptions.NoInlining)]
	/// <summary>
	/// 의상 공유가 완료된 경우
	/// </summary>
	/// <param name="pSlot">슬롯 번호</param>
	/// <param name="pSeq">유저 시퀀스</param>
	public override void OnCompleteShareCostume(uint pSlot, long pSeq) {
		PVP_PlayerInfo targetInfo = PVPRoomHelper.GetPlayerInfo(playerList, pSlot);

		// 의상 정보를 해당 유저와 비교하여 바꿔준다
		if (null != targetInfo) {
			// The flag only records that this slot's costume sharing finished. IsSyncComplete
			// waits on it for every occupied slot.
			targetInfo.isCodyChanged = true;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	/// <summary>
	/// 기여도 정보 공유 완료
	/// </summary>
	/// <param name="pSlot"></param>
	/// <param name="pChanceLevel"></param>
	public override void OnCompleteShareChanceLevel(uint pSlot, uint pChanceLevel)
	{
		PlayerInfo pInfo = PVPRoomHelper.GetPlayerInfo(playerList, pSlot);

		if (pInfo != null)
		{
			pInfo.chanceLevel = (Chance)pChanceLevel;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	/// <summary>
	/// 기여도 모두 정보 공유 완료
	/// </summary>
	/// <param name="pSenderSeq"></param>
	/// <param name="pTargetSeq"></param>
	/// <param name="pSlot"></param>
	/// <param name="pChanceLevel"></param>
	public override void OnCompleteShareChanceLevelList(long pSenderSeq, long pTargetSeq, string pSlot, string pChanceLevel)
	{
		PlayerInfo myPlayerInfo = PVPRoomHelper.GetMyPlayerInfo(playerList);
		PlayerInfo pSenderInfo = PVPRoomHelper.GetPlayerInfo(playerList, pSenderSeq);
		PlayerInfo pTargetInfo = PVPRoomHelper.GetPlayerInfo(playerList, pTargetSeq);

		// Only the player named as target applies the list. Other clients ignore it even though
		// they receive it.
		if (myPlayerInfo != null && pTargetInfo != null && myPlayerInfo.Seq == pTargetInfo.Seq) // 대상
		{
			string[] pSlotStrArray = pSlot.Split('|');
			string[] pChanceLevelStrArray = pChanceLevel.Split('|');

			// Slots and levels are matched by index from two '|'-separated strings. A level that
			// is missing or fails to parse becomes Chance.NONE instead of aborting the rest of the
			// list. A slot that fails to parse is not caught.
			for (int i = 0; i < pSlotStrArray.Length; ++i)
			{
				PlayerInfo _targetPlayerInfo = PVPRoomHelper.GetPlayerInfo(playerList, uint.Parse(pSlotStrArray[i]));
				if (_targetPlayerInfo != null)
				{
					try
					{
						_targetPlayerInfo.chanceLevel = (Chance)(int.Parse(pChanceLevelStrArray[i]));
					}
					catch (System.Exception)
					{
						_targetPlayerInfo.chanceLevel = Chance.NONE;
					}
				}
			}

			// 확인바로 전 기여도 정보를 알려준다
			if (pSenderInfo != null && pSenderInfo.Seq != myPlayerInfo.Seq)
			{
				pvpNet.RequestChanceLevel(myPlayerInfo.Slot, (uint)myPlayerInfo.chanceLevel);
			}
		}
	}


	[MethodImpl(MethodImplOptions.NoInlining)]
	/// <summary>
	/// 스테이지가 시작되는 경우
	/// </summary>
	/// <param name="pMusic">불러오는 음악명</param>
	/// <param name="pStageKey">불러오는 스테이지 키</param>
	/// <param name="pIsPlayer">플레이어 여부</param>
	/// <param name="pBeatupKey">비트업 게임일때만 사용하는 키</param>
	public override void OnCommonBegin(string pMusic, string pStageKey, bool pIsPlayer, byte[] pBeatupKey) {
		PvpMode modeType = (PvpMode)info.Mode;

		{
			FirebaseLogEvnet.Instance.FirebaseLogEvent("GAME_START", "GAME_START", info.GetMode.ToString());

			DynamicEnvironment.SyncPrevPvpMode = info.GetMode;

			// 팝업 및 방 정보 삭제
			UISceneController.Instance.HideAlert();

			// A new NetStageForm is created on every begin, so nothing from a previous match's
			// settings carries over.
			BaseStageForm<NetStageForm>.EnterTo				= new NetStageForm();
			BaseStageForm<NetStageForm>.EnterTo.musicID		= pMusic;

			List<NetPlayer> players				= new ();
			System.Net.IPEndPoint IPEndPoint	= new System.Net.IPEndPoint(System.Net.IPAddress.Parse("0.0.0.0"), 0);

			// 유저정보
			PlayerInfo userInfo = null;
			for (int i = 0; i < playerList.Count; i++) {

				userInfo		= playerList[i];

				// Only READY players and the room master take part in the match. Other slot states
				// are skipped.
				if (!userInfo.state.ContainEqualss(BaseRoom.UserState.READY, BaseRoom.UserState.MASTER)) {
					continue;
				}

				var userCharacter = userInfo.GetAvatar();
				if (userCharacter != null) {
					Avatar_Ctrl.Update3D_SetShow(userCharacter, (int)userInfo.Slot - 1, userInfo.state, userInfo);
					// 게임 씬으로 이동하게 된다면 부모를 null로 바꿔서 그 다음 씬에도 본체가 존재하도록 변경
					userCharacter.transform.SetParent(null);

					// 자신의 정보를 재생 모드로 변경 시키는데 장비가 들어가는 부분을 살짝 변경이 필요함
					userCharacter.ExitRoomMode();

					// 본체를 옮긴다 다른 씬으로 갈 예정이므로
					GameObject.DontDestroyOnLoad(userCharacter.gameObject);
				}

				NET_PLAYER_GROUP group = NET_PLAYER_GROUP.NONE;

				// Club and battle-party modes leave every player in group NONE. Other modes use
				// team - 1 in team play and slot - 1 otherwise. For example, slot 3 in solo play
				// gives group 2.
				if (!modeType.ContainEqualss(UIHelper.PvpMode.CLUB,
					UIHelper.PvpMode.BATTLE_PARTY, UIHelper.PvpMode.FAM_BATTLE_PARTY, UIHelper.PvpMode.COUPLE_BATTLE_PARTY))
				{
					group = (NET_PLAYER_GROUP)(info.teamMode == PVPLobby_NetHandler.PVPDataRoom.TeamMode.TEAM ? (int)userInfo.team - 1 : (int)userInfo.Slot - 1);
				}

				players.Add(new NetPlayer(userInfo.Seq, userCharacter, IPEndPoint, (int)userInfo.Slot, userInfo.state == BaseRoom.UserState.MASTER, (int)userInfo.chanceLevel, group));
			}

			//옵저버 유저 리스트 전달
			for(int i = 0 ; observerUserList.Count > i; ++i)
			{
				// Observers are added with no avatar, slot -1, not master, and their nickname
				// instead of a chance level.
				players.Add(new NetPlayer(observerUserList[i].userSeq, null, IPEndPoint, -1, false, observerUserList[i].nick, true));
			}

			{
				switch (modeType) {
					case PvpMode.COUPLE:				BaseStageForm<NetStageForm>.EnterTo.stageMode = NetStageForm.STAGE_MODE.COUPLE;					break;
					case PvpMode.BUBBLE:
					case PvpMode.CLASSIC:
					// BUBBLE, CLASSIC and any unlisted mode share this branch. Only CLASSIC sets
					// the classic rule. The stage mode is 1 for team play and 0 otherwise.
					default:							BaseStageForm<NetStageForm>.EnterTo.isClassicRule	= modeType == PvpMode.CLASSIC;
														BaseStageForm<NetStageForm>.EnterTo.stageMode = (NetStageForm.STAGE_MODE)(info.teamMode == PVPLobby_NetHandler.PVPDataRoom.TeamMode.TEAM ? 1 : 0);			break;
					case PvpMode.CLUB:					BaseStageForm<NetStageForm>.EnterTo.stageMode = NetStageForm.STAGE_MODE.CLUB;					break;
					case PvpMode.BATTLE_PARTY:			BaseStageForm<NetStageForm>.EnterTo.stageMode = NetStageForm.STAGE_MODE.BATTLE_PARTY;			break;
					case PvpMode.FAM_BATTLE_PARTY:		BaseStageForm<NetStageForm>.EnterTo.stageMode = NetStageForm.STAGE_MODE.FAM_BATTLE_PARTY;		break;
					case PvpMode.COUPLE_BATTLE_PARTY:	BaseStageForm<NetStageForm>.EnterTo.stageMode = NetStageForm.STAGE_MODE.COUPLE_BATTLE_PARTY;	break;
					case PvpMode.BEATUP:				BaseStageForm<NetStageForm>.EnterTo.stageMode = (NetStageForm.STAGE_MODE)(info.teamMode == PVPLobby_NetHandler.PVPDataRoom.TeamMode.TEAM ? 1 : 0);			break;
					case PvpMode.WEDDING: {
						// Only playing users in wedding and love-party rooms flag the bag for
						// refresh. Observers do not.
						if (pIsPlayer) {
							NetManager.IsNeedBagRefresh = true;
						}
						BaseStageForm<NetStageForm>.EnterTo.stageMode = NetStageForm.STAGE_MODE.WEDDING;
						break;
					}
					case PvpMode.LOVE_PARTY: {
						if (pIsPlayer) {
							NetManager.IsNeedBagRefresh = true;
						}
						BaseStageForm<NetStageForm>.EnterTo.stageMode = NetStageForm.STAGE_MODE.LOVE_PARTY;
						break;
					}
				}
				BaseStageForm<NetStageForm>.EnterTo.isAutoKeyNote	= _userAuto;
				BaseStageForm<NetStageForm>.EnterTo.beatupKey		= pBeatupKey;
			}

			// An empty stage key falls back to stage_01_01. Phase 0 is turned into mode level 22.
			BaseStageForm<NetStageForm>.EnterTo.stageKey		= string.IsNullOrEmpty(pStageKey) ? "stage_01_01" : pStageKey;
			BaseStageForm<NetStageForm>.EnterTo.modeLevel		= info.Phase == 0 ? 22 : (int)info.Phase;
			BaseStageForm<NetStageForm>.EnterTo.difficultyLevel	= 2;
			BaseStageForm<NetStageForm>.EnterTo.rankPT			= _useStemina ? 1 : 0;
			BaseStageForm<NetStageForm>.EnterTo.musicStationControlMode = info.Mode == 3 ? MUSICSTATION_CONTROLL_MODE.BUBBLE : info.Mode == 10 ? MUSICSTATION_CONTROLL_MODE.BEATUP : MUSICSTATION_CONTROLL_MODE.STANDARD;
			BaseStageForm<NetStageForm>.EnterTo.players			= players;
			BaseStageForm<NetStageForm>.EnterTo.isObserverMode = info.Status == PVPLobby_NetHandler.PVPResult.OBSERVER;
			// Only players set the observer permission. For observers the stage form keeps its
			// default value.
			if(pIsPlayer)
				BaseStageForm<NetStageForm>.EnterTo.isAllowObserver = info.observerMode == PVPLobby_NetHandler.PVPDataRoom.ObserverMode.NOT_ALLOW ? false : true; 
			BaseStageForm<NetStageForm>.EnterTo.isGradeOff		= info.isGradeOff;
			BaseStageForm<NetStageForm>.EnterTo.hasFreepass		= info.hasFreepass;

			// The scene change is skipped when PVPCombineStage is already the pending scene, so a
			// second begin message does not reload it.
			if (UISceneController.Instance.MoveToScne != UISceneController.Scene.PVPCombineStage) {
				DynamicEnvironment.CurQualityMode = UIHelper.QualityMode.PVP;
				UISceneController.Instance.chatRefer.AllClosePopup();
				UISceneController.Instance.ChangeScene(UISceneController.Scene.PVPCombineStage, true);
				UISceneController.Instance.HideAlert();
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	/// <summary>
	/// 비트업 유저 시작
	/// </summary>
	/// <param name="pMusic">진행하는곡명</param>
	/// <param name="pStageKey">비트업 스테이지 키</param>
	public override void OnBeginPVPGame(string pMusic, string pStageKey) {
		// Non-beatup starts pass a 6-byte zeroed key, the same shape used for beatup games.
		OnBeginPVPBeatupGame(pMusic, pStageKey, new byte[6]);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void OnBeginPVPBeatupGame(string pMusic, string pStageKey, byte[] pBeatupKey) {
		bool isDisconReady;
		string						strSystemString	= PVPRoomHelper.GetBeginErrorMsg(info, playerList, out isDisconReady);

		// 시작 불가한 상황인 경우
		if (!string.IsNullOrEmpty(strSystemString)) {
			// When start is refused, both locks are released so the room stays usable, and the
			// reason is shown in a dialog.
			_systemLock				= false;
			_OneGameStartSetting	= false;
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
				new Vector2(700, 500), strSystemString), null);
		} else{
			// The lock is set before building the match so room actions are blocked during the
			// transition.
			_systemLock = true;
			OnCommonBegin(pMusic, pStageKey, pIsPlayer: true, pBeatupKey);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnReceiveObserverAction() {
		// Clears the pending observer request, hides the loader and stops the retry coroutine
		// before the observer enters the match.
		_reqObserverAction = false;

		if (UISceneController.Isable()) {
			UISceneController.Instance.UDPLoader(false);
		}

		StopCoroutine("OnReqObserverAction");
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void OnBeginObserverUser(string pMusic, string pStageKey){
		OnReceiveObserverAction();
		OnCommonBegin(pMusic, pStageKey, pIsPlayer: false, new byte[6]);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private IEnumerator OnSendIntervalSync() {
		while (true) {
			_systemLock	= true;
			_isMemChange = false;
			OnSendSyncStatus();

			// SYNC_TIME으로 초기화 된 뒤 줄어들지 않았다면 대기한다.
			if (_remainSyncTime == pvpNet.remainTime) {
				yield return null;
				continue;
			}

			break;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	/// <summary>
	/// Sync를 맞추어 보라는 명령이 떨어졌다. 
	/// </summary>
	/// <param name="pRemainTime"></param>
	public override void OnBeginAllSync(int pRemainTime) {
		_systemLock	= true;
		_isMemChange = false;
		OnSendSyncStatus();

		// A repeat of the same remaining time only resends this client's status. The start sound
		// and the chat countdown message are not repeated.
		if (_remainSyncTime == pRemainTime) {
			return;
		}

		if (!SingletonWithMono<SoundManager>.Instance.IsPlayingSfx(SoundManager.SfxName.gameroom_start)) {
			SingletonWithMono<SoundManager>.Instance.PlaySfx(SoundManager.SfxName.gameroom_start, 0);
		}
		_remainSyncTime	= pRemainTime;
		
	
		// SYNC_TIME marks the first tick and shows the ready message. Later positive values show
		// the countdown, and zero or below shows the start message and clamps the stored time to
		// 0.
		if (_remainSyncTime == SYNC_TIME) {
			var text				= GameLib.NetTable.GetUITxt("chatting_room_ready");
			UISceneController.Instance.chatRefer.AddNotifyMsg(text, false);
		} else if (_remainSyncTime > 0) {
			string msg		= string.Format(GameLib.NetTable.GetUITxt("chatting_room_count"), _remainSyncTime);
			UISceneController.Instance.chatRefer.AddNotifyMsg(msg, false);
		} else {
			string msg		= GameLib.NetTable.GetUITxt("chatting_room_start");
			UISceneController.Instance.chatRefer.AddNotifyMsg(msg, false);
			_remainSyncTime = 0;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnSendSyncStatus() {
		// 옵저버는 싱크 상태를 보내지 않는다
		if (info.Status == PVPLobby_NetHandler.PVPResult.OBSERVER) {
			return;
		}

		// 메모리에 자신의 정보가 있는지 점검한다
		PlayerInfo pUserInfo		= PVPRoomHelper.GetMyPlayerInfo(playerList);

		if (pUserInfo != null) {
			// Without a loaded avatar this client reports CANCLE at once and skips the ready
			// request. The avatar is needed for the match.
			if (pUserInfo.GetAvatar() == null) {
				// 정보가 담겨 있지 않는다면 결과를 취소로 처리한다
				pvpNet.ResponseSync(pUserInfo.Slot, pUserInfo.Seq, PVPLobby_NetHandler.PVPSYNC.CANCLE);
				return;
			}

			// An idle player is marked ready before reporting, so a sync round also readies
			// players who had not pressed ready.
			if (pUserInfo.state == BaseRoom.UserState.IDLE) {
				
				pvpNet.RequestSlotReady(true);
			}

			PVPLobby_NetHandler.PVPSYNC pSyncResult = IsSyncComplete() ? PVPLobby_NetHandler.PVPSYNC.COMPLETE : PVPLobby_NetHandler.PVPSYNC.CANCLE;

			// 기본 정보는 가지고 있는경우 점검용 정보 발송
			pvpNet.ResponseSync(pUserInfo.Slot, pUserInfo.Seq, pSyncResult);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	/// <summary>
	/// 싱크 맞추기에 대한 응답이 왔을 경우
	/// </summary>
	/// <param name="pSlot">슬롯번호</param>
	/// <param name="pSeq">유저 시퀀스번호</param>
	/// <param name="pResult">싱크 완료 여부</param>
	public override void OnUpdateSyncStatus(uint pSlot, long pSeq, PVPLobby_NetHandler.PVPSYNC pResult) {
		PlayerInfo pUserInfo		= PVPRoomHelper.GetPlayerInfo(playerList, pSlot, true, pSeq);

		if (pUserInfo != null) {
			pUserInfo.syncResult	= pResult;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void UpdateGradeOnOffUI(int pIsUse) {
		Status_UI.UpdateGradeOnOffUI(pIsUse);   //독립 UI이니까 이렇게 하자.
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	/// <summary>
	/// 유저가 캐릭터 정보 바꼈음을 선언하는 부분.
	/// </summary>
	/// <param name="pUserInfo"></param>
	/// <param name="pUpdateCostumeIDs"></param>
	private void OnSendIntervalMyCostume(PlayerInfo pUserInfo, string pUpdateCostumeIDs) {
		MarkCodyChangedOwner((PVP_PlayerInfo)pUserInfo);
		var isAllAdjustPlayer = CheckAllAdjustPlayer();

		if (isAllAdjustPlayer && observerInfoList.Count == 0) return;

		pvpNet.RequestHideP2PUpdateCostume(pUserInfo.Slot, pUserInfo.Seq, pUpdateCostumeIDs);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	/// <summary>
	/// 캐릭터 코스튬을 key 조합으로 변경한다
	/// </summary>
	/// <param name="pCostumes"></param>
	private void AddPool_ChangePlayerCostume(bool pIsSelf, PVP_PlayerInfo pUserInfo, List<Costume> pUpdateCostume, System.Action pComplete = null) {
		// The newest costume list always replaces the stored one, even when the player is already
		// queued. A queued player is therefore swapped once, using the latest request.
		pUserInfo.updateCostume = pUpdateCostume;

		// 이미 대기열에 있다면 추가하지 않는다.
		if (changeCpstumePool.Contains(pUserInfo) == true) return;

		changeCpstumePool.Add(pUserInfo);

		// 풀만 변경하고 코루틴이 이미 동작하고 있다면 별도로 호출하지 않는다.
		if (isChangeCostume) return;

		isChangeCostume = true;
		StartCoroutine("OnChangePlayerCostumeLoop");
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	/// <summary>
	/// 캐릭터 의상 변경 풀에서 캐릭터 코스튬을 꺼내면서 최적화 처리를 한다
	/// </summary>
	/// <returns></returns>
	private IEnumerator OnChangePlayerCostumeLoop() {
		this.isChangeCostume			= true;
		_systemLock = true;
		// The queue is drained one entry at a time, and the entry is removed only after its swap
		// coroutine finishes. Players added during a swap are therefore picked up by this same
		// loop.
		while (changeCpstumePool.Count > 0) {
			PVP_PlayerInfo	pUserInfo			= changeCpstumePool[0];

			// 1/30초의 1번 만큼 Yield
			System.DateTime prevTime = System.DateTime.Now;
			// Waits at least 25 ms of wall-clock time, yielding one frame per check, before each
			// costume swap, so swaps for several players are spread across frames instead of
			// landing in one frame.
			while (prevTime.AddMilliseconds(25) > System.DateTime.Now) {
				yield return null;
			}

			yield return StartCoroutine(OnChangePlayerCostume(GameLib.NetManager.user.user_seq == pUserInfo.Seq, pUserInfo));
			// Removal happens after the swap. While a swap is running, Contains in
			// AddPool_ChangePlayerCostume still finds this player, so a newer updateCostume is
			// stored but no second entry is queued.
			changeCpstumePool.Remove(pUserInfo);
		}

		// Both flags are cleared only when the queue is empty, so _systemLock covers the whole
		// batch of swaps.
		isChangeCostume					= false;
		_systemLock = false;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	/// <summary>
	/// 캐릭터 코스튬을 변경 처리한다
	/// </summary>
	private IEnumerator OnChangePlayerCostume(bool pIsSelf, PVP_PlayerInfo pUserInfo) {
		// ---- 코스튬 처리 시작
		// The curtain covers the avatar while its costumes are swapped; the entry leaves the
		// pool and its costume list is dropped once the swap is done.
		yield return StartCoroutine(ChangeCostumeProcess(pIsSelf, pUserInfo));
		// ---- 코스튬 처리 끝
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void RefreshALLCostumes(uint pSlot, long pUserSeq, List<Costume> pCostumes) {
		PlayerInfo pUserInfo		= PVPRoomHelper.GetPlayerInfo(playerList, pSlot, true, pUserSeq);

		if (pUserInfo != null) {
			// The costume inventory is emptied first, so the avatar ends up wearing exactly the
			// non-null entries of pCostumes.
			pUserInfo.GetAvatar().avatarBase.costumeInv.list.Clear();
			// 코스튬 리스트를 출력
			for (int ix = 0; ix < pCostumes.Count; ++ix) {
				if (pCostumes[ix] != null) {
					pUserInfo.GetAvatar().Equip(pCostumes[ix]);
				}
			}
			pUserInfo.GetAvatar().SyncToAvatar();
		}
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	/// <summary>
	/// 방에 참여하고 있는 유저 모두 동기화가 맞는지 체크
	/// </summary>
	private bool IsSyncComplete() {
		// EMPTY and LOCK slots are ignored. Every other slot must have finished sharing its
		// costume, or the result is false. A room with no occupied slots counts as complete.
		bool ret = true;
		for (int ix = 0; ix < playerList.Count; ++ix) {
			if (PVPRoomHelper.CheckPlayerAvatarinfoState(playerList[ix],
				BaseRoom.UserState.EMPTY, BaseRoom.UserState.LOCK) == false) {
				if (playerList[ix].isCodyChanged == false) {
					return false;
				}
			}
		}
		return ret;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	/// <summary>
	/// sender 기여도 정보 공유 요청
	/// </summary>
	/// <param name="senderSeq"></param>
	/// <param name="targetSeq"></param>
	private void SendChanceLevelInfo(long pSenderSeq, long pTargetSeq)
	{
		StringBuilder strSlot = new StringBuilder();
		StringBuilder strChanceLevel = new StringBuilder();

		for (int i = 0; i < playerList.Count; ++i)
		{
			if (PVPRoomHelper.CheckPlayerAvatarinfoState(playerList[i],
				BaseRoom.UserState.EMPTY, BaseRoom.UserState.LOCK) == false)
			{
				strSlot.AppendFormat("{0}|", playerList[i].Slot);
				strChanceLevel.AppendFormat("{0}|", (uint)playerList[i].chanceLevel);
			}
		}
		// Nothing is sent when every slot is EMPTY or LOCK. The trailing '|' is trimmed so both
		// strings split into the same number of entries.
		if(strSlot.Length > 0)
		{
			pvpNet.RequestChanceLevelList(pSenderSeq, pTargetSeq, strSlot.ToString().TrimEnd('|'), strChanceLevel.ToString().TrimEnd('|'));
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static void OnAlertOpenReview(AlertBox.UserSelect pUserInput) {
		// The review popup is not opened when DynamicEnvironment.IsClearWp is set.
		if (DynamicEnvironment.IsClearWp) return;

		SingletonWithMono<NPluginController>.Instance.OpenReviewPopup();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	/// <summary>
	/// 초대 무시 요청 전송
	/// </summary>
	/// <param name="arg">0: 보낸 사람 seq</param>
	private void SendHideInvitePeer(object[] arg) {
		// arg[0] must hold a boxed long with the sender's seq. Any other type makes the cast
		// throw.
		pvpNet.RequestHideInvitePeer((long)arg[0], 1);
	}
}
