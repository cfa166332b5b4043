/*
 * Runs the in-game pause panel. Enabling it pauses the MusicStation. Continue either resumes at
 * once or plays a beat-timed countdown first, and Exit hands control to a callback the caller
 * supplies. Callers register the ready, end and exit callbacks through the setters. The flag set
 * in OnEnable decides whether Continue calls Pause again and whether the countdown runs.
 */
using System.Collections;
using System.Collections.Generic;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class InGamePause_UI : MonoBehaviour {
	public delegate void OnButtonCallback();


	public Animation aniContinue;
	public Image[] continueIMG;	
	public GameObject continueUI;
	public GameObject PauseObj;
	public GameObject tutorialSkipMent;

	public Button btnContinue;
	public Button btnExit;

	private OnButtonCallback	callbackContinueReady = null;
	private OnButtonCallback	callbackContinueEnd   = null;
	private OnButtonCallback	callbackExit = null ;
	private bool				_isClosing	= false;
	public bool IsClosing
	{
		get
		{
			return _isClosing;
		}
	}
	
	private bool	bTutorialSkip = false;
	/// <summary>
	/// True only when OnEnable issued the Pause call, and both continue paths repeat that call only
	/// under this flag.
	/// </summary>
	private bool	bIsOriginStationPause = false;


	void OnEnable()
	{
		continueUI.SetActive( false );
		
		_isClosing = false;
		
		// Tutorial skip mode holds when a tutorial manager is active in phase A1. In that mode the
		// panel grows to 350 high and the skip text is shown.
		bTutorialSkip = UISceneController.Instance.isTutorialMgr() && UISceneController.Instance.Tutorial.nowPhase == TutorialMgr.Phase.A1;
		
		RectTransform rectTransform = PauseObj.GetComponent<RectTransform>();
		Vector2 v = PauseObj.GetComponent<RectTransform>().sizeDelta;
		rectTransform.sizeDelta = new Vector2(v.x,bTutorialSkip ? 350 : 310);
		
		StopAllCoroutines();
		
		if( tutorialSkipMent != null )
			tutorialSkipMent.SetActive( bTutorialSkip );
		
        MusicStation musicStation = FindObjectOfType<MusicStation>();
        // In tutorial skip mode the station is paused only if it is not already paused. Outside
        // it, any station found is paused.
        bIsOriginStationPause = musicStation != null && (!bTutorialSkip || (bTutorialSkip && !musicStation.isPaused));
		if( bIsOriginStationPause )
		{
			musicStation.Pause();
		}

		PauseObj.SetActive( true );
	}

	public void SetContinueFirstListener( OnButtonCallback pCallback ) 
	{	
		callbackContinueReady = pCallback ;
	}

	public void SetContinueListener( OnButtonCallback pCallback ) 
	{	
		callbackContinueEnd = pCallback ;
	}

	public void SetExitListenner( OnButtonCallback pCallback ){
		callbackExit = pCallback ;
	}

	protected virtual void Start()
	{	
		// Listeners are added once in Start rather than in OnEnable, so re-enabling the panel does
		// not register them twice.
		btnContinue.onClick.AddListener(ButtonEvent_Continue);
		btnExit.onClick.AddListener(ButtonEvent_Exit);
	}

	IEnumerator ShowContinueUI()
	{
		MusicStation musicStation = FindObjectOfType<MusicStation>();
		float beat = musicStation.musicInfo.beat;

		PauseObj.SetActive( false );
		continueUI.SetActive( true );
		
		yield return WaitSecond.EndOfFrame;
		
		// Five steps, 4 down to 0, each last about one beat of unscaled time, so a beat of 0.5
		// makes a countdown of roughly 2.5 seconds.
		for( var pStep = 4; pStep > -1 ; pStep-- )
		{
			yield return StartCoroutine(ShowContinueNumber(pStep, beat ));
			yield return WaitSecond.EndOfFrame;
		}

		continueIMG[0].gameObject.SetActive(false);
		// This is the same Pause call OnEnable made. The station is not null-checked because this
		// coroutine only starts when OnEnable found one.
		musicStation.Pause();
		gameObject.SetActive( false );
		if(callbackContinueEnd != null)
			callbackContinueEnd();
	}

	IEnumerator ShowContinueNumber(int pStep, float beat)
	{
		// Step 4 plays the looping animation and step 3 hides it. Steps 2 to 0 hide the previous
		// image before showing their own, so continueIMG needs indices 0 to 3.
		switch( pStep )
		{
		case 0:
			continueIMG[pStep+1].gameObject.SetActive(false);
			continueIMG[pStep].gameObject.SetActive(true);
			LeanTween.scale(continueIMG[pStep].gameObject, new Vector3(0.3f,0.3f,0.3f),0.2f).setEase(LeanTweenType.punch).setIgnoreTimeScale(true);
			break;
		case 4:
			aniContinue.gameObject.SetActive(true);
			StartCoroutine(ShowContinueAnimation());			
			break;
		case 3:
			aniContinue.gameObject.SetActive(false);
			continueIMG[pStep].gameObject.SetActive(true);
			LeanTween.scale(continueIMG[pStep].gameObject, new Vector3(0.3f,0.3f,0.3f),0.2f).setEase(LeanTweenType.punch).setIgnoreTimeScale(true);
			break;
		case 2:
			continueIMG[pStep+1].gameObject.SetActive(false);
			continueIMG[pStep].gameObject.SetActive(true);			
			LeanTween.scale(continueIMG[pStep].gameObject, new Vector3(0.3f,0.3f,0.3f),0.2f).setEase(LeanTweenType.punch).setIgnoreTimeScale(true);
			break;
		case 1:
			continueIMG[pStep+1].gameObject.SetActive(false);
			continueIMG[pStep].gameObject.SetActive(true);			
			LeanTween.scale(continueIMG[pStep].gameObject, new Vector3(0.3f,0.3f,0.3f),0.2f).setEase(LeanTweenType.punch).setIgnoreTimeScale(true);
			break;
		}

		float c = beat;
		
		// Unscaled time keeps the wait independent of Time.timeScale.
		while(c > 0)
		{
			c -= Time.unscaledDeltaTime;
			yield return WaitSecond.EndOfFrame;
		}
	}

	IEnumerator ShowContinueAnimation()
	{
		float c = 0;

		while(aniContinue.gameObject.activeSelf)
		{
			
		// PingPong keeps the sampled time between 0.6 and 1.5 seconds, and the loop ends once step
		// 3 deactivates the animation object.
		aniContinue.clip.SampleAnimation( aniContinue.gameObject, 0.6f + Mathf.PingPong( c, 0.9f ) );
		c += Time.unscaledDeltaTime;
			
			yield return WaitSecond.EndOfFrame;
		}
	}

	//----------------------------------------------------------------------
	private void ButtonEvent_Continue()
	{
		// 시간 후에 켜져야 함

		if( (continueUI != null ) && bIsOriginStationPause )
		{
			_isClosing = true;
			// callbackContinueReady fires right away, while callbackContinueEnd waits until the
			// countdown ends and the panel is disabled.
			StartCoroutine( "ShowContinueUI" ) ;
			if( callbackContinueReady != null ) 										
				callbackContinueReady() ;
			return;
		}
		
		// Without the countdown the panel closes at once and repeats Pause only if it paused the
		// station itself.
		MusicStation musicStation = FindObjectOfType<MusicStation>();
        if( musicStation != null && bIsOriginStationPause )
		{
            musicStation.Pause();
		}

		gameObject.SetActive(false);

		if(callbackContinueEnd != null)
			callbackContinueEnd();
    }
	//----------------------------------------------------------------------
	private void ButtonEvent_Exit()
	{
		// Exit only invokes the callback; this method neither hides the panel nor touches the
		// station.
		if( callbackExit != null ){													
			callbackExit() ;
		}

	}

}
