/*
 * Fills a three-column grid with the costumes for one part. SetCondition first rebuilds the list,
 * then initialises the grid. The rebuild adds owned costumes other than the equipped one, with
 * each set collapsed to a single entry, and sorts them by set ID. The equipped piece then goes in
 * front when it is owned or has a positive revalue in dn or rb, and null cells pad the list to a
 * multiple of three. Each cell forwards equip and buy events to the listeners; on equip it records
 * the selected costume ID, which UpdateSelected then marks across all created cells.
 */
using System.Collections.Generic;
using UnityEngine;
using GameLib;

public class ExtendScrollCoordiCostume : ScrollLimitedController
{
    PopMyCoordi.OnEquipItemCallback onEquipCallback;
    PopMyCoordi.OnBuyItemCallback onBuyCallback;

    public void SetEquipListener(PopMyCoordi.OnEquipItemCallback pCallback)
    {
        onEquipCallback = pCallback;
    }
    public void SetBuyListener(PopMyCoordi.OnBuyItemCallback pCallback)
    {
        onBuyCallback = pCallback;
    }

    List<AvatarCostumeParam> viewList = new List<AvatarCostumeParam>();

    /// <summary>
    /// Costume ID drawn as selected; an empty or null value means none.
    /// </summary>
    string strSelectID;
    /// <summary>
    /// Real entries, including the equipped piece, counted before the null padding is added.
    /// </summary>
    int itemCnt;

    public int ItemCount { get { return itemCnt; } }

    public void SetCondition(UIHelper.PartsCostume pParts, AvatarCostumeParam pParam)
    {
        UpdateViewList(pParts, pParam);
        Init(true, null);
    }

    public void UpdateSelectedID(string pID)
    {
        strSelectID = pID;
        UpdateSelected();
    }

    void UpdateViewList(UIHelper.PartsCostume pParts, AvatarCostumeParam pParam)
    {
        viewList.Clear();
        // A null pParam means nothing is equipped in this part, so every owned costume is listed
        // and no equipped piece is added.
        bool bEmpty = pParam == null;
        AddOwnItems(bEmpty, pParts, pParam);

        if (bEmpty == false)
        {
            AddEquipItem(pParam);
        }

        itemCnt = viewList.Count;

        AddEmptyItem();
        gridMaxAmount = viewList.Count;
    }

    void AddOwnItems(bool bEmptySlot, UIHelper.PartsCostume pParts, AvatarCostumeParam pParam)
    {
        List<NetData.Costume> costumeList = NetManager.invenCostume.GetCostumesListParts(pParts, true);
        int idx;

        for (idx = 0; idx < costumeList.Count; idx++)
        {
            string id = costumeList[idx].costume_id;
            AvatarCostumeParam param = NetTable.GetAvatarCostumeParam(id);
            if (param != null)
            {
                if (bEmptySlot == true)
                {
                    AddViewList(param);
                    continue;
                }

                if (bEmptySlot == false)
                {
                    // The equipped piece is skipped here: a single item when its ID matches, a set
                    // piece when it belongs to the equipped set. AddEquipItem adds it back in
                    // front.
                    if (param.set_id == 0 && param.costume_id.Equals(pParam.costume_id) == false)
                    {
                        AddViewList(param);
                        continue;
                    }

                    if (param.set_id > 0 && param.set_id != pParam.set_id)
                    {
                        AddViewList(param);
                        continue;
                    }
                }
            }
        }
        // Non-set items (set_id 0) sort before sets; List.Sort is not stable, so the order among
        // equal set_id values is not fixed.
        viewList.Sort(CalcCostumePriorty);
    }

    void AddEquipItem(AvatarCostumeParam pParam)
    {
        if (pParam == null)
        {
            return;
        }

        string type = pParam.revalue_type;
        UIHelper.Money currency = UIHelper.ConvertToMoney(type);
        // An equipped piece is still listed when it is not owned but has a revalue in dn
        // or in rb.
        bool bSaleEquip = (pParam.revalue > 0) && ((currency == UIHelper.Money.dn) || (currency == UIHelper.Money.rb));
        // Counts as owned when the inventory returns a costume for this ID.
        bool bInvenEquip = (NetManager.invenCostume.GetCostumesID(pParam.costume_id) != null);

        bool bSetItem = (pParam.set_id > 0);
        if (bSetItem == true)
        {
            // For a set, the equipped piece is listed only if the set has a piece in its top part,
            // yet the entry inserted is still pParam itself.
            List<AvatarCostumeParam> setItemList = ShopHelper.GetSetItemList(pParam.set_id);
            UIHelper.PartsCostume partsCostume = (UIHelper.PartsCostume)ShopHelper.GetSetItemTopParts(pParam.set_id);
            AvatarCostumeParam setAvatarCostume = null;
            for (int subIdx = 0; subIdx < setItemList.Count; subIdx++)
            {
                if (setItemList[subIdx].parts == partsCostume)
                {
                    setAvatarCostume = setItemList[subIdx];
                    break;
                }
            }
            if (setAvatarCostume == null)
            {
                return;
            }
            bSaleEquip = (pParam.revalue > 0) && ((currency == UIHelper.Money.dn) || (currency == UIHelper.Money.rb));
        }
        if (bInvenEquip || bSaleEquip)
        {
            // Inserted after the sort, so the equipped piece is always the first cell.
            viewList.Insert(0, pParam);
        }
    }

    void AddEmptyItem()
    {
        if (viewList.Count % 3 == 0)
        {
            return;
        }
        // Example: 7 entries give 7 % 3 = 1, so 2 nulls are added, making 9 cells.
        int revertCnt = 3 - (viewList.Count % 3);
        for (int idx = 0; idx < revertCnt; idx++)
        {
            AddViewList(null);
        }
    }

    int CalcCostumePriorty(AvatarCostumeParam x, AvatarCostumeParam y)
    {
        return x.set_id.CompareTo(y.set_id);
    }

    void AddViewList(AvatarCostumeParam pParam)
    {
        if (pParam == null)
        {
            viewList.Add(null);
            return;
        }

        // Single items are added only once each.
        if (pParam.set_id == 0)
        {
            if (viewList.Contains(pParam) == false)
            {
                viewList.Add(pParam);
            }
            return;
        }

        // A set piece stands for its whole set: the table entry for the set's top part is added
        // instead, once per set. Nothing is added when the table has no such entry.
        int setID = pParam.set_id;
        int parts = ShopHelper.GetSetItemTopParts(pParam.set_id);
        AvatarCostumeParam setAvatarCostume = NetTable.GetAvatarCostumeParamSetIDAndParts(setID, (UIHelper.PartsCostume)parts);
        if ((setAvatarCostume != null) && (viewList.Contains(setAvatarCostume) == false))
        {
            viewList.Add(setAvatarCostume);
        }
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        ItemShopCoordi shopCoordi = obj.GetComponent<ItemShopCoordi>();
        // Null padding cells are never marked equipped.
        bool bEquip = (viewList[itemIdx] == null) ? false : viewList[itemIdx].costume_id.Equals(strSelectID);
        shopCoordi.SetEquipListener((pEquip, pParam) =>
        {
            if (onEquipCallback != null)
            {
                onEquipCallback(pEquip, pParam);
            }

            if (pParam != null)
            {
                // Unequipping clears the selection to an empty string, which UpdateSelected treats
                // as no selection.
                UpdateSelectedID((pEquip == false ? string.Empty : pParam.costume_id));
            }
        });
        shopCoordi.SetBuyListener((pParam) =>
        {
            if(onBuyCallback != null)
            {
                onBuyCallback(pParam);
            }
        });
        shopCoordi.OnUpdate(viewList[itemIdx], bEquip);
    }

    void UpdateSelected()
    {
        // Walks gridItemList, the created cells, rather than viewList; cells without an
        // ItemShopCoordi are skipped.
        for (int itemIdx = 0; itemIdx < gridItemList.Count; itemIdx++)
        {
            ItemShopCoordi item = gridItemList[itemIdx].GetComponent<ItemShopCoordi>();
            if (item != null)
            {
                // Only a cell whose non-empty id equals the selected id is marked.
                item.UpdateSelected(string.IsNullOrEmpty(item.ItemID) == false && item.ItemID == strSelectID);
            }
        }
    }
}
