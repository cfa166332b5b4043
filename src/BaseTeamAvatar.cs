/*
 * Shows a story stage's title and up to three team avatars, which live in the shared team reached
 * through BaseStageForm<StageForm>.EnterTo.myTeam. SetMainAvatar calls ResetTeam, which puts the
 * main avatar in slot 0 and releases slots 1 and 2, then shows it; SetTeamMemberAvatar fills one
 * slot. ShowAvatar reads the controller back from the team slot, reparents it here, places it from
 * the static tables, hides it and schedules OnWaitAndShow after 0.3 seconds, which shows it and
 * plays the jump-down motion.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using GameLib;

public class BaseTeamAvatar : UIBehaviour
{
    public Text txtStageNum;
    public Text txtStageName;
    
    /// <summary>
    /// These tables are indexed by slot number. Slot 0 sits between the others, with X -229 against
    /// -379 and -79, lower with Y -266 against -217, and larger with a scale of 230 against 210.
    /// </summary>
    private static float[] AVATARPOS_X;
    private static float[] AVATARPOS_Y;
    private static float[] AVATARROT_SCALE;

    static BaseTeamAvatar()
    {
        AVATARPOS_X = new float[] { -229f, -379f, -79f };
        AVATARPOS_Y = new float[] { -266f, -217f, -217f };
        AVATARROT_SCALE = new float[] { 230f, 210f, 210f };
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    public void SetStageInfo(StoryParam param)
    {
        if (param == null)
        {
            return;
        }

        if (txtStageNum != null)
        {
            // The format text from the UI table is filled with the mode text, the episode and the
            // stage.
            txtStageNum.text = string.Format(NetTable.GetUITxt("story_common_title"), UIHelper.GetModeText(param.storytype), param.episode, param.stage);
        }

        if (txtStageName != null)
        {
            txtStageName.text = param.title;
        }
    }

    public void SetMainAvatar(NetData.User mainAvatar)
    {
        ResetTeam(mainAvatar);
        ShowAvatar(UIHelper.Avatar.Leader);
    }

    public void SetTeamMemberAvatar(NetData.User memberAvatar, UIHelper.Avatar position)
    {
        // For a negative user_seq whose nickname starts with "npc0", the nickname is replaced by a
        // title from the object text table. This changes the caller's object.
        if( memberAvatar.user_seq < 0 )
        {
            if (memberAvatar.nickname.StartsWith("npc0"))
            {
                memberAvatar.nickname = NetTable.GetObjTxtTitle(memberAvatar.nickname);
            }
        }

        AvatarBase teamMemberAvatarBase = new AvatarBase(memberAvatar);
        BaseStageForm<StageForm>.EnterTo.myTeam.EnterTo(AvatarFactory.CreateAvatar(teamMemberAvatarBase, true) ,(int) position);
        ShowAvatar(position);
    }

    public void SetEmptyAvatar(UIHelper.Avatar position)
    {
        // This only releases the team slot; this view is not touched.
        BaseStageForm<StageForm>.EnterTo.myTeam.ReleaseMember((int) position);
    }

    private void ShowAvatar(UIHelper.Avatar position)
    {
        int avatarIdx = (int)position;
        // The controller is read from the team slot, so whatever that slot holds is what gets
        // shown.
        AvatarController controll = BaseStageForm<StageForm>.EnterTo.myTeam.member[avatarIdx];
        controll.HideVehicle();
        gameObject.SetActive(true);
        controll.transform.SetParent(gameObject.transform);
        controll.transform.localPosition = new Vector3(AVATARPOS_X[avatarIdx], AVATARPOS_Y[avatarIdx], 1f);
        controll.transform.localScale = new Vector3(AVATARROT_SCALE[avatarIdx], AVATARROT_SCALE[avatarIdx], AVATARROT_SCALE[avatarIdx]);
        controll.transform.localRotation = Quaternion.AngleAxis(180f, new Vector3(0, 1, 0));
        controll.Hide();

        // The delayed call is tied to this gameObject and captures the controller.
        LeanTween.delayedCall(gameObject, 0.3f, () => OnWaitAndShow(controll, avatarIdx));
    }

    private void OnWaitAndShow(AvatarController avatarController, int avatarIdx)
    {
        // Unity's == also treats a destroyed object as null, so a controller destroyed during the
        // delay is skipped.
        if (avatarController == null)
        {
            return;
        }

        avatarController.Show();
        avatarController.JumpDownAndMyMotion(false);
    }

    public void OnEnter()
    {
        gameObject.SetActive(true);
    }

    public void ResetTeam(NetData.User mainAvatar)
    {
        AvatarBase mainAvatarBase = new AvatarBase(mainAvatar);
        BaseStageForm<StageForm>.EnterTo.myTeam.EnterTo(AvatarFactory.CreateAvatar(mainAvatarBase, true), 0);
        BaseStageForm<StageForm>.EnterTo.myTeam.ReleaseMember(1);
        BaseStageForm<StageForm>.EnterTo.myTeam.ReleaseMember(2);
    }

    /// <summary>
    /// The whole team is released through the shared team object.
    /// </summary>
    public void DestroyAvatars()
    {
        BaseStageForm<StageForm>.EnterTo.myTeam.ReleaseTeam();
    }

    public void OnLeave()
    {
        gameObject.SetActive(false);
    }
}
