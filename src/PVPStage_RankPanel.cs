/*
 * Fills one row of a PVP ranking list. LoadPetIcons builds a static sprite cache from thumbnail
 * keys, and Set reads from it, so LoadPetIcons must run before any Set call. Set shows the score
 * and background only for the team index, the image at the rank index, an optional chance-level
 * badge and a pet icon with a random speech line.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using System.Runtime.CompilerServices;

public class PVPStage_RankPanel : MonoBehaviour
{
	/// <summary>
	/// Shared by all rows; Set looks keys up after replacing each "c" in the pet id with "c_a_".
	/// </summary>
	public static Dictionary<string, Sprite> penIcons;
	public Image[] back_Panel;
	public Text txtNickname;
	public Text[] txtScores;
	public Image[] imgRank;
	public Image imgPet;
	public Image imgChanceLevel;
	public Text txtPetMent;
	public Image highlight_me;
	public Sprite[] sprChanceLevels;
	public GameObject objBeatup;

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void LoadPetIcons(string[] pPetThumbs)
	{
		// Replaces any earlier cache; duplicate keys are skipped so Add does not throw.
		penIcons = new Dictionary<string, Sprite>();
		for (int i = 0; i < pPetThumbs.Length; i++)
		{
			if (!penIcons.ContainsKey(pPetThumbs[i]))
			{
				penIcons.Add(pPetThumbs[i], ResourceManager.LoadPetICO(pPetThumbs[i]));
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Set(int pTeam, string pNickname, int pRank, int pScore, string pPetID, int pPetState, int pChanceLevel, bool pIsMe, int pCombo)
	{
		int i;
		List<NpcMentTextParam> ment;
		string ment_data;

		txtNickname.text = pNickname;
		highlight_me.gameObject.SetActive(pIsMe);
		for (i = 0; i < back_Panel.Length; i++)
		{
			if (pTeam == i)
			{
				// For example, 1234567 becomes "1,234,567", and 0 prints "0".
				txtScores[i].text = string.Format("{0:###,###,##0}", pScore);
				txtScores[i].gameObject.SetActive(true);
				back_Panel[i].gameObject.SetActive(true);
			}
			else
			{
				txtScores[i].gameObject.SetActive(false);
				back_Panel[i].gameObject.SetActive(false);
			}
		}
		for (i = 0; i < imgRank.Length; i++)
		{
			if (pRank == i)
			{
				imgRank[i].gameObject.SetActive(true);
			}
			else
			{
				imgRank[i].gameObject.SetActive(false);
			}
		}
		if (pChanceLevel == 0)
		{
			imgChanceLevel.gameObject.SetActive(false);
		}
		else
		{
			imgChanceLevel.gameObject.SetActive(true);
			// Level 0 hides the badge, so index 0 of sprChanceLevels is never used here.
			imgChanceLevel.sprite = sprChanceLevels[pChanceLevel];
		}
		if (objBeatup != null)
		{
			objBeatup.SetActive(pCombo >= 300);
		}
		if (!string.IsNullOrEmpty(pPetID) && penIcons.ContainsKey(pPetID.Replace("c", "c_a_")))
		{
			if (pPetState > 0)
			{
				// Pet state is 1-based here, and a state of 0 or less hides the speech bubble.
				ment = NetTable.GetNpcMentTextParamList(pPetID, pPetState - 1);
				if (ment == null)
				{
					txtPetMent.transform.parent.gameObject.SetActive(false);
				}
				else
				{
					if (ment.Count > 0)
					{
						// The integer Random.Range excludes its upper bound, so this picks one
						// valid entry.
						ment_data = ment[UnityEngine.Random.Range(0, ment.Count)].des;
						txtPetMent.text = ment_data;
						txtPetMent.transform.parent.gameObject.SetActive(true);
					}
					else
					{
						txtPetMent.transform.parent.gameObject.SetActive(false);
					}
				}
			}
			else
			{
				txtPetMent.transform.parent.gameObject.SetActive(false);
			}
			imgPet.sprite = penIcons[pPetID.Replace("c", "c_a_")];
		}
		else
		{
			// Fallback when the id is empty or its converted key is not cached.
			imgPet.sprite = penIcons["c_a_0000"];
			txtPetMent.transform.parent.gameObject.SetActive(false);
		}
	}
}
