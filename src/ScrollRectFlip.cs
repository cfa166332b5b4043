/*
 * A scroll view built on ScrollRectBase that lets content stretch a limited distance past its ends
 * and can snap it to fixed-size slots. SetBase sets this up: it records the flip direction, works
 * out the stretch limit from the two end marker transforms, and places those markers at the
 * content's start and end. While dragging, OnDrag rubber-bands any out-of-bounds offset through
 * CalculateFlipSize. When paging is on, LateUpdate eases released content to the nearest slot and
 * reports a new slot through the flip-begin callback. OnEndDrag asks for more list data when the
 * content is released at either end. While bInitItems is true, drag, scroll, snapping and content
 * moves are skipped.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollRectFlip : ScrollRectBase, IPointerExitHandler, IEventSystemHandler
{
	public enum Flip
	{
		None = 0,
		Left = 1,
		Right = 2,
		Top = 3,
		Bottom = 4,
		Horizontal = 5,
		Vertical = 6
	}

	public delegate void OnFlipBeginCallBack(int targetIdx);

	public delegate void OnRequestListCallBack(bool bMoveNext);

	private OnFlipBeginCallBack flipBeginCallBack;

	private OnRequestListCallBack requestCallBack;

	private Flip flipType;

	private int flipSize;

	private bool isFlip;

	private bool isPaging;

	[SerializeField]
	private bool isCompleteRequest;

	public bool bFocusRemain;

	protected int slotSize;

	public RectTransform ltEndTrs;

	public RectTransform rbEndTrs;

	private bool _InitItems;

	protected int nowViewIdx;

	public bool bInitItems
	{
		get
		{
			return _InitItems;
		}
		set
		{
			_InitItems = value;
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		StopAllCoroutines();
	}

	public void SetFlipBeginListener(OnFlipBeginCallBack callback)
	{
		flipBeginCallBack = callback;
	}

	public void SetCompleteRequestFlag(bool bCompleteRequest)
	{
		isCompleteRequest = bCompleteRequest;
	}

	public void SetRequestListCallBack(OnRequestListCallBack callback)
	{
		requestCallBack = callback;
	}

	public void InitFirstViewIdx(int idx)
	{
		nowViewIdx = idx;
	}

	public virtual void SetBase(Flip pType, bool bPaging, int pSlotSize, int maxItemCount = 1)
	{
		isFlip = true;
		isPaging = bPaging;
		flipType = pType;
		// The limit is twice the marker size: an 80-unit marker gives 160, and a missing marker
		// gives the default 100, so 200. GetFlipSize only reads sizeDelta, so calling it before
		// the markers are positioned is fine.
		flipSize = GetFlipSize(flipType) * 2;
		slotSize = pSlotSize;
		decelerationRate = 0f;
		// LateUpdate also uses elasticity as the SmoothDamp smoothing time, so this value sets how
		// fast pages settle.
		elasticity = 0.06f;
		SetLTEndTrs();
		SetRBEndTrs(maxItemCount);
	}

	public override void OnDrag(PointerEventData eventData)
	{
		if (bInitItems)
		{
			return;
		}
		if (isFlip || isPaging)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			if (!IsActive())
			{
				return;
			}
			if (!m_Dragging)
			{
				return;
			}
			Vector2 localPoint;
			// If the pointer cannot be mapped into the viewport, the content does not move for
			// this event.
			if (RectTransformUtility.ScreenPointToLocalPointInRectangle(base.viewRect, eventData.position, eventData.pressEventCamera, out localPoint))
			{
				base.UpdateBounds();
				Vector2 pointerDelta = localPoint - m_PointerStartLocalCursor;
				Vector2 position = m_ContentStartPosition + pointerDelta;
				// The offset is the correction that would bring the content back inside its
				// bounds. Adding it pins the content to the edge, and CalculateFlipSize then lets
				// it stick out by a damped amount. In non-elastic modes the content stays pinned.
				Vector2 offset = CalculateOffset(position - content.anchoredPosition);
				position += offset;
				if (movementType == MovementType.Elastic && (offset.x != 0f || offset.y != 0f))
				{
					CalculateFlipSize(ref position, offset);
				}
				SetContentAnchoredPosition(position);
			}
		}
		else
		{
			base.OnDrag(eventData);
		}
	}

	protected override void LateUpdate()
	{
		if (bInitItems)
		{
			return;
		}
		base.LateUpdate();
		if (!isPaging)
		{
			return;
		}
		if (m_Dragging)
		{
			return;
		}
		// Snapping waits until the content is back inside its bounds, so it never competes with
		// the elastic return.
		Vector2 boundsOffset = CalculateOffset(Vector2.zero);
		if (boundsOffset != Vector2.zero)
		{
			return;
		}
		Vector2 contentPosition = content.anchoredPosition;
		// Values within 0.001 of the origin count as zero. Content resting exactly at the origin
		// needs no snap.
		contentPosition.x = ((!(Mathf.Abs(contentPosition.x) <= 0.001f)) ? contentPosition.x : 0f);
		contentPosition.y = ((!(Mathf.Abs(contentPosition.y) <= 0.001f)) ? contentPosition.y : 0f);
		if (contentPosition == Vector2.zero)
		{
			return;
		}
		float deltaTime = Time.unscaledDeltaTime;
		float axisPosition = ((!horizontal) ? contentPosition.y : contentPosition.x);
		int slotIndex = Mathf.RoundToInt(axisPosition / (float)slotSize);
		float axisVelocity = ((!horizontal) ? velocity.y : velocity.x);
		// Eases the content toward the nearest whole slot; slotIndex is negative when the
		// content sits below zero, so -2.4 slots rounds to -2.
		float newAxisPosition = Mathf.SmoothDamp(axisPosition, slotIndex * slotSize, ref axisVelocity, elasticity, float.PositiveInfinity, deltaTime);
		// A zero velocity from SmoothDamp means the content already sits on its slot, so nothing
		// is written.
		if (axisVelocity == 0f)
		{
			return;
		}
		if (nowViewIdx != slotIndex)
		{
			nowViewIdx = slotIndex;
			if (flipBeginCallBack != null)
			{
				// The callback gets the absolute slot index, so content moved to -400 with
				// 200-unit slots reports slot 2.
				flipBeginCallBack(Mathf.Abs(slotIndex));
			}
		}
		// Below 0.1 the motion is stopped and the position rounded. On the next frame SmoothDamp
		// then returns zero velocity and the early return above ends the snap.
		if (Mathf.Abs(axisVelocity) <= 0.1f)
		{
			axisVelocity = 0f;
			newAxisPosition = Mathf.RoundToInt(newAxisPosition);
		}
		// Only the velocity along the paging axis is replaced; the other axis keeps its value.
		velocity = new Vector2((!horizontal) ? velocity.x : axisVelocity, (!horizontal) ? axisVelocity : velocity.y);
		if (horizontal)
		{
			contentPosition.x = newAxisPosition;
		}
		else
		{
			contentPosition.y = newAxisPosition;
		}
		SetContentAnchoredPosition(contentPosition);
	}

	private void CalculateFlipSize(ref Vector2 position, Vector2 offset)
	{
		// One-sided types clamp the offset on one side to zero, so only that side stretches. For
		// example, Right keeps only positive offsets, up to flipSize. Horizontal and Vertical
		// stretch both ways. None matches no case, so the offset is not limited before damping.
		switch (flipType)
		{
		case Flip.Right:
			offset.x = Mathf.Min(Mathf.Max(offset.x, 0f), flipSize);
			offset.y = Mathf.Min(Mathf.Max(offset.y, 0f), flipSize);
			break;
		case Flip.Left:
			offset.x = Mathf.Max(Mathf.Min(offset.x, 0f), -flipSize);
			offset.y = Mathf.Max(Mathf.Min(offset.y, 0f), -flipSize);
			break;
		case Flip.Top:
			offset.x = Mathf.Min(Mathf.Max(0f, offset.x), flipSize);
			offset.y = Mathf.Min(Mathf.Max(0f, offset.y), flipSize);
			break;
		case Flip.Bottom:
			offset.x = Mathf.Max(Mathf.Min(0f, offset.x), -flipSize);
			offset.y = Mathf.Max(Mathf.Min(0f, offset.y), -flipSize);
			break;
		case Flip.Horizontal:
		case Flip.Vertical:
			if (offset.x < 0f)
			{
				offset.x = Mathf.Max(Mathf.Min(offset.x, 0f), -flipSize);
			}
			if (offset.x > 0f)
			{
				offset.x = Mathf.Min(Mathf.Max(offset.x, 0f), flipSize);
			}
			if (offset.y < 0f)
			{
				offset.y = Mathf.Max(Mathf.Min(offset.y, 0f), -flipSize);
			}
			if (offset.y > 0f)
			{
				offset.y = Mathf.Min(Mathf.Max(offset.y, 0f), flipSize);
			}
			break;
		}
		if (offset.x != 0f)
		{
			position.x -= RubberDelta(offset.x, m_ViewBounds.size.x);
		}
		if (offset.y != 0f)
		{
			position.y -= RubberDelta(offset.y, m_ViewBounds.size.y);
		}
	}

	private int GetFlipSize(Flip type)
	{
		// If a marker is missing, its size counts as 100. Horizontal and Vertical use the larger
		// of the two marker sizes, always measured along x or y respectively. The other types
		// measure the single marker along the scroll axis.
		int size = 100;
		int ltSize = size;
		int rbSize = size;
		switch (type)
		{
		case Flip.Left:
		case Flip.Top:
			if (ltEndTrs != null)
			{
				size = ((!vertical) ? ((int)ltEndTrs.sizeDelta.x) : ((int)ltEndTrs.sizeDelta.y));
			}
			break;
		case Flip.Right:
		case Flip.Bottom:
			if (rbEndTrs != null)
			{
				size = ((!vertical) ? ((int)rbEndTrs.sizeDelta.x) : ((int)rbEndTrs.sizeDelta.y));
			}
			break;
		case Flip.Vertical:
			if (ltEndTrs != null)
			{
				ltSize = (int)ltEndTrs.sizeDelta.y;
			}
			if (rbEndTrs != null)
			{
				rbSize = (int)rbEndTrs.sizeDelta.y;
			}
			size = Mathf.Max(rbSize, ltSize);
			break;
		case Flip.Horizontal:
			if (ltEndTrs != null)
			{
				ltSize = (int)ltEndTrs.sizeDelta.x;
			}
			if (rbEndTrs != null)
			{
				rbSize = (int)rbEndTrs.sizeDelta.x;
			}
			size = Mathf.Max(ltSize, rbSize);
			break;
		}
		return size;
	}

	private void SetLTEndTrs()
	{
		if (ltEndTrs != null)
		{
			ltEndTrs.anchorMin = new Vector2(0f, 1f);
			ltEndTrs.anchorMax = new Vector2(0f, 1f);
			ltEndTrs.pivot = new Vector2(0.5f, 0.5f);
			// Anchored top-left with a centred pivot. In horizontal mode the marker ends exactly
			// at the content's left edge, with its top on the top edge. In vertical mode it sits
			// just above the top edge, starting at the left edge.
			ltEndTrs.anchoredPosition = ((!vertical) ? new Vector2((0f - ltEndTrs.sizeDelta.x) / 2f, (0f - ltEndTrs.sizeDelta.y) / 2f) : new Vector2(ltEndTrs.sizeDelta.x / 2f, ltEndTrs.sizeDelta.y / 2f));
		}
	}

	private void SetRBEndTrs(int maxItemCount)
	{
		if (rbEndTrs != null)
		{
			rbEndTrs.anchorMin = new Vector2(0f, 1f);
			rbEndTrs.anchorMax = new Vector2(0f, 1f);
			rbEndTrs.pivot = new Vector2(0.5f, 0.5f);
			// The marker is placed just past the last slot. With 100-unit slots, 5 items and a
			// 40-wide marker in horizontal mode, x is 520.
			rbEndTrs.anchoredPosition = ((!vertical) ? new Vector2((float)slotSize * (float)maxItemCount + rbEndTrs.sizeDelta.x / 2f, (0f - rbEndTrs.sizeDelta.y) / 2f) : new Vector2(rbEndTrs.sizeDelta.x / 2f, (float)slotSize * (float)(-maxItemCount) - rbEndTrs.sizeDelta.y / 2f));
		}
	}

	public virtual void OnPointerExit(PointerEventData eventData)
	{
		if (isFlip && !bFocusRemain)
		{
			// Ends the drag when the pointer leaves, unless bFocusRemain keeps it going.
			m_Dragging = false;
		}
	}

	public override void OnEndDrag(PointerEventData eventData)
	{
		if (eventData.button != PointerEventData.InputButton.Left)
		{
			return;
		}
		m_Dragging = false;
		// Once the complete-request flag is set, no more list requests are made until it is
		// cleared.
		if (isCompleteRequest || requestCallBack == null)
		{
			return;
		}
		// true means the content ended at vertical position 0 or horizontal position 1, and false
		// means the opposite ends. The vertical checks come first, so when both axes scroll, a
		// vertical end takes priority.
		if (vertical && verticalNormalizedPosition <= 1E-05f)
		{
			requestCallBack(true);
		}
		else if (vertical && verticalNormalizedPosition >= 0.99999f)
		{
			requestCallBack(false);
		}
		else if (horizontal && horizontalNormalizedPosition >= 0.99999f)
		{
			requestCallBack(true);
		}
		else if (horizontal && horizontalNormalizedPosition <= 1E-05f)
		{
			requestCallBack(false);
		}
	}

	public override void OnScroll(PointerEventData data)
	{
		if (bInitItems)
		{
			return;
		}
		if (!IsActive())
		{
			return;
		}
		EnsureLayoutHasRebuilt();
		UpdateBounds();
		Vector2 scrollDelta = data.scrollDelta;
		// The wheel's y is inverted. A single-axis view also takes the other wheel axis when that
		// axis is larger.
		scrollDelta.y *= -1f;
		if (vertical && !horizontal)
		{
			if (Mathf.Abs(scrollDelta.x) > Mathf.Abs(scrollDelta.y))
			{
				scrollDelta.y = scrollDelta.x;
			}
			scrollDelta.x = 0f;
		}
		if (horizontal && !vertical)
		{
			if (Mathf.Abs(scrollDelta.y) > Mathf.Abs(scrollDelta.x))
			{
				scrollDelta.x = scrollDelta.y;
			}
			scrollDelta.y = 0f;
		}
		Vector2 position = content.anchoredPosition;
		position += scrollDelta * scrollSensitivity;
		if (movementType == MovementType.Clamped)
		{
			// Only clamped mode pins wheel movement to the bounds; wheel scrolling is not limited
			// by flipSize.
			position += CalculateOffset(position - content.anchoredPosition);
		}
		SetContentAnchoredPosition(position);
		UpdateBounds();
	}

	protected override void SetContentAnchoredPosition(Vector2 position)
	{
		// Every content move in this class passes through here, so bInitItems freezes the content.
		if (!bInitItems)
		{
			base.SetContentAnchoredPosition(position);
		}
	}
}
