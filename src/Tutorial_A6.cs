/*
 * Runs the A6 tutorial as a three-state sequence: on enable it loads the A6 table into the sibling
 * TutorialSupport, then moves from INIT to INTRO to TUTOA6_END. INTRO replays its step until
 * TutoPlay's callback switches to the end state, and the end state reports the tutorial as done.
 */
using UnityEngine;
using System.Collections;
using GameLib;

public class Tutorial_A6 : ControllerBase<A6> {

    TutorialSupport tutoSupport;

    readonly Vector2 HORDER_SIZE_NORMAL = new Vector2(790, 214);

    protected override void OnEnable() {
        tutoSupport = GetComponent<TutorialSupport>();
        tutoSupport.LoadTutoTable(TutorialMgr.Phase.A6);
        currentState = A6.INIT;
        base.OnEnable();
        SetState(A6.INIT);
    }

    IEnumerator STATE_INIT() {
        yield return WaitSecond.EndOfFrame;
        tutoSupport.TutoInit();
        SetState(A6.INTRO);
        while (currentState == A6.INIT) {
            yield return WaitSecond.EndOfFrame;
        };
    }

    IEnumerator STATE_INTRO() {
        yield return WaitSecond.EndOfFrame;
        while (currentState == A6.INTRO) {
            // Each pass waits for TutoPlay to finish, and the step replays until its callback has
            // set TUTOA6_END.
            yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState, HORDER_SIZE_NORMAL,
                () => SetState(A6.TUTOA6_END), new Vector4(0.0F, 0.0F, -340.0F, 0.0F)));
        }
    }

    IEnumerator STATE_TUTOA6_END() {
        UISceneController.Instance.Tutorial.Done();
        while (currentState == A6.TUTOA6_END) {
            yield return WaitSecond.EndOfFrame;
        }
    }
}
