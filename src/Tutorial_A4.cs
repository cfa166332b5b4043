/*
 * Walks a fixed chain of tutorial steps, each one a coroutine state. OnEnable loads the A4
 * tutorial table, puts the controller in INIT and starts that state. Each later state plays the
 * step whose id is its own enum value. The step's completion callback calls SetState for the next
 * state. Each state's trailing loop keeps it running until currentState changes.
 */
using System.Collections;
using UnityEngine;

public class Tutorial_A4 : GameLib.ControllerBase<A4>
{
	TutorialSupport tutoSupport;
	/// <summary>
	/// Box size used from COSTUME_POP through TUTO4_END; INTRO and COSTUME_SELECT pass narrower
	/// widths of 700 and 560.
	/// </summary>
	readonly Vector2 HORDER_SIZE_NORMAL = new Vector2(932, 214);

	protected override void OnEnable()
	{
		tutoSupport = GetComponent<TutorialSupport>();
		tutoSupport.LoadTutoTable(TutorialMgr.Phase.A4);
		currentState = A4.INIT;

		base.OnEnable();

		SetState(A4.INIT);
	}

	IEnumerator STATE_INIT()
	{
		// Waits one frame before enabling the DIC canvas camera and calling TutoInit.
		yield return WaitSecond.EndOfFrame;

		tutoSupport.uiCtrl.SetCamRender(true, Tutorial_UI.CanvasName.DIC);
		tutoSupport.TutoInit();
		SetState(A4.INTRO);

		while (currentState == A4.INIT) yield return WaitSecond.EndOfFrame;
	}

	IEnumerator STATE_INTRO()
	{
		// Casting currentState (INTRO) to int gives the step id, so each state's enum value
		// selects its row.
		yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState, new Vector2(700, 214), () =>
		{
			SetState(A4.COSTUME_SELECT);
		}));

		while (currentState == A4.INTRO) yield return WaitSecond.EndOfFrame;
	}

	IEnumerator STATE_COSTUME_SELECT()
	{
		// Only this step passes the extra Vector4 argument.
		yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState, new Vector2(560, 214), () =>
		{
			SetState(A4.COSTUME_POP);
		}, new Vector4(30, -15, 0, 15)));

		while (currentState == A4.COSTUME_SELECT) yield return WaitSecond.EndOfFrame;
	}

	IEnumerator STATE_COSTUME_POP()
	{
		yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState, HORDER_SIZE_NORMAL, () =>
		{
			SetState(A4.SELECT_TICKET);
		}));

		while (currentState == A4.COSTUME_POP) yield return WaitSecond.EndOfFrame;
	}

	IEnumerator STATE_SELECT_TICKET()
	{
		yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState, HORDER_SIZE_NORMAL, () =>
		{
			SetState(A4.USE_TICKET);
		}));

		while (currentState == A4.SELECT_TICKET) yield return WaitSecond.EndOfFrame;
	}

	IEnumerator STATE_USE_TICKET()
	{
		yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState, HORDER_SIZE_NORMAL, () =>
		{
			SetState(A4.PURCHASE);
		}));

		while (currentState == A4.USE_TICKET) yield return WaitSecond.EndOfFrame;
	}

	IEnumerator STATE_PURCHASE()
	{
		yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState, HORDER_SIZE_NORMAL, () =>
		{
			SetState(A4.TUTO4_END);
		}));

		while (currentState == A4.PURCHASE) yield return WaitSecond.EndOfFrame;
	}

	IEnumerator STATE_TUTO4_END()
	{
		// The callback sets SetActivePrevent to true and does not change state. One frame after
		// TutoPlay returns, it is set back to false. The loop below then waits until the state is
		// changed from elsewhere.
		yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState, HORDER_SIZE_NORMAL, () =>
		{
			tutoSupport.uiCtrl.SetActivePrevent(true);
		}));

		yield return WaitSecond.EndOfFrame;

		tutoSupport.uiCtrl.SetActivePrevent(false);

		while (currentState == A4.TUTO4_END) yield return WaitSecond.EndOfFrame;
	}
}
