/*
 * Shows chat macro slots, each with a number sprite, a message and a motion. Only the first
 * openSlot slots are usable. SetCondition supplies the lists and the open count. Open slots
 * forward select, edit and motion-open actions to the three callbacks set beforehand.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExtendScrollChatMacro : ScrollLimitedController
{
    public Sprite[] sprMacroNum;

    private OnOpenMotionCallBack onOpenMotionCallBack;
    private OnCompleteInputCallBack onSetMacroCallBack;
    private OnSelectMacroCallBack onSelectMacroCallback;
    private int openSlot;
    private List<string> macroList, motionList;

    public void SetSelectMacroCallBack(OnSelectMacroCallBack callback)
    {
        onSelectMacroCallback = callback;
    }

    public void SetCompleteInputCallBack(OnCompleteInputCallBack callback)
    {
        onSetMacroCallBack = callback;
    }

    public void SetOpenMotionCallBack(OnOpenMotionCallBack callback)
    {
        onOpenMotionCallBack = callback;
    }

    public void SetCondition(List<string> macros, List<string> motions, int openCount)
    {
        macroList = macros;
        motionList = motions;
        openSlot = openCount;
        // Grid size follows macroList. Rows index motionList and sprMacroNum by the same itemIdx,
        // so both need at least as many entries.
        gridMaxAmount = macroList.Count;
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        ItemChatMacro item = obj.GetComponentInChildren<ItemChatMacro>();
        // Slots open by position: with openCount 3, indexes 0 to 2 are open and 3 onward are
        // locked.
        bool isOpen = itemIdx < openSlot;
        item.OnUpdate(sprMacroNum[itemIdx], isOpen, itemIdx, macroList[itemIdx], motionList[itemIdx]);

        if(isOpen)
        {
            item.SetSelectListener((msg, motion) =>
            {
                // The listener reads openSlot again when tapped, so a slot that a later
                // SetCondition closed without a redraw ignores taps.
                if (itemIdx >= openSlot) return;

                if(onSelectMacroCallback!=null)
                {
                    onSelectMacroCallback(msg, motion);
                }
            });

            item.SetMacroListener((idx, msg) =>
            {
                if (itemIdx >= openSlot) return;

                if (onSetMacroCallBack != null)
                {
                    onSetMacroCallBack(idx, msg);
                }
            });

            item.SetOpenMotionListener(idx =>
            {
                if (itemIdx >= openSlot) return;

                if (onOpenMotionCallBack != null)
                {
                    onOpenMotionCallBack(idx);
                }
            });
        }
    }

    public delegate void OnSelectMacroCallBack(string msg, string motionID);
    public delegate void OnCompleteInputCallBack(int idx, string msg);
    public delegate void OnOpenMotionCallBack(int idx);
}
