/*
 * Static helpers for a PvP room screen. They find players and observers in a room's player list by
 * user sequence, slot, nickname or master state, and convert costume sets between lists and
 * comma-joined ID strings. They also turn random stage and music choices into concrete keys and
 * decide whether a room may start. GetBeginErrorMsg picks a check for each room mode, and the
 * private head-count checks skip entries that fail CheckPlayerinfo or whose state matches the
 * excluded states, then compare counts per team or gender. Several lookups compare against
 * NetManager.user.user_seq, so the local user must already be set.
 */
using GameLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Text;
using UnityEngine;

public class PVPRoomHelper
{
    /// <summary>
    /// Random-music keys, each naming a BPM band in GetConfigMusic: RND_0 is above 160, RND_1 over
    /// 140 up to 160, RND_2 over 120 up to 140, RND_3 over 100 up to 120, and RND_4 at or below
    /// 100.
    /// </summary>
    public const string MUSIC_RND0 = "RND_0";
    public const string MUSIC_RND1 = "RND_1";
    public const string MUSIC_RND2 = "RND_2";
    public const string MUSIC_RND3 = "RND_3";
    public const string MUSIC_RND4 = "RND_4";

    /// <summary>
    /// Ordered slowest band first, so index 0 is RND_4 and index 4 is RND_0;
    /// GetMusicRandomIndexByBpm returns indices in this order and GetRandomBPMIdx returns them plus
    /// one.
    /// </summary>
    public static readonly string[] MUSIC_RNDS = new string[] { MUSIC_RND4,
                                                                MUSIC_RND3,
                                                                MUSIC_RND2,
                                                                MUSIC_RND1,
                                                                MUSIC_RND0 };

    /// <summary>
    /// GetConfigStage treats this key as a request for a random stage, and also returns it for
    /// empty input.
    /// </summary>
    public static readonly string STAGE_RND = "stage_00_0";

    public static readonly float[] BT_DEN_RATE = new float[] { 7, 5, 3, 2, 1 };
    public static readonly float[] BT_Other_RATE = new float[] { 4, 3, 2, 1, 0 };

    /// <summary>
    /// GetRandomBPMIdx("RND_2") finds that key at array index 2 and returns 3, which matches this
    /// index.
    /// </summary>
    public const int defaultBPMIdx = 3;
    public const string defaultBPM = "RND_2";

    #region Observer info
    /// <summary>
    /// Pairs a slot number with the observers in it; the constructor replaces the default empty
    /// list with the caller's list, so both refer to the same instance.
    /// </summary>
    public class ObserverInfo
    {
        public uint slot;
        public List<PVPRoomHelper.ObserverInfo.Observer> observerList = new List<ObserverInfo.Observer>();

        public ObserverInfo(uint pSlot, List<ObserverInfo.Observer> pList)
        {
            this.slot = pSlot;
            this.observerList = pList;
        }

        public class Observer
        {
            public long userSeq;

            public string nick;

            public string nick_deco_id;

            public Observer(long pUserSeq, string pNick, string pNickDecoId)
            {
                userSeq = pUserSeq;
                nick = pNick;
                nick_deco_id = pNickDecoId;
            }
        }
    }
    #endregion

    /// <summary>
    /// The underlying values are the BPM numbers themselves, so GetMusicRandomIndexByBpm casts them
    /// to int to use as band thresholds.
    /// </summary>
    public enum BPM
    {
        BPM100 = 100,
        BPM120 = 120,
        BPM140 = 140,
        BPM160 = 160,
    }

    public enum QUALITY
    {
        HIGH = 0,
        MEDIUM,
        LOW,
    }

    /// <summary>
    /// Shared signature of the private head-count checks, so GetCommonBeginErrorMsg can take any of
    /// them; players whose state matches pState are left out of the count.
    /// </summary>
    private delegate bool TeamCheckDelegate<T>(List<T> pPlayerList, params BaseRoom.UserState[] pState) where T : BaseRoom.PlayerInfo;

    /// <summary>
    /// True when at least one sequence is zero or more; a null or empty array, or one holding only
    /// negatives, gives false.
    /// </summary>
    public static bool IsValidUser(long[] pUserSeq)
    {
        if (pUserSeq == null)
        {
            return false;
        }

        return pUserSeq.Where(seq => seq > -1).Any();
    }

    public static bool IsValidRoomSeq(int pSeq) { return pSeq > -1; }

    /// <summary>
    /// Collects the sequences of players whose avatar object is still null, skipping entries with
    /// Seq below 1 and adding each sequence once even if it appears twice; an empty result means
    /// every seated player has an avatar.
    /// </summary>
    public static List<long> NotCreateAvatarSeqs<T>(List<T> pPlayerList) where T : BaseRoom.PlayerInfo
    {
        List<long> list = new List<long>();

        for (int i = 0; i < pPlayerList.Count; i++)
        {
            if (pPlayerList[i].Seq < 1)
                continue;

            if (pPlayerList[i].GetAvatar() == null && !list.Contains(pPlayerList[i].Seq))
            {
                list.Add(pPlayerList[i].Seq);
            }
        }

        return list;
    }

    public static bool isMyObserverInfo(List<ObserverInfo.Observer> pList)
    {
        return isObserverInfo(pList, NetManager.user.user_seq);
    }

    /// <summary>
    /// Linear scan by userSeq; returns on the first match and false when none matches or the list
    /// is empty.
    /// </summary>
    public static bool isObserverInfo(List<ObserverInfo.Observer> pList, long pSeq)
    {
        for (int i = 0; i < pList.Count; i++)
        {
            if (pList[i].userSeq == pSeq)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns null when the local user has no entry in the list.
    /// </summary>
    public static T GetMyPlayerInfo<T>(List<T> pPlayerList) where T : BaseRoom.PlayerInfo
    {
        return GetPlayerInfo<T>(pPlayerList, NetManager.user.user_seq);
    }

    public static T GetPlayerInfo<T>(List<T> pPlayerList, long pOwnSeq) where T : BaseRoom.PlayerInfo
    {
        for (int i = 0; i < pPlayerList.Count; i++)
        {
            if (pPlayerList[i].Seq == pOwnSeq)
            {
                return pPlayerList[i];
            }
        }

        return null;
    }

    public static T GetPlayerInfo<T>(List<T> pPlayerList, uint pSlotIdx) where T : BaseRoom.PlayerInfo
    {
        for (int i = 0; i < pPlayerList.Count; i++)
        {
            if (pPlayerList[i].Slot == pSlotIdx)
            {
                return pPlayerList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Only entries with a created avatar are compared, using the avatar's nickname, so a player
    /// whose avatar is still null can't be found this way; the first match wins.
    /// </summary>
    public static T GetPlayerInfo<T>(List<T> pPlayerList, string pNick) where T : BaseRoom.PlayerInfo
    {
        for (int i = 0; i < pPlayerList.Count; i++)
        {
            if (pPlayerList[i].GetAvatar() != null)
            {
                if (pPlayerList[i].GetAvatar().avatarBase.GetNickname().Equals(pNick))
                {
                    return pPlayerList[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first entry in MASTER state, or null if no entry is.
    /// </summary>
    public static T GetMasterPlayer<T>(List<T> pPlayerList) where T : BaseRoom.PlayerInfo
    {
        for (int i = 0; i < pPlayerList.Count; i++)
        {
            if (pPlayerList[i].state == BaseRoom.UserState.MASTER)
            {
                return pPlayerList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// With pCheck false this is the plain slot lookup. With pCheck true it returns null if the
    /// slot is empty, the entry has no avatar, its Seq is negative, or pSeq is given and differs.
    /// Example: a slot holding Seq 15 with pSeq 20 gives null, and with pSeq omitted it gives the
    /// entry.
    /// </summary>
    public static T GetPlayerInfo<T>(List<T> pPlayerList, uint pSlotIdx, bool pCheck, long? pSeq = null) where T : BaseRoom.PlayerInfo
    {
        var info = GetPlayerInfo<T>(pPlayerList, pSlotIdx);
        if (!pCheck)
        {
            return info;
        }

        // CheckPlayerinfo runs first and is true for a null entry, so info.Seq is read only when
        // an entry exists; threshold 0 lets Seq 0 pass.
        if (CheckPlayerinfo(info, 0) || (pSeq.HasValue && info.Seq != pSeq.Value))
        {
            return null;
        }

        return info;
    }

    /// <summary>
    /// Same as the slot form but looked up by sequence, with no extra sequence comparison.
    /// </summary>
    public static T GetPlayerInfo<T>(List<T> pPlayerList, long pOwnSeq, bool pCheck) where T : BaseRoom.PlayerInfo
    {
        var info = GetPlayerInfo<T>(pPlayerList, pOwnSeq);
        if (!pCheck)
        {
            return info;
        }

        if (CheckPlayerinfo(info, 0))
        {
            return null;
        }

        return info;
    }

    /// <summary>
    /// True means the entry fails: it is null, has no avatar, or has Seq below pSeq. The default
    /// threshold 1 rejects Seq 0, while the checked lookups pass 0 so Seq 0 still counts.
    /// </summary>
    public static bool CheckPlayerinfo(BaseRoom.PlayerInfo pInfo, int pSeq = 1)
    {
        return pInfo == null || pInfo.GetAvatar() == null || pInfo.Seq < pSeq;
    }

    /// <summary>
    /// True for a null entry as well as for one whose state matches pState, so callers can't tell
    /// the two apart.
    /// </summary>
    public static bool CheckPlayerinfoState(BaseRoom.PlayerInfo pInfo, params BaseRoom.UserState[] pState)
    {
        return pInfo == null || pInfo.state.ContainEqualss(pState);
    }

    /// <summary>
    /// Like CheckPlayerinfoState, but also true when the avatar is missing.
    /// </summary>
    public static bool CheckPlayerAvatarinfoState(BaseRoom.PlayerInfo pInfo, params BaseRoom.UserState[] pState)
    {
        return pInfo == null || pInfo.GetAvatar() == null || pInfo.state.ContainEqualss(pState);
    }

    /// <summary>
    /// Reverse state test: true when the state matches none of pState, or when the entry or its
    /// avatar is missing.
    /// </summary>
    public static bool CheckPlayerAvatarinfoNotState(BaseRoom.PlayerInfo pInfo, params BaseRoom.UserState[] pState)
    {
        return pInfo == null || pInfo.GetAvatar() == null || (!pInfo.state.ContainEqualss(pState));
    }

    /// <summary>
    /// Builds a list in fixed order: the seven fields w, x, y, z, f, a and b, then the vehicle id.
    /// Null fields are still added; IsEqualCody removes nulls before comparing.
    /// </summary>
    public static List<NetData.Costume> GetConvertCBase(NetData.Codi pCody, string pVehicleId)
    {
        List<NetData.Costume> list = new List<NetData.Costume>();

        list.Add(pCody.w);
        list.Add(pCody.x);
        list.Add(pCody.y);
        list.Add(pCody.z);
        list.Add(pCody.f);
        list.Add(pCody.a);
        list.Add(pCody.b);
        list.Add(pVehicleId);

        return list;
    }

    /// <summary>
    /// Adds the same seven fields from a user costume and appends the vehicle only when pVehicleId
    /// is non-empty, so the list holds seven or eight entries.
    /// </summary>
    public static List<NetData.Costume> GetAddVehicle(NetData.User.Costume pCostume, string pVehicleId = null)
    {
        List<NetData.Costume> list = new List<NetData.Costume>();

        list.Add(pCostume.w);
        list.Add(pCostume.x);
        list.Add(pCostume.y);
        list.Add(pCostume.z);
        list.Add(pCostume.f);
        list.Add(pCostume.a);
        list.Add(pCostume.b);

        if (!string.IsNullOrEmpty(pVehicleId))
        {
            list.Add(pVehicleId);
        }

        return list;
    }

    /// <summary>
    /// Removes null entries from both lists in place, so callers see them shortened. They compare
    /// equal when counts match and each update ID appears somewhere in the equipped list, in any
    /// order. Example: [A, B, null] and [B, A] are equal. Matching isn't one-to-one, so [A, B] and
    /// [A, A] are also equal.
    /// </summary>
    public static bool IsEqualCody(List<NetData.Costume> pEquipped, List<NetData.Costume> pUpdate)
    {
        pEquipped.RemoveAll((cBase) => cBase == null);
        pUpdate.RemoveAll((cBase) => cBase == null);

        if (pEquipped.Count != pUpdate.Count)
        {
            return false;
        }

        for (int i = 0; i < pUpdate.Count; i++)
        {
            // The index only tells found from not found; the matched position is not used.
            int equipIdx = -1;
            for (int j = 0; j < pEquipped.Count; j++)
            {
                if (pEquipped[j].ID.Equals(pUpdate[i].ID))
                {
                    equipIdx = j;
                    break;
                }
            }

            if (equipIdx < 0)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Fills the list through an Add overload that takes the avatar's costume inventory and eight
    /// part keys, from hair through vehicle.
    /// </summary>
    public static List<NetData.Costume> GetEquippedOwnCB(AvatarBase pBase)
    {
        List<NetData.Costume> list = new List<NetData.Costume>();

        list.Add(pBase.costumeInv, new UIHelper.PartsCostume[] { AVATAR_PARTS.HAIR,
                                                                 AVATAR_PARTS.JACKET,
                                                                 AVATAR_PARTS.PANTS,
                                                                 AVATAR_PARTS.SHOES,
                                                                 AVATAR_PARTS.FACE,
                                                                 AVATAR_PARTS.BACK_ACC,
                                                                 AVATAR_PARTS.HAND_ACC,
                                                                 AVATAR_PARTS.VEHICLE });
        return list;
    }

    /// <summary>
    /// Writes a comma after each non-null, non-empty ID, so the result ends with a comma. Example:
    /// IDs A, null, B give "A,B,", and a list with no usable IDs gives an empty string.
    /// </summary>
    public static string GetConvertCBToStr(List<NetData.Costume> pUpdate)
    {
        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < pUpdate.Count; i++)
        {
            if (pUpdate[i] == null || string.IsNullOrEmpty(pUpdate[i].ID))
            {
                continue;
            }

            sb.AppendFormat("{0},", pUpdate[i].ID);
        }


        return sb.ToString();
    }

    /// <summary>
    /// Splits on commas and passes the pieces to an Add overload; a string made by
    /// GetConvertCBToStr ends with a comma, so its last piece is empty.
    /// </summary>
    public static List<NetData.Costume> GeConvertStrToCB(string pCostumeIds)
    {
        List<NetData.Costume> list = new List<NetData.Costume>();
        list.Add(pCostumeIds.Split(','));

        return list;
    }


    /// <summary>
    /// Empty input returns STAGE_RND itself rather than a concrete stage, and any other key passes
    /// through unchanged; only STAGE_RND is replaced by a random stage.
    /// </summary>
    public static string GetConfigStage(string pStage)
    {
        if (string.IsNullOrEmpty(pStage))
        {
            return STAGE_RND;
        }

        if (pStage.Equals(STAGE_RND) == false)
        {
            return pStage;
        }

        List<StageParam> list = NetTable.GetRandomStageParamList(1, STAGE_RND);

        // The int overload of Random.Range excludes the maximum, so the index lies in 0 to
        // Count-1. If the table returns no stages, it yields 0 and the indexer throws.
        int rndIdx = UnityEngine.Random.Range(0, list.Count);
        return list[rndIdx].stage_key;
    }

    /// <summary>
    /// Any random-music key counts as beat-up capable without a table lookup. Other keys need a
    /// table beatup value above zero, and an unknown key gives false.
    /// </summary>
    public static bool CheckBeatUpMusic(string pMusic)
    {
        if (pMusic.ContainEqualss(MUSIC_RNDS))
        {
            return true;
        }
        else
        {
            MusicParam param = NetTable.GetMusicParam(pMusic);
            if (param != null)
            {
                return param.beatup > 0;
            }
        }

        return false;
    }

    /// <summary>
    /// Empty input gives a fixed literal key and a concrete key passes through unchanged. A random
    /// key is replaced by a random pick from the table list for argument 1, after the option and
    /// band filters below.
    /// </summary>
    public static string GetConfigMusic(string pMusic, bool pIsBeatup = false, bool pIsLicense = true)
    {
        if (string.IsNullOrEmpty(pMusic))
        {
            return "k9999";
        }

        if (pMusic.Equals(MUSIC_RND0) == false && pMusic.Equals(MUSIC_RND1) == false && pMusic.Equals(MUSIC_RND2) == false && pMusic.Equals(MUSIC_RND3) == false && pMusic.Equals(MUSIC_RND4) == false)
        {
            return pMusic;
        }
        List<MusicParam> list = NetTable.GetMusicParamListLevel(1);

        // With pIsBeatup, only tracks whose beatup is above zero remain; with pIsLicense false,
        // tracks flagged license are removed.
        if (pIsBeatup == true)
        {
            list.RemoveAll(delegate (MusicParam music) { return music.beatup <= 0; });
        }
        if (pIsLicense == false)
        {
            list.RemoveAll(delegate (MusicParam music) { return music.license; });
        }

        // Each case keeps one band that includes its upper bound. Example: a 140 BPM track stays
        // for RND_2 (over 120, up to 140) and is removed for RND_1, which needs over 140.
        switch (pMusic)
        {
            case MUSIC_RND0:
                list.RemoveAll(delegate (MusicParam music) { return music.bpm <= 160; });
                break;
            case MUSIC_RND1:
                list.RemoveAll(delegate (MusicParam music) { return music.bpm <= 140 || music.bpm > 160; });
                break;
            case MUSIC_RND2:
                list.RemoveAll(delegate (MusicParam music) { return music.bpm <= 120 || music.bpm > 140; });
                break;
            case MUSIC_RND3:
                list.RemoveAll(delegate (MusicParam music) { return music.bpm <= 100 || music.bpm > 120; });
                break;
            case MUSIC_RND4:
                list.RemoveAll(delegate (MusicParam music) { return music.bpm > 100; });
                break;
        }

        // Returns null, not the fixed fallback key, when the filters leave no track, so callers
        // must handle null.
        if (list.Count == 0)
        {
            return null;
        }

        return list[UnityEngine.Random.Range(0, list.Count)].key;
    }

    public static string GetMusicRandomKeyByBpm(float pBpm)
    {
        return MUSIC_RNDS[GetMusicRandomIndexByBpm(pBpm)];
    }

    /// <summary>
    /// Maps a BPM to its band index in MUSIC_RNDS: 170 gives 4 (RND_0), 150 gives 3, 130 gives 2,
    /// 110 gives 1, and 100 or below gives 0 (RND_4). Each test is strictly greater, so a boundary
    /// value such as 140 falls into the lower band.
    /// </summary>
    public static int GetMusicRandomIndexByBpm(float pBpm)
    {
        if (pBpm > (int)PVPRoomHelper.BPM.BPM160)
        {
            return 4;
        }
        else if (pBpm > (int)PVPRoomHelper.BPM.BPM140)
        {
            return 3;
        }
        else if (pBpm > (int)PVPRoomHelper.BPM.BPM120)
        {
            return 2;
        }
        else if (pBpm > (int)PVPRoomHelper.BPM.BPM100)
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Returns the position in MUSIC_RNDS plus one and keeps 0 for keys not in the array: RND_4
    /// gives 1, RND_0 gives 5, and a concrete music key gives 0.
    /// </summary>
    public static int GetRandomBPMIdx(string pBpm)
    {
        for (int i = 0; i < MUSIC_RNDS.Length; ++i)
        {
            if (MUSIC_RNDS[i].Equals(pBpm))
            {
                return i + 1;
            }
        }

        return 0;
    }

    /// <summary>
    /// Starts at true and changes only when the room's mode has a head-count check. Here LOCK and
    /// EMPTY players are excluded, so IDLE players still count. Non-team MOTION, BUBBLE and CLASSIC
    /// rooms and unlisted modes return true.
    /// </summary>
    public static bool IsFireConditionQuietPlayer<T>(BaseRoom.RoomInfo pRoomInfo, List<T> pPlayerList) where T : BaseRoom.PlayerInfo
    {
        bool result = true;

        switch ((UIHelper.PvpMode)(int)pRoomInfo.Mode)
        {
            case UIHelper.PvpMode.MOTION:
            case UIHelper.PvpMode.BUBBLE:
            case UIHelper.PvpMode.CLASSIC:
                {
                    if (pRoomInfo.teamMode == PVPLobby_NetHandler.PVPDataRoom.TeamMode.TEAM)
                    {
                        result = IsMotionBattleTeamCheck(pPlayerList, BaseRoom.UserState.LOCK, BaseRoom.UserState.EMPTY);
                    }
                }
                break;
            case UIHelper.PvpMode.COUPLE:
                result = IsCoupleModeTeamCheck(pPlayerList, BaseRoom.UserState.LOCK, BaseRoom.UserState.EMPTY);
                break;
            case UIHelper.PvpMode.CLUB:
                result = IsClubModeCheck(pPlayerList, BaseRoom.UserState.LOCK, BaseRoom.UserState.EMPTY);
                break;
            case UIHelper.PvpMode.BATTLE_PARTY:
                result = IsBattlePartyModeCheck(pPlayerList, BaseRoom.UserState.LOCK, BaseRoom.UserState.EMPTY);
                break;
            case UIHelper.PvpMode.WEDDING:
            case UIHelper.PvpMode.LOVE_PARTY:
                result = IsWpLpModeCheck(pPlayerList, BaseRoom.UserState.LOCK, BaseRoom.UserState.EMPTY);
                break;
        }

        return result;
    }

    /// <summary>
    /// Returns an empty string when the room may start, otherwise a localized message from
    /// NetTable. Modes prefixed TM return empty without any check, and unlisted modes get the
    /// coming-soon text. pIsLonly is set true only on the MOTION, BUBBLE, CLASSIC and BEATUP path.
    /// </summary>
    public static string GetBeginErrorMsg<T>(BaseRoom.RoomInfo pRoomInfo, List<T> pPlayerList,
                                        out bool pIsLonly) where T : BaseRoom.PlayerInfo
    {
        string msg = string.Empty;
        pIsLonly = false;

        if (pRoomInfo.GetMode.ContainEqualss(UIHelper.PvpMode.MOTION,
                                             UIHelper.PvpMode.BUBBLE,
                                             UIHelper.PvpMode.CLASSIC,
                                             UIHelper.PvpMode.BEATUP))
        {
            int joinAmount = 0;

            bool isBeginCheck = true;
            // IsBaseBeginCheck runs this once for each player with Seq 1 or more and an avatar,
            // even one whose state fails, so joinAmount counts those players.
            Action action = () => { joinAmount++; };

            if (pRoomInfo.teamMode == PVPLobby_NetHandler.PVPDataRoom.TeamMode.TEAM)
            {
                // In team mode, any avatar player in IDLE, LOCK or EMPTY fails the base check. The
                // && means the team balance check runs only after the base check passes, with the
                // same states excluded from the team counts.
                isBeginCheck = IsBaseBeginCheck(pPlayerList, action, BaseRoom.UserState.IDLE, BaseRoom.UserState.LOCK, BaseRoom.UserState.EMPTY)
                               && IsMotionBattleTeamCheck(pPlayerList, BaseRoom.UserState.IDLE, BaseRoom.UserState.LOCK, BaseRoom.UserState.EMPTY);
            }
            else
            {
                // Individual rooms block only on IDLE players; team balance isn't checked.
                isBeginCheck = IsBaseBeginCheck(pPlayerList, action, BaseRoom.UserState.IDLE);
            }

            if (isBeginCheck == false)
            {
                msg = NetTable.GetUITxt("pvproom_not_ready_all");
            }
            else
            {
                // Set only after the checks pass, so a failing room leaves pIsLonly false.
                pIsLonly = joinAmount == 1;
            }
        }
        else if (pRoomInfo.GetMode == UIHelper.PvpMode.COUPLE)
        {
            msg = GetCommonBeginErrorMsg("pvproom_not_match_start", pPlayerList, IsCoupleModeTeamCheck, BaseRoom.UserState.IDLE);
        }
        else if (pRoomInfo.GetMode == UIHelper.PvpMode.CLUB)
        {
            msg = GetCommonBeginErrorMsg("NO MATCH SEX RATIO", pPlayerList, IsClubModeCheck, BaseRoom.UserState.IDLE);
        }
        else if (pRoomInfo.GetMode.ContainEqualss(UIHelper.PvpMode.BATTLE_PARTY,
                                                  UIHelper.PvpMode.FAM_BATTLE_PARTY,
                                                  UIHelper.PvpMode.COUPLE_BATTLE_PARTY))
        {
            // The casts give the conditional one delegate type. COUPLE_BATTLE_PARTY needs exactly
            // two counted players; the other two battle-party modes need four.
            msg = GetCommonBeginErrorMsg("pvproom_not_ready_all", 
                                         pPlayerList, 
                                         pRoomInfo.GetMode == UIHelper.PvpMode.COUPLE_BATTLE_PARTY ? (TeamCheckDelegate<T>)IsCoupleBattlePartyModeCheck : (TeamCheckDelegate<T>)IsBattlePartyModeCheck,
                                         new BaseRoom.UserState[]{ BaseRoom.UserState.IDLE });
        }
        else if (pRoomInfo.GetMode.ContainEqualss(UIHelper.PvpMode.WEDDING,
                                                  UIHelper.PvpMode.LOVE_PARTY))
        {
            // No action is passed, so no head count is taken here.
            if (IsBaseBeginCheck(pPlayerList, null, BaseRoom.UserState.IDLE) == false)
            {
                msg = NetTable.GetUITxt("pvproom_not_ready_all");
            }
            else
            {
                // 내 아이템 체크
                bool isLove = pRoomInfo.GetMode != UIHelper.PvpMode.WEDDING;
                // Ticket ownership is checked before pairing, so the missing-ticket message takes
                // precedence over the not-ready message.
                if (OnValidOwnItem(pPlayerList, isLove ? NetManager.IsableLoveParty : NetManager.IsableWedding) == false)
                {
                    msg = NetTable.GetUITxt(isLove ? "pvp_gameroom_loveparty_not_tiket" : "pvp_gameroom_weddingparty_not_tiket");
                }
                else if (IsWpLpModeCheck(pPlayerList) == false)
                {
                    // IsWpLpModeCheck runs here with no excluded states, so every seated avatar
                    // player counts toward the pair.
                    msg = NetTable.GetUITxt("pvproom_not_ready_all");
                }
            }
        }
        else if (pRoomInfo.GetMode.ContainEqualss(UIHelper.PvpMode.TM_MOTION,
                                                  UIHelper.PvpMode.TM_BUBBLE,
                                                  UIHelper.PvpMode.TM_CLASSIC,
                                                  UIHelper.PvpMode.TM_BEATUP))
        {
            // Returns at once, so modes prefixed TM get no readiness check here.
            return msg;
        }
        else
        {
            msg = NetTable.GetUITxt("common_comingsoon");
        }

        return msg;
    }

    /// <summary>
    /// A local user missing from the list passes. pValue decides the result only when the local
    /// player has couple_lvl 0 or is the room master; any other local player passes.
    /// </summary>
    static bool OnValidOwnItem<T>(List<T> pPlayerList, bool pValue) where T : BaseRoom.PlayerInfo
    {
        BaseRoom.PlayerInfo myInfo = GetMyPlayerInfo(pPlayerList);

        if (myInfo == null)
        {
            return true;
        }

        BaseRoom.PlayerInfo masterInfo = GetMasterPlayer(pPlayerList);
        if (myInfo.GetAvatar().avatarBase.couple_lvl == 0 || myInfo.Seq == masterInfo.Seq)
        {
            return pValue;
        }

        return true;
    }

    /// <summary>
    /// First runs the base check with pCheckState and, on failure, always returns the not-ready
    /// text. Then it runs the mode check with IDLE, LOCK and EMPTY excluded whatever pCheckState
    /// is, and only that failure uses pMessage. Empty means both passed.
    /// </summary>
    static string GetCommonBeginErrorMsg<T>(string pMessage, List<T> pPlayerList, TeamCheckDelegate<T> pCheckFunc, params BaseRoom.UserState[] pCheckState) where T : BaseRoom.PlayerInfo
    {
        if (IsBaseBeginCheck(pPlayerList, null, pCheckState) == false)
        {
            return NetTable.GetUITxt("pvproom_not_ready_all");
        }

        if (pCheckFunc != null && pCheckFunc(pPlayerList, BaseRoom.UserState.IDLE, BaseRoom.UserState.LOCK, BaseRoom.UserState.EMPTY) == false)
        {
            return NetTable.GetUITxt(pMessage);
        }
        
        return string.Empty;
    }

    /// <summary>
    /// Counts players per team, skipping entries that fail CheckPlayerinfo with threshold 1 or
    /// match pState, and ignoring teams other than BLUE, RED and GREEN. It passes when all three
    /// teams have the same count of two or more, or two teams are equal at two or more and the
    /// third is empty. Example: R=2, B=2, G=0 passes, while R=3, B=3, G=1 and R=1, B=1, G=0 fail.
    /// </summary>
    static bool IsMotionBattleTeamCheck<T>(List<T> pPlayerList, params BaseRoom.UserState[] pState) where T : BaseRoom.PlayerInfo
    {
        Func<byte, byte, bool> checkFunc1 = (byte a, byte b) =>
        {
            return a > 1 && b > 1 && a == b;
        };

        Func<byte, byte, byte, bool> checkFunc2 = (byte a, byte b, byte c) =>
        {
            return checkFunc1(a, b) && c == 0;
        };

        byte R = 0;
        byte B = 0;
        byte G = 0;

        for (int i = 0; i < pPlayerList.Count; i++)
        {
            if (CheckPlayerinfo(pPlayerList[i]) || pPlayerList[i].state.ContainEqualss(pState))
            {
                continue;
            }

            switch (pPlayerList[i].team)
            {
                case BaseRoom.Team.BLUE:
                    B++;
                    break;
                case BaseRoom.Team.RED:
                    R++;
                    break;
                case BaseRoom.Team.GREEN:
                    G++;
                    break;
                default:
                    // Inside the switch, continue moves the loop to the next player, leaving the
                    // counts unchanged.
                    continue;
            }
        }

        return (checkFunc1(B, R) && checkFunc1(R, G)) ||
               (checkFunc2(R, B, G) || checkFunc2(R, G, B)) ||
               (checkFunc2(G, B, R));
    }

    /// <summary>
    /// Passes only with exactly four counted players, two whose gender equals AVATAR_GENDER.MALE
    /// and two with any other gender value, which go into f.
    /// </summary>
    static bool IsClubModeCheck<T>(List<T> pPlayerList, params BaseRoom.UserState[] pState) where T : BaseRoom.PlayerInfo
    {
        int m = 0;
        int f = 0;
        int all = 0;

        for (int i = 0; i < pPlayerList.Count; i++)
        {
            if (CheckPlayerinfo(pPlayerList[i]) || pPlayerList[i].state.ContainEqualss(pState))
            {
                continue;
            }
            int idx = pPlayerList[i].GetAvatar().avatarBase.GetGender().Equals(AVATAR_GENDER.MALE) ? 0 : 1;
            if (idx == 0)
            {
                m++;
            }
            else
            {
                f++;
            }
            all++;
        }

        if (all != 4 || m != f || m != 2 || f != 2)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Counts every player that passes CheckPlayerinfo and is not in pState; exactly four are
    /// required, so three or five both fail.
    /// </summary>
    static bool IsBattlePartyModeCheck<T>(List<T> pPlayerList, params BaseRoom.UserState[] pState) where T : BaseRoom.PlayerInfo
    {
        int all = 0;
        for (int i = 0; i < pPlayerList.Count; i++)
        {
            if (CheckPlayerinfo(pPlayerList[i]) || pPlayerList[i].state.ContainEqualss(pState))
            {
                continue;
            }

            all++;
        }

        return all == 4;
    }

    /// <summary>
    /// Same count as IsBattlePartyModeCheck, but exactly two players are required.
    /// </summary>
    static bool IsCoupleBattlePartyModeCheck<T>(List<T> pPlayerList, params BaseRoom.UserState[] pState) where T : BaseRoom.PlayerInfo
    {
        int all = 0;
        for (int i = 0; i < pPlayerList.Count; i++)
        {
            if (CheckPlayerinfo(pPlayerList[i]) || pPlayerList[i].state.ContainEqualss(pState))
            {
                continue;
            }

            all++;
        }

        return all == 2;
    }


    /// <summary>
    /// Requires exactly two counted players: one whose gender equals the string form of
    /// UIHelper.Gender.m and one with any other gender.
    /// </summary>
    static bool IsWpLpModeCheck<T>(List<T> pPlayerList, params BaseRoom.UserState[] pState) where T : BaseRoom.PlayerInfo
    {
        int count = 0;
        int m = 0;
        int f = 0;

        for (int i = 0; i < pPlayerList.Count; i++)
        {
            if (CheckPlayerinfo(pPlayerList[i]) || pPlayerList[i].state.ContainEqualss(pState))
            {
                continue;
            }

            count++;
            if (pPlayerList[i].GetAvatar().avatarBase.GetGender().Equals(UIHelper.Gender.m.ToString()))
            {
                m++;
            }
            else
            {
                f++;
            }
        }

        if (count != 2 || m != 1 || f != 1)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Counts players per team and per gender index, taking the gender converted to UIHelper.Gender
    /// minus one as the index into each two-element array. A player on any team other than BLUE or
    /// RED is counted as GREEN.
    /// </summary>
    static bool IsCoupleModeTeamCheck<T>(List<T> pPlayerList, params BaseRoom.UserState[] pState) where T : BaseRoom.PlayerInfo
    {
        int[] B = new int[2];
        int[] R = new int[2];
        int[] G = new int[2];

        Predicate<int> predi = (int i) => { return i >= 2; };

        int all = 0;

        for (int i = 0; i < pPlayerList.Count; i++)
        {
            if (CheckPlayerinfo(pPlayerList[i]) || pPlayerList[i].state.ContainEqualss(pState))
            {
                continue;
            }

            int idx = (int)pPlayerList[i].GetAvatar().avatarBase.GetGender().ConvertEnum(UIHelper.Gender.a) - 1;

            if (pPlayerList[i].team == BaseRoom.Team.BLUE)
            {
                B[idx]++;
            }
            else if (pPlayerList[i].team == BaseRoom.Team.RED)
            {
                R[idx]++;
            }
            else
            {
                G[idx]++;
            }
            all++;
        }

        // Rejects an odd total or a total of zero.
        if (all % 2 != 0 || all <= 0)
        {
            return false;
        }

        // Both indices of each team must hold equal counts; for example B = [1,1], R = [1,1], G =
        // [0,0] passes this step.
        if (B[0] != B[1] || R[0] != R[1] || G[0] != G[1])
        {
            return false;
        }

        // Fails when any team has two or more at both indices, so B = [2,2] with the other teams
        // empty is rejected. A passing room holds at most one player per index in each team.
        if (Array.TrueForAll(B, predi) || Array.TrueForAll(R, predi) || Array.TrueForAll(G, predi))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns false if any seated entry, meaning non-null with Seq 1 or more, lacks an avatar or
    /// has a state matching pCheckState; null and low-Seq entries are ignored. The loop doesn't
    /// stop at the first failure, so pAction runs for every seated avatar player. An empty list
    /// gives true.
    /// </summary>
    static bool IsBaseBeginCheck<T>(List<T> pPlayerList, Action pAction = null, params BaseRoom.UserState[] pCheckState) where T : BaseRoom.PlayerInfo
    {
        bool isBeginCheck = true;

        for (int i = 0; i < pPlayerList.Count; i++)
        {
            if (pPlayerList[i] == null || pPlayerList[i].Seq < 1)
                continue;

            if (pPlayerList[i].GetAvatar() == null)
            {
                isBeginCheck = false;
            }
            else
            {
                if (pPlayerList[i].state.ContainEqualss(pCheckState))
                {
                    isBeginCheck = false;
                }

                if (pAction != null)
                {
                    pAction();
                }
            }
        }

        return isBeginCheck;
    }
}
