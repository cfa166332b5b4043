/*
 * Builds the main-screen avatar display, either for one avatar or for a couple. Init registers a
 * chat motion callback and blocks gestures, then SetAvatar picks a coroutine from the user's
 * couple state. Both coroutines place the user's own avatar through CreateMyAvatar. The couple
 * path adds a partner avatar, which it keeps across calls unless MainUIDefault.IsRefreshAvatar
 * asks for a rebuild. OnExit takes the own avatar back out of the scene and restores the parent's
 * rotation.
 */
using System;

using System.Collections;

using System.Collections.Generic;

using UnityEngine;

using UnityEngine.UI;

using UnityEngine.EventSystems;

using GameLib;



public class ElementMainAvatar : UIBehaviour

{



	public Transform avatarParent;



	public AvatarGesture gesture;



	private MainUIDefault defaultPage;

	private AvatarController myAvatar;

	private AvatarController coupleAvatar;



	protected override void OnDisable()

	{

		StopCoroutine("SetSingleAvatar");

		StopCoroutine("SetCoupleAvatar");

	}



	public void Init(MainUIDefault pDefaultPage)

	{

		defaultPage = pDefaultPage;



		// The sender's nickname is dropped; every chat motion is replayed on the local avatar
		// through OnMotion.
		UISceneController.Instance.chatRefer.SetMotionCallBack((string pNick, string pMotionKey) => {

			OnMotion(pMotionKey);

		});



		// Gestures stay blocked until SetSingleAvatar finishes. The couple path keeps them
		// blocked.
		gesture.SetPrevent(true);



		SetAvatar();

	}



	public void OnExit()

	{

		if(coupleAvatar != null)

		{

			myAvatar.ExitCoupleMode();

		}



		if(myAvatar != null)

		{

			GameObject.DestroyImmediate(myAvatar.gameObject);

			myAvatar = null;

		}



		// Turns the parent 180 degrees about Y once the avatar is destroyed.
		avatarParent.localRotation = Quaternion.AngleAxis(180, Vector3.up);

	}



	public void OnMotion(string pMotionKey)

	{

		// Motions are ignored for a coupled user, for a shown couple avatar, or before an own
		// avatar exists.
		if(NetManager.user.couple_seq >= 1)

			return;



		if(coupleAvatar != null || myAvatar == null)

			return;



		myAvatar.MyMotion(pMotionKey, false, false);

	}



	void SetAvatar()

	{

		// The couple layout needs both a couple sequence of 1 or more and a partner whose user_seq
		// is not -1. Otherwise the single layout is used.
		if(NetManager.user.couple_seq >= 1 && NetManager.coupleUser.user_seq != -1)

		{

			StopCoroutine("SetSingleAvatar");

			StopCoroutine("SetCoupleAvatar");

			StartCoroutine(SetCoupleAvatar());

		}

		else

		{

			StopCoroutine("SetSingleAvatar");

			StopCoroutine("SetCoupleAvatar");

			StartCoroutine(SetSingleAvatar());

		}

	}



	void CreateMyAvatar()

	{

		myAvatar = NetManager.MyAvatar;

		myAvatar.transform.SetParent(avatarParent.transform);

		// A male own avatar sits 18 units forward on Z. Any other gender stays at the origin.
		if(NetManager.user.GetGender().Equals(UIHelper.Gender.m.ToString()))

			myAvatar.transform.localPosition = new Vector3(0, 5.7f, 18);

		else

			myAvatar.transform.localPosition = new Vector3(0, 5.7f, 0);

		myAvatar.transform.localScale = new Vector3(360, 360, 360);

		myAvatar.transform.localRotation = Quaternion.AngleAxis(0, new Vector3(0,1,0));



		myAvatar.HidePet();

		myAvatar.HideDJBox();

		myAvatar.HideProfile();

		if(!string.IsNullOrEmpty(myAvatar.avatarBase.costume.v))

		{

			myAvatar.ShowVehicle();

		}



		// Coupled users never show a vehicle, even when the costume defines one.
		if(NetManager.user.couple_seq >= 1)

		{

			myAvatar.HideVehicle();

		}



		// The avatar is kept hidden until the coroutine calls Show.
		myAvatar.gameObject.SetActive(false);

	}



	IEnumerator SetSingleAvatar()

	{

		if(coupleAvatar != null)

		{

			GameObject.DestroyImmediate(coupleAvatar.gameObject);

			coupleAvatar = null;

			MainUIDefault.IsRefreshAvatar = false;

		}



		CreateMyAvatar();



		gesture.avatar = myAvatar;

		gesture.SetCoupleMode(false);

		// The single avatar is shown 0.3 seconds after it is placed. It then jumps down, and
		// gestures are unblocked after that.
		yield return WaitSecond.Get(0.3f);



		myAvatar.Show();

		myAvatar.JumpDownAndMyMotion(true, null);

		gesture.SetPrevent(false);

	}



	IEnumerator SetCoupleAvatar()

	{

		CreateMyAvatar();

		yield return null;



		AvatarBase coupleBase = new AvatarBase(NetManager.coupleUser);

		var isWoman = coupleBase.GetGender().Equals(UIHelper.Gender.m.ToString());



		// An existing partner avatar is reused unless the refresh flag is set. Creating a new one
		// clears the flag.
		if(coupleAvatar != null && MainUIDefault.IsRefreshAvatar)

		{

			GameObject.DestroyImmediate(coupleAvatar.gameObject);

			coupleAvatar = null;

		}



		if(coupleAvatar == null)

		{

			MainUIDefault.IsRefreshAvatar = false;

			coupleAvatar = AvatarFactory.CreateAvatar(coupleBase, true);

			coupleAvatar.transform.SetParent(avatarParent.transform);

			// isWoman is true when the partner's gender string equals m. That partner sits at Z
			// -18, opposite the +18 used for a male own avatar.
			if(isWoman)

				coupleAvatar.transform.localPosition = new Vector3(0, 5.7f, -18);

			else

				coupleAvatar.transform.localPosition = new Vector3(0, 5.7f, 0);

			coupleAvatar.transform.localScale = new Vector3(360, 360, 360);

			coupleAvatar.transform.localRotation = Quaternion.AngleAxis(0, new Vector3(0,1,0));



			coupleAvatar.HidePet();

			coupleAvatar.HideDJBox();

			coupleAvatar.HideVehicle();

		}



		coupleAvatar.gameObject.SetActive(false);



		// Gestures are detached and blocked in couple mode. Only ReadyCoupleMode drives the pair.
		gesture.avatar = null;

		gesture.SetPrevent(true);

		gesture.SetCoupleMode(true);



		myAvatar.Show();

		coupleAvatar.Show();

		myAvatar.ReadyCoupleMode(coupleAvatar, NetManager.user.isMarriage, false);



		yield return WaitSecond.Get(3f);

	}

}
