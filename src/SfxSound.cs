/*
 * Plays a configured UI sound effect through the SoundManager singleton when the object is enabled
 * or clicked, depending on which trigger is selected; the Trigger NONE setting plays only through
 * direct PlaySound calls.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SfxSound : MonoBehaviour,IPointerClickHandler
{
    public SoundManager.SfxName playClipName;
    public SoundManager.Trigger condition;
    public SoundManager.FadeState fadeState;
    public float fadeTime = 1f;
    public float delayTime;
    public bool  isLoop;

    void OnEnable()
    {
        if(condition == SoundManager.Trigger.OnEnable )
        {
            PlaySound();
        }
    }



    public void OnPointerClick(PointerEventData data)
    {
        if( condition == SoundManager.Trigger.ButtonTouch )
            PlaySound();
    }


    public void PlaySound()
    {
        // PlaySfx returns without playing when no clip is found for the name; otherwise it plays
        // the clip through a pooled player.
        SingletonWithMono<SoundManager>.Instance.PlaySfx(playClipName,delayTime,isLoop,fadeState,fadeTime);
    }
}
