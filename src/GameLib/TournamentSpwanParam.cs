/*
 * One tournament spawn row whose allowed modes and team types are '|'-separated lists, which
 * IsAbleMode and IsAbleTeamType test for membership.
 */
using UnityEngine;
using System;
namespace GameLib
{
    [Serializable]
    public class TournamentSpwanParam
    {
        public string ut_id;
        public string mode;
        public string team;
        public string monetary;
        public int price;
        public int j_user;
        public int passage_time;
        public int preparation_time;
        public int buff_per;
        public int need_ticket;

        public bool IsAbleMode(int pMode)
        {
            string[] jModes = mode.Split('|');
            for (int i = 0; i < jModes.Length; i++)
            {
                int jMode = 0;
                // A piece that fails to parse counts as 0, so "1|x" also matches pMode 0.
                int.TryParse(jModes[i], out jMode);
                if (pMode == jMode)
                    return true;
            }

            return false;
        }

        public bool IsAbleTeamType(string pTeamType)
        {
            string[] jTeams = team.Split('|');
            // Team types must match a piece exactly, including case.
            return Array.Exists(jTeams, item => item == pTeamType);
        }
    }
}
