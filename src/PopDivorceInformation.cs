/*
 * Shows the record of a breakup. Init stores the result, rewires the close button, and uses the
 * first player's gender to choose which nickname slot gets that player's level and name. The other
 * slot shows the secede text when ex_seq is -1 and a dash otherwise. The formation and divorce
 * dates, the wedding date and the couple and wedding counts then come from the stored result.
 */
using GameLib;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopDivorceInformation : UIBasePopup
{
	public AvatarCoupleSupport avatarViewer;
	public AvatarBackground avatarBg;
	public Button btnClose;
	public Text txtNickM;
	public Text txtNickF;
	public Text txtMake;
	public Text txtWedd;
	public Text txtDivorce;
	public Text txtMakeCount;
	public Text txtWeddCount;
	private NetData.DivorceResult data;
	/// <summary>
	/// The month is unpadded and the day is padded to two digits.
	/// </summary>
	private readonly string dateStrForm = "yyyy-M-dd";

	public void Init(NetData.User pPlayerData1, NetData.User pPlayerData2, NetData.DivorceResult pData = null)
	{
		this.data = pData;
		this.SetInteraction();
		// An ex_seq of -1 selects the secede text for the partner's slot.
		bool isSecede = pData.ex_seq == -1L;
		bool bIsMale = pPlayerData1.GetGender() == UIHelper.Gender.m.ToString();
		string text = string.Format(NetTable.GetUITxt("breakingcouple_pop_secede"), new object[0]);
		// For a male first player, the M slot gets his formatted name. Otherwise it gets the
		// secede text or a dash, and the F slot below mirrors this.
		string pPlayerNickM = (!bIsMale) ? ((!isSecede) ? "-" : text) : this.ConvertNickname(pPlayerData1);
		string pPlayerNickF = (!bIsMale) ? this.ConvertNickname(pPlayerData1) : ((!isSecede) ? "-" : text);
		this.avatarViewer.Init(new AvatarBase[]
		{
			new AvatarBase(pPlayerData1)
		});
		this.avatarBg.SetData(pPlayerData1.deco.p, false, true);
		this.UpdateBaseInfo(pPlayerNickM, pPlayerNickF);
	}

	private string ConvertNickname(NetData.User pTargetPlayer)
	{
		return string.Format(NetTable.GetUITxt("common_level2"), pTargetPlayer.GetLevel(), pTargetPlayer.GetNickname());
	}

	private void SetInteraction()
	{
		// Clearing the listeners first keeps repeated Init calls from stacking close handlers.
		this.btnClose.onClick.RemoveAllListeners();
		this.btnClose.onClick.AddListener(delegate
		{
			SingletonWithMono<global::PopupManager>.Instance.ClosePopup();
		});
	}

	private void UpdateBaseInfo(string pPlayerNickM, string pPlayerNickF)
	{
		this.txtNickM.text = pPlayerNickM;
		this.txtNickF.text = pPlayerNickF;
		this.txtMake.text = this.data.couple_dt.ToString(this.dateStrForm);
		// A default DateTime means no wedding is recorded, so a dash is shown.
		this.txtWedd.text = ((!(this.data.wedding_dt == default(DateTime))) ? this.data.wedding_dt.ToString(this.dateStrForm) : "-");
		this.txtDivorce.text = this.data.break_dt.ToString(this.dateStrForm);
		this.txtMakeCount.text = string.Format(NetTable.GetUITxt("breakingcouple_info_information_02_01"), this.data.couple_cnt.ToString());
		this.txtWeddCount.text = string.Format(NetTable.GetUITxt("breakingcouple_info_information_02_01"), this.data.wedding_cnt.ToString());
	}
}
