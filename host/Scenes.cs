using System;
using System.Reflection;
using GameLib;
using UnityEngine;
using UnityEngine.UI;
using Page = UISceneController.Page;

// The scenes, registered by name. Each creates its root objects with the game's own classes, as the
// scene files would hold them; the engine stand-in fills every reference left null with a blank
// object. Pages start inactive and show themselves when entered.
public static partial class Scenes
{
    public static void RegisterAll()
    {
        Register(UISceneController.Scene.Splash, Splash);
        Register(UISceneController.Scene.Intro, Intro);
        Register(UISceneController.Scene.Main, MainScene);
        Register(UISceneController.Scene.PowerOFF, PowerOff);
        EngineHost.RegisterScene("98.Sync", Sync);
        RegisterAreaScenes();
        RegisterStages();
        EngineHost.RegisterPrefab("Base/Avatar", Avatar);
        // A list that no prefab lays out is one item per line, in a view ten rows high that does not move: it
        // shows every row it holds (the grid keeps two rows more than its view).
        EngineHost.RegisterBlank<ScrollGrid>(grid =>
        {
            StillView(grid);
            grid.instatiateTrs.sizeDelta = new Vector2(100f, 100f);
        });
        // The bag's gem/ticket cell carries its slot with a reward display of its own, on the cell's button: the button
        // is the filled part, so an emptied cell shows neither (the reward is made beside it, to keep its own info button).
        EngineHost.RegisterBlank<ExtendScrollBag>(bag =>
        {
            BagGemSlot slot = bag.GetComponent<ScrollGrid>().instatiateTrs.gameObject.AddComponent<BagGemSlot>();
            RewardBase reward = Child<RewardBase>(slot.transform, "rewardBase");
            reward.transform.SetParent(slot.btnSelect.transform, false);
            SetField(slot, "rewardBase", reward);
            slot.objFillSlot = slot.btnSelect.gameObject;
            bag.transform.SetParent(bag.transform.parent.GetComponent<MainUIBag>().objGemGrid.transform, false);
        });
        // Each of the bag's grids sits in the frame that its tabs switch (objGemGrid above, objItemGrid).
        EngineHost.RegisterBlank<ExtendScrollBagItem>(grid => grid.transform.SetParent(grid.transform.parent.GetComponent<MainUIBag>().objItemGrid.transform, false));
        // A pop-up (also a chat pop-up) is the part of its own prefab (or a copy of it, as a store opens its pop-ups) only:
        // the manager's search through the pop-ups it holds finds no other.
        EngineHost.BlankTakes = (go, type) => !typeof(UIBasePopup).IsAssignableFrom(type) && !typeof(ChatPopBase).IsAssignableFrom(type)
            || go.name == type.Name || go.name == type.Name + "(Clone)";
        RegisterShops();
        RegisterFamily();
        RegisterLobbyPopups();
        RegisterRewardPopup();
        RegisterSocial();
        RegisterTournaments();
        RegisterRooms();
        foreach (UISceneController.Scene scene in Enum.GetValues(typeof(UISceneController.Scene)))
        {
            string name = UISceneController.GetSceneName(scene);
            if (!registered.Contains(name) && name != "98.Sync") EngineHost.RegisterScene(name, () => { });
        }
    }

    private static readonly System.Collections.Generic.HashSet<string> registered = new System.Collections.Generic.HashSet<string>();

    private static void Register(UISceneController.Scene scene, Action build)
    {
        string name = UISceneController.GetSceneName(scene);
        registered.Add(name);
        EngineHost.RegisterScene(name, build);
    }

    // 00.Splash: the splash image and the persistent root that every later scene uses.
    private static void Splash()
    {
        Root<Splash>("Splash", s => s.splashImages = new[] { Child<Image>(s.transform, "splash") });

        Root<UISceneController>("UISceneController", ui =>
        {
            ui.chatRefer = Child<ChatRefer>(ui.transform, "ChatRefer");
            ui.compAlert = Child<AlertBox>(ui.transform, "compAlert");
            ui.compAlert.root = ui.compAlert.gameObject;   // the box hides itself when closed
            ui.compAlert.gameObject.SetActive(false);   // and is hidden until opened
            ui.chatRefer.gameObject.AddComponent<ChatUINetController>();
            ChatParts(ui.chatRefer);
            Child<FontManager>(ui.transform, "FontManager").fontsDummy = new[] { new Font(), new Font() };
            EngineHost.KeepNull(ui, "compSynScene", "tutorialMgr");   // made when a tutorial starts
            ui.compLoader = Child<PreventLoader>(ui.transform, "compLoader");
            ui.compLoader.loaderObj = Objects(ui.compLoader.transform, false, "TCP", "UDP", "COMPUTE", "COMPUTE_BLACK");
        });
        Root<NetUDPController>("NetUDPController", udp => EngineHost.KeepNull(udp, "chatHandler", "subHandler"));
        Root<NPluginController>("NPluginController", NativeDevice.Attach);
    }

    // The popup layer of a lobby scene, with the blocker it puts behind the open popup.
    private static void Popups()
    {
        Root<PopupManager>("PopupManager", pm => pm.prevent = Child<Image>(pm.transform, "prevent").gameObject);
    }

    // Base/Avatar: the avatar prefab, with the two skeletons (male, female) its animator picks from.
    private static void Avatar(GameObject root)
    {
        AvatarAnimator animator = Child<AvatarAnimator>(root.transform, "Animator");
        animator.aniRootbones = Array.ConvertAll(Objects(animator.transform, false, "Bip01_male", "Bip01_female"), go => go.transform);
        animator.ani = animator.gameObject.AddComponent<Animation>();
        foreach (Transform bone in animator.aniRootbones) Objects(bone, true, "Bip01 Head");   // where judge marks hang
        AvatarCanvas canvas = Child<AvatarCanvas>(root.transform, "AvatarCanvas");
        canvas.imgAttributes = Images(canvas.transform, "attribute", 3);
        // The nickname text carries its gradation (left to the filler, it took another scene's one).
        canvas.txtNickName = Child<Text>(canvas.transform, "txtNickName");
        canvas.gradationNickName = canvas.txtNickName.gameObject.AddComponent<Gradation>();
        canvas.gradationNickName.text = canvas.txtNickName;
        canvas.imgCrown = Images(Child<RectTransform>(canvas.transform, "crowns"), "crown", Enum.GetValues(typeof(CrownHelper.CrownType)).Length);
        AvatarController controller = root.AddComponent<AvatarController>();
        controller.avatarAnimator = animator;
        controller.avatarCanvas = canvas;
    }

    // 01.Intro: IntroMain with its pages.
    private static void Intro()
    {
        Root<IntroMain>("IntroMain", main => main.stateGroup = new UIBaseState[]
        {
            AddPage<IntroConnecter>(main, Page.APP_CHECK),
            AddPage<IntroExternCheck>(main, Page.EXTERN_CHECK),
            AddPage<IntroGameServer>(main, Page.SERVER_SELECT),
            AddPage<IntroReciveUserData>(main, Page.RECIVE_USERDATA),
            AddPage<IntroLogin>(main, Page.LOGIN),
            AddPage<IntroMakeCharacter>(main, Page.MAKE_CHARACTER, make =>
            {
                make.btnSexTypes = new[] { Child<Button>(make.transform, "btnMale"), Child<Button>(make.transform, "btnFemale") };
                make.dimSexs = Objects(make.transform, false, "dimMale", "dimFemale");
            }),
            AddPage<IntroDownBundle>(main, Page.DOWN_BUNDLE),
            AddPage<IntroBundleSelect>(main, Page.QUESTION_BUNDLE),
            AddPage<IntroStage>(main, Page.MINI_GAME),
        });
    }

    // 02.Main: the lobby and its pages.
    private static void MainScene()
    {
        Popups();
        new GameObject("WorldCamera") { tag = "WORLD_CAM" }.AddComponent<Camera>();   // the avatar viewers' props find it by tag
        Root<global::Main>("Main", main => main.stateGroup = MainPages(main));
    }

    private static void Sync()
    {
        // One container per loading-screen type, indexed by SyncScene.SyncType.
        Root<SyncScene>("SyncScene", sync => sync.objContainers = Objects(sync.transform, false, Enum.GetNames(typeof(SyncScene.SyncType))));
    }

    private static void PowerOff()
    {
        Root<PowerOffMain>("PowerOffMain", null);
    }

    // A root object carrying T; setup runs before the object becomes active, as a scene's fields
    // are set before Awake.
    public static T Root<T>(string name, Action<T> setup) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        T comp = go.AddComponent<T>();
        // A scene's main object sits under the scene's canvas: BaseMain keeps a root one across
        // scene loads, which would leave it, and its pages, in the next scene.
        if (comp is BaseMain)
        {
            go.transform.SetParent(new GameObject("Canvas").transform, false);
            // The back button holds its text (the page's title), which shows and hides with it.
            Button back = Buttons(comp, "LTBack")[0];
            SetField(comp, "LTBack", back.gameObject);
            SetField(comp, "topLeftLabel", Child<Text>(back.transform, "topLeftLabel"));
        }
        if (setup != null) setup(comp);
        go.SetActive(true);
        return comp;
    }

    public static T Child<T>(Transform parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    // Child objects under parent, one per name, active or not as their scene leaves them.
    public static GameObject[] Objects(Transform parent, bool active, params string[] names)
    {
        return Array.ConvertAll(names, name =>
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        });
    }

    // count Images under parent, named name0, name1, ...
    public static Image[] Images(Transform parent, string name, int count)
    {
        var images = new Image[count];
        for (int i = 0; i < count; i++) images[i] = Child<Image>(parent, name + i);
        return images;
    }

    private static readonly FieldInfo pageField = typeof(UIBaseState).GetField("page", BindingFlags.Instance | BindingFlags.NonPublic);

    // A page object under the scene's main object, inactive until entered.
    public static T AddPage<T>(Component owner, Page page, Action<T> setup = null) where T : UIBaseState
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        go.transform.SetParent(owner.transform, false);
        T comp = go.AddComponent<T>();
        pageField.SetValue(comp, page);
        // A page that has its own OnUpdate runs it while current, as its scene sets needUpdate.
        comp.needUpdate = typeof(T).GetMethod("OnUpdate").DeclaringType != typeof(UIBaseState);
        if (setup != null) setup(comp);
        return comp;
    }
}
