/*
 * Opens the date gift store. OpenPopup first asks the server for the store list and opens the
 * popup only inside the reply callback. It then shows the paid and free ruby counts in the holder
 * and lists the products in the grid.
 */
using GameLib;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopDateGiftStore : UIBasePopup
{
	[SerializeField]
	private Button btnClose;
	[SerializeField]
	private BonusPaymentHolder holder;
	[SerializeField]
	private ExtendScrollDateGiftStore grid;

	protected override void Awake()
	{
		this.btnClose.onClick.AddListener(new UnityEngine.Events.UnityAction(SingletonWithMono<global::PopupManager>.Instance.ClosePopup));
	}

	public static void OpenPopup()
	{
		NetManager.GetDateStoreList(delegate(int pReal, int pFree, List<NetData.DateStoreProduct> pItemList)
		{
			PopDateGiftStore popDateGiftStore = SingletonWithMono<global::PopupManager>.Instance.OpenPopup<PopDateGiftStore>();
			// If no popup instance comes back, the fetched list and counts are dropped.
			if (popDateGiftStore == null)
			{
				return;
			}
			popDateGiftStore.UpdateHolder(pReal, pFree);
			popDateGiftStore.grid.Init(pItemList);
		});
	}

	/// <summary>
	/// pOrgRuby is the paid count and pBonusRuby is the free count, as passed from the store-list
	/// reply.
	/// </summary>
	public void UpdateHolder(int pOrgRuby, int pBonusRuby)
	{
		this.holder.UpdateHolder(pOrgRuby, pBonusRuby);
	}
}
