/*
 * Turns pointer input on an avatar into transform changes: one-pointer drags spin it about the
 * vertical axis, two-finger pinches scale it, and a click that is not part of a drag plays its own
 * motion. Drag begin and end set a flag that blocks clicks, while SetPrevent and SetCoupleMode let
 * outside code switch gestures off. Angle and scale build up in fields across events, so
 * ResetAvatarSize has to resync them after the avatar transform is reset.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using GameLib;

public class AvatarGesture : UnityEngine.EventSystems.EventTrigger, UnityEngine.EventSystems.IPointerClickHandler
{
	public AvatarController avatar, coupleAvatar;
	public float returnTime;
	
	private float toAngle;
	private float pinchSum;
	private bool bPrevent, bDragging, bCoupleMode;
	
	public override void OnDrag(PointerEventData eventData) {
		if (avatar == null)
			return;
		if (bPrevent)
			return;
		
		// Pinch scaling is skipped on the main default page and in couple mode.
		if (Input.touchCount == 2) {
			if (UISceneController.Instance.current != null && UISceneController.Instance.current.DEFINE_PAGE == UISceneController.Page.MAIN_DEFAULT)
				return;
			if (bCoupleMode)
				return;

			Touch touch0 = Input.GetTouch(0);
			Touch touch1 = Input.GetTouch(1);
			// Subtracting deltaPosition gives each finger's previous position, so the change in
			// finger spacing is measured across one frame.
			Vector2 beforeTouch0 = touch0.position - touch0.deltaPosition;
			Vector2 beforeTouch1 = touch1.position - touch1.deltaPosition;
			float prevMag = (beforeTouch0 - beforeTouch1).magnitude;
			float currMag = (touch0.position - touch1.position).magnitude;
			float pinchMag = currMag - prevMag;
			pinchSum += pinchMag * 0.2f;
			// Example: fingers spreading 50 px adds 10 to pinchSum, but the uniform scale always
			// stays between 220 and 279.45.
			pinchSum = Mathf.Clamp(pinchSum, 220f, 279.45f);
			avatar.transform.localScale = Vector3.one * pinchSum;
		} else {
			// Example: dragging 100 px to the right lowers toAngle by 40 degrees.
			toAngle += eventData.delta.x * -0.4f;
			// In couple mode the parent transform is rotated instead of the avatar.
			if (!bCoupleMode)
				avatar.transform.localRotation = Quaternion.AngleAxis(toAngle, Vector3.up);
			else
				avatar.transform.parent.localRotation = Quaternion.AngleAxis(toAngle, Vector3.up);
		}
	}
	
	public override void OnBeginDrag(PointerEventData eventData) {
		if (avatar == null)
			return;
		
		bDragging = true;
	}
	
	public override void OnEndDrag(PointerEventData eventData) {
		if (avatar == null)
			return;
		
		bDragging = false;
	}
	
	public override void OnPointerClick(PointerEventData eventData) {
		if (avatar == null)
			return;
		if (bPrevent)
			return;
		// This stops a click from firing when a drag is released.
		if (bDragging)
			return;
		if (bCoupleMode)
			return;
		
		if (avatar.avatarAnimator.IsPlaying("animation_intro_in"))
			return;
		avatar.MyMotion();
	}
	
	
	public void SetCoupleMode(bool bCouple) {
		bCoupleMode = bCouple;
	}
	
	public void SetPrevent(bool prevent) {
		bPrevent = prevent;
	}
	
	public void ResetAvatarSize() {
		if (avatar == null)
			return;
		avatar.SetUIDefaultAvatarTransform();
		// Resyncing pinchSum and toAngle makes later pinches and drags continue from the reset
		// transform instead of jumping back to old values.
		pinchSum = avatar.transform.localScale.x;
		toAngle = 180f;
	}
}
