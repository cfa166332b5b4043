/*
 * Supplies a scroll view with the enchant levels of one couple ring type. Each row receives the
 * ring parameters, the owned enchant level and a callback.
 */
using UnityEngine;
using System.Collections.Generic;
using GameLib;

public class ExtendScrollCoupleRingBenefit : ScrollLimitedController
{
	// delegate, event

	// public, protected variables

	// private variables
	private System.Action<string, int> onCoupleInfoCallback;
	private List<CoupleRingEnchantParam> showList;
	private CoupleRingParam	ringParam;
	private NetData.CoupleRing ringInfo;

	// functions
	public void SetCondition(CoupleRingParam pParam, NetData.CoupleRing pRingInfo,System.Action<string, int> pCallback)
	{		
		ringParam = pParam;
		ringInfo = pRingInfo;
		onCoupleInfoCallback = pCallback;
		showList = NetTable.GetCoupleRingEnchantList(ringParam.ring_type);
		gridMaxAmount = showList.Count;
	}

	protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
	{
		ItemCoupleRingBenefit itemScript = obj.GetComponent<ItemCoupleRingBenefit>();
		// A null ring info means the ring is not owned, so the row gets enchant 0 and true as its
		// bAbleMake flag.
		itemScript.OnUpdate(ringParam, showList[itemIdx], ringInfo!= null ? ringInfo.enchant : 0, ringInfo == null, onCoupleInfoCallback);
	}
}
