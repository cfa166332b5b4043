/*
 * Keeps this object at a fixed offset from an avatar's "Bip01 Spine1" bone. SetParent finds the
 * bone, stores the offset and scale, and deactivates the object. OnEnable and Update then place it
 * at the bone's position plus the offset.
 */
using UnityEngine;

public class Avatar_Follow_Object : MonoBehaviour
{
    private Transform avatarParent;
    private Vector3 plusPos = Vector3.one;

    public void OnEnable()
    {
        if (avatarParent != null)
            transform.position = avatarParent.position + plusPos;
    }

    public void SetParent(Transform pTargetAvatar, Vector3 pTargetPlusPos, Vector3 pTargetPlusScale)
    {
        Transform[] children = pTargetAvatar.GetComponentsInChildren<Transform>();
        // If no child has that name, nothing changes and any earlier bone stays followed.
        for (int i = 0; i < children.Length; i++)
            if (children[i].name.Equals("Bip01 Spine1"))
            {
                gameObject.SetActive(false);
                transform.localScale = pTargetPlusScale;
                transform.rotation = Quaternion.identity;
                avatarParent = children[i];
                plusPos = pTargetPlusPos;
                break;
            }
    }

    private void Update()
    {
        if (avatarParent != null)
            transform.position = avatarParent.position + plusPos;
    }
}
