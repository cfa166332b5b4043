/*
 * Plays the reveal sequence for a batch of magic-gacha results and lets the player buy another
 * batch. InitData turns each obtained item into a MagicGachaResult, whose per-card arrays line up
 * with matCostumes, matCards, objCards and objCardEfts. It then starts StartAnimation, which runs
 * the hat, flash, card, drop and touch-wait coroutines once per result, with nowShowIdx selecting
 * the current one. btnNext clears bPause to advance, and btnSkip runs OnSkip, which stops the
 * chain and jumps to the last result and the summary popup. OnOneMore asks for confirmation,
 * SendBuy sends the request, and a successful reply calls InitData again, restarting the sequence.
 */
using System.Collections;
using System.Collections.Generic;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public partial class MainUIMagicGacha : UIBaseState
{
    public partial class MagicGachaResult
    {
        /// <summary>
        /// Day counts compared against an obtained item's qty_days; SetResultSprIdx and
        /// GetMatchCount map them to a result sprite and a card match count.
        /// </summary>
        public static readonly int WEEK = 7;
        public static readonly int MONTH = 30;
        public static readonly int QUARTER = 90;
        /// <summary>
        /// Has no initializer, so it is 0; a qty_days of 0 therefore counts as INFINITE, giving
        /// sprite index 3 and four matches.
        /// </summary>
        public static readonly int INFINITE;
        /// <summary>
        /// Compared like a day count: 250 has no sprite in SetResultSprIdx (index -1) but gives
        /// four matches in GetMatchCount.
        /// </summary>
        public static readonly int TICKET = 250;

        /// <summary>
        /// Order matters: SetRandomThumb draws a value below MAX, or below MAX - 1 to leave out
        /// MOTION, the last entry, when no motion qualifies.
        /// </summary>
        public enum ITEM_TYPE
        {
            COSTUME,
            PET,
            DJBOX,
            EMOT,
            MOTION,

            MAX
        }

        // Result Datas
        public string[] thumbs;
        /// <summary>
        /// Element i of thumbs, parts and gender picks the icon for matCostumes[i].
        /// </summary>
        public UIHelper.PartsCostume[] parts;
        public string[] gender;
        /// <summary>
        /// matches[i] decides whether card i stays up, sparkles and gets a match mark.
        /// </summary>
        public bool[] matches;
        public UIHelper.ObtainType obtainType;
        /// <summary>
        /// Set by SetCostumeID; used for reform icons and for the IsExistsID check that swaps
        /// matched-card marks to texMagicGachaOnly.
        /// </summary>
        public string costumeID;

        /// <summary>
        /// Index into sprResultDays, or -1 when the day count has no sprite, which hides the result
        /// image.
        /// </summary>
        public int resultSprIdx;

        // private Variables
        private string pickThumb;
        private string pickGender;
        private UIHelper.PartsCostume pickParts;

        /// <summary>
        /// Shared by every random pick in SetRandomThumb.
        /// </summary>
        private System.Random rand;

        /// <summary>
        /// Thumbs already used; SetRandomThumb keeps drawing until it gets one not in this list.
        /// </summary>
        private List<string> thumbList;
        /// <summary>
        /// For a set, a numeric ID is looked up in NetTable as a set ID, passing the NotViewSet
        /// view type, and replaced by that entry's costume_id. A non-numeric set ID, or any other
        /// obtain type, keeps the raw id. Example: type set with id "12" stores the costume_id
        /// found for set 12.
        /// </summary>
        private void SetCostumeID(NetData.ObtainObj pObtain)
        {
            obtainType = UIHelper.ToEnumObtain(pObtain.type);
            string strID = pObtain.id;

            if (obtainType == UIHelper.ObtainType.set)
            {
                int nSetID;
                if (int.TryParse(strID, out nSetID))
                {
                    AvatarCostumeParam costumeParam = NetTable.GetAvatarCostumeParamSetIDAndNotEqualsView(nSetID, (int)ShopHelper.ViewType.NotViewSet);
                    strID = costumeParam.costume_id;
                }
            }

            costumeID = strID;
        }
        /// <summary>
        /// Two fixed thumb names are treated as already used, so a random pick can never return
        /// them.
        /// </summary>
        private bool IsInThumbList(string pThumb)
        {
            return thumbList.Contains(pThumb) || pThumb.Equals("o_a_0000") || pThumb.Equals("a_a_8003");
        }
        /// <summary>
        /// Example: 7 gives 0, 30 gives 1, 90 gives 2, 0 (INFINITE) gives 3, and TICKET's 250 gives
        /// -1.
        /// </summary>
        private void SetResultSprIdx(int pQtyDays)
        {
            if (pQtyDays == WEEK)
            {
                resultSprIdx = 0;
            }
            else if (pQtyDays == MONTH)
            {
                resultSprIdx = 1;
            }
            else if (pQtyDays == QUARTER)
            {
                resultSprIdx = 2;
            }
            else if (pQtyDays == INFINITE)
            {
                resultSprIdx = 3;
            }
            else
            {
                resultSprIdx = -1;
            }
        }
        /// <summary>
        /// Example: 0, 90 and 250 give 4 matching cards, 7 gives 2, 30 gives 3, and any other count
        /// gives 0.
        /// </summary>
        private int GetMatchCount(int pQtyDays)
        {
            int retCount = 0;

            if (pQtyDays == INFINITE || pQtyDays == TICKET || pQtyDays == QUARTER)
            {
                retCount = 4;
            }
            else if (pQtyDays == WEEK)
            {
                retCount = 2;
            }
            else if (pQtyDays == MONTH)
            {
                retCount = 3;
            }
            else
            {
                retCount = 0;
            }

            return retCount;
        }
        /// <summary>
        /// Reads parts, thumb and gender from the costume table entry for pID. When the entry has
        /// no gender value, gender and thumb are both returned as empty strings.
        /// </summary>
        private void SetThumb(string pID, out UIHelper.PartsCostume parts, out string gender, out string thumb)
        {
            UIHelper.PartsCostume UIParts = UIHelper.GetCostumeType(pID);
            BaseCostumeParam costume = BaseCostumeParam.GetCostumeParam(UIParts, pID);

            parts = costume.convertParts;
            thumb = costume.thumbs;
            gender = costume.GetValue<string>("gender");

            if(gender == null)
            {
                gender = thumb = string.Empty;
            }
        }
        /// <summary>
        /// Starts from pickThumb and redraws while the current thumb is already used. If pickThumb
        /// is unused, no draw happens and it returns with parts none and an empty gender. Half the
        /// time (rand.Next(2) == 0) it draws from the magic-card obtain table; otherwise it picks a
        /// random item category and then an item of that category.
        /// </summary>
        private void SetRandomThumb(out UIHelper.PartsCostume parts, out string gender, out string thumb)
        {
            thumb = pickThumb;
            parts = UIHelper.PartsCostume.none;
            gender = string.Empty;

            bool IsPant = rand.Next(2) == 0 ? true : false;
            if (IsPant == true)
            {
                // Each pass picks a random obtain-table row, and SetThumb overwrites all three
                // outputs.
                while (IsInThumbList(thumb) == true)
                {
                    int nTempRandom = rand.Next(NetTable.GetGetMagicCardObtainListCount());
                    MagicCardObtain obtain = NetTable.GetMagicCardObtainIndex(nTempRandom);

                    SetThumb(obtain.id, out parts, out gender, out thumb);
                }
                return;
            }

            // 이모티콘 타입 모션 중 가격이 있고 브랜드 제품이 아닌 것만 모은다
            List<MotionParam> motionList = new List<MotionParam>();
            List<MotionParam> orgMotionList = NetTable.GetMotionList();
            for (int nIdx = 0; nIdx < orgMotionList.Count; ++nIdx)
            {
                MotionParam motion = orgMotionList[nIdx];
                if (motion.motion_type != MotionParam.MotionType.e)
                {
                    continue;
                }

                if (motion.revalue > 0 && ShopHelper.IsBrandProduct(motion.view) == false)
                {
                    motionList.Add(motion);
                }
            }

            // Each pass rebuilds the filtered candidate list for the chosen category and replaces
            // all three outputs.
            while (IsInThumbList(thumb) == true)
            {
                // ITEM_TYPE.MAX is 5, so rand.Next(5) yields 0 to 4, including MOTION (4). With no
                // qualifying motion, rand.Next(4) yields 0 to 3 and MOTION cannot be chosen, which
                // keeps motionList[random] from indexing an empty list.
                ITEM_TYPE type = (ITEM_TYPE)(((null != motionList) && (0 < motionList.Count)) ? rand.Next((int)ITEM_TYPE.MAX) : rand.Next((int)ITEM_TYPE.MAX - 1));
                int count = 0;
                int random = 0;
                switch (type)
                {
                    case ITEM_TYPE.MOTION:
                        // Random Motion
                        count = motionList.Count;
                        // rand.Next(count) returns an index from 0 to count - 1 of the filtered
                        // list; the same pattern is used in every category below.
                        random = rand.Next(count);

                        thumb = motionList[random].motion_key;
                        parts = UIHelper.PartsCostume.m;
                        gender = string.Empty;
                        break;
                    case ITEM_TYPE.EMOT:
                        // Random Emoticon
                        List<EmoticonParam> list = new List<EmoticonParam>();
                        List<EmoticonParam> emotList = NetTable.GetEmoticonList();
                        for (int nCurCount = 0; nCurCount < emotList.Count; nCurCount++)
                        {
                            EmoticonParam emotParam = emotList[nCurCount];
                            if (ShopHelper.IsBrandProduct(emotParam.view) == true)
                                continue;   // 브랜드 아이템은 빼준다!

                            list.Add(emotParam);
                        }

                        count = list.Count;
                        random = rand.Next(count);

                        // An emoticon's value string serves as its thumb.
                        thumb = list[random].value;
                        parts = UIHelper.PartsCostume.e;
                        gender = string.Empty;

                        break;
                    case ITEM_TYPE.PET:
                        // Random Pet
                        List<PetParam> petList = new List<PetParam>();
                        // Pets and DJ boxes are filtered by license, while costumes, emoticons and
                        // motions are filtered by brand.
                        Dictionary<string, PetParam>.Enumerator enumerator = NetTable.GetPetParamDictionary().GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            KeyValuePair<string, PetParam> pair = enumerator.Current;
                            PetParam param = pair.Value;

                            if (ShopHelper.IsLicenseProduct(param.view) == true)
                                continue;   // 라이센스 아이템은 빼준다!

                            petList.Add(param);
                        }

                        count = petList.Count;
                        random = rand.Next(count);

                        thumb = petList[random].thumbs;
                        parts = UIHelper.PartsCostume.c;
                        gender = string.Empty;

                        break;
                    case ITEM_TYPE.DJBOX:
                        // Random DJBox
                        List<DJBoxParam> djboxList = new List<DJBoxParam>();
                        Dictionary<string, DJBoxParam>.Enumerator boxEnumerator = NetTable.djboxListDictionary.GetEnumerator();
                        while (boxEnumerator.MoveNext())
                        {
                            KeyValuePair<string, DJBoxParam> param = boxEnumerator.Current;

                            if (ShopHelper.IsLicenseProduct(param.Value.view) == true)
                                continue;   // 라이센스 아이템은 빼준다!

                            djboxList.Add(boxEnumerator.Current.Value);
                        }

                        count = djboxList.Count;
                        random = rand.Next(count);

                        thumb = djboxList[random].thumbs;
                        parts = UIHelper.PartsCostume.d;
                        gender = string.Empty;

                        break;
                    case ITEM_TYPE.COSTUME:
                        // Random Costume
                        List<AvatarCostumeParam> costumeList = new List<AvatarCostumeParam>();
                        List<AvatarCostumeParam> orgCostumeList = NetTable.GetAvatarCostumeList();
                        for (int nCurCount = 0; nCurCount < orgCostumeList.Count; nCurCount++)
                        {
                            AvatarCostumeParam costumeParam = orgCostumeList[nCurCount];
                            if (ShopHelper.IsBrandProduct(costumeParam.view) == true)
                                continue;   // 브랜드 아이템은 빼준다!

                            costumeList.Add(costumeParam);
                        }

                        count = costumeList.Count;
                        random = rand.Next(count);

                        AvatarCostumeParam pickedCostume = costumeList[random];

                        // Costume thumbs go through CheckThumbName, so parts a and b use the _a_
                        // form, while gender still comes from the costume.
                        thumb = CheckThumbName(pickedCostume.parts, pickedCostume.thumbs);
                        parts = pickedCostume.convertParts;
                        gender = pickedCostume.gender;
                        break;
                }
            }
        }
        /// <summary>
        /// Example: for parts b, "b_m_0101" and "b_f_0101" both become "b_a_0101"; thumbs for other
        /// parts are returned unchanged.
        /// </summary>
        private string CheckThumbName(UIHelper.PartsCostume pParts, string pThumb)
        {
            if (pParts == UIHelper.PartsCostume.b || pParts == UIHelper.PartsCostume.a)
            {
                pThumb = pThumb.Replace("_m_", "_a_").Replace("_f_", "_a_");
            }

            return pThumb;
        }
    }

    /// <summary>
    /// Indexed by resultSprIdx 0 to 3, matching week, month, quarter and infinite results.
    /// </summary>
    public Sprite[] sprResultDays;

    /// <summary>
    /// Index 0 marks an unmatched or blank card; 1, 2 and 3 mark matched cards when a result has 2,
    /// 3 or 4 matches.
    /// </summary>
    public Texture[] texMatches;
    public Texture texMagicGachaOnly;

    public GameObject objFirst;
    public GameObject objSecond;
    /// <summary>
    /// Shown for results whose qty_days is neither WEEK nor MONTH.
    /// </summary>
    public GameObject objInifinite;
    public OverlapMagicGacha overlapMGacha;

    public Animation aniFirst;
    public Animation aniSecond;

    /// <summary>
    /// matCostumes, matCards, objCards and objCardEfts are indexed by card, in step with each
    /// result's per-card arrays.
    /// </summary>
    public Material[] matCostumes;
    public Material[] matCards;

    public GameObject objEftParent;

    public GameObject[] objCards;
    public GameObject[] objCardEfts;

    // Private Variable
    private List<NetData.ObtainObj> obtainList;
    /// <summary>
    /// Holds one entry per obtained item, in the same order as obtainList, so nowShowIdx indexes
    /// both.
    /// </summary>
    private List<MagicGachaResult> gachaResultList = new List<MagicGachaResult>();

    /// <summary>
    /// Kept from InitData so OnOneMore and SendBuy can repeat the same purchase.
    /// </summary>
    private int gachaCnt;
    private int gachaPrice;
    /// <summary>
    /// -1 means the player pays; any other value means another user pays, and userNick names them
    /// in the confirmation.
    /// </summary>
    private long userSeq;
    private string userNick;

    private int nowShowIdx;

    MainUIMagicCard.PRIZE_TYPE nowType = MainUIMagicCard.PRIZE_TYPE.before;

    /// <summary>
    /// Set by WaitForTouch and cleared by btnNext or OnSkip; WaitForTouch polls it each frame.
    /// </summary>
    private bool bPause;

    /// <summary>
    /// Local Y of a card at rest and after it drops.
    /// </summary>
    private readonly float originCardY = 50.75f;
    private readonly float dropCardY = 38.6f;

    /// <summary>
    /// StopCoroutine with a name only stops coroutines started by that name, which is how every
    /// coroutine here is started. Running tweens on the cards and the fader are cancelled so they
    /// stop moving objects once the state is disabled.
    /// </summary>
    protected override void OnDisable()
    {
        StopCoroutine("StartAnimation");
        StopCoroutine("ShowHatAnimation");
        StopCoroutine("ShowFaderAnimation");
        StopCoroutine("ShowCardAnimation");
        StopCoroutine("WaitForCardDown");
        StopCoroutine("WaitForTouch");
        StopCoroutine("OnSkip");

        if (objCards != null)
        {
            for (int i = 0; i < objCards.Length; i++)
            {
                if (objCards[i] != null) { LeanTween.cancel(objCards[i]); }
            }
        }
        if (overlapMGacha.imgFader != null) { LeanTween.cancel(overlapMGacha.imgFader.gameObject); }
    }
    public override void OnEnter()
    {
        gameObject.SetActive(true);
        overlapMGacha.gameObject.SetActive(true);

        // 마법가챠 결과 확인 중에는 일시 나가기 버튼 정지
        UISceneController.Instance.IsAllowMoveBack = false;

        SetInteraction();
    }
    public override void OnLeave()
    {
        // 마법가챠 결과 확인 후에는 일시 나가기 버튼 활성화
        UISceneController.Instance.IsAllowMoveBack = true;

        gameObject.SetActive(false);
        overlapMGacha.gameObject.SetActive(false);
    }
    /// <summary>
    /// Listeners are removed before being added, so repeated entries don't stack handlers that
    /// would fire twice.
    /// </summary>
    private void SetInteraction()
    {
        overlapMGacha.btnNext.onClick.RemoveAllListeners();
        overlapMGacha.btnNext.onClick.AddListener(() => 
        {
            bPause = false;
        });

        overlapMGacha.btnConfirm.onClick.RemoveAllListeners();
        overlapMGacha.btnConfirm.onClick.AddListener(() => { UISceneController.Instance.BackToMain(); });

        overlapMGacha.btnOneMore.onClick.RemoveAllListeners();
        overlapMGacha.btnOneMore.onClick.AddListener(OnOneMore);

        overlapMGacha.btnSkip.onClick.RemoveAllListeners();
        // Started by name so that OnDisable's StopCoroutine("OnSkip") can stop it.
        overlapMGacha.btnSkip.onClick.AddListener(() => { StartCoroutine("OnSkip"); });
    }
    /// <summary>
    /// Builds the confirmation text and shows a yes/no alert; only a yes leads, through
    /// OnReasonSelected, to SendBuy. Example: gachaCnt 10 and gachaPrice 30 quote a cost of 300.
    /// </summary>
    private void OnOneMore()
    {
        int RealPickCount = UIHelper.GetMagicCardPickCnt(gachaCnt);             // 추가 소환 횟수
        string strConfirmMessage = string.Empty;

        // The magic_headcard text, which quotes gachaCnt instead of the total price, is used only
        // when the player pays, holds at least gachaCnt tm, and nowType is still before.
        if (userSeq == -1L)
        {
            // 자신이 소환미를 소모하는 경우
            if (NetManager.monetary.tm < gachaCnt)
            {
                // 소환미 수량 부족
                strConfirmMessage = string.Format(NetTable.GetUITxt("magic_head"), (gachaCnt * gachaPrice), RealPickCount);
            }
            else if (nowType != MainUIMagicCard.PRIZE_TYPE.before)
            {
                strConfirmMessage = string.Format(NetTable.GetUITxt("magic_head"), (gachaCnt * gachaPrice), RealPickCount);
            }
            else
            {
                strConfirmMessage = string.Format(NetTable.GetUITxt("magic_headcard"), gachaCnt, RealPickCount);
            }
        }
        else
        {
            // 다른 사용자가 소모하는 경우
            strConfirmMessage = string.Format(NetTable.GetUITxt("magic_agree"), userNick, (gachaCnt * gachaPrice), RealPickCount);
        }

        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400), strConfirmMessage, 32, "message_btn_confirm", "message_btn_cancel"), OnReasonSelected);
    }
    /// <summary>
    /// Repeats the last purchase with the stored type, count and payer. A successful reply restarts
    /// the whole reveal through InitData, with the same settings and the new obtain list.
    /// </summary>
    private void SendBuy()
    {
        // 마법가차 결과 확인 중에는 일시 나가기 버튼 정지
        UISceneController.Instance.IsAllowMoveBack = false;
        UISceneController.Instance.TCPLoader(true);

        NetManager.ExcuteCostumeCacha((int)nowType, gachaCnt, userSeq, (pErrCode, pObtainList) =>
        {
            // The loader is hidden first, whatever the outcome.
            UISceneController.Instance.TCPLoader(false);

            if (pErrCode == NetManager.ErrorCode.NONE)
            {
                InitData(gachaCnt, gachaPrice, userSeq, userNick, pObtainList, nowType); //결과값 받음
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
            }
            else
            {
                // Event expiry leaves the screen and a currency shortage offers the store; any
                // other code shows the system text keyed by the error code's name.
                if (pErrCode == NetManager.ErrorCode.ERROR_MAGICGACHA_EXPIRATION)
                {
                    // 이벤트 종료
                    OnEventFinish();
                    return;
                }
                else if (pErrCode == NetManager.ErrorCode.ERROR_MAGICGACHA_RUBY)
                {
                    // 소환미 부족
                    ShowChargePopup();
                    return;
                }

                // 일반적으로 오류
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(pErrCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel"), null);
                return;
            }
        });
    }
    /// <summary>
    /// Clears the previous results before building new ones, then hides the result UI, shows the
    /// skip button and starts the reveal.
    /// </summary>
    public void InitData(int pGachaCnt, int pGachaPrice, long pSeq, string pUserNick, List<NetData.ObtainObj> pObtainList, MainUIMagicCard.PRIZE_TYPE pType)
    {
        gachaCnt = pGachaCnt;
        gachaPrice = pGachaPrice;
        userSeq = pSeq;
        userNick = pUserNick;
        obtainList = pObtainList;
        gachaResultList.Clear();

        // Buying again is disabled when the price is zero or less.
        overlapMGacha.btnOneMore.interactable = gachaPrice > 0;

        nowType = pType;

        for (int nCount = 0; nCount < obtainList.Count; nCount++)
        {
            gachaResultList.Add(new MagicGachaResult(obtainList[nCount]));
        }

        ActivateUI(false);
        StartCoroutine("StartAnimation");
    }
    /// <summary>
    /// The popup's completion listener brings back the result buttons and hides skip; moving back
    /// is allowed again as soon as the popup opens.
    /// </summary>
    private void ShowTotalResult()
    {
        // 마법 가챠 결과는 별도의 UI를 통해 여러개를 보여준다.
        PopGetItem pPopgetitem = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopGetItem>();
        pPopgetitem.SetItem(obtainList, false);
        pPopgetitem.SetCompleteListener(() => { ActivateUI(true); });
        UISceneController.Instance.IsAllowMoveBack = true;

        return;
    }
    /// <summary>
    /// Shows one of the result UI and the skip button and hides the other.
    /// </summary>
    private void ActivateUI(bool pActive)
    {
        overlapMGacha.objResultUI.SetActive(pActive);
        overlapMGacha.btnSkip.gameObject.SetActive(!pActive);
    }
    /// <summary>
    /// Returns the cards to originCardY, blanks their marks and hides effects; called before each
    /// card and by OnSkip.
    /// </summary>
    private void ResetAnimation()
    {
        // First Animation
        objFirst.SetActive(false);

        // Second Animation
        aniSecond.Rewind();

        objSecond.SetActive(false);
        objInifinite.SetActive(false);
        overlapMGacha.btnNext.gameObject.SetActive(false);

        // Card Reset
        for (int i = 0; i < objCards.Length; i++)
        {
            Vector3 p = objCards[i].transform.localPosition;
            p.y = originCardY;
            objCards[i].transform.localPosition = p;
        }

        // 카드 표식 초기화
        for (int i = 0; i < matCards.Length; i++)
        {
            matCards[i].mainTexture = texMatches[0];
        }

        objEftParent.SetActive(false);
        for (int i = 0; i < objCardEfts.Length; i++)
        {
            objCardEfts[i].SetActive(false);
        }

        aniFirst.Rewind();
    }
    /// <summary>
    /// Plays the hat, then the flash, then for each result the card reveal, drop, sparkle and tap
    /// wait. The count check comes after the first card, so obtainList needs at least one entry.
    /// Example: three results loop three times and open the summary after the third tap.
    /// </summary>
    private IEnumerator StartAnimation()
    {
        nowShowIdx = 0;
        ResetAnimation();

        SoundManager.Instance.PlaySfx(SoundManager.SfxName.magic_gacha_enter);

        yield return StartCoroutine("ShowHatAnimation");
        yield return StartCoroutine("ShowFaderAnimation");

        while (true)
        {
            // Stopping first makes the card sound restart from its beginning for each result.
            SoundManager.Instance.StopSfxSoundEnForce(SoundManager.SfxName.magic_gacha_1);
            SoundManager.Instance.PlaySfx(SoundManager.SfxName.magic_gacha_1);

            yield return StartCoroutine("ShowCardAnimation");
            yield return StartCoroutine("WaitForCardDown");

            ShowCardEffect();

            yield return StartCoroutine("WaitForTouch");

            nowShowIdx++;

            // 마법 가챠 결과는 별도의 UI를 통해 여러개를 보여준다.
            if (nowShowIdx >= obtainList.Count)
            {
                ShowTotalResult();
                break;
            }
        }

        SoundManager.Instance.StopSfxSoundEnForce(SoundManager.SfxName.magic_gacha_enter);
    }
    /// <summary>
    /// Polls each frame until the hat animation stops playing, then hides it.
    /// </summary>
    private IEnumerator ShowHatAnimation()
    {
        objFirst.SetActive(true);
        while (aniFirst.isPlaying == true)
        {
            yield return WaitSecond.EndOfFrame;
        }
        objFirst.SetActive(false);
    }
    /// <summary>
    /// Fades the fader to opaque white in 0.25 s, then back to transparent after a 0.25 s delay.
    /// The coroutine waits only for the first tween, so the next step starts at the peak of the
    /// flash while the fade-out continues.
    /// </summary>
    private IEnumerator ShowFaderAnimation()
    {
        bool bFinishTween = false;
        LeanTween.color(overlapMGacha.imgFader.rectTransform, Color.white, 0.25f).setEase(LeanTweenType.easeOutSine).setOnComplete(() => { bFinishTween = true; });
        LeanTween.color(overlapMGacha.imgFader.rectTransform, new Color(1f, 1f, 1f, 0f), 0.25f).setEase(LeanTweenType.easeOutSine).setDelay(0.25f);

        while (bFinishTween == false)
        {
            yield return WaitSecond.EndOfFrame;
        }
    }
    /// <summary>
    /// Resetting first puts the cards up with blank marks; the costume icons are set before
    /// objSecond appears, and the match marks only after its animation ends.
    /// </summary>
    private IEnumerator ShowCardAnimation()
    {
        ResetAnimation();
        UpdateCostumeMaterial();
        objSecond.SetActive(true);

        while (aniSecond.isPlaying == true)
        {
            yield return WaitSecond.EndOfFrame;
        }

        UpdateCardMaterial();
    }
    /// <summary>
    /// Week and month results tween the unmatched cards down and poll every 0.5 s until the last
    /// one finishes; other results only wait for the card animation.
    /// </summary>
    private IEnumerator WaitForCardDown()
    {
        NetData.ObtainObj obtain = obtainList[nowShowIdx];
        // True for every qty_days except WEEK and MONTH, including quarter, infinite and ticket
        // counts.
        bool bIsDay = !(obtain.qty_days == MagicGachaResult.WEEK || obtain.qty_days == MagicGachaResult.MONTH);
        if (bIsDay == false)
        {
            bool bFinishDrop = false;
            SetCardDown(true, () => { bFinishDrop = true; });

            while (bFinishDrop == false)
            {
                yield return WaitSecond.Get(0.5f);
            }
        }
        else
        {
            while (aniSecond.isPlaying == true)
            {
                yield return WaitSecond.EndOfFrame;
            }
        }
    }
    /// <summary>
    /// Shows objInifinite for results other than week and month. For those two, it lowers each
    /// unmatched card to dropCardY, by tween or at once when pIsTween is false, as in OnSkip.
    /// </summary>
    private void SetCardDown(bool pIsTween = false, System.Action pCompleteCallback = null)
    {
        NetData.ObtainObj obtain = obtainList[nowShowIdx];
        bool bIsDay = !(obtain.qty_days == MagicGachaResult.WEEK || obtain.qty_days == MagicGachaResult.MONTH);
        bool[] arrMatches = gachaResultList[nowShowIdx].matches;

        objInifinite.SetActive(bIsDay);
        if (bIsDay == false)
        {
            // maxIdx ends at the last unmatched card, and all tweens last 0.5 s, so its completion
            // callback signals that every drop is done. Example: matches true, false, true, false
            // give maxIdx 3, and cards 1 and 3 drop.
            int maxIdx = 0;
            for (int i = 0; i < arrMatches.Length; i++)
            {
                if (arrMatches[i] == false)
                {
                    maxIdx = i;
                }
            }
            for (int i = 0; i < objCards.Length; i++)
            {
                // matches is indexed by card index, so it must be at least as long as objCards.
                if (arrMatches[i] == true) { continue; }
                if (pIsTween == true)
                {
                    if (maxIdx == i)
                    {
                        LeanTween.moveLocalY(objCards[i], dropCardY, 0.5f).setEase(LeanTweenType.easeInCirc).setOnComplete(() =>
                        {
                            if (pCompleteCallback != null) { pCompleteCallback(); }
                        });
                    }
                    else
                    {
                        LeanTween.moveLocalY(objCards[i], dropCardY, 0.5f).setEase(LeanTweenType.easeInCirc);
                    }
                }
                else
                {
                    objCards[i].transform.localPosition = new Vector3(objCards[i].transform.localPosition.x, dropCardY, objCards[i].transform.localPosition.z);
                }
            }
        }
    }
    private void ShowCardEffect()
    {
        objEftParent.SetActive(true);

        bool[] arrMatches = gachaResultList[nowShowIdx].matches;
        // 맞은 카드에만 반짝거리는 이펙트를 보여준다(오브젝트 자체는 미리 위치시켜둠)
        for (int i = 0; i < objCardEfts.Length; i++)
        {
            // Each sparkle object is turned on or off to mirror its card's match flag.
            objCardEfts[i].SetActive(arrMatches[i]);
        }
    }
    /// <summary>
    /// Shows the next button and the day sprite, then holds the reveal until btnNext or OnSkip
    /// clears bPause.
    /// </summary>
    private IEnumerator WaitForTouch()
    {
        overlapMGacha.btnNext.gameObject.SetActive(true);
        ShowResultSprite();

        bPause = true;
        while (bPause == true)
        {
            yield return WaitSecond.EndOfFrame;
        }

        overlapMGacha.btnNext.gameObject.SetActive(false);
        overlapMGacha.imgResultDay.gameObject.SetActive(false);
    }
    /// <summary>
    /// A resultSprIdx of -1, such as for a 250-day ticket, hides the image; otherwise the sprite is
    /// shown at its native size.
    /// </summary>
    private void ShowResultSprite()
    {
        int sprIdx = gachaResultList[nowShowIdx].resultSprIdx;
        bool bIsSprExists = sprIdx >= 0;
        overlapMGacha.imgResultDay.gameObject.SetActive(bIsSprExists);
        if (bIsSprExists == false) { return; }

        overlapMGacha.imgResultDay.sprite = sprResultDays[sprIdx];
        overlapMGacha.imgResultDay.SetNativeSize();
    }
    /// <summary>
    /// Stops the running reveal, including each nested coroutine by name, and opens the summary
    /// popup at once. It then lays out the last result in its finished state: marks, icons, sprite,
    /// the card animation moved to its end, and unmatched cards dropped without a tween.
    /// </summary>
    private IEnumerator OnSkip()
    {
        StopCoroutine("WaitForTouch");
        StopCoroutine("WaitForCardDown");
        StopCoroutine("ShowCardAnimation");
        StopCoroutine("ShowFaderAnimation");
        StopCoroutine("ShowHatAnimation");
        StopCoroutine("StartAnimation");

        SoundManager.Instance.StopSfxSoundEnForce(SoundManager.SfxName.magic_gacha_enter);
        SoundManager.Instance.StopSfxSoundEnForce(SoundManager.SfxName.magic_gacha_1);

        ResetAnimation();

        // Jumps to the last result so that the card visuals set below show it.
        nowShowIdx = obtainList.Count - 1;
        bPause = false;

        ShowTotalResult();
        ShowCardEffect();
        UpdateCostumeMaterial();
        UpdateCardMaterial();
        ShowResultSprite();

        objSecond.SetActive(true);
        // normalizedTime 1 moves the clip to its final frame, so the cards show their end pose.
        aniSecond[aniSecond.clip.name].normalizedTime = 1f;

        while (aniSecond.isPlaying == true)
        {
            yield return WaitSecond.EndOfFrame;
        }

        SetCardDown();
    }
    /// <summary>
    /// Marks matched cards with the texture for the total match count: 2, 3 and 4 matches use
    /// texMatches 1, 2 and 3, while 0 or 1 keep texMatches[0]. Unmatched cards always get
    /// texMatches[0]. Example: three matches put texMatches[2] on the three matched cards.
    /// </summary>
    private void UpdateCardMaterial()
    {
        bool[] arrMatches = gachaResultList[nowShowIdx].matches;
        int matchCount = 0;
        // 표식에 들어갈 맞는 개수를 센다
        for (int i = 0; i < arrMatches.Length; i++)
        {
            if (arrMatches[i] == true) { matchCount++; }
        }

        Texture texMatch = texMatches[0];

        switch (matchCount)
        {
            case 2:
                texMatch = texMatches[1];
                break;
            case 3:
                texMatch = texMatches[2];
                break;
            case 4:
                texMatch = texMatches[3];
                break;
        }

        // 뽑은 개수에 따른 표식을 변경한다
        for (int i = 0; i < matCards.Length; i++)
        {
            matCards[i].mainTexture = arrMatches[i] == false ? texMatches[0] : texMatch;
        }

        MagicGachaResult ioMagicGachaResult = gachaResultList[nowShowIdx];
        // When NetTable knows costumeID, matched cards get texMagicGachaOnly instead, replacing
        // the tier mark set above.
        bool bIsSeton = NetTable.IsExistsID(ioMagicGachaResult.costumeID);
        
        if (bIsSeton == true)
        {
            for (int i = 0; i < matCards.Length; i++)
            {
                matCards[i].mainTexture = arrMatches[i] == false ? texMatches[0] : texMagicGachaOnly;
            }
        }
    }
    /// <summary>
    /// Sets each card's icon. A matched card of a ticket result uses the ticket icon for its thumb,
    /// and every card of a reform result uses the reform icon for costumeID. All others use the
    /// costume icon built from parts, thumb and gender.
    /// </summary>
    private void UpdateCostumeMaterial()
    {
        MagicGachaResult ioMagicGachaResult = gachaResultList[nowShowIdx];
        string[] arrThumbs = ioMagicGachaResult.thumbs;

        UIHelper.PartsCostume[] arrParts = ioMagicGachaResult.parts;
        string[] arrGender = ioMagicGachaResult.gender;

        bool[] arrMatchs = ioMagicGachaResult.matches;

        for (int i = 0; i < matCostumes.Length; i++)
        {
            if (arrMatchs[i] == true && ioMagicGachaResult.obtainType == UIHelper.ObtainType.ticket)
            {
                matCostumes[i].mainTexture = ResourceManager.LoadTextureICO(UIHelper.GetIconPath(UIHelper.ICO.ticket, arrThumbs[i]));
            }
            else if (ioMagicGachaResult.obtainType == UIHelper.ObtainType.reform)
            {
                matCostumes[i].mainTexture = ResourceManager.LoadTextureICO(UIHelper.GetIconPath(UIHelper.ICO.reform, ioMagicGachaResult.costumeID));
            }
            else
            {
                matCostumes[i].mainTexture = ResourceManager.LoadTextureICO(UIHelper.GetCostumeIconPath(arrParts[i], arrThumbs[i], arrGender[i]));
            }
        }
    }
    /// <summary>
    /// Closes the top popup and returns to the main screen when the event has ended.
    /// </summary>
    private void OnEventFinish()
    {
        SingletonWithMono<PopupManager>.Instance.ClosePopup();  // 마법가챠 결과창 닫기

        UISceneController.Instance.BackToMain();                // 메인 화면으로 나가기
    }
    /// <summary>
    /// Only a yes opens the store at the RUBY plan; any other choice just closes the alert.
    /// </summary>
    private void ShowChargePopup()
    {
        UIStore.IAP planID = UIStore.IAP.RUBY;
        string text = NetTable.GetUITxt("ruby_lack");

        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700, 400), text, 32, "message_btn_confirm", "message_btn_cancel"), (userSelect) =>
        {
            switch (userSelect)
            {
                case AlertBox.UserSelect.YesorOk:

                    // 루비를 구매할 수 있는 창으로 보낸다.
                    UISceneController.Instance.SpwanStoreIAP(planID);
                    break;
            }
        });
    }
    /// <summary>
    /// Handles the answer to the OnOneMore confirmation.
    /// </summary>
    private void OnReasonSelected(AlertBox.UserSelect userSelect)
    {
        if (userSelect == AlertBox.UserSelect.YesorOk)
        {
            SendBuy();
        }
    }
}
