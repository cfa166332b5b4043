/*
 * Shows PvP costume slots in a scroll list sized by the VIP slot cap rather than by owned
 * costumes, and records the costume in the slot the user picks.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

using static GameLib.NetData;

public class ExtendScrollPvpCody : ScrollLimitedController
{
	private List<GameLib.NetData.Codi>  codysotreList = new List<GameLib.NetData.Codi> ();
	public ToggleGroup tg;

	public Codi selectedCodySlot;
	public void SetCondition()
	{
		codysotreList = GameLib.NetManager.invenCodies;
		selectedCodySlot = null;
		// This cap can exceed the inventory count, so higher slots show as empty.
		gridMaxAmount = GameLib.VipHelper.MaxCoordiSlotCount();
		Init (true, null);
	}

	protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
	{
		ItemPvpCody item = obj.GetComponentInChildren<ItemPvpCody>();

		item.Index = itemIdx;
		// Slots past the end of the inventory get null, for example slot 5 with 3 costumes.
		Codi codi = itemIdx >= codysotreList.Count ? null : codysotreList[itemIdx];

		item.OnUpdate (codi);

		item.btnChange.group = tg;

		item.SetListenner (delegate(int pIdx) {
			// Picking an empty slot resets the selection to null.
			selectedCodySlot = pIdx >= codysotreList.Count ? null : codysotreList[pIdx];
		});

	}
}
