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
    [Fact]
    public void StoryStagePlaysToItsEndAndSendsItsResult()
    {
        var log = new StreamWriter("/tmp/a10b/log.txt") { AutoFlush = true }; Console.SetError(log); Console.SetOut(log);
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

            var clock = Stopwatch.StartNew();
            for (long frame = 0; frame < 60 * 60; frame++)
            {
                lock (s.Server.Sync) if (s.Me.plays.Any(p => p.state != "open")) break;
                UnityEngine.EngineHost.Step(1 / 60f);
                var m = UnityEngine.Object.FindObjectOfType<MusicStation>();
                if (frame % 60 == 0 && m != null) Console.WriteLine("DIAG f={0} madi={1} chabo={2}/{3} t={4} playing={5} clip={6} page={7} tempo={8}/{9} ts={10}", frame, m.currentMadi, m.currentCHABO, m.musicInfo == null ? -1 : m.musicInfo.totalChabo, m.musicPlayer == null ? -1 : m.musicPlayer.time, m.musicPlayer != null && m.musicPlayer.isPlaying, m.musicPlayer == null || m.musicPlayer.clip == null ? -1 : m.musicPlayer.clip.length, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, m.prop_TouchTempo != null && m.prop_TouchTempo.gameObject.activeInHierarchy, m.prop_TouchTempo == null ? -1 : m.prop_TouchTempo.speed, Time.timeScale);
            }
            lock (s.Server.Sync) Assert.Equal("won", s.Me.plays.Single().state);
        }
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
