/*
 * Sends the tournament requests for either the GM tournament or a user tournament, chosen by
 * DynamicEnvironment.IsGmTournament when each request is built. GM tournaments use bare commands,
 * and user tournaments send DynamicEnvironment.UserTournamentId, plus the password where the call
 * needs it. Answers are read by block index, so both branches queue their commands in the same
 * order. Entering also stores the status and first rank page in the shared TournamentInfo and
 * TournamentRank fields.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using static GameLib.NetData;
using static GameLib.NetMsg.NetMsgRes;
using static GameLib.NetMsg.Request;
using static GameLib.NetMsg.Request.NoParam;
using UnityEngine;

namespace GameLib
{
	public partial class NetManager
	{
        // ==============================================================================
        // General.Tournament.Enter
        // ==============================================================================
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static void ReqTournamentEnter (int pPage, OnCompleteResult pCallback)
		{
			var z_Msg = GetMsgHolder (true);
            if (DynamicEnvironment.IsGmTournament)
            {
                // GM branch: the status comes first and the rank page second, matching the block
                // indexes read in the handler below.
                z_Msg.cmd_list.Add(new Command(CMD.get_tourn_status.ToString()));
                z_Msg.cmd_list.Add(new ReqStructGmTournament.ReqGmTournamentRankList(pPage));
            }
            else
            {
                // User branch: the enter command takes the place of the status, so block 0 still
                // converts to TournamentInfo.
                int tourn_num = DynamicEnvironment.UserTournamentId;
                z_Msg.cmd_list.Add(new ReqStructUserTournament.ReqUserTournamentEnter(tourn_num, DynamicEnvironment.UserTournamentPassword));
                z_Msg.cmd_list.Add(new ReqStructUserTournament.ReqUserTournamentRankList(tourn_num, pPage));
            }
			BeginNCustomApply (z_Msg, config =>
            {
                // Block 0 answers the status (or the enter), block 1 the rank page; both are kept for the screen.
                if (config.errorCode == ErrorCode.CLEAR)
                {
                    TournamentInfo = config.cmdList[0].Convert<TournamentInfo> ();
                    TournamentRank = config.cmdList[1].Convert<TournamentRank> ();
                }
                // pCallback runs after the fields are set, so on success the caller can read the
                // new TournamentInfo and TournamentRank at once; on failure it still runs, and the
                // fields keep their earlier values.
                pCallback (config.errorCode);
            });
		}

        // ==============================================================================
        // General.Tournament.Ranker List
        // ==============================================================================
        [MethodImpl (MethodImplOptions.NoInlining)]
        public static void ReqTournamentRank (int pPage, OnResultTournamentRank pCallback)
        {
            // Only one rank command is queued, so the page is read from block 0 whichever branch
            // is used.
            var z_Msg = GetMsgHolder (true);
            if (DynamicEnvironment.IsGmTournament)
            {
                z_Msg.cmd_list.Add(new ReqStructGmTournament.ReqGmTournamentRankList(pPage));
            }
            else
            {
                z_Msg.cmd_list.Add(new ReqStructUserTournament.ReqUserTournamentRankList(DynamicEnvironment.UserTournamentId, pPage));
            }
            BeginNCustomApply(z_Msg, config => pCallback (config.errorCode, config.errorCode == ErrorCode.CLEAR ? config.cmdList[0].Convert<TournamentRank> () : null));
        }


        // ==============================================================================
        // General.Tournament.Reward
        // ==============================================================================
        [MethodImpl (MethodImplOptions.NoInlining)]
		public static void ReqGetTournamentReward (OnCompleteResult pCallback)
		{
			var z_Msg = GetMsgHolder (true);
            if (DynamicEnvironment.IsGmTournament)
            {
                // The GM reward claim needs no parameters; the user tournament claim names its
                // tournament by id.
                z_Msg.cmd_list.Add(new Command(CMD.set_tourn_reward.ToString()));
            }
            else
            {
				z_Msg.cmd_list.Add (new ReqStructUserTournament.ReqGetUserTournamentReward (DynamicEnvironment.UserTournamentId));
            }
			BeginNCustomApply (z_Msg, config => pCallback (config.errorCode));

		}

        // ==============================================================================
        // General.Tournament.Join
        // ==============================================================================
        [MethodImpl (MethodImplOptions.NoInlining)]
        public static void ReqJoinTournament (OnResultJoinTournament pCallback)
        {
            var z_Msg = GetMsgHolder (true);
            // Both branches queue three commands in the same order (join, then status or enter,
            // then rank page 1), so the handler's block indexes 0, 1 and 2 hold for either kind of
            // tournament.
            if (DynamicEnvironment.IsGmTournament)
            {
                z_Msg.cmd_list.Add(new Command(CMD.set_tourn_join.ToString()));
                z_Msg.cmd_list.Add(new Command(CMD.get_tourn_status.ToString()));
                z_Msg.cmd_list.Add(new ReqStructGmTournament.ReqGmTournamentRankList (1));
            }
            else
            {
                int tourn_num = DynamicEnvironment.UserTournamentId;
                z_Msg.cmd_list.Add(new ReqStructUserTournament.ReqUserTournamentJoin(tourn_num, DynamicEnvironment.UserTournamentPassword));
                z_Msg.cmd_list.Add(new ReqStructUserTournament.ReqUserTournamentEnter(tourn_num, DynamicEnvironment.UserTournamentPassword));
                z_Msg.cmd_list.Add(new ReqStructUserTournament.ReqUserTournamentRankList(tourn_num, 1));
            }

            // On success the caller gets order_num from block 0, TournamentInfo from block 1 and
            // TournamentRank from block 2; on any error these become 0, null and null, and unlike
            // ReqTournamentEnter nothing is stored in the shared fields.
            BeginNCustomApply (z_Msg, config => pCallback (config.errorCode, config.errorCode == ErrorCode.CLEAR ? config.cmdList[0].ConvertToInData<int> ("order_num") : 0, config.errorCode == ErrorCode.CLEAR ? config.cmdList[1].Convert<TournamentInfo> () : null, config.errorCode == ErrorCode.CLEAR ? config.cmdList[2].Convert<TournamentRank> () : null));
        }

	}
}
