/*
 * Record page of the PVP lobby with a tab of past opponents and a tab of one's own rooms. Entering
 * slides the page in and forces the WithUser tab, which sends a history command through the cached
 * lobby. Player sequences are turned into friend info for the grid; room results fill fixed slots,
 * and the room layout is sized to the active slot count.
 */
using System.Collections;
using System.Collections.Generic;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class PvpSubPageRecord : PvpSubPageBase 
{
	public enum Tab
	{
		WithUser,
		Record
	}

	public Button btnMoveToList = null;
	public Button[] btnTabs = null;
	public VerticalLayoutGroup layerHistoryRooms = null;
	public ExtendScrollPvpPlayerHistory historyPlayerGrid = null;
	public GameObject[] scroll = null;
	public GameObject[] emptyContainer = null;
	public ItemPvpRoom[] historyRooms = null;
	public Sprite[] referSprBtns = null;

	private Tab _activateTab = Tab.WithUser;

	public override void OnEnter()
	{
		gameObject.SetActive(true);
		_activateTab = Tab.WithUser;

		CachingLobby();
		ShowElement();

		Initialize();
	}
	public override IEnumerator OnUpdate()
	{
		yield break;
	}
	public override void OnLeave()
	{
		HideElement();
	}

	private void Initialize()
	{
		for (int i = 0; i < historyRooms.Length; ++i)
		{
			historyRooms[i].gameObject.SetActive(false);
		}

		// Forced because _activateTab already equals WithUser after OnEnter, which would otherwise
		// return early and skip the sprite, scroll and command setup.
		OnActivateGroup(_activateTab, true);

		btnMoveToList.onClick.RemoveAllListeners();
		btnMoveToList.onClick.AddListener(OnMoveToList);

		for (int i = 0; i < btnTabs.Length; ++i)
		{
			// Copy of the loop index so each listener keeps its own tab; index 0 maps to WithUser
			// and 1 to Record.
			int capture = i;
			btnTabs[capture].onClick.RemoveAllListeners();
			btnTabs[capture].onClick.AddListener(() =>
			{
				OnActivateGroup((Tab)capture);
			});
		}
	}

	private void OnActivateGroup(Tab pActivate, bool pForce = false)
	{
		if (!pForce && _activateTab == pActivate)
			return;

		_activateTab = pActivate;

		// Loops over scroll and indexes btnTabs with the same i, so both arrays must line up by
		// tab; referSprBtns[0] is the selected sprite and [1] the unselected one.
		for (int i = 0; i < scroll.Length; ++i)
		{
			int nIsActive = i;
			bool isActivate = (i == (int)pActivate);

			btnTabs[nIsActive].targetGraphic.GetComponent<Image>().sprite = isActivate ? referSprBtns[0] : referSprBtns[1];
			scroll[nIsActive].SetActive(isActivate);
		}

		if (pActivate == Tab.WithUser)
			cachingLobby.SetUDPCommand(PVPUILobby.DO_COMMAND.HISTORY_PLAYER);

		else if(pActivate == Tab.Record)
			cachingLobby.SetUDPCommand(PVPUILobby.DO_COMMAND.HISTORY_ROOM);
	}

	/// <summary>
	/// 상대 전적 조회 수신
	/// </summary>
	/// <param name="results">시퀀스 리스트</param>
	public void SetPlayerResults(List<long> results)
	{
		if (results != null && results.Count > 0)
		{
			// The loader is shown here and hidden in the callback whatever the result; a failure
			// or an empty reply shows the empty player view.
			UISceneController.Instance.UDPLoader(true);
			// 친구 정보 호출
			NetManager.FriendsInqueryInformation(results, (result, data) =>
			{
				UISceneController.Instance.UDPLoader(false);

				if (result == NetManager.ErrorCode.OKAY && data != null && data.Count > 0)
				{
					SetGrid(data, false);
				}
				else
				{
					SetGrid(null, true);
				}
			});
		}
		else
		{
			SetGrid(null, true);
		}
	}

	private void SetGrid(List<NetData.Friend> pHistoryPlayers, bool pEmpty)
	{
		historyPlayerGrid.SetCondition(pHistoryPlayers);
		historyPlayerGrid.Show();
		emptyContainer[0].SetActive(pEmpty);
	}

	/// <summary>
	/// 내 전적 조회 수신
	/// </summary>
	/// <param name="results">룸 시퀀스 리스트</param>
	public void SetRoomResults(List<int> results)
	{
		// Results arriving while the Record tab is hidden are dropped. With 3 results and 5 slots,
		// slots 0 to 2 are filled and 3 and 4 hidden.
		if (!scroll[1].activeSelf)
			return;

		CachingLobby();
		int nCount = results.Count;
		for (int i = 0; i < historyRooms.Length; ++i)
		{
			bool isActive = (i < nCount);
			historyRooms[i].gameObject.SetActive(isActive);

			if (isActive)
				historyRooms[i].OnUpdate(results[i], OnReqRoomUpdate, OnReqJoinRoom, null);
		}

		OnUpdateHistoryRoomGrids(nCount);
	}

	/// <summary>
	/// 방 리스트 슬롯 변경 수신
	/// </summary>
	/// <param name="pResult">방의 변경된 정보</param>
	public void UpdateRoomSlot(PVPLobby_NetHandler.RListObj pResult)
	{
		if (!gameObject.activeSelf)
			return;

		if (!scroll[1].activeSelf)
			return;

		// A matching positive room number updates its slot, or hides it when the room no longer
		// exists; a negative room number hides every slot.
		for (int i = 0; i < historyRooms.Length; ++i)
		{
			if (historyRooms[i].SeqRoom == pResult.roomNum && pResult.roomNum > 0)
			{
				if(pResult.state != (uint)GameLib.UIHelper.PvpRoomStatus.NOEXIST)
					historyRooms[i].UpdateRoom(pResult);
				else
					historyRooms[i].gameObject.SetActive(false);
			}
			else if (pResult.roomNum < 0)
			{
				historyRooms[i].gameObject.SetActive(false);
			}
		}

		int nTotalSlot = 0, nCnt = 0;
		// Recounts the active slots after these changes so the layout height and empty view follow
		// what remains.
		for (int i = 0; i < historyRooms.Length; ++i)
		{
			if (historyRooms[i].gameObject.activeSelf)
				++nCnt;
		}

		nTotalSlot = nCnt;
		OnUpdateHistoryRoomGrids(nTotalSlot);
	}

	private void OnReqJoinRoom(bool pObserver, int pRoomNum, string pPW)
	{
		PVPUILobby.DO_COMMAND command = pObserver ? PVPUILobby.DO_COMMAND.JOIN_OBSERVER : PVPUILobby.DO_COMMAND.JOIN_NUM;
		cachingLobby.SetUDPCommand(
			command,
			pRoomNum,
			pPW
			);
	}

	private void OnReqRoomUpdate(int pRoomNum)
	{
		cachingLobby.pvpNet.RequestHideRoomStatus(pRoomNum);
	}

	private void OnUpdateHistoryRoomGrids(int amount = 0)
	{
		const float HEIGHT_SLOT = 83f;
		// Each slot is 83 units tall, so 3 slots give 249; zero slots collapse the layout and show
		// the empty room view.
		float max = HEIGHT_SLOT * amount;
		layerHistoryRooms.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, max);

		emptyContainer[1].SetActive(amount == 0);
	}

	private void ShowElement()
	{
		// Cancels any running tween, such as a hide still in progress, then snaps x before
		// springing to y -32 over half a second.
		LeanTween.cancel(gameObject);
		Vector2 anchoredPosition = rectTransform.anchoredPosition;
		anchoredPosition.x = GetPosX;
		rectTransform.anchoredPosition = anchoredPosition;

		LeanTween.move(rectTransform, new Vector2(GetPosX, -32f), 0.5f)
			.setEase(LeanTweenType.easeSpring);
	}

	private void HideElement()
	{
		LeanTween.cancel(gameObject);
		// The page is deactivated only once the slide up to y 700 completes.
		LeanTween.move(rectTransform, new Vector2(GetPosX, 700f), 0.5f)
			.setEase(LeanTweenType.easeSpring)
			.setOnComplete(() =>
				{
					gameObject.SetActive(false);
				});
	}

	private void OnMoveToList()
	{
		cachingLobby.MoveToList();
	}
}
