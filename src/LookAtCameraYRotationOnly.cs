/*
 * Turns the object each frame to face the camera around its vertical axis only.
 */
using UnityEngine;

public class LookAtCameraYRotationOnly : MonoBehaviour
{
    public Camera cameraToLookAt;

    // Update is called once per frame
    void Update()
    {
        Vector3 v = cameraToLookAt.transform.position - transform.position;
        v.x = v.z = 0.0f;
        // Subtracting the height difference puts the target at this object's height, so LookAt
        // never tilts.
        transform.LookAt(cameraToLookAt.transform.position - v);
    }
}
