/*
 * Shows the lost-battle result: plays the lose sound, reports a zero-score finish for the current
 * play sequence and camp, and keeps OK disabled until the server replies. OK and the error alert
 * both call GotoFamCamp, which tears down the versus avatars and opens the fam battle main page.
 */
using GameLib;
using static GameLib.NetData;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FamResult_FailUI : MonoBehaviour
{
	public GameObject root;
	public Button btnOK;

	public IEnumerator Show()
	{
		gameObject.SetActive(value: true);

		FamStage fs = FindObjectOfType<FamStage>();
		// With no stage yet, wait two frames and look again.
		if (fs == null)
		{
			yield return WaitSecond.EndOfFrame;
			yield return WaitSecond.EndOfFrame;
			fs = FindObjectOfType<FamStage>();
		}

		fs.PlaySFX(FamStage.STAGE_SFX.ingame_result_lose);
		int gameSeq = FamStageForm.EnterTo.playSeq;
		int camp = FamStageForm.EnterTo.campIndex;
		// Disabled until the result request finishes, so the player can't leave first.
		btnOK.enabled = false;
		btnOK.onClick.RemoveAllListeners();
		btnOK.onClick.AddListener(delegate
		{
			GotoFamCamp();
		});
		yield return StartCoroutine(OnSendServerGameResult(gameSeq, camp, 0, 0));
		btnOK.enabled = true;
	}

	private IEnumerator OnSendServerGameResult(int pGameSeq, int pCamp, int pClearNPC, int pScore)
	{
		int _msgReqStatus = 0;
		NetManager.ReqFamBattleFinish(pGameSeq, pCamp, pClearNPC, pScore, delegate (NetManager.ErrorCode pErorCode, FamGameResult pResult)
		{
			if (pErorCode != 0)
			{
				UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800f, 400f), NetTable.GetSystemTxt(pErorCode.ToString())), delegate
				{
					GotoFamCamp();
				});
			}
			// Set on success and error alike, so the loop below ends once the server replies.
			_msgReqStatus = 1;
		});
		while (_msgReqStatus == 0)
		{
			yield return WaitSecond.EndOfFrame;
		}
	}

	private void GotoFamCamp()
	{
		FamStageForm.EnterTo.ClearAvatar();
		FamStage fs = FindObjectOfType<FamStage>();
		if (fs != null)
		{
			// Enemy avatars leave versus mode before being destroyed.
			for (int i = 0; i < fs.enemyAvatars.Count; i++)
			{
				if (fs.enemyAvatars[i] != null)
				{
					fs.enemyAvatars[i].ExitVersusMode();
					UnityEngine.Object.DestroyImmediate(fs.enemyAvatars[i]);
				}
			}
			if (fs.ownAvatar != null)
			{
				fs.ownAvatar.ExitVersusMode();
				UnityEngine.Object.DestroyImmediate(fs.ownAvatar.gameObject);
			}
		}
		UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_FAM_BATTLE, true, true, false);
	}
}
