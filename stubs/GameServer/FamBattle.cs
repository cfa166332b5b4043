// Stand-in for the game's servers: the family battle's stage. Ready takes one of the member's daily
// tries for a camp (a famStageList stage) against the next family; finish adds the stage's score to the
// family's gauge of that camp and pays the ready page's rewards (the client's FamHelper amounts).
using System.Linq;

namespace GameServer
{
    public sealed partial class Account
    {
        public int fbattle_seq, fbattle_camp;             // the battle readied and not yet finished (0: none)
    }

    public sealed partial class Server
    {
        /// <summary>The client's FamHelper.FAM_BATTLE_REWARD_* amounts (den, family coins, contribution).</summary>
        public const int FamBattleDn = 2000, FamBattleFc = 10, FamBattleCon = 1, FamBattleNpcs = 5;
        public const int FAM_BATTLE_ACCOUNT = 112601, FAM_BATTLE_UNNOMALSCORE = 112701, FAM_BATTLE_NOT_MATCH = 112702,
            FAM_BATTLE_NPC_CLEAR = 112703, FAM_BATTLE_MATCH_READY = 112801;
        int nextFamBattle = 1;

        /// <summary>The family a family battles: the next one by number, round the list.</summary>
        Family VsFamily(Family f) { return families.Where(x => x != f).OrderBy(x => x.seq <= f.seq ? x.seq + int.MaxValue / 2 : x.seq).FirstOrDefault(); }

        [Tcp]
        Obj set_fam_battle_ready(Call c)
        {
            Family f = FamilyOf(c.Acc) ?? throw new Fail(FAM_NOT_JOIN);
            int camp = c.Int("camp");
            if (!TableRows("famStageList").Any(r => S(r, "stage") == camp.ToString())) throw new Fail(Err.FIELD_MISSING);
            if (VsFamily(f) == null) throw new Fail(FAM_BATTLE_MATCH_READY);
            if (BattlesToday(c.Acc) >= FamBattleTries) throw new Fail(FAM_BATTLE_ACCOUNT);
            c.Acc.battle_cnt = BattlesToday(c.Acc) + 1;
            c.Acc.battle_day = Now;
            c.Acc.fbattle_seq = nextFamBattle++;
            c.Acc.fbattle_camp = camp;
            return new Obj { ["fbattle_seq"] = c.Acc.fbattle_seq };
        }

        /// <summary>Ends the readied battle: the score goes to the family's camp gauge; a stage with a cleared
        /// npc pays den, family coins and contribution (the family's exp).</summary>
        [Tcp]
        Obj set_fam_battle_done(Call c)
        {
            Family f = FamilyOf(c.Acc) ?? throw new Fail(FAM_NOT_JOIN);
            int camp = c.Int("camp"), xnpc = c.Int("xnpc"), score = c.Int("score");
            if (c.Acc.fbattle_seq == 0 || c.Int("fbattle_seq") != c.Acc.fbattle_seq || camp != c.Acc.fbattle_camp) throw new Fail(FAM_BATTLE_NOT_MATCH);
            if (xnpc < 0 || xnpc > FamBattleNpcs) throw new Fail(FAM_BATTLE_NPC_CLEAR);
            if (score < 0) throw new Fail(FAM_BATTLE_UNNOMALSCORE);
            c.Acc.fbattle_seq = 0;
            Family vs = VsFamily(f);
            int prev = f.camps[camp - 1];
            f.camps[camp - 1] += score;
            bool won = xnpc > 0;
            if (won)
            {
                Grant(c.Acc, "money", "dn", FamBattleDn);
                Grant(c.Acc, "money", "fc", FamBattleFc);
                c.Acc.contribute += FamBattleCon;
                f.exp += FamBattleCon;
            }
            return new Obj { ["fam_nm"] = f.name, ["vs_fam_nm"] = vs?.name ?? "", ["prev_fam_score"] = prev, ["result_fam_score"] = f.camps[camp - 1],
                ["vs_fam_score"] = vs?.camps[camp - 1] ?? 0, ["obtain_dn"] = won ? FamBattleDn : 0, ["obtain_fc"] = won ? FamBattleFc : 0,
                ["obtain_fam_exp"] = won ? FamBattleCon : 0 };
        }
    }
}
