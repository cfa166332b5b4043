/*
 * Drives a scrolling list of guide buttons. SetCondition stores the guides, the row count and the
 * click handler, but it does not refresh the rows itself. SetSelectedIdx stores the selection and
 * refreshes the rows.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using System.Collections.Generic;
using GameLib.ScriptableData;

public class ExtendScrollGuideBtns: ScrollLimitedController
{
    private PopMainGuide.OnGuideButtonClick onGuideButtonClick;
    private List<GuideInfo> guideList;
    private int selectedIndex = -1;

    public void SetSelectedIdx(int pIdx)
    {
        // The value is compared with each guide's guideType, not with its row position. The
        // default of -1 highlights no guide whose type is zero or more.
        selectedIndex = pIdx;
        UpdateItems();
    }

    public void SetCondition(List<GuideInfo> pGuideList, PopMainGuide.OnGuideButtonClick pOnGuideButtonClick)
    {
        guideList = pGuideList;
        gridMaxAmount = guideList.Count;
        onGuideButtonClick = pOnGuideButtonClick;
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject pObj)
    {
        if (null == guideList[itemIdx])
        {
            // A null entry returns without touching the row.
            return;
        }
       
        ItemGuideButton btns = pObj.GetComponent<ItemGuideButton>();
        btns.ChangeSprite(selectedIndex == guideList[itemIdx].guideType);
        btns.OnUpdate(guideList[itemIdx], onGuideButtonClick);
    }
}
