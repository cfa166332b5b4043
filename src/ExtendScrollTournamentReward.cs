using System.Collections.Generic;
using static GameLib.NetData;
using UnityEngine;

/// <summary>
/// 토너먼트 보상 리스트
/// </summary>
public class ExtendScrollTournamentReward : ScrollLimitedController
{
    /// <summary> 첫 보상에 대한 리스트(첫 보상이 여러개여서 리스트) </summary>
    private List<List<ObtainQtyObj>> firstRewardList = null;

    /// <summary>
    /// 첫 보상 리스트 등록
    /// </summary>
    /// <param name="pFirstRewardList">첫 보상 리스트</param>
    public void SetCondition(List<List<ObtainQtyObj>> pFirstRewardList)
    {
        firstRewardList = pFirstRewardList;
        // There is one row per outer entry, and each inner list holds that row's rewards. A null
        // list throws here.
        gridMaxAmount = pFirstRewardList.Count;
    }

    /// <summary>
    /// 아이템 갱신
    /// </summary>
    /// <param name="itemIdx">아이템 인덱스</param>
    /// <param name="obj">아이템 객체</param>
    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        ItemTournamentReward item = obj.GetComponent<ItemTournamentReward>();
        item.OnUpdate(firstRewardList[itemIdx]);
    }
}
