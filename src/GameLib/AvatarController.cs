/*
 * Drives one avatar's scene object. Equip and unequip requests go to the avatar data in AvatarBase
 * first, and then AvatarAnimator, AvatarProps and AvatarCanvas are resynced to show it. The class
 * also picks which animation plays for idle, results, emotions, riding, couple and ranking scenes.
 * Set must run before anything else, because nearly every method reads avatarBase and the three
 * component references. Most Ready methods set the under-circle, hand tail, profile and canvas
 * flags for a screen, and their Exit counterpart clears them again. The couple scene and most
 * ranking modes run as looping coroutines that are stopped only by their Exit method or by a new
 * Ready call.
 */
using static GameLib.NetData;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameLib
{
	public class AvatarController : MonoBehaviour
	{
		/// <summary>
		/// Same factor that SetUIDefaultAvatarTransform applies as a literal when scaling the
		/// avatar for UI display.
		/// </summary>
		public const float uiBaseScale = 220f;

		/// <summary>
		/// Avatar data that every equip, motion and profile call reads. It is replaced by Set or
		/// ChangeAvatarBase.
		/// </summary>
		public AvatarBase avatarBase;
		public AvatarAnimator avatarAnimator;
		public AvatarProps avatarProps;
		public AvatarCanvas avatarCanvas;

		/// <summary>
		/// Handle of the running RunCoupleMode loop. It is kept so that a new ReadyCoupleMode or
		/// ExitCoupleMode can stop it.
		/// </summary>
		private Coroutine coupleMotionCoroutine = null;
		/// <summary>
		/// Partner set by ReadyCoupleMode. ExitCoupleMode uses it to reset the partner's profile
		/// state.
		/// </summary>
		private AvatarController coupleAvatarController = null;
		/// <summary>
		/// Position captured just before RunCoupleMode shifts this avatar. ExitCoupleMode moves the
		/// avatar back to it.
		/// </summary>
		private Vector3 coupleMotionResetPos = Vector3.zero;
		/// <summary>
		/// Avatars that share a ranking scene with this one. ReadyRankingMode replaces a null
		/// argument with an empty array, and RunRankingMode and ExitRankingMode iterate over it.
		/// </summary>
		protected AvatarController[] rankOtherAvatarControllers = null;

		/// <summary>
		/// True only when a user is logged in and that user's user_seq equals this avatar's seq. It
		/// is false while NetManager.user is null.
		/// </summary>
		public bool isMyAvatar
		{
			get
			{
				return NetManager.user != null && NetManager.user.user_seq == this.avatarBase.GetSeq();
			}
		}

		/// <summary>
		/// avatarBase is assigned before the other calls because avatarProps.Init(this) and
		/// ReSetDeco both read it through this controller. isImportNiceEffect decides whether the
		/// nice star effect is rebuilt from the deco data.
		/// </summary>
		public void Set(AvatarBase pAvatarBase, bool isImportNiceEffect)
		{
			this.avatarBase = pAvatarBase;

			this.avatarAnimator.Set(pAvatarBase);
			this.avatarProps.Init(this);

			this.ReSetDeco(isImportNiceEffect);
		}

		/// <summary>
		/// Scales the avatar uniformly by 220 and turns it 180 degrees about the Y axis. Any scale
		/// or rotation set earlier is overwritten.
		/// </summary>
		public void SetUIDefaultAvatarTransform()
		{
			base.transform.localScale = Vector3.one * 220f;
			base.transform.localRotation = Quaternion.AngleAxis(180f, Vector3.up);
		}

		public void UpdateIdoleStar()
		{
			this.avatarProps.ShowIdoleStar();
		}

		public void UpdateScoreStar()
		{
			this.avatarProps.ShowScoreBattleStar();
		}

		public void SetScoreStarPvpEnter()
		{
			this.avatarProps.ShowScoreBattleStarPvpEnter();
		}

		/// <summary>
		/// The deco parameter is looked up before the change. If ChangeDeco rejects the part and
		/// id, the method returns false and the canvas is left as it was. Only the n part
		/// reinitialises the gradation nickname, using that looked-up parameter and with scroll
		/// checking switched off.
		/// </summary>
		public bool EquipDeco(UIHelper.PartsCostume pParts, string pParts_id)
		{
			var decoParam = NetTable.GetDecoParam(pParts_id);
			if (avatarBase.deco.ChangeDeco(pParts, pParts_id) == false)
				return false;

			if (pParts == UIHelper.PartsCostume.n)
            {
				avatarCanvas.gradationNickName.Init(decoParam, false);
				avatarCanvas.gradationNickName.isScrollCheck = false;
				avatarCanvas.gradationNickName.ReEnable();
			}

			return true;
		}

		/// <summary>
		/// With isQualityCheck the nickname gradation is reset with a null param and both star
		/// effects are hidden; the deco data is not read. Otherwise it needs a non-null deco: it
		/// rebuilds the nickname from it, optionally the nice star effect, and always the score
		/// star effect and score mark.
		/// </summary>
		public void ReSetDeco(bool isImportNiceEffect = true, bool isQualityCheck = false)
		{
			if (isQualityCheck)
			{
				avatarCanvas.gradationNickName.Init((DecoParam)null, false);

				this.avatarProps.HideIdoleStarEffect();
				this.avatarProps.HideScoreStarEffect();
			}
			else
			{
				var deco = avatarBase.deco;
				if (deco == null)
					return;

				avatarCanvas.gradationNickName.Init(deco);
				avatarCanvas.gradationNickName.isScrollCheck = false;
				avatarCanvas.gradationNickName.ReEnable();

				if (isImportNiceEffect)
					SetPreviewIdoleStartEffect(deco.nice_r, deco.nice_s);
				this.SetPreviewScoreStarEffect(deco.score_m, deco.score_r);
				this.SetPreviewScoreMark(deco.score_m, deco.score_r);
			}
		}

		public void SetPreviewScoreMark(string pMode, int pRank)
		{
			avatarCanvas.SetScoreMark(pMode, pRank);
		}

		/// <summary>
		/// Returns false when AvatarBase refuses the costume, and in that case the animator is not
		/// resynced. Unequip below follows the same rule.
		/// </summary>
		public bool Equip(NetData.Costume pCostumeBase)
		{
			if (avatarBase.Equip(pCostumeBase) == false)
				return false;

			avatarAnimator.SyncToAvatarAnimator(avatarBase);

			return true;
		}

		public bool Unequip(NetData.Costume pCostumeBase)
		{
			if (avatarBase.Unequip(pCostumeBase) == false)
				return false;

			avatarAnimator.SyncToAvatarAnimator(avatarBase);

			return true;
		}

		/// <summary>
		/// Commits the pending AvatarBase changes. SyncToAvatarBase below instead resets AvatarBase
		/// and pushes the reset state back into the animator.
		/// </summary>
		public void SyncToAvatar()
		{
			avatarBase.Commit();
		}

		public void SyncToAvatarBase()
		{
			avatarBase.Reset();
			avatarAnimator.SyncToAvatarAnimator(avatarBase);
		}

		public void Show()
		{
			base.gameObject.SetActive(true);
		}

		public void Hide()
		{
			base.gameObject.SetActive(false);
		}

		/// <summary>
		/// Returns the loaded pet's key, or an empty string when the animator holds no pet object.
		/// </summary>
		public string GetPetID()
		{
			return this.avatarAnimator.petObject == null ? string.Empty : this.avatarAnimator.petObject.key;
		}

		/// <summary>
		/// Both the wrapper and the inner GameObject must exist. If either is missing the call does
		/// nothing, and the same holds for HidePet and the DJBox methods.
		/// </summary>
		public void ShowPet()
		{
			if (this.avatarAnimator.petObject == null)
				return;

			if (this.avatarAnimator.petObject.petObject == null)
				return;

			this.avatarAnimator.petObject.petObject.SetActive(true);
		}

		public void HidePet()
		{
			if (this.avatarAnimator.petObject == null)
				return;

			if (this.avatarAnimator.petObject.petObject == null)
				return;

			this.avatarAnimator.petObject.petObject.SetActive(false);
		}

		public void SetPet(NetData.Pet pPetBase)
		{
			this.avatarBase.SetPet(pPetBase);
			this.avatarAnimator.ChangePet(pPetBase);
		}

		public void UnsetPet()
		{
			this.avatarBase.UnsetPet();
			this.avatarAnimator.UnloadPet();
		}

		public void ShowDJBox()
		{
			if (this.avatarAnimator.djboxObject == null) return;

			if (this.avatarAnimator.djboxObject.djboxObject == null) return;

			this.avatarAnimator.djboxObject.djboxObject.SetActive(true);
		}

		public void HideDJBox()
		{
			if (this.avatarAnimator.djboxObject == null) return;

			if (this.avatarAnimator.djboxObject.djboxObject == null) return;

			this.avatarAnimator.djboxObject.djboxObject.SetActive(false);
		}

		public void SetDJBox(NetData.DJBox pDJBoxBase)
		{
			this.avatarBase.SetDJBox(pDJBoxBase);
			this.avatarAnimator.ChangeDJBox(pDJBoxBase);
		}

		public void UnsetDJBox()
		{
			this.avatarBase.UnsetDJBox();
			this.avatarAnimator.UnloadDJBox();
		}

		/// <summary>
		/// The vehicle is shown only when the VEHICLE inventory slot holds a non-empty costume_id.
		/// With an id the ride motion for it plays. Without one a random costume motion plays and
		/// the vehicle object stays inactive.
		/// </summary>
		public void ShowVehicle()
		{
			if (this.avatarAnimator.vehicleObject == null)
				return;

			if (this.avatarAnimator.vehicleObject.vehicleObject == null)
				return;

			if (this.avatarBase == null || this.avatarBase.costumeInv[AVATAR_PARTS.VEHICLE] == null)
				return;

			bool pVisible = !string.IsNullOrEmpty(this.avatarBase.costumeInv[AVATAR_PARTS.VEHICLE].costume_id);

			if (pVisible)
			{
				this.RideMotion(this.avatarBase.costumeInv[AVATAR_PARTS.VEHICLE].costume_id);
			}
			else
			{
				this.MustEquipMotion(string.Empty);
			}

			this.avatarAnimator.vehicleObject.vehicleObject.SetActive(pVisible);
		}

		/// <summary>
		/// Returns before any motion change when the animator has no vehicle wrapper. Otherwise it
		/// resets to a random costume motion and deactivates the vehicle object when there is one.
		/// </summary>
		public void HideVehicle()
		{
			if (this.avatarAnimator.vehicleObject == null)
				return;

			this.MustEquipMotion(string.Empty);

			if (this.avatarAnimator.vehicleObject.vehicleObject == null)
				return;

			this.MustEquipMotion(string.Empty);

			this.avatarAnimator.vehicleObject.vehicleObject.SetActive(false);
		}

		/// <summary>
		/// Hides the hand tail first so that ShowHandtail rebuilds it at position pPos instead of
		/// stacking on the current one.
		/// </summary>
		public void NewShowHandTail(int pPos = 0)
		{
			avatarProps.HideHandtail();
			avatarProps.ShowHandtail(pPos);
		}

		public void ShowHandtail()
		{
			this.avatarProps.ShowHandtail(0);
		}

		public void HideHandtail()
		{
			this.avatarProps.HideHandtail();
		}

		public void SetPreviewIdoleStartEffect(int pRank, string pSeasonStr)
		{
			this.avatarProps.ChangeIdoleStarEffect(pRank, pSeasonStr);
		}

		public void SetPreviewScoreStarEffect(string pMode, int pRank)
		{
			this.avatarProps.ChangeScoreStarEffect(pMode, pRank);
		}

		public void UnSetPreivewIdoleStarEffect()
		{
			this.avatarProps.HideIdoleStarEffect();
		}

		public void UnsetIdoleStarEffect()
		{
			this.avatarProps.HideIdoleStarEffect();
		}

		public void UnsetScoreStarEffect()
		{
			this.avatarProps.HideScoreStarEffect();
		}

		/// <summary>
		/// The effect is stored in AvatarBase before ShowCostumeEffect runs, so the props read the
		/// new effect.
		/// </summary>
		public void SetConstumeEffect(NetData.CostumeEffect pCostumeEffectBase)
		{
			this.avatarBase.SetCostumeEffect(pCostumeEffectBase);
			this.avatarProps.ShowCostumeEffect();
		}

		public void UnsetCostumeEffect()
		{
			this.avatarBase.UnsetCostumeEffect();
			this.avatarProps.HideAvatarEffect();
		}

		/// <summary>
		/// Passes this controller and the current avatarBase to the canvas. The flags are forwarded
		/// unchanged, in the order fam mark, rating, others, most down, fam name and custom rank.
		/// </summary>
		public void ShowProfile(bool isFamMark = false, bool isRatingShow = false, bool isOthersAll = false, bool isMostDown = false, bool isFamName = true, int? customRank = null)
		{
			this.avatarCanvas.Show(this, this.avatarBase, isFamMark, isRatingShow, isOthersAll, isMostDown, isFamName, customRank);
		}

		public void HideProfile()
		{
			if (this.avatarCanvas != null)
				this.avatarCanvas.Hide();
		}

		/// <summary>
		/// Plays idle with ride allowed, so an avatar with an active vehicle keeps its ride motion.
		/// It then clears the circle, hand tail and profile and detaches the canvas (Independence
		/// off).
		/// </summary>
		public void ReadyMenuMode()
		{
			this.Idle(true);

			this.avatarProps.HideCircle();
			this.avatarProps.HideHandtail();

			HideProfile();
			this.avatarCanvas.Independence = false;
		}

		/// <summary>
		/// The team flag drives the fam mark, rating and others at once. Own-team avatars then have
		/// their rating hidden again through HideRating(true), so only the other team shows a
		/// rating.
		/// </summary>
		public void ReadyEventStoryMode(GameObject pUnderCircle, bool pIsMyteam)
		{
			this.avatarCanvas.gradationNickName.ChangeEffectSize();

			this.avatarProps.ShowCircle(pUnderCircle);
			this.avatarProps.ShowHandtail(0);

			ShowProfile(pIsMyteam, pIsMyteam, pIsMyteam, false, true, null);

			if (pIsMyteam)
			{
				this.avatarCanvas.HideRating(true);
			}

			this.avatarCanvas.Independence = false;
			this.avatarCanvas.Topless = false;
			this.avatarCanvas.IsForwradDirection = true;
		}

		/// <summary>
		/// Same setup as the event story mode, but the rating stays off for everyone and
		/// IsForwradDirection is left untouched.
		/// </summary>
		public void ReadyStoryMode(GameObject pUnderCircle, bool pIsPlayer)
		{
			this.avatarCanvas.gradationNickName.ChangeEffectSize();

			this.avatarProps.ShowCircle(pUnderCircle);
			this.avatarProps.ShowHandtail(0);

			ShowProfile(pIsPlayer, false, pIsPlayer, false, true, null);

			this.avatarCanvas.Independence = false;
			this.avatarCanvas.Topless = false;
		}

		/// <summary>
		/// Versus screens always show fam mark and others, never the rating. Any vehicle is hidden,
		/// which also resets the body motion.
		/// </summary>
		public void ReadyVersusMode(GameObject pUnderCircle)
		{
			this.avatarCanvas.gradationNickName.ChangeEffectSize();

			this.avatarProps.ShowCircle(pUnderCircle);
			this.avatarProps.ShowHandtail(0);

			ShowProfile(true, false, true, false, true);
			HideVehicle();

			this.avatarCanvas.Independence = false;
			this.avatarCanvas.Topless = false;
		}

		/// <summary>
		/// Unlike the other Exit methods, this one leaves Topless set to true.
		/// </summary>
		public void ExitVersusMode()
		{
			this.avatarProps.HideCircle();
			this.avatarProps.HideHandtail();

			HideProfile();
			this.avatarCanvas.Independence = false;
			this.avatarCanvas.Topless = true;
		}

		/// <summary>
		/// Room-style modes set Independence, Topless and AvatarFront all to true. They differ only
		/// in which profile parts ShowProfile shows; this one leaves out the others part.
		/// </summary>
		public void ReadyDateRoomMode()
		{
			this.avatarProps.HideCircle();
			this.avatarProps.HideHandtail();

			ShowProfile(true, true, false, false, true);

			this.avatarCanvas.Independence = true;
			this.avatarCanvas.Topless = true;
			this.avatarCanvas.AvatarFront = true;
		}

		public void ReadyRoomMode()
		{
			this.avatarProps.HideCircle();
			this.avatarProps.HideHandtail();

			ShowProfile(true, true, true, false, true);

			this.avatarCanvas.Independence = true;
			this.avatarCanvas.Topless = true;
			this.avatarCanvas.AvatarFront = true;
		}

		public void ExitRoomMode()
		{
			this.avatarProps.HideCircle();
			this.avatarProps.HideHandtail();

			HideProfile();
			this.avatarCanvas.Independence = false;
			this.avatarCanvas.Topless = false;
			this.avatarCanvas.AvatarFront = false;
		}

		/// <summary>
		/// Shows only the most-down profile layout, with no fam mark, rating, others or fam name.
		/// </summary>
		public void ReadyFashionMode()
		{
			this.avatarProps.HideCircle();
			this.avatarProps.HideHandtail();

			ShowProfile(false, false, false, true, false);

			this.avatarCanvas.Independence = true;
			this.avatarCanvas.Topless = true;
			this.avatarCanvas.AvatarFront = true;
		}

		public void ExitFashionMode()
		{
			this.avatarProps.HideCircle();
			this.avatarProps.HideHandtail();

			HideProfile();

			this.avatarCanvas.Independence = false;
			this.avatarCanvas.Topless = false;
			this.avatarCanvas.AvatarFront = false;
		}

		/// <summary>
		/// With pIsNickNameOnly the fam mark, rating and others are all off, and only the fam name
		/// and nickname remain.
		/// </summary>
		public void ReadyCommonMode(bool pIsNickNameOnly = false)
		{
			this.avatarProps.HideCircle();
			this.avatarProps.HideHandtail();

			ShowProfile(!pIsNickNameOnly, !pIsNickNameOnly, !pIsNickNameOnly, false, true);

			this.avatarCanvas.Independence = true;
			this.avatarCanvas.Topless = true;
			this.avatarCanvas.AvatarFront = true;
		}

		public void ExitCommonMode()
		{
			this.avatarProps.HideCircle();
			this.avatarProps.HideHandtail();

			HideProfile();
			this.avatarCanvas.Independence = false;
			this.avatarCanvas.Topless = false;
			this.avatarCanvas.AvatarFront = false;
		}

		/// <summary>
		/// Clears the profile like ExitCommonMode but leaves AvatarFront as it was.
		/// </summary>
		public void ProfileHideMode()
		{
			this.avatarProps.HideCircle();
			this.avatarProps.HideHandtail();

			HideProfile();
			this.avatarCanvas.Independence = false;
			this.avatarCanvas.Topless = false;
		}

		/// <summary>
		/// Hides the current under-circle before showing the new one, so the circle is swapped
		/// rather than added.
		/// </summary>
		public void ChangeUnderCircle(GameObject pUnderCircle)
		{
			this.avatarProps.HideCircle();
			this.avatarProps.ShowCircle(pUnderCircle);
		}

		/// <summary>
		/// With pShowRide, the plain idle loop plays when a vehicle object exists but is inactive,
		/// or when costume.v is empty. In every other case the ride motion for costume.v plays.
		/// Without pShowRide idle plays with the two extra flags off.
		/// </summary>
		public void Idle(bool pShowRide = true)
		{
			if (pShowRide)
			{
				if ((this.avatarAnimator.vehicleObject.vehicleObject != null && this.avatarAnimator.vehicleObject.vehicleObject.activeSelf == false) || string.IsNullOrEmpty(this.avatarBase.costume.v))
				{
					this.avatarAnimator.Play(AvatarAnimationType.Basic, "animation_idle", 1f, WrapMode.Loop);
				}
				else
				{
					this.RideMotion(this.avatarBase.costume.v);
				}
			}
			else
			{
				this.avatarAnimator.Play(AvatarAnimationType.Basic, "animation_idle", 1f, WrapMode.Loop, false, false);
			}
		}

		/// <summary>
		/// Cross-fades rather than snapping. The ride motion is used only when pShowRide is set,
		/// the vehicle object is missing or active, and costume.v is non-empty.
		/// </summary>
		public void ToIdle(bool pShowRide = true)
		{
			if (pShowRide && (this.avatarAnimator.vehicleObject.vehicleObject == null || this.avatarAnimator.vehicleObject.vehicleObject.activeSelf) && string.IsNullOrEmpty(this.avatarBase.costume.v) == false)
			{
				RideMotion(avatarBase.costume.v);
			}
			else
			{
				this.avatarAnimator.CrossFade(AvatarAnimationType.Basic, "animation_idle", 1f, WrapMode.Loop);
			}
		}

		/// <summary>
		/// Plays the avatar's EMOTION motion, looping and not related.
		/// </summary>
		public void Win()
		{
			this.MyMotion(true);
		}

		/// <summary>
		/// Random.Range(1, 5) on integers yields 1 to 4. With the two-digit format this queues one
		/// of animation_lose_01 to animation_lose_04 after the current clip.
		/// </summary>
		public void Lose()
		{
			this.avatarAnimator.CrossFadeAfterQueued(AvatarAnimationType.Basic, string.Format("animation_lose_{0:00}", UnityEngine.Random.Range(1, 5)));
		}

		public void VoteWin()
		{
			this.avatarAnimator.CrossFade(AvatarAnimationType.Basic, "animation_costume_t03", 1f, WrapMode.Loop);
		}

		public void VoteLose()
		{
			this.avatarAnimator.CrossFadeAfterQueued(AvatarAnimationType.Basic, "animation_lose_04");
		}

		/// <summary>
		/// A boss in episode 3 gives animation_boss_03_ko. A non-boss always uses animation_ko_01,
		/// and pEpisode is ignored.
		/// </summary>
		public void Ko(bool pIsBoss, int pEpisode)
		{
			string pAnimationName = (!pIsBoss) ? "animation_ko_01" : string.Format("animation_boss_{0:00}_ko", pEpisode);

			this.avatarAnimator.CrossFadeAfterQueued(AvatarAnimationType.Basic, pAnimationName);
		}

		/// <summary>
		/// Returns while the fail clip is already playing, so back-to-back misses do not restart
		/// it.
		/// </summary>
		public void Miss()
		{
			if (this.avatarAnimator.IsPlaying("animation_fail"))
				return;

			this.avatarAnimator.CrossFade(AvatarAnimationType.Basic, "animation_fail", 1f, WrapMode.Once, true);
		}

		/// <summary>
		/// Dance clips cross-fade at the given speed with PingPong wrap, so they play back and
		/// forth rather than restarting.
		/// </summary>
		public void Dance(string pAnimationName, float pSpeed)
		{
			this.avatarAnimator.CrossFade(AvatarAnimationType.Dance, pAnimationName, pSpeed, WrapMode.PingPong, false);
		}

		/// <summary>
		/// The ride motion replaces the intro only when the vehicle object is missing or active and
		/// costume.v is set. Otherwise animation_intro_in plays once.
		/// </summary>
		public void JumpDown(bool pShowRide = true)
		{
			if (pShowRide)
			{
				if ((this.avatarAnimator.vehicleObject.vehicleObject == null || this.avatarAnimator.vehicleObject.vehicleObject.activeSelf == true) && string.IsNullOrEmpty(this.avatarBase.costume.v) == false)
				{
					this.RideMotion(this.avatarBase.costume.v);
				}
				else
				{
					this.avatarAnimator.Play(AvatarAnimationType.Basic, "animation_intro_in", 1f, WrapMode.Once, true, false);
				}
			}
			else
			{
				this.avatarAnimator.Play(AvatarAnimationType.Basic, "animation_intro_in", 1f, WrapMode.Once, true, false);
			}
		}

		/// <summary>
		/// A non-empty pVehicleID takes priority over costume.v as the ride to play. When no ride
		/// plays, the intro plays and then the looping related emotion.
		/// </summary>
		public void JumpDownAndMyMotion(bool pShowRide = true, string pVehicleID = null)
		{
			if (pShowRide)
			{
				if ((this.avatarAnimator.vehicleObject.vehicleObject == null || this.avatarAnimator.vehicleObject.vehicleObject.activeSelf == true) && (string.IsNullOrEmpty(this.avatarBase.costume.v) == false || string.IsNullOrEmpty(pVehicleID) == false))
				{
					this.RideMotion(!string.IsNullOrEmpty(pVehicleID) ? pVehicleID : this.avatarBase.costume.v);
				}
				else
				{
					this.avatarAnimator.Play(AvatarAnimationType.Basic, "animation_intro_in", 1f, WrapMode.Once, false, false);
					this.MyMotion(true, true);
				}
			}
			else
			{
				this.avatarAnimator.Play(AvatarAnimationType.Basic, "animation_intro_in", 1f, WrapMode.Once, false, false);
				this.MyMotion(true, true);
			}
		}

		/// <summary>
		/// This avatar's clip plays even when the partner is missing. In that case the method
		/// returns before any repositioning. pSex is 1 for a male avatar and -1 otherwise. With
		/// lossyScale.x of 1, a male moves 0.25 right and the partner is placed 0.5 left of him; a
		/// female avatar gets the mirrored offsets. Exceptions are only logged.
		/// </summary>
		public void CoupleMotionForInGame(AvatarController pCoupleAvatarController, int pCoupleMotionIdx)
		{
			try
			{
				string pAnimationName = string.Format("animation_coupledance_result_{0:00}", pCoupleMotionIdx);

				if (this.avatarAnimator != null && this.avatarAnimator.ani != null)
				{
					this.avatarAnimator.Play(AvatarAnimationType.Basic, pAnimationName, 1f, WrapMode.Loop, false, false);
				}

				if (pCoupleAvatarController == null || pCoupleAvatarController.avatarAnimator == null || pCoupleAvatarController.avatarAnimator.ani == null)
					return;

				pCoupleAvatarController.avatarAnimator.Play(AvatarAnimationType.Basic, pAnimationName, 1f, WrapMode.Loop, false, false);

				var pSex = this.avatarBase.GetGender().Equals(AVATAR_GENDER.MALE) ? 1f : -1f;
				this.transform.position += new Vector3(0.25f * pSex * this.transform.lossyScale.x, 0, 0);
				this.avatarAnimator.transform.rotation = Quaternion.identity;
				pCoupleAvatarController.transform.position = this.transform.position + new Vector3(-0.5f, 0, 0) * pSex * this.transform.lossyScale.x;
				pCoupleAvatarController.avatarAnimator.transform.rotation = Quaternion.identity;
			}
			catch (Exception e)
			{
				Debug.LogFormat("Exception : {0}", e.Message);
			}
		}

		/// <summary>
		/// Does nothing while an active vehicle object is shown. In every other case it plays the
		/// EMOTION motion once, without looping.
		/// </summary>
		public void MyMotion()
		{
			if (this.avatarAnimator.vehicleObject.vehicleObject != null && this.avatarAnimator.vehicleObject.vehicleObject.activeSelf)
			{
				return;
			}
			if (this.avatarAnimator.vehicleObject.vehicleObject == null)
			{
				this.MyMotion(false);
				return;
			}
			this.MyMotion(false);
		}

		public void MyMotion(bool pIsLoop)
		{
			this.MyMotion(pIsLoop, false);
		}

		public void MyMotion(bool pIsLoop, bool pIsRelated)
		{
			this.MyMotion(avatarBase.EMOTION, pIsLoop, pIsRelated);
		}

		/// <summary>
		/// Plays SHOP_EMOTION once, not looping and not related.
		/// </summary>
		public void ShopMotion()
		{
			this.MyMotion(avatarBase.SHOP_EMOTION, false, false);
		}

		/// <summary>
		/// A previous couple loop is stopped first so two loops never drive the same avatars. The
		/// reset position is saved before the coroutine starts, because the coroutine moves this
		/// avatar two frames later. Without pShowProfile only this avatar's profile is hidden.
		/// </summary>
		public void ReadyCoupleMode(AvatarController pAvatarController, bool pIsKissPtFull, bool pShowProfile)
		{
			if (coupleMotionCoroutine != null)
				StopCoroutine(coupleMotionCoroutine);
			coupleMotionCoroutine = null;

			coupleMotionResetPos = transform.position;
			coupleMotionCoroutine = StartCoroutine(RunCoupleMode(pAvatarController, pIsKissPtFull));
			coupleAvatarController = pAvatarController;

			coupleAvatarController.HideVehicle();

			if (pShowProfile)
			{
				ReadyCommonMode();
				if (coupleAvatarController != null)
					coupleAvatarController.ReadyCommonMode();
			}
			else
			{
				ProfileHideMode();
			}
		}

		/// <summary>
		/// Stops the loop, returns both avatars to their non-couple state and moves this avatar
		/// back to the saved position. The partner's position is not restored.
		/// </summary>
		public void ExitCoupleMode()
		{
			if (coupleMotionCoroutine != null)
			{
				StopCoroutine(coupleMotionCoroutine);
				coupleMotionCoroutine = null;
			}

			avatarAnimator.CrossFade(AvatarAnimationType.Basic, "animation_idle");
			if (coupleAvatarController != null)
			{
				coupleAvatarController.ExitCommonMode();
			}

			avatarProps.HideCoupleHeart();

			transform.position = coupleMotionResetPos;

			ExitCommonMode();
		}

		/// <param name="pIsKissFull">키스패턴이 0~4인지, 여부</param>
		public IEnumerator RunCoupleMode(AvatarController pAvatarController, bool pIsKissFull)
		{
			// Positioning waits two frames, so it happens after ReadyCoupleMode has finished its
			// own setup calls.
			yield return null;
			yield return null;

			// With lossyScale.x of 1, a male moves 0.35 left and the partner is placed 0.7 right
			// of him, so the two end up 0.35 on either side of the old spot. The offsets are
			// mirrored for a female avatar. The partner is also lifted by 0.05.
			var pSex = this.avatarBase.GetGender().Equals(AVATAR_GENDER.MALE) ? 1f : -1f;
			this.transform.position += new Vector3(-0.35f, 0, 0) * transform.lossyScale.x * pSex;
			pAvatarController.transform.position = this.transform.position + new Vector3(0.7f, 0.05f, 0) * pSex * transform.lossyScale.x;
			this.avatarProps.ShowCoupleHeart(pAvatarController);

			float pMotionLength = 0;
			// Draws 1, 2 and 3 without replacement into motionShuffle, giving a random order that
			// case 0 below then steps through cyclically.
			var motionSerial = new List<int>() { 1, 2, 3 };
			var motionShuffle = new int[3];
			var motionSerialCnt = 0;
			while (motionSerial.Count > 0)
			{
				var pCountIdx = UnityEngine.Random.Range(0, motionSerial.Count);
				motionShuffle[motionSerialCnt++] = motionSerial[pCountIdx];
				motionSerial.Remove(motionSerial[pCountIdx]);
			}
			motionSerialCnt = 0;

			var isFirstCouple = true;
			int keeypingIndex = 0;
			while (true)
			{
				keeypingIndex = 0;
				// On the first pass with pIsKissFull, the partner's couple_lvl is clamped to 0..14
				// and mapped through the table. For example, level 6 gives pattern 5 and level 12
				// gives pattern 7.
				if (isFirstCouple && pIsKissFull)
				{
					isFirstCouple = false;
					keeypingIndex = new int[] { 0, 4, 4, 4, 4, 5, 5, 5, 6, 6, 6, 7, 7, 7, 7 }[Mathf.Max(0, Mathf.Min(pAvatarController.avatarBase.couple_lvl, 14))];	//단계별 패턴, 키스시작, 키스확정으로 변경 
				}
				else switch (UnityEngine.Random.Range(0, 15))
					{
						//패턴번호 네이밍 따라가기..
						default:
						case 0: keeypingIndex = motionShuffle[motionSerialCnt++]; //500번대 순차적으로 진행
							if (motionSerialCnt >= 3)
								motionSerialCnt = 0;
							break;
						case 1:
						case 9:
							keeypingIndex = 0;	//500번대 전번다른모션
							break;
						case 2:
						case 3:
						case 4:
						case 5:
							keeypingIndex = 4;	//501번대 키스만 랜덤
							break;
						case 6:
						case 7:
						case 8:
							keeypingIndex = 5;	//502번대 <-> 이펙트에 연결
							break;
						case 10:
						case 11:
						case 12:
							keeypingIndex = 6;  //503번대 하트이펙트만 연결
							break;
						case 13:
						case 14:
						case 15:
							keeypingIndex = 7;  //504번대 키스이펙트만 연결
							break;
					}

				// Pattern 5 gives animation_couple_005, or animation_wedding_couple_005 when the
				// partner's GetIsCouple is true. Both avatars play the same clip, and only this
				// avatar's clip length sets the wait.
				var pMotionName = string.Format((!pAvatarController.avatarBase.GetIsCouple()) ? "animation_couple_{0:000}" : "animation_wedding_couple_{0:000}", keeypingIndex);
				pMotionLength = avatarAnimator.CrossFade(AvatarAnimationType.Basic, pMotionName, 1f, WrapMode.Default, false, false);
				pAvatarController.avatarAnimator.CrossFade(AvatarAnimationType.Basic, pMotionName, 1f, WrapMode.Default, false, false);

				// Waits for the clip plus 5 to 9 seconds, queues couple idle on both avatars, then
				// waits the clip length plus 1 to 5 seconds before picking the next pattern. The
				// loop never ends by itself.
				yield return WaitSecond.Get(pMotionLength + UnityEngine.Random.Range(5f, 9f));

				avatarAnimator.CrossFadeQueued(AvatarAnimationType.Basic, "animation_couple_idle");
				pAvatarController.avatarAnimator.CrossFadeQueued(AvatarAnimationType.Basic, "animation_couple_idle");
				yield return WaitSecond.Get(pMotionLength + UnityEngine.Random.Range(1f, 5f));
			}
		}

		/// <summary>
		/// Without pShowProfile the canvas flags of this avatar and the others are switched off,
		/// but each other avatar's AvatarFront is still set to true. The coroutine is started by
		/// name with a single parameter object, so the by-name StopCoroutine above can stop a
		/// previous run.
		/// </summary>
		public void ReadyRankingMode(RANKING_MODE pRankMode, AvatarController[] pOtherAvatarController = null, int pIntValue1 = 0, string pStringValue1 = "", bool pShowProfile = true)
		{
			this.avatarProps.HideCircle();
			this.avatarProps.HideHandtail();

			if (pShowProfile)
			{
				ShowProfile(true, true, true);
				this.avatarCanvas.AvatarFront = true;
			}

			this.avatarCanvas.Independence = pShowProfile;
			this.avatarCanvas.Topless = pShowProfile;

			// A null array is replaced by an empty one, so the loops here and in RunRankingMode
			// and ExitRankingMode can use Length safely.
			rankOtherAvatarControllers = (pOtherAvatarController == null) ? new AvatarController[0] : pOtherAvatarController;
			for (int i = 0; i < rankOtherAvatarControllers.Length; i++)
			{
				rankOtherAvatarControllers[i].avatarProps.HideCircle();
				rankOtherAvatarControllers[i].avatarProps.HideHandtail();

				if (pShowProfile)
				{
					rankOtherAvatarControllers[i].ShowProfile(true, true, true);
				}

				rankOtherAvatarControllers[i].avatarCanvas.Independence = pShowProfile;
				rankOtherAvatarControllers[i].avatarCanvas.Topless = pShowProfile;
				rankOtherAvatarControllers[i].avatarCanvas.AvatarFront = true;
			}

			StopCoroutine("RunRankingMode");

			var rankPar = new RankingModeParameter()
			{
				rankMode = pRankMode,
				intValue1 = pIntValue1,
				stringValue1 = pStringValue1
			};

			StartCoroutine("RunRankingMode", rankPar);
		}

		/// <summary>
		/// Reads rankOtherAvatarControllers, so ReadyRankingMode must have run before this.
		/// </summary>
		public void ExitRankingMode()
		{
			for (int i = 0; i < rankOtherAvatarControllers.Length; i++)
			{
				rankOtherAvatarControllers[i].avatarProps.HideCircle();
				rankOtherAvatarControllers[i].avatarProps.HideHandtail();

				rankOtherAvatarControllers[i].HideProfile();
				rankOtherAvatarControllers[i].avatarCanvas.Independence = false;
				rankOtherAvatarControllers[i].avatarCanvas.Topless = false;
				rankOtherAvatarControllers[i].avatarCanvas.AvatarFront = false;
			}

			this.avatarProps.HideCircle();
			this.avatarProps.HideHandtail();

			HideProfile();
			this.avatarCanvas.Independence = false;
			this.avatarCanvas.Topless = false;
			this.avatarCanvas.AvatarFront = false;

			StopCoroutine("RunRankingMode");
			avatarAnimator.CrossFade(AvatarAnimationType.Basic, "animation_idle", 1f, WrapMode.Loop, false);
		}

		/// <summary>
		/// Bundles the mode and its two values, because starting a coroutine by name passes only
		/// one argument.
		/// </summary>
		public class RankingModeParameter
		{
			public RANKING_MODE rankMode;
			public int intValue1;
			public string stringValue1;
		}
		public IEnumerator RunRankingMode(RankingModeParameter pRankPar)
		{
			yield return null;
			yield return null;

			// When a vehicle object exists, only the COUPLE, NICE and FAM modes go on. Every other
			// mode ends here with no ranking motion.
			if (this.avatarAnimator.vehicleObject.vehicleObject != null && pRankPar.rankMode != RANKING_MODE.COUPLE && pRankPar.rankMode != RANKING_MODE.NICE && pRankPar.rankMode != RANKING_MODE.FAM)
				yield break;

			string pIdleMotionName = "animation_idle";
			// The ref argument lets COUPLE switch the idle clip to animation_couple_idle. That
			// call also moves the avatars for COUPLE.
			var pMotionSerial = GetMotionIdxRanShuffer(pRankPar.rankMode, ref pIdleMotionName);

			var pRankModeValue = pRankPar.rankMode;

			if (pRankModeValue == RANKING_MODE.FAM)
			{
				while (true)
				{
					// Row 0 or row 1 is picked at random. Other avatar i plays column i, so the
					// table covers at most three other avatars. The wait uses the clip length of
					// the first of them, or 0 when there are none.
					var pMotionList = new string[,]
					{
						{ "animation_ranking_09", "animation_ranking_10", "animation_ranking_11" },
						{ "animation_ranking_12", "animation_select_idle1", "animation_select_idle" }
					};
					var pMotionListGroup = UnityEngine.Random.Range(0, 2);

					float pMotionLength = 0f;
					for (int i = 0; i < rankOtherAvatarControllers.Length; i++)
					{
						if (i == 0)
						{
							pMotionLength = rankOtherAvatarControllers[i].avatarAnimator.CrossFade(
								AvatarAnimationType.Basic, pMotionList[pMotionListGroup, i], 1f, WrapMode.Loop, false, false);
						}
						else
						{
							rankOtherAvatarControllers[i].avatarAnimator.CrossFade(
								AvatarAnimationType.Basic, pMotionList[pMotionListGroup, i], 1f, WrapMode.Loop, false, false);
						}
					}

					yield return WaitSecond.Get(pMotionLength + UnityEngine.Random.Range(1f, 3f));
				}
			}
			else if (pRankModeValue == RANKING_MODE.NICE)
			{
				// A rank of 1 to 99 plays a motion and any other value plays nothing. With the
				// list {1,2,3,4,5}, rank 2 plays animation_NiceRank_02 and rank 40 is clamped to 5
				// and plays animation_NiceRank_05. The matching idle key is then queued to loop.
				// This branch runs once and does not loop.
				if (pRankPar.intValue1 > 0 && pRankPar.intValue1 < 100)
				{
					if (this.avatarAnimator.vehicleObject != null && this.avatarAnimator.vehicleObject.vehicleObject != null && this.avatarBase != null)
					{
						this.RideMotion(this.avatarBase.costume.v);
					}
					else
					{
						string pNiceMotionName = string.Format("animation_NiceRank_{0:00}", pMotionSerial[Mathf.Min(pRankPar.intValue1, pMotionSerial.Count) - 1]);
						avatarAnimator.CrossFade(AvatarAnimationType.Basic, pNiceMotionName, 1f, WrapMode.Once, false, false);
						avatarAnimator.CrossFadeQueued(AvatarAnimationType.Basic, AvatarAnimationKey.GetAnimationIdleKey(pNiceMotionName), 1f, WrapMode.Loop, false);
					}
				}
			}
			else
			{
				// The remaining modes return exactly two indices, which are shuffled into the
				// two-slot array. pMotionCnt ends at 2, so Mathf.Repeat gives 0, 1, 0, 1 and the
				// two motions alternate.
				var pMotionShuffle = new int[2];
				int pMotionCnt = 0;
				while (pMotionSerial.Count > 0)
				{
					var pCountIdx = UnityEngine.Random.Range(0, pMotionSerial.Count);
					pMotionShuffle[pMotionCnt++] = pMotionSerial[pCountIdx];
					pMotionSerial.Remove(pMotionSerial[pCountIdx]);
				}

				while (true)
				{
					int pMotionIdx = (int)UnityEngine.Mathf.Repeat(pMotionCnt++, 2f);

					// This avatar and every other avatar play the same ranking clip, for example
					// animation_ranking_03 for DANING_HALL. Each one then queues the idle at its
					// own random speed between 0.8 and 1.2. The wait uses this avatar's clip
					// length plus 1 to 5 seconds.
					float pMotionLength1st = avatarAnimator.CrossFade(AvatarAnimationType.Basic, string.Format("animation_ranking_{0:00}", pMotionShuffle[pMotionIdx]), 1f, WrapMode.Once, false, false);
					avatarAnimator.CrossFadeQueued(AvatarAnimationType.Basic, pIdleMotionName, UnityEngine.Random.Range(0.8f, 1.2f));
					for (int i = 0; i < rankOtherAvatarControllers.Length; i++)
					{
						rankOtherAvatarControllers[i].avatarAnimator.CrossFade(AvatarAnimationType.Basic, string.Format("animation_ranking_{0:00}", pMotionShuffle[pMotionIdx]), 1f, WrapMode.Once, false, false);
						rankOtherAvatarControllers[i].avatarAnimator.CrossFadeQueued(AvatarAnimationType.Basic, pIdleMotionName, UnityEngine.Random.Range(0.8f, 1.2f));
					}

					yield return WaitSecond.Get(pMotionLength1st + UnityEngine.Random.Range(1f, 5f));
				}
			}
		}

		/// <summary>
		/// Returns the ranking motion numbers for a mode. In COUPLE mode, when another avatar
		/// exists, this avatar moves 0.35 left and the partner is placed 0.7 to its right, both
		/// scaled by lossyScale.x. Both animator transforms are turned 180 degrees about Y.
		/// </summary>
		private List<int> GetMotionIdxRanShuffer(RANKING_MODE pMode, ref string idleMotionName)
		{
			switch (pMode)
			{
				case RANKING_MODE.DANING_HALL:
					return new List<int>() { 3, 4 };
				case RANKING_MODE.LEVEL:
					return new List<int>() { 5, 6 };
				case RANKING_MODE.COUPLE:
					if (rankOtherAvatarControllers.Length > 0)
					{
						transform.position += new Vector3(-0.35f * transform.lossyScale.x, 0, 0);
						avatarAnimator.transform.rotation = Quaternion.Euler(0, 180, 0);
						rankOtherAvatarControllers[0].transform.position = transform.position + new Vector3(0.7f, 0, 0) * transform.lossyScale.x;
						rankOtherAvatarControllers[0].avatarAnimator.transform.rotation = Quaternion.Euler(0, 180, 0);
					}
					idleMotionName = "animation_couple_idle";
					return new List<int>() { 7, 8 };
				case RANKING_MODE.FAM:
					// With fewer than two other avatars, FAM returns {1, 12} instead of {9, 10,
					// 11}.
					return (rankOtherAvatarControllers.Length < 2) ? new List<int>() { 1, 12 } : new List<int>() { 9, 10, 11 };
				case RANKING_MODE.NICE:
					return new List<int>() { 1, 2, 3, 4, 5 };
				case RANKING_MODE.STORY:
				default:
					return new List<int>() { 1, 2 };
			}
		}

		/// <summary>
		/// Runs only when DynamicEnvironment.isQualityTypeCheck accepts this avatar. It drops the
		/// costume effect, the nickname gradation and the star effects, and then strips effects
		/// from every part object.
		/// </summary>
		public void ReadyQualityMode()
		{
			if (!DynamicEnvironment.isQualityTypeCheck(isMyAvatar))
				return;

			UnsetCostumeEffect();
			ReSetDeco(true, true);
			for (int i = 0; i < this.avatarAnimator.partsObjectList.Count; i++)
			{
				GameObject target = this.avatarAnimator.partsObjectList[i].partsObject;
				// Each part's child tree is checked directly. A part that has a RemoveGroup also
				// hands over the objects that HideRemoveGroup reports, and these get the same
				// per-object check through SetQuality.
				RemoveGroup rg = target.GetComponent<RemoveGroup>();

				depthCheck(target.transform);
				if (rg != null)
				{
					rg.HideRemoveGroup((List<GameObject> pList) =>
					{
						this.SetQuality(pList.ConvertAll(go => go.transform));
					});
				}
			}
		}

		private void SetQuality(List<Transform> pList)
		{
			for (int i = 0; i < pList.Count; i++)
			{
				this.CheckTrail(pList[i]);
			}
		}

		/// <summary>
		/// Only the children are checked and not the target itself. CheckTrail calls back into this
		/// method, so the walk goes down through the whole subtree.
		/// </summary>
		private void depthCheck(Transform target)
		{
			for (int i = 0; i < target.childCount; i++)
			{
				this.CheckTrail(target.GetChild(i));
			}
		}

		/// <summary>
		/// An object tagged EFFECT_QUALITY or carrying a ParticleSystem is deactivated as a whole,
		/// and its children are not visited. For any other object only a TrailRenderer is disabled,
		/// and the walk continues into its children.
		/// </summary>
		private void CheckTrail(Transform pCheckObj)
		{
			if (pCheckObj.tag.Equals("EFFECT_QUALITY") || pCheckObj.GetComponent<ParticleSystem>() != null)
			{
				pCheckObj.transform.gameObject.SetActive(false);
			}
			else
			{
				TrailRenderer rend = pCheckObj.transform.GetComponent<TrailRenderer>();
				if (rend != null)
				{
					rend.enabled = false;
				}
				if (pCheckObj.transform.childCount > 0)
				{
					depthCheck(pCheckObj);
				}
			}
		}

		/// <summary>
		/// Does nothing while an active vehicle object is shown. Otherwise it always calls
		/// MustEquipMotion.
		/// </summary>
		public void EquipMotion(string pMotion)
		{
			if (this.avatarAnimator.vehicleObject.vehicleObject == null)
			{
				this.MustEquipMotion(pMotion);
				return;
			}
			if (this.avatarAnimator.vehicleObject.vehicleObject.activeSelf)
			{
				return;
			}
			this.MustEquipMotion(pMotion);
		}

		/// <summary>
		/// Random.Range(1, 4) picks 1, 2 or 3, which gives animation_costume_t01 to t03 when
		/// pMotion is empty.
		/// </summary>
		public void MustEquipMotion(string pMotion)
		{
			this.EquipMotion(UnityEngine.Random.Range(1, 4), pMotion);
		}

		/// <summary>
		/// Returns true only when both the costume parameter and the motion parameter named by its
		/// set_motion_id exist. With IsplayMyMotion the riding clip is queued after the current one
		/// instead of cross-faded in.
		/// </summary>
		private bool PlayRideMotion(string pCostume, bool IsplayMyMotion = false)
		{
			bool result = false;
			AvatarCostumeParam avatarCostumeParam = NetTable.GetAvatarCostumeParam(pCostume);
			if (avatarCostumeParam != null)
			{
				MotionParam motionParam = NetTable.GetMotionParam(avatarCostumeParam.set_motion_id);

				if (motionParam != null)
				{
					if (IsplayMyMotion)
					{
						avatarAnimator.CrossFadeQueued(AvatarAnimationType.Riding, motionParam.fileName);
					}
					else
					{
						avatarAnimator.CrossFade(AvatarAnimationType.Riding, motionParam.fileName, 1f, WrapMode.Loop, false, true);
					}
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Falls back to queuing the basic idle when no riding clip can be resolved for the
		/// costume.
		/// </summary>
		public void RideMotion(string pCostume)
		{
			if (PlayRideMotion(pCostume, false))
			{
				return;
			}
			avatarAnimator.CrossFadeQueued(AvatarAnimationType.Basic, "animation_idle");
		}

		/// <summary>
		/// A non-empty pMotion plays the SHOP_EMOTION motion; its text is not used beyond that
		/// check. An empty pMotion plays animation_costume_t followed by the two-digit index. In
		/// both cases idle is queued afterwards.
		/// </summary>
		public void EquipMotion(int pMotionIndex, string pMotion)
		{
			if (!string.IsNullOrEmpty(pMotion))
			{
				ShopMotion();
			}
			else
			{
				avatarAnimator.CrossFade(AvatarAnimationType.Basic, string.Format("animation_costume_t{0:00}", pMotionIndex), 1f, WrapMode.Once, false, false);
			}
			avatarAnimator.CrossFadeQueued(AvatarAnimationType.Basic, "animation_idle");
		}

		public void MyMotion(string pAnimationKey, bool pIsLoop, bool pIsRelated)
		{
            MyMotion(new string[] { pAnimationKey }, pIsLoop, pIsRelated);
		}

        /// <summary>
        /// For a key X, pAniKey holds X_ready and pAniKeyReady holds X_idle, and both are
        /// registered on the animator before anything plays. With pIsRelated each clip only goes
        /// through CheckIsPlay. With several keys the first cross-fades and later ones are queued,
        /// unless the animation has stopped. A single key uses Play. Any exception is caught and
        /// ignored.
        /// </summary>
        public void MyMotion(string[] pAnimationKey, bool pIsLoop, bool pIsRelated)
        {
            try
            {
                string pAniKey = string.Empty;
                string pAniKeyReady = string.Empty;

                for (int j = 0; j < pAnimationKey.Length; j++)
                {
                    pAniKey = string.Format("{0}_ready", pAnimationKey[j]);
                    pAniKeyReady = string.Format("{0}_idle", pAnimationKey[j]);

                    this.avatarAnimator.CheckAndAddAnimation(AvatarAnimationType.Emotion, new string[] {
                        pAniKey, pAniKeyReady });

                    if (pIsRelated)
                    {
                        this.avatarAnimator.CheckIsPlay(AvatarAnimationType.Emotion, pAniKey, 1, WrapMode.Once);
                        continue;
                    }

                    if (pAnimationKey.Length > 1)
                    {
                        if (j == 0 || !avatarAnimator.ani.isPlaying) {
                            this.avatarAnimator.CrossFade(AvatarAnimationType.Emotion, pAniKey, 1, WrapMode.Once, false, true);
                        } else {
                            this.avatarAnimator.CrossFadeQueued(AvatarAnimationType.Emotion, pAniKey, 1, WrapMode.Once);
                        }
                    }
                    else
                    {
                        this.avatarAnimator.Play(AvatarAnimationType.Emotion, pAniKey, 1, WrapMode.Once, false, true);
                    }
                }

                // Runs after the emotion clips so that a ride motion, or else idle, follows them.
                this.PlayVehicleAnimation(true);

            }
            catch (Exception)
            {
            }
        }

		/// <summary>
		/// The riding clip is used only when the vehicle object exists and is active, costume.v is
		/// set, and a ride motion resolves. Every other case ends in SetEndAnimation.
		/// </summary>
		private void PlayVehicleAnimation(bool IsplayMyMotion = false)
		{
			if (this.avatarAnimator.vehicleObject.vehicleObject == null)
			{
				this.SetEndAnimation();
				return;
			}
			if (this.avatarAnimator.vehicleObject.vehicleObject.activeSelf)
			{
				if (!string.IsNullOrEmpty(this.avatarBase.costume.v))
				{
					if (!PlayRideMotion(avatarBase.costume.v, IsplayMyMotion))
					{
						this.SetEndAnimation();
					}
				}
				else
				{
					this.SetEndAnimation();
				}
			}
			else
			{
				this.SetEndAnimation();
			}
		}

		private void SetEndAnimation()
		{
			this.avatarAnimator.CheckIsPlay(AvatarAnimationType.Basic, "animation_idle", 1f, WrapMode.Loop);
		}

		/// <summary>
		/// The gender is read from the old base before it is replaced. With pSaveOriginGender it is
		/// written into the new base's sex. The animator is not resynced here.
		/// </summary>
		public void ChangeAvatarBase(AvatarBase pAvatarBase, bool pSaveOriginGender = false)
		{
			string gender = this.avatarBase.GetGender();

			this.avatarBase = pAvatarBase;
			if (pSaveOriginGender)
			{
				this.avatarBase.sex = gender;
			}
		}

		public void ChangeParts(bool pEquip, UIHelper.PartsCostume pParts, string pID, Action<UIHelper.PartsCostume, bool> pEquipItemAction, bool bPlaySound = false, bool pPlayMotion = false, string pMotion = "0")
		{
			// Unity's overloaded equality makes this true for a destroyed component, so the call
			// returns instead of touching a destroyed object.
			if (this == null)
				return;

			// An inactive avatar is shown for the duration of the change and hidden again at the
			// end, so its active state is the same afterwards.
			bool enabled = base.gameObject.activeInHierarchy;
			if (!enabled)
			{
				Show();
			}

			if (bPlaySound)
			{
				// The clothes sound is not restarted while it is still playing, so quick
				// successive changes do not stack it.
				if (SingletonWithMono<SoundManager>.Instance.IsPlayingSfx(SoundManager.SfxName.shop_clothe) == false)
				{
					SingletonWithMono<SoundManager>.Instance.PlaySfx(SoundManager.SfxName.shop_clothe);
				}
			}

			switch (pParts)
			{
				case UIHelper.PartsCostume.c:
					this.EquipPet(pEquip, pID, pEquipItemAction);
					break;
				case UIHelper.PartsCostume.d:
					this.EquipDjBox(pEquip, pID, pEquipItemAction);
					break;
				case UIHelper.PartsCostume.o:
					this.EquipEffect(pEquip, pID, pEquipItemAction);
					break;
				case UIHelper.PartsCostume.e:
					this.EquipEmot(pEquip, pID, pPlayMotion, pEquipItemAction);
					break;
				case UIHelper.PartsCostume.m:
					this.EquipMotion(pEquip, pID, pEquipItemAction);
					break;
				default:
					this.EquipCostume(pEquip, pParts, pID, pEquipItemAction);
					break;
			}

			// The follow-up motion runs only when equipping with pPlayMotion. The e part uses
			// costume motion 5, the o part uses 4, the m part uses MyMotion, and the v part rides
			// the new costume.
			if (pEquip && pPlayMotion != false)
			{
				switch (pParts)
				{
					case UIHelper.PartsCostume.e:
						this.EquipMotion(5, string.Empty);
						break;
					case UIHelper.PartsCostume.o:
						this.EquipMotion(4, string.Empty);
						break;
					case UIHelper.PartsCostume.m:
						this.MyMotion();
						break;
					case UIHelper.PartsCostume.v:
						NetData.Costume costumeFromCostumeEquipItem = null;
						if (string.IsNullOrEmpty(pID) == false)
						{
							costumeFromCostumeEquipItem = new NetData.Costume(pID);
						}
						if (costumeFromCostumeEquipItem != null)
							this.RideMotion(costumeFromCostumeEquipItem.param.costume_id);
						break;
					default:
						NetData.Costume costumeFromClass = null;
						if (string.IsNullOrEmpty(pID) == false)
						{
							costumeFromClass = new NetData.Costume(pID);
						}
						// The motion id from a costume that has a motion is first stored through
						// EquipMotion(bool, ...) and then played. An id without a motion becomes
						// an empty string, which gives a random costume motion.
						EquipMotion(pEquip, costumeFromClass == null || !costumeFromClass.hasMotion ? string.Empty : costumeFromClass.param.set_motion_id, pEquipItemAction);
						EquipMotion(costumeFromClass == null || !costumeFromClass.hasMotion ? string.Empty : costumeFromClass.param.set_motion_id);
						break;
				}
			}
			else if (!pEquip && pParts == UIHelper.PartsCostume.v)
			{
				EquipMotion(string.Empty);
			}
			if (!enabled)
			{
				Hide();
			}
		}

		/// <summary>
		/// With no pID the costume currently in that slot is used, which is the path taken when
		/// unequipping. When the costume or its param is missing, nothing is changed and the
		/// callback is not invoked.
		/// </summary>
		private void EquipCostume(bool pEquip, UIHelper.PartsCostume pParts, string pID, Action<UIHelper.PartsCostume, bool> pEquipItemAction)
		{
			NetData.Costume costume = null;
			if (!string.IsNullOrEmpty(pID))
			{
				costume = new NetData.Costume(pID);
			}
			else if (this.avatarBase.costumeInv.ContainsKey(pParts))
			{
				costume = this.avatarBase.costumeInv[pParts];
			}
			if (costume == null || costume.param == null)
			{
				return;
			}
			int set_id = costume.param.set_id;
			if (pEquip)
			{
				// For a set costume (set_id > 0), every slot the set covers is unequipped first.
				// The id of whatever occupies that slot is used, and each recursive call also
				// fires its own callbacks. For a single piece only its own slot is cleared.
				if (set_id > 0)
				{
					List<AvatarCostumeParam> avatarCostumeParamList = NetTable.GetAvatarCostumeParamListSetID(set_id);
					List<UIHelper.PartsCostume> list = new List<UIHelper.PartsCostume>();
					for (int i = 0; i < avatarCostumeParamList.Count; i++)
					{
						list.Add(avatarCostumeParamList[i].parts);
					}
					for (int i = 0; i < list.Count; i++)
					{
						UIHelper.PartsCostume partsCostume = list[i];
						if (this.avatarBase.costumeInv.ContainsKey(partsCostume))
						{
							EquipCostume(false, list[i], this.avatarBase.costumeInv[partsCostume].ID, pEquipItemAction);
						}
					}
				}
				else if (this.avatarBase.costumeInv.ContainsKey(pParts))
				{
					EquipCostume(false, pParts, this.avatarBase.costumeInv[pParts].ID, pEquipItemAction);
				}

				Equip(costume);
			}
			else
			{
				Unequip(costume);
			}

			if (pEquipItemAction == null)
			{
				return;
			}
			// The callback always receives true. For a set it is called once for every part listed
			// in the set, and otherwise only for pParts.
			if (set_id > 0)
			{
				List<AvatarCostumeParam> avatarCostumeParamList2 = NetTable.GetAvatarCostumeParamListSetID(set_id);
				for (int i = 0; i < avatarCostumeParamList2.Count; i++)
				{
					pEquipItemAction(avatarCostumeParamList2[i].parts, true);
				}
			}
			else
			{
				pEquipItemAction(pParts, true);
			}
		}

		private void EquipPet(bool pEquip, string pID, Action<UIHelper.PartsCostume, bool> pEquipItemAction)
		{
			if (pEquip)
			{
				// Equipping sets the pet data and loads it before showing it. Unequipping hides it
				// first and then unloads it. The callback always reports the c part with true.
				NetData.Pet petFromToken = new NetData.Pet(pID);
				if (petFromToken == null)
				{
					return;
				}
				this.SetPet(petFromToken);
				this.ShowPet();
			}
			else
			{
				this.HidePet();
				this.UnsetPet();
			}
			if (pEquipItemAction == null)
			{
				return;
			}
			pEquipItemAction(UIHelper.PartsCostume.c, true);
		}

		private void EquipDjBox(bool pEquip, string pID, Action<UIHelper.PartsCostume, bool> pEquipItemAction)
		{
			if (pEquip)
			{
				NetData.DJBox dJBoxFromToken = new NetData.DJBox(pID);
				if (dJBoxFromToken == null)
				{
					return;
				}
				this.SetDJBox(dJBoxFromToken);
				this.ShowDJBox();
			}
			else
			{
				this.HideDJBox();
				this.UnsetDJBox();
			}
			if (pEquipItemAction == null)
			{
				return;
			}
			pEquipItemAction(UIHelper.PartsCostume.d, true);
		}

		private void EquipEffect(bool pEquip, string pID, Action<UIHelper.PartsCostume, bool> pEquipItemAction)
		{
			if (pEquip)
			{
				NetData.CostumeEffect costumeEffect = new NetData.CostumeEffect(pID);
				if (costumeEffect == null)
				{
					return;
				}
				// The current effect is removed before the new one is set. NewShowHandTail then
				// rebuilds the hand tail at position 0.
				this.UnsetCostumeEffect();
				this.SetConstumeEffect(costumeEffect);
				this.NewShowHandTail();
			}
			else
			{
				this.HideHandtail();
				this.UnsetCostumeEffect();
			}
			if (pEquipItemAction == null)
			{
				return;
			}
			pEquipItemAction(UIHelper.PartsCostume.o, true);
		}

		private void EquipEmot(bool pEquip, string pID, bool pShowBubble, Action<UIHelper.PartsCostume, bool> pEquipItemAction)
		{
			if (pEquip)
			{
				// An id with no emoticon entry returns before the callback. Unequipping copies the
				// logged-in user's costume.e back. The callback reports the e part with false,
				// unlike the costume paths.
				var emotionParam = NetTable.GetEmoticonParamKey(pID);
				if (emotionParam == null)
					return;

				avatarBase.costume.e = pID;
			}
			else
			{
				avatarBase.costume.e = NetManager.user.costume.e;
			}

			if (pEquipItemAction == null)
				return;

			pEquipItemAction(UIHelper.PartsCostume.e, false);
		}

		private void EquipMotion(bool pEquip, string pID, Action<UIHelper.PartsCostume, bool> pEquipItemAction)
		{
			if (pEquip)
			{
				// An id with no motion entry returns before the callback. Unequipping copies the
				// logged-in user's costume.m back. The callback reports the m part with false.
				var motionParam = NetTable.GetMotionParam(pID);
				if (motionParam == null)
					return;

				this.avatarBase.costume.m = pID;
			}
			else
			{
				avatarBase.costume.m = NetManager.user.costume.m;
			}

			if (pEquipItemAction == null)
				return;

			pEquipItemAction(UIHelper.PartsCostume.m, false);
		}
	}
}
