/*
 * Specializes the picture viewer for date pictures. The title depends on whether the viewed
 * picture is the current user's own and, if it is not, on the user's gender. The URL comes
 * straight from the board object, and reporting opens the declaration popup in date mode. Awake
 * adds the add-picture handler after the base setup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static GameLib.NetData;

public class ChatViewDatePicture : ChatViewPicture
{
	protected override void Awake() 
	{
		base.Awake();
		btnAdd.onClick.AddListener(AddPicture);
	}
	
	private void AddPicture()
	{
		ChatSignBoard chatSignBoard = UISceneController.Instance.chatRefer.OpenChatPopup<ChatSignBoard>(PopAlign.Center);
		if (chatSignBoard != null)
		{
			chatSignBoard.UpdateDateBtns();
		}
	}

	protected override string GetUrlString(GlobalBoardObj board_info)
	{
		return board_info.url;
	}
	
	protected override void SetTitle(GlobalBoardObj pBoard)
	{
		if (pBoard != null)
		{
			txtTitle.text = (GameLib.NetManager.user.user_seq.Equals(pBoard.user_seq ) == true) ? GameLib.NetTable.GetUITxt("dancinghall_gameroom_date_07") : GameLib.NetTable.GetUITxt(GameLib.NetManager.user.sex.Equals(GameLib.AVATAR_GENDER.MALE) == true ? "dancinghall_gameroom_date_07_01" : "dancinghall_gameroom_date_07_00");
		}
		else
		{
			txtTitle.text = GameLib.NetTable.GetUITxt("dancinghall_gameroom_date_07_08");
		}
	}
	
	protected override IEnumerator SetUserInfo(GlobalBoardObj board_info)
	{
		// Users cannot report their own picture. The coroutine ends at once without waiting.
		btnDeclaration.interactable = (GameLib.NetManager.user.user_seq != board_info.user_seq);
		yield break;
	}
	
	protected override void ShowDeclaration(GlobalBoardObj board_info)
	{
		string strError = null;
		// The level check is applied before the already-reported check, so a user below level 10
		// sees only the level error.
		if (GameLib.NetManager.user.lvl < 10)
		{
			strError = "ERROR_CHATTING_BILLBOARD_REPORT_FAIL_02";
		}
		else if (isReport == true)
		{
			strError = "ERROR_CHATTING_BILLBOARD_REPORT_FAIL_04";
		}
		else
		{
			ChatSignBoardDeclaration victim = UISceneController.Instance.chatRefer.OpenChatPopup<ChatSignBoardDeclaration>(PopAlign.Left);
			if (victim != null)
			{
				// The board sequence is 0 because date mode sends the user sequence and URL
				// instead. The scene's name property is used when present and falls back to the
				// board nickname when it is null.
				victim.SetData(0, board_info.user_seq, UISceneController.Instance.current.GetProperty<string>("somethingUserName") ?? board_info.nickname, board_info.url, true);
			}
		}
		
		if (string.IsNullOrEmpty(strError) == false)
		{
			UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_600_300.SetContentsBySystemKey(strError));
		}
	}
}
