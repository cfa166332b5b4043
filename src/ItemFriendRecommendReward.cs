/*
 * Shows one recommendation-reward row. OnUpdate sets the colors, button sprite, completion mark
 * and progress from a RecommendStatus and fills the reward slots from the item's obtain list. It
 * arms the receive button only when the reward is reached but not yet taken. Receiving may first
 * open a selection popup, and it ends by passing rcmd_no and the chosen boxes to the listener.
 */
using System.Collections.Generic;
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;

public class ItemFriendRecommendReward : ScrollItem
{
    public delegate void OnCallbackRequestReward(int pRewardIndex, List<SelectSbox> pSboxList);

    public Image highlight;
    public Image button;
    public Text txtDesc;
    public Button btnReceive;
    public GameObject objComplete;
    public Slider sliderProgress;
    public Text txtProgress;
    public Sprite[] sprBtn;
    [SerializeField]
    private RewardBase[] rewardBases;
    public OnCallbackRequestReward onCallback;

    /// <summary>
    /// Index 0 is used when there is no status or success is not y; index 1 is used once success is
    /// y.
    /// </summary>
    private Color[] highLightColor = new Color[] { new Color(0.96f, 0.48f, 0.47f, 1f), new Color(0.67f, 0.99f, 1f, 1f) };

    #region ---- interface

    public void SetListenner(OnCallbackRequestReward pCallback)
    {
        onCallback = pCallback;
    }

    public void OnUpdate(RecommendRewardItemParam pData, RecommendStatus pStatus = null)
    {
        bool canReceive = false;
        // With no status the row shows no progress, no completion mark and the inactive button
        // sprite, and canReceive stays false.
        if (pStatus == null)
        {
            sliderProgress.gameObject.SetActive(false);
            objComplete.SetActive(false);
            highlight.color = highLightColor[0];
            button.sprite = sprBtn[1];
            txtDesc.text = string.Empty;
        }
        else
        {
            bool success = pStatus.success.Equals("y");
            bool complete = pStatus.complete.Equals("y");

            highlight.color = success ? highLightColor[1] : highLightColor[0];
            // sprBtn[0] marks a receivable reward, where success is y and complete is not.
            button.sprite = (success && !complete) ? sprBtn[0] : sprBtn[1];
            objComplete.SetActive(complete);
            canReceive = success && !complete;

            UpdateSlider(pStatus.num, pStatus.to_num);
        }

        RecommendRewardItemParam.Obtain[] obtainList = pData.GetObtainList();
        for (int i = 0; i < rewardBases.Length; ++i)
        {
            // Slots beyond the obtain list length are hidden, and obtain entries beyond the slot
            // count are not shown.
            rewardBases[i].gameObject.SetActive(i < obtainList.Length);
            if (i < obtainList.Length)
            {
                rewardBases[i].UpdateReward(obtainList[i]);
            }
        }

        btnReceive.onClick.RemoveAllListeners();
        if (pStatus != null && canReceive)
        {
            btnReceive.onClick.AddListener(() =>
                {
                    List<EventBoxParam> sboxList = new List<EventBoxParam>();
                    // Only active slots, the ones given an obtain entry above, contribute
                    // selectable boxes. If any exist, the player picks through PopObtainSelect
                    // before OnReceive runs; otherwise OnReceive is called at once with an empty
                    // selection.
                    for (int i = 0; i < rewardBases.Length; ++i)
                    {
                        if (rewardBases[i].isActiveAndEnabled)
                        {
                            sboxList.AddRange(rewardBases[i].sboxParamList);
                        }
                    }

                    if (sboxList.Count > 0)
                    {
                        PopObtainSelect pop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopObtainSelect>();
                        pop.Init(sboxList, (List<SelectSbox> pSboxList) =>
                            {
                                OnReceive(pStatus.rcmd_no, pSboxList);
                            });
                    }
                    else
                    {
                        OnReceive(pStatus.rcmd_no, new List<SelectSbox>());
                    }
                });
        }
    }

    #endregion

    #region ---- ui

    private void UpdateSlider(int pCur, int pTarget)
    {
        sliderProgress.gameObject.SetActive(true);
        // For 3 of 5 the slider is set to 0.6 and the label reads 3/5.
        sliderProgress.value = (float)pCur / pTarget;

        txtProgress.text = string.Format("{0}/{1}", pCur, pTarget);
        txtDesc.text = string.Format(NetTable.GetUITxt("friend_recommender_reward_04"), pTarget.ToString());
    }

    #endregion

    #region ---- callback

    private void OnReceive(int pRewardIndex, List<SelectSbox> pSboxList)
    {
        if (onCallback != null)
        {
            onCallback(pRewardIndex, pSboxList);
        }
    }

    #endregion
}
