// Stand-in for the game's servers: the account store (in memory, optionally kept in a state file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using LitJson;

namespace GameServer
{
    /// <summary>One platform account (made by account.php) and its character (made by signup).</summary>
    public sealed partial class Account
    {
        public int type;                  // platform account type (1: guest)
        public string id, auth;
        public long seq = -1;             // character number; -1 until signup
        public string nick, sex, token, ka;
        public int lvl = 1, exp, grade = 1101, vip, stacked;   // grade: the data's first dancer grade (gradeParamList), as NPC helpers have too
        public string ment = "", tutorial = "nnnnnnnnnnnn";
        public Dictionary<string, int> money = new Dictionary<string, int>();
        public Dictionary<string, string> wearing = new Dictionary<string, string>();
        public int energy;
        public DateTime energy_at;        // when `energy` was last set; it refills from there
        public DateTime attend_at;        // last attendance
        public int attend, attend_every;  // days reached in the periodic and the every-day rows
        public int attend_new;            // days reached in the new-user row (type 2)
        public DateTime attend_new_at;    // the last day it counted
        public long rcmd_seq;             // who recommended this character
        public string block_reason;
        public DateTime block_fr, block_to;  // blocked while now is inside
        public DateTime ment_block, created, login_at;

        public bool HasCharacter { get { return seq >= 0; } }
    }

    public sealed class StateFile
    {
        public long next_seq = 1;
        public List<Account> accounts = new List<Account>();
    }

    public sealed partial class Server
    {
        StateFile state = new StateFile();
        JsonData table;                    // the shipped game data table

        public DateTime Now { get { return DateTime.Now; } }
        public IEnumerable<Account> Accounts { get { return state.accounts; } }

        void LoadState()
        {
            if (Options.StatePath != null && File.Exists(Options.StatePath))
                state = JsonMapper.ToObject<StateFile>(File.ReadAllText(Options.StatePath));
            // Families live in memory only (Family.cs): after a restart no character is in one or waits on one.
            foreach (Account a in state.accounts) { a.fam_seq = 0; a.fam_wait.Clear(); }
        }

        /// <summary>Writes the store when a state file is set (called after each change, under Sync).</summary>
        public void SaveState()
        {
            if (Options.StatePath == null) return;
            string tmp = Options.StatePath + ".tmp";
            File.WriteAllText(tmp, Json.Write(state));
            if (File.Exists(Options.StatePath)) File.Delete(Options.StatePath);
            File.Move(tmp, Options.StatePath);
        }

        public Account FindAccount(int type, string id)
        {
            return string.IsNullOrEmpty(id) ? null : state.accounts.FirstOrDefault(a => a.type == type && a.id == id);
        }

        public Account FindBySeq(long seq) { return state.accounts.FirstOrDefault(a => a.HasCharacter && a.seq == seq); }

        public Account FindByToken(string token)
        {
            return string.IsNullOrEmpty(token) ? null : state.accounts.FirstOrDefault(a => a.token == token);
        }

        public Account FindByNick(string nick)
        {
            return state.accounts.FirstOrDefault(a => a.HasCharacter && string.Equals(a.nick, nick, StringComparison.OrdinalIgnoreCase));
        }

        public Account NewAccount(int type, string id, string auth)
        {
            var a = new Account { type = type, id = string.IsNullOrEmpty(id) ? NewKey(12) : id, auth = auth ?? NewKey(16), created = Now };
            state.accounts.Add(a);
            return a;
        }

        public Account MakeCharacter(Account a, string nick, string sex)
        {
            a.seq = state.next_seq++;
            a.nick = nick;
            a.sex = sex;
            a.tutorial = Options.NewTutorial;
            a.energy = Options.MaxEnergy;
            a.energy_at = Now;
            return a;
        }

        public static string NewKey(int bytes)
        {
            var b = new byte[bytes];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(b);
            return BitConverter.ToString(b).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>Energy refills by one every EnergySeconds up to MaxEnergy; returns the seconds to the next one.</summary>
        public int RefillEnergy(Account a)
        {
            if (a.energy >= Options.MaxEnergy) { a.energy_at = Now; return 0; }
            int step = Options.EnergySeconds;
            int gained = (int)((Now - a.energy_at).TotalSeconds / step);
            a.energy = Math.Min(Options.MaxEnergy, a.energy + gained);
            a.energy_at = a.energy_at.AddSeconds(gained * step);
            return a.energy >= Options.MaxEnergy ? 0 : step - (int)(Now - a.energy_at).TotalSeconds;
        }

        public int Money(Account a, string key)
        {
            int v;
            return a.money.TryGetValue(key, out v) ? v : 0;
        }

        /// <summary>Adds a reward row of the data (type/id/qty) to the account.</summary>
        public void Grant(Account a, string type, string id, int qty)
        {
            switch (type)
            {
                case "money": case "ticket": case "gem": case "medal": case "reform":
                    a.money[id] = Money(a, id) + qty;
                    break;
                case "coupon":
                    for (int i = 0; i < qty; i++)
                        a.coupons.Add(new Coupon { coupon_seq = a.next_coupon++, coupon_id = id, possession_dt = Now, reg_dt = Now, expire_dt = Now.AddDays(365) });
                    break;
                case "ringmt":
                    GrantCoupleItem(a, id, qty);
                    break;
                case "energy":
                    RefillEnergy(a);
                    a.energy += qty;
                    break;
                default:
                    Log("reward kind not kept: {0} {1} x{2}", type, id, qty);
                    break;
            }
        }

        /// <summary>Rows of one list of the shipped game data table (empty when it has none).</summary>
        public IEnumerable<JsonData> TableRows(string list)
        {
            if (table == null || !table.ContainsKey(list) || table[list] == null || !table[list].IsArray) yield break;
            for (int i = 0; i < table[list].Count; i++) yield return table[list][i];
        }
    }
}
