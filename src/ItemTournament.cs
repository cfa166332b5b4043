using System;
using System.Collections;
using System.Collections.Generic;
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Item of lobby listing as online tournaments(토너먼트 온라인 방 리스트)
/// </summary>
public class ItemTournament : ScrollItem
{
    /// <summary> Maximum of an item length(아이템의 신청자 닉네임 최대 출력 글자 수) </summary>
    private static readonly int MAX_TITLE_LENGTH = 11;

    /// <summary> the location of each state(펼쳐진 상태) </summary>
    private static readonly int[] EXPAND_Y = new int[2] { 79, 252 };

    /// <summary> the title of the tournament(토너먼트 방 이름) </summary>
    public Text txtTournamentTitle;

    /// <summary> the mode(모드) </summary>
    public Text txtMode;

    /// <summary> the entry count for the tournament(신청 인원) </summary>
    public Text txtEnterCnt;

    /// <summary> reamin tournament time text (토너먼트 진행 남은 시간 표시)</summary>
    public Text txtRemainTime;

    /// <summary> the mode(모드 이미지) </summary>
    public Image imgMode;

    /// <summary> the detail button(상세보기) </summary>
    public Button btnDetail;

    /// <summary> the enter button(신청하기) </summary>
    public Button btnEnter;

    /// <summary> the expand view parent transform(펼처지는 부분의 transform) </summary>
    public Transform transDatailParent;

    /// <summary> the recttransform of the tournament item(토너터먼트 아이템 rectTransform) </summary>
    public RectTransform rectTransformTm;

    /// <summary> the layout element of the tournament item(토너먼트 아이템 layoutElement) </summary>
    public LayoutElement layoutElementTm;

    /// <summary> the end callback when the tournament is ended(종료되었을 경우 호출 되는 콜백 함수) </summary>
    private TournamentUILobby.OnTournemantEndCallback endCallback = null;

    /// <summary> the user tournament object(유저가 등록된 토너먼트 관련 오브젝트. 규정 경기 정보) </summary>
    private UserTournamentInfo.UserTournament userTournament = null;

    /// <summary> the spwan param object(테이블 토너마트 관련 오브젝트. 진행 경도 등 및 부가 정보) </summary>
    private TournamentSpwanParam spwanParam = null;

    /// <summary> check expanded</summary>
    private bool bExpand = false;

    /// <summary>
    /// update the tournament item with the mode sprite and then react to the user's action
    /// (토너먼트 아이템을 모드 이미지로 갱신한후 유저의 액션 리액션을 한다)
    /// </summary>
    /// <param name="pUserTournament">the object of the user's data tournament(유저의 규정경기 데이터 객체)</param>
    /// <param name="pSprMode">the sprite of each mode(각각의 모드 이미지)</param>
    /// <param name="pDetailCallback">detail button callback(상세보기 버튼 콜백 함수)</param>
    /// <param name="pEnterCallback">enter button callback(신청하기 버튼 콜백 함수)</param>
    /// <param name="pEndCallback">end callback(종료되었을 경우 호출 되는 콜백 함수)</param>
    public void OnUpdate(UserTournamentInfo.UserTournament pUserTournament, Sprite pSprMode,
             TournamentUILobby.OnTournamentDetailCallback pDetailCallback, TournamentUILobby.OnTournamentEnterCallback pEnterCallback,
             TournamentUILobby.OnTournemantEndCallback pEndCallback)
    {
        this.userTournament = pUserTournament;  // data(유지해야할 데이터)
        spwanParam = null;

        // There is no break, so if several spawn entries match winner_reward_no, the last one
        // wins.
        foreach (var item in NetTable.GetTournamentSpwanList())
        {
            if (item.ut_id.Equals(pUserTournament.winner_reward_no))
            {
                spwanParam = item;
            }
        }

        txtMode.text = TournamentHelper.GetModeToString(pUserTournament.mode);
        // Without a spawn entry there is no join limit (j_user), so only the entry count is shown.
        txtEnterCnt.text = spwanParam == null ? pUserTournament.entry_cnt.ToString() : string.Format(NetTable.GetUITxt("user_tournament_information_13"), pUserTournament.entry_cnt, spwanParam.j_user);   // number of entering(현재 온라인으로 신청한 인원수)
        imgMode.sprite = pSprMode;   // mode image(모드 이미지)
        bExpand = false;   // the state of expanding(펼쳐진 상태가 아님)

        // This resets both the height and the title to their collapsed form, and sets bExpand
        // again.
        OnDetailInfo(false);   // close the expanding area(펼쳐진 상태에 대해 펼치지 않은 상태 설정)

        // Items are recycled, so old click handlers are cleared to keep them from stacking across
        // bindings.
        btnDetail.onClick.RemoveAllListeners();
        btnDetail.onClick.AddListener(() =>
        {
            // Without a detail callback, the button neither expands nor collapses the item.
            if (pDetailCallback != null)
            {
                // change the expanding state(펼쳐진 상태로 전환)
                if (!bExpand)
                {
                    OnDetailInfo(true);    // open the expanding area(펼쳐진 상태에 대해 펼쳤단 상태로 설정)

                    // A missing spawn or reward entry is passed on as an empty list, never null.
                    TournamentRewardParam tmRewardParam = spwanParam == null ? null : NetTable.GetTournamentRewardParam(spwanParam.ut_id);
                    pDetailCallback(transDatailParent, pUserTournament.utourn_id, pUserTournament.host_user, tmRewardParam == null ? new List<ObtainQtyObj>() : tmRewardParam.rewards);
                }
                else
                {
                    OnDetailInfo(false);    // close the expanding area(펼쳐진 상태에 대해 펼치지 않은 상태 설정)
                }
            }
        });

        // react to the enter button action(신청하기 버튼 액션 리액션)
        btnEnter.onClick.RemoveAllListeners();
        btnEnter.onClick.AddListener(() =>
        {
            // check the password is required or not(비밀번호 필요 여부 체크)
            if (pUserTournament.password_yn.Equals("y"))
            {
                return;
            }

            // call the enter callback(신청하기 버튼 콜백 호출)
            if (pEnterCallback != null)
            {
                pEnterCallback(pUserTournament.utourn_id);
            }
        });

        endCallback = pEndCallback;

        // The coroutine is stopped and started by name, so a reused item drops the countdown of
        // its earlier binding before starting a new one. It starts last: for a tournament that has
        // already ended it calls endCallback at once, which rebuilds the list and may rebind this
        // item.
        StopCoroutine("CalcRemainTime");   // stop calculating the remain time(남은 시간 계산하기 멈춤)
        StartCoroutine("CalcRemainTime");     // start calculating the remain time(남은 시간 계산하기 시작)
    }

    /// <summary>
    /// expand the detail area
    /// (상세보기 부분에 대해 펼치거나 닫기)
    /// </summary>
    /// <param name="pExpand">expanding? shrinking?</param>
    public void OnDetailInfo(bool pExpand)
    {
        // 늘어나는 처리
        rectTransformTm.sizeDelta = new Vector2(rectTransformTm.sizeDelta.x, (bExpand = pExpand) ? EXPAND_Y[1] : EXPAND_Y[0]);
        // preferredHeight has to match sizeDelta, or the layout would size the item back. The item
        // is 79 high when collapsed and 252 when expanded.
        layoutElementTm.preferredHeight = (bExpand ? EXPAND_Y[1] : EXPAND_Y[0]);

        // 제목 변경
        string utournName = userTournament.utourn_name;
        // When collapsed, names of 11 or more characters keep their first 11 and get "..." added.
        // A 14-character name shows 11 characters plus "...", and so does an 11-character name.
        txtTournamentTitle.text = (bExpand ? utournName : (utournName.Length >= MAX_TITLE_LENGTH ? utournName.Substring(0, MAX_TITLE_LENGTH) + "..." : utournName));
    }

    /// <summary>
    /// Calculate the remain tormant time(토너먼트 남은 시간 계산하기)
    /// </summary>
    /// <returns>coroutine callbak function</returns>
    IEnumerator CalcRemainTime()
    {
        // Before the start, only minutes and seconds are shown, so the hours are counted in the
        // minutes: 1 h 05 m left shows as 65:00.
        while (NetManager.ServerTime < userTournament.start_dt)   // not started status yet(미시작 상태) - start 시간이 되면 게임이 시작됨.
        {
            TimeSpan remain = userTournament.start_dt - NetManager.ServerTime;
            txtRemainTime.text = string.Format(NetTable.GetUITxt("user_tournament_information_14"), (int)remain.TotalMinutes, remain.Seconds);
            // The text refreshes every 0.1 s until the start time is reached.
            yield return WaitSecond.Get(0.1f);
        }

        while (NetManager.ServerTime < userTournament.end_dt)   // in the middle of progress(진행 중간 단계)
        {
            TimeSpan remain = userTournament.end_dt - NetManager.ServerTime;
            // The hour format is used only above one full hour. 90 minutes left (TotalHours 1.5)
            // shows 1 h 30 m, while exactly 60 minutes falls to the minute format showing 0 m 0 s.
            // Hours leave out whole days.
            txtRemainTime.text = remain.TotalHours > 1 ? string.Format(NetTable.GetUITxt("user_tournament_information_15"), remain.Hours, remain.Minutes) : string.Format(NetTable.GetUITxt("user_tournament_information_16"), remain.Minutes, remain.Seconds);
            yield return WaitSecond.Get(0.1f);
        }

        // complete status(끝 상태)
        if (endCallback != null)
        {
            // This is reached once, after end_dt has passed, and then the coroutine finishes.
            endCallback(userTournament.utourn_id);
        }
    }
}
