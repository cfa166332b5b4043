/*
 * Shows a confirmation popup for buying a couple ring with rubies. SetRingInfo stores the ring and
 * fills in its icon, bonus and price texts, and SetPurchaseCompleteListener stores the callback
 * for a successful purchase. OnEnter wires the buttons. Confirm first checks the local ruby
 * balance; if it is too low, an alert offers the ruby store. Otherwise the purchase request is
 * sent, and on success the callback runs, the profile is refreshed and the popup closes. Specific
 * error codes close the popup and trigger couple-info refreshes.
 */
using UnityEngine.UI;
using UnityEngine.Events;
using GameLib;

public class PopBuyCoupleRing : GameLib.UIBasePopup
{
    public Button btnClose;
    public Button btnConfirm;
    public Button btnCancel;
    public Image imgRing;
    public Text txtPurchase;
    public Text txtCpBonus;
    public Text txtEnchant;

    private System.Action onPurchaseCompleteCallback;
    private GameLib.CoupleRingParam ringParam;

    #region Interface Methods
    public override void OnEnter()
    {
        SetInteraction();
    }
    #endregion

    #region Button Interaction
    void SetInteraction()
    {
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(PopupManager.Instance.ClosePopup);
        btnConfirm.onClick.RemoveAllListeners();
        btnConfirm.onClick.AddListener(OnBuyRing);
        btnCancel.onClick.RemoveAllListeners();
        btnCancel.onClick.AddListener(PopupManager.Instance.ClosePopup);
    }
    #endregion

    #region Public Methods
    public void SetPurchaseCompleteListener(System.Action pCallback)
    {
        onPurchaseCompleteCallback = pCallback;
    }

    public void SetRingInfo(GameLib.CoupleRingParam pParam)
    {
        ringParam = pParam;

        string strThumb = ringParam.thumb;
        // For special rings the thumbnail key comes from the second '_' token of the id instead of
        // the thumb field. For example, an id of "ring_5" gives "5", and an id with no underscore
        // gives an empty string.
        if (ringParam.ring_type.Equals("special"))
        {
            string[] IdToks = ringParam.id.Split('_');
            strThumb = string.Format(MainUICouple.SPECIALRING_THUMB_KEY, IdToks.Length < 2 ? string.Empty : IdToks[1], 0);
        }

        this.imgRing.sprite = GameLib.ResourceManager.LoadSpriteICO(GameLib.UIHelper.GetIconPath(UIHelper.ICO.coupleRing, strThumb));

        this.txtCpBonus.text = string.Format(GameLib.NetTable.GetUITxt("couple_ring_bonus"), ringParam.base_bonus);
        // The enchant text is always formatted with 0 here.
        this.txtEnchant.text = string.Format(GameLib.NetTable.GetUITxt("common_number2"), 0);
        this.txtPurchase.text = string.Format(GameLib.NetTable.GetUITxt("couple_ring_buy_00"), ringParam.price, GameLib.NetTable.GetObjTxtTitle(ringParam.id));
    }

    //구입시도
    void OnBuyRing()
    {
        // Only the locally cached ruby balance is checked, and a price equal to the balance is
        // allowed. With a price of 300 and a balance of 300 the request is sent; with a balance of
        // 299 the store alert is shown instead.
        if (ringParam.price > NetManager.monetary.rb)
        {
            ShowChargePopup(true);
            return;
        }

        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqPurchaseCoupleRing(ringParam.id, ringParam.ring_type, pErrorCode =>
        {
            UISceneController.Instance.TCPLoader(false);

            if (pErrorCode == GameLib.NetManager.ErrorCode.NOERR)
            {
                // On success the purchase callback runs before the profile refresh and before the
                // popup closes.
                if (onPurchaseCompleteCallback != null)
                    onPurchaseCompleteCallback();

                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);

                PopupManager.Instance.ClosePopup();
            }
            else
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new UnityEngine.Vector2(700, 400), GameLib.NetTable.GetSystemTxt(pErrorCode.ToString())), delegate (AlertBox.UserSelect pSelect)
                {
                    // If the player does not pick OK on the error alert, the popup stays open and
                    // nothing is refreshed.
                    if (pSelect != AlertBox.UserSelect.OK)
                        return;

                    switch(pErrorCode)
                    {
                        // On a sync error or a nonexistent ring, the popup closes and the couple
                        // info is refreshed for the ring category, with false passed as an extra
                        // argument.
                        case GameLib.NetManager.ErrorCode.ERROR_COUPLERING_SYNC_01:
                        case GameLib.NetManager.ErrorCode.ERROR_COUPLERING_NONEXISTENT_02:
                            PopupManager.Instance.ClosePopup();
                            CustomEventManager.DispatchEvent(CustomEvt.REFRESH_COUPLE_INFO, MainUICouple.Category.COUPLE_RING, false);
                            break;

                        // This error closes the popup and refreshes the couple info with the NOT
                        // category.
                        case GameLib.NetManager.ErrorCode.ERROR_COUPLERING_NOT_ALEADY_01:
                            PopupManager.Instance.ClosePopup();
                            CustomEventManager.DispatchEvent(CustomEvt.REFRESH_COUPLE_INFO, MainUICouple.Category.NOT);
                            break;

                        // An already-owned ring is treated like a purchase: the popup closes and
                        // the callback runs, but no profile refresh is dispatched.
                        case GameLib.NetManager.ErrorCode.ERROR_COUPLERING_ALREADY:
                            PopupManager.Instance.ClosePopup();
                            if (onPurchaseCompleteCallback != null)
                                onPurchaseCompleteCallback();
                            break;

                        // Any other error leaves this popup open.
                        default:
                            break;
                    }
                });
            }
        });
    }
    #endregion
    /// <summary>
    /// The flag picks both the shortage message and the store tab, ruby or den. After OK, this
    /// popup is closed before the store opens.
    /// </summary>
    public void ShowChargePopup(bool isRuby)
    {
        string strLackMsg = isRuby ? NetTable.GetUITxt("ruby_lack") : NetTable.GetUITxt("den_lack");
        UIStore.IAP iapType = isRuby ? UIStore.IAP.RUBY : UIStore.IAP.DEN;

        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new UnityEngine.Vector2(700, 400), strLackMsg), delegate (AlertBox.UserSelect userSelect)
        {
            if (userSelect == AlertBox.UserSelect.OK)
            {
                PopupManager.Instance.ClosePopup();
                UISceneController.Instance.SpwanStoreIAP(iapType);
            }
        });
    }
}
