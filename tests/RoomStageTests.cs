using System.Collections.Generic;
using System.Linq;
using System.Net;
using GameLib;
using GameServer;
using Xunit;

// The stage relay of a dancing-hall room (PVPCombineStage) through the client's own stage net
// handler (PVPStages_NetHandler): each player is a handler on its own socket; what comes back is
// read with the client's readers (MultiStage_NetHandler.MultiStageResult).
public class RoomStageTests
{
    /// <summary>Keeps what the stage messages carry; it sits before the handler on the object, so it reads first.</summary>
    public class Seen : UnityEngine.MonoBehaviour
    {
        public readonly List<string> Got = new List<string>();
        public MultiStage_NetHandler.MultiStageResult Result;
        public void Net_PVP_Get_Data(NetMessage m) { Got.Add("data " + m.String); }
        public void Net_EnterPlayer(NetMessage m)
        {
            int n = m.UInt8;
            var states = new List<string>();
            for (int i = 0; i < n; i++) { long seq = m.Int64; m.String.ToString(); m.Int32.ToString(); states.Add(seq + ":" + m.UInt8); }
            Got.Add("enter " + string.Join(",", states) + " complete " + m.UInt8);
        }
        public void Net_PVPSTAGES_PlayScore(NetMessage m) { Got.Add("score " + m.sender + " " + m.Int32); }
        public void Net_PVP_PlayEnd(NetMessage m) { Result = new MultiStage_NetHandler.MultiStageResult(m); Got.Add("end"); }
    }

    static PVPStages_NetHandler Player(Session s, Account a)
    {
        var go = new UnityEngine.GameObject("player-" + a.nick);
        go.AddComponent<Seen>();
        var h = go.AddComponent<PVPStages_NetHandler>();
        h.netUdpClient = new NetUDPClient().Init(h);
        h.server = new NetUser(0, new IPEndPoint(IPAddress.Loopback, s.Server.UdpPort), true);
        h.owner = new NetUser(a.seq, new IPEndPoint(IPAddress.Loopback, h.netUdpClient.localIPEndPoint.Port), false);
        h.Call("keepalive", new object[] { a.ka }, new[] { h.server });
        Until(() => Peer(s, a) != null);
        return h;
    }

    static Peer Peer(Session s, Account a) { lock (s.Server.Sync) return s.Server.LivePeers.FirstOrDefault(p => p.Acc == a); }

    static void Until(System.Func<bool> done)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(clock.Elapsed.TotalSeconds < 10, "no udp answer");
            UnityEngine.EngineHost.Step(1 / 60f);
            System.Threading.Thread.Sleep(5);
        }
    }

    [Fact]
    public void TwoPlayersLoadRelayTheirScoresAndAreRankedAndPaidAtTheEnd()
    {
        using (var s = new Session("Mina"))
        {
            Account b = s.SignUp("Joe", "m");
            PVPStages_NetHandler ha = Player(s, s.Me), hb = Player(s, b);
            Seen sa = ha.GetComponent<Seen>(), sb = hb.GetComponent<Seen>();
            Room r;
            int denA, denB;
            lock (s.Server.Sync)
            {
                denA = s.Server.Money(s.Me, "dn"); denB = s.Server.Money(b, "dn");
                r = new Room { Seq = 77, Mode = 1, Music = "1", Playing = true, Prevent = true };
                s.Server.Rooms[r.Seq] = r;
                r.Slots[0] = Peer(s, s.Me); r.State[0] = 9;
                r.Slots[1] = Peer(s, b); r.State[1] = 2;
            }

            // The master's note seed in slot 1; the other reads it (an unset slot answers empty).
            ha.SetData(1, "12,7,88");
            hb.GetData(1);
            Until(() => sb.Got.Contains("data 12,7,88"));
            hb.GetData(5);
            Until(() => sb.Got.Contains("data "));

            // Loading: complete once both have reported.
            ha.EnterPlayer((int)NET_PLAYER_STATE.ENTER, 0);
            Until(() => sb.Got.Contains("enter " + s.Me.seq + ":1," + b.seq + ":0 complete 0"));
            hb.EnterPlayer((int)NET_PLAYER_STATE.ENTER, 0);
            Until(() => sa.Got.Contains("enter " + s.Me.seq + ":1," + b.seq + ":1 complete 1"));

            // A judgement reaches the other player (and echoes to the sender).
            hb.BroadCastScore(4200, true, 1, 3, 0, 1, false, 0f);
            Until(() => sa.Got.Contains("score " + b.seq + " 4200") && sb.Got.Contains("score " + b.seq + " 4200"));

            // The end: one result waits for the other; then both are answered, ranked by score.
            var seqs = new[] { s.Me.seq, b.seq };
            ha.SetGameResult(0, 10, 2, 1, 0, 3, 0, 2, seqs, new[] { 1000, 4200 }, 0, 0);
            Until(() => { lock (s.Server.Sync) return r.Ends.Count == 1; });
            Assert.Null(sa.Result);
            hb.SetGameResult(0, 20, 0, 0, 0, 0, 0, 2, seqs, new[] { 1000, 4200 }, 1, 0);
            Until(() => sa.Result != null && sb.Result != null);
            Assert.Equal(new[] { b.seq, s.Me.seq }, sa.Result.userSeqs);
            Assert.Equal(new[] { 4200, 1000 }, sa.Result.scores);
            Assert.Equal(new[] { 20, 10 }, sa.Result.perfect);
            Assert.Equal(new[] { 1, 0 }, sa.Result.chanceLevel);
            Assert.Equal(new[] { 200, 20 }, new[] { sa.Result.den, sa.Result.exp });     // pvpRewardList rank 2
            Assert.Equal(new[] { 300, 30 }, new[] { sb.Result.den, sb.Result.exp });     // rank 1
            lock (s.Server.Sync)
            {
                Assert.Equal(denA + 200, s.Server.Money(s.Me, "dn"));
                Assert.Equal(denB + 300, s.Server.Money(b, "dn"));
                Assert.Equal(sa.Result.after_exp, s.Me.exp);
                Assert.False(r.Playing || r.Prevent);
                Assert.Equal(1, r.State[1]);        // back to waiting, not ready
            }
            foreach (var h in new[] { ha, hb }) UnityEngine.Object.Destroy(h.gameObject);
        }
    }
}
