/*
 * Runs the family features from the client's side. Found seeds the creation fee and creates a
 * family through the client, and the other tests build on it: they sign up a second account and
 * switch with FriendTests.As when the master must act. Results are checked both in the callbacks
 * and on the server's Family and Account objects under Sync. One test runs two sessions over the
 * same state file to show that a family does not carry over a restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameLib;
using GameServer;
using Xunit;

public class FamilyTests
{
    /// <summary>
    /// `a` must be the client's current account, because only its money is set here and the create
    /// call goes out as the client. The fee is given exactly, so den ends at 0. With confirm "n",
    /// later joins are accepted at once; with "y" they wait for approval.
    /// </summary>
    internal static void Found(Session s, Account a, string name, string confirm)
    {
        lock (s.Server.Sync) a.money["dn"] = Server.FamCreateFee;
        Session.Ok(cb => NetManager.ReqCreateFAM(name, confirm, new[] { 2 }, e => cb((int)e)));
    }

    [Fact]
    public void FoundFindJoinAndMembers()
    {
        using (var s = new Session("Mina"))
        {
            Found(s, s.Me, "Stars", "n");
            Assert.True(NetManager.user.fam_seq > 0);
            Assert.Equal(0, NetManager.monetary.dn);

            s.SignUp("Other");
            List<NetData.Fam> found = null;
            // Searching "sta" in category 2 finds Stars, so the match ignores case and accepts
            // part of the name; Single() requires it to be the only result.
            Session.Ok(cb => NetManager.ReqRecommandFAM(new[] { 2 }, "sta", (e, list) => { found = list; cb((int)e); }));
            string joined = null;
            // Stars was founded with "n", so the join takes effect at once and the reply is "y".
            Session.Ok(cb => NetManager.ReqSendJoinFam(found.Single().fam_seq, (e, r) => { joined = r; cb((int)e); }));
            Assert.Equal("y", joined);

            List<NetData.FamInfo> info = null;
            List<NetData.Friend> members = null;
            Session.Ok(cb => NetManager.ReqFAM_MemberWithInfo(-1, true, (e, i, m, t) => { info = i; members = m; cb((int)e); }));
            Assert.Equal("Stars", info.Single().fam_nm);
            // Members come founder first, then the joiner, and the founder reads auth 0 in this
            // list.
            Assert.Equal(new[] { "Mina", "Other" }, members.Select(m => m.nickname));
            Assert.Equal(0, members[0].auth);
            // The family's history holds two entries after the founding and one join.
            lock (s.Server.Sync) Assert.Equal(2, s.Server.Families.Single().history.Count);
        }
    }

    // Families live in memory: after a restart (the same state file) a family founded anew, numbered 1 again,
    // has its founder alone, not the members of the family 1 lost with the restart.
    [Fact]
    public void ARestartLeavesNoOneInAFamilyTheyDidNotJoin()
    {
        // A unique temp path keeps this test's state file apart, and finally deletes it even when
        // an assert fails.
        string state = Path.Combine(Path.GetTempPath(), "fam-" + Guid.NewGuid().ToString("N") + ".json");
        try
        {
            using (var s = new Session("Mina", state: state))
            {
                Found(s, s.Me, "Stars", "n");
                s.SignUp("Other");
                Session.Ok(cb => NetManager.ReqSendJoinFam(s.Me.fam_seq, (e, r) => cb((int)e)));
            }
            // The second session starts from the file the first one left. Sora's new family must
            // list Sora alone.
            using (var s = new Session("Sora", state: state))
            {
                Found(s, s.Me, "Dancers", "n");
                List<NetData.Friend> members = null;
                Session.Ok(cb => NetManager.ReqFAM_MemberWithInfo(-1, true, (e, i, m, t) => { members = m; cb((int)e); }));
                Assert.Equal(new[] { "Sora" }, members.Select(m => m.nickname));
            }
        }
        finally { File.Delete(state); }
    }

    [Fact]
    public void FoundRulesApprovalAndLeave()
    {
        using (var s = new Session("Mina"))
        {
            // Without the fee, creation fails with ERROR_FAM_DEN_LACK.
            Assert.Equal(NetManager.ErrorCode.ERROR_FAM_DEN_LACK, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqCreateFAM("Stars", "y", new[] { 1 }, e => cb((int)e))));
            Found(s, s.Me, "Stars", "y");
            Account other = s.SignUp("Other");
            lock (s.Server.Sync) other.money["dn"] = Server.FamCreateFee;
            // "stars" clashes with "Stars", so family names are compared ignoring case.
            Assert.Equal(NetManager.ErrorCode.ERROR_FAM_NAME_DUPLICATE, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqCreateFAM("stars", "n", new[] { 1 }, e => cb((int)e))));
            string joined = null;
            // Stars needs approval ("y"), so the join waits and replies "n". Other is not yet a
            // member and cannot read the waiting list.
            Session.Ok(cb => NetManager.ReqSendJoinFam(s.Me.fam_seq, (e, r) => { joined = r; cb((int)e); }));
            Assert.Equal("n", joined);
            Assert.Equal(NetManager.ErrorCode.ERROR_FAM_NOT_FOUND, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqWaitFAMUserList((e, l, t) => cb((int)e))));

            FriendTests.As(s.Me);
            List<NetData.Friend> waiting = null;
            Session.Ok(cb => NetManager.ReqWaitFAMUserList((e, l, t) => { waiting = l; cb((int)e); }));
            // Mina accepts the one waiting seq, which makes Other a member. Mina, the master, is
            // then refused leave with ERROR_FAM_NOT_CHANGE, while Other may leave.
            Session.Ok(cb => NetManager.ReqAcceptFamMember(new[] { waiting.Single().user_seq }, e => cb((int)e)));
            lock (s.Server.Sync) Assert.Equal(s.Me.fam_seq, other.fam_seq);
            Assert.Equal(NetManager.ErrorCode.ERROR_FAM_NOT_CHANGE, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqSendLeaveFam(e => cb((int)e))));

            FriendTests.As(other);
            Session.Ok(cb => NetManager.ReqSendLeaveFam(e => cb((int)e)));
            lock (s.Server.Sync) Assert.Equal(0, other.fam_seq);
        }
    }

    [Fact]
    public void AttendOncePerDay()
    {
        using (var s = new Session("Mina"))
        {
            Found(s, s.Me, "Stars", "n");
            NetData.FamAttend first = null, again = null;
            // A second check-in on the same day still succeeds but reads this_time "n". The status
            // then counts one today and one done.
            Session.Ok(cb => NetManager.ReqSetAttend((e, a) => { first = a; cb((int)e); }));
            Session.Ok(cb => NetManager.ReqSetAttend((e, a) => { again = a; cb((int)e); }));
            Assert.Equal("y", first.this_time);
            Assert.Equal("n", again.this_time);
            NetData.FamAttendStatus status = null;
            Session.Ok(cb => NetManager.ReqInqueryAttendFam((e, a) => { status = a; cb((int)e); }));
            Assert.Equal(1, status.today);
            Assert.Equal(1, status.done);
        }
    }

    // The check-in's family coins reach the client, which donates what it holds.
    [Fact]
    public void CheckInCoinsAreDonated()
    {
        using (var s = new Session("Mina"))
        {
            Found(s, s.Me, "Stars", "n");
            Session.Ok(cb => NetManager.ReqSetAttend((e, a) => cb((int)e)));
            // The check-in pays 10 family coins, and donating all of them puts 10 in the family's
            // fc.
            Assert.Equal(10, NetManager.monetary.fc);
            Session.Ok(cb => NetManager.ReqSetFamDonate(NetManager.monetary.fc, e => cb((int)e)));
            lock (s.Server.Sync) Assert.Equal(10, s.Server.Families.Single().fc);
        }
    }

    [Fact]
    public void BoardPostsAndDonations()
    {
        using (var s = new Session("Mina"))
        {
            Found(s, s.Me, "Stars", "n");
            Session.Ok(cb => NetManager.ReqFamSetBoardPost("Hello", e => cb((int)e)));
            // A post one character over Server.FamPostMax fails with ERROR_FAMBOARD_EXCESS_MSG.
            Assert.Equal(NetManager.ErrorCode.ERROR_FAMBOARD_EXCESS_MSG, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqFamSetBoardPost(new string('x', Server.FamPostMax + 1), e => cb((int)e))));
            List<NetData.FamBoardPost> posts = null;
            Session.Ok(cb => NetManager.ReqFamMessageBoardPost(0, (e, l) => { posts = l; cb((int)e); }));
            Assert.Equal("Mina", posts.Single().nickname);
            // Deleting the only post leaves the family's posts empty, as the last check confirms.
            Session.Ok(cb => NetManager.ReqFamDelBoardPost(posts[0].post_seq, e => cb((int)e)));

            // Donating with no coins fails with ERROR_GOODS_SHORTAGE. With 30 coins a donation of
            // 10 leaves 20.
            Assert.Equal(NetManager.ErrorCode.ERROR_GOODS_SHORTAGE, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqSetFamDonate(10, e => cb((int)e))));
            lock (s.Server.Sync) s.Me.money["fc"] = 30;
            Session.Ok(cb => NetManager.ReqSetFamDonate(10, e => cb((int)e)));
            Assert.Equal(20, NetManager.monetary.fc);
            // A supply adds to the contribution, not to the coins donated that the ranking shows.
            lock (s.Server.Sync) s.Me.money["dn"] = Server.SupplyDen;
            // Exactly Server.SupplyDen den pays for one supply, and the ranking's fc stays at the
            // 10 donated.
            Session.Ok(cb => NetManager.ReqSupplyFam(FamHelper.SupportType.b, (e, fc) => cb((int)e)));
            NetData.FamDonateRanker rank = null;
            Session.Ok(cb => NetManager.ReqInQueryFamDonateRank(1, (e, r) => { rank = r; cb((int)e); }));
            Assert.Equal(10, rank.list.Single().fc);
            lock (s.Server.Sync) Assert.Empty(s.Server.Families.Single().posts);
        }
    }

    [Fact]
    public void StoreSellsForFamilyCoinsByLevel()
    {
        using (var s = new Session("Mina"))
        {
            Found(s, s.Me, "Stars", "n");
            // With no coins the tc ticket is refused. With 300 coins, tf is above the new family's
            // level, and tc costs 100, leaving 200 coins and one ticket.
            Assert.Equal(NetManager.ErrorCode.ERROR_FAM_SHOP_FCOIN_LOCK, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqPurchaseFromFamStore("ticket", "tc", 1, new List<NetData.SelectSbox>(), (e, o) => cb((int)e))));
            lock (s.Server.Sync) s.Me.money["fc"] = 300;
            Assert.Equal(NetManager.ErrorCode.ERROR_FAM_SHOP_LV_NOTBUY, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqPurchaseFromFamStore("ticket", "tf", 1, new List<NetData.SelectSbox>(), (e, o) => cb((int)e))));
            List<NetData.ObtainObj> got = null;
            Session.Ok(cb => NetManager.ReqPurchaseFromFamStore("ticket", "tc", 1, new List<NetData.SelectSbox>(), (e, o) => { got = o; cb((int)e); }));
            Assert.Equal("tc", got.Single().id);
            Assert.Equal(200, NetManager.monetary.fc);
            Assert.Equal(1, NetManager.monetary.tc);
        }
    }

    // The event store (server-only famEventStoreList) sells to the master for the family's coins, max_buy times a family.
    [Fact]
    public void EventStoreSellsForTheFamilysCoins()
    {
        using (var s = new Session("Mina"))
        {
            Found(s, s.Me, "Stars", "n");
            List<NetData.FamEventStoreProduct> store = null;
            Session.Ok(cb => NetManager.ReqFamEventStore((e, l) => { store = l; cb((int)e); }));
            // Picks a product that a family may buy only once.
            NetData.FamEventStoreProduct row = store.First(p => p.max_buy == 1);
            // The family starts with 0 coins and is refused. Set to twice the price, one purchase
            // leaves one price's worth, and a second hits max_buy with ERROR_FAM_SHOP_QTYERROR.
            Assert.Equal(NetManager.ErrorCode.ERROR_FAM_SHOP_FCOIN_LOCK, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqPurchaseFamEventStore(row.stock_id, row.monetary, row.price, e => cb((int)e))));
            lock (s.Server.Sync) s.Server.Families.Single().fc = row.price * 2;
            Session.Ok(cb => NetManager.ReqPurchaseFamEventStore(row.stock_id, row.monetary, row.price, e => cb((int)e)));
            // Den was 0 after the founding fee, so dn equals the row's reward_qty.
            Assert.Equal(row.reward_qty, NetManager.monetary.dn);
            Assert.Equal(NetManager.ErrorCode.ERROR_FAM_SHOP_QTYERROR, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqPurchaseFamEventStore(row.stock_id, row.monetary, row.price, e => cb((int)e))));
            Session.Ok(cb => NetManager.ReqFamEventStore((e, l) => { store = l; cb((int)e); }));
            Assert.Equal(1, store.Single(p => p.stock_id == row.stock_id).curr_buy);
            lock (s.Server.Sync) Assert.Equal(row.price, s.Server.Families.Single().fc);
        }
    }

    [Fact]
    public void MasterRaisesEffectBuffsFromDonations()
    {
        using (var s = new Session("Mina"))
        {
            Found(s, s.Me, "Stars", "n");
            lock (s.Server.Sync) s.Me.money["fc"] = 150;
            // Mina donates all 150 coins, so the family holds 150.
            Session.Ok(cb => NetManager.ReqSetFamDonate(150, e => cb((int)e)));
            Account other = s.SignUp("Other");
            Session.Ok(cb => NetManager.ReqSendJoinFam(s.Me.fam_seq, (e, r) => cb((int)e)));
            // The client is now Other, a plain member, whose upgrade fails with
            // ERROR_FAM_BUFF_UPGRADE_LACK_00.
            Assert.Equal(NetManager.ErrorCode.ERROR_FAM_BUFF_UPGRADE_LACK_00, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqUpgradeFamBuff("exp", e => cb((int)e))));

            FriendTests.As(s.Me);
            // As master, the exp upgrade spends 100 of the 150 coins: info shows fc 50, exp at
            // level 1 and 5 percent.
            Session.Ok(cb => NetManager.ReqUpgradeFamBuff("exp", e => cb((int)e)));
            NetData.FamEffectInfo info = null;
            Session.Ok(cb => NetManager.ReqFamEffectInfo((e, i, m) => { info = i; cb((int)e); }));
            Assert.Equal(50, info.fc);
            Assert.Equal(1, info.buff.exp_lvl);
            Assert.Equal(5, info.buff.exp_per);
            // exp's next row needs family level 2; den's first needs 100 coins.
            Assert.Equal(NetManager.ErrorCode.ERROR_FAM_BUFF_UPGRADE_LACK_02, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqUpgradeFamBuff("exp", e => cb((int)e))));
            Assert.Equal(NetManager.ErrorCode.ERROR_FAM_BUFF_UPGRADE_LACK_03, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqUpgradeFamBuff("den", e => cb((int)e))));
            // Only exp rose, to 1, in the server's buffs map.
            lock (s.Server.Sync) Assert.Equal(1, s.Server.Families.Single().buffs["exp"]);
        }
    }

    [Fact]
    public void SupplyRaisesTracksAtTheDaysPrice()
    {
        using (var s = new Session("Mina"))
        {
            Found(s, s.Me, "Stars", "n");
            // With no den the supply fails with ERROR_FAM_SUPPOET_DEN_LOCK. Two supplies then use
            // all three SupplyDen, so the second cost twice the first: SupplyDen + 2 * SupplyDen.
            Assert.Equal(NetManager.ErrorCode.ERROR_FAM_SUPPOET_DEN_LOCK, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqSupplyFam(FamHelper.SupportType.b, (e, fc) => cb((int)e))));
            lock (s.Server.Sync) s.Me.money["dn"] = Server.SupplyDen * 3;
            int got = 0;
            Session.Ok(cb => NetManager.ReqSupplyFam(FamHelper.SupportType.b, (e, fc) => { got = fc; cb((int)e); }));
            Session.Ok(cb => NetManager.ReqSupplyFam(FamHelper.SupportType.b, (e, fc) => cb((int)e)));
            Assert.Equal(Server.SupplyFc, got);
            Assert.Equal(0, NetManager.monetary.dn);
            // Each supply pays Server.SupplyFc family coins, so two pay twice that.
            Assert.Equal(2 * Server.SupplyFc, NetManager.monetary.fc);
            List<NetData.FamSupply> tracks = null;
            // Track a is read and discarded. Track b's single entry reads level 2, exp 0 and count
            // 2 after the two supplies.
            Session.Ok(cb => NetManager.ReqInQuerySupplyFam(FamHelper.SupportType.a, (e, l) => { tracks = l; cb((int)e); }));
            Session.Ok(cb => NetManager.ReqInQuerySupplyFam(FamHelper.SupportType.b, (e, l) => { tracks = l; cb((int)e); }));
            NetData.FamSupply buff = tracks.Single();
            Assert.Equal(2, buff.lvl);
            Assert.Equal(0, buff.exp);
            Assert.Equal(2, buff.cnt);
            // Mina's contribute counts 2, one per supply.
            lock (s.Server.Sync) { Assert.Equal(2, s.Me.contribute); Assert.Equal(1, s.Server.Families.Single().supply["m"][0]); }
        }
    }

    [Fact]
    public void BattleCampAgainstTheNextFamilyAndRenewedTries()
    {
        using (var s = new Session("Mina"))
        {
            Found(s, s.Me, "Stars", "n");
            NetData.FamCamp camp = null;
            Session.Ok(cb => NetManager.ReqInQueryFamCampStatus((e, c) => { camp = c; cb((int)e); }));
            // A lone family reads flag 3. Once Moons is founded the flag is 1, and the camp lists
            // Moons before Stars.
            Assert.Equal(3, camp.flag);
            Account other = s.SignUp("Other");
            Found(s, other, "Moons", "n");
            Session.Ok(cb => NetManager.ReqInQueryFamCampStatus((e, c) => { camp = c; cb((int)e); }));
            Assert.Equal(1, camp.flag);
            Assert.Equal(new[] { "Moons", "Stars" }, camp.camp_status.Select(c => c.fam_nm));
            Assert.Equal(Server.FamBattleTries, camp.remain_cnt);
            NetData.FamBattleResetPrice price = null;
            Session.Ok(cb => NetManager.ReqResetFamBattlePrice((e, p) => { price = p; cb((int)e); }));
            // The reset price is Server.FamBattleResetRb, and without rubies the purchase fails.
            Assert.Equal(Server.FamBattleResetRb, price.price);
            Assert.Equal(NetManager.ErrorCode.ERROR_FAM_BATTLE_RUBY_LOCK, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqPurchaseResetFamBattleCnt(e => cb((int)e))));
            // battle_day is set to now with 3 tries used so the reset has a count to clear. Paid
            // exactly, rb ends at 0 and battle_cnt at 0.
            lock (s.Server.Sync) { other.money["rb"] = price.price; other.battle_day = System.DateTime.Now; other.battle_cnt = 3; }
            Session.Ok(cb => NetManager.ReqPurchaseResetFamBattleCnt(e => cb((int)e)));
            Assert.Equal(0, NetManager.monetary.rb);
            lock (s.Server.Sync) Assert.Equal(0, other.battle_cnt);
        }
    }

    [Fact]
    public void MasterManagesRanksNameAndHistory()
    {
        using (var s = new Session("Mina"))
        {
            Found(s, s.Me, "Stars", "n");
            Account other = s.SignUp("Other");
            Session.Ok(cb => NetManager.ReqSendJoinFam(s.Me.fam_seq, (e, r) => cb((int)e)));
            // Other, a plain member, cannot hand over the master role and gets
            // ERROR_FAM_NOT_CHANGE.
            Assert.Equal(NetManager.ErrorCode.ERROR_FAM_NOT_CHANGE, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqSetFamMaster(s.Me.seq, e => cb((int)e))));

            FriendTests.As(s.Me);
            // Mina makes Other a manager with rank 2 and sets categories 1 and 3. After a refusal
            // without rubies, she renames the family for exactly Server.FamNameRb.
            Session.Ok(cb => NetManager.ReqSetFamManager(other.seq, false, 2, e => cb((int)e)));
            lock (s.Server.Sync) Assert.Equal(2, other.fam_auth);
            Session.Ok(cb => NetManager.ReqSetFamCtg(new[] { 1, 3 }, e => cb((int)e)));
            Assert.Equal(NetManager.ErrorCode.ERROR_FAM_NAME_CHANGE_RB_LACK, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqUpdateFamName("Suns", e => cb((int)e))));
            lock (s.Server.Sync) s.Me.money["rb"] = Server.FamNameRb;
            Session.Ok(cb => NetManager.ReqUpdateFamName("Suns", e => cb((int)e)));
            Assert.Equal(0, NetManager.monetary.rb);
            // Once the master role passes to Other, the history reads newest first: MasterSet,
            // ManagerSet, FamJoin, FamCreate. The category change and the rename add no entry.
            Session.Ok(cb => NetManager.ReqSetFamMaster(other.seq, e => cb((int)e)));
            List<NetData.FamHistory> history = null;
            Session.Ok(cb => NetManager.ReqInqueryHistoryFam((e, h) => { history = h; cb((int)e); }));
            Assert.Equal(new[] { (int)FamHelper.HistoryType.MasterSet, (int)FamHelper.HistoryType.ManagerSet, (int)FamHelper.HistoryType.FamJoin,
                (int)FamHelper.HistoryType.FamCreate }, history.Select(h => h.type));
            Assert.Equal(System.DateTime.Now.Date, history[0].dt.Date);   // the page shows each entry's date
            lock (s.Server.Sync)
            {
                Family f = s.Server.Families.Single();
                Assert.Equal("Suns", f.name);
                Assert.Equal(new[] { 1, 3 }, f.ctg);
                // After the handover the server stores Mina at auth 8 and Other at 0.
                Assert.Equal(new[] { 8, 0 }, new[] { s.Me.fam_auth, other.fam_auth });
            }
        }
    }

    // A new family's mark is a part per FamHelper.MarkType, none set ("000"), as the mark pop-up splits it; the pop-up
    // sends each part's number (icon ac_001: "001"), open from its row's mark_lv (pt_001 needs level 3).
    [Fact]
    public void MarkIsAPartPerMarkTypeAsThePopUpSendsIt()
    {
        using (var s = new Session("Mina"))
        {
            Found(s, s.Me, "Stars", "n");
            List<NetData.FamInfo> info = null;
            Session.Ok(cb => NetManager.ReqFAM_MemberWithInfo(-1, false, (e, i, m, t) => { info = i; cb((int)e); }));
            Assert.Equal("000,000,000", info.Single().fam_mark);
            // With supply["m"][0] at 2, a mark setting all three parts to 001 fails with
            // ERROR_FAM_MARK_EXP_LOCK. Leaving the first part at 000 is accepted, and the mark is
            // stored as sent.
            lock (s.Server.Sync) s.Server.Families.Single().supply["m"][0] = 2;
            Assert.Equal(NetManager.ErrorCode.ERROR_FAM_MARK_EXP_LOCK, (NetManager.ErrorCode)Session.Call(cb => NetManager.ReqUpdateFamMark("001,001,001", e => cb((int)e))));
            Session.Ok(cb => NetManager.ReqUpdateFamMark("000,001,001", e => cb((int)e)));
            lock (s.Server.Sync) Assert.Equal("000,001,001", s.Server.Families.Single().mark);
        }
    }
}
