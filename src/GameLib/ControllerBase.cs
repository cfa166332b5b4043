/*
 * Drives a state machine: Start loops forever, running the coroutine named STATE_ plus the current
 * state's text and waiting for it to end, while SetState saves the old state and sets
 * isStateChanged, which the loop clears before each run.
 */
using UnityEngine;
using System.Collections;
using GameLib;

namespace GameLib
{
	public class ControllerBase<T> : MonoBehaviour
	{
		[System.NonSerializedAttribute]
		public T preState;
		public T currentState;
		public bool isStateChanged;
		public bool isAlive;

		protected virtual void OnEnable()
		{}
		
		protected virtual void OnDisable()
		{
			StopAllCoroutines();
			isAlive = false;
		}

		protected virtual IEnumerator Start()
		{
			while(true)
			{
				isStateChanged = false;
				yield return StartCoroutine(string.Format("STATE_{0}", currentState.ToString()));
			}
		}
			
		protected void SetState(T p_State)
		{
			SetState(p_State, false);
		}

		protected void SetState(T p_State, bool p_isForce)
		{
			if (!currentState.Equals (p_State) || p_isForce) 
			{
				preState = currentState;
				currentState = p_State;
				isStateChanged = true;
			}
		}

		protected void BackState()
		{
			SetState (preState, false);
		}
	}
}
