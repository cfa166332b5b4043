// Stand-in for the game's servers: likes ("nice") between players, the monthly likes ranking
// (season yyyyMM, ended by the calendar as the score battle's week is) and fan service (gifts back to
// today's fans, FanServiceCost den each).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public sealed partial class Account
    {
        public long nice, nice_a;                     // likes this season and all-time
        public string nice_season = "";
        public Dictionary<string, long> nice_past = new Dictionary<string, long>();  // likes of finished seasons, by season
        public DateTime nice_at;                      // when this character last liked someone
        public List<long> fans = new List<long>();    // who liked this character on fan_day (once per like)
        public List<long> fans_served = new List<long>();
        public DateTime fan_day;
    }

    public sealed partial class Server
    {
        // The client's cooldown (PopPeerDetail: 6 h) and gift price (UIDefine.FANSERVICE_GOODS_COST), and
        // PopMyFan's MAX_SENDABLE.
        public const int NiceCooldownSeconds = 21600, FanServiceCost = 10, FanServiceMax = 50;
        public const int FRIEND_COOLTIME = 40302, VOTE_SERVICE_SEND = 60901, VOTE_SERVICE_NOT_USER = 60902,
            VOTE_SERVICE_GOODSSHORTAGE = 60903, VOTE_ALLSERVICE_GOODSSHORTAGE = 61001, VOTE_ALLSERVICE_NOT_USER = 61002;

        string Season { get { return Now.ToString("yyyyMM"); } }

        long SeasonNice(Account a) { return a.nice_season == Season ? a.nice : 0; }

        void FanDay(Account a)
        {
            if (a.fan_day.Date == Now.Date) return;
            a.fans.Clear();
            a.fans_served.Clear();
            a.fan_day = Now;
        }

        List<Account> NiceRanked(string season) { return Characters.Where(a => NiceIn(a, season) > 0).OrderByDescending(a => NiceIn(a, season)).ThenBy(a => a.seq).ToList(); }

        /// <summary>The season a ranking asks for (none: the running one).</summary>
        string NiceSeasonAsked(Call c) { string s = c.Str("season"); return string.IsNullOrEmpty(s) ? Season : s; }

        long NiceIn(Account a, string season)
        {
            long n;
            return a.nice_season == season ? a.nice : a.nice_past.TryGetValue(season, out n) ? n : 0;
        }

        /// <summary>The seasons that ended with likes for this character, newest first.</summary>
        List<string> NiceSeasonsEnded(Account a)
        {
            return a.nice_past.Keys.Concat(new[] { a.nice_season }).Where(s => s != Season && NiceIn(a, s) > 0).Distinct().OrderByDescending(s => s).ToList();
        }

        /// <summary>This character's place in a finished season, ordered as NiceRanked orders (0: none).</summary>
        int NicePlace(Account a, string season)
        {
            if (season == Season || NiceIn(a, season) <= 0) return 0;
            return NiceRanked(season).IndexOf(a) + 1;
        }

        [Tcp]
        Obj set_user_nice(Call c)
        {
            Account to = FindBySeq(c.Long("to_user"));
            if (to == null || to == c.Acc) throw new Fail(Err.FIELD_MISSING);
            if ((Now - c.Acc.nice_at).TotalSeconds < NiceCooldownSeconds) throw new Fail(FRIEND_COOLTIME);
            Like(c.Acc, to);
            return null;
        }

        void Like(Account from, Account to)
        {
            from.nice_at = Now;
            if (to.nice_season != Season)
            {
                if (to.nice > 0) to.nice_past[to.nice_season] = to.nice;
                to.nice = 0;
                to.nice_season = Season;
            }
            to.nice++;
            to.nice_a++;
            FanDay(to);
            to.fans.Add(from.seq);
        }

        /// <summary>qNice(character) from a hall history card → sNice(character, NiceResult: 0 liked, 1 within the
        /// cooldown, 2 oneself), as set_user_nice likes.</summary>
        [Udp]
        void qNice(UdpMsg m)
        {
            Account me = m.Peer.Acc, to = FindBySeq(m.I64());
            if (to == null) return;
            byte result = to == me ? (byte)2 : (Now - me.nice_at).TotalSeconds < NiceCooldownSeconds ? (byte)1 : (byte)0;
            if (result == 0) { Like(me, to); SaveState(); }
            Send(m.Peer, 0, "sNice", to.seq, result);
        }

        [Tcp] Obj get_nice_season(Call c) { return new Obj { ["seasons"] = new[] { Now.AddMonths(-1).ToString("yyyyMM"), Season } }; }

        [Tcp]
        Obj get_nice_rank_top5(Call c)
        {
            string s = NiceSeasonAsked(c);
            return new Obj { ["season"] = s, ["top5"] = NiceRanked(s).Take(5).Select(a => { Obj o = Profile(a, c.Acc); o["nice"] = NiceIn(a, s); return o; }).ToList() };
        }

        [Tcp]
        Obj get_nice_rank_list(Call c)
        {
            int page = Math.Max(1, c.Int("page"));
            string s = NiceSeasonAsked(c);
            return new Obj { ["page"] = page, ["ranking"] = NiceRanked(s).Select((a, i) => { Obj o = Ranker(a, i + 1, 0); o.Remove("pt"); o["nice"] = NiceIn(a, s); return o; })
                .Skip((page - 1) * RankPage).Take(RankPage).ToList() };
        }

        [Tcp]
        Obj get_my_nice(Call c)
        {
            FanDay(c.Acc);
            return new Obj { ["rank"] = NiceRanked(Season).IndexOf(c.Acc) + 1, ["accumulate"] = c.Acc.nice_a, ["today"] = c.Acc.fans.Count,
                ["fs_enable"] = c.Acc.fans.Distinct().Count(s => !c.Acc.fans_served.Contains(s)) };
        }

        [Tcp]
        Obj get_my_fan(Call c)
        {
            FanDay(c.Acc);
            int page = Math.Max(1, c.Int("page"));
            var list = c.Acc.fans.Distinct().Select(FindBySeq).Where(a => a != null).Select(a =>
            {
                Obj o = Ranker(a, 0, 0);
                o.Remove("rank"); o.Remove("pt");
                o["nice"] = SeasonNice(a);
                o["today_nice"] = c.Acc.fans.Count(s => s == a.seq);
                o["enable_fs"] = c.Acc.fans_served.Contains(a.seq) ? "n" : "y";
                return o;
            });
            return new Obj { ["page"] = page, ["my_fans"] = list.Skip((page - 1) * RankPage).Take(RankPage).ToList() };
        }

        /// <summary>Sends today's fans a gift of FanServiceCost den each, paid by me.</summary>
        List<long> ServeFans(Account me, IEnumerable<Account> fans, int shortage)
        {
            var list = fans.ToList();
            if (Money(me, "dn") < FanServiceCost * list.Count) throw new Fail(shortage);
            foreach (Account fan in list)
            {
                me.money["dn"] = Money(me, "dn") - FanServiceCost;
                Grant(fan, "money", "dn", FanServiceCost);
                me.fans_served.Add(fan.seq);
            }
            return list.Select(a => a.seq).ToList();
        }

        [Tcp]
        Obj set_my_fan_service(Call c)
        {
            FanDay(c.Acc);
            long seq = c.Long("to_user");
            if (!c.Acc.fans.Contains(seq)) throw new Fail(VOTE_SERVICE_NOT_USER);
            if (c.Acc.fans_served.Contains(seq)) throw new Fail(VOTE_SERVICE_SEND);
            ServeFans(c.Acc, new[] { FindBySeq(seq) }, VOTE_SERVICE_GOODSSHORTAGE);
            return null;
        }

        [Tcp]
        Obj set_my_fan_service_bulk(Call c)
        {
            FanDay(c.Acc);
            var open = c.Acc.fans.Distinct().Where(s => !c.Acc.fans_served.Contains(s)).Select(FindBySeq).Where(a => a != null).Take(FanServiceMax).ToList();
            if (open.Count == 0) throw new Fail(VOTE_ALLSERVICE_NOT_USER);
            List<long> served = ServeFans(c.Acc, open, VOTE_ALLSERVICE_GOODSSHORTAGE);
            return new Obj { ["spent_dn"] = FanServiceCost * served.Count, ["to_users"] = served };
        }
    }
}
