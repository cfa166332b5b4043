/*
 * Lists nickname deco items in a scroll grid. Initialized stores the server products, the nickname
 * params and the shop, and it sets the count from the params. Active builds the grid the first
 * time and only refreshes it afterwards.
 */
using System.Collections.Generic;
using GameLib;
using UnityEngine;

public class ExtendScrollNick : ScrollLimitedController
{
	#region [Private]
	private List<DecoShopParam> nickShopParamList = new List<DecoShopParam> ();
	private List<NetData.DecoItemProduct> nickDecoItemList;
	private MainUIDecoShop shop;
	#endregion
	
	#region [Public_Method]		
	public void Initialized(List<NetData.DecoItemProduct> pItemProductList, List<DecoShopParam> pItemList, MainUIDecoShop pShop)
	{
		this.nickDecoItemList = pItemProductList;
		this.nickShopParamList = pItemList;
		this.shop = pShop;
		this.gridMaxAmount = nickShopParamList.Count;
	}

	public const float MinMaxViewPosY = 3.6f;
    public void Active()
	{
        if (!isCompleteGridLoad)
        {
            Init(true);
        }
        else
        {
            UpdateItems();
        }
    }
    #endregion		
    #region [Protected_Method]		
    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        ItemNickNameDecoSlot item = obj.GetComponentInChildren<ItemNickNameDecoSlot>();
		// Skips slots whose object and children have no ItemNickNameDecoSlot, and indexes past the
		// end of the param list.
		if (item == null || nickShopParamList.Count <= itemIdx)
			return;

		var decoShopParam = nickShopParamList [itemIdx];
		NetData.DecoItemProduct decoItemProduct = null;
		// Uses the first product with a matching deco_id, or null if none matches.
		for (var i = 0; i < this.nickDecoItemList.Count; i++)
		{
			if (this.nickDecoItemList [i].deco_id.Equals (decoShopParam.deco_id))
			{
				decoItemProduct = this.nickDecoItemList [i];
				break;
			}
		}

		item.Init(decoShopParam, decoItemProduct, this.shop);
    }
    #endregion
}
