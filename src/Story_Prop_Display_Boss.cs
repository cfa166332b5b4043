/*
 * Shows a boss nickname banner. Show fills in the text, plays the attached Animation and moves its
 * clip along by hand, then holds for two more seconds. Setting Turn to false destroys the object
 * as well as hiding it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Story_Prop_Display_Boss : MonoBehaviour 
{
	public Text bossNickname;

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
				DestroyImmediate (gameObject);
			}
		}
	}
		
	/// <summary>
	/// 애니메이션을 끝까지 진행한 뒤 2초 동안 대기함.
	/// </summary>
	public IEnumerator Show(string pBossNickname)
	{
		Animation lAnim = GetComponent<Animation> ();
		bossNickname.text = pBossNickname;

		string lClipName;
		float lLength;
		float lElapsedTime;

		lAnim.Play ();
		lClipName = lAnim.clip.name;
		lLength = lAnim.clip.length;
		lElapsedTime = 0f;
		while (lElapsedTime <= lLength) 
		{
			lElapsedTime += Time.unscaledDeltaTime;
			// Setting the clip time from unscaledDeltaTime keeps the animation running even when
			// Time.timeScale is zero.
			lAnim [lClipName].time = lElapsedTime;
			yield return WaitSecond.EndOfFrame;
		}

		// lElapsedTime carries on from the clip length, so this loop adds two unscaled seconds.
		while (lElapsedTime <= lLength + 2f) 
		{
			lElapsedTime += Time.unscaledDeltaTime;
			yield return WaitSecond.EndOfFrame;
		}
	}
}
