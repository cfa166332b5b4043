/*
 * Fills one storage row from a FlowerBox, showing its name, count and texture, and wires the sell
 * button to pass that box to the given callback.
 */
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GardenItemSlot : UIBehaviour
{
    public Text txtName;
    public Text txtCnt;
    public RawImage imgItem;
    public Button btnSell;

    public void OnUpdate(FlowerBox pBox, PopGardenShop.OnSellItemCallback pCallback)
    {
        gameObject.SetActive(true);
        // Listeners are cleared before the table lookup. If no item param exists, the button does
        // nothing and the texts and texture keep their earlier values.
        btnSell.onClick.RemoveAllListeners();

        var param = NetTable.GetGardenItemParam(pBox.acc_id);
        if (param == null)
        {
            return;
        }

        txtCnt.text = string.Format(NetTable.GetUITxt("garden_inventory_count"), pBox.amount);
        txtName.text = NetTable.GetObjTxtTitle(pBox.acc_id);
        imgItem.texture = ResourceManager.LoadGardenObjectTexture(param.imgName);

        btnSell.onClick.AddListener(() =>
            {
                if (pCallback != null)
                {
                    pCallback(pBox);
                }
            });
    }
}
