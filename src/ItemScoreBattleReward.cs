/*
 * Drives one weekly score battle reward row: it shows the reward and its count, and lets the
 * player claim it only while it is earned but not yet collected. SetStatus fills the row, binds
 * the claim button, then applies state; UpdateStatus can also be called alone later to refresh
 * that state.
 */
using GameLib;
using static GameLib.NetData;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemScoreBattleReward : MonoBehaviour {
    public Sprite sprDisable;
    public Sprite sprAble;
    public Text txtCount;
    public Image imgGet;
    public Button btnGetReward;
    public Text txtBtnGet;
    public GameObject objGetLight;
    public GameObject objClear;
    [SerializeField] private RewardBase rewardBase;

    public void SetStatus(ScoreBattleRewardStatus.ScoreBattleReward pRewardData, RewardHelper.RewardStatus pSuccessStatus, RewardHelper.RewardStatus pCompleteStatus, MainUIScoreBattle.OnRecvRewardCallBack pCallback) {
        rewardBase.UpdateReward(pRewardData);
        txtCount.text = string.Format(NetTable.GetUITxt("scorebattle_week_number"), pRewardData.reward_num);
        // Clearing first keeps a reused row from stacking handlers that would each fire on one
        // tap.
        btnGetReward.onClick.RemoveAllListeners();
        btnGetReward.onClick.AddListener(() => {
            // When the reward offers selectable items, the player picks them in a popup before the
            // callback runs; otherwise it runs at once with an empty selection.
            if (rewardBase.sboxParamList.Count > 0) {
                var _popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopObtainSelect>();
                _popup.Init(rewardBase.sboxParamList, _pSboxList => {
                    OnReward(pCallback, pRewardData.reward_no, _pSboxList);
                });
            } else {
                OnReward(pCallback, pRewardData.reward_no, new List<SelectSbox>());
            }
        });
        UpdateStatus(pSuccessStatus, pCompleteStatus);
    }

    public void UpdateStatus(RewardHelper.RewardStatus pSuccessStatus, RewardHelper.RewardStatus pCompleteStatus) {
        bool _complete = pCompleteStatus == RewardHelper.RewardStatus.CLEAR;
        // For example, success CLEAR with complete CLEAR gives _complete true and _reward false,
        // so the button is off and the complete label shows.
        bool _reward = pSuccessStatus == RewardHelper.RewardStatus.CLEAR && !_complete;
        objGetLight.SetActive(_reward);
        imgGet.sprite = _reward ? sprAble : sprDisable;
        btnGetReward.enabled = _reward;
        txtBtnGet.text = NetTable.GetUITxt(_complete ? "scorebattle_week_complete" : "scorebattle_week_receive");
        objClear.SetActive(_complete);
    }

    private void OnReward(MainUIScoreBattle.OnRecvRewardCallBack pCallback, int pNum, List<SelectSbox> pSboxList) {
        if (pCallback != null) {
            pCallback(pNum, pSboxList);
        }
    }
}
