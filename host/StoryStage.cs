using System;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

// 03.StoryStage's inspector content: the arrays and parts its scripts index, in their plainest form
// (blank objects, unnamed sprites and clips, one name per camera clip), as the scene file holds them.
public static partial class Scenes
{
    static T[] Parts<T>(Transform parent, string name, int count) where T : Component
    {
        var parts = new T[count];
        for (int i = 0; i < count; i++) parts[i] = Child<T>(parent, name + i);
        return parts;
    }

    // The result pop-up's effects (level up, new episode, new mode), each with its number, shown a second each.
    static Story_Result_Popup ResultPopup(Transform parent)
    {
        Story_Result_Popup popup = Child<Story_Result_Popup>(parent, "storyResultPopup");
        popup.eff_Obj = Objects(popup.transform, false, "levelUp", "newEpisode", "newMode");
        foreach (GameObject eff in popup.eff_Obj) Child<Text>(eff.transform, "value");
        popup.eff_duration = new[] { 1f, 1f, 1f };
        return popup;
    }

    // The stage's own UI: score steps, bars, marks, the effects and the chabo preview.
    static void StoryStageParts(StoryStage stage)
    {
        Transform t = stage.transform;
        stage.hpBar = Array.ConvertAll(Parts<Image>(t, "hpBar", 2), bar => bar.rectTransform);   // images: the fever highlight tints them
        stage.feverBar = Parts<Image>(t, "feverBar", 3);
        stage.stepScore = new int[3];
        stage.stepScoreImages = Parts<Image>(t, "stepScore", 3);
        stage.stepScorePointSrcs = new Sprite[2];
        stage.noteLevelMark = Parts<Image>(t, "noteLevelMark", Enum.GetValues(typeof(StoryStage.STORYSTAGE_NOTE_LEVEL_MARK)).Length);
        stage.judgeCountSpr = new Sprite[4];
        stage.missionRewardIcons = new Sprite[3];   // dn, rb, other
        stage.cameraButtonSprites = new Sprite[2];
        stage.backgroundToggleButtonSprites = new Sprite[2];
        stage.handTails = Objects(t, false, "handTail0", "handTail1");
        stage.underCircles = Objects(t, false, "underCircle0", "underCircle1", "underCircle2");
        stage.sfxClips = new AudioClip[Enum.GetValues(typeof(StoryStage.STAGE_SFX)).Length];
        // The formation points the teams stand on: three players, then the enemies.
        foreach (string name in new[] { "Formation1", "Formation2", "Formation3", "Formation4", "Formation5", "Formation6" }) new GameObject(name);

        stage.noteEffectManager = NoteEffect(t);

        Story_ChaboPreview preview = Child<Story_ChaboPreview>(t, "chaboPreview");
        preview.noteSkins = NoteSkins();
        preview.attackChaboPreviewBoard = Parts<Story_ChaboPreviewBoard>(preview.transform, "board", 4);
        stage.chaboPreview = preview;

        // The boss banner waits inactive for the boss entry; its one clip plays, then it holds two seconds.
        stage.displayBossUI = Inactive<Story_Prop_Display_Boss>(t, "displayBossUI");
        stage.displayBossUI.bossNickname = Child<Text>(stage.displayBossUI.transform, "bossNickname");
        stage.displayBossUI.gameObject.AddComponent<Animation>().clip = new AnimationClip();

        // The pause panel and the result pages wait inactive until the stage opens them.
        stage.displayPauseUI = PausePanel(t);
        stage.resultSuccessUI = Inactive<Story_Result_Success_UI>(t, "resultSuccessUI");
        Transform success = stage.resultSuccessUI.transform;
        stage.resultSuccessUI.sprBtnRefer = new Sprite[2];   // next stage open, closed
        stage.resultSuccessUI.resultStar = Parts<Image>(success, "star", 3);
        stage.resultSuccessUI.txtJudgeResult = Parts<Text>(success, "judge", 6);
        stage.resultSuccessUI.objBuffIcons = Objects(success, false, "buffExp", "buffDen", "buffSp", "buffGem");
        foreach (GameObject icon in stage.resultSuccessUI.objBuffIcons) Child<Text>(icon.transform, "value");
        // The mission's reward icon and value, in the tab shown for a met mission only.
        stage.resultSuccessUI.missionReswardTab = Child<Image>(success, "missionReswardTab");
        stage.resultSuccessUI.missionRewardIcon = Child<Image>(stage.resultSuccessUI.missionReswardTab.transform, "missionRewardIcon");
        stage.resultSuccessUI.missionRewardValue = Child<Text>(stage.resultSuccessUI.missionReswardTab.transform, "missionRewardValue");
        // The won animation's one clip (sampled for 2.2 s) and the result pop-up.
        stage.resultSuccessUI.resultAnimation = Inactive<Animation>(success, "resultAnimation");
        stage.resultSuccessUI.resultAnimation.clip = new AnimationClip();
        stage.resultSuccessUI.storyResultPopup = ResultPopup(success);
        stage.resultFailUI = Inactive<Story_Result_Fail_UI>(t, "resultFailUI");
        // The fail page's buttons call it from the inspector.
        Child<Button>(stage.resultFailUI.transform, "btnExit").onClick.AddListener(stage.resultFailUI.ExitBattle);
        stage.resultFailUI.btnRetry = Child<Button>(stage.resultFailUI.transform, "btnRetry");
        stage.resultFailUI.btnRetry.onClick.AddListener(stage.resultFailUI.RetryBattle);
    }

    // The note effects: each pool's template (Start copies it to the pool's size).
    static Story_Prop_NoteEffect NoteEffect(Transform t)
    {
        Story_Prop_NoteEffect effect = Child<Story_Prop_NoteEffect>(t, "noteEffect");
        effect.normalAttackDmg = new Text[9];
        effect.normalAttackDmg[0] = Child<Text>(effect.transform, "normalAttackDmg");
        effect.criticalAttackDmg = new Text[9];
        effect.criticalAttackDmg[0] = Child<Text>(effect.transform, "criticalAttackDmg");
        effect.dodgeAttackDmg = new Image[9];
        effect.dodgeAttackDmg[0] = Child<Image>(effect.transform, "dodgeAttackDmg");
        effect.bonusScoreDmg = new Image[9];
        effect.bonusScoreDmg[0] = Child<Image>(effect.transform, "bonusScoreDmg");
        effect.effectFeverCoin = new GameObject[18];
        effect.effectFeverCoin[0] = Objects(effect.transform, false, "effectFeverCoin")[0];
        return effect;
    }

    static T Inactive<T>(Transform parent, string name) where T : Component
    {
        return Objects(parent, false, name)[0].AddComponent<T>();
    }

    // A stage's pause panel: its resume countdown's looping animation (one clip) and numbers 0..3, hidden until shown.
    static InGamePause_UI PausePanel(Transform parent)
    {
        InGamePause_UI pause = Inactive<InGamePause_UI>(parent, "pauseUI");
        pause.continueUI = Objects(pause.transform, false, "continueUI")[0];
        pause.aniContinue = Inactive<Animation>(pause.continueUI.transform, "aniContinue");
        pause.aniContinue.clip = new AnimationClip();
        pause.continueIMG = Parts<Image>(pause.continueUI.transform, "number", 4);
        foreach (Image number in pause.continueIMG) number.gameObject.SetActive(false);
        return pause;
    }

    // The note keys of the keynote rows (GameTable keynoteList): the touch keys' inputKeyNum, the number
    // pad's directions as the bubble notes name them (4, 6, 7, 9); the tutorial's key 6 is Btn_Note_R1.
    static readonly string[] NoteKeys = { "4", "6", "7", "9" };

    // The note skins (normal, half-and-half): one sprite set per note key, 1 to 9 (the tutorial's notes are key 6).
    static NoteSkinAsset[] NoteSkins()
    {
        return Array.ConvertAll(new[] { "normal", "half" }, name =>
        {
            var skin = ScriptableObject.CreateInstance<NoteSkinAsset>();
            skin.name = name;
            skin.noteSkin = new GameLib.ScriptableData.MusicStation_NoteSkin
            {
                skinInfos = Array.ConvertAll("123456789".ToCharArray(), key => new GameLib.ScriptableData.MusicStation_NoteSkin.SkinInfo { key = key.ToString() })
            };
            return skin;
        });
    }

    // The stage camera's clips, one each (two for the battle party).
    static void StageCameraClips(StageCameraController cam)
    {
        cam.start_anim_names = new[] { "cam_start" };
        cam.boss_anim_names = new[] { "cam_boss" };
        cam.ko_anim_names = new[] { "cam_ko" };
        cam.result_anim_names = new[] { "cam_result" };
        cam.battleParty_anim_names = new[] { "cam_party_a", "cam_party_b" };
        cam.dance_anim_names = new[] { "cam_dance" };
    }

    // The speech bubble and emoticon of slot 0, which PropsManager clones into slots 1-3.
    static void PropsParts(PropsManager props, Camera world)
    {
        props.worldCamera = world;
        props.mSpeechBubbleSrc = new Props_Speech_Bubble[4];
        props.mSpeechBubbleSrc[0] = Child<Props_Speech_Bubble>(props.transform, "speechBubble");
        props.mSpeechEmoticonSrc = new Props_Speech_Emoticon[4];
        props.mSpeechEmoticonSrc[0] = Child<Props_Speech_Emoticon>(props.transform, "speechEmoticon");
        EngineHost.KeepNull(props.mSpeechBubbleSrc[0], "avatarController");   // the speaker, given when one speaks
        EngineHost.KeepNull(props.mSpeechEmoticonSrc[0], "avatarController");
    }

    // The music station's parts: the standard note board with its note, the skins (note keys, note
    // board background, judge bar, input keys, judge effects) whose prefabs sit under an inactive
    // holder, and one sound slot per STAGE_SFX.
    static void MusicStationParts(MusicStation music)
    {
        Transform prefabs = Objects(music.transform, false, "prefabs")[0].transform;
        music.noteSkins = NoteSkins();
        music.sfxClips = new AudioClip[Enum.GetValues(typeof(MusicStation.STAGE_SFX)).Length];

        MusicStation_Prop_NoteBoard board = Child<MusicStation_Prop_NoteBoard>(music.transform, "noteBoard");
        board.NOTE_MAX_COUNT = 8;
        board.NOTE_WITDH = 80f;
        board.noteProps = new System.Collections.Generic.List<MusicStation_Prop_Note>();
        board.keynoteSrc = Child<MusicStation_Prop_Note>(board.transform, "keynote").gameObject;
        music.standard_NoteBoard = board;
        // The beat bar (TempoBar, as the tutorial finds it): a press on it judges the madi.
        MusicStation_Prop_TouchTempo tempo = Child<MusicStation_Prop_TouchTempo>(music.transform, "TempoBar");
        tempo.eventTrigger = tempo.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
        tempo.gameObject.AddComponent<OnPress>();
        music.prop_TouchTempo = tempo;
        // The ready display (madi 1, before the count-down) loops its animation's clip.
        music.display_musicReady = Child<MusicStation_Prop_Display_MusicReady>(music.transform, "display_musicReady");
        music.display_musicReady.aniReady = Child<Animation>(music.display_musicReady.transform, "aniReady");
        music.display_musicReady.aniReady.clip = new AnimationClip();

        music.noteBgSkin = Skin(prefabs, UIHelper.SkinDetailType.KEYNOTE_BG_MUSICSTATION, bg =>
        {
            GameObject highlight = Objects(bg, true, "Keynote_Board_BG_normal", "Keynote_Board_BG_fever", "Keynote_Board_BG_show", "Keynote_Board_BG_highlight")[3];
            Objects(highlight.transform, false, "Keynote_Board_Highlight")[0].AddComponent<Image>();   // shown in fever
        });
        music.judgeBarSkin = Skin(prefabs, UIHelper.SkinDetailType.JUDGEBAR_MUSICSTATION, bar =>
        {
            foreach (string name in new[] { "Judge_light_musicstation", "B_Judge_light_musicstation", "Judge_beads_on_0", "Judge_beads_on_1",
                "TouchKey_Judge_Beat_0", "TouchKey_Judge_Beat_1", "frontCover_0", "frontCover_1", "backCover_0", "backCover_1" })
                Child<Image>(bar, name).rectTransform.anchoredPosition = new Vector2(name.EndsWith("Judge_light_musicstation") ? 117.3f : 0f, 0f);
            // The judge light sits where the bead is as a madi begins (x 125.5, less the bar's 8.2): the
            // madi after a pattern opens on the light, as the tutorial's own tap at a madi's start expects.
        });
        // Two keys on each side (L/R), sorted by the last letter of their name: key i presses note i+1.
        music.inputSkin = Skin(prefabs, UIHelper.SkinDetailType.INPUT_MUSICSTATION, input =>
        {
            string[] names = { "Btn_Note_L1", "Btn_Note_R1", "Btn_Note_L2", "Btn_Note_R2" };
            for (int i = 0; i < names.Length; i++)
            {
                var key = Child<MusicStation_Prop_TouchNote>(Objects(input, true, "keys" + i)[0].transform, names[i]);
                key.gameObject.AddComponent<Button>().targetGraphic = key.gameObject.AddComponent<Image>();
                key.eventTrigger = key.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
                key.inputKeyNum = NoteKeys[i];
            }
        });
        music.judgeEffSkin = ScriptableObject.CreateInstance<DecoSkinAsset>();
        music.judgeEffSkin.decoSkin = new GameLib.ScriptableData.MusicStation_DecoSkin { skinSprites = new System.Collections.Generic.List<GameLib.ScriptableData.MusicStation_DecoSkin.SkinSprite>(), skinPrefabs = new System.Collections.Generic.List<GameLib.ScriptableData.MusicStation_DecoSkin.SkinPrefab>() };
        for (var type = UIHelper.SkinDetailType.JUDGE_PERFECT; type <= UIHelper.SkinDetailType.JUDGE_MISS; type++)
            music.judgeEffSkin.decoSkin.skinPrefabs.Add(new GameLib.ScriptableData.MusicStation_DecoSkin.SkinPrefab { type = type, targetObj = Objects(prefabs, true, type.ToString())[0] });
        BubbleParts(music);
    }

    // A deco skin asset holding one prefab of the given type, built under the holder.
    static DecoSkinAsset Skin(Transform prefabs, UIHelper.SkinDetailType type, Action<Transform> build)
    {
        GameObject prefab = Objects(prefabs, true, type.ToString())[0];
        prefab.AddComponent<RectTransform>();
        build(prefab.transform);
        var skin = ScriptableObject.CreateInstance<DecoSkinAsset>();
        skin.decoSkin = new GameLib.ScriptableData.MusicStation_DecoSkin
        {
            skinSprites = new System.Collections.Generic.List<GameLib.ScriptableData.MusicStation_DecoSkin.SkinSprite>(),
            skinPrefabs = new System.Collections.Generic.List<GameLib.ScriptableData.MusicStation_DecoSkin.SkinPrefab> { new GameLib.ScriptableData.MusicStation_DecoSkin.SkinPrefab { type = type, targetObj = prefab } }
        };
        return skin;
    }
}
