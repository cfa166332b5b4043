/*
 * Coroutine helper that waits for the given duration through WaitSecond.Get, then invokes the
 * supplied callback once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

namespace CommonUtility
{
	public class EnumeratorUtility
	{
		public static IEnumerator WaitForSecond(Action act, float duration)
		{
			yield return WaitSecond.Get(duration);
			act();
		}
	}
}
