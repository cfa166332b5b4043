/*
 * Sets up the PVP room's status and avatar panels and turns their button events into room
 * requests. OnAvatarSetting is a coroutine. It first initialises the panels and hands them lambdas
 * that read playerList, observerUserList and info at call time. It then waits until the network
 * and room data are ready before it refreshes energy, asks for chance levels, starts the
 * couple-mission check and fills the curtain pool once. The small handlers further down turn
 * popup, alert and selection results into pvpNet requests, some showing the UDP loader first.
 * PVP_PlayerInfo adds costume-change fields to PlayerInfo.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using GameLib;
using static GameLib.NetData;

public partial class PVPRoom : BaseRoom
{
	#region PVP_PlayerInfo
	// 플레이어 데이터는 PVPRoomHelper에 Class나 Interface를 통해서 사용하도록 바꾸는게 가장 효율적이겠지만 방대한 수정에 대한 문제가 있어서 추가된것만 한다.
	public class PVP_PlayerInfo : PlayerInfo
	{
		public bool					isCodyChanged;
		public List<Costume>	updateCostume;

		/// <summary>
		/// Forwards every argument to PlayerInfo and adds no setup of its own, so isCodyChanged
		/// starts false and updateCostume starts null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public PVP_PlayerInfo(long pSeq, uint pSlot, UserState pState, Team pTeam, Chance pChanceLevel = Chance.NONE, string pVehicleID = "")
			:base(pSeq, pSlot, pState, pTeam, pChanceLevel, pVehicleID)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
		{
			// Only the six base fields are printed; isCodyChanged and updateCostume are left out
			// of the text.
			return string.Format("Seq = {0}  Slot = {1}  state = {2}  team = {3}  chanceLevel = {4}  vehicleId = {5}",
				this.Seq,
				this.Slot,
				this.state,
				this.team,
				this.chanceLevel,
				this.vehicleId);
		}
	}
	#endregion

	#region Coroutines
	[MethodImpl(MethodImplOptions.NoInlining)]
    private IEnumerator OnAvatarSetting()
	{
		this.Status_UI.Init();
		this.Avatar_UI.Init();
		this.Avatar_Ctrl.Init();
		this.Status_UI.SetPreventTopPanel(false);

		// The panels get lambdas instead of the lists themselves, so they read whatever
		// playerList, observerUserList and info hold when they are called, even if those fields
		// are reassigned later.
		this.Status_UI.GetPlayers = () => this.playerList;
		this.Status_UI.GetObservers = () => this.observerUserList;
		this.Avatar_UI.GetPlayers = () => this.playerList;
	    this.Avatar_Ctrl.GetPlayers = () => this.playerList;
		this.Status_UI.GetRoomInfo = () => this.info;
		this.Status_UI.onValidFun = IsAbleFun;
		this.Status_UI.onValidBundleFun = IsCorrectVersion;

		this.Status_UI.onTeamBlue = () => ReqSetTeam(Team.BLUE);					// 팀설정
		this.Status_UI.onTeamRed = () => ReqSetTeam(Team.RED);							// 팀설정
		this.Status_UI.onTeamGreen = () => ReqSetTeam(Team.GREEN);					// 팀설정
		this.Status_UI.onConfigFun = ReqSetConfig;		// 설정 요청
		this.Status_UI.onInviteFun = () => { OnReqInviteList(1); };						// 초대 요청
		this.Status_UI.onCodyFun = ReqCody;				// 코디 변경
		this.Status_UI.onReadyFun = ReqSetReady;										// 준비 요청
		this.Status_UI.onBeginFun = ReqSetBegin;										// 게임 시작 요청
		this.Status_UI.onBTGroupFun = ReqBTGroupInfo;									// 배틀 그룹 정보 요청
		this.Status_UI.onChanceFun = ReqSetChance;
		this.Status_UI.onVehicleFun = OpenVehicleSelect;								// 차량 변경 요청

		// Wedding and love-party rooms only show a notice and return without toggling. When energy
		// use is being turned on and the energy is below Min_en(), the alert is shown and the
		// toggle is skipped. Otherwise the ranking message is shown, and the toggle goes ahead
		// without waiting for the dialog's answer.
		this.Status_UI.onUseEnFun = delegate
									{
                                        if (IsThisMode (UIHelper.PvpMode.WEDDING))
										{
											UISceneController.Instance.AlertBox (new AlertBox.AlertParam (AlertBox.AlertType.CONFIRM, new UnityEngine.Vector2(700f, 400f), NetTable.GetUITxt ("pvp_gameroom_weddingparty_bp_btn"),
											                                                              32, "message_btn_confirm", "message_btn_cancel"));
                                            return; 
										}

										if (IsThisMode (UIHelper.PvpMode.LOVE_PARTY))
										{
											UISceneController.Instance.AlertBox (new AlertBox.AlertParam (AlertBox.AlertType.CONFIRM, new UnityEngine.Vector2(700f, 400f), NetTable.GetUITxt ("pvp_gameroom_loveparty_bp_btn"),
											                                                              32, "message_btn_confirm", "message_btn_cancel"));
                                            return;
										}
										
										if (_useStemina == false)
                                        {
                                            if (NetManager.energyStatus.energy < Min_en ())
                                            {
                                                UISceneController.Instance.AlertBox (new AlertBox.AlertParam (AlertBox.AlertType.CONFIRM, new UnityEngine.Vector2(700f, 400f), NetTable.GetUITxt ("ranking_gameroom_bp_not_available"),
                                                                                                              32, "message_btn_confirm", "message_btn_cancel"));
                                                return;
                                            }

                                            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new UnityEngine.Vector2(900f, 580f), NetTable.GetUITxt(GetRankingGameRoomMessage()), 32, "message_btn_confirm", "message_btn_cancel"));
                                        }

										_useStemina = !_useStemina;
										// The new flag is also written to
										// GameConfiguration.IsUseEN, which the energy refresh
										// check after the wait loop reads.
										GameConfiguration.Instance.IsUseEN = _useStemina;
										this.Status_UI.UpdateENUI(_useStemina, info.teamMode == PVPLobby_NetHandler.PVPDataRoom.TeamMode.BATTLE_PARTY);

										// The notice appears only when energy use has just been
										// switched off; the first argument tells the panel whether
										// this is a battle-party room.
										if (false == _useStemina)
											this.Status_UI.ShowNoticeMsg(info.teamMode == PVPLobby_NetHandler.PVPDataRoom.TeamMode.BATTLE_PARTY, NetTable.GetUITxt(GetBattlePartyNotiMessage()));
									};

		this.Status_UI.onGradeOnOffFun = () =>											// 아바타 매칭기능 On/Off
									{
										// Battle-party and FAM battle-party rooms always force
										// grade matching off (_gradeOff = 1) and send that to the
										// server, whoever pressed the button.
										if (info.teamMode == PVPLobby_NetHandler.PVPDataRoom.TeamMode.BATTLE_PARTY || IsThisMode (UIHelper.PvpMode.FAM_BATTLE_PARTY))
										{
											UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new UnityEngine.Vector2(700f, 400f), NetTable.GetUITxt("item_gameroom_grade_lack"), 32, "message_btn_confirm", "message_btn_cancel"));
											this._gradeOff = 1;
											this.pvpNet.RequestToggleGrade(false);
											return;
										}

										PlayerInfo playerInfo = PVPRoomHelper.GetMyPlayerInfo<PVPRoom.PVP_PlayerInfo>(playerList);

										// Only the room master may toggle the grade. A value of 2
										// locks it, so nothing happens.
										if (playerInfo == null || playerInfo.state != UserState.MASTER || _gradeOff == 2)
											return;

										// Flips between 0 and 1: 0 becomes 1 (off), and 1 becomes
										// 0 (on, which also shows the notice). RequestToggleGrade
										// then gets true only for 0.
										_gradeOff = (_gradeOff + 1) % 2;

										if (_gradeOff == 0)
											UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new UnityEngine.Vector2(700f, 400f), NetTable.GetUITxt("item_grade_onoff"), 32, "message_btn_confirm", "message_btn_cancel"));

										this.Status_UI.UpdateGradeOnOffUI(_gradeOff);

										this.pvpNet.RequestToggleGrade(_gradeOff == 0);
									};

        this.Status_UI.onUseAutoFun = () =>
                        {
                            // With no auto time left (zero or less), auto is forced off instead of
                            // flipped, so the button can never turn it on.
                            if (NetManager.UseableAutoTime <= 0)
                            {
                                _userAuto = false;
                                this.Status_UI.UpdateAutoUI(_userAuto, NetManager.UseableAutoTime);
                            }
                            else
                            {
                                _userAuto = !_userAuto;
                                this.Status_UI.UpdateAutoUI(_userAuto, NetManager.UseableAutoTime);
                            }
                            
                        };
		this.Status_UI.onObserverFunc = OnObserverAction;								// 옵저버 On/Off

		// These room flags are reset on every setup run, before the wait loop, so stale values
		// from an earlier room do not carry over.
		this._masterFire = false;
		this._quietPlayerFire = false;
		this._quietPlayerAutoReady = ConfigState.NONE;
		this._lockDownDisplay = LockDownState.NONE;

		// Auto starts switched on when the player still has auto time left.
		if (NetManager.UseableAutoTime > 0)
		{
			_userAuto = true;

			this.Status_UI.UpdateAutoUI(_userAuto, NetManager.UseableAutoTime);
		}

		_OneGameStartSetting = false;

		this.Avatar_UI.onValidFun = IsAbleFun;											// 유저 행동 검증
		this.Avatar_UI.onSlotLockFun = ReqSetLockSlot;									// 유저 슬롯 잠금 설정
		this.Avatar_UI.onOpenElmentFun = OpenElementUI;									// 유저 속성 선택 요청
		this.Avatar_UI.onUserAddFun = ReqSetAddUser;									// 유저 추가하기 요청
		this.Avatar_UI.onUserKickFun = ReqSetKickUser;									// 유저 추방하기 요청
		this.Avatar_UI.onWeddingEffectFun = ReqSendEffect;								// 결혼파티 효과 요청
		this.Avatar_UI.onMasterMandateFun = ReqSendMasterChange;						// 장 위임 요청
		this.Avatar_UI.onOpenDetailFun = OpenDetailPop;									// 디테일보기 요청

		// Waits one frame at a time until the net handler exists, the UDP state has stopped
		// changing and the room has a sequence of at least 1. Everything below needs that server
		// data.
		while (pvpNet.Handler == null ||
			NetUDPController.Instance.isStateChanged ||
			info.Seq < 1)
            yield return WaitSecond.EndOfFrame;

		CalcEnergyStatus();

		// The background energy refresh runs only when a net stage entry target is set and either
		// energy is not full or energy use is on. On success it refreshes the profile and
		// recomputes the energy status; any error code is ignored.
		if (BaseStageForm<NetStageForm>.EnterTo!=null )
		{
			if(NetManager.energyStatus.IsFull==false || GameConfiguration.Instance.IsUseEN)
                  NetManager.EnergyRefreshBackground(pResult =>
                  {
                      if (pResult != NetManager.ErrorCode.SUCCESS)
                          return;

                      CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE, new object[0]);
                      this.CalcEnergyStatus();
                  });
		}

		PlayerInfo userInfo = PVPRoomHelper.GetMyPlayerInfo<PVPRoom.PVP_PlayerInfo>(playerList);
		
		if (userInfo != null)
		{
			// For each occupied slot (EMPTY and LOCK are skipped), a chance-level list is
			// requested, sending our own seq and slot, the target's seq and the current level as
			// text.
			if (DynamicEnvironment.ChanceLevel != 0)
			{
				for (int i = 0; i < playerList.Count; i++)
				{
					if (PVPRoomHelper.CheckPlayerinfoState(playerList[i], UserState.EMPTY, UserState.LOCK))						continue;
					pvpNet.RequestChanceLevelList(userInfo.Seq, playerList[i].Seq, userInfo.Slot.ToString(), DynamicEnvironment.ChanceLevel.ToString());
				}
			}
		}

		// Started by name, so it can be stopped with StopCoroutine using the same string.
		StartCoroutine("UpdateCoupleMission");

		var mode = info.GetMode;
		FirebaseLogEvnet.Instance.FirebaseLogEvent("VISIT", "GAMEMODE", mode.ToString());

		// isCreatePool keeps the curtain pool from being filled twice. Six curtains are created,
		// one per frame because of the yield, and stored under the prefab's name.
		if (!isCreatePool)
		{
			isCreatePool = true;

			PoolManager pool = SingletonWithMono<PoolManager>.Instance;

	        for (int i = 0; i < 6; ++i)
			{
		        yield return null;

				GameObject goCurtain = ResourceManager.Instantiate(this.pref_Curtain, null);
				pool.AddObject(this.pref_Curtain.name, goCurtain.GetComponent<Curtain>());
			}
		}
	}

	/// <summary>
	/// Runs only in wedding or love-party rooms and only when our own player entry exists. It polls
	/// every 0.5 s until the avatar is loaded, so it keeps waiting as long as the avatar stays
	/// null. It then shows the couple level and the free-pass state.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
    private IEnumerator UpdateCoupleMission()
	{
		bool isCoupleMode = IsThisMode(UIHelper.PvpMode.WEDDING) || IsThisMode(UIHelper.PvpMode.LOVE_PARTY);

		if (isCoupleMode == false)
			yield break;

		PlayerInfo myInfo = PVPRoomHelper.GetMyPlayerInfo<PVPRoom.PVP_PlayerInfo>(playerList);

		if (myInfo == null)
			yield break;

		while (myInfo.GetAvatar() == null)
			yield return WaitSecond.Get(0.5f);

		int coupleLevel = myInfo.GetAvatar().avatarBase.couple_lvl;
		this.Status_UI.UpdateCoupleMission(coupleLevel, isCoupleMode, info.hasFreepass);
	}
	#endregion

	#region ETC Function

	/// <summary>
	/// Takes the avatar away from one player entry; it uses no room state.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
    static void DelObject(PVPRoom.PVP_PlayerInfo info)
	{
		info.DelAvatar();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
    private void HideObserver(object[] args)
	{
		// In observer mode 0, a notice is shown and no hide request is sent.
		if (info.observerMode == 0)
		{
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new UnityEngine.Vector2(700f, 400f), NetTable.GetUITxt("watch_onlyfam"), 32, "message_btn_confirm", "message_btn_cancel"));
			return;
		}

		// args[0] must be a boxed long; any other type makes the unboxing cast throw
		// InvalidCastException.
		this.pvpNet.RequestHideInvitePeer((long)args[0], 2);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
    private void KickObserver(object[] args)
	{
		// Same argument rule as HideObserver: args[0] has to be a boxed long.
		this.pvpNet.RequestHideObserverBan((long)args[0]);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
    private void OnCouple(object[] arg)
	{
		// Started by name, like UpdateCoupleMission.
		StartCoroutine("OnWaitUpdateCoupleSeq");	// response '19020' packet
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSelectVehicle(string pVehicleId)
	{
		// The loader is shown before the request goes out, and only the vehicle id is sent.
		UISceneController.Instance.UDPLoader(true);

		pvpNet.RequestWearVehicle(pVehicleId);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSelectCody(Codi pResult)
	{
		UISceneController.Instance.UDPLoader(true);

		// Only the slot of the chosen Codi is sent; the rest of the result is not used.
		pvpNet.RequestCodyChange(pResult.slot);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
    private void OnCheckStartGame(AlertBox.UserSelect pInputResult)
	{
		// Only OK starts the entry-prevention coroutine; any other answer does nothing.
		if (pInputResult == AlertBox.UserSelect.OK)
		{
			StartCoroutine(OnPreventEnterRoom());
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
    private void OnBackCallBackFunc(AlertBox.UserSelect pInputResult)
	{
		// Goes back only if the game room is still the current page, so an answer that arrives
		// after the player has left the room does nothing.
		if(UISceneController.Instance.current.DEFINE_PAGE == UISceneController.Page.MAIN_PAGE_GAMEROOM)		DoBack();
	}	

	[MethodImpl(MethodImplOptions.NoInlining)]
    private void OnReqInviteList(NetManager.ErrorCode pResult, List<Friend> pData)
	{
		// Failed list requests are dropped silently, and no popup is opened.
		if (pResult != NetManager.ErrorCode.SUCCESS)		return;

		PopPvpInvite popup = SingletonWithMono<PopupManager>.Instance.GetCurrentPopup<PopPvpInvite>();

		// An invite popup that is already open is reused. A new popup is set up once with the
		// observer mode, the couple-mode flag and this method as its callback.
		if (popup == null)
		{
			popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopPvpInvite>();
            popup.InitData(info.observerMode, IsThisMode(UIHelper.PvpMode.WEDDING) || IsThisMode(UIHelper.PvpMode.LOVE_PARTY), OnReqInviteList);
		}

		// The friend data is applied on every successful response, whether the popup is new or
		// reused.
		popup.SetCondition(pData);
	}
	#endregion
}
