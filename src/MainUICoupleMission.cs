/*
 * Drives the couple-mission screen. InitData stores the group and end time, builds one MissionData
 * per tab from the server status, and then SetInteractive sets up the tab buttons, the heart-stamp
 * reward buttons and the detail slot. UpdateBottomSliderData then shows how many missions both
 * partners completed. Tab selection goes through toggle listeners into UpdateTab, which keeps
 * tabIdx and refills itemSlot. Reward claims go to NetManager and set ignoreTouch; a handled reply
 * rebuilds the screen through InitData with bDetailInit cleared, while a coroutine refreshes the
 * remaining time twice a second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;

public partial class MainUICoupleMission : UIBaseState
{
    private readonly string thumbPrefixKey = "CupMissionTHUM";
    private readonly string topPrefixKey = "CupMissionTOP";

    /// <summary>
    /// Tab buttons indexed like the dicMissionList keys. A button is shown only when that key
    /// exists and its mission has at least one of my own progress rows.
    /// </summary>
    public ItemMissionEventBtn[] itemBtnTab;

    public Sprite sprIng;
    public Sprite sprSelect;
    public Sprite sprClear;
    /// <summary>
    /// Passed unchanged to the tab buttons and the detail slot as their complete and not-complete
    /// images.
    /// </summary>
    public Sprite[] sprCompleteAndNot;
    public GameObject[] objIngOrClear;
    public ToggleGroup togGroup;

    public ItemCoupleMissionBtn itemSlot;
    public Text txtRemainTime;

    public Text txtClearCount;
    public ItemMisionEventReward[] itemBtnClearReward;
    public Slider slider;

    /// <summary>
    /// Set by InitData; MissionData uses it to filter table rows, and it is sent with every reward
    /// request.
    /// </summary>
    private string group_id;
    /// <summary>
    /// Event end time; the countdown subtracts the server time from it.
    /// </summary>
    private DateTime remainDateTime;

    private MissionEvtClearStatus missionClearList;

    /// <summary>
    /// Keyed by tab index from 0 upward, in the order missions appear in my_cm with mission_no 1.
    /// The loops below read keys 0 to Count-1 directly, so the keys must stay contiguous.
    /// </summary>
    private Dictionary<int, MissionData> dicMissionList = new Dictionary<int, MissionData>();

    /// <summary>
    /// Selected tab. It survives a reward refresh and is recomputed by SetInteractive only while
    /// bDetailInit is true.
    /// </summary>
    private int tabIdx = 0;
    /// <summary>
    /// True after OnEnter or any UpdateTab. It is set false before a reward refresh so
    /// SetInteractive keeps the current tab instead of refocusing.
    /// </summary>
    private bool bDetailInit = false;
    /// <summary>
    /// Set when a claim is sent and cleared by the server reply or after five seconds; a second
    /// claim is ignored while it is set.
    /// </summary>
    private bool ignoreTouch = false;

    /// <summary>
    /// Same shape as OnGetReward and OnGetClearReward: a number plus the chosen select-box items.
    /// </summary>
    public delegate void OnRecvRewardCallBack(int pNum, List<SelectSbox> pSboxList);

    public partial class MissionData
    {
        public string mission_id;
        public MissionTxtParam mission_txtParam;
        public List<CoupleMissionParam> cmTableList;
        public List<CoupleMissionParam> cmClearTableList;
        public List<CoupleMissionStatus.CoupleMission> missionNumList;
        public List<CoupleMissionStatus.CoupleMission> cpMissionNumList;
        public List<CoupleMissionStatus.HeartStamp> myStampList;
        public List<CoupleMissionStatus.HeartStamp> cpStampList;

        /// <summary>
        /// Gathers one mission's rows: its reward rows and the group's "clear" rows from the table,
        /// and both partners' progress and heart stamps from the status, each ordered by number.
        /// </summary>
        public MissionData(string pGroupID, string pMissionID, CoupleMissionStatus pStatus)
        {
            mission_id = pMissionID;
            mission_txtParam = NetTable.GetMissionTxtParam(pMissionID);
            List<CoupleMissionParam> table = NetTable.GetCoupleMissionList() ?? new List<CoupleMissionParam>();
            cmTableList = table.FindAll(x => x.group_id == pGroupID && x.mission_id == pMissionID);
            cmClearTableList = table.FindAll(x => x.group_id == pGroupID && x.mission_id == "clear");
            missionNumList = (pStatus.my_cm ?? new List<CoupleMissionStatus.CoupleMission>()).FindAll(x => x.mission_id == pMissionID);
            cpMissionNumList = (pStatus.couple_cm ?? new List<CoupleMissionStatus.CoupleMission>()).FindAll(x => x.mission_id == pMissionID);
            myStampList = pStatus.my_heartstamps ?? new List<CoupleMissionStatus.HeartStamp>();
            cpStampList = pStatus.couple_heartstamps ?? new List<CoupleMissionStatus.HeartStamp>();
            cmTableList.Sort((a, b) => a.mission_no.CompareTo(b.mission_no));
            missionNumList.Sort((a, b) => a.mission_no.CompareTo(b.mission_no));
            cpMissionNumList.Sort((a, b) => a.mission_no.CompareTo(b.mission_no));
        }

        /// <summary>
        /// Linear search of the group's clear rows by number. Returns null when no row has that
        /// number, e.g. a stamp number beyond the table.
        /// </summary>
        public CoupleMissionParam GetClearCoupleMissionParam(int pMissionNo)
        {
            for (int i = 0; i < cmClearTableList.Count; ++i)
            {
                if (cmClearTableList[i].mission_no == pMissionNo)
                    return cmClearTableList[i];
            }
            return null;
        }

        /// <summary>
        /// Position of the number in cmTableList, which the constructor sorted by mission_no, or -1
        /// when it is absent.
        /// </summary>
        public int GetCoupleMissionIdx(int pMissionNo)
        {
            for (int i = 0; i < cmTableList.Count; ++i)
            {
                if (cmTableList[i].mission_no == pMissionNo)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// First of my own stamps whose num matches, or null. SetInteractive hides a stamp button
        /// when this is null.
        /// </summary>
        public CoupleMissionStatus.HeartStamp GetMyHeartStamp(int pNum)
        {
            for (int i = 0; i < myStampList.Count; ++i)
            {
                if (myStampList[i].num == pNum)
                    return myStampList[i];
            }

            return null;
        }

        public CoupleMissionStatus.HeartStamp GetCpHeartStamp(int pNum)
        {
            for (int i = 0; i < cpStampList.Count; ++i)
            {
                if (cpStampList[i].num == pNum)
                    return cpStampList[i];
            }

            return null;
        }

         public GameLib.RewardHelper.RewardStatus GetMissionSuccess(int pIdx, bool pMyData = true)
        {
            // pIdx indexes the number-sorted progress list, not the mission number itself; an
            // index past the end of the list throws.
            string success = pMyData ? missionNumList[pIdx].success : cpMissionNumList[pIdx].success;
            return GameLib.RewardHelper.GetStatus(success);
        }

        public GameLib.RewardHelper.RewardStatus GetMissionComplete(int pIdx, bool pMyData = true)
        {
            string complete = pMyData ? missionNumList[pIdx].complete : cpMissionNumList[pIdx].complete;
            return GameLib.RewardHelper.GetStatus(complete);
        }

        /// <summary>
        /// Aggregates over all entries: ING as soon as one entry is not CLEAR, otherwise CLEAR. An
        /// empty list therefore yields CLEAR, and NONE is never returned.
        /// </summary>
        public GameLib.RewardHelper.RewardStatus GetMissionSuccess(bool pMyData = true)
        {
            GameLib.RewardHelper.RewardStatus status = RewardHelper.RewardStatus.NONE;
            int count = pMyData ? missionNumList.Count : cpMissionNumList.Count;

            for (int i = 0; i < count; ++i)
            {
                if (GetMissionSuccess(i, pMyData) != RewardHelper.RewardStatus.CLEAR)
                    return RewardHelper.RewardStatus.ING;
            }
            status = RewardHelper.RewardStatus.CLEAR;

            return status;
        }

        public GameLib.RewardHelper.RewardStatus GetMissionComplete(bool pMyData = true)
        {
            GameLib.RewardHelper.RewardStatus status = RewardHelper.RewardStatus.NONE;
            int count = pMyData ? missionNumList.Count : cpMissionNumList.Count;

            for (int i = 0; i < count; ++i)
            {
                if (GetMissionComplete(i, pMyData) != RewardHelper.RewardStatus.CLEAR)
                    return RewardHelper.RewardStatus.ING;
            }
            status = RewardHelper.RewardStatus.CLEAR;

            return status;
        }

        public int GetToNum(int pIdx)
        {
            return (missionNumList.Count == 0) ? -1 : missionNumList[pIdx].to_num;
        }

        public int GetCurrentNum(int pIdx)
        {
            return (missionNumList.Count == 0) ? -1 : missionNumList[pIdx].num;
        }
        
        /// <summary>
        /// True only when every one of my entries has both succeeded and been completed.
        /// </summary>
        public bool IsAllGetReward()
        {
            return
            GetMissionSuccess(true) == RewardHelper.RewardStatus.CLEAR &&
            (GetMissionComplete(true) == RewardHelper.RewardStatus.CLEAR);
        }

        /// <summary>
        /// True when both partners' complete states are all CLEAR. This is what counts as a cleared
        /// mission for the bottom slider and the clear count.
        /// </summary>
        public bool IsWithComplete()
        {
            return
            GetMissionComplete(true) == RewardHelper.RewardStatus.CLEAR &&
            (GetMissionComplete(false) == RewardHelper.RewardStatus.CLEAR);
        }

        public bool IsOnlyMeHeart()
        {
            return
            GetMissionComplete(true) == RewardHelper.RewardStatus.CLEAR &&
            GetMissionComplete(false) != RewardHelper.RewardStatus.CLEAR;
        }
        /// <summary>
        /// True when any of my entries has succeeded but is not yet complete; SetInteractive passes
        /// this to the tab button.
        /// </summary>
        public bool IsPossibleReward()
        {
            for (int i = 0; i < missionNumList.Count; ++i)
            {
                if (GetMissionSuccess(i, true) == RewardHelper.RewardStatus.CLEAR &&
                    GetMissionComplete(i, true) != RewardHelper.RewardStatus.CLEAR)
                    return true;
            }
            return false;
        }

       public bool IsPossibleTargetReward(int pIdx)
        {
            return       
            GetMissionSuccess(pIdx, true) == RewardHelper.RewardStatus.CLEAR &&
            (GetMissionComplete(pIdx, true) != RewardHelper.RewardStatus.CLEAR);
        }
    }

    /// <summary>
    /// Stopping by name works for both coroutines because each was started by its string name.
    /// Resetting ignoreTouch means a claim still pending at disable does not block the next visit.
    /// </summary>
    protected override void OnDisable()
    {
        ignoreTouch = false;
        StopCoroutine("UpdateRemainTime");
        StopCoroutine("StartIgnoreTimer");
    }

    /// <summary>
    /// With bDetailInit true, the next SetInteractive picks the focus tab afresh.
    /// </summary>
    public override void OnEnter()
    {
        gameObject.SetActive(true);
        tabIdx = 0;
        bDetailInit = true;
    }

    /// <summary>
    /// Order matters: the dictionary must exist before SetInteractive and the slider read it.
    /// Callers that run this again stop UpdateRemainTime first; otherwise a second countdown loop
    /// would start.
    /// </summary>
    public void InitData(string pGroupID, DateTime pTo_dt, CoupleMissionStatus pMissionStatus)
    {
        group_id = pGroupID;
        remainDateTime = pTo_dt;
        SetDictionaryData(pMissionStatus);
        SetInteractive();
        UpdateBottomSliderData();
        StartCoroutine("UpdateRemainTime");
    }

    /// <summary>
    /// Sets up every tab, chooses the focused one and opens its detail. It then lays out the
    /// heart-stamp reward buttons for that tab.
    /// </summary>
    private void SetInteractive()
    {
        int bannerFocusIdx = -1;
        int begenfocusIdx = -1;

        for (int i = 0; i < itemBtnTab.Length; ++i)
        {
            // A copy of i, so each listener closure keeps its own tab index.
            int x = i;
            bool isEnable = dicMissionList.ContainsKey(x) && dicMissionList[x].missionNumList.Count > 0;
            itemBtnTab[x].gameObject.SetActive(isEnable);
            if (isEnable == false)
                continue;

            // SetInteractive runs again after every reward reply, so old listeners are cleared
            // before one is added.
            itemBtnTab[x].togMissionEvent.onValueChanged.RemoveAllListeners();

            itemBtnTab[x].togMissionEvent.onValueChanged.AddListener(
                delegate (bool pActive)
                {
                    // The toggle also fires with false when it is turned off; only a toggle
                    // turning on updates the tab.
                    if (pActive == false)
                        return;

                    UpdateTab(x);
                }
                );


            Sprite sprThum = ResourceManager.LoadSpriteICO(
                    string.Format("{0}/{1}", "CoupleMission", dicMissionList[x].mission_id));

            itemBtnTab[x].SetStatus(
                dicMissionList[x].mission_txtParam.des,
                sprThum,
                dicMissionList[x].IsAllGetReward(),
                dicMissionList[x].IsPossibleReward(),
                dicMissionList[x].IsWithComplete(),
                new Sprite[] { sprIng, sprClear, sprSelect },
                sprCompleteAndNot);

            // GetMissionComplete(bool) yields only ING or CLEAR. The first ING tab is preferred as
            // focus, otherwise the first CLEAR tab.
            GameLib.RewardHelper.RewardStatus status = dicMissionList[x].GetMissionComplete(true);

            if (status == GameLib.RewardHelper.RewardStatus.ING && bannerFocusIdx == -1)
                bannerFocusIdx = x;
            else if (status == GameLib.RewardHelper.RewardStatus.CLEAR && begenfocusIdx == -1)
                begenfocusIdx = x;
        }

        // Example: tabs 0 and 1 CLEAR and tab 2 ING give tabIdx 2. All tabs CLEAR give 0. With no
        // shown tab, Max(0, -1) gives 0.
        if (bDetailInit)
            tabIdx = bannerFocusIdx >= 0 ? bannerFocusIdx : Mathf.Max(0, begenfocusIdx);

        // Turning the toggle on fires its listener, but UpdateTab returns early because tabIdx
        // already equals that index. The forced call below is what fills the detail slot.
        if (itemBtnTab[tabIdx].togMissionEvent.isOn == false)
            itemBtnTab[tabIdx].togMissionEvent.isOn = true;
        UpdateTab(tabIdx, true);

        CoupleMissionStatus.HeartStamp myHeartStamp;
        CoupleMissionStatus.HeartStamp cpHeartStamp;

        // Stamp buttons map to stamp numbers 1 to Length of the selected tab; a button with no
        // stamp of my own is hidden.
        for (int i = 0; i < itemBtnClearReward.Length; ++i)
        {
            int index = i;
            myHeartStamp = dicMissionList[tabIdx].GetMyHeartStamp(index + 1);
            cpHeartStamp = dicMissionList[tabIdx].GetCpHeartStamp(index + 1);
            bool isNullStamp = myHeartStamp == null;
            itemBtnClearReward[index].gameObject.SetActive(!isNullStamp);
            if (isNullStamp)
                continue;

            itemBtnClearReward[index].btnClearReward.onClick.RemoveAllListeners();
            itemBtnClearReward[index].btnClearReward.onClick.AddListener(
                delegate ()
                {
                }
                );

            RectTransform rt = itemBtnClearReward[index].GetComponent<RectTransform>();

            int clearCount = 0;
            for (int j = 0; j < dicMissionList.Count; ++j)
            {
                if (dicMissionList[j].IsWithComplete())
                    ++clearCount;
            }

            // Spreads the buttons evenly from the slider's left edge and then adds fixed offsets.
            // Example: slider x 0, width 600, 3 missions and index 1 give 0 - 300 + 200 + 175.5 +
            // 67 = 142.5.
            rt.localPosition = new Vector2(
                slider.GetComponent<RectTransform>().localPosition.x - slider.GetComponent<RectTransform>().sizeDelta.x / 2 +
                (slider.GetComponent<RectTransform>().sizeDelta.x / dicMissionList.Count) * index + 175.5f + 67,
                rt.localPosition.y);
            bool isSuccesHeart = RewardHelper.GetStatus(myHeartStamp.success) == RewardHelper.RewardStatus.CLEAR;
            // A stamp is claimable only when my stamp succeeded and is not complete, and my
            // partner's stamp is not complete. A missing partner stamp does not block the claim.
            bool isWithComplete = isSuccesHeart && RewardHelper.GetStatus(myHeartStamp.complete) != RewardHelper.RewardStatus.CLEAR &&
                !(cpHeartStamp != null && RewardHelper.GetStatus(cpHeartStamp.complete) == RewardHelper.RewardStatus.CLEAR);
            itemBtnClearReward[index].SetStatus(myHeartStamp, dicMissionList[tabIdx].GetClearCoupleMissionParam(index + 1)
                , isSuccesHeart, isWithComplete, OnGetClearReward);
        }
    }

    /// <summary>
    /// Each my_cm entry with mission_no 1 starts a tab. Entries beyond itemBtnTab.Length are
    /// dropped, and my_cm must not be null here.
    /// </summary>
    public void SetDictionaryData(CoupleMissionStatus pMissionStatus)
    {
        // 짝꿍 + 나 데이터 

        List<CoupleMissionStatus.CoupleMission> missionStToDo = new List<CoupleMissionStatus.CoupleMission>();

        for(int i = 0; i < pMissionStatus.my_cm.Count; ++i)
        {
            if (pMissionStatus.my_cm[i].mission_no == 1)
                missionStToDo.Add(pMissionStatus.my_cm[i]);
        }

        // Rebuilt from scratch on each call, so a refreshed status replaces the old rows.
        dicMissionList.Clear();
        for (int i = 0; i < itemBtnTab.Length; ++i)
        {
            int idx = i;
            if (idx >= missionStToDo.Count)
                break;

            MissionData missionInfo =
                new MissionData(group_id,
                missionStToDo[idx].mission_id,
                pMissionStatus);

            dicMissionList.AddCheck(idx, missionInfo);

        }
    }

    /// <summary>
    /// 큐피드 미션클리어수
    /// </summary>
    private void UpdateBottomSliderData()
    {
        // Counts the missions that both partners have completed.
        int clearCount = 0;
        for (int i = 0; i < dicMissionList.Count; ++i)
        {
            if (dicMissionList[i].IsWithComplete())
                ++clearCount;
        }
        txtClearCount.text = string.Format(NetTable.GetUITxt("couple_mission_des8"), clearCount, dicMissionList.Count);
        // Fraction of cleared missions; for example, 1 of 4 gives 0.25.
        slider.normalizedValue = 1f / dicMissionList.Count * clearCount;
    }

    IEnumerator StartIgnoreTimer()
    {
        // The server reply also clears this flag, so the timer matters only when no reply arrives
        // within five seconds.
        ignoreTouch = true;
        yield return WaitSecond.Get(5.0f);
        ignoreTouch = false;
    }

    /// <summary>
    /// pNum is zero-based and is sent as number pNum + 1 for the selected tab's mission.
    /// </summary>
    private void OnGetReward(int pNum, List<SelectSbox> pSboxList)
    {
        if (ignoreTouch == true)
            return;

        StartCoroutine(nameof(StartIgnoreTimer));
        UISceneController.Instance.TCPLoader(true);
        NetManager.CoupleMissionGetReward(group_id, dicMissionList[tabIdx].mission_id, (pNum + 1), pSboxList, OnResultCoupleMissionReward);
    }

    /// <summary>
    /// No mission id is sent; only the group and pCnt go with the request.
    /// </summary>
    private void OnGetClearReward(int pCnt, List<SelectSbox> pSboxList)
    {
        if (ignoreTouch == true)
            return;

        StartCoroutine(nameof(StartIgnoreTimer));
        UISceneController.Instance.TCPLoader(true);
        NetManager.CoupleMissionGetClearReward(group_id, pCnt, pSboxList, OnResultCoupleMissionReward);
    }

    private void UpdateTab(int idx, bool bEnforce = false)
    {
        // Without bEnforce, selecting the current tab again does nothing.
        if ((idx == tabIdx && bEnforce == false) || tabIdx == -1)
            return;

        // Refreshes the mark of the outgoing tab and then the incoming one. A tab whose own
        // entries are all complete keeps its current mark.
        bool isAllClear = dicMissionList[tabIdx].GetMissionComplete(true) == GameLib.RewardHelper.RewardStatus.CLEAR;
        if (isAllClear == false)
            itemBtnTab[tabIdx].UpdateMarkStatus(isAllClear,
                    new Sprite[] { sprIng, sprClear, sprSelect });

        tabIdx = idx;
        bool isCompleteBanner = dicMissionList[tabIdx].GetMissionComplete(true) == GameLib.RewardHelper.RewardStatus.CLEAR;
        if (isCompleteBanner == false)
            itemBtnTab[tabIdx].UpdateMarkStatus(isCompleteBanner,
                new Sprite[] { sprIng, sprClear, sprSelect });

        if (dicMissionList[tabIdx] != null)
        {
            itemSlot.SetSlot(dicMissionList[tabIdx],  sprCompleteAndNot, OnGetReward);
        }
        // The next SetInteractive will choose the focus again unless a reward refresh clears this
        // first.
        bDetailInit = true;
    }

    IEnumerator UpdateRemainTime()
    {
        TimeSpan remainTimespan;
        WaitForSeconds wfs = WaitSecond.Get(0.5f);

        // Stops once the object leaves the active hierarchy; OnDisable also stops it by name.
        while (gameObject.activeInHierarchy)
        {
            // After the end time, the span is negative and so are the shown days, hours and
            // minutes.
            remainTimespan = remainDateTime.Subtract(NetManager.ServerTime);
            txtRemainTime.text = string.Format(NetTable.GetUITxt("couple_mission_des2"),
                remainTimespan.Days, remainTimespan.Hours, remainTimespan.Minutes);

            yield return wfs;
        }
    }

    public override void OnPrevLeave(Action onCallBack = null)
    {
        // Going back to the couple page reloads its data first. Back navigation is blocked and the
        // loader shown until the reply arrives.
        if (preve != null && preve.DEFINE_PAGE == UISceneController.Page.MAIN_PAGE_COUPLE)
        {
            UISceneController.Instance.IsAllowMoveBack = false;
            UISceneController.Instance.TCPLoader(true);

            NetManager.CoupleOnEnterRequest(
                NetManager.user.user_seq,
                true,
                delegate (NetManager.ErrorCode errCode, List<CoupleInQuery> pResult)
                {
                    UISceneController.Instance.TCPLoader(false);
                    UISceneController.Instance.IsAllowMoveBack = true;

                    if (errCode == NetManager.ErrorCode.SUCCESS)
                    {
                        ChatUINetController.bWeddingOrCouple = false;
                        MainUIDefault.IsRefreshAvatar = true;

                        UISceneController.Instance.ChangePage(
                                UISceneController.Page.MAIN_PAGE_COUPLE,
                                false, true);

                        // This is true when the reply holds at least one entry. The first entry is
                        // then passed on, and the info category is chosen.
                        bool isNull = pResult != null && pResult.Count > 0;

                        UISceneController.Instance.current.GetComponent<MainUICouple>()
                            .InitData(isNull ? pResult[0] : null);
                        UISceneController.Instance.current.GetComponent<MainUICouple>()
                            .UpdateCategoryEnforce(isNull ? MainUICouple.Category.INFO : MainUICouple.Category.NOT, false);


                    }
                    else
                        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(errCode.ToString())));
                }
            );
            // Returns without the base call, so onCallBack is not invoked on this path.
            return;
        }

        base.OnPrevLeave(onCallBack);
    }

    public override void OnLeave()
    {
        // With the toggles cleared, the next SetInteractive turns its chosen tab on again, which
        // fires that tab's listener.
        togGroup.SetAllTogglesOff();
        gameObject.SetActive(false);
    }

    private void OnResultCoupleMissionReward(NetManager.ErrorCode errCode, List<ObtainObj> pObtainList, CoupleMissionStatus pCMStatusList)
    {
        UISceneController.Instance.TCPLoader(false);
        ignoreTouch = false;

        // These mission errors are handled like success for refreshing: an alert is shown, then
        // the screen is rebuilt from the returned status. Any other error only shows an alert.
        bool bIgnore = (errCode == NetManager.ErrorCode.ERROR_COUPLE_MISSION_01 ||
            errCode == NetManager.ErrorCode.ERROR_COUPLE_MISSION_02 ||
            errCode == NetManager.ErrorCode.ERROR_COUPLE_MISSION_03 ||
            errCode == NetManager.ErrorCode.ERROR_COUPLE_MISSION_04 ||
            errCode == NetManager.ErrorCode.ERROR_COUPLE_MISSION_05 ||
            errCode == NetManager.ErrorCode.ERROR_COUPLE_MISSION_06 ||
            errCode == NetManager.ErrorCode.ERROR_COUPLE_MISSION_07 || 
            errCode == NetManager.ErrorCode.ERROR_COUPLE_MISSION_08 ||
            errCode == NetManager.ErrorCode.ERROR_COUPLE_MISSION_09
            );

        if (errCode == NetManager.ErrorCode.SUCCESS || bIgnore == true)
        {
            if (errCode == NetManager.ErrorCode.SUCCESS)
            {
                PopGetItem popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopGetItem>();
                popup.SetItem(pObtainList);
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
            }
            else
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(errCode.ToString())));
            }

            // If any of the four lists is missing or empty, the refresh stops with a not-found
            // alert and the old screen stays.
            if (pCMStatusList == null ||
                pCMStatusList.my_cm == null || pCMStatusList.couple_cm == null ||
                pCMStatusList.my_heartstamps == null || pCMStatusList.couple_heartstamps == null ||
                pCMStatusList.my_cm.Count == 0 || pCMStatusList.couple_cm.Count == 0 ||
                pCMStatusList.my_heartstamps.Count == 0 || pCMStatusList.couple_heartstamps.Count == 0)
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt("ERROR_MISSIONEVENT_NOTFOUND")));
                return;
            }
            // Stopped here because InitData restarts the countdown, so only one loop runs.
            StopCoroutine("UpdateRemainTime");
            StopCoroutine("StartIgnoreTimer");
            // Keeps the current tab selected through the rebuild.
            bDetailInit = false;
            InitData(group_id, remainDateTime, pCMStatusList);
        }
        else
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(errCode.ToString())));
    }
}
