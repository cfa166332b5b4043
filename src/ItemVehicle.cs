/*
 * Shows one shop entry (costume, pet, djbox, effect, emote or motion) in a scroll list and reports
 * it through a selection callback. OnUpdate resets the button and lock, stores the entry and
 * callback, and switches between the empty and filled views. For a filled slot it goes through
 * UpdateItemInfo to UpdateBaseInfo, which picks the title by item type and adds a grade badge for
 * vehicle-part costumes. UpdateBaseInfo also loads the icon and shows the mark only when the id
 * matches the one recorded by UpdateSelectMark.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using GameLib;

public class ItemVehicle : ScrollItem, IPointerClickHandler
{
    MainUICostumeStore.OnSelectItemCallback onSelectItemCallback = null;

    public Sprite[] sprGrade = null;
    public Button btnBuy = null;
    public GameObject objEmpty = null;
    public GameObject objItem = null;
    public GameObject objSelected = null;
    public GameObject objGradeLock = null;
    public GameObject objNotRide = null;
    public Image imgItem = null;
    public Image imgCostType = null;
    public Image imgBg = null;
	public Image imgRidingGrade = null;				//등급별 탈것의 대한 Image 넣어줌.
    public Text txtItemName = null;
    public Text txtCost = null;
    public Text txtGradeLock = null;

    /// <summary>
    /// Null means an empty slot, and ItemID then returns an empty string.
    /// </summary>
    public ShopHelper.CostumeShopParam shopItem = null;

    /// <summary>
    /// Compared with shopItem.itemID in UpdateBaseInfo, so a reused slot keeps the mark only on the
    /// recorded selection. It starts empty, so nothing is marked until UpdateSelectMark runs.
    /// </summary>
    string selectedItemId = string.Empty;

    public string ItemID
    {
        get
        {
            return null == shopItem ? string.Empty : shopItem.itemID;
        }
    }

    /// <summary>
    /// Undoes state a previous entry may have left on this reused slot: a disabled button, a
    /// visible grade lock and old buy listeners.
    /// </summary>
    void ResetSlot()
    {
        btnBuy.enabled = true;
        objGradeLock.SetActive(false);
		btnBuy.onClick.RemoveAllListeners();

	}

    public void OnUpdate(ShopHelper.CostumeShopParam pParam = null, MainUICostumeStore.OnSelectItemCallback pCallback = null)
    {
        ResetSlot();

        shopItem = pParam;

        bool bIsSlot = null != pParam;

        objEmpty.SetActive(!bIsSlot);
        objItem.SetActive(bIsSlot);

        // Replaced even when null; with a null callback, taps and UpdateSelected report nothing.
        onSelectItemCallback = pCallback;

        if (bIsSlot)
        {
		    UpdateItemInfo(shopItem, false);
        }
    }

    private void UpdateItemInfo(ShopHelper.CostumeShopParam pParam, bool pSelect)
    {
        // UpdateBaseInfo reads the shopItem field rather than pParam; OnUpdate passes that same
        // object.
        UpdateBaseInfo(pSelect);
    }

    void UpdateBtns()
    {
        // Buy is wired only while the button is active in the hierarchy. It relies on ResetSlot
        // having removed earlier listeners.
        if (btnBuy.gameObject.activeInHierarchy)
        {
            btnBuy.onClick.AddListener(shopItem.OnBuyItem);
        }
    }

    public void UpdateSelectMark(bool pOn, string pSelectedID)
    {
        selectedItemId = pSelectedID;
        objSelected.SetActive(pOn);
    }

    public void UpdateSelected(bool pOn)
    {
        // Reports shopItem whether the mark is being turned on or off.
        objSelected.SetActive(pOn);

        if (null != onSelectItemCallback)
        {
            onSelectItemCallback(shopItem);
        }
    }

    void UpdateBaseInfo(bool pSelect)
    {
        string strItemKey = string.Empty;
        string txtTitlte = string.Empty;

        ObjectTextParam label = null;

        // Hidden up front so that only vehicle-part costumes turn the badge back on.
        imgRidingGrade.gameObject.SetActive(false);

        switch (shopItem.itemType)
        {
            case ShopHelper.CostumeType.costume:
                {
                    // Costume titles use a key built from the type name and id joined with an
                    // underscore, while the other types look up the id directly.
                    strItemKey = UIHelper.GetObjectKeyWithUnderLine(shopItem.itemType.ToString(), shopItem.itemID);
                    label = NetTable.GetObjectTextParam(strItemKey);      //Costume Title
                    txtTitlte = label.title;

					if(shopItem.parts == UIHelper.PartsCostume.v)
					{
						imgRidingGrade.sprite = sprGrade[GetVehicleGrade()];
						imgRidingGrade.gameObject.SetActive(true);
					}
                }
                break;

            case ShopHelper.CostumeType.pet:
            case ShopHelper.CostumeType.djbox:
            case ShopHelper.CostumeType.effect:
            case ShopHelper.CostumeType.emot:
                {
                    strItemKey = shopItem.itemID;
                    label = NetTable.GetObjectTextParam(strItemKey);      //Pet Title
                    txtTitlte = label.title;
                }
                break;

            case ShopHelper.CostumeType.motion:
                {
                    strItemKey = shopItem.itemID;
                    label = NetTable.GetObjectTextParam(strItemKey);
                    
                    if (label != null)
                    {
                        // The motion title combines the text's title and description through a
                        // format string.
                        txtTitlte = string.Format(NetTable.GetUITxt("store_motion_view"), label.title, label.des);
                    }
                    else
                    {
                        // When the text is missing, an error is logged and the name stays empty.
                        Debug.LogErrorFormat("Not Find Object Text Key is : {0}", strItemKey);
                    }
                }
                break;

            default:
                break;
        }

        txtItemName.text = txtTitlte;

        imgItem.sprite = ResourceManager.LoadSpriteICO(shopItem.iconPath);

        objSelected.SetActive(this.selectedItemId == shopItem.itemID);
    }

    /// <summary>
    /// 아이템 들어있는 key값을 참조하여 같은 종류의 Ride list의 등급을 넘겨준다.
    /// </summary>
    /// <returns></returns>
    int GetVehicleGrade()
    {
        // The grade is the item's position among entries of the same set_type sorted by key. For
        // example, keys 30, 10 and 20 sort to 10, 20, 30, so the item with key 20 gets index 1 and
        // sprGrade[1].
        RidingGradeParam riding = NetTable.GetRidingGradeParam(shopItem.itemID);
        // 같은 type의 list를 가져온다.
        List<RidingGradeParam> listRiding = NetTable.GetRidingGradeParamListType(riding.set_type);
        // key 값을 비교하여 정렬.(low -> high)
        listRiding.Sort((x, y) => { return x.key.CompareTo(y.key); });

        // 정렬된 list에서의 index 값을 넘겨줌.
        return listRiding.IndexOf(riding);
    }

    /// <summary>
    /// 선택
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerClick(PointerEventData eventData)
    {
        // Only reports the entry; unlike UpdateSelected, it leaves the selection mark as it is.
        if(null != onSelectItemCallback)
        {
            onSelectItemCallback(shopItem);
        }
    }
}
