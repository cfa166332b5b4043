/*
 * Describes a networked stage as serializable data: the chosen music, levels, mode flags and the
 * participating players, plus a nested container for family-war data. The helper methods all scan
 * the players list in order. They find a player by user sequence, find the first exited player's
 * index, or collect the non-observers, so players must be set before they are called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameLib;

[System.Serializable]
public class NetStageForm : BaseStageForm<NetStageForm>
{
    public const int PVP_MAX_MEMBER_COUNT = 6;

    public string musicID;
    public int modeLevel;
    public int difficultyLevel;
    public string stageKey;
    public int rankPT; //랭크전 &랭킹전
    public List<NetPlayer> players;
    public STAGE_MODE stageMode;
    public MUSICSTATION_CONTROLL_MODE musicStationControlMode;
    public bool isObserverMode;
    public bool isAllowObserver;
    public bool isClassicRule;
    public bool isGradeOff;
    public bool isTournamentMode;
    public bool hasFreepass;
    /// <summary>
    /// Each new form starts with six zero bytes.
    /// </summary>
    public byte[] beatupKey = new byte[ 6 ];
    public FamWarData famWarData;

    public NetStageForm() { }

    public enum STAGE_MODE
    {
        VERSUS_SINGLE,
        VERSUS_TEAM,
        COUPLE,
        CLUB,
        BATTLE_PARTY,
        WEDDING,
        LOVE_PARTY,
        FAM_BATTLE_PARTY,
        BEATUP,
        COUPLE_BATTLE_PARTY,
        FAMWAR,

    }
    /// <summary>
    /// Only the family and couple party modes get their own UI mode; every other stage mode, even
    /// WEDDING, falls back to BATTLE_PARTY.
    /// </summary>
    public UIHelper.PvpMode ConvertBattlePartyMode()
    {
        switch (stageMode)
        {
            case STAGE_MODE.FAM_BATTLE_PARTY:
                return UIHelper.PvpMode.FAM_BATTLE_PARTY;
            case STAGE_MODE.COUPLE_BATTLE_PARTY:
                return UIHelper.PvpMode.COUPLE_BATTLE_PARTY;
            default:
                return UIHelper.PvpMode.BATTLE_PARTY;
        }
    }
    /// <summary>
    /// Returns the first match, or null when no player has that user_seq.
    /// </summary>
    public NetPlayer GetPlayer( long pUserSeq )
    {
        int i = 0;
        while ( i < players.Count )
        {
            if ( players[i].user_seq == pUserSeq ) return players[i];
            ++i;
        }
        return null;
    }
    /// <summary>
    /// Returns -1 when no player is in the EXIT state.
    /// </summary>
    public int GetExitPlayerIdx()
    {
        int i = 0;
        while ( i < players.Count )
        {
            if ( players[i].state == NET_PLAYER_STATE.EXIT ) return i;
            ++i;
        }
        return -1;
    }

    /// <summary>
    /// Builds a new list on each call and keeps the players' order; it comes back empty if everyone
    /// is an observer.
    /// </summary>
    public List<NetPlayer> GetNotObserverPlayerList()
    {
        List<NetPlayer> playerList = new List<NetPlayer>();
        for ( int i = 0; i < players.Count; ++i )
        {
            if ( players[i].isObserver == false ) playerList.Add( players[i] );
        }
        return playerList;
    }

    /// <summary>
    /// modes, npcs and grades are private and have no accessors here, so only the team and score
    /// fields are reachable.
    /// </summary>
    public class FamWarData
    {
        byte[] modes;
        string[] npcs;
        uint[] grades;
        public AvatarTeamBase myTeam;
        public AvatarTeamBase enemyTeam;

        public int[] myMemberScores;
        public int[] enemyMemberScores;
    }
}
