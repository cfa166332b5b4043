/*
 * Once delaySecond has passed, blends the renderer's material colour from startColor to endColor
 * one step per frame through _TintColor and _Color; a missing Renderer destroys the object at
 * once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Shader_tween : MonoBehaviour {
    public float delaySecond;
    public float lifeTime;

    public float tweenSpeed;
    public Color startColor, endColor;

    IEnumerator Start() {
        yield return new WaitForSeconds(delaySecond);
        Renderer r = GetComponent<Renderer>();
        Material mat;
        if (r != null)
            mat = r.material;
        else {
            DestroyImmediate(gameObject);
            yield break;
        }
        while (startColor != endColor) {
            // startColor itself moves by the fraction tweenSpeed of what remains, e.g. 0→1 at 0.25
            // gives 0.25, then 0.4375; a speed of 1 reaches endColor in one step.
            startColor = Color.Lerp(startColor, endColor, tweenSpeed);
            mat.SetColor("_TintColor", startColor);
            mat.SetColor("_Color", startColor);
            yield return new WaitForEndOfFrame();
        }
    }
}
