/*
 * Drives a recycled scroll list of peers who can be invited to a PvP room. SetCondition stores the
 * peer list and the observer and couple-only flags, and empties the invited set. SetShowTab then
 * sets the row count from that list and calls Init, so SetCondition must run first. While enabled,
 * the component listens for both room-invite events and records each invited user_seq. Every row
 * drawn gets its peer, the tab, whether that peer is in the invited set, and both flags.
 */
using System.Collections.Generic;
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// PvP 초대 스크롤
/// </summary>
public class ExtendScrollPvpPeers : ScrollLimitedController
{
	private List<Friend> showList = null;
	/// <summary>
	/// Holds the user_seq of each peer invited since the last SetCondition, so a row drawn later
	/// can show that peer as already invited.
	/// </summary>
	private List<long> invitedList = new List<long>();
	private PopPvpInvite.Tab showTab = PopPvpInvite.Tab.None;
	private bool observerable = false;
	private bool isCoupleOnly = false;

	protected override void OnEnable()
	{
		base.OnEnable();

		CustomEventManager.AddEventListener(CustomEvt.REQ_ROOM_INVITE, OnInviteReciver);
		CustomEventManager.AddEventListener(CustomEvt.REQ_ROOM_INVITE_OB, OnInviteReciver);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		CustomEventManager.RemoveEventListener(CustomEvt.REQ_ROOM_INVITE, OnInviteReciver);
		CustomEventManager.RemoveEventListener(CustomEvt.REQ_ROOM_INVITE_OB, OnInviteReciver);
	}

	/// <summary>
	/// 초기 설정 메서드.
	/// </summary>
	/// <param name="pObserverable">로비에서만 해당. 옵져버 이용권 있을 경우 True.</param>
	/// <param name="pInviteAblePeers">리스트 Data</param>
	public void SetCondition(bool pObserverable, bool pIsCoupleOnly, List<Friend> pInviteAblePeers)
	{
		invitedList.Clear();
		this.observerable = pObserverable;
		this.isCoupleOnly = pIsCoupleOnly;
		this.showList = pInviteAblePeers;
	}

	public void SetShowTab(PopPvpInvite.Tab pTab)
	{
		showTab = pTab;

		this.gridMaxAmount = this.showList.Count;
		Init();
	}

	protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
	{
		ItemPvpInvite item = obj.GetComponentInChildren<ItemPvpInvite>();
		item.Index = itemIdx;
		item.OnUpdate(showList[itemIdx], showTab, invitedList.Contains(showList[itemIdx].user_seq), observerable, isCoupleOnly);
		item.gradationNickName.SetViewPos(3.3f, -3.5f); //스크롤뷰에서 out mask 현상
	}

	private void OnInviteReciver(params object[] args)
	{
		// The first event argument must be a boxed long, or this cast throws.
		long seq = (long)args[0];
		invitedList.Add(seq);
	}
}
