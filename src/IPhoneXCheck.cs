/*
 * Narrows the attached camera's viewport to a horizontally centered strip ScreenIPhoneScale wide
 * when IsIPhoneX is true.
 */
using UnityEngine;

public class IPhoneXCheck : MonoBehaviour {
    // Use this for initialization
    void Start () {
        if(GameUtil.IsIPhoneX == false) return;
        var cam = GetComponent<Camera>();
        if(cam != null)
            cam.rect = new Rect((1f - GameUtil.ScreenIPhoneScale) / 2f, 0f, GameUtil.ScreenIPhoneScale, 1f);
	}
}
