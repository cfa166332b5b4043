/*
 * Shows a searched user's avatar, or an empty placeholder when there is no user. Init sets up the
 * background, builds the avatar and places it on this window's layer, and OnLeave stops coroutines
 * and leaves common mode before the base class cleans up.
 */
using UnityEngine;

public class ExtendAvatarSearch : BaseAvatarWindow
{
	[SerializeField] private GameObject emptyAvatar;
    [SerializeField] private AvatarBackground avatarBackground;

    public void Init(GameLib.NetData.User pUser)
	{
		emptyAvatar.SetActive(pUser == null);

        OnEnter();

		// The placeholder's active state decides whether the avatar is built.
		if(emptyAvatar.activeInHierarchy)
		{
			avatarBackground.SetData(string.Empty, true, true);
			return;
		}

        avatarBackground.SetData(pUser.deco.r, true, true);

		//유저 아바타
		ownBaseAvatar = new GameLib.AvatarBase(pUser);
		SetAvatarObject(ownBaseAvatar);
		avatarController.HideVehicle();

		avatarController.ReadyCommonMode(false);
        // The avatar is moved onto this window's layer so that the window's camera renders it.
        GameLib.UIHelper.ChangeLayer(avatarController.transform, gameObject.layer);
        avatarController.transform.localPosition = new Vector3(0f, -170f, -300f);
	}

	public override void OnLeave()
	{
		StopAllCoroutines();

		// The avatar controller is checked here because it may not exist, for example after a
		// placeholder-only Init.
		if (avatarController != null)
		{
			avatarController.ExitCommonMode();
		}
		
		base.OnLeave();
	}
}
