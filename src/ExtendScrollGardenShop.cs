using System.Collections.Generic;
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;

public class ExtendScrollGardenShop : ScrollLimitedController
{
    private List<GardenItemParam> showList;
    private List<FlowerBox> ownList;
    private PopGardenShop.OnSelectItemCallback onSelectCallback;

    #region ---- interface

    public void SetSelectListener(PopGardenShop.OnSelectItemCallback pCallback)
    {
        onSelectCallback = pCallback;
    }

    /// <summary>
    /// Owned-items mode builds one row per owned box, in the order the boxes are owned.
    /// </summary>
    public void SetCondition(List<FlowerBox> pOwnList)
    {
        showList = new List<GardenItemParam>();
        ownList = pOwnList;
        for (int i=0; i<ownList.Count; ++i)
        {
            GardenItemParam param = NetTable.GetGardenItemParam(ownList[i].acc_id);
            showList.Add(param);
        }

        gridMaxAmount = showList.Count;
    }
    /// <summary>
    /// For event character, item
    /// </summary>
    public void SetCondition(List<GardenItemParam> pShowList)
    {
        showList = pShowList;
        ownList = new List<FlowerBox>();

        gridMaxAmount = showList.Count;
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        GardenShopSlot slot = obj.GetComponent<GardenShopSlot>();

        // In owned-items mode each row uses the box at its own index. Otherwise the owned box is
        // matched to this row by comparing acc_id with item_id. The first match
        // wins, and null means the item is not owned. This is a linear search on every row
        // refresh.
        FlowerBox box = null;
        if (itemIdx < ownList.Count)
        {
            box = ownList[itemIdx];
        }
        for(int i=0; box == null && i<ownList.Count; ++i)
        {
            if(ownList[i].acc_id.Equals(showList[itemIdx].item_id))
            {
                box = ownList[i];
                break;
            }
        }

        slot.OnUpdate(showList[itemIdx], box, OnSelectItemCallback);
    }

    #endregion

    private void OnSelectItemCallback(bool pOwn, GardenItemParam pItem)
    {
        if (onSelectCallback != null)
        {
            onSelectCallback(pOwn, pItem);
        }
    }
}
