/*
 * Shows garden items in one of two modes: a shop that lists buyable items by category, and a
 * storage view of the player's flowers and other items that can be sold. UpdatePopupType picks the
 * mode, keeps the lists it is given, shows the matching grid and tabs and forces the first tab to
 * load. A tab change sends that tab's data to the shop or the storage grid. Picking a shop item
 * checks the player's balance, then passes the item to the select callback and closes. Picking a
 * storage item opens PopGardenItemSell, and its completion shrinks the local list and redraws the
 * tab.
 */
using GameLib;
using static GameLib.NetData;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopGardenShop : UIBasePopup
{
    public delegate void OnSelectItemCallback(bool pOwn, GardenItemParam pItem);
    public delegate void OnSellItemCallback(FlowerBox pBox);

    /// <summary>
    /// The numeric values index objGrids, so the grid array order must follow this enum.
    /// </summary>
    public enum PopupType
    {
        SHOP,
        STORAGE,
    }
    /// <summary>
    /// The numeric values index btnTabs, both for click handling and for highlighting the selected
    /// tab.
    /// </summary>
    public enum Tab
    {
        ACC,
        FUNC,
        FLOWER,
        STORAGE,
    }


    /// <summary>
    /// Receives whether the item is owned and its table entry when a shop item is picked and
    /// affordable.
    /// </summary>
    OnSelectItemCallback onSelectCallback = null;

    public Sprite sprEnable = null;
    public Sprite sprDisable = null;

    public Text txtTitle = null;
    public Text txtDesc = null;
    public Button[] btnTabs = null;
    public GameObject[] objGrids = null;
    public Button btnClose = null;
    public ExtendScrollGardenShop gridShop = null;
    public ExtendScrollGardenStorage gridStorage = null;


    PopupType nowPopup = PopupType.SHOP;
    Tab nowTab = Tab.ACC;
    /// <summary>
    /// Lists the caller passes in are kept, not copied, so amounts changed and entries removed
    /// after a sale also show in the caller's lists.
    /// </summary>
    List<FlowerBox> flowerList = null;
    List<FlowerBox> accList = null;


    public void SetSelectListener(OnSelectItemCallback pCallback)
    {
        onSelectCallback = pCallback;
    }

    public override void OnEnter()
    {
        SetInteraction();
    }

    public void UpdatePopupType(PopupType pType, List<FlowerBox> pFlowerList = null, List<FlowerBox> pAccList = null)
    {
        nowPopup = pType;

        flowerList = pFlowerList != null ? pFlowerList : new List<FlowerBox>();
        accList = pAccList != null ? pAccList : new List<FlowerBox>();

        txtTitle.text = NetTable.GetUITxt(nowPopup == PopupType.SHOP ? "garden_shop_title" : "garden_inventory_title");

        int nPopup = (int)nowPopup;
        // Only the grid whose index equals the mode value stays active.
        for (int i = 0; i < objGrids.Length; i++)
            objGrids[i].SetActive(i == nPopup);


        for (int i = 0; i < btnTabs.Length; i++)
        {
            Tab tab = (Tab)i;
            // The shop shows every tab; storage shows only FLOWER and STORAGE, which hides ACC and
            // FUNC.
            btnTabs[i].gameObject.SetActive(nowPopup == PopupType.SHOP || (nowPopup == PopupType.STORAGE && (tab == Tab.FLOWER || tab == Tab.STORAGE)));
        }

        // Forcing makes the first tab load even when nowTab already equals it, for example when
        // the popup is shown again in the same mode.
        if (nowPopup == PopupType.SHOP)
            UpdateTab(Tab.ACC, true);
        else
            UpdateTab(Tab.FLOWER, true);
    }

    void SetInteraction()
    {
        for (int i = 0; i < btnTabs.Length; i++)
        {
            // Copied per iteration so each listener captures its own index instead of the shared
            // loop variable's final value.
            int idx = i;
            btnTabs[idx].onClick.RemoveAllListeners();
            btnTabs[idx].onClick.AddListener(() =>
            {
                // Clicks do not force, so tapping the tab that is already selected does nothing.
                UpdateTab((Tab)idx);
            });
        }
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(PopupManager.Instance.ClosePopup);

        gridShop.SetSelectListener(OnSelectItem);
        gridStorage.SetListener(OnSellItem);
    }


    void OnSellComplete(string pID, int pSellCnt)
    {
        // An empty id is ignored, which leaves the lists and the view as they are.
        if (string.IsNullOrEmpty(pID))
            return;

        int idxFlower = -1, idxAcc = -1;

        // The current tab picks the list: STORAGE searches accList and FLOWER searches flowerList,
        // and the first entry with the id has the sold count subtracted. An entry of 5 selling 2
        // keeps 3, while selling 5 reaches 0 and the entry is removed. Other tabs change nothing
        // but still refresh.
        switch (nowTab)
        {
            case Tab.STORAGE:
                for (int i = 0; i < accList.Count; i++)
                {
                    if (accList[i].acc_id.Equals(pID))
                    {
                        idxAcc = i;
                        break;
                    }
                }

                if (idxAcc >= 0)
                {
                    accList[idxAcc].amount -= pSellCnt;
                    if (0 >= accList[idxAcc].amount)
                    {
                        accList.RemoveAt(idxAcc);
                    }
                }
                break;

            case Tab.FLOWER:
                for (int i = 0; i < flowerList.Count; i++)
                {
                    if (flowerList[i].acc_id.Equals(pID))
                    {
                        idxFlower = i;
                        break;
                    }
                }
                if (idxFlower >= 0)
                {
                    flowerList[idxFlower].amount -= pSellCnt;
                    if (0 >= flowerList[idxFlower].amount)
                    {
                        flowerList.RemoveAt(idxFlower);
                    }
                }
                break;
        }

        // Forced so the grid redraws from the changed list even though the tab did not change.
        UpdateTab(nowTab, true);
    }

    void UpdateTab(Tab pTab, bool pEnforce = false)
    {
        // A repeated tab is redrawn only when pEnforce is set.
        if (nowTab == pTab)
        {
            if (!pEnforce)
                return;
        }

        nowTab = pTab;

        UpdateBtns();
        UpdateGrid();
    }
    void UpdateBtns()
    {
        for (int i = 0; i < btnTabs.Length; i++)
        {
            bool select = (i == (int)nowTab);

            // The selected tab gets sprEnable and every other tab gets sprDisable.
            btnTabs[i].GetComponent<Image>().sprite = !select ? sprDisable : sprEnable;
        }
    }
    void UpdateGrid()
    {
        int itemType = -1;
        switch (nowTab)
        {
            case Tab.ACC:
                itemType = (int)GardenHelper.ObjectType.LANDSCAPE;
                // The shop tabs list only items of this object type that are for sale (buyable 1). A null
                // result falls back to an empty list.
                List<GardenItemParam> accItemParams = NetTable.GetGardenItemParamListObjectTypeAndBuyable(itemType, 1);
                {
                    gridShop.SetCondition(accItemParams != null ? accItemParams : new List<GardenItemParam>());
                }
                break;
            case Tab.FUNC:
                itemType = (int)GardenHelper.ObjectType.FUNCTIONAL;
                List<GardenItemParam> funcItemParams = NetTable.GetGardenItemParamListObjectTypeAndBuyable(itemType, 1);
                {
                    gridShop.SetCondition(funcItemParams != null ? funcItemParams : new List<GardenItemParam>());
                }
                break;
            case Tab.FLOWER:
                // Flower and storage data go to the grid that matches the current mode.
                if (nowPopup == PopupType.SHOP)
                    gridShop.SetCondition(flowerList != null ? flowerList : new List<FlowerBox>());
                else
                    gridStorage.SetCondition(flowerList != null ? flowerList : new List<FlowerBox>());
                break;
            case Tab.STORAGE:
                if (nowPopup == PopupType.SHOP)
                    gridShop.SetCondition(accList != null ? accList : new List<FlowerBox>());
                else
                    gridStorage.SetCondition(accList != null ? accList : new List<FlowerBox>());
                break;
        }

        // ACC and FUNC show the shop notice; the other tabs share the flower notice.
        txtDesc.text = NetTable.GetUITxt(nowTab == Tab.ACC || nowTab == Tab.FUNC ? "garden_shop_notice" : "garden_shop_flower_notice");

        if (nowPopup == PopupType.SHOP)
            gridShop.Init(true);
        else
            gridStorage.Init(true);
    }







    void OnSelectItem(bool pOwn, GardenItemParam pParam)
    {
        UIHelper.Money money = UIHelper.Money.dn;
        // Only ACC and FUNC picks are purchases, so only they check the balance; items from other
        // tabs go straight to the callback.
        switch (nowTab)
        {
            case Tab.ACC:
            case Tab.FUNC:
                {
                    money = UIHelper.ConvertToMoney(pParam.revalue_type);
                    // NetManager.monetary is indexed by the item's currency type. If that balance
                    // is below the price, the charge prompt opens, the shop stays open and the
                    // callback is not called.
                    if (NetManager.monetary[pParam.revalue_type] < pParam.revalue)
                    {
                        ShowChargePopup(money == UIHelper.Money.rb);
                        return;
                    }
                }
                break;
        }

        if (onSelectCallback != null)
            onSelectCallback(pOwn, pParam);

        PopupManager.Instance.ClosePopup();
    }

    void ShowChargePopup(bool pIsRb)
    {
        // A ruby shortfall opens the ruby store with the ruby text; any other currency uses the
        // den store and text.
        UIStore.IAP iapType = pIsRb ? UIStore.IAP.RUBY : UIStore.IAP.DEN;

        string noti = NetTable.GetUITxt(!pIsRb ? "den_lack" : "ruby_lack");

        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700f, 400f), noti,
            32, "message_btn_confirm", "message_btn_cancel"), userSelect =>
        {
            if (userSelect == AlertBox.UserSelect.YesOrOk)
            {
                UISceneController.Instance.SpwanStoreIAP(iapType);
            }
        });
    }

    void OnSellItem(FlowerBox pItem)
    {
        GardenItemParam param = NetTable.GetGardenItemParam(pItem.acc_id);
        // Items with no table entry, no sell currency or a price of zero or less cannot be sold,
        // so no popup opens.
        if (param == null || string.IsNullOrEmpty(param.sell_revalue_type) || param.sell_revalue <= 0)
            return;

        PopGardenItemSell popup = PopupManager.Instance.OpenChildPopup<PopGardenItemSell>();
        // OnSellComplete is passed in so the local lists shrink and the tab redraws after a
        // successful sale.
        popup.InitItem(pItem, OnSellComplete);
    }
}
