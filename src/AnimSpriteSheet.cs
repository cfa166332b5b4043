/*
 * Plays a sprite-sheet animation by moving the texture offset and scale of this object's renderer
 * material, one grid cell per frame. OnEnable resets the playback state, shows frame 0 and starts
 * the UpdateTexture coroutine. The coroutine waits delayBegin once per fresh start, advances
 * frames at framePerSecond and jumps back to repeatSt up to repeatAmount times. After the repeats
 * it plays on to repeatEd, then calls the listener set through SetListenner and sets isEnd.
 * ForcePause stops or restarts that coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

public class AnimSpriteSheet : MonoBehaviour {
    
    private Renderer caching;
    public int uvX = 0;
    public int uvY = 0;
    public int framePerSecond=30;
    public float delayBegin = 0f;
    public int repeatAmount =0;
    public int repeatSt = 0;
    public int repeatEd = 0;
    public int endIdx = 0;
    Vector2 size;
    public int frameCurrent = 0;
    private float frameCounter = 0;
    private int nowRepeatAmount = 0;
    public bool isEnd = false;
    private Action onCallback;
    private bool isUsedDelay = false;
    void OnEnable() {
        
        caching = GetComponent<Renderer>();   
        // Cell size as a UV fraction; uvX must be nonzero, since UpdateUV also takes frameCurrent
        // modulo uvX.
        size = new Vector2(1.0f / uvX, 1.0f / uvY);
       frameCurrent = 0;
       nowRepeatAmount = 0;
       frameCounter = 0;
       isEnd = false;
       isUsedDelay = false;
        UpdateUV();
        StartCoroutine("UpdateTexture");
    }
    public void SetListenner(Action pComplete)
    {
        this.onCallback = pComplete;
    }
    public void ForcePause(bool isStop)
    {
        if (isStop)
        {
            // Zeroing the delay means any later delayed start waits zero seconds.
            delayBegin = 0f;
            StopCoroutine("UpdateTexture");
        }
        else
        {
            StartCoroutine("UpdateTexture");
        }
    }
    IEnumerator UpdateTexture()
    {
        // Only a fully reset state, as OnEnable leaves it, takes the start delay, so resuming from
        // ForcePause does not wait again.
        if (nowRepeatAmount == 0 && frameCounter == 0 && frameCurrent == 0 && isEnd == false && isUsedDelay == false)
        {
            isUsedDelay = true;
            yield return new WaitForSeconds(delayBegin);
            
        }
        if (caching == null)
        { 
        yield return new WaitForSeconds(0.1f);
            yield break;
        }
        while (true)
        {
            UpdateUV();
            
            if ((repeatAmount > 0 && nowRepeatAmount < repeatAmount) || frameCurrent < repeatEd)
            {
                frameCounter += Time.deltaTime * framePerSecond;
                // Frames come from the rounded fractional counter; at 30 fps and 0.016 s per
                // update it gains 0.48, which still rounds to 0, so the frame is held and the loop
                // yields.
                int delayedFrame = Mathf.RoundToInt(frameCounter);
                if (frameCurrent == delayedFrame)
                {
                    yield return null;
                    continue;
                }
                frameCurrent = delayedFrame;

              
                if (frameCurrent >= repeatEd && repeatAmount>0)
                {
                    if (nowRepeatAmount < repeatAmount)
                    {
                        nowRepeatAmount++;
                        // Counter and frame are both reset so that rounding resumes from repeatSt
                        // rather than from the old counter.
                        frameCurrent = repeatSt;
                        frameCounter = repeatSt;
                        continue;
                    }
                }
            }
            else
            {
                // One frame passes before the callback, so the last frame is drawn first.
                yield return null;
                
                if(frameCurrent>=repeatEd)
                {
                    if (onCallback != null)
                    {
                        onCallback();
                    }
                    isEnd = true;
                    
                }
                yield break;
            }
            
            
        }
    }
    void UpdateUV()
    {
        int u = frameCurrent % uvX;
        int v = frameCurrent/uvX;
        // Rows count down from the top of the texture; with uvX=4 and uvY=2, frame 5 gives u=1 and
        // v=1, so the offset is (0.25, 0).
        Vector2 offset = new Vector2(u * size.x, 1 - size.y - v * size.y);
        caching.material.SetTextureOffset("_MainTex",offset);
        caching.material.SetTextureScale("_MainTex", size);
        
    }
}
