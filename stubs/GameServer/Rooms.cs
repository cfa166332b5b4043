// Stand-in for the game's servers: the dancing-hall rooms on the UDP side (list, create, join,
// quick-join, leave, ready, team, slot lock, start, ban, in-room chat and the stage relay).
// Slots are 1..6 on the wire; an empty slot's user is 0 (the client's empty entry, PVPRoom.DeleteUser: a room
// refresh puts it in place of whoever left the seat).
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServer
{
    /// <summary>One game room. Slot states follow the client's BaseRoom.UserState: 0 empty, 1 idle,
    /// 2 ready, 8 locked, 9 master.</summary>
    public sealed class Room
    {
        public const int Size = 6;
        public int Seq;
        public byte Mode, Cate, Bg, Txt, Observer, Quiet, GradeOff, Phase, Bpm, Master = 1, CrewGroup, Crew;   // Bpm: the band's MUSIC_RNDS place + 1; Phase: key type × 10 + level, 0 unset (the stage plays 22)
        // A new room's stage is the random one (the client's PVPRoomHelper.STAGE_RND), which the master's
        // begin turns into a stage of the data; the room-making request sends none.
        public string Title = "", Pass = "", Music = "", Stage = "stage_00_0";
        public int Teams = -1;   // the team mode the master set on the settings page (qConfigRoom); -1: the mode's own
        public bool Prevent, Playing;
        public readonly Peer[] Slots = new Peer[Size];
        public readonly List<Peer> Watchers = new List<Peer>();                           // observers, newest last
        public readonly List<Peer> Reserved = new List<Peer>();                           // observers waiting for a seat (qPlayRsrv), first first
        public readonly byte[] State = new byte[Size], Team = new byte[Size];
        public readonly Dictionary<byte, string> Data = new Dictionary<byte, string>();   // Net_PVP_Set_Data slots
        public readonly Dictionary<long, byte> Entered = new Dictionary<long, byte>();    // Net_EnterPlayer state by player
        public readonly Dictionary<long, byte> RankPt = new Dictionary<long, byte>();     // Net_EnterPlayer rank points: 1 when the player spends energy
        public readonly Dictionary<long, StageEnd> Ends = new Dictionary<long, StageEnd>();  // Net_PVP_PlayEnd by player
        public readonly Dictionary<long, object[]> Results = new Dictionary<long, object[]>();  // the answers sent
        public System.DateTime FirstEnd, FirstVoteAsk;
        public readonly Dictionary<long, long> Votes = new Dictionary<long, long>();        // club: voter -> favourite
        public readonly Dictionary<long, long[]> Partners = new Dictionary<long, long[]>(); // club: lady -> (couple number, man)

        public IEnumerable<Peer> Members { get { return Slots.Where(p => p != null); } }
        public int SlotOf(Peer p) { return System.Array.IndexOf(Slots, p) + 1; }
        public int FreeSlot() { for (int i = 0; i < Size; i++) if (Slots[i] == null && State[i] != 8) return i + 1; return 0; }
    }

    /// <summary>One player's end of a stage: its seven judge counts, everyone's scores as it saw them, its chance level.</summary>
    public sealed class StageEnd
    {
        public short[] Counts;
        public readonly Dictionary<long, int> Scores = new Dictionary<long, int>();
        public byte Chance;
        public int Boss;        // battle party: the boss's score
        public short[] Party;   // battle party: fantastic, grand, sync
    }

    /// <summary>Join results, as the client's PVPLobby_NetHandler.PVPResult numbers them.</summary>
    public enum RoomResult : byte { Clear = 0, AlreadyPlay = 1, Full = 2, NoneFound = 3, Alone = 3 /* qGoToWch */, InOtherRoom = 4, WrongPassword = 5, NoUserRoom = 6, PasswordFirst = 7, Observer = 10,
        NoObservers = 11, ObserversFull = 12, NotCoupleWithMaster = 22, NotAchieveWp = 24, NotAchieveLp = 25 }

    public sealed partial class Server
    {
        public readonly Dictionary<int, Room> Rooms = new Dictionary<int, Room>();
        int nextRoom = 1;

        /// <summary>The hall's rooms and the tournaments' match rooms.</summary>
        IEnumerable<Room> AllRooms { get { return Rooms.Values.Concat(TournRooms.Select(t => t.Room)); } }

        public Room RoomOf(Peer p) { return AllRooms.FirstOrDefault(r => r.Slots.Contains(p)); }

        /// <summary>The room the peer watches as an observer.</summary>
        public Room WatchedRoom(Peer p) { return AllRooms.FirstOrDefault(r => r.Watchers.Contains(p)); }

        /// <summary>To the room's players and its observers.</summary>
        void ToRoom(Room r, long sender, string cmd, params object[] args)
        {
            foreach (Peer p in r.Members.Concat(r.Watchers).ToList()) Send(p, sender, cmd, args);
        }

        static byte TeamMode(Room r) { return r.Teams >= 0 ? (byte)r.Teams : TeamMode(r.Mode); }

        static byte TeamMode(byte mode)
        {
            switch (mode)
            {
                case 2: case 6: case 7: return 1;      // couple, wedding, love party: teams
                case 4: return 2;                      // club
                case 5: case 8: case 11: return 3;     // battle parties
                default: return 0;
            }
        }

        /// <summary>The room snapshot read by ConvertDataRoom (sJoinRoom, sRoomInfo).</summary>
        object[] RoomData(Room r, RoomResult result)
        {
            var a = new List<object> { r.Seq, (byte)result, r.Mode, r.Cate, r.Title, r.Phase, r.Stage, r.Music, r.Master };
            System.Func<int, long> seq = i => r.Slots[i] == null ? 0L : r.Slots[i].Acc.seq;
            for (int i = 0; i < 4; i++) a.Add(seq(i));
            a.Add((byte)Room.Size);
            for (int i = 0; i < 4; i++) a.Add(r.State[i]);
            a.Add(TeamMode(r));
            for (int i = 0; i < 4; i++) a.Add(r.Team[i]);
            // 1: shown in the lobby (BaseRoom.GetDisPlayType; bConfigRoom sends it as 0): the hall lists every room.
            a.AddRange(new object[] { (byte)1, (byte)0, r.Observer, r.Bg, r.Txt, r.Quiet, r.GradeOff,
                seq(4), seq(5), r.State[4], r.State[5], r.Team[4], r.Team[5],
                (byte)(r.Playing ? 1 : 0), (byte)1, (byte)0, "", (byte)0, (byte)0, (byte)(r.Pass.Length > 0 ? 1 : 0) });
            for (int i = 0; i < Room.Size; i++) a.Add(r.Slots[i] == null ? "" : (string)Wearing(r.Slots[i].Acc)["v"]);   // each seat's ride
            return a.ToArray();
        }

        void Seat(Room r, Peer p, int slot)
        {
            r.Slots[slot - 1] = p;
            r.State[slot - 1] = (byte)(slot == r.Master ? 9 : 1);
            r.Team[slot - 1] = (byte)(TeamMode(r) == 1 ? (slot % 2 == 1 ? 1 : 2) : 0);
        }

        /// <summary>A wedding's or love party's start (PVPRoomHelper.OnValidOwnItem) stops a player with no couple who holds no ticket of the room (p0001 / p0002).</summary>
        bool WpLpStops(Room r, Account a)
        {
            System.DateTime until;
            return (r.Mode == 6 || r.Mode == 7) && FindBySeq(a.couple_seq) == null && !(a.items.TryGetValue(r.Mode == 6 ? "p0001" : "p0002", out until) && until > Now);
        }

        /// <summary>Puts the peer in the room and tells it (sJoinRoom) and the others (bEnter: slot, team,
        /// in the order PVPUINetController.OnReciveEnterRoom takes them).</summary>
        void Join(Peer p, Room r, string pass)
        {
            RoomResult res = r == null ? RoomResult.NoneFound : r.Playing || r.Prevent ? RoomResult.AlreadyPlay
                : r.FreeSlot() == 0 ? RoomResult.Full : r.Pass.Length > 0 && r.Pass != pass ? RoomResult.WrongPassword
                : r.Mode == 11 && r.Slots[r.Master - 1].Acc.couple_seq != p.Acc.seq ? RoomResult.NotCoupleWithMaster   // a couple battle party: the master's partner only
                : WpLpStops(r, p.Acc) ? (r.Mode == 6 ? RoomResult.NotAchieveWp : RoomResult.NotAchieveLp) : RoomResult.Clear;
            if (res != RoomResult.Clear) { Send(p, 0, "sJoinRoom", RoomData(r ?? new Room(), res)); return; }
            Leave(p);
            int slot = r.FreeSlot();
            Seat(r, p, slot);
            Send(p, 0, "sJoinRoom", RoomData(r, RoomResult.Clear));
            BtInfo(p, r);
            foreach (Peer o in r.Members.Where(o => o != p).ToList())
                Send(o, p.Acc.seq, "bEnter", (byte)slot, r.Team[slot - 1]);
        }

        /// <summary>Takes the peer out of its room; the master's seat passes to the next member. bQuit carries
        /// slot, master slot, vip, colours and grade-off, as PVPUINetController.OnReciveExitRoom takes them.</summary>
        void Leave(Peer p)
        {
            Room w = WatchedRoom(p);
            if (w != null)
            {
                // An observer leaves as slot 255 (PVPRoom.OnReciveExitUser).
                w.Watchers.Remove(p);
                w.Reserved.Remove(p);
                ToRoom(w, p.Acc.seq, "bQuit", (byte)255, w.Master, (byte)0, w.Bg, w.Txt, w.GradeOff);
            }
            Room r = RoomOf(p);
            if (r == null) return;
            if (!Rooms.ContainsValue(r)) { LeaveTournRooms(p.Acc.seq); return; }   // a tournament match room
            int slot = r.SlotOf(p);
            r.Slots[slot - 1] = null;
            r.State[slot - 1] = 0;
            r.Team[slot - 1] = 0;
            if (!r.Members.Any()) { ToRoom(r, p.Acc.seq, "bQuit", (byte)slot, r.Master, (byte)0, r.Bg, r.Txt, r.GradeOff); Rooms.Remove(r.Seq); return; }   // the observers see the seat emptied
            if (slot == r.Master)
            {
                r.Master = (byte)r.SlotOf(r.Members.First());
                r.State[r.Master - 1] = 9;
            }
            ToRoom(r, p.Acc.seq, "bQuit", (byte)slot, r.Master, (byte)0, r.Bg, r.Txt, r.GradeOff);
            FillSeats(r);
        }

        // ---- lobby -----------------------------------------------------------------------------

        /// <summary>qAmIRoom → sYouAreRoom(2 in a room / 0 in the lobby, room number).</summary>
        [Udp]
        void qAmIRoom(UdpMsg m)
        {
            Room r = RoomOf(m.Peer) ?? WatchedRoom(m.Peer);
            Send(m.Peer, 0, "sYouAreRoom", (byte)(r != null ? 2 : 0), r != null ? r.Seq : 0);
        }

        /// <summary>qRoomIdList(with locked, mode, category, quiet, bpm; 0 / quiet 2: any) → sRoomIdList(n, room numbers).</summary>
        [Udp]
        void qRoomIdList(UdpMsg m)
        {
            bool locked = m.U8() == 1;
            byte mode = m.U8(), cate = m.U8(), quiet = m.U8(), bpm = m.U8();
            var found = Rooms.Values.Where(r => (locked || r.Pass.Length == 0) && (mode == 0 || r.Mode == mode) && (cate == 0 || r.Cate == cate)
                && (quiet == 2 || r.Quiet == quiet) && (bpm == 0 || r.Bpm == bpm)).Take(255).Select(r => (object)r.Seq).ToList();
            Send(m.Peer, 0, "sRoomIdList", new object[] { (byte)found.Count }.Concat(found).ToArray());
        }

        /// <summary>qRoomStatus(room) → sRoomStatus: the list row of one room.</summary>
        [Udp]
        void qRoomStatus(UdpMsg m)
        {
            Room r;
            if (!Rooms.TryGetValue(m.I32(), out r)) return;
            var members = r.Members.ToList();
            Send(m.Peer, 0, "sRoomStatus", r.Seq, (byte)(r.Playing ? 1 : 0), r.Mode, r.Cate, (byte)members.Count(p => p.Acc.sex == "m"),
                (byte)members.Count(p => p.Acc.sex != "m"), (byte)Room.Size, r.Title, (byte)(r.Pass.Length > 0 ? 1 : 0), (byte)0,
                r.Bg, r.Txt, r.Observer, r.Quiet, r.GradeOff);
        }

        /// <summary>qRoomDetail(room) → sRoomDetail: music, difficulty (what the stage plays: 22 for an unset phase) and the players;
        /// for a room no longer there, room 0 and no players (the client's "This room no longer exists.").</summary>
        [Udp]
        void qRoomDetail(UdpMsg m)
        {
            Room r;
            if (!Rooms.TryGetValue(m.I32(), out r)) { Send(m.Peer, 0, "sRoomDetail", 0, "", (byte)0, (byte)0, (byte)0, (byte)0, (byte)0); return; }
            var a = new List<object> { r.Seq, r.Music, r.Phase == 0 ? (byte)22 : r.Phase, (byte)r.Members.Count() };
            foreach (Account acc in r.Members.Select(p => p.Acc))
                a.AddRange(new object[] { acc.seq, acc.sex ?? "f", "", "", acc.nick ?? "", (byte)acc.lvl, (short)acc.grade, (byte)0, "" });
            a.AddRange(new object[] { (byte)r.Watchers.Count, r.Quiet, r.GradeOff });
            Send(m.Peer, 0, "sRoomDetail", a.ToArray());
        }

        /// <summary>qMakeRoom(mode, category, title, locked, password, bg, text colour, observer mode,
        /// quiet, music, bpm) → sJoinRoom with the maker in slot 1 as master; it sends no phase (0: the stage plays 22).</summary>
        [Udp]
        void qMakeRoom(UdpMsg m)
        {
            var r = new Room { Mode = m.U8(), Cate = m.U8(), Title = m.Str() };
            m.U8();
            r.Pass = m.Str();
            r.Bg = m.U8(); r.Txt = m.U8(); r.Observer = m.U8(); r.Quiet = m.U8();
            r.Music = m.Str(); r.Bpm = m.U8();
            JsonData crew = TeamMode(r.Mode) == 3 ? TableRows(BtList(r.Mode)).FirstOrDefault() : null;   // a party's first crew of its list
            if (crew != null) { r.CrewGroup = (byte)I(crew, "crew_group"); r.Crew = (byte)I(crew, "crew"); }
            Leave(m.Peer);
            r.Seq = nextRoom++;
            Rooms[r.Seq] = r;
            Seat(r, m.Peer, 1);
            Send(m.Peer, 0, "sJoinRoom", RoomData(r, RoomResult.Clear));
            BtInfo(m.Peer, r);
        }

        /// <summary>qJoinRoom(room, password) → sJoinRoom (full, playing, wrong password, not the couple battle party master's partner, a wedding or love party its start would stop, no such room as "none found": the result only).</summary>
        [Udp]
        void qJoinRoom(UdpMsg m)
        {
            Room r;
            Rooms.TryGetValue(m.I32(), out r);
            Join(m.Peer, r, m.Str());
        }

        /// <summary>qJoinQuick(mode, bpm, quiet) → sJoinRoom into the first open room of the mode (0: any mode), or "none found".</summary>
        [Udp]
        void qJoinQuick(UdpMsg m)
        {
            byte mode = m.U8(), bpm = m.U8(), quiet = m.U8();
            Room r = Rooms.Values.FirstOrDefault(x => (mode == 0 || x.Mode == mode) && (bpm == 0 || x.Bpm == bpm) && (quiet == 2 || x.Quiet == quiet)
                && x.Pass.Length == 0 && !x.Playing && !x.Prevent && x.FreeSlot() > 0 && !x.Slots.Contains(m.Peer)
                && (x.Mode != 11 || x.Slots[x.Master - 1].Acc.couple_seq == m.Peer.Acc.seq) && !WpLpStops(x, m.Peer.Acc));
            if (r == null) Send(m.Peer, 0, "sJoinRoom", RoomData(new Room(), RoomResult.NoneFound));
            else Join(m.Peer, r, "");
        }

        // ---- observers ---------------------------------------------------------------------------

        public const int MaxWatchers = 10;   // observers a room takes (the data has no figure)

        /// <summary>qWatchRoom(room: a hall room or a tournament's match room, password) → sJoinRoom(result 10 "observer") and bEntWch(0, nick, grade) from
        /// the observer to the room, itself included; a room that shuts out observers (observer mode 0, or 2
        /// and not of the master's family) answers 11, a full list 12, no such room 3 ("none found", as qJoinRoom). A room at play may be watched.</summary>
        [Udp]
        void qWatchRoom(UdpMsg m)
        {
            int seq = m.I32();
            Watch(m.Peer, AllRooms.FirstOrDefault(r => r.Seq == seq), m.Str());
        }

        void Watch(Peer p, Room r, string pass)
        {
            Account master = r == null || r.Slots[r.Master - 1] == null ? null : r.Slots[r.Master - 1].Acc;
            RoomResult res = r == null ? RoomResult.NoneFound
                : r.Observer == 0 || r.Observer == 2 && (p.Acc.fam_seq == 0 || master == null || master.fam_seq != p.Acc.fam_seq) ? RoomResult.NoObservers
                : r.Watchers.Count >= MaxWatchers ? RoomResult.ObserversFull : r.Pass.Length > 0 && r.Pass != pass ? RoomResult.WrongPassword : RoomResult.Observer;
            if (res != RoomResult.Observer) { Send(p, 0, "sJoinRoom", RoomData(r ?? new Room(), res)); return; }
            Leave(p);
            r.Watchers.Add(p);
            Send(p, 0, "sJoinRoom", RoomData(r, RoomResult.Observer));
            BtInfo(p, r);
            ToRoom(r, p.Acc.seq, "bEntWch", (byte)0, p.Acc.nick ?? "", "");
        }

        /// <summary>qWatchers(order: 0 arrival, 1 name) → sWatchers(page 0, order, n, n × (seq, nick, grade)).</summary>
        [Udp]
        void qWatchers(UdpMsg m)
        {
            byte order = m.U8();
            Room r = RoomOf(m.Peer) ?? WatchedRoom(m.Peer);
            if (r == null) return;
            var list = order == 1 ? r.Watchers.OrderBy(p => p.Acc.nick).ToList() : r.Watchers.ToList();
            var a = new List<object> { (byte)0, order, (byte)list.Count };
            foreach (Peer p in list) a.AddRange(new object[] { p.Acc.seq, p.Acc.nick ?? "", "" });
            Send(m.Peer, 0, "sWatchers", a.ToArray());
        }

        /// <summary>qPlayInfo by an observer → sPlayInfo(1 at play / 0 not, music, stage): it joins the match being played.</summary>
        [Udp]
        void qPlayInfo(UdpMsg m)
        {
            Room r = WatchedRoom(m.Peer);
            if (r != null) Send(m.Peer, 0, "sPlayInfo", (byte)(r.Playing ? 1 : 0), r.Music, r.Stage);
        }

        /// <summary>qBanWch(observer) by the master → bBanWch(0, observer) to the room, the banished included, who leaves.</summary>
        [Udp]
        void qBanWch(UdpMsg m)
        {
            long seq = m.I64();
            Room r = RoomOf(m.Peer);
            Peer w = r == null || r.SlotOf(m.Peer) != r.Master ? null : r.Watchers.FirstOrDefault(p => p.Acc.seq == seq);
            if (w == null) return;
            ToRoom(r, m.Peer.Acc.seq, "bBanWch", (byte)0, seq);
            r.Watchers.Remove(w);
            r.Reserved.Remove(w);
        }

        /// <summary>qGoToWch by a player → sGoToWch(result, 2 "now an observer", old slot, master slot, vip, bg, text colour)
        /// from the mover to it (PVPRoom.OnMoveSlot); the room's others get bQuit for the seat, and the whole room
        /// bMoveUser(2, observer list 0, master slot, vip, bg, text colour), on which each asks the observer list again;
        /// the master's seat passes on as on a leave. Refused: 3 when no other player is seated (ERROR_ALONE_USER),
        /// 11 when the room takes no observers, 12 when its list is full.</summary>
        [Udp]
        void qGoToWch(UdpMsg m)
        {
            Room r = RoomOf(m.Peer);
            if (r == null || !Rooms.ContainsValue(r)) return;
            int slot = r.SlotOf(m.Peer);
            RoomResult res = r.Members.Count() < 2 ? RoomResult.Alone : r.Observer == 0 ? RoomResult.NoObservers
                : r.Watchers.Count >= MaxWatchers ? RoomResult.ObserversFull : RoomResult.Observer;
            if (res == RoomResult.Observer)
            {
                r.Slots[slot - 1] = null;
                r.State[slot - 1] = 0;
                r.Team[slot - 1] = 0;
                if (slot == r.Master)
                {
                    r.Master = (byte)r.SlotOf(r.Members.First());
                    r.State[r.Master - 1] = 9;
                }
                r.Watchers.Add(m.Peer);
            }
            Send(m.Peer, m.Peer.Acc.seq, "sGoToWch", (byte)res, (byte)(res == RoomResult.Observer ? 2 : 0), (byte)slot, r.Master, (byte)0, r.Bg, r.Txt);
            if (res != RoomResult.Observer) return;
            foreach (Peer p in r.Members.Concat(r.Watchers).Where(p => p != m.Peer).ToList())
                Send(p, m.Peer.Acc.seq, "bQuit", (byte)slot, r.Master, (byte)0, r.Bg, r.Txt, r.GradeOff);
            ToRoom(r, m.Peer.Acc.seq, "bMoveUser", (byte)2, (byte)0, r.Master, (byte)0, r.Bg, r.Txt);
            FillSeats(r);
        }

        /// <summary>qPlayRsrv(1 reserve / 0 cancel) by an observer → sPlayRsrv(0, its place among the reserved, 0 once
        /// cancelled; 255 when it watches no room), resent by the client every 5 s while reserved; then FillSeats.</summary>
        [Udp]
        void qPlayRsrv(UdpMsg m)
        {
            bool reserve = m.U8() == 1;
            Room r = WatchedRoom(m.Peer);
            if (r == null) { Send(m.Peer, 0, "sPlayRsrv", (byte)255, (byte)0); return; }
            if (!reserve) r.Reserved.Remove(m.Peer);
            else if (!r.Reserved.Contains(m.Peer)) r.Reserved.Add(m.Peer);
            Send(m.Peer, 0, "sPlayRsrv", (byte)0, (byte)(r.Reserved.IndexOf(m.Peer) + 1));
            FillSeats(r);
        }

        /// <summary>Seats the reserved observers, first first, while the room has a free seat and is not at play:
        /// bMoveUser(1 "now a player", slot, master slot, vip, bg, text colour) from each to the room.</summary>
        void FillSeats(Room r)
        {
            while (!r.Playing && r.Reserved.Count > 0 && r.FreeSlot() > 0)
            {
                Peer p = r.Reserved[0];
                r.Reserved.RemoveAt(0);
                r.Watchers.Remove(p);
                int slot = r.FreeSlot();
                Seat(r, p, slot);
                ToRoom(r, p.Acc.seq, "bMoveUser", (byte)1, (byte)slot, r.Master, (byte)0, r.Bg, r.Txt);
            }
        }

        // ---- in the room -----------------------------------------------------------------------

        [Udp]
        void qRoomInfo(UdpMsg m)
        {
            Room r = RoomOf(m.Peer), w = WatchedRoom(m.Peer);
            TournRoom t = TournRoomOf(m.Peer.Acc.seq);
            if (r != null) { Send(m.Peer, 0, "sRoomInfo", t != null ? RoomSnapshot(t, RoomClear) : RoomData(r, RoomResult.Clear)); BtInfo(m.Peer, r); }   // entering again (back from a match)
            else if (w != null) Send(m.Peer, 0, "sRoomInfo", RoomData(w, RoomResult.Observer));
        }

        /// <summary>qReady(2 ready / 1 not) → bReady(slot, state) to the room; the master stays master.</summary>
        [Udp]
        void qReady(UdpMsg m)
        {
            byte state = m.U8();
            Room r = RoomOf(m.Peer);
            if (r == null || (state != 1 && state != 2)) return;
            int slot = r.SlotOf(m.Peer);
            if (slot != r.Master) r.State[slot - 1] = state;
            ToRoom(r, m.Peer.Acc.seq, "bReady", (byte)slot, r.State[slot - 1]);
        }

        /// <summary>qTeam(team) → bTeam(slot, team).</summary>
        [Udp]
        void qTeam(UdpMsg m)
        {
            byte team = m.U8();
            Room r = RoomOf(m.Peer);
            if (r == null) return;
            int slot = r.SlotOf(m.Peer);
            r.Team[slot - 1] = team;
            ToRoom(r, m.Peer.Acc.seq, "bTeam", (byte)slot, team);
        }

        /// <summary>qConfigRoom(mode, category, title, password lock, password, bg, text colour, observer mode,
        /// quiet, stage, music, bpm, phase, team mode, crew group, crew) by the master → bConfigRoom to the
        /// room, in the order PVPUINetController.OnReciveUpdateConfigRoom takes it (success 0, mode, category,
        /// title, 0 shown in the lobby, bg, text colour, observer mode, quiet, stage, music, phase, team mode, six
        /// teams, password lock, crew group, crew); the ready players wait again.</summary>
        [Udp]
        void qConfigRoom(UdpMsg m)
        {
            Room r = RoomOf(m.Peer);
            byte mode = m.U8(), cate = m.U8();
            string title = m.Str();
            bool locked = m.U8() == 1;
            string pass = m.Str();
            byte bg = m.U8(), txt = m.U8(), observer = m.U8(), quiet = m.U8();
            string stage = m.Str(), music = m.Str();
            byte bpm = m.U8(), phase = m.U8(), teams = m.U8();
            byte crewGroup = m.U8(), crew = m.U8();
            if (r == null || r.SlotOf(m.Peer) != r.Master) return;
            r.Mode = mode; r.Cate = cate; r.Title = title; r.Teams = teams;
            r.Pass = !locked ? "" : pass.Length > 0 ? pass : r.Pass;   // a lock kept on with an empty field keeps the old password
            r.Bg = bg; r.Txt = txt; r.Observer = observer; r.Quiet = quiet; r.Stage = stage; r.Music = music; r.Bpm = bpm; r.Phase = phase;
            r.CrewGroup = crewGroup; r.Crew = crew;
            for (int i = 0; i < Room.Size; i++)
            {
                if (r.State[i] == 2) r.State[i] = 1;
                if (r.Slots[i] != null) r.Team[i] = (byte)(TeamMode(r) == 1 ? (i % 2 == 0 ? 1 : 2) : 0);
            }
            var a = new List<object> { (byte)0, mode, cate, title, (byte)0, bg, txt, observer, quiet, stage, music, phase, TeamMode(r) };
            a.AddRange(r.Team.Select(t => (object)t));
            a.AddRange(new object[] { (byte)(locked ? 1 : 0), crewGroup, crew });
            ToRoom(r, m.Peer.Acc.seq, "bConfigRoom", a.ToArray());
        }

        /// <summary>qLockSlot(slot, toggle) by the master → bLockSLot(slot, 0 opened / 1 locked / 2 unchanged: taken).</summary>
        [Udp]
        void qLockSlot(UdpMsg m)
        {
            int slot = m.U8();
            m.U8();
            Room r = RoomOf(m.Peer);
            if (r == null || r.SlotOf(m.Peer) != r.Master || slot < 1 || slot > Room.Size) return;
            byte result = 2;
            if (r.Slots[slot - 1] == null)
            {
                r.State[slot - 1] = (byte)(r.State[slot - 1] == 8 ? 0 : 8);
                result = (byte)(r.State[slot - 1] == 8 ? 1 : 0);
            }
            ToRoom(r, m.Peer.Acc.seq, "bLockSLot", (byte)slot, result);
        }

        /// <summary>qLockRoom(1 shut / 0 open) by the master → bLockRoom(1 "already playing" while shut, else 0).</summary>
        [Udp]
        void qLockRoom(UdpMsg m)
        {
            bool shut = m.U8() == 1;
            Room r = RoomOf(m.Peer);
            if (r == null || r.SlotOf(m.Peer) != r.Master) return;
            r.Prevent = shut;
            ToRoom(r, m.Peer.Acc.seq, "bLockRoom", (byte)(shut ? 1 : 0));
        }

        /// <summary>qBossYield(slot) by the master → the seat's player becomes master: bBossYield(0, old master slot,
        /// new, vip, bg, text colour, grade off) to the room, as PVPUINetController.OnReceiveMasterMandateResult takes it.
        /// A seat with no player, or a room at play, → bBossYield(1, ...) to the sender alone (leader_error1).</summary>
        [Udp]
        void qBossYield(UdpMsg m)
        {
            int slot = m.U8();
            Room r = RoomOf(m.Peer);
            if (r == null || r.SlotOf(m.Peer) != r.Master) return;
            int from = r.Master;
            bool ok = slot >= 1 && slot <= Room.Size && slot != from && r.Slots[slot - 1] != null && !r.Playing;
            if (!ok) { Send(m.Peer, m.Peer.Acc.seq, "bBossYield", (byte)1, (byte)from, (byte)slot, (byte)0, r.Bg, r.Txt, r.GradeOff); return; }
            r.State[from - 1] = 1;
            r.State[slot - 1] = 9;
            r.Master = (byte)slot;
            ToRoom(r, m.Peer.Acc.seq, "bBossYield", (byte)0, (byte)from, (byte)slot, (byte)0, r.Bg, r.Txt, r.GradeOff);
        }

        /// <summary>qToggleGrade(0 grade on / 1 off) by the master → kept in the room (sRoomInfo, sRoomStatus and sRoomDetail
        /// carry it; the players' stages score by it), bToggleGrade(it) to the room and sToggleGrade(it) to the sender.</summary>
        [Udp]
        void qToggleGrade(UdpMsg m)
        {
            byte off = m.U8();
            Room r = RoomOf(m.Peer);
            if (r == null || r.SlotOf(m.Peer) != r.Master) return;
            r.GradeOff = off;
            ToRoom(r, m.Peer.Acc.seq, "bToggleGrade", off);
            Send(m.Peer, 0, "sToggleGrade", off);
        }

        [Udp]
        void qPlay(UdpMsg m) { Play(m, false); }

        [Udp]
        void qBeatPlay(UdpMsg m) { Play(m, true); }

        /// <summary>The six lane keys a beat-up start deals, in lane order.</summary>
        static readonly object[] BeatupLanes = { (byte)1, (byte)2, (byte)3, (byte)4, (byte)5, (byte)6 };

        /// <summary>qPlay(music, stage) by the master: everyone else seated must be ready →
        /// bPlay(1, music, stage) to the room (bBeatPlay adds the six lane keys); else bPlay(0) to the master.</summary>
        void Play(UdpMsg m, bool beat)
        {
            string music = m.Str(), stage = m.Str();
            Room r = RoomOf(m.Peer);
            if (r == null || r.SlotOf(m.Peer) != r.Master) return;
            string cmd = beat ? "bBeatPlay" : "bPlay";
            var keys = beat ? BeatupLanes : new object[0];
            bool ready = r.Members.All(p => r.SlotOf(p) == r.Master || r.State[r.SlotOf(p) - 1] == 2);
            if (!ready) { Send(m.Peer, 0, cmd, new object[] { (byte)0, music, stage }.Concat(keys).ToArray()); return; }
            r.Music = music; r.Stage = stage; r.Playing = true;
            r.Data.Clear(); r.Entered.Clear(); r.RankPt.Clear(); r.Ends.Clear(); r.Results.Clear(); r.Votes.Clear(); r.Partners.Clear(); r.FirstVoteAsk = default(System.DateTime);
            ToRoom(r, m.Peer.Acc.seq, cmd, new object[] { (byte)1, music, stage }.Concat(keys).ToArray());
        }

        /// <summary>qBanish(slot) by the master → bBanish(slot, 1) to the room, the banished included.</summary>
        [Udp]
        void qBanish(UdpMsg m)
        {
            int slot = m.U8();
            Room r = RoomOf(m.Peer);
            if (r == null || r.SlotOf(m.Peer) != r.Master || slot < 1 || slot > Room.Size || r.Slots[slot - 1] == null || slot == r.Master) return;
            ToRoom(r, m.Peer.Acc.seq, "bBanish", (byte)slot, (byte)1);
            Leave(r.Slots[slot - 1]);
        }

        /// <summary>The master's count-down (sync_check) and the members' answers (sync_res) go to the room.</summary>
        [Udp]
        void sync_check(UdpMsg m) { Relay(m, m.I32()); }

        [Udp]
        void sync_res(UdpMsg m) { Relay(m, m.U8(), m.I64(), m.U8()); }

        /// <summary>A member's chance level (shareChanceLevel(slot, level)) and the list a member sends a newcomer
        /// (shareChanceLevelList(sender, target, slots, levels); only the target applies it) go to the room.</summary>
        [Udp]
        void shareChanceLevel(UdpMsg m) { Relay(m, m.U8(), m.U8()); }

        [Udp]
        void shareChanceLevelList(UdpMsg m) { Relay(m, m.I64(), m.I64(), m.Str(), m.Str()); }

        /// <summary>A couple's effect (shareEffect(target slot)) goes to the room, the sender included: each plays it from the sender's seat.</summary>
        [Udp]
        void shareEffect(UdpMsg m) { Relay(m, m.U8()); }

        void Relay(UdpMsg m, params object[] args)
        {
            Room r = RoomOf(m.Peer);
            if (r != null) ToRoom(r, m.Peer.Acc.seq, m.Cmd, args);
        }

        // ---- the stage (PVPCombineStage), relayed by room -----------------------------------------

        /// <summary>Net_PVP_Set_Data(slot, text): kept in the room (slot 1: the master's note seed; the
        /// observer's player info and time slots).</summary>
        [Udp]
        void Net_PVP_Set_Data(UdpMsg m)
        {
            Room r = RoomOf(m.Peer);
            byte slot = m.U8();
            if (r != null) r.Data[slot] = m.Str();
        }

        /// <summary>Net_PVP_Get_Data(slot) → Net_PVP_Get_Data(text; empty while unset).</summary>
        [Udp]
        void Net_PVP_Get_Data(UdpMsg m)
        {
            Room r = RoomOf(m.Peer) ?? WatchedRoom(m.Peer);
            string data;
            if (r != null) Send(m.Peer, 0, m.Cmd, r.Data.TryGetValue(m.U8(), out data) ? data : "");
        }

        /// <summary>Net_EnterPlayer(state, rank points), resent each second while loading → Net_EnterPlayer
        /// to the room's players (not its observers, who go on through ObserverMode): n × (seq, address, port, state), loading complete (all seated have reported),
        /// the n who left while loading and their seqs, the room's crew group and crew, a reserved byte (MultiStage_NetHandler.Net_EnterPlayer).</summary>
        [Udp]
        void Net_EnterPlayer(UdpMsg m)
        {
            Room r = RoomOf(m.Peer);
            if (r == null) return;
            r.Entered[m.Peer.Acc.seq] = m.U8();
            r.RankPt[m.Peer.Acc.seq] = m.U8();
            var members = r.Members.ToList();
            var a = new List<object> { (byte)members.Count };
            foreach (Peer p in members)
            {
                byte st;
                r.Entered.TryGetValue(p.Acc.seq, out st);
                a.AddRange(new object[] { p.Acc.seq, p.EndPoint.Address.ToString(), p.EndPoint.Port, st });
            }
            var gone = members.Where(p => r.Entered.TryGetValue(p.Acc.seq, out byte st) && st == 3).Select(p => (object)p.Acc.seq).ToList();
            a.Add((byte)(members.All(p => r.Entered.ContainsKey(p.Acc.seq)) ? 1 : 0));
            a.Add((byte)gone.Count);
            a.AddRange(gone);
            a.AddRange(new object[] { r.CrewGroup, r.Crew, (byte)0 });   // the battle party's crew (BattlePary_NetHandler), unread by the others
            foreach (Peer p in members) Send(p, 0, m.Cmd, a.ToArray());
        }

        /// <summary>The begin signals and the judgements of each mode go as they are to the whole room
        /// (the sender's own echo refreshes its address on the stage).</summary>
        void Relay(UdpMsg m) { Relay(m, m.Bytes(int.MaxValue)); }
        /// <summary>A score message (score, success, judge, combo: an int in versus, a byte in the others, ...) also
        /// counts the sender's combo for the missions of mission_txt_1 (a combo goal).</summary>
        void ScoreRelay(UdpMsg m, bool intCombo)
        {
            byte[] b = m.Bytes(int.MaxValue);
            Did(m.Peer.Acc, "mission_txt_1", intCombo ? System.BitConverter.ToInt32(b, 6) : b[6]);
            Relay(m, b);
        }
        [Udp] void Net_PVPSTAGES_BEGIN(UdpMsg m) { Relay(m); }
        [Udp] void Net_PVPSTAGES_PlayScore(UdpMsg m) { ScoreRelay(m, true); }
        [Udp] void Net_BATTLEPARTY_BEGIN(UdpMsg m) { Relay(m); }
        [Udp] void Net_BATTLE_PlayScore(UdpMsg m) { ScoreRelay(m, false); }
        [Udp] void Net_CLUB_BEGIN(UdpMsg m) { Relay(m); }
        [Udp] void Net_CLUB_DASH_LADY(UdpMsg m) { Relay(m); }
        [Udp] void Net_CLUB_SCORE(UdpMsg m) { ScoreRelay(m, false); }
        [Udp] void Net_WEDDING_BEGIN(UdpMsg m) { Relay(m); }
        [Udp] void Net_WEDDING_PlayScore(UdpMsg m) { ScoreRelay(m, false); }

        public const int RoomBp = 10;   // battle points per player placed below (the data has no column)
        public const int RoomEnergy = 1;   // a room game's energy: the least the client lets switch it on (GameConfiguration.deduct*minimumENHaving; the data has no column)

        /// <summary>Spends a room game's energy for a player who plays with it on (rank points 1); false when off or short.</summary>
        bool SpendRoomEnergy(Room r, Account a)
        {
            if (!r.RankPt.TryGetValue(a.seq, out byte pt) || pt != 1) return false;
            RefillEnergy(a);
            if (a.energy < RoomEnergy) return false;
            a.energy -= RoomEnergy;
            return true;
        }

        /// <summary>Net_PVP_PlayEnd(xp, perfect, great, cool, bad, miss, sync perfect, n, n × (seq, score),
        /// chance level, chance count), resent by each player every 0.5 s (PVPStages_NetHandler.SetGameResult).
        /// Once every player still in has sent it (or 5 s after the first), each gets its result
        /// (MultiStage_NetHandler.MultiStageResult): the rank's den and exp from pvpRewardList, RoomBp battle
        /// points for each player placed below to a player with energy on (the data has no column), everyone's score (each player's own
        /// report first) and judge counts; a player with energy on spends RoomEnergy; the room opens again. A tournament
        /// room's match is scored by rank first: the points go in bp, the buff above 100 % in buff_bp.</summary>
        [Udp]
        void Net_PVP_PlayEnd(UdpMsg m)
        {
            Room r = RoomOf(m.Peer);
            if (r == null || Resend(r, m.Peer, m.Cmd)) return;
            var end = new StageEnd { Counts = Enumerable.Range(0, 7).Select(i => m.I16()).ToArray() };
            for (int n = m.U8(); n > 0; n--) end.Scores[m.I64()] = m.I32();
            end.Chance = m.U8();
            List<Peer> players = Ended(r, m.Peer, end);
            if (players == null) return;

            List<long> ranking = Ranking(r);
            TournRoom t = TournRooms.FirstOrDefault(x => x.Room == r);
            List<long> byPlace = new List<long>();
            int[] tp = new int[0];
            if (t != null && t.playing)
            {
                TournRooms.Remove(t);
                byPlace = ranking.Where(s => t.slots.Contains(s)).Concat(t.Players.Where(s => !ranking.Contains(s))).ToList();
                tp = TournamentMatch(t.tourn, byPlace, s => Score(r, s));
            }
            foreach (Peer p in players)
            {
                JsonData row = TableRows("pvpRewardList").FirstOrDefault(x => I(x, "rank") == ranking.IndexOf(p.Acc.seq) + 1);
                int at = byPlace.IndexOf(p.Acc.seq), place = ranking.IndexOf(p.Acc.seq);
                bool ranked = SpendRoomEnergy(r, p.Acc);   // only a game played with energy on earns ranking points
                int bp = t != null ? (at < 0 ? 0 : tp[at]) : place < 0 || !ranked ? 0 : RoomBp * (ranking.Count - 1 - place);
                if (t == null) AddRankPt(p.Acc, "bp", bp);
                if (place == 0 && ranking.Count > 1) Did(p.Acc, "hall_win");   // a match won: first of two or more
                Answer(r, p, m.Cmd, Result(r, p.Acc, ranking, I(row, "den"), I(row, "exp"), bp, 0, t != null ? t.tourn.buff - 100 : 0));
            }
            Reopen(r);
        }

        /// <summary>A player who resends its end after its answer gets the same answer again.</summary>
        bool Resend(Room r, Peer p, string cmd)
        {
            object[] sent;
            if (!r.Results.TryGetValue(p.Acc.seq, out sent)) return false;
            Send(p, 0, cmd, sent);
            return true;
        }

        /// <summary>Keeps one player's end; returns the players to answer once every player still in has
        /// ended (or 5 s after the first end), else null.</summary>
        List<Peer> Ended(Room r, Peer p, StageEnd end)
        {
            if (r.Ends.Count == 0) r.FirstEnd = Now;
            r.Ends[p.Acc.seq] = end;
            var players = r.Members.Where(x => !r.Entered.TryGetValue(x.Acc.seq, out byte st) || st != 3).ToList();
            return players.Any(x => !r.Ends.ContainsKey(x.Acc.seq)) && (Now - r.FirstEnd).TotalSeconds < 5 ? null : players;
        }

        /// <summary>A player's score: its own report, else the best anyone saw of it.</summary>
        static int Score(Room r, long s)
        {
            return r.Ends.ContainsKey(s) && r.Ends[s].Scores.ContainsKey(s) ? r.Ends[s].Scores[s]
                : r.Ends.Values.Select(e => e.Scores.TryGetValue(s, out int v) ? v : 0).DefaultIfEmpty(0).Max();
        }

        static List<long> Ranking(Room r) { return r.Ends.Values.SelectMany(e => e.Scores.Keys).Distinct().OrderByDescending(s => Score(r, s)).ToList(); }

        /// <summary>One player's MultiStageResult: pays den and exp, then levels before and after, everyone's
        /// score and judge counts in the ranking's order, battle and couple points, the bp buff, roulette tickets.</summary>
        List<object> Result(Room r, Account a, List<long> ranking, int den, int exp, int bp, int cp, int buffBp)
        {
            var res = new List<object> { den, 0, exp, 0, (byte)a.lvl, a.exp, MaxExp(a.lvl), (byte)0 };
            GainExp(a, exp);
            Grant(a, "money", "dn", den);
            res.AddRange(new object[] { (byte)a.lvl, a.exp, MaxExp(a.lvl), (byte)0, (byte)ranking.Count });
            foreach (long s in ranking)
            {
                StageEnd e;
                r.Ends.TryGetValue(s, out e);
                res.AddRange(new object[] { s, Score(r, s) });
                res.AddRange(Enumerable.Range(0, 7).Select(i => (object)(e == null ? (short)0 : e.Counts[i])));
                res.Add(e == null ? (byte)0 : e.Chance);
            }
            res.AddRange(new object[] { (short)bp, (short)cp, (byte)0, (byte)0, (byte)0, (byte)0 });   // bp, cp, pet, dj box, kiss, sync perfect
            res.AddRange(Enumerable.Range(0, 7).Select(i => (object)(short)(i == 5 ? buffBp : 0)));    // bonus cp, five buffs (bp last), bonus bp
            res.AddRange(new object[] { (byte)0, (short)Money(a, "to") });                              // vip, roulette tickets
            return res;
        }

        void Answer(Room r, Peer p, string cmd, List<object> res)
        {
            r.Results[p.Acc.seq] = res.ToArray();
            Send(p, 0, cmd, r.Results[p.Acc.seq]);
        }

        /// <summary>After a match: the state saved, the room open again, the ready players waiting.</summary>
        void Reopen(Room r)
        {
            Played(r);
            SaveState();
            r.Playing = r.Prevent = false;
            for (int i = 0; i < Room.Size; i++) if (r.State[i] == 2) r.State[i] = 1;
        }

        /// <summary>Who hears a chat line: the room's members while in a room, else the channel's players outside rooms.</summary>
        IEnumerable<Peer> ChatTargets(Peer from)
        {
            Room r = RoomOf(from) ?? WatchedRoom(from);
            return r != null ? r.Members.Concat(r.Watchers) : from.Channel == 0 ? Enumerable.Empty<Peer>()
                : LivePeers.Where(p => p.Channel == from.Channel && RoomOf(p) == null && WatchedRoom(p) == null);
        }

        /// <summary>qMacro(motion, text) → bMacro(0, nick, motion, text, nick colour, 0), to whom qChat goes.</summary>
        [Udp]
        void qMacro(UdpMsg m)
        {
            string motion = m.Str(), text = m.Str();
            foreach (Peer p in ChatTargets(m.Peer).ToList())
                Send(p, m.Peer.Acc.seq, "bMacro", (byte)0, m.Peer.Acc.nick, motion, text, NickColor(m.Peer.Acc), (byte)0);
        }
    }
}
