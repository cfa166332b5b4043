/*
 * Forwards animation-event calls to the gacha UI, tagged with this receiver's index, and hides its
 * effect object when the sprite sheet finishes.
 */
using UnityEngine;
using GameLib;

public class FxGachaReceiver : MonoBehaviour
{
	public int idx;
	public GameObject objEft;
	public MainUIGacha gachaScript;
	public AnimSpriteSheet animSheet;
	void OnEnable()
	{
		ActiveEft(false);
		animSheet.SetListenner(OnSheetFinished);
	}

	public void SendShowSfx()
	{
		ActiveEft(true);
		// Only receiver index 0 asks the UI to show the particle.
		if (idx == 0)
			gachaScript.OnReceiveShowParticle();
	}

	public void SendShowText()
	{
		gachaScript.OnReceiveAnimationTrigger(idx);
	}

	void ActiveEft(bool bActive)
	{
		objEft.SetActive(bActive);
	}

	void OnSheetFinished()
	{
		ActiveEft(false);
	}
}
