/*
 * Shows costume shop entries in a recycled scroll list and passes a tapped entry to the callback
 * from SetSelectListener. SetCondition replaces the list, sets the row count and calls Init.
 * UpdateSelect walks the live row objects. Given null, it marks only rows whose objEmpty is
 * active; otherwise it marks the row whose ItemID matches.
 */
using System.Collections.Generic;
using static GameLib.ShopHelper;
using UnityEngine;

public class ExtendScrollVehicle : ScrollLimitedController
{
	private MainUICostumeStore.OnSelectItemCallback onSelectItemCallback = null;
	private List<CostumeShopParam> viewList;

	/// <summary>
	/// 선택 리스너 설정
	/// </summary>
	/// <param name="pCallback">아이템 선택 콜백</param>
	public void SetSelectListener(MainUICostumeStore.OnSelectItemCallback pCallback)
	{
		onSelectItemCallback = pCallback;
	}


	/// <summary>
	/// 조건문 세팅.
	/// </summary>
	/// <param name="pShowList">보여질 리스트 혹은 전체의 리스트</param>
	public void SetCondition(List<CostumeShopParam> pShowList)
	{
		this.viewList = pShowList;

		this.gridMaxAmount = this.viewList.Count;
		Init();
	}

	public void UpdateSelect(CostumeShopParam pParam)
	{
		for(int i = 0; i < gridItemList.Count; ++i) {
			ItemVehicle item = gridItemList[i].GetComponent<ItemVehicle>();
			item.UpdateSelectMark(pParam == null ? item.objEmpty.activeSelf : pParam.itemID == item.ItemID , pParam == null ? string.Empty : pParam.itemID);
		}
	}


	protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
	{
		// The lambda captures itemIdx, so a tap reports the entry this row held when it was last
		// drawn. Its own argument is ignored.
		obj.GetComponent<ItemVehicle>().OnUpdate(viewList[itemIdx], (pSelectCallback) => { 
			if( onSelectItemCallback != null ) 
				onSelectItemCallback(viewList[itemIdx]); } );
	}
}
