/*
 * Runs the ready screen that comes before a fam battle stage. It shows the stage name, the capture
 * split between the two sides, fixed reward amounts, the tempo range of a randomly picked song,
 * the remaining entry count and five NPC icons. It then sends a ready request, fills the static
 * FamStageForm.EnterTo and changes to the FamStage scene. OnEnter must come first, because it
 * activates the object, binds the buttons and lets InitData start its coroutine. InitData then
 * stores stageParam and bBlueFam, which the update helpers and OnPlay read later. Each network
 * call shows the TCP loader and hides it again when its callback runs.
 */
using GameLib;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using static GameLib.NetData;
using static UISceneController;

public class MainUIFamBattleReady : UIBaseState
{
    public Text txtStageName;

    public Text txtMode;

    public Text txtMusicName;

    public Text txtRewardDn;

    public Text txtRewardFc;

    public Text txtRewardCon;

    public Text txtCapture;

    public Text txtLeft;

    public Text txtRight;

    public Text txtRemain;

    public Text txtAutoRemain;

    public Image imageFilled;

    public Button btnQuality;

    public Button btnPlay;

    public Button btnRemainAdd;

    public Image[] imgNpcs;

    public Toggle toggleAuto;


    /// <summary>
    /// Set only by InitData. Every update helper and OnPlay dereference it, so they need InitData
    /// to have run first.
    /// </summary>
    private FamStageParam stageParam = null;
    /// <summary>
    /// Picked at random in UpdateMusicInfo. It stays null when no song fits the stage's tempo
    /// range, and OnPlay then returns without doing anything.
    /// </summary>
    private MusicParam musicInfo = null;

    /// <summary>
    /// The player's side. OnPlay copies it into FamStageForm.isBlueCamp.
    /// </summary>
    private bool bBlueFam = false;

    /// <summary>
    /// A format key filled with the stage number, so stage 3 gives "fam_battle_ready_area_3".
    /// </summary>
    private readonly string STAGE_NAME_KEY = "fam_battle_ready_area_{0}";

    public override void OnEnter()
    {
        // Unity cannot start a coroutine on an inactive object, so activation has to happen before
        // InitData starts AutoTimer.
        gameObject.SetActive(true);

        // Listeners are rebound on every entry. Each control is cleared first so that repeated
        // entries don't stack handlers.
        SetInteraction();
    }

    public override void OnLeave()
    {
        // Deactivating the GameObject also stops any running AutoTimer coroutine.
        gameObject.SetActive(false);
    }

    private void SetInteraction()
    {
        btnQuality.onClick.RemoveAllListeners();
        btnQuality.onClick.AddListener(() =>
         {
             PopPvpSetEffectQuality popup = PopupManager.Instance.OpenPopup<PopPvpSetEffectQuality>();
             popup.InitQualityMode(UIHelper.QualityMode.FAM);
         });

        btnPlay.onClick.RemoveAllListeners();
        btnPlay.onClick.AddListener(OnPlay);

        btnRemainAdd.onClick.RemoveAllListeners();
        btnRemainAdd.onClick.AddListener(ReqResetPrice);

        toggleAuto.onValueChanged.RemoveAllListeners();
        toggleAuto.onValueChanged.AddListener((pOn) =>
        {
            // Turning the toggle on with no auto time left shows a notice and forces it back off.
            // That reset fires this handler again with pOn false and time still at or below zero,
            // so neither branch runs and there is no loop.
            if (pOn && NetManager.UseableAutoTime <= 0)
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                   AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f),
                   NetTable.GetUITxt("autokeynote_gameroom_02"),
                   32, "message_btn_confirm", "message_btn_cancel"),
                   null);
                toggleAuto.isOn = false;
                return;
            }
            else if (!pOn && NetManager.UseableAutoTime > 0)
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                   AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f),
                   NetTable.GetUITxt("autokeynote_gameroom_01"),
                   32, "message_btn_confirm", "message_btn_cancel"),
                   null);
                return;
            }
        });
    }

    /// <summary>
    /// pBluePt and pRedPt are the two sides' capture points, pWinFamNm is the name shown as
    /// leading, and pRemainCnt is the number of entries left.
    /// </summary>
    public void InitData(bool pMeBlueFam, string pWinFamNm, int pBluePt, int pRedPt, int pRemainCnt, FamStageParam pParam)
    {
        stageParam = pParam;
        bBlueFam = pMeBlueFam;

        string stagetitle = string.Format(STAGE_NAME_KEY, stageParam.stage);
        txtStageName.text = NetTable.GetUITxt(stagetitle);

        UpdateCaptured(pBluePt, pRedPt, pWinFamNm);
        UpdateRewardInfo();
        UpdateMusicInfo();
        UpdateRemain(pRemainCnt);
        UpdateNpcInfo();

        // Setting toggleAuto.isOn here also fires the toggle handler. The value always matches
        // UseableAutoTime, though, so neither alert branch can trigger.
        CheckAutoStatus();
        StartCoroutine(AutoTimer());
    }

    private void CheckAutoStatus()
    {
        bool AutoEnable = NetManager.UseableAutoTime > 0;
        toggleAuto.isOn = AutoEnable;

        txtAutoRemain.gameObject.SetActive(AutoEnable);
    }
        #region << Coroutine >>
    /// <summary>
    /// Recomputes UseableAutoTime each pass and splits it into parts. For 3725 s that gives 1 h, 2
    /// min and 5 s: the hour notice is shown and the loop waits 125 s, until the time drops under
    /// an hour. For 125 s it shows "02:05" and waits 1 s.
    /// </summary>
    private IEnumerator AutoTimer()
    {
        int _tempSec = 1;
        int _tempHours = 0;
        int _tempMinutes = 0;
        int _tempSeconds = 0;
        int _tempInitSec = NetManager.UseableAutoTime;
        while (gameObject.activeInHierarchy && NetManager.UseableAutoTime > 0)
        {
            _tempSec = 1;
            _tempInitSec = NetManager.UseableAutoTime;
            _tempHours = Mathf.FloorToInt(_tempInitSec / 3600f);
            _tempInitSec -= _tempHours * 3600;
            _tempMinutes = Mathf.FloorToInt(_tempInitSec / 60f);
            _tempInitSec -= _tempMinutes * 60;
            _tempSeconds = _tempInitSec;
            // Under an hour the text changes every second, so it waits 1 s. Otherwise it waits
            // only the minutes and seconds past the full hour, because the hour text stays the
            // same until then.
            _tempSec = _tempHours < 1 ? 1 : _tempMinutes * 60 + _tempSeconds;
            txtAutoRemain.text = _tempHours < 1 ? String.Format("{0:D2}:{1:D2}", _tempMinutes, _tempSeconds) : NetTable.GetUITxt("autokeynote_gameroom_timenotice_h");
            yield return WaitSecond.Get(_tempSec);
        }
        // The loop ends when auto time runs out. If the screen is still visible, the toggle is
        // switched off and the countdown is hidden.
        if (gameObject.activeInHierarchy)
        {
            CheckAutoStatus();
        }
        yield break;
    }
    #endregion
    #region  << For Update UI >>

    private void UpdateCaptured(int pBluePt, int pRedPt, string pWinFamNm)
    {
        // Float keeps the later division from truncating. Blue 30 and red 10 fill 0.75 of the
        // gauge.
        float totalWarPt = pBluePt + pRedPt;

        float fill = 0f;
        // With no points on either side the gauge sits at half. This also avoids the 0/0 division.
        if (totalWarPt <= 0f)
        {
            fill = 0.5f;
        }
        else
        {
            fill = pBluePt / totalWarPt;
        }
        imageFilled.fillAmount = fill;
        txtLeft.text = string.Format(NetTable.GetUITxt("common_number3"), pBluePt);
        txtRight.text = string.Format(NetTable.GetUITxt("common_number3"), pRedPt);

        string matchscore = NetTable.GetUITxt("fam_battle_superiority");

        txtCapture.text = string.Format(matchscore, pWinFamNm);
    }

    private void UpdateRewardInfo()
    {
        // Passes 0–1, 2–3 and 4–5 each write the same label. The result is that each of the three
        // labels shows its fixed FamHelper amount through the common_number3 format.
        for (int i = 0; i <= 5; ++i)
        {
            switch (i)
            {
                case 0:
                case 1:
                    txtRewardDn.text = string.Format(NetTable.GetUITxt("common_number3"), FamHelper.FAM_BATTLE_REWARD_DN_AMOUNT);
                    break;
                case 2:
                case 3:
                    txtRewardFc.text = string.Format(NetTable.GetUITxt("common_number3"), FamHelper.FAM_BATTLE_REWARD_FC_AMOUNT);
                    break;
                case 4:
                case 5:
                    txtRewardCon.text = string.Format(NetTable.GetUITxt("common_number3"), FamHelper.FAM_BATTLE_REWARD_CON_AMOUNT);
                    break;
            }
        }
    }

    private void UpdateMusicInfo()
    {
        int realMinBPM = stageParam.bpm_fr;
        int realMaxBPM = stageParam.bpm_to;
        List<MusicParam> availableMusicList = new List<MusicParam>();
        List<MusicParam> musicList = NetTable.GetMusicList();
        for (int i = 0; i < musicList.Count; i++)
        {
            MusicParam music = musicList[i];
            // Only songs with a level above zero and a bpm inside the stage's inclusive range
            // count. With bpm_fr 100 and bpm_to 140, songs at exactly 100 and 140 are kept.
            if (music.music_level > 0 && (music.bpm >= realMinBPM) && (music.bpm <= realMaxBPM))
            {
                availableMusicList.Add(music);
            }
        }

        // Random.Range with int bounds excludes the upper bound, so idx always falls in
        // 0..Count-1. If no song fits the stage's tempo range, Count is 0 and no song is chosen.
        int idx = UnityEngine.Random.Range(0, availableMusicList.Count);
        musicInfo = availableMusicList.Count > 0 ? availableMusicList[idx] : null;
        txtMode.text = NetTable.GetUITxt(UIHelper.STAGEMODE_KEY(stageParam.mode));

        // Only the tempo range is shown, never the chosen song. A lower bound at FamHelper.MIN_BPM
        // shows just the maximum, even when the upper bound is also at MAX_BPM. An upper bound at
        // MAX_BPM shows just the minimum. Otherwise both bounds are shown.
        string bpmString =
                           realMinBPM == FamHelper.MIN_BPM
                           ? string.Format(NetTable.GetUITxt("fam_battle_ready_musiclist_RND_3"), realMaxBPM)
                           : realMaxBPM == FamHelper.MAX_BPM
                            ? string.Format(NetTable.GetUITxt("fam_battle_ready_musiclist_RND_1"), realMinBPM)
                            : string.Format(NetTable.GetUITxt("fam_battle_ready_musiclist_RND_2"), realMinBPM, realMaxBPM);
        txtMusicName.text = bpmString;
    }

    private void UpdateRemain(int pRemain)
    {
        txtRemain.text = string.Format(NetTable.GetUITxt("fam_battle_start_number"), pRemain);

        // The button to buy more entries appears only when the count is exactly zero. Play stays
        // enabled either way.
        btnRemainAdd.gameObject.SetActive(pRemain == 0);
        btnPlay.interactable = true;
    }

    private void UpdateNpcInfo()
    {
        // The five NPC serials are applied only when exactly five images are wired. With any other
        // count the existing sprites are left untouched.
        string[] arrayNpcSN = { stageParam.npc1sn, stageParam.npc2sn, stageParam.npc3sn, stageParam.npc4sn, stageParam.npc5sn };
        if (arrayNpcSN.Length == imgNpcs.Length)
        {
            for (int i = 0; i < imgNpcs.Length; i++)
            {
                imgNpcs[i].sprite = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.npc, arrayNpcSN[i]));
            }
        }
    }
    #endregion

    #region  << For net work >>

    /// <summary>
    /// Asks the server for the price of resetting the entry count. Success with a currency goes on
    /// to the purchase prompt. Success without one shows the "clear_limited" notice. Any error
    /// shows the system text keyed by the error code's name.
    /// </summary>
    private void ReqResetPrice()
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqResetFamBattlePrice(
            new NetManager.OnResultFamBattleResetPrice(
                (pErrCode, pResult) =>
                {
                    UISceneController.Instance.TCPLoader(false);
                    switch (pErrCode)
                    {
                        case NetManager.ErrorCode.SUCCESS:
                        if (pResult != null && !string.IsNullOrEmpty(pResult.monetary))
                        {
                            OnRemainAdd(pResult);
                        }
                        else
                        {
                            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                           AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f),
                           NetTable.GetUITxt("clear_limited"),
                           32, "message_btn_confirm", "message_btn_cancel"),
                           null);
                        }
                        break;
                        default:
                        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                       AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f),
                       NetTable.GetSystemTxt(pErrCode.ToString()),
                       32, "message_btn_confirm", "message_btn_cancel"),
                       null);
                        break;
                    }
                }));
    }

    private void OnRemainAdd(FamBattleResetPrice pPriceInfo)
    {
        // The currency's display title is looked up by prefixing "money_" to the currency the
        // server returned.
        string priceUnit = NetTable.GetObjTxtTitle($"money_{pPriceInfo.monetary}");
        string strMessage = String.Empty;
        strMessage = string.Format(NetTable.GetUITxt("fam_battle_proceed_buy"), priceUnit, pPriceInfo.price);

        // Only OK sends the purchase request. Cancel or any other choice does nothing.
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                        AlertBox.AlertType.SELECTABLE, new Vector2(700f, 400f),
                        strMessage,
                        32, "message_btn_confirm", "message_btn_cancel"),
                        (userSelect) =>
                        {
                            switch (userSelect)
                            {
                                case AlertBox.UserSelect.OK:
                                UISceneController.Instance.TCPLoader(true);
                                NetManager.ReqPurchaseResetFamBattleCnt(
                                           new NetManager.OnCompleteResult(
                                               (pErrCode) =>
                           {
                               UISceneController.Instance.TCPLoader(false);
                               switch (pErrCode)
                               {
                                   case NetManager.ErrorCode.SUCCESS:
                                   // After a successful purchase the count is shown as 3 and the
                                   // add button is hidden. The profile refresh event is then
                                   // dispatched.
                                   UpdateRemain(3);
                                   CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                                   break;
                                   // This error offers to open the ruby purchase store, and only
                                   // OK opens it.
                                   case NetManager.ErrorCode.ERROR_FAM_BATTLE_RUBY_LOCK:
                                   UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                                   AlertBox.AlertType.SELECTABLE, new Vector2(700f, 400f),
                                   NetTable.GetUITxt("ruby_lack"),
                                   32, "message_btn_confirm", "message_btn_cancel"),
                                   (pStoreSelect) =>
                                   {
                                       switch (pStoreSelect)
                                       {
                                           case AlertBox.UserSelect.OK:
                                           UISceneController.Instance.SpwanStoreIAP(UIStore.IAP.RUBY);
                                           break;
                                           default:
                                           break;
                                       }
                                   }
                                   );
                                   break;
                                   default:
                                   UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                                  AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f),
                                  NetTable.GetSystemTxt(pErrCode.ToString()),
                                  32, "message_btn_confirm", "message_btn_cancel"),
                                  null);
                                   break;
                               }
                           }));
                                break;
                                default:
                                break;
                            }
                        }
                        );
    }

    /// <summary>
    /// The guards run in order: the bundle check, then the song check, then the auto time check.
    /// Only after all three pass is the ready request sent.
    /// </summary>
    private void OnPlay()
    {
        // When the bundle check fails, nothing else happens.
        if (!DynamicEnvironment.CheckBundleMsgRestart())
        {
            return;
        }

        // With no song in the tempo range, pressing play does nothing.
        if (musicInfo == null)
        {
            return;
        }

        // Auto time can run out between timer passes while the toggle is still on. CheckAutoStatus
        // turns the toggle off before the expiry notice appears.
        if (toggleAuto.isOn && NetManager.UseableAutoTime <= 0)
        {
            CheckAutoStatus();
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                   AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f),
                   "Auto Key Note Item Expired",
                   32, "message_btn_confirm", "message_btn_cancel"),
                   null);
            return;
        }

        UISceneController.Instance.TCPLoader(true);
        // Sends the stage number, the chosen song's key and support type b. The callback receives
        // the play sequence and a buff list.
        NetManager.ReqFamBattleReady(stageParam.stage, musicInfo.key, FamHelper.SupportType.b,
        new NetManager.OnResultFamBattleReady(
            (pErrCode, pSeq, pBuffList) =>
            {
                UISceneController.Instance.TCPLoader(false);
                switch (pErrCode)
                {
                    case NetManager.ErrorCode.SUCCESS:
                    // A fresh static form is filled with everything the battle scene needs, before
                    // the scene changes.
                    FamStageForm.EnterTo = new FamStageForm();
                    FamStageForm.EnterTo.isAutoKeyNote = toggleAuto.isOn;
                    FamStageForm.EnterTo.stageKey = stageParam.map;
                    FamStageForm.EnterTo.musicID = musicInfo.key;
                    FamStageForm.EnterTo.modeLevel = stageParam.mode;
                    FamStageForm.EnterTo.ownPlayer = NetManager.MyAvatar;
                    FamStageForm.EnterTo.campIndex = stageParam.stage;
                    FamStageForm.EnterTo.playSeq = pSeq;
                    // Only the first buff entry's level is used, so a successful reply needs a
                    // non-empty list.
                    FamStageForm.EnterTo.buffLev = pBuffList[0].lvl;
                    FamStageForm.EnterTo.isBlueCamp = bBlueFam;

                    // The FAM quality mode is set before the scene change, so the new scene starts
                    // with it.
                    DynamicEnvironment.CurQualityMode = UIHelper.QualityMode.FAM;
                    UISceneController.Instance.ChangeScene(Scene.FamStage, true);
                    break;
                    default:
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                   AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f),
                   NetTable.GetSystemTxt(pErrCode.ToString()),
                   32, "message_btn_confirm", "message_btn_cancel"),
                   null);

                    // After the error notice, this particular error sends the player back to the
                    // main screen.
                    if (pErrCode == NetManager.ErrorCode.ERROR_FAM_NOT_JOIN)
                    {
                        UISceneController.Instance.BackToMain();
                    }
                    break;
                }
            })
        );
    }
    #endregion
}
