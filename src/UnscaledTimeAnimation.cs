/*
 * Drives an Animation's clip from unscaled time, so it keeps looping while the game's time scale
 * is slowed or zero.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class UnscaledTimeAnimation : MonoBehaviour
{
    public Animation ani;
    float aniUnscaledTime;

    [MethodImpl(MethodImplOptions.NoInlining)]
    void Start()
    {
        if (ani == null)
        {
            ani = GetComponent<Animation>();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void Update()
    {
        // Mathf.Repeat wraps the accumulated time into the clip length. For a 2-second clip, 2.5
        // seconds plays at 0.5.
        ani[ani.clip.name].time = Mathf.Repeat(aniUnscaledTime, ani.clip.length);
        aniUnscaledTime += Time.unscaledDeltaTime;
    }
}
