using System;
using UnityEngine;
using UnityEngine.UI;

// 06.FamStage's inspector content: the arrays the family stage's UI, result pages and sounds index.
public static partial class Scenes
{
    static void FamStageParts(FamStage stage)
    {
        Transform t = stage.transform;
        stage.sfxClips = new AudioClip[Enum.GetValues(typeof(FamStage.STAGE_SFX)).Length];
        stage.pauseUI = PausePanel(t);

        // The HP panel: the four waiting NPCs' portraits and death marks, the bar sprites by tier
        // (none, 1-4, 5-8, 9-12, 13+ bars left) and the bar count that pops on a change.
        FamUI ui = stage.gameObject.AddComponent<FamUI>();
        ui.poolENEMY = Parts<Image>(t, "poolENEMY", 4);
        ui.poolDeath = Objects(t, false, Scenes.Numbered("poolDeath", 4));
        ui.referHP = new Sprite[5];
        ui.referDMG = new Sprite[5];
        ui.remainHpAmount = Child<Text>(t, "remainHpAmount");
        ui.remainHpAmount.gameObject.AddComponent<TweenObjScale>().rects = new[] { ui.remainHpAmount.rectTransform };

        // The avatars' circle and the stage model's spots: dance, attack, won and lost poses.
        FamAvatars avatars = stage.gameObject.AddComponent<FamAvatars>();
        avatars.underCircle = Objects(t, false, "underCircle0", "underCircle1");
        foreach (string spot in new[] { "1_0_2", "1_0_1", "2_0_1", "3_0_1", "3_1_2", "3_1_1" }) new GameObject("position " + spot);

        // The won page: three rewards (den, family coins, family exp), five NPCs, its one clip.
        stage.successUI = Inactive<FamResult_SuccessUI>(t, "successUI");
        FamResult_SuccessUI success = stage.successUI;
        success.resultAnimation = Child<Animation>(success.transform, "resultAnimation");
        success.resultAnimation.clip = new AnimationClip();
        success.objRewardItems = Objects(success.transform, false, "rewardDn", "rewardFc", "rewardExp");
        success.objRewardTxt = Array.ConvertAll(success.objRewardItems, o => Child<Text>(o.transform, "value"));
        success.enemyNPC = Objects(success.transform, true, Scenes.Numbered("npc", 5));
        success.enemyKill = Objects(success.transform, false, Scenes.Numbered("kill", 5));
        success.enemyAlpha = Objects(success.transform, false, Scenes.Numbered("alpha", 5));
        success.enemyTexture = Array.ConvertAll(success.enemyNPC, o => o.AddComponent<Image>());
        success.btnOK = Child<Button>(success.transform, "btnOK");
        stage.failUI = Inactive<FamResult_FailUI>(t, "failUI");
        stage.failUI.btnOK = Child<Button>(stage.failUI.transform, "btnOK");
    }
}
