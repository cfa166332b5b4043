/*
 * Shows a list of pending couple requests, one Friend per row. SetCondition replaces the list
 * reference and SetCallback stores the accept and user-detail callbacks. Each row update passes
 * the row its Friend and both callbacks again, so a recycled row never keeps handlers from an
 * earlier entry.
 */
using System.Collections.Generic;
using UnityEngine;
using GameLib;
using NetData = GameLib.NetData;

public class ExtendScrollCoupleRequest : ScrollLimitedController
{
	private MainUICouple.OnCoupleReqAcceptCallback onCoupleReqAcceptCallback;
	private MainUICouple.OnOpenPopupUserDetailCallback onOpenPopupUserDetailCallback;

	private List<NetData.Friend> coupleRequestList = new List<NetData.Friend>();

	public void SetCondition(List<NetData.Friend> requestList)
	{
		// The list is kept by reference, not copied.
		coupleRequestList = requestList;
	}

	public void SetCallback(MainUICouple.OnCoupleReqAcceptCallback coupleReqAcceptCallback, MainUICouple.OnOpenPopupUserDetailCallback openPopupUserDetailCallback)
	{
		onCoupleReqAcceptCallback = coupleReqAcceptCallback;
		onOpenPopupUserDetailCallback = openPopupUserDetailCallback;
	}
	
	protected override void OnUpdateItemControll(int pIndex, GameObject obj)
	{
		ItemCoupleRequest item = obj.GetComponent<ItemCoupleRequest>();
		item.OnUpdate(coupleRequestList[pIndex]);
		item.SetCallback(onCoupleReqAcceptCallback, onOpenPopupUserDetailCallback);
	}
}
