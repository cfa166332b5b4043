/*
 * Caches downloaded textures by URL and serializes downloads through one queue drained by one
 * coroutine. AddQueue answers from the cache at once or enqueues a request, and StartQueue starts
 * DownloadImage only when isIEnumerator shows no drain is running. DownloadImage fetches one URL
 * at a time, stores successes through RegistTexture and re-enqueues failures until the request's
 * retry counter gives up. Clear empties queue and cache, optionally keeping the current user's
 * photo at both sizes, and stops the coroutine and any in-flight request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using System;

/// <summary>
/// 이미지 URL텍스처 Hash화.
/// 현재 내 정보에 대해서만 보유하고있는 중.
/// </summary>
public class NetImagePool : SimpleSingletonWithMono<NetImagePool>
{
    Dictionary<string, Texture> urlTextureDic = new Dictionary<string, Texture>();
    Queue<ImagePool> urlQueue = new Queue<ImagePool>();
    bool isIEnumerator;
    UnityWebRequest currentRequest;

    /// <summary>
    /// 유니크한 URL명 변경
    /// </summary>
    /// <param name="pUrl"></param>
    /// <param name="pIsBig"></param>
    /// <returns></returns>
    public static string ConvertUrl(string pUrl, bool pIsBig)
    {
        // Only ".jpg" is rewritten, e.g. "p.jpg" becomes "p_L.jpg"; other URLs come back
        // unchanged, so both sizes share one key.
        return pIsBig ? pUrl.Replace(".jpg", "_L.jpg") : pUrl;
    }

    protected IEnumerator DownloadImage()
    {
        isIEnumerator = true;
        while (urlQueue.Count > 0)
        {
            yield return null;
            ImagePool imagePool = urlQueue.Dequeue();
            // The same URL may be queued several times; once an earlier entry cached it, later
            // ones are answered from the cache.
            if (urlTextureDic.ContainsKey(imagePool.url))
            {
                imagePool.CallEndAction(urlTextureDic[imagePool.url]);
                continue;
            }

			var request = UnityWebRequestTexture.GetTexture(imagePool.url);
			currentRequest = request;
			request.SetRequestHeader ("Cache-Control", "no-cache");
			yield return request.SendWebRequest ();
			// Success needs status 200 and no error text.
			if (!(request.isDone && !string.IsNullOrEmpty(request.error)) && request.responseCode == 200)
			{
				Texture2D tex = DownloadHandlerTexture.GetContent(request);
				tex.Apply ();
				RegistTexture (imagePool.url, tex);
				imagePool.CallEndAction (tex);
			}
			else
			{
				// ImagePool is a struct, so Check changes this dequeued copy and that copy is
				// re-enqueued; this is how the retry count survives between attempts.
				if (imagePool.Check() == false)
				{
					urlQueue.Enqueue(imagePool);
				}
			}
			request.Dispose();
			currentRequest = null;
        }
        // Cleared so the next StartQueue starts a new drain.
        isIEnumerator = false;
    }

    public void RegistTexture(string pUrl, Texture2D pTex)
    {
        if (urlTextureDic.CheckKey(pUrl))
        {
            return;
        }
        urlTextureDic.Add(pUrl, pTex as Texture);
    }

    public void Clear(bool pMyProfileClear = true)
    {
        isIEnumerator = false;
		urlQueue.Clear();
        // The user's photo textures are read before the clear and re-added after it.
        if (pMyProfileClear == false)
        {
            string url = GameLib.NetManager.user.GetPhotoUrl();
            string bigUrl = ConvertUrl(url, true);

            Texture my = urlTextureDic.GetValue(url, null);
            Texture bigMy = urlTextureDic.GetValue(bigUrl, null);

            urlTextureDic.Clear();
            if (my != null)
            {
                urlTextureDic.AddCheck(url, my);
            }
            if (bigMy != null)
            {
                urlTextureDic.AddCheck(bigUrl, bigMy);
            }
        }
        else
        {
            urlTextureDic.Clear();
        }
        // The string form is used because StartQueue starts the coroutine by the same name.
        StopCoroutine("DownloadImage");
        if (currentRequest != null)
        {
            currentRequest.Dispose();
            currentRequest = null;
        }
    }

    public void AddQueue(string pUrl, bool useBigProfile, Action<Texture> pCallback)
    {
        ImagePool imagePool = new ImagePool (pUrl, useBigProfile, pCallback);
        if (urlTextureDic.ContainsKey(imagePool.url))
        {
            // A cache hit calls the callback before AddQueue returns.
            imagePool.CallEndAction(urlTextureDic[imagePool.url]);
            return;
        }
        StartQueue(imagePool);
    }

    void StartQueue(ImagePool pool)
    {
        urlQueue.Enqueue(pool);
        if (isIEnumerator == false)
        {
            StartCoroutine("DownloadImage");
        }
    }

    struct ImagePool
    {
        string       strurl;
        bool         useBigImage;
        public int   count;
        Action<Texture> endAction;

        public ImagePool(string pUrl, bool useBigProfile, Action<Texture> pCallback)
        {
            strurl      = pUrl;
            useBigImage = useBigProfile;
            count       = 0;
            endAction   = pCallback;
        }

        /// <summary>
        /// Computed on each read, so ConvertSize changes which URL is fetched and cached.
        /// </summary>
        public string url
        {
            get
            {
                return NetImagePool.ConvertUrl(strurl, useBigImage);
            }
        }
        /// <summary>
        /// Calls with count 0 to 3 return false and add one. At count 4, a normal request calls
        /// back with null and returns true. A big request switches to the normal URL with count
        /// reset and returns false, then gets four more failures.
        /// </summary>
        public bool Check()
        {
            if (count > 3)
            {
                if (useBigImage)
                {
                    ConvertSize(false);
                }
                else
                {
                    CallEndAction(null);
                    return true;
                }
            }
            return count++ > 3;
        }

        public void ConvertSize(bool pIsBig)
        {
            useBigImage = pIsBig;
            count = 0;
        }

        public void CallEndAction(Texture pTex)
        {
            if (endAction != null)
            {
                endAction(pTex);
            }
        }
    }
}
