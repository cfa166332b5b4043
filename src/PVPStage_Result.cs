/*
 * Shows the end-of-match result panel for networked play: the local player's rewards, an animated
 * exp bar, the ranking rows and a couple-request prompt. Show is the entry point: it activates the
 * panel, fills the music and mode text and hands the buff values to resultBuff. It then starts
 * coroutines that reveal reward numbers one by one and animate the exp bar, while a stage-mode
 * switch picks the ranking layout. The ranking methods store the players in netPlayers for the
 * row-filling helpers. The PVP couple path and the club path then start ShowCoupleAlert with a
 * type code from -1 to 3, and OnExit restores time scale before leaving for the tournament or room
 * page.
 */
using GameLib;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PVPStage_Result : MonoBehaviour
{
    /// <summary>
    /// Number of rank rows walked in PVP modes, so resultRank needs at least six entries.
    /// </summary>
    static readonly int MAX_RESULT_6 = 6;
    /// <summary>
    /// Number of rank rows walked in club and battle-party modes.
    /// </summary>
    static readonly int MAX_RESULT_4 = 4;

    // Index of each bonus in the order PVPStage_Result_Buff.Show lays them out.
    public enum BUFF_KIND { EXP, DEN, CP, JEWEL, BP }

    /// <summary>
    /// Index 0 is used outside tournaments and index 1 in tournaments; neither is applied unless
    /// the array holds at least two sprites.
    /// </summary>
    public Sprite[] sprRewardBgs;
    public Image imgRewardBg;
    public Image titleMark;
    public Image titleMarkRankNum;
    public Image[] scoreTitleEx1;               // 0: Standard or Beatup, 1: Bubble

    public Image slBeforeExp;
    public Image slAfterExp;
    public Text txtLevel;
    public Text txtLevelRatio;
    public Text txtExp;
    public Text txtDen;

    public Text txtBP;
    public Text txtCP;
    public Text txtTmPoint;
    /// <summary>
    /// ShowOwnRank matches each icon by index to the pet, DJ box, kiss, sync perfect and VIP room
    /// flags, in that order.
    /// </summary>
    public Image[] bonusConditionIcons;         // 0: Pet, 1: DJ, 2: Kiss, 3: Sync
    public PVPStage_Result_Rank[] resultRank;
    public PVPStage_Result_Buff resultBuff;

    public GameObject alert_couple;
    public Button btn_couple;

    public Text alertCoupleTxt;
    public RectTransform rectTrans;

    public Text txtMode;
    public Text txtPhase;
    public Text txtMusicTitle;
    public Text txtMusicBpm;
    /// <summary>
    /// Filled by the mode-specific rank methods and then read by ShowPVPRank,
    /// ShowClubRank(ClubStage) and ShowBattleRank(BattlePartyStage).
    /// </summary>
    public NetPlayer[] netPlayers;

    /// <summary>
    /// Resets every reward field to zero or empty placeholders, so nothing from the prefab shows
    /// before the coroutines started by Show fill it in.
    /// </summary>
    void Awake()
    {
        // The panel starts 450 units below its resting place; the slide-in in each rank method
        // brings it up to 0.
        GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, -450.0f);

        this.slBeforeExp.fillAmount = 0.0f;
        this.slAfterExp.fillAmount = 0.0f;

        if (this.txtTmPoint != null)
        {
            this.txtTmPoint.text = string.Empty;
        }

        this.txtLevel.text = string.Format("Lv.{0}", 0);
        this.txtLevelRatio.text = string.Format("({0}%)", 0);
        this.txtExp.text = string.Format("{0}<color='#22FF22'> +{1}</color>", 0, 0);
        this.txtDen.text = string.Format("{0}<color='#22FF22'> +{1}</color>", 0, 0);
        this.txtBP.text = string.Empty;
        this.txtCP.text = string.Empty;
    }

    /// <summary>
    /// ShowOwnRank and ShowOwnLev start in the same frame and run side by side; the exp bar waits
    /// 1.25 s, so it starts after the first reward rows appear.
    /// </summary>
    public void Show(int pRank, int pDen, int pBonusDen, int pExp, int pBonusExp, int pBeforeLevel, int pBeforeExp, int pBeforeMaxExp, int pAfterLevel, int pAfterExp, int pAfterMaxExp, NetPlayer pMyNetPlayer, NetPlayer[] pNetPlayers, int pBattlePoint, int pCouplePoint, int pApplyPet, int pApplyDJBox, int pApplyKiss, int pSyncPerfect, int pBonusCP, int pBuffExp, int pBuffDen, int pBuffJewel, int pBuffCP, int pBuffBP, int pBonusBP, int pVIPRoom)
    {
        this.gameObject.SetActive(true);
        this.ShowMusicInformation();
        this.resultBuff.Show(pBuffExp, pBuffDen, pBuffCP, pBuffJewel, pBuffBP);

        base.StartCoroutine(this.ShowOwnRank(pRank, pDen, pBonusDen, pExp, pBonusExp, pBattlePoint, pCouplePoint, pApplyPet, pApplyDJBox, pApplyKiss, pSyncPerfect, pBonusCP, pBonusBP, pVIPRoom));
        base.StartCoroutine(this.ShowOwnLev(pExp, pBonusExp, pBeforeLevel, pBeforeExp, pBeforeMaxExp, pAfterLevel, pAfterExp, pAfterMaxExp));

        // Modes without their own case, couple mode included, use the PVP ranking layout.
        switch (BaseStageForm<NetStageForm>.EnterTo.stageMode)
        {
            default:
                this.ShowBaseRank(pNetPlayers);
                break;
            case NetStageForm.STAGE_MODE.CLUB:
                this.ShowClubRank(pNetPlayers);
                break;
            case NetStageForm.STAGE_MODE.BATTLE_PARTY:
            case NetStageForm.STAGE_MODE.FAM_BATTLE_PARTY:
            case NetStageForm.STAGE_MODE.COUPLE_BATTLE_PARTY:
                base.StartCoroutine(ShowBattleRank(pNetPlayers));
                break;
        }
    }

    /// <summary>
    /// Looks up the scene's MusicStation to build the note level, song title, BPM and mode name; a
    /// station must be present or the first access fails.
    /// </summary>
    void ShowMusicInformation()
    {
        // 노트 타입
        string phaseTxt = string.Empty;
        MusicStation musicStation = FindObjectOfType<MusicStation>();

        switch (musicStation.musicstationControlMode)
        {
            default:
                {
                    phaseTxt = "???";
                }
                break;

            case MUSICSTATION_CONTROLL_MODE.STANDARD:
                {
                    // The level is padded to two digits, so modeLevel 3 gives the key
                    // "pvp_gameroom_setting_notelevel_03".
                    phaseTxt = NetTable.GetUITxt(string.Format("pvp_gameroom_setting_notelevel_{0:D2}", BaseStageForm<NetStageForm>.EnterTo.modeLevel));
                }
                break;
            case MUSICSTATION_CONTROLL_MODE.BUBBLE:
                {
                    phaseTxt = NetTable.GetUITxt(string.Format("pvp_gameroom_setting_notelevel_b_{0:D2}", BaseStageForm<NetStageForm>.EnterTo.modeLevel));
                }
                break;

            case MUSICSTATION_CONTROLL_MODE.BEATUP:
                {
                    phaseTxt = NetTable.GetUITxt(string.Format("pvp_gameroom_setting_notelevel_t_{0:D2}", BaseStageForm<NetStageForm>.EnterTo.modeLevel));
                }
                break;
        }


        this.txtPhase.text = phaseTxt;
        this.txtMusicTitle.text = musicStation.musicInfo.songname;
        // The BPM is rounded to the nearest integer, so 127.6 shows as "128BPM".
        this.txtMusicBpm.text = string.Format("{0}BPM", Mathf.RoundToInt(musicStation.musicInfo.bpm));

        // 게임 모드명
        string gameModeTxt = "???";

        switch (BaseStageForm<NetStageForm>.EnterTo.stageMode)
        {
            default:
                // The classic rule is tested first, so it wins over the bubble and beatup names.
                gameModeTxt = musicStation.isClassicRule            ? "pvp_gamemode_09"
                            : musicStation.musicstationControlMode == MUSICSTATION_CONTROLL_MODE.BUBBLE     ? "pvp_gamemode_03"
                            : musicStation.musicstationControlMode == MUSICSTATION_CONTROLL_MODE.BEATUP   ? "pvp_gamemode_10"
                            : "pvp_gamemode_01";
                break;

            case NetStageForm.STAGE_MODE.COUPLE:
                gameModeTxt = "pvp_gamemode_02";
                break;

            case NetStageForm.STAGE_MODE.CLUB:
                gameModeTxt = "pvp_gamemode_04";
                break;

            case NetStageForm.STAGE_MODE.BATTLE_PARTY:
            case NetStageForm.STAGE_MODE.FAM_BATTLE_PARTY:
            case NetStageForm.STAGE_MODE.COUPLE_BATTLE_PARTY:
                gameModeTxt = "pvp_gamemode_05";
                break;
        }

        this.txtMode.text = NetTable.GetUITxt(gameModeTxt);
    }

    /// <summary>
    /// baseText, bonusText and colorText are index-aligned: 0 exp, 1 den, 2 battle point with its
    /// bonus, 3 couple point with its bonus CP.
    /// </summary>
    IEnumerator ShowOwnRank(int pRank, int pDen, int pBonusDen, int pExp, int pBonusExp, int pBattlePoint, int pCouplePoint, int pApplyPet, int pApplyDJBox, int pApplyKiss, int pSyncPerfect, int pBonusCP, int pBonusBP, int pVIPRoom)
    {
        int[] baseText = new int[] { pExp, pDen, pBattlePoint, pCouplePoint };
        int[] bonusText = new int[] { pBonusExp, pBonusDen, pBonusBP, pBonusCP };
        string[] colorText = new string[]
        {
            "<color='#22FF22'>+{0}</color>",
            "<color='#f7941d'>+{0}</color>",
            "<color='#00cafd'>+{0}</color>",
            "<color='#fa5c5c'>+{0}</color>"
        };

        // In tournaments only exp and den are written, so BP and CP keep the empty text set in
        // Awake.
        Text[] desTexts = (BaseStageForm<NetStageForm>.EnterTo.isTournamentMode)
                        ? new Text[2] { this.txtExp, this.txtDen }
                        : new Text[4] { this.txtExp, this.txtDen, this.txtBP, this.txtCP };

        // Add sequence
        for (int i = 0; i < desTexts.Length; ++i)
        {
            // Each row waits 0.3 s before it appears, so four rows take about 1.2 s in all.
            yield return WaitSecond.Get(0.3f);

            int jj = i;
            // A bonus of zero or less adds no suffix; exp 120 with bonus 30 shows "120" in white
            // followed by "+30" in green.
            string addTxt = (bonusText[jj] > 0) ? string.Format("<size=22>" + colorText[jj] + "</size>", bonusText[jj]) : string.Empty;
            desTexts[jj].text = string.Format("<size=24><color='#ffffff'>{0}</color></size> {1}", baseText[jj], addTxt);
        }

        if (BaseStageForm<NetStageForm>.EnterTo.isTournamentMode && this.txtTmPoint != null)
        {
            // The tournament point reuses the battle point and shows "-" when it is zero or
            // negative.
            this.txtTmPoint.text = (pBattlePoint > 0) ? string.Format("<size=24><color='#ffffff'>{0}</color></size>", pBattlePoint) : "-";
        }

        int[] applyCondition = new int[] { pApplyPet, pApplyDJBox, pApplyKiss, pSyncPerfect, pVIPRoom };
        for (int i = 0; i < this.bonusConditionIcons.Length; ++i)
        {
            this.bonusConditionIcons[i].gameObject.SetActive((applyCondition[i] > 0));
        }

        if (this.imgRewardBg != null && sprRewardBgs != null && sprRewardBgs.Length > 1)
        {
            this.imgRewardBg.sprite = BaseStageForm<NetStageForm>.EnterTo.isTournamentMode ? sprRewardBgs[1] : sprRewardBgs[0];
        }

        yield break;
    }

    /// <summary>
    /// Animates the exp bar from the old exp to the new one, with at most one level-up wrap, and
    /// then snaps to the final values.
    /// </summary>
    IEnumerator ShowOwnLev(int pExp, int pBonusExp, int pBeforeLevel, int pBeforeExp, int pBeforeMaxExp, int pAfterLevel, int pAfterExp, int pAfterMaxExp)
    {
        yield return WaitSecond.Get(1.25f);

        // The shown percentage comes from the after values: 250 of 1000 gives 25. Zero exp gives 0
        // without dividing.
        float levelRatio = (pAfterExp != 0) ? (float)pAfterExp / (float)pAfterMaxExp * 100f : 0f;
        // A tiny nonzero ratio is raised to 0.01, so the "##0.##" format cannot print it as 0.
        levelRatio = (levelRatio > 0 && levelRatio < 0.01f) ? 0.01f : levelRatio;
        this.txtLevelRatio.text = string.Format("({0:##0.##}%)", levelRatio);
        this.txtLevel.text = string.Format("Lv.{0}", pBeforeLevel);

        // Both bars start at the old fill, so the before bar marks the old exp while the after bar
        // grows past it.
        this.slBeforeExp.fillAmount = (float)pBeforeExp / (float)pBeforeMaxExp;
        this.slAfterExp.fillAmount = (float)pBeforeExp / (float)pBeforeMaxExp;

        float fillRatio = (float)pBeforeExp;
        float maxExp = (float)pBeforeMaxExp;
        int level = pBeforeLevel;
        // The total gain is split into 40 equal steps, so a gain of 200 moves 5 exp per step,
        // roughly 0.8 s at 0.02 s a step.
        float addExpRate = (float)(pExp + pBonusExp) / (40f);
        this.txtLevel.text = string.Format("Lv.{0}", level);
        bool chkUpgrade = false;
        float tmpFillRatio = 0f;

        // tmpFillRatio counts the exp added so far; a total gain of zero skips the loop entirely.
        while (tmpFillRatio < (pExp + pBonusExp))
        {
            fillRatio += addExpRate;
            // Only the first overflow wraps. From 900 of 1000 plus 150, the step reaching 1005
            // becomes 5 over pAfterMaxExp and shows pAfterLevel.
            if (!chkUpgrade && fillRatio > pBeforeMaxExp)
            {
                maxExp = pAfterMaxExp;
                fillRatio = fillRatio - pBeforeMaxExp;
                this.txtLevel.text = string.Format("Lv.{0}", level = pAfterLevel);
                chkUpgrade = true;
                // After a level-up the old-level marker bar no longer applies, so it is hidden.
                this.slBeforeExp.gameObject.SetActive(false);
            }

            this.slAfterExp.fillAmount = fillRatio / maxExp;
            yield return WaitSecond.Get(0.02f);
            tmpFillRatio += addExpRate;
        }

        {
            // The final fill comes from the server's after values, so any drift from the float
            // steps is dropped.
            this.slAfterExp.fillAmount = (float)pAfterExp / (float)pAfterMaxExp;
        }
    }

    void ShowBaseRank(NetPlayer[] pNetPlayers)
    {
        System.Action<float> value = delegate (float pValue) { UpdatePosition(pValue); };

        PVPStages pvpStage = FindObjectOfType<PVPStages>();
        netPlayers = pNetPlayers;

        // Beatup shows neither score title; the other control modes show the bubble title or the
        // standard one.
        if (pvpStage.musicStation.musicstationControlMode == MUSICSTATION_CONTROLL_MODE.BEATUP)
        {
            this.scoreTitleEx1[0].gameObject.SetActive(false);
            this.scoreTitleEx1[1].gameObject.SetActive(false);
        }
        else
        {
            int idx = (pvpStage.musicStation.musicstationControlMode == MUSICSTATION_CONTROLL_MODE.BUBBLE) ? 1 : 0;
            this.scoreTitleEx1[idx].gameObject.SetActive(true);
        }

        ShowPVPRank(pvpStage);

        // Tweens the panel from -450 to 0 over 0.1667 s through UpdatePosition, then plays stage
        // sound 4 if the stage still exists.
        LeanTween.value(this.gameObject, value, -450f, 0f, 0.1667f).setOnComplete(()=>
            {
                if (pvpStage != null)
                {
                    pvpStage.PlaySFX(4);
                }
            });
    }

    // Update Position
    void UpdatePosition(float pValue)
    {
        // This moves the rectTrans field, while Awake and the battle-party slide set this object's
        // own RectTransform.
        this.rectTrans.anchoredPosition = Vector2.zero.SetY(pValue);
    }

    /// <summary>
    /// Club layout: up to four personal ranks, the bubble or standard score title, the same
    /// slide-in as PVP and the club result sound.
    /// </summary>
    void ShowClubRank(NetPlayer[] pNetPlayers)
    {
        ClubStage clubStage = FindObjectOfType<ClubStage>();
        netPlayers = pNetPlayers;

        int idx = (clubStage.musicStation.musicstationControlMode == MUSICSTATION_CONTROLL_MODE.BUBBLE) ? 1 : 0;
        scoreTitleEx1[idx].gameObject.SetActive(true);

        this.ShowClubRank(clubStage);
        LeanTween.value(this.gameObject, (value) => { UpdatePosition(value); }, -450f, 0f, 0.1667f).setOnComplete(()=>
            {
                if(clubStage != null)
                {
                    clubStage.PlaySFX(ClubStage.STAGE_SFX.ingame_result_score);
                }
            });

    }

    /// <summary>
    /// Runs as a coroutine so the slide can advance 50 units per frame: from -450 to 0 that is ten
    /// positions, the last one exactly 0.
    /// </summary>
    IEnumerator ShowBattleRank(NetPlayer[] pNetPlayers)
    {
        BattlePartyStage battlePartyStage = FindObjectOfType<BattlePartyStage>();
        netPlayers = pNetPlayers;

        int idx = (battlePartyStage.musicStation.musicstationControlMode == MUSICSTATION_CONTROLL_MODE.BUBBLE) ? 1 : 0;
        scoreTitleEx1[idx].gameObject.SetActive(true);

        ShowBattleRank(battlePartyStage);

        float pos = -450f;
        while (pos <= 0)
        {
            this.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, pos);
            yield return WaitSecond.EndOfFrame;
            pos += 50f;
        }

        if (battlePartyStage != null)
        {
            battlePartyStage.PlaySFX(4);
        }

        yield return 0;
    }

    /// <summary>
    /// Fills up to six rows. In couple and team modes the rank grows each time a row's group
    /// differs from the row above, so groups A, A, B give ranks 1, 1, 2 and member counts 1, 2, 1.
    /// </summary>
    void ShowPVPRank(PVPStages pvpStage)
    {
        int rank = 0;
        int memberCount = 0;
        NET_PLAYER_GROUP pGroup = NET_PLAYER_GROUP.TEAM_D;

        for (int i = 0; i < MAX_RESULT_6; ++i)
        {
            if (netPlayers.Length <= i)
            {
                resultRank[i].Hide();
                continue;
            }

            if (netPlayers[i].group != pGroup)
            {
                pGroup = netPlayers[i].group;
                rank++;
                memberCount = 1;
            }
            else
            {
                memberCount++;
            }

            if (pvpStage.avatarCtrl.IsModeCouple)
            {
                resultRank[i].SetCoupleRank(rank, memberCount, netPlayers[i], netPlayers[i].ID == pvpStage.myPlayer.ID);
            }
            else if (pvpStage.avatarCtrl.IsModeVersusTeam)
            {
                resultRank[i].SetTeamRank(rank, memberCount, netPlayers[i], netPlayers[i].ID == pvpStage.myPlayer.ID);
            }
            else
            {
                // Personal rank is the row position plus one, so netPlayers must already be in
                // rank order.
                resultRank[i].SetPersonalRank(i + 1, netPlayers[i], netPlayers[i].ID == pvpStage.myPlayer.ID, pvpStage.musicStation.musicstationControlMode == MUSICSTATION_CONTROLL_MODE.BEATUP);
            }
        }

        // Only couple mode goes on to the couple prompt.
        if (!pvpStage.avatarCtrl.IsModeCouple)
        {
            return;
        }

        string coupleNick = string.Empty;
        long id = -1;

        // -1 means the local avatar is already in a couple, which makes ShowCoupleAlert hide the
        // alert.
        int cType = pvpStage.myPlayer.avatarController.avatarBase.GetIsCouple() ? -1 : 0;
        if (cType > -1)
        {
            List<NetPlayer> player = new List<NetPlayer>(netPlayers);

            int idx = -1;
            for (int i = 0; i < player.Count; ++i)
            {
                // The partner is the first other user in the same group; a player with no such
                // teammate keeps type 0 and an empty nickname.
                if (player[i].group == pvpStage.myPlayer.group
                && player[i].user_seq != pvpStage.myPlayer.user_seq)
                {
                    idx = i;
                    break;
                }
            }

            if (idx > -1)
            {
                // 1 means the partner is already in a couple; 0 leaves the sync check below to
                // decide.
                cType = player[idx].avatarController.avatarBase.GetIsCouple() ? 1 : 0;
                coupleNick = player[idx].avatarController.avatarBase.GetNickname();
                id = player[idx].user_seq;
            }

            if (cType == 0)
            {
                // Any group other than team A or team B reads team C's sync perfect count.
                int syncPerfect = (pvpStage.myPlayer.group == NET_PLAYER_GROUP.TEAM_A) ? pvpStage.avatarCtrl.GetSyncPerfect_A
                                : (pvpStage.myPlayer.group == NET_PLAYER_GROUP.TEAM_B) ? pvpStage.avatarCtrl.GetSyncPerfect_B
                                : pvpStage.avatarCtrl.GetSyncPerfect_C;
                // Five or more sync perfects give type 2, the only case that enables the couple
                // request button.
                cType = (syncPerfect >= 5) ? 2 : 0;
            }
        }

        base.StartCoroutine(this.ShowCoupleAlert(cType, coupleNick, id));
    }

    /// <summary>
    /// Club version of the rank and couple check. Here a negative gameCouple on the local player
    /// gives type 3 and skips the partner search.
    /// </summary>
    void ShowClubRank(ClubStage clubStage)
    {
        for (int i = 0; i < MAX_RESULT_4; ++i)
        {
            if (netPlayers.Length > i)
            {
                resultRank[i].SetPersonalRank(i + 1, netPlayers[i], netPlayers[i].ID == clubStage.myPlayer.ID, false);
            }
            else
            {
                resultRank[i].Hide();
            }
        }

        int idx = -1;
        string coupleNick = string.Empty;
        long id = -1;

        int cType = clubStage.myPlayer.avatarController.avatarBase.GetIsCouple() ? -1 : 0;
        if (cType > -1)
        {
            if (clubStage.myPlayer.gameCouple < 0)
            {
                cType = 3;
            }
            else
            {
                List<NetPlayer> player = new List<NetPlayer>(netPlayers);

                for (int i = 0; i < player.Count; ++i)
                {
                    if (player[i].group == clubStage.myPlayer.group
                      && player[i].user_seq != clubStage.myPlayer.user_seq)
                    {
                        idx = i;
                        break;
                    }
                }
                if (idx > -1)
                {
                    cType = player[idx].avatarController.avatarBase.GetIsCouple() ? 1 : 0;
                    coupleNick = player[idx].avatarController.avatarBase.GetNickname();
                    id = player[idx].user_seq;
                }

                if (cType == 0)
                {
                    // The club check reads one SyncPerfect count from avatarMgr rather than a
                    // per-team value.
                    cType = (clubStage.avatarMgr.SyncPerfect >= 5) ? 2 : 0;
                }
            }
        }

        base.StartCoroutine(this.ShowCoupleAlert(cType, coupleNick, id));
    }

    /// <summary>
    /// Every filled row gets rank 1, and no couple prompt is started in this mode.
    /// </summary>
    void ShowBattleRank(BattlePartyStage pStage)
    {
        for (int i = 0; i < MAX_RESULT_4; ++i)
        {
            if (netPlayers.Length > i)
            {
                resultRank[i].SetPersonalRank(1, netPlayers[i], netPlayers[i].ID == pStage.myPlayer.ID, false);
            }
            else
            {
                resultRank[i].Hide();
            }
        }
    }

    /// <summary>
    /// pType: -1 hides the alert, 0 and 1 and 3 show notice text only, and 2 shows the request text
    /// and wires the button to pID. Other values show the alert with unchanged text.
    /// </summary>
    IEnumerator ShowCoupleAlert(int pType, string pNick, long pID)
    {
        yield return WaitSecond.Get(1.0f);

        // The button starts disabled for every type, and only type 2 turns it back on.
        this.btn_couple.interactable = false;
        switch (pType)
        {
            case -1:
                this.alert_couple.SetActive(false);
                yield break;

            case 0:
                this.alertCoupleTxt.text = NetTable.GetUITxt("result_couple_notice_not_01");
                break;

            case 1:
                this.alertCoupleTxt.text = string.Format(NetTable.GetUITxt("result_couple_notice_not_02"), pNick);
                break;

            case 2:
                this.alertCoupleTxt.text = string.Format(NetTable.GetUITxt("result_couple_notice"), pNick);
                btn_couple.interactable = true;

                // Old listeners are cleared first, so showing the alert again does not stack a
                // second request.
                this.btn_couple.onClick.RemoveAllListeners();
                this.btn_couple.onClick.AddListener( () => 
                    {
                        NetUDPController.Instance.mainHandler.chat.RequestCouple (pID);
                        // The button is disabled after one click, so one couple request goes out
                        // per click.
                        btn_couple.interactable = false;
                    });
                break;

            case 3:
                this.alertCoupleTxt.text = NetTable.GetUITxt("result_couple_notice_not_03");

                break;
        }
        this.alert_couple.SetActive(true);

        // Slides the alert to (320, -15) over 0.5 s with sine easing.
        LeanTween.move(alert_couple.GetComponent<RectTransform>(), new Vector3(320f, -15.0f, 0f), 0.5f).setEase(LeanTweenType.easeInOutSine);
        yield break;
    }

    /// <summary>
    /// Leaves the result screen: restores normal time scale, records the finish mode and changes
    /// page.
    /// </summary>
    public void OnExit()
	{
		try
		{
			Time.timeScale = 1f;

			// A finished match, in a room or in a tournament, ends as a clear.
			GameLib.DynamicEnvironment.SetFinishMode(GameLib.UIHelper.GameMode.PVP_CLEAR);
			
			if (BaseStageForm<NetStageForm>.EnterTo.isTournamentMode)
			{
				// The loader stays visible until the tournament-enter response arrives and its
				// callback hides it.
				UISceneController.Instance.TCPLoader(true);
				NetManager.ReqTournamentEnter(1, delegate
				{
					UISceneController.Instance.TCPLoader(false);
					UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_TOURNAMENT, false, true, false);
				});

				// Returns so a tournament exit never also opens the game-room page.
				return;
			}

			UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_GAMEROOM, false, true, false);
		}
		catch(System.Exception)
		{
		}
	}
}
