/*
 * Feeds a scrolling list of PvP categories. SetCondition stores the categories, their display
 * strings and a click callback, and sets the grid size to the category count. Each item update
 * hands one category, its string and OnClickCategory to the item, and OnClickCategory forwards
 * clicks to the stored callback.
 */
using System.Collections.Generic;
using UnityEngine;
using GameLib;

public class ExtendScrollCategory : ScrollLimitedController
{
    public delegate void OnClickCategoryCallback(UIHelper.PvpCategory pClickCategory);
    private OnClickCategoryCallback onCategoryCallback;

    List<UIHelper.PvpCategory> categoryList;
    List<string> strCategoryList = new List<string>();

    public void SetCondition(List<UIHelper.PvpCategory> pCategories, List<string> pStrCategories, OnClickCategoryCallback pClickCategory)
    {
        onCategoryCallback = pClickCategory;

        categoryList = pCategories;
        // Read by the same index as categoryList, so it must hold at least as many entries or an
        // item update throws.
        strCategoryList = pStrCategories;
        gridMaxAmount = pCategories.Count;
    }

    private void OnClickCategory(UIHelper.PvpCategory pClickCategory)
    {
        if (onCategoryCallback != null)
            onCategoryCallback(pClickCategory);
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        ItemPvpCategory itemCategory = obj.GetComponent<ItemPvpCategory>();
        itemCategory.OnUpdate(categoryList[itemIdx], strCategoryList[itemIdx], OnClickCategory);
    }
}
