/*
 * Turns one drag into at most one swipe direction. OnBeginDrag records the start point, each
 * OnDrag measures the distance on the axis set by Init, and the first time that distance passes
 * detectDistance the listener from SetSwipeListener is called once. A drag then stays ignored
 * until the next begin-drag, and leaving the object cancels it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Must share its GameObject with a ScrollRectBase.
/// </summary>
[RequireComponent(typeof(ScrollRectBase))]
public class SwipeDetector : MonoBehaviour, IDragHandler, IBeginDragHandler, IPointerExitHandler
{
    public void OnDrag(PointerEventData eventData)
    {
        // Drag events keep arriving after a swipe fired; bDrag filters them out.
        if(bDrag) CalcSwipeDirection(eventData.position);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        bDrag = true;
        startVec = eventData.position;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        bDrag = false;
    }

	public void SetSwipeListener(OnSwipeCallback pCallback)
    {
		onSwipeCallback = pCallback;
    }

	public void Init(SwipeMode pMode)
    {
		swipeMode = pMode;
	}

	/// <summary>
	/// With detectDistance 50 and a start at x=100, a pointer at x=160 gives 100-160=-60, below
	/// -50, so RIGHT fires; at x=140 nothing happens yet. Screen y grows upward, so moving up gives
	/// UP.
	/// </summary>
	void CalcSwipeDirection(Vector2 pDestVec)
	{
		var direction = SwipeDirection.NONE;

		switch (swipeMode)
		{
			case SwipeMode.HORIZONTAL:
				if (startVec.x - pDestVec.x < -detectDistance) direction = SwipeDirection.RIGHT;
                else if (startVec.x - pDestVec.x > detectDistance) direction = SwipeDirection.LEFT;
				break;

			case SwipeMode.VERTICAL:
				if(startVec.y - pDestVec.y < -detectDistance) direction = SwipeDirection.UP;
                else if (startVec.y - pDestVec.y > detectDistance) direction = SwipeDirection.DOWN;
				break;

		}

        if(direction != SwipeDirection.NONE)
        {
            if(onSwipeCallback != null) onSwipeCallback(direction);
            // Ends the gesture so one drag yields a single callback.
            bDrag = false;
        }
    }

	public enum SwipeDirection { NONE, UP, DOWN, LEFT, RIGHT };
	public enum SwipeMode { HORIZONTAL, VERTICAL };
    public delegate void OnSwipeCallback(SwipeDirection pDirection);
    
    private OnSwipeCallback onSwipeCallback;

    /// <summary>
    /// A distance of 0 fires on the first pixel of movement.
    /// </summary>
    public int detectDistance;

	private SwipeMode swipeMode;
    private Vector2 startVec;
	private bool bDrag = false;
}
