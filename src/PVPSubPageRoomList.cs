/*
 * Drives the PvP lobby's room list page. Entering slides the panel in, applies the stored search
 * filters and sends a list command through the cached lobby, and the slide-in tween's completion
 * wires up the toolbar buttons. Server replies come in through the public methods: SetRoomResults
 * fills a fixed pool of room slots, UpdateRoomSlot patches or removes single slots, and
 * OnReceiveDetailInfo and OnReceiveUserPhoto fill one shared detail panel that is reparented under
 * whichever slot asked for it. totalRoomAmount, detailRoomSeq, detailPlayerList and photoReqList
 * are shared by these callbacks, and DeactiveDetailInfo puts the detail panel back under this
 * page.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 룸 리스트화면 sub 페이지 (Pvp 로비화면)
/// </summary>
public class PVPSubPageRoomList : PvpSubPageBase
{
    public Sprite sprDefault;
    public Sprite sprFreshman;
    
    [SerializeField]
    public Button btnNumberFind;

    [SerializeField]
    public Button btnFindSetting;

    [SerializeField]
    public Button btnReload;

    [SerializeField]
    public Button btnImmedtlyJoin;

    [SerializeField]
    public Button btnRoomSpwan;

    [SerializeField]
    public Button btnToRecord;

	[SerializeField]
	public Button btnGuide;

    [SerializeField]
    public VerticalLayoutGroup group;

    /// <summary>
    /// Fixed pool of room slots, shown or hidden rather than created. Results beyond its length are
    /// counted in totalRoomAmount but get no slot.
    /// </summary>
    [SerializeField]
    public ItemPvpRoom[] rooms;

    [SerializeField]
    public GameObject emptyContainer;

    [SerializeField]
    public GameObject helpMent;

    [SerializeField]
    public ScrollRect rectScroll;
    
    [SerializeField]
    public Transform transDetail;

    /// <summary>
    /// objDetailPlayers, avatarThumbs, imgGrades, txtLvls, txtNicks and gradationNickName are
    /// parallel arrays indexed by player position. The detail loops run to objDetailPlayers.Length,
    /// so the other arrays must be at least that long.
    /// </summary>
    [SerializeField]
    public GameObject[] objDetailPlayers;

    [SerializeField]
    public AvatarThumb[] avatarThumbs;

    [SerializeField]
    public Image[] imgGrades;

    [SerializeField]
    public Text[] txtLvls;

    [SerializeField]
    public Text[] txtNicks;

    [SerializeField]
    public Gradation[] gradationNickName;

    [SerializeField]
    public Text txtPlayerCnt;

    [SerializeField]
    public Text txtObCnt;

    [SerializeField]
    public Text txtDiff;

    [SerializeField]
    public Text txtBpm;

    /// <summary>
    /// Index 0 is shown when the detailed room's quiteMode is 1, and index 1 when its gradeOffMode
    /// is 0.
    /// </summary>
    [SerializeField]
    public GameObject[] iconMode;

    /// <summary>
    /// Number of rooms in the last list result, reduced when slots are removed. It decides whether
    /// the empty placeholder shows and whether scrolling may show the help text.
    /// </summary>
    public int totalRoomAmount = 0;

    // Detail Info
    private int detailRoomSeq = -1;
    /// <summary>
    /// Transform the detail panel is attached under when shown. OnCallbackDetail sets it to the
    /// requesting slot's parent, and DeactiveDetailInfo resets it to this page.
    /// </summary>
    private Transform detailParents;
    /// <summary>
    /// Players of the room currently shown in detail. OnReceiveUserPhoto matches user sequences
    /// against it by index, so its order must match the detail rows.
    /// </summary>
    private List<PVPLobby_NetHandler.PVPRoomDetail.PlayerInfo> detailPlayerList = new List<PVPLobby_NetHandler.PVPRoomDetail.PlayerInfo>();

    // 유저사진 세팅 대기 리스트
    public Dictionary<long, string> photoReqList = new Dictionary<long, string>();

    #region Game Flow implement
    /// <summary>
    /// Init runs first so the object is active and old slots are hidden before the tween starts,
    /// and CachingLobby must run before cachingLobby is used below.
    /// </summary>
    public override void OnEnter()
    {
        Init();
        ShowElement();

        CachingLobby();

        DeactiveDetailInfo();
        GameLib.DynamicEnvironment.SetFinishMode(GameLib.UIHelper.GameMode.NONE);
        cachingLobby.pvpNet.SetTransition = PVPUINetController.PVPUIState.LIST;
        cachingLobby.pvpNet.RequestHideInviteAble(true);

        // When the target mode is ALL, the stored find mode, category and quiet mode are used.
        // Otherwise that specific mode is listed with category ALL and quiet mode IGNORE.
        GameLib.UIHelper.PvpMode pFindMode = GameLib.DynamicEnvironment.ToPvpMode;
        GameLib.UIHelper.PvpMode pMode = pFindMode == GameLib.UIHelper.PvpMode.ALL ? GameLib.DynamicEnvironment.FindPvpMode : pFindMode;
        cachingLobby.SetUDPCommand(PVPUILobby.DO_COMMAND.LIST, pMode, pFindMode == GameLib.UIHelper.PvpMode.ALL ? GameLib.DynamicEnvironment.FindPvpCate : GameLib.UIHelper.PvpCategory.ALL, pFindMode == GameLib.UIHelper.PvpMode.ALL ? GameLib.DynamicEnvironment.FindPvpQuiteMode : GameLib.UIHelper.PvpRoomQuiteMode.IGNORE);
        // Listeners are cleared first, because OnEnter runs on every entry and handlers would
        // otherwise pile up.
        rectScroll.onValueChanged.RemoveAllListeners();
        rectScroll.onValueChanged.AddListener(delegate (Vector2 pResult)
        {
            // The help text is shown only if it is not already visible and exactly 15 rooms are
            // listed, once the vertical normalized scroll position (0 is the bottom) drops below
            // 0.08.
            if ((this.helpMent.activeSelf == false) && (this.totalRoomAmount == 15))
            {
                if (pResult.y < 0.08f)
                    StartCoroutine("SetActivateHelpMent");
            }
        });
    }

    private void Init()
    {
        if (gameObject.activeSelf == false)
            gameObject.SetActive(true);

        totalRoomAmount = 0;
        // Returns the scroll content to its origin so a new list does not open at the old offset.
        rectScroll.content.anchoredPosition = Vector2.zero;

        for (int i = 0; i < rooms.Length; i++)
            rooms[i].gameObject.SetActive(false);
    }

    public override void OnLeave()
    {
        DeactiveDetailInfo();
        HideElement();
    }

    /// <summary>
    /// StopHelpMent touches helpMent, and any NullReferenceException it throws while disabling is
    /// caught and ignored.
    /// </summary>
    protected override void OnDisable()
    {
        try {
            StopHelpMent();
        } catch (System.NullReferenceException) { }
    }
    #endregion

    #region Element Control
    private void ShowElement()
    {
        if (gameObject != null)
        {
            // Cancels tweens still running on this object, so a slide-out cannot finish later and
            // deactivate the page that is sliding in.
            LeanTween.cancel(this.gameObject);
            // Buttons get their listeners only in the completion callback, once the panel has
            // reached x GetPosX, y -32.
            LeanTween
                .move(this.rectTransform, new Vector2(this.GetPosX, -32f), 0.5f)
                .setDelay(0.2f)
                .setEase(LeanTweenType.easeSpring)
                .setOnComplete(() =>
                {
                    SetBtnAction();
                });
        }
    }

    private void HideElement()
    {
        if (gameObject != null)
        {
            LeanTween.cancel(this.gameObject);
            // Slides back to x 0 and deactivates the page when done, so OnLeave leaves the object
            // inactive.
            LeanTween.move(this.GetComponent<RectTransform>(), new Vector2(0f, -32f), 0.5f)
                .setEase(LeanTweenType.easeOutSine)
                .setOnComplete(() =>
                {
                    this.gameObject.SetActive(false);
                });
        }
    }
    #endregion

    #region Element Animation
    /// <summary>
    ///  숨김 기능 동작
    /// </summary>
    public void OnMoveToDown()
    {
        if (gameObject != null)
        {
            LeanTween.cancel(this.gameObject);
            // Moves the panel to y -700, below its shown position of -32, and deactivates it on
            // completion.
            LeanTween.move(this.rectTransform, new Vector2(this.GetPosX, -700f), 0.5f)
                .setEase(LeanTweenType.easeSpring)
                .setOnComplete(() =>
                {
                    this.gameObject.SetActive(false);
                });
        }
    }

    /// <summary>
    ///  보이기 기능 동작
    /// </summary>
    public void OnMoveToUP()
    {
        // Unlike OnEnter, this path asks pvpNet for the list directly with the stored find filters
        // after the slide-in, and skips the LIST command and the scroll listener setup.
        Init();
        CachingLobby();
        if (gameObject != null)
        {
            LeanTween.cancel(this.gameObject);
            LeanTween.move(this.rectTransform, new Vector2(this.GetPosX, -32f), 0.5f)
                .setEase(LeanTweenType.easeSpring)
                .setOnComplete(() =>
                {
                    SetBtnAction();
                    cachingLobby.pvpNet.RequestShowRoomList(GameLib.DynamicEnvironment.FindPvpMode, GameLib.DynamicEnvironment.FindPvpCate, GameLib.DynamicEnvironment.FindPvpQuiteMode, GameLib.DynamicEnvironment.bpm_idx);
                });
        }
    }
    #endregion

    #region Tool Button Event Register
    /// <summary>
    /// Called after every slide-in, so each button's listeners are cleared before adding, to keep
    /// one handler per click.
    /// </summary>
    private void SetBtnAction()
    {
        btnGuide.onClick.RemoveAllListeners();
        btnGuide.onClick.AddListener(delegate ()
        {
            PopMainGuide pPop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopMainGuide>();
            pPop.ChangeGuideType(TheGuide.GUIDETYPE.DANCINGHALL);
        });

        btnToRecord.onClick.RemoveAllListeners();
        btnToRecord.onClick.AddListener(delegate ()
        {
            DeactiveDetailInfo();
            cachingLobby.MoveToRecord();
        });

        btnNumberFind.onClick.RemoveAllListeners();
        btnNumberFind.onClick.AddListener(delegate ()
        {
            PopPvpJoinByRoomNumber pPop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopPvpJoinByRoomNumber>();
            pPop.Init(PopPvpJoinByRoomNumber.CallType.PVP, delegate (int pResultJoinNum, string pResultPass, bool pIsPlayer)
            {
                // The popup's flag decides whether the room number and password join as a player
                // or as an observer.
                if (pIsPlayer)
                    cachingLobby.SetUDPCommand(PVPUILobby.DO_COMMAND.JOIN_NUM, pResultJoinNum, pResultPass);
                else
                    cachingLobby.SetUDPCommand(PVPUILobby.DO_COMMAND.JOIN_OBSERVER, pResultJoinNum, pResultPass);
            });
        });

        // This is the only button that is null-checked. The option popup gets
        // RefreshFindOptionData, so applying new options reloads the list.
        if (btnFindSetting != null)
        {
            btnFindSetting.onClick.RemoveAllListeners();
            btnFindSetting.onClick.AddListener(delegate ()
            {
                PopPvpFindRoomsOption pPop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopPvpFindRoomsOption>();
                pPop.SetRefreshListener(RefreshFindOptionData);
            });
        }

        btnReload.onClick.RemoveAllListeners();
        btnReload.onClick.AddListener(delegate ()
        {
            RefreshFindOptionData();
        });

        btnImmedtlyJoin.onClick.RemoveAllListeners();
        btnImmedtlyJoin.onClick.AddListener(delegate ()
        {
            PopPvpInstantJoinOption pPop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopPvpInstantJoinOption>();
            pPop.SetListenner(delegate (GameLib.UIHelper.PvpMode pSelectMode, GameLib.UIHelper.PvpRoomQuiteMode pEnterSetting, byte pFindBPM)
            {
                cachingLobby.SetUDPCommand(PVPUILobby.DO_COMMAND.JOIN_RAN, pSelectMode, pEnterSetting, pFindBPM);
            });
        });

        btnRoomSpwan.onClick.RemoveAllListeners();
        btnRoomSpwan.onClick.AddListener(delegate ()
        {
            PopPvpRoomSpwanOption pPop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopPvpRoomSpwanOption>();
            pPop.SetListenner(delegate (GameLib.UIHelper.PvpMode pSelectMode, GameLib.UIHelper.PvpCategory pSelectCate, string pRoomName, string pPass, int pBgColor, int pTxtColor, int pObserverMode, GameLib.UIHelper.PvpRoomQuiteMode pQuietMode)
            {
                // The popup's int colors and observer mode are cast to uint before they go into
                // the SPWAN command.
                cachingLobby.SetUDPCommand(PVPUILobby.DO_COMMAND.SPWAN, pSelectMode, pSelectCate, pRoomName, pPass, (uint)pBgColor, (uint)pTxtColor, (uint)pObserverMode, pQuietMode);
            });
        });
    }

    /// <summary>
    /// 옵션의 변경사항 재요청
    /// </summary>
    private void RefreshFindOptionData()
    {
        // Stops the help text, logs a refresh analytics event, scrolls back to the origin,
        // re-requests the list with the stored filters and collapses any open detail.
        StopHelpMent();
        FirebaseLogEvnet.Instance.FirebaseLogEvent("DANCING_HALL_REFRESH");
        rectScroll.content.anchoredPosition = Vector2.zero;
        cachingLobby.pvpNet.RequestShowRoomList(GameLib.DynamicEnvironment.FindPvpMode, GameLib.DynamicEnvironment.FindPvpCate, GameLib.DynamicEnvironment.FindPvpQuiteMode, GameLib.DynamicEnvironment.bpm_idx);
        DeactiveDetailInfo();
    }
    #endregion

    #region Room  Info
    /// <summary>
    /// 방의 정보와 갱신 및 참여 콜백 등록
    /// </summary>
    public void SetRoomResults(List<int> results)
    {
        CachingLobby();
        // Example: with 3 results, slots 0 to 2 are activated and updated with those room numbers
        // and the rest are hidden. With 0 results every slot is hidden and UpdateGrid shows the
        // empty container.
        totalRoomAmount = results.Count;

        for (int i = 0; i < rooms.Length; i++)
        {
            bool valid = (i < totalRoomAmount);
            rooms[i].gameObject.SetActive(valid);
            if (valid == true)
                rooms[i].OnUpdate(results[i], OnCallbackUpdate, OnCallbackJoin, OnCallbackDetail);
        }

        // 공백에 대한 연출
        UpdateGrid(totalRoomAmount);
    }

    /// <summary>
    /// 방의 정보 업데이트
    /// </summary>
    /// <param name="pResult"></param>
    public void UpdateRoomSlot(PVPLobby_NetHandler.RListObj pResult)
    {
        // 비정상적인 콜백으로 판단
        if (gameObject.activeSelf == false)
            return;

        for (int i = 0; i < rooms.Length; i++)
        {
            // Only a positive room number that matches a slot's SeqRoom is handled here. A NOEXIST
            // state hides that slot and lowers the count (never below 0), and any other state
            // refreshes the slot in place.
            if((rooms[i].SeqRoom == pResult.roomNum) && (pResult.roomNum > 0))
            {
                if (pResult.state == (uint)GameLib.UIHelper.PvpRoomStatus.NOEXIST)
                {
                    rooms[i].gameObject.SetActive(false);
                    totalRoomAmount = Mathf.Max(0, totalRoomAmount - 1);
                    UpdateGrid(totalRoomAmount);
                }
                else
                    rooms[i].UpdateRoom(pResult);
            }
            else if(pResult.roomNum < 0)
            {
                // A negative room number hides every slot, lowering the count once per slot with a
                // floor of 0, so the empty placeholder ends up shown.
                rooms[i].gameObject.SetActive(false);
                totalRoomAmount = Mathf.Max(0, totalRoomAmount - 1);
                UpdateGrid(totalRoomAmount);
            }
        }
    }

    /// <summary>
    /// 방 참여 콜백 연결
    /// </summary>
    private void OnCallbackJoin(bool pObserver, int pRoomNum, string pPW)
    {
        // The observer flag from the slot picks the observer join command. Otherwise it joins as a
        // player with the same room number and password.
        PVPUILobby.DO_COMMAND pCommand = pObserver == true ? PVPUILobby.DO_COMMAND.JOIN_OBSERVER : PVPUILobby.DO_COMMAND.JOIN_NUM;
        cachingLobby.SetUDPCommand(pCommand, pRoomNum, pPW);
    }

    /// <summary>
    /// 룸 슬롯 갱신 위한 참여자 갱신 통신 연결
    /// </summary>
    /// <param name="pRoomNum"></param>
    private void OnCallbackUpdate(int pRoomNum)
    {
        // The slot's refresh request goes straight to pvpNet's room status request for that room
        // number.
        cachingLobby.pvpNet.RequestHideRoomStatus(pRoomNum);
    }
    #endregion

    #region Detail Info
    /// <summary>
    /// 상세정보 콜백 연결
    /// </summary>
    /// <param name="pRoomNum"></param>
    private void OnCallbackDetail(int pRoomNum, Transform pParents)
    {
        // Detail is requested only while the page is active and for a non-negative room number.
        // The slot's parent is stored so that the reply attaches the panel under it. Any other
        // call collapses the detail.
        if ((gameObject.activeSelf == true) && (pRoomNum >= 0))
        {
            detailParents = pParents;
            cachingLobby.SetUDPCommand(PVPUILobby.DO_COMMAND.ROOM_DETAIL, pRoomNum);
        }
        else
        {
            DeactiveDetailInfo();
        }
    }

    /// <summary>
    /// 상세정보 슬롯 비활성화
    /// </summary>
    private void DeactiveDetailInfo()
    {
        // 상세정보 위치 지정
        detailParents = this.transform;

        // 상세정보 외부 비활성화
        transDetail.SetParent(detailParents);
        // The panel is moved back under this page and hidden, so it is not left inside a room
        // slot.
        transDetail.gameObject.SetActive(false);

        // 확장된 슬롯 축소
        for (int i = 0; i < this.rooms.Length; i++)
        {
            rooms[i].OnDetailInfo(false);
        }

        // -1 means no room is expanded, so no slot matches it in OnReceiveDetailInfo.
        detailRoomSeq = -1;
    }

    /// <summary>
    /// 상세정보 수신
    /// </summary>
    /// <param name="pDetailInfo"></param>
    public void OnReceiveDetailInfo(PVPLobby_NetHandler.PVPRoomDetail pDetailInfo)
    {
        // A null reply, or a room sequence of 0 or below, goes to the else branch: an alert is
        // shown and the detail collapses.
        if ((pDetailInfo != null) && (pDetailInfo.roomSeq > 0))
        {
            // 이전에 상세정보를 요청했던 룸넘버
            int prevRoomSeq = detailRoomSeq;

            // 상세정보 갱신
            detailRoomSeq = pDetailInfo.roomSeq;

            detailPlayerList.Clear();
            // The player list is replaced by the reply's list, which OnReceiveUserPhoto later
            // updates.
            detailPlayerList = pDetailInfo.playerList;
            // Photo requests are rebuilt on every detail reply. Adding a duplicate userseq to the
            // dictionary would throw.
            photoReqList.Clear();
            for (int i = 0; i < objDetailPlayers.Length; i++)
            {
                // Rows beyond the player count are hidden. With 2 players, rows 0 and 1 are filled
                // and the rest turned off.
                bool valid = (i < detailPlayerList.Count);
                objDetailPlayers[i].gameObject.SetActive(valid);
                if (valid == true)
                {
                    PVPLobby_NetHandler.PVPRoomDetail.PlayerInfo pPlayer = pDetailInfo.playerList[i];
                    avatarThumbs[i].SetData(pPlayer.gender, pPlayer.head, pPlayer.face);
                    imgGrades[i].sprite = GameLib.ResourceManager.LoadSpriteICO(GameLib.UIHelper.GetIconPath(GameLib.UIHelper.ICO.dancergrade, pPlayer.grade.ToString()));
                    txtLvls[i].text = string.Format(GameLib.NetTable.GetUITxt("common_level"), pPlayer.lvl);
                    txtNicks[i].text = pPlayer.nick;
                    gradationNickName[i].Init(pPlayer.deco_nick);


                    // (이슈)스크롤 슬롯 상에서 하나의 아바타가 겹쳐 표시되던 이슈 있음
                    // 슬롯 문제여서 아바타 위치 좌표를 조정하여 개선해봄
                    gradationNickName[i].SetViewPos(2.8f, -3.3f);

                    // A player is queued when the photo use flag is exactly "y" and the url is
                    // null or empty.
                    if (pPlayer.photo.use.Equals("y") && string.IsNullOrEmpty(pPlayer.photo.url))
                        photoReqList.Add(pPlayer.userseq, pPlayer.photo.url);
                }
            }

            // 곡명
            if(pDetailInfo.musicID.StartsWith("RND"))
            {
                txtBpm.text = GameLib.NetTable.GetUITxt(string.Format("watch_{0}", pDetailInfo.musicID));
            }
            else
            {
                GameLib.MusicParam pMusic = GameLib.NetTable.GetMusicParamID(pDetailInfo.musicID);
                txtBpm.text = pMusic == null ? string.Empty : string.Format(GameLib.NetTable.GetUITxt("watch_bpm"), pMusic.bpm);
            }

            // 난이도
            txtDiff.text = (pDetailInfo.diff <= 50) == true ? GameLib.NetTable.GetUITxt(string.Format("dancinghall_stageinfo_mode_{0}", pDetailInfo.diff)) : GameLib.NetTable.GetUITxt(string.Format("pvp_gameroom_setting_notelevel_t_{0}", pDetailInfo.diff));

            // 관전인원
            txtObCnt.text = string.Format(GameLib.NetTable.GetUITxt("watch_people"), pDetailInfo.obCnt);

            // 방 슬롯
            for (int i = 0; i < rooms.Length; i++)
            {
                // 상세 정보 갱신
                int curRoomSeq = rooms[i].SeqRoom;
                // The slot that was expanded before is collapsed first. If the same room is
                // received again, that slot stays open and is refreshed.
                if ((curRoomSeq == prevRoomSeq) && (curRoomSeq != detailRoomSeq))
                {
                    rooms[i].OnDetailInfo(false);
                }
                else if (curRoomSeq == detailRoomSeq)
                {
                    // The slot for the received room is expanded and synced. Its room data drives
                    // the mode icons and the player count text, which is formatted from the list
                    // count and maxCnt.
                    rooms[i].OnDetailInfo(true);
                    rooms[i].SyncDetailInfo(pDetailInfo);

                    iconMode[0].SetActive(rooms[i].room.quiteMode == 1);
                    iconMode[1].SetActive(rooms[i].room.gradeOffMode == 0);

                    txtPlayerCnt.text = string.Format(GameLib.NetTable.GetUITxt("watch_player"), detailPlayerList.Count, rooms[i].room.maxCnt);
                }
            }

            // 상세정보 외부 활성화
            transDetail.SetParent(detailParents);
            // SetParent keeps the world position by default, so local scale, position and anchored
            // position are reset to sit the panel at its new parent's origin.
            transDetail.localScale = Vector3.one;
            transDetail.localPosition = Vector3.zero;
            transDetail.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            transDetail.gameObject.SetActive(true);

            if (photoReqList.Count > 0)
            {
                // Only the first queued entry is sent as a photo request, even when several
                // players are queued.
                cachingLobby.SetUDPCommand(PVPUILobby.DO_COMMAND.USER_PHOTO, photoReqList.First().Key, photoReqList.First().Value);
            }
        }
        else
        {
            // A fixed-size confirm alert with the wach_delete text tells the user the room's
            // detail could not be shown.
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), GameLib.NetTable.GetUITxt("wach_delete"), 32, "message_btn_confirm", "message_btn_cancel"));
            DeactiveDetailInfo();
        }
    }

    /// <summary>
    /// 유저 사진 확인
    /// </summary>
    /// <param name="pSeq"></param>
    /// <param name="pUrl"></param>
    public void OnReceiveUserPhoto(long pSeq, string pUrl)
    {
        // Only rows within the detail player count are checked. The first player whose userseq
        // matches gets the url and a thumbnail refresh, and the method then returns. An unknown
        // sequence changes nothing.
        for(int i = 0; i < this.objDetailPlayers.Length; i++)
        {
            // 상세창에 표출될 수 있는 인원 체크
            if ((i < this.detailPlayerList.Count) && (pSeq.Equals(this.detailPlayerList[i].userseq)))
            {
                PVPLobby_NetHandler.PVPRoomDetail.PlayerInfo pPlayer = this.detailPlayerList[i];

                pPlayer.photo.url = pUrl;
                avatarThumbs[i].SetData(pPlayer.gender, pPlayer.head, pPlayer.face, pPlayer.photo.url, pPlayer.photo.use.Equals("y"));
                return;
            }
        }
    }
    #endregion

    /// <summary>
    /// 방 없음 연출
    /// </summary>
    /// <param name="amount"></param>
    private void UpdateGrid(int amount = 0)
    {
        // The empty placeholder shows only when the count is exactly 0.
        emptyContainer.SetActive(amount == 0);
    }

    /// <summary>
    /// 도움말
    /// </summary>
    /// <returns></returns>
	private IEnumerator SetActivateHelpMent()
	{
		// The help text stays on for three seconds and then hides itself.
		helpMent.SetActive(true);
		yield return WaitSecond.Get(3.0f);
		helpMent.SetActive(false);
	}

    /// <summary>
    /// 도움말 비활성화
    /// </summary>
	private void StopHelpMent()
	{
		// Stopping by name works only because the coroutine was started by the same string name.
		base.StopCoroutine("SetActivateHelpMent");
		helpMent.SetActive(false);
	}
}
