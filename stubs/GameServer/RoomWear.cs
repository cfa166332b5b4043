// Stand-in for the game's servers: a room member's outfit and ride (UDP): a saved outfit worn from the
// room (qCodyMount), the ride (qWearVehi), and the costume share the clients then pass round the room.
using System.Linq;
using LitJson;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>qCodyMount(outfit slot) → sCodyMount(slot, 1 CLEAR / 0 FAIL): wears a saved outfit whose pieces
        /// may all be worn, as set_cody_puton; the client then shows it to the room (shareCody).</summary>
        [Udp]
        void qCodyMount(UdpMsg m)
        {
            short slot = m.I16();
            Account a = m.Peer.Acc;
            CodySlot s = a.codies.FirstOrDefault(x => x.slot == slot);
            bool ok = RoomOf(m.Peer) != null && s != null && CodyParts(s).All(id => string.IsNullOrEmpty(id) || MayWear(a, id));
            if (ok)
            {
                string[] ids = CodyParts(s);
                for (int i = 0; i < ids.Length; i++) a.wearing[WornParts[i]] = ids[i] ?? "";
                SaveState();
            }
            Send(m.Peer, 0, "sCodyMount", slot, (byte)(ok ? 1 : 0));
        }

        /// <summary>qWearVehi(ride id, "" to get off) → sWearVehi(0 CLEAR / 1 FAIL, id) to the sender and, worn,
        /// bWearVehi(seq, slot, id) to the room; the ride must be owned (part v).</summary>
        [Udp]
        void qWearVehi(UdpMsg m)
        {
            string id = m.Str();
            Account a = m.Peer.Acc;
            Room r = RoomOf(m.Peer);
            JsonData row = CostumeRow(id);
            bool ok = r != null && (id == "" || row != null && Part(row) == "v" && Owns(a, id));
            Send(m.Peer, 0, "sWearVehi", (byte)(ok ? 0 : 1), id);
            if (!ok) return;
            a.wearing["v"] = id;
            SaveState();
            ToRoom(r, a.seq, "bWearVehi", a.seq, (byte)r.SlotOf(m.Peer), id);
        }

        /// <summary>shareCody(slot, seq, costume ids) and its answer shareCompCody(slot, seq) go to the room.</summary>
        [Udp]
        void shareCody(UdpMsg m) { Relay(m, m.U8(), m.I64(), m.Str()); }

        [Udp]
        void shareCompCody(UdpMsg m) { Relay(m, m.U8(), m.I64()); }
    }
}
