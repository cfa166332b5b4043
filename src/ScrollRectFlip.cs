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
		// Allowed overscroll is twice the edge transform's size along the scroll axis, or twice
		// 100 when no edge transform is set: a 60-unit edge gives 120.
		flipSize = GetFlipSize(flipType) * 2;
		slotSize = pSlotSize;
		decelerationRate = 0f;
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
			if (RectTransformUtility.ScreenPointToLocalPointInRectangle(base.viewRect, eventData.position, eventData.pressEventCamera, out localPoint))
			{
				base.UpdateBounds();
				Vector2 a = localPoint - m_PointerStartLocalCursor;
				Vector2 vector = m_ContentStartPosition + a;
				Vector2 vector2 = CalculateOffset(vector - content.anchoredPosition);
				vector += vector2;
				// Past the bounds, elastic mode resists the drag through CalculateFlipSize instead
				// of the base behaviour.
				if (movementType == MovementType.Elastic && (vector2.x != 0f || vector2.y != 0f))
				{
					CalculateFlipSize(ref vector, vector2);
				}
				SetContentAnchoredPosition(vector);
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
		// Snapping runs only inside bounds; a nonzero offset means the base elastic return is
		// still pulling the content back.
		Vector2 vector = CalculateOffset(Vector2.zero);
		if (vector != Vector2.zero)
		{
			return;
		}
		Vector2 vector2 = content.anchoredPosition;
		// Near-zero coordinates count as zero so a resting first slot does not keep snapping.
		vector2.x = ((!(Mathf.Abs(vector2.x) <= 0.001f)) ? vector2.x : 0f);
		vector2.y = ((!(Mathf.Abs(vector2.y) <= 0.001f)) ? vector2.y : 0f);
		if (vector2 == Vector2.zero)
		{
			return;
		}
		float deltaTime = Time.unscaledDeltaTime;
		float num = ((!horizontal) ? vector2.y : vector2.x);
		int num2 = Mathf.RoundToInt(num / (float)slotSize);
		float num3 = ((!horizontal) ? velocity.y : velocity.x);
		// Eases the content toward the nearest whole slot; num2 is the slot index, negative when
		// content sits below zero, so -2.4 slots rounds to -2.
		float num4 = Mathf.SmoothDamp(num, num2 * slotSize, ref num3, elasticity, float.PositiveInfinity, deltaTime);
		// Zero velocity means the content is already resting on a slot, so the index and callback
		// are left alone.
		if (num3 == 0f)
		{
			return;
		}
		if (nowViewIdx != num2)
		{
			nowViewIdx = num2;
			if (flipBeginCallBack != null)
			{
				// The callback gets the absolute slot index, so positions either side of zero
				// report the same number.
				flipBeginCallBack(Mathf.Abs(num2));
			}
		}
		// Below 0.1 the residual motion is dropped and the position rounded, so paging stops
		// instead of creeping toward the slot.
		if (Mathf.Abs(num3) <= 0.1f)
		{
			num3 = 0f;
			num4 = Mathf.RoundToInt(num4);
		}
		velocity = new Vector2((!horizontal) ? velocity.x : num3, (!horizontal) ? num3 : velocity.y);
		if (horizontal)
		{
			vector2.x = num4;
		}
		else
		{
			vector2.y = num4;
		}
		SetContentAnchoredPosition(vector2);
	}

	private void CalculateFlipSize(ref Vector2 position, Vector2 offset)
	{
		Flip flip = flipType;
		switch (flip)
		{
		// Each one-sided flip keeps only the overshoot toward its own edge and clamps it to
		// flipSize; overshoot the other way becomes zero and gets no rubber resistance.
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
			// Two-way flips clamp whichever sign the offset has to the same flipSize.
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
		// RubberDelta shrinks the overshoot relative to the view size, so the farther the drag,
		// the less the content follows.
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
		int num = 100;
		int num2 = num;
		int num3 = num;
		switch (type)
		{
		case Flip.Left:
		case Flip.Top:
			if (ltEndTrs != null)
			{
				// Uses the edge height in a vertical list and its width otherwise.
				num = ((!vertical) ? ((int)ltEndTrs.sizeDelta.x) : ((int)ltEndTrs.sizeDelta.y));
			}
			break;
		case Flip.Right:
		case Flip.Bottom:
			if (rbEndTrs != null)
			{
				num = ((!vertical) ? ((int)rbEndTrs.sizeDelta.x) : ((int)rbEndTrs.sizeDelta.y));
			}
			break;
		case Flip.Vertical:
			if (ltEndTrs != null)
			{
				num2 = (int)ltEndTrs.sizeDelta.y;
			}
			if (rbEndTrs != null)
			{
				num3 = (int)rbEndTrs.sizeDelta.y;
			}
			// Two-way flips use the larger of the two edge sizes so both ends share one limit.
			num = Mathf.Max(num3, num2);
			break;
		case Flip.Horizontal:
			if (ltEndTrs != null)
			{
				num2 = (int)ltEndTrs.sizeDelta.x;
			}
			if (rbEndTrs != null)
			{
				num3 = (int)rbEndTrs.sizeDelta.x;
			}
			num = Mathf.Max(num2, num3);
			break;
		}
		return num;
	}

	private void SetLTEndTrs()
	{
		if (ltEndTrs != null)
		{
			ltEndTrs.anchorMin = new Vector2(0f, 1f);
			ltEndTrs.anchorMax = new Vector2(0f, 1f);
			ltEndTrs.pivot = new Vector2(0.5f, 0.5f);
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
			// Places the far edge just past the last slot: with slotSize 200 and 5 items, a
			// horizontal edge centre sits at 1000 plus half its width.
			rbEndTrs.anchoredPosition = ((!vertical) ? new Vector2((float)slotSize * (float)maxItemCount + rbEndTrs.sizeDelta.x / 2f, (0f - rbEndTrs.sizeDelta.y) / 2f) : new Vector2(rbEndTrs.sizeDelta.x / 2f, (float)slotSize * (float)(-maxItemCount) - rbEndTrs.sizeDelta.y / 2f));
		}
	}

	public virtual void OnPointerExit(PointerEventData eventData)
	{
		if (isFlip && !bFocusRemain)
		{
			// Leaving the view ends the drag unless bFocusRemain keeps focus.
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
		// No more entries are requested once the owner marks loading complete, or with no
		// listener.
		if (isCompleteRequest || requestCallBack == null)
		{
			return;
		}
		// Bottom of a vertical list or right end of a horizontal one asks for the next entries;
		// the opposite ends ask for earlier ones.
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
		Vector2 vector2 = data.scrollDelta;
		// Wheel y is inverted to match content movement; single-axis lists fold the stronger wheel
		// axis onto their own.
		vector2.y *= -1f;
		if (vertical && !horizontal)
		{
			if (Mathf.Abs(vector2.x) > Mathf.Abs(vector2.y))
			{
				vector2.y = vector2.x;
			}
			vector2.x = 0f;
		}
		if (horizontal && !vertical)
		{
			if (Mathf.Abs(vector2.y) > Mathf.Abs(vector2.x))
			{
				vector2.x = vector2.y;
			}
			vector2.y = 0f;
		}
		Vector2 vector = content.anchoredPosition;
		vector += vector2 * scrollSensitivity;
		if (movementType == MovementType.Clamped)
		{
			vector += CalculateOffset(vector - content.anchoredPosition);
		}
		SetContentAnchoredPosition(vector);
		UpdateBounds();
	}

	protected override void SetContentAnchoredPosition(Vector2 position)
	{
		// While items are being initialised every position change is ignored, so layout can be
		// rebuilt without the content moving.
		if (!bInitItems)
		{
			base.SetContentAnchoredPosition(position);
		}
	}
}
