// Stand-in for the game's servers: TCP command handlers of the login path and of the state the lobby
// reads. One handler per command, named as the command; each reads or changes the account store.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        // ---- sign-in ---------------------------------------------------------------------------

        /// <summary>The platform account named by the block (made earlier by account.php).</summary>
        Account Named(Call c) { return FindAccount(c.Int("account_type"), c.Str("account_id")); }

        /// <summary>The named account, checked against the auth that account.php handed out.</summary>
        Account Authorized(Call c)
        {
            Account a = Named(c);
            if (a == null) throw new Fail(Err.ACCOUNT_MISSING);
            if (a.auth != (c.Str("auth") ?? "")) throw new Fail(Err.TOKEN_MISSING);
            return a;
        }

        bool Blocked(Account a) { return a.block_reason != null && Now >= a.block_fr && Now < a.block_to; }

        /// <summary>The user record the client keeps (NetData.User fields).</summary>
        Obj UserObj(Account a, bool own = false)
        {
            return SocialFields(a, new Obj
            {
                ["user_seq"] = a.seq, ["nickname"] = a.nick, ["sex"] = a.sex, ["lvl"] = a.lvl, ["exp"] = a.exp, ["max_exp"] = MaxExp(a.lvl),
                ["grade"] = a.grade, ["ment"] = a.ment, ["vip"] = a.vip, ["token"] = a.token, ["ka"] = a.ka,
                ["server_time"] = Now, ["ui_off"] = Options.UiOff, ["s_url"] = "", ["ment_block"] = a.ment_block,
                ["login_plus"] = false, ["last_con"] = 0, ["costume"] = Wearing(a, own), ["deco"] = Deco(a), ["photo"] = PhotoObj(a),
                ["lss"] = CrownStep(a, "s"), ["lsd"] = CrownStep(a, "d"), ["lsb"] = CrownStep(a, "b"), ["lst"] = CrownStep(a, "t"),
            });
        }

        Obj SignIn(Call c, Account a)
        {
            a.token = NewKey(16);
            a.ka = NewKey(8);
            a.login_at = Now;
            c.Acc = a;
            return UserObj(a, true);
        }

        [Tcp(NoToken = true)]
        Obj account_exists(Call c)
        {
            Account a = Named(c);
            return new Obj { ["exists"] = a != null && a.HasCharacter };
        }

        [Tcp(NoToken = true)]
        Obj get_block_info(Call c)
        {
            Account a = Named(c) ?? throw new Fail(Err.ACCOUNT_MISSING);
            return new Obj { ["block_yn"] = Blocked(a) ? "y" : "n", ["reason"] = a.block_reason ?? "", ["fr_dt"] = a.block_fr, ["to_dt"] = a.block_to };
        }

        [Tcp(NoToken = true)]
        Obj signin(Call c)
        {
            Account a = Authorized(c);
            if (!a.HasCharacter) throw new Fail(Err.ACCOUNT_MISSING);
            if (Blocked(a)) throw new Fail(Err.ACCOUNT_BANNED);
            a.secede_at = default(DateTime);
            return SignIn(c, a);
        }

        [Tcp(NoToken = true)]
        Obj signup(Call c)
        {
            Account a = Authorized(c);
            if (a.HasCharacter) throw new Fail(Err.ACCOUNT_DUPLICATE);
            string nick = c.Need("nickname").Trim();
            if (nick.Any(char.IsWhiteSpace)) throw new Fail(Err.NICKNAME_SPACE);
            if (FindByNick(nick) != null) throw new Fail(Err.NICKNAME_DUPLICATE);
            MakeCharacter(a, nick, c.Need("sex"));
            Log("new character {0} '{1}' ({2})", a.seq, a.nick, a.sex);
            return SignIn(c, a);
        }

        [Tcp]
        Obj set_signout(Call c)
        {
            c.Acc.token = null;
            return null;
        }

        [Tcp]
        Obj set_rcmd(Call c)
        {
            Account r = FindByNick(c.Need("rcmd_nick")) ?? throw new Fail(Err.RECOMMENDER_NOT_FOUND);
            if (r == c.Acc || c.Acc.rcmd_seq != 0) throw new Fail(Err.RECOMMENDER_NOT_FOUND1);
            c.Acc.rcmd_seq = r.seq;
            return null;
        }

        // ---- user state ------------------------------------------------------------------------

        [Tcp] Obj get_user_account(Call c) { return UserObj(c.Acc, true); }

        [Tcp]
        Obj get_user_monetary(Call c)
        {
            var o = new Obj();
            foreach (var kv in c.Acc.money) o[kv.Key] = kv.Value;
            return o;
        }

        // The client reads the balance under two names: "real"/"free" (NetStoreManager, RubyInformation) and
        // "ruby" (the date gift store).
        [Tcp] Obj get_user_ruby(Call c) { return new Obj { ["real"] = Money(c.Acc, "rb"), ["free"] = 0, ["ruby"] = Money(c.Acc, "rb") }; }

        [Tcp]
        Obj get_user_energy(Call c)
        {
            int next = RefillEnergy(c.Acc);
            return new Obj { ["energy"] = c.Acc.energy, ["max_energy"] = Options.MaxEnergy, ["next_energy_remain_sec"] = next };
        }

        /// <summary>VIP state; the perks come from the data's vipCondition row of the account's VIP level.</summary>
        [Tcp]
        Obj get_vip(Call c)
        {
            var row = TableRows("vipCondition").FirstOrDefault(r => r.ContainsKey("vip") && r["vip"].ToString() == "vip_" + c.Acc.vip);
            Func<string, int> perk = k => row != null && row.ContainsKey(k) ? int.Parse(row[k].ToString()) : 0;
            return new Obj
            {
                ["vip_title"] = c.Acc.vip_title, ["vip"] = c.Acc.vip, ["stacked"] = c.Acc.stacked, ["macro"] = perk("macro_slot"),
                ["cody"] = perk("cody_slot"), ["friend"] = FriendMax, ["inven"] = 0, ["discount"] = 0, ["discount_deco"] = 0,
                ["nick_color"] = c.Acc.nick_color,
            };
        }

        [Tcp] Obj get_tutorial_status(Call c) { return new Obj { ["status"] = c.Acc.tutorial }; }

        [Tcp]
        Obj set_tutorial_status(Call c)
        {
            string status = c.Need("status");
            if (status.Length != 12 || status.Any(ch => ch != 'y' && ch != 'n')) throw new Fail(Err.FIELD_MISSING);
            c.Acc.tutorial = status;
            return new Obj { ["status"] = status };
        }

        /// <summary>The content marks running now: the server-only contentsMarkList rows (cmark_group: the client's
        /// newmarkList mark_num; badge n, h, e or prob_N) whose fr_dt..to_dt holds now.</summary>
        [Tcp]
        Obj get_contents_mark_info(Call c)
        {
            return new Obj { ["mark_list"] = TableRows("contentsMarkList").Where(r => Date(r, "fr_dt") <= Now && Now < Date(r, "to_dt"))
                .Select(r => new Obj { ["cmark_group"] = N(r, "cmark_group"), ["badge"] = S(r, "badge") }).ToList() };
        }

        // ---- lobby -----------------------------------------------------------------------------

        /// <summary>New-item counters: gifts and unread notes in the mail box, friend requests waiting for me,
        /// period quests ready to be rewarded.</summary>
        [Tcp]
        Obj get_badges(Call c)
        {
            var o = new Obj();
            foreach (string k in new[] { "gift", "note", "friend", "fam_note", "achiev", "achiev_dur", "rank_week", "rank_season",
                "rank_daily", "bm_mission", "gacha_free", "fam_notice", "fashion_enter", "fashion_cnt", "score_battle_h",
                "score_battle_n", "score_battle_e" })
                o[k] = 0;
            o["gift"] = c.Acc.gifts.Count;
            o["note"] = c.Acc.notes_in.Count(n => n.read_yn == "n");
            o["last_nice_time"] = c.Acc.nice_at;
            o["friend"] = Characters.Count(a => Friendship(c.Acc, a) == "s");
            o["fashion_enter"] = Fashion(c.Acc).fashion_costumes.Count > 0 ? 0 : 1;
            o["fashion_cnt"] = c.Acc.fashion_vote_cnt;
            o["achiev_dur"] = DurReady(c.Acc).Count;
            return o;
        }

        /// <summary>Running boosts and timed sales: none are scheduled on this server. The BM mission button
        /// shows while the data lists BM missions; the event stories of the data's rows are open; the mission and
        /// couple-mission events run this week; the guide quest button shows while a guide quest is unpaid.</summary>
        [Tcp]
        Obj get_hottime(Call c)
        {
            return new Obj { ["estory_episodes"] = TableRows("eventStoryList").Select(r => I(r, "episode")).Distinct().ToList(), ["hottime"] = new object[0], ["magic_gacha_list"] = MagicGachas(), ["surprise_store"] = SurpriseWindow(), ["plus_store"] = PlusWindow(), ["iap_acc_event"] = PayEventWindow(), ["roulette"] = RunningRoulettes().Any() ? "y" : "n", ["user_tournament_no"] = UserTournamentNo(c.Acc),
                ["gm_tournament"] = GmOpen(c.Acc), ["wg_tournament"] = GmOpen(c.Acc),
                ["bm_mission"] = TableRows("bmQuestList").Any() ? "y" : "n", ["mission_event"] = EventWindow("missionEventList", "mission_id"),
                ["couple_mission"] = EventWindow("coupleMissionList", "group_id"),
                ["quest"] = GuideQuests(c.Acc).Any(q => (string)q["complete"] == "n") ? new Obj { ["quest_type"] = 0, ["quest"] = 1 } : null };
        }

        /// <summary>The winners the loading screens show: the first of the story (sp), level (exp) and battle (bp)
        /// rankings, the first couple, the first family's members, and the winner of the last finished tournament
        /// of each team kind (with the partner for couples); the list is good until the end of today.</summary>
        [Tcp]
        Obj get_winners(Call c)
        {
            var winners = new List<Obj>();
            Action<string, IEnumerable<Account>, Tourn> add = (type, list, t) => winners.AddRange(list.Select(a =>
            {
                Obj o = Profile(a, c.Acc);
                Family f = FamilyOf(a);
                o["winners_type"] = type;
                o["fam_lvl"] = f != null ? f.lvl : 0;
                o["tourn_type"] = t != null ? t.type : "";
                o["tourn_num"] = t != null ? t.id : 0;
                return o;
            }));
            add("story", Ranked("sp", c.Acc, true).Take(1), null);
            add("level", Ranked("exp", c.Acc, true).Take(1), null);
            add("battle", Ranked("bp", c.Acc, true).Take(1), null);
            add("couple", RankedCouples(c.Acc, true).Take(1).SelectMany(p => p), null);
            add("fam", RankedFamilies().Take(1).SelectMany(Members), null);
            foreach (Tourn t in Tourns.Where(t => t.Winner(Now) != null).GroupBy(t => t.team).Select(g => g.OrderBy(t => t.end).Last()))
            {
                Account w = FindBySeq(t.Winner(Now).seq), partner = t.team == "c" && w != null ? FindBySeq(w.couple_seq) : null;
                add("tourn_" + (t.team == "s" ? "solo" : t.team == "t" ? "team" : t.team == "c" ? "couple" : "fam"), new[] { w, partner }.Where(a => a != null), t);
            }
            return new Obj { ["expire_date"] = Now.Date.AddDays(1), ["winners"] = winners };
        }

        [Tcp] Obj get_fashion_sale(Call c) { return new Obj { ["remain_sec"] = 0, ["fashion_sale"] = 0 }; }

        /// <summary>Attendance: the first call of a day counts the day in the periodic row (type 1) and in
        /// the every-day row (type 4) of the data's attendParamList and grants that day's rewards; new_attend
        /// tells whether a new character's day is still to count (set_new_attend).</summary>
        [Tcp]
        Obj set_attend(Call c)
        {
            Account a = c.Acc;
            bool first = a.attend_at.Date != Now.Date;
            if (first)
            {
                a.attend = AttendDay(a, 1, a.attend);
                a.attend_every = AttendDay(a, 4, a.attend_every);
                a.attend_at = Now;
            }
            return new Obj
            {
                ["this_time"] = first ? "y" : "n", ["cont_att_this_time"] = first ? "y" : "n", ["new_attend"] = NewAttendDue(a) ? "y" : "n",
                ["attend"] = a.attend, ["attend_type"] = 1, ["cont_att_days"] = a.attend_every,
            };
        }

        /// <summary>Next day of one attendance row (wrapping at its length), sending that day's rewards to the mail box
        /// (source "atr", a new character's "natr", as the mail box names them; source2 the attend type).</summary>
        int AttendDay(Account a, int type, int reached)
        {
            var rows = TableRows("attendParamList").Where(r => r["attend_type"].ToString() == type.ToString()).ToList();
            int day = rows.Count == 0 ? reached + 1 : reached % rows.Count + 1;
            foreach (var r in rows.Where(r => r["days"].ToString() == day.ToString()))
                Give(a, r["reward_type"].ToString(), r["reward_id"].ToString(), int.Parse(r["reward_qty"].ToString()), type == 2 ? "natr" : "atr").source2 = type.ToString();
            return day;
        }

        /// <summary>A new character's attendance (the second model, type 2): its first days of attendance count,
        /// one a day, through the days of the type 2 row of attendParamList.</summary>
        bool NewAttendDue(Account a)
        {
            return a.attend_new_at.Date != Now.Date && a.attend_new < TableRows("attendParamList").Count(r => r["attend_type"].ToString() == "2");
        }

        [Tcp]
        Obj set_new_attend(Call c)
        {
            Account a = c.Acc;
            bool due = NewAttendDue(a);
            if (due)
            {
                a.attend_new = AttendDay(a, 2, a.attend_new);
                a.attend_new_at = Now;
            }
            return new Obj { ["this_time"] = due ? "y" : "n", ["new_attend_type"] = 2, ["attend"] = a.attend_new };
        }

        /// <summary>Guide (beginner) quests and the characters that named this one as recommender.</summary>
        [Tcp]
        Obj get_quest_status(Call c)
        {
            return new Obj
            {
                ["quest_status"] = GuideQuests(c.Acc),
                ["rcmd"] = Accounts.Where(x => x.HasCharacter && x.rcmd_seq == c.Acc.seq)
                    .Select(x => new Obj { ["user_seq"] = x.seq, ["lvl"] = x.lvl, ["nickname"] = x.nick, ["deco_n"] = "" }).ToList(),
            };
        }


        // A new player's decorations: none worn, no rank marks.
        static Obj Deco()
        {
            var deco = new Obj { ["nice_r"] = 0, ["score_r"] = 0 };
            foreach (string key in new[] { "p", "r", "u", "n", "k", "h", "i", "j", "g", "nice_s", "score_m" }) deco[key] = "";
            return deco;
        }
    }
}
