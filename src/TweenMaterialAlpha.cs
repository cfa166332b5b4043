/*
 * Tweens the colour of one material at a time from fromColor to toColor, stepping through the
 * material array each time the base class finishes a tween.
 */
using UnityEngine;

public class TweenMaterialAlpha : UITween
{
    public Color fromColor;
    public Color toColor;
    public Material[] material;
    private Material target;

    protected override void Init()
    {
        len = material.Length;

        currentIdx = 0;
        target = material[currentIdx];
    }

    public override void Begin()
    {
        // Durations under 0.1 seconds, or an empty material slot, start no tween at all.
        if (duration < 0.1f)
            return;

        if (target == null)
            return;

        target.color = fromColor;

        LTDescr ltween = LeanTween.value(gameObject, UpdateColor, fromColor, toColor, duration);
        AddOption(ltween);
    }

    public override void PlayOneShot()
    {
        LeanTween.cancel(gameObject);

        target.color = fromColor;

        LTDescr ltween = LeanTween.value(gameObject, UpdateColor, fromColor, toColor, duration);

        LTDescr option = AddOption(ltween);

        // Forces a single play, whatever loop setting AddOption applied.
        option.setLoopOnce();
    }

    private void UpdateColor(Color toColor)
    {
        target.color = toColor;
    }

    protected override void NextTween()
    {
        target = material[currentIdx];
        Begin();
    }
}
