/*
 * Turns a UI Button into one that grows to upSize when pressed and shrinks back to normal scale
 * when released, using LeanTween. The base Button handlers for press, release, exit and click run
 * only when their tween finishes, so Button events arrive after the animation. A click scales up,
 * then scales back, then fires onClick and tells the assigned ButtonGroup, which calls
 * SetActiveObject to switch the selected look.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class ButtonFx : Button
{
    public float upDuration;

    public float backDuration;

    /// <summary>
    /// Set from the start of a click until its scale-up finishes, and checked by OnPointerExit.
    /// </summary>
    bool bClickFlag;

    public Vector3 upSize;

    public ButtonGroup buttonGroup;

    public GameObject[] activeObjects;
    public GameObject[] deactiveObjects;
    public Image btnImage;

    public Sprite activeBtnImg;
    public Sprite deactiveBtnImg;

    public override void OnPointerDown(PointerEventData eventData)
    {
        if (!IsInteractable())
            return;

        // The base press runs only after upDuration, so the Button's pressed state starts later by
        // that much.
        OnSizeUp(()=>base.OnPointerDown(eventData));
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        if (!IsInteractable())
            return;

        OnSizeBack(()=> base.OnPointerUp(eventData));
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (!IsInteractable())
            return;

        // While a click's scale-up is running, exit does not start a competing scale-back, because
        // the click callback scales back itself.
        if(bClickFlag)
            base.OnPointerExit(eventData);
        else
            OnSizeBack(()=>base.OnPointerExit(eventData));
    }

    public override void OnSubmit(BaseEventData eventData)
    {
        if (!IsInteractable())
            return;

        base.OnSubmit(eventData);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (!IsInteractable())
            return;

        bClickFlag = true;
        // With upDuration 0.1, onClick fires 0.1 seconds after the click, and the scale-back
        // starts at that same moment and runs alongside it.
        OnSizeUp(() => {
            OnSizeBack();
            bClickFlag = false;
            base.OnPointerClick(eventData);
            if (buttonGroup != null)
                buttonGroup.PressButtonEvent(this);
        });
    }

    void OnSizeUp(System.Action pCallback = null)
    {
        // setIgnoreTimeScale(true) keeps the tween running when Time.timeScale is 0.
        LeanTween.scale(gameObject, upSize, upDuration)
            .setEase(LeanTweenType.easeInOutSine)
            .setIgnoreTimeScale(true)
            .setOnComplete(() => { if (pCallback != null) pCallback(); });
    }

    void OnSizeBack(System.Action pCallback = null)
    {
        LeanTween.scale(gameObject, Vector3.one, backDuration)
            .setEase(LeanTweenType.easeInOutSine)
            .setIgnoreTimeScale(true)
            .setOnComplete(() => { if (pCallback != null) pCallback(); });
    }

    public void SetActiveObject(bool pActive)
    {
        activeObjects.ArrayEvent(go => go.SetActive(pActive));
        deactiveObjects.ArrayEvent(go => go.SetActive(!pActive));

        // The sprite is swapped only when all three references are assigned.
        if (btnImage != null && activeBtnImg != null && deactiveBtnImg != null)
            btnImage.sprite = pActive ? activeBtnImg : deactiveBtnImg;
    }
}
