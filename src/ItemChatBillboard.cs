/*
 * Shows one global chat billboard message as a scroll row. OnUpdate colors and fills the text and
 * shows the picture and report buttons as the entry allows. The report button shows an alert if
 * the message was already reported or the user is below level 10, and otherwise opens the review
 * popup's report form. The picture button opens a viewer with the full list and this index. The
 * toggle starts a marquee coroutine for text wider than its mask; the coroutine loops until
 * ResetPosition or OnDisable stops it. Each listener is cleared before it is added, so repeated
 * OnUpdate calls leave one listener per control.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using GameLib;

public class ItemChatBillBoard : ScrollItem
{
    public RectTransform	maskRect;
	public Toggle			toggleMove;
	public Text				txtMsg;
	public Button			btnDeclaration;
	public Button			btnPicture;
	public Sprite[]			sprReportButton;

	private Vector2			originPosition;
	private Vector2			targetPosition;
	private Color			txtColor;
	private ChatSignBoardReview	reviewPopup;

	private long			sbSeq = 0;
	private long			userSeq = 0;
	private string			nickName;
	private bool			isReport = false;

	protected override void OnDisable()
	{
		base.OnDisable();
		// The marquee loop never ends by itself, so it is stopped here.
		StopAllCoroutines();
	}

	public void OnUpdate(List<ChatSignBoardReview.FilterGlobalBoard> pList, int pIdx, ChatSignBoardReview pReviewPopup)
	{
		var _board = pList[pIdx];

	 	reviewPopup = pReviewPopup;

	 	// Cutoff rows skip this and keep whatever color txtMsg already has.
	 	if(!_board.bCutoff)
	 	{
	 		ColorUtility.TryParseHtmlString(UISceneController.Instance.chatRefer.boardColorTagList[_board.GetGlobalBoard().color], out txtColor);
			txtMsg.color = txtColor;
	 	}

		// Only the exact lowercase "y" counts as reported.
		isReport = _board.GetGlobalBoard().rprt.Equals("y") ? true : false;

		sbSeq = _board.GetGlobalBoard().sb_seq;
		userSeq = _board.GetGlobalBoard().user_seq;
		nickName = _board.GetGlobalBoard().nickname;

		txtMsg.text = _board.bCutoff ? string.Format(NetTable.GetUITxt("chatting_reject_msg"), nickName) : string.Format("{0} : {1}", nickName, _board.GetGlobalBoard().message);
		btnDeclaration.GetComponent<Image>().sprite = isReport ? sprReportButton[1] : sprReportButton[0];
		// Hidden when the current user wrote the message.
		btnDeclaration.gameObject.SetActive(userSeq != NetManager.user.user_seq);

		btnDeclaration.onClick.RemoveAllListeners();
		btnDeclaration.onClick.AddListener(() =>
		{
			if(isReport == true)
			{
				UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(600f, 300f), NetTable.GetSystemTxt("ERROR_CHATTING_BILLBOARD_REPORT_FAIL_04"), 32, "message_btn_confirm", "message_btn_cancel"));
				return;
			}
			else if(GameLib.NetManager.user.lvl < 10)
			{
				// 전광판 신고는 10렙 이상만 이용 가능하다 메시지
				UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(600f, 300f), NetTable.GetSystemTxt("ERROR_CHATTING_BILLBOARD_REPORT_FAIL_02"), 32, "message_btn_confirm", "message_btn_cancel"));
			}
			else
			{
				reviewPopup.OpenDeclarationPopup(sbSeq, nickName);
			}
		});

		// Shown only when the entry has a positive image index.
		btnPicture.gameObject.SetActive(_board.GetGlobalBoard().imgidx > 0);
		btnPicture.onClick.RemoveAllListeners();
		btnPicture.onClick.AddListener(() =>
		{
			var popup = UISceneController.Instance.chatRefer.OpenChatPopup<ChatViewPicture>();
			if(popup != null) popup.OnInit(pList, pIdx);
		});

		ResetPosition();
		toggleMove.onValueChanged.RemoveAllListeners();
		toggleMove.onValueChanged.AddListener((bOn) =>
		{
			OnToggle();
		});
		// If the toggle was on, this change fires onValueChanged, and OnToggle then calls
		// ResetPosition.
		toggleMove.isOn = false;
	}

	private void ResetPosition()
	{
		StopAllCoroutines();
		txtMsg.rectTransform.anchoredPosition = Vector2.zero;
	}

	private void OnToggle()
	{
		if(toggleMove.isOn == true)
			StartCoroutine(MoveText());
		else
			ResetPosition();
	}

	/// <summary>
	/// Puts the text back at zero and returns false when the text fits inside the mask. On the
	/// first pass the start is x 0; later passes start at the mask's right edge. The target is the
	/// negative text width. Example: mask 400, text 600 scrolls 0 to -600 first, then 400 to -600
	/// on each repeat.
	/// </summary>
	private bool CheckMovement(bool bFirstMove)
	{
		RectTransform _rtxtMessage = txtMsg.rectTransform;
		_rtxtMessage.anchoredPosition = Vector2.zero;

		if(_rtxtMessage.sizeDelta.x <= maskRect.sizeDelta.x)
			return false;

		// first pos
		if(bFirstMove)
			originPosition = new Vector2(0f, 5f);
		else
			originPosition = new Vector2(maskRect.sizeDelta.x, 5f);

		targetPosition = new Vector2(-(txtMsg.rectTransform.sizeDelta.x), 5f);

		return true;
	}

	private IEnumerator MoveText()
	{
		RectTransform rtxtMsg;

		// Waits one frame before measuring sizes.
		yield return null;

		if(!CheckMovement(true)) yield break;
		rtxtMsg = txtMsg.rectTransform;

		Vector2 mov = txtMsg.rectTransform.anchoredPosition;

		float movex = 0f;
		while(rtxtMsg.anchoredPosition.x > targetPosition.x)
		{
			// Moves left at 100 units per second.
			movex = rtxtMsg.anchoredPosition.x - (Time.deltaTime * 100f);
			mov.x = movex;
			rtxtMsg.anchoredPosition = mov;

			yield return null;
		}

		// Its return value is ignored, since the width already passed the check above.
		CheckMovement(false);
		rtxtMsg.anchoredPosition = originPosition;

		do
		{
			// Jumps back to the start once the text is past the target, then keeps scrolling.
			if(rtxtMsg.anchoredPosition.x < targetPosition.x)
			{
				rtxtMsg.anchoredPosition = originPosition;
				mov = rtxtMsg.anchoredPosition;
			}

			movex = rtxtMsg.anchoredPosition.x - (Time.deltaTime * 100f);
			mov.x = movex;
			rtxtMsg.anchoredPosition = mov;

			yield return null;
		} while(true);
	}
}
