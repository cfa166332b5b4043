/*
 * Gathers in-game presentation helpers for one scene: coroutines that slide UI panels vertically
 * and blink highlight bars, LeanTween colour tweens for titles and the stage tint, music info
 * text, a small pool of throw balls eased toward a target, stage background loading and toggling,
 * and avatar walk tweens. `stageBackground` and `stageEmptyBackground` are shared state filled by
 * `SetBackgroundObj`, which has to run before `SHOW_FINISH_FX`, `ActiveFeverMode`,
 * `SetTurnBackground` or `ChangeStageColorsState` touch them. Likewise `InitFx` builds the ball
 * pool that `SetBall` reads. Toggle handlers persist choices in `GameConfiguration` and then apply
 * them through the same `Set*` methods used for the initial state.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class IngameHelper : MonoBehaviour
{
    GameLib.StageCameraController stageCamera;
    /// <summary>
    /// Lazily finds the stage camera controller and caches it; while none exists in the scene,
    /// every access repeats the scene-wide search.
    /// </summary>
    public GameLib.StageCameraController GetStageCam {
        get {
            if (stageCamera == null) {
                stageCamera = FindObjectOfType<GameLib.StageCameraController>();
            }
            return stageCamera;
        }
    }
    Camera _worldCam;
    public Camera WorldCam {
        get {
            // Reads the `stageCamera` field directly rather than `GetStageCam`, so this stays null
            // until `GetStageCam` has been accessed at least once and found a controller.
            if (_worldCam == null && stageCamera != null)
            {
                _worldCam = stageCamera.gameObject.GetComponent<Camera>();
            }

            return _worldCam;
        }
    }

	/// <summary>
	/// Raises every target's anchored y from 0 in `forUp` steps, one step per frame, while it stays
	/// below `forCnt`; with the defaults, y runs 0, 10, … 290 over 30 frames and never reaches 300.
	/// `forUp` must be positive or the loop never ends.
	/// </summary>
	public IEnumerator HideUI(RectTransform[] pTarget, float[] startX = null, float delay = 0f, int forCnt = 300, int forUp = 10)
    {
        yield return WaitSecond.Get(delay);
        for (int i = 0; i < forCnt; i+= forUp)
        {
            for (int j = 0; j < pTarget.Length; j++)
            {
                // X comes from `startX[j]` when the array is long enough; targets past its end, or
                // all targets when it is null, are pinned to x 0.
                pTarget[j].anchoredPosition = new Vector2(startX != null && startX.Length > j ? startX[j] : 0f, i);
            }
            yield return WaitSecond.EndOfFrame;
        }
    }
    
    public IEnumerator ShowUI(RectTransform[] pTarget, float[] startX = null, float delay = 0f, int forCnt = 200, int forDown = 10)
    {
        yield return WaitSecond.Get(delay);
        // Counts down to 0 inclusive, so the defaults give 21 frames from 200 to 0; the panel
        // lands exactly on 0 only when `forCnt` is a multiple of `forDown` (205 with step 10 stops
        // at 5).
        for (int i = forCnt; i >= 0; i -= forDown)
        {
            for (int j = 0; j < pTarget.Length; j++)
            {
                pTarget[j].anchoredPosition = new Vector2(startX != null && startX.Length > j ? startX[j] : 0f, i);
            }
            yield return WaitSecond.EndOfFrame;
        }
        // Yields one extra frame after the final position is set.
        yield return 0;
    }

    public void Ani_Title(Image[] pTweenTitle, bool pPlay)
    {
        if (pPlay)
        {
            for (int i = 0; i < pTweenTitle.Length; i++)
            {
                // Cancelling first keeps repeated calls from stacking several looping tweens on
                // the same object.
                LeanTween.cancel(pTweenTitle[i].gameObject);
                Color curColor = pTweenTitle[i].color;
                // Offsets the pair so they blink in opposite phase: index 0 starts at alpha 0.5
                // and ping-pongs to 1, index 1 starts at 1 and ping-pongs to 0.5. With a third
                // image the values leave the 0–1 range (start 1.5, target 0).
                curColor.a = 0.5f + 0.5f * i;
                pTweenTitle[i].color = curColor;
                LeanTween.color(pTweenTitle[i].GetComponent<RectTransform>(), new Color(1, 1, 1, 1f - 0.5f * i), 0.3f).setLoopType(LeanTweenType.pingPong);
            }
        }
        else
        {
            for (int i = 0; i < pTweenTitle.Length; i++)
            {
                if (LeanTween.isTweening(pTweenTitle[i].gameObject))
                {
                    LeanTween.cancel(pTweenTitle[i].gameObject);
                }
            }
        }
    }

    public void ShowMusicInfo(MusicStation pMusicstation, Text pTitle, Text pSinger, Text pBpm, Text pDifficulty) 
    {
        MusicStation.MusicStationMusicInfo value = pMusicstation.musicInfo;
        // The localized templates are expected to hold a `{0}` slot for the song name and artist.
        pTitle.text = string.Format(NetTable.GetUITxt("ingame_sing_title"), value.songname);
        pSinger.text = string.Format(NetTable.GetUITxt("ingame_singer"), value.artist);
        // Splits the duration in seconds into minutes and seconds; for example, 135.7 gives `TIME
        // 02:15`, and bpm 119.6 rounds to 120.
        pBpm.text = string.Format(string.Format("BPM {0}  TIME {1:00}:{2:00}",
                Mathf.RoundToInt(value.bpm), (int)(value.time / 60), (int)(value.time % 60)));
        // The difficulty label key is built by appending key type and mode level directly to the
        // prefix, then looked up like the other UI texts.
        pDifficulty.text = string.Format("{0} {1}", NetTable.GetUITxt("score_level"), NetTable.GetUITxt(string.Format("pvp_gameroom_setting_notelevel_{0}{1}", pMusicstation.musicstationDisc.keyType, pMusicstation.musicstationDisc.modeLevel)));
    }
    
    public IEnumerator InitFx(GameObject pThrowingPrefab, GameObject pThrowingRoot)
    {
        // Waits one frame before building the pool.
        yield return 0;
        // Slot 0 holds the prefab object itself, not a copy, and slots 1–8 get fresh instances, so
        // the pool has nine balls.
        throwingBallPool = new GameObject[]{ pThrowingPrefab, null,null,null,null, null,null,null,null };
        for (int i = 1; i < throwingBallPool.Length; i++)
        {
            throwingBallPool[i] = Instantiate(pThrowingPrefab);
            throwingBallPool[i].transform.SetParent(pThrowingRoot.transform);
            throwingBallPool[i].transform.localScale = Vector3.one;
            // Spreads the inactive copies 8 units apart along local x; names run from
            // `ThrowBall_2` for slot 1 up to `ThrowBall_9`.
            throwingBallPool[i].transform.localPosition = new Vector3(i * 8, 0, 0);
            throwingBallPool[i].name = "ThrowBall_" + (i + 1);
            throwingBallPool[i].SetActive(false);
        }
        throwingAmount = 0;
    }

    /// <summary>
    /// Launches one ball per start position, 0.01 s apart. `pPos` can be at most nine long (the
    /// pool size), and the pool must already exist from `InitFx`.
    /// </summary>
    public IEnumerator SetBall(Vector3[] pPos, Vector3 toPos)
    {
        yield return 0;
        for (int i = 0; i < pPos.Length; i++)
        {
            throwingBallPool[i].transform.position = pPos[i];
            Vector3 target = toPos;
            // Fans targets out to the right of `toPos`; ball i=2 aims at `toPos.x + 0.75`.
            target.x = toPos.x + (i + 1) * 0.25f;
            StartCoroutine(ThrowToTarget(throwingBallPool[i], target));

            yield return WaitSecond.Get(0.01f);
        }
    }

    GameObject[] throwingBallPool;
    /// <summary>
    /// Counts balls currently in flight: raised when a throw starts, lowered when the ball arrives,
    /// and reset to 0 by `InitFx`.
    /// </summary>
    int throwingAmount;
    IEnumerator ThrowToTarget(GameObject pThrowingBall, Vector3 pTargetPos)
    {
        throwingAmount++;
        pThrowingBall.gameObject.SetActive(true);
        while (true)
        {
            // The actual target sits one unit lower on z than the requested point; the ball hides
            // once it gets within 0.1 units of it.
            if (Vector3.Distance(pThrowingBall.transform.position, pTargetPos + new Vector3(0, 0, -1)) > 0.1f)
            {
                // Moves a fixed fraction of the remaining gap each step (5 × frame time), so the
                // ball eases in and slows as it nears the target.
                pThrowingBall.transform.position = Vector3.Lerp(pThrowingBall.transform.position, pTargetPos + new Vector3(0, 0, -1), 5f * Time.deltaTime);
            }
            else
            {
                pThrowingBall.gameObject.SetActive(false);
                throwingAmount--;
                break;
            }
            yield return WaitSecond.Get(0.01f);
        }
    }

    public void SHOW_FINISH_FX(GameObject pFinishShow, bool pCheckFinishShow, bool pShowFinishShow
        , bool pCheckSAvatarTail = true, bool? pShowSAvatarTail = null)
    {
        // The finish object is toggled only when asked to and when the quality check reports
        // false; otherwise it is left as it is.
        if (pCheckFinishShow && !DynamicEnvironment.isQualityTypeCheck())
            pFinishShow.SetActive(pShowFinishShow);

        if (pCheckSAvatarTail)
        {
            // A null `pShowSAvatarTail` makes the tail state follow `pShowFinishShow`.
            bool isShowSAvatarTail = ((pShowSAvatarTail == null) ? pShowFinishShow : (bool)pShowSAvatarTail);

            if (isShowSAvatarTail)
            {
                // The tail-on state tints the stage blue over 0.5 s, while turning it off fades
                // back to white over a slower 1 s.
                LeanTween.color(stageBackground, new Color(0.3f, 0.3f, 0.9f), 0.5f);
            }
            else
            {
                LeanTween.color(stageBackground, Color.white, 1f);
            }
            var pAvatar = FindObjectsOfType<AvatarController>();
            // Every avatar in the scene gets action 1 when tails show and 0 when they hide.
            var pActionNum = ((!isShowSAvatarTail) ? 0 : 1);
            for (int i = 0; i < pAvatar.Length; i++)
            {
                pAvatar[i].NewShowHandTail(pActionNum);
            }
        }
    }

    /// <summary>
    /// Created by `SetBackgroundObj` and tinted by the finish and fever tweens.
    /// </summary>
    GameObject stageBackground;
    /// <summary>
    /// Scene object shown while the stage background is off; when the scene has none, it aliases
    /// `stageBackground`.
    /// </summary>
    GameObject stageEmptyBackground;

    public void ActiveFeverMode(GameObject pFeverShow, bool pActive)
    {
        // Fever drops red and green to 0.1 for a deep blue tint; leaving fever tweens back to
        // white over 0.3 s.
        LeanTween.color(stageBackground, new Color(pActive ? 0.1f : 1f, pActive ? 0.1f : 1f, 1f), 0.3f);
        pFeverShow.SetActive(pActive);
    }
    
    public IEnumerator ShowBarHighlight(GameObject[] pInitOnAndColorObjs, GameObject[] pInitOffObjs, MusicStation pMusicStation,
        GameObject[] pEndElseOnObjs, GameObject[] pEndElseOffObjs)
    {
        // Waits 0.8 s, then swaps the two object sets and turns on the note board highlights
        // before the blinking starts.
        yield return WaitSecond.Get(0.8f);

        if(pInitOnAndColorObjs != null)
        {
            for (int i = 0; i < pInitOnAndColorObjs.Length; i++)
            {
                pInitOnAndColorObjs[i].SetActive(true);
            }
        }
        if(pInitOffObjs != null)
        {
            for (int i = 0; i < pInitOffObjs.Length; i++)
            {
                pInitOffObjs[i].SetActive(false);
            }
        }

        // The cast throws if the station's note board prop is not a `MusicStation_Prop_NoteBoard`.
        GameObject[] highlightObjs = ((MusicStation_Prop_NoteBoard)pMusicStation.prop_NoteBoard).noteBoardHighlights;
        for (int i = 0; i < highlightObjs.Length; i++)
        {
            highlightObjs[i].SetActive(true);
        }


        // This is an exact type match, so a subclass of `MusicStationEventStory` falls through to
        // the general fever/showtime condition.
        bool isEventStory = pMusicStation.GetType().Equals(typeof(MusicStationEventStory));
        while (isEventStory ? (pMusicStation as MusicStationEventStory).isFeverChabo : (MusicStation.isFever || pMusicStation.isShowtime))
        {
            if(pInitOnAndColorObjs != null)
            {
                for (int i = 0; i < pInitOnAndColorObjs.Length; i++)
                {
                    // PingPong of time × 5 cycles alpha 0→1→0 every 0.4 s; each object here must
                    // carry an `Image` component.
                    pInitOnAndColorObjs[i].GetComponent<Image>().color = new Color(1f, 1f, 1f, Mathf.PingPong(Time.time * 5, 1));
                }
            }

            for (int i = 0; i < highlightObjs.Length; i++)
            {
                highlightObjs[i].GetComponent<Image>().color = new Color(1f, 1f, 1f, Mathf.PingPong(Time.time * 5, 1));
            }

            yield return WaitSecond.EndOfFrame;
        }
        // Once the fever condition ends, the blinking set is hidden, the first set of end objects
        // is turned off, the second set and the initially hidden objects are turned on, and the
        // highlights are hidden.
        if(pInitOnAndColorObjs != null)
        {
            for (int i = 0; i < pInitOnAndColorObjs.Length; i++)
            {
                pInitOnAndColorObjs[i].SetActive(false);
            }
        }

        if(pEndElseOffObjs != null)
        {
            for (int i = 0; i < pEndElseOffObjs.Length; i++)
            {
                pEndElseOffObjs[i].SetActive(false);
            }
        }

        if (pInitOffObjs != null)
        {
            for (int i = 0; i < pInitOffObjs.Length; i++)
            {
                pInitOffObjs[i].SetActive(true);
            }
        }
        if(pEndElseOnObjs != null)
        {
            for (int i = 0; i < pEndElseOnObjs.Length; i++)
            {
                pEndElseOnObjs[i].SetActive(true);
            }
        }

        for (int i = 0; i < highlightObjs.Length; i++)
        {
            highlightObjs[i].SetActive(false);
        }
    }

    #region DEMOSHOW : SineClickshot - “Excute”
    public void SetTurnCameraDance(bool pIsOn)
    {
        if (pIsOn)
        {
            GetStageCam.StartDance();
        }
        else
        {
            // Turning the option off stops the camera through the PVP camera stop call.
            GetStageCam.StopPVPCamera();
        }
    }

    public void SetTurnBackground(Text pStageLabel, bool pIsOn)
    {
        stageBackground.SetActive(pIsOn);
        // When the empty background aliases the stage background, skipping this keeps the second
        // call from undoing the first.
        if(stageBackground != stageEmptyBackground)
        {
            stageEmptyBackground.SetActive(!pIsOn);
        }
        pStageLabel.text = NetTable.GetUITxt(!pIsOn ? "TOGGLE_BTN_STAGE_BACKGROUND_OFF" : "TOGGLE_BTN_STAGE_BACKGROUND_ON");
    }

    /// <summary>
    /// Toggle callback: persists the choice first, then applies it. The `Set*` methods apply a
    /// state without saving it.
    /// </summary>
    void TurnCameraDance(bool pIsOn)
    {
        GameConfiguration.Instance.IngameCamMove = pIsOn;
        SetTurnCameraDance(pIsOn);
    }
    void TurnBackground(Text pStageLabel, bool pIsOn)
    {
        GameConfiguration.Instance.IngameBg = pIsOn;
        SetTurnBackground(pStageLabel, pIsOn);
    }

    public void SetToggle(Toggle pTogCam, Toggle pTogStageBack,Text pStageLabel, bool pPlay = true, bool pStory = false) 
    {
        if (pTogCam != null)
        {
            // Clearing listeners first keeps repeated calls from stacking handlers on the same
            // toggle.
            pTogCam.onValueChanged.RemoveAllListeners();
            pTogCam.onValueChanged.AddListener(TurnCameraDance);
            // Assigning `isOn` after the listener is attached fires it when the value changes,
            // writing the same config value back. `pPlay` applies the state explicitly, which also
            // covers the case where the value did not change.
            pTogCam.isOn = GameConfiguration.Instance.IngameCamMove;
            if (pPlay)
                SetTurnCameraDance(pTogCam.isOn);
        }

        if (pTogStageBack != null)
        {
            pTogStageBack.onValueChanged.RemoveAllListeners();
            // The first story episode forces the background toggle on and disables it; it returns
            // before any listener is added, so nothing is saved or applied here.
            if (pStory && BaseStageForm<StageForm>.EnterTo.episodeIndex == 0)
            {
                pTogStageBack.isOn = true;
                pTogStageBack.enabled = false;
                return;
            }
            pTogStageBack.onValueChanged.AddListener(
                (bool isStageBackOn) =>
                {
                    TurnBackground(pStageLabel, isStageBackOn);
                });
            pTogStageBack.isOn = GameConfiguration.Instance.IngameBg;
            if (pPlay)
            {
                SetTurnBackground(pStageLabel, pTogStageBack.isOn);
            }
        }
    }

    public void SetBackgroundObj(string pStageKey, bool pStoryStage = false) 
    {
        stageBackground = GameObject.Find(MultiStageInit.OBJ_STAGE);

        // Any existing stage object found by name is destroyed at once; Unity's null comparison
        // then reports it as null, so a fresh background is always instantiated from the stage
        // table's model.
        if (stageBackground != null)
        {
            DestroyImmediate(stageBackground);
        }

        if (stageBackground == null)
        {
            var pStageParam = NetTable.GetStageParam(pStageKey);

            stageBackground = Instantiate(ResourceManager.LoadStage(pStageParam.stage_model));
            // Story stages start their colour state machine at level 1 in `START`, trying the
            // single-node component before the multinode one, and are renamed.
            if (pStoryStage)
            {
                if (stageBackground.GetComponent<State_Stage_Color>() != null)
                {
                    stageBackground.GetComponent<State_Stage_Color>().level = 1;
                    stageBackground.GetComponent<State_Stage_Color>().currentState = STAGE_STATE.START;
                }
                else if (stageBackground.GetComponent<State_Stage_Color_Multinode>() != null)
                {
                    stageBackground.GetComponent<State_Stage_Color_Multinode>().level = 1;
                    stageBackground.GetComponent<State_Stage_Color_Multinode>().currentState = STAGE_STATE.START;
                }

                stageBackground.name = "Background_Stage";
            }
        }

        // Looked up only once; if it had aliased a background destroyed above, Unity's null check
        // is true, so the lookup runs again.
        if (stageEmptyBackground == null)
        {
            stageEmptyBackground = GameObject.Find(MultiStageInit.OBJ_EMPTY_STAGE);
            if (stageEmptyBackground == null)
            {
                stageEmptyBackground = stageBackground;
            }
            else
            {
                stageEmptyBackground.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Only one colour component is updated, the single-node one first; a background with neither
    /// is left unchanged.
    /// </summary>
    public void ChangeStageColorsState(STAGE_STATE pColorStageState)
    {
        if (stageBackground.GetComponent<State_Stage_Color>() != null)
        {
            stageBackground.GetComponent<State_Stage_Color>().currentState = pColorStageState;
        }
        else if (stageBackground.GetComponent<State_Stage_Color_Multinode>() != null)
        {
            stageBackground.GetComponent<State_Stage_Color_Multinode>().currentState = pColorStageState;
        }
    }

    public void PlayWalk(AvatarController pTargetAvatar, string pTargetPosStr)
    {
        var posPivotOwn = GameObject.Find(pTargetPosStr);

        // Picks ranking animation 01 for male avatars and 04 otherwise; `GameObject.Find` must
        // find the named pivot, or the later position reads fail.
        pTargetAvatar.avatarAnimator.CrossFade(AvatarAnimationType.Basic, "animation_ranking_" + (pTargetAvatar.avatarBase.GetGender().Equals(AVATAR_GENDER.MALE) ? "01" : "04"), 1, WrapMode.Once);

        // Tween duration equals the distance, so the walk covers one unit per second; a pivot 3.5
        // units away takes 3.5 s. On completion the avatar takes the pivot's rotation and loops
        // idle.
        LeanTween.move(
            pTargetAvatar.gameObject, 
            posPivotOwn.transform.position, 
            1f * Vector3.Distance(pTargetAvatar.transform.position, posPivotOwn.transform.position))
            .setOnComplete(()=>
            {
                pTargetAvatar.transform.rotation = posPivotOwn.transform.rotation;
                pTargetAvatar.avatarAnimator.CrossFade(AvatarAnimationType.Basic, "animation_idle", 1, WrapMode.Loop);
            });
        pTargetAvatar.transform.LookAt(posPivotOwn.transform);
    }

    public void PlayWalk_OrderPosition(AvatarController pTargetAvatar, string pTargetPosStr)
    {
        var posPivotOwn = GameObject.Find(pTargetPosStr);

        // Same walk as `PlayWalk`, except the avatar faces the pivot before the animation and
        // tween start rather than after.
        pTargetAvatar.transform.LookAt(posPivotOwn.transform);
        pTargetAvatar.avatarAnimator.CrossFade(AvatarAnimationType.Basic, "animation_ranking_" + (pTargetAvatar.avatarBase.GetGender().Equals(AVATAR_GENDER.MALE) ? "01" : "04"), 1, WrapMode.Once);

        LeanTween.move(
            pTargetAvatar.gameObject, 
            posPivotOwn.transform.position, 
            1f * Vector3.Distance(pTargetAvatar.transform.position, posPivotOwn.transform.position))
            .setOnComplete(()=>
            {
                pTargetAvatar.transform.rotation = posPivotOwn.transform.rotation;
                pTargetAvatar.avatarAnimator.CrossFade(AvatarAnimationType.Basic, "animation_idle", 1, WrapMode.Loop);
            });
    }
    #endregion
}
