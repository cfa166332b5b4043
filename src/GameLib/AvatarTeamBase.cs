/*
 * Holds up to three AvatarController members in fixed slots and acts on them as one team. It
 * places and destroys members, forwards motion calls such as Dance, Ko and Win to every non-null
 * slot, and computes story-stage scores. Scores come from two static tables built once in the
 * static constructor: a base score per note level and a coefficient per judge string. These are
 * multiplied by percentage bonuses summed over the members' avatarBase values. The score methods
 * chain, with fever built on the normal score and showtime on the finish score, and slot 0 is
 * treated as the leader.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace GameLib
{
    //
    // 에너미 아바타를 보관하고 있는 구조, music state
    //
    [Serializable]
    public class AvatarTeamBase
    {
        /// <summary>
        /// Fixed team size; MEMBERCOUNT and the score sums index slots 0 to 2 directly, so they
        /// rely on the array keeping exactly this many slots.
        /// </summary>
        public const int MAX_TEAM_MEMBER_COUNT = 3;

        [SerializeField]
        public AvatarController[] member = new AvatarController[MAX_TEAM_MEMBER_COUNT];

        public AvatarController enemyLeader;

        /// <summary>
        /// Base score per note level, filled in the static constructor; a score method given a
        /// level that was never added throws KeyNotFoundException from the dictionary lookup.
        /// </summary>
        public static readonly Dictionary<int, float> LEVEL_SCORES = null;

        /// <summary>
        /// Multiplier per judge string, keyed by enum names. PERFECT exists only with a suffix 1 to
        /// 6 (for example "PERFECT3" gives 2.0), so a bare "PERFECT" has no entry and its lookup
        /// throws.
        /// </summary>
        public static readonly Dictionary<string, float> CHABO_JUDGE_COE = null;

        /// <summary>
        /// Last animation name passed to Dance, recorded even when every slot is empty.
        /// </summary>
        public string latestTeamDanceName = null;

        static AvatarTeamBase()
        {
            LEVEL_SCORES = new Dictionary<int, float>();
            LEVEL_SCORES.Add(21, 800);
            LEVEL_SCORES.Add(22, 800);
            LEVEL_SCORES.Add(23, 800);
            LEVEL_SCORES.Add(41, 800);
            LEVEL_SCORES.Add(42, 800);
            LEVEL_SCORES.Add(43, 800);
            LEVEL_SCORES.Add(0, 800);

            LEVEL_SCORES.Add(203, 220);
            LEVEL_SCORES.Add(204, 220);
            LEVEL_SCORES.Add(205, 250);
            LEVEL_SCORES.Add(206, 280);
            LEVEL_SCORES.Add(207, 310);
            LEVEL_SCORES.Add(208, 350);
            LEVEL_SCORES.Add(209, 400);

            LEVEL_SCORES.Add(403, 220);
            LEVEL_SCORES.Add(404, 220);
            LEVEL_SCORES.Add(405, 250);
            LEVEL_SCORES.Add(406, 280);
            LEVEL_SCORES.Add(407, 310);
            LEVEL_SCORES.Add(408, 350);
            LEVEL_SCORES.Add(409, 400);

            LEVEL_SCORES.Add(1, 220);
            LEVEL_SCORES.Add(2, 220);
            LEVEL_SCORES.Add(3, 220);
            LEVEL_SCORES.Add(4, 220);
            LEVEL_SCORES.Add(5, 250);

            LEVEL_SCORES.Add(6, 280);
            LEVEL_SCORES.Add(7, 310);
            LEVEL_SCORES.Add(8, 350);
            LEVEL_SCORES.Add(9, 400);

            CHABO_JUDGE_COE = new Dictionary<string, float>();
            CHABO_JUDGE_COE.Add(MUSICSTATION_TOUCH_TEMPO_JUDGE.NONE.ToString(), 0);
            CHABO_JUDGE_COE.Add(MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS.ToString(), 0);
            CHABO_JUDGE_COE.Add(MUSICSTATION_TOUCH_TEMPO_JUDGE.BAD.ToString(), 0.5f);
            CHABO_JUDGE_COE.Add(MUSICSTATION_TOUCH_TEMPO_JUDGE.COOL.ToString(), 1);
            CHABO_JUDGE_COE.Add(MUSICSTATION_TOUCH_TEMPO_JUDGE.GREAT.ToString(), 1.2f);
            CHABO_JUDGE_COE.Add(MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT + "1", 1.5f);
            CHABO_JUDGE_COE.Add(MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT + "2", 1.8f);
            CHABO_JUDGE_COE.Add(MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT + "3", 2.0f);
            CHABO_JUDGE_COE.Add(MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT + "4", 2.5f);
            CHABO_JUDGE_COE.Add(MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT + "5", 3.0f);
            CHABO_JUDGE_COE.Add(MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT + "6", 3.5f);
        }

        /// <summary>
        /// Puts an avatar into slot pPos, which must be 0 to 2. Any avatar already in that slot has
        /// its GameObject destroyed first, so the replaced one does not stay in the scene.
        /// </summary>
        public void EnterTo(AvatarController pAvatarController, int pPos)
        {
            if (member[pPos] != null)
            {
                UnityEngine.Object.DestroyImmediate(member[pPos].gameObject);
            }

            member[pPos] = pAvatarController;
        }

        public void SetSenarioBeginEnd()
        {
            for (int i = 0; i < member.Length; ++i)
            {
                AvatarController ac = member[i];

                if (ac == null)
                {
                    continue;
                }

                // Detaching first makes the object a scene root, which DontDestroyOnLoad needs to
                // keep it across scene loads; the avatar is then hidden rather than destroyed.
                ac.transform.parent = null;
                UnityEngine.Object.DontDestroyOnLoad(ac.gameObject);
                ac.Hide();
            }
        }        

        /// <summary>
        /// The leader is always slot 0, not enemyLeader.
        /// </summary>
        public AvatarController GetLeader()
        {
            return member[0];
        }

        /// <summary>
        /// Destroys only the GameObject in slot pPos; pPos must be 0 to 2.
        /// </summary>
        public void ReleaseMember(int pPos)
        {
            if (member[pPos] != null)
            {
                UnityEngine.Object.DestroyImmediate(member[pPos].gameObject);
            }
        }

        public void ReleaseTeam()
        {
            for (int i = 0; i < member.Length; ++i)
            {
                if (member[i] == null)
                {
                    continue;
                }

                UnityEngine.Object.DestroyImmediate(member[i].gameObject);
            }
        }

        #region 스테이지 아바타 스테이터스

        public int MEMBERCOUNT
        {
            get
            {
                // Counts filled slots, for example members in slots 0 and 2 give 2.
                return (member[0] != null ? 1 : 0)
                    + (member[1] != null ? 1 : 0)
                    + (member[2] != null ? 1 : 0);
            }
        }

        /// <summary>
        /// Sums one bonus percentage over all three members, chosen by substring match on the judge
        /// string. PERFECT is tested first, so "PERFECT4" yields the summed PERFECT_INC, while
        /// NONE, MISS or any other string yields 0. All three slots must be filled, because each
        /// member's avatarBase is read without a null check.
        /// </summary>
        public float GetTeamJudgeinc(string pJudge)
        {
            if(pJudge.IndexOf(MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT.ToString()) >= 0)
            {
                return member[0].avatarBase.PERFECT_INC + member[1].avatarBase.PERFECT_INC + member[2].avatarBase.PERFECT_INC;
            }
            else if(pJudge.IndexOf(MUSICSTATION_TOUCH_TEMPO_JUDGE.GREAT.ToString()) >= 0)
            {
                return member[0].avatarBase.GREAT_INC + member[1].avatarBase.GREAT_INC + member[2].avatarBase.GREAT_INC;
            }
            else if(pJudge.IndexOf(MUSICSTATION_TOUCH_TEMPO_JUDGE.COOL.ToString()) >= 0)
            {
                return member[0].avatarBase.COOL_INC + member[1].avatarBase.COOL_INC + member[2].avatarBase.COOL_INC;
            }
            else if (pJudge.IndexOf(MUSICSTATION_TOUCH_TEMPO_JUDGE.BAD.ToString()) >= 0)
            {
                return member[0].avatarBase.BAD_INC + member[1].avatarBase.BAD_INC + member[2].avatarBase.BAD_INC;
            }

            return 0;
        }

        public float GetTeamFinishInc()
        {
            return member[0].avatarBase.FINISH_INC + member[1].avatarBase.FINISH_INC + member[2].avatarBase.FINISH_INC;
        }

        public float GetTeamNpcScoreInc()
        {
            // Adds both NPC_SCORE_INC and FAM_NPC_BUFF of every member, the team-wide form of what
            // GetNpcScoreInc does for one slot.
            return member[0].avatarBase.NPC_SCORE_INC + member[1].avatarBase.NPC_SCORE_INC + member[2].avatarBase.NPC_SCORE_INC + member[0].avatarBase.FAM_NPC_BUFF + member[1].avatarBase.FAM_NPC_BUFF + member[2].avatarBase.FAM_NPC_BUFF;
        }

        public float GetNpcScoreInc(int pIndex)
        {
            return member[pIndex].avatarBase.NPC_SCORE_INC + member[pIndex].avatarBase.FAM_NPC_BUFF;
        }

        public float GetStoryNormalScore(int pNoteLevel, float pSuccessNoteCount, string pResultJudge)
        {
            // Base level score times judge coefficient times note count, scaled by the team judge
            // bonus and the NPC bonus, each read as a percentage. Example: level 5 (250), "COOL"
            // (1), 10 notes, COOL_INC summing to 10 and NPC bonus 0 gives 250*1*10*1.1*1 = 2750.
            return LEVEL_SCORES[pNoteLevel] * CHABO_JUDGE_COE[pResultJudge] * pSuccessNoteCount * (1 + GetTeamJudgeinc(pResultJudge) * 0.01f) * (1 + GetTeamNpcScoreInc() * 0.01f);
        }

        public float GetStoryFinishScore(int pNoteLevel, float pSuccessNoteCount, string pResultJudge)
        {
            // Same product as the normal score plus one factor for the team finish bonus, so with
            // FINISH_INC summing to 20 the normal-score example becomes 2750*1.2 = 3300.
            return LEVEL_SCORES[pNoteLevel] * CHABO_JUDGE_COE[pResultJudge] * pSuccessNoteCount * (1 + GetTeamJudgeinc(pResultJudge) * 0.01f) * (1 + GetTeamFinishInc() * 0.01f) * (1 + GetTeamNpcScoreInc() * 0.01f);
        }

        public float GetStoryFeverScore(int pNoteLevel, int pSuccessNoteCount, string pResultJudge)
        {
            // Fever is a flat 30% on top of the normal score, with no finish bonus.
            return GetStoryNormalScore(pNoteLevel, pSuccessNoteCount, pResultJudge) * 1.3f;
        }

        public float GetStoryPreviewScore(int totalNoteCount)
        {
            // Depends only on the note count: 450*n/4*0.5, so 8 notes give 450.
            return 450f * totalNoteCount / 4f * 0.5f;
        }

        public float GetStoryShowtimeScore(int pNoteLevel, int pSuccessNoteCount, string pResultJudge, int pResultAddNoteVar)
        {
            // Adds a fixed 5400 (600*9) per extra note to the finish score; pResultAddNoteVar of 2
            // adds 10800.
            return GetStoryFinishScore(pNoteLevel, pSuccessNoteCount, pResultJudge) + pResultAddNoteVar * 600f * 9f;
        }

        #endregion

        public void Idle()
        {
            for (int i = 0; i < member.Length; ++i)
            {
                if (member[i] == null)
                {
                    continue;
                }

                member[i].Idle(false);
            }
        }

        public void ToIdle()
        {
            for (int i = 0; i < member.Length; ++i)
            {
                if (member[i] == null)
                {
                    continue;
                }

                member[i].ToIdle(true);
            }
        }

        public void Win()
        {
            for (int i = 0; i < member.Length; ++i)
            {
                if (member[i] == null)
                {
                    continue;
                }

                member[i].MyMotion(true);
            }
        }

        public void Lose()
        {
            for (int i = 0; i < member.Length; ++i)
            {
                if (member[i] == null)
                {
                    continue;
                }

                member[i].Lose();
            }
        }

        public void Ko(bool pIsBossMode, int pEpisode)
        {
            for (int i = 0; i < member.Length; ++i)
            {
                if (member[i] == null)
                {
                    continue;
                }

                // Only the leader slot gets the boss-mode flag; the other slots always receive
                // false.
                member[i].Ko(i == 0 ? pIsBossMode : false, pEpisode);
            }
        }

        public void Miss()
        {
            for (int i = 0; i < member.Length; ++i)
            {
                if (member[i] == null)
                {
                    continue;
                }

                member[i].Miss();
            }
        }

        public void Dance(string pAnimationName, float pSpeed)
        {
            latestTeamDanceName = pAnimationName;

            for (int i = 0; i < member.Length; ++i)
            {
                if (member[i] == null)
                {
                    continue;
                }

                member[i].Dance(pAnimationName, pSpeed);
            }
        }
    }
}
