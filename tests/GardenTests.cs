/*
 * Each test opens a Session for a new character and sets its dn straight on the server. It then
 * drives one garden job: planting, watering, harvesting, selling, decorations, plot unlocking,
 * visiting help, the family and couple views, tonics, trees, health loss or the UDP keepalive.
 * Results are checked twice, on the client's NetManager.gardenInfo and monetary copies and on the
 * Account fields under s.Server.Sync. Where a refusal is expected, Session.Call returns the raw
 * error code, which the asserts show to be 0 on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameLib;
using GameServer;
using Xunit;
using ErrorCode = GameLib.NetManager.ErrorCode;

// The garden jobs through the client's NetManager garden requests against the server stand-in.
// Growth is never skipped: a test moves the last watering time back in the server's state by the
// data's time_water, as if that time had passed.
public class GardenTests
{
    /// <summary>
    /// Must equal the data's time_water, which the first test checks through gardenTimeInfo. A
    /// smaller value would leave a crop not yet ready to water after Wait.
    /// </summary>
    const int TimeWater = 1800;   // gardenParamList time_water

    /// <summary>
    /// Sets the balance straight on the server account, under its lock, so that a test starts from
    /// a known amount.
    /// </summary>
    static void Money(Session s, int dn) { lock (s.Server.Sync) s.Me.money["dn"] = dn; }

    /// <summary>
    /// Reads dn as the server holds it, to compare with the client's NetManager.monetary.
    /// </summary>
    static int Dn(Session s) { lock (s.Server.Sync) return s.Server.Money(s.Me, "dn"); }

    /// <summary>
    /// Plants every free open plot. Tests that call Money(s, 90) first rely on nine plots at 10 dn
    /// each, so the balance drops to 0.
    /// </summary>
    static List<NetData.GardenProduct> Plant(Session s)
    {
        List<NetData.GardenProduct> planted = null;
        Session.Ok(cb => NetManager.ReqGardenPlantAll((e, list) => { planted = list; cb((int)e); }));
        return planted;
    }

    /// <summary>
    /// Returns the error code rather than asserting, because several tests expect a refusal.
    /// </summary>
    static int Water(Session s, params int[] seqs)
    {
        return Session.Call(cb => NetManager.ReqGardenSetFertilizer(1, seqs.ToList(), e => cb((int)e)));
    }

    /// <summary>Lets time_water pass for a crop, in the server's state.</summary>
    static void Wait(Session s, Account owner, int seq)
    {
        // Moving last_water_time back by TimeWater lets the next watering count. Without it,
        // watering fails with ERROR_GARDEN_FLOWER_ACTION_LACK_00.
        lock (s.Server.Sync) owner.garden.First(p => p.product_seq == seq).last_water_time -= TimeSpan.FromSeconds(TimeWater);
    }

    /// <summary>
    /// Five wait-and-water rounds ripen a fresh crop. HarvestTakesARipeCropIntoTheStorage shows
    /// that one round is not enough and five are.
    /// </summary>
    static void Ripen(Session s, int seq)
    {
        for (int i = 0; i < 5; i++) { Wait(s, s.Me, seq); Assert.Equal(0, Water(s, seq)); }
    }

    /// <summary>
    /// The same sign-in as FriendTests.As, used to switch back to the session's own character.
    /// </summary>
    static void SignIn(Account a)
    {
        AccountConfiguration.Instance.AccountID = a.id;
        AccountConfiguration.Instance.AccountAuth = a.auth;
        Session.Ok(cb => NetManager.AccountJoin(e => cb((int)e)));
    }

    [Fact]
    public void MyGardenShowsItsOpenPlotsProductsAndTheDataTimes()
    {
        using (var s = new Session("Gardener"))
        {
            List<NetData.OpenGardenInfo> open = null;
            Session.Ok(cb => NetManager.ReqInqueryGardenOpenArea((e, list) => { open = list; cb((int)e); }));
            Session.Ok(cb => NetManager.ReqInqueryGardenProducts(NetManager.user.user_seq, e => cb((int)e)));
            Session.Ok(cb => NetManager.ReqInqueryGardenTimeInfo(e => cb((int)e)));
            // A new garden opens nine plots, (9, 9) among them, which matches the server's
            // garden_open. remain_help_cnt starts at 5.
            Assert.Equal(9, open.Count);
            Assert.Contains(open, o => o.x == 9 && o.y == 9);
            Assert.Equal("y", NetManager.gardenInfo.my_garden);
            Assert.Empty(NetManager.gardenInfo.product_list);
            Assert.Equal(5, NetManager.gardenInfo.remain_help_cnt);
            Assert.Equal(TimeWater, NetManager.gardenTimeInfo.time_water);
            lock (s.Server.Sync) Assert.Equal(9, s.Me.garden_open.Count);
        }
    }

    [Fact]
    public void PlantingAllPaysTheSeedPriceForEveryFreePlot()
    {
        using (var s = new Session("Planter"))
        {
            Money(s, 89);
            // At 10 dn a seed, the nine plots cost 90: 89 dn is refused, and 100 dn plants all
            // nine and leaves 10.
            Assert.Equal((int)ErrorCode.ERROR_GARDEN_DEN_LACK_00, Session.Call(cb => NetManager.ReqGardenPlantAll((e, l) => cb((int)e))));
            Money(s, 100);
            List<NetData.GardenProduct> planted = Plant(s);
            Assert.Equal(9, planted.Count);
            Assert.Equal(9, NetManager.gardenInfo.product_list.Count(p => p.type == 1 && p.lvl == 0 && p.status == 100));
            Assert.Equal(10, Dn(s));
            Assert.Equal(10, NetManager.monetary.dn);   // the answer carries the balance
            lock (s.Server.Sync) Assert.Equal(9, s.Me.garden.Count);
            // With every open plot taken, a second plant-all is refused with
            // ERROR_GARDEN_SEED_FIELD_LACK.
            Assert.Equal((int)ErrorCode.ERROR_GARDEN_SEED_FIELD_LACK, Session.Call(cb => NetManager.ReqGardenPlantAll((e, l) => cb((int)e))));
        }
    }

    [Fact]
    public void WateringGrowsACropOnlyOnceItsTimeHasPassed()
    {
        using (var s = new Session("Waterer"))
        {
            Money(s, 90);
            int seq = Plant(s)[0].product_seq;
            // A just-planted crop cannot be watered until time_water has passed.
            Assert.Equal((int)ErrorCode.ERROR_GARDEN_FLOWER_ACTION_LACK_00, Water(s, seq));
            Wait(s, s.Me, seq);
            // After one wait, watering raises the crop to level 1 and its water_cnt to 1. Watering
            // again straight away is refused until another time_water passes.
            Assert.Equal(0, Water(s, seq));
            Assert.Equal(1, NetManager.gardenInfo.product_list.First(p => p.product_seq == seq).lvl);
            lock (s.Server.Sync) Assert.Equal(1, s.Me.garden.First(p => p.product_seq == seq).water_cnt);
            Assert.Equal((int)ErrorCode.ERROR_GARDEN_FLOWER_ACTION_LACK_00, Water(s, seq));
        }
    }

    [Fact]
    public void HarvestTakesARipeCropIntoTheStorage()
    {
        using (var s = new Session("Harvester"))
        {
            Money(s, 90);
            int seq = Plant(s)[0].product_seq;
            List<NetData.ObtainObj> got = null;
            Func<int> harvest = () => Session.Call(cb => NetManager.ReqGardenFlowerHarvest(seq, (e, list) => { got = list; cb((int)e); }));
            Wait(s, s.Me, seq);
            Assert.Equal(0, Water(s, seq));
            // Level 1 after one watering is not ripe, so harvesting is refused. Four more rounds,
            // five in all, make the crop ripe.
            Assert.Equal((int)ErrorCode.ERROR_GARDEN_FLOWER_HARVEST_LACK_00, harvest());
            for (int i = 0; i < 4; i++) { Wait(s, s.Me, seq); Assert.Equal(0, Water(s, seq)); }
            Assert.Equal(0, harvest());
            Assert.Equal("flower", got.Single().type);
            Assert.Equal(1, got[0].qty_days);   // the pop-up's count
            lock (s.Server.Sync)
            {
                // Harvesting removes the crop from the garden and puts one flower of the reported
                // id into garden_flowers.
                Assert.DoesNotContain(s.Me.garden, p => p.product_seq == seq);
                Assert.Equal(1, s.Me.garden_flowers[got[0].id]);
            }
            // The crop is gone, so a second harvest of the same seq fails with
            // ERROR_GARDEN_FLOWER_ACTION_LACK_01.
            Assert.Equal((int)ErrorCode.ERROR_GARDEN_FLOWER_ACTION_LACK_01, harvest());
        }
    }

    [Fact]
    public void StoredFlowersSellAtTheirDataPrice()
    {
        using (var s = new Session("Seller"))
        {
            // Planting all nine plots spends the whole 90 dn, so the dn after the sale equals the
            // flower's price.
            Money(s, 90);
            int seq = Plant(s)[0].product_seq;
            Ripen(s, seq);
            Session.Ok(cb => NetManager.ReqGardenFlowerHarvest(seq, (e, l) => cb((int)e)));
            List<NetData.FlowerBox> flowers = null;
            Session.Ok(cb => NetManager.ReqInqueryGardenFlowerBox((e, f, a) => { flowers = f; cb((int)e); }));
            string id = flowers.Single().acc_id;
            // Only one flower is stored, so selling two is refused.
            Assert.Equal((int)ErrorCode.ERROR_GARDEN_FLOWER_LACK_01, Session.Call(cb => NetManager.ReqGardenFlowerSell(id, 2, (e, o) => cb((int)e))));
            List<NetData.ObtainObj> got = null;
            Session.Ok(cb => NetManager.ReqGardenFlowerSell(id, 1, (e, o) => { got = o; cb((int)e); }));
            // The test does not fix which flower the crop gives: flower_001 is expected to sell
            // for 30, and any other for 50.
            int price = id == "flower_001" ? 30 : 50;
            Assert.Equal(price, NetManager.monetary.dn);
            Assert.Equal(price, got.Single().qty_days);   // the pop-up's count
            lock (s.Server.Sync) Assert.Empty(s.Me.garden_flowers);
        }
    }

    [Fact]
    public void TheShopSellsADecorationAtItsPriceOnAFreeCell()
    {
        using (var s = new Session("Shopper"))
        {
            // Buys deco_bench_l at (x, y) at the claimed price and returns the error code.
            Func<int, int, int, int> buy = (price, x, y) =>
                Session.Call(cb => NetManager.ReqGardenBuyAcc("deco_bench_l", 0, price, x, y, 2, 1, e => cb((int)e)));
            Money(s, 150);
            // Loading the products first fills NetManager.gardenInfo, which GetGardenProduct reads
            // below.
            Session.Ok(cb => NetManager.ReqInqueryGardenProducts(NetManager.user.user_seq, e => cb((int)e)));
            // A claimed price of 1 differs from the 100 that succeeds, and it is refused with
            // ERROR_GARDEN_DIFFERENT_00.
            Assert.Equal((int)ErrorCode.ERROR_GARDEN_DIFFERENT_00, buy(1, 2, 2));
            Assert.Equal((int)ErrorCode.ERROR_GARDEN_ACCESSORY_POSITION_LACK_02, buy(100, 5, 8));   // its right cell is the fence
            Assert.Equal(0, buy(100, 2, 2));
            Assert.Equal((int)ErrorCode.ERROR_GARDEN_ACCESSORY_POSITION_LACK_02, buy(100, 3, 2));   // overlaps the first
            // Only 50 of the 150 dn is left after the purchase at (2, 2), which is less than 100.
            // So a bench on (2, 4) fails for lack of dn.
            Assert.Equal((int)ErrorCode.ERROR_GARDEN_DEN_LACK_00, buy(100, 2, 4));
            Assert.Equal("deco_bench_l", NetManager.gardenInfo.GetGardenProduct(2, 2).acc_id);
            Assert.Equal(50, NetManager.monetary.dn);
            // The bench is the garden's single product, stored with type 2.
            lock (s.Server.Sync) Assert.Equal(2, s.Me.garden.Single().type);
        }
    }

    [Fact]
    public void DecorationsMoveTurnGoToStorageComeBackAndGo()
    {
        using (var s = new Session("Decorator"))
        {
            Money(s, 100);
            Session.Ok(cb => NetManager.ReqInqueryGardenProducts(NetManager.user.user_seq, e => cb((int)e)));
            // Buying at (2, 2) spends the whole 100 dn. The bench's product_seq is then read back
            // from the client's view.
            Session.Ok(cb => NetManager.ReqGardenBuyAcc("deco_bench_l", 0, 100, 2, 2, 2, 1, e => cb((int)e)));
            int seq = NetManager.gardenInfo.GetGardenProduct(2, 2).product_seq;
            // (9, 9) is one of the open plots listed in the first test, and moving the bench there
            // is refused.
            Assert.Equal((int)ErrorCode.ERROR_GARDEN_ACCESSORY_POSITION_LACK_00, Session.Call(cb => NetManager.ReqGardenItemChangePosition(seq, "deco_bench_l", 9, 9, e => cb((int)e))));
            // A move can also change acc_id: deco_bench_r at (14, 3) replaces both the id and the
            // position in the server's record.
            Session.Ok(cb => NetManager.ReqGardenItemChangePosition(seq, "deco_bench_r", 14, 3, e => cb((int)e)));
            lock (s.Server.Sync) Assert.Equal("deco_bench_r 14 3", string.Join(" ", s.Me.garden[0].acc_id, s.Me.garden[0].x, s.Me.garden[0].y));
            // Boxing takes the bench off the garden. The flower-box answer then lists it among the
            // accessories.
            Session.Ok(cb => NetManager.ReqGardenAccToBox(seq, e => cb((int)e)));
            List<NetData.FlowerBox> accs = null;
            Session.Ok(cb => NetManager.ReqInqueryGardenFlowerBox((e, f, a) => { accs = a; cb((int)e); }));
            Assert.Equal("deco_bench_r", accs.Single().acc_id);
            Session.Ok(cb => NetManager.ReqGardenAccToTile("deco_bench_r", 0, 0, e => cb((int)e)));
            // The box held one bench, now placed at (0, 0), so placing another fails with
            // ERROR_GARDEN_ACCESSORY_LACK_00.
            Assert.Equal((int)ErrorCode.ERROR_GARDEN_ACCESSORY_LACK_00, Session.Call(cb => NetManager.ReqGardenAccToTile("deco_bench_r", 4, 0, e => cb((int)e))));
            NetData.GardenProduct back = NetManager.gardenInfo.GetGardenProduct(0, 0);
            Assert.Equal("deco_bench_r", back.acc_id);
            // Removing the placed bench leaves neither a garden product nor a boxed accessory.
            Session.Ok(cb => NetManager.ReqGardenRemoveItem(back.product_seq, e => cb((int)e)));
            lock (s.Server.Sync) { Assert.Empty(s.Me.garden); Assert.Empty(s.Me.garden_accs); }
        }
    }

    [Fact]
    public void ExpandingOpensAClosedPlotAtTheUnlockPrice()
    {
        using (var s = new Session("Expander"))
        {
            // Unlocks the plot at (x, y) and returns the error code.
            Func<int, int, int> open = (x, y) => Session.Call(cb => NetManager.ReqGardenOpenArea(x, y, e => cb((int)e)));
            Money(s, 499);
            // Unlocking (7, 7) costs 500 dn: 499 is refused, and 500 succeeds and leaves 0.
            Assert.Equal((int)ErrorCode.ERROR_GARDEN_DEN_LACK_00, open(7, 7));
            Money(s, 500);
            Assert.Equal(0, open(7, 7));
            Assert.Equal(0, NetManager.monetary.dn);
            // Both an already open plot and a fence cell fail with
            // ERROR_GARDEN_FLOWER_FIELDOPEN_FAIL.
            Assert.Equal((int)ErrorCode.ERROR_GARDEN_FLOWER_FIELDOPEN_FAIL, open(8, 8));   // open from the start
            Assert.Equal((int)ErrorCode.ERROR_GARDEN_FLOWER_FIELDOPEN_FAIL, open(12, 7));  // the fence
            List<NetData.OpenGardenInfo> list = null;
            Session.Ok(cb => NetManager.ReqInqueryGardenOpenArea((e, l) => { list = l; cb((int)e); }));
            Assert.Contains(list, o => o.x == 7 && o.y == 7);
            // The nine starting plots plus (7, 7) make ten.
            lock (s.Server.Sync) Assert.Equal(10, s.Me.garden_open.Count);
        }
    }

    [Fact]
    public void AFriendVisitsAndHelpsACropAndTheOwnerTakesTheHelp()
    {
        using (var s = new Session("Owner"))
        {
            Money(s, 90);
            int seq = Plant(s)[0].product_seq;
            long ownerSeq = s.Me.seq;
            // SignUp leaves the client acting as Helper, the visitor until SignIn below.
            Account helper = s.SignUp("Helper");
            List<NetData.Friend> helpList = null;
            // The help list offers Owner, the only other account, who has planted crops.
            Session.Ok(cb => NetManager.ReqInqueryGardenFriends((e, fam, help) => { helpList = help; cb((int)e); }));
            Assert.Equal("Owner", helpList.Single().nickname);
            Assert.NotNull(helpList[0].costume);     // the visit list slot shows the worn parts
            // Loading another user's products fills otherGardenInfo, marked my_garden "n", with
            // Owner's nine crops.
            Session.Ok(cb => NetManager.ReqInqueryGardenProducts(ownerSeq, e => cb((int)e)));
            Assert.Equal("n", NetManager.otherGardenInfo.my_garden);
            Assert.Equal(9, NetManager.otherGardenInfo.product_list.Count);
            List<NetData.GardenProduct> helped = null;
            // The helped crop comes back with Helper recorded as its helper. Helping the same crop
            // again fails with ERROR_GARDEN_SUPPOET_LACK_01.
            Session.Ok(cb => NetManager.ReqGardenHelp(ownerSeq, seq, (e, l) => { helped = l; cb((int)e); }));
            Assert.Equal("Helper", helped[0].helper.nickname);
            Assert.Equal((int)ErrorCode.ERROR_GARDEN_SUPPOET_LACK_01, Session.Call(cb => NetManager.ReqGardenHelp(ownerSeq, seq, (e, l) => cb((int)e))));
            // With garden_helps at 5, helping another crop (seq + 1) is refused with
            // ERROR_GARDEN_SUPPOET_LACK_00.
            lock (s.Server.Sync) helper.garden_helps = 5;
            Assert.Equal((int)ErrorCode.ERROR_GARDEN_SUPPOET_LACK_00, Session.Call(cb => NetManager.ReqGardenHelp(ownerSeq, seq + 1, (e, l) => cb((int)e))));

            // Back as Owner, the crop's status is dropped to 60 so that taking the help shows its
            // effect.
            SignIn(s.Me);
            lock (s.Server.Sync) s.Me.garden[0].status = 60;
            List<NetData.GardenProduct> taken = null;
            // Taking the help clears the helper and brings status back to 100. A second take then
            // fails with ERROR_GARDEN_SUPPOET_LACK_04.
            Session.Ok(cb => NetManager.ReqGardenHelped(seq, (e, l) => { taken = l; cb((int)e); }));
            Assert.Null(taken[0].helper);
            Assert.Equal(100, taken[0].status);
            Assert.Equal((int)ErrorCode.ERROR_GARDEN_SUPPOET_LACK_04, Session.Call(cb => NetManager.ReqGardenHelped(seq, (e, l) => cb((int)e))));
        }
    }

    [Fact]
    public void TheFamilyTabListsTheOtherMembersWithAGarden()
    {
        using (var s = new Session("Sora"))
        {
            // Sora plants before founding the family Stars. The family tab is then read as Mina,
            // who joins through Sora's fam_seq.
            Money(s, 90);
            Plant(s);
            FamilyTests.Found(s, s.Me, "Stars", "n");
            s.SignUp("Mina");
            List<NetData.Friend> famList = null;
            Session.Ok(cb => NetManager.ReqInqueryGardenFriends((e, fam, help) => { famList = fam; cb((int)e); }));
            Assert.Empty(famList);   // no family yet
            Session.Ok(cb => NetManager.ReqSendJoinFam(s.Me.fam_seq, (e, r) => cb((int)e)));
            Session.Ok(cb => NetManager.ReqInqueryGardenFriends((e, fam, help) => { famList = fam; cb((int)e); }));
            // Once Mina has joined, the family list shows the other member, Sora, and not Mina.
            Assert.Equal("Sora", famList.Single().nickname);
        }
    }

    [Fact]
    public void APartnerOpensTheCoupleGardenAndWatersItsCrop()
    {
        using (var s = new Session("Owner"))
        {
            Money(s, 90);
            int seq = Plant(s)[0].product_seq;
            Account partner = s.SignUp("Partner");
            // Until the two accounts are coupled, the couple garden visit is refused with
            // ERROR_GARDEN_COUPLE_NOT_00.
            Assert.Equal((int)ErrorCode.ERROR_GARDEN_COUPLE_NOT_00, Session.Call(cb => NetManager.ReqInqueryCoupleGardenVisit(-1, -1, (e, l) => cb((int)e))));
            // Both couple_seq fields are set, each pointing to the other account.
            lock (s.Server.Sync) { partner.couple_seq = s.Me.seq; s.Me.couple_seq = partner.seq; }
            List<NetData.GardenProduct> crops = null;
            // As Partner, the visit returns Owner's nine crops.
            Session.Ok(cb => NetManager.ReqInqueryCoupleGardenVisit(-1, -1, (e, l) => { crops = l; cb((int)e); }));
            Assert.Equal(9, crops.Count);
            Wait(s, s.Me, seq);
            List<NetData.GardenProduct> watered = null;
            // Partner's watering, after one Wait, raises Owner's crop to level 1 and the water_cnt
            // on Owner's account.
            Session.Ok(cb => NetManager.ReqCoupleGardenSetFertilizer(1, new List<int> { seq }, (e, l) => { watered = l; cb((int)e); }));
            Assert.Equal(1, watered.Single().lvl);
            lock (s.Server.Sync) Assert.Equal(1, s.Me.garden.First(p => p.product_seq == seq).water_cnt);
        }
    }

    [Fact]
    public void TonicsGrowOrHealACropAtTheirDataPriceOrForATicket()
    {
        using (var s = new Session("Tonic"))
        {
            // 190 dn: 90 pays for the nine seeds and 100 for one growth tonic.
            Money(s, 190);
            int seq = Plant(s)[0].product_seq;
            Func<int, int, int> tonic = (kind, dn) => Session.Call(cb => NetManager.ReqGardenNutrient(new[] { seq }, kind, 0, dn, (e, l) => cb((int)e)));
            // Kind 1 claimed at 1 dn is refused with ERROR_GARDEN_DIFFERENT_02. At 100 dn it
            // raises the crop to level 1 without waiting and spends the rest of the balance.
            Assert.Equal((int)ErrorCode.ERROR_GARDEN_DIFFERENT_02, tonic(1, 1));
            Assert.Equal(0, tonic(1, 100));
            Assert.Equal(1, NetManager.gardenInfo.product_list.First(p => p.product_seq == seq).lvl);
            Assert.Equal(0, NetManager.monetary.dn);
            // With 0 dn, a second growth tonic fails with ERROR_GARDEN_DEN_LACK_01.
            Assert.Equal((int)ErrorCode.ERROR_GARDEN_DEN_LACK_01, tonic(1, 100));
            Assert.Equal((int)ErrorCode.ERROR_GARDEN_FLOWER_ACTION_LACK_01, tonic(2, 50));   // in full health
            // Lowering status to 40 and granting one ge lets kind 2 heal at 0 dn. It restores
            // status to 100 and uses up the ge.
            lock (s.Server.Sync) { s.Me.garden.First(p => p.product_seq == seq).status = 40; s.Me.money["ge"] = 1; }
            Assert.Equal(0, tonic(2, 0));
            Assert.Equal(100, NetManager.gardenInfo.product_list.First(p => p.product_seq == seq).status);
            lock (s.Server.Sync) Assert.Equal(0, s.Server.Money(s.Me, "ge"));
        }
    }

    [Fact]
    public void ATreeYieldsOncePerItsTimeAndBuyingItAgainLengthensIt()
    {
        using (var s = new Session("Tree"))
        {
            // 2000 dn covers two tree_dn purchases at 1000 each.
            Money(s, 2000);
            Session.Ok(cb => NetManager.ReqInqueryGardenProducts(NetManager.user.user_seq, e => cb((int)e)));
            Session.Ok(cb => NetManager.ReqGardenBuyAcc("tree_dn", 0, 1000, 2, 2, 2, 2, e => cb((int)e)));
            NetData.GardenProduct tree = NetManager.gardenInfo.GetGardenProduct(2, 2);
            List<NetData.ObtainObj> got = null;
            Func<int> reward = () => Session.Call(cb => NetManager.ReqGardenAccHarvest(tree.product_seq, (e, l) => { got = l; cb((int)e); }));
            // Right after buying, the tree has not yet yielded, so the reward fails with
            // ERROR_GARDEN_GENERAL_REWARD_FAIL_01.
            Assert.Equal((int)ErrorCode.ERROR_GARDEN_GENERAL_REWARD_FAIL_01, reward());
            lock (s.Server.Sync) s.Me.garden[0].last_status_time -= TimeSpan.FromSeconds(86400);   // time_dn_tree
            // Moving last_status_time back one day lets one reward through: 200 dn, so 1000
            // becomes 1200. A second claim is refused again.
            Assert.Equal(0, reward());
            Assert.Equal(200, got.Single().qty_days);
            Assert.Equal(1200, NetManager.monetary.dn);
            Assert.Equal((int)ErrorCode.ERROR_GARDEN_GENERAL_REWARD_FAIL_01, reward());
            // Buying the same tree again on its cell adds 30 days to expiration_time instead of
            // adding a second product, and costs 1000, leaving 200.
            Session.Ok(cb => NetManager.ReqGardenBuyAcc("tree_dn", 0, 1000, 2, 2, 2, 2, e => cb((int)e)));
            Assert.Equal(TimeSpan.FromDays(30), NetManager.gardenInfo.GetGardenProduct(2, 2).expiration_time - tree.expiration_time);
            Assert.Equal(200, NetManager.monetary.dn);
            // A tree cannot go into the box, and it stays the garden's single product.
            Assert.Equal((int)ErrorCode.ERROR_GARDEN_INVENTORY_KEEP_FAIL, Session.Call(cb => NetManager.ReqGardenAccToBox(tree.product_seq, e => cb((int)e))));
            lock (s.Server.Sync) Assert.Single(s.Me.garden);
        }
    }

    [Fact]
    public void CropsLoseHealthOverTimeWithoutCare()
    {
        using (var s = new Session("Neglect"))
        {
            Money(s, 90);
            int seq = Plant(s)[0].product_seq;
            lock (s.Server.Sync)
            {
                // Health falls separately for the two care times: 30 hours since watering and 70
                // since fertilizer take status from 100 to 0 on the next load.
                GardenProduct p = s.Me.garden.First(x => x.product_seq == seq);
                p.last_water_dn_time -= TimeSpan.FromHours(30);     // time_status 3600: 30 points
                p.last_fertilizer_dn_time -= TimeSpan.FromHours(70);  // and 70 more: nothing left
            }
            Session.Ok(cb => NetManager.ReqInqueryGardenProducts(NetManager.user.user_seq, e => cb((int)e)));
            Assert.Equal(0, NetManager.gardenInfo.product_list.First(p => p.product_seq == seq).status);
            // A crop at status 0 cannot be watered even after time_water, so watering fails with
            // ERROR_GARDEN_FLOWER_ACTION_LACK_01.
            Wait(s, s.Me, seq);
            Assert.Equal((int)ErrorCode.ERROR_GARDEN_FLOWER_ACTION_LACK_01, Water(s, seq));
        }
    }

    [Fact]
    public void TheGardenKeepAliveReachesTheServer()
    {
        // The UDP client targets the server's UdpPort on the loopback address.
        using (var s = new Session("Alive"))
        using (var udp = new System.Net.Sockets.UdpClient("127.0.0.1", s.Server.UdpPort))
        {
            // The datagrams ChatNetHandler sends: its keepalive (with the sign-in key), then SendGardenAlive's.
            Action<object[]> send = args =>
            {
                // Each datagram starts with the user_seq, followed by the given parameters in
                // order.
                var msg = new NetMessage().SetParam(NetManager.user.user_seq);
                foreach (object a in args) msg.SetParam(a);
                udp.Send(msg.MSG, msg.MSG.Length);
            };
            send(new object[] { "keepalive", NetManager.user.GetKeepAliveKEY() });
            send(new object[] { "qGardenConnected" });
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // Nothing answers a datagram, so the test polls garden_alive under the lock every 10
            // ms, for up to 5 seconds, until it falls within the last minute.
            Func<bool> seen = () => { lock (s.Server.Sync) return s.Me.garden_alive > DateTime.Now.AddMinutes(-1); };
            while (!seen() && clock.ElapsedMilliseconds < 5000) System.Threading.Thread.Sleep(10);
            Assert.True(seen());
        }
    }
}
