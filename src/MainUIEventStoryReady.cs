/*
 * Runs the pre-battle team screen for an event story stage, where the player picks two helper
 * friends before starting. On enter it clears the avatars and then requests the friend list. When
 * that answer arrives it stores the cooldown data, fills the friend page and calls Init. Init
 * filters the stage rows for the current heroine, mode and stage, fills EventStoryForm.EnterTo and
 * wires the buttons. Every helper registered or removed after that re-runs SetTeamWork, which
 * writes the shield and bomb buffs into EnterTo. Starting the battle needs both helper slots
 * filled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;

public class MainUIEventStoryReady : MainUIBaseAuto {

    public enum EventStoryState
    {
        NPC_INFO,
        FRIEND_SELECT,
    }

    public UIBaseState stageSelect;
    public EventStoryTeamAvatar teamSet;
    public GameObject objOverlap;
    public GameObject objPrevent;
    public RectTransform moveObj;
    public Button btnChangeView;
    public Button btnQuality;
    public Button btnPlay;
    public Button btnCooldownReset;

    public Text txtBuffShield;
    public Text txtBuffBomb;
    public Text txtButton;
    public Text txtNpcInfo;
    public Text txtCooldownGuide;
    public Text txtMusicInfo;
    public Text txtEnergyCount;

    public Sprite[] sprAvatarBg;
    public Sprite[] sprButtonBg;
    public Image[] imgNpc;
    public Image[] imgNpcGrade;
    public GameObject avatarContainer;
    public GameObject cooldownPanel;
    public EventStorySubPageFriend subPageFriend;
    public EventStorySubPageInfo subPageInfo;
    public Image imgDancerGrade;
    public Image imgCrownGrade;
    public Image imgAvatarBg;
    public GameObject grid;

    public Main mainScript;

    public RewardBase[] rewardBases;

    /// <summary>
    /// Tracks which half of the sliding panel is shown, so btnChangeView can toggle between the two
    /// states.
    /// </summary>
    EventStoryState curView;
    public Animation animationStart;

    /// <summary>
    /// moveObj slides to one of these two x positions, 1400 units apart, one for each view.
    /// </summary>
    Vector2 posNpcInfo = new Vector2(700f, 0);
    Vector2 posFriendSelect = new Vector2(-700f, 0);

    //방어 및 폭탄 공격 %
    int[] attackDefenceCount = { 0, 0, 0, 0, 0, 0, 0 };
    float[] bombAttackPercentage = { 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f };

    int?[] friendGrades = new int?[2];   // two helpers, as the story begin page makes them
    int[] friendFamNpcBuff = new int[2];

    string currentHero;
    List<EventStoryParam> currentParam = new List<EventStoryParam>();   // never made elsewhere

    private int resetCost;

    [HideInInspector]
    public EventStoryCooldown cooldown;

    /// <summary>
    /// Runs on each entry to the screen. The old avatars and reward icons are cleared at once, but
    /// the screen is only rebuilt once RequestFriendList's answer reaches Init.
    /// </summary>
    public override void OnEnter()
    {
        teamSet.DestroyAvatars();
        teamSet.OnLeave();
        RewardHelper.SetActiveAll(rewardBases, false);
        gameObject.SetActive(true);
        preve = stageSelect;

        objOverlap.SetActive(true);

        subPageFriend.OnEnter();
        subPageInfo.OnEnter();

        objPrevent.SetActive(false);
        animationStart.gameObject.SetActive(false);

        for (int i = 0; i < imgNpc.Length; i++)
            imgNpc[i].gameObject.SetActive(false);

        NetManager.EnergyRefreshBackground((errCode) =>
        {
            if (errCode == NetManager.ErrorCode.NONE)
            {
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
            }
        });

        // Started by name so that OnLeave can stop it with the same string.
        StartCoroutine("RequestFriendList");
    }

    /// <summary>
    /// Stops both network coroutines by name, so a pending wait loop no longer keeps running after
    /// the screen closes.
    /// </summary>
    public override void OnLeave()
    {
        gameObject.SetActive(false);
        objOverlap.SetActive(false);
        subPageFriend.OnLeave();
        subPageInfo.OnLeave();

        objPrevent.SetActive(false);
        StopCoroutine("RequestFriendList");
        StopCoroutine("RequestCooldownReset");
    }

    /// <summary>
    /// Needs cooldown to be set already and at least one matching stage row, since it reads
    /// currentParam[0] throughout. For that reason it is only called from the RequestFriendList
    /// success callback.
    /// </summary>
    void Init()
    {
        currentHero = DynamicEnvironment.EventStoryHero;
        currentParam.Clear();
        // Every table row whose heroine, mode and stage all match is kept. The first row supplies
        // the stage-wide values, and each row adds one NPC icon.
        List<EventStoryParam> epl = NetTable.GetEventStoryList();

        for (int i = 0; i < epl.Count; ++i)
        {
            var param = epl[i];

            if (param.heroine.Equals(currentHero) && param.mode.Equals(DynamicEnvironment.EventStoryParam.mode) && param.stage.Equals(DynamicEnvironment.EventStoryParam.stage))
            {
                currentParam.Add(param);
            }
        }

        // Each Init starts on the NPC info view, whatever view was showing before.
        moveObj.localPosition = new Vector3(posNpcInfo.x, posNpcInfo.y, 0);
        curView = EventStoryState.NPC_INFO;

        txtButton.text = NetTable.GetUITxt("eventstory_team_friend");
        // A placeholder fills the report text until the difficulty name is known further down.
        txtNpcInfo.text = string.Format(NetTable.GetUITxt("eventstory_team_report"), "???");
        SetCooldownText();

        // Each button clears its listeners before adding a new one, because Init runs again
        // whenever the friend list is reloaded and listeners would otherwise pile up.
        btnChangeView.onClick.RemoveAllListeners();
        btnChangeView.onClick.AddListener(() =>
        {
            MovePanel(curView == EventStoryState.NPC_INFO ? EventStoryState.FRIEND_SELECT : EventStoryState.NPC_INFO);
        });

        btnQuality.onClick.RemoveAllListeners();
        btnQuality.onClick.AddListener(() =>
        {
            PopPvpSetEffectQuality ped = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopPvpSetEffectQuality>();
            ped.InitQualityMode(UIHelper.QualityMode.EVENT_STORY);
        });

        btnPlay.onClick.RemoveAllListeners();
        btnPlay.onClick.AddListener(() =>
        {
            // Blocks the start while any helper slot is still empty. This also keeps
            // SetStartButton from reading Value on a null id.
            if (subPageFriend.SelectFriendIndexList.Contains(null))
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("dancinghall_friend_select"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty));
                return;
            }
            SetStartButton();
        });

        btnCooldownReset.onClick.RemoveAllListeners();
        btnCooldownReset.onClick.AddListener(() =>
        {
            // This listener sends whatever resetCost currently holds. SetResetButton later
            // replaces it with a listener that computes the cost first.
            UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_selectable_700_400.SetContents(NetTable.GetUITxt("everntstory_nitialization_notice")), (select) =>
            {
                if (select == AlertBox.UserSelect.CANCLE)
                    return;

                StartCoroutine("RequestCooldownReset");
            });
        });

        // EnterTo has to exist before SetTeamWork runs below, because SetTeamWork writes the buff
        // values into it.
        if (EventStoryForm.EnterTo == null)
            EventStoryForm.EnterTo = new EventStoryForm();
        EventStoryForm.EnterTo.heroine = DynamicEnvironment.EventStoryHero;
        EventStoryForm.EnterTo.stageIndex = currentParam[0].stage;
        EventStoryForm.EnterTo.difficulty_mode = currentParam[0].mode;
        EventStoryForm.EnterTo.isBossStage = currentParam[0].boss == 1;
        EventStoryForm.EnterTo.isAutoKeyNote = false;
        EventStoryForm.EnterTo.eventParams = currentParam;

        teamSet.SetStageInfo(currentParam[0]);
        teamSet.SetMainAvatar(NetManager.user);
        teamSet.OnEnter();

        SetTeamWork();

        // imgNpc and imgNpcGrade need at least as many entries as there are matching rows.
        for (int i = 0; i < currentParam.Count; ++i)
        {
            NPCParam param = null;
            if (currentParam[i] != null)
                param = NetTable.GetNPCParam(currentParam[i].npc);
            else
                param = NetTable.GetNPCParam("npc340");

            imgNpc[i].sprite = ResourceManager.LoadSpriteICO(string.Format("npc/{0}", param.key));
            imgNpc[i].gameObject.SetActive(true);

            string path = UIHelper.GetIconPath(UIHelper.ICO.dancergrade, currentParam[i].grade.ToString());
            imgNpcGrade[i].sprite = ResourceManager.LoadSpriteICO(path);
        }
        
        txtMusicInfo.text = NetTable.GetUITxt(string.Format("pvp_gameroom_info_musiclist_{0}", currentParam[0].bpm));
        txtEnergyCount.text = string.Format(NetTable.GetUITxt("common_number1"), currentParam[0].energy.ToString());

        string diffName = string.Empty;
        // Both "n" and any unknown mode use the normal colour and sprAvatarBg[0], so sprAvatarBg
        // needs three entries.
        switch (currentParam[0].mode)
        {
            case "n":
            default:
                diffName = "<color=#31FD31>(" + NetTable.GetUITxt("eventstory_normal") + ")</color>";
                imgAvatarBg.sprite = sprAvatarBg[0];
                break;
            case "e":
                diffName = "<color=#FFF006>(" + NetTable.GetUITxt("eventstory_elite") + ")</color>";
                imgAvatarBg.sprite = sprAvatarBg[1];
                break;
            case "m":
                diffName = "<color=#FD3131>(" + NetTable.GetUITxt("eventstory_master") + ")</color>";
                imgAvatarBg.sprite = sprAvatarBg[2];
                break;
        }

        txtNpcInfo.text = string.Format(NetTable.GetUITxt("eventstory_team_report"), diffName);

        string[] strBonusDrop = currentParam[0].drop.Split(','); //보상 아이템이 있으면 RewardBase에 정보 넘겨주기
        RewardHelper.UpdateRewardAllStrArray(rewardBases, strBonusDrop);
    }

    /// <summary>
    /// objPrevent blocks input and back navigation is turned off until EventStoryStoryStart
    /// finishes. The two ids come from slots 0 and 1 of the friend page.
    /// </summary>
    void SetStartButton()
    {
        if (objPrevent != null)
            objPrevent.SetActive(true);

        UISceneController.Instance.IsAllowMoveBack = false;

        long heroId = subPageFriend.SelectFriendIndexList[0].Value;
        long friendId = subPageFriend.SelectFriendIndexList[1].Value;
        StageHelper.reqEventStoryGameBegin(heroId, friendId, null, false, objPrevent, EventStoryStoryStart());
    }

    /// <summary>
    /// Shows the start animation and checks once per frame until it stops playing. Only then does
    /// it lift the input block and allow back navigation again.
    /// </summary>
    IEnumerator EventStoryStoryStart()
    {
        if (animationStart != null)
        {
            animationStart.gameObject.SetActive(true);

            while (animationStart.isPlaying)
            {
                yield return WaitSecond.EndOfFrame;
            }
        }

        if (objPrevent != null)
            objPrevent.SetActive(false);

        UISceneController.Instance.IsAllowMoveBack = true;
    }

    /// <summary>
    /// With an lss of zero or less, auto play is refused with a notice and the toggle is undone.
    /// Otherwise the friend page picks helpers itself before crown auto play starts.
    /// </summary>
    protected override void OnActiveAutoToggle()
    {
        if (GameLib.NetManager.user.lss <= 0)
        {
            UISceneController.Instance.ShowAlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("crown_auto_notice2"), null, null);
            DoCancelAutoToggle();
        }
        else
        {
            subPageFriend.SetCrownAutoSelectNpc();
            StageHelper.OnCrownAutoPlay(toggleAuto);
        }
    }

    /// <summary>
    /// The slide takes 0.3 s and ignores time scale. The button label and curView change at once,
    /// but the grid only changes when the tween ends, so it is shown only after arriving on the
    /// friend select view.
    /// </summary>
    void MovePanel(EventStoryState pState)
    {
        Vector2 tPos = (pState == EventStoryState.NPC_INFO) ? posNpcInfo : posFriendSelect;
        LeanTween.move(moveObj, tPos, 0.3f).setLoopType(LeanTweenType.once).setIgnoreTimeScale(true).setOnComplete(() =>
        {
            grid.SetActive(!(pState == EventStoryState.NPC_INFO));
        });
        txtButton.text = (pState == EventStoryState.NPC_INFO) ? NetTable.GetUITxt("eventstory_team_friend") : NetTable.GetUITxt("eventstory_team_complete");
        curView = pState;
    }

    //현재 친구 등급에 따른 방어 및 폭탄 확률
    int GetGradeAttackDefence(int pGrade)
    {
        // Each bound is exclusive. For example, grade 2103 fails the first two tests and passes
        // pGrade < 2105, so it returns entry 2.
        if (pGrade < 1901)   //DREAM_SUIT_1
            return attackDefenceCount[0];
        else if (pGrade < 2101)   //DREAM_SUIT_2
            return attackDefenceCount[1];
        else if (pGrade < 2105)   //DREAM_SUIT_3
            return attackDefenceCount[2];
        else if (pGrade < 2202)   //DREAM_SUIT_3PLUS
            return attackDefenceCount[3];
        else if (pGrade < 2206)   //MS_1
            return attackDefenceCount[4];
        else if (pGrade < 2209)   //MS_2
            return attackDefenceCount[5];
        else return attackDefenceCount[6];   //MS_3PLUS

    }

    /// <summary>
    /// Buckets crown level in steps of five up to 30, then one step to 40. Level 12 returns entry
    /// 2, level 35 returns entry 6, and level 40 or more returns entry 7.
    /// </summary>
    float GetBombAttackPercentage(int pGrade)
    {
        if (pGrade < 5)
            return bombAttackPercentage[0];
        else if (pGrade < 10)
            return bombAttackPercentage[1];
        else if (pGrade < 15)
            return bombAttackPercentage[2];
        else if (pGrade < 20)
            return bombAttackPercentage[3];
        else if (pGrade < 25)
            return bombAttackPercentage[4];
        else if (pGrade < 30)
            return bombAttackPercentage[5];
        else if (pGrade < 40)
            return bombAttackPercentage[6];
        else return bombAttackPercentage[7];

    }

    public void ShowCooldownPanel(bool pShow)
    {
        cooldownPanel.SetActive(pShow);
    }

    /// <summary>
    /// The position is the helper slot, 0 or 1. The avatar slot is one higher, since teamSet treats
    /// the player's own avatar separately through SetMainAvatar.
    /// </summary>
    public void OnRegisterAvater(User friend, int position)
    {
        friendGrades[position] = friend.grade;
        friendFamNpcBuff[position] = friend.npc_buf;

        SetTeamWork();
        teamSet.SetTeamMemberAvatar(friend, (UIHelper.Avatar)(position + 1));
    }

    public void OnUnRegisterAvatar(int position)
    {
        friendGrades[position] = null;
        friendFamNpcBuff[position] = 0;

        SetTeamWork();
        teamSet.SetEmptyAvatar((UIHelper.Avatar)(position + 1));
    }

    /// <summary>
    /// The coroutine waits each frame until the callback sets completeNet, so it stays running for
    /// as long as the request is open and OnLeave can stop it.
    /// </summary>
    IEnumerator RequestCooldownReset()
    {
        UISceneController.Instance.TCPLoader(true);

        bool completeNet = false;

        NetManager.ReqEventStoryHelperCooldownReset(resetCost, (errCode) =>
        {
            UISceneController.Instance.TCPLoader(false);
            completeNet = true;

            if (errCode != NetManager.ErrorCode.NONE)
            {
                ShowErrCode(errCode);
                return;
            }

            // On success the reset count is raised locally rather than reloaded, and the guide
            // text is refreshed to match it.
            ++cooldown.clear_hire_cnt;
            SetCooldownText();

            subPageFriend.ResetCoolTime();

            CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
        });

        while (!completeNet)
        {
            yield return WaitSecond.EndOfFrame;
        }
    }

    void SetCooldownText()
    {
        txtCooldownGuide.text = string.Format(NetTable.GetUITxt("everntstory_nitialization_guide"), cooldown.clear_hire_cnt, cooldown.max_clear_hire_cnt);
    }

    IEnumerator RequestFriendList()
    {
        UISceneController.Instance.TCPLoader(true);

        bool completeNet = false;

        // On failure the screen goes back to main, so Init never runs without cooldown data.
        NetManager.ReqEventStoryFriendList((errCode, pRecvList, pCooldown) =>
        {
            UISceneController.Instance.TCPLoader(false);
            completeNet = true;

            if (errCode != NetManager.ErrorCode.NONE)
            {
                ShowErrCode(errCode);
                UISceneController.Instance.BackToMain();
                return;
            }

            cooldown = pCooldown;

            subPageFriend.UpdateFriendsSlot(pRecvList);

            grid.SetActive(!(curView == EventStoryState.NPC_INFO));

            Init();

            // The register listeners are attached only after Init, so SetTeamWork cannot run
            // before EnterTo exists.
            subPageFriend.SetRegisterAvatarListenner(OnRegisterAvater);
            subPageFriend.SetUnRegisterAvatarListenner(OnUnRegisterAvatar);
        });

        while (!completeNet)
        {
            yield return WaitSecond.EndOfFrame;
        }
    }

    void ShowErrCode(NetManager.ErrorCode errCode)
    {
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(errCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty));
    }

    /// <summary>
    /// Builds the team from the player plus each filled helper slot. The member with the highest
    /// grade sets the shield count, and the member with the highest lss sets the bomb chance. Ties
    /// in both sorts go to the nickname that sorts later.
    /// </summary>
    public void SetTeamWork()
    {
        List<User> users = new List<User>();
        users.Add(NetManager.user);

        long? curFriendIndex = subPageFriend.SelectFriendIndexList[0];
        if (curFriendIndex != null)
        {
            User friend = subPageFriend.GetEstoryFriend((long)curFriendIndex);
            users.Add(friend);
        }

        long? selFriendIndex = subPageFriend.SelectFriendIndexList[1];
        if (selFriendIndex != null)
        {
            User friend = subPageFriend.GetEstoryFriend((long)selFriendIndex);
            users.Add(friend);
        }
        users.Sort((x, y) =>
        {
            var nc = y.grade.CompareTo(x.grade);
            return nc == 0 ? y.nickname.CompareTo(x.nickname) : nc;
        });

        User maxGrade = users[0];

        users.Sort((x, y) =>
        {
            var nc = y.lss.CompareTo(x.lss);
            return nc == 0 ? y.nickname.CompareTo(x.nickname) : nc;
        });

        User crownUser = users[0];
        string path = UIHelper.GetIconPath(UIHelper.ICO.dancergrade, maxGrade.grade.ToString());
        imgDancerGrade.sprite = ResourceManager.LoadSpriteICO(path);

        // With no crown data of type s the level counts as 0, which falls in the lowest bomb
        // bucket, and the crown icon is hidden.
        int crownLevel = (crownUser.GetCrownData(CrownHelper.CrownType.s) != null) ? crownUser.GetCrownData(CrownHelper.CrownType.s).level : 0;

        if (crownUser.GetCrownData(CrownHelper.CrownType.s) == null)
            imgCrownGrade.gameObject.SetActive(false);
        else
        {
            imgCrownGrade.gameObject.SetActive(true);
            imgCrownGrade.sprite = UIHelper.GetIconSprite(UIHelper.ICO.avatarHead, crownUser.GetCrownData(CrownHelper.CrownType.s).crown_Image);
        }

        // Both defense fields start equal.
        EventStoryForm.EnterTo.curDefenseCount = EventStoryForm.EnterTo.defenseCount = GetGradeAttackDefence(maxGrade.grade);
        txtBuffShield.text = string.Format(NetTable.GetUITxt("eventstory_buff_shield"), EventStoryForm.EnterTo.defenseCount);

        EventStoryForm.EnterTo.percentAttackBomb = GetBombAttackPercentage(crownLevel);
        txtBuffBomb.text = string.Format(NetTable.GetUITxt("eventstory_buff_bomb"), EventStoryForm.EnterTo.percentAttackBomb);
    }

    //돌아간 친구 유무에 따른 초기화 버튼 작동과 구매 비용 계산
    public void SetResetButton(int pFriendCount = 0)
    {
        // Entry 0 of sprButtonBg is the enabled look and entry 1 the disabled one. With no friends
        // the button still has a listener, but it returns at once.
        bool enabled = (pFriendCount > 0) ? true : false;
        btnCooldownReset.GetComponent<Image>().sprite = sprButtonBg[(enabled == true) ? 0 : 1];
        btnCooldownReset.onClick.RemoveAllListeners();
        btnCooldownReset.onClick.AddListener(() =>
        {
            if (!enabled)
                return;

            // The cost is 100 per friend, so three friends cost 300. It is stored in the field
            // because RequestCooldownReset reads it from there.
            resetCost = pFriendCount * 100;
            UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_selectable_700_400.SetContents(string.Format(NetTable.GetUITxt("everntstory_nitialization_notice"), resetCost)), (select) =>
            {
                if (select == AlertBox.UserSelect.CANCLE)
                    return;

                StartCoroutine("RequestCooldownReset");
            });
        });
    }
}
