/*
 * Runs a friends screen with two tab panels, picked from elements by the Tab value. It shows a
 * loader while the chosen panel initializes, highlights the selected tab button and toggles a
 * new-friend badge. OnEnter turns multitouch off, wires the buttons and forces the GameFriend tab,
 * and OnLeave turns multitouch back on. Each tab switch goes through the UpdateTab coroutine. It
 * leaves the old panel, enters the new one with OnDetail as its callback, waits for its isInit
 * flag, then refreshes the sprites and badge.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using GameLib;
using static GameLib.NetData;

public class MainUIFriends : UIBaseState
{
    public delegate void OnDetailListener(Friend pFriend);
    public delegate void OnRequestListener(bool isReq, long userSeq, string fNickname);

    public enum Tab
    {
        GameFriend,
        FriendFind
    }

    private Tab nowTab = Tab.GameFriend;

    public Sprite sprSelect;
    public Sprite sprDeselect;
    public Button[] btnTabs;
    public Button btnInvite;
    public GameObject objNewRecv;    //new 배지
    public BaseElementFriends[] elements;

    #region 기본

    protected override void OnDisable()
    {
        StopCoroutine("UpdateTab");
    }

    public override void OnEnter()
    {
        //버튼 사용 잠금
        Input.multiTouchEnabled = false;

        gameObject.SetActive(true);

        //기본 상태 세팅
        SetInteraction();
        // Forced because nowTab already starts as GameFriend, so an unforced call would exit at
        // once and leave the panel unentered.
        UpdateTabEnforce(Tab.GameFriend);
    }

    public override void OnLeave()
    {
        //버튼 사용 잠금 해제
        Input.multiTouchEnabled = true;

        gameObject.SetActive(false);
    }

    #endregion

    #region 버튼 인터렉션

    private void SetInteraction()
    {
        //탭별 인터렉션 설정
        for (int i = 0; i < btnTabs.Length; ++i)
        {
            // Copies the loop index so each lambda keeps its own tab. Button order must match the
            // Tab enum: index 0 is GameFriend and index 1 is FriendFind.
            Tab captured = (Tab)i;
            // Clearing first keeps repeated OnEnter calls from stacking duplicate click handlers.
            btnTabs[i].onClick.RemoveAllListeners();
            btnTabs[i].onClick.AddListener(() =>
            {
                StartCoroutine(UpdateTab(captured));
            });
        }

        //초대하기 버튼
        btnInvite.onClick.RemoveAllListeners();
        btnInvite.onClick.AddListener(() => {
            NPluginController.Instance.InviteFriends();
        });
    }

    #endregion

    #region 탭 표시

    /// <summary>
    /// 강제 표시 팝업
    /// </summary>
    /// <param name="pTab"></param>
    public void UpdateTabEnforce(Tab pTab)
    {
        StartCoroutine(UpdateTab(pTab, true));
    }

    /// <summary>
    /// 팝업 갱신
    /// </summary>
    /// <param name="pTab"></param>
    /// <param name="pEnforce"></param>
    private IEnumerator UpdateTab(Tab pTab, bool pEnforce = false)
    {
        // Clicking the tab that is already active does nothing unless pEnforce is set.
        if (nowTab == pTab && !pEnforce)
        {
            yield break;
        }

        // The loader shown here is hidden only at the end, after the new panel reports it is
        // initialized.
        UISceneController.Instance.CompueteLoader(true, false);

        //이전 팝업 닫기
        int index = (int)nowTab;
        // The range check skips panel calls when elements has fewer entries than the enum.
        if (index >= 0 && index < elements.Length)
        {
            elements[index].OnLeave();
        }

        //팝업 갱신
        nowTab = pTab;
        index = (int)nowTab;
        if (index >= 0 && index < elements.Length)
        {
            elements[index].SetCallback(OnDetail);
            elements[index].OnEnter();

            // Polls once per frame until the panel sets isInit, so the sprite and badge updates
            // below wait for panel setup.
            while (elements[index].isInit == false)
            {
                yield return WaitSecond.EndOfFrame;
            }
        }

        //상태값 설정
        UpdateTabSprite();
        UpdateNewBadge();
        UISceneController.Instance.CompueteLoader(false, false);
    }

    #endregion

    #region 탭 표시

    private void UpdateTabSprite()
    {
        for (int i = 0; i < btnTabs.Length; ++i)
        {
            // For example, with nowTab FriendFind, button 1 gets sprSelect and button 0 gets
            // sprDeselect.
            btnTabs[i].GetComponent<Image>().sprite = (nowTab == (Tab)i) ? sprSelect : sprDeselect;
        }
    }

    #endregion

    #region 배지

    public void UpdateNewBadge()
    {
        // When checkNew is null, the badge keeps its current state.
        if (NetManager.checkNew != null)
        {
            objNewRecv.SetActive(NetManager.checkNew.friend > 0);
        }
    }

    #endregion

    #region 리스트 상세 열기

    /// <summary>
    /// 피어 상세 열기
    /// </summary>
    /// <param name="pFriends"></param>
    private void OnDetail(Friend pFriends)
    {
        // The Friend passed from a panel is assigned as a User for the detail popup.
        User detailUser = pFriends;
        PopPeerDetail popDetail = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopPeerDetail>();
        popDetail.Ready(detailUser, PopPeerDetail.From.NORMAL_PAGE, false);
    }

    #endregion

    #region 에러 메시지

    /// <summary>
    /// Looks up the alert text by the error code's enum name.
    /// </summary>
    private void ShowErrCode(NetManager.ErrorCode errCode)
    {
        AlertBox.AlertParam param = new AlertBox.AlertParam(
            AlertBox.AlertType.CONFIRM,
            new Vector2(700, 400),
            NetTable.GetSystemTxt(errCode.ToString()),
            32,
            "message_btn_confirm",
            "message_btn_cancel",
            "",
            "");

        UISceneController.Instance.AlertBox(param, null);
    }

    /// <summary>
    /// Shows a confirm alert with the shared coming-soon UI text.
    /// </summary>
    private void ShowCommingSoon()
    {
        AlertBox.AlertParam param = new AlertBox.AlertParam(
            AlertBox.AlertType.CONFIRM,
            new Vector2(700, 400),
            NetTable.GetUITxt("common_comingsoon"),
            32,
            "message_btn_confirm",
            "message_btn_cancel",
            "",
            "");

        UISceneController.Instance.AlertBox(param, null);
    }

    #endregion
}
