/*
 * Shows the player's own shared avatar in an avatar bag window, placed at a fixed spot and entered
 * into common mode once the base class's delayed reveal finishes. ShowAvatar also shows the
 * vehicle and plays the ride motion for the costume, while HideAvatar and OnLeave exit common
 * mode. OnLeave, ShowAvatar and HideAvatar use avatarController without a null check, so
 * InitAvatar must run first.
 */
using UnityEngine;
using System.Collections;

using GameLib;
using static GameLib.NetData;

public class ExtendAvatarBag : BaseAvatarWindow {

	public override void OnLeave()
	{
		avatarController.ExitCommonMode();
		base.OnLeave();
	}
	
	public void InitAvatar()
	{
		if (avatarController != null)
		{
			avatarController.ExitCommonMode();
		}
		SetAvatar();
	}
	
	public void ShowAvatar()
	{
	    avatarController.Show();
	    avatarController.ReadyCommonMode(false);
	    avatarController.ShowVehicle();
	    avatarController.RideMotion(avatarController.avatarBase.costume.v);
	}
	
	public void HideAvatar()
	{
	    avatarController.ExitCommonMode();
	    avatarController.Hide();
	}
	
	private void SetAvatar() {
		SetAvatarObject();
	}
	
	/// <summary>
	/// Destroys any other avatar held before and takes the shared player avatar instead.
	/// </summary>
	protected override void SetAvatarObject(AvatarBase baseAvatar = null)
	{
		SetPreventGesture(true);
		
		// The shared NetManager.MyAvatar is never destroyed here, because it is reused rather than
		// owned by this window.
		if (avatarController != null && avatarController != NetManager.MyAvatar)
		{
			DestroyImmediate(avatarController.gameObject);
			avatarController = null;
		}
		
		avatarController = NetManager.MyAvatar;
		
		// Reparenting moves the shared avatar out of wherever it was shown before, so other
		// windows must position it again.
		avatarController.transform.parent = this.transform;
		avatarController.transform.localPosition = new Vector3(189f, -233f, 1f);
		avatarController.SetUIDefaultAvatarTransform();
		
		gesture.avatar = avatarController;
		ownBaseAvatar = avatarController.avatarBase;
		avatarController.Hide();
		StartCoroutine(OnWaitAndShow());
	}
	
	override protected IEnumerator OnWaitAndShow()
	{
	    // Common mode is entered only after the base coroutine completes.
	    yield return StartCoroutine( base.OnWaitAndShow() );
	    avatarController.ReadyCommonMode(false);
	}
}
