/*
 * Shows a paged ranking list in a popup and fetches neighbouring pages when the scroll grid
 * reports reaching an edge. InitData sets the title, wires the buttons and fills the grid with the
 * page it is given. The grid's edge callback goes to OnNextPage, which starts WaitForRequest; that
 * coroutine waits out any page change, shows a loader briefly, then calls ReqRankList, whose reply
 * refills the grid. OnEnter resets the paging state that these steps share.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;

public class PopNiceRank : UIBasePopup {

    public Button btnClose;

    public Text txtTitle;
    public ExtendScrollNiceUser grid;

    private MainUINiceRank.OnReqDetailCallback onDetailCallback;  
    public void SetDetailListener(MainUINiceRank.OnReqDetailCallback pCallback) {
        onDetailCallback = pCallback;
    }

    private int curPage;
    private string nowSeason;

    private bool bShowFirstItem;
    private bool bLastPage;
    private bool bComputeLoaderShown;

    protected override void OnDisable() {
        // Stopping by name works because the coroutine is started with the string overload; this
        // also ends any pending page request.
        StopCoroutine("WaitForRequest");
        // Hides the loader if the popup closes during the half-second wait, since the coroutine
        // would otherwise never turn it off.
        if (bComputeLoaderShown) {
            bComputeLoaderShown = false;
            UISceneController.Instance.CompueteLoader(false, false);
        }
    }

    public override void OnEnter() {
        curPage = 1;
        bShowFirstItem = true;
        bLastPage = false;
    }

    private void SetInteraction() {
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(PopupManager.Instance.ClosePopup);
        grid.SetDetailListener(OnDetailButton);
    }

    public void InitData(int pCurPage, string pNowSeason, List<InQueryNiceRanking.NiceRank> pList) {
        nowSeason = pNowSeason;

        txtTitle.text = !string.IsNullOrEmpty(pNowSeason) ? 
            string.Format(NetTable.GetUITxt("wonderful_ranking_season"), pNowSeason) : NetTable.GetUITxt("wonderful_ranking");
        SetInteraction();
        UpdateGrid(pCurPage, pList);
    }

    private void ReqRankList(int pReqPage) {
        UISceneController.Instance.TCPLoader(true);

        NetManager.InQueryNiceRanking(pReqPage, nowSeason, (pErrCode, pResult) => {
            UISceneController.Instance.TCPLoader(false);
            if (pErrCode != NetManager.ErrorCode.OK) {
                ShowErrorCode(pErrCode);
                return;
            }

            // An empty reply marks the end: curPage and the grid stay unchanged, and OnNextPage
            // stops asking for later pages.
            bLastPage = pResult.ranking.Count == 0;
            if (!bLastPage) {
                curPage = pResult.page;
                UpdateGrid(pReqPage, pResult.ranking);
            }
        });
    }

    private void UpdateGrid(int pCurPage, List<InQueryNiceRanking.NiceRank> pRankerList) {
        curPage = pCurPage;

        grid.SetRankerCondition(pRankerList, 2.85f, -2.1f);
        // Passes 0 on first display or after moving forward, and the list count after moving back.
        grid.Init(bShowFirstItem ? 0 : pRankerList.Count, false, OnNextPage);
    }

    private void OnNextPage(bool pNext) {
        // A page of 0 turns paging off in both directions.
        if(curPage == 0) {
            return;
        }

        // For example, on page 3 a backward signal requests page 2, while on page 1 it does
        // nothing.
        if (!pNext && curPage > 1) {
            bShowFirstItem = false;
            StartCoroutine("WaitForRequest", curPage - 1);
            return;
        }

        if(pNext) {
            if (bLastPage) {
                return;
            }

            bShowFirstItem = true;
            StartCoroutine("WaitForRequest", curPage + 1);
            return;
        }
    }

    private IEnumerator WaitForRequest(int pReqPage) {
        while (true) {
            // Waits until no page change is running before showing the loader and issuing the
            // request.
            if(UISceneController.Instance.IsChanging) {
                yield return null;
            } else {
                UISceneController.Instance.CompueteLoader(true, false);
                bComputeLoaderShown = true;
                // Keeps the loader up for half a second before sending the request.
                yield return WaitSecond.Get(0.5f);
                bComputeLoaderShown = false;
                UISceneController.Instance.CompueteLoader(false, false);

                ReqRankList(pReqPage);
                break;
            }
        }
    }

    private void ShowErrorCode(NetManager.ErrorCode errCode) {
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f),
            NetTable.GetSystemTxt(errCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
    }

    private void OnDetailButton(long pSeq) {
        if (onDetailCallback != null) {
            onDetailCallback(pSeq);
        }
    }
}
