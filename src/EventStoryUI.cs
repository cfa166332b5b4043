/*
 * Drives the in-game HUD for the event story battle. It shows and hides the title and gauge panels
 * through the stage's helper coroutines, runs the ace and mode selection panels, and tracks each
 * team's score and attack gauge. Ready must be called with the stage first, because nearly every
 * method reaches through it. UpdateGageBar credits each scored exchange to a team total and to the
 * member playing the current round, then resizes the two score bars. UpdateState compares the
 * counter from SetChabo with the current mode's length. Results go back to the stage only through
 * the state-change callback, which also receives the outcomes of the button and tween handlers.
 */
using GameLib;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EventStoryUI : MonoBehaviour
{
    /// <summary>
    /// The stage registers this callback to be told which check state to move to next.
    /// </summary>
    public delegate void OnChangeState(EventStoryStage.CHECK_STATE pState);

    /// <summary>
    /// Cap shared by both attack gauges. The setters clamp to it, and the full checks compare
    /// against it.
    /// </summary>
    private readonly int MAX_FEVER_GAGE = 100;
    /// <summary>
    /// GAGE_FULLSIZE is the combined width the two score bars split between them. GAGE_CURVE is the
    /// margin used to nudge the spark marker near either end.
    /// </summary>
    private readonly float GAGE_FULLSIZE = 220.0f, GAGE_CURVE = 30f;

    public OnChangeState onCallbckChangeState = null;

    public Canvas root = null;

    public RectTransform[] gageScore;
    public RectTransform[] hpBar;    
    public Font[] gageFont;
    public Text[] txtGageScore;
    public Text[] txtScore;
    public AvatarThumb avatarThumb;

    public Image[] feverBar;

    public RectTransform panelTitle, panelGage, panelBtn, panelAce, panelMode, panelEffect;
    public Text txtTitle, txtSinger, txtBpmTime, txtDifficulty, txtAceMent, txtModeMent, txtChaboCount;
    public Button[] btnAceChoice, btnModeChoice;
    public Image[] tweenTitle;

    public GameObject objChaboCount;

    /// <summary>
    /// Three-slot sprite caches filled by INIT_POOLTHUMB_TEXTURE and indexed by team member index.
    /// </summary>
    private Sprite[] poolThumb = new Sprite[3], poolMyteamHair = new Sprite[3], poolMyteamThumb = new Sprite[3];

    private EventStoryStage stage = null;
    /// <summary>
    /// Holds -1 while the ace panel is open and no button has been pressed yet.
    /// </summary>
    public int aceIdx = 0;
    /// <summary>
    /// Holds -1 until a mode is chosen. The mode button handler ignores clicks once it has another
    /// value.
    /// </summary>
    public int modeIdx = 0;
    /// <summary>
    /// Per-round member orders for each team, both read at position playIdx.
    /// </summary>
    public List<int> myTeamIdx, enemyTeamIdx;
    /// <summary>
    /// Current round index. UpdateState treats the value 3 as the end of the game.
    /// </summary>
    public int playIdx;

    public GameObject feverShow, finishShow;
    public GameObject showtimeBackEffect, feverBarEffect;
    public GameObject raiseupBar, hpBarBack;

    public GameObject objSignAceBattle, objSignWarningAttack, objSignTeamWork;
    public Text txtTeamWork;

    public RectTransform objPosGageSpark;
    public RectTransform objGageSpark;

    public Toggle btnCam, btnStageBack;
    public Text txtStageLabel;

    public Button pauseButton;
    public InGamePause_UI pauseUI;

    public Image imgEnemyThumb;

    public int myTeamScore;
    public int enemyTeamScore;

    /// <summary>
    /// Attack gauges kept between 0 and MAX_FEVER_GAGE by the setters below.
    /// </summary>
    private int myTeamAttGage = 0;
    private int enemyTeamAttGage = 0;

    public GameObject throwingPrefab, throwingRoot;

    private int currentChabo = 0;

    #region GET

    public void SetChangeStateListener(OnChangeState pCallback)
    {
        this.onCallbckChangeState = pCallback;
    }

    public bool GetAttack(bool pMyTeam = true)
    {
        return (pMyTeam) ? (myTeamAttGage >= MAX_FEVER_GAGE) : (enemyTeamAttGage >= MAX_FEVER_GAGE);
    }

    public bool GetWin(bool bMyTeam = true)
    {
        // Ties favour my team only when its score is above zero, while the enemy wins any tie. At
        // 0-0 my team's call returns false and the enemy's returns true.
        return (bMyTeam) ? (myTeamScore >= enemyTeamScore && myTeamScore > 0) : (enemyTeamScore >= myTeamScore);
    }

    public bool GetScoreOver(int pOverNum, bool bMyTeam = true)
    {
        // Signed lead of the chosen side. For 40 against 12, the lead is 28, so GetScoreOver(25)
        // is true and GetScoreOver(25, false) is false.
        return ((bMyTeam) ? (myTeamScore - enemyTeamScore) : (enemyTeamScore - myTeamScore)) >= pOverNum;
    }

    public int GetPlusScore()
    {
        // During the ace battle each won exchange is worth two points instead of one.
        return (stage.curState == EventStoryStage.CHECK_STATE.ACE_BATTLE) ? 2 : 1;
    }

    public bool isAttackGageFull(bool bMyTeam = true)
    {
        return (bMyTeam) ? myTeamAttGage >= MAX_FEVER_GAGE : enemyTeamAttGage >= MAX_FEVER_GAGE;
    }

    public int GetCurrentChabo()
    {
        return currentChabo;
    }
    #endregion

    public void Ready(EventStoryStage pStage)
    {
        stage = pStage;
    }


    #region Title Function

    public void HideTitle()
    {
        StartCoroutine(stage.ingameHelper.HideUI(new RectTransform[] { panelTitle }, null, 0f, 300, 10));
    }

    public void ShowTitle()
    {
        Ani_Title(true);
        StartCoroutine(stage.ingameHelper.ShowUI(new RectTransform[] { panelTitle }, null, 0f, 200, 5));
    }

    #endregion

    public void HideUI()
    {
        // Hide
        StartCoroutine(stage.ingameHelper.HideUI(new RectTransform[] { panelGage, panelBtn, panelEffect }, null, 0f, 300, 10));
        objGageSpark.gameObject.SetActive(false);
    }

    public void ShowUI()
    {
        Ani_Title(false);
        // Thumbnails are refreshed for the current playIdx before the panels appear, so both team
        // order lists must already be filled.
        UPDATE_THUMB_TEXTURE();

        // Show
        StartCoroutine(stage.ingameHelper.ShowUI(new RectTransform[] { panelGage, panelBtn, panelEffect }, null, 0f, 200, 10));
        objGageSpark.gameObject.SetActive(true);

        SetActiveChaboCount(false);
    }

    public IEnumerator InitFx()
    {
        yield return StartCoroutine(stage.ingameHelper.InitFx(throwingPrefab, throwingRoot));
    }

    public void SetActiveAce(bool pActive)
    {
        if (pActive)
        {
            // The button loop pairs each ace button with the my-team member at the same index, so
            // there must be at least as many members as buttons.
            aceIdx = -1;

            int i = 0;
            for (i = 0; i < btnAceChoice.Length; i++)
            {
                stage.avatarMgr.OnAceTouchBtn(EventStoryForm.EnterTo.myTeam.member[i], btnAceChoice[i].gameObject);
            }
        }

        panelAce.gameObject.SetActive(pActive);
    }

    public void SetActiveMode(bool pActive, List<EventStoryStage.PLAY_MODE> pPlayModeList)
    {
        // The panel is toggled first. Hiding returns early and leaves the buttons as they are.
        panelMode.gameObject.SetActive(pActive);
        if (!pActive)
            return;

        modeIdx = -1;
        int playModeIdx = -1;
        for (int btnIdx = 0; btnIdx < btnModeChoice.Length; btnIdx++)
        {
            // A button is shown only when some mode in the stage list maps to it. It is clickable
            // only while my team is winning and crown auto note is off.
            playModeIdx = GetPlayModeListIdx(btnIdx);

            btnModeChoice[btnIdx].transform.parent.gameObject.SetActive(playModeIdx != -1);
            btnModeChoice[btnIdx].enabled = GetWin() && !stage.musicStation.isCrownAutoNote;
        }
    }

    public int GetPlayModeListIdx(int btnIdx)
    {
        for (int idx = 0; idx < stage.playModeList.Count; idx++)
        {
            // A mode's button is its enum value modulo 10, so a value of 12 maps to button 2. The
            // first matching list position is returned, or -1 when none matches.
            if ((int)stage.playModeList[idx] % 10 == btnIdx)
                return idx;
        }
        return -1;
    }

    public int GetRandomBtnIdx(int playModeIdx)
    {
        // Reverse of GetPlayModeListIdx: it turns a list position back into a button index. The
        // position must be valid for stage.playModeList.
        return (int)stage.playModeList[playModeIdx] % 10;
    }

    public void SetActiveChaboCount(bool pActive)
    {
        objChaboCount.SetActive(pActive);
    }

    // 에이스 UI
    public void UpdateAceMent(int sec)
    {
        txtAceMent.text = string.Format("ACE를 정해주세요. ({0}초)", sec);
    }

    // 모드 UI
    public void UpdateModeMent(int sec)
    {
        txtModeMent.text = string.Format("Mode를 선택해주세요...{0}", sec);
    }

    public void ShowMusicInfo()
    {
        stage.ingameHelper.ShowMusicInfo(stage.musicStation, txtTitle, txtSinger, txtBpmTime, txtDifficulty);
    }


    public void UpdateGageUI(int pMyteamScore, int pEnemyScore, bool pSetBallEff = true)
    {
        UpdateGageBar(pMyteamScore, pEnemyScore);

        // 계산해서 투구 이펙트로 날리기
        if(pSetBallEff)
            UpdateGageEffect();
    }

    /// <summary>
    /// Launches the ball effect from the note board's successful note positions toward the spark
    /// marker.
    /// </summary>
    private void UpdateGageEffect()
    {
        // 계산해서 투구 이펙트로 날리기
        StartCoroutine(stage.ingameHelper.SetBall(stage.musicStation.prop_NoteBoard.GetSuccessNotesPos(), objGageSpark.position));
    }

    public void SetScore_Attack(int pScore, bool pMyTeam = true)
    {
        if(pMyTeam)
            myTeamAttGage = (pScore >= MAX_FEVER_GAGE) ? MAX_FEVER_GAGE : pScore;
        else
            enemyTeamAttGage = (pScore >= MAX_FEVER_GAGE) ? MAX_FEVER_GAGE : pScore;
    }

    public void AddScore_AttackBomb(int pScore, bool pMyTeam = true)
    {
        if (pMyTeam)
            myTeamAttGage = (myTeamAttGage + pScore >= MAX_FEVER_GAGE) ? MAX_FEVER_GAGE : (myTeamAttGage + pScore);
        else
            enemyTeamAttGage = (enemyTeamAttGage + pScore >= MAX_FEVER_GAGE) ? MAX_FEVER_GAGE : (enemyTeamAttGage + pScore);
    }

    public void UpdateGageBar_AttackBomb(int pScore, bool pAdd = true, float pDelay = 0.5f)
    {
        // Stops any running fill tween so the new one starts from the bar's current fill.
        if (LeanTween.isTweening(feverBar[0].gameObject))
            LeanTween.cancel(feverBar[0].gameObject, true);

        if(pAdd)
            AddScore_AttackBomb(pScore);
        else
            SetScore_Attack(pScore);

        // Only feverBar[0] is animated, and both score calls above use their default my-team side.
        // A gauge of 60 tweens the fill toward 0.6 over pDelay seconds.
        LeanTween.value(feverBar[0].gameObject, 
        (value) => 
        {
            feverBar[0].fillAmount = value;
        },
        feverBar[0].fillAmount, (float)myTeamAttGage / (float)MAX_FEVER_GAGE, pDelay);
    }


    public void UpdateTextScore(int pScore, bool pMyTeam = true)
    {
        // Index 0 is my team's text and index 1 is the enemy's.
        int idx = (pMyTeam) ? 0 : 1;
        if (LeanTween.isTweening(txtScore[idx].gameObject))
            LeanTween.cancel(txtScore[idx].gameObject);

        txtScore[idx].gameObject.SetActive(true);

        // Resets the scale so that cancelling a punch tween midway does not leave the text
        // enlarged.
        txtScore[idx].transform.localScale = Vector3.one;

        txtScore[idx].text = string.Format("{0}", pScore);
        // The text punches to 1.5x for 0.15 s, waits 0.7 s, scales back over 0.15 s, and then
        // hides.
        LeanTween.scale(txtScore[idx].gameObject, new Vector3(1.5f, 1.5f, 1), 0.15f)
            .setEase(LeanTweenType.punch)
            .setOnComplete(() =>
            {
                LeanTween.scale(txtScore[idx].gameObject, Vector3.one, 0.15f).setDelay(0.7f).
                setOnComplete(() =>
                {
                    txtScore[idx].gameObject.SetActive(false);
                });
            });
    }

    public void UpdateGageBar(int pMyteamScore, int pEnemyScore, bool pSet = false)
    {
        // With pSet the totals are overwritten as given, without cheering or crediting any member.
        if (pSet)
        {
            myTeamScore = pMyteamScore;
            enemyTeamScore = pEnemyScore;
        }
        else
        {
            // A 0-0 input only redraws the bars. Otherwise the higher side gets GetPlusScore
            // points, with ties going to my team. For example, 3 against 5 in the ace battle adds
            // 2 to the enemy total and to its member at enemyTeamIdx[playIdx].
            if (pMyteamScore != 0 || pEnemyScore != 0)
            {
                bool bMyWin = pMyteamScore >= pEnemyScore;
                stage.avatarMgr.CheerTeam(bMyWin);

                if (bMyWin)
                {
                    EventStoryForm.EnterTo.myMemberScores[myTeamIdx[playIdx]] += GetPlusScore();
                    myTeamScore += GetPlusScore();
                }
                else
                {
                    EventStoryForm.EnterTo.enemyMemberScores[enemyTeamIdx[playIdx]] += GetPlusScore();
                    enemyTeamScore += GetPlusScore();
                }
            }
        }

        // Each bar's width is that team's share of the combined score.
        int maxScore = (myTeamScore + enemyTeamScore);
        for (int i = 0; i < gageScore.Length; i++)
        {
            int teamScore = ((i == 0) ? myTeamScore : enemyTeamScore);
            SetScoreGageInfo(i, maxScore, teamScore);

            if (i == 0)
            {
                // 따라가야하는 위치 정보 확인
                objGageSpark.position = objPosGageSpark.position;
                Vector3 pos = objGageSpark.localPosition;
                pos.z = 1;

                Vector2 rectSize = gageScore[0].sizeDelta;
                float xPos = rectSize.x;
                if ((GAGE_FULLSIZE - xPos) <= GAGE_CURVE)
                {
                    pos.x -= GAGE_CURVE;
                }
                else if (xPos <= GAGE_CURVE)
                {
                    pos.x += GAGE_CURVE;
                }

                objGageSpark.localPosition = pos;
            }
        }
    }

    private void SetScoreGageInfo(int idx, int maxScore, int teamScore)
    {
        // A side leading by 25 or more uses gageFont[2], and otherwise uses its own font, so
        // gageFont needs three entries.
        if (GetScoreOver(25, (idx == 0)))
        {
            if (txtGageScore[idx].font != gageFont[2])
                txtGageScore[idx].font = gageFont[2];
        }
        else
        {
            if (txtGageScore[idx].font != gageFont[idx])
                txtGageScore[idx].font = gageFont[idx];
        }
        txtGageScore[idx].text = string.Format("{0}", teamScore);
        // Scores of 3 and 1 give widths of 165 and 55. When both are zero, each bar gets half,
        // which is 110.
        gageScore[idx].sizeDelta = new Vector2((maxScore != 0) ? GAGE_FULLSIZE / maxScore * teamScore : GAGE_FULLSIZE / 2, gageScore[idx].sizeDelta.y);
    }

    public void SetInteraction()
    {
        // Clearing the listeners first keeps repeated SetInteraction calls from stacking handlers.
        pauseButton.onClick.RemoveAllListeners();
        pauseButton.onClick.AddListener(() =>
        {
            // Pause is ignored before Ready has set the stage and while a cutscene is showing.
            if (stage == null || stage.isShowCutScene)
                return;

            pauseUI.gameObject.SetActive(true);
        });

        stage.ingameHelper.SetToggle(btnCam, btnStageBack, txtStageLabel, true, false);

        for (int i = 0; i < btnAceChoice.Length; i++)
        {
            // Each closure needs its own copy of the loop index. Otherwise every handler would see
            // the final value.
            int idx = i;
            btnAceChoice[idx].onClick.RemoveAllListeners();
            btnAceChoice[idx].onClick.AddListener(() =>
            {
                // This handler does not check aceIdx, so every click overwrites the choice and
                // sends ACE_SELECT_S again.
                aceIdx = idx;

                stage.PlaySFX(EventStoryStage.STAGE_SFX.clubdance_choice);
                if (onCallbckChangeState != null)
                    onCallbckChangeState(EventStoryStage.CHECK_STATE.ACE_SELECT_S);
            });
        }

        for (int j = 0; j < btnModeChoice.Length; j++)
        {
            int idx = j;
            btnModeChoice[idx].onClick.RemoveAllListeners();
            btnModeChoice[idx].onClick.AddListener(() =>
            {
                if (modeIdx != -1)
                    return;

                // modeIdx receives the list position, while SelectMode and DropButton work with
                // the button index.
                modeIdx = GetPlayModeListIdx(idx);
                SelectMode(idx);
            });
        }
    }

    public void SelectMode(int idx)
    {
        // Stops and clears the looping effect player before the choice sound plays.
        stage.musicStation.sfxPlayer.Stop();
        stage.musicStation.sfxPlayer.loop = false;

        stage.musicStation.sfxPlayer.clip = null;

        stage.PlaySFX(EventStoryStage.STAGE_SFX.clubdance_choice);

        DropButton(btnModeChoice[idx].gameObject);
    }

    


    private void DropButton(GameObject pObj)
    {
        // The grid layout is disabled so it does not fight the drop tweens on the button parents.
        // It is re-enabled once the chosen drop finishes.
        pObj.transform.parent.parent.GetComponent<UnityEngine.UI.GridLayoutGroup>().enabled = false;

        for (int i = 0; i < btnModeChoice.Length; i++)
        {
            int j = i;
            if (pObj == btnModeChoice[j].gameObject)
            {
                // The chosen button drops to y = -10 straight away. After it finishes and a
                // further 0.2 s, the panel hides and PLAYER_CHANGE_S is sent. The other buttons
                // drop after a 0.2 s delay and send nothing.
                LeanTween.moveY(btnModeChoice[j].transform.parent.gameObject, -10, 0.5f)
                    .setEase(LeanTweenType.easeInSine).setOnComplete(() =>
                {
                    LeanTween.delayedCall(0.2f, () =>
                    {
                        btnModeChoice[j].transform.parent.parent.GetComponent<UnityEngine.UI.GridLayoutGroup>().enabled = true;

                        panelMode.gameObject.SetActive(false);

                        if (onCallbckChangeState != null)
                            onCallbckChangeState(EventStoryStage.CHECK_STATE.PLAYER_CHANGE_S);
                    });
                });
            }
            else
            {
                LeanTween.moveY(btnModeChoice[j].transform.parent.gameObject, -10, 0.5f).setEase(LeanTweenType.easeInSine).setDelay(0.2f);
            }
        }
    }

    private void Ani_Title(bool pPlay)
    {
        stage.ingameHelper.Ani_Title(tweenTitle, pPlay);
    }

    /// <summary>
    /// Puts a random non-ace index first, the remaining index in the middle and the ace last. With
    /// pAceIdx 1 and a random pick of 2, the result is [2, 0, 1]. The loop redraws until the pick
    /// differs from the ace.
    /// </summary>
    public List<int> Order_Sort(int pAceIdx)
    {
        List<int> res = new List<int>();

        int aceCurTeam = -1;
        while (aceCurTeam == -1 || aceCurTeam == pAceIdx)
            aceCurTeam = Random.Range(0, 3);

        for (int i = 0; i < 3; i++)
        {
            if (i == aceCurTeam || i == pAceIdx)
                continue;

            res.Add(i);
        }

        res.Insert(0, aceCurTeam);
        res.Add(pAceIdx);

        return res;
    }

    /// <summary>
    /// 팀원 
    /// </summary>
    public void INIT_POOLTHUMB_TEXTURE()
    {
        // Hair and face sprites come from each member's gender and costume fields and are stored
        // at that member's index.
        AvatarController[] avatars = EventStoryForm.EnterTo.myTeam.member;
        for (int i = 0; i < avatars.Length; i++)
        {
            poolMyteamHair[i] = avatarThumb.GetHairData(avatars[i].avatarBase.GetGender(), avatars[i].avatarBase.costume.w);
            poolMyteamThumb[i] = avatarThumb.GetFaceData(avatars[i].avatarBase.GetGender(), avatars[i].avatarBase.costume.f);
        }

        // Enemy icons are loaded from the npc names of the first three event parameters, matched
        // to enemy member indices.
        string[] enemyThres = { EventStoryForm.EnterTo.eventParams[0].npc,
                                EventStoryForm.EnterTo.eventParams[1].npc,
                                EventStoryForm.EnterTo.eventParams[2].npc };

        for (int i = 0; i < EventStoryForm.EnterTo.enemyTeam.member.Length; i++)
        {
            poolThumb[i] = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.npc, enemyThres[i]));
        }
    }

    public void UPDATE_THUMB_TEXTURE()
    {
        int i = 0;
        // The current round's indices choose both the stage's own avatar and its enemy avatar
        // along with their thumbnails. SetDefenseParent runs after each assignment.
        i = myTeamIdx[playIdx];
        stage.ownAvatar = EventStoryForm.EnterTo.myTeam.member[i];

        avatarThumb.SetAvatarData(poolMyteamHair[i], poolMyteamThumb[i]);
        stage.avatarMgr.SetDefenseParent(true);

        i = enemyTeamIdx[playIdx];

        stage.enemyAvatar = EventStoryForm.EnterTo.enemyTeam.member[i];
        imgEnemyThumb.sprite = poolThumb[i];
        stage.avatarMgr.SetDefenseParent(false);
    }

    public void SetChabo(int pCurrentChabo)
    {
        currentChabo = pCurrentChabo;
        if (!objChaboCount.activeSelf)
            SetActiveChaboCount(true);
        // Shows played chabo against the mode's total. With currentChabo 70, huddle 40 and a mode
        // total of 48, it reads 30 / 48.
        txtChaboCount.text = string.Format("<size=24>{0}</size> / <size=18>{1}</size>", GetCurrentPlayChabo(), GetCurrentTotalChabo());
    }

    public void UpdateSignBoard(EventStoryStage.SIGN_STATE pSign, bool pActive)
    {
        switch (pSign)
        {
            case EventStoryStage.SIGN_STATE.ACE_BATTLE:
                objSignAceBattle.SetActive(pActive);
                break;
            case EventStoryStage.SIGN_STATE.WARNING_ATTACK:
                objSignWarningAttack.SetActive(pActive);
                break;
            case EventStoryStage.SIGN_STATE.TEAM_WORK:
                // Stopping and restarting by name lets a repeated sign begin its 1.5 s display
                // again. Name-based stopping works only because the coroutine is started by name.
                StopCoroutine("ShowTeamWork");
                StartCoroutine("ShowTeamWork");
                break;
            default:
                break;
        }
    }

    public IEnumerator ShowTeamWork()
    {
        objSignTeamWork.SetActive(true);
        txtTeamWork.text = string.Format("({0}/{1})", EventStoryForm.EnterTo.curDefenseCount, EventStoryForm.EnterTo.defenseCount);
        stage.avatarMgr.PlayTeamWork();
        yield return WaitSecond.Get(1.5f);
        objSignTeamWork.SetActive(false);
    }

    public void UpdateState()
    {
        // 이 파트에서 재생 상태 판단해서 넘길지 결정
        if (stage.musicStation.isFinish && stage.musicStation.finishStep >= 0)
            return;

        // In the second battle or the ace battle, a lead of 30 or more by either side jumps
        // straight to round 3, which ends the game.
        if ((stage.curState == EventStoryStage.CHECK_STATE.SECOND_BATTLE || stage.curState == EventStoryStage.CHECK_STATE.ACE_BATTLE)
            && (GetScoreOver(30) || GetScoreOver(30, false)))
        {
            playIdx = 3;
        }
        else
        {
            // Otherwise the round advances only once currentChabo reaches the huddle count plus
            // the mode length. With huddle 40 and length 48, a count of 87 returns and 88
            // advances.
            if (GetCurrentTotalChabo() + stage.musicStation.huddleChabo > currentChabo)
                return;

            playIdx++;
        }

        if (onCallbckChangeState != null)
        {
            if (playIdx == 3)
                onCallbckChangeState(EventStoryStage.CHECK_STATE.GAME_END);
            else
                onCallbckChangeState(EventStoryStage.CHECK_STATE.PLAYER_CHANGE);
        }

        // This runs after the callback, so it adds the chabo count of whatever curPlayMode holds
        // once the callback returns.
        stage.musicStation.AddHuddleChabo(stage.musicStation.modeChaboAndMadiDic[stage.curPlayMode].chaboCnt);
    }

    #region ChaboCount

    /// <summary>
    /// Modes missing from the dictionary are skipped here, unlike GetCurrentTotalChabo, which
    /// indexes the dictionary directly.
    /// </summary>
    public int GetTotalChabo(List<EventStoryStage.PLAY_MODE> pTargetPlayModeList){
        int length = 0;
        for (int i = 0; i < pTargetPlayModeList.Count; i++){
            if (stage.musicStation.modeChaboAndMadiDic.ContainsKey(pTargetPlayModeList[i])) {
                length += stage.musicStation.modeChaboAndMadiDic[pTargetPlayModeList[i]].chaboCnt;
            }
        }
        return length;
    }

    public int GetCurrentTotalChabo() {
        EventStoryStage.PLAY_MODE pCurMode = stage.curPlayMode;
        return stage.musicStation.modeChaboAndMadiDic[pCurMode].chaboCnt;
    }

    public int GetCurrentPlayChabo() {
        return currentChabo - stage.musicStation.huddleChabo;
    }

    #endregion

    #region Util

    /// <summary>
    /// Rotates the list to start at the stage UI manager's playIdx. For [a, b, c] and index 1, the
    /// result is [b, c, a].
    /// </summary>
    public List<int> GetChangePosition(List<int> target)
    {
        var res = new List<int>();

        for(int i = stage.uiMgr.playIdx; i < target.Count; i++)
        {
            res.Add(target[i]);
        }

        res.AddRange(target.GetRange(0, stage.uiMgr.playIdx));

        return res;
    }

    #endregion
    #region Effect

    public void ShowFinish()
    {
        // FinishFX 나오는 시점이랑 HUD판정 나오는 시점이랑 따로인듯 하여 BullsEye 판정연출이랑 묶어둠...
        stage.ingameHelper.SHOW_FINISH_FX(finishShow, true, true, !MusicStation.isFever);
    }

    public void HideFinish()
    {
        stage.ingameHelper.SHOW_FINISH_FX(finishShow, true, false, !MusicStation.isFever);
    }

    public void ShowFever()
    {
        // Starting the coroutine by name lets HideFever stop it during the 0.8 s wait, before the
        // fever effect appears.
        StartCoroutine("ShowFeverMode");
    }

    IEnumerator ShowFeverMode()
    {
        yield return WaitSecond.Get(0.8f);

        stage.ingameHelper.ActiveFeverMode(feverShow, true);
        stage.PlaySFX(EventStoryStage.STAGE_SFX.ingame_fever);

        ShowBarHighlight();
    }

    public void HideFever()
    {
        StopCoroutine("ShowFeverMode");
        stage.ingameHelper.ActiveFeverMode(feverShow, false);
    }

    private void ShowBarHighlight()
    {
        // The bar highlight is skipped entirely while defense is on.
        if(MusicStation_Defender.isDenfenceOn)
            return;

        StartCoroutine(stage.ingameHelper.ShowBarHighlight(new GameObject[] {hpBar[2].gameObject, feverBar[1].gameObject, feverBar[2].gameObject },
            null, stage.musicStation, null, new GameObject[] { showtimeBackEffect.gameObject }));
    }



#endregion

    }
