using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using GameLib;
using GameServer;
using UnityEngine;
using Xunit;
using Page = UISceneController.Page;

// The dancing hall (04.PVPLobby) as the program opens it, against the in-process server: the
// signed-in client's UDP controller, the lobby page and the game room, driven through
// PVPUILobby/PVPUINetController. A second character ("Other") speaks the UDP wire from a plain socket.
[TestCaseOrderer("RoomTests+ByName", "Rooms.Tests")]
public class RoomTests : IClassFixture<RoomTests.Hall>
{
    /// <summary>The tests share one hall, so they run in name order: starting and playing a game, which leaves for the stage, comes last.</summary>
    public sealed class ByName : Xunit.Sdk.ITestCaseOrderer
    {
        public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> cases) where T : Xunit.Abstractions.ITestCase
        {
            return cases.OrderBy(c => c.TestMethod.Method.Name, StringComparer.Ordinal);
        }
    }

    readonly Hall h;

    /// <summary>Each test starts in the lobby: one that failed in a room leaves it here, not to the tests after it.</summary>
    public RoomTests(Hall hall)
    {
        h = hall;
        if (UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM) h.BackToLobby();
    }

    /// <summary>The signed-in client in the dancing hall's lobby, shared by the tests (the engine's
    /// persistent objects live once per process); each test ends back in the lobby.</summary>
    public sealed class Hall : IDisposable
    {
        public readonly Session S;
        int others;

        public Hall()
        {
            S = new Session("Mina");
            DynamicEnvironment.NowGameServer.play = S.Server.UdpPort.ToString();
            HostSettings.Parse(new[] { "--data", Path.Combine(S.Dir, "client"), "--resources", Path.Combine(Session.Repo, "Resources"),
                "--server", S.Server.BaseUrl, "--cert", S.Server.CertPath, "--package-hash", S.Server.Options.PackageHash }).Apply();
            Scenes.RegisterAll();
            // 00.Splash's persistent roots, fresh (without the splash itself).
            DestroyRoots();
            EngineHost.RegisterScene("RoomTests.Roots", () =>
            {
                typeof(Scenes).GetMethod("Splash", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                UnityEngine.Object.DestroyImmediate(UnityEngine.Object.FindObjectOfType<global::Splash>().gameObject);
            });
            UnityEngine.SceneManagement.SceneManager.LoadScene("RoomTests.Roots");
            Run(() => UISceneController.Instance != null);
            UISceneController.Instance.IsCompleteNet = true;
            UISceneController.Instance.RefreshAccount();
            NetUDPController.Instance.chatHandler = null;
            NetUDPController.Instance.SetTransition(NET_UDP_CONTROLLER_TRANSITION.MAIN);
            if (!NetTable.isLoadComplete)
            {
                // The game data bundle as the intro takes it from the server (Connecter.CheckBundle), then the table.
                var bundles = SingletonWithMono<BundleManager>.Instance;
                bundles.AllocateBasePath(S.Server.BaseUrl + "asset/" + S.Server.Options.BundleVersion + "/", GameServer.Server.BundleListFile);
                DynamicEnvironment.ClientBundleVersion = S.Server.Options.BundleVersion;
                // A kept bundle longer than the new one (all the shipped bundles in one), which the download replaces whole.
                new ICSharpCode.SharpZipLib.Zip.FastZip().CreateZip(FileHelper.AppAllocatePath("gametable.ad"), Path.Combine(Session.Repo, "Resources", "Bundles"), true, null);
                PlayerPrefsSerializer.Serialize("BundleManager", new Dictionary<string, string> { ["gametable.ad"] = "" });
                bundles.StartCoroutine(LoadTable(bundles));
                Run(() => NetTable.isLoadComplete);
            }
            Run(() => NetUDPController.Instance.isMainEnabled && S.Server.ConnectedCount() > 0);
            UISceneController.Instance.ChangePage(Page.MAIN_PAGE_LOBBY, false, true, true);
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_LOBBY && Net != null && Net.Handler != null);
            Settle();
        }

        static void DestroyRoots()
        {
            foreach (string root in new[] { "UISceneController", "NetUDPController", "NPluginController", "BundleManager" })
                for (GameObject go; (go = GameObject.Find(root)) != null; ) UnityEngine.Object.DestroyImmediate(go);
        }

        /// <summary>Another character, on its own socket.</summary>
        public UdpPeer Other() { return new UdpPeer(S.Server, "Other" + ++others, 5000 + others); }

        public bool InRoom(long seq) { lock (S.Server.Sync) return S.Server.Rooms.Values.Any(r => r.Members.Any(p => p.Acc.seq == seq)); }

        /// <summary>Back to the lobby the way the room's back key goes (PVPRoom.OnPrevLeave).</summary>
        public void BackToLobby()
        {
            Settle();
            if (UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM) Room.OnPrevLeave();
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_LOBBY && !InRoom(S.Me.seq));
            Settle();
        }

        static System.Collections.IEnumerator LoadTable(BundleManager bundles)
        {
            yield return bundles.StartCoroutine(bundles.Ready());
            yield return bundles.StartCoroutine(bundles.BeginUpdateFromServer());
            NetTable.LoadForce();
        }

        /// <summary>Steps until the page's own requests are answered (the UDP loader is down).</summary>
        public void Settle()
        {
            int frames = 0;
            Run(() => ++frames > 90 && Commands.Find("UISceneController/compLoader/UDP") == null);
        }

        public PVPUINetController Net { get { return UnityEngine.Object.FindObjectOfType<PVPUINetController>(); } }
        public PVPUILobby Lobby { get { return Net.UILobby; } }
        public PVPRoom Room { get { return (PVPRoom)Net.UIRoom; } }
        public GameServer.Room ServerRoom { get { lock (S.Server.Sync) return S.Server.Rooms.Values.SingleOrDefault(); } }

        public void Dispose()
        {
            // Out of the hall, and the persistent objects made here gone.
            UISceneController.Instance.StartCoroutine(UISceneController.Instance.ClearData());
            Run(() => NetUDPController.Instance.currentState == NET_UDP_CONTROLLER_STATE.WAIT);
            DestroyRoots();
            EngineHost.RegisterScene("RoomTests.Out", () => { });
            UnityEngine.SceneManagement.SceneManager.LoadScene("RoomTests.Out");
            EngineHost.Step(1f / 60f);
            S.Dispose();
        }
    }

    /// <summary>A second signed-in character on a bare UDP socket: sends commands, keeps what comes back.</summary>
    public sealed class UdpPeer : IDisposable
    {
        readonly UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        readonly IPEndPoint server;
        public readonly Account Acc;
        public readonly List<string> Got = new List<string>();

        public UdpPeer(Server s, string nick, long seq)
        {
            Acc = new Account { seq = seq, nick = nick, sex = "m", ka = "ka-" + nick };
            lock (s.Sync) ((List<Account>)s.Accounts).Add(Acc);
            server = new IPEndPoint(IPAddress.Loopback, s.UdpPort);
            udp.Client.ReceiveTimeout = 3000;
            Send("keepalive", Acc.ka);
            Recv("keepalive");
        }

        public void Send(string cmd, params object[] args)
        {
            var w = new MemoryStream();
            Action<byte[]> put = b => w.Write(b, 0, b.Length);
            put(BitConverter.GetBytes(Acc.seq));
            foreach (object a in new object[] { cmd }.Concat(args))
            {
                if (a is string) { byte[] t = Encoding.UTF8.GetBytes((string)a); w.WriteByte((byte)t.Length); put(t); }
                else if (a is byte) w.WriteByte((byte)a);
                else if (a is int) put(BitConverter.GetBytes((int)a));
                else if (a is short) put(BitConverter.GetBytes((short)a));
                else if (a is long) put(BitConverter.GetBytes((long)a));
            }
            byte[] payload = w.ToArray(), gram;
            using (var sha = SHA1.Create()) gram = sha.ComputeHash(payload).Concat(payload).ToArray();
            udp.Send(gram, gram.Length, server);
        }

        /// <summary>Waits for the named command; returns its payload after the name.</summary>
        public byte[] Recv(string cmd)
        {
            while (true)
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                byte[] gram = udp.Receive(ref from);
                int n = gram[28];
                string name = Encoding.UTF8.GetString(gram, 29, n);
                Got.Add(name);
                if (name == cmd) return gram.Skip(29 + n).ToArray();
            }
        }

        public void Dispose() { udp.Close(); }
    }

    static void Run(Func<bool> until, int seconds = 20)
    {
        var clock = Stopwatch.StartNew();
        while (!until())
        {
            if (clock.Elapsed > TimeSpan.FromSeconds(seconds)) throw new TimeoutException("stalled at stage " + UnityEngine.Object.FindObjectOfType<PVPStages>()?.currentState + " udp " + NetUDPController.Instance.currentState + " main=" + NetUDPController.Instance.isMainEnabled + " page=" + UISceneController.Instance.CurPage + "; screen:\n" + Commands.Screen());
            EngineHost.Step(1f / 60f);
            System.Threading.Thread.Sleep(5);
        }
    }

    /// <summary>The exceptions the engine logs while body runs (a page must throw nothing).</summary>
    static List<string> Thrown(Action body)
    {
        var thrown = new List<string>();
        Application.LogCallback log = (text, trace, type) => { if (type == LogType.Exception) lock (thrown) thrown.Add(text + trace); };
        Application.logMessageReceivedThreaded += log;
        try { body(); } finally { Application.logMessageReceivedThreaded -= log; }
        return thrown;
    }

    static string Alert() { AlertBox box = UISceneController.Instance.compAlert; return box.STATEPOP == AlertBox.State.IDLE ? null : box.textContents.text; }

    void Create(string title, UIHelper.PvpMode mode = UIHelper.PvpMode.MOTION)
    {
        h.Lobby.SetUDPCommand(PVPUILobby.DO_COMMAND.SPWAN, mode, UIHelper.PvpCategory.ALL, title, "", 1u, 1u, 1u, UIHelper.PvpRoomQuiteMode.OFF);
        Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM && h.InRoom(h.S.Me.seq));
        h.Settle();
    }

    /// <summary>Closes the alert as a player would: a moment after it opened.</summary>
    static void Dismiss()
    {
        int frames = 0;
        Run(() => ++frames > 40);
        Commands.Tap("UISceneController/compAlert/btnConfirm");
        Run(() => UISceneController.Instance.compAlert.STATEPOP == AlertBox.State.IDLE);
    }

    /// <summary>Says yes to the selectable alert, a moment after it opened.</summary>
    static void Yes()
    {
        int frames = 0;
        Run(() => ++frames > 40 && Alert() != null);
        Commands.Tap("UISceneController/compAlert/btnSelectOK");
    }

    // The other joins my room and readies; its avatar is up on my room page.
    void JoinReady(UdpPeer other, GameServer.Room r)
    {
        other.Send("qJoinRoom", r.Seq, "");
        other.Recv("sJoinRoom");
        other.Send("qReady", (byte)2);
        Run(() => h.Room.Avatar_UI.GetPlayers().Any(p => p.Slot == 2 && p.state == BaseRoom.UserState.READY && p.GetAvatar() != null));
    }

    GameServer.Room MyRoom() { lock (h.S.Server.Sync) return h.S.Server.Rooms.Values.Single(r => r.Members.Any(p => p.Acc.seq == h.S.Me.seq)); }

    // The room-making pop-up (btnRoomSpwan), opened again after a room: one tap on "All" watching makes an open room each time.
    [Fact]
    public void CreateFromThePopUpOpenToAllEveryTime()
    {
        const string pop = "PopupManager/PopPvpRoomSpwanOption/";
        for (int i = 0; i < 2; i++)
        {
            Commands.Tap("Canvas/MainPvp/PVPUILobby/PVPSubPageRoomList/btnRoomSpwan");
            Run(() => Commands.Find(pop + "tgALL") != null);
            Commands.Tap(pop + "tgALL");
            Commands.Tap(pop + "btnConfirm");
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM && h.InRoom(h.S.Me.seq));
            lock (h.S.Server.Sync) Assert.Equal((byte)PVPLobby_NetHandler.PVPDataRoom.ObserverMode.ALL, MyRoom().Observer);
            h.BackToLobby();
        }
    }

    [Fact]
    public void CreateARoomThenAnotherFindsAndJoinsIt()
    {
        using (UdpPeer other = h.Other())
        {
            // Create: the room page opens with Mina as master in slot 1.
            Create("Dance!");
            GameServer.Room r = MyRoom();
            Assert.Equal("Dance!", r.Title);
            Assert.Equal(9, r.State[0]);
            Assert.Equal(r.Seq, h.Room.GetSeq);

            // The other lists the mode's rooms and joins; Mina's room seats the newcomer in slot 2.
            other.Send("qRoomIdList", (byte)1, (byte)UIHelper.PvpMode.MOTION, (byte)0, (byte)2, (byte)0);
            byte[] list = other.Recv("sRoomIdList");
            Assert.Equal(1, list[0]);
            Assert.Equal(r.Seq, BitConverter.ToInt32(list, 1));
            // The look-up of the newcomer's avatar fails (a server error): the seat waits without one, and the
            // next arrival's look-up brings both avatars.
            Run(() => h.Room.Avatar_UI.GetPlayers().Any(p => p.Seq == h.S.Me.seq && p.GetAvatar() != null));
            Func<Call, Obj> others = h.S.Server.TcpCommands["get_others_info"];
            int failed = 0;
            h.S.Server.TcpCommands["get_others_info"] = c => { failed++; throw new Fail(Err.SERVER); };
            other.Send("qJoinRoom", r.Seq, "");
            Assert.Equal(0, other.Recv("sJoinRoom")[4]);
            Run(() => h.Room.Avatar_UI.GetPlayers().Any(p => p.Seq == other.Acc.seq && p.Slot == 2) && failed > 0);
            h.S.Server.TcpCommands["get_others_info"] = others;
            using (UdpPeer third = h.Other())
            {
                third.Send("qJoinRoom", r.Seq, "");
                Assert.Equal(0, third.Recv("sJoinRoom")[4]);
                Run(() => new[] { other.Acc.seq, third.Acc.seq }.All(s => h.Room.Avatar_UI.GetPlayers().Any(p => p.Seq == s && p.GetAvatar() != null)));
            }
            h.BackToLobby();
            Assert.True(h.InRoom(other.Acc.seq));
        }
    }

    // The hall's list shows the other's room in a row; the filter pop-up's mode leaves it out.
    [Fact]
    public void HallListShowsTheOthersRoomInARowUnlessTheFilterLeavesItsModeOut()
    {
        using (UdpPeer other = h.Other())
        {
            other.Send("qMakeRoom", (byte)UIHelper.PvpMode.CLASSIC, (byte)0, "Listed", (byte)0, "", (byte)1, (byte)1, (byte)1, (byte)0, "RND_2", (byte)3);
            other.Recv("sJoinRoom");
            const string list = "Canvas/MainPvp/PVPUILobby/PVPSubPageRoomList/";
            Func<string, bool> filter = mode =>
            {
                Commands.Tap(list + "btnFindSetting");
                h.Settle();
                Commands.Find("PopupManager/PopPvpFindRoomsOption/dropGameMode").GetComponent<UnityEngine.UI.Dropdown>().value = (int)Enum.Parse(typeof(UIHelper.PvpMode), mode);
                Commands.Tap("PopupManager/PopPvpFindRoomsOption/btnConfirm");
                int frames = 0;
                Run(() => ++frames > 240);   // the rows ask their rooms' status after 3 s
                return Commands.Screen().Split('\n').Any(l => l.StartsWith(list + "room") && l.TrimEnd().EndsWith("/txtTitle: Listed"));
            };
            Assert.False(filter("MOTION"));
            Assert.True(filter("ALL"));
            other.Send("qLeave");
        }
    }

    // A room made in the hall sets no phase: its row's detail names the difficulty its stage plays (22), and the
    // tempo of the song it plays: a random band's, or a picked song's (song 2, 120 BPM); it lists the one player in a row alone,
    // counts the room's observer, and its texts close with it; the player's leaving reaches the observer.
    [Fact]
    public void HallRowDetailNamesTheDifficultyTheRoomPlays()
    {
        using (UdpPeer other = h.Other())
        using (UdpPeer watcher = h.Other())
        {
            foreach (string music in new[] { "RND_2", "2" })
            {
                other.Send("qMakeRoom", (byte)UIHelper.PvpMode.MOTION, (byte)0, "Detail", (byte)0, "", (byte)1, (byte)1, (byte)1, (byte)0, music, (byte)3);
                other.Recv("sJoinRoom");
                int seq;
                lock (h.S.Server.Sync) seq = h.S.Server.Rooms.Values.Single(x => x.Members.Any(p => p.Acc.seq == other.Acc.seq)).Seq;
                watcher.Send("qWatchRoom", seq, "");
                watcher.Recv("sJoinRoom");
                ItemPvpRoom row = null;
                PVPSubPageRoomList sub = UnityEngine.Object.FindObjectOfType<PVPSubPageRoomList>();
                Commands.Tap("Canvas/MainPvp/PVPUILobby/PVPSubPageRoomList/btnReload");
                Run(() => (row = sub.rooms.FirstOrDefault(x => x.isActiveAndEnabled && x.SeqRoom == seq && x.room != null)) != null);
                Commands.Tap(Commands.PathOf(row.btnDetail.transform));
                string bpm = music == "2" ? string.Format(NetTable.GetUITxt("watch_bpm"), 120) : NetTable.GetUITxt("watch_RND_2");
                Run(() => sub.transDetail.gameObject.activeInHierarchy && sub.txtBpm.text == bpm);
                // The detail's texts sit in transDetail with its rows, the observer count the room's.
                Assert.Equal(new[] { "player0/txtLvl: Lv.1", "player0/txtNick: " + other.Acc.nick, "txtBpm: " + bpm, "txtDiff: " + NetTable.GetUITxt("dancinghall_stageinfo_mode_22"),
                    "txtObCnt: " + string.Format(NetTable.GetUITxt("watch_people"), 1), "txtPlayerCnt: " + string.Format(NetTable.GetUITxt("watch_player"), 1, 6) },
                    Commands.Screen().Split('\n').Where(l => l.Contains("/transDetail/")).Select(l => l.Substring(l.IndexOf("/transDetail/") + 13).TrimEnd()));
                Commands.Tap(Commands.PathOf(row.btnDetail.transform));   // closes the detail, its texts with it
                Assert.DoesNotContain(Commands.Screen().Split('\n'), l => new[] { "/txtBpm:", "/txtDiff:", "/txtObCnt:", "/txtPlayerCnt:" }.Any(l.Contains));
                other.Send("qLeave");
                Assert.Equal(1, watcher.Recv("bQuit")[0]);   // the emptied room's observer sees seat 1 left
            }
        }
    }

    // The detail of a row whose room has gone since the reload: room 0, "This room no longer exists." (the client's branch).
    [Fact]
    public void HallRowDetailOfAGoneRoomSaysItNoLongerExists()
    {
        using (UdpPeer other = h.Other())
        {
            other.Send("qMakeRoom", (byte)UIHelper.PvpMode.CLASSIC, (byte)0, "Gone", (byte)0, "", (byte)1, (byte)1, (byte)1, (byte)0, "RND_2", (byte)3);
            other.Recv("sJoinRoom");
            ItemPvpRoom row = null;
            Commands.Tap("Canvas/MainPvp/PVPUILobby/PVPSubPageRoomList/btnReload");
            Run(() => (row = UnityEngine.Object.FindObjectOfType<PVPSubPageRoomList>().rooms.FirstOrDefault(x => x.isActiveAndEnabled && x.room != null && x.room.title == "Gone")) != null);
            other.Send("qLeave");
            Run(() => !h.InRoom(other.Acc.seq));
            Commands.Tap(Commands.PathOf(row.btnDetail.transform));
            Run(() => Alert() == NetTable.GetUITxt("wach_delete"));
            Dismiss();
        }
    }

    // A row still waiting for its room after a reload takes no tap (its buttons sit in the hidden objActivate); loaded, it enters.
    [Fact]
    public void HallRowStillLoadingTakesNoTapThenEntersOnceLoaded()
    {
        using (UdpPeer other = h.Other())
        {
            other.Send("qMakeRoom", (byte)UIHelper.PvpMode.CLASSIC, (byte)0, "Loading", (byte)0, "", (byte)1, (byte)1, (byte)1, (byte)0, "RND_2", (byte)3);
            other.Recv("sJoinRoom");
            GameServer.Room r;
            lock (h.S.Server.Sync) r = h.S.Server.Rooms.Values.Single(x => x.Members.Any(p => p.Acc.seq == other.Acc.seq));
            ItemPvpRoom row = null;
            foreach (bool loaded in new[] { true, false })   // the row shown once, then reloaded
            {
                Commands.Tap("Canvas/MainPvp/PVPUILobby/PVPSubPageRoomList/btnReload");
                Run(() => (row = UnityEngine.Object.FindObjectOfType<PVPSubPageRoomList>().rooms.FirstOrDefault(x => x.isActiveAndEnabled && x.SeqRoom == r.Seq && (x.room != null) == loaded)) != null);
            }
            Assert.Empty(Thrown(() => Commands.Tap(Commands.PathOf(row.btnEnter.transform))));
            Assert.False(h.InRoom(h.S.Me.seq));
            Run(() => row.room != null);
            Commands.Tap(Commands.PathOf(row.btnEnter.transform));
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM && h.InRoom(h.S.Me.seq));
            h.BackToLobby();
            other.Send("qLeave");
        }
    }

    /// <summary>Mina and the other on a date (the other waiting first, with all six choices).</summary>
    DateRoom Date(UdpPeer other)
    {
        other.Send("qDateMatching", (byte)2, (byte)3, (byte)1, (byte)1, (byte)1, (byte)4);
        other.Recv("sDateWaiting");
        h.Net.RequestDateMatching(new object[] { (byte)1, (byte)1, (byte)1, (byte)1, (byte)1, (byte)1 });
        Assert.Equal(other.Acc.seq, BitConverter.ToInt64(other.Recv("bDateJoinRoom"), 5));   // the male first
        Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_DATE);
        DateRoom room = UISceneController.Instance.GetUIPageBase<DateRoom>(Page.MAIN_PAGE_DATE);
        Run(() => room.somethingUserSeq == other.Acc.seq);
        return room;
    }

    [Fact]
    public void DateProfileGiftsAndPhotos()
    {
        using (UdpPeer other = h.Other())
        {
            DateRoom room = Date(other);
            lock (h.S.Server.Sync) h.S.Me.money["rb"] = 105;
            NetManager.monetary.rb = 105;
            const string ui = "Canvas/MainPvp/DateRoom/room_UI/";

            // Gifts wait for the partner's profile, which costs 100 rubies.
            Commands.Tap(ui + "btnGift");
            Run(() => Alert() == NetTable.GetUITxt("dancinghall_gameroom_date_05_00"));
            Dismiss();
            Commands.Tap(ui + "btnOpen");
            Yes();
            Run(() => DateHelper.isOpenUserData && NetManager.monetary.rb == 5);
            Run(() => Commands.Find("Canvas/MainPvp/panelAsset/txtCash").GetComponent<UnityEngine.UI.Text>().text == "5");   // the panel follows

            // Mina buys the 10-ruby gift with 5: refused by the server, nothing sent.
            Commands.Tap(ui + "btnGift");
            Run(() => PopupManager.Instance.GetCurrentPopup<PopDateGiftStore>() != null);
            Assert.Contains("PopDateGiftStore/grid/0/rewardBase/txtRewardCount: 1,000 ", Commands.Screen());   // row 0's own reward (date_1)
            Commands.Tap("PopupManager/PopDateGiftStore/grid/0/btnBuy");
            Yes();
            Run(() => Alert() == NetTable.GetSystemTxt("ERROR_GOODS_SHORTAGE"));
            Dismiss();
            lock (h.S.Server.Sync) { Assert.Empty(other.Acc.gifts); h.S.Me.money["rb"] = 50; }

            // With enough: the partner gets it in the mail box and is shown it.
            Commands.Tap("PopupManager/PopDateGiftStore/grid/0/btnBuy");
            Yes();
            Run(() => NetManager.monetary.rb == 40);
            Assert.Equal("money", Encoding.UTF8.GetString(other.Recv("bDateGiftPopUp"), 1, 5));
            lock (h.S.Server.Sync) Assert.Equal(new object[] { "dn", 1000, "Mina" }, other.Acc.gifts.Select(g => new object[] { g.gift_id, g.gift_qty, g.source1 }).Single());
            Dismiss();
            PopupManager.Instance.ClosePopup();

            // The other's gift to Mina opens her gift pop-up.
            lock (h.S.Server.Sync) { other.Acc.token = "t-" + other.Acc.nick; other.Acc.money["rb"] = 10; }
            h.S.Server.Handle("{\"token\":\"" + other.Acc.token + "\",\"cmd_list\":[{\"cmd\":\"set_date_store_purchase\",\"to_user_seq\":" + h.S.Me.seq + ",\"prod_id\":\"date_1\"}]}");
            other.Send("qDateGiftPopUp", h.S.Me.seq, "money", "dn", 1000);
            Run(() => PopupManager.Instance.GetCurrentPopup<PopDateGiftReceve>() != null);
            PopupManager.Instance.ClosePopup();

            // Photos: Mina's picture is served at the url both get; the other's is filed as the partner's.
            var photos = (System.Collections.IList)typeof(DateRoom_UI).GetField("photoMessageList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(UnityEngine.Object.FindObjectOfType<DateRoom_UI>());
            NetManager.SendDatePhoto(2, "hi", new Texture2D(4, 4));
            Run(() => photos.Count == 1);
            byte[] got = other.Recv("bDateMsgPhoto");
            Assert.Equal(other.Acc.seq, BitConverter.ToInt64(got, 0));
            string url = Encoding.UTF8.GetString(got, 9, got[8]);
            Assert.StartsWith(h.S.Server.BaseUrl + "photo/date_", url);
            other.Send("qDateMsgPhoto", h.S.Me.seq, url, "yours", (byte)1);
            Run(() => photos.Count == 2);
            Assert.Equal(new[] { other.Acc.seq, h.S.Me.seq }, photos.Cast<NetData.GlobalBoardObj>().Select(p => p.user_seq));
            room.OnPrevLeave(null);
            other.Recv("bQuit");
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_LOBBY && Alert() != null);
            Dismiss();
            h.Settle();
        }
    }

    [Fact]
    public void DateMatchingThenACoupleProposalTheOtherAccepts()
    {
        using (UdpPeer other = h.Other())
        {
            // The other waits for a date; Mina's request matches them and both enter the date room.
            DateRoom room = Date(other);
            Assert.Contains("bDateSuccess", other.Got);

            // Mina proposes: the other gets the proposal and a couple request, says yes, and both are a couple.
            h.Net.RequestDateCouple();
            Assert.Equal(h.S.Me.seq, BitConverter.ToInt64(other.Recv("bDateCouple"), 0));
            lock (h.S.Server.Sync) Assert.Contains(h.S.Me.seq, other.Acc.couple_reqs);
            other.Send("qDateCoupleRes", h.S.Me.seq, (byte)1);
            Assert.Equal(0, other.Recv("sDateCoupleRes")[0]);
            Run(() => NetManager.user.couple_seq == other.Acc.seq);
            Assert.True(NetManager.user.isCouple);   // the couple modes open now, not at the next login
            lock (h.S.Server.Sync)
            {
                Assert.Equal(new[] { other.Acc.seq, h.S.Me.seq }, new[] { h.S.Me.couple_seq, other.Acc.couple_seq });
                Assert.Empty(other.Acc.couple_reqs);
                h.S.Me.couple_seq = 0;
            }
            NetManager.user.couple_seq = NetManager.user.couple_lvl = 0;
            Dismiss();
            Run(() => room.backable);
            room.OnPrevLeave(null);
            other.Recv("bQuit");     // the date ends for both
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_LOBBY && Alert() == NetTable.GetUITxt("dancinghall_gameroom_date_06"));
            Dismiss();
            h.Settle();
        }
    }

    // A married couple (level 4) in one room: Mina's effect on her partner's seat plays on her page and reaches the partner.
    [Fact]
    public void CoupleEffectOnThePartnersSeatReachesBothSeats()
    {
        using (UdpPeer other = h.Other())
        {
            lock (h.S.Server.Sync) { h.S.Me.couple_seq = other.Acc.seq; other.Acc.couple_seq = h.S.Me.seq; h.S.Me.couple_lvl = other.Acc.couple_lvl = 4; }
            Create("Effect");
            JoinReady(other, MyRoom());
            Commands.Tap("Canvas/MainPvp/PVPRoom/Avatar_UI/btnOpenElement1");
            Commands.Tap("Canvas/MainPvp/PVPRoom/Avatar_UI/btnEffect1");
            Assert.Equal(new byte[] { 2 }, other.Recv("shareEffect"));
            Run(() => h.Room.Avatar_UI.IsShowEffect);
            lock (h.S.Server.Sync) { h.S.Me.couple_seq = 0; h.S.Me.couple_lvl = 1; }
            other.Send("qLeave");
            h.BackToLobby();
        }
    }

    // The others all ready and the master idle: the room counts the master down in the chat; one no longer ready stops
    // it; run out, it sends the master back to the hall with the code's text.
    [Fact]
    public void IdleMasterIsCountedDownThenSentBackToTheHall()
    {
        using (UdpPeer other = h.Other())
        {
            Func<string, bool> lastSaid = text => Commands.Screen().Split('\n').Any(l => l.TrimEnd().EndsWith(text));   // the chat's newest line
            Create("Idle");
            JoinReady(other, MyRoom());
            Run(() => lastSaid(string.Format(NetTable.GetUITxt("pvp_room_leave_owner"), 14)));
            other.Send("qReady", (byte)1);
            Run(() => lastSaid(NetTable.GetUITxt("pvp_room_leave_owner_end")));
            other.Send("qReady", (byte)2);
            Run(() => Alert() == NetTable.GetUITxt("pvp_roomlist_leave_owner"));
            Assert.Equal(Page.MAIN_PAGE_LOBBY, UISceneController.Instance.CurPage);
            Dismiss();
            Run(() => !h.InRoom(h.S.Me.seq));
        }
    }

    [Fact]
    public void IdlePlayerInAQuietRoomIsCountedDownThenSentBackToTheHall()
    {
        using (UdpPeer other = h.Other())
        {
            other.Send("qMakeRoom", (byte)UIHelper.PvpMode.BUBBLE, (byte)0, "Quiet", (byte)0, "", (byte)1, (byte)1, (byte)1, (byte)1, "RND_2", (byte)3);
            h.Lobby.SetUDPCommand(PVPUILobby.DO_COMMAND.JOIN_NUM, BitConverter.ToInt32(other.Recv("sJoinRoom"), 0), "");
            Assert.Empty(Thrown(() => Run(() => Commands.Screen().Contains(string.Format(NetTable.GetUITxt("pvp_room_hush_player"), 9)))));   // the room's crew info too
            Run(() => Alert() == NetTable.GetUITxt("pvp_roomlist_hush_leave_player"));
            Dismiss();
            Run(() => !h.InRoom(h.S.Me.seq));
            other.Send("qLeave");
        }
    }

    [Fact]
    public void InviteAFriendWhoTakesInvitations()
    {
        using (UdpPeer other = h.Other())
        {
            lock (h.S.Server.Sync) { h.S.Me.follows.Add(other.Acc.seq); other.Acc.follows.Add(h.S.Me.seq); }
            other.Send("qInvitedOn");
            Create("Invite");
            // The friend's row on the room's invite pop-up, its player button and the yes.
            Commands.Tap("Canvas/MainPvp/PVPRoom/Status_UI/btnInvite");
            Run(() => Commands.Find("PopupManager/PopPvpInvite/grid/0/btnPlayer") != null);
            Commands.Tap("PopupManager/PopPvpInvite/grid/0/btnPlayer");
            Yes();
            h.Settle();
            byte[] got = other.Recv("sInvite");
            Assert.Equal("Mina", Encoding.UTF8.GetString(got, 1, got[0]));
            Assert.Equal(MyRoom().Seq, BitConverter.ToInt32(got, 1 + got[0]));
            Assert.Equal(1, got[got.Length - 1]);
            Commands.Tap("PopupManager/PopPvpInvite/btnExit");
            h.BackToLobby();
        }
    }

    // The hall's friends panel (connectFriends/btnFriend): an online friend's row fills from qUserSimple; its
    // join asks the password of the friend's locked room, refuses a wrong one with the code's message, then joins.
    [Fact]
    public void FriendsPanelRowJoinsTheFriendsLockedRoom()
    {
        using (UdpPeer other = h.Other())
        {
            lock (h.S.Server.Sync) { h.S.Me.follows.Add(other.Acc.seq); other.Acc.follows.Add(h.S.Me.seq); }
            other.Send("qMakeRoom", (byte)UIHelper.PvpMode.MOTION, (byte)0, "Friends", (byte)1, "1234", (byte)1, (byte)1, (byte)1, (byte)0, "RND_2", (byte)3);
            other.Recv("sJoinRoom");
            Commands.Tap("Canvas/MainPvp/PVPUILobby/connectFriends/btnFriend");
            Run(() => Commands.Find("Canvas/MainPvp/PVPUILobby/connectFriends/grid/0/txtNick")?.GetComponent<UnityEngine.UI.Text>().text == other.Acc.nick);
            foreach (string pass in new[] { "0000", "1234" })
            {
                Commands.Tap("Canvas/MainPvp/PVPUILobby/connectFriends/grid/0/btnJoin");
                Run(() => Commands.Find("PopupManager/PopJoinRoomByPW/btnConfirm") != null);
                Commands.Type("PopupManager/PopJoinRoomByPW/inputPassNum/inputText", pass);
                Commands.Tap("PopupManager/PopJoinRoomByPW/btnConfirm");
                if (pass == "0000") { Run(() => Alert() == NetTable.GetSystemTxt("ERROR_DANCE_JOIN_PASSWORD")); Dismiss(); }
            }
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM && h.InRoom(h.S.Me.seq));
            h.BackToLobby();
        }
    }

    // The play history (PVPSubPageRoomList/btnToRecord): a match relayed leaves each player the other met and the room;
    // Mina's With user row opens the player's card, whose like goes by UDP, and whose play with finds the player
    // in no room (the code's message), then joins the room it opened.
    [Fact]
    public void HistoryCardLikesAndPlaysWithAPlayerMet()
    {
        using (UdpPeer other = h.Other())
        using (UdpPeer third = h.Other())
        {
            other.Send("qMakeRoom", (byte)UIHelper.PvpMode.MOTION, (byte)0, "Played", (byte)0, "", (byte)1, (byte)1, (byte)1, (byte)0, "RND_2", (byte)3);
            int seq = BitConverter.ToInt32(other.Recv("sJoinRoom"), 0);
            third.Send("qJoinRoom", seq, "");
            third.Recv("sJoinRoom");
            third.Send("qReady", (byte)2);
            other.Send("qPlay", "1", "1");
            foreach (UdpPeer p in new[] { other, third })
                p.Send("Net_PVP_PlayEnd", (short)0, (short)9, (short)0, (short)0, (short)0, (short)0, (short)0, (byte)1, p.Acc.seq, 5000, (byte)0, (short)0);
            other.Recv("Net_PVP_PlayEnd");
            other.Send("qUserHist");
            Assert.Equal(third.Acc.seq, BitConverter.ToInt64(other.Recv("sUserHist"), 1));
            other.Send("qRoomHist");
            Assert.Equal(seq, BitConverter.ToInt32(other.Recv("sRoomHist"), 1));
            other.Send("qLeave");

            lock (h.S.Server.Sync) h.S.Me.met.Insert(0, other.Acc.seq);   // as a match with it leaves
            Commands.Tap("Canvas/MainPvp/PVPUILobby/PVPSubPageRoomList/btnToRecord");
            Run(() => Commands.Find("Canvas/MainPvp/PVPUILobby/PvpSubPageRecord/scrollWithUser/grid/0/txtNick")?.GetComponent<UnityEngine.UI.Text>().text == other.Acc.nick);
            Commands.Tap("Canvas/MainPvp/PVPUILobby/PvpSubPageRecord/scrollWithUser/grid/0/btnPlayer");
            Run(() => Commands.Find("PopupManager/PopPeerDetail/btnPlayWith") != null);
            Commands.Tap("PopupManager/PopPeerDetail/triggerNice");
            Run(() => { lock (h.S.Server.Sync) return other.Acc.nice == 1; });
            Commands.Tap("PopupManager/PopPeerDetail/btnPlayWith");
            Run(() => Alert() == NetTable.GetSystemTxt("ERROR_ROOM_NOT_ENTER"));
            Dismiss();
            other.Send("qMakeRoom", (byte)UIHelper.PvpMode.MOTION, (byte)0, "Again", (byte)0, "", (byte)1, (byte)1, (byte)1, (byte)0, "RND_2", (byte)3);
            other.Recv("sJoinRoom");
            Commands.Tap("PopupManager/PopPeerDetail/btnPlayWith");
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM && h.InRoom(h.S.Me.seq));
            h.BackToLobby();
            Commands.Tap("Canvas/MainPvp/PVPUILobby/PvpSubPageRecord/btnMoveToList");
        }
    }

    // A player says yes to an alert and another opens while the first is still closing: the yes still
    // reaches the first one's caller, and the new one shows.
    [Fact]
    public void AnAlertOpenedWhileTheAnsweredOneClosesKeepsTheAnswer()
    {
        AlertBox.UserSelect? answer = null;
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700f, 400f), "Join?", 32), select => answer = select);
        Yes();
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), "Notice", 32), null);
        Run(() => answer != null);
        Assert.Equal(AlertBox.UserSelect.OK, answer);
        Run(() => Alert() == "Notice");
        Dismiss();
    }

    [Fact]
    public void JoinByNumberAndQuickJoinWithTheirRefusals()
    {
        using (UdpPeer other = h.Other())
        {
            // No open room of the mode: quick-join finds none, with the code's message.
            h.Lobby.SetUDPCommand(PVPUILobby.DO_COMMAND.JOIN_RAN, UIHelper.PvpMode.BUBBLE, UIHelper.PvpRoomQuiteMode.IGNORE, (byte)0);
            Run(() => Alert() == NetTable.GetSystemTxt("UDP_PVP_SEARCHROOM_EMPTY"));
            Dismiss();
            // A room number no room holds: the same message.
            h.Lobby.SetUDPCommand(PVPUILobby.DO_COMMAND.JOIN_NUM, 99999, "");
            Run(() => Alert() == NetTable.GetSystemTxt("UDP_PVP_SEARCHROOM_EMPTY"));
            Dismiss();
            // The other's couple battle party takes its master's partner only: Mina is refused with the code's message.
            other.Send("qMakeRoom", (byte)UIHelper.PvpMode.COUPLE_BATTLE_PARTY, (byte)0, "Party", (byte)0, "", (byte)1, (byte)1, (byte)1, (byte)0, "RND_2", (byte)3);
            h.Lobby.SetUDPCommand(PVPUILobby.DO_COMMAND.JOIN_NUM, BitConverter.ToInt32(other.Recv("sJoinRoom"), 0), "");
            Run(() => Alert() == NetTable.GetSystemTxt("NOT_COUPLE_WITH_MASTER"));
            Dismiss();
            // Quick join passes over that party: none found.
            h.Lobby.SetUDPCommand(PVPUILobby.DO_COMMAND.JOIN_RAN, UIHelper.PvpMode.COUPLE_BATTLE_PARTY, UIHelper.PvpRoomQuiteMode.IGNORE, (byte)0);
            Run(() => Alert() == NetTable.GetSystemTxt("UDP_PVP_SEARCHROOM_EMPTY"));
            Dismiss();
            // A love party takes no one its start would stop (no couple, no ticket): Mina is refused, and quick join passes over it.
            other.Send("qMakeRoom", (byte)UIHelper.PvpMode.LOVE_PARTY, (byte)0, "Love", (byte)0, "", (byte)1, (byte)1, (byte)1, (byte)0, "RND_2", (byte)3);
            h.Lobby.SetUDPCommand(PVPUILobby.DO_COMMAND.JOIN_NUM, BitConverter.ToInt32(other.Recv("sJoinRoom"), 0), "");
            Run(() => Alert() == NetTable.GetSystemTxt("ERROR_GAMEROOM_LOVE_CREATRFAIL"));
            Dismiss();
            h.Lobby.SetUDPCommand(PVPUILobby.DO_COMMAND.JOIN_RAN, UIHelper.PvpMode.LOVE_PARTY, UIHelper.PvpRoomQuiteMode.IGNORE, (byte)0);
            Run(() => Alert() == NetTable.GetSystemTxt("UDP_PVP_SEARCHROOM_EMPTY"));
            Dismiss();

            // The other's room has a password: a wrong one is refused with the code's message.
            other.Send("qMakeRoom", (byte)UIHelper.PvpMode.BUBBLE, (byte)0, "Locked", (byte)1, "1234", (byte)1, (byte)1, (byte)1, (byte)0, "RND_2", (byte)3);
            int seq = BitConverter.ToInt32(other.Recv("sJoinRoom"), 0);
            h.Lobby.SetUDPCommand(PVPUILobby.DO_COMMAND.JOIN_NUM, seq, "0000");
            Run(() => Alert() == NetTable.GetSystemTxt("ERROR_DANCE_JOIN_PASSWORD"));
            Assert.False(h.InRoom(h.S.Me.seq));
            Dismiss();

            h.Lobby.SetUDPCommand(PVPUILobby.DO_COMMAND.JOIN_NUM, seq, "1234");
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM && h.InRoom(h.S.Me.seq));
            Assert.Equal((byte)2, other.Recv("bEnter")[0]);

            // Leaving frees the seat and tells the master.
            h.BackToLobby();
            other.Recv("bQuit");
            Assert.True(h.InRoom(other.Acc.seq));

            // Quick-join takes a room without a password: the other's next room is one.
            other.Send("qMakeRoom", (byte)UIHelper.PvpMode.BUBBLE, (byte)0, "Open", (byte)0, "", (byte)1, (byte)1, (byte)1, (byte)0, "RND_2", (byte)3);
            other.Recv("sJoinRoom");
            h.Lobby.SetUDPCommand(PVPUILobby.DO_COMMAND.JOIN_RAN, UIHelper.PvpMode.BUBBLE, UIHelper.PvpRoomQuiteMode.IGNORE, (byte)0);
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM && h.InRoom(h.S.Me.seq));
            Assert.Equal("Open", MyRoom().Title);
            h.Settle();
            h.BackToLobby();

            // The quick-join pop-up: a search for quiet rooms (tgON) finds none; opened again on "Any" (tgIGNORE),
            // it asks for any room and takes an open one.
            const string list = "Canvas/MainPvp/PVPUILobby/PVPSubPageRoomList/", pop = "PopupManager/PopPvpInstantJoinOption/";
            Commands.Tap(list + "btnImmedtlyJoin");
            Run(() => Commands.Find(pop + "tgON") != null);
            Commands.Tap(pop + "tgON");
            Commands.Tap(pop + "btnConfirm");
            Run(() => Alert() == NetTable.GetSystemTxt("UDP_PVP_SEARCHROOM_EMPTY"));
            Dismiss();
            Commands.Tap(list + "btnImmedtlyJoin");
            Run(() => Commands.Find(pop + "tgIGNOREHl") != null);
            Commands.Tap(pop + "btnConfirm");
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM && h.InRoom(h.S.Me.seq));
            h.Settle();
            h.BackToLobby();
        }
    }

    [Fact]
    public void MatchLeftEarlyByOnePlayer()
    {
        using (UdpPeer other = h.Other())
        {
            Create("Early");
            GameServer.Room r = MyRoom();
            // Two keys easy on song 2 (25 madis): the stage draws four patterns at level 3.
            h.Net.RequestChangePVPRoomConfig((byte)UIHelper.PvpMode.MOTION, 2, "Early", 0, "", 1, 1, 0, 0, "", "2", 3, (byte)UIHelper.Phase.TWO_EASY, 0, 0, 0);
            JoinReady(other, r);
            h.Net.RequestGameBegin("2", "1");
            Run(() => { lock (h.S.Server.Sync) return r.Data.ContainsKey(1); }, 40);   // the master's note seed: its stage is loading
            other.Send("Net_EnterPlayer", (byte)1, (byte)0);
            Run(() => { var st = UnityEngine.Object.FindObjectOfType<PVPStages>(); return st != null && st.currentState >= MultiStageBase.MULTI_STATE.ALLOC; });

            // Mina puts the game in the background as the match begins: back, her stage gives up, announces
            // its exit, and Mina is told and sent back to the hall.
            EngineHost.SetPaused(true);
            int frames = 0;
            Run(() => ++frames > 30);
            EngineHost.SetPaused(false);
            Run(() => { lock (h.S.Server.Sync) return r.Entered.TryGetValue(h.S.Me.seq, out byte st) && st == 3; });
            Run(() => Alert() == NetTable.GetSystemTxt("ERROR_PVP_INGAME_NET_DISCONNECT"));
            Dismiss();

            // The one left ends the match alone: its result comes at once, first place, and Mina gets none.
            int den = h.S.Me.money.TryGetValue("dn", out int d) ? d : 0;
            other.Send("Net_PVP_PlayEnd", (short)0, (short)9, (short)0, (short)0, (short)0, (short)0, (short)0, (byte)1, other.Acc.seq, 5000, (byte)0, (short)0);
            Assert.Equal(other.Acc.seq, BitConverter.ToInt64(other.Recv("Net_PVP_PlayEnd"), 37));
            h.BackToLobby();
            lock (h.S.Server.Sync) { Assert.False(r.Playing); Assert.Equal(den, h.S.Me.money.TryGetValue("dn", out d) ? d : 0); }
        }
    }

    [Fact]
    public void MasterConfiguresTheRoomAndTheReadyWaitAgain()
    {
        using (UdpPeer other = h.Other())
        {
            Create("Config");
            GameServer.Room r = MyRoom();
            string shown = "txtLockDownMent: " + NetTable.GetUITxt("dancinghall_lobby_hide_notice_02");   // the hall lists every room
            Assert.Contains(shown, Commands.Screen());
            other.Send("qJoinRoom", r.Seq, "");
            other.Recv("sJoinRoom");
            Assert.Equal(0, other.Recv("sBtInfo")[0]);     // the crew info the settings page copies
            other.Send("qReady", (byte)2);
            Run(() => h.Room.Avatar_UI.GetPlayers().Any(p => p.Slot == 2 && p.state == BaseRoom.UserState.READY));

            // The master picks the 101-120 bpm band and a password: the room and both members follow.
            h.Net.RequestChangePVPRoomConfig((byte)UIHelper.PvpMode.MOTION, 2, "Renamed", 1, "77", 1, 1, 0, 0, "", "RND_3", 3, 3, 0, 0, 0);
            Assert.Contains("RND_3", Encoding.UTF8.GetString(other.Recv("bConfigRoom")));
            Run(() => h.Room.Status_UI.GetRoomInfo().music == "RND_3" && h.Room.Status_UI.GetRoomInfo().topic == "Renamed");
            Assert.Contains(shown, Commands.Screen());
            lock (h.S.Server.Sync)
            {
                Assert.Equal(new object[] { "Renamed", "77", "RND_3", (byte)1 }, new object[] { r.Title, r.Pass, r.Music, r.State[1] });
            }
            // Sent again with the lock kept on and the field empty (the page never shows the old one): the password stays.
            h.Net.RequestChangePVPRoomConfig((byte)UIHelper.PvpMode.MOTION, 2, "Renamed", 1, "", 1, 1, 0, 0, "", "RND_3", 3, 3, 0, 0, 0);
            other.Recv("bConfigRoom");
            lock (h.S.Server.Sync) Assert.Equal("77", r.Pass);
            h.BackToLobby();
        }
    }

    // A master whose keepalives stopped a minute ago leaves as on qLeave: Mina, seated in its room, is told and becomes master.
    [Fact]
    public void MasterGoneSilentAMinuteLeavesTheRoomToTheNextPlayer()
    {
        using (UdpPeer other = h.Other())
        {
            other.Send("qMakeRoom", (byte)UIHelper.PvpMode.MOTION, (byte)0, "Silent", (byte)0, "", (byte)1, (byte)1, (byte)1, (byte)0, "RND_2", (byte)3);
            h.Lobby.SetUDPCommand(PVPUILobby.DO_COMMAND.JOIN_NUM, BitConverter.ToInt32(other.Recv("sJoinRoom"), 0), "");
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM && h.InRoom(h.S.Me.seq));
            lock (h.S.Server.Sync) MyRoom().Slots[0].Seen = DateTime.Now.AddMinutes(-1);   // its program ended a minute ago
            Run(() => h.Room.Avatar_UI.GetPlayers().Any(p => p.Seq == h.S.Me.seq && p.state == BaseRoom.UserState.MASTER) && !h.InRoom(other.Acc.seq));
            h.BackToLobby();
        }
    }

    // The room's outfit pop-up wears a saved outfit (qCodyMount): the server puts it on and the others are shown it
    // (shareCody); the outfit already on is the client's own "You have this on already.".
    [Fact]
    public void OutfitFromThePresetsIsWornAndSharedWithTheRoom()
    {
        using (UdpPeer other = h.Other())
        {
            lock (h.S.Server.Sync)
            {
                h.S.Me.costumes["fw0101"] = GameServer.Server.Infinity;
                h.S.Me.wearing["w"] = "fw0101";
                h.S.Me.codies.Add(new CodySlot { slot = 1, cody_nm = "Skirt day", w = "fw0101", x = "", y = "", z = "", f = "", a = "", b = "" });
                h.S.Me.codies.Add(new CodySlot { slot = 2, cody_nm = "Plain", w = "", x = "fx0000", y = "", z = "", f = "", a = "", b = "" });
            }
            Session.Ok(cb => NetManager.CodyRefresh((e, list) => cb((int)e)));
            Session.Ok(cb => NetManager.CostumePutonsRefresh(e => cb((int)e)));
            Create("Outfit");
            JoinReady(other, MyRoom());
            Action<int> wear = row =>
            {
                Commands.Tap("Canvas/MainPvp/PVPRoom/Status_UI/btnCody");
                h.Settle();
                Commands.Tap("PopupManager/PopPvpCody/grid/" + row + "/btnChange");
                Commands.Tap("PopupManager/PopPvpCody/btnChange");
                h.Settle();
            };
            wear(0);
            Run(() => Alert() == NetTable.GetUITxt("costum_already_select"));
            Dismiss();
            Assert.Empty(Thrown(() => wear(1)));
            byte[] share = other.Recv("shareCody");
            Assert.Equal(h.S.Me.seq, BitConverter.ToInt64(share, 1));
            Assert.Contains("fx0000", Encoding.UTF8.GetString(share, 10, share[9]));
            lock (h.S.Server.Sync) { Assert.Equal("", h.S.Me.wearing["w"]); Assert.Equal("fx0000", h.S.Me.wearing["x"]); }
            h.BackToLobby();
        }
    }

    // A ride worn in the room (qWearVehi) is told to the room (bWearVehi) and the others' room page puts the player on it;
    // a ride not owned is refused.
    [Fact]
    public void OthersRideWornInTheRoomShowsOnMyRoomPage()
    {
        using (UdpPeer other = h.Other())
        {
            lock (h.S.Server.Sync) other.Acc.costumes["va0002"] = GameServer.Server.Infinity;
            Create("Ride");
            JoinReady(other, MyRoom());
            other.Send("qWearVehi", "va0001");
            Assert.Equal(1, other.Recv("sWearVehi")[0]);
            other.Send("qWearVehi", "va0002");
            Assert.Equal(0, other.Recv("sWearVehi")[0]);
            Run(() => h.Room.Avatar_UI.GetPlayers().Any(p => p.Slot == 2 && p.vehicleId == "va0002"));
            lock (h.S.Server.Sync) Assert.Equal("va0002", other.Acc.wearing["v"]);
            h.BackToLobby();
        }
    }

    // The room's macro pop-up opens on a new player's phrases: fifteen rows, the open ones on the default phrases
    // (a row not edited sends its own, from a field of its own even when the closed big chat windows leave the
    // alert's the one field open), the locked ones on the VIP level that opens each.
    [Fact]
    public void MacroPopupOpensOnTheDefaultPhrases()
    {
        foreach (ChatOrigin window in UnityEngine.Object.FindObjectsOfType<ChatOrigin>()) window.OnLeave();
        Session.Ok(cb => NetManager.VipStatusRefresh(e => cb((int)e)));
        Create("Macro");
        Commands.Tap("Canvas/MainPvp/PVPRoom/Status_UI/btnMacro");
        h.Settle();
        var rows = (List<string>)typeof(ChatMacro).GetField("macroList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(UnityEngine.Object.FindObjectOfType<ChatMacro>());
        Assert.Equal(15, rows?.Count);
        Assert.Equal(NetTable.GetUITxt("chatting_macro_default_0"), rows[0]);
        const string grid = "UISceneController/ChatRefer/canvasPop/ChatMacro/gridMacro/";
        for (int i = 0; i < 3; i++) Assert.Equal(rows[i], Commands.Find(grid + i + "/inputCtrl").GetComponent<NInputFieldCtrl>().text);
        for (int i = 3; i < 12; i++) Assert.EndsWith("VIP " + (i - 2), Commands.Find(grid + i + "/txtOpenVipLv").GetComponent<UnityEngine.UI.Text>().text);
        Commands.Tap("UISceneController/ChatRefer/canvasPop/ChatMacro/btnOK");
        h.BackToLobby();
    }

    // The settings page's phase panel turns the room to teams: the server seats the two on red and blue,
    // and a one-a-side team match can't begin (teams of two at least).
    // The master hands the room over from a seat's menu; a hand-over to a seat left empty is refused with the code's message.
    [Fact]
    public void MasterHandsTheRoomToAnotherPlayer()
    {
        using (UdpPeer other = h.Other())
        {
            Create("Yield");
            GameServer.Room r = MyRoom();
            JoinReady(other, r);
            Commands.Tap("Canvas/MainPvp/PVPRoom/Avatar_UI/btnOpenElement1");
            Commands.Tap("Canvas/MainPvp/PVPRoom/Avatar_UI/btnMasterMandate1");
            Assert.Equal(new byte[] { 0, 1, 2 }, other.Recv("bBossYield").Take(3));
            Run(() => h.Room.Avatar_UI.GetPlayers().Any(p => p.Slot == 2 && p.state == BaseRoom.UserState.MASTER) && Commands.Screen().Contains("Status_UI/btnReady"));
            lock (h.S.Server.Sync) Assert.Equal(new byte[] { 2, 1, 9 }, new[] { r.Master, r.State[0], r.State[1] });

            other.Send("qBossYield", (byte)1);
            Run(() => h.Room.Avatar_UI.GetPlayers().Any(p => p.Slot == 1 && p.state == BaseRoom.UserState.MASTER));
            Commands.Tap("Canvas/MainPvp/PVPRoom/Avatar_UI/btnOpenElement1");
            other.Send("qLeave");
            Run(() => h.Room.Avatar_UI.GetPlayers().Any(p => p.Slot == 2 && p.state == BaseRoom.UserState.EMPTY));
            Commands.Tap("Canvas/MainPvp/PVPRoom/Avatar_UI/btnMasterMandate1");
            Run(() => Alert() == NetTable.GetUITxt("leader_error1"));
            Dismiss();
            h.BackToLobby();
        }
    }

    // Grade off: the master's switch is kept by the room (its refresh, list row and detail carry it, and the match
    // reads it from the refresh) and told to the others; another player's switch changes nothing.
    [Fact]
    public void MasterSwitchesGradeOffForTheRoom()
    {
        using (UdpPeer other = h.Other())
        {
            Create("Grade");
            GameServer.Room r = MyRoom();
            JoinReady(other, r);
            Assert.False(h.Room.Status_UI.GetRoomInfo().isGradeOff);
            Commands.Tap("Canvas/MainPvp/PVPRoom/Status_UI/btnGradeOnOff");
            Assert.Equal(1, other.Recv("bToggleGrade")[0]);
            other.Send("qToggleGrade", (byte)0);
            other.Send("qRoomStatus", r.Seq);
            Assert.Equal(1, other.Recv("sRoomStatus").Last());
            lock (h.S.Server.Sync) Assert.Equal(1, r.GradeOff);
            Run(() => h.Room.Status_UI.GetRoomInfo().isGradeOff, 10);
            h.BackToLobby();
        }
    }

    [Fact]
    public void MasterSetsTeamsOnTheSettingsPhasePanel()
    {
        using (UdpPeer other = h.Other())
        {
            Create("Teams");
            GameServer.Room r = MyRoom();
            JoinReady(other, r);
            foreach (string tap in new[] { "Canvas/MainPvp/PVPRoom/Status_UI/btnConfig", "PopupManager/PopPvpRoomConfig/tabPhase",
                "PopupManager/PopPvpRoomConfig/configPhase/btnSetTeam", "PopupManager/PopPvpRoomConfig/btnOK" })
            {
                Commands.Tap(tap);
                h.Settle();   // a tab's press plays out first
            }
            other.Recv("bConfigRoom");
            lock (h.S.Server.Sync) Assert.Equal(new byte[] { 1, 2 }, r.Team.Take(2));
            Run(() => h.Room.Status_UI.GetRoomInfo().teamMode == PVPLobby_NetHandler.PVPDataRoom.TeamMode.TEAM);
            other.Send("qReady", (byte)2);
            Run(() => h.Room.Avatar_UI.GetPlayers().Any(p => p.Slot == 2 && p.state == BaseRoom.UserState.READY));
            Commands.Tap("Canvas/MainPvp/PVPRoom/Status_UI/btnBegin");
            Run(() => Alert() == NetTable.GetUITxt("pvproom_not_ready_all"));
            Dismiss();
            h.BackToLobby();
        }
    }

    // A battle party's settings take its crew's phase (the crew row's mode): one the room page names.
    [Fact]
    public void BattlePartySettingsKeepTheCrewsPhase()
    {
        Create("Party", UIHelper.PvpMode.BATTLE_PARTY);
        GameServer.Room r = MyRoom();
        Commands.Tap("Canvas/MainPvp/PVPRoom/Status_UI/btnConfig");
        h.Settle();
        Commands.Tap("PopupManager/PopPvpRoomConfig/tabCrew");   // its first opening lists the mode's crew groups (the data has one)
        h.Settle();
        Run(() => Commands.Screen().Contains("PopupManager/PopPvpRoomConfig/configCrew/grid/0/npc0"));
        Commands.Tap("PopupManager/PopPvpRoomConfig/btnOK");
        Run(() => { lock (h.S.Server.Sync) return r.Phase == (byte)UIHelper.Phase.TWO_NORMAL; });
        Run(() => Commands.Screen().Contains("Status_UI/txtPhase: " + NetTable.GetUITxt("pvp_gameroom_setting_notelevel_22")));
        h.BackToLobby();
    }

    // Two a side: the team match plays its song through, its team score panel showing the two teams, and throws nothing.
    [Fact]
    public void PlayATeamMatchOfTwoASideWithItsTeamScores()
    {
        using (UdpPeer joe = h.Other())
        using (UdpPeer ann = h.Other())
        using (UdpPeer bob = h.Other())
        {
            Create("Teams");
            GameServer.Room r = MyRoom();
            foreach (string tap in new[] { "Canvas/MainPvp/PVPRoom/Status_UI/btnConfig", "PopupManager/PopPvpRoomConfig/tabPhase",
                "PopupManager/PopPvpRoomConfig/configPhase/btnSetTeam", "PopupManager/PopPvpRoomConfig/btnOK" })
            {
                Commands.Tap(tap);
                h.Settle();
            }
            Run(() => h.Room.Status_UI.GetRoomInfo().teamMode == PVPLobby_NetHandler.PVPDataRoom.TeamMode.TEAM);
            var others = new[] { joe, ann, bob };
            byte team = 0;
            foreach (UdpPeer o in others) { o.Send("qJoinRoom", r.Seq, ""); o.Recv("sJoinRoom"); o.Send("qTeam", team = (byte)(team == 0 ? 1 : 2)); o.Send("qReady", (byte)2); }
            Run(() => h.Room.Avatar_UI.GetPlayers().Count(p => p.state == BaseRoom.UserState.READY && p.GetAvatar() != null) == 3);
            h.Net.RequestGameBegin("1", "1");
            foreach (UdpPeer o in others) Assert.Equal(1, o.Recv("bPlay")[0]);
            Run(() => { lock (h.S.Server.Sync) return r.Data.ContainsKey(1); });
            foreach (UdpPeer o in others) o.Send("Net_EnterPlayer", (byte)1, (byte)0);
            Assert.Empty(Thrown(() => Run(() => { lock (h.S.Server.Sync) return r.Ends.ContainsKey(h.S.Me.seq); }, 90)));
            Assert.Equal(2, Commands.Screen().Split('\n').Count(l => l.StartsWith("PVPStages(Clone)/panel_TeamScore/txtTeamScore")));
            foreach (UdpPeer o in others)
                o.Send("Net_PVP_PlayEnd", (short)0, (short)9, (short)0, (short)0, (short)0, (short)0, (short)0, (byte)1, o.Acc.seq, 5000, (byte)0, (short)0);
            Run(() => UnityEngine.Object.FindObjectOfType<PVPStages>().currentState == MultiStageBase.MULTI_STATE.GAME_RESULT);
            UnityEngine.Object.FindObjectOfType<PVPStage_Result>().OnExit();
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM && h.Net != null && h.Room != null);
            h.BackToLobby();
        }
    }

    // The bubble mode (a room of mode 3): each chabo's notes come as bubbles, popped into the board's
    // sockets in order (the last-pang bubble last, into the last-pang socket), then the beat bar judges
    // the chabo. A judged chabo scores the versus formula (level score x judge x bubbles popped x the
    // avatar's judge bonus x the chance bonus) plus the board's (300 a combo bubble; a last pang 2000 and
    // 500 a combo bubble).
    [Fact]
    public void PlayABubbleMatchPoppingItsBubblesOnTheBeat()
    {
        using (UdpPeer other = h.Other())
        {
            Create("Bubble", UIHelper.PvpMode.BUBBLE);
            GameServer.Room r = MyRoom();
            JoinReady(other, r);
            h.Settle();
            h.Net.RequestGameBegin("1", "1");
            Assert.Equal(1, other.Recv("bPlay")[0]);
            Run(() => h.Room.RecvPlay && BaseStageForm<NetStageForm>.EnterTo?.musicStationControlMode == MUSICSTATION_CONTROLL_MODE.BUBBLE);
            Run(() => { lock (h.S.Server.Sync) return r.Data.ContainsKey(1); });
            other.Send("Net_EnterPlayer", (byte)1, (byte)0);

            int popped = -1, judged = -1, score = 0, den = NetManager.monetary.dn;
            PVPStages stage = null;
            Run(() =>
            {
                lock (h.S.Server.Sync) if (r.Ends.ContainsKey(h.S.Me.seq)) return true;
                MusicStation m = (stage = stage ?? UnityEngine.Object.FindObjectOfType<PVPStages>())?.musicStation;
                if (m == null || !m.isPlaying || m.isFinish || m.currentCHABO < 1) return false;
                MusicStation_Bubble_NoteBoard board = m.bubble_NoteBoard;
                int count = m.keynoteParams[m.currentCHABO - 1].note.Length;
                if (popped != m.currentCHABO && board.isActiveAndEnabled && board.totalNoteCount == count)
                {
                    popped = m.currentCHABO;
                    var notes = board.bubbleNotes.Take(count).ToList();
                    foreach (var note in notes.Where(n => !n.isLastPang).Concat(notes.Where(n => n.isLastPang))) Press(note.gameObject);
                }
                if (judged != m.currentCHABO && popped == m.currentCHABO && m.prop_TouchTempo.eventTrigger.enabled && m.prop_TouchTempo.IsTouchActivate() && OnTheLight(m.prop_TouchTempo))
                {
                    judged = m.currentCHABO;
                    int before = stage.myPlayer.score.RawValue;
                    Press(m.prop_TouchTempo.gameObject);
                    Assert.Equal(MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT, m.prop_TouchTempo.latestJudge);
                    Assert.Equal(1, board.lastPangCount);
                    float play = (float)(AvatarTeamBase.LEVEL_SCORES[m.keynoteParams[m.currentCHABO - 1].level] * AvatarTeamBase.CHABO_JUDGE_COE["PERFECT" + Mathf.Clamp(m.comboPerfect, 1, 6)]
                        * count * (1f + stage.myPlayer.avatarController.avatarBase.PERFECT_INC * 0.01f) * (1f + m.ChanceRank * 0.1f * m.countNoteChance));
                    int bonus = board.totalComboCount * 300 + board.lastPangCount * (2000 + 500 * board.totalComboCount);
                    Assert.Equal((int)(play + bonus), stage.myPlayer.score.RawValue - before);
                    score = stage.myPlayer.score.RawValue;
                }
                return false;
            }, 90);
            Assert.True(judged >= 3);
            other.Send("Net_PVP_PlayEnd", (short)0, (short)9, (short)0, (short)0, (short)0, (short)0, (short)0,
                (byte)2, h.S.Me.seq, score, other.Acc.seq, 0, (byte)0, (short)0);
            Assert.Equal(h.S.Me.seq, BitConverter.ToInt64(other.Recv("Net_PVP_PlayEnd"), 37));   // first of the ranking
            Run(() => stage.currentState == MultiStageBase.MULTI_STATE.GAME_RESULT);
            Run(() => NetManager.monetary.dn == den + 300);    // first place: pvpRewardList rank 1
            lock (h.S.Server.Sync)
            {
                Assert.Equal(score, r.Ends[h.S.Me.seq].Scores[h.S.Me.seq]);
                Assert.Equal(den + 300, h.S.Me.money["dn"]);
            }

            // Out of the result to the room, and back to the lobby.
            stage.resultWindow.OnExit();
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM);
            h.BackToLobby();
        }
    }

    // The beat-up mode (a room of mode 10): the song's authored notes (beatupNoteList) run along the lanes
    // of the six keys the server deals (bBeatPlay); a lane's key pressed while its note is over the lane's
    // judge area judges it. A note scores the beat-up formula: 200/150/120/100 by judge x the notes the
    // board counts (1 outside tournaments) x the avatar's judge bonus, doubled past a 300 combo.
    [Fact]
    public void PlayABeatupMatchHittingItsNotesOnTheBeat()
    {
        using (UdpPeer other = h.Other())
        {
            Create("Beatup", UIHelper.PvpMode.BEATUP);
            GameServer.Room r = MyRoom();
            JoinReady(other, r);
            h.Settle();
            h.Net.RequestBeatupGameBegin(PVPRoomHelper.GetConfigMusic(PVPRoomHelper.defaultBPM, true), "1");   // a new room's band, as its begin draws it
            Assert.Equal(1, other.Recv("bBeatPlay")[0]);
            Run(() => h.Room.RecvPlay && BaseStageForm<NetStageForm>.EnterTo?.musicStationControlMode == MUSICSTATION_CONTROLL_MODE.BEATUP);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, BaseStageForm<NetStageForm>.EnterTo.beatupKey);
            Run(() => { lock (h.S.Server.Sync) return r.Data.ContainsKey(1); });
            other.Send("Net_EnterPlayer", (byte)1, (byte)0);

            int den = NetManager.monetary.dn;
            PVPStages stage = null;
            int score = HitBeatupNotes(r, () => stage = stage ?? UnityEngine.Object.FindObjectOfType<PVPStages>(),
                m => 200f * (int)m.prop_NoteBoard.GetTotalCorrectCount() * (1f + stage.myPlayer.avatarController.avatarBase.PERFECT_INC * 0.01f));
            other.Send("Net_PVP_PlayEnd", (short)0, (short)9, (short)0, (short)0, (short)0, (short)0, (short)0,
                (byte)2, h.S.Me.seq, score, other.Acc.seq, 0, (byte)0, (short)0);
            Assert.Equal(h.S.Me.seq, BitConverter.ToInt64(other.Recv("Net_PVP_PlayEnd"), 37));   // first of the ranking
            Run(() => stage.currentState == MultiStageBase.MULTI_STATE.GAME_RESULT);
            Run(() => NetManager.monetary.dn == den + 300);    // first place: pvpRewardList rank 1
            lock (h.S.Server.Sync)
            {
                Assert.Equal(score, r.Ends[h.S.Me.seq].Scores[h.S.Me.seq]);
                Assert.Equal(den + 300, h.S.Me.money["dn"]);
            }
            stage.resultWindow.OnExit();
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM);
            h.BackToLobby();
        }
    }

    // The tournament beat-up mode (a user tournament of mode 40): the host starts it from its page and
    // enters the match; the server seats the entrants in a match room, counts down and deals the lanes
    // (bBeatPlay) with a song of beatupNoteList. The tournament plays grade off (apply_grade n): a note
    // scores 200 x the board's count (1 plus the crowns' tournament bonuses) with no avatar bonus; the
    // server scores the match's places in tournament points (the 150 % tier's: its result shows the +50 % bonus),
    // and the result leads back to the page.
    [Fact]
    public void PlayATournamentBeatupMatchFromItsPageToItsPoints()
    {
        using (UdpPeer other = h.Other())
        {
            lock (h.S.Server.Sync) { h.S.Me.money["rb"] = 30; h.S.Server.TournCountdown = 3; }
            int id = 0;
            Session.Ok(cb => NetManager.ReqCreateUserTournament("Beat Cup", (int)UIHelper.PvpMode.TM_BEATUP, "s", "n", "", "ut_2", "rb", 30, (e, m, t) => { id = t; cb((int)e); }));
            Tourn tourn;
            // The other entrant is placed first, so the match changes the order.
            lock (h.S.Server.Sync)
            {
                (tourn = h.S.Server.Tourns.Single(t => t.id == id)).entries.Insert(0, new TournEntry { seq = other.Acc.seq });
                tourn.start = tourn.start.AddMinutes(30);   // starts in 90 minutes, more than an hour away
                tourn.end = tourn.end.AddMinutes(30);
                ((List<Family>)h.S.Server.Families).Add(new Family { seq = 901, name = "Moon Crew" });   // the host's family, named in the detail
                h.S.Me.fam_seq = 901;
            }
            DynamicEnvironment.ToGamePageRegistType = UIHelper.RegistType.USER;
            Session.Ok(cb => NetManager.ReqUserTournamentList((e, info) => { NetManager.UserTournamentInfo = info; cb((int)e); }));
            GameConfiguration.Instance.SetTutoProgress(h.S.Me.tutorial);   // the list page asks it, as after sign-in
            ViaMain(Page.MAIN_PAGE_USER_TOURNAMENT);
            Run(() => Commands.Find("Canvas/MainTournament/TournamentUILobby/tournament0/btnEnter") != null);
            // The row counts down to the start in minutes, the hour counted in them (89:59, not 29:59).
            Run(() => Commands.Screen().Contains("Canvas/MainTournament/TournamentUILobby/tournament0/txtRemainTime: Starts in 8"));
            // The row's detail lists its tier's rewards (ut_2) in the detail panel, which folding the row hides; it opens again
            // with the host's family.
            // The opening pop-up lists each tier's rewards (ut_1 first).
            const string L = "Canvas/MainTournament/TournamentUILobby/", detail = L + "tournament0/transDatailParent/objRoomDetailInfo/";
            Commands.Tap(L + "tournament0/btnDetail");
            Run(() => Commands.Screen().Contains(detail + "reward1/txtRewardName: Tournament ticket"));
            Commands.Tap(L + "tournament0/btnDetail");
            Run(() => !Commands.Screen().Contains("txtHostNickName"));
            Commands.Tap(L + "tournament0/btnDetail");
            Run(() => Commands.Screen().Contains(detail + "txtHostNickName: " + h.S.Me.nick));
            Assert.Contains(detail + "txtHostFamName: Moon Crew", Commands.Screen());
            lock (h.S.Server.Sync) h.S.Me.fam_seq = 0;
            NetManager.monetary.tt = 3;   // three tournament tickets held
            Commands.Tap(L + "btnSpwan");
            Run(() => Commands.Screen().Contains("PopupManager/PopTournamentSpwanOption/grid/0/reward0/txtRewardCount: 5,000"));
            // The ticket tier (ut_2) costs the one ticket it needs, not the three held.
            Commands.Tap("PopupManager/PopTournamentSpwanOption/btnRewardR");
            Run(() => Commands.Screen().Contains("PopupManager/PopTournamentSpwanOption/txtNeedTicket: Tickets needed: 1"));
            Assert.Equal("1", Commands.Find("PopupManager/PopTournamentSpwanOption/txtSpwanPrice").GetComponent<UnityEngine.UI.Text>().text);
            NetManager.monetary.tt = 0;
            Commands.Tap("PopupManager/PopTournamentSpwanOption/btnClose");
            Run(() => Commands.Find("PopupManager/PopTournamentSpwanOption") == null);
            Commands.Tap("Canvas/MainTournament/TournamentUILobby/tournament0/btnEnter");   // entered from the list's row
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_TOURNAMENT && Commands.Find("Canvas/MainTournament/TournamentUIReady/btnEnter") != null);
            h.Settle();
            Commands.Tap("Canvas/MainTournament/TournamentUIReady/btnEnter");     // the host starts it now
            Yes();
            Run(() => { lock (h.S.Server.Sync) return tourn.State(h.S.Server.Now) == 1; });
            h.Settle();
            Commands.Tap("Canvas/MainTournament/TournamentUIReady/btnEnter");     // and enters the match
            Run(() => { lock (h.S.Server.Sync) return UISceneController.Instance.CurPage == Page.MAIN_PAGE_MATCHINGROOM && h.S.Server.TournRoomOf(h.S.Me.seq) != null; });
            other.Send("qJoinUtourn", id);
            Run(() => ((TournamentRoom)h.Net.UIRoom).Avatar_UI.GetPlayers().Any(p => p.Seq == other.Acc.seq && p.GetAvatar() != null));
            Assert.Equal(1, other.Recv("bBeatPlay")[0]);
            GameServer.Room r;
            lock (h.S.Server.Sync) r = h.S.Server.TournRoomOf(other.Acc.seq).Room;
            Assert.Contains(r.Music, new[] { "1", "3" });                          // a song with beat-up notes
            Run(() => BaseStageForm<NetStageForm>.EnterTo?.musicStationControlMode == MUSICSTATION_CONTROLL_MODE.BEATUP);
            NetStageForm form = BaseStageForm<NetStageForm>.EnterTo;
            Assert.True(form.isTournamentMode && form.isGradeOff);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, form.beatupKey);
            Run(() => { lock (h.S.Server.Sync) return r.Data.ContainsKey(1); });
            other.Send("Net_EnterPlayer", (byte)1, (byte)0);

            int den = NetManager.monetary.dn;
            PVPStages stage = null;
            int score = HitBeatupNotes(r, () => stage = stage ?? UnityEngine.Object.FindObjectOfType<PVPStages>(),
                m => 200 * (int)m.prop_NoteBoard.GetTotalCorrectCount());
            Avatar_Judge_Effect mark = stage.avatar_eff_judge_dic.Single(kv => !kv.Key.isMyAvatar).Value;
            mark.Show(Avatar_Judge_Effect.JUDGE_INDEX.PERFECT, false);   // the other dancer's judge, over its head
            Assert.True(mark.gameObject.activeSelf);
            other.Send("Net_PVP_PlayEnd", (short)0, (short)9, (short)0, (short)0, (short)0, (short)0, (short)0,
                (byte)2, h.S.Me.seq, score, other.Acc.seq, 0, (byte)0, (short)0);
            other.Recv("Net_PVP_PlayEnd");
            Run(() => stage.currentState == MultiStageBase.MULTI_STATE.GAME_RESULT);
            Run(() => NetManager.monetary.dn == den + 300);    // first place: pvpRewardList rank 1
            Assert.Contains("resultWindow/resultBuff/buffBP/Text: +50%", Commands.Screen());   // the 150 % tier's bonus
            lock (h.S.Server.Sync)
            {
                Assert.Equal(den + 300, h.S.Me.money["dn"]);
                Assert.Equal(new[] { 3, 1 }, new[] { tourn.Entry(h.S.Me.seq).score, tourn.Entry(other.Acc.seq).score });   // places 1 and 2 of two, at 150 %
                Assert.Equal(1, tourn.Entry(h.S.Me.seq).wins);
                tourn.end = h.S.Server.Now;   // the matches are over: the page offers the winner the reward
            }

            // The result leads back to the tournament page, which ranks the match's points (both rows, the
            // order changed); then to the hall.
            stage.resultWindow.OnExit();
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_TOURNAMENT);
            h.Settle();
            Assert.Equal(new[] { h.S.Me.nick, other.Acc.nick }, new[] { 0, 1 }.Select(i => Commands.Find("Canvas/MainTournament/TournamentUIReady/grid/" + i + "/objNormalRect/txtNick").GetComponent<UnityEngine.UI.Text>().text));
            NetData.TournamentRank rank = null;
            Session.Ok(cb => NetManager.ReqTournamentRank(1, (e, rk) => { rank = rk; cb((int)e); }));
            Assert.Equal(new[] { 3, 1 }, rank.ranking.Select(x => x.score));
            Assert.Equal(1, rank.my_rank);
            Commands.Tap("Canvas/MainTournament/TournamentUIReady/btnEnter");     // Reward: the button hides, its text with it
            Yes();
            Assert.DoesNotMatch("TournamentUIReady/(btnEnter/)?txtEnter", Commands.Screen());
            ViaMain(Page.MAIN_PAGE_LOBBY);
            h.BackToLobby();
        }
    }

    // A user tournament's match watched from its page by a player not in it: the page opened while the match plays, each
    // entrant's row of its first list offers Watch (its match room); the watcher's stage takes the players' records and their avatars.
    [Fact]
    public void WatchATournamentMatchFromItsPage()
    {
        using (UdpPeer a = h.Other())
        using (UdpPeer b = h.Other())
        {
            Tourn t;
            lock (h.S.Server.Sync)
            {
                DateTime now = h.S.Server.Now;
                h.S.Server.TournCountdown = 1;
                h.S.Server.Tourns.Add(t = new Tourn { id = 77, name = "Cup", ut_id = "ut_1", mode = (int)UIHelper.PvpMode.TM_MOTION, host = a.Acc.seq, created = now, start = now.AddHours(1), end = now.AddHours(2), close = now.AddDays(1) });
                t.entries.AddRange(new[] { new TournEntry { seq = a.Acc.seq }, new TournEntry { seq = b.Acc.seq } });
            }
            DynamicEnvironment.ToGamePageRegistType = UIHelper.RegistType.USER;
            Session.Ok(cb => NetManager.ReqUserTournamentList((e, info) => { NetManager.UserTournamentInfo = info; cb((int)e); }));
            GameConfiguration.Instance.SetTutoProgress(h.S.Me.tutorial);
            ViaMain(Page.MAIN_PAGE_USER_TOURNAMENT);
            Run(() => Commands.Screen().Contains("tournament0/txtTournamentTitle: Cup"));
            lock (h.S.Server.Sync) t.start = h.S.Server.Now;                  // the matches begin; the two play one
            a.Send("qJoinUtourn", 77);
            b.Send("qJoinUtourn", 77);
            a.Recv("bPlay");
            a.Send("Net_PVP_Set_Data", (byte)1, "1,2,3,4,5,6,7,8,9,10");   // the master's note seed, then each one's record
            a.Send("Net_PVP_Set_Data", (byte)2, "SERIAL0|0|{\"seq\":" + a.Acc.seq + ",\"slot\":1,\"group\":0,\"master\":true}");
            b.Send("Net_PVP_Set_Data", (byte)3, "SERIAL0|0|{\"seq\":" + b.Acc.seq + ",\"slot\":2,\"group\":1,\"master\":false}");
            Commands.Tap("Canvas/MainTournament/TournamentUILobby/tournament0/btnEnter");
            const string U = "Canvas/MainTournament/TournamentUIReady/";
            // The page's first list offers Watch, and its row takes the page's callback.
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_TOURNAMENT && Commands.Screen().Contains(U + "grid/1/objNormalRect/txtAction: " + NetTable.GetUITxt("watch_room")));
            h.Settle();
            Commands.Tap(U + "grid/1/objNormalRect/btnAction");
            PVPStages stage = null;
            Run(() => (stage = UnityEngine.Object.FindObjectOfType<PVPStages>()) != null && stage.currentState >= MultiStageBase.MULTI_STATE.ALLOC, 40);
            Assert.True(stage.myPlayer.isObserver);
            Assert.Equal(new[] { a.Acc.seq, b.Acc.seq }, stage.inPlayers.Where(p => p.avatarController != null).Select(p => p.user_seq).OrderBy(s => s));
            stage.observer.btnObserverExit.onClick.Invoke();
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_TOURNAMENT);
            ViaMain(Page.MAIN_PAGE_LOBBY);
            h.BackToLobby();
        }
    }

    // The official family tournament's page: the family's row (first, with its points) shows its mark, a part per
    // mark type, and the row after it (mine, no family) is drawn too.
    [Fact]
    public void FamilyTournamentPageDrawsEveryRowAndTheFamilyMark()
    {
        using (UdpPeer other = h.Other())
        {
            lock (h.S.Server.Sync)
            {
                ((List<Family>)h.S.Server.Families).Add(new Family { seq = 900, name = "Steppers", mark = "000,000,001" });
                other.Acc.fam_seq = 900;
                h.S.Server.Gm.team = "f";
                h.S.Server.Gm.entries.AddRange(new[] { new TournEntry { seq = other.Acc.seq, score = 2 }, new TournEntry { seq = h.S.Me.seq } });
            }
            DynamicEnvironment.ToGamePageRegistType = UIHelper.RegistType.GM;
            Session.Ok(cb => NetManager.ReqTournamentEnter(1, e => cb((int)e)));
            ViaMain(Page.MAIN_PAGE_TOURNAMENT);
            const string grid = "Canvas/MainTournament/TournamentUIReady/grid/";
            Run(() => Commands.Find(grid + "0/objNormalRect/txtFamName") != null);
            h.Settle();
            Assert.True(Commands.Find(grid + "0/objNormalRect/markac") != null && Commands.Find(grid + "0/objNormalRect/markpt") == null);
            Assert.Equal(NetTable.GetUITxt("tournament_out_fam"), Commands.Find(grid + "1/txtBreak").GetComponent<UnityEngine.UI.Text>().text);
            Assert.True(Commands.Find(grid + "0/objNormalRect/btnDetail") != null && Commands.Find(grid + "1/objNormalRect/btnDetail") == null);
            Commands.Tap(grid + "0/objNormalRect/btnDetail");   // the family's pop-up shows the mark too
            Run(() => UnityEngine.Object.FindObjectOfType<PopFamInfo>()?.baseFam.imgMarks[(int)FamHelper.MarkType.ac].gameObject.activeSelf == true);
            PopupManager.Instance.ClosePopup();
            // A partner found: the match message holds the back key, and closing the pop-up during it gives the key back.
            UnityEngine.Object.FindObjectOfType<TournamentUIReady>().OnReciveMatchingResult((byte)TournamentUIReady.MatchingResult.CLEAR, other.Acc.seq);
            Run(() => !UISceneController.Instance.IsAllowMoveBack);
            Commands.Tap("PopupManager/PopTournamentMatching/btnClose");
            Run(() => Commands.Find("PopupManager/PopTournamentMatching") == null);
            Assert.True(UISceneController.Instance.IsAllowMoveBack);
            ViaMain(Page.MAIN_PAGE_LOBBY);
            h.BackToLobby();
        }
    }

    // Presses a lane's key while its note is over the lane's judge area, until the server has the match's end:
    // each press must judge PERFECT, count in the combo and add one note's score; all six notes of the song's
    // row are hit. Gives the player's score.
    int HitBeatupNotes(GameServer.Room r, Func<PVPStages> stage, Func<MusicStation, float> noteScore)
    {
        int hits = 0, score = 0;
        Run(() =>
        {
            lock (h.S.Server.Sync) if (r.Ends.ContainsKey(h.S.Me.seq)) return true;
            MusicStation m = stage()?.musicStation;
            if (m == null || !m.isPlaying || m.isFinish) return false;
            MusicStation_Prop_BeatupTouchTempo lanes = m.prop_BeatupTempo;
            float perfect = m.beatup_NoteBoard.trKey[0].sizeDelta.x * 0.045f;
            foreach (MusicStation_Beatup_Note note in m.beatup_NoteBoard.trParent.GetComponentsInChildren<MusicStation_Beatup_Note>())
            {
                int lane = note.key - 1;
                if (!lanes.eventTrigger[lane].enabled || Math.Abs(lanes.judge_area[lane].rectTransform.anchoredPosition.x - ((RectTransform)note.transform).anchoredPosition.x) >= perfect) continue;
                int before = stage().myPlayer.score.RawValue;
                Press(m.prop_BeatupTouchNoteKeys[lane].gameObject);
                Assert.Equal(MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT, lanes.latestJudge);
                Assert.Equal(++hits, m.comboPerfect);
                Assert.Equal((int)noteScore(m), stage().myPlayer.score.RawValue - before);
                score = stage().myPlayer.score.RawValue;
            }
            return false;
        }, 90);
        Assert.Equal(6, hits);
        return score;
    }

    // To a page of another scene the way the game goes there: through the main scene, whose UDP state
    // the next scene's controller leaves again (its PVP lobby handler is made anew for that scene).
    static void ViaMain(Page page)
    {
        NetUDPController.Instance.SetTransition(NET_UDP_CONTROLLER_TRANSITION.MAIN);
        Run(() => NetUDPController.Instance.currentState == NET_UDP_CONTROLLER_STATE.MAIN);
        UISceneController.Instance.ChangePage(page);
    }

    static void Press(GameObject target)
    {
        UnityEngine.EventSystems.ExecuteEvents.Execute(target, new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current), UnityEngine.EventSystems.ExecuteEvents.pointerDownHandler);
    }

    // The moving bead is over the judge light (the bar's own measure: light x + 8.2).
    static bool OnTheLight(MusicStation_Prop_TouchTempo tempo)
    {
        RectTransform[] parts = tempo.GetComponentsInChildren<RectTransform>(true);
        RectTransform light = parts.First(p => p.name.EndsWith("Judge_light_musicstation") && p.gameObject.activeSelf), bead = parts.First(p => p.name.StartsWith("Judge_beads_on_") && p.gameObject.activeSelf);
        return Math.Abs(light.anchoredPosition.x + 8.2f - bead.anchoredPosition.x) < 3f;
    }

    const string ObserverAction = "Canvas/MainPvp/PVPRoom/Status_UI/btnObserverAction";

    // The room's observer button: Watch moves a player to the observers (a lone player is refused with the code's
    // message), Play reserves a seat, which a player's leaving frees.
    [Fact]
    public void ObserverButtonWatchesThenPlaysOnTheSeatALeaverFrees()
    {
        using (UdpPeer other = h.Other())
        using (UdpPeer third = h.Other())
        {
            Create("Watch");
            GameServer.Room r = MyRoom();
            if (Commands.Find(ObserverAction) == null) Commands.Tap("Canvas/MainPvp/PVPRoom/Status_UI/btnObserver");   // the list and its button shown
            Run(() => Commands.Find(ObserverAction) != null);
            Commands.Tap(ObserverAction);
            Run(() => Alert() == NetTable.GetSystemTxt("ERROR_ALONE_USER"));
            Dismiss();

            JoinReady(other, r);
            third.Send("qJoinRoom", r.Seq, "");
            third.Recv("sJoinRoom");
            Commands.Tap(ObserverAction);
            Run(() => h.Room.Status_UI.GetObservers().Any(o => o.userSeq == h.S.Me.seq) && h.Room.Avatar_UI.GetPlayers().All(p => p.Seq != h.S.Me.seq));
            Assert.Equal(2, other.Recv("bMoveUser")[0]);
            lock (h.S.Server.Sync) Assert.Equal(new object[] { true, (byte)2 }, new object[] { r.Watchers.Any(p => p.Acc.seq == h.S.Me.seq), r.Master });

            // The new master locks the free seats: Play waits as number 1 until the third leaves, then seats Mina.
            foreach (byte slot in new byte[] { 1, 4, 5, 6 }) other.Send("qLockSlot", slot, (byte)1);
            Run(() => { lock (h.S.Server.Sync) return r.FreeSlot() == 0; });
            Commands.Tap(ObserverAction);
            Run(() => Commands.Screen().Contains("btnObserverAction: " + string.Format(NetTable.GetUITxt("watch_reservation"), 1)));
            third.Send("qLeave");
            Run(() => h.Room.Avatar_UI.GetPlayers().Any(p => p.Seq == h.S.Me.seq && p.Slot == 3) && !h.Room.Status_UI.GetObservers().Any());
            lock (h.S.Server.Sync) Assert.Empty(r.Watchers);
            h.BackToLobby();
        }
    }

    // Each label sits in the part the code shows and hides: a room closed to observers hides btnObserver with its
    // count (ActivateUI_Observer; beside it the last room's "Watching 1" stayed), and an item shop row with no cool
    // time objCoolTime with the free-draw time and its bar (UpdateCoolTimeObj; the Wedding ticket's row kept "Free in ...").
    [Fact]
    public void ObserverCountAndFreeDrawTimeHideWithTheirParts()
    {
        h.Lobby.SetUDPCommand(PVPUILobby.DO_COMMAND.SPWAN, UIHelper.PvpMode.MOTION, UIHelper.PvpCategory.ALL, "Closed", "", 1u, 1u, 0u, UIHelper.PvpRoomQuiteMode.OFF);
        Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM && h.InRoom(h.S.Me.seq));
        h.Settle();
        Assert.False(h.Room.Status_UI.txtObserverCnt.gameObject.activeInHierarchy);
        h.BackToLobby();
        ItemShopSlot row = UnityEngine.Object.Instantiate(Resources.Load<ItemShopSlot>("ItemShopSlot"));   // a row as the host lays it out
        row.OnUpdate(new ShopHelper.ItemShopParam("p0001", "", (int)ShopHelper.ItemType.ItemDay, UIHelper.Money.dn, 1000, 0, 0, 0), null, null);
        Assert.False(row.txtRemainTime.gameObject.activeInHierarchy || row.sliderTime.gameObject.activeInHierarchy);
        UnityEngine.Object.Destroy(row.gameObject);
    }

    // An observer who comes in while a match runs joins it with the room's Join in.
    [Fact]
    public void ObserverComingInDuringAMatchJoinsItWithJoinIn()
    {
        using (UdpPeer other = h.Other())
        {
            other.Send("qMakeRoom", (byte)UIHelper.PvpMode.MOTION, (byte)0, "Running", (byte)0, "", (byte)1, (byte)1, (byte)1, (byte)0, "RND_3", (byte)3);
            int seq = BitConverter.ToInt32(other.Recv("sJoinRoom"), 0);
            other.Send("qPlay", "1", "1");
            other.Send("Net_EnterPlayer", (byte)1, (byte)0);
            other.Send("Net_PVP_Set_Data", (byte)2, "SERIAL0|0|{\"seq\":" + other.Acc.seq + ",\"slot\":1,\"group\":0,\"master\":true}");
            other.Send("Net_PVP_Set_Data", (byte)1, "1,2,3,4,5,6,7,8,9,10");   // the master's note seed
            other.Send("Net_PVP_Set_Data", (byte)8, "SYNC{\"passedTime\":10,\"currentMadi\":6}");   // the master 10 s into song 1 (22 s)
            h.Lobby.SetUDPCommand(PVPUILobby.DO_COMMAND.JOIN_OBSERVER, seq, "");
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM && Commands.Screen().Contains("btnObserverAction: " + NetTable.GetUITxt("watch_participation"))
                && h.Room.Avatar_UI.GetPlayers().Any(p => p.Seq == other.Acc.seq && p.GetAvatar() != null));   // the player's avatar, which the stage dances
            Commands.Tap(ObserverAction);
            PVPStages stage = null;
            Run(() => (stage = UnityEngine.Object.FindObjectOfType<PVPStages>()) != null && stage.myPlayer != null && stage.myPlayer.isObserver, 40);

            // The observer's view joins the match where the master is: 12 s left (the timer's first read, before the sync, is the song's 22).
            UnityEngine.UI.Text left = stage.uiCtrl.txtRemainTime;
            Run(() => stage.musicStation != null && stage.musicStation.musicPlayer.isPlaying && left.text != "" && left.text != "00:22", 40);
            Assert.InRange(int.Parse(left.text.Substring(3)), 10, 12);
            stage.observer.btnObserverExit.onClick.Invoke();
            h.BackToLobby();

            // Coming in again, the players' avatars can't be fetched (a server error): the observer is told and leaves.
            h.Lobby.SetUDPCommand(PVPUILobby.DO_COMMAND.JOIN_OBSERVER, seq, "");
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM && Commands.Screen().Contains("btnObserverAction: " + NetTable.GetUITxt("watch_participation"))
                && h.Room.Avatar_UI.GetPlayers().Any(p => p.Seq == other.Acc.seq && p.GetAvatar() != null));
            Func<Call, Obj> others = h.S.Server.TcpCommands["get_others_info"];
            h.S.Server.TcpCommands["get_others_info"] = c => throw new Fail(Err.SERVER);
            float tapped = Time.realtimeSinceStartup;
            Commands.Tap(ObserverAction);
            Run(() => Alert() == NetTable.GetSystemTxt("ERROR_PVP_INGAME_NET_DISCONNECT"));
            Assert.True(Time.realtimeSinceStartup - tapped < BuildConfiguration.PVP_WAIT_TIME);   // at the reply, not when the stage gives up waiting
            h.S.Server.TcpCommands["get_others_info"] = others;
            Dismiss();
            h.BackToLobby();
        }
    }

    // A wedding's observer: the couple's loading notice is theirs alone, so the observer waits for both players'
    // records (ObserverMode.SET_PLAYER_INFO's slots), then syncs on song 3's ready display (madi 1, before the count-down).
    [Fact]
    public void ObserverOfAWeddingGetsBothPlayersRecordsThenTheStage()
    {
        using (UdpPeer groom = h.Other())
        using (UdpPeer bride = h.Other())
        {
            lock (h.S.Server.Sync) { bride.Acc.sex = "f"; bride.Acc.items["p0001"] = DateTime.MaxValue.Date; }   // a ticket of her own lets her in
            groom.Send("qMakeRoom", (byte)UIHelper.PvpMode.WEDDING, (byte)0, "Wedding", (byte)0, "", (byte)1, (byte)1, (byte)1, (byte)0, "RND_2", (byte)3);
            int seq = BitConverter.ToInt32(groom.Recv("sJoinRoom"), 0);
            bride.Send("qJoinRoom", seq, "");
            bride.Recv("sJoinRoom");
            bride.Send("qReady", (byte)2);
            h.Lobby.SetUDPCommand(PVPUILobby.DO_COMMAND.JOIN_OBSERVER, seq, "");
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM && h.Room.Avatar_UI.GetPlayers().Any(p => p.Seq == bride.Acc.seq && p.state == BaseRoom.UserState.READY && p.GetAvatar() != null));
            groom.Send("qPlay", "3", "1");
            groom.Send("Net_PVP_Set_Data", (byte)1, "1,2,3,4,5,6,7,8,9,10");   // the master's note seed
            groom.Send("Net_PVP_Set_Data", (byte)8, "SYNC{\"passedTime\":0,\"currentMadi\":1}");   // the master's sync on madi 1
            WeddingStage stage = null;
            Run(() => (stage = UnityEngine.Object.FindObjectOfType<WeddingStage>()) != null && stage.currentState == MultiStageBase.MULTI_STATE.WAIT, 40);
            groom.Send("Net_EnterPlayer", (byte)1, (byte)0);
            bride.Send("Net_EnterPlayer", (byte)1, (byte)0);
            int frames = 0;
            Run(() => ++frames > 30);
            groom.Send("Net_PVP_Set_Data", (byte)2, "SERIAL0|0|{\"seq\":" + groom.Acc.seq + ",\"slot\":1,\"group\":0,\"master\":true}");
            bride.Send("Net_PVP_Set_Data", (byte)3, "SERIAL0|0|{\"seq\":" + bride.Acc.seq + ",\"slot\":2,\"group\":1,\"master\":false}");
            Run(() => stage.currentState >= MultiStageBase.MULTI_STATE.ALLOC, 40);
            var records = (List<ObserverMode.SerialPLAYER>)typeof(ObserverMode).GetField("_reciveSerialPlayer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(stage.observer);
            Assert.Equal(new[] { groom.Acc.seq, bride.Acc.seq }, records.Select(x => x.seq).OrderBy(x => x != groom.Acc.seq));
            Run(() => stage.currentState == MultiStageBase.MULTI_STATE.BEGIN_MUSIC && !stage.observer.container.activeSelf, 40);   // past "Loading the players..."
            Assert.True(stage.myPlayer.isObserver && stage.inPlayers.All(p => p.avatarController != null));
            stage.observer.btnObserverExit.onClick.Invoke();
            h.BackToLobby();
        }
    }

    [Fact]
    public void ObserverWatchesTheMatchAndLeaves()
    {
        using (UdpPeer other = h.Other())
        {
            // A room that shuts out observers refuses with the code's message.
            other.Send("qMakeRoom", (byte)UIHelper.PvpMode.MOTION, (byte)0, "Closed", (byte)0, "", (byte)1, (byte)1, (byte)0, (byte)0, "RND_3", (byte)3);
            int seq = BitConverter.ToInt32(other.Recv("sJoinRoom"), 0);
            h.Lobby.SetUDPCommand(PVPUILobby.DO_COMMAND.JOIN_OBSERVER, seq, "");
            Run(() => Alert() == NetTable.GetSystemTxt("NOT_AVAILABLE_OBSERVER"));
            Dismiss();
            h.Lobby.SetUDPCommand(PVPUILobby.DO_COMMAND.JOIN_OBSERVER, 99999, "");   // a number no room holds
            Run(() => Alert() == NetTable.GetSystemTxt("UDP_PVP_SEARCHROOM_EMPTY"));
            Dismiss();

            // Open to all: Mina watches, on the room page, listed as its observer.
            other.Send("qMakeRoom", (byte)UIHelper.PvpMode.MOTION, (byte)0, "Open", (byte)0, "", (byte)1, (byte)1, (byte)1, (byte)0, "RND_3", (byte)3);
            seq = BitConverter.ToInt32(other.Recv("sJoinRoom"), 0);
            h.Lobby.SetUDPCommand(PVPUILobby.DO_COMMAND.JOIN_OBSERVER, seq, "");
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM && h.Room.Status_UI.GetObservers().Any(o => o.userSeq == h.S.Me.seq));
            byte[] entered = other.Recv("bEntWch");
            Assert.Equal("Mina", Encoding.UTF8.GetString(entered, 2, entered[1]));
            lock (h.S.Server.Sync) Assert.Equal(new[] { h.S.Me.seq }, h.S.Server.Rooms[seq].Watchers.Select(p => p.Acc.seq));
            h.Settle();

            // The master starts alone: Mina goes to the stage as its observer, then leaves it for the hall.
            other.Send("qPlay", "1", "1");
            other.Send("Net_EnterPlayer", (byte)1, (byte)0);   // the player's loading done before the observer's stage waits
            other.Send("Net_PVP_Set_Data", (byte)2, "SERIAL0|0|{\"seq\":" + other.Acc.seq + ",\"slot\":1,\"group\":0,\"master\":true}");   // the master's player info (ObserverMode.SET_PLAYER_INFO)
            Run(() => { var st = UnityEngine.Object.FindObjectOfType<PVPStages>(); return st != null && st.myPlayer != null && st.currentState >= MultiStageBase.MULTI_STATE.ALLOC; }, 40);
            PVPStages stage = UnityEngine.Object.FindObjectOfType<PVPStages>();
            Assert.True(stage.myPlayer.isObserver && BaseStageForm<NetStageForm>.EnterTo.isObserverMode);
            Assert.NotNull(typeof(IngameHelper).GetField("stageBackground", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(stage.ingameHelper));   // laid out in WAIT first
            stage.observer.btnObserverExit.onClick.Invoke();
            h.BackToLobby();
            lock (h.S.Server.Sync) Assert.Empty(h.S.Server.Rooms[seq].Watchers);
        }
    }

    [Fact]
    public void PlayAWeddingWithTheMastersTicketToItsClear()
    {
        using (UdpPeer other = h.Other())
        {
            h.Lobby.SetUDPCommand(PVPUILobby.DO_COMMAND.SPWAN, UIHelper.PvpMode.WEDDING, UIHelper.PvpCategory.ALL, "Wedding", "", 1u, 1u, 1u, UIHelper.PvpRoomQuiteMode.OFF);
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM && h.InRoom(h.S.Me.seq));
            h.Settle();
            GameServer.Room r = MyRoom();
            lock (h.S.Server.Sync) other.Acc.items["p0001"] = DateTime.MaxValue.Date;   // a ticket of its own lets it in
            JoinReady(other, r);

            // The room's song is the random 121-140 bpm band's (PVPRoom.BeginGameSync).
            // Without a wedding ticket the master can't begin: the code's own message.
            string song = PVPRoomHelper.GetConfigMusic(PVPRoomHelper.defaultBPM);
            h.Net.RequestGameBegin(song, "1");
            Run(() => Alert() == NetTable.GetUITxt("pvp_gameroom_weddingparty_not_tiket"));
            Dismiss();
            h.Room.OneGameStartSetting = false;
            // The ticket from the item shop (its itemStoreList row), for den.
            lock (h.S.Server.Sync) h.S.Me.money["dn"] = 1000;
            Session.Ok(cb => NetManager.CostumeItemPurchase("", "p0001", (int)PopItemBuy.PurchaseType.ItemInf, 0, 1000, -1, (e, list) => cb((int)e)));
            Assert.True(NetManager.IsableWedding);

            PlayWpLpToItsEnd(other, r, song);

            // Cleared: the ticket used; back in the lobby the bag no longer holds it.
            var stage = UnityEngine.Object.FindObjectOfType<WeddingStage>();
            Run(() => stage.currentState == MultiStageBase.MULTI_STATE.GAME_RESULT && DynamicEnvironment.IsClearWp);
            lock (h.S.Server.Sync) Assert.False(h.S.Me.items.ContainsKey("p0001"));
            Run(() => stage.uiCtrl.objResultSuccess.activeSelf);
            stage.uiCtrl.btnSuccessExit.onClick.Invoke();   // the photo's exit
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM && h.Net != null && h.Room != null);
            h.BackToLobby();
            Run(() => !NetManager.IsableWedding);
        }
    }

    // A wedding or love party begun by the master on its band's song ('Wedding Waltz', 3): both play it out, the other
    // reports the pair's result, and both get the clear.
    void PlayWpLpToItsEnd(UdpPeer other, GameServer.Room r, string song)
    {
        Assert.Empty(Thrown(() =>
        {
            h.Net.RequestGameBegin(song, "1");
            Assert.Equal(1, other.Recv("bPlay")[0]);
            lock (h.S.Server.Sync) Assert.Equal("3", r.Music);
            Run(() => { lock (h.S.Server.Sync) return r.Data.ContainsKey(1); });
            other.Send("Net_EnterPlayer", (byte)1, (byte)0);
            Run(() => { lock (h.S.Server.Sync) return r.Ends.ContainsKey(h.S.Me.seq); }, 90);
        }));
        other.Send("qResultWpLp", (byte)0, (byte)40, (byte)0, (byte)0, (byte)0, (byte)0, (byte)3, (byte)2, h.S.Me.seq, 0, other.Acc.seq, 9000);
        Assert.Equal(1, other.Recv("bResultWpLp")[0]);
    }

    // The love party's ticket p0002 is the item shop's too (its itemStoreList row); a clear uses it.
    [Fact]
    public void PlayALovePartyWithTheTicketFromTheItemShopToItsClear()
    {
        using (UdpPeer other = h.Other())
        {
            lock (h.S.Server.Sync) h.S.Me.money["dn"] = 1000;
            Session.Ok(cb => NetManager.CostumeItemPurchase("", "p0002", (int)PopItemBuy.PurchaseType.ItemInf, 0, 1000, -1, (e, list) => cb((int)e)));
            Assert.True(NetManager.IsableLoveParty);
            h.Lobby.SetUDPCommand(PVPUILobby.DO_COMMAND.SPWAN, UIHelper.PvpMode.LOVE_PARTY, UIHelper.PvpCategory.ALL, "Love party", "", 1u, 1u, 1u, UIHelper.PvpRoomQuiteMode.OFF);
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM && h.InRoom(h.S.Me.seq));
            h.Settle();
            GameServer.Room r = MyRoom();
            lock (h.S.Server.Sync) other.Acc.items["p0002"] = DateTime.MaxValue.Date;   // a ticket of its own lets it in
            JoinReady(other, r);

            PlayWpLpToItsEnd(other, r, PVPRoomHelper.GetConfigMusic(PVPRoomHelper.defaultBPM));

            var stage = UnityEngine.Object.FindObjectOfType<WeddingStage>();
            Run(() => stage.currentState == MultiStageBase.MULTI_STATE.GAME_RESULT && DynamicEnvironment.IsClearLp && stage.uiCtrl.objResultSuccess.activeSelf);
            lock (h.S.Server.Sync) Assert.False(h.S.Me.items.ContainsKey("p0002"));
            stage.uiCtrl.btnSuccessExit.onClick.Invoke();
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM && h.Net != null && h.Room != null);
            Run(() => Alert() == NetTable.GetUITxt("pvp_gameroom_loveparty_success"));
            Dismiss();
            h.BackToLobby();
            Run(() => !NetManager.IsableLoveParty);
        }
    }

    // Mina plays with energy on (the code's alert): the match spends her game's energy (RoomEnergy), and the
    // bar shows it back in the room; the other, without energy, keeps its own and wins no ranking points.
    [Fact]
    public void PlayAMatchWithEnergyOnSpendsItsEnergy()
    {
        using (UdpPeer other = h.Other())
        {
            Create("Energy");
            GameServer.Room r = MyRoom();
            Session.Ok(cb => NetManager.EnergyRefresh(e => cb((int)e)));   // the bar's energy, as the lobby reads it
            Commands.Tap("Canvas/MainPvp/PVPRoom/Status_UI/btnUseEn");
            Run(() => Alert() == NetTable.GetUITxt("ranking_gameroom_bp"));
            Dismiss();
            int energy, otherBp;
            lock (h.S.Server.Sync) { h.S.Server.RefillEnergy(h.S.Me); energy = h.S.Me.energy; other.Acc.energy = 5; other.Acc.rank_pt.TryGetValue("bp", out otherBp); }
            JoinReady(other, r);
            h.Net.RequestGameBegin("1", "1");
            Assert.Equal(1, other.Recv("bPlay")[0]);
            Run(() => { lock (h.S.Server.Sync) return r.Data.ContainsKey(1); });
            other.Send("Net_EnterPlayer", (byte)1, (byte)0);
            Run(() => { lock (h.S.Server.Sync) return r.Ends.ContainsKey(h.S.Me.seq); }, 60);
            other.Send("Net_PVP_PlayEnd", (short)0, (short)9, (short)0, (short)0, (short)0, (short)0, (short)0,
                (byte)2, h.S.Me.seq, 0, other.Acc.seq, 5000, (byte)0, (short)0);
            other.Recv("Net_PVP_PlayEnd");
            lock (h.S.Server.Sync) Assert.Equal(new[] { energy - GameServer.Server.RoomEnergy, 5, otherBp }, new[] { h.S.Me.energy, other.Acc.energy, other.Acc.rank_pt["bp"] });   // the winner without energy earns no bp

            Run(() => UnityEngine.Object.FindObjectOfType<PVPStages>().currentState == MultiStageBase.MULTI_STATE.GAME_RESULT);
            UnityEngine.Object.FindObjectOfType<PVPStage_Result>().OnExit();
            string bar = string.Format(NetTable.GetUITxt("myinfo_energy"), energy - GameServer.Server.RoomEnergy, h.S.Server.Options.MaxEnergy);
            Run(() => Commands.Find("Canvas/MainPvp/panelAsset/txtStamina")?.GetComponent<UnityEngine.UI.Text>().text == bar);
            Commands.Tap("Canvas/MainPvp/PVPRoom/Status_UI/btnUseEn");   // off again, for the tests after
            h.BackToLobby();
        }
    }

    [Fact]
    public void ReadyChatStartAndPlayTheMatchToItsResult()
    {
        using (UdpPeer other = h.Other())
        {
            Create("Start");
            GameServer.Room r = MyRoom();
            Assert.Equal(new byte[] { 0, 3 }, new[] { r.Phase, r.Bpm });   // the tempo byte is not the phase (0: the stage plays 22)
            other.Send("qJoinRoom", r.Seq, "");
            other.Recv("sJoinRoom");

            // The master can't start while the other isn't ready: the code's own message.
            h.Net.RequestGameBegin("music1", "stage1");
            Run(() => Alert() == NetTable.GetUITxt("pvproom_not_ready_all"));
            Dismiss();
            Assert.False(r.Playing);
            h.Room.OneGameStartSetting = false;

            // A line said in the hall reaches its channel's players outside rooms, not the room's members; the room's own line does.
            using (UdpPeer hall = h.Other())
            {
                lock (h.S.Server.Sync) { int ch = h.S.Server.LivePeers.First(p => p.Acc.seq == h.S.Me.seq).Channel; foreach (var p in h.S.Server.LivePeers) p.Channel = ch; }
                hall.Send("qChat", "", "in the hall");
                hall.Recv("bChat");
            }
            NetUDPController.Instance.chatHandler.Request_SendMsg(true, "hello");
            Assert.Contains("hello", Encoding.UTF8.GetString(other.Recv("bChat")));

            other.Send("qReady", (byte)2);
            Run(() => h.Room.Avatar_UI.GetPlayers().Any(p => p.Slot == 2 && p.state == BaseRoom.UserState.READY));
            h.Net.RequestGameBegin("1", "1");
            Assert.Equal(1, other.Recv("bPlay")[0]);
            Run(() => h.Room.RecvPlay && BaseStageForm<NetStageForm>.EnterTo != null);
            Assert.True(r.Playing);
            Assert.Equal("1", r.Music);

            // The stage: Mina (master) leaves the note seed in slot 1, both report in, the song
            // plays, each sends its end result; the server ranks them and pays the rank's row.
            Run(() => { lock (h.S.Server.Sync) return r.Data.ContainsKey(1); });
            other.Send("Net_EnterPlayer", (byte)1, (byte)0);
            Run(() => { var st = UnityEngine.Object.FindObjectOfType<PVPStages>(); return st != null && st.currentState >= MultiStageBase.MULTI_STATE.ALLOC; });
            // A line the other sends during the match shows as a bubble over its avatar (every avatar of the stage is asked its nickname).
            Run(() => UnityEngine.Object.FindObjectOfType<PVPStages>().currentState >= MultiStageBase.MULTI_STATE.BEGIN_MUSIC, 60);
            other.Send("qChat", "", "nice moves");
            Assert.Empty(Thrown(() => Run(() => UnityEngine.Object.FindObjectsOfType<Props_Speech_Bubble>().Any(b => b.txtSpeech.text == "nice moves" && b.avatarController.avatarBase.GetNickname() == other.Acc.nick))));
            int den = NetManager.monetary.dn;
            Run(() => { lock (h.S.Server.Sync) return r.Ends.ContainsKey(h.S.Me.seq); }, 60);
            other.Send("Net_PVP_PlayEnd", (short)0, (short)9, (short)0, (short)0, (short)0, (short)0, (short)0,
                (byte)2, h.S.Me.seq, 0, other.Acc.seq, 5000, (byte)0, (short)0);
            Assert.Equal(other.Acc.seq, BitConverter.ToInt64(other.Recv("Net_PVP_PlayEnd"), 37));   // first of the ranking
            Run(() => UnityEngine.Object.FindObjectOfType<PVPStages>().currentState == MultiStageBase.MULTI_STATE.GAME_RESULT);
            Run(() => NetManager.monetary.dn == den + 200);    // second place: pvpRewardList rank 2
            lock (h.S.Server.Sync)
            {
                Assert.Equal(den + 200, h.S.Me.money["dn"]);
                Assert.False(r.Playing);
            }

            // The result page's friend button: off on my row (rank1), live on the other's (rank0), whose tap asks the other.
            string rank = "PVPStages(Clone)/resultWindow/rank";
            Assert.False(Commands.Find(rank + "1/btnRequestFriend").GetComponent<UnityEngine.UI.Button>().interactable);
            Commands.Tap(rank + "0/btnRequestFriend");
            Assert.Equal(h.S.Me.seq, BitConverter.ToInt64(other.Recv("sReqFollow"), 0));

            // Back in the room after the match, the settings page opens and sends its settings.
            UnityEngine.Object.FindObjectOfType<PVPStage_Result>().OnExit();
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM && h.Net != null && h.Room != null);
            h.Settle();
            Commands.Tap("Canvas/MainPvp/PVPRoom/Status_UI/btnConfig");
            h.Settle();
            Commands.Tap("PopupManager/PopPvpRoomConfig/btnOK");
            h.Settle();
            Assert.Contains("Start", Encoding.UTF8.GetString(other.Recv("bConfigRoom")));
        }
    }

    // The club plays song 4, long enough for its phases (from the song's startMADI: partner pick 17-25, the dance from 26).
    [Fact]
    public void PlayAClubMatchOfFourThroughItsPartnerPickAndDanceToItsRankedResult()
    {
        using (UdpPeer joe = h.Other())
        using (UdpPeer ann = h.Other())
        using (UdpPeer bob = h.Other())
        {
            lock (h.S.Server.Sync) ann.Acc.sex = "f";
            h.Lobby.SetUDPCommand(PVPUILobby.DO_COMMAND.SPWAN, UIHelper.PvpMode.CLUB, UIHelper.PvpCategory.ALL, "Club", "", 1u, 1u, 1u, UIHelper.PvpRoomQuiteMode.OFF);
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM && h.InRoom(h.S.Me.seq));
            h.Settle();
            GameServer.Room r = MyRoom();
            var others = new[] { joe, ann, bob };
            foreach (UdpPeer o in others) { o.Send("qJoinRoom", r.Seq, ""); o.Recv("sJoinRoom"); o.Send("qReady", (byte)2); }
            Run(() => h.Room.Avatar_UI.GetPlayers().Count(p => p.state == BaseRoom.UserState.READY && p.GetAvatar() != null) == 3);
            h.Net.RequestGameBegin("4", "1");
            foreach (UdpPeer o in others) Assert.Equal(1, o.Recv("bPlay")[0]);
            Run(() => { lock (h.S.Server.Sync) return r.Data.ContainsKey(1); });
            foreach (UdpPeer o in others) o.Send("Net_EnterPlayer", (byte)1, (byte)0);

            // The others vote; Mina votes with the touch over Bob (each vote touch is named by its player).
            joe.Send("qVote", h.S.Me.seq); ann.Send("qVote", bob.Acc.seq); bob.Send("qVote", ann.Acc.seq);
            Run(() => Commands.Find("ClubStage(Clone)/root/vote" + bob.Acc.nick) != null, 30);
            Commands.Tap("ClubStage(Clone)/root/vote" + bob.Acc.nick);
            Run(() => { lock (h.S.Server.Sync) return r.Votes.ContainsKey(h.S.Me.seq) && r.Votes[h.S.Me.seq] == bob.Acc.seq; });

            // The partner pick, a round per lady: in Mina's, Joe dashes to her and she takes him with the touch over him;
            // Ann takes Bob in the other.
            var stage = UnityEngine.Object.FindObjectOfType<ClubStage>();
            int danced = 0, den = NetManager.monetary.dn;
            Assert.Empty(Thrown(() =>   // nor the PR time's finish (its hand tails) throws
            {
                Run(() => stage.currentState == CLUB_STATE.PARTHNER_SELECT && stage.nowLadySeq == h.S.Me.seq, 60);
                joe.Send("Net_CLUB_DASH_LADY", stage.GetNowParthnerIdx, joe.Acc.seq, h.S.Me.seq);
                ann.Send("qPartner", (byte)(3 - stage.GetNowParthnerIdx), bob.Acc.seq);
                Run(() => Commands.Find("ClubStage(Clone)/root/votePrefab(Clone)") != null);
                Commands.Tap("ClubStage(Clone)/root/votePrefab(Clone)");
                Run(() => { lock (h.S.Server.Sync) return r.Partners.ContainsKey(h.S.Me.seq) && r.Partners[h.S.Me.seq][1] == joe.Acc.seq; });

                // The dance: Mina plays each pattern and the beat bar on the light; a score counts from the dance on.
                Run(() =>
                {
                    lock (h.S.Server.Sync) if (r.Ends.ContainsKey(h.S.Me.seq)) return true;
                    MusicStation m = stage.musicStation;
                    MusicStation_Prop_NoteBoard board = m.standard_NoteBoard;
                    if (stage.currentState != CLUB_STATE.DANCE || !board.gameObject.activeSelf || m.isFinish) return false;
                    if (board.totalNoteCount > 0 && !board.isComplete)
                        for (int i = 0; i < board.totalNoteCount; i++) Press(m.prop_TouchNoteKeys.First(k => k.inputKeyNum == board.noteProps[i].key).gameObject);
                    if (danced != m.currentCHABO && board.isComplete && m.prop_TouchTempo.eventTrigger.enabled && m.prop_TouchTempo.IsTouchActivate() && OnTheLight(m.prop_TouchTempo))
                    {
                        danced = m.currentCHABO;
                        Press(m.prop_TouchTempo.gameObject);
                    }
                    return false;
                }, 60);
            }));
            int score;
            lock (h.S.Server.Sync) score = r.Ends[h.S.Me.seq].Scores[h.S.Me.seq];
            Assert.True(danced > 12 && score > 0 && score == stage.myPlayer.score.RawValue);
            joe.Send("Net_PVP_PlayEnd", (short)0, (short)30, (short)0, (short)0, (short)0, (short)0, (short)0, (byte)1, joe.Acc.seq, score + 1, (byte)0, (short)0);
            ann.Send("Net_PVP_PlayEnd", (short)0, (short)30, (short)0, (short)0, (short)0, (short)0, (short)0, (byte)1, ann.Acc.seq, score - 1, (byte)0, (short)0);
            bob.Send("Net_PVP_PlayEnd", (short)0, (short)30, (short)0, (short)0, (short)0, (short)0, (short)0, (byte)1, bob.Acc.seq, 0, (byte)0, (short)0);

            // Second of the four by the scores played: pvpRewardList rank 2, shown and kept.
            Run(() => stage.currentState == CLUB_STATE.GAME_RESULT && NetManager.monetary.dn == den + 200);
            Assert.Contains("resultWindow/rank1/resultScore: " + score.ToString("N0"), Commands.Screen());
            lock (h.S.Server.Sync) Assert.Equal(den + 200, h.S.Me.money["dn"]);
            UnityEngine.Object.FindObjectOfType<PVPStage_Result>().OnExit();
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM && h.Net != null && h.Room != null);
            h.BackToLobby();
        }
    }

    [Fact]
    public void PlayACoupleBattlePartyAgainstTheCrewsBossToItsRewardAndBackToTheRoom()
    {
        using (UdpPeer other = h.Other())
        {
            lock (h.S.Server.Sync) h.S.Me.couple_seq = other.Acc.seq;     // the partner joins
            h.Lobby.SetUDPCommand(PVPUILobby.DO_COMMAND.SPWAN, UIHelper.PvpMode.COUPLE_BATTLE_PARTY, UIHelper.PvpCategory.ALL, "Party", "", 1u, 1u, 1u, UIHelper.PvpRoomQuiteMode.OFF);
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM && h.InRoom(h.S.Me.seq));
            h.Settle();
            GameServer.Room r = MyRoom();
            Assert.Equal(new[] { 1, 1 }, new int[] { r.CrewGroup, r.Crew });    // the first crew of battlePartyCoupleList
            JoinReady(other, r);
            h.Net.RequestGameBegin("1", "1");
            Assert.Equal(1, other.Recv("bPlay")[0]);

            // The party stage: the boss of the room's crew joins the two; the song plays to its end.
            Run(() => { lock (h.S.Server.Sync) return r.Data.ContainsKey(1); });
            other.Send("Net_EnterPlayer", (byte)1, (byte)0);
            Run(() => { var st = UnityEngine.Object.FindObjectOfType<BattlePartyStage>(); return st != null && st.bossNPC != null; });
            int den = NetManager.monetary.dn;
            // The song plays to its end; the ace turns (drawn a madi before ACE_BATTLE) throw nothing.
            Assert.Empty(Thrown(() => Run(() => { lock (h.S.Server.Sync) return r.Ends.ContainsKey(h.S.Me.seq); }, 90)));
            other.Send("Net_PVP_PlayEndBt", (byte)0, (byte)40, (byte)0, (byte)0, (byte)0, (byte)0, (byte)2,
                h.S.Me.seq, 0, other.Acc.seq, 900000, 1000, 900000, (short)0, (short)0, (short)0);
            other.Recv("Net_PVP_PlayEnd");

            // Won: the crew's base_reward 80 times 7 for a first clear (a third without energy), shown and kept.
            var stage = UnityEngine.Object.FindObjectOfType<BattlePartyStage>();
            // The song is played on the battle party chart (its levels for mode level 2), not the plain one.
            Assert.Equal(new[] { 5, 5, 6, 6 }, stage.musicStation.keynoteParams.Select(k => k.level));
            int won = BaseStageForm<NetStageForm>.EnterTo.rankPT == 1 ? 560 : 560 / 3;
            Run(() => stage.currentState == MultiStageBase.MULTI_STATE.GAME_RESULT && NetManager.monetary.dn == den + won);
            Run(() => stage.uiCtrl.resultMent.text == NetTable.GetUITxt("battleparty_ingame_result_win"));
            lock (h.S.Server.Sync)
            {
                Assert.Equal(den + won, h.S.Me.money["dn"]);
                Assert.Equal(1, h.S.Me.bt_clears["11_1_1"]);
            }
            UnityEngine.Object.FindObjectOfType<PVPStage_Result>().OnExit();
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM && h.Net != null && h.Room != null);
            h.BackToLobby();
            lock (h.S.Server.Sync) h.S.Me.couple_seq = 0;
        }
    }
}

