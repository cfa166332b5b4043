using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using GameLib;
using GameServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Test helper: the game-server stand-in in-process on 127.0.0.1 and the client signed in to it by
// its own NetManager calls (signup, then signin), as Connecter does. Job tests then call the
// client's NetManager requests and check the client's state and the server's.
public sealed class Session : IDisposable
{
    public static readonly string Repo = FindRepo();
    public readonly Server Server = new Server();
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "session-" + Guid.NewGuid().ToString("N"));
    public Account Me { get; private set; }

    public Session(string nick = "Player", string sex = "f", string state = null)
    {
        Server.Start(new ServerOptions { DataDir = Path.Combine(Repo, "Resources"), CertPath = Path.Combine(Dir, "server.cer"), NewTutorial = "yyyyyyyyyyyy", Log = null,
            EnergySeconds = 3600, StatePath = state });   // no energy refills within a test's counts, however slow the machine
        UnityEngine.EngineHost.DataPath = Directory.CreateDirectory(Path.Combine(Dir, "client")).FullName;
        DynamicEnvironment.RemotServer = new Connecter.GameServer { server = new Connecter.GameServer.GameServerInformation {
            host = "127.0.0.1", character = Server.TcpPort.ToString(), play = Server.UdpPort.ToString() } };
        NetManager.Clear();
        Me = SignUp(nick, sex);
    }

    /// <summary>Makes a platform account and its character on the server through the client's own calls, and signs it in.</summary>
    public Account SignUp(string nick, string sex = "f")
    {
        var a = new Account { type = (int)BuildConfiguration.AccountType.Guest, id = "test-" + nick, auth = "auth-" + nick };
        lock (Server.Sync) ((List<Account>)Server.Accounts).Add(a);
        AccountConfiguration config = AccountConfiguration.Instance;
        config.ServerAccountType = BuildConfiguration.AccountType.Guest;
        config.AccountID = a.id;
        config.AccountAuth = a.auth;
        Ok(cb => NetManager.AccountCreate("", BuildConfiguration.AccountType.Guest, a.id, a.auth, nick, sex, e => cb((int)e)));
        Ok(cb => NetManager.AccountJoin(e => cb((int)e)));
        return a;
    }

    /// <summary>Runs one client request and steps frames until its callback; returns the callback's code.</summary>
    public static int Call(Action<Action<int>> request)
    {
        int? code = null;
        request(e => code = e);
        var clock = Stopwatch.StartNew();
        for (long frame = 0; code == null; frame++)
        {
            if (clock.Elapsed > TimeSpan.FromSeconds(15)) throw new TimeoutException("no answer");
            Frame(clock, frame);
        }
        return code.Value;
    }

    /// <summary>What the client made while a test ran (singletons, alerts, persistent roots) goes with it,
    /// as a new run of the program starts with none.</summary>
    public static void ClearObjects()
    {
        foreach (var t in UnityEngine.Object.FindObjectsOfType<UnityEngine.Transform>())
            if (t != null && t.parent == null) UnityEngine.Object.DestroyImmediate(t.gameObject);
    }

    /// <summary>One engine frame, 60 a second: frame time never runs ahead of the real time on clock,
    /// so the code's timeouts (counted in frame time) last as long as they say.</summary>
    public static void Frame(Stopwatch clock, long frame)
    {
        UnityEngine.EngineHost.Step(1 / 60f);
        long wait = (frame + 1) * 1000 / 60 - clock.ElapsedMilliseconds;
        if (wait > 0) System.Threading.Thread.Sleep((int)wait);
    }

    public static void Ok(Action<Action<int>> request) { Assert.Equal(0, Call(request)); }

    public void Dispose()
    {
        ClearObjects();
        Server.Stop();
        AccountConfiguration.Instance.Clear();   // the next test's client starts signed out
        NetManager.Clear();
        try { Directory.Delete(Dir, true); } catch (IOException) { }
    }

    static string FindRepo()
    {
        string d = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(d, "Game.sln"))) d = Path.GetDirectoryName(d);
        return d;
    }
}
