/*
 * Fills one store row for an in-game currency exchange offer from an ExchangeParam and wires its
 * purchase button. SetListenner only stores the callback, and the button reads that field at click
 * time, so the listener can be set before or after OnUpdate. The goods type picks both the
 * localized text keys and the purchase kind passed back on click.
 */
using GameLib;
using UnityEngine;
using UnityEngine.UI;
using BuildConfiguration = GameLib.BuildConfiguration;

public class ItemExchangePayment : ScrollItem
{
    public Image texture;
    public Text txtPrice;
    public Text txtRecive;
    public Text txtDesc;
    public Button btnPurchase;
    public Image sprICO;
    public Sprite[] referICO;

    /// <summary>
    /// Called on a purchase click with the purchase kind, product id and buy information; while it
    /// is null, clicks do nothing.
    /// </summary>
    public UIStore.OnCallbackRequestPurchaseAssets onCallback;

    public void SetListenner(UIStore.OnCallbackRequestPurchaseAssets pCallback)
    {
        onCallback = pCallback;
    }

    public void OnUpdate(ExchangeParam pData)
    {
        string desc, recive;
        desc = recive = string.Empty;
        string price = string.Format(NetTable.GetUITxt("common_number3"), pData.price);

        // Any goods value that is not dn falls into the energy branch, so unknown types show
        // energy text and buy as ENERGY.
        var goodType = UIHelper.ConvertToMoney(pData.goods);
        switch (goodType)
        {
            case UIHelper.Money.en:
            default:
                recive = string.Format(NetTable.GetUITxt("store_energy_title"), pData.amount);
                desc = pData.amount_bonus <= 0 ? string.Empty : string.Format(NetTable.GetUITxt("store_energy_notice"), pData.amount_bonus);
                break;
            case UIHelper.Money.dn:
                recive = string.Format(NetTable.GetUITxt("store_den_title"), pData.amount);
                desc = pData.amount_bonus <= 0 ? string.Empty : string.Format(NetTable.GetUITxt("store_den_notice"), pData.amount_bonus);
                break;
        }

        txtRecive.text = recive;
        txtDesc.text = desc;

        txtPrice.text = price;
        // The icon index is the money enum from prod_type cast to int, so referICO must be ordered
        // like that enum; this uses prod_type, while the texts and purchase kind use goods.
        sprICO.sprite = referICO[(int)UIHelper.ConvertToMoney(pData.prod_type)];
        texture.sprite = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.store, pData.image));

        // Clearing first keeps exactly one handler; without it each repeated OnUpdate would add
        // another, and one click would fire the callback once per update, some with old data.
        btnPurchase.onClick.RemoveAllListeners();
        btnPurchase.onClick.AddListener(() =>
        {
            if (onCallback != null)
            {
                // goodType is captured when the listener is added, so a dn offer buys as DEN and
                // every other type buys as ENERGY.
                onCallback(goodType != UIHelper.Money.dn ? UIStore.IAP.ENERGY : UIStore.IAP.DEN, pData.prod_id, pData.buy_information);
            }
        });

        // The bonus panel shows only for a positive bonus, which matches desc being empty for zero
        // or negative bonuses.
        txtDesc.transform.parent.gameObject.SetActive(pData.amount_bonus > 0);
    }
}
