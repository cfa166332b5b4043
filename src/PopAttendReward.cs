/*
 * Shows the attendance reward popup with two rows: a regular reward row chosen by the server's
 * attend type, and a daily row that always uses the EVERY list. OnEnter resets the check marks,
 * shows each row's group only when its attendance flag is "y", fills both rows through InitData
 * and hides the chat window. If both flags are "y", the first close click plays the stamp effect
 * through ShowAnimation and a second click closes. OnLeave sets both flags to "n", refreshes
 * badges, restores the chat window and runs the completion callback once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;


public class PopAttendReward : UIBasePopup
{
    /// <summary>
    /// The server's attend_type is cast to this enum and passed back as an int to
    /// GetAttendParamList; RETURN picks the second title text and every other value picks the
    /// first.
    /// </summary>
    public enum AttendType {
        RETURN = 0,
        COMMON_ATTEND1 = 1,
        EVERY = 4,
        COMMON_ATTEND2 = 5,
    }

    public delegate void OnCompleteCallBack();
    private OnCompleteCallBack onCompleteCallback = null;

    ////설정 할 이미지
    public Sprite[] sprVip;

    /// <summary>
    /// A reward parameter whose vip equals this value gets no VIP sprite; any other vip n uses
    /// sprVip[n - 1], so vip 1 maps to sprVip[0].
    /// </summary>
    private readonly int NOT_VIP_BONUS = 99;

    public GameObject[] checkParents;        // [0] : 7일 [1] : 매일
    public Transform[] transRewardItem;

    /// <summary>
    /// Entry 0 marks the regular row and every later entry marks the daily row, as ShowAnimation
    /// places them.
    /// </summary>
    public RectTransform[] checkRect;
    public Text txtTitle;
    public Button btnClose;
    
    public List<AttendReward> rewardList;
    public List<AttendReward> everyRewardList;
    private List<AttendParam> paramList;
    private List<AttendParam> everyParamList;

    /// <summary>
    /// True once ShowAnimation has run in this opening; OnEnter resets it so the close button can
    /// play the stamp again.
    /// </summary>
    private bool bShowEft;
    /// <summary>
    /// As long as checkRect; allocated in OnEnter.
    /// </summary>
    private bool[] bActiveAttendMarks;

    public void SetOnCompleteCallback(OnCompleteCallBack callback)
    {
        onCompleteCallback = callback;
    }

    public override void OnEnter()
    {
        bShowEft = false;
        // Animation and particles are switched back on because UpdateActiveCheckMark may have
        // turned them off during an earlier opening.
        bActiveAttendMarks = new bool[checkRect.Length];

        for( int i = 0; i < checkRect.Length; ++i )
        {
            checkRect[i].gameObject.SetActive(false);
            bActiveAttendMarks[i] = false;
            checkRect[i].GetComponent< Animation >().enabled = true;
            checkRect[i].GetComponentInChildren< ParticleSystem >(true).gameObject.SetActive(true);
        }

        // Index 0 follows the regular attendance flag and every other index follows the daily
        // flag; InitData also reads these active states to pick today's item.
        for (int i = 0; i < checkParents.Length; i++)
        {
            if (i == 0)
                checkParents[i].SetActive(NetManager.attendHistory.this_time.Equals("y"));
            else
                checkParents[i].SetActive(NetManager.attendHistory.cont_att_this_time.Equals("y"));
        }

        InitData();
        UISceneController.Instance.chatRefer.HideChatWindow();
    }

    public override void OnLeave()
    {
        // With both flags at "n", a later opening shows no group, highlights no item, and the
        // close button closes at once.
        NetManager.attendHistory.this_time = "n";
        NetManager.attendHistory.cont_att_this_time = "n";

        CustomEventManager.DispatchEvent(CustomEvt.UPDATE_BADGE_OBJECT);

        // 작품 상세 ChatObject 가 present 되어있어도 present 하지 않는다.
        // (가려지는 문제.. PopUp이 더 위에 있으니)
        // 닫힐때 다시 present 해준다.
        UISceneController.Instance.chatRefer.ShowChatWindow(ChatRefer.WINDOW_TYPE.MAIN_SMALL, ChatWindowBase.AnchorAndPivot.LeftBottom,
            new Vector2(0f, 0), new Vector2(426, 181));
		
        // The callback is cleared after it runs, so a later close without a new registration calls
        // nothing.
        if (onCompleteCallback != null)
        {
            onCompleteCallback();
            onCompleteCallback = null;
        }

        base.OnLeave();
    }

    /// <summary>
    /// 출석 보상 데이터 초기화
    /// </summary>
    void InitData()
    {
        AttendType attendType = (AttendType)NetManager.attendHistory.attend_type;

        paramList = NetTable.GetAttendParamList((int)attendType);

        // Item i is marked obtained when cnt > i, and as today's item when the regular group is
        // shown and i == cnt - 1; for example, cnt 3 marks items 0 to 2 obtained and item 2 as
        // today's.
        int cnt = NetManager.attendHistory.attend;

        string str_title = "";
        switch ((attendType))
        {
            case (AttendType.RETURN):
                str_title = NetTable.GetUITxt("attendance_notice2");
                break;

            default:
                str_title = NetTable.GetUITxt("attendance_notice1");
                break;
        }
        txtTitle.text = str_title;

        // paramList is indexed by rewardList position, so it must hold at least rewardList.Count
        // entries; everyParamList below has the same rule.
        for (int i = 0; i < rewardList.Count; i++)
        {
            int vip = paramList[i].vip;
            Sprite spr = null;
            if ( NOT_VIP_BONUS != vip )
            {
                spr = sprVip[ vip - 1 ];
            }


            rewardList[i].UpdateItemInfo( 
                paramList[i], 
                (cnt > i), 
                (checkParents[0].activeSelf && (cnt - 1) == i), 
                UpdateActiveCheckMark,
                spr,
                null );
        }


        // Every
        everyParamList = NetTable.GetAttendParamList((int)AttendType.EVERY);
        int cnt_every = NetManager.attendHistory.cont_att_days;
        for (int i = 0; i < everyRewardList.Count; i++)
        {
            int vip = everyParamList[i].vip;
            Sprite spr = null;
            if ( NOT_VIP_BONUS != vip )
            {
                spr = sprVip[vip - 1];
            }

            everyRewardList[i].UpdateItemInfo( everyParamList[i],
                (cnt_every > i),
                (checkParents[1].activeSelf && (cnt_every - 1) == i),
                UpdateActiveCheckMark,
                spr,
                null);
        }


        // InitData runs on every OnEnter, so old listeners are removed before one is added.
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(() =>
        {
            if (bShowEft == false && (NetManager.attendHistory.this_time.Equals("y") && NetManager.attendHistory.cont_att_this_time.Equals("y")) )
            {
                ShowAnimation();
                return;
            }

            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        });
    }

    /// <summary>
    /// Each reward item gets this as a callback. False reveals the marks ShowAnimation switched on,
    /// with animation and particles off so they stay still; true hides every mark.
    /// </summary>
    void UpdateActiveCheckMark(bool pActiveObtatin)
    {
        for (int i = 0; i < checkRect.Length; i++)
        {
            if( false == pActiveObtatin && bActiveAttendMarks[ i ] )
            {
                checkRect[ i ].GetComponent< Animation >().enabled = false;
                checkRect[ i ].GetComponentInChildren< ParticleSystem >(true).gameObject.SetActive( false );
            }
            checkRect[i].gameObject.SetActive((false == pActiveObtatin) && bActiveAttendMarks[i]);
        }
    }

    void ShowAnimation()
    {
        bShowEft = true;

        // Each index is its day count minus one, which is the last attended day of that row.
        int iNormalCheckIdx = NetManager.attendHistory.attend - 1;
        int iEveryCheckIdx = NetManager.attendHistory.cont_att_days - 1;

        for( int i = 0; i < checkRect.Length; ++i )
        {
            checkRect[i].position = 0 == i
                ? rewardList[iNormalCheckIdx].objCheck.transform.position
                : everyRewardList[iEveryCheckIdx].objCheck.transform.position;

            Vector3 obtainTargetPos = checkRect[i].anchoredPosition3D;

            // After the world position is copied, the mark moves 41 right and 40 down in anchored
            // units, and z is set to -1.
            obtainTargetPos.x += 41f;
            obtainTargetPos.y -= 40f;
            obtainTargetPos.z = -1f;

            checkRect[i].anchoredPosition3D = obtainTargetPos;

            checkRect[i].gameObject.SetActive( true );
            bActiveAttendMarks[i] = true;
        }
    }
}
