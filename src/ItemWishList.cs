/*
 * Shows one wish-list entry as a toggle with the owner's nickname, and hides the content and
 * disables the toggle for a null entry. Turning the toggle on reports the entry to the callback,
 * turning it off reports null, and the off state is grayed.
 */
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class ItemWishList : ScrollItem
{
    public Text txtName;
    public Image imgSlot;
    public Toggle toggleTouch = null;

    public GameObject objSlot;
    public GameObject objEmptySlot;

    public void OnUpdate(bool pOn, GameConfiguration.WishItem pData, PopMyCoordi.OnTouchWishListCallback pCallback)
    {
        var validWishItem = pData != null;

        objSlot.SetActive(validWishItem);
        objEmptySlot.SetActive(validWishItem == false);
        toggleTouch.enabled = validWishItem;

        if (validWishItem == false)
        {
            return;
        }

        txtName.text = string.Format(NetTable.GetUITxt("wanthave_coordi"), pData.nickName);

        // Clearing listeners before assigning isOn keeps that assignment from firing callbacks
        // bound to this or earlier data.
        toggleTouch.onValueChanged.RemoveAllListeners();
        toggleTouch.isOn = pOn;
        UpdateSlotColor(pOn);
        toggleTouch.onValueChanged.AddListener((bool isOn) =>
        {
            UpdateSlotColor(isOn);

            pCallback(isOn ? pData : null);
        });

        // No listener heard the isOn assignment, so an initially-on entry reports itself here.
        if (pOn)
        {
            pCallback(pData);
        }
    }

    private void UpdateSlotColor(bool isOn)
    {
        imgSlot.color = isOn ? UnityEngine.Color.white : UnityEngine.Color.gray;
    }
}
