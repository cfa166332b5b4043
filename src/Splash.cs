/*
 * Plays the full-screen intro movie, then fades the first splash image in and back out, and
 * afterwards loads the Intro scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Splash : MonoBehaviour {
	public Image[] splashImages;
	protected float fadeSpeed = 2.0f;
	
    private IEnumerator Start()
    {
		// Waiting on the fade coroutine keeps the scene load until both fades end.
		yield return StartCoroutine(FadeSplash());
		SceneManager.LoadScene(UISceneController.GetSceneName(UISceneController.Scene.Intro));
    }

    private IEnumerator FadeSplash()
    {
		Handheld.PlayFullScreenMovie("googleIntro.mp4", Color.white, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFit);
		
		yield return WaitSecond.Get(0.5f);
		// Alpha rises by fadeSpeed per second, so at 2.0 a full fade takes about half a second.
		while (splashImages[0].color.a < 1.0f)
		{
			// RGB is forced to white on each step, and only alpha changes.
			splashImages[0].color = new Color(1.0f, 1.0f, 1.0f, splashImages[0].color.a + (fadeSpeed * Time.deltaTime));
			yield return WaitSecond.EndOfFrame;
		}
		
		yield return WaitSecond.Get(1.5f);
		while (splashImages[0].color.a > 0.0f)
		{
			splashImages[0].color = new Color(1.0f, 1.0f, 1.0f, splashImages[0].color.a - (fadeSpeed * Time.deltaTime));
			yield return WaitSecond.EndOfFrame;
		}
    }
}
