/*
 * Base for avatar preview windows whose slot and part hooks are empty here and filled in by
 * subclasses; SetMode only forwards to BuildElementParts. SetAvatarObject destroys any earlier
 * controller, creates a new one under this window, hands it to the optional gesture, hides it and
 * starts OnWaitAndShow. That coroutine shows the avatar, waits 0.3 seconds, plays the jump-down
 * motion and only then lets gestures work again. OnLeave destroys the controller and deactivates
 * the window.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GameLib;

public class BaseAvatarWindow : UIBehaviour
{
    public enum Mode
    {
        Costume, // 코스튬 교체
        DJBox,   // DJBox 교체
        Etc,
        Ride,    // 탈 것 교체
    }

    public AvatarGesture gesture;

    /// <summary>
    /// Nothing in this class assigns showingMode.
    /// </summary>
    protected Mode              showingMode;
    protected AvatarBase        ownBaseAvatar;
    protected AvatarController  avatarController;

    public virtual void OnShowMotion( string id )
    {
        avatarController.MyMotion( id, false, false );
    }

    public void SetPosition(Vector2 position)
    {
        RectTransform rectTransform = transform.GetComponent<RectTransform>();
        rectTransform.anchoredPosition = position;
    }

    public void SetMode(Mode showMode, UIHelper.PartsCostume parts = UIHelper.PartsCostume.w)
    {
        BuildElementParts(showMode, parts);
    }

    public virtual void OnEnter()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Does nothing while inactive, so repeated calls are harmless; otherwise it drops the base
    /// avatar reference and destroys the controller so the next SetAvatarObject starts fresh.
    /// </summary>
    public virtual void OnLeave()
    {
        if ( gameObject.activeSelf )
        {
            if (ownBaseAvatar != null)
            {
                ownBaseAvatar = null;
            }

            if (avatarController != null)
            {
                DestroyImmediate(avatarController.gameObject);
                avatarController = null;
            }

            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The gesture reference is optional; blocking also resets the avatar's size through it.
    /// </summary>
    public void SetPreventGesture(bool prevent)
    {
        if (gesture == null)
        {
            return;
        }
        gesture.SetPrevent(prevent);

        if ( prevent )
        {
            gesture.ResetAvatarSize();
        }
    }

    /// <summary>
    /// Neither this nor AvatarUpdate checks for null, so call them only between SetAvatarObject and
    /// OnLeave.
    /// </summary>
    public void BackAvatar()
    {
        avatarController.SyncToAvatarBase();
    }

    public void AvatarUpdate()
    {
        avatarController.SyncToAvatar();
    }

    protected virtual void SetAvatarObject(AvatarBase baseAvatar)
    {
        // Gestures stay blocked during the swap and until OnWaitAndShow finishes.
        SetPreventGesture(true);

        if (avatarController != null)
        {
            DestroyImmediate(avatarController.gameObject);
            avatarController = null;
        }

        avatarController = AvatarFactory.CreateAvatar(baseAvatar, true);
        avatarController.transform.parent = transform;
        avatarController.transform.localPosition = new Vector3(-225.0f, -205.0f, 1f);
        avatarController.SetUIDefaultAvatarTransform();

        /* 참조가 있다면 생성된 Avatar 전달 */
        if (gesture != null)
        {
            gesture.avatar = avatarController;
        }

        // Taken from the new controller rather than from the argument.
        ownBaseAvatar = avatarController.avatarBase;

        // Hidden here so that the coroutine is what makes it visible.
        avatarController.Hide();

        StartCoroutine(OnWaitAndShow());
    }

    protected virtual IEnumerator OnWaitAndShow()
    {
        if (avatarController != null)
        {
            avatarController.Show();
            yield return WaitSecond.Get(0.3f);
            avatarController.JumpDownAndMyMotion( true );
        }
        // Runs even when no controller exists, so gestures are never left blocked by that case.
        SetPreventGesture(false);
    }

    protected virtual void BuildElementParts(Mode mode, UIHelper.PartsCostume parts) { }
    protected virtual void ResetAllSlot() { }
    protected virtual void RefreshAllItemSlot(bool pAllowClick, bool pEmptySlot = false) { }
    protected virtual void UpdateItemSlot(UIHelper.PartsCostume pParts, bool pAllowClick, bool pEmptySlot = false) { }
}
