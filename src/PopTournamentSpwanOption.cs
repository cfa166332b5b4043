/*
 * Popup for setting up a user-hosted tournament: the player picks a mode and team type, browses
 * the matching spawn options in a horizontal reward grid, and sets a room name, a grade option and
 * an optional password. UpdateGrid filters the table of spawn options into spwanList, and
 * nowRewardIdx selects one entry from it. UpdateMoveArrow refreshes the arrow buttons and then
 * UpdateSpwanInfo, which also decides through bBuyTicket whether the cost is paid in tickets or in
 * the option's currency. On spawning, the balance is checked, the cost is confirmed, and the
 * chosen settings are passed to the callback given to Init.
 */
using System.Collections;
using System.Collections.Generic;
using GameLib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PopTournamentSpwanOption : UIBasePopup {
    /// <summary>
    /// Receives the final settings: room name, mode as an int, team type name, "y" or "n" for the
    /// grade toggle, the password (empty when the room is not secret), the chosen option's ut_id,
    /// the currency key and the amount to pay.
    /// </summary>
    public delegate void OnCallbackSpwanOption(string pRoomName, int pMode, string pTeamType, string pGradeOnOff, string pPassword, string pRewardId, string pMonetary, int pPrice);

    private OnCallbackSpwanOption callback;

    private static readonly Color DIM_COLOR = new Color(200f / 255f, 200f / 255f, 200f / 255f, 128f / 255f);

    /// <summary>
    /// Dropdown index maps straight into this array, so option order in dropdownMode must match it.
    /// </summary>
    private static readonly UIHelper.PvpMode[] MODES = { UIHelper.PvpMode.TM_MOTION, UIHelper.PvpMode.TM_BUBBLE, UIHelper.PvpMode.TM_CLASSIC, UIHelper.PvpMode.TM_BEATUP };

    /// <summary>
    /// Only the first entry is offered in dropdownTeamType, so its value stays 0 and picks s.
    /// </summary>
    private static readonly TournamentHelper.TeamType[] TEAM_TYPES = { TournamentHelper.TeamType.s, TournamentHelper.TeamType.t };

    /// <summary>
    /// Spawn options matching the current mode and team type; nowRewardIdx indexes into it and must
    /// stay below its Count whenever it is non-empty.
    /// </summary>
    private List<TournamentSpwanParam> spwanList = new List<TournamentSpwanParam>();

    public Sprite sprArrowOn;
    public Sprite sprArrowOff;

    public Image imgSpwanMonetary;

    public Text txtGradeDesc;
    public Text txtRegistCnt;
    public Text txtPlayTime;
    public Text txtReadyTime;
    public Text txtBuff;
    public Text txtNeedTicket;
    public Text txtSpwanPrice;

    public Button btnClose;
    public Button btnRewardDesc;
    public Button btnRewardL;
    public Button btnRewardR;
    public Button btnSpwan;

    public Toggle toggleGradeOnOff;
    public Toggle toggleSecreat;

    public GameObject objRewardDesc;

    public DropdownControllable dropdownMode;
    public DropdownControllable dropdownTeamType;

    public NInputFieldCtrl inputRoomName;
    public NInputFieldCtrl inputPassword;

    public ExtendScrollTournamentReward grid;

    private Coroutine coroutineShowRewardDesc;
    private int nowRewardIdx;
    /// <summary>
    /// True when the current option is paid in tickets rather than in its own currency; set in
    /// UpdateSpwanInfo and read again in OnSpwanTournament.
    /// </summary>
    private bool bBuyTicket;
    
    #region Virtual Override

    /// <summary>
    /// Rebinds all listeners each time the popup is entered.
    /// </summary>
    public override void OnEnter() {
        SetInteraction();
    }

    public override void OnLeave() {
        HideRewardDesc();

        base.OnLeave();
    }
    #endregion

    /// <summary>
    /// Button and toggle handlers are cleared before they are added, so repeated entries keep one
    /// handler each.
    /// </summary>
    private void SetInteraction() {
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(() => SingletonWithMono<PopupManager>.Instance.ClosePopup());
        btnRewardDesc.onClick.RemoveAllListeners();
        btnRewardDesc.onClick.AddListener(() => {
            if(objRewardDesc.activeSelf) {
                HideRewardDesc();
            } else {
                // The handle is kept so HideRewardDesc can stop the three-second auto-hide early.
                coroutineShowRewardDesc = StartCoroutine(ShowRewardDesc());
            }
        });
        btnRewardL.onClick.RemoveAllListeners();
        btnRewardL.onClick.AddListener(() => OnPrev());
        btnRewardR.onClick.RemoveAllListeners();
        btnRewardR.onClick.AddListener(() => OnNext());
        btnSpwan.onClick.RemoveAllListeners();
        btnSpwan.onClick.AddListener(() => {
            HideRewardDesc();
            OnSpwanTournament();
        });

        toggleGradeOnOff.AddEventTriggerListener(EventTriggerType.Select, HideRewardDesc);
        toggleGradeOnOff.onValueChanged.RemoveAllListeners();
        // The grade description is refreshed only when the toggle value changes, not when the
        // popup opens.
        toggleGradeOnOff.onValueChanged.AddListener(pOn => txtGradeDesc.text = !pOn ? NetTable.GetUITxt("user_tournament_information_37") : NetTable.GetUITxt("user_tournament_information_38"));

        toggleSecreat.AddEventTriggerListener(EventTriggerType.Select, HideRewardDesc);
        toggleSecreat.onValueChanged.RemoveAllListeners();
        toggleSecreat.onValueChanged.AddListener(pResult => OnActivatePassword(pResult));

        dropdownMode.AddEventTriggerListener(EventTriggerType.Select, HideRewardDesc);
        dropdownMode.ClearOptions();
        List<DropdownControllable.OptionData> options = new List<DropdownControllable.OptionData>();
        for(int i = 0; i < MODES.Length; i++) options.Add(new DropdownControllable.OptionData(new List<string> { TournamentHelper.GetModeToString((int)MODES[i]) }));
        dropdownMode.AddOptions(options);
        // Any mode change rebuilds the option list and resets the selection to the first entry.
        dropdownMode.onValueChanged.AddListener(pValue => UpdateGrid());

        dropdownTeamType.AddEventTriggerListener(EventTriggerType.Select, HideRewardDesc);
        dropdownTeamType.ClearOptions();
        options = new List<DropdownControllable.OptionData>();
        for(int i = 0; i < 1; i++) options.Add(new DropdownControllable.OptionData(new List<string> { TournamentHelper.GetTeamToString(TEAM_TYPES[i]) }));
        dropdownTeamType.AddOptions(options);
        dropdownTeamType.onValueChanged.AddListener(pValue => UpdateGrid());

        // Bans are filtered both while typing and on completion, so the stored room name is
        // already filtered.
        inputRoomName.SetChangedTextListenner(pInputResult => inputRoomName.text = FilterHelper.ReplaceBanword(pInputResult, FilterHelper.FilterType.CHAT));
        inputRoomName.SetCompleteTextListenner(pInputResult => inputRoomName.text = FilterHelper.ReplaceBanword(pInputResult, FilterHelper.FilterType.CHAT));
        inputPassword.SetChangedTextListenner(pInputResult => inputPassword.text = pInputResult);
    }

    /// <summary>
    /// Resets every control to its default before building the list, then stores the callback used
    /// by the OK branch in OnSpwanTournament.
    /// </summary>
    public void Init(OnCallbackSpwanOption pCallback) {
        toggleGradeOnOff.isOn = false;
        toggleSecreat.isOn = false;
        dropdownMode.value = 0;
        dropdownTeamType.value = 0;

        inputRoomName.text = string.Format(NetTable.GetUITxt("user_tournament_information_31"), NetManager.user.nickname);
        inputPassword.text = string.Empty;

        UpdateGrid();

        callback = pCallback;
    }

    /// <summary>
    /// Rebuilds spwanList from the spawn table for the selected mode and team type and resets the
    /// selection to 0. It then feeds the grid one reward list per option, using an empty list when
    /// an option has no reward entry, so grid pages stay aligned with spwanList indices.
    /// </summary>
    private void UpdateGrid() {
        nowRewardIdx = 0;
        spwanList.Clear();

        int nowMode = (int)MODES[dropdownMode.value];
        string nowTeamType = TEAM_TYPES[dropdownTeamType.value].ToString();
        List<TournamentSpwanParam> spwanParamList = NetTable.GetTournamentSpwanList();
        for(int i = 0; i < spwanParamList.Count; i++) {
            TournamentSpwanParam spawnParam = spwanParamList[i];
            if(spawnParam.IsAbleMode(nowMode) && spawnParam.IsAbleTeamType(nowTeamType)) spwanList.Add(spawnParam);
        }

        UpdateMoveArrow();

        List<List<NetData.ObtainQtyObj>> setRewardList = new List<List<NetData.ObtainQtyObj>>();
        for(int i = 0; i < spwanList.Count; i++) {
            string strKey = spwanList[i].ut_id;
            TournamentRewardParam rewardParam = NetTable.GetTournamentRewardParam(strKey);
            setRewardList.Add(rewardParam == null ? new List<NetData.ObtainQtyObj>() : rewardParam.rewards);
        }

        grid.SetCondition(setRewardList);
        grid.Init(ScrollRectFlip.Flip.Horizontal, 0, true, null);
        // A swipe on the grid updates the selection here, keeping the arrows and info in step with
        // the page shown.
        grid.SetFlipBeginCallBack(targetIdx => {
            nowRewardIdx = targetIdx;
            UpdateMoveArrow();
        });
    }

    /// <summary>
    /// Shows the details of spwanList[nowRewardIdx]; with an empty list it blanks the texts and
    /// disables spawning.
    /// </summary>
    private void UpdateSpwanInfo() {
        var activate = spwanList.Count > 0;

        var nowSpwanInfo = !activate ? null : spwanList[nowRewardIdx];
        if(!activate) {
            txtRegistCnt.text = string.Empty;
            txtPlayTime.text = txtReadyTime.text = txtBuff.text = txtNeedTicket.text = txtSpwanPrice.text = string.Empty;
            imgSpwanMonetary.sprite = SprRefer.Instance.GetMoneySprite(UIHelper.Money.rb.ToString(), false);

            btnSpwan.interactable = false;
            return;
        }

        txtRegistCnt.text = nowSpwanInfo.j_user.ToString();

        txtPlayTime.text = GetTimeText(nowSpwanInfo.passage_time);
        txtReadyTime.text = GetTimeText(nowSpwanInfo.preparation_time);

        txtBuff.text = string.Format(NetTable.GetUITxt("user_tournament_information_48"), nowSpwanInfo.buff_per);

        txtNeedTicket.text = nowSpwanInfo.need_ticket <= 0 ? NetTable.GetUITxt("user_tournament_information_97") : string.Format(NetTable.GetUITxt("user_tournament_information_96"), nowSpwanInfo.need_ticket);
        // Tickets are used only when the option needs some and the player holds enough. For
        // example, need_ticket 2 with 1 held falls back to price in the option's currency;
        // need_ticket 0 always uses price.
        bBuyTicket = nowSpwanInfo.need_ticket > 0 && NetManager.monetary.tt >= nowSpwanInfo.need_ticket;
        txtSpwanPrice.text = !bBuyTicket ? string.Format(NetTable.GetUITxt("common_number3"), nowSpwanInfo.price) : string.Format(NetTable.GetUITxt("common_number1"), nowSpwanInfo.need_ticket);
        imgSpwanMonetary.sprite = bBuyTicket ? UIHelper.GetIconSprite(UIHelper.ICO.ticket, UIHelper.Ticket.tt.ToString()) : SprRefer.Instance.GetMoneySprite(nowSpwanInfo.monetary, false);

        btnSpwan.interactable = true;
    }

    /// <summary>
    /// Formats minutes as hours and minutes. For example, 90 gives h=1, m=30 and both parts; 120
    /// gives the hour text only; 45 gives the minute text with 45.
    /// </summary>
    private string GetTimeText(int pMin) {
        string text;

        int h = pMin / 60;
        if(h > 0) {
            int m = pMin % 60;
            if(m == 0) {
                text = string.Format(NetTable.GetUITxt("user_tournament_information_46"), h);
            } else {
                text = string.Format("{0} {1}", string.Format(NetTable.GetUITxt("user_tournament_information_46"), h), string.Format(NetTable.GetUITxt("user_tournament_information_44"), m));
            }
        } else {
            text = string.Format(NetTable.GetUITxt("user_tournament_information_44"), pMin);
        }

        return text;
    }

    /// <summary>
    /// Enables each arrow only if there is an option on that side. For example, with 3 options,
    /// index 0 enables only the right arrow and index 2 only the left; with none, both are off. It
    /// always ends by refreshing the shown info.
    /// </summary>
    private void UpdateMoveArrow() {
        HideRewardDesc();

        bool move = nowRewardIdx < spwanList.Count - 1;
        btnRewardR.GetComponent<Image>().sprite = !move ? sprArrowOff : sprArrowOn;
        btnRewardR.interactable = move;

        move = nowRewardIdx > 0;
        btnRewardL.GetComponent<Image>().sprite = !move ? sprArrowOff : sprArrowOn;
        btnRewardL.interactable = move;

        UpdateSpwanInfo();
    }

    private IEnumerator ShowRewardDesc() {
        objRewardDesc.SetActive(true);
        yield return WaitSecond.Get(3.0f);
        objRewardDesc.SetActive(false);
    }

    /// <summary>
    /// The optional event parameter lets this method serve directly as an EventTrigger Select
    /// listener.
    /// </summary>
    private void HideRewardDesc(BaseEventData eventData = null) {
        if(coroutineShowRewardDesc != null) StopCoroutine(coroutineShowRewardDesc);
        objRewardDesc.SetActive(false);
    }

    /// <summary>
    /// The left arrow is disabled at index 0, so this cannot step below zero.
    /// </summary>
    private void OnPrev() {
        nowRewardIdx--;
        grid.MoveGridItems(nowRewardIdx, false);

        UpdateMoveArrow();
    }

    /// <summary>
    /// The right arrow is disabled at the last index, so the index stays within spwanList.
    /// </summary>
    private void OnNext() {
        nowRewardIdx++;
        grid.MoveGridItems(nowRewardIdx, false);

        UpdateMoveArrow();
    }

    /// <summary>
    /// Dims and locks the password field when the secret toggle is off; the typed text is kept but
    /// not sent.
    /// </summary>
    private void OnActivatePassword(bool pActivate) {
        inputPassword.inputText.textComponent.color = !pActivate ? DIM_COLOR : Color.white;
        inputPassword.interactable = pActivate;
        inputPassword.inputText.interactable = pActivate;
    }
    /// <summary>
    /// Validates the secret password and the currency balance, then asks for confirmation before
    /// calling the callback with the selected settings and closing the popup.
    /// </summary>
    private void OnSpwanTournament() {
        if(spwanList.Count == 0) return;

        if(toggleSecreat.isOn && string.IsNullOrEmpty(inputPassword.text)) {
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 350), NetTable.GetUITxt("pvproom_create_err"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
            return;
        }

        var nowSpwanInfo = spwanList[nowRewardIdx];
        // The amount and currency key follow bBuyTicket, so a ticket purchase sends need_ticket
        // with the ticket key.
        var spwanPrice = !bBuyTicket ? nowSpwanInfo.price : nowSpwanInfo.need_ticket;
        var strMoneyType = !bBuyTicket ? nowSpwanInfo.monetary : UIHelper.Ticket.tt.ToString();
        if(!bBuyTicket) {
            // dn is passed as the fallback for the conversion. Only dn and rb balances are
            // checked, so any other currency goes straight to confirmation.
            var moneyType = GameUtil.ConvertEnum<UIHelper.Money>(strMoneyType, UIHelper.Money.dn);
            if(moneyType == UIHelper.Money.dn) {
                if(NetManager.monetary.dn < spwanPrice) {
                    ShowChargePopup(false);
                    return;
                }
            } else if(moneyType == UIHelper.Money.rb) {
                if(NetManager.monetary.rb < spwanPrice) {
                    ShowChargePopup(true);
                    return;
                }
            }
        }

        string iconType = bBuyTicket ? UIHelper.ICO.ticket.ToString() : UIHelper.ObtainType.money.ToString();
        var consumName = NetTable.GetObjTxtTitle(UIHelper.GetObjectKeyWithUnderLine(iconType, strMoneyType));
        // nowSpwanInfo is captured now, so the callback uses the option shown at confirmation even
        // if the selection changes later.
        UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_selectable_700_400.SetContents(string.Format(NetTable.GetUITxt("user_tournament_information_51"), spwanPrice, consumName)), pSelect => {
            switch(pSelect) {
                case AlertBox.UserSelect.OK:
                    if(string.IsNullOrEmpty(inputRoomName.text)) {
                        // An empty room name takes the input's hint text before it is sent.
                        inputRoomName.text = inputRoomName.hintText.text;
                    }

                    if(callback != null) callback(inputRoomName.text, (int)MODES[dropdownMode.value], TEAM_TYPES[dropdownTeamType.value].ToString(), !toggleGradeOnOff.isOn ? "n" : "y", !toggleSecreat.isOn ? string.Empty : inputPassword.text, nowSpwanInfo.ut_id, strMoneyType, spwanPrice);

                    SingletonWithMono<PopupManager>.Instance.ClosePopup();

                    break;
            }
        });
    }

    /// <summary>
    /// Offers the store page for the missing currency: the ruby text and IAP for rb, otherwise the
    /// den ones.
    /// </summary>
    private void ShowChargePopup(bool pIsRuby) {
        var strCharge = !pIsRuby ? NetTable.GetUITxt("den_lack") : NetTable.GetUITxt("ruby_lack");
        var iapType = !pIsRuby ? UIStore.IAP.DEN : UIStore.IAP.RUBY;
        UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_selectable_700_400.SetContents(strCharge), pSelect => {
            switch(pSelect) {
                case AlertBox.UserSelect.OK:
                    UISceneController.Instance.SpwanStoreIAP(iapType);

                    break;
            }
        });
    }
}
