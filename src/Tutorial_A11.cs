/*
 * Runs the A11 tutorial with the same state chain as A10. It loads the A11 table, initialises once
 * in INIT, plays the INTRO entry with an extra Vector4 argument, then reports completion in the
 * end state and idles there.
 */
using UnityEngine;
using System.Collections;
using GameLib;

public class Tutorial_A11:ControllerBase<A11>
{
	private TutorialSupport tutoSupport;
	private readonly Vector2 HORDER_SIZE_NORMAL = new Vector2(790.0f,214.0f);
	protected override void OnEnable()
	{
		tutoSupport = base.GetComponent<TutorialSupport> ();
		tutoSupport.LoadTutoTable (TutorialMgr.Phase.A11);
		currentState = A11.INIT;
		base.OnEnable ();
		SetState (A11.INIT);
	}

	private IEnumerator STATE_INIT()
	{
		while (currentState == A11.INIT) {
			tutoSupport.TutoInit ();
			SetState (A11.INTRO);
			yield return null;
		}
		yield return WaitSecond.EndOfFrame;
	}

	private IEnumerator STATE_INTRO()
	{
		while (currentState == A11.INTRO) {
			// ウインドウ位置調整
            yield return StartCoroutine (tutoSupport.TutoPlay ((int)currentState, HORDER_SIZE_NORMAL, delegate {
				SetState(A11.TUTOA11_END);
			}, new Vector4(0f,0f,-340f,0f)));
			yield return WaitSecond.EndOfFrame;
		}
	}

	private IEnumerator STATE_TUTOA11_END()
	{
		// Done is called once on entry, before the idle loop, so it runs even if the state changes
		// again straight away.
		UISceneController.Instance.Tutorial.Done ();
		while (currentState == A11.TUTOA11_END) {
			yield return WaitSecond.EndOfFrame;
		}
	}
}
