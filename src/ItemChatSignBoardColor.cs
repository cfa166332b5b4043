/*
 * Shows one sign board colour swatch and marks it selected or deselected within its scroll view.
 * Awake hooks the button once. OnInit sets the colour and index and, for the scroll's current
 * selection, runs the same click path, which passes this item's index and overlay to the scroll
 * view and hides the overlay.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using NetData = GameLib.NetData;
using UIHelper = GameLib.UIHelper;

public class ItemChatSignBoardColor : ScrollItem
{
	public Button BtnSelect;
	public GameObject objDeselected;

	public Image imgSampleColor;

	private int idx;

	#region Override Event
  protected override void Awake()
	{
		BtnSelect.onClick.AddListener(BtnClickEvent);
	}
	#endregion Override Event

	#region Custom Method
	private ExtendScrollChatSignBoardColor scrollview;

	public void OnInit(int pIdx, ExtendScrollChatSignBoardColor pScroll)
	{
		GameLib.UIHelper.SetColor(imgSampleColor, ChatRefer.SIGNBOARD_COLOR_TAG[pIdx]);
		idx = pIdx;
		scrollview = pScroll;

		// The preselected swatch goes through the click path so the scroll view is notified as if
		// it had been clicked; the others only show the deselected overlay.
		if (pIdx == scrollview.selectedIdx) BtnClickEvent();
		else objDeselected.SetActive(true);
	}

	private void BtnClickEvent()
	{
		if (scrollview != null)
		{
			scrollview.ActiveEvent(idx, objDeselected);
		}
		objDeselected.SetActive(false);
	}
	#endregion Custom Method
}
