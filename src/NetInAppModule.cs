/*
 * Runs an in-app purchase in three network steps: it asks the server for an order number, starts
 * the Android store purchase through the plugin, then sends the store receipt back to the server
 * and reacts to the code it returns. Control moves through callbacks in this order: DoIAPObsanor,
 * REQ_ORDER_NUM, OnPurchase_AOS, OnRequestProvideResult, REQUEST_EXTERNSTORE_RESULT. For some
 * retry codes, the OnShowMsg coroutine may call OnRequestProvideResult again. _allowExit is
 * cleared when a purchase starts and set again on the finishing paths. _loader is shown around
 * network waits. The receipt is saved before the server confirms it and is dropped only for
 * certain result codes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class NetInAppModule : MonoBehaviour
{
    /// <summary>
    /// Sends both server requests: the order-number request and the receipt-verification request.
    /// </summary>
    public NetStoreManager _net;
    public GameObject _loader;
    public AlertBox _alert;
    /// <summary>
    /// Cleared when a purchase starts and set back to true as the flow ends; this class only writes
    /// it.
    /// </summary>
    public bool _allowExit;
    /// <summary>
    /// Product ids checked when the order-number request fails; a match together with
    /// ERROR_OBSANOR_PURCHASE_NUMBER_EXCEED selects the first alert branch.
    /// </summary>
    public string[] _CouplePackageAOS;
    public string[] _CouplePackageIOS;

    /// <summary>
    /// Receives the four values unchanged from the REQUEST_EXTERNSTORE_RESULT callback after a
    /// CLEAR result.
    /// </summary>
    public delegate void OnCompleteIAP(int pVipNowLev, int pVipChgLev, int rReal, int rBonus);
    /// <summary>
    /// Holds one listener; each Set call replaces the previous one, and while it is null completion
    /// notifies no one.
    /// </summary>
    private OnCompleteIAP onObsanorCallback;

    public void SetIAPObsanorCompleteListener(OnCompleteIAP pCallback)
    {
        onObsanorCallback = pCallback;
    }

    /// <summary>
    /// OnPurchase_AOS is called whatever pStore holds; pPlusStoreId defaults to empty and is passed
    /// to both server requests and to retries.
    /// </summary>
    public void DoIAPObsanor(GameLib.BuildConfiguration.StoreType pStore, string pProductID, float pPrice, long pOwnUserSeq, string pPlusStoreId = "")
    {
        _allowExit = false;

        // The loader stays up during the order request and is hidden on the failure path once the
        // alert opens.
        _loader.SetActive(true);

        // On success the callback supplies the order number and the server id that later steps use
        // to identify the payment.
        _net.REQ_ORDER_NUM(pProductID, pStore, pPrice, pPlusStoreId, (GameLib.NetManager.ErrorCode pErorCode, string pResultNum, int pServerID) =>
        {

            if (pErorCode != GameLib.NetManager.ErrorCode.ERROR_NONE)
            {
                _allowExit = true;
                bool haveGift = false;

                // Linear scan that stops at the first matching product id.
                for (int i = 0; i < _CouplePackageAOS.Length; ++i)
                {
                    if (pProductID.Equals(_CouplePackageAOS[i]))
                    {
                        haveGift = true;
                        break;
                    }
                }


                // The alert text is looked up by the enum name of the error code, so each code
                // needs a system-text entry with the same name.
                if (pErorCode == GameLib.NetManager.ErrorCode.ERROR_OBSANOR_PURCHASE_NUMBER_EXCEED && haveGift)
                {
                    _alert.DoCommand(
                        AlertBox.Act.OPEN,
                        new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 300)
                                                , GameLib.NetTable.GetSystemTxt(pErorCode.ToString())
                                                , 32
                                                , "message_btn_confirm"
                                                , "message_btn_cancel"
                                                , string.Empty
                                                , string.Empty
                        ),
                        (AlertBox.UserSelect pInputResult) =>
                        {
                                            // 구매한도초과일때만
                                    _allowExit = true;
                        }

                    );

                }
                else
                {
                    _alert.DoCommand(
                        AlertBox.Act.OPEN,
                        new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 300)
                                                , GameLib.NetTable.GetSystemTxt(pErorCode.ToString())
                                                , 32
                                                , "message_btn_confirm"
                                                , "message_btn_cancel"
                                                , string.Empty
                                                , string.Empty
                        ),
                        (AlertBox.UserSelect pInputResult) =>
                        {
                                    _allowExit = true;
                        }

                    );

                }

                // Hidden as soon as the alert opens, without waiting for the user to dismiss it.
                _loader.SetActive(false);
                return;
            }

            // The order number, user seq and key are separated by bars, but the key and product id
            // are joined directly. For example, order "A1", user 7, key K and product "p" give
            // "A1|7|Kp".
            string obsanor_id = string.Format("{0}|{1}|{2}{3}", pResultNum, GameLib.NetManager.user.user_seq,
                                         GameLib.BuildConfiguration.OBSANOR_KEY,
                                         pProductID);

            // Records which server the order number belongs to before the store purchase begins.
            GameLib.GameConfiguration.Instance.AddReceiptServerInfo(pResultNum, pServerID);
            _loader.SetActive(true);
            SingletonWithMono<NPluginController>.Instance.OnPurchase_AOS(pProductID, obsanor_id, (NIAP.IAP_AOS_RESULT pConsomResult) =>
            {
                // A nonzero Result ends the flow with no server call and no saved receipt.
                if (pConsomResult.Result != 0)
                {
                    _allowExit = true;
                    _loader.SetActive(false);
                    return;
                }

                // pAdd is true so the receipt is stored; the plugin's OrderId becomes the market
                // number and purchaseToken becomes the receipt.
                OnRequestProvideResult(true, pPrice, pStore, pProductID, pOwnUserSeq, pResultNum, pConsomResult.OrderId, pConsomResult.purchaseToken, pServerID, pPlusStoreId);
                // Runs right after the provide request is sent, so it reads the VIP level before
                // that request's reply arrives.
                if (GameLib.NetManager.user.GetVip() == 1)
                {
                    AppsFlyerLogEvent.Instance.AppsFlyerEventLog("FIRST_IAP", "FIRST_IAP_DONE");
                }
            });

        });
    }

    /// <summary>
    /// pAdd is false on retries from OnShowMsg, so the same payment is not added to the stored
    /// receipts a second time.
    /// </summary>
    private void OnRequestProvideResult(bool pAdd, float pPrice, GameLib.BuildConfiguration.StoreType pStore, string pProductID, long pOwnUserSeq, string pOrderNum, string pAcceptMarketNum, string pMaketRecipt, int pServerID, string pPlusStoreId)
    {

        ReqPayment reqPayment = new ReqPayment(pStore, pOwnUserSeq, pProductID, pOrderNum, pAcceptMarketNum, pMaketRecipt, pServerID);
        List<string> recipts = GameLib.GameConfiguration.Instance.IAPRecipets;
        if (pAdd)
        {
            // Saved before the server replies. It is removed on CLEAR, FAIL01-03 and RETRY01, and
            // kept for RETRY02-07 and for any unlisted code.
            GameLib.GameConfiguration.Instance.AddIAPRecipet(reqPayment);
        }

        _loader.SetActive(true);
        _net.REQUEST_EXTERNSTORE_RESULT(pStore, pProductID, pOwnUserSeq, pOrderNum, pAcceptMarketNum, pMaketRecipt, pServerID, pPlusStoreId, (GameLib.NetManager.ErrorCode rEroCode, int rNowLev, int rChgLev, int rReal, int rBonus) =>
        {
            // Hidden for every reply code, before the switch.
            _loader.SetActive(false);
            switch (rEroCode)
            {
                case GameLib.NetManager.ErrorCode.ERROR_RUBY_STORE_PAY_FAIL01:
                case GameLib.NetManager.ErrorCode.ERROR_RUBY_STORE_PAY_FAIL02:
                case GameLib.NetManager.ErrorCode.ERROR_RUBY_STORE_PAY_FAIL03:
                    // Hard failures drop the stored receipt and show the code's own text;
                    // _allowExit returns only when the alert is dismissed.
                    GameLib.GameConfiguration.Instance.RemoveIAPRecipet(reqPayment);
                    _alert.DoCommand(AlertBox.Act.OPEN, new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                        new Vector2(800, 300), GameLib.NetTable.GetSystemTxt(rEroCode.ToString()),
        32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty),
(AlertBox.UserSelect pInputResult) => { _allowExit = true; });
                    break;
                // RETRY01 drops the receipt and ends the flow without any alert.
                case GameLib.NetManager.ErrorCode.ERROR_RUBY_STORE_PAY_RETRY01:
                    GameLib.GameConfiguration.Instance.RemoveIAPRecipet(reqPayment);
                    _allowExit = true;
                    break;

                // These codes keep the receipt, broadcast IAP_FAILED and let the user choose
                // whether to resend the same payment.
                case GameLib.NetManager.ErrorCode.ERROR_RUBY_STORE_PAY_RETRY02:
                case GameLib.NetManager.ErrorCode.ERROR_RUBY_STORE_PAY_RETRY03:
                case GameLib.NetManager.ErrorCode.ERROR_RUBY_STORE_PAY_RETRY04:
                    CustomEventManager.DispatchEvent(CustomEvt.IAP_FAILED);
                    StartCoroutine(OnShowMsg(rEroCode, reqPayment, pPrice, pPlusStoreId));
                    break;

                case GameLib.NetManager.ErrorCode.ERROR_RUBY_STORE_PAY_RETRY05:
                case GameLib.NetManager.ErrorCode.ERROR_RUBY_STORE_PAY_RETRY06:
                case GameLib.NetManager.ErrorCode.ERROR_RUBY_STORE_PAY_RETRY07:
                    CustomEventManager.DispatchEvent(CustomEvt.IAP_FAILED);
                    StartCoroutine(OnShowMsg(rEroCode, reqPayment, pPrice, pPlusStoreId));
                    break;

                // CLEAR is success. The listener fires only when the confirmation alert is
                // dismissed, whichever button is pressed.
                case GameLib.NetManager.ErrorCode.CLEAR:
                    GameLib.GameConfiguration.Instance.RemoveIAPRecipet(reqPayment);
                    _alert.DoCommand(AlertBox.Act.OPEN, new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                        new Vector2(800, 300), GameLib.NetTable.GetSystemTxt("COMPLETE_SHOP_CHARGE"),
        32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty),
(AlertBox.UserSelect pInputResult) =>
{
    if (onObsanorCallback != null) { onObsanorCallback.Invoke(rNowLev, rChgLev, rReal, rBonus); }
});

                    // These run immediately, before the user closes the success alert.
                    _allowExit = true;
                    CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                    break;
            }

        });
    }

    /// <summary>
    /// state is 0 while waiting, 1 if the user pressed OK, and -1 for any other choice.
    /// </summary>
    private IEnumerator OnShowMsg(GameLib.NetManager.ErrorCode pErorCode, ReqPayment pPayment, float pPrice, string pPlusStoreId)
    {
        int state = 0;
        // RETRY01's text is used as a format template with the numeric code, so RETRY02-07 all
        // share one message that differs only in the number.
        string msg = GameLib.NetTable.GetSystemTxt(GameLib.NetManager.ErrorCode.ERROR_RUBY_STORE_PAY_RETRY01.ToString());
        msg = string.Format(msg, (int)pErorCode);

        _alert.DoCommand(AlertBox.Act.OPEN, new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE,
                                                                    new Vector2(800, 400), msg),
        ((AlertBox.UserSelect pInputResult) =>
        {
            state = pInputResult == AlertBox.UserSelect.OK ? 1 : -1;
        }));

        while (state == 0)
        { yield return WaitSecond.EndOfFrame; }

        // Waits for the alert to close fully before retrying or opening the next alert.
        while (_alert.root.activeInHierarchy)
        { yield return WaitSecond.EndOfFrame; }

        if (state == 1)
        {
            // Resends the stored payment fields, with price and plus store id from the coroutine
            // arguments.
            OnRequestProvideResult(false, pPrice, pPayment.store, pPayment.productID, pPayment.ownUserSeq, pPayment.orderNum, pPayment.acceptMarketNum, pPayment.recipet, pPayment.server_id, pPlusStoreId);
        }
        else
        {
            // Declining always shows RETRY02's text, whichever retry code started the coroutine;
            // the receipt stays saved.
            GameLib.NetManager.ErrorCode currentCode = GameLib.NetManager.ErrorCode.ERROR_RUBY_STORE_PAY_RETRY02;
            string code = GameLib.NetTable.GetSystemTxt(currentCode.ToString());

            _alert.DoCommand(AlertBox.Act.OPEN, new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                                                                    new Vector2(800, 400), code),
            (AlertBox.UserSelect pInputResult) =>
            {
                _allowExit = true;
            });
        }
    }

    public partial class ReqPayment
    {
        /// <summary>
        /// Snapshot of one payment's verification request, stored through AddIAPRecipet and
        /// replayed by OnShowMsg; recipet holds the store purchaseToken.
        /// </summary>
        public GameLib.BuildConfiguration.StoreType store;
        public string productID;
        public string orderNum;
        public string acceptMarketNum;
        public string recipet;
        public long ownUserSeq;
        public int server_id;

        /// <summary>
        /// Leaves every field at its default value.
        /// </summary>
        public ReqPayment()
        {
        }

        public ReqPayment(GameLib.BuildConfiguration.StoreType pStore, long pOwnUserSeq, string pProductID, string pOrderNum, string pAcceptMarketNum, string pRecipet, int pServerID)
        {
            store = pStore;
            ownUserSeq = pOwnUserSeq;
            productID = pProductID;
            orderNum = pOrderNum;
            acceptMarketNum = pAcceptMarketNum;
            recipet = pRecipet;
            server_id = pServerID;
        }
    }

    public delegate void OnCallExit();
}
