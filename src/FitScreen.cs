/*
 * At start, multiplies the object's x and y scale by GameUtil.ScreenFitScale and sets z to 1. It
 * skips this only when bOff is set and the active scene is "08.Garden".
 */
using GameLib;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
public class FitScreen : MonoBehaviour 
{
    public bool bOff = false;

    // Use this for initialization
    [MethodImpl(MethodImplOptions.NoInlining)]
    void Start()
    {
        if (bOff)
        {
            Scene scene = SceneManager.GetActiveScene();
            if (scene.name.Equals(GARDEN_SCENE_NAME))
            {
                return;
            }
        }
        Vector3 scale = gameObject.transform.localScale;
        scale *= GameUtil.ScreenFitScale;
        // Depth is set to 1 instead of being scaled.
        scale.z = 1.0f;

        gameObject.transform.localScale = scale;
    }

    static readonly string GARDEN_SCENE_NAME = "08.Garden";
}
