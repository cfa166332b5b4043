/*
 * Shows one PvP lobby room as a list row and passes its button presses back to the owner through
 * three callbacks. OnUpdate binds the row to a room number, shows the loading state and starts a
 * coroutine that asks for a refresh every three seconds until matching data arrives. UpdateRoom
 * fills in the texts, sprites and player slots and stops that polling. The detail button toggles
 * an expanded layout, and the enter and observer buttons join at once when the room is open, or
 * after a password popup when it is not. SyncDetailInfo recounts the player slots from a detailed
 * player list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class ItemPvpRoom : UnityEngine.EventSystems.UIBehaviour
{
	public delegate void OnCallbackUpdate( int pRoomNumber );
	public delegate void OnCallbackJoinRoom( bool pObserver, int pRoomNumber, string pPW );
	public delegate void OnCallbackDetail( int pRoomNumber, Transform pParents );

	public RectTransform rtExpand;
	public Transform detailParents;
	public Image sprBG;
	public GameObject objActivate;
	public GameObject objLoading;
	public GameObject crown;
	public GameObject objDetailBack;
	public GameObject objModeMark;
	public Text txtCate;
	public Text txtMode;
	public Text txtTitle;
	public Image sprCateBadge;
	public Image sprModeDisc;
	public Image sprStatus;
	public Image[] sprMan;
	public Button btnEnter;
	public Button btnDetail;
	public Button btnObserver;

	/// <summary>
	/// Last data applied by UpdateRoom; OnUpdate clears it to null until new data arrives.
	/// </summary>
	public PVPLobby_NetHandler.RListObj room;
	public Sprite sprEnable;
	public Sprite sprDisable;
	public Sprite[] referSprModeDisc;	//모드별 칩
	public Sprite[] referSprManKind;
	public Sprite[] referRoomStatus;	//대기/게임중/끝남
	public Sprite[] referSprCateBadge;	//어떤 카테고리인고
	public Sprite[] referBG;
	/// <summary>
	/// A title is cut when its length reaches the limit, so an 11-character title "ABCDEFGHIJK"
	/// becomes "ABCDEFGHIJK..." and a 10-character one is kept whole.
	/// </summary>
	private static readonly int MAX_TITLE_LENGTH = 11;
	/// <summary>
	/// This shorter limit applies when the mode mark is shown next to the title, since the mark
	/// takes up title width.
	/// </summary>
	private static readonly int MAX_SILENCE_LENGTH = 8;
	
	private OnCallbackUpdate updateCallback;
	private OnCallbackJoinRoom joinCallback;
	private OnCallbackDetail detailCallback;

	[HideInInspector]
	public int SeqRoom;
	private bool bExpand;

	private Vector2 vecOrigin;
	private Vector2 vecExpand;
	private RectTransform rectTransfModeMark;
	private RectTransform rectTransfTitle;
	/// <summary>
	/// Truncated title shown while collapsed; the expanded row shows the full room.title instead.
	/// </summary>
	private string originRoomName;

	// method : ---------------------------------------------------
	public void OnUpdate( int pRoomSeq, OnCallbackUpdate pCallbackUpdate, OnCallbackJoinRoom pCallback, OnCallbackDetail pDetailCallback )
	{
		// Stopping by name before restarting means a recycled row that is bound again never runs
		// two polling loops.
		StopCoroutine( "CheckUpdate" );
		
		// Shows the loading placeholder, which also hides the crown and resets the background to
		// referBG[0].
		SetActivateShow( false );
		this.room = null;
		this.SeqRoom = pRoomSeq;
		this.bExpand = false;
		this.rtExpand.sizeDelta = this.vecOrigin;
		// The LayoutElement height keeps the parent layout in step with the collapsed size.
		this.gameObject.GetComponent< UnityEngine.UI.LayoutElement >().preferredHeight = this.vecOrigin.y;
		// UpdateText positions the title from these cached transforms, so OnUpdate must run before
		// UpdateRoom.
		this.rectTransfModeMark = this.objModeMark.GetComponent< RectTransform >();
		this.rectTransfTitle = this.txtTitle.GetComponent< RectTransform >();
		this.updateCallback = pCallbackUpdate;
		this.joinCallback = pCallback;
		this.detailCallback = pDetailCallback;
		StartCoroutine( "CheckUpdate" );
	}

	private void OnDisable()
	{
		// Polling stops when the row is disabled; only OnUpdate starts it again.
		StopCoroutine( "CheckUpdate" );
	}

	public void UpdateRoom( PVPLobby_NetHandler.RListObj pData )
	{
		// Data sent to an inactive row is dropped, leaving room and the display unchanged.
		if( !this.gameObject.activeSelf )
		{
			return;
		}
		
		// Once real data is applied, the three-second refresh requests end.
		StopCoroutine( "CheckUpdate" );
		this.room = pData;

		// The server colour values are treated as 1-based; subtracting 1 and clamping to 0..5
		// turns them into indices, e.g. 0 → 0, 3 → 2, 9 → 5.
		uint bgColor = (uint)( Mathf.Min( 5f, Mathf.Max( 0f, (int)pData.bgColor - 1 ) ) );
		uint txtColor = (uint)( Mathf.Min( 5f, Mathf.Max( 0f, (int)pData.txtColor - 1 ) ) );
		this.crown.SetActive( pData.vip );
		// A quiet room (quiteMode 1) or a grade-off room (gradeOffMode 0) shows the mode mark next
		// to the title.
		UpdateText( GameLib.NetTable.GetUITxt( string.Format( "pvp_gamemode_{0:D2}", this.room.mode ) ), this.room.quiteMode == 1, this.room.gradeOffMode == 0, this.room.title, txtColor, bgColor );
		UpdateManAmount( this.room.mCnt, this.room.fCnt, this.room.maxCnt );
		UpdateModeDisc( this.room.mode );
		UpdateStatus( this.room.state );
		UpdateCateBadge( this.room.cate );
		// Removing the listeners first stops repeated updates from stacking click handlers.
		this.btnEnter.onClick.RemoveAllListeners();
		this.btnEnter.onClick.AddListener (OnClickEnter);
		
		// The listener is attached either way, but a disabled Button component ignores clicks, so
		// observing works only when the room allows it and the global flag does not forbid it.
		bool bObserver = pData.observerMode > 0 && !GameLib.NetManager.DisableObserver;
		this.btnObserver.enabled = bObserver;
		
		this.btnObserver.GetComponent< Image >().sprite = bObserver ? this.sprEnable : sprDisable;
		this.btnObserver.onClick.RemoveAllListeners();
		this.btnObserver.onClick.AddListener( OnClickObserver );
		this.btnDetail.onClick.RemoveAllListeners();
		this.btnDetail.onClick.AddListener( OnClickDetail );
		this.SetActivateShow( true );
	}
	
	public void OnDetailInfo( bool pExpand )
	{
		this.bExpand = pExpand;
		this.rtExpand.sizeDelta = !this.bExpand ? this.vecOrigin : this.vecExpand;
		this.gameObject.GetComponent< UnityEngine.UI.LayoutElement >().preferredHeight = !this.bExpand ? this.vecOrigin.y : this.vecExpand.y;
		UpdateTitle( pExpand );
	}

	public void SyncDetailInfo( PVPLobby_NetHandler.PVPRoomDetail pDetailInfo )
	{
		if( pDetailInfo == null )
		{
			return;
		}
		
		// Only details with a positive room sequence and a player list are used.
		if( !( pDetailInfo.roomSeq > 0 && pDetailInfo.playerList != null ) )
		{
			return;
		}
		
		uint mCnt = 0, fCnt = 0;
		// Genders are matched against the enum names; players matching neither name are not
		// counted.
		GameLib.UIHelper.Gender man = GameLib.UIHelper.Gender.m;
		string strMan = man.ToString();
		GameLib.UIHelper.Gender woman = GameLib.UIHelper.Gender.f;
		string strFeman = woman.ToString();

		for( int i = 0; i < pDetailInfo.playerList.Count; i++ )
		{
			if( pDetailInfo.playerList[i].gender.Equals( strMan ) )
			{
				mCnt++;
			}
			else if( pDetailInfo.playerList[i].gender.Equals( strFeman ) )
			{
				fCnt++;
			}
		}
		
		// maxCnt comes from the last UpdateRoom, so room must already be set.
		UpdateManAmount( mCnt, fCnt, this.room.maxCnt );
	}

	// function : -------------------------------------------------
	private IEnumerator CheckUpdate()
	{
		// After each three-second wait, the owner is asked to fetch SeqRoom while there is no data
		// or the data belongs to another room.
		while( true )
		{
			// 3초 대기
			yield return WaitSecond.Get( 3f );
			
			if( this.room == null || this.room.roomNum != this.SeqRoom )
			{
				if( this.updateCallback != null )
				{
					this.updateCallback( this.SeqRoom );
				}
			}
		}
	}

	private void UpdateTitle( bool pExpend )
	{
		if( pExpend )
		{
			this.txtTitle.text = this.room.title;
			return;
		}
		
		this.txtTitle.text = this.originRoomName;
	}
	
	private void UpdateText( string pMode, bool pQuiet, bool pGradeOff, string pTitle, uint pColor, uint pBgIdx )
	{
		this.txtMode.text = pMode;
		
		// Quiet mode forces the mode mark on, whatever the grade-off flag says.
		bool bGradeOff = pQuiet ? true : pGradeOff;
		this.objModeMark.SetActive( bGradeOff );
		
		// The title sits 4 px after the mark's right edge, or 6 px from the mark's x when the mark
		// is hidden. With a 40-wide mark at x 10, the title starts at x 54 and is 188 wide (226 −
		// 38).
		this.rectTransfTitle.anchoredPosition = new Vector2( this.rectTransfModeMark.anchoredPosition.x + ( bGradeOff ? this.rectTransfModeMark.sizeDelta.x + 4f : 6f ), this.rectTransfTitle.anchoredPosition.y );
		this.rectTransfTitle.sizeDelta = new Vector2( 226f - ( bGradeOff ? this.rectTransfModeMark.sizeDelta.x - 2f : 0f ), this.rectTransfTitle.sizeDelta.y );
		int quteLength = bGradeOff ? MAX_SILENCE_LENGTH : MAX_TITLE_LENGTH;
		this.originRoomName = pTitle.Length >= ( bGradeOff ? MAX_SILENCE_LENGTH : MAX_TITLE_LENGTH ) ? pTitle.Substring( 0, quteLength ) + "..." : pTitle;
		UpdateTitle( false );
		// pColor and pBgIdx index COLOR_VIP_TEXT and referBG; UpdateRoom clamps both to 0..5.
		this.txtTitle.color = GameLib.UIHelper.COLOR_VIP_TEXT[ pColor ];
		this.sprBG.sprite = referBG[ pBgIdx ];
	}

	private void UpdateManAmount( uint pMCnt, uint pFCnt, uint pMaxCnt )
	{
		// Slots beyond maxCnt are hidden first; the loops below then fill the rest.
		for( int i = 0; i < this.sprMan.Length; ++i )
		{
			this.sprMan[ i ].gameObject.SetActive( i < pMaxCnt );
		}
		
		// inputIdx carries across three loops: males get sprite 1, then females sprite 2, then
		// empty seats sprite 0 up to maxCnt. With mCnt 2, fCnt 1 and maxCnt 4, the slots read
		// male, male, female, empty. Indices past sprMan are skipped.
		int inputIdx = 0;
		for( ; inputIdx < pMCnt; ++inputIdx )
		{
			if( inputIdx >= this.sprMan.Length )
			{
				continue;
			}
			
			this.sprMan[ inputIdx ].gameObject.SetActive( true );
			this.sprMan[ inputIdx ].sprite = referSprManKind[ 1 ];
		}
		
		for( ; inputIdx < ( pFCnt + pMCnt ); ++inputIdx )
		{
			if( inputIdx >= this.sprMan.Length )
			{
				continue;
			}
			this.sprMan[ inputIdx ].gameObject.SetActive( true );
			this.sprMan[ inputIdx ].sprite = referSprManKind[ 2 ];
		}
		
		for( ; inputIdx < pMaxCnt; ++inputIdx )
		{
			if( inputIdx >= this.sprMan.Length )
			{
				continue;
			}
			this.sprMan[ inputIdx ].gameObject.SetActive( true );
			this.sprMan[ inputIdx ].sprite = referSprManKind[ 0 ];
		}
	}
	
	private void UpdateStatus( uint pStatus )
	{
		// pStatus indexes referRoomStatus directly, and SetNativeSize resizes the image to the new
		// sprite.
		sprStatus.sprite = referRoomStatus[ pStatus ];
		sprStatus.SetNativeSize();
	}
	
	private void UpdateModeDisc( uint pMode )
	{
		// The mode also builds a two-digit text key, e.g. mode 3 gives "pvp_gamemode_03".
		sprModeDisc.sprite = referSprModeDisc[ pMode ];
		txtMode.text = GameLib.NetTable.GetUITxt( string.Format( "pvp_gamemode_{0:D2}", pMode ) );
	}
	
	private void UpdateCateBadge( uint pCate )
	{
		sprCateBadge.sprite = referSprCateBadge[ pCate ];
		// As with modes, category 7 reads "pvp_category_07".
		txtCate.text = GameLib.NetTable.GetUITxt( string.Format( "pvp_category_{0:D2}", pCate ) );
	}
	
	private void SetActivateShow( bool pIsActivate )
	{
		this.objLoading.SetActive( !pIsActivate );
		this.objActivate.SetActive( pIsActivate );
		this.objDetailBack.SetActive( pIsActivate );
		
		UnityEngine.Color color = this.sprBG.color;
		// The loading state dims the background to 60% alpha; the active state restores full
		// alpha.
		color.a = !pIsActivate ? 0.6f : 1f;
		this.sprBG.color = color;
		if( !pIsActivate )
		{
			this.crown.SetActive( false );
			this.sprBG.sprite = referBG[ 0 ];
		}
	}
	
	private void OnClickEnter()
	{
		OnJoinRoom( false );
	}
	
	private void OnClickObserver()
	{
		OnJoinRoom( true );
	}
	
	private void OnClickDetail()
	{
		if( this.detailCallback == null )
		{
			return;
		}
		
		this.bExpand = !this.bExpand;
		// Reports the room number when expanding and -1 when collapsing, with detailParents as the
		// container for the detail view.
		this.detailCallback( !this.bExpand ? -1 : this.SeqRoom, this.detailParents );
		this.OnDetailInfo( this.bExpand );
	}
	
	private void OnJoinRoom( bool pObserver )
	{
		// An open room joins with an empty password; otherwise the popup's entered password is
		// passed to the join callback.
		if( this.room.opened )
		{
			if( this.joinCallback != null )
			{
				this.joinCallback( pObserver, this.room.roomNum, string.Empty );
			}
			return;
		}

		PopJoinRoomByPW pwPopup = SingletonWithMono< PopupManager >.Instance.OpenPopup< PopJoinRoomByPW >();
		// The lambda reads room.roomNum only when the password is submitted, so it uses whatever
		// room the row holds at that moment.
		pwPopup.SetListenner (( string pPw ) =>
		                      {
		                      if( this.joinCallback != null )
		                        	{
		                        		this.joinCallback( pObserver, this.room.roomNum, pPw );
		                        	} } );
	}
}
