/*
 * Draws a room's observer entries as a recycled scroll list, with each row built from one entry
 * and from whether the viewer is the room master. SetCondition supplies the data and row count,
 * then refreshes the rows if the grid is loaded and initialises it if not.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExtendScrollPvpObserver : ScrollLimitedController
{
    private List<PVPRoomHelper.ObserverInfo.Observer> viewList;
    private bool bMaster;

    public void InitScroll()
    {
        base.gameObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    public void SetCondition(bool pMaster, List<PVPRoomHelper.ObserverInfo.Observer> pViewList)
    {
        this.bMaster = pMaster;
        this.viewList = pViewList;
        this.gridMaxAmount = viewList.Count;
        if (this.isCompleteGridLoad)
        {
            this.UpdateItems();
        }
        else
        {
            this.Init(true, null);
        }
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        var iController = obj.GetComponent<ItemPvpObserver>();
        iController.OnUpdate(this.bMaster, viewList[itemIdx]);
    }
}
