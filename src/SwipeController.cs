/*
 * Builds a row or column of clones of instantiateTrs under this transform for a swipe-driven list
 * and leaves filling them to subclasses through UpdateItem. InitData wires the parent
 * SwipeDetector to the caller's callback and mode, then spawns. Later calls only add clones up to
 * maxAmount, so earlier items are kept.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public abstract class SwipeController : MonoBehaviour
{
	protected List<RectTransform> spawnList = new List<RectTransform>();
	
	public GameObject instantiateTrs;
	public int maxAmount;
	public SwipeDetector.SwipeMode swipeMode = SwipeDetector.SwipeMode.HORIZONTAL;
	
    private SwipeDetector detector = null;
	protected bool bInitComplete = false;
    private Vector2 itemSize = Vector2.zero;

	public bool isInit{get{return bInitComplete;}}
	protected abstract void UpdateItem();

	/// <summary>
	/// Runs only after the first completed init; each disable then adds any missing clones and
	/// calls UpdateItem again.
	/// </summary>
	void OnDisable()
	{
        if (!bInitComplete) return;
        SpawnItems();
	}

	public void InitData(SwipeDetector.OnSwipeCallback pCallback)
	{
		// Cleared first so an OnDisable arriving mid-init does not spawn.
		bInitComplete = false;
		FindComponent();

        detector.SetSwipeListener(pCallback);
        detector.Init(swipeMode);

        SpawnItems();
    }

	void FindComponent()
	{
		if(detector == null) detector = gameObject.GetComponentInParent<SwipeDetector>();
	}

    void SpawnItems()
	{
		itemSize = instantiateTrs.GetComponent<RectTransform>().sizeDelta;

		// Starting at the current count means only missing clones are made.
		for (int i = spawnList.Count; i < maxAmount; i++)
		{
			var go = Instantiate(instantiateTrs);
			var rectTransform = go.GetComponent<RectTransform>();
			rectTransform.SetParent(transform);

			rectTransform.localPosition = Vector3.zero;
			rectTransform.localScale = Vector3.one;
			rectTransform.localRotation = Quaternion.identity;
			// Clones are laid out by index along the swipe axis: with itemSize (200,100), clone 2
			// sits at (400,0) horizontally or (0,-200) vertically, going downward.
			rectTransform.anchoredPosition = (swipeMode == SwipeDetector.SwipeMode.HORIZONTAL) ? new Vector2(itemSize.x * i, 0) : new Vector2(0, itemSize.y * -i);

			rectTransform.gameObject.SetActive(false);
			spawnList.Add(rectTransform);
		}

		UpdateItem();
		bInitComplete = true;
	}
}
