/*
 * Places up to three team avatars of the event story form's team under this UI object, each slot
 * at a fixed position and scale, and reveals each one after a short delay with a jump-down motion.
 * SetMainAvatar rebuilds the team with a new leader and empties both side slots before showing the
 * leader, while SetTeamMemberAvatar fills one slot and shows it. Every method reaches the team
 * through the static EventStoryForm.EnterTo and its myTeam. SetMainAvatar and ResetTeam check both
 * for null, and DestroyAvatars checks only the form.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

using GameLib;
using static GameLib.NetData;

public class EventStoryTeamAvatar : UIBehaviour
{
	/// <summary>
	/// These arrays are indexed by the slot cast from UIHelper.Avatar, so slot values must stay
	/// within 0..2; for example, index 1 is placed at (-379, -217) with scale 210.
	/// </summary>
	static float[] AVATARPOS_X = new float[] { -229f, -379f, -79f };
	static float[] AVATARPOS_Y = new float[] { -266f, -217f, -217f };
	static float[] AVATARROT_SCALE = new float[] { 230f, 210f, 210f };
	
	protected override void OnEnable()
	{
		base.OnEnable();
	}

	public void SetStageInfo(EventStoryParam param)
	{
		if( param == null )
		{
			return;
		}
	}

	public void SetMainAvatar(User mainAvatar)
	{
		ResetTeam(mainAvatar);
		if( EventStoryForm.EnterTo == null || EventStoryForm.EnterTo.myTeam == null ) return;
		ShowAvatar(UIHelper.Avatar.Leader);
	}
	
	public void SetTeamMemberAvatar(User memberAvatar, UIHelper.Avatar position)
	{
		AvatarBase avatarBase = new AvatarBase(memberAvatar);
		EventStoryForm.EnterTo.myTeam.EnterTo(AvatarFactory.CreateAvatar(avatarBase, true), (int)position);
		ShowAvatar(position);		
	}
	
	public void SetTeamMemberName(User memberAvatar1, User memberAvatar2)
	{
		// This rewrites the nickname in place on the passed User objects, and only for negative
		// user_seq values with the "npc0" prefix. Both arguments must be non-null.
		if (memberAvatar1.user_seq < 0 && memberAvatar1.nickname.StartsWith("npc0")){
			memberAvatar1.nickname = NetTable.GetObjTxtTitle(memberAvatar1.nickname);
		}

		if (memberAvatar2.user_seq < 0 && memberAvatar2.nickname.StartsWith("npc0")){
			memberAvatar2.nickname = NetTable.GetObjTxtTitle(memberAvatar2.nickname);
		}
	}
	
	public void SetEmptyAvatar(UIHelper.Avatar position)
	{
		EventStoryForm.EnterTo.myTeam.ReleaseMember((int)position);
	}
	
	private void ShowAvatar(UIHelper.Avatar position)
	{
		int avatarIdx = (int)position;
		// The slot must already hold a member, from ResetTeam or SetTeamMemberAvatar; otherwise
		// the transform access below fails.
		AvatarController avatarController = EventStoryForm.EnterTo.myTeam.member[avatarIdx];
		
		this.gameObject.SetActive(true);
		avatarController.transform.SetParent(this.gameObject.transform);
		avatarController.transform.localPosition = new Vector3(AVATARPOS_X[avatarIdx], AVATARPOS_Y[avatarIdx], 1f);
		avatarController.transform.localScale = new Vector3(AVATARROT_SCALE[avatarIdx], AVATARROT_SCALE[avatarIdx], AVATARROT_SCALE[avatarIdx]);
		avatarController.transform.localRotation = Quaternion.AngleAxis(180f, new Vector3(0f, 1f, 0f));
		
		// The avatar stays hidden while it is reparented and placed, and OnWaitAndShow reveals it
		// 0.3 seconds later.
		avatarController.Hide();
		avatarController.HideVehicle();
		StartCoroutine(OnWaitAndShow(avatarController, avatarIdx));
	}
	
	private IEnumerator OnWaitAndShow(AvatarController avatarController, int avatarIdx)
	{
		if( avatarController != null )
		{
			yield return WaitSecond.Get(0.3f);
			
			// This is checked again after the wait because the controller may have been destroyed
			// meanwhile, and Unity compares destroyed objects as equal to null.
			if( avatarController != null )
			{
				avatarController.Show();
				avatarController.JumpDownAndMyMotion(true);
				
				yield return null;
			}
		}
	}
	
	public void OnEnter()
	{
		this.gameObject.SetActive(true);
	}
	
	public void ResetTeam(User mainAvatar)
	{
		// Does nothing while no event story form or team exists; SetMainAvatar then shows no avatar.
		if( EventStoryForm.EnterTo == null || EventStoryForm.EnterTo.myTeam == null ) return;
		AvatarBase avatarBase = new AvatarBase(mainAvatar);

		// Each call creates a fresh leader avatar, and releasing the left and right slots keeps
		// members of a previous team from remaining on screen.
		EventStoryForm.EnterTo.myTeam.EnterTo(AvatarFactory.CreateAvatar(avatarBase, true), (int)UIHelper.Avatar.Leader);
		EventStoryForm.EnterTo.myTeam.ReleaseMember((int)UIHelper.Avatar.Left);
		EventStoryForm.EnterTo.myTeam.ReleaseMember((int)UIHelper.Avatar.Right);
	}

	public void DestroyAvatars()
	{
		if( EventStoryForm.EnterTo != null )
		{
			EventStoryForm.EnterTo.myTeam.ReleaseTeam();
		}
	}

	public void OnLeave()
	{
		this.gameObject.SetActive(false);
	}
}
