/*
 * Runs the chat client's UDP session with the game server. Initialize resolves the server host,
 * registers the local user as owner, enables keepalives and, once the chat UI reports a
 * connection, sends a login call. Outgoing requests are thin Call wrappers addressed to the
 * server. Incoming handlers read NetMessage fields in wire order and hand them to the
 * ChatUINetController kept in chat. The keepalive override also enforces session rules: a kick,
 * duplicate login or newer server version sends the app to the power-off scene, and long gaps
 * between keepalives trigger a fire check. A challenge handler answers by XORing the build hash
 * bytes with bytes it receives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using GameLib;
using System;
using System.Net;

public class ChatNetHandler : NetUDPHandler
{
    /// <summary>
    /// Chat UI that every receive handler forwards to; found in the scene by Initialize and
    /// dereferenced without a null check by those handlers.
    /// </summary>
    public ChatUINetController chat;

    /// <summary>
    /// Build version captured at Initialize; keepalive compares the server's version against it to
    /// decide on a forced exit.
    /// </summary>
    public int cacheAppVer;
    /// <summary>
    /// Set once an exit coroutine has started so later keepalives only refresh the timestamp and
    /// cannot start a second exit.
    /// </summary>
    [SerializeField]
    private bool _isWaitExitApp;

    /// <summary>
    /// Realtime (seconds since startup) of the last keepalive; zero until the first one arrives,
    /// which keepalive uses to skip the gap check.
    /// </summary>
    public float reciveKeepAliveTime;

	/// <summary>
	/// When false, keepalive only updates the timestamp and reads none of the kick, version or
	/// bundle fields.
	/// </summary>
	public bool allowKeepMsgChk = true;

    #region >>>> Base Handler <<<<

    /// <summary>
    /// Does nothing when no user is logged in, so every handler field stays unset in that case.
    /// </summary>
    public void Initialize()
    {
        long user_seq = NetManager.user != null ? NetManager.user.user_seq : -1;
        string aKEY = NetManager.user != null ? NetManager.user.GetKeepAliveKEY() : string.Empty;

        // NetManager.user being null yields -1 here, which stops setup before any socket is
        // created.
        if (user_seq < 0) return;

        this.cacheAppVer = BuildConfiguration.BUILD_VERSION;

        // Takes the first address DNS returns for the configured game server host.
        IPAddress serverIP = Dns.GetHostAddresses(DynamicEnvironment.NowGameServer.host)[0];

        // The UDP client must exist before the owner is built, since the owner's endpoint uses its
        // local port.
        this.netUdpClient = new NetUDPClient().Init(this);
        this.server = new NetUser(0, new IPEndPoint(serverIP, DynamicEnvironment.NowGameServer.PortPlayServer()), true);
        // The local user is registered at loopback on the client's own port and added to clients
        // as the owner.
        this.owner = new NetUser(user_seq, new IPEndPoint(IPAddress.Parse("127.0.0.1"), this.netUdpClient.localIPEndPoint.Port), false);
        this.clients.Add(this.owner);

        // The keepalive key travels as the single keepalive parameter; an empty key is used if the
        // user disappeared between the two reads above.
        this.keepAliveParams = new object[] { aKEY };
        this.isKeepAliveEnabled = true;

        this.chat = GameObject.FindObjectOfType<ChatUINetController>();
        // The login call is only scheduled when a chat UI exists, and it waits for that UI's
        // connection first.
        if (this.chat != null)
            StartCoroutine(Login_SendCouple());
		this.allowKeepMsgChk = true;
    }
    /// <summary>
    /// Replaces the owner with a new sequence and keepalive key; it relies on Initialize having
    /// created netUdpClient, whose port it reuses.
    /// </summary>
    public void UpdateMyServerInfos(long pSeq, string pKa)
    {
        // Clearing first keeps exactly one owner entry in clients.
        this.clients.Clear();
        this.owner = new NetUser(pSeq, new IPEndPoint(IPAddress.Parse("127.0.0.1"), this.netUdpClient.localIPEndPoint.Port), false);
        this.clients.Add(this.owner);
        this.keepAliveParams = new object[] {pKa };
        this.isKeepAliveEnabled = true;
    }

    /// <summary>
    /// Polls the chat UI every 0.1 seconds and sends qConnect once, as soon as IsConnected is true;
    /// it loops until then.
    /// </summary>
    public IEnumerator Login_SendCouple()
    {
        while (true)
        {
            if (chat.IsConnected)
            {
                RequestLogin_SendCouple();
                yield break;
            }

            yield return WaitSecond.Get(0.1f);
        }
    }

    /// <summary>
    /// Channel-enter outcome; sEnterCh casts the server's byte straight to this enum, so values
    /// must match the server's codes.
    /// </summary>
    public enum EnterResult
    {
        READY = -1,     // not entered yet (ChatRefer's state before the first channel result)
        CLEAR = 0,
        NO_EXIST_EMPTYCHANEL,
        FULL_CHANNEL,
        NO_EXIST_CHANEL,
        ALREADY_ENTER_ROOM
    }

    /// <summary>
    /// Whisper outcome codes cast from the server byte in sWhispTo.
    /// </summary>
    public enum WhisperResult
    {
        CLEAR = 0,
        NO_EXIST_SERVERUSER,
        NO_EXIST_NICK,
        DENY_WHISPER,
        FRIEND_ONLY
    }

    public enum NiceResult
    {
        CLEAR = 0,
        OVER_NICE,
        SELF_NICE
    }

    /// <summary>
    /// Follow/peer outcome codes; sFollow casts the byte through int to this enum.
    /// </summary>
    public enum PeerResult
    {
        CLEAR = 0,
        ALREADY_REQ,
        ALREADY_PEER,
        REC_PEER_MAXSLOT,
        SELF_PEER_MAXSLOT
    }

    public enum CoupleResult
    {
        CLEAR = 0,
        FR_ALREAY_COUPLE,
        TO_ALREADY_COUPLE,
        OTHER_TEAM,
        NOT_ENOUGH_SYNCPERERECT,
        ALREAY_REQUEST,
        ALREADY_COUPLE,
    }

    public enum CoupleSendResult
    {
        CLEAR = 0,
        NOT_ON,
        NO_COUPLE
    }

    /// <summary>
    /// Couple availability state cast from the flag byte in sCoupleOn.
    /// </summary>
    public enum CoupleOnState
    {
        OFF = 0,
        ON,
        NO_COUPLE,
    }

    /// <summary>
    /// Runs the base keepalive handling first, then applies session rules on top of it.
    /// </summary>
    public override void keepalive(NetMessage pNetMsg)
    {
        base.keepalive(pNetMsg);

        if (chat != null)
            chat.FirstHold = false;

        // During a pending exit or with checks disabled, only the timestamp moves forward and the
        // rest of the message is left unread.
        if (!allowKeepMsgChk || _isWaitExitApp)
        {
            reciveKeepAliveTime = Time.realtimeSinceStartup;
            return;
        }

        // Kick and duplicate flags are two separate bytes read in order, each counting as set only
        // when equal to 1.
        bool isKick = (pNetMsg.UInt8 == 1);
        bool isDupl = (pNetMsg.UInt8 == 1);

        int socketVer = pNetMsg.Int32;
        // A server version strictly greater than the cached build version forces an update exit;
        // an equal or lower one does not.
        bool isUpTo = socketVer > this.cacheAppVer;

        int recive_bundle_ver = pNetMsg.Int32;
        DynamicEnvironment.ReciveServerBundleVersion = recive_bundle_ver;

        // Only one exit reason is used, checked in the order kick, then duplicate, then version.
        if (isKick || isDupl || isUpTo)
        {
            _isWaitExitApp = true;
            if (isKick)
            {
                StartCoroutine(WaitForExitApp(DynamicEnvironment.Kick.BLOCK));
            }
            else if (isDupl)
            {
                StartCoroutine(WaitForExitApp(DynamicEnvironment.Kick.DUPLICATE));
            }
            else if (isUpTo)
            {
                StartCoroutine(WaitForExitApp(DynamicEnvironment.Kick.VERSION));
            }
        }
        else
        {
            // Gap since the previous keepalive, e.g. previous at 100 s and now 130 s gives 30,
            // which lies inside the 24 to 2400 second window and triggers the fire check; a 10 s
            // gap does not.
            float checkDiff = Time.realtimeSinceStartup - reciveKeepAliveTime;
            bool onFireStatus = checkDiff > 24f && checkDiff < 2400f;
            // reciveKeepAliveTime being zero means no earlier keepalive, so the very first message
            // never triggers the check.
            if (onFireStatus && reciveKeepAliveTime != 0 && chat != null)
            {
                chat.SetFireCheck();
            }
        }
        // Updated on every non-exit path so the next gap is measured from this message.
        reciveKeepAliveTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Waits until the end of the current frame, records the reason, then replaces the whole scene
    /// with the power-off scene.
    /// </summary>
    IEnumerator WaitForExitApp(DynamicEnvironment.Kick pReason)
    {
        yield return WaitSecond.EndOfFrame;

        DynamicEnvironment.kickReason = pReason;

        string sceneName = UISceneController.GetSceneName(UISceneController.Scene.PowerOFF);
        if (UISceneController.Instance != null)
        {
            // FontManager is detached and kept across the load before the scene controller is
            // destroyed, so it survives the single-mode scene load.
            FontManager.Instance.transform.SetParent(null);

            DontDestroyOnLoad(FontManager.Instance.gameObject);
            DestroyImmediate(UISceneController.Instance.gameObject);
        }

        UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName, UnityEngine.SceneManagement.LoadSceneMode.Single);
    }
    #endregion

    // @host -> server
    #region >>>> SEND FUNCTION <<<<
    //  My Where..
    public void Request_WhereAmI()
    {
        this.Call("qAmICh", this.server);
    }

    //  Exit Room..
    public void Request_ExitRoom()
    {
        this.Call("qLeave", this.server);
    }

    //  Chat Chanel List..
    public void Request_ChanelList()
    {
        this.Call("qListCh", this.server);
    }

    //  Chanel Enter..
    public void Request_EnterToChannel(int pChannelNum)
    {
        this.Call("qEnterCh", (Int16)pChannelNum, this.server);
    }

    //  Chanel Force Enter..
    public void Request_EnforceToChannel(int pChannelNum)
    {
        this.Call("qForceCh", (Int16)pChannelNum, this.server);
    }

    //  Chanel Send Chatting..
    public void Request_SendMsg(bool pOnlyTxt, string pMsg)
    {
        // Text goes in exactly one of two string slots: the second when pOnlyTxt is true, the
        // first otherwise; the other slot is sent empty.
        this.Call("qChat", (pOnlyTxt == false ? pMsg : string.Empty), (pOnlyTxt == true ? pMsg : string.Empty), this.server);
    }

    //  Send Whisper..
    public void Request_SendWhisperMsg(string pToNick, bool pOnlyTxt, string pMsg)
    {
        // Same two-slot rule as Request_SendMsg, with the target nickname first.
        this.Call("qWhispTo", pToNick, (pOnlyTxt == false ? pMsg : string.Empty), (pOnlyTxt == true ? pMsg : string.Empty), this.server);
    }

    //  pvp : Pvp인사말..
    public void Request_SendPvpMsg(string pMotionID, string pMsg)
    {
        this.Call("qMacro", pMotionID, pMsg, this.server);
    }

    //  Request Peer..
    public void Request_PeerRegister(long pSeq)
    {
        this.Call("qFollow", pSeq, this.server);
    }

    public void RequestNice(long pToseq)
    {
        this.Call("qNice", pToseq, this.server);
    }
    
    /// <summary>
    /// Uses CallFine rather than Call; it is only reached from sHowAreYou with the XOR response.
    /// </summary>
    void RequestImFine(byte[] pHash)
    {
        this.CallFine("qImFine", pHash, this.server);
    }

    /// <summary>
    /// Sent once by Login_SendCouple after the chat UI connects.
    /// </summary>
    void RequestLogin_SendCouple()
    {
        this.Call("qConnect", this.server);
    }

    public void Request_SendFamMsg(bool pOnlyTxt, string pMsg)
    {
        // Family chat uses the same two-slot text rule as Request_SendMsg.
        this.Call("qFamChat", (pOnlyTxt == false ? pMsg : string.Empty), (pOnlyTxt == true ? pMsg : string.Empty), this.server);
    }

    //  Send Couple Possible..
    public void Request_CoupleIsOn()
    {
        this.Call("qCoupleOn", this.server);
    }

    //  Send Couple Request..
    public void Request_Couple(long pSeq)
    {
        this.Call("qCouple", pSeq, this.server);
    }

    //  Send To Couple Msg..
    public void Request_CoupleSendMsg(bool pOnlyTxt, string pMsg)
    {
        // Couple chat uses the same two-slot text rule; no target is passed.
        this.Call("qCoupleChatTo", (pOnlyTxt == false ? pMsg : string.Empty), (pOnlyTxt == true ? pMsg : string.Empty), this.server);
    }
    public void Request_CoupleBreakSendMsg(long pSeq)
    {
        this.Call("qLobbyCoupleBreak", pSeq, this.server);
    }

    public void SendGardenAlive()
    {
        this.Call("qGardenConnected", this.server);
    }
    #endregion

    #region >>>> RECIVE FUNCTION <<<<
    //  My Where..
    void sYourAreCh(NetMessage pNetMsg)
    {
        // Channel type arrives as one byte followed by a 32-bit channel number.
        uint chanelType = pNetMsg.UInt8;
        int chanelNum = pNetMsg.Int32;

        this.chat.OnReciveWhere(chanelType, chanelNum);
    }

    //  Chat Chanel List..
    void sListCh(NetMessage pNetMsg)
    {
        // The first byte is passed on as the count; the second gives how many one-byte channel
        // entries follow, e.g. 2 means two further bytes are read into the list.
        uint count = pNetMsg.UInt8;
        uint listCount = pNetMsg.UInt8;
        List<int> chanelList = new List<int>();

        for (uint i = 0; i < listCount; i++)
        {
            chanelList.Add(pNetMsg.UInt8);
        }
        this.chat.OnChatReciveChanelList((int)count, chanelList);
    }

    //  Chanel Enter..
    void sEnterCh(NetMessage pNetMsg)
    {
        // The result byte is cast directly to EnterResult, so unknown codes become unnamed enum
        // values.
        ChatNetHandler.EnterResult result = (ChatNetHandler.EnterResult)pNetMsg.UInt8;
        int channelNum = pNetMsg.Int32;

        this.chat.OnReciveEnterToChanel(result, channelNum);
    }

    //  Chat Receive Message..
    void bChat(NetMessage pNetMsg)
    {
        uint chatType = pNetMsg.UInt8;
        string nick = pNetMsg.String;
        string emot = pNetMsg.String;

        string msg = pNetMsg.String;
        uint encryptionType = pNetMsg.UInt8;
        uint profileType = pNetMsg.UInt8;

        // On a world server, chat types 1 and 2 get a localized tag prefixed to the nickname;
        // other types leave it unchanged.
        if (DynamicEnvironment.IsWorldServer == true)
        {
            if (chatType == 1)
            {
                nick = nick.Insert(0, NetTable.GetUITxt("chatting_channel_word_tournament_00"));
            }
            else if (chatType == 2)
            {
                nick = nick.Insert(0, NetTable.GetUITxt("chatting_channel_word_tournament_01"));
            }
        }

        this.chat.OnChatReciveMsg(nick, emot, msg, encryptionType, profileType);
    }

    //  Whisper Result..
    void sWhispTo(NetMessage pNetMsg)
    {
        ChatNetHandler.WhisperResult result = (ChatNetHandler.WhisperResult)pNetMsg.UInt8;
        string toNick = pNetMsg.String;
        string frNick = pNetMsg.String;
        string msg = pNetMsg.String;
        // One trailing byte is passed to the chat UI as the encryption value.
        uint encryptionPersent = pNetMsg.UInt8;

        this.chat.OnChatReciveResultWhisper(result, toNick, frNick, msg, encryptionPersent);
    }

    //  Whisper From Other User..
    void sWhispFr(NetMessage pNetMsg)
    {
        string frNick = pNetMsg.String;
        string frMyCode = pNetMsg.String;
        string msg = pNetMsg.String;
        uint encryptionType = pNetMsg.UInt8;

        this.chat.OnChatReciveWhisper(frNick, frMyCode, msg, encryptionType);
    }

    //  Pvp Macro..
    void bMacro(NetMessage pNetMsg)
    {
        uint chatType = pNetMsg.UInt8;

        string nick = pNetMsg.String;
        string motionId = pNetMsg.String;
        string macroCode = pNetMsg.String;
        uint encryptionType = pNetMsg.UInt8;
        uint profileType = pNetMsg.UInt8;

        // Same world-server nickname tagging as bChat.
        if (DynamicEnvironment.IsWorldServer == true)
        {
            if (chatType == 1)
            {
                nick = nick.Insert(0, NetTable.GetUITxt("chatting_channel_word_tournament_00"));
            }
            else if (chatType == 2)
            {
                nick = nick.Insert(0, NetTable.GetUITxt("chatting_channel_word_tournament_01"));
            }
        }

        this.chat.OnChatReciveMacro(nick, motionId, macroCode, encryptionType, profileType);
    }

    // Fam Chat
    void bFamChat(NetMessage pNetMsg)
    {
        string famNo = pNetMsg.String;
        string emot = pNetMsg.String;
        string nick = pNetMsg.String;
        uint encryptionType = pNetMsg.UInt8;

        this.chat.OnFamChatRecive(famNo, emot, nick, encryptionType);
    }

    void bSignboard(NetMessage pNetMsg)
    {
        string nick = pNetMsg.String;
        string msg = pNetMsg.String;
        // Encryption and profile types are read as bytes and passed unchanged.
        byte encryptionType = pNetMsg.UInt8;
        byte profileType = pNetMsg.UInt8;

        this.chat.OnChatReciveSignBoard(nick, msg, encryptionType, profileType);
    }

    // Notice Msg Recive..
    void bNotice(NetMessage pNetMsg)
    {
        string noticeMsg = pNetMsg.String;
        this.chat.OnChatReciveNotice(noticeMsg);
    }

    /// <summary>
    /// Answers a server challenge: the build's hex hash string is turned into bytes and XORed with
    /// 16 received bytes.
    /// </summary>
    void sHowAreYou(NetMessage pNetMsg)
    {
        //  fingerprint - apk hash
        string apkHash = BuildConfiguration.APK_HASH;
        // One byte per two hex characters, so a 32-character hash gives 16 bytes.
        byte[] byteSet = new byte[(int)(apkHash.Length * 0.5f)];

        int count = 0;

        for (int i = 0; i < BuildConfiguration.APK_HASH.Length; i += 2)
        {
            // Each pair of characters is parsed as one hex byte, e.g. "0A" becomes 10.
            byteSet[count] = byte.Parse(apkHash[i] + "" + apkHash[i + 1] + "", System.Globalization.NumberStyles.HexNumber);
            count++;
        }

        // Exactly 16 challenge bytes are read from the message in order.
        byte[] reciveBytes = new byte[]{
            pNetMsg.UInt8, pNetMsg.UInt8, pNetMsg.UInt8, pNetMsg.UInt8, pNetMsg.UInt8, pNetMsg.UInt8, pNetMsg.UInt8, pNetMsg.UInt8,
            pNetMsg.UInt8, pNetMsg.UInt8, pNetMsg.UInt8, pNetMsg.UInt8, pNetMsg.UInt8, pNetMsg.UInt8, pNetMsg.UInt8, pNetMsg.UInt8 };

        byte[] response = new byte[byteSet.Length];

        for (int i = 0; i < byteSet.Length; i++)
        {
            // Byte-wise XOR, e.g. hash bytes 0x0A, 0xFF with received 0x01, 0x0F give 0x0B, 0xF0.
            response[i] = (byte)((byteSet[i]) ^ (reciveBytes[i]));
        }

        RequestImFine(response);
    }

    //  Alert
    void bAlert(NetMessage pNetMsg)
    {
        string noticeMsg = pNetMsg.String;
        this.chat.OnChatReceiveNoticeKey(noticeMsg);
    }

    //  Peer Result..
    void sFollow(NetMessage pNetMsg)
    {
        long frSeq = pNetMsg.Int64;
        uint resultCode = pNetMsg.UInt8;

        // The result byte becomes a PeerResult through int; the sender sequence read first is
        // passed with it.
        this.chat.OnPeerFollowResult(frSeq, (PeerResult)(int)resultCode);
    }

    //  Peer Requested By Other User..
    void sReqFollow(NetMessage pNetMsg)
    {
        long reqSeq = pNetMsg.Int64;
        string reqCode = pNetMsg.String;
        string reqNick = pNetMsg.String;

        this.chat.OnPeerRequestedOtherPlayer(reqSeq, reqCode, reqNick);
    }

    //  Peer Complete..
    void bFriend(NetMessage pNetMsg)
    {
        long mySeq = pNetMsg.Int64;
        string myCode = pNetMsg.String;
        string Nick = pNetMsg.String;

        this.chat.OnPeerComplete(mySeq, myCode, Nick);
    }

    //  Nice Result..
    void sNice(NetMessage pNetMsg)
    {
        long frSeq = pNetMsg.Int64;
        uint resultCode = pNetMsg.UInt8;

        // Same byte-to-enum pattern as sFollow, using NiceResult.
        this.chat.OnReciveNice(frSeq, (NiceResult)(int)resultCode);
    }

    //  Couple Result..
    void sCouple(NetMessage pNetMsg)
    {
        long serverSeq = pNetMsg.Int64;
        uint resultCode = pNetMsg.UInt8;
    }

    //  Request To Other User Couple..
    void sReqCouple(NetMessage pNetMsg)
    {
        long reqSeq = pNetMsg.Int64;
        string reqCode = pNetMsg.String;
        string reqNick = pNetMsg.String;

        this.chat.OnCoupleRequestedOtherPlayer(reqSeq, reqCode, reqNick);
    }

    //  Couple Complete..
    void bCouple(NetMessage pNetMsg)
    {
        long mySeq = pNetMsg.Int64;
        string myCode = pNetMsg.String;
        string Nick = pNetMsg.String;

        // Unlike the other completion handlers, this one also passes the message sender to the
        // chat UI.
        this.chat.OnCoupleComplete(pNetMsg.sender, mySeq, myCode, Nick);
    }

    //  Wedding Complete..
    void bWedding(NetMessage pNetMsg)
    {
        long mySeq = pNetMsg.Int64;
        string myCode = pNetMsg.String;

        // Two sequence and name pairs follow in order: first the local user's sequence and code,
        // then the sender's sequence and nick.
        long fromSeq = pNetMsg.Int64;
        string fromNick = pNetMsg.String;

        this.chat.OnWeddingComplete(mySeq, fromSeq, myCode, fromNick);
    }

    //  Couple Possible Result..
    void sCoupleOn(NetMessage pNetMsg)
    {
        uint onFlag = pNetMsg.UInt8;
        // Flag byte mapped to CoupleOnState: 0 off, 1 on, 2 no couple.
        this.chat.OnCoupleIsOnResult((CoupleOnState)(int)onFlag);
    }

    void sCoupleNoti()
    {
        this.chat.OnCoupleConnectionNotice();
    }

    //  Couple Send Result..
    void sCoupleChatTo(NetMessage pNetMsg)
    {
        // The result byte comes first, then sender nick, emote and text.
        CoupleSendResult result = (CoupleSendResult)pNetMsg.UInt8;

        string frNick = pNetMsg.String;
        string emot = pNetMsg.String;
        string txt = pNetMsg.String;
        this.chat.OnChatReciveResultCouple(result, frNick, emot, txt);
    }

    //  Couple Receive Message..
    void sCoupleChatFr(NetMessage pNetMsg)
    {
        string nick = pNetMsg.String;
        string emot = pNetMsg.String;
        string msg = pNetMsg.String;
        this.chat.OnChatReciveCouple(nick, emot, msg);
    }

    void bLobbyCoupleBreak(NetMessage pNetMsg)
    {
        this.chat.OnCoupleBreakComplete();
    }

    //  Score Battle Winner..
    void bScore(NetMessage pNetMsg)
    {
        // The score is read to advance past it; only the nick is used, formatted into the
        // localized winner template.
        long winScore = pNetMsg.Int64;

        string nick = pNetMsg.String;


        this.chat.OnChatReciveNotice(string.Format(NetTable.GetUITxt("scorebattle_winner"), nick));
    }

    //  Tournament Notice..
    void bNoticeTourn(NetMessage pNetMsg)
    {
        uint tournCode = pNetMsg.UInt8;
        string nick = pNetMsg.String;
        string mapName = pNetMsg.String;
        uint charBGCode = pNetMsg.UInt8;
        // The map number is a 16-bit field after the byte-sized background code.
        short mapNumber = pNetMsg.Int16;

        this.chat.OnReceiveTournamentNotice(tournCode, nick, mapName, charBGCode, mapNumber);
    }

    //  utourn start notice..
    void bNoticeUtournStart(NetMessage pNetMsg)
    {
        string username = pNetMsg.String;
        byte wrartType = pNetMsg.UInt8;

        // Only a byte value of 1 counts as true; any other value is passed as false.
        this.chat.OnReceiveUserTournamentStartNotice(username, wrartType == (byte)1);
    }
    
    //  World Tournament Notice..
    void bNoticeWtourn(NetMessage pNetMsg)
    {
        uint tournCode = pNetMsg.UInt8;
        string nick = pNetMsg.String;
        string mapName = pNetMsg.String;
        uint charBGCode = pNetMsg.UInt8;
        short mapNumber = pNetMsg.Int16;

        this.chat.OnReceiveWorldTournamentNotice(tournCode, nick, mapName, charBGCode, mapNumber);
    }

    //  Tournament Message..
    void bMessageTourn(NetMessage pNetMsg)
    {
        string message = pNetMsg.String;
        this.chat.OnReceiveTournamnetMessage(message);
    }

    /// <summary>
    /// Reads a single 64-bit user sequence and forwards it as is.
    /// </summary>
    void plans_t2(NetMessage pNetMsg)
    {
        long DeleteUser = pNetMsg.Int64;
        this.chat.OnRecivePlanSPermission(DeleteUser);
    }

    void sDateCoupleResForCoupleBreak(NetMessage pNetMsg)
    {
        var instance = UISceneController.Instance;
        // Requests couple data from the scene controller; only on SUCCESS does it clear the
        // wedding/couple flag and mark the avatar for refresh, and other error codes change
        // nothing.
        instance.RequestCoupleOnData(false, (errCode, data) => {
            if (errCode == NetManager.ErrorCode.SUCCESS)
            {
                ChatUINetController.bWeddingOrCouple = false;
                MainUIDefault.IsRefreshAvatar = true;
            }
        });
    }
    #endregion
}
