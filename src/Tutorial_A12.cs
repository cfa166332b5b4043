/*
 * Runs the A12 tutorial as a short sequence of states. Enabling loads the A12 table into the
 * TutorialSupport component on this object. INIT initialises that component and moves to INTRO.
 * INTRO plays the tutorial, and its completion callback moves to TUTOA12_END, which reports the
 * tutorial done.
 */
using UnityEngine;
using System.Collections;

public class Tutorial_A12 : GameLib.ControllerBase<A12> {
	
	private TutorialSupport tutoSupport;
	private readonly Vector2 HORDER_SIZE_NORMAL = new Vector2(790, 214);

	protected override void OnEnable() {
		tutoSupport = GetComponent<TutorialSupport>();
		tutoSupport.LoadTutoTable(TutorialMgr.Phase.A12);

        currentState = A12.INIT;
        base.OnEnable();

		SetState(A12.INIT);
	}

	private IEnumerator STATE_INIT() {
		yield return WaitSecond.EndOfFrame;

		// Runs once while the state is still INIT, as in the other page tutorials.
		while (currentState == A12.INIT) {
			tutoSupport.TutoInit();

			SetState(A12.INTRO);
			
			while (currentState == A12.INIT) { yield return WaitSecond.EndOfFrame; }					
			yield break;	
		}
	}
	
	private IEnumerator STATE_INTRO() {
		
		while (true) {			
			if (currentState != A12.INTRO) {
				break;
			}

			// The loop waits for TutoPlay to finish. If the callback has not changed the state by
			// then, the same step plays again after one frame.
			yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState, HORDER_SIZE_NORMAL, () => {
				SetState(A12.TUTOA12_END);
			}, new Vector4(0, 0, -340, 0)));

			yield return null;
		}
	}
	
	private IEnumerator STATE_TUTOA12_END() {
		while (true) {
			UISceneController.Instance.Tutorial.Done();

			// Keeps this coroutine alive until some other code changes the state.
			while (currentState == A12.TUTOA12_END) {
				yield return WaitSecond.EndOfFrame;
			}

			yield break;
		}
	}
}
