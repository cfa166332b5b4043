/*
 * Flips the attached RectTransform upside down about Z whenever more than 0.2 seconds accumulate,
 * so the image alternates orientation.
 */
using UnityEngine;

public class ImageInverseAnimation : MonoBehaviour
{
    RectTransform rt;
    float timer;

    void Update()
    {
        timer += Time.deltaTime;

        if(timer > 0.2f)
        {
            rt.Rotate(new Vector3(0, 0, 180.0f));
            timer = 0;
        }
    }

    void OnEnable()
    {
        rt = GetComponent<RectTransform>();
        timer = 0;
    }
}
