/*
 * Plays one clip for a pooled sound object. PlaySound stores the pool key and sets clip, loop and
 * volume, then starts a coroutine that waits out the delay, plays and fades. For a non-looping
 * clip it also schedules Stop. Stop hands the object back to SoundManager's pool only when a key
 * is set, and -99 marks no key.
 */
using System.Collections;
using UnityEngine;
using GameLib;

public class SoundPlayer : MonoBehaviour 
{
    [HideInInspector]
    public AudioSource source;

    public int iPoolKey = -99;

    void Awake() 
    {
        source = gameObject.GetorAddComponent<AudioSource>();
    }

    void OnDisable()
    {
		StopAllCoroutines();
        // Cancels a Stop scheduled by PlaySound so it can't fire on a later reuse.
        CancelInvoke("Stop");

        LeanTween.cancel(gameObject);
    }

    public void Stop()
    {
        StopAllCoroutines();

        if (source != null && source.isPlaying)
        {
            source.Stop();
        }

        if (iPoolKey != -99)
        {
            SoundManager.Instance.ReturnToSoundPool(iPoolKey);
            // Resetting the key to -99 stops a second Stop call from returning this object to the
            // pool twice.
            ResetData();
        }
    }

    public void ResetData() 
    {
        StopAllCoroutines();
        iPoolKey = -99;

        source.clip = null;
        source.loop = false;
    }

    public void PlaySound(int poolKey, AudioClip clip, float delayTime = 0.0f, bool loop = false, SoundManager.FadeState state = SoundManager.FadeState.None, float fadeTime = 0.0f) 
    {
        iPoolKey = poolKey;

        if (source == null) 
        { 
            source = gameObject.AddComponent<AudioSource>();
        }
        source.clip = clip;

        source.loop = loop;
        source.volume = GameConfiguration.IsInit() ? GameConfiguration.Instance.GetSfxVolume(true) : 1.0f;

		StartCoroutine(Play(state, delayTime, fadeTime));

        if (!loop)
        {
            // For example, a 0.5 s delay and a 2 s clip schedule Stop at 2.6 s.
            var stopTime = delayTime + clip.length + 0.1f;
            Invoke("Stop", stopTime);
        }
    }

    public void FadeOutEnforce()
    {
        SetFade(false, 1.0f, () => { Stop(); });
    }

	IEnumerator Play(SoundManager.FadeState fadeState, float delayTime, float fadeTime) 
	{
        yield return WaitSecond.Get(delayTime);

		source.Play();

		if (fadeState == SoundManager.FadeState.In)
        {
            SetFade(true, fadeTime);
			// After a fade-in the sound also fades out near its end.
			fadeState = SoundManager.FadeState.Out;
		}
		
		// The fade-out starts fadeTime before the clip ends, e.g. at 2.5 s for a 3 s clip with a
		// 0.5 s fade.
		float length = source.clip.length - fadeTime;
		while(source.time < length)
        {
			yield return WaitSecond.EndOfFrame; 
		}

		if (fadeState == SoundManager.FadeState.Out)
        {
            SetFade(false, fadeTime);
        }
	}

    private void SetFade(bool bFadeIn, float fadeTime, System.Action callback = null)
    {
        // Fades run between 5% and 100% of the configured SFX volume, never down to silence.
        float maxVolume = GameConfiguration.IsInit() ? GameConfiguration.Instance.GetSfxVolume(true) : 1.0f;
        LeanTween.value(gameObject, UpdateVolume, bFadeIn ? 0.05f * maxVolume : maxVolume, bFadeIn ? maxVolume : 0.05f * maxVolume, fadeTime).setOnComplete(callback);
    }

    void UpdateVolume (float value)
    {
        source.volume = value;
    }
}
