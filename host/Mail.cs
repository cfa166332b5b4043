using UnityEngine;

// Mail box, quests and missions: the reward pop-up they open.
public static partial class Scenes
{
    // The mail box's row: the row is its base item (ExtendScrollMailBox asks the row for it), which each tab's row
    // script fills, with a gift's reward (in its item picture) and a note's avatar picture of its own (each row a copy;
    // blank rows took the first one's).
    private static void MailRow(ScrollGrid lines)
    {
        ItemMailBoxBase row = Child<ItemMailBoxBase>(lines.transform, "row");
        row.objItemThumb = Objects(row.transform, true, "itemThumb")[0];
        row.rewardBase = Child<RewardBase>(row.objItemThumb.transform, "rewardBase");
        row.avatarThumb = Child<AvatarThumb>(row.transform, "avatarThumb");
        row.gameObject.AddComponent<ItemMailBoxGift>().baseItem = row;
        row.gameObject.AddComponent<ItemMailBoxReceive>().baseItem = row;
        row.gameObject.AddComponent<ItemMailBoxSend>().baseItem = row;
        lines.instatiateTrs = (RectTransform)row.transform;
    }

    // The reward pop-up (PopGetItem) lays out a page of six reward slots, with page arrows (0 disabled, 1 enabled).
    private static void RegisterRewardPopup()
    {
        EngineHost.RegisterBlank<PopGetItem>(pop =>
        {
            GameObject[] slots = Objects(pop.transform, false, Numbered("slot", 6));
            pop.rtItems = System.Array.ConvertAll(slots, o => o.GetComponent<RectTransform>());
            pop.objJackpot = System.Array.ConvertAll(slots, o => Objects(o.transform, false, "jackpot")[0]);
            pop.objNotObtains = System.Array.ConvertAll(slots, o => Objects(o.transform, false, "notObtain")[0]);
            pop.sprArrow = new Sprite[2];
            SetField(pop, "rewardBase", System.Array.ConvertAll(slots, o => Child<RewardBase>(o.transform, "rewardBase")));
            pop.sprArrow = new Sprite[2];   // the page arrows: disabled, enabled
        });
        // The note pop-up's addressee and text: a keyboard field each (else both are the scene's one such field); a field
        // the pop-up already made is kept (a second one of the same name was not the one `type` reached).
        EngineHost.RegisterBlank<PopMail>(pop =>
        {
            if (pop.targetInput.transform.parent != pop.transform) pop.targetInput = Child<NInputFieldCtrl>(pop.transform, "targetInput");
            if (pop.contentsInput.transform.parent != pop.transform) pop.contentsInput = Child<NInputFieldCtrl>(pop.transform, "contentsInput");
        });
    }
}
