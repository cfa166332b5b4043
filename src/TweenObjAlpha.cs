/*
 * Animates the colour of UI Graphics from fromColor to toColor, one array entry at a time, and
 * uses the Graphic on this object for empty slots. The base class calls NextTween to move to the
 * next entry after each tween ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class TweenObjAlpha : UITween
{
    public Color fromColor;
    public Color toColor;
    public Graphic[] grphics;
    private Graphic target;

    protected override void Init()
    {
        len = grphics.Length;

        currentIdx = 0;
        target = grphics[currentIdx];

        // Fallback applies to the first slot here; later null entries are handled the same way in
        // NextTween.
        if (target == null)
            target = GetComponent<Graphic>();
    }

    public override void Begin()
    {
        // Snaps to the start colour so a restart doesn't begin from wherever the last tween
        // stopped.
        target.color = fromColor;

        LTDescr ltween = LeanTween.value(gameObject, UpdateColor, fromColor, toColor, duration);
        AddOption(ltween);
    }

    public override void PlayOneShot()
    {
        LeanTween.cancel(gameObject);

        LTDescr ltween = LeanTween.value(gameObject, UpdateColor, fromColor, toColor, duration);

        LTDescr option = AddOption(ltween);

        option.setLoopType(LeanTweenType.once);
    }

    private void UpdateColor(Color toColor)
    {
        target.color = toColor;
    }

    protected override void NextTween()
    {
        target = grphics[currentIdx];
        if (target == null)
            target = GetComponent<Graphic>();

        Begin();
    }
}
