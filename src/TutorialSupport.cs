/*
 * Runs one tutorial step on top of the Tutorial_UI on the same GameObject, which TutoInit fetches
 * into uiCtrl. TutoPlay looks up the step for the current phase, locates its target object
 * according to the step's dialogue type, sets three display flags, lays out holder, pointer, hole
 * and arrow, and registers a click listener. When that listener fires, it may forward the click to
 * the target's Button, Toggle or DropdownControllable, then tears down what the step showed and
 * calls the caller's callback. The step list is cached per phase and rebuilt when the phase
 * changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameLib;
using UnityEngine;
using UnityEngine.UI;


public class TutorialSupport : MonoBehaviour
{
    public delegate void OnClickListener();


    public Tutorial_UI uiCtrl;

    /// <summary>
    /// These flags are set by TutoPlay from the step's type and read later by
    /// SetTutoActiveAndPosion and the click listener, so they always describe the most recently
    /// started step.
    /// </summary>
    private bool bDescPointer;
    private bool bDescHolderOn;
    private bool bButtonTouch;
    /// <summary>
    /// Steps of the current phase sorted by order; null until the first load.
    /// </summary>
    private List<TutorialParam> dialogues;

    /// <summary>
    /// TutoInit compares this with A1, and until a LoadTutoTable call sets it, it holds the enum's
    /// default value.
    /// </summary>
    private TutorialMgr.Phase phase;

	/// <summary>
	/// Mode passed to SetPoistionHoleWithArrow: a HEXAGON focus selects NOT_HOLE1_ARROW and any
	/// other focus selects HOLE1_ARROW.
	/// </summary>
	public enum ArrowType
    {
        NONE,
        HOLE1,
        HOLE1_ARROW,
        NOT_HOLE1_ARROW,
    }
    
    public void TutoInit()
    {
        uiCtrl = this.GetComponent<Tutorial_UI>();
        uiCtrl.BaseActivate(phase == TutorialMgr.Phase.A1);
    }



    /// <summary>
    /// idx is a position in the current phase's steps after sorting by order, so idx 0 is the step
    /// with the lowest order; the four components of arrowValue go unchanged into the four numeric
    /// arguments of SetPoistionHoleWithArrow.
    /// </summary>
    public IEnumerator TutoPlay(int idx, Vector2 holderSize, OnClickListener onClick = null, Vector4 arrowValue = default(Vector4), Vector2 holderAnchor = default(Vector2), Vector2 holderAnchorPos = default(Vector2), Vector3 holderScale = default(Vector3))
    {
        var param = GetParam(idx);
        yield return WaitSecond.EndOfFrame;


        // Set only in the '>' branches; the listener uses it for FOCUS_IN to pick which child
        // button to invoke.
        string objName = string.Empty;
        var directType = param.direct_type;
    
        switch (directType)
        {
            case GameLib.TutorialParam.DialogueType.TEXTNFOCUS1:
            case GameLib.TutorialParam.DialogueType.FOCUS:
            case GameLib.TutorialParam.DialogueType.TEXTNFOCUS_NO_TOUCH:
                {
                    yield return StartCoroutine(uiCtrl.FindObj(param.find_object));

                    if (param.direct_type == TutorialParam.DialogueType.TEXTNFOCUS_NO_TOUCH)
                        uiCtrl.SetPositionHole1(true);
                    else
                        uiCtrl.SetPoistionHoleWithArrow(param.arrow_type == TutorialParam.ArrowType.DOWN, param.focus_type != TutorialParam.FocusType.NONE, arrowValue.x, arrowValue.y, arrowValue.z, arrowValue.w, param.focus_type == GameLib.TutorialParam.FocusType.HEXAGON ? ArrowType.NOT_HOLE1_ARROW : ArrowType.HOLE1_ARROW);
                }
                break;
            case GameLib.TutorialParam.DialogueType.FOCUS_IN:
            case GameLib.TutorialParam.DialogueType.TEXTNFOCUS_ARROW:
                {
                    // find_object holds "parent>child", e.g. "Panel>OkButton" gives names[0]
                    // "Panel", which is searched, and names[1] "OkButton"; with no '>' nothing is
                    // searched and no hole is placed.
                    var names = param.find_object.Split('>');
                    if (names.Length >= 2)
                    {
                        yield return StartCoroutine(uiCtrl.FindObj(names[0]));
                        objName = names[1];

                        if(param.direct_type == TutorialParam.DialogueType.TEXTNFOCUS_ARROW)
                        {
                            // For the arrow type the parent and the child are placed by separate
                            // calls: SetPositionHole1NTouch after the parent search, then
                            // SetHole2WithArrow after FindObjArrow finds the child.
                            uiCtrl.SetPositionHole1NTouch(false);
                            yield return StartCoroutine(uiCtrl.FindObjArrow(objName));
                            uiCtrl.SetHole2WithArrow(true);
                        }
                        else
                        {
                            uiCtrl.SetPoistionHoleWithArrow(param.arrow_type == TutorialParam.ArrowType.DOWN, param.focus_type != TutorialParam.FocusType.NONE, arrowValue.x, arrowValue.y, arrowValue.z, arrowValue.w, param.focus_type == GameLib.TutorialParam.FocusType.HEXAGON ? ArrowType.NOT_HOLE1_ARROW : ArrowType.HOLE1_ARROW);
                        }
                    }
                }
                break;
            case GameLib.TutorialParam.DialogueType.TEXTNFOCUS_SPRITENAME:
                {
                    var names = param.find_object.Split('>');
                    if (names.Length >= 2)
                    {
                        // Both parts go to FindSpriteNameObj instead of being searched one after
                        // the other.
                        yield return StartCoroutine(uiCtrl.FindSpriteNameObj(names[0], names[1]));
                        uiCtrl.SetPoistionHoleWithArrow(param.arrow_type == TutorialParam.ArrowType.DOWN, param.focus_type != TutorialParam.FocusType.NONE, arrowValue.x, arrowValue.y, arrowValue.z, arrowValue.w, param.focus_type == GameLib.TutorialParam.FocusType.HEXAGON ? ArrowType.NOT_HOLE1_ARROW : ArrowType.HOLE1_ARROW);
                    }
                }
                break;
        }

        // TEXTNFOCUS2 matches no case above, so it shows the pointer without any object being
        // located.
        bDescPointer = (param.direct_type == GameLib.TutorialParam.DialogueType.TEXTNFOCUS1 || param.direct_type == GameLib.TutorialParam.DialogueType.TEXTNFOCUS2 || param.direct_type == GameLib.TutorialParam.DialogueType.TEXTNFOCUS_NO_TOUCH);
        bDescHolderOn = (bDescPointer || param.direct_type == GameLib.TutorialParam.DialogueType.TEXTNFOCUS_ARROW || param.direct_type == GameLib.TutorialParam.DialogueType.TEXTNFOCUS1 || param.direct_type == GameLib.TutorialParam.DialogueType.TEXTNFOCUS_SPRITENAME);
        // Worked cases: FOCUS gives pointer false, holder false, touch true; TEXTNFOCUS_ARROW
        // gives false, true, false, so a click there only closes the step without pressing the
        // target.
        bButtonTouch = !(bDescPointer || param.direct_type == GameLib.TutorialParam.DialogueType.TEXTNFOCUS_ARROW || param.direct_type == GameLib.TutorialParam.DialogueType.TUTO_STAND_BY);

        // The flags must be set before this call and before the listener is registered, because
        // both read them.
        SetTutoActiveAndPosion(param, holderSize, arrowValue, holderAnchor, holderAnchorPos, holderScale);

        OnUIClickListener(param, objName, onClick);

        // touchArea is switched off after setup for stand-by steps; OnCallbackClick can still
        // invoke its onClick from code.
        if (param.direct_type == GameLib.TutorialParam.DialogueType.TUTO_STAND_BY)
        {
            uiCtrl.touchArea.gameObject.SetActive(false);
        }


        yield return WaitSecond.EndOfFrame;
    }

    /// <summary>
    /// The closure keeps pParam, pButtonStr and onClick, but reads the bButtonTouch field at click
    /// time, so a TutoPlay started before the click changes whether the click is forwarded.
    /// </summary>
    private void OnUIClickListener(TutorialParam pParam, string pButtonStr, OnClickListener onClick)
    {
        uiCtrl.SetListenner(() =>
        {
            if (bButtonTouch)
            {
                // FOCUS_IN invokes every child button whose name equals pButtonStr, so same-named
                // buttons all fire; other types use the first component found in the order Button,
                // Toggle (set on), DropdownControllable (shown).
                if (pParam.direct_type == TutorialParam.DialogueType.FOCUS_IN)
                {
                    var Btns = uiCtrl.TargetObj.GetComponentsInChildren<Button>();
                    for (int i = 0; i < Btns.Length; ++i)
                    {
                        if (Btns[i].name.Equals(pButtonStr))
                        {
                            Btns[i].onClick.Invoke();
                        }
                    }
                }
                else
                {
                    var btn = uiCtrl.TargetObj.GetComponent<Button>();
                    if (btn != null)
                    {
                        btn.onClick.Invoke();
                    }
                    else
                    {
                        var toggle = uiCtrl.TargetObj.GetComponent<Toggle>();
                        if (toggle != null)
                        {
                            toggle.isOn = true;
                        }
                        else
                        {
                            var dropdownback = uiCtrl.TargetObj.GetComponent<DropdownControllable>();
                            if (dropdownback != null)
                            {
                                dropdownback.Show();
                            }
                        }
                    }
                }
            }


            // Teardown runs whether or not the click was forwarded, after the forwarded action and
            // before the caller's callback.
            SetTutoStopAndInActive(pParam);

            if (onClick != null)
                onClick();
        });
    }

    /// <summary>
    /// Lets code complete the current step as if the touch area had been clicked.
    /// </summary>
    public void OnCallbackClick()
    {
        uiCtrl.touchArea.onClick.Invoke();
    }

    private void SetTutoActiveAndPosion(TutorialParam param, Vector2 holderSize, Vector4 arrowValue = default(Vector4), Vector2 holderAnchor = default(Vector2), Vector2 holderAnchorPos = default(Vector2), Vector3 holderScale = default(Vector3))
    {
        uiCtrl.SetActivateCanvasALL(true);
        uiCtrl.CleanTouchEvt();
        uiCtrl.SetActivatePoint(bDescPointer);
        uiCtrl.SetActivateHolder(bDescHolderOn, param.direct_type, param.description);

        // A zero holderScale, which is the parameter's default, is treated as unset and becomes
        // (1,1,1); holderAnchor fills all three anchor arguments.
        if(bDescHolderOn)
            uiCtrl.SetPositionHolder(holderAnchorPos, holderSize, (holderScale == default(Vector3)) ? new Vector3(1f, 1f, 1f) : holderScale, holderAnchor, holderAnchor, holderAnchor);

        uiCtrl.SetActivateHoleNTouchArea(param.focus_type);
        if (bDescPointer)
        {
            uiCtrl.SetPositionTouch(new Vector2(0, 0), new Vector2(1280, 720));
        }
    }

    private void SetTutoStopAndInActive(TutorialParam param)
    {
        // Teardown follows the setup: TEXTNFOCUS_ARROW stops both holes, NO_TOUCH stops only hole
        // 1, and FOCUS, FOCUS_IN and SPRITENAME fall into the default branch.
        switch (param.direct_type)
        {
            case GameLib.TutorialParam.DialogueType.TEXTNFOCUS_ARROW:
                uiCtrl.StopPositionHole1NTouch();
                uiCtrl.StopHole2WithArrow();
                uiCtrl.SetHideArrow();
                uiCtrl.HideBorder();
                break;
            case GameLib.TutorialParam.DialogueType.TEXTNFOCUS_NO_TOUCH:
                uiCtrl.StopPositionHole1();
                uiCtrl.HideBorder();
                break;
            // A stand-by step creates no hole or arrow here, so there is nothing to stop.
            case GameLib.TutorialParam.DialogueType.TUTO_STAND_BY:
                break;
            case GameLib.TutorialParam.DialogueType.TEXTNFOCUS1:
            default:
                uiCtrl.StopPositionHole1WithArrow();
                uiCtrl.SetHideArrow();
                uiCtrl.HideBorder();
                break;
        }


        uiCtrl.SetActiveExceptMaskCanvas(false);
    }


    /// <summary>
    /// Calls LoadTutoTable each time, which returns early while the cache holds steps; an idx at or
    /// past the count yields null, and a negative idx makes the list indexer throw.
    /// </summary>
    private TutorialParam GetParam(int idx)
    {
        LoadTutoTable(phase);

        if (idx < dialogues.Count)
            return dialogues[idx];
        else
            return null;
    }
    
    /// <summary>
    /// A phase change clears the cache; a non-empty cache returns at once; otherwise rows whose
    /// phase equals the enum's int value are collected and sorted by order, e.g. orders 3, 1, 2
    /// become 1, 2, 3. A phase with no rows leaves the list empty, so every call scans the table
    /// again.
    /// </summary>
    public void LoadTutoTable(TutorialMgr.Phase targetPhase)
    {
        if (phase != targetPhase)
        {
            phase = targetPhase;

            if ( dialogues != null )
                dialogues.Clear();
        }

        if (dialogues != null && dialogues.Count > 0)
            return;

        if (dialogues == null)
            dialogues = new List<TutorialParam>();

        dialogues.Clear();

        for (int i = 0; i < NetTable.tutorialParam.Count; ++i)
        {
            var param = NetTable.tutorialParam[i];
            if (param.phase.Equals((int)phase))
                dialogues.Add(param);
        }

        // List.Sort is not stable, so steps with equal order may come out in either order.
        dialogues.Sort((org, chg) => { return org.order.CompareTo(chg.order); });
    }
    
}
