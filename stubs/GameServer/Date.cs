using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    // The dating room of the dancing hall (UDP): blind-date matching, the couple proposal and its
    // answer, gifts and photo messages passed to the partner. Kept in memory only.
    public sealed partial class Account
    {
        public Dictionary<string, int> date_bought = new Dictionary<string, int>();   // date store prod id → times bought
    }

    public sealed partial class Server
    {
        readonly List<Peer> dateWaiting = new List<Peer>();
        readonly Dictionary<long, long> datePartner = new Dictionary<long, long>();   // character → date partner
        readonly Dictionary<long, byte[]> dateInfo = new Dictionary<long, byte[]>();   // character → its matching choices (1-based)
        readonly List<string> dateGifts = new List<string>();                          // bought, not yet shown: "buyer:type:id:amount"
        readonly Dictionary<string, byte[]> datePhotos = new Dictionary<string, byte[]>(); // photo/date_SEQ_N.jpg → JPEG
        int nextDate = 1, nextDatePhoto = 1;
        public const int DateInfoPrice = 100;   // rubies to see the partner's choices (the client's own price)

        /// <summary>qDateMatching(category choices) → sDateWaiting; when another character waits, both get
        /// bDateSuccess(partner) and bDateJoinRoom(date number, 0 (may buy), male, female).</summary>
        [Udp]
        void qDateMatching(UdpMsg m)
        {
            dateInfo[m.Peer.Acc.seq] = m.Bytes(6);
            dateWaiting.RemoveAll(p => p.Acc == m.Peer.Acc);
            Send(m.Peer, 0, "sDateWaiting");
            Peer other = dateWaiting.FirstOrDefault(p => LivePeers.Contains(p));
            if (other == null) { dateWaiting.Add(m.Peer); return; }
            dateWaiting.Remove(other);
            Peer[] pair = new[] { m.Peer, other }.OrderBy(p => p.Acc.sex == "m" ? 0 : 1).ToArray();
            int date = nextDate++;
            foreach (Peer p in pair)
            {
                Peer partner = p == m.Peer ? other : m.Peer;
                datePartner[p.Acc.seq] = partner.Acc.seq;
                Send(p, 0, "bDateSuccess", partner.Acc.seq);
                Send(p, 0, "bDateJoinRoom", date, (byte)0, pair[0].Acc.seq, pair[1].Acc.seq);
            }
        }

        [Udp]
        void qDateCancel(UdpMsg m) { dateWaiting.RemoveAll(p => p.Acc == m.Peer.Acc); }

        /// <summary>The date partner's live clients, when seq is the sender's partner.</summary>
        IEnumerable<Peer> DatePartner(Peer me, long seq)
        {
            long partner;
            if (!datePartner.TryGetValue(me.Acc.seq, out partner) || partner != seq) return new Peer[0];
            return LivePeers.Where(p => p.Acc.seq == seq).ToList();
        }

        /// <summary>qDateCouple(partner): one in a couple gets sDateCoupleAlready; else the partner is asked
        /// (a couple request in its couple_reqs, bDateCouple(asker, 1 when the partner is in a couple)) and
        /// the asker gets sDateCouple(0), or 1 when the partner is not on the date.</summary>
        [Udp]
        void qDateCouple(UdpMsg m)
        {
            if (m.Peer.Acc.couple_seq > 0) { Send(m.Peer, 0, "sDateCoupleAlready"); return; }
            AskDateCouple(m.Peer, m.I64());
        }

        /// <summary>qReDateCouple(partner): the proposal again from one in a couple, who leaves it on a yes.</summary>
        [Udp]
        void qReDateCouple(UdpMsg m) { AskDateCouple(m.Peer, m.I64()); }

        void AskDateCouple(Peer me, long seq)
        {
            Account to = FindBySeq(seq);
            var partners = DatePartner(me, seq);
            if (to == null || !partners.Any()) { Send(me, 0, "sDateCouple", (byte)1); return; }
            if (!to.couple_reqs.Contains(me.Acc.seq)) to.couple_reqs.Add(me.Acc.seq);
            foreach (Peer p in partners) Send(p, me.Acc.seq, "bDateCouple", me.Acc.seq, (byte)(to.couple_seq > 0 ? 1 : 0));
            Send(me, 0, "sDateCouple", (byte)0);
        }

        /// <summary>qDateCoupleRes(asker, 1 yes / 0 no): the request is taken from couple_reqs; on a yes both
        /// leave any couple they are in and become one. sDateCoupleRes(0) to the answerer (2 when no request
        /// is left), bDateCoupleRes(1 a couple / 0 refused) to the asker.</summary>
        [Udp]
        void qDateCoupleRes(UdpMsg m)
        {
            Account me = m.Peer.Acc, from = FindBySeq(m.I64());
            bool yes = m.U8() == 1;
            if (from == null || !me.couple_reqs.Remove(from.seq)) { Send(m.Peer, 0, "sDateCoupleRes", (byte)2); return; }
            if (yes)
            {
                foreach (Account a in new[] { me, from })
                {
                    Account old = a.couple_seq > 0 ? FindBySeq(a.couple_seq) : null;
                    if (old != null && old.couple_seq == a.seq) old.couple_seq = 0;
                    a.couple_seq = a == from ? me.seq : from.seq;
                    a.couple_dt = Now;
                    a.couple_ment = "";
                    a.kisspt = 0;
                    a.couple_cnt++;
                }
                NewCouple(me, from);
            }
            Send(m.Peer, 0, "sDateCoupleRes", (byte)0);
            foreach (Peer p in DatePartner(m.Peer, from.seq)) Send(p, me.seq, "bDateCoupleRes", (byte)(yes ? 1 : 0));
        }

        /// <summary>Leaving a date ends it: both get bQuit (slot, team, beginner, master, next slot and team) and leaves too.</summary>
        void LeaveDate(Peer me)
        {
            long seq;
            if (!datePartner.TryGetValue(me.Acc.seq, out seq)) return;
            foreach (Peer p in DatePartner(me, seq).Concat(new[] { me })) Send(p, me.Acc.seq, "bQuit", (byte)0, (byte)0, (byte)0, (byte)0, (byte)0, (byte)0);
            datePartner.Remove(me.Acc.seq);
            datePartner.Remove(seq);
        }

        /// <summary>qDateMsgPhoto(partner, picture url, text, colour) → bDateMsgPhoto(partner, url, text, colour) to both:
        /// the client files a photo under the other one when the seq is its own.</summary>
        [Udp]
        void qDateMsgPhoto(UdpMsg m)
        {
            long seq = m.I64();
            string path = m.Str(), text = m.Str();
            byte colour = m.U8();
            var partners = DatePartner(m.Peer, seq).ToList();
            if (partners.Count == 0) return;
            foreach (Peer p in partners.Concat(new[] { m.Peer })) Send(p, m.Peer.Acc.seq, "bDateMsgPhoto", seq, path, text, colour);
        }

        /// <summary>set_date_photo(content_type, photo: base64 JPEG) → url where the picture is served (memory only).</summary>
        [Tcp]
        Obj set_date_photo(Call c)
        {
            byte[] jpeg;
            try { jpeg = Convert.FromBase64String(c.Str("photo") ?? ""); } catch (FormatException) { throw new Fail(PROFILE_IMAGE_ENCODE); }
            if (jpeg.Length == 0) throw new Fail(PROFILE_NO_IMAGE);
            string path = "photo/date_" + c.Acc.seq + "_" + nextDatePhoto++ + ".jpg";
            datePhotos["/" + path] = jpeg;
            return new Obj { ["url"] = BaseUrl + path };
        }

        byte[] DatePhoto(string path) { byte[] b; return datePhotos.TryGetValue(path, out b) ? b : null; }

        /// <summary>get_date_user_info(date_user_seq): the date partner's matching choices (NetData.DateUserInfo),
        /// for DateInfoPrice rubies unless the two are a couple.</summary>
        [Tcp]
        Obj get_date_user_info(Call c)
        {
            long seq = c.Long("date_user_seq"), partner;
            byte[] info;
            if (!datePartner.TryGetValue(c.Acc.seq, out partner) || partner != seq || !dateInfo.TryGetValue(seq, out info)) throw new Fail(Err.FIELD_MISSING);
            int price = c.Acc.couple_seq == seq ? 0 : DateInfoPrice;   // a couple made on the date sees it free (PVPUINetController.SuccessCouple)
            if (Money(c.Acc, "rb") < price) throw new Fail(StoreErr.GOODS_SHORTAGE);
            c.Acc.money["rb"] = Money(c.Acc, "rb") - price;
            var o = new Obj { ["is_me"] = false };
            string[] keys = { "age", "blood", "region", "interest", "play", "connection" };
            for (int i = 0; i < keys.Length; i++) o[keys[i]] = i < info.Length ? info[i] : 0;
            return o;
        }

        // ---- date gift store: the server-only dateStoreList rows, stock_max per character when stock_cond is set ----

        int DateBought(Account a, string id) { int n; return a.date_bought.TryGetValue(id, out n) ? n : 0; }

        /// <summary>The gift store (NetData.DateStoreProduct); free_cnt the bonus rubies, which the stand-in keeps none of.</summary>
        [Tcp]
        Obj get_date_store_list(Call c)
        {
            return new Obj
            {
                ["free_cnt"] = 0,
                ["item_list"] = TableRows("dateStoreList").Select(r => new Obj
                {
                    ["prod_id"] = S(r, "prod_id"), ["stock_type"] = S(r, "stock_type"), ["stock_id"] = S(r, "stock_id"), ["monetary"] = S(r, "monetary"),
                    ["price"] = N(r, "price"), ["stock_cond"] = N(r, "stock_cond"), ["stock_max"] = N(r, "stock_max"), ["stock_amount"] = N(r, "stock_amount"),
                    ["cnt"] = DateBought(c.Acc, S(r, "prod_id")),
                }).ToList(),
            };
        }

        /// <summary>set_date_store_purchase(to_user_seq, prod_id): the buyer pays the row's price and the date partner
        /// gets the gift in its mail box; the gift may then be shown to the partner once (qDateGiftPopUp).</summary>
        [Tcp]
        Obj set_date_store_purchase(Call c)
        {
            Account a = c.Acc, to = FindBySeq(c.Long("to_user_seq"));
            string id = c.Need("prod_id");
            long partner;
            if (to == null || !datePartner.TryGetValue(a.seq, out partner) || partner != to.seq) throw new Fail(Err.FIELD_MISSING);
            JsonData row = TableRows("dateStoreList").FirstOrDefault(r => S(r, "prod_id") == id);
            if (row == null) throw new Fail(StoreErr.CUBE_SHOP_NOT_FIND);
            if (N(row, "stock_cond") != 0 && DateBought(a, id) >= N(row, "stock_max")) throw new Fail(StoreErr.CUBE_SHOP_COUNT_EXCESS);
            string pay = S(row, "monetary"), type = S(row, "stock_type"), stock = S(row, "stock_id");
            if (Money(a, pay) < N(row, "price")) throw new Fail(StoreErr.GOODS_SHORTAGE);
            a.money[pay] = Money(a, pay) - N(row, "price");
            a.date_bought[id] = DateBought(a, id) + 1;
            Give(to, type, stock, N(row, "stock_amount"), a.nick);
            dateGifts.Add(a.seq + ":" + type + ":" + stock + ":" + N(row, "stock_amount"));
            return null;
        }

        /// <summary>qDateGiftPopUp(partner, type, id, amount) → bDateGiftPopUp(type, id, amount) to the partner, for a gift bought for it.</summary>
        [Udp]
        void qDateGiftPopUp(UdpMsg m)
        {
            long seq = m.I64();
            string type = m.Str(), id = m.Str();
            int amount = m.I32();
            if (!dateGifts.Remove(m.Peer.Acc.seq + ":" + type + ":" + id + ":" + amount)) return;
            foreach (Peer p in DatePartner(m.Peer, seq)) Send(p, m.Peer.Acc.seq, "bDateGiftPopUp", type, id, amount);
        }
    }
}
