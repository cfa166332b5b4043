/*
 * Splits a list of EstoryFriend entries into an available tab (estory_hire_sec of zero) and a
 * cooldown tab (nonzero), and shows one page of the chosen tab at a time on a fixed set of
 * listItem rows. UpdateFriendsSlot stores the list and forces the available tab, which runs
 * UpdateTab, then UpdateFriendsTab to fill the rows, then SetItems to label the select buttons.
 * Row taps come back through OnCallbackSelect and OnCallbackDetail. The two picks are kept in
 * SelectFriendIndexList, reported through the register and unregister delegates, and followed by
 * parentScript.SetTeamWork. Dragging the ScrollRect past either end changes page after a short
 * wait, and isUpdating blocks repeat requests until the rows are rebuilt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;

public class EventStorySubPageFriend : UIBaseState
{
    public enum FriendTab
    {
        AVAILABLE,
        COOLDOWN
    }

    public delegate void OnRegisterAvatar(User friend, int position);
    private OnRegisterAvatar onRegisterCallback;
    public delegate void UnRegiserAvatar(int position);
    private UnRegiserAvatar onUnRegisterCallback;
    /// <summary>
    /// Each slot holds a user_seq or null. Its index is the position passed to the register and
    /// unregister callbacks.
    /// </summary>
    public List<long?>   SelectFriendIndexList = new List<long?>(new long?[2]);   // two helper slots, empty (never made; the engine keeps no nullable list)
    private FriendTab currentFriendList;
    public Image[] imgTabs;
    public Button[] btnTabs;
    public Text[] txtTabs;
    public MainUIEventStoryReady parentPage;

    public ItemEventStoryFriend[] listItem;
    public GameObject emptyContainer;

    public GameObject[] objDetailSkills;
    public Text[] txtSkillName;
    public Text[] txtSkillStat;

    /// <summary>
    /// Only ever set to 10, when a row is hidden during a refresh.
    /// </summary>
    public int totalFriendsAmount;

    public Transform transDetail;
    public RectTransform trViewport;
    public RectTransform trScrollbar;

    public MainUIEventStoryReady parentScript;
    public ScrollRect scrollRect;
    /// <summary>
    /// Page numbers start at 1. maxPage is 0 when the current tab has no entries.
    /// </summary>
    private int currentPage;
    private int maxPage;
    private bool isUpdating;

    private Transform detailParents;
    /// <summary>
    /// Holds -1 while no detail panel is shown.
    /// </summary>
    private long detailFriendSeq;

    /// <summary>
    /// Holds only the rows filled on the current page, in display order. Selection labels and
    /// detail flags are applied to these rows alone.
    /// </summary>
    private List<ItemEventStoryFriend> friends = new List<ItemEventStoryFriend>();
    public List<EstoryFriend> friendList;
    /// <summary>
    /// Both arrays are indexed by the FriendTab value: AVAILABLE uses the first entry and COOLDOWN
    /// the second, for the viewport and scrollbar sizes.
    /// </summary>
    private readonly Vector2[] vecView = {new Vector2(0, 580), new Vector2(0, 502)};
    private readonly Vector2[] VecBar  = {new Vector2(-12, 0), new Vector2(11, 0)};
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetRegisterAvatarListenner(OnRegisterAvatar callback)
    {
        onRegisterCallback = callback;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetUnRegisterAvatarListenner(UnRegiserAvatar callback)
    {
        onUnRegisterCallback = callback;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public EstoryFriend GetEstoryFriend(long pUserSeq)
    {
        // Linear search that returns the first entry with a matching user_seq, or null if none
        // matches.
        for (int i = 0 ; i < friendList.Count ; i++)
            if (friendList[i].user_seq == pUserSeq)
                return friendList[i];
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnEnter()
    {
        gameObject.SetActive (true);
        // Only wires up the tabs and scrolling here. The rows stay empty until UpdateFriendsSlot
        // supplies a list.
        SetInteration ();
        DeactiveDetailInfo ();
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnLeave()
    {
        // Passing true also empties both selection slots, so picks do not survive leaving the
        // page.
        ClearFriend (true);
        gameObject.SetActive (false);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetInteration()
    {
        for (int i = 0; i < btnTabs.Length; i++)
        {
            btnTabs[i].onClick.RemoveAllListeners();
            // Copying the index into a local gives each lambda its own tab value. Capturing the
            // loop variable i directly would hand every button the final value of i.
            FriendTab tab = (FriendTab) i;
            btnTabs[i].onClick.AddListener(() => { UpdateTab(tab); });
        }

        // Removing before adding keeps repeated OnEnter calls from stacking duplicate listeners.
        scrollRect.onValueChanged.RemoveListener(ScrollValueListener);
        scrollRect.onValueChanged.AddListener(ScrollValueListener);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ScrollValueListener(Vector2 pValue)
    {
        if (isUpdating)
        {
            return;
        }
        
        // A y above 1 or below 0 only happens while the content is dragged past its top or bottom
        // edge. The top edge goes to the previous page and the bottom edge to the next.
        if (pValue.y > 1f && currentPage > 1)
        {
            StartCoroutine(WaitForUpdate(true));
        }
        else if (pValue.y < 0f && currentPage < maxPage)
        {
            StartCoroutine(WaitForUpdate(false));
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private IEnumerator WaitForUpdate(bool IsUp)
    {
        // Stays true until UpdateFriendsTab finishes, so further overscroll events during the wait
        // are ignored.
        isUpdating = true;
        UISceneController.Instance.CompueteLoader(true);
        yield return WaitSecond.Get(0.5f);
        UISceneController.Instance.CompueteLoader(false);
        UpdateList(IsUp);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateList(bool IsUp)
    {
        if (IsUp)
        {
            currentPage = currentPage <= 1 ? 1 : currentPage - 1;
            UpdateFriendsTab(currentFriendList);

            // After stepping back a page the view jumps to the bottom, so the list reads on from
            // where the previous page ended. Moving forward jumps to the top instead.
            scrollRect.normalizedPosition = new Vector2(0, 0);

            return;
        }

        currentPage = currentPage >= maxPage ? maxPage : currentPage + 1;
        UpdateFriendsTab(currentFriendList);

        scrollRect.normalizedPosition = new Vector2(0, 1);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateTab(FriendTab pTab, bool pIsForce = false)
    {
        // Pressing the tab that is already shown does nothing unless pIsForce is set.
        // UpdateFriendsSlot and ResetCoolTime use pIsForce to rebuild in place.
        if (currentFriendList == pTab && !pIsForce)
        {
            return;
        }

        trViewport.sizeDelta = vecView[(int)pTab];
        trScrollbar.sizeDelta = VecBar[(int) pTab];

        // Every tab switch starts again at page 1, scrolled to the top.
        currentPage = 1;
        scrollRect.normalizedPosition = new Vector2(0, 1);

        UpdateFriendsTab(pTab);
        UpdateTabStatus ();
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateTabStatus()
    {
        int current = (int) currentFriendList;
        parentPage.ShowCooldownPanel(currentFriendList == FriendTab.COOLDOWN);
        for (int i = 0; i < imgTabs.Length; i++)
        {
            bool isTarget = current == i;
            imgTabs[i].color = isTarget ? Color.white : Color.gray;
            txtTabs[i].color = isTarget ? Color.white : Color.gray;
            if (!isTarget) 
            {
                // Unselected tab images are moved to the front of the sibling order, so they draw
                // behind the selected tab.
                imgTabs[i].transform.SetAsFirstSibling ();
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateFriendsSlot(List<EstoryFriend> pResult)
    {
        // Updates are ignored while the page is hidden. The list passed in is then not stored
        // either.
        if (!gameObject.activeSelf)
        {
            return;
        }

        friendList = pResult;
        UpdateTab (FriendTab.AVAILABLE, true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateFriendsTab(FriendTab pTab)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        currentFriendList = pTab;
        // Passing false keeps the current picks, so selections survive paging and tab changes.
        ClearFriend(false);

        float yPos = 0;
        List<EstoryFriend> listOrdered = new List<EstoryFriend>();
        List<EstoryFriend> listCurrent = new List<EstoryFriend>();

        if (pTab == FriendTab.AVAILABLE) 
        {
            for (int i = 0; i < friendList.Count; i++)
            {
                if (friendList[i].estory_hire_sec == 0)
                {
                    listOrdered.Add(friendList[i]);
                }
            }

            // Pages are counted in tens. For example, 23 entries give (22 / 10) + 1 = 3 pages.
            maxPage = listOrdered.Count != 0 ? ((listOrdered.Count - 1) / 10) + 1 : 0;

            if (listOrdered.Count > 0) 
            {
                // Takes one page slice. With 10 rows and 23 entries, page 3 starts at index 20 and
                // takes 23 % 10 = 3 entries. Earlier pages, and a last page that divides evenly,
                // take a full listItem.Length.
                listCurrent = listOrdered.GetRange ((currentPage - 1) * listItem.Length, currentPage != maxPage || listOrdered.Count % listItem.Length == 0 ? listItem.Length : listOrdered.Count % listItem.Length);
            }
            yPos = -4.5f;
        }
        else
        {
            for (int i = 0; i < friendList.Count; i++)
            {
                if (friendList[i].estory_hire_sec != 0)
                {
                    listOrdered.Add(friendList[i]);
                }
            }

            maxPage = listOrdered.Count != 0 ? ((listOrdered.Count - 1) / 10) + 1 : 0;

            if (listOrdered.Count > 0) 
            {
                listCurrent = listOrdered.GetRange ((currentPage - 1) * listItem.Length, currentPage != maxPage || listOrdered.Count % listItem.Length == 0 ? listItem.Length : listOrdered.Count % listItem.Length);
            }
            // Only the cooldown tab reports its entry count to the parent's reset button.
            parentScript.SetResetButton(listOrdered.Count);
            yPos = -3.3f;
        }

        for (int i = 0; i < listItem.Length; i++)
        {
            // Rows past the slice are hidden and left out of friends.
            if (listCurrent.Count > i)
            {
                ItemEventStoryFriend item = listItem[i];
                listItem[i].SetHide(false);
                item.OnUpdate(listCurrent [i].isFriend, listCurrent[i].user_seq, listCurrent[i].estory_hire_sec, OnCallbackSelect, OnCallbackDetail);
                item.UpdateFriends(listCurrent[i]);
                // The nickname offset differs per tab: -4.5 for available and -3.3 for cooldown.
                item.gradationNickName.SetViewPos(2.8f, yPos);
                friends.Add(item);
            }
            else
            {
                listItem[i].SetHide(true);
                totalFriendsAmount = 10;
            }
        }
        UpdateGrid(listCurrent.Count);
        // The select buttons are hidden on the cooldown tab.
        SetItems(currentFriendList == FriendTab.COOLDOWN);
        isUpdating = false;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetCrownAutoSelectNpc()
    {
        List<EstoryFriend> listResult = new List<EstoryFriend> ();
        bool[] listCheckYet = new bool[SelectFriendIndexList.Count];

        for (int i = 0 ; i < SelectFriendIndexList.Count ; i++)
        {
            EstoryFriend friend = friendList [friendList.Count - 1 - i];
            int pos = -1;
            for (int j = 0 ; j < SelectFriendIndexList.Count ; j++)
            {
                if (SelectFriendIndexList [j] == null || !SelectFriendIndexList [j].Value.Equals (friend.user_seq))
                {
                    continue;
                }
                pos = j;
                break;
            }
            if (pos < 0)
            {
                listResult.Add (friend);
                continue;
            }
            listCheckYet [pos] = true;
        }

        // When no candidate was already picked, each slot's current value is passed to
        // OnCallbackSelect, which toggles it off. Each candidate is then selected into the freed
        // slots.
        if (listResult.Count == SelectFriendIndexList.Count)
        {
            SelectFriendIndexList.ListEvent (friend_seq => OnCallbackSelect (friend_seq.Value));
            for (int i = 0 ; i < listResult.Count ; i++)
            {
                OnCallbackSelectInfo (listResult [i]);
            }
            return;
        }

        // Otherwise, for each unpicked candidate, every slot not yet settled is toggled off and
        // the candidate is selected into it. The slot is then marked settled.
        for (int k = 0 ; k < listResult.Count ; k++)
        {
            for (int i = 0 ; i < SelectFriendIndexList.Count ; i++)
            {
                if (listCheckYet[i])
                {
                    continue;
                }
                long? friend_seq = SelectFriendIndexList [i];
                OnCallbackSelect (friend_seq.Value);
                OnCallbackSelectInfo (listResult [k]);
                listCheckYet [i] = true;
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ClearFriend(bool pClearSelect = true)
    {
        // Runs before friends.Clear so that the rows still listed get their detail flag turned
        // off.
        DeactiveDetailInfo();
        friends.Clear();

        if (pClearSelect)
        {
            // Nulls both slots directly and does not call the unregister callback.
            SelectFriendIndexList [0] = SelectFriendIndexList [1] = null;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateGrid(int amount = 0)
    {
        emptyContainer.SetActive(amount == 0);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void DeactiveDetailInfo()
    {
        detailFriendSeq = -1;
        // Moves the detail panel back under this object and hides it, so it is not left inside a
        // row that gets reused.
        detailParents = this.transform;
        transDetail.gameObject.SetActive(false);
        transDetail.SetParent(detailParents);

        for (int i = 0; i < friends.Count; i++)
        {
            friends[i].OnDetailInfo(false);
        }   
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
	void OnCallbackSelect(long pFriendSeq)
	{
        EstoryFriend friendInfo = GetEstoryFriend (pFriendSeq);
        OnCallbackSelectInfo (friendInfo);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
	void OnCallbackSelectInfo(EstoryFriend friendInfo)
	{
        bool listinContainsFriend = SelectFriendIndexList.Contains (friendInfo.user_seq);
        if (listinContainsFriend)
        {
            if (onUnRegisterCallback != null && listinContainsFriend)
            {
                int removeIndex = SelectFriendIndexList.IndexOf(friendInfo.user_seq);
                // Nulling the slot rather than removing it keeps the other pick at its index.
                SelectFriendIndexList [removeIndex] = null;
                onUnRegisterCallback (removeIndex);
                SetItems();
                parentScript.SetTeamWork ();
            }
            return;
        }

        int nullElement = SelectFriendIndexList.IndexOf (null);
        if (nullElement < 0)
            return;
        SelectFriendIndexList [nullElement] = friendInfo.user_seq;
        SetItems();
        onRegisterCallback (friendInfo, nullElement);
        parentScript.SetTeamWork ();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void InitHelper()
    {
        // Runs only when both slots are empty. It then fills slot 0 and slot 1, in that order,
        // from the first two rows shown.
        long? first = SelectFriendIndexList [0];
        if (first.HasValue || SelectFriendIndexList [1].HasValue) 
        {
            return;
        }

        EstoryFriend helper = GetEstoryFriend (friends [0].SeqFriend);
        int index = SelectFriendIndexList.IndexOf (null);
        SelectFriendIndexList [index] = helper.user_seq;
        onRegisterCallback ( helper, index);
        helper = GetEstoryFriend (friends [1].SeqFriend);
        index = SelectFriendIndexList.IndexOf (null);
        SelectFriendIndexList [index] = helper.user_seq;
        onRegisterCallback (helper, index);
        SetItems();
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetItems(bool pIsCooldown = false)
    {
        string txt = GameLib.NetTable.GetUITxt("eventstory_team_choice");
        string txt2 = GameLib.NetTable.GetUITxt("fam_lift");
        for (int i = 0; i < friends.Count; i++)
        {
            friends[i].ShowSelectButton(!pIsCooldown);

            // Rows held in either slot get the "fam_lift" text with the flag true. All other rows
            // get "eventstory_team_choice" with the flag false.
            if (friends[i].SeqFriend.Equals(SelectFriendIndexList [0]))
            {
                friends[i].SetBtnText(txt2, true);
            }
            else if (friends[i].SeqFriend.Equals(SelectFriendIndexList [1]))
            {
                friends[i].SetBtnText(txt2, true);
            }
            else
            {
                friends[i].SetBtnText(txt, false);
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnCallbackDetail(long pFriendSeq, Transform pParents)
	{
        EstoryFriend friendInfo = GetEstoryFriend(pFriendSeq);
        if (gameObject.activeSelf && friendInfo != null) 
        {
            detailParents = pParents;
            SetDetailInfo(friendInfo);
            return;   
        }

        DeactiveDetailInfo();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetDetailInfo(EstoryFriend pDetailInfo)
    {
        if (pDetailInfo == null) 
        {
            DeactiveDetailInfo();
            return;
        }

        // Keeps the previously shown seq, so a second tap on the same friend can be detected
        // below.
        long detailSeqCheck = detailFriendSeq;
        detailFriendSeq = pDetailInfo.user_seq;

        Dictionary<string, float> dicSkills =
            UIHelper.GetFullIncDic(pDetailInfo.GetGradeParam, pDetailInfo.lss, CrownHelper.CrownType.s);

        for (int i = 0; i < objDetailSkills.Length; i++)
        {
            // Takes entries by position in the dictionary's enumeration order, one per
            // objDetailSkills entry.
            var skill = dicSkills.ElementAt(i);
            objDetailSkills[i].gameObject.SetActive(true);

            txtSkillName [i].text = GameLib.NetTable.GetUITxt (skill.Key);
            // Only the first entry can carry the NPC buff. When npc_buf is positive it uses a
            // format that also shows npc_buf, with font size 16 instead of 18.
            bool isNpcBuff = i == 0 && pDetailInfo.npc_buf > 0;
            if (!isNpcBuff) 
            {
                txtSkillStat [i].text = string.Format (GameLib.NetTable.GetUITxt ("story_play_score"), skill.Value);
            }
            else
            {
                txtSkillStat [i].text = string.Format (GameLib.NetTable.GetUITxt ("fam_npc_storyscore_buff"), skill.Value, pDetailInfo.npc_buf);
            }
            int fontsize = !isNpcBuff ? 18 : 16;
            txtSkillStat [i].fontSize = txtSkillName [i].fontSize = fontsize;    
        }

        for (int i = 0; i < friends.Count; i++)
        {
            long detailAndNotDelete = friends [i].SeqFriend;
            // Tapping the friend whose detail is already open closes the panel and returns.
            // Otherwise only the row matching the new seq is flagged.
            if (detailAndNotDelete == detailSeqCheck && detailSeqCheck == detailFriendSeq)
            {
                friends[i].OnDetailInfo(false);
                DeactiveDetailInfo();
                return;
            }
            else
            {
                friends[i].OnDetailInfo(detailAndNotDelete == detailFriendSeq);
            }
        }

        transDetail.SetParent(detailParents);
        // Resets scale and position after reparenting, so the panel sits at its new parent's
        // origin.
        transDetail.localScale = Vector3.one;
        transDetail.localPosition = Vector3.zero;
        transDetail.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        transDetail.gameObject.SetActive(true);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ResetCoolTime()
    {
        // Zeroes every hire time in the local list. The forced cooldown refresh then finds no
        // entries, shows the empty container and reports 0 to SetResetButton.
        for (int i = 0; i < friendList.Count; i++)
        {
            friendList [i].estory_hire_sec = 0L;
        }
        UpdateTab (FriendTab.COOLDOWN, true);
    }
}
