/*
 * Fades a full-screen Image between a colour and a fully transparent copy of it, optionally after
 * a delay, then hides or keeps the image and runs the caller's callback. Show cancels pending
 * work, SetColor picks the endpoints and paints the start colour, DoFx tweens between them, and
 * OnCompleteFx deactivates the image unless pKeep is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScreenFader : UIBehaviour
{
    public enum Type
    {
        NONE,
        FadeIn,
        FadeOut
    }

    public delegate void OnCompleteTween();

    public Image texture;

    private Color fromColor;
    private Color toColor;
    private OnCompleteTween onCompleteCallback;

    public void Show(Type pType, Color pColor, float pDuration, float pDelay, bool pKeep = false, OnCompleteTween pCallback = null)
    {
        onCompleteCallback = pCallback;

        // Cancels a delayed call still pending on this object, so a newer Show replaces it instead
        // of firing later.
        LeanTween.cancel(gameObject);
        if (pDelay > 0)
        {
            LeanTween.delayedCall(gameObject, pDelay, () =>
            {
                SetColor(pType, pColor);
                DoFx(pType, pDuration, pKeep);
            });
        }
        else
        {
            SetColor(pType, pColor);
            DoFx(pType, pDuration, pKeep);
        }
    }

    private void SetColor(Type pType, Color pColor)
    {
        // FadeIn runs from alpha 0 up to pColor; FadeOut and NONE run from pColor down to alpha 0,
        // e.g. red (1,0,0,1) fades out to (1,0,0,0).
        Color color = new Color(pColor.r, pColor.g, pColor.b, 0.0f);
        fromColor = pType == Type.FadeIn ? color : pColor;
        toColor = pType == Type.FadeIn ? pColor : color;

        texture.color = fromColor;
    }

    private void DoFx(Type pType, float pDuration, bool pKeep)
    {
        texture.gameObject.SetActive(true);

        LeanTween.cancel(texture.gameObject);
        LeanTween.value(texture.gameObject, OnUpdateColor, fromColor, toColor, pDuration).setEase(LeanTweenType.easeInOutSine).setOnComplete(() =>
        {
            OnCompleteFx(pKeep);
        });
    }

    private void OnUpdateColor(Color pColor)
    {
        texture.color = pColor;
    }

    private void OnCompleteFx(bool pKeep)
    {
        texture.gameObject.SetActive(pKeep);

        if (onCompleteCallback != null)
            onCompleteCallback();
    }
}
