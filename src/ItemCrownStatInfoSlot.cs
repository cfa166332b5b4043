/*
 * Shows one crown level as a title and passes that entry to each stat bar with the bar's index.
 */
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class ItemCrownStatInfoSlot : ScrollItem
{
    [SerializeField] Text title;
    [SerializeField] ElementCrownBar[] stats;

    public void OnInit(CrownMainParam pParam)
    {
        title.text = string.Format(NetTable.GetUITxt("crown_crown_pop"), pParam.level);
        stats.ArrayEvent((idx, stat) => stat.OnUpdate(pParam, idx));
    }
}
