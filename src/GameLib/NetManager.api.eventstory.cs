/*
 * Fetches event-story data from the server: the current user's story record and a list of
 * recommended friends. Each method wraps one sub-request from a helper in a NetMsgReq. If that
 * helper returns null, it reports InvaliedParam straight away; otherwise it sends the request and
 * reads only the first response block. Both callbacks are optional.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using static GameLib.NetData;
using static GameLib.NetMsg.NetMsgReq;
using static UISceneController;

namespace GameLib
{
    public partial class NetManager
    {
        /// <summary>
        /// 이벤트 스토리 기록
        /// </summary>
        public void RequestAPI_EventStoryRecord(OnResultEventStoryRecord pCallback)
        {
            NetMsgReq pReq = new NetMsgReq();
            // The record is requested for the current user's uid, so user must be set before this
            // is called.
            NetMsgReq pReq_event_story_record = cur_event_story_record(user.uid);

            if (pReq == null
                || pReq_event_story_record == null)
            {
                if (pCallback != null)
                {
                    // A failure still hands the callback an empty record, never null.
                    pCallback(ErrorCode.InvaliedParam, new EventStoryRecord());
                }

                return;
            }
            pReq.Add(pReq_event_story_record);

            Send(pReq, delegate (ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList) {

                EventStoryRecord pRecord = new EventStoryRecord();

                if (pErrCode == ErrorCode.Success)
                {
                    // The whole first block is converted into the record, not a single named
                    // field.
                    pRecord = pCmdList[0].Convert<EventStoryRecord>();
                }
                // An empty record replaces a null from Convert, so callers always get a non-null
                // record.
                pRecord = pRecord != null ? pRecord : new EventStoryRecord();

                if (pCallback != null)
                {
                    pCallback(pErrCode, pRecord);
                }
            });
        }

        /// <summary>
        /// 이벤트 스토리 추천 목록
        /// </summary>
        public void RequestAPI_EventStoryRecommandList(OnResultEventStoryRecommandList pCallback)
        {
            NetMsgReq pReq = new NetMsgReq();
            NetMsgReq pReq_event_story_record_list = event_story_recomment_list_get();

            if (pReq == null
                || pReq_event_story_record_list == null)
            {
                if (pCallback != null)
                {
                    // Unlike the record request, failure here passes null instead of an empty
                    // object.
                    pCallback(ErrorCode.InvaliedParam, null);
                }

                return;
            }
            pReq.Add(pReq_event_story_record_list);

            Send(pReq, delegate (ErrorCode pErrCode, List<NetMsgRes.NetMsgResBlock> pCmdList) {

                // Stays null when the request fails, as on the early failure path.
                List<EstoryFriend> pList = null;

                if (pErrCode == ErrorCode.Success)
                {
                    // Only the friend_list field of the first block is read.
                    pList = pCmdList[0].ConvertToInData<List<EstoryFriend>>("friend_list");
                }

                if (pCallback != null)
                {
                    pCallback(pErrCode, pList);
                }
            });
        }
    }
}
