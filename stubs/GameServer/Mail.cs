// Stand-in for the game's servers: the mail box (gifts waiting to be collected, and notes between
// characters). Gifts are kept per account; the store or an operator puts them there (Give).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    /// <summary>A gift in the mail box (NetData.MailObtainObj fields).</summary>
    public sealed class Gift
    {
        public int gift_seq, gift_qty;
        public string gift_type, gift_id, source1 = "", source2 = "", source3 = "";
        public DateTime expire_dt;
    }

    /// <summary>A note; in the received list user_seq/nickname/sex name the sender, in the sent list the addressee.</summary>
    public sealed class Note
    {
        public int note_seq;
        public long user_seq;
        public string read_yn = "n", nickname, contents, sex, costume_id = "";
        public DateTime send_dt;
    }

    public sealed partial class Account
    {
        public List<Gift> gifts = new List<Gift>();
        public List<Note> notes_in = new List<Note>(), notes_out = new List<Note>();
        public int next_mail = 1;
    }

    public sealed partial class Server
    {
        const int MailPage = 20;
        public const int LETTERBOX_NOTFOUND_USER = 70101, LETTERBOX_CANT_SELF = 70102, LETTERBOX_BLOCK_MSG = 70103,
            LETTERBOX_BLOCK_RECVONLYFRIEND = 70104, LETTERBOX_NOTFOUND_MSG = 70501,
            LETTERBOX_NOTFOUND_GIFT = 70701;

        /// <summary>Puts a gift in the account's mail box, good for `days` (0: a year).</summary>
        public Gift Give(Account a, string type, string id, int qty, string source, int days = 0)
        {
            var g = new Gift { gift_seq = a.next_mail++, gift_type = type, gift_id = id, gift_qty = qty, source1 = source,
                expire_dt = Now.AddDays(days > 0 ? days : 365) };
            a.gifts.Add(g);
            return g;
        }

        /// <summary>Gifts still good, in the asked order ("a": oldest first).</summary>
        List<Gift> Gifts(Account a, string order)
        {
            a.gifts.RemoveAll(g => g.expire_dt <= Now);
            var list = a.gifts.OrderBy(g => g.gift_seq).ToList();
            if (order != "a") list.Reverse();
            return list;
        }

        /// <summary>One page of gifts after last_seq (0: from the start) and the count of all.</summary>
        [Tcp]
        Obj get_gift_list(Call c)
        {
            string order = c.Str("order");
            int last = c.Int("last_seq");
            List<Gift> all = Gifts(c.Acc, order);
            var page = all.SkipWhile(g => last > 0 && g.gift_seq != last).Skip(last > 0 ? 1 : 0).Take(MailPage).ToList();
            return new Obj { ["gift_list"] = page, ["cnt"] = all.Count };
        }

        /// <summary>Collects the gift gift_seq, or with obtain_cnt above 1 that many gifts from it on in the list's
        /// order (energy only with include_en "y"). Grants them and answers the obtain list.</summary>
        [Tcp]
        Obj set_gift_obtain(Call c)
        {
            int seq = c.Int("gift_seq"), count = Math.Max(1, c.Int("obtain_cnt"));
            List<Gift> all = Gifts(c.Acc, c.Str("order"));
            if (!all.Any(g => g.gift_seq == seq)) throw new Fail(LETTERBOX_NOTFOUND_GIFT);
            var taken = all.SkipWhile(g => g.gift_seq != seq)
                .Where(g => g.gift_seq == seq || c.Str("include_en") == "y" || g.gift_type != "energy").Take(count).ToList();
            var obtained = new List<Obj>();
            foreach (Gift g in taken)
            {
                Grant(c.Acc, g.gift_type, g.gift_id, g.gift_qty);
                c.Acc.gifts.Remove(g);
                Did(c.Acc, "gift_get");
                obtained.Add(new Obj { ["type"] = g.gift_type, ["id"] = g.gift_id, ["qty_days"] = g.gift_qty });
            }
            return new Obj { ["obtain_list"] = obtained };
        }

        Obj NoteObj(Note n)
        {
            Account other = FindBySeq(n.user_seq);
            string hair = "", face = "";
            if (other != null) { other.wearing.TryGetValue("w", out hair); other.wearing.TryGetValue("f", out face); }
            return new Obj { ["note_seq"] = n.note_seq, ["user_seq"] = n.user_seq, ["read_yn"] = n.read_yn, ["nickname"] = other?.nick ?? n.nickname,
                ["contents"] = n.contents, ["sex"] = n.sex, ["w"] = hair ?? "", ["f"] = face ?? "", ["costume_id"] = n.costume_id,
                ["send_dt"] = n.send_dt, ["photo"] = new Obj { ["use"] = "n", ["url"] = "", ["profile_public"] = "a" } };
        }

        static IEnumerable<Note> NotePage(List<Note> notes, int last)
        {
            return notes.OrderByDescending(n => n.note_seq).Where(n => last <= 0 || n.note_seq < last).Take(MailPage);
        }

        [Tcp]
        Obj get_note_recv_list(Call c)
        {
            return new Obj { ["recv_list"] = NotePage(c.Acc.notes_in, c.Int("last_seq")).Select(NoteObj).ToList(), ["cnt"] = c.Acc.notes_in.Count };
        }

        /// <summary>The family tab: no command sends a family note (the client has none), so a family has none.</summary>
        [Tcp] Obj get_fam_note_recv_list(Call c) { MyFamily(c, false); return new Obj { ["recv_list"] = new List<Obj>(), ["cnt"] = 0 }; }

        [Tcp]
        Obj get_note_send_list(Call c)
        {
            return new Obj { ["send_list"] = NotePage(c.Acc.notes_out, c.Int("last_seq")).Select(NoteObj).ToList(), ["cnt"] = c.Acc.notes_out.Count };
        }

        /// <summary>A note to a character by nickname, as its note option lets: a copy in its received list and one in the
        /// sender's sent list.</summary>
        [Tcp]
        Obj set_send_note(Call c)
        {
            Account to = FindByNick(c.Need("to_nickname")) ?? throw new Fail(LETTERBOX_NOTFOUND_USER);
            if (to == c.Acc) throw new Fail(LETTERBOX_CANT_SELF);
            string refused = Refused(to, c.Acc, "note");
            if (refused != null) throw new Fail(refused == "x" ? LETTERBOX_BLOCK_MSG : LETTERBOX_BLOCK_RECVONLYFRIEND);
            string text = c.Need("contents"), costume = c.Str("costume_id") ?? "";
            to.notes_in.Add(new Note { note_seq = to.next_mail++, user_seq = c.Acc.seq, nickname = c.Acc.nick, sex = c.Acc.sex,
                contents = text, costume_id = costume, send_dt = Now });
            var sent = new Note { note_seq = c.Acc.next_mail++, user_seq = to.seq, nickname = to.nick, sex = to.sex, read_yn = "y",
                contents = text, costume_id = costume, send_dt = Now };
            c.Acc.notes_out.Add(sent);
            return NoteObj(sent);
        }

        [Tcp]
        Obj set_note_read(Call c)
        {
            Note n = c.Acc.notes_in.FirstOrDefault(x => x.note_seq == c.Int("note_seq")) ?? throw new Fail(LETTERBOX_NOTFOUND_MSG);
            n.read_yn = "y";
            return null;
        }

        /// <summary>Deletes the listed notes from the received and the sent lists.</summary>
        [Tcp]
        Obj set_note_del(Call c)
        {
            var seqs = new HashSet<int>();
            for (int i = 0; c.Req.ContainsKey("notes") && c.Req["notes"].IsArray && i < c.Req["notes"].Count; i++)
                seqs.Add(int.Parse(c.Req["notes"][i].ToString()));
            if (seqs.Count == 0) throw new Fail(Err.FIELD_MISSING);
            c.Acc.notes_in.RemoveAll(n => seqs.Contains(n.note_seq));
            c.Acc.notes_out.RemoveAll(n => seqs.Contains(n.note_seq));
            return null;
        }
    }
}
