/*
 * Shows mark options in a toggle group, with a null entry at index 0 standing for the basic mark.
 * Each row is told whether it is selected, by matching markIdx to selectedID, and open, by openLv
 * being at most markLv. Picks go back through the registered listener.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using GameLib;
using static GameLib.NetData;

public class ExtendScrollFamMarkSet : ScrollLimitedController
{
    public ToggleGroup toggleGroup;

    private PopFamMarkSet.OnSelectItem onSelectCallback;

    private int markLv;
    private string selectedID;
    private List<PopFamMarkSet.MarkInfo> showList;

    public void SetListener(PopFamMarkSet.OnSelectItem pCallback)
    {
        onSelectCallback = pCallback;
    }

    public void SetCondition(int pMarkLv, string pSelectID, List<PopFamMarkSet.MarkInfo> pViewList)
    {
        selectedID = pSelectID;
        markLv = pMarkLv;
        showList = pViewList;

        // Insert changes the caller's list itself, so the null stays at the front of that list
        // afterwards.
        showList.Insert(0, null);    // 기본형은 자물쇠 오브젝트가 되는 null 추가
        gridMaxAmount = showList.Count;

        Init();
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        PopFamMarkSet.MarkInfo info = showList[itemIdx];

        bool isValid = info != null;
        bool bSelect = false;
        // Defaults to true, so the null basic entry is always open.
        bool bOpen = true;

        if(isValid)
        {
            bSelect = info.markIdx.Equals(selectedID);
            bOpen = info.openLv <= markLv;
        }
        else
        {
            // The basic entry is selected only when selectedID is "000". A null selectedID would
            // throw here.
            bSelect = selectedID.Equals("000");     // 비어있는 것이 선택상태
        }

        ItemFamMarkSet item = obj.GetComponent<ItemFamMarkSet>();
        // Sharing one ToggleGroup makes the toggles across rows act as a single choice.
        item.tgSelect.group = toggleGroup;
        item.OnUpdate(bSelect, bOpen, info, OnSelect);
    }

    // -----------------------------------------------------------------------
    private void OnSelect(PopFamMarkSet.MarkInfo pInfo)
    {
        if(onSelectCallback != null)
        {
            onSelectCallback(pInfo);
        }
    }
}
