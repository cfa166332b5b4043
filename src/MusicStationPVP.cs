/*
 * Builds the pattern list for battle-party and club stages and marks where each finish block ends;
 * other stage modes fall through to the base MusicStation. InsertDisc stores the disc and random
 * generator, then calls the matching BuildChabo method, which fills keynoteParams and increments
 * musicInfo.totalChabo and totalFinish. The isFinish override has to use the same block sizes as
 * those builders. Awake only scales the note board, and only in BEATUP control mode.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using GameLib;
using System;
using System.Linq;
using UnityEngine.EventSystems;

public class MusicStationPVP : MusicStation
{
	/// <summary>
	/// Turned on for every control mode except BEATUP, where Awake turns it off and scales the note
	/// board itself.
	/// </summary>
	public FitScreen fitScreen;

    /// 배틀 파티용 곡정보 생성
    private void BuildChabo_BattleParty()
    {
        // Alternates a 17-pattern block from basicpos with a 17-pattern block from pos until the
        // running bar count reaches musicInfo.totalMADI. Each pattern counts 2 bars except a
        // block's last, which counts 5, so a full block is 37 bars. Example: an 80-bar target
        // gives 37 + 37 = 74, then three basicpos patterns bring it to 80.
        int totalMADI = 0;
        var keynoteParams = new List<KeynoteParam>();

		// Reset so this build reads randomIndexer starting from offset zero.
		randomIndexer.latestOffset = 0;
		// Rows are picked by modeLevel-1, so modeLevel has to be 1..3. Each value is the level
		// passed to GetKeynoteParamList for that slot.
		int[,] pos = new int[,] {
			{3,3,3,3,4,4,4,4,5,5,5,5,6,6,6,6,6},
			{4,4,4,4,5,5,5,5,6,6,6,6,7,7,7,7,7},
			{6,6,6,6,7,7,7,7,8,8,8,8,9,9,9,9,9}
		};

		int[,] basicpos = new int[,] {
			{4,4,5,5,4,4,5,5,4,4,5,5,4,4,5,5,5},
			{5,5,6,6,5,5,6,6,5,5,6,6,5,5,6,6,7},
			{7,7,8,8,7,7,8,8,7,7,8,8,7,7,8,8,9}
		};

		do {
			for(int L=0; L<17; L++) {
				var list = NetTable.GetKeynoteParamList(musicstationDisc.difficulty, basicpos[musicstationDisc.modeLevel-1,L], musicstationDisc.keyType);

				// Sorting by id makes a given index select the same entry whatever order the table
				// returns, which matters when the index comes from randomIndexer.
				list.Sort((x, y) => x.id.CompareTo(y.id));

				// When randomIndexer is disabled the pick comes from UnityEngine.Random, so it
				// does not follow the generator's offset.
				int randIdx0 = randomIndexer.isEnabled ? randomIndexer.GetValue(randomIndexer.latestOffset, list.Count) : UnityEngine.Random.Range(0, list.Count);

				keynoteParams.Add(list[randIdx0]);

				musicInfo.totalChabo += 1;
				totalMADI += L == 16 ? 5 : 2;
				// Stops mid-block as soon as the target is met, so totalFinish counts only
				// completed blocks. At least one pattern is always added, even for a zero target.
				if(totalMADI >= musicInfo.totalMADI)
					goto FINE;
			}
			// One finish per completed block; isFinish becomes true at the same pattern counts.
			musicInfo.totalFinish += 1;

			for(int k=0; k<17; k++) {
				var list = NetTable.GetKeynoteParamList(musicstationDisc.difficulty, pos[musicstationDisc.modeLevel-1,k], musicstationDisc.keyType);


				list.Sort((x, y) => x.id.CompareTo(y.id));

				int randIdx0 = randomIndexer.isEnabled ? randomIndexer.GetValue(randomIndexer.latestOffset, list.Count) : UnityEngine.Random.Range(0, list.Count);

				keynoteParams.Add(list[randIdx0]);
				if(k != 16)
					list.RemoveAt(randIdx0);

				musicInfo.totalChabo += 1;
				totalMADI += k == 16 ? 5 : 2;
				if(totalMADI >= musicInfo.totalMADI)
					goto FINE;
			}
			musicInfo.totalFinish += 1;
		} while(totalMADI < musicInfo.totalMADI);

		FINE:
		this.keynoteParams = keynoteParams;
    }

    void Awake()
    {
		{
			if(NetStageForm.EnterTo.musicStationControlMode == MUSICSTATION_CONTROLL_MODE.BEATUP) {
				fitScreen.enabled = false;
			} else {
				fitScreen.enabled = true;
				return;
			}

			RectTransform tempTr = beatup_NoteBoard.transform.GetComponent<RectTransform>();
			// Dividing by 16 and 9 lets the two components compare the screen against a 16:9
			// aspect.
			var test = new UnityEngine.Vector2(UnityEngine.Screen.width / 16f, UnityEngine.Screen.height / 9f);

			// Only screens wider than 16:9 are squeezed vertically. For example, 2560x1080 gives
			// 160 vs 120, so scaleY = 0.75. A 16:9 or narrower screen keeps its current scale.
			if( test.x > test.y) {
				float scaleX = GameUtil.IsIPhoneX == false ? 1f : GameUtil.ScreenIPhoneScale;
				float scaleY = test.y / test.x;
				tempTr.localScale = new Vector3(scaleX, scaleY, 1f);
			}
		}
    }

    public override void InsertDisc(MusicStationDisc pMusicStationDisc, RandomIndexGenerator pRandomGenerator)
    {
        // Only these four stage modes use the builders below; every other mode keeps the base
        // behaviour.
        if (!Extension.ContainEqualss(NetStageForm.EnterTo.stageMode, new NetStageForm.STAGE_MODE[] {
                NetStageForm.STAGE_MODE.BATTLE_PARTY,
                NetStageForm.STAGE_MODE.FAM_BATTLE_PARTY,
                NetStageForm.STAGE_MODE.COUPLE_BATTLE_PARTY,
                NetStageForm.STAGE_MODE.CLUB }))
        {
            base.InsertDisc(pMusicStationDisc, pRandomGenerator);
            return;
        }

        if (NetTable.IsMusicListNull())
            NetTable.LoadForce(true);

        musicstationDisc = pMusicStationDisc;
        randomIndexer = pRandomGenerator;
        // The music is loaded at the "Easy" setting before the builder reads musicInfo.totalMADI.
        musicInfo.SetMusicData(musicstationDisc.music, "Easy");

		AudioSource tempAS = null;

		switch(NetStageForm.EnterTo.stageMode) {
		case NetStageForm.STAGE_MODE.BATTLE_PARTY:
		case NetStageForm.STAGE_MODE.FAM_BATTLE_PARTY:
		case NetStageForm.STAGE_MODE.COUPLE_BATTLE_PARTY:
			BuildChabo_BattleParty();
			break;
        case NetStageForm.STAGE_MODE.CLUB:
			BuildChabo_CLUB();
            break;
        }

		// Touch keys 2 and 3 appear only for the four-key layout.
		prop_TouchNoteKeys[2].gameObject.SetActive(pMusicStationDisc.keyType == 4);
		prop_TouchNoteKeys[3].gameObject.SetActive(pMusicStationDisc.keyType == 4);
		// Reuses an existing AudioSource, or adds one with playOnAwake turned off.
		musicPlayer = tempAS = GetComponent<AudioSource>();
		if (tempAS == null) { musicPlayer = tempAS = gameObject.AddComponent<AudioSource>(); tempAS.playOnAwake = false; }

        if (GetComponent<AudioListener>() == null) gameObject.AddComponent<AudioListener>();

        musicPlayer.clip = ResourceManager.LoadMusic(musicInfo);
    }

    private void BuildChabo_CLUB()
    {
        // Always builds a fixed opening of 7 patterns (6 × 2 + 5 = 17 bars) and 5 level-1 patterns
        // (10 bars): 12 patterns and 27 bars in all. It then repeats 13-pattern blocks of 29 bars
        // until totalMADI is reached.
        int totalMADI = 0;
		var keynoteParams = new List<KeynoteParam>();
		randomIndexer.latestOffset = 0;

        // 다양한 버튼 타입을 표현하기위해 리스트를 만들어 놓고 하나씩 뽑는다.

        for (int k = 0; k < 7; ++k) {
            var list = NetTable.GetKeynoteParamList(
                    musicstationDisc.difficulty,
                    new int[,] {
                        { 4, 4, 4, 4, 5, 5, 5 },
                        { 5, 5, 5, 5, 6, 6, 7 },
                        { 7, 7, 7, 7, 8, 8, 9 }
                    }[musicstationDisc.modeLevel - 1, k],
                    musicstationDisc.keyType);

            list.Sort((x, y) => x.id.CompareTo(y.id));
            int randIdx0 = randomIndexer.isEnabled ? randomIndexer.GetValue(randomIndexer.latestOffset, list.Count) : UnityEngine.Random.Range(0, list.Count);

            keynoteParams.Add(list[randIdx0]);
            musicInfo.totalChabo += 1;
            totalMADI += k == 6 ? 5 : 2;
        }

        // These five slots always use level 1, whatever the modeLevel.
        for(int k=0; k<5; k++) {
            var list = NetTable.GetKeynoteParamList(
                    musicstationDisc.difficulty,
                    1,
                    musicstationDisc.keyType);

            list.Sort((x, y) => x.id.CompareTo(y.id));

            int randIdx0 = randomIndexer.isEnabled ? randomIndexer.GetValue(randomIndexer.latestOffset, list.Count) : UnityEngine.Random.Range(0, list.Count);

            keynoteParams.Add(list[randIdx0]);
            musicInfo.totalChabo += 1;
            totalMADI += 2;
        }

        #region 과제 13개
        do {
            for (int k = 0; k < 13; ++k) {
                var list = NetTable.GetKeynoteParamList(
                        musicstationDisc.difficulty,
                        new int[,] {
                            { 4, 4, 4, 4, 5, 5, 5, 5, 3, 4, 5, 6, 6 },
                            { 5, 5, 5, 5, 6, 6, 6, 6, 4, 5, 6, 7, 7 },
                            { 7, 7, 7, 7, 8, 8, 8, 8, 6, 7, 8, 9, 9 }
                        }[musicstationDisc.modeLevel - 1, k],
                        musicstationDisc.keyType);

                list.Sort((x, y) => x.id.CompareTo(y.id));

                int randIdx = randomIndexer.isEnabled ? randomIndexer.GetValue(randomIndexer.latestOffset, list.Count) : UnityEngine.Random.Range(0, list.Count);

                keynoteParams.Add(list[randIdx]);
                if (k != 12)
                    list.RemoveAt(randIdx);

                musicInfo.totalChabo += 1;
				totalMADI += k == 12 ? 5 : 2;
                // Only the block loop checks the target, so the 12 opening patterns are present
                // even when the target is smaller.
                if(totalMADI >= musicInfo.totalMADI)
                    goto FINE;
            }
            musicInfo.totalFinish += 1;
        } while (totalMADI < musicInfo.totalMADI);

        #endregion
		FINE:
        this.keynoteParams = keynoteParams;
    }

    /// <summary>
    /// Battle-party blocks end at patterns 17, 34, 51 and so on. Club ends its opening at 7, then
    /// its blocks at 25, 38, 51 and so on (12 opening patterns plus multiples of 13).
    /// </summary>
    public override bool isFinish
    {
        get
        {
            bool r;

            switch ( NetStageForm.EnterTo.stageMode )
            {
                case NetStageForm.STAGE_MODE.BATTLE_PARTY:
                case NetStageForm.STAGE_MODE.FAM_BATTLE_PARTY:
                case NetStageForm.STAGE_MODE.COUPLE_BATTLE_PARTY:
                    // True when currentCHABO is 17 + 17n; the clamp never takes effect because
                    // currentCHABO > 16 already holds.
                    r = currentCHABO > 16 && Mathf.Clamp(currentCHABO - 17, 0, 1000) % 17 == 0;
                    break;
                case NetStageForm.STAGE_MODE.CLUB:
                    {
                        // Pattern 7 closes the club's seven-pattern opening run.
                        if(currentCHABO == 7)
                        {
							r = true;
                        }
                        else
                        {
                            r = currentCHABO > 24 ? (Mathf.Clamp(currentCHABO - 25, 0, 1000) % 13 == 0 ? true : false) : false;
                        }
                    }
                    break;
                default:
                    r = base.isFinish;
                    break;
            }
            return r;
        }
    }
}
