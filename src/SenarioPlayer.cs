/*
 * Runs scenario scenes and also handles scenes opened from outside the story flow. Scenes called
 * from STORY defer to the base class for loading and leaving, while other scenes load the stage
 * script picked by EventStoryForm.EnterTo and return to the EventStoryStage scene. Init clears
 * setDataComplete; SetData runs the base setup, then starts the talk BGM, and only then sets the
 * flag. SpawnAvatar places an avatar at x -2 or +2 for its side, and ScreenOutAvatar slides it
 * back to that x before setting isLComplete or isRComplete.
 */
using GameLib;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SenarioPlayer : UISenario
{
    /// <summary>
    /// Cleared in Init and set only after SetData has run the base setup and started the BGM, so it
    /// shows that loading for the current run is finished.
    /// </summary>
    public bool setDataComplete;

	/// <summary>
	/// Story scenes fall back to the base leave behavior. Every other scene stops all tweens
	/// and coroutines before changing scene, so no pending screen-out callback runs against objects
	/// from the scene being left.
	/// </summary>
	public override void OnLeave()
	{
        switch (curCalledScene)
        {
            case CalledScene.STORY: 
                {
                    base.OnLeave();
                }
                break;

            default: 
                {
                    isMoving = true;

                    LeanTween.cancelAll();
                    StopAllCoroutines(); // all coroutine off

                    DynamicEnvironment.CurQualityMode = UIHelper.QualityMode.EVENT_STORY;

                    UISceneController.Instance.ChangeScene(UISceneController.Scene.EventStoryStage, true);
                }
                break;
        }
	}

    public override void Init(CalledScene pCalledScene)
    {
        setDataComplete = false;

        // Cleared before base.Init so a true value left from an earlier run is not read as
        // finished for this one.
        base.Init(pCalledScene);
    }

    protected override IEnumerator SetData()
    {
        // Waits for the base SetData coroutine to finish before starting the BGM and setting the
        // flag.
        yield return StartCoroutine(base.SetData());

        SingletonWithMono<SoundManager>.Instance.PlayBgmByName(SoundManager.SfxName.talk_bgm);

        setDataComplete = true;
    }

    protected override void LoadSenarioData()
    {
        switch (curCalledScene)
        {
            case CalledScene.STORY:
                {
                    base.LoadSenarioData();
                }
                break;

            default:
                {
                    // The resource name comes from STAGE_PREFIX formatted with the heroine and
                    // stageIndex of EventStoryForm.EnterTo; its text is decoded with NJson into a
                    // Senario, whose bgName then selects the background sprite.
                    senario = NJson.Decode<Senario>(ResourceManager.LoadSenario(string.Format(STAGE_PREFIX, EventStoryForm.EnterTo.heroine, EventStoryForm.EnterTo.stageIndex)).text);
                    bg.sprite = ResourceManager.LoadSenarioTexture(senario.bgName);
                    txtDialogue.text = string.Empty;
                }
                break;
        }
    }

    protected override void ScreenOutAvatar(AvatarController avatar, Direction direction)
    {
        // When there is no avatar to move, the side's completion flag is still set, so that side
        // reports done just as it does after a finished slide.
        if (avatar == null || avatar.gameObject == null)
        {
            if (direction == Direction.LEFT)
            {
                isLComplete = true;
            }
            else
            {
                isRComplete = true;
            }

            return;
        }

        AvatarController tempAvatar = avatar;
        // Slides to x -2 on the left or +2 on the right, the same x that SpawnAvatar uses, over
        // screenOutTime with easeInSine; the completion flag is set only in the callback, after
        // the slide ends.
        LeanTween.moveX(tempAvatar.gameObject, direction == Direction.LEFT ? -2.0f : 2.0f, screenOutTime).setEase(LeanTweenType.easeInSine).setOnComplete(() =>
        {
            // An avatar whose user_seq matches the logged-in user is only hidden, because
            // SpawnAvatar reuses NetManager.MyAvatar for that user; all other avatars are
            // destroyed.
            if (avatar.avatarBase.user_seq == NetManager.user.user_seq)
            {
                tempAvatar.Hide();
            }
            else
            {
                DestroyImmediate(tempAvatar.gameObject);
                DestroyImmediate(tempAvatar);
            }

            if (direction == Direction.LEFT)
            {
                isLComplete = true;
            }
            else
            {
                isRComplete = true;
            }
        });
    }

    protected override void SpawnAvatar(Direction direction, string pEnterAvatar)
    {
        AvatarController avatar = null;

        bool isMe;

        // The None name spawns nothing and leaves avatarLeft, avatarRight and the name labels as
        // they were.
        if (pEnterAvatar == UIHelper.SenarioAvatar.None.ToString())
        {
            return;
        }

        if (pEnterAvatar == UIHelper.SenarioAvatar.UserAvatar.ToString())
            isMe = true;
        else
            isMe = false;

        if (isMe)    // Use User Avatar
        {
            // Tutorial mode builds a fresh default avatar: a sex equal to the m gender name gives
            // default_male, and any other value gives default_female.
            if (useTuto)
            {
                string defaultAvatarName = string.Empty;
                if (NetManager.user.sex ==  UIHelper.Gender.m.ToString())
                {
                    defaultAvatarName = "default_male";
                }
                else
                {
                    defaultAvatarName = "default_female";
                }

                AvatarBase avatarBase = new AvatarBase(NetTable.GetNPCParam(defaultAvatarName));
                avatar = AvatarFactory.CreateAvatar(avatarBase);
                avatar.Show();
            }
            else
            {
                // Outside the tutorial, the existing MyAvatar object is reused and shown instead
                // of a new one being created.
                avatar = NetManager.MyAvatar;
                avatar.Show();
            }
        }
        else        // Use Npc Avatar
        {
            AvatarBase avatarBase = new AvatarBase(NetTable.GetNPCParam(pEnterAvatar)); 
            avatar = AvatarFactory.CreateAvatar(avatarBase);
        }

        // The sides mirror each other: the left gets a 130 degree yaw at (-2, -1, 3), the right
        // gets 230 degrees at (2, -1, 3), and both are scaled to 0.85.
        avatar.transform.localRotation = Quaternion.AngleAxis(direction == Direction.LEFT ? 130.0f : 230.0f, Vector3.up);
        avatar.transform.localPosition = new Vector3(direction == Direction.LEFT ? -2.0f : 2.0f, -1.0f, 3.0f);
        avatar.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);

        string name;
        if (isMe)
        {
            // The user's nickname is used even for the tutorial default avatar; NPCs take the
            // title from their object text entry.
            name = NetManager.user.nickname;
        }
        else
        {
            name = NetTable.GetObjectTextParam(pEnterAvatar).title;
        }

        if (direction == Direction.RIGHT)
        {
            avatarRight = avatar;
            txtRName.text = name;
        }
        else
        {
            avatarLeft = avatar;
            txtLName.text = name;
        }
    }
}
