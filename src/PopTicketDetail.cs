/*
 * Shows a ticket item's description, owned count and the screen it leads to, with buttons to sell
 * the ticket, close the popup or jump to that screen. InitData must run before any button is
 * pressed, because it stores the key that the sell and move handlers read and the optional
 * callback that several move paths invoke just before changing page. The move handler closes the
 * popup first, then switches on the key to a method that either changes page at once or first
 * sends a network request. Those requests show the TCP loader while waiting and show an error
 * alert when the server returns an error code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameLib;
using static GameLib.NetData;
using UnityEngine.UI;

public class PopTicketDetail : UIBasePopup
{
    public Text itemDesc;

    public Text destination;

    public Button moveBtn;

    public Button closeBtn;

    public Button sellBtn;

    private Action moveAction;

    [SerializeField]
    private RewardBase rewardBase;

    private string itemKey;

    /// <summary>
    /// Maps each ticket key to a UI text key used for the destination label. "to" has a label here
    /// but no branch in MovePageEvent, so pressing move for it only closes the popup.
    /// </summary>
    private Dictionary<string, string> ticket_guide_dictionary = new Dictionary<string, string>
    {
        {
            "to",
            "screen_tarot"
        },
        {
            "tg",
            "screen_tarot"
        },
        {
            "tl",
            "screen_tarot"
        },
        {
            "tj",
            "screen_tarot"
        },
        {
            "tm",
            "screen_spell"
        },
        {
            "ts",
            "screen_ep"
        },
        {
            "tr",
            "screen_front"
        },
        {
            "tb",
            "screen_caht"
        },
        {
            "tp",
            "screen_caht"
        },
        {
            "tw",
            "screen_crown"
        },
        {
            "tt",
            "gm_tournament_title"
        },
        {
            "tv",
            "screen_shop"
        }
    };

    protected override void Start()
    {
        moveBtn.onClick.AddListener(MovePageEvent);
        closeBtn.onClick.AddListener(PopupManager.Instance.ClosePopup);
        sellBtn.onClick.AddListener(ShowSellPopup);
    }

    private void ShowSellPopup()
    {
        PopGemManage popGemManage = PopupManager.Instance.OpenPopup<PopGemManage>();
        // Opens the gem-management popup in sell mode for this ticket, passing the owned count
        // read from NetManager.monetary at the moment of the click.
        popGemManage.InitData(PopGemManage.Mode.Sell, PopGemManage.Type.Ticket, itemKey, NetManager.monetary[itemKey]);
    }

    public void InitData(string key, Action pMoveAction)
    {
        UIHelper.ObtainType uITypeFrom = UIHelper.ObtainType.ticket;
        string objectKeyWithUnderLine = UIHelper.GetObjectKeyWithUnderLine(uITypeFrom.ToString(), key);
        ObjectTextParam objectTextParam = NetTable.GetObjectTextParam(objectKeyWithUnderLine);
        // The reward widget shows the ticket with the count currently held in NetManager.monetary.
        rewardBase.UpdateReward(UIHelper.ObtainType.ticket, key, NetManager.monetary[key]);
        // Without text params for the key, the description is left empty rather than failing.
        itemDesc.text = ((objectTextParam == null) ? string.Empty : objectTextParam.des);
        destination.text = NetTable.GetUITxt(ticket_guide_dictionary.GetValue(key));
        moveAction = pMoveAction;
        // Only "tv" can hide the button, and only while the VIP ticket shop is disabled; every
        // other key keeps it visible.
        moveBtn.gameObject.SetActive(!key.Equals("tv") || NetManager.EnableVipTicketShop);
        // Stored last; ShowSellPopup and MovePageEvent both depend on it.
        itemKey = key;
    }

    private void MovePageEvent()
    {
        // The popup is closed before dispatch, so every handler below runs with this popup already
        // gone.
        PopupManager.Instance.ClosePopup();
        switch (itemKey)
        {
            case "tj":
            case "tg":
            case "tl":
                MoveLuckyBox();
                break;
            case "tm":
                MoveMagicCard();
                break;
            case "ts":
                MoveStory();
                break;
            case "tr":
                MoveCoupleRing();
                break;
            case "tb":
            case "tp":
                MoveBroadcast();
                break;
            case "tw":
                OnOpenCrown();
                break;
            case "tt":
                OnOpenUserTournament();
                break;
            case "tv":
                MoveVipTicketShop();
                break;
        }
    }

    private void CallMoveEvent()
    {
        // The callback is optional; InitData may have been given null.
        if (moveAction != null)
        {
            moveAction();
        }
    }

    private void MoveLuckyBox()
    {
        UISceneController.Instance.TCPLoader(true);
        // The loader is hidden only on success; on error the alert receives the TCP loader type.
        NetManager.GachaCoolTimeRefresh(delegate (NetManager.ErrorCode errCode, CoolTimeGacha list)
        {
            if (errCode == NetManager.ErrorCode.NONE)
            {
                UISceneController.Instance.TCPLoader(false);
                CallMoveEvent();
                UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_ITEMSHOP, false, true, false);
                // After the page change, the current page is expected to carry MainUIItemShop,
                // which receives the refreshed gacha cool-time list.
                UISceneController.Instance.current.GetComponent<MainUIItemShop>().InitData(UIHelper.CheckPage.ITEMSHOP, list, string.Empty);
                return;
            }
            UISceneController.Instance.ErrorAlertBox(errCode, PreventLoader.Type.TCP, null);
        });
    }

    private void MoveMagicCard()
    {
        CallMoveEvent();
        UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_MAGIC_CARD, false, true, false);
    }

    private void MoveStory()
    {
        // Requests the record for the last played episode only and changes page in the callback,
        // without showing the TCP loader.
        MainUISenarioSelect.RequestRecordWithRating(new int[]
        {
            GameConfiguration.Instance.LastEpi
        }, delegate
        {
            CallMoveEvent();
            UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_STORYMODE, false, true, false);
        });
    }

    private void MoveCoupleRing()
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.CoupleOnEnterRequest(NetManager.user.user_seq, true, delegate (NetManager.ErrorCode errCode, List<CoupleInQuery> pResult)
        {
            if (errCode == NetManager.ErrorCode.NONE)
            {
                // These flags are reset before the couple page opens.
                ChatUINetController.bWeddingOrCouple = false;
                MainUIDefault.IsRefreshAvatar = true;
                UISceneController.Instance.TCPLoader(false);
                // Any non-empty result opens the couple info category, and only the first
                // entry is used.
                bool hasCouple = pResult != null && pResult.Count > 0;
                OpenCouplePage((!hasCouple) ? null : pResult[0], (!hasCouple) ? MainUICouple.Category.NOT : MainUICouple.Category.INFO);
            }
            else
            {
                UISceneController.Instance.ErrorAlertBox(errCode, PreventLoader.Type.TCP, null);
            }
        });
    }

    private void OpenCouplePage(CoupleInQuery pCoupleInfo = null, MainUICouple.Category pCategory = MainUICouple.Category.NOT)
    {
        CallMoveEvent();
        UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_COUPLE, false, true, false);
        UIBaseState current = UISceneController.Instance.current;
        // If the page change did not leave a MainUICouple as the current page, the method returns,
        // so neither the couple data nor the category is applied.
        if (current == null)
        {
            return;
        }
        if (!(current is MainUICouple))
        {
            return;
        }
        MainUICouple mainUICouple = current as MainUICouple;
        mainUICouple.InitData(pCoupleInfo);
        mainUICouple.UpdateCategoryEnforce(pCategory, true);
    }

    private void MoveBroadcast()
    {
        // Returns to the main page, then opens the common chat with the sign board popup; this
        // path never calls the move callback.
        UISceneController.Instance.BackToMain();
        UISceneController.Instance.chatRefer.ShowChatWindow(ChatRefer.CHAT_TYPE.COMMON, string.Empty);
        UISceneController.Instance.chatRefer.OpenChatPopup<ChatSignBoard>(ChatPopBase.PopAlign.Left);
    }

    private void OnOpenCrown()
    {
        // Below level 25 an alert is shown and neither the callback nor the page change runs.
        if (NetManager.user.lvl < 25)
        {
            UISceneController.Instance.ErrorAlertBox(NetManager.ErrorCode.ERROR_CROWN_TYPE_03, PreventLoader.Type.None, null);
            return;
        }
        CallMoveEvent();
        UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_CROWN, false, true, false);
    }

    private void OnOpenUserTournament()
    {
        // While the defender flag is set, the tournament cannot be opened and only an alert is
        // shown.
        if (MusicStation_Defender.isDenfenceOn)
        {
            UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("gm_tournament_lack_00"), null);
            return;
        }
        // A missing hot-time status counts as tournament number 0. For example, a null status
        // gives 0, which goes to the tournament list instead of entering a tournament.
        int userTournamentNo = (NetManager.hotTimeStatus != null) ? NetManager.hotTimeStatus.user_tournament_no : 0;
        if (userTournamentNo <= 0)
        {
            OnUserTournamentList();
            return;
        }
        // The registration type, id and empty password are set before the enter request, so they
        // are already in place when the tournament page opens.
        DynamicEnvironment.ToGamePageRegistType = UIHelper.RegistType.USER;
        DynamicEnvironment.UserTournamentId = userTournamentNo;
        DynamicEnvironment.UserTournamentPassword = string.Empty;
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqTournamentEnter(1, delegate (NetManager.ErrorCode pErrorCode)
        {
            if (pErrorCode == NetManager.ErrorCode.NONE)
            {
                UISceneController.Instance.TCPLoader(false);
                UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_TOURNAMENT, true, true, false);
            }
            else if (pErrorCode == NetManager.ErrorCode.ERROR_USER_TOURNAMENT_05)
            {
                // This error falls back to the list with the loader still on; OnUserTournamentList
                // turns it on again and hides it in its own callback.
                this.OnUserTournamentList();
            }
            else
            {
                UISceneController.Instance.TCPLoader(false);
                UISceneController.Instance.ErrorAlertBox(pErrorCode, PreventLoader.Type.None, null);
            }
        });
    }

    private void OnUserTournamentList()
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqUserTournamentList(delegate (NetManager.ErrorCode pErrorCode, UserTournamentInfo pUserTournamentInfo)
        {
            // The loader is hidden first on every result, success or failure.
            UISceneController.Instance.TCPLoader(false);
            if (pErrorCode == NetManager.ErrorCode.NONE)
            {
                // A successful reply with no info leaves the page unchanged and shows no alert.
                if (pUserTournamentInfo != null)
                {
                    NetManager.UserTournamentInfo = pUserTournamentInfo;
                    UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_USER_TOURNAMENT, true, true, false);
                    // Unlike the enter path, the registration type is set here after the page
                    // change.
                    DynamicEnvironment.ToGamePageRegistType = UIHelper.RegistType.USER;
                }
            }
            else
            {
                UISceneController.Instance.ErrorAlertBox(pErrorCode, PreventLoader.Type.None, null);
            }
        });
    }

    private void MoveVipTicketShop()
    {
        // Checks the flag again at click time, so the shop opens only while the VIP ticket shop is
        // enabled.
        if (!NetManager.EnableVipTicketShop)
        {
            return;
        }
        CallMoveEvent();
        UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_ITEMSHOP, false, true, false);
        // Uses the page-only overload, unlike the lucky box path, which also passes the cool-time
        // list.
        UISceneController.Instance.current.GetComponent<MainUIItemShop>().InitData(UIHelper.CheckPage.VIP_TICKETSHOP);
    }
}
