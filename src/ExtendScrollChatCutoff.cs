/*
 * Shows the blocked strings for one cutoff tab and lets each row ask for removal. SetCondition
 * sets the tab and list and sizes the grid, and UpdateGrid builds or refreshes the rows. A row's
 * remove action goes through OnRemove to the callback set by SetOnClickListener.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExtendScrollChatCutoff : ScrollLimitedController
{
    public Text txtEmptyGridMent;

    private OnRemoveCallback onRemoveCallback;

    private ChatCutoff.GridTab gridTab;

    private List<string> currentList = new List<string>();

    public void SetOnClickListener(OnRemoveCallback pCallback)
    {
        onRemoveCallback = pCallback;
    }

    public void SetCondition(ChatCutoff.GridTab pGridTab, List<string> pCutoffList)
    {
        gridTab = pGridTab;
        currentList = pCutoffList;
        gridMaxAmount = currentList.Count;
    }

    public void UpdateGrid(bool pScrollUp = true)
    {
        txtEmptyGridMent.gameObject.SetActive(gridMaxAmount == 0);
        // The empty-list message depends on the tab: NICKNAME uses one UI text key, and every
        // other tab uses the other.
        txtEmptyGridMent.text = GameLib.NetTable.GetUITxt(gridTab == ChatCutoff.GridTab.NICKNAME ? "chatting_reject_pop_id_04" : "chatting_reject_pop_msg_04");
        if (isCompleteGridLoad == false)
        {
            Init(true);
        }
        else
        {
            UpdateItems();
            // The scroll value is 1 unless pScrollUp is false and gridMaxAmount exceeds
            // gridMinViewAmount - 2. For example, with gridMinViewAmount 6, five items pick 0 and
            // four items pick 1.
            UpdateScrollValue(pScrollUp == false ? (gridMaxAmount > gridMinViewAmount - 2 ? 0 : 1) : 1);
        }
    }

    private void OnRemove(string pRemoveStr)
    {
        if(onRemoveCallback!=null)
        {
            onRemoveCallback(pRemoveStr);
        }
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        ItemChatCutoff slot = obj.GetComponent<ItemChatCutoff>();
        slot.UpdateItem(currentList[itemIdx], OnRemove);
    }

    public delegate void OnRemoveCallback(string pRemoveStr);
}
