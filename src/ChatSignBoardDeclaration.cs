/*
 * Shows a report popup with a four-entry reason dropdown and sends the chosen reason either as a
 * date report or as a board report. OnEnter rebinds both buttons and rebuilds the options each
 * time the popup opens, so listeners do not pile up. One of the SetData overloads must run before
 * confirm is pressed, because they set the target that OnReport sends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChatSignBoardDeclaration : ChatPopBase
{
	public ChatRefer chatRefer;

	public Button btnConfirm;
	public Button btnClose;
	public Dropdown btnReason;

	public Text txtNickname = null;

	private string url;
	private int reportReason;
	private long sb_seq;
	private long userSeq;
	private bool isDateDeclaration;

	public override void OnEnter()
	{
		gameObject.SetActive(true);

		btnConfirm.onClick.RemoveAllListeners();
		btnConfirm.onClick.AddListener(OnReport);

		btnClose.onClick.RemoveAllListeners();
		btnClose.onClick.AddListener(() => { chatRefer.ClosePopup(); });

		btnReason.ClearOptions();
		btnReason.AddOptions(new List<Dropdown.OptionData>
		{
			new Dropdown.OptionData(GameLib.NetTable.GetUITxt("chatting_billboard_report_reason2")),
			new Dropdown.OptionData(GameLib.NetTable.GetUITxt("chatting_billboard_report_reason3")),
			new Dropdown.OptionData(GameLib.NetTable.GetUITxt("chatting_billboard_report_reason4")),
			new Dropdown.OptionData(GameLib.NetTable.GetUITxt("chatting_billboard_report_reason5"))
		});
		btnReason.onValueChanged.RemoveAllListeners();
		// Holds the zero-based dropdown index; it is synced to the shown value on each opening and
		// updated on change.
		btnReason.onValueChanged.AddListener((int pSelected) => { reportReason = pSelected; });
		reportReason = btnReason.value;
	}
	
	public override void OnLeave()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Board-post variant: clears the user sequence, URL and date flag so that an earlier date
	/// report's target does not carry over into this report.
	/// </summary>
	public void SetData(long pSb_seq, string pNickname)
	{
		sb_seq = pSb_seq;
		userSeq = 0;
		txtNickname.text = pNickname;
		url = string.Empty;
		isDateDeclaration = false;
	}

	public void SetData(long pSb_seq, long pSeq, string pNickname, string pUrl, bool pIsDate = false)
	{
		url = pUrl;
		isDateDeclaration = pIsDate;
		userSeq = pSeq;
		txtNickname.text = pNickname;
		sb_seq = pSb_seq;
	}

	private void OnReport()
	{
		if (isDateDeclaration)
		{
			// The zero-based index is shifted by one, so the first option sends 1 and the fourth
			// sends 4.
			GameLib.NetManager.SetDateReport(userSeq, url, reportReason + 1);
		}
		else
		{
			chatRefer.SendBoardReportToServer(sb_seq, reportReason + 1, txtNickname.text);
		}
		// The popup closes once either send call has returned.
		chatRefer.ClosePopup();
	}
}
