/*
 * Lazily creates one child from the instatiateTrs prefab under this object and returns its
 * ItemEventStoryFriend; later calls reuse the first child instead of instantiating again.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GameLib;

public class DummyItem : UIBehaviour
{
	public Transform instatiateTrs;

	public ItemEventStoryFriend Set()
	{
        RectTransform tempTrs;
		if (transform.childCount == 0)
		{
			tempTrs = Instantiate<Transform>(instatiateTrs) as RectTransform;
			tempTrs.SetParent(transform, false);

			tempTrs.localPosition = Vector3.zero;
			tempTrs.localScale = Vector3.one;
		}
		else
		{
			tempTrs = transform.GetChild(0) as RectTransform;
		}

		return tempTrs.GetComponent<ItemEventStoryFriend>();
	}
}
