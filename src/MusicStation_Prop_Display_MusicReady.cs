/*
 * Runs the "ready" countdown overlay: a caller steps Show through 4, 3, 2, 1, 0 to play a looping
 * ready animation, pop in the numbers and then a start image. Each step hides only the previous
 * step's element, so skipping or reordering steps leaves older elements visible. AllHide resets
 * every element and stops the looping animation coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class MusicStation_Prop_Display_MusicReady : MonoBehaviour
{
    public Animation aniReady;
    public Image img_num_3;
    public Image img_num_2;
    public Image img_num_1;
    public Image img_Start;

    /// <summary>
    /// Write-only switch that shows or hides the whole overlay object.
    /// </summary>
    public bool Turn
    {
        set
        {
            if(value == true)
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }

    public void AllHide()
    {
        aniReady.gameObject.SetActive(false);
        img_num_3.gameObject.SetActive(false);
        img_num_2.gameObject.SetActive(false);
        img_num_1.gameObject.SetActive(false);
        img_Start.gameObject.SetActive(false);
        // Stops ShowReadyAni along with any other coroutine running on this component.
        StopAllCoroutines();
    }

    public IEnumerator Show(int pStep, float pDuration)
    {
        if(pStep == 4)
        {
            aniReady.gameObject.SetActive(true);
            // StartCoroutine is refused on an inactive object, so the loop only starts if the
            // overlay is already visible.
            if(gameObject.activeInHierarchy) StartCoroutine(ShowReadyAni());
        }
        else if(pStep == 3)
        {
            // Deactivating aniReady also makes ShowReadyAni exit on its next frame.
            aniReady.gameObject.SetActive(false);
            img_num_3.gameObject.SetActive(true);
            LeanTween.scale(img_num_3.gameObject, new Vector3(0.3f,0.3f,0.3f), 0.2f).setEase(LeanTweenType.easeOutBack);
        }
        else if(pStep == 2)
        {
            img_num_3.gameObject.SetActive(false);
            img_num_2.gameObject.SetActive(true);
            LeanTween.scale(img_num_2.gameObject, new Vector3(0.3f,0.3f,0.3f), 0.2f).setEase(LeanTweenType.easeOutBack);
        }
        else if(pStep == 1)
        {
            img_num_2.gameObject.SetActive(false);
            img_num_1.gameObject.SetActive(true);
            LeanTween.scale(img_num_1.gameObject, new Vector3(0.3f,0.3f,0.3f), 0.3f).setEase(LeanTweenType.easeOutBack);
        }
        else if(pStep == 0)
        {
            img_num_1.gameObject.SetActive(false);
            img_Start.gameObject.SetActive(true);
            LeanTween.scale(img_Start.gameObject, new Vector3(0.3f,0.3f,0.3f), 0.3f).setEase(LeanTweenType.easeOutBack);
            
            // Only the final step holds its image for pDuration before hiding it; pStep values
            // outside 0 to 4 change nothing and just wait one frame.
            yield return WaitSecond.Get(pDuration);

            img_Start.gameObject.SetActive(false);
        }
        
        yield return WaitSecond.EndOfFrame;
    }

    /// <summary>
    /// Scrubs the ready clip by hand instead of playing it, looping until aniReady is deactivated.
    /// </summary>
    IEnumerator ShowReadyAni()
    {
        var _Length = 0.1f;
        var _Time = 0f;
        while(true)
        {
            if(aniReady.gameObject.activeSelf == false)
                yield break;

            // Sample time bounces between 0.6 and 1.5; for example, at _Time 1.2, PingPong(1.2,
            // 0.9) is 0.6, so the clip is sampled at 1.2.
            aniReady.clip.SampleAnimation(aniReady.gameObject, 0.6f + Mathf.PingPong(_Time, 1f-_Length));
            _Time += Time.deltaTime;
            yield return WaitSecond.EndOfFrame;
        }
    }
}
