/*
 * Shows one enchant level row of a couple ring: level text and total bonus. For special rings it
 * also shows a clickable entry that reports the ring id and level, sometimes under a cover
 * message.
 */
using UnityEngine;
using GameLib;
using UnityEngine.UI;

public class ItemCoupleRingBenefit : ScrollItem 
{
	// delegate, event
	
	// public, protected variables
	public Button btnCoupleRingBenefit;
	public Text txtEnchant;
	public Text txtCpBonus;
	public Text txtCoverMent;
	public GameObject objCover;
	
	// private variables

	// functions	
	public void OnUpdate(CoupleRingParam pRingParam, CoupleRingEnchantParam pEnchantParam, int pCurEnchant, bool bAbleMake = false, System.Action<string, int> pCallback = null)
    {
		btnCoupleRingBenefit.onClick.RemoveAllListeners();
		// Enabled only for special rings whose current enchant does not exceed this row's level.
		// For example, a current enchant of 3 enables rows 3 and up.
		btnCoupleRingBenefit.enabled	= (pRingParam.ring_type.Equals("special") && !(pCurEnchant	> pEnchantParam.upgrade_no));

		if(btnCoupleRingBenefit.enabled)
		{
			btnCoupleRingBenefit.onClick.AddListener(() =>
			{
				if(pCallback != null)
					pCallback(pRingParam.id, pEnchantParam.upgrade_no);
			});
		}

		// The cover shows on enabled rows when the ring can still be made, or when the row is not
		// the current level. An owned ring at enchant 3 leaves row 3 uncovered and covers rows 4
		// and up.
		objCover.SetActive(btnCoupleRingBenefit.enabled && (bAbleMake || !(pCurEnchant == pEnchantParam.upgrade_no)));

		if(objCover.activeSelf)
		{
			txtCoverMent.text = NetTable.GetUITxt((bAbleMake) ? "couple_ring_state_craft" :"couple_ring_need_enchant"); 
		}

		txtEnchant.text = string.Format(NetTable.GetUITxt("couple_ring_info_grade_list"),pEnchantParam.upgrade_no);
		// The bonus grows linearly. Base 10, enchant_bonus 5 and level 3 give 10 + 15 = 25.
		int 	iBennefitValue	= (pRingParam.base_bonus + (pRingParam.enchant_bonus * pEnchantParam.upgrade_no) );
		txtCpBonus.text = string.Format(NetTable.GetUITxt("couple_ring_bonus"), iBennefitValue);
    }
}
