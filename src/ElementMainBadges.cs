/*
 * Shows or hides the lobby's badge objects and hot-time buff percentages from status held in
 * NetManager, and shows the couple's on/off state taken from the chat connection. Init hides the
 * friend and mail badges and the hot-time images, then starts a coroutine that waits for the chat
 * to be ready before it wires couple-state updates. UpdateBadge refreshes the new-item badges and
 * the buff totals, and each call fully recomputes them. OnEnable restarts the couple coroutine
 * only after Init has run once, and OnDisable stops it.
 */
using GameLib;
using static GameLib.NetData;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 로비 이모션에 붙은 뱃지들
/// </summary>
public class ElementMainBadges : UIBehaviour
{
    public GameObject newAchieve;                // 업적달성 보상 New.
    public GameObject newAchieveCommon;
    public GameObject newAchieveTerm;
    public GameObject newIdol;                    // 피팅룸 New.
    public GameObject newFriends;                // 친구 New.
    public GameObject newMail;                    // 편지 New.
    public GameObject newBag;                    // 가방 New.
    public GameObject newRank;                    // 랭킹 New.
    public GameObject newGachaOut;            // 가차 무료 쿠폰 알림
    public GameObject newBm;                    // 베팅 게임 도전 New.
    public GameObject newMagicGacha;            // 마법가차 New
    public GameObject newBonusQuest;            // 보너스 퀘스트 New
    public GameObject newMissionEvent;            // CP 미션 New
    public GameObject newScoreBattle;            // 점수대결(MR) New
    public GameObject tournamentMark;            // 토너먼트 아이콘 표시가 있다.
    public GameObject newEventRoulette;            // 이벤트 룰렛 New
    public GameObject newCoupleMission;            // 커플 미션
    /// <summary>
    /// Element order must match HotTimeType, because UpdateBuffStatus uses each index as an enum
    /// value and as an index into a six-slot percent array. txtHotTimes must have an entry at every
    /// index that objHotTimes has.
    /// </summary>
    public GameObject [] objHotTimes;            // 핫타임 이미지. 차례대로 경험치, 돈, 매칭보너스.
    public Text [] txtHotTimes;                    // 핫타임 수치. 차례대로 경험치, 돈, 매칭보너스.
    public GameObject coupleState;              // 커플 활동상태
    public GameObject coupleState_On;               // 커플 활동상태 on
    public GameObject coupleState_Off;              // 커플 활동상태 off
    public GameObject mainPop;
    public GameObject mainItems;
    /// <summary>
    /// Set only by Init, so enabling the object before Init does not start the couple coroutine.
    /// </summary>
    private bool isCoupleCheckStarted;
    /// <summary>
    /// 핫타임 당 어떤 보너스가 붙는지.
    /// </summary>
    public enum HotTimeType
    {
        /// <summary>
        /// UpdateBuffStatus matches these names through ToString against each hot time's buff_type,
        /// and it uses their order as slot indexes. Renaming or reordering a value changes which
        /// buff it picks up and where that buff is shown.
        /// </summary>
        exp,        // 경험치.
        den,        // 던.
        bp,                // 매칭보너스.
        sp,                // 점수보너스
        cp,                // CP보너스
        gem
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // mainPop and mainItems follow this component's enabled state; OnDisable turns them off
        // again.
        mainPop.SetActive(true);
        mainItems.SetActive(true);
        if(isCoupleCheckStarted)
        {
            // The coroutine is stopped before it is started so that only one copy runs. Starting
            // and stopping by string means the method name must stay CheckCoupleStatus.
            base.StopCoroutine("CheckCoupleStatus");
            base.StartCoroutine("CheckCoupleStatus");
        }
    }

    protected override void OnDisable()
    {
        mainPop.SetActive(false);
        mainItems.SetActive(false);
        // The chat handler may not exist yet, so both levels are checked before ClearOnListenner
        // is called.
        if(GameLib.NetUDPController.Instance.chatHandler != null && GameLib.NetUDPController.Instance.chatHandler.chat != null)
        {
            GameLib.NetUDPController.Instance.chatHandler.chat.ClearOnListenner();
        }
        base.StopCoroutine("CheckCoupleStatus");
    }

    /// <summary>
    /// 초기화.
    /// </summary>
    public void Init()
    {
        UpdateLockFlag();
        DisableHotTimeBadges();
        isCoupleCheckStarted = true;
        base.StopCoroutine("CheckCoupleStatus");
        base.StartCoroutine("CheckCoupleStatus");
    }

    /// <summary>
    /// 뱃지들 업데이트.
    /// </summary>
    public void UpdateBadge()
    {
        UpdateBadges();
        UpdateBuffStatus();
    }

    private void UpdateLockFlag()
    {
        // 친구 버튼 잠근다.
        newFriends.SetActive(false);
        newMail.SetActive(false);
    }

    /// <summary>
    /// "새로운 뱃지들" 업데이트.
    /// </summary>
    private void UpdateBadges()
    {
        // With no checkNew data the method returns early. Every badge keeps its previous state,
        // including the bag, magic gacha and tournament badges, which do not read checkNew.
        if (NetManager.checkNew == null)
        {
            return;
        }

        if(newFriends != null)
        {
            newFriends.SetActive(NetManager.checkNew.friend != 0);
        }

        if(newMail != null)
        {
            // The mail badge lights if any one of the note, gift or family-note counts is
            // positive.
            newMail.SetActive(NetManager.checkNew.note > 0 || NetManager.checkNew.gift > 0 || NetManager.checkNew.fam_note > 0);
        }

        // The parent achievement badge lights if either flag is nonzero, while the common and term
        // badges each follow only their own flag.
        bool isAchieveAvailable = (NetManager.checkNew.achiev != 0);
        bool isAchieveDurAvailable = (NetManager.checkNew.achiev_dur != 0);
        if(newAchieve != null)
        {
            newAchieve.SetActive(isAchieveAvailable || isAchieveDurAvailable);
        }

        if(newAchieveCommon != null)
        {
            newAchieveCommon.SetActive(isAchieveAvailable);
        }

        if(newAchieveTerm != null)
        {
            newAchieveTerm.SetActive(isAchieveDurAvailable);
        }

        if(newIdol != null)
        {
            newIdol.SetActive(NetManager.checkNew.fashion_enter > 0 || NetManager.checkNew.fashion_cnt > 0);
        }

        if(newBag != null)
        {
            newBag.SetActive(MainUIBag.IsAvailableUpgrade(MainUIBag.GetNextGrade()));
        }

        if(newRank != null)
        {
            newRank.SetActive(NetManager.checkNew.rank_season > 0 || NetManager.checkNew.rank_week > 0 || NetManager.checkNew.rank_daily > 0);
        }

        if(newGachaOut != null)
        {
            newGachaOut.SetActive(NetManager.checkNew.gacha_free > 0);
        }

        if(newBm != null)
        {
            newBm.SetActive(NetManager.checkNew.bm_mission > 0);
        }

        if(newMagicGacha != null)
        {
            newMagicGacha.SetActive(NetManager.monetary.tm > 0);
        }

        if(newBonusQuest != null)
        {
            newBonusQuest.SetActive(NetManager.hotTimeStatus != null && NetManager.hotTimeStatus.quest != null
            && NetManager.hotTimeStatus.quest.quest > 0);
        }

        if(newMissionEvent != null)
        {
            newMissionEvent.SetActive(NetManager.hotTimeStatus != null && NetManager.hotTimeStatus.mission_event != null
            && NetManager.hotTimeStatus.mission_event.badge > 0);
        }

        if(newScoreBattle != null)
        {
            newScoreBattle.SetActive(NetManager.checkNew.score_battle_h > 0 || NetManager.checkNew.score_battle_n > 0 || NetManager.checkNew.score_battle_e > 0);
        }

        if(tournamentMark != null)
        {
            tournamentMark.SetActive(NetManager.IsOpenGmTournament() || NetManager.IsOpenWorldTournament());
        }

        if(newEventRoulette != null)
        {
            // The badge lights only when both roulette and exist_roulette are present and each
            // equals "y" exactly; "Y" does not count.
            newEventRoulette.SetActive(NetManager.hotTimeStatus != null && NetManager.hotTimeStatus.roulette != null
            && NetManager.hotTimeStatus.exist_roulette != null && NetManager.hotTimeStatus.roulette.Equals("y")
            && NetManager.hotTimeStatus.exist_roulette.Equals("y"));
        }

        if(newCoupleMission != null)
        {
            newCoupleMission.SetActive(NetManager.hotTimeStatus != null && NetManager.hotTimeStatus.couple_mission != null
            && NetManager.hotTimeStatus.couple_mission.badge > 0);
        }
    }

    /// <summary>
    /// 이벤트 룰렛 업데이트
    /// </summary>
    /// <param name="pIsOn"></param>
    public void UpdateEventRouletteNew(bool pIsOn)
    {
        // This lit state lasts only until the next UpdateBadges call, which recomputes it from
        // hotTimeStatus.
        newEventRoulette.SetActive(pIsOn);
    }

    /// <summary>
    /// 버프 업데이트.
    /// </summary>
    private void UpdateBuffStatus()
    {
        // 아래 리스트의 인덱스는 핫타임 인덱스와 대응. 컨텐츠 추가에 따른 수정을 쉽게 하기 위해 정렬.
        // (추가시 제일 하단에 추가)
        int[] percents = new int[6];

        // percents starts at zero in every slot, so with no hot times only family buffs and items
        // add to it.
        if(NetManager.hotTimeStatus != null && NetManager.hotTimeStatus.hottime != null && NetManager.hotTimeStatus.hottime.Count > 0)
        {
            // 적용된 핫타임 체크.
            HotTimeStatus status = NetManager.hotTimeStatus;
            // remain_sec is taken as counted from the status snapshot, so the elapsed seconds are
            // subtracted. For example, remain 600 with 650 elapsed gives -50, and that buff is
            // skipped.
            int elaspedTime = status.GetElaspedSeconds;
            for(int idx = 0; idx < objHotTimes.Length; idx++)
            {
                // The index becomes the enum's name; for example, idx 1 gives "den".
                string type = ((HotTimeType)idx).ToString();
                HotTime time = null;
                // The first hot time whose buff_type matches wins, and later duplicates of the
                // same type are ignored.
                for(int i = 0; i < status.hottime.Count; i++)
                {
                    if(status.hottime[i].buff_type.Equals(type))
                    {
                        time = status.hottime[i];
                        break;
                    }
                }

                // 시간이 남았으면 수치 반영.
                bool isValid = time != null && time.remain_sec - elaspedTime > 0;
                if(isValid)
                {
                    percents[idx] += time.buff_per;
                }
            }
        }

        // Family buffs are added whether or not a hot time is running, and they go only to the exp
        // and den slots.
        percents[(int)HotTimeType.exp] += NetManager.famBuffInfo.exp_per;
        percents[(int)HotTimeType.den] += NetManager.famBuffInfo.den_per;

        string[] buffItems = ShopHelper.BUFF_ITEMS;
        // Position i in BUFF_ITEMS maps to percent slot i, so the list must not have more than six
        // entries. Each unexpired item adds a flat 100; an active exp item plus a 50% exp hot time
        // shows 150%.
        for(int i = 0; i < buffItems.Length; i++)
        {
            CostumeItem item = NetManager.invenCostume.GetItemsID(buffItems[i]);
            if(item != null && item.expire_dt > NetManager.ServerTime)
            {
                percents[i] += 100;
            }
        }

        // Each unexpired CP item adds its own mapped value to the cp slot. For example, two items
        // worth 10 and 20 add 30 on top of any CP hot time.
        foreach(string id in ShopHelper.CP_BUFF_PER_ITEMS.Keys)
        {
            CostumeItem item = NetManager.invenCostume.GetItemsID(id);
            if(item == null)
            {
                continue;
            }

            if(item.expire_dt > NetManager.ServerTime)
            {
                percents[(int)HotTimeType.cp] += ShopHelper.CP_BUFF_PER_ITEMS[id];
            }
        }

        // Only the first objHotTimes.Length slots are shown. Text is written only for active
        // slots, so a hidden slot keeps its old text until it is shown again.
        for(int idx = 0; idx < objHotTimes.Length; idx++)
        {
            // 버프 수치가 0보다 크면 활성화.
            bool isActive = percents[idx] > 0;
            objHotTimes[idx].SetActive(isActive);

            if(isActive)
            {
                txtHotTimes[idx].text = string.Format("{0}%", percents[idx]);
            }
        }
    }

    /// <summary>
    /// 핫타임 보너스 버프 숨김.
    /// </summary>
    private void DisableHotTimeBadges()
    {
        // Tolerates a missing array and null entries, because Init calls this before anything else
        // touches the images.
        if(objHotTimes == null)
        {
            return;
        }

        for(int idx = 0; idx < objHotTimes.Length; idx++)
        {
            if(objHotTimes[idx] != null)
            {
                objHotTimes[idx].SetActive(false);
            }
        }
    }

    private IEnumerator CheckCoupleStatus()
    {
        // Polls once a frame until the chat handler and its chat object both exist, since the
        // calls below use them directly.
        while(NetUDPController.Instance.chatHandler == null || NetUDPController.Instance.chatHandler.chat == null)
        {
            yield return null;
        }

        int currentState;
        // The do-while reads the state before each yield and keeps waiting one frame at a time
        // until the value reaches 5.
        do
        {
            currentState = (int)NetUDPController.Instance.chatHandler.chat.currentState;
            yield return null;
        }
        while(currentState < 5);

        // The coupleState object is handed to chatRefer before the couple check, so it is passed
        // even when the user has no couple.
        UISceneController.Instance.chatRefer.SetMain_coupleState(coupleState);

        // A couple_seq below 1 is treated as no couple: the state object is hidden and the
        // coroutine ends without registering a listener.
        if(NetManager.user.couple_seq < 1)
        {
            if(coupleState != null)
            {
                coupleState.SetActive(false);
            }

            yield break;
        }

        // A state already cached in chatRefer is applied at once, unless it is NO_COUPLE.
        if(UISceneController.Instance.chatRefer.GetCoupleOnState() != ChatNetHandler.CoupleOnState.NO_COUPLE)
        {
            UpdateCoupleState(UISceneController.Instance.chatRefer.GetCoupleOnState());
        }

        NetUDPController.Instance.chatHandler.chat.RequestCoupleOn(false);
        // After the request, UpdateCoupleState is registered as the chat's listener, and OnDisable
        // calls ClearOnListenner on the same chat.
        NetUDPController.Instance.chatHandler.chat.SetIsOnListenner(UpdateCoupleState);
    }

    /// <summary>
    /// 커플 찾는중인지 업데이트
    /// </summary>
    /// <param name="pResult"></param>
    private void UpdateCoupleState(ChatNetHandler.CoupleOnState pResult)
    {
        // OFF shows only the off object and ON only the on object; any other value, such as
        // NO_COUPLE, hides both.
        if(coupleState_Off != null)
        {
            coupleState_Off.SetActive(pResult == ChatNetHandler.CoupleOnState.OFF);
        }

        if(coupleState_On != null)
        {
            coupleState_On.SetActive(pResult == ChatNetHandler.CoupleOnState.ON);
        }
    }
}
