// Stand-in for the game's servers: tournament matching over UDP. Entrants who ask to play while a
// tournament's matches run are put together into its match rooms (up to four players, in the order
// they come); once two are in, a countdown (bTimerTourn) runs and the room starts (bPlay). The room
// snapshot is the layout PVPLobby_NetHandler.ConvertDataRoom reads. Also the user-tournament lobby:
// presence, invitations and the host sending an entrant away; and the official tournament's team matching.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GameServer
{
    /// <summary>A tournament match room; empty slots hold -1.</summary>
    public sealed class TournRoom
    {
        public int seq;
        public Tourn tourn;
        public readonly long[] slots = { -1, -1, -1, -1 };
        public int countdown = -1;                 // seconds left before the start; -1: not counting
        public bool playing;
        public Timer timer;
        public readonly Room Room = new Room();    // the same players seen by the generic room handlers (Rooms.cs)

        public IEnumerable<long> Players { get { return slots.Where(s => s >= 0); } }
    }

    public sealed partial class Server
    {
        // PVPLobby_NetHandler.PVPResult values the tournament join answers with.
        const byte RoomClear = 0, NotTournamentTime = 51, NotTournamentJoin = 52;
        public int TournCountdown = 15;                   // seconds from two players to the start

        public readonly List<TournRoom> TournRooms = new List<TournRoom>();
        int nextTournRoom = 9001;
        readonly Random tournRnd = new Random();
        readonly Dictionary<long, DateTime> tournLobby = new Dictionary<long, DateTime>();  // seq → last keep

        /// <summary>qJoinUtourn(utourn id) → sJoinRoom: a seat in a match room of the user tournament.</summary>
        [Udp]
        void qJoinUtourn(UdpMsg m)
        {
            int id = m.I32();
            JoinTournRoom(m.Peer, Tourns.FirstOrDefault(t => t.id == id));
        }

        /// <summary>qJoinTourn(tourn id, round) → sJoinRoom: the same for the official tournament.</summary>
        [Udp]
        void qJoinTourn(UdpMsg m)
        {
            string id = m.Str();
            m.U8();
            JoinTournRoom(m.Peer, id == "gm" ? Gm : null);
        }

        void JoinTournRoom(Peer p, Tourn t)
        {
            long seq = p.Acc.seq;
            byte result = t == null || t.State(Now) != 1 ? NotTournamentTime : t.Entry(seq) == null ? NotTournamentJoin : RoomClear;
            if (result != RoomClear)
            {
                Send(p, 0, "sJoinRoom", RoomSnapshot(new TournRoom { tourn = t ?? new Tourn() }, result));
                return;
            }
            SeatTourn(t, new[] { p });
        }

        /// <summary>Seats one player, or a matched pair as one team (team 1, or 2 when a team 1 sits there), in a
        /// match room of the tournament with seats for all; once two are in, the countdown runs.</summary>
        void SeatTourn(Tourn t, IList<Peer> players)
        {
            foreach (Peer p in players) LeaveTournRooms(p.Acc.seq);
            TournRoom room = TournRooms.FirstOrDefault(r => r.tourn == t && !r.playing && r.slots.Count(s => s < 0) >= players.Count);
            if (room == null) TournRooms.Add(room = new TournRoom { seq = nextTournRoom, tourn = t, Room = { Seq = nextTournRoom++, Mode = (byte)t.mode, Observer = 1 } });
            byte team = (byte)(players.Count < 2 ? 0 : Enumerable.Range(0, 4).Any(i => room.slots[i] >= 0 && room.Room.Team[i] == 1) ? 2 : 1);
            foreach (Peer p in players)
            {
                int i = Array.IndexOf(room.slots, -1L);
                room.slots[i] = p.Acc.seq;
                Seat(room.Room, p, i + 1);
                room.Room.Team[i] = team;
            }
            foreach (Peer p in players) Send(p, 0, "sJoinRoom", RoomSnapshot(room, RoomClear));
            foreach (Peer other in RoomPeers(room).Where(o => !players.Contains(o)))
                Send(other, 0, "sRoomInfo", RoomSnapshot(room, RoomClear));
            if (room.Players.Count() >= 2 && room.countdown < 0)
            {
                room.countdown = TournCountdown;
                room.timer = new Timer(_ => TournTick(room), null, 0, 1000);
            }
        }

        // ---- official tournament team matching -------------------------------------------------

        // TournamentUIReady.MatchingResult values the team matching answers with.
        const byte MatchClear = 0, MatchWait = 1, MatchNotJoin = 2, MatchNotTime = 3, MatchNoFam = 4, MatchNoCouple = 5;
        readonly List<long> tournQueue = new List<long>();   // entrants of the official tournament waiting for a partner

        /// <summary>qTournTeamMatching(tourn id, round) → bTournTeamMatching(result, partner seq) for a team kind of
        /// the official tournament: WAIT until a partner of its kind waits (t: anyone, c: the couple partner,
        /// f: one of the same family), then CLEAR with each one's partner to both, and the pair sits down in a
        /// match room as one team; else the client's refusals.</summary>
        [Udp]
        void qTournTeamMatching(UdpMsg m)
        {
            string id = m.Str();
            m.U8();
            Tourn t = id == "gm" ? Gm : null;
            Account a = m.Peer.Acc;
            byte result = t == null || t.State(Now) != 1 ? MatchNotTime : t.Entry(a.seq) == null ? MatchNotJoin
                : t.team == "c" && (a.couple_seq <= 0 || FindBySeq(a.couple_seq) == null) ? MatchNoCouple : t.team == "f" && FamilyOf(a) == null ? MatchNoFam : MatchWait;
            Peer mate = result != MatchWait ? null : LivePeers.FirstOrDefault(p => p.Acc.seq != a.seq && tournQueue.Contains(p.Acc.seq)
                && (t.team == "c" ? a.couple_seq == p.Acc.seq : t.team == "f" ? a.fam_seq == p.Acc.fam_seq : true));
            if (mate == null)
            {
                if (result == MatchWait && !tournQueue.Contains(a.seq)) tournQueue.Add(a.seq);
                Send(m.Peer, 0, "bTournTeamMatching", result, -1L);
                return;
            }
            tournQueue.Remove(a.seq);
            tournQueue.Remove(mate.Acc.seq);
            t.Entry(a.seq).partner = mate.Acc.seq;
            t.Entry(mate.Acc.seq).partner = a.seq;
            Send(m.Peer, 0, "bTournTeamMatching", MatchClear, mate.Acc.seq);
            Send(mate, 0, "bTournTeamMatching", MatchClear, a.seq);
            SeatTourn(t, new[] { m.Peer, mate });
        }

        /// <summary>qTournTeamCancel(tourn id, round): the player leaves the matching queue.</summary>
        [Udp]
        void qTournTeamCancel(UdpMsg m) { tournQueue.Remove(m.Peer.Acc.seq); }

        /// <summary>One second of a room's countdown: bTimerTourn(seconds left) to its players; at
        /// zero the room plays (bPlay(1, music, stage)) unless fewer than two players are left.</summary>
        public void TournTick(TournRoom room)
        {
            lock (Sync)
            {
                if (!running || room.countdown < 0) { room.timer?.Dispose(); return; }
                if (room.Players.Count() < 2) { room.countdown = -1; room.timer?.Dispose(); return; }
                foreach (Peer p in RoomPeers(room)) Send(p, 0, "bTimerTourn", (short)room.countdown);
                if (room.countdown-- > 0) return;
                room.playing = true;
                room.timer?.Dispose();
                // A song of the data's musicList on a stage of its stageList, as the hall master's qPlay names them;
                // the beat-up mode (40) plays a song of beatupNoteList and deals the six lane keys (bBeatPlay).
                bool beat = room.tourn.mode == 40;
                var songs = beat ? TableRows("beatupNoteList").Select(r => r["music_key"].ToString()).ToList() : TableRows("musicList").Select(r => r["id"].ToString()).ToList();
                var stages = TableRows("stageList").Where(r => r["use"].ToString() != "0").ToList();
                room.Room.Music = songs.Count > 0 ? songs[tournRnd.Next(songs.Count)] : "";
                room.Room.Stage = stages.Count > 0 ? stages[tournRnd.Next(stages.Count)]["stage_key"].ToString() : "";
                room.Room.Playing = true;
                var keys = beat ? BeatupLanes : new object[0];
                foreach (Peer p in RoomPeers(room))
                {
                    // Every seated player plays: ready (the master as master), the states TournamentRoom takes into the match.
                    for (int i = 0; i < Room.Size; i++) if (room.Room.Slots[i] != null) Send(p, 0, "bReady", (byte)(i + 1), room.Room.State[i] = (byte)(i + 1 == room.Room.Master ? 9 : 2));
                    Send(p, 0, beat ? "bBeatPlay" : "bPlay", new object[] { (byte)1, room.Room.Music, room.Room.Stage }.Concat(keys).ToArray());
                }
                Log("tournament room {0} plays: {1}", room.seq, string.Join(",", room.Players));
            }
        }

        /// <summary>The tournament match room a player sits in (null: none).</summary>
        public TournRoom TournRoomOf(long seq) { return TournRooms.FirstOrDefault(r => r.slots.Contains(seq)); }

        void LeaveTournRooms(long seq)
        {
            foreach (TournRoom r in TournRooms.Where(r => r.slots.Contains(seq)).ToList())
            {
                r.slots[Array.IndexOf(r.slots, seq)] = -1;
                for (int i = 0; i < Room.Size; i++) if (r.Room.Slots[i]?.Acc.seq == seq) { r.Room.Slots[i] = null; r.Room.State[i] = 0; r.Room.Team[i] = 0; }
                if (!r.Players.Any()) { r.timer?.Dispose(); TournRooms.Remove(r); }
                else foreach (Peer p in RoomPeers(r)) Send(p, 0, "sRoomInfo", RoomSnapshot(r, RoomClear));
            }
        }

        IEnumerable<Peer> RoomPeers(TournRoom room) { return LivePeers.Where(p => room.slots.Contains(p.Acc.seq)).ToList(); }

        /// <summary>The room snapshot in the order PVPLobby_NetHandler.ConvertDataRoom reads it.</summary>
        object[] RoomSnapshot(TournRoom r, byte result)
        {
            Tourn t = r.tourn;
            var a = new List<object> { r.seq, result, (byte)t.mode, (byte)0, t.name ?? "", (byte)(r.playing ? 1 : 0), "", "", (byte)r.Room.Master };  // the master leads the stage (note seed, begin)
            for (int i = 0; i < 4; i++) a.Add(r.slots[i]);
            a.Add((byte)4);
            for (int i = 0; i < 4; i++) a.Add((byte)0);           // slot status: open
            a.Add((byte)(r.Room.Team.Any(x => x > 0) ? 1 : 0));   // team system: solo, or teams once a pair sits
            for (int i = 0; i < 4; i++) a.Add(r.Room.Team[i]);    // team of each slot
            // lock, vip, observer mode, background and text colours, quiet, grade off
            a.AddRange(new object[] { (byte)0, (byte)0, r.Room.Observer, (byte)0, (byte)0, (byte)0, (byte)(t.apply_grade == "n" ? 1 : 0) });
            a.AddRange(new object[] { -1L, -1L, (byte)1, (byte)1, (byte)0, (byte)0 });  // slots 5 and 6: closed
            a.AddRange(new object[] { (byte)(r.playing ? 1 : 0), (byte)0, (byte)0, t.id == 0 ? "gm" : t.id.ToString(), (byte)5, (byte)0, (byte)0 });
            for (int i = 0; i < 6; i++) a.Add("");                 // vehicles
            return a.ToArray();
        }

        // ---- user-tournament lobby -------------------------------------------------------------

        /// <summary>qUtournLobbyKeep: the player is on the user-tournament list (and can be invited).</summary>
        [Udp]
        void qUtournLobbyKeep(UdpMsg m) { tournLobby[m.Peer.Acc.seq] = Now; }

        [Udp]
        void qUtournLobbyOut(UdpMsg m) { tournLobby.Remove(m.Peer.Acc.seq); }

        /// <summary>qUtournInvite(utourn id, user seq) → bUtournInvite(password, utourn id, inviter) to
        /// the invitee when an entrant asks and the invitee is on the list page.</summary>
        [Udp]
        void qUtournInvite(UdpMsg m)
        {
            int id = m.I32();
            long seq = m.I64();
            Tourn t = Tourns.FirstOrDefault(x => x.id == id);
            DateTime seen;
            if (t == null || t.State(Now) != 0 || t.Entry(m.Peer.Acc.seq) == null) return;
            if (!tournLobby.TryGetValue(seq, out seen) || (Now - seen).TotalSeconds > 30) return;
            foreach (Peer p in LivePeers.Where(p => p.Acc.seq == seq).ToList())
                Send(p, m.Peer.Acc.seq, "bUtournInvite", t.password, id, m.Peer.Acc.nick);
        }

        /// <summary>qUtournBanish(utourn id, user seq): the host removes an entrant, before the start as after it (one
        /// in a match plays it out, unscored); bUtournBanish(utourn id, user seq) goes to the host and to the one sent away.</summary>
        [Udp]
        void qUtournBanish(UdpMsg m)
        {
            int id = m.I32();
            long seq = m.I64();
            Tourn t = Tourns.FirstOrDefault(x => x.id == id);
            TournEntry e = t == null ? null : t.Entry(seq);
            if (e == null || t.host != m.Peer.Acc.seq || seq == t.host) return;
            t.entries.Remove(e);
            Account gone = FindBySeq(seq);
            if (gone != null) gone.utourn_join--;
            foreach (Peer p in LivePeers.Where(p => p.Acc.seq == seq || p.Acc.seq == t.host).ToList())
                Send(p, m.Peer.Acc.seq, "bUtournBanish", id, seq);
        }
    }
}
