/*
 * Drives the status overlay of a PVP room. OnRefreshROOM splits pushed room info into updates for
 * the background, lock-down mark, header summary, mode/stage/music lines, team buttons,
 * chat-silence buttons and observer controls, then waits for the player-list delegate so it can
 * set Begin/Ready. Button clicks are forwarded to callbacks held by the base class, most of them
 * only after onValidFun and/or onValidBundleFun return true. Timed displays (VIP glow, auto-play
 * countdown, ranker banner, notice blink, lock-down popup) run as coroutines started and stopped
 * by name. Init must run before refreshes: it resets flags, rebinds listeners and builds the tween
 * list, which OnLeave stops and clears again.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;
using System.Collections.Generic;

using GameLib;

using static GameLib.UIHelper;

using TeamMode = PVPLobby_NetHandler.PVPDataRoom.TeamMode;

/// <summary>
/// Members used here but not declared in this class (overUI, background, btnTeamBT, txtMode, the
/// on...Fun callbacks, the POS_/TEAM_ constants and others) come from BaseRoomStatus or from the
/// statically imported UIHelper.
/// </summary>
public class PVPRoom_Status_UI : BaseRoomStatus
{
	/// <summary>
	/// Invoked without a null check by ActivateUI_Observer when observers are allowed and by
	/// UpdateUI_ObserverList. Init sets it to null, so the owner has to assign it again after each
	/// Init.
	/// </summary>
	public BaseRoom.GetObserverList GetObservers = null;		// 관전자 리스트
	/// <summary>
	/// Init nulls this, and OnWaitAvatarRefreshROOM polls every frame until it is set again.
	/// </summary>
	public BaseRoom.GetPlayerList< PVPRoom.PVP_PlayerInfo > GetPlayers = null;		// 플레이어 리스트
	
	/// <summary>
	/// Last lock-down state drawn. UpdateUi_RoomLockDown skips equal states, and Init resets it to
	/// NONE so the first non-NONE state after entering a room is drawn.
	/// </summary>
	protected BaseRoom.LockDownState lockDownDisplay = BaseRoom.LockDownState.NONE;

	/// <summary>
	/// NONE means no ranker banner is on screen. ShowScoreBattleRanker sets it back to NONE when
	/// its timer ends.
	/// </summary>
	protected ScoreBattleRankType	nowShowRankType = ScoreBattleRankType.NONE;	// 랭킹전 마스터 상황에 따라 두번 호출되는걸 방지하기 위해

	/// <summary>
	/// Kept so ToggleLeftInformation can reformat the room number when the info panel folds,
	/// without new room info arriving.
	/// </summary>
	protected int _roomNum = 0;
	
	// 배번 정보
	protected int _btGroupNum		= 0;
	/// <summary>
	/// Group and crew from the last valid battle-party param; pressBTinfo passes them to
	/// topCrewInfo.Init.
	/// </summary>
	protected int _btCrewNum		= 0;
	/// <summary>
	/// Full main clear reward for the current clear count. UpdateBattlePartyClearReward shows
	/// nothing while it is zero or less.
	/// </summary>
	protected int _btClearReward	= 0;
	/// <summary>
	/// Second reward figure for family/couple battle parties; it is shown only while useEn is true.
	/// </summary>
	protected int _OtherbtClearReward = 0;

	/// <summary>
	/// Last loaded icon paths, so the sprites are reloaded only when the path changes.
	/// </summary>
	protected string strBTNpcIcoPath	= string.Empty;
	protected string strBTNpcGradePath	= string.Empty;

	/// <summary>
	/// Used by UpdateUI_BG in place of texDefaultBg for modes 6 and 7.
	/// </summary>
	public Texture						texWeddingBg	= null;
	
#region Room
	// 룸의 상단 정보
	public Text txtRoom			= null;		// 방 이름
	public Text txtRoomNum		= null;		// 방번호
	/// <summary>
	/// Shows "-" until the first tick of TickAutoRemain, then mm:ss or the one-hour-or-more text.
	/// </summary>
	public Text txtAutoRemainTime = null;	// 자동 잠수 남은 시간

	// 룸에서 들어오는 배틀파티 정보
	public Text txtBTCrewNm		= null;		// 크루 이름
	public Text txtBTNpcNm		= null;		// 미션 NPC 이름
	public Text txtBTReward		= null;		// 미션 완료시 보상 곡캠
	public Text txtBTClearCnt	= null;		// 클리어 횟수
	public Text txtNoticeMsg = null;		// 공지

	public Text txtObserverCnt	= null;		// 관전자 수

	public Text txtScoreRank	= null;		// 점수젼 랭크
	public Text txtScoreRanker	= null;		// 점수젼 랭커
	public Text txtLockDownMent = null;		// 룸 예외 문자열

	/// <summary>
	/// These three labels are filled from the couple grade table in UpdateCoupleMission.
	/// </summary>
	public Text txtRemainSync	= null;		// 커플 필요 싱크로율
	public Text txtRemainPerfect= null;		// 커플 필요 퍼펙트
	public Text txtRemainScore	= null;		// 커플 필요 스코어

	public GameObject vipMark			= null;		// VIP 마크
	public GameObject vipMarkHolder		= null;
	public GameObject preventObserver	= null;		// 관전자 메뉴 차단
	/// <summary>
	/// Turned on while the score-battle ranker banner is showing, so taps are blocked for its two
	/// seconds.
	/// </summary>
	public GameObject objUntouchable	= null;		// 터치 방지 패널
	
	// 커플 미션
	public GameObject objWeddingPicket		= null;		// 기본 피켓("결혼식 신청하세요")
	public GameObject objWeddingGoal		= null;		// 남아 있을 때("~전까지 미션을 클리어 하세요")
	public GameObject objWeddingPass		= null;		// "성공 하셨습니다"
#endregion
	
#region Header
	// 헤더
	public Image sprCateBadge	= null;		// 카테고리 뱃지
	public Image sprTeamBlue	= null;		// 블루팀 뱃지
	public Image sprTeamRed		= null;		// 레드팀 뱃지
	public Image sprTeamGreen	= null;		// 그린팀 뱃지
	public Image sprBG			= null;		// 방 설정 색
	public Image sprBTNpc		= null;		// 배틀파크 npc
	public Image sprBTNpcGrade	= null;		// 배틀파크 npc 잼 등급
	public Image sprScoreRank	= null;		// 점수젼 랭크
	
	public GameObject objCody		= null;		// 코디 버튼
	public GameObject objBTInfo		= null;		// 배틀파티 배번 정보
	public GameObject objBTInfoLoad	= null;		// 배번 정보 로딩
	public GameObject objObserverList	= null;	// 관전자 리스트의 관전자 목록(스케일)
	public GameObject objObserverArrow	= null;	// 관전자 리스트의 관전자 펼치기 표시(스케일)
	public GameObject objLockDown	= null;		// 룸 예외 정보 표시
	
	public GameObject roomInfo = null;			// 좌하단 룸 정보 오브젝트
	public GameObject teamGroup = null;			// 팀 세팅
	public GameObject enFx = null;				// 애니먹이
	public GameObject gradeFx = null;			// 잼 애니메이션
	public GameObject objGuideObserver = null;	// 가이드 포인터1
	public GameObject objGuideInvite = null;	// 가이드 포인터2
	
	public Button btnCody		= null;		// 코디 버튼
	public Button btnVehicle	= null;		// 비히클 버튼
	public Button btnTeamBlue	= null;		// 블루팀 버튼
	public Button btnTeamRed	= null;		// 레드팀 버튼
	public Button btnTeamGreen	= null;		// 그린팀 버튼
	public Button btnBegin		= null;		// Begin
	public Button btnReady		= null;		// Ready
	public Button btnInvite		= null;		// 초대 버튼
	public Button btnConfig		= null;		// Config
	public Button btnExpendTopic= null;		// 토픽 확장
	public Button btnUseEn		= null;		// 애니 먹이 사용
	public Button btnGradeOnOff	= null;		// 잼 온/오프 버튼
	public Button btnUseAuto	= null;		// 자동 잠수
	public Button btnGuide		= null;		// 가이드 버튼
	public Button btnShowGuide	= null;		// 가이드창 숨기기 버튼

	public Button btnBTInfo		= null;		// 배틀파티 정보 열기
	
	public Button btnObserver	= null;		// 관전자
	public Button btnObserverAction	= null;	// 관전자 모드시 참가 버튼
	
	public Button btnChance	= null;			// 기회.

	public Button btnLockDownMark = null;	// 룸 예외 알려주는 마크
	
	/// <summary>
	/// Index 0 is the inactive look; 1, 2 and 3 are used for blue, red and green in TEAM team mode.
	/// </summary>
	public Sprite[] referSprTeam	= null;		// 팀 표시
	public Sprite[] referSprCateBadge	= null;		// 카테고리 뱃지
	/// <summary>
	/// Holds on/off pairs: base index 0 for normal rooms, 2 for family and 4 for couple battle
	/// parties (see GetUseEnSprite), so it needs six entries.
	/// </summary>
	public Sprite[] referSprUseEn		= null;		// 애니먹이 썼는지
	/// <summary>
	/// Index 0 is the "on" look and 1 the "off" look.
	/// </summary>
	public Sprite[] referSprGradeOnOff	= null;		// 잼 켜졌는지 꺼졌는지
	/// <summary>
	/// Indexed by the room's bgColor minus one, so bgColor 1 picks element 0.
	/// </summary>
	public Sprite[] referShowBG		= null;		// 보여주는 백그라운드
	/// <summary>
	/// Index 0 while auto-play is on, 1 while it is off.
	/// </summary>
	public Sprite[] referSprAuto		= null;		// 자동잠수
	/// <summary>
	/// Indexed by the integer value of BaseRoom.ObserverActionMode.
	/// </summary>
	public Sprite[] referSprObBtn	= null;		// 옵저버 버튼
	/// <summary>
	/// Indexed by the rank type value minus one.
	/// </summary>
	public Sprite[] referSprScoreRanker = null;	// 점수젼 랭크
	/// <summary>
	/// For these three arrays, index 0 is the chat-allowed look and 1 the silenced look.
	/// </summary>
	public Sprite[] referSprEmotAndNot = null;	// emot 이모티콘 on/off
	public Sprite[] referSprMacroAndNot = null;	// 매크로 on/off
	public Sprite[] referSprHotAndNot = null;	// HotChatTableKey 핫챗 on/off
	/// <summary>
	/// Index 0 when the state is DISPLAY, 1 for any other state.
	/// </summary>
	public Sprite[] referSprLockDownAndNot = null;	// 룸 예외
	
#endregion
	
#region Team Group
	public PVPCrewInfo topCrewInfo = null;	// 상단 배번 정보 표시 UI
#endregion

#region ObserverGrid
	public ExtendScrollPvpObserver observerGrid = null;
#endregion

	/// <summary>
	/// Resets per-room state and rebinds the buttons. Clearing listeners before adding them leaves
	/// each button with a single handler, even when Init runs again for another room.
	/// </summary>
	public override void Init()
	{
		// Lets the next OnRefreshROOM choose the background once for this room.
		bInitBg = false;
		// The left info panel starts folded; ToggleLeftInformation, called from InitTween, applies
		// that layout.
		foldingInfo = true;

		GetObservers = null;

		_btClearReward = 0;
		_OtherbtClearReward = 0;

		// Loading placeholder stays until UpdateUI_BattlePartyInfo finds a table entry.
		objBTInfoLoad.SetActive(true);
		objBTInfo.SetActive(false);
		
		nowShowRankType = ScoreBattleRankType.NONE;

		lockDownDisplay = BaseRoom.LockDownState.NONE;

		// InitTween fills _tweenObjs, and OnEnterTween needs that list, because it indexes
		// POS_ORG, POS_MOVE, MOVE_TIME and MOVE_DELAY by list position.
		InitTween();
		OnEnterTween();

		// Both delegates have to be reassigned by the owner; the player wait coroutine and
		// GetUseEnSprite depend on them.
		GetPlayers = null;
		GetRoomInfo = null;

		// Clearing first keeps a second Init from stacking duplicate listeners.
		SetBtn_Clear();
		SetBtn_Action();

		// Starts the observer grid empty, with the master flag off.
		observerGrid.InitScroll();
		observerGrid.SetCondition(false, new List<PVPRoomHelper.ObserverInfo.Observer>());
	}

	/// <summary>
	/// The named StopCoroutine calls stop only coroutines that were started by the same string
	/// name.
	/// </summary>
	public override void OnLeave()
	{
		overUI.SetActive(false);
		roomInfo.SetActive(false);
		StopCoroutine("LockDownTimer");
		
		btnShowGuide.gameObject.SetActive( false );

		objUntouchable.SetActive(false);
		StopCoroutine("OnFxVip");
		StopCoroutine("ShowScoreBattleRanker");
		StopCoroutine("ShowCancleObject");
		StopCoroutine("ShowNotice");
		// Clearing the flag lets the next VIP summary start OnFxVip again.
		glowing = false;
		preventObserver.SetActive( false );
		objLockDown.SetActive( false );
		// Brings back the chat buttons' objects; silencing only swaps sprites and disables the
		// Button components.
		btnEmot.gameObject.SetActive(true);
		btnHotChat.gameObject.SetActive(true);
		btnMacro.gameObject.SetActive(true);
		txtNoticeMsg.gameObject.SetActive( false );
		topCrewInfo.OnClose();
		// An empty list makes the next InitTween rebuild it, in the same order.
		_tweenObjs.Clear();
	}

	/// <summary>
	/// pSystemLock disables the observer action button; pPlayer limits chat silencing to players.
	/// </summary>
	public override void OnRefreshROOM( BaseRoom.RoomInfo pInfo, bool pSystemLock, bool pPlayer )
	{
		// Compares with the previous mode before cur_mode is overwritten, so cached crew data is
		// dropped only when the mode really changes.
		if( cur_mode != pInfo.GetMode )
		{
			// 모드 변경시 초기화 되야할것들
			topCrewInfo.ClearData();
		}
		
		cur_mode = pInfo.GetMode;

		// Modes 6 and 7 (wedding, love party) use the wedding background and picket. Every other
		// mode keeps the default background.
		UpdateUI_BG( pInfo.Mode != 6 && pInfo.Mode != 7 );
		// The helpers below each skip or shortcut unchanged values, so repeated refreshes with the
		// same info are cheap.
		UpdateUi_RoomLockDown( pInfo.lockDownDisplay );
		UpdateUI_SummaryInfo( pInfo.topic, pInfo.Seq, pInfo.Cate, pInfo.isVip, pInfo.bgColor, pInfo.txtColor );
		UpdateUI_Info( pInfo.teamMode , pInfo.stage , pInfo.music, (UIHelper.Phase)(int)pInfo.Phase, pInfo.Mode );
		UpdateUI_TeamBTN( pInfo.teamMode, pInfo.Mode );

		// A quiet room silences chat only for players; observers keep their chat buttons.
		UpdateUI_Silence( pInfo.isQuiet && pPlayer );
		// Observer controls appear for any observer mode except NOT_ALLOW.
		ActivateUI_Observer( pInfo.observerMode != PVPLobby_NetHandler.PVPDataRoom.ObserverMode.NOT_ALLOW, pInfo.isMovable, pInfo.isAlreadyPlay, pSystemLock );
		
		// Begin/Ready depend on the player list, which may not be wired yet, so that part waits in
		// a coroutine. Each refresh starts another one.
		StartCoroutine( OnWaitAvatarRefreshROOM() );
	}

	/// <summary>
	/// Waits until GetPlayers is assigned, then sets Begin/Ready from the local player's state.
	/// </summary>
	IEnumerator OnWaitAvatarRefreshROOM()
	{
		while( null == GetPlayers )
			yield return WaitSecond.EndOfFrame;

		// 차감처리 중일 수도 있으니 한프레임 지나고..
		yield return WaitSecond.EndOfFrame;

		// Begin버튼 활성화 여부
		PVPRoom.PVP_PlayerInfo pMyInfo = PVPRoomHelper.GetMyPlayerInfo< PVPRoom.PVP_PlayerInfo >( GetPlayers() );
		// If the local player is not in the list, the buttons keep their current state.
		if( null != pMyInfo )
			UpdateUI_BeginNReadyBtn( pMyInfo.state );
	}

	/// <summary>
	/// Snaps the team group to its start position without animating.
	/// </summary>
	void InitTeamTween()
	{
		RectTransform rect = teamGroup.GetComponent<RectTransform>();
		rect.anchoredPosition = TEAM_POS_ORG;
	}

	void OnEnterTeamTween()
	{
		// Cancelling first keeps a running tween from overriding the snap to the start position.
		LeanTween.cancel( teamGroup );
		
		RectTransform rect = teamGroup.GetComponent<RectTransform>();
		rect.anchoredPosition = TEAM_POS_ORG;
		
		// Slides the team group from origin to its shown position after TEAM_MOVE_DELAY, with a
		// spring ease.
		LeanTween.move( rect , TEAM_POS_MOVE , TEAM_MOVE_TIME ).setDelay( TEAM_MOVE_DELAY ).setEase( LeanTweenType.easeSpring );
	}

	/// <summary>
	/// Mirror of OnEnterTeamTween: snaps to the shown position and springs back to the origin.
	/// </summary>
	void OnLeaveTeamTween()
	{
		LeanTween.cancel( teamGroup );
	
		RectTransform rect = teamGroup.GetComponent<RectTransform>();
		rect.anchoredPosition = TEAM_POS_MOVE;
		
		LeanTween.move( rect , TEAM_POS_ORG , TEAM_MOVE_TIME ).setDelay( TEAM_MOVE_DELAY ).setEase( LeanTweenType.easeSpring );
	}

	/// <summary>
	/// Builds the list of objects that slide in, then shows the overlay and applies the folded info
	/// layout.
	/// </summary>
	void InitTween()
	{
		// Filled only when empty, so a repeated Init does not append duplicates. Element order 0
		// to 4 must match the POS_ORG, POS_MOVE, MOVE_TIME and MOVE_DELAY tables.
		if( 0 == _tweenObjs.Count )
		{
			_tweenObjs.Add( objCody );
			_tweenObjs.Add( objHotkey );
			_tweenObjs.Add( objMacro );
			_tweenObjs.Add( objEmot );
			_tweenObjs.Add( roomBottom );
		}
		
		overUI.SetActive(true);
		roomInfo.SetActive(true);
		
		InitTeamTween();
		ToggleLeftInformation();
	}
	
	/// <summary>
	/// For each tweened object, cancels any running tween, snaps it to POS_ORG[i] and springs it to
	/// POS_MOVE[i] with that entry's time and delay, then does the same for the team group.
	/// </summary>
	void OnEnterTween()
	{
		int index = 0;
		while( index < _tweenObjs.Count )
		{
			LeanTween.cancel( _tweenObjs[index] );
			
			RectTransform rect = _tweenObjs[index].GetComponent<RectTransform>();
			rect.anchoredPosition = POS_ORG[index];

			LeanTween.move( rect , POS_MOVE[index] , MOVE_TIME[index] ).setDelay( MOVE_DELAY[index] ).setEase( LeanTweenType.easeSpring );
			++index;
		}

		OnEnterTeamTween();
	}
	
	/// <summary>
	/// Reverse of OnEnterTween: snaps each object to POS_MOVE[i] and springs it back to POS_ORG[i].
	/// </summary>
	void OnLeaveTween()
	{
		int index = 0;
		while( index < _tweenObjs.Count )
		{
			LeanTween.cancel( _tweenObjs[index] );
			
			RectTransform rect = _tweenObjs[index].GetComponent<RectTransform>();
			rect.anchoredPosition = POS_MOVE[index];
			
			LeanTween.move( rect , POS_ORG[index] , MOVE_TIME[index] ).setDelay( MOVE_DELAY[index] ).setEase( LeanTweenType.easeSpring );
			++index;
		}

		OnLeaveTeamTween();
	}

	/// <summary>
	/// Runs once per Init because of bInitBg. A later mode change in the same room does not swap
	/// the background.
	/// </summary>
	void UpdateUI_BG( bool pIsDefaultBg )
	{
		if( bInitBg )
			return;
		
		bInitBg = true;

		background.texture		= pIsDefaultBg ? texDefaultBg : texWeddingBg;
		
		// The picket shows only with the wedding background; the goal and pass panels stay hidden
		// until UpdateCoupleMission decides.
		objWeddingPicket.SetActive(!pIsDefaultBg);
		objWeddingGoal.SetActive(false);
		objWeddingPass.SetActive(false);

		// When the actual canvas is shorter than CANVAS_HEIGHT, 80% of the gap shifts the
		// background and avatar UI. For example, a gap of 100 gives reviseHeight 80, so y becomes
		// -70 + 80 = 10.
		float reviseHeight = ( CANVAS_HEIGHT - rectCanvas.sizeDelta.y ) * 0.8f;

		// A canvas as tall as or taller than the reference leaves both positions untouched.
		if( 0 < reviseHeight )
		{
			background.GetComponentAndEvent<RectTransform>( delegate(RectTransform rect)
			{
				Vector2 pos = rect.anchoredPosition;
				pos.y = -70 + reviseHeight;
				
				// The avatar UI gets the same position, so avatars stay aligned with the
				// background.
				rectAvatarUI.anchoredPosition = pos;
				rect.anchoredPosition = pos;
			} );
		}
	}
	
	/// <summary>
	/// Shows the couple mission state: nothing for non-couples, a "passed" panel with a free pass,
	/// and otherwise the goal panel with the synchro/perfect/score values required at this couple
	/// level.
	/// </summary>
	public void UpdateCoupleMission( int pCoupleLvl, bool pIsCouple, bool pHasFreepass )
	{
		if( !pIsCouple )
		{
			objWeddingPicket.SetActive(false);
			objWeddingGoal.SetActive(false);
			objWeddingPass.SetActive(false);
			
			return;
		}
		
		objWeddingPicket.SetActive(true);
		objWeddingGoal.SetActive(!pHasFreepass);
		objWeddingPass.SetActive(pHasFreepass);
		
		// With a free pass the required values are not needed, so the labels are left unchanged.
		if( pHasFreepass )
			return;
		
		// Level is at least 1. Level 3 gives key "l0003", and level 0 or below gives "l0001".
		int lvl = Mathf.Max( 1, pCoupleLvl );
		string gradeKey = string.Format("l{0:D4}", lvl );
		
		GameLib.CoupleGradeParam param = GameLib.NetTable.GetCoupleGradeParam( gradeKey );
		// One number format from the UI text table is applied to each of the three required
		// values.
		string numberForm = GameLib.NetTable.GetUITxt( "common_number3" );
		
		txtRemainSync.text		= string.Format( numberForm, param.synchro );
		txtRemainPerfect.text	= string.Format( numberForm, param.perfect );
		txtRemainScore.text		= string.Format( numberForm, param.score );
	}
	
	
	/// <summary>
	/// Writes the mode, team-mode, stage and note-level labels, then either positions the
	/// battle-party info button or fills the music line.
	/// </summary>
	public override void UpdateUI_Info( TeamMode pTeamMode , string pStage , string pMusic, UIHelper.Phase pPhase, uint pMode )
	{
		// Mode 5, for example, reads UI text key "pvp_gamemode_05".
		string strMode = string.Format( NetTable.GetUITxt(string.Format("pvp_gamemode_{0:D2}",pMode)));

		// As elsewhere in this class, labels are assigned only when the text differs.
		if( txtMode.text != strMode )
			txtMode.text	= strMode;

		PvpMode tempMode = (PvpMode)(int)pMode;
		
		string nm	= string.Empty;
		string txt	= string.Empty;

		string stage = NetTable.GetObjTxtTitle( pStage );
		
		// Any other team mode leaves nm empty and keeps the previous sprSetTeamMode color.
		switch( pTeamMode )
		{
		    case    TeamMode.BATTLE_PARTY:			// 배틀파티
				nm	= NetTable.GetUITxt( "battleparty_room_team" );
				sprSetTeamMode.color = ClubColor;
				break;
		    case    TeamMode.TEAM:					// 팀전
			    if(tempMode == PvpMode.WEDDING)
			        nm	= NetTable.GetUITxt( "pvp_gameroom_info_weddingparty" );
			    else if(tempMode == PvpMode.LOVE_PARTY)
			        nm  = NetTable.GetUITxt( "pvp_gameroom_info_loveparty" );
			    else
			        nm	= NetTable.GetUITxt( "pvp_gameroom_info_team" );
				sprSetTeamMode.color = TeamColor;
				break;
		    case    TeamMode.SOLO:					// 솔로전
				nm	= NetTable.GetUITxt( "pvp_gameroom_info_solo" );
				sprSetTeamMode.color = SoloColor;
				break;
		    case    TeamMode.CLUB:					// 클럽전
				nm	= NetTable.GetUITxt( "pvp_gameroom_info_club" );
				sprSetTeamMode.color = ClubColor;
				break;
		}
		// Mode 3 uses its own note-level key set: phase 2 reads
		// "pvp_gameroom_setting_notelevel_b_02", and other modes read
		// "pvp_gameroom_setting_notelevel_02".
		if( pMode == 3 )
			txt = NetTable.GetUITxt( string.Format("pvp_gameroom_setting_notelevel_b_{0:D2}", (int)pPhase ) );
		else
			txt = NetTable.GetUITxt( string.Format( "pvp_gameroom_setting_notelevel_{0:D2}" , (int)pPhase ) );

		if( txtTeam.text != nm )	txtTeam.text	= nm;
		if( txtStage.text != stage )txtStage.text	= stage;
		if( txtPhase.text != txt )	txtPhase.text	= txt;
		
		// Modes 5, 8 and 11 show the battle-party info button and return early.
		// UpdateUI_BattlePartyInfo writes the music line for them from its table entry.
		bool showBTInfo = (pMode == 5) || (pMode == 8) || (pMode == 11);
		btnBTInfo.gameObject.SetActive( showBTInfo );
		
		// 가운데 배번 있는 버튼 위치 조정
		if( showBTInfo )
		{
			// SetBTInfoPos scales the button's y by the camera viewport.
			btnBTInfo.GetComponentAndEvent<RectTransform>( SetBTInfoPos );
			return;
		}
		
		UpdateUI_MusicInfo( pMusic );
	}

	/// <summary>
	/// Looks up the battle-party entry for the current mode, group and crew, then fills the NPC
	/// icons, crew/NPC names, clear count and reward, and the music line.
	/// </summary>
	public void UpdateUI_BattlePartyInfo( PVPLobby_NetHandler.BattlePartyInfo pBattlePartyInfo )
	{
		uint curGroup = pBattlePartyInfo.CrewGroup;
		uint curCrew = pBattlePartyInfo.Crew;

		// GameLib에서 미션 정보 Get
		GameLib.BattlePartyParam param = GameLib.NetTable.GetBattlePartyParam( cur_mode, (int)curGroup, (int)curCrew );

		// With no table entry the loading placeholder stays and the earlier reward values are
		// kept.
		bool isValid = ( param != null );

		objBTInfoLoad.SetActive( !isValid );
		objBTInfo.SetActive( isValid );

		if( !isValid )
			return;

		// NPC 클랩 횟수에 맞춰 잼 구분하기 위해 횟수에 따른 보상곡
		int tempCnt = Mathf.Min( pBattlePartyInfo.ClearCnt, PVPRoomHelper.BT_DEN_RATE.Length - 1 );
		// Base reward scaled by that rate and rounded, for example 100 × 0.5 = 50.
		_btClearReward = Mathf.RoundToInt(param.base_reward * PVPRoomHelper.BT_DEN_RATE[tempCnt]);
		_OtherbtClearReward = param.GetRewardOther( tempCnt );

		string npcIco	= GameLib.UIHelper.GetIconPath( GameLib.UIHelper.ICO.npc, param.npc_key );
		string grade	=  GameLib.UIHelper.GetIconPath( GameLib.UIHelper.ICO.dancergrade, param.grade.ToString() );
		
		// The label shows the real ClearCnt, not the clamped index.
		string clear	= string.Format( GameLib.NetTable.GetUITxt( "battleparty_room_npc_count" ), pBattlePartyInfo.ClearCnt );
		string name		= GameLib.NetTable.GetObjTxtTitle( GameLib.UIHelper.GetCrewGroupKey((int)curGroup, cur_mode) );
		string npc		= string.Format( GameLib.NetTable.GetUITxt( "battleparty_room_npc_name" ), GameLib.NetTable.GetObjTxtTitle( param.npc_key ) );
		_btGroupNum     = param.crew_group;
		_btCrewNum      = param.crew;

		if( !strBTNpcIcoPath.Equals( npcIco ) )
		{
			strBTNpcIcoPath = npcIco;
			sprBTNpc.sprite	= GameLib.ResourceManager.LoadSpriteICO( strBTNpcIcoPath );
		}

		if( !strBTNpcGradePath.Equals( grade ) )
		{
			strBTNpcGradePath = grade;
			sprBTNpcGrade.sprite= GameLib.ResourceManager.LoadSpriteICO( strBTNpcGradePath );
		}

		if( !txtBTClearCnt.text.Equals( clear ) )
			txtBTClearCnt.text = clear;

		if( !txtBTCrewNm.text.Equals( name ) )
			txtBTCrewNm.text = name;

		if( !txtBTNpcNm.text.Equals( npc ) )
			txtBTNpcNm.text = npc;
		
		// 보상
		UpdateBattlePartyClearReward();

		// The music line is filled from the entry's bpm field.
		UpdateUI_MusicInfo(param.bpm);
	}

	/// <summary>
	/// Writes the reward label from _btClearReward, reduced when useEn is off.
	/// </summary>
	void UpdateBattlePartyClearReward()
	{
		if( _btClearReward <= 0 )
			return;
		
		bool chk = useEn;

		// Without en, the integer division by 3 truncates before the cast, so 100 gives 33. The
		// label turns red and the second figure becomes 0.
		int clearReward = chk ? _btClearReward : Mathf.RoundToInt( (float)(_btClearReward / 3) );
		int otherReward = chk ? _OtherbtClearReward : 0;
		
		txtBTReward.color = chk ? Color.white : Color.red;

		string txt = string.Empty;
		
		// Family and couple battle parties use two-value formats; every other mode shows only the
		// main reward. Without GetRoomInfo the single-value format is used.
		if( null != GetRoomInfo && GetRoomInfo().GetMode == PvpMode.FAM_BATTLE_PARTY )
			txt = string.Format( GameLib.NetTable.GetUITxt("fambattleparty_room_setting_reward_01"), clearReward, otherReward );
		else if( null != GetRoomInfo && GetRoomInfo().GetMode == PvpMode.COUPLE_BATTLE_PARTY )
			txt = string.Format( GameLib.NetTable.GetUITxt("couplebattleparty_room_setting_reward"), clearReward, otherReward );
		else
			txt = string.Format( GameLib.NetTable.GetUITxt( "battleparty_room_npc_reward" ), clearReward );

		if( !txtBTReward.text.Equals( txt ) )
			txtBTReward.text = txt;
	}
	
	/// <summary>
	/// Random picks (keys starting with "RND") show a list name and "??? BPM". Other keys are
	/// looked up as songs and shown as "artist - song" with the BPM rounded.
	/// </summary>
	public override void UpdateUI_MusicInfo( string pMusic )
	{
		string txt		= pMusic;
		string strBpm	= string.Empty;

		if( pMusic.StartsWith( "RND" ) )
		{
			// For example, "RND01" reads UI text key "pvp_gameroom_info_musiclist_RND01".
			txt		= GameLib.NetTable.GetUITxt( string.Format("pvp_gameroom_info_musiclist_{0}" , pMusic ) );
			strBpm	= "??? BPM";
		}
		else
		{
			// 곡이 변경시 곡 명칭이 전달됨
			// 그러면 그 key로 곡 정보를 읽어드림
			
			GameLib.MusicParam music_prama = GameLib.NetTable.GetMusicParam( pMusic );
			
			// An unknown song key is shown as the raw key with "??? BPM".
			if( null != music_prama )
				txt = string.Format( "{0} - {1}" , music_prama.artist , music_prama.songname );

			strBpm = music_prama != null ? string.Format( "{0} BPM", Mathf.RoundToInt(music_prama.bpm)) : "??? BPM";
		}
		
		if( txtMusic.text != txt )		txtMusic.text	= txt;
		if( txtBpm.text != strBpm )		txtBpm.text		= strBpm;
	}
	
	
	/// <summary>
	/// Updates VIP glow, room number, colors, category badge, room name and background color, then
	/// reapplies the fold layout.
	/// </summary>
	public override void UpdateUI_SummaryInfo( string pRoomName , int pRoomNum , uint pCate , bool pVip , uint pBGColor , uint pTxtColor ) 
	{

		if( pVip )
		{
			// The glowing flag keeps a second OnFxVip from starting while one is already running.
			if( !glowing )
			{
				glowing = true;
				StartCoroutine( "OnFxVip" );
			}
		}
		else
		{
			glowing = false;
			StopCoroutine( "OnFxVip" );
		}

		vipMark.SetActive( pVip );

		_roomNum = pRoomNum;

		// A folded panel uses the "roomsn2" format and an unfolded one uses "roomsn".
		string strRoomNum = string.Format( NetTable.GetUITxt( !foldingInfo ? "pvp_gameroom_info_roomsn" : "pvp_gameroom_info_roomsn2" ), pRoomNum );

		if( !txtRoomNum.text.Equals( strRoomNum ) )
			txtRoomNum.text	= strRoomNum;

		// pTxtColor is 1-based: 1 picks COLOR_VIP_TEXT[0].
		txtRoom.color		= GameLib.UIHelper.COLOR_VIP_TEXT[ pTxtColor - 1 ];
		txtRoomNum.color	= GameLib.UIHelper.COLOR_VIP_TEXT[ pTxtColor - 1 ];

		string cateInfo			= GameLib.NetTable.GetUITxt( string.Format( "pvp_category_{0:D2}",pCate ) );
		// The category is used as a direct 0-based index into the badge sprites.
		sprCateBadge.sprite		= referSprCateBadge[pCate];

		if( !txtCate.text.Equals( cateInfo ) ) 
			txtCate.text	= cateInfo;

		if( !txtRoom.text.Equals( pRoomName ) )
			txtRoom.text	= pRoomName;

		sprBG.sprite			= referShowBG[pBGColor - 1];

		ToggleLeftInformation();
	}
	
	/// <summary>
	/// Endless VIP sweep: fills the mark counter-clockwise by 0.12 per frame, then drains it
	/// clockwise at the same rate, then waits 2 s. Image clamps fillAmount to 0–1, so each half
	/// takes nine frames. It stops only through StopCoroutine("OnFxVip").
	/// </summary>
	IEnumerator OnFxVip()
	{
		Image img = vipMarkHolder.GetComponent<Image>();
		while( true )
		{
			img.fillAmount		= 0.0f;
			img.fillClockwise	= false;

			while( img.fillAmount < 1.0f )
			{
				img.fillAmount += 0.12f;
				yield return null;
			}
			
			img.fillClockwise = true;
			vipMarkHolder.SetActive( true );
			
			while( img.fillAmount > 0.0f )
			{
				img.fillAmount -= 0.12f;
				yield return null;
			}
			
			yield return WaitSecond.Get( 2.0f );
		}
	}
	
	/// <summary>
	/// Sets the team-color buttons and the mode label on btnTeamBT. Modes 5, 6, 7, 8 and 11 hide
	/// the team group and the chance button.
	/// </summary>
	public override void UpdateUI_TeamBTN( TeamMode pTeamMode , uint pMode )
	{
		string text;
		// Color buttons are clickable only in TEAM team mode.
		bool isAble = pTeamMode == TeamMode.TEAM;
		bool isSolo = pMode == 5;
		bool isScoreBattle = pMode == 8;
		bool isSurviveBattle = pMode == 11;
		bool isClub = pMode == 6;
		bool isPoint = pMode == 7;
		
		// Team Color 활성화 및 비활성화
		bool isTeamVisible = !isSolo && !isClub && !isPoint && !isScoreBattle;
		
		btnTeamRed.gameObject.SetActive(isTeamVisible);
		btnTeamBlue.gameObject.SetActive(isTeamVisible);
		btnTeamGreen.gameObject.SetActive(isTeamVisible);
		
		// Re-shown on every call because the default case below can hide it.
		btnTeamBT.gameObject.SetActive(true);
		teamGroup.gameObject.SetActive(true);
		
		if( isClub )
		{
			btnTeamBT.GetComponentInChildren< Text >().text = NetTable.GetUITxt( "pvp_gamemode_06" );
			// 팀 버튼 활성화 유무
			teamGroup.gameObject.SetActive(false);
			btnChance.gameObject.SetActive(false);
		}
		else if( isPoint )
		{
			btnTeamBT.GetComponentInChildren< Text >().text = NetTable.GetUITxt( "pvp_gamemode_07" );
			// 팀 버튼 활성화 유무
			teamGroup.gameObject.SetActive(false);
			btnChance.gameObject.SetActive(false);
		}
		else if( isSolo )
		{
			btnTeamBT.GetComponentInChildren< Text >().text = NetTable.GetUITxt( "pvp_gamemode_05" );

			teamGroup.gameObject.SetActive(false);
			btnChance.gameObject.SetActive(false);
		}
		else if(isScoreBattle)
		{
			btnTeamBT.GetComponentInChildren<Text>().text = NetTable.GetUITxt("pvp_gamemode_08");
			teamGroup.gameObject.SetActive(false);
			btnChance.gameObject.SetActive(false);
		}
		else if(isSurviveBattle)
		{
			btnTeamBT.GetComponentInChildren<Text>().text = NetTable.GetUITxt("pvp_gamemode_11");
			teamGroup.gameObject.SetActive(false);
			btnChance.gameObject.SetActive(false);
		}
		else
		{
			btnTeamBlue.interactable = isAble;
			btnTeamRed.interactable = isAble;
			btnTeamGreen.interactable = isAble;
			
			// Outside TEAM mode every color button uses the shared inactive sprite at index 0.
			sprTeamBlue.sprite	= true == isAble ? referSprTeam[1] : referSprTeam[0];
			sprTeamRed.sprite	= true == isAble ? referSprTeam[2] : referSprTeam[0];
			sprTeamGreen.sprite	= true == isAble ? referSprTeam[3] : referSprTeam[0];
			
			// Modes 1, 2, 4 and 9 show the chance button; 3 and 10 hide it; any other mode hides
			// both the mode label button and the chance button.
			switch(pMode)
			{
				case 1:					// 팀전
					text = "pvp_gamemode_01";
					btnTeamBT.GetComponentInChildren< Text >().text = NetTable.GetUITxt( text );
					btnChance.gameObject.SetActive(true);
					break;
				case 2:
					text = "pvp_gamemode_02";
					btnTeamBT.GetComponentInChildren< Text >().text = NetTable.GetUITxt( text );
					btnChance.gameObject.SetActive(true);
					break;
				case 3:
					text = "pvp_gamemode_03";
					btnTeamBT.GetComponentInChildren< Text >().text = NetTable.GetUITxt( text );
					btnChance.gameObject.SetActive(false);
					break;
				case 4:
					text = "pvp_gamemode_04";
					btnTeamBT.GetComponentInChildren< Text >().text = NetTable.GetUITxt( text );
					btnChance.gameObject.SetActive(true);
					break;
				case 9:
					text = "pvp_gamemode_09";
					btnTeamBT.GetComponentInChildren< Text >().text = NetTable.GetUITxt( text );
					btnChance.gameObject.SetActive(true);
					break;
				case 10:				// 웨딩전
					text = "pvp_gamemode_10";
					btnTeamBT.GetComponentInChildren< Text >().text = NetTable.GetUITxt( text );
					btnChance.gameObject.SetActive(false);
					break;
				default:
					btnTeamBT.gameObject.SetActive(false);
					btnChance.gameObject.SetActive(false);
					break;
			}
		}
	}

	/// <summary>
	/// Removes every listener that SetBtn_Action adds.
	/// </summary>
	void SetBtn_Clear()
	{
		btnLockDownMark.onClick.RemoveAllListeners();
		btnGuide.onClick.RemoveAllListeners();
		btnShowGuide.onClick.RemoveAllListeners();
		btnMacro.onClick.RemoveAllListeners();
		btnEmot.onClick.RemoveAllListeners();
		btnHotChat.onClick.RemoveAllListeners();
		btnCody.onClick.RemoveAllListeners();
		btnVehicle.onClick.RemoveAllListeners();
		btnTeamBlue.onClick.RemoveAllListeners();
		btnTeamRed.onClick.RemoveAllListeners();
		btnTeamGreen.onClick.RemoveAllListeners();
		btnExpendTopic.onClick.RemoveAllListeners();
		btnUseEn.onClick.RemoveAllListeners();
		btnGradeOnOff.onClick.RemoveAllListeners();
		btnUseAuto.onClick.RemoveAllListeners();
		btnBegin.onClick.RemoveAllListeners();
		btnReady.onClick.RemoveAllListeners();
		btnInvite.onClick.RemoveAllListeners();
		btnQuality.onClick.RemoveAllListeners();
		btnConfig.onClick.RemoveAllListeners();
		btnBTInfo.onClick.RemoveAllListeners();
		btnObserver.onClick.RemoveAllListeners();
		btnObserverAction.onClick.RemoveAllListeners();
		btnChance.onClick.RemoveAllListeners();
		preventTopPanel.GetComponent<Button>().onClick.RemoveAllListeners();
	}

	void SetBtn_Action()
	{
		// The quality button is always shown here; its click still needs both validations.
		btnQuality.gameObject.SetActive(true);

		preventTopPanel.GetComponent<Button>().onClick.AddListener( OnClickPreventTopPanel );
		btnLockDownMark.onClick.AddListener( OnClickLockDownMark );
		btnGuide.onClick.AddListener( OnClickGuide );
		btnShowGuide.onClick.AddListener( OnClickHideGuide );
		btnMacro.onClick.AddListener( OnClickMacro );
		btnEmot.onClick.AddListener( OnClickEmot );
		btnHotChat.onClick.AddListener( OnClickHotChat );

		btnCody.onClick.AddListener( OnClickCody );
		btnVehicle.onClick.AddListener( OnClickVehicle );
		btnTeamBlue.onClick.AddListener( OnClickTeamBlue );
		btnTeamRed.onClick.AddListener( OnClickTeamRed );
		btnTeamGreen.onClick.AddListener( OnClickTeamGreen );

		btnUseEn.onClick.AddListener( OnClickUseEn );
		btnGradeOnOff.onClick.AddListener( OnClickGradeOnOff );
		btnUseAuto.onClick.AddListener( OnClickUseAuto );
		btnExpendTopic.onClick.AddListener( OnClickExpendTopic );
		btnInvite.onClick.AddListener( OnClickInvite );
		btnQuality.onClick.AddListener( OnClickQuality );
		btnConfig.onClick.AddListener( OnClickConfig );
		btnBTInfo.onClick.AddListener( pressBTinfo );

		btnReady.onClick.AddListener( OnClickReady );
		btnBegin.onClick.AddListener( OnClickBegin );
		btnObserver.onClick.AddListener( OnClickObserver );
		btnObserverAction.onClick.AddListener( OnClickObserverAction );
		btnChance.onClick.AddListener( OnClickChance );
	}

	/// <summary>
	/// Opens the crew-selection panel for the current group and crew. Does nothing while the team
	/// group is visible, or unless both validations pass; a missing validation delegate counts as a
	/// failure.
	/// </summary>
	void pressBTinfo()
	{
		if( teamGroup.activeInHierarchy )
			return;

		bool ableFun = false , bundleFun = false;
		
		// 번들 사용 가능이면
		if( onValidBundleFun != null )
			bundleFun = onValidBundleFun();
		
		// 능력치 체크
		if( onValidFun != null )
			ableFun =  onValidFun(false);

		if( !ableFun || !bundleFun )
			return;

		// The selection callback validates again at the moment of choice before forwarding the
		// requested group to onBTGroupFun.
		topCrewInfo.Init( cur_mode, _btGroupNum, _btCrewNum, delegate( int pReqGroup )
		{
			if( onValidBundleFun != null )
				bundleFun = onValidBundleFun();

			if( onValidFun != null )
				ableFun = onValidFun(false);

			if( onBTGroupFun != null && ableFun && bundleFun )
				onBTGroupFun( pReqGroup );
		}, null );
	}

	public void SetAbleReadyNBegin( bool pIsAble )
	{
		btnBegin.interactable = pIsAble;
		btnReady.interactable = pIsAble;
	}

	/// <summary>
	/// The master sees Begin and Invite; everyone else sees Ready. bMasterUser also drives the
	/// guide pointer and the observer grid.
	/// </summary>
	public override void UpdateUI_BeginNReadyBtn( BaseRoom.UserState pUserState )
	{
		bool isMaster = pUserState == BaseRoom.UserState.MASTER;
		
		bMasterUser = isMaster;
		btnBegin.gameObject.SetActive(isMaster);
		btnInvite.gameObject.SetActive(isMaster);
		btnReady.gameObject.SetActive(!isMaster);
	}
	
	/// <summary>
	/// Returns the base index of the on/off pair in referSprUseEn: 0 normal, 2 family, 4 couple.
	/// "On" uses base and "off" base + 1, so couple-off is 5. Needs GetRoomInfo to be assigned.
	/// </summary>
	int GetUseEnSprite()
	{
		UIHelper.PvpMode roomMode = GetRoomInfo().GetMode;
		
		if( roomMode == UIHelper.PvpMode.FAM_BATTLE_PARTY )
			return 2;
		else if( roomMode == UIHelper.PvpMode.COUPLE_BATTLE_PARTY )
			return 4;
		
		return 0;
	}
	
	public void UpdateENUI( bool pIsUse , bool pIsBattleParty )
	{
		// Stored before the reward refresh, because UpdateBattlePartyClearReward reads useEn.
		useEn = pIsUse;
		
		int replaySpriteIndex = GetUseEnSprite();
		
		btnUseEn.GetComponent<Image>().sprite = pIsUse? referSprUseEn[replaySpriteIndex] : referSprUseEn[replaySpriteIndex+1];
		enFx.SetActive( pIsUse );
		
		if( pIsBattleParty )
			UpdateBattlePartyClearReward();
	}
	
	/// <summary>
	/// pIsUse 0 means on, and 2 forces off and hides the button. Battle-party modes always hide it.
	/// For example, 1 in a normal room shows the button with the "off" sprite and no effect.
	/// </summary>
	public void UpdateGradeOnOffUI( int pIsUse )
	{
		UIHelper.PvpMode roomMode = GetRoomInfo().GetMode;
		
		gradeFx.SetActive(pIsUse == 0);
		
		if( pIsUse == 2 || roomMode == UIHelper.PvpMode.BATTLE_PARTY || roomMode == UIHelper.PvpMode.FAM_BATTLE_PARTY || roomMode == UIHelper.PvpMode.COUPLE_BATTLE_PARTY )
		{
			gradeOnOff = false;
			
			btnGradeOnOff.GetComponent<Image>().sprite = referSprGradeOnOff[1];
			btnGradeOnOff.gameObject.SetActive(gradeOnOff);
		}
		else
		{
			gradeOnOff = pIsUse == 0;
			btnGradeOnOff.GetComponent<Image>().sprite = gradeOnOff? referSprGradeOnOff[0] : referSprGradeOnOff[1];
			btnGradeOnOff.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Stopping first keeps two countdowns from running at once. "-" shows until the new
	/// countdown's first frame.
	/// </summary>
	public void UpdateAutoUI( bool pIsUse , int pRemainSec )
	{
		btnUseAuto.GetComponent<Image>().sprite = pIsUse ? referSprAuto[0] : referSprAuto[1];
		txtAutoRemainTime.text = "-";

		StopCoroutine( "TickAutoRemain" );
		
		if( pIsUse )
			StartCoroutine( "TickAutoRemain" , pRemainSec );
	}

	public void UpdateUI_CrewInfo( PVPLobby_NetHandler.BattlePartyGroupInfo pInfo )
	{
		// Crew clear info is forwarded only while the crew panel is open.
		if( !topCrewInfo.IsActiveObject )
			return;

		topCrewInfo.OnRecvClearInfo( pInfo );
	}

	public void UpdateUI_CrewInfoClose() { topCrewInfo.OnClose(); }

	/// <summary>
	/// Shows the observer controls when observing is allowed. The action button is never clickable
	/// under a system lock; otherwise it is clickable if the game is already in play, or else when
	/// pIsMovable is true.
	/// </summary>
	void ActivateUI_Observer( bool pObservable, bool pIsMovable, bool pAlreadyPlay, bool pSystemLock )
	{
		btnObserverAction.gameObject.SetActive( pObservable && bShowObserverList );
		btnObserverAction.interactable = pSystemLock ? false : ( pAlreadyPlay ? true : pIsMovable );
		
		// A Y scale of 0 collapses the list while observing is not allowed or the list is folded.
		objObserverList.transform.localScale = (!pObservable || !bShowObserverList) ? new Vector3(1f, 0f, 1f) : Vector3.one;

		if( pObservable )
			txtObserverCnt.text = string.Format( NetTable.GetUITxt( "watch_people2" ), GetObservers().Count );

		btnObserver.gameObject.SetActive( pObservable );
	}

	/// <summary>
	/// Shows the server's observer count and refills the grid from GetObservers with the master
	/// flag.
	/// </summary>
	public void UpdateUI_ObserverList( bool pMaster, int pCount )
	{
		bMasterUser = pMaster;

		// 통신에서 관전자 인원
		txtObserverCnt.text = string.Format( NetTable.GetUITxt( "watch_people2" ), pCount );

		// 통신에서 관전
		observerGrid.SetCondition( bMasterUser, GetObservers() );
    }

	/// <summary>
	/// Switches layout between observer and player. As an observer, the top panel is blocked, the
	/// button moves up, the arrow hides (so OnClickObserver ignores clicks) and the list is forced
	/// open. Leaving observer mode keeps the previous open state.
	/// </summary>
	public void UpdateUI_Observer( bool pObserver , BaseRoom.ObserverActionMode pMode )
	{
		SetPreventTopPanel(pObserver);

		// 관전W 메뉴 Pos
		btnObserver.GetComponent<RectTransform>().anchoredPosition = pObserver ? new Vector2( 0f, -70f ) : new Vector2( 0f, -162f );

		objObserverArrow.SetActive( !pObserver );
		bShowObserverList = pObserver ? true : bShowObserverList;
		preventObserver.SetActive( pObserver );

		UpdateUI_ObserverBtn( pObserver, pMode, 0 );

		// The list and its scroll parent are resized only while the list is active. The observer
		// layout is taller (597 against 360).
		if( objObserverList.activeInHierarchy )
		{
			var parentRect = observerGrid.GetComponentInParent<ScrollRectFlip>().GetComponent<RectTransform>();
			RectTransform listRect = objObserverList.GetComponent<RectTransform>();

			objObserverList.transform.localScale = bShowObserverList ? Vector3.one : new Vector3(1f, 0f, 1f);
			listRect.sizeDelta = pObserver ? new Vector2( 190f, 597f ) : new Vector2( 190f, 360f );
			listRect.anchoredPosition = pObserver ? new Vector2( 0f, -121f ) : new Vector2( 0f, -214f );
			parentRect.sizeDelta = pObserver ? new Vector2( 190f, 504f ) : new Vector2( 190f, 163f );
		}

	}
	
	/// <summary>
	/// The button label depends on the action mode; RESERVE_CANCEL includes the reservation number.
	/// </summary>
	public void UpdateUI_ObserverBtn( bool pObserver , BaseRoom.ObserverActionMode pMode , uint pReserveNum )
	{
		string observeBtnText;
		
		switch( pMode )
		{
			case BaseRoom.ObserverActionMode.JOIN_OBSERVER:
				observeBtnText = NetTable.GetUITxt( "watch_attand" );
			break;
			
			case BaseRoom.ObserverActionMode.RESERVE_PLAYER:
				observeBtnText = NetTable.GetUITxt( "gameroom_player" );
			break;
			
			case BaseRoom.ObserverActionMode.RESERVE_CANCEL:
				observeBtnText	= string.Format( NetTable.GetUITxt( "watch_reservation" ), pReserveNum );
			break;
			
			case BaseRoom.ObserverActionMode.MIDDLE_ENTRY:
				observeBtnText	= NetTable.GetUITxt( "watch_participation" );
			break;
			
			default:
				observeBtnText = string.Empty;
			break;
		};

		btnObserverAction.GetComponent< RectTransform >().sizeDelta = pObserver ? new Vector2( 183, 89 ) : new Vector2( 183, 52 );

		// referSprObBtn needs an entry for each action mode value.
		btnObserverAction.GetComponent< Image >().sprite = referSprObBtn[(int)pMode];
		btnObserverAction.GetComponentInChildren<Text>().text = observeBtnText;
		// The action button is visible only while the observer list is expanded.
		btnObserverAction.gameObject.SetActive(bShowObserverList);
	}
	
	/// <summary>
	/// Disabling the Button components blocks clicks, while the sprites switch to the silenced
	/// look.
	/// </summary>
	public void UpdateUI_Silence( bool pSilence )
	{
		btnEmot.GetComponent<Image>().sprite = referSprEmotAndNot[!pSilence ? 0 : 1];
		btnEmot.enabled = !pSilence;
		
		btnMacro.GetComponent<Image>().sprite = referSprMacroAndNot[!pSilence ? 0 : 1];
		btnMacro.enabled = !pSilence;
		
		btnHotChat.GetComponent<Image>().sprite = referSprHotAndNot[!pSilence ? 0 : 1];
		btnHotChat.enabled = !pSilence;
	}

	/// <summary>
	/// Changes only the mark sprite and message text; the message panel itself appears for 3 s when
	/// the mark is clicked.
	/// </summary>
	void UpdateUi_RoomLockDown( BaseRoom.LockDownState pDisplayStatus )
	{
		if( lockDownDisplay == pDisplayStatus )
			return;

		lockDownDisplay = pDisplayStatus;

		btnLockDownMark.GetComponent<Image>().sprite = referSprLockDownAndNot[ ( BaseRoom.LockDownState.DISPLAY == lockDownDisplay ) ? 0 : 1 ];
		txtLockDownMent.text = NetTable.GetUITxt( ( BaseRoom.LockDownState.DISPLAY == lockDownDisplay ) ? "dancinghall_lobby_hide_notice_02" : "dancinghall_lobby_hide_notice_01" );
	}

	IEnumerator LockDownTimer()
	{
		objLockDown.SetActive( true );

		yield return WaitSecond.Get( 3.0f );

		objLockDown.SetActive( false );
	}

	/// <summary>
	/// Counts down with unscaled time, so Time.timeScale does not slow it. 125.4 s shows "02:05",
	/// and 3700 s (61 minutes) shows the one-hour-or-more text.
	/// </summary>
	IEnumerator TickAutoRemain( int pReaminTime )
	{
		float remainTime = pReaminTime;

		while( remainTime > 0f )
		{
			remainTime -= Time.unscaledDeltaTime;

			int min = (int)( remainTime / 60f );
			int sec = (int)( remainTime % 60f );

			if( min >= 60 )
				txtAutoRemainTime.text = NetTable.GetUITxt( "autokeynote_gameroom_timenotice_h" );
			else
				txtAutoRemainTime.text = string.Format( "{0:00}:{1:00}", min, sec );

			yield return WaitSecond.EndOfFrame;
		}

		// Once time runs out, the label reads "00:00:00". A frame later the auto button's click is
		// invoked, which goes through OnClickUseAuto's validation.
		txtAutoRemainTime.text = "00:00:00";

		yield return WaitSecond.EndOfFrame;

		// 시간 만료시 자동 잠수 버튼 처리
		btnUseAuto.onClick.Invoke();
	}

	/// <summary>
	/// The folded layout is 156 wide with the room name hidden and a two-line number (line spacing
	/// 0.8). The unfolded layout is 356 wide with the name shown. The number is reformatted from
	/// _roomNum.
	/// </summary>
	void ToggleLeftInformation()
	{
		txtRoom.gameObject.SetActive( !foldingInfo );
		roomInfo.GetComponent<RectTransform>().sizeDelta = foldingInfo ? new Vector2( 156f, 67f ) : new Vector2( 356f, 67f );

		if( foldingInfo )
		{
			txtRoomNum.lineSpacing = 0.8f;
			txtRoomNum.rectTransform.anchoredPosition = new Vector2( 53f, -30f );
			txtRoomNum.rectTransform.sizeDelta = new Vector2( 100, 60 );
		}
		else
		{
			txtRoomNum.lineSpacing = 1.0f;
			txtRoomNum.rectTransform.anchoredPosition = new Vector2( 53f, -40f );
			txtRoomNum.rectTransform.sizeDelta = new Vector2( 246f, 30f );
		}
		
		string strRoomNum = string.Format( NetTable.GetUITxt( !foldingInfo ? "pvp_gameroom_info_roomsn" : "pvp_gameroom_info_roomsn2"), _roomNum );
		
		if( !txtRoomNum.text.Equals(strRoomNum) )
			txtRoomNum.text = strRoomNum;
	}
	
	public override void SetPreventTopPanel( bool pPrevent ) { preventTopPanel.SetActive(pPrevent); }

	/// <summary>
	/// Rank types compare as integers, with smaller meaning higher. While a banner is showing, only
	/// an equal or higher rank replaces it. An unknown mode, NONE, and anything below TOP are ignored.
	/// </summary>
	public override void ShowEnterScoreBattleRanker( string pMode, int pRank, string pNick )
	{
		// An unknown mode string or rank value maps to NONE, which the check below rejects.
		ScoreBattleRankMode rankMode = GetScoreRankMode(pMode);
		ScoreBattleRankType rankType = GetScoreRankType(pRank);
		
		// 처음 실행이거나 전에 실행했던것보다 높은 등급일때만
		if( rankMode == ScoreBattleRankMode.NONE || rankType == ScoreBattleRankType.NONE || rankType > ScoreBattleRankType.TOP
		   || (nowShowRankType != ScoreBattleRankType.NONE && nowShowRankType < rankType) )
			return;

		// Recorded before the banner starts, so a lower rank arriving during the banner is
		// ignored.
		nowShowRankType = rankType;
		
		// 실행중인 코루틴 종료후 등급 출력
		StopCoroutine( "ShowScoreBattleRanker" );
		objUntouchable.SetActive(false);
		// A rank value of 1 picks element 0. TOP uses the "winner1" title and any other accepted
		// rank uses "winner3".
		sprScoreRank.sprite = referSprScoreRanker[(int)rankType - 1];
		txtScoreRank.text = NetTable.GetUITxt( rankType == ScoreBattleRankType.TOP ? "scorebattle_winner1" : "scorebattle_winner3" );
		
		txtScoreRanker.text = string.Format( NetTable.GetUITxt( "scorebattle_winner2" ), pNick );
		StartCoroutine( "ShowScoreBattleRanker" );
	}
	
    /// <summary>
    /// Blocks touches for 2 s in four 0.5 s waits, then clears nowShowRankType so any rank can show
    /// again.
    /// </summary>
    IEnumerator ShowScoreBattleRanker()
	{
		// 타이머
		float showTime = 2f;
		
		// 터치 방지
		objUntouchable.SetActive(true);
		while( showTime > 0f)
		{
			showTime -= 0.5f;
			yield return WaitSecond.Get(0.5f);
		}
		
		// 랭커 보여주기 종료
		nowShowRankType = ScoreBattleRankType.NONE;
		objUntouchable.SetActive(false);
	}

	/// <summary>
	/// Restarts the blinking notice. Battle parties place it with base -32 and factor 40, and other
	/// rooms with base -160 and factor 4.
	/// </summary>
	public void ShowNoticeMsg( bool pIsBattleParty, string pTxt )
	{
		StopCoroutine( "ShowNotice" );
		txtNoticeMsg.gameObject.SetActive( false );

		txtNoticeMsg.text = pTxt;
		txtNoticeMsg.GetComponent<RectTransform>().anchoredPosition = pIsBattleParty
			? new Vector2(0, MsgPosY( -32f, 40f ))
			: new Vector2( 0, MsgPosY( -160f, 4f ) );

		StartCoroutine( "ShowNotice" );
	}

	/// <summary>
	/// Scales a base y by the camera viewport. A full viewport (x 0, width 1) returns the base.
	/// With x 0.1 and width 0.8, base -32 with factor 40 gives 102.4, and base -160 with factor 4
	/// gives -64.
	/// </summary>
	float MsgPosY( float pBasePos, float pMultiply )
	{
		Rect rect = Camera.main.rect;
		return pBasePos * ( rect.width - rect.x * pMultiply );
	}

	/// <summary>
	/// Twelve 0.5 s steps alternate shown and hidden, starting shown. Step 12 hides it, so after 6
	/// s the notice ends hidden.
	/// </summary>
	IEnumerator ShowNotice()
	{
		// 타이머
		float showTime = 6.0f;
		
		bool isShow = true;
		
		while( showTime > 0f )
		{
			showTime -= 0.5f;
			txtNoticeMsg.gameObject.SetActive( isShow );
			isShow = !isShow;

			yield return WaitSecond.Get( 0.5f );
		}
	}
	
#region Button Functions
	/// <summary>
	/// y = 180 × (viewport width − x). It gives 180 for a full viewport and 126 for x 0.1 with
	/// width 0.8.
	/// </summary>
	static void SetBTInfoPos(RectTransform rect)
	{
		Vector2 pos = rect.anchoredPosition;
		pos.y = 180f * (Camera.main.rect.width - Camera.main.rect.x);
		
		rect.anchoredPosition = pos;
	}
	
	/// <summary>
	/// Called for its own effect; the result is not used.
	/// </summary>
	void OnClickPreventTopPanel()
	{
		onValidFun( false );
	}
	
	/// <summary>
	/// Restarting makes each click show the lock-down message for a fresh 3 s.
	/// </summary>
	void OnClickLockDownMark()
	{
		StopCoroutine("LockDownTimer");
		StartCoroutine("LockDownTimer");
	}
	
	/// <summary>
	/// The observer pointer appears only when the observer button is visible, and the invite
	/// pointer only for the master.
	/// </summary>
	void OnClickGuide()
	{
		btnShowGuide.gameObject.SetActive( true );
		objGuideObserver.SetActive( btnObserver.gameObject.activeInHierarchy );
		objGuideInvite.SetActive( bMasterUser );
	}
	
	void OnClickHideGuide()
	{
		btnShowGuide.gameObject.SetActive( false );
	}

	/// <summary>
	/// These three static handlers open chat popups through the scene controller singleton, without
	/// validation.
	/// </summary>
	static void OnClickMacro()		
	{
		UISceneController.Instance.chatRefer.OpenChatPopup<ChatMacro>(ChatPopBase.PopAlign.Center);
	}

	static void OnClickEmot()		
	{
		UISceneController.Instance.chatRefer.OpenChatPopup<ChatEmoticon>(ChatPopBase.PopAlign.Center);
	}

	static void OnClickHotChat()	
	{
		UISceneController.Instance.chatRefer.OpenHotChat();
	}
	
	/// <summary>
	/// Opens the outfit screen only when both the bundle check and the validity check pass. A
	/// missing delegate counts as a failure.
	/// </summary>
	void OnClickCody()
	{
		bool ableFun = false , bundleFun = false;
		
		// 번들 사용 가능이면
		if( onValidBundleFun != null )
			bundleFun = onValidBundleFun();
		
		// 능력치 체크
		if( onValidFun != null )
			ableFun =  onValidFun(false);
		
		// 초과 됐으면 번들 구매 및 코디 창으로..
		if( onCodyFun != null && ableFun && bundleFun )
		{
			onCodyFun();
		}
	}
	
	void OnClickVehicle()
	{
		bool ableFun = false , bundleFun = false;
		
		// 번들 사용 가능이면
		if( onValidBundleFun != null )
			bundleFun = onValidBundleFun();
		
		// 능력치 체크
		if( onValidFun != null )
			ableFun =  onValidFun(false);
		
		// 초과 됐으면 번들 구매 및 코디 창으로..
		if( onVehicleFun != null && ableFun && bundleFun )
		{
			onVehicleFun();
		}
	}
	
	/// <summary>
	/// The team buttons check only onValidFun, not the bundle delegate.
	/// </summary>
	void OnClickTeamBlue()
	{
		bool ableFun = false;
		
		// 능력치 체크
		if( onValidFun != null )
			ableFun =  onValidFun(false);
		
		if( onTeamBlue != null )
		{
			if( ableFun )
			{
				onTeamBlue();
			}
		}
	}
	
	void OnClickTeamRed()
	{
		bool ableFun = false;
		
		// 능력치 체크
		if( onValidFun != null )
			ableFun =  onValidFun(false);
		
		if( onTeamRed != null && ableFun )
		{
			onTeamRed();
		}
	}
	
	void OnClickTeamGreen()
	{
		bool ableFun = false;
		
		// 능력치 체크
		if( onValidFun != null )
			ableFun =  onValidFun(false);
		
		if( onTeamGreen != null )
		{
			if( ableFun )
			{
				onTeamGreen();
			}
		}
	}
	
	void OnClickUseEn()
	{
		bool ableFun = false;
		
		// 능력치 체크
		if( onValidFun != null )
			ableFun =  onValidFun(false);
		
		// fun이 있고 취업되었을때만
		if( onUseEnFun != null && ableFun)
		{
			onUseEnFun();
		}
	}
	
	/// <summary>
	/// Unlike most handlers, this one validates with true and the item key "item_gameroom_grade".
	/// </summary>
	void OnClickGradeOnOff()
	{
		bool ableFun =  false;
		
		// 능력치 체크
		if( onValidFun != null )
			ableFun =  onValidFun(true, "item_gameroom_grade");
		
		// fun이 있고 취업되었을때만
		if( onGradeOnOffFun != null && ableFun)
		{
			onGradeOnOffFun();
		}
	}
	
	void OnClickUseAuto()
	{
		bool ableFun = false;
		
		// 능력치 체크
		if( onValidFun != null )
			ableFun =  onValidFun(false);
		
		// fun이 있고 취업되었을때만
		if( onUseAutoFun != null && ableFun )
		{
			onUseAutoFun();
		}
	}
	
	void OnClickExpendTopic()
	{
		foldingInfo = !foldingInfo;
		ToggleLeftInformation();
	}
	
	/// <summary>
	/// The bundle check is called, but its result does not gate the invite; only onValidFun(true)
	/// does.
	/// </summary>
	void OnClickInvite()
	{
		bool ableFun = false;
		
		// 번들 사용 가능 여부 확인
		if( onValidBundleFun != null )
			onValidBundleFun();
		
		// 능력치 체크
		if( onValidFun != null )
			ableFun =  onValidFun(true);
		
		if( onInviteFun != null && ableFun )
		{
			onInviteFun();
		}
	}
	
	/// <summary>
	/// Opens the effect quality popup in PVP mode directly, with no callback, once both checks
	/// pass.
	/// </summary>
	void OnClickQuality()
	{
		bool ableFun = false , bundleFun = false;
		
		// 번들 사용 가능이면
		if( onValidBundleFun != null )
			bundleFun = onValidBundleFun();
		
		// 능력치 체크
		if( onValidFun != null )
			ableFun =  onValidFun(false);
		
		if( ableFun && bundleFun)
		{
			PopPvpSetEffectQuality popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopPvpSetEffectQuality>();
			popup.InitQualityMode( UIHelper.QualityMode.PVP );
		}
	}

	void OnClickConfig()
	{
		bool ableFun =  false, bundleFun = false;
		
		// 번들 사용 가능이면
		if( onValidBundleFun != null )
			bundleFun = onValidBundleFun();
		
		// 능력치 체크
		if( onValidFun != null )
			ableFun =  onValidFun(true);
		
		// fun이 있고 취업되었을때만
		if( onConfigFun != null && ableFun && bundleFun )
		{
			onConfigFun();
		}
	}

	/// <summary>
	/// Ready and Begin are gated only by the bundle check.
	/// </summary>
	void OnClickReady()
	{
		bool ableFun = false;
		
		// 번들 사용 가능이면
		if( onValidBundleFun != null )
			ableFun = onValidBundleFun();
		
		if( onReadyFun != null && ableFun )
		{
			onReadyFun();
		}
	}
	
	void OnClickBegin()
	{
		bool ableFun = false;
		
		// 번들 사용 가능이면
		if( onValidBundleFun != null )
			ableFun = onValidBundleFun();

		if( onBeginFun != null && ableFun )
		{
			onBeginFun();
		}
	}
	
	/// <summary>
	/// Folds or unfolds the observer list with a 0.15 s Y-scale tween. The arrow flips by mirroring
	/// its Y scale. The action button is hidden during the tween and reappears at the end only if
	/// the list ended up expanded.
	/// </summary>
	void OnClickObserver()
	{
		// 관찰 모드가 아니라면 리턴두
		if( !objObserverArrow.activeInHierarchy )
			return;

		bShowObserverList = !bShowObserverList;

		float on = bShowObserverList ? 1f : 0f;
		float off = 1f - on;
		
		objObserverArrow.transform.localScale = bShowObserverList ? new Vector3(1f, -1f, 1f) : Vector3.one;
		objObserverList.transform.localScale = new Vector3(1f, off, 1f);
		
		btnObserverAction.gameObject.SetActive(false);
		
		LeanTween.cancel( objObserverList );
		LeanTween.scaleY( objObserverList, on, 0.15f ).setEase( LeanTweenType.easeInOutSine ).setOnComplete( delegate()
		{
			btnObserverAction.gameObject.SetActive( bShowObserverList );
		} );
	}
	
	/// <summary>
	/// Forwards the observer action only after the bundle check passes.
	/// </summary>
	void OnClickObserverAction()
	{
		bool ableFun = false;
		
		// 번들 사용 가능이면
		if( onValidBundleFun != null )
			ableFun = onValidBundleFun();

		if( onObserverFunc != null && ableFun )
			onObserverFunc();
	}
	
	/// <summary>
	/// Needs the validity delegate, the chance callback and both checks; with no onValidFun the
	/// click does nothing.
	/// </summary>
	void OnClickChance()
	{
		bool ableFun, bundleFun = false;;
		
		// 번들 사용 가능이면
		if( onValidBundleFun != null )
			bundleFun = onValidBundleFun();
		
		if( onValidFun != null )
		{
			ableFun = onValidFun(false);
			
			if( onChanceFun != null && ableFun )
			{
				if( bundleFun )
					onChanceFun();
			}
		}
		else
		{
			return;
		}
	}
#endregion
}
