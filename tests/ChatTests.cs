using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using GameLib;
using GameServer;
using UnityEngine;
using Xunit;

// Lobby chat over UDP (jobs_main L14): the server relays what one client's ChatNetHandler sends to the
// other client's ChatNetHandler, which hands it to its ChatUINetController.
public class ChatTests
{
    sealed class Client : IDisposable
    {
        public ChatNetHandler Net;
        public ChatUINetController Ui;
        public List<string> Whispers { get { return Ui.GetWhisperLog; } }
        public int Queued { get { return ((Queue<ChatUINetController.ChatParam>)typeof(ChatUINetController)
            .GetField("messageQeue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Ui)).Count; } }

        public void Dispose()
        {
            Net.netUdpClient.Release();
            UnityEngine.Object.DestroyImmediate(Net.gameObject);
            UnityEngine.Object.DestroyImmediate(Ui.gameObject);
        }
    }

    // A chat client of the signed-in character, switched to `acc` when given (as UpdateMyServerInfos does);
    // its controller is connected and kept inactive, so the messages it takes stay queued.
    static Client Connect(Account acc = null)
    {
        var net = new GameObject("chat").AddComponent<ChatNetHandler>();
        UnityEngine.Object.DestroyImmediate(net.chat.gameObject);   // the blank one the engine stand-in put there
        net.Initialize();
        if (acc != null) net.UpdateMyServerInfos(acc.seq, acc.ka);
        var inactive = new GameObject("chatUi");
        inactive.SetActive(false);
        var ui = inactive.AddComponent<ChatUINetController>();
        ui.currentState = ChatState.CONNECT_MAIN;
        net.chat = ui;
        return new Client { Net = net, Ui = ui };
    }

    static void Until(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            if (clock.Elapsed > TimeSpan.FromSeconds(15)) throw new TimeoutException("no relay");
            EngineHost.Step(1 / 60f);
            System.Threading.Thread.Sleep(5);
        }
    }

    static Session Start(out Client mina, out Client bob)
    {
        // A lobby another test left behind still keeps its chat link alive; it is cut so that it
        // cannot pass for a character of this server.
        foreach (ChatNetHandler old in UnityEngine.Object.FindObjectsOfType<ChatNetHandler>())
        {
            old.isKeepAliveEnabled = false;
            old.netUdpClient.Release();
        }
        var s = new Session("Mina");
        DynamicEnvironment.NowGameServer.play = s.Server.UdpPort.ToString();
        Account me = s.Me;
        s.SignUp("Bob");
        bob = Connect();
        mina = Connect(me);
        Until(() => { lock (s.Server.Sync) return s.Server.LivePeers.Count() == 2; });
        return s;
    }

    [Fact]
    public void ChannelChatReachesEveryoneInTheChannel()
    {
        Client mina, bob;
        System.Net.Sockets.Socket socket;
        using (var s = Start(out mina, out bob))
        using (mina)
        using (bob)
        {
            // Both sit in channel 3 (entering one answers to the lobby's chat window, which is not here).
            lock (s.Server.Sync) foreach (Peer p in s.Server.LivePeers) p.Channel = 3;
            mina.Net.Request_SendMsg(true, "hi all");
            mina.Net.Request_SendPvpMsg("", "wave");
            Until(() => bob.Queued == 2 && mina.Queued == 2);
            using (Client idle = Connect())   // released before it sent anything
                socket = (System.Net.Sockets.Socket)typeof(NetUDPClient).GetField("udpSocket", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(idle.Net.netUdpClient);
            Assert.Throws<ObjectDisposedException>(() => socket.Available);   // Release closed its socket
        }
    }

    [Fact]
    public void FamilyChatReachesTheFamilyOnly()
    {
        Client mina, bob;
        using (var s = Start(out mina, out bob))
        using (mina)
        using (bob)
        {
            FamilyTests.Found(s, s.Server.FindByNick("Bob"), "Stars", "n");   // the signed-in client is Bob's
            bob.Net.Request_SendFamMsg(true, "hi family");
            Until(() => Global(bob) == 1);
            Assert.Equal(0, Global(mina));
        }
    }

    // The emoticon pop-up's pick (ChatEmoticon → ChatRefer.SendChatToServer) by an owner of the motion m0014 goes
    // out as the emoticon's key alone, as does a plain line (a motion joins only a line holding its word), and the
    // log shows the emoticon as its row's code.
    [Fact]
    public void EmoticonLineShowsTheEmoticonAndCarriesNoMotion()
    {
        Client mina, bob;
        using (var s = Start(out mina, out bob))
        using (mina)
        using (bob)
        using (Tables.Load())
        {
            lock (s.Server.Sync) { foreach (Peer p in s.Server.LivePeers) p.Channel = 3; s.Server.FindByNick("Bob").money["rb"] = 100; }   // the signed-in client is Bob's
            Assert.Equal(0, ShopTests.Buy("e0001", UIHelper.Period.i, 60, 0));
            Assert.Equal(0, ShopTests.Buy("m0014", UIHelper.Period.w, 20, 0));
            var chat = new GameObject("ChatRefer").AddComponent<ChatRefer>();
            typeof(ChatRefer).GetField("netController", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(chat, bob.Ui);
            typeof(ChatUINetController).GetField("netHandler", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(bob.Ui, bob.Net);
            EngineHost.Step(1 / 60f);   // its start lists the motions by their words
            chat.SendChatToServer(false, "emoticon_01");
            chat.SendChatToServer(true, "hello");
            Until(() => mina.Queued == 2);
            var lines = (Queue<ChatUINetController.ChatParam>)typeof(ChatUINetController).GetField("messageQeue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mina.Ui);
            Assert.Equal(new[] { "emoticon_01", "hello" }, lines.Select(l => l.showTxt));
            chat.ReceiveChatFromServer(true, "Bob", "emoticon_01", 0);
            Assert.Equal(NetTable.GetEmoticonList()[0].uvcode, chat.GetLogList().Last().message);
            UnityEngine.Object.DestroyImmediate(chat.gameObject);
        }
    }

    // A line typed in the chat window (ChatOrigin) goes out through FilterHelper.ReplaceBanword: each emoji, of one
    // character or of two, becomes a heart per character, and the blanks go back where they were.
    [Fact]
    public void TypedLineMasksEachEmojiAndKeepsItsBlanks()
    {
        Assert.Equal("Hi ♥♥♥.", FilterHelper.ReplaceBanword("Hi ❤😀."));
    }

    static int Global(Client c)
    {
        return ((Queue<ChatUINetController.ChatParam>)typeof(ChatUINetController)
            .GetField("globalMessageQeue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c.Ui)).Count;
    }

    [Fact]
    public void WhisperAndItsResult()
    {
        Client mina, bob;
        using (var s = Start(out mina, out bob))
        using (mina)
        using (bob)
        {
            mina.Net.Request_SendWhisperMsg("Bob", true, "psst");
            Until(() => bob.Whispers.Contains("Mina") && mina.Whispers.Contains("Bob"));
            // To a nickname nobody has, only the sender hears back.
            mina.Net.Request_SendWhisperMsg("Nobody", true, "psst");
            Until(() => mina.Whispers.Contains("Nobody"));
            Assert.Equal(new[] { "Mina" }, bob.Whispers);
        }
    }

    sealed class InviteLog : MonoBehaviour { public int Got; public void sInvite(NetMessage m) { Got++; } }

    // Mina's receive options: a whisper, a note and a room invite from Bob get through with "a", with "f" from a
    // friend only, with "x" never; Bob hears the whisper result and the note's error code.
    [Fact]
    public void ReceiveOptionsTurnAwayWhispersNotesAndInvites()
    {
        Client mina, bob;
        using (var s = Start(out mina, out bob))
        using (mina)
        using (bob)
        {
            Account me = s.Me, other;
            lock (s.Server.Sync) other = s.Server.Accounts.Single(a => a.nick == "Bob");
            var invites = mina.Net.gameObject.AddComponent<InviteLog>();
            mina.Net.Call("qInvitedOn", new object[0], new[] { mina.Net.server });
            bob.Net.Call("qMakeRoom", new object[] { (byte)0, (byte)0, "Hi", (byte)0, "", (byte)0, (byte)0, (byte)0, (byte)0, "1", (byte)0 }, new[] { bob.Net.server });
            Until(() => { lock (s.Server.Sync) return s.Server.Rooms.Count == 1; });
            int results = 0, delivered = 0;
            foreach (bool friends in new[] { false, true })
                foreach (string v in new[] { "a", "f", "x" })
                {
                    lock (s.Server.Sync)
                    {
                        me.config = new Dictionary<string, string> { ["whisp"] = v, ["note"] = v, ["invite"] = v };
                        if (friends) { me.follows.Add(other.seq); other.follows.Add(me.seq); }
                    }
                    bool through = v == "a" || v == "f" && friends;
                    if (through) delivered++;
                    bob.Net.Call("qInvite", new object[] { me.seq, (byte)1 }, new[] { bob.Net.server });
                    bob.Net.Request_SendWhisperMsg("Mina", true, v + friends);
                    Until(() => Global(bob) == results + 1 && invites.Got == delivered);
                    results++;
                    var last = ((Queue<ChatUINetController.ChatParam>)typeof(ChatUINetController)
                        .GetField("globalMessageQeue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bob.Ui)).Last();
                    Assert.Equal(through ? ChatNetHandler.WhisperResult.CLEAR : v == "x" ? ChatNetHandler.WhisperResult.DENY_WHISPER
                        : ChatNetHandler.WhisperResult.FRIEND_ONLY, last.param[0]);
                    Assert.Equal(through ? 0 : v == "x" ? Server.LETTERBOX_BLOCK_MSG : Server.LETTERBOX_BLOCK_RECVONLYFRIEND,
                        Session.Call(cb => NetManager.SendMail("Mina", "note " + v, "", (e, r) => cb((int)e))));
                    Assert.Equal(delivered, invites.Got);
                    lock (s.Server.Sync) Assert.Equal(delivered, me.notes_in.Count);
                }
        }
    }

    sealed class FollowLog : MonoBehaviour
    {
        public List<string> Got = new List<string>();
        public void sReqFollow(NetMessage m) { Got.Add("sReqFollow"); }
        public void bFriend(NetMessage m) { Got.Add("bFriend"); }
    }

    // A friend request over the chat server (a room seat's btnUserAddN): recorded as set_friend_follow records it,
    // told to the other, and once asked back both hear they are friends; asking a friend again is refused.
    [Fact]
    public void FriendRequestOverChatBecomesMutual()
    {
        Client mina, bob;
        using (var s = Start(out mina, out bob))
        using (mina)
        using (bob)
        {
            Account me = s.Me, other;
            lock (s.Server.Sync) other = s.Server.FindByNick("Bob");
            FollowLog minaLog = mina.Net.gameObject.AddComponent<FollowLog>(), bobLog = bob.Net.gameObject.AddComponent<FollowLog>();
            var results = new List<ChatNetHandler.PeerResult>();
            mina.Ui.SetListenner((seq, r) => results.Add(r));
            mina.Net.Request_PeerRegister(other.seq);
            Until(() => results.Count == 1 && bobLog.Got.Contains("sReqFollow"));
            lock (s.Server.Sync) Assert.Equal(new List<long> { other.seq }, me.follows);
            bob.Net.Request_PeerRegister(me.seq);
            Until(() => minaLog.Got.Contains("bFriend") && bobLog.Got.Contains("bFriend"));
            mina.Net.Request_PeerRegister(other.seq);
            Until(() => results.Count == 2);
            Assert.Equal(new List<ChatNetHandler.PeerResult> { ChatNetHandler.PeerResult.CLEAR, ChatNetHandler.PeerResult.ALREADY_PEER }, results);
            lock (s.Server.Sync) Assert.Equal(new List<long> { me.seq }, other.follows);
        }
    }

    // Couple chat (tabCOUPLE): the partner hears the line and the sender gets it back as sent; with the partner off
    // (signed in elsewhere since) the sender gets NOT_ON, and nothing reaches the partner.
    [Fact]
    public void CoupleChatReachesThePartnerOrSaysItIsOff()
    {
        Client mina, bob;
        using (var s = Start(out mina, out bob))
        using (mina)
        using (bob)
        {
            Account me = s.Me, other;
            lock (s.Server.Sync) { other = s.Server.FindByNick("Bob"); me.couple_seq = other.seq; other.couple_seq = me.seq; }
            mina.Net.Request_CoupleSendMsg(true, "hi dear");
            Until(() => Global(mina) == 1 && Global(bob) == 1);
            var queue = (Queue<ChatUINetController.ChatParam>)typeof(ChatUINetController).GetField("globalMessageQeue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mina.Ui);
            Assert.Equal(ChatNetHandler.CoupleSendResult.CLEAR, queue.Last().param[0]);
            Assert.Equal("Mina", queue.Last().nick);
            lock (s.Server.Sync) other.ka = "signed in elsewhere";
            mina.Net.Request_CoupleSendMsg(true, "are you there");
            Until(() => Global(mina) == 2);
            Assert.Equal(ChatNetHandler.CoupleSendResult.NOT_ON, queue.Last().param[0]);
            Assert.Equal(1, Global(bob));
        }
    }

    [Fact]
    public void SignboardPostIsPaidShownToAllAndReportedOnce()
    {
        Client mina, bob;
        using (var s = Start(out mina, out bob))
        using (mina)
        using (bob)
        {
            // The signed-in client is Bob's: his post costs its rubies and reaches every client at once.
            Account me;
            lock (s.Server.Sync) { me = s.Server.FindByNick("Bob"); me.money["rb"] = Server.SignboardPrice; me.lvl = 10; }
            Session.Ok(cb => NetManager.BoardRegister("Dance tonight", 1, null, (e, order) => cb((int)e)));
            Until(() => Global(mina) == 1 && Global(bob) == 1);
            Assert.Equal(Server.BCBOARD_CASH_SHORTAGE, Session.Call(cb => NetManager.BoardRegister("Again", 1, null, (e, order) => cb((int)e))));
            List<NetData.GlobalBoardObj> hist = null;
            Session.Ok(cb => NetManager.BoardHistoryRefresh((e, l) => { hist = l; cb((int)e); }));
            Assert.Equal("Dance tonight", hist.Single().message);
            Session.Ok(cb => NetManager.BoardReport(hist[0].sb_seq, 1, e => cb((int)e)));
            Assert.Equal(Server.BILLBOARD_REPORT_AGAIN, Session.Call(cb => NetManager.BoardReport(hist[0].sb_seq, 1, e => cb((int)e))));
        }
    }
}
