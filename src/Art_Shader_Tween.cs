/*
 * After waiting delaySecond, tints this object's renderer material from startColor toward endColor
 * once per frame, writing both _TintColor and _Color; without a Renderer the object is destroyed
 * immediately.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Art_Shader_Tween : MonoBehaviour
{
    public float delaySecond;
    public float lifeTime;

    public float tweenSpeed;
    public Color startColor, endColor;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(delaySecond);
        Renderer r = GetComponent<Renderer>();
        Material mat;
        if (r != null)
            mat = r.material;
        else
        {
            DestroyImmediate(gameObject);
            yield break;
        }
        while (startColor != endColor)
        {
            // Each step covers the fraction tweenSpeed of the remaining gap, so with 0.5 a channel
            // going 0→1 reads 0.5, 0.75, 0.875; the loop stops when Unity's Color equality treats
            // the colors as equal.
            startColor = Color.Lerp(startColor, endColor, tweenSpeed);
            mat.SetColor("_TintColor", startColor);
            mat.SetColor("_Color", startColor);
            yield return new WaitForEndOfFrame();
        }
    }
}
