/*
 * Adds a sound effect to ButtonFx, played through SoundManager either on click or each time the
 * object is enabled, depending on condition. It also keeps two optional callbacks that run only
 * when SendBeforeCallBack or SendCompleteCallBack is called.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class ButtonFxSound : ButtonFx
{
    private OnCallBackBeforePlay bCallBack;
    private OnCallBackCompltePlay cCallBack;

    public float fadeTime = 1.0f;

    public SoundManager.SfxName playClipName;
    public SoundManager.Trigger condition = SoundManager.Trigger.ButtonTouch;

    public float delayTime = 0.0f;
    public bool isLoop = false;

    public SoundManager.FadeState fadeState = SoundManager.FadeState.None;


    public delegate void OnCallBackBeforePlay();

    public delegate void OnCallBackCompltePlay();

    public override void OnPointerClick(PointerEventData eventData)
    {
        // The base click waits for the scale-up tween, but the sound below starts right away.
        base.OnPointerClick(eventData);
        if (condition == SoundManager.Trigger.ButtonTouch)
            PlaySound();
    }

    public void SetCallBackBeforePlay(OnCallBackBeforePlay callBack)
    {
        // Each setter replaces any earlier callback, so only one is kept per slot.
        bCallBack = callBack;
    }

    public void SetCallBackAfterPlay(OnCallBackCompltePlay callBack)
    {
        cCallBack = callBack;
    }

    public void SendBeforeCallBack()
    {
        // Does nothing when no callback is set.
        if (bCallBack != null)
            bCallBack();
    }

    public void SendCompleteCallBack()
    {
        if (cCallBack != null)
            cCallBack();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // With the OnEnable trigger, the sound plays again on every enable.
        if (condition == SoundManager.Trigger.OnEnable)
            PlaySound();
    }

    public void PlaySound()
    {
        // The clip starts with the configured fade state and fade time.
        SoundManager.Instance.PlaySfx(playClipName, delayTime, isLoop, fadeState, fadeTime);
    }
}
