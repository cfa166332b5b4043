/*
 * Plays the reward popups after a cleared story stage, one after another. AllShowRun shows the
 * level-up popup and then the new-episode popup, waiting for each to finish, with a half-second
 * gap after level-up. Show turns on the effect object for a state, writes the number into its Text
 * and starts ShowRun. ShowRun keeps the backdrop up for that state's duration, then hides
 * everything and calls the stored callback.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using GameLib;

public class Story_Result_Popup : MonoBehaviour
{
    /// <summary>
    /// These values index eff_Obj and eff_duration, so both arrays need an entry for each state
    /// used.
    /// </summary>
    public enum STORYMODE_RESULT_POPUP_STATE
    {
        LEVEL_UP = 0,
        NEW_EPISODE_OPEN = 1,
        NEW_MODE_OPEN = 2,
    }
    public GameObject back;

    public GameObject[] eff_Obj;  //레벨업 , 일반스테이지 클리어
    public float[] eff_duration;

    public delegate void OnCompleteCallback();
    /// <summary>
    /// This holds the callback from the latest Show; a new Show replaces it.
    /// </summary>
    OnCompleteCallback callback = null;

    public IEnumerator AllShowRun(bool pIsLvUP, bool pIsNewEpi, int pAfterLv, int pAfterEpi)
    {
        bool isPopupNext = false;

        if (pIsLvUP)    //레벨업
        {
            this.Show(Story_Result_Popup.STORYMODE_RESULT_POPUP_STATE.LEVEL_UP, pAfterLv, delegate ()
            {
                isPopupNext = true;
            });

            // Poll each frame until the completion callback sets the flag.
            while (!isPopupNext)
                yield return WaitSecond.EndOfFrame;

            // The half-second pause follows only the level-up popup.
            yield return WaitSecond.Get(0.5f);
        }

        if (pIsNewEpi)  //다음 에피소드 오픈
        {
            isPopupNext = false;
            this.Show(Story_Result_Popup.STORYMODE_RESULT_POPUP_STATE.NEW_EPISODE_OPEN, pAfterEpi, delegate ()
            {
                isPopupNext = true;
            });

            while (!isPopupNext)
                yield return WaitSecond.EndOfFrame;
        }
    }

    public void Show(STORYMODE_RESULT_POPUP_STATE pMode, int pNum, OnCompleteCallback pCompleteCallback)
    {
        eff_Obj[(int)pMode].SetActive(true);
        eff_Obj[(int)pMode].GetComponentInChildren<Text>().text = pNum.ToString();

        if (AccountConfiguration.Instance.AccountType == BuildConfiguration.AccountType.Google)
        {
            if (pMode == STORYMODE_RESULT_POPUP_STATE.LEVEL_UP)
            {
                // On Google accounts the new level is used both as the achievement value and as
                // the submitted score.
                NPluginController.Instance.GameCenterAchievementUnLock(pNum);
                NPluginController.Instance.GameCenterSubmitScore(pNum);
            }
        }

        callback = pCompleteCallback;

        base.gameObject.SetActive(true);
        StartCoroutine(ShowRun(pMode));
    }

    IEnumerator ShowRun(STORYMODE_RESULT_POPUP_STATE pMode)
    {
        float Duration = eff_duration[(int)pMode];

        back.SetActive(true);

        // The timer counts down by frame time; a 2-second duration at 60 fps takes about 120
        // frames.
        while (Duration > 0)
        {
            Duration -= Time.deltaTime;
            yield return WaitSecond.EndOfFrame;
        }

        eff_Obj[(int)pMode].SetActive(false);

        this.gameObject.SetActive(false);
        this.back.SetActive(false);

        // The callback runs only after the popup and backdrop are hidden.
        if (callback != null)
            callback();
    }
}
