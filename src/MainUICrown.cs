/*
 * A crown upgrade screen. Picking a crown type loads the user's current crown data, the next
 * level's data and its material costs into shared fields, then fills the sliders, stat bars, texts
 * and lock from them. The reinforce button sends an upgrade request. On success a coroutine fills
 * the current slider up to the next one, reloads through Init, plays the material and crown
 * effects, then fades into the upgrade overlay. OnEnter registers a profile-refresh listener that
 * rechecks material costs, and OnLeave removes it.
 */
using GameLib;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainUICrown : UIBaseState
{
    private CrownHelper.CrownType cur_type = CrownHelper.CrownType.s;
    private CrownMainParam cur_param;
    private CrownMainParam next_param;
    private CrownMaterialParam material_info;
    
    private int next_step;
    /// <summary>
    /// Number of steps in the current level. It is 1 when no crown of this type is owned, and
    /// slider values are divided by it.
    /// </summary>
    private float max_up;

    private bool isNotUpgrade = false;

    [SerializeField] private OverlapCrown overlapCrown;
    [SerializeField] private Image imgCrown;
    [SerializeField] private Image imgNextSilder;
    [SerializeField] private ElementCrownBar[] statBar;
    [SerializeField] private Button btnInfo;
    [SerializeField] private Button btnReinforce;
    [SerializeField] private Button btnHelp;
    [SerializeField] private Toggle[] toggles;
    [SerializeField] private MaterialBox[] materialBox;
    [SerializeField] private GameObject objLock;
    [SerializeField] private GameObject objSliderMAX;
    [SerializeField] private GameObject objUpOn;
    [SerializeField] private Slider cur_slider;
    [SerializeField] private Slider next_silder;
    [SerializeField] private Text txtCurExp;
    [SerializeField] private Text txtLimitLv;
    [SerializeField] private Text txtLvInfo;

    /// <summary>
    /// Index 0 shifts the base crown left to make room for a new crown image; index 1 centres it.
    /// </summary>
    private readonly Vector3[] vecUpgradeCrownPos = { new Vector3(-270f, 0f, 0f), new Vector3(0f, 0f, 0f) };

    /// <summary>
    /// Holds one effect per material box, matched by index with materialBox, so both counts must
    /// stay equal.
    /// </summary>
    private List<GameObject> objUpgradeEffectList = new List<GameObject>();
    
    private GameObject objMasterEffect;
    private Transform transGetEffect;


    /// <summary>
    /// SetNextSliderRound sets the next-slider image width to baseWidth times the slider gap plus
    /// AddSize.
    /// </summary>
    private float baseWidth;
    private float AddSize;

    protected override void Awake()
    {
        // Each toggle's index is cast to CrownType, so toggle order must follow the enum order;
        // turning a toggle off reloads nothing.
        Extension.ArrayEvent(toggles, (idx, to) => {
                to.onValueChanged.AddListener(pOn => {
                        if (pOn)
                            Init((CrownHelper.CrownType)idx);
                });
        });

        btnInfo.onClick.AddListener(OpenInfoWindow);
        btnReinforce.onClick.AddListener(reqReinforce);
        // Closes the upgrade overlay and brings back the help button that the coroutine hides.
        overlapCrown.btnUpgradeHide.onClick.AddListener(delegate {
            ActiveObjUpgrade(false);
            btnHelp.gameObject.SetActive(true);
        });

        btnHelp.onClick.AddListener(delegate
        {
            PopMainGuide popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopMainGuide>();
            popup.ChangeGuideType(TheGuide.GUIDETYPE.CROWN);
        });

        // Only the box count matters here; each box gets one hidden effect instance.
        Extension.ArrayEvent(materialBox, (idx, box) => {
            GameObject obj = Instantiate(ResourceManager.LoadTrainerEffect("eff_crown_01"), this.transform);
                obj.SetActive(false);
            objUpgradeEffectList.Add(obj);
            });

        objMasterEffect = Instantiate(ResourceManager.LoadTrainerEffect("eff_crown_03"), transform);
        objMasterEffect.SetActive(false);

        // The get effect sits beside the base crown image and stays active; the coroutine only
        // moves it.
        GameObject temp = Instantiate(ResourceManager.LoadTrainerEffect("eff_crown_get"), overlapCrown.imgUpgradeBaseCrown.transform.parent);
        temp.SetActive(true);
        transGetEffect = temp.transform;
    }

    public override void OnEnter()
    {
        CustomEventManager.AddEventListener(CustomEvt.REFRESH_PROFILE, SetUpgradeView);

        ActiveObjUpgrade(false);

        gameObject.SetActive(true);
        overlapCrown.gameObject.SetActive(true);

        // Turns on only the first toggle; the explicit Init below still loads data when that
        // toggle was already on and raised no change event.
        Extension.ArrayEvent(toggles, (idx, to) => to.isOn = (idx == 0) );

        Init(CrownHelper.CrownType.s);

        // The tutorial shows only until phase A10 is complete; progress is then marked on every
        // enter.
        if (!GameLib.GameConfiguration.Instance.IsTutoComplete(TutorialMgr.Phase.A10))
        {
            UISceneController.Instance.Tutorial.Show(DEFINE_PAGE, false);
        }
        GameLib.GameConfiguration.Instance.SetTutoProgress((int)TutorialMgr.Phase.A10, true);
    }



    public override void OnLeave()
    {
        CustomEventManager.RemoveEventListener(CustomEvt.REFRESH_PROFILE, SetUpgradeView);
        overlapCrown.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }


    private void ActiveObjUpgrade(bool pIsActive)
    {
        Extension.Event(objUpOn, (obj) => obj.SetActive(pIsActive));
       
        Extension.ArrayEvent(overlapCrown.objUpOn, (obj) => obj.SetActive(pIsActive));
    }

    /// <summary>
    /// The args are ignored. Writing box.Init before &amp;&amp; keeps every visible box updated
    /// even after one has already failed its cost check.
    /// </summary>
    private void SetUpgradeView(params object[] args)
    {
        bool isSendAble = true;
        Extension.ArrayEvent(materialBox, (idx, box) => {
            if (material_info != null && material_info.IsCostShow(idx))
            {
                isSendAble = box.Init(material_info.cost_list[idx]) && isSendAble;
            }
            else
            {
                box.Hide();
            }

            objUpgradeEffectList[idx].SetActive(false);
        });

        // Reinforce needs every shown cost met plus both a next level and its material row.
        btnReinforce.interactable = isSendAble && material_info != null && next_param != null;
    }
    
    private void Init(CrownHelper.CrownType pType)
    {
        cur_type = pType;

        // A null result means no crown of this type is owned yet.
        cur_param = NetManager.user.GetCrownData(cur_type);
        bool isStart = cur_param == null;
        next_param = NetTable.GetCrownInfo(cur_type, CrownHelper.FindNextLevel(cur_type));

        next_step = CrownHelper.FindNextLevelStep(cur_type);

        material_info = NetTable.GetCrownMatarial(cur_type, next_step);

        SetUpgradeView();

        max_up = !isStart ? CrownHelper.FindLevelStep(cur_type, cur_param.level) : 1f;

        // The last two digits give the step within the level. For example, a value of 305 gives
        // step 5, and with max_up 10 the current slider is 0.4 and the next is 0.5.
        float stepValue = NetManager.user[cur_type] % 100;
        cur_slider.value = !isStart ? (stepValue - 1f) / max_up : 0f;
        next_silder.value = !isStart ? (stepValue / max_up) : 1f;

        SetNextSliderRound();

        Extension.ArrayEvent(statBar, (idx, stat) => stat.OnUpdate(cur_param, next_param, idx));

        bool IsMax = next_param == null;

        // Falls back to the next level's image when no crown is owned yet.
        imgCrown.sprite = UIHelper.GetIconSprite(UIHelper.ICO.crown, (cur_param ?? next_param).crown_Image);

        // Arguments are the level (0 when none is owned), the current fill percent, and the
        // percent for one step; max_up 4 gives 25.
        txtCurExp.text = string.Format(NetTable.GetUITxt(IsMax ? "crown_level_max" : "crown_level_up"),
            cur_param?.level ?? 0, cur_slider.value * 100, (1f / max_up) * 100);

        txtLvInfo.text = string.Format(NetTable.GetUITxt(IsMax ? "crown_option_max" : "crown_option_list")
   , cur_param?.level ?? 0, next_param?.level ?? 0f);

        imgNextSilder.gameObject.SetActive(!IsMax);

        // The level lock is only checked while a next level and its material row exist; otherwise
        // objLock is hidden.
        objLock.SetActive(false);
        if (material_info == null || IsMax)
            return;

        // Locks when the row's required user level is above the player's level.
        isNotUpgrade = material_info.userlevel > NetManager.user.lvl;

        objLock.SetActive(isNotUpgrade);

        if (isNotUpgrade)
        {
            txtLimitLv.text = string.Format(NetTable.GetUITxt("crown_level_hurdle"), material_info.userlevel);
        }
    }

    /// <summary>
    /// A gap of 0.01 or less means the sliders meet, so the MAX marker shows.
    /// </summary>
    private void SetNextSliderRound()
    {
        float diff = next_silder.value - cur_slider.value;
        imgNextSilder.rectTransform.sizeDelta = imgNextSilder.rectTransform.sizeDelta.SetX(baseWidth * diff + AddSize);
        objSliderMAX.SetActive(diff <= 0.01f);
    }

    private void OpenInfoWindow()
    {
        PopCrownInfo info = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopCrownInfo>();
        // Passes cur_type to the popup's Init through Unity's SendMessage.
        if (info != null) info.SendMessage("Init", cur_type);
    }
    
    private void reqReinforce()
    {
        // Back navigation and the hide button stay blocked until the one-second timer in the
        // coroutine ends, or the request fails, so the animation cannot be cut short.
        UISceneController.Instance.IsAllowMoveBack = false;

        overlapCrown.objPageLock.SetActive(true);
        overlapCrown.btnUpgradeHide.interactable = false;

        // ReinforceEvent runs on success; the second callback undoes the three blocks set above.
        NetManager.ReqSetCrownUP(cur_type, next_step, ReinforceEvent, () => {
            overlapCrown.objPageLock.SetActive(false);
            UISceneController.Instance.IsAllowMoveBack = true;
            overlapCrown.btnUpgradeHide.interactable = true;
    });
    }

    private IEnumerator reqReinforceIEnumerator()
    {
        // Computed before Init reloads the params. A new crown image counts only when both params
        // exist, their images differ, and the step is the level's first one: next_step 401 gives
        // 401 % 100 == 1.
        bool isNewGetType = cur_param != null && next_param != null && !cur_param.crown_Image.Equals(next_param.crown_Image) && (next_step % 100) == 1;
        RectTransform objCrown;
        
        // Clamping keeps the current slider from starting past its target.
        cur_slider.value = Mathf.Min(cur_slider.value, next_silder.value);

        SetNextSliderRound();

        while (cur_slider.value < next_silder.value)
        {
            // One step is 1/max_up wide and each frame adds deltaTime/max_up, so a step fills in
            // about one second.
            cur_slider.value += Time.deltaTime / max_up;
            SetNextSliderRound();
            yield return null;
        }

        imgNextSilder.gameObject.SetActive(false);

        // The params still hold the pre-upgrade data here, so the base crown shows the old image.
        overlapCrown.imgUpgradeBaseCrown.sprite = UIHelper.GetIconSprite(UIHelper.ICO.crown,
            cur_param != null ? cur_param.crown_Image : next_param.crown_Image);

        if (isNewGetType)
            overlapCrown.imgUpgradeNewCrown.sprite = UIHelper.GetIconSprite(UIHelper.ICO.crown, next_param.crown_Image);

        objCrown = !isNewGetType ? overlapCrown.imgUpgradeBaseCrown.rectTransform : overlapCrown.imgUpgradeNewCrown.rectTransform;

        // Moves the effect down from the crown's position by an amount from its pivot and height.
        transGetEffect.position = objCrown.position.SetY(objCrown.position.y - (objCrown.pivot.y * objCrown.rect.height * 0.002f));
        // Init calls SetUpgradeView, which hides every material effect, so the effects must be
        // turned on after this line.
        Init(cur_type);


        Extension.ArrayEvent(materialBox, (idx, box) => {
            objUpgradeEffectList[idx].transform.position = box.transform.position;
            // Each effect moves onto its box and shows only if that box reports an upgrade effect.
            objUpgradeEffectList[idx].SetActive(box.isShowUpgradeEffect());

        }
        );
        SingletonWithMono<SoundManager>.Instance.PlaySfx(SoundManager.SfxName.grade_promotion);
        yield return WaitSecond.Get(1f);

        objMasterEffect.SetActive(true);
        // The master effect shows for one second before back navigation and the hide button are
        // re-enabled.
        GameTimer.CallInterval(this, 1f, () => {
            UISceneController.Instance.IsAllowMoveBack = true;
            objMasterEffect.SetActive(false);
            overlapCrown.btnUpgradeHide.interactable = true;
        });

        // Fades to white for 0.5 s so the overlay swap below happens while the screen is covered,
        // then fades back out.
        UISceneController.Instance.SetFader(ScreenFader.Type.FadeIn, Color.white, 0.5f, 0, true);
        yield return WaitSecond.Get(0.5f);
        btnHelp.gameObject.SetActive(false);

        UISceneController.Instance.SetFader(ScreenFader.Type.FadeOut, Color.white, 0.5f, 0, false);

        Extension.ListEvent(objUpgradeEffectList, (effect) => effect.SetActive(false));

        ActiveObjUpgrade(true);

        overlapCrown.objUpgradeNext.SetActive(isNewGetType);
        // Shifts the base crown left only when a new crown image sits beside it.
        overlapCrown.imgUpgradeBaseCrown.rectTransform.anchoredPosition = vecUpgradeCrownPos[isNewGetType ? 0 : 1];
    }

    /// <summary>
    /// Success callback for the reinforce request.
    /// </summary>
    private void ReinforceEvent()
    {
        StartCoroutine(reqReinforceIEnumerator());
    }
}
