/*
 * Drives a stage camera through named shot states. Public methods each pass one STAGE_CAMERA_STATE
 * value to SetState. Every STATE_ coroutine loops only while currentState still holds its own
 * value, so a later SetState ends it at its next check. Some states play or cross-fade clips from
 * the name arrays on the attached Animation. The others stop animation and ease the transform
 * toward a fixed pose every frame. Start must run before any state method, because it fetches the
 * Animation that they all use.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;

namespace GameLib
{
    public class StageCameraController : ControllerBase<STAGE_CAMERA_STATE>
    {
        /// <summary>
        /// Clip names for cameraAnimation. The start, boss, ko and result arrays are read only at
        /// index 0, and battleParty_anim_names at indexes 0 and 1. dance_anim_names is read at a
        /// random index, so it needs at least one entry.
        /// </summary>
        public string[] start_anim_names;
		public string[] boss_anim_names;
		public string[] ko_anim_names;
		public string[] result_anim_names;
		public string[] battleParty_anim_names;
		public string[] dance_anim_names;

		/// <summary>
		/// Assigned in Start from this GameObject's Animation component; every state coroutine
		/// except WEDDING_SUCCESS uses it.
		/// </summary>
		private Animation cameraAnimation;

		/// <summary>
		/// Awake overwrites this, so with several controllers the last one to awake is returned,
		/// and nothing here clears it.
		/// </summary>
		private static StageCameraController _instance;
		public static StageCameraController Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _instance;
			}
		}

		/// <summary>
		/// Unity reports eulerAngles.y in the range 0 to 360, so a yaw of -10 degrees reads as 350.
		/// </summary>
		public float CurrentRotateY
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return transform.eulerAngles.y;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Awake()
		{
			_instance = this;
		}

		/// <summary>
		/// Each public method only forwards one value to SetState. The names and values do not
		/// always match: StartShowtime enters ENEMY_KO, BeginFamFocusVS enters FAM_FOCUS_CENTER and
		/// BeginFamFocusFX enters FAM_FOCUS_CUTSCENE.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShowIntro()
		{
			SetState(STAGE_CAMERA_STATE.NORMAL_INTRO);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShowBossIntro()
		{
			SetState(STAGE_CAMERA_STATE.BOSS_INTRO);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void StartDance()
		{
			SetState(STAGE_CAMERA_STATE.DANCING_NORMAL);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EndDance()
		{
			SetState(STAGE_CAMERA_STATE.DEFAULT);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void StopPVPCamera()
		{
			SetState(STAGE_CAMERA_STATE.STOP_PVP_CAMERA);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void StoryWin()
		{
			SetState(STAGE_CAMERA_STATE.STORY_WIN);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void StoryLose()
		{
			SetState(STAGE_CAMERA_STATE.STORY_LOSE);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void StartShowtime()
		{
			SetState(STAGE_CAMERA_STATE.ENEMY_KO);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void StartPVPResult()
		{
			SetState(STAGE_CAMERA_STATE.RESULT);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void StartClubSelectParthner()
		{
			SetState(STAGE_CAMERA_STATE.CLUB_SELECTPARTHNER);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void StartClubBase()
		{
			SetState(STAGE_CAMERA_STATE.CLUB_BASE_DANCE);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void StartClubCollaboA()
		{
			SetState(STAGE_CAMERA_STATE.CLUB_COLLABO_A);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void StartClubCollaboB()
		{
			SetState(STAGE_CAMERA_STATE.CLUB_COLLABO_B);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void BeginFamFocusVS()
		{
			SetState(STAGE_CAMERA_STATE.FAM_FOCUS_CENTER);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void BeginFamFocusFX()
		{
			SetState(STAGE_CAMERA_STATE.FAM_FOCUS_CUTSCENE);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void BeginFamWin()
		{
			SetState(STAGE_CAMERA_STATE.FAM_WIN);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void BeginFamLose()
		{
			SetState(STAGE_CAMERA_STATE.FAM_LOSE);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShowBattleBossNPC()
		{
			SetState(STAGE_CAMERA_STATE.BATTLE_SHOWNPC);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShowBattleUsers()
		{
			SetState(STAGE_CAMERA_STATE.BATTLE_SHOWUSER);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShowWeddingSuccess()
		{
			SetState(STAGE_CAMERA_STATE.WEDDING_SUCCESS);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IEnumerator Start()
		{
			// Requires an Animation component on this object and a non-empty start_anim_names. The
			// first clip is played here, and the DEFAULT state set right after stops it in
			// STATE_DEFAULT.
			this.cameraAnimation = base.GetComponent<Animation>();
			this.cameraAnimation.Play(this.start_anim_names[0]);
			SetState(STAGE_CAMERA_STATE.DEFAULT);
			// Returns the base class's enumerator, so the coroutine Unity runs for Start is the
			// base's.
			return base.Start();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected IEnumerator STATE_DEFAULT()
		{
			// Stopping the clip hands the transform back to the loop below, so the clip and the
			// lerp do not fight over it.
			this.cameraAnimation.Stop();
			while (this.currentState == STAGE_CAMERA_STATE.DEFAULT)
			{
				yield return WaitSecond.EndOfFrame;
				// Moves one tenth of the remaining gap each frame, so 0.9^10 ≈ 0.35 of the
				// distance is left after ten frames. The speed is per frame, not per second, and
				// the target is never reached exactly.
				this.transform.position = Vector3.Lerp(this.transform.position, new Vector3(0f, 1.76f, 8.5f), 0.1f);
				// Euler(7, 180, 0) faces along -z with a 7 degree downward pitch. Most eased
				// states share this angle.
				this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.Euler(7f, 180f, 0f), 0.1f);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected IEnumerator STATE_STORY_WIN()
		{
			this.cameraAnimation.Stop();
			while (this.currentState == STAGE_CAMERA_STATE.STORY_WIN)
			{
				yield return WaitSecond.EndOfFrame;
				// Same easing as DEFAULT, but z 6 instead of 8.5 brings the camera 2.5 units
				// closer.
				this.transform.position = Vector3.Lerp(this.transform.position, new Vector3(0f, 1.76f, 6f), 0.1f);
				this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.Euler(7f, 180f, 0f), 0.1f);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected IEnumerator STATE_STORY_LOSE()
		{
			this.cameraAnimation.Stop();
			while (this.currentState == STAGE_CAMERA_STATE.STORY_LOSE)
			{
				yield return WaitSecond.EndOfFrame;
				this.transform.position = Vector3.Lerp(this.transform.position, new Vector3(0f, 2.2f, 8.446f), 0.1f);
				this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.Euler(7f, 180f, 0f), 0.1f);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected IEnumerator STATE_NORMAL_INTRO()
		{
			// The play state is tested before the first yield. Leaving the intro relies on
			// isPlaying turning false once the cross-faded clip ends.
			this.cameraAnimation.CrossFade(this.start_anim_names[0]);
			while (this.currentState == STAGE_CAMERA_STATE.NORMAL_INTRO)
			{
				if (!this.cameraAnimation.isPlaying)
				{
					// The intro hands over to DEFAULT on its own. The loop then exits because
					// currentState no longer equals NORMAL_INTRO.
					this.SetState(STAGE_CAMERA_STATE.DEFAULT);
				}
				yield return WaitSecond.EndOfFrame;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected IEnumerator STATE_BOSS_INTRO()
		{
			// Unlike NORMAL_INTRO, this loop never leaves on its own, so some other call to
			// SetState must end the boss intro.
			this.cameraAnimation.CrossFade(this.boss_anim_names[0]);
			while (this.currentState == STAGE_CAMERA_STATE.BOSS_INTRO)
			{
				yield return WaitSecond.EndOfFrame;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected IEnumerator STATE_ENEMY_KO()
		{
			this.cameraAnimation.CrossFade(this.ko_anim_names[0]);
			while (this.currentState == STAGE_CAMERA_STATE.ENEMY_KO)
			{
				if (!this.cameraAnimation.isPlaying)
				{
					// When the KO clip ends, control goes to BackState rather than to a fixed
					// state.
					this.BackState();
				}
				yield return WaitSecond.EndOfFrame;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected IEnumerator STATE_DANCING_NORMAL()
		{
			while (this.currentState == STAGE_CAMERA_STATE.DANCING_NORMAL)
			{
				// Waits one frame before each check. Animation is not stopped on entry, so a clip
				// already playing finishes before a dance clip starts.
				yield return 0;
				if (!this.cameraAnimation.isPlaying)
				{
					// Random.Range with ints excludes the upper bound. With three names the index
					// is 0, 1 or 2, so clips chain back to back at random.
					this.cameraAnimation.Play(this.dance_anim_names[UnityEngine.Random.Range(0, this.dance_anim_names.Length)]);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected IEnumerator STATE_RESULT()
		{
			this.cameraAnimation.Play(this.result_anim_names[0]);
			while (this.currentState == STAGE_CAMERA_STATE.RESULT)
			{
				yield return WaitSecond.EndOfFrame;
				if (!this.cameraAnimation.isPlaying)
				{
					// Restarts the same result clip whenever it ends, looping it until the state
					// changes.
					this.cameraAnimation.Play(this.result_anim_names[0]);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected IEnumerator STATE_STOP_PVP_CAMERA()
		{
			this.cameraAnimation.Stop();
			while (this.currentState == STAGE_CAMERA_STATE.STOP_PVP_CAMERA)
			{
				yield return WaitSecond.EndOfFrame;
				this.transform.position = Vector3.Lerp(this.transform.position, new Vector3(0f, 2f, 7.5f), 0.1f);
				this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.Euler(7f, 180f, 0f), 0.1f);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected IEnumerator STATE_CLUB_SELECTPARTHNER()
		{
			this.cameraAnimation.Stop();
			while (this.currentState == STAGE_CAMERA_STATE.CLUB_SELECTPARTHNER)
			{
				yield return WaitSecond.EndOfFrame;
				// Factor 0.05 halves the approach speed: 0.95^10 ≈ 0.60 of the gap is left after
				// ten frames.
				this.transform.position = Vector3.Lerp(this.transform.position, new Vector3(0f, 2.23f, 8.67f), 0.05f);
				this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.Euler(6.6f, 180f, 0f), 0.05f);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected IEnumerator STATE_CLUB_BASE_DANCE()
		{
			this.cameraAnimation.Stop();
			while (this.currentState == STAGE_CAMERA_STATE.CLUB_BASE_DANCE)
			{
				yield return WaitSecond.EndOfFrame;
				this.transform.position = Vector3.Lerp(this.transform.position, new Vector3(0f, 3.2f, 9.27f), 0.05f);
				this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.Euler(10f, 180f, 0f), 0.05f);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected IEnumerator STATE_CLUB_COLLABO_A()
		{
			this.cameraAnimation.Stop();
			while (this.currentState == STAGE_CAMERA_STATE.CLUB_COLLABO_A)
			{
				yield return WaitSecond.EndOfFrame;
				// COLLABO_A and COLLABO_B mirror each other across x, at +1.54 and -1.54, with the
				// same height, depth and pitch.
				this.transform.position = Vector3.Lerp(this.transform.position, new Vector3(1.54f, 1.56f, 5.34f), 0.1f);
				this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.Euler(4.7f, 180f, 0f), 0.1f);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected IEnumerator STATE_CLUB_COLLABO_B()
		{
			this.cameraAnimation.Stop();
			while (this.currentState == STAGE_CAMERA_STATE.CLUB_COLLABO_B)
			{
				yield return WaitSecond.EndOfFrame;
				this.transform.position = Vector3.Lerp(this.transform.position, new Vector3(-1.54f, 1.56f, 5.34f), 0.1f);
				this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.Euler(4.7f, 180f, 0f), 0.1f);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected IEnumerator STATE_FAM_FOCUS_CENTER()
		{
			this.cameraAnimation.Stop();
			while (this.currentState == STAGE_CAMERA_STATE.FAM_FOCUS_CENTER)
			{
				yield return WaitSecond.EndOfFrame;
				// Pitch 7.157 is shared with FAM_FOCUS_CUTSCENE, which sits at z 3.437, much
				// closer than this z 6.5.
				this.transform.position = Vector3.Lerp(this.transform.position, new Vector3(0f, 1.76f, 6.5f), 0.1f);
				this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.Euler(7.157f, 180f, 0f), 0.1f);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected IEnumerator STATE_FAM_WIN()
		{
			this.cameraAnimation.Stop();
			while (this.currentState == STAGE_CAMERA_STATE.FAM_WIN)
			{
				yield return WaitSecond.EndOfFrame;
				this.transform.position = Vector3.Lerp(this.transform.position, new Vector3(0f, 1.47f, 6.2f), 0.1f);
				this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.Euler(7f, 180f, 0f), 0.1f);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected IEnumerator STATE_FAM_LOSE()
		{
			this.cameraAnimation.Stop();
			while (this.currentState == STAGE_CAMERA_STATE.FAM_LOSE)
			{
				yield return WaitSecond.EndOfFrame;
				this.transform.position = Vector3.Lerp(this.transform.position, new Vector3(0f, 1.83f, 7f), 0.1f);
				this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.Euler(7f, 180f, 0f), 0.1f);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected IEnumerator STATE_FAM_FOCUS_CUTSCENE()
		{
			this.cameraAnimation.Stop();
			while (this.currentState == STAGE_CAMERA_STATE.FAM_FOCUS_CUTSCENE)
			{
				yield return WaitSecond.EndOfFrame;
				this.transform.position = Vector3.Lerp(this.transform.position, new Vector3(0f, 1.507f, 3.437f), 0.1f);
				this.transform.rotation = Quaternion.Lerp(this.transform.rotation, Quaternion.Euler(7.157f, 180f, 0f), 0.1f);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected IEnumerator STATE_BATTLE_SHOWNPC()
		{
			// SHOWNPC cross-fades clip 0 and SHOWUSER clip 1 of battleParty_anim_names. Neither
			// loop leaves on its own.
			this.cameraAnimation.CrossFade(this.battleParty_anim_names[0]);
			while (this.currentState == STAGE_CAMERA_STATE.BATTLE_SHOWNPC)
			{
				yield return WaitSecond.EndOfFrame;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected IEnumerator STATE_BATTLE_SHOWUSER()
		{
			this.cameraAnimation.CrossFade(this.battleParty_anim_names[1]);
			while (this.currentState == STAGE_CAMERA_STATE.BATTLE_SHOWUSER)
			{
				yield return WaitSecond.EndOfFrame;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected IEnumerator STATE_WEDDING_SUCCESS()
		{
			this.cameraAnimation.Stop();
			while (this.currentState == STAGE_CAMERA_STATE.WEDDING_SUCCESS)
			{
				yield return WaitSecond.EndOfFrame;
				// Writes the pose directly every frame with no easing, so the camera snaps to (0,
				// 1, 2) and stays pinned there until the state changes.
				this.transform.position = new Vector3(0f, 1f, 2f);
				this.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
			}
		}
	}
}
