/*
 * Shows a popup for buying extra score battle charges with rubies and sends the charge request
 * when the player confirms. InitData must run before the player presses confirm, because the
 * request and the later refreshes use the charge data and the two callbacks it stores; OnEnter
 * only wires the buttons. Confirm sends the request and closes the popup right away, and the
 * response arrives later in a delegate. On success that delegate refreshes the profile and calls
 * the charge-count callback. On failure it shows alerts that may open the ruby store or call one
 * of the two refresh callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GameLib;
using static GameLib.NetData;

public class PopBuyChallengeCount : GameLib.UIBasePopup
{
    public Text txtRuby;
    public Text txtPossibleCount;
    public Button btnConfirm;
    public Button btnClose;
    private ScoreBattleChargeStatus scoreChargeData;
    private MainUIScoreBattle.OnRefreshChargeCntData refreshChargeCallback;
    private MainUIScoreBattle.OnRefreshCalcData refreshCalcCallback;

    public override void OnEnter()
    {
        SetInteraction();
    }

    /// <summary>
    /// Stores the charge status and both refresh callbacks for use when the server replies, then
    /// shows the price and the purchasable count.
    /// </summary>
    public void InitData(ScoreBattleChargeStatus pScoreChargeData, MainUIScoreBattle.OnRefreshChargeCntData pRefreshCntCallback, MainUIScoreBattle.OnRefreshCalcData pRefreshCalcCallback)
    {
        this.scoreChargeData = pScoreChargeData;
        this.refreshChargeCallback = pRefreshCntCallback;
        this.refreshCalcCallback = pRefreshCalcCallback;

        txtRuby.text = this.scoreChargeData.price.ToString();

        // The format gets the charge count from the server data and a fixed second value of 10.
        txtPossibleCount.text = string.Format(NetTable.GetUITxt("scorebattle_charge1"), this.scoreChargeData.charge_cnt, 10);
    }

    void SetInteraction()
    {
        // Listeners are cleared before each add so that entering the popup again does not stack
        // duplicate handlers on the same button.
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(delegate 
        {
            PopupManager.Instance.ClosePopup();
        });
        btnConfirm.onClick.RemoveAllListeners();
        btnConfirm.onClick.AddListener(delegate 
        {
            // The request is sent before the popup closes. Its reply is handled afterwards by the
            // delegate, which reads the fields that InitData stored on this instance.
            OnChargePopup();
            PopupManager.Instance.ClosePopup();
        });
    }

    void OnChargePopup()
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqScoreBattleCharge(this.scoreChargeData.charge_cnt, delegate(NetManager.ErrorCode err) {
            // The loader is hidden first, so every outcome clears it, whether the request
            // succeeded or failed.
            UISceneController.Instance.TCPLoader(false);
            if (err != NetManager.ErrorCode.NOERR)
            {
                // A ruby shortage gets a selectable alert, and choosing OK opens the ruby store.
                // No refresh callback runs on this path.
                if (err == NetManager.ErrorCode.ERROR_CHARGE_RB_LACK)
                {
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400), NetTable.GetUITxt("ruby_lack")), delegate (AlertBox.UserSelect userSelect)
                    {
                        if (userSelect == AlertBox.UserSelect.OK)
                            UISceneController.Instance.SpwanStoreIAP(UIStore.IAP.RUBY);
                    });
                }
                else
                {
                    // Any other error shows the system text keyed by the error's enum name. After
                    // OK, only the two errors below lead to a second renewal alert; other errors
                    // end here.
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(err.ToString())), delegate (AlertBox.UserSelect userSelect) 
                    {
                        if (userSelect == AlertBox.UserSelect.OK)
                        {
                            // When charging is unavailable, the second OK calls the calculation
                            // refresh. When charges are already full, it calls the charge-count
                            // refresh instead.
                            if (err == NetManager.ErrorCode.ERROR_NOT_AVAILABLE_CHARGE)
                            {
                                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("scorebattle_renewal")), delegate (AlertBox.UserSelect userSel) 
                                {
                                    if (userSel == AlertBox.UserSelect.OK)
                                    {
                                        if (this.refreshCalcCallback != null)
                                            this.refreshCalcCallback();
                                    }
                                    
                                });
                            }
                            else if (err == NetManager.ErrorCode.ERROR_ALREADY_CHARGE_FULL)
                            {
                                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("scorebattle_renewal")), delegate (AlertBox.UserSelect userSel) 
                                {
                                    if (userSel == AlertBox.UserSelect.OK)
                                    {
                                        if (this.refreshChargeCallback != null)
                                            this.refreshChargeCallback();
                                    }
                                });
                            }
                        }
                    });
                }

                // Returning here keeps every error path from also running the success refresh
                // below.
                return;
            }

            CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);

            if (this.refreshChargeCallback != null)
                this.refreshChargeCallback();
        });
    }
}
