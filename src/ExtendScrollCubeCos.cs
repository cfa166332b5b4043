/*
 * Feeds a four-column costume grid and pads the list with null entries so the last row is full.
 * Each slot also gets the selection callback.
 */
using GameLib;
using System.Collections.Generic;
using UnityEngine;

public class ExtendScrollCubeCos : ScrollLimitedController
{
    MainUISecretCube.OnSelectCostume onSelectCallback;
    List<ShopHelper.CostumeShopParam> viewList;

    public MainUISecretCube.OnSelectCostume OnSelectCallback
    {
        set
        {
            onSelectCallback = value;
        }
    }

    public void SetCondition(List<ShopHelper.CostumeShopParam> pList)
    {
        viewList = viewList ?? new List<ShopHelper.CostumeShopParam>();
        viewList.Clear();

        viewList = new List<ShopHelper.CostumeShopParam>(pList);

        // Padding is added to the copy, so the caller's list stays unchanged. gridMaxAmount must
        // count the padded entries.
        SetEmptySlot();
        gridMaxAmount = viewList.Count;
    }

    // 빈슬롯 만들기
    void SetEmptySlot()
    {
        // 슬롯에 들어갈 갯수
        var viewCount = viewList.Count;
        // 라인에 채워지는 갯수
        var remainCount = viewCount % 4;

        // 라인에 꽉차있는 경우
        if (remainCount == 0 && viewCount > 0)
            return;

        // 3개가 들어있으면 1개 남기
        var remainSlot = viewCount != 0 ? 4 - remainCount : 4;
        // For example, 6 items leave a remainder of 2, so 2 nulls make 8. An empty list gets one
        // full row of 4.
        for (var i = 0; i < remainSlot; i++)
            viewList.Add(null);
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        var slot = obj.GetComponent<ItemCubeCos>();
        slot.OnUpdate(viewList[itemIdx]);
        slot.OnSelectCallback = onSelectCallback;
    }
}
