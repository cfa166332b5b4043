// Part of the request path of NetManager that no kept file held: the send coroutine that
// SendAndRecieve (NetManager.Receive.cs) starts, ported from TCPSendCo in NetManager.NetworkIO.cs
// (a file left out of the build), and the step that applies a checked reply before the caller's callback runs.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameLib
{
    public partial class NetManager : SingletonWithMono<NetManager>
    {
        /// <summary>
        /// Frames SendAndRecieve waits on a retried send: about TIMEOUT_LIMIT seconds at 60 fps
        /// (5 s gives 300, the figure its comment gives).
        /// </summary>
        static int networkTryOut { get { return (int)(BuildConfiguration.TIMEOUT_LIMIT * 60); } }

        /// <summary> Cached block-info handler of AccountBlockInfo (NetManager.Account.cs). </summary>
        static OnInvalidCheckCompleteList cne;

        /// <summary>
        /// One request over NetTCPClient: encodes the message, waits up to TIMEOUT_LIMIT seconds for
        /// the answer and reports it once. The code is 0 with the answer's text, or -99992 on timeout;
        /// -99999 when no game server is known.
        /// </summary>
        static IEnumerator Send(NetMsg.NetMsgReq pNetReqMsg, delegete_callback pCallback, bool isRetry = false)
        {
            // 재시도 아니면...
            if (isRetry == false)
            {
                // 만일 uid_payload가 0이면.
                if (NetMsg.NetMsgReq.lastPayload == 0)
                {
                    // Seeds the counter from the current millisecond (0–999) when it is 0.
                    NetMsg.NetMsgReq.lastPayload = System.DateTime.Now.Millisecond;
                }
                pNetReqMsg.payload = ++NetMsg.NetMsgReq.lastPayload;
            }

            if (DynamicEnvironment.RemotServer == null ||
                DynamicEnvironment.NowGameServer == null ||
                string.IsNullOrEmpty(DynamicEnvironment.NowGameServer.host) ||
                DynamicEnvironment.NowGameServer.PortCharacterServer() <= 0)
            {
                NetResult errorResult = new NetResult();
                errorResult.resultCode = (int)ErrorCode.ERROR_NET_SOCKET_UNKNOWN;
                if (pCallback != null) pCallback(errorResult);
                yield break;
            }

            string sendPackData = NJson.Encode(pNetReqMsg);

            // The socket thread writes the answer; data is stored before the code, which is what
            // this coroutine polls.
            NetResult result = new NetResult();
            NetTCPClient.Send(sendPackData, pData =>
            {
                if (pData == null)
                {
                    result.resultCode = (int)ErrorCode.ERROR_NET_SOCKET_UNKNOWN;
                }
                else
                {
                    result.data = pData;
                    result.resultCode = 0;
                }
            });

            // A failed send (-99999) keeps the loop running too, so it ends through the timeout.
            float elapsedTime = 0f;
            while (result.resultCode <= -99991)
            {
                elapsedTime += Time.deltaTime;
                if (elapsedTime > BuildConfiguration.TIMEOUT_LIMIT)
                {
                    result.resultCode = (int)ErrorCode.ERROR_NET_SOCKET_TIMEOUT;
                    result.data = string.Empty;
                    yield return WaitSecond.Get(1f);

                    pCallback(result);
                    yield break;
                }

                yield return null;
            }

            pCallback(result);
        }

        /// <summary>
        /// Checks a reply, stores the state of every block that passed (ApplyReciveResultByGetCMD)
        /// and then hands the code and blocks to the caller. A transport failure (below -99990)
        /// reaches the caller as its code with no blocks.
        /// </summary>
        static void ApplyReciveState(NetResult pResult, OnInvalidCheckCompleteList pCallback)
        {
            List<NetMsg.NetMsgRes.NetMsgResBlock> cmdList = new List<NetMsg.NetMsgRes.NetMsgResBlock>();
            int errorCode = pResult.resultCode < -99990 ? pResult.resultCode : CheckValidMsgBlock(out cmdList, pResult);

            for (int i = 0; i < cmdList.Count; i++)
            {
                if (NetException(cmdList[i].err_cd))
                    ApplyReciveResultByGetCMD(cmdList[i]);
            }

            if (pCallback != null)
                pCallback((ErrorCode)errorCode, cmdList);
        }

        /// <summary>
        /// One checked reply as the "config" callbacks of NetManager_CoupleMission, _EventStory,
        /// _Competition and _GmTournament read it.
        /// </summary>
        public class TcpResult
        {
            public ErrorCode errorCode;
            public List<NetMsg.NetMsgRes.NetMsgResBlock> cmdList;

            /// <summary>
            /// The answers to the request's own command, which those callers queue first: every
            /// passed block with the first block's cmd, converted to T.
            /// </summary>
            public List<T> GetResultList<T>()
            {
                List<T> list = new List<T>();
                for (int i = 0; i < cmdList.Count; i++)
                {
                    if (cmdList[i].cmd == cmdList[0].cmd && NetException(cmdList[i].err_cd))
                        list.Add(cmdList[i].Convert<T>());
                }
                return list;
            }
        }

        private static void BeginNCustomApply(NetMsg.NetMsgReq msgSet, System.Action<TcpResult> pCallback)
        {
            DoRequestBegin(msgSet, delegate (ErrorCode pErrorCode, List<NetMsg.NetMsgRes.NetMsgResBlock> pCmdList)
            {
                if (pCallback != null)
                    pCallback(new TcpResult { errorCode = pErrorCode, cmdList = pCmdList });
            });
        }
    }
}
