/*
 * Runs the room stage modes end to end over real UDP. Each player is a client stage handler on its
 * own socket, registered with the server by a keepalive, and a Seen component on the same object
 * records what each message carried. Tests seat the peers in a Room under the server lock. They
 * then drive loading, score relay, votes or partner picks through the handler calls and poll with
 * Until while engine frames advance. Results are decoded by the client's result readers, chosen
 * for each mode through Seen.ReadEnd, and checked against the accounts' balances, clears and
 * couple fields.
 */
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
        /// <summary>
        /// One readable line for each message handled, in arrival order; tests poll it with
        /// Contains or Any.
        /// </summary>
        public readonly List<string> Got = new List<string>();
        /// <summary>
        /// Turns the end message into a result object; modes with another result layout replace it
        /// before ending.
        /// </summary>
        public System.Func<NetMessage, object> ReadEnd = m => new MultiStage_NetHandler.MultiStageResult(m);
        /// <summary>
        /// Stays null until an end message arrives; EndParty and the wedding test reset it before
        /// ending again.
        /// </summary>
        public object End;
        /// <summary>
        /// Null when End holds another mode's result type.
        /// </summary>
        public MultiStage_NetHandler.MultiStageResult Result { get { return End as MultiStage_NetHandler.MultiStageResult; } }
        public void Net_PVP_Get_Data(NetMessage m) { Got.Add("data " + m.String); }
        /// <summary>
        /// Reads fields in wire order and consumes every field, even unused ones. The order is a
        /// player count, then for each player a sequence number, a string, an int and a state byte.
        /// Then come the completion byte, the departed players' sequence numbers, and the crew
        /// group and crew bytes.
        /// </summary>
        public void Net_EnterPlayer(NetMessage m)
        {
            int n = m.UInt8;
            var states = new List<string>();
            // The ToString calls only move the reader past fields the test ignores.
            for (int i = 0; i < n; i++) { long seq = m.Int64; m.String.ToString(); m.Int32.ToString(); states.Add(seq + ":" + m.UInt8); }
            Got.Add("enter " + string.Join(",", states) + " complete " + m.UInt8);
            // A count byte comes before the departed players' sequence numbers, which are skipped.
            for (int gone = m.UInt8; gone > 0; gone--) m.Int64.ToString();
            Got.Add("crew " + m.UInt8 + "." + m.UInt8);
        }
        public void Net_PVPSTAGES_PlayScore(NetMessage m) { Got.Add("score " + m.sender + " " + m.Int32); }
        public void Net_BATTLE_PlayScore(NetMessage m) { Got.Add("score " + m.sender + " " + m.Int32); }
        /// <summary>
        /// Hall and party ends both arrive here; ReadEnd decides which result type to build.
        /// </summary>
        public void Net_PVP_PlayEnd(NetMessage m) { End = ReadEnd(m); Got.Add("end"); }
        public void bResultWpLp(NetMessage m) { End = new Wedding_NetHandler.WeddingResult(m); Got.Add("end"); }
        /// <summary>
        /// Eight sequence numbers, which the club test reads as four pairs of voter and chosen
        /// dancer in slot order.
        /// </summary>
        public void bVoteResult(NetMessage m) { Got.Add("votes " + string.Join(",", Enumerable.Range(0, 8).Select(i => m.Int64))); }
        public void bPartner(NetMessage m) { Got.Add("partner " + m.sender + " " + m.UInt8 + " " + m.Int64); }
        /// <summary>
        /// Four entries, each a sequence number, a group byte and the partner's sequence number.
        /// </summary>
        public void bPartnerResult(NetMessage m) { Got.Add("couples " + string.Join(",", Enumerable.Range(0, 4).Select(i => m.Int64 + ":" + m.UInt8 + ":" + m.Int64))); }
    }

    /// <summary>
    /// Builds a player object with Seen added before the handler and opens its UDP client. Points
    /// it at the server's UDP port as user 0, and at its own local port under the account's seq.
    /// Sends a keepalive with the account's ka value and returns only once the server lists a live
    /// peer for the account, so seating can follow at once.
    /// </summary>
    internal static T Player<T>(Session s, Account a) where T : NetUDPHandler
    {
        var go = new UnityEngine.GameObject("player-" + a.nick);
        go.AddComponent<Seen>();
        var h = go.AddComponent<T>();
        h.netUdpClient = new NetUDPClient().Init(h);
        h.server = new NetUser(0, new IPEndPoint(IPAddress.Loopback, s.Server.UdpPort), true);
        h.owner = new NetUser(a.seq, new IPEndPoint(IPAddress.Loopback, h.netUdpClient.localIPEndPoint.Port), false);
        h.Call("keepalive", new object[] { a.ka }, new[] { h.server });
        Until(() => Peer(s, a) != null);
        return h;
    }

    /// <summary>
    /// Null until the keepalive has registered the account.
    /// </summary>
    static Peer Peer(Session s, Account a) { lock (s.Server.Sync) return s.Server.LivePeers.FirstOrDefault(p => p.Acc == a); }

    /// <summary>
    /// Steps one engine frame and sleeps 5 ms between checks; fails with "no udp answer" after 10
    /// seconds.
    /// </summary>
    internal static void Until(System.Func<bool> done)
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
            PVPStages_NetHandler ha = Player<PVPStages_NetHandler>(s, s.Me), hb = Player<PVPStages_NetHandler>(s, b);
            Seen sa = ha.GetComponent<Seen>(), sb = hb.GetComponent<Seen>();
            Room r;
            int denA, denB;
            lock (s.Server.Sync)
            {
                // Balances are read before the match, so the payout can be checked as a
                // difference.
                denA = s.Server.Money(s.Me, "dn"); denB = s.Server.Money(b, "dn");
                // Room 77 is registered as already playing, with Mina in slot 0 as master and Joe
                // in slot 1.
                r = new Room { Seq = 77, Mode = 1, Music = "1", Playing = true, Prevent = true };
                s.Server.Rooms[r.Seq] = r;
                r.Slots[0] = Peer(s, s.Me); r.State[0] = 9;
                r.Slots[1] = Peer(s, b); r.State[1] = 2;
            }

            // The master's note seed in slot 1; the other reads it (an unset slot answers empty).
            ha.SetData(1, "12,7,88");
            hb.GetData(1);
            Until(() => sb.Got.Contains("data 12,7,88"));
            // Slot 5 was never set, so Joe receives an empty data line.
            hb.GetData(5);
            Until(() => sb.Got.Contains("data "));

            // Loading: complete once both have reported.
            ha.EnterPlayer((int)NET_PLAYER_STATE.ENTER, 0);
            // After Mina's report, Mina's state is 1, Joe's is 0 and the completion byte is 0;
            // Joe's report then completes loading for both.
            Until(() => sb.Got.Contains("enter " + s.Me.seq + ":1," + b.seq + ":0 complete 0"));
            hb.EnterPlayer((int)NET_PLAYER_STATE.ENTER, 0);
            Until(() => sa.Got.Contains("enter " + s.Me.seq + ":1," + b.seq + ":1 complete 1"));

            // A judgement reaches the other player (and echoes to the sender); its combo counts for the combo missions.
            hb.BroadCastScore(4200, true, 1, 3, 0, 1, false, 0f);
            Until(() => sa.Got.Contains("score " + b.seq + " 4200") && sb.Got.Contains("score " + b.seq + " 4200"));
            // The combo of 3 sent with the score is counted on Joe's combo mission.
            lock (s.Server.Sync) Assert.Equal(3, b.mission_count["cm01/mission_txt_1"]);

            // The end: one result waits for the other; then both are answered, ranked by score.
            var seqs = new[] { s.Me.seq, b.seq };
            ha.SetGameResult(0, 10, 2, 1, 0, 3, 0, 2, seqs, new[] { 1000, 4200 }, 0, 0);
            // After Mina's end, the server holds one end and answers no one yet.
            Until(() => { lock (s.Server.Sync) return r.Ends.Count == 1; });
            Assert.Null(sa.Result);
            // Joe's end, with 20 perfects and a chance level of 1, completes the pair.
            hb.SetGameResult(0, 20, 0, 0, 0, 0, 0, 2, seqs, new[] { 1000, 4200 }, 1, 0);
            Until(() => sa.Result != null && sb.Result != null);
            // Joe's 4200 ranks first, so every per-player array runs Joe, then Mina.
            Assert.Equal(new[] { b.seq, s.Me.seq }, sa.Result.userSeqs);
            Assert.Equal(new[] { 4200, 1000 }, sa.Result.scores);
            Assert.Equal(new[] { 20, 10 }, sa.Result.perfect);
            Assert.Equal(new[] { 1, 0 }, sa.Result.chanceLevel);
            Assert.Equal(new[] { 200, 20 }, new[] { sa.Result.den, sa.Result.exp });     // pvpRewardList rank 2
            Assert.Equal(new[] { 300, 30 }, new[] { sb.Result.den, sb.Result.exp });     // rank 1
            lock (s.Server.Sync)
            {
                // The den paid matches the results: 200 for Mina in second place and 300 for Joe
                // in first.
                Assert.Equal(denA + 200, s.Server.Money(s.Me, "dn"));
                Assert.Equal(denB + 300, s.Server.Money(b, "dn"));
                // The experience in the result is the account's new total.
                Assert.Equal(sa.Result.after_exp, s.Me.exp);
                Assert.False(r.Playing || r.Prevent);
                Assert.Equal(1, r.State[1]);        // back to waiting, not ready
            }
            foreach (var h in new[] { ha, hb }) UnityEngine.Object.Destroy(h.gameObject);
        }
    }

    /// <summary>A playing room of the mode with the players seated in order, the first as master.</summary>
    internal static Room Seat(Session s, byte mode, params Account[] players)
    {
        // Room 78 is always used, with crew group 1 and crew 1. Slot i gets the i-th player's live
        // peer, the first with state 9 and the rest with 2.
        lock (s.Server.Sync)
        {
            var r = new Room { Seq = 78, Mode = mode, CrewGroup = 1, Crew = 1, Playing = true, Prevent = true };
            s.Server.Rooms[r.Seq] = r;
            for (int i = 0; i < players.Length; i++) { r.Slots[i] = Peer(s, players[i]); r.State[i] = (byte)(i == 0 ? 9 : 2); }
            return r;
        }
    }

    internal static void Done(params NetUDPHandler[] hs) { foreach (var h in hs) UnityEngine.Object.Destroy(h.gameObject); }

    /// <summary>Each party member sends its end (the boss's score as its stage saw it); waits for every answer.</summary>
    static BattlePary_NetHandler.BattleResult[] EndParty(Room r, Session s, BattlePary_NetHandler[] hs, long[] seqs, int[] scores, int boss)
    {
        // Clearing the server's stored ends and results lets the same room end again.
        lock (s.Server.Sync) { r.Ends.Clear(); r.Results.Clear(); }
        foreach (var h in hs)
        {
            // Resets End, so the wait below sees only this round's answer, and switches the reader
            // to the battle result layout.
            h.GetComponent<Seen>().End = null;
            h.GetComponent<Seen>().ReadEnd = m => new BattlePary_NetHandler.BattleResult(m);
            // Every member reports the same scores, the boss score and their sum.
            h.SetGameResult(0, 30, 5, 1, 0, 2, seqs.Length, seqs, scores, boss, scores.Sum(), 1, 2, 3);
        }
        // Waits for every member's answer, then returns the answers in handler order.
        Until(() => hs.All(h => h.GetComponent<Seen>().End != null));
        return hs.Select(h => (BattlePary_NetHandler.BattleResult)h.GetComponent<Seen>().End).ToArray();
    }

    [Fact]
    public void BattlePartyOfFourLoadsWithTheRoomsCrewBeatsTheBossAndIsPaidByTheCrewsRow()
    {
        using (var s = new Session("Mina"))
        {
            Account[] party = { s.Me, s.SignUp("Joe", "m"), s.SignUp("Ann"), s.SignUp("Bob", "m") };
            var hs = party.Select(a => Player<BattlePary_NetHandler>(s, a)).ToArray();
            int den;
            lock (s.Server.Sync) den = s.Server.Money(s.Me, "dn");
            // Mode 5 seats all four, with Mina first.
            Room r = Seat(s, 5, party);

            // Loading: everyone learns the room's crew (group 1, crew 1) with the players.
            foreach (var h in hs) h.EnterPlayer((int)NET_PLAYER_STATE.ENTER, h == hs[1] ? 0 : 1);     // Joe plays without energy
            // Mina's view of loading ends with crew "1.1", the group and crew that Seat set.
            Until(() => hs[0].GetComponent<Seen>().Got.Contains("crew 1.1"));
            hs[1].BroadCastScore(2000, true, 1, 3, 0, 1, false);
            Until(() => hs[0].GetComponent<Seen>().Got.Contains("score " + party[1].seq + " 2000"));

            // The players' 5700 beat the boss's 5000: a win, the crew's base_reward (100) times 7 for a first clear (a third without energy).
            var res = EndParty(r, s, hs, party.Select(a => a.seq).ToArray(), new[] { 1000, 2000, 1500, 1200 }, 5000);
            // 1000 + 2000 + 1500 + 1200 = 5700 beats 5000. The result is a win carrying the boss
            // score, the sum and the three counts that EndParty sent.
            Assert.Equal(new[] { 1, 5000, 5700, 1, 2, 3 }, new[] { res[0].isWinState, res[0].BossScore, res[0].SumOfUserScore, res[0].FantaCnt, res[0].GrandCnt, res[0].SyncCnt });
            // Joe entered without energy, so he gets a third of Mina's 700: 700 / 3 = 233, with
            // the remainder dropped.
            Assert.Equal(new[] { 700, 233 }, new[] { res[0].den, res[1].den });
            Assert.Equal(party[1].seq, res[0].userSeqs[0]);    // the best score first
            lock (s.Server.Sync)
            {
                Assert.Equal(den + 700, s.Server.Money(s.Me, "dn"));
                // The clear is recorded under a key made of mode, crew group and crew.
                Assert.Equal(1, s.Me.bt_clears["5_1_1"]);
                Assert.False(r.Playing);
            }
            Done(hs);
        }
    }

    [Fact]
    public void ALostPartyPaysNothingAndEachClearOfTheCrewPaysLess()
    {
        using (var s = new Session("Mina"))
        {
            Account b = s.SignUp("Joe", "m");
            var hs = new[] { Player<BattlePary_NetHandler>(s, s.Me), Player<BattlePary_NetHandler>(s, b) };
            lock (s.Server.Sync) { s.Me.couple_seq = b.seq; b.couple_seq = s.Me.seq; }
            Room r = Seat(s, 11, s.Me, b);      // a couple battle party: battlePartyCoupleList
            var seqs = new[] { s.Me.seq, b.seq };
            foreach (var h in hs) h.EnterPlayer((int)NET_PLAYER_STATE.ENTER, 1);
            // Both entries have arrived once RankPt holds two rows.
            Until(() => { lock (s.Server.Sync) return r.RankPt.Count == 2; });

            // 100 + 200 = 300 is below 5000, so nothing is paid.
            var lost = EndParty(r, s, hs, seqs, new[] { 100, 200 }, 5000);
            Assert.Equal(new[] { 0, 0, 0 }, new[] { lost[0].isWinState, lost[0].den, lost[0].cp });
            // 3000 + 2500 = 5500 wins; the first clear of this couple crew pays 560 den and 40 cp.
            var won = EndParty(r, s, hs, seqs, new[] { 3000, 2500 }, 5000);
            Assert.Equal(new[] { 1, 560, 40 }, new[] { won[0].isWinState, won[0].den, won[0].cp });     // 80 × 7, cp 10 × 4
            // A repeated clear pays by the lower multipliers.
            var again = EndParty(r, s, hs, seqs, new[] { 3000, 2500 }, 5000);
            Assert.Equal(new[] { 400, 30 }, new[] { again[0].den, again[0].cp });                           // 80 × 5, 10 × 3
            // Only the two wins count as clears; the loss added none.
            lock (s.Server.Sync) Assert.Equal(2, s.Me.bt_clears["11_1_1"]);
            Done(hs);
        }
    }

    // A married couple's win pays the couple as a kiss day does: the partner with energy earns 40 (10 × 4) for both, past l0002's 20.
    [Fact]
    public void ACoupleBattlePartyWinPaysBothPartnersAndRaisesTheirGrade()
    {
        using (var s = new Session("Mina"))
        {
            Account b = s.SignUp("Joe", "m");
            var hs = new[] { Player<BattlePary_NetHandler>(s, s.Me), Player<BattlePary_NetHandler>(s, b) };
            // Both partners start at couple level 2.
            lock (s.Server.Sync) { s.Me.couple_seq = b.seq; b.couple_seq = s.Me.seq; s.Me.couple_lvl = b.couple_lvl = 2; }
            Room r = Seat(s, 11, s.Me, b);
            foreach (var h in hs) h.EnterPlayer((int)NET_PLAYER_STATE.ENTER, h == hs[1] ? 0 : 1);     // Joe plays without energy
            Until(() => { lock (s.Server.Sync) return r.RankPt.Count == 2; });
            EndParty(r, s, hs, new[] { s.Me.seq, b.seq }, new[] { 3000, 2500 }, 5000);
            // Both partners receive the same 40 couple experience, which lifts both to level 3.
            lock (s.Server.Sync) Assert.Equal(new[] { 40, 3, 40, 3 }, new[] { s.Me.couple_exp, s.Me.couple_lvl, b.couple_exp, b.couple_lvl });
            Done(hs);
        }
    }

    /// <summary>
    /// Calls the crew reset with the crews to reset and the price, and returns the raw result code.
    /// </summary>
    static int Reset(List<string> crews, int price) { return Session.Call(cb => NetManager.ReqBattlePartyResest(crews, price, e => cb((int)e))); }

    // The item shop's crew item: the crew group won lists its reset row (itemStoreList bt_01, 10 rubies);
    // bought, the group's clears go, so the next win pays a first clear's reward again.
    [Fact]
    public void TheCrewResetClearsTheCrewsWinsSoItsNextWinPaysAFirstClear()
    {
        using (var s = new Session("Mina"))
        {
            var h = Player<BattlePary_NetHandler>(s, s.Me);
            Room r = Seat(s, 5, s.Me);
            h.EnterPlayer((int)NET_PLAYER_STATE.ENTER, 1);
            Until(() => { lock (s.Server.Sync) return r.RankPt.Count == 1; });
            var hs = new[] { h };
            var seqs = new[] { s.Me.seq };
            // A solo 6000 against a boss score of 5000 is the crew's first clear.
            Assert.Equal(700, EndParty(r, s, hs, seqs, new[] { 6000 }, 5000)[0].den);     // base_reward 100 × 7

            List<string> crews = null;
            // The reset list names the crew row of the group that was won.
            Session.Ok(cb => NetManager.ReqInqueryBattlePartyResetList((e, list, fbt, cbt) => { crews = list; cb((int)e); }));
            Assert.Equal(new[] { "bt_01" }, crews);
            lock (s.Server.Sync) s.Me.money["rb"] = 9;
            // 9 rubies is one short of the price of 10.
            Assert.Equal((int)NetManager.ErrorCode.ERROR_ITEM_BT_RB_LACK, Reset(crews, 10));
            lock (s.Server.Sync) s.Me.money["rb"] = 10;
            Assert.Equal(0, Reset(crews, 10));
            Assert.Equal(0, NetManager.monetary.rb);
            // Paying all 10 rubies leaves rb at 0 and removes every recorded clear.
            lock (s.Server.Sync) Assert.Empty(s.Me.bt_clears);

            Assert.Equal(700, EndParty(r, s, hs, seqs, new[] { 6000 }, 5000)[0].den);     // a first clear again, not 100 × 5
            Done(h);
        }
    }

    [Fact]
    public void ClubVotesPairsTheDancersAndRanksTheMatch()
    {
        using (var s = new Session("Mina"))
        {
            Account[] club = { s.Me, s.SignUp("Joe", "m"), s.SignUp("Ann"), s.SignUp("Bob", "m") };
            var hs = club.Select(a => Player<ClubStage_NetHandler>(s, a)).ToArray();
            Seen mina = hs[0].GetComponent<Seen>();
            Room r = Seat(s, 4, club);

            // Votes: the result waits for all four.
            hs[0].SetVote(club[1].seq); hs[1].SetVote(club[0].seq); hs[2].SetVote(club[3].seq);
            Until(() => { lock (s.Server.Sync) return r.Votes.Count == 3; });
            // Only three votes are in, so this request brings no votes line; the Single check
            // below confirms it.
            hs[0].GetVoteResult();
            hs[3].SetVote(club[2].seq);
            Until(() => { lock (s.Server.Sync) return r.Votes.Count == 4; });
            hs[0].GetVoteResult();
            Until(() => mina.Got.Any(g => g.StartsWith("votes")));
            // Read as pairs in slot order: Mina chose Joe, Joe chose Mina, Ann chose Bob and Bob
            // chose Ann.
            Assert.Equal("votes " + string.Join(",", club[0].seq, club[1].seq, club[1].seq, club[0].seq, club[2].seq, club[3].seq, club[3].seq, club[2].seq),
                mina.Got.Single(g => g.StartsWith("votes")));

            // Partners: the ladies pick; a man already taken stays with the first.
            hs[0].SetGameCouple(1, club[1].seq);
            // Bob sees Mina's pick: Mina, group 1, Joe.
            Until(() => hs[3].GetComponent<Seen>().Got.Contains("partner " + club[0].seq + " 1 " + club[1].seq));
            // Ann's pick of Joe does not take, since Mina took him first; her pick of Bob makes
            // the second pair.
            hs[2].SetGameCouple(2, club[1].seq);
            hs[2].SetGameCouple(2, club[3].seq);
            Until(() => { lock (s.Server.Sync) return r.Partners.Count == 2; });
            hs[1].GetInGameCoupleResult();
            Until(() => hs[1].GetComponent<Seen>().Got.Any(g => g.StartsWith("couples")));
            Assert.Equal("couples " + string.Join(",", club[0].seq + ":1:" + club[1].seq, club[1].seq + ":1:" + club[0].seq, club[2].seq + ":2:" + club[3].seq, club[3].seq + ":2:" + club[2].seq),
                hs[1].GetComponent<Seen>().Got.Single(g => g.StartsWith("couples")));

            // The end: ranked by score, paid by pvpRewardList.
            var seqs = club.Select(a => a.seq).ToArray();
            foreach (var h in hs)
            {
                h.GetComponent<Seen>().ReadEnd = m => new ClubStage_NetHandler.ClubResult(m);
                // Scores of 4000, 1000, 3000 and 2000 rank Mina, Ann, Bob, Joe.
                h.END_GAME(0, 30, 2, 0, 0, 1, 4, 4, seqs, new[] { 4000, 1000, 3000, 2000 }, 0, 0);
            }
            Until(() => hs.All(h => h.GetComponent<Seen>().End != null));
            var res = (ClubStage_NetHandler.ClubResult)mina.End;
            Assert.Equal(new[] { club[0].seq, club[2].seq, club[3].seq, club[1].seq }, res.user_seqs);
            // Mina, first, gets 300 dn and 30 exp; Joe, last, gets 100 dn.
            Assert.Equal(new[] { 300, 30 }, new[] { res.reward_den, res.reward_exp });
            Assert.Equal(100, ((ClubStage_NetHandler.ClubResult)hs[1].GetComponent<Seen>().End).reward_den);
            Done(hs);
        }
    }

    [Fact]
    public void AWeddingDancedToItsEndMarriesTheCoupleWithTheMastersTicket()
    {
        using (var s = new Session("Mina"))
        {
            Account b = s.SignUp("Joe", "m");
            var hs = new[] { Player<Wedding_NetHandler>(s, s.Me), Player<Wedding_NetHandler>(s, b) };
            lock (s.Server.Sync)
            {
                s.Me.couple_seq = b.seq; b.couple_seq = s.Me.seq;
                // Both tickets are given with the latest possible expiry date.
                s.Me.items["p0001"] = s.Me.items["p0002"] = System.DateTime.MaxValue.Date;
            }
            Room r = Seat(s, 6, s.Me, b);
            var seqs = new[] { s.Me.seq, b.seq };
            // Mina ends first, and the server waits for the partner.
            hs[0].SetGameResult(0, 30, 0, 0, 0, 0, 2, seqs, new[] { 3000, 2800 }, 5800, 12);
            Until(() => { lock (s.Server.Sync) return r.Ends.Count == 1; });
            Assert.Null(hs[0].GetComponent<Seen>().End);
            hs[1].SetGameResult(0, 28, 2, 0, 0, 0, 2, seqs, new[] { 3000, 2800 }, 5800, 12);
            Until(() => hs.All(h => h.GetComponent<Seen>().End != null));
            // Joe's end completes the wedding with result 1.
            Assert.Equal(1u, ((Wedding_NetHandler.WeddingResult)hs[1].GetComponent<Seen>().End).result);
            lock (s.Server.Sync)
            {
                // The master's p0001 ticket is used up. Both partners reach couple level 2, and
                // Joe's wedding count is 1.
                Assert.False(s.Me.items.ContainsKey("p0001"));
                Assert.Equal(new[] { 2, 2, 1 }, new[] { s.Me.couple_lvl, b.couple_lvl, b.wedding_cnt });
            }

            // A love party the partner left while loading doesn't clear, and the ticket stays.
            lock (s.Server.Sync) { r.Mode = 7; r.Playing = true; r.Ends.Clear(); r.Results.Clear(); r.Entered[b.seq] = 3; }
            hs[0].GetComponent<Seen>().End = null;
            // Mina ends alone; the result is 0 and p0002 is still held.
            hs[0].SetGameResult(0, 30, 0, 0, 0, 0, 1, new[] { s.Me.seq }, new[] { 3000 }, 3000, 0);
            Until(() => hs[0].GetComponent<Seen>().End != null);
            Assert.Equal(0u, ((Wedding_NetHandler.WeddingResult)hs[0].GetComponent<Seen>().End).result);
            lock (s.Server.Sync) Assert.True(s.Me.items.ContainsKey("p0002"));
            Done(hs);
        }
    }
}
