/*
 * Runs an options popup. On entry it reads the stored receive and push choices from
 * GameConfiguration into working fields and their prev* copies, then wires up the toggles, sliders
 * and buttons. Toggle and slider handlers change the working fields or GameConfiguration right
 * away. The receive and push choices are sent to the server only when the popup leaves, and only
 * if IsChanged finds a field that differs from its copy. Logout and the account-deletion chain
 * both end in OnLogoutProccess, and both set bLogout first so that OnLeave skips the save.
 */
using System;
using System.Collections;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class PopOption : UIBasePopup
{
    /// <summary>
    /// Toggle position i is cast straight to these enums, so toggle 0 maps to the first member, 1
    /// to the second, and so on. A toggle array longer than the enum gives a value that no member
    /// names.
    /// </summary>
    public enum RecvSetting { a, f, x }
    public enum PushSetting { y, n }

    /// <summary>
    /// Exact length a typed coupon must have before it is sent to the server. It also caps the
    /// input box.
    /// </summary>
    private readonly int COUPON_LENGTH = 12;
    private readonly int COFIRM_LENGTH;

    public Sprite sprOn;
    public Sprite sprOff;
    public Sprite sprPlay;
    public Sprite sprMute;

    public Toggle[] tgWhis;
    public Toggle[] tgMail;
    public Toggle[] tgPvpRoom;
    public Toggle[] tgProfile;
    public Toggle[] tgEvent;
    public Toggle[] tgNight;
    public Toggle[] tgEnergy;
    public Toggle tgSfxMute;
    public Toggle tgBgmMute;

    public Slider sliderBgm;
    public Slider sliderSfx;

    public Button btnCafe;
    public Button btnAttend;
    public Button btnCoupon;
    public Button btnCs;
    public Button btnLogout;
    public Button btnSecede;
    public Button btnClose;
    public Button btnMPLogin;

    public Text txtServer;
    public Text txtMPState;

    /// <summary>
    /// Working values edited by the toggles. The prev* fields below keep the values loaded in
    /// UpdateConfig, so IsChanged can tell whether anything needs saving.
    /// </summary>
    private RecvSetting whisperSet;
    private RecvSetting mailSet;
    private RecvSetting inviteSet;
    private RecvSetting prevWhis;
    private RecvSetting prevMail;
    private RecvSetting prevInvite;

    private PushSetting eventSet;
    private PushSetting nightSet;
    private PushSetting enSet;
    private PushSetting profileSet;
    private PushSetting prevEvent;
    private PushSetting prevNight;
    private PushSetting prevEnergy;
    private PushSetting prevProfile;

    /// <summary>
    /// Set only after a successful sign-out. It makes OnLeave skip SaveOption.
    /// </summary>
    private bool bLogout;

    public PopMPInfo subPop;

    protected override void OnDisable()
    {
        StopCoroutine("OnCs");
        StopCoroutine("OnCafe");
        StopCoroutine("OnLogoutProccess");
    }

    public override void OnEnter()
    {
        // A null or empty server text both show as an empty label.
        txtServer.text = string.IsNullOrEmpty(DynamicEnvironment.NowServerTxT) ? string.Empty : DynamicEnvironment.NowServerTxT;
        // The parent must be set before UpdateBtns, called from UpdateConfig, wires btnMPLogin to
        // subPop.Open.
        subPop.SetParentPopup(this);
        UpdateMPInfo();
        subPop.gameObject.SetActive(false);
        UpdateConfig();
    }

    public void UpdateMPInfo()
    {
        // login_plus is a nullable bool. Null hides the button entirely, false shows the
        // "set_account" text and true shows "set_account1".
        if (NetManager.login_plus == null)
        {
            btnMPLogin.gameObject.SetActive(false);
            return;
        }

        btnMPLogin.gameObject.SetActive(true);
        txtMPState.text = NetTable.GetUITxt(NetManager.login_plus.Value == false ? "set_account" : "set_account1");
    }

    public override void OnLeave()
    {
        // Settings are saved only when the popup closes normally. After a logout the account is
        // already signed out.
        if (bLogout == false)
            SaveOption();

        // Volumes are stored unconditionally, because the sliders change sound outside the
        // server-side settings.
        GameConfiguration.Instance.BgmVolume = sliderBgm.value;
        GameConfiguration.Instance.SfxVolume = sliderSfx.value;

        base.OnLeave();
    }

    private bool IsChanged()
    {
        // One differing field is enough to send all seven values in a single ApplyConfig call.
        if (prevEnergy != enSet || prevEvent != eventSet ||
            prevInvite != inviteSet || prevProfile != profileSet ||
            prevMail != mailSet || prevNight != nightSet || prevWhis != whisperSet)
            return true;

        return false;
    }

    private void UpdateConfig()
    {
        // Each stored string is parsed into both the working field and its snapshot. A string that
        // names no enum member and is not a number makes Enum.Parse throw, which stops the rest of
        // the setup.
        prevWhis = whisperSet = (RecvSetting)Enum.Parse(typeof(RecvSetting), GameConfiguration.Instance.RecvWhisper);
        prevMail = mailSet = (RecvSetting)Enum.Parse(typeof(RecvSetting), GameConfiguration.Instance.RecvNote);
        prevInvite = inviteSet = (RecvSetting)Enum.Parse(typeof(RecvSetting), GameConfiguration.Instance.RecvInvite);
        prevProfile = profileSet = (PushSetting)Enum.Parse(typeof(PushSetting), GameConfiguration.Instance.PushProfile);
        prevEvent = eventSet = (PushSetting)Enum.Parse(typeof(PushSetting), GameConfiguration.Instance.PushEvent);
        prevNight = nightSet = (PushSetting)Enum.Parse(typeof(PushSetting), GameConfiguration.Instance.PushNight);
        prevEnergy = enSet = (PushSetting)Enum.Parse(typeof(PushSetting), GameConfiguration.Instance.PushEnergy);

        // The sliders are filled before UpdateSlider swaps in new handlers. Any handlers left from
        // an earlier opening are still attached at this point.
        sliderBgm.value = GameConfiguration.Instance.GetBgmVolume(false);
        sliderSfx.value = GameConfiguration.Instance.GetSfxVolume(false);

        // Order matters: toggles read the working fields set above, and UpdateBtns needs subPop to
        // already have its parent.
        UpdateToggles();
        UpdateBtns();
        UpdateSlider();
    }

    private void UpdateToggles()
    {
        // Each group of toggles picks one value. The handler stores the index of whichever toggle
        // raised the event, whether it turned on or off.
        for (int i = 0; i < tgWhis.Length; i++)
        {
            //위스퍼 수신 설정
            int idx = i;
            // Handlers are cleared first because OnEnter runs on every opening, and added handlers
            // would otherwise stack up.
            tgWhis[idx].onValueChanged.RemoveAllListeners();
            tgWhis[idx].onValueChanged.AddListener((bool isOn) =>
            {
                whisperSet = (RecvSetting)idx;
                UpdateToggleSpr(tgWhis[idx]);
            });
            // isOn is assigned after the handler is attached, so if the state really changes here
            // the handler runs too and writes whisperSet.
            tgWhis[idx].isOn = (int)whisperSet == idx ? true : false;
        }

        for (int i = 0; i < tgMail.Length; i++)
        {
            //쪽지 수신 설정
            int idx = i;
            tgMail[idx].onValueChanged.RemoveAllListeners();
            tgMail[idx].onValueChanged.AddListener((bool isOn) =>
            {
                mailSet = (RecvSetting)idx;
                UpdateToggleSpr(tgMail[idx]);
            });
            tgMail[idx].isOn = (int)mailSet == idx ? true : false;
        }

        for (int i = 0; i < tgPvpRoom.Length; i++)
        {
            //대전방 초대 설정
            int idx = i;
            tgPvpRoom[idx].onValueChanged.RemoveAllListeners();
            tgPvpRoom[idx].onValueChanged.AddListener((bool isOn) =>
            {
                inviteSet = (RecvSetting)idx;
                UpdateToggleSpr(tgPvpRoom[idx]);
            });
            tgPvpRoom[idx].isOn = (int)inviteSet == idx ? true : false;
        }

        for (int i = 0; i < tgProfile.Length; i++)
        {
            //푸시 프로필 설정
            int idx = i;
            tgProfile[idx].onValueChanged.RemoveAllListeners();
            tgProfile[idx].onValueChanged.AddListener((bool isOn) =>
            {
                profileSet = (PushSetting)idx;
                UpdateToggleSpr(tgProfile[idx]);
            });
            tgProfile[idx].isOn = (int)profileSet == idx ? true : false;
        }

        for (int i = 0; i < tgEvent.Length; i++)
        {
            //이벤트 푸시 설정
            int idx = i;
            tgEvent[idx].onValueChanged.RemoveAllListeners();
            tgEvent[idx].onValueChanged.AddListener((bool isOn) =>
            {
                eventSet = (PushSetting)idx;
                UpdateToggleSpr(tgEvent[idx]);
            });
            tgEvent[idx].isOn = (int)eventSet == idx ? true : false;
        }

        for (int i = 0; i < tgNight.Length; i++)
        {
            //야간 푸시 설정
            int idx = i;
            tgNight[idx].onValueChanged.RemoveAllListeners();
            tgNight[idx].onValueChanged.AddListener((bool isOn) =>
            {
                nightSet = (PushSetting)idx;
                UpdateToggleSpr(tgNight[idx]);
            });
            tgNight[idx].isOn = (int)nightSet == idx ? true : false;
        }

        for (int i = 0; i < tgEnergy.Length; i++)
        {
            //기력 완충 설정
            int idx = i;
            tgEnergy[idx].onValueChanged.RemoveAllListeners();
            tgEnergy[idx].onValueChanged.AddListener((bool isOn) =>
            {
                enSet = (PushSetting)idx;
                UpdateToggleSpr(tgEnergy[idx]);
            });
            tgEnergy[idx].isOn = (int)enSet == idx ? true : false;
        }

        //BGM 마스터 볼륨 조절
        tgBgmMute.onValueChanged.RemoveAllListeners();
        // The toggle's on state means sound is playing, so the stored mute flag is the opposite.
        // BGM volume is pushed to SoundManager immediately after the flag changes.
        tgBgmMute.onValueChanged.AddListener((isOn) =>
        {
            GameConfiguration.Instance.BgmMute = !isOn;
            SoundManager.Instance.SetBgmVolume(GameConfiguration.Instance.GetBgmVolume(true));
            UpdateMuteSprite(tgBgmMute);
        });
        tgBgmMute.isOn = !GameConfiguration.Instance.BgmMute;

        //SFX 마스터 볼륨 조절
        tgSfxMute.onValueChanged.RemoveAllListeners();
        // Only the SFX mute flag changes here; SoundManager is not called.
        tgSfxMute.onValueChanged.AddListener((isOn) =>
        {
            GameConfiguration.Instance.SfxMute = !isOn;
            UpdateMuteSprite(tgSfxMute);
        });
        tgSfxMute.isOn = !GameConfiguration.Instance.SfxMute;

        // Sprites are set explicitly because assigning isOn to the value it already has does not
        // fire the handlers.
        UpdateMuteSprite(tgBgmMute);
        UpdateMuteSprite(tgSfxMute);
    }

    private void UpdateSlider()
    {
        //Bgm 슬라이더
        sliderBgm.onValueChanged.RemoveAllListeners();
        // BGM slider changes reach SoundManager at once. SFX slider changes only update
        // GameConfiguration.
        sliderBgm.onValueChanged.AddListener((value) =>
        {
            GameConfiguration.Instance.BgmVolume = value;
            SoundManager.Instance.SetBgmVolume(GameConfiguration.Instance.GetBgmVolume(true));
        });

        //Sfx 슬라이더
        sliderSfx.onValueChanged.RemoveAllListeners();
        sliderSfx.onValueChanged.AddListener((value) =>
        {
            GameConfiguration.Instance.SfxVolume = value;
        });
    }

    private void UpdateMuteSprite(Toggle toggle)
    {
        // Play sprite when the toggle is on (not muted), mute sprite when off.
        toggle.GetComponent<Image>().sprite = toggle.isOn == true ? sprPlay : sprMute;
    }

    private void UpdateToggleSpr(Toggle toggle)
    {
        // Only the toggle that raised the event is redrawn. Its group partners redraw when their
        // own events fire.
        toggle.GetComponent<Image>().sprite = toggle.isOn == true ? sprOn : sprOff;
    }

    private void UpdateBtns()
    {
        btnAttend.onClick.RemoveAllListeners();
        btnAttend.onClick.AddListener(() =>
        {
            // An empty this_time and a changed attendance day both go to CheckAttendPopup. Only a
            // filled this_time on an unchanged day opens PopAttendReward directly.
            if (string.IsNullOrEmpty(NetManager.attendHistory.this_time) == true)
            {
                BaseMain<Main>.Instance.CheckAttendPopup();
                return;
            }

            if (DynamicEnvironment.IsChangeAttendDay == false)
            {
                SingletonWithMono<PopupManager>.Instance.OpenPopup<PopAttendReward>();
                return;
            }

            BaseMain<Main>.Instance.CheckAttendPopup();
        });

        //카페 이동 이벤트
        btnCafe.onClick.RemoveAllListeners();
        btnCafe.onClick.AddListener(() =>
        {
            OnCafe();
        });

        //쿠폰
        btnCoupon.onClick.RemoveAllListeners();
        btnCoupon.onClick.AddListener(OnOpenCoupon);

        //고객센터
        btnCs.onClick.RemoveAllListeners();
        btnCs.onClick.AddListener(() =>
        {
            // The support page runs as a coroutine because it waits for the web view to close.
            StartCoroutine(OnCs());
        });

        //로그아웃 이벤트
        btnLogout.onClick.RemoveAllListeners();
        btnLogout.onClick.AddListener(OnLogout);

        //탈퇴 이벤트
        btnSecede.onClick.RemoveAllListeners();
        btnSecede.onClick.AddListener(OnSecede);

        //창닫기 이벤트
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(PopupManager.Instance.ClosePopup);

        btnMPLogin.onClick.RemoveAllListeners();
        btnMPLogin.onClick.AddListener(subPop.Open);

        // Button layout depends on whether coupons are enabled, so it is redone on every opening.
        UpdateBtnPos();
    }

    private void UpdateBtnPos()
    {
        bool isBtnCoupon = NetManager.EnableCoupon;

        btnCoupon.gameObject.SetActive(isBtnCoupon);
        // With coupons shown, cafe and attend sit side by side at x -103.5 and 103.5 on y 39.35.
        // Without coupons, cafe moves to x 0 and attend drops to (-103.5, -39.65).
        btnCafe.GetComponent<RectTransform>().anchoredPosition = isBtnCoupon == true ? new Vector2(-103.5f, 39.35f) : new Vector2(0.0f, 39.35f);
        btnAttend.GetComponent<RectTransform>().anchoredPosition = isBtnCoupon == true ? new Vector2(103.5f, 39.35f) : new Vector2(-103.5f, -39.65f);
    }

    private void SaveOption()
    {
        if (IsChanged())
        { 
            // The loader stays up until the ApplyConfig callback. The local GameConfiguration is
            // updated only if the server answers OK, so a failed save leaves the stored values as
            // they were.
            UISceneController.Instance.TCPLoader(true);
            NetManager.ApplyConfig(whisperSet.ToString(),
            mailSet.ToString(),
            inviteSet.ToString(),
            (eventSet == PushSetting.y),
            (nightSet == PushSetting.y),
            (eventSet == PushSetting.y),
            (enSet == PushSetting.y),
            (profileSet == PushSetting.y),
            (errCode) =>
            {
                UISceneController.Instance.TCPLoader(false);

                if (errCode == NetManager.ErrorCode.OK)
                {
                    GameConfiguration.Instance.UpdateSetting(whisperSet.ToString(), mailSet.ToString(), inviteSet.ToString(),
                        eventSet.ToString(), nightSet.ToString(), enSet.ToString(), profileSet.ToString());

                    // After a successful save, the refresh event is raised so profile views
                    // re-read the settings.
                    CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                }
                else
                {
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(errCode.ToString()), 32), null);
                }
            });
        }
    }

    private void OnOpenCoupon()
    {
        // COUPON_LENGTH limits the input field. Cancel does nothing.
        UISceneController.Instance.InputBox(COUPON_LENGTH, new AlertBox.AlertParam(AlertBox.AlertType.IUPUT_FIELD, new Vector2(700.0f, 400.0f), NetTable.GetUITxt("coupon_enter"), 32, "message_btn_confirm", "message_btn_cancel"), (pUserSelect, pKey) =>
        {
            if (pUserSelect == AlertBox.UserSelect.OK)
            {
                // A key of the wrong length, for example 11 characters, gets a notice and never
                // reaches the server.
                if (pKey.Length != COUPON_LENGTH)
                {
                    ShowAlertBox("coupon_enter");
                    return;
                }

                UISceneController.Instance.TCPLoader(true);
                NetManager.ReqCuponUse(pKey, (errCode) =>
                {
                    UISceneController.Instance.TCPLoader(false);

                    if (errCode == NetManager.ErrorCode.OK)
                    {
                        ShowAlertBox("coupon_complete");

                        return;
                    }

                    ShowErrCode(errCode);
                });
            }
        });
    }

    private void OnLogout()
    {
        // Only OK in the confirmation leads to sign-out. Back navigation is blocked from then
        // until the Intro scene loads, or until sign-out fails.
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400), NetTable.GetUITxt("set_logout"), 32), (AlertBox.UserSelect pUserSelect) =>
        {
            if (pUserSelect == AlertBox.UserSelect.OK)
            {
                UISceneController.Instance.IsAllowMoveBack = false;
                UISceneController.Instance.TCPLoader(true);
                NetManager.AccountSingout((pErrCode) =>
                {
                    UISceneController.Instance.TCPLoader(false);

                    if (pErrCode == NetManager.ErrorCode.OK)
                    {
                        // Set before the coroutine starts, so any OnLeave that follows skips
                        // SaveOption.
                        bLogout = true;
                        StartCoroutine(OnLogoutProccess());
                    }
                    else
                    {
                        UISceneController.Instance.IsAllowMoveBack = true;
                        ShowErrCode(pErrCode);
                    }
                });
            }
        });
    }

    private IEnumerator OnLogoutProccess()
    {
        // chatHandler.allowKeepMsgChk is cleared only when both the controller and the handler
        // exist.
        if (NetUDPController.Instance != null && NetUDPController.Instance.chatHandler != null)
        {
            NetUDPController.Instance.chatHandler.allowKeepMsgChk = false;
        }

        UISceneController.Instance.CompueteLoader(true, true);
        UISceneController.Instance.chatRefer.HideChatWindow();
        SingletonWithMono<SoundManager>.Instance.ClearAllSound();
        SingletonWithMono<BundleManager>.Instance.ClearALL();

        // Guest and GameCenter accounts skip the SDK logout. Every other account type waits for
        // it.
        if (AccountConfiguration.Instance.AccountType != BuildConfiguration.AccountType.Guest &&
            AccountConfiguration.Instance.AccountType != BuildConfiguration.AccountType.GameCenter)
        {
            // -1 means no answer yet. The loop ends once the callback stores a value of 0 or more.
            // If the callback never runs, the coroutine stays in this loop.
            int unSingResult = -1;

            StartCoroutine(NPluginController.Instance.SDK_DoLogout(AccountConfiguration.Instance.AccountType, (NPluginController.SDKLOGOUT_STATUS pResult) =>
            {
                unSingResult = (int)pResult;
            }));

            while(unSingResult < 0)
            {
                yield return WaitSecond.EndOfFrame;
            }
        }

        // 데이터 초기화
        NetTable.Clear();
        yield return WaitSecond.EndOfFrame;

        NetManager.Clear();
        yield return WaitSecond.EndOfFrame;

        GameConfiguration.Instance.Clear(false);
        yield return WaitSecond.EndOfFrame;

        AccountConfiguration.Instance.Clear();
        yield return WaitSecond.EndOfFrame;

        MainUISenarioSelect.ClearRecordList();
        yield return WaitSecond.EndOfFrame;

        yield return StartCoroutine(UISceneController.Instance.ClearData());
        yield return WaitSecond.EndOfFrame;
        
        DynamicEnvironment.Clear(); 

        // The loader hides and back navigation comes back only after the Intro scene has loaded,
        // in the callback.
        UISceneController.Instance.MoveDirectScene(UISceneController.Scene.Intro, () => 
        { 
            UISceneController.Instance.CompueteLoader(false, true);

            UISceneController.Instance.isRestartAble = false;

            UISceneController.Instance.IsAllowMoveBack = true;
        });
    }

    private IEnumerator OnCs()
    {
        // The chat window is hidden while the web view is open and brought back as MAIN_SMALL
        // after it closes.
        UISceneController.Instance.chatRefer.HideChatWindow();
        
        bool isHoldCs = true;
        // The auth string is URL-escaped before it is put into the support address.
        var cs_url = WWW.EscapeURL(AccountConfiguration.Instance.AccountAuth);
        // Half the hidden width goes to each side. For example, a hidden width of 88 gives insets
        // of 44 left and right, with 80 at the top and 0 at the bottom.
        float iPhoneX = GameUtil.GetIPhoneHideWidth(false) / 2;
        SingletonWithMono<NPluginController>.Instance.ShowObsanorWeb(BuildConfiguration.HOST_CS(DynamicEnvironment.MP_ID,AccountConfiguration.Instance.AccountType,cs_url), new Vector4(iPhoneX,80.0f,iPhoneX,0.0f),  ()=>{ isHoldCs = false;});

        // isHoldCs is cleared only by the web view's close callback. The coroutine polls it once
        // per frame.
        while (isHoldCs == true)
        {
            yield return WaitSecond.EndOfFrame;
        }

        UISceneController.Instance.chatRefer.ShowPreviousWindow (ChatRefer.WINDOW_TYPE.MAIN_SMALL);
    }

    private void OnCafe()
    {
        GLink.sharedInstance().executeHome();
    }

    private void OnSecede()
    {
        // First of three confirmations: out_warning1, then out_warning2 in OnOpenRespite, then the
        // typed word in OnOpenConfirm.
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400), NetTable.GetUITxt("out_warning1"), 26), (pUserSelect) =>
        {
            if (pUserSelect == AlertBox.UserSelect.OK)
            {
                UISceneController.Instance.IsAllowMoveBack = false;
                OnOpenRespite();
            }
        });
    }

    private void OnOpenRespite()
    {
        // Cancel at this second step turns back navigation on again, since OnSecede turned it off.
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400), NetTable.GetUITxt("out_warning2"), 26), (pUserSelect) =>
        {
            if (pUserSelect == AlertBox.UserSelect.OK)
            {
                UISceneController.Instance.IsAllowMoveBack = false;
                OnOpenConfirm();
            }
            else
                UISceneController.Instance.IsAllowMoveBack = true;
        });
    }

    private void OnOpenConfirm()
    {
        // The entered text must equal the UI text "out_warning4" exactly. The comparison is
        // ordinal and case-sensitive.
        UISceneController.Instance.InputBox(COFIRM_LENGTH, new AlertBox.AlertParam(AlertBox.AlertType.IUPUT_FIELD, new Vector2(700.0f, 400.0f), NetTable.GetUITxt("out_warning3"), 26, "message_btn_confirm", "message_btn_cancel", string.Empty, NetTable.GetUITxt("out_word")), (pUserSelect, pKey) =>
        {
            if (pUserSelect == AlertBox.UserSelect.OK)
            {
                if (pKey.Equals(NetTable.GetUITxt("out_warning4")))
                {
                    UISceneController.Instance.TCPLoader(true);
                    // Only after the deletion reservation succeeds is the widget stopped and the
                    // account signed out, using the same steps as OnLogout.
                    NetManager.AvatarDelReserve((errCode) =>
                    {
                        UISceneController.Instance.TCPLoader(false);

                        if (errCode == NetManager.ErrorCode.OK)
                        {
                            GLink.sharedInstance().stopWidget();
                            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("out_game"), 32), (result) =>
                            {
                                UISceneController.Instance.TCPLoader(true);
                                NetManager.AccountSingout((pErrCode) =>
                                {
                                    UISceneController.Instance.TCPLoader(false);

                                    if (pErrCode == NetManager.ErrorCode.OK)
                                    {
                                        bLogout = true;
                                        StartCoroutine(OnLogoutProccess());
                                    }
                                    else
                                    {
                                        UISceneController.Instance.IsAllowMoveBack = true;
                                        ShowErrCode(pErrCode);
                                    }
                                });
                            });
                        }
                        else
                        {
                            UISceneController.Instance.IsAllowMoveBack = true;
                            ShowErrCode(errCode);
                        }
                    });
                }
                else
                {
                    // A mismatched word shows a notice and turns back navigation on again.
                    UISceneController.Instance.IsAllowMoveBack = true;
                    ShowAlertBox("out_miss");
                }
            }
            else
                UISceneController.Instance.IsAllowMoveBack = true;
        });
    }

    private void ShowAlertBox(string pContentsKey)
    {
        // Shows a one-button notice with the UI text for the key. No callback is passed, so
        // nothing runs when it closes.
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), NetTable.GetUITxt(pContentsKey), 32), null);
    }

    private void ShowErrCode(NetManager.ErrorCode pErr)
    {
        // Error display is left to UISceneController.ErrorAlertBox, which receives the raw error
        // code.
        UISceneController.Instance.ErrorAlertBox(pErr);
    }
}
