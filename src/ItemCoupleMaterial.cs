/*
 * Shows one couple storage slot as empty or filled. A filled slot renders the item reward and
 * marks ring items with a special background. Clicking it reports the item's obtain type and
 * storage record.
 */
using UnityEngine;

using GameLib;
using UnityEngine.UI;

public class ItemCoupleMaterial : ScrollItem 
{
	// delegate, event
	public delegate void OnSelectListener(UIHelper.ObtainType type, NetData.CoupleStorageData storageData);
	private OnSelectListener onSelectCallback;

	// public, protected variables
	public GameObject		objEmptySlot;
	public GameObject		objFillSlot;
	public GameObject		objSpecialBg;
	public Button			btnSelect;
	
	[SerializeField]
	private RewardBase		rewardBase;

	// private variables

	// functions	
	public void UpdateItem(NetData.CoupleStorageData pStorage = null, OnSelectListener callback = null)
    {
		// Calling with no arguments gives an empty slot. Its button listeners are still cleared,
		// so clicking it does nothing.
		bool 	bFilled				= (pStorage != null);
		objEmptySlot.SetActive(!bFilled);
		objFillSlot.SetActive(bFilled);	
		btnSelect.onClick.RemoveAllListeners();

		if(bFilled)
		{
			UIHelper.ObtainType 	obtainType		= UIHelper.IdToEnumObtain(pStorage.item_id, true, true);
			bool 					bSpecialMark	= (obtainType == UIHelper.ObtainType.ringob);
			
			objSpecialBg.SetActive(bSpecialMark);

			if(rewardBase.imgRewardBg != null)
			{
				// Ring items hide the regular reward backgrounds and show objSpecialBg instead.
				// The null checks allow RewardBase setups that lack these images.
				rewardBase.imgRewardBg.gameObject.SetActive(!bSpecialMark);
			}
			if(rewardBase.imgRewardBgFront != null)
			{
				rewardBase.imgRewardBgFront.gameObject.SetActive(!bSpecialMark);
			}
			// The lambda reads onSelectCallback at click time, so assigning it after AddListener
			// still affects clicks.
			btnSelect.onClick.AddListener( () => { 
				if(onSelectCallback != null)
					onSelectCallback(obtainType, pStorage);
			});
			rewardBase.UpdateReward(obtainType, pStorage.item_id, pStorage.amount);
			onSelectCallback = callback;			
		}
	}
}
