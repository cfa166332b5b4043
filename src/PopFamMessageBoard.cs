/*
 * A guild-style message board popup that shows a fixed set of notice slots and a paged list of
 * posts, and sends notice edits, new posts, deletions and refreshes to the server. InitData stores
 * the notice and post lists from the server and renders them. OnEnter wires the buttons and, for
 * users whose auth is below 8, enables notice editing. Each server call shows the TCP loader, and
 * its callback hides the loader and then either updates the shared lists and the grid or shows an
 * alert. Posts are paged by lastSeq, the post_seq of the last loaded post, until a request returns
 * an empty page.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Text;

using GameLib;
using static GameLib.NetData;
using ErrorCode = GameLib.NetManager.ErrorCode;

public class PopFamMessageBoard : UIBasePopup
{
    public delegate void OnRemovePostCallback(int pPostSeq);

    /// <summary>
    /// Set in the static constructor: 3 notice slots, 24 characters per line, and '\n' as the line
    /// break used by GetInputCompelteText.
    /// </summary>
    static readonly int NOTICE_COUNT;
    static readonly int LINE_MAX_SIZE;
    static readonly char CH_NEW_LINE;

    public Sprite sprInputPost;
    public Image imgInputPost;
    public Text[] txtModifys;
    public Button[] btnModifys;
    public Button[] btnCancels;
    public Button btnClose;
    public Button btnSetHiddenNotice;
    public Button btnRefresh;
    public Button btnPost;

    public GameObject objGrid;
    public GameObject objHideenNotice;
    public Transform transArrow;

    public NInputFieldCtrl[] inputNotices;
    public NInputFieldCtrl inputPost;

    public ExtendScrollFamPost grid;

    List<FamBoardNotice> noticeList;
    List<FamBoardPost> postList;
    bool bCompleteLoad;
    bool bManage; //true : 간부 이상
    /// <summary>
    /// Paging cursor sent to the server. It holds the post_seq of the last post currently loaded,
    /// or 0 when there are none.
    /// </summary>
    int lastSeq;

    #region Init
    static PopFamMessageBoard()
    {
        NOTICE_COUNT = 3;
        CH_NEW_LINE = '\n';
        LINE_MAX_SIZE = 24;
    }

    /// <summary>
    /// Linear search of noticeList by server slot number. UI index i maps to slot i + 1. Returns
    /// null when no notice exists for that slot.
    /// </summary>
    private FamBoardNotice GetFamBoardNotice(int pSlot)
    {
        for (int i = 0; i < noticeList.Count; i++)
        {
            FamBoardNotice tmp = noticeList[i];
            if (tmp.slot != pSlot)
                continue;

            return tmp;
        }

        return null;
    }

    public override void OnEnter()
    {
        SetInteraction();
        UpdateManagerBtns();
    }

    /// <summary>
    /// Leaves edit mode for the first notice found with its cancel button showing. Only button
    /// state is reset; the edited text is not restored.
    /// </summary>
    public override void OnLeave()
    {
        if (NOTICE_COUNT != 0)
        {
            for (int i = 0; i < NOTICE_COUNT; i++)
            {
                if (btnCancels[i].IsActive())
                {
                    UpdateNoticeBtns(i, false);
                    break;
                }
            }
        }

        UpdateHiddenNoticeActive(false);
        base.OnLeave();
    }

    private void SetInteraction()
    {
        // 닫기
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(SingletonWithMono<PopupManager>.Instance.ClosePopup);

        // 공지사항
        btnSetHiddenNotice.onClick.RemoveAllListeners();
        // Toggles the hidden notice panel based on its current active state.
        btnSetHiddenNotice.onClick.AddListener(() => UpdateHiddenNoticeActive(!objHideenNotice.activeInHierarchy));

        // 청원메시지
        inputPost.SetHideListenner(() =>
        {
            // The placeholder sprite is chosen from the raw text, before reformatting, and is
            // cleared when any text is present.
            imgInputPost.sprite = !string.IsNullOrEmpty(inputPost.text) ? null : sprInputPost;
            inputPost.text = GetInputCompelteText(inputPost.text);
        });

        btnPost.onClick.RemoveAllListeners();
        btnPost.onClick.AddListener(OnPost);

        btnRefresh.onClick.RemoveAllListeners();
        btnRefresh.onClick.AddListener(OnRefreshMessageBoard);
    }

    public void InitData(List<FamBoardNotice> pNoticeList, List<FamBoardPost> pPostList)
    {
        noticeList = pNoticeList;
        postList = pPostList;

        UpdateNotices();
        UpdatePosts();
    }

    private void UpdateManagerBtns()
    {
        // Editing rights are granted only when the user's auth is below 8. Non-managers get no
        // modify buttons and no notice listeners.
        bManage = GameLib.NetManager.user.auth < 8;

        for (int i = 0; i < NOTICE_COUNT; i++)
            btnModifys[i].gameObject.SetActive(bManage);

        if (!bManage)
            return;

        for (int i = 0; i < NOTICE_COUNT; i++)
        {
            // Copies the loop variable so each lambda captures its own index. Without the copy,
            // every slot's handlers would share the final loop value.
            int idx = i;

            inputNotices[idx].SetHideListenner(() =>
            {
                // Disables the field again when editing ends, so it can only be reopened through
                // the modify button.
                inputNotices[idx].enabled = false;
                inputNotices[idx].text = GetInputCompelteText(inputNotices[idx].text);
            });

            btnModifys[idx].onClick.RemoveAllListeners();
            btnModifys[idx].onClick.AddListener(() =>
            {
                // A visible cancel button means the slot is already being edited, so a second
                // press submits the notice. Either way, UpdateNoticeBtns(idx, true) then keeps the
                // slot in edit mode until OnNotice's reply resets it.
                if (btnCancels[idx].IsActive())
                {
                    OnNotice(idx);
                }
                else
                {
                    inputNotices[idx].enabled = true;
                    EventSystem.current.SetSelectedGameObject(inputNotices[idx].gameObject, null);
                    inputNotices[idx].OnPointerClick(null);
                }

                UpdateNoticeBtns(idx, true);
            });

            btnCancels[idx].onClick.RemoveAllListeners();
            btnCancels[idx].onClick.AddListener(() =>
            {
                UpdateNoticeBtns(idx, false);
                // Restores the server's text for the slot. If the slot has no notice, the edited
                // text stays in the field.
                FamBoardNotice tmpPost = GetFamBoardNotice(idx + 1);
                if (null == tmpPost)
                    return;

                inputNotices[idx].text = tmpPost.notice;
            });
        }
    }

    /// <summary>
    /// While one slot is being edited, the other slots' modify buttons are locked. The edited slot
    /// switches its label between "change" and "complete" and shows its cancel button.
    /// </summary>
    private void UpdateNoticeBtns(int pIdx, bool pIsEditing)
    {
        for (int i = 0; i < NOTICE_COUNT; i++)
        {
            if (i == pIdx)
                continue;

            btnModifys[i].interactable = !pIsEditing;
        }

        txtModifys[pIdx].text = !pIsEditing ? NetTable.GetUITxt("board_change") : NetTable.GetUITxt("board_complete");
        btnCancels[pIdx].gameObject.SetActive(pIsEditing);
    }

    private void UpdateNotices()
    {
        for (int i = 0; i < NOTICE_COUNT; i++)
        {
            FamBoardNotice notice = GetFamBoardNotice(i + 1);
            if (notice != null)
                inputNotices[i].text = notice.notice;
        }
    }

    /// <summary>
    /// Resets the paging state from a fresh first page. lastSeq becomes the last post's post_seq,
    /// and the grid receives the list, the manager flag, the delete callback and the page request
    /// callback.
    /// </summary>
    private void UpdatePosts()
    {
        bool bActive = postList.Count > 0;
        bCompleteLoad = false;
        lastSeq = !bActive ? 0 : postList[postList.Count - 1].post_seq;
        objGrid.SetActive(bActive);
        if (bActive)
        {
            grid.SetRemovePostListener((int pPostSeq) => { OnRemovePost(pPostSeq); });
            grid.SetCondition(postList, bManage);
            grid.Init(bCompleteLoad, (bool bNext) => { RequestPostList(bNext); });
        }
    }

    private void UpdateHiddenNoticeActive(bool pIsActive)
    {
        objHideenNotice.SetActive(pIsActive);
        // Flips the arrow vertically (y = -1) while the panel is open.
        transArrow.localScale = !pIsActive ? new Vector3(1, 1, 1) : new Vector3(1, -1, 1);
    }
    #endregion

    #region Func
    /// <summary>
    /// Reformats input into at most one line break, applies the chat banword filter, and returns
    /// the result. With no break, a string longer than 24 characters gets a break inserted at index
    /// 24. For example, 30 characters become 24 + 6.
    /// </summary>
    private string GetInputCompelteText(string pText)
    {
        StringBuilder tmpInputText = new StringBuilder(pText);

        int nFind = -1;
        int nRemoved = 0;

        nFind = pText.IndexOf(CH_NEW_LINE);
        if (-1 == nFind)
        {
            if (pText.Length > LINE_MAX_SIZE)
                tmpInputText.Insert(LINE_MAX_SIZE, CH_NEW_LINE);
        }
        else
        {
            // 이후 줄바꿈은 모두 띄어쓰기로 변경
            tmpInputText.Replace(CH_NEW_LINE, ' ', nFind + 1, pText.Length - (nFind + 1));

            bool bNewLineOut = (nFind > LINE_MAX_SIZE);
            int nRemain = pText.Length - (nFind + 1);

            if (bNewLineOut || nRemain > LINE_MAX_SIZE)
            {
                // If the first line is too long, the break moves to index 24. If only the second
                // line is too long, the break moves so that the last 24 characters fall on the
                // second line. Example: "abc\n" plus 30 characters gives nFind 3 and nRemain 30,
                // so nRemoved is 9. With the break removed, lines of 9 and 24 characters remain.
                nRemoved = !bNewLineOut ? nFind + (nRemain - LINE_MAX_SIZE) : LINE_MAX_SIZE;
                // The old break is removed before inserting the new one. The insert index is
                // computed as if that character were already gone.
                tmpInputText.Remove(nFind, 1);
                tmpInputText.Insert(nRemoved, CH_NEW_LINE);
            }
        }

        return FilterHelper.ReplaceBanword(tmpInputText.ToString(), FilterHelper.FilterType.CHAT);
    }

    /// <summary>
    /// Called by the grid to load more posts. It does nothing after an empty page has marked
    /// loading complete, or when pIsNext is false.
    /// </summary>
    void RequestPostList(bool pIsNext)
    {
        if (bCompleteLoad)
            return;

        if (!pIsNext)
            return;

        UISceneController.Instance.TCPLoader(true);
        GameLib.NetManager.ReqFamMessageBoardPost(lastSeq, (ErrorCode pError, List<FamBoardPost> pPostList) =>
        {
            UISceneController.Instance.TCPLoader(false);
            if (pError == ErrorCode.OK)
            {
                // An empty page stops all further paging until UpdatePosts resets the flag.
                // Otherwise the new posts are appended and the cursor moves to the last post
                // returned.
                bCompleteLoad = pPostList.Count == 0;
                if (!bCompleteLoad)
                {
                    grid.AddItemList(pPostList);
                    lastSeq = pPostList[pPostList.Count - 1].post_seq;
                }
            }
            else ShowErrorCode(pError);
        });
    }

    /// <summary>
    /// Reloads the notices, then the first page of posts (cursor 0). The loader stays up across
    /// both requests. The screen is rebuilt only if both succeed; the first failure shows its error
    /// and stops the chain.
    /// </summary>
    void OnRefreshMessageBoard()
    {
        UISceneController.Instance.TCPLoader(true);
        GameLib.NetManager.ReqFamMessageBoardNotice(delegate (ErrorCode pNoticeErrCode, List<FamBoardNotice> pNoticeList)
        {
            if (ErrorCode.OK != pNoticeErrCode)
            {
                UISceneController.Instance.TCPLoader(false);
                ShowErrorCode(pNoticeErrCode);
                return;
            }

            GameLib.NetManager.ReqFamMessageBoardPost(0, delegate (ErrorCode pPostErrCode, List<FamBoardPost> pPostList)
            {
                UISceneController.Instance.TCPLoader(false);
                if (ErrorCode.OK != pPostErrCode)
                {
                    ShowErrorCode(pPostErrCode);
                    return;
                }

                InitData(pNoticeList, pPostList);
            });
        });
    }

    /// <summary>
    /// Sends slot pIdx + 1's text, then refetches all notices and leaves edit mode once they
    /// arrive. Whitespace-only text is rejected with an alert, while an empty string passes the
    /// check and is sent.
    /// </summary>
    void OnNotice(int pIdx)
    {
        if (!string.IsNullOrEmpty(inputNotices[pIdx].text) && string.IsNullOrEmpty(inputNotices[pIdx].text.Trim()))
        {
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                                                                        new Vector2(700.0f, 400.0f),
                                                                        NetTable.GetUITxt("mailbox_description"),
                                                                        32,
                                                                        "message_btn_confirm",
                                                                        "message_btn_cancel"), null);
            return;
        }

        UISceneController.Instance.TCPLoader(true);
        GameLib.NetManager.ReqFamSetBoardNotice((pIdx + 1), inputNotices[pIdx].text, (ErrorCode pSetErrCode) =>
        {
            if (ErrorCode.OK != pSetErrCode)
            {
                UISceneController.Instance.TCPLoader(false);
                ShowErrorCode(pSetErrCode);
                return;
            }

            GameLib.NetManager.ReqFamMessageBoardNotice(delegate (ErrorCode pErrCode, List<FamBoardNotice> pNoticeList)
            {
                UISceneController.Instance.TCPLoader(false);
                if (ErrorCode.OK == pErrCode)
                {
                    noticeList = pNoticeList;
                    UpdateNotices();
                    UpdateNoticeBtns(pIdx, false);
                }
                else ShowErrorCode(pErrCode);
            });
        });
    }

    /// <summary>
    /// Unlike OnNotice, both empty and whitespace-only posts are rejected.
    /// </summary>
    void OnPost()
    {
        if (string.IsNullOrEmpty(inputPost.text) || string.IsNullOrEmpty(inputPost.text.Trim()))
        {
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                                                                        new Vector2(700.0f, 400.0f),
                                                                        NetTable.GetUITxt("mailbox_description"),
                                                                        32,
                                                                        "message_btn_confirm",
                                                                        "message_btn_cancel"), null);
            return;
        }

        UISceneController.Instance.TCPLoader(true);
        GameLib.NetManager.ReqFamSetBoardPost(inputPost.text, (ErrorCode pSetErrCode) =>
        {
            if (ErrorCode.OK != pSetErrCode)
            {
                UISceneController.Instance.TCPLoader(false);
                ShowErrorCode(pSetErrCode);
                return;
            }

            // After a successful post, the board reloads from the first page. The input is cleared
            // and its placeholder sprite restored only when that reload succeeds.
            GameLib.NetManager.ReqFamMessageBoardPost(0, (ErrorCode pErrCode, List<FamBoardPost> pPostList) =>
            {
                UISceneController.Instance.TCPLoader(false);
                if (ErrorCode.OK == pErrCode)
                {
                    inputPost.text = string.Empty;
                    imgInputPost.sprite = sprInputPost;

                    postList = pPostList;
                    UpdatePosts();
                }
                else ShowErrorCode(pErrCode);
            });
        });
    }

    /// <summary>
    /// Deletes a post from the server, and on success removes it from the grid. postList is then
    /// read after grid.RemoveItem: an empty list hides the grid, and otherwise lastSeq is reset to
    /// the last entry's post_seq.
    /// </summary>
    void OnRemovePost(int pPostSeq)
    {
        UISceneController.Instance.TCPLoader(true);
        GameLib.NetManager.ReqFamDelBoardPost(pPostSeq, (ErrorCode pErrCode) =>
        {
            UISceneController.Instance.TCPLoader(false);
            if (ErrorCode.OK == pErrCode)
            {
                grid.RemoveItem(pPostSeq);

                if (postList.Count == 0)
                {
                    objGrid.SetActive(false);
                    return;
                }

                lastSeq = postList[postList.Count - 1].post_seq;
                return;
            }

            ShowErrorCode(pErrCode);
        });
    }

    /// <summary>
    /// Shows a confirm alert whose message is the system text looked up by the error code's enum
    /// name.
    /// </summary>
    void ShowErrorCode(ErrorCode errCode)
    {
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                                                            new Vector2(700.0f, 400.0f),
                                                            NetTable.GetSystemTxt(errCode.ToString()),
                                                            32,
                                                            "message_btn_confirm",
                                                            "message_btn_cancel"), null);
    }

    #endregion
}
