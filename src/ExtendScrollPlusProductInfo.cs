/*
 * Drives a scroll list of plus products: SetCondition stores the shared purchase state and product
 * list and sets gridMaxAmount to the product count, then OnUpdateItemControll passes that state
 * and the product at its index to the row's ItemPlusProduct.
 */
using System.Collections.Generic;
using static GameLib.NetData;

public class ExtendScrollPlusProductInfo : ScrollLimitedController
{
    #region Functions

    UIPackage.OnShowObtainInfoCallback onShowObtainInfoCallback;
    List<PlusProduct> productList;
    bool bExistBasicItem;
    int buyCnt;

    public void SetCondition(bool pIsExistBasicItem, int pBuyCnt, List<PlusProduct> pList, UIPackage.OnShowObtainInfoCallback pShowObtainInfoCallback)
    {
        bExistBasicItem = pIsExistBasicItem;
        buyCnt = pBuyCnt;
        productList = pList;
        onShowObtainInfoCallback = pShowObtainInfoCallback;
        gridMaxAmount = pList.Count;
    }

    protected override void OnUpdateItemControll(int itemIdx, UnityEngine.GameObject obj)
    {
        var itemData = obj.GetComponent<ItemPlusProduct>();

        // itemIdx indexes productList directly, so it must stay below the count stored in
        // SetCondition.
        itemData.OnUpdate(bExistBasicItem, buyCnt, productList[itemIdx], onShowObtainInfoCallback);
    }

    #endregion
}
