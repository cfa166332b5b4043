/*
 * Shows a detail popup for one owned item (a ticket, a gem, or a ring material or ring ob item)
 * and wires its buttons to sell, upgrade, synthesis and navigation actions. InitData stores the
 * type, key, amount and optional move action, switches the info panels, adds button listeners
 * through SetInteraction, then runs a per-type setup that fills titles, the description, the
 * reward view and the synthesis button. OnEnter and the synthesis button clear every listener
 * through ResetInteraction before listeners are added again, so clicks never stack handlers.
 * Navigation shows a loading indicator, sends a network request and, in the callback, either
 * changes page or shows an alert box; the costume store and couple mission callbacks invoke the
 * caller's move action just before the page change. Episodes picked in the gem's acquisition grid
 * lead either to the gacha store or, after a playability check, to story mode.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 보유 아이템 상세 설명 팝업
/// </summary>
public class PopItemDetail : UIBasePopup 
{
    /// <summary>
    /// Sentinel episode number: OnSelectEpisode sends an episode equal to this value to the gacha
    /// store instead of a story stage.
    /// </summary>
    public static readonly int GACHA_STORE = -99;

    //젬 더 넣어줘야 하는(다음 단계 가기에 충분하지 않은)개수.
    private readonly int NEED_TO_NEXT_LEVEL_GEM = 10;
    /// <summary>
    /// A ring material needs only one held unit, plus an existing next level, to enable exchange.
    /// </summary>
    private readonly int NEED_TO_NEXT_LEVEL_COUPLEITEM = 1;

    ///----------------------------------------------------------------
    /// Component 
    ///----------------------------------------------------------------
    public Image imgGemExchange;

    /// <summary> 닫기 </summary>
    public Button btnClose;
    /// <summary> 교환 </summary>
    public Button btnExchange;
    /// <summary> 판매 </summary>
    public Button btnSell;
    /// <summary> 교환권 판매 </summary>
    public Button btnTicketSell;
    /// <summary> 상점가기 </summary>
    public Button btnStore;
    /// <summary> 커플 미션 가기 </summary>
    public Button btnCoupleMission;
    /// <summary> 커플 상점 가기 </summary>
    public Button btnCoupleStore;
    /// <summary> 합성하기 </summary>
    public Button btnSynthesis;

    /// <summary> 획득 우편물 목록 </summary>
    public ExtendScrollGemStage grid;

    /// <summary> 아이템 이름 </summary>
    public Text txtTitle;
    /// <summary> 아이템 설명 4줄 </summary>
    public Text txtItemDesc;
    /// <summary> 획득처  </summary>
    public Text txtGetPlaceTitle;
    /// <summary> 젬 교환 텍스트 </summary>
    public Text txtGemExchange;
    /// <summary> 주얼 교환권  </summary>
    public Text[] txtTicketDesc;
    /// <summary> 교환권 재화 바  </summary>
    public Text[] txtTicketCount;

    /// <summary> 보석 정보탭 </summary>
    public GameObject objGemInfo;
    /// <summary> 교환권 정보탭 </summary>
    public GameObject objTicketInfo;
    /// <summary> 보석상자 이동버튼 </summary>
    public GameObject objMoveBagGroup;
    /// <summary> 반지재료/주옥 커플미션 이동버튼 </summary>
    public GameObject objMoveCpMaterialGroup;
    /// <summary> 반지재료 커플상점 이동버튼 </summary>
    public GameObject objMoveCoupleStore;

    /// <summary>아이템 타입</summary>
    private UIHelper.ObtainType itemType;
    /// <summary> 아이템 고유키 </summary>
    private string itemKey;
    /// <summary> 합성 후에 넘어갈 아이템 고유키 </summary>
    private string itemSubKey;
    /// <summary> 아이템 총 소지개수 </summary>
    private int amount;

    //move Action용
    private System.Action moveAction;

    /// <summary>
    /// Reward view that UpdateBaseInfo refreshes with the current type, key and count.
    /// </summary>
    [SerializeField]
    private RewardBase rewardBase;

    ///----------------------------------------------------------------
    /// UIBasePopup Override 
    ///----------------------------------------------------------------
    public override void OnEnter()
    {
        // SetInteraction adds listeners with AddListener, so clearing them on each entry keeps a
        // reopened popup from firing every handler twice.
        ResetInteraction();
    }

    /// <summary>
    /// 데이터 초기화
    /// </summary>
    /// <param name="type"></param>
    /// <param name="key"></param>
    public void InitData(UIHelper.ObtainType type, string key, int? pAmount = null, System.Action pMoveAction = null)
    {
        itemType = type;
        itemKey = key;
        // With no amount passed, the count is read from NetManager.monetary by key; the synthesis
        // button passes null, so the lower-level gem's current count is used.
        amount = pAmount.HasValue ? pAmount.Value : NetManager.monetary[itemKey];
        moveAction = pMoveAction;

        // Tickets use the ticket tab and every other type uses the gem tab; exactly one of the two
        // is active.
        bool bTypeTicket = itemType == UIHelper.ObtainType.ticket;
        objGemInfo.SetActive(!bTypeTicket);
        objTicketInfo.SetActive(bTypeTicket);

        // The bag link appears only for gems and the couple mission link only for ring material or
        // ring ob items.
        objMoveBagGroup.SetActive(itemType == UIHelper.ObtainType.gem);//보석
        objMoveCpMaterialGroup.SetActive(itemType == UIHelper.ObtainType.ringmt || itemType == UIHelper.ObtainType.ringob);//반지재료/주옥
        // Listeners are added before the per-type setup, so the exchange checks in SetInteraction
        // use the amount set above; the synthesis closure reads itemSubKey at click time and so
        // sees the value SetGemInfo assigns afterwards.
        SetInteraction();

        switch (itemType)
        {
            case UIHelper.ObtainType.ticket: SetTicketInfo(); break;
            case UIHelper.ObtainType.gem: SetGemInfo(); break;
            case UIHelper.ObtainType.ringmt:
            // Both ring types hide the couple store link and share one setup method.
            case UIHelper.ObtainType.ringob: objMoveCoupleStore.SetActive(false); SetRingMtInfo(); break;
        }
    }

    /// <summary>
    /// 인터렉션 리셋
    /// </summary>
    private void ResetInteraction()
    {
        btnCoupleStore.onClick.RemoveAllListeners();
        btnSynthesis.onClick.RemoveAllListeners();
        btnExchange.onClick.RemoveAllListeners();
        btnSell.onClick.RemoveAllListeners();
        btnTicketSell.onClick.RemoveAllListeners();
        btnClose.onClick.RemoveAllListeners();
        btnStore.onClick.RemoveAllListeners();
        btnCoupleMission.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// 인터렉션 설정
    /// </summary>
    private void SetInteraction()
    {
        btnClose.onClick.AddListener(() =>
        {
            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        });

        if (itemType == UIHelper.ObtainType.ticket)
        {
            // The popup closes before the store request; CallbackCostumeEnter still runs on this
            // instance and uses its moveAction.
            btnStore.onClick.AddListener(() =>
            {
                SingletonWithMono<PopupManager>.Instance.ClosePopup();
                OnMoveCostumeStore();
            });

            btnTicketSell.onClick.AddListener(() =>
            {
                PopGemManage pop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopGemManage>();
                // Ticket sale passes the count read from monetary at click time rather than the
                // amount field.
                pop.InitData(PopGemManage.Mode.Sell, PopGemManage.Type.Ticket, itemKey, NetManager.monetary[itemKey]);

            });
        }
        else
        {
            bool bTypeGem = itemType == UIHelper.ObtainType.gem;//보석이냐?

            // The exchange button is hidden only for ring ob items and shown for gems and ring
            // materials.
            btnExchange.gameObject.SetActive(itemType != UIHelper.ObtainType.ringob);
            btnSell.gameObject.SetActive(bTypeGem);//보석일 때만 판매버튼이 보인다.
            btnSell.onClick.AddListener(() => {
                PopGemManage pop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopGemManage>();
                // The sell button is active only for gems, so the CoupleMaterial branch of this
                // expression is not reached from a visible button.
                pop.InitData(PopGemManage.Mode.Sell, bTypeGem ? PopGemManage.Type.Gem : PopGemManage.Type.CoupleMaterial, itemKey, amount);
            });
            if(bTypeGem)
            {
                //다음 레벨이 있고, 필요숫자보다 더 많이 소지중일 때만 업그레이드의 기회가
                btnExchange.enabled = PopGemManage.GetNextLevelGem(itemKey) != null && amount >= NEED_TO_NEXT_LEVEL_GEM;
                // Reloads this popup for the gem one level lower. ResetInteraction must run first
                // because InitData calls SetInteraction again, which would otherwise add a second
                // set of listeners.
                btnSynthesis.onClick.AddListener(() => { 
                    ResetInteraction();
                    InitData(itemType, itemSubKey, null, moveAction);                
                });
            }
            else
            {
                int nextLevel;
                if (itemType == UIHelper.ObtainType.ringmt)
                {
                    //다음 레벨이 있고, 필요숫자보다 더 많이 소지중일 때만 업그레이드의 기회가
                	btnExchange.enabled = PopGemManage.GetNextLevelCoupleItem(itemKey, out nextLevel) != null && amount >= NEED_TO_NEXT_LEVEL_COUPLEITEM;
                }
                    
                btnCoupleMission.onClick.AddListener(() =>
                {
                    SingletonWithMono<PopupManager>.Instance.ClosePopup();
                    OnMoveCoupleMission();
                });

                // The couple store button only closes the popup.
                btnCoupleStore.onClick.AddListener(() =>
                {
                    SingletonWithMono<PopupManager>.Instance.ClosePopup();
                });
            }
            // Image and label turn gray when exchange is disabled and white otherwise, matching
            // the enabled state set above.
            imgGemExchange.color = !btnExchange.enabled ? Color.gray : Color.white;
            txtGemExchange.color = !btnExchange.enabled ? Color.gray : Color.white;
            btnExchange.onClick.AddListener(() =>
            {
                PopGemManage pop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopGemManage>();
                // Opens the manage popup in upgrade mode; the type follows the gem check and the
                // amount is read from the field when clicked.
                pop.InitData(PopGemManage.Mode.Upgrade, bTypeGem ? PopGemManage.Type.Gem : PopGemManage.Type.CoupleMaterial, itemKey, amount);
            });
        }
    }
    
    /// <summary>
    /// 젬의 정보를 세팅한다.
    /// </summary>
    private void SetGemInfo()
    {
        // Removes every non-digit character to leave the level digits; int.Parse below throws if
        // the key holds no digits.
        string isolateKey = Regex.Replace(itemKey, @"\D", string.Empty);

        int gemLvl = int.Parse(isolateKey);

        // The lower key is the key's first character followed by level minus one, e.g. "x3" gives
        // "x2"; level 1 gives an empty key. Only the first character of a longer prefix is kept.
        itemSubKey = gemLvl > 1 ? $"{itemKey[0]}{gemLvl - 1}" : string.Empty;
        // Synthesis is offered only when a lower level exists and at least one of that gem is
        // held.
        btnSynthesis.gameObject.SetActive(!string.IsNullOrEmpty(itemSubKey) && NetManager.monetary[itemSubKey] > 0);

        GemParam gemParam = null;
        // Linear search for the gem's parameter row; the first row whose gem_key matches wins.
        for (int i = 0; i < NetTable.gemParamList.Count; ++i)
        {
            if (NetTable.gemParamList[i].gem_key.Equals(itemKey))
            {
                gemParam = NetTable.gemParamList[i];
                break;
            }
        }

        // Without a row the method stops before titles, description and grid are updated, so they
        // keep whatever they showed before.
        if (gemParam == null)
            return;

        //SetString
        txtTitle.text = NetTable.GetUITxt("bag_gem_info_title");
        txtGetPlaceTitle.text = NetTable.GetUITxt("bag_gem_info_gettitle");
        // Shows the count from monetary, not the amount field, so a caller-supplied amount is not
        // displayed for gems.
        UpdateBaseInfo(itemType, itemKey, NetManager.monetary[itemKey]);

        //SetGrid
        grid.SetCondition(gemParam, OnSelectEpisode);
        grid.Init(true);
    }

    /// <summary>
    /// 교환권의 재화를 세팅한다.
    /// </summary>
    private void SetTicketInfo()
    {
        //type, title 잡기
        txtGetPlaceTitle.text = NetTable.GetUITxt("bag_ticket_info_gettitle");

        // Tickets always take their count from monetary, replacing any amount passed to InitData.
        amount = NetManager.monetary[itemKey];

        UpdateBaseInfo(itemType, itemKey, amount);

        int totalAmount = 0, i;

        // One label per threshold; keys tc, ta and tf read the matching requirement array at the
        // same index, so each array needs at least as many entries as there are labels. Other keys
        // leave the total at 0. With 1500 held and a threshold of 3000 the label reads "( 1,500 /
        // 3,000 )", with the separator depending on culture.
        for (i = 0; i < txtTicketCount.Length; i++)
        {
            if (itemKey.Equals("tc"))
            {
                totalAmount = ShopHelper.NEED_TICKET_COSTUME[i];
            }
            else if (itemKey.Equals("ta"))
            {
                totalAmount = ShopHelper.NEED_TICKET_ACC[i];
            }
            else if (itemKey.Equals("tf"))
            {
                totalAmount = ShopHelper.NEED_TICKET_FACE[i];
            }
            txtTicketCount[i].text = string.Format("( {0:n0} / {1:n0} )", amount, totalAmount);
        }
        txtTitle.text = NetTable.GetUITxt("bag_tiket_info_title");
    }

    /// <summary>
    /// 반지재료/주옥의 정보를 세팅한다.
    /// </summary>
    private void SetRingMtInfo()
    {
        string isolateKey = Regex.Replace(itemKey, @"[^0-9]", string.Empty);
        string strNum = Regex.Replace(itemKey, @"\D", string.Empty);
        int iNum;
        // If the key yields no parsable number, itemSubKey becomes empty.
        if (int.TryParse(strNum, out iNum))
            itemSubKey = $"{isolateKey}{iNum - 1}";
        else
            itemSubKey = string.Empty;

        // Synthesis is never offered for ring materials or ring ob items.
        btnSynthesis.gameObject.SetActive(false);

        txtTitle.text = NetTable.GetUITxt("couple_item_info_title");
        txtGetPlaceTitle.text = NetTable.GetUITxt("couple_item_info_des");
        // Uses the amount field, which holds the caller's value or the monetary count.
        UpdateBaseInfo(itemType, itemKey, amount);
    }

    /// <summary>
    /// 각각의 아이템에 변동 없이 호환되는 UI처리한다. 아이템 이미지(리워드 정보도 업데이트 시킨다. 아이템 설명
    /// </summary>
    /// <param name="pType">우편물상세 아이템은 MailObtainInfo의 str_kind컬럼의 해당 스트링 값</param>
    /// <param name="itemKey">우편물상세 아이템은 MailObtainInfo의 str_object_index</param>
    /// <param name="ItemCount">우편물상세 아이템은 MailObtainInfo의 int_object_value 값</param>
    private void UpdateBaseInfo(UIHelper.ObtainType pType, string itemKey, int ItemCount)
    {
        //desc
        string objKey = UIHelper.GetObjectKeyWithUnderLine(pType.ToString(), itemKey);
        // The text row is looked up by a key built from the type name and the item key; when no
        // row exists the description is cleared.
        ObjectTextParam pObj = NetTable.GetObjectTextParam(objKey);

        //reward
        rewardBase.UpdateReward(pType, itemKey, ItemCount);

        //아이템 설명
        if(pObj != null)
            txtItemDesc.text = pObj.des;
        else
            txtItemDesc.text = string.Empty;
    }
    
    /// <summary>
    /// 상점가기 버튼 호출 시
    /// </summary>
    private void OnMoveCostumeStore()
    {
        // Shows the loading indicator; CallbackCostumeEnter hides it.
        UISceneController.Instance.TCPLoader(true);
        NetManager.CostumeEnterRequest(CallbackCostumeEnter);
    }

    /// <summary>
    /// 커플 미션으로 이동한다.
    /// </summary>
    private void OnMoveCoupleMission()
    {
        UISceneController.Instance.TCPLoader(true);
        // The group id and end time are read before the request and passed to the couple mission
        // page after a successful response.
        string groupId = NetManager.hotTimeStatus.couple_mission.group_id;
        DateTime to_dt = NetManager.hotTimeStatus.couple_mission.to_dt;

        // A non-OK code shows an alert with the system text for the error name. An OK response
        // with any null or empty list shows a not-found alert and does not navigate. Otherwise
        // moveAction runs, the page changes and the new page is initialised.
        NetManager.CoupleMissionAllStatus(string.Empty, (err, pCMStatusList) =>
                {
                    // The indicator is hidden first, so it is cleared on every outcome.
                    UISceneController.Instance.TCPLoader(false);
                    switch (err)
                    {
                        default:
                            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt(err.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty));
                            break;

                        case NetManager.ErrorCode.OK:
                            if (pCMStatusList == null
                                    || pCMStatusList.my_cm == null
                                    || pCMStatusList.couple_cm == null
                                    || pCMStatusList.my_heartstamps == null
                                    || pCMStatusList.couple_heartstamps == null
                                    || pCMStatusList.my_cm.Count == 0
                                    || pCMStatusList.couple_cm.Count == 0
                                    || pCMStatusList.my_heartstamps.Count == 0
                                    || pCMStatusList.couple_heartstamps.Count == 0)
                            {
                                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt("ERROR_MISSIONEVENT_NOTFOUND"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty));
                                return;
                            }

                            if(moveAction != null)
                                moveAction.Invoke();

                            // ChangePage must come first because the component is then fetched
                            // from the new current page.
                            UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_COUPLE_MISSION);
                            UISceneController.Instance.current.GetComponent<MainUICoupleMission>().InitData(groupId, to_dt, pCMStatusList);
                            break;
                    }
                });
    }

    /// <summary>
    /// 스토리모드를 선택한다.
    /// </summary>
    /// <param name="mode"></param>
    /// <param name="episode"></param>
    private void OnSelectEpisode(UIHelper.Scenario mode, int episode, int stage)
    {
        // The grid reports the gacha store with the GACHA_STORE sentinel instead of a real
        // episode.
        if (episode == GACHA_STORE)
        {
            OnMoveGachaStore();
        }
        else
        {
            OnMoveEpisodeReady(mode, episode, stage);
        }
    }

    /// <summary>
    /// 스토리모드로 이동한다.
    /// </summary>
    private void OnMoveEpisodeReady(UIHelper.Scenario mode, int episode, int stage)
    {
        // When the episode's record is already present, the check runs at once; otherwise the
        // record is requested and the check runs in the request's callback.
        if (MainUISenarioSelect.IsExistRecord(episode))
        {
            CheckPlayable(mode, episode, stage);
        }
        else
        {
            MainUISenarioSelect.RequestRecordWithRating(new int[1] { episode }, () => CheckPlayable(mode, episode, stage));
        }
    }

    /// <summary>
    /// 기간제 젬 가챠샵으로 이동한다.
    /// </summary>
    private void OnMoveGachaStore()
    {
        // Refreshes gacha cool times before the item shop opens; CallbackGachaCoolTimeRefresh
        // hides the indicator.
        UISceneController.Instance.TCPLoader(true);
        NetManager.GachaCoolTimeRefresh(CallbackGachaCoolTimeRefresh);
    }

    /// <summary>
    /// 실제 요청을 보내기 전에 현재 이동할 시나리오가 플레이 가능한 상황인지 체크한다.
    /// </summary>
    /// <param name="mode"></param>
    /// <param name="episode"></param>
    /// <param name="stage"></param>
    private void CheckPlayable(UIHelper.Scenario mode, int episode, int stage)
    {
        string type = UIHelper.ConvertScenario(mode);
        // Only CLEAR navigates and closes the popup; every other result shows an alert and leaves
        // the popup open.
        switch (MainUISenarioSelect.IsPlayable(mode, episode, stage))
        {
            case MainUISenarioSelect.Playable.CLEAR:
                // The selected scenario is stored before the ready page is shown.
                DynamicEnvironment.SetSelectSenarioIndex(mode, episode, stage);
                UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_STORYMODE_READY);
                SingletonWithMono<PopupManager>.Instance.ClosePopup();
                break;
            case MainUISenarioSelect.Playable.BEFORE_STAGE:
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt("dancinghall_stageselect_previous"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty));
                break;
            case MainUISenarioSelect.Playable.NORMAL_EPISODE:
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt("dancinghall_stageselect_normal"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty));
                break;
            case MainUISenarioSelect.Playable.ELITE_EPISODE:
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt("eventstory_stage_error"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty));
                break;
            case MainUISenarioSelect.Playable.NOT_ENOUGH_LV:
                // Looks up the stage parameters so the alert text can include the level the stage
                // requires.
                StoryParam pStoryParam = NetTable.GetStoryParam(episode, stage, type);
                string text = string.Format(NetTable.GetUITxt("story_next_level"), pStoryParam.level);
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), text, 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty));
                break;
            case MainUISenarioSelect.Playable.TODAY_LIMIT:
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt("storymode_elite_not_number"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty));
                break;
        }
    }


    ///----------------------------------------------------------------
    /// Click Events
    ///----------------------------------------------------------------
    #region Click Events
    /// <summary>
    /// 코스튬 상점 이동 
    /// </summary>
    /// <param name="errCode"></param>
    /// <param name="pBadgeSaleInfo"></param>
    /// <param name="coordi"></param>
    private void CallbackCostumeEnter(NetManager.ErrorCode errCode, NetData.BadgeSaleInfo pBadgeSaleInfo, List<NetData.Codi> coordi)
    {
        // Hides the indicator before either outcome is handled.
        UISceneController.Instance.TCPLoader(false);
        if (errCode == NetManager.ErrorCode.OK)
        {
            if(moveAction != null)
                moveAction.Invoke();

            UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_COSTUME_STORE);
            // The product list is set and the tab refreshed after the costume store page becomes
            // current.
            ShopHelper.SetProductList(pBadgeSaleInfo);
            UISceneController.Instance.current.GetComponent<MainUICostumeStore>().UpdateTabEnforce(); 
        }
        else
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), errCode.ToString(), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty));

    }

    /// <summary>
    /// 쿨타임 갱신 후 상점 가챠
    /// </summary>
    /// <param name="errCode"></param>
    /// <param name="list"></param>
    private void CallbackGachaCoolTimeRefresh(NetManager.ErrorCode errCode, NetData.CoolTimeGacha list)
    {
        if (errCode == NetManager.ErrorCode.OK)
        {
            // The popup closes only on success; on failure it stays open behind the alert. No
            // moveAction is invoked on this path.
            SingletonWithMono<PopupManager>.Instance.ClosePopup();
            UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_ITEMSHOP);
            UISceneController.Instance.current.GetComponent<MainUIItemShop>().InitData(UIHelper.CheckPage.ITEMSHOP, list);
        }
        else
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), errCode.ToString(), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty));

        // The indicator is hidden last here, after either branch has run.
        UISceneController.Instance.TCPLoader(false);
    }
    #endregion
}
