/*
 * On Awake, initializes the Facebook SDK the first time, or reports an app activation if it is
 * already initialized. While the SDK hides the game, the pause hook freezes game time.
 */
using UnityEngine;
using Facebook.Unity;
using System.Runtime.CompilerServices;

public class FaceBook_Init : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    void Awake()
    {
        if (!FB.IsInitialized)
        {
            FB.Init(this.InitCallback, this.OnHideUnity);
        }
        else
        {
            FB.ActivateApp();
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void InitCallback()
    {
        if(FB.IsInitialized)
        {
            // Activation is reported only when initialization succeeded, so a failed init reports
            // nothing.
            FB.ActivateApp();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnHideUnity(bool isGameShown)
    {
        switch (isGameShown)
        {
            case false:
                Time.timeScale = 0;
                break;
            default:
                Time.timeScale = 1;
                break;
        }
    }
}
