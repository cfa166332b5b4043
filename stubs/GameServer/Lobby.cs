// Stand-in for the game's servers: the lobby's profile commands (comment, nickname), settings, VIP
// options and coupon codes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    /// <summary>A discount coupon held (NetData.Coupon fields).</summary>
    public sealed class Coupon
    {
        public int coupon_seq;
        public string coupon_id;
        public DateTime expire_dt, possession_dt, reg_dt;
    }

    public sealed partial class Account
    {
        public Dictionary<string, string> config = new Dictionary<string, string>();
        public string vip_title = "n";
        public DateTime secede_at;   // when the withdrawal was reserved (set_secede_reserve); a sign-in cancels it
        public int nick_color, next_coupon = 1;
        public List<string> coupon_codes = new List<string>();   // codes this account has used
        public List<Coupon> coupons = new List<Coupon>();
        public string photo_use = "n", photo = "", photo_public = "a";   // the profile photo (base64 JPEG) as sent
        public int photo_no;
    }

    public sealed partial class Server
    {
        /// <summary>A nickname change costs this many rubies (the client's PopChangeName shows the same price).</summary>
        public const int NickPrice = 100, NickMax = 15;
        public const int NICKNAME_DUPLICATE_1 = 11501, SHORTAGE_RUBY_0 = 11502, PROFILE_BLOCK = 10601;

        /// <summary>The profile comment; refused while the profile is blocked (the block's end is the message).</summary>
        [Tcp]
        Obj set_ment(Call c)
        {
            if (Now < c.Acc.ment_block) return Refuse(PROFILE_BLOCK, c.Acc.ment_block.ToString(Json.DateFormat));
            c.Acc.ment = c.Str("ment") ?? "";
            return null;
        }

        /// <summary>Fails with a message the client reads (NetMsgResBlock.messages).</summary>
        static Obj Refuse(int code, string message)
        {
            var f = new Fail(code);
            f.Data["message"] = message;
            throw f;
        }

        /// <summary>A new nickname for NickPrice rubies: free of spaces, at most NickMax long, not taken.</summary>
        [Tcp]
        Obj set_nick_modify(Call c)
        {
            string nick = c.Need("nickname").Trim();
            if (nick.Any(char.IsWhiteSpace)) throw new Fail(Err.NICKNAME_SPACE);
            if (nick.Length > NickMax) throw new Fail(Err.FIELD_MISSING);
            Account other = FindByNick(nick);
            if (other != null) throw new Fail(NICKNAME_DUPLICATE_1);
            if (Money(c.Acc, "rb") < NickPrice) throw new Fail(SHORTAGE_RUBY_0);
            c.Acc.money["rb"] = Money(c.Acc, "rb") - NickPrice;
            c.Acc.nick = nick;
            return null;
        }

        /// <summary>A new nickname for a nickname ticket (the mail box's ticket/ni gift gift_seq) in place of the rubies, by the
        /// same rules; the ticket leaves the mail box (the client reloads the list, it does not collect the gift).</summary>
        [Tcp]
        Obj set_gift_nick_modify_ticket(Call c)
        {
            Gift ticket = Gifts(c.Acc, "a").FirstOrDefault(g => g.gift_seq == c.Int("gift_seq") && g.gift_type == "ticket" && g.gift_id == "ni")
                ?? throw new Fail(LETTERBOX_NOTFOUND_GIFT);
            string nick = c.Need("nickname").Trim();
            if (nick.Any(char.IsWhiteSpace)) throw new Fail(Err.NICKNAME_SPACE);
            if (nick.Length > NickMax) throw new Fail(Err.FIELD_MISSING);
            if (FindByNick(nick) != null) throw new Fail(NICKNAME_DUPLICATE_1);
            c.Acc.gifts.Remove(ticket);
            c.Acc.nick = nick;
            return null;
        }

        // Settings (NetData.GameConfig): receive options a/f/x, push options y/n (set_config sends them as Y/N).
        static readonly string[] RecvKeys = { "whisp", "note", "invite" }, PushKeys = { "notice", "night", "gift", "energy", "profile" };

        /// <summary>The addressee's receive option ("whisp", "note" or "invite") when it turns the sender away:
        /// "x" (no one) or "f" (friends only, and the sender is none); null when it lets the sender through.</summary>
        string Refused(Account to, Account from, string key)
        {
            string v;
            return !to.config.TryGetValue(key, out v) || v == "a" || v == "f" && Friendship(to, from) == "f" ? null : v;
        }

        [Tcp]
        Obj get_config(Call c)
        {
            var o = new Obj();
            foreach (string k in RecvKeys.Concat(PushKeys))
            {
                string v;
                o[k] = c.Acc.config.TryGetValue(k, out v) ? v : RecvKeys.Contains(k) ? "a" : "y";
            }
            return o;
        }

        [Tcp]
        Obj set_config(Call c)
        {
            var sent = RecvKeys.Concat(PushKeys).ToDictionary(k => k, k => c.Need(k).ToLowerInvariant());
            if (RecvKeys.Any(k => !"afx".Contains(sent[k]) || sent[k].Length != 1) || PushKeys.Any(k => sent[k] != "y" && sent[k] != "n"))
                throw new Fail(Err.FIELD_MISSING);
            c.Acc.config = sent;
            return null;
        }

        /// <summary>Shows or hides the VIP mark ("y"/"n").</summary>
        [Tcp]
        Obj set_vip_title(Call c)
        {
            string v = c.Need("vip_title");
            if (v != "y" && v != "n") throw new Fail(Err.FIELD_MISSING);
            c.Acc.vip_title = v;
            return null;
        }

        /// <summary>Nickname colour: one of the client's NICK_COLOR_TAG (9), open from the first VIP level
        /// whose vipCondition row counts that many colours (none counting it: open to all, as the client reads it).</summary>
        [Tcp]
        Obj set_vip_nick_color(Call c)
        {
            int idx = c.Int("nick_color");
            var need = TableRows("vipCondition").Where(r => int.Parse(r["nick_color"].ToString()) >= idx + 1).Select(r => int.Parse(r["vip"].ToString().Substring(4)));
            if (idx < 0 || idx >= 9 || (need.Any() && need.Min() > c.Acc.vip)) throw new Fail(Err.FIELD_MISSING);
            c.Acc.nick_color = idx;
            return null;
        }

        public const int COUPON_EMPTY = 80501, COUPON_ALREADY_USE = 80502;

        /// <summary>A coupon code (the operator's --coupons list, CODE=type:id:qty): once per account, its
        /// reward goes to the mail box.</summary>
        [Tcp]
        Obj set_use_coupon(Call c)
        {
            string code = c.Need("couponNum").Trim().ToUpperInvariant();
            string[] reward = (Options.Coupons ?? "").Split(';').Select(e => e.Split('='))
                .Where(e => e.Length == 2 && e[0].Trim().ToUpperInvariant() == code).Select(e => e[1].Split(':')).FirstOrDefault(r => r.Length == 3);
            if (reward == null) throw new Fail(COUPON_EMPTY);
            if (c.Acc.coupon_codes.Contains(code)) throw new Fail(COUPON_ALREADY_USE);
            c.Acc.coupon_codes.Add(code);
            Give(c.Acc, reward[0], reward[1], int.Parse(reward[2]), "cpn");   // the client's source code for a coupon gift
            return null;
        }

        /// <summary>Discount coupons held and still good.</summary>
        [Tcp]
        Obj get_user_coupons(Call c)
        {
            c.Acc.coupons.RemoveAll(x => x.expire_dt <= Now);
            return new Obj { ["coupon_list"] = c.Acc.coupons };
        }

        public const int PROFILE_NO_IMAGE = 12701, PROFILE_IMAGE_ENCODE = 12703;

        /// <summary>The profile photo (NetData.Photo); its image is served at its url.</summary>
        Obj PhotoObj(Account a)
        {
            return new Obj { ["use"] = a.photo_use, ["url"] = a.photo_use == "y" ? BaseUrl + "photo/" + a.seq + "_" + a.photo_no + ".jpg" : "",
                ["profile_public"] = a.photo_public };
        }

        /// <summary>Uses the sent photo ("Y", base64 JPEG) or the avatar ("N"); refused while the profile is blocked.</summary>
        [Tcp]
        Obj set_photo(Call c)
        {
            if (Now < c.Acc.ment_block) return Refuse(PROFILE_BLOCK, c.Acc.ment_block.ToString(Json.DateFormat));
            bool use = c.Need("use") == "Y";
            if (use)
            {
                string photo = c.Str("photo") ?? "";
                if (photo == "") throw new Fail(PROFILE_NO_IMAGE);
                try { Convert.FromBase64String(photo); } catch (FormatException) { throw new Fail(PROFILE_IMAGE_ENCODE); }
                c.Acc.photo = photo;
                c.Acc.photo_no++;
            }
            c.Acc.photo_use = use ? "y" : "n";
            return new Obj { ["url"] = PhotoObj(c.Acc)["url"] };
        }

        /// <summary>Who sees the photo: a (all), f (friends), m (me).</summary>
        [Tcp]
        Obj set_profile_public(Call c)
        {
            string v = c.Need("profile_public");
            if (v != "a" && v != "f" && v != "m") throw new Fail(Err.FIELD_MISSING);
            c.Acc.photo_public = v;
            return null;
        }

        /// <summary>The image at a photo url (photo/SEQ_NO.jpg, and SEQ_NO_L.jpg, the large one a card asks: NetImagePool.ConvertUrl),
        /// while that photo is in use.</summary>
        byte[] PhotoFile(string path)
        {
            string[] key = path.Substring("/photo/".Length).Replace("_L.jpg", ".jpg").Replace(".jpg", "").Split('_');
            Account a = key.Length == 2 ? Accounts.FirstOrDefault(x => x.HasCharacter && x.seq.ToString() == key[0]) : null;
            return a != null && a.photo_use == "y" && a.photo_no.ToString() == key[1] ? Convert.FromBase64String(a.photo) : null;
        }

        /// <summary>Reserves the account's withdrawal; as the client tells (out_warning2), the account is kept and a
        /// sign-in in that time cancels it.</summary>
        [Tcp]
        Obj set_secede_reserve(Call c)
        {
            c.Acc.secede_at = Now;
            return new Obj();
        }
    }
}
