using UnityEngine;
using UnityEngine.UI;

// Couple ring pop-ups: the special ring recipe and the enchant show four material slots each (the
// code's MAX_MATERIAL); the enchant pop-up shows the ring before and after.
public static partial class Scenes
{
    private static void RegisterCouple()
    {
        EngineHost.RegisterPrefab("UI/Pop/PopMakeCoupleSRing", root =>
        {
            var pop = root.AddComponent<PopMakeCoupleSRing>();
            pop.btnRingMaterials = Buttons(pop, Numbered("mat", 4));
            pop.imgMats = Each<Image>(pop.btnRingMaterials);
            pop.imgBgs = Row<Image>(pop, Numbered("bg", 4));
            pop.ringMaterialBases = Row<RewardBase>(pop, Numbered("reward", 4));
        });
        EngineHost.RegisterPrefab("UI/Pop/PopCoupleRingEnchant", root =>
        {
            var pop = root.AddComponent<PopCoupleRingEnchant>();
            pop.ringScripts = Row<CoupleRing>(pop, "ringNow", "ringNext");
            pop.txtCpBonuses = Row<Text>(pop, "bonusNow", "bonusNext");
            pop.btnRingMaterials = Buttons(pop, Numbered("mat", 4));
            pop.imgMats = Each<Image>(pop.btnRingMaterials);
            pop.imgBgs = Row<Image>(pop, Numbered("bg", 4));
            pop.ringMaterialBases = Row<RewardBase>(pop, Numbered("reward", 4));
        });
    }
}
