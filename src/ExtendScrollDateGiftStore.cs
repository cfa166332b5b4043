/*
 * Feeds a list of date store products into a scroll grid: Init stores the list, sets gridMaxAmount
 * to its count and builds the grid, and each slot object gets the product at its index.
 */
using System.Collections.Generic;
using GameLib;
using UnityEngine;


//============================================
//< InGame_Store_Product 상점  아이템 스크롤 컨트롤러 >
public class ExtendScrollDateGiftStore : ScrollLimitedController
{
	//===== < Private > ======	
	private List<NetData.DateStoreProduct> products;
    
	public void Init(List<NetData.DateStoreProduct> pList)
	{
		// The list is kept by reference, not copied.
		products = pList;
		this.gridMaxAmount = this.products.Count;
		this.Init(true, null);
	}
	protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
	{
		var item = obj.GetComponent<ItemDateGiftStore>();
		item.OnUpdate(products[itemIdx]);
	}
}
