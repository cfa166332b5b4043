/*
 * Shows deco skin items in a scroll grid, filtered by skin type. Initialized stores the full param
 * list, the server products, the shop and the toggle groups. Active builds the filtered list and
 * then builds or refreshes the grid. Each slot gets its param, the matching product, a skin type
 * and the toggle group for its part.
 */
using GameLib;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 꾸미기 스킨
/// </summary>
public class ExtendScrollDecoSkin : ScrollLimitedController
{
	#region [Private]
	private List<NetData.DecoItemProduct> decoItemProductList;
    private List<DecoShopParam> decoSkinAllParamList;
    private List<DecoShopParam> decoSkinTypeParamList;
	private MainUIDecoShop shop;
    private UIHelper.DecoSkinType decoSkinType;
    private ToggleGroup[] toggleGroups;
    /// <summary>
    /// The order maps skin types to parts. Type n (n ≥ 1) filters on parts[n-1], and a part's
    /// position here also picks its entry in toggleGroups.
    /// </summary>
    private UIHelper.PartsCostume[] parts = new UIHelper.PartsCostume[]
    {
        UIHelper.PartsCostume.k,
        UIHelper.PartsCostume.h,
        UIHelper.PartsCostume.i,
        UIHelper.PartsCostume.j,
        UIHelper.PartsCostume.g
    };
    #endregion

	#region [Public_Method]		
    /// <summary>
    /// 꾸미기 상점 스킨  초기화 (최초 한번 함)
    /// </summary>
    /// <param name="pItemList"></param> <!--서버에서 내려오는 상품 리스트-->
    /// <param name="pDecoSkinParamList">GameLib에서 가지고 있는 데코 스킨 리스트</param>
    /// <param name="pShop"></param> <!--창 정보-->
    /// <param name="pToggleGroups"></param> <!--토글 그룹--> 토글 정비공에서 disable, enable을 하여 stack 에러가 생김... 이를 방지하기 위해 토글 그룹들을 가지고 있음
	public void Initialized(List<NetData.DecoItemProduct> pItemList, List<DecoShopParam> pDecoSkinParamList, MainUIDecoShop pShop, ToggleGroup[] pToggleGroups)
	{
		this.decoItemProductList = pItemList;
        decoSkinAllParamList = pDecoSkinParamList;
		this.shop = pShop;
        toggleGroups = pToggleGroups;
    }

    /// <summary>
    /// 꾸미기 상점 스킨 Active
    /// </summary>
    /// <param name="pDecoSkinType">DecoSkinType을 가지고 있음</param>
    public void Active(UIHelper.DecoSkinType pDecoSkinType)
    {
        // Type 0 shows every skin by sharing the full list rather than copying it.
        if ((int)pDecoSkinType == 0)
        {
            decoSkinTypeParamList = this.decoSkinAllParamList;
        }
		else
		{
            List<DecoShopParam> decoSkinList = new List<DecoShopParam>();
            for (int i=0; i< decoSkinAllParamList.Count; i++)
            {
                var data = decoSkinAllParamList[i];
                // Example: type 2 keeps only params whose parts equal parts[1], which is
                // PartsCostume.h.
                if (data.parts == parts[(int)pDecoSkinType-1])
                {
                    decoSkinList.Add(data);
                }
            }
            decoSkinTypeParamList = decoSkinList;
        }

        this.decoSkinType = pDecoSkinType;
        this.gridMaxAmount = decoSkinTypeParamList.Count;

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
        ItemDecoSkinSlot item = obj.GetComponent<ItemDecoSkinSlot>();
        DecoShopParam decoShopParam = decoSkinTypeParamList[itemIdx];

        NetData.DecoItemProduct decoItemProduct = null;
        // First-match lookup by deco_id; it stays null when no server product shares the id.
        for (var i = 0; i < this.decoItemProductList.Count; i++)
        {
            if (this.decoItemProductList[i].deco_id.Equals(decoShopParam.deco_id))
            {
                decoItemProduct = this.decoItemProductList[i];
                break;
            }
        }
        // Under type 0 the slot's type comes from its part. If FindIndex gives position 2 for part
        // i, the type is 3. The toggle group is always chosen by the param's part position,
        // whatever the active filter.
        item.OnUpdate(decoShopParam, decoItemProduct, this.shop, ((int)decoSkinType != 0) ? decoSkinType : (UIHelper.DecoSkinType)(parts.FindIndex(decoShopParam.parts) + 1), toggleGroups[parts.FindIndex(decoShopParam.parts)]);
    }
    #endregion
}
