/*
 * Runs a tutorial phase as a chain of coroutine states. OnEnable loads the phase's tutorial table,
 * sets the state to INIT and calls SetState to start it. Each STATE_ method plays its tutorial
 * step through TutorialSupport, then waits frame by frame until the state changes. Most steps pass
 * a SetState call as the completion callback, so INTRO leads to GRADE_INFO, GRADE_CONFIRM,
 * GRADE_ADVANCE and GRADE_RESULT. GRADE_RESULT instead polls for an open PopAdvanceGrade popup
 * before moving to TUTO3_END, whose callback marks the tutorial done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class Tutorial_A3 : ControllerBase<A3>
{
	/// <summary>
	/// Counts one-second polls in GRADE_RESULT, so 30 polls give roughly 30 seconds before it stops
	/// checking for the popup.
	/// </summary>
	static readonly float	LIMIT_TIMEOUT	= 30.0f;

	TutorialSupport		tutoSupport;


	public Tutorial_A3()
	{
	}

	protected override void OnEnable()
	{
		// TutorialSupport must sit on the same GameObject, and its table is loaded before any
		// state plays a step.
		tutoSupport = GetComponent<TutorialSupport>();
		tutoSupport.LoadTutoTable(TutorialMgr.Phase.A3);

		currentState = A3.INIT;
		base.OnEnable();
		SetState( A3.INIT );
	}


	/***********************************************************************************************************
	 * INIT
	 ***********************************************************************************************************/
	IEnumerator STATE_INIT()
	{
		tutoSupport.uiCtrl.SetCamRender( true, Tutorial_UI.CanvasName.DIC );
		tutoSupport.TutoInit();
		SetState( A3.INTRO );

		// SetState(INTRO) has already been called above, so this loop ends once the state has
		// moved on.
		while ( currentState == A3.INIT )
			yield return WaitSecond.EndOfFrame;
	}

	/***********************************************************************************************************
	 * INTRO
	 ***********************************************************************************************************/
	readonly Vector2 HORDER_SIZE_NORMAL	= new Vector2(790, 214);
	IEnumerator STATE_INTRO()
	{
		// The state's integer value selects the tutorial step, and TutoPlay's callback moves the
		// flow to GRADE_INFO.
		yield return StartCoroutine(this.tutoSupport.TutoPlay((int)this.currentState, new Vector2(700, 214), () => SetState(A3.GRADE_INFO), default(Vector4), Vector2.up));

		while ( this.currentState == A3.INTRO )
			yield return WaitSecond.EndOfFrame;
	}


	/***********************************************************************************************************
	 * GRADE_INFO
	 ***********************************************************************************************************/
	IEnumerator STATE_GRADE_INFO()
	{
		yield return StartCoroutine(this.tutoSupport.TutoPlay((int)this.currentState, HORDER_SIZE_NORMAL, () => SetState(A3.GRADE_CONFIRM), default(Vector4), Vector2.up));

		while ( this.currentState == A3.GRADE_INFO )
			yield return WaitSecond.EndOfFrame;
	}


	/***********************************************************************************************************
	 * GRADE_CONFIRM
	 ***********************************************************************************************************/
	IEnumerator STATE_GRADE_CONFIRM()
	{
		yield return StartCoroutine(this.tutoSupport.TutoPlay((int)this.currentState, new Vector2(880, 214), () => SetState(A3.GRADE_ADVANCE), default(Vector4), Vector2.up));

		while ( this.currentState == A3.GRADE_CONFIRM )
			yield return WaitSecond.EndOfFrame;
	}


	/***********************************************************************************************************
	 * GRADE_ADVANCE
	 ***********************************************************************************************************/
	IEnumerator STATE_GRADE_ADVANCE()
	{
		yield return StartCoroutine(this.tutoSupport.TutoPlay((int)this.currentState, HORDER_SIZE_NORMAL, () => SetState(A3.GRADE_RESULT), default(Vector4), Vector2.up));

		while ( this.currentState == A3.GRADE_ADVANCE )
			yield return WaitSecond.EndOfFrame;
	}

	/***********************************************************************************************************
	 * GRADE_RESULT
	 ***********************************************************************************************************/
	IEnumerator STATE_GRADE_RESULT()
	{
		// No callback is passed here, so this state advances only through the popup check below.
		yield return StartCoroutine(this.tutoSupport.TutoPlay((int)this.currentState, HORDER_SIZE_NORMAL));

		float		timeout		= 0;
		bool		isPopupOpen	= false;

		// 타임아웃처리
		while ( timeout < Tutorial_A3.LIMIT_TIMEOUT )
		{
			isPopupOpen	= SingletonWithMono<PopupManager>.Instance.IsOpendedPopupByType<PopAdvanceGrade>();

			if ( isPopupOpen )
			{
				// One frame passes after the popup is seen before switching to TUTO3_END.
				yield return WaitSecond.EndOfFrame;
				SetState( A3.TUTO3_END );
				yield break;
			}

			// Adds 1 per one-second wait. After 30 polls with no popup the loop exits, and the
			// state can then change only from elsewhere.
			timeout++;
			yield return WaitSecond.Get( 1.0f );
		}

		while ( this.currentState == A3.GRADE_RESULT )
			yield return WaitSecond.EndOfFrame;
	}

	/***********************************************************************************************************
	 * TUTO3_END
	 ***********************************************************************************************************/
	IEnumerator STATE_TUTO3_END()
	{
		// When this last step completes, the callback reports the tutorial as done through
		// UISceneController.
		yield return StartCoroutine(
			tutoSupport.TutoPlay((int)currentState, HORDER_SIZE_NORMAL, () =>
				{ UISceneController.Instance.Tutorial.Done(); }, default(Vector4), Vector2.up));

		while ( currentState == A3.TUTO3_END )
			yield return WaitSecond.EndOfFrame;
	}
}
