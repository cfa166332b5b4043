/*
 * Base for tweens that animate a list of targets in turn. OnEnable resets the list through Init
 * and may start playback. Subclasses build a LeanTween and pass it to AddOption, which applies the
 * delay, easing and completion hook. TweenComplete then moves currentIdx forward, or back and
 * forth for Pingpong, and calls NextTween so the subclass retargets and begins again.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class UITween : UIBehaviour
{
    public delegate void OnComplete();

    public enum TweenLoopType
    {
        Pingpong = 0,       // Loop Forward -> Backward
        Loop,               // Loop Forward
        Once                // Play Only Once
    }

    public bool isEnablePlay;
    public float delayTime;
    public float duration;    
    public LeanTweenType easigType;
    public TweenLoopType loopType;

    protected bool isPinpongForward;
    protected int currentIdx;
    protected int len;
    protected int uniquedId;
    protected OnComplete onComplete;

    protected abstract void Init();

    public abstract void Begin();

    public abstract void PlayOneShot();

    protected abstract void NextTween();

    protected override void OnEnable()
    {        
        Init();

        if (isEnablePlay)
            Begin();        
    }

    protected override void OnDisable()
    {
        LeanTween.cancel(gameObject, uniquedId, false);		
    }

	public void SetOnComplete(OnComplete callback)
    {
        onComplete = callback;
    }

    protected LTDescr AddOption(LTDescr ltween)
    {
        LTDescr ltweenOption = ltween;
        ltweenOption.setDelay(delayTime).setEase(easigType).setOnComplete(TweenComplete);
        uniquedId = ltweenOption.uniqueId;

        // Single Tween ver
        if (len > 1)
            return ltweenOption;        

        switch (loopType)
        {
            case TweenLoopType.Pingpong:
                ltweenOption.setLoopPingPong();
                break;
            case TweenLoopType.Loop:
                ltweenOption.setLoopType(LeanTweenType.notUsed);
                break;
            case TweenLoopType.Once:
                ltweenOption.setLoopOnce();
                break;
        }

        return ltweenOption;
    }

    protected virtual void TweenComplete()
    {
        if (loopType == TweenLoopType.Once)
        {
            if (onComplete != null)
                onComplete();
        }

        if (len < 1)
            return;

        int lastIdx = len - 1;

        if (loopType == TweenLoopType.Pingpong)
        {
            if (isPinpongForward)
                currentIdx++;
            else
                currentIdx--;

            // Pingpong bounces at both ends, and each end plays twice in a row: with 3 targets the
            // played indices run 0, 0, 1, 2, 2, 1, 0, 0, 1 and so on.
            if (currentIdx > lastIdx)
            {
                isPinpongForward = false;
                currentIdx = lastIdx;
            }
            else if (currentIdx < 0)
            {
                isPinpongForward = true;
                currentIdx = 0;
            }
        }
        else
        {
            // Once mode advances through the targets and stops after the last one.
            currentIdx++;
            if (currentIdx > lastIdx)
            {
                currentIdx = 0;
                if (loopType == TweenLoopType.Once)
                    return;
            }
        }

        NextTween();
    }
}
