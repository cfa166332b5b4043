/*
 * Lets the player pick a quantity either to buy a ticket item with a currency (Get mode) or to
 * donate fam coins (Give mode). InitData fixes the item, the mode, the currency and the upper
 * bound. SetInteraction, run from OnEnter, wires the buttons and the scrollbar. The scrollbar
 * alone sets the count: plus, minus and max only move it, and its change handler recomputes the
 * count, the labels and, in Get mode, whether the balance covers the cost. Get and Give each send
 * one server request, then close on success or show an alert.
 */
using GameLib;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopItemCountManage : UIBasePopup
{
    /// <summary>
    /// Upper bound on the count for tickets; fam coins use the player's current coin balance
    /// instead.
    /// </summary>
    private static readonly int TICKET_MAX_CNT = 100;
    /// <summary>
    /// Purchase key pattern that OnGet fills with the item id and the first character of the
    /// currency name, so item "A" paid with rb becomes "A_r".
    /// </summary>
    private static readonly string TICKET_ID_FORM = "{0}_{1}";
    public enum ItemType
    {
        Ticket = 0,
        FamCoin = 1
    }
    public enum Mode
    {
        Get = 0,
        Give = 1
    }

    /// <summary>
    /// Invoked only after a successful donation; null is allowed and skipped.
    /// </summary>
    private System.Action onRefreshCallback;

    public void SetRefreshListener(System.Action pCallback)
    {
        onRefreshCallback = pCallback;
    }

    public Sprite sprEnable;
    public Sprite sprDisable;
    public Image imgGet;
    public Image imgGive;
    public Image imgCost;
    public Text txtTitle;
    public Text txtItemCnt;
    public Text txtCnt;
    public Text txtCost;
    public Text txtGet;
    public Text txtGive;

    public Button btnClose;
    public Button btnGet;
    public Button btnGive;
    public Button btnPlus;
    public Button btnMinus;
    public Button btnMax;
    public GameObject objNotUseMax;
    public Scrollbar scrollBar;

    [SerializeField]
    private RewardBase rewardBase;

    private UIHelper.Money revalueType; //재화회수와 공급량의 화폐 종류는 같다.
    private string itemID;
    private int count;
    private int revalue; // 아이템 1개당 획득 또는 차감 되는 화폐량
    /// <summary>
    /// Top of the count range; zero means nothing can be chosen and the count stays 0.
    /// </summary>
    private int maxValue; // 최댓값

    private ItemType nowType;
    private Mode nowMode;

    public override void OnEnter()
    {
        SetInteraction();
    }

    private void SetInteraction()
    {
        // Listeners are cleared before adding so repeated OnEnter calls do not stack duplicate
        // handlers.
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(SingletonWithMono<PopupManager>.Instance.ClosePopup);

        btnPlus.onClick.RemoveAllListeners();
        btnPlus.onClick.AddListener(() => UpdateModifyCount(true));

        btnMinus.onClick.RemoveAllListeners();
        btnMinus.onClick.AddListener(() => UpdateModifyCount(false));


        btnGive.onClick.RemoveAllListeners();
        btnGive.onClick.AddListener(OnGive);

        scrollBar.onValueChanged.RemoveAllListeners();
        scrollBar.onValueChanged.AddListener(UpdateScrollValue);

        btnMax.onClick.RemoveAllListeners();
        btnMax.onClick.AddListener(() =>
        {
            // Setting the value to 1 fires the scrollbar handler, which sets count to maxValue.
            if (nowMode != Mode.Give) return;
            if (maxValue == 0) return;
            scrollBar.value = 1;
        });

        btnGet.onClick.RemoveAllListeners();
        btnGet.onClick.AddListener(OnGet);
    }

    /// <summary>
    /// Instantiate 이후 1회 호출해야 함
    /// </summary>
    /// <param name="pType">현재 항목</param>
    /// <param name="pId">아이템 id</param>
    /// <param name="pThumb">아이템 썸네일</param>
    /// <param name="pRevalueType">재화의 종류(루비 또는 동전)</param>
    /// <param name="pRevalue">아이템 1개당 충전되는 화폐량</param>
    public void InitData(ItemType pType, Mode pMode, string pId, string pThumb, UIHelper.Money pRevalueType, int pRevalue = 0)
    {
        nowType = pType;
        nowMode = pMode;
        itemID = pId;
        revalueType = pRevalueType;

        revalue = pRevalue;

        switch (nowType)
        {
            case ItemType.Ticket:
                txtTitle.text = NetTable.GetUITxt("store_costume_purchase_item");
                maxValue = TICKET_MAX_CNT;
                rewardBase.UpdateReward(UIHelper.ObtainType.item, pId, maxValue);
                break;
            case ItemType.FamCoin:
                txtTitle.text = NetTable.GetUITxt("fam_benefit_button_02");
                maxValue = NetManager.monetary.fc;
                rewardBase.UpdateReward(UIHelper.ObtainType.money, pId, maxValue);
                break;

        }

        imgCost.sprite = SprRefer.Instance.GetMoneySprite(pRevalueType.ToString());

        UpdateActivity(nowMode == Mode.Get);
        // Assigning 0 fires no change event when the value is already 0, so the handler is also
        // called directly to fill the count and labels.
        scrollBar.value = 0;
        UpdateScrollValue(0);
    }

    private void UpdateActivity(bool pIsGet)
    {
        btnGet.gameObject.SetActive(pIsGet);
        // In Give mode the Give button is greyed out when maxValue is 0, as with a zero fam coin
        // balance.
        if (!pIsGet)
            UpdateGiveState(maxValue != 0);
        btnGive.gameObject.SetActive(!pIsGet);
        btnMax.gameObject.SetActive(!pIsGet);
        objNotUseMax.SetActive(pIsGet);
    }

    // 수량 변경
    private void UpdateModifyCount(bool pPlus)
    {
        int cnt = count + (pPlus ? 1 : -1);

        // 이것도 필요 없지만, double 체크 차원
        if (cnt > maxValue || cnt < 1) return;

        count = cnt;

        // Setting the scrollbar fires UpdateScrollValue, which maps back to the same count: with
        // maxValue 100, going from 26 to 27 sets 26/99, and 99 × 26/99 + 1 gives 27.
        scrollBar.value = (float)(count - 1) / (maxValue - 1);
    }

    private void UpdateScrollValue(float pValue)
    {
        // Maps 0..1 onto 1..maxValue: with maxValue 100 and value 0.25, 99 × 0.25 = 24.75 rounds
        // to 25, giving count 26.
        count = maxValue == 0 ? 0 : Mathf.RoundToInt((maxValue - 1) * pValue) + 1;
        txtCnt.text = string.Format(NetTable.GetUITxt("myinfo_payment"), count);

        // Give mode has no cost or held-item label, so it stops after the count.
        if (nowMode != Mode.Get) return;

        string key = ShopHelper.GetTicketItemKey(itemID);
        txtItemCnt.text = string.Format(NetTable.GetUITxt("myinfo_exp"), NetManager.monetary[key], count);

        // A revalue of 0, the default, makes every count affordable.
        int costValue = revalue * count;
        txtCost.text = string.Format(NetTable.GetUITxt("myinfo_payment"), costValue);

        // Only rb is checked against the ruby balance; every other currency is compared with the
        // dn balance.
        UpdateGetState(revalueType == UIHelper.Money.rb ?
            NetManager.monetary.rb >= costValue :
            NetManager.monetary.dn >= costValue);
    }
    private void UpdateGetState(bool bEnable)
    {
        // Disabling the component stops clicks, while the sprite and grey colours show the state.
        btnGet.enabled = bEnable;
        imgGet.sprite = bEnable ? sprEnable : sprDisable;
        txtCost.color = imgCost.color = txtGet.color = bEnable ? Color.white : Color.gray;
    }

    private void UpdateGiveState(bool bEnable)
    {
        btnGive.enabled = bEnable;
        imgGive.sprite = bEnable ? sprEnable : sprDisable;
        txtGive.color = bEnable ? Color.white : Color.gray;
    }

    private void OnGet()
    {

        string key = string.Format(TICKET_ID_FORM, itemID, revalueType.ToString()[0]);

        // The loader is switched on before the request and off first thing in the callback, so
        // every result clears it.
        UISceneController.Instance.TCPLoader(true);
        NetManager.PurchaseTicket(key, count, (errCode) =>
        {
            UISceneController.Instance.TCPLoader(false);

            // A lack of rubies or dn offers the matching store instead of the plain error alert,
            // and only OK closes the popup.
            if (errCode == NetManager.ErrorCode.OK)
            {
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                SingletonWithMono<PopupManager>.Instance.ClosePopup();
            }
            else if (errCode == NetManager.ErrorCode.ERROR_COUPLERING_ITEMMATERIAL_RUBY_LACK)
                ShowChargePopup(true);
            else if (errCode == NetManager.ErrorCode.ERROR_COUPLERING_ITEMMATERIAL_DEN_LACK)
                ShowChargePopup(false);
            else
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                       AlertBox.AlertType.CONFIRM,
                       new Vector2(700f, 400f),
                       NetTable.GetSystemTxt(errCode.ToString()), 32,
                       "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
            }
        });
    }

    private void OnGive()
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqSetFamDonate(count, (errCode) =>
        {
            UISceneController.Instance.TCPLoader(false);

            if (errCode == NetManager.ErrorCode.OK)
            {
                // Runs before REFRESH_PROFILE and the close, letting the opener update its own
                // view.
                if (null != onRefreshCallback)
                    onRefreshCallback();

                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                SingletonWithMono<PopupManager>.Instance.ClosePopup();
            }
            else
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
                      AlertBox.AlertType.CONFIRM,
                      new Vector2(700f, 400f),
                      NetTable.GetSystemTxt(errCode.ToString()), 32,
                      "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);

                // A not-joined error also asks listeners to refresh the fam info after the alert
                // is shown.
                if (errCode == NetManager.ErrorCode.ERROR_FAM_NOT_JOIN)
                    CustomEventManager.DispatchEvent(CustomEvt.REFRESH_FAM_INFO);
            }
        });
    }

    private void ShowChargePopup(bool pRuby)
    {
        string alertMsg = pRuby ? NetTable.GetUITxt("ruby_lack") : NetTable.GetUITxt("den_lack");

        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(
            AlertBox.AlertType.SELECTABLE,
            new Vector2(700f, 400f),
            alertMsg, 32,
            "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), userSelect =>
            {
                // Only YES opens the store page for the currency that ran short; any other choice
                // does nothing further here.
                if (userSelect == AlertBox.UserSelect.YES)
                {
                    UISceneController.Instance.SpwanStoreIAP(pRuby ? UIStore.IAP.RUBY : UIStore.IAP.DEN);
                }
            });
    }
}
