/*
 * Reports a horizontal drag as a fixed left or right direction plus its accumulated movement.
 * Begin drag records the first delta and resets state, the first differing horizontal delta picks
 * the direction, later deltas are summed and passed to the callback, and end drag clears the
 * direction.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragDirection : EventTrigger
{
	public enum Direction
	{
		NONE,
		LEFT,
		RIGHT
	}

	public delegate void OnFinishDrag(Direction pDir, Vector2 pSt, Vector2 pDeltaSum);
	public delegate void OnCallbackBeginDrag();

	private OnFinishDrag			callback;
	private OnCallbackBeginDrag		callbackBegin;

	private Direction		jugementDir;

	#region Drag Point
	private Vector2 stDrag;
	private Vector2 sumDrag;
	#endregion
	
	public override void OnDrag(PointerEventData eventData)
	{
		Vector2 delta = eventData.delta;

		if(jugementDir == Direction.NONE)
		{
			// A move whose x matches the starting delta is ignored, so the direction waits for a
			// change. With a start of (4,0), a move of (4,1) is skipped.
			if(stDrag.x.Equals(delta.x)) return;

			// The sign of delta.x picks the direction, and zero or negative counts as LEFT. This
			// deciding delta is not added to the sum.
			jugementDir = delta.x > 0 ? Direction.RIGHT : Direction.LEFT;
			
			sumDrag = Vector2.zero;
		}
		else
		{
			// Continuing the example, after LEFT a move of (-3,1) makes the sum (-3,1), which is
			// passed with the start (4,0).
			sumDrag += delta;
			if(callback != null) callback(jugementDir, stDrag, sumDrag);
		}
	}
	
	public override void OnBeginDrag(PointerEventData eventData)
	{
		jugementDir = Direction.NONE;
		stDrag = eventData.delta;
		sumDrag = Vector2.zero;

		if(callbackBegin != null) callbackBegin();
	}
	
	public override void OnEndDrag(PointerEventData eventData)
	{
		jugementDir = Direction.NONE;
		sumDrag = Vector2.zero;
	}
	
	public void SetDragListenner(OnFinishDrag pCallback)
	{
		callback = pCallback;
	}

	public void SetBeginDragListenner(OnCallbackBeginDrag pCallback)
	{
		callbackBegin = pCallback;
	}
}
