using System.Reflection;
using System;
using GameLib;
using UnityEngine;
using UnityEngine.UI;
using Page = UISceneController.Page;
using Scene = UISceneController.Scene;
using STAGE_MODE = NetStageForm.STAGE_MODE;

// The scenes of the areas other than the start: stages, dancing hall, garden, tournaments. Each
// makes the root objects its code looks for (FindObjectOfType, BaseMain<T>.Instance, GetComponent
// on the controller's own object). Fields a controller fills itself at run time (the music
// station, camera and props it finds, avatars, net handlers) are kept empty, as the scene leaves
// them.
public static partial class Scenes
{
    private static void RegisterAreaScenes()
    {
        Register(Scene.StoryStage, StoryStageScene);
        Register(Scene.PVPLobby, PvpLobbyScene);
        Register(Scene.PVPCombineStage, PvpCombineStageScene);
        Register(Scene.FamStage, FamStageScene);
        Register(Scene.ScoreBattleStage, ScoreBattleStageScene);
        Register(Scene.Garden, GardenScene);
        Register(Scene.EventStoryStage, EventStoryStageScene);
        Register(Scene.TournamentLobby, TournamentLobbyScene);
        Register(Scene.Senario, SenarioScene);
        Register(Scene.Tutorial_1th, TutorialScene);
        EngineHost.RegisterPrefab("UI/TutorialMgr", TutorialMgrPrefab);
    }

    // 03.StoryStage: StoryStage with the music station, camera and props it finds when it starts.
    private static void StoryStageScene()
    {
        MusicStation music;
        StoryStageObjects(out music);
    }

    private static StoryStage StoryStageObjects(out MusicStation music, Action<Animation> cameraClips = null)
    {
        MusicStation station = music = Root<MusicStation>("MusicStation", MusicStationParts);
        Camera world = StageCamera().GetComponent<Camera>();
        if (cameraClips != null) cameraClips(world.GetComponent<Animation>());
        Root<PropsManager>("PropsManager", props => PropsParts(props, world));
        // The scene holds the stage's music station (its Update reads it from the first frame, loading or not).
        return Root<StoryStage>("StoryStage", stage => { stage.musicStation = station; EngineHost.KeepNull(stage, "stageCamera", "propManager", "autoPanel"); StoryStageParts(stage); });
    }

    // The stage camera the stage scripts find: its Camera and the Animation it plays.
    private static StageCameraController StageCamera()
    {
        return Root<StageCameraController>("StageCamera", cam =>
        {
            StageCameraClips(cam);
            cam.gameObject.AddComponent<Camera>();
            cam.gameObject.AddComponent<Animation>();
        });
    }

    // 04.PVPLobby: MainPvp with the lobby, game room and date room pages. The UI net controller
    // sits on MainPvp's object, where every page's pvpNet finds it.
    private static void PvpLobbyScene()
    {
        Popups();
        Root<MainPvp>("MainPvp", main =>
        {
            var net = main.gameObject.AddComponent<PVPUINetController>();
            EngineHost.KeepNull(net, "netHandler", "UITournLobby", "UITournReady");
            var lobby = AddPage<PVPUILobby>(main, Page.MAIN_PAGE_LOBBY, page =>
            {
                page.viewer = AddPage<PVPSubPageRoomList>(page, Page.SUB_PAGE, sub =>
                {
                    sub.rooms = Array.ConvertAll(Numbered("room", 15), n => RoomRow(Child<ItemPvpRoom>(sub.transform, n)));   // the list's 15 rows
                    // The detail a row opens holds its texts, mode icons and a row per seat: thumb, grade, level and nickname with its gradation.
                    sub.transDetail = Child<RectTransform>(sub.transform, "transDetail");
                    foreach (string text in new[] { "txtBpm", "txtDiff", "txtObCnt", "txtPlayerCnt" })
                        typeof(PVPSubPageRoomList).GetField(text).SetValue(sub, Child<Text>(sub.transDetail, text));
                    sub.iconMode = Objects(sub.transDetail, false, "iconQuiet", "iconGrade");
                    sub.objDetailPlayers = Objects(sub.transDetail, true, Numbered("player", 6));
                    sub.avatarThumbs = Array.ConvertAll(sub.objDetailPlayers, o => Child<AvatarThumb>(o.transform, "avatarThumb"));
                    sub.imgGrades = Array.ConvertAll(sub.objDetailPlayers, o => Child<Image>(o.transform, "imgGrade"));
                    sub.txtLvls = Array.ConvertAll(sub.objDetailPlayers, o => Child<Text>(o.transform, "txtLvl"));
                    sub.txtNicks = Array.ConvertAll(sub.objDetailPlayers, o => Child<Text>(o.transform, "txtNick"));
                    sub.gradationNickName = Array.ConvertAll(sub.txtNicks, t => t.gameObject.AddComponent<Gradation>());
                });
                page.recordViewer = AddPage<PvpSubPageRecord>(page, Page.SUB_PAGE, sub =>
                {
                    // Tabs WithUser and Record, each with its scroll and empty notice.
                    sub.btnTabs = Buttons(sub, Names<PvpSubPageRecord.Tab>("btn"));
                    sub.scroll = Objects(sub.transform, true, Names<PvpSubPageRecord.Tab>("scroll"));
                    sub.emptyContainer = Objects(sub.transform, false, Names<PvpSubPageRecord.Tab>("empty"));
                    // The players met in a list of their own; the rooms played in rows as the list's, as many as the server keeps (HallHistory).
                    sub.historyPlayerGrid = List<ExtendScrollPvpPlayerHistory>(sub.scroll[0].transform, "grid", true);
                    sub.historyRooms = Array.ConvertAll(Numbered("room", 10), n => RoomRow(Child<ItemPvpRoom>(sub.scroll[1].transform, n)));
                    sub.referSprBtns = new Sprite[2];   // selected, unselected
                });
            });
            var room = AddPage<PVPRoom>(main, Page.MAIN_PAGE_GAMEROOM, page => { page.pvpUILobby = lobby; RoomParts(page); });
            var date = AddPage<DateRoom>(main, Page.MAIN_PAGE_DATE, page => page.doPrevOnLeave = true);   // the back key leaves the date through its own leave
            net.UILobby = lobby;
            net.UIRoom = room;
            net.dateRoom = date;
            main.stateGroup = new UIBaseState[] { lobby, room, date };
        });
    }

    // 05.PVPCombineStage: PVPStage_Combine spawns the music station and the stage of the room's
    // stage mode from its prefab rows, then turns on the props and the camera.
    private static void PvpCombineStageScene()
    {
        var cam = StageCamera();
        var props = Root<PropsManager>("PropsManager", p => PropsParts(p, cam.GetComponent<Camera>()));
        cam.gameObject.SetActive(false);
        props.gameObject.SetActive(false);
        StagePositions();
        Root<PVPStage_Combine>("PVPStage_Combine", combine =>
        {
            combine.stageMainCam = cam;
            combine.propsManager = props;
            var modes = (STAGE_MODE[])Enum.GetValues(typeof(STAGE_MODE));
            combine.ctrlMusicStation = Array.ConvertAll(modes, mode => mode == STAGE_MODE.FAMWAR ? null : StagePrefab<MusicStationPVP>());
            combine.ctrlStage = Array.ConvertAll(modes, StagePrefabFor);
        });
    }

    // The stage class each stage mode plays (NetStageForm.ConvertBattlePartyMode, the modes the
    // stage classes test); FAMWAR has no stage class.
    private static GameObject StagePrefabFor(STAGE_MODE mode)
    {
        switch (mode)
        {
            case STAGE_MODE.VERSUS_SINGLE:
            case STAGE_MODE.VERSUS_TEAM:
            case STAGE_MODE.COUPLE:
            case STAGE_MODE.BEATUP:
                return StagePrefab<PVPStages>(typeof(PVPStagesAvatarMgr), typeof(PVPStagesUI));
            case STAGE_MODE.CLUB:
                return StagePrefab<ClubStage>(typeof(ClubInit), typeof(ClubUI), typeof(ClubAvatarMgr), typeof(ClubScoreCalculater));
            case STAGE_MODE.BATTLE_PARTY:
            case STAGE_MODE.FAM_BATTLE_PARTY:
            case STAGE_MODE.COUPLE_BATTLE_PARTY:
                return StagePrefab<BattlePartyStage>(typeof(BattleParyAvatarMgr), typeof(BattlePartyUI));
            case STAGE_MODE.WEDDING:
            case STAGE_MODE.LOVE_PARTY:
                return StagePrefab<WeddingStage>(typeof(WeddingAvatarMgr), typeof(WeddingUI));
            default:
                return null;
        }
    }

    // One prefab per class, carrying T (and the helpers that sit on T's object); the stage's init
    // finds the music station and the net handler itself.
    private static GameObject StagePrefab<T>(params Type[] helpers) where T : MonoBehaviour
    {
        string path = "Host/PVPCombineStage/" + typeof(T).Name;
        EngineHost.RegisterPrefab(path, root =>
        {
            T comp = root.AddComponent<T>();
            if (comp is MusicStation) MusicStationParts((MusicStation)(object)comp);
            if (comp is MusicStationPVP) BeatupParts((MusicStation)(object)comp);
            foreach (Type helper in helpers) root.AddComponent(helper);
            foreach (Component helper in root.GetComponents<Component>()) if (helper is PVPStagesAvatarMgr || helper is PVPStagesUI || helper is BattleParyAvatarMgr || helper is BattlePartyUI || helper is WeddingAvatarMgr || helper is WeddingUI || helper is ClubAvatarMgr || helper is ClubUI) { SlotArrays(helper); SpriteArrays(helper); }   // per-seat parts, sprite sets
            foreach (Component helper in root.GetComponents<Component>()) helper.GetType().GetField("avatar_eff_judge")?.SetValue(helper, JudgeEffect(root.transform));   // the avatar helper's judge mark
            if (comp is ClubStage)
            {
                EngineHost.KeepNull(comp, "musicStation", "netHandler");
                ClubUI ui = root.GetComponent<ClubUI>();
                EngineHost.KeepNull(ui, "stageCamera");
                ((ClubStage)(object)comp).myPlayer = new NetPlayer();   // the prefab's player has no avatar (a blank one, never set, got the finish's hand tail)
                ui.flowerTextTexture = new Texture[1];   // the PR time's closing flower text (one picture: the code never draws the last of more)
                for (int i = 4; i < ui.panel_PlayerRanks.Length; i++) UnityEngine.Object.DestroyImmediate(ui.panel_PlayerRanks[i].gameObject, true);
                System.Array.Resize(ref ui.panel_PlayerRanks, 4);   // a score bar per player of the four (the score update fills every bar)
            }
            else if (comp is MultiStageBase)
            {
                EngineHost.KeepNull(comp, "musicStation");
                ((MultiStageBase)(object)comp).myPlayer = new NetPlayer();   // as the club's: a blank avatar, never set, stayed on the stage, where a chat line asks every avatar its nickname
                // The observer's panel holds its text: ObserverMode shows and hides only the panel.
                ObserverMode observer = ((MultiStageBase)(object)comp).observer = Child<ObserverMode>(root.transform, "observer");
                observer.container = Objects(observer.transform, true, "container")[0];
                observer.ment = Child<Text>(observer.container.transform, "ment");
            }
            if (comp is WeddingStage) EngineHost.KeepNull(root.GetComponent<WeddingUI>(), "stageCamera");   // found on the scene, as the club's
            if (comp is PVPStages)
            {
                // The team match's score panel: a score and a mark per team (its totals are made on the first show).
                var team = root.GetComponent<PVPStagesUI>().panel_TeamScore = Child<PVPStage_TeamScorePanel>(root.transform, "panel_TeamScore");
                team.txtTeamScore = Parts<Text>(team.transform, "txtTeamScore", 3);
                team.imgTeam = Parts<RectTransform>(team.transform, "imgTeam", 3);
                EngineHost.KeepNull(team, "teamScore");
            }
            if (comp is MultiStageBase) ((MultiStageBase)(object)comp).currentState = MultiStageBase.MULTI_STATE.INIT;   // the prefab's first state
            typeof(T).GetField("storyResultPopup")?.SetValue(comp, ResultPopup(root.transform));   // the level-up pop-up of the result
            if (comp is ClubStage) ((ClubStage)(object)comp).currentState = CLUB_STATE.INIT;
            Type sfx = typeof(T).GetNestedType("STAGE_SFX");   // a clip per sound of the stage
            FieldInfo clips = typeof(T).GetField("sfxClips");
            if (sfx != null && clips != null) clips.SetValue(comp, new AudioClip[Enum.GetValues(sfx).Length]);
        });
        return Resources.Load<GameObject>(path);
    }

    // 06.FamStage: FamStage with its UI, init and avatar helpers on its object.
    private static void FamStageScene()
    {
        Root<MusicStation>("MusicStation", MusicStationParts);
        StageCamera();
        // The face-off spots the stage model holds (the shipped model is blank).
        new GameObject("position 0_0_2");
        new GameObject("position 0_0_1");
        Root<FamStage>("FamStage", stage =>
        {
            FamStageParts(stage);
            stage.gameObject.AddComponent<FamInit>();
            EngineHost.KeepNull(stage, "musicStation", "ownAvatar");
        });
    }

    // 07.ScoreBattleStage: ScoreBattleStage with its UI, init and avatar helpers on its object.
    private static void ScoreBattleStageScene()
    {
        Root<MusicStationScoreBattle>("MusicStation", MusicStationParts);
        StageCamera();
        // The stage model's spots (the shipped model is blank): face-off, dance, attack, won pose, the boss's.
        foreach (string spot in new[] { "position 0_0_1", "position 0_0_2", "position 1_0_1", "position 1_0_2", "position 2_0_1", "position 3_0_1", "bossPosition" }) new GameObject(spot);
        Root<ScoreBattleStage>("ScoreBattleStage", stage =>
        {
            EngineHost.KeepNull(stage.gameObject.AddComponent<ScoreBattleUI>(), "stageCamera");
            stage.gameObject.AddComponent<ScoreBattleInit>();
            stage.gameObject.AddComponent<ScoreBattleAvatarMgr>().underCircle = Objects(stage.transform, false, "underCircle0");
            stage.sfxClips = new AudioClip[Enum.GetValues(typeof(ScoreBattleStage.STAGE_SFX)).Length];
            stage.resultUI = Objects(stage.transform, false, "resultUI")[0].AddComponent<ScoreBattleResult>();
            stage.resultUI.txtJudgeResult = Parts<Text>(stage.resultUI.transform, "judge", 6);
            stage.noteEffectManager = NoteEffect(stage.transform);
            // The won animation's one clip (sampled for 2.2 s).
            stage.resultUI.resultAnimation = Inactive<Animation>(stage.resultUI.transform, "resultAnimation");
            stage.resultUI.resultAnimation.clip = new AnimationClip();
            EngineHost.KeepNull(stage, "musicStation", "ownAvatar", "enemyAvatar", "bossAvatar");
        });
    }

    // 08.Garden: MainGarden with the garden page; its button rows follow MainAction and ToolAction.
    private static void GardenScene()
    {
        Popups();
        Root<MainGarden>("MainGarden", main => main.stateGroup = new UIBaseState[]
        {
            AddPage<MainUIGarden>(main, Page.MAIN_PAGE_GARDEN, page =>
            {
                page.btnMains = Buttons(page, Names<MainUIGarden.MainAction>("btn"));
                page.btnTools = Buttons(page, Names<MainUIGarden.ToolAction>("btn", MainUIGarden.ToolAction.NONE));
                GardenParts(page);
            }),
        });
    }

    // 09.EventStoryStage: EventStoryStage with the music station and props it finds.
    private static void EventStoryStageScene()
    {
        Root<MusicStationEventStory>("MusicStation", MusicStationParts);
        Camera world = StageCamera().GetComponent<Camera>();
        Root<PropsManager>("PropsManager", props => PropsParts(props, world));
        Root<EventStoryStage>("EventStoryStage", stage =>
        {
            stage.gameObject.AddComponent<EventStoryInit>();
            stage.gameObject.AddComponent<EventStoryUI>();
            stage.gameObject.AddComponent<EventStoryAvatarMgr>();
            stage.gameObject.AddComponent<EventStoryScoreCalcurator>();
            EngineHost.KeepNull(stage, "musicStation", "propManager", "ownAvatar", "enemyAvatar", "autoPanel");
            EventStoryStageParts(stage);
        });
    }

    // 10.TournamentLobby: MainTournament with the user-tournament list, the tournament page and
    // the matching room; the UI net controller sits on MainTournament's object.
    private static void TournamentLobbyScene()
    {
        Popups();
        Root<MainTournament>("MainTournament", main =>
        {
            var net = main.gameObject.AddComponent<PVPUINetController>();
            EngineHost.KeepNull(net, "netHandler", "UILobby", "dateRoom");
            // The list's rows, a fixed set the page fills from the top (ten, a guess).
            var list = AddPage<TournamentUILobby>(main, Page.MAIN_PAGE_USER_TOURNAMENT, page =>
            {
                page.touranemnts = Row<ItemTournament>(page, Numbered("tournament", 10));
                foreach (ItemTournament row in page.touranemnts) row.gameObject.AddComponent<FoldClip>();
                // The detail a row's btnDetail opens (OnTournamentDetailInfo moves it under the row): the host's thumb, grade,
                // nickname with its gradation, level and family, and the tier's rewards (three, a guess) or the empty mark.
                Transform detail = (page.objRoomDetailInfo = Objects(page.transform, false, "objRoomDetailInfo")[0]).transform;
                page.avatarThumbHost = Child<AvatarThumb>(detail, "avatarThumbHost");
                page.imgHostGrade = Child<Image>(detail, "imgHostGrade");
                page.txtHostNickName = Child<Text>(detail, "txtHostNickName");
                page.gradationHostNickName = page.txtHostNickName.gameObject.AddComponent<Gradation>();
                page.txtHostLvl = Child<Text>(detail, "txtHostLvl");
                page.txtHostFamName = Child<Text>(detail, "txtHostFamName");
                page.rewardBases = Row<RewardBase>(detail, Numbered("reward", 3));
                page.objRewardEmpty = Objects(detail, false, "objRewardEmpty")[0];
            });
            var ready = AddPage<TournamentUIReady>(main, Page.MAIN_PAGE_TOURNAMENT, page =>
            {
                // One panel per tournament kind shown here (UIHelper.RegistType GM and USER).
                page.objPanels = Objects(page.transform, false, "panelGM", "panelUSER");
                page.txtTimes = Array.ConvertAll(page.objPanels, p => Child<Text>(p.transform, "time"));
                page.txtRegisterCnts = Array.ConvertAll(page.objPanels, p => Child<Text>(p.transform, "registerCnt"));
                page.txtModes = Array.ConvertAll(page.objPanels, p => Child<Text>(p.transform, "mode"));
                page.txtGradeOnOffs = Array.ConvertAll(page.objPanels, p => Child<Text>(p.transform, "gradeOnOff"));
                page.txtBuffs = Array.ConvertAll(page.objPanels, p => Child<Text>(p.transform, "buff"));
                page.sliderTimes = Array.ConvertAll(page.objPanels, p => Child<Slider>(p.transform, "sliderTime"));
                page.imgSliderTimes = Array.ConvertAll(page.sliderTimes, s => Child<Image>(s.transform, "fill"));
                page.sprRemainTimes = new Sprite[3];
                page.btnRankTabs = Buttons(page, Names<TournamentUIReady.RANK_TAB>("btn"));
                page.btnEnter = Buttons(page, "btnEnter")[0];
                page.txtEnter = Child<Text>(page.btnEnter.transform, "txtEnter");   // the button's text
            });
            var room = AddPage<TournamentRoom>(main, Page.MAIN_PAGE_MATCHINGROOM, TournamentRoomPanels);
            ready.pageTournamentLobby = list;
            net.UITournLobby = list;
            net.UITournReady = ready;
            net.UIRoom = room;
            main.stateGroup = new UIBaseState[] { list, ready, room };
        });
    }

    // 97.Senario: the scenario player the story begin (or the tutorial) initialises.
    private static void SenarioScene()
    {
        // The skip button the tutorial finds by name, beside its inactive skip popup.
        Root<SenarioPlayer>("SenarioPlayer", player =>
        {
            player.btnSkip = Child<Button>(player.transform, "BtnSkip");
            Objects(player.transform, false, "skipPopup")[0].AddComponent<InGamePause_UI>();
        });
    }

    // 99.Tutorial_1th: TutorialStory with its helper, driving a story stage whose objects stay
    // hidden until the play starts.
    private static void TutorialScene()
    {
        MusicStation music;
        // The camera's intro shot lasts a second: the tutorial's first step waits for it.
        var intro = new AnimationClip();
        JsonUtility.FromJsonOverwrite("{\"m_Length\": 1}", intro);
        StoryStage stage = StoryStageObjects(out music, camera => camera.AddClip(intro, "cam_start"));
        Root<TutorialStory>("TutorialStory", tuto =>
        {
            var ui = tuto.gameObject.AddComponent<Tutorial_UI>();   // TutorialSupport's own object carries the tutorial's UI
            ui.hole = Parts<Image>(ui.transform, "hole", 2);   // the focus holes and their borders; sprites: circle, rect, hexagon
            ui.border = Parts<Image>(ui.transform, "border", 2);
            ui.sprHole = new Sprite[3];
            ui.sprBorder = new Sprite[3];
            tuto.gameObject.AddComponent<TutorialSupport>();
            tuto.storyStage = stage;
            tuto.storyIngameObjects = new[] { stage.gameObject, music.gameObject };
        });
    }

    // UI/TutorialMgr: the lobby tutorials' frame, on the manager's own object (their steps take its TutorialSupport).
    // The holes and the touch area sit in the mask canvas, the text in its holder in the description canvas, and the
    // skip button and pop-up in the skip canvas, which only the first tutorial (A1) shows.
    private static void TutorialMgrPrefab(GameObject root)
    {
        root.AddComponent<TutorialMgr>();
        var ui = root.AddComponent<Tutorial_UI>();
        ui.maskCanvas = Child<Canvas>(root.transform, "maskCanvas");
        ui.dicCanvas = Child<Canvas>(root.transform, "dicCanvas");
        ui.skipCanvas = Child<Canvas>(root.transform, "skipCanvas");
        ui.hole = Parts<Image>(ui.maskCanvas.transform, "hole", 2);
        ui.border = Parts<Image>(ui.maskCanvas.transform, "border", 3);   // the third frames a hexagon
        ui.sprHole = new Sprite[3];
        ui.sprBorder = new Sprite[3];
        ui.touchArea = Objects(ui.maskCanvas.transform, false, "touchArea")[0].AddComponent<Button>();   // shown by a step
        ui.holder = Child<Image>(ui.dicCanvas.transform, "holder");
        ui.txt = Child<Text>(ui.holder.transform, "txt");
        ui.btSkip = Child<Button>(ui.skipCanvas.transform, "btSkip");
        ui.skipPopupUI = Child<InGamePause_UI>(ui.skipCanvas.transform, "skipPopupUI");
        root.AddComponent<TutorialSupport>().uiCtrl = ui;
    }
}
