/*
 * Runs the overlay for a couple stage: the mission targets and how much of each is left, the intro
 * logo, the result screen, the music countdown and the sliding panels. Ready must be given the
 * stage before a clear can happen, because CheckMissionClear and OnExit call into it.
 * InitMissionParam loads coupleParam, which holds the targets. Each UPDATE_ method stores its new
 * count, calls CheckMissionClear, and starts ScoreAddRun to animate the remaining amount. After
 * the mission is cleared, those updates return early until InitUI resets the flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using GameLib;

public class WeddingUI : MonoBehaviour
{
    //weddingparty_frame1, loveparty_frame1
    private static readonly string PREFIX_WEDDING_FRAME = "weddingparty_frame{0}";
    private static readonly string PREFIX_LOVEPARTY_FRAME = "loveparty_frame{0}";
    private static readonly string PREFIX_RESULT_BG = "wplp_bg{0}";

    /// <summary>스테이지 캡쳐 (결과화면 공유)</summary>
    public ScreenCapture capture;
    /// <summary>스킬시트 (감성표현)</summary>
    public Button btnFunEmot;
    /// <summary>공용 매크로 단축채팅</summary>
    public Button btnFunMacro;
    /// <summary>최근 채팅</summary>
    public Button btnFunHotChat;
    /// <summary>결과창 -실패</summary>
    public Button btnFailExit;
    /// <summary>결과창 -성공</summary>
    public Button btnSuccessExit;

    /// <summary>엔비 사이드의 배경</summary>
    public GameObject stageBackground;
    /// <summary>공연장 배경(멤버가 없을 때 대체용 배경)</summary>
    public GameObject stageEmptyBackground;

    /// <summary>로고 연출 (웨딩)</summary>
    public GameObject logoWeddingFxObj;
    /// <summary>로고 연출 (데이트)</summary>
    public GameObject logoLovePartyFxObj;

    /// <summary>미션진행</summary>
    public GameObject objMissionProgress;
    /// <summary>미션 성공</summary>
    public GameObject objMissionClear;
    /// <summary>결과창</summary>
    public GameObject objResult;
    /// <summary>결과창 - 성공</summary>
    public GameObject objResultSuccess;
    /// <summary>결과창 - 실패</summary>
    public GameObject objResultFail;
    /// <summary>결과창 - 겹치기</summary>
    public GameObject objOverlap;
    /// <summary> 연습장에서는 미션 정보 보지 않기 </summary>
    public GameObject objPanelMission;
    /// <summary>채팅,아바타 스킬</summary>
    public RectTransform panel_score;
    public RectTransform panel_MusicTime;
    public RectTransform panel_Functions;
    public Toggle btnStageBack;
    public Slider timeSlider;
    public Text txtRemainTime;
    public Text txtStageLabel;
    public Text txtRemainSync;
    public Text txtRemainPerfect;
    public Text txtRemainScore;
    public Text txtResult;
    public Text txtDate;
    public RawImage rawResultFrame;
    public RawImage rawResultBg;
    public CoupleGradeParam coupleParam;
    /// <summary>
    /// Counts from the current play. The sync and perfect checks also add the carried-over
    /// _prevSyncCnt and _prevPerfectCnt, but the score has no such carry-over.
    /// </summary>
    private int _syncCnt;
    private int _perfectCnt;
    private int _score;

    private int _prevPerfectCnt;
    private int _prevSyncCnt;

    /// <summary>
    /// Recomputed by CheckMissionClear. Once true, the UPDATE_ methods stop changing counts, so it
    /// stays true until InitUI clears it.
    /// </summary>
    private bool _isMissionClear;

    private WeddingStage weddingStage;
    public StageCameraController stageCamera;

    public void Ready( WeddingStage pStage )
    {
        // Needed before any clear or exit, since CheckMissionClear and OnExit call methods on this
        // stage.
        weddingStage = pStage;
    }

    #region 공용 프로퍼티    
    public StageCameraController GetStageCam
    {
        get
        {
            // The camera is looked up lazily, the first time it is needed, if it was not assigned
            // in the inspector.
            if ( stageCamera == null )
            {
                stageCamera = FindObjectOfType<StageCameraController>();
            }

            return stageCamera;
        }
    }

    public int nowPerfect
    {
        get { return _perfectCnt; }
    }

    public int nowSync
    {
        get { return _syncCnt; }
    }

    public int nowScore
    {
        get { return _score; }
    }
    #endregion

    #region 초기화
    /// <summary>
    /// UI 초기화 (미션, 결과창, 채팅 버튼)
    /// </summary>
    public IEnumerator InitUI()
    {
        // Only the current counts are reset here; the carried-over _prev values keep whatever they
        // held before.
        _syncCnt = _perfectCnt = _score = 0;
        _isMissionClear = false;
        ShowMissionPanel( !BaseStageForm<NetStageForm>.EnterTo.isObserverMode );
        objMissionProgress.SetActive( true );
        objMissionClear.SetActive( false );
        logoWeddingFxObj.SetActive( false );
        logoLovePartyFxObj.SetActive( false );
        objOverlap.SetActive( false );
        objResultSuccess.SetActive( false );
        objResultFail.SetActive( false );
        objResult.SetActive( false );

        // This syncs the progress and clear panels with the fresh counts. With a freepass the
        // mission counts as cleared at once, without the clear sound.
        CheckMissionClear();
        // A depth of -1 makes the stage camera render before cameras with a higher depth.
        // ShowResultUI raises it to 6 on success.
        GetStageCam.GetComponent<Camera>().depth = -1;

        // Removing the listeners first keeps handlers from piling up when InitUI runs more than
        // once.
        btnFunEmot.onClick.RemoveAllListeners();
        btnFunEmot.onClick.AddListener( () => UISceneController.Instance.chatRefer.OpenChatPopup<ChatEmoticon>( ChatPopBase.PopAlign.Center ) );
        btnFunHotChat.onClick.RemoveAllListeners();
        btnFunHotChat.onClick.AddListener( () => UISceneController.Instance.chatRefer.OpenHotChat() );
        btnFunMacro.onClick.RemoveAllListeners();
        btnFunMacro.onClick.AddListener( () => UISceneController.Instance.chatRefer.OpenChatPopup<ChatMacro>( ChatPopBase.PopAlign.Center ) );

        // Waits for the LeanTween tweens on this object, such as the ones started by ShowUI and
        // HideUI, to finish before the coroutine ends.
        while ( LeanTween.isTweening( gameObject ) )
        {
            yield return WaitSecond.EndOfFrame;
        }
    }
    #endregion

    #region 로고 메서드
    /// <summary>
    /// 웨딩로고 or 데이트로고 구분하여, 연출 출력
    /// </summary>
    public IEnumerator SHOW_INTROLOGO()
    {
        // Every mode other than WEDDING uses the love party logo.
        GameObject _logoObj = BaseStageForm<NetStageForm>.EnterTo.stageMode == NetStageForm.STAGE_MODE.WEDDING ? logoWeddingFxObj : logoLovePartyFxObj;
        _logoObj.SetActive( true );
        Animation _animation = _logoObj.GetComponentInChildren<Animation>();
        // Waits only on the first Animation found under the logo object, then hides the logo.
        while ( _animation.isPlaying )
        {
            yield return WaitSecond.EndOfFrame;
        }
        _logoObj.SetActive( false );
        yield break;
    }
    #endregion
    
    #region 채팅 & 감성표현
    public void InitMissionParam( int pCoupleLvl )
    {
        // A level below 1 is raised to 1. With D4 padding, level 0 looks up "l0001" and level 12
        // looks up "l0012".
        pCoupleLvl = Mathf.Max( 1, pCoupleLvl );
        string str = string.Format( "l{0:D4}", pCoupleLvl );
        coupleParam = NetTable.GetCoupleGradeParam( str );

        // The same text pattern formats all three remaining-target labels.
        string missionTxtFormat = NetTable.GetUITxt( "common_number3" );

        txtRemainSync.text = string.Format( missionTxtFormat, coupleParam.synchro );
        txtRemainPerfect.text = string.Format( missionTxtFormat, coupleParam.perfect );
        txtRemainScore.text = string.Format( missionTxtFormat, coupleParam.score );

        CheckMissionClear();
    }

    public void SetTurnBackground( bool pIsOn )
    {
        // Exactly one of the two backgrounds is active at a time.
        stageBackground.SetActive( pIsOn );
        stageEmptyBackground.SetActive( !pIsOn );
        txtStageLabel.text = NetTable.GetUITxt( pIsOn ? "TOGGLE_BTN_STAGE_BACKGROUND_ON" : "TOGGLE_BTN_STAGE_BACKGROUND_OFF" );
    }

    private void TurnBackground( bool pIsOn )
    {
        // The choice is saved in GameConfiguration so SetToggle can restore it later.
        GameConfiguration.Instance.IngameBg = pIsOn;
        SetTurnBackground( pIsOn );
    }

    /// <summary>
    /// 스테이지 배경 ON/OFF 토글 버튼 설정
    /// </summary>
    public void SetToggle()
    {
        btnStageBack.onValueChanged.RemoveAllListeners();
        btnStageBack.onValueChanged.AddListener( TurnBackground );

        // Setting isOn fires onValueChanged only when the value actually changes. The direct call
        // below makes sure the background is applied either way.
        btnStageBack.isOn = GameConfiguration.Instance.IngameBg;
        SetTurnBackground( btnStageBack.isOn );
    }

    /// <summary>
    /// 스테이지 배경사용 Ingame UI버튼 노출 처리
    /// </summary>
    public void ActivateStageBackBtn(bool pActivate)
    {
        btnStageBack.gameObject.SetActive( pActivate );
    }

    public void ShowMissionPanel( bool pShow )
    {
        objPanelMission.SetActive( pShow );
    }

    #endregion

    #region 결과창
    public void ShowResultUI( bool pIsSuccess, int pFrameIdx, int pBgIdx, string pNick1, string pNick2 )
    {
        objResult.SetActive( true );
        objResultSuccess.SetActive( pIsSuccess );
        // The overlap layer appears only on success.
        objOverlap.SetActive( pIsSuccess );
        objResultFail.SetActive( !pIsSuccess );

        // Both exit buttons are cleared so that only the button for this outcome gets OnExit.
        btnFailExit.onClick.RemoveAllListeners();
        btnSuccessExit.onClick.RemoveAllListeners();
        GetStageCam.GetComponent<Camera>().depth = pIsSuccess ? 6 : -1;

        if ( pIsSuccess )
        {
            bool isWeddingMode = BaseStageForm<NetStageForm>.EnterTo.stageMode == NetStageForm.STAGE_MODE.WEDDING;

            rawResultBg.texture = ResourceManager.LoadWeddingTexture( string.Format( PREFIX_RESULT_BG, pBgIdx ) );
            rawResultFrame.texture = ResourceManager.LoadWeddingTexture( string.Format( (isWeddingMode ? PREFIX_WEDDING_FRAME : PREFIX_LOVEPARTY_FRAME), pFrameIdx ) );

            // The text is empty only when both nicknames are null or empty. Otherwise the mode's
            // result pattern is filled with both names.
            txtResult.text = ( !string.IsNullOrEmpty( pNick1 ) || !string.IsNullOrEmpty( pNick2 ) ) ? string.Format( NetTable.GetUITxt( isWeddingMode ? "pvp_gameroom_weddingparty_result" : "pvp_gameroom_loveparty_result" ), pNick1, pNick2 ) : string.Empty;
            // The month and day are padded to two digits, so month 3 and day 7 show as 03 and 07.
            txtDate.text = string.Format( "{0}.{1:D2}.{2:D2}", NetManager.ServerTime.Year, NetManager.ServerTime.Month, NetManager.ServerTime.Day );
            // On success both stage backgrounds are hidden behind the result image, whatever the
            // toggle says.
            stageBackground.SetActive( false );
            stageEmptyBackground.SetActive( false );

            btnSuccessExit.onClick.AddListener( OnExit );
        }
        else btnFailExit.onClick.AddListener( OnExit );
    }

    private void OnExit()
    {
        // Resets the time scale to normal speed before leaving the stage.
        Time.timeScale = 1;
        DynamicEnvironment.SetFinishMode(UIHelper.GameMode.PVP_CLEAR);

        // Returns to the lobby page when the stage is in editor mode (no room), otherwise to the
        // game room, as the other stages do after a clear.
        UISceneController.Instance.ChangePage( weddingStage.isEditorMode ? UISceneController.Page.MAIN_PAGE_LOBBY : UISceneController.Page.MAIN_PAGE_GAMEROOM, false, true, false );
    }
    #endregion

    #region 스코어 / 미션 / 진행 시간
    /// <summary>
    /// 스코어 현재값 업데이트
    /// </summary>
    /// <param name="pScore">현재 스코어</param>
    public void UPDATE_SCORE_USER( int pScore )
    {
        if ( _isMissionClear )
            return;

        // The text animates from the old remainder to the new one. For example, with a target of
        // 1000 and the score going from 300 to 700, it counts down from 700 to 300.
        int prevValue = coupleParam.score - _score;
        _score = pScore;
        CheckMissionClear();
        StartCoroutine( ScoreAddRun( prevValue, coupleParam.score - _score, txtRemainScore ) );
    }

    public void UPDATE_PREV_SYNC_CNT( int pPrevSync )
    {
        _prevSyncCnt = pPrevSync;
        UPDATE_SYNC_CNT( _syncCnt );
    }

    public void UPDATE_PREV_PERFECT_CNT( int pPerfect )
    {
        _prevPerfectCnt = pPerfect;
        UPDATE_PERFECT_CNT( _perfectCnt );
    }

    /// <summary>
    /// 싱크 현재값 업데이트
    /// </summary>
    /// <param name="pSyncCnt">현재 싱크</param>
    public void UPDATE_SYNC_CNT( int pSyncCnt )
    {
        if ( _isMissionClear )
            return;

        // The remainder includes the carried-over count. With a target of 50, a carry-over of 10
        // and 20 syncs now, 20 remain.
        int prevValue = coupleParam.synchro - ( _syncCnt + _prevSyncCnt );
        _syncCnt = pSyncCnt;
        CheckMissionClear();
        StartCoroutine( ScoreAddRun( prevValue, coupleParam.synchro - ( _syncCnt + _prevSyncCnt ), txtRemainSync ) );
    }

    /// <summary>
    /// 퍼펙트 현재값 업데이트
    /// </summary>
    /// <param name="pPerfectCnt">현재 퍼펙트</param>
    public void UPDATE_PERFECT_CNT( int pPerfectCnt )
    {
        if ( _isMissionClear )
            return;

        int prevValue = coupleParam.perfect - ( _perfectCnt + _prevPerfectCnt );
        _perfectCnt = pPerfectCnt;
        CheckMissionClear();
        StartCoroutine( ScoreAddRun( prevValue, coupleParam.perfect - ( _perfectCnt + _prevPerfectCnt ), txtRemainPerfect ) );
    }

    /// <summary>
    /// 목표 달성 체크
    /// </summary>
    private void CheckMissionClear()
    {
        bool _cachedClear;

        _cachedClear = _isMissionClear;

        // All three targets must be met; a freepass forces a clear regardless of the counts.
        _isMissionClear  = ( ( _perfectCnt + _prevPerfectCnt ) >= coupleParam.perfect );
        _isMissionClear &= ( ( _syncCnt + _prevSyncCnt ) >= coupleParam.synchro );
        _isMissionClear &= ( ( _score ) >= coupleParam.score );
        _isMissionClear |= BaseStageForm<NetStageForm>.EnterTo.hasFreepass;

        // The sound and OnClearWplp fire only when the state changes from not cleared to cleared,
        // and never with a freepass.
        if ( _isMissionClear && _cachedClear != _isMissionClear && !BaseStageForm<NetStageForm>.EnterTo.hasFreepass )
        {
            weddingStage.PlaySFX( 4 );
            weddingStage.OnClearWplp();
        }

        objMissionClear.SetActive( _isMissionClear );
        objMissionProgress.SetActive( !_isMissionClear );
    }

    /// <summary>
    /// 스코어값 애니메이션 갱신
    /// </summary>
    /// <param name="pStart">시작값</param>
    /// <param name="pEnd">종료값</param>
    /// <param name="pTargetTxt">출력할 텍스트 오브젝트(Text)</param>
    private IEnumerator ScoreAddRun( int pStart, int pEnd, Text pTargetTxt )
    {
        // Both ends are clamped at 0, so overshooting a target shows 0 rather than a negative
        // number.
        pStart = Mathf.Max( 0, pStart );
        pEnd = Mathf.Max( 0, pEnd );

        // The step dif / 20 uses integer division and is truncated. Going from 700 to 300 moves
        // -20 per frame. Going from 10 to 0 gives a step of 0, so the label shows 10 for 20 frames
        // and then jumps to the final value.
        int dif = pEnd - pStart;
        int tmpCnt = 0;
        while ( tmpCnt < 20 )
        {
            pTargetTxt.text = string.Format( "{0:N0}", pStart += dif / 20 );
            ++tmpCnt;
            yield return WaitSecond.EndOfFrame;
        }

        // The exact end value is written after the 20 steps, which covers any truncation in the
        // steps.
        pTargetTxt.text = string.Format( "{0:N0}", pEnd );

        yield break;
    }
    #endregion

    #region 뮤직 타이머
    public IEnumerator BEGIN_MUSICTIMER()
    {
        float nowTime = weddingStage.musicStation.musicPlayer.time;
        float endTime = weddingStage.musicStation.musicInfo.time;
        float altTime = endTime - nowTime;
        // The loop runs until the player's time reaches the track length from musicInfo.
        while ( altTime > 0.0f )
        {
            nowTime = weddingStage.musicStation.musicPlayer.time;
            altTime = endTime - nowTime;

            // The slider falls from 1 toward 0 as the music plays.
            timeSlider.value = 1 - nowTime / endTime;
            // For example, 125.7 seconds left shows as 02:05.
            txtRemainTime.text = string.Format( "{0:00}:{1:00}", (int)( altTime / 60 ), (int)( altTime % 60 ) );
            yield return WaitSecond.EndOfFrame;
        }
    }
    #endregion

    #region 애니메이션 연출
    public void ShowUI()
    {
        UISceneController.Instance.chatRefer.ShowChatWindow( ChatRefer.WINDOW_TYPE.MAIN_SMALL, ChatWindowBase.AnchorAndPivot.LeftTop, new Vector2( 0f, -100f ), new Vector2( 300f, 200f ) );
        // Slides the panels' y position from 200 to 0 over 0.35 seconds; the tween calls
        // PanelUpAni_Y on each update.
        LeanTween.value( gameObject, PanelUpAni_Y, 200, 0, 0.35f );
    }

    public void HideUI()
    {
        UISceneController.Instance.chatRefer.HideChatWindow();
        // Slides the panels' y position from 0 to 290 over 0.5 seconds; the tween calls
        // PanelDownAni_Y on each update.
        LeanTween.value( gameObject, PanelDownAni_Y, 0, 290, 0.5f );
    }

    private void PanelUpAni_Y( float _y )
    {
        // The tween calls this with each interpolated value. The score panel is based on
        // MultiStageBase.VEC_X14, while the other two panels start from Vector2.zero.
        panel_score.anchoredPosition = MultiStageBase.VEC_X14.SetY( _y );
        panel_MusicTime.anchoredPosition = Vector2.zero.SetY( _y );
        panel_Functions.anchoredPosition = Vector2.zero.SetY( _y );
    }

    private void PanelDownAni_Y( float _y )
    {
        // Has the same body as PanelUpAni_Y. The two methods differ only in the range and duration
        // set by HideUI.
        panel_score.anchoredPosition = MultiStageBase.VEC_X14.SetY( _y );
        panel_MusicTime.anchoredPosition = Vector2.zero.SetY( _y );
        panel_Functions.anchoredPosition = Vector2.zero.SetY( _y );
    }
    #endregion
}
