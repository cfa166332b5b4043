/*
 * Shows a costume list that the caller supplies in a limited scroll grid, filling each visible
 * item from the list by index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ExtendScrollFashionItTem : ScrollLimitedController
{
	private List<GameLib.ShopHelper.CostumeShopParam> itTemList = null;

	public ExtendScrollFashionItTem(){}

	public void SetCondition(List<GameLib.ShopHelper.CostumeShopParam> pItTemList)
	{
		itTemList = pItTemList;
		gridMaxAmount = itTemList.Count;
		// The first call builds the grid through Init. Later calls only refresh the grid that is
		// already loaded.
		if (isCompleteGridLoad) UpdateItems();
		else Init();
	}

	protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
	{
		ItemFashionItTem item = obj.GetComponent<ItemFashionItTem>();
		item.OnUpdate(itTemList[itemIdx]);
	}
}
