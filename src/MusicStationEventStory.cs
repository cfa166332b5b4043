/*
 * Builds and runs the chart sequence for an event-story stage that rotates through three play
 * modes on one song. InsertDisc loads the song and disc, then InitData resets state and
 * Init_TotalChabo splits the song's madis among the three modes. BuildChaboEventStory or
 * Set_FeverKeyNoteParams then fills each mode's chart array, and Set_TargetKeyNoteParams copies
 * that array into the shared keynoteParams queue at startIdx. musicInfo.totalChabo is kept in step
 * with each mode's chart count whenever those builders change it. During play, finish detection
 * counts charts in threes after removing huddle charts, and fever time shows fever charts one
 * timed interval at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameLib;


public class MusicStationEventStory : MusicStation {
    /// <summary>
    /// Rounds in Init_TotalChabo have this many steps, the last one a finish step, and isFinish
    /// fires on every multiple of it.
    /// </summary>
    readonly int FINISH_CHECKCOUNT = 3;
    
    /// <summary>
    /// Charts subtracted from currentCHABO before the finish cadence is counted; only
    /// AddHuddleChabo raises it and InitData zeroes it.
    /// </summary>
    int _huddleChabo = 0;
    public int huddleChabo {
        get {
            return _huddleChabo;
        }
    }
    
    /// <summary>
    /// Index in keynoteParams where Set_TargetKeyNoteParams writes the next mode's charts; it grows
    /// by each array's length.
    /// </summary>
    public int startIdx;
    /// <summary>
    /// Madis left over when Init_TotalChabo cannot fit another step for all three modes; added to
    /// the target only in ACE_BATTLE.
    /// </summary>
    public int saveMadi;
    
    /// <summary>
    /// Only the first three entries are read, in order, and each must be a key of checkMadiDic.
    /// </summary>
    List<EventStoryStage.PLAY_MODE> playModeList;
    EventStoryStage.PLAY_MODE playMode;
    // Madis of a mode's normal chabo and of its finish chabo (never filled before): 2 and 5, as InsertDisc lays them.
    Dictionary<EventStoryStage.PLAY_MODE, int[]> checkMadiDic = new Dictionary<EventStoryStage.PLAY_MODE, int[]> {
        { EventStoryStage.PLAY_MODE.KEY2, new[] { 2, 5 } }, { EventStoryStage.PLAY_MODE.KEY4, new[] { 2, 5 } },
        { EventStoryStage.PLAY_MODE.KEY2_FEVER, new[] { 2, 5 } }, { EventStoryStage.PLAY_MODE.KEY4_FEVER, new[] { 2, 5 } } };
    /// <summary>
    /// Per-mode chart and madi counts, seeded by Init_TotalChabo and rewritten when a mode's charts
    /// are built.
    /// </summary>
    public Dictionary<EventStoryStage.PLAY_MODE, ChaboAndMadi> modeChaboAndMadiDic;
    /// <summary>
    /// Chart array per mode; Dictionary.Add throws if a mode is built twice before InitData
    /// replaces it.
    /// </summary>
    Dictionary<EventStoryStage.PLAY_MODE, KeynoteParam[]> modekeyNoteDic;
    
    public EventStoryStage.ATTACK_STATE attState = EventStoryStage.ATTACK_STATE.NONE;
    public int attackStep = 0;

    public void AddHuddleChabo(int pAdd) {
        _huddleChabo += pAdd;
    }
    
    /// <summary>
    /// Counters for one mode: how many charts it plays and how many madis they span.
    /// </summary>
    public class ChaboAndMadi{
        public int chaboCnt;
        public int madiCnt;
    }
    
    /// <summary>
    /// 이벤트 스토리 채보 삽입.
    /// </summary>
    public void InsertDisc(MusicStationDisc pMusicStationDisc, RandomIndexGenerator pRandomGenerator, List<EventStoryStage.PLAY_MODE> pPlayModeList) {
        // The net table is reloaded when its music list is empty, before any chart lists are read
        // from it.
        if (NetTable.IsMusicListNull()) {
            NetTable.LoadForce(true);
        }
        // Both the random indexer and the mode list must be set before InitData, which resets the
        // indexer's offset and reads the list.
        musicstationDisc = pMusicStationDisc;
        randomIndexer = pRandomGenerator;
        playModeList = pPlayModeList;
        musicInfo.SetMusicData(musicstationDisc.music, "Hard");
        InitData();
        SetActive_TouchKey(musicstationDisc.keyType);
        // Reuses an existing AudioSource or adds one that does not play on awake; the clip is
        // loaded last, from the music data set above.
        var auds = musicPlayer = GetComponent<AudioSource>();
        if (auds == null) {
            musicPlayer = gameObject.AddComponent<AudioSource>();
            musicPlayer.playOnAwake = false;
        }
        if (GetComponent<AudioListener>() == null)
            gameObject.AddComponent(typeof(AudioListener));
        musicPlayer.clip = ResourceManager.LoadMusic(musicInfo);
    }

    public void ChangeCurrentMode(EventStoryStage.PLAY_MODE pCurPlayMode) {
        playMode = pCurPlayMode;
    }

    public void InitData() {
        modekeyNoteDic = new Dictionary<EventStoryStage.PLAY_MODE, KeynoteParam[]>();
        // This dictionary must be new before Init_TotalChabo, whose Add calls throw on keys
        // already present, so the three modes must also be distinct.
        modeChaboAndMadiDic = new Dictionary<EventStoryStage.PLAY_MODE, ChaboAndMadi>();
        attState = EventStoryStage.ATTACK_STATE.NONE;
        attackStep = 0;

        startIdx = 0;
        _huddleChabo = 0;
        randomIndexer.latestOffset = 0;
        currentMadi = 0;
        
        Init_TotalChabo();
        keynoteParams = new List<KeynoteParam>();
    }

    public void Init_TotalChabo() {
        int madi = 0;
        int cnt = 0;
        musicInfo.totalChabo = 0;
        ChaboAndMadi[] modeChaboAndMadi = new ChaboAndMadi[]{new ChaboAndMadi(), new ChaboAndMadi(), new ChaboAndMadi()};
        saveMadi = cnt = 0;
        // Each round gives every mode two normal steps of checkMadiDic[..][0] madis and one finish
        // step of [1] madis, one chart per mode per step. With 2 and 5 and totalMADI 30, steps
        // take 6, 6 and 15, leaving 27; the next step needs 6 but 3 remain, so saveMadi is 3 and
        // each mode holds 3 charts over 9 madis, totalChabo 9.
        do {
            for (int i = 0; i < FINISH_CHECKCOUNT; ++i) {
                int idx = (i == FINISH_CHECKCOUNT - 1) ? 1 : 0;
                cnt = 0;
                for (int j = 0; j < 3; ++j) {
                    cnt += checkMadiDic[playModeList[j]][idx];
                }
                // A step is all-or-nothing across the three modes; if the rest cannot hold it, the
                // rest becomes saveMadi and the counts so far are registered.
                if (musicInfo.totalMADI - madi < cnt) {
                    saveMadi = (musicInfo.totalMADI - madi);
                    for (int j = 0; j < 3; ++j) {
                        modeChaboAndMadiDic.Add(playModeList[j], modeChaboAndMadi[j]);
                    }
                    return;
                }
                for (int j = 0; j < 3; ++j) {
                    madi += checkMadiDic[playModeList[j]][idx];
                    modeChaboAndMadi[j].madiCnt += checkMadiDic[playModeList[j]][idx];
                    modeChaboAndMadi[j].chaboCnt++;
                    musicInfo.totalChabo++;
                }
            }
        } while (madi < musicInfo.totalMADI);
        // Reached only when madi lands exactly on totalMADI at a round's end, so saveMadi stays 0.
        for (int j = 0; j < 3; ++j) {
            modeChaboAndMadiDic.Add(playModeList[j], modeChaboAndMadi[j]);
        }
    }
    
    protected override void MusicStation_ResultTempoCallback(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, bool pisBomb, bool pIsFinish) {
        base.MusicStation_ResultTempoCallback(pResultJudge, pisBomb, pIsFinish);
        // A non-perfect judge during an attack with no defense left sets the miss penalty and
        // attack step to 2 in fever modes, else 1.
        if (attState == EventStoryStage.ATTACK_STATE.ATTACK && 
            pResultJudge != MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT &&
            EventStoryForm.EnterTo.curDefenseCount <= 0) {
            countMissPanelty = attackStep = (playMode == EventStoryStage.PLAY_MODE.KEY2_FEVER || playMode == EventStoryStage.PLAY_MODE.KEY4_FEVER) ? 2 : 1;
        }
    }

    public void Set_TargetKeyNoteParams(EventStoryStage.PLAY_MODE pPlayMode) {
        // Throws if the mode has no array yet; BuildChaboEventStory or Set_FeverKeyNoteParams must
        // run for it first.
        KeynoteParam[] keynode = modekeyNoteDic[pPlayMode];
        // Slots already in the queue are overwritten and the rest appended; startIdx 0 with 9
        // charts fills slots 0 to 8 and leaves startIdx 9.
        for (int i = 0; i < keynode.Length; ++i) {
            if (keynoteParams.Count <= (startIdx + i))
                keynoteParams.Add(keynode[i]);
            else
                keynoteParams[startIdx + i] = keynode[i];
        }
        startIdx += keynode.Length;
    }
    public void Set_FeverKeyNoteParams(EventStoryStage.PLAY_MODE pPlayMode) {
        // Fever plays every fever chart as one madi each, so the mode's counts become the array
        // length and totalChabo swaps old for new: 3 old and 5 fever charts turn a total of 9 into
        // 11.
        if (modeChaboAndMadiDic[pPlayMode].chaboCnt != feverKeynoteParams.Length) {
            modeChaboAndMadiDic[pPlayMode].madiCnt = feverKeynoteParams.Length;
            musicInfo.totalChabo -= modeChaboAndMadiDic[pPlayMode].chaboCnt;
            musicInfo.totalChabo += (modeChaboAndMadiDic[pPlayMode].chaboCnt = feverKeynoteParams.Length);
            modeChaboAndMadiDic[pPlayMode].chaboCnt = feverKeynoteParams.Length;
        }
        modekeyNoteDic.Add(pPlayMode, feverKeynoteParams);
    }
    
    public int TargetMadiCnt_includeSaveMadi(EventStoryStage.PLAY_MODE pPlayMode, EventStoryStage.CHECK_STATE pState) {
        // Example: madiCnt 9 and saveMadi 3 give 12 in ACE_BATTLE, 9 otherwise.
        return modeChaboAndMadiDic[pPlayMode].madiCnt + (pState == EventStoryStage.CHECK_STATE.ACE_BATTLE ? saveMadi : 0);
    }

    public override bool isFeverChabo {
        get {
            return playMode == EventStoryStage.PLAY_MODE.KEY2_FEVER || playMode == EventStoryStage.PLAY_MODE.KEY4_FEVER;
        }
    }

    public override bool isFinish {
        get {
            // Huddle charts are removed and the result clamped to 0..1000; outside fever a finish
            // falls on each positive multiple of three, so currentCHABO 7 with one huddle chart
            // gives 6 and true.
            int tgCHABO = Mathf.Clamp(currentCHABO - huddleChabo, 0, 1000);
            return (!isFeverChabo && tgCHABO >= FINISH_CHECKCOUNT) ? tgCHABO % FINISH_CHECKCOUNT == 0 : false;
        }
    }
    
    public override int currentFinishChabo {
        get {
            int tgCHABO = Mathf.Clamp(currentCHABO - huddleChabo, 0, 1000);
            // Number of completed three-chart groups: 8 counted charts give 2, fewer than 3 give
            // 0.
            return (tgCHABO >= FINISH_CHECKCOUNT) ? tgCHABO / FINISH_CHECKCOUNT : 0;        
        }
    }
    
    public void SetTouchKey(int pKeyType) {
        musicstationDisc.keyType = pKeyType;
        SetActive_TouchKey(musicstationDisc.keyType);
    }
    
    void SetActive_TouchKey(int pSelKeyType) {
        // Keys 2 and 3 show only for the 4-key type; keys 0 and 1 are left as they are.
        prop_TouchNoteKeys[2].gameObject.SetActive(pSelKeyType == 4);
        prop_TouchNoteKeys[3].gameObject.SetActive(pSelKeyType == 4);
    }

    public void BuildChaboEventStory(EventStoryStage.PLAY_MODE pPlayMode, EventStoryStage.CHECK_STATE pState) {
        // Difficulty combines the mode's tempo level with the disc's mode level; modeLevel picks a
        // keyCount row and so must be 1 to 3.
        int tempoLevel = PVEHelper.Get_Keytype((int)pPlayMode);
        int difficulty = tempoLevel * 10 + musicstationDisc.modeLevel;
         // Columns 0 to 3 feed the four normal groups; column 4 feeds the single finish chart,
         // fetched with 0 in place of the disc difficulty.
         int[,] keyCount = {{3, 4, 5, 5, difficulty}, {4, 5, 6, 7, difficulty}, {6, 7, 8, 9, difficulty}};
        int chaboCnt = 0;
        int madiCnt = 0;
        int[] checkMadi = checkMadiDic[pPlayMode];
        int targetMadiCnt = TargetMadiCnt_includeSaveMadi(pPlayMode, pState);
        List<KeynoteParam> list = new List<KeynoteParam>();
        // A full pass draws four charts from each of four groups, each worth checkMadi[0] madis,
        // then one finish chart worth checkMadi[1]; with 2 and 5 that is 17 charts and 37 madis,
        // and totalFinish counts only passes that end short of the target.
        do {
            for (int i = 0; i < 5; ++i) {
                int idx;
                List<KeynoteParam> tmpList = NetTable.GetKeynoteParamList((i == 4) ? 0 : musicstationDisc.difficulty, keyCount[musicstationDisc.modeLevel - 1, i], tempoLevel);
                // Sorting by id makes each pick depend on the list's contents, not on the order
                // the table returned them in.
                tmpList.Sort((KeynoteParam x, KeynoteParam y) => 
                {
                    return x.id.CompareTo(y.id);
                });
                
                if (i == 4) {
                    // The finish chart is not removed from its list, unlike the normal picks
                    // below.
                    idx = (randomIndexer.isEnabled == false) ?  UnityEngine.Random.Range(0, tmpList.Count) : randomIndexer.GetValue(randomIndexer.latestOffset, tmpList.Count);
                    list.Add(tmpList[idx]);
                    madiCnt += checkMadi[1];
                    chaboCnt++;
                    if (madiCnt >= targetMadiCnt) {
                        // Counts are corrected only when the target differs from the stored
                        // madiCnt, as when ACE_BATTLE adds saveMadi: target 12 is reached after
                        // six normal charts, so totalChabo drops the old 3 and gains 6.
                        if (modeChaboAndMadiDic[pPlayMode].madiCnt != targetMadiCnt) {
                            modeChaboAndMadiDic[pPlayMode].madiCnt = targetMadiCnt;
                            musicInfo.totalChabo -= modeChaboAndMadiDic[pPlayMode].chaboCnt;
                            musicInfo.totalChabo += modeChaboAndMadiDic[pPlayMode].chaboCnt = chaboCnt;
                        }
                        
                        modekeyNoteDic.Add(pPlayMode, list.ToArray());
                        return;
                    }
                }
                else {
                    for (int n = 0; n < 4; ++n) {
                        idx = (randomIndexer.isEnabled == false) ?  UnityEngine.Random.Range(0, tmpList.Count) : randomIndexer.GetValue(randomIndexer.latestOffset, tmpList.Count);
                        list.Add(tmpList[idx]);
                        // Removing each pick keeps the four charts of a group distinct.
                        tmpList.RemoveAt(idx);
                        madiCnt += checkMadi[0];
                        chaboCnt++;
                        if (madiCnt >= targetMadiCnt) {
                            if (modeChaboAndMadiDic[pPlayMode].madiCnt != targetMadiCnt) {
                                modeChaboAndMadiDic[pPlayMode].madiCnt = targetMadiCnt;
                                musicInfo.totalChabo -= modeChaboAndMadiDic[pPlayMode].chaboCnt;
                                musicInfo.totalChabo += modeChaboAndMadiDic[pPlayMode].chaboCnt = chaboCnt;
                            }
                            modekeyNoteDic.Add(pPlayMode, list.ToArray());
                            return;
                        }
                    }
                }
            }
            musicInfo.totalFinish++;
        } while (madiCnt < targetMadiCnt);
    }

    protected override void UpdateMadi_FeverTime() {
        // 피버타임 이므로 마디를 증가시키지 않음.
        if (feverStep == 0) {
            if (feverStep != FEVER_MADI_COUNT) {
                LogState("FeverTime - feverStep != FEVER_MADI_COUNT", currentCHABO, musicInfo.totalChabo, Mathf.Clamp(feverStep, 0, feverKeynoteParams.Length), feverKeynoteParams);
                // The clamp maps the 1-based currentCHABO into the queue, so 0 and 1 both read
                // slot 0 and values past the end read the last slot.
                startChaboCallback(keynoteParams[Mathf.Clamp(currentCHABO, 1, keynoteParams.Count) - 1].level, currentCHABO, musicInfo.totalChabo, isFinish);
                if (isCurrentMadiSkip == false) {
                    prop_NoteBoard.Show(feverKeynoteParams[Mathf.Clamp(feverStep, 0, feverKeynoteParams.Length)].note, false, this);
                    prop_TouchTempo.Show();
                }
                else {
                    // A skipped madi shows nothing and uses up one miss penalty instead.
                    --countMissPanelty;
                }
                // The first finish step fires FINISH_START; FINISH_END fires when finishStep
                // reaches FEVER_MADI_COUNT - 1.
                if (isFinish) {
                    ++finishStep;
                    if (finishStep == 1 && feverStep < FEVER_MADI_COUNT) {
                        stateCallback(MUSICSTATION_STATE.FINISH_START);
                    }
                    else if (finishStep == FEVER_MADI_COUNT - 1) {
                        stateCallback(MUSICSTATION_STATE.FINISH_END);
                    }
                }
                feverStep++;
            }
            return;
        }
        // Judging waits a seventh of a madi; with no touch by then, Touch(true) forces one and the
        // board hides before the result is reported.
        StartCoroutine((new GameTimer()).Interval(musicInfo.timeMADI / 7.0f, () => {
            if (prop_TouchTempo.latestJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.NONE) {
                prop_TouchTempo.Touch(true);
                prop_NoteBoard.Hide(isObserverMode == false);
            }
            LogJudge();
            endCahboCallback(prop_TouchTempo.latestJudge, keynoteParams[Mathf.Clamp(currentCHABO, 1, keynoteParams.Count) - 1].level, currentCHABO, false);
            // After the last fever chart has been judged, normal play resumes and fever ends
            // before the chart counter moves on; the chart count stays, so no chart follows.
            if (feverStep == FEVER_MADI_COUNT) {
                normalStep = 0;
                SetFeverStatus(false, FEVER_MADI_COUNT);
                stateCallback(MUSICSTATION_STATE.FEVER_END);
            }
            currentCHABO++;
            // Charts remain while feverStep is below FEVER_MADI_COUNT; once all have been shown,
            // the board is hidden instead.
            if (feverStep < FEVER_MADI_COUNT) {
                LogState("FeverTime - feverStep < FEVER_MADI_COUNT", currentCHABO, musicInfo.totalChabo, Mathf.Clamp(feverStep, 0, feverKeynoteParams.Length), feverKeynoteParams);
                startChaboCallback(keynoteParams[Mathf.Clamp(currentCHABO, 1, keynoteParams.Count) - 1].level, currentCHABO, musicInfo.totalChabo, isFinish);
                if (isCurrentMadiSkip == false) {
                    prop_NoteBoard.Show(feverKeynoteParams[Mathf.Clamp(feverStep, 0, feverKeynoteParams.Length)].note, false, this);
                    prop_TouchTempo.Show();
                }
                else {
                    --countMissPanelty;
                }
                if (isFinish) {
                    ++finishStep;
                    if (finishStep == 1 && feverStep < FEVER_MADI_COUNT) {
                        stateCallback(MUSICSTATION_STATE.FINISH_START);
                    }
                    else if (finishStep == FEVER_MADI_COUNT - 1) {
                        stateCallback(MUSICSTATION_STATE.FINISH_END);
                    }
                }
                feverStep++;
            }
            else {
                prop_NoteBoard.Hide(isObserverMode == false);
            }
        }));
    }
}
