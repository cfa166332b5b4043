/*
 * Maps tournament settings held as strings and integers onto enums and onto UI text keys. Each
 * Get...ToString method builds a key, usually by zero-padding an enum or computed number to two
 * digits, and returns what NetTable.GetUITxt gives for it. TournamentParam turns one
 * NetData.TournamentInfo record into four enums and caches two yes/no checks derived from them.
 */
using System.Runtime.CompilerServices;

namespace GameLib
{
    public static class TournamentHelper
    {
        /// <summary>
        /// Jagged tables where row k holds k+1 non-increasing values, so the single table spans one
        /// to six entries and the team table one to three.
        /// </summary>
        public static readonly int[][] SINGLE_OBTAIN_POINT = { new[] { 2 }, new[] { 2, 1 }, new[] { 2, 2, 1 }, new[] { 3, 2, 2, 1 }, new[] { 3, 3, 2, 2, 1 }, new[] { 4, 3, 3, 2, 2, 1 } };
        public static readonly int[][] TEAM_OBTAIN_POINT = { new[] { 2 }, new[] { 2, 1 }, new[] { 3, 2, 1 } };
        
        public enum TmType // 리그에주어지는 포인트 방식
        {
            p = 0, // 포인트제 
            s = 1  // 순위제
        }

        public enum TeamType
        {
            s = 0,  // Solo
            t = 1,  // Two Player
            c = 2,  // Couple
            f = 3   // Fam
        }

        /// <summary>
        /// Values shrink as the round narrows; GetRoundToString subtracts a round number from ROUND
        /// (5) to pick its key suffix.
        /// </summary>
        public enum RoundType
        {
            ROUND = 5,
            ROUND16 = 4,
            ROUND8 = 3,
            ROUND4 = 2,
            ROUND2 = 1,
        };

        public enum RoundState
        {
            OPEN = 0,
            ROUND_START = 1,
            CALCULATE = 2,
            REST_TIME = 3,
            TOURNAMENT_COMPLETE = 4,
        };

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetTournamentTypeToString(string pTmType)
        {
            // Example: "s" converts to TmType.s, which is 1, so the key becomes
            // gm_tournament_notice_details_1_01; TmType.p is passed to ConvertEnum as its second
            // argument.
            return NetTable.GetUITxt(string.Format("gm_tournament_notice_details_1_{0:D2}", (int)GameUtil.ConvertEnum<TmType>(pTmType, TmType.p)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetTeamToString(string pTeamType)
        {
            return GetTeamToString(GameUtil.ConvertEnum<TeamType>(pTeamType, TeamType.s));
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetTeamToString(TeamType pTeamType)
        {
            return NetTable.GetUITxt(string.Format("gm_tournament_notice_details_2_{0:D2}", (int)pTeamType));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetModeToString(int pMode)
        {
            // Mode 31 maps to suffix 01 and 33 to 03; a mode of 30 gives 00, and anything lower
            // gives a negative number, such as -01 for 29.
            return NetTable.GetUITxt(string.Format("pvp_gamemode_{0:D2}", pMode - 31 + 1));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetRoundToString(int pRound)
        {
            // The suffix is 5 minus pRound, so ROUND16 (4) gives 01 and ROUND2 (1) gives 04.
            return NetTable.GetUITxt(string.Format("gm_tournament_information_01_{0:D2}", (int)RoundType.ROUND - pRound));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetWorldRankingString(UIHelper.RankWorldTournament pWorldTourmtRank)
        {
            switch (pWorldTourmtRank)
            {
                case UIHelper.RankWorldTournament.gm_person: return NetTable.GetUITxt("world_person");
                case UIHelper.RankWorldTournament.gm_couple: return NetTable.GetUITxt("world_couple");
                case UIHelper.RankWorldTournament.gm_fam: return NetTable.GetUITxt("world_fam");
                // Any other rank value yields an empty string instead of a lookup.
                default:
                    return string.Empty;
            }
        }

        public class TournamentParam
        {
            /// <summary>
            /// Null until the matching property is first read; the result is then stored and
            /// reused.
            /// </summary>
            private bool? bPointType = null;
            private bool? bSingleTeamType = null;

            public TmType tmType;
            public TeamType teamType;
            public RoundType roundType;
            public RoundState roundState;

            // Read from the tournament record: type and team are the TmType and TeamType names,
            // round is a RoundType value and round_state a RoundState value.
            public TournamentParam(NetData.TournamentInfo pInfo)
            {
                tmType = GameUtil.ConvertEnum<TmType>(pInfo.type, TmType.p);
                teamType = GameUtil.ConvertEnum<TeamType>(pInfo.team, TeamType.s);
                // These are plain casts, so an int with no named member is kept as an out-of-range
                // enum value without error.
                roundType = (RoundType)pInfo.round;
                roundState = (RoundState)pInfo.round_state;
            }

            public bool IsPointType
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    if (!bPointType.HasValue)
                    {
                        // Computed once from tmType, so assigning tmType after the first read does
                        // not change the cached answer.
                        bPointType = tmType == TmType.p ? true : false;
                    }
                    return bPointType.Value;
                }
            }
            public bool IsSingleTeamType
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    if (!bSingleTeamType.HasValue)
                    {
                        // True only for TeamType.s, and cached the same way as IsPointType.
                        bSingleTeamType = teamType == TeamType.s ? true : false;
                    }
                    return bSingleTeamType.Value;
                }
            }
        }
    }
}
