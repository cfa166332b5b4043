/*
 * Lists the rings of one tab from the ring table and marks each as owned, equipped or unlocked for
 * the current couple level. SetCondition loads the table rows and stores the owned list, equipped
 * id and level. UpdateGrid then either rebuilds the grid or only refreshes items. Each row reports
 * touches back through OnTouchItemCallback to the listener set by SetTouchListener.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameLib;
using static GameLib.NetData;

public class ExtendScrollCoupleRing : ScrollLimitedController
{
	private MainUICouple.OnTouchRingCallback onTouchCallback;

	public Sprite sprBasicBg;
	public Sprite sprSpecialBg;

	private List<CoupleRingParam> nowShowList;
	private List<NetData.CoupleRing> ownRingList;
	private string nowEquipRing;
	private int nowGradeLvl;

	public void SetTouchListener(MainUICouple.OnTouchRingCallback pCallback)
	{
		onTouchCallback = pCallback;
	}

	public void SetCondition(List<NetData.CoupleRing> pOwnList, CoupleSubPageRing.Tab pTab, string pEquipRing, int pCoupleLvl)
	{
		nowEquipRing = pEquipRing;
		// The tab's enum name, lowercased, selects the ring type in the table, and the grid size
		// follows that row count.
		nowShowList = NetTable.GetCoupleRingListRingType(pTab.ToString().ToLower());
		ownRingList = pOwnList;
		nowGradeLvl = pCoupleLvl;
		gridMaxAmount = nowShowList.Count;
	}

	public void UpdateGrid(bool pIsSubpageInit)
	{
		// A full Init runs when the grid has not finished loading or the subpage is being
		// initialised; otherwise only the existing items are refreshed.
		if(!isCompleteGridLoad || pIsSubpageInit)			//	처음 초기화
		{
			Init(true, null);
		}
		else
		{
			UpdateItems();
		}
	}

	protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
	{
		ItemCoupleRing item = obj.GetComponent<ItemCoupleRing>();

		CoupleRingParam ringParam = nowShowList[itemIdx];

		NetData.CoupleRing ring = null;
		// A linear search by ring id; ring stays null when the couple does not own this ring.
		for(int i=0; i<ownRingList.Count; i++)
		{
			if(ownRingList[i].ring_id.Equals(ringParam.id))
			{
				ring = ownRingList[i];
				break;
			}
		}

		bool isActive = ringParam.id.Equals(nowEquipRing);
		// A ring counts as unlocked when the couple level reaches the level for its required
		// grade.
		bool isSetted = (nowGradeLvl >= CoupleHelper.GetCoupleGradeLvl(ringParam.require_grade));
		
		// The background sprites are passed in the order basic, then special.
		item.OnUpdate(ringParam, ring, isActive, isSetted, new Sprite[] {sprBasicBg, sprSpecialBg});
		item.SetTouchListener(OnTouchItemCallback);
	}

	private void OnTouchItemCallback(MainUICouple.RingStatus pStatus, CoupleRingParam pParam, NetData.CoupleRing pInfo)
    {
        if (onTouchCallback != null)
			onTouchCallback(pStatus, pParam, pInfo);
    }
}
