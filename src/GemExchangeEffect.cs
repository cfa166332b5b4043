/*
 * Plays a one-shot gem or ring-material exchange animation that ends with an explosion flash, then
 * runs the caller's callback and destroys itself. InitGemData textures the gems, locks back
 * navigation and starts the ShowSfx coroutine. The skip button or the end of ShowSfx leads to
 * EffectFinish. OnDisable restores back navigation when the object is destroyed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using GameLib;

public class GemExchangeEffect : MonoBehaviour
{
	public delegate void OnCompleteCallBack();
	private OnCompleteCallBack onCompleteCallBack = null;

	public Animation gemAni;
	public Animation explosionAni;
	public Animator elecAnimator;
	public Image imgBg;
	public Button btnSkip;

	private Material mat = null;

	public MeshRenderer[] objGems;

	void OnDisable()
	{
		UISceneController.Instance.IsAllowMoveBack = true;
		StopCoroutine("ShowSfx");
	}

	public void InitGemData(UIHelper.ObtainType type, string key, OnCompleteCallBack callback)
	{
		UISceneController.Instance.IsAllowMoveBack = false;
		onCompleteCallBack = callback;
		gameObject.SetActive(true);

		btnSkip.onClick.RemoveAllListeners();
		btnSkip.onClick.AddListener(() =>
			{
				OnSkip();
			});

		string path = UIHelper.GetIconPath(((type == UIHelper.ObtainType.ringmt) ? UIHelper.ICO.ringMaterial : UIHelper.ICO.gem), key);
		// One material instance, taken from the first gem, is shared by every gem so a single tint
		// change affects them all.
		mat = objGems[0].GetComponent<MeshRenderer>().material;
		mat.mainTexture = ResourceManager.LoadTextureICO(path);
		mat.SetColor("_TintColor", Color.gray);
		UpdateMaterial();
		StopCoroutine("ShowSfx");

		StartCoroutine("ShowSfx");
	}

	IEnumerator ShowSfx()
	{
		// The gem animation and deltaTime would not advance if the time scale had been left at
		// zero.
		Time.timeScale = 1.0f;

		if (!gemAni.isPlaying)
		{
			gemAni.Rewind();
			gemAni.Play();
		}

		AnimationState gemAnimState = gemAni[gemAni.name];

		SingletonWithMono<SoundManager>.Instance.PlaySfx(SoundManager.SfxName.compose);

		// The stages are timed by the gem clip's own time rather than wall-clock seconds.
		while (gemAnimState.time < 2.0f)
		{
			yield return WaitSecond.EndOfFrame;
		}

		// The alpha is reduced by the previous frame's delta, so the gray tint fades from alpha 1
		// while the clip runs from 2 to 3 seconds.
		float deltaTime = Time.deltaTime;
		Color newColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);

		while (gemAnimState.time < 3.0f)
		{
			newColor.a -= deltaTime;
			deltaTime = Time.deltaTime;
			mat.SetColor("_TintColor", newColor);
			UpdateMaterial();
			yield return WaitSecond.EndOfFrame;
		}

		while (gemAnimState.time < 4.1f)
		{
			yield return WaitSecond.EndOfFrame;
		}

		explosionAni.gameObject.SetActive(true);

		LeanTween.color(imgBg.rectTransform, Color.white, 0.5f).setEase(LeanTweenType.easeOutSine);
		// The background flashes to white over 0.5 s, then fades to transparent over the next 0.5
		// s.
		LeanTween.color(imgBg.rectTransform, new Color(1.0f, 1.0f, 1.0f, 0.0f), 0.5f).setEase(LeanTweenType.easeOutSine).setDelay(0.5f);
		yield return WaitSecond.EndOfFrame;

		while (explosionAni.isPlaying)
		{
			yield return null;
		}

		explosionAni.gameObject.SetActive(false);
		mat.SetColor("_TintColor", Color.gray);
		EffectFinish();
	}

	void OnSkip()
	{
		SingletonWithMono<SoundManager>.Instance.StopSfxSoundEnForce(SoundManager.SfxName.compose);
		LeanTween.cancel(imgBg.gameObject);
		EffectFinish();
	}

	void EffectFinish()
	{
		if (onCompleteCallBack != null)
			onCompleteCallBack();

		// Destroying the object disables it, so OnDisable re-enables back navigation and stops the
		// coroutine.
		DestroyImmediate(gameObject);
	}

	void UpdateMaterial()
	{
		for (int i = 0; i < objGems.Length; ++i)
			objGems[i].material = mat;
	}
}
