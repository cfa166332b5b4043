/*
 * Shows a popup that pages through board posts that carry a picture, one post at a time.
 * OnInitNotCheck or one of the OnInit overloads fills boardList and picks the starting
 * current_idx, then calls UpdateView. UpdateView starts the GetViewInfo coroutine, which fills the
 * title, message and report button, queues the picture download and waits for SetUserInfo to fetch
 * the poster's profile. Once both have finished, it hides the loader and refreshes the arrows. The
 * arrow buttons move current_idx within the list and call UpdateView again. Subclasses can replace
 * the title, picture URL, user-info and report steps.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// 게시판 이미지 보기
/// </summary>
public class ChatViewPicture : ChatPopBase
{
    [SerializeField]
    protected Button btnClose;
    [SerializeField]
    protected Button btnAdd;
    [SerializeField]
    protected Button btnDeclaration;
    [SerializeField]
    protected Button btnLeft;
    [SerializeField]
    protected Button btnRight;
    [SerializeField]
    protected Button btnUserinfo;

    [SerializeField]
    protected Text txtTitle;
    [SerializeField]
    protected Text txtLv;
    [SerializeField]
    protected Text txtUserName;
    [SerializeField]
    protected Text txtMent;
    [SerializeField]
    protected Text txtSignContents;

    [SerializeField]
    protected Image imgGrade;
    [SerializeField]
    protected Image imgLeftArrow;
    [SerializeField]
    protected Image imgRightArrow;
    [SerializeField]
    protected Image imgDeclaration;
    [SerializeField]
    protected RawImage imgPicture;

    [SerializeField]
    protected AvatarThumb avatarThumb;

    [SerializeField]
    protected Sprite activeArrow;
    [SerializeField]
    protected Sprite deactiveArrow;

    [SerializeField]
    protected Sprite activeDeclaration;
    [SerializeField]
    protected Sprite deactiveDeclaration;

    [SerializeField]
    protected Gradation gradationNickName;

    [SerializeField]
    protected GameObject objNoImage;
    [SerializeField]
    protected GameObject objImage;


    /// <summary>
    /// Only the posts being paged; current_idx indexes it, and UpdateView checks the bounds before
    /// any lookup.
    /// </summary>
    private List<GameLib.NetData.GlobalBoardObj> boardList;
    /// <summary>
    /// Most recent profile delivered to SetUserInfo's callback; the add-friend and user-info
    /// handlers read this field when clicked.
    /// </summary>
    private GameLib.NetData.Friend user_info;
    private int current_idx;


    /// <summary>
    /// Taken from the current post's rprt flag in GetViewInfo; it picks the greyed report sprite
    /// and makes ShowDeclaration refuse a second report.
    /// </summary>
    protected bool isReport;

    private RectTransform rectPicture;


    protected override void Awake()
    {
        // Close is bound once here, while the report, add and user-info listeners are rebound for
        // each post.
        btnClose.onClick.AddListener(UISceneController.Instance.chatRefer.ClosePopup);
        btnLeft.onClick.AddListener(BtnEventLeftArrow);
        btnRight.onClick.AddListener(BtnEventRightArrow);

        // Cached so the image callback can resize the picture on every load.
        rectPicture = imgPicture.rectTransform;
    }

    public override void OnEnter()
    {
        gameObject.SetActive(true);
        // Shows the no-image placeholder until a texture arrives for a post.
        SetActiveImage(false);
    }

    public override void OnLeave()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 이미지 유/무 활성화
    /// </summary>
    /// <param name="pActive"></param>
    private void SetActiveImage(bool pActive)
    {
        objNoImage.SetActive(!pActive);
        objImage.SetActive(pActive);
    }

    #region >> __INIT_SECTION__
    /// <summary>
    /// 전시류들 게시판 입장에서 이용
    /// </summary>
    /// <param name="plist"></param>
    /// <param name="pViewidx"></param>
    public void OnInit(List<ChatSignBoardReview.FilterGlobalBoard> plist, int pViewidx)
    {
        // A null list closes the popup at once.
        if (plist == null)
        {
            UISceneController.Instance.chatRefer.ClosePopup();
            return;
        }

        // The tapped post is taken before filtering because pViewidx indexes the unfiltered plist;
        // a negative index means start at the first post.
        GameLib.NetData.GlobalBoardObj check_board = pViewidx >= 0 ? plist[pViewidx].GetGlobalBoard() : null;
        // Keeps only posts whose imgidx is above zero. The query is lazy, so Count and ToList each
        // run it again.
        var slist = plist.Where(info => info.GetGlobalBoard().imgidx > 0).Select(info => info.GetGlobalBoard());
        // If no post has a picture, the popup closes and an alert with the
        // "chatting_billboard_rock" UI text is shown.
        if (slist == null || slist.Count() == 0)
        {
            UISceneController.Instance.chatRefer.ClosePopup();
            UISceneController.Instance.ShowAlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("chatting_billboard_rock"));
            return;
        }

        boardList = slist.ToList();
        current_idx = 0;
        if (check_board != null)
        {
            // Finds the tapped post in the filtered list by sb_seq. Example: plist [A without
            // picture, B, C] with pViewidx 2 gives boardList [B, C] and current_idx 1. If the
            // tapped post has no picture, it stays at 0.
            for (int i = 0; i < boardList.Count; i++)
            {
                if (boardList[i].sb_seq.Equals(check_board.sb_seq))
                {
                    current_idx = i;
                    break;
                }
            }
        }

        UpdateView();
    }

    /// <summary>
    /// 캔버스 입장에서 체크
    /// </summary>
    /// <param name="plist"></param>
    /// <param name="pImgIdx"></param>
    public void OnInit(List<GameLib.NetData.GlobalBoardObj> plist, int pImgIdx)
    {
        // Same picture filter as the other overload, but the start is chosen by image id, not by
        // position.
        var slist = plist.Where(info => info.imgidx > 0);
        if (slist == null || slist.Count() == 0)
        {
            UISceneController.Instance.chatRefer.ClosePopup();
            return;
        }

        OnInitNotCheck(slist.ToList(), pImgIdx);
    }

    /// <summary>
    /// 모집게시판 보기 전용으로 체크 로직 제외 시킴
    /// </summary>
    /// <param name="plist"></param>
    /// <param name="pImgIdx"></param>
    public void OnInitNotCheck(List<GameLib.NetData.GlobalBoardObj> plist, int pImgIdx)
    {
        // Uses the list as given, with no picture filter. The first entry whose imgidx equals
        // pImgIdx becomes the start, otherwise index 0.
        boardList = plist;
        current_idx = 0;

        for (int i = 0; i < boardList.Count; i++)
        {
            if (boardList[i].imgidx.Equals(pImgIdx))
            {
                current_idx = i;
                break;
            }
        }

        UpdateView();
    }

    /// <summary>
    /// Replaces the list and may advance current_idx by one. Only the arrows are refreshed; the
    /// shown post is not reloaded.
    /// </summary>
    public void OnUpdate(List<GameLib.NetData.GlobalBoardObj> plist, bool isUpIdx)
    {
        boardList = plist;
        if (isUpIdx)
            ++current_idx;

        UpdateArrowBtn();
    }
    #endregion



    #region >> __EVENT_SECTION__
    /// <summary> 화살표 좌 </summary>
    private void BtnEventLeftArrow()
    {
        // Clamped at 0, so pressing left on the first post reloads the same post.
        current_idx = Mathf.Max(current_idx - 1, 0);
        UpdateView();
    }

    /// <summary> 화살표 우 </summary>
    private void BtnEventRightArrow()
    {
        // Clamped to the last index, matching the right arrow being disabled there.
        current_idx = Mathf.Min(current_idx + 1, boardList.Count - 1);
        UpdateView();
    }
    #endregion


    #region >> __UPDATE_VIEW__
    /// <summary>
    /// 뷰어 갱신
    /// </summary>
    private void UpdateView()
    {
        // An out-of-range index, including an empty list, clears the view. SetTitle(null) returns
        // early, so the title keeps its previous text.
        if (current_idx < 0 || current_idx >= boardList.Count)
        {
            SetTitle(null);
            SetActiveImage(false);
            UpdateArrowBtn();
            txtSignContents.text = string.Empty;
            btnDeclaration.interactable = false;
            return;
        }

        StartCoroutine(GetViewInfo());
    }

    /// <summary> 뷰어 정보 갱신 </summary>
    private IEnumerator GetViewInfo()
    {
        int get_wait_count = 0;

        // The loader stays up until both the profile request and the image callback have finished.
        UISceneController.Instance.CompueteLoader(true);

        var board_info = boardList[current_idx];

        isReport = (board_info.rprt.Equals("y")) ? true : false;

        /// 게시판 제목
        SetTitle(board_info);
        /// 사인 컨텐츠
        ColorUtility.TryParseHtmlString(ChatRefer.SIGNBOARD_COLOR_TAG[board_info.color], out Color textColor);
        // The text colour comes from SIGNBOARD_COLOR_TAG indexed by the post's color value and
        // parsed just above.
        txtSignContents.text = board_info.message;

        txtSignContents.color = textColor;
        imgDeclaration.sprite = (isReport) ? deactiveDeclaration : activeDeclaration;
        /// 나 제외 신고할수있다
        btnDeclaration.gameObject.SetActive(board_info.user_seq != GameLib.NetManager.user.user_seq);
        // Old listeners are removed first, so one click reports only the post now shown.
        btnDeclaration.onClick.RemoveAllListeners();
        btnDeclaration.onClick.AddListener(() =>
        {
            ShowDeclaration(board_info);
        });

        // Counted before queuing, so the wait loop below holds until the download callback has
        // run.
        get_wait_count++;
        /// 이미지 로드
        SimpleSingletonWithMono<NetImagePool>.Instance.AddQueue(GetUrlString(board_info), false, (Texture tex) =>
        {
            --get_wait_count;
            // A null texture leaves the no-image placeholder showing.
            SetActiveImage(tex != null);

            if (tex == null)
                return;
            imgPicture.texture = tex;
            imgPicture.SetNativeSize();

            // Scales to fit 716 by 400 and keeps the aspect ratio. Example: 1432x400 gives ratios
            // 2 and 1, divides by 2 and yields 716x200. 358x100 gives 0.5 and 0.25, divides by 0.5
            // and also yields 716x200.
            float wid = rectPicture.sizeDelta.x / 716;
            float height = rectPicture.sizeDelta.y / 400;

            float maxBase = (wid > height) ? wid : height;
            rectPicture.sizeDelta = new Vector2(rectPicture.sizeDelta.x / maxBase, rectPicture.sizeDelta.y / maxBase);
        });

        /// 유저 정보
        yield return StartCoroutine(SetUserInfo(board_info));

        // Waits for the image callback, which may finish after the user info.
        while (get_wait_count > 0)
            yield return null;

        UISceneController.Instance.CompueteLoader(false);

        // Arrows are refreshed only after loading, so their state follows the post just shown.
        UpdateArrowBtn();
    }

    /// <summary>
    /// 신고
    /// </summary>
    /// <param name="board_info"></param>
    protected virtual void ShowDeclaration(GameLib.NetData.GlobalBoardObj board_info)
    {
        string send_error = null;

        /// 10레벨이상 체크
        if (GameLib.NetManager.user.lvl < 10)
        {
            // Players below level 10 get an error instead of the report popup.
            send_error = "ERROR_CHATTING_BILLBOARD_REPORT_FAIL_02";
        }
        /// 신고버튼을 처리를 하는데 이미 신고됨 상태일경우
        else if (isReport)
        {
            send_error = "ERROR_CHATTING_BILLBOARD_REPORT_FAIL_04";
        }
        else
        {
            send_error = null;
            // Opens the report popup on the left and passes the post's sequence, nickname and url.
            ChatSignBoardDeclaration temp_window = UISceneController.Instance.chatRefer.OpenChatPopup<ChatSignBoardDeclaration>(ChatPopBase.PopAlign.Left);
            if (temp_window != null)
                temp_window.SetData(board_info.sb_seq, 0, board_info.nickname, board_info.url, false);
        }

        // Only the two refusal cases set send_error, so the alert never follows a successful open.
        if (!string.IsNullOrEmpty(send_error))
        {
            UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_600_300.SetContentsBySystemKey(send_error));
        }
    }

    /// <summary>
    /// 화살표 버튼 업데이트
    /// </summary>
    private void UpdateArrowBtn()
    {
        // With a single post, both arrows are disabled.
        ActiveArrow(imgLeftArrow, btnLeft, (current_idx == 0) ? false : true);
        ActiveArrow(imgRightArrow, btnRight, (current_idx >= boardList.Count - 1) ? false : true);
    }
    #endregion


    /// <summary>
    /// 일러스트 게시판이냐 사인 게시판이냐에 따래 url 키가 달라짐.
    /// </summary>
    /// <param name="board_info"></param>
    /// <returns></returns>
    protected virtual string GetUrlString(GameLib.NetData.GlobalBoardObj board_info)
    {
        // Builds base URL + imgidx + ".jpg"; for example, imgidx 57 gives s_url followed by
        // "57.jpg".
        return string.Format("{0}{1}.jpg", GameLib.NetManager.s_url, board_info.imgidx);
    }

    /// <summary> 유저 정보 로드 </summary>
    protected virtual IEnumerator SetUserInfo(GameLib.NetData.GlobalBoardObj board_info)
    {
        // Cleared by the profile callback; the coroutine yields each frame until then.
        bool isWait = true;
        ///유저 정보
        btnAdd.onClick.RemoveAllListeners();
        btnUserinfo.onClick.RemoveAllListeners();
        // Re-enables reporting, which UpdateView's empty-state branch disables.
        btnDeclaration.interactable = true;
        // The request is keyed by the post's sb_seq.
        GameLib.NetManager.GetUserInfo(board_info.sb_seq, (GameLib.NetData.Friend pUserInfo) =>
        {
            user_info = pUserInfo;

            txtLv.text = string.Format("Lv.{0}", user_info.lvl);
            txtUserName.text = user_info.nickname;
            imgGrade.sprite = GameLib.UIHelper.GetIconSprite(GameLib.UIHelper.ICO.dancergrade, user_info.grade.ToString());
            txtMent.text = (string.IsNullOrEmpty(user_info.GetMent())) ? GameLib.NetTable.GetUITxt("enter_info") : user_info.GetMent();

            /// 나 자신은 친구 등록 불가
            btnAdd.interactable = user_info.user_seq != GameLib.NetManager.user.user_seq;

            // The nickname decoration and avatar are refreshed from the fetched profile.
            gradationNickName.Init(user_info.deco, null);
            avatarThumb.SetData(user_info.GetGender(), user_info.costume.w, user_info.costume.f, user_info.photo, false);

            btnAdd.onClick.AddListener(() =>
            {
                // Sends a friend request for the stored profile; the callback receives an error
                // code.
                GameLib.NetManager.RequestFriendShip(false, user_info.user_seq, (GameLib.NetManager.ErrorCode pErrorCode) =>
                {
                    if (pErrorCode != GameLib.NetManager.ErrorCode.Success)
                    {
                        UISceneController.Instance.ErrorAlertBox(pErrorCode);
                        return;
                    }

                    // The button is disabled only on success, so a failed request can be retried.
                    btnAdd.interactable = false;
                });
            });

            btnUserinfo.onClick.AddListener(() =>
            {
                // Closes this popup and returns the chat to its small main window before opening
                // the detail popup.
                UISceneController.Instance.chatRefer.ClosePopup();
                UISceneController.Instance.chatRefer.ShowPreviousWindow(ChatRefer.WINDOW_TYPE.MAIN_SMALL);

                var page = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopPeerDetail>();
                if (page != null)
                {
                    page.Ready(user_info, PopPeerDetail.From.NORMAL_PAGE, false);
                }
            });
            // Set last, after every listener is bound, so the coroutine resumes with working
            // buttons.
            isWait = false;
        });
        while (isWait)
            yield return null;
    }

    /// <summary>
    /// 날라온 데이터에 따래서 타이틀 텍스트 사용자 아이디 변경
    /// 현재는 GlobalBoardObj 만 넘훠옴
    /// </summary>
    /// <param name="pBoard"></param>
    protected virtual void SetTitle(GameLib.NetData.GlobalBoardObj pBoard)
    {
        // A null post leaves the current title text unchanged.
        if (pBoard == null) return;

        // The nickname fills the localized "chatting_billboard_photo_02" format string.
        txtTitle.text = string.Format(GameLib.NetTable.GetUITxt("chatting_billboard_photo_02"), pBoard.nickname);
    }

    /// <summary>
    /// 화살표 이미지, 버튼 설정
    /// </summary>
    /// <param name="pImg"></param>
    /// <param name="pBtn"></param>
    /// <param name="pActive"></param>
    private void ActiveArrow(Image pImg, Button pBtn, bool pActive)
    {
        // Both the sprite and the button's interactable state follow pActive.
        pImg.sprite = (pActive) ? activeArrow : deactiveArrow;
        pBtn.interactable = pActive;
    }
}
