using GameLib;
using static GameLib.NetData;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 월정량 IAP 상품 ItemData.
/// </summary>
public class ItemIAPMonthlyAmount : ScrollItem
{
    /// <summary>
    /// UI text key for the reward description; the misspelled "pakage" must match the table keys as
    /// they stand, so do not correct it.
    /// </summary>
    private static readonly string PACKAGE_KEY = "pakage_{0}";

    /// <summary>
    /// 월정액 상품 넘버 형식.
    /// ex) month_package_t107407001_00, month_package_t107407001_01
    /// </summary>
    private static readonly string AMOUNT_KEY = "month_package_{0}_{1:d2}";

    #region Varabl_Sets

    /// <summary>
    /// 매달 지급
    /// </summary>
    public Image dailyTex;

    /// <summary>
    /// 남은기간
    /// </summary>
    public Image remainTimeTex;

    /// <summary>
    /// 배경색
    /// </summary>
    public Image border;

    /// <summary>
    /// 구매 버튼.
    /// </summary>
    public Image button;

    /// <summary>
    /// 상품 가격.
    /// </summary>
    public Text txtPrice;

    /// <summary>
    /// 보상 수령
    /// </summary>
    public Text txtRecive;

    /// <summary>
    /// 남은 기간
    /// </summary>
    public Text txtRemainTime;

    /// <summary>
    /// 총 받는 한빛 수량.
    /// </summary>
    public Text txtItemAmount;

    /// <summary>
    /// 일당 받는 한빛 수량.
    /// </summary>
    public Text txtDailyAmount;

    /// <summary>
    /// 구매 버튼.
    /// </summary>
    public Button btnPurchase;

    /// <summary>
    /// 보상정보 버튼.
    /// </summary>
    public Button btnInfo;

    /// <summary>
    /// Border image.
    /// </summary>
    public Sprite[] sprBorder;

    /// <summary>
    /// Button image.
    /// </summary>
    public Sprite[] sprButton;

    /// <summary>
    /// callback.
    /// </summary>
    public OnCallbackRequestPurchase onCallback;

    UIStore.OnCallbackOpenPopObtainInfo onOpenPopObtainInfoCallback;

    #endregion // Varabl_Sets

    #region delegation

    /// <summary>
    /// 구매진행.
    /// </summary>
    /// <param name="pStore">Store Type</param>
    /// <param name="pProductID">product ID</param>
    /// <param name="pPrice">product price</param>
    /// <param name="pMsg">buy information</param>
    public delegate void OnCallbackRequestPurchase(BuildConfiguration.StoreType pStore, string pProductID, float pPrice, string pMsg);

    #endregion // delegation

    /// <summary>
    /// Sets the listenner.
    /// </summary>
    /// <param name="pCallback">구매확인 식별용 Callback 함수.</param>
    public void SetListenner(OnCallbackRequestPurchase pCallback)
    {
        onCallback = pCallback;
    }

    public void SetListenner(UIStore.OnCallbackOpenPopObtainInfo pCallback)
    {
        onOpenPopObtainInfoCallback = pCallback;
    }

    /// <summary>
    /// on Update list.
    /// </summary>
    /// <param name="pData">Data.</param>
    /// <param name="pInfo">Info.</param>
    public void OnUpdate(ExchangeParam pData, IAP_Product pInfo)
    {
        // The icon path comes from pData.image, so every reuse of this scroll item reloads the
        // sprite.
        dailyTex.sprite = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.store, pData.image));

        // A non-negative price uses the first border sprite and a negative price the second; the
        // price text later shows the absolute value either way.
        border.sprite = pData.price >= 0 ? sprBorder[0] : sprBorder[1];

        txtRecive.text = NetTable.GetUITxt(string.Format(PACKAGE_KEY, pData.prod_id));

        UpatePurchaseAmount(pData.price, pInfo);

        // Suffix 00 is the total amount text and 01 the per-day amount, e.g.
        // month_package_t107407001_00 and month_package_t107407001_01.
        txtItemAmount.text = NetTable.GetUITxt(string.Format(AMOUNT_KEY, pData.prod_id, 0));
        txtDailyAmount.text = NetTable.GetUITxt(string.Format(AMOUNT_KEY, pData.prod_id, 1));

        // Scroll items are reused, so old listeners are cleared first; otherwise one click would
        // fire purchases for earlier products too.
        btnPurchase.onClick.RemoveAllListeners();
        btnPurchase.onClick.AddListener(() =>
        {
            if (onCallback != null)
                onCallback((BuildConfiguration.StoreType)pData.store, pData.store_prod_id, pData.price, pData.buy_information);
        });

        // 보상 정보
        ObtainObj[] obtains = pData.GetObtainList();
        // The info button is hidden only when the obtain list is null; an empty array still shows
        // it.
        btnInfo.gameObject.SetActive(obtains != null);

        btnInfo.onClick.RemoveAllListeners();
        btnInfo.onClick.AddListener(() =>
        {
            if (onOpenPopObtainInfoCallback != null)
                onOpenPopObtainInfoCallback(pData.prod_id, obtains);
        });
    }

    /// <summary>
    /// 구매 가능 여부 갱신
    /// </summary>
    /// <param name="pPrice">가격</param>
    /// <param name="pInfo">상품 정보</param>
    public void UpatePurchaseAmount(float pPrice, IAP_Product pInfo)
    {
        string priceTxt = string.Empty;

        // remain_days of 0 or more means the subscription is active, so buying is blocked; -1 or
        // less means it can be bought.
        if (pInfo.remain_days > -1)
        {
            btnPurchase.interactable = false;
            button.sprite = sprButton[1];
            priceTxt = NetTable.GetUITxt("package_complete");

            // This branch runs only when remain_days is above -1, so the empty-string case never
            // applies here.
            txtRemainTime.text = pInfo.remain_days <= -1 ? string.Empty : string.Format(NetTable.GetUITxt("month_package_give"), pInfo.remain_days);
            remainTimeTex.gameObject.SetActive(true);
        }
        else
        {
            // The price is shown as its absolute value, so a negative price displays the same as a
            // positive one.
            priceTxt = string.Format(NetTable.GetUITxt("common_android_price"), Mathf.Abs(pPrice));

            btnPurchase.interactable = true;
            button.sprite = sprButton[0];
            remainTimeTex.gameObject.SetActive(false);
        }

        txtPrice.text = priceTxt;
    }
}
