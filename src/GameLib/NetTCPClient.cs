/*
 * Sends a string to the game server over TCP and passes the reply text, or null on failure, to a
 * callback. Send opens a new socket per call and connects asynchronously. On connect it starts
 * receiving, then sends a gzip-compressed payload framed as the two bytes "NA", a 4-byte
 * big-endian length and the compressed bytes. ReceiveCallback gathers chunks into the call's
 * NetState until the framed length has arrived, then unzips the text and calls back. A failed
 * connect goes through FixSocket, which flips the IPv4/IPv6 choice held in static fields shared by
 * every send, and then Send is called again.
 */
using System;
using System.IO;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.GZip;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace GameLib
{
	/**
	 * 非同期通信での送信・受信処理を行う。
	 * Encodeは独自のヘッダーが付く
	 */
	public class NetTCPClient
	{
		/// <summary>
		/// Chooses the address family of every socket CreateSocket makes; FixSocket changes it
		/// between attempts.
		/// </summary>
		public static bool isIPV6;
		
		/// <summary>
		/// Counts failed connects across all sends; a successful connect resets it to 0, and Send
		/// stops retrying once it passes 10.
		/// </summary>
		public static int netCheckCount;

		/**
		 * ヘッダー情報
		 * パケットの先頭に「NA」２バイトという情報が付くようにする (この情報はゲームの通信方法の署名にあたる情報なため)。
		 */
		private static byte[] HEADER = new byte[]{(byte)'N', (byte)'A'};

		
		/**
		 * 送信情報を保持するクラス
		 */
		public class NetState : IDisposable
		{
			/** ヘッダーの文字数 */
			public static readonly int HEADER_LENGTH;
			/** 送信情報に付与する、データ長が何バイトの情報かを保持するバイト数 */
			public static readonly int DATALEN_LENGTH;
			/** 受信用byte配列の長さ */
			public static readonly int MAX_RECIEVE_BUFFER_LENGTH;
			/** 受信最大バイト数 */
			public static readonly int MAX_RECIEVE_PACKET_LENGTH;
			
			/** ソケットオブジェクト */
			public Socket socket;
			/// <summary>
			/// The shown code only resets this in CreateSocket; the retry limit uses the static
			/// NetTCPClient.netCheckCount instead.
			/// </summary>
			public int netCheckCount;
			/** 非同期型操作の状態を表現するオブジェクト */
			public IAsyncResult asyncResult;
			/** 非同期処理で利用するバッファ領域 − カスタム。毎回新しいバイト列を割り当てなくても良いメリットがある */
			public byte[] recieveBuffer;
			/** 受信情報 */
			public byte[] recievePacketData;
			
			/** 完了データ長 − 分割されている場合は、トータル受信バイト数とは一致しない */
			public int completeDataLen;

			/** 受信情報の総バイト数 */
			public int recievedPacketTotalLen;
			/** 前回受信時に取得できたデータ長 (分割時に、これまでのトータルバイト数とは別の、今回読み取ったバイト数が必要となるため) */
			public int latestRecievedPacketLen;
			/** 非同期処理によるデータ受信完了時に呼ばれる処理 */
			public delegete_callback callback;
			
			/// <summary>
			/// Gets the unzipped reply, or null when connecting, receiving or decoding fails.
			/// </summary>
			public delegate void delegete_callback (string pData);
			
			/// <summary>受信データの長さ（ヘッダーと、ヘッダーに格納される情報については除く）</summary>
			public int recievedDataLen { get { return recievedPacketTotalLen - HEADER_LENGTH - DATALEN_LENGTH; } }
			
			/// <summary>受信が完了したか</summary>
			public bool isRecieveComplete { get { return completeDataLen <= recievedDataLen && completeDataLen > 0; } }


			/// <summary>静的初期化</summary>
			static NetState(){
				// With a 2-byte marker and a 4-byte length, the payload starts at byte 6. Reads
				// arrive in chunks of up to 1024 bytes, and a whole frame may hold up to 1024*1024
				// = 1,048,576 bytes.
				NetState.HEADER_LENGTH = HEADER.Length;
				NetState.MAX_RECIEVE_BUFFER_LENGTH = 1024;
				NetState.MAX_RECIEVE_PACKET_LENGTH = NetState.MAX_RECIEVE_BUFFER_LENGTH * 1024;
				NetState.DATALEN_LENGTH = 4;
			}
			
			/// <summary>Socket生成</summary>
			public void CreateSocket(){
				netCheckCount = 0;
				
				// Any exception is caught, so socket keeps its previous value, which is null for a
				// new NetState.
				try {
					socket = new Socket(NetTCPClient.isIPV6
					                    ? AddressFamily.InterNetworkV6
					                    : AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
					
					
					socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
				}
				catch(Exception e){
					
				}
			}
			
			/// <summary>解放処理</summary>
			public void Dispose(){
				// Drops both buffers. Only a connected socket gets EndConnect with the stored
				// result and is then closed. The callback is not called here.
				if(recieveBuffer != null){
					recieveBuffer = null;
				}
				if(recievePacketData != null){
					recievePacketData = null;
				}
				if(socket != null){
					// Connect中に取得できたAsyncCallback情報で後処理
					if(socket.Connected){
						socket.EndConnect(asyncResult);
						socket.Close();
					}
					socket = null;
				}
			}
		}
		
		/// <summary>静的初期化</summary>
		static NetTCPClient(){
			// Sockets start as IPv4 until a failed connect flips this.
			isIPV6 = false;
			netCheckCount = 0;
		}
		
		
		/// <summary>ソケットの作成と修正。消えてしまったソケットを作り直す。</summary>
		public static bool FixSocket(NetState pNetState)
		{
			// Incremented before the family flips, so Send sees this attempt's count.
			++netCheckCount;
			
			// IPv4とIPv6を切り替える
			if(isIPV6){
				isIPV6 = false;
			}else{
				isIPV6 = CheckIPv6();
			}
			
			//ソケット生成等
			pNetState.CreateSocket();
			
			// Returns true in every case, so Send always takes the retry branch after a failed
			// connect.
			return true;
		}


		/// <summary>IPv6で通信が可能かチェックするメソッド</summary>
		public static bool CheckIPv6()    // IPv6チェックメソッド
		{     
			// Dns.GetHostEntry is a synchronous lookup, so the thread running the connect callback
			// waits for it.
			var ipHostInfo = System.Net.Dns.GetHostEntry(DynamicEnvironment.NowGameServer.host);
			bool isIPv6    = false;
			
			// Stops at the first IPv6 address. An empty list leaves the result false.
			for (int i = 0; i < ipHostInfo.AddressList.Length; i++) {
				if (ipHostInfo.AddressList[i].AddressFamily == AddressFamily.InterNetworkV6) {   //InterNetworkV6はIPv6を意味している
					isIPv6 = true;
					break;
				}
			}       
			return isIPv6;      // IPv6が使える場合はTrue、使えない場合はFalseが返ってくる
		}
		
		
		/// <summary>データをサーバーに送信する</summary>
		public static void Send( string pMsg, NetState.delegete_callback pCallback )
		{
			
			try{
				
				// Each call has its own NetState: a 1 KB chunk buffer and a 1 MB frame buffer.
				NetState netState = new NetState();
				netState.callback = pCallback;				
				netState.CreateSocket();
				netState.recieveBuffer = new byte[NetState.MAX_RECIEVE_BUFFER_LENGTH];
				netState.recievePacketData = new byte[NetState.MAX_RECIEVE_PACKET_LENGTH];
				
				//通信先の情報を取得
				netState.asyncResult = netState.socket.BeginConnect(DynamicEnvironment.NowGameServer.host , DynamicEnvironment.NowGameServer.PortCharacterServer(),
				                                                  new AsyncCallback(
					delegate(IAsyncResult AR) {
						// The answer can arrive before BeginConnect returns; Dispose needs the result then.
						netState.asyncResult = AR;
						// This callback runs on success and on failure; Connected tells them
						// apart. EndConnect is left to Dispose.
						if(netState.socket.Connected){
							// Receiving is armed with netState as its state before the request
							// goes out, and ReceiveCallback reads that state.
							netCheckCount = 0;
							
							//受信開始
							netState.socket.BeginReceive(
								netState.recieveBuffer, 0, netState.recieveBuffer.Length,SocketFlags.None,
								new AsyncCallback( ReceiveCallback ), netState ); // 受信したときの処理情報としてソケットを引き渡す
							
							//送信用データ部分の作成
							byte[] sendBuffer = EncodeMsg( pMsg ); // 送信バッファー作成
							
							SocketAsyncEventArgs socketAsyncEventArgs = new SocketAsyncEventArgs();
							socketAsyncEventArgs.SetBuffer(sendBuffer, 0, sendBuffer.Length);
							
							//送信開始
							// false means the send finished at once; only a failed one ends the exchange.
							if(netState.socket.SendAsync(socketAsyncEventArgs) == false && socketAsyncEventArgs.SocketError != SocketError.Success)
							{
								netState.Dispose();
								netState = null;
							}
						}else if(FixSocket(netState)){
							
							//再接続の試行回数内なら送信し直す
							if(netCheckCount <= 10){
								// The retry is a fresh Send with a new NetState. Example: the 11th
								// consecutive failure makes the count 11, so the callback gets
								// null instead.
								if(pCallback != null)Send(pMsg, pCallback);
							}else{
								if(pCallback != null)pCallback(null);
								netState.Dispose();
								netState = null;
							}
							
						}else{
							if(pCallback != null)pCallback(null);
							if(netState != null){
								netState.Dispose();
								netState = null;
							}
						}
					} ),
				                                                  (object)netState );
			}catch( SocketException e ){
				// Only a SocketException from setup or BeginConnect is reported, as null.
				if(pCallback != null)pCallback(null);
			}
		}


		/// --------------------------------------------------------------------------
		/// 以下、内部処理
		/// --------------------------------------------------------------------------

		/// <summary>データを受信する</summary>
		private static void ReceiveCallback(IAsyncResult AR)
		{	
			NetState netstate = ((NetState)AR.AsyncState);
			
			try{
				// The number of bytes this read placed in recieveBuffer; 0 means the peer closed.
				netstate.latestRecievedPacketLen = netstate.socket.EndReceive(AR); // 受信データ長
				
				
				if(netstate != null && netstate.latestRecievedPacketLen <= 0)
				{// データを１回も受信せずに切られてる可能性
					if(netstate.callback != null) netstate.callback(null);
					if(netstate != null){
						netstate.Dispose();
						netstate = null;
					}
					return;
				}
				
				// ######### 受信!
				/* 受信バッファ */
				Buffer.BlockCopy(
					netstate.recieveBuffer, 0,
					netstate.recievePacketData, netstate.recievedPacketTotalLen,
					netstate.latestRecievedPacketLen );
				// The chunk is appended at the running total. A frame longer than 1 MB makes
				// BlockCopy throw, and the catch below then reports null.
				netstate.recievedPacketTotalLen += netstate.latestRecievedPacketLen;
				
				
				// ######### completeDataLenが未セットならヘッダーからセットを試みる
				if(
					netstate.completeDataLen == 0 &&
					netstate.recievedPacketTotalLen > (NetState.HEADER_LENGTH + NetState.DATALEN_LENGTH)
				)
				{
					/* ヘッダー */
					if(HEADER[0].Equals(netstate.recievePacketData[0]) && HEADER[1].Equals(netstate.recievePacketData[1]))
					{
						// ネットの"NA"
						byte[] datalenBytes = new byte[NetState.DATALEN_LENGTH]; // 送信情報のLength保持用バッファー						
						// Bytes 2–5 hold the length, written big-endian by EncodeMsg and reversed
						// on little-endian hosts. Example: 00 00 01 2C gives 300. Parsing waits
						// until more than 6 bytes have arrived.
						Buffer.BlockCopy( // コピー
							netstate.recievePacketData, NetState.HEADER_LENGTH,
							datalenBytes, 0,
							NetState.DATALEN_LENGTH );
						if( BitConverter.IsLittleEndian )	Array.Reverse( datalenBytes );				
						netstate.completeDataLen = BitConverter.ToInt32( datalenBytes, 0 );
					}else{
						// completeDataLen stays 0 here, so the code below still arms another
						// receive.
						netstate.callback(null);
					}
				}
				
				
				// ######### 受信パケット列情報を解析して、データを取り出す（受信完了している場合）
				if (netstate.isRecieveComplete)
				{
					// 解析した情報からデータを取り出す (ヘッダーとデータ長の情報は除く)
					byte[] responseData = new byte[netstate.completeDataLen];				
					// Example: length 300 with 306 bytes received gives 300 data bytes, and
					// isRecieveComplete becomes true. Any bytes past completeDataLen are not
					// copied.
					Buffer.BlockCopy(
						netstate.recievePacketData, NetState.HEADER_LENGTH + NetState.DATALEN_LENGTH,
						responseData, 0,
						netstate.completeDataLen );
					
					// 返答データ(byte配列)を文字列に
					string repstring = unzipText(responseData);
					// Runs on whichever thread completed the receive.
					netstate.callback( repstring ); // 返却処理を実行
					
					if(netstate != null){
						netstate.Dispose();
						netstate = null;
					}
				}
				else
				{
					
					// ######### 受信パケットが解析しきれていない場合は、継続受信
					netstate.socket.BeginReceive(
						netstate.recieveBuffer, 0, netstate.recieveBuffer.Length, SocketFlags.None,
						new AsyncCallback( ReceiveCallback ), netstate ); // 受信したときの処理情報としてソケットを引き渡す
				}
			}catch (Exception e){
				// Read errors, overflow and bad gzip data all reach the callback as null.
				if(netstate != null && netstate.callback != null){
					netstate.callback(null);
				}
			}
		}
		
		/// <summary>Encode処理</summary>
		private static byte[] EncodeMsg(string pMsg)
		{
			/* 送信するデータの長さをバイト型に変換したものをリバースする (little-endian形式でバイナリ取り込みしているため) */			
			byte[] zip = zipText(pMsg);
			// The length covers the compressed bytes, and it is made big-endian to match the
			// parsing in ReceiveCallback.
			byte[] datalenBytes = BitConverter.GetBytes(zip.Length);
			if( BitConverter.IsLittleEndian ) Array.Reverse( datalenBytes ); // 逆順
			
			// Example: 50 compressed bytes make a 56-byte frame: 'N','A', 00 00 00 32, then the
			// payload.
			byte[] sendBuffer = new byte[HEADER.Length + datalenBytes.Length + (zip.Length)];		
			Buffer.BlockCopy(HEADER	     , 0, sendBuffer, 0                                   , HEADER.Length);
			Buffer.BlockCopy(datalenBytes, 0, sendBuffer, HEADER.Length                       , datalenBytes.Length);
			Buffer.BlockCopy(zip         , 0, sendBuffer, (HEADER.Length + datalenBytes.Length), zip.Length);
			
			return sendBuffer;
		}
		
		/// <summary>文字列圧縮</summary>
		private static byte[] zipText( string text ) {
			byte[] compressed = null;
			using(Stream dest = new MemoryStream()) {
				using(GZipOutputStream zip = new GZipOutputStream(dest)) {
					// StreamWriter writes UTF-8 by default, which unzipText reads back.
					using(StreamWriter writer = new StreamWriter(zip)) {
						writer.Write(text);
						writer.Flush();
						// Finish writes the gzip trailer, and the bytes are copied before the
						// usings close dest.
						zip.Finish();
						compressed = new byte[dest.Length];
						dest.Seek(0L, SeekOrigin.Begin);
						dest.Read(compressed, 0, compressed.Length);
					}
				}
			}
			
			return compressed;
		}
		
		/// <summary>文字列解凍</summary>
		private static string unzipText( byte[] bytes ) {
			string text    = null;
			// StreamReader decodes as UTF-8 by default, matching zipText.
			using(GZipInputStream zip = new GZipInputStream(new MemoryStream( bytes ))) {
				using(StreamReader reader = new StreamReader(zip)) {
					text = reader.ReadToEnd();
				}
			}
			
			return text;
		}
	}
}
