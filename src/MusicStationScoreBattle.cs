/*
 * Runs the score-battle stage. InsertDisc loads the music at the "Hard" setting, builds the
 * pattern list from a fixed 21-slot level sequence and prepares audio. isFinish marks the end of
 * each 21-pattern pass. Switching isShowtime on fills a separate array of level-8 patterns, which
 * UpdateMadi_ShowTime then steps through on a timer.
 */
using UnityEngine;
using System.Collections.Generic;
using GameLib;
using System;
using System.Linq;

public class MusicStationScoreBattle : MusicStation
{
    public override void InsertDisc(MusicStationDisc pMusicStationDisc, RandomIndexGenerator pRandomGenerator)
    {
        // Forces a table load when the music list is missing, because the builder reads keynote
        // lists from NetTable.
        if (NetTable.IsMusicListNull())
            NetTable.LoadForce(true);

        musicstationDisc = pMusicStationDisc;
        randomIndexer = pRandomGenerator;
        musicInfo.SetMusicData(musicstationDisc.music, "Hard");

        BuildChaboScoreBattle();

        prop_TouchNoteKeys[2].gameObject.SetActive(pMusicStationDisc.keyType == 4);
        prop_TouchNoteKeys[3].gameObject.SetActive(pMusicStationDisc.keyType == 4);

        AudioSource tempAS;
        musicPlayer = tempAS = GetComponent<AudioSource>();
        if (tempAS == null) { musicPlayer = tempAS = gameObject.AddComponent<AudioSource>(); tempAS.playOnAwake = false; }

        if (GetComponent<AudioListener>() == null) gameObject.AddComponent<AudioListener>();

        musicPlayer.clip = ResourceManager.LoadMusic(musicInfo);
    }

    private void BuildChaboScoreBattle()
    {
        int totalMADI = 0;
        var keynoteParams = new List<KeynoteParam>();
		randomIndexer.latestOffset = 0;

        // The same level sequence applies at every modeLevel. A full pass is 20 × 2 + 5 = 45 bars,
        // with the last slot counting 5.
        int[] pos = { 2, 3, 4, 5, 6, 6, 6, 6, 7, 7, 7, 7, 8, 8, 8, 8, 9, 9, 9, 9, 9 };
        do
        {
            for (int k = 0; k < 21; ++k)
            {
                var list = NetTable.GetKeynoteParamList(musicstationDisc.difficulty, pos[k], musicstationDisc.keyType);


				list.Sort((x, y) => x.id.CompareTo(y.id));

				// Sorting by id first keeps a generator index pointing at the same entry whatever
				// order the table returns.
				int randIdx0 = randomIndexer.isEnabled ? randomIndexer.GetValue(randomIndexer.latestOffset, list.Count) : UnityEngine.Random.Range(0, list.Count);

				keynoteParams.Add(list[randIdx0]);

                musicInfo.totalChabo += 1;
				totalMADI += k == 20 ? 5 : 2;

				// Stops as soon as the bar target is met, possibly mid-pass, so totalFinish counts
				// only completed passes.
				if(totalMADI >= musicInfo.totalMADI)
					goto FINE;
            }
            musicInfo.totalFinish += 1;
        } while (totalMADI < musicInfo.totalMADI);

        FINE:
        this.keynoteParams = keynoteParams;
    }

    public override bool isFinish
    {
        get
        {
            // True at patterns 21, 42, 63 and so on: the ends of the 45-bar passes built above.
            return currentCHABO > 20 && currentCHABO % 21 == 0;
        }
    }

    public override bool isShowtime
    {
        // Backed by a static flag on MusicStation, so every station instance shares the value.
        get { return MusicStation.isShowtimeMode; }
        set
        {
            MusicStation.isShowtimeMode = value;

            if(MusicStation.isShowtimeMode)
            {
                // Every bar left before finishMADI gets one showtime pattern.
                remainShowtimeChabo = musicInfo.finishMADI - currentMadi;
                showtimeStep = showtimeToggleStep = countMissPanelty = 0;
                showtimeKeynoteParams = new KeynoteParam[remainShowtimeChabo];

                var list = new List<KeynoteParam>();
                // The candidates are all level-8 entries whose keytype matches the disc's key
                // type.
                var keynoteParams = NetTable.GetKeynoteList();
                for (int i = 0; i < keynoteParams.Count; i++)
                {
                    var keynoteParam = keynoteParams[i];

					if(keynoteParam.level == 8 && keynoteParam.keytype.Equals(musicstationDisc.keyType))
					{
                        list.Add(keynoteParam);
                    }
                }

                for (int i = 0; i < remainShowtimeChabo; i++)
                {
                    // These picks use UnityEngine.Random rather than randomIndexer, so showtime
                    // patterns do not follow the shared generator.
                    var rand = UnityEngine.Random.Range(0, list.Count);
                    showtimeKeynoteParams[i] = list[rand];
                }
            }
        }
    }

    protected override void UpdateMadi_ShowTime()
    {
        // Runs a step while showtime patterns remain, the bar is not past finishMADI, currentCHABO
        // still indexes the regular list, and play is on. Otherwise the else branch ends showtime.
        if ( 0 < remainShowtimeChabo && currentMadi <= this.musicInfo.finishMADI && currentCHABO - 1 < this.keynoteParams.Count && isPlaying)
        {
            // Schedules the step through GameTimer.Interval with an interval of one seventh of a
            // bar.
            StartCoroutine(
                new GameTimer().Interval(musicInfo.timeMADI / 7f, 
                delegate ()
                {
                    // A pattern not yet judged is resolved by a forced touch, and the board is
                    // hidden before the next pattern is shown.
                    if (prop_TouchTempo.latestJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.NONE)
                    {
                        prop_TouchTempo.Touch(true);
                        prop_NoteBoard.Hide(!isObserverMode);
                    }

                    LogJudge();
                    // The judged level comes from the regular list, with the index clamped to
                    // 1..Count so that currentCHABO 0 maps to the first entry.
                    endCahboCallback(prop_TouchTempo.latestJudge,
                                        keynoteParams[Mathf.Clamp(currentCHABO, 1, keynoteParams.Count) - 1].level,
                                        currentCHABO,
                                        false);
                    if (isPlaying == false)
                        return;

                    // 다음 땅콩으로 갈떄를 말해준다.
                    prop_NoteBoard.Show(showtimeKeynoteParams[showtimeStep].note, false, this);
                    prop_TouchTempo.Show();
                    LogState(
                        "FeverTime - feverStep != FEVER_MADI_COUNT",
                        currentCHABO, musicInfo.totalChabo,
                        showtimeStep,
                        showtimeKeynoteParams);

                    startChaboCallback(showtimeKeynoteParams[showtimeStep].level, currentCHABO, musicInfo.totalChabo, isFinish);

                    if (isFinish == false)
                    {
                        // Outside a finish, two timer steps make one pattern: the first sets the
                        // toggle, and the second clears it and advances currentCHABO.
                        if (showtimeToggleStep == 0)
                        {
                            showtimeToggleStep++;
                        }
                        else
                        {
                            showtimeToggleStep--;
                            currentCHABO++;
                        }
                    }
                    else
                    {
                        // During a finish, currentCHABO advances only once finishStep reaches 4.
                        // That also sets finishStep to -1 and signals FINISH_END.
                        showtimeToggleStep = 0;
                        finishStep++;
                        if (finishStep == 4)
                        {
                            currentCHABO++;
                            finishStep = -1;
                            if (stateCallback != null) stateCallback(MUSICSTATION_STATE.FINISH_END);
                        }
                    }

                    // Every step uses up one showtime pattern and clears the miss penalty.
                    showtimeStep++;
                    remainShowtimeChabo--;
                    countMissPanelty = 0;
                }));
        }
        else
        {
            // Resets the showtime index, then signals SHOWTIME_END followed by
            // DISPLAYING_MUSIC_END.
            showtimeStep = 0;
            stateCallback(MUSICSTATION_STATE.SHOWTIME_END);
            stateCallback(MUSICSTATION_STATE.DISPLAYING_MUSIC_END);
        }
    }
}
