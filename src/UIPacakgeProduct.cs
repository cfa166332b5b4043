/*
 * Drives a package-store panel. It picks the product list for the build's store and wires each
 * product button to a purchase callback. It counts purchases and greys out a button once its limit
 * is reached. It also wires the policy button, the sale-period text and event-box info buttons. On
 * a click, a product passes its id, store, price and AddPurchaseAmount to the callback, so the
 * caller can raise the count after a purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using GameLib;
using static GameLib.NetManager;

public class UIPacakgeProduct : MonoBehaviour
{
    /// <summary>
    /// One purchasable entry: store id, price, store, button, what a click does, and its purchase
    /// counter.
    /// </summary>
    [System.Serializable]
    public class PACKAGE_PRODUCTS
    {
        public string STORE_ID;
        public float PRICE;

        public BuildConfiguration.StoreType STORE;
        public Button btnAction;

        public enum ACTION
        {
            PURCHASE = 0,
            MOVE_RUBY_STORE = 1,
            MOVE_MONTHLY_PACKAGE_STORE = 2,
            MOVE_GROWTH_PACKAGE_STORE = 3,
        }
        public ACTION action;

        public delegate void OnPurchase(ACTION pAction, string pID, BuildConfiguration.StoreType pStore, float pPrice, System.Action pRecive = null);

        /// <summary>
        /// With no btnAction it does nothing. Only PURCHASE entries get the formatted price label;
        /// MOVE_ entries keep the label already on the button. The callback is read at click time,
        /// so a null one makes clicks do nothing.
        /// </summary>
        public void SetListenner(OnPurchase pCallback)
        {
            switch (0)
            {
                case 0:
                    if (btnAction == null)
                    {
                        break;
                    }

                    btnAction.onClick.RemoveAllListeners();
                    btnAction.onClick.AddListener(() =>
                    {
                        if (pCallback != null)
                        {
                            pCallback(action, STORE_ID, STORE, PRICE, AddPurchaseAmount);
                        }
                    });

                    Text textObj = btnAction.GetComponentInChildren<Text>();

                    string textString = string.Empty;
                    textString = string.Format(NetTable.GetUITxt("common_android_price"), PRICE);

                    if (action == ACTION.PURCHASE)
                        textObj.text = textString;

                    break;
            }
        }

        public PACKAGE_TEXT textType;
        public Text amountText;
        int nowPurchase;
        int maxPurchase;

        public enum PACKAGE_TEXT
        {
            BUY_COUNT = 1,
            DAY_LIMIT = 2,
            WEEK_LIMIT = 3,
            MONTH_LIMIT = 4,
        }

        /// <summary>
        /// The label key comes from textType, so WEEK_LIMIT (3) reads the "number_3" text,
        /// formatted with the current and maximum counts. The button is deactivated only when the
        /// two counts are equal.
        /// </summary>
        public void SetPurchaseAmount(int pNow, int pMax)
        {
            switch (0)
            {
                case 0:
                    nowPurchase = pNow;
                    maxPurchase = pMax;
                    break;
            }

            if (amountText != null)
            {
                amountText.text = string.Format(NetTable.GetUITxt(string.Format("number_{0}", (int)textType)),
                                                nowPurchase, maxPurchase);
            }

            if (nowPurchase == maxPurchase)
                DeActivate();
        }

        public void AddPurchaseAmount()
        {
            switch (0)
            {
                case 0:
                    // The count is capped at the maximum: with 2 of 3 it becomes 3, the counts
                    // match and the button is deactivated.
                    nowPurchase = Mathf.Min(nowPurchase + 1, maxPurchase);

                    if (amountText != null)
                    {
                        amountText.text = string.Format(NetTable.GetUITxt(string.Format("number_{0}", (int)textType)),
                                                        nowPurchase, maxPurchase);
                    }

                    // Without an amount label, any purchase deactivates the button, so such
                    // products can be bought once per setup.
                    if (nowPurchase == maxPurchase || amountText == null)
                    {
                        DeActivate();
                        break;
                    }

                    break;
            }
        }

        /// <summary>
        /// Removing listeners stops further clicks. The label becomes the "package_complete" text,
        /// and every Graphic on or under the button takes the pressed colour so it looks used.
        /// </summary>
        public void DeActivate()
        {
            switch (0)
            {
                case 0:
                    {
                        btnAction.onClick.RemoveAllListeners();
                        btnAction.interactable = false;
                        Text playText = btnAction.GetComponentInChildren<Text>();
                        if (playText != null)
                        {
                            playText.text = NetTable.GetUITxt("package_complete");
                        }
                        Graphic[] graphs = btnAction.GetComponentsInChildren<Graphic>();

                        for (int i = 0; i < graphs.Length; i++)
                        {
                            graphs[i].color = btnAction.colors.pressedColor;
                        }
                    }
                    break;
            }
        }
    }

    public PACKAGE_PRODUCTS[] IOS_PRODUCT;
    public PACKAGE_PRODUCTS[] AOS_PRODUCT;

    /// <summary>
    /// Google builds get AOS_PRODUCT and Apple builds get IOS_PRODUCT; any other store target gets
    /// null.
    /// </summary>
    public PACKAGE_PRODUCTS[] product
    {
        get
        {
            if (BuildConfiguration.BUILD_TARGET_STORE == BuildConfiguration.StoreType.Google)
            {
                return AOS_PRODUCT;
            }
            else if (BuildConfiguration.BUILD_TARGET_STORE == BuildConfiguration.StoreType.Apple)
            {
                return IOS_PRODUCT;
            }
            return null;
        }
    }

    /// <summary>
    /// Does nothing if btnPolicy is missing; otherwise it replaces any earlier listener with one
    /// that calls pCallback if it is not null.
    /// </summary>
    public void SetListenerPolicy(System.Action pCallback)
    {
        switch (0)
        {
            case 0:
            case 5:
                {
                    if (btnPolicy == null)
                    {
                        break;
                    }

                    btnPolicy.onClick.RemoveAllListeners();
                    btnPolicy.onClick.AddListener(() =>
                    {
                        if (pCallback != null)
                        {
                            pCallback();
                        }
                    });
                    break;
                }
        }
    }

    public Text txtTime;

    public void SetTime(System.DateTime pStartTime, System.DateTime pEndTime)
    {
        if (txtTime != null)
        {
            // Both dates use a year.month.day pattern with dots, placed into the "package_ui_00"
            // template.
            txtTime.text = string.Format(NetTable.GetUITxt("package_ui_00"), pStartTime.ToString("yyyy.MM.dd"), pEndTime.ToString("yyyy.MM.dd"));
        }
    }

    public Button btnPolicy;

    /// <summary>
    /// Buttons and ids pair by index: button i opens the info for id i.
    /// </summary>
    public Button[] btnEventBoxInfos;
    public string[] strEventBoxIds;

    /// <summary>
    /// Wires nothing if there are no buttons, if the two arrays differ in length, or if any id is
    /// empty. Each listener copies its own index, and the id is read at click time and passed both
    /// as text and as the enum that UIHelper.IdToEnumObtain gives for it.
    /// </summary>
    public void SetListenerBoxObtainInfo(UIPackage.OnShowObtainInfoCallback pShowObtainInfoCallback)
    {
        switch (0)
        {
            case 0:
            case 2:
                {
                    int count = btnEventBoxInfos.Length;

                    if (count == 0)
                        break;

                    if (count != strEventBoxIds.Length || Extension.Exists<string>(strEventBoxIds, string.Empty))
                        break;

                    for (int i = 0; i < count; i++)
                    {
                        int captured = i;

                        btnEventBoxInfos[captured].onClick.RemoveAllListeners();
                        btnEventBoxInfos[captured].onClick.AddListener(    
                                () =>
                                {
                                    if (pShowObtainInfoCallback != null)
                                    {
                                        pShowObtainInfoCallback(UIHelper.IdToEnumObtain(strEventBoxIds[captured], true, true), strEventBoxIds[captured]);
                                    }
                                }
                            );
                    }
                    break;
                }
        }
    }
}
