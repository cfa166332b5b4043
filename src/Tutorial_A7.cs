/*
 * Runs the A7 tutorial with the same flow as A6: the A7 table is loaded on enable, INIT
 * initialises the support component, INTRO plays the step with a fixed frame size and offset, and
 * TUTOA7_END marks the tutorial done.
 */
using UnityEngine;
using System.Collections;
using GameLib;


public class Tutorial_A7 : ControllerBase<A7> {

    TutorialSupport tutoSupport;

    readonly Vector2 HORDER_SIZE_NORMAL = new Vector2(790, 214);

    protected override void OnEnable() {
        tutoSupport = GetComponent<TutorialSupport>();
        tutoSupport.LoadTutoTable(TutorialMgr.Phase.A7);
        // currentState is assigned before base.OnEnable, so INIT is in place when the base class
        // runs.
        currentState = A7.INIT;
        base.OnEnable();
        SetState(A7.INIT);
    }

    IEnumerator STATE_INIT() {
        yield return WaitSecond.EndOfFrame;
        tutoSupport.TutoInit();
        SetState(A7.INTRO);
        while (currentState == A7.INIT) {
            yield return WaitSecond.EndOfFrame;
        };
    }

    IEnumerator STATE_INTRO() {
        yield return WaitSecond.EndOfFrame;
        while (currentState == A7.INTRO) {
            yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState, HORDER_SIZE_NORMAL,
                () => SetState(A7.TUTOA7_END), new Vector4(0.0F, 0.0F, -340.0F, 0.0F)));
        }
    }

    IEnumerator STATE_TUTOA7_END() {
        UISceneController.Instance.Tutorial.Done();
        // The coroutine stays idle each frame until the state changes.
        while (currentState == A7.TUTOA7_END) {
            yield return WaitSecond.EndOfFrame;
        }
    }
}
