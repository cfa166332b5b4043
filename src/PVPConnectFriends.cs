/*
 * Drives a side panel that lists users of one of two peer groups (friend or fam) and lets the user
 * request their details or a one-to-one play. OnEnter registers the button handlers and slides the
 * panel in. A list button asks the server for user sequence numbers, and InitGrid turns each into
 * a bare ConnectUserInfo entry for the grid. Details come in later through OnReceiveUserInfo and
 * OnReceiveUserPhoto, which update the matching entry in userList and redraw the grid, so they
 * only have an effect after a list has loaded. The two group refresh buttons also lock the refresh
 * toggle for three seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GameLib;
using static PVPLobby_NetHandler;

/// <summary>
/// 왼쪽 사이드의 친구 같이 춤출 사람을 확인하는 오브젝트
/// </summary>
public class PVPConnectFriends : UIBehaviour {
    public enum ConnectPeerFlag { friend = 0, fam }
    public delegate void OnRequestInfoCallback(long pUserSeq);
    public delegate void OnRequestPlayWithCallback(long pUserSeq);

    public Sprite sprEnable;
    public Sprite sprDisable;
    public PVPUILobby cachingLobby;
    public GameObject objFriendList;
    public GameObject objRefresh;

    public ExtendScrollPvpConnectPeer grid;
    public Button btnFriend;
    public Button btnClose;
    public Button btnRefresh;
    public Button btnRefreshFr;
    public Button btnRefreshFam;

    public Button btnDate;

    /// <summary>
    /// Stored before the request because InitGrid runs later, in the reply callback, and needs to
    /// know which group the returned list belongs to.
    /// </summary>
    private ConnectPeerFlag nowFlag = ConnectPeerFlag.friend;
    private List<ConnectUserInfo> userList = new List<ConnectUserInfo>();

    protected override void OnDisable() {
        // Stops a running lockout before its last step runs, so the refresh button can stay
        // disabled; the next OnEnter enables it again.
        StopCoroutine("PreventTimer");
    }

    /// <summary>
    /// 왼쪽에서 오른쪽으로 이동하는 트윈
    /// </summary>
    public void OnEnter() {
        btnRefresh.enabled = true;
        btnRefresh.GetComponent<Image>().sprite = sprEnable;

        SetInteraction();

        // Starts off-screen at x = -433 and the tween moves it to x = 10 at the same y, so the
        // panel slides in horizontally only.
        GetComponent<RectTransform>().anchoredPosition = new Vector2(-433.0f, 59.0f);
        gameObject.SetActive(true);

        // Cancels any tween still running on this object, so calling OnEnter again does not stack
        // two movements.
        LeanTween.cancel(gameObject);
        LeanTween.move(gameObject.GetComponent<RectTransform>(), new Vector3(10.0f, 59.0f), 0.5f).setDelay(0.2f).setEase(LeanTweenType.easeSpring);
    }
    /// <summary>
    /// 친구 목록을 닫고 위치를 초기화한 뒤 비활성화
    /// </summary>
    public void OnLeave() {
        objFriendList.SetActive(false);
        GetComponent<RectTransform>().anchoredPosition = new Vector2(-433.0f, 59.0f);
        gameObject.gameObject.SetActive(false);
    }


    /// <summary>
    /// 버튼 이벤트 리스너 등록
    /// </summary>
    private void SetInteraction() {
        // SetInteraction runs on every OnEnter, so each button's old handlers are removed first;
        // otherwise one click would fire the request once per earlier entry.
        btnFriend.onClick.RemoveAllListeners();
        btnFriend.onClick.AddListener(() => {
            RequestConnectUserList(ConnectPeerFlag.friend, false);
        });

        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(() => {
            objFriendList.SetActive(false);
        });

        btnRefresh.onClick.RemoveAllListeners();
        btnRefresh.onClick.AddListener(() => {
            objRefresh.SetActive(!objRefresh.activeInHierarchy);
        });

        btnRefreshFr.onClick.RemoveAllListeners();
        btnRefreshFr.onClick.AddListener(() => {
            RequestConnectUserList(ConnectPeerFlag.friend, true);
        });

        btnRefreshFam.onClick.RemoveAllListeners();
        btnRefreshFam.onClick.AddListener(() => {
            RequestConnectUserList(ConnectPeerFlag.fam, true);
        });

        // When NetManager.DisableDate is set, the date button is hidden and left with no handler.
        btnDate.gameObject.SetActive(!NetManager.DisableDate);
        if(!NetManager.DisableDate) {
            btnDate.ClearAndAddListener(() => {
                PopDateSpwan pop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopDateSpwan>();

                if(pop) {
                    pop.SetNetController(cachingLobby.pvpNet);
                }
            });
        } else {
            btnDate.onClick.RemoveAllListeners();
        }

        grid.SetReqInfoListener(OnReqUserInfo);
        grid.SetPlayWithListener(OnRequestPlayWith);
    }

    /// <summary>
    /// 친구 목록 리스트를 받아오는 요청
    /// </summary>
    private void RequestConnectUserList(ConnectPeerFlag pFlag, bool pPreventRefresh) {
        objRefresh.SetActive(false);
        nowFlag = pFlag;

        // The loader stays visible until the server replies, and both the success and the error
        // path hide it.
        UISceneController.Instance.TCPLoader(true);
        NetManager.RequestConnectPeer(pFlag.ToString(), (GameLib.NetManager.ErrorCode pErrCode, List<long> pResult) => {
            UISceneController.Instance.TCPLoader(false);

            if (pErrCode == NetManager.ErrorCode.SUCCESS) {
                FirebaseLogEvnet.Instance.FirebaseLogEvent("DANCING_HALL_FRIEND_BUTTON_TOUCH");
                InitGrid(pResult);
            } else {
                UISceneController.Instance.AlertBox(
                        new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400),
                        NetTable.GetSystemTxt(pErrCode.ToString()), 32,
                        "message_btn_confirm",
                        "message_btn_cancel", "", ""));
            }
        });

        // Only the two group refresh buttons pass true, and the lockout starts when the request is
        // sent, not when the reply arrives.
        if(pPreventRefresh) {
            StartCoroutine("PreventTimer");
        }
    }

    private IEnumerator PreventTimer() {
        // Disabling the Button component blocks clicks, and the sprite swap shows that state; both
        // revert after 3 seconds.
        btnRefresh.enabled = false;
        btnRefresh.GetComponent<Image>().sprite = sprDisable;

        yield return WaitSecond.Get(3f);

        btnRefresh.enabled = true;
        btnRefresh.GetComponent<Image>().sprite = sprEnable;
    }

    /// <summary>
    /// 친구 리스트 초기화
    /// </summary>
    private void InitGrid(List<long> pSeqList) {
        // Replaces the whole list, so entries and details from an earlier request are dropped.
        userList.Clear();
        for(int a = 0; a < pSeqList.Count; a++) {
            userList.Add(new ConnectUserInfo(pSeqList[a]));
        }

        objFriendList.SetActive(true);
        // The first argument is true only for the friend group and false for fam.
        grid.SetCondition(nowFlag == ConnectPeerFlag.friend, userList);
    }

    /// <summary>
    /// 유저의 정보를 요청 (wallet / photo만 따로 요청하기 때문에 목록 최초 진입엔 랭킹조회 전과 다르게 프사없음)
    /// </summary>
    public void OnReqUserInfo(long pUserSeq) {
        // Negative sequence numbers are ignored, and no request is sent for them.
        if(pUserSeq < 0) {
            return;
        }

        cachingLobby.pvpNet.RequestHideConnectUserInfo(pUserSeq);
    }

    /// <summary>
    /// 받은 유저 정보를 넘김
    /// </summary>
    public void OnReceiveUserInfo(ConnectUserInfo pUserInfo) {
        int index = -1;
        for(int a = 0; a < userList.Count; a++) {
            if(userList[a].userSeq == pUserInfo.userSeq) {
                index = a;
                break;
            }
        }

        // index stays -1 when no entry matches, for example a reply for a user who was in a list
        // since replaced, so the reply is dropped.
        if(index < 0 || index >= userList.Count) {
            return;
        }

        userList[index] = pUserInfo;

        // A photo is requested only when photo.use is "y"; the URL then arrives through
        // OnReceiveUserPhoto.
        if(userList[index].photo.use.Equals("y")) {
            cachingLobby.pvpNet.RequestUserPhoto(userList[index].userSeq);
        }

        grid.UpdateItems();
    }
    /// <summary>
    /// 유저의 프로필 사진 URL 받음
    /// </summary>
    public void OnReceiveUserPhoto(long pSeq, string pUrl) {
        // Same lookup as OnReceiveUserInfo: it takes the first entry whose userSeq matches, or
        // returns if there is none.
        int index = -1;
        for(int a = 0; a < userList.Count; a++) {
            if(userList[a].userSeq == pSeq) {
                index = a;
                break;
            }
        }

        if(index < 0 || index >= userList.Count) {
            return;
        }

        ConnectUserInfo tmpInfo = userList[index];
        tmpInfo.photo.url = pUrl;

        grid.UpdateItems();
    }

    /// <summary>
    /// 유저 1:1 요청
    /// </summary>
    private void OnRequestPlayWith(long pSeq) {
        // Sends PLAY_WITH to the lobby with two arguments: the target sequence and an empty
        // string.
        cachingLobby.SetUDPCommand(PVPUILobby.DO_COMMAND.PLAY_WITH, new object[] { pSeq, string.Empty });
    }
}
