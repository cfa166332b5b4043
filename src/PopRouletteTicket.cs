/*
 * Displays a ticket count in a popup that fades to opaque white, stays four seconds, fades out
 * over one second and then deactivates itself; SetData restarts this sequence from the beginning.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using GameLib;

public class PopRouletteTicket : UnityEngine.EventSystems.UIBehaviour
{
	public UnityEngine.UI.Text txtAmount;
	public UnityEngine.UI.Image imgItem;

	float hideX;
	float showX;

	public void SetData(int pTicketAmount)
	{
		gameObject.SetActive(true);
		txtAmount.text = string.Format(NetTable.GetUITxt("roulette_num"), pTicketAmount);

		// Fades left running by an earlier call are cancelled so an old fade-out cannot keep
		// dimming the popup after it is shown again.
		if (LeanTween.isTweening(GetComponent<RectTransform>()))
		{
			LeanTween.cancel(GetComponent<RectTransform>());
		}

		if (LeanTween.isTweening(txtAmount.rectTransform))
		{
			LeanTween.cancel(txtAmount.rectTransform);
		}

		// Stopping by name works only because the coroutine is also started by name.
		StopCoroutine("ShowTicket");
		StartCoroutine("ShowTicket");
	}

	public IEnumerator ShowTicket()
	{
		gameObject.SetActive(true);

		LeanTween.color(GetComponent<RectTransform>(), Color.white, 0.1f);
		LeanTween.colorText(txtAmount.rectTransform, Color.white, 0.1f);

		yield return WaitSecond.Get(4f);

		LeanTween.color(GetComponent<RectTransform>(), new Color(1, 1, 1, 0), 1f);
		LeanTween.colorText(txtAmount.rectTransform, new Color(1, 1, 1, 0), 1f);

		yield return WaitSecond.Get(1f);
		LeanTween.cancel(GetComponent<RectTransform>());
		LeanTween.cancel(txtAmount.rectTransform);
		gameObject.SetActive(false);
	}
}
