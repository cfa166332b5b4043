/*
 * Drives a PVP crew-selection panel that pages through crew groups in a horizontal flip grid and
 * shows the NPC name, clear count and reward text for the selected crew. Init caches the highest
 * group number from the table, builds one placeholder entry per group, positions the grid and
 * starts the CheckState coroutine. While the panel is active, that coroutine asks the owner
 * through onReqGroupInfoCallback for the viewed group's clear data once a second until it arrives.
 * The owner passes the reply to OnRecvClearInfo, which stores it and refreshes the text and grid.
 * Grid pages are 0-based and group numbers are 1-based, so each hand-off between them adds or
 * subtracts one.
 */
using System.Collections;
using System.Collections.Generic;
using GameLib;
using UnityEngine;
using UnityEngine.UI;
using EventSystem = UnityEngine.EventSystems.EventSystem;
using UIBehaviour = UnityEngine.EventSystems.UIBehaviour;

public class PVPCrewInfo : UIBehaviour
{
    public delegate void OnReqGroupInfoCallback(int pGroup);
    public delegate void OnSelectCrewCallback(BattlePartyParam pParam);

    public OnReqGroupInfoCallback onReqGroupInfoCallback;

    public bool IsActiveObject { get { return targetObj.activeInHierarchy; } }

    public GameObject targetObj;
    public Text txtCrewName;
    public Text txtClearCnt;
    public Text txtRewardDn;
    public Text txtDesc;
    public Text txtNpcNm;
    public Button btnLeft;
    public Button btnRight;
    public Button btnClose;

    public ExtendScrollCrewGroup grid = null;

    private int maxCrewGroup = -1;   // nothing cached yet, as after ClearData
    /// <summary>
    /// 1-based number of the group page currently shown.
    /// </summary>
    private int nowViewGroup = 0;

    /// <summary>
    /// Group number of the latest clear-info request; 0 means no request has been sent yet.
    /// </summary>
    private uint reqGroupInfo = 0;

    private int selectGroup = 0;
    private int selectCrew = 0;

    /// <summary>
    /// One entry per group number from 1 to maxCrewGroup, holding the clear data received so far;
    /// the grid reads this list.
    /// </summary>
    List<PVPLobby_NetHandler.BattlePartyGroupInfo> viewList = new List<PVPLobby_NetHandler.BattlePartyGroupInfo>();
    protected BattlePartyParam btParam;
    UIHelper.PvpMode cur_mode = 0;
    private OnSelectCrewCallback callback;

    protected override void OnDisable()
    {
        // Stops the polling coroutine by the same name it was started with, so a disabled panel
        // sends no more requests.
        StopCoroutine("CheckState");
    }

    public void Init(UIHelper.PvpMode pMode, int pShowGroupIdx, int pSelectCrewIdx,
        OnReqGroupInfoCallback pCallback, OnSelectCrewCallback pSelectCallback = null)
    {
        // A rebuild is needed only when switching from one mode to another; the first Init
        // (cur_mode still 0) builds the groups as nothing is cached, and repeat opens in the same
        // mode keep the cached groups and clear data.
        bool IsReNew = (cur_mode != 0 && cur_mode != pMode);

        cur_mode = pMode;
        this.callback = pSelectCallback;
        selectGroup = pShowGroupIdx;
        selectCrew = pSelectCrewIdx;
        onReqGroupInfoCallback = pCallback;

        // Activated before the coroutine starts, because CheckState exits as soon as targetObj is
        // inactive in the hierarchy.
        targetObj.SetActive(true);

        btParam = NetTable.GetBattlePartyParam(pMode, pShowGroupIdx, pSelectCrewIdx);

        SetInteraction();
        // The group count must be known before InitClearInfoList creates one entry per group and
        // before UpdateGrid compares the arrow state against it.
        CalcMaxGroupCnt(IsReNew);

        InitClearInfoList(IsReNew);
        UpdateGrid(pShowGroupIdx);
        UpdateRewardTxt();

        StartCoroutine("CheckState");
    }

    public void OnClose()
    {
        StopCoroutine("CheckState");

        targetObj.gameObject.SetActive(false);
    }

    public void ClearData()
    {
        viewList.Clear();
        maxCrewGroup = -1;
    }

    #region [액션]
    private void SetInteraction()
    {
        // Listeners are removed before being added, so calling Init again does not stack duplicate
        // handlers.
        btnLeft.onClick.RemoveAllListeners();
        btnLeft.onClick.AddListener(() => OnMoveGrid(false));
        btnRight.onClick.RemoveAllListeners();
        btnRight.onClick.AddListener(() => OnMoveGrid(true));

        if (btnClose != null)
        {
            btnClose.onClick.RemoveAllListeners();
            btnClose.onClick.AddListener(OnClose);
        }

        grid.SetFlipBeginCallBack(OnFlipBegin);
        grid.SetSelectListener(SelectListener);
    }

    /// <summary>
    /// Runs when the grid reports a crew pick: it records the pick, moves the grid highlight,
    /// refreshes the reward text for the new parameters and forwards them to the optional select
    /// callback.
    /// </summary>
    private void SelectListener(BattlePartyParam pParam)
    {
        selectGroup = pParam.crew_group;
        selectCrew = pParam.crew;

        grid.UpdateSelect(cur_mode, selectGroup, selectCrew);

        btParam = pParam;
        UpdateRewardTxt();

        if (callback != null)
            callback(pParam);
    }
    #endregion

    //클리어 정보 초기화 (서버 내려주지 않는 데이터)
    private void InitClearInfoList(bool pisReNew)
    {
        // Cached entries are kept unless a mode switch forced a rebuild.
        if (pisReNew == false && viewList.Count > 0)
            return;

        if (viewList.Count > 0)
            viewList.Clear();

        // Entries are numbered i+1, so a maxCrewGroup of 3 yields groups 1, 2 and 3 with no clear
        // data; a maxCrewGroup of -1 leaves the list empty.
        for (int i = 0; i < maxCrewGroup; i++)
        {
            PVPLobby_NetHandler.BattlePartyGroupInfo clearInfo =
                new PVPLobby_NetHandler.BattlePartyGroupInfo((uint)(i + 1), null);

            viewList.Add(clearInfo);
        }
    }

    //pGroupIdx => [1,2,3,4,5...]
    private PVPLobby_NetHandler.BattlePartyGroupInfo GetBattlePartyInfo(uint pGroupIdx)
    {
        int findIdx = GetBattlePartyInfoIdx(pGroupIdx);
        return findIdx < 0 ? null : viewList[findIdx];
    }

    private int GetBattlePartyInfoIdx(uint pGroupIdx)
    {
        for (int i = 0; i < viewList.Count; i++)
        {
            if (viewList[i].groupNum == pGroupIdx)
            {
                return i;
            }
        }

        return -1;
    }

    private void UpdateCrewTxt()
    {
        txtCrewName.text = NetTable.GetObjTxtTitle(UIHelper.GetCrewGroupKey(nowViewGroup, cur_mode));
    }

    private void UpdateRewardTxt()
    {
        txtNpcNm.text = NetTable.GetObjTxtTitle(btParam.npc_key);

        int clearCnt = GetClearCount(btParam.crew_group, btParam.crew);

        // A negative count means the crew has no clear record, so both reward fields are blanked
        // and the tip is left unchanged.
        if (clearCnt < 0)
        {
            UpdateEmptyRewardTxt();
            return;
        }

        bool isOverValue = clearCnt >= PVPRoomHelper.BT_DEN_RATE.Length;

        txtClearCnt.text = isOverValue == false ? string.Format(
            NetTable.GetUITxt("battleparty_room_setting_reward_02"), clearCnt)
            : NetTable.GetUITxt("battleparty_room_npc_count_over");

        // With a BT_DEN_RATE length of 5, a clearCnt of 2 shows the formatted count and reward
        // index 2, while a clearCnt of 7 shows the over-count text and the reward for the last
        // index, 4.
        int calcVal = Mathf.Min(clearCnt, PVPRoomHelper.BT_DEN_RATE.Length - 1);
        txtRewardDn.text = btParam.GetRewardText(calcVal);

        if (txtDesc != null)
            txtDesc.text = btParam.GetTip;
    }

    private void UpdateEmptyRewardTxt()
    {
        txtClearCnt.text = string.Empty;
        txtRewardDn.text = string.Empty;
    }

    private void UpdateGrid(int pShowGroupIdx)
    {
        grid.SetCondition(cur_mode, selectGroup, selectCrew, viewList);     //그리드 갱신

        // Grid pages are 0-based, so showing group 3 opens page 2.
        grid.Init(ScrollRectFlip.Flip.Horizontal, pShowGroupIdx - 1, true);
        nowViewGroup = pShowGroupIdx;

        UpdateMoveArrow();
        UpdateCrewTxt();
    }

    #region [ScrollRectFlip 콜백함수]
    private void OnFlipBegin(int pChangedIdx)
    {
        // Converts the flipped 0-based page to a group number and skips the refresh when the group
        // did not change.
        int calc = pChangedIdx + 1;

        if (nowViewGroup == calc)
            return;

        nowViewGroup = calc;
        UpdateMoveArrow();
        UpdateCrewTxt();
    }
    #endregion

    private void OnMoveGrid(bool pMoveNext)
    {
        // There is no bounds check here; the arrows can only be pressed within range because
        // UpdateMoveArrow disables them at the ends.
        nowViewGroup = (!pMoveNext) ? nowViewGroup - 1
            : nowViewGroup + 1;

        grid.MoveGridItems(nowViewGroup - 1, false);
        UpdateMoveArrow();
        UpdateCrewTxt();
    }

    private void UpdateMoveArrow()
    {
        // With a maxCrewGroup of 4, group 4 greys out the right arrow and group 1 greys out the
        // left; both are disabled when only one group exists.
        bool isEnable = nowViewGroup < maxCrewGroup;

        btnRight.GetComponent<Image>().color = !isEnable ?
            Color.gray : Color.white;
        btnRight.interactable = isEnable;

        isEnable = nowViewGroup > 1;

        btnLeft.GetComponent<Image>().color = !isEnable ?
            Color.gray : Color.white;
        btnLeft.interactable = isEnable;
    }

    private void CalcMaxGroupCnt(bool pisReNew)
    {
        // Recomputes only when nothing is cached or the mode changed; the result is the largest
        // crew_group in the mode's table, or -1 for an empty table.
        if (pisReNew == false && maxCrewGroup != -1)
            return;

        List<BattlePartyParam> btList = NetTable.GetBattlePartyList(cur_mode);

        //그룹중 가장큰 값
        maxCrewGroup = -1;

        for (int i = 0; i < btList.Count; i++)
        {
            int calc = btList[i].crew_group;

            if (maxCrewGroup < calc)
                maxCrewGroup = calc;
        }
    }

    private IEnumerator CheckState()
    {
        uint cacheIdx;
        PVPLobby_NetHandler.BattlePartyGroupInfo cacheInfo;

        while (true)
        {
            //close 상태인 경우 빠져나간다.
            if (targetObj.activeInHierarchy == false)
                break;

            cacheIdx = (uint)nowViewGroup;
            cacheInfo = GetBattlePartyInfo(cacheIdx);

            // The request repeats every second until the viewed group holds a non-empty clear
            // list, so an empty reply is asked for again while the page stays on that group.
            if (cacheInfo == null || cacheInfo.clearInfoList == null || cacheInfo.clearInfoList.Count == 0)
                OnReqClearInfo(nowViewGroup);

            yield return WaitSecond.Get(1f);
        }
    }

    //클리어 정보 요청
    private void OnReqClearInfo(int pGroupNum)
    {
        // Recorded so that OnRecvClearInfo knows at least one request has been sent.
        reqGroupInfo = (uint)pGroupNum;

        if (onReqGroupInfoCallback != null)
            onReqGroupInfoCallback(pGroupNum);
    }

    //클리어 정보 수신
    public void OnRecvClearInfo(PVPLobby_NetHandler.BattlePartyGroupInfo pInfo)
    {
        // Replies that arrive before any request or while the panel is hidden are dropped, as are
        // replies for group numbers not in viewList.
        if (reqGroupInfo <= 0 || IsActiveObject == false)
            return;

        int ctIdx = GetBattlePartyInfoIdx(pInfo.groupNum);

        if (ctIdx < 0)
            return;

        //Object 컨테이너 갱신
        viewList[ctIdx].clearInfoList = pInfo.clearInfoList;

        UpdateRewardTxt();
        grid.UpdateListData(viewList);  //그리드 갱신
    }

    #region [클리어 정보]
    public int GetClearCount(int pCrewGroup, int pCrewID)
    {
        uint groupIdx = (uint)pCrewGroup;
        PVPLobby_NetHandler.BattlePartyGroupInfo info = GetBattlePartyInfo(groupIdx);

        // Returns -1 when the group is unknown, its clear list is empty or the crew has no record;
        // otherwise returns the crew's clear count.
        if (info == null || info.clearInfoList.Count == 0)
            return -1;

        uint findID = (uint)pCrewID;
        PVPLobby_NetHandler.BattlePartyGroupInfo.ClearInfo findInfo = info.GetClearInfo(findID);

        return (findInfo == null) ? -1 : findInfo.clearCnt;
    }
    #endregion
}
