/*
 * Captures a rectangle of the screen as JPEG bytes in a coroutine and can write them under an
 * Android gallery directory, reporting the write state through saveResult. Every Shot and FullShot
 * overload first runs RenderToTexture, which sets IsCapturing and fills resultBytes. The saving
 * overloads then hand those bytes to FileHelper.WriteToBytes, and the nested yields make the write
 * wait for the render. The gallery path is fetched once from the current Android activity and then
 * cached. FullShot with a name also creates the directory and asks Android to scan the new file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class ScreenCapture : MonoBehaviour
    {
        /// <summary>
        /// Receives the FileHelper write state once a saving overload finishes its write.
        /// </summary>
        public delegate void OnSaveResultCallback(FileHelper.WRITE_STATE pResultCode);

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _isCapturing;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private byte[] _resultBytes;

        /// <summary>
        /// Caches GalleryPath; while this is null or empty, the next read calls into Java again.
        /// </summary>
        private string androidPath;

        /// <summary>
        /// JPEG quality passed to EncodeToJPG; it is clamped only when assigned through Qulity.
        /// </summary>
        private int _quality;

        /// <summary>
        /// Optional; both saving overloads skip it when it is null.
        /// </summary>
        public ScreenCapture.OnSaveResultCallback saveResult;

        /// <summary>
        /// Reads GalleryPath, so the first access makes the Java call that fills the cache.
        /// </summary>
        public string SAVE_PATH
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return this.GalleryPath; }
        }

        /// <summary>
        /// True from the start of RenderToTexture until the JPEG is encoded, so callers can poll it
        /// to avoid starting overlapping captures.
        /// </summary>
        public bool IsCapturing
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return this._isCapturing; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private set { this._isCapturing = value; }
        }

        /// <summary>
        /// Holds the JPEG from the latest capture; each capture replaces it, and Dispose sets it to
        /// null.
        /// </summary>
        public byte[] resultBytes
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return this._resultBytes; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private set { this._resultBytes = value; }
        }

        private string GalleryPath
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // An empty string from Java is never cached, so every read retries the call.
                if (string.IsNullOrEmpty(this.androidPath))
                {
                    using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    {
                        using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                        {
                            this.androidPath = activity.Call<string>("GetGalleryPath");
                        }
                    }
                }

                return this.androidPath;
            }
        }

        public int Qulity
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return this._quality; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { this._quality = Mathf.Clamp(value, 1, 100); }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerHidden]
        public IEnumerator Shot(int pBeginLX, int pBeginLY, int SizeWidth, int pSizeHeight)
        {
            // Waits for the render to finish; nothing is written, and the bytes stay in
            // resultBytes.
            yield return StartCoroutine(this.RenderToTexture(pBeginLX, pBeginLY, SizeWidth,
                pSizeHeight, string.Empty));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerHidden]
        public IEnumerator Shot(int pBeginLX, int pBeginLY, int SizeWidth, int pSizeHeight, string pSaveName)
        {
            yield return StartCoroutine(this.RenderToTexture(pBeginLX, pBeginLY, SizeWidth, pSizeHeight,
                pSaveName));

            // Runs only after the render has resumed, so resultBytes holds this capture; the
            // target directory comes from FileHelper.AppGalleryPath applied to SAVE_PATH.
            yield return StartCoroutine(FileHelper.WriteToBytes(
                FileHelper.AppGalleryPath(this.SAVE_PATH), pSaveName, this.resultBytes, null,
                (FileHelper.WRITE_STATE pResult) =>
                {
                    if (this.saveResult != null)
                    {
                        this.saveResult(pResult);
                    }
                }));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerHidden]
        public IEnumerator FullShot()
        {
            // Whole screen: the origin is 0,0 and the size is the current screen width and height.
            yield return StartCoroutine(this.RenderToTexture(0, 0, Screen.width, Screen.height, string.Empty));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerHidden]
        public IEnumerator FullShot(string pSaveName)
        {
            yield return StartCoroutine(this.RenderToTexture(0, 0, Screen.width, Screen.height, pSaveName));

            // Makes sure the directory exists before the write starts.
            if (!Directory.Exists(this.SAVE_PATH))
            {
                Directory.CreateDirectory(this.SAVE_PATH);
            }

            yield return StartCoroutine(FileHelper.WriteToBytes(this.SAVE_PATH, pSaveName, this.resultBytes, null,
                (FileHelper.WRITE_STATE pResult) =>
                {
                    if (this.saveResult != null)
                    {
                        this.saveResult(pResult);
                    }

                    // Runs after the callback whatever the write state, so a scan is requested
                    // even if the write did not succeed.
                    this.UpdateGallery(Path.Combine(this.SAVE_PATH, pSaveName));
                }));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // Only clears references; a capture still running will set resultBytes again when it
            // finishes.
            this.resultBytes = null;
            this.saveResult = null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerHidden]
        private IEnumerator RenderToTexture(int pSizeX, int pSizeY, int pSizeWidth, int pSizeHeight, string pSaveName)
        {
            this.IsCapturing = true;
            // Pixels are read only after this yield resumes, because ReadPixels copies from the
            // active render target and the frame must be drawn by then.
            yield return WaitSecond.EndOfFrame;

            // The texture is exactly the requested size, so reading into 0,0 fills it with no
            // offset; RGB24 drops alpha and no mipmaps are made.
            Texture2D texture = new Texture2D(pSizeWidth, pSizeHeight, TextureFormat.RGB24, false);
            // The rectangle is in screen pixels with Unity's bottom-left origin; for example,
            // 10,20,100,50 copies 100x50 pixels starting 10 from the left and 20 from the bottom.
            texture.ReadPixels(new Rect(pSizeX, pSizeY, pSizeWidth, pSizeHeight), 0, 0, false);
            texture.Apply();
            this.resultBytes = texture.EncodeToJPG(this.Qulity);
            // Frees the texture at once so that repeated captures do not pile up textures.
            UnityEngine.Object.DestroyImmediate(texture);
            this.IsCapturing = false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateGallery(string path)
        {
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    using (AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri"))
                    {
                        // The Intent constructor takes the action string and the parsed Uri, in
                        // that order.
                        using (AndroidJavaObject intent = new AndroidJavaObject(
                            "android.content.Intent", new object[2]
                            {
                                "android.intent.action.MEDIA_SCANNER_SCAN_FILE",
                                uriClass.CallStatic<AndroidJavaObject>("parse", new object[1]
                                {
                                    "file://" + path
                                })
                            }))
                        {
                            activity.Call("sendBroadcast", new object[1]
                            {
                                intent
                            });
                        }
                    }
                }
            }
        }
    }
}
