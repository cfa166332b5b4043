/*
 * Prepares a networked multi-player stage in steps, with each step pushing the shared loading bar
 * further. Ready runs first. It copies the room's player list onto the stage, splitting out
 * observers and sorting the rest by slot. It finds the local player, and the master proposes slot
 * data. It then waits for that data from the server. InitMusicStation relies on the myPlayer that
 * Ready sets. InitDance relies on the lists that InitPickDance builds. WaitPlayer is the last step
 * and polls until the stage leaves its WAIT state or a timeout ends the match.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameLib;
using System.Linq;

/*******************************************************
 * 멀티 스테이지 데이터 초기화 및 멀티 스테이지 데이터 
 * 설정 관련 루틴 처리 클래스 및 함수 정리
 * ****************************************************/
public class MultiStageInit : MonoBehaviour
{
    /// <summary>
    /// Fallback slot data that Ready feeds to OnReciveSlotData once the server has sent nothing for
    /// more than 10 seconds.
    /// </summary>
    public static readonly string	RESERVED_NOTE		= "60,34,45,69,21,64,34,41,53,16";

	public static readonly string	OBJ_STAGE			= "Background_Stage";
	public static readonly string	OBJ_EMPTY_STAGE		= "Background_Empty_Stage";
    public static readonly string   OBJ_MASK_PETKEY = "c_a_0000";

	//===========================================================
	//
	//	스테이지 초기화 관련 초기화 처리 루틴
	//
	//===========================================================

	/// <summary>
	/// Ready the specified pStage and pObjCallback and pCallbackHideUI.
	/// </summary>
	/// <param name="pStage">P stage.</param>
	/// <param name="pObjCallback">P object callback.</param>
	/// <param name="pCallbackHideUI">P callback hide user interface.</param>
	public virtual IEnumerator Ready( MultiStageBase pStage, GameObject pObjCallback, System.Action pCallbackHideUI, string pEditorScene = "" )
	{
		// This value is taken again before the net check starts, so it does not affect the timing
		// below.
		float checkNet = Time.realtimeSinceStartup;

		//[개발 / 리얼 분기]
        pStage.isEditorMode					= false;
        pStage.inPlayers					= new List<NetPlayer>();

		// [메뉴버튼] 클릭 시 숨겨지는 버그 방지
		UISceneController.Instance.GetComponent<Transform>().SetAsLastSibling();

        // Hiding the UI may start tweens on pObjCallback; the loop below waits one frame at a time
        // until they finish.
        if ( pCallbackHideUI != null )
        	pCallbackHideUI();

        while ( LeanTween.isTweening( pObjCallback ) )
            yield return WaitSecond.EndOfFrame;

        //[개발/리얼] 분기
        if( BaseStageForm<NetStageForm>.EnterTo == null && pStage.isEditorMode == false )
        {
           // Without an entered room there is no player list to build the stage from, so the match
           // exits at once.
           pStage.ForceExit( 0L );
           yield break;
        }
        else if( BaseStageForm<NetStageForm>.EnterTo != null && pStage.isEditorMode == false )
        {
            // Observers are collected first and only then removed in a second pass, so the list is
            // not changed while it is being indexed.
            for ( int i = 0; i < BaseStageForm<NetStageForm>.EnterTo.players.Count; i++ )
            {
                if ( BaseStageForm<NetStageForm>.EnterTo.players[i].isObserver == true )
                {
                    pStage.observer.AddObserver( BaseStageForm<NetStageForm>.EnterTo.players[i] );
                }
            }
            for ( int i = 0; i < pStage.observer.GetObservers().Count; i++ )
            {
                BaseStageForm<NetStageForm>.EnterTo.players.Remove( pStage.observer.GetObservers()[i] );
            }

            // Ordering by slot gives every later index-based use of players the same order of
            // seats.
            BaseStageForm<NetStageForm>.EnterTo.players.Sort( delegate(NetPlayer x, NetPlayer y ) 
                {
                    return x.slot.CompareTo( y.slot );
                });

            //[EnterTo -> multiStageForm로 변경]
            pStage.multiStageForm = BaseStageForm<NetStageForm>.EnterTo;
        }
        
        checkNet = Time.realtimeSinceStartup;
        // CheckNetHandler runs in parallel, while OnCheckNetStatus is awaited. Both must be
        // overridden by a subclass; the base versions throw.
        StartCoroutine( CheckNetHandler( pStage ) );
		yield return StartCoroutine( OnCheckNetStatus( pStage, checkNet ) );

		if(UISceneController.Instance.compSynScene != null)
			UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.1f);

		string md_inSlots = string.Empty;
		if(BaseStageForm<NetStageForm>.EnterTo != null && BaseStageForm<NetStageForm>.EnterTo.isObserverMode == true)
		{
			//옵저버일 경우
			pStage.myPlayer = pStage.observer.GetPlayer (NetManager.user.user_seq);
		}
		else
		{
			// The player is looked up by the fixed editor sequence in editor mode, and by the
			// logged-in user's sequence otherwise.
			pStage.myPlayer = pStage.multiStageForm.GetPlayer (pStage.isEditorMode == true ? MultiStageBase.EDITOR_OWN_SEQ : NetManager.user.user_seq);
			if (pStage.myPlayer == null) {
				// A user who is not among the players is switched to observer mode and looked up
				// among the observers instead.
				BaseStageForm<NetStageForm>.EnterTo.isObserverMode = true;
				pStage.myPlayer = pStage.observer.GetPlayer (NetManager.user.user_seq);
			}
			else if (pStage.myPlayer.isMaster == true) {
				//방장
				md_inSlots = string.Empty;
				// The master builds ten random integers from 1 to 99, joined by commas with none
				// after the last, e.g. "5,17,...,99". It then stores them as server data under key
				// 1.
				for (int i = 0; i < 10; i++) {
					md_inSlots += Random.Range (1, 100) + (i >= 9 ? string.Empty : ",");
				}
				pStage.SetServerData (1, md_inSlots);
				yield return WaitSecond.Get (0.5f);
			}
		}
		if(UISceneController.Instance.compSynScene != null)
			UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.2f);

		checkNet = Time.realtimeSinceStartup;
		// Asks the server for key 1 about once a second. The loop ends only when something moves
		// currentState off INIT. After 10 seconds the fallback string is passed on every pass
		// until that happens.
		while ( pStage.currentState == MultiStageBase.MULTI_STATE.INIT )
		{
			pStage.GetServerData(1);
			yield return WaitSecond.Get(1f);

			if ( Time.realtimeSinceStartup - checkNet > 10f )
				pStage.OnReciveSlotData( RESERVED_NOTE );

			yield return null;
		}

		if(UISceneController.Instance.compSynScene != null)
			UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.3f);
	}

	protected virtual IEnumerator OnCheckNetStatus( MultiStageBase pStage, float pPassedTime )
	{
		throw new System.Exception( "You Must Override This OnCheckNetStatus Method" );
	}


	protected virtual IEnumerator CheckNetHandler( MultiStageBase pStage )
	{
		throw new System.Exception( "You Must Override This OnCheckNetStatus Method" );
	}


    /// <summary>
    /// 뮤직 스테이션 초기화 함수 입니다.
    /// </summary>
    /// <param name="pStage"> 스테이지 </param>
    /// <param name="pIndexer"> 비긴 난수 id </param>
    /// <param name="pStateCallback"> 뮤직 스테이션 시스템의 현재 상태의 콜백 </param>
    /// <param name="pMadiCallback"> 마디 갱신시 불리는 콜백 </param>
    /// <param name="pChaboBeginCallback"> 상대차보 입력 콜백 </param>
	public void InitMusicStation( MultiStageBase pStage, RandomIndexGenerator pIndexer, 
                                MusicStation.StateCallback pStateCallback, 
                                MusicStation.UpdateMadiCallback pMadiCallback,
                                MusicStation.StartChaboCallback pChaboBeginCallback,
                                MusicStation.EndChaboCallback pEndChaboCallback,
                                MusicStation.ResultTempoCallback pResultTempCallback )
    {
        // Expects a MusicStationPVP in the scene and the room flags on EnterTo. pStage.myPlayer
        // must already be set by Ready, because its chancelevel goes into the disc.
        pStage.musicStation = FindObjectOfType<MusicStationPVP>();
        pStage.musicStation.isAutoKeyNote = NetStageForm.EnterTo.isAutoKeyNote;
        pStage.musicStation.isClassicRule = NetStageForm.EnterTo.isClassicRule;
        pStage.musicStation.isCrownAutoNote = false;


        // The configuration hook runs before InsertDisc, so the observer and control mode are
        // already set when the disc is loaded.
        OnConfigurationMusicStation( pStage );
        pStage.musicStation.InsertDisc( new MusicStation.MusicStationDisc( NetStageForm.EnterTo.musicID, NetStageForm.EnterTo.modeLevel, NetStageForm.EnterTo.difficultyLevel, pStage.myPlayer.chancelevel ), pIndexer );
        // The callbacks are added with +=, so calling this again on the same station adds each
        // handler a second time.
        pStage.musicStation.stateCallback += pStateCallback;
        pStage.musicStation.updateMadiCallback += pMadiCallback;
        pStage.musicStation.startChaboCallback += pChaboBeginCallback;
        pStage.musicStation.endCahboCallback += pEndChaboCallback;
        pStage.musicStation.resultTempoCallback += pResultTempCallback;


        // When observers are allowed, the observer is also told of each bar update. In observer
        // mode it also receives state changes.
        if ( pStage.observer != null && NetStageForm.EnterTo.isAllowObserver == true )
            pStage.musicStation.updateMadiCallback += pStage.observer.OnReciverUpdateMadi;
        if ( pStage.observer != null && NetStageForm.EnterTo.isObserverMode == true )
            pStage.musicStation.stateCallback += pStage.observer.OnReciverMusicstation_State;

        if ( UISceneController.Instance.compSynScene != null )
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte( 0.5f );
    }

    /// <summary>
    /// Subclasses can override this to use another control mode or skin. This base version always
    /// turns couple mode off through a static flag that all instances share.
    /// </summary>
    protected virtual void OnConfigurationMusicStation( MultiStageBase pStage )
    {
        pStage.musicStation.isObserverMode = NetStageForm.EnterTo.isObserverMode;
        pStage.musicStation.SetControlMode( NetStageForm.EnterTo.musicStationControlMode , MUSICSTATION_NOTE_SKIN.NORMAL );
        MusicStation.isCoupleMode = false;
    }

	/// <summary>
	/// Fills the stage's finish and normal dance lists with motion keys, chosen without repeats.
	/// The indexer supplies the positions when it is enabled; otherwise Unity's random is used.
	/// </summary>
	public void InitPickDance( int pTotalFinish, int pTotalChabo, MultiStageBase pStage, RandomIndexGenerator pIndexer )
    {
		pStage.finishDanceAnis = new List<string>();

		List<MotionParam>		finishs		= NetTable.GetMotionParamListType( MotionParam.MotionType.f );
		// Sorting by motion_id fixes which motion each index points to, so the same indexer values
		// select the same motions.
		finishs.Sort( delegate( MotionParam x, MotionParam y ) { return  x.motion_id.CompareTo( y.motion_id ); } );

		// One more than the count asked for is chosen, or fewer if the table runs out. For
		// example, pTotalFinish 2 with 5 finishes picks 3 and removes each one.
		int 					totalFinish	= pTotalFinish + 1;
		int						inFinish	= 0;

		while ( inFinish < totalFinish && finishs.Count > 0 )
		{
			MotionParam 		param		= pIndexer.isEnabled == false ? finishs[ UnityEngine.Random.Range( 0, finishs.Count ) ] : finishs[ pIndexer.GetValue( pIndexer.latestOffset, finishs.Count ) ];
			pStage.finishDanceAnis.Add( param.motion_key );
			finishs.Remove( param );
			++inFinish;
		}

		// After the main picks, one extra random finish is added if any remain. With 5 finishes
		// and 3 picked, the list ends with 4 keys.
		if ( finishs.Count > 0 )
			pStage.finishDanceAnis.Add( finishs[ UnityEngine.Random.Range( 0, finishs.Count ) ].motion_key );

		List<MotionParam>	normals		= NetTable.GetMotionParamListType( MotionParam.MotionType.d );

		// Normal dances follow the same rule of count plus one without repeats, but no extra pick
		// is added. This table is not sorted before indexing.
		int					totalChabo	= pTotalChabo + 1;
		int					inChabo		= 0;

		pStage.normalDanceAnis = new List<string>();

		while ( inChabo < totalChabo && normals.Count > 0 )
		{
			MotionParam param = pIndexer.isEnabled == false ? normals[ UnityEngine.Random.Range( 0, normals.Count ) ] : normals[ pIndexer.GetValue( pIndexer.latestOffset, normals.Count ) ];
			pStage.normalDanceAnis.Add( param.motion_key );
			normals.Remove( param );
			++inChabo;
		}

		if ( UISceneController.Instance.compSynScene != null )
			UISceneController.Instance.compSynScene.SetOnProgressCalcaulte( 0.55f );
    }

    /// <summary>
    /// InitPickDance must run first, because it creates both lists passed on here.
    /// </summary>
    public void InitDance( MultiStageBase pStage )
    {
		LoadBaseAnimation( pStage.finishDanceAnis, pStage.normalDanceAnis );


		if ( UISceneController.Instance.compSynScene != null )
			UISceneController.Instance.compSynScene.SetOnProgressCalcaulte( 0.6f );
    }
	
    private void LoadBaseAnimation( List<string> pFinishAnis, List<string> pNomarlAnis )
    {
        List<NetPlayer> 	inPlayers 	= NetStageForm.EnterTo.players;
        // Players with no avatar controller are skipped, so only loaded avatars receive the
        // animations.
        AvatarAnimator[] 	anims     	= inPlayers.Where( player => player.avatarController != null ).Select( player => player.avatarController.avatarAnimator ).ToArray();

        foreach ( AvatarAnimator anim in anims )
        {
			// The normal list comes first and the finish list second in the array passed for the
			// Dance type.
			anim.AddAnimations( AvatarAnimationType.Dance, new List<string>[] { pNomarlAnis, pFinishAnis } );
        }
    }

#region WAIT_PLAYER

	/// <summary>
	/// Waits while the stage is in WAIT. If that lasts longer than PVP_WAIT_TIME seconds, the match
	/// is force-exited, and the final progress step is never reached.
	/// </summary>
	public IEnumerator WaitPlayer( MultiStageBase pStage )
	{
		if ( UISceneController.Instance.compSynScene != null )
			UISceneController.Instance.compSynScene.SetOnProgressCalcaulte( 0.7f );

		float		startTime = Time.realtimeSinceStartup;

        if ( BaseStageForm<NetStageForm>.EnterTo.isObserverMode == true )
        {
            // An observer asks for player info once and then only checks the timeout each second.
            StartCoroutine( pStage.observer.REQ_PLAYER_INFO() );
            while ( pStage.currentState == MultiStageBase.MULTI_STATE.WAIT )
            {
                if ( ( Time.realtimeSinceStartup - startTime ) > BuildConfiguration.PVP_WAIT_TIME )
                {
                    if ( pStage.baseNetHandle.isNetAlive == false )
                    {
                        pStage.ForceExit( 0L );
                        yield break;
                    }
                    else
                    {
                        pStage.ForceExit( 0L );
                        yield break;
                    }
                }
                yield return WaitSecond.Get( 1f );
            }
        }
        else
        {
            while ( pStage.currentState == MultiStageBase.MULTI_STATE.WAIT )
            {
                // A player resends its ENTER state and the room's rankPT every second until the
                // state changes.
                pStage.SetEnterPlayer( GameLib.NET_PLAYER_STATE.ENTER, BaseStageForm<NetStageForm>.EnterTo.rankPT );
                yield return WaitSecond.Get( 1f );

                if ( ( Time.realtimeSinceStartup - startTime ) > BuildConfiguration.PVP_WAIT_TIME )
                {
                    if ( pStage.baseNetHandle.isNetAlive == false )
                    {
                        pStage.ForceExit( 0L );
                        yield break;
                    }
                    else
                    {
                        pStage.ForceExit( 0L );
                        yield break;
                    }
                }
            }
        }

		// This is reached only when the state left WAIT before the timeout.
		if ( UISceneController.Instance.compSynScene != null )
			UISceneController.Instance.compSynScene.SetOnProgressCalcaulte( 0.75f );
    }
#endregion   

}
