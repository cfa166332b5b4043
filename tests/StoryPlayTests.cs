using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using GameLib;
using GameServer;
using UnityEngine;
using Xunit;

// A story stage played in 03.StoryStage: entered as MainUISenarioBegin enters it (StageHelper.reqStoryGameBegin
// with two helpers), played to its end, and its result sent to the server (set_story_done); and the tutorial
// (99.Tutorial_1th) to its end.
public class StoryPlayTests
{
    // Music 1 (GameTable): 5 chabos of 4 notes (levels 1, 1, 2, 2, 3); the song ends on madi 10,
    // before the fifth chabo is judged. A chabo of wrong keys only is a MISS, and a miss skips the
    // next madi (the music station's miss penalty): with misses on 2 and 4, chabo 3 never shows.
    [Theory]
    [InlineData(new int[0], "won")]
    [InlineData(new[] { 2, 4 }, "lost")]
    public void StoryStagePlayedScoresTheFormulaAndSendsItsResult(int[] wrong, string state)
    {
        using (var s = new Session("Story"))
        {
            lock (s.Server.Sync)
                foreach (int seq in new[] { 900, 901 })
                    ((System.Collections.Generic.List<Account>)s.Server.Accounts).Add(new Account { type = 1, id = "helper" + seq, seq = seq, nick = "Helper" + seq, sex = "m" });
            StartClient(s);

            DynamicEnvironment.SetSelectSenarioIndex(UIHelper.Scenario.NORMAL, 1, 1);
            StageForm.EnterTo.myTeam.EnterTo(NetManager.MyAvatar, 0);
            StageForm.EnterTo.myTeam.EnterTo(AvatarFactory.CreateAvatar(new AvatarBase(NetTable.GetNPCParam("default_female")), true), 1);
            StageForm.EnterTo.myTeam.EnterTo(AvatarFactory.CreateAvatar(new AvatarBase(NetTable.GetNPCParam("default_male")), true), 2);
            StageHelper.reqStoryGameBegin(900, 901);

            // A player's hands: once a madi's pattern shows, press its keys in order, then press the beat
            // bar when its bead passes the judge light. The song's madis run on frame time, so its frames
            // need not wait for the clock; the rest (loading, the server's replies) keeps real time.
            int pressed = -1, tapped = -1, combo = 0, expected = 0;
            StoryStage stage = null;
            PlayFrames(60, () => { lock (s.Server.Sync) return s.Me.plays.Any(p => p.state != "open"); }, m =>
            {
                if (m == null || !m.isPlaying || m.standard_NoteBoard == null || !m.standard_NoteBoard.gameObject.activeSelf) return;
                MusicStation_Prop_NoteBoard board = m.standard_NoteBoard;
                if (pressed != m.currentCHABO && board.totalNoteCount > 0 && !board.isComplete)
                {
                    pressed = m.currentCHABO;
                    for (int i = 0; i < board.totalNoteCount; i++)
                    {
                        string key = board.noteProps[i].key;
                        if (wrong.Contains(m.currentCHABO)) key = key == "4" ? "6" : "4";
                        Press(m.prop_TouchNoteKeys.First(k => k.inputKeyNum == key).gameObject);
                    }
                }
                if (tapped != m.currentCHABO && pressed == m.currentCHABO && m.prop_TouchTempo.eventTrigger.enabled && m.prop_TouchTempo.IsTouchActivate() && OnTheLight(m.prop_TouchTempo))
                {
                    tapped = m.currentCHABO;
                    Press(m.prop_TouchTempo.gameObject);
                    // The team's formula: level score x judge (PERFECT by its combo) x correct notes x bonuses.
                    bool miss = wrong.Contains(m.currentCHABO);
                    combo = miss ? 0 : combo + 1;
                    Assert.Equal(miss ? MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS : MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT, m.prop_TouchTempo.latestJudge);
                    expected += (int)StageForm.EnterTo.myTeam.GetStoryNormalScore(m.keynoteParams[m.currentCHABO - 1].level, 4, miss ? "MISS" : "PERFECT" + combo);
                    stage = UnityEngine.Object.FindObjectOfType<StoryStage>();
                }
            });
            Assert.Equal(4, tapped);
            Assert.Equal(Color.white, NetManager.MyAvatar.avatarCanvas.txtNickName.color);   // the nickname over the player's avatar
            Assert.Equal(expected, stage.totalScore.RawValue);
            Assert.Equal(state == "won", stage.isMissionComplete);   // the stage mission (3 perfects) is met by the third chabo on the beat
            lock (s.Server.Sync)
            {
                Assert.Equal(state, s.Me.plays.Single().state);
                Assert.Equal(state == "won" ? StageForm.EnterTo.param.den + StageForm.EnterTo.missionParam.reward_value : 0, s.Server.Money(s.Me, "dn"));
                Assert.Equal(state == "won" ? expected : 0, s.Me.story_records.Sum(r => r.score));
                Assert.Equal(state == "won" ? 3 : 0, s.Me.story_records.Sum(r => r.rating));   // a run on the beat earns 3 stars
            }
            System.Collections.Generic.List<NetData.SpecialInQuery> bm = null;   // a win counts for the BM row story_win
            Session.Ok(cb => NetManager.SpecialAchieveInQuery((e, l) => { bm = l; cb((int)e); }));
            Assert.Equal(state == "won" ? "y" : "n", bm.Single(m => m.mission_id == "story_win").success);
            if (state == "won")   // the result's stamps run through every buff icon, shown or not
                Assert.True(Until(() => stage.resultSuccessUI.objBuffIcons[3].GetComponentInChildren<UnityEngine.UI.Text>(true).text == "+0%", true));
            if (state == "lost")
            {
                // The fail page's retry (open: no auto panel) replays the play once the loss is recorded.
                int f = 0;
                Until(() => ++f > 120, true);
                Assert.True(stage.resultFailUI.btnRetry.interactable);
                stage.resultFailUI.btnRetry.onClick.Invoke();
                Assert.True(Until(() => { lock (s.Server.Sync) return s.Me.plays.Single().state == "open"; }, true));
            }
        }
    }

    // Auto play, as the story ready page's auto toggle starts it (StageHelper.OnAutoPlay): below three stars
    // it is refused with the code's message and the toggle goes off. With three stars and its confirm, the
    // auto panel counts down and the stage plays by itself (auto team, no keys pressed) to the score the
    // code gives it (stepScore[0] + 100, a win), sent to the server; the panel replays while the energy
    // lasts (two runs of 2 here), then stops with the energy message.
    [Fact]
    public void StoryAutoPlayRunsTheStageByItselfWhileTheEnergyLasts()
    {
        using (var s = new Session("Auto"))
        {
            StartClient(s);
            // A rebuilt root's splash goes on to the intro scene; the run starts once it is there (a stage
            // change started while the intro starts was lost, its sync scene reading a blank target).
            Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "01.Intro", true);
            DynamicEnvironment.SetSelectSenarioIndex(UIHelper.Scenario.NORMAL, 1, 1);
            StoryParam row = DynamicEnvironment.GetStoryParam();
            var toggle = new GameObject("toggleAuto").AddComponent<UnityEngine.UI.Toggle>();
            toggle.isOn = true;
            StageHelper.OnAutoPlay(row, null, toggle);
            Says("auto_notenough_star");
            Assert.False(toggle.isOn || DynamicEnvironment.IsStoryAuto);
            Answer("btnConfirm");

            lock (s.Server.Sync)
            {
                s.Me.story_records.Add(new StoryRecord { episode = 1, stage = 1, mode = "n", score = row.resultscore3, rating = 3, day = DateTime.Now.Date });
                s.Me.energy = 2 * row.energy + 1;
                s.Me.energy_at = DateTime.Now;
            }
            Session.Ok(cb => NetManager.StoryRecordRefresh("n", 1, 1, e => cb((int)e)));
            Session.Ok(cb => NetManager.EnergyRefresh(e => cb((int)e)));
            StageHelper.OnAutoPlay(row, NetManager.GetSenarioRecord(1, 1, "n"), toggle);
            Says("auto_ready");
            Answer("btnSelectOK");
            Until(() => Commands.Find("AutoPanel/root/btnExit") != null);
            Commands.Tap("AutoPanel/root/btnExit");   // the countdown's exit, then No: auto play goes on
            Says("auto_msg_cancel");
            Answer("btnSelectCancle");

            int score = 0;
            bool missionShown = false;   // auto play meets no mission: once the den line is written, its reward stays hidden
            PlayFrames(120, () => Alert() == NetTable.GetUITxt("auto_notenough_eg"), m =>
            {
                StoryStage stage = UnityEngine.Object.FindObjectOfType<StoryStage>();
                if (stage != null && stage.resultSuccessUI.gameObject.activeSelf) score = stage.totalScore.RawValue;
                if (stage != null && !string.IsNullOrEmpty(stage.resultSuccessUI.txtRewardDen.text)) missionShown |= stage.resultSuccessUI.missionRewardValue.gameObject.activeInHierarchy;
            });
            Says("auto_notenough_eg");
            Assert.Equal(row.resultscore1 + 100, score);
            Assert.False(missionShown);
            Assert.False(DynamicEnvironment.IsStoryAuto);
            Assert.Null(UnityEngine.Object.FindObjectOfType<Story_AutoPanel>());
            Assert.Equal(1, NetManager.energyStatus.energy);
            lock (s.Server.Sync)
            {
                Assert.Equal(2, s.Me.story_records.Single().today_clear);
                Assert.Equal("won", s.Me.plays.Single().state);
                Assert.Equal(1, s.Me.energy);
            }
        }
    }

    // An alert's button, pressed a moment after it opened (as a player would), and the alert closed.
    static void Answer(string button)
    {
        int frames = 0;
        Until(() => ++frames > 40);
        Commands.Tap("UISceneController/compAlert/" + button);
        Assert.True(Until(() => Alert() == null));
    }

    // The alert shows the code's text of that key.
    static void Says(string key)
    {
        Until(() => Alert() == NetTable.GetUITxt(key));
        Assert.Equal(NetTable.GetUITxt(key), Alert());
    }

    static string Alert() { AlertBox box = UISceneController.Instance.compAlert; return box.STATEPOP == AlertBox.State.IDLE ? null : box.textContents.text; }

    // The family battle's stage (06.FamStage), entered as the battle ready page enters it (set_fam_battle_ready,
    // then FamStageForm): each judged chabo scores the fam formula (level score x judge x correct notes; the fam
    // buff's double roll is pinned off) and deals it as damage; the first NPC's bar (5000) falls, the next one steps in, and
    // the result page sends the score and the cleared NPCs (set_fam_battle_done), whose reward the server pays.
    [Fact]
    public void FamStagePlayedDealsItsScoreAndSendsItsResult()
    {
        using (var s = new Session("Fam"))
        {
            Account other = EnterFamStage(s, "1");


            int tapped = -1, score = 0;
            FamStage stage = null;
            PlayFrames(90, () => { lock (s.Server.Sync) return other.fbattle_seq == 0; }, m =>
            {
                stage = UnityEngine.Object.FindObjectOfType<FamStage>();
                // The buff's double roll (UnityEngine.Random) pinned to never: a doubled chabo fells the first NPC a
                // chabo early, and the swap's cut scene (UI hidden, the song running on) then swallows chabo 4.
                if (stage != null && stage.buffJudgement != null)
                    foreach (FamHelper.BuffType type in stage.buffJudgement.Keys.ToList()) stage.buffJudgement[type] = 0;
                if (m == null || !m.isPlaying || m.standard_NoteBoard == null || !m.standard_NoteBoard.gameObject.activeSelf) return;
                MusicStation_Prop_NoteBoard board = m.standard_NoteBoard;
                if (tapped != m.currentCHABO && board.totalNoteCount > 0 && !board.isComplete)
                    for (int i = 0; i < board.totalNoteCount; i++) Press(m.prop_TouchNoteKeys.First(k => k.inputKeyNum == board.noteProps[i].key).gameObject);
                if (tapped != m.currentCHABO && board.isComplete && m.prop_TouchTempo.eventTrigger.enabled && m.prop_TouchTempo.IsTouchActivate() && OnTheLight(m.prop_TouchTempo))
                {
                    tapped = m.currentCHABO;
                    int before = stage.resultInfo.score.RawValue;
                    Press(m.prop_TouchTempo.gameObject);
                    Assert.Equal(MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT, m.prop_TouchTempo.latestJudge);
                    int one = (int)(AvatarTeamBase.LEVEL_SCORES[m.keynoteParams[m.currentCHABO - 1].level] * AvatarTeamBase.CHABO_JUDGE_COE["PERFECT" + Math.Min(6, m.comboPerfect)] * 4 * (1 + stage.ownAvatar.avatarBase.PERFECT_INC * 0.01f));
                    int dealt = stage.resultInfo.score.RawValue - before;
                    Assert.Equal(one, dealt);
                    score += dealt;
                }
            });
            Assert.Equal(4, tapped);
            Assert.Equal(score, stage.resultInfo.score.RawValue);
            Assert.True(stage.uiMgr.IsWinGame());
            Assert.Equal(1, stage.uiMgr.nowEnIdx);
            // The won page shows the server's reward: den, family coins, family exp.
            Assert.True(Until(() => stage.successUI.btnOK.enabled, true));
            Assert.Equal(string.Format("<color='#FFFFFF'>{0:###,###,##0}</color>", Server.FamBattleDn), stage.successUI.objRewardTxt[0].text);
            Assert.Equal(Server.FamBattleDn, NetManager.monetary.dn);
            lock (s.Server.Sync)
            {
                Assert.Equal(score, s.Server.Families.Single(f => f.name == "Moons").camps[0]);
                Assert.Equal(Server.FamBattleDn, other.money["dn"]);
            }
        }
    }

    // The ready page draws either shipped song: song 2 (26 madis) picks four distinct patterns at a level, so
    // its fam stage begins only with four keynote rows a level (one each, InsertDisc threw before the play).
    [Fact]
    public void FamStageOnTheLongerSongBegins()
    {
        using (var s = new Session("Fam2"))
        {
            EnterFamStage(s, "2");
            MusicStation played = null;
            PlayFrames(30, () => played != null, m => { if (m != null && m.isPlaying) played = m; });
            Assert.NotNull(played);
            Assert.Equal(13, played.keynoteParams.Count);
        }
    }

    /// <summary>Two families (the other's camp to fight), then the fam stage on the song, entered as the battle ready page
    /// enters it (set_fam_battle_ready, then FamStageForm); returns the other family's master.</summary>
    static Account EnterFamStage(Session s, string music)
    {
        lock (s.Server.Sync) s.Me.money["dn"] = Server.FamCreateFee;
        Session.Ok(cb => NetManager.ReqCreateFAM("Stars", "n", new[] { 2 }, e => cb((int)e)));
        Account other = s.SignUp("Other");
        lock (s.Server.Sync) other.money["dn"] = Server.FamCreateFee;
        Session.Ok(cb => NetManager.ReqCreateFAM("Moons", "n", new[] { 2 }, e => cb((int)e)));
        StartClient(s);
        FamStageParam camp = NetTable.GetFamStageParam(1);
        Session.Ok(cb => NetManager.ReqFamBattleReady(camp.stage, music, FamHelper.SupportType.b, (e, seq, buffs) =>
        {
            FamStageForm.EnterTo = new FamStageForm { stageKey = camp.map, musicID = music, modeLevel = camp.mode, campIndex = camp.stage, playSeq = seq, buffLev = buffs[0].lvl, isBlueCamp = true };
            FamStageForm.EnterTo.ownPlayer = NetManager.MyAvatar;
            cb((int)e);
        }));
        UISceneController.Instance.ChangeScene(UISceneController.Scene.FamStage, true);
        return other;
    }

    // The score battle's stage (07.ScoreBattleStage), entered as the score battle page enters it (set_score_ready,
    // the day's scoreBattleList row, the boss the server draws): each chabo judged on the beat scores level score
    // x judge x correct notes (grade off: no avatar bonus); the result page sends the total (set_score_done),
    // paid by the row's steps.
    [Fact]
    public void ScoreBattleStagePlayedScoresTheFormulaAndSendsItsResult()
    {
        using (var s = new Session("Score"))
        {
            StartClient(s);
            NetData.TodayScoreBattle today = null;
            Session.Ok(cb => NetManager.ScoreBattleEnterRequest("n", (e, a, t) => { today = t; cb((int)e); }));
            ScoreBattleParam row = NetTable.GetScoreBattleParam(today.played);
            Session.Ok(cb => NetManager.ReqScoreBattleReady(today.played, today.gem, false, (e, ready) =>
            {
                var form = BaseStageForm<ScoreBattleStageForm>.EnterTo = new ScoreBattleStageForm();
                form.ownPlayer = NetManager.MyAvatar;
                form.enemyAvatar = AvatarFactory.CreateAvatar(new AvatarBase(NetTable.GetNPCParam("npc340")));
                form.bossAvatar = AvatarFactory.CreateAvatar(new AvatarBase(NetTable.GetNPCParam(((MainUIScoreBattle.NpcKey)ready.hero).ToString())));
                form.play_seq = (int)ready.play_seq;
                form.stageKey = row.map;
                form.modeLevel = row.difficulty;
                form.BossIdx = ready.hero;
                form.bonusKeynote = new[] { "cam", "fear", "extend", "rush" }[ready.hero];
                form.musicID = today.played;
                form.rewardGem = today.gem;
                cb((int)e);
            }));
            UISceneController.Instance.ChangeScene(UISceneController.Scene.ScoreBattleStage, true);

            int tapped = -1, expected = 0;
            ScoreBattleStage stage = null;
            PlayFrames(90, () => { lock (s.Server.Sync) return s.Me.plays.Any(p => p.state != "open"); }, m =>
            {
                stage = UnityEngine.Object.FindObjectOfType<ScoreBattleStage>();
                if (m == null || !m.isPlaying || m.standard_NoteBoard == null || !m.standard_NoteBoard.gameObject.activeSelf) return;
                MusicStation_Prop_NoteBoard board = m.standard_NoteBoard;
                if (tapped != m.currentCHABO && board.totalNoteCount > 0 && !board.isComplete)
                    for (int i = 0; i < board.totalNoteCount; i++) Press(m.prop_TouchNoteKeys.First(k => k.inputKeyNum == board.noteProps[i].key).gameObject);
                if (tapped != m.currentCHABO && board.isComplete && m.prop_TouchTempo.eventTrigger.enabled && m.prop_TouchTempo.IsTouchActivate() && OnTheLight(m.prop_TouchTempo))
                {
                    tapped = m.currentCHABO;
                    Press(m.prop_TouchTempo.gameObject);
                    Assert.Equal(MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT, m.prop_TouchTempo.latestJudge);
                    expected += (int)(AvatarTeamBase.LEVEL_SCORES[m.keynoteParams[m.currentCHABO - 1].level] * AvatarTeamBase.CHABO_JUDGE_COE["PERFECT" + Math.Min(6, m.comboPerfect)] * 4);
                    Assert.Equal(expected, stage.resultInfo.score.RawValue);
                }
            });
            Assert.Equal(4, tapped);
            lock (s.Server.Sync)
            {
                Assert.Equal("won", s.Me.plays.Single().state);
                Assert.Equal(expected, s.Me.score_best);
            }
        }
    }

    // The event story stage (09.EventStoryStage), entered as the event ready page enters it with two helpers
    // picked (StageHelper.reqEventStoryGameBegin: set_estory_ready, music 1 by the row's bpm): the intro, the
    // ace pick, the first, second and ace battles (a PLAY_MODE drawn, then one picked at each player change:
    // KEY2, KEY4, KEY4_FEVER), the result page and set_estory_done. Played with no key, every chabo is missed:
    // the NPCs take the points, the fail page sends the loss and its retry (set_estory_retry, the row's
    // energy again) replays the stage. Played on the beat, each chabo scores the event formula (level score x
    // judge x correct notes x the dancer's bonuses, x 1.3 in fever); the higher of it and the NPC's takes the
    // chabo's point (2 in the ace battle), and the won page sends the points, paid by the row's exp and den
    // (a level-up here: its pop-up shows the new level), its stamps running through every buff icon, shown or not.
    [Fact]
    public void EventStoryStagePlayedLostRetriedAndWon()
    {
        using (var s = new Session("Event"))
        {
            lock (s.Server.Sync)
            {
                foreach (int seq in new[] { 900, 901 })
                    ((System.Collections.Generic.List<Account>)s.Server.Accounts).Add(new Account { type = 1, id = "helper" + seq, seq = seq, nick = "Helper" + seq, sex = "m" });
                s.Me.exp = 80;
            }
            StartClient(s);
            DynamicEnvironment.EventStoryHero = "h1";
            DynamicEnvironment.storyMode = DynamicEnvironment.StoryMode.Event;
            DynamicEnvironment.EventStoryParam = NetTable.GetEventStoryParam("h1", "n", 1, 1);
            EventStoryForm.EnterTo = new EventStoryForm { heroine = "h1", stageIndex = 1, difficulty_mode = "n",
                eventParams = NetTable.GetEventStoryList().Where(r => r.heroine == "h1" && r.stage == 1 && r.mode == "n").ToList() };
            EventStoryForm.EnterTo.myTeam.EnterTo(NetManager.MyAvatar, 0);
            EventStoryForm.EnterTo.myTeam.EnterTo(AvatarFactory.CreateAvatar(new AvatarBase(NetTable.GetNPCParam("default_female")), true), 1);
            EventStoryForm.EnterTo.myTeam.EnterTo(AvatarFactory.CreateAvatar(new AvatarBase(NetTable.GetNPCParam("default_male")), true), 2);
            StageHelper.reqEventStoryGameBegin(900, 901);

            EventStoryStage stage = PlayEventStory(s, false, "lost");
            Assert.True(stage.uiMgr.enemyTeamScore > stage.uiMgr.myTeamScore);
            Assert.True(Until(() => stage.resultFailUI.btnRetry.interactable, true));
            stage.resultFailUI.btnRetry.onClick.Invoke();
            Assert.True(Until(() => { lock (s.Server.Sync) return s.Me.plays.Single().state == "open"; }, true));

            stage = PlayEventStory(s, true, "won", true);
            Assert.Equal(EventStoryForm.EnterTo.myMemberScores.Sum(), stage.uiMgr.myTeamScore);
            Assert.Equal(EventStoryForm.EnterTo.enemyMemberScores.Sum(), stage.uiMgr.enemyTeamScore);
            Assert.True(stage.uiMgr.myTeamScore > stage.uiMgr.enemyTeamScore);
            Assert.True(Until(() => stage.resultSuccessUI.btnMain.enabled, true));
            Assert.Equal("<color='#FFFFFF'>200</color>", stage.resultSuccessUI.txtDen.text);
            Assert.Equal(200, NetManager.monetary.dn);
            Assert.Equal("2", stage.resultSuccessUI.storyResultPopup.eff_Obj[0].GetComponentInChildren<UnityEngine.UI.Text>(true).text);
            Assert.Equal("+0%", stage.resultSuccessUI.objBuffIcons[3].GetComponentInChildren<UnityEngine.UI.Text>(true).text);
            lock (s.Server.Sync)
            {
                Assert.Equal(4, s.Me.energy);
                Assert.Equal(2, s.Me.lvl);
                Assert.Equal(60, s.Me.exp);
                Assert.Equal(1, s.Me.estory_records.Single().today_clear);
            }
        }
    }

    // Plays the event stage to its result (the server's play closed): the leader picked as ace, the first
    // mode button shown picked at a player change; on the beat, each chabo's keys and the beat bar on the light.
    // The music station throws nothing (a fever battle drawn first ends on its last chart, counted as its
    // chabos: the player change waits for it). With escape (a retried play), Escape during play opens the
    // pause screen: no second input watcher left by the retry presses its Continue in the same frame.
    static EventStoryStage PlayEventStory(Session s, bool onBeat, string state, bool escape = false)
    {
        int pressed = -1, tapped = -1, chabos = 0, fourKeys = 0, escaped = 0;
        EventStoryStage stage = null;
        var thrown = new System.Collections.Generic.List<string>();
        Application.LogCallback log = (text, trace, type) => { if (type == LogType.Exception && trace.Contains("MusicStation")) thrown.Add(text + trace); };
        Application.logMessageReceivedThreaded += log;
        PlayFrames(100, () => { lock (s.Server.Sync) return s.Me.plays.Any(p => p.state != "open"); }, m =>
        {
            stage = UnityEngine.Object.FindObjectOfType<EventStoryStage>();
            if (stage == null || m == null) return;
            EventStoryUI ui = stage.uiMgr;
            if (onBeat && ui.panelAce.gameObject.activeSelf && ui.aceIdx == -1) ui.btnAceChoice[0].onClick.Invoke();
            if (onBeat && ui.panelMode.gameObject.activeSelf && ui.modeIdx == -1)
                ui.btnModeChoice.First(b => b.transform.parent.gameObject.activeSelf && b.enabled).onClick.Invoke();
            // Escape after a chabo, twice (the second time its Continue has a listener): the pause screen opens and
            // stays open, not closing, until its Continue is pressed a frame later.
            if (escaped % 3 == 1) { Assert.True(stage.pauseUI.gameObject.activeSelf && !stage.pauseUI.IsClosing); escaped++; return; }
            if (escaped % 3 == 2) { stage.pauseUI.btnContinue.onClick.Invoke(); escaped++; return; }
            if (escape && escaped < 6 && chabos > escaped / 3 && tapped == m.currentCHABO && m.isPlaying && !m.isPaused && ui.pauseButton.gameObject.activeSelf && ui.pauseButton.interactable)
            {
                escaped++;
                UnityEngine.EngineHost.PressKey(KeyCode.Escape);
                UnityEngine.EngineHost.ReleaseKey(KeyCode.Escape);
                return;
            }
            if (!onBeat || !m.isPlaying || !m.standard_NoteBoard.gameObject.activeSelf) return;
            MusicStation_Prop_NoteBoard board = m.standard_NoteBoard;
            if (tapped != m.currentCHABO && board.totalNoteCount > 0 && !board.isComplete)
            {
                // The next key of the pattern, a frame each (a key the board does not take yet is pressed again).
                pressed = m.currentCHABO;
                Press(m.prop_TouchNoteKeys.First(k => k.inputKeyNum == board.noteProps[board.currentNoteIdx].key).gameObject);
            }
            if (tapped != m.currentCHABO && pressed == m.currentCHABO && board.isComplete && m.prop_TouchTempo.eventTrigger.enabled && m.prop_TouchTempo.IsTouchActivate() && OnTheLight(m.prop_TouchTempo))
            {
                tapped = m.currentCHABO;
                chabos++;
                Press(m.prop_TouchTempo.gameObject);
                Assert.Equal(MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT, m.prop_TouchTempo.latestJudge);
                KeynoteParam row = m.keynoteParams[m.currentCHABO - 1];
                AvatarBase dancer = stage.ownAvatar.avatarBase;
                int one = (int)(AvatarTeamBase.LEVEL_SCORES[row.level] * AvatarTeamBase.CHABO_JUDGE_COE["PERFECT" + Math.Min(6, m.comboPerfect)] * row.note.Length
                    * (1 + dancer.NPC_SCORE_INC * 0.01f) * (1 + dancer.PERFECT_INC * 0.01f) * (MusicStation.isFever ? 1.3f : 1f));
                Assert.Equal(one.ToString(), stage.uiMgr.txtScore[0].text);
                if (row.keytype == 4) fourKeys++;
            }
        });
        Application.logMessageReceivedThreaded -= log;
        Assert.Empty(thrown);   // the fever battles end without reading past their charts
        lock (s.Server.Sync) Assert.Equal(state, s.Me.plays.Single().state);
        Assert.True(!onBeat || (chabos >= 3 && chabos == tapped));   // every chabo shown is played: none falls in a player change
        Assert.True(!onBeat || fourKeys > 0);   // every run draws KEY4 for one battle: its four-key board comes and scores
        Assert.True(!escape || escaped == 6);
        return stage;
    }

    // The client as the program has it in the lobby: the persistent root, the shipped bundles, the game
    // table and the signed-in user's tutorial steps.
    static void StartClient(Session s)
    {
        HostSettings.Parse(new[] { "--data", Path.Combine(s.Dir, "client"), "--resources", Path.Combine(Session.Repo, "Resources"),
            "--server", s.Server.BaseUrl, "--cert", s.Server.CertPath }).Apply();
        Scenes.RegisterAll();
        // A run starts in no scene (the last test's stage scene would keep ChangeScene from entering it again).
        // The first run builds the persistent root as the splash scene has it (UISceneController.Instance
        // would make a bare one, its empty fields filled with blanks).
        EngineHost.RegisterScene("Blank", () =>
        {
            if (UISceneController.Isable()) return;
            typeof(Scenes).GetMethod("Splash", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            UnityEngine.Object.DestroyImmediate(GameObject.Find("Splash"));
        });
        UnityEngine.SceneManagement.SceneManager.LoadScene("Blank");
        EngineHost.Step(1 / 60f);
        // A stage left paused (the music station's pause stops the engine's clock) would keep it stopped.
        Time.timeScale = 1;
        UISceneController.Instance.IsCompleteNet = true;
        Bundles("gametable", "stage", "trainereffect");
        Assert.True(NetTable.Init());
        if (GameConfiguration.Instance == null) GameConfiguration.Create("stage");
        GameConfiguration.Instance.SetTutoProgress(s.Me.tutorial);
    }

    // Tutorial_1th, entered as the story page's tutorial button enters it: its prologue (the scenario
    // text senario_0_1) talks, and the next button moves on to its stage (music 2), whose guided steps are
    // tapped through, the free try played on the beat, the song played out; the epilogue talks and the
    // tutorial leaves for the lobby, its first step sent to the server (set_tutorial_status).
    // A player who misses every free try gets the try made for them after the fifth miss (each miss moves
    // the try two madis on); the song is long enough for that way too.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TutorialPlaysToItsEndAndLeavesForTheLobby(bool onBeat)
    {
        using (var s = new Session("Tuto"))
        {
            StartClient(s);
            UISceneController.Instance.ChangeScene(UISceneController.Scene.Tutorial_1th, false);
            SenarioPlayer talk = null;
            Assert.True(Until(() => (talk = UnityEngine.Object.FindObjectOfType<SenarioPlayer>()) != null && talk.txtDialogue.text == "Welcome to the street. Let's warm up first."));
            Commands.Tap("SenarioPlayer/btnNext");
            Assert.True(Until(() => { var m = UnityEngine.Object.FindObjectOfType<MusicStation>(); return m != null && m.isPlaying; }));

            // Its guided steps (the A1 rows of tutorialParam, one per state): each step's touch area is
            // tapped up to the player's free try.
            var tuto = UnityEngine.Object.FindObjectOfType<TutorialStory>();
            Assert.True(Until(() =>
            {
                UnityEngine.UI.Button touch = tuto.tutoSupport.uiCtrl.touchArea;
                if (touch.interactable) touch.onClick.Invoke();
                return tuto.currentState == TUTORIAL_STORYMODE.PLAY_FREE_INPUT;
            }));
            // The free try: the pattern's key (6) and the beat bar on the light; then the fever, score and
            // showtime steps are tapped through to the song's end.
            int pressed = -1, shown = 0;
            bool tapped = false;
            Assert.True(Until(() =>
            {
                MusicStation m = UnityEngine.Object.FindObjectOfType<MusicStation>();
                if (m == null) return true;
                MusicStation_Prop_NoteBoard board = m.standard_NoteBoard;
                if (onBeat && tuto.currentState == TUTORIAL_STORYMODE.PLAY_FREE_INPUT && pressed != m.currentCHABO && board.totalNoteCount > 0 && !board.isComplete)
                {
                    pressed = m.currentCHABO;
                    shown = m.currentMadi;
                    foreach (MusicStation_Prop_Note note in board.noteProps.Take(board.totalNoteCount))
                        Press(m.prop_TouchNoteKeys.First(k => k.inputKeyNum == note.key).gameObject);
                }
                if (tuto.currentState == TUTORIAL_STORYMODE.PLAY_FREE_INPUT && !tapped && m.currentMadi > shown && shown > 0 && m.prop_TouchTempo.IsTouchActivate() && OnTheLight(m.prop_TouchTempo))
                {
                    tapped = true;
                    Press(m.prop_TouchTempo.gameObject);
                    Assert.Equal(MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT, m.prop_TouchTempo.latestJudge);
                }
                UnityEngine.UI.Button touch = tuto.tutoSupport.uiCtrl.touchArea;
                if (touch.interactable) touch.onClick.Invoke();
                return false;
            }));
            Assert.Equal(TUTORIAL_STORYMODE.PLAY_FINISH, tuto.currentState);

            // The epilogue (senario_0_2) talks, and its last line ends the tutorial for the lobby.
            bool epilogue = false;
            Assert.True(Until(() =>
            {
                SenarioPlayer player = UnityEngine.Object.FindObjectOfType<SenarioPlayer>();
                epilogue |= player != null && player.txtDialogue.text == "Nice moves! You're ready for the street.";
                if (Commands.Find("SenarioPlayer/btnNext") != null) Commands.Tap("SenarioPlayer/btnNext");
                return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == UISceneController.GetSceneName(UISceneController.Scene.Main);
            }, true));
            Assert.True(epilogue);
            Assert.True(tuto == null);
            lock (s.Server.Sync) Assert.Equal('y', s.Me.tutorial[0]);
        }
    }

    // Stage 2 has a scenario (senarioMap): the begin goes through the scenario scene (senario_1_2), whose
    // last line moves on to the story stage of stage 2 (its row's steps 2500/4500/6000).
    [Fact]
    public void StoryStageWithAScenarioTalksFirst()
    {
        using (var s = new Session("Talk"))
        {
            lock (s.Server.Sync)
                foreach (int seq in new[] { 900, 901 })
                    ((System.Collections.Generic.List<Account>)s.Server.Accounts).Add(new Account { type = 1, id = "helper" + seq, seq = seq, nick = "Helper" + seq, sex = "m" });
            StartClient(s);
            DynamicEnvironment.SetSelectSenarioIndex(UIHelper.Scenario.NORMAL, 1, 2);
            StageForm.EnterTo.myTeam.EnterTo(NetManager.MyAvatar, 0);
            StageForm.EnterTo.myTeam.EnterTo(AvatarFactory.CreateAvatar(new AvatarBase(NetTable.GetNPCParam("default_female")), true), 1);
            StageForm.EnterTo.myTeam.EnterTo(AvatarFactory.CreateAvatar(new AvatarBase(NetTable.GetNPCParam("default_male")), true), 2);
            StageHelper.reqStoryGameBegin(900, 901);

            SenarioPlayer talk = null;
            Assert.True(Until(() => (talk = UnityEngine.Object.FindObjectOfType<SenarioPlayer>()) != null && talk.txtDialogue.text == "The street team is back, and they brought friends.", true));
            Assert.True(Until(() =>
            {
                if (Commands.Find("SenarioPlayer/btnNext") != null) Commands.Tap("SenarioPlayer/btnNext");
                MusicStation m = UnityEngine.Object.FindObjectOfType<MusicStation>();
                return m != null && m.isPlaying;
            }, true));
            Assert.Equal(2, StageForm.EnterTo.stageIndex);
            Assert.Equal(2500, UnityEngine.Object.FindObjectOfType<StoryStage>().stepScore[0]);
        }
    }

    // The stage's frames until `over`: the song's as fast as they go (its madis run on frame time), the rest
    // (loading, the server's replies) in real time; `step` sees each frame's station (null until it is there).
    static void PlayFrames(int seconds, Func<bool> over, Action<MusicStation> step)
    {
        var clock = Stopwatch.StartNew();
        MusicStation m = null;
        for (long frame = 0, real = 0; frame < 60 * seconds && !over(); frame++)
        {
            if (m != null && m.isPlaying) { UnityEngine.EngineHost.Step(1 / 60f); clock.Restart(); real = 0; }
            else Session.Frame(clock, real++);
            step(m = UnityEngine.Object.FindObjectOfType<MusicStation>());
        }
    }

    // Frames until done: as fast as they go, or in real time where the server's replies are waited for.
    static bool Until(Func<bool> done, bool real = false)
    {
        var clock = Stopwatch.StartNew();
        for (int frame = 0; frame < 60 * 60; frame++)
        {
            if (real) Session.Frame(clock, frame);
            else UnityEngine.EngineHost.Step(1 / 60f);
            if (done()) return true;
        }
        return false;
    }

    // The moving bead is over the judge light (the bar's own measure: light x + 8.2), inside the PERFECT
    // window (6.5): wider than half a frame's move (4.8), so a frame always finds it.
    static bool OnTheLight(MusicStation_Prop_TouchTempo tempo)
    {
        RectTransform[] parts = tempo.GetComponentsInChildren<RectTransform>(true);
        RectTransform light = parts.First(r => r.name == "Judge_light_musicstation"), bead = parts.First(r => r.name == "Judge_beads_on_0");
        return Math.Abs(light.anchoredPosition.x + 8.2f - bead.anchoredPosition.x) < 6f;
    }

    static void Press(GameObject target)
    {
        UnityEngine.EventSystems.ExecuteEvents.Execute(target, new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current), UnityEngine.EventSystems.ExecuteEvents.pointerDownHandler);
    }

    // The shipped bundles as a returning client has them: cached files named in the saved bundle
    // hashes, loaded by BundleManager.RequestCaching.
    static void Bundles(params string[] names)
    {
        var hashes = new System.Collections.Generic.Dictionary<string, string>();
        foreach (string name in names)
        {
            new ICSharpCode.SharpZipLib.Zip.FastZip().CreateZip(FileHelper.AppAllocatePath(name + ".ad"), Path.Combine(Session.Repo, "Resources", "Bundles", name), true, null);
            hashes[name + ".ad"] = "";
        }
        PlayerPrefsSerializer.Serialize("BundleManager", hashes);
        BundleManager bundles = BundleManager.Instance;
        typeof(BundleManager).GetMethod("SetHashPreferens", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(bundles, null);
        bool done = false;
        bundles.StartCoroutine(bundles.RequestCaching(() => done = true));
        while (!done) UnityEngine.EngineHost.Step(1 / 60f);
    }
}
