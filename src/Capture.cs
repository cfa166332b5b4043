/*
 * Captures a screen region given by a RectTransform into PNG or JPG bytes, spread over several
 * end-of-frame waits. Shot pins the rect's anchors and pivot to the bottom-left so its
 * anchoredPosition and sizeDelta can serve as the read rectangle's origin and size. It then starts
 * Process and, if isNeedTick is set, Tick, which calls the progress callback every frame until
 * Process sets isComplete. Process reads the pixels, encodes them, optionally shows them on the
 * preview image, passes the bytes to the callback and optionally writes them to a timestamped
 * file.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

using System;
using System.IO;
using System.Collections.Generic;

public class Capture : UIBehaviour
{
    public enum Format
    {
        png, jpg
    }

    public delegate void OnCompleteCaptureBytes(byte[] captureStream);
    public delegate void OnProgressTick();

    public int jpegQuaility = 75;
    public      bool    isSaveFile      = false;
    public      bool    isNeedTick      = false;

    public      Image           preview         = null;
    public      RectTransform   captureRect     = null;
    public      Format          svaeFormat      = Format.png;

    OnCompleteCaptureBytes  onResultBytes;
    OnProgressTick          onProgressTick;

    bool                    isComplete      = false;
    Sprite                  lastSprite      = null;

    public void Shot(OnCompleteCaptureBytes _onResultBytes = null, OnProgressTick _onTick = null)
    {
        if (captureRect == null)
            return;

        captureRect.anchorMin = Vector2.zero;
        captureRect.anchorMax = Vector2.zero;
        captureRect.pivot = Vector2.zero;

        onResultBytes = _onResultBytes;
        onProgressTick = _onTick;
        isComplete = false;
        if (isNeedTick)
            StartCoroutine(Tick());
        StartCoroutine(Process());

    }

    IEnumerator Process()
    {
        int width = (int)captureRect.sizeDelta.x;
        int height = (int)captureRect.sizeDelta.y;

        int rectX = (int)captureRect.anchoredPosition.x;
        int rectY = (int)captureRect.anchoredPosition.y;

        Texture2D captureTex = new Texture2D(width, height, TextureFormat.RGB24, true);

        // ReadPixels has to run after the frame has finished rendering, so the read waits for end
        // of frame.
        yield return new WaitForEndOfFrame();

        captureTex.ReadPixels(new Rect(rectX , rectY, width, height), 0, 0, true);
        yield return new WaitForEndOfFrame();

        captureTex.Apply();
        byte[] captureStream = (svaeFormat == Format.png) ? captureTex.EncodeToPNG() : captureTex.EncodeToJPG(jpegQuaility);
        Destroy(captureTex);
        // The encoded bytes are decoded into a second texture, so the preview shows the result as
        // encoded, including any JPG loss.
        Texture2D captureSpriteTex = new Texture2D(width, height, TextureFormat.RGB24, true);
        captureSpriteTex.LoadImage(captureStream);
        captureSpriteTex.Apply();

        yield return new WaitForEndOfFrame();

        if (preview != null)
        {
            Sprite result = Sprite.Create(captureSpriteTex, new Rect(0, 0, width, height), Vector2.zero);
            // The previous preview sprite and its texture are destroyed when replaced, so repeated
            // shots keep only one alive.
            if (lastSprite != null)
            {
                Destroy(lastSprite.texture);
                Destroy(lastSprite);
            }
            lastSprite = result;
            preview.sprite = result;
        }
        else
            Destroy(captureSpriteTex);
        yield return new WaitForEndOfFrame();

        if(onResultBytes != null)
            onResultBytes(captureStream);

        if (isSaveFile)
        {
            File.WriteAllBytes(getCaptureName(), captureStream);
        }
        
        isComplete = true;
    }

    IEnumerator Tick()
    {
        while (true)
        {
            if (isComplete)
            {
                yield break;
            }

            if (onProgressTick != null)
                onProgressTick();

            yield return null;
        }
    }

    string getCaptureName()
    {
        string dir = Application.persistentDataPath + "/ScreenShot";
        if (!Directory.Exists(dir))
            Directory.CreateDirectory(dir);

        // Names have one-second resolution, so two shots in the same second with the same format
        // write to the same path.
        string timeStamp = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
        string name = string.Format("{0}/capture_{1}.{2}", dir, timeStamp, svaeFormat.ToString());
        return name;
    }
}
