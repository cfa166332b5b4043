using UnityEngine;
using UnityEngine.UI;

// The quest pages' lists.
public static partial class Scenes
{
    // A quest page's list and the row it clones (the caller gives the row its category pictures, one per tab): the
    // reward button drawn by its Image with its label, the two button sprites, and a reward display of its own.
    private static T QuestRow<T>(MainUIQuest page) where T : ItemAchieve
    {
        page.grid = List<ExtendScrollQuest>(page.transform, "grid", true);
        GameObject line = Objects(page.grid.transform, true, "line")[0];
        page.grid.GetComponent<ScrollGrid>().instatiateTrs = line.GetComponent<RectTransform>() ?? line.AddComponent<RectTransform>();
        T row = Child<T>(line.transform, "quest");
        row.sprReferBtn = new Sprite[2];
        row.btnReward = Buttons(row, "btnReward")[0];
        Child<Text>(row.btnReward.transform, "Text");
        SetField(row, "rewardBase", Child<RewardBase>(row.transform, "rewardBase"));
        return row;
    }
}
