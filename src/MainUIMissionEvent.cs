/*
 * Drives a mission event screen with three parts: a row of tab toggles, one per mission; a center
 * slot for the selected mission; and a bottom slider with reward buttons for clear counts.
 * InitData caches the mission and clear lists and the end time. SetInteractive then wires the tabs
 * and reward buttons and picks the starting tab, and a coroutine redraws the remaining time. Both
 * reward claims set ignoreTouch, which blocks repeat taps until the server answers or five seconds
 * pass. A successful claim writes fresh data into missionList or missionClearList and redraws only
 * the affected widgets.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using GameLib;
using static GameLib.NetData;

public class MainUIMissionEvent : UIBaseState
{
    /// <summary>
    /// The signature matches OnGetReward and OnGetClearReward, which are the handlers passed to the
    /// slot and the bottom buttons.
    /// </summary>
    public delegate void OnRecvRewardCallBack(int pNum, List<SelectSbox> pSboxList);

    private readonly string thumbPrefixKey = "missionevent_thumb{0}";
    private readonly string topPrefixKey = "missionevent_top{0}";

    /// <summary>
    /// Tab i shows mission_no i + 1 and is hidden when missionList has no such mission.
    /// </summary>
    public ItemMissionEventBtn[] itemBtnTab;
    public ToggleGroup togGroup;

    public ItemMissionSlot itemSlot;
    public Image imgTopBg;

    public Text txtRemainTime;
    public Text txtClearCount;

    /// <summary>
    /// Button i shows clear entry i + 1, so UpdateBottomAllData and UpdateBottomData find a button
    /// by subtracting one from the clear count.
    /// </summary>
    public ItemMisionEventReward[] itemBtnClearReward;
    public Slider slider;

    public Sprite[] sprTogs;

    private string group_id;
    private DateTime remainDateTime;

    private List<MissionEvtStatus> missionList;
    private MissionEvtClearStatus missionClearList;

    /// <summary>
    /// -1 means no tab is selected, and UpdateTab and SetInteractive check for it before indexing
    /// itemBtnTab.
    /// </summary>
    private int tabIdx;
    private bool ignoreTouch;

    /// <summary>
    /// Linear search that returns the first entry with a matching mission_no, or null, so
    /// missionList must already be set by InitData.
    /// </summary>
    private MissionEvtStatus GetMissionEvtClear(int pMissionNo)
    {
        for (int i = 0, pC = missionList.Count; i < pC; i++)
        {
            if (missionList[i].mission_no == pMissionNo)
            {
                return missionList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The string overload of StopCoroutine only stops coroutines started by name, which is how
    /// both are started here. Clearing the flag keeps a reopened screen from staying locked when
    /// the timer was cut short.
    /// </summary>
    protected override void OnDisable()
    {
        StopCoroutine("UpdateRemainTime");
        StopCoroutine("StartIgnoreTimer");
        ignoreTouch = false;
    }

    public override void OnEnter()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Coroutines cannot start on an inactive GameObject, so OnEnter must have activated it first.
    /// The lists are assigned before the update calls because all three read them.
    /// </summary>
    public void InitData(string pGroupID, DateTime pTo_dt,
        List<MissionEvtStatus> pMissionList, MissionEvtClearStatus pMissionClearList)
    {
        missionList = pMissionList;
        missionClearList = pMissionClearList;
        group_id = pGroupID;
        remainDateTime = pTo_dt;

        SetInteractive();
        UpdateBottomSliderData();
        UpdateTopData();

        StartCoroutine("UpdateRemainTime");
    }

    private void SetInteractive()
    {
        int tmpEvtTabIdx = -1;
        int tmpEvtImgTabIdx = -1;

        for (int i = 0; i < itemBtnTab.Length; i++)
        {
            // Copying the loop variable gives each listener its own index, because every lambda
            // captures the same variable i of the for loop.
            var pIdx = i;
            var pStatus = GetMissionEvtClear(pIdx + 1);
            itemBtnTab[pIdx].gameObject.SetActive(pStatus != null);
            if (pStatus != null)
            {
                // Clearing the listeners first keeps a repeated InitData call from stacking
                // duplicate UpdateTab handlers.
                itemBtnTab[pIdx].togMissionEvent.onValueChanged.RemoveAllListeners();
                itemBtnTab[pIdx].togMissionEvent.onValueChanged.AddListener(pActive => 
                {
                    if (pActive)
                        UpdateTab(pIdx);
                });

                var idxStatus = RewardHelper.GetStatus(pStatus.success);
                var imgStatus = RewardHelper.GetStatus(pStatus.complete);

                // The start tab is the first mission whose complete status is ING, or else the
                // first whose status is CLEAR. For example, statuses CLEAR, ING, ING give tab 1.
                // If no mission matches, the result is -1 and UpdateTab returns early.
                if (imgStatus == RewardHelper.RewardStatus.ING
                    && tmpEvtTabIdx == -1)
                {
                    tmpEvtTabIdx = pIdx;
                }

                if (imgStatus == RewardHelper.RewardStatus.CLEAR && tmpEvtImgTabIdx == -1)
                {
                    tmpEvtImgTabIdx = pIdx;
                }

                var mData = NetTable.GetMissionEventParam(group_id, "clear", false, pStatus.mission_no);
                itemBtnTab[pIdx].SetStatus(idxStatus, imgStatus, mData != null && mData.icon > 0, sprTogs);
            }
        }

        tabIdx = tmpEvtTabIdx >= 0 ? tmpEvtTabIdx : tmpEvtImgTabIdx;
        // Setting isOn fires onValueChanged, but that UpdateTab call returns at once because
        // tabIdx already equals the index. The forced call below does the real work.
        if (tabIdx > -1 && !itemBtnTab[tabIdx].togMissionEvent.isOn)
        {
            itemBtnTab[tabIdx].togMissionEvent.isOn = true;
        }
        UpdateTab(tabIdx, true);

        var sliderRt = slider.GetComponent<RectTransform>();
        for (int i = 0; i < itemBtnClearReward.Length; i++)
        {
            var pClearNum = i;
            var pClearData = missionClearList.GetMissionEvtClear(pClearNum + 1);
            var isActiveClear = pClearData != null;

            itemBtnClearReward[pClearNum].gameObject.SetActive(isActiveClear);
            if (isActiveClear)
            {
                itemBtnClearReward[pClearNum].btnClearReward.onClick.RemoveAllListeners();
                itemBtnClearReward[pClearNum].btnClearReward.onClick.AddListener(() => { });

                var clearRt = itemBtnClearReward[pClearNum].GetComponent<RectTransform>();
                // Places each marker at slider left edge + (width / mission count) × clear_cnt −
                // 80.5. For example, with slider x 0, width 800, 4 missions and clear_cnt 2, the
                // result is −400 + 400 − 80.5 = −80.5.
                clearRt.localPosition = new Vector2(
                    sliderRt.localPosition.x - sliderRt.sizeDelta.x / 2f + sliderRt.sizeDelta.x / missionList.Count * pClearData.clear_cnt - 80.5f
                    , clearRt.localPosition.y);

                // A reward lights up when its clear count is reached (success CLEAR) but it has
                // not been claimed yet (complete not CLEAR).
                var pIsCanLight = RewardHelper.GetStatus(pClearData.success) == RewardHelper.RewardStatus.CLEAR
                    && RewardHelper.GetStatus(pClearData.complete) != RewardHelper.RewardStatus.CLEAR;
                itemBtnClearReward[pClearNum].SetStatus(group_id, pClearData, pIsCanLight, OnGetClearReward);
            }
        }
    }

    /// <summary>
    /// Runs after a mission claim with the claimed mission number, and writes the resulting
    /// statuses to the currently selected tab button and the center slot.
    /// </summary>
    private void UpdateCenterData(int pNum)
    {
        var cData = GetMissionEvtClear(pNum);
        if (cData != null)
        {
            var isRewardSuccess = RewardHelper.GetStatus(cData.success);
            var isRewardImgSuccess = RewardHelper.GetStatus(cData.complete);

            itemBtnTab[tabIdx].UpdateStatus(isRewardSuccess, isRewardImgSuccess);
            itemSlot.UpdateSlot(isRewardImgSuccess);
        }
    }

    /// <summary>
    /// Walks the refreshed clear_status list and finds each button by clear_cnt − 1, skipping null
    /// entries, then redraws the slider.
    /// </summary>
    private void UpdateBottomAllData()
    {
        for (int i = 0; i < missionClearList.clear_status.Count; i++)
        {
            var cData = missionClearList.clear_status[i];
            if (cData == null) continue;
            var pClearNum = cData.clear_cnt - 1;
            var isCanLight = RewardHelper.GetStatus(cData.success) == RewardHelper.RewardStatus.CLEAR
                && RewardHelper.GetStatus(cData.complete) != RewardHelper.RewardStatus.CLEAR;
            itemBtnClearReward[pClearNum].UpdateStatus(isCanLight);
        }

        UpdateBottomSliderData();
    }

    /// <summary>
    /// Marks the cached entry as claimed by setting complete to "y" instead of fetching from the
    /// server again, then recomputes its light state. The guard keeps pCnt − 1 from indexing below
    /// zero.
    /// </summary>
    private void UpdateBottomData(int pCnt)
    {
        var cData = missionClearList.GetMissionEvtClear(pCnt);
        if (cData == null || pCnt - 1 < 0) return;
        cData.complete = "y";
        var isCanLight = RewardHelper.GetStatus(cData.success) == RewardHelper.RewardStatus.CLEAR
            && RewardHelper.GetStatus(cData.complete) != RewardHelper.RewardStatus.CLEAR;
        itemBtnClearReward[pCnt-1].UpdateStatus(isCanLight);
    }

    /// <summary>
    /// Shows cleared over total and fills the slider in proportion. For example, 3 of 5 gives "3 /
    /// 5" and a normalized value of 0.6.
    /// </summary>
    private void UpdateBottomSliderData()
    {
        txtClearCount.text = string.Format("{0} / {1}", missionClearList.clear_cnt, missionList.Count);
        slider.normalizedValue = 1f / missionList.Count * missionClearList.clear_cnt;
    }

    /// <summary>
    /// This lock is released after five seconds at the latest. The network callbacks can release it
    /// sooner.
    /// </summary>
    private IEnumerator StartIgnoreTimer()
    {
        ignoreTouch = true;
        yield return WaitSecond.Get(5f);
        ignoreTouch = false;
    }

    /// <summary>
    /// On success, the result popup opens and the full status is fetched again, with the loader
    /// kept up until that second reply arrives. If the first call fails, the loader is hidden at
    /// once, but ignoreTouch stays set until the timer ends.
    /// </summary>
    private void OnGetReward(int pNum, List<SelectSbox> pSboxList)
    {
        if (ignoreTouch) return;

        StartCoroutine("StartIgnoreTimer");
        UISceneController.Instance.TCPLoader(true);
        NetManager.MissionEventReward(group_id, pNum, pSboxList, (errCode, pObtainList) =>
        {
            if (errCode == GameLib.NetManager.ErrorCode.NONE)
            {
                var popR = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopGetItem>();
                popR.SetItem(pObtainList, false, false, false, null);

                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                NetManager.MissionEventAllStatus(group_id, (errorCode, pMissionList, pMissionClearList)  =>
                {
                    UISceneController.Instance.TCPLoader(false);
                    ignoreTouch = false;
                    if (errorCode == GameLib.NetManager.ErrorCode.NONE)
                    {
                        // An empty or null reply keeps the old lists and leaves the UI as it was.
                        if (pMissionList == null || pMissionList.Count == 0 || pMissionClearList == null) return;

                        missionList = pMissionList;
                        missionClearList = pMissionClearList;
                        UpdateCenterData(pNum);
                        UpdateBottomAllData();
                    }
                    else
                    {
                        UISceneController.Instance.AlertBox(
                        new AlertBox.AlertParam(
                            AlertBox.AlertType.CONFIRM,
                            new Vector2(700f, 400f),
                            NetTable.GetSystemTxt(errorCode.ToString()),
                            32,
                            "message_btn_confirm",
                            "message_btn_cancel"
                        ));
                    }
                });
            }
            else
            {
                UISceneController.Instance.AlertBox(
                new AlertBox.AlertParam(
                    AlertBox.AlertType.CONFIRM,
                    new Vector2(700f, 400f),
                    NetTable.GetSystemTxt(errCode.ToString()),
                    32,
                    "message_btn_confirm",
                    "message_btn_cancel"
                ));

                UISceneController.Instance.TCPLoader(false);
            }
        });
    }

    /// <summary>
    /// Uses a single request. The loader and lock are released on any reply, and a success updates
    /// only the claimed bottom button through UpdateBottomData. The slider is left unchanged.
    /// </summary>
    private void OnGetClearReward(int pCnt, List<SelectSbox> pSboxList)
    {
        if (ignoreTouch) return;

        StartCoroutine("StartIgnoreTimer");
        UISceneController.Instance.TCPLoader(true);
        NetManager.MissionEventClearReward(group_id, pCnt, pSboxList, (errCode, pObtainList) =>
        {
            UISceneController.Instance.TCPLoader(false);
            ignoreTouch = false;
            if (errCode == GameLib.NetManager.ErrorCode.NONE)
            {
                var popR = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopGetItem>();
                popR.SetItem(pObtainList, false, false, false, null);

                UpdateBottomData(pCnt);

                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
            }
            else
            {
                UISceneController.Instance.AlertBox(
                new AlertBox.AlertParam(
                    AlertBox.AlertType.CONFIRM,
                    new Vector2(700f, 400f),
                    NetTable.GetSystemTxt(errCode.ToString()),
                    32,
                    "message_btn_confirm",
                    "message_btn_cancel"
                ));
            }
        });
    }

    /// <summary>
    /// Reselecting the current tab is ignored unless bEnforce is set, and -1 is always ignored.
    /// Otherwise the old tab's animation stops, the new one plays, and the slot is filled with
    /// mission tabIdx + 1.
    /// </summary>
    private void UpdateTab(int idx, bool bEnforce = false)
    {
        if (idx == tabIdx)
        {
            if(!bEnforce) return;
        }

        if (idx == -1) return;

        if (tabIdx > -1) itemBtnTab[tabIdx].StopAni(false);

        tabIdx = idx;

        itemBtnTab[tabIdx].AniPlay();

        var cData = GetMissionEvtClear(tabIdx + 1);
        if (cData == null) return;

        itemSlot.SetSlot(group_id, cData, RewardHelper.GetStatus(cData.complete), thumbPrefixKey, OnGetReward);
    }

    private void UpdateTopData()
    {
        // The banner key is built by inserting group_id into topPrefixKey.
        var topImgPath = UIHelper.GetIconPath(UIHelper.ICO.missionEvent, string.Format(topPrefixKey, group_id));
        imgTopBg.sprite = ResourceManager.LoadSpriteICO(topImgPath);
    }

    /// <summary>
    /// Both format strings are read once. The loop ends when the object leaves the hierarchy or
    /// when OnDisable stops it. The time is measured against the server clock, not the local one.
    /// </summary>
    private IEnumerator UpdateRemainTime()
    {
        var DAYSFormat = NetTable.GetUITxt("mailbox_period_day");
        var timeFormat = NetTable.GetUITxt("mailbox_period_time");
        while (gameObject.activeInHierarchy)
        {
            var subTime = remainDateTime.Subtract(NetManager.ServerTime);
            txtRemainTime.text = string.Format("{0} {1}",
                string.Format(DAYSFormat, subTime.Days),
                string.Format(timeFormat, subTime.Hours, subTime.Minutes));

            yield return WaitSecond.Get(0.5f);
        }
    }

    /// <summary>
    /// Listeners receive false for each toggle turned off and so skip UpdateTab. Deactivating the
    /// object triggers OnDisable, which stops both coroutines.
    /// </summary>
    public override void OnLeave()
    {
        togGroup.SetAllTogglesOff();
        gameObject.SetActive(false);
    }
}
