/*
 * Shows one crown group's icon and level limit as a toggle in the parent ToggleGroup. Whenever the
 * toggle changes, it loads the group's entries into the stat scroll.
 */
using GameLib;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemCrownGroupSlot : ScrollItem
{
    [SerializeField] Image imgCrown;
    [SerializeField] Text txtLvLimit;
    [SerializeField] Toggle toggle;

    List<CrownMainParam> viewList;
    ExtendScrollCrownStatInfo scrollView;

    protected override void Awake()
    {
        toggle.group = GetComponentInParent<ToggleGroup>();
        toggle.onValueChanged.AddListener(on =>
        {
            if (scrollView != null)
                scrollView.OnInit(viewList);
        });
    }

    public void OnInit(KeyValuePair<string, int> pViewInfo, List<CrownMainParam> pViewList, ExtendScrollCrownStatInfo pScrollView, bool pIsOn)        
    {
        imgCrown.sprite = UIHelper.GetIconSprite(UIHelper.ICO.crown, pViewInfo.Key);
        txtLvLimit.text = string.Format(NetTable.GetUITxt("crown_avartar_pop"), pViewInfo.Value);

        // These are stored before the toggle is set, so the listener fired by turning it on sees
        // this group's data. A false pIsOn leaves the toggle as it is.
        viewList = pViewList;
        scrollView = pScrollView;

        if (pIsOn)
            toggle.isOn = pIsOn;
    }
}
