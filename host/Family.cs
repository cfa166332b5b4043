using GameLib;
using UnityEngine;
using UnityEngine.UI;

// Family pop-ups.
public static partial class Scenes
{
    // The family creation pop-up: one toggle per family category, in FamCategories order, each with its image.
    private static void RegisterFamily()
    {
        RegisterCouple();
        EngineHost.RegisterPrefab("UI/Pop/PopFamCreate", root =>
        {
            var pop = root.AddComponent<PopFamCreate>();
            pop.toggleCates = Row<Toggle>(pop, Names<FamHelper.FamCategories>("tog"));
            pop.imgToggles = Each<Image>(pop.toggleCates);
        });
    }
}
