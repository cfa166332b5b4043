/*
 * Builds and drives a rhythm-game timing bar: a bead sweeps across a judge line in time with the
 * music, and each tap is graded by how far the bead is from the line. SetDecoSkin must run first,
 * because it instantiates the skin prefab and fills the child-object arrays that every other
 * method indexes with skinIndex. StartTempo is a coroutine that moves the bead each frame, reports
 * bar changes through musicStation.updateMadiCallback, and stores the MusicStation that Touch
 * later reads. Show and Hide open and close each tap window around Touch, which grades the tap and
 * passes it to resultTempoCallback. ShowTempoModifier and ModifyTempoLine let a slider move the
 * judge line.
 */
using GameLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MusicStation_Prop_TouchTempo : MonoBehaviour
{
    /// <summary>
    /// Index 0 is the normal skin and index 1 the BUBBLE skin. The "on" bead is the one StartTempo
    /// sweeps.
    /// </summary>
    private GameObject[] judge_beads_on;
    /// <summary>
    /// The fixed judge line that Touch measures against. StartTempo pulses its width and alpha on
    /// each beat.
    /// </summary>
    private GameObject[] judge_beads_off;
    public GameObject[] touch_here;
    private GameObject[] touch_back;
    private GameObject[] touch_front;
    private GameObject[] touch_front_covers;
    private GameObject[] b_touch_front_covers;

    public GameObject touchEffect;
    private GameObject bombEffect;

    /// <summary>
    /// StartTempo loops while this is above zero. StopTempo, or the end of the music, sets it to
    /// zero.
    /// </summary>
    public float speed;

    private float TEMPO_JUDGE_PERFECT;
    private float TEMPO_JUDGE_GREAT;
    private float TEMPO_JUDGE_COOL;
    private float TEMPO_JUDGE_BAD;
    public MUSICSTATION_TOUCH_TEMPO_JUDGE preLatestJudge;
    public MUSICSTATION_TOUCH_TEMPO_JUDGE latestJudge;
    /// <summary>
    /// Holds the last judge plus 7. CheckTempoVar removes that offset again.
    /// </summary>
    public MUSICSTATION_TOUCH_TEMPO_JUDGE checkTempo;
    public EventTrigger eventTrigger;
    private MusicStation musicStation;
    private int skinIndex;
    /// <summary>
    /// Counts repeated taps at the exact same screen position, keyed by the concatenated x and y.
    /// Show clears it for each new tap window.
    /// </summary>
    private Dictionary<string, int> keypar = new Dictionary<string, int>();


    private MUSICSTATION_CONTROLL_MODE controlMode;

    //템포 모디파이 관련
    public RectTransform tempoModifier;
    public Slider tempoModifierSlider;

    public Camera musicStationCamera;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CreateBombEffect(bool pisSkillBomb)
    {
        // Only skill bombs get the effect. It is created once, so later calls reuse the existing
        // object.
        if (!pisSkillBomb) return;
        if (!(bombEffect != null))
        {
            bombEffect = ResourceManager.Instantiate(ResourceManager.LoadTrainerEffect("eff_crown_04"), transform);
            // The effect sits on the main judge line, pulled forward to z -100.
            bombEffect.transform.localPosition = judge_beads_off[0].transform.localPosition.SetZ(-100f);
            bombEffect.SetActive(false);
        }
    }

    /// <summary>
    /// Chooses the judge-bar skin, instantiates it as the first child, and picks out the named
    /// children for both skin slots. It must run before Show, Hide, StartTempo or Touch. In BEATUP
    /// mode it deactivates the whole object and returns before any array is built.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetDecoSkin(MUSICSTATION_CONTROLL_MODE pMode, DecoSkinAsset pJudgeBarAsset,
        MUSICSTATION_NOTE_SKIN pSkinType)
    {
        controlMode = pMode;
        if (controlMode == MUSICSTATION_CONTROLL_MODE.BUBBLE)
            skinIndex = 1;
        else if (controlMode != MUSICSTATION_CONTROLL_MODE.BEATUP)
            skinIndex = 0;
        else
        {
            skinIndex = 0;
            gameObject.SetActive(false);
            return;
        }

        DecoSkinAsset targetAsset;

        if (NetManager.user == null ||
            NetManager.user.IsDefaultDecoSkinId(UIHelper.PartsCostume.j) ||
            pSkinType == MUSICSTATION_NOTE_SKIN.HEART)
            targetAsset = pJudgeBarAsset;
        else
            targetAsset =
                ResourceManager.LoadDecoSkin<DecoSkinAsset>(
                    $"{NetManager.user.GetDecoSkinId(UIHelper.PartsCostume.j)}.asset");

        if (targetAsset == null) targetAsset = pJudgeBarAsset;

        judge_beads_off = new GameObject[2];
        judge_beads_on = new GameObject[2];
        touch_front = new GameObject[2];
        touch_here = new GameObject[2];
        touch_back = new GameObject[2];

        var tmpJudgeBar = targetAsset.decoSkin
                              .GetSkinPrefab(UIHelper.SkinDetailType.JUDGEBAR_MUSICSTATION)
                              .targetObj as GameObject;


        var skinTarget = Instantiate(tmpJudgeBar, transform);
        skinTarget.transform.SetAsFirstSibling();
        skinTarget.transform.localPosition = tmpJudgeBar.transform.localPosition;
        skinTarget.transform.localScale = tmpJudgeBar.transform.localScale;

        var tmpChildren = new GameObject[skinTarget.transform.childCount];
        for (var i = 0; i < skinTarget.transform.childCount; i++)
            tmpChildren[i] = skinTarget.transform.GetChild(i).gameObject;

        // Each of the five passes binds one two-slot array to a name pattern. Case 0 fills slot 0
        // with "Judge_light_musicstation" and slot 1 with "B_Judge_light_musicstation". The other
        // cases put the slot number into the name, for example "TouchKey_Judge_Beat_1". Array.Find
        // leaves a slot null when no child has the name.
        for (var i = 0; i < 5; i++)
        {
            var tmpTargetObjects = new GameObject[] { };
            var tmpTargetMode = new {targetName = string.Empty};
            switch (i)
            {
                case 0:
                    tmpTargetObjects = judge_beads_off;
                    tmpTargetMode = new {targetName = "{0}Judge_light_musicstation"};
                    break;
                case 1:
                {
                    tmpTargetObjects = judge_beads_on;
                    tmpTargetMode = new {targetName = "Judge_beads_on_{0}"};
                    break;
                }
                case 2:
                    tmpTargetObjects = touch_here;
                    tmpTargetMode = new {targetName = "TouchKey_Judge_Beat_{0}"};
                    break;
                case 3:
                    tmpTargetObjects = touch_front;
                    tmpTargetMode = new {targetName = "frontCover_{0}"};
                    break;
                case 4:
                    tmpTargetObjects = touch_back;
                    tmpTargetMode = new {targetName = "backCover_{0}"};
                    break;
            }

            for (var j = 0; j < tmpTargetObjects.Length; j++)
                tmpTargetObjects[j] = Array.Find(tmpChildren,
                    delegate(GameObject x) { return x.name.Equals(string.Format(tmpTargetMode.targetName, i == 0 ? j == 0 ? string.Empty : "B_" : j.ToString())); });
        }

        // Cover pieces are matched by substring. Their visibility then follows touch_front of the
        // same slot.
        touch_front_covers = Array.FindAll(tmpChildren, x => x.name.Contains("frontCover_0_"));
        b_touch_front_covers = Array.FindAll(tmpChildren, x => x.name.Contains("frontCover_1_"));

        // Only the slot at skinIndex is shown. The "touch here" prompt stays hidden until Show.
        for (var i = 0; i < judge_beads_on.Length; i++)
            if (i == skinIndex)
            {
                judge_beads_on[i].SetActive(true);
                judge_beads_off[i].SetActive(true);
                touch_here[i].SetActive(false);
                touch_back[i].SetActive(true);
                touch_front[i].SetActive(true);
            }
            else
            {
                judge_beads_on[i].SetActive(false);
                judge_beads_off[i].SetActive(false);
                touch_here[i].SetActive(false);
                touch_back[i].SetActive(false);
                touch_front[i].SetActive(false);
            }

        if (touch_front_covers != null)
            for (var i = 0; i < touch_front_covers.Length; i++)
                touch_front_covers[i].SetActive(touch_front[0].activeSelf);

        if (b_touch_front_covers != null)
        {
            for (var i = 0; i < b_touch_front_covers.Length; i++)
            {
                b_touch_front_covers[i].SetActive(touch_front[1].activeSelf);
            }
        }

        // While a tutorial manager exists, the tap prompts are made fully transparent.
        if (UISceneController.Instance.tutorialMgr != null)
        {
            for (int i = 0; i < touch_here.Length; ++i)
            {
                touch_here[i].GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Show()
    {
        // Keeps the previous window's result before clearing it for the new one.
        preLatestJudge = latestJudge;
        latestJudge = MUSICSTATION_TOUCH_TEMPO_JUDGE.NONE;
        if (controlMode != MUSICSTATION_CONTROLL_MODE.BEATUP)
        {
            judge_beads_on[skinIndex].SetActive(true);
            judge_beads_on[skinIndex].GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            judge_beads_off[skinIndex].GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            touch_here[skinIndex].SetActive(true);
            touch_back[skinIndex].GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        }

        // Input is enabled one second later, and stays off while crown auto-notes are playing.
        StartCoroutine(new GameTimer().Interval(1f, delegate { eventTrigger.enabled = !musicStation.isCrownAutoNote; }));
        keypar.Clear();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Hide()
    {
        // Dims the bar to 30% alpha rather than hiding it. The event trigger is switched off in
        // every mode.
        if (controlMode != MUSICSTATION_CONTROLL_MODE.BEATUP)
        {
            judge_beads_on[skinIndex].GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.3f);
            judge_beads_off[skinIndex].GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.3f);
            touch_here[skinIndex].SetActive(false);
            touch_back[skinIndex].GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.3f);
        }
        eventTrigger.enabled = false;
    }

    /// <summary>
    /// Runs once per frame until speed reaches 0. It advances its own clock by scaled or unscaled
    /// delta time, and while paused it only waits when pIgnoreTimeScale is set.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public IEnumerator StartTempo(float pSpeed, MusicStation pMusicStation, bool pIgnoreTimeScale)
    {
        musicStation = pMusicStation;

        var tmpJudgeBar = judge_beads_on[skinIndex].GetComponent<RectTransform>();
        // The judge windows were never set (every tap judged MISS). They scale with one beat of
        // the 580-unit madi sweep below, as the beat-up bar scales its windows with its key width.
        TEMPO_JUDGE_PERFECT = 145f * 0.045f;
        TEMPO_JUDGE_GREAT = 145f * 0.175f;
        TEMPO_JUDGE_COOL = 145f * 0.375f;
        TEMPO_JUDGE_BAD = 145f * 0.5f;

        speed = pSpeed;
        var currentMADI = 0;
        var beat = 0;
        // timeMADI is the length of one bar and beat the length of one beat, both in the same
        // units as musicPlayer.time.
        var MADIFloat = musicStation.musicInfo.timeMADI;
        var currentMADITime = 0f;
        var fBeat = musicStation.musicInfo.beat;

        currentMADITime = musicStation.musicPlayer.time;

        while (speed > 0f)
        {
            if (pIgnoreTimeScale && musicStation.isPaused)
            {
                yield return WaitSecond.EndOfFrame;
                continue;
            }

            currentMADITime += pIgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            // A 1-based bar number. For example, with a 2-second bar at t = 4.5 this gives 3.
            beat = (int)(currentMADITime / MADIFloat) + 1;

            // Maps the phase within the bar onto x in [-290, 290). At phase 0 it gives
            // Repeat(415.5, 580) - 290 = 125.5. At half a bar it gives Repeat(705.5, 580) - 290 =
            // -164.5. The bead wraps when it reaches the right edge.
            var destination = new Vector3(
                Mathf.Repeat(580f * (currentMADITime % MADIFloat) / MADIFloat + 415.5f,
                    580f) -
                290f, tmpJudgeBar.localPosition.y, tmpJudgeBar.localPosition.z);

            // A jump of more than 100 units means the bar wrapped or the clock drifted. The bead
            // snaps to the new spot and the clock resyncs to the player's time. Smaller moves are
            // eased at 95% per frame.
            if (Mathf.Abs(destination.x - tmpJudgeBar.localPosition.x) > 100f)
            {
                tmpJudgeBar.localPosition = destination;
                currentMADITime = musicStation.musicPlayer.time;
            }
            else
            {
                tmpJudgeBar.localPosition = Vector3.Lerp(tmpJudgeBar.localPosition, destination, 0.95f);
            }

            // Reports each new bar once. When playback has stopped without a pause, it reports
            // finishMADI + 1 and ends the loop.
            if (currentMADI < beat)
            {
                musicStation.updateMadiCallback(beat, (int)MUSICSTATION_MADI_TYPE.NORMAL);
                currentMADI = beat;
            }
            else if (!musicStation.musicPlayer.isPlaying && !musicStation.isPaused)
            {
                musicStation.updateMadiCallback(musicStation.musicInfo.finishMADI + 1, (int)MUSICSTATION_MADI_TYPE.NORMAL);
                currentMADI = beat;
                speed = 0f;
            }

            // While defence mode is on, the bead wobbles in scale, spins 10 degrees per frame and
            // flashes random colours.
            if (MusicStation_Defender.isDenfenceOn)
            {
                tmpJudgeBar.transform.localScale =
                    Vector3.one +
                    new Vector3(Mathf.Abs(Mathf.Sin(Time.time * 10f)), Mathf.Abs(Mathf.Sin(Time.time * 10f)), 1f) *
                    Time.smoothDeltaTime * 10f;
                tmpJudgeBar.Rotate(0, 0, 10);
                tmpJudgeBar.GetComponent<Image>().color = new Color(UnityEngine.Random.Range(0f, 1f),
                    UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f));
            }

            var barTime = (currentMADITime % fBeat);

            // The line is 320 wide on every fourth beat and 231 on the others. Its alpha fades as
            // 1 minus the time into the current beat. For example, with a 0.5 s beat at t = 1.2,
            // beat index 2 gives a width of 231 and 0.2 into the beat gives an alpha of 0.8.
            judge_beads_off[skinIndex].GetComponent<RectTransform>().sizeDelta =
                new Vector2((((int)((currentMADITime / fBeat) % 4) == 0) ? 320 : 231), 72f);
            judge_beads_off[skinIndex].GetComponent<Image>().color = new Color(1f, 1f, 1f, Mathf.Clamp(1 - barTime, 0f, 1f));
            yield return WaitSecond.EndOfFrame;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void StopTempo()
    {
        speed = 0f;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public float CheckTempoVar()
    {
        // The constants add up to -7, which cancels the +7 stored in checkTempo. The result is the
        // last judge's numeric value.
        float tempo = (float)checkTempo;
        tempo += 24;
        tempo += 16;
        tempo -= 8;
        tempo += 5;
        tempo -= 30;
        tempo -= 14;

        return tempo;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Touch()
    {
        Touch(false);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Touch(bool isOutJudgeMent = false)
    {
        // Ignores taps until StartTempo has set musicStation and the board and callback exist.
        // Taps are also ignored while the window is closed, unless auto-notes are on.
        if (musicStation == null || musicStation.prop_NoteBoard == null ||
            musicStation.resultTempoCallback == null)
            return;

        if (!eventTrigger.enabled && !musicStation.isCrownAutoNote)
        {
            return;
        }

        string tKeyParId;

        if (Input.touchCount > 0)
        {
            // The first touch's exact position serves as a fingerprint for repeated taps.
            tKeyParId = String.Concat(Input.GetTouch(0).position.x.ToString(),Input.GetTouch(0).position.y.ToString());

            if (keypar.ContainsKey(tKeyParId))
            {
                var dicObject = keypar;
                var key = tKeyParId;
                dicObject[key] = dicObject[key] + 1;

                // After more than 5 repeats at one spot, with fewer than 5 distinct spots seen in
                // this window, defence mode is switched on.
                if (keypar[tKeyParId] > 5)
                {
                    if (keypar.Count < 5) MusicStation_Defender.setDefenceMode(true);
                }

                // After more than 9 repeats while defence is on, the tap is forced to MISS. It
                // still finishes the window the same way as a normal tap, but without a bomb.
                if (keypar[tKeyParId] > 9 && MusicStation_Defender.isDenfenceOn)
                {
                    MusicStation.ResultTempoCallback tempoCallback = musicStation.resultTempoCallback;
                    latestJudge = MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS;
                    tempoCallback(MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS, false, musicStation.isFinish);
                    musicStation.prop_NoteBoard.SetTempoTouch();
                    Hide();
                    touchEffect.SetActive(true);
                    StartCoroutine(
                        new GameTimer().Interval(1.5f, delegate { touchEffect.SetActive(false); }));
                    return;
                }
            }
            else
            {
                keypar.Add(tKeyParId, 0);
            }
        }

        MUSICSTATION_TOUCH_TEMPO_JUDGE tJudge;

        // When the note board reports a wrong input, the tap is a MISS regardless of timing.
        if (!musicStation.prop_NoteBoard.GetIsCorrect())
        {
            tJudge = MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS;
        }
        else
        {
            if (musicStation.isCrownAutoNote)
            {
                var _tValue = musicStation.ActiveSkillNonSub(CrownHelper.CrownEffect.Auto, 0, UnityEngine.Random.value * 100f);
                // float.Equals is true for NaN, so a NaN skill result becomes judge value 5. Any
                // other result is truncated to an int.
                tJudge = (MUSICSTATION_TOUCH_TEMPO_JUDGE) (_tValue.Equals(float.NaN) ? 5 : (int) _tValue);
            }
            else
            {
                // Distance between the bead and the judge line, with an 8.2-unit offset. The
                // thresholds are 6.525, 25.375, 54.375 and 72.5. For example, a distance of 20
                // grades GREAT and 80 grades MISS.
                var tDistance = Mathf.Abs(judge_beads_off[skinIndex].GetComponent<RectTransform>().anchoredPosition.x +
                                          8.2f -
                                          judge_beads_on[skinIndex].GetComponent<RectTransform>().anchoredPosition.x);

                if (tDistance < TEMPO_JUDGE_PERFECT)
                    tJudge = MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT;
                else if (tDistance < TEMPO_JUDGE_GREAT)
                    tJudge = MUSICSTATION_TOUCH_TEMPO_JUDGE.GREAT;
                else if (tDistance < TEMPO_JUDGE_COOL)
                    tJudge = MUSICSTATION_TOUCH_TEMPO_JUDGE.COOL;
                else if (tDistance < TEMPO_JUDGE_BAD)
                    tJudge = MUSICSTATION_TOUCH_TEMPO_JUDGE.BAD;
                else
                    tJudge = MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS;
            }

            checkTempo = tJudge + 7;

            // When ContainEqualss returns false for MISS and the enum's default value, a crown
            // bomb check runs.
            if (!tJudge.ContainEqualss(MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS, default(MUSICSTATION_TOUCH_TEMPO_JUDGE)))
                CrownHelper.CheckActiveBomb(musicStation);
        }

        // Each graded tap closes the window: it notifies the board and the callback, dims the bar,
        // and shows the touch effect for 1.5 s.
        musicStation.prop_NoteBoard.SetTempoTouch();
        MusicStation.ResultTempoCallback tempoCallback2 = musicStation.resultTempoCallback;
        latestJudge = tJudge;
        tempoCallback2(tJudge, musicStation.isBomb, musicStation.isFinish);

        Hide();
        touchEffect.SetActive(true);
        StartCoroutine(new GameTimer().Interval(1.5f, delegate { touchEffect.SetActive(false); }));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShowBombEffect()
    {
        if (!DynamicEnvironment.isQualityTypeCheck())
        {
            // Needs bombEffect created by CreateBombEffect(true). It is shown for one second, and
            // only when the quality check returns false.
            bombEffect.SetActive(true);
            GameTimer.CallInterval(this, 1f, delegate { bombEffect.SetActive(false); });
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsTouchActivate()
    {
        // True only while the prompt and all its parents are active. That holds between Show and
        // Hide.
        return touch_here[skinIndex].activeInHierarchy;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShowTempoModifier()
    {
        // Stopping by name first keeps a single watcher running when the panel is reopened.
        StopCoroutine("ShowTempoModifierRun");
        tempoModifier.gameObject.SetActive(true);

        StartCoroutine("ShowTempoModifierRun");
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    IEnumerator ShowTempoModifierRun()
    {
        // Closes the panel on the first frame where touch 0 falls outside the panel's rectangle,
        // as seen through musicStationCamera. yield return 0 waits one frame.
        var isTouch = true;

        while (true)
        {
            if (isTouch)
            {
                if (Input.touchCount > 0)
                {
                    if (!RectTransformUtility.RectangleContainsScreenPoint(tempoModifier, Input.GetTouch(0).position,
                        musicStationCamera))
                    {
                        isTouch = false;
                    }
                }
            }
            else
            {
                tempoModifier.gameObject.SetActive(false);
                yield break;
            }

            yield return 0;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ModifyTempoLine()
    {
        // Moves the judge line to the slider's x value with y set to 0. This shifts the point that
        // Touch measures tap distance from.
        judge_beads_off[skinIndex].GetComponent<RectTransform>().anchoredPosition =
            new Vector2(tempoModifierSlider.value, 0);
    }
    
}
