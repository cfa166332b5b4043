/*
 * Lets the player choose how many units of one stored item to sell and sends that sale to the
 * server. The scrollbar holds the count: the plus, minus and max buttons only move the scrollbar.
 * Its change handler turns the position back into sellCnt and refreshes the labels and the sell
 * button. InitItem must run before any input, because every handler reads the boxItem and
 * sellPrice it sets. A confirmed sale that succeeds closes the popup, shows what was obtained and
 * reports the item id and count through the callback.
 */
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;

public class PopGardenItemSell : UIBasePopup
{
    public delegate void OnSellCompleteCallback(string itemID, int sellCnt);
    /// <summary>
    /// Set by InitItem and invoked only after the server reports success, with the item id and the
    /// count sold.
    /// </summary>
    OnSellCompleteCallback onSellCompleteCallback = null;


    public Sprite sprDn = null;
    public Sprite sprRb = null;

    public GardenItemSlot item = null;
    public Button btnClose = null;
    public Button btnSell = null;
    public Button btnMax = null;
    public Button btnPlus = null;
    public Button btnMinus = null;
    public Text txtCnt = null;
    public Text txtPrice = null;
    public Image imgRevalue = null;
    public Scrollbar scrollBar = null;


    FlowerBox boxItem = null;
    int sellCnt = 0;
    /// <summary>
    /// Unit sell price from the item table; the shown total is this times sellCnt.
    /// </summary>
    int sellPrice = -1;


    public override void OnEnter()
    {
        SetInteraction();
    }
    void SetInteraction()
    {
        // Listeners are cleared before adding, so entering the popup again does not register
        // duplicates that would fire twice per event.
        scrollBar.onValueChanged.RemoveAllListeners();
        scrollBar.onValueChanged.AddListener(OnScollValueChanged);

        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(PopupManager.Instance.ClosePopup);


        btnPlus.onClick.RemoveAllListeners();
        btnPlus.onClick.AddListener(() =>
        {
            UpdateSellCount(true);
        });

        btnMinus.onClick.RemoveAllListeners();
        btnMinus.onClick.AddListener(() =>
        {
            UpdateSellCount(false);
        });

        btnMax.onClick.RemoveAllListeners();
        btnMax.onClick.AddListener(() =>
        {
            // Moves the scrollbar to the full amount; the change handler then sets sellCnt to
            // boxItem.amount.
            scrollBar.value = 1f;
        });

        btnSell.onClick.RemoveAllListeners();
        btnSell.onClick.AddListener(OnSell);
    }

    public void InitItem(FlowerBox pBox, OnSellCompleteCallback pSellCompleteCallback)
    {
        boxItem = pBox;

        onSellCompleteCallback = pSellCompleteCallback;

        item.OnUpdate(pBox, null);

        GardenItemParam param = NetTable.GetGardenItemParam(pBox.acc_id);
        {
            // boxItem and sellPrice must be set before the scrollbar reset below, because the
            // reset can raise the change handler, which reads boxItem.amount and multiplies by
            // sellPrice.
            sellPrice = param.sell_revalue;
            // A price in UIHelper.Money.rb shows sprRb; any other currency shows sprDn.
            imgRevalue.sprite = UIHelper.ConvertToMoney(param.sell_revalue_type) != UIHelper.Money.rb ? sprDn : sprRb;
            scrollBar.value = 0f;
            // The labels are also written here because assigning a value the scrollbar already
            // holds raises no change event, so the handler would not refresh them.
            txtCnt.text = string.Format(NetTable.GetUITxt("common_number3"), sellCnt);
            txtPrice.text = string.Format(NetTable.GetUITxt("common_number3"), sellPrice * sellCnt);
            btnSell.interactable = sellCnt > 0;
        }
    }

    void UpdateSellCount(bool pUp)
    {
        if (false != pUp)
        {
            UpdateSellCount(sellCnt + 1);
        }
        else
        {
            UpdateSellCount(sellCnt - 1);
        }
    }
    void UpdateSellCount(int pSellCount)
    {
        // Counts outside 0..amount are ignored, so minus at zero and plus at the full amount do
        // nothing.
        if (0 > pSellCount)
        {
            return;
        }
        if (boxItem.amount < pSellCount)
        {
            return;
        }
        // The count is stored only as a scrollbar position; the change handler turns it back into
        // sellCnt.
        scrollBar.value = (float)(pSellCount) / boxItem.amount;
    }
    void OnScollValueChanged(float pValue)
    {
        float scaled = boxItem.amount * pValue;
        int rounded = Mathf.RoundToInt(scaled);
        // Float round trips can land just under a whole number, so a value approximately equal to
        // its rounding snaps to it; otherwise it truncates. With amount 7, plus to 3 stores 3/7,
        // which can scale back to 2.9999998 and snaps to 3; a drag to 0.5 gives 3.5, which is not
        // close to 4, so the count is 3.
        sellCnt = Mathf.Approximately(scaled, rounded) ? rounded : (int)scaled;
        txtCnt.text = string.Format(NetTable.GetUITxt("common_number3"), sellCnt);
        txtPrice.text = string.Format(NetTable.GetUITxt("common_number3"), sellPrice * sellCnt);
        btnSell.interactable = sellCnt > 0;
    }

    void OnSell()
    {
        if (sellCnt != 0)
        {
            string text = string.Format(NetTable.GetUITxt("garden_flower_sell"), NetTable.GetObjTxtTitle(boxItem.acc_id));

            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700f, 400f), text,
                32, "message_btn_confirm", "message_btn_cancel"), (userSelect) =>
                {
                    if (userSelect == AlertBox.UserSelect.YesOrOk)
                    {
                        // The loader stays up for the request and is hidden first in the response,
                        // whatever the result.
                        UISceneController.Instance.TCPLoader(true);

                        NetManager.ReqGardenFlowerSell(boxItem.acc_id, sellCnt, (errCode, pObtain) =>
                        {
                            UISceneController.Instance.TCPLoader(false);

                            if (errCode == NetManager.ErrorCode.SUCCESS)
                            {
                                // On success the popup closes, the obtained items are shown in a
                                // PopGetItem child, the profile refresh event is sent, and the
                                // caller is told the id and count.
                                PopupManager.Instance.ClosePopup();

                                PopGetItem popUp = PopupManager.Instance.OpenChildPopup<PopGetItem>();
                                popUp.SetItem(pObtain);

                                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);

                                if (onSellCompleteCallback != null)
                                    onSellCompleteCallback(boxItem.acc_id, sellCnt);
                            }
                            else
                            {
                                // A failed request leaves this popup open and shows the system
                                // text keyed by the error code's name.
                                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt(errCode.ToString()),
                                    32, "message_btn_confirm", "message_btn_cancel"));
                            }
                        });
                    }
                });
        }
    }
}
