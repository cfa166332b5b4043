/*
 * Shows a mail popup that writes a new message, or shows a received or sent one, and can carry a
 * shop item as a gift. SetMode is the entry point. It stores the mode and ids, sets the titles,
 * then calls SetItemSlot, SetInputField, UpdateInputText and SetBtns in that order. In SEND mode
 * the fields can be edited, a friend list can fill in the recipient, and Send checks the input and
 * posts the mail through NetManager. In RECEIVE mode the fields are read-only and the buttons
 * reply, open a gift popup, or raise a delete event.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using GameLib;

public class PopMail : UIBasePopup
{
    public enum MailMode
    {
        SEND,
        RECEIVE,
    }

    public Text txtTitle;
    public Text txtTarget;
    public Text txtSend;
    public Text txtItemName;
    public Text txtSale;
    public GameObject[] objSetParts;
    public GameObject objNew;
    public GameObject objHot;
    public GameObject objLic;
    public GameObject objFriendList;
    public GameObject objCostume;
    public GameObject objAction;
    public GameObject objSale;
    public GameObject objMotion;
    public Button btnSend;
    public Button btnCancel;
    public Button btnDelete;
    public Button btnFriend;
    public Button btnClose;
    public NInputFieldCtrl targetInput;
    public NInputFieldCtrl contentsInput;
    public Image imgItem;
    public Image imgItemBg;
    public ExtendScrollMailFriend gridFriendList;

    MailMode nowMode;
    /// <summary>
    /// Mail sequence number given to SetMode (default -1), later sent with the delete event.
    /// </summary>
    int note_seq;
    long targetSeq;
    /// <summary>
    /// Becomes true only after the friend list loads; OnLeave clears it, so the next opening
    /// fetches friends again.
    /// </summary>
    bool gridInit;
    bool hasMotion;
    string itemID;
    /// <summary>
    /// SetMode resets this to NotSell, and only the costume branch of SetItemSlot changes it. Item
    /// products and empty slots therefore stay NotSell when the license check runs.
    /// </summary>
    ShopHelper.ViewType viewType;
    ShopHelper.BadgeType badgeType;
    /// <summary>
    /// Holds product plus coupon rate for costumes, or the store item's sale_s for item products.
    /// UpdateBadge adds a general fashion rate on top for costumes.
    /// </summary>
    int saleRate;

    /// <summary>
    /// Hides the friend list panel so each showing starts with it closed.
    /// </summary>
    public override void OnEnter()
    {
        objFriendList.SetActive(false);
    }

    public override void OnLeave()
    {
        base.OnLeave();

        gridInit = false;
    }

    /// <summary>
    /// seq and pTargetSeq identify the mail and the other user; target and contents fill the
    /// fields; pIsRcv means the user is the receiver; pIsFam picks its own title. For example,
    /// RECEIVE with pIsRcv true and pIsFam false gives "mailbox_receivemsg" and the "from" label.
    /// </summary>
    public void SetMode(MailMode mode, int seq = -1, long pTargetSeq = -1, string target = "", string contents = "", bool pIsRcv = false, string pItemID = "", bool pIsFam = false)
    {
        nowMode = mode;

        targetSeq = pTargetSeq;
        note_seq = seq;
        itemID = pItemID;
        // Reset before SetItemSlot, so a license state from an earlier item cannot carry over.
        viewType = GameLib.ShopHelper.ViewType.NotSell;

        switch (mode)
        {
            case MailMode.SEND:
                txtTitle.text = NetTable.GetUITxt("mailbox_msg");
                txtTarget.text = NetTable.GetUITxt("mailbox_msg_to");
                break;
            case MailMode.RECEIVE:
                if(pIsFam)
                    txtTitle.text = NetTable.GetUITxt("mailbox_fam");
                else if(pIsRcv)
                    txtTitle.text = NetTable.GetUITxt("mailbox_receivemsg");
                else
                    txtTitle.text = NetTable.GetUITxt("mailbox_sendmsg");

                txtTarget.text = (pIsRcv || pIsFam) ? NetTable.GetUITxt("mailbox_msg_from") : NetTable.GetUITxt("mailbox_msg_to");
                break;
        }

        // SetInputField clears both fields in SEND mode before UpdateInputText writes target and
        // contents, so the text passed into SetMode is what shows.
        SetItemSlot();
        SetInputField();

        UpdateInputText(target, contents);
        SetBtns(pIsRcv);
    }

    /// <summary>
    /// Each handler is removed before it is added. SetMode can run again on the same popup (a reply
    /// switches to SEND), and without this, clicks would fire stacked handlers.
    /// </summary>
    void SetBtns(bool pIsRcv)
    {
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(() =>
        {
            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        });

        bool enable = (nowMode == MailMode.SEND);

        // Send shows in SEND mode, or in RECEIVE mode only when the user is the receiver. For a
        // sent mail being viewed (RECEIVE, pIsRcv false), only Delete and Close remain.
        btnSend.gameObject.SetActive(enable || pIsRcv);
        btnDelete.gameObject.SetActive(!enable);
        btnCancel.gameObject.SetActive(enable);
        btnFriend.gameObject.SetActive(enable);

        // With an item attached, the label reads transfer in SEND and send-gift in RECEIVE.
        // Without one, it reads transfer only in SEND with pIsRcv false, otherwise reply.
        if (!string.IsNullOrEmpty(itemID))
            txtSend.text = enable ? NetTable.GetUITxt("mailbox_transfer") : NetTable.GetUITxt("store_costume_sendgift");
        else
            txtSend.text = enable && !pIsRcv ? NetTable.GetUITxt("mailbox_transfer") : NetTable.GetUITxt("mailbox_msg_reply");

        // Repeats the control-level setting from SetInputField and also locks the inner input
        // fields.
        targetInput.interactable = enable;
        contentsInput.interactable = enable;
        targetInput.inputText.interactable = enable;
        contentsInput.inputText.interactable = enable;

        if (enable)
        {
            btnFriend.onClick.RemoveAllListeners();
            btnFriend.onClick.AddListener(() =>
            {
                objFriendList.gameObject.SetActive(true);
                // The server fetch runs only until the list has loaded once. On failure gridInit
                // stays false, so the next press tries again.
                if (!gridInit)
                {
                    // The loader is turned off in the callback before either branch, so it closes
                    // on both success and error.
                    UISceneController.Instance.TCPLoader(true);
                    NetManager.FriendsRefresh(pResultErrorCode =>
                    {
                        UISceneController.Instance.TCPLoader(false);
                        if (pResultErrorCode == NetManager.ErrorCode.Success)
                        {
                            FriendListInit();
                        }
                        else
                        {
                            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), NetTable.GetSystemTxt(pResultErrorCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel"), null);
                        }
                    });
                }
            });
            btnSend.onClick.RemoveAllListeners();
            btnSend.onClick.AddListener(() =>
            {
                // Checks run in order: empty recipient, empty contents, banned words in contents.
                // Each failure shows its alert and stops before any network call.
                if (string.IsNullOrEmpty(targetInput.text))
                {
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), NetTable.GetUITxt("mailbox_user_id"), 32, "message_btn_confirm", "message_btn_cancel"), null);
                    return;
                }

                if (string.IsNullOrEmpty(contentsInput.text))
                {
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), NetTable.GetUITxt("mailbox_description"), 32, "message_btn_confirm", "message_btn_cancel"), null);
                    return;
                }

                //필터
                if (FilterHelper.IsBanword(contentsInput.text, FilterHelper.FilterType.CHAT))
                {
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), NetTable.GetUITxt("creat_char_fail_01"), 32, "message_btn_confirm", "message_btn_cancel"), null);
                    return;
                }

                UISceneController.Instance.TCPLoader(true);
                // An empty itemID sends a plain message; a set one sends the item with the mail.
                NetManager.SendMail(targetInput.text, contentsInput.text, itemID, (NetManager.ErrorCode pResult, NetData.MailSendResult resultData) =>
                  {
                      if (pResult == NetManager.ErrorCode.Success)
                      {
                          if (!string.IsNullOrEmpty(itemID))
                              UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), NetTable.GetUITxt("store_pester_mail"), 32, "message_btn_confirm", "message_btn_cancel"), null);

                          // The recipient and contents are read from the fields when the result
                          // arrives, then the popup closes. The loader is turned off after both
                          // branches.
                          CustomEventManager.DispatchEvent(CustomEvt.COMPLETE_SEND_MAIL, new object[] { resultData, targetInput.text, contentsInput.text });
                          SingletonWithMono<PopupManager>.Instance.ClosePopup();
                      }
                      else
                      {
                          string msg = NetTable.GetSystemTxt(pResult.ToString());
                          UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), msg, 32, "message_btn_confirm", "message_btn_cancel"), null);
                      }
                      UISceneController.Instance.TCPLoader(false);
                  });
            });

            btnCancel.onClick.RemoveAllListeners();
            btnCancel.onClick.AddListener(() =>
            {
                SingletonWithMono<PopupManager>.Instance.ClosePopup();
            });
        }
        else
        {
            btnSend.onClick.RemoveAllListeners();
            btnSend.onClick.AddListener(() =>
            {
                // Only license products are checked here. Gifting stops if the product can no
                // longer be bought or its license is no longer sold.
                if (GameLib.ShopHelper.IsLicenseProduct(viewType))
                {
                    if (!ShopHelper.IsBuyAbleItem(viewType) || !ShopHelper.IsSellLicenseProduct(itemID))
                    {
                        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), NetTable.GetUITxt("license_end"), 32, "message_btn_confirm", "message_btn_cancel"), null);
                        return;
                    }
                }

                // Without an item, Send becomes a reply. It calls SetMode again in SEND mode with
                // the same targetSeq, the shown name as recipient and empty contents, turning this
                // popup into a write form.
                if (string.IsNullOrEmpty(itemID))
                {
                    SetMode(MailMode.SEND, -1, targetSeq, targetInput.text, "", false, "", false);
                    return;
                }

                UISceneController.Instance.TCPLoader(true);
                // When this call succeeds, its pOrigin and pBonus values go to PopCostumeGift
                // together with the target and item. On error the gift popup is not opened.
                NetManager.RubyInformation((pErrCode, pOrigin, pBonus) =>
                {
                    UISceneController.Instance.TCPLoader(false);
                    if (pErrCode == NetManager.ErrorCode.Success)
                    {
                        PopCostumeGift popCostumeGift = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopCostumeGift>();
                        popCostumeGift.InitData(targetSeq, targetInput.text, itemID, pOrigin, pBonus);
                    }
                    else
                    {
                        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), NetTable.GetSystemTxt(pErrCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel"), null);
                    }
                });
            });

            btnDelete.onClick.RemoveAllListeners();
            btnDelete.onClick.AddListener(() =>
            {
                //삭제
                CustomEventManager.DispatchEvent(CustomEvt.REMOVE_MAIL_BOX_ITEM, new object[] { note_seq });
                // The popup closes right after the event is dispatched; it does not wait for any
                // result.
                SingletonWithMono<PopupManager>.Instance.ClosePopup();
            });
        }
    }

    /// <summary>
    /// Picking a friend in the grid passes the nickname to SetTargetNickName, which fills the
    /// recipient and hides the list. gridInit is set only after Init.
    /// </summary>
    void FriendListInit()
    {
        gridFriendList.SetCondition((nick) =>
        {
            SetTargetNickName(nick);
        });
        gridFriendList.Init(true, null);
        gridInit = true;
    }

    /// <summary>
    /// Writes both the control's text and the visible text component, and shows the placeholder
    /// only for an empty name.
    /// </summary>
    void SetTargetNickName(string nickName)
    {
        targetInput.text = nickName;
        targetInput.inputText.textComponent.text = nickName;
        targetInput.inputText.placeholder.enabled = string.IsNullOrEmpty(nickName);
        objFriendList.SetActive(false);
    }

    /// <summary>
    /// Only write mode clears the fields. The contents box is 376 wide when an item is attached
    /// (the item slot is then visible), otherwise 572.
    /// </summary>
    void SetInputField()
    {
        bool isWriteMode = (nowMode == MailMode.SEND);

        targetInput.interactable = isWriteMode;
        contentsInput.interactable = isWriteMode;

        if (isWriteMode)
        {
            targetInput.text = string.Empty;
            contentsInput.text = string.Empty;
            targetInput.inputText.textComponent.text = string.Empty;
            contentsInput.inputText.textComponent.text = string.Empty;
            targetInput.inputText.placeholder.enabled = true;
            contentsInput.inputText.placeholder.enabled = true;
        }

        contentsInput.GetComponent<RectTransform>().sizeDelta = (!string.IsNullOrEmpty(itemID)) ? new Vector2(376.0f, 256.0f) : new Vector2(572.0f, 256.0f);
    }

    /// <summary>
    /// A null target is stored as empty in the control but passed unchanged to the text component.
    /// Placeholders show for null or empty values.
    /// </summary>
    void UpdateInputText(string targetText, string contentsText)
    {
        targetInput.text = !string.IsNullOrEmpty(targetText) ? targetText : string.Empty;
        contentsInput.text = contentsText;
        targetInput.inputText.textComponent.text = targetText;
        contentsInput.inputText.textComponent.text = contentsText;
        targetInput.inputText.placeholder.enabled = string.IsNullOrEmpty(targetText);
        contentsInput.inputText.placeholder.enabled = string.IsNullOrEmpty(contentsText);
    }

    /// <summary>
    /// An empty itemID hides the item slot and returns early, leaving badges, viewType and
    /// hasMotion as they were.
    /// </summary>
    void SetItemSlot()
    {
        bool isEmptySlot = string.IsNullOrEmpty(itemID);
        objCostume.SetActive(!isEmptySlot);

        if (isEmptySlot)
            return;

        bool isItemProduct = false;
        bool isEmoticonProduct = false;
        string itemName = string.Empty;
        string iconPath = string.Empty;
        int setId = 0;

        // Ids starting with i, v, p or r are read from the item store table and never have motion.
        // Every other id is treated as a costume.
        if (itemID.StartsWith("i") || 
            itemID.StartsWith("v") || 
            itemID.StartsWith("p") || 
            itemID.StartsWith("r"))
        {
            isItemProduct = true;

            ItemStoreParam storeItem = NetTable.GetItemStoreParam(itemID);
            itemName = NetTable.GetObjTxtTitle(itemID);
            iconPath = UIHelper.GetIconPath(UIHelper.ICO.item, storeItem.thumb);

            hasMotion = false;
        }
        else
        {
            UIHelper.PartsCostume type = UIHelper.GetCostumeType(itemID);
            BaseCostumeParam costumeParam = BaseCostumeParam.GetCostumeParam(type, itemID);
            itemName = costumeParam.itemName;
            iconPath = costumeParam.iconPath;
            // setId stays 0 for item products, so only costumes can show set-part markers.
            setId = Extension.GetValue<int>(costumeParam, "set_id");

            isEmoticonProduct = costumeParam.isEmoticon;
            viewType = (ShopHelper.ViewType)costumeParam.view;
            hasMotion = costumeParam.hasMotion;

            int productSaleRate;
            int priceJelly;
            int priceRuby;
            int couponSaleRate;
            int discountJelly;
            int discountRuby;
            ShopHelper.GetCostumeProduct(viewType, itemID, out badgeType, out productSaleRate, out priceJelly, out priceRuby, out couponSaleRate, out discountJelly, out discountRuby);
            // For example, a product rate of 10 and a coupon rate of 5 give a saleRate of 15.
            saleRate = productSaleRate + couponSaleRate;
        }

        // Brand products use background index 1, all others index 0. Item products use NotSell
        // here.
        imgItemBg.sprite = SprRefer.Instance.GetCostumeBg((SprRefer.Slot_BG)(GameLib.ShopHelper.IsBrandProduct(viewType) ? 1 : 0));

        UpdateBadge(isItemProduct);
        UpdateBaseInfo(itemName, iconPath, setId, isEmoticonProduct);
    }

    /// <summary>
    /// For items, badge and sale are reset first and stay cleared if the store lookup returns null.
    /// For costumes, the local saleRate (0 for license products, otherwise
    /// NetManager.FashionSaleRate) hides the field. With 20 plus a field value of 15, the tag shows
    /// min(35, MAX_SALE_RATE).
    /// </summary>
    void UpdateBadge(bool pItem)
    {
        if (pItem)
        {
            saleRate = 0;
            objSale.SetActive(false);
            txtSale.text = string.Empty;
            badgeType = default(ShopHelper.BadgeType);

            objLic.SetActive(false);
            objMotion.SetActive(false);

            var storeItem = ShopHelper.GetItemProduct(itemID);
            if (storeItem != null)
            {
                badgeType = ShopHelper.GetBadgeTypeFromString(storeItem.badge);
                saleRate = storeItem.sale_s;

                objSale.SetActive(saleRate > 0);
                txtSale.text = saleRate > 0 ? string.Format(NetTable.GetUITxt("store_costume_tag_sale"), saleRate) : string.Empty;
            }
        }
        else
        {
            bool isLicense = GameLib.ShopHelper.IsLicenseProduct(viewType);
            var saleRate = isLicense ? 0 : NetManager.FashionSaleRate;

            objLic.SetActive(isLicense);
            objMotion.SetActive(hasMotion);

            var sale = saleRate + this.saleRate > 0;

            objSale.SetActive(sale);
            txtSale.text = sale ? string.Format(NetTable.GetUITxt("store_costume_tag_sale"), Math.Min(saleRate + this.saleRate, ShopHelper.MAX_SALE_RATE)) : string.Empty;
        }

        // Both markers follow badgeType. For costumes this is the value GetCostumeProduct wrote in
        // SetItemSlot.
        objHot.SetActive(badgeType == ShopHelper.BadgeType.n);
        objNew.SetActive(badgeType == ShopHelper.BadgeType.h);
    }

    /// <summary>
    /// Loads the icon sprite from its path, sets the name, lets ShopHelper mark set parts for
    /// pSetID, and shows the action marker for emoticon costumes.
    /// </summary>
    void UpdateBaseInfo(string pItemName, string pIconPath, int pSetID, bool pActionEmot)
    {
        imgItem.sprite = ResourceManager.LoadSpriteICO(pIconPath);

        txtItemName.text = pItemName;
        ShopHelper.UpdateSetParts(pSetID, objSetParts);
        objAction.SetActive(pActionEmot);
    }
}
