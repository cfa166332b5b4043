/*
 * Downloads an image from a path or URL and shows it in a RawImage, with a wait object visible
 * until the image arrives. Run clears any earlier request and texture and then starts the download
 * coroutine by name. Clean stops that coroutine before it frees the loader and the texture, and
 * OnDisable calls Clean.
 */
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class ExternPhoto : MonoBehaviour
{
    public GameObject waitObj;

    public RawImage rawTexture;

    public WWW loader;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnDisable()
    {
        this.Clean();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Run(string pPath)
    {
        this.waitObj.SetActive(true);
        this.Clean();
        // It is started by name so that StopCoroutine("RequestPhoto") in Clean can stop it, and
        // pPath is passed as the coroutine's single argument.
        base.StartCoroutine("RequestPhoto", pPath);
    }

    [MethodImpl(MethodImplOptions.NoInlining), DebuggerHidden]
    private IEnumerator RequestPhoto(string pPath)
    {
        this.loader = new WWW(pPath);
        while (!this.loader.isDone)
        {
            yield return WaitSecond.EndOfFrame;
        }
        // On error the wait object stays shown and no texture is assigned.
        if (string.IsNullOrEmpty(this.loader.error))
        {
            this.rawTexture.texture = this.loader.texture;
            this.waitObj.SetActive(false);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnDisPose()
    {
        if (this.loader != null)
        {
            if (this.rawTexture.texture != null)
            {
                UnityEngine.Object.Destroy(this.rawTexture.texture);
            }
            this.loader.Dispose();
            this.loader = null;
        }
        this.rawTexture.texture = null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Clean()
    {
        // Stopping comes first so that a running download cannot assign a texture after cleanup.
        base.StopCoroutine("RequestPhoto");
        this.OnDisPose();
    }
}
