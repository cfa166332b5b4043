/*
 * Fills a limited scroll list with exchange rows and runs the exchange flow for the row the player
 * taps. SetCondition stores the store controller and the product list, then builds the rows. Each
 * row reports its purchase to OnInAppPurchase, which shows a confirmation alert. On Confirm,
 * OnRequestExchange sends the server request behind the store loader and then shows a result
 * alert.
 */
using GameLib;

public class ExtendScrollExChange : ScrollLimitedController
{
    UIStore                   _ctrl;
    System.Collections.Generic.List<ExchangeParam> _iapProducts = new System.Collections.Generic.List<ExchangeParam>();

    public ExtendScrollExChange() { }

    /// <summary>
    /// Must run before any rows are drawn, because every row update and tap handler reads the list
    /// and controller stored here. gridMaxAmount takes the list count before Init(), so 5 products
    /// give 5 row slots; the list is kept by reference.
    /// </summary>
    public void SetCondition(System.Collections.Generic.List<ExchangeParam> pList, UIStore pCtrl)
    {
        _ctrl        = pCtrl;
        _iapProducts = pList;

        gridMaxAmount = _iapProducts.Count;
        Init();
    }

    /// <summary>
    /// itemIdx indexes _iapProducts directly, and every rebind registers OnInAppPurchase on the row
    /// again.
    /// </summary>
    protected override void OnUpdateItemControll(int itemIdx, UnityEngine.GameObject obj)
    {
        ItemExchangePayment item = obj.GetComponentInChildren<ItemExchangePayment>();
        item.Index = itemIdx;
        item.OnUpdate(_iapProducts[itemIdx]);
        item.SetListenner(OnInAppPurchase);
    }

    /// <summary>
    /// Only the Confirm choice goes on to the server request; any other choice sends nothing.
    /// </summary>
    void OnInAppPurchase(UIStore.IAP pType, string pProductID, string pMsg)
    {
        _ctrl.alert.DoCommand(
            AlertBox.Act.OPEN,
            new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new UnityEngine.Vector2(800, 400), pMsg, 32, "message_btn_confirm", "message_btn_cancel"), 
            (AlertBox.UserSelect result) =>
            {
                if(result == AlertBox.UserSelect.Confirm)
                    OnRequestExchange(pType, pProductID);
            }
        );
    }

    /// <summary>
    /// The loader is switched off first in the callback, whatever the result, so it is cleared
    /// before any result alert opens.
    /// </summary>
    void OnRequestExchange(UIStore.IAP pType, string pProductID)
    {
        _ctrl.loader.SetActive(true);

        _ctrl.netStore.REQ_EXCHANGE_PAYMENT(pProductID, (NetManager.ErrorCode pErrorCode)=>
        {
            _ctrl.loader.SetActive(false);

            switch(pErrorCode)
            {
                case NetManager.ErrorCode.SUCCESS:
                {
                    _ctrl.alert.DoCommand(
                        AlertBox.Act.OPEN, 
                        new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new UnityEngine.Vector2(800, 300), NetTable.GetSystemTxt("COMPLETE_SHOP_CHARGE"), 32, "message_btn_confirm", "message_btn_cancel")
                    );

                    // Raised only on success, so listeners can reload profile data.
                    CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                }
                break;

                default:
                {
                    // A lack of rubies gets its own choice alert, whose Confirm opens the RUBY
                    // tab. Any other failure code uses its enum name as the system text key.
                    if(pErrorCode == NetManager.ErrorCode.ERROR_INAPP_PURCHASE_RUBY_LACK)
                    {
                        _ctrl.alert.DoCommand(
                            AlertBox.Act.OPEN,
                            new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new UnityEngine.Vector2(800, 400), NetTable.GetUITxt("ruby_lack"), 32, "message_btn_confirm", "message_btn_cancel"),
                            (AlertBox.UserSelect pInputResult)=>
                            {
                                if(pInputResult == AlertBox.UserSelect.Confirm)
                                    _ctrl.Open(UIStore.IAP.RUBY);
                            });
                    }
                    else
                    {
                        _ctrl.alert.DoCommand(
                            AlertBox.Act.OPEN,
                            new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new UnityEngine.Vector2(800, 300), NetTable.GetSystemTxt(pErrorCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel")
                        );
                    }
                }
                break;
            }
        });
    }
}
