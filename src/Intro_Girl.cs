/*
 * Plays a looping blink on the eye by stepping the eye material's texture offset through four
 * frames. The loop opens the frames, holds them, closes them in reverse, and then waits a random
 * pause. Enabling the object restarts the loop from the open-eye offset, and disabling it stops
 * the loop.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Intro_Girl : MonoBehaviour
{
	private Vector2[] aniKeys = new Vector2[]{new Vector2(0, 0), new Vector2(0.27f, 0f), new Vector2(0.273f, 0.176f), new Vector2(0.44f, 0f)};
	public MeshRenderer eyeRenderer;

	void OnEnable()
	{
		StopAllCoroutines();
		// The stop before the start keeps a single blink loop running per enable.
		StartCoroutine(RunEye());
	}
	
	void OnDisable()
	{
		StopAllCoroutines();
	}

	private IEnumerator RunEye()
	{
		eyeRenderer.material.mainTextureOffset = Vector2.zero;
		// Each pause is a random float between 3 and 5 seconds.
		yield return WaitSecond.Get(UnityEngine.Random.Range(3.0f,5.0f));

		while(true)
		{
			int Length = 4;
			for(int i=0;i<Length;i++)
			{
				eyeRenderer.material.mainTextureOffset = aniKeys[i];
				yield return WaitSecond.Get(0.04f);
			}

			yield return WaitSecond.Get(1.0f);

			int SubCnt = 3;
			// The reverse pass shows frames 3, 2, 1, 0, so the held frame repeats. One blink lasts
			// 4×0.04 + 1 + 4×0.04 = 1.32 seconds.
			for(int i=SubCnt;i>=0;i--)
			{
				eyeRenderer.material.mainTextureOffset = aniKeys[i];
				yield return WaitSecond.Get(0.04f);
			}

			eyeRenderer.material.mainTextureOffset = Vector2.zero;
			yield return WaitSecond.Get(UnityEngine.Random.Range(3.0f,5.0f));
		}
	}
}
