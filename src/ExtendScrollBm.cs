/*
 * Feeds a sorted list of SpecialInQuery entries into the limited scroll grid, binding each visible
 * ItemBmSlot to one entry and relaying its reward claim to the callback given in SetCondition.
 * SetCondition must run before rows are drawn, because it sets both the list and gridMaxAmount.
 */
using System.Collections.Generic;
using static GameLib.NetData;

public class ExtendScrollBm : ScrollLimitedController
{
    MainUIBmQuest.OnRecvRewardCallBack onRecvRewardCallback;
    List<SpecialInQuery> nowShowList;

    public void SetCondition(List<SpecialInQuery>   pShowList,
                             MainUIBmQuest.OnRecvRewardCallBack callback)
    {
        onRecvRewardCallback = callback;

        // Sorts the caller's list in place by complete and then by to_num, both ascending;
        // nowShowList then refers to that same list object.
        pShowList.Sort((x, y) => {

            int returnVal = x.complete.CompareTo(y.complete);
            if (returnVal == 0)
                returnVal = x.to_num.CompareTo(y.to_num);

            return returnVal;
        });

        nowShowList = pShowList;
        gridMaxAmount = nowShowList.Count;
    }

    protected override void OnUpdateItemControll(int itemIdx, UnityEngine.GameObject obj)
    {
        ItemBmSlot itemBonusQuestSlot = obj.GetComponent<ItemBmSlot>();
        itemBonusQuestSlot.SetRecvCallback(OnRcvReward);
        itemBonusQuestSlot.OnUpdate(nowShowList[itemIdx]);
    }

    void OnRcvReward(string pID,
                     int pNum,
                     List<GameLib.NetData.SelectSbox> pSboxList )
    {
        // With no callback set, a claim from a slot is dropped silently.
        if (onRecvRewardCallback != null)
            onRecvRewardCallback(pID, pNum, pSboxList);
    }
}
