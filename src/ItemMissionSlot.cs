/*
 * Fills one mission event slot: looks up the mission's parameters, then sets the title, mark icon,
 * reward items and progress, and wires the get button. On click, the button gathers selectable box
 * entries from the visible rewards. If there are any, the player chooses through PopObtainSelect;
 * the mission number and the choices then go to the caller's callback. Button state is set in
 * order: UpdateProgress enables it once the goal is reached, then UpdateSlot disables it for a
 * CLEAR status.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemMissionSlot : MonoBehaviour 
{
	public Text txtTitle;
	public Text txtDesc;
	public Text txtProgress;
	
	public Image imgMark;
	public Image imgGet;

	public Button btnGet;

	public Slider progress;

	public GameObject objClear;

	public RewardBase[] rewardBases;

	public void SetSlot( string groupID, GameLib.NetData.MissionEvtStatus pMissionData, GameLib.RewardHelper.RewardStatus pStatus, string pMarkPrefix, MainUIMissionEvent.OnRecvRewardCallBack pCallback )
	{
		MainUIMissionEvent.OnRecvRewardCallBack pOnGetListener = pCallback;
		GameLib.NetData.MissionEvtStatus pStatusData = pMissionData;
		GameLib.MissionEventParam param = GameLib.NetTable.GetMissionEventParam( groupID, "clear", false, pStatusData.mission_no );
		// Without a parameter row, the slot keeps whatever it showed before.
		if ( param == null)
			return;

		UpdateTitle( param.mission_id, pStatusData.to_num );

		// pMarkPrefix is a format string whose {0} takes the thumb value.
		string markPath = GameLib.UIHelper.GetIconPath( GameLib.UIHelper.ICO.missionEvent, string.Format( pMarkPrefix, param.thumb ) );
		imgMark.sprite = GameLib.ResourceManager.LoadSpriteICO( markPath );

		UpdateMissionEvtObtainList( param.GetObtainList() );
		UpdateProgress( pStatusData.curr_num, pStatusData.to_num );

		// Clearing first keeps a reused slot from also firing handlers bound for earlier missions.
		btnGet.onClick.RemoveAllListeners();
		btnGet.onClick.AddListener( () =>
			{
				List<GameLib.EventBoxParam> targetAddList = new List<GameLib.EventBoxParam>();

				for ( int i = 0; i < rewardBases.Length; i++ )
				{
					// Hidden reward bases, those beyond the obtain count, contribute no entries.
					if ( !rewardBases[i].isActiveAndEnabled )
						continue;

					targetAddList.AddRange( rewardBases[i].sboxParamList );
				}

				if ( targetAddList.Count > 0 )
				{
					PopObtainSelect popup = SingletonWithMono< PopupManager >.Instance.OpenPopup< PopObtainSelect >();
					popup.Init( targetAddList, (sboxList) => { OnGet( pOnGetListener, pStatusData.mission_no, sboxList ); } );
				}
				else
				{
					OnGet( pOnGetListener, pStatusData.mission_no, new List< GameLib.NetData.SelectSbox >() );
				}
			});

		// Must run after UpdateProgress, or the progress-based enable would override the CLEAR
		// disable.
		UpdateSlot( pStatus );
	}

	void UpdateMissionEvtObtainList(GameLib.NetData.ObtainObj[] targetObtains)
	{
		for ( int i = 0; i < rewardBases.Length; i++ )
		{
			// The first targetObtains.Length bases are shown and the rest hidden; obtains beyond
			// the number of bases are not displayed.
			bool isActive = ( i < targetObtains.Length );
			rewardBases[i].gameObject.SetActive( isActive );
			if ( !isActive )
				continue;
				
			rewardBases[i].UpdateReward( targetObtains[i] );
		}
	}

	/// <summary>
	/// 미션 이벤트 슬롯의 상태를 갱신합니다.
	/// 보상 받은 상태인지, 보상을 받을 수 있는 상태인지, 보상을 받을 수 없는 상태인지로 구분됩니다.
	/// </summary>
	/// <param name="pStatus">Status.</param>
	public void UpdateSlot( GameLib.RewardHelper.RewardStatus pStatus )
	{
		bool isClear = ( pStatus == GameLib.RewardHelper.RewardStatus.CLEAR );
		// This only disables the button; enabling it is left to UpdateProgress.
		if ( isClear )
		{
			// "미션 완료" 상태이면 "보상 버튼" 비활성화.
			btnGet.enabled = false;
		}

		objClear.SetActive( isClear );
	}

	void UpdateTitle( string questId, int toNum )
	{
		GameLib.MissionTxtParam param = GameLib.NetTable.GetMissionTxtParam( questId );
		// Missing text rows show a placeholder, and des receives toNum as {0}.
		txtTitle.text = ( param == null ) ? "Mission Txt Null" : param.title;
		txtDesc.text = ( param == null ) ? "Mission Txt Null" : string.Format( param.des, toNum );
	}

	void UpdateProgress( int now, int goal)
	{
		// Clamping makes overshoot count as done: now 7, goal 5 gives 5/5, slider 1 and an enabled
		// blue button; now 3 gives 0.6 and a disabled gray one.
		now = Mathf.Min( goal, now );
		bool isOver =  ( now == goal );
		progress.value = (float)now / (float)goal;
		txtProgress.text = string.Format( GameLib.NetTable.GetUITxt("missionevent_reward_count"), now, goal );

		// "보상 버튼" 비/활성화.
		btnGet.enabled = isOver;
		// "버튼 배경" 이미지를 갱신
		imgGet.sprite = SprRefer.Instance.GetButtonBg( isOver ? SprRefer.BUTTON_BG.BLUE : SprRefer.BUTTON_BG.GRAY );
	}

	void OnGet( MainUIMissionEvent.OnRecvRewardCallBack pCallback, int pNum, List< GameLib.NetData.SelectSbox > pSboxList )
	{
		if ( pCallback != null )
			pCallback( pNum, pSboxList );
	}
}
