/*
 * Shows the bundle selection dialogue. On entry the Game and Tip buttons are hidden and shrunk.
 * Once NetTable has loaded, the dialogue box widens, then a localized message is typed out with
 * color tags kept whole. The buttons pop in, then tweenImage pulses its alpha until the page is
 * left.
 */
using GameLib;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class IntroBundleSelect : IntroBundleBase {

	#region Member_Property
	public GameObject labelRBG;
	public GameObject txtRName;

	public Button btnDialouge;
	public Button btnGame;
	public Button btnTip;

	public Text txtDialogue;
	public RectTransform tweenImage;
	#endregion

	#region UnityBehaviour	
	protected static readonly string HIGHLIGHT_ST = "<color=";
	protected static readonly string HIGHLIGHT_ED = "</color>";

	private bool isInit = false;

	protected override void Awake()
	{
		// Game opens the MINI_GAME page, and Tip opens the DOWN_BUNDLE page.
		btnGame.onClick.AddListener(() => { UISceneController.Instance.ChangePage(UISceneController.Page.MINI_GAME); });
		btnTip.onClick.AddListener(() => { UISceneController.Instance.ChangePage(UISceneController.Page.DOWN_BUNDLE); });
	}


	public override void OnEnter()
	{
		objBG.SetActive(true);
		base.OnEnter();
		WaitBaseBundleDown();

	}

	public override void OnLeave()
	{
		// Stops the typing coroutine and the endless alpha loop. Otherwise AniReset would keep
		// chaining tweens after the page is left.
		StopAllCoroutines();
		LeanTween.cancel(tweenImage.gameObject);
		labelRBG.SetActive(false);
		txtRName.SetActive(false);
		base.OnLeave();
	}

	
	

	void WaitBaseBundleDown()
	{
		btnGame.gameObject.SetActive(false);
		btnTip.gameObject.SetActive(false);
		StartCoroutine(ShowMessage());
	}

	private IEnumerator ShowMessage()
	{
		// A zero-length scale collapses the buttons, so the later pop-in starts from nothing.
		LeanTween.scale(btnGame.gameObject, Vector3.zero, 0);
		LeanTween.scale(btnTip.gameObject, Vector3.zero, 0);
		
		// The message comes from NetTable.GetUITxt, so this polls once per frame until the table
		// has loaded.
		while(!NetTable.isLoadComplete)
		{
			yield return null;
		}

		txtDialogue.text = string.Empty;
		// Width grows from 0 to 1280 at height 210 over 0.35s, then SetMessage starts the typing.
		LeanTween.value(btnDialouge.gameObject, UpdateTalkBox, new Vector2(0, 210), new Vector2(1280, 210), 0.35f).setEase(LeanTweenType.easeInSine).setOnComplete(SetMessage);
		yield break;
	}

	private void UpdateTalkBox(Vector2 size)
	{
		btnDialouge.GetComponent<RectTransform>().sizeDelta = size;
	}

	private void SetMessage()
	{
		labelRBG.SetActive(true);
		txtRName.SetActive(true);
		StartCoroutine(MessageTyping());
	}

	private IEnumerator MessageTyping()
	{
		string strMsg = NetTable.GetUITxt("bundle_mini_game_02");
		
		int maxCount = strMsg.Length;
		
		// Reveals three characters per frame. The loop can stop short of the last one or two
		// characters, so the full string is set once it ends.
		for (int i = 0; i <= maxCount; i += 3)
		{
			txtDialogue.text = strMsg.Substring(0, i);
			// st is the next opening color tag at or after i, or -1 if there is none.
			int st = Mathf.Min(strMsg.Length, strMsg.IndexOf(HIGHLIGHT_ST, i));
			int ed = strMsg.IndexOf(HIGHLIGHT_ED, st <= -1 ? 0 : st);
			// Near an opening tag, the reveal jumps past its closing tag so partial markup is
			// never displayed. Example: opening at 10, closing at 30, i=9: 9>=7, so i becomes 38,
			// and the next step is 41.
			if (st > -1 && (i >= Mathf.Max(0, st - 3)))
			{
				i = Mathf.Min(strMsg.Length, ed + HIGHLIGHT_ED.Length);
				
				txtDialogue.text = strMsg.Substring(0, i);
			}
			
			yield return null;
		}
		txtDialogue.text = strMsg;

		//버튼 애니메이션
		float dot = 0.35f;

		btnGame.gameObject.SetActive(true);
		LeanTween.scale(btnGame.gameObject, Vector3.one, dot).setEase(LeanTweenType.easeInSine).setFrom(Vector3.zero);
		btnTip.gameObject.SetActive(true);
		LeanTween.scale(btnTip.gameObject, Vector3.one, dot).setEase(LeanTweenType.easeInSine).setFrom(Vector3.zero);

		// Waits for the pop-in to finish before the pulse starts.
		yield return WaitSecond.Get(dot);

		AniPlay();
		yield break;
	}

	

	private void AniPlay()
	{
		// The pulse goes to alpha 1, then 0.2, each over 0.5s, and AniReset restarts it until
		// OnLeave cancels it.
		LeanTween.color(tweenImage, new Color(1, 1, 1, 1f), 0.5f).setEase(LeanTweenType.linear).setOnComplete(OffTransparencyTween);
	}

	private void OffTransparencyTween()
	{
		LeanTween.color(tweenImage, new Color(1, 1, 1, 0.2f), 0.5f).setEase(LeanTweenType.linear).setOnComplete(AniReset);
	}

	private void AniReset()
	{
		AniPlay();
	}
	
	#endregion
}
