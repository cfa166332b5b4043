/*
 * Runs the couple features end to end through one test Session, which holds both a server and a
 * client. NetManager calls go out as the client, and each test checks the callback's result and
 * then the server-side Account, always under s.Server.Sync. An account added with SignUp becomes
 * the client's current user, as the money checks on `other` show, and FriendTests.As is called
 * before any step that must run as Mina. AskCouple and Couple set up a pairing without the client:
 * the first feeds a qCouple message into the server's UDP handler table, and the second writes
 * couple_seq on both accounts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using GameLib;
using GameServer;
using Xunit;

public class CoupleTests
{
    /// <summary>What the server does on a UDP qCouple from `from` (as sent by the chat handler's Request_Couple).</summary>
    static void AskCouple(Session s, Account from, Account to)
    {
        // The payload is the target's seq as BitConverter bytes, in machine byte order, and the
        // Peer names `from` as the sender with a loopback endpoint. The handler is looked up by
        // name in UdpCommands and run while the server lock is held.
        var m = new UdpMsg(BitConverter.GetBytes(to.seq)) { Cmd = "qCouple", Peer = new Peer { Acc = from, EndPoint = new IPEndPoint(IPAddress.Loopback, 9) } };
        lock (s.Server.Sync) s.Server.UdpCommands["qCouple"](m);
    }

    [Fact]
    public void RequestAcceptAndBreak()
    {
        using (var s = new Session("Mina"))
        {
            Account other = s.SignUp("Other", "m");
            // Both levels are set to Server.CoupleLevel first. RequestRules shows that a request
            // between accounts left at their sign-up level is not kept.
            lock (s.Server.Sync) s.Me.lvl = other.lvl = Server.CoupleLevel;
            AskCouple(s, other, s.Me);
            // The request is sent twice, yet the list read below must hold exactly one entry from
            // Other, so a repeated request does not add a second one.
            AskCouple(s, other, s.Me);
            // SignUp left the client signed in as Other, so it switches to Mina to read the
            // requests made to her.
            FriendTests.As(s.Me);

            List<NetData.Friend> asking = null;
            // Reads page 1 of the requests made to Mina; Single() throws if the duplicate request
            // had been stored.
            Session.Ok(cb => NetManager.InQueryRecCoupleMe(1, (e, list) => { asking = list; cb((int)e); }));
            Assert.Equal("Other", asking.Single().nickname);
            // Accepting links both sides: Other's server record now points at Mina.
            Session.Ok(cb => NetManager.RequestAcceptCouple(other.seq, e => cb((int)e)));
            lock (s.Server.Sync) Assert.Equal(s.Me.seq, other.couple_seq);
            // Mina is entered again so that NetManager.user is read afresh before its couple_seq
            // is checked.
            FriendTests.As(s.Me);
            Assert.Equal(other.seq, NetManager.user.couple_seq);
            List<NetData.CoupleInQuery> info = null;
            // Opening Other's couple profile fills both info and NetManager.coupleUser.
            Session.Ok(cb => NetManager.CoupleOnEnterRequest(other.seq, false, (e, i) => { info = i; cb((int)e); }));
            Assert.True(info.Single().IsCouple);
            Assert.Equal("Other", NetManager.coupleUser.nickname);
            // The gift list shows the partner (no friend) first, and leaves the friend list as it is.
            var gift = new UnityEngine.GameObject("gift").AddComponent<ExtendScrollGiftFriend>();
            // With a grid of one row by one column, gridMaxAmount counts single entries, so the 1
            // below is the partner alone while invenFriends stays empty.
            gift.GetComponent<ScrollGrid>().columRowAmount = gift.GetComponent<ScrollGrid>().columColAmount = 1;
            gift.SetCondition(string.Empty, null);
            Assert.Equal(1, gift.gridMaxAmount);
            Assert.Empty(NetManager.invenFriends);

            // The break clears couple_seq on the client's user and on Other's server record. A
            // second break finds no partner and fails with ERROR_COUPLE_NOT_ALEADY3.
            Session.Ok(cb => NetManager.CoupleBreak(e => cb((int)e)));
            Assert.Equal(0, NetManager.user.couple_seq);
            lock (s.Server.Sync) Assert.Equal(0, other.couple_seq);
            Assert.Equal(NetManager.ErrorCode.ERROR_COUPLE_NOT_ALEADY3, (NetManager.ErrorCode)Session.Call(cb => NetManager.CoupleBreak(e => cb((int)e))));
        }
    }

    [Fact]
    public void RequestRules()
    {
        using (var s = new Session("Mina"))
        {
            Account other = s.SignUp("Other", "m");
            // Levels stay as SignUp left them, and the request leaves nothing in Mina's
            // couple_reqs.
            AskCouple(s, other, s.Me);
            lock (s.Server.Sync) Assert.Empty(s.Me.couple_reqs);
            // The client is still Other. Accepting Mina's seq, for which no request exists, fails
            // with ERROR_COUPLE_APPLICATION_02.
            Assert.Equal(NetManager.ErrorCode.ERROR_COUPLE_APPLICATION_02, (NetManager.ErrorCode)Session.Call(cb => NetManager.RequestAcceptCouple(s.Me.seq, e => cb((int)e))));
        }
    }

    [Fact]
    public void RingBuyWearAndRules()
    {
        using (var s = new Session("Mina"))
        {
            Account other = s.SignUp("Other", "m");
            // Before any pairing, buying a ring fails with ERROR_COUPLERING_NOT_ALEADY_01.
            Assert.Equal(NetManager.ErrorCode.ERROR_COUPLERING_NOT_ALEADY_01, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqPurchaseCoupleRing("ring_g01", "grade", e => cb((int)e))));
            // Pairs the two directly and gives Other, the client's current account, exactly 100
            // rubies.
            lock (s.Server.Sync) { other.couple_seq = s.Me.seq; s.Me.couple_seq = other.seq; other.money["rb"] = 100; }
            // ring_g02 is refused for grade. ring_g01 then takes all 100 rubies, which leaves rb
            // at 0.
            Assert.Equal(NetManager.ErrorCode.ERROR_COUPLERING_GRADE_LACK, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqPurchaseCoupleRing("ring_g02", "grade", e => cb((int)e))));
            Session.Ok(cb => NetManager.ReqPurchaseCoupleRing("ring_g01", "grade", e => cb((int)e)));
            Assert.Equal(0, NetManager.monetary.rb);
            Session.Ok(cb => NetManager.ReqEquipCoupleRing("ring_g01", "grade", e => cb((int)e)));
            List<NetData.CoupleRing> rings = null;
            List<NetData.CoupleInQuery> info = null;
            Session.Ok(cb => NetManager.ReqInqueryCoupleRingList(0, (e, r, i) => { rings = r; info = i; cb((int)e); }));
            Assert.Equal("ring_g01", rings.Single().ring_id);
            Assert.Equal("ring_g01", info.Single().ring_id);
            // A grade ring's enchant is paid in money alone: the client opens it with no couple storage list.
            lock (s.Server.Sync) other.money["dn"] = 500;
            // The enchant spends all 500 den and puts the grade ring at level 1, stored under the
            // key "grade/ring_g01" on Other's rings.
            Session.Ok(cb => NetManager.ReqEnchantCoupleRing("ring_g01", "grade", 0, false, (e, ok, n) => cb((int)e)));
            lock (s.Server.Sync) Assert.Equal(1, other.rings["grade/ring_g01"]);
            Assert.Equal(0, NetManager.monetary.dn);
            // The first unequip succeeds. A second one finds no ring worn and fails with
            // ERROR_COUPLERING_NONEXISTENT_03, and Other's ring_id reads as the empty string.
            Session.Ok(cb => NetManager.ReqUnequipCoupleRing(e => cb((int)e)));
            Assert.Equal(NetManager.ErrorCode.ERROR_COUPLERING_NONEXISTENT_03, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqUnequipCoupleRing(e => cb((int)e))));
            lock (s.Server.Sync) Assert.Equal("", other.ring_id);
        }
    }

    /// <summary>
    /// Pairs a new account with Mina by writing couple_seq on both records, which skips the request
    /// and accept flow. The new account stays the client's user, so the caller acts as the partner.
    /// </summary>
    static Account Couple(Session s, string nick = "Other")
    {
        Account other = s.SignUp(nick, "m");
        lock (s.Server.Sync) { other.couple_seq = s.Me.seq; s.Me.couple_seq = other.seq; }
        return other;
    }

    [Fact]
    public void KissDaysMarryAndRaiseTheGrade()
    {
        using (var s = new Session("Mina"))
        {
            Account other = Couple(s);
            // Both kiss counts start at 4, one short of the fifth kiss day.
            lock (s.Server.Sync) other.kisspt = s.Me.kisspt = 4;
            Session.Ok(cb => NetManager.CoupleSendKiss(e => cb((int)e)));
            // A second kiss on the same day is refused with ERROR_COUPLE_ALEADY_KISS.
            Assert.Equal(NetManager.ErrorCode.ERROR_COUPLE_ALEADY_KISS, (NetManager.ErrorCode)Session.Call(cb => NetManager.CoupleSendKiss(e => cb((int)e))));
            Session.Ok(cb => NetManager.UpdateMentCouple("Together", e => cb((int)e)));
            // Mina reads the couple info: kisspt still reads 4 after Other's one-sided kiss, and
            // IsRecivedKiss is set.
            FriendTests.As(s.Me);
            List<NetData.CoupleInQuery> info = null;
            Session.Ok(cb => NetManager.CoupleInformation(0, (e, i) => { info = i; cb((int)e); }));
            Assert.Equal(4, info[0].kisspt);
            Assert.True(info[0].IsRecivedKiss);
            Assert.Equal("Together", info[0].couple_ment);
            // The fifth kiss day marries the couple; married kiss days earn min(kisspt + 1, 5) + grade - 1 points
            // and l0002's 20 points raise the grade to 3.
            Session.Ok(cb => NetManager.CoupleSendKiss(e => cb((int)e)));
            // After the marriage the grade is 2. Both exp values are set to 14, Mina's kiss_at is
            // moved back a day and Other's is set to now, so that only Mina's kiss is still due
            // today.
            lock (s.Server.Sync) { Assert.Equal(2, other.couple_lvl); other.couple_exp = s.Me.couple_exp = 14; other.kiss_at = s.Me.kiss_at = DateTime.Now.AddDays(-1); other.kiss_at = DateTime.Now; }
            Session.Ok(cb => NetManager.CoupleInformation(0, (e, i) => { info = i; cb((int)e); }));
            Assert.Equal(14, info[0].couple_exp);
            // Mina's kiss completes the day. With kisspt at 4 or above the points are min(5, 5) +
            // 2 - 1 = 6, so exp goes from 14 to 20 and the grade goes from 2 to 3 on both records.
            Session.Ok(cb => NetManager.CoupleSendKiss(e => cb((int)e)));
            Session.Ok(cb => NetManager.CoupleInformation(0, (e, i) => { info = i; cb((int)e); }));
            Assert.Equal(3, info[0].couple_lvl);
            Assert.Equal(20, info[0].couple_exp);
            lock (s.Server.Sync) Assert.Equal(3, other.couple_lvl);
        }
    }

    [Fact]
    public void CoupleNameFirstFreeThenForRubies()
    {
        using (var s = new Session("Mina"))
        {
            // With no partner, renaming fails with ERROR_COUPLE_NOT_1.
            Assert.Equal(NetManager.ErrorCode.ERROR_COUPLE_NOT_1, (NetManager.ErrorCode)Session.Call(cb => NetManager.UpdateCoupleNickName("", "Stars", e => cb((int)e))));
            Account other = Couple(s);
            // The first name is free when the old name is empty. A later call that passes an empty
            // old name is refused, and one that passes the right old name without rubies fails
            // with ERROR_COUPLE_RUBY_01.
            Session.Ok(cb => NetManager.UpdateCoupleNickName("", "Stars", e => cb((int)e)));
            Assert.Equal(NetManager.ErrorCode.ERROR_COUPLE_NICKNAME_01, (NetManager.ErrorCode)Session.Call(cb => NetManager.UpdateCoupleNickName("", "Moons", e => cb((int)e))));
            Assert.Equal(NetManager.ErrorCode.ERROR_COUPLE_RUBY_01, (NetManager.ErrorCode)Session.Call(cb => NetManager.UpdateCoupleNickName("Stars", "Moons", e => cb((int)e))));
            // Exactly Server.CoupleNickRb is granted, so the paid rename leaves rb at 0. The new
            // name then shows on Mina's record too, though Other paid for it.
            lock (s.Server.Sync) other.money["rb"] = Server.CoupleNickRb;
            Session.Ok(cb => NetManager.UpdateCoupleNickName("Stars", "Moons", e => cb((int)e)));
            Assert.Equal(0, NetManager.monetary.rb);
            List<NetData.CoupleInQuery> info = null;
            Session.Ok(cb => NetManager.CoupleInformation(0, (e, i) => { info = i; cb((int)e); }));
            Assert.Equal("Moons", info[0].couple_nickname);
            lock (s.Server.Sync) Assert.Equal("Moons", s.Me.couple_nickname);
        }
    }

    [Fact]
    public void MaterialsSellToTheBankBook()
    {
        using (var s = new Session("Mina"))
        {
            // Single is unpaired, so the storage list fails with ERROR_COUPLE_NOT_2.
            s.SignUp("Single", "m");
            Assert.Equal(NetManager.ErrorCode.ERROR_COUPLE_NOT_2, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqCoupleStorageList("a", 1, (e, l) => cb((int)e))));
            Account other = Couple(s);
            // The stones are granted to Mina, yet Other's storage list shows all 5, so couple
            // materials are shared between partners.
            lock (s.Server.Sync) s.Server.Grant(s.Me, "ringmt", "mt_stone1", 5);
            List<NetData.CoupleStorageData> items = null;
            Session.Ok(cb => NetManager.ReqCoupleStorageList("STICKY", 1, (e, l) => { items = l; cb((int)e); }));
            Assert.Equal(5, items.Single(i => i.item_id == "mt_stone1").amount);
            // Selling 6 of the 5 stones fails with ERROR_COUPLE_RING_02. Selling 2 pays 20 hc, 10
            // per stone, into Mina's couple_money and leaves 3 stones.
            Assert.Equal(NetManager.ErrorCode.ERROR_COUPLE_RING_02, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqSellCoupleItem("mt_stone1", 6, (e, r) => cb((int)e))));
            NetData.SellCoupleItemInfo sold = null;
            Session.Ok(cb => NetManager.ReqSellCoupleItem("mt_stone1", 2, (e, r) => { sold = r; cb((int)e); }));
            Assert.Equal("hc", sold.result_monetary);
            Assert.Equal(20, sold.result_amount);
            NetData.CoupleBankBookData book = null;
            // Other made the sale, yet the bank book's nickname2 reads Mina, and its one entry
            // carries the 20.
            Session.Ok(cb => NetManager.ReqGetCoupleBankBookHistory("", "desc", 0, (e, b) => { book = b; cb((int)e); }));
            Assert.Equal("Mina", book.book.nickname2);
            Assert.Equal(20, book.list.Single().amount);
            lock (s.Server.Sync) { Assert.Equal(20, s.Me.couple_money["hc"]); Assert.Equal(3, s.Me.couple_items["mt_stone1"]); }
        }
    }

    [Fact]
    public void TenMaterialsOfAGradeMakeOneOfTheNext()
    {
        using (var s = new Session("Mina"))
        {
            Account other = Couple(s);
            // Other gets 200 den and 25 grade-one stones; the stones land in the shared couple
            // store.
            lock (s.Server.Sync) { other.money["dn"] = 200; s.Server.Grant(other, "ringmt", "mt_stone1", 25); }
            NetData.UpgradeCoupleItemInfo made = null;
            // Two upgrades use 20 stones, 10 each, for 2 mt_stone2, leaving 5 mt_stone1 and 0 den.
            Session.Ok(cb => NetManager.ReqUpgradeCoupleItem("mt_stone1", "dn", 200, 2, (e, r) => { made = r; cb((int)e); }));
            Assert.Equal("mt_stone2", made.result_item);
            Assert.Equal(2, made.result_amount);
            Assert.Equal(0, NetManager.monetary.dn);
            // With 5 stones and no den left, one more upgrade fails with ERROR_COUPLE_RING_06.
            Assert.Equal(NetManager.ErrorCode.ERROR_COUPLE_RING_06, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqUpgradeCoupleItem("mt_stone1", "dn", 100, 1, (e, r) => cb((int)e))));
            // The counts are read from Mina's couple_items, the store that the grant to Other fed.
            lock (s.Server.Sync) { Assert.Equal(5, s.Me.couple_items["mt_stone1"]); Assert.Equal(2, s.Me.couple_items["mt_stone2"]); }
        }
    }

    [Fact]
    public void SpecialRingAndEnchant()
    {
        using (var s = new Session("Mina"))
        {
            Account other = Couple(s);
            // With 3000 den and only 2 stones, the first special ring purchase fails with
            // ERROR_COUPLE_RING_08.
            lock (s.Server.Sync) { other.money["dn"] = 3000; s.Server.Grant(other, "ringmt", "mt_stone1", 2); }
            Assert.Equal(NetManager.ErrorCode.ERROR_COUPLE_RING_08, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqPurchaseCoupleSpecialRing("ring_s01", e => cb((int)e))));
            // Three more stones make 5. The purchase then takes 1000 den (3000 to 2000), and
            // buying the same ring again fails with ERROR_COUPLE_RING_09.
            lock (s.Server.Sync) s.Server.Grant(other, "ringmt", "mt_stone1", 3);
            Session.Ok(cb => NetManager.ReqPurchaseCoupleSpecialRing("ring_s01", e => cb((int)e)));
            Assert.Equal(2000, NetManager.monetary.dn);
            Assert.Equal(NetManager.ErrorCode.ERROR_COUPLE_RING_09, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqPurchaseCoupleSpecialRing("ring_s01", e => cb((int)e))));
            // An enchant sent as level 1 while the ring is at 0 fails with
            // ERROR_COUPLERING_SYNC_00, so the level passed must match the server's. From 0 it
            // succeeds to 1 for another 1000 den, and from 1 it hits ERROR_COUPLERING_MAXGRADE.
            Assert.Equal(NetManager.ErrorCode.ERROR_COUPLERING_SYNC_00, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqEnchantCoupleRing("ring_s01", "special", 1, false, (e, ok, n) => cb((int)e))));
            bool success = false; int enchant = 0;
            Session.Ok(cb => NetManager.ReqEnchantCoupleRing("ring_s01", "special", 0, false, (e, ok, n) => { success = ok; enchant = n; cb((int)e); }));
            Assert.True(success);
            Assert.Equal(1, enchant);
            Assert.Equal(1000, NetManager.monetary.dn);
            Assert.Equal(NetManager.ErrorCode.ERROR_COUPLERING_MAXGRADE, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqEnchantCoupleRing("ring_s01", "special", 1, false, (e, ok, n) => cb((int)e))));
            lock (s.Server.Sync) { Assert.Equal(1, other.rings["special/ring_s01"]); Assert.Equal(0, s.Me.couple_items["mt_stone1"]); }
        }
    }

    [Fact]
    public void BreakRecordAndItsReset()
    {
        using (var s = new Session("Mina"))
        {
            Account other = Couple(s);
            // The client is Other, so Other breaks up. InQueryDivorce on Other's seq returns Mina
            // as ex_nick, with today's date.
            Session.Ok(cb => NetManager.CoupleBreak(e => cb((int)e)));
            NetData.DivorceResult ex = null;
            Session.Ok(cb => NetManager.InQueryDivorce(other.seq, (e, r) => { ex = r; cb((int)e); }));
            Assert.Equal("Mina", ex.ex_nick);
            Assert.Equal(DateTime.Now.Date, ex.break_dt.Date);
            // Resetting the break record needs Server.CoupleExResetRb rubies. Paid exactly, rb
            // ends at 0, and Other's ex_seq is cleared while Mina's still points at Other.
            Assert.Equal(NetManager.ErrorCode.ERROR_DIVORCE_INITIALIZE_RUBY_LACK, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqCoupleBreakResest(e => cb((int)e))));
            lock (s.Server.Sync) other.money["rb"] = Server.CoupleExResetRb;
            Session.Ok(cb => NetManager.ReqCoupleBreakResest(e => cb((int)e)));
            Assert.Equal(0, NetManager.monetary.rb);
            lock (s.Server.Sync) { Assert.Equal(0, other.ex_seq); Assert.Equal(other.seq, s.Me.ex_seq); }
            // The partner who did not break up is told once, with who did.
            Func<bool> notice = () => { bool told = false; Session.Ok(cb => NetManager.ReqCoupleBreakNotice((e, b) => { told = b; cb((int)e); })); return told; };
            Assert.False(notice());
            FriendTests.As(s.Me);
            Assert.True(notice());
            Assert.False(notice());
        }
    }
}
