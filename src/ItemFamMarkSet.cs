/*
 * Shows one selectable slot in the mark picker: a slot that is not open is dimmed and its toggle
 * disabled, the selection highlight follows the toggle, and turning the toggle on reports the
 * slot's mark info to the caller. Null mark info is an empty slot with the no-mark sprite and no
 * level text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemFamMarkSet : ScrollItem
{
    public GameObject objDimmed;
    public GameObject objSelected;
    public Image imgMark;
    public Text txtOpenLv;
    public Toggle tgSelect;
    public Sprite sprNoMark;

    public void OnUpdate(bool pSelected, bool pOpen, PopFamMarkSet.MarkInfo pMarkInfo, PopFamMarkSet.OnSelectItem pCallback)
    {
        tgSelect.enabled = pOpen;

        objDimmed.SetActive(!pOpen);
        UpdateSeletedSpr(pSelected);

        // Listeners are removed before isOn is set, so setting the initial state fires neither the
        // old callback nor the new one.
        tgSelect.onValueChanged.RemoveAllListeners();
        tgSelect.isOn = pSelected;

        tgSelect.onValueChanged.AddListener((pOn) => {
            UpdateSeletedSpr(pOn);

            // Turning off only updates the highlight; an empty slot turned on passes null to the
            // callback.
            if (pOn && pCallback != null)
                pCallback(pMarkInfo);
        });

        bool isEmpty = pMarkInfo == null;
        string spritePath = string.Empty;

        if (isEmpty == false)
            spritePath = GameLib.UIHelper.GetIconPath(GameLib.UIHelper.ICO.famMark, GameLib.UIHelper.GetObjectKeyWithUnderLine(pMarkInfo.markType, pMarkInfo.markIdx));
        
        txtOpenLv.text = isEmpty == false ? string.Format(GameLib.NetTable.GetUITxt("common_level"), pMarkInfo.openLv) : string.Empty;
        imgMark.sprite = string.IsNullOrEmpty(spritePath) == false ? GameLib.ResourceManager.LoadSpriteICO(spritePath) : sprNoMark;
    }

    private void UpdateSeletedSpr(bool pOn)
    {
        objSelected.SetActive(pOn);
    }
}
