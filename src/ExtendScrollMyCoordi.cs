/*
 * Shows a fixed set of coordi slots in a limited scroll grid, each drawn as registered, empty or
 * locked. SetCondition must run before rows are drawn: it maps every slot number from 1 to the VIP
 * maximum to the saved entry for that slot, or to null, and sets the row count. Row updates choose
 * a state from that map and the open-slot count. Touches and saves go through private handlers to
 * the listeners set by SetTouchListener and SetSaveListener.
 */
using GameLib;
using static GameLib.NetData;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExtendScrollMyCoordi : ScrollLimitedController
{
    private PopMyCoordi.OnSaveCoordiCallback onSaveCallback = null;
    private PopMyCoordi.OnTouchCoordiCallback onTouchCallback = null;
    public ToggleGroup toggleGroup = null;

    private Dictionary<int, Codi> coordiDic = new Dictionary<int, Codi>();

    private int openSlotCount = 0;
    private int seletedSlot = 0;
    private bool bRegisterable = false;

    public void SetSaveListener(PopMyCoordi.OnSaveCoordiCallback pCallback)
    {
        onSaveCallback = pCallback;
    }

    public void SetTouchListener(PopMyCoordi.OnTouchCoordiCallback pCallback)
    {
        onTouchCallback = pCallback;
    }
    
    public void SetSelectedID(int slotNum)
    {
        seletedSlot = slotNum;
    }

    public void SetCondition(bool pRegister, List<Codi> list)
    {
        this.bRegisterable = pRegister;
        this.openSlotCount = GameLib.NetManager.vipStatus.cody;

        this.coordiDic.Clear();
        int maxSlot = VipHelper.MaxCoordiSlotCount();

        for (int i = 0; i < maxSlot; i++)
        {
            int slotNum = i + 1;
            Codi data = null;

            // If several entries share a slot number, the first one in the list wins; entries
            // whose slot lies outside 1 to maxSlot are ignored.
            for (int j = 0; j < list.Count; j++)
            {
                if (list[j].slot == slotNum)
                {
                    data = list[j];
                    break;
                }
            }

            // Every slot number gets a key, null when nothing is saved there, so the lookup in
            // OnUpdateItemControll finds a key for each row from 0 to maxSlot-1.
            coordiDic.Add(slotNum, data);
        }
        gridMaxAmount = coordiDic.Count;
    }
    
    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        int target = itemIdx + 1;
        ItemMyCoordi itemController = obj.GetComponentInChildren<ItemMyCoordi>();

        if (coordiDic[target] != null)
        {
            itemController.toggle.group = toggleGroup;
            itemController.OnUpdate(target, bRegisterable, PopMyCoordi.CoordiState.REGISTERED, target == seletedSlot, coordiDic[target]);
            itemController.SetTouchListener(OnTouchMyCoordi);
        }
        else
        {
            // Rows are zero-based and slots one-based: with openSlotCount 3, empty slot 3 (index
            // 2) is EMPTY and empty slot 4 (index 3) is LOCK. A filled slot is shown as registered
            // whatever this count is.
            if (itemIdx < openSlotCount)
            {
                itemController.OnUpdate(target, bRegisterable, PopMyCoordi.CoordiState.EMPTY, false, null);
                itemController.SetSaveListener(OnSaveCoordi);
            }
            else
            {
                itemController.OnUpdate(target, bRegisterable, PopMyCoordi.CoordiState.LOCK, false, null);
            }
        }
    }


    private void OnTouchMyCoordi(Codi pCoordi)
    {
        if (onTouchCallback != null)
        {
            onTouchCallback(pCoordi);
        }
    }

    private void OnSaveCoordi(int pSlotNum)
    {
        if (onSaveCallback != null)
        {
            onSaveCallback(pSlotNum);
        }
    }
}
