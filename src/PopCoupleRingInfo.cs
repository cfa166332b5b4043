/*
 * Shows one couple ring's details in a popup and lets the player equip, unequip or enchant it.
 * OnEnter wires the buttons and clears the equip listener, so SetEquipListener must be called
 * after it. InitData then stores the worn flag, ring parameters and owned-ring info that every
 * handler reads, picks the grade or special layout, and fills the benefit grid. Equip and unequip
 * go to the server under a loader; on success they write the ring fields into both NetManager.user
 * and NetManager.coupleUser, notify the listener and refresh the buttons. The special-ring license
 * button and the grid rows both lead to OnRequestCoupleInQuery, which fetches partner and couple
 * data before opening a child popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using GameLib;
using static GameLib.NetData;

public class PopCoupleRingInfo : UIBasePopup
{
	/// <summary>
	/// Called with true after a successful equip and false after a successful unequip, passing the
	/// ringInfo stored by InitData.
	/// </summary>
	public delegate void OnEquipCallback( bool equip, NetData.CoupleRing ringInfo );

	OnEquipCallback		onEquipCallback;
	public CoupleRing	ringScript;
	public GameObject	objGradeRing;		// 등급 반지
	public GameObject	objSpecialRing;		// 스페셜 반지
	public GameObject 	objMakeSpecialMent;	// spetial Page로 이동 시킬수 있는 문구 Object
	// Grade
	public Image		imgCoupleLicense;	// 결혼 약자명 이미지 정보
	public Image		imgCoupleGrade;		// 결혼 반지 등급 이미지 정보
	// Special
	public Text			txtCoupleLicense;	// 결혼 약자명 이미지 정보
	// bottom
	public Text			txtDesc;
	public Text			txtSpecialTitle;
	public Text			txtSpecialDesc;
	public Button		btnCoupleLicense;	// 결혼 약자명 버튼 정보
	public Button		btnEnchant;			// 연마 타입 버튼
	public Button		btnEquip;			// 착용 버튼
	public Button		btnUnequip;			// 해제 버튼
	public Button		btnClose;			// 닫기 버튼
	public ExtendScrollCoupleRingBenefit	grid;
	CoupleRingParam		ringParam;
	NetData.CoupleRing	ringInfo;
	/// <summary>
	/// True when this ring is the one being worn; UpdateBtnStatus uses it to choose Equip or
	/// Unequip, and each successful request flips it.
	/// </summary>
	bool				bEquipRing;

	// 악세스 접근 메소드 (이벤트 리스너 등록)
	public void SetEquipListener( OnEquipCallback pCallback )
	{
		// Register only after OnEnter, because SetInteraction resets the callback to null on every
		// entry.
		onEquipCallback = pCallback;
	}

	public override void OnEnter()
	{
		SetInteraction();
	}

	/// <summary>
	/// 이벤트 리스너 등록
	/// </summary>
	void SetInteraction()
	{
		// Clearing here drops any listener from an earlier opening, so callers must register again
		// after entering.
		onEquipCallback = null;
		// Removing listeners before adding keeps repeated entries from stacking duplicate handlers
		// on the same button.
		btnClose.onClick.RemoveAllListeners();
		btnClose.onClick.AddListener( SingletonWithMono<PopupManager>.Instance.ClosePopup );
		btnEquip.onClick.RemoveAllListeners();
		btnEquip.onClick.AddListener( OnEquip );
		btnUnequip.onClick.RemoveAllListeners();
		btnUnequip.onClick.AddListener( OnUnequip );

		btnEnchant.onClick.RemoveAllListeners();
		btnEnchant.onClick.AddListener( OnEnchant );
	}

	public void InitData( bool pEquip, CoupleRingParam pParam, NetData.CoupleRing pRingInfo )
	{
		this.bEquipRing = pEquip;
		this.ringParam = pParam;
		this.ringInfo = pRingInfo;

		// A null ringInfo means the ring isn't owned, and enchant 0 is shown for it.
		int enchant = ringInfo != null ? ringInfo.enchant : 0;

		ringScript.InitData( true, ringParam.id, enchant );

		// Only the exact value "special" selects the special layout; any other ring_type uses the
		// grade layout.
		bool isSpecial = pParam.ring_type.Equals( "special" );
		objGradeRing.SetActive( !isSpecial );
		objSpecialRing.SetActive( isSpecial );

		// 반지 정보
		ObjectTextParam	param = NetTable.GetObjectTextParam( pParam.id );
		// activeSelf reflects the SetActive call just above, so this branch runs exactly when the
		// ring isn't special.
		if ( objGradeRing.activeSelf == true ) {
			imgCoupleGrade.sprite = ResourceManager.LoadSpriteICO( UIHelper.GetIconPath( UIHelper.ICO.coupleGrade, ringParam.require_grade ) );
			txtDesc.text = param == null ? string.Empty : param.des;
		}
		else {
			txtSpecialTitle.text = param == null ? string.Empty : param.title;
			txtSpecialDesc.text = param == null ? string.Empty : param.des;
			txtCoupleLicense.text = string.Format( NetTable.GetUITxt( "couple_ring_ui_info" ), NetTable.GetObjTxtTitle( ringParam.id ), enchant );
			// The delegate captures this call's ring id and enchant, so the license button opens
			// couple info for this ring.
			btnCoupleLicense.onClick.AddListener( delegate() { OnRequestCoupleInQuery( ringParam.id, enchant ); } );
		}

		// Runs after ringInfo and bEquipRing are set, since both decide which buttons show.
		UpdateBtnStatus();

		// Grid
		grid.SetCondition( ringParam, ringInfo, ( string pRingId, int pEnchantNum ) => {
			OnRequestCoupleInQuery( pRingId, pEnchantNum );
		} );
		grid.Init();
	}

	/// <summary>
	/// Owned and worn shows Unequip and Enchant; owned but not worn shows Equip and Enchant; not
	/// owned hides all three and shows objMakeSpecialMent instead.
	/// </summary>
	void UpdateBtnStatus()
	{
		// 미착용 상태 (업그레이드 없음, 업그래이드 상관없이 착용/ 해제만능)
		bool isHadRing = ringInfo != null;
		btnEquip.gameObject.SetActive( isHadRing && !bEquipRing );
		btnUnequip.gameObject.SetActive( isHadRing && bEquipRing );
		btnEnchant.gameObject.SetActive( isHadRing );
		objMakeSpecialMent.SetActive( !isHadRing );
	}

	/// <summary>
	/// 연마
	/// </summary>
	void OnEnchant()
	{
		// At or above MAX_COUPLE_RING_ENCHANT only an alert shows; the Enchant button is visible
		// only when ringInfo is non-null, so the code below reads it directly.
		if ( ringInfo != null && ringInfo.enchant >= CoupleHelper.MAX_COUPLE_RING_ENCHANT ) {
			// 최대 단계부터는 연마가 되지 않습니다.
			UISceneController.Instance.AlertBox( new AlertBox.AlertParam( AlertBox.AlertType.CONFIRM, new Vector2( 700f, 400f ), NetTable.GetUITxt( "couple_ring_max_level" ), 32, "message_btn_confirm", "message_btn_cancel" ), null );
			return;
		}

		// Special rings fetch the couple storage list before opening the enchant popup; other
		// rings open it at once with a null list.
		bool isSpecialRing = ringInfo.ring_type.Equals( "special" );
		if ( isSpecialRing == true ) {
			UISceneController.Instance.TCPLoader( true );
			NetManager.ReqCoupleStorageList( "a", 0, ( NetManager.ErrorCode errCode, List<CoupleStorageData> pList ) => {
				UISceneController.Instance.TCPLoader( false );
				if ( errCode == NetManager.ErrorCode.SUCCESS ) {
					PopCoupleRingEnchant popCoupleRingEnchant = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopCoupleRingEnchant>();
					popCoupleRingEnchant.InitData( ringInfo, pList );
				}
				else {
					// 팝업 메시지 2줄이상사용 가능.
					UISceneController.Instance.AlertBox( new AlertBox.AlertParam( AlertBox.AlertType.CONFIRM, new Vector2( 700f, 400f ), NetTable.GetSystemTxt( errCode.ToString() ), 32, "message_btn_confirm", "message_btn_cancel" ), ( pSelect ) => {
						if ( pSelect == AlertBox.UserSelect.YES ) {
							// Only after the user picks YES on this error does the popup close and
							// the couple view refresh into the NOT category; other errors just
							// dismiss the alert.
							if ( errCode == NetManager.ErrorCode.ERROR_COUPLE_NOT_2 ) {
								SingletonWithMono<PopupManager>.Instance.ClosePopup();
								//비영혼 상태에서 특화 반지 연마 메뉴 선택시에는 → 3명의 특화 정보 보여주기
								CustomEventManager.DispatchEvent( CustomEvt.REFRESH_COUPLE_INFO, new object[] { MainUICouple.Category.NOT } );
							}
						}							
					} );
				}
			} );
		}
		else {
			PopCoupleRingEnchant popCoupleRingEnchant = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopCoupleRingEnchant>();
			popCoupleRingEnchant.InitData( ringInfo, null );
		}
	}

	/// <summary>
	/// 착용
	/// </summary>
	void OnEquip()
	{
		UISceneController.Instance.TCPLoader( true );
		// The request sends ringParam's id and type; the loader stays on until the callback turns
		// it off.
		NetManager.ReqEquipCoupleRing( ringParam.id, ringParam.ring_type, ( NetManager.ErrorCode pError ) => {
			UISceneController.Instance.TCPLoader( false );
			if ( pError == NetManager.ErrorCode.SUCCESS ) {
				// Chained assignment puts the same value into both the user and partner records so
				// they agree locally.
				NetManager.user.ring_id = NetManager.coupleUser.ring_id = ringParam.id;
				// ringInfo is non-null here because the Equip button only shows for an owned ring.
				NetManager.user.ring_enchant = NetManager.coupleUser.ring_enchant = ringInfo.enchant;
				NetManager.user.ring_type = NetManager.coupleUser.ring_type = ringInfo.ring_type;

				if ( onEquipCallback != null ) {
					onEquipCallback( true, ringInfo );
				}

				// Flipping the flag before refreshing hides Equip and shows Unequip.
				bEquipRing = true;
				UpdateBtnStatus();
			}
			else {
				// 팝업 메시지 2줄이상사용 가능.
				UISceneController.Instance.AlertBox( new AlertBox.AlertParam( AlertBox.AlertType.CONFIRM, new Vector2( 700f, 400f ), NetTable.GetSystemTxt( pError.ToString() ), 32, "message_btn_confirm", "message_btn_cancel" ), ( pSelect ) => {
					if ( pSelect == AlertBox.UserSelect.YES ) {
						// On YES, NONEXISTENT_03 and SYNC_02 reload the couple ring category,
						// while NOT_ALEADY_03 falls back to the NOT category; any other error does
						// nothing more.
						if ( pError == NetManager.ErrorCode.ERROR_COUPLERING_NONEXISTENT_03 || pError == NetManager.ErrorCode.ERROR_COUPLERING_SYNC_02 ) {
							SingletonWithMono<PopupManager>.Instance.ClosePopup();
							// 간단하게 현재 상태를 체크합나다~ 갱신 요청 & 커플 링 팝업 화면. 재진입
							// - 각 팝업별 갱신 작업, 예외 금지
							CustomEventManager.DispatchEvent( CustomEvt.REFRESH_COUPLE_INFO, new object[] { MainUICouple.Category.COUPLE_RING, false } );
						}
						else if ( pError == NetManager.ErrorCode.ERROR_COUPLERING_NOT_ALEADY_03 ) {
							SingletonWithMono<PopupManager>.Instance.ClosePopup();
							CustomEventManager.DispatchEvent( CustomEvt.REFRESH_COUPLE_INFO, new object[] { MainUICouple.Category.NOT } ); 
						}
					}
				} );
			}
		} );
	}

	/// <summary>
	/// 해제
	/// </summary>
	void OnUnequip()
	{
		UISceneController.Instance.TCPLoader( true );
		NetManager.ReqUnequipCoupleRing( ( NetManager.ErrorCode pError ) => {
			UISceneController.Instance.TCPLoader( false );
			if ( pError == NetManager.ErrorCode.SUCCESS ) {
				// Empty ids and enchant 0 are the values that mean no ring is worn.
				NetManager.user.ring_id = NetManager.coupleUser.ring_id = string.Empty;
				NetManager.user.ring_enchant = NetManager.coupleUser.ring_enchant = 0;
				NetManager.user.ring_type = NetManager.coupleUser.ring_type = string.Empty;

				if ( onEquipCallback != null ) {
					onEquipCallback( false, ringInfo );
				}

				bEquipRing = false;
				UpdateBtnStatus();
			}
			else {
				// 팝업 메시지 2줄이상사용 가능.
				UISceneController.Instance.AlertBox( 
					new AlertBox.AlertParam( AlertBox.AlertType.CONFIRM, new Vector2( 700f, 400f ), 
					NetTable.GetSystemTxt( pError.ToString() ), 32, "message_btn_confirm", "message_btn_cancel" ), ( pSelect ) => {
					if ( pSelect == AlertBox.UserSelect.YES ) {
						// For unequip, NONEXISTENT_01 leads to the NOT category and SYNC_03
						// reloads the couple ring category, again only after YES.
						if ( pError == NetManager.ErrorCode.ERROR_COUPLERING_NONEXISTENT_01 ) {
							SingletonWithMono<PopupManager>.Instance.ClosePopup();
							CustomEventManager.DispatchEvent( CustomEvt.REFRESH_COUPLE_INFO, new object[] { MainUICouple.Category.NOT } );
						}
						else if ( pError == NetManager.ErrorCode.ERROR_COUPLERING_SYNC_03 ) {
							SingletonWithMono<PopupManager>.Instance.ClosePopup();
							// 간단하게 현재 상태를 체크합나다~ 갱신 요청 & 커플 링 팝업 화면. 재진입
							// - 각 팝업별 갱신 작업, 예외 금지
							CustomEventManager.DispatchEvent( CustomEvt.REFRESH_COUPLE_INFO, new object[] { MainUICouple.Category.COUPLE_RING, false } );
						}
					}
				} );
			}
		} );
	}

	/// <summary>
	/// 결혼 약자명 버튼 클릭 상황
	/// </summary>
	void OnRequestCoupleInQuery( string pTargetRingId, int pEnchantUpgradeNum )
	{
		// This loader is turned off inside the second callback. The early return on an error
		// leaves it for ErrorAlertBox; a bad partner result turns it off.
		UISceneController.Instance.UDPLoader( true );

		// 1) 상대방 아바타 커플정보를 가지고온다.
		List<long> targetSeqList = new List<long>();
		// Only the partner's sequence is queried, so a valid reply holds exactly one entry.
		targetSeqList.Add( NetManager.user.couple_seq );

		NetManager.FriendsInqueryInformation( targetSeqList, ( NetManager.ErrorCode pErorCode, List<Friend> pResultAvatarCouple ) => {
			if ( pErorCode != NetManager.ErrorCode.SUCCESS ) {
				UISceneController.Instance.ErrorAlertBox( pErorCode, PreventLoader.Type.UDP );
				return;
			}

			if ( pResultAvatarCouple.Count != 1 || pResultAvatarCouple[0] == null ) {
				UISceneController.Instance.UDPLoader( false );
				return;
			}

			// Own avatar first, partner second; both are captured for the second request's
			// callback.
			AvatarBase	coupleBase1 = new AvatarBase( NetManager.user );
			AvatarBase	coupleBase2 = new AvatarBase( pResultAvatarCouple[0] );

			NetManager.CoupleInformation( NetManager.user.couple_seq,
				( NetManager.ErrorCode pErorCodeInfo, List<CoupleInQuery> pResultCoupleInfo ) => {
				// The loader is turned off before checking the result, so the error alert below
				// uses PreventLoader.Type.None.
				UISceneController.Instance.UDPLoader( false );
				if ( pErorCodeInfo == NetManager.ErrorCode.SUCCESS ) {
					// An empty or null couple info list ends the flow with no message.
					if ( pResultCoupleInfo == null || pResultCoupleInfo.Count <= 0 ) {
						return;
					}

					// [안전장치] 결혼식->커플진입 한계를 모두 지운다.
					ChatUINetController.bWeddingOrCouple = false;

					// [안전장치] 파티용 캐릭터 갱신이 필요함을 Base쪽에 알려준다.
					MainUIDefault.IsRefreshAvatar = true;

					PopCoupleInformation popInfo = SingletonWithMono<PopupManager>.Instance.OpenChildPopup<PopCoupleInformation>();
					// Passes the first couple entry and the ring id and enchant that came from the
					// license button or a grid row.
					popInfo.Init( coupleBase1, coupleBase2, pResultCoupleInfo[0], pTargetRingId, pEnchantUpgradeNum );
				}
				else {
					UISceneController.Instance.ErrorAlertBox( pErorCodeInfo, PreventLoader.Type.None );
				}
			} );
		} );
	}
}
