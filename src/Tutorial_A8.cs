/*
 * Drives the A8 tutorial as a chain of states: INIT prepares the tutorial support, INTRO plays the
 * tutorial entry whose callback moves to TUTOA8_END, and TUTOA8_END marks the tutorial done. Each
 * state method then yields once per frame until the current state changes.
 */
using System.Collections;
using UnityEngine;

public class Tutorial_A8 : GameLib.ControllerBase<A8>
{
    private TutorialSupport tutoSupport;
    private readonly Vector2 HORDER_SIZE_NORMAL = new Vector2(790f, 214f);

    protected override void OnEnable()
    {
        tutoSupport = GetComponent<TutorialSupport>();
        tutoSupport.LoadTutoTable(TutorialMgr.Phase.A8);
        currentState = A8.INIT;
        base.OnEnable();
        SetState(A8.INIT);
    }

    private IEnumerator STATE_INIT()
    {
        tutoSupport.TutoInit();
        SetState(A8.INTRO);
        while (currentState == A8.INIT)
        {
            yield return WaitSecond.EndOfFrame;
        }
    }

    private IEnumerator STATE_INTRO()
    {
        // The current state's integer value is passed as the tutorial entry id; the callback is
        // what moves the flow to TUTOA8_END.
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState, HORDER_SIZE_NORMAL, (() =>
        {
            SetState(A8.TUTOA8_END);
        }), default(Vector4), Vector2.right, default(Vector2), default(Vector3)));
        while (currentState == A8.INTRO)
        {
            yield return WaitSecond.EndOfFrame;
        }
    }

    private IEnumerator STATE_TUTOA8_END()
    {
        UISceneController.Instance.Tutorial.Done();
        while (currentState == A8.TUTOA8_END)
        {
            yield return WaitSecond.EndOfFrame;
        }
    }
}
