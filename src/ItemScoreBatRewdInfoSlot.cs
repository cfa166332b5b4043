/*
 * Shows one score battle reward row; a score below 0 marks it unavailable, showing a centered dash
 * with objCover active.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class ItemScoreBatRewdInfoSlot : ScrollItem
{
	public Image sprGem;
	public Text txtScore;
	public Text txtGem;
	public Text txtDen;
	public GameObject objCover;

	public void OnUpdate(int pScore, string pGem, int pDen, Sprite pSprGem)
	{
		bool bAvail = pScore > -1;

		// A score of 0 is shown as 1 in the cut format.
		txtScore.text = bAvail == false ? "-" : string.Format(NetTable.GetUITxt("scorebattle_cut"), pScore == 0 ? 1 : pScore);
		txtScore.alignment = (bAvail == true ? TextAnchor.MiddleRight : TextAnchor.MiddleCenter);
		txtGem.text = pGem;
		txtDen.text = string.Format("{0:N0}", pDen);
		sprGem.sprite = pSprGem;
		objCover.SetActive(!bAvail);
	}
}
