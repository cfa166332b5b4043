/*
 * Renders one family-store slot: an item's title, thumbnail, price, level lock and motion or set
 * markers, or an empty placeholder. OnUpdate stores the store level, item and buy callback,
 * rewires the buy button, then shows the slot or the placeholder. Only a non-null item reaches
 * UpdateItemInfo, which applies the level lock and price, then turns the item's type string into
 * an obtain type to pick its thumbnail, title key and markers. The buy handler reads the stored
 * fields at click time.
 */
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class ItemFamStore : MonoBehaviour
{
    private ElementFamStore.OnBuyItemCallback onBuyItemCallback;

    public Text txtTitle;
    public Text txtLock;
    public Text txtPrice;
    public Image imgItem;
    public Button btnBuy;
    public GameObject[] objSetParts;
    public GameObject objActionEmot;
    public GameObject objSetParent;
    public GameObject objMotion;
    public GameObject objSlot;
    public GameObject objNoItem;
    public GameObject objLock;
    /// <summary>
    /// Null for an empty slot; UpdateLvLock and UpdateItemInfo dereference it, so they run only
    /// behind OnUpdate's null check.
    /// </summary>
    private FamHelper.FamStoreItem storeItem;
    private int storeLv;

    public void OnUpdate(int pStoreLv, FamHelper.FamStoreItem pItemObtain, ElementFamStore.OnBuyItemCallback pCallback)
    {
        storeLv = pStoreLv;
        storeItem = pItemObtain;
        onBuyItemCallback = pCallback;

        // Wired even for an empty slot; the handler checks storeItem when clicked, so a slot later
        // refreshed with null ignores clicks.
        SetInteraction();

        bool hasItem = storeItem != null;

        objSlot.SetActive(hasItem);
        objNoItem.SetActive(!hasItem);

        if (true == hasItem)
            UpdateItemInfo();
    }

    private void SetInteraction()
    {
        btnBuy.onClick.RemoveAllListeners();
        btnBuy.onClick.AddListener(() =>
        {
            if (null != storeItem && null != onBuyItemCallback)
                onBuyItemCallback.Invoke(storeItem);
        });
    }

    private void UpdateLvLock()
    {
        // Store level 3 with an item needing 5 shows the lock with text formatted with 5; store
        // level 5 hides it.
        bool lckLv = storeLv < storeItem.storeLv;

        objLock.SetActive(lckLv);

        if (true == lckLv)
            txtLock.text = string.Format(NetTable.GetUITxt("fam_shop_limit"), storeItem.storeLv);
    }

    private void UpdateItemInfo()
    {
        UpdateLvLock();

        UIHelper.ObtainType obtain = UIHelper.ToEnumObtain(storeItem.type);

        txtPrice.text = string.Format(NetTable.GetUITxt("common_number3"), storeItem.revalue);

        // These defaults stand for obtain types without a case below, giving a cleared title and
        // hidden image. hasActionEmot is never set true, so the action-emote marker stays hidden.
        string path = string.Empty;
        string name = string.Empty;
        Sprite thumb = null;
        bool hasActionEmot = false;
        bool hasMotion = false;

        // Hidden on every refresh; only the set case can turn the parts panel back on.
        objSetParent.SetActive(false);

        switch (obtain)
        {
            case UIHelper.ObtainType.item:
                AvatarCostumeParam param = NetTable.GetAvatarCostumeParam(storeItem.id);

                // When no costume param is found, name stays empty and the title is cleared.
                if (null != param)
                {
                    name = param.costume_id;
                    path = UIHelper.GetIconPath(UIHelper.ICO.item, param.thumbs);
                    hasMotion = param.hasMotion;
                }

                thumb = ResourceManager.LoadSpriteICO(path);
                break;

            case UIHelper.ObtainType.money:
                thumb = SprRefer.Instance.GetMoneySprite(storeItem.id);
                name = UIHelper.GetObjectKeyWithUnderLine(storeItem.type, storeItem.id);
                break;

            case UIHelper.ObtainType.gem:
            case UIHelper.ObtainType.box:
                // Box items share the gem icon folder and the gem title key.
                path = UIHelper.GetIconPath(UIHelper.ICO.gem, storeItem.id);
                thumb = ResourceManager.LoadSpriteICO(path);
                name = UIHelper.GetObjectKeyWithUnderLine(UIHelper.ICO.gem.ToString(), storeItem.id);
                break;

            case UIHelper.ObtainType.energy:
                thumb = SprRefer.Instance.GetEnergySprite(false);
                name = storeItem.type;
                break;

            case UIHelper.ObtainType.costume:
                UIHelper.PartsCostume costumeType = UIHelper.GetCostumeType(storeItem.id);
                BaseCostumeParam costumeParam = BaseCostumeParam.GetCostumeParam(costumeType, storeItem.id);

                name = costumeParam.itemNameKey;
                thumb = ResourceManager.LoadSpriteICO(costumeParam.iconPath);
                hasMotion = costumeParam.hasMotion;
                break;

            case UIHelper.ObtainType.set:
                int setID;

                // Set IDs arrive as strings; a non-numeric ID leaves thumb null and name empty, so
                // the image is hidden and the title cleared.
                if (int.TryParse(storeItem.id, out setID))
                {
                    AvatarCostumeParam set = NetTable.GetAvatarCostumeParamSetID(setID);

                    if(null != set)
                    {
                        path = set.iconPath;
                        name = UIHelper.GetObjectKeyWithUnderLine(UIHelper.ICO.costume.ToString(), set.costume_id);
                        objSetParent.SetActive(set.UpdateSetParts(objSetParts));
                        hasMotion = set.hasMotion;
                    }

                    thumb = ResourceManager.LoadSpriteICO(path);
                }
                break;

            case UIHelper.ObtainType.ticket:
                path = UIHelper.GetIconPath(UIHelper.ICO.ticket, storeItem.id);
                thumb = ResourceManager.LoadSpriteICO(path);
                name = UIHelper.GetObjectKeyWithUnderLine(storeItem.type, storeItem.id);
                break;
        }

        objActionEmot.SetActive(hasActionEmot);
        objMotion.SetActive(hasMotion);

        bool hasThumb = thumb != null;

        // An empty name clears the title, so a reused slot does not show the previous
        // item's title.
        if (false == string.IsNullOrEmpty(name))
            txtTitle.text = NetTable.GetObjTxtTitle(name);
        else
            txtTitle.text = string.Empty;

        imgItem.sprite = thumb;
        // A missing sprite hides the image instead of showing a blank one.
        imgItem.gameObject.SetActive(hasThumb);
    }
}
