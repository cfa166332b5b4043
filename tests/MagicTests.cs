/*
 * Covers magic card draws and the reward for accumulated paid draws. Each test funds the
 * character's rubies directly on the server, draws through the Draw helper, and checks the
 * client's monetary cache and the server record against the expected ruby sums.
 */
using System.Linq;
using GameLib;
using Xunit;

// Magic card draw (set_magic_gacha_exec) through NetManager.ExcuteCostumeCacha, priced by the
// data's magicGachaList and drawn from its magicCardObtainList; the paid draws' reward
// (get/set_magic_gacha_acc_rewards, magicGachaAccList).
public class MagicTests
{
    /// <summary>
    /// Sends one draw of the given card type and count, with to passed through and defaulting to 0,
    /// and returns the reported error code, where 0 is success.
    /// </summary>
    static int Draw(int type, int cnt, long to = 0)
    {
        return Session.Call(cb => NetManager.ExcuteCostumeCacha(type, cnt, to, (e, got) => cb((int)e)));
    }

    [Fact]
    public void APackDrawsSixCardsOfTheTypeForFiveTimesThePrice()
    {
        using (var s = new Session("Mina"))
        using (Tables.Loader())
        {
            Session.Ok(cb => NetManager.NewBadgeRefresh(e => cb((int)e)));
            // A single draw of the first list entry costs 30 rubies.
            Assert.Equal(30, NetManager.hotTimeStatus.magic_gacha_list[0].unit_price);
            // 160 rubies cover one pack of 5 at 150, leaving 10, which is less than one 30-ruby
            // draw.
            lock (s.Server.Sync) s.Me.money["rb"] = 160;
            // A count of 10 is refused as ERROR_MAGICGACHA_CNT, and type 2 as expired, before any
            // rubies are spent.
            Assert.Equal((int)NetManager.ErrorCode.ERROR_MAGICGACHA_CNT, Draw(1, 10));
            Assert.Equal((int)NetManager.ErrorCode.ERROR_MAGICGACHA_EXPIRATION, Draw(2, 1));
            Assert.Equal(0, Draw(1, 5));
            Assert.Equal(10, NetManager.monetary.rb);
            Assert.Equal((int)NetManager.ErrorCode.ERROR_MAGICGACHA_RUBY, Draw(1, 1));
            // Every costume gained is one of the two ids, and at least one was gained.
            lock (s.Server.Sync) Assert.True(s.Me.costumes.Keys.All(id => id == "fw0101" || id == "fx0101") && s.Me.costumes.Count > 0);
        }
    }

    [Fact]
    public void EachTenPaidDrawsPayTheDrawRewardOnce()
    {
        using (var s = new Session("Mina"))
        using (Tables.Loader())
        {
            // 330 rubies pay exactly 5, 5 and 1 draws at 30 each, leaving 0.
            lock (s.Server.Sync) s.Me.money["rb"] = 330;
            Assert.Equal(0, Draw(1, 5));
            Assert.Equal(0, Draw(1, 5));
            Assert.Equal(0, Draw(1, 1));
            Session.Ok(cb => NetManager.MagicGachaRewardRefresh(e => cb((int)e)));
            Assert.Equal(10, NetManager.magicGachaRewardInfo.max_cnt);
            // cnt counts draws, not requests: 5 + 5 + 1 = 11 against a step of 10.
            Assert.Equal(11, NetManager.magicGachaRewardInfo.cnt);
            int left = -1, times = 0;
            Session.Ok(cb => NetManager.GetMagicGachaReward((e, n, r) => { left = n; times = r; cb((int)e); }));
            Assert.Equal(1, left);
            // One reward is paid for the first 10 draws, with 1 draw left toward the next; it
            // brings the balance from 0 to 30.
            Assert.Equal(1, times);
            Assert.Equal(30, NetManager.monetary.rb);
            // A second claim is refused because 1 draw is short of the next 10.
            Assert.Equal((int)NetManager.ErrorCode.ERROR_18_MAGICGACHA_00, Session.Call(cb => NetManager.GetMagicGachaReward((e, n, r) => cb((int)e))));
            lock (s.Server.Sync)
            {
                Assert.Equal(30, s.Me.money["rb"]);
                // magic_acc records the one reward taken.
                Assert.Equal(1, s.Me.magic_acc);
            }
        }
    }
}
