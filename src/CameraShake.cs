using UnityEngine;

/// <summary>
/// Shakes the camera it sits on around its resting position for a while. With smooth the
/// offsets ease toward each new point; with isSmoothEnding the shake fades out over its time.
/// </summary>
public class CameraShake : MonoBehaviour
{
    public bool smooth;
    public bool isSmoothEnding;

    private Vector3 restPosition;
    private float shakeAmount;
    private float shakeTime;
    private float remainTime;

    public void ShakeCamera(float pAmount, float pDuration)
    {
        if (remainTime <= 0f) restPosition = transform.localPosition;
        shakeAmount = pAmount;
        shakeTime = remainTime = pDuration;
    }

    private void LateUpdate()
    {
        if (remainTime <= 0f) return;
        remainTime -= Time.deltaTime;
        if (remainTime <= 0f)
        {
            transform.localPosition = restPosition;
            return;
        }
        float amount = isSmoothEnding ? shakeAmount * remainTime / shakeTime : shakeAmount;
        Vector3 target = restPosition + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * amount * 0.01f;
        transform.localPosition = smooth ? Vector3.Lerp(transform.localPosition, target, 0.5f) : target;
    }
}
