/*
 * Drives a support panel with mark, buff and store tracks, each showing a level, an experience
 * slider and a support button. InitData stores the family level, fills the cached per-track
 * maximum levels from the support limit table, wires the button listeners, clears the sliders and
 * then renders a supply list. RefreshTab keeps that list in supportList, and each Update*Benefit
 * method reads its own entry from it through GetSupportInfo. A support button queries the server
 * for its track and opens a popup whose completion callback re-queries every track and redraws.
 * Server errors raise an alert, and a not-joined error also broadcasts a family refresh event.
 */
using GameLib;
using static GameLib.NetData;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ElementFamSupport : UIBehaviour
{
	/// <summary>
	/// Optional; when assigned, it is given the user's new contribute count after each completed
	/// support.
	/// </summary>
	public FamSubPageInfo subPageInfo;
	/// <summary>
	/// Indexed by casting SupportType to int, so button order must match the enum's value order.
	/// </summary>
	public Button[] btnSupports;
	public Button btnMarkInfo;
	public Image imgStoreItem;
	public Text[] txtScoreBefores;
	public Text[] txtScoreAfters;
	public Text[] txtSliders;
	public GameObject objArrow;
	public GameObject objNoItem;
	/// <summary>
	/// Paired by index with txtSliders; ResetSliders assumes txtSliders is at least as long as this
	/// array.
	/// </summary>
	public Slider[] sliderExps;
	private int famLv;
	/// <summary>
	/// The three maximum levels persist across InitData calls; zero means not yet computed.
	/// </summary>
	private int buffMaxLv;
	private int storeMaxLv;
	private int markMaxLv;
	/// <summary>
	/// Set by RefreshTab; GetSupportInfo reads it, so it must be assigned before any lookup or
	/// mark-info click.
	/// </summary>
	private List<FamSupply> supportList;

	/// <summary>
	/// Order matters: famLv and the maximum levels must be set before RefreshTab, because
	/// UpdateBaseSupportInfo compares the current levels against both.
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
	/// Registered as the support popup's callback; re-queries with type a and hands the result to
	/// RefreshTab.
	/// </summary>
	private void OnCompleteSupport()
	{
		// The loader stays up until the response arrives and is hidden in both callback branches.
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
		// The contribute count is raised right after the request is sent, not in its response, so
		// it rises whatever the query returns.
		NetManager.user.contribute++;
		if (this.subPageInfo != null)
		{
			this.subPageInfo.UpdateMyInfo(NetManager.user.contribute);
		}
	}

	private void RefreshTab(List<FamSupply> pSupplyList)
	{
		this.supportList = pSupplyList;
		this.UpdateMarkBenefit();
		this.UpdateBuffBenefit();
		this.UpdateStoreBenefit();
	}

	/// <summary>
	/// Linear search for the first entry whose type string equals the enum name, such as "m";
	/// returns null when there is none.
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
	/// RemoveAllListeners keeps handlers from piling up when InitData runs more than once.
	/// </summary>
	private void SetInteraction()
	{
		for (int i = 0; i < this.btnSupports.Length; i++)
		{
			// Declared inside the loop, so each closure captures its own type rather than the
			// final index.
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
			// The mark popup opens with the current mark level; the click does nothing if no mark
			// entry exists.
			FamSupply supportInfo = this.GetSupportInfo(FamHelper.SupportType.m.ToString());
			if (supportInfo == null)
			{
				return;
			}
			SingletonWithMono<PopupManager>.Instance.OpenPopup<PopFamMark>().InitData(supportInfo.lvl);
		});
	}

	/// <summary>
	/// Types outside the button array are ignored. Clicks stop through Button.enabled, and the gray
	/// sprite and text colour mirror that state; the button needs an Image and a child Text.
	/// </summary>
	private void SetButtonEnable(FamHelper.SupportType pType, bool pEnable)
	{
		int typeIndex = (int)pType;
		if (typeIndex >= 0 && typeIndex < this.btnSupports.Length)
		{
			this.btnSupports[typeIndex].enabled = pEnable;
			this.btnSupports[typeIndex].GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg((!pEnable) ? SprRefer.BUTTON_BG.GRAY : SprRefer.BUTTON_BG.GREEN);
			this.btnSupports[typeIndex].transform.GetComponentInChildren<Text>().color = ((!pEnable) ? Color.gray : Color.white);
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
	/// Precedence: max level gives a full bar and the max text; otherwise a family-level limit
	/// gives a full bar and the required release level; otherwise the bar shows the experience
	/// fraction and the current level.
	/// </summary>
	private void UpdateSlider(FamHelper.SupportType pType, float pValue, int pSupportLv, bool pMaxLv, bool pLimit, int pReleaseLv)
	{
		int typeIndex = (int)pType;
		if (typeIndex >= 0 && typeIndex < this.sliderExps.Length && typeIndex < this.txtSliders.Length)
		{
			if (pMaxLv)
			{
				this.sliderExps[typeIndex].value = 1f;
				this.txtSliders[typeIndex].text = NetTable.GetUITxt("fam_Support_MaxLv");
			}
			else
			{
				this.sliderExps[typeIndex].value = ((!pLimit) ? pValue : 1f);
				this.txtSliders[typeIndex].text = ((!pLimit) ? string.Format(NetTable.GetUITxt("common_level"), pSupportLv) : string.Format(NetTable.GetUITxt("fam_Support_LimitLv"), pReleaseLv));
			}
		}
	}

	/// <summary>
	/// Skips work only when all three maxima are already positive; otherwise it takes each column's
	/// maximum over every table row.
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

	/// <summary>
	/// isMaxLv relies on exact equality with the cached maximum. Example: famLv 3 and release level
	/// 5 give pLimit true, so the button is disabled and the slider shows a full bar with level 5.
	/// </summary>
	private void UpdateBaseSupportInfo(FamHelper.SupportType pType, int pSupportLv, int pMaxSupportLv, float pSliderValue)
	{
		bool isMaxLv = pSupportLv == pMaxSupportLv;
		int releaseFamLv = FamHelper.GetReleaseFamLv(pType, pSupportLv);
		bool pLimit = this.famLv < releaseFamLv;
		this.SetButtonEnable(pType, !isMaxLv && !pLimit);
		this.UpdateSlider(pType, pSliderValue, pSupportLv, isMaxLv, pLimit, releaseFamLv);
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
		// Without a parameter row for this level, the mark track keeps its previous button and
		// slider state.
		if (famMarkParamMarkLevel == null)
		{
			return;
		}
		// Float division turns experience into a bar fraction, for example 30 / 120 = 0.25.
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
		// Unlike the mark track, a missing parameter row skips only the slider; the rate texts
		// below still update.
		if (famBuffParam != null)
		{
			this.UpdateBaseSupportInfo(FamHelper.SupportType.b, supportInfo.lvl, this.buffMaxLv, (float)supportInfo.exp / (float)famBuffParam.buff_exp);
		}
		bool isMaxLv = supportInfo.lvl == this.buffMaxLv;
		// The arrow is shown only while a next level exists to compare against.
		this.objArrow.SetActive(!isMaxLv);
		float[] buffRate = FamHelper.GetBuffRate(supportInfo.lvl);
		for (int i = 0; i < this.txtScoreBefores.Length; i++)
		{
			// CeilToInt rounds up, so a rate of 12.1 shows as "13%".
			this.txtScoreBefores[i].text = string.Format("{0}%", Mathf.CeilToInt(buffRate[i]));
		}
		if (isMaxLv)
		{
			for (int j = 0; j < this.txtScoreAfters.Length; j++)
			{
				this.txtScoreAfters[j].text = string.Empty;
			}
			return;
		}
		float[] nextBuffRate = FamHelper.GetBuffRate(supportInfo.lvl + 1);
		for (int k = 0; k < this.txtScoreAfters.Length; k++)
		{
			this.txtScoreAfters[k].text = string.Format("{0}%", Mathf.CeilToInt(nextBuffRate[k]));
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
		FamStoreParam.Obtain[] obtainList = null;
		// The preview item comes from the next level's obtain list, while the slider uses the
		// current level's experience requirement.
		FamStoreParam nextStoreParam = NetTable.GetFamStoreParam(supportInfo.lvl + 1);
		FamStoreParam currentStoreParam = NetTable.GetFamStoreParam(supportInfo.lvl);
		if (currentStoreParam != null)
		{
			this.UpdateBaseSupportInfo(FamHelper.SupportType.s, supportInfo.lvl, this.storeMaxLv, (float)supportInfo.exp / (float)currentStoreParam.store_exp);
		}
		// At the last store level there is nothing to preview, so the placeholder is shown
		// instead.
		if (nextStoreParam == null)
		{
			this.imgStoreItem.gameObject.SetActive(false);
			this.objNoItem.SetActive(true);
			return;
		}
		obtainList = nextStoreParam.GetObtainList();
		if (obtainList == null)
		{
			this.imgStoreItem.gameObject.SetActive(false);
			this.objNoItem.SetActive(true);
			return;
		}
		// Picks a random reward, trying at most five times. Types other than costume and set are
		// accepted at once; costumes and sets are accepted when their gender is empty, equals the
		// user's sex, or equals "a".
		int pickIndex = -1;
		int tryCount = 0;
		while (pickIndex == -1 && tryCount < 5)
		{
			pickIndex = UnityEngine.Random.Range(0, obtainList.Length);
			UIHelper.ObtainType obtainType = UIHelper.ToEnumObtain(obtainList[pickIndex].obtainType);
			if (obtainType != UIHelper.ObtainType.costume && obtainType != UIHelper.ObtainType.set)
			{
				break;
			}
			AvatarCostumeParam avatarCostumeParam = null;
			if (obtainType == UIHelper.ObtainType.costume)
			{
				avatarCostumeParam = NetTable.GetAvatarCostumeParam(obtainList[pickIndex].obtainID);
			}
			else if (obtainType == UIHelper.ObtainType.set)
			{
				// An unparsable set id leaves the parameter null, which counts as a rejected pick.
				int setId = 0;
				if (int.TryParse(obtainList[pickIndex].obtainID, out setId))
				{
					avatarCostumeParam = NetTable.GetAvatarCostumeParamSetID(setId);
				}
			}
			bool genderMatches = avatarCostumeParam != null && (string.IsNullOrEmpty(avatarCostumeParam.gender) || avatarCostumeParam.gender.Equals(NetManager.user.sex) || avatarCostumeParam.gender.Equals("a"));
			if (genderMatches)
			{
				break;
			}
			tryCount++;
			// On the fifth failed try the loop exits with pickIndex still set, so the last rejected pick
			// is shown anyway.
			if (tryCount >= 5)
			{
				break;
			}
			// Resetting to -1 keeps the loop condition true for another draw.
			pickIndex = -1;
		}
		this.UpdateStoreItemImg(obtainList[pickIndex]);
	}

	/// <summary>
	/// Resolves a sprite for each reward type; a type with no case, or a lookup that finds nothing,
	/// leaves the sprite null.
	/// </summary>
	private void UpdateStoreItemImg(FamStoreParam.Obtain pObtain)
	{
		UIHelper.ObtainType obtainType = UIHelper.ToEnumObtain(pObtain.obtainType);
		string iconPath = string.Empty;
		Sprite sprite = null;
		switch (obtainType)
		{
		case UIHelper.ObtainType.gem:
		case UIHelper.ObtainType.box:
			iconPath = UIHelper.GetIconPath(UIHelper.ICO.gem, pObtain.obtainID);
			sprite = ResourceManager.LoadSpriteICO(iconPath);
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
				iconPath = UIHelper.GetIconPath(UIHelper.ICO.item, avatarCostumeParam.thumbs);
			}
			sprite = ResourceManager.LoadSpriteICO(iconPath);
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
			int setId = 0;
			if (int.TryParse(pObtain.obtainID, out setId))
			{
				AvatarCostumeParam avatarCostumeParamSetID = NetTable.GetAvatarCostumeParamSetID(setId);
				if (avatarCostumeParamSetID != null)
				{
					sprite = ResourceManager.LoadSpriteICO(avatarCostumeParamSetID.iconPath);
				}
			}
			break;
		}
		case UIHelper.ObtainType.ticket:
			iconPath = UIHelper.GetIconPath(UIHelper.ICO.ticket, pObtain.obtainID);
			sprite = ResourceManager.LoadSpriteICO(iconPath);
			break;
		}
		// A null sprite hides the item image and shows the no-item placeholder.
		bool hasSprite = sprite != null;
		this.imgStoreItem.sprite = sprite;
		this.imgStoreItem.gameObject.SetActive(hasSprite);
		this.objNoItem.SetActive(!hasSprite);
	}

	/// <summary>
	/// On success the response must hold exactly one entry; any other count is silently ignored.
	/// The popup gets the type, the family level and that entry, with OnCompleteSupport as its
	/// completion callback.
	/// </summary>
	private void OnSupport(FamHelper.SupportType pType)
	{
		UISceneController.Instance.TCPLoader(true);
		NetManager.ReqInQuerySupplyFam(pType, delegate(NetManager.ErrorCode pErrCode, List<FamSupply> pSupplyList)
		{
			UISceneController.Instance.TCPLoader(false);
			if (pErrCode == NetManager.ErrorCode.SUCCESS)
			{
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
				if (pErrCode == NetManager.ErrorCode.ERROR_FAM_NOT_JOIN)
				{
					this.OnRefresh();
				}
			}
		});
	}

	private void OnRefresh()
	{
		// Broadcasts REFRESH_FAM_INFO with no arguments to whatever listeners are registered.
		CustomEventManager.DispatchEvent(CustomEvt.REFRESH_FAM_INFO, new object[0]);
	}

	private void ShowErrorCode(NetManager.ErrorCode errCode)
	{
		// The alert text is looked up using the error code's enum name as the system text key.
		UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt(errCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
	}
}
