/*
 * Captures a single 500x500 image from the main camera on the first frame and writes a 300x300 PNG
 * of it under the project's data folder. Screenshot renders into an offscreen texture and reads it
 * back; SaveScreenshotToFile then hands it to scaled, which relies on _gpu_scale leaving its
 * render texture active so the pixels can be read and that texture destroyed afterwards.
 */
using System.IO;
using UnityEngine;

public class Captures : MonoBehaviour
{
    private bool isA;

    void Update()
    {
        // The flag makes the capture happen once; the file name is a random integer from 0 to
        // 1023.
        if (!isA)
        {
            SaveScreenshotToFile(string.Format(@"{0}/_DevCenter/AvatarCapture/Icon/{1}.png",Application.dataPath,Random.Range(0, 1024)));
        }
        isA = true;
    }

    private static Texture2D Screenshot()
    {
        int captureWidth = 500;
        int captureHeight = 500;
        Camera mainCam = Camera.main;
        // Rendering into this texture keeps the capture at 500x500 whatever the screen size.
        RenderTexture rt = new RenderTexture(captureWidth, captureHeight, 32);
        mainCam.targetTexture = rt;
        Texture2D result = new Texture2D(captureWidth, captureHeight, TextureFormat.RGBA32, false);
        mainCam.Render();
        RenderTexture.active = rt;
        result.ReadPixels(new Rect(0, 0, captureWidth, captureHeight), 0, 0);
        result.Apply();
        mainCam.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);
        return result;
    }

    public static Texture2D SaveScreenshotToFile(string fileName)
    {
        Texture2D result = Screenshot();
        Texture.SetGlobalAnisotropicFilteringLimits(0, 0);
        byte[] bytes = scaled(result, 300, 300, FilterMode.Trilinear).EncodeToPNG();
        File.WriteAllBytes(fileName, bytes);
        return result;
    }

    public static Texture2D scaled(Texture2D src, int width, int height, FilterMode mode = FilterMode.Trilinear)
    {
        Rect texR = new Rect(0, 0, width, height);
        _gpu_scale(src, width, height, mode);
        Texture2D result = new Texture2D(width, height, TextureFormat.RGBA32, true);
        // Reads from whichever render texture _gpu_scale left active, so the two calls must stay
        // in this order.
        result.Resize(width, height);
        result.ReadPixels(texR, 0, 0, true);
        RenderTexture rtt = RenderTexture.active;
        RenderTexture.active = null;
        Destroy(rtt);
        return result;
    }

    private static void _gpu_scale(Texture2D src, int width, int height, FilterMode fmode)
    {
        src.filterMode = fmode;
        src.Apply(true);
        RenderTexture rtt = new RenderTexture(width, height, 32);
        Graphics.SetRenderTarget(rtt);
        // Maps the target to a unit square with y flipped, so the (0,0,1,1) rect fills the whole
        // target.
        GL.LoadPixelMatrix(0, 1, 1, 0);
        GL.Clear(true, true, new Color(0, 0, 0, 0));
        Graphics.DrawTexture(new Rect(0, 0, 1, 1), src); 
    }

}
