/*
 * Shows one sub-menu button from a SubMenuParam: background sprite, level requirement text,
 * content marks, beta and coming-soon flags, a level lock and a red notice dot. UpdateTransform
 * applies the full state and rewires the click, which passes the param to the callback set by
 * SetListenner. OnUpdate sets only the enabled look, with the lock on.
 */
using GameLib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemSubMenuSlot : UIBehaviour
{
	public Sprite sprEnable;

	public Sprite sprDisable;

	public Button btnSlot;

	public GameObject objCommingSoon;

	public GameObject prevent;

	public GameObject redPoint;

	public GameObject eventMark;

	public GameObject betaMark;

	public Image imgBg;

	public Text txtLimit;

	public ElementContentsMark contentsMark;

	private ElementMainCenter.OnCallBackSubButton _callback;

	protected override void OnDisable()
	{
	}

	public void SetListenner(ElementMainCenter.OnCallBackSubButton pCallback)
	{
		_callback = pCallback;
	}

	public void OnUpdate(SubMenuParam pParam)
	{
		sprEnable = ResourceManager.LoadSubMenu(pParam.enable_sprite);
		sprDisable = ((!pParam.disable_sprite.Equals("none")) ? ResourceManager.LoadSubMenu(pParam.disable_sprite) : null);
		imgBg.sprite = sprEnable;
		txtLimit.text = string.Format(NetTable.GetUITxt("common_level_lack"), pParam.limit_level);
		prevent.SetActive(value: true);
		contentsMark.RefreshMarks(pParam.contents_mark_id);
	}

	public void UpdateTransform(SubMenuParam pParam, bool isEnable, bool isBeta, bool isCommingSoon)
	{
		contentsMark.RefreshMarks(pParam.contents_mark_id);
		UpdateBadges(pParam.enable_sprite);
		sprEnable = ResourceManager.LoadSubMenu(pParam.enable_sprite);
		// A disable_sprite of "none" leaves sprDisable null, so a disabled slot then gets no
		// background sprite.
		sprDisable = ((!pParam.disable_sprite.Equals("none")) ? ResourceManager.LoadSubMenu(pParam.disable_sprite) : null);
		imgBg.sprite = ((!isEnable) ? sprDisable : sprEnable);
		txtLimit.text = string.Format(NetTable.GetUITxt("common_level_lack"), pParam.limit_level);
		betaMark.SetActive(isBeta);
		objCommingSoon.SetActive(isCommingSoon);
		// The lock overlay shows while the user's level is below limit_level.
		prevent.SetActive(NetManager.user.GetLevel() < pParam.limit_level);
		btnSlot.onClick.RemoveAllListeners();
		// The listener reads _callback at click time, so SetListenner may be called before or
		// after this.
		btnSlot.onClick.AddListener(delegate
		{
			if (_callback != null)
			{
				_callback(pParam);
			}
		});
	}

	private void UpdateBadges(string pEnableSprite)
	{
		// The dot is cleared for every sprite except "BtnItem"; the "BtnScore" check can then turn
		// it back on when any score battle counter is positive.
		if (pEnableSprite.Equals("BtnItem") && redPoint != null)
		{
			redPoint.SetActive(GameLib.NetManager.checkNew.gacha_free > 0);
		}
		else if (redPoint != null)
		{
			redPoint.SetActive(false);
		}
		if (pEnableSprite.Equals("BtnScore") && redPoint != null)
		{
			redPoint.SetActive(GameLib.NetManager.checkNew.score_battle_h > 0 || GameLib.NetManager.checkNew.score_battle_n > 0 || GameLib.NetManager.checkNew.score_battle_e > 0);
		}
	}
}
