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
// with two helpers), played to its end, and its result sent to the server (set_story_done).
public class StoryPlayTests
{
    static StreamWriter log;
    [Theory]
    [InlineData(new int[0])]
    [InlineData(new[] { 2, 4 })]
    public void StoryStagePlaysToItsEndAndSendsItsResult(int[] wrong)
    {
        if (log == null) { log = new StreamWriter("/tmp/a10b/log.txt") { AutoFlush = true }; Console.SetError(log); Console.SetOut(log); }
        using (var s = new Session("Story"))
        {
            lock (s.Server.Sync)
                foreach (int seq in new[] { 900, 901 })
                    ((System.Collections.Generic.List<Account>)s.Server.Accounts).Add(new Account { type = 1, id = "helper" + seq, seq = seq, nick = "Helper" + seq, sex = "m" });
            HostSettings.Parse(new[] { "--data", Path.Combine(s.Dir, "client"), "--resources", Path.Combine(Session.Repo, "Resources"),
                "--server", s.Server.BaseUrl, "--cert", s.Server.CertPath }).Apply();
            Scenes.RegisterAll();
            if (UISceneController.Instance == null)
            {
                typeof(Scenes).GetMethod("Splash", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                UnityEngine.Object.DestroyImmediate(GameObject.Find("Splash"));
            }
            UISceneController.Instance.IsCompleteNet = true;
            Bundles("gametable", "stage");
            Assert.True(NetTable.Init());
            if (GameConfiguration.Instance == null) GameConfiguration.Create("stage");
            GameConfiguration.Instance.SetTutoProgress(s.Me.tutorial);

            DynamicEnvironment.SetSelectSenarioIndex(UIHelper.Scenario.NORMAL, 1, 1);
            StageForm.EnterTo.myTeam.EnterTo(NetManager.MyAvatar, 0);
            StageForm.EnterTo.myTeam.EnterTo(AvatarFactory.CreateAvatar(new AvatarBase(NetTable.GetNPCParam("default_female")), true), 1);
            StageForm.EnterTo.myTeam.EnterTo(AvatarFactory.CreateAvatar(new AvatarBase(NetTable.GetNPCParam("default_male")), true), 2);
            StageHelper.reqStoryGameBegin(900, 901);

            // A player's hands: once a madi's pattern shows, press its keys in order (a wrong key on the
            // chabos listed), then press the beat bar once its touch mark is up.
            int pressed = -1, tapped = -1;
            for (long frame = 0; frame < 60 * 90; frame++)
            {
                lock (s.Server.Sync) if (s.Me.plays.Any(p => p.state != "open")) break;
                UnityEngine.EngineHost.Step(1 / 60f);
                var m = UnityEngine.Object.FindObjectOfType<MusicStation>();
                if (m == null || !m.isPlaying || m.standard_NoteBoard == null || !m.standard_NoteBoard.gameObject.activeSelf) continue;
                MusicStation_Prop_NoteBoard board = m.standard_NoteBoard;
                if (frame % 30 == 0) Console.WriteLine("DIAG f={0} madi={1} chabo={2} playing={3} board={4} notes={5} trig={6} here={7} judge={8} pressed={9}", frame, m.currentMadi, m.currentCHABO, m.isPlaying, m.standard_NoteBoard.gameObject.activeSelf, m.standard_NoteBoard.totalNoteCount, m.prop_TouchTempo.eventTrigger.enabled, m.prop_TouchTempo.IsTouchActivate(), m.prop_TouchTempo.latestJudge, pressed);
                if (pressed != m.currentCHABO && board.totalNoteCount > 0 && !board.isComplete)
                {
                    pressed = m.currentCHABO;
                    for (int i = 0; i < board.totalNoteCount; i++)
                    {
                        string key = board.noteProps[i].key;
                        if (wrong.Contains(m.currentCHABO) && i == 0) key = key == "1" ? "2" : "1";
                        Press(m.prop_TouchNoteKeys.First(k => k.inputKeyNum == key).gameObject);
                    }
                }
                if (tapped != m.currentCHABO && pressed == m.currentCHABO && m.prop_TouchTempo.eventTrigger.enabled && m.prop_TouchTempo.IsTouchActivate() && OnTheLight(m.prop_TouchTempo))
                {
                    tapped = m.currentCHABO;
                    Press(m.prop_TouchTempo.gameObject);
                    Console.WriteLine("DIAG tap chabo={0} judge={1} correct={2} score={3}", m.currentCHABO, m.prop_TouchTempo.latestJudge, board.GetIsCorrect(), UnityEngine.Object.FindObjectOfType<StoryStage>().totalScore.RawValue);
                }
                if (frame % 60 == 0) Console.WriteLine("DIAG f={0} madi={1} chabo={2} score={3}", frame, m.currentMadi, m.currentCHABO, UnityEngine.Object.FindObjectOfType<StoryStage>().totalScore.RawValue);
            }
            lock (s.Server.Sync) Assert.Equal("won", s.Me.plays.Single().state);
        }
    }

    // The moving bead is over the judge light (the bar's own measure: light x + 8.2).
    static bool OnTheLight(MusicStation_Prop_TouchTempo tempo)
    {
        RectTransform[] parts = tempo.GetComponentsInChildren<RectTransform>(true);
        RectTransform light = parts.First(r => r.name == "Judge_light_musicstation"), bead = parts.First(r => r.name == "Judge_beads_on_0");
        return Math.Abs(light.anchoredPosition.x + 8.2f - bead.anchoredPosition.x) < 3f;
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
