/*
 * Shows a decoration background sprite looked up by id and, when its table row names an effect
 * prefab other than "0", spawns that effect as a child scaled to the background's height. SetData
 * replaces any earlier effect, StartEfeectMoveCheck optionally starts a coroutine that hides the
 * effect while it moves, and disabling the component destroys the effect.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class AvatarBackground : MonoBehaviour
{
	public Image imgBg;
	public RectTransform rectBg;
	
	private GameObject objEffect;
	
	private static readonly int ORIGIN_BG_HEIGHT = 592;
	private static readonly float HIDE_EFFECT_VALUE = 2.8f;
	
	private void OnDisable()
	{
		ResetEffect();
	}
	
	public void SetData(string pBgId, bool pIsSingle, bool pIsNormalSize = true)
	{
		// An empty or null id skips the table lookup, so the sprite loader is called with a null
		// param.
		GameLib.DecoBackgroundParam param = !string.IsNullOrEmpty(pBgId) ? GameLib.NetTable.GetDecoBackgroundParamDecoID(pBgId) : null;
		imgBg.sprite = GameLib.ResourceManager.LoadDecoBackgroundSprite(param, pIsNormalSize, pIsSingle);
		
		ResetEffect();
		if (param != null && !string.IsNullOrEmpty(param.effect_prefab))
		{
			// The value "0" in effect_prefab means no effect is spawned.
			if (!param.effect_prefab.Equals("0"))
			{
				objEffect = Instantiate(GameLib.ResourceManager.LoadDecoEffect(param.effect_prefab), transform);
				Transform effectTargetTransform = objEffect.transform;
				// Scales the effect by the background height over 592; a height of 296 halves the
				// prefab's scale.
				effectTargetTransform.localScale = effectTargetTransform.localScale * (rectBg.sizeDelta.y / ORIGIN_BG_HEIGHT);
				// Child layers are set to this object's layer so the effect renders with the
				// background.
				effectTargetTransform.TransformChildEvent((child)=>
					{
						child.gameObject.layer = gameObject.layer;
					});
			}
		}
	}
	
	public void SetEffectActive(bool pIsActive)
	{
		if (objEffect != null)
		{
			objEffect.SetActive(pIsActive);
		}
	}
	
	public void StartEfeectMoveCheck()
	{
		if (objEffect != null)
		{
			StartCoroutine("EffectMove");
		}
	}

	private IEnumerator EffectMove()
	{
		var targetTransform = objEffect.transform;
		float value = targetTransform.position.y;
		while (objEffect != null)
		{
			// The effect shows only if it moved less than 0.1 in y since the last frame and its
			// |y| is under 2.8.
			objEffect.SetActive(Mathf.Abs(targetTransform.position.y - value) < 0.1f && Mathf.Abs(targetTransform.position.y) < HIDE_EFFECT_VALUE);
			value = targetTransform.position.y;
			yield return WaitSecond.EndOfFrame;
		}
	}
	
	private void ResetEffect()
	{
		if (objEffect != null)
		{
			// The coroutine is stopped before the effect it reads is destroyed.
			StopCoroutine("EffectMove");
			DestroyImmediate(objEffect);
		}
	}
}
