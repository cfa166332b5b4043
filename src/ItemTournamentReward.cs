/*
 * Fills a reward row. Each RewardBase slot shows the reward at its index when one exists and is
 * hidden otherwise, and objEmpty appears only for an empty list. Rewards beyond the slot count are
 * not shown.
 */
using static GameLib.NetData;
using System.Collections.Generic;
using UnityEngine;

public class ItemTournamentReward : ScrollItem {
    public RewardBase[] rewardBases;
    public GameObject objEmpty;

    public void OnUpdate(List<ObtainQtyObj> rewardList) {
        int lenBase = rewardBases.Length;
        int lenList = rewardList.Count;

        for (int i = 0; i < lenBase; i++) {
            bool pIsActive = i < lenList;
            rewardBases[i].gameObject.SetActive(pIsActive);
            if (pIsActive) {
                rewardBases[i].UpdateReward(rewardList[i]);
            }
        }

        objEmpty.SetActive(lenList == 0);
    }
}
