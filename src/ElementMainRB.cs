using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;
using static GameLib.NetManager;
using System.Collections.Generic;

/// <summary>
/// 메인씬의 메뉴바 담당
/// </summary>
public class ElementMainRB : UIBehaviour
{
    private readonly int[]          openLvl = { 5, 15, 25, 25, 12, 20, 20 };        // 잠김 해제 레벨
    public GameObject[]             objPrevent;     // 한번에 둘 다 잠긴 경우
    public Text[]                   txtPrevent;     // 한번에 둘 다 잠긴 경우 표시되는 텍스트

    public enum SubPage { MailBox = 0, Friend = 1, CommonQuest = 2, PeriodQuest = 3, IdolStar = 4, Rank = 5, Costume = 6, Bag = 7, Crown = 8 }

    public Button[]             subPageBtns;    // 하단 버튼들

    public Button               popQuestBtn;
    public GameObject           popQuestBtns;

    private MainUIDefault       defaultPage;

    private bool                toggle;

    public void Init(MainUIDefault pDefaultPage)
    {
#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IOS
        for (int i = 0; i < subPageBtns.Length; i++)
        {
            int captured = i;
            subPageBtns[i].onClick.RemoveAllListeners();
            subPageBtns[i].onClick.AddListener(() =>
            {
                OnOpenPage((SubPage)captured);
            });
        }

        toggle = true;
        popQuestBtns.SetActive(false);
        popQuestBtns.GetComponent<RectTransform>().localScale = new Vector3(0.0f, 0.0f, 0.0f);
        popQuestBtn.onClick.RemoveAllListeners();
        popQuestBtn.onClick.AddListener(() =>
        {
            if (LeanTween.isTweening(popQuestBtns)) LeanTween.cancel(popQuestBtns, true);

            if (toggle == true)
            {
                popQuestBtns.SetActive(true);
                LeanTween.scale(popQuestBtns, new Vector3(1, 1, 1), 0.2f).setEase(LeanTweenType.easeOutSine).setOnComplete(() => { toggle = false; }).setIgnoreTimeScale(true);
            }
            else
            {
                popQuestBtns.GetComponent<RectTransform>().localScale = new Vector3(0.0f, 0.0f, 0.0f);
                popQuestBtns.SetActive(false);
                toggle = true;
            }
        });
        UpdateLock();
#endif
        defaultPage = pDefaultPage;
    }

    private void UpdateLock()
    {
        for(int i = 0; i < objPrevent.Length; i++)
        {
            objPrevent[i].gameObject.SetActive(NetManager.user.lvl < openLvl[i]);
            txtPrevent[i].text = string.Format(NetTable.GetUITxt("common_level_lack"), openLvl[i]);
        }
    }

    private void OnOpenPage(SubPage page)
    {
        if (gameObject.activeInHierarchy == false || defaultPage.IsChanging == true || PopupManager.Instance.IsOpend() == true)
            return;

        defaultPage.IsChanging = true;

        switch (page)
        {
            case SubPage.MailBox:
                FirebaseLogEvnet.Instance.FirebaseLogEvent("MAIL_BUTTON_TOUCH");
                OnOpenMailBox();
                break;
            case SubPage.Bag:
                FirebaseLogEvnet.Instance.FirebaseLogEvent("MY_BAG_BUTTON_TOUCH");
                OnOpenBag();
                break;
            case SubPage.Crown:
                FirebaseLogEvnet.Instance.FirebaseLogEvent("CROWN_BUTTON_TOUCH");
                OnOpenCrown();
                break;
            case SubPage.Costume:
                OnOpenCostumeBag();
                break;
            case SubPage.Rank:
                OnOpenRanking();
                break;
            case SubPage.CommonQuest:
                OnOpenCommonQuest();
                break;
            case SubPage.PeriodQuest:
                OnOpenPeriodQuest();
                break;
            case SubPage.IdolStar:
                OnOpenIdolStar();
                break;
            case SubPage.Friend:
                FirebaseLogEvnet.Instance.FirebaseLogEvent("FRIEND_BUTTON_TOUCH");
                UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_FRIEND);
                break;
        }
    }

    private void OnOpenBag()
    {
        if(NetManager.IsNeedBagRefresh == true)
        {
            UISceneController.Instance.TCPLoader(true);
            NetManager.CostumeItemRefresh(delegate (ErrorCode pError)
            {
                UISceneController.Instance.TCPLoader(false);
                if (pError == ErrorCode.NONE)
                {
                    UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_MYBAG);
                }
                else
                {
                    ShowErrorCode(pError);
                }
            });
        }
        else
            UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_MYBAG);
    }

    private void OnOpenCostumeBag()
    {
        UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_COSTUME);
    }

    private void OnOpenRanking()
    {
        if (NetManager.DisableTournamentRank == true && NetManager.DisableWorldTournamentRank == true)
        {
            UISceneController.Instance.TCPLoader(true);
            NetManager.InQueryTopRanker(delegate (ErrorCode errCode, InQueryRankingInfo season, InQueryRankingInfo week, InQueryRankingInfo honor)
            {
                UISceneController.Instance.TCPLoader(false);
                if (errCode == ErrorCode.NONE)
                {
                    if (season.top_rankers == null || week.top_rankers == null || honor.top_rankers == null)
                    {
                        defaultPage.IsChanging = false;
                        return;
                    }

                    UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_RANKING);
                    (UISceneController.Instance.current as MainUIRanking).InitData(UIHelper.CheckPage.RANKING, season, week, honor);
                }
                else
                {
                    ShowErrorCode(errCode);
                }
            });
        }
        else
        {
            UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_IDOL);
            (UISceneController.Instance.current as MainUIIdolStar).InitBtns(UIHelper.CheckPage.RANKING, false);
        }
    }
    
    private void OnOpenCommonQuest()
    {
        UISceneController.Instance.TCPLoader(true);

        NetManager.AchievePermenetRefresh(string.Empty, UIHelper.PermanentQuestCondition.all, delegate (ErrorCode pResultCode, List<AchievePermanent> pData) {
            UISceneController.Instance.TCPLoader(false);
            if (pResultCode == ErrorCode.NONE)
            {
                UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_PERMANENT_QUEST, false);
                MainUIQuest mainUIQuest = (UISceneController.Instance.current as MainUIQuest);
                mainUIQuest.OnReciveData(pData);
            }
            else
            {
                ShowErrorCode(pResultCode);
            }
        });
    }

    private void OnOpenPeriodQuest()
    {
        UISceneController.Instance.TCPLoader(true);

        NetManager.AchievePeriodRefresh(string.Empty, UIHelper.PeriodQuestCondition.all, delegate (ErrorCode pResultCode, List<AchievePeriod> pData) {
            UISceneController.Instance.TCPLoader(false);
            if (pResultCode == ErrorCode.NONE)
            {
                UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_PERIOD_QUEST, false);
                MainUIQuest mainUIQuest = (UISceneController.Instance.current as MainUIQuest);
                mainUIQuest.OnReciveData(pData);
            }
            else
            {
                ShowErrorCode(pResultCode);
            }
        });
    }

    private void OnOpenMailBox()
    {
        UISceneController.Instance.TCPLoader(true);

        NetManager.ReqMailProductsRefresh(0, new List<string>(), delegate (ErrorCode pErrCode, BadgeSaleInfo pBadgeSaleInfo, List<CostumeItemProduct> pItemList)
        {
            UISceneController.Instance.TCPLoader(false);
            if (pErrCode == ErrorCode.NONE)
            {
                ShopHelper.SetProductList(pBadgeSaleInfo);
                ShopHelper.SetProductList(pItemList);
                UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_MAIL_BOX);

            }
            else
            {
                ShowErrorCode(pErrCode);
            }
        });
    }

    private void OnOpenIdolStar()
    {
        UISceneController.Instance.TCPLoader(true);

        NetManager.ReqInqueryFashionValid(delegate (ErrorCode pErrCode, bool pIsOpen, int pRemainSec)
        {
            UISceneController.Instance.TCPLoader(false);
            if (pErrCode == ErrorCode.NONE)
            {
                UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_IDOL);
                MainUIIdolStar idolstar = (UISceneController.Instance.current as MainUIIdolStar);

                idolstar.InitBtns(UIHelper.CheckPage.IDOLSTAR, pIsOpen);
            }
            else
            {
                ShowErrorCode(pErrCode);
            }

        });
    }

    private void OnOpenCrown()
    {
        if (NetManager.user.lvl < 25)
        {
            UISceneController.Instance.ErrorAlertBox(ErrorCode.ERROR_CROWN_TYPE_03);
            defaultPage.IsChanging = false;
            return;
        }

        UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_CROWN, false);
    }

    private void ShowErrorCode(ErrorCode errCode)
    {
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), NetTable.GetSystemTxt(errCode.ToString()), 32), null);
        defaultPage.IsChanging = false;
    }
}
