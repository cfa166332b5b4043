/*
 * A Unity component that sends named commands with parameter lists through netUdpClient, using the
 * owner's user_seq, and tracks link health with keep-alives. Enabling isKeepAliveEnabled schedules
 * SendKeepAlive every five seconds to the server and to flagged clients. keepalive(NetMessage)
 * refreshes a timestamp that isNetAlive checks against a 20-second window. Every Call overload
 * funnels into one core Call, which needs owner set and otherwise reports through NetUDP_Error.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameLib
{
	public class NetUDPHandler : MonoBehaviour
	{
		public NetUDPClient netUdpClient;
		public NetUser server = null;
		public NetUser owner = null;
		public List<NetUser> clients = new List<NetUser>();

		bool keepAliveEnable = false;
		// 20초 내에 KeepAlive가 오면 네트워크가 정상, 그렇지 않으면 네트워크 문제
		public object[] keepAliveParams = null;
		public bool isNetAliveForEditor = true;
		float latestKeepAliveUpdate = 0f;

		public bool isKeepAliveEnabled
		{
			get {
				return keepAliveEnable;
			}
			// Enabling stamps the current time so isNetAlive starts true, and the IsInvoking check
			// stops repeated enables from stacking a second schedule, whose first send comes after
			// one second. Disabling zeroes the stamp and cancels the schedule.
			set {
				keepAliveEnable = value;

				if (isKeepAliveEnabled) {
					latestKeepAliveUpdate = Time.realtimeSinceStartup;

					if (IsInvoking("SendKeepAlive") == false) {
						InvokeRepeating("SendKeepAlive", 1f, 5f);
					}
				}
				else {
					latestKeepAliveUpdate = 0f;

					if (IsInvoking("SendKeepAlive")) {
						CancelInvoke("SendKeepAlive");
					}
				}
			}
		}

		public void SendKeepAlive(){
			// The recipient list is rebuilt on each tick from whoever is flagged isKeepAlive at
			// that moment, and an empty list is still passed on to Call.
			List<NetUser> temp = new List<NetUser>(); 
			if (server != null && server.isKeepAlive) {
				temp.Add(server);
			}
			for (int i = 0, cnt = clients.Count; i < cnt; i++) { if (clients[i].isKeepAlive) { temp.Add(clients[i]); } }
			if (keepAliveParams != null && keepAliveParams.Length > 0) {
				Call("keepalive", keepAliveParams, temp.ToArray());
			}
			else{
				Call("keepalive", temp.ToArray());
			}
			isNetAliveForEditor = isNetAlive;
		}

		public string GetEmergencyPort()
		{
			// Unity's integer Random.Range excludes its upper bound, so the result is one of 44177
			// to 44185.
			return Random.Range(44177, 44186).ToString();
		}

		public bool isNetAlive
		{
			get {
				// With the last stamp at 100 s, 118 s reads alive and 121 s does not. After
				// disabling the stamp is 0, so this reads true only in the first 20 s since
				// startup.
				return (Time.realtimeSinceStartup - latestKeepAliveUpdate) <= 20f;
			}
		}

		public virtual void keepalive(NetMessage pNetMsg)
		{
			// An override that skips this base call leaves isNetAlive to expire.
			latestKeepAliveUpdate = Time.realtimeSinceStartup;
		}

		/// <summary>
		/// These fixed-arity overloads box their arguments into an array in order. Through
		/// NetUser's implicit array conversion, a single NetUser also fits pSendNetUsers.
		/// </summary>
		public void Call(string pCmd, object pParam1, NetUser[] pSendNetUsers)
		{
			Call(pCmd, new object[] { pParam1 }, pSendNetUsers);
		}

		public void Call(string pCmd, object pParam1, object pParam2, NetUser[] pSendNetUsers)
		{
			Call(pCmd, new object[] { pParam1, pParam2 }, pSendNetUsers);
		}

		public void Call(string pCmd, object pParam1, object pParam2, object pParam3, NetUser[] pSendNetUsers)
		{
			Call(pCmd, new object[] { pParam1, pParam2, pParam3 }, pSendNetUsers);
		}

		public void Call(string pCmd, object pParam1, object pParam2, object pParam3, object pParam4, NetUser[] pSendNetUsers)
		{
			Call(pCmd, new object[] { pParam1, pParam2, pParam3, pParam4 }, pSendNetUsers);
		}

		public void Call(string pCmd, object pParam1, object pParam2, object pParam3, object pParam4, object pParam5, NetUser[] pSendNetUsers)
		{
			Call(pCmd, new object[] { pParam1, pParam2, pParam3, pParam4, pParam5 }, pSendNetUsers);
		}

		public void Call(string pCmd, object pParam1, object pParam2, object pParam3, object pParam4, object pParam5, object pParam6, NetUser[] pSendNetUsers)
		{
			Call(pCmd, new object[] { pParam1, pParam2, pParam3, pParam4, pParam5, pParam6 }, pSendNetUsers);
		}

		public void Call(string pCmd, object pParam1, object pParam2, object pParam3, object pParam4, object pParam5, object pParam6, object pParam7, NetUser[] pSendNetUsers)
		{
			Call(pCmd, new object[] { pParam1, pParam2, pParam3, pParam4, pParam5, pParam6, pParam7 }, pSendNetUsers);
		}

		public void Call(string pCmd, object pParam1, object pParam2, object pParam3, object pParam4, object pParam5, object pParam6, object pParam7, object pParam8, NetUser[] pSendNetUsers)
		{
			Call(pCmd, new object[] { pParam1, pParam2, pParam3, pParam4, pParam5, pParam6, pParam7, pParam8 }, pSendNetUsers);
		}

		public void Call(string pCmd, object pParam1, object pParam2, object pParam3, object pParam4, object pParam5, object pParam6, object pParam7, object pParam8, object pParam9, NetUser[] pSendNetUsers)
		{
			Call(pCmd, new object[] { pParam1, pParam2, pParam3, pParam4, pParam5, pParam6, pParam7, pParam8, pParam9 }, pSendNetUsers);
		}

		public void Call(string pCmd, object pParam1, object pParam2, object pParam3, object pParam4, object pParam5, object pParam6, object pParam7, object pParam8, object pParam9, object pParam10, NetUser[] pSendNetUsers)
		{
			Call(pCmd, new object[] { pParam1, pParam2, pParam3, pParam4, pParam5, pParam6, pParam7, pParam8, pParam9, pParam10 }, pSendNetUsers);
		}

		public void Call(string pCmd, object pParam1, object pParam2, object pParam3, object pParam4, object pParam5, object pParam6, object pParam7, object pParam8, object pParam9, object pParam10, object pParam11, NetUser[] pSendNetUsers)
		{
			Call(pCmd, new object[] { pParam1, pParam2, pParam3, pParam4, pParam5, pParam6, pParam7, pParam8, pParam9, pParam10, pParam11 }, pSendNetUsers);
		}

		public void Call(string pCmd, NetUser[] pSendNetUsers)
		{
			Call(pCmd, new object[] { }, pSendNetUsers);
		}

		public void Call(string pCmd, NetUser[] pSendNetUsers, params object[] param)
		{
			// A null params array becomes an empty one, so the core Call always gets an array.
			if (param != null)
			{
				Call(pCmd, param, pSendNetUsers);
			}
			else
			{
				Call(pCmd, new object[] { }, pSendNetUsers);
			}
		}

		public void Call(string pCmd, object[] pParams, NetUser[] pSendNetUsers)
		{
			// owner must be assigned before any send, because its user_seq is the first argument
			// to SendTo.
			if (owner != null)
			{
				netUdpClient.SendTo(owner.user_seq, pCmd, pParams, pSendNetUsers);
			}
			else
			{
				NetUDP_Error(GameLib.UDP_ERROR_CODE.NOT_INIT_SENDER, "Not init sender");
			}
		}

		public void CallFine(string pCmd, byte[] pParams, NetUser[] pSendNetUsers)
		{
			// Each byte goes into its own object slot, so a byte array is sent as that many
			// separate parameters; for example, {1,2,3} becomes three.
			object[] sendParams = new object[pParams.Length];

			int i = 0;
			while (i < pParams.Length)
			{
				sendParams[i] = pParams[i];
				i++;
			}

			if (owner != null)
			{
				netUdpClient.SendTo(owner.user_seq, pCmd, sendParams, pSendNetUsers);
			}
			else
			{
				NetUDP_Error(GameLib.UDP_ERROR_CODE.NOT_INIT_SENDER, "Not init sender");
			}
		}

		/// <summary>
		/// This is empty by default, so errors such as a missing owner pass silently unless a
		/// subclass overrides it.
		/// </summary>
		public virtual void NetUDP_Error(UDP_ERROR_CODE pCode, string pErrorDesc)
		{

		}
	}
}
