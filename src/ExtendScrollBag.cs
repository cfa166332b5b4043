/*
 * Shows bag items in a limited scroll grid, padding the list with null entries so the grid draws
 * empty cells. SetCondition pads the list, sets the grid size and builds or refreshes the grid.
 * The base grid then calls OnUpdateItemControll for each cell, and a slot's selection reaches the
 * stored callback through OnSelect.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;
using static GameLib.UIHelper;

public class ExtendScrollBag : ScrollLimitedController
{
    public delegate void OnSelectCallBack(ObtainType type, string key);

    private OnSelectCallBack onSelectCallBack;

    private int MAX_PER_LINE = 5;
    private List<MainUIBag.BagItem> nowShowList = null;

    #region Request Callback

    public void SetCondition(List<MainUIBag.BagItem> itemList, OnSelectCallBack callback)
    {
        // The caller's list is used as it is and gets the null padding appended to it.
        nowShowList = itemList != null ? itemList : new List<MainUIBag.BagItem>();
        //人为计算是否要补空白格
        int delta = gridMinViewAmount - nowShowList.Count;
        // Below the minimum view count, the list is padded up to that count; otherwise the last
        // row is filled out to MAX_PER_LINE, e.g. 23 items leave 3 in the last row, so 2 nulls are
        // added.
        if (delta <= 0)
        {
            int lastRowCount = nowShowList.Count % MAX_PER_LINE;
            if (lastRowCount != 0)
            {
                delta = MAX_PER_LINE - lastRowCount;
            }
        }

        for (int i = 0; i < delta; ++i)
        {
            nowShowList.Add(null);
        }

        gridMaxAmount = nowShowList.Count;

        onSelectCallBack = callback;

        if (isCompleteGridLoad)
        {
            UpdateItems();
        }
        else
        {
            Init();
        }
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        BagGemSlot item = obj.GetComponentInChildren<BagGemSlot>();
        // Padding entries clear the slot and give it no callback.
        if (nowShowList[itemIdx] != null)
        {
            item.OnUpdate(nowShowList[itemIdx], OnSelect);
        }
        else
        {
            item.OnUpdate(null, null);
        }
    }

    /// <summary>
    /// Parses the key's last character: a key ending in "3" yields 2, and a non-digit last
    /// character yields 0.
    /// </summary>
    private int GetBgIdx(int itemIdx)
    {
        string count = nowShowList[itemIdx].key;
        string backret = count.Substring(count.Length - 1, 1);
        int key = 0;

        if (int.TryParse(backret, out key))
        {
            return key - 1;
        }

        return 0;
    }

    private void OnSelect(ObtainType type, string key)
    {
        if (onSelectCallBack != null)
        {
            onSelectCallBack(type, key);
        }
    }
    #endregion
}
