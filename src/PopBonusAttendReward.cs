/*
 * Shows attendance rewards for one attendance type and the progress of the current day, then
 * schedules a reminder push for the next day. Init sorts the type's table rows by day, picks
 * layout 0 for new users and 1 for every other type, fills the slots, resizes the layout and
 * replaces the pending push. The full-screen close button needs two taps: the first places the
 * check mark on today's slot, the second closes the popup. Leaving restores the chat window and
 * runs the completion callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

using GameLib;

public class PopBonusAttendReward : UIBasePopup {

    public delegate void OnCompleteCallBack();

    private OnCompleteCallBack onCompleteCallback;

    /// <summary>
    /// Each layout array below is indexed by the layout index chosen in Init: 0 for new_user, 1 for
    /// every other type.
    /// </summary>
    private readonly static Vector2[] ATTEND_SIZE = new Vector2[] { new Vector2(532f, 484f), new Vector2(771f, 402f) };
    private readonly static Vector2[] ATTEND_LINE_SIZE = new Vector2[] { new Vector2(495f, 3f), new Vector2(731f, 3f) };
    private readonly static Vector2[] ATTEND_BOTTOM_LINE_POS = new Vector2[] { new Vector2(0f, 64f), new Vector2(0f, 108f) };
    private readonly static Vector2[] ATTEND_REWARD_SIZE = new Vector2[] { new Vector2(462f, 390f), new Vector2(696f, 300f) };
    private readonly static Vector2[] ATTEND_REWARD_BOX_SIZE = new Vector2[] { new Vector2(146f, 109f), new Vector2(146f, 106f) };
    private readonly static Vector2[] ATTEND_REWARD_ITEM_SIZE = new Vector2[] { new Vector2(70f, 70f), new Vector2(84, 84) };

	//bonus
    public Text						txtTitle;
    public Text						txtDesc;

	public Button					btnClose;

    public Sprite                   sprBonusLastAttend;

    public GameObject[]				objLastItem;        //[0]: first type, [1]: seconds type

    public RectTransform[]			rectLine;

    public RectTransform			rectCheck;

	public RectTransform			rectReward;
    public GridLayoutGroup			groupReward;
    public List<AttendReward>		rewardList;     //[0~5]: default item, [6]: last item, [7~]: last item temp
    public AttendReward[]			lastReward;     //[0]: first type, [1]: seconds type

    private List<AttendParam>		paramList;      //attend_param

    private int						nowAttend;      //nowAttend has [1~max] range. but, index has [0, max-1].
    /// <summary>
    /// Set by the first close-button tap, so the next tap closes instead of replaying the check.
    /// </summary>
    private bool					bShowEft;
    /// <summary>
    /// Lets UpdateActiveCheckMark show the check mark only after ShowAnimation has run.
    /// </summary>
    private bool					bActiveAttendMark;

    public void SetOnCompleteCallback(OnCompleteCallBack callback)
    {
        onCompleteCallback = callback;
    }

    public override void OnEnter()
    {
        // Resets both flags and re-enables the check animation and particles, which
        // UpdateActiveCheckMark may have switched off on an earlier showing.
        bShowEft = false;
        SetInteraction();
        UISceneController.Instance.chatRefer.HideChatWindow();
        bActiveAttendMark = false;
        rectCheck.GetComponent<Animation>().enabled = true;
        rectCheck.GetComponentInChildren<ParticleSystem>(true).gameObject.SetActive(true);
        // Sizing the close button to the parent makes a tap anywhere on the screen count as a
        // close tap.
        btnClose.GetComponent<RectTransform>().sizeDelta = transform.parent.GetComponent<RectTransform>().sizeDelta;
        rectCheck.gameObject.SetActive(false);
    }
    public override void OnLeave()
    {
        UISceneController.Instance.chatRefer.ShowChatWindow(ChatRefer.WINDOW_TYPE.MAIN_SMALL, ChatWindowBase.AnchorAndPivot.LeftBottom, Vector2.zero, new Vector2(426, 181));
        if (onCompleteCallback != null)
        {
            onCompleteCallback();
        }
        base.OnLeave();
    }

    public void Init(int pType, int pAttend)
    {
        nowAttend = pAttend;
        paramList = NetTable.GetAttendParamList(pType);
        //Sorts paramList by days (ascending) order. Added because can't guarantee order with database
        paramList.Sort((x, y) => x.days.CompareTo(y.days));
        UIHelper.AttendType	type = (UIHelper.AttendType)pType;
        // For example, new_user gives 0, and any other type gives 1.
        int	typeIdx = (type == UIHelper.AttendType.new_user) ? 0 : 1;
        // The order matters: UpdateRewardList appends the last slot, which UpdateRectTransform
        // skips when resizing and RegisterAlarm counts.
        UpdateRewardContent(type, typeIdx);
        UpdateRewardList(typeIdx);
        UpdateRectTransform(typeIdx);
        RegisterAlarm(pType, pAttend);
    }

    private void SetInteraction()
    {
        // Clearing the listeners first keeps repeated entries from stacking handlers.
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(() =>
            {
                // A day outside 1 to the table size has no slot to mark, so one tap closes.
                if (nowAttend >= 1 && nowAttend <= paramList.Count)
                {
                    if(!bShowEft && nowAttend <= rewardList.Count)
                    {
                        ShowAnimation();
                    }
                    else
                    {
                        SingletonWithMono<PopupManager>.Instance.ClosePopup();
                    }
                }
                else
                {
                    SingletonWithMono<PopupManager>.Instance.ClosePopup();
                }
        });
    }

    private void UpdateRewardList(int pIdx)
    {
        // Cuts the list back to the six default slots before the type's last slot is appended,
        // giving seven entries.
        if(rewardList.Count > 6)
        {
            rewardList.RemoveRange(6, rewardList.Count - 6); //remove temp default RewardItem
        }
        rewardList.Add(lastReward[pIdx]); //add last type RewardItem
        for(int i = 0; i < rewardList.Count; i++)
        {
            // This is true when the table has no row for slot i.
            bool	bInclude = (paramList.Count - 1) < i;
            if(i == rewardList.Count - 1)
            {
                // The last slot toggles its parent, not itself, so its whole frame hides when the
                // table is shorter than seven rows.
                rewardList[i].transform.parent.gameObject.SetActive(!bInclude);
            }
            if(!bInclude && i < rewardList.Count - 1)
            {
                rewardList[i].gameObject.SetActive(true);
                // Days before nowAttend count as obtained, and slot nowAttend-1 is today. With
                // nowAttend 3, slots 0 to 2 are obtained and slot 2 is today.
                rewardList[i].UpdateItemInfo(paramList[i], nowAttend > i, ((nowAttend - 1) == i), UpdateActiveCheckMark, null, null);
            }
            else if(!bInclude)
            {
                // The last slot gets the special sprite only when its row's attend_type is 3.
                rewardList[i].UpdateItemInfo(paramList[i], nowAttend > i, ((nowAttend - 1) == i), UpdateActiveCheckMark, null, paramList[i].attend_type == 3 ? sprBonusLastAttend : null);
            }
            else if(i < rewardList.Count - 1)
            {
                // With 5 table rows, default slot 5 hides here and slot 6 hides through its
                // parent.
                rewardList[i].gameObject.SetActive(false);
            }
        }
    }

    private void UpdateActiveCheckMark(bool pActiveObtatin)
    {
        // When an item reports false after the animation, the mark stays visible but its animation
        // and particles stop. In every other case the mark is hidden.
        if(!pActiveObtatin && bActiveAttendMark)
        {
            rectCheck.GetComponent<Animation>().enabled = false;
            rectCheck.GetComponentInChildren<ParticleSystem>(true).gameObject.SetActive(false);
        }
        rectCheck.gameObject.SetActive(!pActiveObtatin && bActiveAttendMark);
    }

    private void UpdateRewardContent(UIHelper.AttendType pType, int pIdx)
    {
        txtTitle.text = (pType == UIHelper.AttendType.new_user) ? NetTable.GetUITxt("attend_return") : NetTable.GetUITxt("comeback_ruby");
        txtDesc.text = (pType == UIHelper.AttendType.new_user) ? NetTable.GetUITxt("attendance_notice4") : NetTable.GetUITxt("comeback_touch");
        for(int i = 0; i < objLastItem.Length; i++)
        {
            objLastItem[i].SetActive(i == pIdx);
        }
    }

    private void UpdateRectTransform(int pIdx)
    {
        for(int i = 0; i < rectLine.Length; i++)
        {
            rectLine[i].sizeDelta = ATTEND_LINE_SIZE[pIdx];
        }
        // Only rectLine[1] is moved, so rectLine needs at least two entries.
        rectLine[1].anchoredPosition = ATTEND_BOTTOM_LINE_POS[pIdx];
        GetComponent<RectTransform>().sizeDelta = ATTEND_SIZE[pIdx];
        rectReward.sizeDelta = ATTEND_REWARD_SIZE[pIdx];
        groupReward.cellSize = ATTEND_REWARD_BOX_SIZE[pIdx];
        // Count-1 skips the appended last slot, which keeps its own item size.
        for(int i = 0; i < rewardList.Count - 1; i++)
        {
            rewardList[i].UpdateItemSize(ATTEND_REWARD_ITEM_SIZE[pIdx]);
        }
    }

    private void ShowAnimation()
    {
        int idx = nowAttend - 1;
        // Moves the mark to today's slot, so nowAttend must be at least 1, which the click handler
        // checks.
        rectCheck.position = rewardList[idx].objCheck.transform.position;
        rectCheck.anchoredPosition3D += Vector3.back;
        rectCheck.gameObject.SetActive(true);
        bShowEft = true;
        bActiveAttendMark = true;
    }

    private void RegisterAlarm(int pType, int pAttend) //푸시알림
    {
        // The last reward day is the smaller of the table size and the list size after
        // UpdateRewardList appended the last-item slot, so Init must run that first.
        int	lastAttend = Math.Min(rewardList.Count, paramList.Count);
        // Removes any earlier reminder, so at most one reminder with this key remains.
        NetManager.localPushes.RemoveAll(x => x.key.Equals("BonusAttendPush"));
        if(pAttend != lastAttend)
        {
            // Targets the next day. With pAttend 3 and lastAttend 7, i is 4, the reward comes from
            // rewardList[3], and the key ends in 1. With pAttend 6, i is 7 and the key ends in 2.
            int	i = pAttend + 1;
            RewardData	reward = rewardList[i - 1].rewardBase.rewardData;
            string	key = string.Format("push_key_{0}_{1}", pType, (i == lastAttend) ? 2 : 1);
            // The message is sent again 24, 72 and 168 hours after the current server time.
            NetData.LocalPush	localPush = new NetData.LocalPush { key = "BonusAttendPush",
                message = string.Format(NetTable.GetUITxt(key), paramList[i - 1].reward_qty, reward.strRewardName), time = NetManager.ServerTime, AddHourTimeList = new List<int> { 24, 72, 168 } };
            NetManager.localPushes.Add(localPush);
        }
    }
}
