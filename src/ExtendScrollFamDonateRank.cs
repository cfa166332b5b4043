using GameLib;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows donation ranking rows in a limited scroll grid. Each of the top three ranks gets a medal
/// sprite, and each row's detail request is passed to the listener set through SetDetailListener.
/// </summary>
public class ExtendScrollFamDonateRank : ScrollLimitedController {

    private PopFamDonateRank.OnUserDetailCalback onDetailCallback;

    public Sprite[] sprRanks;

    private List<NetData.FamDonateRanker.RankInfo> rankingList;

    /// <param name="pCallback"></param>
    public void SetDetailListener(PopFamDonateRank.OnUserDetailCalback pCallback)
    {
        onDetailCallback = pCallback;
    }

    public void SetCondition(List<NetData.FamDonateRanker.RankInfo> pRankingList)
    {

        rankingList = pRankingList;
        gridMaxAmount = rankingList.Count;
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        var item = obj.GetComponent<ItemFamDonateRank>();
        var rank = rankingList[itemIdx].rank;

        // Ranks 1 to 3 map to sprRanks[0] to sprRanks[2], so rank 2 uses sprRanks[1]; every rank
        // above 3 gets null.
        item.OnUpdate(rankingList[itemIdx], rank <= 3 ? sprRanks[rank - 1] : null);
        // The lambda reads onDetailCallback only at click time, so a listener set after the rows
        // are drawn is still used, and with no listener the click does nothing.
        item.SetDetailListener(pSeq => {
            if (onDetailCallback != null) { onDetailCallback(pSeq); }
        });
    }
}
