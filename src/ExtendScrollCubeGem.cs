/*
 * Feeds a five-column gem grid and pads it with null entries to at least four full rows. Each slot
 * also gets the selection callback.
 */
using GameLib;
using System.Collections.Generic;
using UnityEngine;

public class ExtendScrollCubeGem : ScrollLimitedController
{
    MainUISecretCube.OnSelectGem onSelectCallback;

    List<MainUISecretCube.GemMaterial> viewList;

    public MainUISecretCube.OnSelectGem OnSelectCallback
    {
        set
        {
            onSelectCallback = value;
        }
    }

    public void SetCondition(List<MainUISecretCube.GemMaterial> pList)
    {
        viewList = viewList ?? new List<MainUISecretCube.GemMaterial>();
        viewList.Clear();

        viewList = new List<MainUISecretCube.GemMaterial>(pList);

        SetEmptySlot();
        gridMaxAmount = viewList.Count;
    }

    // 빈슬롯 만들기
    void SetEmptySlot()
    {
        // 슬롯에 들어갈 갯수
        var viewCount = viewList.Count;
        // 라인에 채워지는 갯수
        var remainCount = viewCount % 5;

        // 라인에 꽉차있는 경우
        if (remainCount == 0 && viewCount >= 20)
            return;

        // Under 20 entries, the list is filled up to 20 (7 → 13 nulls). From 20 up, only the last
        // row is completed (23 → 2 nulls → 25).
        var remainSlot = viewCount >= 20 ? 5 - remainCount : 20 - viewCount;
        for (var i = 0; i < remainSlot; i++)
            viewList.Add(null);
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        var slot = obj.GetComponent<ItemCubeGem>();
        slot.OnUpdate(viewList[itemIdx]);
        // Null padding entries reach OnUpdate just like real gems, and the callback is set again
        // on each binding.
        slot.OnSelectCallback = onSelectCallback;
    }
}
