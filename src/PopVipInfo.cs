using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GameLib;
using static GameLib.NetData;

/// <summary>
/// Pop vip info.
/// </summary>
public class PopVipInfo : UIBasePopup
{
    /// <summary>
    /// The on close callback.
    /// </summary>
    private Action onCloseCallback;

    /// <summary>
    /// The spr switch on.
    /// </summary>
    public Sprite sprSwitchOn;

    /// <summary>
    /// The spr switch off.
    /// </summary>
    public Sprite sprSwitchOff;

    /// <summary>
    /// The spr arrow on.
    /// </summary>
    public Sprite sprArrowOn;

    /// <summary>
    /// The spr arrow off.
    /// </summary>
    public Sprite sprArrowOff;

    /// <summary>
    /// The img vip.
    /// </summary>
    public Image imgVip;

    /// <summary>
    /// The img nick color.
    /// </summary>
    public Image imgNickColor;

    /// <summary>
    /// The img switch.
    /// </summary>
    public Image imgSwitch;

    /// <summary>
    /// The btn charge.
    /// </summary>
    public Button btnCharge;

    /// <summary>
    /// The btn confirm.
    /// </summary>
    public Button btnConfirm;

    /// <summary>
    /// The btn nick color.
    /// </summary>
    public Button btnNickColor;

    /// <summary>
    /// The btn prev.
    /// </summary>
    public Button btnPrev;

    /// <summary>
    /// The btn next.
    /// </summary>
    public Button btnNext;

    /// <summary>
    /// The btn vip icon.
    /// </summary>
    public Button btnVipIcon;

    /// <summary>
    /// The btn fx.
    /// </summary>
    public Button btnFx;

    /// <summary>
    /// The txt vip benefit.
    /// </summary>
    public Text txtVipBenefit;

    /// <summary>
    /// The txt slider value.
    /// </summary>
    public Text txtSliderValue;

    /// <summary>
    /// The txt desc.
    /// </summary>
    public Text txtDesc;

    /// <summary>
    /// The slider exp.
    /// </summary>
    public Slider sliderExp;

    /// <summary>
    /// The grid nick color.
    /// </summary>
    public ExtendScrollNickColor gridNickColor;

    /// <summary>
    /// The grid vip info.
    /// </summary>
    public ExtendScrollVipInfo gridVipInfo;

    /// <summary>
    /// The panel nick color.
    /// </summary>
    public GameObject panelNickColor;

    /// <summary>
    /// The vip icon fx.
    /// </summary>
    public GameObject vipIconFx;

    /// <summary>
    /// The fx card.
    /// </summary>
    public FxVipCard fxCard;

    /// <summary>
    /// The fx holder.
    /// </summary>
    public Canvas fxHolder;

    /// <summary>
    /// The fx prevent.
    /// </summary>
    public GameObject fxPrevent;

    /// <summary>
    /// The fx cam.
    /// </summary>
    public GameObject fxCam;

    /// <summary>
    /// The now vip lv.
    /// </summary>
    private int nowVipLv;

    /// <summary>
    /// The nick color idx.
    /// </summary>
    private int nickColorIdx;

    /// <summary>
    /// The b open color panel.
    /// </summary>
    private bool bOpenColorPanel;

    /// <summary>
    /// The be shown vip icon.
    /// </summary>
    private bool bShowVipIcon;

    /// <summary>
    /// The status V.
    /// </summary>
    private StatusVIP vipStatus;

    /// <summary>
    /// Raises the enter event.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnEnter()
    {
        // Snapshot of the server-side status; the popup edits local copies (nowVipLv,
        // bShowVipIcon, nickColorIdx) and only sends changes when Confirm is pressed.
        vipStatus = NetManager.vipStatus;

        nowVipLv = vipStatus.vip;
        // The server stores the badge flag as a string, and only "y" counts as on. Any other
        // value, including "Y", reads as off.
        bShowVipIcon = vipStatus.vip_title.Equals("y");

        bOpenColorPanel = false;

        panelNickColor.SetActive(false);

        SetBtns();
        SetVipData();
        UpdateText();
        UpdateMoveArrow();

        UpdateSwitch();
        UpdateNickColor(vipStatus.nick_color);
    }

    /// <summary>
    /// Raises the leave event.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnLeave()
    {
        if (onCloseCallback != null)
            onCloseCallback.Invoke();

        base.OnLeave();

        onCloseCallback = null;
    }

    /// <summary>
    /// Sets the close listener.
    /// </summary>
    /// <param name="pCallback">Callback.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetCloseListener(Action pCallback)
    {
        onCloseCallback = pCallback;
    }

    /// <summary>
    /// Sets the vip data.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetVipData()
    {
        imgVip.sprite = SprRefer.Instance.GetVipIcon(NetManager.vipStatus.vip);

        gridVipInfo.SetCondition();
        // Pages are zero-based while tiers start at 1, so tier 3 opens on page 2. Every page/tier
        // conversion in this class uses this minus-one offset.
        gridVipInfo.Init(ScrollRectFlip.Flip.Horizontal, nowVipLv - 1, true, null);
        // A swipe changes the page without going through OnNext/OnPrev, so this callback keeps
        // nowVipLv in step with the grid.
        gridVipInfo.SetFlipBeginCallBack(OnFlipBeginCallBack);

        UpdateDesc();
    }

    /// <summary>
    /// Updates the desc.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateDesc()
    {
        // Progress and description always use the player's real tier from NetManager, never the
        // tier being browsed.
        bool bIsMax = (NetManager.vipStatus.vip == VipHelper.MaxVipLv());

        int nVipRequest = VipHelper.GetRequireVipExp(NetManager.vipStatus.vip);
        int nVipExp = NetManager.vipStatus.stacked;

        txtSliderValue.text = string.Format(NetTable.GetUITxt("vip_amount"), nVipExp, nVipRequest);
        // Fraction of the requirement earned, e.g. 150 stacked of 600 required gives 0.25. A
        // requirement of 0 makes this float division produce Infinity or NaN rather than throw.
        sliderExp.value = (float)nVipExp / (float)nVipRequest;

        // At the top tier there is no next tier to name, so a fixed max text replaces the
        // remaining-amount message. For example, 600 required and 150 stacked shows 450 remaining
        // for tier vip+1.
        txtDesc.text = (!bIsMax) ? string.Format(NetTable.GetUITxt("vip_charge"), nVipRequest - nVipExp, VipHelper.GetVipName(NetManager.vipStatus.vip + 1), VipHelper.GetVipNameIdx(NetManager.vipStatus.vip + 1)) : NetTable.GetUITxt("vip_charge_max");
    }

    /// <summary>
    /// Updates the text.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateText()
    {
        #region Update vip_benefit Text

        txtVipBenefit.text = string.Format(NetTable.GetUITxt("vip_benefit"), VipHelper.GetVipName(nowVipLv), VipHelper.GetVipNameIdx(nowVipLv));

        #endregion
    }

    /// <summary>
    /// Sets the btns.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetBtns()
    {
        /* 확인 버튼 */
        btnConfirm.onClick.RemoveAllListeners();
        btnConfirm.onClick.AddListener(() =>
        {
            SaveVipOption();
        });

        /* 충전 버튼 생성 */
        btnCharge.onClick.RemoveAllListeners();
        btnCharge.onClick.AddListener(() =>
        {
            // The store is spawned before this popup closes; the popup does not reopen afterwards.
            UISceneController.Instance.SpwanStoreIAP(UIStore.IAP.RUBY);
            PopupManager.Instance.ClosePopup();
        });

        #region Btn Next/Prev

        btnNext.onClick.RemoveAllListeners();
        btnNext.onClick.AddListener(() =>
        {
            OnNext();
        });
        btnPrev.onClick.RemoveAllListeners();
        btnPrev.onClick.AddListener(() =>
        {
            OnPrev();
        });

        #endregion

        /* Nick Color 선택 */
        btnNickColor.onClick.RemoveAllListeners();
        btnNickColor.onClick.AddListener(() =>
        {
            OnSetColor();
        });

        /* VIP Mark Switch */
        btnVipIcon.onClick.RemoveAllListeners();
        btnVipIcon.onClick.AddListener(() =>
        {
            // This only flips the local flag. Nothing reaches the server until Confirm runs
            // SaveVipOption.
            bShowVipIcon = !bShowVipIcon;
            UpdateSwitch();
        });

        /* Fx */
        btnFx.onClick.RemoveAllListeners(); 
        btnFx.onClick.AddListener(() =>
        {
            ShowFx();
        });
    }

    /// <summary>
    /// Shows the fx.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ShowFx()
    {
        // Back navigation and the chat window are suppressed while the card effect plays.
        // WaitForFx restores both, so the coroutine must reach its end.
        UISceneController.Instance.IsAllowMoveBack = false;
        vipIconFx.SetActive(false);
        UISceneController.Instance.chatRefer.HideChatWindow();
        // Both levels are set to the same zero-based current tier, so the card replays the current
        // tier rather than animating a change.
        fxCard.nowLev = NetManager.vipStatus.vip - 1;
        fxCard.chgLev = NetManager.vipStatus.vip - 1;
        fxCard.Init();
        fxPrevent.SetActive(true);
        fxCam.SetActive(true);
        fxHolder.gameObject.SetActive(true);

        StartCoroutine(WaitForFx());
    }

    /// <summary>
    /// Waits for fx.
    /// </summary>
    /// <returns>The for fx.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private IEnumerator WaitForFx()
    {
        SingletonWithMono<SoundManager>.Instance.PlaySfx(SoundManager.SfxName.vip_levelup);

        // fxCard may not be active on the first frame after its holder is enabled. Polling
        // isFinish before that could read a finished flag left over from an earlier run.
        while (!fxCard.isActiveAndEnabled)
        {
            yield return WaitSecond.EndOfFrame;
        }

        // There is no timeout. If the effect never sets isFinish, back navigation and chat stay
        // disabled while this popup lives.
        while (!fxCard.isFinish)
        {
            yield return WaitSecond.EndOfFrame;
        }

        // Cleanup reverses the order used in ShowFx, and back navigation is re-enabled last.
        UISceneController.Instance.chatRefer.ShowPreviousWindow(ChatRefer.WINDOW_TYPE.MAIN_SMALL);

        fxHolder.gameObject.SetActive(false);

        fxCam.SetActive(false);
        fxPrevent.SetActive(false);
        vipIconFx.SetActive(true);
        UISceneController.Instance.IsAllowMoveBack = true;
    }

    /// <summary>
    /// Raises the set color event.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSetColor()
    {
        bOpenColorPanel = !bOpenColorPanel;

        panelNickColor.SetActive(bOpenColorPanel);

        if (bOpenColorPanel)
        {
            // The listener and grid are rebuilt on every open. Picking a colour calls
            // UpdateNickColor, which also closes the panel.
            gridNickColor.SetListener(UpdateNickColor);
            gridNickColor.SetCondition();
            gridNickColor.Init(true, null);
        }
    }

    /// <summary>
    /// Updates the nick color.
    /// </summary>
    /// <param name="idx">Index.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateNickColor(int idx)
    {
        Color getColor;

        nickColorIdx = idx;
        // idx must be a valid index into NICK_COLOR_TAG, or this throws. If parsing fails,
        // getColor is left at its default value.
        ColorUtility.TryParseHtmlString(ChatRefer.NICK_COLOR_TAG[idx], out getColor);
        imgNickColor.color = getColor;

        // The panel is closed here as well as toggled in OnSetColor, so bOpenColorPanel must be
        // reset to stay consistent with the panel's visibility.
        bOpenColorPanel = false;
        panelNickColor.SetActive(bOpenColorPanel);
    }

    /// <summary>
    /// Raises the prev event.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnPrev()
    {
        // There is no bounds check here. The range 1..MaxVipLv is held only because
        // UpdateMoveArrow disables the arrow at each end.
        nowVipLv--;
        UpdateText();
        MovePage();
        UpdateMoveArrow();
    }

    /// <summary>
    /// Raises the next event.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnNext()
    {
        nowVipLv++;
        UpdateText();
        MovePage();
        UpdateMoveArrow();
    }

    /// <summary>
    /// Updates the move arrow.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateMoveArrow()
    {
        bool bArrowOn;

        #region Next

        bArrowOn = nowVipLv < VipHelper.MaxVipLv();
        btnNext.GetComponent<Image>().sprite = (!bArrowOn) ? sprArrowOff : sprArrowOn;
        btnNext.interactable = bArrowOn;

        #endregion

        #region Prev

        // The lowest tier is 1, matching the page offset of nowVipLv - 1.
        bArrowOn = nowVipLv > 1;
        btnPrev.GetComponent<Image>().sprite = (!bArrowOn) ? sprArrowOff : sprArrowOn;
        btnPrev.interactable = bArrowOn;

        #endregion
    }

    /// <summary>
    /// Moves the page.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void MovePage()
    {
        gridVipInfo.MoveGridItems(nowVipLv - 1, false);
    }

    /// <summary>
    /// Updates the switch.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateSwitch()
    {
        imgSwitch.sprite = (!bShowVipIcon) ? sprSwitchOff : sprSwitchOn;
    }

    /// <summary>
    /// Called when flip begin call back.
    /// </summary>
    /// <param name="targetIdx">Target index.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnFlipBeginCallBack(int targetIdx)
    {
        // targetIdx is a zero-based page. The equality check skips redundant refreshes when the
        // flip lands on the already-shown tier.
        if (nowVipLv != targetIdx + 1)
        {
            nowVipLv = targetIdx + 1;

            UpdateText();
            UpdateMoveArrow();
        }
    }

    /// <summary>
    /// Shows the comming soon.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ShowCommingSoon()
    {
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
            new Vector2(700, 400),
            NetTable.GetUITxt("common_comingsoon"),
            32,
            "message_btn_confirm",
            "message_btn_cancel"));

        return;
    }

    /// <summary>
    /// Saves the vip option.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SaveVipOption()
    {
        // The two saves run one after the other: the nick colour request is sent only after the
        // badge update succeeds or is unneeded. If the badge update fails, the error alert is
        // shown and the colour is not saved.
        CheckVipMarkOption(() =>
        {
            CheckNickColor();
        });
    }

    /// <summary>
    /// Checks the vip mark option.
    /// </summary>
    /// <param name="onComplete">On complete.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CheckVipMarkOption(Action onComplete)
    {
        // Compared against the server value so that an unchanged toggle sends no request.
        bool bNowOn = NetManager.vipStatus.vip_title.Equals("y");

        if (bNowOn != bShowVipIcon)
        {
            // The loader is shown before the request and hidden first in the callback, so it is
            // cleared on both success and error.
            UISceneController.Instance.TCPLoader(true);

            NetManager.UpdateUserMarkVIP(bShowVipIcon, (errCode) =>
                {
                    UISceneController.Instance.TCPLoader(false);

                    if (errCode == NetManager.ErrorCode.OK)
                    {
                        onComplete.Invoke();
                        return;
                    }

                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                        new Vector2(700, 400),
                        NetTable.GetSystemTxt(errCode.ToString()),
                        32,
                        "message_btn_confirm",
                        "message_btn_cancel"));
                });
        }
        else
        {
            onComplete.Invoke();
        }
    }

    /// <summary>
    /// Checks the nick color.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CheckNickColor()
    {
        // nickColorIdx starts as the server's value in OnEnter, so an unchanged selection skips
        // the request.
        bool bChanged = (NetManager.vipStatus.nick_color != nickColorIdx);

        if (bChanged)
        {
            UISceneController.Instance.TCPLoader(true);

            NetManager.UpdateUserNickColor(nickColorIdx, (errCode) =>
                {
                    UISceneController.Instance.TCPLoader(false);

                    if (errCode == NetManager.ErrorCode.OK)
                    {
                        // The popup closes only when the last save step succeeds. On an error it
                        // stays open with an alert so the player can retry.
                        SingletonWithMono<PopupManager>.Instance.ClosePopup();
                        return;
                    }
                       
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                        new Vector2(700, 400),
                        NetTable.GetSystemTxt(errCode.ToString()),
                        32,
                        "message_btn_confirm",
                        "message_btn_cancel"));
                });
        }
        else
        {
            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        }
    }
}
