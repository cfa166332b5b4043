/*
 * Places and animates the two teams of an event story battle and plays the attack, defense and
 * teamwork effect objects. Ready must run first, because every other method reaches the helper, UI
 * manager, calculator and lead avatars through the stored stage. Placement uses scene anchor
 * objects found by name. SetAvatars_InitPos snaps members onto the versus anchors, WALK_TO_CENTER
 * walks them to idle anchors, and DanceToMovePos walks them to dance anchors in an order given by
 * the UI manager. Each effect is a coroutine that switches its object off and on, then hides it
 * after a timed wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameLib;

public class EventStoryAvatarMgr : MonoBehaviour {

	//parent chage pos
	private static readonly string[] POSITION_VS = new string[]{ "position l_1", "position l_2", "position l_3", "position r_1", "position r_2", "position r_3" };
	/// <summary>
	/// Indexed by member slot: slot i walks to entry i. Each of these arrays holds three anchors.
	/// </summary>
	private static readonly string[] ENEMYTEAM_POSITION_IDLE = new string[]{ "position r_1_1", "position r_2_2", "position r_3_3"};
	private static readonly string[] MYTEAM_POSITION_IDLE = new string[]{ "position l_1_1", "position l_2_2", "position l_3_3" };

	/// <summary>
	/// Indexed by dance order, not by member slot. DanceToMovePos maps each order to a slot.
	/// </summary>
	private static readonly string[] ENEMYTEAM_POSITION_DANCE = new string[]{ "position r_1_1_1", "position r_2_2_2", "position r_3_3_3"};
	private static readonly string[] MYTEAM_POSITION_DANCE = new string[]{ "position l_1_1_1", "position l_2_2_2", "position l_3_3_3" };
	


	//effect Battle
	public Animation[] aniEffAttack;
	/// <summary>
	/// Index 0 belongs to my team and index 1 to the enemy team, as SetDefenseParent and Defense_FX
	/// choose.
	/// </summary>
	public Avatar_Follow_Object[] aniEffDefense;
	public GameObject aniTeamWork;

	public Transform fxRoot;

	public Avatar_Judge_Effect avatar_eff_judge;

	public GameObject[] underCircles;

	private EventStoryStage stage;

	/// <summary>
	/// One running attack per side. Starting a new attack stops only that side's previous one.
	/// </summary>
	private Coroutine myTeamAttack;
	private Coroutine enemyTeamAttack;

	public void Ready( EventStoryStage pStage ){
		stage = pStage;
	}

	public void WALK_TO_CENTER(){
		for( int i = 0 ; i < EventStoryForm.EnterTo.myTeam.member.Length ; i++ ){
			stage.ingameHelper.PlayWalk( EventStoryForm.EnterTo.myTeam.member[i], MYTEAM_POSITION_IDLE[i] );
		}
	
		for( int i = 0 ; i < EventStoryForm.EnterTo.enemyTeam.member.Length ; i++ ){
			stage.ingameHelper.PlayWalk( EventStoryForm.EnterTo.enemyTeam.member[i], ENEMYTEAM_POSITION_IDLE[i] );
		}
	}

	public void DanceToMovePos(){

		// Entry i is the member slot that stands at dance position i. For example, [2,0,1] sends
		// member 2 to l_1_1_1.
		List<int> posIdx = stage.uiMgr.GetChangePosition(stage.uiMgr.myTeamIdx);
		List<int> enemyPosIdx = stage.uiMgr.GetChangePosition(stage.uiMgr.enemyTeamIdx);

		for( int i = 0 ; i < EventStoryForm.EnterTo.myTeam.member.Length ; i++ ){
			stage.ingameHelper.PlayWalk_OrderPosition( EventStoryForm.EnterTo.myTeam.member[posIdx[i]], MYTEAM_POSITION_DANCE[i] );
		}
	
		for( int e = 0 ; e < EventStoryForm.EnterTo.enemyTeam.member.Length ; e++ ){
			stage.ingameHelper.PlayWalk_OrderPosition( EventStoryForm.EnterTo.enemyTeam.member[enemyPosIdx[e]], ENEMYTEAM_POSITION_DANCE[e] );
		}
	}

	public void CheerTeam( bool pMyTeamWin ){
		string emotion = string.Empty;

		for( int a = 0 ; a < EventStoryForm.EnterTo.myTeam.member.Length ; a++ ){
			// The lead avatar is skipped and keeps its current animation.
			if( EventStoryForm.EnterTo.myTeam.member[a] == stage.ownAvatar ) continue;
			emotion = pMyTeamWin ? EventStoryInit.EMOTION_WIN() : EventStoryInit.EMOTION_LOSE();

			// The clip name is the emotion plus "_ready". It loops at the music's dance speed.
			EventStoryForm.EnterTo.myTeam.member[a].avatarAnimator.CrossFade( AvatarAnimationType.Emotion, string.Format("{0}_ready",emotion), stage.musicStation.musicInfo.danceSpeed, WrapMode.Loop, false, false );
		}

		for( int a = 0 ; a < EventStoryForm.EnterTo.enemyTeam.member.Length ; a++ ){
			if( EventStoryForm.EnterTo.enemyTeam.member[a] == stage.enemyAvatar ) continue;

			emotion = pMyTeamWin ? EventStoryInit.EMOTION_LOSE() : EventStoryInit.EMOTION_WIN();

			EventStoryForm.EnterTo.enemyTeam.member[a].avatarAnimator.CrossFade( AvatarAnimationType.Emotion, string.Format("{0}_ready",emotion), stage.musicStation.musicInfo.danceSpeed, WrapMode.Loop, false, false );
		}
	}

	//on start
	public void SetAvatars_InitPos(){

		// Loops to MEMBERCOUNT rather than member.Length, skipping empty slots.
		for( int a = 0 ; a < EventStoryForm.EnterTo.myTeam.MEMBERCOUNT ; a++ ){
			if( EventStoryForm.EnterTo.myTeam.member[a] != null) {
				var pos = GameObject.Find(POSITION_VS[a]);
				EventStoryForm.EnterTo.myTeam.member[a].transform.position = pos.transform.position;
				EventStoryForm.EnterTo.myTeam.member[a].transform.rotation = pos.transform.rotation;
			}
		}

		for( int e = 0 ; e < EventStoryForm.EnterTo.enemyTeam.MEMBERCOUNT ; e++ ){
			if( EventStoryForm.EnterTo.enemyTeam.member[e] != null) {
				// Enemy slots are offset by 3 into POSITION_VS, so enemy slot 0 uses "position
				// r_1".
				var pos = GameObject.Find(POSITION_VS[e+3]);
				EventStoryForm.EnterTo.enemyTeam.member[e].transform.position = pos.transform.position;
				EventStoryForm.EnterTo.enemyTeam.member[e].transform.rotation = pos.transform.rotation;
			}
		}

	}

	private static readonly string ATTACKBOMB = "Fambattle_Fatality_NPC_Attack_01";

	public void PlayAttack( bool pMyTeam = true ){
		if( pMyTeam ){
			PlayAttack( ref myTeamAttack, true );
		} else {
			PlayAttack( ref enemyTeamAttack, false );
		}
	}

	/// <summary>
	/// Passed by ref so the caller's field receives the new coroutine and a later call can stop it.
	/// </summary>
	private void PlayAttack( ref Coroutine targetCoroutine, bool pMyTeam ){
		if( targetCoroutine != null ) {
			StopCoroutine( targetCoroutine );
		}
		targetCoroutine = StartCoroutine ( Attack_FX( pMyTeam ) );
	}

	public IEnumerator Attack_FX( bool pMyTeam = true ){
		var targetAvatar = pMyTeam ? stage.ownAvatar : stage.enemyAvatar;

		var idx = 0;
		if( !pMyTeam ){
			// Effect index is 0 for my team, 2 for an enemy bomb attack, and 1 for any other enemy
			// attack.
			idx = stage.calculator.enemyAttState == EventStoryStage.ATTACK_STATE.BOMB_ATTACK ? 2 : 1;
		}
		if( aniEffAttack[idx].gameObject.activeSelf ) {
			aniEffAttack[idx].gameObject.SetActive(false);
		}

		aniEffAttack[idx].gameObject.SetActive(true);
		float lifeTime = aniEffAttack[idx].clip.length;

		// Counts down the clip length. With a 2.0 s clip, the SFX plays once 0.8 s remain (at 1.2
		// s). The avatar's attack starts once 0.6 s remain (0.2 s later), and the effect hides 1.2
		// s after that.
		while( (lifeTime -= Time.deltaTime) >= 0.8f ){
		yield return null;
		}

		stage.PlaySFX( EventStoryStage.STAGE_SFX.ingame_fam_double ); 

		while( (lifeTime -= Time.deltaTime) >= 0.6f ){
		yield return null;
		}

		targetAvatar.avatarAnimator.CrossFade( AvatarAnimationType.Fam, ATTACKBOMB, 1, WrapMode.Once, false, false );
		yield return WaitSecond.Get( 1.2F );
		aniEffAttack[idx].gameObject.SetActive(false);
		targetAvatar.Idle(true);	//endless 아이들로 풀어준다.
	}

	public void PlayDefense( bool pMyTeam = true ){
		// Both calls use the string form because stopping by name only affects coroutines started
		// by name.
		StopCoroutine("Defense_FX");
		StartCoroutine("Defense_FX", pMyTeam);
	}

	public void SetDefenseParent(bool pMyTeam = true){
		var targetAvatar = pMyTeam ? stage.ownAvatar : stage.enemyAvatar;
		int idx = pMyTeam ? 0 : 1;
		// The x offset is mirrored: +0.1 for the enemy and -0.1 for my team. The effect is scaled
		// to 1.3.
		aniEffDefense[idx].SetParent(targetAvatar.transform, !pMyTeam ? new Vector3(0.1f, -0.1f, 1) : new Vector3(-0.1f, -0.1f, 1), new Vector3(1.3f, 1.3f, 1.3f));
	}

	private IEnumerator Defense_FX( bool pMyTeam = true ){
		int idx;
		if(pMyTeam){
			idx = 0;
		} else {
			idx = 1;
		}

		if( aniEffDefense[idx].gameObject.activeSelf ) {
			aniEffDefense[idx].gameObject.SetActive(false);
		}

		aniEffDefense[idx].gameObject.SetActive(true);
		// The defense effect stays visible for 1.5 s.
		yield return WaitSecond.Get( 1.5F );
		aniEffDefense[idx].gameObject.SetActive(false);

	}

	//effect Battle
	public void PlayTeamWork(){
		StopCoroutine("TeamWork_FX");
		StartCoroutine("TeamWork_FX");
	}

	public IEnumerator TeamWork_FX(){
		if( aniTeamWork.activeSelf ) aniTeamWork.SetActive(false);
		aniTeamWork.SetActive(true);

		// The teamwork effect stays visible for 5 s.
		yield return WaitSecond.Get( 5f );
		aniTeamWork.SetActive(false);
	}

	public void OnAceTouchBtn(GameLib.AvatarController pTargetAvatar, GameObject pTargetBtn ){
		pTargetBtn.SetActive(false);

		var uiCam = stage.ingameHelper.GetStageCam.GetComponent<Camera>();
		var orgPos = pTargetAvatar.avatarCanvas.transform.position;

		pTargetBtn.SetActive(true);
		// Projects the avatar canvas position to the screen with the stage camera, then back into
		// the world with the UI canvas camera, so the button sits over the avatar.
		pTargetBtn.transform.position = stage.uiMgr.root.worldCamera.ScreenToWorldPoint( uiCam.WorldToScreenPoint( orgPos ) );
	}

}
