/*
 * Sets up a UDP session for the current user: it creates the client, points a server endpoint at
 * the current game server, adds a loopback owner entry to the client list and enables keep-alive
 * with the user's key. IsInit reports whether that setup completed.
 */
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;
using GameLib;

public class NetController : NetUDPHandler
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public NetController()
	{
	}

	public bool IsInit
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return this.owner != null;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Initialize()
	{
		long userSeq = NetManager.user == null ? -1L : NetManager.user.user_seq;
		string keepAliveKEY = NetManager.user == null ? string.Empty : NetManager.user.GetKeepAliveKEY();
		// With no user the sequence is -1, so setup stops here and IsInit stays false.
		if (userSeq < 0L)
			return;
		this.netUdpClient = new NetUDPClient().Init(this);
		this.server = new NetUser(0L, new IPEndPoint(IPAddress.Parse(DynamicEnvironment.NowGameServer.host), DynamicEnvironment.NowGameServer.PortPlayServer()), true);
		List<NetUser> clients = this.clients;
		NetUser netUser;
		this.owner = netUser = new NetUser(userSeq, new IPEndPoint(IPAddress.Parse("127.0.0.1"), this.netUdpClient.localIPEndPoint.Port), false);
		clients.Add(netUser);
		this.keepAliveParams = new object[] { keepAliveKEY };
		this.isKeepAliveEnabled = true;
	}
}
