/*
 * Shows one outfit slot in a scrolling list as locked, empty or registered, and passes clicks back
 * to the owning popup. OnUpdate sets the visuals for a slot number and state, then rewires the
 * toggle and the register button. OnUpdate clears both callbacks, so SetSaveListener and
 * SetTouchListener must be called after it, or clicks do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using static GameLib.NetData;
using GameLib;

public class ItemMyCoordi : ScrollItem, IPointerClickHandler
{
    private PopMyCoordi.OnSaveCoordiCallback onSaveCallback = null;
    private PopMyCoordi.OnTouchCoordiCallback onTouchCallback = null;
    private int slotNum = -1;
    public Toggle toggle = null;
    public GameObject slot = null;
    public GameObject emptySlot = null;
    public GameObject objKey = null;
    public GameObject objCloth = null;
    public GameObject objLock = null;
    public Button btnRegister = null;
    public Text labelCoordyName = null;
    public Text txtOpenLv = null;
    public Image imgSlot = null;
    /// <summary>
    /// Holds the outfit passed to OnUpdate; stays null when no outfit is given.
    /// </summary>
    private Codi coordiItem = null;
    private PopMyCoordi.CoordiState itemState;

    public void SetSaveListener(PopMyCoordi.OnSaveCoordiCallback pCallback)
    {
        this.onSaveCallback = pCallback;
    }

    public void SetTouchListener(PopMyCoordi.OnTouchCoordiCallback pCallback)
    {
        this.onTouchCallback = pCallback;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // For empty or locked slots the callback usually gets null, since coordiItem is only set
        // for a given outfit.
        if (this.onTouchCallback != null)
        {
            this.onTouchCallback(this.coordiItem);
        }
    }
    public void OnUpdate(int slot, bool pRegister, PopMyCoordi.CoordiState state = PopMyCoordi.CoordiState.LOCK, bool isActive = false, Codi coordi = null)
    {
        // Clearing here stops handlers from an earlier OnUpdate on this item from firing for the
        // new slot.
        this.onTouchCallback = null;
        this.onSaveCallback = null;
        this.slotNum = slot;
        this.itemState = state;
        this.slot.SetActive(this.itemState == PopMyCoordi.CoordiState.REGISTERED);
        this.emptySlot.SetActive(this.itemState != PopMyCoordi.CoordiState.REGISTERED);
        this.btnRegister.gameObject.SetActive(this.itemState == PopMyCoordi.CoordiState.EMPTY);
        this.btnRegister.interactable = pRegister;
        // A disabled button's label turns gray, for example when pRegister is false.
        this.btnRegister.GetComponentInChildren<Text>().color = !pRegister ? Color.gray : Color.white;
        this.objLock.SetActive(this.itemState == PopMyCoordi.CoordiState.LOCK);
        this.objCloth.SetActive(this.itemState != PopMyCoordi.CoordiState.LOCK);
        this.objKey.SetActive(this.itemState == PopMyCoordi.CoordiState.LOCK);
        this.coordiItem = coordi;
        this.labelCoordyName.text = ((this.coordiItem == null) ? string.Empty : this.coordiItem.cody_nm);
        this.toggle.enabled = (this.itemState == PopMyCoordi.CoordiState.REGISTERED);
        this.toggle.isOn = isActive;
        // The toggle listener is attached only afterwards in SetToggle, so the starting colour is
        // set here by hand.
        this.imgSlot.color = ((!this.toggle.isOn) ? Color.gray : Color.white);
        this.SetToggle();
        this.SetButton();
        this.UpdateVipImage();
    }

    private void UpdateVipImage()
    {
        this.txtOpenLv.text = string.Empty;
        if (this.itemState == PopMyCoordi.CoordiState.LOCK)
        {
            int coordiSlotVipLv = VipHelper.GetCoordiSlotVipLv(this.slotNum);
            this.txtOpenLv.text = string.Format(NetTable.GetUITxt("mycody_viplevel"), VipHelper.GetVipName(coordiSlotVipLv), VipHelper.GetVipNameIdx(coordiSlotVipLv));
        }
    }

    private void SetToggle()
    {
        // Removing old listeners first means repeated OnUpdate calls do not stack colour handlers.
        this.toggle.onValueChanged.RemoveAllListeners();
        this.toggle.onValueChanged.AddListener(delegate(bool bOn)
        {
            this.imgSlot.color = ((!bOn) ? Color.gray : Color.white);
        });
    }

    private void SetButton()
    {
        this.btnRegister.onClick.RemoveAllListeners();
        this.btnRegister.onClick.AddListener(delegate
        {
            if (this.onSaveCallback != null)
            {
                // Reads slotNum when clicked, so it sends the slot set by the latest OnUpdate.
                this.onSaveCallback(this.slotNum);
            }
        });
    }
}
