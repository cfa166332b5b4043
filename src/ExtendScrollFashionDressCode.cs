/*
 * Keeps one static list of dress-code costumes in GameLib.NetManager.dressCodeList and shows it in
 * a limited scroll grid. initDressCodeList asks the server for data when the stored expiry has
 * passed or no list exists yet. OnAfterLoading then sets the next expiry from remain_sec and
 * rebuilds the list by matching each comma-separated costume id against the costume table,
 * skipping entries that are unknown, not buyable or not equipable. UpdateAmount must run before
 * items are drawn, because it sizes the grid from that list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ExtendScrollFashionDressCode : ScrollLimitedController
{
	/// <summary>
	/// Expiry of the current list. It is shared by every instance and stays null until the first
	/// response arrives.
	/// </summary>
	private static DateTime? updateTime = null;

	public ExtendScrollFashionDressCode() { }

	private static bool CheckUpdate()
	{
		// A null expiry means nothing has loaded yet, so a request is always needed.
		if (updateTime == null) return true;

		DateTime? nowTime = updateTime;

		return DateTime.Now > nowTime.GetValueOrDefault();
	}

	public static void initDressCodeList()
	{
		if (!CheckUpdate())
		{
			// Before the expiry, the request is skipped only when a list already exists.
			if (GameLib.NetManager.dressCodeList != null) return;
		}

		GameLib.NetManager.ReqDressCode(OnAfterLoading);
	}

	private static void OnAfterLoading(GameLib.NetData.FashionDressCodeData data)
	{
		DateTime time = DateTime.Now;
		// For example, remain_sec "3600" sets the expiry one hour from now.
		updateTime = time.AddSeconds(data.remain_sec.ConvertString<double>());

		// An empty id string returns before the list is replaced, so any earlier list stays in
		// use.
		if (string.IsNullOrEmpty(data.costume_id)) return;

		var strs = Extension.Split<string>(data.costume_id, new char[] { ',' });

		// A new list is built on each response, so the entries are replaced rather than appended.
		GameLib.NetManager.dressCodeList = new List<GameLib.ShopHelper.CostumeShopParam>();
		var costumeList = GameLib.NetTable.GetAvatarCostumeList();
		for (int i = 0; i < strs.Count; i++)
		{
			GameLib.AvatarCostumeParam costumeItem = null;

			for (int j = 0; j < costumeList.Count; j++)
			{
				if (costumeList[j].costume_id.Equals(strs[i]))
				{
					costumeItem = costumeList[j];
					break;
				}
			}

			if (costumeItem == null)
			{
				Debug.LogWarningFormat("not find costume item : {0}", strs[i]);
				continue;
			}

			if (!GameLib.ShopHelper.IsBuyAbleItem(costumeItem.view))
			{
				Debug.LogWarningFormat("not selling costume item : {0}", strs[i]);
				continue;
			}

			GameLib.ShopHelper.CostumeShopParam costumeData = costumeItem.ConvertCostumeShopParamData();
			if (costumeData == null || !costumeData.isEquipable)
			{
				Debug.LogWarningFormat("CostumeShopParam is null or not equipable : {0}", costumeData != null ? costumeData.isEquipable.ToString() : "null");
				continue;
			}

			GameLib.NetManager.dressCodeList.Add(costumeData);
		}
	}

	public bool UpdateAmount()
	{
		// A missing list gives zero grid items. The return value tells the caller whether data has
		// loaded.
		gridMaxAmount = GameLib.NetManager.dressCodeList != null ? 
			GameLib.NetManager.dressCodeList.Count : 0;

		return GameLib.NetManager.dressCodeList != null;
	}

	protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
	{
		ItemFashionDressCode item = obj.GetComponent<ItemFashionDressCode>();
		if (item == null)
		{
			Debug.LogErrorFormat("{0} : ItemFashionDressCode GetComponent fail", itemIdx);
			return;
		}

		item.OnUpdate(GameLib.NetManager.dressCodeList[itemIdx]);
	}
}
