/*
 * Plays a flipbook animation by stepping a RawImage's uvRect across a texture laid out as a grid
 * of frames. InitData sets the grid and frame rate, shows the object and restarts the coroutine.
 * The coroutine walks the cells row by row from the top left, and loops when it reaches the frame
 * count or the bottom row. OnDisable stops it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.CompilerServices;

public class UVAnimator : MonoBehaviour {
    public RawImage rawImage;

    private float maxWidth;
    private float maxHeight;
    private float width;
    private float height;
    private float uvX;
    private float uvY;

    private int maxFrame;
    private int fps;
    private int nowFrame;

    private Coroutine routine;

    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnDisable()
    {
        if (routine != null)
            StopCoroutine(routine);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void InitData(int pMaxFrame, int pFps, Texture pTexture, int pMaxWidth = 4, int pMaxHeight = 4)
    {
        if (rawImage == null)
            rawImage = gameObject.GetComponent<RawImage>();
        rawImage.texture = pTexture;
        maxFrame = pMaxFrame;
        fps = pFps;

        maxWidth = pMaxWidth;
        maxHeight = pMaxHeight;

        // Each cell is a fraction of the texture: a 4x4 grid gives cells 0.25 wide and 0.25 high.
        width = (1f / maxWidth);
        height = (1f / maxHeight);

        gameObject.SetActive(true);

        if (routine != null)
            StopCoroutine(routine);

        routine = StartCoroutine(StartAnimation());
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void ResetUVPos()
    {
        uvX = 0;
        // UV y is measured from the bottom of the texture, so the top row starts at height * (rows
        // - 1), which is 0.75 for 4 rows.
        uvY = (height * (maxHeight - 1));
        nowFrame = 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void SetUVRect()
    {
        rawImage.uvRect = new Rect(uvX, uvY, width, height);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    IEnumerator StartAnimation()
    {
        float second = 1f / fps;
        float sTime = 0;

        ResetUVPos();
        while (gameObject.activeInHierarchy)
        {
            sTime += second;
            // The current cell is shown before the step forward, so the first frame drawn is the
            // top-left cell.
            SetUVRect();
            nowFrame++;
            // Set Next
            uvX += width;
            if (uvX >= 1)
            {
                uvX = 0;
                // At the end of a row x returns to 0 and y drops one row. Below row 0 the
                // animation restarts from the top.
                uvY -= height;
                if (uvY < 0)
                {
                    ResetUVPos();
                }
            }
            // Exactly maxFrame cells play before the loop. With maxFrame 10 on a 4x4 grid, it
            // shows two full rows and two cells of the third.
            if (nowFrame >= maxFrame)
            {
                ResetUVPos();
            }
            yield return WaitSecond.Get(second);
        }
        ResetUVPos();
        SetUVRect();
    }
}
