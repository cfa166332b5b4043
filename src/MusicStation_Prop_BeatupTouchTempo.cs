/*
 * Runs the beat-up touch mode. StartTempo is a per-frame coroutine that advances its own song
 * clock, slides each lane's notes toward their targets, drops or fades notes that have passed,
 * drains the dance gauge and calls musicStation.updateMadiCallback each time the madi number
 * rises. Touch takes a lane index, grades the earliest unjudged visible note in that lane by its
 * horizontal distance from the lane's judge area, then updates combo, gauge, effects and
 * resultTempoCallback. Both sides share the notes in curNote, the musicStation reference and the
 * distance thresholds that StartTempo sets, so Touch grades nothing until StartTempo has run.
 * OnEnable, Show and Hide gate input by switching the six event triggers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using GameLib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MusicStation_Prop_BeatupTouchTempo : MonoBehaviour
{
    public GameObject[] judge_success;

    public Image[] judge_area;

    public Image[] button_normal;

    public Sprite[] sprArea;

    /// <summary>
    /// One inactive effect per lane, made once by CreateBombEffect; null until then.
    /// </summary>
    private GameObject[] bombEffect;

    /// <summary>
    /// The StartTempo loop runs while this is above zero; StopTempo and the end of the music set it
    /// to 0.
    /// </summary>
    public float speed;

    /// <summary>
    /// Multipliers on dgDecreasePoint for PERFECT, GREAT, COOL and BAD at indices 0 to 3, so Touch
    /// needs at least four entries.
    /// </summary>
    public float[] dgFillRate;

    /// <summary>
    /// Overwritten by StartTempo. It is both the gauge drain per second and the unit that
    /// dgFillRate scales for gains.
    /// </summary>
    public float dgDecreasePoint;

    public float danceGaugeOffset;

    /// <summary>
    /// Distances in anchored x units, set by StartTempo as fractions of the first key's width; a
    /// touch farther than TEMPO_JUDGE_MISS from the judge area is ignored.
    /// </summary>
    private float TEMPO_JUDGE_PERFECT;

    private float TEMPO_JUDGE_GREAT;

    private float TEMPO_JUDGE_COOL;

    private float TEMPO_JUDGE_BAD;

    private float TEMPO_JUDGE_MISS;

    /// <summary>
    /// Holds the chart's notes, shared by the coroutine and Touch; a note leaves play once
    /// isDisposed is set.
    /// </summary>
    private ActiveBeatupNote curNote = new ActiveBeatupNote();

    private readonly float TEMPO_NORMAL = 4f;    // beats in a madi: the lead of level 2

    private readonly float TEMPO_HARD = 2f;      // the other levels' shorter lead

    /// <summary>
    /// The latestJudge value from before the most recent enable or Show.
    /// </summary>
    public MUSICSTATION_TOUCH_TEMPO_JUDGE preLatestJudge;

    public MUSICSTATION_TOUCH_TEMPO_JUDGE latestJudge;

    /// <summary>
    /// Stores the judge plus 7; CheckTempoVar takes the 7 back off.
    /// </summary>
    public MUSICSTATION_TOUCH_TEMPO_JUDGE checkTempo;

    /// <summary>
    /// Six triggers, one per lane, indexed the same way as beatupKey and judge_area.
    /// </summary>
    public EventTrigger[] eventTrigger;

    private MusicStation musicStation;

    /// <summary>
    /// Sent with each madi callback. StartTempo does not reset it, so it keeps counting across runs
    /// on the same component.
    /// </summary>
    private int danceIndex;

    private Dictionary<string, int> keypar = new Dictionary<string, int>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CreateBombEffect(bool pisSkillBomb)
    {
        // Nothing is built unless the skill bomb flag is set, and the null check below builds the
        // set only once.
        if (!pisSkillBomb)
        {
            return;
        }
        if (bombEffect != null)
        {
            return;
        }
        // Each effect is parented under the matching trKey slot, so musicStation must already have
        // been set by StartTempo.
        bombEffect = new GameObject[6];
        for (int i = 0; i < bombEffect.Length; i++)
        {
            bombEffect[i] = GameLib.ResourceManager.Instantiate(GameLib.ResourceManager.LoadTrainerEffect("eff_crown_04"), musicStation.beatup_NoteBoard.trKey[i]);
            bombEffect[i].transform.localPosition = Vector3.zero;
            bombEffect[i].SetActive(false);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetSkin(MUSICSTATION_CONTROLL_MODE pMode)
    {
        // Other modes leave the active state as it is.
        if (pMode == MUSICSTATION_CONTROLL_MODE.BEATUP)
        {
            base.gameObject.SetActive(true);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnEnable()
    {
        preLatestJudge = latestJudge;
        latestJudge = MUSICSTATION_TOUCH_TEMPO_JUDGE.NONE;
        // Triggers come back one second after enabling (not while auto notes are on), so taps in
        // that first second are not accepted.
        StartCoroutine(new GameTimer().Interval(1f, delegate
        {
            // musicStation is still null before StartTempo, and in that case the triggers are
            // turned on.
            bool on = musicStation == null || !musicStation.isCrownAutoNote;
            eventTrigger[0].enabled = on;
            eventTrigger[1].enabled = on;
            eventTrigger[2].enabled = on;
            eventTrigger[3].enabled = on;
            eventTrigger[4].enabled = on;
            eventTrigger[5].enabled = on;
        }));
        keypar.Clear();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Show()
    {
        // SetActive(true) on an inactive object runs OnEnable, which resets latestJudge to NONE.
        // Saving the value first lets preLatestJudge keep the real previous judge rather than
        // NONE.
        MUSICSTATION_TOUCH_TEMPO_JUDGE savedJudge = latestJudge;
        base.gameObject.SetActive(true);
        preLatestJudge = savedJudge;
        latestJudge = MUSICSTATION_TOUCH_TEMPO_JUDGE.NONE;
        StartCoroutine(new GameTimer().Interval(1f, delegate
        {
            // Unlike OnEnable this reads musicStation with no null check, so Show expects
            // StartTempo to have run.
            eventTrigger[0].enabled = !musicStation.isCrownAutoNote;
            eventTrigger[1].enabled = !musicStation.isCrownAutoNote;
            eventTrigger[2].enabled = !musicStation.isCrownAutoNote;
            eventTrigger[3].enabled = !musicStation.isCrownAutoNote;
            eventTrigger[4].enabled = !musicStation.isCrownAutoNote;
            eventTrigger[5].enabled = !musicStation.isCrownAutoNote;
        }));
        keypar.Clear();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Hide()
    {
        // The object stays active. Touch still grades while auto notes are on, because it skips
        // the trigger check in that case.
        eventTrigger[0].enabled = false;
        eventTrigger[1].enabled = false;
        eventTrigger[2].enabled = false;
        eventTrigger[3].enabled = false;
        eventTrigger[4].enabled = false;
        eventTrigger[5].enabled = false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [DebuggerHidden]
    public IEnumerator StartTempo(float pSpeed, MusicStation pMusicStation, bool pIgnoreTimeScale)
    {
        musicStation = pMusicStation;
        musicStation.beatup_NoteBoard.SetGauge(0);
        float keyWidth = musicStation.beatup_NoteBoard.trKey[0].sizeDelta.x;
        // Example: a key width of 100 gives PERFECT under 4.5, GREAT under 17.5, COOL under 37.5,
        // BAD under 50 and MISS under 70.
        TEMPO_JUDGE_PERFECT = keyWidth * 0.045f;
        TEMPO_JUDGE_GREAT = keyWidth * 0.175f;
        TEMPO_JUDGE_COOL = keyWidth * 0.375f;
        TEMPO_JUDGE_BAD = keyWidth * 0.5f;
        TEMPO_JUDGE_MISS = keyWidth * 0.7f;
        musicStation.beatupDanceGauge = 120f;
        speed = pSpeed;
        int lastMadi = 0;
        int localNow = 0;
        int beat = 0;
        float beatOffset = 0f;
        float madiTime = musicStation.musicInfo.timeMADI;
        // Seconds per beat. A 2 s madi over 4 beats gives 0.5 s.
        float TEMPO_SPEED = musicStation.musicInfo.timeMADI / TEMPO_NORMAL;
        float songTime = 0f;
        BeatupNoteParam beatupNoteParam = NetTable.GetBeatupNoteParam(musicStation.musicInfo.key);
        curNote.InitNote(beatupNoteParam);
        // Example: 120 bpm with an offset of 1 gives (0.6)² = 0.36 gauge per second.
        dgDecreasePoint = Mathf.Pow(musicStation.musicInfo.bpm * danceGaugeOffset * 0.005f, 2f);
        // Lane count from keyType: up to 2 gives 2 lanes, 3 or 4 gives 4, and above that 6.
        int normalIndex = (musicStation.musicstationDisc.keyType <= 4) ? ((musicStation.musicstationDisc.keyType <= 2) ? 2 : 4) : 6;
        // The clock starts at the player's time and then advances by frame deltas only, without
        // reading the player again.
        songTime = musicStation.musicPlayer.time;
        while (speed > 0f)
        {
            // The pause only holds the clock when pIgnoreTimeScale is true.
            if (pIgnoreTimeScale && musicStation.isPaused)
            {
                yield return WaitSecond.EndOfFrame;
                continue;
            }
            songTime += (pIgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
            // 1-based madi and beat numbers. With songTime 4.5, a 2 s madi and a 0.5 s beat, that
            // is madi 3 and beat 10.
            localNow = (int)(songTime / madiTime) + 1;
            beat = (int)(songTime / TEMPO_SPEED) + 1;
            // The lead is 4 beats only at modeLevel 2 and 2 beats otherwise; beatOffset is the
            // beat minus that lead.
            float leadBeats = (musicStation.musicstationDisc.modeLevel != 2) ? TEMPO_HARD : TEMPO_NORMAL;
            beatOffset = beat - leadBeats;
            // The drain is floored at 0. At 0.36 per second, the starting 120 runs out in about
            // 333 s without hits.
            musicStation.beatupDanceGauge = Mathf.Max(0f, musicStation.beatupDanceGauge - (pIgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime) * dgDecreasePoint);
            List<BeatupNoteParam.BeatupNote> reverseList = new List<BeatupNoteParam.BeatupNote>();
            // Only non-disposed notes whose key belongs to the active lanes are considered, using
            // the first 2, the first 4 or every beatupKey entry.
            if (normalIndex > 4)
            {
                for (int i = 0; i < curNote.noteList.Count; i++)
                {
                    if (!curNote.noteList[i].isDisposed)
                    {
                        reverseList.Add(curNote.noteList[i]);
                    }
                }
            }
            else if (normalIndex > 2)
            {
                for (int j = 0; j < curNote.noteList.Count; j++)
                {
                    if (!curNote.noteList[j].isDisposed && (curNote.noteList[j].Key == BaseStageForm<NetStageForm>.EnterTo.beatupKey[0] || curNote.noteList[j].Key == BaseStageForm<NetStageForm>.EnterTo.beatupKey[1] || curNote.noteList[j].Key == BaseStageForm<NetStageForm>.EnterTo.beatupKey[2] || curNote.noteList[j].Key == BaseStageForm<NetStageForm>.EnterTo.beatupKey[3]))
                    {
                        reverseList.Add(curNote.noteList[j]);
                    }
                }
            }
            else
            {
                for (int k = 0; k < curNote.noteList.Count; k++)
                {
                    if (!curNote.noteList[k].isDisposed && (curNote.noteList[k].Key == BaseStageForm<NetStageForm>.EnterTo.beatupKey[0] || curNote.noteList[k].Key == BaseStageForm<NetStageForm>.EnterTo.beatupKey[1]))
                    {
                        reverseList.Add(curNote.noteList[k]);
                    }
                }
            }
            // Notes are not spawned or moved until the madi passes startMADI.
            if (localNow > musicStation.musicInfo.startMADI)
            {
                for (int noteIndex = 0; noteIndex < reverseList.Count; noteIndex++)
                {
                    // The lead cancels on both sides, so a note is handled once the current beat
                    // reaches its position.
                    if (!(beatOffset >= reverseList[noteIndex].position - leadBeats))
                    {
                        continue;
                    }
                    reverseList[noteIndex].objNote = musicStation.beatup_NoteBoard.GenerateKeyNote(reverseList[noteIndex], Array.IndexOf(BaseStageForm<NetStageForm>.EnterTo.beatupKey, (byte)reverseList[noteIndex].Key));
                    MusicStation_Beatup_Note noteView = reverseList[noteIndex].objNote.GetComponent<MusicStation_Beatup_Note>();
                    if (!reverseList[noteIndex].objNote.activeSelf)
                    {
                        if (!reverseList[noteIndex].isDisposed)
                        {
                            HideNote(reverseList[noteIndex]);
                        }
                        continue;
                    }
                    // The note expires 4 beats after its position. The MISS is written on the
                    // shared note object, but resultTempoCallback is not called here.
                    if (beatOffset > reverseList[noteIndex].position + 4f)
                    {
                        HideNote(reverseList[noteIndex]);
                        BeatupNoteParam.BeatupNote pNote = reverseList[noteIndex];
                        pNote.judge = MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS;
                        reverseList[noteIndex] = pNote;
                        continue;
                    }
                    // The note starts at beginPos when songTime/TEMPO_SPEED equals seq and reaches
                    // targetPos leadBeats later. With seq 8, a 0.5 s beat and a lead of 4, it sits
                    // at t 0 at 4 s, t 0.5 at 5 s and t 1 at 6 s.
                    float noteStart = noteView.seq - leadBeats;
                    float progress = songTime / TEMPO_SPEED - leadBeats - noteStart;
                    float t = Mathf.Clamp01(progress / leadBeats);
                    reverseList[noteIndex].objNote.transform.position = Vector3.Lerp(noteView.beginPos, noteView.targetPos, t);
                    Vector3 judgePosition = judge_area[Array.IndexOf(BaseStageForm<NetStageForm>.EnterTo.beatupKey, (byte)reverseList[noteIndex].Key)].rectTransform.position;
                    float judgeDistance = judgePosition.x - noteView.targetPos.x;
                    float targetX = noteView.targetPos.x;
                    float noteX = Mathf.Abs(reverseList[noteIndex].objNote.transform.position.x);
                    // The test uses absolute x. With targetX 100 and the judge area at 200, a note
                    // is hidden at |x| ≤ 100 and faded while |x| ≤ 150.
                    if (noteX <= Mathf.Abs(targetX))
                    {
                        HideNote(reverseList[noteIndex]);
                    }
                    else if (noteX <= Mathf.Abs(targetX + Mathf.Abs(judgeDistance * 0.5f)))
                    {
                        FadeoutNote(reverseList[noteIndex]);
                    }
                }
            }
            // A rise of several madis in one frame sends only the newest number.
            if (lastMadi < localNow)
            {
                musicStation.updateMadiCallback(localNow, danceIndex);
                lastMadi = localNow;
                danceIndex++;
            }
            else if (!musicStation.musicPlayer.isPlaying && !musicStation.isPaused)
            {
                // When the music has stopped without a pause, finishMADI + 1 is sent and zeroing
                // speed ends the loop. This is checked only in frames where the madi did not
                // change.
                musicStation.updateMadiCallback(musicStation.musicInfo.finishMADI + 1, danceIndex);
                lastMadi = localNow;
                danceIndex++;
                speed = 0f;
            }
            yield return WaitSecond.EndOfFrame;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void HideNote(BeatupNoteParam.BeatupNote pNote)
    {
        if (pNote == null)
        {
            return;
        }
        GameObject objNote = pNote.objNote;
        if (objNote == null)
        {
            return;
        }
        MusicStation_Beatup_Note noteView = pNote.objNote.GetComponent<MusicStation_Beatup_Note>();
        // The note view is snapped to its target before hiding. The board is then told which
        // position was cleared.
        objNote.transform.position = noteView.targetPos;
        noteView.Hide();
        musicStation.beatup_NoteBoard.SetDispose(pNote.position);
        // Once isDisposed is set and objNote is null, the lane filters in the loop and in Touch
        // skip this note.
        pNote.isDisposed = true;
        pNote.objNote = null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void FadeoutNote(BeatupNoteParam.BeatupNote pNote)
    {
        if (pNote != null)
        {
            if (pNote.objNote == null)
            {
                return;
            }
            pNote.objNote.GetComponent<MusicStation_Beatup_Note>().Fadeout();
            // Only an unjudged note counts here. Setting the judge stops later fade frames from
            // reporting the MISS again.
            if (pNote.judge == MUSICSTATION_TOUCH_TEMPO_JUDGE.NONE)
            {
                pNote.judge = MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS;
                MusicStation.ResultTempoCallback resultTempoCallback = musicStation.resultTempoCallback;
                MUSICSTATION_TOUCH_TEMPO_JUDGE value = latestJudge = pNote.judge;
                resultTempoCallback(value, false, false);
                musicStation.comboPerfect = 0;
                musicStation.beatup_NoteBoard.SetGauge(musicStation.comboPerfect);
                musicStation.SetBeatupEffect(false);
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void StopTempo()
    {
        // The loop sees this after its current frame's yield. The end-of-music callback is then
        // not sent.
        speed = 0f;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public float CheckTempoVar()
    {
        // The constants sum to -7, which cancels the +7 stored in checkTempo. CheckTempoVar
        // therefore returns the last judge's enum value as a float.
        return (int)checkTempo + 24 + 16 - 8 + 5 - 30 - 14;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Touch(int pIndex)
    {
        if (musicStation == null)
        {
            return;
        }
        if (musicStation.prop_NoteBoard == null)
        {
            return;
        }
        if (musicStation.resultTempoCallback == null)
        {
            return;
        }
        // While auto notes are on, a touch is graded even if its trigger is disabled.
        if (!eventTrigger[pIndex].enabled && !musicStation.isCrownAutoNote)
        {
            return;
        }
        RectTransform rectTransform = new RectTransform();
        BeatupNoteParam.BeatupNote beatupNote = null;
        List<BeatupNoteParam.BeatupNote> list = new List<BeatupNoteParam.BeatupNote>();
        for (int i = 0; i < curNote.noteList.Count; i++)
        {
            // Candidates are the notes in this lane that are still live, have an active object and
            // have no judge yet.
            if (!curNote.noteList[i].isDisposed && curNote.noteList[i].Key == BaseStageForm<NetStageForm>.EnterTo.beatupKey[pIndex] && curNote.noteList[i].objNote != null && curNote.noteList[i].objNote.activeSelf && curNote.noteList[i].judge == MUSICSTATION_TOUCH_TEMPO_JUDGE.NONE)
            {
                list.Add(curNote.noteList[i]);
            }
        }
        // A touch with no candidate only plays the push effect and reports no judge.
        if (list.Count <= 0)
        {
            eventTrigger[pIndex].GetComponent<MusicStation_Prop_Beatup_TouchNote>().PushEffect();
            return;
        }
        // Sorting descending and then reversing gives ascending position, so list[0] is the
        // earliest note.
        list.Sort((BeatupNoteParam.BeatupNote x, BeatupNoteParam.BeatupNote y) => y.position.CompareTo(x.position));
        list.Reverse();
        beatupNote = list[0];
        if (beatupNote.objNote != null)
        {
            rectTransform = beatupNote.objNote.GetComponent<RectTransform>();
        }
        MUSICSTATION_TOUCH_TEMPO_JUDGE judge = MUSICSTATION_TOUCH_TEMPO_JUDGE.NONE;
        // If the board's GetIsCorrect check fails, the touch is a MISS with no distance test.
        if (!musicStation.beatup_NoteBoard.GetIsCorrect())
        {
            judge = MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS;
            MusicStation.ResultTempoCallback resultTempoCallback2 = musicStation.resultTempoCallback;
            latestJudge = MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS;
            resultTempoCallback2(latestJudge, false, false);
        }
        else
        {
            if (musicStation.isCrownAutoNote)
            {
                float autoJudge = musicStation.ActiveSkillNonSub(CrownHelper.CrownEffect.Auto, new object[] { 0, UnityEngine.Random.value * 100f });
                // The auto skill's float result is cast to a judge, and NaN is taken as a MISS.
                judge = !autoJudge.Equals(float.NaN) ? (MUSICSTATION_TOUCH_TEMPO_JUDGE)(int)autoJudge : MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS;
            }
            else if (rectTransform == null)
            {
                judge = MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS;
            }
            else
            {
                Vector2 anchoredPosition = judge_area[pIndex].GetComponent<RectTransform>().anchoredPosition;
                // Example with key width 100: a distance of 10 is at least 4.5 and below 17.5, so
                // the touch is GREAT.
                float distance = Mathf.Abs(anchoredPosition.x - rectTransform.anchoredPosition.x);
                if (distance < TEMPO_JUDGE_PERFECT)
                {
                    judge = MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT;
                    // Each hit adds dgDecreasePoint times its fill rate, and the gauge is capped
                    // at 250.
                    musicStation.beatupDanceGauge = Mathf.Min(250f, musicStation.beatupDanceGauge + dgDecreasePoint * dgFillRate[0]);
                }
                else if (distance < TEMPO_JUDGE_GREAT)
                {
                    judge = MUSICSTATION_TOUCH_TEMPO_JUDGE.GREAT;
                    musicStation.beatupDanceGauge = Mathf.Min(250f, musicStation.beatupDanceGauge + dgDecreasePoint * dgFillRate[1]);
                }
                else if (distance < TEMPO_JUDGE_COOL)
                {
                    judge = MUSICSTATION_TOUCH_TEMPO_JUDGE.COOL;
                    musicStation.beatupDanceGauge = Mathf.Min(250f, musicStation.beatupDanceGauge + dgDecreasePoint * dgFillRate[2]);
                }
                else if (distance < TEMPO_JUDGE_BAD)
                {
                    judge = MUSICSTATION_TOUCH_TEMPO_JUDGE.BAD;
                    musicStation.beatupDanceGauge = Mathf.Min(250f, musicStation.beatupDanceGauge + dgDecreasePoint * dgFillRate[3]);
                }
                else if (distance < TEMPO_JUDGE_MISS)
                {
                    // The band from the BAD limit up to the MISS limit is a MISS with no gauge
                    // gain.
                    judge = MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS;
                }
                else
                {
                    // A touch past the MISS limit is ignored: the note stays in play and nothing
                    // is reported.
                    eventTrigger[pIndex].GetComponent<MusicStation_Prop_Beatup_TouchNote>().PushEffect();
                    return;
                }
            }
            // Set only on this path, so a failed GetIsCorrect check leaves the previous value.
            checkTempo = judge + 7;
            if (!judge.ContainEqualss(MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS, MUSICSTATION_TOUCH_TEMPO_JUDGE.NONE))
            {
                CrownHelper.CheckActiveBomb(musicStation);
            }
        }
        if (beatupNote != null)
        {
            // Storing the judge removes the note from later Touch candidates and from
            // FadeoutNote's MISS.
            beatupNote.judge = judge;
        }
        musicStation.beatup_NoteBoard.SetTempoTouch();
        if (beatupNote != null)
        {
            HideNote(beatupNote);
        }
        // A MISS resets the combo and turns off the beat-up effect.
        if (judge == MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS)
        {
            eventTrigger[pIndex].GetComponent<MusicStation_Prop_Beatup_TouchNote>().FailEffect();
            musicStation.comboPerfect = 0;
            musicStation.SetBeatupEffect(false);
        }
        else
        {
            eventTrigger[pIndex].GetComponent<MusicStation_Prop_Beatup_TouchNote>().SuccessEffect();
            // BAD neither adds to the combo nor resets it.
            if (judge != MUSICSTATION_TOUCH_TEMPO_JUDGE.BAD)
            {
                musicStation.comboPerfect++;
                // Sounds play at combo milestones. Wow plays at 50 and then every 100 up to 750;
                // 100, 300 and 500 have their own sounds, and 300 also turns the beat-up effect
                // on.
                switch (musicStation.comboPerfect)
                {
                    case 50:
                    case 150:
                    case 250:
                    case 350:
                    case 450:
                    case 550:
                    case 650:
                    case 750:
                        musicStation.PlaySFX(MusicStation.STAGE_SFX.HardCore_wow);
                        break;
                    case 100:
                        musicStation.PlaySFX(MusicStation.STAGE_SFX.HardCore_nice);
                        break;
                    case 300:
                        musicStation.PlaySFX(MusicStation.STAGE_SFX.HardCore_goodjob);
                        musicStation.SetBeatupEffect(true);
                        break;
                    case 500:
                        musicStation.PlaySFX(MusicStation.STAGE_SFX.HardCore_unbelievable);
                        break;
                }
            }
        }
        // The final judge is reported and stored as latestJudge.
        MusicStation.ResultTempoCallback resultTempoCallback = musicStation.resultTempoCallback;
        MUSICSTATION_TOUCH_TEMPO_JUDGE value = latestJudge = judge;
        resultTempoCallback(value, false, false);
        // The board gauge is driven by the current combo count.
        musicStation.beatup_NoteBoard.SetGauge(musicStation.comboPerfect);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShowBombEffect()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsTouchActivate()
    {
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ModifyTempoLine()
    {
    }
}
