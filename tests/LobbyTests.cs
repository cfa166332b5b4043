using System;
using GameLib;
using GameServer;
using Xunit;

// Lobby (jobs_main §1): profile comment, nickname change, attendance.
public class LobbyTests
{
    [Fact]
    public void ProfileComment()
    {
        using (var s = new Session("Mina"))
        {
            Session.Ok(cb => NetManager.UpdateProfileALL(true, "hello all", (e, m) => cb((int)e)));
            lock (s.Server.Sync) { Assert.Equal("hello all", s.Me.ment); s.Me.ment_block = DateTime.Now.AddHours(1); }
            string[] messages = null;
            Assert.Equal(Server.PROFILE_BLOCK, Session.Call(cb => NetManager.UpdateProfileALL(true, "again", (e, m) => { messages = m; cb((int)e); })));
            Assert.True(DateTime.TryParse(messages[0], out _));
            lock (s.Server.Sync) Assert.Equal("hello all", s.Me.ment);
        }
    }

    [Fact]
    public void NicknameChange()
    {
        using (var s = new Session("Mina"))
        {
            lock (s.Server.Sync) s.Me.money["rb"] = Server.NickPrice;
            Session.Ok(cb => NetManager.UpdateUserNickName("Nina", e => cb((int)e)));
            Session.Ok(cb => NetManager.AccountRefresh(e => cb((int)e)));
            Assert.Equal("Nina", NetManager.user.nickname);
            Assert.Equal(0, NetManager.monetary.rb);
            lock (s.Server.Sync) { Assert.Equal("Nina", s.Me.nick); Assert.Equal(0, s.Server.Money(s.Me, "rb")); }
        }
    }

    [Fact]
    public void NicknameRules()
    {
        using (var s = new Session("Mina"))
        {
            s.SignUp("Bob");
            Assert.Equal(Server.SHORTAGE_RUBY_0, Session.Call(cb => NetManager.UpdateUserNickName("Zed", e => cb((int)e))));
            lock (s.Server.Sync) s.Server.FindByNick("Bob").money["rb"] = Server.NickPrice;
            Assert.Equal(Server.NICKNAME_DUPLICATE_1, Session.Call(cb => NetManager.UpdateUserNickName("mina", e => cb((int)e))));
            Assert.Equal(Err.NICKNAME_SPACE, Session.Call(cb => NetManager.UpdateUserNickName("Z ed", e => cb((int)e))));
            lock (s.Server.Sync) Assert.Equal(Server.NickPrice, s.Server.Money(s.Server.FindByNick("Bob"), "rb"));
        }
    }

    [Fact]
    public void AttendanceOncePerDay()
    {
        using (var s = new Session("Mina"))
        {
            NetData.AttendObj first = null, again = null;
            Session.Ok(cb => NetManager.AttendRefresh((e, a) => { first = a; cb((int)e); }));
            Session.Ok(cb => NetManager.AttendRefresh((e, a) => { again = a; cb((int)e); }));
            Assert.Equal("y", first.this_time);
            Assert.Equal("n", again.this_time);
            Assert.Equal(1, again.attend);
            lock (s.Server.Sync)
            {
                Assert.Equal(50, s.Server.Money(s.Me, "dn"));
                Assert.Equal(5, s.Server.Money(s.Me, "rb"));
            }
        }
    }
}
