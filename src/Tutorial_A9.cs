/*
 * Runs a mail tutorial as a chain of states: INIT prepares the tutorial UI, then INTRO,
 * MAILBOX_DESC and BACK_SELECT each play one tutorial step and call SetState for the next state
 * from that step's completion callback. TUTOA9_END logs a completion event and marks the tutorial
 * done. Each state coroutine polls every frame until currentState moves on.
 */
using UnityEngine;
using System.Collections;
using GameLib;
using UnityEngine.UI;

public class Tutorial_A9 : ControllerBase<A9>
{
	/// <summary>
	/// INTRO uses the small size and the later steps use the normal one; both hold (1,1).
	/// </summary>
	private readonly Vector2 HORDER_SIZE_SMALL = new Vector2(1f, 1f);
	private readonly Vector2 HORDER_SIZE_NORMAL = new Vector2(1f, 1f);
	private TutorialSupport tutoSupport;
	
	protected override void OnEnable()
	{
		tutoSupport = GetComponent<TutorialSupport>();
		
		// The table loads first because every later step passes its state's integer value to
		// TutoPlay.
		tutoSupport.LoadTutoTable(TutorialMgr.Phase.A9);
		currentState = A9.INIT;
		base.OnEnable();
		SetState(A9.INIT);
	}
	
	private IEnumerator STATE_INIT()
	{
		tutoSupport.uiCtrl.SetCamRender(true, Tutorial_UI.CanvasName.DIC);
		tutoSupport.TutoInit();
		
		SetState(A9.INTRO);
		
		while(currentState == A9.INIT)
		{
			yield return WaitSecond.EndOfFrame;
		}
	}
	
	private IEnumerator STATE_INTRO()
	{
		// Only INTRO passes this extra Vector4 argument.
		Coroutine coru = StartCoroutine(tutoSupport.TutoPlay((int)currentState, HORDER_SIZE_SMALL, () =>
		{
			SetState(A9.MAILBOX_DESC);
		}, new Vector4(16f, 16f, -16f, -16f)));
		
		// After the play coroutine ends, the loop below keeps this state running until the
		// callback's SetState has changed currentState.
		yield return coru;
		
		while(currentState == A9.INTRO)
		{
			yield return WaitSecond.EndOfFrame;
		}
	}
	
	private IEnumerator STATE_MAILBOX_DESC()
	{
		Coroutine coru = StartCoroutine(tutoSupport.TutoPlay((int)currentState, HORDER_SIZE_NORMAL, () =>
		{
			SetState(A9.BACK_SELECT);
		}));
		
		yield return coru;
		
		while(currentState == A9.MAILBOX_DESC)
		{
			yield return WaitSecond.EndOfFrame;
		}
	}
	
	private IEnumerator STATE_BACK_SELECT()
	{
		Coroutine coru = StartCoroutine(tutoSupport.TutoPlay((int)currentState, HORDER_SIZE_NORMAL, () =>
		{
			SetState(A9.TUTOA9_END);
		}));
		
		yield return coru;
		
		while(currentState == A9.BACK_SELECT)
		{
			yield return WaitSecond.EndOfFrame;
		}
	}
	
	private IEnumerator STATE_TUTOA9_END()
	{
		FirebaseLogEvnet.Instance.FirebaseLogEvent("TUTORIAL_MAIL_DONE");
		UISceneController.Instance.Tutorial.Done();

		while(currentState == A9.TUTOA9_END)
		{
			yield return WaitSecond.EndOfFrame;
		}
	}
}
