using System;
using UnityEngine;
using UnityEngine.UI;

public class ItemIAPPack : ScrollItem
{
    #region Variable_Sets

    /// <summary>
    /// Sprite loaded from the product image name on each update.
    /// </summary>
    public Image texture;	    // 상품 텍스쳐 이미지.
    public Image imgButton;	    // 상품 구매 버튼 배경.
    public Text txtPrice;	    // 상품 가격.
    public Text txtCount;	    // 상품 보유 한빛 수량.
    public Text txtRecive;	    // 수령 보상 표시.
    public Button btnPurchase;	// 상품 구매 버튼.
    /// <summary>
    /// Index 0 is the purchasable look and index 1 the sold-out look.
    /// </summary>
    public Sprite[] sprButton;	// 구매 버튼 이미지 on/off.
    public OnCallbackRequestPurchase onCallback;
    public OnCallbackAlertBox onAlertCallback;

    #endregion // Variable_Sets

    #region delegation

    /// <summary>
    /// 구매진행.
    /// </summary>
    /// <param name="pStore">Store Type</param>
    /// <param name="pProductID">product ID</param>
    /// <param name="pPrice">product price</param>
    /// <param name="pMsg">buy information</param>
    public delegate void OnCallbackRequestPurchase(GameLib.BuildConfiguration.StoreType pStore, string pProductID, float pPrice, string pMsg);

    public delegate void OnCallbackAlertBox(string pMsg);

    #endregion // delegation

    /// <summary>
    /// Sets the listenner.
    /// </summary>
    /// <param name="pCallback">구매확인 식별용 Callback 함수.</param>
    public void SetListenner(OnCallbackRequestPurchase pCallback, OnCallbackAlertBox pAlertCallback)
    {
        onCallback = pCallback;
        onAlertCallback = pAlertCallback;
    }

    /// <summary>
    /// on Update list.
    /// </summary>
    /// <param name="pData">Data.</param>
    /// <param name="pInfo">Info.</param>
    public void OnUpdate(GameLib.ExchangeParam pData, GameLib.NetData.IAP_Product pInfo)
    {
        // 상품 이미지 표시.
        texture.sprite = GameLib.ResourceManager.LoadSpriteICO(GameLib.UIHelper.GetIconPath(GameLib.UIHelper.ICO.store, pData.image));

        // 구매 가능 여부 확인 및 정보 갱신.
        UpatePurchaseAmount(pData.buy_number, pInfo, pData);

        // 가격 표시.
        string price = string.Empty;

        // Absolute value keeps the shown price positive even if the data holds a negative price.
        price = string.Format(GameLib.NetTable.GetUITxt("common_android_price"), Mathf.Abs(pData.price));

        txtPrice.text = price;

        // 상품 정보.
        txtRecive.text = GameLib.NetTable.GetUITxt(string.Format("pakage_{0}", pData.prod_id));
    }

    /// <summary>
    /// 구매 가능 여부 업데이트.
    /// </summary>
    /// <param name="pIdx">Index.</param>
    /// <param name="pInfo">Info.</param>
    public void UpatePurchaseAmount(int pIdx, GameLib.NetData.IAP_Product pInfo, GameLib.ExchangeParam pData)
    {
        // The count format depends on buy_number, e.g. key number_3; its template takes current
        // and maximum purchases.
        string tmpStr = GameLib.NetTable.GetUITxt(string.Format("number_{0}", pIdx));

        // A null pInfo shows 0 and 0 and leaves buying allowed.
        txtCount.text = string.Format(tmpStr, pInfo != null ? pInfo.curr_buy : 0, pInfo != null ? pInfo.max_buy : 0);

        // Sold out when curr_buy reaches max_buy, e.g. 3 of 3; a max of 0 blocks the pack from the
        // start.
        bool bNotBuy = pInfo != null && pInfo.curr_buy >= pInfo.max_buy;

        imgButton.sprite = !bNotBuy ? sprButton[0] : sprButton[1];

        btnPurchase.onClick.RemoveAllListeners();
        // The button stays clickable when sold out and shows an alert instead of starting a
        // purchase.
        btnPurchase.onClick.AddListener(() =>
        {
            if (bNotBuy)
            {
                if (onAlertCallback != null)
                    onAlertCallback(GameLib.NetTable.GetSystemTxt("ERROR_HANBIT_PURCHASE_NUMBER_EXCEED"));

                return;
            }

            if (onCallback != null)
                onCallback((GameLib.BuildConfiguration.StoreType)pData.store, pData.store_prod_id, pData.price, pData.buy_information);
        });
    }
}
