/*
 * Drives the visual feedback of a single touch note. SetDecoSkin fills the button sprites from a
 * skin and must run before any effect, because it creates the sprBtn array the coroutines index.
 * SuccessEffect, FailEffect and PushEffect each stop all three coroutines by name before starting
 * their own, so only the latest feedback runs. Each coroutine shows bg, swaps the sprites, waits
 * 0.2 seconds, then hides bg. OnDisable cancels the tween and hides the effect, button and
 * background.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using GameLib;
using GameLib.ScriptableData;

public class MusicStation_Prop_Beatup_TouchNote : MonoBehaviour
{
    public Sprite[] sprBtn;
    public Sprite[] sprBg;
    public GameObject bg;
    public GameObject objButton;
    public GameObject objEffect;
    public GameObject parent;
    public Image imgBtn;
    public Image imgBg;

    public void SetDecoSkin(MusicStation_BeatupSkin pBeatupSkin, int pInfoIdx)
    {
        // Slot 0 holds the judge background sprite used on success and push, and slot 1 holds the
        // fail sprite. Any sprites assigned to sprBtn beforehand are replaced by this new array.
        sprBtn = new Sprite[2];    // 배열 생성

        objButton.GetComponent<Image>().sprite = pBeatupSkin.skinInfos[pInfoIdx].noteSuccessSprite;
        imgBtn.sprite = sprBtn[0] = pBeatupSkin.skinInfos[pInfoIdx].noteBgJudgeSprite;

        sprBtn[1] = pBeatupSkin.beatupFailSprite;
    }

    // 버튼 클릭 성공 시 이펙트 재생
    public void SuccessEffect()
    {
        // The effect replays only when isQualityTypeCheck returns false. Turning it off and then
        // on again restarts it even if it is already showing.
        if (!DynamicEnvironment.isQualityTypeCheck())
        {
            objEffect.SetActive(false);
            LeanTween.cancel(objEffect);
            objEffect.SetActive(true);

            // Scaling to the object's current scale over 1 second leaves its size unchanged and
            // acts only as a 1-second timer that hides the effect when it ends.
            LeanTween.scale(objEffect, objEffect.transform.localScale, 1f).setOnComplete(() => { objEffect.SetActive(false); });
        }

        StopCoroutine("StartFailEffect");
        StopCoroutine("StartPushEffect");

        StopCoroutine("StartSuccessEffect");

        // No new feedback starts while parent is inactive, yet the running coroutines are still
        // stopped.
        if (parent.activeSelf)
        {
            StartCoroutine("StartSuccessEffect");
        }
    }

    // 버튼 클릭 후 성공했을 시 1st 상태(버튼)로 원복
    IEnumerator StartSuccessEffect()
    {
        bg.SetActive(true);
        objButton.SetActive(true);
        imgBtn.sprite = sprBtn[0];
        imgBg.sprite = sprBg[0];

        yield return WaitSecond.Get(0.2f);

        bg.SetActive(false);
    }

    // 버튼 클릭 실패 시 2nd? 3rd? 상태(찌그러짐)으로 표시 
    public void FailEffect()
    {
        StopCoroutine("StartFailEffect");

        StopCoroutine("StartPushEffect");
        StopCoroutine("StartSuccessEffect");

        if (parent.activeSelf)
        {
            StartCoroutine("StartFailEffect");
        }
    }

    // 버튼 클릭 후 실패했을 시 1st 상태로 원복
    IEnumerator StartFailEffect()
    {
        bg.SetActive(true);
        // On a miss the button is hidden and both images show their slot 1 sprites.
        objButton.SetActive(false);

        imgBtn.sprite = sprBtn[1];
        imgBg.sprite = sprBg[1];

        yield return WaitSecond.Get(0.2f);

        bg.SetActive(false);

        // Only the button image goes back to slot 0, so imgBg keeps sprBg[1] until the next
        // success or push.
        imgBtn.sprite = sprBtn[0];
    }

    // 버튼 클릭 성공 이펙트 진행 중 터치 시(성공 판정받기 전 연속터치)
    public void PushEffect()
    {
        StopCoroutine("StartPushEffect");
        StopCoroutine("StartSuccessEffect");

        if (parent.activeSelf)
        {
            StartCoroutine("StartPushEffect");
        }

        StopCoroutine("StartFailEffect");
    }

    IEnumerator StartPushEffect()
    {
        bg.SetActive(true);
        objButton.SetActive(false);
        imgBtn.sprite = sprBtn[0];
        imgBg.sprite = sprBg[0];

        yield return WaitSecond.Get(0.2f);

        bg.SetActive(false);
    }

    void OnDisable()
    {
        objEffect.SetActive(false);
        LeanTween.cancel(objEffect);

        objButton.SetActive(false);
        bg.SetActive(false);
    }
}
