/*
 * Drives the score battle lobby screen: it shows today's song and challenge counts, lists
 * rankings, reward tables and weekly reward status, and starts a battle. Entering the screen
 * resets state and wires the buttons, and applying the dropdown's stored mode sends the first
 * refresh. Server callbacks flow through ProgressTodayBattleData and ProgressScoreCntData into the
 * Init methods, which fill the texts, icons and showcase avatar. Two name-started coroutines count
 * down to server deadlines and request fresh data when time runs out. Starting a battle creates
 * the player, rival and boss avatars, stores them with the song and mode settings in the shared
 * stage entry form, and changes scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

using GameLib;
using static GameLib.NetData;

public class MainUIScoreBattle : UIBaseState
{
    /// <summary>
    /// Indexed by the boss index returned by the ready request, so that index selects both the
    /// bonus keynote here and the NpcKey boss name.
    /// </summary>
    private readonly string[] BONUSKEY = { "cam", "fear", "extend", "rush" };
    /// <summary>
    /// Indexed by the ranking sub-tab: TOP10 sends "1", FRIEND sends "3" and MY sends "2" as the
    /// ranker type of the top rankers request.
    /// </summary>
    private readonly string[] RANKER_TYPE = { "1", "3", "2" };

    /// <summary>
    /// Cast from the ready response's hero index, and the enum name is used as the NPC table key
    /// for the boss avatar; index 0 gives npc424.
    /// </summary>
    public enum NpcKey
    {
        npc424,
        npc425,
        npc426,
        npc427,
    }

    /// <summary>
    /// HARD always costs this many challenges; the NORMAL and EASY values are grade thresholds used
    /// by GetScoreBattle_PayCount, not costs.
    /// </summary>
    private readonly int HARD_PAY = 3;
    private readonly int NORMAL_PAY_1 = 60;
    private readonly int NORMAL_PAY_2 = 140;
    private readonly int EASY_PAY_1 = 20;
    private readonly int EASY_PAY_2 = 60;

    // 그리드 유지
    public Main mainScript;

    public GameObject objOverlab;
    public GameObject objStandByPrevent;
    public Text txtStandByRemainTime;

    public DropdownControllable customDropdown;
    public Sprite[] dropdownColor;

    //아바타
    public GameObject avatarContainer;
    /// <summary>
    /// Showcase avatar of today's top ranker, or of a fallback NPC when nobody has ranked; it is
    /// rebuilt each time today's data arrives.
    /// </summary>
    private AvatarController avatarTop1;
    /// <summary>
    /// Kept after the showcase is built so OnReadyScoreBattle can create a second copy of the same
    /// look as the rival.
    /// </summary>
    private AvatarBase avatarBaseTop1;

    // 곡 정보
    public Text txtMusicGrade;
    public Text txtMusicName;
    public Text txtMusicTime;
    public Text txtMusicBpm;
    public Text txtRemainTime;
    public Text txtNeedCnt;

    public Sprite[] sprDancerOnAndOff;
    public Sprite[] sprCntOnAndOff;
    public Sprite[] sprAddChallengeOnAndOff;
    public Sprite[] sprAvatarBg;
    public RectTransform[] rectTNeedCnt;
    public Image[] imgChallengeCnt;
    public Button btnAddChallenge;

    public Button btnChallenge;
    public Button btnQuality;

    public Button btnHelp;

    public Image imgAvatarBg;
    public Image imgDancerOn;
    public Image imgDancerGrade;

    #region Tap
    // 탭 조정
    public Button[] btnPageTab;
    public Button[] btnRankingTab;
    public Button[] btnRewdInfoTab;
    public Image[] imgPageTab;
    public Text[] txtPageTab;
    public GameObject[] objPage;

    public GameObject[] rankingHighlight;
    public GameObject[] rewardInfoHighlight;
    public GameObject objGriditemNotFind;
    public GameObject objRewardItemsNotFind;
    public GameObject objNewReward;

    public Sprite[] sprTabActAndInact;
    #endregion

    #region Ranking
    public ExtendScrollScoreBattle rankingGrid;
    public ExtendScrollScoreBatRewardInfo rewardInfoGrid;
    #endregion

    #region Reward
    public GameObject objRewardGroup;
    public Button btnMarkInfo;

    public Text txtModeRewardDesc;
    public Text txtRewardStatusCount;

    public ItemScoreBattleReward[] itemScoreReward;
    #endregion

    // popup base
    public delegate void OnRecvRewardCallBack(int pNum, List<SelectSbox> pSboxList);
    public delegate void OnAvatarAndCamControl(bool pAtFront);
    public delegate void OnDetailCallback(long pUserSeq);
    public delegate void OnRefreshCalcData();
    public delegate void OnRefreshChargeCntData();

    public enum PageTab
    {
        RANKING,
        REWARD_INFO,
        REWARD_STATUS
    }

    /// <summary>
    /// Current page tab; it and the two sub-tab fields below skip repeated selection unless the
    /// caller forces a rebuild.
    /// </summary>
    private PageTab nowPageTab;

    public enum Ranking_PageTab
    {
        TOP10,
        FRIEND,
        MY
    }

    private Ranking_PageTab nowRankTab;

    public enum RewardInfo_PageTab
    {
        MON,
        TUE,
        WED,
        THUR,
        FRI,
        WEEKEND
    }

    private RewardInfo_PageTab nowRewdInfoTab;
    /// <summary>
    /// Reward info tab matching the server's weekday, with Saturday and Sunday both mapped to
    /// WEEKEND; only this tab shows the live reward data.
    /// </summary>
    private RewardInfo_PageTab today;

    /// <summary>
    /// Page number last returned by the ranking server; 0 stops OnRequest from paging any further.
    /// </summary>
    private int nowPage;
    /// <summary>
    /// When false, the ranking grid opens at the end of the new page, which is used when scrolling
    /// back to a previous page.
    /// </summary>
    private bool bShowFirstItem;
    /// <summary>
    /// Set when a ranking page came back empty, so OnRequest stops asking for later pages.
    /// </summary>
    private bool bLastPage;

    /// <summary>
    /// Server key of the selected mode; while it is empty, InitTodayBattleData leaves
    /// scoreBattleParam null and the reward info falls back to the table.
    /// </summary>
    private string modeStr;

    private TodayScoreBattle scoreBattleData;
    private ScoreBattleParam scoreBattleParam;

    /// <summary>
    /// Deadline read by UpdateChargeChallengeCnt; set from the count response's remaining seconds.
    /// </summary>
    private DateTime endChargeTime;
    /// <summary>
    /// Deadline read by UpdateAbleTodayBattle while the standby overlay is shown.
    /// </summary>
    private DateTime endCalcTime;

    /// <summary>
    /// True when today's data has grade_yn equal to "y"; it is sent with the ready request and
    /// copied to the stage form.
    /// </summary>
    private bool bGradeOn;

    private ScoreBattleRewardStatus scoreRewardList;
    /// <summary>
    /// Guard against double taps on challenge and reward buttons; StartIgnoreTimer clears it after
    /// five seconds unless a response clears it first.
    /// </summary>
    private bool ignoreTouch = false;

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (avatarTop1)
        {
            // Leaves the avatar's common display mode before the screen object goes away.
            avatarTop1.ExitCommonMode();
        }
    }

    protected override void OnDisable()
    {
        // Clears the guard so a disabled screen does not come back with its buttons still locked.
        ignoreTouch = false;
        StopCoroutine("StartIgnoreTimer");
    }

    /// <summary>
    /// Clears data and mode, blanks the song and count displays, and creates a fresh stage entry
    /// form, then wires the UI; SetInteraction comes last because it applies the dropdown mode,
    /// which sends the first data request.
    /// </summary>
    public override void OnEnter()
    {
        gameObject.SetActive(true);
        objOverlab.SetActive(true);
        objStandByPrevent.SetActive(false);
        scoreBattleData = null;
        scoreBattleParam = null;
        modeStr = string.Empty;

        InitTodayBattleData(null);
        InitScoreCntData(null);

        BaseStageForm<ScoreBattleStageForm>.EnterTo = new ScoreBattleStageForm();

        SetInteraction();
    }

    /// <summary>
    /// Switches the main tab and rebuilds its content. With bEnforce the same tab is rebuilt, as
    /// RefreshAllData does after new data arrives.
    /// </summary>
    private void UpdatePageTab(PageTab pChangeTab, bool bEnforce = false)
    {
        if (nowPageTab == pChangeTab)
        {
            if (!bEnforce)
            {
                return;
            }
        }

        nowPageTab = pChangeTab;

        int pressIdx = (int)nowPageTab;
        int len = imgPageTab.Length;

        // UI Interaction
        for (int i = 0; i < len; ++i)
        {
            bool isOn = pressIdx == i;

            imgPageTab[i].color = isOn ? Color.white : Color.gray;
            txtPageTab[i].color = isOn ? Color.white : Color.gray;

            // Inactive tabs move to the front of the sibling order, so the active tab is drawn
            // last and sits on top.
            if (!isOn)
            {
                imgPageTab[i].transform.SetAsFirstSibling();
            }

            objPage[i].SetActive(isOn);
        }

        switch (nowPageTab)
        {
            case PageTab.RANKING:
                // The grid parent is hidden here and shown again only once the ranking response
                // says there is something to list.
                rankingGrid.transform.parent.gameObject.SetActive(false);
                UpdateRankTab(Ranking_PageTab.TOP10, true);
                break;

            case PageTab.REWARD_INFO:
                rewardInfoGrid.transform.parent.gameObject.SetActive(false);
                // The reward info page always reopens on today's tab, not the one last viewed.
                UpdateRewardInfoTab(today, true);
                break;

            case PageTab.REWARD_STATUS:
                objRewardGroup.SetActive(false);
                UpdateRewardStatusPage();
                break;
        }

        bShowFirstItem = true;
        bLastPage = false;
    }

    private void RefreshAllData()
    {
        // Passes this screen to the query and rebuilds the ranking tab when it finishes, so every
        // mode change ends on a forced TOP10 reload.
        GameLib.NetManager.ReqInQueryTodayScoreBattle(modeStr, this, () =>
        {
            UpdatePageTab(PageTab.RANKING, true);
        });
    }

    private void SetInteraction()
    {
        int len = btnPageTab.Length;

        for (int i = 0; i < len; ++i)
        {
            // Copies the loop index so each listener keeps its own tab number instead of sharing
            // the loop variable.
            int idx = i;

            // Each wiring step clears old listeners first, so calling SetInteraction on every
            // enter does not stack handlers.
            btnPageTab[idx].onClick.RemoveAllListeners();
            btnPageTab[idx].onClick.AddListener(() => UpdatePageTab((PageTab)idx));
        }

        len = btnRankingTab.Length;

        for (int i = 0; i < len; ++i)
        {
            int idx = i;

            btnRankingTab[idx].onClick.RemoveAllListeners();
            btnRankingTab[idx].onClick.AddListener(() => UpdateRankTab((Ranking_PageTab)idx));
        }

        len = btnRewdInfoTab.Length;

        for (int i = 0; i < len; ++i)
        {
            int idx = i;

            btnRewdInfoTab[idx].onClick.RemoveAllListeners();
            btnRewdInfoTab[idx].onClick.AddListener(() => UpdateRewardInfoTab((RewardInfo_PageTab)idx));
        }

        btnChallenge.onClick.RemoveAllListeners();
        btnChallenge.onClick.AddListener(() => OnReadyScoreBattle());

        btnAddChallenge.onClick.RemoveAllListeners();
        btnAddChallenge.onClick.AddListener(() =>
        {
            // Shows the network loader before querying the charge price; the buy popup gets the
            // count and battle refresh methods to call back later.
            UISceneController.Instance.TCPLoader(true);

            NetManager.ReqInqueryScoreBattleChargeCnt((err, scoreChargeData) =>
            {
                UISceneController.Instance.TCPLoader(false);

                if (err != NetManager.ErrorCode.SUCCESS)
                {
                    ShowErrCode(err);
                    return;
                }

                if (scoreChargeData == null)
                {
                    return;
                }

                PopBuyChallengeCount popup = PopupManager.Instance.OpenPopup<PopBuyChallengeCount>();
                popup.InitData(scoreChargeData, RequestScoreCntData, RequestTodayBattleData);
            });
        });

        btnMarkInfo.onClick.RemoveAllListeners();
        btnMarkInfo.onClick.AddListener(() =>
        {
            PopScoreMarkInfo popup = PopupManager.Instance.OpenPopup<PopScoreMarkInfo>();
            // The mark info popup reports when it comes to the front or leaves so the 3D camera
            // and showcase avatar can be moved out of the way.
            popup.InitCallback(UpdateAvatarAndCamControl);
        });

        btnHelp.onClick.RemoveAllListeners();
        btnHelp.onClick.AddListener(() =>
        {
            PopMainGuide popup = PopupManager.Instance.OpenPopup<PopMainGuide>();
            popup.ChangeGuideType(TheGuide.GUIDETYPE.SCOREBATTLE);
        });
        
        customDropdown.ClearOptions();

        List<DropdownControllable.OptionData> data = new List<DropdownControllable.OptionData>();

        // Adds one option per rank mode, from value 0 up to EASY, each coloured by the sprite at
        // the same index in dropdownColor.
        for (int i = 0; i <= (int)GameLib.UIHelper.ScoreBattleRankMode.EASY; ++i)
        {
            data.Add(new DropdownControllable.OptionData(new List<string>() { ((GameLib.UIHelper.ScoreBattleRankMode)i).ToString() }, dropdownColor[i]));
        }

        customDropdown.AddOptions(data);

        // Listeners are cleared before the stored mode is assigned and attached again only after
        // the direct UpdateDropdown call, which applies that mode and sends the data request.
        customDropdown.onValueChanged.RemoveAllListeners();
        customDropdown.value = (int)DynamicEnvironment.ToScoreBTMode;
        UpdateDropdown(customDropdown.value);
        customDropdown.onValueChanged.AddListener((int pValue) => UpdateDropdown(pValue));

        rankingGrid.SetDetailListener(new OnDetailCallback(RequestDetailInfo));

        btnQuality.onClick.RemoveAllListeners();
        btnQuality.onClick.AddListener(() => 
        {
            PopPvpSetEffectQuality pop = PopupManager.Instance.OpenPopup<PopPvpSetEffectQuality>();
            pop.InitQualityMode(UIHelper.QualityMode.SCORE_BATTLE);
        });
    }

    /// <summary>
    /// Shows the new reward badge when the server's new-item counter for the selected mode is above
    /// zero; with no counter data the badge is hidden.
    /// </summary>
    public void ProgressBadge()
    {
        bool check = false;

        if (NetManager.checkNew == null)
        {
            objNewReward.SetActive(check);
            return;
        }

        switch (DynamicEnvironment.ToScoreBTMode)
        {
            case GameLib.UIHelper.ScoreBattleRankMode.HARD:
                check = NetManager.checkNew.score_battle_h > 0;
                break;

            case GameLib.UIHelper.ScoreBattleRankMode.NORMAL:
                check = NetManager.checkNew.score_battle_n > 0;
                break;

            case GameLib.UIHelper.ScoreBattleRankMode.EASY:
                check = NetManager.checkNew.score_battle_e > 0;
                break;
        }

        objNewReward.SetActive(check);
    }

    /// <summary>
    /// 오늘의 전투 데이터
    /// </summary>
    public void ProgressTodayBattleData(NetManager.ErrorCode errorCode, ScoreBattleAble battleAble, TodayScoreBattle todayBattle)
    {
        // 여러 곳에서 호출 할 수 있으므로
        UISceneController.Instance.TCPLoader(false);

        // On success, today's tab is also recomputed from server time; on error the data is still
        // applied, which may be null, before the error alert.
        if (errorCode == NetManager.ErrorCode.SUCCESS)
        {
            InitTodayBattleData(todayBattle);

            DateTime date = NetManager.ServerTime;

            // DayOfWeek runs from Sunday = 0, so subtracting one maps Monday to MON; for example
            // Wednesday (3) gives 2, which is WED.
            today = date.DayOfWeek == DayOfWeek.Sunday || date.DayOfWeek == DayOfWeek.Saturday ? RewardInfo_PageTab.WEEKEND : (RewardInfo_PageTab)(date.DayOfWeek - 1);
            nowRewdInfoTab = today;

            if (battleAble == null)
            {
                return;
            }

            // Flag 0 with non-negative remaining seconds means the battle is not yet open: the
            // standby overlay covers the screen and a countdown runs to the opening time.
            if (battleAble.flag == 0 && battleAble.remain_sec >= 0)
            {
                endCalcTime = NetManager.ServerTime.AddSeconds(battleAble.remain_sec);

                StartCoroutine("UpdateAbleTodayBattle");
            }

            objStandByPrevent.SetActive(battleAble.flag == 0 && battleAble.remain_sec >= 0);

            return;
        }

        InitTodayBattleData(todayBattle);

        ShowErrCode(errorCode);
    }

    /// <summary>
    /// 스코어 카운트 및 리스트 요청
    /// </summary>
    public void ProgressScoreCntData(NetManager.ErrorCode errorCode, ScoreBattleCount pScoreChallenge)
    {
        // Both branches apply the received count data; the error branch adds an alert afterwards.
        if (errorCode != NetManager.ErrorCode.SUCCESS)
        {
            InitScoreCntData(pScoreChallenge);
            ShowErrCode(errorCode);
            return;
        }

        InitScoreCntData(pScoreChallenge);
    }

    /// <summary>
    ///스코어 오브젝트 데이터
    /// </summary>
    private void InitTodayBattleData(TodayScoreBattle pTodayBattleData)
    {
        scoreBattleData = pTodayBattleData;

        bool dataCheck = scoreBattleData != null;
        MusicParam music = dataCheck ? NetTable.GetMusicParam(scoreBattleData.played) : null;
        bool musicCheck = music != null;

        scoreBattleParam = dataCheck && !string.IsNullOrEmpty(modeStr) ? NetTable.GetScoreBattleParam(scoreBattleData.played) : null;
        bool scoreParamCheck = scoreBattleParam != null;

        txtMusicGrade.text = scoreParamCheck ? NetTable.GetUITxt(string.Format("dancinghall_stageinfo_mode_{0}", scoreBattleParam.difficulty)) : string.Empty;
        txtMusicName.text = musicCheck ? string.Format(NetTable.GetUITxt("common_music_info"), music.songname, music.artist) : string.Empty;

        if (musicCheck)
        {
            // Song time is in seconds; for example 215 gives 3 minutes 35 seconds, shown as
            // "03:35".
            int min = music.time / 60;
            int sec = music.time % 60;

            txtMusicTime.text = string.Format("{0:D2}:{1:D2}", min, sec);
        }
        else
        {
            txtMusicTime.text = string.Empty;
        }

        txtMusicBpm.text = musicCheck ? string.Format("{0}", Mathf.RoundToInt(music.bpm)) : string.Empty;

        bGradeOn = dataCheck ? scoreBattleData.grade_yn.Equals("y") : false;

        imgDancerOn.sprite = sprDancerOnAndOff[bGradeOn ? 0 : 1];
        imgDancerGrade.sprite = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.dancergrade, NetManager.user.grade.ToString()));

        // Needed challenges depend on mode and user grade; -1 for an unknown mode shows "X-" and
        // leaves every cost icon still.
        int needCnt = GetScoreBattle_PayCount(DynamicEnvironment.ToScoreBTMode);

        txtNeedCnt.text = needCnt != -1 ? string.Format("X{0}", needCnt) : "X-";

        // Every cost icon first stops pulsing and goes transparent, then the first needCnt icons
        // pulse again; with needCnt 2 only the first two pulse.
        for (int i = 0; i < rectTNeedCnt.Length; ++i)
        {
            StopAni(rectTNeedCnt[i]);
            
            if (i < needCnt)
            {
                AniPlay(rectTNeedCnt[i]);
            }
        }

        // The old avatar is removed before a new one is built, so only one showcase avatar exists
        // at a time.
        RemoveAvatar();

        if (scoreBattleData != null && scoreBattleData.ranker != null)
        {
            StartCoroutine("SetAvatarObject");
        }
    }

    /// <summary>
    /// For NORMAL, grade 59 costs 1, grades 60 to 139 cost 2 and grade 140 or more costs 3; EASY
    /// uses 20 and 60 as the same two thresholds.
    /// </summary>
    private int GetScoreBattle_PayCount(UIHelper.ScoreBattleRankMode pMode)
    {
        switch (pMode)
        {
            case UIHelper.ScoreBattleRankMode.HARD:
                return HARD_PAY;

            case UIHelper.ScoreBattleRankMode.NORMAL:
                if (NetManager.user.grade < NORMAL_PAY_1)
                {
                    return 1;
                }
                if (NetManager.user.grade < NORMAL_PAY_2)
                {
                    return 2;
                }

                return 3;

            case UIHelper.ScoreBattleRankMode.EASY:
                if (NetManager.user.grade < EASY_PAY_1)
                {
                    return 1;
                }
                if (NetManager.user.grade < EASY_PAY_2)
                {
                    return 2;
                }

                return 3;
        }

        return -1;
    }

    private void AniPlay(RectTransform pAlphaTarget)
    {
        // Tweens the icon's colour to opaque white over one second and back again in a loop, which
        // gives the pulse.
        LeanTween.color(pAlphaTarget, new Color(1f, 1f, 1f, 1f), 1).setLoopPingPong();
    }

    private void StopAni(RectTransform pAlphaTarget)
    {
        if (pAlphaTarget == null)
        {
            return;
        }

        // Only icons that are tweening are reset, so an icon never started keeps its current
        // colour.
        if (!LeanTween.isTweening(pAlphaTarget.gameObject))
        {
            return;
        }

        LeanTween.cancel(pAlphaTarget.gameObject);
        pAlphaTarget.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
    }

    private IEnumerator SetAvatarObject()
    {
        avatarBaseTop1 = scoreBattleData.ranker.Count != 0 ? new AvatarBase(scoreBattleData.ranker[0]) : new AvatarBase(NetTable.GetNPCParam("npc340"));

        if (avatarBaseTop1 == null)
        {
            yield break;
        }

        avatarTop1 = AvatarFactory.CreateAvatar(avatarBaseTop1);
        avatarTop1.transform.SetParent(avatarContainer.transform);
        avatarTop1.transform.localPosition = new Vector3(-260f, -280, 1f);
        avatarTop1.transform.localScale = new Vector3(220f, 220f, 220f);

        // Turns the model half a turn around the vertical axis so it faces the other way in the
        // container.
        avatarTop1.transform.localRotation = Quaternion.AngleAxis(180, new Vector3(0, 1, 0));

        avatarTop1.Hide();
        // The flag tells the avatar whether it is the NPC fallback, true when the ranker list is
        // empty.
        avatarTop1.ReadyCommonMode(scoreBattleData.ranker.Count == 0);

        if (avatarTop1 == null)
        {
            yield break;
        }

        // The avatar waits hidden for 0.3 seconds before it is shown and plays its jump down.
        yield return new WaitForSeconds(0.3f);
        avatarTop1.Show();
        avatarTop1.JumpDown(true);
    }

    /// <summary>
    /// 배틀 실행 요청
    /// </summary>
    private void RequestTodayBattleData()
    {
        // Stops any standby countdown first so it cannot fire a second request while this one is
        // in flight.
        StopCoroutine("UpdateAbleTodayBattle");
        UISceneController.Instance.TCPLoader(true);

        NetManager.ScoreBattleEnterRequest(modeStr, (err, pAbleTodayBattle, pTodayScoreBattle) =>
        {
            UISceneController.Instance.TCPLoader(false);

            ProgressTodayBattleData(err, pAbleTodayBattle, pTodayScoreBattle);
        });
    }

    /// <summary>
    /// Started by name so StopCoroutine with the same name can end it. Every half second it
    /// refreshes the standby text; once the deadline passes it requests today's data again and
    /// exits.
    /// </summary>
    private IEnumerator UpdateAbleTodayBattle()
    {
        TimeSpan endTime = (endCalcTime - NetManager.ServerTime);

        while (true)
        {
            // The first pass checks the remaining time computed before the loop, so an already
            // passed deadline requests at once.
            if (endTime.TotalSeconds <= 0)
            {
                RequestTodayBattleData();

                yield break;
            }

            endTime = endCalcTime - NetManager.ServerTime;

            txtStandByRemainTime.text = string.Format(NetTable.GetUITxt("scorebattle_birth"), endTime.Minutes, endTime.Seconds);

            yield return new WaitForSeconds(0.5f);
        }
    }

    public void RequestScoreCntData()
    {
        // Stops the charge countdown before asking for counts again, so a response cannot find an
        // older timer still running.
        StopCoroutine("UpdateChargeChallengeCnt");
        NetManager.ReqInQueryScoreBattleCnt(ProgressScoreCntData);
    }

    /// <summary>
    /// 시작 가능한 횟수
    /// </summary>
    private void InitScoreCntData(ScoreBattleCount pScoreCntData)
    {
        bool dataCheck = pScoreCntData != null;
        bool chargeAble = false;
        int cnt = 0;

        if (dataCheck)
        {
            endChargeTime = NetManager.ServerTime.AddSeconds(pScoreCntData.remain_sec);
            // Clamped to the number of count icons; for example 5 remaining with 3 icons counts as
            // 3.
            cnt = Mathf.Min(imgChallengeCnt.Length, pScoreCntData.remain_cnt);

            // Extra challenges can be bought only below 3; the same flag controls the charge
            // countdown.
            chargeAble = cnt < 3;
        }

        btnAddChallenge.enabled = chargeAble;
        btnAddChallenge.GetComponent<Image>().sprite = sprAddChallengeOnAndOff[chargeAble ? 0 : 1];

        for (int i = 0; i < imgChallengeCnt.Length; ++i)
        {
            // Icon i is lit when i + 1 is within the count; with cnt 2 the first two icons are on
            // and the third is off.
            imgChallengeCnt[i].sprite = sprCntOnAndOff[i + 1 > cnt ? 1 : 0];
        }

        // remain time
        if (chargeAble && pScoreCntData.remain_sec >= 0)
        {
            StartCoroutine("UpdateChargeChallengeCnt");
        }
        else
        {
            txtRemainTime.text = string.Format("-- : -- : --", new object[0]);
        }
    }

    /// <summary>
    /// Counts down to the next free challenge every half second and asks for counts again when time
    /// runs out; started by name so RequestScoreCntData and OnLeave can stop it.
    /// </summary>
    private IEnumerator UpdateChargeChallengeCnt()
    {
        TimeSpan endTime = (endChargeTime - NetManager.ServerTime);

        while (true)
        {
            if (endTime.TotalSeconds <= 0)
            {
                RequestScoreCntData();

                yield break;
            }

            endTime = endChargeTime - NetManager.ServerTime;

            // TimeSpan.Hours excludes whole days; 1 hour 5 minutes 9 seconds shows "01:05:09".
            txtRemainTime.text = string.Format("{0:d2}:{1:d2}:{2:d2}", endTime.Hours, endTime.Minutes, endTime.Seconds);

            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Stores the mode globally, picks the matching avatar background or none when the index is
    /// past the array, sets the server mode key and reloads everything for that mode.
    /// </summary>
    private void UpdateDropdown(int pValue)
    {
        DynamicEnvironment.ToScoreBTMode = (UIHelper.ScoreBattleRankMode)pValue;
        imgAvatarBg.sprite = sprAvatarBg.Length - 1 >= pValue ? sprAvatarBg[pValue] : null;
        modeStr = UIHelper.GetScoreRankModeToString(DynamicEnvironment.ToScoreBTMode);

        RefreshAllData();
    }

    private void UpdateRankTab(Ranking_PageTab pChangeTab, bool bEnforce = false)
    {
        if (nowRankTab == pChangeTab)
        {
            if (!bEnforce)
            {
                return;
            }
        }

        nowRankTab = pChangeTab;

        int len = btnRankingTab.Length;

        for (int i = 0; i < len; ++i)
        {
            bool check = (int)nowRankTab == i;

            btnRankingTab[i].GetComponent<Image>().sprite = sprTabActAndInact[check ? 0 : 1];
            rankingHighlight[i].SetActive(check);
        }

        // The MY tab asks for page 0 and the other tabs for page 1.
        UpdateGridData(nowRankTab == Ranking_PageTab.MY ? 0 : 1);

        bShowFirstItem = true;
        bLastPage = false;
    }

    private void UpdateGridData(int reqPage)
    {
        objGriditemNotFind.SetActive(false);
        UISceneController.Instance.TCPLoader(true);

        // The ranker type is chosen by the current sub-tab through RANKER_TYPE.
        NetManager.ReqScoreBattleTopRankers(modeStr, reqPage, RANKER_TYPE[(int)nowRankTab], (errCode, pLankerList) =>
        {
            if (errCode != NetManager.ErrorCode.SUCCESS)
            {
                UISceneController.Instance.TCPLoader(false);
                ShowErrCode(errCode);
                return;
            }

            UISceneController.Instance.TCPLoader(false);

            if (pLankerList == null || pLankerList.list == null)
            {
                // With no list, a later page keeps the grid visible only if it already has items;
                // a first page hides it.
                rankingGrid.transform.parent.gameObject.SetActive(reqPage > 1 ? rankingGrid.gridItemList.Count > 0 : false);
                return;
            }

            bLastPage = pLankerList.list.Count == 0;

            // An empty first page shows the empty notice; later empty pages only mark the end.
            bool bNotFindInItem = (reqPage <= 1 && bLastPage);

            // For the MY tab the notice shows unless the returned list contains the current user's
            // own entry.
            if (reqPage == 0)
            {
                bNotFindInItem = true;

                for (int i = 0; i < pLankerList.list.Count; ++i)
                {
                    if (pLankerList.list[i].user_seq != NetManager.user.user_seq)
                    {
                        continue;
                    }

                    bNotFindInItem = false;
                    break;
                }
            }

            objGriditemNotFind.SetActive(bNotFindInItem);

            rankingGrid.transform.parent.gameObject.SetActive(!bNotFindInItem);

            if (bLastPage || bNotFindInItem)
            {
                return;
            }

            nowPage = pLankerList.page;

            rankingGrid.SetCondition(pLankerList.list);
            // Opens at the top when moving forward, or at the last item when going back so the
            // scroll continues where the user was.
            rankingGrid.Init(!bShowFirstItem ? pLankerList.list.Count : 0, false, OnRequest);
        });
    }

    /// <summary>
    /// Called by the grid at its scroll edges. Going back needs a page above 1; going forward stops
    /// once an empty page was seen.
    /// </summary>
    private void OnRequest(bool bNextPage)
    {
        if (nowPage == 0)
        {
            return;
        }

        if (!bNextPage && nowPage > 1)
        {
            bShowFirstItem = false;
            StartCoroutine(WaitForRequest(nowPage - 1));
            return;
        }

        if (!bNextPage || bLastPage)
        {
            return;
        }

        bShowFirstItem = true;
        StartCoroutine(WaitForRequest(nowPage + 1));
    }

    /// <summary>
    /// Shows the compute loader for half a second before loading the next ranking page.
    /// </summary>
    private IEnumerator WaitForRequest(int page)
    {
        UISceneController.Instance.CompueteLoader(true);

        yield return new WaitForSeconds(0.5f);

        UISceneController.Instance.CompueteLoader(false);

        UpdateGridData(page);
    }

    private void UpdateRewardInfoTab(RewardInfo_PageTab pChangeTab, bool bEnforce = false)
    {
        if (nowRewdInfoTab == pChangeTab)
        {
            if (!bEnforce)
            {
                return;
            }
        }

        nowRewdInfoTab = pChangeTab;

        // Loads the grid before the tab buttons are restyled; bShowFirstItem and bLastPage are
        // reset afterwards.
        UpdateRewardInfoGridData();

        int len = btnRewdInfoTab.Length;

        for (int i = 0; i < len; ++i)
        {
            bool check = (int)nowRewdInfoTab == i;

            btnRewdInfoTab[i].GetComponent<Image>().sprite = sprTabActAndInact[check ? 0 : 1];
            rewardInfoHighlight[i].SetActive(check);
        }

        bShowFirstItem = true;
        bLastPage = false;
    }

    /// <summary>
    /// Shows today's live reward parameters when viewing today's tab with data present; otherwise
    /// reads the table entry for the viewed day and current mode.
    /// </summary>
    private void UpdateRewardInfoGridData()
    {
        ScoreBattleParam scoreParam = null;

        bool bEmpty = scoreBattleData == null || string.IsNullOrEmpty(scoreBattleData.played) || string.IsNullOrEmpty(modeStr) || !nowRewdInfoTab.Equals(today);

        if (!bEmpty)
        {
            scoreParam = NetTable.GetScoreBattleParam(scoreBattleData.played);
        }

        if (scoreParam == null)
        {
            bEmpty = true;

            // Each day tab steps 3 entries and each mode steps 21; for example tab WED (2) with
            // mode value 1 gives 2 * 3 + 21 = 27.
            int idx = (int)nowRewdInfoTab * 3  + ((int)DynamicEnvironment.ToScoreBTMode * 21);

            // The table index is used only when the table holds exactly 63 entries; otherwise
            // nothing is shown.
            if (idx < NetTable.ScoreBattleListCount() && NetTable.ScoreBattleListCount() == 63)
            {
                scoreParam = NetTable.GetScoreBattleParamIndex(idx);
            }
        }

        rewardInfoGrid.transform.parent.gameObject.SetActive(scoreParam == null ? false : true);

        txtModeRewardDesc.text = NetTable.GetUITxt(string.Format("score_{0}_exp", DynamicEnvironment.ToScoreBTMode.ToString().ToLower()));

        if (scoreParam == null)
        {
            return;
        }

        // The second argument says whether the parameters came from today's played entry rather
        // than the table.
        rewardInfoGrid.SetCondition(scoreParam, !bEmpty);

        // The grid is initialised once; later calls scroll it back to the top and refresh the
        // existing items.
        if (!rewardInfoGrid.isCompleteGridLoad)
        {
            rewardInfoGrid.Init();
        }
        else
        {
            rewardInfoGrid.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            rewardInfoGrid.UpdateItems();
        }
    }

    private void UpdateRewardStatusPage()
    {
        txtRewardStatusCount.gameObject.SetActive(false);
        objRewardItemsNotFind.gameObject.SetActive(false);

        UISceneController.Instance.TCPLoader(true);

        NetManager.ReqScoreBattleRewardStatus(modeStr, (errCode, pRewardStatusList) =>
        {
            UISceneController.Instance.TCPLoader(false);

            txtRewardStatusCount.gameObject.SetActive(true);

            if (errCode != NetManager.ErrorCode.SUCCESS)
            {
                txtRewardStatusCount.text = string.Format(NetTable.GetUITxt("scorebattle_week"), "-");
                ShowErrCode(errCode);
                return;
            }

            // An empty status list shows the mode with a dash and the not found notice instead of
            // reward slots.
            if (pRewardStatusList == null || pRewardStatusList.reward_status == null || pRewardStatusList.reward_status.Count <= 0)
            {
                txtRewardStatusCount.text = string.Format(NetTable.GetUITxt("score_week_reward"), DynamicEnvironment.ToScoreBTMode.ToString(), "-");
                txtRewardStatusCount.gameObject.SetActive(true);
                objRewardItemsNotFind.gameObject.SetActive(true);

                return;
            }

            objRewardGroup.SetActive(true);
            scoreRewardList = pRewardStatusList;
            txtRewardStatusCount.text = string.Format(NetTable.GetUITxt("score_week_reward"), DynamicEnvironment.ToScoreBTMode.ToString(), scoreRewardList.curr_num);

            // Each reward slot reads the status at the same index, so the list must have at least
            // as many entries as there are slots.
            for (int i = 0; i < itemScoreReward.Length; ++i)
            {
                ScoreBattleRewardStatus.ScoreBattleReward item = scoreRewardList.reward_status[i];
                itemScoreReward[i].SetStatus(item, RewardHelper.GetStatus(item.success), RewardHelper.GetStatus(item.complete), OnGetReward);
            }
        });
    }

    /// <summary>
    /// Started by name so OnDisable can stop it; after five seconds it unlocks the buttons even if
    /// no response came.
    /// </summary>
    private IEnumerator StartIgnoreTimer()
    {
        ignoreTouch = true;
        yield return new WaitForSeconds(5.0f);
        ignoreTouch = false;
    }

    /// <summary>
    /// Claims the reward with the given number; the guard blocks repeat taps until the response or
    /// the five second timer clears it.
    /// </summary>
    private void OnGetReward(int pCnt, List<SelectSbox> pSboxList)
    {
        if (ignoreTouch == true)
        {
            return;
        }

        StartCoroutine("StartIgnoreTimer");

        NetManager.ReqScoreBattleGetReward(modeStr, pCnt, pSboxList, (pErrorCode, pObtainList) =>
        {
            UISceneController.Instance.TCPLoader(false);
            ignoreTouch = false;

            if (pErrorCode != NetManager.ErrorCode.SUCCESS)
            {
                AlertBox.AlertParam infoParam = new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(pErrorCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);
                UISceneController.Instance.AlertBox(infoParam);
                return;
            }

            PopGetItem pop = PopupManager.Instance.OpenPopup<PopGetItem>();
            pop.Set3DItem(pObtainList);

            // After a claim the profile refresh event goes out and only the claimed slot is
            // updated locally, without reloading the status list.
            CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);

            UpdateStatusData(pCnt);
        });
    }

    /// <summary>
    /// Finds the entry whose reward_no matches, marks it complete and refreshes the slot at
    /// reward_no - 1, so number 1 updates the first slot.
    /// </summary>
    private void UpdateStatusData(int pCnt)
    {
        ScoreBattleRewardStatus.ScoreBattleReward item = null;

        for (int i = 0; i < scoreRewardList.reward_status.Count; ++i)
        {
            if (scoreRewardList.reward_status[i].reward_no != pCnt)
            {
                continue;
            }

            item = scoreRewardList.reward_status[i];
            break;
        }

        if (item == null)
        {
            return;
        }

        if (pCnt - 1 < 0)
        {
            return;
        }

        item.complete = "y";

        itemScoreReward[pCnt - 1].UpdateStatus(RewardHelper.GetStatus(item.success), RewardHelper.GetStatus(item.complete));

        int newCnt = -1;

        // The badge stays on when any entry is cleared but not yet collected, that is success
        // CLEAR and complete ING.
        for (int i = 0; i < scoreRewardList.reward_status.Count; ++i)
        {
            if (RewardHelper.GetStatus(scoreRewardList.reward_status[i].success) != RewardHelper.RewardStatus.CLEAR)
            {
                continue;
            }

            if (RewardHelper.GetStatus(scoreRewardList.reward_status[i].complete) != RewardHelper.RewardStatus.ING)
            {
                continue;
            }

            newCnt = i;
            break;
        }

        objNewReward.SetActive(newCnt > -1);
    }

    /// <summary>
    /// Checks data, builds the player and rival avatars, asks the server to ready a play, then
    /// builds the boss and changes scene. Each failure path clears ignoreTouch and destroys the
    /// avatars made so far.
    /// </summary>
    private void OnReadyScoreBattle()
    {
        if (ignoreTouch)
        {
            return;
        }

        StartCoroutine("StartIgnoreTimer");

        // No data at all shows the renewal message, whose confirm reloads the screen.
        if (scoreBattleData == null)
        {
            ignoreTouch = false;
            ShowUIErrorText(true);
            return;
        }

        // A battle needs a positive difficulty and a stage map; missing either shows the error
        // without a reload.
        if (scoreBattleParam == null || scoreBattleParam.difficulty <= 0 || string.IsNullOrEmpty(scoreBattleParam.map))
        {
            ignoreTouch = false;
            ShowUIErrorText();
            return;
        }

        BaseStageForm<ScoreBattleStageForm>.EnterTo.ownPlayer = NetManager.MyAvatar;

        if (ReturnAndDestroyAvatarCtrlNull(BaseStageForm<ScoreBattleStageForm>.EnterTo.ownPlayer, null))
        {
            ignoreTouch = false;
            return;
        }

        BaseStageForm<ScoreBattleStageForm>.EnterTo.ownPlayer.Hide();
        // The rival is a fresh copy built from the showcase avatar's base, not the showcase object
        // itself.
        BaseStageForm<ScoreBattleStageForm>.EnterTo.enemyAvatar = avatarBaseTop1 != null ? AvatarFactory.CreateAvatar(avatarBaseTop1) : null;

        if (ReturnAndDestroyAvatarCtrlNull(BaseStageForm<ScoreBattleStageForm>.EnterTo.enemyAvatar, BaseStageForm<ScoreBattleStageForm>.EnterTo.ownPlayer))
        {
            ignoreTouch = false;
            return;
        }

        BaseStageForm<ScoreBattleStageForm>.EnterTo.enemyAvatar.Hide();

        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqScoreBattleReady(scoreBattleData.played, scoreBattleData.gem, bGradeOn, (err, scoreReadyData) =>
        {
            UISceneController.Instance.TCPLoader(false);
            ignoreTouch = false;

            if (err == NetManager.ErrorCode.SUCCESS)
            {
                // A success without a positive play number is treated as a failure, and the counts
                // are refreshed since they may have changed.
                if (scoreReadyData == null || scoreReadyData.play_seq <= 0)
                {
                    DestroyAvatarCtrls(BaseStageForm<ScoreBattleStageForm>.EnterTo.ownPlayer, BaseStageForm<ScoreBattleStageForm>.EnterTo.enemyAvatar);
                    ShowUIErrorText();
                    RequestScoreCntData();
                    return;
                }

                NpcKey t = (NpcKey)scoreReadyData.hero;

                NPCParam boss = NetTable.GetNPCParam(t.ToString());
                BaseStageForm<ScoreBattleStageForm>.EnterTo.bossAvatar = boss != null ? AvatarFactory.CreateAvatar(new AvatarBase(boss)) : null;

                if (ReturnAndDestroyAvatarCtrlNull(BaseStageForm<ScoreBattleStageForm>.EnterTo.bossAvatar, BaseStageForm<ScoreBattleStageForm>.EnterTo.ownPlayer, BaseStageForm<ScoreBattleStageForm>.EnterTo.enemyAvatar))
                {
                    RequestScoreCntData();
                }
                else
                {
                    BaseStageForm<ScoreBattleStageForm>.EnterTo.bossAvatar.Hide();

                    OnChangeScene(scoreReadyData);
                }

                return;
            }

            bool bReLoad = false;

            // These errors mean today's battle data no longer matches the server, so the alert
            // chain ends in a full reload.
            switch (err)
            {
                case NetManager.ErrorCode.ERROR_NOT_SCORE_BATTLE_TIME:
                case NetManager.ErrorCode.ERROR_SCORE_BATTLE_DIFFRENT_MUSIC:
                case NetManager.ErrorCode.ERROR_SCORE_BATTLE_DIFFRENT_REWARD:
                case NetManager.ErrorCode.ERROR_SCORE_BATTLE_DIFFRENT_GRADE:
                    bReLoad = true;
                    break;
            }

            DestroyAvatarCtrls(BaseStageForm<ScoreBattleStageForm>.EnterTo.ownPlayer, BaseStageForm<ScoreBattleStageForm>.EnterTo.enemyAvatar);
            ShowErrCode(err, bReLoad);
        });
    }

    /// <summary>
    /// Returns true when the target is null, after showing an error and destroying the avatars
    /// created before it, so the caller only needs to return.
    /// </summary>
    private bool ReturnAndDestroyAvatarCtrlNull(AvatarController pNullCheckTarget, params AvatarController[] beforeCreateTarget)
    {
        if (pNullCheckTarget == null)
        {
            ShowUIErrorText();
            DestroyAvatarCtrls(beforeCreateTarget);
            return true;
        }

        return false;
    }

    private void DestroyAvatarCtrls(params AvatarController[] beforeCreateTarget)
    {
        if (beforeCreateTarget == null)
        {
            return;
        }

        for (int i = 0; i < beforeCreateTarget.Length; ++i)
        {
            if (beforeCreateTarget[i] == null)
            {
                continue;
            }

            // Destroyed at once rather than at frame end, so the objects are gone before any
            // following alert or request.
            DestroyImmediate(beforeCreateTarget[i].gameObject);
        }
    }

    /// <summary>
    /// Copies the ready result and today's song settings into the stage entry form and switches to
    /// the battle scene.
    /// </summary>
    private void OnChangeScene(ScoreBattleReady pScoreReadyData)
    {
        BaseStageForm<ScoreBattleStageForm>.EnterTo.play_seq = (int)pScoreReadyData.play_seq;
        BaseStageForm<ScoreBattleStageForm>.EnterTo.stageKey = scoreBattleParam.map;
        BaseStageForm<ScoreBattleStageForm>.EnterTo.modeLevel = scoreBattleParam.difficulty;
        BaseStageForm<ScoreBattleStageForm>.EnterTo.BossIdx = pScoreReadyData.hero;
        // Uses the same hero index as the boss lookup to choose the bonus keynote.
        BaseStageForm<ScoreBattleStageForm>.EnterTo.bonusKeynote = BONUSKEY[pScoreReadyData.hero];
        BaseStageForm<ScoreBattleStageForm>.EnterTo.musicID = scoreBattleData.played;
        BaseStageForm<ScoreBattleStageForm>.EnterTo.rewardGem = scoreBattleData.gem;
        BaseStageForm<ScoreBattleStageForm>.EnterTo.isGradeOn = bGradeOn;
        // Auto keynote is on only while the user has auto time left.
        BaseStageForm<ScoreBattleStageForm>.EnterTo.isAutoKeyNote = NetManager.UseableAutoTime > 0;

        DynamicEnvironment.CurQualityMode = UIHelper.QualityMode.SCORE_BATTLE;
        UISceneController.Instance.ChangeScene(UISceneController.Scene.ScoreBattleStage, true);
    }

    /// <summary>
    /// Asks for one user's details and opens the peer popup with the first returned entry.
    /// </summary>
    private void RequestDetailInfo(long user_seq)
    {
        List<long> seqs = new List<long>();

        seqs.Add(user_seq);

        UISceneController.Instance.TCPLoader(true);
        NetManager.FriendsInqueryInformation(seqs, (pResult, pData) =>
        {
            UISceneController.Instance.TCPLoader(false);

            if (pResult == NetManager.ErrorCode.SUCCESS)
            {
                PopPeerDetail pop = PopupManager.Instance.OpenPopup<PopPeerDetail>();
                Friend user = pData[0];
                pop.Ready(user, PopPeerDetail.From.NORMAL_PAGE, false);
                return;
            }

            ShowErrCode(pResult);
        });
    }

    /// <summary>
    /// True means a popup is in front: the 3D camera moves to the overlay depth and the showcase
    /// avatar is hidden. False restores the camera and shows the avatar again.
    /// </summary>
    private void UpdateAvatarAndCamControl(bool pAtFront)
    {
        if (pAtFront)
        {
            mainScript.SetActiveCam3dFromPopEnter(UIHelper.Cam3dDepth.OVERLAYPOP, 0f, 0f, -21.075f, 0f, 0f, 0f);
            if (avatarTop1 != null)
            {
                avatarTop1.ExitCommonMode();

                avatarTop1.Hide();
            }
        }
        else
        {
            mainScript.SetActiveCam3dFromPopLeave(true, 0f, 0f, -8.43f, 0f, 0f, 0f);

            if (avatarTop1 == null)
            {
                return;
            }

            avatarTop1.Show();
            // The vehicle is shown only when the avatar's costume has a non-empty vehicle value.
            if (!string.IsNullOrEmpty(avatarTop1.avatarBase.costume.v))
            {
                avatarTop1.ShowVehicle();
            }
            else
            {
                avatarTop1.HideVehicle();
            }

            // The showcase avatar exists only while ranker data is present, since
            // InitTodayBattleData removes it before building another.
            avatarTop1.ReadyCommonMode(scoreBattleData.ranker.Count == 0);
        }
    }

    private void RemoveAvatar()
    {
        if (avatarTop1 != null)
        {
            avatarTop1.ExitCommonMode();

            DestroyImmediate(avatarTop1.gameObject);
        }

        // Also stops a pending SetAvatarObject so a delayed show cannot run after removal.
        StopCoroutine("SetAvatarObject");
    }

    /// <summary>
    /// Destroys any stage avatars still held by the entry form, stops both countdowns and the
    /// showcase, then hides the screen.
    /// </summary>
    public override void OnLeave()
    {
        DestroyAvatarCtrls(BaseStageForm<ScoreBattleStageForm>.EnterTo.ownPlayer, BaseStageForm<ScoreBattleStageForm>.EnterTo.enemyAvatar, BaseStageForm<ScoreBattleStageForm>.EnterTo.bossAvatar);

        objOverlab.SetActive(false);

        StopCoroutine("UpdateAbleTodayBattle");
        StopCoroutine("UpdateChargeChallengeCnt");

        RemoveAvatar();

        gameObject.SetActive(false);
    }

    /// <summary>
    /// With pReload the renewal message is shown and confirming reloads all data; otherwise a
    /// general error message is shown and confirming only closes it.
    /// </summary>
    private void ShowUIErrorText(bool pReload = false)
    {
        AlertBox.AlertParam infoParam;

        if (pReload)
        {
            infoParam = new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("scorebattle_renewal"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);
        }
        else
        {
            infoParam = new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("scorebattle_bomb"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);
        }

        UISceneController.Instance.AlertBox(infoParam, (userSelect) =>
        {
            if (userSelect != AlertBox.UserSelect.CONFIRM)
            {
                return;
            }

            if (!pReload)
            {
                return;
            }

            RefreshAllData();
        });
    }

    /// <summary>
    /// Shows the system text for the error code; with pReload, confirming leads to the renewal
    /// message and then to a reload.
    /// </summary>
    private void ShowErrCode(NetManager.ErrorCode code, bool pReload = false)
    {
        AlertBox.AlertParam infoParam = new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(code.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);

        UISceneController.Instance.AlertBox(infoParam, (userSelect) =>
        {
            if (userSelect != AlertBox.UserSelect.CONFIRM)
            {
                return;
            }

            if (!pReload)
            {
                return;
            }

            ShowUIErrorText(true);
        });
    }
}
