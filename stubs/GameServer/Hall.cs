// Stand-in for the game's servers: the dancing hall's friends panel (who of my friends or family is online,
// their row and photo, joining the room one is in) and its play history (the players met and the rooms
// played in the matches the rooms relay).
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public sealed partial class Account
    {
        public List<long> met = new List<long>();   // players met in the last matches, the latest first
    }

    public sealed partial class Server
    {
        /// <summary>Players and rooms a character's play history keeps: the most get_others_info answers, which
        /// fetches the With user tab's profiles in one call.</summary>
        public const int HallHistory = 10;

        readonly Dictionary<long, List<int>> playedRooms = new Dictionary<long, List<int>>();   // character → rooms played, the latest first (rooms live in memory)

        /// <summary>After a match: each member keeps the others met and the room, the latest first.</summary>
        void Played(Room r)
        {
            foreach (Peer p in r.Members)
            {
                List<int> rooms;
                if (!playedRooms.TryGetValue(p.Acc.seq, out rooms)) playedRooms[p.Acc.seq] = rooms = new List<int>();
                Latest(rooms, r.Seq);
                foreach (Peer o in r.Members.Where(o => o.Acc != p.Acc)) Latest(p.Acc.met, o.Acc.seq);
            }
        }

        static void Latest<T>(List<T> list, T item)
        {
            list.Remove(item);
            list.Insert(0, item);
            if (list.Count > HallHistory) list.RemoveRange(HallHistory, list.Count - HallHistory);
        }

        /// <summary>get_player_connected(flag: friend / fam) → players: my friends, or my family's members, online now.</summary>
        [Tcp]
        Obj get_player_connected(Call c)
        {
            Family f = FamilyOf(c.Acc);
            List<Account> list = c.Str("flag") == "fam" ? (f == null ? new List<Account>() : Members(f)) : Friends(c.Acc);
            var online = LivePeers.Select(p => p.Acc).ToList();
            return new Obj { ["players"] = list.Where(a => a != c.Acc && online.Contains(a)).Select(a => (object)a.seq).ToList() };
        }

        /// <summary>qUserSimple(character) → sUserSimple(character, nick, level, grade, sex, hair, face, photo used, nick decoration).</summary>
        [Udp]
        void qUserSimple(UdpMsg m)
        {
            Account a = FindBySeq(m.I64());
            if (a == null || !a.HasCharacter) return;
            Obj worn = Wearing(a), deco = Deco(a);
            Send(m.Peer, 0, "sUserSimple", a.seq, a.nick, a.lvl, a.grade, a.sex, (string)worn["w"], (string)worn["f"],
                (byte)(a.photo_use == "y" ? 1 : 0), (string)deco["n"]);
        }

        /// <summary>qPhoto(character) → sPhoto(character, the url set_photo serves; empty with no photo in use).</summary>
        [Udp]
        void qPhoto(UdpMsg m)
        {
            Account a = FindBySeq(m.I64());
            if (a != null) Send(m.Peer, 0, "sPhoto", a.seq, (string)PhotoObj(a)["url"]);
        }

        /// <summary>qUserHist → sUserHist(n, n × character): the players met, the latest first.</summary>
        [Udp]
        void qUserHist(UdpMsg m)
        {
            var args = new List<object> { (byte)m.Peer.Acc.met.Count };
            args.AddRange(m.Peer.Acc.met.Select(s => (object)s));
            Send(m.Peer, 0, "sUserHist", args.ToArray());
        }

        /// <summary>qRoomHist → sRoomHist(n, n × room): the rooms played that are still open, the latest first.</summary>
        [Udp]
        void qRoomHist(UdpMsg m)
        {
            List<int> rooms;
            playedRooms.TryGetValue(m.Peer.Acc.seq, out rooms);
            var open = (rooms ?? new List<int>()).Where(Rooms.ContainsKey).Select(s => (object)s).ToList();
            Send(m.Peer, 0, "sRoomHist", new object[] { (byte)open.Count }.Concat(open).ToArray());
        }

        /// <summary>The hall room a character plays or watches in.</summary>
        Room RoomWith(long seq)
        {
            return Rooms.Values.FirstOrDefault(r => r.Members.Concat(r.Watchers).Any(p => p.Acc.seq == seq && p.Ka == p.Acc.ka));
        }

        /// <summary>qPlayWith(character, password) → sJoinRoom as qJoinRoom into the room it is in: 6 when in none,
        /// 7 (asks the password) for a locked room asked without one.</summary>
        [Udp]
        void qPlayWith(UdpMsg m)
        {
            Room r = RoomWith(m.I64());
            string pass = m.Str();
            if (r == null || r.Pass.Length > 0 && pass == "") Send(m.Peer, 0, "sJoinRoom", RoomData(r ?? new Room(), r == null ? RoomResult.NoUserRoom : RoomResult.PasswordFirst));
            else Join(m.Peer, r, pass);
        }

        /// <summary>qWatchWith(character, password) → sJoinRoom as qWatchRoom into the room it is in, with qPlayWith's refusals.</summary>
        [Udp]
        void qWatchWith(UdpMsg m)
        {
            Room r = RoomWith(m.I64());
            string pass = m.Str();
            if (r == null || r.Pass.Length > 0 && pass == "") Send(m.Peer, 0, "sJoinRoom", RoomData(r ?? new Room(), r == null ? RoomResult.NoUserRoom : RoomResult.PasswordFirst));
            else Watch(m.Peer, r, pass);
        }
    }
}
