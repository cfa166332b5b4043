/*
 * Draws one exchange-store product card. OnUpdate sizes the card by grid type, fills the reward,
 * price and stock-period texts, greys out and disables buying when the store is not usable, and
 * wires the buy button. A purchase goes straight to the stored buy callback, or, when the reward
 * has selectable box options, first opens a selection popup and then buys with the chosen list.
 */
using GameLib;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class ItemExchangeStore : ScrollItem
{
    #region Inspector

    public UnityEngine.Sprite sprCT;
    public UnityEngine.Sprite sprCS;

    public UnityEngine.UI.Text txtPrice;
    public UnityEngine.UI.Text txtPeriod;
    public UnityEngine.UI.Image imgPrice;
    public UnityEngine.UI.Button btnBuy;

    public UnityEngine.RectTransform rectTrans;

    #endregion

    #region Private member variable

    private PopExchangeStore.OnExchangeCallback onBuyCallback;

    private static readonly string CUBE_STORE_KEY = "secretcube_shop_number_{0}";
    /// <summary>
    /// Indexed by the size type, so only 0 to 2 are valid; type 0 gives 220 by 360, and types 1 and
    /// 2 give 220 by 340.
    /// </summary>
    private static readonly Vector2[] GRID_ITEM_SIZE = new Vector2[] { new Vector2(220, 360), new Vector2(220, 340), new Vector2(220, 340) };

    [SerializeField] private RewardBase rewardBase;

    #endregion

    public PopExchangeStore.OnExchangeCallback OnBuyListener
    {
        set { onBuyCallback = value; }
    }

    public void OnUpdate(int pGridItemSizeType, PopExchangeStore.ExchangeParam pStock, bool pIsStoreUse)
    {
        rectTrans.sizeDelta = GRID_ITEM_SIZE[pGridItemSizeType];
        rewardBase.UpdateReward(pStock);

        imgPrice.sprite = RewardHelper.GetRewardItemSprite(pStock.monetary);
        txtPrice.text = string.Format(NetTable.GetUITxt("common_number3"), pStock.price);
        // The period key uses stockCond plus one, so stockCond 1 reads secretcube_shop_number_2,
        // while stockCond 0 leaves the period text empty.
        string periodKey = string.Format(CUBE_STORE_KEY, pStock.stockCond + 1);
        txtPeriod.text = pStock.stockCond != 0 ? string.Format(NetTable.GetUITxt(periodKey), pStock.stockCnt, pStock.stockMax) : string.Empty;
        txtPrice.color = !pIsStoreUse ? Color.gray : Color.white;
        imgPrice.color = !pIsStoreUse ? Color.gray : Color.white;
        btnBuy.interactable = pIsStoreUse;

        btnBuy.onClick.RemoveAllListeners();
        btnBuy.onClick.AddListener(() => {
            // sboxParamList is read when the button is clicked, not when the card is drawn; with
            // no options, the purchase goes through with a null list.
            if (rewardBase.sboxParamList.Count <= 0) {
                OnBuy(pStock, null);
            } else {
                PopObtainSelect popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopObtainSelect>();
                // The popup's result callback completes the purchase with the list the player
                // chose.
                popup.Init(rewardBase.sboxParamList, pSboxList => OnBuy(pStock, pSboxList));
            }
        });
    }

    #region Callback Function
    private void OnBuy(PopExchangeStore.ExchangeParam pStock, List<NetData.SelectSbox> pSboxList)
    {
        // Sends the reward name from rewardBase along with the stock; with no listener set, the
        // purchase does nothing.
        if (onBuyCallback != null) {
            onBuyCallback(pStock, rewardBase.rewardData.strRewardName, pSboxList);
        }
    }

    #endregion
}
