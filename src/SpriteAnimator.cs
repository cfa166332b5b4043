/*
 * Plays a frame-by-frame animation on a UI Image by swapping sprites from frameList at
 * framePerSecond, restarting from the first frame each time the component is enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

//스프라이트 이미지 변환으로 스프라이트 애니메이션
public class SpriteAnimator : UIBehaviour
{
	public Image frameHolder;
	public Sprite[] frameList;
	public float framePerSecond;
	private int frameCurrent;
	private float frameCounter;
	public bool loop = true;

	protected override void OnEnable()
	{
		frameCurrent = 0;
		frameCounter = 0;

		StartCoroutine("Calcaulate");
	}

	protected override void OnDisable()
	{
		StopCoroutine("Calcaulate");
	}

	private IEnumerator Calcaulate()
	{
		while(true)
		{
			// Unscaled time keeps the animation running when Time.timeScale is 0; at 12 fps the
			// counter gains 12 per second.
			frameCounter += Time.unscaledDeltaTime * framePerSecond;

			int frameNum = Mathf.RoundToInt(frameCounter);

			if(frameCurrent != frameNum)
			{
				frameCurrent = frameNum;

				// Past the last frame: a non-looping clip holds the last sprite and ends, and a
				// looping one resets both counter and index to 0.
				if(frameCurrent >= frameList.Length)
				{
					if(!loop)
					{
						frameCurrent = frameList.Length - 1;
						UpdateHolder();
						yield break;
					}
					frameCurrent = 0;
					frameCounter = 0;
				}

				UpdateHolder();
			}

			yield return null;
		}
	}

	private void UpdateHolder()
	{
		frameHolder.sprite = frameList[frameCurrent];
	}
}
