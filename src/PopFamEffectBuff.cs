/*
 * Lets a family member view the three family buffs and ask to upgrade the selected one. Init
 * stores the family level and effect info, writes each buff's current percentage and forces the
 * first selection. After that, each buff button calls UpdateSelectBuff, which looks up the next
 * level's parameters and sets the next value, the requirement texts and the bNextExist and
 * bUpgradeAble flags. OnUpgradeFamBuff reads those flags, and a confirmed upgrade is sent with the
 * buff's enum name.
 */
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;

public class PopFamEffectBuff : UIBasePopup
{
	/// <summary>
	/// Member order matters: the button, text, sprite and level arrays are all indexed by the enum
	/// value, and each member's name is used as the table key and as the upgrade request argument.
	/// </summary>
	public enum FamBuffType
	{
		exp,
		den,
		npc
	}

	/// <summary>
	/// The buff index is padded to two digits, so den (1) gives fam_benefit_buff_list_01.
	/// </summary>
	private static readonly string BUFF_NAME_KEY = "fam_benefit_buff_list_{0:D2}";

	private ElementFamEffect.OnRefreshFamEffect onRefreshFamEffectCallback;

	public Sprite[] sprBuffs;

	public Image[] imgUpgradeBuffs;

	public Text[] txtBuffs;

	public Text txtBuffName;

	public Text txtNowBuff;

	public Text txtNextBuff;

	public Text txtFamLvl;

	public Text txtFamFCoin;

	public Text txtFamMPoint;

	public Text txtUpgrade;

	public Button[] btnBuffs;

	public Button btnClose;

	public Button btnUpgrade;

	private FamBuffType nowBuffType;

	private FamEffectInfo famEffectInfo;

	private bool bNextExist;

	private bool bUpgradeAble;

	private int famLvl;

	public void SetRefreshFamEffectListener(ElementFamEffect.OnRefreshFamEffect pCallback)
	{
		onRefreshFamEffectCallback = pCallback;
	}

	public override void OnEnter()
	{
		btnClose.onClick.RemoveAllListeners();
		btnClose.onClick.AddListener(SingletonWithMono<PopupManager>.Instance.ClosePopup);
		for (int i = 0; i < btnBuffs.Length; i++)
		{
			btnBuffs[i].onClick.RemoveAllListeners();
			// Copied into a local so that each listener captures its own buff rather than the
			// shared loop variable.
			FamBuffType buff = (FamBuffType)i;
			btnBuffs[i].onClick.AddListener(delegate
			{
				UpdateSelectBuff(buff);
			});
		}
		// Only a user whose auth is 0 can press the upgrade button; for anyone else it is grayed
		// out.
		bool interactable = NetManager.user.auth == 0;
		btnUpgrade.interactable = interactable;
		txtUpgrade.color = ((!interactable) ? Color.gray : Color.white);
		btnUpgrade.onClick.RemoveAllListeners();
		btnUpgrade.onClick.AddListener(OnUpgradeFamBuff);
	}

	public void Init(int pFamLvl, FamEffectInfo pFamEffectInfo)
	{
		famLvl = pFamLvl;
		famEffectInfo = pFamEffectInfo;
		// Ordered to match FamBuffType, so txtBuffs[i] shows the percentage of buff i.
		int[] buffPercents = new int[3]
		{
			famEffectInfo.buff.exp_per,
			famEffectInfo.buff.den_per,
			famEffectInfo.buff.npc_per
		};
		for (int i = 0; i < txtBuffs.Length; i++)
		{
			txtBuffs[i].text = string.Format(NetTable.GetUITxt("fam_Support_buff_list_number_01"), buffPercents[i]);
		}
		// Forced because nowBuffType already defaults to exp; without it the call would return
		// before filling the panel.
		UpdateSelectBuff(FamBuffType.exp, true);
	}

	private void UpdateSelectBuff(FamBuffType pBuff, bool bForce = false)
	{
		if (!bForce && nowBuffType == pBuff)
		{
			return;
		}
		nowBuffType = pBuff;
		int buffIndex = (int)nowBuffType;
		txtBuffName.text = NetTable.GetUITxt(string.Format(BUFF_NAME_KEY, buffIndex));
		txtNowBuff.text = txtBuffs[buffIndex].text;
		for (int i = 0; i < imgUpgradeBuffs.Length; i++)
		{
			imgUpgradeBuffs[i].sprite = sprBuffs[buffIndex];
		}
		string buffType = nowBuffType.ToString();
		int[] buffLevels = new int[3]
		{
			famEffectInfo.buff.exp_lvl,
			famEffectInfo.buff.den_lvl,
			famEffectInfo.buff.npc_lvl
		};
		// Looks up the level after the current one; a null result means the buff is already at its
		// maximum.
		FamEffectBuffParam famEffectBuffParam = NetTable.GetFamEffectBuffParam(buffType, buffLevels[buffIndex] + 1);
		bNextExist = (famEffectBuffParam != null);
		bool isFamLvlMet = false;
		bool isFCoinMet = false;
		bool isMPointMet = false;
		if (bNextExist)
		{
			// A requirement is met when the family's value is at least what the next level needs.
			// For example, fam_lv 5 with famLvl 4 turns the level text red and blocks the upgrade.
			isFamLvlMet = (famEffectBuffParam.fam_lv <= famLvl);
			isFCoinMet = (famEffectBuffParam.fam_fcoin <= famEffectInfo.fc);
			isMPointMet = (famEffectBuffParam.fam_mpoint <= famEffectInfo.pt);
		}
		// At maximum level, the next value repeats the current one and the three requirement lines
		// show the max-level text in red, since their flags stay false.
		txtNextBuff.text = ((!bNextExist) ? txtNowBuff.text : string.Format(NetTable.GetUITxt("fam_Support_buff_list_number_01"), famEffectBuffParam.inc));
		txtFamLvl.text = ((!bNextExist) ? NetTable.GetUITxt("fam_Support_MaxLv") : string.Format(NetTable.GetUITxt("fam_benefit_buff_upgrade_terms"), famLvl, famEffectBuffParam.fam_lv));
		txtFamFCoin.text = ((!bNextExist) ? NetTable.GetUITxt("fam_Support_MaxLv") : string.Format(NetTable.GetUITxt("fam_benefit_buff_upgrade_terms"), famEffectInfo.fc, famEffectBuffParam.fam_fcoin));
		txtFamMPoint.text = ((!bNextExist) ? NetTable.GetUITxt("fam_Support_MaxLv") : string.Format(NetTable.GetUITxt("fam_benefit_buff_upgrade_terms"), famEffectInfo.pt, famEffectBuffParam.fam_mpoint));
		txtFamLvl.color = ((!isFamLvlMet) ? Color.red : Color.black);
		txtFamFCoin.color = ((!isFCoinMet) ? Color.red : Color.black);
		txtFamMPoint.color = ((!isMPointMet) ? Color.red : Color.black);
		bUpgradeAble = (isFamLvlMet && isFCoinMet && isMPointMet);
	}

	private void OnUpgradeFamBuff()
	{
		if (!bNextExist)
		{
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt("fam_benefit_buff_upgrade_max")));
		}
		else if (!bUpgradeAble)
		{
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt("fam_benefit_buff_upgrade_lack")));
		}
		else
		{
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700f, 400f), NetTable.GetUITxt("fam_benefit_buff_upgrade_confirm")), delegate(AlertBox.UserSelect pSelect)
			{
				if (pSelect == AlertBox.UserSelect.CONFIRM)
				{
					UISceneController.Instance.TCPLoader(true);
					// The loader stays on until OnUpgradeFamEffect receives the reply and turns it
					// off.
					NetManager.ReqUpgradeFamBuff(nowBuffType.ToString(), OnUpgradeFamEffect);
				}
			});
		}
	}

	private void OnUpgradeFamEffect(NetManager.ErrorCode pErrCode)
	{
		UISceneController.Instance.TCPLoader(false);
		if (pErrCode == NetManager.ErrorCode.SUCCESS)
		{
			if (onRefreshFamEffectCallback != null)
			{
				// Passing true asks the owner to reload the effect info; this popup does not
				// update its own texts.
				onRefreshFamEffectCallback(true);
			}
			return;
		}
		UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt(pErrCode.ToString())));
		// A not-joined error also tells listeners to reload the family info.
		if (pErrCode == NetManager.ErrorCode.ERROR_FAM_NOT_JOIN)
		{
			CustomEventManager.DispatchEvent(CustomEvt.REFRESH_FAM_INFO);
		}
	}
}
