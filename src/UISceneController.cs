/*
 * Keeps one Unity component alive across scene loads that owns scene loading, page switching and
 * shared UI services such as alerts, loaders, the fader, notices and store prefabs. A requested
 * page is mapped to its host scene by GetHavingScene and looked up in _includePages, which each
 * loaded scene fills through AddSceneToPages. If the page is not registered yet, the scene is
 * loaded first and the page switch waits until that scene has registered its pages. Scene loads go
 * either through the Sync scene or directly, with _IsChanging raised while they run; the back-key
 * coroutine and the restart check both consult it. Pause and resume events schedule local
 * notifications, may restart the app after a long absence and refresh web pay data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using GameLib;

public class UISceneController : UIBaseState
{
    /// <summary>
    /// Values are explicit and not contiguous, so nothing may rely on ordering or ranges.
    /// GetHavingScene sends any value it does not list, including NONE, SUB_PAGE and SCENE_MANAGER,
    /// to Scene.Main.
    /// </summary>
    public enum Page
    {
        SUB_PAGE = -1,

        NONE = 200, //화면에 page가 없을 경우

        SCENE_MANAGER = 100, //기본 & 서버에서 받아온 정보로 갱싱해야될 화면

        //01
        APP_CHECK = 0, //앱 체크 
        EXTERN_CHECK = 1, //추가자원 ( 문제발생, 앱 업데이트, 다운로드 )
        RECIVE_USERDATA = 2, //로그인 정보수신, 실패시 정보 재요청
        DOWN_BUNDLE = 3, //버들 다운로드
        MAKE_CHARACTER = 4, //캐릭터 생성
        LOGIN = 5, //로그인
        SERVER_SELECT = 6, //서버 셀럭트
        QUESTION_BUNDLE = 7, //문제 데이터 다운로드
        MINI_GAME = 8, //미니게임

        //02
        MAIN_DEFAULT = 10, //미디어
        MAIN_PAGE_STORYMODE = 11, //스토리모드
        MAIN_PAGE_SHOPPINGMALL = 12, //상점메뉴
        MAIN_PAGE_PERIOD_QUEST = 15, //기간 제한 퀘스트
        MAIN_PAGE_PERMANENT_QUEST = 16, //업적 퀘스트
        MAIN_PAGE_RANKING = 19, //랭킹
        MAIN_PAGE_RANKING_LIST = 20, //랭킹 개별 목록
        MAIN_PAGE_MYBAG = 21, //내가방
        MAIN_PAGE_FRIEND = 22, //친구
        MAIN_PAGE_COSTUME = 23, //의상실
        MAIN_PAGE_GARDEN = 30, //정원

        MAIN_PAGE_USER_TOURNAMENT = 40, //유저 토너먼트
        MAIN_PAGE_TOURNAMENT = 41, //리그 토너먼트
        MAIN_PAGE_MATCHINGROOM = 42, //리그 매칭룸

        MAIN_PAGE_STORYMODE_READY = 50,
        MAIN_PAGE_STORYMODE_BEGIN = 51,
        MAIN_PAGE_ITEMSHOP = 52,
        MAIN_PAGE_COSTUME_STORE = 53,
        MAIN_PAGE_GACHA = 54,

        MAIN_PAGE_MAIL_BOX = 55,
        MAIN_PAGE_COUPLE = 56,
        MAIN_PAGE_BM_QUEST = 57,
        MAIN_PAGE_FAM = 58,
        MAIN_PAGE_MAGIC_CARD = 59,
        MAIN_PAGE_MAGIC_GACHA = 60,

        MAIN_PAGE_FAM_BATTLE = 61,
        MAIN_PAGE_FAM_BATTLE_READY = 62,

        MAIN_PAGE_IDOL = 63,
        MAIN_PAGE_NICE_RANK = 64,
        MAIN_PAGE_SECRET_CUBE = 65,
        MAIN_PAGE_SCOREBATTLE = 66,

        MAIN_PAGE_FASHIONISTA = 67,
        MAIN_PAGE_COSTUME_AUDITION = 68,

        MAIN_PAGE_MISSION_EVENT = 69,

        MAIN_PAGE_DECORATION = 71,
        MAIN_PAGE_CROWN = 72,

        MAIN_PAGE_EVENTSTORY = 73,
        MAIN_PAGE_EVENTSTORY_READY = 74,

        MAIN_PAGE_COUPLE_MISSION = 75,


        //03
        MAIN_PAGE_LOBBY = 201, // 일반 로비
        MAIN_PAGE_GAMEROOM = 202, // 일반 방
        MAIN_PAGE_DATE = 203, // 데이트 룸
    }

    /// <summary>
    /// Receives the page reached, both from ChageBaseState and at the end of BackToMain.
    /// </summary>
    public delegate void OnChangePageInSameScene(Page pOnLoadPage);

    /// <summary>
    /// GetSceneName builds each scene's build name as the two-digit value, a dot and the enum name:
    /// Main gives "02.Main" and Senario gives "97.Senario". Renaming a value or changing its number
    /// therefore changes which scene file is loaded.
    /// </summary>
    public enum Scene
    {
        Splash = 0,
        Intro = 1,
        Main = 2,
        StoryStage = 3,
        PVPLobby = 4,
        PVPCombineStage = 5,
        FamStage = 6,
        ScoreBattleStage = 7,
        Garden = 8,
        EventStoryStage = 9,
        TournamentLobby = 10,
        Senario = 97,
        Sync = 98,
        Tutorial_1th = 99,
        PowerOFF = 96,
        NONE = -1
    }

    public delegate void OnCompleteMoveScene();

    /// <summary>
    /// Resume handling in OnApplicationPause and RunUDPNet both wait on this flag. ClearData resets
    /// it to false, so after a restart both stay idle until it is set again.
    /// </summary>
    private bool _IsCompleteNet;
    /// <summary>
    /// Set by ChangeScene and MoveDirectScene before a load starts, and reset to NONE when the load
    /// coroutine sees the destination scene.
    /// </summary>
    private Scene _moveToScene; // 이동해야 되는 신

    /// <summary>
    /// Records the last destination. It is read only when the next sync move goes to Main, where it
    /// decides the viewer type from the scene being left.
    /// </summary>
    private Scene prevScene;

    /// <summary>
    /// Keys are GetSceneName results. Every ChangeScene, MoveDirectScene and ClearData empties the
    /// map, so no page is found until the newly loaded scene registers its pages again.
    /// </summary>
    private Dictionary<String, UIBaseState[]> _includePages = new Dictionary<String, UIBaseState[]>();
    private OnChangePageInSameScene _onChangePageCallback = null; //같은 씬일때 페이지가 바뀌었다는 알림을 받기위한 call back . 현재는 메인씬에서 사용중입니다.
    private bool _isAllowMoveBack = false; //물리키의 Back 버튼을 동작하게 할건지 여부

    /// <summary>
    /// Raised for the whole of a scene load and from ChangePage until ChageBaseState finishes.
    /// RestartApp refuses, and the back key does nothing, while it is true.
    /// </summary>
    private bool _IsChanging = false;

    /// <summary>
    /// RestartApp acts only when this is true. OnRetartApp clears it first, so each arming allows
    /// one restart.
    /// </summary>
    [HideInInspector]
    public bool isRestartAble;

    public PreventLoader compLoader;
    public AlertBox compAlert; //기본 알림창
    public ScreenFader compFader; //화면 페이드 인 아웃
    public NoticeBox compNotice; //공지창
    public SyncScene compSynScene; //동기화 화면
    public ChatRefer chatRefer;
    public PopRouletteTicket popRouletteTicket;

    [SerializeField] private Camera camScene;
    /// <summary>
    /// Rect.zero marks "not captured yet". SetIPhoneXCamRect stores the camera's original rect here
    /// the first time it runs.
    /// </summary>
    private Rect camSceneRect;
    private GameObject objTutorialIPhoneXCam;

    /// <summary>
    /// Server time saved at the last pause, which the next resume subtracts from the current server
    /// time.
    /// </summary>
    private DateTime HideTime;
    /// <summary>
    /// Time.realtimeSinceStartup at the last pause, used by CheckAppRestart to measure how long the
    /// app was away.
    /// </summary>
    private float timeCheckForRestrat = 0;

    //씬 컨트롤
    private static UISceneController _Instance = null;

    /// <summary>
    /// Static and filled lazily on the first GetSceneName call, with one entry for every Scene
    /// value.
    /// </summary>
    private static Dictionary<int, string> SceneNameDictionary = new Dictionary<int, string>();

    #region UI

    [HideInInspector]
    public bool _TutoEnforceComplete;

    [HideInInspector]
    public TutorialMgr tutorialMgr; //튜토리얼 매니저 

    private InduceMovement induceMovement;

    private GameObject iapStore;
    private GameObject packageStore;

    public override void OnEnter()
    {
    }

    public override void OnLeave()
    {
    }

    public bool IsCompleteNet
    {
        get { return _IsCompleteNet; }
        set { _IsCompleteNet = value; }
    }

    public Scene MoveToScne
    {
        get { return _moveToScene; }
        set { _moveToScene = value; }
    }

    /// <summary>
    /// Follows the base class's currentState, so it reflects whatever ChageState last set and gives
    /// NONE when no state is current.
    /// </summary>
    public Page CurPage
    {
        get { return currentState != null ? currentState.DEFINE_PAGE : Page.NONE; }
    }

    /// <summary>
    /// Write-only; assigning null removes the listener, which ClearData does.
    /// </summary>
    public OnChangePageInSameScene SetCallbackChangeListener
    {
        set { _onChangePageCallback = value; }
    }

    public bool IsAllowMoveBack
    {
        set { _isAllowMoveBack = value; }
        get { return _isAllowMoveBack; }
    }

    public bool IsChanging
    {
        get { return _IsChanging; }
    }

    #endregion

    #region Initialize

    /// <summary>
    /// Returns the registered instance, or builds a GameObject named after the type that carries
    /// this component. Adding the component runs Awake at once, which registers it and keeps it
    /// across scene loads, so the assignment stores that same component.
    /// </summary>
    public static UISceneController Instance
    {
        get
        {
            if (_Instance != null) return _Instance;

            return _Instance = new GameObject(typeof(UISceneController).ToString(), typeof(UISceneController)).GetComponent<UISceneController>();
        }
    }

    public Camera CamScene
    {
        get { return camScene; }
    }

    /// <summary>
    /// Checks for an instance without the Instance getter creating one as a side effect.
    /// </summary>
    public static bool Isable()
    {
        return _Instance != null;
    }

    /// <summary>
    /// Drops the static reference and destroys the object when the app quits.
    /// </summary>
    public virtual void OnApplicationQuit()
    {
        _Instance = null;

        DestroyImmediate(this.gameObject);
    }

    /// <summary>
    /// The first instance registers itself, and any later copy destroys its own GameObject at once,
    /// so only one controller survives. The survivor is excluded from scene unloading.
    /// </summary>
    protected override void Awake()
    {
        if (_Instance != null)
        {
            DestroyImmediate(this.gameObject); //싱글턴 패턴으로 인한 중복 방지
            return;
        }
        else
            _Instance = GetComponent<UISceneController>();

        if (_Instance == null)
            _Instance.gameObject.AddComponent<UISceneController>();

        DontDestroyOnLoad(this.gameObject); //다른 신으로 넘어가더라도 지워지지 않게
    }

    private void OnApplicationPause(Boolean pauseStatus)
    {
        // The Intro and tutorial scene names are resolved on every pause event and compared with
        // the active scene below.
        var curClearScene = GetSceneName(Scene.Intro);
        var curTutorialScene = GetSceneName(Scene.Tutorial_1th);

        String nowSceneName = SceneManager.GetActiveScene().name;

        // When the active scene name passes the ContainEqualss check against these two names,
        // pause and resume are ignored entirely, including the restart timer.
        if (nowSceneName.ContainEqualss(curClearScene, curTutorialScene))
        {
            return;
        }

        // The restart check runs before the network gate, so a long absence can restart the app
        // even when no network session has been set up. It returns false only once a restart has
        // started, and the rest of this handler is then skipped.
        if (!CheckAppRestart(pauseStatus)) return; //앱 재실행으로 확인됬을 때의 처리 및 반환값

        if (!IsCompleteNet) return;

        // HideTime is written only here, so each resume compares against the most recent pause.
        if (pauseStatus)
        {
            HideTime = NetManager.ServerTime; //앱을 꺼질 때 서버 시간
        }
        else
        {
            // On resume, alarms set at pause time are removed. They are registered again only by
            // the next pause or by the exit confirmation.
            SingletonWithMono<NPluginController>.Instance.RemoveAlram(); //초기화 거친 후 명시적으로 걸지 않으면 alram취소함
            DateTime now = NetManager.ServerTime; //앱을 깨어날 때 서버 시간

            TimeSpan termTime = now.Subtract(HideTime); //차이 구함

            // TotalSeconds keeps fractions. For example, a pause at 12:00:00 server time and a
            // resume at 12:00:45 gives 45, which exceeds 30 and triggers the web pay refresh
            // unless the world server flag is set.
            float hideTime = (float)(termTime.TotalSeconds);

            if (hideTime > 30 && !DynamicEnvironment.IsWorldServer)
            {
                NetManager.RefreshWebPay(result => {
                    CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                });
            }
        }

        // Notifications are scheduled only on pause, and only past the network gate above, so
        // nothing is scheduled before IsCompleteNet is true.
        if (pauseStatus)
        {
            CheckLocalPush();
        }
    }

    /// <summary>
    /// Returns true when pause handling should continue. On pause it stamps the time. On resume it
    /// compares the time away with APP_RESTART_TIME and attempts RestartApp once that is reached.
    /// If RestartApp refuses, the result is still true, so a refused restart falls through to
    /// normal resume handling.
    /// </summary>
    private bool CheckAppRestart(bool pauseStatus)
    {
        if (pauseStatus)
        {
            timeCheckForRestrat = Time.realtimeSinceStartup;
        }
        else
        {
            var lTime = Time.realtimeSinceStartup - timeCheckForRestrat;

            if (lTime >= BuildConfiguration.APP_RESTART_TIME)
            {
                return !RestartApp();
            }
            else
                return true;
        }

        return true;
    }

    /// <summary>
    /// Refuses, returning false, while not armed or while a scene or page change is running.
    /// Otherwise it starts the restart coroutine and returns true before the restart has finished.
    /// </summary>
    public bool RestartApp()
    {
        if (isRestartAble == false || IsChanging)
        {
            return false;
        }

        StartCoroutine(OnRetartApp());

        return true;
    }

    /// <summary>
    /// Tears the session down in a fixed order. It disarms, covers the screen with the black
    /// compute loader, hides chat, clears sounds, bundles, net tables and manager state, waits for
    /// ClearData, clears the dynamic environment and then loads Intro without a fade. The loaders
    /// are hidden only in the load callback, so the screen stays covered until Intro is active.
    /// </summary>
    private IEnumerator OnRetartApp()
    {
        if (NetUDPController.Instance != null && NetUDPController.Instance.chatHandler != null)
        {
            NetUDPController.Instance.chatHandler.allowKeepMsgChk = false;
        }
        // Cleared before any teardown, so a second resume during the restart cannot start another
        // one.
        isRestartAble = false;

        CompueteLoader(true, true);

        //레디스를 이용한 채팅시 etoken을 사용하고있으므로, 다른 계정으로 로그인 시 영향이 없도록 이 시점에서 채팅비우기를 한다.
        chatRefer.HideChatWindow();
        SingletonWithMono<SoundManager>.Instance.ClearAllSound();
        SingletonWithMono<BundleManager>.Instance.ClearALL();     

        NetTable.Clear();
        NetManager.Clear();
        MainUISenarioSelect.ClearRecordList();

        // Waiting here matters because ClearData in turn waits for the chat coroutine.
        // DynamicEnvironment is cleared only after both have finished.
        yield return StartCoroutine(ClearData());

        DynamicEnvironment.Clear();

        MoveDirectScene(Scene.Intro, () =>
        {
            UDPLoader(false);
            TCPLoader(false);
            CompueteLoader(false, true);
        });
    }

    /// <summary>
    /// Works out seconds until each timed event: energy full, two garden items, watering and the
    /// earliest coupon. Each starts at -1, meaning none. If any is positive, or server-defined
    /// local pushes exist, the scheduled alarms are cleared and registered again. RegisterAlarm
    /// then drops every delay that is still negative.
    /// </summary>
    private void CheckLocalPush()
    {
        // Runs only when the PushEnergy setting is exactly "y" and the tables are loaded, because
        // every alarm title comes from NetTable.
        if (!GameConfiguration.Instance.PushEnergy.Equals("y")) return;

        if (!NetTable.isLoadComplete) return;

        int staminaFull = -1;
        int rbTreePush = -1;
        int dnTreePush = -1;
        int waterPush = -1;
        int couponPush = -1;

        if (NetManager.energyStatus != null && NetManager.energyStatus.max_energy > 0)
        {
            if (NetManager.energyStatus.max_energy > NetManager.energyStatus.energy)
            {
                // Energy is computed only when it is below a positive maximum. For example, max 50
                // and current 47 give 3 units still to recharge.
                int lastenergy = NetManager.energyStatus.max_energy - NetManager.energyStatus.energy;
                staminaFull = ((int)(lastenergy * BuildConfiguration.RECHARGE_TIME + NetManager.energyStatus.next_energy_remain_sec));
                // Rounds up to the next multiple of ten and always adds at least one step. A sum
                // of 1023 has remainder 3, so 7 is added to give 1030. A sum of 1020 also becomes
                // 1030, because a multiple of ten still gets 10 added.
                staminaFull = staminaFull + (10 - (staminaFull % 10));
            }
        }
        
        // With no product list, all garden delays stay at -1 and are not registered.
        if (NetManager.gardenInfo.product_list != null)
        {
            List<NetData.GardenProduct> products = NetManager.gardenInfo.product_list;

            GardenItemParam lWaterFertilizer = NetTable.GetGardenItemParamSkill(7);

            NetData.GardenProduct wFInvenProduct = null;

            // Takes the first product whose acc_id equals the item_id of the param returned for
            // the key above. When that param is null, no search is made and the delay stays at -1.
            if(lWaterFertilizer != null)
                for (int i = 0; i < products.Count; i++)
                {
                    if (!string.IsNullOrEmpty(products[i].acc_id) && products[i].acc_id.Equals(lWaterFertilizer.item_id))
                    {
                        wFInvenProduct = products[i];
                        break;
                    }
                }

            if (wFInvenProduct != null)
            {
                DateTime remainTime = wFInvenProduct.last_status_time.AddSeconds(NetManager.gardenTimeInfo.time_rb_tree);
                // The delay counts only while the next status time is still ahead and before the
                // item expires. For example, a last status of 10:00 plus a time_rb_tree of 3600
                // gives 11:00. With the time now 10:20 and expiry at 12:00, the delay is 2400
                // seconds.
                if (remainTime > NetManager.ServerTime && remainTime < wFInvenProduct.expiration_time)
                {
                    TimeSpan lLastTime = remainTime - NetManager.ServerTime;
                    rbTreePush = (int)lLastTime.TotalSeconds;
                }
            }
            
            GardenItemParam lDnTree = NetTable.GetGardenItemParamSkill(8);

            NetData.GardenProduct dTInvenProduct = null;

            if(lDnTree != null)
                for (int i = 0; i < products.Count; i++)
                {
                    if (!string.IsNullOrEmpty(products[i].acc_id) && products[i].acc_id.Equals(lDnTree.item_id))
                    {
                        dTInvenProduct = products[i];
                        break;
                    }
                }

            if (dTInvenProduct != null)
            {
                // Same rule as the search and delay above, using the second item param and
                // time_dn_tree.
                DateTime dTremainTime = dTInvenProduct.last_status_time.AddSeconds(NetManager.gardenTimeInfo.time_dn_tree);
                if (dTremainTime > NetManager.ServerTime && dTremainTime < dTInvenProduct.expiration_time)
                {
                    TimeSpan dTLastTime = dTremainTime - NetManager.ServerTime;
                    dnTreePush = (int)dTLastTime.TotalSeconds;
                }
            }
            //[2017.01.23] 마지막 물,시비가 끝난 시간체크 로직 추가
            DateTime waterExpierTime = DateTime.MinValue;
            int _stateType = 1; //3Type 물)1 시비)2

            List<NetData.GardenProduct> _stateProducts = new List<NetData.GardenProduct>();
            for (int i = 0; i < products.Count; i++)
            {
                if (products[i].type == _stateType)
                {
                    _stateProducts.Add(products[i]);
                }
            }

            // Keeps the latest of the watering and fertilizing times across all products of the
            // chosen type, starting from DateTime.MinValue.
            for (int i = 0; i < _stateProducts.Count; i++)
            {
                if (waterExpierTime < _stateProducts[i].last_water_time)
                {
                    waterExpierTime = _stateProducts[i].last_water_time;
                }
                if (waterExpierTime < _stateProducts[i].last_fertilizer_time)
                {
                    waterExpierTime = _stateProducts[i].last_fertilizer_time;
                }
            }

            // For example, a latest care time of 09:00 plus a time_water of 7200 gives 11:00. With
            // the time now 10:30, the delay is 1800 seconds. A time already passed gives a
            // negative delay, which is not registered.
            TimeSpan resttime = waterExpierTime.AddSeconds(NetManager.gardenTimeInfo.time_water) - NetManager.ServerTime;

            waterPush = (int)resttime.TotalSeconds;
        }
        
        if (NetManager.invenCoupon != null && NetManager.invenCoupon.Count > 0)
        {
            // Sorting a copy by possession_dt leaves NetManager's own list order untouched, and
            // index 0 becomes the earliest coupon.
            var couponSort = new List<NetData.Coupon>(NetManager.invenCoupon);
            couponSort.Sort((x, y) => x.possession_dt.CompareTo(y.possession_dt));
            
            // The alarm fires 30 minutes before the earliest possession time. For example, 15:00
            // with the time now 14:00 gives 15:00 - 0:30 - 14:00 = 1800 seconds.
            var remainTime = couponSort[0].possession_dt
                .Subtract(TimeSpan.FromMinutes(30))
                - NetManager.ServerTime;

            couponPush = (int)remainTime.TotalSeconds;
        }

        // Zero counts as nothing to schedule. In that case existing alarms are left as they are
        // and local pushes are not saved.
        if (staminaFull <= 0 && rbTreePush <= 0 && dnTreePush <= 0 && waterPush <= 0 && couponPush <= 0 && NetManager.localPushes.Count <= 0)
            return;

        ClearLocalNotification();
        RegisterAlarm("energy_fulltitle", "push_garden_00", rbTreePush);
        RegisterAlarm("energy_fulltitle", "push_garden_01", dnTreePush);
        RegisterAlarm("energy_fulltitle", "push_garden_02", waterPush);
        RegisterAlarm("energy_fulltitle", "coupon_push", couponPush);

        var localPushList = NetManager.localPushes;
        for (int i = 0; i < localPushList.Count; i++)
        {
            var push = localPushList[i];
            if (push == null) continue;

            DateTime date = push.time;
            DateTime now = NetManager.ServerTime;
            // Subtracting the current time of day and then taking TimeOfDay gives the wait until
            // the push's clock time, between 0 and just under 24 hours. With push 20:00 and now
            // 18:30, start is 01:30, so 5400 seconds. With push 08:00 and now 18:30, start falls
            // to 13:30 on the day before, giving 48600 seconds until the next 08:00.
            DateTime start = date.Subtract(now.TimeOfDay);
            for (int j = 0; j < push.AddHourTimeList.Count; j++)
            {
                // Each hour offset moves the target later within the same 24-hour wrap. The push
                // message is passed as text, not as a UI key, because pisGetDesc is false.
                RegisterAlarm("energy_fulltitle", push.message, (int)start.AddHours(push.AddHourTimeList[j]).TimeOfDay.TotalSeconds, false);
            }
        }
        NetManager.SaveLocalPush();
    }

    private void ClearLocalNotification()
    {
        SingletonWithMono<NPluginController>.Instance.RemoveAlram();
    }

    /// <summary>
    /// A negative delay is skipped, but zero is still registered. The title is always looked up as
    /// a UI key, and the description only when pisGetDesc is true.
    /// </summary>
    private void RegisterAlarm(string pUiTitle, string pUiDesc, int pRemain, bool pisGetDesc = true)
    {
        if (pRemain < 0) return;

        SingletonWithMono<NPluginController>.Instance.RegisterAlram(NetTable.GetUITxt(pUiTitle), (pisGetDesc) ? NetTable.GetUITxt(pUiDesc) : pUiDesc, pRemain);
    }

    protected override void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps the handler from being attached
        // twice if the component is re-enabled.
        SceneManager.sceneLoaded += OnLevelFinishedLoading;

        this.page = Page.SCENE_MANAGER;
    }

    protected override void OnDisable()
    {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    /// <summary>
    /// Resets the page registry, the change listener and the flags so that the next login starts
    /// fresh. Back is allowed again, a pending change is cleared and network completion is reset.
    /// The UDP controller is put into its WAIT transition, and the coroutine finishes only when
    /// chat clearing finishes.
    /// </summary>
    public IEnumerator ClearData()
    {
        _TutoEnforceComplete = true;

        _includePages.Clear();
        SetCallbackChangeListener = null;

        IsAllowMoveBack = true;

        _IsChanging = false;

        _IsCompleteNet = false;

        NetUDPController.Instance.SetTransition(NET_UDP_CONTROLLER_TRANSITION.WAIT);

        yield return StartCoroutine(this.chatRefer.ClearAll());
    }

    #endregion

    #region 튜토리얼매니저

    /// <summary>
    /// Created from the UI/TutorialMgr resource on first access. Code that only needs to know
    /// whether a tutorial is running should use isTutorialMgr or the field, because reading this
    /// property creates the manager.
    /// </summary>
    public TutorialMgr Tutorial
    {
        get
        {
            if(tutorialMgr == null)
            {
                GameObject objTutorialMgr = Instantiate(Resources.Load<GameObject>(string.Format("UI/TutorialMgr")));
                objTutorialMgr.name = "TutorialMgr";
                tutorialMgr = objTutorialMgr.GetorAddComponent<TutorialMgr>();

                // The extra camera prefab is created only when GameUtil.IsIPhoneX is true and only
                // once, parented under this persistent object.
                if (GameUtil.IsIPhoneX && objTutorialIPhoneXCam == null)
                {
                    objTutorialIPhoneXCam = Instantiate(Resources.Load<GameObject>(string.Format("UI/TutorialIPhoneXCam")));
                    objTutorialIPhoneXCam.transform.SetParent(this.transform);
                }
            }

            return tutorialMgr;
        }
    }

    public bool isTutorialMgr()
    {
        return tutorialMgr != null;
    }

    #endregion

    #region 이탈방지 요소

    /// <summary>
    /// Instantiated on first access under this transform with unit scale and zero local position.
    /// The back key checks the field instead, so it does not create one.
    /// </summary>
    public InduceMovement InduceMovement
    {
        get
        {
            if (induceMovement == null)
            {
                GameObject lObj = Instantiate(Resources.Load<GameObject>("UI/InduceMovement"));

                lObj.transform.SetParent(this.transform);
                lObj.transform.localScale = Vector3.one;
                lObj.transform.localPosition = Vector3.zero;

                lObj.name = "induceMovement";

                induceMovement = lObj.GetComponent<InduceMovement>();
            }

            return induceMovement;
        }
    }

    #endregion

    protected override void Start()
    {
        // Caps the frame rate at 60 and keeps the screen from sleeping for the whole session.
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        LeanTween.init(500); //변경전 메모리 300

        _TutoEnforceComplete = true;

        // Started once for the controller's lifetime; the coroutine loops until the object is
        // destroyed.
        StartCoroutine(OnInputBack()); //Back버튼 물리키 설정
    }

    /// <summary>
    /// Loads the account configuration on demand and registers the current account ID. Game
    /// configuration is reloaded for that ID and the current server only when it is not loaded yet
    /// and the ID is not empty.
    /// </summary>
    public void RefreshAccount()
    {
        if (AccountConfiguration.IsInit() == false)
        {
            AccountConfiguration.Load();
        }

        var ID = AccountConfiguration.Instance.AccountID;
        AccountConfiguration.Instance.AddGameConfigList(ID);

        if (GameConfiguration.IsInit() == false && string.IsNullOrEmpty(ID) == false)
        {
            GameConfiguration.Reload(ID, DynamicEnvironment.NowServerTxT);
        }
    }

    #region InputEvent

    /// <summary>
    /// Polls for an Escape release once per frame and handles one layer per press. In Intro it
    /// closes a web view or asks to quit. Elsewhere it walks a fixed priority chain: web view,
    /// blockers, stores, tutorial, alert, chat, popups, return to main and finally the exit prompt.
    /// Most handled steps wait a frame before polling again, so one release cannot close two
    /// layers.
    /// </summary>
    private IEnumerator OnInputBack()
    {
        // Names are resolved once, since the coroutine runs for the controller's lifetime.
        String strClearScene = GetSceneName(Scene.Intro);
        String strStartScene = GetSceneName(Scene.PVPCombineStage);

        while (true)
        {
            yield return null;

            if (Input.GetKeyUp(KeyCode.Escape))
            {
                // A press is handled only when a page is current, no change is running, back is
                // allowed and story auto mode is off.
                if (this.current != null && !IsChanging && IsAllowMoveBack && !DynamicEnvironment.IsStoryAuto) //IsAllowMoveBack 체크 추가
                {
                    if (compLoader.IsAynShowing) continue;

                    String havingScene = SceneManager.GetActiveScene().name;

                    // Matched with EndsWith so the check holds for the numbered name that
                    // GetSceneName produces.
                    if (havingScene.EndsWith(strClearScene))
                    {
                        if (SingletonWithMono<NPluginController>.Instance.IsOpenedWebView && !SingletonWithMono<NPluginController>.Instance.IsOpenAgreement)
                        {
                            SingletonWithMono<NPluginController>.Instance.OnExitWebView();
                            continue;
                        }

                        // In Intro only the server select and user data pages react, and never
                        // while the async loader is shown.
                        if (current == null || (current.DEFINE_PAGE != Page.SERVER_SELECT && current.DEFINE_PAGE != Page.RECIVE_USERDATA)
                            || compLoader.IsAynShowing)
                        {
                            continue;
                        }

                        // An open alert is closed. Only an idle alert leads to the quit prompt,
                        // and presses during other alert states are ignored.
                        if (IsShowAlert() && (compAlert.STATEPOP != global::AlertBox.State.IDLE && compAlert.STATEPOP != global::AlertBox.State.CLOSE))
                        {
                            HideAlert();
                        }
                        else if (compAlert.STATEPOP == global::AlertBox.State.IDLE)
                        {
                            AlertBox(new AlertBox.AlertParam(global::AlertBox.AlertType.SELECTABLE, new Vector2(700, 500), NetTable.GetSystemTxt("app_exit_confirm"), 32, "message_btn_confirm", "message_btn_cancel"), (select) =>
                            {
                                if (select == global::AlertBox.UserSelect.OK)
                                {
                                    Application.Quit();
                                }
                            });
                        }
                    }
                    else
                    {
                        if (SingletonWithMono<NPluginController>.Instance.IsOpenedWebView)
                        {
                            SingletonWithMono<NPluginController>.Instance.OnExitWebView();
                            continue;
                        }

                        // Reads the field, not the property, so an absent induce-movement object
                        // is not created here, while an existing one swallows the press.
                        if (this.induceMovement != null) continue;

                        //#1-1 IAP 열려있을 경우
                        if (this.iapStore != null)
                        {
                            UIStore lIAPStore = this.iapStore.GetComponent<UIStore>();

                            // The store keeps the key until its IAP module allows exit. After that
                            // its own alert closes first, then its popup, and only then the store
                            // itself.
                            if (lIAPStore == null || !lIAPStore.iapModule._allowExit) continue;

                            if (lIAPStore.alert.STATEPOP == global::AlertBox.State.OPENED)
                            {
                                lIAPStore.alert.DoCommand(global::AlertBox.Act.CLOSE, null, null);
                                yield return WaitSecond.EndOfFrame;
                                continue;
                            }
                            else if (lIAPStore.IsPopOpend())
                            {
                                SingletonWithMono<PopupManager>.Instance.CloseStorePopup();
                            }
                            else
                            {
                                lIAPStore.KEY_EXIT();
                            }

                            continue;
                        }

                        //#2 패키지 열려있을 경우
                        if (this.packageStore != null)
                        {
                            UIPackage lPackage = this.packageStore.GetComponent<UIPackage>();

                            //02.05 패키지, 주머니 == _allowExit으로 변경
                            if (lPackage == null || !lPackage.iapModule._allowExit) continue;

                            if (lPackage.alert.STATEPOP == global::AlertBox.State.OPENED)
                            {
                                lPackage.alert.DoCommand(global::AlertBox.Act.CLOSE, null, null);
                                yield return WaitSecond.EndOfFrame;
                                continue;
                            }

                            if (lPackage.panelPop.activeInHierarchy)
                            {
                                lPackage.HidePopObtainInfo();
                            }
                            else
                            {
                                lPackage.KEY_EXIT();
                            }

                            continue;
                        }

                        //#2-1 튜토리얼 중일 경우
                        if (this.tutorialMgr != null) continue;

                        //#2-2 팝업
                        if (IsShowAlert() && compAlert.STATEPOP != global::AlertBox.State.IDLE && compAlert.STATEPOP != global::AlertBox.State.CLOSE)
                        {
                            HideAlert();
                            yield return WaitSecond.EndOfFrame;
                            continue;
                        }

                        // An alert that is already closing swallows the press, so the same press
                        // cannot reach the layers below.
                        if (compAlert != null && compAlert.STATEPOP == global::AlertBox.State.CLOSE)
                        {
                            yield return WaitSecond.EndOfFrame;
                            continue;
                        }

                        if (this.chatRefer != null && this.chatRefer.IsOpenPopup())
                        {
                            chatRefer.ClosePopup();
                            yield return WaitSecond.EndOfFrame;
                            continue;
                        }

                        if (this.chatRefer != null && (this.chatRefer.GetWindowType() == ChatRefer.WINDOW_TYPE.MAIN_EXPEND || this.chatRefer.GetWindowType() == ChatRefer.WINDOW_TYPE.OBSERVER_EXPAND))
                        {
                            chatRefer.ShowPreviousWindow(ChatRefer.WINDOW_TYPE.MAIN_SMALL);
                            yield return WaitSecond.EndOfFrame;
                            continue;
                        }

                        if (SingletonWithMono<PopupManager>.Instance.IsOpend())
                        {
                            SingletonWithMono<PopupManager>.Instance.ClosePopup();
                            yield return WaitSecond.EndOfFrame;
                            continue;
                        }

                        // Any page other than MAIN_DEFAULT goes back through BackToMain, which may
                        // step back or change scene.
                        if (this.current != null && current.DEFINE_PAGE != Page.MAIN_DEFAULT)
                        {
                            BackToMain();
                            yield return WaitSecond.EndOfFrame;
                            continue;
                        }

                        // On the main page with an idle alert, an open center popup is closed
                        // first. Otherwise the exit prompt appears, and on OK the notifications
                        // are scheduled before quitting.
                        if (this.current != null && current.DEFINE_PAGE == Page.MAIN_DEFAULT && compAlert.STATEPOP == global::AlertBox.State.IDLE)
                        {
                            ElementMainCenter lCenter = null;

                            if (current.GetComponent<MainUIDefault>() != null)
                            {
                                lCenter = current.GetComponent<MainUIDefault>().eleCenter;
                            }

                            if (lCenter != null && lCenter.objPopup.activeSelf)
                            {
                                lCenter.ClosePopup();
                            }
                            else
                            {
                                AlertBox(new AlertBox.AlertParam(global::AlertBox.AlertType.SELECTABLE, new Vector2(700, 500), NetTable.GetSystemTxt("app_exit_confirm"), 32, "message_btn_confirm", "message_btn_cancel"), (select) =>
                                {
                                    if (select == global::AlertBox.UserSelect.OK)
                                    {
                                        CheckLocalPush();
                                        Application.Quit();
                                    }
                                });
                            }
                        }
                    }
                }
                else if (!IsChanging && this.current == null)
                {
                    String curScene = SceneManager.GetActiveScene().name;

                    if (curScene.EndsWith(strStartScene))
                    {
                        //xboat interaction 수정 코드 추가. 버튼을 눌러도 창이 남아있는 버그 수정
                        if (this.chatRefer != null && this.chatRefer.IsOpenPopup())
                        {
                            chatRefer.ClosePopup();
                            yield return WaitSecond.EndOfFrame;
                            continue;
                        }

                        if (this.chatRefer != null && this.chatRefer.GetWindowType() == ChatRefer.WINDOW_TYPE.MAIN_EXPEND)
                        {
                            chatRefer.ShowPreviousWindow(ChatRefer.WINDOW_TYPE.MAIN_SMALL);
                            yield return WaitSecond.EndOfFrame;
                            continue;
                        }
                    }
                }
            }
        }
    }
    #endregion

    #region RunUDPNetState

    //--
    //Net UDP 상태를 변경하는 함수
    //--
    public IEnumerator RunUDPNet(NET_UDP_CONTROLLER_TRANSITION pState)
    {
        // Waits frame by frame for IsCompleteNet and then applies the transition once. MAIN is
        // applied at once; any other state first waits until the UDP controller reports main as
        // enabled. Leaving play mode ends the loop without applying anything.
        while (Application.isPlaying)
        {
            if (IsCompleteNet)
            {
                if (pState == NET_UDP_CONTROLLER_TRANSITION.MAIN)
                {
                    NetUDPController.Instance.SetTransition(pState);
                }
                else
                {
                    while (!NetUDPController.Instance.isMainEnabled)
                    {
                        yield return WaitSecond.EndOfFrame;
                    }

                    NetUDPController.Instance.SetTransition(pState);
                }

                break;
            }

            yield return WaitSecond.EndOfFrame;
        }
    }

    #endregion

    #region SceneMethods

    public bool CheckOnScene(params Scene[] pCheckScene)
    {
        // Compares exact names, unlike ChangeScene's EndsWith. It returns true when any argument
        // matches and false for an empty argument list.
        String havingScene = SceneManager.GetActiveScene().name;

        for (int i = 0; i < pCheckScene.Length; i++)
        {
            if (GetSceneName(pCheckScene[i]).Equals(havingScene))
                return true;
        }

        return false;
    }

    public void ChangeScene(Scene pToScene, bool pViaSyncScne, OnCompleteMoveScene pCallback = null, bool pIsForce = false)
    {
        UnityEngine.SceneManagement.Scene havingScene = SceneManager.GetActiveScene();

        // EndsWith is used rather than equality, so the check holds whatever path or prefix the
        // active scene name carries. Without pIsForce, a request for the scene already active
        // loads nothing and only runs the callback.
        if (havingScene.name.EndsWith(GetSceneName(pToScene)))
        {
            if (!pIsForce)
            {
                if (pCallback != null)
                    pCallback();
                return;
            }
        }

        // Cleared before the load so that pages of the outgoing scene cannot be returned while the
        // new one loads.
        _includePages.Clear();
        MoveToScne = pToScene;

        if (pViaSyncScne)
            StartCoroutine(MoveViaSyncScene(pToScene, pCallback));
        else
            StartCoroutine(MoveImmediatlyScene(pToScene, pCallback));
    }

    /// <summary>
    /// Loads without any fade. Unlike ChangeScene, requesting the active scene returns at once
    /// without calling the callback.
    /// </summary>
    public void MoveDirectScene(Scene pToScene, OnCompleteMoveScene pCallback = null)
    {
        UnityEngine.SceneManagement.Scene havingScene = SceneManager.GetActiveScene();

        if (havingScene.name.EndsWith(GetSceneName(pToScene))) return;

        _includePages.Clear();

        MoveToScne = pToScene;

        StartCoroutine(MoveImmediatlySceneWithOutFader(pToScene, pCallback));
    }

    /// <summary>
    /// Fades to black in 0.15 seconds and waits 0.2 seconds so the fade has finished before the
    /// load. It loads only the Sync scene and then waits until the destination becomes active. The
    /// fade-out starts as soon as Sync is active, and the callback runs once the destination has
    /// been reached.
    /// </summary>
    private IEnumerator MoveViaSyncScene(Scene pToScene, OnCompleteMoveScene pCallback = null)
    {
        SetFader(ScreenFader.Type.FadeIn, Color.black, 0.15f, 0f, true);

        yield return WaitSecond.Get(0.2f);

        this._IsChanging = true;

        // Called before the load so DynamicEnvironment.SyncViewerType is set before the Sync scene
        // starts.
        SetSyncSceneViewerType(pToScene);

        String syncName = GetSceneName(Scene.Sync); //씬 이름을 가져옴, 씬 이름은 첫글자에 숫자가 들어가 있음
        String moveToName = GetSceneName(pToScene);

        try
        {
            SceneManager.LoadSceneAsync(syncName); //씬을 로드함 -> 씬의 스크립트가 컴파일 되지 않았다면 에러내면서 씬 이동이 안됨
            // Runs the base Clear right after the load request is issued, before the scene is
            // active.
            Clear();
        }
        catch (Exception e)
        {
            Debug.LogError("씬 이동 오류" + e.Message);
        }

        while (true)
        {
            UnityEngine.SceneManagement.Scene scene = SceneManager.GetActiveScene();

            if (scene.name.EndsWith(syncName))
                break;

            yield return WaitSecond.EndOfFrame;
        }

        SetFader(ScreenFader.Type.FadeOut, Color.black, 0.15f, 0, false);

        while (true)
        {
            UnityEngine.SceneManagement.Scene scene = SceneManager.GetActiveScene();

            if (scene.name.EndsWith(moveToName))
                break;

            yield return WaitSecond.EndOfFrame;
        }

        MoveToScne = Scene.NONE;
        this._IsChanging = false;

        if (pCallback != null)
            pCallback();
    }

    /// <summary>
    /// Chooses the Sync scene viewer type from the destination. For Main it uses the scene being
    /// left, so StoryStage to Main gives STORY. For PVPLobby it uses the current page, and for
    /// PVPCombineStage the previous PvP mode. It ends by recording the destination as prevScene.
    /// </summary>
    private void SetSyncSceneViewerType(Scene pToScene)
    {
        switch (pToScene)
        {
            case Scene.Main:
                {
                    switch (prevScene)
                    {
                        case Scene.EventStoryStage:
                            DynamicEnvironment.SyncViewerType = SyncScene.ViewerType.EVENT_STORY;
                            break;
                        case Scene.TournamentLobby:
                            DynamicEnvironment.SyncViewerType = SyncScene.ViewerType.TOURNAMENT;
                            break;
                        case Scene.StoryStage:
                        case Scene.Tutorial_1th:
                            DynamicEnvironment.SyncViewerType = SyncScene.ViewerType.STORY;
                            break;
                        case Scene.PVPLobby:
                            DynamicEnvironment.SyncViewerType = SyncScene.ViewerType.DANCE;
                            break;
                        case Scene.FamStage:
                            DynamicEnvironment.SyncViewerType = SyncScene.ViewerType.INGAME_FAM;
                            break;
                        case Scene.ScoreBattleStage:
                            DynamicEnvironment.SyncViewerType = SyncScene.ViewerType.SCORE_BATTLE;
                            break;
                        default:
                            DynamicEnvironment.SyncViewerType = SyncScene.ViewerType.NONE;
                            break;
                    }
                }
                break;
            case Scene.StoryStage:
                DynamicEnvironment.SyncViewerType = SyncScene.ViewerType.STORY;
                break;
            case Scene.PVPLobby:
                if (CurPage == Page.MAIN_PAGE_COUPLE)
                    DynamicEnvironment.SyncViewerType = SyncScene.ViewerType.COUPLE;
                else
                    DynamicEnvironment.SyncViewerType = SyncScene.ViewerType.DANCE;
                break;
            case Scene.PVPCombineStage:
                {
                    var pvpMode = DynamicEnvironment.SyncPrevPvpMode;

                    switch (pvpMode)
                    {
                        case UIHelper.PvpMode.MOTION:
                        case UIHelper.PvpMode.BUBBLE:
                        case UIHelper.PvpMode.BATTLE_PARTY:
                        case UIHelper.PvpMode.CLASSIC:
                        case UIHelper.PvpMode.BEATUP:
                        case UIHelper.PvpMode.TM_MOTION:
                        case UIHelper.PvpMode.TM_BUBBLE:
                        case UIHelper.PvpMode.TM_CLASSIC:
                        case UIHelper.PvpMode.TM_BEATUP:
                        {
                            DynamicEnvironment.SyncViewerType = SyncScene.ViewerType.INGAME;
                            break;
                        }

                        case UIHelper.PvpMode.COUPLE:
                        case UIHelper.PvpMode.CLUB:
                        case UIHelper.PvpMode.WEDDING:
                        case UIHelper.PvpMode.LOVE_PARTY:
                        case UIHelper.PvpMode.COUPLE_BATTLE_PARTY:
                        {
                            DynamicEnvironment.SyncViewerType = SyncScene.ViewerType.INGAME_COUPLE;
                            break;
                        }

                        case UIHelper.PvpMode.FAM_BATTLE_PARTY:
                        {
                            DynamicEnvironment.SyncViewerType = SyncScene.ViewerType.INGAME_FAM;
                            break;
                        }

                        default:
                        {
                            DynamicEnvironment.SyncViewerType = SyncScene.ViewerType.NONE;
                            break;
                        }
                    }
                }
                break;
            case Scene.FamStage:
                DynamicEnvironment.SyncViewerType = SyncScene.ViewerType.INGAME_FAM;
                break;
            case Scene.ScoreBattleStage:
                DynamicEnvironment.SyncViewerType = SyncScene.ViewerType.SCORE_BATTLE;
                break;
            case Scene.EventStoryStage:
                DynamicEnvironment.SyncViewerType = SyncScene.ViewerType.EVENT_STORY;
                break;
            case Scene.TournamentLobby:
                DynamicEnvironment.SyncViewerType = SyncScene.ViewerType.TOURNAMENT;
                break;
            case Scene.Garden:
                DynamicEnvironment.SyncViewerType = SyncScene.ViewerType.NONE;
                break;
            default:
                DynamicEnvironment.SyncViewerType = SyncScene.ViewerType.NONE;
                break;
        }

        prevScene = pToScene;
    }

    private IEnumerator MoveImmediatlyScene(Scene pToScene, OnCompleteMoveScene pCallback = null)
    {
        // Records the destination directly, without setting a viewer type, since no Sync scene is
        // shown.
        this.prevScene = pToScene;

        SetFader(ScreenFader.Type.FadeIn, Color.black, 0.15f, 0f, true);

        yield return WaitSecond.Get(0.2f);

        yield return StartCoroutine(MoveImmediatlySceneWithOutFader(pToScene, pCallback));        
    }

    private IEnumerator MoveImmediatlySceneWithOutFader(Scene pToScene, OnCompleteMoveScene pCallback = null)
    {
        // Raised before the load so RestartApp and the back key stay idle until isDone.
        this._IsChanging = true;

        AsyncOperation lWaitLoad = null;

        try
        {
            lWaitLoad = SceneManager.LoadSceneAsync(GetSceneName(pToScene));
            Clear();
        }
        catch (Exception e)
        {
            Debug.LogError("씬 이동 오류" + e.Message);
        }

        while (!lWaitLoad.isDone)
        {
            yield return WaitSecond.EndOfFrame;
        }

        this.MoveToScne = Scene.NONE;
        this._IsChanging = false;

        if (pCallback != null)
            pCallback();
    }

    #endregion

    #region CurrentPage

    /// <summary>
    /// Returns when the page is already current unless forced. A registered page switches at once.
    /// Otherwise the host scene is loaded, and the switch waits until that scene registers its
    /// pages. For example, MAIN_DEFAULT to MAIN_PAGE_LOBBY resolves to PVPLobby, which is not
    /// registered, so a load happens first.
    /// </summary>
    public void ChangePage(Page pToPage, bool pViaSyncScene = false, bool isPre = true, bool pisForce = false)
    {
        if (CurPage == pToPage && !pisForce) return;

        Scene havingScene = GetHavingScene(pToPage);

        UIBaseState toMoveComp = GetUIPageBase(havingScene, pToPage);

        // Stays true across any scene load and registration wait, and is cleared only in
        // ChageBaseState.
        _IsChanging = true;

        if (toMoveComp == null)
        {
            // When the host scene is already active and not forced, ChangeScene calls back at
            // once, and the switch still waits for registration below.
            ChangeScene(havingScene, pViaSyncScene, () =>
            {
                StartCoroutine(OnCheckAddSceneToPages(() =>
                {
                    toMoveComp = GetUIPageBase(havingScene, pToPage);
                    ChageBaseState(pToPage, toMoveComp, isPre);
                }));
            });
        }
        else
        {
            ChageBaseState(pToPage, toMoveComp, isPre);
        }
    }

    /// <summary>
    /// Switches the state before clearing the flag and notifying, so listeners see CurPage already
    /// equal to pToPage.
    /// </summary>
    private void ChageBaseState(Page pToPage, UIBaseState toMoveComp, bool isPre)
    {
        ChageState(toMoveComp, isPre);

        _IsChanging = false;
        if (this._onChangePageCallback != null) this._onChangePageCallback(pToPage);
    }

    private IEnumerator OnCheckAddSceneToPages(Action pCallback = null)
    {
        // The name is read once, when the load callback runs, and the loop polls each frame until
        // that exact name is a key. A scene only matches when its name equals the GetSceneName
        // form.
        string sceneToFind = SceneManager.GetActiveScene().name;

        while (false == _includePages.ContainsKey(sceneToFind))
        {
            yield return WaitSecond.EndOfFrame;
        }

        if (pCallback != null)
        {
            pCallback();
        }
    }

    public void AddPrevPage(Page pPrevPage)
    {
        // Sets current.preve only when the page's scene has registered it. Otherwise the call does
        // nothing.
        Scene havingScene = GetHavingScene(pPrevPage);

        UIBaseState getComp = GetUIPageBase(havingScene, pPrevPage);

        if (getComp != null)
        {
            this.current.preve = getComp;
        }
    }

    #endregion

    #region MoveMain

    public void BackToMain()
    {
        BackToMain(false);
    }

    public void BackToMain(bool pIgnoreDoPrev)
    {
        StartCoroutine(BackToMain_CheckWeddingOrCouple(pIgnoreDoPrev));
    }

    /// <summary>
    /// Returns to main in one of three ways. A current page that asks for it runs its own leave
    /// step and then Back. A backable state steps Back. Otherwise it moves to MAIN_DEFAULT through
    /// the Sync scene, first refreshing couple data if the wedding or couple flag is set.
    /// </summary>
    private IEnumerator BackToMain_CheckWeddingOrCouple(bool pIgnoreDoPrev)
    {
        if (this.current.doPrevOnLeave && !pIgnoreDoPrev)
        {
            this.current.OnPrevLeave(() =>
            {
                Back();

                if (this.current != null)
                    if (_onChangePageCallback != null)
                        _onChangePageCallback(current.DEFINE_PAGE);
            });

            // Stops here because the listener is notified inside the OnPrevLeave callback instead.
            yield break;
        }

        if (this.IsBackable())
        {
            Back();
        }
        else
        {
            if (ChatUINetController.bWeddingOrCouple == true)
            {
                bool bCoupleComplete = false;
                TCPLoader(true);
                RequestCoupleOnData(false, (errCode, pResult) =>
                {
                    TCPLoader(false);
                    ChatUINetController.bWeddingOrCouple = false;
                    MainUIDefault.IsRefreshAvatar = true;
                    bCoupleComplete = true;
                });

                // Polls every 0.1 seconds until the request calls back. The flag is set whatever
                // the error code, so a failed request still continues to main.
                while (!bCoupleComplete)
                {
                    yield return WaitSecond.Get(0.1f);
                }
            }

            ChangePage(Page.MAIN_DEFAULT, true);
        }

        // ChangePage may still be loading at this point, so the listener can receive the page that
        // is current now. ChageBaseState notifies again when the change finishes.
        if (this.current != null)
            if (_onChangePageCallback != null)
                _onChangePageCallback(current.DEFINE_PAGE);
    }

    public void RequestCoupleOnData(bool pCoupleMonetary, NetManager.OnResultInQueryCouple pCallback = null)
    {
        // Always requests for the logged-in user's sequence number.
        NetManager.CoupleOnEnterRequest(NetManager.user.user_seq, pCoupleMonetary, pCallback);
    }

    #endregion

    #region  Event

    private void OnLevelFinishedLoading(UnityEngine.SceneManagement.Scene pScene, LoadSceneMode pMode)
    {
        // Names are tested with EndsWith against the bare enum name, which matches because
        // GetSceneName puts that name after the number prefix.
        var sceneLabel = pScene.name;

        if (false == sceneLabel.EndsWith(Scene.Sync.ToString()))
        {
            SetFader(ScreenFader.Type.FadeOut, Color.black, 0.15f, 0f, false);
        }
        else if (false == sceneLabel.EndsWith(Scene.PowerOFF.ToString()))
        {
            SetFader(ScreenFader.Type.FadeOut, Color.black, 0.15f, 0f, false);
        }
    }

    #endregion

    #region IAP and Store

    public bool IsSpawnIAP()
    {
        return iapStore != null;
    }

    /// <summary>
    /// A web view is closed first, and any existing IAP store is destroyed, so only one exists. Its
    /// UIStore is then opened with the requested type.
    /// </summary>
    public void SpwanStoreIAP(UIStore.IAP pType)
    {
        //#1 외부 URL 오픈시 팝업창이 열려있으면 닫음
        if (SingletonWithMono<NPluginController>.Instance.IsOpenedWebView)
        {
            SingletonWithMono<NPluginController>.Instance.OnExitWebView();
        }

        //#2 오픈 준비
        if (iapStore != null) DestroyImmediate(iapStore);

        iapStore = Instantiate(Resources.Load<GameObject>("UI/STORE_PAYMENT"));
        iapStore.name = "IAP_STORE";
        iapStore.GetComponent<UIStore>().Open(pType, true, false);
    }

    public bool IsSpawnPackage()
    {
        return packageStore != null;
    }

    /// <summary>
    /// With a holder, it opens the holder view. Without one, players above level 3 get every
    /// package, and anyone else has the new object destroyed at once. ShowedPackaged is set true in
    /// all three cases.
    /// </summary>
    public void SpwanPackageStore(bool pUseHolder)
    {
        //#2 외부 URL 오픈시 팝업창이 열려있으면 닫음
        if (SingletonWithMono<NPluginController>.Instance.IsOpenedWebView)
        {
            SingletonWithMono<NPluginController>.Instance.OnExitWebView();
        }

        if (packageStore != null) DestroyImmediate(packageStore);

        DynamicEnvironment.ShowedPackaged = true;

        packageStore = Instantiate(Resources.Load<GameObject>("UI/STORE_PACKAGE"));
        packageStore.name = "PACK_STORE";

        var lPackage = packageStore.GetComponent<UIPackage>();

        if (pUseHolder)
        {
            lPackage.OpenHolder();
        }
        else if (NetManager.user.lvl > 3)
        {
            lPackage.OpenALL();
            return;
        }
        else
        {
            DestroyImmediate(packageStore);
        }
    }

    /// <summary>
    /// Shares packageStore with the package and roulette views, so opening any of them replaces
    /// whichever one is open.
    /// </summary>
    public void SpwanPlusStore(NetData.PlusStoreInfo pPlusStoreInfo, NetData.ObtainObj pBasicProduct, List<NetData.PlusProduct> pPlusList, bool pIsFirstShow = false)
    {
        //#2 외부 URL 오픈시 팝업창이 열려있으면 닫음
        if (SingletonWithMono<NPluginController>.Instance.IsOpenedWebView)
        {
            SingletonWithMono<NPluginController>.Instance.OnExitWebView();
        }

        if (packageStore != null)
            DestroyImmediate(packageStore);

        DynamicEnvironment.ShowedPlusStore = true;

        packageStore = Instantiate(Resources.Load<GameObject>("UI/STORE_PACKAGE"));
        packageStore.name = "PACK_STORE";

        var lPackage = packageStore.GetComponent<UIPackage>();

        lPackage.OpenPlusStore(pPlusStoreInfo, pBasicProduct, pPlusList, pIsFirstShow);
    }

    /// <summary>
    /// Like SpwanPackageStore, this replaces any open package object and sets ShowedPackaged before
    /// opening the roulette view.
    /// </summary>
    public void SpwanEventRoulette(bool pUseHolder)
    {
        //#2 외부 URL 오픈시 팝업창이 열려있으면 닫음
        if (SingletonWithMono<NPluginController>.Instance.IsOpenedWebView)
        {
            SingletonWithMono<NPluginController>.Instance.OnExitWebView();
        }

        if (packageStore != null)
            DestroyImmediate(packageStore);

        DynamicEnvironment.ShowedPackaged = true;

        packageStore = Instantiate(Resources.Load<GameObject>("UI/STORE_PACKAGE"));
        packageStore.name = "PACK_STORE";

        var lPackage = packageStore.GetComponent<UIPackage>();

        if (pUseHolder)
        {
            lPackage.OpenRoulette();
        }
        else
        {
            lPackage.OpenRoulette();
        }
    }

    #endregion

    #region CommonFunc&리소스

    /// <summary>
    /// Starts a timer that closes the alert after pTime seconds if it can still be closed at that
    /// point.
    /// </summary>
    public void CheckAlertAutoHide(float pTime, Action pCallback = null)
    {
        StartCoroutine(CheckAlertHide(pTime, pCallback));
        //pTime 경과 후 창이 열려있으면 종료
    }

    /// <summary>
    /// Adds Time.deltaTime each frame. It stops early, without closing or calling back, once the
    /// alert can no longer be closed. With pTime 3 at 60 frames per second, about 180 frames pass
    /// before the final check.
    /// </summary>
    private IEnumerator CheckAlertHide(float pTime, Action pCallback = null)
    {
        float toCheckTime = 0;

        while (pTime > toCheckTime)
        {
            yield return null;

            toCheckTime += Time.deltaTime;

            if (compAlert.IsCloseAble() == false) //이미 닫혔다면 종료
                yield break;
        }

        //toCheckTime이 체크타임이상였다면 종료
        if (compAlert.IsCloseAble() == true) //닫혀 있는지 확인
        {
            HideAlert();
            if (pCallback != null) pCallback(); //팝업 종료 후 특정 처리를 할 경우
        }
    }

    public bool IsShowAlert()
    {
        // Safe to call when no alert component is assigned.
        return (compAlert != null) && compAlert.IsActiveAlert();
    }

    public void ErrorAlertBox(PreventLoader.Type pType, NetManager.ErrorCode pErrorCode, AlertBox.OnCallbackUserSelected pCallback = null)
    {
        // Hides the given loader and allows back again, so the user can dismiss the error. The
        // text is looked up by the error code's enum name.
        compLoader.SetShow(pType, false);
        IsAllowMoveBack = true;

        compAlert.DoCommand(global::AlertBox.Act.OPEN, global::AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsBySystemKey(pErrorCode.ToString()), pCallback);
    }

    public void ErrorAlertBox(NetManager.ErrorCode pErrorCode, PreventLoader.Type pType = PreventLoader.Type.None, Action pOkCallback = null)
    {
        compLoader.SetShow(pType, false);
        IsAllowMoveBack = true;

        ShowAlertBox(global::AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsBySystemKey(pErrorCode.ToString()), pOkCallback);
    }

    public void ErrorAlertBoxUI(String pKey, PreventLoader.Type pType = PreventLoader.Type.None, Action pOkCallback = null)
    {
        compLoader.SetShow(pType, false);
        IsAllowMoveBack = true;
        ShowAlertBox(global::AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey(pKey), pOkCallback);
    }

    /// <summary>
    /// A wrapper callback is built only when at least one action is given. OK runs the OK action,
    /// and any other selection runs the cancel action.
    /// </summary>
    public void ShowAlertBox(AlertBox.AlertParam pMsgParam, Action pOkCallback = null, Action pCancelCallback = null)
    {
        AlertBox.OnCallbackUserSelected callback = null;

        if (pOkCallback != null || pCancelCallback != null)
        {
            callback = select =>
            {
                if (select == global::AlertBox.UserSelect.OK)
                {
                    if (pOkCallback != null) pOkCallback();
                }
                else if (pCancelCallback != null)
                {
                    pCancelCallback();
                }
            };
        }
        compAlert.DoCommand(global::AlertBox.Act.OPEN, pMsgParam, callback);
    }

    /// <summary>
    /// The callback gets true only for OK; every other selection gives false.
    /// </summary>
    public void ShowAlertBox(AlertBox.AlertParam pMsgParam, Action<Boolean> pCallback)
    {
        AlertBox.OnCallbackUserSelected callback = null;

        if (pCallback != null)
        {
            callback = select =>
            {
                pCallback(select == global::AlertBox.UserSelect.OK);
            };
        }
        compAlert.DoCommand(global::AlertBox.Act.OPEN, pMsgParam, callback);
    }

    public void AlertBox(AlertBox.AlertParam pMsgParam = null, AlertBox.OnCallbackUserSelected pCallback = null)
    {
        compAlert.DoCommand(global::AlertBox.Act.OPEN, pMsgParam, pCallback);
    }

    public void AlertBoxDisableCancel(AlertBox.AlertParam pMsgParam = null, AlertBox.OnCallbackUserSelected pCallback = null)
    {
        compAlert.DoCommand(global::AlertBox.Act.OPEN, pMsgParam, pCallback, false);
    }

    public void InputBox(int inputLimit = 0, AlertBox.AlertParam pMsgParam = null, AlertBox.OnCallBackUserInput pCallback = null)
    {
        compAlert.DoCommand(global::AlertBox.Act.OPEN, inputLimit, pMsgParam, pCallback);
    }

    public void CheckAndHideAlert()
    {
        // Safe without an alert component, and it closes the alert only when the alert reports
        // that it can be closed.
        if (compAlert == null) return;

        if (compAlert.IsCloseAble())
        {
            HideAlert();
        }
    }

    public void HideAlert()
    {
        compAlert.DoCommand(global::AlertBox.Act.CLOSE, null, null);
    }

    //기본 Loader ON
    public void TCPLoader(Boolean pIsShow)
    {
        compLoader.SetShow(PreventLoader.Type.TCP, pIsShow);
    }

    //UDP - Loader ON
    public void UDPLoader(Boolean pIsShow)
    {
        compLoader.SetShow(PreventLoader.Type.UDP, pIsShow);
    }

    //기본 제한된 컨텐츠 실행 중일 때 화면 위로 실행되는 Loader ON
    public void CompueteLoader(Boolean pIsShow, bool pBlack = false)
    {
        // Safe without a loader. pBlack chooses the COMPUTE_BLACK overlay, which is the one used
        // during restart.
        if (compLoader != null)
        {
            if (pBlack) compLoader.SetShow(PreventLoader.Type.COMPUTE_BLACK, pIsShow);
            else compLoader.SetShow(PreventLoader.Type.COMPUTE, pIsShow);
        }
    }

    public void SetFader(ScreenFader.Type pType, Color pColor, float pDuration, float pDelay, Boolean pKeep, ScreenFader.OnCompleteTween pCallback = null)
    {
        // Does nothing when no fader is assigned, so scene moves still work without one.
        if (compFader != null)
            compFader.Show(pType, pColor, pDuration, pDelay, pKeep, pCallback);
    }

    public void AddNotice(String pMsg, float pDuration = 3f, bool pAddAtFirst = false)
    {
        if (pAddAtFirst)
        {
            compNotice.RegisterAstFirst(pMsg, pDuration);
        }
        else
        {
            compNotice.Register(pMsg, pDuration);
        }
    }

    /// <summary>
    /// Queries completed achievements and shows one notice per non-empty category with its count.
    /// On a non-success result it returns without calling onCompleteCallback.
    /// </summary>
    public void InQueryAchievement(Action onCompleteCallback)
    {
        NetManager.AchieveCompleteInQuery((pResultCode, pPeriod, pPermanent) =>
        {
            if(pResultCode != NetManager.ErrorCode.SUCCESS)
            {
                return;
            }

            if (pPeriod.Count > 0)
            {
                AddNotice(string.Format(NetTable.GetUITxt("notice_quest_period"), pPeriod.Count), 3f);
            }
            if (pPermanent.Count > 0)
            {
                AddNotice(string.Format(NetTable.GetUITxt("notice_quest_normal"), pPermanent.Count), 3f);
            }

            if (onCompleteCallback != null)
                onCompleteCallback();
        });
    }

    private void ShowAlertMsg(String pString)
    {
        this.AlertBox(new AlertBox.AlertParam(global::AlertBox.AlertType.CONFIRM, new Vector2(800f, 500f), pString, 32, "message_btn_confirm", "message_btn_cancel"));
    }

    #endregion

    #region GetUIBaseState

    public static String GetSceneName(UISceneController.Scene pScene)
    {
        // Fills the map on first use. Negative values print with a sign, so NONE becomes "-01". An
        // integer outside the enum gives an empty string.
        if (SceneNameDictionary.Count == 0)
        {
            foreach (UISceneController.Scene item in Enum.GetValues(typeof(UISceneController.Scene)))
            {
                SceneNameDictionary.Add((int)item, String.Format("{0:D2}.{1}", (int)item, item.ToString()));
            }
        }

        int toSceneValue = (int)pScene;

        if (SceneNameDictionary.ContainsKey(toSceneValue))
        {
            return SceneNameDictionary[toSceneValue];
        }
        else
        {
            return String.Empty;
        }
    }

    /// <summary>
    /// The first registration for a scene wins. Later ones are ignored until the map is cleared by
    /// a scene change or ClearData.
    /// </summary>
    public void AddSceneToPages(Scene pScene, UIBaseState[] pPages)
    {
        string key = GetSceneName(pScene);

        if (this._includePages.ContainsKey(key)) return;

        this._includePages.Add(key, pPages);
    }

    public Scene GetCurScene()
    {
        // Derived from the page, not the loaded scene. When no page is current, NONE falls to the
        // default case and gives Main.
        return GetHavingScene(this.CurPage);
    }

    private Scene GetHavingScene(Page pPage)
    {
        Scene returnEnum;

        switch (pPage)
        {
            case Page.APP_CHECK:
            case Page.EXTERN_CHECK:
            case Page.RECIVE_USERDATA:
            case Page.DOWN_BUNDLE:
            case Page.MAKE_CHARACTER:
            case Page.LOGIN:
            case Page.SERVER_SELECT:
            case Page.QUESTION_BUNDLE:
            case Page.MINI_GAME:
                returnEnum = Scene.Intro;
                break;

            case Page.MAIN_DEFAULT:
            case Page.MAIN_PAGE_STORYMODE:
            case Page.MAIN_PAGE_SHOPPINGMALL:
            case Page.MAIN_PAGE_PERIOD_QUEST:
            case Page.MAIN_PAGE_PERMANENT_QUEST:
            case Page.MAIN_PAGE_RANKING:
            case Page.MAIN_PAGE_RANKING_LIST:
            case Page.MAIN_PAGE_MYBAG:
            case Page.MAIN_PAGE_FRIEND:
            case Page.MAIN_PAGE_COSTUME:
            case Page.MAIN_PAGE_STORYMODE_READY:
            case Page.MAIN_PAGE_STORYMODE_BEGIN:
            case Page.MAIN_PAGE_ITEMSHOP:
            case Page.MAIN_PAGE_COSTUME_STORE:
            case Page.MAIN_PAGE_GACHA:
            case Page.MAIN_PAGE_MAIL_BOX:
            case Page.MAIN_PAGE_COUPLE:
            case Page.MAIN_PAGE_BM_QUEST:
            case Page.MAIN_PAGE_FAM:
            case Page.MAIN_PAGE_MAGIC_CARD:
            case Page.MAIN_PAGE_MAGIC_GACHA:
            case Page.MAIN_PAGE_FAM_BATTLE:
            case Page.MAIN_PAGE_FAM_BATTLE_READY:
            case Page.MAIN_PAGE_IDOL:
            case Page.MAIN_PAGE_NICE_RANK:
            case Page.MAIN_PAGE_SECRET_CUBE:
            case Page.MAIN_PAGE_SCOREBATTLE:
            case Page.MAIN_PAGE_FASHIONISTA:
            case Page.MAIN_PAGE_COSTUME_AUDITION:
            case Page.MAIN_PAGE_MISSION_EVENT:
            case Page.MAIN_PAGE_DECORATION:
            case Page.MAIN_PAGE_CROWN:
            case Page.MAIN_PAGE_EVENTSTORY:
            case Page.MAIN_PAGE_EVENTSTORY_READY:
            case Page.MAIN_PAGE_COUPLE_MISSION:
                returnEnum = Scene.Main;
                break;

            case Page.MAIN_PAGE_LOBBY:
            case Page.MAIN_PAGE_GAMEROOM:
            case Page.MAIN_PAGE_DATE:
                returnEnum = Scene.PVPLobby;
                break;

            case Page.MAIN_PAGE_GARDEN:
                returnEnum = Scene.Garden;
                break;

            case Page.MAIN_PAGE_USER_TOURNAMENT:
            case Page.MAIN_PAGE_TOURNAMENT:
            case Page.MAIN_PAGE_MATCHINGROOM:
                returnEnum = Scene.TournamentLobby;
                break;

            default:
                returnEnum = Scene.Main;
                break;
        }

        return returnEnum;
    }

    /// <summary>
    /// GetComponent<T>가 아닌 GetComponentInChildren<T>가 발동된다. 자식 포함 T를 찾아옴(T는 UIBaseState를 상속 받아야함).
    /// </summary>
    /// <typeparam name="T">Type Class</typeparam>
    /// <param name="pHavigScene">Scene은 미리 정해져 있음. enum으로 관리.</param>
    /// <param name="pGetPage">pHavigScene안에서 pGetPage에 해당하는 게임 오브젝트를 찾음</param>
    /// <returns></returns>
    public T GetUIPageBase<T>(Page pGetPage) where T : UIBaseState
    {
        // Resolves the host scene, looks the page up in its registry and returns it only when it
        // is of type T. It returns null when the scene has not registered or the type differs.
        var havigScene = GetHavingScene(pGetPage);
        var page = GetUIPageBase(havigScene, pGetPage);

        return page != null && page is T ? page as T : null;
    }

    private UIBaseState GetUIPageBase(Scene pHavigScene, Page pToPage)
    {
        UIBaseState returnCompo = null;

        string key = GetSceneName(pHavigScene);

        if (_includePages.ContainsKey(key) == false)
            return returnCompo;

        // Scans in registration order and returns the first component whose page matches. Null
        // entries are skipped, and with no match the result is reset to null.
        for (int i = 0; i < _includePages[key].Length; i++)
        {
            returnCompo = _includePages[key][i];

            if (returnCompo == null) continue;

            if (returnCompo.DEFINE_PAGE == pToPage)
                break;

            returnCompo = null;
        }

        return returnCompo;
    }

    #endregion

    #region NetTool

    public void LoadProfileImage(String pUrl, bool useBigProfile, Action<Texture> pCallback)
    {
        // Queues the download with the shared image pool, which calls pCallback with the texture.
        SimpleSingletonWithMono<NetImagePool>.Instance.AddQueue(pUrl, useBigProfile, pCallback);
    }

    #endregion

    #region 페이지 컨트롤 방식

    /// <summary>
    /// 현재 페이지로 메세지를 전송합니다. 현재 페이지가 메세지를 받아줄 페이지 타입이 아닐 경우 아무일도 일어나지 않습니다.
    /// </summary>
    /// <typeparam name="T">메세지를 받아줄 페이지 타입</typeparam>
    /// <param name="methodName">메소드 이름</param>
    /// <param name="value">오브젝트 파라미터</param>
    /// <param name="options">가능한 옵션: SendMessageOptions.DontRequireReceiver / SendMessageOptions.RequireReceiver</param>
    public void CurPageSendMessage<T>(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
    {
        // Sends only when the current state is a T, using Unity's SendMessage. With
        // RequireReceiver, a T lacking the method is reported as an error by Unity.
        if (currentState == null || !(currentState is T))
            return;

        currentState.SendMessage(methodName, value, options);
    }

    /// <summary>
    /// 현재 페이지로 메세지를 전송합니다. 현재 페이지가 메세지를 받아줄 페이지 타입이 아닐 경우 아무일도 일어나지 않습니다.
    /// </summary>
    /// <typeparam name="T">메세지를 받아줄 페이지 타입</typeparam>
    /// <param name="methodName">메소드 이름</param>
    /// <param name="options">가능한 옵션: SendMessageOptions.DontRequireReceiver / SendMessageOptions.RequireReceiver</param>
    public void CurPageSendMessage<T>(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver)
    {
        // Same type check as the overload above, but sends without a parameter.
        if (currentState == null || !(currentState is T))
            return;

        currentState.SendMessage(methodName, options);
    }
    #endregion

    #region iPhoneX

    public void SetIPhoneXCamRect(bool pIsExpand)
    {
        // Does nothing unless GameUtil.IsIPhoneX is true. The original rect is captured once, so
        // expanding sets a full-screen viewport and collapsing restores that rect.
        if (GameUtil.IsIPhoneX)
        {
            if (camSceneRect == Rect.zero)
                camSceneRect = camScene.rect;
        }
        else
            return;

        camScene.rect = pIsExpand ? new Rect(0, 0, 1, 1) : camSceneRect;
    }

    #endregion
}
