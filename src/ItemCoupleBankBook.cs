/*
 * Fills one bank-book row with a heart coin record: timestamp, gender icon, amount, detail text
 * and an item label chosen by the row type.
 */
using UnityEngine;
using GameLib;
using UnityEngine.UI;

public class ItemCoupleBankBook : ScrollItem 
{
	// delegate, event

	// public, protected variables
	public Text txtItem;
	public Text txtDate;
	public Text txtDetailItem;
	public Text txtUseDetail;
	public Text txtDetail;
	public Image imgGenderIcon;

	// private variables

	// functions	
	public void OnUpdate(NetData.CoupleBankBookData.BankBookDetail pBankData, ExtendScrollCoupleBankBook.ITEM_TYPE pItemType, Sprite pIconSprite, string pStrDetailKey)
    {
		// Uses a 24-hour clock with minute precision.
		txtDate.text		= pBankData.reg_dt.ToString("yyyy.MM.dd HH:mm");
		imgGenderIcon.sprite = pIconSprite;
		// The label key depends only on the sign of the amount. Zero counts as non-negative and
		// takes the second key.
		txtDetailItem.text	= NetTable.GetUITxt( pBankData.amount < 0 ? "coupe_heartcoin_des23" : "coupe_heartcoin_des24");
		// The amount is shown unsigned, so -300 and 300 both display 300. Only the label above
		// shows the direction.
		txtUseDetail.text	= Mathf.Abs(pBankData.amount).ToString();
		txtDetail.text		= NetTable.GetUITxt(pStrDetailKey);

		switch(pItemType)
		{
		case ExtendScrollCoupleBankBook.ITEM_TYPE.USE:
			txtItem.text	= NetTable.GetUITxt("coupe_heartcoin_des20");
			break;
		case ExtendScrollCoupleBankBook.ITEM_TYPE.DEPOSIT:
			txtItem.text	= NetTable.GetUITxt("coupe_heartcoin_des22");
			break;
		// Any type other than USE and DEPOSIT gets a third label.
		default:
			txtItem.text	= NetTable.GetUITxt("coupe_heartcoin_des41");
			break;
		}
    }
}
