using System.Linq;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

// Family pop-ups and the supply tab.
public static partial class Scenes
{
    // The family creation and category pop-ups: one toggle per family category, in FamCategories order, each with its image.
    private static void RegisterFamily()
    {
        RegisterCouple();
        EngineHost.RegisterPrefab("UI/Pop/PopFamCreate", root =>
        {
            var pop = root.AddComponent<PopFamCreate>();
            pop.toggleCates = Row<Toggle>(pop, Names<FamHelper.FamCategories>("tog"));
            pop.imgToggles = Each<Image>(pop.toggleCates);
            pop.inputName = Child<NInputFieldCtrl>(pop.transform, "inputName");   // its own (else the scene's one such field)
        });
        EngineHost.RegisterBlank<PopFamCategorySet>(pop => Each<Image>(pop.toggleCates = Row<Toggle>(pop, Names<FamHelper.FamCategories>("tog"))));
        // The message board's three notices: a modify and a cancel button, a label and an input each.
        EngineHost.RegisterBlank<PopFamMessageBoard>(pop =>
        {
            pop.btnModifys = Buttons(pop, Numbered("btnModify", 3));
            pop.btnCancels = Buttons(pop, Numbered("btnCancel", 3));
            pop.txtModifys = Labels(pop.btnModifys);
            pop.inputNotices = Row<NInputFieldCtrl>(pop, Numbered("inputNotice", 3));
        });
        // The mark pop-up: a tab and a mark part image per FamHelper.MarkType; a found family's row: its mark parts.
        EngineHost.RegisterBlank<PopFamMarkSet>(pop =>
        {
            pop.btnTabs = Buttons(pop, Names<FamHelper.MarkType>("tab"));
            pop.imgMarks = Row<Image>(pop, Names<FamHelper.MarkType>("mark"));
        });
        EngineHost.RegisterBlank<ItemFamFind>(row => row.imgMarks = Row<Image>(row, Names<FamHelper.MarkType>("mark")));
        // A family store row: the item's texts, picture, marks and Buy sit in objSlot, which an empty row hides (ItemFamStore.OnUpdate);
        // objNoItem is beside it. The level lock's text is in its mark.
        EngineHost.RegisterBlank<ItemFamStore>(row =>
        {
            row.txtLock.transform.SetParent(row.objLock.transform, false);
            foreach (Transform part in row.transform)
                if (part != row.objSlot.transform && part != row.objNoItem.transform) part.SetParent(row.objSlot.transform, false);
        });
        // A family's info made blank (the family pop-up's baseFam): its mark parts.
        EngineHost.RegisterBlank<BaseFamInfo>(fam => fam.imgMarks = Row<Image>(fam, Names<FamHelper.MarkType>("mark")));
        // The history list's icons, one per LookFamHistory.HistoryIconType.
        EngineHost.RegisterBlank<ExtendScrollFamHistory>(grid => grid.sprIcons = new Sprite[Names<LookFamHistory.HistoryIconType>("").Length]);
        EngineHost.RegisterBlank<ExtendScrollFamDonateRank>(grid => grid.sprRanks = new Sprite[3]);   // the donation ranking's medals of the first three places
        // The effect buff pop-up: a button and a rate text per buff (exp, den, npc).
        EngineHost.RegisterPrefab("UI/Pop/PopFamEffectBuff", root =>
        {
            var pop = root.AddComponent<PopFamEffectBuff>();
            pop.btnBuffs = Buttons(pop, Names<PopFamEffectBuff.FamBuffType>("btn"));
            pop.txtBuffs = Labels(pop.btnBuffs);
            pop.sprBuffs = new Sprite[pop.btnBuffs.Length];
        });
    }

    // The family supply tab: a button, gauge and level text per supply (mark, buff, store: SupportType
    // order), each button with its label.
    public static void FamSupportTab(FamSubPageInfo page)
    {
        var tab = page.supportTab = Child<ElementFamSupport>(page.panelFamTab[(int)FamSubPageInfo.Tab.Support].transform, "supportTab");
        tab.subPageInfo = page;
        string[] kinds = Names<FamHelper.SupportType>("", FamHelper.SupportType.a);
        tab.btnSupports = Buttons(tab, kinds.Select(k => "btn" + k).ToArray());
        Labels(tab.btnSupports);
        tab.sliderExps = Row<Slider>(tab, kinds.Select(k => "slider" + k).ToArray());
        tab.txtSliders = Row<Text>(tab, kinds.Select(k => "txtLv" + k).ToArray());
    }
}
