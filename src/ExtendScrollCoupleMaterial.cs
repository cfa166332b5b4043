/*
 * Fills a material grid from couple storage data and pads it with empty slots so the grid looks
 * full. SetCondition builds the padded list and the grid size, and stores the selection callback.
 * The per-item hook renders real entries with OnSelectItem and padding slots with no data and no
 * callback. OnSelectItem then forwards a selection to the stored callback.
 */
using System.Collections.Generic;
using UnityEngine;
using GameLib;

public class ExtendScrollCoupleMaterial : ScrollLimitedController
{
	public delegate void OnSelectCallBack(GameLib.UIHelper.ObtainType type, GameLib.NetData.CoupleStorageData storageData);

	private ExtendScrollCoupleMaterial.OnSelectCallBack onSelectCallBack;

	private List<GameLib.NetData.CoupleStorageData> storageList;

	private readonly int MAX_PER_LINE = 5;

	public void SetCondition(List<GameLib.NetData.CoupleStorageData> pStorageList, ExtendScrollCoupleMaterial.OnSelectCallBack callback)
	{
		// A non-null list is used directly, so the caller's list also receives the padding nulls.
		storageList = (pStorageList == null) ? new List<GameLib.NetData.CoupleStorageData>() : pStorageList;

		// Pads up to gridMinViewAmount, or else up to the next multiple of five. For example, with
		// a minimum of 10, three entries get seven nulls (10 slots), and twelve entries get three
		// nulls (15 slots).
		int buffer = gridMinViewAmount - storageList.Count;
		if(buffer <= 0)
		{
			int remainCheck = storageList.Count % MAX_PER_LINE;
			if(remainCheck != 0)
			{
				buffer = MAX_PER_LINE - remainCheck;
			}
		}

		//empty gameObject add
		for(int i=0; i<buffer; i++)
		{
			storageList.Add(null);
		}

		gridMaxAmount = storageList.Count;
		onSelectCallBack = callback;
	}

	protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
		ItemCoupleMaterial item = obj.GetComponent<ItemCoupleMaterial>();

		if(storageList[itemIdx] != null)
		{
			item.UpdateItem(storageList[itemIdx], OnSelectItem);
		}
		else
		{
			item.UpdateItem(null, null);
		}
    }

	private void OnSelectItem(GameLib.UIHelper.ObtainType type, GameLib.NetData.CoupleStorageData storageData)
	{
		if(onSelectCallBack != null)
		{
			onSelectCallBack(type, storageData);
		}
	}
}
