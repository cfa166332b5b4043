using UnityEngine;
using UnityEngine.UI;

// Couple ring pop-ups: the special ring recipe and the enchant show four and five material slots (each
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
        // The couple page's enchant flash and success effects: a clip of one name each (a skip sets the success
        // effect's state by the flash clip's name).
        foreach (string fx in new[] { "Host/Couple/EnchantAnimation", "Host/Couple/EnchantSuccAnimation" })
            EngineHost.RegisterPrefab(fx, root =>
            {
                var clip = new AnimationClip { name = "ring_enchant" };
                Animation ani = root.AddComponent<Animation>();
                ani.AddClip(clip, clip.name);
                ani.clip = clip;
            });
        // A couple grade row shows its den, EXP and CP bonuses (the code's three texts).
        EngineHost.RegisterBlank<ItemCoupleGradeSlot>(row => row.txtBenefit = Row<Text>(row, "txtDen", "txtExp", "txtCp"));
        EngineHost.RegisterPrefab("UI/Pop/PopCoupleRingEnchant", root =>
        {
            var pop = root.AddComponent<PopCoupleRingEnchant>();
            pop.ringScripts = Row<CoupleRing>(pop, "ringNow", "ringNext");
            pop.txtCpBonuses = Row<Text>(pop, "bonusNow", "bonusNext");
            pop.btnRingMaterials = Buttons(pop, Numbered("mat", 5));
            pop.imgMats = Each<Image>(pop.btnRingMaterials);
            pop.imgBgs = Row<Image>(pop, Numbered("bg", 5));
            pop.ringMaterialBases = Row<RewardBase>(pop, Numbered("reward", 5));
        });
    }
}
