/*
 * Fills one attendance reward row from a parameter whose reward_type, reward_id and reward_qty
 * fields are pipe-separated parallel lists. Each position gives one reward slot an icon and a
 * title with a quantity, and the two labels show the condition and the joined reward text.
 */
using GameLib;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class ItemFamAttendReward : ScrollItem
{
	public Image[] imgRewards;

	public Text txtCondition;

	public Text txtReward;

	public GameObject[] objSlots;

	public void OnUpdate(FamAttendRewardParam pParam)
	{
		UpdateReward(pParam);
	}

	private void UpdateReward(FamAttendRewardParam pParam)
	{
		string[] reward_type = pParam.reward_type.Split(new char[1]
		{
			'|'
		});
		string[] reward_id = pParam.reward_id.Split(new char[1]
		{
			'|'
		});
		string[] reward_qty = pParam.reward_qty.Split(new char[1]
		{
			'|'
		});
		// If the three lists differ in length, the method returns before touching anything, so the
		// slots and texts keep whatever they showed before.
		if (reward_type.Length != reward_id.Length || reward_id.Length != reward_qty.Length)
		{
			return;
		}
		StringBuilder stringBuilder = new StringBuilder();
		// With 2 rewards and 3 slots, slots 0 and 1 are shown and slot 2 is hidden. Rewards beyond
		// the slot count are never shown.
		for (int i = 0; i < objSlots.Length; i++)
		{
			bool active = i < reward_type.Length;
			objSlots[i].SetActive(active);
			if (!active)
			{
				continue;
			}
			UIHelper.ObtainType obtainType = UIHelper.ToEnumObtain(reward_type[i]);
			string title = string.Empty;
			switch (obtainType)
			{
			case UIHelper.ObtainType.money:
				title = NetTable.GetObjTxtTitle(UIHelper.GetObjectKeyWithUnderLine(reward_type[i], reward_id[i]));
				imgRewards[i].sprite = SprRefer.Instance.GetMoneySprite(reward_id[i], true);
				break;
			// Any other obtain type leaves the title empty and the slot's previous sprite in
			// place.
			default:
				break;
			case UIHelper.ObtainType.ticket:
				title = NetTable.GetObjTxtTitle(UIHelper.GetObjectKeyWithUnderLine(reward_type[i], reward_id[i]));
				imgRewards[i].sprite = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(reward_type[i], reward_id[i]));
				break;
			case UIHelper.ObtainType.energy:
				title = NetTable.GetObjTxtTitle(reward_type[i]);
				imgRewards[i].sprite = SprRefer.Instance.GetEnergySprite(true);
				break;
			}
			long qty;
			// A numeric quantity gets thousands separators, so "1500" becomes "1,500". Text that
			// does not parse is used as it is.
			string arg = string.Format(NetTable.GetUITxt("common_number3"), long.TryParse(reward_qty[i], out qty) ? qty.ToString("N0") : reward_qty[i]);
			stringBuilder.AppendFormat("{0} {1:N0} ", title, arg);
		}
		txtCondition.text = string.Format(NetTable.GetUITxt("fam_info_attend_reward_text_01"), pParam.check_fr);
		txtReward.text = string.Format(NetTable.GetUITxt("fam_info_attend_reward_text_02"), stringBuilder.ToString());
	}
}
