/*
 * Scroll list of episode maps in which the item at index i shows episode i + 1. SetCondition
 * stores the mode and the highest episode and stage reached, which are used each time an item is
 * filled. Stage clicks inside an item are passed through OnClickStageSelected to the listener set
 * by SetSelectListener.
 */
using UnityEngine;
using System;
using GameLib;
using static GameLib.NetData;

public class ExtendScrollEpisodeMap : MultiItemScrollController
{
    public delegate void OnSelectCallBack(int epi, int stage);
    OnSelectCallBack onSelectCallBack;

    int highestEpiode;
    int highestStage;
    UIHelper.Scenario mode;

    public void SetSelectListener(OnSelectCallBack callback)
    {
        onSelectCallBack = callback;
    }

    public void RefreshMapData()
    {
        RefreshItems();
    }

    /// <summary>
    /// Looks up episodeIdx - 1 in spawnList and uses its position to pick the item from itemList.
    /// If the value is not found, nothing changes; otherwise every stage button of that item is
    /// enabled or disabled.
    /// </summary>
    public void UpdatePreventEpisode(bool bPrevent , int episodeIdx)
    {
        var idx = spawnList.IndexOf(episodeIdx-1);

        if(idx > -1)
        {
            var obj = itemList[idx].GetComponent<ItemEpisodeMap>();

            for(int i = 0 ; i < obj.stageList.Count; i ++)
            {
                obj.stageList[i].btnSlot.enabled = !bPrevent;
            }
        }        
    }

    public void SetCondition(UIHelper.Scenario pMode ,int pHighEpisode, int pHighStage)
    {
        highestEpiode = pHighEpisode;
        mode = pMode;
        highestStage = pHighStage;
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        var item = obj.GetComponent < ItemEpisodeMap>();
        // The listener is set each time an item is filled, because items are reused for different
        // episodes.
        item.SetSelectListener(OnClickStageSelected);
        item.UpdateEpisodeMap(itemIdx + 1, highestEpiode, highestStage, mode);
    }

    /// <summary>
    /// Clicks are ignored until a listener has been set.
    /// </summary>
    private void OnClickStageSelected(int epi, int stage)
    {
        if (onSelectCallBack != null)
            onSelectCallBack(epi, stage);
    }
}
