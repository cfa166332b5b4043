/*
 * On enable, resets the card to a 180° Y rotation at cardStPosition, both in local space; two
 * 50-pixel buttons at the top-left activate or hide it.
 */
using UnityEngine;

public class FxVipSceneMain : MonoBehaviour
{

    public RectTransform parent;
    public GameObject referFxCard;
    public Vector3 cardStPosition = Vector3.zero;

    void OnEnable() {
        referFxCard.transform.localRotation = Quaternion.Euler(new Vector3(0,180,0));
        referFxCard.transform.localPosition = cardStPosition;
    }

    /// <summary>
    /// OnGUI can run several times per frame; GUI.Button returns true only for the click event.
    /// </summary>
    void OnGUI() {
        if (GUI.Button(new Rect(0, 0, 50, 50), "On")) {
            referFxCard.gameObject.SetActive(true);
        }

        if (GUI.Button(new Rect(50, 0, 50, 50), "Off")) {
            referFxCard.gameObject.SetActive(false);
        }

    }
}
