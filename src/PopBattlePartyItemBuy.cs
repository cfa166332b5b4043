/*
 * A purchase popup where the player ticks entries in a grid, sees a running total and, after a
 * confirm dialog, sends the chosen ids and total to the server. Init fills the item's name, icon
 * and currency sprite, then builds the grid from the ids that resolve to store params. Grid
 * callbacks keep buyList and totalPrice in step, and a non-zero total enables the buy button. A
 * local balance check or the server reply can open a charge prompt. A buy failure or price
 * mismatch reloads the shop product list. The REFRESH_PROFILE event, subscribed from OnEnter to
 * OnLeave, redraws VIP info and clears the selection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using GameLib;

public class PopBattlePartyItemBuy : UIBasePopup
{
    /// <summary>
    /// Matches OnCrewSelect; pCalcPrice is the amount added to the total when pIsOn is true and
    /// subtracted when it is false.
    /// </summary>
    public delegate void OnCrewSelectListener(bool pIsOn, string pItemId, int pCalcPrice);

    private Action onRefreshItemListCallback = null;
    /// <summary>
    /// Ids currently ticked in the grid, and the list sent with the purchase request; the grid
    /// receives it again after every change.
    /// </summary>
    private List<string> buyList = new List<string>();

    public Image imgMonetary;
    public Image imgVip;
    public Image imgIcon;
    public Text txtName;
    public Text txtPrice;
    public Text txtVip;
    public Button btnClose;
    public Button btnBuy;
    public GameObject objEmpty;
    public GameObject objVip;
    public ExtendScrollBattlePartyCrew grid;
    private ShopHelper.ItemShopParam itemInfo = null;
    /// <summary>
    /// Running sum kept in step with buyList by OnCrewSelect and set back to zero by ResetBuyList.
    /// </summary>
    private int totalPrice = 0;

    public PopBattlePartyItemBuy()
    {

    }

    public void SetRefreshItemListListener(Action pCallback)
    {
        onRefreshItemListCallback = pCallback;
    }

    public override void OnEnter()
    {
        SetInteraction();
        // Removed again in OnLeave, so profile refreshes reach this popup only while it is
        // entered.
        CustomEventManager.AddEventListener(CustomEvt.REFRESH_PROFILE, RefreshVipSaleInfo);
    }

    public override void OnLeave()
    {
        CustomEventManager.RemoveEventListener(CustomEvt.REFRESH_PROFILE, RefreshVipSaleInfo);
        // With itemInfo null, a later refresh resets the selection without touching the grid, and
        // OnCrewBuy skips its balance check.
        itemInfo = null;

        base.OnLeave();
    }

    public void Init(ShopHelper.ItemShopParam pItemInfo, List<string> pResetList)
    {
        // Runs before itemInfo is assigned, so it clears the total and selection of any earlier
        // use; it does nothing while the popup is inactive in the hierarchy.
        RefreshVipSaleInfo();

        itemInfo = pItemInfo;
        imgMonetary.sprite = SprRefer.Instance.GetMoneySprite(pItemInfo.revalueType.ToString(), false);
        txtName.text = NetTable.GetObjTxtTitle(pItemInfo.itemID);
        imgIcon.sprite = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.item, pItemInfo.thumb));

        InitData(pResetList);
    }

    private void InitData(List<string> pResetList)
    {
        List<ItemStoreParam> _crewList = new List<ItemStoreParam>();

        // Ids with no store param are dropped, so three ids with one unknown give a two-row grid.
        for (int i = 0; i < pResetList.Count; i++)
        {
            ItemStoreParam _param = NetTable.GetItemStoreParam(pResetList[i]);
            if (_param != null)
            {
                _crewList.Add(_param);
            }
        }

        // An empty or wholly unknown id list shows the empty placeholder instead of the grid.
        bool isActive = _crewList.Count > 0;
        objEmpty.SetActive(!isActive);
        grid.gameObject.SetActive(isActive);

        if(isActive)
            InitGrid(_crewList);
    }

    private void InitGrid(List<ItemStoreParam> pCrewList)
    {
        // The grid gets the select callback and the current buyList before SetCondition hands it
        // the rows.
        grid.SetCrewSelectListener(OnCrewSelect);
        grid.UpdateBuyList(buyList);
        grid.SetCondition(pCrewList);
        grid.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    private void SetInteraction()
    {
        // Clearing first keeps repeated OnEnter calls from stacking handlers that would close or
        // prompt several times per click.
        btnClose.onClick.RemoveAllListeners();

        btnClose.onClick.AddListener(delegate ()
        {
            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        });

        btnBuy.onClick.RemoveAllListeners();
        btnBuy.onClick.AddListener(() =>
        {
            // The text gets the total as its first argument and the item title as its second; the
            // purchase runs only on confirm.
            string _msg = string.Format(NetTable.GetUITxt("battleparty_item_buy"), totalPrice, NetTable.GetObjTxtTitle(itemInfo.itemID));
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700f, 400f), _msg, 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), delegate (AlertBox.UserSelect userSelect)
            {
                if (userSelect == AlertBox.UserSelect.confirm)
                {
                    OnCrewBuy();
                }
            });
        });
    }
    private void OnCrewSelect(bool pIsOn, string pItemId, int pCalcPrice)
    {
        if (pIsOn)
        {
            buyList.Add(pItemId);
        }
        else
        {
            buyList.Remove(pItemId);
        }

        // Ticking entries priced 30 and 50 gives 80; unticking the 30 leaves 50.
        totalPrice += pIsOn ? pCalcPrice : -pCalcPrice;
        UpdateTotalPrice();
        grid.UpdateBuyList(buyList);
    }

    private void OnCrewBuy()
    {
        if (itemInfo != null)
        {
            // Only rb and dn are checked locally; with an rb balance of 40 and a total of 80, the
            // charge prompt opens and no request is sent.
            if (itemInfo.revalueType == UIHelper.Money.rb && NetManager.monetary.rb < totalPrice)
            {
                ShowChargePopup(true);
                return;
            }
            else if (itemInfo.revalueType == UIHelper.Money.dn && NetManager.monetary.dn < totalPrice)
            {
                ShowChargePopup(false);
                return;
            }
        }

        // The loader stays on until a branch below hides it. In the buy-fail branch,
        // RefreshShopProduct's callback hides it.
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqBattlePartyResest(buyList, totalPrice, delegate (NetManager.ErrorCode pError)
        {
            if (pError == NetManager.ErrorCode.OK)
            {
                UISceneController.Instance.TCPLoader(false);
                // Dispatching REFRESH_PROFILE runs RefreshVipSaleInfo here too, clearing the
                // selection before the popup closes.
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt("battleparty_item_buy_succ"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
                SingletonWithMono<PopupManager>.Instance.ClosePopup();
            }
            else if (pError == NetManager.ErrorCode.ERROR_ITEM_BT_RB_LACK)
            {
                UISceneController.Instance.TCPLoader(false);
                ShowChargePopup(true);
            }
            else if (pError == NetManager.ErrorCode.ERROR_ITEM_BT_BUY_FAIL || pError == NetManager.ErrorCode.ERROR_ITEM_BT_PRICE_DIFFERENT)
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt(pError.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
                RefreshShopProduct();
            }
            else
            {
                UISceneController.Instance.TCPLoader(false);
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt(pError.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
            }
        });
    }

    private void UpdateTotalPrice()
    {
        txtPrice.text = string.Format(NetTable.GetUITxt("common_number3"), totalPrice);
        // The buy button is enabled only while the total is not zero.
        btnBuy.interactable = (totalPrice != 0) ? true : false;
    }

    /// <summary>
    /// With bUpdateItems false, the grid is left alone and only the list, total and price label are
    /// reset.
    /// </summary>
    private void ResetBuyList(bool bUpdateItems)
    {
        buyList.Clear();
        totalPrice = 0;

        if (bUpdateItems)
        {
            grid.UpdateBuyList(buyList);
            grid.UpdateItems();
        }

        UpdateTotalPrice();
    }

    private void RefreshVipSaleInfo(params object[] args)
    {
        if (gameObject == null)
            return;

        // A refresh reaching an inactive popup returns here, so its selection and total stay as
        // they were.
        if (!gameObject.activeInHierarchy)
            return;

        if (txtVip != null)
        {
            txtVip.text = string.Format(NetTable.GetUITxt("vip_sale"), NetManager.vipStatus.discount);
        }

        if (imgVip != null)
        {
            imgVip.sprite = SprRefer.Instance.GetVipIcon(NetManager.vipStatus.vip);
        }
        // The VIP badge shows only for a positive discount.
        objVip.SetActive(NetManager.vipStatus.discount > 0);

        // The reset reaches the grid only once an item has been set, so each profile refresh drops
        // the current selection.
        ResetBuyList(itemInfo != null);
    }

    private void RefreshShopProduct()
    {
        UISceneController.Instance.TCPLoader(true);
        // On success the new products are stored, the owner is told through its callback and the
        // popup closes; on failure it stays open and shows the error.
        NetManager.CostumeItemRequest(0, new List<string>(), delegate (NetManager.ErrorCode pError, List<NetData.CostumeItemProduct> pItemList)
        {
            UISceneController.Instance.TCPLoader(false);
            if (pError == NetManager.ErrorCode.OK)
            {
                ShopHelper.SetProductList(pItemList);
                if (onRefreshItemListCallback != null)
                    onRefreshItemListCallback();

                SingletonWithMono<PopupManager>.Instance.ClosePopup();
            }
            else
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt(pError.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
            }
        });
    }

    private void ShowChargePopup(bool pRuby)
    {
        // The flag picks both the shortage message and the store tab; confirming opens the store
        // for that currency.
        UIStore.IAP iapType;
        string _msg;
        if (pRuby)
        {
            _msg = NetTable.GetUITxt("ruby_lack");
            iapType = UIStore.IAP.RUBY;
        }
        else
        {
            _msg = NetTable.GetUITxt("den_lack");
            iapType = UIStore.IAP.DEN;
        }
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700f, 400f), _msg, 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), delegate (AlertBox.UserSelect userSelect)
        {
            if (userSelect == AlertBox.UserSelect.confirm)
            {
                UISceneController.Instance.SpwanStoreIAP(iapType);
            }
        });
    }
}
