/*
 * Places the wedding stage's avatars on named scene pivots, plays a dance or miss motion for each
 * bar, and counts perfect and synchronized hits between the first two players. It then builds the
 * result scene from player and guest avatars and later strips the loaded animation clips from
 * them. Ready must run first because most methods read the shared weddingStage. CLEAR_AVATAR_INIT
 * fills guestAvatarList and weddingResultAnis, and the two delete methods read both lists to know
 * which clips to remove.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameLib;

public class WeddingAvatarMgr : MonoBehaviour {

	public enum POSITION{INIT=1};
	/// <summary>
	/// Formatted with the avatar's gender to get the name of the start pivot, so one pivot per
	/// gender value must exist in the scene.
	/// </summary>
	public static readonly string BASE_POSITION = "position_{0}";
	/// <summary>
	/// The first argument is the column and the second a row. Players use column 0 with their
	/// gender as the row, and guests use column 1 or 2 with a pair index.
	/// </summary>
	static readonly string RESULT_POSITION = "position_{0}_{1}";
	/// <summary>
	/// Guest NPCs used when the result is not built from the friend list. There are ten entries,
	/// which matches the cap of ten guests in CLEAR_AVATAR_INIT.
	/// </summary>
	static readonly string[] RESULT_NPC_KEYS = new string[] {"npc258","npc373","npc355","npc376","npc391","npc275","npc281","npc999","npc403","npc388"};

	/// <summary>
	/// D2 zero-pads the index, so index 3 yields a name ending in "_03".
	/// </summary>
	static readonly string PREFIX_WEDDING_GUEST_ANIS = "animation_wedding_guest_photo_{0:D2}";
	static readonly string PREFIX_WEDDING_RESULT_ANIS = "animation_wedding_photo_{0:D2}";

	public GameObject arrowMe;
	public GameObject finishShow;
	public GameObject fxSync; //대성공
	public GameObject fxMark;
	public GameObject[] underCircles;
	public Transform[] transObservers;
	public Avatar_Judge_Effect avatar_eff_judge;
	public GameLib.CoupleGradeParam coupleParam;
	
	List<GameLib.AvatarController> guestAvatarList = new List<GameLib.AvatarController>();
	List<string> weddingResultAnis = new List<string>();
	WeddingStage weddingStage;
	/// <summary>
	/// Highest sync count already celebrated, so the sync effect plays only when the count rises.
	/// </summary>
	int _syncCnt = 0;

	public void Ready(WeddingStage pStage){
		this.weddingStage = pStage;
	}
	
	public void MOVE_INIT_POSITION(List<GameLib.NetPlayer> pInPlayer)
	{
		for(var i=0;i<pInPlayer.Count;i++){
			GameObject pivot = GameObject.Find(string.Format(BASE_POSITION, pInPlayer[i].avatarController.avatarBase.GetGender()));
			SetAvatarControllerPos(pInPlayer[i].avatarController, pivot);
		}
	}
	
	/// <summary>
	/// SetParent(null) keeps the world pose just copied. Once detached, localScale equals world
	/// scale, so the pivot's local scale becomes the avatar's world scale.
	/// </summary>
	void SetAvatarControllerPos(GameLib.AvatarController pController, GameObject pPivot ){
		pController.transform.position = pPivot.transform.position;
		pController.transform.rotation = pPivot.transform.rotation;
		pController.transform.SetParent(null);
		pController.transform.localScale = pPivot.transform.localScale;
		pController.Idle(true);
	}
	
	/// <summary>
	/// Tints the stage background bluish over 0.5s when showing, or back to white over 1s when
	/// hiding. It then sets the hand-tail flag to 1 or 0 on every AvatarController in the scene.
	/// </summary>
	public void SHOW_FINISH_FX(bool pShow){
		if (pShow) {
			LeanTween.color (weddingStage.uiCtrl.stageBackground, new UnityEngine.Color (.3f, .3f, .9f, 1), .5f);
		} else {
			LeanTween.color (weddingStage.uiCtrl.stageBackground, UnityEngine.Color.white, 1);
		}
		if (!GameLib.DynamicEnvironment.isQualityTypeCheck())
			finishShow.SetActive (pShow);

		GameLib.AvatarController[] controllers = GameObject.FindObjectsOfType<GameLib.AvatarController>();
		int showHand;
		if(pShow) showHand = 1;
		else showHand = 0;
		for(int i=0;i<controllers.Length;i++)
			controllers [i].NewShowHandTail(showHand);
	}
	
	public IEnumerator DO_DANCE(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, int pCurrentChabo, bool pIsFinish){
		yield return WaitSecond.Get(0.8f);
		// For a finish, the bar index is currentFinishChabo minus 1 clamped to 0..100, so 0 gives
		// 0 and 3 gives 2. Otherwise the current bar indexes normalDanceAnis directly.
		string currentAni = pIsFinish ? weddingStage.finishDanceAnis[Mathf.Clamp(weddingStage.musicStation.currentFinishChabo - 1, 0, 100)] : weddingStage.normalDanceAnis[pCurrentChabo];
		float aniSpeed = weddingStage.musicStation.musicInfo.danceSpeed;
		
		List<GameLib.NetPlayer> inPlayers = weddingStage.inPlayers;
		bool playerMiss;
		for(int i=0;i<inPlayers.Count;i++){
			GameLib.AvatarController avatar = inPlayers[i].avatarController;
			// A player whose own bar is more than 4 away from the current one still dances. For
			// example, current 10 and player 5 differ by 5, so the miss motion is skipped.
			playerMiss = Mathf.Abs(pCurrentChabo - inPlayers[i].currentChabo) > 4;
			if(inPlayers[i].state == GameLib.NET_PLAYER_STATE.FAIL && !playerMiss){
				// missCombo toggles, so a run of failing bars plays Miss on every other bar and
				// the avatar holds still on the bars in between.
				if(inPlayers[i].missCombo == 0){
					inPlayers[i].avatarController.Miss();
					inPlayers[i].missCombo = 1;
				}
				else
					inPlayers[i].missCombo = 0;
			}else{
				avatar.Dance(currentAni, aniSpeed);
			}
			// Success resets the toggle, so the next failure plays Miss at once.
			if(inPlayers[i].state == GameLib.NET_PLAYER_STATE.SUCCESS)
				inPlayers[i].missCombo = 0;
		}

		// Sync scoring needs only the first two players, whose judgeResults must have at least
		// pCurrentChabo+1 entries.
		if (inPlayers.Count > 1 && (inPlayers [0] != null && inPlayers [1] != null)) {
			int resultCnt = 0;
			int syncCnt = 0;
			// Bars count from 1 through pCurrentChabo inclusive, so index 0 never counts. If p1
			// scored 1,1,0 and p2 scored 1,0,1 over bars 1 to 3, then resultCnt is 4 and syncCnt
			// is 1.
			for (var cnt = 1; cnt <= pCurrentChabo; cnt++) {
				var p1Result = inPlayers [0].judgeResults [cnt] == 1;
				var p2Result = inPlayers [1].judgeResults [cnt] == 1;
				if (p1Result)
					resultCnt++;
				if (p2Result) {
					resultCnt++;
					if (p1Result) {
						if (p2Result) {
							syncCnt++;
						}
					}
				}
			}
			if (_syncCnt < syncCnt) {
				_syncCnt = syncCnt;
				// After 0.2s the sync effect and sound start, and a nested timer hides the effect
				// 1.5s later.
				new GameTimer ().Interval (this, 0.2f, delegate() {
					fxSync.SetActive (true);
					weddingStage.PlaySFX ((int)WeddingStage.STAGE_SFX.synchro_perfect);
					new GameTimer ().Interval (this, 1.5f, delegate() {
						fxSync.SetActive (false);
					});
				});
			}
			// The UI gets the recomputed totals on every call, even when the sync effect does not
			// fire.
			weddingStage.uiCtrl.UPDATE_SYNC_CNT (syncCnt);
			weddingStage.uiCtrl.UPDATE_PERFECT_CNT (resultCnt);
		}
	}
	
	/// <summary>
	/// Plays Win or Lose on each player that has an avatar, waiting one frame between players and
	/// one more at the end.
	/// </summary>
	public IEnumerator RESULT_MOTION(bool pIsWin){
		for(var i =0 ;i<weddingStage.inPlayers.Count;i++)
		{
			if(weddingStage.inPlayers[i] != null && weddingStage.inPlayers[i].avatarController != null){
				if(pIsWin) weddingStage.inPlayers[i].avatarController.Win();
				else weddingStage.inPlayers[i].avatarController.Lose();
				yield return WaitSecond.EndOfFrame;
			}
		}
		yield return WaitSecond.EndOfFrame;
	}
	
	public void CLEAR_AVATAR_INIT(bool pClearNetwork, int pRandomSeed, List<GameLib.NetPlayer> pInPlayer, List<GameLib.NetData.Friend> pFriendList)
	{
		GameObject pivot;
		for(int i=0;i<pInPlayer.Count;i++){
			pivot = GameObject.Find(string.Format(RESULT_POSITION, 0, pInPlayer[i].avatarController.avatarBase.GetGender()));
			SetAvatarControllerPos(pInPlayer[i].avatarController, pivot);
			// Every player gets the same result animation index, pRandomSeed+1.
			PlayerResultMotion(pInPlayer[i].avatarController.avatarAnimator, pRandomSeed + 1);
		}
		
		int column = 0;
		int index = -1;
		// Guests come from the NPC keys or the friend list, at most ten of them.
		int loopLen = pClearNetwork==false ? RESULT_NPC_KEYS.Length : pFriendList.Count;
		if(loopLen>10)	loopLen = 10;
		guestAvatarList.Clear();
		for(int i=0;i<loopLen;i++){
			// Guests fill two columns row by row: i=0 goes to (1,0), i=1 to (2,0), i=2 to (1,1)
			// and i=3 to (2,1).
			column = i%2+1;
			if(column==1) index = index+1; //index 짝수만
			
			GameObject pivot2 = GameObject.Find(string.Format(RESULT_POSITION, column, index));
			GameLib.AvatarBase avatarBase = pClearNetwork==false ? new AvatarBase(GameLib.NetTable.GetNPCParam(RESULT_NPC_KEYS[i])) : new AvatarBase(pFriendList[i]);
			if(avatarBase == null) continue;
			
			GameLib.AvatarController avatarController = GameLib.AvatarFactory.CreateAvatar(avatarBase, true);
			guestAvatarList.Add(avatarController);
			SetAvatarControllerPos( avatarController, pivot2);
			avatarController.HideVehicle ();
			// Guest i plays clip i+1, so the first guest uses "_01".
			GuestResultMotion (avatarController.avatarAnimator, i + 1);
		}
	}
	
	void PlayerResultMotion(GameLib.AvatarAnimator pAnimator, int pRandIdx){
		string animName = string.Format(PREFIX_WEDDING_RESULT_ANIS, pRandIdx);
		// The name is recorded so the delete methods can remove the clip. Because each removal
		// first checks that the clip exists, repeated names are skipped.
		weddingResultAnis.Add (animName);
		pAnimator.CrossFade(GameLib.AvatarAnimationType.Wedding, animName, 1, WrapMode.Loop, false, false);
	}
	
	void GuestResultMotion(GameLib.AvatarAnimator pAnimator, int pResultAniIdx){
		string animName = string.Format(PREFIX_WEDDING_GUEST_ANIS, pResultAniIdx);
		weddingResultAnis.Add (animName);
		pAnimator.CrossFade(GameLib.AvatarAnimationType.Wedding, animName, 1, WrapMode.Loop, false, false);
	}

	/// <summary>
	/// Runs as a coroutine. It removes the result clips from the guests, then the dance, finish and
	/// result clips from each player, waiting a frame before returning that player to idle.
	/// </summary>
	public IEnumerator DELETE_ANIMS(){
		if (weddingStage == null)
			yield break;

		if (weddingStage.inPlayers == null)
			yield break;

		for(int i=0;i<guestAvatarList.Count;i++){

			AvatarAnimator animator = guestAvatarList[i].avatarAnimator;

			if(animator == null) continue;

			for(int j=0;j<weddingResultAnis.Count;j++){
				if(animator.ani[weddingResultAnis[j]] != null)
					animator.ani.RemoveClip(weddingResultAnis[j]);
			}
		}

		for(int i=0;i<weddingStage.inPlayers.Count;i++){

			if(weddingStage.inPlayers[i] == null || weddingStage.inPlayers[i].avatarController == null) continue;

			AvatarAnimator animator = weddingStage.inPlayers[i].avatarController.avatarAnimator;
			if(animator == null) continue;

			for(int j=0;j<weddingStage.normalDanceAnis.Count;j++){
				if(animator.ani[weddingStage.normalDanceAnis[j]] != null )
					animator.ani.RemoveClip(weddingStage.normalDanceAnis[j]);
			}

			for(int j=0;j<weddingStage.finishDanceAnis.Count;j++){
				if(animator.ani[weddingStage.finishDanceAnis[j]] != null)
					animator.ani.RemoveClip(weddingStage.finishDanceAnis[j]);
			}

			for(int j=0;j<weddingResultAnis.Count;j++){
				if(animator.ani[weddingResultAnis[j]] != null)
					animator.ani.RemoveClip(weddingResultAnis[j]);
			}

			yield return WaitSecond.EndOfFrame;
			weddingStage.inPlayers[i].avatarController.ToIdle(true);
		}
	}

	/// <summary>
	/// Does the same removal in one frame without yielding. It also hides each player's vehicle and
	/// calls Idle(false) instead of ToIdle.
	/// </summary>
	public void ENFORCE_DELETE_ANIMS(){
		if (weddingStage == null) {
			return;
		}

		if(weddingStage.inPlayers == null) return;

		for(int i=0;i<guestAvatarList.Count;i++){

			AvatarAnimator animator = guestAvatarList[i].avatarAnimator;

			if(animator == null) continue;

			for(int j=0;j<weddingResultAnis.Count;j++){
				if(animator.ani[weddingResultAnis[j]] != null)
					animator.ani.RemoveClip(weddingResultAnis[j]);
			}
		}

		for(int i=0;i<weddingStage.inPlayers.Count;i++){
			
			if(!(weddingStage.inPlayers[i] == null || weddingStage.inPlayers[i].avatarController == null)){

				AvatarAnimator animator = weddingStage.inPlayers[i].avatarController.avatarAnimator;
				// Delete anim to save easy R.O.M.sissue
				if(animator!=null) {
					
					for(int j=0;j<weddingStage.normalDanceAnis.Count;j++){
						if(animator.ani[weddingStage.normalDanceAnis[j]] != null )
							animator.ani.RemoveClip(weddingStage.normalDanceAnis[j]);
					}
					
					for(int j=0;j<weddingStage.finishDanceAnis.Count;j++){
						if(animator.ani[weddingStage.finishDanceAnis[j]] != null)
							animator.ani.RemoveClip(weddingStage.finishDanceAnis[j]);
					}
					
					for(int j=0;j<weddingResultAnis.Count;j++){
						if(animator.ani[weddingResultAnis[j]] != null)
							animator.ani.RemoveClip(weddingResultAnis[j]);
					}

					weddingStage.inPlayers[i].avatarController.HideVehicle();
					weddingStage.inPlayers[i].avatarController.Idle(false);
				}
			}
		}
	}
}
