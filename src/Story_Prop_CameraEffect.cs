/*
 * Coroutines that tint the full-screen fadeImage by changing its alpha a fixed 0.1 on each frame,
 * so their length follows frame count rather than seconds. Callers run them with StartCoroutine.
 * Only FadeLight turns the object on and off itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Story_Prop_CameraEffect : MonoBehaviour 
{
	public Image fadeImage;	
	public bool Turn
	{
		set
		{
			if (true == value) 
			{
				gameObject.SetActive (value);
			}
			else
			{
				gameObject.SetActive (value);
			}
		}
	}


	public IEnumerator FadeInOut()
	{
		float lTime = 0f;
		while (lTime < 2f) 
		{
			fadeImage.color = new Color (0f, 0f, 0f, Mathf.PingPong (lTime, 1));
			yield return WaitSecond.EndOfFrame;
			lTime = lTime + 0.1f;
		}
		fadeImage.color = new Color (0f, 0f, 0f, 0f);
	}

	public IEnumerator FadeLight(Color pColor)
	{
		Turn = true;
		float lTime = 0f;
		while (lTime <= 2f) 
		{
			// The caller's colour is kept, and only its alpha pulses.
			fadeImage.color = new Color (pColor.r, pColor.g, pColor.b, Mathf.PingPong (lTime, 1));
			yield return WaitSecond.EndOfFrame;
			lTime = lTime + 0.1f;
		}
		Turn = false;
	}

	public IEnumerator FadeIn()
	{
		float lTime = 0f;
		while (lTime <= 1f) 
		{
			fadeImage.color = new Color (0f, 0f, 0f, lTime);
			yield return WaitSecond.EndOfFrame;
			lTime = lTime + 0.1f;
		}
		fadeImage.color = new Color (0f, 0f, 0f, 1f);
	}

	public IEnumerator FadeOut()
	{
		float lTime = 1f;
		while (lTime >= 0f) 
		{
			// Counts alpha down from 1 while it stays non-negative.
			fadeImage.color = new Color (0f, 0f, 0f, lTime);
			yield return WaitSecond.EndOfFrame;
			lTime = lTime - 0.1f;
		}
	}
}
