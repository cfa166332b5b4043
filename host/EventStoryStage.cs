using System;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

// 09.EventStoryStage's inspector content: the arrays the event stage's UI, avatar effects and result
// pages index, and the stage model's spots its avatars walk to (the shipped model is blank).
public static partial class Scenes
{
    // The judge mark over another dancer's head (its avatar's head bone): one title per JUDGE_INDEX, drawn with
    // the music station's judge skin.
    static Avatar_Judge_Effect JudgeEffect(Transform t)
    {
        var effect = Inactive<Avatar_Judge_Effect>(t, "avatar_eff_judge");
        effect.judgeTitles = Array.ConvertAll(Enum.GetNames(typeof(Avatar_Judge_Effect.JUDGE_INDEX)), name => Child<MeshRenderer>(effect.transform, name).gameObject);
        var skin = effect.judgeEffSkin = ScriptableObject.CreateInstance<DecoSkinAsset>();
        skin.decoSkin = new GameLib.ScriptableData.MusicStation_DecoSkin { skinSprites = new System.Collections.Generic.List<GameLib.ScriptableData.MusicStation_DecoSkin.SkinSprite>(), skinPrefabs = new System.Collections.Generic.List<GameLib.ScriptableData.MusicStation_DecoSkin.SkinPrefab>() };
        for (var type = UIHelper.SkinDetailType.JUDGE_PERFECT; type <= UIHelper.SkinDetailType.JUDGE_MISS; type++)
            skin.decoSkin.skinPrefabs.Add(new GameLib.ScriptableData.MusicStation_DecoSkin.SkinPrefab { type = type });
        return effect;
    }

    static void EventStoryStageParts(EventStoryStage stage)
    {
        Transform t = stage.transform;
        stage.sfxClips = new AudioClip[Enum.GetValues(typeof(EventStoryStage.STAGE_SFX)).Length];
        stage.pauseUI = PausePanel(t);
        foreach (string side in new[] { "l", "r" })
            for (int i = 1; i <= 3; i++)
                foreach (string spot in new[] { "position {0}_{1}", "position {0}_{1}_{1}", "position {0}_{1}_{1}_{1}" }) new GameObject(string.Format(spot, side, i));

        // The avatars' effects: attack (mine, the enemy's, the enemy's bomb), defence (mine, the enemy's), one circle.
        EventStoryAvatarMgr avatars = stage.gameObject.GetComponent<EventStoryAvatarMgr>();
        avatars.aniEffAttack = Array.ConvertAll(Objects(t, false, "attack0", "attack1", "attack2"), o => { var a = o.AddComponent<Animation>(); a.clip = new AnimationClip(); return a; });
        avatars.aniEffDefense = Array.ConvertAll(Objects(t, false, "defense0", "defense1"), o => o.AddComponent<Avatar_Follow_Object>());
        avatars.underCircles = Objects(t, false, "underCircle0");
        avatars.avatar_eff_judge = JudgeEffect(t);

        // The battle UI: team gauges and scores (mine, the enemy's), the attack gauge and its fever
        // highlights, the three ace buttons over the team, the mode buttons by PLAY_MODE's last digit
        // (KEY2, KEY4, KEY2_FEVER, KEY4_FEVER) in a grid, each in its own holder.
        EventStoryUI ui = stage.gameObject.GetComponent<EventStoryUI>();
        ui.pauseUI = stage.pauseUI;
        ui.root = Child<Canvas>(t, "root");
        ui.root.worldCamera = ui.root.gameObject.AddComponent<Camera>();
        ui.gageScore = Parts<RectTransform>(t, "gageScore", 2);
        ui.hpBar = Array.ConvertAll(Parts<Image>(t, "hpBar", 3), bar => bar.rectTransform);   // images: the fever highlight tints them
        ui.gageFont = new Font[3];
        ui.txtGageScore = Parts<Text>(t, "txtGageScore", 2);
        ui.txtScore = Parts<Text>(t, "txtScore", 2);
        ui.feverBar = Parts<Image>(t, "feverBar", 3);
        ui.tweenTitle = Parts<Image>(t, "tweenTitle", 2);
        ui.panelAce = Inactive<RectTransform>(t, "panelAce");
        ui.btnAceChoice = Array.ConvertAll(Numbered("btnAce", 3), name => Child<Image>(ui.panelAce, name).gameObject.AddComponent<Button>());
        ui.panelMode = Inactive<RectTransform>(t, "panelMode");
        Transform grid = Child<GridLayoutGroup>(ui.panelMode, "grid").transform;
        ui.btnModeChoice = Array.ConvertAll(Numbered("mode", 4), name => Child<Image>(Objects(grid, true, name)[0].transform, "btnMode").gameObject.AddComponent<Button>());

        // The won page: six judge counts, four buff marks with their values, the one clip it samples, the result pop-up.
        stage.resultSuccessUI = Inactive<EventStoryResult_SuccessUI>(t, "resultSuccessUI");
        EventStoryResult_SuccessUI success = stage.resultSuccessUI;
        success.resultAnimation = Child<Animation>(success.transform, "resultAnimation");
        success.resultAnimation.clip = new AnimationClip();
        success.txtJudgeResult = Parts<Text>(success.transform, "judge", 6);
        success.objBuffIcons = Objects(success.transform, false, "buffExp", "buffDen", "buffSp", "buffGem");
        foreach (GameObject icon in success.objBuffIcons) Child<Text>(icon.transform, "value");
        success.storyResultPopup = ResultPopup(success.transform);
        SetField(success, "rewardBases", Row<RewardBase>(success, Numbered("reward", 3)));   // the won round's drop (set_estory_done's reward)
        foreach (string name in new[] { "btnRetry", "btnNextMap", "btnStageMap", "btnMain" })
            typeof(EventStoryResult_SuccessUI).GetField(name).SetValue(success, Child<Button>(success.transform, name));
        stage.resultFailUI = Inactive<EventStoryResult_FailUI>(t, "resultFailUI");
        stage.resultFailUI.btnMap = Child<Button>(stage.resultFailUI.transform, "btnMap");
        stage.resultFailUI.btnRetry = Child<Button>(stage.resultFailUI.transform, "btnRetry");
    }

    // The event ready page's helper list: ten rows, each sized by its layout element (the detail view sets its
    // height), with its select button (and label) and its nickname's gradation.
    static void EventStoryFriendRows(EventStorySubPageFriend sub)
    {
        sub.listItem = Array.ConvertAll(Numbered("friend", 10), name =>
        {
            var item = Child<ItemEventStoryFriend>(sub.transform, name);
            item.gameObject.AddComponent<LayoutElement>();
            item.btnSelect = Child<Image>(item.transform, "btnSelect").gameObject.AddComponent<Button>();   // drawn by its image: selected or not
            item.txtButton = Child<Text>(item.btnSelect.transform, "txtButton");   // its label: ShowSelectButton hides the label's parent
            // The row's texts sit in objActivate, which a hidden row (SetHide) turns off.
            item.objActivate = Objects(item.transform, true, "objActivate")[0];
            foreach (string text in new[] { "txtLevel", "txtRelation", "txtCooldown" })
                typeof(ItemEventStoryFriend).GetField(text).SetValue(item, Child<Text>(item.objActivate.transform, text));
            item.txtNickname = Child<Text>(item.objActivate.transform, "txtNickname");
            item.gradationNickName = item.txtNickname.gameObject.AddComponent<Gradation>();
            item.gradationNickName.text = item.txtNickname;
            item.crown = Child<Image>(Objects(item.transform, true, "crownFrame")[0].transform, "crown").gameObject;
            return item;
        });
    }
}
