/*
 * Swings one transform at a time between two angles about direction with LeanTween, starting on
 * rects[0]. When the z rotation reaches toAngle, the completion handler shows completeToucheIMG
 * and has it hide itself when its own tween completes. NextTween retargets rects[currentIdx] and
 * starts again.
 */
using UnityEngine;

public class TutorialTweenTouch : UITween
{
    public RectTransform completeToucheIMG = null;
    public float fromAngle = 0f;
    public float toAngle = 10f;
    public bool isRandomgAngle = false;
    public Vector2 fromAngelRandomRange;
    public Vector2 toAngelRandomRange;
    public Vector3 direction = new Vector3(0, 0, 1);

    public Transform[] rects;

    protected Transform target;
    
    /// <summary>
    /// rects needs at least one element; with random angles each Vector2 is a min-max range, e.g.
    /// (-5, 5) picks a float between them.
    /// </summary>
    protected override void Init()
    {
        if(isRandomgAngle)
        {
            fromAngle = Random.Range(fromAngelRandomRange.x, fromAngelRandomRange.y);
            toAngle = Random.Range(toAngelRandomRange.x, toAngelRandomRange.y);
        }
        
        len = rects.Length;
        currentIdx = 0;
        target = rects[currentIdx];
        SetOnComplete(OnCompleteTouched);
    }

    public override void Begin()
    {
        // Resets to fromAngle first; the tween, kept on this object so OnDisable cancels it, turns
        // target from fromAngle to toAngle through UpdateRotate. With the defaults that is 0 to 10 degrees.
        target.localRotation = Quaternion.AngleAxis(fromAngle, direction);
        
        LTDescr descr = LeanTween.value(gameObject, UpdateRotate, fromAngle, toAngle, duration)
            .setIgnoreTimeScale(true)
            .setOnCompleteOnRepeat(true);

        AddOption(descr);
    }

    public override void PlayOneShot()
    {
    }
    
    /// <summary>
    /// The parameter shadows the field and holds the value the tween is currently at.
    /// </summary>
    void UpdateRotate(float toAngle)
    {
        target.localRotation = Quaternion.AngleAxis(toAngle, direction);
    }

    protected override void TweenComplete()
    {
        var current = target.localRotation;
        Vector3 currentQuaternion = current.eulerAngles;
        
        // Completion passes only once the z euler angle reaches toAngle, e.g. with defaults a z of
        // 10 passes and 9.5 does not.
        if ((currentQuaternion.z) < toAngle)
            return;

        if (onComplete != null)
        {
            onComplete();
        }
    }

    private void OnCompleteTouched()
    {
        // The hide callback is registered before the image is activated.
        completeToucheIMG.GetComponent<UITween>().SetOnComplete(() =>
        {
            completeToucheIMG.gameObject.SetActive(false);
        });
        completeToucheIMG.gameObject.SetActive(true);
    }

    protected override void NextTween()
    {
        target = rects[currentIdx];
        Begin();
    }
}
