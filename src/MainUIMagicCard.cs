/*
 * Drives a four-tab gacha screen: picking a tab sets the prize type, its price labels, title art
 * and the countdown to that entry's end time, and the buy or gift buttons lead through a confirm
 * box to a server call. On success the screen switches to the gacha result page. OnEnter wires
 * every button, reloads the end times and restarts the countdown coroutine. A separate server
 * request fills the shared reward counter, which drives the progress bar and the claim button.
 * gachaCnt, gachaPrice and nowType are set by the tab and button handlers and read later by the
 * confirm box and the buy request.
 */
using GameLib;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainUIMagicCard : UIBaseState
{
    /// <summary>
    /// Each value except none maps to a tab whose index is the value minus one, so before is tab 0
    /// and v is tab 3; none is never set by a tab.
    /// </summary>
    public enum PRIZE_TYPE
    {
        none,
        before,
        acc,
        o,
        v,
    }

    public delegate void OnGiftFriendCallback(long pUserSeq, string pUserNick);

    public Sprite sprRuby;
    public Sprite sprTicket;

    public Button btnGift_1;
    public Button btnGift_5;
    public Button btnBuy_1;
    public Button btnBuy_5;
    public Button btnReward;
    public Button btnGift;
    public Button[] btnSelectTab;
    public Button[] btnObtainInfo;

    public Image imgRevalueType_1;
    public Image imgRevalueType_5;
    public Image imgTitleBg;
    public Image imgTitleIcon;
    public Image[] imgTabs;

    public Text txtTitle;
    public Text txtRemainTime;
    public Text txtBuyPrice_1;
    public Text txtGiftPrice_1;
    public Text txtBuyPrice_5;
    public Text txtGiftPrice_5;
    public Text txtRewardProgress;

    public Slider sliderReward;

    public GameObject[] objSelectedTab;
    public GameObject[] objDeselectedTab;

    public Sprite[] sprTitleBg;
    public Sprite[] sprTitleIcon;

    public Sprite[] sprGetItemBtn;

    /// <summary>
    /// Holds the number of pulls chosen by the last buy or gift button; it is reset to -1 on each
    /// OnEnter and read by ShowConfirmMsg and SendBuy.
    /// </summary>
    private int gachaCnt = default;
    /// <summary>
    /// Unit price of the current tab, written by UpdatePrice and multiplied by gachaCnt for the
    /// confirm text.
    /// </summary>
    private int gachaPrice = default;
    /// <summary>
    /// End times copied from the server's magic gacha list, indexed the same way as the tabs.
    /// </summary>
    private List<DateTime> pivotDt = new List<DateTime>();
    private PRIZE_TYPE nowType = PRIZE_TYPE.before;
    /// <summary>
    /// Set after a successful purchase so that the next OnEnter keeps nowType instead of falling
    /// back to the first tab.
    /// </summary>
    private bool bKeepPrizeType = false;

    /// <summary>
    /// One outline color per tab, indexed by the tab index in SetSelectTab.
    /// </summary>
    private Color[] colorTitle = new Color[]
    {
        new Color32(245, 36, 75, 255),
        new Color32(255, 84, 137, 255),
        new Color32(240,162,26, 255),
        new Color32(222,70,207, 255),
    };

    protected override void OnDisable()
    {
        // Stopping by name only affects coroutines that were started by name, which is how
        // UpdateRemainTime is always started here.
        StopCoroutine("UpdateRemainTime");
    }

    public override void OnEnter()
    {
        gachaCnt = -1;

        // The request runs asynchronously; the progress bar updates only when the reply arrives.
        RefreshRewardInfo();

        gameObject.SetActive(true);

        SetInteraction();

        txtTitle.text = NetTable.GetUITxt(string.Format("magic_{0}", nowType));

        // The list is rebuilt on every entry so that the countdown uses the end times currently
        // held by NetManager.
        pivotDt.Clear();
        for (int i = 0; NetManager.hotTimeStatus.magic_gacha_list.Count > i; ++i)
            pivotDt.Add(NetManager.hotTimeStatus.magic_gacha_list[i].to_dt);

        // The flag is consumed once: a return from a purchase keeps the tab, and every other entry
        // resets it to before.
        if (bKeepPrizeType == true)
            bKeepPrizeType = false;
        else
            nowType = PRIZE_TYPE.before;

        // Icon names are numbered from 01, so tab 0 loads Gacha_product01.
        for (int i = 0; i < imgTabs.Length; ++i)
            imgTabs[i].sprite = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.magicgacha, "Gacha_product" + (i + 1).ToString("D2")));

        // Maps the prize type back to a tab index; none (0) is clamped to tab 0.
        SetSelectTab(Mathf.Max(0, (int)nowType - 1));

        // Stopping first keeps a single countdown loop running when the screen is re-entered.
        StopCoroutine("UpdateRemainTime");
        StartCoroutine("UpdateRemainTime");
    }

    public override void OnLeave()
    {
        StopCoroutine("UpdateRemainTime");
        gameObject.SetActive(false);
    }

    private void SetInteraction()
    {
        for (int i = 0; i < btnSelectTab.Length; ++i)
        {
            // The loop variable is copied so that each lambda keeps its own tab index rather than
            // the final value of i.
            int index = i;
            // Listeners are cleared before being added so that repeated OnEnter calls do not stack
            // handlers.
            btnSelectTab[i].onClick.RemoveAllListeners();
            btnSelectTab[i].onClick.AddListener(() => SetSelectTab(index));
        }

        btnReward.onClick.RemoveAllListeners();
        btnReward.onClick.AddListener(() =>
        {
            OnSendGetReward();
        });

        btnGift.onClick.RemoveAllListeners();
        btnGift.onClick.AddListener(() =>
        {
            PopObtainInfo pop;
            EventBoxParam eventParam;
            eventParam = NetTable.GetEventBoxParam("em0001");
            pop = PopupManager.Instance.OpenPopup<PopObtainInfo>();
            pop.Init(PopObtainInfo.CallType.EBOX, eventParam.view, eventParam.eventbox_id, new List<NetData.ObtainObj>(eventParam.GetObtainList()), true);
        });

        SetBuyButton();
    }

    private void SetSelectTab(int index)
    {
        for (int i = 0; i < objSelectedTab.Length; ++i)
        {
            // Every obtain-info button is cleared, and only the selected tab's button gets a new
            // listener, so deselected tabs do nothing when clicked.
            btnObtainInfo[i].onClick.RemoveAllListeners();
            if (index == i)
            {
                objSelectedTab[i].SetActive(true);
                objDeselectedTab[i].SetActive(false);

                btnObtainInfo[i].onClick.AddListener(() =>
                {
                    PopMagicCardObtain pop = PopupManager.Instance.OpenPopup<PopMagicCardObtain>();
                    pop.ResetList(index);
                    pop.SetCloseCallback(() =>
                    {

                    });
                });
            }
            else
            {
                objSelectedTab[i].SetActive(false);
                objDeselectedTab[i].SetActive(true);
            }
        }

        // Tab index 1, for example, becomes acc (2), and the same name is used for the title text
        // key.
        nowType = (PRIZE_TYPE)(index + 1);
        string type = Enum.GetName(typeof(PRIZE_TYPE), index + 1);
        txtTitle.text = NetTable.GetUITxt(string.Format("magic_{0}", type));
        txtTitle.gameObject.GetComponent<Outline>().effectColor = colorTitle[index];

        imgTitleBg.sprite = sprTitleBg[index];
        imgTitleIcon.sprite = sprTitleIcon[index];

        // Updates gachaPrice, so the confirm box always uses the price of the tab that was
        // selected last.
        UpdatePrice(nowType);

        // The countdown is restarted so that it reads the new tab's end time at once.
        StopCoroutine("UpdateRemainTime");
        StartCoroutine("UpdateRemainTime");
    }

    private void SetBuyButton()
    {
        // When this option is on, the gift buttons are hidden and left without listeners.
        bool bProductIOS = NetManager.EnableIOSOption;

        btnGift_1.gameObject.SetActive(!bProductIOS);
        btnGift_5.gameObject.SetActive(!bProductIOS);

        if (!bProductIOS)
        {
            btnGift_1.onClick.RemoveAllListeners();
            btnGift_1.onClick.AddListener(() =>
            {
                OnGift(1);
            });

            btnGift_5.onClick.RemoveAllListeners();
            btnGift_5.onClick.AddListener(() =>
            {
                OnGift(5);
            });
        }

        btnBuy_1.onClick.RemoveAllListeners();
        btnBuy_1.onClick.AddListener(() =>
        {
            OnBuy(1);
        });

        btnBuy_5.onClick.RemoveAllListeners();
        btnBuy_5.onClick.AddListener(() =>
        {
            OnBuy(5);
        });

        UpdatePrice(nowType);
    }

    private void RefreshRewardInfo()
    {
        // The loader is shown before the request and hidden in the reply whether or not the
        // request failed.
        UISceneController.Instance.TCPLoader(true);
        NetManager.MagicGachaRewardRefresh(delegate (NetManager.ErrorCode errCode)
        {
            UISceneController.Instance.TCPLoader(false);

            if (errCode != NetManager.ErrorCode.NONE)
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(errCode.ToString()),
                        32, "message_btn_confirm", "message_btn_cancel"), null);
                return;
            }

            UpdateReward();
        });
    }

    private void UpdateReward()
    {
        UpdateGetRewardButton();
        // The ratio is capped at 1, so cnt 12 with max_cnt 10 fills the bar while the text still
        // reads 12/10.
        sliderReward.value = Mathf.Min((float)NetManager.magicGachaRewardInfo.cnt / (float)NetManager.magicGachaRewardInfo.max_cnt, 1);
        txtRewardProgress.text = string.Format("{0}/{1}", NetManager.magicGachaRewardInfo.cnt, NetManager.magicGachaRewardInfo.max_cnt);
    }

    private void SetReward(int pCount)
    {
        // The shared counter is overwritten so that OnSendGetReward and UpdateGetRewardButton see
        // the server's new count.
        NetManager.magicGachaRewardInfo.cnt = pCount;
        sliderReward.value = Mathf.Min((float)pCount / (float)NetManager.magicGachaRewardInfo.max_cnt, 1);
        txtRewardProgress.text = string.Format("{0}/{1}", pCount, NetManager.magicGachaRewardInfo.max_cnt);

        UpdateGetRewardButton();
    }

    private void OnSendGetReward()
    {
        // The claim is only sent once the counter has reached its maximum; otherwise the click
        // does nothing.
        if (NetManager.magicGachaRewardInfo.cnt < NetManager.magicGachaRewardInfo.max_cnt)
            return;

        NetManager.GetMagicGachaReward((pErrCode, pResult, pRewardCount) =>
        {
            if (pErrCode == NetManager.ErrorCode.NONE)
            {
                SetReward(pResult);
            }

            // The notice is shown whether or not the request succeeded, using the reward count
            // from the reply.
            UISceneController.Instance.ShowAlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContents(string.Format(NetTable.GetUITxt("magic_reward_notice"), pRewardCount)));
        });
    }

    private void OnGift(int pCnt)
    {
        // Stored before the friend refresh because ShowConfirmMsg later reads it from the friend
        // picker's callback.
        gachaCnt = pCnt;
        NetManager.FriendsRefresh(pErrCode =>
        {
            switch (pErrCode)
            {
                case NetManager.ErrorCode.NONE:
                    // The picker calls ShowConfirmMsg with the chosen friend's sequence and
                    // nickname.
                    PopGiftFriend pop = PopupManager.Instance.OpenPopup<PopGiftFriend>();
                    pop.InitMagicGachaData(ShowConfirmMsg);
                    break;

                default:
                    ShowErrorCode(pErrCode);
                    break;
            }
        });

    }

    private void UpdatePrice(PRIZE_TYPE pType)
    {
        // Converts the prize type to a list index, with none clamped to 0.
        int nowIndex = Mathf.Max(0, (int)pType - 1);

        // A missing status, a missing entry or a price of zero or less is treated as the event
        // being over.
        if (null == NetManager.hotTimeStatus)
        {
            OnEventFinish();
            return;
        }

        if (null == NetManager.hotTimeStatus.magic_gacha_list[nowIndex])
        {
            OnEventFinish();
            return;
        }

        gachaPrice = NetManager.hotTimeStatus.magic_gacha_list[nowIndex].unit_price;

        if (0 >= gachaPrice)
        {
            OnEventFinish();
            return;
        }

        // Only the first tab can show the tm balance: with tm 3 and price 30, the single-pull
        // label shows 3 with the ticket sprite, while the five-pull label shows 150 with the ruby
        // sprite because 3 is below 5.
        if (nowIndex == 0)
        {
            bool bPaidRuby = NetManager.monetary.tm > 0;
            txtBuyPrice_1.text = string.Format(NetTable.GetUITxt("common_number1"), (bPaidRuby == true ? NetManager.monetary.tm : gachaPrice));
            imgRevalueType_1.sprite = (bPaidRuby == false ? sprRuby : sprTicket);
            bPaidRuby = NetManager.monetary.tm >= 5;
            txtBuyPrice_5.text = string.Format(NetTable.GetUITxt("common_number1"), (bPaidRuby == true ? NetManager.monetary.tm : gachaPrice * 5));
            imgRevalueType_5.sprite = (bPaidRuby == false ? sprRuby : sprTicket);
        }
        else
        {
            txtBuyPrice_1.text = string.Format(NetTable.GetUITxt("common_number1"), gachaPrice);
            imgRevalueType_1.sprite = sprRuby;

            txtBuyPrice_5.text = string.Format(NetTable.GetUITxt("common_number1"), gachaPrice * 5);
            imgRevalueType_5.sprite = sprRuby;
        }

        // Gift prices always use the plain price, because tm is not applied to gifts.
        txtGiftPrice_1.text = string.Format(NetTable.GetUITxt("common_number1"), gachaPrice);
        txtGiftPrice_5.text = string.Format(NetTable.GetUITxt("common_number1"), gachaPrice * 5);
    }

    private void OnBuy(int pCnt)
    {
        gachaCnt = pCnt;
        ShowConfirmMsg();
    }

    /// <summary>
    /// A sequence of -1 means a purchase for oneself; the default values let OnBuy call this with
    /// no arguments.
    /// </summary>
    private void ShowConfirmMsg(long pUserSeq = -1, string pUserNick = "")
    {
        int pickCnt = UIHelper.GetMagicCardPickCnt(gachaCnt);

        string strContents = string.Empty;
        if (pUserSeq == -1)
        {
            // For a self-purchase on the before tab with enough tm, the text names the pull count
            // instead of the ruby cost; in every other case it shows gachaCnt times gachaPrice,
            // for example 5 times 30 is 150.
            if (NetManager.monetary.tm >= gachaCnt)
            {
                strContents = nowType != PRIZE_TYPE.before ?
                    string.Format(NetTable.GetUITxt("magic_head"), gachaCnt * gachaPrice, pickCnt) :
                    string.Format(NetTable.GetUITxt("magic_headcard"), gachaCnt, pickCnt);
            }
            else
            {
                strContents = string.Format(NetTable.GetUITxt("magic_head"), gachaCnt * gachaPrice, pickCnt);
            }
        }
        else
        {
            strContents = string.Format(NetTable.GetUITxt("magic_agree"), pUserNick, gachaCnt * gachaPrice, pickCnt);
        }

        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400), strContents,
                32, "message_btn_confirm", "message_btn_cancel"), (AlertBox.UserSelect pUserSelect) =>
                {
                    if (AlertBox.UserSelect.OK != pUserSelect)
                        return;

                    // For a gift, the friend picker is closed before the request is sent.
                    if (pUserSeq != -1)
                    {
                        SingletonWithMono<PopupManager>.Instance.ClosePopup();
                    }

                    SendBuy(pUserSeq, pUserNick);
                });
    }

    private void SendBuy(long pUserSeq, string pUserNick)
    {
        UISceneController.Instance.TCPLoader(true);
        // The cast sends the prize type's numeric value, from 1 to 4, together with the pull count
        // and the receiver's sequence, which is -1 for a self-purchase.
        NetManager.ExcuteCostumeCacha((int)nowType, gachaCnt, pUserSeq, (pErrCode, pObtainList) =>
        {
            UISceneController.Instance.TCPLoader(false);

            if (pErrCode == NetManager.ErrorCode.NONE)
            {
                UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_MAGIC_GACHA, false);
                // The result page is given the same count, price, receiver and prize type that
                // were used in the request, along with the items the server returned.
                UISceneController.Instance.current.GetComponent<MainUIMagicGacha>().InitData(gachaCnt, gachaPrice, pUserSeq, pUserNick, pObtainList, nowType);

                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
                // Makes the next OnEnter keep the tab that was just bought from.
                bKeepPrizeType = true;
            }
            else if (pErrCode == NetManager.ErrorCode.ERROR_MAGICGACHA_EXPIRATION)
            {
                OnEventFinish();
            }
            else if (pErrCode == NetManager.ErrorCode.ERROR_MAGICGACHA_RUBY)
            {
                ShowChargePopup();
                return;
            }
            else
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(pErrCode.ToString()),
                        32, "message_btn_confirm", "message_btn_cancel"), null);
            }
        });
    }

    private IEnumerator UpdateRemainTime()
    {
        // The loop also ends by itself when the screen is deactivated, because the condition is
        // checked again after each wait.
        while (gameObject.activeInHierarchy == true)
        {
            if (null == NetManager.hotTimeStatus)
            {
                OnEventFinish();
                break;
            }

            if (null == NetManager.hotTimeStatus.magic_gacha_list)
            {
                OnEventFinish();
                break;
            }

            // The end time is taken from the same index as the current tab, so switching tabs
            // restarts the countdown against that tab's entry.
            TimeSpan remainTime = pivotDt[Mathf.Max(0, (int)nowType - 1)] - NetManager.ServerTime;
            if (remainTime.TotalSeconds < 0)
            {
                OnEventFinish();
                break;
            }

            // One day or more shows whole days and refreshes every minute; for example, 2 days and
            // 3 hours shows 2.
            if (remainTime.TotalDays >= 1)
            {
                txtRemainTime.text = string.Format(NetTable.GetUITxt("magic_period_day"), remainTime.Days);
                yield return WaitSecond.Get(60);
                continue;
            }

            // Between one hour and one day, hours and minutes are shown, so 5 hours 20 minutes
            // shows 5 and 20, with a refresh every minute.
            if (remainTime.TotalDays < 1 && remainTime.TotalHours > 1)
            {
                txtRemainTime.text = string.Format(NetTable.GetUITxt("magic_period_time"), remainTime.Hours, remainTime.Minutes);
                yield return WaitSecond.Get(60);
                continue;
            }

            // In the last hour, only minutes are shown and the text refreshes every second, so 45
            // minutes shows 45.
            txtRemainTime.text = string.Format(NetTable.GetUITxt("magic_period_minute"), remainTime.Minutes);
            yield return WaitSecond.Get(1);
        }
    }

    private void ShowChargePopup()
    {
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400), NetTable.GetUITxt("ruby_lack"),
                32, "message_btn_confirm", "message_btn_cancel"), (AlertBox.UserSelect userSelect) =>
                {
                    if (AlertBox.UserSelect.OK == userSelect)
                    {
                        // Opens the ruby store only when the player confirms.
                        UISceneController.Instance.SpwanStoreIAP(UIStore.IAP.RUBY);
                    }
                });
    }

    private void OnEventFinish()
    {
        // Back navigation is blocked while the notice is open and is restored when any button is
        // pressed, just before returning to the main screen.
        UISceneController.Instance.IsAllowMoveBack = false;
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("magic_close"),
                32, "message_btn_confirm", "message_btn_cancel"), select =>
                {
                    UISceneController.Instance.IsAllowMoveBack = true;
                    // Closes the top popup, such as the friend picker, so that nothing remains
                    // over the main screen.
                    SingletonWithMono<PopupManager>.Instance.ClosePopup();
                    UISceneController.Instance.BackToMain();
                });
    }

    private void ShowErrorCode(NetManager.ErrorCode errCode)
    {
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(errCode.ToString()),
                32, "message_btn_confirm", "message_btn_cancel"), null);
    }

    private void UpdateGetRewardButton()
    {
        // Sprite 0 marks a reward that can be claimed and sprite 1 marks one that cannot, using
        // the same cnt against max_cnt test as OnSendGetReward.
        btnReward.GetComponent<Image>().sprite = (NetManager.magicGachaRewardInfo.cnt >= NetManager.magicGachaRewardInfo.max_cnt) ? sprGetItemBtn[0] : sprGetItemBtn[1];
    }
}
