using GameLib;
using static GameLib.NetData;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Guild donation panel. Each support type (m, b, s) is cast to an int and used as the index into
/// btnSupports, sliderExps and txtSliders, so those arrays must follow the enum order.
/// </summary>
public class ElementFamSupport : UIBehaviour
{
	public FamSubPageInfo subPageInfo;
	public Button[] btnSupports;
	public Button btnMarkInfo;
	public Image imgStoreItem;
	public Text[] txtScoreBefores;
	public Text[] txtScoreAfters;
	public Text[] txtSliders;
	public GameObject objArrow;
	public GameObject objNoItem;
	public Slider[] sliderExps;
	private int famLv;
	private int buffMaxLv;
	private int storeMaxLv;
	private int markMaxLv;
	private List<FamSupply> supportList;

	/// <summary>
	/// The max levels must be computed before RefreshTab, because UpdateBaseSupportInfo compares
	/// each level to them to decide max-level display.
	/// </summary>
	public void InitData(int pFamLv, List<FamSupply> pSupplyList)
	{
		this.famLv = pFamLv;
		this.CalcMaxSupportLv();
		this.SetInteraction();
		this.ResetSliders();
		this.RefreshTab(pSupplyList);
	}

	/// <summary>
	/// Called by the donation popup after a donation succeeds. It re-queries with type a and
	/// redraws all three tabs from the returned list.
	/// </summary>
	private void OnCompleteSupport()
	{
		UISceneController.Instance.TCPLoader(true);
		NetManager.ReqInQuerySupplyFam(FamHelper.SupportType.a, delegate(NetManager.ErrorCode pErrCode, List<FamSupply> pSupplyList)
		{
			UISceneController.Instance.TCPLoader(false);
			if (pErrCode == NetManager.ErrorCode.SUCCESS)
			{
				this.RefreshTab(pSupplyList);
			}
			else
			{
				this.ShowErrorCode(pErrCode);
				if (pErrCode == NetManager.ErrorCode.ERROR_FAM_NOT_JOIN)
				{
					this.OnRefresh();
				}
			}
		});
		// The contribution count is bumped locally right away, without waiting for the query
		// result, so the header updates even if the refresh fails.
		NetManager.user.contribute++;
		if (this.subPageInfo != null)
		{
			this.subPageInfo.UpdateMyInfo(NetManager.user.contribute);
		}
	}

	/// <summary>
	/// The list is stored before the Update calls because each one looks up its own entry through
	/// GetSupportInfo.
	/// </summary>
	private void RefreshTab(List<FamSupply> pSupplyList)
	{
		this.supportList = pSupplyList;
		this.UpdateMarkBenefit();
		this.UpdateBuffBenefit();
		this.UpdateStoreBenefit();
	}

	/// <summary>
	/// Matches the entry's type string against the enum member's name. It returns the first match,
	/// or null when no entry has that type.
	/// </summary>
	private FamSupply GetSupportInfo(string pStrType)
	{
		for (int i = 0; i < this.supportList.Count; i++)
		{
			FamSupply famSupply = this.supportList[i];
			if (famSupply.type.Equals(pStrType))
			{
				return famSupply;
			}
		}
		return null;
	}

	/// <summary>
	/// Listeners are cleared first so that calling InitData again does not stack duplicate
	/// handlers.
	/// </summary>
	private void SetInteraction()
	{
		for (int i = 0; i < this.btnSupports.Length; i++)
		{
			// The type is copied into a local inside the loop so each lambda keeps its own value.
			FamHelper.SupportType type = (FamHelper.SupportType)i;
			this.btnSupports[i].onClick.RemoveAllListeners();
			this.btnSupports[i].onClick.AddListener(delegate
			{
				this.OnSupport(type);
			});
		}
		this.btnMarkInfo.onClick.RemoveAllListeners();
		this.btnMarkInfo.onClick.AddListener(delegate
		{
			FamSupply supportInfo = this.GetSupportInfo(FamHelper.SupportType.m.ToString());
			if (supportInfo == null)
			{
				return;
			}
			SingletonWithMono<PopupManager>.Instance.OpenPopup<PopFamMark>().InitData(supportInfo.lvl);
		});
	}

	/// <summary>
	/// Out-of-range types are ignored. A disabled button also gets the gray sprite and gray label.
	/// </summary>
	private void SetButtonEnable(FamHelper.SupportType pType, bool pEnable)
	{
		int num = (int)pType;
		if (num >= 0 && num < this.btnSupports.Length)
		{
			this.btnSupports[num].enabled = pEnable;
			this.btnSupports[num].GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg((!pEnable) ? SprRefer.BUTTON_BG.GRAY : SprRefer.BUTTON_BG.GREEN);
			this.btnSupports[num].transform.GetComponentInChildren<Text>().color = ((!pEnable) ? Color.gray : Color.white);
		}
	}

	private void ResetSliders()
	{
		for (int i = 0; i < this.sliderExps.Length; i++)
		{
			this.sliderExps[i].value = 0f;
			this.txtSliders[i].text = string.Empty;
		}
	}

	/// <summary>
	/// The max-level state overrides the limit state. A limited level shows a full bar along with
	/// the guild level at which it unlocks.
	/// </summary>
	private void UpdateSlider(FamHelper.SupportType pType, float pValue, int pSupportLv, bool pMaxLv, bool pLimit, int pReleaseLv)
	{
		int num = (int)pType;
		int num2 = (int)pType;
		if (num >= 0 && num2 >= 0 && num < this.sliderExps.Length && num2 < this.txtSliders.Length)
		{
			if (pMaxLv)
			{
				this.sliderExps[num].value = 1f;
				this.txtSliders[num2].text = NetTable.GetUITxt("fam_Support_MaxLv");
			}
			else
			{
				this.sliderExps[num].value = ((!pLimit) ? pValue : 1f);
				this.txtSliders[num2].text = ((!pLimit) ? string.Format(NetTable.GetUITxt("common_level"), pSupportLv) : string.Format(NetTable.GetUITxt("fam_Support_LimitLv"), pReleaseLv));
			}
		}
	}

	/// <summary>
	/// The scan is skipped once all three maxima are positive. The maxima are the largest
	/// per-column levels in the limit table.
	/// </summary>
	private void CalcMaxSupportLv()
	{
		if (this.storeMaxLv > 0 && this.buffMaxLv > 0 && this.markMaxLv > 0)
		{
			return;
		}
		List<FamSupportLimitParam> famSupportLimitList = NetTable.GetFamSupportLimitList();
		for (int i = 0; i < famSupportLimitList.Count; i++)
		{
			if (famSupportLimitList[i].mark_lv > this.markMaxLv)
			{
				this.markMaxLv = famSupportLimitList[i].mark_lv;
			}
			if (famSupportLimitList[i].buff_lv > this.buffMaxLv)
			{
				this.buffMaxLv = famSupportLimitList[i].buff_lv;
			}
			if (famSupportLimitList[i].store_lv > this.storeMaxLv)
			{
				this.storeMaxLv = famSupportLimitList[i].store_lv;
			}
		}
	}

	private void UpdateBaseSupportInfo(FamHelper.SupportType pType, int pSupportLv, int pMaxSupportLv, float pSliderValue)
	{
		// A support level is capped either by reaching its table max or by the guild level being
		// below the release level. Either one disables the donate button.
		bool flag = pSupportLv == pMaxSupportLv;
		int releaseFamLv = FamHelper.GetReleaseFamLv(pType, pSupportLv);
		bool pLimit = this.famLv < releaseFamLv;
		this.SetButtonEnable(pType, !flag && !pLimit);
		this.UpdateSlider(pType, pSliderValue, pSupportLv, flag, pLimit, releaseFamLv);
	}

	private void UpdateMarkBenefit()
	{
		FamHelper.SupportType type = FamHelper.SupportType.m;
		string pStrType = type.ToString();
		FamSupply supportInfo = this.GetSupportInfo(pStrType);
		if (supportInfo == null)
		{
			return;
		}
		FamMarkParam famMarkParamMarkLevel = NetTable.GetFamMarkParamMarkLevel(supportInfo.lvl);
		if (famMarkParamMarkLevel == null)
		{
			return;
		}
		// Bar fill is exp over the exp needed at this level, for example 30 / 120 gives 0.25.
		this.UpdateBaseSupportInfo(FamHelper.SupportType.m, supportInfo.lvl, this.markMaxLv, (float)supportInfo.exp / (float)famMarkParamMarkLevel.mark_exp);
	}

	private void UpdateBuffBenefit()
	{
		FamHelper.SupportType type = FamHelper.SupportType.b;
		string pStrType = type.ToString();
		FamSupply supportInfo = this.GetSupportInfo(pStrType);
		if (supportInfo == null)
		{
			return;
		}
		FamBuffParam famBuffParam = NetTable.GetFamBuffParam(supportInfo.lvl);
		if (famBuffParam != null)
		{
			this.UpdateBaseSupportInfo(FamHelper.SupportType.b, supportInfo.lvl, this.buffMaxLv, (float)supportInfo.exp / (float)famBuffParam.buff_exp);
		}
		// At max level the next-level column and arrow are hidden. Rates are rounded up to whole
		// percents, so 12.1 shows as 13%.
		bool flag = supportInfo.lvl == this.buffMaxLv;
		this.objArrow.SetActive(!flag);
		float[] buffRate = FamHelper.GetBuffRate(supportInfo.lvl);
		// This assumes GetBuffRate returns at least as many rates as there are text fields.
		for (int i = 0; i < this.txtScoreBefores.Length; i++)
		{
			this.txtScoreBefores[i].text = string.Format("{0}%", Mathf.CeilToInt(buffRate[i]));
		}
		if (flag)
		{
			for (int j = 0; j < this.txtScoreAfters.Length; j++)
			{
				this.txtScoreAfters[j].text = string.Empty;
			}
			return;
		}
		float[] buffRate2 = FamHelper.GetBuffRate(supportInfo.lvl + 1);
		for (int k = 0; k < this.txtScoreAfters.Length; k++)
		{
			this.txtScoreAfters[k].text = string.Format("{0}%", Mathf.CeilToInt(buffRate2[k]));
		}
	}

	private void UpdateStoreBenefit()
	{
		FamHelper.SupportType type = FamHelper.SupportType.s;
		string pStrType = type.ToString();
		FamSupply supportInfo = this.GetSupportInfo(pStrType);
		if (supportInfo == null)
		{
			return;
		}
		FamStoreParam.Obtain[] array = null;
		// The sample reward comes from the next store level, so when no next level exists the
		// panel shows the no-item placeholder.
		FamStoreParam famStoreParam = NetTable.GetFamStoreParam(supportInfo.lvl + 1);
		FamStoreParam famStoreParam2 = NetTable.GetFamStoreParam(supportInfo.lvl);
		if (famStoreParam2 != null)
		{
			this.UpdateBaseSupportInfo(FamHelper.SupportType.s, supportInfo.lvl, this.storeMaxLv, (float)supportInfo.exp / (float)famStoreParam2.store_exp);
		}
		if (famStoreParam == null)
		{
			this.imgStoreItem.gameObject.SetActive(false);
			this.objNoItem.SetActive(true);
			return;
		}
		array = famStoreParam.GetObtainList();
		if (array == null)
		{
			this.imgStoreItem.gameObject.SetActive(false);
			this.objNoItem.SetActive(true);
			return;
		}
		int num = -1;
		int num2 = 0;
		// Picks a random reward, at most 5 tries. Costumes and sets are rerolled unless their
		// gender is empty, "a", or the player's sex. Other types are accepted at once.
		while (num == -1 && num2 < 5)
		{
			num = UnityEngine.Random.Range(0, array.Length);
			UIHelper.ObtainType obtainType = UIHelper.ToEnumObtain(array[num].obtainType);
			if (obtainType != UIHelper.ObtainType.costume && obtainType != UIHelper.ObtainType.set)
			{
				break;
			}
			AvatarCostumeParam avatarCostumeParam = null;
			if (obtainType == UIHelper.ObtainType.costume)
			{
				avatarCostumeParam = NetTable.GetAvatarCostumeParam(array[num].obtainID);
			}
			else if (obtainType == UIHelper.ObtainType.set)
			{
				int num3 = 0;
				if (int.TryParse(array[num].obtainID, out num3))
				{
					avatarCostumeParam = NetTable.GetAvatarCostumeParamSetID(num3);
				}
			}
			bool flag = avatarCostumeParam != null && (string.IsNullOrEmpty(avatarCostumeParam.gender) || avatarCostumeParam.gender.Equals(NetManager.user.sex) || avatarCostumeParam.gender.Equals("a"));
			if (flag)
			{
				break;
			}
			num2++;
			// On the fifth failed try the loop exits with num still set, so the last rejected pick
			// is shown anyway.
			if (num2 >= 5)
			{
				break;
			}
			num = -1;
		}
		this.UpdateStoreItemImg(array[num]);
	}

	/// <summary>
	/// If no sprite is found for the reward type, the placeholder is shown instead of an empty
	/// image.
	/// </summary>
	private void UpdateStoreItemImg(FamStoreParam.Obtain pObtain)
	{
		UIHelper.ObtainType obtainType = UIHelper.ToEnumObtain(pObtain.obtainType);
		string text = string.Empty;
		Sprite sprite = null;
		switch (obtainType)
		{
		case UIHelper.ObtainType.gem:
		case UIHelper.ObtainType.box:
			text = UIHelper.GetIconPath(UIHelper.ICO.gem, pObtain.obtainID);
			sprite = ResourceManager.LoadSpriteICO(text);
			break;
		case UIHelper.ObtainType.costume:
		{
			UIHelper.PartsCostume costumeType = UIHelper.GetCostumeType(pObtain.obtainID);
			BaseCostumeParam costumeParam = BaseCostumeParam.GetCostumeParam(costumeType, pObtain.obtainID);
			if (costumeParam != null)
			{
				sprite = ResourceManager.LoadSpriteICO(costumeParam.iconPath);
			}
			break;
		}
		case UIHelper.ObtainType.item:
		{
			AvatarCostumeParam avatarCostumeParam = NetTable.GetAvatarCostumeParam(pObtain.obtainID);
			if (avatarCostumeParam != null)
			{
				text = UIHelper.GetIconPath(UIHelper.ICO.item, avatarCostumeParam.thumbs);
			}
			sprite = ResourceManager.LoadSpriteICO(text);
			break;
		}
		case UIHelper.ObtainType.energy:
			sprite = SprRefer.Instance.GetEnergySprite(false);
			break;
		case UIHelper.ObtainType.money:
			sprite = SprRefer.Instance.GetMoneySprite(pObtain.obtainID, false);
			break;
		case UIHelper.ObtainType.set:
		{
			int num = 0;
			if (int.TryParse(pObtain.obtainID, out num))
			{
				AvatarCostumeParam avatarCostumeParamSetID = NetTable.GetAvatarCostumeParamSetID(num);
				if (avatarCostumeParamSetID != null)
				{
					sprite = ResourceManager.LoadSpriteICO(avatarCostumeParamSetID.iconPath);
				}
			}
			break;
		}
		case UIHelper.ObtainType.ticket:
			text = UIHelper.GetIconPath(UIHelper.ICO.ticket, pObtain.obtainID);
			sprite = ResourceManager.LoadSpriteICO(text);
			break;
		}
		bool flag = sprite != null;
		this.imgStoreItem.sprite = sprite;
		this.imgStoreItem.gameObject.SetActive(flag);
		this.objNoItem.SetActive(!flag);
	}

	private void OnSupport(FamHelper.SupportType pType)
	{
		UISceneController.Instance.TCPLoader(true);
		NetManager.ReqInQuerySupplyFam(pType, delegate(NetManager.ErrorCode pErrCode, List<FamSupply> pSupplyList)
		{
			UISceneController.Instance.TCPLoader(false);
			if (pErrCode == NetManager.ErrorCode.SUCCESS)
			{
				// A single-type donation query is expected to return exactly one entry. Any other
				// count is silently ignored.
				if (pSupplyList.Count != 1)
				{
					return;
				}
				FamSupply famSupply = pSupplyList[0];
				PopFamSupport popFamSupport = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopFamSupport>();
				popFamSupport.InitData(pType, this.famLv, famSupply);
				popFamSupport.SetSupportListener(new PopFamSupport.OnSupportCallback(this.OnCompleteSupport));
			}
			else
			{
				this.ShowErrorCode(pErrCode);
				// Not being in a guild triggers a guild-wide refresh event so the enclosing view
				// can rebuild.
				if (pErrCode == NetManager.ErrorCode.ERROR_FAM_NOT_JOIN)
				{
					this.OnRefresh();
				}
			}
		});
	}

	private void OnRefresh()
	{
		CustomEventManager.DispatchEvent(CustomEvt.REFRESH_FAM_INFO, new object[0]);
	}

	private void ShowErrorCode(NetManager.ErrorCode errCode)
	{
		UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt(errCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
	}
}
