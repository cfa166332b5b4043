/*
 * Fills the cells of a recycled scroll list with shop entries, drawn either from regular item shop
 * data or from VIP ticket shop data. A SetCondition overload stores the page mode and one list,
 * sets the cell count, and then either refreshes cells that are already built or starts the first
 * build. The base controller then calls OnUpdateItemControll for each visible cell, and the page
 * mode sends that call to the matching fill method. Each fill method gives the slot its data, its
 * sprites and the stored buy callback, and refreshes content marks when the slot has them.
 */
using UnityEngine;
using System.Collections.Generic;
using GameLib;
using UnityEngine.UI;

public class ExtendScrollItemShop : ScrollLimitedController {

    /// <summary>
    /// The buy callbacks are handed to slots only when a cell is filled, so set them before
    /// SetCondition if the first cells drawn should already have them.
    /// </summary>
    private MainUIItemShop.OnBuyItemCallback onBuyItemCallback = null;
    private System.Action<VipTicketShopParam, RewardData, List<EventBoxParam>> onBuyShopCallback = null;

    public List<Sprite> sprRibbons;
    public List<Sprite> sprTreasures;
    /// <summary>
    /// Only one of viewList and vipShopViewList is set at a time. Each SetCondition overload fills
    /// one list and sets the other to null, and checkPage decides which list the cells read.
    /// </summary>
    private List<ShopHelper.ItemShopParam> viewList = null;
    private List<VipTicketShopParam> vipShopViewList = null;

    private UIHelper.CheckPage checkPage;

    //----------------------------------------------------------------------
    public void SetBuyListener(MainUIItemShop.OnBuyItemCallback pCallback) {
        onBuyItemCallback = pCallback;
    }

    //----------------------------------------------------------------------
    public void SetShopBuyListener(System.Action<VipTicketShopParam, RewardData, List<EventBoxParam>> pCallback) {
        onBuyShopCallback = pCallback;
    }

    //----------------------------------------------------------------------
    public void SetCondition(UIHelper.CheckPage pCheckPage, List<ShopHelper.ItemShopParam> pViewList) {
        checkPage = pCheckPage;

        viewList = pViewList;
        vipShopViewList = null;

        gridMaxAmount = viewList.Count;

        // If the grid is already loaded, the existing cells are refilled from the new list.
        // Otherwise Init builds the grid sized by gridMaxAmount.
        if (isCompleteGridLoad == true) {
            UpdateItems();
        }
        else {
            Init();
        }
    }
    public void SetCondition(UIHelper.CheckPage pCheckPage, List<VipTicketShopParam> pVipShopViewList)
    {
        checkPage = pCheckPage;

        viewList = null;
        vipShopViewList = pVipShopViewList;

        gridMaxAmount = vipShopViewList.Count;

        if (isCompleteGridLoad == true)
        {
            UpdateItems();
        }
        else
        {
            Init();
        }
    }

    //----------------------------------------------------------------------
    protected override void OnUpdateItemControll(int itemIdx, GameObject obj){
        // CheckPage values other than these two leave the cell untouched. checkPage must match the
        // overload that was used, because the other list is null.
        switch (checkPage) {
            case UIHelper.CheckPage.ITEMSHOP:
                UpdateItemShop(obj,itemIdx);
                break;

            case UIHelper.CheckPage.VIP_TICKETSHOP:
                UpdateVipTicketShop(obj, itemIdx);
                break;
        }

    }

    //----------------------------------------------------------------------
    private void UpdateItemShop(GameObject obj, int itemIdx) {

        ItemShopSlot item;
        ShopHelper.ItemShopParam param = viewList[itemIdx];

        Sprite sprIcon = null;

        // The treasure icon is the first sprite whose name equals itemID exactly. It stays null
        // for entries that are not gacha, or when no sprite name matches.
        if (param.itemType == ShopHelper.ItemType.Gacha) {
            for (int i = 0; i < sprTreasures.Count; i++) {
                if (sprTreasures[i].name.Equals(param.itemID)) {
                    sprIcon = sprTreasures[i];
                    break;
                }
            }
        }

        Sprite sprRibbon = null;

        // Ribbon index by currency: dn 2, da (medal) and unknown types 3. For rb, gacha uses 0 for
        // rb, 4 for rb2 and 1 otherwise, and non-gacha uses 2 for crew and 1 for the rest.
        // sprRibbons therefore needs at least five entries.
        switch (param.revalueType) {
            case UIHelper.Money.dn:
                sprRibbon = sprRibbons[2];
                break;

            case UIHelper.Money.da:
            default:
                sprRibbon = sprRibbons[3];
                break;

            case UIHelper.Money.rb:
                if (param.itemType == ShopHelper.ItemType.Gacha) {
                    if (param.gachaType == ShopHelper.GachaType.rb) {
                        sprRibbon = sprRibbons[0];
                    }
                    else {
                        if (param.gachaType == ShopHelper.GachaType.rb2) {
                            sprRibbon = sprRibbons[4];
                        } else {
                            sprRibbon = sprRibbons[1];
                        }
                    }
                }else {
                    sprRibbon = param.itemType == ShopHelper.ItemType.Crew ? sprRibbons[2] : sprRibbons[1];
                }
                break;
        }


        item = obj.GetComponent<ItemShopSlot>();
        item.OnUpdate(param,sprRibbon,sprIcon,onBuyItemCallback);

        // ElementContentsMark is optional on a slot. When it is present, its marks are keyed by
        // the plain item ID.
        if (item.gameObject.GetComponent<ElementContentsMark>() != null)
        {
            item.gameObject.GetComponent<ElementContentsMark>().RefreshMarks(param.itemID);
        }

    }

    //----------------------------------------------------------------------
    private void UpdateVipTicketShop(GameObject obj, int itemIdx)
    {
        ItemShopSlot item;
        VipTicketShopParam param = vipShopViewList[itemIdx];

        item = obj.GetComponent<ItemShopSlot>();
        // VIP entries always use ribbon index 1 and the overload of OnUpdate that takes the shop
        // callback instead of the item callback.
        item.OnUpdate(param, sprRibbons[1], onBuyShopCallback);

        if (item.gameObject.GetComponent<ElementContentsMark>() != null)
        {
            // Marks use a prefixed key, so item_id 7 is looked up as "vipshop_7".
            item.gameObject.GetComponent<ElementContentsMark>().RefreshMarks("vipshop_" + param.item_id);
        }

    }


    //----------------------------------------------------------------------
}
