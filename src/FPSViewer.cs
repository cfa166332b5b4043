/*
 * Shows a frame count in txtFPS after each second of accumulated frame time and sets the target
 * frame rate to 60. A coroutine counts frames until the object is deactivated, and OnEnable
 * restarts it; when isActive is false the object hides itself instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class FPSViewer : MonoBehaviour
{
	public Text txtFPS;

	private float passedTime = 0.0f;
	private int fpsCount = 0;

	public bool isActive = false;

	void Start()
	{
		Application.targetFrameRate = 60;

		if (isActive)
		{
			gameObject.SetActive(true);
			StartCoroutine(UpdateFPS());
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	void OnEnable()
	{
		if (isActive)
		{
			gameObject.SetActive(true);
			StopAllCoroutines();
			StartCoroutine(UpdateFPS());
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	IEnumerator UpdateFPS()
	{
		while (gameObject.activeSelf)
		{
			if (passedTime >= 1.0f)
			{
				txtFPS.text = string.Format("FPS : {0}", fpsCount);

				fpsCount = 0;
				passedTime = 0.0f;
			}
			else
			{
				++fpsCount;
				passedTime += Time.deltaTime;
			}
			yield return WaitSecond.EndOfFrame;
		}
	}
}
