/*
 * Drives a scrolling list of couple bank book entries, turning each entry into a row type, a
 * gender icon and a detail text before handing it to the row. SetCondition must run first: it
 * stores the data and sizes the grid from its list, and the per-item hook then reads that same
 * stored list by index. The hook resolves the row's presentation through
 * GetChangeCoupleBankBookData, which reports its result through a callback that runs synchronously
 * before it returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameLib;
using static GameLib.NetData;

public class ExtendScrollCoupleBankBook : ScrollLimitedController
{
	public enum ITEM_TYPE {
		USE,
		GET,
		DEPOSIT
	}

	[Serializable]
	public class GenderSpriteData 
	{
		public Sprite sprUse;
		public Sprite sprGet;
		public Sprite sprDeposit;
	}

	/// <summary>
	/// Maps an entry's reason_type to the detail text shown on the row; reasons without a key get
	/// an empty string.
	/// </summary>
	public Dictionary<string, string> dicDataUIKeyList;
	/// <summary>
	/// Reasons that count as GET rather than DEPOSIT when the amount is zero or positive.
	/// </summary>
	private readonly string[] strGetKeyList = new string[]{
				"bankbook_quest", 
				"bankbook_challenge_dev", 
				"bankbook_challenge_dev_penalty", 
				"bankbook_revenge", 
				"bankbook_pvp", 
				"bankbook_siege", 
				"bankbook_treasure"
																							};

	/// <summary>
	/// Indexed by gender: element 0 is used for MALE and element 1 for any other value, so at least
	/// two entries are needed.
	/// </summary>
	public ExtendScrollCoupleBankBook.GenderSpriteData[] sprManAndWomanIcon;

	private GameLib.NetData.CoupleBankBookData data;

	public void SetCondition(GameLib.NetData.CoupleBankBookData pBankBookData)
	{
		data = pBankBookData;

		// The grid size follows the entry count, so a later change to data.list is not reflected
		// until SetCondition is called again.
		gridMaxAmount = data.list.Count;
	}

	private void GetChangeCoupleBankBookData(GameLib.NetData.CoupleBankBookData.BankBookDetail pBookDetailData, Action<ITEM_TYPE, Sprite, string> pCallback)
	{
		ExtendScrollCoupleBankBook.ITEM_TYPE typeUI = ExtendScrollCoupleBankBook.ITEM_TYPE.USE;

		// A negative amount stays USE; zero or more is DEPOSIT unless the reason is listed. For
		// example, amount 0 with reason "bankbook_pvp" becomes GET, while amount -5 with the same
		// reason stays USE.
		if(pBookDetailData.amount >= 0)
		{
			typeUI = ExtendScrollCoupleBankBook.ITEM_TYPE.DEPOSIT;

			for(int i=0; i<strGetKeyList.Length; i++)
			{
				if(strGetKeyList[i].Equals(pBookDetailData.reason_type))
				{
					typeUI = ExtendScrollCoupleBankBook.ITEM_TYPE.GET;
					break;
				}
			}
		}

		ExtendScrollCoupleBankBook.GenderSpriteData gender = sprManAndWomanIcon[(!(pBookDetailData.sex.Equals(GameLib.AVATAR_GENDER.MALE))) ? 1 : 0];

		Sprite genderIcon = null;
		switch(typeUI) {
		case ExtendScrollCoupleBankBook.ITEM_TYPE.GET:
			genderIcon = gender.sprGet;
			break;
		case ExtendScrollCoupleBankBook.ITEM_TYPE.DEPOSIT:
			genderIcon = gender.sprDeposit;
			break;
		default:
			genderIcon = gender.sprUse;
			break;

		}

		string detail = (!dicDataUIKeyList.ContainsKey(pBookDetailData.reason_type)) ? string.Empty : dicDataUIKeyList[pBookDetailData.reason_type];

		if(pCallback != null)
		{
			pCallback(typeUI, genderIcon, detail);
		}
	}

	protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
		ItemCoupleBankBook item = obj.GetComponent<ItemCoupleBankBook>();

		GetChangeCoupleBankBookData(data.list[itemIdx], delegate(ExtendScrollCoupleBankBook.ITEM_TYPE pItemType, Sprite pGenderIcon, string pStrDetail)
		                            {
			// The entry is read again from data.list with the same index, so the row receives the
			// same entry that was classified.
			item.OnUpdate(data.list[itemIdx], pItemType, pGenderIcon, pStrDetail);
		});
    }
}
