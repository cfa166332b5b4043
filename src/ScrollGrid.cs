/*
 * Keeps a fixed pool of clones of instatiateTrs laid out as a grid inside a ScrollRectFlip, and
 * recycles them as the content scrolls so the number of live items stays constant. Init must run
 * first. SetGridBase sizes the pool from the viewport and sets up the scroll rect and content
 * anchoring, then ReNewal creates or reuses the clones, positions them and hands each to the
 * sibling IScrollSetup. Once isCompleteInit is set, LateUpdate compares the content offset with
 * prevFrameMoved and moves whole lines from one end of itemList to the other. It reports each
 * moved item with its new data index through OnCallbackChangePosition. Clear destroys the pool and
 * resets the scroll counters.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;

[System.Serializable]
public class ScrollGrid : UIBehaviour
{
	public enum Direction
	{
		Vertical,
		Horizontal
	}
	[SerializeField]
	public Direction direction;
	[SerializeField]
	public RectTransform instatiateTrs;
	public ScrollRectFlip scRect;

	/// <summary>
	/// Receives the data index an item now shows after LateUpdate moves it; the first layout is
	/// reported through IScrollSetup instead.
	/// </summary>
	public delegate void OnChangeItemPosition( int itemIndex, GameObject item );
	public OnChangeItemPosition OnCallbackChangePosition = null;

	/// <summary>
	/// Pool size set by SetGridBase: the lines that fit the viewport plus two spare lines, times
	/// the items per line.
	/// </summary>
	[HideInInspector]
	public int showingAmount = 0;

	/// <summary>
	/// Only read by SetFlip, which turns it into a line count for the scroll rect.
	/// </summary>
	[Range(1, 1000)]
	[SerializeField]
	public int maxAllowItems = 1;
	/// <summary>
	/// Items per line are columRowAmount when direction is Vertical and columColAmount when
	/// Horizontal; a value of 1 also makes ItemScale zero the cross axis.
	/// </summary>
	public int columRowAmount = 0;
	public int columColAmount = 0;	//	colum and Row amount

	public bool isCompleteInit = false;	//	init complete flag
	public bool isAlwaysDrag = false;

	/// <summary>
	/// Live pool kept in display order, because LateUpdate rotates whole lines between its front
	/// and back.
	/// </summary>
	[System.NonSerialized]
	public List<RectTransform>	itemList = new List<RectTransform>();

	#region INIT	//	첫 초기화 이후 동적으로 목록 변경에 대한 처리는 존재하지 않습니다
	public int GetCurrentItemIdx()
	{
		return currentItemNo;
	}
	//	boundarySize 영역안에 아이템이 몇개나 들어오는지 반환
	[MethodImpl(MethodImplOptions.NoInlining)]
	public int GetMinViewAmount()
	{
		FindComponent();
		Rect size;
		switch (direction)
		{
			case Direction.Horizontal:
				{
					size = scRect.GetComponent<RectTransform>().rect;
					return Mathf.CeilToInt(size.width / instatiateTrs.sizeDelta.x) * columColAmount;
				}
			case Direction.Vertical:
				{
					size = scRect.GetComponent<RectTransform>().rect;
					// Cells needed to cover the viewport, rounded up to whole lines: a 450-high
					// viewport with 100-high items and columRowAmount 3 gives 5 * 3 = 15.
					return Mathf.CeilToInt(size.height / instatiateTrs.sizeDelta.y) * columRowAmount;
				}
			default: break;
		}
		return 0;
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void LateUpdate()
	{
		if (isCompleteInit == false)
			return;

		RectTransform item;
		var loopCnt = direction != Direction.Vertical ? columColAmount : columRowAmount;	//	한줄에 몇개씩인가?
		// Lines held by the pool; loopCnt must be nonzero or this division throws. With
		// showingAmount 21 and loopCnt 3 this is 7.
		int itemRows = showingAmount / loopCnt;
		Vector2 anchoredPos = Vector2.zero;
		float lineLength = (direction == Direction.Vertical) ? ItemScale.y : ItemScale.x;

		// AnchoredPosition falls as the content scrolls forward; once it is more than two lines
		// past prevFrameMoved, the first line moves to the end. With lineLength 100 and offset
		// -250, prevFrameMoved goes from 0 to -100, one line moves, and -150 ends the loop.
		while (AnchoredPosition - prevFrameMoved < -lineLength * 2)
		{
			prevFrameMoved -= lineLength;
			for (int thisLoopIdx = 0; thisLoopIdx < loopCnt; ++thisLoopIdx)
			{
				item = itemList[0];
				itemList.RemoveAt(0);
				itemList.Add(item);

				// With columRowAmount at most 1, x comes from the line number (0 for a one-column
				// vertical list, since ItemScale.x is 0); otherwise x is the slot within the line.
				if (columRowAmount <= 1)	//	Vertical List
				{
					anchoredPos.x = ItemScale.x * itemRows + itemScale.x * (currentItemNo / loopCnt);
				}
				else	//	Horizontal List
				{
					anchoredPos.x = thisLoopIdx * itemScale.x;
				}
				// A vertical list places the item on line itemRows + currentItemNo / loopCnt, the
				// line just past the pool's current end.
				anchoredPos.y = (direction == Direction.Horizontal) ? -thisLoopIdx * ItemScale.y : -(ItemScale.y * itemRows + itemScale.y * (currentItemNo / loopCnt));

				item.anchoredPosition = anchoredPos;

				if (OnCallbackChangePosition != null)
				{
					// New data indices run past the pool: with currentItemNo 0, showingAmount 21
					// and loopCnt 3, the moved items get 21, 22 and 23.
					OnCallbackChangePosition(currentItemNo + thisLoopIdx + showingAmount, item.gameObject);
				}
			}

			currentItemNo += loopCnt;
		}

		// Scrolling back past prevFrameMoved moves the last line to the front, one line per pass;
		// currentItemNo is lowered first so the positions and indices below describe the revealed
		// line.
		while (AnchoredPosition - prevFrameMoved > 0f)
		{
			prevFrameMoved += lineLength;

			currentItemNo -= loopCnt;
			for (int thisLoopIdx = 0; thisLoopIdx < loopCnt; ++thisLoopIdx)
			{
				// The last item is taken each time and inserted at 0, so the line fills from its
				// last slot down. With currentItemNo 3 and loopCnt 3, the indices go 5, 4, 3 and
				// the list front ends up 3, 4, 5.
				int idx = showingAmount - 1;
				item = itemList[idx];
				itemList.RemoveAt(idx);
				itemList.Insert(0, item);

				if (columRowAmount <= 1)	//	Vertical List
				{
					anchoredPos.x = currentItemNo * itemScale.x;
				}
				else	//	Horizontal List
				{
					anchoredPos.x = ItemScale.x * (loopCnt - (thisLoopIdx + 1));
				}
				anchoredPos.y = (direction == Direction.Horizontal) ? -(loopCnt - (thisLoopIdx + 1)) * ItemScale.y : -ItemScale.y * (currentItemNo / loopCnt);
				item.anchoredPosition = anchoredPos;

				if (OnCallbackChangePosition != null)
				{
					OnCallbackChangePosition((currentItemNo + loopCnt) - (thisLoopIdx + 1), item.gameObject);
				}
			}
		}
	}

	//	wantToViewItem는 왼쪽정렬에 의한 초기화
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Init(bool bCompleteLoad, ScrollRectFlip.OnRequestListCallBack callback, int wantToViewItem = 0)
	{
		FindComponent();
		if (scRect != null)
		{
			// Flags scRect as initializing while SetGridBase and ReNewal rebuild the grid; ReNewal
			// clears it at its end.
			scRect.bInitItems = true;
		}
		SetGridBase(bCompleteLoad, callback, wantToViewItem);
		ReNewal();
	}
	#endregion	//	INIT

	#region GRID SETUP
	[MethodImpl(MethodImplOptions.NoInlining)]
	protected void SetGridBase(bool bCompleteLoad, ScrollRectFlip.OnRequestListCallBack callback, int wantToViewItem = 0)
	{
		FindComponent();

		isCompleteInit = false;
		if (scRect == null)
			return;

		switch (direction)
		{
			case Direction.Horizontal:
				// Two spare lines beyond the viewport let items be recycled off-screen: width 500,
				// item width 100 and columColAmount 2 give (5 + 2) * 2 = 14.
				showingAmount = (Mathf.CeilToInt(this.scRect.GetComponent<RectTransform>().rect.width / instatiateTrs.sizeDelta.x) + 2) * columColAmount;
				break;
			case Direction.Vertical:
				showingAmount = (Mathf.CeilToInt(this.scRect.GetComponent<RectTransform>().rect.height / instatiateTrs.sizeDelta.y) + 2) * columRowAmount;
				break;
		}

		scRect.horizontal = (direction == Direction.Horizontal) ? true : false;
		scRect.vertical = (direction == Direction.Vertical) ? true : false;
		scRect.content = _RectTransform;

		// A top-left anchor and pivot make positions grow rightward in x and downward as negative
		// y, which ReNewal and LateUpdate both rely on.
		_RectTransform.anchorMin = new Vector2(0f, 1f);
		_RectTransform.anchorMax = new Vector2(0f, 1f);

		_RectTransform.pivot = new Vector2(0, 1);
		Vector2 anchoredPos = Vector2.zero;
		// The starting offset is wantToViewItem item sizes along the scroll axis: negative x for
		// horizontal, positive y for vertical.
		anchoredPos.x = (direction == Direction.Horizontal) ? -ItemScale.x * wantToViewItem : 0f;
		anchoredPos.y = (direction == Direction.Vertical) ? ItemScale.y * wantToViewItem : 0f;
		_RectTransform.anchoredPosition = anchoredPos;
		// The template stays hidden; only its clones are shown.
		instatiateTrs.gameObject.SetActive(false);

		scRect.StopMovement();
		scRect.InitFirstViewIdx(wantToViewItem);
		scRect.SetRequestListCallBack(callback);
		scRect.SetCompleteRequestFlag(bCompleteLoad);

		currentItemNo = 0;
		prevFrameMoved = 0f;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected void ReNewal()
	{
		var scrollSetup = base.GetComponent<IScrollSetup>();
		var size = 0;
		var rows = 0;

		// Existing entries in itemList are reused and only the shortfall is instantiated, so a
		// repeated Init keeps earlier clones.
		for (int cnt = 0; cnt < showingAmount; cnt++)
		{
			RectTransform item;
			if (cnt >= itemList.Count)
			{
				item = Instantiate<RectTransform>(instatiateTrs);
				item.SetParent(base.transform, false);
				itemList.Add(item);
			}
			else
			{
				item = itemList[cnt];
			}

			item.name = (cnt).ToString();
			item.anchoredPosition = new Vector2(rows * ItemScale.x, -size * ItemScale.y);

			// Vertical fills columRowAmount slots across before stepping down; horizontal fills
			// columColAmount slots down before stepping right. With columRowAmount 3, items 0 to 3
			// land at cells (0,0), (1,0), (2,0), (0,1).
			if (direction == Direction.Vertical)
			{
				++rows;
				if (rows >= columRowAmount)
				{
					rows = 0;
					++size;
				}
			}
			else
			{
				++size;
				if (size >= columColAmount)
				{
					size = 0;
					++rows;
				}
			}
			scrollSetup.OnUpdateItem(cnt, item.gameObject);
		}

		scRect.bInitItems = false;
		base.GetComponent<IScrollSetup>().OnPostSetupItems();

		// isCompleteInit is set last, so LateUpdate leaves the items alone until setup and the
		// synthetic scroll event sent to scRect are done.
		PointerEventData eventData = new PointerEventData(UnityEngine.EventSystems.EventSystem.current);

		eventData.scrollDelta = new Vector2(1, 1);
		scRect.OnScroll(eventData);
		isCompleteInit = true;
	}
	#endregion	// GRID SETUP

	#region DESTROY
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Clear()
	{
		// Destroys from the end so RemoveAt never shifts remaining entries; showingAmount and the
		// cached ItemScale are left unchanged.
		for (int cnt = itemList.Count - 1; cnt >= 0; --cnt)
		{
			GameObject.DestroyImmediate(itemList[cnt].gameObject);
			itemList.RemoveAt(cnt);
		}

		if (scRect != null)
			scRect.StopMovement();

		isCompleteInit = false;
		currentItemNo = 0;
		prevFrameMoved = 0;

		itemList = new List<RectTransform>();
	}
	#endregion	// DESTROY

	protected int currentItemNo = 0;		//	현재 pos idx

	private RectTransform rectTrans = null;
	private Vector2 itemScale = new Vector2();
	/// <summary>
	/// Scroll offset, in AnchoredPosition units, of the last line boundary LateUpdate recycled at;
	/// it moves by one lineLength per recycled line.
	/// </summary>
	private float prevFrameMoved = 0f;

	public RectTransform _RectTransform
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			if (rectTrans == null)
			{
				rectTrans = base.GetComponent<RectTransform>();
			}
			return rectTrans;
		}
	}
	
	/// <summary>
	/// Scroll offset along the active axis, sign-flipped for vertical so that in both directions it
	/// decreases as the content scrolls forward.
	/// </summary>
	private float AnchoredPosition
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get 
		{
			if (direction == Direction.Vertical)
				return -_RectTransform.anchoredPosition.y;
			return _RectTransform.anchoredPosition.x;
		}
	}
	
	public Vector2 ItemScale
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			// Taken once from the template's sizeDelta and cached, though a zero result is
			// recomputed on each read. The cross axis is zeroed for a single-column vertical or
			// single-row horizontal list, so all items there share that coordinate.
			if (itemScale == Vector2.zero)
			{
				itemScale = instatiateTrs.sizeDelta;

				if (direction == Direction.Vertical && columRowAmount == 1)	//	Vertical List
				{
					itemScale.x = 0f;
				}

				if (direction == Direction.Horizontal)	//	Horizontal List
				{
					if (columColAmount == 1)
					{
						itemScale.y = 0f;
					}
				}
			}
			return itemScale;
		}
	}
	#region MISC
	[MethodImpl(MethodImplOptions.NoInlining)]
	protected void FindComponent()
	{
		// Falls back to the nearest ScrollRectFlip among the parents when none was assigned.
		if (scRect == null)
		{
			scRect = base.GetComponentInParent<ScrollRectFlip>();
		}
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SetFlipBeginListener(ScrollRectFlip.OnFlipBeginCallBack callback)
	{
		if (scRect != null)
		{
			scRect.SetFlipBeginListener(callback);
		}
	}
	#endregion	// MISC

	#region PUBLIC FUNC
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SetCompleteLoadFlag(bool bCompleteLoad)
	{
		if (scRect != null)
		{
			scRect.SetCompleteRequestFlag(bCompleteLoad);
		}
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SetFlip(ScrollRectFlip.Flip type)
	{
		FindComponent();
		if (scRect != null)
		{
			var slotSize = 0;
			switch (direction)
			{
				case Direction.Vertical:
					// The int cast truncates the slot size to whole units.
					slotSize = (int)ItemScale.y;
					break;
				default:
					slotSize = (int)ItemScale.x;
					break;
			}
			// Lines needed for maxAllowItems, rounded up: 10 items at 3 per line gives 4.
			var lineCount = (direction != Direction.Vertical) ? Mathf.CeilToInt((float)maxAllowItems / (float)columColAmount) : Mathf.CeilToInt((float)maxAllowItems / (float)columRowAmount);
			// Stops lineCount from going below one line when maxAllowItems is small.
			lineCount = Mathf.Clamp(lineCount, 1, lineCount);
			scRect.SetBase(type, true, slotSize, lineCount);
		}
	}
	#endregion	// PUBLIC FUNC
}
