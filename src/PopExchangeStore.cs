/*
 * Shows an exchange store popup in one of three modes, sizing the panel, filling the product grid
 * and showing only the currency counters that belong to the chosen mode. InitData must run first:
 * it stores the mode and the held goods count, which the other methods read. The grid reports a
 * chosen product through ShowConfirmMsg, which asks the user to confirm and then routes to the
 * exchange method for the current mode. Each exchange method checks the purchase limit and balance
 * locally, then sends a server request while the loader is shown. On success it refreshes the
 * counters and the grid's buy counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class PopExchangeStore : UIBasePopup
{
    public enum StoreType
    {
        SecretCube,
        Fam,
        EventStory,
    }

    /// <summary>
    /// Mode-neutral product record built from any of the three server product types, so the grid
    /// and exchange methods handle them alike.
    /// </summary>
    public class ExchangeParam
    {
        public string prodId;
        public string stockId;
        public string stockType;
        public string monetary;
        public int price;
        public int stockAmount;
        public int stockCond;
        public int stockMax;
        public int stockCnt;

        public ExchangeParam(string pProdId, string pStockId, string pStockType, string pMonetary, int pPrice, int pStockAmount, int pStockCond, int pStockMax, int pStockCnt)
        {
            prodId = pProdId;
            stockId = pStockId;
            stockType = pStockType;
            monetary = pMonetary;
            price = pPrice;
            stockAmount = pStockAmount;
            stockCond = pStockCond;
            stockMax = pStockMax;
            stockCnt = pStockCnt;
        }

        public ExchangeParam(NetData.CubeStoreProduct pProduct)
            : this(pProduct.prod_id, pProduct.stock_id, pProduct.stock_type, pProduct.monetary, pProduct.price, pProduct.stock_amount, pProduct.stock_cond, pProduct.stock_max, pProduct.cnt)
        {
        }

        /// <summary>
        /// Fam products map stock_id to prodId and reward_id to stockId, and pass a fixed stockCond
        /// of 1, so the purchase limit check is always applied to them.
        /// </summary>
        public ExchangeParam(NetData.FamEventStoreProduct pProduct)
            : this(pProduct.stock_id, pProduct.reward_id, pProduct.reward_type, pProduct.monetary, pProduct.price, pProduct.reward_qty, 1, pProduct.max_buy, pProduct.curr_buy)
        {
        }

        public ExchangeParam(NetData.EventStoryStoreProduct pProduct)
            : this(pProduct.prod_id, pProduct.stock_id, pProduct.stock_type, pProduct.monetary, pProduct.price, pProduct.stock_qty, pProduct.stock_cond, pProduct.stock_max, pProduct.cond_buy_cnt)
        {
        }
    }

    /// <summary>
    /// Signature the grid calls when a product is picked; pSboxList may be null, which
    /// ShowConfirmMsg replaces with an empty list for the secret cube mode.
    /// </summary>
    public delegate void OnExchangeCallback(ExchangeParam pStock, string pItemName, List<NetData.SelectSbox> pSboxList);

    /// <summary>
    /// Indexed by the StoreType value, so its order must match the enum: SecretCube 385, Fam 393,
    /// EventStory 385.
    /// </summary>
    private static readonly float[] BASE_HEIGHT = new float[] { 385, 393, 385 };
    /// <summary>
    /// Optional listener run after a successful Fam or event story purchase; the secret cube path
    /// never calls it.
    /// </summary>
    private System.Action onRefreshCallback;

    public Text txtTitle;
    public Text txtCT;
    public Text txtCS;
    public Text txtFC;
    public Text txtDA;
    public Text txtDS;
    public Text txtTip;
    public Text txtNotice;

    public Button btnClose;
    public GameObject objCT;
    public GameObject objCS;
    public GameObject objFC;
    public GameObject objDA;
    public GameObject objDS;
    public RectTransform rectBase;

    public ExtendScrollExchangeStore grid;

    private StoreType nowType = StoreType.SecretCube;
    /// <summary>
    /// Goods count passed in by the caller for Fam mode; UpdateMonetary shows it and OnFamExchange
    /// checks and deducts it locally.
    /// </summary>
    private int haveGoods;

    #region GameLib.UIBase


    public void SetRefreshListener(System.Action pCallback)
    {
        onRefreshCallback = pCallback;
    }

    public override void OnEnter()
    {
        // Clearing first keeps repeated OnEnter calls from stacking duplicate close handlers.
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(delegate {  SingletonWithMono<PopupManager>.Instance.ClosePopup();   });
    }

    #endregion GameLib.UIBase

    public void InitData(StoreType pType, List<ExchangeParam> pList, int pHaveGoods = 0)
    {
        // Mode and goods are stored before the grid and labels are built, because InitGrid,
        // UpdateExchangeInfo and UpdateMonetary all read them.
        nowType = pType;
        haveGoods = pHaveGoods;

        rectBase.sizeDelta = new Vector2(rectBase.sizeDelta.x, BASE_HEIGHT[(int)pType]);

        InitGrid(pList);
        UpdateExchangeInfo();
    }

    public void InitGrid(List<ExchangeParam> pExchangeList)
    {
        // The flag is false only in Fam mode with a nonzero user auth value; for example, Fam with
        // auth 0 passes true, and Fam with auth 2 passes false.
        bool isSecretCube = nowType != StoreType.Fam || NetManager.user.auth == 0;
        // Every product selection in the grid flows into ShowConfirmMsg.
        grid.OnExchangeListener = ShowConfirmMsg;
        grid.SetCondition((int)nowType, pExchangeList, isSecretCube);
    }

    private void UpdateExchangeInfo()
    {
        bool isSecretCube = false;
        bool isFam = false;
        bool isEventStory = false;
        // Exactly one of the three flags ends up true, and it decides which counter objects and
        // the notice are visible.
        switch (nowType)
        {
            case StoreType.SecretCube: isSecretCube = true; break;
            case StoreType.Fam: isFam = true; break;
            case StoreType.EventStory: isEventStory = true; break;
        }

        objCT.SetActive(isSecretCube);
        objCS.SetActive(isSecretCube);
        objFC.SetActive(isFam);
        objDA.SetActive(isEventStory);
        objDS.SetActive(isEventStory);
        txtNotice.gameObject.SetActive(isEventStory);

        txtTitle.text = isSecretCube ? NetTable.GetUITxt("secretcube_info_btn_01") : (isFam ? NetTable.GetUITxt("fam_benefit_button_00") : NetTable.GetUITxt("eventstory_shop"));
        // The tip text is set only in Fam mode and is blank otherwise.
        txtTip.text =  !isSecretCube && !isEventStory ? NetTable.GetUITxt("fam_benefit_shop_notice") : string.Empty;
        UpdateMonetary();
    }

    private void UpdateMonetary()
    {
        // All five labels are refreshed on each call, including those hidden in the current mode;
        // txtFC shows the local haveGoods rather than a NetManager value.
        txtCT.text = string.Format(NetTable.GetUITxt("common_number3"), NetManager.monetary.ct);
        txtCS.text = string.Format(NetTable.GetUITxt("common_number3"), NetManager.monetary.cs);
        txtFC.text = string.Format(NetTable.GetUITxt("common_number3"), haveGoods);
        txtDA.text = string.Format(NetTable.GetUITxt("common_number3"), NetManager.monetary.da);
        txtDS.text = string.Format(NetTable.GetUITxt("common_number3"), NetManager.monetary.ds);
    }

    private void ShowConfirmMsg(ExchangeParam pStock, string pItemName, List<NetData.SelectSbox> pSboxList)
    {
        bool bSecretCube = nowType == StoreType.SecretCube;
        bool bEventStory = nowType == StoreType.EventStory;

        string buyTxt = string.Empty;

        // Secret cube and Fam text is built here, and only the secret cube text names the
        // currency. Event story text is chosen by comparing the currency id to the literal "da".
        if (!bEventStory)
        {
            string monetaryName = !bSecretCube ? string.Empty : NetTable.GetObjTxtTitle(UIHelper.GetObjectKeyWithUnderLine("money", pStock.monetary));
            buyTxt = !bSecretCube ? string.Format(NetTable.GetUITxt("fam_benefit_shop_buy"), pItemName) : string.Format(NetTable.GetUITxt("secretcube_buy"), monetaryName, pItemName);
        }
        else
        {
            if (pStock.monetary.Equals("da"))
            {
                buyTxt = string.Format(NetTable.GetUITxt("eventstory_amedal"), pItemName);
            }
            else
            {
                buyTxt = string.Format(NetTable.GetUITxt("eventstory_smedal"), pItemName);
            }
        }
        
        // The exchange runs only when the user picks YES; any other choice closes the box with no
        // request.
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700f, 400f), buyTxt), delegate (AlertBox.UserSelect pUserSelect) {
            if (pUserSelect == AlertBox.UserSelect.YES)
            {
                if (bSecretCube)
                {
                    // A null selection list is replaced with an empty one, so the request never
                    // receives null.
                    OnSecretCubeExchange(pStock, pSboxList == null ? new List<NetData.SelectSbox>() : pSboxList);
                }
                else if (bEventStory)
                {
                    OnEventStoryExchange(pStock);
                }
                else
                {
                    OnFamExchange(pStock);
                }
            }
        });
    }

    private void OnSecretCubeExchange(ExchangeParam pStock, List<NetData.SelectSbox> pSboxList)
    {
        // Stock with a nonzero stockCond is limited. With stockMax 3 and stockCnt 3 the purchase
        // is refused, but with stockCond 0 the count is ignored.
        if (pStock.stockCond != 0 && pStock.stockCnt >= pStock.stockMax)
        {
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt("secretcube_shop_buy_limited")));
            return;
        }
        else if (pStock.price > NetManager.monetary[pStock.monetary])
        {
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt("secretcube_buy_lack")));
            return;
        }

        // The loader stays up until the response arrives, and the callback hides it before
        // anything else.
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqPurchaseSecreatBox(pStock.prodId, pSboxList, delegate(NetManager.ErrorCode pErrCode, List<NetData.ObtainObj> pObtainList) {
                UISceneController.Instance.TCPLoader(false);
                if (NetManager.ErrorCode.OK == pErrCode)
                {
                    // Counters, grid counts and the profile are refreshed only after the item
                    // popup completes. If the server returns an empty list, none of them are
                    // refreshed.
                    if (pObtainList.Count > 0)
                    {
                        PopGetItem popItem = SingletonWithMono<PopupManager>.Instance.OpenChildPopup<PopGetItem>();
                        popItem.SetItem(pObtainList);
                        popItem.SetCompleteListener(delegate 
                        {
                                UpdateMonetary();
                                // Bumps this product's buy count in the grid, so the next limit
                                // check sees the new count.
                                grid.IncreaseBuyCnt(pStock.prodId);
                                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                        });
                    }
                }
                else
                {
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt(pErrCode.ToString())));
                }
            });
    }

    private void OnFamExchange(ExchangeParam pStock)
    {
        if (pStock.stockCond != 0 && pStock.stockCnt >= pStock.stockMax)
        {
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt("secretcube_shop_buy_limited")));
            return;
        }
        else if (pStock.price > haveGoods)
        {
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt("fam_benefit_shop_lack")));
            return;
        }

        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqPurchaseFamEventStore(pStock.prodId, pStock.monetary, pStock.price, delegate (NetManager.ErrorCode pErrCode) {
                UISceneController.Instance.TCPLoader(false);
                if (pErrCode == NetManager.ErrorCode.OK)
                {
                    if (onRefreshCallback != null)
                    {
                        onRefreshCallback();
                    }

                    // The price is deducted locally to match the server; for example, holding 500
                    // and paying 120 leaves 380, which UpdateMonetary then shows.
                    haveGoods = haveGoods - pStock.price;
                    UpdateMonetary();
                    grid.IncreaseBuyCnt(pStock.prodId);
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt("store_costume_purchase_complete")));
                }
                else
                {
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt(pErrCode.ToString())));

                    // This error also broadcasts a Fam info refresh, so other listeners can update
                    // their state.
                    if (pErrCode == NetManager.ErrorCode.ERROR_FAM_NOT_JOIN)
                    {
                        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_FAM_INFO);
                    }
                }
            });
    }

    private void OnEventStoryExchange(ExchangeParam pStock)
    {
        if (pStock.stockCond != 0 && pStock.stockCnt >= pStock.stockMax)
        {
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt("secretcube_shop_buy_limited")));
            return;
        }
        else if ((pStock.monetary.Equals(UIHelper.Money.da.ToString()) && pStock.price > NetManager.monetary.da) || (pStock.monetary.Equals(UIHelper.Money.ds.ToString()) && pStock.price > NetManager.monetary.ds))
        {
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt("secretcube_buy_lack")));
            return;
        }

        UISceneController.Instance.TCPLoader(true);
        // The purchase is sent for the episode currently held in
        // DynamicEnvironment.EventStoryEpisode.
        NetManager.ReqEventStoryStorePurchase(DynamicEnvironment.EventStoryEpisode, pStock.prodId, delegate (NetManager.ErrorCode pErrCode)
        {
            UISceneController.Instance.TCPLoader(false);
                if (pErrCode == NetManager.ErrorCode.OK)
                {
                    if (onRefreshCallback != null)
                    {
                        onRefreshCallback();
                    }

                    // The counters are re-read from the current NetManager values; haveGoods is
                    // not changed in this mode.
                    UpdateMonetary();
                    grid.IncreaseBuyCnt(pStock.prodId);
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt("store_costume_purchase_complete")));
                }
                else
                {
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt(pErrCode.ToString())));
                }
            });
    }
}
