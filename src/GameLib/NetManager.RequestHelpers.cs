/*
 * Builds and sends server requests for couple, user-tournament and world-game features, and holds
 * the shared send path they all use. Each public Req method gets a message from GetMsgHolder,
 * queues one or more commands in cmd_list, and hands it to BeginNCustomApply or BeginNResultApply.
 * Callbacks read reply blocks by the position at which their command was queued. Every path except
 * the enumerator starts SendAndRecieve as a coroutine on the singleton instance. On transport
 * failure it resends, counting with the static autoRetryCount, and it passes answers through
 * ApplyReciveState before the caller's delegate runs.
 */
using UnityEngine;
using System;
using System.Collections;
using static GameLib.NetMsg.Request;

namespace GameLib
{
  public partial class NetManager : SingletonWithMono<NetManager>
  {
    public static void ReqPurchaseCoupleSpecialRing( string pRingID , OnCompleteResult pCallback )
    {
      // The purchase is sent with a monetary refresh that has all five flags on, so the same reply
      // updates the player's currencies. The callback receives only the error code, and no reply
      // block is read here.
      NetMsg.Request.Msg msg = GetMsgHolder();
      msg.cmd_list.Add( new NetMsg.Request.ReqStructCoupleMission.ReqPurchaseCoupleSpecialRing(pRingID) );
      msg.cmd_list.Add( new NetMsg.Request.ReqStructUser.Monetary( true, true, true, true, true ) );

      BeginNCustomApply( msg , delegate(ErrorCode pErrorCode, System.Collections.Generic.List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
      {
        if( pCallback != null )
        {
          pCallback(pErrorCode);
        }
      });        
    }
    
    public static void ReqCoupleBreakNotice( OnResultCoupleBreakNotice pCallback )
    {
      NetMsg.Request.Msg msg = null;
      msg = GetMsgHolder();
      msg.cmd_list.Add( new NetMsg.Request.NoParam.Command(CMD.get_couple_break_notice));

      BeginNCustomApply( msg , delegate(ErrorCode pErrorCode, System.Collections.Generic.List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
        {
          // True when the connected user in the reply ("connect_user") is not the local player,
          // i.e. the notice concerns the partner.
          NetData.Friend tConnectUser = pErrorCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<NetData.Friend>("connect_user") : null;
          // On any code other than CLEAR no block is read and the flag is false, so a failed
          // request reaches the caller the same way as a notice about the local player.
          pCallback( pErrorCode , tConnectUser != null && tConnectUser.user_seq != user.user_seq );
        });
    }
    
    public static void ReqGetCoupleBankBookHistory( string pOrderGender , string pOrderDate, int pPage, OnResultGetCoupleBankBookHistory pCallback )
    {
      NetMsg.Request.Msg msg = null;
      msg = GetMsgHolder();
      msg.cmd_list.Add( new NetMsg.Request.ReqStructCoupleMission.ReqGetCoupleBankBookHistory( pOrderGender , pOrderDate , pPage ));

      BeginNCustomApply( msg , delegate(ErrorCode pErrorCode, System.Collections.Generic.List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
        {
          // One command was queued, so block 0 holds the answer; on failure the callback gets null
          // instead of bank-book data.
          pCallback( pErrorCode , pErrorCode == ErrorCode.CLEAR ? pCmdList[0].Convert<NetData.CoupleBankBookData>() : null );
        });
    }



    // UserTournament ===================================================================

    // 유저대회 리스트
    public static void ReqUserTournamentList( OnResultUserTournamentList pCallback )
    {
      NetMsg.Request.Msg msg = GetMsgHolder();
      // This command takes no parameters and is named by the CMD member's text.
      msg.cmd_list.Add( new NetMsg.Request.NoParam.Command(CMD.get_utourn_list.ToString()) );

      BeginNCustomApply( msg , delegate(ErrorCode pErrorCode, System.Collections.Generic.List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
      {
        if( pCallback != null )
        {
          // Block 0 is converted only on CLEAR; otherwise the callback gets null.
          pCallback( pErrorCode , pErrorCode == ErrorCode.CLEAR ? pCmdList[0].Convert<NetData.UserTournamentInfo>() : null );
        }
      });
    }

    // 유저대회 생성
    public static void ReqCreateUserTournament( string pUtournName , int pMode , string pTeam , string pApplyGrade , string pPassword , string pRewardNo , string pMonetary , int pPrice , OnResultCreateUserTournament pCallback )
    {
      NetMsg.Request.Msg msg = GetMsgHolder();
      msg.cmd_list.Add( new NetMsg.Request.ReqStructUserTournament.Create( pUtournName , pMode , pTeam , pApplyGrade , pPassword , pRewardNo , pMonetary , pPrice ) );
      msg.cmd_list.Add( new NetMsg.Request.ReqStructUser.Monetary( true, true, true, true, true) );

      BeginNCustomApply( msg , delegate(ErrorCode pErrorCode, System.Collections.Generic.List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
      {
        // Messages are passed whenever any block came back, even alongside an error code, while
        // utourn_id falls back to 0 unless the code is CLEAR.
        if( pCallback != null )
        {
          // The create command's block carries the messages and the new tournament's utourn_id;
          // the monetary refresh queued with it is stored before this runs.
          pCallback( pErrorCode , pCmdList.Count > 0 ? pCmdList[0].messages : null , pErrorCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<int>("utourn_id") : 0 );
        }
      });
    }

    public static void ReqUserTournamentForceStart( int pUtournId , OnResultTournamentEnter pCallback )
    {
      NetMsg.Request.Msg msg = GetMsgHolder();
      // Three commands go in one request in this order: force start, enter with an empty second
      // argument, then rank list page 1. The callback reads blocks 1 and 2, so this order must
      // stay in step with it.
      msg.cmd_list.Add( new NetMsg.Request.ReqStructUserTournament.ReqUserTournamentForceStart(pUtournId) );
      msg.cmd_list.Add( new NetMsg.Request.ReqStructUserTournament.ReqUserTournamentEnter(pUtournId,String.Empty) );
      msg.cmd_list.Add( new NetMsg.Request.ReqStructUserTournament.ReqUserTournamentRankList(pUtournId,1) );

      BeginNCustomApply( msg , delegate(ErrorCode pErrorCode, System.Collections.Generic.List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
      {
        if( pCallback != null )
        {
          // Block 1 answers the enter, block 2 the rank page.
          bool tOK = pErrorCode == ErrorCode.CLEAR;
          pCallback( pErrorCode , tOK ? pCmdList[1].Convert<NetData.TournamentInfo>() : null , tOK ? pCmdList[2].Convert<NetData.TournamentRank>() : null );
        }
      });
    }

    public static void ReqInqueryUserTournamentRecommendList( int pUtournId , int pTab , OnResultPlayerList pCallback )
    {
      NetMsg.Request.Msg msg = GetMsgHolder();
      msg.cmd_list.Add( new NetMsg.Request.ReqStructUserTournament.ReqUserTournamentRecommendList(pUtournId,pTab) );

      BeginNCustomApply( msg , delegate(ErrorCode pErrorCode, System.Collections.Generic.List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
      {
        if( pCallback != null )
        {
          // On CLEAR the player list is read from the block's active_list field; otherwise the
          // callback gets null.
          pCallback( pErrorCode , pErrorCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<System.Collections.Generic.List<NetData.Friend>>("active_list") : null );
        }
      });
    }

    // 유저대회 멤버초대
    public static void ReqUserTournamentInvite( Int64 pUserSeq , int pUtournId , OnCompleteResult pCallback )
    {
      NetMsg.Request.Msg msg = GetMsgHolder();
      msg.cmd_list.Add( new NetMsg.Request.ReqStructUserTournament.ReqUserTournamentInvite(pUserSeq,pUtournId) );
      // BeginNResultApply drops the reply blocks, so the caller learns the outcome of the invite
      // only from the code.
      BeginNResultApply( msg , pCallback );
    }

    // 유저대회 퇴장
    public static void ReqUserTournamentLeave( int pUtournId , OnCompleteResult pCallback )
    {
      NetMsg.Request.Msg msg = GetMsgHolder();
      msg.cmd_list.Add( new NetMsg.Request.ReqStructUserTournament.ReqUserTournamentLeave(pUtournId) );
      // As with the invite, only the code reaches the caller.
      BeginNResultApply( msg , pCallback );
    }


    // WORLD GAME ===================================================================
    public static void ReqWorldGameEnter( OnCompleteResult pCallback )
    {
      // This message is built without the session token, unlike every other request here.
      NetMsg.Request.Msg msg = GetMsgHolder(false);
      msg.cmd_list.Add( new NetMsg.Request.ReqStructWorldGame.ReqWorldGameEnter() );

      BeginNCustomApply( msg , delegate(ErrorCode pErrorCode, System.Collections.Generic.List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
      {
        if( pCallback != null )
        {
          pCallback(pErrorCode);
        }
      });
    }

    private static NetMsg.Request.Msg GetMsgHolder( bool pIncludeToken = true )
    {
      
      NetMsg.Request.Msg msgHolder = new NetMsg.Request.Msg();
      // The token from the shared user object is attached by default; passing false leaves
      // msgHolder.token as Msg's constructor set it.
      if( pIncludeToken == true )
        msgHolder.token = user.GetToken();

      return msgHolder;
    }

    private static CMD ConvertStringToEnum( string command )
    {
      // Enum.Parse throws for text that is not a CMD name and also accepts numeric text. The loop
      // then returns the parsed value only if it equals a defined member.
      CMD enum_cmd = (CMD)Enum.Parse(typeof(CMD), command);

      CMD[] enum_list = Enum.GetValues(typeof(CMD)) as CMD[];
      for( int i=0 ;i < enum_list.Length; ++i )
      {
        if( enum_cmd == enum_list[i] )
          return enum_list[i];
      }

      // Reached only when numeric text parses to a value that matches no member.
      return CMD.get_user_account;
    }

    // 결과를 받는것이 100% 확신할 때
    private static  void BeginNResultApply( NetMsg.NetMsgReq msgSet , OnCompleteResult pCallback )
    {
      // Routed through DoRequestBegin, so resends, the error dialog and the CHEAT_GUARD and
      // RELOGIN_REQ handling all apply; the reply blocks are discarded.
      DoRequestBegin( msgSet , delegate(ErrorCode pErrorCode, System.Collections.Generic.List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
      {
        if( pCallback != null )
        {
          pCallback(pErrorCode);
        }
      } );
    }

    private static void BeginNResultApplyOnBackground( NetMsg.NetMsgReq msgSet , OnCompleteResult pCallback )
    {
      // Uses DoRequestNoMsgBegin, so the player sees no error dialog; only the code comes back.
      DoRequestNoMsgBegin( msgSet , delegate(ErrorCode pErrorCode, System.Collections.Generic.List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
      {
        if( pCallback != null )
        {
          pCallback(pErrorCode);
        }
      } );
    }

    /// <summary>
    /// Meant to be yielded from another coroutine. This method itself neither resends on transport
    /// failure nor checks for CHEAT_GUARD or RELOGIN_REQ before ApplyReciveState.
    /// </summary>
    private static IEnumerator BeginNResultApplyEnumerator( NetMsg.NetMsgReq msgSet , OnCompleteResult pCallback )
    {
      NetResult resultMsg = null;
      // Runs inside the caller's coroutine rather than starting a new one, so the caller resumes
      // only after the reply; the reply's state is stored and the callback gets its code.
      yield return NetManager.Instance.SendAndRecieve( msgSet , false , delegate(NetResult respond)
      {
        resultMsg = respond;
      } );

      ApplyReciveState( resultMsg , delegate(ErrorCode pErrorCode, System.Collections.Generic.List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
      {
        if( pCallback != null )
        {
          pCallback(pErrorCode);
        }
      } );
    }

    private static void BeginNCustomApply( NetMsg.NetMsgReq msgSet , OnInvalidCheckCompleteList pCallback )
    {
      // The callback is passed straight through, so the caller receives both the code and the
      // reply blocks.
      DoRequestBegin( msgSet , pCallback );
    }

    // callback은 항상 호출됨. 
    private static void DoRequestBegin( NetMsg.NetMsgReq msgSet , OnInvalidCheckCompleteList pCallback, bool isSlefRetry=false )
    {
      // Processing order is fixed: a transport failure is resent NET_ERROR_MAXRETRY times and then
      // put to the player (ShowMsgReciveError); an answer goes through ApplyReciveState, which
      // stores its state, and then to the caller's callback. CHEAT_GUARD ends the game and
      // RELOGIN_REQ resends, as in NetStoreManager.
      NetManager.Instance.StartCoroutine( NetManager.Instance.SendAndRecieve( msgSet , isSlefRetry , delegate(NetResult pRMsg)
      {
        // Codes below -99990 count as transport failures: -99991 is resent, while -99990 itself
        // goes on as an answer. autoRetryCount is a single static counter shared by every request.
        if( pRMsg.resultCode < -99990 )
        {
          // Example: with a maximum of 2, the first failure raises the count 0→1 and resends, and
          // the second raises it 1→2 and resends. The third finds 2, which is not less than 2, and
          // shows the error.
          if( autoRetryCount < BuildConfiguration.NET_ERROR_MAXRETRY )
          {
            autoRetryCount++;
            // The resend reuses the same msgSet and callback, with isSlefRetry set to true.
            DoRequestBegin( msgSet , pCallback , true );
          }
          else
            ShowMsgReciveError( msgSet , pRMsg , pCallback );
          return;
        }
        // Any answer resets the shared counter, so each later run of failures starts again from
        // zero.
        autoRetryCount = 0;
        ApplyReciveState(pRMsg , delegate(ErrorCode pErrorCode, System.Collections.Generic.List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
        {
          if( pErrorCode == ErrorCode.CHEAT_GUARD )
            ShowExitError( pErrorCode );
          else if( pErrorCode == ErrorCode.RELOGIN_REQ )
          {
            // The flag is set on the scene loader before the resend. The counter was already
            // reset, so the resend gets a full retry budget.
            UISceneController.Instance.compLoader.isServerProgress = true;
            DoRequestBegin( msgSet , pCallback , true );
          }
          else if( pCallback != null )
            pCallback( pErrorCode , pCmdList );
        } );
      } ) );
    }

    private static void DoRequestNoMsgBegin( NetMsg.NetMsgReq msgSet , OnInvalidCheckCompleteList pCallback , bool isSlefRetry = false )
    {
      // Same as DoRequestBegin but shows nothing: once the resends are used up, the caller gets the
      // transport failure's code with an empty list.
      NetManager.Instance.StartCoroutine( NetManager.Instance.SendAndRecieve( msgSet , isSlefRetry , delegate(NetResult pRMsg)
      {
        // Both conditions sit in one test, so once the budget is used up the failure falls through
        // to the counter reset and ApplyReciveState.
        if( pRMsg.resultCode < -99990 && autoRetryCount < BuildConfiguration.NET_ERROR_MAXRETRY )
        {
          autoRetryCount++;
          DoRequestNoMsgBegin( msgSet , pCallback , true );
          return;
        }
        autoRetryCount = 0;
        // CHEAT_GUARD and RELOGIN_REQ get no special handling here; the callback goes straight to
        // ApplyReciveState.
        ApplyReciveState(pRMsg , pCallback );
      } ) );
    }

    public static void ApplyReciveStoreCMD( NetMsg.NetMsgRes.NetMsgResBlock block )
    {
      // Forwards a single response block to ApplyReciveResultByGetCMD, with no send or retry.
      ApplyReciveResultByGetCMD( block );
    }
  }
}
