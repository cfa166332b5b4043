/*
 * A popup that pages through a couple's bank book history from the server, filtered by a date
 * order and a gender order picked in two dropdowns. On entry, SetInteraction fills both dropdowns,
 * resets them to index 0 and forces a request for page 1. ReqRankList sends the current filter
 * strings with a page number and, on success, stores the page and passes the list to UpdateGrid.
 * The grid's paging callback asks for the previous or next page through WaitForRequest, which
 * shares the bWaitRequest flag with the reply handler.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GameLib;
using static GameLib.NetData;
using System.Collections;
using UnityEngine.Events;

public class PopCoupleBankBook : GameLib.UIBasePopup
{
    public Button btnClose;

    [SerializeField]
    DropdownControllable dropdownOrderDate;
    [SerializeField]
    DropdownControllable dropdownOrderGender;

    public ExtendScrollCoupleBankBook grid;

    private CoupleBankBookData data;

    /// <summary>
    /// Filter values sent to the server; each dropdown index selects one entry from its array.
    /// </summary>
    private string[] orderDateStrs;
    private string[] orderGenderStrs;
    /// <summary>
    /// Current selections; UpdateDropdown compares against these so an unchanged selection sends no
    /// request.
    /// </summary>
    private string strOrderDate;
    private string strOrderGender;

    /// <summary>
    /// Page of the last applied reply; it stays 0 until a reply is applied, and while it is 0 the
    /// grid callback ignores paging.
    /// </summary>
    private int nowPage = 0;
    /// <summary>
    /// Chooses the count given to grid.Init: 0 when set, the list count when cleared.
    /// </summary>
    private bool bShowFirstItem = false;
    /// <summary>
    /// Set once a reply comes back empty; it blocks next-page requests until a filter change clears
    /// it.
    /// </summary>
    private bool bLastPage = false;
    /// <summary>
    /// Set by WaitForRequest and cleared by every server reply, success or error.
    /// </summary>
    private bool bWaitRequest = false;

    /// <summary>
    /// 커맨드 팝업창 진입.
    /// </summary>
    public override void OnEnter()
    {
        SetInteraction();
    }

    private void SetInteraction()
    {
        {
            dropdownOrderDate.ClearOptions();

            var optionDataList = new System.Collections.Generic.List<DropdownControllable.OptionData>();

            // Option text keys start at 12 for date orders, so the second entry reads
            // "coupe_heartcoin_des13".
            for (int i = 0; i < orderDateStrs.Length; i++)
            {
                optionDataList.Add(new DropdownControllable.OptionData
                    (new System.Collections.Generic.List<string>
                        {
                            NetTable.GetUITxt(string.Format("coupe_heartcoin_des{0}", 12 + i))
                        }
                    )
                );
            }
            
            dropdownOrderDate.AddOptions(optionDataList);
        }
        {
            dropdownOrderGender.ClearOptions();

            var optionDataList = new System.Collections.Generic.List<DropdownControllable.OptionData>();

            // Gender option keys start at 14, so the first entry reads "coupe_heartcoin_des14".
            for (int i = 0; i < orderGenderStrs.Length; i++)
            {
                optionDataList.Add(new DropdownControllable.OptionData
                    (new System.Collections.Generic.List<string>
                        {
                            NetTable.GetUITxt(string.Format("coupe_heartcoin_des{0}", 14 + i))
                        }
                    )
                );
            }

            dropdownOrderGender.AddOptions(optionDataList);
        }

        // Clearing before the reset and re-adding afterwards keeps repeated OnEnter calls from
        // stacking handlers.
        dropdownOrderDate.onValueChanged.RemoveAllListeners();
        dropdownOrderGender.onValueChanged.RemoveAllListeners();

        dropdownOrderGender.value = dropdownOrderDate.value = 0;

        // The bounds check falls back to string.Empty when an array has no entries.
        strOrderDate = orderDateStrs.Length > dropdownOrderDate.value ? orderDateStrs[dropdownOrderDate.value] : string.Empty;
        strOrderGender = orderGenderStrs.Length > dropdownOrderGender.value ? orderGenderStrs[dropdownOrderGender.value] : string.Empty;

        dropdownOrderDate.onValueChanged.AddListener(delegate (int pValue)
        {
            UpdateDropdown(pValue, dropdownOrderGender.value);
        });
        dropdownOrderGender.onValueChanged.AddListener(delegate (int pValue)
        {
            UpdateDropdown(dropdownOrderDate.value, pValue);
        });

        // After the assignments above, the strings already match index 0, so only bForce makes
        // this first request happen.
        UpdateDropdown(dropdownOrderDate.value, dropdownOrderGender.value, true);

        // Cleared first so that re-entering does not add a second close handler.
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(delegate ()
        {
            PopupManager.Instance.ClosePopup();
        });
	}

    public void InitData(CoupleBankBookData pData)
    {
        this.data = pData;
		
        UpdateText();
    }

    /// <summary>
    /// 텍스트 갱신.
    /// </summary>
    public void UpdateText()
    {
    }

    /// <summary>
    /// Requests only when both indices are in range; for example, picking date index 1 while gender
    /// stays put changes strOrderDate and requests page 1.
    /// </summary>
    private void UpdateDropdown(int pOrderDateIdx, int pOrderGenderIdx, bool bForce = false)
    {
        if (orderDateStrs.Length > pOrderDateIdx && orderGenderStrs.Length > pOrderGenderIdx)
        {
            {
                if (!strOrderGender.Equals(orderGenderStrs[pOrderGenderIdx]) || !strOrderDate.Equals(orderDateStrs[pOrderDateIdx]))
                {
                    strOrderGender = orderGenderStrs[pOrderGenderIdx];
                    strOrderDate = orderDateStrs[pOrderDateIdx];

                    ReqRankList(1);
                    bShowFirstItem = true;

                    bLastPage = false;
                }
                else if(bForce)
                {
                    strOrderGender = orderGenderStrs[pOrderGenderIdx];
                    strOrderDate = orderDateStrs[pOrderDateIdx];

                    ReqRankList(1);
                    bShowFirstItem = true;

                    bLastPage = false;
                }
            }
        }
    }

    private void UpdateGrid(bool pEmpty, CoupleBankBookData pBankBookData)
    {
        {
            grid.SetCondition(pBankBookData);
            grid.Init(!bShowFirstItem ? pBankBookData.list.Count : 0, false, (bool bNextPage)
            => {
                // No reply has been applied yet.
                if (0 == nowPage)
                {
                    // 아무것도 없었을 경우 이녀석을 무시한다.
                    return;
                }
                else if (!bNextPage && nowPage > 1)
                {
                    bShowFirstItem = false;

                    StartCoroutine(WaitForRequest(nowPage - 1));
                    
                    return;
                }
                else if (bNextPage)
                {
                    if (!bLastPage)
                    {
                        bShowFirstItem = true;

                        StartCoroutine(WaitForRequest(nowPage + 1));
                    }
                    return;
                }
            });
        }
    }

    /// <summary>
    /// Shows a loader, waits on WaitSecond.Get(0.5f), then requests the page; a second call exits
    /// early while the flag is set.
    /// </summary>
    IEnumerator WaitForRequest(int page)
    {
        if (bWaitRequest)
        {
            yield break;
        }
        bWaitRequest = true;

        UISceneController.Instance.CompueteLoader(true, false);

        yield return WaitSecond.Get(0.5f);

        UISceneController.Instance.CompueteLoader(false, false);
        ReqRankList(page);
    }

    private void ReqRankList(int reqPage)
    {
        // The TCP loader stays up until the reply arrives, whether it succeeds or fails.
        UISceneController.Instance.TCPLoader(true);

        GameLib.NetManager.ReqGetCoupleBankBookHistory(strOrderGender, strOrderDate, reqPage, delegate (GameLib.NetManager.ErrorCode errCode, CoupleBankBookData pList)
        {
            UISceneController.Instance.TCPLoader(false);
            bWaitRequest = false;

            if (NetManager.ErrorCode.Success == errCode)
            {
                // A null list leaves paging state as it was.
                if (null == pList)
                {
                    return;
                }

                // If page 4 comes back empty, bLastPage is set, bEmpty is false, and the grid and
                // nowPage stay on page 3; if page 1 is empty, the grid is rebuilt with the empty
                // list.
                bLastPage = (0 == pList.list.Count);

                bool bEmpty = (reqPage <= 1 && 0 == pList.list.Count);

                if (!bLastPage || bEmpty)
                {
                    nowPage = reqPage;
                    UpdateGrid(bEmpty, pList);
                }
            }
            else
            {
                // Alert text is looked up by the error code's string form.
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam
                (
                    AlertBox.AlertType.CONFIRM, new Vector2(700, 400),
                    NetTable.GetSystemTxt(errCode + ""), 32,
                    "message_btn_confirm", "message_btn_cancel",
                    string.Empty, string.Empty
                ), delegate (AlertBox.UserSelect select)
                {
                    // Only ERROR_COUPLE_NOT_2 answered with Yes triggers a couple info refresh.
                    if(NetManager.ErrorCode.ERROR_COUPLE_NOT_2 == errCode && AlertBox.UserSelect.Yes == select)
                    {
                        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_COUPLE_INFO, new object[] { MainUICouple.Category.NOT });        // NOT 로 리프레쉬
                    }
                } );
            }
        }
        );
    }

    /// <summary>
    /// Shows the same confirm alert as the request error path, without a selection handler.
    /// </summary>
    private void ShowErrCode(GameLib.NetManager.ErrorCode code)
    {

        UISceneController.Instance.AlertBox(new AlertBox.AlertParam
        (AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(code + ""), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
    }
}
