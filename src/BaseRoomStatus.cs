using System.Collections.Generic;
using GameLib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Base room status.
/// </summary>
public class BaseRoomStatus : UIBehaviour
{
	/// <summary>
	/// Channel values are written as 0–255 and divided by 255 because Color takes 0–1; for example
	/// 147 / 255 ≈ 0.576.
	/// </summary>
	protected static readonly Color SoloColor = new Color(001f / 255f, 147f / 255f, 098f / 255f );
	protected static readonly Color TeamColor = new Color(242f / 255f, 101f / 255f, 034f / 255f );
	protected static readonly Color ClubColor = new Color(000f / 255f, 114f / 255f, 188f / 255f );

	/// <summary>
	/// Indexed in step with POS_MOVE, MOVE_TIME and MOVE_DELAY, so all four arrays must keep the
	/// same length and order.
	/// </summary>
	protected static readonly Vector2[] POS_ORG = new Vector2[] {
		new Vector2( 080f, 232f ),	// 0 Default
		new Vector2( -80f, 232f ),	// 1 Edit STAGE
		new Vector2( -80f, 232f ),	// 2 Edit TITLE
		new Vector2( -80f, 232f ),  // 3 Edit NOTICE
		new Vector2( 000f, -200f ),	// 4 Edit MUSIC TITLE
		new Vector2( 950f, -100f ),	// 5 LIST EDIT PANEL
	};

	protected static readonly Vector2[] POS_MOVE = new Vector2[] {
		new Vector2( -41f, 232f),	// 0 Default
		new Vector2(187f, 232f),	// 1 Edit STAGE
		new Vector2(114f, 232f),	// 2 Edit TITLE
		new Vector2(40f, 232f),		// 3 Edit NOTICE
		new Vector2( 000f, 000f ),	// 4 none
		new Vector2( 950f, -20f ),	// 5 none
	};

	/// <summary>
	/// Durations in seconds for the move to the matching POS_MOVE entry.
	/// </summary>
	protected static readonly float[] MOVE_TIME = new float[] {
		0.3f, // 0 none
		0.3f,	// 1 Edit STAGE
		0.3f,	// 2 Edit TITLE
		0.3f,  // 3 Edit NOTICE
		0.8f,	// 4 none
		0.3f,	// 5 none
	};

	/// <summary>
	/// Delay in seconds before each move starts, matched by index to MOVE_TIME.
	/// </summary>
	protected static readonly float[] MOVE_DELAY = new float[] {
		0.3f, // 0 none
		0.2f,	// 1 Edit STAGE
		0.2f,	// 2 Edit TITLE
		0.2f,  // 3 Edit NOTICE
		0.0f,	// 4 none
		0.8f,	// 5 none
	};

	/// <summary>
	/// The team panel starts at x 1800 and moves to x 944, with y held at 180.
	/// </summary>
	protected static readonly Vector2 TEAM_POS_ORG = new Vector2( 1800f, 180f );
	protected static readonly Vector2 TEAM_POS_MOVE = new Vector2( 944f, 180f );
	protected static readonly float TEAM_MOVE_TIME = 0.3f;
	protected static readonly float TEAM_MOVE_DELAY = 0f;

	protected static readonly int CANVAS_HEIGHT = 720;

	//Background
	public Texture texDefaultBg;
	public RawImage background;

	//Text
	public Text txtCate;
	public Text txtStage;
	public Text txtMode;
	public Text txtPhase;
	public Text txtMusic;
	public Text txtBpm;
	public Text txtTeam;

	//Panel - Presets
	public Image sprSetTeamMode;
	public GameObject objHotkey;
	public GameObject objMacro;
	public GameObject objEmot;
	public GameObject roomBottom;
	public GameObject overUI;
	public GameObject preventTopPanel;

	//Button
	public Button btnMacro;
	public Button btnEmot;
	public Button btnHotChat;
	public Button btnQuality;
	public Button btnTeamBT;

	public RectTransform rectCanvas;
	public RectTransform rectAvatarUI;

	//AUTH
	public BaseRoom.OnValidPermissionFun onValidFun = null;
	public BaseRoom.OnValidBundleVersion onValidBundleFun = null;
	public BaseRoom.OnClickedBTGroupInfoUI onBTGroupFun = null;
	public BaseRoom.OnClickedCommonUI onCodyFun = null;
	public BaseRoom.OnClickedCommonUI onInviteFun = null;
	public BaseRoom.OnClickedCommonUI onConfigFun = null;
	public BaseRoom.OnClickedCommonUI onReadyFun = null;
	public BaseRoom.OnClickedCommonUI onBeginFun = null;
	public BaseRoom.OnClickedCommonUI onTeamRed = null;
	public BaseRoom.OnClickedCommonUI onTeamBlue = null;
	public BaseRoom.OnClickedCommonUI onTeamGreen = null;
	public BaseRoom.OnClickedCommonUI onUseEnFun = null;
	public BaseRoom.OnClickedCommonUI onGradeOnOffFun = null;
	public BaseRoom.OnClickedCommonUI onUseAutoFun = null;
	public BaseRoom.OnClickedCommonUI onObserverFunc = null;
	public BaseRoom.OnClickedCommonUI onChanceFun = null;
	public BaseRoom.OnClickedCommonUI onVehicleFun = null;

	//Method
	public BaseRoom.GetRoomInfo GetRoomInfo = null;

	//Tween
	public List<GameObject> _tweenObjs = new List<GameObject>();

	protected bool foldingInfo = false;
	protected bool glowing = false;
	protected bool useEn = false;
	protected bool gradeOnOff = false; 

	protected bool bShowObserverList = false;
	protected bool bMasterUser = false;
	protected bool bInitBg = false;

	protected UIHelper.PvpMode cur_mode = UIHelper.PvpMode.NONE;


	/// <summary>
	/// Empty hooks; this class holds shared fields and constants, and subclasses supply the
	/// behaviour.
	/// </summary>
	public virtual void Init()
	{
	}

	public virtual void OnLeave()
	{
	}

	/// <summary>
	/// Raises the refresh event.
	/// </summary>
	public virtual void OnRefreshROOM( BaseRoom.RoomInfo pInfo, bool pSystemLock, bool pPlayer )
	{
	}

	/// <summary>
	/// Updates the I.
	/// </summary>
	/// <param name="pTeamMode">P team mode.</param>
	/// <param name="pStage">P stage.</param>
	/// <param name="pMusic">P music.</param>
	/// <param name="pPhase">P phase.</param>
	/// <param name="pMode">P mode.</param>
	public virtual void UpdateUI_Info( PVPLobby_NetHandler.PVPDataRoom.TeamMode pTeamMode, string pStage, string pMusic, UIHelper.Phase pPhase, uint pMode )
	{
	}

	/// <summary>
	/// Updates the M usi c I.
	/// </summary>
	/// <param name="pMusic">P music.</param>
	public virtual void UpdateUI_MusicInfo( string pMusic )
	{
	}

	/// <summary>
	/// Updates the S.
	/// </summary>
	/// <param name="pRoomName">P room name.</param>
	/// <param name="pRoomNum">P room number.</param>
	/// <param name="pCate">P cate.</param>
	/// <param name="pVip">If set to <c>true</c> p vip.</param>
	/// <param name="pBGColor">P BG color.</param>
	/// <param name="pTxtColor">P txt color.</param>
	public virtual void UpdateUI_SummaryInfo( string pRoomName, int pRoomNum, uint pCate, bool pVip, uint pBGColor, uint pTxtColor )
	{
	}

	public virtual void UpdateUI_TeamBTN( PVPLobby_NetHandler.PVPDataRoom.TeamMode pTeamMode, uint pMode )
	{
	}

	public virtual void UpdateUI_BeginNReadyBtn( BaseRoom.UserState pUserState )
	{
	}

	public virtual void SetPreventTopPanel( bool pPrevent )
	{
	}

	/// <summary>
	/// Shows the enter score battle ranker.
	/// </summary>
	/// <param name="pMode">P mode.</param>
	/// <param name="pRank">P rank.</param>
	/// <param name="pNick">P nick.</param>
	public virtual void ShowEnterScoreBattleRanker( string pMode, int pRank, string pNick )
	{
	}
}
