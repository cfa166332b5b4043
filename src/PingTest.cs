/*
 * Requests a fixed gate URL in an endless loop, 0.1 s apart. Any error or unfinished request
 * pauses the editor through Debug.Break. Successes are counted, and the developer console is
 * cleared after every 1000 of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using GameLib;

public class PingTest : MonoBehaviour
{
	int msgCount;

	void Start()
	{
		StartCoroutine(TestPing());
	}


	IEnumerator TestPing()
	{

		while (true)
		{
			var www = new WWW("http://203.0.113.10:2831/gate.php?os=A");
			yield return www;

			if (www.isDone)
			{

				if (String.IsNullOrEmpty(www.error))
				{
					msgCount++;
					if (msgCount > 1000)
					{
						Debug.ClearDeveloperConsole();
						msgCount = 0;
					}
				}
				else {
					Debug.Break();
				}
			}
			else
			{
				Debug.Break();
			}

			// Releases each request before the next loop creates a new one.
			www.Dispose();
			yield return WaitSecond.Get(0.1f);
		}
	}


}
