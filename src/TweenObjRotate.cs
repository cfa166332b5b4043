/*
 * Rotates this object about the direction axis from fromAngle to toAngle, and can draw both angles
 * at random each time the component is enabled.
 */
using UnityEngine;

public class TweenObjRotate : UITween
{
    public float fromAngle;
    public float toAngle;

    public bool isRandomgAngle;
    public Vector2 fromAngelRandomRange;
    public Vector2 toAngelRandomRange;

    public Vector3 direction;

    public Transform[] rects;
    protected Transform target;

    protected override void Init()
    {
        len = rects.Length;

        // Random.Range with float bounds includes both ends, so a range of (0, 90) can give any
        // angle from 0 to 90.
        if (isRandomgAngle)
        {
            fromAngle = Random.Range(fromAngelRandomRange.x, fromAngelRandomRange.y);
            toAngle = Random.Range(toAngelRandomRange.x, toAngelRandomRange.y);            
        }

        currentIdx = 0;
        target = rects[currentIdx];
    }

    public override void Begin()
    {
        gameObject.transform.localRotation = Quaternion.AngleAxis(fromAngle, direction);

        // rotateAround takes a relative amount, so only the difference is passed: going from 30 to
        // 120 turns 90 degrees after the snap to 30 above.
        LTDescr ltween = LeanTween.rotateAround(gameObject, direction, (toAngle - fromAngle), duration);

        AddOption(ltween);
    }

    public override void PlayOneShot()
    {
        LeanTween.cancel(gameObject);

        gameObject.transform.localRotation = Quaternion.AngleAxis(fromAngle, direction);

        LTDescr ltween = LeanTween.rotateAround(gameObject, direction, (toAngle - fromAngle), duration);

        LTDescr option = AddOption(ltween);

        option.setLoopType(LeanTweenType.once);
    }

    private void UpdateRotate(float toAngle)
    {
        target.localRotation = Quaternion.AngleAxis(toAngle, direction);
    }

    protected override void NextTween()
    {
        target = rects[currentIdx];
        Begin();
    }
}
