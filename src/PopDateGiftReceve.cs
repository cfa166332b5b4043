/*
 * Shows a gift the player received: Init fills the reward view from the gift type, ID and amount,
 * then writes a message built from that reward's amount text and the sender's name. The confirm
 * button closes the popup.
 */
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class PopDateGiftReceve : UIBasePopup
{
	[SerializeField]
	private RewardBase rewardBase;
	[SerializeField]
	private Text txtMsg;
	[SerializeField]
	private ButtonFx btnConfirm;

	protected override void Awake()
	{
		this.btnConfirm.onClick.AddListener(new UnityEngine.Events.UnityAction(SingletonWithMono<global::PopupManager>.Instance.ClosePopup));
	}

	public string Init(string pUserName, string pGiftType, string pGiftID, int pGiftAmount)
	{
		this.rewardBase.UpdateReward(pGiftType, pGiftID, new int?(pGiftAmount), null, false, false, RewardHelper.TEXT_TYPE.EXCHANGE_STORE, null, null);
		// The message's first argument is the amount string that UpdateReward just produced, and
		// the second is the sender's name.
		this.txtMsg.text = NetTable.GetUIFormat("dancinghall_gameroom_date_09_03", new object[]
		{
			rewardBase.rewardData.strRewardAmount,
			pUserName
		});
		// rewardData is read only after UpdateReward, so the returned name belongs to this gift.
		return this.rewardBase.rewardData.strRewardName;
	}
}
