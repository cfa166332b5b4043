using System;
using System.Linq;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // ChatRefer's windows and log as objects of their own, so their fields (log and billboard
    // areas, the log's slider) are filled as a scene's would be; left to the stand-in's blank
    // filling they sit too deep and stay empty, and leaving a room page (PopupManager.ClosePopup
    // → ReturnToOriginWindow) fails on them.
    private static void ChatParts(ChatRefer chat)
    {
        chat.baseLog = Child<ChatLogBase>(chat.transform, "baseLog");
        chat.maxLogCount = 50;   // lines the log keeps (the scene's value; the code has none)
        chat.baseLog.logTextMesh = LogMesh(chat.baseLog, "logText");
        chat.baseLog.emotTextMesh = LogMesh(chat.baseLog, "emotText");
        chat.baseSignBoard = Child<ChatSignBoardBase>(chat.transform, "baseSignBoard");
        chat.boardColorTagList = ChatRefer.SIGNBOARD_COLOR_TAG.ToList();   // the board's colours, as the colour picker lists them
        chat.chatSmall = Child<ChatSmall>(chat.transform, "chatSmall");
        chat.chatOrigin = Child<ChatOrigin>(chat.transform, "chatOrigin");
        // The big window's tabs follow CHAT_TYPE up to the family tab; its three buttons take a sprite each for
        // normal and quiet mode.
        chat.chatOrigin.tabBtns = Buttons(chat.chatOrigin, Names<ChatRefer.CHAT_TYPE>("tab", ChatRefer.CHAT_TYPE.ALL, ChatRefer.CHAT_TYPE.OBSERVER));
        chat.chatOrigin.objHighlight = Objects(chat.chatOrigin.transform, false, Names<ChatRefer.CHAT_TYPE>("hl", ChatRefer.CHAT_TYPE.ALL, ChatRefer.CHAT_TYPE.OBSERVER));
        chat.vipLvIcons = new Sprite[12];   // a VIP mark per VIP level from 1 (the data's vipCondition goes to vip_12)
        chat.chatOrigin.sprEmotAndNot = new Sprite[2];
        chat.chatOrigin.sprMacroAndNot = new Sprite[2];
        chat.chatOrigin.sprChatInputAndNot = new Sprite[2];
        // Each chat pop-up is an object of its own under the pop-up layer, hidden until opened; a pop-up comes
        // before those derived from it (the search for one takes the first that is one).
        chat.canvasPop = Child<RectTransform>(chat.transform, "canvasPop");
        foreach (Type pop in typeof(ChatPopBase).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(ChatPopBase)) && !t.IsAbstract).OrderBy(t => t.BaseType != typeof(ChatPopBase)))
            Objects(chat.canvasPop, false, pop.Name)[0].AddComponent(pop);
        // The block list's tabs follow its GridTab, each with its highlight and the active and inactive sprites.
        ChatCutoff cutoff = chat.canvasPop.GetComponentInChildren<ChatCutoff>(true);
        cutoff.btnTab = Buttons(cutoff, Names<ChatCutoff.GridTab>("tab"));
        cutoff.imgTabHighlight = Array.ConvertAll(cutoff.btnTab, tab => Child<Image>(tab.transform, "highlight"));
        cutoff.sprActiveAndNot = new Sprite[2];
        // The macro's default phrases, one for each of the first four slots (the data has chatting_macro_default_0..3).
        SetField(chat.canvasPop.GetComponentInChildren<ChatMacro>(true), "DefaultMacroKey", Numbered("chatting_macro_default_", 4));
        // The macro list numbers its 15 phrase slots with a sprite each.
        EngineHost.RegisterBlank<ExtendScrollChatMacro>(grid => grid.sprMacroNum = new Sprite[15]);
        EngineHost.RegisterBlank<ItemChatBillBoard>(row => row.sprReportButton = new Sprite[2]);   // a board's report button: not reported, reported
        // Each window's log area fills the window, so the log shows as many lines as the window holds.
        foreach (ChatWindowBase window in new ChatWindowBase[] { chat.chatSmall, chat.chatOrigin })
        {
            window.logRect = Child<RectTransform>(window.transform, "logRect");
            window.logRect.anchorMin = Vector2.zero;
            window.logRect.anchorMax = Vector2.one;
        }
    }

    // A chat log text mesh: its renderer draws the font's material and the emoticon material.
    private static TextMesh LogMesh(ChatLogBase log, string name)
    {
        TextMesh mesh = Child<TextMesh>(log.transform, name);
        mesh.gameObject.AddComponent<MeshRenderer>().materials = Materials(2);
        return mesh;
    }
}

public static partial class Scenes
{
    private static void RegisterRooms()
    {
        // Parts the stage and the room use by index or as a sprite sheet: a couple score board follows its
        // two partners, a music row's tag sprites (tags 0 and 1), the result's score titles, the beat-up
        // keys, a sprite sheet of one cell drawn by its renderer (AnimSpriteSheet divides by its cell counts).
        EngineHost.RegisterBlank<PVPStage_Prop_CoupleScore>(board => board.parentAvatarControllers = new AvatarController[2]);
        EngineHost.RegisterBlank<ItemMusic>(row => row.referSprMusicTag = new Sprite[2]);
        EngineHost.RegisterBlank<TweenObjScale>(tween =>   // the club's vote touch grows its own rect, and is named by its player
        {
            tween.rects = new[] { Child<RectTransform>(tween.transform, "scale") };
            tween.gameObject.AddComponent<ClubVoteName>();
        });
        EngineHost.RegisterBlank<ItemDateGiftStore>(row => SetField(row, "rewardBase", Child<RewardBase>(row.transform, "rewardBase")));   // a gift row's own reward (blank, the rows share the first one's)
        EngineHost.RegisterBlank<ItemPvpInvite>(row =>
        {
            row.sprReferBtn = new Sprite[3];     // an invite row's button (on, off, observer) and on-air sprites
            row.sprReferOnAir = new Sprite[2];
            row.textureEmoticon.texture = new Texture2D(1, 1);   // the emoticon picture the row compares before it swaps
        });
        EngineHost.RegisterBlank<PVPStage_Result>(result =>
        {
            result.scoreTitleEx1 = Images(result.transform, "scoreTitleEx1_", 2);   // standard, bubble
            result.resultRank = System.Array.ConvertAll(Numbered("rank", 6), n => ResultRow(Child<PVPStage_Result_Rank>(result.transform, n)));   // a row per player
            Child<ResultExit>(result.transform, "btnExit");   // the page's exit (OnExit, wired in the scene)
            // The bonus panel: an object per PVPStage_Result.BUFF_KIND, each with its percentage, hidden until a bonus shows it.
            result.resultBuff.buffObjs = Objects(result.resultBuff.transform, false, Names<PVPStage_Result.BUFF_KIND>("buff"));
            foreach (GameObject buff in result.resultBuff.buffObjs) Child<Text>(buff.transform, "Text");
        });
        EngineHost.RegisterBlank<MusicStation_Prop_BeatupTouchTempo>(tempo =>
            tempo.eventTrigger = System.Array.ConvertAll(Numbered("trigger", 6), n => Child<UnityEngine.EventSystems.EventTrigger>(tempo.transform, n)));   // the six beat-up keys
        EngineHost.RegisterBlank<AnimSpriteSheet>(sheet =>
        {
            sheet.uvX = sheet.uvY = 1;
            if (sheet.GetComponent<Renderer>() == null) sheet.gameObject.AddComponent<MeshRenderer>();
        });
        // The room's outfit row (PopPvpCody): its back (saved, empty/VIP), its four slot frames (normal, colour,
        // VIP, brand) and its seven part slots (w, x, y, z, f, a, b), each with its icon, frame, part mark and not-owned mark.
        EngineHost.RegisterBlank<ItemPvpCody>(row =>
        {
            row.referSprBack = new Sprite[2];
            row.sprSlots = new Sprite[4];
            row.imgItemSlots = Images(row.transform, "part", 7);
            row.imgItemImgs = System.Array.ConvertAll(row.imgItemSlots, p => Child<Image>(p.transform, "imgIcon"));
            row.objParts = System.Array.ConvertAll(row.imgItemSlots, p => Objects(p.transform, true, "parts")[0]);
            row.objNotOwns = System.Array.ConvertAll(row.imgItemSlots, p => Objects(p.transform, false, "notOwn")[0]);
        });
        EngineHost.RegisterBlank<ItemVehicle>(row => row.sprGrade = new Sprite[5]);   // a ride's grade mark, grades 1..5 (the code's top grade 5)

        // The room-making pop-up: six category toggles, a toggle per observer mode (one group) with its highlight, the
        // five discs of the mode carousel and a disc sprite per mode (UIHelper.PvpMode 0..11).
        EngineHost.RegisterPrefab("UI/Pop/PopPvpRoomSpwanOption", root =>
        {
            var pop = root.AddComponent<PopPvpRoomSpwanOption>();
            pop.btnCateGroups = Row<Toggle>(pop, Numbered("tgCate", 6));
            foreach (Toggle t in pop.btnCateGroups) { t.image = t.gameObject.AddComponent<Image>(); Child<Text>(t.transform, "Text"); }
            string[] observers = Names<PVPLobby_NetHandler.PVPDataRoom.ObserverMode>("tg");
            pop.tgObservers = Row<Toggle>(pop, observers);
            var observerGroup = Child<ToggleGroup>(pop.transform, "observerGroup");
            foreach (Toggle t in pop.tgObservers) { t.image = t.gameObject.AddComponent<Image>(); t.group = observerGroup; }
            pop.objObserverHls = Objects(pop.transform, false, observers);
            pop.showModeList = new System.Collections.Generic.List<Image>(Images(pop.transform, "disc", 5));
            pop.referSprDisc = new Sprite[12];
            pop.referSprBtn = new Sprite[4];    // normal, disabled, category on, freshman
            pop.referSprBG = new Sprite[10];
        });

        // The quick-join pop-up: a toggle per quiet-room setting (UIHelper.PvpRoomQuiteMode), each drawn by
        // its image (on, off sprites) with its highlight.
        EngineHost.RegisterPrefab("UI/Pop/PopPvpInstantJoinOption", root =>
        {
            var pop = root.AddComponent<PopPvpInstantJoinOption>();
            pop.tgEnterSetting = QuietToggles(pop, out pop.objEnterSetHighlight);
            pop.sprActiveAndNon = new Sprite[2];
        });

        // The room-list filter pop-up: its quiet-room toggles as on the quick-join pop-up.
        EngineHost.RegisterPrefab("UI/Pop/PopPvpFindRoomsOption", root =>
        {
            var pop = root.AddComponent<PopPvpFindRoomsOption>();
            pop.tgEnterSetting = QuietToggles(pop, out pop.objEnterSetHighlight);
            pop.sprActiveAndNon = new Sprite[2];
        });

        // The room settings pop-up: a tab (ButtonFx of the tab group) per panel that shows its panel,
        // the settings panel's observer toggles and mode discs as on the room-making pop-up, and the
        // music panel's random tempo toggles (tg<band>, PVPRoomHelper.MUSIC_RNDS order).
        EngineHost.RegisterPrefab("UI/Pop/PopPvpRoomConfig", root =>
        {
            var pop = root.AddComponent<PopPvpRoomConfig>();
            pop.btnGroup = root.AddComponent<ButtonGroup>();
            pop.configRoom = Child<PVPConfigRoom>(root.transform, "configRoom");
            pop.configCrew = Child<PVPConfigCrew>(root.transform, "configCrew");
            pop.configMusic = Child<PVPConfigMusic>(root.transform, "configMusic");
            pop.configPhase = Child<PVPConfigPhase>(root.transform, "configPhase");
            pop.configStage = Child<PVPConfigStage>(root.transform, "configStage");
            // The crew panel's group row: five crew slots (ItemCrewGroup's MAX_NPC), each a picture button with its
            // grade, clear and select marks.
            pop.configCrew.grid = Child<RectTransform>(pop.configCrew.transform, "grid").gameObject.AddComponent<ExtendScrollCrewGroup>();
            ScrollGrid crewGrid = pop.configCrew.grid.GetComponent<ScrollGrid>();
            crewGrid.columRowAmount = crewGrid.columColAmount = 1;
            crewGrid.instatiateTrs = Child<RectTransform>(pop.configCrew.grid.transform, "row");
            crewGrid.instatiateTrs.sizeDelta = new Vector2(100f, 100f);
            var crewRow = crewGrid.instatiateTrs.gameObject.AddComponent<ItemCrewGroup>();
            crewRow.btnNpcs = Buttons(crewRow, Numbered("npc", 5));
            crewRow.objCrewInfos = Array.ConvertAll(crewRow.btnNpcs, b => b.gameObject);
            crewRow.imgNpcs = Each<Image>(crewRow.btnNpcs);
            crewRow.imgGrades = Row<Image>(crewRow, Numbered("grade", 5));
            crewRow.objClears = Objects(crewRow.transform, false, Numbered("clear", 5));
            crewRow.objSelects = Objects(crewRow.transform, false, Numbered("select", 5));
            Component[] panels = { pop.configRoom, pop.configCrew, pop.configMusic, pop.configPhase, pop.configStage };
            ButtonFx[] tabs = Row<ButtonFx>(pop, Names<PopPvpRoomConfig.Tab>("tab"));
            for (int i = 0; i < tabs.Length; i++)
            {
                tabs[i].buttonGroup = pop.btnGroup;
                tabs[i].activeObjects = new[] { panels[i].gameObject };
                tabs[i].deactiveObjects = new GameObject[0];
            }
            pop.btnTabs = tabs;
            SetField(pop.btnGroup, "group", tabs);
            var cates = pop.configRoom.gameObject.AddComponent<ButtonGroup>();
            ButtonFx[] cateTabs = Row<ButtonFx>(pop.configRoom, Numbered("tgCate", 6));
            foreach (ButtonFx t in cateTabs) { t.buttonGroup = cates; t.activeObjects = t.deactiveObjects = new GameObject[0]; Child<Text>(t.transform, "Text"); }
            SetField(cates, "group", cateTabs);
            SetField(pop.configRoom, "TabGroup", cates);
            string[] observers = Names<PVPLobby_NetHandler.PVPDataRoom.ObserverMode>("tg");
            Toggle[] watch = Row<Toggle>(pop.configRoom, observers);
            foreach (Toggle t in watch) t.graphic = Child<Image>(t.transform, "Checkmark");   // the check the panel shows on the chosen one
            SetField(pop.configRoom, "tgObservers", watch);
            SetField(pop.configRoom, "showModeList", new System.Collections.Generic.List<Image>(Images(pop.configRoom.transform, "disc", 5)));
            SetField(pop.configRoom, "referSprDisc", new Sprite[12]);
            SetField(pop.configRoom, "referSprBG", new Sprite[10]);
            SetField(pop.configMusic, "toggleRands", Row<CustomToggle>(pop.configMusic, System.Array.ConvertAll(PVPRoomHelper.MUSIC_RNDS, b => "tg" + b)));
            SetField(pop.configMusic, "objFinds", Objects(pop.configMusic.transform, true, "objFind", "objFound"));
            // The phase panel: its six stage buttons (each its own slot) and the team buttons (solo, team,
            // club, party), each group of its own.
            ButtonFx[] stages = Row<ButtonFx>(pop.configPhase, Numbered("phase", 6));
            SetField(pop.configPhase, "phasesGroup", Group(pop.configPhase, "phases", stages));
            SetField(pop.configPhase, "slotPhases", System.Array.ConvertAll(stages, b =>
            {
                var slot = b.gameObject.AddComponent<PVPConfigPhaseSlot>();
                SetField(slot, "objPhase", b.gameObject);
                SetField(slot, "referSprKey", new Sprite[3]);      // two, four, six keys
                SetField(slot, "referSprBubble", new Sprite[3]);
                return slot;
            }));
            ButtonFx[] teams = Row<ButtonFx>(pop.configPhase, "btnSetSolo", "btnSetTeam", "btnSetClub", "btnSetParty");
            SetField(pop.configPhase, "teamGroup", Group(pop.configPhase, "teams", teams));
            SetField(pop.configPhase, "btnSetSolo", teams[0]);
            SetField(pop.configPhase, "btnSetTeam", teams[1]);
            SetField(pop.configPhase, "objSetSolo", teams[0].gameObject);
            SetField(pop.configPhase, "objSetTeam", teams[1].gameObject);
            SetField(pop.configPhase, "objSetClub", teams[2].gameObject);
        });
    }

    // A ButtonGroup on a new child of owner over the given buttons, which show nothing of their own.
    private static ButtonGroup Group(Component owner, string name, ButtonFx[] buttons)
    {
        var group = Child<ButtonGroup>(owner.transform, name);
        foreach (ButtonFx b in buttons) { b.buttonGroup = group; b.activeObjects = b.deactiveObjects = new GameObject[0]; }
        SetField(group, "group", buttons);
        return group;
    }

    // A row of the hall's room list: a seat mark per seat, drawn by its layout element, and its sprite sets
    // (backgrounds by colour, seat kinds empty/man/woman, room states, category badges, mode discs).
    private static ItemPvpRoom RoomRow(ItemPvpRoom row)
    {
        row.gameObject.AddComponent<LayoutElement>();
        // The row's seats, buttons, texts and marks sit in objActivate, which a row waiting for its room turns off (SetActivateShow).
        Transform part = (row.objActivate = Objects(row.transform, true, "objActivate")[0]).transform;
        row.sprMan = Images(part, "sprMan", 6);
        Func<string, Button> button = name => Child<Image>(part, name).gameObject.AddComponent<Button>();   // drawn by its image
        row.btnEnter = button("btnEnter"); row.btnDetail = button("btnDetail"); row.btnObserver = button("btnObserver");
        row.txtCate = Child<Text>(part, "txtCate"); row.txtMode = Child<Text>(part, "txtMode"); row.txtTitle = Child<Text>(part, "txtTitle");
        row.sprCateBadge = Child<Image>(part, "sprCateBadge"); row.sprModeDisc = Child<Image>(part, "sprModeDisc"); row.sprStatus = Child<Image>(part, "sprStatus");
        row.referBG = new Sprite[6];
        row.referSprManKind = new Sprite[3];
        row.referRoomStatus = new Sprite[4];
        row.referSprCateBadge = new Sprite[8];
        row.referSprModeDisc = new Sprite[12];
        return row;
    }

    // A result row: a mark per place (the first with its crown child), the two highlight bars, the
    // friend button's sprite per request state, a chance level sprite per level.
    private static PVPStage_Result_Rank ResultRow(PVPStage_Result_Rank row)
    {
        row.rankMark = Images(row.transform, "rankMark", 6);
        Child<Transform>(row.rankMark[0].transform, "crown");
        row.rankBarHighlight = Images(row.transform, "rankBarHighlight", 2);
        row.sprRequestFriend = new Sprite[System.Enum.GetValues(typeof(PVPStage_Result_Rank.REQUEST_FRIEND_STATE)).Length];
        row.sprChanceLevel = new Sprite[10];
        // The row's player is given on the result; the prefab's has no avatar (the blank one made for it, never set, got the club's hand tail).
        foreach (AvatarController blank in row.GetComponentsInChildren<AvatarController>(true)) UnityEngine.Object.DestroyImmediate(blank.gameObject, true);
        row.netRankUser = new NetPlayer();
        return row;
    }

    // 05.PVPCombineStage's stand points the stage puts avatars on: "position 0_<players>_<n>" for the
    // versus modes, "position 1_<pairs>_<n>" for the team and couple line-ups ("position 1_0_5": a battle party's boss), the wedding's and the club's.
    private static void StagePositions()
    {
        for (int count = 0; count <= 6; count++)
            for (int n = 1; n <= 6; n++)
            {
                if (n <= count) new GameObject("position 0_" + count + "_" + n);
                new GameObject("position 1_" + count + "_" + n);
            }
        // The wedding's: the couple's spots by gender, on the photo too, and the guests' rows.
        foreach (string g in new[] { "m", "f" }) { new GameObject("position_" + g); new GameObject("position_0_" + g); }
        for (int row = 0; row < 5; row++) { new GameObject("position_1_" + row); new GameObject("position_2_" + row); }
        // The club's: by step (ClubAvatarMgr.POSITION), group and seat.
        for (int step = 0; step <= 7; step++)
            for (int group = 0; group <= 3; group++)
                for (int n = 0; n <= 6; n++)
                    if (GameObject.Find("position " + step + "_" + group + "_" + n) == null) new GameObject("position " + step + "_" + group + "_" + n);
    }

    // The game room's status panel with its observer list (in its scroll view): the list's grid lays
    // out one column and one row per item (inspector values the blank grid would leave at zero).
    private static void RoomParts(PVPRoom room)
    {
        // The scene's main camera (the room's notices are placed by its rect).
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.AddComponent<Camera>();
        room.backable = true;   // the back key returns to the lobby page the room sets as its previous one
        // The costume-change curtain the room clones: a prefab (inactive) whose sprite sheet is set up before it first shows.
        // The sheet sits in the wait mark, hidden until the curtain's start shows it (the sheet then plays from its first
        // frame) and hidden again by its end once the sheet has played: one cell, played once.
        room.pref_Curtain = new GameObject("pref_Curtain");
        room.pref_Curtain.SetActive(false);
        Curtain curtain = room.pref_Curtain.AddComponent<Curtain>();
        Transform wait = Objects(room.pref_Curtain.transform, false, "wait")[0].transform;
        AnimSpriteSheet sheet = Child<AnimSpriteSheet>(wait, "sheet");
        sheet.uvX = sheet.uvY = sheet.repeatAmount = 1;
        sheet.gameObject.AddComponent<MeshRenderer>();
        SetField(curtain, "waitTrs", wait);
        SetField(curtain, "anim", sheet);
        room.Status_UI = Child<PVPRoom_Status_UI>(room.transform, "Status_UI");
        // The observer count sits on its button, which a room closed to observers hides (PVPRoom_Status_UI.ActivateUI_Observer).
        room.Status_UI.btnObserver = Child<Image>(room.Status_UI.transform, "btnObserver").gameObject.AddComponent<Button>();
        room.Status_UI.txtObserverCnt = Child<Text>(room.Status_UI.btnObserver.transform, "txtObserverCnt");
        ScrollGrid grid = Child<ScrollGrid>(Child<ScrollRectFlip>(room.Status_UI.transform, "observerScroll").transform, "observerGrid");
        grid.columRowAmount = grid.columColAmount = 1;
        room.Status_UI.observerGrid = grid.gameObject.AddComponent<ExtendScrollPvpObserver>();
        room.Avatar_UI = Child<PVPRoom_Avatar_UI>(room.transform, "Avatar_UI");
        room.Avatar_Ctrl = Child<PVPRoom_AvatarCtrl>(room.transform, "Avatar_Ctrl");
        SlotArrays(room.Avatar_UI);
        SlotArrays(room.Avatar_Ctrl);
        room.Avatar_Ctrl.sprPin = new Sprite[5];     // the spotlight pins: none, blue, red, green, not playing
        SpriteArrays(room.Status_UI);
    }

    // The per-seat arrays of a room panel (buttons, marks, pivots): one object for each of the six seats.
    private static void SlotArrays(Component panel)
    {
        foreach (var f in panel.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
        {
            System.Type e = f.FieldType.GetElementType();
            if (!f.FieldType.IsArray || f.FieldType.GetArrayRank() != 1 || (e != typeof(GameObject) && !typeof(Component).IsAssignableFrom(e))) continue;
            var items = System.Array.CreateInstance(e, 6);
            for (int i = 0; i < 6; i++)
            {
                var go = new GameObject(f.Name + i);
                go.transform.SetParent(panel.transform, false);
                items.SetValue(e == typeof(GameObject) ? (object)go : typeof(Transform).IsAssignableFrom(e) ? go.transform : go.AddComponent(e), i);
            }
            f.SetValue(panel, items);
        }
    }

    // A panel's sprite sets (team marks, badges, on/off states): empty entries, ten of each.
    private static void SpriteArrays(Component panel)
    {
        foreach (var f in panel.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
            if (f.FieldType == typeof(Sprite[]) && f.GetValue(panel) == null) f.SetValue(panel, new Sprite[10]);
    }

    // A toggle per quiet-room setting (UIHelper.PvpRoomQuiteMode), each drawn by its image, with its highlight.
    static Toggle[] QuietToggles(Component pop, out GameObject[] highlights)
    {
        string[] quiet = Names<UIHelper.PvpRoomQuiteMode>("tg");
        Toggle[] toggles = Row<Toggle>(pop, quiet);
        foreach (Toggle t in toggles) t.image = t.gameObject.AddComponent<Image>();
        highlights = Objects(pop.transform, false, System.Array.ConvertAll(quiet, q => q + "Hl"));
        return toggles;
    }
}

// The result page's exit press (PVPStage_Result.OnExit, which the scene wires to its button): back to the room or the tournament page.
public class ResultExit : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler
{
    public void OnPointerClick(UnityEngine.EventSystems.PointerEventData data) { GetComponentInParent<PVPStage_Result>().OnExit(); }
}

// A club vote touch is named by the player it votes for ("voteTom"), as ClubAvatarMgr.ACTIVATE_VOTEBTN fills its
// touches in the order of the stage's players: the clones of one prefab share its name, so a second one could not be tapped.
public class ClubVoteName : MonoBehaviour
{
    private void OnEnable()
    {
        ClubStage club = GetComponentInParent<ClubStage>();
        int i = ((System.Collections.Generic.List<GameObject>)typeof(ClubAvatarMgr).GetField("_touchObjects", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(club.avatarMgr)).IndexOf(gameObject);
        if (i >= 0) gameObject.name = "vote" + club.inPlayers[i].GetNick;
    }
}
