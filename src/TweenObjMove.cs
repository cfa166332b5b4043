/*
 * Slides RectTransforms between two anchored positions, one entry of rects at a time, and ignores
 * Time.timeScale so the move still runs when the scale is zero.
 */
using UnityEngine;

public class TweenObjMove : UITween
{
    public Vector2 fromPos;
    public Vector2 toPos;
    public RectTransform[] rects;
    protected RectTransform target;

    protected override void Init()
    {
        len = rects.Length;
        currentIdx = 0;
        target = rects[currentIdx];
    }

    public override void Begin()
    {
        LTDescr ltween = LeanTween.value(gameObject, UpdatePosition, fromPos, toPos, duration).setIgnoreTimeScale(true);

        AddOption(ltween);
    }

    public override void PlayOneShot()
    {
        // Stops any tween on this object first, so repeated calls restart the move instead of
        // stacking.
        LeanTween.cancel(gameObject);

        LTDescr ltween = LeanTween.value(gameObject, UpdatePosition, fromPos, toPos, duration).setIgnoreTimeScale(true);

        LTDescr option = AddOption(ltween);

        option.setLoopType(LeanTweenType.once);
    }

    private void UpdatePosition(Vector2 pToPos)
    {
        target.anchoredPosition = pToPos;
    }

    protected override void NextTween()
    {
        target = rects[currentIdx];
        Begin();
    }
}
