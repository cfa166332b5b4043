// Stand-in for the game's servers: the dancing hall's party modes on the stage relay — battle party
// (a crew's boss: clears per crew, the reward scaled by them), club (votes and partners) and
// wedding / love party (the couple's clear, the ticket used); and the item shop's crew reset (a crew group's clears).
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    public sealed partial class Account
    {
        public Dictionary<string, int> bt_clears = new Dictionary<string, int>();   // "mode_group_crew" -> boss beaten
    }

    public sealed partial class Server
    {
        /// <summary>The reward's scale by clears before (PVPRoomHelper.BT_DEN_RATE, BT_Other_RATE).</summary>
        static readonly float[] BtDenRate = { 7, 5, 3, 2, 1 }, BtOtherRate = { 4, 3, 2, 1, 0 };

        static string BtList(byte mode) { return mode == 8 ? "battlePartyFamList" : mode == 11 ? "battlePartyCoupleList" : "battlePartyList"; }

        static int BtClears(Account a, byte mode, int group, int crew)
        {
            int n;
            return a.bt_clears.TryGetValue(mode + "_" + group + "_" + crew, out n) ? n : 0;
        }

        // ---- the item shop's crew item ----------------------------------------------------------

        public const int ITEM_BT_BUY_FAIL = 130501, ITEM_BT_PRICE_DIFFERENT = 130502, ITEM_BT_RB_LACK = 130503;

        /// <summary>A crew reset row's mode, as the client reads its id (ItemBattlePartyCrewSlot): "fbt" family, "cbt" couple, else battle party.</summary>
        static byte BtItemMode(string id) { return (byte)(id.Contains("fbt") ? 8 : id.Contains("cbt") ? 11 : 5); }

        /// <summary>The crew reset rows (itemStoreList, item_type 4, the id's digits its crew group) of the mode's
        /// groups where the player has a clear.</summary>
        string[] BtResets(Account a, byte mode)
        {
            return TableRows("itemStoreList").Where(x => I(x, "item_type") == 4).Select(x => S(x, "item_id")).Where(id => BtItemMode(id) == mode)
                .Where(id => a.bt_clears.Any(k => k.Value > 0 && k.Key.StartsWith(mode + "_" + Digits(id) + "_"))).ToArray();
        }

        static int Digits(string id) { int n; return int.TryParse(new string(id.Where(char.IsDigit).ToArray()), out n) ? n : 0; }

        /// <summary>The crews the player can reset: list (battle party), fbt_list (family), cbt_list (couple).</summary>
        [Tcp]
        Obj get_item_battleparty_info(Call c)
        {
            return new Obj { ["list"] = BtResets(c.Acc, 5), ["fbt_list"] = BtResets(c.Acc, 8), ["cbt_list"] = BtResets(c.Acc, 11) };
        }

        /// <summary>items (reset rows), price_r (their sum): each row's revalue is paid in its revalue_type, and the
        /// clears of its crew group are cleared, so the next win pays a first clear's reward.</summary>
        [Tcp]
        Obj set_item_battleparty_reset(Call c)
        {
            Account a = c.Acc;
            JsonData items = c.Req.ContainsKey("items") ? c.Req["items"] : null;
            var ids = Enumerable.Range(0, items != null && items.IsArray ? items.Count : 0).Select(i => items[i].ToString()).ToList();
            if (ids.Count == 0 || ids.Distinct().Count() != ids.Count || ids.Any(id => !BtResets(a, BtItemMode(id)).Contains(id))) throw new Fail(ITEM_BT_BUY_FAIL);
            var rows = ids.Select(id => TableRows("itemStoreList").First(x => S(x, "item_id") == id)).ToList();
            if (rows.Sum(x => I(x, "revalue")) != c.Int("price_r")) throw new Fail(ITEM_BT_PRICE_DIFFERENT);
            var pay = rows.GroupBy(x => S(x, "revalue_type")).ToDictionary(g => g.Key, g => g.Sum(x => I(x, "revalue")));
            if (pay.Any(p => Money(a, p.Key) < p.Value)) throw new Fail(ITEM_BT_RB_LACK);    // the client's one lack code
            foreach (var p in pay) a.money[p.Key] = Money(a, p.Key) - p.Value;
            foreach (string id in ids)
                foreach (string k in a.bt_clears.Keys.Where(k => k.StartsWith(BtItemMode(id) + "_" + Digits(id) + "_")).ToList()) a.bt_clears.Remove(k);
            return null;
        }

        /// <summary>sBtInfo(result 0, crew group, crew, clears of that crew): the room's battle-party crew,
        /// sent on entering and on qBtInfo (the room keeps it for its settings page).</summary>
        void BtInfo(Peer p, Room r) { Send(p, 0, "sBtInfo", (byte)0, r.CrewGroup, r.Crew, BtClears(p.Acc, r.Mode, r.CrewGroup, r.Crew)); }

        [Udp]
        void qBtInfo(UdpMsg m)
        {
            Room r = RoomOf(m.Peer);
            if (r != null) BtInfo(m.Peer, r);
        }

        /// <summary>qBtGroup(group, mode) → sBtGroup(group, n × (crew, clears)): the crews of a group in the mode's list.</summary>
        [Udp]
        void qBtGroup(UdpMsg m)
        {
            byte group = m.U8(), mode = m.U8();
            var a = new List<object> { group };
            var crews = TableRows(BtList(mode)).Where(x => I(x, "crew_group") == group).Select(x => I(x, "crew")).ToList();
            a.Add((byte)crews.Count);
            foreach (int crew in crews) a.AddRange(new object[] { (byte)crew, BtClears(m.Peer.Acc, mode, group, crew) });
            Send(m.Peer, 0, "sBtGroup", a.ToArray());
        }

        /// <summary>Net_PVP_PlayEndBt(xp, perfect, great, cool, bad, miss, n as bytes, n × (seq, score), boss score,
        /// sum, fantastic, grand, sync) → Net_PVP_PlayEnd (BattlePary_NetHandler.BattleResult) once all have
        /// ended: the common result, then won (the players' sum over the boss's score), boss score, sum, bonus
        /// and the three counts. A win pays the crew's base_reward (and the couple crew's base_cp to the couple) scaled by the
        /// player's clears of that crew before (a third and no points to who played without energy; with it, RoomEnergy is spent), and counts one more clear.</summary>
        [Udp]
        void Net_PVP_PlayEndBt(UdpMsg m)
        {
            Room r = RoomOf(m.Peer);
            if (r == null || Resend(r, m.Peer, "Net_PVP_PlayEnd")) return;
            var end = new StageEnd { Counts = Enumerable.Range(0, 7).Select(i => (short)(i < 6 ? m.U8() : 0)).ToArray() };
            for (int n = m.U8(); n > 0; n--) end.Scores[m.I64()] = m.I32();
            end.Boss = m.I32(); m.I32();
            end.Party = new[] { m.I16(), m.I16(), m.I16() };
            List<Peer> players = Ended(r, m.Peer, end);
            if (players == null) return;

            List<long> ranking = Ranking(r);
            int sum = ranking.Sum(s => Score(r, s)), boss = r.Ends.Values.Max(e => e.Boss);
            short[] counts = r.Ends.Values.Select(e => e.Party).OrderByDescending(c => c.Sum(x => x)).First();
            bool won = sum > boss;
            JsonData row = TableRows(BtList(r.Mode)).FirstOrDefault(x => I(x, "crew_group") == r.CrewGroup && I(x, "crew") == r.Crew);
            foreach (Peer p in players)
            {
                Account a = p.Acc;
                int at = System.Math.Min(BtClears(a, r.Mode, r.CrewGroup, r.Crew), BtDenRate.Length - 1);
                bool energy = SpendRoomEnergy(r, a);     // without energy: a third, no points (PVPRoom_Status_UI)
                int den = won ? (int)System.Math.Floor(I(row, "base_reward") * BtDenRate[at]) / (energy ? 1 : 3) : 0;
                int other = won && energy ? (int)System.Math.Floor(I(row, "base_cp") * BtOtherRate[at]) : 0;
                if (won) a.bt_clears[r.Mode + "_" + r.CrewGroup + "_" + r.Crew] = BtClears(a, r.Mode, r.CrewGroup, r.Crew) + 1;
                if (won && r.Mode == 11 && a.couple_lvl > 1 && a.couple_seq > 0) CouplePoints(a, FindBySeq(a.couple_seq), other);
                List<object> res = Result(r, a, ranking, den, 0, 0, r.Mode == 11 ? other : 0, 0);
                res.AddRange(new object[] { (byte)(won ? 1 : 0), boss, sum, 0, counts[0], counts[1], counts[2] });
                Answer(r, p, "Net_PVP_PlayEnd", res);
            }
            Reopen(r);
        }

        // ---- club -------------------------------------------------------------------------------

        /// <summary>qVote(favourite): kept in the room.</summary>
        [Udp]
        void qVote(UdpMsg m)
        {
            Room r = RoomOf(m.Peer);
            if (r != null) r.Votes[m.Peer.Acc.seq] = m.I64();
        }

        /// <summary>qVoteResult, asked every 0.3 s → bVoteResult(4 × (voter, favourite)) once every member has
        /// voted; 5 s after the first ask, who hasn't voted for no one (0). ClubStage keeps the first answer only.</summary>
        [Udp]
        void qVoteResult(UdpMsg m)
        {
            Room r = RoomOf(m.Peer);
            if (r == null) return;
            if (r.FirstVoteAsk == default(System.DateTime)) r.FirstVoteAsk = Now;
            var members = r.Members.Select(p => p.Acc.seq).ToList();
            if (members.Any(s => !r.Votes.ContainsKey(s)) && (Now - r.FirstVoteAsk).TotalSeconds < 5) return;
            var a = new List<object>();
            foreach (long s in members.Take(4))
                a.AddRange(new object[] { s, r.Votes.TryGetValue(s, out long to) ? to : 0L });
            while (a.Count < 8) a.AddRange(new object[] { 0L, 0L });
            Send(m.Peer, 0, "bVoteResult", a.ToArray());
        }

        /// <summary>qPartner(couple number, man) from the lady → bPartner(couple number, man) to the room, when
        /// neither is taken yet.</summary>
        [Udp]
        void qPartner(UdpMsg m)
        {
            Room r = RoomOf(m.Peer);
            byte index = m.U8();
            long man = m.I64(), lady = m.Peer.Acc.seq;
            if (r == null || r.Partners.ContainsKey(lady) || r.Partners.Values.Any(x => x[1] == man)) return;
            r.Partners[lady] = new long[] { index, man };
            ToRoom(r, lady, "bPartner", index, man);
        }

        /// <summary>qPartnerResult → bPartnerResult(4 × (member, couple number, partner); 0, 0 for one left alone).</summary>
        [Udp]
        void qPartnerResult(UdpMsg m)
        {
            Room r = RoomOf(m.Peer);
            if (r == null) return;
            var a = new List<object>();
            foreach (long s in r.Members.Select(p => p.Acc.seq).Take(4))
            {
                long[] pair = r.Partners.TryGetValue(s, out pair) ? pair : r.Partners.Where(x => x.Value[1] == s).Select(x => new[] { x.Value[0], x.Key }).FirstOrDefault();
                a.AddRange(new object[] { s, (byte)(pair == null ? 0 : pair[0]), pair == null ? 0L : pair[1] });
            }
            while (a.Count < 12) a.AddRange(new object[] { 0L, (byte)0, 0L });
            Send(m.Peer, 0, "bPartnerResult", a.ToArray());
        }

        // ---- wedding and love party -------------------------------------------------------------

        /// <summary>qResultWpLp(xp, perfect, great, cool, bad, miss, sync pairs, n as bytes, n × (seq, score)) →
        /// bResultWpLp(1 cleared / 0, seed of the photo layout, n observers) once both have ended: the party
        /// clears when the couple both danced it to its end (nobody left); a clear uses the master's
        /// ticket (p0001 wedding, p0002 love party), and a wedding marries a dating couple.</summary>
        [Udp]
        void qResultWpLp(UdpMsg m)
        {
            Room r = RoomOf(m.Peer);
            if (r == null || Resend(r, m.Peer, "bResultWpLp")) return;
            var end = new StageEnd { Counts = Enumerable.Range(0, 7).Select(i => (short)m.U8()).ToArray() };
            for (int n = m.U8(); n > 0; n--) end.Scores[m.I64()] = m.I32();
            List<Peer> players = Ended(r, m.Peer, end);
            if (players == null) return;

            bool clear = players.Count == 2 && players.All(p => r.Ends.ContainsKey(p.Acc.seq));
            if (clear)
            {
                Account master = r.Slots[r.Master - 1].Acc, other = players.Select(p => p.Acc).First(a => a != master);
                master.items.Remove(r.Mode == 6 ? "p0001" : "p0002");
                if (r.Mode == 6 && master.couple_seq == other.seq && master.couple_lvl <= 1)
                    foreach (Account a in new[] { master, other }) { a.couple_lvl = 2; a.wedding_dt = Now; a.wedding_cnt++; }
            }
            int seed = new System.Random().Next(1000);
            foreach (Peer p in players) Answer(r, p, "bResultWpLp", new List<object> { (byte)(clear ? 1 : 0), seed, (byte)0 });
            Reopen(r);
        }
    }
}
