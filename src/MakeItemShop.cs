/*
 * Builds the item shop's offer list and shows the part of it that belongs to the selected tab.
 * Ready stores the page, and its grid receives all output. CheckTab wires tab buttons to
 * UpdateTab, which changes nowTab and runs the caller's refresh action. InitItemList fills the
 * shared itemList with gacha offers built from the price data, and with store entries from the
 * table when it holds no non-gacha entry yet. UpdateGrid filters that list by tab, then uses and
 * clears any id set by SetMoveItemId. Ready must run before UpdateGrid.
 */
using GameLib;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MakeItemShop : MonoBehaviour, IItemShop
{
    /// <summary>
    /// Tab values are cast straight from button indexes in CheckTab, so their order must match
    /// prefixKey. Because GetTypeCnt returns 2, Ticket gets no button there and is reached only
    /// through UpdateTab.
    /// </summary>
    public enum Tab
    {
        Treasure = 0,
        Item = 1,
        Ticket = 2,
    }

    private MainUIItemShop pageItempShop;
    private Tab nowTab = Tab.Treasure;
    /// <summary>
    /// The {0} is filled in GetTipKey with a random number, so for example 2 gives "T_I_02".
    /// </summary>
    private readonly string TREASURE_TIP_PREFIX = "T_I_0{0}";
    private readonly string ITEM_TIP_PREFIX = "T_I_1{0}";

    /// <summary>
    /// Indexed by tab index in CheckTab to label the button, so its length must cover every index
    /// below GetTypeCnt.
    /// </summary>
    private readonly string[] prefixKey = { "GIEQ", "GIIQ" };
    private NetData.CoolTimeGacha.Price priceInfo;

    /// <summary>
    /// Holds gacha offers and store entries together. UpdateGrid splits them by itemType for each
    /// tab.
    /// </summary>
    List<ShopHelper.ItemShopParam> itemList = new List<ShopHelper.ItemShopParam>();
    /// <summary>
    /// Used by one UpdateGrid call only, which clears it.
    /// </summary>
    private string strMoveItemId;


    public void Ready(MainUIItemShop pPage)
    {
        pageItempShop = pPage;
    }

    public void SetMoveItemId(string pMoveItemId)
    {
        strMoveItemId = pMoveItemId;
    }

    /// <summary>
    /// With pEnforce false, reselecting the current tab does nothing. Pass true to rerun the
    /// refresh action anyway.
    /// </summary>
    public void UpdateTab(Tab pTab, System.Action pUpdateTabAction, bool pEnforce = false)
    {
        if (nowTab == pTab && pEnforce == false)
        {
            return;
        }

        nowTab = pTab;
        pUpdateTabAction();
    }

    public bool CheckTab(Button pBtn, int pIdx, System.Action pUpdateTabAction)
    {
        // Indexes at or above GetTypeCnt return false and leave the button untouched.
        bool bResult = pIdx < GetTypeCnt();
        if (bResult)
        {
            pBtn.GetComponentInChildren<Text>(true).text = NetTable.GetUITxt(string.Format("{0}", prefixKey[pIdx]));
            // The lambda captures pIdx, so each button switches to its own tab. Each call adds
            // another listener.
            pBtn.onClick.AddListener(() =>
            {
                UpdateTab((Tab)pIdx, pUpdateTabAction);
            });
        }

        return bResult;
    }

    public Tab GetNowTab()
    {
        return nowTab;
    }

    public int GetTabIdx()
    {
        return (int)nowTab;
    }

    public bool IsNowTab(int pIdx)
    {
        return GetTabIdx() == pIdx;
    }


    /// <summary>
    /// Returns the index unchanged.
    /// </summary>
    public int GetTabIdx(int pIdx)
    {
        return pIdx;
    }

    public int GetTypeCnt()
    {
        return 2;
    }

    public void InitItemList(List<NetData.CoolTimeGacha.Cool> list = null, NetData.CoolTimeGacha.Price pPrice = null)
    {
        priceInfo = pPrice;
        bool bNonNullPrice = priceInfo != null;

        // Gacha offers are rebuilt only for a non-empty list. A non-empty list with a null price
        // clears them and adds none, while a null or empty list keeps the existing ones.
        if (list != null && list.Count > 0)
        {
            itemList.RemoveAll(x => (x.itemType == GameLib.ShopHelper.ItemType.Gacha));

            if (bNonNullPrice)
            {
                // rb2
                if (pPrice.rb2 > 0)
                {
                    // Each priced tier adds a single offer and a 10x offer whose price is ten
                    // times the unit, so a unit price of 30 gives 30 and 300. A price of zero or
                    // less skips the tier.
                    var param = new ShopHelper.ItemShopParam(UIHelper.Money.rb, ShopHelper.GachaType.rb2, 1, priceInfo.rb2, null, NetManager.ServerTime);
                    itemList.Add(param);

                    var param10 = new ShopHelper.ItemShopParam(UIHelper.Money.rb, ShopHelper.GachaType.rb2, 10, priceInfo.rb2 * 10, null, NetManager.ServerTime);
                    itemList.Add(param10);
                }

                // rb1
                if (pPrice.rb1 > 0)
                {
                    var param = new ShopHelper.ItemShopParam(UIHelper.Money.rb, ShopHelper.GachaType.rb1, 1, priceInfo.rb1, null, NetManager.ServerTime);
                    itemList.Add(param);

                    var param10 = new ShopHelper.ItemShopParam(UIHelper.Money.rb, ShopHelper.GachaType.rb1, 10, priceInfo.rb1 * 10, null, NetManager.ServerTime);
                    itemList.Add(param10);
                }

                // rb
                NetData.CoolTimeGacha.Cool matchingItem = null;
                if (pPrice.rb > 0)
                {
                    // The first Cool whose quality equals the currency name becomes the single
                    // offer's entry. It stays null when none matches.
                    string sQulity = UIHelper.Money.rb.ToString();
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i].quality.Equals(sQulity))
                        {
                            matchingItem = list[i];
                            break;
                        }
                    }
                    var param = new ShopHelper.ItemShopParam(UIHelper.Money.rb, ShopHelper.GachaType.rb, 1, priceInfo.rb, matchingItem, NetManager.ServerTime);
                    itemList.Add(param);

                    {
                        // The 10x offers never carry a Cool entry and use DateTime.MinValue
                        // instead of the server time.
                        var param10 = new ShopHelper.ItemShopParam(UIHelper.Money.rb, ShopHelper.GachaType.rb, 10, priceInfo.rb * 10, null, System.DateTime.MinValue);
                        itemList.Add(param10);
                    }
                }

                // dn
                if (pPrice.dn > 0)
                {
                    string sQulity = UIHelper.Money.dn.ToString();
                    matchingItem = null;
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i].quality.Equals(sQulity))
                        {
                            matchingItem = list[i];
                            break;
                        }
                    }
                    var param = new ShopHelper.ItemShopParam(UIHelper.Money.dn, ShopHelper.GachaType.dn, 1, priceInfo.dn, matchingItem, NetManager.ServerTime);
                    itemList.Add(param);

                    {
                        var param10 = new ShopHelper.ItemShopParam(UIHelper.Money.dn, ShopHelper.GachaType.dn, 10, priceInfo.dn * 10, null, System.DateTime.MinValue);
                        itemList.Add(param10);
                    }
                }

                // sc
                if (pPrice.sc > 0)
                {
                    string sQulity = UIHelper.Money.sc.ToString();
                    matchingItem = null;
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i].quality.Equals(sQulity))
                        {
                            matchingItem = list[i];
                            break;
                        }
                    }

                    // Unlike the rb and dn single offers, the sc single offer is stamped with
                    // DateTime.MinValue.
                    var param = new ShopHelper.ItemShopParam(UIHelper.Money.sc, ShopHelper.GachaType.sc, 1, priceInfo.sc, matchingItem, System.DateTime.MinValue);
                    itemList.Add(param);

                    {
                        var param10 = new ShopHelper.ItemShopParam(UIHelper.Money.sc, ShopHelper.GachaType.sc, 10, priceInfo.sc * 10, null, System.DateTime.MinValue);
                        itemList.Add(param10);
                    }

                }

            }
        }

        // Store entries are added only while no non-gacha entry exists, so later calls do not
        // duplicate them.
        if (!itemList.Exists(x => (x.itemType != GameLib.ShopHelper.ItemType.Gacha)))
        {
            // This local hides the itemList field, so the entries are added through this.itemList
            // below.
            List<ItemStoreParam> itemList = NetTable.GetItemStoreList();
            // OrderBy on a bool puts false first, so grades below the user's come before the rest.
            // The sort is stable, so table order holds within each group.
            List<ItemStoreParam> sortList = itemList.OrderBy(x => x.grade >= NetManager.user.grade).ToList();
            for (int i = 0; i < sortList.Count; i++)
            {
                ItemStoreParam ist = sortList[i];

                // Entries whose view flag fails IsBuyAbleItem are never listed.
                if (ShopHelper.IsBuyAbleItem(ist.view) == false)
                {
                    continue;
                }

                // Gift items are hidden while the iOS option is enabled.
                if (ist.item_type == (int)ShopHelper.ItemType.ItemGift && NetManager.EnableIOSOption == true)
                {
                    continue;
                }

                // The table's revalue_type is converted to the currency enum used by the offer.
                UIHelper.Money price_type = UIHelper.ConvertToMoney(ist.revalue_type);
                ShopHelper.ItemShopParam param = new ShopHelper.ItemShopParam(ist.item_id, ist.thumb, ist.item_type, price_type, ist.revalue, ist.view, ist.lvl, ist.grade);
                this.itemList.Add(param);
            }
        }
    }

    public string GetTipKey()
    {
        string sTipKey;
        switch (nowTab)
        {
            case Tab.Treasure:
                // Random.Range with ints excludes the upper bound, so this picks 1 to 3. The Item
                // tab below picks 1 to 6.
                sTipKey = string.Format(TREASURE_TIP_PREFIX, Random.Range(1, 4));
                break;
            case Tab.Item:
                sTipKey = string.Format(ITEM_TIP_PREFIX, Random.Range(1, 7));
                break;
            default:
                // Ticket has no tips, so the method returns an empty string without a table
                // lookup.
                sTipKey = string.Empty;
                break;
        }

        if (!string.IsNullOrEmpty(sTipKey))
        {
            return NetTable.GetUITxt(sTipKey);
        }

        return string.Empty;
    }

    public void UpdateGrid()
    {
        // This local list is the filtered result. The this.itemList field stays unchanged.
        List<ShopHelper.ItemShopParam> itemList = new List<ShopHelper.ItemShopParam>();
        Tab tab = GetNowTab();
        switch (tab)
        {
            case Tab.Treasure:
                {
                    for (int i = 0; i < this.itemList.Count; ++i)
                    {
                        if (this.itemList[i].itemType == GameLib.ShopHelper.ItemType.Gacha)
                        {
                            itemList.Add(this.itemList[i]);
                        }
                    }
                }
                break;
            case Tab.Item:
                {
                    for (int i = 0; i < this.itemList.Count; ++i)
                    {
                        // ItemCnt entries are kept out of the Item tab because the Ticket tab
                        // shows them.
                        if (this.itemList[i].itemType != GameLib.ShopHelper.ItemType.Gacha && this.itemList[i].itemType != GameLib.ShopHelper.ItemType.ItemCnt)
                        {
                            itemList.Add(this.itemList[i]);
                        }
                    }
                }
                break;
            case Tab.Ticket:
                {
                    for (int i = 0; i < this.itemList.Count; ++i)
                    {
                        if (this.itemList[i].itemType == GameLib.ShopHelper.ItemType.ItemCnt)
                        {
                            itemList.Add(this.itemList[i]);
                        }
                    }
                }
                break;
        }

        pageItempShop.gridItemShop.SetCondition(UIHelper.CheckPage.ITEMSHOP, itemList);
        // The pending id is cleared before it is used, so a later refresh does not scroll to it
        // again.
        string sForMoveItemId = strMoveItemId;
        strMoveItemId = string.Empty;

        if (string.IsNullOrEmpty(sForMoveItemId))
        {
            // With no pending id, the grid scrolls to the first entry.
            pageItempShop.gridItemShop.MoveGridItems(0, true);
        }
        else
        {
            int key = -1;
            for (int i = 0; i < itemList.Count; i++)
            {
                if (itemList[i].itemID.Equals(sForMoveItemId))
                {
                    key = i;
                    break;
                }
            }
            // If the id is not in this tab's list, MoveGridItems is not called, and the grid keeps
            // whatever position SetCondition left.
            if (key >= 0)
            {
                pageItempShop.gridItemShop.MoveGridItems(key, true);
            }
        }
    }
}
