/*
 * Drives the event story stage select screen. On entry it reads the chosen heroine and mode and
 * asks the server for that episode's win records. It then marks each podium as playable, cleared,
 * locked or hidden and seats an NPC avatar on each shown one. Three tabs pick the difficulty
 * letter ("n", "e", "m"), and each change reruns SetMode, which checks the previous difficulty's
 * records to decide whether the current one is open and then rebuilds the avatars. Clicking an NPC
 * stores that stage's parameters in DynamicEnvironment and moves to the ready page, while a
 * coroutine refreshes the remaining event time every five seconds until the object is disabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
using GameLib;

public class MainUIEventStory : UIBaseState
{
#region Sub-structure
    /// <summary>
    /// Display state of one podium slot, applied by SetPodium to the objNpc, objClear, objNpcSpot,
    /// objNpcSpotDisabled and imgNpcPodium arrays at the same index.
    /// </summary>
    [HideInInspector]
    public enum PodiumState
    {
        NORMAL,
        CLEAR,
        DISABLED,
        HIDE
    }
#endregion
#region Public Variables
    public GameObject objOverlap;
    [SerializeField]
    private GameObject[] objNpc;
    [SerializeField]
    private GameObject[] objNpcSpot;
    [SerializeField]
    private GameObject[] objNpcSpotDisabled;
    [SerializeField]
    private Image[] imgNpcPodium;
    [SerializeField]
    private GameObject[] objClear;
    /// <summary>
    /// Seat parents for the avatars; their count sets how many stages (1 to Length) are looked up
    /// and the size of the avatar array.
    /// </summary>
    public Transform[] avatarParents;
    public Toggle[] toggleCategory;
    public GameObject noticeText;
    public GameObject remainTime;
    /// <summary>
    /// Paired with toggleCategory by index: a tab turned on gets its outline set to the matching
    /// color, and a tab turned off gets black.
    /// </summary>
    public Outline[] outTabBtn;
    public Color[] colTabBtn;
    public Text txtRemain;
    public Text txtTitle;
    public Text txtNotice;
    public Button btnHelp;
    public Button btnExchangeStore;
    public Main mainScript;
    public Image[] imgBG;
    /// <summary>
    /// Indexed by the int value of the scenario converted from the mode letter; both imgBG entries
    /// get the same sprite.
    /// </summary>
    public Sprite[] sprBG;
#endregion
#region Private Variables
    private Button[] btnStage;
    /// <summary>
    /// Avatar objects by seat, made on the first OnEnter and kept; destroyed entries stay in the
    /// array and compare equal to null through Unity's overloaded comparison.
    /// </summary>
    private GameObject[] avatar;
    /// <summary>
    /// Controllers in creation order, emptied on every rebuild so an index here matches cntInst in
    /// InitializeAvatar.
    /// </summary>
    private List<AvatarController> controller;
    private int currentEpisode;
    private string currentHero;
    private string currentMode;
    /// <summary>
    /// Null until the first successful record request; SetMode and InitializeAvatar do nothing
    /// while it is null.
    /// </summary>
    private NetData.EventStoryRecord stageRecord;
    private static readonly Vector3 AVATAR_POS = new Vector3(0, -150, 0);
    /// <summary>
    /// UTC time the timer started; the time elapsed since then is subtracted from remain_sec.
    /// </summary>
    private DateTime origin;
    /// <summary>
    /// True when every record of the previous difficulty is won, or when there are none; gates NPC
    /// clicks and decides whether uncleared podiums can open.
    /// </summary>
    private bool isPrevModeClear;
    private Color[] colPodium = { Color.white, Color.gray };   // open, closed (never given: neither set nor serialized)
    private UIHelper.Scenario selectMode;
#endregion
#region Private Methods
    private void Init()
    {
        RequestEventStoryData(currentEpisode);
    }

    private void SetStage()
    {
        // Remain
        noticeText.SetActive(false);
        remainTime.SetActive(true);
        // A zero remain_sec shows all zeros once and starts no timer.
        if(stageRecord.remain_sec != 0)
        {
            origin = DateTime.UtcNow;
            StartCoroutine("RemainTimer");
        }
        else
        {
            txtRemain.text = string.Format(NetTable.GetUITxt("eventstory_period"), "00", "00", "00");
        }
        // NPC Interaction
        btnStage = new Button[objNpc.Length];
        for(int i = 0; i < objNpc.Length; i++)
        {
            // The loop variable is copied because the lambda would otherwise capture the single i
            // shared by every iteration, and each button would then pass objNpc.Length.
            int idx = i;
            btnStage[i] = objNpc[i].GetComponent<Button>();
            btnStage[i].onClick.RemoveAllListeners();
            btnStage[i].onClick.AddListener(()=>OnClickNpc(idx));
        }
        // The mode's open state is worked out from the records just come (the tab chosen on entry ran
        // before them), then the avatars are built.
        SetMode();
    }

    /// <summary>
    /// Reads the clock on every pass, so the display stays right although it only wakes every five
    /// seconds. It is stopped by name in OnDisable, which works because it was started by name.
    /// Example: remain_sec 90061 with no time elapsed gives 1 day, 1 hour and 1 minute, shown as
    /// "1", "01", "01"; seconds are not shown.
    /// </summary>
    private IEnumerator RemainTimer()
    {
        double sec;
        TimeSpan time;
        while (true)
        {
            TimeSpan timeBetween = DateTime.UtcNow.Subtract(origin);
            sec = stageRecord.remain_sec - timeBetween.TotalSeconds;
            // Once the time has run out, zeros are shown in the same format instead of a negative
            // span.
            if(sec >= 0)
            {
                time = TimeSpan.FromSeconds(sec);
                txtRemain.text = string.Format(NetTable.GetUITxt("eventstory_period"), Mathf.Max(0, time.Days).ToString("N0"), time.Hours.ToString("D2"), time.Minutes.ToString("D2"));
            }
            else
            {
                txtRemain.text = string.Format(NetTable.GetUITxt("eventstory_period"), "00", "00", "00");
            }
            yield return WaitSecond.Get(5f);
        }
    }

    /// <summary>
    /// Podium pIndex plays stage pIndex + 1, so the lookup with pIndex fetches the stage before it.
    /// If that stage has a record marked lost ("n"), a confirm alert is shown and nothing else
    /// happens. For the first podium, stage 0 is looked up, and when no parameter comes back the
    /// click goes through. Clicks are ignored entirely while the previous difficulty is not
    /// cleared.
    /// </summary>
    private void OnClickNpc(int pIndex)
    {
        EventStoryParam param;
        if(!isPrevModeClear)
        {
            return;
        }
        param = NetTable.GetEventStoryParam(currentHero, currentMode, 1, pIndex);
        if(param != null)
        {
            NetData.EventStoryRecord.RecordList record = stageRecord.GetRecord(param.episode, param.stage, param.mode);
            if(record != null && record.win.Equals("n"))
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("dancinghall_stageselect_previous"), 32, "message_btn_confirm", "message_btn_cancel"));
                return;
            }
        }
        // The ready page reads the chosen stage from here, and OnEnter also reads its mode to
        // reopen the same tab on return.
        DynamicEnvironment.EventStoryParam = NetTable.GetEventStoryParam(currentHero, currentMode, 1, pIndex + 1);
        UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_EVENTSTORY_READY);
    }

    /// <summary>
    /// Empty override, so the base class Awake is not called for this component.
    /// </summary>
    protected override void Awake()
    {
    }


    private void SetInteraction()
    {
        int toggleIdx = default;
        toggleCategory.ArrayEvent((i, toggle) =>
        {
            toggle.onValueChanged.RemoveAllListeners();
            toggle.onValueChanged.AddListener((pIsOn) =>
            {
                // Toggle index maps to a mode letter: 0 is "n", 1 is "e" and any other index is
                // "m". Turning on the tab that is already current does nothing.
                string mode = i == 0 ? "n" : (i == 1 ? "e" : "m");
                if(pIsOn && !currentMode.Equals(mode))
                {
                    outTabBtn[i].effectColor = colTabBtn[i];
                    currentMode = mode;
                    SetMode();
                }
                else if(!pIsOn)
                {
                    outTabBtn[i].effectColor = Color.black;
                }
            });
        });

        // All tabs are turned off first, and the mode cleared, so setting the chosen one on below raises
        // onValueChanged, which lights it and runs SetMode, even if it was left on from the last visit.
        toggleCategory[0].isOn = toggleCategory[1].isOn = toggleCategory[2].isOn = false;
        currentMode = "";
        if (DynamicEnvironment.EventStoryParam != null)
        {
            // Reverse mapping for the saved mode: "m" goes to tab 2, "n" to tab 0 and anything
            // else to tab 1; with no saved parameter, tab 0 is used.
            toggleIdx = DynamicEnvironment.EventStoryParam.mode.Equals("m") ? 2 : (DynamicEnvironment.EventStoryParam.mode.Equals("n") ? 0 : 1);
        }
        toggleCategory[toggleIdx].isOn = true;

        btnHelp.onClick.RemoveAllListeners();
        btnHelp.onClick.AddListener(() => {
            PopMainGuide guide = PopupManager.Instance.OpenPopup<PopMainGuide>();
            guide.ChangeGuideType(TheGuide.GUIDETYPE.EVENTSTORY);
        });
        btnExchangeStore.onClick.RemoveAllListeners();
        btnExchangeStore.onClick.AddListener(() =>
        {
            OnOpenStore();
        });
    }

    /// <summary>
    /// Shows the loading overlay for the request and hides it in the callback either way. On
    /// success the records replace stageRecord and SetStage builds the screen; otherwise an error
    /// alert is shown and the screen is left as it was.
    /// </summary>
    private void RequestEventStoryData(int pEpisode)
    {
        // Get Record From Server.
        UISceneController.Instance.TCPLoader(true);
        bool complete = false;
        NetManager.ReqEventStoryRecord(pEpisode, (err, pRecordList) => {
            UISceneController.Instance.TCPLoader(false);
            if (err == NetManager.ErrorCode.ResultOK)
            {
                stageRecord = pRecordList;
                SetStage();
            }
            else
                ShowErrCode(err);
            complete = true;
        });
    }

    /// <summary>
    /// Fetches store products for the current episode, wraps each result in an ExchangeParam in the
    /// same order and opens the exchange popup. The popup's refresh listener broadcasts
    /// REFRESH_PROFILE, and a failed request shows the error code's system text instead.
    /// </summary>
    private void OnOpenStore()
    {
        UISceneController.Instance.TCPLoader(true);
        int testStage = currentEpisode;
        NetManager.ReqEventStoryStoreProduct(testStage, (pError, pResult) =>
        {
            UISceneController.Instance.TCPLoader(false);
            if (pError == NetManager.ErrorCode.ResultOK)
            {
                List<PopExchangeStore.ExchangeParam> list = new List<PopExchangeStore.ExchangeParam>();
                for (int i = 0; i < pResult.Count; i++)
                {
                    list.Add(new PopExchangeStore.ExchangeParam(pResult[i]));
                }
                PopExchangeStore popup = PopupManager.Instance.OpenPopup<PopExchangeStore>();
                popup.InitData(PopExchangeStore.StoreType.EventStory, list, 0);
                popup.SetRefreshListener(() => {
                    CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                });
            }
            else
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(pError.ToString()), 32, "message_btn_confirm", "message_btn_cancel"));
           }
        });
    }

    /// <summary>
    /// Episode of the first parameter listed for the current heroine; returns -1 when the list is
    /// null or empty, and that value is then used for the record and store requests.
    /// </summary>
    private int GetEpisode()
    {
        List<EventStoryParam> listParam;

        listParam = NetTable.GetEventStoryParamHeroineList(DynamicEnvironment.EventStoryHero);
        if (listParam != null)
        {
            if (listParam.Count > 0)
            {
                return listParam[0].episode;
            }
        }
        return -1;
    }

    /// <summary>
    /// A mode is open only when the difficulty below it is fully won: "e" checks the "n" records,
    /// "m" checks the "e" records, and "n" checks nothing. Example: three "n" records with two won
    /// give clearCntPrevMode 2 of 3, so "e" stays closed and the notice shows. An empty record list
    /// counts as open.
    /// </summary>
    private void SetMode()
    {
        List<NetData.EventStoryRecord.RecordList> listRecord;
        int clearCntPrevMode = 0;
        if(stageRecord == null)
        {
            return;
        }
        listRecord = new List<NetData.EventStoryRecord.RecordList>();
        if(currentMode != "n")
        {
            listRecord = stageRecord.GetRecordList(currentEpisode, currentMode.Equals("m") ? "e" : "n");
        }
        selectMode = UIHelper.ConvertScenario(currentMode);
        imgBG[0].sprite = sprBG[(int)selectMode];
        imgBG[1].sprite = sprBG[(int)selectMode];

        if(listRecord.Count > 0)
        {
            for (int i = 0; i < listRecord.Count; i++)
            {
                if (listRecord[i].win.Equals("y"))
                {
                    clearCntPrevMode++;
                }
            }
            isPrevModeClear = listRecord.Count == clearCntPrevMode;
            // "m" uses one text key and "e" the other; the text is set only here, while noticeText
            // is shown whenever the mode is closed.
            txtNotice.text = currentMode.Equals("m") ? NetTable.GetUITxt("eventstory_stage_error") : NetTable.GetUITxt("dancinghall_stageselect_normal");
        }
        else
        {
            isPrevModeClear = true;
        }
        noticeText.SetActive(!isPrevModeClear);
        DestoryAllAvatars();
        InitializeAvatar();
    }

    /// <summary>
    /// Shows the error's system text in a confirm alert whose callback does nothing.
    /// </summary>
    private void ShowErrCode(NetManager.ErrorCode code, bool pReload = false)
    {
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(code.ToString()), 32, "message_btn_confirm", "message_btn_cancel"), (pUserSelect) => { });
    }

#endregion

#region Implement UIBaseState
    /// <summary>
    /// Init starts the record request before SetInteraction opens the tab. SetMode, when run from
    /// the tab before the records arrive, returns early and runs again from SetStage once they do.
    /// </summary>
    public override void OnEnter()
    {
        currentHero = DynamicEnvironment.EventStoryHero;
        currentMode = DynamicEnvironment.EventStoryParam != null ? DynamicEnvironment.EventStoryParam.mode : "n";
        currentEpisode = GetEpisode();
        txtTitle.text = NetTable.GetUITxt("episode_" + currentHero.ToLower());
        gameObject.SetActive(true);
        objOverlap.SetActive(true);
        // The seated avatars' slots and controllers were never made.
        if (avatar == null) { avatar = new GameObject[avatarParents.Length]; controller = new List<AvatarController>(); }
        Init();
        SetInteraction();
        // The tutorial page is shown while phase A11 is not complete, and that phase's progress is
        // then set on every entry.
        if (!GameConfiguration.Instance.IsTutoComplete(TutorialMgr.Phase.A11))
        {
            UISceneController.Instance.Tutorial.Show(DEFINE_PAGE, false);
        }
        GameConfiguration.Instance.SetTutoProgress((int)TutorialMgr.Phase.A11, true);
    }

    /// <summary>
    /// Deactivating the object in OnLeave triggers this, so the timer stops with the screen.
    /// </summary>
    protected override void OnDisable()
    {
        StopCoroutine("RemainTimer");
    }

    public override void OnLeave()
    {
        objOverlap.SetActive(false);
        gameObject.SetActive(false);
        DestoryAllAvatars();
    }

    private void InitializeAvatar()
    {
        DestoryAllAvatars();
        if (string.IsNullOrEmpty(currentHero) || stageRecord == null)
            return;
        
        int cntInst = 0;
        EventStoryParam param;
        EventStoryParam prevParam;
        NPCParam npc;
        NetData.EventStoryRecord.RecordList recordParam;
        bool isClear;
        AvatarController avatarCtrl;
        // npc가져온다.
        // 앉어있는 캐릭터 생성
        for (int i = 0; i < avatarParents.Length; i++)
        {
            // Seat i takes stage i + 1 for the current heroine and mode; a missing stage or NPC
            // hides that podium.
            param = NetTable.GetEventStoryParam(currentHero, currentMode, 1, i + 1);
            npc = null;
            if (param != null)
            {
                npc = NetTable.GetNPCParam(param.npc);
            }
            

            // 모든 인덱스마다 데이터가 없을 경우 cntInst++처리 때문에
            // 인덱스 카운팅할 수가 없다.
            if (param == null || npc == null)
            {
                SetPodium(i, PodiumState.HIDE);
                continue;
            }

            // A podium is CLEAR when its own record is won. Otherwise, with the mode open, it is
            // NORMAL unless the previous stage has a record marked lost, which makes it DISABLED;
            // with the mode closed, every uncleared podium is DISABLED. Example: uncleared stage 3
            // with a stage 2 record of win "n" is DISABLED, and with no stage 2 record it is
            // NORMAL.
            recordParam = stageRecord.GetRecord(param.episode, param.stage, param.mode);
            isClear = recordParam != null && recordParam.win.Equals("y");
            if (isClear)
            {
                SetPodium(i, PodiumState.CLEAR);
            }
            else
            {
                if (isPrevModeClear)
                {
                    prevParam = NetTable.GetEventStoryParam(param.heroine, param.mode, 1, param.stage - 1);
                    if(prevParam == null)
                    {
                        SetPodium(i, PodiumState.NORMAL);
                    }
                    else
                    {
                        recordParam = stageRecord.GetRecord(prevParam.episode, prevParam.stage, prevParam.mode);
                        if (recordParam == null || !recordParam.win.Equals("n"))
                        {
                            SetPodium(i, PodiumState.NORMAL);
                        }
                        else
                        {
                            SetPodium(i, PodiumState.DISABLED);
                        }
                    }
                }
                else
                {
                    SetPodium(i, PodiumState.DISABLED);
                }
            }
            AvatarBase avatarBase = new AvatarBase(npc);
            avatarCtrl = AvatarFactory.CreateAvatar(avatarBase, true);
            // The NPC avatar takes the stage's grade and a level of 0.
            avatarCtrl.avatarBase.grade = param.grade;
            avatarCtrl.avatarBase.lvl = 0;
            
            controller.Add(avatarCtrl);
            // controller[cntInst] is the avatar just added, since the list was emptied at the top
            // and grows once per created avatar; with no hidden slot before it, cntInst equals i.
            UpdateAvatarPos(cntInst, controller[cntInst], isClear);
            cntInst++;
        }
    }

    /// <summary>
    /// HIDE only hides the NPC and the clear marker's parent; the spot objects and podium color
    /// keep whatever values they had before.
    /// </summary>
    private void SetPodium(int pIndex, PodiumState pState)
    {
        switch (pState)
        {
            case PodiumState.NORMAL:
                objNpc[pIndex].SetActive(true);
                objClear[pIndex].transform.parent.gameObject.SetActive(true);
                objClear[pIndex].SetActive(false);
                objNpcSpot[pIndex].SetActive(true);
                objNpcSpotDisabled[pIndex].SetActive(false);
                // colPodium[0] (white) is used for the NORMAL and CLEAR states, and colPodium[1]
                // (gray) for DISABLED.
                imgNpcPodium[pIndex].color = colPodium[0];
                break;
            case PodiumState.CLEAR:
                objNpc[pIndex].SetActive(true);
                objClear[pIndex].transform.parent.gameObject.SetActive(true);
                objClear[pIndex].SetActive(true);
                objNpcSpot[pIndex].SetActive(true);
                objNpcSpotDisabled[pIndex].SetActive(false);
                imgNpcPodium[pIndex].color = colPodium[0];
                break;
            case PodiumState.DISABLED:
                objNpc[pIndex].SetActive(true);
                objClear[pIndex].transform.parent.gameObject.SetActive(true);
                objClear[pIndex].SetActive(false);
                objNpcSpot[pIndex].SetActive(false);
                objNpcSpotDisabled[pIndex].SetActive(true);
                imgNpcPodium[pIndex].color = colPodium[1];
                break;
            case PodiumState.HIDE:
                objNpc[pIndex].SetActive(false);
                objClear[pIndex].transform.parent.gameObject.SetActive(false);
                break;
        }
        
    }

    /// <summary>
    /// Places the avatar under its seat at AVATAR_POS, scales it by 180 and turns it 180 degrees
    /// around Y. An uncleared seat plays a ranking animation numbered by seat index plus one in two
    /// digits (seat 0 gives "animation_ranking_01"), and a cleared seat plays the lose loop. The
    /// avatar is stored in avatar[idx] for DestoryAllAvatars.
    /// </summary>
    private void UpdateAvatarPos(int idx, AvatarController pAvatar, bool pIsClear)
    {
        if (pAvatar == null)
        {
            return;
        }
        pAvatar.transform.SetParent(avatarParents[idx]);
        pAvatar.transform.localPosition = AVATAR_POS;

        pAvatar.transform.localScale = new Vector3(180, 180, 180);
        pAvatar.transform.localRotation = Quaternion.AngleAxis(180, new Vector3(0, 1, 0));

        pAvatar.HidePet();
        pAvatar.ReadyCommonMode(false);
        pAvatar.HideDJBox();
        pAvatar.gameObject.SetActive(false);
        pAvatar.Show();

        if (!pIsClear)
        {
            pAvatar.avatarAnimator.CrossFade(AvatarAnimationType.Basic, string.Format("animation_ranking_{0:00}", idx + 1), 1, WrapMode.Loop);
        } else
        {
            pAvatar.avatarAnimator.CrossFade(AvatarAnimationType.Basic, "animation_lose_03_loop", 1, WrapMode.Loop);
        }
        avatar[idx] = pAvatar.gameObject;
    }

    /// <summary>
    /// Calls ExitCommonMode on each avatar that has a controller, destroys it at once, then empties
    /// controller. It needs the avatar array and list that OnEnter creates, and it runs both from
    /// SetMode and again at the start of InitializeAvatar.
    /// </summary>
    private void DestoryAllAvatars()
    {
        for (int i = 0; i < avatarParents.Length; i++)
        {
            if(avatar[i]!= null && avatar[i].GetComponent<AvatarController>() != null)
            {
                avatar[i].GetComponent<AvatarController>().ExitCommonMode();
            }
            DestroyImmediate(avatar[i]);
        }
        controller.Clear();
    }
#endregion
}
