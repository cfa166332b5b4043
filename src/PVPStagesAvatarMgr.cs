/*
 * Lays out, animates and ranks player avatars on a multiplayer dance stage in one of three modes
 * (team versus, couple, single versus), read live from NetStageForm.EnterTo.stageMode. Ready
 * stores the PVPStages whose inPlayers list nearly every method sorts and walks, so it must run
 * first. MOVE_AVATAR_POSITION places every avatar on a named scene marker. DO_DANCE, run as a
 * coroutine per beat, plays dance or miss animations, then calls the mode's reposition method and
 * refreshes the rank panel. prevWinTeam and prevWinUser remember the last leader so avatars only
 * move when the lead changes, and the couple perfect counts feed score boards, ring effects and
 * the result grade.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using GameLib;

public class PVPStagesAvatarMgr : MonoBehaviour
{
	/// <summary>
	/// Filled with the per-group marker index; the first TEAM_A player in MOVE_AVATAR_POSITION gets
	/// index 1, giving "position 1_4_1".
	/// </summary>
	public static readonly string VERSUSTEAM_BASE_POSITION = "position 1_4_{0}";
	/// <summary>
	/// {0} is the player count rounded down to even, {1} is the couple slot 1 to 6.
	/// </summary>
	public static readonly string COUPLE_BASE_POSITION = "position 1_{0}_{1}";
	/// <summary>
	/// {0} is the player count, {1} is the 1-based position in the sorted inPlayers list.
	/// </summary>
	public static readonly string VERSUSSINGLE_BASE_POSITION = "position 0_{0}_{1}";
	/// <summary>
	/// Index 0 is the normal ring under an avatar; index 1 marks the leading team or leading
	/// player.
	/// </summary>
	public GameObject[] underCircles;
	/// <summary>
	/// Indexed in step with COUPLE_FX, so it needs at least as many entries as COUPLE_FX has.
	/// </summary>
	public GameObject[] coupleStepAvatarEffects;
	public GameObject arrowMe;
	public GameObject finishShow;
	public GameObject resultSceneEffect;
	public GameObject coupleIntroEffect;
	public GameObject synchroPerfectEffect;
	public Avatar_Judge_Effect avatar_eff_judge;
	public PVPStage_Prop_CoupleScore instatiateCoupleBoard;
	/// <summary>
	/// One board per group at index 0, 1, 2 for TEAM_A, TEAM_B, TEAM_C. Entries are created lazily
	/// in MOVE_AVATAR_POSITION, and only for groups with two or more players; SetScore and
	/// ShowLovely then use the same indices.
	/// </summary>
	private PVPStage_Prop_CoupleScore[] coupleScoreBoard;
	private PVPStages stage;
	/// <summary>
	/// Leader from the last team or couple reposition; an unchanged value makes the reposition
	/// methods return at once.
	/// </summary>
	private NET_PLAYER_GROUP prevWinTeam;
	/// <summary>
	/// Single mode leader; null means no layout has run yet, so RePosition_VersusSingle falls back
	/// to a full layout.
	/// </summary>
	private NetPlayer prevWinUser;
	/// <summary>
	/// Running sync-perfect totals per couple; UPDATE_COUPLE_INFOMATION only ever raises them.
	/// </summary>
	private int perfectCnt_CoupleA;
	private int perfectCnt_CoupleB;
	private int perfectCnt_CoupleC;
	/// <summary>
	/// Sync-perfect counts at which a couple's ring effect changes; the position in this array
	/// selects the coupleStepAvatarEffects entry, and OnResultMotionCouple grades with the same
	/// values.
	/// </summary>
	private static int[] COUPLE_FX = {5, 9, 13};

	public enum POSITION
	{
		FREEFORALL,
		TEAM
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void Ready(PVPStages pStage)
	{
		// Every other method reads stage, and most do so without a null check.
		stage = pStage;
	}

	/// <summary>
	/// Evaluated on each access, so a mode change on NetStageForm.EnterTo takes effect immediately.
	/// </summary>
	public bool IsModeVersusTeam { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return NetStageForm.EnterTo.stageMode == NetStageForm.STAGE_MODE.VERSUS_TEAM; } }

	public bool IsModeCouple { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return NetStageForm.EnterTo.stageMode == NetStageForm.STAGE_MODE.COUPLE; } }

	public bool IsModeVersusSingle { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return NetStageForm.EnterTo.stageMode == NetStageForm.STAGE_MODE.VERSUS_SINGLE; } }

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void MOVE_AVATAR_POSITION()
	{
		// Sorting by group, then by score descending, gives higher scorers in a group the lower
		// marker numbers.
		stage.inPlayers.Sort(CompareByGroup);
		List<NET_PLAYER_GROUP> versusTeam = GetVersusTeam();
		int teamAIndex = 0;
		// Start offsets for marker numbers. With two groups where TEAM_A is present, TEAM_B starts
		// after 3 (markers 4, 5); without TEAM_A, TEAM_B takes 1, 2 and TEAM_C takes 4, 5. With
		// three groups, A, B and C get 1-2, 3-4 and 5-6 when each has two players.
		int teamBIndex = versusTeam.Count <= 2 ? (versusTeam.Contains(NET_PLAYER_GROUP.TEAM_A) == true ? 3 : 0) : 2;
		int teamCIndex = versusTeam.Count <= 2 ? 3 : 4;
		// Odd counts round down to even, so 5 players and 4 players both use the "4" couple
		// layout.
		int totalCnt = stage.inPlayers.Count % 2 != 0 ? stage.inPlayers.Count - 1 : stage.inPlayers.Count;
		// Seeds the single mode leader with the first entry after sorting, which
		// RePosition_VersusSingle later compares against.
		if (IsModeVersusSingle)
			prevWinUser = stage.inPlayers[0];
		for (int i = 0; i < stage.inPlayers.Count; i++)
		{
			// Null entries are skipped, but i still advances, so in single mode later players keep
			// their list position as marker number.
			if (stage.inPlayers[i] == null || stage.inPlayers[i].avatarController == null) continue;
			if (IsModeVersusTeam)
			{
				int wantIndex;
				if (stage.inPlayers[i].group == NET_PLAYER_GROUP.TEAM_A)
				{
					wantIndex = ++teamAIndex;
				}
				else if (stage.inPlayers[i].group == NET_PLAYER_GROUP.TEAM_B)
				{
					wantIndex = ++teamBIndex;
				}
				else
				{
					wantIndex = ++teamCIndex;
				}
				// The marker must exist under this exact name; otherwise Find returns null and
				// reading its transform throws.
				GameObject basePoint = GameObject.Find(string.Format(VERSUSTEAM_BASE_POSITION, wantIndex));
				Vector3 position = basePoint.transform.position;
				// Position tweens over 0.3 s while rotation snaps to the marker immediately.
				LeanTween.move(stage.inPlayers[i].avatarController.gameObject, position, 0.3f);
				stage.inPlayers[i].avatarController.transform.rotation = basePoint.transform.rotation;
			}
			else if (IsModeCouple)
			{
				// Default facing of 270 degrees stays with the odd (male) slot; the even slot is
				// turned to 90 degrees. This is applied to the animator child, separately from the
				// root rotation taken from the marker.
				Quaternion couple_Rotation = Quaternion.Euler(0, 270, 0);
				int coupleSlot = 0;
				if (stage.inPlayers[i].group == NET_PLAYER_GROUP.TEAM_A)
				{
					coupleSlot = stage.inPlayers[i].avatarController.avatarBase.GetGender().Equals(AVATAR_GENDER.MALE) == true ? 1 : 2;
					couple_Rotation = coupleSlot != 1 ? Quaternion.Euler(0, 90, 0) : couple_Rotation;
				}
				else if (stage.inPlayers[i].group == NET_PLAYER_GROUP.TEAM_B)
				{
					coupleSlot = stage.inPlayers[i].avatarController.avatarBase.GetGender().Equals(AVATAR_GENDER.MALE) == true ? 3 : 4;
					couple_Rotation = coupleSlot != 3 ? Quaternion.Euler(0, 90, 0) : couple_Rotation;
				}
				else
				{
					coupleSlot = stage.inPlayers[i].avatarController.avatarBase.GetGender().Equals(AVATAR_GENDER.MALE) == true ? 5 : 6;
					couple_Rotation = coupleSlot != 5 ? Quaternion.Euler(0, 90, 0) : couple_Rotation;
				}
				// For example, 4 players with a female avatar in TEAM_B gives "position 1_4_4".
				GameObject basePoint = GameObject.Find(string.Format(COUPLE_BASE_POSITION, totalCnt, coupleSlot));
				Vector3 position = basePoint.transform.position;
				LeanTween.move(stage.inPlayers[i].avatarController.gameObject, position, 0.3f);
				stage.inPlayers[i].avatarController.transform.rotation = basePoint.transform.rotation;
				stage.inPlayers[i].avatarController.avatarAnimator.transform.rotation = couple_Rotation;
			}
			else if (IsModeVersusSingle)
			{
				// For example, the third entry of a three-player list gives "position 0_3_3".
				GameObject basePoint = GameObject.Find(string.Format(VERSUSSINGLE_BASE_POSITION, stage.inPlayers.Count, i + 1));
				Vector3 position = basePoint.transform.position;
				LeanTween.move(stage.inPlayers[i].avatarController.gameObject, position, 0.3f);
				stage.inPlayers[i].avatarController.transform.rotation = basePoint.transform.rotation;
			}
			// Shared reset for every mode: normal ring, detached from any parent, unit scale,
			// vehicle hidden, idle pose.
			stage.inPlayers[i].avatarController.ChangeUnderCircle(underCircles[0]);
			stage.inPlayers[i].avatarController.transform.SetParent(null);
			stage.inPlayers[i].avatarController.transform.localScale = Vector3.one;
			stage.inPlayers[i].avatarController.HideVehicle();
			stage.inPlayers[i].avatarController.Idle(false);
		}
		// The null checks keep this from creating duplicate boards when the method runs again
		// after a draw. Each board is bound to the first two players of its group.
		if (IsModeCouple)
		{
			List<NetPlayer> teamACouple = stage.GetPlayerList(NET_PLAYER_GROUP.TEAM_A);
			if (teamACouple.Count > 1 && coupleScoreBoard[0] == null)
			{
				coupleScoreBoard[0] = Instantiate(instatiateCoupleBoard) as PVPStage_Prop_CoupleScore;
				coupleScoreBoard[0].Set(teamACouple[0].avatarController, teamACouple[1].avatarController);
			}
			List<NetPlayer> teamBCouple = stage.GetPlayerList(NET_PLAYER_GROUP.TEAM_B);
			if (teamBCouple.Count > 1 && coupleScoreBoard[1] == null)
			{
				coupleScoreBoard[1] = Instantiate(instatiateCoupleBoard) as PVPStage_Prop_CoupleScore;
				coupleScoreBoard[1].Set(teamBCouple[0].avatarController, teamBCouple[1].avatarController);
			}
			List<NetPlayer> teamCCouple = stage.GetPlayerList(NET_PLAYER_GROUP.TEAM_C);
			if (teamCCouple.Count > 1 && coupleScoreBoard[2] == null)
			{
				coupleScoreBoard[2] = Instantiate(instatiateCoupleBoard) as PVPStage_Prop_CoupleScore;
				coupleScoreBoard[2].Set(teamCCouple[0].avatarController, teamCCouple[1].avatarController);
			}
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void RePosition_VersusTeam()
	{
		// Returning on an unchanged leader means avatars move and the sound plays only at the
		// moment the lead changes.
		NET_PLAYER_GROUP currentWinTeam = GetCurrentWinTeam();
		if (prevWinTeam == currentWinTeam) return;
		prevWinTeam = currentWinTeam;
		List<NET_PLAYER_GROUP> teams = GetVersusTeam();
		int teamAIndex = 0;
		// Same marker numbering as MOVE_AVATAR_POSITION, so non-leading avatars return to their
		// base markers.
		int teamBIndex = teams.Count <= 2 ? (teams.Contains(NET_PLAYER_GROUP.TEAM_A) == true ? 3 : 0) : 2;
		int teamCIndex = teams.Count <= 2 ? 3 : 4;
		// On a tie, the full layout is rebuilt, which also restores normal rings. prevWinTeam is
		// already DRAW, so repeated ties do nothing more.
		if (currentWinTeam == NET_PLAYER_GROUP.DRAW)
		{
			MOVE_AVATAR_POSITION();
			return;
		}
		// Orders groups ascending when TEAM_A leads, otherwise descending, with score descending
		// within a group. Marker numbers come from per-group counters, so this affects the order
		// in which players are handled inside a group.
		stage.inPlayers.Sort((y, x) => CompareByWinTeam(y, x, currentWinTeam));
		for (int i = 0; i < stage.inPlayers.Count; i++)
		{
			if (stage.inPlayers[i] == null || stage.inPlayers[i].avatarController == null) continue;
			bool isMyTeam = stage.inPlayers[i].group == currentWinTeam;
			var name = VERSUSTEAM_BASE_POSITION;
			int wantIndex;
			if (stage.inPlayers[i].group == NET_PLAYER_GROUP.TEAM_A)
			{
				wantIndex = ++teamAIndex;
			}
			else if (stage.inPlayers[i].group == NET_PLAYER_GROUP.TEAM_B)
			{
				wantIndex = ++teamBIndex;
			}
			else
			{
				wantIndex = ++teamCIndex;
			}
			GameObject basePoint = GameObject.Find(string.Format(name, wantIndex));
			Vector3 position = basePoint.transform.position;
			// Leading group members step 1.6 forward on z, shifted -0.7 on x for TEAM_A, 0 for
			// TEAM_B and +0.7 for TEAM_C.
			if (isMyTeam == true && stage.inPlayers[i].group == NET_PLAYER_GROUP.TEAM_A)
			{
				position = basePoint.transform.position + new Vector3(-0.7f, 0, 1.6f);
			}
			else if (isMyTeam == true && stage.inPlayers[i].group == NET_PLAYER_GROUP.TEAM_B)
			{
				position = basePoint.transform.position + new Vector3(0, 0, 1.6f);
			}
			else if (isMyTeam == true && stage.inPlayers[i].group == NET_PLAYER_GROUP.TEAM_C)
			{
				position = basePoint.transform.position + new Vector3(0.7f, 0, 1.6f);
			}
			LeanTween.move(stage.inPlayers[i].avatarController.gameObject, position, 0.3f);
			// The sound plays only when the local player's avatar belongs to the new leading
			// group.
			stage.inPlayers[i].avatarController.ChangeUnderCircle(underCircles[isMyTeam == true ? 1 : 0]);
			if (isMyTeam == true && stage.inPlayers[i].avatarController.isMyAvatar == true)
				stage.PlaySFX(0);
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private static int CompareByGroup(NetPlayer y, NetPlayer x)
	{
		// The y and x names are swapped relative to their usual order. Groups sort ascending, and
		// scores sort descending because x is compared to y: y=100 against x=80 gives
		// 80.CompareTo(100) = -1, so y comes first.
		int groupOrder = ((int)y.group).CompareTo((int)x.group);
		if (groupOrder == 0)
		{
			return x.score.RawValue.CompareTo(y.score.RawValue);
		}
		return groupOrder;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private static int CompareByWinTeam(NetPlayer y, NetPlayer x, NET_PLAYER_GROUP winTeam)
	{
		int groupOrder = 0;
		// TEAM_A leading sorts groups 0, 1, 2; any other leader reverses this to 2, 1, 0. Either
		// way, ties within a group fall back to score descending.
		if (winTeam == NET_PLAYER_GROUP.TEAM_A)
		{
			groupOrder = ((int)y.group).CompareTo((int)x.group);
		}
		else
		{
			groupOrder = ((int)x.group).CompareTo((int)y.group);
		}
		if (groupOrder == 0)
		{
			return x.score.RawValue.CompareTo(y.score.RawValue);
		}
		return groupOrder;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void RePosition_Couple()
	{
		NET_PLAYER_GROUP currentWinTeam = GetCurrentWinTeam();
		if (prevWinTeam == currentWinTeam) return;
		prevWinTeam = currentWinTeam;
		// Same even rounding as the layout, so the couple marker names match those used by
		// MOVE_AVATAR_POSITION.
		int totalCnt = stage.inPlayers.Count % 2 != 0 ? stage.inPlayers.Count - 1 : stage.inPlayers.Count;
		if (currentWinTeam == NET_PLAYER_GROUP.DRAW)
		{
			MOVE_AVATAR_POSITION();
			return;
		}
		stage.inPlayers.Sort((y, x) => CompareByWinTeam(y, x, currentWinTeam));
		for (int i = 0; i < stage.inPlayers.Count; i++)
		{
			if (stage.inPlayers[i] == null || stage.inPlayers[i].avatarController == null) continue;
			// Repeats the layout's slot and facing choice, so avatars keep their facing after
			// moving.
			Quaternion couple_Rotation = Quaternion.Euler(0, 270, 0);
			int coupleSlot = 0;
			if (stage.inPlayers[i].group == NET_PLAYER_GROUP.TEAM_A)
			{
				coupleSlot = stage.inPlayers[i].avatarController.avatarBase.GetGender().Equals(AVATAR_GENDER.MALE) == true ? 1 : 2;
				couple_Rotation = coupleSlot != 1 ? Quaternion.Euler(0, 90, 0) : couple_Rotation;
			}
			else if (stage.inPlayers[i].group == NET_PLAYER_GROUP.TEAM_B)
			{
				coupleSlot = stage.inPlayers[i].avatarController.avatarBase.GetGender().Equals(AVATAR_GENDER.MALE) == true ? 3 : 4;
				couple_Rotation = coupleSlot != 3 ? Quaternion.Euler(0, 90, 0) : couple_Rotation;
			}
			else
			{
				coupleSlot = stage.inPlayers[i].avatarController.avatarBase.GetGender().Equals(AVATAR_GENDER.MALE) == true ? 5 : 6;
				couple_Rotation = coupleSlot != 5 ? Quaternion.Euler(0, 90, 0) : couple_Rotation;
			}
			bool isMyTeam = stage.inPlayers[i].group == currentWinTeam;
			GameObject basePoint = GameObject.Find(string.Format(COUPLE_BASE_POSITION, totalCnt, coupleSlot));
			Vector3 position = basePoint.transform.position;
			// Same forward step and x shift as the team reposition, applied to both partners of
			// the leading couple group.
			if (isMyTeam == true && stage.inPlayers[i].group == NET_PLAYER_GROUP.TEAM_A)
				position = basePoint.transform.position + new Vector3(-0.7f, 0, 1.6f);
			else if (isMyTeam == true && stage.inPlayers[i].group == NET_PLAYER_GROUP.TEAM_B)
				position = basePoint.transform.position + new Vector3(0, 0, 1.6f);
			else if (isMyTeam == true && stage.inPlayers[i].group == NET_PLAYER_GROUP.TEAM_C)
				position = basePoint.transform.position + new Vector3(0.7f, 0, 1.6f);
			LeanTween.move(stage.inPlayers[i].avatarController.gameObject, position, 0.3f);
			stage.inPlayers[i].avatarController.avatarAnimator.transform.rotation = couple_Rotation;
			stage.inPlayers[i].avatarController.ChangeUnderCircle(underCircles[isMyTeam == true ? 1 : 0]);
			if (isMyTeam == true && stage.inPlayers[i].avatarController.isMyAvatar == true)
					stage.PlaySFX(0);
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void RePosition_VersusSingle()
	{
		// After this sort, index 0 is the current top scorer.
		stage.inPlayers.Sort(CompareByScore);
		if (prevWinUser != null)
		{
			// user_seq identifies the player, so a score change without a new leader causes no
			// movement.
			bool isChanged = !(prevWinUser.user_seq == stage.inPlayers[0].user_seq);
			// With three or more players, the old and new leader swap places: each tweens to the
			// other's position, read before either tween has moved. Their rings are swapped too.
			if (isChanged == true && stage.inPlayers.Count > 2)
			{
				Transform prevTransform = prevWinUser.avatarController.transform;
				prevWinUser.avatarController.ChangeUnderCircle(underCircles[0]);
				prevWinUser = stage.inPlayers[0];
				Transform nextTransform = prevWinUser.avatarController.transform;
				prevWinUser.avatarController.ChangeUnderCircle(underCircles[1]);
				if (prevTransform.gameObject != null)
					LeanTween.move(prevTransform.gameObject, nextTransform.position, 0.3f);
				if (nextTransform.gameObject != null)
					LeanTween.move(nextTransform.gameObject, prevTransform.position, 0.3f);
				if (prevWinUser.avatarController.isMyAvatar == true)
					stage.PlaySFX(0);
			}
			else if (isChanged == true && stage.inPlayers.Count > 1)
			{
				prevWinUser = stage.inPlayers[0];
				prevWinUser.avatarController.ChangeUnderCircle(underCircles[1]);
				if (stage.inPlayers[1] != null)
				{
					stage.inPlayers[1].avatarController.ChangeUnderCircle(underCircles[0]);
				}
			}
		}
		else
		{
			// No leader recorded yet, so the full layout runs, which in single mode also sets
			// prevWinUser.
			MOVE_AVATAR_POSITION();
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private static int CompareByScore(NetPlayer y, NetPlayer x)
	{
		// Higher score first; equal scores fall back to lower slot first, so slots 2 and 5 with
		// equal scores put slot 2 ahead.
		int value = x.score.RawValue.CompareTo(y.score.RawValue);
		return value == 0 ? y.slot.CompareTo(x.slot) : value;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public IEnumerator DO_DANCE(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, int pCurrentChabo, bool pIsFinish)
	{
		// Runs as a coroutine and waits 0.8 s before animating.
		yield return WaitSecond.Get(0.8f);
		// Normal dances index directly by pCurrentChabo. Finish dances use currentFinishChabo - 1
		// clamped to 0..100, so a value of 0 or 1 both map to index 0.
		var danceAni = !pIsFinish ? this.stage.normalDanceAnis[pCurrentChabo] : this.stage.finishDanceAnis[Mathf.Clamp(this.stage.musicStation.currentFinishChabo - 1, 0, 100)];
		for (int i = 0; i < this.stage.inPlayers.Count; i++)
		{
			var netPlayer = this.stage.inPlayers[i];
			if (netPlayer == null || netPlayer.avatarController == null) continue;
			// True when the player's own beat differs from the stage beat by more than 5 (e.g. 12
			// against 6). Outside BEATUP mode, such players always dance.
			var lastChabo = Mathf.Abs(pCurrentChabo - this.stage.inPlayers[i].currentChabo) > 5;
			// Each avatar gets its own speed between 0.8 and 1.0 times the song's dance speed.
			var ani_speed = this.stage.musicStation.musicInfo.danceSpeed * UnityEngine.Random.Range(0.8f, 1f);
			// BEATUP mode ignores the beat gap and counts ENTER as success. A failed beat plays
			// Miss only when missCombo is 0, and the next failed beat just resets it, so Miss
			// plays at most every other consecutive failure.
			if (NetStageForm.EnterTo.musicStationControlMode == MUSICSTATION_CONTROLL_MODE.BEATUP)
			{
				if (netPlayer.state == NET_PLAYER_STATE.SUCCESS || netPlayer.state == NET_PLAYER_STATE.ENTER)
				{
					netPlayer.avatarController.Dance(danceAni, ani_speed);
					netPlayer.missCombo = 0;
				}
				else if (netPlayer.state == NET_PLAYER_STATE.EXIT)
				{
					netPlayer.avatarController.Dance(danceAni, ani_speed);
				}
				else if (netPlayer.missCombo == 0)
				{
					netPlayer.avatarController.Miss();
					netPlayer.missCombo = 1;
				}
				else netPlayer.missCombo = 0;
				// Skips the non-BEATUP rules below.
				continue;
			}
			if (lastChabo == true)
			{
				netPlayer.avatarController.Dance(danceAni, ani_speed);
				netPlayer.missCombo = 0;
			}
			else if (netPlayer.state == NET_PLAYER_STATE.SUCCESS)
			{
				netPlayer.avatarController.Dance(danceAni, ani_speed);
				netPlayer.missCombo = 0;
			}
			else if (netPlayer.state == NET_PLAYER_STATE.EXIT)
			{
				netPlayer.avatarController.Dance(danceAni, ani_speed);
			}
			else if (netPlayer.missCombo == 0)
			{
				netPlayer.avatarController.Miss();
				netPlayer.missCombo = 1;
			}
			else netPlayer.missCombo = 0;
		}
		// Repositioning happens after all dance calls; couple mode also starts the sync update as
		// its own coroutine, so the rank panel update does not wait for it.
		if (this.IsModeVersusTeam == true)
			this.RePosition_VersusTeam();
		else if (this.IsModeCouple == true)
		{
			this.RePosition_Couple();
			StartCoroutine(UPDATE_COUPLE_INFOMATION(pCurrentChabo));
		}
		else this.RePosition_VersusSingle();
		this.stage.uiCtrl.UPDATE_RANK_PANEL(this.IsModeVersusTeam, this.IsModeVersusSingle, this.IsModeCouple);
	}

	public int GetSyncPerfect_A { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return perfectCnt_CoupleA; } }

	public int GetSyncPerfect_B { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return perfectCnt_CoupleB; } }

	public int GetSyncPerfect_C { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return perfectCnt_CoupleC; } }

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private IEnumerator UPDATE_COUPLE_INFOMATION(int pCurrentChabo)
	{
		// Each couple group of two or more players is checked in order A, B, C. Each group whose
		// count rose adds a 0.3 s wait before the next group is handled.
		List<NetPlayer> goA = this.stage.GetPlayerList(NET_PLAYER_GROUP.TEAM_A);
		if (goA.Count > 1)
		{
			int goA_Perfect = GetSumCoupleSyncPeferCnt(goA, pCurrentChabo);
			if (this.perfectCnt_CoupleA < goA_Perfect)
			{
				this.perfectCnt_CoupleA = goA_Perfect;
				yield return WaitSecond.Get(0.3f);
				var isMyTeam = this.stage.myPlayer.group == NET_PLAYER_GROUP.TEAM_A;
				if (isMyTeam == true) StartCoroutine(SHOW_SYNCPERFECT_FX());
				// Board indices 0, 1, 2 match the groups used when the boards were created in
				// MOVE_AVATAR_POSITION.
				this.coupleScoreBoard[0].SetScore(this.perfectCnt_CoupleA, isMyTeam);
				UPDATE_COUPLE_CIRCLE(goA);
			}
		}
		List<NetPlayer> goB = this.stage.GetPlayerList(NET_PLAYER_GROUP.TEAM_B);
		if (goB.Count > 1)
		{
			int goB_Perfect = GetSumCoupleSyncPeferCnt(goB, pCurrentChabo);
			if (this.perfectCnt_CoupleB < goB_Perfect)
			{
				this.perfectCnt_CoupleB = goB_Perfect;
				yield return WaitSecond.Get(0.3f);
				bool isMyTeam = this.stage.myPlayer.group == NET_PLAYER_GROUP.TEAM_B;
				if (isMyTeam == true) StartCoroutine(SHOW_SYNCPERFECT_FX());
				this.coupleScoreBoard[1].SetScore(this.perfectCnt_CoupleB, isMyTeam);
				UPDATE_COUPLE_CIRCLE(goB);
			}
		}
		List<NetPlayer> goC = this.stage.GetPlayerList(NET_PLAYER_GROUP.TEAM_C);
		if (goC.Count > 1)
		{
			int goC_Perfect = GetSumCoupleSyncPeferCnt(goC, pCurrentChabo);
			if (this.perfectCnt_CoupleC < goC_Perfect)
			{
				this.perfectCnt_CoupleC = goC_Perfect;
				yield return WaitSecond.Get(0.3f);
				bool isMyTeam = this.stage.myPlayer.group == NET_PLAYER_GROUP.TEAM_C;
				if (isMyTeam == true) StartCoroutine(SHOW_SYNCPERFECT_FX());
				this.coupleScoreBoard[2].SetScore(this.perfectCnt_CoupleC, isMyTeam);
				UPDATE_COUPLE_CIRCLE(goC);
			}
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void UPDATE_COUPLE_CIRCLE(List<NetPlayer> pCouple)
	{
		// Returns early when DynamicEnvironment.isQualityTypeCheck is true for whether the local
		// player is in this couple's group.
		if (DynamicEnvironment.isQualityTypeCheck(this.stage.myPlayer.group == pCouple[0].group)) return;
		// Picks the stored count for the couple's group, taken from its first player.
		int coupleCnt = pCouple[0].group == NET_PLAYER_GROUP.TEAM_A ? perfectCnt_CoupleA : (pCouple[0].group == NET_PLAYER_GROUP.TEAM_B ? perfectCnt_CoupleB : perfectCnt_CoupleC);
		// Only an exact match changes the effect: 5 selects effect 0, 9 selects 1 and 13 selects
		// 2. The old option circle is hidden before the new one is shown.
		for (int i = 0; i < COUPLE_FX.Length; i++)
		{
			if (coupleCnt == COUPLE_FX[i])
			{
				if (pCouple[0] != null && pCouple[0].avatarController != null)
				{
					pCouple[0].avatarController.avatarProps.HideOptionCircle();
					pCouple[0].avatarController.avatarProps.ShowOptionCircle(coupleStepAvatarEffects[i]);
				}
				if (pCouple[1] != null && pCouple[1].avatarController != null)
				{
					pCouple[1].avatarController.avatarProps.HideOptionCircle();
					pCouple[1].avatarController.avatarProps.ShowOptionCircle(coupleStepAvatarEffects[i]);
				}
			}
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private IEnumerator SHOW_SYNCPERFECT_FX()
	{
		// Position is reset to the centre because the previous run leaves the effect slid out to x
		// 1000. It slides off 2.2 s after showing and is hidden at 2.5 s.
		if (DynamicEnvironment.isQualityTypeCheck() == false)
		{
			this.synchroPerfectEffect.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
			this.synchroPerfectEffect.SetActive(true);
			this.stage.PlaySFX(5);
			LeanTween.moveLocalX(this.synchroPerfectEffect.gameObject, 1000f, 0.2f).setDelay(2.2f);
			yield return WaitSecond.Get(2.5f);
			this.synchroPerfectEffect.SetActive(false);
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private int GetSumCoupleSyncPeferCnt(List<NetPlayer> pCoupleGroup, int pCurrentChabo)
	{
		// syncCnt stays 1, so each beat from 0 to pCurrentChabo inclusive adds 1 when both
		// partners' judge result equals 1. For example, [1,1,0] and [1,2,0] with pCurrentChabo 2
		// gives 1. Both judgeResults need at least pCurrentChabo + 1 entries.
		int syncCnt = 1;
		int totalSyncCnt = 0;
		for (int i = 0; i <= pCurrentChabo; i++)
		{
			if (pCoupleGroup[0] != null && pCoupleGroup[1] != null)
					totalSyncCnt += pCoupleGroup[0].judgeResults[i] != pCoupleGroup[1].judgeResults[i] || pCoupleGroup[0].judgeResults[i] != syncCnt ? 0 : syncCnt;
		}
		return totalSyncCnt;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private int[] GetVersusTeamScore()
	{
		// The group value is used as the array index, so only group values 0 to 2 fit.
		int[] TeameScore = new int[3]; // 0 = team_a, 1 = team_b, 2 = team_c
		for (int i = 0; i < stage.inPlayers.Count; i++)
			TeameScore[(int)stage.inPlayers[i].group] += stage.inPlayers[i].score.RawValue;
		return TeameScore;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private List<NET_PLAYER_GROUP> GetVersusTeam()
	{
		// Distinct groups in first-seen order; the count (1 to 3) drives marker offsets and the
		// winner logic.
		List<NET_PLAYER_GROUP> teams = new List<NET_PLAYER_GROUP>();
		for (int i = 0; i < stage.inPlayers.Count; i++)
		{
			if (teams.Contains(stage.inPlayers[i].group) == false)
				teams.Add(stage.inPlayers[i].group);
		}
		return teams;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private NET_PLAYER_GROUP GetCurrentWinTeam()
	{
		int[] teams = GetVersusTeamScore();
		List<NET_PLAYER_GROUP> teamGroups = GetVersusTeam();
		// With three groups, DRAW needs all three totals equal; otherwise the first of A, B, C
		// holding the maximum wins, so 50/50/30 gives TEAM_A.
		if (teamGroups.Count > 2)
		{
			if (teams[0] == teams[1] && teams[1] == teams[2])
				return NET_PLAYER_GROUP.DRAW;
			if (Mathf.Max(teams) == teams[0])
				return NET_PLAYER_GROUP.TEAM_A;
			if (Mathf.Max(teams) == teams[1])
				return NET_PLAYER_GROUP.TEAM_B;
			return NET_PLAYER_GROUP.TEAM_C;
		}
		else
		{
			// With two or fewer groups, only the groups present are compared. If only TEAM_A is
			// present, it is compared against TEAM_C's total of 0, so it leads once it scores and
			// is a DRAW at 0.
			if (teamGroups.Contains(NET_PLAYER_GROUP.TEAM_A) == false)
			{
				if (teams[1] == teams[2])
					return NET_PLAYER_GROUP.DRAW;
				if (teams[1] > teams[2])
					return NET_PLAYER_GROUP.TEAM_B;
				else
					return NET_PLAYER_GROUP.TEAM_C;
			}
			else if (teamGroups.Contains(NET_PLAYER_GROUP.TEAM_B) == false)
			{
				if (teams[0] == teams[2])
					return NET_PLAYER_GROUP.DRAW;
				if (teams[0] > teams[2])
					return NET_PLAYER_GROUP.TEAM_A;
				else
					return NET_PLAYER_GROUP.TEAM_C;
			}
			else
			{
				if (teams[0] == teams[1])
					return NET_PLAYER_GROUP.DRAW;
				if (teams[0] > teams[1])
					return NET_PLAYER_GROUP.TEAM_A;
				else
					return NET_PLAYER_GROUP.TEAM_B;
			}
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private NET_PLAYER_GROUP GetCurrentLoseTeam()
	{
		int[] teams = GetVersusTeamScore();
		List<NET_PLAYER_GROUP> teamGroups = GetVersusTeam();
		// Mirror of GetCurrentWinTeam using the minimum, with ties for last going to the earlier
		// letter; two-group cases return the lower-scoring side.
		if (teamGroups.Count > 2)
		{
			if (teams[0] == teams[1] && teams[1] == teams[2])
				return NET_PLAYER_GROUP.DRAW;
			if (Mathf.Min(teams) == teams[0])
				return NET_PLAYER_GROUP.TEAM_A;
			if (Mathf.Min(teams) == teams[1])
				return NET_PLAYER_GROUP.TEAM_B;
			return NET_PLAYER_GROUP.TEAM_C;
		}
		else
		{
			if (teamGroups.Contains(NET_PLAYER_GROUP.TEAM_A) == false)
			{
				if (teams[1] == teams[2])
					return NET_PLAYER_GROUP.DRAW;
				if (teams[1] > teams[2])
					return NET_PLAYER_GROUP.TEAM_C;
				else
					return NET_PLAYER_GROUP.TEAM_B;
			}
			else if (teamGroups.Contains(NET_PLAYER_GROUP.TEAM_B) == false)
			{
				if (teams[0] == teams[2])
					return NET_PLAYER_GROUP.DRAW;
				if (teams[0] > teams[2])
					return NET_PLAYER_GROUP.TEAM_C;
				else
					return NET_PLAYER_GROUP.TEAM_A;
			}
			else
			{
				if (teams[0] == teams[1])
					return NET_PLAYER_GROUP.DRAW;
				if (teams[0] > teams[1])
					return NET_PLAYER_GROUP.TEAM_B;
				else
					return NET_PLAYER_GROUP.TEAM_A;
			}
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void SHOW_FINISH_FX(bool pShow)
	{
		// The finish effect object and a fixed true are passed along; pShow is forwarded as the
		// last argument.
		this.stage.ingameHelper.SHOW_FINISH_FX(this.finishShow, true, pShow);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public IEnumerator SHOW_COUPLE_INTRO()
	{
		// The animated child is reset to local height 6 each run, shown for 5 s, slid to world x
		// -100 over 0.3 s, then hidden 0.5 s later.
		this.coupleIntroEffect.transform.GetComponentInChildren<Animation>().gameObject.transform.localPosition = new Vector3(0f, 6f, 0f);
		this.coupleIntroEffect.SetActive(true);
		yield return WaitSecond.Get(5f);
		LeanTween.moveX(this.coupleIntroEffect.transform.GetComponentInChildren<Animation>().gameObject, -100f, 0.3f);
		yield return WaitSecond.Get(0.5f);
		this.coupleIntroEffect.SetActive(false);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void DELETE_ANIMS()
	{
		// Unlike most methods here, this one tolerates a missing stage or player list.
		if (this.stage == null || this.stage.inPlayers == null) return;
		foreach (var netPlayer in this.stage.inPlayers)
		{
			if (netPlayer == null || netPlayer.avatarController == null) continue;
			var avatarAni = netPlayer.avatarController.avatarAnimator;
			if (avatarAni == null) continue;
			for (int i = 0; i < this.stage.normalDanceAnis.Count; i++)
			{
				// The Animation indexer returns null for a missing clip, so only clips actually
				// present are removed.
				if (avatarAni.ani[this.stage.normalDanceAnis[i]] != null)
				{
					avatarAni.ani.RemoveClip(this.stage.normalDanceAnis[i]);
				}
			}
			for (int j = 0; j < this.stage.finishDanceAnis.Count; j++)
			{
				if (avatarAni.ani[this.stage.finishDanceAnis[j]] != null)
				{
					avatarAni.ani.RemoveClip(this.stage.finishDanceAnis[j]);
				}
			}
			// Ends with ToIdle(true); ENFORCE_DELETE_ANIMS does the same removal but ends with
			// Idle(true).
			netPlayer.avatarController.ToIdle(true);
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public int GetNormalDanceAniCount()
	{
		return this.stage.normalDanceAnis.Count;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void ENFORCE_DELETE_ANIMS()
	{
		if (this.stage == null || this.stage.inPlayers == null) return;
		foreach (var netPlayer in this.stage.inPlayers)
		{
			if (netPlayer == null || netPlayer.avatarController == null) continue;
			var avatarAni = netPlayer.avatarController.avatarAnimator;
			if (avatarAni == null) continue;
			for (int i = 0; i < this.stage.normalDanceAnis.Count; i++)
			{
				if (avatarAni.ani[this.stage.normalDanceAnis[i]] != null)
				{
					avatarAni.ani.RemoveClip(this.stage.normalDanceAnis[i]);
				}
			}
			for (int j = 0; j < this.stage.finishDanceAnis.Count; j++)
			{
				if (avatarAni.ani[this.stage.finishDanceAnis[j]] != null)
				{
					avatarAni.ani.RemoveClip(this.stage.finishDanceAnis[j]);
				}
			}
			netPlayer.avatarController.Idle(true);
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void OnResultMotion(NetPlayer[] pNetPalyer)
	{
		// Couple mode ignores the passed array and works from its own counts and group lists.
		if (IsModeVersusTeam)
			OnResultMotionVersusTeam(pNetPalyer);
		else if (IsModeCouple)
			OnResultMotionCouple();
		else OnResultMotionVersusSingle(pNetPalyer);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void OnResultMotionVersusTeam(NetPlayer[] pNetPlayers)
	{
		if (pNetPlayers.Length < 1) return;
		// The winner is taken from the first entry, so callers must pass players ordered with the
		// winning group first; an empty array returns early.
		NET_PLAYER_GROUP winTeam = pNetPlayers[0].group;
		for (int i = 0; i < pNetPlayers.Length; i++)
		{
			if (pNetPlayers[i] == null || pNetPlayers[i].avatarController == null) continue;
			if (pNetPlayers[i].group != winTeam) pNetPlayers[i].avatarController.avatarAnimator.CrossFadeAfterQueued(AvatarAnimationType.Basic, "animation_lose_01");
			else pNetPlayers[i].avatarController.MyMotion(true);
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void OnResultMotionCouple()
	{
		NET_PLAYER_GROUP[] teamName = { NET_PLAYER_GROUP.TEAM_A, NET_PLAYER_GROUP.TEAM_B, NET_PLAYER_GROUP.TEAM_C };
		int[] coupleSyncCnt = { perfectCnt_CoupleA, perfectCnt_CoupleB, perfectCnt_CoupleC };
		for (int i = 0; i < coupleSyncCnt.Length; i++)
		{
			// grade starts at 4 and drops once for each threshold not reached: 13 or more gives 4,
			// 9 to 12 gives 3, 5 to 8 gives 2, and 0 to 4 gives 1. For example, 10 gives 3.
			// Mathf.Max lifts the 0 left by negative counts to 1.
			int grade = 4;
			int[] syncGrade = new int[] { 13, 9, 5, 0 };
			for (int j = 0; j < syncGrade.Length; j++)
			{
				if (coupleSyncCnt[i] >= syncGrade[j])
					break;
				grade--;
			}
			grade = Mathf.Max(1, grade);
			// Grades above 1 (five or more syncs) show the board effect, so that group's board
			// must exist.
			if (grade > 1)
				coupleScoreBoard[i].ShowLovely();
			List<NetPlayer> couple = stage.GetPlayerList(teamName[i]);
			// A full couple plays a joint motion, a lone player plays it with a null partner, and
			// an empty group plays nothing.
			if (couple.Count > 1)
				couple[0].avatarController.CoupleMotionForInGame(couple[1].avatarController, grade);
			else if (couple.Count == 1)
				couple[0].avatarController.CoupleMotionForInGame(null, grade);
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void OnResultMotionVersusSingle(NetPlayer[] pNetPlayers)
	{
		for (int i = 0; i < pNetPlayers.Length; i++)
		{
			if (pNetPlayers[i] == null || pNetPlayers[i].avatarController == null) continue;
			// Array order decides the result: index 0 gets the win motion, and later indices play
			// numbered lose clips, so index 1 plays "animation_lose_01" and index 2 plays
			// "animation_lose_02".
			if (i != 0) pNetPlayers[i].avatarController.avatarAnimator.CrossFadeAfterQueued(AvatarAnimationType.Basic, string.Format("animation_lose_{0:00}", i));
			if (i == 0) pNetPlayers[i].avatarController.MyMotion(true);
		}
	}
}
