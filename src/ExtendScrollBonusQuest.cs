/*
 * Shows newbie quests in a scroll grid laid out in rows of three. The first quest whose complete
 * flag is "n" is marked as the current one, and an arrow follows each slot except the last in a
 * row and the last overall. SetCondition loads the list and builds the grid on first use or
 * refreshes it later; UpdateLastQuest marks the final quest done and redraws.
 */
using System.Collections.Generic;
using UnityEngine;
using static GameLib.NetData;

public class ExtendScrollBonusQuest : ScrollLimitedController
{
    PopBonusQuest.OnRewardActionCallback onRewardActionCallback;
    public void SetMoveSceneListener(PopBonusQuest.OnRewardActionCallback pCallback)
    {
        onRewardActionCallback = pCallback;
    }

    private static readonly int ROW_AMOUNT = 3;
    List<NewbieQuestInfo>   questList;
    int                      nowQuestIdx;

    public void SetCondition(List<NewbieQuestInfo> pQuestList)
    {
        questList = pQuestList;
        gridMaxAmount = questList.Count;
        nowQuestIdx = GetNowQuestIdx();

        if (isCompleteGridLoad == false)
            Init(true, null);
        else
            UpdateItems();
    }

    protected override void OnUpdateItemControll(int itemIdx, UnityEngine.GameObject obj)
    {
        ItemBonusQuestSlot itemBonusQuestSlot = obj.GetComponent<ItemBonusQuestSlot>();
        itemBonusQuestSlot.OnUpdate(questList[itemIdx], IsShowArrow(itemIdx), nowQuestIdx == itemIdx);
        itemBonusQuestSlot.SetConfirmListener(onRewardActionCallback);
    }

    int GetNowQuestIdx()
    {
        for (int questIdx = 0; questIdx < questList.Count; questIdx++)
        {
            if (questList[questIdx].complete == "n")
                return questIdx;
        }

        // Returns -1 when every quest is complete or the list is empty, so no slot is marked
        // current.
        return -1;
    }

    bool IsShowArrow(int pItemIdx)
    {
        // With 7 quests, indexes 2 and 5 end a row and 6 is the last quest, so those three slots
        // get no arrow.
        if ((pItemIdx % ROW_AMOUNT == ROW_AMOUNT - 1 ||
            questList.Count - 1 == pItemIdx))
        {
            return false;
        }

        return true;
    }

    public void UpdateLastQuest()
    {
        // Requires a non-empty list, set earlier by SetCondition.
        questList[questList.Count - 1].complete = "y";
        nowQuestIdx = GetNowQuestIdx();
        UpdateItems();
    }
}
