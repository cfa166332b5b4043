/*
 * Static helpers for crown card skills, covering four jobs. They format skill stat values as
 * percentage labels, adding rich-text colour markup when comparing with a next value. They build
 * text keys for skill descriptions. They work out crown level steps, where each level spans
 * crown_max_step steps, from the user's current step in NetManager.user and the material table in
 * NetTable. They also roll and apply the bomb skill on a MusicStation. CheckActiveBomb writes
 * MusicStation.isBomb, which BombScoreCalculator later reads, so the roll has to happen before
 * scoring for the bomb multiplier to apply.
 */
using UnityEngine;
using GameLib;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GameLib
{
    public static class CrownHelper
    {
        /// <summary>
        /// Steps per level: a step number divided by this gives its level, so steps 200 to 299
        /// belong to level 2.
        /// </summary>
        public const int crown_max_step = 100;

        /// <summary>
        /// Used as the key into NetManager.user for the current step and into the NetTable crown
        /// material lookups.
        /// </summary>
        public enum CrownType : int
        {
            s = 0,        //1.『TREBLE』－譜面「S」得到卡片
            d = 1,        //2.『DOUBLE』－譜面「D」得到卡片
            b = 2,        //3.『BASS』－譜面「B」得到卡片
            t = 3,        //4.『TAP』－譜面「T」得到卡片
            f = 4,        //5.『FEVER(game) or HEALS(tournament)』－譜面「F」得到卡片
        };

        public enum CrownEffect : int         //skill type
        {
            None = 0,
            Bomb = 1,               //3.炸彈提示譜面出現機率
            Auto = 2,               //4.自動擊打
            NoteScore = 3,          //1.取得音符分數提高
            BubbleScore = 4,        //2.取得泡泡分數提高
            HeroScore = 5,        //5.取得的『FEVER』分數提高
            TournamentTeamScore = 6,//[歌姬】_隊伍獎勵提升
            TournamentModeScore = 7,//[歌姬】_競技模式獎勵提升
        }

        /// <summary>
        /// Passed with CrownEffect.Bomb as the second argument of MusicStation.ActiveSkill to
        /// choose which bomb value is read: prob in CheckActiveBomb, add_score in
        /// BombScoreCalculator.
        /// </summary>
        public enum BombType : int
        {
            prob = 1,            //1炸彈出現機率
            add_score = 2,       //2兩倍音符得到分數
        }

        //歌姬_隊伍獎勵提升
        //[歌姬】_競技模式獎勵提升
        public enum CrownTournamentMode : int
        {
            /// <summary>
            /// GetTournamentEfficacyIdx reaches these members through a PvpMode name string, not a
            /// numeric value.
            /// </summary>
            TM_MOTION = 0,
            TM_BUBBLE = 1,
            TM_CLASSIC = 2,
            TM_BEATUP = 3,
        }

        /// <summary> 技能參數取得文字訊息顯示 </summary>
        /// <param name="pNextStat">下一個技能參數訊息.Default Null.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetStatInfo(SkillParam pCurStat, SkillParam pNextStat = null)
        {
            if (pNextStat != null)
            {
                // A missing current stat counts as 0, so the shown difference equals the next
                // value; if both are null the result is an empty string.
                return GetStatInfo(pCurStat != null ? pCurStat.efficacy_2 : 0, pNextStat.efficacy_2);
            }
            else if (pCurStat != null)
            {
                return GetStatInfo(pCurStat.efficacy_2);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary> 技能參數取得文字訊息顯示 </summary>
        /// <param name="pCurStat">目前技能參數訊息</param>
        /// <returns>The stat info.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetStatInfo(float pCurStat)
        {
            // The "0.##" format drops trailing zeros, so 12.5 gives "12.5%" and 10 gives "10%".
            return string.Format("{0:0.##}%", pCurStat);
        }

        /// <summary> 技能參數取得文字訊息顯示 </summary>
        /// <param name="pNextStat">下一個技能參數訊息.</param>
       
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetStatInfo(float pCurStat, float pNextStat)
        {
            var vLabelFormat = string.Empty;
            // Chooses the colour and arrow from the direction of change: a higher next value gets
            // green ▲, a lower one red ▼, an equal one grey with spaces in place of an arrow.
            switch (pNextStat.CompareTo(pCurStat))
            {
                case 0:
                default:
                    vLabelFormat = "{0:0.##}%<color=#bbbbbb>(   {1:##0.##}%)</color>";
                    break;
                case 1:
                    vLabelFormat = "{0:0.##}%<color=#49ff18>(<size=16>▲</size>{1:##0.##}%)</color>";
                    break;
                case -1:
                    vLabelFormat = "{0:0.##}%<color=#ff2121>(<size=16>▼</size>{1:##0.##}%)</color>";
                    break;
            }

            // The second value is the signed difference, e.g. current 10 and next 15 give "10%"
            // followed by "(▲5%)" in green.
            return string.Format(vLabelFormat, pCurStat, pNextStat - pCurStat);
        }

        /// <summary> 技能介面的文字顯示取得 </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetSkillInfoText(SkillParam pSkill)
        {
            // Builds a key from the effect number and efficacy_1, e.g. effect 3 with efficacy_1 2
            // gives "crown_option_3_2", and returns the UI text looked up for it.
            return pSkill != null ? NetTable.GetUITxt(string.Format("crown_option_{0}_{1}", (int)pSkill.effect_number, pSkill.efficacy_1)) : string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetStorySkillInfoText(SkillParam pSkill)
        {
            // Unlike GetSkillInfoText, this returns the formatted "story_option" key itself, with
            // no text lookup.
            return pSkill != null ? string.Format("story_option_{0}_{1}", (int)pSkill.effect_number, pSkill.efficacy_1) : string.Empty;
        }

        //先計算下個等級有幾級
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetNextLevel(int pLevelStep)
        {
            // Jumps to step 1 of the next hundred-block: 250 gives 250 + 100 - 50 + 1 = 301, and
            // 300 gives 300 + 100 - 0 + 1 = 401.
            return pLevelStep + CrownHelper.crown_max_step - pLevelStep % CrownHelper.crown_max_step + 1;
        }
        /// <summary> 找尋卡片種類的下個等級 </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int FindNextLevel(CrownType pType)
        {
            int vNextLevelStep = GetNextLevel(NetManager.user[pType]);  //先將目前等級進行下個等級的計算
            // Integer division turns the step into a level, e.g. current step 250 leads to 301 and
            // so to level 3.
            return (vNextLevelStep / CrownHelper.crown_max_step);       //下個等級階級
        }

        /// <summary> 找尋卡片種類的下個等級的階級數 [目前決定在進行下個等級時要由前往後先參考1級1級進行參考後的動作]</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int FindNextLevelStep(CrownType pType)
        {
            int vNextLevelStep = NetManager.user[pType];  //先將目前等級進行下個等級的計算
            // Goes up one step while the material table has an entry for it; otherwise it jumps,
            // e.g. from 105 with no entry for 106 the result is 201.
            if (NetTable.GetCrownMatarial(pType, vNextLevelStep + 1) != null) return (vNextLevelStep + 1);
            else return GetNextLevel(vNextLevelStep);
        }

        /// <summary> 找尋卡片種類的下個等級的階級數 </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int FindLevelStep(CrownType pType, int pLevel)
        {
            int vLevelStep = 0;
            // The level covers the half-open range [pLevel*100, (pLevel+1)*100), so level 2 counts
            // the keys 200 to 299.
            int vMinStep = (pLevel) * CrownHelper.crown_max_step;
            int vMaxStep = (pLevel + 1) * CrownHelper.crown_max_step;

            Dictionary<int, CrownMaterialParam> vLevelTable = NetTable.GetCrownMatarialGroup(pType);    //本次目標

            if (vLevelTable != null)
            {
                using (var vIter = vLevelTable.Keys.GetEnumerator())
                {
                    while (vIter.MoveNext())
                    {
                        int vLv = vIter.Current;
                        if (vMinStep <= vLv && vLv < vMaxStep)
                            vLevelStep++;
                    }
                }
            }
            // The result counts the table entries inside that level, and is 0 when the type has no
            // table.
            return vLevelStep;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckActiveBomb(MusicStation pMusicStation)
        {
            if (pMusicStation != null)
            {
                // Random.value is in [0, 1], so the roll is in [0, 100] and the skill value acts
                // as a percent chance: with 30 the bomb is active when the roll is at most 30.
                pMusicStation.isBomb = pMusicStation.ActiveSkill(CrownEffect.Bomb, (int)BombType.prob) >= (Random.value * 100f);
            }
            return pMusicStation != null && pMusicStation.isBomb;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float BombScoreCalculator(MusicStation pMusicStation, float pTotalCorrectValue)
        {
            if (pMusicStation != null && pMusicStation.isBomb)
            {
                // BombEvent runs before the multiplier is applied, and only for a station whose
                // isBomb was set by CheckActiveBomb.
                pMusicStation.BombEvent();
                pTotalCorrectValue *= pMusicStation.ActiveSkill(CrownEffect.Bomb, (int)BombType.add_score, 1);  //異常事件，炸彈副作用2倍加乘
            }
            return pTotalCorrectValue;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetTournamentEfficacyIdx(UIHelper.PvpMode pMode)
        {
            // The conversion goes through the mode's name with TM_MOTION as the second argument,
            // and the returned int is the CrownTournamentMode value, 0 to 3 for the declared
            // members.
            CrownTournamentMode cronTournamentMode = GameUtil.ConvertEnum(pMode.ToString(), CrownTournamentMode.TM_MOTION);

            return (int)cronTournamentMode;
        }
    }
}
