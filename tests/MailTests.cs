/*
 * Covers the mail box: gifts placed by Server.Give are listed, then collected into balances, and
 * notes are sent between characters. Each test builds server state directly under s.Server.Sync,
 * drives NetManager requests through Session, then compares the client's caches with the server
 * record. s.Me stays the first character even after SignUp switches who sends requests.
 */
using System.Collections.Generic;
using System.Linq;
using GameLib;
using GameServer;
using Xunit;

// Mail box (jobs_main §12): gifts collected into the balances, notes sent between characters.
public class MailTests
{
    [Fact]
    public void GiftListAndCollect()
    {
        using (var s = new Session("Mina"))
        {
            GameConfiguration.Create("mail");   // the gift list carries the tutorial steps, as after sign-in
            GameConfiguration.Instance.TutoProgress = s.Me.tutorial;
            Gift dn;
            // Give returns the new Gift; the next gift is numbered one above it, as the list check
            // relies on.
            lock (s.Server.Sync) { dn = s.Server.Give(s.Me, "money", "dn", 50, "op"); s.Server.Give(s.Me, "energy", "energy", 3, "op"); }
            List<NetData.MailObtainObj> list = null;
            int total = 0;
            // Page 0 with filter "a" returns the listed gifts and their total count.
            Session.Ok(cb => NetManager.RecvGiftBoxRefresh(0, "a", (e, l, n) => { list = l; total = n; cb((int)e); }));
            // Gifts are listed in the order they were given.
            Assert.Equal(new[] { dn.gift_seq, dn.gift_seq + 1 }, list.Select(g => g.gift_seq));
            Assert.Equal(2, total);
            int before = NetManager.monetary.dn;
            List<NetData.ObtainObj> got = null;
            // Only the dn gift is collected; the callback lists what was obtained.
            Session.Ok(cb => NetManager.ObtainGiftMail(dn.gift_seq, 1, true, "a", new List<NetData.SelectSbox>(), -1, (e, l) => { got = l; cb((int)e); }));
            Assert.Equal("dn", got.Single().id);
            Assert.Equal(before + 50, NetManager.monetary.dn);
            lock (s.Server.Sync)
            {
                Assert.Equal(50, s.Server.Money(s.Me, "dn"));
                // The energy gift is left in the box.
                Assert.Equal("energy", s.Me.gifts.Single().gift_type);
            }
        }
    }

    // A nickname ticket from the mail box renames without rubies and leaves the box; a taken name keeps it there.
    [Fact]
    public void NicknameTicket()
    {
        using (var s = new Session("Mina"))
        using (Tables.Loader())
        {
            Gift ticket;
            lock (s.Server.Sync)
            {
                ((List<Account>)s.Server.Accounts).Add(new Account { type = 1, id = "other", seq = 900, nick = "Bob", sex = "m" });
                ticket = s.Server.Give(s.Me, "ticket", "ni", 1, "op");
            }
            // The taken name is refused and the ticket is not spent.
            Assert.Equal(Server.NICKNAME_DUPLICATE_1, Session.Call(cb => NetManager.UpdateUserNickName_NickTicket(ticket.gift_seq, "Bob", e => cb((int)e))));
            Session.Ok(cb => NetManager.UpdateUserNickName_NickTicket(ticket.gift_seq, "Nina", e => cb((int)e)));
            Assert.Equal("Nina", NetManager.user.nickname);
            // The ticket left the box and no rubies were charged.
            lock (s.Server.Sync) { Assert.Equal("Nina", s.Me.nick); Assert.Empty(s.Me.gifts); Assert.Equal(0, s.Server.Money(s.Me, "rb")); }
        }
    }

    [Fact]
    public void CollectRules()
    {
        using (var s = new Session("Mina"))
        {
            Gift first;
            lock (s.Server.Sync)
            {
                first = s.Server.Give(s.Me, "money", "dn", 10, "op");
                s.Server.Give(s.Me, "energy", "energy", 3, "op");
                s.Server.Give(s.Me, "money", "rb", 7, "op");
            }
            // A missing gift is refused; "collect all" without energy leaves the energy gift.
            Assert.Equal(Server.LETTERBOX_NOTFOUND_GIFT, Session.Call(cb => NetManager.ObtainGiftMail(999, 1, true, "a", new List<NetData.SelectSbox>(), -1, (e, l) => cb((int)e))));
            // A count of 10 is more than the three gifts, yet the rb gift is still collected, as
            // the 7 rubies below show.
            Session.Ok(cb => NetManager.ObtainGiftMail(first.gift_seq, 10, false, "a", new List<NetData.SelectSbox>(), -1, (e, l) => cb((int)e)));
            lock (s.Server.Sync)
            {
                Assert.Equal("energy", s.Me.gifts.Single().gift_type);
                Assert.Equal(7, s.Server.Money(s.Me, "rb"));
            }
        }
    }

    [Fact]
    public void NoteSendAndRead()
    {
        using (var s = new Session("Mina"))
        {
            // From here Bob sends, and the note goes to Mina.
            s.SignUp("Bob");
            NetData.MailSendResult sent = null;
            Session.Ok(cb => NetManager.SendMail("Mina", "hello", "", (e, r) => { sent = r; cb((int)e); }));
            // Bob writing to himself returns LETTERBOX_CANT_SELF; an unknown nickname returns
            // LETTERBOX_NOTFOUND_USER.
            Assert.Equal(Server.LETTERBOX_CANT_SELF, Session.Call(cb => NetManager.SendMail("Bob", "x", "", (e, r) => cb((int)e))));
            Assert.Equal(Server.LETTERBOX_NOTFOUND_USER, Session.Call(cb => NetManager.SendMail("Nobody", "x", "", (e, r) => cb((int)e))));
            List<NetData.MailMsg> box = null;
            Session.Ok(cb => NetManager.SendMailBoxRefresh(0, (e, l, n) => { box = l; cb((int)e); }));
            Assert.Equal(sent.note_seq, box.Single().note_seq);
            // The sent box shows the note under its recipient's nickname.
            Assert.Equal("Mina", box.Single().nickname);
            lock (s.Server.Sync)
            {
                // s.Me is still Mina, so her notes_in holds the received note, unread.
                Note got = s.Me.notes_in.Single();
                Assert.Equal("hello", got.contents);
                Assert.Equal("n", got.read_yn);
            }
        }
    }

    // The family tab: a family has no notes (no command sends one).
    [Fact]
    public void FamilyTabListsNoNotes()
    {
        using (var s = new Session("Mina"))
        {
            // Founds the family "Stars" with Mina as its first member.
            FamilyTests.Found(s, s.Me, "Stars", "n");
            List<NetData.MailMsg> box = null;
            int count = -1;
            Session.Ok(cb => NetManager.RecvFamBoxRefresh(0, (e, l, n) => { box = l; count = n; cb((int)e); }));
            Assert.Empty(box);
            // The list is empty and the count is 0, not just an empty page.
            Assert.Equal(0, count);
        }
    }
}
