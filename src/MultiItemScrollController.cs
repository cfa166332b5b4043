/*
 * Runs a paged scroll view whose content holds one page-sized item per prefab slot, in a single
 * row or column. Init resets state, sizes the content from the parent's width and the slot count,
 * places it at the wanted page, and starts a coroutine that spawns one item per frame.
 * scRect.bInitItems stays true while spawning and is cleared by OnPostSetupItems; MoveGridPosition
 * waits on that flag before moving. Prefabs come preset in InstantiateTrs or are loaded lazily
 * from a format path. Subclasses fill each spawned item through OnUpdateItemControll.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GameLib;
using System.Runtime.CompilerServices;

public abstract class MultiItemScrollController : UIBehaviour, IScrollSetup
{
    public ScrollRectFlip scRect;
    public RectTransform _RectTransform;
    public ScrollGrid.Direction direction = ScrollGrid.Direction.Horizontal;
    public List<RectTransform> InstantiateTrs;
    public RectTransform dummySlot;
    /// <summary>
    /// itemList and spawnList are parallel: entry i of each refers to the same spawned item and its
    /// page index.
    /// </summary>
    protected List<RectTransform> itemList = new List<RectTransform>();
    protected List<int> spawnList = new List<int>();

    [HideInInspector]
    public Vector2 sizeDelta;

    private ScrollRectFlip.Flip flipType;
    private string prefabPath;
    private bool isNeedBundle;

    /// <summary>
    /// True when there is no scroll rect, or when its item-setup flag has been cleared.
    /// </summary>
    public bool bInitComplete { [MethodImpl(MethodImplOptions.NoInlining)] get => scRect == null || !scRect.bInitItems; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetFlipBeginListener(ScrollRectFlip.OnFlipBeginCallBack callback)
    {
        scRect.SetFlipBeginListener(callback);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetRequestListListener(ScrollRectFlip.OnRequestListCallBack callback)
    {
        scRect.SetRequestListCallBack(callback);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnDisable()
    {
        // Cancels tweens from MoveGridPosition, and stops any spawning or pending move coroutine.
        LeanTween.cancel(_RectTransform.gameObject);
        StopAllCoroutines();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsSpawned(int idx)
    {
        return spawnList.Contains(idx);
    }

    public int InstantiateTrsCount { [MethodImpl(MethodImplOptions.NoInlining)] get => InstantiateTrs.Count; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init(int spawnCount, int pMaxCount, string pPrefixPath = "", int startIdx = 0
        , int wantViewIdx = 0
        , ScrollRectFlip.Flip flip = ScrollRectFlip.Flip.None)
    {
        prefabPath = pPrefixPath;
        if (InstantiateTrs == null)
        {
            InstantiateTrs = new List<RectTransform>();
        }
        // Resets every slot to null only when the count differs; with a matching count, assigned
        // or already loaded prefabs are kept.
        if (InstantiateTrs.Count != pMaxCount)
        {
            InstantiateTrs.Clear();
            for (int i = 0; i < pMaxCount; ++i)
            {
                InstantiateTrs.Add(null);
            }
        }
        // A non-empty path switches SpawnItem to loading missing prefabs by formatting this path.
        isNeedBundle = !string.IsNullOrEmpty(pPrefixPath);

        // Raised before clearing and spawning, so moves requested meanwhile wait until
        // OnPostSetupItems.
        scRect.bInitItems = true;

        Clear();

        flipType = flip;

        // Each page takes the parent's width and keeps the dummy slot's height.
        sizeDelta = dummySlot.sizeDelta = new Vector2(transform.parent.GetComponent<RectTransform>().rect.width, dummySlot.sizeDelta.y);
        // Anchoring to the left edge with a top-left pivot makes anchoredPosition measure from the
        // top-left corner.
        _RectTransform.anchorMin = new Vector2(0f, 0f);

        _RectTransform.anchorMax = new Vector2(0f, 1f);
        _RectTransform.pivot = new Vector2(0f, 1f);
        Vector2 pos = Vector2.zero;
        // Example: horizontal, width 720, wantViewIdx 2 gives x 1440, and the content is set to x
        // -1440.
        pos.x = direction == ScrollGrid.Direction.Horizontal ? (sizeDelta.x * wantViewIdx) : 0f;
        pos.y = direction == ScrollGrid.Direction.Vertical ? (sizeDelta.y * wantViewIdx) : 0f;
        _RectTransform.anchoredPosition = -pos;
        scRect.InitFirstViewIdx(wantViewIdx);

        scRect.horizontal = direction == ScrollGrid.Direction.Horizontal;
        scRect.vertical = direction == ScrollGrid.Direction.Vertical;
        scRect.content = _RectTransform;
        UpdateContentsSize();
        // Spawns spawnCount items starting at startIdx, one per frame.
        StartCoroutine(ReNewal(startIdx, spawnCount));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Clear()
    {
        // Destroyed immediately so old items are gone before new ones are spawned in the same
        // frame.
        for (int i = itemList.Count - 1; i >= 0; --i)
        {
            DestroyImmediate(itemList[i].gameObject);
            itemList.RemoveAt(i);
        }

        if (scRect != null)
        {
            scRect.StopMovement();
        }

        itemList = new List<RectTransform>();
        spawnList.Clear();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddItem(int spawnIdx)
    {
        scRect.bInitItems = true;
        SpawnItem(spawnIdx);
        OnPostSetupItems();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    IEnumerator ReNewal(int spawnIdx, int spawnCount)
    {
        // Example: startIdx 3, spawnCount 2 spawns pages 3 and 4. Out-of-range indices are skipped
        // but still take a frame.
        for (int idx = spawnIdx; idx < (spawnCount + spawnIdx); idx++)
        {
            SpawnItem(idx);
            yield return null;
        }
        OnPostSetupItems();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SpawnItem(int spawnIdx)
    {
        if (spawnIdx >= InstantiateTrs.Count)
        {
            return;
        }

        int currentIdx = spawnIdx;
        if (isNeedBundle && InstantiateTrs[spawnIdx] == null)
        {
            // The {0} placeholder receives spawnIdx + 1, so slot 0 loads with 1. The loaded prefab
            // is cached in its slot for later spawns.
            InstantiateTrs[spawnIdx] = ResourceManager.LoadPrefab(string.Format(prefabPath, spawnIdx + 1)).GetComponent<RectTransform>();
        }
        // With no loaded or assigned prefab for this slot, nothing is spawned.
        if (InstantiateTrs[spawnIdx] == null)
        {
            return;
        }

        RectTransform rt = Instantiate(InstantiateTrs[spawnIdx]);
        // Every item takes the dummy slot's size, whatever the prefab's own size.
        rt.sizeDelta = new Vector2(dummySlot.sizeDelta.x, dummySlot.sizeDelta.y);
        rt.SetParent(_RectTransform.transform, false);

        Vector3 pos = Vector3.zero;
        // Example: index 3, width 720 in horizontal mode places the item at x 2160.
        pos.x = direction == ScrollGrid.Direction.Horizontal ? (spawnIdx * sizeDelta.x) : 0f;
        pos.y = direction == ScrollGrid.Direction.Vertical ? (spawnIdx * sizeDelta.y) : 0f;
        rt.anchoredPosition3D = pos;

        // An index below the first tracked one is put at the front; any other index is appended.
        if (spawnList.Count == 0)
        {
            itemList.Add(rt);
            spawnList.Add(spawnIdx);
        }
        else
        {
            int firstIndex = spawnList[0];
            int lastIndex = spawnList[spawnList.Count - 1];
            if (spawnIdx < firstIndex)
            {
                //pointer move
                itemList.Insert(0, rt);
                spawnList.Insert(0, spawnIdx);
                // Keeps the hierarchy order in step with itemList after a front insert.
                ResetSubSiblingIndex();
            }
            else
            {
                //rear move
                itemList.Add(rt);
                spawnList.Add(spawnIdx);
            }
        }

        OnUpdateItem(currentIdx, rt.gameObject);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ResetSubSiblingIndex()
    {
        // Walking from last to first and moving each item to sibling 0 leaves itemList[0] first,
        // matching list order.
        for (int idx = itemList.Count - 1; idx >= 0; idx--)
        {
            itemList[idx].transform.SetSiblingIndex(0);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateContentsSize()
    {
        Vector2 contentSize = Vector2.zero;
        // Example: 5 slots of width 720 give a content width of 3600, with height equal to one
        // page.
        contentSize.x = direction == ScrollGrid.Direction.Horizontal ? InstantiateTrs.Count * sizeDelta.x : sizeDelta.x;
        contentSize.y = direction == ScrollGrid.Direction.Vertical ? InstantiateTrs.Count * sizeDelta.y : sizeDelta.y;
        _RectTransform.sizeDelta = contentSize;

        UpdateScrollRect();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void MoveGridItems(int moveIdx, bool bForce)
    {
        StartCoroutine(MoveGridPosition(moveIdx, bForce));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    IEnumerator MoveGridPosition(int moveIdx, bool bForce)
    {
        // Waits until Init's coroutine or AddItem has finished spawning.
        while (scRect.bInitItems)
        {
            yield return null;
        }

        if (direction == ScrollGrid.Direction.Horizontal)
        {
            if (bForce)
            {
                // A negative x brings page moveIdx to the left edge. The vertical branch uses a
                // positive y.
                _RectTransform.anchoredPosition = new Vector2(-moveIdx * sizeDelta.x, 0);
            }
            else
            {
                // Tweens over 0.3 seconds; OnDisable cancels it.
                LeanTween.move(_RectTransform, new Vector2(-moveIdx * sizeDelta.x, 0), 0.3f);
            }
        }
        else
        {
            if (bForce)
            {
                _RectTransform.anchoredPosition = new Vector2(0, moveIdx * sizeDelta.y);
            }
            else
            {
                LeanTween.move(_RectTransform, new Vector2(0, moveIdx * sizeDelta.y), 0.3f);
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void UpdateScrollRect()
    {
        // The page length is cast to int, so a fractional size is truncated.
        scRect.SetBase(flipType, true
            , direction == ScrollGrid.Direction.Horizontal ? (int)this.sizeDelta.x : (int)this.sizeDelta.y
            , this.InstantiateTrs.Count);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void RefreshItems()
    {
        // Repeats the update for every spawned item, relying on the two lists staying parallel.
        for (int idx = 0; idx < itemList.Count; idx++)
        {
            int itemIdx = spawnList[idx];
            OnUpdateItem(itemIdx, itemList[idx].gameObject);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnEnter()
    {
        base.gameObject.SetActive(true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnPostSetupItems()
    {
        // Clearing the flag releases waiting MoveGridPosition calls and makes bInitComplete true.
        scRect.bInitItems = false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnUpdateItem(int itemIdx, GameObject obj)
    {
        OnUpdateItemControll(itemIdx, obj);
    }

    protected abstract void OnUpdateItemControll(int itemIdx, GameObject obj);
}
