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
public class RoomTests
{
    sealed class Hall : IDisposable
    {
        public readonly Session S;
        public readonly Peer2 Other;

        public Hall(string nick)
        {
            S = new Session(nick);
            DynamicEnvironment.NowGameServer.play = S.Server.UdpPort.ToString();
            Scenes.RegisterAll();
            if (UISceneController.Instance == null)
            {
                // 00.Splash's persistent roots, without the splash itself.
                typeof(Scenes).GetMethod("Splash", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                UnityEngine.Object.DestroyImmediate(GameObject.Find("Splash"));
            }
            UISceneController.Instance.IsCompleteNet = true;
            NetUDPController.Instance.chatHandler = null;
            NetUDPController.Instance.SetTransition(NET_UDP_CONTROLLER_TRANSITION.MAIN);
            Run(() => NetUDPController.Instance.isMainEnabled && S.Server.ConnectedCount() > 0);
            UISceneController.Instance.ChangePage(Page.MAIN_PAGE_LOBBY, false);
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_LOBBY && Net != null && Net.Handler != null);
            Settle();
            Other = new Peer2(S.Server, "Other");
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
            Other.Dispose();
            NetUDPController.Instance.SetTransition(NET_UDP_CONTROLLER_TRANSITION.WAIT);
            Run(() => NetUDPController.Instance.isChangeComplete);
            S.Dispose();
        }
    }

    /// <summary>A second signed-in character on a bare UDP socket: sends commands, keeps what comes back.</summary>
    sealed class Peer2 : IDisposable
    {
        readonly UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        readonly IPEndPoint server;
        public readonly Account Acc;
        public readonly List<string> Got = new List<string>();

        public Peer2(Server s, string nick)
        {
            Acc = new Account { seq = 5000, nick = nick, sex = "m", ka = "ka-" + nick };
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

    static void Run(Func<bool> until)
    {
        var clock = Stopwatch.StartNew();
        while (!until())
        {
            if (clock.Elapsed > TimeSpan.FromSeconds(20)) throw new TimeoutException("stalled; screen:\n" + Commands.Screen());
            EngineHost.Step(1f / 60f);
            System.Threading.Thread.Sleep(5);
        }
    }

    static string Alert() { var t = Commands.Find("UISceneController/compAlert/textContents"); return t == null ? null : t.GetComponent<UnityEngine.UI.Text>().text; }

    [Fact]
    public void CreateARoomThenTheOtherFindsAndJoinsIt()
    {
        using (var h = new Hall("Mina"))
        {
            // Create: the room page opens with Mina as master in slot 1.
            h.Lobby.SetUDPCommand(PVPUILobby.DO_COMMAND.SPWAN, new object[] { UIHelper.PvpMode.MOTION, UIHelper.PvpCategory.ALL, "Dance!", "", 0u, 0u, 1u, UIHelper.PvpRoomQuiteMode.OFF });
            Run(() => UISceneController.Instance.CurPage == Page.MAIN_PAGE_GAMEROOM && h.ServerRoom != null);
            GameServer.Room r = h.ServerRoom;
            Assert.Equal("Dance!", r.Title);
            Assert.Equal(h.S.Me.seq, r.Slots[0].Acc.seq);
            Assert.Equal(9, r.State[0]);

            // The other lists rooms of the mode and joins; Mina's room page sees the entry.
            h.Other.Send("qRoomIdList", (byte)1, (byte)UIHelper.PvpMode.MOTION, (byte)0, (byte)2, (byte)0);
            byte[] list = h.Other.Recv("sRoomIdList");
            Assert.Equal(1, list[0]);
            Assert.Equal(r.Seq, BitConverter.ToInt32(list, 1));
            h.Other.Send("qJoinRoom", r.Seq, "");
            Assert.Equal(0, h.Other.Recv("sJoinRoom")[4]);
            Run(() => { lock (h.S.Server.Sync) return r.Slots[1] != null; });
        }
    }
}
