using UnityEngine;
using System;
using System.Collections;
using BestHTTP;
using BestHTTP.JSON;
using BestHTTP.Cookies;
using NetMsg.Request;
using NetMsg.Respond;

namespace GameLib
{
  public partial class NetManager : SingletonWithMono<NetManager>
  {
    public static void ReqPurchaseCoupleSpecialRing( string pRingID , OnCompleteResult pCallback )
    {
      NetMsg.Request.Msg msg = GetMsgHolder();
      msg.cmd_list.Add( new NetMsg.Request.ReqStructCoupleMission.ReqPurchaseCoupleSpecialRing(pRingID) );
      // Monetary refresh is queued after the purchase in the same batch so the reply carries the
      // balances after the ring price is taken.
      msg.cmd_list.Add( new NetMsg.Request.ReqStructUser.Monetary( true, true, true, true, true ) );

      BeginNCustomApply( msg , delegate(NetMsg.Respond.RespondMsg pResultMsg, bool pIsInvalidCheck)
      {
        if( pCallback != null )
        {
          pCallback();
        }
      });        
    }
    
    public static void ReqCoupleBreakNotice( OnResultCoupleBreakNotice pCallback )
    {
      NetMsg.Request.Msg msg = null;
      msg = GetMsgHolder();
      msg.cmd_list.Add( new NetMsg.Request.NoParam.Command(CMD.get_couple_break_notice));

      BeginNCustomApply( msg , delegate(NetMsg.Respond.RespondMsg pRMsg, bool pIsInvalidCheck)
        {
          // True when the connected user in the reply is not the local player, i.e. the notice
          // concerns the partner; the local number is parsed with Convert.ToInt64, so a
          // non-numeric value throws here.
          pCallback( pRMsg.msg.user_list.connect_user.seq != System.Convert.ToInt64(global::Local.GetLocalUserNumber()) , pRMsg.msg.user_list.connect_user);
        });
    }
    
    public static void ReqGetCoupleBankBookHistory( string pOrderGender , string pOrderDate, int pPage, OnResultGetCoupleBankBookHistory pCallback )
    {
      NetMsg.Request.Msg msg = null;
      msg = GetMsgHolder();
      msg.cmd_list.Add( new NetMsg.Request.ReqStructCoupleMission.ReqGetCoupleBankBookHistory( pOrderGender , pOrderDate , pPage ));

      BeginNCustomApply( msg , delegate(NetMsg.Respond.RespondMsg pRMsg, bool pIsInvalidCheck)
        {
          // The callback is invoked without a null check, unlike the tournament requests.
          pCallback( pRMsg.msg.list_gift_backbook );
        });
    }



    // UserTournament ===================================================================

    // 유저대회 리스트
    public static void ReqUserTournamentList( OnResultUserTournamentList pCallback )
    {
      NetMsg.Request.Msg msg = GetMsgHolder();
      msg.cmd_list.Add( new NetMsg.Request.NoParam.Command(CMD.get_utourn_list.ToString()) );

      BeginNCustomApply( msg , delegate(NetMsg.Respond.RespondMsg pResultMsg, bool pIsInvalidCheck)
      {
        if( pCallback != null )
        {
          pCallback( pResultMsg.msg.user_tournament );
        }
      });
    }

    // 유저대회 생성
    public static void ReqCreateUserTournament( string pUtournName , int pMode , string pTeam , string pApplyGrade , string pPassword , string pRewardNo , string pMonetary , int pPrice , OnResultCreateUserTournament pCallback )
    {
      NetMsg.Request.Msg msg = GetMsgHolder();
      msg.cmd_list.Add( new NetMsg.Request.ReqStructUserTournament.Create( pUtournName , pMode , pTeam , pApplyGrade , pPassword , pRewardNo , pMonetary , pPrice ) );
      msg.cmd_list.Add( new NetMsg.Request.ReqStructUser.Monetary( true, true, true, true, true) );

      BeginNCustomApply( msg , delegate(NetMsg.Respond.RespondMsg pResultMsg, bool pIsInvalidCheck)
      {
        if( pCallback != null )
        {
          // The reply carries the tournament, the updated connected user and any refund list from
          // the monetary refresh queued with the create command.
          pCallback( pResultMsg.msg.user_tournament , pResultMsg.msg.user_list.connect_user , pResultMsg.msg.user_list.refund_list );
        }
      });
    }

    public static void ReqUserTournamentForceStart( int pUtournId , OnResultTournamentEnter pCallback )
    {
      NetMsg.Request.Msg msg = GetMsgHolder();
      msg.cmd_list.Add( new NetMsg.Request.ReqStructUserTournament.ReqUserTournamentForceStart(pUtournId) );
      // Order matters: force start runs first, then enter with an empty password, then rank page
      // 1, so the seat and rank lists in one reply reflect the started tournament.
      msg.cmd_list.Add( new NetMsg.Request.ReqStructUserTournament.ReqUserTournamentEnter(pUtournId,String.Empty) );
      msg.cmd_list.Add( new NetMsg.Request.ReqStructUserTournament.ReqUserTournamentRankList(pUtournId,1) );

      BeginNCustomApply( msg , delegate(NetMsg.Respond.RespondMsg pResultMsg, bool pIsInvalidCheck)
      {
        if( pCallback != null )
        {
          pCallback( pResultMsg.msg.ut_seat_list , pResultMsg.msg.user_tournament , pResultMsg.msg.ut_rank_list );
        }
      });
    }

    public static void ReqInqueryUserTournamentRecommendList( int pUtournId , int pTab , OnResultPlayerList pCallback )
    {
      NetMsg.Request.Msg msg = GetMsgHolder();
      msg.cmd_list.Add( new NetMsg.Request.ReqStructUserTournament.ReqUserTournamentRecommendList(pUtournId,pTab) );

      BeginNCustomApply( msg , delegate(NetMsg.Respond.RespondMsg pResultMsg, bool pIsInvalidCheck)
      {
        if( pCallback != null )
        {
          // Recommended invitees come back in the active user list for the given tab.
          pCallback( pResultMsg.msg.user_list.active_list );
        }
      });
    }

    // 유저대회 멤버초대
    public static void ReqUserTournamentInvite( Int64 pUserSeq , int pUtournId , OnCompleteResult pCallback )
    {
      NetMsg.Request.Msg msg = GetMsgHolder();
      msg.cmd_list.Add( new NetMsg.Request.ReqStructUserTournament.ReqUserTournamentInvite(pUserSeq,pUtournId) );
      // Uses the plain path, so the callback gets no reply data, only notice of completion.
      BeginNResultApply( msg , pCallback );
    }

    // 유저대회 퇴장
    public static void ReqUserTournamentLeave( int pUtournId , OnCompleteResult pCallback )
    {
      NetMsg.Request.Msg msg = GetMsgHolder();
      msg.cmd_list.Add( new NetMsg.Request.ReqStructUserTournament.ReqUserTournamentLeave(pUtournId) );
      BeginNResultApply( msg , pCallback );
    }


    // WORLD GAME ===================================================================
    public static void ReqWorldGameEnter( OnCompleteResult pCallback )
    {
      // World game enter is sent without the session token.
      NetMsg.Request.Msg msg = GetMsgHolder(false);
      msg.cmd_list.Add( new NetMsg.Request.ReqStructWorldGame.ReqWorldGameEnter() );

      BeginNCustomApply( msg , delegate(NetMsg.Respond.RespondMsg pResultMsg, bool pIsInvalidCheck)
      {
        if( pCallback != null )
        {
          pCallback();
        }
      });
    }

    /// <summary>
    /// Builds a new batch for each request; callers append commands to cmd_list, which are sent
    /// together in one round trip.
    /// </summary>
    private static NetMsg.Request.Msg GetMsgHolder( bool pIncludeToken = true )
    {
      
      NetMsg.Request.Msg msgHolder = new NetMsg.Request.Msg();
      // The token is read when the holder is built, so a token changed later is not picked up by
      // this message.
      if( pIncludeToken == true )
        msgHolder.token = user.GetToken();

      return msgHolder;
    }

    private static CMD ConvertStringToEnum( string command )
    {
      // Parse is case-sensitive and throws ArgumentException for names not in CMD.
      CMD enum_cmd = (CMD)Enum.Parse(typeof(CMD), command);

      CMD[] enum_list = Enum.GetValues(typeof(CMD)) as CMD[];
      for( int i=0 ;i < enum_list.Length; ++i )
      {
        if( enum_cmd == enum_list[i] )
          return enum_list[i];
      }

      // Only reached if the parsed value matched no member; Enum.Parse throws on an unknown name,
      // so a bad string fails before this point.
      return CMD.get_user_account;
    }

    // 결과를 받는것이 100% 확신할 때
    private static  void BeginNResultApply( NetMsg.NetMsgReq msgSet , OnCompleteResult pCallback )
    {
      DoRequestBegin( msgSet , delegate(NetMsg.Respond.RespondMsg pRMsg, bool pIsInvalidCheck)
      {
        if( pCallback != null )
        {
          pCallback();
        }
      } );
    }

    private static void BeginNResultApplyOnBackground( NetMsg.NetMsgReq msgSet , OnCompleteResult pCallback )
    {
      DoRequestNoMsgBegin( msgSet , delegate(NetMsg.Respond.RespondMsg pRMsg, bool pIsInvalidCheck)
      {
        if( pCallback != null )
        {
          pCallback();
        }
      } );
    }

    private static IEnumerator BeginNResultApplyEnumerator( NetMsg.NetMsgReq msgSet , OnCompleteResult pCallback )
    {
      NetMsg.Respond.RespondMsg resultMsg = null;
      // Runs inside the caller's coroutine rather than starting a new one, so the caller resumes
      // only after the reply; the reply is captured but the callback takes no arguments.
      yield return NetManager.Instance.SendAndRecieve( msgSet , false , delegate(NetMsg.Respond.RespondMsg respond)
      {
        resultMsg = respond;
      } );

      if( pCallback != null )
      {
        pCallback();
      }
    }

    /// <summary>
    /// The custom path hands the raw reply and invalid-check flag to the callback so each request
    /// can pick its own fields.
    /// </summary>
    private static void BeginNCustomApply( NetMsg.NetMsgReq msgSet , OnInvalidCheckCompleteList pCallback )
    {
      DoRequestBegin( msgSet , pCallback );
    }

    // callback은 항상 호출됨. 
    private static void DoRequestBegin( NetMsg.NetMsgReq msgSet , OnInvalidCheckCompleteList pCallback, bool isSlefRetry=false )
    {
      // Processing order is fixed: the caller's callback runs through ApplyReciveState first, then
      // result handling without dialogs, then notices.
      NetManager.Instance.StartCoroutine( NetManager.Instance.SendAndRecieve( msgSet , isSlefRetry , delegate(NetMsg.Respond.RespondMsg pRMsg)
      {
        ApplyReciveState(pRMsg , pCallback );
        ApplyResultNonDialog( pRMsg );
        ApplyNotice( pRMsg );
      } ) );
    }

    private static void DoRequestNoMsgBegin( NetMsg.NetMsgReq msgSet , OnInvalidCheckCompleteList pCallback , bool isSlefRetry = false )
    {
      // Same as DoRequestBegin but uses the no-message state handler and skips notice handling.
      NetManager.Instance.StartCoroutine( NetManager.Instance.SendAndRecieve( msgSet , isSlefRetry , delegate(NetMsg.Respond.RespondMsg pRMsg)
      {
        ApplyReciveStateNoMsg(pRMsg , pCallback );
        ApplyResultNonDialog( pRMsg );
      } ) );
    }

    public static void ApplyReciveStoreCMD( NetMsg.NetMsgRes.NetMsgResBlock block )
    {
      ApplyReciveResultByGetCMD( block );
    }
  }
}
