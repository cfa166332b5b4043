/*
 * A popup where the player picks recorded scenario stages, assigns clear tickets to each, and
 * sends one batch immediate-clear request. InitData wraps each record in an ExpendSenarioParam and
 * binds it to a stage slot. Slot taps, select-all, the scrollbar and the plus, minus and max
 * buttons change each entry's isSelect or tsCount. UpdateSelectSlotCnt then rebuilds every total
 * from those fields: tickets in use, energy needed and the scroll ceiling. OnUseClearTicket sends
 * every entry holding tickets to the server. A REFRESH_PROFILE listener is added in OnEnter and
 * removed in OnLeave, so balance changes also rerun the recount.
 */
using GameLib;
using static GameLib.NetData;
using static GameLib.NetMsg.Request;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static GameLib.NetManager;
using static GameLib.UIHelper;

public partial class PopUseClearTicket : UIBasePopup
{
    #region ValueRegion
    public partial class ExpendSenarioParam
    {
        /// <summary>
        /// Per-record state. slotIndex is the entry's position in both senarioParamList and
        /// stageInfoSlot, and stageParam is looked up from the record's episode, stage and mode.
        /// </summary>
        public NetData.SenarioRecord param;
        public StoryParam stageParam;
        public int slotIndex;
        /// <summary>
        /// Tickets assigned to this stage. It is kept when the entry is deselected, so a deselected
        /// entry can still hold tickets.
        /// </summary>
        public int tsCount;
        /// <summary>
        /// Clears left today: the mode's daily maximum minus the record's today_clear. It can be
        /// zero or negative once the limit is used up.
        /// </summary>
        public int maxCount;
        public bool isSelect;

        public ExpendSenarioParam(NetData.SenarioRecord pParam)
        {
            param = pParam;
            stageParam = NetTable.GetStoryParam(pParam.episode, pParam.stage, pParam.mode);
        }

        /// <summary>
        /// Energy these tickets cost: tsCount times the stage's energy. For example, 3 tickets on a
        /// stage costing 6 gives 18.
        /// </summary>
        public int useEnergy { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return tsCount * stageParam.energy; } }
    }

    public delegate void OnSelectSlotListener(int pNum);
    #endregion

    #region OutSideValue
    //이 팝업을 띄운 컨트롤러에 사후처리 메서드
    private MainUISenarioSelect.OnRefreshUseClearTicket clearTicketCallback;
    public GameObject objSlotGroup;
    public GameObject objNotRecordListMent;
    public Scrollbar cntScrollBar;
    public ItemStageInfo[] stageInfoSlot;
    public Button btnClose;
    public Button btnSelectAll;
    public Button btnPlus;
    public Button btnMinus;
    public Button btnMax;
    public Button btnTsBuy;
    public Button btnEnergyBuy;
    public Button btnUse;
    public Image imgSelectAll;
    public Text txtTsAmount;
    public Text txtEnergyAmount;
    public Text txtSelectAll;
    #endregion

    #region InSideValue
    /// <summary>
    /// All entries, in record order; selectParamList is rebuilt from it on every recount and holds
    /// only the selected ones.
    /// </summary>
    private List<ExpendSenarioParam> senarioParamList = new List<ExpendSenarioParam>();
    private List<ExpendSenarioParam> selectParamList = new List<ExpendSenarioParam>();
    private GameLib.UIHelper.Scenario mode;
    private string modeStr;
    private int episode;
    /// <summary>
    /// Upper limit on the tickets usable in one batch; SetBase caps the ticket balance with it.
    /// </summary>
    private readonly int USE_ENERGY_MAX = 5;
    private int openBaseEnergy;
    /// <summary>
    /// Total energy for every entry holding tickets, selected or not; the Use button is disabled
    /// while this exceeds openBaseEnergy.
    /// </summary>
    private int needEnergy;
    private int usefulTs;
    private int maxSelectCount;
    /// <summary>
    /// Sum of tsCount over the selected entries only; ExceptAllSelectTs sums it over every entry
    /// with tickets.
    /// </summary>
    private int tsCount;
    private int ExceptAllSelectTs;
    /// <summary>
    /// Ticket count that corresponds to the scrollbar's right end; the bar shows tsCount divided by
    /// this.
    /// </summary>
    private int maxScrollValue;
    /// <summary>
    /// True while the select-all button offers "select all"; false while it offers "deselect".
    /// </summary>
    private bool bEnabelSelectAll = true;
    /// <summary>
    /// Set by StartIgnoreTimer before its first yield, so it stays true for the rest of the handler
    /// that started it. Scrollbar changes made inside a handler re-enter UpdateScrollBar, and those
    /// calls then return early.
    /// </summary>
    private bool ignoreTouch;
    #endregion

    #region PopupControlRegion
    /// <summary>
    /// Clears the guard and stops the timer. It is stopped by name, which matches the
    /// string-started coroutine.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void OnDisable()
    {
        ignoreTouch = false;
        StopCoroutine("StartIgnoreTimer");
    }

    /// <summary>
    /// Resets the counters and selection, forces the select-all button into its "select all" look,
    /// and rebinds every button. It also subscribes the recount to REFRESH_PROFILE; OnLeave removes
    /// that listener.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void OnEnter()
    {
        maxSelectCount = 0;
        tsCount = 0;
        needEnergy = 0;
        ExceptAllSelectTs = 0;
        maxScrollValue = 0;
        cntScrollBar.value = 0;
        bEnabelSelectAll = true;
        ignoreTouch = false;
        selectParamList.Clear();
        UpdateBtnSelectAll(true, true);
        SetInteraction();
        CustomEventManager.AddEventListener(CustomEvt.REFRESH_PROFILE, UpdateSelectSlotCnt);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void SetInteraction()
    {
        // Each button is cleared before a listener is added, so calling this again on a later
        // OnEnter does not stack handlers.
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(() => { ClosePopOrUseClearTicket(); });

        btnEnergyBuy.onClick.RemoveAllListeners();
        btnEnergyBuy.onClick.AddListener(() => { UISceneController.Instance.SpwanStoreIAP(UIStore.IAP.ENERGY); });

        btnUse.onClick.RemoveAllListeners();
        // With no tickets assigned anywhere the Use button just closes; otherwise it sends the
        // batch clear.
        btnUse.onClick.AddListener(() => { ClosePopOrUseClearTicket(ExceptAllSelectTs == 0); });

        btnSelectAll.onClick.RemoveAllListeners();
        btnSelectAll.onClick.AddListener(() =>
        {
            if (ignoreTouch) return;
            StartCoroutine("StartIgnoreTimer");
            // Flips the mode first, so the loop below only touches entries whose isSelect equals
            // the new flag. Going to "deselect" (flag false) selects the unselected entries. Going
            // back to true deselects the selected ones. In ELITE mode, entries with no clears left
            // are not selected.
            UpdateBtnSelectAll(!bEnabelSelectAll);
            for (int q = 0; q < senarioParamList.Count; q++)
            {
                if (senarioParamList[q].isSelect != bEnabelSelectAll) continue;
                if (!bEnabelSelectAll && mode == Scenario.ELITE && senarioParamList[q].maxCount <= 0) continue;
                senarioParamList[q].isSelect = !senarioParamList[q].isSelect;
                stageInfoSlot[senarioParamList[q].slotIndex].UpdateSlotState(senarioParamList[q].isSelect);
            }
            UpdateSelectSlotCnt();
            ignoreTouch = false;
        });

        cntScrollBar.onValueChanged.RemoveAllListeners();
        cntScrollBar.onValueChanged.AddListener((scrollVal) => { UpdateScrollBar(scrollVal); });

        btnPlus.onClick.RemoveAllListeners();
        btnPlus.onClick.AddListener(() => { UpdateScrollBar(true); });

        btnMinus.onClick.RemoveAllListeners();
        btnMinus.onClick.AddListener(() => { UpdateScrollBar(false); });

        btnMax.onClick.RemoveAllListeners();
        btnMax.onClick.AddListener(() => { MaxCount(); });

        btnTsBuy.onClick.RemoveAllListeners();
        btnTsBuy.onClick.AddListener(() => 
        {
            UISceneController.Instance.TCPLoader(true);
            // Fetches the ticket products. An empty list shows the clear_limited alert, and any
            // error shows the system text keyed by the error code's name.
            GameLib.NetManager.ReqTsPrice((NetManager.ErrorCode errCode, List<TS_Product> pList) =>
            {
                UISceneController.Instance.TCPLoader(false);
                if (errCode == NetManager.ErrorCode.SUCCESS)
                {
                    if (pList == null || pList.Count == 0)
                    {
                        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), GameLib.NetTable.GetUITxt("clear_limited"), 32,
                            "message_btn_confirm", "message_btn_cancel"), null);
                    }
                    else
                    {
                        // Only the first product is offered. On completion REFRESH_PROFILE is
                        // dispatched, which reruns UpdateSelectSlotCnt with the new balance.
                        SingletonWithMono<PopupManager>.Instance.OpenChildPopup<PopClearTicketBuy>().InitData(
                            pList[0].cnt,
                            pList[0].max,
                            pList[0].price,
                            pList[0].monetary,
                            pList[0].prod_id,
                            () => { CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE); });   //완료 후 동작
                    }
                }
                else UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400),
                    GameLib.NetTable.GetSystemTxt(errCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel"), null);
            });
        });
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void ClosePopOrUseClearTicket(bool pClose = true)
    {
        // Closing and using share the same touch guard as the other handlers.
        if (ignoreTouch) return;
        StartCoroutine("StartIgnoreTimer");
        if (pClose) SingletonWithMono<PopupManager>.Instance.ClosePopup();
        else OnUseClearTicket();
        ignoreTouch = false;
    }
    #endregion

    #region InfoSetRegion
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void UpdateBtnSelectAll(bool pSelectAll, bool enforce = false)
    {
        // Without enforce, a call that would not change the mode skips the sprite and text update.
        if (bEnabelSelectAll == pSelectAll && !enforce) return;
        bEnabelSelectAll = pSelectAll;
        // Deselect mode shows a gray background with the _01 text; select mode shows blue with the
        // _00 text.
        imgSelectAll.sprite = SprRefer.Instance.GetButtonBg(!bEnabelSelectAll ? SprRefer.BUTTON_BG.GRAY : SprRefer.BUTTON_BG.BLUE);
        txtSelectAll.text = GameLib.NetTable.GetUITxt(!bEnabelSelectAll ? "tsticket_use_button_01" : "tsticket_use_button_00");
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void InitData(List<NetData.SenarioRecord> pRecordList, GameLib.UIHelper.Scenario pMode, int pEpisode, MainUISenarioSelect.OnRefreshUseClearTicket pClearTicketCallback)
    {
        mode = pMode;
        modeStr = ConvertScenario(pMode);
        episode = pEpisode;
        clearTicketCallback = pClearTicketCallback;

        int slotIdx = 0;
        // slotIdx++ inside the lambda gives each entry its list index, 0, 1, 2 and so on.
        // ConvertToExpendSenarioParam also counts the selectable entries into maxSelectCount.
        senarioParamList = pRecordList.ConvertAll((target) => { return ConvertToExpendSenarioParam(target, slotIdx++); });

        //true일 때 기록없음 보임, false일 때 기록없음 숨김 & 기록있음 보임.
        bool isEmptPtr = senarioParamList == null || senarioParamList.Count == 0;

        objSlotGroup.SetActive(!isEmptPtr);
        objNotRecordListMent.SetActive(isEmptPtr);

        if(!isEmptPtr)
            for (int q = 0; q < stageInfoSlot.Length; q++)
            {
                bool idxCase = q < senarioParamList.Count;
                // Slots beyond the record count are hidden.
                stageInfoSlot[q].gameObject.SetActive(idxCase);

                if (idxCase)
                    stageInfoSlot[q].SetStageInfo(senarioParamList[q], pMode, OnSelectSlot);
            }
        SetBase();
        UpdateScrollText();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void SetBase()
    {
        // usefulTs is the ticket balance capped at USE_ENERGY_MAX; for example, a balance of 8
        // gives 5 and a balance of 3 gives 3.
        usefulTs = GameLib.NetManager.monetary.ts <= USE_ENERGY_MAX ? GameLib.NetManager.monetary.ts : USE_ENERGY_MAX;
        openBaseEnergy = GameLib.NetManager.energyStatus.energy;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void UpdateScrollText()
    {
        // Both lines use the same two-number format: tickets assigned versus the ticket balance,
        // and energy needed versus current energy.
        txtTsAmount.text = string.Format(GameLib.NetTable.GetUITxt("myinfo_energy"), ExceptAllSelectTs, GameLib.NetManager.monetary.ts);
        txtEnergyAmount.text = string.Format(GameLib.NetTable.GetUITxt("myinfo_energy"), needEnergy, openBaseEnergy);
        txtEnergyAmount.color = needEnergy > openBaseEnergy ? Color.red : Color.white;
        btnUse.interactable = needEnergy <= openBaseEnergy;
    }
    #endregion

    #region Public ot Private Method
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private ExpendSenarioParam ConvertToExpendSenarioParam(NetData.SenarioRecord pSenarioTarget, int pSlotIdx)
    {
        ExpendSenarioParam expendSenarioParam = new ExpendSenarioParam(pSenarioTarget);

        expendSenarioParam.slotIndex = pSlotIdx;
        // For example, a mode maximum of 3 with 1 clear today leaves a maxCount of 2.
        expendSenarioParam.maxCount = GameLib.UIHelper.ScenarioMaxClearCount(mode) - expendSenarioParam.param.today_clear;
        // In limited modes, an entry with no clears left is not counted toward maxSelectCount,
        // which decides when select-all flips to deselect.
        if (GameLib.UIHelper.ISScenarioMax(mode) && expendSenarioParam.maxCount <= 0) { return expendSenarioParam; }
        maxSelectCount++;
        return expendSenarioParam;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnUseClearTicket()
    {
        List<ParamStageCnt> stageNumList = new List<ParamStageCnt>();
        List<ExpendSenarioParam> tmpList = new List<ExpendSenarioParam>();
        // Any entry with tickets is sent, even if it is no longer selected, which matches how
        // ExceptAllSelectTs and needEnergy are counted.
        for (int q = 0; q < senarioParamList.Count; q++)
        {
            if (senarioParamList[q].tsCount <= 0) continue;
            tmpList.Add(senarioParamList[q]);
        }

        int[] useStageNums = new int[tmpList.Count];

        for (int q = 0; q < tmpList.Count; q++)
        {
            stageNumList.Add(new ParamStageCnt(tmpList[q].param.stage, tmpList[q].tsCount));
            useStageNums[q] = tmpList[q].param.stage;
        }
        UISceneController.Instance.TCPLoader(true);
        // Sends the total tickets and energy along with the per-stage counts. On success the
        // result popup receives the caller's callback and the list of stage numbers.
        GameLib.NetManager.AllStoryImmediatlyClear(episode, stageNumList, modeStr, ExceptAllSelectTs, needEnergy, (errCode, dataList) =>
        {
            UISceneController.Instance.TCPLoader(false);
            if (errCode == NetManager.ErrorCode.SUCCESS)
            {
                PopClearTicketResult resultPopup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopClearTicketResult>();
                resultPopup.InitData(dataList, modeStr, episode, useStageNums, clearTicketCallback);
            }
            else UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400),
                GameLib.NetTable.GetSystemTxt(errCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel"), null);
        });
    }
    #endregion

    #region Scrollbar, Butoon Action
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void UpdateScrollBar(float pVal)
    {
        // With nothing selected the bar is pinned at zero before the touch guard is checked.
        if (selectParamList.Count == 0) { cntScrollBar.value = 0; return; }
        if (ignoreTouch) return;

        StartCoroutine("StartIgnoreTimer");
        // Converts the bar position to a target ticket total; for example, a maximum of 5 at 0.6
        // gives 3.
        int preVal = Mathf.RoundToInt(maxScrollValue * pVal);
        // When the target equals the current total, the bar is snapped back to the exact position
        // for tsCount.
        if (tsCount == preVal) { cntScrollBar.value = maxScrollValue != 0 ? (float)tsCount / maxScrollValue : 0f; ignoreTouch = false; return; }

        bool isPlus = tsCount < preVal;
        List<ExpendSenarioParam> enableScrollList = null;
        int gap = 0;

        if (isPlus)
        {
            // In limited modes only entries with clears still free can take more tickets.
            if (GameLib.UIHelper.ISScenarioMax(mode))
            {
                enableScrollList = new List<ExpendSenarioParam>();
                for (int q = 0; q < selectParamList.Count; q++)
                {
                    if (selectParamList[q].maxCount - selectParamList[q].tsCount <= 0) continue;
                    enableScrollList.Add(selectParamList[q]);
                }
            }
            else enableScrollList = selectParamList;
            // Raises the target so that each candidate gains at least one ticket, unless that
            // would pass maxScrollValue. For example, with tsCount 0, 2 candidates and a target of
            // 1, the target becomes 2.
            preVal = tsCount + enableScrollList.Count > maxScrollValue || preVal >= tsCount + enableScrollList.Count ? preVal : tsCount + enableScrollList.Count;
            gap = preVal - tsCount;

            // idx is the even share per candidate and term is the leftover.
            int idx = enableScrollList.Count <= 0 ? 0 : gap / enableScrollList.Count;
            int term = enableScrollList.Count <= 0 ? 0 : gap % enableScrollList.Count;
            // A move smaller than one round per candidate is applied only when it exactly reaches
            // the maximum. For example, tsCount 4, maximum 5 and 2 candidates give gap 1, idx 0
            // and term 1, which equals 5 - 4. Other small moves only reset the bar.
            if (enableScrollList.Count > 0 && (idx > 0 || term == maxScrollValue - tsCount))
            {
                int idxGap = 0;
                if (GameLib.UIHelper.ISScenarioMax(mode))
                {
                    // Sorting by free room puts the smallest room first. The even share is limited
                    // to it, so one pass cannot push that entry past its maxCount.
                    enableScrollList.Sort((x, y) => (x.maxCount - x.tsCount).CompareTo(y.maxCount - y.tsCount));
                    idxGap = (enableScrollList[0].maxCount - enableScrollList[0].tsCount);
                    idxGap = (idx <= idxGap ? idx : idxGap) * enableScrollList.Count;
                }
                else { idxGap = idx * enableScrollList.Count; }
                CheckScrollTerm(true, gap <= idxGap ? gap : idxGap != 0 ? idxGap : gap, true);
            }
            else cntScrollBar.value = maxScrollValue != 0 ? (float)tsCount / maxScrollValue : 0f;
        }
        else
        {
            // Lowering only draws from selected entries that still hold tickets.
            enableScrollList = new List<ExpendSenarioParam>();
            for (int q = 0; q < selectParamList.Count; q++)
            {
                if (selectParamList[q].tsCount <= 0) continue;
                enableScrollList.Add(selectParamList[q]);
            }
            // Lowers the target so that each candidate loses at least one ticket, unless that
            // would go below zero.
            preVal = tsCount - enableScrollList.Count < 0 || preVal <= tsCount - enableScrollList.Count ? preVal : tsCount - enableScrollList.Count;
            gap = tsCount - preVal;

            int idx = enableScrollList.Count <= 0 ? 0 : gap / enableScrollList.Count;
            int term = enableScrollList.Count <= 0 ? 0 : gap % enableScrollList.Count;
            // A partial round is applied only when it clears every ticket, meaning the gap equals
            // tsCount.
            if (enableScrollList.Count > 0 && (idx > 0 || term == tsCount))
            {
                enableScrollList.Sort((x, y) => (x.tsCount).CompareTo(y.tsCount));
                // The pass is limited to the smallest holding times the candidate count, so no
                // entry is asked to go below zero.
                int idxGap = enableScrollList[0].tsCount * enableScrollList.Count;
                CheckScrollTerm(false, gap <= idxGap ? gap : idxGap != 0 ? idxGap : gap, true);
            }
            else cntScrollBar.value = maxScrollValue != 0 ? (float)tsCount / maxScrollValue : 0f;
        }
        ignoreTouch = false;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void UpdateScrollBar(bool pPlus)
    {
        if (selectParamList.Count == 0) return;
        if (ignoreTouch) return;

        StartCoroutine("StartIgnoreTimer");
        // The minus button asks to remove all tickets and the plus button asks to fill up to the
        // maximum. With bScroll false, CheckScrollTerm moves each entry by at most one per press.
        CheckScrollTerm(pPlus, !pPlus ? tsCount : maxScrollValue - tsCount, false);
        ignoreTouch = false;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void CheckScrollTerm(bool pPlus, int targetTerm, bool bScroll, bool nomalMax = false)
    {
        // Splits targetTerm over the selected entries: idx per entry and term left over.
        int idx = targetTerm / selectParamList.Count;
        int term = targetTerm % selectParamList.Count;
        if (idx <= 0 && term <= 0) return;
        // Walks from the last selected entry to the first, so the leftover units go to the later
        // entries.
        for (int q = selectParamList.Count - 1; q >= 0; q--)
        {
            if (idx <= 0 && term <= 0) break;
            int termIdx = 0;
            // With nomalMax, each entry takes the even share plus one while the leftover lasts.
            // For example, a target of 5 over 2 entries gives 3 and then 2.
            if (nomalMax) termIdx = idx + (term <= 0 ? 0 : 1);
            else termIdx = idx <= 0 ? (term <= 0 ? 0 : 1) : !bScroll ? 1 : idx;
            if (pPlus)
            {
                // In limited modes a full entry is skipped; the skip does not use up a leftover
                // unit.
                if (GameLib.UIHelper.ISScenarioMax(mode) && selectParamList[q].tsCount >= selectParamList[q].maxCount) continue;
                selectParamList[q].tsCount += termIdx;
            }
            else
            {
                // Entries already at zero are skipped when decreasing.
                if (selectParamList[q].tsCount == 0) continue;
                selectParamList[q].tsCount -= termIdx;
            }
            stageInfoSlot[selectParamList[q].slotIndex].UpdateCount();
            // Each entry that was changed uses up one leftover unit. When idx is zero, the loop
            // stops once term reaches zero.
            if (term > 0) term--;
        }
        // Recomputes tsCount, the maximum and the bar from the changed entries.
        UpdateSelectSlotCnt();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void MaxCount()
    {
        if (selectParamList.Count == 0) return;
        if (ignoreTouch) return;

        StartCoroutine("StartIgnoreTimer");
        // In ELITE mode, passes that add at most one ticket per entry are repeated until the
        // maximum is reached or no entry has room. Other modes fill in one nomalMax pass,
        // splitting the gap evenly and giving any leftover to the later entries.
        if (mode == Scenario.ELITE)
        {
            List<ExpendSenarioParam> canSelectParamList = new List<ExpendSenarioParam>();
            for (int q = 0; q < selectParamList.Count; q++)
            {
                if (selectParamList[q].maxCount - selectParamList[q].tsCount <= 0) continue;
                canSelectParamList.Add(selectParamList[q]);
            }
            while (tsCount < maxScrollValue && canSelectParamList.Count > 0)
            {
                CheckScrollTerm(true, maxScrollValue - tsCount, false);
                canSelectParamList.Clear();
                for (int q = 0; q < selectParamList.Count; q++)
                {
                    if (selectParamList[q].maxCount - selectParamList[q].tsCount <= 0) continue;
                    canSelectParamList.Add(selectParamList[q]);
                }
            }
        }
        else CheckScrollTerm(true, maxScrollValue - tsCount, false, true);
        ignoreTouch = false;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnSelectSlot(int pIdx)
    {
        if (ignoreTouch) return;
        StartCoroutine("StartIgnoreTimer");
        // pIdx is both the list index and the slot index, since slotIndex was assigned in list
        // order.
        senarioParamList[pIdx].isSelect = !senarioParamList[pIdx].isSelect;

        UpdateSelectSlotCnt();
        // Offers "select all" while fewer than maxSelectCount entries are selected, and "deselect"
        // once that count is reached.
        UpdateBtnSelectAll(selectParamList.Count < maxSelectCount);
        stageInfoSlot[pIdx].UpdateSlotState(senarioParamList[pIdx].isSelect);
        ignoreTouch = false;
    }
    #endregion

    #region Summation Region
    /// <summary>
    /// Full recount from the entries' own fields. It is also the REFRESH_PROFILE listener, which is
    /// why it accepts params.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void UpdateSelectSlotCnt(params object[] args)
    {
        SetBase();
        // Unlimited modes start from the capped ticket balance; limited modes start at zero and
        // add each selected entry's clears left.
        maxScrollValue = !GameLib.UIHelper.ISScenarioMax(mode) ? usefulTs : 0;
        ExceptAllSelectTs = tsCount = needEnergy = 0;
        selectParamList.Clear();

        List<ExpendSenarioParam> slotList = new List<ExpendSenarioParam>();
        // Collects entries that are selected or still hold tickets; unselected ones add to the
        // ticket and energy totals but not to tsCount.
        for (int q = 0; q < senarioParamList.Count; q++) { if (senarioParamList[q].isSelect || senarioParamList[q].tsCount > 0) slotList.Add(senarioParamList[q]); }
        for (int q = 0; q < slotList.Count; q++)
        {
            if (slotList[q].isSelect)
            {
                selectParamList.Add(slotList[q]);
                tsCount += slotList[q].tsCount;
                if (GameLib.UIHelper.ISScenarioMax(mode) && slotList[q].maxCount > 0) maxScrollValue += slotList[q].maxCount;
            }
            if (slotList[q].tsCount <= 0) continue;
            ExceptAllSelectTs += slotList[q].tsCount;
            needEnergy += slotList[q].useEnergy;
        }

        if (selectParamList.Count <= 0) maxScrollValue = 0;
        else
        {
            // Tickets free for the selection: the capped balance minus those held by unselected
            // entries. For example, a capped balance of 5 with 1 ticket held elsewhere limits the
            // maximum to 4.
            int usefulVal = (GameLib.NetManager.monetary.ts <= usefulTs ? GameLib.NetManager.monetary.ts : usefulTs) - (ExceptAllSelectTs - tsCount);
            if (maxScrollValue > usefulVal) maxScrollValue = usefulVal;
        }
        UpdateScrollText();
        // A maximum of zero puts the bar at zero instead of dividing by zero.
        cntScrollBar.value = maxScrollValue != 0 ? (float)tsCount / maxScrollValue : 0f;
    }
    #endregion

    #region Ignore Touch Timer
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private IEnumerator StartIgnoreTimer()
    {
        // The flag clears again after five seconds if nothing clears it sooner.
        ignoreTouch = true;
        yield return WaitSecond.Get(5f);
        ignoreTouch = false;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void OnLeave()
    {
        // Removes the listener added in OnEnter, so a closed popup no longer recounts on profile
        // refreshes.
        CustomEventManager.RemoveEventListener(CustomEvt.REFRESH_PROFILE, UpdateSelectSlotCnt);
        base.OnLeave();
    }
    #endregion
}
