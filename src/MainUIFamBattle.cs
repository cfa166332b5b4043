/*
 * Shows a battle between two fams, blue and red, across five camps, and lets the player open a
 * camp or a fam's details. OnEnter wires the buttons and then calls InitData. InitData either uses
 * the campInfo it already has or requests it from the server, and the request's callback calls
 * InitData again. With data in place, InitData fills the names, the per-camp bars, the counts, the
 * NPC icons and the end state. Leaving runs LeaveProcess, which refreshes the user's own fam data
 * through chained callbacks, waits until they finish, and then hands the results to DoBack for
 * navigation.
 */
using GameLib;
using static GameLib.NetData;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 연맹전
/// </summary>
public class MainUIFamBattle : UIBaseState
{
    /// <summary>
    /// Can be set from outside before entry. OnLeave clears it, so every later entry requests fresh
    /// data unless it is set again.
    /// </summary>
    [HideInInspector] public FamCamp campInfo;
    /// <summary>
    /// Filled in InitData from the entries whose blue_red is 0 (blue) and 1 (red).
    /// </summary>
    private FamCampStatus blueFam;
    private FamCampStatus redFam;

    public GameObject objOverlap;
    public GameObject objBattleEnd;
    public GameObject objWinMark;
    public UIBaseState prevPage;
    public Sprite sprRed;
    public Sprite sprBlue;

    public Button[] btnSelects;
    public Button[] btnFamInfos;
    public Image[] imgNpcs;
    public Image[] imgCaptured;
    public Image[] bgNPC;
    public Text[] txtValues;
    public Image imgTotal;

    public Text txtFamName_1;
    public Text txtFamName_2;
    public Text txtCaptured;
    public Text txtRemainCnt;
    public Text txtWinFamNm;
    public Text txtRemainTime;
    public Text txtWinReward;

    private int remainCnt;
    /// <summary>
    /// Written by UpdateCaptured and read by SetBattleEnd, so UpdateCaptured must run first.
    /// </summary>
    private string strWinfam;
    protected override void OnDisable()
    {
        base.StopCoroutine("UpdateBattleRemainTime");
    }

    /// <summary>
    /// Listeners are wired before InitData so the buttons are ready by the time the data is drawn.
    /// </summary>
    public override void OnEnter()
    {
        SetInteraction();
        gameObject.SetActive(true);
        objOverlap.SetActive(true);
        InitData();
    }

    public override void OnLeave()
    {
        // Restores back navigation, which OnPrevLeave blocked while its leave requests were
        // running.
        UISceneController.Instance.IsAllowMoveBack = true;
        campInfo = null;
        objOverlap.SetActive(false);

        gameObject.SetActive(false);
    }

    /// <summary>
    /// onCallBack is not invoked here; leaving finishes in LeaveProcess and DoBack.
    /// </summary>
    public override void OnPrevLeave(Action onCallBack = null)
    {
        UISceneController.Instance.IsAllowMoveBack = false;

        StartCoroutine(LeaveProcess());
    }

    private void SetInteraction()
    {
        for (int i = 0; i < btnSelects.Length; i++)
        {
            // Holds the camp number 1 to 5 in a per-iteration local, so each closure keeps its own
            // value instead of the shared loop variable.
            int capture = i + 1;
            btnSelects[i].onClick.RemoveAllListeners();
            btnSelects[i].onClick.AddListener(() => 
            {
                FamStageParam stgParam = NetTable.GetFamStageParam(capture);

                int blueScore = 0;
                int redScore = 0;

                // Any camp number outside 1 to 5 leaves both scores at zero.
                switch(capture)
                {
                    case 1:
                        blueScore = blueFam.camp1;
                        redScore = redFam.camp1;
                        break;
                    case 2:
                        blueScore = blueFam.camp2;
                        redScore = redFam.camp2;
                        break;
                    case 3:
                        blueScore = blueFam.camp3;
                        redScore = redFam.camp3;
                        break;
                    case 4:
                        blueScore = blueFam.camp4;
                        redScore = redFam.camp4;
                        break;
                    case 5:
                        blueScore = blueFam.camp5;
                        redScore = redFam.camp5;
                        break;
                }

                bool bIsRival = blueFam.fam_nm.Equals(NetManager.user.fam_nm);
                // Ties go to red: with blue 3 and red 3 the red name is passed on.
                string sFamName = blueScore <= redScore ? redFam.fam_nm : blueFam.fam_nm;

                // After ChangePage, current is the ready page, and InitData is called on that
                // component.
                UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_FAM_BATTLE_READY, false, true, false);
                UISceneController.Instance.current.GetComponent<MainUIFamBattleReady>().InitData(
                    bIsRival
                    , sFamName
                    , blueScore
                    , redScore
                    , remainCnt
                    , stgParam);
            });
        }

        for(int i=0; i < btnFamInfos.Length; i++)
        {
            // Index 0 opens the blue fam; any other index opens the red fam (see OnFamInfo).
            int capture = i;
            btnFamInfos[capture].onClick.RemoveAllListeners();
            btnFamInfos[capture].onClick.AddListener(() => 
            {
                OnFamInfo(capture);
            });
        }
    }

    private void InitData()
    {
        // Exactly two camp statuses are needed. Any other count triggers a request whose success
        // path calls back into InitData only when the count is two, and otherwise returns to the
        // main page.
        if (campInfo == null || campInfo.camp_status == null || campInfo.camp_status.Count != 2)
            RequestFamBattleInfo();
        else if(campInfo.camp_status.Count == 2)
        {
            blueFam = GetCampStatus(0);
            redFam = GetCampStatus(1);
            remainCnt = campInfo.remain_cnt;
            txtWinReward.text = string.Format( NetTable.GetUITxt("fam_battle_reward"), campInfo.win_fp);
            UpdateFamInfo();
            UpdateCaptured();
            UpdateRemainCnt();
            UpdateNpcInfo();
            // Runs last because it reads strWinfam, which UpdateCaptured sets.
            SetBattleEnd();
        }
    }

    /// <summary>
    /// Linear search that returns the first status with the given blue_red value, or null if none
    /// matches.
    /// </summary>
    private FamCampStatus GetCampStatus(int pBlueRedCheck)
    {
        for (int i = 0; i < campInfo.camp_status.Count ; i++)
        {
            if (campInfo.camp_status[i].blue_red == pBlueRedCheck)
                return campInfo.camp_status[i];
        }
        return null;
    }

    private void SetBattleEnd()
    {
        // A flag of 0 marks the battle as ended. The overlay, the result text and the countdown
        // appear only then. A calc_yn of "n" shows the winner name and mark; otherwise the
        // processing text is shown.
        bool bIsEnd = campInfo.flag == 0;
        objBattleEnd.SetActive(bIsEnd);
        if (bIsEnd)
        {
            bool bProcess = campInfo.calc_yn.Equals("n");
            txtWinFamNm.text = bProcess ? strWinfam : NetTable.GetUITxt( "fam_battle_start_result_processing");
            objWinMark.SetActive(bProcess);
            StartCoroutine(UpdateBattleRemainTime());
        }
    }

    private IEnumerator UpdateBattleRemainTime()
    {
        int remainTime = campInfo.remain_sec; // 초
        int hour;
        int minute;

        // Ticks once a minute while the page is visible, so the display can lag up to 59 seconds.
        // The shown time stops at zero, and the countdown ends there.
        while(gameObject.activeInHierarchy == true)
        {
            // Example: remain_sec 7384 gives hour 7384/3600 = 2, then 7384 - 7200 = 184, and
            // 184/60 floors to 3 minutes. A negative value is clamped to 0 and shows 0 and 0.
            minute = Mathf.Max(remainTime, 0);

            hour = minute / 3600;
            minute -= hour * 3600;
            minute = Mathf.FloorToInt(minute / 60f);
            txtRemainTime.text = string.Format(NetTable.GetUITxt("fam_battle_start_result_recommend"), hour, minute);

            if (remainTime <= 0)
                yield break;

            yield return WaitSecond.Get(60f);

            remainTime -= 60;
        }
    }

    private void RequestFamBattleInfo()
    {
        // The loader is shown here and hidden first thing in the callback, whatever the result.
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqInQueryFamCampStatus((pErrCode, campInfos) => 
        {
            UISceneController.Instance.TCPLoader(false);

            switch (pErrCode)
            {
                case NetManager.ErrorCode.ERR_SUCCESS:
                    if (campInfos.camp_status.Count == 2)
                    {
                        campInfo = campInfos;
                        InitData();
                    }
                    else
                    {
                        // A successful reply without two statuses can't be drawn, so the page is
                        // left.
                        UISceneController.Instance.BackToMain();
                    }
                    break;
                default:
                    ShowErrorCode(pErrCode);
                    UISceneController.Instance.BackToMain();
                    break;
            }
        });
    }

    private void UpdateFamInfo()
    {
        txtFamName_1.text = blueFam.fam_nm;
        txtFamName_2.text = redFam.fam_nm;
    }

    private void UpdateCaptured()
    {
        // blue and red count the camps each side leads; a tie counts for red.
        float blue = 0, red = 0;
        int[] blueScore = new int[] { blueFam.camp1, blueFam.camp2, blueFam.camp3, blueFam.camp4, blueFam.camp5 };
        int[] redScore = new int[] { redFam.camp1, redFam.camp2, redFam.camp3, redFam.camp4, redFam.camp5 };

        float calc = 0;
        float fPer = 0;
        bool isBlueCheck = NetManager.user.fam_nm == blueFam.fam_nm;

        int i = 0;
        // bgNPC and txtValues need at least as many entries as imgCaptured, and imgCaptured at
        // most five, matching the five score slots.
        while (i < imgCaptured.Length)
        {
            // calc is the camp's total score and fPer is blue's share. Example: blue 30 and red 10
            // give 30/40 = 0.75.
            calc = blueScore[i] + redScore[i];
            if (0 == calc)
            {
                fPer = 0.5f;    // 분모가 0일 경우의 예외 : 50%로 하자
            }
            else
            {
                fPer = (float)blueScore[i] / calc;
            }

            if (blueScore[i] > redScore[i])
                blue++;
            else
                red++;

            imgCaptured[i].fillAmount = fPer;
            // Exactly 0.5, including the 0 + 0 case, shows the red sprite.
            bgNPC[i].sprite = fPer > 0.5f ? sprBlue : sprRed;
            // The percentage is shown from the user's side: 0.75 shows "75%" to a blue member and
            // "25%" to everyone else. N0 rounds to a whole number.
            txtValues[i].text = string.Format("{0:N0}%", isBlueCheck ? fPer * 100 : (1 - fPer) * 100) ;
            i++;
        }

        // Equal camp counts name red, the same way ties are handled per camp.
        strWinfam = red < blue ? blueFam.fam_nm : redFam.fam_nm;
        calc = 5;
        // The share uses a fixed denominator of 5: three blue camps give 0.6, so the superiority
        // text names blue, while two give 0.4 and name red.
        fPer = blue / calc;
        imgTotal.fillAmount = fPer;

        string txt = NetTable.GetUITxt("fam_battle_superiority");
        txtCaptured.text = fPer > 0.5f ? string.Format(txt , blueFam.fam_nm) : string.Format(txt , redFam.fam_nm);
    }

    private void UpdateRemainCnt()
    {
        txtRemainCnt.text = string.Format(NetTable.GetUITxt("fam_battle_start_number"), remainCnt);
    }

    private void UpdateNpcInfo()
    {
        string npcItem = string.Empty;
        string npcStrNm = string.Empty;
        int i = 0;
        while(i < imgNpcs.Length)
        {
            // Icons come by zero-based index from each stage param's npc1sn, while the select
            // buttons look up params by camp number through GetFamStageParam.
            FamStageParam param = NetTable.GetFamStageParamIndex(i);
            npcItem = param.npc1sn;
            npcStrNm = UIHelper.GetIconPath(UIHelper.ICO.npc, npcItem);
            imgNpcs[i].sprite = ResourceManager.LoadSpriteICO(npcStrNm);
            i++;
        }
    }

    private void OnFamInfo(int pIdx)
    {
        int famIdx;

        switch (pIdx)
        {
            case 0: famIdx = blueFam.fam_seq; break;
            default: famIdx = redFam.fam_seq; break;
        }

        // A non-positive fam_seq sends no request.
        if (famIdx <= 0 ) return;

        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqFAM_MemberWithInfo(famIdx, false, (NetManager.ErrorCode errCode, List<FamInfo> pInfo, List<Friend> pList, List<FamWeekUserInfo> pTodayInfo) =>
        {
            UISceneController.Instance.TCPLoader(false);
            if (errCode == NetManager.ErrorCode.ERR_SUCCESS)
            {
                PopFamInfo popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopFamInfo>();
                // Only the first FamInfo entry is shown, together with the member list.
                popup.SetFamInfo(pInfo[0], pList);
            }
            else
            {
                ShowErrorCode(errCode);
            }
        });
    }

    /// <summary>
    /// Waits on callbacks through local flags. completeNet ends the wait and reqSuccess decides how
    /// DoBack navigates. Every path of the nested callbacks must set completeNet, or the loop below
    /// never ends.
    /// </summary>
    private IEnumerator LeaveProcess()
    {
        bool completeNet = false;
        bool reqSuccess = false;
        List<FamInfo> infoList = null;
        List<Friend> memberList = null;
        List<FamWeekUserInfo> weekInfos = null;

        FamAttendStatus attendStatus = null;

        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqFAM_MemberWithInfo(-1, true, (errCode, pInfo, pList, pWeekInfo) =>
        {
            if (errCode == NetManager.ErrorCode.ERR_SUCCESS)
            {
                infoList = pInfo;
                memberList = pList;
                weekInfos = pWeekInfo;
                // An empty list means the user has no fam now: the user's fam fields are reset and
                // the request still counts as a success.
                if (infoList == null || infoList.Count == 0)
                {
                    completeNet = true;
                    reqSuccess = true;

                    NetManager.user.fam_seq = 0;
                    NetManager.user.fam_nm = string.Empty;
                    NetManager.user.auth = 8;
                    NetManager.user.fam_mark = string.Empty;
                    NetManager.user.fam_color = string.Empty;
                    NetManager.user.contribute = 0;
                }
                else if (infoList.Count == 1)
                {
                    Friend pStat = null;

                    // Finds the user's own row in the member list by user_seq. If the user is
                    // missing from it, the user fields are left unchanged.
                    for (int j = 0; j < pList.Count; j++)
                    {
                        if (pList[j].user_seq == NetManager.user.user_seq)
                        {
                            pStat = pList[j];
                            break;
                        }
                    }

                    if (pStat != null)
                    {
                        NetManager.user.fam_seq = pStat.fam_seq;
                        NetManager.user.fam_nm = pStat.fam_nm;
                        NetManager.user.auth = pStat.auth;
                        NetManager.user.fam_color = pStat.fam_color;
                        NetManager.user.fam_mark = pStat.fam_mark;
                        NetManager.user.contribute = pStat.contribute;
                    }

                    // For a single fam, the attendance query and then the badge refresh run in
                    // sequence, and completeNet is set only when the badge callback returns.
                    NetManager.ReqInqueryAttendFam((err, pAttend) =>
                    {
                        if (err == NetManager.ErrorCode.ERR_SUCCESS)
                        {
                            attendStatus = pAttend;
                            NetManager.NewBadgeRefresh((badgeErrCode) =>
                            {
                                if (err == NetManager.ErrorCode.ERR_SUCCESS)
                                    reqSuccess = true;

                                completeNet = true;
                            });
                        }
                        else
                        {
                            completeNet = true;
                        }
                    });
                }
                else
                {
                    // More than one fam, or an error, ends the wait with reqSuccess still false.
                    completeNet = true;
                }
            }
            else
            {
                completeNet = true;
            }
        });

        // Polls once per frame; the loader stays up until the chain finishes.
        while (completeNet == false)
            yield return WaitSecond.EndOfFrame;

        UISceneController.Instance.TCPLoader(false);

        DoBack(reqSuccess, infoList, memberList, attendStatus, weekInfos);
    }

    private void DoBack(bool bSuccessRequest, List<FamInfo> pFamInfos, List<Friend> pFriends, FamAttendStatus pAttends, List<FamWeekUserInfo> pWeekInfos)
    {
        if (UISceneController.Instance == null) return;

        // Failure, or an empty fam list, steps back twice. The empty-list case reaches this path
        // even when reqSuccess is true.
        if (bSuccessRequest == false || pFamInfos == null || pFamInfos.Count <= 0)
        {
            UISceneController.Instance.BackToMain(true);          
            UISceneController.Instance.BackToMain(true);
            return;
        }

        UISceneController.Instance.BackToMain(true);    
        // Assumes that after one step back the current page carries MainUIFam, and hands it the
        // refreshed data.
        UISceneController.Instance.current.GetComponent<MainUIFam>().SetMyFamInfo(pFamInfos[0], pFriends, pAttends, pWeekInfos);
    }

    private void ShowErrorCode(NetManager.ErrorCode errCode)
    {
        // The message is looked up by the error enum's name and shown in a confirm box with no
        // callback.
        UISceneController.Instance.AlertBox(
            new AlertBox.AlertParam(
                AlertBox.AlertType.CONFIRM,
                new Vector2(700, 400),
                NetTable.GetSystemTxt(errCode.ToString()),
                32,
                "message_btn_confirm",
                "message_btn_cancel",
                string.Empty,
                string.Empty),
            null);
    }
}
