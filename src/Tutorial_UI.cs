/*
 * Drives an on-screen tutorial overlay: a dimming mask canvas with cut-out "hole" images, a
 * dialogue holder, a bouncing arrow, a tap area and a skip popup. A tutorial step first runs one
 * of the Find coroutines to wait for a scene object. It then calls a SetPosition method, which
 * snaps a hole onto that object through TargetPositionSetting. After a 0.2 second unscaled delay,
 * a callback places the touch area, border and arrow relative to the re-centred hole. findObj and
 * findArrowObj carry the located targets between these calls, so the coroutine must finish before
 * the matching SetPosition method runs.
 */
using GameLib;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class Tutorial_UI : MonoBehaviour
{
    public enum Hole
    {
        CIRCLE,
        RECT,
        HEXAGON
    }

    private static readonly float ARROW_HEIGHT = 135f;
    
    public Camera tutoCam;
    public Canvas dicCanvas;
    public Canvas maskCanvas;
    public Canvas skipCanvas;
    public GameObject prevent;
    public InGamePause_UI skipPopupUI;
    public Button btSkip;
    public Button touchArea;
    public Image[] hole;
    public Image[] border;
    public Image holder;
    public RectTransform arrow;
    public RectTransform touchableICO;
    public RectTransform touchedEff;
    public Sprite[] sprHole;
    public Sprite[] sprBorder;
    public Text txt;

    /// <summary>
    /// Selects which of the three canvases SetCamRender and IsCamScreen act on; any value not
    /// matched there falls back to dicCanvas.
    /// </summary>
    public enum CanvasName
    {
        DIC,
        MASK,
        SKIP
    }


    /// <summary>
    /// Shared target written by FindObj and FindSpriteNameObj and read by SetPositionHole1,
    /// SetPositionHole1NTouch and SetPoistionHoleWithArrow, which dereference it without a null
    /// check.
    /// </summary>
    private GameObject findObj;
    public GameObject TargetObj => findObj;
    private GameObject findArrowObj;
    /// <summary>
    /// Holds the skip button's first-seen position so that each OnEnable shifts from that base
    /// instead of from the last shifted value.
    /// </summary>
    private Vector2? btSkipBasePos;


    /// <summary>
    /// Resets the overlay to its starting state each time it is enabled: mask shown, dialogue
    /// canvas and holes hidden, input blocker shown but almost invisible, borders and skip canvas
    /// hidden.
    /// </summary>
    protected void OnEnable()
    {
        tutoCam.clearFlags = CameraClearFlags.Depth;

        SetActivateMaskCanvas(true);
        SetActiveExceptMaskCanvas(false);
        SetActivePrevent(true);
        HideBorder();
        skipCanvas.gameObject.SetActive(false);

        SetPreventTransperants(true);

        // On that device class, the skip button moves left by half the width returned by
        // GetIPhoneHideWidth(true), always measured from the cached base, so repeated enables do
        // not add up.
        if (GameUtil.IsIPhoneX)
        {
            var _rt = btSkip.GetComponent<RectTransform>();
            if (!btSkipBasePos.HasValue)
                btSkipBasePos = _rt.anchoredPosition;
            _rt.anchoredPosition = new Vector2(btSkipBasePos.Value.x - GameUtil.GetIPhoneHideWidth(true) / 2, btSkipBasePos.Value.y);
        }
    }

    /// <summary>
    /// Each call adds another listener without removing earlier ones, so CleanTouchEvt must run
    /// between steps or older callbacks fire too. The first click turns interactable off, so one
    /// tap runs the callbacks once until the next SetListenner call re-enables it.
    /// </summary>
    public void SetListenner(System.Action pCallback)
    {
        touchArea.interactable = true;
        touchArea.onClick.AddListener(delegate
        {
            touchArea.interactable = false;
            pCallback();
        });
    }

    /// <summary>
    /// With pA1 true, the skip canvas is switched to overlay and shown while the mask is hidden;
    /// the popup and skip button stay hidden inside it. pA1 also picks the blocker tint: true
    /// leaves it nearly invisible, false dims the screen.
    /// </summary>
    public void BaseActivate(bool pA1 = false)
    {
        if (pA1)
        {
            SetCamRender(true, CanvasName.SKIP);
            SetActivateMaskCanvas(false);

            skipCanvas.gameObject.SetActive(true);
            skipPopupUI.gameObject.SetActive(false);
            btSkip.gameObject.SetActive(false);
        }

        SetPreventTransperants(pA1);
    }

    /// <summary>
    /// Wires the skip button to open the popup and routes the popup's exit and two continue events
    /// to the optional callbacks; a null callback makes that event do nothing here.
    /// </summary>
    public void SetBtSkipListener(System.Action pExitCallback, System.Action pContinueReadyCallback = null, System.Action pContinueEndCallback = null, System.Action pSkipCallback = null)
    {
        skipPopupUI.SetContinueListener(() =>
        {
            if (pContinueEndCallback != null)
            {
                pContinueEndCallback();
            }
        });

        // Clears earlier handlers first, so calling this again per step replaces the skip action
        // instead of stacking it.
        btSkip.onClick.RemoveAllListeners();
        btSkip.onClick.AddListener(() =>
        {
            skipPopupUI.gameObject.SetActive(true);

            if (pSkipCallback != null)
            {
                pSkipCallback();
            }
        });

        skipPopupUI.SetExitListenner(() =>
        {
            if (pExitCallback != null)
            {
                pExitCallback();
            }
        });
        skipPopupUI.SetContinueFirstListener(() =>
        {
            if (pContinueReadyCallback != null)
            {
                pContinueReadyCallback();
            }
        });
    }

    public void HideBorder()
    {
        for (var i = 0; i < border.Length; i++)
        {
            border[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// pIsScreen true gives ScreenSpaceOverlay and false gives ScreenSpaceCamera; IsCamScreen reads
    /// the same mapping back.
    /// </summary>
    public void SetCamRender(bool pIsScreen, CanvasName pCanvasName = CanvasName.DIC)
    {
        var _canvas = pCanvasName switch
        {
            CanvasName.SKIP => skipCanvas,
            CanvasName.MASK => maskCanvas,
            _ => dicCanvas,
        };
        _canvas.renderMode = !pIsScreen ? RenderMode.ScreenSpaceCamera : RenderMode.ScreenSpaceOverlay;
    }

    public bool IsCamScreen(CanvasName pCanvasName = CanvasName.DIC)
    {
        var _canvas = pCanvasName switch
        {
            CanvasName.SKIP => skipCanvas,
            CanvasName.MASK => maskCanvas,
            _ => dicCanvas,
        };
        return (_canvas.renderMode == RenderMode.ScreenSpaceOverlay);
    }

    /// <summary>
    /// Unlike SetActiveExceptMaskCanvas, this leaves the hole images' own active state unchanged
    /// and does not touch the skip canvas.
    /// </summary>
    public void SetActivateCanvasALL(bool pActivate)
    {
        maskCanvas.gameObject.SetActive(pActivate);
        dicCanvas.gameObject.SetActive(pActivate);
    }

    /// <summary>
    /// Deactivating also hides every hole, so the next step starts with no cut-outs until
    /// SetActivateHoleNTouchArea turns some back on.
    /// </summary>
    public void SetActiveExceptMaskCanvas(bool pActivate)
    {
        if (!pActivate)
        {
            SetInActiveHoles();
        }

        dicCanvas.gameObject.SetActive(pActivate);
    }

    public void SetActivateMaskCanvas(bool pActivate)
    {
        maskCanvas.gameObject.SetActive(pActivate);
    }

    void SetInActiveHoles()
    {
        for (int _i = 0; _i < hole.Length; _i++)
        {
            hole[_i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hiding returns before the text is touched. Showing sets the text and insets it inside the
    /// holder by 140 on the left, 10 on the bottom and right, and 110 on the top.
    /// </summary>
    public void SetActivateHolder(bool pActive, GameLib.TutorialParam.DialogueType pType, string pContext = "")
    {
        holder.gameObject.SetActive(pActive);

        if (pActive == false)
        {
            return;
        }

        txt.text = pContext;
        txt.rectTransform.offsetMax = new Vector2(-10f,-110f);
        txt.rectTransform.offsetMin = new Vector2(140f,10f);
    }

    public void SetActivatePoint(bool pActivate)
    {
        touchedEff.gameObject.SetActive(pActivate);
        touchableICO.gameObject.SetActive(pActivate);
    }

    /// <summary>
    /// The default arguments are zero vectors, so omitting pivot and anchors pins the holder to its
    /// parent's bottom-left corner. Only x and y scale are multiplied by ScreenFitScale; z is used
    /// as given.
    /// </summary>
    public void SetPositionHolder(Vector2 pAnchorPos, Vector2 pSize, Vector3 pScale, Vector2 pPivot = new Vector2(), Vector2 pAnchorMax = new Vector2(), Vector2 pAnchorMin = new Vector2())
    {
        holder.rectTransform.anchoredPosition = pAnchorPos;
        holder.rectTransform.sizeDelta = pSize;
        holder.rectTransform.pivot = pPivot;
        holder.rectTransform.anchorMax = pAnchorMax;
        holder.rectTransform.anchorMin = pAnchorMin;
        Vector3 _tmpScale = new Vector3(GameUtil.ScreenFitScale * pScale.x, GameUtil.ScreenFitScale * pScale.y, pScale.z);
        holder.rectTransform.localScale = _tmpScale;
    }

    /// <summary>
    /// Shows the tap area at the given size and position with a centred pivot; pRoate is read as
    /// Euler angles in degrees.
    /// </summary>
    public void SetPositionTouch(Vector2 pAnchorPos, Vector2 pSize, Vector3 pRoate = new Vector3())
    {
        touchArea.gameObject.SetActive(true);
        touchArea.GetComponent<RectTransform>().sizeDelta = pSize;
        touchArea.GetComponent<RectTransform>().anchoredPosition = pAnchorPos;

        touchArea.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
        touchArea.GetComponent<RectTransform>().localRotation = Quaternion.Euler(pRoate);
    }

    /// <summary>
    /// Picks hole sprites by index: sprHole[0] is used for circles, [1] for rectangles and [2] for
    /// the hexagon. Two-part types fill hole[0] and hole[1] in the order of their name. Holes
    /// already active stay active, and unmatched values change nothing.
    /// </summary>
    public void SetActivateHoleNTouchArea(GameLib.TutorialParam.FocusType pFocusType)
    {
        switch (pFocusType)
        {
            case GameLib.TutorialParam.FocusType.RECT:
                hole[0].sprite = sprHole[1];
                hole[0].gameObject.SetActive(true);
                break;
            case GameLib.TutorialParam.FocusType.CIRCLE:
                hole[0].sprite = sprHole[0];
                hole[0].gameObject.SetActive(true);
                break;
            case GameLib.TutorialParam.FocusType.RECTNCIRCLE:
                hole[0].sprite = sprHole[1];
                hole[0].gameObject.SetActive(true);
                hole[1].sprite = sprHole[0];
                hole[1].gameObject.SetActive(true);
                break;
            case GameLib.TutorialParam.FocusType.CIRCLENRECT:
                hole[0].sprite = sprHole[0];
                hole[0].gameObject.SetActive(true);
                hole[1].sprite = sprHole[1];
                hole[1].gameObject.SetActive(true);
                break;
            case GameLib.TutorialParam.FocusType.RECTNRECT:
                hole[0].sprite = sprHole[1];
                hole[0].gameObject.SetActive(true);
                hole[1].sprite = sprHole[1];
                hole[1].gameObject.SetActive(true);
                break;
            case GameLib.TutorialParam.FocusType.CIRCLENCIRCLE:
                hole[0].sprite = sprHole[0];
                hole[0].gameObject.SetActive(true);
                hole[1].sprite = sprHole[0];
                hole[1].gameObject.SetActive(true);
                break;
            case GameLib.TutorialParam.FocusType.HEXAGON:
                hole[0].sprite = sprHole[2];
                hole[0].gameObject.SetActive(true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Polls GameObject.Find once per frame until the named object exists, then waits until it is
    /// active in the hierarchy. An empty or null name clears findObj and ends at once.
    /// </summary>
    public IEnumerator FindObj(string pName)
    {
        if (!string.IsNullOrEmpty(pName))
        {
            findObj = GameObject.Find(pName);

            while (findObj == null)
            {
                findObj = GameObject.Find(pName);
                yield return WaitSecond.EndOfFrame;
            }

            while (!findObj.activeInHierarchy)
            {
                yield return WaitSecond.EndOfFrame;
            }
        }
        else
        {
            findObj = null;
        }
    }


    /// <summary>
    /// First waits for the parent by name, then rescans the parent's child Images each frame until
    /// one has a sprite with exactly pSpriteName, taking the first match. findObj is null during
    /// the scan, so TargetObj reads null until a match is found.
    /// </summary>
    public IEnumerator FindSpriteNameObj(string pParent, string pSpriteName)
    {
        GameObject _parent;

        findObj = GameObject.Find(pParent);

        while (findObj == null)
        {
            findObj = GameObject.Find(pParent);
            yield return WaitSecond.EndOfFrame;
        }

        _parent = findObj;
        findObj = null;

        while (findObj == null)
        {
            if (_parent != null)
            {
                // GetComponentsInChildren without arguments skips inactive children, so a match
                // under a hidden branch is only found once that branch becomes active.
                Image[] _tmpImgs = _parent.GetComponentsInChildren<Image>();

                for (int _i = 0; _i < _tmpImgs.Length; _i++)
                {
                    if (_tmpImgs[_i].sprite != null && _tmpImgs[_i].sprite.name.Equals(pSpriteName))
                    {
                        findObj = _tmpImgs[_i].gameObject;
                        break;
                    }
                }
            }

            yield return WaitSecond.EndOfFrame;
        }

        while (!findObj.activeInHierarchy)
        {
            yield return WaitSecond.EndOfFrame;
        }
    }

    /// <summary>
    /// Fills findArrowObj, which only SetHole2WithArrow reads, so a second target can be tracked
    /// without overwriting findObj.
    /// </summary>
    public IEnumerator FindObjArrow(string pName)
    {
        if (!string.IsNullOrEmpty(pName))
        {
            findArrowObj = GameObject.Find(pName);

            // This branch polls once per frame until the object exists, then waits for it to
            // become active.
            while (findArrowObj == null)
            {
                findArrowObj = GameObject.Find(pName);
                yield return WaitSecond.EndOfFrame;
            }

            while (!findArrowObj.activeInHierarchy)
            {
                yield return WaitSecond.EndOfFrame;
            }
        }
        else
        {
            // The empty-name branch clears findArrowObj.
            findArrowObj = null;
        }
    }

    /// <summary>
    /// Sizes and rotates hole[0] like the target. The optional border is placed only in the
    /// callback, after TargetPositionSetting has re-centred the hole.
    /// </summary>
    public void SetPositionHole1(bool pInCludeBorder = false)
    {
        var _targetRT = findObj.GetComponent<RectTransform>();
        var _holeRT = hole[0].rectTransform;
        var _borderRT = border[0].rectTransform;

        _holeRT.sizeDelta = _targetRT.sizeDelta;
        _holeRT.localRotation = _targetRT.localRotation;

        TargetPositionSetting(_targetRT, maskCanvas.transform, _holeRT, delegate
        {
            if (pInCludeBorder)
            {
                border[0].gameObject.SetActive(true);
                Vector2 _tmpSizeDelta = _holeRT.sizeDelta;
                // Adding 30 to each dimension leaves a 15-unit rim on every side, since the border
                // is centred on the hole.
                _tmpSizeDelta.x += 30.0f;
                _tmpSizeDelta.y += 30.0f;

                _borderRT.sizeDelta = _tmpSizeDelta;
                _borderRT.anchoredPosition = _holeRT.anchoredPosition;
                _borderRT.pivot = _holeRT.pivot;
                _borderRT.position = _holeRT.position;
                _borderRT.localRotation = _holeRT.localRotation;
                _borderRT.localPosition = _holeRT.localPosition;
            }
        });
    }

    /// <summary>
    /// The touch area takes the target's size and rotation now, and takes the hole's final position
    /// and pivot once the hole is re-centred. This makes the tappable region match the cut-out.
    /// </summary>
    public void SetPositionHole1NTouch(bool pInCludeBorder = false)
    {
        var _targetRT = findObj.GetComponent<RectTransform>();
        var _holeRT = hole[0].rectTransform;
        var _touchRT = touchArea.GetComponent<RectTransform>();
        var _borderRT = border[0].rectTransform;

        _holeRT.sizeDelta = _targetRT.sizeDelta;
        _touchRT.sizeDelta = _targetRT.sizeDelta;
        _holeRT.localRotation = _touchRT.localRotation = _targetRT.localRotation;

        TargetPositionSetting(_targetRT, maskCanvas.transform, _holeRT, delegate
        {
            _touchRT.localPosition = _holeRT.localPosition;

            if (pInCludeBorder)
            {
                // SetBorder runs before the touch area's pivot is updated two lines below, so the
                // border copies the touch area's earlier pivot.
                SetBorder(_borderRT, _touchRT, _holeRT, TutorialSupport.ArrowType.HOLE1_ARROW);
            }

            _touchRT.pivot = _holeRT.pivot;
        });
    }

    /// <summary>
    /// With HOLE1_ARROW, hole and touch area copy the target's size and rotation and border[0] is
    /// used. With any other type, the hole takes border[2]'s current size and rotation is left
    /// unchanged.
    /// </summary>
    public void SetPoistionHoleWithArrow(bool pDown, bool pInCludeBorder = false, float pInterPolateArrowX = 0.0f, float pInterPolateBorderX = 0.0f, float PinterPolateArrowY = 0.0f, float pInterPolateBoarderY = 0.0f, TutorialSupport.ArrowType pHole1 = TutorialSupport.ArrowType.HOLE1_ARROW)
    {
        var _targetRT = findObj.GetComponent<RectTransform>();
        var _holeRT = hole[0].rectTransform;
        var _touchRT = touchArea.GetComponent<RectTransform>();
        RectTransform _borderRT;

        if (pHole1 == TutorialSupport.ArrowType.HOLE1_ARROW)
        {
            _borderRT = border[0].rectTransform;
            _holeRT.sizeDelta = _targetRT.sizeDelta;
            _touchRT.sizeDelta = _targetRT.sizeDelta;
            _holeRT.localRotation = _touchRT.localRotation = _targetRT.localRotation;
        }
        else
        {
            _borderRT = border[2].rectTransform;
            _touchRT.sizeDelta = _targetRT.sizeDelta;
            _holeRT.sizeDelta = _borderRT.sizeDelta;
        }

        TargetPositionSetting(_targetRT, maskCanvas.transform, _holeRT, delegate
        {
            _touchRT.pivot = _holeRT.pivot;
            _touchRT.localPosition = _holeRT.localPosition;
            touchArea.gameObject.SetActive(true);

            if (pInCludeBorder)
            {
                SetBorder(_borderRT, _touchRT, _holeRT, pHole1);
            }

            arrow.pivot = _holeRT.pivot;

            // The arrow starts ARROW_HEIGHT plus PinterPolateArrowY above the hole's anchored
            // position. For a hole at y = 200 with no offset, it starts at 335 and bounces to 415.
            Vector2 _tmpArrowAnchorPos = new Vector2(_holeRT.anchoredPosition.x, _holeRT.anchoredPosition.y + ARROW_HEIGHT + PinterPolateArrowY);
            Vector2 _arrowEndPos = new Vector2(_tmpArrowAnchorPos.x, _tmpArrowAnchorPos.y + 80.0f);

            // Cancelling first keeps an earlier ping-pong tween from fighting the new one over the
            // arrow's position.
            LeanTween.cancel(arrow.gameObject);
            arrow.anchoredPosition = _tmpArrowAnchorPos;
            // pDown true keeps the default orientation; false rotates 180 degrees about both y and
            // z.
            arrow.localRotation = Quaternion.Euler(!pDown ? new Vector3(0, 180, 180) : Vector3.zero);
            arrow.gameObject.SetActive(true);
            // setIgnoreTimeScale(true) keeps the bounce running while game time is paused or
            // slowed.
            LeanTween.move(arrow, _arrowEndPos, 0.3f).setLoopType(LeanTweenType.pingPong).setIgnoreTimeScale(true);
        });
    }

    /// <summary>
    /// Same arrow placement as SetPoistionHoleWithArrow, but it aligns hole[1] to findArrowObj,
    /// always uses a 135 offset and does not move the touch area or a border.
    /// </summary>
    public void SetHole2WithArrow(bool pDown)
    {
        var _targetRT = findArrowObj.GetComponent<RectTransform>();
        var _holeRT = hole[1].rectTransform;

        _holeRT.sizeDelta = _targetRT.sizeDelta;
        _holeRT.localRotation = _targetRT.localRotation;
        TargetPositionSetting(_targetRT, maskCanvas.transform, _holeRT, delegate
        {
            Vector2 _tmpArrowAnchorPos = new Vector2(_holeRT.anchoredPosition.x, _holeRT.anchoredPosition.y + 135f);
            Vector2 _arrowEndPos = new Vector2(_tmpArrowAnchorPos.x, _tmpArrowAnchorPos.y + 80.0f);

            LeanTween.cancel(arrow.gameObject);
            arrow.anchoredPosition = _tmpArrowAnchorPos;
            arrow.pivot = _holeRT.pivot;
            arrow.localRotation = Quaternion.Euler(!pDown ? new Vector3(0, 180, 180) : Vector3.zero);
            arrow.gameObject.SetActive(true);
            LeanTween.move(arrow, _arrowEndPos, 0.3f).setLoopType(LeanTweenType.pingPong).setIgnoreTimeScale(true);
        });
    }

    /// <summary>
    /// Aligns pChangeTarget with pBaseTarget in two stages. First it parents the image to the
    /// target with zero local position, so it sits on the target's pivot point. After 0.2 unscaled
    /// seconds it reparents under pBaseParent, keeping the world position, and sets the scale. It
    /// then converts the position so the pivot can be (0.5, 0.5). Callers must do any placement
    /// that depends on the result inside pNextCallback, because the values are not final when this
    /// method returns.
    /// </summary>
    public void TargetPositionSetting(RectTransform pBaseTarget, Transform pBaseParent, RectTransform pChangeTarget, System.Action pNextCallback = null)
    {
        // The image is hidden while it sits under the target at scale one and shown again only
        // after the final placement, so the in-between state never renders.
        if (pChangeTarget.GetComponent<Image>())
        {
            pChangeTarget.GetComponent<Image>().enabled = false;
        }

        RectTransform _changeTarget = pChangeTarget;
        Transform _baseParent = pBaseParent;
        // Captured before reparenting so the delayed callback restores the screen-fit scale while
        // keeping the original z.
        Vector3 _changeTarget_BaseScale = new Vector3(GameUtil.ScreenFitScale, GameUtil.ScreenFitScale, _changeTarget.localScale.z);
        Image _changeTargetImage = _changeTarget.GetComponent<Image>();
        System.Action _nextCallback = pNextCallback;

        _changeTarget.SetParent(pBaseTarget);
        _changeTarget.localScale = Vector3.one;
        _changeTarget.anchoredPosition = pBaseTarget.anchoredPosition;
        _changeTarget.pivot = pBaseTarget.pivot;
        _changeTarget.localPosition = Vector3.zero;

        LeanTween.delayedCall(0.2f, delegate
        {
            _changeTarget.SetParent(_baseParent);
            _changeTarget.localScale = _changeTarget_BaseScale;
            Vector3 _tmp = _changeTarget.localPosition;

            Vector3 _tmpPosition = new Vector3(_tmp.x, _tmp.y, 0);

            if (_changeTarget.pivot.x != 0.5f)
            {
                // With a non-centred pivot the parent-relative position marks an edge or corner,
                // so it is shifted to the centre before the pivot is forced to (0.5, 0.5). For a
                // pivot of 0 and a width of 200 at scale 1, x moves right by 100. Any other
                // non-centred pivot multiplies the scaled size by (0.5 - pivot), so a
                // pivot of 1 with the same width moves x left by 100.
                _tmpPosition.x = _tmpPosition.x + (0.5f - _changeTarget.pivot.x) * (_changeTarget.sizeDelta.x * _changeTarget.localScale.x);
            }

            if (_changeTarget.pivot.y != 0.5f)
            {
                // Same centre correction as for x, applied to height: a pivot y of 1 with height
                // 100 at scale 1 moves y down by 50.
                _tmpPosition.y = _tmpPosition.y + (0.5f - _changeTarget.pivot.y) * (_changeTarget.sizeDelta.y * _changeTarget.localScale.y);
            }

            _changeTarget.pivot = new Vector2(0.5f, 0.5f);
            _changeTarget.localPosition = _tmpPosition;

            if (_changeTargetImage)
                _changeTargetImage.enabled = true;

            if (_nextCallback != null)
                _nextCallback();
        }).setIgnoreTimeScale(true);
    }

    /// <summary>
    /// Shows the border on the hole's local position with the touch area's pivot. Only with
    /// HOLE1_ARROW does it also grow to the touch size plus 30 and copy the rotation; otherwise it
    /// keeps its own size and rotation.
    /// </summary>
    public void SetBorder(RectTransform borderRT, RectTransform touchRT, RectTransform holeRT, TutorialSupport.ArrowType pHole1)
    {
        borderRT.gameObject.SetActive(true);
        Vector2 _tmpSizeDelta = touchRT.sizeDelta;
        _tmpSizeDelta.x += 30.0f;
        _tmpSizeDelta.y += 30.0f;

        if (pHole1 == TutorialSupport.ArrowType.HOLE1_ARROW)
        {
            borderRT.sizeDelta = _tmpSizeDelta;
            borderRT.localRotation = touchRT.localRotation;
        }
        borderRT.pivot = touchRT.pivot;
        borderRT.localPosition = holeRT.localPosition;
    }

    /// <summary>
    /// Changes the colour on the blocker image's material rather than on the image component. True
    /// gives an almost invisible black that still covers the screen, and false gives a clearly
    /// visible dark dim.
    /// </summary>
    public void SetPreventTransperants(bool pTrans)
    {
        prevent.GetComponent<Image>().material.color = (pTrans) ? new Color(0.0f, 0.0f, 0.0f, 0.003921569f) : new Color(0.0f, 0.0f, 0.0f, 0.5882353f);
    }

    public void StopPositionHole1()
    {
        StopCoroutine("SetPositionHole1");
    }

    public void StopPositionHole1WithArrow()
    {
        StopCoroutine("SetPoistionHole1WithArrow");
    }
    public void StopPositionHole1NTouch()
    {
        StopCoroutine("SetPositionHole1NTouch");
    }
    public void StopHole2WithArrow()
    {
        StopCoroutine("SetHole2WithArrow");
    }

    /// <summary>
    /// Removes every listener added through SetListenner; interactable is left as it is.
    /// </summary>
    public void CleanTouchEvt()
    {
        touchArea.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// The tween is cancelled before hiding so it cannot keep moving the arrow after the next
    /// placement.
    /// </summary>
    public void SetHideArrow()
    {
        LeanTween.cancel(arrow.gameObject);
        arrow.gameObject.SetActive(false);
    }

    /// <summary>
    /// The activeSelf check skips SetActive when the state would not change.
    /// </summary>
    public void SetActivePrevent(bool pActive)
    {
        if (prevent.gameObject.activeSelf != pActive)
            prevent.gameObject.SetActive(pActive);
    }

    
}
