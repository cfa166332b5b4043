/*
 * Runs one round of a rhythm note game and tracks its score. InsertDisc reads the music's timing
 * and builds the keynote sequence. SetControlMode picks the standard, bubble or beatup note board
 * and applies skins. PlayMusic resets the counters and starts the tempo coroutine and the music.
 * Each bar number passed to updateMadiCallback is routed by MusicStation_UpdateMadi into
 * countdown, song end, showtime, fever or normal/finish handling. Those handlers show boards and
 * report chabo start and end through callbacks, while judgements arriving on resultTempoCallback
 * update counters, combo and judge UI. The static fever and showtime flags are shared by every
 * instance, and Start must wire the handlers before any callback fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameLib;
using static GameLib.NetData;
using UnityEngine.UI;

public partial class MusicStation : MonoBehaviour
{
    [Serializable]
    public partial class MusicStationDisc
    {
        /// <summary>
        /// Music key passed to NetTable.GetMusicParam and NetTable.GetMusicTextParam in
        /// MusicInfo.SetMusicData.
        /// </summary>
        public string music;
        /// <summary>
        /// InsertDisc reads rows modeLevel - 1 of its offset tables, so the value must be 1, 2 or
        /// 3. The showtime and fever pickers treat any value other than 1 or 2 as 3.
        /// </summary>
        public int modeLevel;
        /// <summary>
        /// Code compares this against 2, 4 and 6 to choose how many keys and beatup buttons are
        /// active. Multiplied by 100, it picks showtime and fever keynote levels.
        /// </summary>
        public int keyType;
        public int difficulty;
        /// <summary>
        /// Index into chanceRank, which has seven entries, so it must stay between 0 and 6.
        /// </summary>
        public int chanceLevel;

        /// <summary>
        /// Leaves every field at its default. modeLevel 0 cannot be used by InsertDisc, because row
        /// modeLevel - 1 would be -1.
        /// </summary>
        public MusicStationDisc() { }

        /// <summary>
        /// Splits a two-digit mode code into its tens digit as keyType, while the other constructor
        /// keeps only the ones digit. For example, 42 gives keyType 4 and modeLevel 2.
        /// </summary>
        public MusicStationDisc(string pMusic, int pModeLevel, int pDifficulty, int pChanceLevel = 0) :
            this(pModeLevel / 10, pMusic, pModeLevel, pDifficulty, pChanceLevel)
        {

        }

        /// <summary>
        /// Takes keyType explicitly. pModeLevel may still be a two-digit code, because only its
        /// ones digit is stored.
        /// </summary>
        public MusicStationDisc(int pKeyType, string pMusic, int pModeLevel, int pDifficulty, int pChanceLevel = 0)
        {
            this.keyType = pKeyType;
            this.music = pMusic;
            // Only the ones digit is the level (1 to 3): 23 → 3.
            this.modeLevel = pModeLevel % 10;
            this.difficulty = pDifficulty;
            this.chanceLevel = pChanceLevel;
        }
    }

    /// <summary>
    /// Holds the timing values derived from the table's bpm, the bar range, song text, and the
    /// chabo counts that InsertDisc fills in.
    /// </summary>
    [Serializable]
    public class MusicStationMusicInfo : GameLib.BaseMusicParam
    {
        /// <summary>
        /// Seconds per beat, set by SetMusicData from bpm. ShowStartCount waits one beat between
        /// countdown digits.
        /// </summary>
        public float beat;
        /// <summary>
        /// Inclusive bar count from startMADI to finishMADI. InsertDisc keeps adding keynotes until
        /// the bars they use reach this number.
        /// </summary>
        public int totalMADI;
        public int startMADI;
        public int finishMADI;
        /// <summary>
        /// Seconds per bar (four beats). PlayMusic hands it to the tempo coroutine, and delayed
        /// judgements wait a seventh of it.
        /// </summary>
        public float timeMADI;
        public float danceSpeed;
        /// <summary>
        /// Reset to 0 by SetMusicData and increased once per keynote that InsertDisc appends, so
        /// after InsertDisc it equals keynoteParams.Count.
        /// </summary>
        public int totalChabo;
        /// <summary>
        /// Increased once for each full filling pass in InsertDisc that did not reach totalMADI.
        /// SetMusicData does not reset it.
        /// </summary>
        public int totalFinish;
        public string songname;
        public string artist;
        public string lyricists;
        public string composer;
        public string difficulty;

        public const float UNIT_SECOND = 60f;
        public const int BEAT_PER_MADI = 4;
        public const float DANCE_SPEED_PER = 120f;

        /// <summary>
        /// Must run before the keynote build, because InsertDisc reads totalMADI and increments
        /// totalChabo from the zero set here.
        /// </summary>
        public void SetMusicData(string pMusicKey, string pDifficulty)
        {
            var musicInfo = GameLib.NetTable.GetMusicParam(pMusicKey);
            this.key = musicInfo.key;
            this.bpm = musicInfo.bpm;
            // bpm is assigned first because beat, timeMADI and danceSpeed are derived from it. At
            // 120 bpm, beat is 0.5 s, timeMADI is 2 s and danceSpeed is 1.0. A bpm of 0 gives an
            // infinite beat through float division.
            this.beat = UNIT_SECOND / (float)this.bpm;
            this.timeMADI = this.beat * BEAT_PER_MADI;
            this.startMADI = musicInfo.startmadi;
            // An endmadi of 0 falls back to harfmadi. For example, startmadi 5, endmadi 0 and
            // harfmadi 40 give finishMADI 40 and totalMADI 36.
            this.finishMADI = (musicInfo.endmadi == 0) ? musicInfo.harfmadi : musicInfo.endmadi;
            this.totalMADI = this.finishMADI - this.startMADI + 1;
            this.danceSpeed = this.bpm / DANCE_SPEED_PER;
            this.time = musicInfo.time;
            this.build = musicInfo.build;
            var musicTextInfo = GameLib.NetTable.GetMusicTextParam(pMusicKey);
            this.songname = musicTextInfo.songname;
            this.lyricists = musicTextInfo.lyricists;
            this.composer = musicTextInfo.composer;
            this.artist = musicTextInfo.artist;
            this.difficulty = pDifficulty;
            // Zeroed here so the per-keynote increments in InsertDisc start from a clean count.
            this.totalChabo = 0;
        }
    }

    //-----------------------------------------------------
    // Variables - Control Platform
    //-----------------------------------------------------
    public MUSICSTATION_CONTROLL_MODE musicstationControlMode;
    public MusicStation_Prop_TouchTempo prop_TouchTempo;
    public MusicStation_Prop_NoteBoard standard_NoteBoard;
    public MusicStation_Bubble_NoteBoard bubble_NoteBoard;
    /// <summary>
    /// Points at whichever board SetControlMode chose last. Before the first SetControlMode call it
    /// is null, and the bar handlers dereference it.
    /// </summary>
    public IMusiStationNoteBoard prop_NoteBoard;
    public NoteSkinAsset[] noteSkins;
    public DecoSkinAsset noteBgSkin;
    public DecoSkinAsset inputSkin;
    public DecoSkinAsset judgeBarSkin;
    public DecoSkinAsset judgeEffSkin;
    /// <summary>
    /// Replaced by SetDecoSkin with the instantiated input prefab's keys, sorted by name. Indices 0
    /// and 1 are then used as the left and right key groups.
    /// </summary>
    public MusicStation_Prop_TouchNote[] prop_TouchNoteKeys;
    public MusicStation_Prop_Display_MusicInfo display_musicInfo;
    public MusicStation_Prop_Display_MusicReady display_musicReady;
    public MusicStationDisc musicstationDisc;
    public MusicStationMusicInfo musicInfo;
    /// <summary>
    /// InsertDisc replaces this with the AudioSource on this GameObject, adding one if none exists.
    /// </summary>
    public AudioSource musicPlayer;
    public AudioSource sfxPlayer;

    //-----------------------------------------------------
    // Variables - Instance
    //-----------------------------------------------------
    public List<KeynoteParam> keynoteParams = null;
    /// <summary>
    /// Rebuilt by SetSkillInfoList on every PlayMusic. ActiveSkill scans it in insertion order.
    /// </summary>
    private List<SkillParam> SkillList = new List<SkillParam>();
    public GameObject msg_finish;
    public GameObject msg_fever;
    public GameObject msg_showtime;
    public GameObject msg_beatup;
    public UISpriteText msg_judge_perfect_combo_count;
    public GameObject msg_judge_perfect;
    public GameObject msg_judge_great;
    public GameObject msg_judge_cool;
    public GameObject msg_judge_bad;
    public GameObject msg_judge_miss;
    /// <summary>
    /// All of these judgement counters are zeroed in PlayMusic. MusicStation_ResultTempoCallback
    /// increments them once per judged chabo.
    /// </summary>
    public int countFever = 0;
    public int comboPerfect = 0;
    public int maxComboPerfect = 0;
    public int countPerfect = 0;
    public int countGreat = 0;
    public int countCool = 0;
    public int countBad = 0;
    public int countMiss = 0;
    /// <summary>
    /// Set to 1 by a miss outside fever and showtime, and by a miss in a fever whose bar count is
    /// not 5. While it is above 0, the next normal or finish chabo is skipped instead of shown, and
    /// it is decremented.
    /// </summary>
    public int countMissPanelty = 0; // < chage Damage;
    /// <summary>
    /// After each non-miss judgement, overwritten with the standard board's current chance-note
    /// count.
    /// </summary>
    public int countNoteChance = 0; // < 쪽지시험 추가 점수
    /// <summary>
    /// Sum of the standard board's chance-note counts added on every non-miss judgement.
    /// </summary>
    public int countChance = 0; // < result display
    /// <summary>
    /// Last bar number received by MusicStation_UpdateMadi.
    /// </summary>
    public int currentMadi = 0;
    /// <summary>
    /// One-based position in keynoteParams. It is set to 1 at the countdown bar, and the code reads
    /// keynoteParams[Clamp(currentCHABO, 1, Count) - 1].
    /// </summary>
    public int currentCHABO = 0;
    public float beatupDanceGauge = 0f;
    /// <summary>
    /// Bar length handed to the tempo coroutine. It is timeMADI, or 0.01 s in fast play mode.
    /// </summary>
    public float madiPlayTime = 0f;
    /// <summary>
    /// Read through ChanceRank with musicstationDisc.chanceLevel as index. For example, chanceLevel
    /// 3 gives 0.3.
    /// </summary>
    public static readonly float[] chanceRank = { 0f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f };
    /// <summary>
    /// Beatup board heights chosen by keyType: 2 or less gives 150, 3 or 4 gives 271, above 4 gives
    /// 392.
    /// </summary>
    public static readonly float[] beatupBoardSizeRank = { 150f, 271f, 392f };
    public float ChanceRank { get { return chanceRank[musicstationDisc.chanceLevel]; } }
    /// <summary>
    /// True while a miss penalty is pending. The normal and finish handlers then skip showing the
    /// next board.
    /// </summary>
    public bool isCurrentMadiSkip { get { return (countMissPanelty > 0); } }

    /// <summary>
    /// When true, InsertDisc does not add an AudioListener to this object.
    /// </summary>
    public bool isTiny = false;
    public bool isPlaying = false;
    /// <summary>
    /// Shortens the bar length passed to the tempo coroutine to 0.01 s.
    /// </summary>
    public bool isFastPlayMode = false;
    public bool isPaused = false;
    public bool isAutoKeyNote = false;
    /// <summary>
    /// Makes the touch keys render pressed and non-interactive. In SetSkillInfoList it enables the
    /// fallback that keeps only Auto crown skills.
    /// </summary>
    public bool isCrownAutoNote = false;
    /// <summary>
    /// Hides input buttons, suppresses the miss sound, and returns from the judgement handler
    /// before any judge UI is shown.
    /// </summary>
    public bool isObserverMode = false;
    /// <summary>
    /// Cleared at the end of BombEvent.
    /// </summary>
    public bool isBomb = false;
    public bool isClassicRule = false; // 미드나잇 광란
    public static bool isChanceMode = false;

    //-----------------------------------------------------
    // Mode - showtime
    //-----------------------------------------------------
    public KeynoteParam[] showtimeKeynoteParams = null;
    /// <summary>
    /// Static backing for isShowtime, so it is shared across instances and outlives them. Start
    /// resets it to false.
    /// </summary>
    public static bool isShowtimeMode = false;
    /// <summary>
    /// Upper bound on the number of showtime chabos built when showtime starts.
    /// </summary>
    public const int SHOWTIME_CHABO_COUNT = 3;

    /// <summary>
    /// Setting true clamps the remaining chabo count, resets showtime steps and the miss penalty,
    /// picks one keynote per remaining chabo, then fires SHOWTIME_START. Setting false only clears
    /// the flag.
    /// </summary>
    public virtual bool isShowtime
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get
        {
            return isShowtimeMode;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        set
        {
            isShowtimeMode = value;
            if (isShowtimeMode == true)
            {
                // Showtime covers at most three chabos and never more than remain in the song.
                // With totalChabo 30, currentCHABO 29 gives 1, while currentCHABO 20 is clamped to
                // 3.
                remainShowtimeChabo = Mathf.Clamp(musicInfo.totalChabo - currentCHABO, 0, SHOWTIME_CHABO_COUNT);
                showtimeStep = default(int);
                showtimeToggleStep = default(int);
                countMissPanelty = 0;
                // Per-slot level offsets for modeLevel 1, 2 and anything else.
                int[] offset = (musicstationDisc.modeLevel == 1) ? new[] { 5, 5, 5 } :
                                    ((musicstationDisc.modeLevel == 2) ? new[] { 6, 7, 7 } : new[] { 8, 9, 9 });

                showtimeKeynoteParams = new KeynoteParam[remainShowtimeChabo];
                var tempList = new List<KeynoteParam>();
                var orgList = NetTable.GetKeynoteList();
                // Keeps only keynotes with a level from 100 to 998, where the hundreds digit
                // carries the key type.
                for (int i = 0; i < orgList.Count; i++)
                {
                    var orgParam = orgList[i];
                    if (orgParam.level > 99 && orgParam.level < 999)
                        tempList.Add(orgParam);
                }

                for (int j = 0; j < remainShowtimeChabo; j++)
                {
                    // For keyType 4, modeLevel 2 and slot 1, this gives 7 + 400 = 407.
                    var level = offset[j] + (musicstationDisc.keyType * 100);
                    var pidxedList = new List<KeynoteParam>();
                    for (int k = 0; k < tempList.Count; k++)
                    {
                        if (tempList[k].level == level)
                            pidxedList.Add(tempList[k]);
                    }

                    // Sorting by id gives a fixed order, so a given random index always maps to
                    // the same keynote.
                    pidxedList.Sort((x, y) => x.id.CompareTo(y.id));
                    // Requires at least one keynote at this level. Random.Range(0, 0) returns 0,
                    // and indexing an empty list would throw.
                    var offsetRandom = UnityEngine.Random.Range(0, pidxedList.Count);
                    showtimeKeynoteParams[j] = pidxedList[offsetRandom];
                    // Removes every candidate with the same note pattern as the pick, so later
                    // slots cannot repeat it.
                    tempList.RemoveAll((x) => (x.note.Equals(showtimeKeynoteParams[j].note)));
                }

                // Fires after the array is filled, so handlers see the chosen keynotes.
                // stateCallback is invoked without a null check.
                stateCallback(MUSICSTATION_STATE.SHOWTIME_START);
            }
        }
    }

    /// <summary>
    /// Counted down by UpdateMadi_ShowTime after each judged showtime chabo. Showtime ends when it
    /// reaches 0.
    /// </summary>
    public int remainShowtimeChabo = default(int);
    /// <summary>
    /// Index of the next showtime keynote to show. It is advanced in the show bar and reset to 0
    /// when showtime ends.
    /// </summary>
    public int showtimeStep = default(int);
    /// <summary>
    /// Alternates between 0, the bar that shows a board, and 1, the bar that judges it.
    /// </summary>
    public int showtimeToggleStep = default(int);

    //-----------------------------------------------------
    // Mode - witch fever
    //-----------------------------------------------------
    public static bool isFeverMode = false;
    /// <summary>
    /// Read-only static view of isFeverMode, used by the miss-penalty and finish-banner checks.
    /// </summary>
    public static bool isFever
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get
        {
            return isFeverMode;
        }
    }
    /// <summary>
    /// Fever boards built by SetFeverStatus. The chabo levels reported during fever still come from
    /// keynoteParams.
    /// </summary>
    public KeynoteParam[] feverKeynoteParams = null;
    /// <summary>
    /// Counts fever bars. Bar 0 only shows a board, and later bars first judge the previous board
    /// after a delay.
    /// </summary>
    public int feverStep = default(int);
    /// <summary>
    /// In UpdateMadi_Finish it steps through 0 to 4 over the five bars of a finish chabo. Fever
    /// bars also advance it.
    /// </summary>
    public int finishStep = default(int);
    /// <summary>
    /// 0 on the bar that shows a normal chabo and 1 on the bar that judges it.
    /// </summary>
    public int normalStep = default(int);
    /// <summary>
    /// Overwritten by every SetFeverStatus call. The call that turns fever off resets it to 5
    /// through the default argument.
    /// </summary>
    public int FEVER_MADI_COUNT = 5;

    /// <summary>
    /// Turning fever on counts it, resets feverStep, clears the miss penalty when the fever is five
    /// bars long, builds FEVER_MADI_COUNT boards from three level groups, then fires FEVER_START.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SetFeverStatus(bool pFeverMode, int pFeverMadiCnt = 5)
    {
        // Assigned before the mode check, so SetFeverStatus(false) also sets the count back to
        // pFeverMadiCnt, which defaults to 5.
        FEVER_MADI_COUNT = pFeverMadiCnt;
        isFeverMode = pFeverMode;
        if (isFeverMode == true)
        {
            countFever++;
            feverStep = default(int);
            if (pFeverMadiCnt == 5)
                countMissPanelty = 0;

            // Level offsets for the three groups of fever boards, chosen by modeLevel.
            int[] offset = (musicstationDisc.modeLevel == 1) ? new[] { 3, 3, 3 } :
                                ((musicstationDisc.modeLevel == 2) ? new[] { 4, 5, 6 } : new[] { 5, 6, 7 });

            var tempList = new List<KeynoteParam>();
            var orgList = NetTable.GetKeynoteList();
            for (int i = 0; i < orgList.Count; i++)
            {
                var orgParam = orgList[i];
                if (orgParam.level > 99 && orgParam.level < 999)
                    tempList.Add(orgParam);
            }
            // Sized to the fever bar count and filled in three consecutive runs, one run per
            // offset level.
            feverKeynoteParams = new KeynoteParam[FEVER_MADI_COUNT];

            var currentOffset = default(int);
            for (int j = 0; j < offset.Length; j++)
            {
                var level = offset[j] + (musicstationDisc.keyType * 100);
                var pidxedList = new List<KeynoteParam>();
                for (int k = 0; k < tempList.Count; k++)
                {
                    if (tempList[k].level == level)
                        pidxedList.Add(tempList[k]);
                }

                pidxedList.Sort((x, y) => x.id.CompareTo(y.id));
                // Splits the slots across the three groups. For 5 bars the base is 1 and the extra
                // goes to groups 1 and 2, giving 1, 2, 2. For 4 bars the extra goes to group 0,
                // giving 2, 1, 1. For 7 bars this gives 3, 2, 2.
                var orgOffsetMd = (FEVER_MADI_COUNT / offset.Length);
                var sumOffsetMd = (FEVER_MADI_COUNT == 5)
                    ? (((offset.Length - (FEVER_MADI_COUNT % offset.Length)) > j) ? 0 : 1)
                    : (((FEVER_MADI_COUNT % offset.Length) > j) ? 1 : 0);
                var finalOffsetMd = orgOffsetMd + sumOffsetMd;
                var finOffset = currentOffset + finalOffsetMd;
                for (int j2 = currentOffset; j2 < finOffset; j2++)
                {
                    // Each slot draws from the remaining candidates of its level. Because picks
                    // remove candidates, a level needs at least as many distinct note patterns as
                    // the slots it fills.
                    var offsetRandom = UnityEngine.Random.Range(0, pidxedList.Count);
                    feverKeynoteParams[j2] = pidxedList[offsetRandom];
                    // The lambda runs inside RemoveAll, so it reads j2 for the slot that was just
                    // filled.
                    tempList.RemoveAll((x) => (x.note.Equals(feverKeynoteParams[j2].note)));
                }

                // The next group starts writing right after this group's last slot.
                currentOffset = finOffset;
            }

            stateCallback(MUSICSTATION_STATE.FEVER_START);
        }
    }

    //-----------------------------------------------------
    // Mode - completed game
    //-----------------------------------------------------

    private CameraShake[] cameraShakes;
    /// <summary>
    /// Created once by CreateBombEffect when a bomb skill is present, then shown and hidden by
    /// BombEvent.
    /// </summary>
    private GameObject bombEffect;

    //-----------------------------------------------------
    // SFX
    //-----------------------------------------------------
    public enum STAGE_SFX
    {
        /// <summary>
        /// PlaySFX casts these values to int to index sfxClips, so the clip array must follow this
        /// order. MusicStation_NoteResult adds pNote.seq to ingame_Keynote_01, so seq 0 to 8 maps
        /// to Keynote_01 to Keynote_09.
        /// </summary>
        ingame_finish_effect, // 0
        Ingame_intro, // 1
        ingame_judgement_b, // 2
        ingame_judgement_c, // 3
        ingame_judgement_g, // 4
        ingame_judgement_m, // 5
        ingame_judgement_p1, // 6
        ingame_judgement_p2, // 7
        ingame_judgement_p3, // 8
        ingame_Keynote_01, // 9
        ingame_Keynote_02, // 10
        ingame_Keynote_03, // 11
        ingame_Keynote_04, // 12
        ingame_Keynote_05, // 13
        ingame_Keynote_06, // 14
        ingame_Keynote_07, // 15
        ingame_Keynote_08, // 16
        ingame_Keynote_09, // 17
        ingame_Keynote_fail, // 18
        ingame_voice_ready, // 19
        ingame_voice_start, // 20
        ingame_BKeynote_01, // 21
        ingame_BKeynote_02, // 22
        ingame_BKeynote_03, // 23
        ingame_BKeynote_04, // 24
        ingame_BKeynote_05, // 25
        ingame_BKeynote_06, // 26
        ingame_BKeynote_07, // 27
        ingame_BKeynote_08, // 28
        ingame_BKeynote_09, // 29
        HardCore_Perfect, // 30
        HardCore_Normal, // 31
        HardCore_Miss, // 32
        HardCore_nice, // 33
        HardCore_goodjob, // 34
        HardCore_unbelievable, // 35
        HardCore_wow, // 36
    }
    /// <summary>
    /// Indexed by (int)STAGE_SFX. It needs at least as many entries as the highest value played.
    /// </summary>
    public AudioClip[] sfxClips = null;

    /// <summary>
    /// When true, the first showtime bar judges and closes the chabo left open by fever before
    /// showing the first showtime board.
    /// </summary>
    public bool isFeverToShowtime = false;

    //-----------------------------------------------------
    // 투게더 모드
    //-----------------------------------------------------
    [SerializeField]
    public bool isPvp = false;
    public MusicStation_Prop_BeatupTouchTempo prop_BeatupTempo;
    public MusicStation_Beatup_NoteBoard beatup_NoteBoard;
    public RectTransform trBeatupBG;
    public MusicStation_Prop_Beatup_TouchNote[] prop_BeatupTouchNoteKeys;
    /// <summary>
    /// Six beatup buttons: 0 and 1 are always shown, 2 and 3 need keyType above 2, and 4 and 5 need
    /// keyType above 4.
    /// </summary>
    public GameObject[] objBeatupButton;
    public GameObject[] msg_judge_beatup_effect;
    public static bool isCoupleMode = false;
    /// <summary>
    /// Supplies keynote indices in InsertDisc when enabled. For bubble mode, SetControlMode
    /// replaces it when it is missing or disabled.
    /// </summary>
    public RandomIndexGenerator randomIndexer =null;

    //-----------------------------------------------------
    // Call - back function
    //-----------------------------------------------------
    public delegate void StateCallback(MUSICSTATION_STATE pState);
    /// <summary>
    /// Receives the bar number. Start subscribes MusicStation_UpdateMadi, which drives all per-bar
    /// play logic.
    /// </summary>
    public delegate void UpdateMadiCallback(int pCurrentMadi, int pCurrentAni);
    public delegate void ResultNoteCallback(MusicStation_Prop_Note pNote, bool pIsSuccess, bool pIsFinish, bool pIsChance);
    public delegate void ResultTempoCallback(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, bool pisBomb, bool pIsFinish);
    public delegate void StartChaboCallback(int pLevel, int pCurrentChabo, int pTotalChabo, bool pIsFinish);
    public delegate void EndChaboCallback(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, int pLevel, int pCurrentChabo, bool pIsFinish);
    /// <summary>
    /// Multicast delegates. Start adds this class's handlers with +=, and most call sites invoke
    /// them without a null check, so Start must have run first.
    /// </summary>
    public StateCallback stateCallback;
    public UpdateMadiCallback updateMadiCallback;
    public StartChaboCallback startChaboCallback;
    public ResultNoteCallback resultNoteCallback;
    public ResultTempoCallback resultTempoCallback;
    public EndChaboCallback endCahboCallback;

    //-----------------------------------------------------
    // Enum
    //-----------------------------------------------------
    public enum MUSICSTATION_STATE
    {
        IDLE = 0,
        INSERT_DISC = 1,
        DISPLAYING_MUSIC_INFO = 2,
        DISPLAYING_MUSIC_READY = 3,
        DISPLAYING_MUSIC_PLAYING = 4,
        FINISH_START = 5,
        FINISH_END = 6,
        FEVER_START = 7,
        FEVER_END = 8,
        SHOWTIME_START = 9,
        SHOWTIME_END = 10,
        DISPLAYING_MUSIC_END = 11,
        DISPLAYING_UI_SHOWING = 12,
        DISPLAYING_UI_HIDING = 13,
        COUNTDOWN_END = 14
    }

    //-----------------------------------------------------
    // Utility
    //-----------------------------------------------------
    //-----------------------------------------------------
    // Utility - Diary
    //-----------------------------------------------------
    protected void LogState(string currentCheckMent, int currentChabo, int totalChabo, int keynoteIdx, KeynoteParam[] targetKeynoteParam)
    {
    }

    /// <summary>
    /// Empty body. LogState calls here have no effect beyond evaluating their arguments, such as
    /// the clamped indices.
    /// </summary>
    protected void LogState(string currentCheckMent, int currentChabo, int totalChabo, int keynoteIdx, List<KeynoteParam> targetKeynoteParam)
    {
    }

    /// <summary>
    /// Builds a judgement summary through the empty params overload.
    /// </summary>
    protected void LogJudge()
    {
        LogState(false, "X-Perfect - {0},  Perfect - {1},  Great - {2},  Cool - {3},  Bad - {4},  Miss - {5}", comboPerfect, countPerfect, countGreat, countCool, countBad, countMiss);
    }

    /// <summary>
    /// Empty body, as with the other LogState overloads.
    /// </summary>
    protected void LogState(bool bWarning, string currentCheckMent, params object[] checkList)
    {
    }

    //-----------------------------------------------------
    // More Check Point
    // - [in game - finish / miss] check
    // * finish is not display state
    // * finish is not number of chabo goal
    //-----------------------------------------------------
    public virtual bool isFinish
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get
        {
            // True at currentCHABO 21, 38, 55 and so on (21 + 17k). These are exactly the
            // positions where InsertDisc placed a five-bar keynote: 4 opening keynotes, then 16
            // two-bar keynotes and one five-bar keynote per pass.
            return ((currentCHABO >= 16 * 1 + 5) && (Mathf.Clamp(currentCHABO - (16 * 1 + 5), 0, 1000) % 17 == 0));
        }
    }

    public virtual bool isFeverChabo
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get
        {
            // In the shown code this simply mirrors the static fever flag.
            return isFever;
        }
    }

    public virtual int currentFinishChabo
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get
        {
            // Counts the finish chabos reached so far. 20 gives 0, 21 gives 17 / 17 = 1, 37 gives
            // 33 / 17 = 1 and 38 gives 2.
            return (currentCHABO >= (16 * 1 + 5)) ? (Mathf.Clamp(currentCHABO - 4, 0, 1000) / 17) : 0;
        }
    }

    //-----------------------------------------------------
    // Functions
    //-----------------------------------------------------
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual void InsertDisc(MusicStationDisc pMusicStationDisc, RandomIndexGenerator pRandomGenerator)
    {
        // Loads the music table on demand, then fills musicInfo and builds keynoteParams. It takes
        // four opening keynotes, then repeats passes of sixteen two-bar keynotes plus one five-bar
        // keynote until the bars used reach totalMADI. Then it sets key visibility and loads the
        // clip.
        if (NetTable.IsMusicListNull() == true)
            NetTable.LoadForce(true);

        // Stored before the build because everything below reads musicstationDisc, and
        // SetControlMode in beatup mode reads keyType from it later.
        musicstationDisc = pMusicStationDisc;
        randomIndexer = pRandomGenerator;

        //---------------------------------------------------------------------
        // Call - start
        //---------------------------------------------------------------------
        musicInfo.SetMusicData(musicstationDisc.music, "Easy");
        // Table lookups treat key type 6 as 4, while the key activation below still tests the raw
        // keyType.
        var keytype = (musicstationDisc.keyType == 6) ? 4 : musicstationDisc.keyType;
        // Rows are modeLevel 1 to 3, and columns are the levels of the four opening keynotes.
        var phaseOffset = new[,] {
            { 1, 1, 2, 2 },
            { 1, 2, 3, 3 },
            { 2, 3, 4, 5 }
        };
        // Rows are modeLevel 1 to 3. Columns 0 to 3 are levels for batches of four keynotes, and
        // column 4 is keytype*10+modeLevel, which is looked up with difficulty 0. For keytype 4
        // and modeLevel 2, column 4 is 42.
        var chaboOffset = new[,] {
            { 3, 4, 5, 5, (keytype * 10 + musicstationDisc.modeLevel) },
            { 4, 5, 6, 7, (keytype * 10 + musicstationDisc.modeLevel) },
            { 6, 7, 8, 9, (keytype * 10 + musicstationDisc.modeLevel) }
        };
        // Bars consumed so far: 2 per ordinary keynote and 5 per column-4 keynote.
        int totalMadi = 0;

        var keynoteList = new List<KeynoteParam>();
        // Restarts the shared generator's offset so the same generator yields the same sequence
        // for each disc.
        randomIndexer.latestOffset = 0;
        for (int i = 0; i < 4; i++)
        {
            var keynotes = NetTable.GetKeynoteParamList(musicstationDisc.difficulty, phaseOffset[musicstationDisc.modeLevel - 1, i], keytype);
            keynotes.Sort((x, y) => x.id.CompareTo(y.id));
            // Uses UnityEngine.Random unless the generator is enabled. The list is sorted by id
            // first, so a given index picks the same keynote either way.
            var idx = (!randomIndexer.isEnabled) ?
                            UnityEngine.Random.Range(0, keynotes.Count) :
                            randomIndexer.GetValue(randomIndexer.latestOffset, keynotes.Count);
            // Opening picks use a fresh list each time, so two opening slots can pick the same
            // keynote.
            keynoteList.Add(keynotes[idx]);
            musicInfo.totalChabo++;
            totalMadi += 2;
        }

        var isFilled = false;
        // Example for totalMADI 36: the opening keynotes use 8 bars, columns 0 to 2 add 24 to
        // reach 32, and two column-3 picks reach 36 and stop. totalFinish stays 0. With totalMADI
        // 60, the first pass ends at 45, totalFinish becomes 1, and the second pass fills at 61.
        while (isFilled == false)
        {
            // The isFilled test in both loops lets filling stop in the middle of a pass.
            for (int i = 0; i < 5 && isFilled == false; i++)
            {
                // The column-4 lookup uses difficulty 0 instead of the disc's difficulty.
                var keynotes = NetTable.GetKeynoteParamList(i == 4 ? 0 : musicstationDisc.difficulty, chaboOffset[musicstationDisc.modeLevel - 1, i], keytype);
                keynotes.Sort((x, y) => x.id.CompareTo(y.id));
                if (i == 4)
                {
                    var idx = (!randomIndexer.isEnabled) ? UnityEngine.Random.Range(0, keynotes.Count) :
                                randomIndexer.GetValue(randomIndexer.latestOffset, keynotes.Count);
                    keynoteList.Add(keynotes[idx]);
                    musicInfo.totalChabo++;
                    totalMadi += 5;
                    // The five-bar keynote may overshoot totalMADI. The loop only requires
                    // reaching it.
                    isFilled = (totalMadi >= musicInfo.totalMADI);
                }
                else
                {
                    for (int j = 0; j < 4 && isFilled == false; j++)
                    {
                        var idx = (!randomIndexer.isEnabled) ? UnityEngine.Random.Range(0, keynotes.Count) :
                                    randomIndexer.GetValue(randomIndexer.latestOffset, keynotes.Count);
                        keynoteList.Add(keynotes[idx]);
                        // Removing each pick keeps a batch of four from repeating a keynote. It
                        // also means a level needs at least four entries, because an empty list
                        // cannot be indexed.
                        keynotes.RemoveAt(idx);
                        musicInfo.totalChabo++;
                        totalMadi += 2;
                        isFilled = (totalMadi >= musicInfo.totalMADI);
                    }
                }
            }

            // Only a pass that ended unfilled is counted.
            if (isFilled == false)
                musicInfo.totalFinish++;
        }

        // From here on, the bar handlers read this list through currentCHABO.
        keynoteParams = keynoteList;

        // Keys 2 and 3 are shown only for keyType exactly 4.
        prop_TouchNoteKeys[2].gameObject.SetActive(pMusicStationDisc.keyType == 4);
        prop_TouchNoteKeys[3].gameObject.SetActive(pMusicStationDisc.keyType == 4);

        if (isPvp)
        {
            // Beatup rows and buttons follow the same keyType thresholds and board heights as
            // SetControlMode's beatup branch.
            prop_BeatupTouchNoteKeys[2].transform.parent.gameObject.SetActive(pMusicStationDisc.keyType > 2);
            prop_BeatupTouchNoteKeys[4].transform.parent.gameObject.SetActive(pMusicStationDisc.keyType > 4);
            objBeatupButton[2].SetActive(pMusicStationDisc.keyType > 2);
            objBeatupButton[3].SetActive(pMusicStationDisc.keyType > 2);
            objBeatupButton[4].SetActive(pMusicStationDisc.keyType > 4);
            objBeatupButton[5].SetActive(pMusicStationDisc.keyType > 4);
            trBeatupBG.sizeDelta = new Vector2(trBeatupBG.sizeDelta.x, pMusicStationDisc.keyType <= 4 ? pMusicStationDisc.keyType <= 2 ? beatupBoardSizeRank[0] : beatupBoardSizeRank[1] : beatupBoardSizeRank[2]);
        }

        // Prefers the AudioSource on this GameObject over the inspector value. A newly added
        // source does not auto-play, so playback waits for PlayMusic.
        musicPlayer = GetComponent<AudioSource>();
        if (musicPlayer == null)
        {
            musicPlayer = gameObject.AddComponent<AudioSource>();
            musicPlayer.playOnAwake = false;
        }

        // Tiny stations get no AudioListener of their own.
        if(isTiny == false && GetComponent<AudioListener>() == null)
            gameObject.AddComponent<AudioListener>();

        // The clip is loaded from the freshly filled musicInfo, so SetMusicData must have run
        // first.
        musicPlayer.clip = ResourceManager.LoadMusic(musicInfo);
        //---------------------------------------------------------------------
        // Call - end
        //---------------------------------------------------------------------
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public IEnumerator ShowMusicInfo()
    {
        // Unlike most call sites, this one checks stateCallback for null before invoking it.
        if (stateCallback != null)
        {
            stateCallback(MUSICSTATION_STATE.DISPLAYING_MUSIC_INFO);
        }

        display_musicInfo.Turn = true;
        var strControlLevel = string.Empty;
        if (musicstationControlMode == MUSICSTATION_CONTROLL_MODE.STANDARD)
        {
            // Builds a two-digit text key from keyType*10+modeLevel. keyType 4 and modeLevel 2
            // give suffix "42". The bubble and beatup branches use their own key prefixes.
            strControlLevel = GameLib.NetTable.GetUITxt(string.Format("pvp_gameroom_setting_notelevel_{0:D2}", musicstationDisc.keyType * 10 + musicstationDisc.modeLevel));
        }
        else if (musicstationControlMode == MUSICSTATION_CONTROLL_MODE.BUBBLE)
        {
            strControlLevel = GameLib.NetTable.GetUITxt(string.Format("pvp_gameroom_setting_notelevel_b_{0:D2}", musicstationDisc.keyType * 10 + musicstationDisc.modeLevel));
        }
        else if (musicstationControlMode == MUSICSTATION_CONTROLL_MODE.BEATUP)
        {
            strControlLevel = GameLib.NetTable.GetUITxt(string.Format("pvp_gameroom_setting_notelevel_t_{0:D2}", musicstationDisc.keyType * 10 + musicstationDisc.modeLevel));
        }
        else
        {
            // Any other control mode shows a literal placeholder.
            strControlLevel = "???";
        }

        // Waits for the info panel's own coroutine to finish before turning the panel off.
        yield return StartCoroutine(display_musicInfo.Show(musicInfo.songname, musicInfo.artist, musicInfo.lyricists, musicInfo.composer, strControlLevel, musicInfo.bpm, musicInfo.time));
        display_musicInfo.Turn = false;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void PlayMusic(CrownHelper.CrownType pType, bool pIgnoreTimeScale = false)
    {
        // Zeroes the round's counters. Step counters and currentCHABO are reset again at the
        // countdown bar in UpdateMadi_BeforeStart.
        countNoteChance = default(int);
        countChance = default(int);
        currentCHABO = default(int);
        currentMadi = default(int);
        countMissPanelty = default(int);
        countMiss = default(int);
        countBad = default(int);
        countCool = default(int);
        countGreat = default(int);
        countPerfect = default(int);
        maxComboPerfect = default(int);
        comboPerfect = default(int);
        countFever = default(int);

        if (isPvp && (musicstationControlMode == MUSICSTATION_CONTROLL_MODE.BEATUP))
        {
            // Both branches compute the same bar length. They differ only in which tempo component
            // runs the coroutine.
            madiPlayTime = (isFastPlayMode == false) ? musicInfo.timeMADI : 0.01f;
            // The coroutine is started on the tempo component, so it belongs to that component's
            // lifetime, not this one's.
            prop_BeatupTempo.StartCoroutine(prop_BeatupTempo.StartTempo(madiPlayTime, this, pIgnoreTimeScale));
        }
        else
        {
            madiPlayTime = (isFastPlayMode == false) ? musicInfo.timeMADI : 0.01f;
            prop_TouchTempo.StartCoroutine(prop_TouchTempo.StartTempo(madiPlayTime, this, pIgnoreTimeScale));
        }

        // Skills are loaded before playback starts, because judgement code may query ActiveSkill
        // as soon as the tempo runs.
        SetSkillInfoList(GameLib.NetManager.user, pType);
        musicPlayer.Play();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void SetSkillInfoList(User pUser, CrownHelper.CrownType pType)
    {
        // Cleared first so repeated PlayMusic calls do not stack skills.
        SkillList.Clear();
		// A grade-off stage returns with an empty list. Camera shake and bomb effect setup are
		// skipped as well.
		if(BaseStageForm<NetStageForm>.EnterTo.isGradeOff)
			return;

        var data = pUser.GetCrownData(pType);
        if (data != null)
        {
            // A null skill array from the table is treated as empty. Each entry is wrapped through
            // SkillParam.CreateSkill with this station.
            SkillList.AddRange((NetTable.GetSKillsInfo(data.skill_ids) ?? new SkillParam[0]).Select(x => SkillParam.CreateSkill(x, this)));
        }
        else if (isCrownAutoNote)
        {
            // Used only when pUser has no crown data and auto notes are on. It reads the logged-in
            // user instead and keeps only Auto skills.
            data = GameLib.NetManager.user.GetCrownData(pType);
            if (data != null)
            {
                SkillList.AddRange((NetTable.GetSKillsInfo(data.skill_ids) ?? new SkillParam[0]).Where(x => x.effect_number == 
                    CrownHelper.CrownEffect.Auto).Select(x => SkillParam.CreateSkill(x, this)));
            }
        }

        // Any one Bomb skill enables camera shake and the bomb effect.
        var isSkillBomb = false;
        for (int i = 0; i < SkillList.Count; i++)
        {
            if (SkillList[i].effect_number == CrownHelper.CrownEffect.Bomb)
            {
                isSkillBomb = true;
                break;
            }
        }

        SetCameraShake(isSkillBomb);
        CreateBombEffect(isSkillBomb);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void SetCameraShake(bool pisSkillBomb)
    {
        // Shake components are collected once. Later calls keep the existing array, and without a
        // bomb skill the array stays null.
        if (pisSkillBomb == false || cameraShakes != null)
            return;

        // The quality check disables shake entirely, so cameraShakes stays null.
        if (DynamicEnvironment.isQualityTypeCheck())
            return;

        // Adds or reuses a CameraShake on every camera whose depth is strictly between 0 and 92.
        cameraShakes = Camera.allCameras.Where(cam => cam.depth > 0.0f).Where(cam => cam.depth < 92.0f).Select(cam => cam.GetorAddComponent<CameraShake>()).ToArray();
        // Starts with smoothing off until ChangeShakeOption is called.
        ChangeShakeOption(false, false);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void CreateBombEffect(bool pisSkillBomb)
	{
		// Forwards the flag to the active tempo component even when it is false.
		if (musicstationControlMode == MUSICSTATION_CONTROLL_MODE.BEATUP) {
			prop_BeatupTempo.CreateBombEffect (pisSkillBomb);
		} else {
			prop_TouchTempo.CreateBombEffect (pisSkillBomb);
		}

		// Built at most once and reused by later BombEvent calls.
		if (pisSkillBomb == true &&
			bombEffect == null) {
			bombEffect = ResourceManager.Instantiate (ResourceManager.LoadTrainerEffect ("eff_crown_boom"), msg_judge_perfect.transform.parent);
			bombEffect.transform.localScale = Vector3.one * 330f;
			bombEffect.transform.localPosition = new Vector3 (300f, 150f);
			// Children get the same layer as the root so the whole effect renders on the station's
			// layer.
			bombEffect.layer = LayerMask.NameToLayer ("UI_MUSICSTATION");
			bombEffect.transform.TransformChildEvent ((Transform child) => {
				child.gameObject.layer = bombEffect.layer;
			});
			// Hidden until BombEvent shows it.
			bombEffect.SetActive (false);
		}
	}

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public float ActiveSkillNonSub(CrownHelper.CrownEffect pCheckMainType, params object[] pParam)
    {
        // Passes subtype -1 and a NaN default, so callers detect "no skill fired" with
        // float.IsNaN, because NaN never equals itself.
        return ActiveSkill(pCheckMainType, -1, float.NaN, pParam);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public float ActiveSkill(CrownHelper.CrownEffect pCheckMainType, int pSubType, float defalut_value = float.NaN, params object[] pParam)
    {
        // Returns the value of the first skill whose ActiveSkill gives a non-null value that
        // Checking accepts. If none does, it returns defalut_value.
        for (int i = 0; i < SkillList.Count; i++)
        {
            var data = SkillList[i];
            var result = data.ActiveSkill(pCheckMainType, pSubType, pParam);
            // pParam is passed by ref, so Checking can replace the argument array that later
            // skills see.
            if (result != null && data.Checking(result.Value, ref pParam))
            {
                return result.Value;
            }
        }

        return defalut_value;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void BombEvent()
	{
		// Requires bombEffect, which exists only after a bomb skill was found in SetSkillInfoList.
		ReqCameraShake (20f, 0.5f);
		bombEffect.SetActive(true);
		// The effect is hidden again by the callback passed to GameTimer.CallInterval with 1
		// second.
		GameLib.GameTimer.CallInterval (this, 1f, () => {
			bombEffect.SetActive (false);
		});

		if (musicstationControlMode == MUSICSTATION_CONTROLL_MODE.BEATUP) {
			prop_BeatupTempo.ShowBombEffect();
		} else {
			prop_TouchTempo.ShowBombEffect ();
		}

		// Clears the pending bomb flag once the effect has been played.
		isBomb = false;
	}

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void ReqCameraShake(float amount, float duration)
    {
        // Skipped under the same quality check that kept SetCameraShake from collecting cameras.
        if (DynamicEnvironment.isQualityTypeCheck() == true)
            return;

        cameraShakes.ArrayEvent(cs => cs.ShakeCamera(amount, duration));
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void ChangeShakeOption(bool pisShakeSmooth, bool pisShakeSmoothEnd)
    {
        // Applies both smoothing flags to every collected shake component.
        cameraShakes.ArrayEvent(cs => {
            cs.isSmoothEnding = pisShakeSmoothEnd;
            cs.smooth = pisShakeSmooth;
        });
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void MusicStation_State(MUSICSTATION_STATE pState)
    {
        // Subscribed to stateCallback in Start. It turns state changes into banners, sounds, UI
        // slides and the isPlaying flag.
        switch (pState)
        {
            default:
                break;

            //-----------------------------------------------------
            // Game state - Show time UI
            //-----------------------------------------------------
            case MUSICSTATION_STATE.SHOWTIME_START:
                msg_showtime.SetActive(true);
                // The banner stays for 2 s, then slides 200 units right over 2 s.
                LeanTween.moveX(msg_showtime, msg_showtime.transform.position.x + 200f, 2.0f).setDelay(2.0f);
                break;

            case MUSICSTATION_STATE.SHOWTIME_END:

                break;

            case MUSICSTATION_STATE.DISPLAYING_UI_SHOWING:
                break;

            case MUSICSTATION_STATE.DISPLAYING_UI_HIDING:
                
                break;

            case MUSICSTATION_STATE.COUNTDOWN_END:
                // In beatup versus mode, the board only appears once the countdown has finished.
                if (isPvp == true && musicstationControlMode == MUSICSTATION_CONTROLL_MODE.BEATUP)
                {
                    beatup_NoteBoard.Show(string.Empty, false, this);
                }

                break;

            //-----------------------------------------------------
            // Game state
            //-----------------------------------------------------
            case MUSICSTATION_STATE.IDLE:
                break;

            case MUSICSTATION_STATE.INSERT_DISC:
                break;

            case MUSICSTATION_STATE.DISPLAYING_MUSIC_INFO:
                PlaySFX(STAGE_SFX.Ingame_intro);
                break;

            case MUSICSTATION_STATE.DISPLAYING_MUSIC_READY:
                // isPlaying becomes true at the ready countdown, before the first playable bar.
                isPlaying = true;
                PlaySFX(STAGE_SFX.ingame_voice_ready);
                break;

            case MUSICSTATION_STATE.DISPLAYING_MUSIC_PLAYING:
                isPlaying = true;
                StartCoroutine(VisibleUI(true));
                break;

            case MUSICSTATION_STATE.DISPLAYING_MUSIC_END:
                // Stops only the standard tempo component. The UI slides out through
                // VisibleUI(false).
                prop_TouchTempo.StopTempo();
                StartCoroutine(VisibleUI(false));
                isPlaying = false;
                break;

            case MUSICSTATION_STATE.FINISH_START:
                // No finish banner is shown during fever or when the last touch was a miss.
                if (isFeverChabo == true ||
                    prop_TouchTempo.latestJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS)
                    break;

                msg_finish.SetActive(true);
                PlaySFX(STAGE_SFX.ingame_finish_effect);
                break;

            case MUSICSTATION_STATE.FINISH_END:
                msg_finish.SetActive(false);
                break;

            case MUSICSTATION_STATE.FEVER_START:
                msg_fever.SetActive(true);
                LeanTween.moveX(msg_fever, msg_fever.transform.position.x + 200f, 2.0f).setDelay(2.0f);
                break;

            case MUSICSTATION_STATE.FEVER_END:
                // Puts the banner back at local x 0, so the next FEVER_START slide starts from the
                // same place.
                var dirInitPosition = msg_fever.transform.localPosition;
                dirInitPosition.x = 0;
                msg_fever.transform.localPosition = dirInitPosition;
                msg_fever.SetActive(false);
                break;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SetBeatupEffect(bool pIsOn = false)
    {
        // Turns the beatup banner and every beatup judge effect on or off together.
        msg_beatup.SetActive(pIsOn);
        for (int i = 0; i < msg_judge_beatup_effect.Length; i++)
        {
            msg_judge_beatup_effect[i].SetActive(pIsOn);
        }
    }

    //-----------------------------------------------------
    // More Check Point
    // - [in game - update] check
    //-----------------------------------------------------
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void MusicStation_UpdateMadi(int pCurrentMadi, int pCurrentAni)
    {
        // Checks run in priority order: before startMADI, past the end, showtime, fever, then
        // normal or finish play.
        currentMadi = pCurrentMadi;

        //-----------------------------------------------------
        // 프리스타트
        //-----------------------------------------------------
        if (currentMadi < musicInfo.startMADI)
        {
            // Bars before startMADI only drive the ready text and the countdown.
            UpdateMadi_BeforeStart();
            return;
        }

        //-----------------------------------------------------
        // 엔드가 아닌 위치
        //-----------------------------------------------------
        if (currentMadi > musicInfo.finishMADI || (currentCHABO - 1) >= keynoteParams.Count)
        {
            // The song ends after finishMADI, or once currentCHABO is past the last keynote. With
            // 30 keynotes, that happens when currentCHABO reaches 31.
            UpdateMadi_DisplayMusicEnd();
            return;
        }

        //-----------------------------------------------------
        // 쇼타임 모드 프로세스
        //-----------------------------------------------------
        if (isShowtimeMode == true)
        {
            // Showtime takes over every bar until its chabos run out, and then the song ends.
            UpdateMadi_ShowTime();
            return;
        }

        if (isFeverMode == true)
        {
            //-----------------------------------------------------
            // 피버 모드 프로세스
            //-----------------------------------------------------
            UpdateMadi_FeverTime();
            // Fever bars bypass the normal and finish handling below.
            return;
        }

        // Normal and finish chabos are handled by UpdateMadi_Finish.
        UpdateMadi_Finish();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected virtual void UpdateMadi_BeforeStart()
    {
        // With startMADI 5, bar 1 fires the ready state and bar 4 starts the countdown and play.
        // If startMADI is 2, bar 1 matches this first branch, so the ready state never fires.
        if (musicInfo.startMADI - 1 == currentMadi)
        {
            StartCoroutine(ShowStartCount());
            // Play starts at the first keynote. All step counters are reset so each chabo begins
            // on its show bar.
            currentCHABO = 1;
            normalStep = finishStep = feverStep = showtimeStep = showtimeToggleStep = default(int);
            countMissPanelty = countMiss = countCool = countGreat = countPerfect = comboPerfect = 0;
            stateCallback(MUSICSTATION_STATE.DISPLAYING_MUSIC_PLAYING);
        }
        else if (currentMadi == 1)
        {
            stateCallback(MUSICSTATION_STATE.DISPLAYING_MUSIC_READY);
            // Shows 4 right away. ShowStartCount later shows 3, 2, 1 and 0, one beat apart.
            StartCoroutine(display_musicReady.Show(4, musicInfo.beat));
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected virtual void UpdateMadi_DisplayMusicEnd()
    {
        // Song end is signalled only through the state handler, which stops the tempo and hides
        // the UI.
        stateCallback(MUSICSTATION_STATE.DISPLAYING_MUSIC_END);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected virtual void UpdateMadi_ShowTime()
    {
        // Each showtime chabo takes two bars. Toggle 0 shows its board, and toggle 1 judges it
        // after a seventh of a bar.
        LogState(true, "remainShowtimeChabo <= 0 - {0},  showtimeToggleStep == 0 - {1}", remainShowtimeChabo <= 0, showtimeToggleStep == 0);
        if (remainShowtimeChabo > 0)
        {
            if (showtimeToggleStep == 0)
            {
                // Closes the chabo that was open when fever gave way to showtime before the first
                // showtime board appears.
                if (isFeverToShowtime == true)
                {
                    if (prop_TouchTempo.latestJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.NONE)
                    {
                        prop_TouchTempo.Touch();
                    }

                    LogJudge();
                    // remainShowtimeChabo still holds the full count here, so the clamped index
                    // points at the last showtime keynote.
                    endCahboCallback(prop_TouchTempo.latestJudge, showtimeKeynoteParams[Mathf.Clamp(remainShowtimeChabo, 1, showtimeKeynoteParams.Length) - 1].level, currentCHABO, isFinish);
                    currentCHABO++;
                    isFeverToShowtime = false;
                }

                LogState("ShowTime - showtimeToggleStep == 0", currentCHABO, musicInfo.totalChabo, showtimeStep, showtimeKeynoteParams);
                // While chabos remain, showtimeStep equals the array length minus
                // remainShowtimeChabo, so the index stays in range.
                startChaboCallback(showtimeKeynoteParams[showtimeStep].level, currentCHABO, musicInfo.totalChabo, isFinish);
                prop_NoteBoard.Show(showtimeKeynoteParams[showtimeStep].note, false, this);
                prop_TouchTempo.Show();
                showtimeToggleStep++;
                showtimeStep++;
            }
            else
            {
                // The judgement waits timeMADI / 7. At 120 bpm that is 2 s / 7, about 0.29 s into
                // the bar.
                StartCoroutine(new GameTimer().Interval(musicInfo.timeMADI / 7.0f, () => {
                        if (prop_TouchTempo.latestJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.NONE)
                        {
                            prop_TouchTempo.Touch(true);
                        }

                        LogJudge();
                        // showtimeStep was already advanced, so the clamped showtimeStep - 1 is
                        // the chabo just shown.
                        endCahboCallback(prop_TouchTempo.latestJudge, showtimeKeynoteParams[Mathf.Clamp(showtimeStep, 1, showtimeKeynoteParams.Length) - 1].level, currentCHABO, isFinish);
                        remainShowtimeChabo--;
                        showtimeToggleStep = 0;
                        currentCHABO++;
                    }));
            }
        }
        else
        {
            // Both end states fire, so finishing showtime also ends the song.
            showtimeStep = default(int);
            stateCallback(MUSICSTATION_STATE.SHOWTIME_END);
            stateCallback(MUSICSTATION_STATE.DISPLAYING_MUSIC_END);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected virtual void UpdateMadi_FeverTime()
    {
        LogState(true, "feverStep != 0 - {0},  feverStep != FEVER_MADI_COUNT - {1},  feverStep == FEVER_MADI_COUNT - {2},  feverStep < FEVER_MADI_COUNT - {3}", feverStep != 0, feverStep != FEVER_MADI_COUNT, feverStep == FEVER_MADI_COUNT, feverStep < FEVER_MADI_COUNT);

        //-----------------------------------------------------
        // Support logic
        //-----------------------------------------------------
        if (feverStep != 0)
        {
            // From the second fever bar on, each bar judges the previous board after a seventh of
            // a bar, then shows the next board in the same callback.
            StartCoroutine(new GameTimer().Interval(musicInfo.timeMADI / 7.0f, new GameTimer.TimerCallback(() => {
                    if (prop_TouchTempo.latestJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.NONE)
                    {
                        prop_TouchTempo.Touch(true);
                        // An untouched board is auto-touched and hidden.
                        prop_NoteBoard.Hide(isObserverMode == false);
                    }

                    LogJudge();
                    // The reported level comes from the normal keynote list at currentCHABO, not
                    // from the fever boards.
                    endCahboCallback(prop_TouchTempo.latestJudge, keynoteParams[Mathf.Clamp(currentCHABO, 1, keynoteParams.Count) - 1].level, currentCHABO, false);

                    // SetFeverStatus(false) also sets FEVER_MADI_COUNT back to 5, so the checks
                    // below see 5.
                    if (feverStep == FEVER_MADI_COUNT)
                    {
                        normalStep = default(int);
                        SetFeverStatus(false);
                        stateCallback(MUSICSTATION_STATE.FEVER_END);
                    }
                    //---------------------------------------------------------------------
                    // 피버모드 5마디 완료 시점에서 완료되어 있던 차보-치우는건 1마디에여 완료되는 것으로 수정.
                    //---------------------------------------------------------------------
                    if (FEVER_MADI_COUNT != 5 || feverStep % 2 == 1)
                        currentCHABO++;

                    // Once the last fever bar has been judged, the board is hidden and no new
                    // board is shown.
                    if (feverStep >= FEVER_MADI_COUNT)
                    {
                        prop_NoteBoard.Hide(isObserverMode == false);
                        countMissPanelty = 0;
                        return;
                    }

                    LogState("FeverTime - feverStep < FEVER_MADI_COUNT", currentCHABO, musicInfo.totalChabo, Mathf.Clamp(feverStep, 0, feverKeynoteParams.Length), feverKeynoteParams);
                    startChaboCallback(keynoteParams[Mathf.Clamp(currentCHABO, 1, keynoteParams.Count) - 1].level, currentCHABO, musicInfo.totalChabo, isFinish);
                    prop_NoteBoard.Show(feverKeynoteParams[Mathf.Clamp(feverStep, 0, feverKeynoteParams.Length)].note, false, this);
                    prop_TouchTempo.Show();
                    // A finish chabo inside fever advances finishStep too. FINISH_START fires at
                    // finishStep 1, but the state handler shows no banner during fever.
                    if (isFinish == true)
                    {
                        finishStep++;
                        if ((finishStep == 1) && (feverStep < FEVER_MADI_COUNT))
                        {
                            stateCallback(MUSICSTATION_STATE.FINISH_START);
                        }
                        else if (finishStep == FEVER_MADI_COUNT - 1)
                        {
                            stateCallback(MUSICSTATION_STATE.FINISH_END);
                        }
                    }

                    // The miss penalty is cleared after every fever bar, so misses inside fever do
                    // not skip boards.
                    feverStep++;
                    countMissPanelty = 0;
                })));
        }
        else if (feverStep != FEVER_MADI_COUNT)
        {
            //-----------------------------------------------------
            // Logic
            //-----------------------------------------------------
            LogState("FeverTime - feverStep != FEVER_MADI_COUNT", currentCHABO, musicInfo.totalChabo, Mathf.Clamp(feverStep, 0, feverKeynoteParams.Length), feverKeynoteParams);
            // The first fever bar has nothing to judge yet. It only shows the first fever board.
            startChaboCallback(keynoteParams[Mathf.Clamp(currentCHABO, 1, keynoteParams.Count) - 1].level, currentCHABO, musicInfo.totalChabo, isFinish);
            prop_NoteBoard.Show(feverKeynoteParams[Mathf.Clamp(feverStep, 0, feverKeynoteParams.Length)].note, false, this);
            prop_TouchTempo.Show();
            if (isFinish == true)
            {
                finishStep++;
                if ((finishStep == 1) && (feverStep < FEVER_MADI_COUNT))
                {
                    stateCallback(MUSICSTATION_STATE.FINISH_START);
                }
                else if (finishStep == FEVER_MADI_COUNT - 1)
                {
                    stateCallback(MUSICSTATION_STATE.FINISH_END);
                }
            }

            feverStep++;
        }

        // Runs synchronously, before any delayed judgement in this bar.
        countMissPanelty = 0;
    }

    /// <summary>
    /// Beatup mode returns at once. Otherwise a finish chabo (isFinish) spans five bars, matching
    /// InsertDisc's five-bar keynote, and a normal chabo spans two. A pending miss penalty skips
    /// one board.
    /// </summary>
    protected void UpdateMadi_Finish()
    {
        if (musicstationControlMode == MUSICSTATION_CONTROLL_MODE.BEATUP)
        {
            return;
        }
        //---------------------------------------------------------------------
        // 1. 파이널 챕터 시작이거나
        // 2. 파이널 챕터 마지막 마디일 때
        //---------------------------------------------------------------------
        if (isFinish == true)
        {
            // finishStep 0 shows the board. Step 1 judges it after a delay and fires FINISH_START.
            // Steps 2 and 3 only advance. Step 4 sets -1 so the increment below returns it to 0,
            // then moves to the next chabo and fires FINISH_END. currentCHABO is unchanged through
            // steps 0 to 3, so isFinish stays true.
            LogState(true, "isFinish - {0},  finishStep == 0 - {1},  finishStep == 1 - {2},  finishStep == 4 - {3}", isFinish, finishStep == 0, finishStep == 1, finishStep == 4);
            //-----------------------------------------------------
            // 1. 파이널 챕터 시작이거나
            //-----------------------------------------------------
            if (finishStep == 0)
            {
                LogState("Finish - finishStep == 0", currentCHABO, musicInfo.totalChabo, Mathf.Clamp(currentCHABO, 0, keynoteParams.Count) - 1, keynoteParams);
                startChaboCallback(keynoteParams[Mathf.Clamp(currentCHABO, 1, keynoteParams.Count) - 1].level, currentCHABO, musicInfo.totalChabo, true);
                if (isCurrentMadiSkip == false)
                {
                    // The lower clamp bound is 0 here, but isFinish already requires currentCHABO
                    // of at least 21, so the index is positive.
                    prop_NoteBoard.Show(keynoteParams[Mathf.Clamp(currentCHABO, 0, keynoteParams.Count) - 1].note, true, this);
                    prop_TouchTempo.Show();
                }
                else
                {
                    // The board is not shown, and one unit of penalty is used up.
                    countMissPanelty--;
                }
            }
            else if (finishStep == 1)
            {
                StartCoroutine(new GameTimer().Interval(musicInfo.timeMADI / 7.0f, new GameTimer.TimerCallback(() => {
                            if (prop_TouchTempo.latestJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.NONE)
                            {
                                prop_TouchTempo.Touch(true);
                            }

                            LogJudge();
                            endCahboCallback(prop_TouchTempo.latestJudge, keynoteParams[Mathf.Clamp(currentCHABO, 1, keynoteParams.Count) - 1].level, currentCHABO, true);
                            stateCallback(MUSICSTATION_STATE.FINISH_START);
                        })));
            }
            else if (finishStep == 4)
            {
                //-----------------------------------------------------
                // 2. 파이널 챕터 마지막 마디일 때
                //-----------------------------------------------------
                finishStep = -1;
                currentCHABO++;
                stateCallback(MUSICSTATION_STATE.FINISH_END);
            }

            finishStep++;
        }
        else
        {
            // normalStep 0 shows the chabo's board, and normalStep 1 judges it after a delay and
            // moves to the next chabo.
            LogState(true, "normalStep == 0 - {0}", normalStep == 0);
            //-----------------------------------------------------
            // 마디 체크에 패널티가 남아있다면, 진행 중인 마디의 키는 성공할 수 없다.
            //-----------------------------------------------------
            if (normalStep == 0)
            {
                // Any exception while starting the chabo is swallowed, and normalStep still
                // advances, so the next bar still judges and moves on.
                try
                {
                    LogState("Finish - normalStep == 0", currentCHABO, musicInfo.totalChabo, Mathf.Clamp(currentCHABO, 1, keynoteParams.Count) - 1, keynoteParams);
                    startChaboCallback(keynoteParams[Mathf.Clamp(currentCHABO, 1, keynoteParams.Count) - 1].level, currentCHABO, musicInfo.totalChabo, false);
                    if (isCurrentMadiSkip == false)
                    {
                        prop_NoteBoard.Show(keynoteParams[Mathf.Clamp(currentCHABO, 1, keynoteParams.Count) - 1].note, false, this);
                        prop_TouchTempo.Show();
                    }
                    else
                    {
                        countMissPanelty--;
                    }
                }
                catch (Exception)
                {
                }

                //-----------------------------------------------------
                // Touch interect
                //-----------------------------------------------------
                normalStep++;
            }
            else
            {
                // An untouched board is auto-touched so every chabo gets a judgement before
                // currentCHABO advances.
                StartCoroutine(new GameTimer().Interval(musicInfo.timeMADI / 7.0f, new GameTimer.TimerCallback(() => {
                            if (prop_TouchTempo.latestJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.NONE)
                            {
                                prop_TouchTempo.Touch(true);
                            }

                            LogJudge();
                            endCahboCallback(prop_TouchTempo.latestJudge, keynoteParams[Mathf.Clamp(currentCHABO, 1, keynoteParams.Count) - 1].level, currentCHABO, false);
                            currentCHABO++;
                            normalStep = default(int);
                        })));
            }
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void MusicStation_NoteResult(MusicStation_Prop_Note pNote, bool pIsSuccess, bool pIsFinish, bool pIsChance)
    {
        // A failed note only plays the fail sound.
        if (pIsSuccess == false)
        {
            PlaySFX(STAGE_SFX.ingame_Keynote_fail);
            return;
        }

        // seq 0 plays ingame_Keynote_01, and seq 8 plays ingame_Keynote_09.
        PlaySFX(STAGE_SFX.ingame_Keynote_01 + pNote.seq);

		if (pIsChance == true) 
		{
			// Chance notes are counted on the standard board whatever the control mode is.
			standard_NoteBoard.noteCountChance++;
		}
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected virtual void MusicStation_ResultTempoCallback(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, bool pisBomb, bool pIsFinish)
    {
        // Every branch below assigns this, so it is non-null when shown.
        var targetUI = default(GameObject);
        if (musicstationControlMode != MUSICSTATION_CONTROLL_MODE.BEATUP)
        {
			//-----------------------------------------------------
			// Touch reflect
			//-----------------------------------------------------
			prop_NoteBoard.Hide(isObserverMode == false);
			// Outside beatup, the judge is kept only if checkTempo minus 7, the reported judge,
			// latestJudge and CheckTempoVar() all agree as ints. Any mismatch forces MISS on both
			// the parameter and latestJudge.
			var currentIdx = (int)prop_TouchTempo.checkTempo - 7;
			if (currentIdx != (int)pResultJudge ||
				prop_TouchTempo.latestJudge != pResultJudge ||
				currentIdx != (int)prop_TouchTempo.latestJudge ||
				prop_TouchTempo.CheckTempoVar() != (int)pResultJudge)
			{
				pResultJudge = (prop_TouchTempo.latestJudge = MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS);
			}
        }

		//-----------------------------------------------------
		// Prop Value Check
		//-----------------------------------------------------
		if (prop_NoteBoard.GetIsCorrect() == false)
		{
			// A board that reports incorrect input forces MISS in every mode.
			pResultJudge = (prop_TouchTempo.latestJudge = MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS);
		}

		// Outside beatup, PERFECT also needs CheckTempoVar() to equal 1.0. A PERFECT that fails
		// this matches none of the later judge tests and falls to the final branch.
		if (pResultJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT &&
			(musicstationControlMode == MUSICSTATION_CONTROLL_MODE.BEATUP || (prop_TouchTempo.CheckTempoVar() == 1.0f)))
		{
			countPerfect++;

			if (musicstationControlMode != MUSICSTATION_CONTROLL_MODE.BEATUP)
			{
				// Only non-beatup perfects extend the combo, and maxComboPerfect tracks its peak.
				comboPerfect++;
			}

			maxComboPerfect = Mathf.Max(maxComboPerfect, comboPerfect);

			if (comboPerfect > 1 && musicstationControlMode != MUSICSTATION_CONTROLL_MODE.BEATUP)
			{
				// The combo label shows comboPerfect - 1, so the third perfect in a row shows
				// "x2". The label moves right as comboPerfect passes 9 and 99.
				if (comboPerfect > 99)
					msg_judge_perfect_combo_count.transform.localPosition = new Vector3(192.0f, -10.0f, 0.0f);
				else if (comboPerfect > 9)
					msg_judge_perfect_combo_count.transform.localPosition = new Vector3(172.0f, -10.0f, 0.0f);
				else
					msg_judge_perfect_combo_count.transform.localPosition = new Vector3(152.0f, -10.0f, 0.0f);

				msg_judge_perfect_combo_count.SetText(string.Format("x{0}", comboPerfect - 1));
				LeanTween.scale(msg_judge_perfect_combo_count.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 0.5f).setEase(LeanTweenType.punch);
			}
			else
			{
				// A single perfect shows the plain count without the punch animation.
				msg_judge_perfect_combo_count.SetText(string.Format("{0}", comboPerfect));
			}

			if (musicstationControlMode == MUSICSTATION_CONTROLL_MODE.BEATUP)
			{
				PlaySFX(STAGE_SFX.HardCore_Perfect);
			}
			else if (comboPerfect >= 3)
			{
				// Three or more perfects in a row play the p3 sound, two play p2, and one plays
				// p1. Beatup always plays its own perfect sound.
				PlaySFX(STAGE_SFX.ingame_judgement_p3);
			}
			else if (comboPerfect >= 2)
			{
				PlaySFX(STAGE_SFX.ingame_judgement_p2);
			}
			else
			{
				PlaySFX(STAGE_SFX.ingame_judgement_p1);
			}

            targetUI = msg_judge_perfect;
		}
		else if (pResultJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.GREAT)
		{
			countGreat++;
            if (musicstationControlMode != MUSICSTATION_CONTROLL_MODE.BEATUP)
            {
                comboPerfect = 0;
            }

            PlaySFX((musicstationControlMode == MUSICSTATION_CONTROLL_MODE.BEATUP) ? STAGE_SFX.HardCore_Normal : STAGE_SFX.ingame_judgement_g);
			targetUI = msg_judge_great;
        }
        else if (pResultJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.COOL)
        {
            countCool++;
            if (musicstationControlMode != MUSICSTATION_CONTROLL_MODE.BEATUP)
            {
                comboPerfect = 0;
            }

            PlaySFX((musicstationControlMode == MUSICSTATION_CONTROLL_MODE.BEATUP) ? STAGE_SFX.HardCore_Normal : STAGE_SFX.ingame_judgement_c);
            targetUI = msg_judge_cool;
        }
		else if (pResultJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.BAD)
		{
			countBad++;
			if (musicstationControlMode != MUSICSTATION_CONTROLL_MODE.BEATUP)
			{
				comboPerfect = 0;
			}

			PlaySFX((musicstationControlMode == MUSICSTATION_CONTROLL_MODE.BEATUP) ? STAGE_SFX.HardCore_Normal : STAGE_SFX.ingame_judgement_b);
			targetUI = msg_judge_bad;
		}
		else
		{
			countMiss++;
			comboPerfect = 0;
            // A miss sets a one-chabo skip penalty outside fever and showtime, or in a fever that
            // is not five bars long.
            if (isFever == false && isShowtime == false)
            {
                countMissPanelty = 1;
            }
            else if(isFever == true && FEVER_MADI_COUNT != 5)
            {
                countMissPanelty = 1;
            }

            if (isObserverMode == false)
            {
                PlaySFX((musicstationControlMode == MUSICSTATION_CONTROLL_MODE.BEATUP) ? STAGE_SFX.HardCore_Miss : STAGE_SFX.ingame_judgement_m);
            }

            targetUI = msg_judge_miss;
		}

        // Observers keep their counters updated but see no judge message.
        if (isObserverMode == true)
            return;

        if (pResultJudge != MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS)
        {
            // Only non-miss judgements bank the board's chance notes.
            countChance += standard_NoteBoard.noteCountChance;
            countNoteChance = standard_NoteBoard.noteCountChance;
        }

        if (musicstationControlMode == MUSICSTATION_CONTROLL_MODE.BEATUP)
        {
            // Beatup hides all judge messages first, so only the new one appears.
            msg_judge_perfect.SetActive(false);
            msg_judge_great.SetActive(false);
            msg_judge_cool.SetActive(false);
            msg_judge_bad.SetActive(false);
            msg_judge_miss.SetActive(false);
            if (msg_judge_beatup_effect.Length != 0)
            {
                if (comboPerfect >= 300)
                {
                    msg_judge_beatup_effect[0].SetActive(true);
                    msg_judge_beatup_effect[1].SetActive(true);
                    msg_judge_beatup_effect[2].SetActive(true);
                    msg_judge_beatup_effect[3].SetActive(true);
                }
                else
                {
                    msg_judge_beatup_effect[0].SetActive(false);
                    msg_judge_beatup_effect[1].SetActive(false);
                    msg_judge_beatup_effect[2].SetActive(false);
                    msg_judge_beatup_effect[3].SetActive(false);
                }
            }
        }

        targetUI.SetActive(true);
        var animator = targetUI.GetComponentInChildren<Animator>();
        if (animator != null)
        {
            // Restarts the judge animation from time 0 so repeated judgements replay it.
            animator.Play("effect_judge_ui", 0, 0f);
        }

		// Stops the pending hide started by the string overload, so an earlier timer cannot hide
		// this new message early.
		StopCoroutine("ShowJudgeMsg");
		StartCoroutine("ShowJudgeMsg", targetUI);
    }

    public void AllHideMsgJudge()
    {
        // Hides all five judge messages at once, without the one-second wait.
        msg_judge_perfect.SetActive(false);
        msg_judge_great.SetActive(false);
        msg_judge_cool.SetActive(false);
        msg_judge_bad.SetActive(false);
        msg_judge_miss.SetActive(false);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private IEnumerator ShowJudgeMsg(GameObject pJudgeMsg)
    {
        // Each judge message hides itself one second after being shown, unless a newer judgement
        // restarts the timer.
        yield return WaitSecond.Get(1.0f);
        pJudgeMsg.SetActive(false);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private IEnumerator ShowStartCount()
    {
        // With beat 0.5 s, the digits 3, 2, 1 and 0 appear at 0, 0.5, 1.0 and 1.5 s. COUNTDOWN_END
        // fires at 1.5 s.
        StartCoroutine(display_musicReady.Show(3, musicInfo.beat));
        yield return WaitSecond.Get(musicInfo.beat);
        StartCoroutine(display_musicReady.Show(2, musicInfo.beat));
        yield return WaitSecond.Get(musicInfo.beat);
        StartCoroutine(display_musicReady.Show(1, musicInfo.beat));
        yield return WaitSecond.Get(musicInfo.beat);
        StartCoroutine(display_musicReady.Show(0, musicInfo.beat));
        PlaySFX(STAGE_SFX.ingame_voice_start);
        if (stateCallback != null)
        {
            stateCallback(MUSICSTATION_STATE.COUNTDOWN_END);
        }
    }

    /// <summary>
    /// Empty handler that Start subscribes, so startChaboCallback is never empty when invoked.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void MusicStation_ChaboStart(int pLevel, int pCurrentChabo, int pTotalChabo, bool pIsFinish)
    {
    }

    /// <summary>
    /// Empty handler that Start subscribes, so endCahboCallback is never empty when invoked.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void MusicStation_ChaboEnd(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, int pLevel, int pCurrentChabo, bool pIsFinish)
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void TouchInputAutoMode()
    {
        // Every key is tinted with its pressed colour and disabled. Only keys at index 2 and above
        // show their "auto" child.
        for (int i = 0; i < prop_TouchNoteKeys.Length; i++)
        {
            var button = prop_TouchNoteKeys[i].GetComponent<UnityEngine.UI.Button>();
            button.targetGraphic.color = button.colors.pressedColor;
            button.interactable = false;
            if (i < 2)
                continue;

            var child = prop_TouchNoteKeys[i].transform.Find("auto");
            if (child != null)
                child.gameObject.SetActive(true);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SetDecoSkin(MUSICSTATION_NOTE_SKIN pSkinType)
    {
        //-----------------------------------------------------
        // Computeing inputSkin for Instantinated by UITouchNote::awake(can't into interect)
        //-----------------------------------------------------
        var inputskin = GameLib.NetManager.user == null || GameLib.NetManager.user.IsDefaultDecoSkinId(GameLib.UIHelper.PartsCostume.i) || pSkinType == MUSICSTATION_NOTE_SKIN.HEART ?
        inputSkin :
        GameLib.ResourceManager.LoadDecoSkin<DecoSkinAsset>(string.Format("{0}.asset", GameLib.NetManager.user.GetDecoSkinId(GameLib.UIHelper.PartsCostume.i)));
        // The built-in skin is used when there is no user, the user's deco id is the default, the
        // HEART skin is requested, or loading fails.
        if (inputskin == null)
            inputskin = inputSkin;

        // The input prefab is placed as the first sibling under the tempo's parent, so it draws
        // behind the other UI siblings.
        var target = inputskin.decoSkin.GetSkinPrefab(GameLib.UIHelper.SkinDetailType.INPUT_MUSICSTATION).targetObj as GameObject;
        var comp = Instantiate(target, prop_TouchTempo.transform.parent.transform) as GameObject;
        comp.transform.SetAsFirstSibling();
        comp.transform.localPosition = target.transform.localPosition;

        comp.transform.localScale = target.transform.localScale;
        var arrNotes = comp.GetComponentsInChildren<MusicStation_Prop_TouchNote>(true);
        // Keys sort by the last character of their name, then by the full name. "Right0" comes
        // before "Left1". This order fixes which keys become indices 0 and 1.
        System.Array.Sort(arrNotes, (x, y) => {
            var result = string.Compare(x.name.Substring(x.name.Length - 1), y.name.Substring(y.name.Length - 1), System.StringComparison.Ordinal);
            return (result != 0) ? result : string.Compare(x.name, y.name, System.StringComparison.Ordinal);
        });
        // Each call instantiates a new input prefab and replaces the key array with its keys.
        prop_TouchNoteKeys = arrNotes;
        for (int i = 0; i < prop_TouchNoteKeys.Length; i++)
        {
            // Keys report to the standard board's input handler in every control mode.
            prop_TouchNoteKeys[i].SetEventTrigger(standard_NoteBoard.InputKey);
        }

        // The judge effect skin uses the same fallbacks as the input skin.
        DecoSkinAsset judge_eff_skin = (NetManager.user != null && !NetManager.user.IsDefaultDecoSkinId(UIHelper.PartsCostume.g) && pSkinType != MUSICSTATION_NOTE_SKIN.HEART) ?
            ResourceManager.LoadDecoSkin<DecoSkinAsset>(string.Format("{0}.asset", NetManager.user.GetDecoSkinId(UIHelper.PartsCostume.g))) : judgeEffSkin;
        
        if(judge_eff_skin == null)
        {
            judge_eff_skin = judgeEffSkin;
        }

        // Values 11 to 15 are cast to SkinDetailType. Any value that is not one of the five judge
        // types is skipped.
        for(int i = 11; i <= 15; i++)
        {
            UIHelper.SkinDetailType skinDetailType = (UIHelper.SkinDetailType)i;
            Transform trParent = null;
            switch(skinDetailType)
            {
            case UIHelper.SkinDetailType.JUDGE_PERFECT:

                trParent = msg_judge_perfect.transform;

                break;
            case UIHelper.SkinDetailType.JUDGE_GREATE:
                
                trParent = msg_judge_great.transform;
                
                break;
            case UIHelper.SkinDetailType.JUDGE_COOL:
                
                trParent = msg_judge_cool.transform;
                
                break;
            case UIHelper.SkinDetailType.JUDGE_BAD:
                
                trParent = msg_judge_bad.transform;

                break;
            case UIHelper.SkinDetailType.JUDGE_MISS:

                trParent = msg_judge_miss.transform;

                break;                    
            }

            if(trParent == null)
                continue;

            // Each judge message gets the skin's last prefab for its type, raised 150 units and
            // doubled in scale.
            comp = Instantiate(judge_eff_skin.decoSkin.GetLastSkinPrefab(skinDetailType).targetObj as GameObject, trParent) as GameObject;
			comp.transform.localPosition = new Vector3(0f, 150f, 0f);
            comp.transform.localScale = new Vector3(2f, 2f, 2f);

            if(skinDetailType == GameLib.UIHelper.SkinDetailType.JUDGE_PERFECT)
            {
                // The combo counter is moved under the new perfect effect so it shows together
                // with that effect.
                Transform trToolTip = msg_judge_perfect_combo_count.transform;
                trToolTip.SetParent(comp.transform);
                trToolTip.localPosition = new Vector3(190.0f, -7.72f, 0.0f);
                trToolTip.localScale = Vector3.one;
            }
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public IEnumerator VisibleUI(bool pIsShow)
    {
        // Buttons appear only when showing the UI and not in observer mode.
        bool isAppearButton = isObserverMode == false && pIsShow;
        var controlType = musicstationControlMode;
        if (controlType == MUSICSTATION_CONTROLL_MODE.STANDARD)
        {
            // Auto mode tints the keys before they slide in.
            SetTouchInputAutoMode();
            BaseVisibleUI(isAppearButton);
            VisibleUITouchNoteKey(isAppearButton);
        }
        else if (controlType == MUSICSTATION_CONTROLL_MODE.BUBBLE || controlType == MUSICSTATION_CONTROLL_MODE.BEATUP)
        {
            BaseVisibleUI(isAppearButton);
        }

        // The wait matches the 1.5 s slide tweens.
        yield return WaitSecond.Get(1.5f);
        yield return WaitSecond.EndOfFrame;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void SetTouchInputAutoMode()
    {
        if (isCrownAutoNote == false)
            return;
        TouchInputAutoMode();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void BaseVisibleUI(bool isShow)
    {
        // Also hides the note board and slides the tempo bar to y 110 when showing, or -110 when
        // hiding.
        stateCallback((isShow == true) ? MUSICSTATION_STATE.DISPLAYING_UI_SHOWING : MUSICSTATION_STATE.DISPLAYING_UI_HIDING);
        prop_NoteBoard.Hide(false);
        LeanTween.move(prop_TouchTempo.GetComponent<RectTransform>(), new Vector2(0f, (isShow == true) ? 110.0f : -110.0f), 1.5f).setEaseOutCubic();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void VisibleUITouchNoteKey(bool isShow)
    {
        if (isShow == true)
        {
            // The two key groups slide in from the sides to x = ±(1 - ScreenIPhoneScale) *
            // DefaultWidth * 0.5. A scale of 1 centres both at x 0.
            LeanTween.move(prop_TouchNoteKeys[0].transform.parent.GetComponent<RectTransform>(), new Vector2((1 - GameUtil.ScreenIPhoneScale) * GameUtil.DefaultWidth * 0.5f, -1.0f), 1.5f).setEaseOutCubic();
            LeanTween.move(prop_TouchNoteKeys[1].transform.parent.GetComponent<RectTransform>(), new Vector2(-(1 - GameUtil.ScreenIPhoneScale) * GameUtil.DefaultWidth * 0.5f, -1.0f), 1.5f).setEaseOutCubic();
        }
        else
        {
			// Hiding slides them to fixed x positions of -504 and 504.
			LeanTween.move(prop_TouchNoteKeys[0].transform.parent.GetComponent<RectTransform>(), new Vector2(-504, -1.0f), 1.5f).setEaseOutCubic();
			LeanTween.move(prop_TouchNoteKeys[1].transform.parent.GetComponent<RectTransform>(), new Vector2(504, -1.0f), 1.5f).setEaseOutCubic();
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Pause()
    {
        // Toggles pause. Setting timeScale to 0 also freezes anything driven by scaled time.
        if (isPaused == false)
        {
            musicPlayer.Pause();
            Time.timeScale = 0;
            isPaused = true;
        }
        else
        {
            musicPlayer.UnPause();
            Time.timeScale = 1.0f;
            isPaused = false;
        }
    }


    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void PauseIgnoreTimeScale()
    {
        // Pauses only the music and keeps timeScale at 1.
        if (isPaused == false)
        {
            musicPlayer.Pause();
            Time.timeScale = 1f;
            isPaused = true;
        }
        else
        {
            musicPlayer.UnPause();
            Time.timeScale = 1.0f;
            isPaused = false;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void PlaySFX(STAGE_SFX pStageSFXEnum)
	{
    	// Clips overlap because PlayOneShot does not stop a clip already playing on sfxPlayer.
    	sfxPlayer.PlayOneShot(sfxClips[(int)pStageSFXEnum]);
	}

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void PlaySFX(AudioClip pAudioClip)
	{
		sfxPlayer.PlayOneShot(pAudioClip);
	}

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SetControlMode(MUSICSTATION_CONTROLL_MODE pControlMode, MUSICSTATION_NOTE_SKIN pSkinType = MUSICSTATION_NOTE_SKIN.NORMAL)
    {
        // Each branch sets prop_NoteBoard before skinning and Init. When the mode is BEATUP
        // without isPvp, no branch runs and prop_NoteBoard keeps its previous value.
        musicstationControlMode = pControlMode;
        if (musicstationControlMode == MUSICSTATION_CONTROLL_MODE.STANDARD)
        {
			if (isPvp) {
				prop_BeatupTempo.transform.parent.gameObject.SetActive(false);
			}
			
            prop_NoteBoard = standard_NoteBoard;
			SetDecoSkin (pSkinType);
            prop_NoteBoard.SetDecoSkin(noteSkins, noteBgSkin, pSkinType);
			prop_NoteBoard.Init();
			prop_TouchNoteKeys[0].transform.parent.gameObject.SetActive(true);
			prop_TouchNoteKeys[1].transform.parent.gameObject.SetActive(true);
            //-----------------------------------------------------
            // Computeing
            //-----------------------------------------------------
            prop_TouchTempo.SetDecoSkin(musicstationControlMode, judgeBarSkin, pSkinType);
        }
        else if (musicstationControlMode == MUSICSTATION_CONTROLL_MODE.BUBBLE)
        {
            //-----------------------------------------------------
            // 버블모드
            //-----------------------------------------------------
			if (isPvp) {
				prop_BeatupTempo.transform.parent.gameObject.SetActive(false);
			}

            prop_NoteBoard = bubble_NoteBoard;
			SetDecoSkin (pSkinType);
            prop_NoteBoard.SetDecoSkin(noteSkins, noteBgSkin, pSkinType);
            prop_NoteBoard.Init();
            prop_TouchNoteKeys[0].transform.parent.gameObject.SetActive(false);
            prop_TouchNoteKeys[1].transform.parent.gameObject.SetActive(false);
            // Bubble mode reuses an enabled randomIndexer. Otherwise it installs a new generator
            // over 1 to 9. InsertDisc later replaces randomIndexer with its own argument.
            bubble_NoteBoard.SetRandomSuffle((randomIndexer != null) ? ((randomIndexer.isEnabled) ? randomIndexer : (randomIndexer = (new RandomIndexGenerator(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 })))) : (randomIndexer = new RandomIndexGenerator(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 })));
            //-----------------------------------------------------
            // Computeing
            //-----------------------------------------------------
            prop_TouchTempo.SetDecoSkin(musicstationControlMode, judgeBarSkin, pSkinType);
        }
        else if (isPvp && musicstationControlMode == MUSICSTATION_CONTROLL_MODE.BEATUP)
        {
            //-----------------------------------------------------
            // 투게더모드
            //-----------------------------------------------------
            prop_NoteBoard = beatup_NoteBoard;
			SetDecoSkin (pSkinType);
            prop_NoteBoard.SetDecoSkin(noteSkins, noteBgSkin, pSkinType);
            prop_NoteBoard.Init();
            prop_TouchNoteKeys[0].transform.parent.gameObject.SetActive(false);
            prop_TouchNoteKeys[1].transform.parent.gameObject.SetActive(false);
            for (int i = 0; i < prop_BeatupTouchNoteKeys.Length; i++)
            {
                // Keys come in pairs for skins: keys 0 and 1 use index 0, 2 and 3 use 1, and 4 and
                // 5 use 2.
                prop_BeatupTouchNoteKeys[i].SetDecoSkin(beatup_NoteBoard.beatupNoteSprData, i / 2);
            }

			prop_BeatupTouchNoteKeys[0].transform.parent.gameObject.SetActive(true);
			// Reads musicstationDisc, so InsertDisc must have set the disc before beatup mode is
			// chosen.
			prop_BeatupTouchNoteKeys[2].transform.parent.gameObject.SetActive(musicstationDisc.keyType > 2);
			prop_BeatupTouchNoteKeys[4].transform.parent.gameObject.SetActive(musicstationDisc.keyType > 4);

            prop_BeatupTempo.transform.parent.gameObject.SetActive(true);
            objBeatupButton[0].SetActive(true);
            objBeatupButton[1].SetActive(true);
            objBeatupButton[2].SetActive(musicstationDisc.keyType > 2);
            objBeatupButton[3].SetActive(musicstationDisc.keyType > 2);
            objBeatupButton[4].SetActive(musicstationDisc.keyType > 4);
            objBeatupButton[5].SetActive(musicstationDisc.keyType > 4);
			trBeatupBG.sizeDelta = new Vector2(trBeatupBG.sizeDelta.x, musicstationDisc.keyType <= 4 ? musicstationDisc.keyType <= 2 ? beatupBoardSizeRank[0] : beatupBoardSizeRank[1] : beatupBoardSizeRank[2]);

            //-----------------------------------------------------
            // Computeing
            //-----------------------------------------------------
            prop_TouchTempo.SetDecoSkin(musicstationControlMode, judgeBarSkin, pSkinType);
            prop_BeatupTempo.SetSkin(musicstationControlMode);
        }

        //-----------------------------------------------------
        // Computeing
        //-----------------------------------------------------
        prop_NoteBoard.Hide(false);
        prop_TouchTempo.Hide();
        StartCoroutine(VisibleUI(false));
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void Start()
    {
        // The += adds these handlers to any subscribers already assigned, so those outside
        // subscribers keep receiving events.
        stateCallback += MusicStation_State;
        updateMadiCallback += MusicStation_UpdateMadi;
        resultNoteCallback += MusicStation_NoteResult;
        resultTempoCallback += MusicStation_ResultTempoCallback;
        startChaboCallback += MusicStation_ChaboStart;
        endCahboCallback += MusicStation_ChaboEnd;
        // Static flags outlive instances, so each new station clears them.
        isFeverMode = false;
        isShowtimeMode = false;
        isPlaying = false;

        // Volumes are applied only when a configuration instance exists.
        if(GameLib.GameConfiguration.Instance != null)
            musicPlayer.volume = GameLib.GameConfiguration.Instance.GetBgmVolume(true);

        if (sfxPlayer != null && GameLib.GameConfiguration.Instance != null)
        {
            sfxPlayer.volume = GameLib.GameConfiguration.Instance.GetSfxVolume(true);
        }

        MusicStation_Defender.Init();
    }
}
