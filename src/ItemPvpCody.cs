/*
 * Draws one outfit slot in a list, in one of three states: a saved outfit, an empty slot, or a
 * slot locked behind a VIP level. For a saved outfit, OnUpdate shows its name, wires the toggle
 * and fills seven part slots from the outfit's costume IDs, marking each part as owned or not and
 * as brand or not through its background sprite. Ownership depends on the player's costume
 * inventory and the server time. OnUpdate clears the stored callback, so SetListenner has to be
 * called after it.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using GameLib;
using static GameLib.UIHelper;

public class ItemPvpCody : ScrollItem
{
    // Profile
    public GameObject active;
    public GameObject vip;
    public GameObject slot;
    public GameObject objPartsInfo;
    public Image sprBG;
    public Toggle btnChange;
    public Text txtTitle;
    public Text txtVip;

    // Item
    public GameObject[] objNotOwns;

    public GameObject[] objParts; // Parts
    public Image[] imgItemImgs; // ItemImage

    public Image[] imgItemSlots; // Slots - Normal/Color/Vip/Brand
    public Sprite[] referSprBack; // 0 = normal 1 = vip
    public Sprite[] sprSlots; // 0 = normal 1 = color 2 = vip 3 = brand

    /// <summary>
    /// Receives this row's Index when the toggle is selected; it is not called on deselection.
    /// </summary>
    private Action<int> callback;

    private readonly int MAX_ITEM_SLOT = 7;

    public void SetListenner(Action<int> pCallback)
    {
        callback = pCallback;
    }

    public void OnUpdate(NetData.Codi pData)
    {
        this.callback = null;

        this.btnChange.onValueChanged.RemoveAllListeners();

        bool isExist = (pData != null);
        this.active.SetActive(false);

        if (isExist)
        {
            UpdateActive(pData.cody_nm);
            SetActionBtn(pData.wearable.Equals("y"));
            UpdateSlot(pData);

            return;
        }

        // With no data, the slot's 1-based number decides between the VIP lock and the plain empty
        // state: it stays locked while the VIP level it requires is above the player's current
        // one.
        int nowLev = NetManager.vipStatus.vip;

        // Check slot listed Level
        int reqLev = VipHelper.GetCoordiSlotVipLv(this.Index + 1);

        if (reqLev > nowLev)
            UpdateVipSlot(reqLev);
        else
        {
            UpdateNoExistSlot();
        }
    }

    /// <summary>
    /// Updates the active.
    /// </summary>
    /// <param name="pName">P name.</param>
    private void UpdateActive(string pName)
    {
        this.btnChange.interactable = true;

        // update visuals
        this.sprBG.sprite = referSprBack[0];
        this.active.SetActive(true);
        this.slot.SetActive(true);
        this.vip.SetActive(false);

        string Name;
        // Names over ten characters are cut and marked, e.g. the 12 letters ABCDEFGHIJKL become
        // ABCDEFGHIJ...
        if (pName.Length > 10)
        {
            Name = pName.Substring(0, 10).Insert(10, "...");
        }
        else
        {
            Name = pName;
        }

        if (this.txtTitle.text != Name) this.txtTitle.text = Name;
    }

    /// <summary>
    /// Updates the no exist slot.
    /// </summary>
    private void UpdateNoExistSlot()
    {
        // Empty and locked slots both use background 1 and a toggle that cannot be pressed.
        this.btnChange.interactable = false;
        this.sprBG.sprite = referSprBack[1];
        this.slot.SetActive(true);
        this.txtTitle.text = NetTable.GetUITxt("mycody_empty");

        this.vip.SetActive(false);
        ResetItemSlot();
    }

    /// <summary>
    /// Updates the vip slot.
    /// </summary>
    /// <param name="reqLev">Level.</param>
    private void UpdateVipSlot(int reqLev)
    {
        this.btnChange.interactable = false;
        this.slot.SetActive(false);
        this.sprBG.sprite = referSprBack[1];
        this.vip.SetActive(true);
        this.txtVip.text = string.Format(NetTable.GetUITxt("mycody_viplevel"), VipHelper.GetVipName(reqLev), VipHelper.GetVipNameIdx(reqLev));
    }

    private void SetActionBtn(bool pIsAble)
    {
        this.btnChange.onValueChanged.AddListener((bool pSelected) => {
            // Selecting an outfit that cannot be worn only shows the expiry alert; the rest of the
            // handler, including the callback, is skipped.
            if (pIsAble == false && pSelected == true)
            {
                UISceneController.Instance.AlertBox(
                    new AlertBox.AlertParam(
                        AlertBox.AlertType.CONFIRM, 
                        new Vector2(800, 500), 
                        NetTable.GetUITxt("cody_costume_expiry"), 
                        32, 
                        "message_btn_confirm", 
                        "message_btn_cancel"
                    )
                );
                return;
            }

            // The active marker is hidden while selected and shown again when deselected.
            this.active.SetActive(!pSelected);

            if (this.callback != null)
            {
                if(pSelected == true)
                {
                    this.callback(Index);                    
                }
            }
        });
    }


    /// <summary>
    /// Resets all item slots to the empty state.
    /// </summary>
    private void ResetItemSlot()
    {
        // Expects all four per-part arrays to hold at least MAX_ITEM_SLOT entries.
        for (int i = 0; i < this.MAX_ITEM_SLOT; i++)
        {
            this.imgItemImgs[i].gameObject.SetActive(false);
            this.imgItemSlots[i].sprite = this.sprSlots[0];
            this.objNotOwns[i].SetActive(false);
            this.objParts[i].SetActive(true);
        }
    }

    private void UpdateSlot(NetData.Codi pCody) {
        // The order w, x, y, z, f, a, b fixes which UI slot index each costume goes to.
        string[] costumeIDs = new string[]{pCody.w, pCody.x, pCody.y, pCody.z, pCody.f, pCody.a, pCody.b};

        bool isOwn = false;
        bool isRegister = false;
        bool isBrand = false;
        for(int i = 0 ; i < costumeIDs.Length ; ++i) {
            isRegister = !string.IsNullOrEmpty(costumeIDs[i]);
            isOwn = GetCostumeOwnStatus(costumeIDs[i]);

            UpdatePartsInfoActive(this.objParts[i], isRegister);
            UpdateItem(this.imgItemImgs[i], costumeIDs[i], out isBrand);
            // An unregistered part is treated as not owned, so it gets sprite 0 or 2; the
            // not-owned marker shows only for registered parts that fail the ownership check.
            UpdateSlotBg(this.imgItemSlots[i], isRegister ? isOwn : false, isBrand);

            this.objNotOwns[i].SetActive(isRegister && !isOwn);
        }
    }

    /// <summary>
    /// Updates the slot bg.
    /// </summary>
    /// <param name="pTarget">P target.</param>
    /// <param name="pOwn">If set to <c>true</c> p own.</param>
    /// <param name="pBrand">If set to <c>true</c> p brand.</param>
    private void UpdateSlotBg(Image pTarget, bool pOwn, bool pBrand) {
        // Index rule: brand and owned gives 3, brand only 2, owned only 1, neither 0.
        pTarget.sprite = pBrand == true ?
            (pOwn == true ? this.sprSlots[3] : this.sprSlots[2]) : (pOwn == true ? this.sprSlots[1] : this.sprSlots[0]);
    }

    private void UpdatePartsInfoActive(GameObject pObj, bool pRegister) {
        // The parts info placeholder is shown only for parts with no costume ID.
        pObj.SetActive(!pRegister);
    }

    private bool GetCostumeOwnStatus(string pCostumeID)
    {
        NetData.Costume costume = NetManager.invenCostume.GetCostumesID(pCostumeID);

        // The result is true when the costume is in the inventory, unless its expiry parses to a
        // time before server time; an expiry that cannot be parsed counts as owned.
        bool isExpired = (costume != null);
        if (isExpired)
        {
            DateTime expire = DateTime.MinValue;
            if (DateTime.TryParse(costume.expire_dt, out expire))
                if (expire < NetManager.ServerTime)
                {
                    isExpired = false;
                }
        }

        return isExpired;
    }

    /// <summary>
    /// Updates the item.
    /// </summary>
    /// <param name="pTarget">P target.</param>
    /// <param name="pCostumeID">P costume I.</param>
    /// <param name="pBrand">Set to <c>true</c> for a brand item.</param>
    private void UpdateItem(Image pTarget, string pCostumeID, out bool pBrand) {
        string url = string.Empty;
        pBrand = false;
        AvatarCostumeParam param = NetTable.GetAvatarCostumeParam(pCostumeID);

        if (param != null)
        {
            url = param.iconPath;

            // Set items count as brand only when this part is the set's top part, judged by
            // another piece of the set whose view is not NotViewSet.
            if (param.set_id > 0)
            {
                if (ShopHelper.GetSetItemTopParts(param.set_id) == (int)param.parts)
                {
                    AvatarCostumeParam aCostume = NetTable.GetAvatarCostumeParamSetIDAndNotEqualsView(param.set_id, (int)ShopHelper.ViewType.NotViewSet); // only top parts - isBrand
                    pBrand = (aCostume != null && ShopHelper.IsBrandProduct(aCostume.view));
                }
            }
            else {
                // Items outside a set are judged by their own view value.
                pBrand = ShopHelper.IsBrandProduct(param.view);
            }
        }
        else
        {
            url = string.Empty;
        }

        // The icon image is hidden when the ID has no costume data or no icon path.
        bool isON = !string.IsNullOrEmpty(url);
        if (isON)
            pTarget.sprite = ResourceManager.LoadSpriteICO(url);

        pTarget.gameObject.SetActive(isON);

    }
}
