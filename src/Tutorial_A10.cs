/*
 * Drives the A10 tutorial as a chain of states. OnEnable loads the A10 table and enters INIT. INIT
 * initialises the support component once and moves to INTRO. INTRO plays the tutorial until its
 * callback moves to the end state, and the end state reports completion.
 */
using UnityEngine;
using System.Collections;
using GameLib;

public class Tutorial_A10: ControllerBase<A10>
{
	private TutorialSupport tutoSupport;
	private readonly Vector2 HORDER_SIZE_NORMAL = new Vector2(790.0f, 214.0f);
	protected override void OnEnable()
	{
		tutoSupport = base.GetComponent<TutorialSupport>();
		tutoSupport.LoadTutoTable (TutorialMgr.Phase.A10);
		currentState = A10.INIT;
		base.OnEnable ();
		SetState (A10.INIT);
	}

	private IEnumerator STATE_INIT()
	{
		while (currentState == A10.INIT) {
			tutoSupport.TutoInit ();
			SetState (A10.INTRO);
			yield return null;
		}
		yield return WaitSecond.EndOfFrame;
	}

	private IEnumerator STATE_INTRO()
	{
		while (currentState == A10.INTRO) {
            // The state's integer value selects what TutoPlay plays. The callback is the only way
            // out of INTRO.
            yield return StartCoroutine (tutoSupport.TutoPlay ((int)currentState, HORDER_SIZE_NORMAL, delegate {
				SetState(A10.TUTOA10_END);
			}));
			yield return WaitSecond.EndOfFrame;
		}
	}

	private IEnumerator STATE_TUTOA10_END()
	{
		UISceneController.Instance.Tutorial.Done ();
		while (currentState == A10.TUTOA10_END) {
			yield return WaitSecond.EndOfFrame;
		}
	}
}
