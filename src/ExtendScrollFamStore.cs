/*
 * Fills the store grid with FamStoreItem entries plus null padding slots, and routes buy clicks
 * from rows to the callback given in SetCondition.
 */
using System.Collections.Generic;
using GameLib;
using static GameLib.FamHelper;
using static GameLib.NetData;
using UnityEngine;

public class ExtendScrollFamStore : ScrollLimitedController
{
    private ElementFamStore.OnBuyItemCallback onBuyItemCallback;
    private List<FamStoreItem> showList;
    private int storeLv;

    readonly int MIN_VIEW_CNT = 10;

    public void SetCondition(int pStoreLv, List<FamStoreItem> pShowList, ElementFamStore.OnBuyItemCallback pCallback)
    {
        onBuyItemCallback = pCallback;

        storeLv = pStoreLv;
        showList = pShowList;

        // Padding runs before the count is taken, so the null slots are counted as grid items.
        FitViewCount();

        gridMaxAmount = showList.Count;
    }

    private void FitViewCount()
    {
        int cntFitView = 0;
        // With 7 items, 3 nulls are added to reach 10. With gridMaxRow 4 and 13 items, 3 nulls are
        // added to make 16.
        if (showList.Count < MIN_VIEW_CNT)
        {
            cntFitView = MIN_VIEW_CNT - showList.Count;
        }
        else if (showList.Count % gridMaxRow != 0)
        {
            cntFitView = gridMaxRow - showList.Count % gridMaxRow;
        }

        for (int i = 0; i < cntFitView; i++)
        {
            // The nulls are appended to the caller's list itself.
            showList.Add(null);
        }
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        ItemFamStore item = obj.GetComponent<ItemFamStore>();
        // Each row receives storeLv along with its item, which may be a null padding slot.
        item.OnUpdate(storeLv, showList[itemIdx], OnBuy);
    }

    // -----------------------------------------------------------------------
    private void OnBuy(FamStoreItem pObtain)
    {
        if(onBuyItemCallback != null)
        {
            onBuyItemCallback(pObtain);
        }
    }
}
