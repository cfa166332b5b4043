/*
 * Lists background deco items in a scroll grid and switches between a single-character list and a
 * couple list. Initialized must run first to store the server products, both param lists and the
 * shop. Active then picks the list, sets the count, and either builds or refreshes the grid.
 */
using System.Collections.Generic;
using GameLib;
using UnityEngine;

/// <summary>
/// 스킨 상점 배경 리스트
/// </summary>
public class ExtendScrollDecoBackground : ScrollLimitedController
{
    #region [Private]
	private List<NetData.DecoItemProduct> decoItemProductList;
    private List<DecoShopParam> charBgShopParamList;
	private List<DecoShopParam> coupleBgShopParamList;
    private MainUIDecoShop shop;
    private bool bSingle;
    #endregion

    #region [Public_Method]		
	public void Initialized(List<NetData.DecoItemProduct> pItemList, List<DecoShopParam> pCharBgShopParamList, List<DecoShopParam> pCoupleBgShopParamList, MainUIDecoShop pShop)
    {
        decoItemProductList = pItemList;
        charBgShopParamList = pCharBgShopParamList;
		coupleBgShopParamList = pCoupleBgShopParamList;
        shop = pShop;
    }

	/// <param name="pIsSingle">TRUE : 단일 배경, FALSE : 사랑방 배경</param>
	public void Active(bool pIsSingle)
	{
        bSingle = pIsSingle;
        // bSingle picks which param list sizes the grid. OnUpdateItemControll reads the same flag,
        // so the count and the indexed list always match.
        gridMaxAmount = !bSingle ? coupleBgShopParamList.Count : charBgShopParamList.Count;
        // The first activation calls Init(true). Once the grid has loaded, only UpdateItems runs.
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
        ItemBackgroundDecoSlot item = obj.GetComponent<ItemBackgroundDecoSlot>();
		var decoShopParam = !bSingle ? coupleBgShopParamList[itemIdx] : charBgShopParamList[itemIdx];
        NetData.DecoItemProduct decoItemProduct = null;
        // Takes the first server product with the same deco_id. If none matches, null is passed on
        // to the slot.
        for (var i = 0; i < this.decoItemProductList.Count; i++)
        {
            if (this.decoItemProductList[i].deco_id.Equals(decoShopParam.deco_id))
            {
                decoItemProduct = decoItemProductList[i];
                break;
            }
        }

        item.OnUpdate(decoShopParam, decoItemProduct, shop);
    }
#endregion
}
