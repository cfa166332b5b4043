/*
 * Runs a UDP client for a Unity game that binds a local socket, keeps one asynchronous receive
 * pending, and passes datagrams from the game server's address to the main thread. The receive
 * callback runs off the main thread: it parses each datagram into a NetMessage and enqueues it
 * under messagesLock. A coroutine started on the handler drains that queue and dispatches each
 * message with Unity's SendMessage. Sending resolves the server endpoint lazily from
 * DynamicEnvironment; a SocketException flips the address family, rebuilds the socket and resends,
 * stopping once five failures occur in a row.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Net;
using System.Net.Sockets;
using System.Linq;
using System.Collections.Generic;

namespace GameLib
{
    public class NetUDPClient
    {
        /// <summary>
        /// Static, so it is shared by every instance: it picks the socket family in CreateSocket
        /// and the wildcard bind address in Init, and FixSocket toggles it.
        /// </summary>
        public static bool isIPV6 = false;

        static Func<IPAddress, bool> isIPv6AddressPredicate;

        //access private
        int netCheckCount = 0;
        /// <summary>
        /// The local bind endpoint, also passed by ref as the remote endpoint argument to each
        /// BeginReceiveFrom.
        /// </summary>
        IPEndPoint ipEndPoint;
        /// <summary>
        /// The server endpoint, used both as the send target and as the receive filter in
        /// IsFromServer; while it is null, every inbound datagram is dropped.
        /// </summary>
        IPEndPoint sendServerEndPoint = null;
        Socket udpSocket;
        NetUDPHandler handler;
        /// <summary>
        /// Written by the receive thread and read by the coroutine, so every access takes
        /// messagesLock.
        /// </summary>
        Queue<NetMessage> messages;
        readonly object messagesLock = new object();
        /// <summary>
        /// Kept so SetHandler can stop the previous pump before starting a new one.
        /// </summary>
        Coroutine handlerCoroutine;
        /// <summary>
        /// Per-receive state passed as AsyncState: recvBuffer takes the raw bytes, and storeBuffer
        /// accumulates them with storedBufferLength as the write offset.
        /// </summary>
        public class NetUDPAsyncObject
        {
            public const int MAX_BUFFER_SIZE = 1024;
            public byte[] recvBuffer = new byte[MAX_BUFFER_SIZE];
            public byte[] storeBuffer = new byte[MAX_BUFFER_SIZE];
            public int storedBufferLength = 0;
            public void MoveToStore(int pSize)
            {
                // Appends at the old end. The length is incremented first, then pSize is
                // subtracted to get the offset: with 0 stored and pSize 100, the copy goes to
                // offset 0 and the length becomes 100.
                Buffer.BlockCopy(recvBuffer, 0, storeBuffer, (storedBufferLength += pSize) - pSize, pSize);
            }
            public byte[] GetData()
            {
                // Returns a copy trimmed to the stored length, so the parser sees exactly the
                // datagram's bytes.
                byte[] vData = new byte[storedBufferLength];
                Buffer.BlockCopy(storeBuffer, 0, vData, 0, storedBufferLength);
                return vData;
            }
            public void Release()
            {
                recvBuffer = null;
                storeBuffer = null;
            }
        }
        public IPEndPoint localIPEndPoint;
        public NetUDPClient()
        {
        }
        /// <summary>
        /// Init with an endpoint uses udpSocket directly, so this must run first; Init(pHandler)
        /// does it itself.
        /// </summary>
        public void CreateSocket()
        {
            //AddressFamily InterNetwork : Address for IP version 4
            //AddressFamily InterNetworkV6 : Address for IP version 6
            udpSocket = new Socket(isIPV6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        }

        /// <summary>
        /// Only reports whether any resolved server address is IPv6; it does not change isIPV6.
        /// </summary>
        public bool CheckIPv6()
        {
            var p = System.Net.Dns.GetHostEntry(DynamicEnvironment.NowGameServer.host);
            var h = p.AddressList;
            if (isIPv6AddressPredicate == null)
            {
                isIPv6AddressPredicate = delegate (IPAddress t)
                {
                    return t.AddressFamily == AddressFamily.InterNetworkV6;
                };
            }
            return h.Any(isIPv6AddressPredicate);
        }
        public NetUDPClient Init(NetUDPHandler pHandler)
        {
            CreateSocket();
            // Port 0 lets the OS choose an ephemeral port; localIPEndPoint then reports the actual
            // port.
            return Init(new IPEndPoint(isIPV6 ? IPAddress.IPv6Any : IPAddress.Any, 0), pHandler);
        }

        public void SetAddress()
        {
            try
            {
                var p = System.Net.Dns.GetHostEntry(DynamicEnvironment.NowGameServer.host);
                // Takes the first resolved address. On failure the previous endpoint stays and
                // only a warning is logged.
                sendServerEndPoint = new IPEndPoint(p.AddressList[0], DynamicEnvironment.NowGameServer.PortPlayServer());
            }
            catch (Exception e)
            {
                Debug.LogWarningFormat("Adderss setting Error : {0}", e.Message);
            }
        }
        public NetUDPClient Init(IPEndPoint pBindEndPoint, NetUDPHandler pHandler)
        {
            try
            {
                sendServerEndPoint = null;
                messages = new Queue<NetMessage>();
                SetHandler(pHandler);
                // ReuseAddress has to be set before Bind to affect it.
                udpSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                udpSocket.Bind(ipEndPoint = pBindEndPoint);

                localIPEndPoint = (IPEndPoint)udpSocket.LocalEndPoint;
                var vBufObj = new NetUDPAsyncObject();
                var remoteEndPoint = (EndPoint)ipEndPoint;
                // Starts the receive loop; each callback posts the next receive.
                udpSocket.BeginReceiveFrom(vBufObj.recvBuffer, 0, vBufObj.recvBuffer.Length, SocketFlags.None, ref remoteEndPoint, new AsyncCallback(RecieveCallback), vBufObj);
            }
            catch (Exception e) {
                handler.NetUDP_Error(UDP_ERROR_CODE.UNKNOWN, e.ToString());
            }
            return this;
        }

        public void SetHandler(NetUDPHandler pHandler)
        {
            // The old coroutine was started on the old handler, so it must be stopped there before
            // the handler is replaced.
            if (handlerCoroutine != null)
            {
                handler.StopCoroutine(handlerCoroutine);
            }
            handler = pHandler;
            // The coroutine runs on the main thread, where SendMessage may be called.
            handlerCoroutine = handler.StartCoroutine(RunHandlerEvent());
        }
        public IEnumerator RunHandlerEvent()
        {
            while (true)
            {
                NetMessage vMessage = null;
                lock (messagesLock)
                {
                    // Dispatch happens while messagesLock is held, so a receive callback waiting
                    // to enqueue blocks until the handler's methods return.
                    while (messages.Count > 0)
                    {
                        vMessage = messages.Dequeue();
                        if (vMessage != null)
                        {
                            vMessage.sender = vMessage.Int64;
                            if (handler != null)
                            {
                                handler.SendMessage(vMessage.String, vMessage, SendMessageOptions.DontRequireReceiver);
                            }
                        }
                    }
                }
                yield return WaitSecond.EndOfFrame;
            }
        }

        /// <summary>
        /// Full teardown that also drops the handler. ReleaseRetry keeps the handler so
        /// Init(handler) can restart on it.
        /// </summary>
        public void Release()
        {
            try
            {
                if (udpSocket.Connected) udpSocket.Shutdown(SocketShutdown.Both);
                udpSocket.Close();
                udpSocket = null;
            }
            catch (Exception e)
            {
                Debug.LogWarningFormat("UDP Socket Close Error : {0}", e.Message);
            }
            ipEndPoint = null;
            handler = null;
            GC.Collect();
        }

        public void ReleaseRetry()
        {
            try
            {
                if (udpSocket != null)
                {
                    if(udpSocket.Connected) udpSocket.Shutdown(SocketShutdown.Both);
                    udpSocket.Close();
                }
                udpSocket = null;
                ipEndPoint = null;
                GC.Collect();
            }
            catch (Exception e)
            {
                Debug.LogWarningFormat("UDP Socket Close Error : {0}", e.Message);
            }
        }

        void RecieveCallback(IAsyncResult result)
        {
            // A placeholder that EndReceiveFrom overwrites with the sender's address.
            EndPoint recievedEndPoint = new IPEndPoint(0, 0);
            try
            {
                int vRecieved = udpSocket.EndReceiveFrom(result, ref recievedEndPoint);
                var vBufObj = (NetUDPAsyncObject)result.AsyncState;
                vBufObj.MoveToStore(vRecieved);
                if (result.IsCompleted)
                {
                    if (IsFromServer(recievedEndPoint as IPEndPoint))
                    {
                        var vNetMessage = new NetMessage().Parse(vBufObj.GetData());
                        vNetMessage.endPoint = (IPEndPoint)recievedEndPoint;
                        if (vNetMessage.isAvaliable)
                            lock (messagesLock) messages.Enqueue(vNetMessage);
                        else
                            handler.NetUDP_Error(UDP_ERROR_CODE.INCORRECT_MSG_RECIVED, "Incorrect Message");
                    }
                    // A fresh buffer object per datagram keeps the next one from being appended
                    // after this one's bytes.
                    vBufObj = new NetUDPAsyncObject();
                }
                // Only one receive is ever pending; it is posted again here after each datagram.
                var remoteEndPoint = (EndPoint)ipEndPoint;
                udpSocket.BeginReceiveFrom(vBufObj.recvBuffer, 0, vBufObj.recvBuffer.Length, SocketFlags.None, ref remoteEndPoint, new AsyncCallback(RecieveCallback), vBufObj);
            }
            catch (SocketException se)
            {
                // No new receive is posted after a socket error, so receiving stops until Init
                // runs again.
                handler.NetUDP_Error(UDP_ERROR_CODE.UNKNOWN, se.ToString());
            }
            catch (Exception e) when (e is ObjectDisposedException || udpSocket == null)
            {
                // Release or ReleaseRetry closed the socket: the receive it had pending ends here.
            }
        }

        private bool IsFromServer(IPEndPoint pEndPoint)
        {
            var vServer = sendServerEndPoint;
            if (vServer == null || pEndPoint == null) return false;
            if (pEndPoint.Port != vServer.Port) return false;
            var vAddress = pEndPoint.Address.IsIPv4MappedToIPv6 ? pEndPoint.Address.MapToIPv4() : pEndPoint.Address;
            var vServerAddress = vServer.Address.IsIPv4MappedToIPv6 ? vServer.Address.MapToIPv4() : vServer.Address;
            return vAddress.Equals(vServerAddress);
        }

        /// <summary>
        /// Counts one failed attempt and flips the family for the next CreateSocket. It returns
        /// false only if these statements throw.
        /// </summary>
        public bool FixSocket()
        {
            try
            {
                netCheckCount = netCheckCount + 1;
                isIPV6 = !isIPV6;
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning(e.InnerException);
            }
            return false;
        }
        public void SendTo(NetMessage pNetMsg, NetUser[] pSendNetUsers)
        {
            var vSendByte = pNetMsg.MSG;

            try
            {
                if (udpSocket == null) return;
                // Resolves again when nothing has been resolved yet or when the configured
                // play-server port has changed.
                if (sendServerEndPoint == null || sendServerEndPoint.Port != DynamicEnvironment.NowGameServer.PortPlayServer())
                {
                    SetAddress();
                }

                // The recipients are used only for their count: an empty array sends nothing, yet
                // the failure count is still reset.
                if (sendServerEndPoint != null && pSendNetUsers.Length > 0)
                {
                    udpSocket.SendTo(vSendByte, vSendByte.Length, SocketFlags.None, sendServerEndPoint);
                }
                netCheckCount = 0;
            }
            catch(SocketException)
            {
                if (FixSocket())
                {
                    ReleaseRetry();
                    // Rebuilds the socket in the flipped family. It also clears
                    // sendServerEndPoint, replaces the queue (dropping undispatched messages) and
                    // restarts the coroutine.
                    Init(handler);
                    // netCheckCount is reset only by a send that does not throw. Consecutive
                    // failures take it to 1, 2, 3, 4 with a resend each time; at 5 the resends
                    // stop.
                    if (netCheckCount < 5)
                    {
                        SendTo(pNetMsg, pSendNetUsers);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the sender first, then the command, then each parameter in order.
        /// </summary>
        public void SendTo(long pSender, string pCmd, object[] pParams, NetUser[] pSendNetUsers)
        {
            var sendMsg = new NetMessage();
            sendMsg.SetParam(pSender);
            sendMsg.SetParam(pCmd);
            for (int i = 0; i < pParams.Length; i++)
            {
                sendMsg.SetParam(pParams[i]);
            }
            SendTo(sendMsg, pSendNetUsers);
        }
    }
}
