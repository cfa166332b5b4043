/*
 * Shows the fever title animation, queued after whatever it is playing, and each frame scrolls
 * matA sideways once per second and matB vertically three times per second.
 */
using UnityEngine;


public class Story_PropHPFever : MonoBehaviour {

public UnityEngine.Animation titleAniFever;


public Material matA;
public Material matB;

public void Show()
{
    this.gameObject.SetActive(true);
    this.titleAniFever.gameObject.SetActive(true);
    this.titleAniFever.PlayQueued("effect_fever_health_fever_idle");
}

public void Hide()
{
    this.gameObject.SetActive(false);
    this.titleAniFever.gameObject.SetActive(false);
}

void Update()
{   
    matA.mainTextureOffset = new Vector2(Mathf.Repeat(Time.time, 1f), 0f);
    matB.mainTextureOffset = new Vector2(0f, 1f - Mathf.Repeat(Time.time * 3f, 1f));
}

}
