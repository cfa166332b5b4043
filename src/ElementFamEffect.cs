/*
 * Shows a fam's coin and mission-point totals, three buff percentages and one row per mission, and
 * wires four buttons that open popups or send requests. InitData stores the level, info and
 * mission list, then fills the labels. RefreshFamEffectInfo later asks the server for fresh info
 * and missions; on success with non-null data it replaces the stored state and redraws both parts.
 * Each mission row with time left runs its own countdown coroutine, and a countdown that reaches
 * zero triggers a refresh. A not-joined error from either the refresh or the ranking request
 * dispatches a fam-info refresh event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GameLib;
using static GameLib.NetData;

public class ElementFamEffect : UIBehaviour
{
    public delegate void OnRefreshFamEffect(bool pIsClosePop);

    /// <summary>
    /// Arrays indexed by mission row. UpdateFamMission loops over txtMissionTitle.Length, so every
    /// other row array (descriptions, counts, times, reward points, sliders, clear markers) must be
    /// at least that long.
    /// </summary>
    public Text[] txtMissionTitle;
    public Text[] txtMissionDes;
    public Text[] txtMissionCnt;
    public Text[] txtRemainTime;
    public Text[] txtRewardPoint;
    public Text txtFamFCoin;
    public Text txtFamMissionPoint;

    public Text txtExpBuff;
    public Text txtDenBuff;
    public Text txtNPCBuff;

    public Button btnEventStore;
    public Button btnFamBuff;
    public Button btnFamDonate;
    public Button btnFamDonateRanking;

    public Slider[] sliderMission;
    public GameObject[] objMissionClear;

    /// <summary>
    /// Read by the popups and the donate check. Only InitData or a successful refresh replaces it.
    /// </summary>
    private FamEffectInfo famEffectInfo;
    private List<FamMission> famMissionList;

    /// <summary>
    /// Countdown handles: row 0 uses the day field, and every row past 0 uses the week field.
    /// </summary>
    private Coroutine coroutineDayRemainTime;
    private Coroutine coroutineWeekRemainTime;

    private int famLvl;

    /// <summary>
    /// Must run before any button click, since the handlers read famLvl and famEffectInfo.
    /// SetInteraction removes old listeners first, so calling InitData again does not stack
    /// handlers.
    /// </summary>
    public void InitData(int pFamLvl, FamEffectInfo pFamEffectInfo, List<FamMission> pFamMissionList)
    {
        SetInteraction();

        famLvl = pFamLvl;
        famEffectInfo = pFamEffectInfo;
        famMissionList = pFamMissionList;

        UpdateFamEffectInfo();
        UpdateFamMission();
    }

    private void SetInteraction()
    {
        {
            btnEventStore.onClick.RemoveAllListeners();
            btnEventStore.onClick.AddListener(OnOpenEventStore);
        }

        {
            btnFamBuff.onClick.RemoveAllListeners();
            // The buff popup is handed this element's refresh method, so changes made there can
            // reload the info shown here.
            btnFamBuff.onClick.AddListener(() =>
            {
                var popBuff = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopFamEffectBuff>();
                popBuff.SetRefreshFamEffectListener(RefreshFamEffectInfo);
                popBuff.Init(famLvl, famEffectInfo);
            });
        }

        {
            btnFamDonate.onClick.RemoveAllListeners();
            btnFamDonate.onClick.AddListener(() =>
            {
                // A non-zero newbie value blocks donating and shows an info alert instead of the
                // count popup.
                if(famEffectInfo.newbie > 0)
                {
                    UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("fam_Support_info_text_01"), null);
                    return;
                }

                var popCnt = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopItemCountManage>();
                popCnt.InitData(PopItemCountManage.ItemType.FamCoin, PopItemCountManage.Mode.Give, GameLib.UIHelper.Money.fc.ToString(),
                    string.Empty, GameLib.UIHelper.Money.fc, 0);
                // After a donation the refresh passes true, so PopupManager.ClosePopup is called
                // once the new data has been applied.
                popCnt.SetRefreshListener(() =>
                {
                    RefreshFamEffectInfo(true);
                });
            });
        }

        {
            btnFamDonateRanking.onClick.RemoveAllListeners();
            btnFamDonateRanking.onClick.AddListener(OnOpenFamDonateRank);
        }
    }

    private void UpdateFamEffectInfo()
    {
        // The common_number3 UI format string is filled with the raw number.
        txtFamFCoin.text = string.Format(NetTable.GetUITxt("common_number3"), famEffectInfo.fc);
        txtFamMissionPoint.text = string.Format(NetTable.GetUITxt("common_number3"), famEffectInfo.pt);

        txtExpBuff.text = string.Format(NetTable.GetUITxt("fam_Support_buff_list_number_01"), famEffectInfo.buff.exp_per);
        txtDenBuff.text = string.Format(NetTable.GetUITxt("fam_Support_buff_list_number_01"), famEffectInfo.buff.den_per);
        txtNPCBuff.text = string.Format(NetTable.GetUITxt("fam_Support_buff_list_number_01"), famEffectInfo.buff.npc_per);
    }

    /// <summary>
    /// Enum names double as match keys: row i takes the mission whose dur equals
    /// ((MissionType)i).ToString(), so row 0 takes "d" and row 1 takes "w". For a row index past 1
    /// the cast has no name and ToString yields the digits, e.g. "2".
    /// </summary>
    private enum MissionType
    {
        d = 0,
        w = 1,
    }

    private void UpdateFamMission()
    {
        for(int i = (int)MissionType.d; i < txtMissionTitle.Length; i++)
        {
            string key = ((MissionType)i).ToString();
            FamMission mission = null;

            // The first match wins; later missions with the same dur are ignored.
            for(int j = 0; j < famMissionList.Count; j++)
            {
                if(famMissionList[j].dur.Equals(key) )
                {
                    mission = famMissionList[j];
                    break;
                }
            }

            // A row with no matching mission is cleared with empty text, zero counts and remain
            // -1, which also stops any countdown on that row.
            if(mission != null)
                UpdateFamMissionInfo(i, mission.mission_id, mission.curr_num, mission.max_num, mission.mission_point, mission.complete.Equals("y"), mission.remain_sec);
            else
                UpdateFamMissionInfo(i, string.Empty, 0, 0, 0, false, -1);
        }
    }

    private void UpdateFamMissionInfo(int pIdx, string pMissionId, int pCurrNum, int pMaxNum, int pMissionPoint, bool pIsComplete, int pRemainSec)
    {
        {
            // A null lookup, e.g. for the empty id of a cleared row, leaves the title and
            // description blank. The description format takes the max count as its argument.
            var txt = NetTable.GetMissionTxtParam(pMissionId);
            txtMissionTitle[pIdx].text = txt == null ? string.Empty : txt.title;
            txtMissionDes[pIdx].text = txt == null ? string.Empty : string.Format(txt.des, pMaxNum);
        }

        txtMissionCnt[pIdx].text = string.Format(NetTable.GetUITxt("fam_benefit_buff_upgrade_terms"), pCurrNum, pMaxNum);
        txtRewardPoint[pIdx].text = string.Format(NetTable.GetUITxt("common_number3"), pMissionPoint);
        // With pMaxNum of 0 the bar is shown empty; 3 of 4 gives 0.75.
        sliderMission[pIdx].value = pMaxNum > 0 ? pCurrNum / (float)pMaxNum : 0f;

        objMissionClear[pIdx].SetActive(pIsComplete);

        // A countdown already running for this row is stopped here so it cannot overwrite the
        // text.
        if (pRemainSec <= 0)
        {
            // Row 0 uses the day coroutine field; any other row uses the week field.
            if (pIdx == 0 && coroutineDayRemainTime != null)
            {
                StopCoroutine(coroutineDayRemainTime);
                coroutineDayRemainTime = null;
            }
            else if (pIdx != 0 && coroutineWeekRemainTime != null)
            {
                StopCoroutine(coroutineWeekRemainTime);
                coroutineWeekRemainTime = null;
            }

            // Uses the time_02 format with zero days and zero hours.
            txtRemainTime[pIdx].text = string.Format(NetTable.GetUITxt("fam_benefit_mission_time_02"), 0, 0);
        }
        else
        {
            // The remaining seconds become an absolute server-time deadline. For example, 90
            // seconds left at 12:00:00 gives 12:01:30, so the countdown is measured against server
            // time rather than its own ticks.
            var now = NetManager.ServerTime;
            var remainTime = now.AddSeconds(pRemainSec);

            if (pIdx == 0)
            {
                // The earlier countdown for this row is stopped before the new one starts, so two
                // coroutines are not both writing the same text.
                if (coroutineDayRemainTime != null)
                    StopCoroutine(coroutineDayRemainTime);

                coroutineDayRemainTime = StartCoroutine(UpdateRemainTime(remainTime, pIdx));
            }
            else
            {
                if (coroutineWeekRemainTime != null)
                    StopCoroutine(coroutineWeekRemainTime);

                coroutineWeekRemainTime = StartCoroutine(UpdateRemainTime(remainTime, pIdx));
            }
        }
    }

    /// <summary>
    /// Redraws once per second until the deadline passes, then requests a refresh without closing a
    /// popup and ends. That refresh redraws the rows and can start new countdowns.
    /// </summary>
    private IEnumerator UpdateRemainTime(DateTime pTime, int pTextIdx)
    {
        var txtRemain = txtRemainTime[pTextIdx];

        TimeSpan time;
        while (true)
        {
            if (pTime <= NetManager.ServerTime)
            {
                RefreshFamEffectInfo(false);
                yield break;
            }

            time = pTime - NetManager.ServerTime;

            // Under one day it shows hours and minutes, otherwise days and hours. For example, 1
            // day 5 h 20 m shows 1 and 5, while 5 h 20 m shows 5 and 20.
            txtRemain.text = time.Days <= 0 ?
                string.Format(NetTable.GetUITxt("fam_benefit_mission_time_01"), time.Hours, time.Minutes) :
                string.Format(NetTable.GetUITxt("fam_benefit_mission_time_02"), time.Days, time.Hours);

            yield return WaitSecond.Get(1f);
        }
    }

    /// <summary>
    /// The loading indicator stays up until the server replies. On success each product is wrapped
    /// for the exchange store popup, which also gets the current coin total and refreshes this
    /// element after changes.
    /// </summary>
    private void OnOpenEventStore()
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqFamEventStore((errCode, productList) =>
        {
            UISceneController.Instance.TCPLoader(false);
            if (errCode == NetManager.ErrorCode.ERROR_NONE)
            {
                var list = new List<PopExchangeStore.ExchangeParam>();
                for (int i = 0; i < productList.Count; i++)
                    list.Add(new PopExchangeStore.ExchangeParam(productList[i]));

                var pop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopExchangeStore>();
                pop.InitData(PopExchangeStore.StoreType.Fam, list, famEffectInfo.fc);
                pop.SetRefreshListener(() => RefreshFamEffectInfo(false));
            }
            else
                UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsBySystemKey(errCode.ToString()), null);
        });
    }

    private void OnOpenFamDonateRank()
    {
        UISceneController.Instance.TCPLoader(true);
        // Requests the donate ranking with argument 1. The popup opens only when both the result
        // and its list are non-null; otherwise nothing is shown.
        NetManager.ReqInQueryFamDonateRank(1, (errCode, result) =>
        {
            UISceneController.Instance.TCPLoader(false);

            if (errCode == NetManager.ErrorCode.ERROR_NONE)
            {
                if(result != null && result.list != null)
                {
                    var pop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopFamDonateRank>();
                    pop.InitData(result);
                }
            }
            else
            {
                UISceneController.Instance
                    .AlertBox(
                    new AlertBox.AlertParam(
                        AlertBox.AlertType.CONFIRM,
                        new Vector2(700, 400),
                        NetTable.GetSystemTxt(errCode.ToString()),
                        32,
                        "message_btn_confirm",
                        "message_btn_cancel",
                        string.Empty,
                        string.Empty),
                    null);

                // A not-joined error also broadcasts REFRESH_FAM_INFO, so listeners elsewhere can
                // reload the fam state.
                if(errCode == NetManager.ErrorCode.ERROR_FAM_NOT_JOIN)
                    OnRefresh();
            }
        });
    }

    /// <summary>
    /// Shared by the buttons, popups and countdowns. The data is replaced only when the info, its
    /// buff and the mission list are all non-null; otherwise the old state and labels stay and no
    /// alert is shown.
    /// </summary>
    private void RefreshFamEffectInfo(bool pIsClosePop)
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqFamEffectInfo((errCode, pFamEffectInfo, pFamMission) => 
        {
            UISceneController.Instance.TCPLoader(false);
            if (errCode == NetManager.ErrorCode.ERROR_NONE)
            {
                if (pFamEffectInfo != null && pFamEffectInfo.buff != null && pFamMission != null)
                {
                    famEffectInfo = pFamEffectInfo;
                    famMissionList = pFamMission;

                    UpdateFamEffectInfo();
                    UpdateFamMission();

                    // Popup closing happens only after a successful reload, so a failed reload
                    // leaves the popup open.
                    if (pIsClosePop)
                        SingletonWithMono<PopupManager>.Instance.ClosePopup();
                }
            }
            else
            {
                UISceneController.Instance
                    .AlertBox(
                    new AlertBox.AlertParam(
                        AlertBox.AlertType.CONFIRM,
                        new Vector2(700, 400),
                        NetTable.GetSystemTxt(errCode.ToString()),
                        32,
                        "message_btn_confirm",
                        "message_btn_cancel",
                        string.Empty,
                        string.Empty),
                    null);

                if (errCode == NetManager.ErrorCode.ERROR_FAM_NOT_JOIN)
                    OnRefresh();
            }
        });
    }

    private void OnRefresh()
    {
        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_FAM_INFO);
    }
}
