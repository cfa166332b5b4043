/*
 * Runs tutorial phase A5 as a chain of state coroutines on a ControllerBase<A5> state machine.
 * OnEnable loads the phase's table and starts at INIT, which sets up the tutorial UI. Each later
 * state passes its own enum value and a size to TutoPlay, whose callback sets the next state:
 * INTRO, RECENT_RECORD, ROOM_FIND, IMMEDIATLY_JOIN, MAKE_ROOM, MAKE_ROOM_DESC, MAKE_GUIDE, then
 * TUTOA5_END, which reports the tutorial done.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime;

using UnityEngine;
using UnityEngine.UI;

using GameLib;

public class Tutorial_A5 : ControllerBase<A5>
{
    /// <summary>
    /// Fetched in OnEnable from the same GameObject; every state uses it.
    /// </summary>
    private TutorialSupport tutoSupport;

    /// <summary>
    /// Size passed to TutoPlay for most steps; the second value is used only by MAKE_ROOM_DESC and
    /// MAKE_GUIDE.
    /// </summary>
    private readonly Vector2 HORDER_SIZE_NORMAL = new Vector2(201f, 80f);
        private readonly Vector2 HORDER_SIZE_NORMAL2 = new Vector2(320f, 80f);

    protected override void OnEnable() 
    {
        tutoSupport = GetComponent<TutorialSupport>();
        tutoSupport.LoadTutoTable( TutorialMgr.Phase.A5 );
        // Set before base.OnEnable runs so the base class starts from INIT.
        currentState = A5.INIT;
        base.OnEnable();

        SetState( A5.INIT );
    }

    IEnumerator STATE_INIT()
    {
        tutoSupport.uiCtrl.SetCamRender(true, Tutorial_UI.CanvasName.DIC);
        tutoSupport.TutoInit();

        // Each state's wait loop keeps its coroutine alive only until currentState changes.
        SetState(A5.INTRO);
        while(currentState == A5.INIT) yield return WaitSecond.EndOfFrame;
    }

    IEnumerator STATE_INTRO()
    {
        // The state's integer value selects the step, and the delegate advances the chain when
        // TutoPlay invokes it.
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState, HORDER_SIZE_NORMAL,
        delegate{
            SetState(A5.RECENT_RECORD);
        }));

        while(currentState == A5.INTRO) yield return WaitSecond.EndOfFrame;
    }

    IEnumerator STATE_RECENT_RECORD()
    {
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState, HORDER_SIZE_NORMAL, delegate{ SetState(A5.ROOM_FIND); }));
        while(currentState == A5.RECENT_RECORD) yield return WaitSecond.EndOfFrame;;
    }

    IEnumerator STATE_ROOM_FIND()
    {
        // ROOM_FIND alone uses a larger, one-off size.
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState, new Vector2(880f, 214f),
        delegate{
            SetState(A5.IMMEDIATLY_JOIN);
        }));

        while(currentState == A5.ROOM_FIND) yield return WaitSecond.EndOfFrame;
    }

    IEnumerator STATE_IMMEDIATLY_JOIN()
    {
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState, HORDER_SIZE_NORMAL, delegate{ SetState(A5.MAKE_ROOM); }));
        while(currentState == A5.IMMEDIATLY_JOIN) yield return WaitSecond.EndOfFrame;
    }

    IEnumerator STATE_MAKE_ROOM()
    {
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState, HORDER_SIZE_NORMAL, delegate{ SetState(A5.MAKE_ROOM_DESC); }));

        while(currentState == A5.MAKE_ROOM) yield return WaitSecond.EndOfFrame;
    }
    IEnumerator STATE_MAKE_ROOM_DESC()
    {
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState, HORDER_SIZE_NORMAL2,  delegate{ SetState(A5.MAKE_GUIDE); }));
        while(currentState == A5.MAKE_ROOM_DESC) yield return WaitSecond.EndOfFrame;
    }

    IEnumerator STATE_MAKE_GUIDE()
    {
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState, HORDER_SIZE_NORMAL2, delegate{ SetState(A5.TUTOA5_END); }));
        while(currentState == A5.MAKE_GUIDE) yield return WaitSecond.EndOfFrame;
    }

    IEnumerator STATE_TUTOA5_END()
    {
        // Last state; no further SetState follows.
        UISceneController.Instance.Tutorial.Done();

        while(currentState == A5.TUTOA5_END) yield return WaitSecond.EndOfFrame;
    }
}
