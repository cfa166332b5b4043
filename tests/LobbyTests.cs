/*
 * Exercises lobby requests from sign-in onward. Each test opens a Session for a signed-in
 * character, sends requests through NetManager and waits on them with Session.Ok or Session.Call,
 * whose int result is the error code the callback reported. Results are checked twice: once in the
 * client caches on NetManager (user, monetary, vipStatus and others), and once in the server's
 * account record s.Me, mostly read under s.Server.Sync. Several tests first change that record
 * directly, such as a balance, a block time or an attendance date, to reach a case without waiting
 * for real time to pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameLib;
using GameServer;
using Xunit;

// Lobby (jobs_main §1): profile comment, nickname change, attendance, content marks, settings, VIP options, coupons, profile photo.
public class LobbyTests
{
    [Fact]
    public void ProfileComment()
    {
        using (var s = new Session("Mina"))
        {
            // No block time has been set yet, so the first update is stored as sent.
            Session.Ok(cb => NetManager.UpdateProfileALL(true, "hello all", (e, m) => cb((int)e)));
            // Putting ment_block one hour ahead makes the next update fall inside the block
            // window.
            lock (s.Server.Sync) { Assert.Equal("hello all", s.Me.ment); s.Me.ment_block = DateTime.Now.AddHours(1); }
            string[] messages = null;
            // The refusal returns PROFILE_BLOCK and fills the message array, whose first entry is
            // read below.
            Assert.Equal(Server.PROFILE_BLOCK, Session.Call(cb => NetManager.UpdateProfileALL(true, "again", (e, m) => { messages = m; cb((int)e); })));
            // Only the form of the first message is checked: it must parse as a date.
            Assert.True(DateTime.TryParse(messages[0], out _));
            // The refused text never replaces the stored comment.
            lock (s.Server.Sync) Assert.Equal("hello all", s.Me.ment);
        }
    }

    // The profile's experience bar: the signed-in user's record carries the level's max_exp from the first sign-in.
    [Fact]
    public void SignInCarriesTheLevelsMaxExp()
    {
        // The client's max_exp is compared with the server's value for level 1.
        using (new Session("Mina"))
            Assert.Equal(Server.MaxExp(1), NetManager.user.max_exp);
    }

    [Fact]
    public void NicknameChange()
    {
        using (var s = new Session("Mina"))
        {
            // Funding exactly NickPrice rubies means a successful rename must leave the balance at
            // zero.
            lock (s.Server.Sync) s.Me.money["rb"] = Server.NickPrice;
            Session.Ok(cb => NetManager.UpdateUserNickName("Nina", e => cb((int)e)));
            // AccountRefresh reloads the client caches, so the nickname and rubies read next
            // reflect the server after the change.
            Session.Ok(cb => NetManager.AccountRefresh(e => cb((int)e)));
            Assert.Equal("Nina", NetManager.user.nickname);
            Assert.Equal(0, NetManager.monetary.rb);
            // The server record agrees: it holds the new nick and no rubies are left.
            lock (s.Server.Sync) { Assert.Equal("Nina", s.Me.nick); Assert.Equal(0, s.Server.Money(s.Me, "rb")); }
        }
    }

    [Fact]
    public void NicknameRules()
    {
        using (var s = new Session("Mina"))
        {
            // After SignUp, requests come from Bob while s.Me stays Mina, so Mina's name is taken
            // by another account.
            s.SignUp("Bob");
            // Bob has no rubies yet, so the price check refuses before any name rule.
            Assert.Equal(Server.SHORTAGE_RUBY_0, Session.Call(cb => NetManager.UpdateUserNickName("Zed", e => cb((int)e))));
            // Bob is reached through FindByNick because s.Me is still Mina; he is given exactly
            // the price so the next refusals come from the name rules.
            lock (s.Server.Sync) s.Server.FindByNick("Bob").money["rb"] = Server.NickPrice;
            // "mina" differs from the existing "Mina" only in case and is still refused as a
            // duplicate.
            Assert.Equal(Server.NICKNAME_DUPLICATE_1, Session.Call(cb => NetManager.UpdateUserNickName("mina", e => cb((int)e))));
            // A space inside the name gives Err.NICKNAME_SPACE.
            Assert.Equal(Err.NICKNAME_SPACE, Session.Call(cb => NetManager.UpdateUserNickName("Z ed", e => cb((int)e))));
            // None of the refused attempts charged Bob.
            lock (s.Server.Sync) Assert.Equal(Server.NickPrice, s.Server.Money(s.Server.FindByNick("Bob"), "rb"));
        }
    }

    [Fact]
    public void AttendanceOncePerDay()
    {
        using (var s = new Session("Mina"))
        {
            NetData.AttendObj first = null, again = null;
            // Two refreshes on the same day: the first takes the day, the second only reports it.
            Session.Ok(cb => NetManager.AttendRefresh((e, a) => { first = a; cb((int)e); }));
            Session.Ok(cb => NetManager.AttendRefresh((e, a) => { again = a; cb((int)e); }));
            Assert.Equal("y", first.this_time);
            Assert.Equal("n", again.this_time);
            // The count stays at 1 after the second call, so the repeat added nothing.
            Assert.Equal(1, again.attend);
            // The day's rewards wait in the mail box as attendance gifts (type 1 and the every-day row).
            lock (s.Server.Sync)
            {
                // Attendance gifts carry source1 "atr"; source2 and gift_qty give each row and its
                // amount.
                Assert.Equal(new[] { "1 50", "4 5" }, s.Me.gifts.Where(g => g.source1 == "atr").Select(g => g.source2 + " " + g.gift_qty));
                // No dn was credited directly; the rewards stay in the mail box until collected.
                Assert.Equal(0, s.Server.Money(s.Me, "dn"));
            }
        }
    }

    // A new character's attendance (type 2 rows): one day a day, through the row's days.
    [Fact]
    public void NewCharacterAttendance()
    {
        using (var s = new Session("Mina"))
        {
            NetData.AttendObj attend = null;
            Session.Ok(cb => NetManager.AttendRefresh((e, a) => { attend = a; cb((int)e); }));
            // new_attend "y" reports that a new-character attendance is open.
            Assert.Equal("y", attend.new_attend);
            // day() wraps one NewAttendRefresh and returns its object, so each call is a fresh
            // attempt.
            Func<NetData.NewAttendObj> day = () => { NetData.NewAttendObj got = null; Session.Ok(cb => NetManager.NewAttendRefresh((e, a) => { got = a; cb((int)e); })); return got; };
            NetData.NewAttendObj first = day();
            // First take: this_time "y", row type 2, day 1.
            Assert.Equal(new object[] { "y", 2, 1 }, new object[] { first.this_time, first.new_attend_type, first.attend });
            Assert.Equal("n", day().this_time);
            // Moving attend_new_at back one day makes the next call count as a new day, so it
            // reaches day 2.
            lock (s.Server.Sync) s.Me.attend_new_at = DateTime.Now.AddDays(-1);
            Assert.Equal(2, day().attend);
            lock (s.Server.Sync) { s.Me.attend_new = 7; s.Me.attend_new_at = DateTime.Now.AddDays(-1); }   // the row's last day taken
            // Past the row's end, even a new day is not taken.
            Assert.Equal("n", day().this_time);
            // Only days 1 and 2 were paid, as "natr" gifts of 100 and 10.
            lock (s.Server.Sync) Assert.Equal(new[] { 100, 10 }, s.Me.gifts.Where(g => g.source1 == "natr").Select(g => g.gift_qty));
        }
    }

    // Content marks: the running server-only contentsMarkList rows, shown on the buttons of their newmarkList group.
    [Fact]
    public void ContentMarks()
    {
        using (var s = new Session("Mina"))
        using (Tables.Load())
        {
            // The badge refresh runs before the component is built, so the client holds current
            // badge data when the marks are worked out.
            Session.Ok(cb => NetManager.NewBadgeRefresh(e => cb((int)e)));
            var go = new UnityEngine.GameObject();
            // Unity does not run Awake or OnEnable on an inactive object, so the fields below are
            // set before the component's start-up code can run.
            go.SetActive(false);
            var mark = go.AddComponent<ElementContentsMark>();
            mark.newMark = new UnityEngine.GameObject();
            mark.eventMark = new UnityEngine.GameObject();
            // The two mark objects only record, through activeSelf, what RefreshMarks decides;
            // imgNew is left null.
            mark.imgNew = null;
            mark.RefreshMarks("Dancing_WorldTournament");
            // For this group the event mark shows and the new mark stays hidden.
            Assert.Equal(new[] { true, false }, new[] { mark.eventMark.activeSelf, mark.newMark.activeSelf });
        }
    }

    [Fact]
    public void SettingsAreKept()
    {
        using (var s = new Session("Mina"))
        {
            if (GameConfiguration.Instance == null) GameConfiguration.Create("settings");   // as UISceneController does after sign-in
            NetData.GameConfig config = null;
            // The three strings fill whisp, note and invite; the five bools come back below as "y"
            // or "n" in the same order.
            Session.Ok(cb => NetManager.ApplyConfig("x", "f", "a", false, true, false, true, false, e => cb((int)e)));
            Session.Ok(cb => NetManager.ConfigRefresh((e, c) => { config = c; cb((int)e); }));
            Assert.Equal(new[] { "x", "f", "a", "n", "y", "n", "y", "n" },
                new[] { config.whisp, config.note, config.invite, config.notice, config.night, config.gift, config.energy, config.profile });
            // The apply with "q" is refused with FIELD_MISSING and nothing of it is saved, as the
            // stored whisp shows.
            Assert.Equal(Err.FIELD_MISSING, Session.Call(cb => NetManager.ApplyConfig("q", "f", "a", true, true, true, true, true, e => cb((int)e))));
            lock (s.Server.Sync) Assert.Equal("x", s.Me.config["whisp"]);
        }
    }

    // The sign-in's user data carries the account's settings, which the photos read (AvatarThumb: PushProfile)
    // before any settings page is opened. Signing out clears them (ElementMainExpand), for the next start's load too.
    [Fact]
    public void SignInLoadsTheSettings()
    {
        using (new Session("Mina"))
        {
            // A unique key gives a configuration store that no other run has written.
            string key = "signin-" + Guid.NewGuid().ToString("N");
            GameConfiguration.Create(key);   // a new install's, as UISceneController makes it
            Session.Ok(cb => NetManager.ApplyConfig("f", "a", "a", true, true, true, true, false, e => cb((int)e)));
            // Settings are saved first; InqueryUserInformation then loads the user data that fills
            // GameConfiguration.
            Session.Ok(cb => NetManager.InqueryUserInformation(e => cb((int)e)));
            // Whisp "f" arrives as RecvWhisper, and the last flag, false, arrives as PushProfile
            // "n".
            Assert.Equal(new[] { "f", "n" }, new[] { GameConfiguration.Instance.RecvWhisper, GameConfiguration.Instance.PushProfile });
            GameConfiguration.Instance.Clear();
            GameConfiguration.Create(key);
            // Reopening under the same key after Clear finds RecvWhisper null, so Clear removes
            // what was stored, not just the instance.
            Assert.Null(GameConfiguration.Instance.RecvWhisper);
        }
    }

    [Fact]
    public void VipMarkAndNickColour()
    {
        using (var s = new Session("Mina"))
        {
            // Fills NetManager.vipStatus, which the following updates change in place.
            Session.Ok(cb => NetManager.VipStatusRefresh(e => cb((int)e)));
            Session.Ok(cb => NetManager.UpdateUserMarkVIP(true, e => cb((int)e)));
            Assert.Equal("y", NetManager.vipStatus.vip_title);   // the saved title, without a refresh
            // vipCondition opens the nickname colours from VIP 1.
            Assert.Equal(Err.FIELD_MISSING, Session.Call(cb => NetManager.UpdateUserNickColor(2, e => cb((int)e))));
            // The refused colour never reaches the client cache.
            Assert.NotEqual(2, NetManager.vipStatus.nick_color);
            // Raising vip to 1 on the server meets the colour condition.
            lock (s.Server.Sync) s.Me.vip = 1;
            Session.Ok(cb => NetManager.UpdateUserNickColor(2, e => cb((int)e)));
            Assert.Equal(2, NetManager.vipStatus.nick_color);
            // The server record holds the same colour as the client.
            lock (s.Server.Sync) Assert.Equal(2, s.Me.nick_color);
        }
    }

    [Fact]
    public void WithdrawalReserved()
    {
        using (var s = new Session("Mina"))
        {
            Session.Ok(cb => NetManager.AvatarDelReserve(e => cb((int)e)));
            // The check allows one minute before now, so only a freshly set reservation passes.
            lock (s.Server.Sync) Assert.True(s.Me.secede_at > DateTime.Now.AddMinutes(-1));
        }
    }

    [Fact]
    public void CouponCodeOncePerAccount()
    {
        using (var s = new Session("Mina"))
        {
            // Coupons is a ";"-separated list of CODE=kind:id:qty entries; here one gives 30 rb
            // and the other one cc10 coupon.
            lock (s.Server.Sync) s.Server.Options.Coupons = "WELCOME12345=money:rb:30;SALE10COSTUM=coupon:cc10:1";
            Session.Ok(cb => NetManager.ReqCuponUse("SALE10COSTUM", e => cb((int)e)));
            // The same code used again on the same account returns COUPON_ALREADY_USE.
            Assert.Equal(Server.COUPON_ALREADY_USE, Session.Call(cb => NetManager.ReqCuponUse("SALE10COSTUM", e => cb((int)e))));
            // An unknown code returns COUPON_EMPTY.
            Assert.Equal(Server.COUPON_EMPTY, Session.Call(cb => NetManager.ReqCuponUse("NOSUCHCODE12", e => cb((int)e))));
            int seq;
            // Single() also checks that the one successful use left exactly one gift.
            lock (s.Server.Sync) seq = s.Me.gifts.Single().gift_seq;
            // The coupon's reward waits in the mail box; collecting it brings the held coupons.
            Session.Ok(cb => NetManager.ObtainGiftMail(seq, 1, false, "a", new List<NetData.SelectSbox>(), -1, (e, l) => cb((int)e)));
            Assert.Equal("cc10", NetManager.invenCoupon.Single().coupon_id);
            // After collection the coupon is held both in the client's invenCoupon and on the
            // server record.
            lock (s.Server.Sync) Assert.Equal("cc10", s.Me.coupons.Single().coupon_id);
        }
    }

    [Fact]
    public void ProfilePhotoKeptAsSent()
    {
        using (var s = new Session("Mina"))
        {
            // A short base64 string serves as the photo body sent to the server.
            string photo = Convert.ToBase64String(new byte[] { 0xff, 0xd8, 0xff, 0xd9 });
            Session.Ok(cb => NetManager.ChangePhoto(true, photo, (e, m, url) => cb((int)e)));
            Assert.Equal("y", NetManager.user.photo.use);
            // The client gets a URL ending in ".jpg" for the photo.
            Assert.EndsWith(".jpg", NetManager.user.photo.url);
            // The server keeps the base64 text exactly as sent.
            lock (s.Server.Sync) Assert.Equal(photo, s.Me.photo);
            // Turning the photo on with an empty body is refused with PROFILE_NO_IMAGE.
            Assert.Equal(Server.PROFILE_NO_IMAGE, Session.Call(cb => NetManager.ChangePhoto(true, "", (e, m, url) => cb((int)e))));
            // Turning it off with an empty body succeeds.
            Session.Ok(cb => NetManager.ChangePhoto(false, "", (e, m, url) => cb((int)e)));
            Session.Ok(cb => NetManager.AccountRefresh(e => cb((int)e)));
            Assert.Equal("n", NetManager.user.photo.use);
            // Turning the photo off clears only the use flag; the stored photo is kept.
            lock (s.Server.Sync) Assert.Equal(photo, s.Me.photo);
        }
    }
}
