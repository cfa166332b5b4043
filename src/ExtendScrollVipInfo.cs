/*
 * Shows one VIP benefit image per VIP level in a limited scroll grid whose size SetCondition sets
 * to the highest VIP level.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExtendScrollVipInfo : ScrollLimitedController
{
    public void SetCondition() {
        gridMaxAmount = GameLib.VipHelper.MaxVipLv();
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj) {
        var image = obj.GetComponent<Image>();

        // Item indices start at zero and levels at one, so index 0 shows the level 1 image.
        var stampLv = itemIdx + 1;
        var path = GameLib.VipHelper.GetVipBenefitPath(stampLv);
        image.sprite = GameLib.ResourceManager.LoadSpriteICO(path);
    }
}
