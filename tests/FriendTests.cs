/*
 * Tests finding, requesting, accepting, gifting, sorting, recommending and removing friends. Each
 * test moves the client between characters on one Session's server: a request sent by one
 * character is answered after As signs in as the other. The tests check the client's lists, such
 * as NetManager.invenFriends, against the accounts' follows, which they read under s.Server.Sync.
 */
using System.Collections.Generic;
using System.Linq;
using GameLib;
using GameServer;
using Xunit;

public class FriendTests
{
    /// <summary>Signs the client in as another character of the session's server.</summary>
    internal static void As(Account a)
    {
        // AccountJoin signs in as whichever id and auth were set last. The client keeps that
        // account until the next As or SignUp.
        AccountConfiguration.Instance.AccountID = a.id;
        AccountConfiguration.Instance.AccountAuth = a.auth;
        Session.Ok(cb => NetManager.AccountJoin(e => cb((int)e)));
    }

    /// <summary>
    /// Returns the search result so that a test can pick one entry with Single.
    /// </summary>
    static List<NetData.Friend> Find(string nick)
    {
        List<NetData.Friend> found = null;
        Session.Ok(cb => NetManager.FriendsSearchByNick(nick, (e, list) => { found = list; cb((int)e); }));
        return found;
    }

    [Fact]
    public void FindRequestAcceptAndGift()
    {
        using (var s = new Session("Mina"))
        {
            // SignUp leaves the client acting as Other, so the search and request below come from
            // Other.
            Account other = s.SignUp("Other");
            // The lower-case fragment "min" still finds Mina, who is not yet a friend (friendship
            // n).
            NetData.Friend mina = Find("min").Single();
            Assert.Equal(UIHelper.FriendType.n, mina.friendship);
            Session.Ok(cb => NetManager.RequestFriendShip(false, mina.user_seq, e => cb((int)e)));
            // A second request while the first is pending fails with ERROR_FRIEND_ALREADY_SEND.
            Assert.Equal(NetManager.ErrorCode.ERROR_FRIEND_ALREADY_SEND, (NetManager.ErrorCode)Session.Call(cb => NetManager.RequestFriendShip(false, mina.user_seq, e => cb((int)e))));

            As(s.Me);
            List<NetData.Friend> asking = null;
            Session.Ok(cb => NetManager.FriendsReciveRefresh((e, list) => { asking = list; cb((int)e); }));
            Assert.Equal("Other", asking.Single().nickname);
            // Accepting (true) with the requester's seq makes the friendship. The refreshed
            // invenFriends then holds Other with gifting open.
            Session.Ok(cb => NetManager.RequestFriendShip(true, other.seq, e => cb((int)e)));
            Assert.Equal(other.seq, NetManager.invenFriends.Single().user_seq);
            Assert.Equal("y", NetManager.invenFriends[0].enable_gift);

            int sc = NetManager.monetary.sc;
            // Sending to a friend also adds FriendGiftSc to the sender's own sc. With the only
            // friend already gifted, sending to all fails with ERROR_COSTUME_GIFTSEND_ALREADY.
            Session.Ok(cb => NetManager.FriendSendSC(other.seq, (e, got) => cb((int)e)));
            Assert.Equal(sc + Server.FriendGiftSc, NetManager.monetary.sc);
            Assert.Equal(NetManager.ErrorCode.ERROR_COSTUME_GIFTSEND_ALREADY, (NetManager.ErrorCode)Session.Call(cb => NetManager.FriendSendSCAll((e, got) => cb((int)e))));
            lock (s.Server.Sync)
            {
                Assert.Equal(Server.FriendGiftSc, s.Server.Money(s.Me, "sc"));
                // Accepting leaves each account following the other.
                Assert.Contains(other.seq, s.Me.follows);
                Assert.Contains(s.Me.seq, other.follows);
            }
        }
    }

    // The friend page's name sort: ascending lists A to Z, the arrow pressed again Z to A.
    [Fact]
    public void FriendListSortsByName()
    {
        using (var s = new Session("Mina"))
        {
            // Each pass signs up a new character, has it send Mina a request, then switches to
            // Mina to accept. Mina ends with two friends, added out of name order.
            foreach (string nick in new[] { "Bo", "Al" })
            {
                Account a = s.SignUp(nick);
                Session.Ok(cb => NetManager.RequestFriendShip(false, s.Me.seq, e => cb((int)e)));
                As(s.Me);
                Session.Ok(cb => NetManager.RequestFriendShip(true, a.seq, e => cb((int)e)));
            }
            if (GameConfiguration.Instance == null) GameConfiguration.Create("settings");   // the rows' memos, as after sign-in
            var grid = new UnityEngine.GameObject("friends").AddComponent<ExtendScrollFriends>();
            var lines = grid.GetComponent<ScrollGrid>();
            lines.columRowAmount = lines.columColAmount = 1;   // one friend a line, as the page's prefab lays it out
            // The sort reorders NetManager.invenFriends itself, and that list is what the asserts
            // read.
            grid.SetCondition(ElementGameFriends.SortType.Name, true, 0);
            Assert.Equal(new[] { "Al", "Bo" }, NetManager.invenFriends.Select(f => f.nickname));
            grid.Sort(ElementGameFriends.SortType.Name, false);
            Assert.Equal(new[] { "Bo", "Al" }, NetManager.invenFriends.Select(f => f.nickname));
        }
    }

    [Fact]
    public void RecommendAndRemove()
    {
        using (var s = new Session("Mina"))
        {
            Account other = s.SignUp("Other", "m");
            List<NetData.Friend> rec = null;
            // As Other, the "f" filter finds Mina and the "m" filter finds no one, so the searcher
            // is left out of its own results.
            Session.Ok(cb => NetManager.FriendsSearchByOption(true, "f", false, (e, list) => { rec = list; cb((int)e); }));
            Assert.Equal(s.Me.seq, rec.Single().user_seq);
            Session.Ok(cb => NetManager.FriendsSearchByOption(true, "m", false, (e, list) => { rec = list; cb((int)e); }));
            Assert.Empty(rec);
            As(s.Me);   // the default filter "a" lists both sexes
            Session.Ok(cb => NetManager.FriendsSearchByOption(true, "a", false, (e, list) => { rec = list; cb((int)e); }));
            Assert.Equal(other.seq, rec.Single().user_seq);
            As(other);

            Session.Ok(cb => NetManager.RequestFriendShip(false, s.Me.seq, e => cb((int)e)));
            // A pending request is not a friendship, so gifting to Mina fails with
            // ERROR_FRIEND_NOT_FRIEND.
            Assert.Equal(NetManager.ErrorCode.ERROR_FRIEND_NOT_FRIEND, (NetManager.ErrorCode)Session.Call(cb => NetManager.FriendSendSC(s.Me.seq, (e, got) => cb((int)e))));
            As(s.Me);
            // Removing Other from Mina's side empties Mina's list and Other's follows as well.
            Session.Ok(cb => NetManager.RequestPeerUnFollow(true, new[] { other.seq }, e => cb((int)e)));
            Assert.Empty(NetManager.invenFriends);
            lock (s.Server.Sync) Assert.Empty(other.follows);
        }
    }
}
