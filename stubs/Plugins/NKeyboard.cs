// Stand-in for the native on-screen keyboard plugin. The host is the one who types: NKeyboard.Feed(text) enters the
// text and presses "done" on the open keyboard (or on the next one to open). The keyboard cuts the text to its
// maximum length, reports it as changed and as the result, and closes itself when opened with auto-hide. It covers
// no part of the screen, so the layer height it reports is 0. The hide and layer callbacks are the game's own
// delegate types (declared in NInputFieldCtrl), taken as any delegate of shape () and (int). Answers come one frame later, as from the device.
using System;
using System.Collections.Generic;
using UnityEngine;

public class NKeyboard : MonoBehaviour
{
    public enum KeyBoardIputType
    {
        ALPHA_ALL,
    }

    public delegate void OnCallbackTextResult(string pMsg);

    private static readonly Queue<string> typed = new Queue<string>();
    private static NKeyboard open;

    /// <summary>Host: types text and presses done.</summary>
    public static void Feed(string text)
    {
        typed.Enqueue(text ?? string.Empty);
        if (open != null)
            open.DeliverTyped();
    }

    /// <summary>Host: whether a keyboard is open and waiting for text.</summary>
    public static bool IsOpen
    {
        get { return open != null && open.isShown; }
    }

    private string receiver;
    private bool isReady;
    private bool isShown;
    private bool autoHide;
    private int maxLen;
    private string text = string.Empty;

    private OnCallbackTextResult onResult;
    private OnCallbackTextResult onChanged;
    private Delegate onHide;
    private Delegate onLayer;

    public bool IsReady
    {
        get { return isReady; }
    }

    public void Init(string pReceiver)
    {
        receiver = pReceiver;
        isReady = true;
    }

    public void Show(bool pAutoHide, KeyBoardIputType[] pInputTypes, int pMaxLen, string pHint, string pText)
    {
        isShown = true;
        open = this;
        autoHide = pAutoHide;
        maxLen = pMaxLen;
        text = pText ?? string.Empty;

        NativeDevice.Later(this, () =>
        {
            if (isShown && onLayer != null)
                onLayer.DynamicInvoke(0);
        });

        if (typed.Count > 0)
            DeliverTyped();
    }

    public void Hide()
    {
        if (!isShown)
            return;
        isShown = false;
        if (open == this)
            open = null;
        NativeDevice.Later(this, () =>
        {
            if (onHide != null)
                onHide.DynamicInvoke();
        });
    }

    public void SetResultListenner(OnCallbackTextResult pCallback)
    {
        onResult = pCallback;
    }

    public void SetChangedListenner(OnCallbackTextResult pCallback)
    {
        onChanged = pCallback;
    }

    public void SetHideListenner<T>(T pCallback) where T : Delegate
    {
        onHide = pCallback;
    }

    public void SetChangedKeyboardLayerListenner<T>(T pCallback) where T : Delegate
    {
        onLayer = pCallback;
    }

    private void DeliverTyped()
    {
        NativeDevice.Later(this, () =>
        {
            if (!isShown || typed.Count == 0)
                return;
            string t = typed.Dequeue();
            if (maxLen > 0 && t.Length > maxLen)
                t = t.Substring(0, maxLen);
            text = t;
            if (onChanged != null)
                onChanged(t);
            if (onResult != null)
                onResult(t);
            if (autoHide)
                Hide();
        });
    }
}
