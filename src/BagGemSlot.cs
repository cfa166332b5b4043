/*
 * Shows one bag slot for a gem or ticket. OnUpdate with a null item shows the empty slot and
 * returns. Otherwise it shows the filled slot, binds the select button to report the item's type
 * and key, and draws the reward.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class BagGemSlot : ScrollItem
{
    public delegate void OnSelectListener(UIHelper.ObtainType type, string key);
    private OnSelectListener onSelectCallback = null;

    public GameObject objEmptySlot = null;
    public GameObject objFillSlot = null;
    public Button btnSelect = null;

    [SerializeField] private RewardBase rewardBase;

    private MainUIBag.BagItem bagItem;

    public void OnUpdate(MainUIBag.BagItem item = null, OnSelectListener callback = null)
    {
        bagItem = item;

        bool isFive = (bagItem != null);

        objEmptySlot.SetActive(!isFive);
        objFillSlot.SetActive(isFive);
        if (!isFive)
            return;

        onSelectCallback = callback;

        // Listeners are cleared first so repeated OnUpdate calls don't stack handlers.
        btnSelect.onClick.RemoveAllListeners();
        btnSelect.onClick.AddListener(() =>
        {
            if (onSelectCallback != null && bagItem != null)
                onSelectCallback(bagItem.type, bagItem.key);
        });

        switch (bagItem.type)
        {
            case UIHelper.ObtainType.gem:
            case UIHelper.ObtainType.ticket:
                // The amount is looked up in NetManager.monetary by key; other obtain types leave
                // RewardBase as it was.
                rewardBase.UpdateReward(bagItem.type, bagItem.key, NetManager.monetary[bagItem.key]);
                break;
        }
    }
}
