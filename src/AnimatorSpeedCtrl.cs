/*
 * When enabled, sets every animation state of each listed Animation component to one speed.
 */
using UnityEngine;

public class AnimatorSpeedCtrl : MonoBehaviour {

    public Animation[] anims;
    public float speed = 1.0f;

	// Use this for initialization
	void OnEnable () {
        if (anims != null)
        {
            int len = anims.Length;
            for (int i = 0; i < len; ++i)
            {
                // Enumerating an Animation yields its AnimationState entries.
                foreach (AnimationState anim in anims[i])
                {
                    anim.speed = speed;
                }
            }
        }
	}

}
