using GameLib;
using static GameLib.NetData;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Find-family sub-page: keeps the applied-to (pending) and recommended lists in memory and
/// refreshes both grids from them.
/// </summary>
public class FamSubPageFind : UIBaseState
{
    #region 클래스 변수
    MainUIFam.OnFamDetailCallback onFamDetailCallback = null;   // 패밀리 상세 콜백
    MainUIFam.OnFamJoinCallback onFamJoinCallback = null;       // 패밀리 가입 콜백
    MainUIFam.OnFamJoinCancelCallback onFamJoinCancelCallback = null;       // 패밀리 가입신청 취소 콜백
    #endregion

    #region 컴포넌트 변수
    public MainUIFam famPage;                       // 메인 패밀리 페이지

    public ExtendScrollFamFind gridPend;            // 대기중인 패밀리 리스트
    public ExtendScrollFamFind gridRecommend;       // 패밀리 추천 리스트

    public Button btnCreate;                        // 패밀리 생성 버튼
    public Button btnFindSet;                       // 패밀리 검색 카테고리 설정 버튼
    public Button btnRefresh;                       // 새로고침 버튼
    public Button btnHelp;                          // 패밀리 설명 버튼

    public GameObject objNoFam;                     // 대기 목록 없을 시 메시지
    public NInputFieldCtrl nameInput;               // 패밀리 검색명
    #endregion

    #region 멤버 변수
    List<int> selectCategory;           // 선택된 카테고리

    List<Fam> pendList;                 // 대기중인 패밀리 리스트
    List<Fam> recommendList;            // 추천 패밀리 리스트
    #endregion
    
    /// <summary>
    /// 패밀리 가입신청의 취소 콜백 설정
    /// </summary>
    /// <param name="pCallback"></param>
    public void SetFamJoinCancelCallback(MainUIFam.OnFamJoinCancelCallback pCallback)
    {
        onFamJoinCancelCallback = pCallback;
    }

    /// <summary>
    /// 패밀리 상세 콜백 설정
    /// </summary>
    /// <param name="pCallback"></param>
    public void SetFamDetailListener(MainUIFam.OnFamDetailCallback pCallback)
    {
        onFamDetailCallback = pCallback;
    }

    /// <summary>
    /// 패밀리 가입 콜백 설정
    /// </summary>
    /// <param name="pCallback"></param>
    public void SetFamJoinCallback(MainUIFam.OnFamJoinCallback pCallback)
    {
        onFamJoinCallback = pCallback;
    }

    /// <summary>
    /// 상태 진입
    /// </summary>
	public override void OnEnter()
    {
        gameObject.SetActive(true);

        Initialize();
    }

    /// <summary>
    /// 상태 진출
    /// </summary>
    public override void OnLeave()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 그리드 데이터 갱신
    /// </summary>
    /// <param name="pJoin">가입 여부</param>
    /// <param name="pFamSeq">대상 패밀리의 seq</param>
    public void RefreshGrid(bool pJoin, int pFamSeq)
    {
        Fam reccomendFam = null;
        Fam waitFam = null;

        // A join moves the matching family from the recommend list to the pending list without a
        // new request; an unmatched seq changes nothing.
        if (pJoin)
        {
            // 추천 데이터 리스트에서 가입된 패밀리 찾기
            for (int i = 0; i < recommendList.Count; i++)
            {
                if (recommendList[i].fam_seq == pFamSeq)
                {
                    reccomendFam = recommendList[i];
                    break;
                }
            }

            // 가입되었다면, 대기 리스트에 추가
            if (reccomendFam != null)
            {
                // Both grids are redrawn because the family leaves one list and enters the other.
                recommendList.Remove(reccomendFam);
                if (pendList == null)
                    pendList = new List<Fam>();
                pendList.Add(reccomendFam);

                UpdatePendingList();
                UpdateRecommendList();
            }
        }
        // 대기 리스트에서 가입 취소된 패밀리 찾기
        else
        {
            // Cancel only drops the family from the pending list; it is not put back among the
            // recommendations until the next recommend request.
            for (int i = 0; i < pendList.Count; i++)
            {
                if (pendList[i].fam_seq == pFamSeq)
                {
                    waitFam = pendList[i];
                    break;
                }
            }

            // 가입 취소되었다면, 해당 데이터 삭제
            if (waitFam != null)
            {
                pendList.Remove(waitFam);
                UpdatePendingList();
            }
        }
    }
    #region 클래스 함수
    /// <summary>
    /// 초기화
    /// </summary>
	void Initialize()
    {
        SetInteraction();

        // The recommend request and the pending request run independently, so either grid may be
        // filled first; each callback touches only its own list.
        famPage.ReqRecommendList(selectCategory, nameInput.text,
            delegate (List<Fam> pList)
            {
                recommendList = pList;

                UpdateRecommendList();
            });

        // Only the pending list shows the spinner and an error alert; the recommend request is
        // handed to famPage.
        RequestPendingList();
    }

    /// <summary>
    /// 상호 작용 설정
    /// </summary>
    void SetInteraction()
    {
        // Listeners are cleared first because SetInteraction runs on every OnEnter; without this
        // each visit would add another handler and one click would fire several times.
        btnCreate.onClick.RemoveAllListeners();
        btnCreate.onClick.AddListener(
            delegate
            {
                PopFamCreate popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopFamCreate>();
                popup.SetCreateListener(
                    delegate
                    {
                        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_FAM_INFO);
                    });
            });

        btnFindSet.onClick.RemoveAllListeners();
        btnFindSet.onClick.AddListener(
            delegate
            {
                PopFamCategorySet popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopFamCategorySet>();
                // A null category selection is passed as an empty array, which happens before the
                // user has ever set categories.
                popup.InitData(PopFamCategorySet.SetType.FIND, selectCategory != null ? selectCategory.ToArray() : new int[0], 
                    delegate (List<int> pCateList)
                    {
                        selectCategory = pCateList;

                        famPage.ReqRecommendList(selectCategory, nameInput.text,
                            delegate (List<Fam> pList)
                            {
                                recommendList = pList;

                                UpdateRecommendList();
                            });
                    });
            });

        btnRefresh.onClick.RemoveAllListeners();
        btnRefresh.onClick.AddListener(delegate 
        {
            // 추천 패밀리 리스트 새로고침
            OnRefresh();
        });

        btnHelp.onClick.RemoveAllListeners();
        btnHelp.onClick.AddListener(
            delegate
            {
                PopMainGuide popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopMainGuide>();
                popup.ChangeGuideType(TheGuide.GUIDETYPE.FAM);
            });

        // 가입 추천 리스트 상세보기 콜백 설정
        gridRecommend.SetFamDetailListener(
            delegate (int pSeq)
            {
                if (onFamDetailCallback != null)
                    onFamDetailCallback(pSeq);
            });

        // 가입 추천 리스트 패밀리 가입 콜백 설정
        gridRecommend.SetFamJoinCallback(
            delegate (int pSeq)
            {
                if (onFamJoinCallback != null)
                    onFamJoinCallback(pSeq);
            });

        // 가입 대기 리스트 패밀리 가입 취소 콜백 설정
        gridPend.SetFamJoinCancelCallback(
            delegate (int pSeq)
            {
                if (onFamJoinCancelCallback != null)
                    onFamJoinCancelCallback(pSeq);
            });

        // 가입 대기 리스트 패밀리 상세보기 콜백 설정
        gridPend.SetFamDetailListener(
            delegate (int pSeq)
            {
                if (onFamDetailCallback != null)
                    onFamDetailCallback(pSeq);
            });
    }

    /// <summary>
    /// 새로고침 요청
    /// </summary>
    void OnRefresh()
    {
        // 추천 패밀리 리스트 요청
        famPage.ReqRecommendList(selectCategory, nameInput.text,
            delegate (List<Fam> pList)
            {
                recommendList = pList;

                UpdateRecommendList();
            });
    }

    /// <summary>
    /// 추천 패밀리 목록 갱신
    /// </summary>
    void UpdateRecommendList()
    {
        // The search name is cleared after every recommend update, so it applies only to the
        // request that was already sent.
        nameInput.text = string.Empty;
        gridRecommend.SetCondition(ExtendScrollFamFind.GridType.Recommend, recommendList);
        gridRecommend.Init(true);
    }


    /// <summary>
    /// 가입 신청된 패밀리 목록 갱신
    /// </summary>
    void UpdatePendingList()
    {
        // With zero pending families the grid's parent is hidden and the empty message shown; the
        // grid itself is only rebuilt when there is something to show.
        var noResult = pendList.Count == 0;

        objNoFam.SetActive(noResult);
        gridPend.transform.parent.gameObject.SetActive(!noResult);

        if (!noResult)
        {
            gridPend.SetCondition(ExtendScrollFamFind.GridType.Pend, pendList);
            gridPend.Init(true);
        }
    }

    /// <summary>
    /// 가입 대기중인 패밀리 목록 요청
    /// </summary>
	void RequestPendingList()
    {
        // The loader must be turned off in the callback on both success and failure, or the screen
        // stays blocked.
        UISceneController.Instance.TCPLoader(true);

        NetManager.ReqWaitFAMList((errCode, pFamList) =>
        {
            UISceneController.Instance.TCPLoader(false);

            if (errCode == NetManager.ErrorCode.OK)
            {
                // The server list replaces the local one, dropping any moves made by RefreshGrid
                // before the reply.
                pendList = pFamList;
                UpdatePendingList();
            }
            else
                ShowErrorCode(errCode);
        });
    }
    #endregion

    #region 데이터 함수
    void ShowErrorCode(NetManager.ErrorCode pErr)
    {
        // The error code's enum name is used as the key for the system text shown in the alert.
        var param = new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), GameLib.NetTable.GetSystemTxt(pErr.ToString()), 32,
            "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);
        UISceneController.Instance.AlertBox(param);
    }
    #endregion
}
