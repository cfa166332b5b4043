/*
 * Abstract base that drives a ScrollGrid under a ScrollRectFlip parent. The Init overloads find
 * the grid and pass it the request callback and start index. UpdateItems sizes the content
 * RectTransform, chooses the parent's movement type, registers OnUpdateItem as the grid's position
 * callback, then refreshes every pooled item. Subclasses fill items through OnUpdateItemControll,
 * which only gets indices in 0..maxAllowItems-1. MoveGridItems scrolls to an index once the grid
 * reports its init complete.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

//For ScrollRect Only, 스크롤뷰 제어 매니져을 뜻하븐거 같음 아예 스크롤 뷰 제어하는곳
[RequireComponent(typeof(ScrollGrid))]
public abstract class ScrollLimitedController : UIBehaviour, IScrollSetup
{
	/// <summary>
	/// Grid this controller drives; if left empty in the inspector, FindComponenet fills it from
	/// the same GameObject on first use.
	/// </summary>
	[SerializeField] private ScrollGrid grid;
#region Property

	public virtual bool isActiveGrid => grid != null;
	
	//리스트 정보를 제공
	public List<RectTransform> gridItemList => grid == null ? null : grid.itemList;
	/// <summary>
	/// Like gridItemList, each wrapper here falls back to 0, false or Vector2.zero when no grid is
	/// assigned.
	/// </summary>
	public int gridShowingAmount => grid == null ? 0 : grid.showingAmount;
	public int gridMinViewAmount => grid == null ? 0 : grid.GetMinViewAmount();
	public int gridMaxColumn => grid == null ? 0 : grid.columColAmount;
	public int gridMaxRow => grid == null ? 0 : grid.columRowAmount;
	public Vector2 gridItemScale => grid == null ? Vector2.zero : grid.ItemScale;
	//사이 즈 조절
	public int gridMaxAmount { get => grid == null ? 0 : grid.maxAllowItems; set { if (grid != null) grid.maxAllowItems = value; } }
	public int gridCurrentIdx => grid == null ? 0 : grid.GetCurrentItemIdx();
	public bool isCompleteGridLoad => grid == null ? false : grid.isCompleteInit;

#endregion

	public void Init(bool bCompleteRequest = true, ScrollRectFlip.OnRequestListCallBack callback = null)
	{
		FindComponenet();
		grid.Init(bCompleteRequest, callback, 0);
	}

	public void Init(int wantToViewItem, bool bCompleteRequest = true, ScrollRectFlip.OnRequestListCallBack callback = null)
	{
		FindComponenet();
		grid.Init(bCompleteRequest, callback, wantToViewItem);
	}

	/// <summary>
	/// Same as the other overloads, but also applies the flip type after the grid is initialised.
	/// </summary>
	public void Init(ScrollRectFlip.Flip flipType, int wantToViewItem = 0, bool bCompleteRequest = true, ScrollRectFlip.OnRequestListCallBack callback = null)
	{
		FindComponenet();
		grid.Init(bCompleteRequest, callback, wantToViewItem);
		grid.SetFlip(flipType);
	}

	protected override void OnDisable()
	{
		StopCoroutine("MoveGridPosition");
		base.OnDisable();
	}

	/// <summary>
	/// The move grid items. 아이템 스크롤
	/// GridItem는 scrollPos 포지션을 바꾸어 주는 역할
	/// [Tip] : 업데이트 Grid 아님 유의
	/// </summary>
	/// <param name="moveIdx">Move index.</param>
	/// <param name="bForce">If set to <c>true</c> b force.</param>
	public void MoveGridItems(int moveIdx, bool bForce)
	{
		StartCoroutine(MoveGridPosition(moveIdx, bForce));
	}

	private IEnumerator MoveGridPosition(int moveIdx, bool bForce)
	{
		// Captured before any reordering so the forced path can put the ScrollRect back in its
		// original hierarchy slot.
		int hierarchyIdx = grid.scRect.transform.GetSiblingIndex();

		if(bForce)
		{
			//ScrollRect의 이동을 가장 상단에 위치 시킨 후 이동.
			grid.scRect.transform.SetAsFirstSibling();
			grid.scRect.inertia = false;
		}

		// Polls once per frame, so the position is only applied after the grid reports its init
		// complete.
		while(grid.isCompleteInit == false)
			yield return WaitSecond.EndOfFrame;

		if(grid.direction == ScrollGrid.Direction.Horizontal)
		{
			if(bForce)
			{
				// Horizontal content moves left: moveIdx 3 with item width 100 gives (-300, 0),
				// while vertical content moves up by a positive y.
				grid._RectTransform.anchoredPosition = new Vector2(-moveIdx * gridItemScale.x, 0);
			}
			else
			{
				// Non-forced moves tween over 0.3 seconds and leave sibling order and inertia
				// unchanged.
				LeanTween.move(grid._RectTransform, new Vector2(-moveIdx * gridItemScale.x, 0), 0.3f);
			}
		}
		else
		{
			if(bForce)
			{
				grid._RectTransform.anchoredPosition = new Vector2(0, moveIdx * gridItemScale.y);
			}
			else
			{
				LeanTween.move(grid._RectTransform, new Vector2(0, moveIdx * gridItemScale.y), 0.3f);
			}
		}

		if(bForce)
		{
			// Waits one frame after the snap before restoring the sibling index and inertia.
			yield return WaitSecond.EndOfFrame;
			grid.scRect.transform.SetSiblingIndex(hierarchyIdx);
			grid.scRect.inertia = true;
		}
	}

	public void OnEnter()
	{
		FindComponenet();
	}

	public void UpdateItems()
	{
		OnPostSetupItems();

		// Pooled items map to consecutive indices from the current one: with maxAllowItems 10,
		// current index 8 and 4 items, indices 8..11 are sent and 10 and 11 get hidden.
		int itemIdx = grid.GetCurrentItemIdx();

		for(int j = 0; j < gridItemList.Count; j++)
		{
			OnUpdateItem(itemIdx + j, gridItemList[j].gameObject);
		}
	}

	// ScrollRect 관련 수치 초기화
	public void OnPostSetupItems() // SCROLL 아이템이 생성된 이후 설정을 해야하는 처리들 //스크롤 렉트를 활성화 해줍니다.
	{
		SetScrollRectActive();

		RectTransform scrollRect = GetComponent<RectTransform>();
		Vector2 sizeDeltaScrollParent = scrollRect.sizeDelta;
		
		if(grid.direction == ScrollGrid.Direction.Horizontal)
		{
			// Ceiling division: 10 items in 3 rows gives 3, and 3*3=9 < 10 raises it to 4, so the
			// height is ItemScale.y * 4.
			int columAmount = grid.maxAllowItems / grid.columRowAmount;

			if(columAmount * grid.columRowAmount < grid.maxAllowItems)
				columAmount += 1;

			sizeDeltaScrollParent.y = grid.ItemScale.y * columAmount;
		}
		else
		{
			int rowAmount = grid.maxAllowItems / grid.columColAmount;

			if(rowAmount * grid.columColAmount < grid.maxAllowItems)
				rowAmount += 1;

			sizeDeltaScrollParent.x = grid.ItemScale.x * rowAmount;
		}

		// Content smaller than the ScrollRectFlip is stretched to its size plus 30, so it always
		// overflows and stays draggable.
		if(grid.isAlwaysDrag)
		{
			var parent = GetComponentInParent<ScrollRectFlip>().GetComponent<RectTransform>();

			if(grid.direction == ScrollGrid.Direction.Horizontal)
				if(sizeDeltaScrollParent.x < parent.sizeDelta.x)
					sizeDeltaScrollParent.x = parent.sizeDelta.x + 30f;

			if(grid.direction == ScrollGrid.Direction.Vertical)
				if(sizeDeltaScrollParent.y < parent.sizeDelta.y)
					sizeDeltaScrollParent.y = parent.sizeDelta.y + 30f;
		}

		//ScrollRect 안에 집어 넣은 RectTransform 에 대한 사이즈 설정
		scrollRect.sizeDelta = sizeDeltaScrollParent;

		// Items the grid repositions later go through the same range check below.
		grid.OnCallbackChangePosition = OnUpdateItem;

		OnEnter();
	}

	/// <summary>
	/// Hides objects whose index falls outside 0..maxAllowItems-1; only in-range indices reach the
	/// subclass.
	/// </summary>
	public void OnUpdateItem(int itemIdx, GameObject obj)
	{
		//최대 보여줄 아이템 개수 넘어갈 경우 설정 및 처리
		//ex) 리스트 개수 초과 시, 초과된 아이템 비활성시키는 작업
		if (itemIdx >= grid.maxAllowItems || itemIdx < 0)
		{
			obj.SetActive(false);
		}
		else
		{
			obj.SetActive(true);
			OnUpdateItemControll(itemIdx, obj);
		}
	}

	protected abstract void OnUpdateItemControll(int itemIdx, GameObject obj);

	private void SetScrollRectActive()
	{
		// Lines of full pages, rounded up: 10 items with 2 columns and 3 rows gives ceil(10/6) =
		// 2.
		int maxViewIdx = Mathf.CeilToInt(grid.maxAllowItems / ((float)grid.columColAmount * grid.columRowAmount));
		float scrollSize;

		if (grid.direction == ScrollGrid.Direction.Vertical)
			scrollSize = grid.ItemScale.y * maxViewIdx;
		else
			scrollSize = grid.ItemScale.x * maxViewIdx;

		ScrollRectFlip scRect = GetComponentInParent<ScrollRectFlip>();

		if(scRect != null)
		{
			RectTransform scrollParentRect = scRect.transform.GetComponentInParent<RectTransform>();

			float parentSize;

			if (grid.direction == ScrollGrid.Direction.Vertical)
				parentSize = scrollParentRect.sizeDelta.y;
			else
				parentSize = scrollParentRect.sizeDelta.x;

			bool bIsNeedSetActive = parentSize < scrollSize;

			// Clamped only when the content fits inside the parent and isAlwaysDrag is off;
			// otherwise Elastic.
			scRect.movementType = (!bIsNeedSetActive && !grid.isAlwaysDrag) ? ScrollRectBase.MovementType.Clamped : ScrollRectBase.MovementType.Elastic;
		}
	}

	/// <summary>
	/// Sets the vertical scrollbar when vertical scrolling is on, so vertical wins if both axes are
	/// enabled.
	/// </summary>
	protected void UpdateScrollValue(float value)
	{
		ScrollRectFlip scRect = GetComponentInParent<ScrollRectFlip>();

		if(scRect != null)
		{
			if(scRect.vertical)
			{
				scRect.verticalScrollbar.value = value;
			}
			else
			{
				if(scRect.horizontal)
					scRect.horizontalScrollbar.value = value;
			}
		}
	}


	private void FindComponenet()
	{
		// Only looks the grid up when isActiveGrid reports none, so an inspector-assigned grid is
		// kept.
		if(!isActiveGrid)
			grid = GetComponent<ScrollGrid>();
	}
	
	public void SetFlipBeginCallBack(ScrollRectFlip.OnFlipBeginCallBack callback)
	{
		FindComponenet();
		if(grid != null)
			grid.SetFlipBeginListener(callback);
	}

	public void SetCompleteLoadFlag(bool bCompleteLoad)
	{
		FindComponenet();
		if(grid != null)
			grid.SetCompleteLoadFlag(bCompleteLoad);
	}
}
