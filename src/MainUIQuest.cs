/*
 * Drives a quest screen that shows either period quests or permanent quests, chosen by
 * DEFINE_PAGE. OnEnter resets the selection to the first tab, wires the tab buttons and repaints
 * them. Data lists received later go to the grid, which is then filtered by the selected tab. The
 * tab's integer value serves as the button index and as the grid's condition value.
 */
using GameLib;
using static GameLib.NetData;
using static GameLib.UIHelper;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class MainUIQuest : UIBaseState
{
    public Button[] btnTabs;
    public GameObject[] high_lights;
    public ExtendScrollQuest grid;
    public Sprite sprActiveBtn;
    public Sprite sprUnActiveBtn;

    public enum Tab
    {
        Daliy = 0, Week = 1, Month = 2,
        /// <summary>
        /// Story shares 0 with Daliy, and so on, so one integer names a period or a permanent tab
        /// depending on the page.
        /// </summary>
        Story = 0,
        Battle = 1,
        Grow = 2,
        Friend = 3,
    }

    Tab selectTab;

    #region UIBaseState

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnEnter()
    {
        // Both choices equal 0, so entering always selects the first button.
        selectTab = DEFINE_PAGE == UISceneController.Page.MAIN_PAGE_PERIOD_QUEST
            ? Tab.Daliy
            : Tab.Story
            ;
        gameObject.SetActive(true);
        SetTabBtn();
        UpdateShowTab();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnLeave()
    {
        gameObject.SetActive(false);
    }

    #endregion



    #region Contorller

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnReciveData(List<AchievePeriod> pDatas)
    {
        grid.OnReciveDatas(pDatas);
        // The current tab's filter is reapplied to the newly received data.
        UpdateShowGrid();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnReciveData(List<AchievePermanent> pDatas)
    {
        grid.OnReciveDatas(pDatas);
        UpdateShowGrid();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void SetTabBtn()
    {
        for (int i = 0; i < btnTabs.Length; ++i)
        {
            // This per-iteration copy gives each handler its own index rather than the loop's
            // final value.
            int capture = i;
            // Clearing first keeps handlers from stacking, since OnEnter rebinds on every entry.
            btnTabs[capture].onClick.RemoveAllListeners();
            btnTabs[capture].onClick.AddListener(() =>
            {
                // already select tab
                if ((int)selectTab == capture)
                    return;

                // new tab
                selectTab = (Tab)capture;
                UpdateShowTab();
                UpdateShowGrid();
            });
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void UpdateShowTab()
    {
        for (int i = 0; i < btnTabs.Length; ++i)
        {
            var active = i == (int)selectTab;
            btnTabs[i].GetComponent<Image>().sprite = active ? sprActiveBtn : sprUnActiveBtn;
            // high_lights is indexed like btnTabs, so it needs at least as many entries.
            high_lights[i].SetActive(active);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void UpdateShowGrid()
    {
        int v = (int)selectTab;

        // For example, tab 2 becomes PeriodQuestCondition 2 on the period page and
        // PermanentQuestCondition 2 otherwise.
        if (DEFINE_PAGE == UISceneController.Page.MAIN_PAGE_PERIOD_QUEST)
            grid.SetCondition((PeriodQuestCondition)v);
        else
            grid.SetCondition((PermanentQuestCondition)v);
    }
    #endregion
}
