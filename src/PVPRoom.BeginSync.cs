/*
 * Drives a PVP room into a match and handles the requests around it. BeginGameDelay polls the room
 * every 0.1 s until the status is ALREADY_PLAY or a member change is flagged, then starts interval
 * sync and BeginGameSync; if the wait runs out, OnAllowEnterRoom runs instead. BeginGameSync
 * counts down SYNC_TIME, sends a begin request and waits for bRecvPlay. _systemLock, set during
 * startup, stops the observer actions that need a free game frame, and costume changes are
 * processed one pool entry at a time.
 */
using System;
using System.Collections;
using UnityEngine;

public partial class PVPRoom : BaseRoom
{
	private IEnumerator BeginGameDelay()
	{
		// Locking here blocks the JOIN_OBSERVER and RESERVE cases in DoReq_ObserverMode_Action,
		// which require _systemLock to be false. Clearing _isMemChange means only a change after
		// this point ends the wait.
		this._systemLock = true;
		this._isMemChange = false;
		float delaySendPlayingNotify = 0f;
		this.pvpNet.RequestHidePreventEnterRoom(false);
		UISceneController.Instance.UDPLoader(true);
		this.Status_UI.UpdateUI_CrewInfoClose();
		for (;;)
		{
			if (this.info.Status == PVPLobby_NetHandler.PVPResult.ALREADY_PLAY || this._isMemChange)
			{
				UISceneController.Instance.UDPLoader(false);
				base.StartCoroutine(this.OnSendIntervalSync());
				base.StartCoroutine(this.BeginGameSync());
				break;
			}
			// About 9 seconds of waiting without ALREADY_PLAY or a member change
			// reopens the room instead of starting sync.
			if (delaySendPlayingNotify > 9f)
			{
				base.StartCoroutine(this.OnAllowEnterRoom());
				break;
			}
			// The counter grows by 0.1 per tick, so roughly 90 ticks pass before it exceeds 9.
			delaySendPlayingNotify += 0.1f;
			yield return WaitSecond.Get(0.1f);
			// The request is sent again on every tick, not only once before the loop.
			this.pvpNet.RequestHidePreventEnterRoom(false);
		}
		yield break;
	}

	private IEnumerator WaitBeginFailur()
	{
		this.OnBeginFailur();
		float waitedSeconds = 0f;
		this.pvpNet.RequestHidePreventEnterRoom(true);
		UISceneController.Instance.UDPLoader(true);
		// Polls every 0.1 s. When CLEAR arrives in time, the loader is hidden after the loop.
		while (this.info.Status != PVPLobby_NetHandler.PVPResult.CLEAR)
		{
			// After about 9 seconds without CLEAR, an alert is shown; either button leads to the
			// exit process.
			if (waitedSeconds > 9f)
			{
				UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800f, 400f), GameLib.NetTable.GetSystemTxt("ERROR_PVP_LOADING_NET_DISCONNECT"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), delegate(AlertBox.UserSelect pResult)
				{
					UISceneController.Instance.UDPLoader(false);
					UISceneController.Instance.IsAllowMoveBack = false;
					this.StartCoroutine("DoReqExitProcess");
				});
				// Leaving here skips the UDPLoader(false) call after the loop, so the alert
				// callback hides the loader instead.
				yield break;
			}
			waitedSeconds += 0.1f;
			yield return WaitSecond.Get(0.1f);
			this.pvpNet.RequestHidePreventEnterRoom(true);
		}
		UISceneController.Instance.UDPLoader(false);
		yield break;
	}

	public IEnumerator DoReq_ObserverMode_Action()
	{
		BaseRoom.PlayerInfo myInfo = PVPRoomHelper.GetMyPlayerInfo<PVPRoom.PVP_PlayerInfo>(this.playerList);
		bool observerClient = PVPRoomHelper.isMyObserverInfo(this.observerUserList);
		bool playerClient = myInfo != null;
		bool playingUser = this.info.isAlreadyPlay;
		bool gameFrame = !this._systemLock;
		BaseRoom.ObserverActionMode betweenSituation = BaseRoom.ObserverActionMode.NONE;
		// The cases are tested in order and the first match wins. For example, a seated player
		// while _systemLock is false gets JOIN_OBSERVER, even if a reserve order exists. Any other
		// situation exits without a request.
		if (observerClient && playingUser && this.info.Seq > 0)
		{
			betweenSituation = BaseRoom.ObserverActionMode.MIDDLE_ENTRY;
		}
		else if (playerClient && gameFrame)
		{
			betweenSituation = BaseRoom.ObserverActionMode.JOIN_OBSERVER;
		}
		else if (observerClient && !playingUser && gameFrame && this._reserveOrder == 0u)
		{
			betweenSituation = BaseRoom.ObserverActionMode.RESERVE_PLAYER;
		}
		else if (observerClient && !playingUser && gameFrame && this._reserveOrder > 0u)
		{
			betweenSituation = BaseRoom.ObserverActionMode.RESERVE_CANCEL;
		}
		else
		{
			yield break;
		}
		this._reqObserverAction = true;
		UISceneController.Instance.UDPLoader(true);
		int retryCount = 1;
		// retryCount starts at 1 and must stay below 5, so at most four requests go out, 2 s
		// apart. The loop stops earlier once _reqObserverAction is cleared.
		while (this._reqObserverAction && retryCount < 5)
		{
			switch (betweenSituation)
			{
			case BaseRoom.ObserverActionMode.MIDDLE_ENTRY:
				this.pvpNet.RequestPlayInfo();
				break;
			case BaseRoom.ObserverActionMode.JOIN_OBSERVER:
				this.pvpNet.RequestObserverMove();
				break;
			case BaseRoom.ObserverActionMode.RESERVE_PLAYER:
				this.pvpNet.RequestHidePlayerMove(true);
				break;
			case BaseRoom.ObserverActionMode.RESERVE_CANCEL:
				this.pvpNet.RequestHidePlayerMove(false);
				break;
			}
			retryCount++;
			yield return WaitSecond.Get(2f);
		}
		yield break;
	}

	private void OnReqChangeRoom(bool isPlayer, int pRoomSeq, string pPassword)
	{
		this.pvpNet.SetTransition = PVPUINetController.PVPUIState.CHANGE;
		this.pvpNet.RequestChangeRoom(isPlayer, pRoomSeq, pPassword);
	}

	private void OnCancelChangeRoom(bool isPlayer)
	{
		// Only observers clear their wait flag, and they leave the room when isCancelOut is set.
		if (isPlayer)
		{
			return;
		}
		this.isObWait = false;
		if (this.isCancelOut)
		{
			this.pvpNet.RequestHideExitRoom();
		}
	}

	private static Predicate<PVPRoomHelper.ObserverInfo.Observer> MatchObserverUser(long pUserSeq)
	{
		return (PVPRoomHelper.ObserverInfo.Observer x) => x.userSeq.Equals(pUserSeq);
	}

	private void OnConfirmBackToGameRoom(AlertBox.UserSelect pInputResult)
	{
		if (UISceneController.Instance.current.DEFINE_PAGE == UISceneController.Page.MAIN_PAGE_GAMEROOM)
		{
			this.DoBack();
		}
	}

	private void MarkCodyChangedOwner(PVPRoom.PVP_PlayerInfo ownInfo)
	{
		// Players whose Seq matches ownInfo are flagged, and every other player's flag is reset.
		this.playerList.ForEach(delegate(PVPRoom.PVP_PlayerInfo info)
		{
			info.isCodyChanged = (info.Seq == ownInfo.Seq);
		});
	}

	private void RequestOwnCompleteCostume(PVPRoom.PVP_PlayerInfo ownInfo)
	{
		this.pvpNet.RequestHideP2PCompleteCostume(ownInfo.Slot, ownInfo.Seq);
	}

	private IEnumerator BeginGameSync()
	{
		this._systemLock = true;
		float timer = 0f;
		// The sent value is the whole seconds left, truncated. With a SYNC_TIME of 3 it sends 3,
		// 2, 2, 1, 1, 0, 0, because a timer equal to SYNC_TIME still passes the <= check.
		while (timer <= BaseRoom.SYNC_TIME)
		{
			int sendTimer = (int)(BaseRoom.SYNC_TIME - timer);
			this.pvpNet.RequestHideBeginSync(sendTimer);
			timer += 0.5f;
			yield return WaitSecond.Get(0.5f);
		}
		yield return WaitSecond.Get(0.5f);
		// Mode 10 picks the beatup begin request and also changes the music config lookup.
		bool isBeatupGame = this.info.Mode == 10u;
		string musicDecode = PVPRoomHelper.GetConfigMusic(this.info.music, isBeatupGame, true);
		string stageDecode = PVPRoomHelper.GetConfigStage(this.info.stage);
		if (isBeatupGame)
		{
			this.pvpNet.RequestBeatupGameBegin(musicDecode, stageDecode);
		}
		else
		{
			this.pvpNet.RequestGameBegin(musicDecode, stageDecode);
		}
		this.bRecvPlay = false;
		// The wait lasts until bRecvPlay is set, checked once per frame. Reaching the retry limit
		// stops sending and reopens the room.
		while (!this.bRecvPlay)
		{
			yield return WaitSecond.EndOfFrame;
			if (this.pvpNet.SendRetryCount >= GameLib.BuildConfiguration.NET_ERROR_MAXRETRY)
			{
				this.pvpNet.EnforceStopSendPacket();
				base.StartCoroutine(this.OnAllowEnterRoom());
			}
		}
		this.bRecvPlay = false;
		yield break;
	}

	private bool CheckAllAdjustPlayer()
	{
		// Starts true, so an empty list or one with only EMPTY or LOCK slots gives true. Any other
		// slot without isCodyChanged makes the result false.
		bool isAllAdjustPlayer = true;
		this.playerList.ForEach(delegate(PVPRoom.PVP_PlayerInfo info)
		{
			if (PVPRoomHelper.CheckPlayerinfoState(info, new BaseRoom.UserState[]
			{
				BaseRoom.UserState.EMPTY,
				BaseRoom.UserState.LOCK
			}))
			{
				return;
			}
			if (!info.isCodyChanged)
			{
				isAllAdjustPlayer = false;
			}
		});
		return isAllAdjustPlayer;
	}

	private IEnumerator ProcessChangeCostumePool()
	{
		while (this.changeCpstumePool.Count > 0)
		{
			yield return null;
			// Index 0 is read but not removed here, so the loop ends only when the pool is emptied
			// elsewhere. The first argument tells whether the entry is the local user.
			PVPRoom.PVP_PlayerInfo pInfo = this.changeCpstumePool[0];
			yield return base.StartCoroutine(this.OnChangePlayerCostume(GameLib.NetManager.user.user_seq == pInfo.Seq, pInfo));
		}
		this.isChangeCostume = false;
		yield break;
	}
}
