/*
 * Shows a shutdown notice after a kick and then quits the application. Start waits one fixed
 * update, makes the confirm button quit, closes any story auto panel, and picks a built-in English
 * message by kick reason. It waits until fonts finish loading before revealing the text and
 * button, then quits after five seconds unless the button was pressed first.
 */
using System.Collections;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class PowerOffMain : MonoBehaviour
{
	public Text txt = null;
	public Button btnConfirm = null;

	private IEnumerator Start()
	{
		yield return new WaitForFixedUpdate();

		SetInteraction();

		string textKey = string.Empty;
		Story_AutoPanel storyPanel = FindObjectOfType<Story_AutoPanel>();
		if(storyPanel)
			storyPanel.OnExitInGame(false, false);
		
		switch(DynamicEnvironment.kickReason)
		{
			case DynamicEnvironment.Kick.BLOCK:
				textKey = "ERROR_HASBEEN_BANNED";
				txt.text = "This account has been banned.\nPlease contact Customer Center";
				break;

			case DynamicEnvironment.Kick.DUPLICATE:
				textKey = "ERROR_LOGIN_ANOTHER";
				txt.text = "This app will exit. Because login from another device";
				break;

			case DynamicEnvironment.Kick.VERSION:
				textKey = "ERROR_NLAST_VERSION";
				txt.text = "Not the latest version. Please try again after updating the app";
				break;

			default:
				txt.text = "This App Will Be Shut Down\nPlease Restart";
				break;
		}

		// Server text replaces the built-in message only when the table is loaded and holds the
		// key; otherwise the English fallback stays.
		if(NetTable.isLoadComplete && NetTable.IsExistSystemText(textKey))
			txt.text = NetTable.GetSystemTxt(textKey);

		while(true)
		{
			if(!FontManager.Instance.IsLoadComplete)
				yield return new WaitForFixedUpdate();
			else
				break;
		}

		txt.gameObject.SetActive(true);
		btnConfirm.gameObject.SetActive(true);

		yield return WaitSecond.Get(5f);

		Application.Quit();
	}

	private void SetInteraction()
	{
		btnConfirm.onClick.RemoveAllListeners();
		btnConfirm.onClick.AddListener(() => 
			{
				Application.Quit();
			});
	}
}
