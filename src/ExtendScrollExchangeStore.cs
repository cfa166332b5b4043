/*
 * Feeds a list of exchange-store entries into the inherited limited scroll grid. SetCondition
 * stores the size type, the list and the usable flag, sets the row count and calls Init. Each
 * visible row is then filled by OnUpdateItemControll, which also hands on the buy callback.
 * IncreaseBuyCnt raises one entry's stock count by product id and then refreshes the rows.
 */
using GameLib;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExtendScrollExchangeStore : ScrollLimitedController
{
    //private member variable
    private PopExchangeStore.OnExchangeCallback onExchangeCallback;

    private List<PopExchangeStore.ExchangeParam> exchangeList = new List<PopExchangeStore.ExchangeParam>();

    private bool bStoreUse;

    private int gridItemSizeType;

    public PopExchangeStore.OnExchangeCallback OnExchangeListener
    {
        set { onExchangeCallback = value; }
    }

    public void SetCondition(int pGridItemSizeType, List<PopExchangeStore.ExchangeParam> pExchangeList, bool pIsStoreUse)
    {
        gridItemSizeType = pGridItemSizeType;
        // The list is kept by reference, so IncreaseBuyCnt changes entries the caller also holds.
        exchangeList = pExchangeList;
        bStoreUse = pIsStoreUse;
        gridMaxAmount = exchangeList.Count;

        Init();
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        var item = obj.GetComponent<ItemExchangeStore>();
        item.OnBuyListener = onExchangeCallback;
        // itemIdx indexes exchangeList directly, so it must stay below the Count set in
        // SetCondition.
        item.OnUpdate(gridItemSizeType, exchangeList[itemIdx], bStoreUse);
    }

    public void IncreaseBuyCnt(string pID)
    {
        var index = -1;

        for (var i = 0; i < exchangeList.Count; i++) {
            // Only the first entry whose prodId matches is changed, and an unknown id returns
            // without a refresh.
            if (exchangeList[i].prodId.Equals(pID)) { index = i; break; }
        }

        if (index < 0) { return; }

        exchangeList[index].stockCnt++;

        // Once the grid has loaded, only the rows are redrawn; otherwise Init runs again.
        if (isCompleteGridLoad) { UpdateItems(); }
        else { Init(); }
    }
}
