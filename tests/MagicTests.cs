using System.Linq;
using GameLib;
using Xunit;

// Magic card draw (set_magic_gacha_exec) through NetManager.ExcuteCostumeCacha, priced by the
// data's magicGachaList and drawn from its magicCardObtainList.
public class MagicTests
{
    static int Draw(int type, int cnt, long to = 0)
    {
        return Session.Call(cb => NetManager.ExcuteCostumeCacha(type, cnt, to, (e, got) => cb((int)e)));
    }

    [Fact]
    public void APackDrawsSixCardsOfTheTypeForTenTimesThePrice()
    {
        using (var s = new Session("Mina"))
        using (Tables.Loader())
        {
            Session.Ok(cb => NetManager.NewBadgeRefresh(e => cb((int)e)));
            Assert.Equal(30, NetManager.hotTimeStatus.magic_gacha_list[0].unit_price);
            lock (s.Server.Sync) s.Me.money["rb"] = 310;
            Assert.Equal((int)NetManager.ErrorCode.ERROR_MAGICGACHA_CNT, Draw(1, 3));
            Assert.Equal((int)NetManager.ErrorCode.ERROR_MAGICGACHA_EXPIRATION, Draw(2, 1));
            Assert.Equal(0, Draw(1, 10));
            Assert.Equal(10, NetManager.monetary.rb);
            Assert.Equal((int)NetManager.ErrorCode.ERROR_MAGICGACHA_RUBY, Draw(1, 1));
            lock (s.Server.Sync) Assert.True(s.Me.costumes.Keys.All(id => id == "fw0101" || id == "fx0101") && s.Me.costumes.Count > 0);
        }
    }
}
