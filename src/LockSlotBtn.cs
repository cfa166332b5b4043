/*
 * Drives one lock-slot button. SetAction hides the mark and timer bar, then wires the click to
 * SetChange only for the master. SetTimer shows or hides the mark and starts OnTimer, which fills
 * the slider over limitTime seconds and then hides it. While that bar is visible, clicks on a
 * marked slot are ignored, so a slot can't be reopened mid-countdown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GameLib;

public class LockSlotBtn : UIBehaviour {

    public Button btn;
    public RectTransform mark;

    public Slider timer;
    public float limitTime = 5.0f;

    OnLockSlot onCallback;

    int slotIdx;

    public void ClearEvt ()
    {
        btn.onClick.RemoveAllListeners ();
    }

    public void SetListenner (OnLockSlot pCallback)
    {
        onCallback = pCallback;
    }

    public void SetAction (bool isMaser, int pSlotIdx)
    {
        slotIdx = pSlotIdx;

        mark.gameObject.SetActive (false);
        timer.gameObject.SetActive (false);

        if (!isMaser)
        {
            return;
        }

        // UnityEvent listeners stack, so calling SetAction again without ClearEvt first makes one
        // click fire SetChange more than once.
        btn.onClick.AddListener (() => SetChange ());
    }

    #region Stack Level 2
    void OnDisable ()
    {
        // Stopping by string name only matches coroutines started by the same name, as SetTimer
        // does.
        StopCoroutine ("OnTimer");
    }

    public void SetTimer (bool isLock)
    {
        mark.gameObject.SetActive (isLock);
        // A coroutine can't start on an inactive object, so in that case only the mark is updated.
        if (!gameObject.activeSelf)
        {
            return;
        }
        StartCoroutine ("OnTimer");
    }

    System.Collections.IEnumerator OnTimer ()
    {
        timer.value = 0.0f;
        timer.gameObject.SetActive (true);

        float capture = 0;

        // Each pass waits one frame and adds that frame's deltaTime, so the bar fills over limitTime.
        while (capture <= limitTime)
        {
            capture += Time.deltaTime;
            timer.value = capture / limitTime;

            yield return null;
        }
        timer.gameObject.SetActive (false);
    }
    #endregion

    // Messages
    void SetChange () {
        // An unmarked slot asks to lock (callback gets 1); a marked slot asks to open (callback
        // gets 0) only after its timer bar has gone.
        if (!mark.gameObject.activeSelf) {
            RequestCommand (false);
        }
        else {
            if (!timer.gameObject.activeSelf) {
                RequestCommand (true);
            }
        }
    }

    // Functions
    void RequestCommand (bool pNeedIsOpen) {
        if(onCallback != null) {
            onCallback (pNeedIsOpen ? 0 : 1, slotIdx);
        }
    }
    
    // Callback
    public delegate void OnLockSlot (int isLock, int pSlot);
}
