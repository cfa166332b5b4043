/*
 * When enabled, sets every AudioSource on this object and its active descendants to the
 * sound-effect volume from GameConfiguration, and does nothing if there is no instance.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using GameLib;

public class VolumeController : MonoBehaviour
{
    // Use this for initialization
    [MethodImpl(MethodImplOptions.NoInlining)]
    void Start()
    {
    }

    // Update is called once per frame
    [MethodImpl(MethodImplOptions.NoInlining)]
    void Update()
    {

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnEnable()
    {
        AudioSource[] objs;
        int i;
        if (GameConfiguration.Instance != null)
        {
            objs = transform.GetComponents<AudioSource>();

            for (int j = 0; j < objs.Length; j++)
            {
                objs[j].volume = GameConfiguration.Instance.GetSfxVolume(true);
            }
            // GetComponentsInChildren also returns this object's own sources, so they are set a
            // second time with the same value. Inactive children are skipped by default.
            objs = transform.GetComponentsInChildren<AudioSource>();
            for (i = 0; i < objs.Length; i++)
            {
                objs[i].volume = GameConfiguration.Instance.GetSfxVolume(true);
            }
        }
    }
}
