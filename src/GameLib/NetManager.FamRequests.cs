/*
 * Wraps each Fam-related server command as a request method on NetManager. Each method builds a
 * send block (a command name plus an anonymous or typed payload) and a receive block that lists
 * the response keys it expects. It passes both to NetClient.Instance.Request with an anonymous
 * handler. On ERROR_CODE_SUCCESS the handler converts response blocks by position into NetData
 * types, where pCmdList[0] holds the first key added, pCmdList[1] the second, and so on; on any
 * other code it keeps its starting default and then calls the caller's callback with the error
 * code. Several handlers pass their player block to ApplyReciveResultByGetCMD, and two handlers
 * raise the shared IsNeedCostumeRefresh flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameLib
{
  public partial class NetManager : SingletonWithMono<NetManager>
  {
    #region FamManage

    /// <summary>
    /// Callback shape for the recommend and wait lists; the list argument starts empty, so a
    /// non-success code still delivers an empty list rather than null.
    /// </summary>
    public delegate void OnResultFamRecommand(
      ErrorCode pErCode, List<NetData.Fam> pFamList);

    /// <summary>
    /// Sends fam_rec with no payload and expects one response key, recommand_list, holding a Fam
    /// array that the handler copies into a list for pCallback.
    /// </summary>
    public void RequestFamRecommand(OnResultFamRecommand pCallback)
    {
      var pRecvFormat = new NetMsg.NetMsgReq.NetMsgReqBlock(
        "recommand_list", typeof(NetData.Fam[]));
      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock("fam_rec", null);

      NetClient.Instance.Request(
        pSendFormat,
        pRecvFormat,
        delegate (
              ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
        {
          // The default for non-success codes, so callers can iterate the result without a null
          // check.
          List<NetData.Fam> pInfo = new List<NetData.Fam>();
          if (pErCode == ErrorCode.ERROR_CODE_SUCCESS)
          {
            // Only the first response block is read, and the key passed to ConvertToInData must
            // match the key given to the receive block above.
            pInfo = new List<NetData.Fam>(
              pCmdList[0].ConvertToInData<NetData.Fam[]>("recommand_list"));
          }

          if (pInfo == null)
            pInfo = new List<NetData.Fam>();

          pCallback(pErCode, pInfo);
        });
    }

    /// <summary>
    /// pIsImmediateJoin carries the server's join_immediate string as it arrives; it is
    /// string.Empty when the request did not succeed.
    /// </summary>
    public delegate void OnResultFamSendJoin(
      ErrorCode pErCode, string pIsImmediateJoin);

    /// <summary>
    /// Asks to join the Fam whose id is pTargetFamID, sent under the payload key fam_id; the
    /// handler returns only the join_immediate value.
    /// </summary>
    public void RequestFamSendJoin(
      int pTargetFamID, OnResultFamSendJoin pCallback)
    {
      var pRecvFormat = new NetMsg.NetMsgReq.NetMsgReqBlock(
        "join_immediate", typeof(string));

      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock(
        "fam_send_join", new { fam_id = pTargetFamID });

      NetClient.Instance.Request(
        pSendFormat,
        pRecvFormat,
        delegate (
              ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
        {
          // Starts as string.Empty so a failed request never hands null to the callback.
          string pIsImmediateJoin = string.Empty;
          if (pErCode == ErrorCode.ERROR_CODE_SUCCESS)
          {
            pIsImmediateJoin = pCmdList[0].ConvertToInData<string>("join_immediate");
          }

          pCallback(pErCode, pIsImmediateJoin);
        });
    }

    /// <summary>
    /// Same request shape as RequestFamSendJoin but on the fam_send_join_costume command, and it
    /// also raises IsNeedCostumeRefresh when the server answers with an immediate join.
    /// </summary>
    public void RequestFamSendJoinCostume(
      int pTargetFamID, OnResultFamSendJoin pCallback)
    {
      var pRecvFormat = new NetMsg.NetMsgReq.NetMsgReqBlock(
        "join_immediate", typeof(string));

      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock(
        "fam_send_join_costume", new { fam_id = pTargetFamID });

      NetClient.Instance.Request(
        pSendFormat,
        pRecvFormat,
        delegate (
              ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
        {
          string pIsImmediateJoin = string.Empty;
          if (pErCode == ErrorCode.ERROR_CODE_SUCCESS)
          {
            // The raw value is passed to pCallback unchanged, whether or not it turns out to be
            // "y".
            pIsImmediateJoin = pCmdList[0].ConvertToInData<string>("join_immediate");

            // The null test runs first so a missing value cannot throw on Equals; only the exact
            // lowercase "y" sets the flag, so "Y" or "yes" leave it as it was.
            if (pIsImmediateJoin != null && pIsImmediateJoin.Equals("y"))
            {
              // Shared with RequestFamAcceptJoin; within these requests the flag is only ever set
              // to true, never cleared.
              IsNeedCostumeRefresh = true;
            }
          }

          pCallback(pErCode, pIsImmediateJoin);
        });
    }


    /// <summary>
    /// Callback for requests whose only result is the error code.
    /// </summary>
    public delegate void OnCompleteResult(
      ErrorCode pErrorCode);

    /// <summary>
    /// pTargetUserID is a 64-bit user id, unlike the int Fam ids elsewhere, and is sent under the
    /// key user_id.
    /// </summary>
    public void RequestFamAcceptJoin(
      UInt64 pTargetUserID, OnCompleteResult pCallback)
    {
      // Two keys are registered in the receive block, but the handler uses the error-code-only
      // callback form, so neither key is converted here.
      var pRecvFormat = new NetMsg.NetMsgReq.NetMsgReqBlock();
      pRecvFormat.Add("N");
      pRecvFormat.Add("L");

      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock(
        "fam_accept_join", new { user_id = pTargetUserID });

      NetClient.Instance.Request(
        pSendFormat,
        pRecvFormat,
        delegate (ErrorCode pErrorCode)
        {
          // On success the shared costume flag is raised, in the same way as an immediate join in
          // RequestFamSendJoinCostume.
          if (pErrorCode == ErrorCode.ERROR_CODE_SUCCESS)
          {
            IsNeedCostumeRefresh = true;
          }

          pCallback(pErrorCode);
        });
    }

    /// <summary>
    /// Has the same parameter list as OnResultFamRecommand; RequestFamWaitList is typed with
    /// OnResultFamRecommand, although a lambda written for one signature fits the other.
    /// </summary>
    public delegate void OnResultFamRecommend(
      ErrorCode pErCode, List<NetData.Fam> pFamList);


    /// <summary>
    /// Mirrors RequestFamRecommand but sends fam_wait_list and reads the wait_list key; the
    /// callback receives Fam entries in the same list form.
    /// </summary>
    public void RequestFamWaitList(OnResultFamRecommand pCallback)
    {
      var pRecvFormat = new NetMsg.NetMsgReq.NetMsgReqBlock(
        "wait_list", typeof(NetData.Fam[]));
      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock("fam_wait_list", null);

      NetClient.Instance.Request(
        pSendFormat,
        pRecvFormat,
        delegate (
              ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
        {
          // Empty by default, so a failure code delivers an empty wait list.
          List<NetData.Fam> pInfo = new List<NetData.Fam>();
          if (pErCode == ErrorCode.ERROR_CODE_SUCCESS)
          {
            pInfo = new List<NetData.Fam>(
              pCmdList[0].ConvertToInData<NetData.Fam[]>("wait_list"));
          }

          if (pInfo == null)
            pInfo = new List<NetData.Fam>();

          pCallback(pErCode, pInfo);
        });
    }

    /// <summary>
    /// The week-info list is filled only by the overload that asks for today's info; every other
    /// caller of this callback receives an empty list in that position.
    /// </summary>
    public delegate void OnResultFam_Member(
      ErrorCode pErCode, List<NetData.Friend> pFriendList, List<NetData.FamWeekUserInfo> pWeekUserInfoList);

    /// <summary>
    /// Single-block form: only fam_user_list is requested for pFamId, so the third callback
    /// argument is a new empty list.
    /// </summary>
    public void RequestFam_MemberList(int pFamId, OnResultFam_Member pCallback)
    {
      var pRecvBlock = new NetMsg.NetMsgReq.NetMsgReqBlock(
        "fam_user_list", typeof(NetData.Friend[]));

      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock(
        "fam_user_list", new { fam_id = pFamId });

      NetClient.Instance.Request(
        pSendFormat,
        pRecvBlock,
        delegate (
              ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
        {
          // Members arrive as Friend entries, and the list is empty when the request fails.
          List<NetData.Friend> pInfo = new List<NetData.Friend>();
          if (pErCode == ErrorCode.ERROR_CODE_SUCCESS)
          {
            pInfo = new List<NetData.Friend>(
              pCmdList[0].ConvertToInData<NetData.Friend[]>("fam_user_list"));
          }

          if (pInfo == null)
            pInfo = new List<NetData.Friend>();

          pCallback(pErCode, pInfo, new List<NetData.FamWeekUserInfo>());
        });
    }

    /// <summary>
    /// When pReqTodayInfo is false this behaves like the two-argument overload; when true, the
    /// payload gains a today field and the receive format gains a second key, list, which is read
    /// from pCmdList[1].
    /// </summary>
    public void RequestFam_MemberList(int pFamId, bool pReqTodayInfo, OnResultFam_Member pCallback)
    {
      var pRecvBlock = new NetMsg.NetMsgReq.NetMsgReqBlock(
        "fam_user_list", typeof(NetData.Friend[]));
      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock(
        "fam_user_list", new { fam_id = pFamId });

      if (pReqTodayInfo)
      {
        // The today field holds the negation of pReqTodayInfo, so inside this branch it is sent as
        // false.
        pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock(
          "fam_user_list", new { fam_id = pFamId, today = !pReqTodayInfo});

        // The receive block is rebuilt and then extended, so fam_user_list stays at index 0 and
        // list lands at index 1.
        pRecvBlock = new NetMsg.NetMsgReq.NetMsgReqBlock(
          "fam_user_list", typeof(NetData.Friend[]));

        pRecvBlock.Add("list", typeof(NetData.FamWeekUserInfo[]));
      }


      NetClient.Instance.Request(
        pSendFormat,
        pRecvBlock,
        delegate (
              ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
        {
          List<NetData.Friend> pInfo = new List<NetData.Friend>();
          // Stays empty unless both the request succeeds and today's info was requested.
          List<NetData.FamWeekUserInfo> pWeekUserInfo = new List<NetData.FamWeekUserInfo>();
          if (pErCode == ErrorCode.ERROR_CODE_SUCCESS)
          {
            pInfo = new List<NetData.Friend>(
              pCmdList[0].ConvertToInData<NetData.Friend[]>("fam_user_list"));


            // This guards the index, because pCmdList[1] is part of the receive format only when
            // list was added above.
            if (pReqTodayInfo)
            {
              pWeekUserInfo = new List<NetData.FamWeekUserInfo>(
                pCmdList[1].ConvertToInData<NetData.FamWeekUserInfo[]>("list"));
            }

          }

          if (pInfo == null)
            pInfo = new List<NetData.Friend>();

          pCallback(pErCode, pInfo, pWeekUserInfo);
        });
    }

    public delegate void OnResultFam_Info(
      ErrorCode pErCode, List<NetData.FamInfo> pFamInfo);

    /// <summary>
    /// pFamIdList must not be null, since ToArray runs before the request is built; several ids go
    /// out in one call, for example [3, 7] is sent as fam_id_array [3, 7], and an empty list sends
    /// an empty array.
    /// </summary>
    public void RequestFam_Info(List<int> pFamIdList, OnResultFam_Info pCallback)
    {
      var pRecvFormat = new NetMsg.NetMsgReq.NetMsgReqBlock(
        "info", typeof(NetData.FamInfo[]));

      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock(
        "fam_info", new { fam_id_array = pFamIdList.ToArray() });

      NetClient.Instance.Request(
        pSendFormat,
        pRecvFormat,
        delegate (
              ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
        {
          // Empty on a non-success code; on success it holds whatever info entries the server
          // returned for the requested ids.
          List<NetData.FamInfo> pFamInfo = new List<NetData.FamInfo>();
          if (pErCode == ErrorCode.ERROR_CODE_SUCCESS)
          {
            pFamInfo = new List<NetData.FamInfo>(
              pCmdList[0].ConvertToInData<NetData.FamInfo[]>("info"));
          }

          pCallback(pErCode, pFamInfo);
        });
    }

    /// <summary>
    /// Combines the Fam info list, its members and the optional week list in one callback.
    /// </summary>
    public delegate void OnResultFam_MemberWithInfo(
      ErrorCode pErCode, List<NetData.FamInfo> pInfo,
      List<NetData.Friend> pFriendList, List<NetData.FamWeekUserInfo> pWeekUserInfoList);

    /// <summary>
    /// A single command returns both the Fam info and its member list; with pReqTodayInfo set, the
    /// week list is added as a third block.
    /// </summary>
    public void RequestFam_Member_Info(int pFamId, bool pReqTodayInfo, OnResultFam_MemberWithInfo pCallback)
    {
      var pRecvFormat = new NetMsg.NetMsgReq.NetMsgReqBlock(
        "info", typeof(NetData.FamInfo[]));
      pRecvFormat.Add("fam_user_list", typeof(NetData.Friend[]));


      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock(
        "fam_info_user_list", new { fam_id = pFamId });

      if (pReqTodayInfo)
      {
        pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock(
          "fam_info_user_list", new { fam_id = pFamId, today = !pReqTodayInfo });

        // The order of the Add calls fixes the indices the handler reads: info at 0, fam_user_list
        // at 1, list at 2.
        pRecvFormat = new NetMsg.NetMsgReq.NetMsgReqBlock(
          "info", typeof(NetData.FamInfo[]));
        pRecvFormat.Add("fam_user_list", typeof(NetData.Friend[]));

        pRecvFormat.Add("list", typeof(NetData.FamWeekUserInfo[]));
      }

      NetClient.Instance.Request(
        pSendFormat,
        pRecvFormat,
        delegate (
              ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
        {

          List<NetData.FamInfo> pInfo = new List<NetData.FamInfo>();
          List<NetData.Friend> pFriendList = new List<NetData.Friend>();
          List<NetData.FamWeekUserInfo> pWeekUserInfo = new List<NetData.FamWeekUserInfo>();
          if (pErCode == ErrorCode.ERROR_CODE_SUCCESS)
          {
            // Index 0 matches info, the first key in the receive block.
            pInfo = new List<NetData.FamInfo>(
              pCmdList[0].ConvertToInData<NetData.FamInfo[]>("info"));
            pFriendList = new List<NetData.Friend>(
              pCmdList[1].ConvertToInData<NetData.Friend[]>("fam_user_list"));

            // pCmdList[2] is present only when the list key was added above, so it is read only
            // under the same condition.
            if (pReqTodayInfo)
            {
              pWeekUserInfo = new List<NetData.FamWeekUserInfo>(
                pCmdList[2].ConvertToInData<NetData.FamWeekUserInfo[]>("list"));
            }
          }

          // Only the member list gets this extra check; pInfo and pWeekUserInfo are passed on as
          // they were built.
          if (pFriendList == null)
            pFriendList = new List<NetData.Friend>();

          pCallback(pErCode, pInfo, pFriendList, pWeekUserInfo);
        });
    }

    /// <summary>
    /// pAttend is null unless the request succeeded, so callbacks must check it before use.
    /// </summary>
    public delegate void OnResultFam_Attend(
      ErrorCode pErCode, NetData.FamAttend pAttend);

    public void RequestFam_Attend(OnResultFam_Attend pCallback)
    {
      var pRecvFormat = new NetMsg.NetMsgReq.NetMsgReqBlock(
        "attend", typeof(NetData.FamAttend));
      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock(
        "fam_attend", null);

      NetClient.Instance.Request(
        pSendFormat,
        pRecvFormat,
        delegate (
              ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
        {
          NetData.FamAttend pAttend = null;
          if (pErCode == ErrorCode.ERROR_CODE_SUCCESS)
          {
            // The whole first block is converted with Convert instead of reading a named field
            // with ConvertToInData, as in the other single-object results here.
            pAttend = pCmdList[0].Convert<NetData.FamAttend>();
          }

          pCallback(pErCode, pAttend);
        });
    }

    public delegate void OnResultFamAttendStatus(
      ErrorCode pErCode, NetData.FamAttendStatus pAttendStatus);

    /// <summary>
    /// Follows the same pattern as RequestFam_Attend but sends fam_attend_status and expects a
    /// FamAttendStatus under the same attend key.
    /// </summary>
    public void RequestFam_AttendStatus(OnResultFamAttendStatus pCallback)
    {
      var pRecvFormat = new NetMsg.NetMsgReq.NetMsgReqBlock(
        "attend", typeof(NetData.FamAttendStatus));
      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock(
        "fam_attend_status", null);

      NetClient.Instance.Request(
        pSendFormat,
        pRecvFormat,
        delegate (
              ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
        {
          // null on any non-success code.
          NetData.FamAttendStatus pStatus = null;

          if (pErCode == ErrorCode.ERROR_CODE_SUCCESS)
          {
            pStatus = pCmdList[0].Convert<NetData.FamAttendStatus>();
          }

          pCallback(pErCode, pStatus);
        });
    }

    /// <summary>
    /// Reuses OnResultFam_Member; the member list comes from not_att_list and the third argument is
    /// always a new empty week list.
    /// </summary>
    public void RequestFam_Member_Not_Att(OnResultFam_Member pCallback)
    {
      var pRecvBlock = new NetMsg.NetMsgReq.NetMsgReqBlock(
        "not_att_list", typeof(NetData.Friend[]));
      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock(
        "fam_not_att_list", null);

      NetClient.Instance.Request(
        pSendFormat,
        pRecvBlock,
        delegate (
              ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
        {
          List<NetData.Friend> pInfo = new List<NetData.Friend>();
          if (pErCode == ErrorCode.ERROR_CODE_SUCCESS)
          {
            pInfo = new List<NetData.Friend>(
              pCmdList[0].ConvertToInData<NetData.Friend[]>("not_att_list"));
          }

          if (pInfo == null)
            pInfo = new List<NetData.Friend>();

          pCallback(pErCode, pInfo, new List<NetData.FamWeekUserInfo>());
        });
    }

    public delegate void OnResultFamHistory(
      ErrorCode pErCode, List<NetData.FamHistory> pHistory);

    /// <summary>
    /// Requests fam_history with no payload and returns the history entries, which form an empty
    /// list when the code is not success.
    /// </summary>
    public void RequestFam_History(OnResultFamHistory pCallback)
    {
      var pRecvBlock = new NetMsg.NetMsgReq.NetMsgReqBlock(
        "history", typeof(NetData.FamHistory[]));

      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock("fam_history", null);

      NetClient.Instance.Request(
        pSendFormat,
        pRecvBlock,
        delegate (
              ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
        {
          List<NetData.FamHistory> famHistoryList = new List<NetData.FamHistory>();
          if (pErCode == ErrorCode.ERROR_CODE_SUCCESS)
          {
            famHistoryList = new List<NetData.FamHistory>(
              pCmdList[0].ConvertToInData<NetData.FamHistory[]>("history"));
          }

          if (famHistoryList == null)
            famHistoryList = new List<NetData.FamHistory>();

          pCallback(pErCode, famHistoryList);
        });
    }

    #endregion

    #region Fam Mission

    /// <summary>
    /// Three keys are registered but only index 1, player, is applied; the caller receives nothing
    /// beyond the error code.
    /// </summary>
    public void RequestFam_MissionProcCommit(int pMissionId, OnCompleteResult pCallback)
    {
      var pRecvBlock = new NetMsg.NetMsgReq.NetMsgReqBlock();
      pRecvBlock.Add("effect_info");
      pRecvBlock.Add("player");
      pRecvBlock.Add("first_get_list");

      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock(
        "fam_mission_proc_commit", new { mission_id = pMissionId });

      NetClient.Instance.Request(pSendFormat, pRecvBlock, delegate (ErrorCode pErrCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
      {
        if (pErrCode == ErrorCode.ERROR_CODE_SUCCESS)
        {
          // Index 1 is player, the second key added above; player is read from its own insertion
          // position in each request here.
          ApplyReciveResultByGetCMD(pCmdList[1]);
        }

        pCallback(pErrCode);
      });
    }

    /// <summary>
    /// The obtained objects list is empty on failure.
    /// </summary>
    public delegate void OnResultObtain(
    ErrorCode pErCode, List<NetData.ObtainObj> pObtainObj);

    /// <summary>
    /// obtain_list sits at index 0 and player at index 1, matching the order of the constructor and
    /// the Add calls.
    /// </summary>
    public void RequestFam_MissionObtain(int pMissionId, OnResultObtain pCallback)
    {
      var pRecvBlock = new NetMsg.NetMsgReq.NetMsgReqBlock(
        "obtain_list", typeof(NetData.ObtainObj[]));
      pRecvBlock.Add("player");
      pRecvBlock.Add("first_get_list");

      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock(
        "fam_mission_obtain", new { mission_id = pMissionId });

      NetClient.Instance.Request(pSendFormat, pRecvBlock, delegate (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
      {
        List<NetData.ObtainObj> pObjs = new List<NetData.ObtainObj>();
        if (pErCode == ErrorCode.ERROR_CODE_SUCCESS)
        {
          pObjs = new List<NetData.ObtainObj>(pCmdList[0].ConvertToInData<NetData.ObtainObj[]>("obtain_list"));
          // The player block is applied before pCallback runs, so any changes
          // ApplyReciveResultByGetCMD makes are already in place when the callback sees pObjs.
          ApplyReciveResultByGetCMD(pCmdList[1]);
        }

        if (pObjs == null)
          pObjs = new List<NetData.ObtainObj>();

        pCallback(pErCode, pObjs);
      });
    }


    #endregion


    #region Fam Game


    public delegate void OnResultFamQuerySupply(
      ErrorCode pErCode, List<NetData.FamSupply> pList);

    /// <summary>
    /// Requests famLvlExpList as a FamSupply array; RequestFamBattleReady reads the same key and
    /// type, but at index 1.
    /// </summary>
    public void RequestFam_QuerySupply(OnResultFamQuerySupply pCallback)
    {
      var pRecvFormat = new NetMsg.NetMsgReq.NetMsgReqBlock(
        "famLvlExpList", typeof(NetData.FamSupply[]));

      
      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock(
        "fam_supply_list", null);
      
      NetClient.Instance.Request(
        pSendFormat,
        pRecvFormat,
        delegate (
              ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
        {
          List<NetData.FamSupply> pInfo = new List<NetData.FamSupply>();

          
          if (pErCode == ErrorCode.ERROR_CODE_SUCCESS)
          {
            pInfo = new List<NetData.FamSupply>(
              pCmdList[0].ConvertToInData<NetData.FamSupply[]>("famLvlExpList"));
          }
          
          if (pInfo == null)
            pInfo = new List<NetData.FamSupply>();

          pCallback(pErCode, pInfo);
        });
    }


    /// <summary>
    /// pObtainFC is 0 unless the request succeeded.
    /// </summary>
    public delegate void OnResultFamSupply(
      ErrorCode pErCode, int pObtainFC);

    /// <summary>
    /// obtain_fc at index 0 is read as an int, and player at index 1 is applied; the value is
    /// passed to the callback only after the player block is handled.
    /// </summary>
    public void RequestFamSupply(OnResultFamSupply pCallback)
    {      
      var pRecvBlock = new NetMsg.NetMsgReq.NetMsgReqBlock();
      pRecvBlock.Add("obtain_fc");

      pRecvBlock.Add("player");
      pRecvBlock.Add("first_get_list");

      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock(
        "fam_supply", null);

      NetClient.Instance.Request(pSendFormat, pRecvBlock, delegate (ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
      {
        int pCnt = 0;

        if (pErCode == ErrorCode.ERROR_CODE_SUCCESS)
        {
          pCnt = pCmdList[0].ConvertToInData<int>("obtain_fc");
          ApplyReciveResultByGetCMD(pCmdList[1]);
        }

        pCallback(pErCode, pCnt);
      });
    }

    public delegate void OnResultFamCampStatus(
      ErrorCode pErCode, NetData.FamCamp pCampStatus);

    /// <summary>
    /// Returns the FamCamp converted from the fam_camp block, or null when the request did not
    /// succeed.
    /// </summary>
    public void RequestFamCampStatus(OnResultFamCampStatus pCallback)
    {
      var pRecvFormat = new NetMsg.NetMsgReq.NetMsgReqBlock(
        "fam_camp", typeof(NetData.FamCamp));

      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock(
        "fam_camp_status", null);
      
      NetClient.Instance.Request(
        pSendFormat,
        pRecvFormat,
        delegate (
              ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
        {
          NetData.FamCamp pCampStatus = null;
          if (pErCode == ErrorCode.ERROR_CODE_SUCCESS)
          {
            pCampStatus = pCmdList[0].Convert<NetData.FamCamp>();
          }

          pCallback(pErCode, pCampStatus);
        });
    }

    public delegate void OnResultFamBattleReady(
      ErrorCode pErCode, int pFBattleSeq, List<NetData.FamSupply> pRemainAttList);

    /// <summary>
    /// fbattle_seq at index 0 is read as an int and famLvlExpList at index 1 as a FamSupply array.
    /// </summary>
    public void RequestFamBattleReady(OnResultFamBattleReady pCallback)
    {
      var pRecvFormat = new NetMsg.NetMsgReq.NetMsgReqBlock(
        "fbattle_seq", typeof(int));
      pRecvFormat.Add("famLvlExpList", typeof(NetData.FamSupply[]));

      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock(
        "fam_battle_ready", null);

      NetClient.Instance.Request(
        pSendFormat,
        pRecvFormat,
        delegate (
              ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
        {
          // The 0 and the empty list also come back on failure, so only the error code tells a
          // real sequence of 0 apart from a failed call.
          int pBFSeq = 0;
          List<NetData.FamSupply> pRemainAtt = new List<NetData.FamSupply>();
          
          if (pErCode == ErrorCode.ERROR_CODE_SUCCESS)
          {
            pBFSeq = pCmdList[0].ConvertToInData<int>("fbattle_seq");

            pRemainAtt = new List<NetData.FamSupply>(
              pCmdList[1].ConvertToInData<NetData.FamSupply[]>("famLvlExpList"));

          }

          pCallback(pErCode, pBFSeq, pRemainAtt);
        });
    }


    public delegate void OnResultFamGameResult(
      ErrorCode pErCode, NetData.FamGameResult FamResult);

    /// <summary>
    /// GameConfiguration.Instance must already hold the finished game's score, reward items,
    /// upgrade flag and elapsed time, because they are read while the request is built, not when
    /// the response arrives.
    /// </summary>
    public void RequestFamBattleResult(OnResultFamGameResult pCallback)
    {
      var pRecvFormat = new NetMsg.NetMsgReq.NetMsgReqBlock(
        "result", typeof(NetData.FamGameResult));
      pRecvFormat.Add("player");
      pRecvFormat.Add("first_get_list");

      NetData.FamGameResultReq reqResult = new NetData.FamGameResultReq();
      reqResult.score = GameConfiguration.Instance.gameScore;
      // ToArray takes a snapshot, so later changes to rewardItemDic do not alter this request.
      reqResult.scoreItem = GameConfiguration.Instance.rewardItemDic.ToArray();
      reqResult.upgrade = GameConfiguration.Instance.myCampUpgradeCheck;
      reqResult.elapse = GameConfiguration.Instance.gameScoreTime;

      // A typed FamGameResultReq is sent here instead of the anonymous payloads used elsewhere.
      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock(
        "fam_battle_result", reqResult);

      NetClient.Instance.Request(
        pSendFormat,
        pRecvFormat,
        delegate (
              ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
        {
          NetData.FamGameResult FamResult = null;
          if (pErCode == ErrorCode.ERROR_CODE_SUCCESS)
          {
            FamResult = pCmdList[0].Convert<NetData.FamGameResult>();
            ApplyReciveResultByGetCMD(pCmdList[1]);
            
            // Runs only on success, after the player block has been applied, and receives
            // NetManager.monetary.to together with the prevTicket value stored in
            // GameConfiguration.
            GameUtil.PopRouletteTicket(NetManager.monetary.to, GameConfiguration.Instance.prevTicket);
          }

          pCallback(pErCode, FamResult);
        });
    }


    public delegate void OnResultFamBattleResetPrice(
      ErrorCode pErCode, NetData.FamBattleResetPrice pResetPrice);

    /// <summary>
    /// On failure the callback gets a default-constructed FamBattleResetPrice instead of null,
    /// unlike the other single-object requests in this file.
    /// </summary>
    public void RequestFamBattleResetPrice(OnResultFamBattleResetPrice pCallback)
    {
      var pRecvFormat = new NetMsg.NetMsgReq.NetMsgReqBlock(
        "reset_price", typeof(NetData.FamBattleResetPrice));

      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock(
        "fam_battle_reset_build_price", null);

      NetClient.Instance.Request(
        pSendFormat,
        pRecvFormat,
        delegate (
              ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
        {
          NetData.FamBattleResetPrice pResetPrice = new NetData.FamBattleResetPrice();
          if (pErCode == ErrorCode.ERROR_CODE_SUCCESS)
          {
            pResetPrice = pCmdList[0].Convert<NetData.FamBattleResetPrice>();
          }

          pCallback(pErCode, pResetPrice);
        });
    }

    /// <summary>
    /// Sends no payload; player is the only key read, and it sits at index 0 because it is the
    /// first key added.
    /// </summary>
    public void RequestFamBattleExecResetPrice(OnCompleteResult pCallback)
    {     
      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock(
        "fam_battle_reset_build", null);

      var pRecvBlock = new NetMsg.NetMsgReq.NetMsgReqBlock();
      pRecvBlock.Add("player");
      pRecvBlock.Add("first_get_list");
      
      NetClient.Instance.Request(
        pSendFormat,
        pRecvBlock,
        delegate (
              ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
        {
          if (pErCode == ErrorCode.ERROR_CODE_SUCCESS)
          {
            ApplyReciveResultByGetCMD(pCmdList[0]);
          }

          pCallback(pErCode);
        });
    }
    
    #endregion


    #region Fam Information

    public delegate void OnResultFamTodayUserInfo(
      ErrorCode pErCode, List<NetData.FamWeekUserInfo> pUserInfo);

    /// <summary>
    /// Reads the same list key and FamWeekUserInfo type as the week block in RequestFam_MemberList,
    /// but through its own fam_today_user_list command.
    /// </summary>
    public void RequestFamTodayUserInfo(
      OnResultFamTodayUserInfo pCallback)
    {
      var pRecvFormat = new NetMsg.NetMsgReq.NetMsgReqBlock(
        "list", typeof(NetData.FamWeekUserInfo[]));

      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock(
        "fam_today_user_list", null);

      NetClient.Instance.Request(
        pSendFormat,
        pRecvFormat,
        delegate (
              ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
        {
          List<NetData.FamWeekUserInfo> pInfo = new List<NetData.FamWeekUserInfo>();
          if (pErCode == ErrorCode.ERROR_CODE_SUCCESS)
          {
            pInfo = new List<NetData.FamWeekUserInfo>(
              pCmdList[0].ConvertToInData<NetData.FamWeekUserInfo[]>("list"));
          }
          // The conditional hands back an empty list in place of null.
          pCallback(pErCode, pInfo != null ? pInfo : new List<NetData.FamWeekUserInfo>());
        });
    }


    public delegate void OnResultFamBoardNotices(
      ErrorCode pErCode, List<NetData.FamBoardNotice> pNotices);


    /// <summary>
    /// Sends fam_id and reads the notice key as a FamBoardNotice array; the result is an empty list
    /// when the request is not a success.
    /// </summary>
    public void RequestFamBoardNotices(int pFamId, OnResultFamBoardNotices pCallback)
    {
      var pRecvFormat = new NetMsg.NetMsgReq.NetMsgReqBlock(
        "notice", typeof(NetData.FamBoardNotice[]));

      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock(
        "fam_board_notice", new { fam_id = pFamId });

      NetClient.Instance.Request(
        pSendFormat,
        pRecvFormat,
        delegate (
              ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
        {
          List<NetData.FamBoardNotice> pInfo = new List<NetData.FamBoardNotice>();
          if (pErCode == ErrorCode.ERROR_CODE_SUCCESS)
          {
            pInfo = new List<NetData.FamBoardNotice>(
              pCmdList[0].ConvertToInData<NetData.FamBoardNotice[]>("notice"));
          }
          pCallback(pErCode, pInfo != null ? pInfo : new List<NetData.FamBoardNotice>());
        });
    }

    public delegate void OnResultFamBoardPosts(
      ErrorCode pErCode, List<NetData.FamBoardPost> pPosts);


    /// <summary>
    /// Same pattern as RequestFamBoardNotices, but on fam_board_posts with the board key.
    /// </summary>
    public void RequestFamBoardPosts(int pFamId, OnResultFamBoardPosts pCallback)
    {
      var pRecvFormat = new NetMsg.NetMsgReq.NetMsgReqBlock(
        "board", typeof(NetData.FamBoardPost[]));

      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock(
        "fam_board_posts", new { fam_id = pFamId});

      NetClient.Instance.Request(
        pSendFormat,
        pRecvFormat,
        delegate (
              ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
        {
          List<NetData.FamBoardPost> pInfo = new List<NetData.FamBoardPost>();
          if (pErCode == ErrorCode.ERROR_CODE_SUCCESS)
          {
            pInfo = new List<NetData.FamBoardPost>(
              pCmdList[0].ConvertToInData<NetData.FamBoardPost[]>("board"));
          }
          pCallback(pErCode, pInfo != null ? pInfo : new List<NetData.FamBoardPost>());
        });
    }


    public delegate void OnResultFamEffectInfo(
      ErrorCode pErrCode, NetData.FamEffectInfo pEffectInfo, List<NetData.FamMission> pMissions);      


    /// <summary>
    /// effect_info at index 0 is converted with Convert and mission at index 1 with
    /// ConvertToInData; on failure the callback gets a fresh FamEffectInfo and an empty mission
    /// list.
    /// </summary>
    public void RequestFamEffectInfo(OnResultFamEffectInfo pCallback)
    {
      var pRecvBlock = new NetMsg.NetMsgReq.NetMsgReqBlock();
      pRecvBlock.Add("effect_info", typeof(NetData.FamEffectInfo));
      pRecvBlock.Add("mission", typeof(NetData.FamMission[]));

      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock("fam_mission_list", null);

      NetClient.Instance.Request(pSendFormat, pRecvBlock, delegate (ErrorCode pErrCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
      {
        NetData.FamEffectInfo pEffectInfo = new NetData.FamEffectInfo();
        List<NetData.FamMission> pMissions = new List<NetData.FamMission>();
        if (pErrCode == ErrorCode.ERROR_CODE_SUCCESS)
        {
          pEffectInfo = pCmdList[0].Convert<NetData.FamEffectInfo>();
          pMissions = new List<NetData.FamMission>(pCmdList[1].ConvertToInData<NetData.FamMission[]>("mission"));
        }

        pCallback(pErrCode, pEffectInfo, pMissions);
      });
    }


    public delegate void OnResultFamDonateRank(
      ErrorCode pErrCode, NetData.FamDonateRanker pDonateRank);

    /// <summary>
    /// Reads the fiscal block as a single FamDonateRanker, which is null when the request did not
    /// succeed.
    /// </summary>
    public void RequestFamDonateRankers(OnResultFamDonateRank pCallback)
    {
      var pRecvBlock = new NetMsg.NetMsgReq.NetMsgReqBlock(
        "fiscal", typeof(NetData.FamDonateRanker));

      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock(
        "get_fam_donate_rank", null);

      NetClient.Instance.Request(
        pSendFormat,
        pRecvBlock,
        delegate (
              ErrorCode pErrCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
        {
          NetData.FamDonateRanker pDonateRank = null;
          if (pErrCode == ErrorCode.ERROR_CODE_SUCCESS)
          {
            pDonateRank = pCmdList[0].Convert<NetData.FamDonateRanker>();
          }

          pCallback(pErrCode, pDonateRank);
        });
    }

    public delegate void OnResultFamEventStore(
      ErrorCode pErrCode, List<NetData.FamEventStoreProduct> pEventStoreProducts);

    public void RequestFamEventStoreProductsInfo(OnResultFamEventStore pCallback)
    {
      var pRecvBlock = new NetMsg.NetMsgReq.NetMsgReqBlock(
        "fam_event_store", typeof(NetData.FamEventStoreProduct[]));

      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock(
       "fam_event_store", null);
            
      NetClient.Instance.Request(
        pSendFormat,
        pRecvBlock,
        delegate (
              ErrorCode pErrCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
        {
          // pStore starts as null, and the conditional in the callback call replaces that with an
          // empty list, so the non-success path never passes null.
          List<NetData.FamEventStoreProduct> pStore = null;
          if (pErrCode == ErrorCode.ERROR_CODE_SUCCESS)
          {
            pStore = new List<NetData.FamEventStoreProduct>(
              pCmdList[0].ConvertToInData<NetData.FamEventStoreProduct[]>("fam_event_store"));
          
          }

          pCallback(pErrCode, pStore != null ? pStore : new List<NetData.FamEventStoreProduct>());
        });      
    }
    #endregion

    
    #region GlobalRank

    // Global* 랭크시스템
    public delegate void OnResultBoardHistory(
      ErrorCode pErCode, List<NetData.GlobalBoardObj> pHistoryList);

    /// <summary>
    /// pType goes out as the type field, and the returned history entries become a GlobalBoardObj
    /// list.
    /// </summary>
    public void RequestListGlobalHighestRewardData(
      string pType, OnResultBoardHistory pCallback)
    {
      var pSendFormat = new NetMsg.NetMsgSend.NetMsgSendBlock(
  "board_global_score_history", new { type = pType });
      var pRecvFormat = new NetMsg.NetMsgReq.NetMsgReqBlock(
        "history", typeof(NetData.GlobalBoardObj[]));

      NetClient.Instance.Request(
        pSendFormat,
        pRecvFormat,
        delegate (
              ErrorCode pErCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
        {
          // Empty by default, so a failed request passes an empty history list.
          List<NetData.GlobalBoardObj> pHistoryList = 
            new List<NetData.GlobalBoardObj>();
          if (pErCode == ErrorCode.ERROR_CODE_SUCCESS)
          {
            pHistoryList = new List<NetData.GlobalBoardObj>(
              pCmdList[0].ConvertToInData<NetData.GlobalBoardObj[]>("history"));
          }

          pCallback(pErCode, pHistoryList);
        });
    }

    public delegate void OnResultBoardRegister(
      ErrorCode pErCode, NetData.BoardResultObj pResultObj);

    #endregion
  }
}
