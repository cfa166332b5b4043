/*
 * Lists the stages where gems can be obtained in a limited scroll grid, with a store entry first.
 * SetCondition rebuilds the list and sets the grid size but calls neither Init nor UpdateItems, so
 * the caller refreshes the grid afterwards. A cell's selection travels from ItemGemStageSlot
 * through OnSelect to the stored callback.
 */
using GameLib;
using static GameLib.UIHelper;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExtendScrollGemStage : ScrollLimitedController
{
    public delegate void OnMoveStageCallBack(Scenario mode, int epi, int stage);

    private OnMoveStageCallBack onMoveStageCallBack;

    private List<GemParam.ObjecticeStage> nowShowList = new List<GemParam.ObjecticeStage>();

    #region Request Callback

    public void SetCondition(GemParam param, OnMoveStageCallBack callback)
    {
        onMoveStageCallBack = callback;

        var normalList = param.GetObjectiveStageList(Scenario.NORMAL);
        var eliteList = param.GetObjectiveStageList(Scenario.ELITE);

        // The list is reused, so it is cleared before the NORMAL, ELITE and MASTER stages are
        // appended in that order. A null list is skipped.
        nowShowList.Clear();

        if (normalList != null)
        {
            nowShowList.AddRange(normalList);
        }

        if (eliteList != null)
        {
            nowShowList.AddRange(eliteList);
        }

        var masterList = param.GetObjectiveStageList(Scenario.MASTER);
        if (masterList != null)
        {
            nowShowList.AddRange(masterList);
        }

        // 최상단에 젬스토어 스톡 이동 버튼 추가
        nowShowList.Insert(0, new GemParam.ObjecticeStage(PopItemDetail.GACHA_STORE, PopItemDetail.GACHA_STORE, Scenario.NORMAL));

        gridMaxAmount = nowShowList.Count;
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        ItemGemStageSlot item = obj.GetComponentInChildren<ItemGemStageSlot>();
        // The listener is set on every cell update, before the content.
        item.SetSelectListener(OnSelect);

        item.OnUpdate(nowShowList[itemIdx].mode,
            nowShowList[itemIdx].episode,
            nowShowList[itemIdx].stage);
    }

    private void OnSelect(Scenario mode, int epi, int stage)
    {
        if (onMoveStageCallBack != null)
        {
            onMoveStageCallBack(mode, epi, stage);
        }
    }
    #endregion
}
