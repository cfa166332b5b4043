/*
 * Drives a linear, state-by-state tutorial on a TutorialSupport component attached to the same
 * object. OnEnable loads the A2 tutorial table and enters INIT, and each STATE_ coroutine is named
 * after an A2 value. Each state plays one tutorial step keyed by its integer value, and the step's
 * completion callback picks the next state. The state then yields every frame until currentState
 * changes. The chain runs from INTRO through BEGIN. The public WorldMap, Clear and Fail methods
 * let outside code jump into the flow, with Clear leading through CLEAR and GO_MAIN, and Fail
 * through FAILE, both reaching TUTOA2_END.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using GameLib;


public class Tutorial_A2 : ControllerBase<A2>
{
    /// <summary>
    /// Fetched in OnEnable and used by every state to play steps and reach the tutorial UI; states
    /// run after OnEnable, so they depend on the component existing on the same object.
    /// </summary>
    private TutorialSupport tutoSupport;

    /// <summary>
    /// Size passed to TutoPlay for every step except FAILE, which uses a narrower 760 by 214 size.
    /// </summary>
    readonly Vector2 HORDER_SIZE_NORMAL = new Vector2(940, 214);


#region ------------------  enable & state func. ------------------ //
    protected override void OnEnable()
    {
        tutoSupport = GetComponent<TutorialSupport>();
        // The table for phase A2 is loaded before any state runs, because every TutoPlay call
        // looks up its step by the current A2 value cast to int.
        tutoSupport.LoadTutoTable(TutorialMgr.Phase.A2);

        // currentState already holds INIT before base.OnEnable runs, and SetState(INIT) then
        // enters the first state.
        currentState = A2.INIT;
        base.OnEnable();
        SetState(A2.INIT);
    }



    IEnumerator STATE_INIT()
    {
        // The dictionary canvas camera is turned on before TutoInit and before any step is shown.
        tutoSupport.uiCtrl.SetCamRender(true, Tutorial_UI.CanvasName.DIC);
        tutoSupport.TutoInit();
        SetState(A2.INTRO);

        // If SetState(INTRO) has already changed currentState, this loop exits without waiting a
        // frame.
        while (currentState == A2.INIT)
            yield return WaitSecond.EndOfFrame;
    }



    IEnumerator STATE_INTRO()
    {
        // The callback fires when the step finishes and chooses the next state; the wait loop
        // below keeps this coroutine alive until that change is seen.
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState,
                                            HORDER_SIZE_NORMAL,
                                            () =>
                                            {
                                                SetState(A2.INTRO2);
                                            }));

        while (currentState == A2.INTRO)
            yield return WaitSecond.EndOfFrame;
    }

    IEnumerator STATE_INTRO2()
    {
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState,
                                            HORDER_SIZE_NORMAL,
                                            () =>
                                            {
                                                SetState(A2.WORLD_MAP);
                                            }));

        while (currentState == A2.INTRO2)
            yield return WaitSecond.EndOfFrame;
    }


    IEnumerator STATE_WORLD_MAP()
    {
        // The visit is logged as soon as the state is entered, before the story-mode page is
        // confirmed to be showing.
        FirebaseLogEvnet.Instance.FirebaseLogEvent("TUTORIAL_STORY_VISIT");

        //월드맵 등장 체크 후 다음 상태-
        while (UISceneController.Instance.current.DEFINE_PAGE != UISceneController.Page.MAIN_PAGE_STORYMODE)
            yield return WaitSecond.EndOfFrame;

        // The step only plays once the page check above has passed, so it is never shown over a
        // different page.
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState,
                                            HORDER_SIZE_NORMAL,
                                            () =>
                                            {
                                                SetState(A2.WORLD_MAP_DESC1);
                                            }));

        while (currentState == A2.WORLD_MAP)
            yield return WaitSecond.EndOfFrame;
    }

    IEnumerator STATE_WORLD_MAP_DESC1()
    {
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState,
                                            HORDER_SIZE_NORMAL,
                                            () =>
                                            {
                                                SetState(A2.WORLD_MAP_DESC2);
                                            }));

        while (currentState == A2.WORLD_MAP_DESC1)
            yield return WaitSecond.EndOfFrame;
    }

    IEnumerator STATE_WORLD_MAP_DESC2()
    {
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState,
                                            HORDER_SIZE_NORMAL,
                                            () =>
                                            {
                                                SetState(A2.SELECT_STAGE);
                                            }));

        while (currentState == A2.WORLD_MAP_DESC2)
            yield return WaitSecond.EndOfFrame;
    }


    IEnumerator STATE_SELECT_STAGE()
    {
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState,
                                            HORDER_SIZE_NORMAL,
                                            () =>
                                            {
                                                SetState(A2.READY);
                                            }));

        while (currentState == A2.SELECT_STAGE)
            yield return WaitSecond.EndOfFrame;
    }

    IEnumerator STATE_READY()
    {
        FirebaseLogEvnet.Instance.FirebaseLogEvent("TUTORIAL_STORY_1_1_CHOICE");

        // The extra Vector4 is passed only for READY, BEGIN and FAILE; here and in BEGIN it holds
        // (0,-10,0,0).
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState,
                                            HORDER_SIZE_NORMAL,
                                            () =>
                                            {
                                                SetState(A2.PEER_DESC1);
                                            },
                                            new Vector4(0,-10,0,0)));

        while (currentState == A2.READY)
            yield return WaitSecond.EndOfFrame;
    }


    IEnumerator STATE_PEER_DESC1()
    {
        FirebaseLogEvnet.Instance.FirebaseLogEvent("TUTORIAL_STORY_1_1_READY");

        // Waits for the story-mode begin page, so this step appears only after the stage-ready
        // screen has opened.
        while (UISceneController.Instance.current.DEFINE_PAGE !=
               UISceneController.Page.MAIN_PAGE_STORYMODE_BEGIN)
            yield return WaitSecond.EndOfFrame;

        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState,
                                            HORDER_SIZE_NORMAL,
                                            () =>
                                            {
                                                SetState(A2.PEER_DESC2);
                                            }));

        while (currentState == A2.PEER_DESC1)
            yield return WaitSecond.EndOfFrame;
    }

    IEnumerator STATE_PEER_DESC2()
    {
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState,
                                            HORDER_SIZE_NORMAL,
                                            () =>
                                            {
                                                SetState(A2.BEGIN);
                                            }));

        while (currentState == A2.PEER_DESC2)
            yield return WaitSecond.EndOfFrame;
    }

    IEnumerator STATE_BEGIN()
    {
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState,
                                            HORDER_SIZE_NORMAL,
                                            () =>
                                            {
                                                // Unlike the other states, this callback sets no
                                                // next state; it only hides the mask canvas. BEGIN
                                                // therefore stays current until Clear, Fail or
                                                // WorldMap is called from outside.
                                                tutoSupport.uiCtrl.SetActivateMaskCanvas(false);
                                            },
                                            new Vector4(0,-10,0,0)));

        while (currentState == A2.BEGIN)
            yield return WaitSecond.EndOfFrame;
    }


    /// <summary>
    /// Lets outside code restart the flow at WORLD_MAP, which again waits for the story-mode page
    /// before playing its step.
    /// </summary>
    public void WorldMap()
    {
        SetState(A2.WORLD_MAP);
    }



    /// <summary>
    /// Logs the success event, then moves to CLEAR, whose step leads through GO_MAIN to TUTOA2_END.
    /// </summary>
    public void Clear()
    {
        FirebaseLogEvnet.Instance.FirebaseLogEvent("TUTORIAL_STORY_1_1_RESULT_SUCCESS");

        SetState(A2.CLEAR);
    }


    /// <summary>
    /// Logs the failure event, then moves to FAILE, which goes straight to TUTOA2_END without the
    /// GO_MAIN step.
    /// </summary>
    public void Fail()
    {
        FirebaseLogEvnet.Instance.FirebaseLogEvent("TUTORIAL_STORY_1_1_RESULT_FAIL");

        SetState(A2.FAILE);
    }


    IEnumerator STATE_CLEAR()
    {
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState,
                                            HORDER_SIZE_NORMAL,
                                            () =>
                                            {
                                                SetState(A2.GO_MAIN);
                                            }));

        while (currentState == A2.CLEAR)
            yield return WaitSecond.EndOfFrame;
    }


    IEnumerator STATE_GO_MAIN()
    {
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState,
                                            HORDER_SIZE_NORMAL,
                                            () =>
                                            {
                                                SetState(A2.TUTOA2_END);
                                            }));

        while (currentState == A2.GO_MAIN)
            yield return WaitSecond.EndOfFrame;
    }



    IEnumerator STATE_FAILE()
    {
        // Failure uses the 760 by 214 size instead of HORDER_SIZE_NORMAL and passes the offset
        // (0,0,0,-13).
        yield return StartCoroutine(tutoSupport.TutoPlay((int)currentState,
                                            new Vector2(760,214),
                                            () =>
                                            {
                                                SetState(A2.TUTOA2_END);
                                            },
                                            new Vector4(0,0,0,-13)));

        while (currentState == A2.FAILE)
            yield return WaitSecond.EndOfFrame;
    }


    /// <summary>
    /// Terminal state: after calling Done, no state here moves on, so the loop below keeps yielding
    /// every frame until something outside changes currentState.
    /// </summary>
    IEnumerator STATE_TUTOA2_END()
    {
        //TUTO END-
        UISceneController.Instance.Tutorial.Done();

        while (currentState == A2.TUTOA2_END)
            yield return WaitSecond.EndOfFrame;
    }
#endregion ----------------------------------------------- //
}
