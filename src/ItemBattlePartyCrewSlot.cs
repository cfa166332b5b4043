/*
 * Shows one crew as a buyable option in a battle party purchase list. OnUpdate gets the crew group
 * number from the digits in the item ID and the party mode from substrings of that ID, and looks
 * up the title. It works out the price with any sale applied, then sets the currency icon and the
 * selection state. Later toggle changes redraw the sprites and report the selection, the item ID
 * and the stored price to the listener.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;

public class ItemBattlePartyCrewSlot : ScrollItem {

    private PopBattlePartyItemBuy.OnCrewSelectListener onCrewSelectCallback = null;

    public Toggle toggleSelect = null;
    public Image imgCheckbox = null;
    public Image imgMonetary = null;

    public Sprite sprSelect = null;
    public Sprite sprDesSelect = null;

    public Sprite sprCheckOff = null;
    public Sprite sprCheckOn = null;

    public Text txtCrew = null;
    public Text txtPrice = null;

    private ItemStoreParam crew;
    private int price;

    //--------------------------------------------------------------------------
    public void SetCrewSelectListener(PopBattlePartyItemBuy.OnCrewSelectListener pCallback) {
        onCrewSelectCallback = pCallback;
    }

    //--------------------------------------------------------------------------
    public void OnUpdate(ItemStoreParam pCrew, bool pIsBuy) {

        crew = pCrew;

        int groupIdx = GetGroupIdx(pCrew.item_id);
        // "fbt" is tested before "cbt", so an ID that contains both gets the family mode.
        UIHelper.PvpMode mode =
            (crew.item_id.Contains("fbt")) ? UIHelper.PvpMode.FAM_BATTLE_PARTY :
            ((crew.item_id.Contains("cbt")) ? UIHelper.PvpMode.COUPLE_BATTLE_PARTY : UIHelper.PvpMode.BATTLE_PARTY);

        // A group index of 0 means no digits could be parsed, and the title is left empty.
        txtCrew.text = (groupIdx <= 0) ? string.Empty : NetTable.GetObjTxtTitle(UIHelper.GetCrewGroupKey(groupIdx, mode));

        CostumeItemProduct product = ShopHelper.GetItemProduct(pCrew.item_id);
        // If no product is found, the sale value is 0.
        int saleS = (product == null) ? 0 : product.sale_s;

        price = ShopHelper.GetItemPrice(
            ShopHelper.PriceType.Normal,
            UIHelper.Period.none,
            UIHelper.PartsCostume.none,
            pCrew.revalue,
            saleS,
            true,
            false
        );

        txtPrice.text = string.Format(NetTable.GetUITxt("common_number3"), price);
        imgMonetary.sprite = SprRefer.Instance.GetMoneySprite(pCrew.revalue_type.ToString());

        UpdateSelectImg(pIsBuy);

        // Setting isOn fires onValueChanged when the value changes. Removing the listeners first
        // and adding OnCrewSelect back afterwards means only later user changes reach the
        // callback.
        toggleSelect.onValueChanged.RemoveAllListeners();
        toggleSelect.isOn = pIsBuy;
        toggleSelect.onValueChanged.AddListener(OnCrewSelect);
    }

    //--------------------------------------------------------------------------
    private void UpdateSelectImg(bool bOn) {
        toggleSelect.gameObject.GetComponent<Image>().sprite = bOn ? sprSelect : sprDesSelect;
        imgCheckbox.sprite = bOn ? sprCheckOn : sprCheckOff;
    }

    //--------------------------------------------------------------------------
    private void OnCrewSelect(bool bOn) {
        UpdateSelectImg(bOn);

        if (onCrewSelectCallback != null)
        {
            // price is the value stored by the last OnUpdate, so OnUpdate must run before the
            // toggle is used.
            onCrewSelectCallback.Invoke(bOn, crew.item_id, price);
        }
    }

    //--------------------------------------------------------------------------
    private int GetGroupIdx(string pId) {

        int result = 0;
        // Every digit in the ID is kept and joined, so "fbt_crew3" gives 3 and "a1b2" gives 12. An
        // ID with no digits, or with too many digits for an int, fails TryParse and gives 0.
        if (int.TryParse(Regex.Replace(pId, @"[^0-9]", string.Empty), out result)) {
            return result;
        }

        return 0;
    }
}
