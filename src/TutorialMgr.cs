/*
 * Drives a tutorial kept across scene loads on a single GameObject and tracks the current step in
 * nowPhase. Each Show method records a phase, attaches that phase's tutorial component to this
 * object if it is not already there, sets rootMrg and rootCanvas active or inactive, and activates
 * the object; Show can also save progress keyed by the phase number. When the app resumes during
 * A1 or A2, a coroutine polls for an in-game pause screen for up to ten seconds. Done destroys the
 * object along with every attached component.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using GameLib;
using UnityEngine;

public class TutorialMgr : MonoBehaviour
{
    /// <summary>
    /// The numeric values matter because Show passes them to SetTutoProgress as the saved progress
    /// index.
    /// </summary>
    public enum Phase
    {
        A1 = 1,
        A2 = 2,
        A3 = 3,
        A4 = 4,
        A5 = 5,
        A6 = 6,
        A7 = 7,
        A8 = 8,
        A9 = 9,
        A10 = 10,
        A11 = 11,
        A12 = 12,
    }

    public GameObject rootMrg;
    public GameObject rootCanvas;
    /// <summary>
    /// Read by OnApplicationPause; ShowA2Clear, ShowA2Fail and Show with an unlisted page leave it
    /// unchanged.
    /// </summary>
    public Phase nowPhase = Phase.A1;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        // Keeps this object and its attached tutorial components alive when scenes change; Done is
        // the only method here that removes it.
        DontDestroyOnLoad(gameObject);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnDisable()
    {
        // Stops any running CheckPause when the object is deactivated or destroyed, so polling
        // does not carry on for a hidden tutorial.
        StopAllCoroutines();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnApplicationPause(bool pauseStatus)
    {
        // True means the app is going to the background, so only the resume call goes on.
        if (pauseStatus) return;

        // Only phases A1 and A2 react, and each resume starts a fresh CheckPause without stopping
        // an earlier one.
        switch (nowPhase)
        {
            case Phase.A1:
            case Phase.A2:
                StartCoroutine(CheckPause());
                break;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    IEnumerator CheckPause()
    {
        // Counted in unscaled time, so the ten-second limit still advances while Time.timeScale is
        // zero.
        float elapsed = 0f;
        while (true)
        {
            elapsed += Time.unscaledDeltaTime;

            // Both objects are looked up again every frame, so a pause screen or MusicStation that
            // appears some frames after resume is still found.
            var inGamePause = FindObjectOfType<InGamePause_UI>();
            if (inGamePause != null && inGamePause.isActiveAndEnabled)
            {
                var inGameMusic = FindObjectOfType<MusicStation>();
                // Only when the pause screen is showing and the music reports paused does it call
                // MusicStation.Pause, hide the pause screen and end.
                if (inGameMusic != null && inGameMusic.isPaused)
                {
                    inGameMusic.Pause();
                    inGamePause.gameObject.SetActive(false);
                    yield break;
                }
            }

            // The limit is checked after that frame's search, so the search always runs at least
            // once; past 10 seconds it ends with nothing changed.
            if (elapsed > 10f) yield break;

            // Waits one frame before searching again.
            yield return null;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShowA1()
    {
        // A1 hides both roots and, unlike the other Show methods, attaches no tutorial component.
        rootMrg.SetActive(false);
        rootCanvas.SetActive(false);

        nowPhase = Phase.A1;
        gameObject.SetActive(true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShowA2()
    {
        Tutorial_A2 comp;
        comp = GetComponent<Tutorial_A2>();
        // Adding only when absent keeps repeated calls from stacking duplicate Tutorial_A2
        // components; the event is still logged on every call.
        if (comp == null)
        {
            gameObject.AddComponent<Tutorial_A2>();
        }

        FirebaseLogEvnet.Instance.FirebaseLogEvent("TUTORIAL_MAIN_STAGE_VISIT");

        nowPhase = Phase.A2;
        rootMrg.SetActive(true);
        rootCanvas.SetActive(true);
        gameObject.SetActive(true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShowA2WorldMap()
    {
        Tutorial_A2 comp;
        comp = GetComponent<Tutorial_A2>();
        if (comp == null)
        {
            // The found or newly added component is kept so WorldMap can be called on it;
            // ShowA2Clear and ShowA2Fail follow the same pattern.
            comp = gameObject.AddComponent<Tutorial_A2>();
        }
        comp.WorldMap();

        nowPhase = Phase.A2;
        rootMrg.SetActive(true);
        rootCanvas.SetActive(true);
        gameObject.SetActive(true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShowA2Clear()
    {
        Tutorial_A2 comp;
        comp = GetComponent<Tutorial_A2>();
        if (comp == null)
        {
            comp = gameObject.AddComponent<Tutorial_A2>();
        }
        comp.Clear();

        rootMrg.SetActive(true);
        rootCanvas.SetActive(true);
        gameObject.SetActive(true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShowA2Fail()
    {
        Tutorial_A2 comp;
        comp = GetComponent<Tutorial_A2>();
        if (comp == null)
        {
            comp = gameObject.AddComponent<Tutorial_A2>();
        }
        comp.Fail();

        rootMrg.SetActive(true);
        rootCanvas.SetActive(true);
        gameObject.SetActive(true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShowA9()
    {
        Tutorial_A9 comp;
        comp = GetComponent<Tutorial_A9>();
        if (comp == null)
        {
            gameObject.AddComponent<Tutorial_A9>();
        }

        nowPhase = Phase.A9;
        // Like A1, A9 runs with both roots hidden.
        rootMrg.SetActive(false);
        rootCanvas.SetActive(false);
        gameObject.SetActive(true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Show(UISceneController.Page pPage, bool pSave = false)
    {
        Tutorial_A5 tutoA5;
        Tutorial_A3 tutoA3;
        Tutorial_A4 tutoA4;
        Tutorial_A6 tutoA6;
        Tutorial_A7 tutoA7;
        Tutorial_A8 tutoA8;
        Tutorial_A10 tutoA10;
        Tutorial_A11 tutoA11;
        Tutorial_A12 tutoA12;

        // Each listed page maps to one phase; for example MAIN_PAGE_CROWN sets A10 and, when pSave
        // is true, calls SetTutoProgress(10, true). A1, A2 and A9 cannot be reached through this
        // method.
        switch (pPage)
        {
            case UISceneController.Page.MAIN_PAGE_MYBAG:
                {
                    nowPhase = Phase.A3;

                    tutoA3 = GetComponent<Tutorial_A3>();
                    if (tutoA3 == null) gameObject.AddComponent<Tutorial_A3>();

                    if (pSave) GameConfiguration.Instance.SetTutoProgress((int)Phase.A3, true);
                }
                break;
            case UISceneController.Page.MAIN_PAGE_COSTUME_STORE:
                {
                    nowPhase = Phase.A4;

                    tutoA4 = GetComponent<Tutorial_A4>();
                    if (tutoA4 == null) gameObject.AddComponent<Tutorial_A4>();

                    if (pSave) GameConfiguration.Instance.SetTutoProgress((int)Phase.A4, true);
                }
                break;
            case UISceneController.Page.MAIN_PAGE_LOBBY:
                {
                    nowPhase = Phase.A5;

                    tutoA5 = GetComponent<Tutorial_A5>();
                    if (tutoA5 == null) gameObject.AddComponent<Tutorial_A5>();

                    if (pSave)
                    {
                        GameConfiguration.Instance.SetTutoProgress((int)Phase.A5, true);
                    }
                }
                break;
            case UISceneController.Page.MAIN_PAGE_NICE_RANK:
                {
                    nowPhase = Phase.A6;

                    tutoA6 = GetComponent<Tutorial_A6>();
                    if (tutoA6 == null) gameObject.AddComponent<Tutorial_A6>();

                    if (pSave) GameConfiguration.Instance.SetTutoProgress((int)Phase.A6, true);
                }
                break;
            case UISceneController.Page.MAIN_PAGE_FASHIONISTA:
                {
                    nowPhase = Phase.A7;

                    tutoA7 = GetComponent<Tutorial_A7>();
                    if (tutoA7 == null) gameObject.AddComponent<Tutorial_A7>();

                    if (pSave) GameConfiguration.Instance.SetTutoProgress((int)Phase.A7, true);
                }
                break;
            case UISceneController.Page.MAIN_PAGE_GARDEN:
                {
                    nowPhase = Phase.A8;

                    tutoA8 = GetComponent<Tutorial_A8>();
                    if (tutoA8 == null) gameObject.AddComponent<Tutorial_A8>();

                    if (pSave) GameConfiguration.Instance.SetTutoProgress((int)Phase.A8, true);
                }
                break;
            case UISceneController.Page.MAIN_PAGE_CROWN:
                {
                    nowPhase = Phase.A10;

                    tutoA10 = GetComponent<Tutorial_A10>();
                    if (tutoA10 == null) gameObject.AddComponent<Tutorial_A10>();

                    if (pSave) GameConfiguration.Instance.SetTutoProgress((int)Phase.A10, true);
                }
                break;
            case UISceneController.Page.MAIN_PAGE_EVENTSTORY:
                {
                    nowPhase = Phase.A11;

                    tutoA11 = GetComponent<Tutorial_A11>();
                    if (tutoA11 == null) gameObject.AddComponent<Tutorial_A11>();

                    if (pSave)
                        GameConfiguration.Instance.SetTutoProgress((int)Phase.A11, true);
                }
                break;
            case UISceneController.Page.MAIN_PAGE_USER_TOURNAMENT:
                {
                    nowPhase = Phase.A12;

                    tutoA12 = GetComponent<Tutorial_A12>();
                    if (tutoA12 == null) gameObject.AddComponent<Tutorial_A12>();

                    if (pSave) GameConfiguration.Instance.SetTutoProgress((int)Phase.A12, true);
                }
                break;
        }

        // Runs for every page, so an unlisted page still shows both roots and the object while
        // adding nothing and keeping nowPhase.
        rootMrg.SetActive(true);
        rootCanvas.SetActive(true);
        gameObject.SetActive(true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EnforceClickCallback()
    {
        // Expects a TutorialSupport component on this same GameObject.
        GetComponent<TutorialSupport>().OnCallbackClick();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Done()
    {
        // Destroys the object at once instead of at frame end, taking every attached tutorial
        // component with it; OnDisable runs during this and stops CheckPause.
        DestroyImmediate(gameObject);
    }
}
