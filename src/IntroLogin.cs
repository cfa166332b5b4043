/*
 * Runs the login screen as a UI state. OnEnter wires the server-select and touch buttons and hides
 * the title, container and touch area. OnUpdate then requests the event key, shows the event and
 * notice web pages and waits for them to close, then fades in the logo. After that it checks for
 * Escape every frame to offer an exit prompt. The _isUseAbleBack flag is turned on by ShowLogo's
 * delayed callback and turned off by OnEnter and DoNext. A touch calls DoNext, which sends the
 * player to character creation, the first tutorial or the main page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using GameLib;

/// <summary>
/// 게임 로그인
/// </summary>
public class IntroLogin : UIBaseState
{
	public IntroMain main;
	public GameObject container;
	public GameObject title3d;
	public GameObject txtWebView;
	public Button btnServer;
	public Button touchArea;
	public Text txtCurrentServer;

	private bool		_isUseAbleBack;

	public override void OnEnter()
	{
		// Listeners are cleared before being added, so entering the state again does not stack
		// duplicate handlers.
		btnServer.onClick.RemoveAllListeners();
		btnServer.onClick.AddListener(() => UISceneController.Instance.ChangePage(UISceneController.Page.SERVER_SELECT));
		txtCurrentServer.text = DynamicEnvironment.NowServerTxT;

		// These stay hidden until ShowLogo's delayed callback, so the player cannot advance while
		// the web views are open.
		container.SetActive(false);
		touchArea.gameObject.SetActive(false);
		touchArea.onClick.RemoveAllListeners();
		touchArea.onClick.AddListener(() => DoNext());

		IntroExternCheck._isShowedAgreement = false;
		_isUseAbleBack = false;

		main.SetActive3dCam(true);
		base.gameObject.SetActive(true);
		title3d.SetActive(false);
    }

	public override IEnumerator OnUpdate()
	{
		IEnumerator coroutineWebView = null;
		IEnumerator coroutineExit = null;

		txtWebView.SetActive(true);
		yield return WaitSecond.EndOfFrame;

		// The event key request runs to completion before the web views are built.
		coroutineWebView = SingletonWithMono<Connecter>.Instance.ReqEventKey(AccountConfiguration.Instance.AccountType);
		yield return StartCoroutine(coroutineWebView);

		coroutineExit = ShowEvtNNoticeWebView();
		yield return StartCoroutine(coroutineExit);

		txtWebView.SetActive(false);

		ShowLogo();
		// This loop has no exit of its own and polls once per frame.
		while (true)
		{
			yield return WaitSecond.EndOfFrame;

			if (!_isUseAbleBack) { continue; }

			if (Input.GetKeyUp(KeyCode.Escape))
			{
				// The alert check stops a second exit prompt from opening over an alert that is
				// already showing.
				if (_isUseAbleBack &&
					!UISceneController.Instance.IsShowAlert())
				{
					coroutineExit = OnShowExitPop();
					yield return StartCoroutine(coroutineExit);
				}
			}
		}
	}

	private IEnumerator OnShowExitPop()
	{
		// The alert callback clears this on either choice, and confirming quits the application.
		bool isWait = true;
		yield return WaitSecond.EndOfFrame;

		AlertBox.AlertParam alertParam = new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE,
			new Vector2(700f, 500f), NetTable.GetSystemTxt("app_exit_confirm"), 32,
			"message_btn_confirm", "message_btn_cancel",
			string.Empty, string.Empty);

		UISceneController.Instance.AlertBox(alertParam, (AlertBox.UserSelect pResult) => {
			isWait = false;

			if (pResult == AlertBox.UserSelect.SELECT_CONFIRM)
			{
				Application.Quit();
			}
		});

		while (isWait)
		{
			// Pressing Escape while the alert is not idle hides it and ends the prompt without
			// quitting.
			if (Input.GetKeyUp(KeyCode.Escape) && UISceneController.Instance.compAlert.STATEPOP != AlertBox.State.IDLE)
			{
				UISceneController.Instance.HideAlert();
				yield break;
			}

			yield return null;
		}
    }

	private IEnumerator ShowEvtNNoticeWebView()
	{
		bool isHoldEvent = true;
		// Pages are only shown for a user with a non-negative sequence; otherwise the coroutine
		// ends at once.
		if (NetManager.user != null && NetManager.user.user_seq >= 0)
		{
			Queue<string> requestQueue = new Queue<string>();
			Queue<string> tempQueue = DynamicEnvironment.GetEventQueue;
			while ((tempQueue != null) && (tempQueue.Count > 0))
			{
				requestQueue.Enqueue(BuildConfiguration.HOST_EVENT(tempQueue.Dequeue()));
			}
			// The notice page always goes last; for example, two queued event keys give three
			// pages, with the notice as the third.
			requestQueue.Enqueue(BuildConfiguration.HOST_NOTICE(AccountConfiguration.Instance.AccountType));

			if (requestQueue.Count > 0)
			{
				isHoldEvent = true;
				SingletonWithMono<NPluginController>.Instance.ShowObsanorWeb(requestQueue, new Vector4(0f, 80f, 0, 0f),
					delegate () {
						isHoldEvent = false;
					});

				// This waits for the plugin's close callback, then tears down the web view.
				while (isHoldEvent) { yield return WaitSecond.EndOfFrame; }
				SingletonWithMono<NPluginController>.Instance.OnExitWebView();
			}
		}
	}

	private void OnErrorAssetReportList(string error)
	{
		// A confirm-type alert shows the error text, and confirming quits the application.
		UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 260f), error, 32,
				"message_btn_confirm", "message_btn_cancel",
				string.Empty, string.Empty
			),
			(AlertBox.UserSelect alert_result) => {
				if (alert_result == AlertBox.UserSelect.SELECT_CONFIRM)
				{
					Application.Quit();
				}
			});
	}

	public override void OnLeave()
	{
		title3d.SetActive(false);
		container.SetActive(false);

		base.gameObject.SetActive(false);
	}

	private void ShowLogo()
	{
		UISceneController.Instance.SetFader(ScreenFader.Type.FadeIn, Color.white, 0.6f, 0.3f, false);
		LeanTween.delayedCall(0.95f, () => {
			Art_Color_Tween_Ani art = title3d.GetComponent<Art_Color_Tween_Ani>();

			if (art != null)
			{
				// The material is set to white with zero alpha before the title is activated.
				art.thisMaterial.color = new Color(1f, 1f, 1f, 0f);
			}

			title3d.SetActive(true);
			container.SetActive(true);

			touchArea.gameObject.SetActive(true);
			_isUseAbleBack = true;
		});
	}

	private void DoNext()
	{
		// Back is disabled so that Escape during the transition cannot open the exit prompt.
		_isUseAbleBack = false;

		UISceneController.Instance.IsCompleteNet = true;

		if (NetManager.user == null || NetManager.user.user_seq < 0)
		{
			UISceneController.Instance.ChangePage(UISceneController.Page.MAKE_CHARACTER, false, true);
		}
		else
		{
			// For example, if A1 is incomplete with LastEpi 1 and LastStage 0, the player goes to
			// Tutorial_1th; with LastStage 1 they go to the main page.
			if ((false == GameConfiguration.Instance.IsTutoComplete(TutorialMgr.Phase.A1)) &&
				(GameConfiguration.Instance.LastEpi == 1 && GameConfiguration.Instance.LastStage == 0))
			{
				UISceneController.Instance.ChangeScene(UISceneController.Scene.Tutorial_1th, false);
			}
			else
			{
				UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_DEFAULT, true, true);
			}

			// Only an existing user is marked as able to restart.
			UISceneController.Instance.isRestartAble = true;
		}
	}
}
