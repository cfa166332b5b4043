/*
 * Renders one secret-cube gem slot. A non-null GemMaterial shows the slot, hands its key and count
 * to the reward view and wires the button to the selection callback, while null shows the empty
 * state.
 */
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class ItemCubeGem : ScrollItem {
    // Private Value
    private MainUISecretCube.OnSelectGem onSelectCallback;

    // Inspector
    public GameObject objSlot;
    public GameObject objEmpty;

    [SerializeField]
    private RewardBase rewardBase;

    public Button btnSelect;
    
    // Property
    public MainUISecretCube.OnSelectGem OnSelectCallback {
        set { onSelectCallback = value; }
    }
    
    // Public Function
	public void OnUpdate(MainUISecretCube.GemMaterial pGem) {
		bool isEnable = pGem != null;

		objSlot.SetActive(isEnable);
		objEmpty.SetActive(!isEnable);

		// Cleared on each call so a redrawn slot never keeps an earlier gem's handler.
		btnSelect.onClick.RemoveAllListeners();

		if (isEnable) {
			btnSelect.onClick.AddListener(() => {
				if (onSelectCallback != null) {
					onSelectCallback(pGem);
				}
			});

			rewardBase.UpdateReward(UIHelper.ObtainType.gem, pGem.key, pGem.matCount);
		}
	}
}
