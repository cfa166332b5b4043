/*
 * Sends chat calls through chatNetHandler from UI actions, and runs a coroutine that posts up to
 * 100 numbered, device-tagged messages 0.1 seconds apart while FixedUpdate holds the scrollbar at
 * zero.
 */
using System.Collections;
using System.Collections.Generic;
using GameLib;
using UnityEngine.UI;
using UnityEngine;
using System;

public class PvpNet_Editor_Scene : MonoBehaviour 
{
	public InputField input;
	public Text txtInput;
	public Text contents;
	public ChatNetHandler chatNetHandler;
	public Scrollbar sb;
	
	bool autoMove;

	int i = 0;

	public void JoinToServers()
	{
		chatNetHandler.Call("JoinToServer", "15156161", chatNetHandler.server);
	}

	public void ChangeChannel()
	{
		chatNetHandler.Call("OnChangeChannel", 1, chatNetHandler.server);		
	}

	public void ChatFocusedUser()
	{
		// Targets every client whose ID differs from the owner's, so the sender is left out.
		chatNetHandler.Call("OnChatFocusedUser", 54, txtInput.text, chatNetHandler.clients.FindAll(client => client.ID != chatNetHandler.owner.ID).ToArray());
	}

	public void AutoSend()
	{
		StartCoroutine("SendTest");
	}

	public void SendChat()
	{
		if(string.IsNullOrEmpty(txtInput.text))
			return;

		chatNetHandler.Call("OnChat", txtInput.text, chatNetHandler.server);
		sb.value = 0.0f;
		
		input.text = string.Empty;
		// Reselecting and activating the field lets the next message be typed without clicking.
		input.Select();
		input.ActivateInputField();		
	}

	IEnumerator SendTest()
	{		
		var deviceID = SystemInfo.deviceUniqueIdentifier;
		var shortDeviceID = deviceID.Substring(0, 5);

		// The counter is a field so StopAuto can zero it; starting from 0, messages are numbered 0
		// to 99.
		while(i < 100)
		{
			autoMove = true;

			var msg = string.Format("<color=#ff0000>[{0}]</color><color=#ffff00>[{1}]</color> - {2}", i, shortDeviceID, DateTime.Now.ToString("u"));

			chatNetHandler.Call("OnChat", msg, chatNetHandler.server);
			i++;
			yield return WaitSecond.Get(0.1f);
		}

		autoMove = false;
		i = 0;
	}

	public void StopAuto()
	{
		StopCoroutine("SendTest");
		i = 0;
		autoMove = false;
	}

	void FixedUpdate()
	{
		if(autoMove)
			sb.value = 0.0f;

		// GetKey is true on every fixed step while Return is held, so SendChat can run repeatedly;
		// its empty-text check skips blank sends.
		if(Input.GetKey(KeyCode.Return))
		{
			SendChat();
		}
	}
}
