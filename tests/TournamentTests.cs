/*
 * Exercises tournaments end to end, driving the client's NetManager requests and UDP probes
 * against the server reachable through Session. Each request lambda is handed a completion
 * callback that must receive the integer error code: Session.Call returns that code, and
 * Session.Ok is used wherever the request is expected to succeed. Client-side state lives in
 * statics (AccountConfiguration, DynamicEnvironment, NetManager fields), so the tests set it right
 * before the requests that read it. Server state is read and changed only inside lock
 * (s.Server.Sync). SignUp switches the client to the new account, and As switches it back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using GameLib;
using GameServer;
using Xunit;
using Code = GameLib.NetManager.ErrorCode;

// Tournaments through the client's NetManager requests against the server stand-in: user tournaments
// (list, create, enter, join, leave, start, rank, reward) and the official tournament.
public class TournamentTests
{
    // Signs the client in as an account made earlier in the session.
    static void As(Account a)
    {
        // The id and auth must both be in place before AccountJoin, because that call signs in
        // with whatever the configuration holds at that moment.
        AccountConfiguration.Instance.AccountID = a.id;
        AccountConfiguration.Instance.AccountAuth = a.auth;
        Session.Ok(cb => NetManager.AccountJoin(e => cb((int)e)));
    }

    /// <summary>
    /// Creates a user tournament as the signed-in account and folds the outcome into one int: the
    /// new id on success, or the negated error code on failure. For example, an
    /// ERROR_USER_TOURNAMENT_27 refusal comes back as -(int)ERROR_USER_TOURNAMENT_27, which is how
    /// the refusal test compares results.
    /// </summary>
    static int Create(string monetary, int price, string password = "", string utId = "ut_1", int mode = 31)
    {
        int id = 0;
        // The id is copied out of the callback before cb runs, so it is set by the time
        // Session.Call returns the code.
        int code = Session.Call(cb => NetManager.ReqCreateUserTournament("Cup", mode, "s", "n", password, utId, monetary, price, (e, m, t) => { id = t; cb((int)e); }));
        return code == 0 ? id : -code;
    }

    // The official tournament of the day with its matches running, whatever the clock says.
    static Tourn RunningGm(Session s)
    {
        // The server's own lock guards Gm, the same as every other server access in these tests.
        lock (s.Server.Sync)
        {
            Tourn gm = s.Server.Gm;
            // Pushing end one hour past the server's clock keeps the tournament open whatever time
            // the test runs. The caller gets the same object back, so any later change to it must
            // take the lock again.
            gm.end = s.Server.Now.AddHours(1);
            return gm;
        }
    }

    static void UserTournament(int id, string password)
    {
        // These statics pick which tournament, and with which password, the following
        // ReqTournamentEnter, ReqJoinTournament and force-start calls act on.
        DynamicEnvironment.ToGamePageRegistType = UIHelper.RegistType.USER;
        DynamicEnvironment.UserTournamentId = id;
        DynamicEnvironment.UserTournamentPassword = password;
    }

    [Fact]
    public void CreatePaysTheDataPriceAndTheListShowsIt()
    {
        using (var s = new Session("Host"))
        {
            // Worked example: a balance of 5000 minus the 3000 price leaves the 2000 checked
            // below, both in the client's copy and on the server.
            lock (s.Server.Sync) s.Me.money["dn"] = 5000;
            int id = Create("dn", 3000);
            Assert.True(id > 0);
            Assert.Equal(2000, NetManager.monetary.dn);

            // The callback stores the answer in NetManager.UserTournamentInfo so the next line
            // reads the list from there.
            Session.Ok(cb => NetManager.ReqUserTournamentList((e, info) => { NetManager.UserTournamentInfo = info; cb((int)e); }));
            NetData.UserTournamentInfo list = NetManager.UserTournamentInfo;  // read once: reading clears it
            var listed = list.utourn_list.Single();
            Assert.Equal(id, listed.utourn_id);
            Assert.Equal("Host", listed.host_user.nickname);
            // host_cnt counts the tournaments this account has hosted; the one just created makes
            // it 1.
            Assert.Equal(1, list.my_record.host_cnt);
            Session.Ok(cb => NetManager.NewBadgeRefresh(e => cb((int)e)));
            Assert.Equal(id, NetManager.hotTimeStatus.user_tournament_no);  // the lobby button opens it
            lock (s.Server.Sync)
            {
                Tourn t = s.Server.Tourns.Single();
                Assert.Equal(2000, s.Me.money["dn"]);
                // No maximum was passed to Create, so this 20 is the server's own limit.
                Assert.Equal(20, t.max);
                // The host is entered automatically when the tournament is created.
                Assert.Equal(s.Me.seq, t.entries.Single().seq);
            }
        }
    }

    [Fact]
    public void CreateRefusesShortCurrencyBadOptionsAndASecondTournament()
    {
        using (var s = new Session("Host"))
        {
            // The new account has no dn yet, so the 3000 price cannot be paid. A refused creation
            // makes no tournament, so the next attempts can still run.
            Assert.Equal(-(int)Code.ERROR_USER_TOURNAMENT_27, Create("dn", 3000));
            // The rb and tt cases use another utId, ut_2, so that only the currency or price is
            // being judged.
            Assert.Equal(-(int)Code.ERROR_USER_TOURNAMENT_03, Create("rb", 30, utId: "ut_2"));
            Assert.Equal(-(int)Code.ERROR_USER_TOURNAMENT_26, Create("tt", 1, utId: "ut_2"));
            // Only the mode differs from an otherwise valid request, so ERROR_USER_TOURNAMENT_24
            // comes from the mode check.
            Assert.Equal(-(int)Code.ERROR_USER_TOURNAMENT_24, Create("dn", 3000, mode: 1));
            lock (s.Server.Sync) s.Me.money["rb"] = 100;
            // Worked example: 100 rb minus the 30 price leaves the 70 asserted after the repeat
            // attempt. That repeat is refused with ERROR_USER_TOURNAMENT_04 and leaves the balance
            // unchanged, and only one tournament ends up on the server.
            Assert.True(Create("rb", 30, utId: "ut_2") > 0);
            Assert.Equal(-(int)Code.ERROR_USER_TOURNAMENT_04, Create("rb", 30, utId: "ut_2"));
            Assert.Equal(70, NetManager.monetary.rb);
            lock (s.Server.Sync) Assert.Single(s.Server.Tourns);
        }
    }

    [Fact]
    public void EnterChecksThePasswordThenJoinAndLeave()
    {
        using (var s = new Session("Host"))
        {
            lock (s.Server.Sync) s.Me.money["dn"] = 3000;
            int id = Create("dn", 3000, "pw");
            // After SignUp the client acts as the guest, so the enter, join and leave requests
            // below are the guest's.
            Account b = s.SignUp("Guest");

            UserTournament(id, "no");
            // A wrong password refuses entry with ERROR_USER_TOURNAMENT_06. Entering with the
            // right one only shows the page: enter_yn stays "n" until the join.
            Assert.Equal((int)Code.ERROR_USER_TOURNAMENT_06, Session.Call(cb => NetManager.ReqTournamentEnter(1, e => cb((int)e))));
            UserTournament(id, "pw");
            Session.Ok(cb => NetManager.ReqTournamentEnter(1, e => cb((int)e)));
            NetData.TournamentInfo entered = NetManager.TournamentInfo;
            Assert.Equal("n", entered.enter_yn);
            Assert.Equal("Host", entered.host_user.nickname);
            Assert.Equal(0, entered.round_state);

            int order = 0;
            NetData.TournamentInfo info = null;
            // The guest joins second after the host, so the join order is 2. A second join is
            // refused with ERROR_USER_TOURNAMENT_09 and does not add a third entry.
            Session.Ok(cb => NetManager.ReqJoinTournament((e, o, i, r) => { order = o; info = i; cb((int)e); }));
            Assert.Equal(2, order);
            Assert.Equal("y", info.enter_yn);
            Assert.Equal((int)Code.ERROR_USER_TOURNAMENT_09, Session.Call(cb => NetManager.ReqJoinTournament((e, o, i, r) => cb((int)e))));
            lock (s.Server.Sync) Assert.Equal(2, s.Server.Tourns.Single().entries.Count);

            // Leaving removes the guest's entry. A second leave is refused with
            // ERROR_USER_TOURNAMENT_12 because there is nothing left to leave.
            Session.Ok(cb => NetManager.ReqUserTournamentLeave(id, e => cb((int)e)));
            Assert.Equal((int)Code.ERROR_USER_TOURNAMENT_12, Session.Call(cb => NetManager.ReqUserTournamentLeave(id, e => cb((int)e))));
            lock (s.Server.Sync) Assert.Null(s.Server.Tourns.Single().Entry(b.seq));
        }
    }

    [Fact]
    public void HostStartsMatchesRankByPointsAndTheWinnerTakesTheReward()
    {
        using (var s = new Session("Host"))
        {
            Account host = s.Me;
            lock (s.Server.Sync) host.money["dn"] = 3000;
            int id = Create("dn", 3000);
            UserTournament(id, "");
            // The host alone cannot start the tournament yet. After the guest joins, the guest's
            // own start request fails with a different code, ERROR_USER_TOURNAMENT_13, so the host
            // has to sign back in before the start succeeds.
            Assert.Equal((int)Code.ERROR_USER_TOURNAMENT_15, Session.Call(cb => NetManager.ReqUserTournamentForceStart(id, (e, i, r) => cb((int)e))));

            Account b = s.SignUp("Guest");
            Session.Ok(cb => NetManager.ReqJoinTournament((e, o, i, r) => cb((int)e)));
            Assert.Equal((int)Code.ERROR_USER_TOURNAMENT_13, Session.Call(cb => NetManager.ReqUserTournamentForceStart(id, (e, i, r) => cb((int)e))));
            As(host);
            NetData.TournamentInfo info = null;
            Session.Ok(cb => NetManager.ReqUserTournamentForceStart(id, (e, i, r) => { info = i; cb((int)e); }));
            Assert.Equal((int)TournamentHelper.RoundState.ROUND_START, info.round_state);

            Tourn t;
            lock (s.Server.Sync)
            {
                t = s.Server.Tourns.Single();
                // The array lists the finishers in order. Worked example: the guest comes first
                // and gets 2 points, the host comes second and gets 1, which gives the 2,1 scores
                // and the guest-first ranking below.
                s.Server.TournamentMatch(t, new[] { b.seq, host.seq });
            }
            NetData.TournamentRank rank = null;
            Session.Ok(cb => NetManager.ReqTournamentRank(1, (e, r) => { rank = r; cb((int)e); }));
            Assert.Equal(new[] { "Guest", "Host" }, rank.ranking.Select(r => r.nickname));
            Assert.Equal(new[] { 2, 1 }, rank.ranking.Select(r => r.score));
            Assert.Equal(new[] { 2, 1 }, rank.ranking.Select(r => r.prev_rank));   // the guest climbed from 2nd
            // my_rank is 2 because the client is signed in as the host at this point.
            Assert.Equal(2, rank.my_rank);
            // While the tournament is still running, no reward can be claimed.
            Assert.Equal((int)Code.ERROR_USER_TOURNAMENT_20, Session.Call(cb => NetManager.ReqGetTournamentReward(e => cb((int)e))));

            // Setting end one second before the server's clock finishes the tournament without
            // waiting.
            lock (s.Server.Sync) t.end = s.Server.Now.AddSeconds(-1);
            // Once the tournament is over, the host, who placed second, is refused with
            // ERROR_USER_TOURNAMENT_18. The winner must enter the page first, where exist_reward
            // shows "y".
            Assert.Equal((int)Code.ERROR_USER_TOURNAMENT_18, Session.Call(cb => NetManager.ReqGetTournamentReward(e => cb((int)e))));
            As(b);
            Session.Ok(cb => NetManager.ReqTournamentEnter(1, e => cb((int)e)));
            Assert.Equal("y", NetManager.TournamentInfo.exist_reward);
            Session.Ok(cb => NetManager.ReqGetTournamentReward(e => cb((int)e)));
            Assert.Equal(5000, NetManager.monetary.dn);   // the answer carries the balance
            // Claiming twice is refused with ERROR_USER_TOURNAMENT_19. The server-side checks
            // below confirm the reward went to the winner's account and counted the win.
            Assert.Equal((int)Code.ERROR_USER_TOURNAMENT_19, Session.Call(cb => NetManager.ReqGetTournamentReward(e => cb((int)e))));
            lock (s.Server.Sync)
            {
                Assert.Equal(5000, b.money["dn"]);
                Assert.Equal(5, b.money["rb"]);
                Assert.Equal(1, b.utourn_win);
            }
        }
    }

    [Fact]
    public void OfficialTournamentRegistersOnce()
    {
        using (var s = new Session("Player"))
        {
            RunningGm(s);
            // GM makes the following enter and join requests act on the official tournament, whose
            // tourn_id reads "gm".
            DynamicEnvironment.ToGamePageRegistType = UIHelper.RegistType.GM;
            Session.Ok(cb => NetManager.ReqTournamentEnter(1, e => cb((int)e)));
            NetData.TournamentInfo info = NetManager.TournamentInfo;
            Assert.Equal("gm", info.tourn_id);
            Assert.Equal("n", info.enter_yn);

            int order = 0;
            NetData.TournamentRank rank = null;
            // The entry count and the join order are both 1, since this is the only entrant. A
            // second join fails with ERROR_TOURNAMENT_FAIL_01 and leaves a single entry.
            Session.Ok(cb => NetManager.ReqJoinTournament((e, o, i, r) => { order = o; rank = r; cb((int)e); }));
            Assert.Equal(1, order);
            Assert.Equal(1, rank.entry_cnt);
            Assert.Equal((int)Code.ERROR_TOURNAMENT_FAIL_01, Session.Call(cb => NetManager.ReqJoinTournament((e, o, i, r) => cb((int)e))));
            lock (s.Server.Sync) Assert.Equal(s.Me.seq, s.Server.Gm.entries.Single().seq);
        }
    }

    [Fact]
    public void TournamentRankingsCountHostedTournamentsAndOfficialPoints()
    {
        using (var s = new Session("Host"))
        {
            Account host = s.Me;
            lock (s.Server.Sync) host.money["dn"] = 3000;
            // This gives the host one open user tournament; its hosted count is what the opened
            // ranking's top row reports.
            Create("dn", 3000);
            Account b = s.SignUp("Guest");
            RunningGm(s);
            lock (s.Server.Sync)
            {
                // Both accounts are entered directly on the server, then one match in which the
                // guest finishes first. The official points come out 2 and 1, in that order.
                s.Server.Gm.entries.Add(new TournEntry { seq = b.seq });
                s.Server.Gm.entries.Add(new TournEntry { seq = host.seq });
                s.Server.TournamentMatch(s.Server.Gm, new[] { b.seq, host.seq });
            }

            NetData.TournamentRankingInfo opened = null, official = null;
            // The request is called with false. Of its five rankings, the first (uo) is kept as
            // the user-tournament ranking and the third (gp) as the official points ranking.
            Session.Ok(cb => NetManager.InQueryTournamentTopRanker(false, (e, uo, up, gp, gc, gf) => { opened = uo; official = gp; cb((int)e); }));
            Assert.Equal("Host", opened.top5.Single().ranker_info[0].nickname);
            Assert.Equal(new[] { 2, 1 }, official.top5.Select(r => r.pt));

            System.Collections.Generic.List<NetData.OwnTournamentRank> mine = null;
            NetData.InQueryRank list = null;
            // The own-rank results arrive through the second callback, which does not signal
            // completion; the assertions below expect them to be filled in by the time Ok returns.
            // The list is indexed by RankTournament values.
            Session.Ok(cb => NetManager.InQueryTournamentRank(UIHelper.RankTournament.gm_person, true, 1, (e, r, cp, f) => { list = r; cb((int)e); }, true, (e, own) => mine = own));
            Assert.Equal(new[] { "Guest", "Host" }, list.ranking.Select(r => r.nickname));
            var myOfficial = mine[(int)UIHelper.RankTournament.gm_person];
            // The client is still the guest, who won the only match: first place with 2 points.
            // The guest hosts nothing, so the user_open rank is 0.
            Assert.Equal(1, myOfficial.rank);
            Assert.Equal(2, myOfficial.pt);
            Assert.Equal(0, mine[(int)UIHelper.RankTournament.user_open].rank);
        }
    }

    // A tie: the official tournament's page and its ranking list put the same player first (the lower
    // character number), whoever registered first.
    [Fact]
    public void OfficialTieRanksTheSameOnTheTournamentPageAndTheRankingList()
    {
        using (var s = new Session("Host"))
        {
            Account b = s.SignUp("Guest");
            Tourn gm = RunningGm(s);
            lock (s.Server.Sync)
            {
                gm.entries.Add(new TournEntry { seq = b.seq });
                gm.entries.Add(new TournEntry { seq = s.Me.seq });
                // The same two players play twice in opposite orders. Worked example: each gets 2
                // + 1 = 3, a tie that both views must break the same way.
                s.Server.TournamentMatch(gm, new[] { b.seq, s.Me.seq });
                s.Server.TournamentMatch(gm, new[] { s.Me.seq, b.seq });
            }
            DynamicEnvironment.ToGamePageRegistType = UIHelper.RegistType.GM;
            // The tournament page is entered before asking for its rank, in the same order as the
            // other ranking checks.
            Session.Ok(cb => NetManager.ReqTournamentEnter(1, e => cb((int)e)));
            NetData.TournamentRank page = null;
            Session.Ok(cb => NetManager.ReqTournamentRank(1, (e, r) => { page = r; cb((int)e); }));
            NetData.InQueryRank list = null;
            Session.Ok(cb => NetManager.InQueryTournamentRank(UIHelper.RankTournament.gm_person, true, 1, (e, r, cp, f) => { list = r; cb((int)e); }));
            Assert.Equal(new[] { 3, 3 }, page.ranking.Select(r => r.score));
            Assert.Equal(new[] { "Host", "Guest" }, page.ranking.Select(r => r.nickname));
            Assert.Equal(new[] { "Host", "Guest" }, list.ranking.Select(r => r.nickname));
        }
    }

    [Fact]
    public void WorldTournamentEntersWhileTheOfficialOneRunsAndRanksItsPoints()
    {
        using (var s = new Session("Player"))
        {
            Account b = s.SignUp("Guest");                                       // the client plays as Guest
            RunningGm(s);
            lock (s.Server.Sync)
            {
                // The player wins the one match, so the player has 2 official points and the guest
                // 1. The ranking list shows the player above the guest.
                s.Server.Gm.entries.Add(new TournEntry { seq = b.seq });
                s.Server.Gm.entries.Add(new TournEntry { seq = s.Me.seq });
                s.Server.TournamentMatch(s.Server.Gm, new[] { s.Me.seq, b.seq });
            }
            // wgServer gives the client the world server's address, with ports passed as strings:
            // character takes the world TCP port and play takes the UDP port.
            DynamicEnvironment.RemotServer.wgServer = new Connecter.GameServer.GameServerInformation { host = "127.0.0.1",   // server.php's world server
                character = s.Server.WgTcpPort.ToString(), play = s.Server.UdpPort.ToString() };
            // The badge refresh is what leads IsOpenWorldTournament to report true while the
            // official tournament runs.
            Session.Ok(cb => NetManager.NewBadgeRefresh(e => cb((int)e)));
            Assert.True(NetManager.IsOpenWorldTournament());

            // IsWorldServer is switched on before ReqWorldGameEnter so that request and the ones
            // after it go through the world server.
            DynamicEnvironment.IsWorldServer = true;
            Session.Ok(cb => NetManager.ReqWorldGameEnter(e => cb((int)e)));
            DynamicEnvironment.ToGamePageRegistType = UIHelper.RegistType.GM;
            Session.Ok(cb => NetManager.ReqTournamentEnter(1, e => cb((int)e)));
            // The guest was entered on the server beforehand, so the world page already shows "y".
            Assert.Equal("y", NetManager.TournamentInfo.enter_yn);
            NetData.InQueryRank list = null;
            Session.Ok(cb => NetManager.InQueryTournamentRank(UIHelper.RankWorldTournament.gm_person, true, 1, (e, r, cp, f) => { list = r; cb((int)e); }));
            Assert.Equal(new[] { "Player", "Guest" }, list.ranking.Select(r => r.nickname));
            // The same ranking called with false returns only the friends view.
            Session.Ok(cb => NetManager.InQueryTournamentRank(UIHelper.RankWorldTournament.gm_person, false, 1, (e, r, cp, f) => { list = r; cb((int)e); }));
            Assert.Equal(new[] { "Guest" }, list.ranking.Select(r => r.nickname));  // friends only: the player has none yet
            List<NetData.OwnTournamentRank> mine = null;                           // the world page's own block, by its tabs
            Session.Ok(cb => NetManager.InQueryTournamentOwnRank((e, m) => { mine = m; cb((int)e); }));
            // The guest came second in the match, so the guest's official points are 1.
            Assert.Equal(1, mine[(int)UIHelper.RankWorldTournament.gm_person].pt);

            lock (s.Server.Sync) s.Server.Gm.end = s.Server.Now.AddSeconds(-1);    // the day's matches are over
            // Once the official tournament has ended, entering the world game is refused with
            // ERROR_TOURNAMENT_FAIL_00.
            Assert.Equal((int)Code.ERROR_TOURNAMENT_FAIL_00, Session.Call(cb => NetManager.ReqWorldGameEnter(e => cb((int)e))));
            var udp = new UnityEngine.GameObject("NetUDPController").AddComponent<NetUDPController>();  // leaving the world reads it
            udp.chatHandler = null;                                                // no chat connection in this test
            // Setting this back to false takes the client back out of the world server. The
            // assertion after it expects the same character as before.
            DynamicEnvironment.IsWorldServer = false;
            Assert.Equal(b.seq, NetManager.user.user_seq);                         // back home as the same character
            UnityEngine.Object.Destroy(udp.gameObject);
            // Instance is static, so it is cleared to keep this object out of tests that run
            // later.
            NetUDPController.Instance = null;
        }
    }

    // A UDP client of the game's own NetUDPClient/NetUDPHandler, reading room snapshots with
    // PVPLobby_NetHandler.ConvertDataRoom; it keeps the tournament messages it is sent.
    public class Probe : NetUDPHandler
    {
        /// <summary>
        /// The handlers below add one string each to Got, and tests wait on or assert these
        /// strings.
        /// </summary>
        public readonly List<string> Got = new List<string>();
        public PVPLobby_NetHandler.PVPDataRoom Room;
        public PVPLobby_NetHandler.PVPResult Result;

        public static Probe Connect(Session s, Account a)
        {
            var probe = new UnityEngine.GameObject("probe-" + a.nick).AddComponent<Probe>();
            // Init is given the probe, and the handler methods below are named after the messages
            // they receive.
            probe.netUdpClient = new NetUDPClient().Init(probe);
            // The server is addressed on the loopback at its UDP port. The owner is this account's
            // seq at the client's own local port.
            probe.server = new NetUser(0, new IPEndPoint(IPAddress.Loopback, s.Server.UdpPort), true);
            probe.owner = new NetUser(a.seq, new IPEndPoint(IPAddress.Loopback, probe.netUdpClient.localIPEndPoint.Port), false);
            // Sending a keepalive with the account's ka and waiting for the reply makes sure the
            // server knows this address before the test continues.
            probe.Call("keepalive", new object[] { a.ka }, new[] { probe.server });
            probe.Until(() => probe.Got.Contains("keepalive"));
            return probe;
        }

        /// <summary>
        /// Polls until done() is true, failing after 10 seconds. Each pass advances the engine host
        /// by one sixtieth of a second and sleeps 5 ms so the loop does not spin.
        /// </summary>
        public void Until(System.Func<bool> done)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed.TotalSeconds < 10, "no udp answer");
                UnityEngine.EngineHost.Step(1 / 60f);
                System.Threading.Thread.Sleep(5);
            }
        }

        public override void keepalive(NetMessage m) { Got.Add("keepalive"); }
        /// <summary>
        /// ConvertDataRoom also outputs the join result, so a refused join can be checked through
        /// Result.
        /// </summary>
        public void sJoinRoom(NetMessage m) { Room = PVPLobby_NetHandler.ConvertDataRoom(m, out Result); Got.Add("sJoinRoom"); }
        public void sRoomInfo(NetMessage m) { Room = PVPLobby_NetHandler.ConvertDataRoom(m, out Result); Got.Add("sRoomInfo"); }
        public void bTimerTourn(NetMessage m) { Got.Add("bTimerTourn " + m.Int16); }
        /// <summary>
        /// C# evaluates the operands from left to right, so the fields are read in the order the
        /// message holds them: for example "bPlay 1 &lt;music&gt; 1".
        /// </summary>
        public void bPlay(NetMessage m) { Got.Add("bPlay " + m.UInt8 + " " + m.String + " " + m.String); }
        public void bUtournInvite(NetMessage m) { Got.Add("bUtournInvite " + m.String + " " + m.Int32 + " " + m.String); }
        public void bUtournBanish(NetMessage m) { Got.Add("bUtournBanish " + m.Int32 + " " + m.Int64); }
        /// <summary>
        /// The first field is the result byte; the second is the partner's seq, or -1 when there is
        /// none.
        /// </summary>
        public void bTournTeamMatching(NetMessage m) { Got.Add("bTournTeamMatching " + m.UInt8 + " " + m.Int64); }
        public MultiStage_NetHandler.MultiStageResult End;
        /// <summary>
        /// Only the last PlayEnd result is kept, so tests wait for End to become non-null.
        /// </summary>
        public void Net_PVP_PlayEnd(NetMessage m) { End = new MultiStage_NetHandler.MultiStageResult(m); }
    }

    [Fact]
    public void EntrantsAreMatchedIntoOneRoomThatPlaysAnswersRoomInfoAndScoresTheResult()
    {
        using (var s = new Session("Host"))
        {
            Account host = s.Me, b = s.SignUp("Guest"), c = s.SignUp("Late");
            Tourn t;
            lock (s.Server.Sync)
            {
                // A countdown of 1 lets a match room start quickly once it is full.
                s.Server.TournCountdown = 1;
                // The tournament is built directly on the server with a buff of 150. Only the host
                // and the guest are entered; the third account is not.
                t = new Tourn { id = 7, name = "Cup", mode = 31, buff = 150, host = host.seq, start = s.Server.Now, end = s.Server.Now.AddHours(1), close = s.Server.Now.AddDays(1) };
                t.entries.Add(new TournEntry { seq = host.seq });
                t.entries.Add(new TournEntry { seq = b.seq });
                s.Server.Tourns.Add(t);
            }
            Probe ph = Probe.Connect(s, host), pb = Probe.Connect(s, b), pc = Probe.Connect(s, c);

            pc.Call("qJoinUtourn", new object[] { 7 }, new[] { pc.server });
            pc.Until(() => pc.Got.Contains("sJoinRoom"));
            // The unentered account's join is answered with NOT_TOURNAMENT_JOIN.
            Assert.Equal(PVPLobby_NetHandler.PVPResult.NOT_TOURNAMENT_JOIN, pc.Result);

            ph.Call("qJoinUtourn", new object[] { 7 }, new[] { ph.server });
            ph.Until(() => ph.Got.Contains("sJoinRoom"));
            Assert.Equal(PVPLobby_NetHandler.PVPResult.CLEAR, ph.Result);
            pb.Call("qJoinUtourn", new object[] { 7 }, new[] { pb.server });
            // The room starts once the second entrant joins. The test waits for both players'
            // bPlay before reading the room.
            pb.Until(() => pb.Got.Any(g => g.StartsWith("bPlay")) && ph.Got.Any(g => g.StartsWith("bPlay")));
            string music;                                                  // a song of the data's musicList, picked at random
            lock (s.Server.Sync) music = s.Server.TournRoomOf(b.seq).Room.Music;
            Assert.Contains(music, s.Server.TableRows("musicList").Select(r => r["id"].ToString()));
            Assert.Contains("bPlay 1 " + music + " 1", pb.Got);                // on the data's one stage
            Assert.Contains("bPlay 1 " + music + " 1", ph.Got);
            Assert.Equal(ph.Room.Seq, pb.Room.Seq);
            // The first two seats follow the order in which the players joined: host, then guest.
            Assert.Equal(new[] { host.seq, b.seq }, pb.Room.UserSeq.Take(2));
            Assert.Equal(PVPLobby_NetHandler.PVPDataRoom.ObserverMode.ALL, pb.Room.observerMode);   // open to watchers: the players publish their records
            Assert.Contains("sRoomInfo", ph.Got);
            Assert.Contains("bTimerTourn 0", pb.Got);
            lock (s.Server.Sync) Assert.True(s.Server.TournRoomOf(b.seq).playing);

            // The room answers the generic room messages; the game's end result ranks the match.
            pb.Got.Clear();
            pb.Call("qRoomInfo", new object[0], new[] { pb.server });
            pb.Until(() => pb.Got.Contains("sRoomInfo"));
            Assert.Equal(ph.Room.Seq, pb.Room.Seq);
            Assert.Equal("7", pb.Room.tournId);
            // The byte after the seven shorts matches the number of seq and score pairs that
            // follow: 2 here, 4 in the four-player test.
            var end = new object[] { (short)0, (short)0, (short)0, (short)0, (short)0, (short)0, (short)0,
                (byte)2, host.seq, 100, b.seq, 900, (byte)0, (short)0 };
            pb.Call("Net_PVP_PlayEnd", end, new[] { pb.server });
            ph.Call("Net_PVP_PlayEnd", end, new[] { ph.server });
            // The lambda takes the server lock itself, because it reads an entry the server
            // updates.
            pb.Until(() => { lock (s.Server.Sync) return t.Entry(b.seq).wins == 1; });
            pb.Until(() => pb.End != null);                                           // each is answered with its result
            // The result lists players by score: the guest's 900 above the host's 100.
            Assert.Equal(new[] { b.seq, host.seq }, pb.End.userSeqs);
            Assert.Equal(new[] { 900, 100 }, pb.End.scores);
            ph.Until(() => ph.End != null);
            Assert.Equal(new[] { 3, 1, 50 }, new[] { pb.End.bp, ph.End.bp, pb.End.buff_bp });   // 2 and 1 points at 150 %
            lock (s.Server.Sync)
            {
                Assert.Equal(new[] { 3, 1 }, new[] { t.Entry(b.seq).score, t.Entry(host.seq).score });
                Assert.Equal(1, t.Entry(b.seq).wins);
                Assert.Equal(1, t.Entry(host.seq).games);
                // The client's den must match the server's dn balance.
                Assert.Equal(pb.End.den, b.money["dn"]);
                // Scoring the match closes the room, so no room is found for the guest any more.
                Assert.Null(s.Server.TournRoomOf(b.seq));
            }
            // The probes are GameObjects, so each one is destroyed at the end of the test.
            foreach (Probe p in new[] { ph, pb, pc }) UnityEngine.Object.Destroy(p.gameObject);
        }
    }

    [Fact]
    public void HostInvitesFromTheListPageAndSendsAnEntrantAway()
    {
        using (var s = new Session("Host"))
        {
            Account host = s.Me, b = s.SignUp("Guest"), c = s.SignUp("Other");
            lock (s.Server.Sync)
            {
                // start is one hour away, so this tournament has not started yet when the first
                // banishes are tried.
                var t = new Tourn { id = 8, name = "Cup", password = "pw", host = host.seq, start = s.Server.Now.AddHours(1), end = s.Server.Now.AddHours(2), close = s.Server.Now.AddDays(1) };
                t.entries.Add(new TournEntry { seq = host.seq });
                t.entries.Add(new TournEntry { seq = b.seq });
                s.Server.Tourns.Add(t);
            }
            Probe ph = Probe.Connect(s, host), pb = Probe.Connect(s, b), pc = Probe.Connect(s, c);

            // The other account has not registered with qUtournLobbyKeep yet, so this invite must
            // reach nobody.
            ph.Call("qUtournInvite", new object[] { 8, c.seq }, new[] { ph.server });   // not on the list page: nothing
            ph.Call("keepalive", new object[] { host.ka }, new[] { ph.server });           // answered after the invite
            // The test waits for the second keepalive reply, which guarantees the first invite was
            // already handled.
            ph.Until(() => ph.Got.Count(g => g == "keepalive") >= 2);
            // qUtournLobbyKeep registers the other account on the list page; the keepalive that
            // follows is a barrier in the same way as above.
            pc.Call("qUtournLobbyKeep", new object[0], new[] { pc.server });
            pc.Call("keepalive", new object[] { c.ka }, new[] { pc.server });
            pc.Until(() => pc.Got.Count(g => g == "keepalive") >= 2);
            ph.Call("qUtournInvite", new object[] { 8, c.seq }, new[] { ph.server });
            pc.Until(() => pc.Got.Any(g => g.StartsWith("bUtournInvite")));
            // The invite carries the password, the tournament id and the host's nickname. Exactly
            // one invite arrives, proving the earlier one was dropped.
            Assert.Equal(new[] { "bUtournInvite pw 8 Host" }, pc.Got.Where(g => g.StartsWith("bUtournInvite")));

            pb.Call("qUtournBanish", new object[] { 8, host.seq }, new[] { pb.server });  // only the host sends away
            ph.Call("qUtournBanish", new object[] { 8, b.seq }, new[] { ph.server });
            // A banish is announced both to the host and to the banished guest, and not to the
            // account outside the tournament.
            ph.Until(() => ph.Got.Contains("bUtournBanish 8 " + b.seq) && pb.Got.Contains("bUtournBanish 8 " + b.seq));
            Assert.DoesNotContain(pc.Got, g => g.StartsWith("bUtournBanish"));
            lock (s.Server.Sync) Assert.Equal(new[] { host.seq }, s.Server.Tourns.Single().entries.Select(e => e.seq));
            // start is moved to now and the other account is entered, so the next banish happens
            // after the tournament has started.
            lock (s.Server.Sync) { s.Server.Tourns.Single().start = s.Server.Now; s.Server.Tourns.Single().entries.Add(new TournEntry { seq = c.seq }); }
            ph.Call("qUtournBanish", new object[] { 8, c.seq }, new[] { ph.server });   // and once it has started
            pc.Until(() => pc.Got.Contains("bUtournBanish 8 " + c.seq));
            lock (s.Server.Sync) Assert.Equal(new[] { host.seq }, s.Server.Tourns.Single().entries.Select(e => e.seq));
            foreach (Probe p in new[] { ph, pb, pc }) UnityEngine.Object.Destroy(p.gameObject);
        }
    }

    // An official tournament of couples: a couple waiting is matched (CLEAR with each one's partner), sits in one
    // match room as one team and both earn the team's points; the ranking shows the couple in one row. A player
    // with no couple is refused, and a cancel leaves the queue.
    [Fact]
    public void CoupleTeamMatchingSeatsTheCoupleAsOneTeamThatScoresTogether()
    {
        using (var s = new Session("Mina"))
        {
            Account mina = s.Me, rin = s.SignUp("Rin", "m"), solo = s.SignUp("Solo");
            Tourn gm = RunningGm(s);
            lock (s.Server.Sync)
            {
                // team is set to "c" for the couple tournament, and the two accounts are made each
                // other's couple.
                gm.team = "c";
                mina.couple_seq = rin.seq;
                rin.couple_seq = mina.seq;
                foreach (Account a in new[] { mina, rin, solo }) gm.entries.Add(new TournEntry { seq = a.seq });
                s.Server.TournCountdown = 1;
            }
            Probe pm = Probe.Connect(s, mina), pr = Probe.Connect(s, rin), ps = Probe.Connect(s, solo);
            // Each queue command carries the tournament id "gm" and the byte 5.
            System.Action<Probe, string> ask = (p, cmd) => p.Call(cmd, new object[] { "gm", (byte)5 }, new[] { p.server });
            ask(ps, "qTournTeamMatching");
            ps.Until(() => ps.Got.Contains("bTournTeamMatching 5 -1"));                   // NO_EXIST_COUPLE
            ask(pm, "qTournTeamMatching");
            pm.Until(() => pm.Got.Contains("bTournTeamMatching 1 -1"));                   // WAIT
            // The cancel is not waited on; the partner's request after it is still expected to be
            // answered with WAIT.
            ask(pm, "qTournTeamCancel");
            ask(pr, "qTournTeamMatching");
            pr.Until(() => pr.Got.Contains("bTournTeamMatching 1 -1"));                   // Mina left the queue
            ask(pm, "qTournTeamMatching");
            // Each partner is told the other's seq when the couple is matched.
            pm.Until(() => pm.Got.Contains("bTournTeamMatching 0 " + rin.seq) && pr.Got.Contains("bTournTeamMatching 0 " + mina.seq));
            pm.Until(() => pm.Got.Any(g => g.StartsWith("bPlay")) && pr.Got.Any(g => g.StartsWith("bPlay")));
            Assert.Equal(pm.Room.Seq, pr.Room.Seq);
            Assert.Equal(PVPLobby_NetHandler.PVPDataRoom.TeamMode.TEAM, pr.Room.teamMode);
            // The first two seats are both on team 1.
            Assert.Equal(new byte[] { 1, 1 }, pr.Room.SlotTeamStatus.Take(2));

            // Same result layout as in the room test: two pairs with 900 against 100.
            var end = new object[] { (short)0, (short)0, (short)0, (short)0, (short)0, (short)0, (short)0,
                (byte)2, mina.seq, 100, rin.seq, 900, (byte)0, (short)0 };
            pm.Call("Net_PVP_PlayEnd", end, new[] { pm.server });
            pr.Call("Net_PVP_PlayEnd", end, new[] { pr.server });
            pm.Until(() => pm.End != null && pr.End != null);
            Assert.Equal(new[] { 2, 2 }, new[] { pm.End.bp, pr.End.bp });                 // one team: TEAM_OBTAIN_POINT's 2
            DynamicEnvironment.ToGamePageRegistType = UIHelper.RegistType.GM;
            Session.Ok(cb => NetManager.ReqTournamentEnter(1, e => cb((int)e)));
            NetData.TournamentRank rank = null;
            Session.Ok(cb => NetManager.ReqTournamentRank(1, (e, r) => { rank = r; cb((int)e); }));
            // The couple shares one row, showing both nicknames and one score of 2. The solo
            // player's second nickname is empty, which produces the double space.
            Assert.Equal(new[] { "Mina Rin 2", "Solo  0" }, rank.ranking.Select(r => r.nickname + " " + r.nickname1 + " " + r.score));
            // Both partners' official points (tourn_pt) go up by the team's 2.
            lock (s.Server.Sync) Assert.Equal(new[] { 2, 2 }, new[] { mina.tourn_pt, rin.tourn_pt });
            foreach (Probe p in new[] { pm, pr, ps }) UnityEngine.Object.Destroy(p.gameObject);
        }
    }

    // A two-player team tournament: the pair with the higher total (Mina+Jun 4,455) gets the first place's points, as
    // the stage judges the team win, though Ken has the best single score.
    [Fact]
    public void TwoPlayerTeamsPlaceByTheirTotal()
    {
        using (var s = new Session("Sora"))
        {
            Account[] a = { s.Me, s.SignUp("Ken", "m"), s.SignUp("Mina"), s.SignUp("Jun", "m") };
            Tourn gm = RunningGm(s);
            lock (s.Server.Sync)
            {
                // team is set to "t"; these four players play as two-player teams.
                gm.team = "t";
                foreach (Account x in a) gm.entries.Add(new TournEntry { seq = x.seq });
                s.Server.TournCountdown = 1;
            }
            Probe[] p = a.Select(x => Probe.Connect(s, x)).ToArray();
            foreach (Probe x in p)
            {
                x.Call("qTournTeamMatching", new object[] { "gm", (byte)5 }, new[] { x.server });
                // Each probe waits for its own reply before the next one sends, so the players
                // join the queue in array order.
                x.Until(() => x.Got.Any(g => g.StartsWith("bTournTeamMatching")));     // WAIT, then CLEAR: Sora+Ken, Mina+Jun
            }
            // The test waits until every player has received bPlay.
            foreach (Probe x in p) x.Until(() => x.Got.Any(g => g.StartsWith("bPlay")));
            var end = new object[] { (short)0, (short)0, (short)0, (short)0, (short)0, (short)0, (short)0,
                (byte)4, a[0].seq, 0, a[1].seq, 2700, a[2].seq, 2290, a[3].seq, 2165, (byte)0, (short)0 };
            foreach (Probe x in p) x.Call("Net_PVP_PlayEnd", end, new[] { x.server });
            foreach (Probe x in p) x.Until(() => x.End != null);
            Assert.Equal(new[] { 1, 1, 2, 2 }, p.Select(x => x.End.bp));
            // Each probe is destroyed once the test is done.
            foreach (Probe x in p) UnityEngine.Object.Destroy(x.gameObject);
        }
    }
}
