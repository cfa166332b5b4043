/*
 * Scales RectTransforms from fromScale to toScale, one entry of rects at a time, ignoring
 * Time.timeScale.
 */
using UnityEngine;

public class TweenObjScale : UITween
{
    public Vector3 fromScale;
    public Vector3 toScale;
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
        // Each frame UpdateScale writes the interpolated Vector3 to the current target, while the
        // tween itself is keyed to this object rather than to the target.
        LTDescr ltween = LeanTween.value(gameObject, UpdateScale, fromScale, toScale, duration).setIgnoreTimeScale(true);

        AddOption(ltween);
    }

    public override void PlayOneShot()
    {
        LeanTween.cancel(gameObject);

        LTDescr ltween = LeanTween.value(gameObject, UpdateScale, fromScale, toScale, duration).setIgnoreTimeScale(true);

        LTDescr option = AddOption(ltween);

        option.setLoopType(LeanTweenType.once);
    }

    private void UpdateScale(Vector3 toScale)
    {
        target.localScale = toScale;
    }

    protected override void NextTween()
    {
        target = rects[currentIdx];
        Begin();
    }
}
