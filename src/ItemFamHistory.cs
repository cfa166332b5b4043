/*
 * Fills one fam history row: the caller supplies the icon sprite, the record's type picks the
 * title and description texts, and the date line is written for every type. Most types put the
 * record's name into a localized template, while SupportLv, Battle and SeasonRank read the id
 * instead. Donate clears both texts, and types with no case leave them as they were.
 */
using UnityEngine;
using UnityEngine.UI;

using GameLib;
using static GameLib.NetData;

public class ItemFamHistory : ScrollItem
{
	public Image imgIcon;
	public Text txtTitle;
	public Text txtDesc;
	public Text txtDate;
	
	public void OnUpdate(FamHistory pHistory, Sprite sprIcon)
	{
		imgIcon.sprite = sprIcon;

		// Types with no matching case hit default, which writes neither title nor description, so
		// a recycled row keeps its previous texts.
		switch((FamHelper.HistoryType)pHistory.type)
		{
		case FamHelper.HistoryType.Donate:
			txtTitle.text = string.Empty;
			txtDesc.text = string.Empty;
			break;
		case FamHelper.HistoryType.MasterSet:
			txtTitle.text = NetTable.GetUITxt ("fam_history_m_title");
			txtDesc.text = string.Format (NetTable.GetUITxt ("fam_history_m_text"), pHistory.name);
			break;
		case FamHelper.HistoryType.CoMasterSet:
			txtTitle.text = NetTable.GetUITxt ("fam_history_sm_title");
			txtDesc.text = string.Format (NetTable.GetUITxt ("fam_history_sm_text"), pHistory.name);
			break;
		case FamHelper.HistoryType.CoMasterDemote:
			txtTitle.text = NetTable.GetUITxt ("fam_history_sm_title_01");
			txtDesc.text = string.Format (NetTable.GetUITxt ("fam_history_sm_text_01"), pHistory.name);
			break;
		case FamHelper.HistoryType.Notice:
			txtTitle.text = NetTable.GetUITxt ("fam_history_n_title");
			txtDesc.text = string.Format (NetTable.GetUITxt ("fam_history_n_text"), pHistory.name);
			break;
		case FamHelper.HistoryType.SupportLv:
			txtTitle.text = NetTable.GetUITxt ("fam_history_v_title");
			// The id string is mapped to a SupportType; m, b and s each pick their own text and
			// any other result clears the description.
			FamHelper.SupportType supportType = FamHelper.GetSupportTypeFromString (pHistory.id);
			if(supportType == FamHelper.SupportType.m) {
				txtDesc.text = NetTable.GetUITxt ("fam_history_v_text_01");
			}
			else if(supportType == FamHelper.SupportType.b) {
				txtDesc.text = NetTable.GetUITxt ("fam_history_v_text_02");
			}
			else if(supportType == FamHelper.SupportType.s) {
				txtDesc.text = NetTable.GetUITxt ("fam_history_v_text_03");
			}
			else {
				txtDesc.text = string.Empty;
			}
			break;
		case FamHelper.HistoryType.Battle:
			txtTitle.text = NetTable.GetUITxt ("fam_history_bw_title");
			// Only "w" and "l" set a description; any other id leaves the previous description in
			// place, and a null id would throw on Equals.
			if(pHistory.id.Equals ("w")) {
				txtDesc.text = NetTable.GetUITxt ("fam_history_bw_text");
			}
			else if(pHistory.id.Equals ("l")) {
				txtDesc.text = NetTable.GetUITxt ("fam_history_bl_text");
			}
			break;
		case FamHelper.HistoryType.SeasonRank:
			txtTitle.text = NetTable.GetUITxt ("fam_history_r_title");
			// The rank is taken from id rather than name and placed into the template.
			txtDesc.text = string.Format (NetTable.GetUITxt ("fam_history_r_text"), pHistory.id);
			break;
		case FamHelper.HistoryType.ManagerSet:
			txtTitle.text = NetTable.GetUITxt ("fam_mtitle");
			txtDesc.text = string.Format(NetTable.GetUITxt("fam_mtext"), pHistory.name); 
			break;
		
		case FamHelper.HistoryType.ManagerDemote:
			txtTitle.text = NetTable.GetUITxt ("fam_mtitle_erasure");
			txtDesc.text = string.Format(NetTable.GetUITxt("fam_mtext_erasure"), pHistory.name); 
		break;
		case FamHelper.HistoryType.FamCreate:
			txtTitle.text = NetTable.GetUITxt ("fam_history_c_tiltle");
			txtDesc.text = string.Format (NetTable.GetUITxt ("fam_history_c_text"), pHistory.name);
			break;
		case FamHelper.HistoryType.FamJoin:
			txtTitle.text = NetTable.GetUITxt ("fam_history_j_title");
			txtDesc.text = string.Format (NetTable.GetUITxt ("fam_history_j_text"), pHistory.name);
			break;
		case FamHelper.HistoryType.Secession:
			txtTitle.text = NetTable.GetUITxt ("fam_history_l_title");
			txtDesc.text = string.Format (NetTable.GetUITxt ("fam_history_l_text"), pHistory.name);
			break;
		case FamHelper.HistoryType.Exile:
			txtTitle.text = NetTable.GetUITxt ("fam_history_d_title");
			txtDesc.text = string.Format (NetTable.GetUITxt ("fam_history_d_text"), pHistory.name);
			break;
		default:
			break;
		}

		// The year is zero-padded to four digits and the month and day to two, inside square
		// brackets.
		txtDate.text = string.Format ("[{0:D4}/{1:D2}/{2:D2}]", pHistory.dt.Year, pHistory.dt.Month, pHistory.dt.Day);
	}
}
