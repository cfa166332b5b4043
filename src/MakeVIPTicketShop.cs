/*
 * Runs the VIP ticket shop on the item-shop page, with three tabs: Item, Costume and Riding.
 * CheckTab labels each tab button and wires it to UpdateTab, which stores the selected tab in
 * nowTab and calls the page's refresh callback. UpdateGrid reads the VIP ticket table, keeps the
 * rows whose shop type maps to the current tab, and for costumes resolves each item id to the
 * player's gender before filling the grid. Ready must run before UpdateGrid, because the grid
 * belongs to the stored page.
 */
using GameLib;
using static GameLib.UIHelper;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MakeVIPTicketShop : MonoBehaviour, IItemShop
{
	// ================================================================================================================

	private MainUIItemShop pageItempShop;
	private Tab nowTab;
	/// <summary>
	/// Text keys for the tab labels, indexed by Tab value; the length matches GetTypeCnt.
	/// </summary>
	private readonly string[] prefixKey = {"vipshop_tab1","vipshop_tab2","vipshop_tab3"};
	public enum Tab
	{
		Item, Costume, Riding
	}

	private List<VipTicketShopParam> itemList;

	// ----------------------------------------------------------------------------------------------------------------

	public void Ready( MainUIItemShop pPage )
	{
		pageItempShop = pPage;
	}

	// ----------------------------------------------------------------------------------------------------------------

	public void UpdateTab( Tab pTab, Action pUpdateTabAction, bool pEnforce=false )
	{
		// Reselecting the current tab skips the refresh unless pEnforce is true.
		if (!pEnforce && nowTab == pTab)
			return;

		nowTab = pTab;
		pUpdateTabAction();
	}

	// ----------------------------------------------------------------------------------------------------------------

	public bool CheckTab( Button pBtn, int pIdx, Action pUpdateTabAction )
	{
		bool bVis = (pIdx < GetTypeCnt());

		if ( bVis )
		{
			// bVis limits pIdx to 0 to 2, so the prefixKey lookup stays in range.
			pBtn.GetComponentInChildren<Text>(true).text = GameLib.NetTable.GetUITxt( string.Format("{0}", prefixKey[pIdx]) );
			pBtn.onClick.AddListener( () => 
			{
				UpdateTab( (Tab)pIdx, pUpdateTabAction);
			});
		}

		return bVis;
	}

	// ----------------------------------------------------------------------------------------------------------------

	public Tab GetNowTab()
	{
		return nowTab;
	}

	// ----------------------------------------------------------------------------------------------------------------

	public int GetTabIdx()
	{
		return (int)nowTab;
	}

	public bool IsNowTab(int pIdx)
	{
		return GetTabIdx() == pIdx;
	}


	// ----------------------------------------------------------------------------------------------------------------

	public int GetTabIdx( int pIdx )
	{
		return pIdx;
	}

	// ----------------------------------------------------------------------------------------------------------------

	public string GetTipKey()
	{
		// Returns the looked-up notice text, not the key itself.
		return GameLib.NetTable.GetUITxt( "vipshop_notice" );
	}

	// ----------------------------------------------------------------------------------------------------------------

	public int GetTypeCnt()
	{
		return 3;
	}

	// ----------------------------------------------------------------------------------------------------------------

	public Tab GetVipShopTabType( int pShopType )
	{
		// shop_type 1 maps to Item and 2 to Costume; any other value, including 0 or 3, falls
		// through to Riding.
		if ( pShopType == 1 )
		{
			return Tab.Item;
		}
		else if ( pShopType == 2 )
		{
			return Tab.Costume;
		}
		else
		{
			return Tab.Riding;
		}
	}

	// ----------------------------------------------------------------------------------------------------------------

	public void UpdateGrid()
	{
		List<VipTicketShopParam> newItemList = new List<VipTicketShopParam>();

		switch( GetNowTab() )
		{
		case Tab.Item:
			{
				List<VipTicketShopParam> list = GameLib.NetTable.GetVipTicketShopList();
				for (int i = 0; i < list.Count; ++i)
				{
					if (GetVipShopTabType(list[i].shop_type) == Tab.Item)
						newItemList.Add(list[i]);
				}
			}
			break;
		case Tab.Costume:
			{
				AvatarCostumeParam costumeData = null;
				List<VipTicketShopParam> list = GameLib.NetTable.GetVipTicketShopList();
				for (int i = 0; i < list.Count; ++i)
				{
					if (GetVipShopTabType(list[i].shop_type) != Tab.Costume)
						continue;

					string itemId = list[i].item_id;
					// An id without '|' gives one token, and that row is added unchanged by the
					// else branch below.
					string[] tokens = itemId.Split( '|' );
					if( tokens.Length >= 2 )
					{
						int nId;
						int nId2;
						// The non-short-circuit | runs both parses, so nId and nId2 are always
						// assigned; a token that fails to parse leaves 0. For "100|200", set 100
						// is tried for the player's sex, then 200; if neither is found,
						// costumeData stays null and the row is dropped.
						if( int.TryParse( tokens[0], out nId ) | int.TryParse( tokens[1], out nId2 ) )
						{
							costumeData = NetTable.GetAvatarCostumeParamSetIDAndGenderAndNotEqualsRevalue(nId, NetManager.user.sex, 0);
							if( costumeData != null )
							{
								itemId = nId.ToString();
							}
							else
							{
								costumeData = NetTable.GetAvatarCostumeParamSetIDAndGenderAndNotEqualsRevalue(nId2, NetManager.user.sex, 0);
								if( costumeData != null )
								{
									itemId = nId2.ToString();
								}
							}
						}
						else
						{
							// For non-numeric pairs, a male player gets the token starting with
							// "m" and a female player gets the other one; for "m_a|f_a", male
							// gives "m_a" and female gives "f_a".
							if( GameLib.UIHelper.GetGenderFromString( NetManager.user.GetGender() ) == UIHelper.Gender.m )
							{
								itemId = (!tokens[0].StartsWith("m")) ? tokens[1] : tokens[0];
							}
							else
							{
								itemId = (!tokens[0].StartsWith("m")) ? tokens[0] : tokens[1];
							}

							costumeData = NetTable.GetAvatarCostumeParam( itemId, NetManager.user.sex );
						}
					}
					else
					{
						newItemList.Add(list[i]);
						continue;
					}

					if( costumeData != null )
					{
						// The resolved id is written to a new param built from the row, not to the
						// table row itself.
						var param = new VipTicketShopParam(list[i]);
						param.item_id = itemId;
						newItemList.Add(param);
					}
				}				
			}
			break;
		case Tab.Riding:
			{
				List<VipTicketShopParam> list = GameLib.NetTable.GetVipTicketShopList();
				for (int i = 0; i < list.Count; ++i)
				{
					if (GetVipShopTabType(list[i].shop_type) == Tab.Riding)
						newItemList.Add(list[i]);
				}
			}
			break;
		default:
			break;
		}

		// Resets the scroll position before the new list is shown.
		pageItempShop.gridVipShop.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		pageItempShop.gridVipShop.SetCondition( GameLib.UIHelper.CheckPage.VIP_TICKETSHOP, newItemList );
	}

	// ================================================================================================================
}
