/*
 * Prepares a battle party stage before play. Ready runs the base multi-stage setup.
 * CheckNetHandler moves the UDP controller into MAIN and then BATTLEPARTY_INGAME, and stores its
 * sub-handler as the stage's net handle. OnCheckNetStatus polls until that state and the handle
 * are both present, or until 20 seconds pass. The other methods build the scene: background,
 * camera clips, avatars and positions, with environment, avatars and positions raising sync-scene
 * progress to 0.4, 0.8 and 0.85 when a sync component exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using GameLib;
using Common;

//----------------------------------------------------------------------------------------------------------
// Battle Party Ready Comment
//----------------------------------------------------------------------------------------------------------
public class BattlePartyInit : MultiStageInit
{
	//----------------------------------------------------------------------------------------------------------
	// Define or Readonly
	//----------------------------------------------------------------------------------------------------------
	private static readonly List<string>        BATTLE_CAMANIMS       = new List<string>();

	//----------------------------------------------------------------------------------------------------------
	// Constructor
	//----------------------------------------------------------------------------------------------------------
	static BattlePartyInit()
	{
		// These clip names are passed to the loader in InitAllocateCamAnim, and each loaded clip
		// is added to the stage camera under its own name.
		BATTLE_CAMANIMS.Add( "camera_stage_BattleParty_01" );
		BATTLE_CAMANIMS.Add( "camera_stage_BattleParty_02" );
	}

	//----------------------------------------------------------------------------------------------------------
	// Initialize Function
	//----------------------------------------------------------------------------------------------------------
	public override IEnumerator Ready( MultiStageBase pStage, GameObject pObjCallback , System.Action pCallbackHideUI , string pEditorScene = "" )
	{
		// The base setup runs to completion before Ready returns, and this stage adds no step of
		// its own.
		yield return StartCoroutine( base.Ready( pStage , pObjCallback , pCallbackHideUI , pEditorScene ) );

		yield break;
	}

	protected override IEnumerator CheckNetHandler( MultiStageBase pStage )
    {
        // Waits until the scene controller reports that network setup is complete.
        yield return new WaitWhile(() => { return UISceneController.Instance.IsCompleteNet == false; } );

        // The MAIN transition is requested only when the main channel is not already enabled.
        if( !GameLib.NetUDPController.Instance.isMainEnabled )
        {
            yield return StartCoroutine( UISceneController.Instance.RunUDPNet( NET_UDP_CONTROLLER_TRANSITION.MAIN ) );
        }

        // With &&, the wait ends as soon as either the state is MAIN or isChangeComplete is true,
        // so the completion flag alone can release it.
        yield return new WaitWhile(() => { return GameLib.NetUDPController.Instance.currentState != GameLib.NET_UDP_CONTROLLER_STATE.MAIN && GameLib.NetUDPController.Instance.isChangeComplete == false; } );

        yield return StartCoroutine( UISceneController.Instance.RunUDPNet( NET_UDP_CONTROLLER_TRANSITION.BATTLEPARTY_INGAME ) );

        yield return new WaitWhile(() => { return GameLib.NetUDPController.Instance.currentState != GameLib.NET_UDP_CONTROLLER_STATE.BATTLEPARTY_INGAME && GameLib.NetUDPController.Instance.isChangeComplete == false; } );

		// This is an explicit reference cast, so a sub-handler that is not a MultiStage_NetHandler
		// throws InvalidCastException here.
		pStage.baseNetHandle = ( MultiStage_NetHandler )NetUDPController.Instance.subHandler;

        yield break;
    }

	protected override IEnumerator OnCheckNetStatus( MultiStageBase pStage , float pPassedTime )
	{
		// pPassedTime is treated as a realtimeSinceStartup timestamp, so the timeout counts from
		// it rather than from this call. For example, a value of 100.0 ends the loop once real
		// time passes 120.0.
		float                           timeOut             = pPassedTime;

		while( true )
		{
			if( GameLib.NetUDPController.Instance.currentState == GameLib.NET_UDP_CONTROLLER_STATE.BATTLEPARTY_INGAME &&
				null != pStage.baseNetHandle )
				break;

			yield return WaitSecond.EndOfFrame;

			if ( ( Time.realtimeSinceStartup - timeOut ) > 20.0f )
            {
                // If the in-game state and handle are still not both present after 20 seconds, the
                // stage is exited with code 0.
                pStage.ForceExit( 0 );
                break;
            }
		}

		yield break;
	}

	public void InitEnvironment( BattlePartyUI puiCtrl )
    {
        puiCtrl.stageBackground = GameObject.Find( OBJ_STAGE );

        // After DestroyImmediate, Unity's equality makes the reference compare as null. A fresh
        // stage model is then loaded from the table entry for the entered stage key whether or not
        // an old one was found.
        if (null != puiCtrl.stageBackground)
            GameObject.DestroyImmediate(puiCtrl.stageBackground);

        if (null == puiCtrl.stageBackground)
        {
            StageParam stageParam = NetTable.GetStageParam(BaseStageForm<NetStageForm>.EnterTo.stageKey);
            puiCtrl.stageBackground = GameObject.Instantiate(ResourceManager.LoadStage(stageParam.stage_model));
        }

        if (null == puiCtrl.stageEmptyBackground)
        {
            puiCtrl.stageEmptyBackground = GameObject.Find(OBJ_EMPTY_STAGE);
            // When there is no separate empty-stage object, the loaded stage also serves as the
            // empty background.
            if (null == puiCtrl.stageEmptyBackground)
            {
                puiCtrl.stageEmptyBackground = puiCtrl.stageBackground;
            }
        }

		if (null != UISceneController.Instance.compSynScene)
			UISceneController.Instance.compSynScene.SetOnProgressCalcaulte( 0.4f );
    }

	public void InitAllocateCamAnim( StageCameraController pCam )
	{
		Animation								stageCamAnimation	= pCam.GetComponent<Animation>();
		// The avatar animation loader is called with fixed Boss and male arguments, and the list
		// of camera clip names selects which clips it returns.
		AnimationClip[]							animClips			= ResourceManager.LoadAvatarAnimations( AvatarAnimationType.Boss , UIHelper.Gender.m , BATTLE_CAMANIMS );

		for( int i = 0 ; i < animClips.Length ; i++ )
		{
			stageCamAnimation.AddClip( animClips[i] , animClips[i].name );
		}
	}

	public void InitAvatars( BattlePartyStage pStage , BattleParyAvatarMgr pAvatarMgr , int pCrewGroup , int pCrew , GameObject pArrow )
	{
		//----------------------------------------------------------------------------------------------------------
		// SPAWN ( MAKE BOSS AVATARS )
		//----------------------------------------------------------------------------------------------------------
		pAvatarMgr.SPWAN_NPC( pCrewGroup , pCrew );

		// A new dictionary replaces the previous judge effects on each call. Add throws if the
		// same controller appears twice in the loop.
		pStage.avatar_eff_judge_dic     = new Dictionary<AvatarController,Avatar_Judge_Effect>();

		for( int i = 0 ; i < pStage.inPlayers.Count ; i++ )
		{
			// Null players, players without a controller and observers get no setup, effect or
			// arrow.
			if( null ==						pStage.inPlayers[i] )						continue;
			if( null ==						pStage.inPlayers[i].avatarController )		continue;
			if( pStage.inPlayers[i].isObserver )										continue;

			// The boss is the player whose user_seq matches BOSS_SEQ. It stands on under-circle 2,
			// and every other avatar uses under-circle 0.
			bool					isBossAvatar			= ( pStage.inPlayers[i].user_seq == BattleParyAvatarMgr.BOSS_SEQ );

			AvatarController		avatarController		= pStage.inPlayers[i].avatarController;

			avatarController.Show();
			avatarController.transform.localScale			= Vector3.one;

			avatarController.ReadyVersusMode( pAvatarMgr.underCircles[ !isBossAvatar ? 0 : 2 ] );

			avatarController.ReadyQualityMode();
			avatarController.avatarCanvas.IsForwradDirection			= true;

			pStage.avatar_eff_judge_dic.Add( avatarController , Avatar_Judge_Effect.Set( avatarController , pAvatarMgr.avatar_eff_judge , MUSICSTATION_NOTE_SKIN.NORMAL ) );

			// In editor mode, the avatar carrying EDITOR_OWN_SEQ also counts as the local player.
			bool			IsMyAvatar				= ( pStage.isEditorMode && avatarController.avatarBase.user_seq == MultiStageBase.EDITOR_OWN_SEQ ) || avatarController.isMyAvatar;

			if( IsMyAvatar )
			{
				// Each local avatar gets its own arrow, parented to its canvas, scaled fivefold,
				// turned 180 degrees about Y and raised 30 units.
				pArrow		= GameObject.Instantiate( pAvatarMgr.arrowMe );

				pArrow.transform.SetParent( avatarController.avatarCanvas.transform );
				pArrow.transform.localScale				= new Vector3( 5.0f , 5.0f , 5.0f );
				pArrow.transform.rotation				= Quaternion.AngleAxis( 180.0f , Vector3.up );
				pArrow.transform.localPosition			= new Vector3( 0.0f , 30.0f , 0.0f );
			}
		}

		if (null != UISceneController.Instance.compSynScene)
			UISceneController.Instance.compSynScene.SetOnProgressCalcaulte( 0.8f );
	}

	public void InitAvatarPosition( BattleParyAvatarMgr pAvatarMgr , List<NetPlayer> pInPlayer )
	{
		// Placement is handed entirely to the avatar manager, after which progress is set to 0.85.
		pAvatarMgr.MOVE_INIT_POSITION( pInPlayer );

		if (null != UISceneController.Instance.compSynScene)
			UISceneController.Instance.compSynScene.SetOnProgressCalcaulte( 0.85f );
	}
}
