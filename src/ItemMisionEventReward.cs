/*
 * Shows the first reward of a mission-event or couple-mission clear step and sets up a claim
 * button whose background pulses while claiming is offered. Both SetStatus overloads load the
 * reward list, rebuild the button listener and then call UpdateStatus. A click ends in OnReward
 * with the mission number. If the reward has selectable box entries, a selection popup collects
 * the choices first; otherwise an empty selection list is passed. The couple-mission version first
 * asks for confirmation when the reward is a buff item or a box containing one and the animation
 * flag is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemMisionEventReward : MonoBehaviour
{
    public Button btnClearReward;

    public Image imgTweenBg;

    public RewardBase rewardBase = null;

    /// <summary>
    /// Cancels the pulse loop so it does not keep rescheduling while the object is inactive.
    /// </summary>
    private void OnDisable()
    {
        StopAni();
    }

    public void SetStatus(string groupID, GameLib.NetData.MissionEvtClear pClearData, bool pBtnAble, MainUIMissionEvent.OnRecvRewardCallBack pCallback)
    {
        // The entry is looked up by group, "clear" and the current clear count. With no entry the
        // method returns before touching the button, so the listener and status from an earlier
        // call stay in place.
        var targetTable = GameLib.NetTable.GetMissionEventParam(groupID, "clear", true, pClearData.clear_cnt);
        if (targetTable == null)
        {
            return;
        }

        UpdateMissionEvtObtainList(targetTable.GetObtainList());

        btnClearReward.onClick.RemoveAllListeners();
        btnClearReward.onClick.AddListener(() =>
        {
            // sboxParamList is read at click time, after UpdateMissionEvtObtainList has refreshed
            // rewardBase for this entry.
            if (rewardBase.sboxParamList.Count > 0)
            {
                var popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopObtainSelect>();
                popup.Init(rewardBase.sboxParamList,
                (pSboxList) =>
                {
                    OnReward(pCallback, targetTable.mission_no, pSboxList); //: OnReward
                });
            }
            else
            {
                OnReward(pCallback, targetTable.mission_no, new List<GameLib.NetData.SelectSbox>()); //: OnReward
            }
        });

        UpdateStatus(pBtnAble);
    }

    public void SetStatus(GameLib.NetData.CoupleMissionStatus.HeartStamp pClearData, GameLib.CoupleMissionParam pTableData,
                         bool pBtnAble, bool pBtnAni, MainUIMissionEvent.OnRecvRewardCallBack pCallback)
    {
        if (pTableData == null)
        {
            return;
        }

        UpdateMissionEvtObtainList(pTableData.GetObtainList());

        btnClearReward.onClick.RemoveAllListeners();
        btnClearReward.onClick.AddListener(() =>
        {
            bool bIsBuffItem = GameLib.ShopHelper.IsBuffItem(pTableData.reward_id);
            // Confirmation is asked only when pBtnAni is true and the reward is a buff item or a
            // box holding one. Only OK goes on to claim; any other choice does nothing.
            if (pBtnAni == true && (bIsBuffItem == true || GameLib.ShopHelper.IsEBoxContainBuffItem(pTableData.reward_type, pTableData.reward_id)))
            {
                UISceneController.Instance.AlertBox(
                    AlertBox.AlertParam.alertParam_selectable_700_400.SetContentsByUIKey("couple_mission_des21")
                    ,
                    (pSelect) =>
                    {
                        if (pSelect == AlertBox.UserSelect.OK)
                        {
                            OnClearReward(pTableData, pCallback);
                        }
                    }
                );
            }
            else
            {
                OnClearReward(pTableData, pCallback);
            }
        });

        UpdateStatus(pBtnAble, pBtnAni);
    }


    private void OnClearReward(GameLib.CoupleMissionParam pTableData, MainUIMissionEvent.OnRecvRewardCallBack pCallback)
    {

        if (rewardBase.sboxParamList.Count > 0)
        {
            var popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopObtainSelect>();
            popup.Init(rewardBase.sboxParamList,
            (pSboxList) =>
            {
                OnReward(pCallback, pTableData.mission_no, pSboxList); //: OnReward
            });
        }
        else
        {
            OnReward(pCallback, pTableData.mission_no, new List<GameLib.NetData.SelectSbox>()); //: OnReward
        }

    }

    ///<summary> 만족 정보가 1개 이상이면 보상 항목 출력. </summary>
    private void UpdateMissionEvtObtainList(GameLib.NetData.ObtainObj[] targetObtains)
    {
        var bShow = false;
        // A null or empty array hides rewardBase. Only element 0 is displayed, even when more are
        // given.
        if (targetObtains != null && targetObtains.Length > 0)
        {
            bShow = true;
            rewardBase.UpdateReward(targetObtains[0]);
        }

        rewardBase.gameObject.SetActive(bShow);
    }

    public void UpdateStatus(bool pBtnAble, bool? pBtnAni = null)
    {
        // Without pBtnAni, the animation follows pBtnAble. UpdateStatus(true) enables the button
        // and starts the pulse, and UpdateStatus(false) disables it and hides the background.
        if (pBtnAni == null) pBtnAni = pBtnAble;

        // Stopping first keeps repeated calls from starting a second, overlapping tween loop.
        StopAni();

        btnClearReward.enabled = pBtnAble;
        imgTweenBg.gameObject.SetActive(pBtnAni.Value);
        if (pBtnAni.Value)
        {
            AniPlay();
        }
    }

    private void OnReward(MainUIMissionEvent.OnRecvRewardCallBack pCallback, int pNum, List<GameLib.NetData.SelectSbox> pSboxList)
    {
        if (pCallback != null)
        {
            pCallback.Invoke(pNum, pSboxList);
        }
    }


    private void AniPlay()
    {
        // Each cycle fades to opaque white over 0.5 s, then to 20% alpha over 0.5 s, then calls
        // itself, giving a 1-second pulse until cancelled.
        LeanTween.color(imgTweenBg.GetComponent<RectTransform>(), new Color(1f, 1f, 1f, 1f), 0.5f).setEase(LeanTweenType.linear)
            .setOnComplete(() =>
            {
                LeanTween.color(imgTweenBg.GetComponent<RectTransform>(), new Color(1f, 1f, 1f, .2f), 0.5f).setEase(LeanTweenType.linear)
                .setOnComplete(() =>
                {
                    AniPlay();
                });
            });
    }

    private void StopAni()
    {
        // Only resets when a tween is running. It then restores opaque white and hides the
        // background so the next start begins from a known colour.
        if (LeanTween.isTweening(imgTweenBg.gameObject))
        {
            LeanTween.cancel(imgTweenBg.gameObject);
            imgTweenBg.color = Color.white;
            imgTweenBg.gameObject.SetActive(false);
        }
    }
}
