/*
 * Drives the score battle HUD. SetBaseInfo stores the opponent thumbnails, the reward thresholds
 * and the clear score, and resets the total. AddScore with positions flies pooled balls to a
 * target, waits until all have landed, plays hit effects, then applies the score. Applying the
 * score tweens the gauge and text, swaps the reward gem when a threshold is crossed, and starts
 * crazy time once the total reaches the clear score. Ready must supply the stage before AddScore
 * or BEGIN_MUSICTIMER runs, and InitFx must fill the ball pool before any ball is thrown.
 */
using System.Collections;
using System.Collections.Generic;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public partial class ScoreBattleUI : MonoBehaviour
{
    #region 정보 변수
    private Camera _worldCam;
    public Camera uiCam;
    public Camera WorldCam
    {get { if (_worldCam == null && stageCamera != null) _worldCam = stageCamera.GetComponent<Camera>(); return _worldCam; }}
    public GameLib.StageCameraController GetStageCam
    {get{ if(stageCamera == null) stageCamera = FindObjectOfType<GameLib.StageCameraController>(); return stageCamera; }}
    /// <summary>
    /// Score thresholds passed in by SetBaseInfo; GetRewardLv scans them to pick the reward gem
    /// level.
    /// </summary>
    private int[] REWARD_CHANGE_SCORE;
    #endregion

    /////////////////////////////////////////////////
    #region Public Function
    public void Ready(ScoreBattleStage pStage)
    {
        stage = pStage;
    }
    public void SetTurnBackground(bool pIsOn)
    {
        stageBackground.SetActive(pIsOn);
        stageEmptyBackground.SetActive(!pIsOn);
        txtStageLabel.text = NetTable.GetUITxt(pIsOn ? "TOGGLE_BTN_STAGE_BACKGROUND_ON" : "TOGGLE_BTN_STAGE_BACKGROUND_OFF");
    }
    public IEnumerator HideUI(float delay = 0.0f)
    {
        yield return WaitSecond.Get(delay);
        // Each step lerps from the current position with t = i * 0.01, so the last step (t = 1)
        // lands exactly on (0, 350).
        for (int i = 1; i <= 100; i += 1)
        {
            panelRight.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(panelRight.GetComponent<RectTransform>().anchoredPosition, new Vector2(0.0f, 350.0f), i * 0.01f);
            rewardUI.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(rewardUI.GetComponent<RectTransform>().anchoredPosition, new Vector2(0.0f, 350.0f), i * 0.01f);
            yield return WaitSecond.Get(0.01f);
        }
    }
    public IEnumerator ShowUI()
    {
        for (int i = 1; i <= 100; i += 1)
        {
            panelRight.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(panelRight.GetComponent<RectTransform>().anchoredPosition, new Vector2(0.0f, 0.0f), i * 0.01f);
            // The reward panel eases by 10 * deltaTime rather than i * 0.01, so its speed depends
            // on frame rate and it reaches (0, 0) only approximately.
            rewardUI.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(rewardUI.GetComponent<RectTransform>().anchoredPosition, new Vector2(0.0f, 0.0f), 10.0f * Time.deltaTime);
            yield return WaitSecond.EndOfFrame;
        }
    }
    #endregion 


    #region Shoot ball effect.
    public void InitFx()
    {
        // Slot 0 is the prefab itself, so the pool holds nine balls: the prefab plus eight
        // inactive clones.
        throwingBallPool = new GameObject[9]{ throwingPrefab, null, null, null, null, null, null, null, null };

        for (int i = 1; i < throwingBallPool.Length; ++i)
        {
            throwingBallPool[i] = Instantiate<GameObject>(throwingPrefab);
            throwingBallPool[i].SetActive(false);
        }

        for (int i = 0; i < throwingBallPool.Length; ++i)
        {
            throwingBallPool[i].transform.SetParent(throwingRoot.transform);
            throwingBallPool[i].transform.localScale = Vector3.one;
            // Balls sit 8 units apart along x under throwingRoot and are named ThrowBall_1 to
            // ThrowBall_9.
            throwingBallPool[i].transform.localPosition = new Vector3(i * 8, 0.0f, 0.0f);
            throwingBallPool[i].name = "ThrowBall_" + (i + 1).ToString();
        }
        throwingAmount = 0;
    }

    public IEnumerator BEGIN_MUSICTIMER()
    {
        // Refreshes once a second. Example: music length 120 and player time 30 give 90 remaining,
        // a slider at 0.75 and the text "01:30".
        float curr = stage.musicStation.musicPlayer.time;
        float pMaxTime = stage.musicStation.musicInfo.time;
        float remainTime = pMaxTime - curr;
        while (true)
        {
            // The test uses the remaining time from the previous pass, so the loop ends, showing
            // 00:00, on the pass after it falls to 0.1 s or less.
            if(remainTime > 0.1f)
            {
                curr = stage.musicStation.musicPlayer.time;
                remainTime = pMaxTime - curr;
                timeSlider.value = 1.0f - curr / pMaxTime;
            }
            else
            {
                txtRemainTime.text = "00:00";
                break;
            }

            txtRemainTime.text = string.Format("{0:00}:{1:00}", (int)(remainTime / 60), (int)(remainTime % 60));
            yield return WaitSecond.Get(1.0f);
        }
    }
    public IEnumerator AddScore(ShieldInt pScore, Vector3[] pPosition)
    {
        yield return StartCoroutine(SetBall(pScore, pPosition));
    }
    private IEnumerator SetBall(ShieldInt pScore, Vector3[] pPosition)
    {
        // One pooled ball per position, so pPosition may hold at most nine entries.
        for (int i = 0; i < pPosition.Length; ++i)
        {
            throwingBallPool[i].transform.position = pPosition[i];
            StartCoroutine(ThrowingTo(throwingBallPool[i], throwingToObj.transform.position));
        }

        // Each ThrowingTo increments throwingAmount before its first yield, so the count is
        // already above zero when this wait begins. It ends once every ball has landed.
        while (throwingAmount > 0)
        { 
            yield return WaitSecond.Get(0.01f);
        }

        throwingToObj.SetActive(true);
        yield return WaitSecond.Get(0.2f);
        throwingToObj.SetActive(false);
        eff_hit_hp.SetActive(true);
        yield return WaitSecond.Get(1.0f);
        eff_hit_hp.SetActive(false);

        // Calls the one-argument overload, which applies the score after the effects.
        AddScore(pScore);
    }
    private IEnumerator ThrowingTo(GameObject pThrowingBall, Vector3 pToPosition)
    {
        throwingAmount++;
        pThrowingBall.gameObject.SetActive(true);
        LeanTween.move(pThrowingBall.gameObject, pToPosition, 0.5f).setEase(LeanTweenType.easeOutSine);

        // Waits slightly longer than the 0.5 s tween so the ball hides only after arriving.
        yield return WaitSecond.Get(0.52f);
        pThrowingBall.gameObject.SetActive(false);
        throwingAmount--;
    }
    #endregion

    #region Base Information
    public void SetBaseInfo(string pEnemyW, string pEnemyF, string pEnemySex,
                            string pBossW, string pBossF, string pBossSex,
                            string pRewardGemKey, int pClearScore, int[] pRewardScores)
    {
        // Clearing the delegate before InitScore adds OnCrazyTime keeps repeated SetBaseInfo calls
        // from stacking handlers. Any subscriber added elsewhere is dropped too.
        onCallbackCrazyTime = null;
        rewardGem = pRewardGemKey;

        // The clear score doubles as the crazy-time threshold and the gauge's full value.
        crazyScore = new ShieldFloat(pClearScore);
        enemyInfo = new ThumbInfo(pEnemySex, pEnemyW, pEnemyF);
        bossInfo = new ThumbInfo(pBossSex, pBossW, pBossF);
        REWARD_CHANGE_SCORE = pRewardScores;
        UpdateThumb(false);
        InitScore(pClearScore);
    }
    private void InitScore(int pMaxHpAmount)
    {
        totalScore = new ShieldFloat(0);
        txtScore.text = string.Format(NetTable.GetUITxt("common_number3"), 0);
        // Enforce loads the gem icon even though both levels match, and skips the change effect
        // and the trailing pause.
        StartCoroutine(UpdateRewardImage(0f, 0f, true));
        onCallbackCrazyTime += OnCrazyTime;
    }
    private void UpdateThumb(bool pBoss)
    {
        ThumbInfo tInfo = pBoss ? bossInfo : enemyInfo;

        avatarThumb.SetData(tInfo.gender, tInfo.w, tInfo.f, string.Empty, false, false);
    }
    #endregion
    public partial class ThumbInfo
    {
        public string gender;
        public string w;
        public string f;

        public ThumbInfo(string pGender, string pW, string pF)
        {
            gender = pGender;
            w = pW;
            f = pF;
        }
    }

    #region Main
    public void AddScore(ShieldInt pScore)
    {
        float prevScore, ratio;

        prevScore = totalScore.RawValue;
        totalScore.RawValue += pScore.RawValue;

        // Gauge fill fraction; for example, a total of 500 against a clear score of 1000 fills it
        // to 0.5.
        ratio = (float)totalScore.RawValue / (float)crazyScore.RawValue;

        StartCoroutine(UpdateScore(prevScore, pScore, ratio));
        StartCoroutine(UpdateRewardImage(prevScore, totalScore.RawValue));

        // Fires whenever the total is at or past the clear score while the stage is not yet in
        // crazy time.
        if(!stage.isCrazyTime && totalScore.RawValue >= crazyScore.RawValue && onCallbackCrazyTime != null)
        {
            onCallbackCrazyTime.Invoke();
        }
    }
    private IEnumerator UpdateRewardImage(float pPrevScore, float pNowScore, bool pEnforce=false)
    {
        int prevLv = GetRewardLv(pPrevScore);
        int nowLv = GetRewardLv(pNowScore);

        if ((prevLv == nowLv) && !pEnforce)
            yield break;

        if (!pEnforce)
        {
            rewardChangeEft.SetActive(true);
            yield return WaitSecond.Get(0.1f);
        }
        // The sprite key is the reward gem key with the level number appended.
        string pImgAdd = rewardGem + nowLv;
        imgReward.sprite = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.gem, pImgAdd));

        yield return WaitSecond.Get(0.1f);
        rewardChangeEft.SetActive(false);

        if(!pEnforce)
            yield return WaitSecond.Get(1.0f);
    }

    private int GetRewardLv(float pScore)
    {
        // Keeps the last index whose threshold the score reaches. With thresholds {0, 1000, 3000}
        // and a score of 1500, the level is 2. A score below every threshold stays at level 1.
        int returnVal = 1;
        for (int i = 0; i < REWARD_CHANGE_SCORE.Length; ++i)
        {
            if (REWARD_CHANGE_SCORE[i] <= pScore)
            {
                returnVal = i + 1;
            }
        }

        return returnVal;
    }

    private IEnumerator UpdateScore(float pPrevScore, ShieldInt pScore, float pRatio)
    {
        // A zero or negative addition skips all animation; AddScore has already added it to the
        // total.
        if(pScore.RawValue <= 0)
            yield break;

        LeanTween.value(imgScore.gameObject, imgScore.fillAmount, pRatio, 0.3f).setOnUpdate((float pResult) =>
        {
            imgScore.fillAmount = pResult;
        }).setEase(LeanTweenType.easeInExpo);

        if (pScore.RawValue > 0)
        {
            // Shows the addition with a leading minus and group separators, e.g. 12345 as
            // "-12,345" in a culture that groups with commas.
            txtAddScore.text = string.Format("-{0:###,###,###,##0}", pScore.RawValue);
            txtAddScore.gameObject.SetActive(true);
            LeanTween.moveLocalY(txtAddScore.gameObject, 20.0f, 0.3f).setEase(LeanTweenType.punch);

            yield return WaitSecond.Get(1);
            txtAddScore.gameObject.SetActive(false);
        }

        // Runs after the one-second popup and reads totalScore at that moment, so it counts up to
        // include any score added in between.
        LeanTween.value(txtScore.gameObject, pPrevScore, totalScore.RawValue, 0.3f).setOnUpdate((float pResult) => 
        {
            txtScore.text = string.Format(NetTable.GetUITxt("common_number3"), pResult);
        });
    }

    #endregion

    #region CRAZY TIME.
    private void OnCrazyTime()
    {
        objCrazyTime.SetActive(true);
        objCrazyImpact.SetActive(true);
        txtScore.gameObject.GetComponent<RectTransform>().anchoredPosition = crazyScorePos;
        StartCoroutine(CrazyTimeEffect());
    }

    private IEnumerator CrazyTimeEffect()
    {
        // Alpha ping-pongs between 0 and 1, taking 0.2 s each way, for as long as the object stays
        // active in the hierarchy.
        while(gameObject.activeInHierarchy)
        {
            objCrazyImpact.GetComponent<Image>().color = new Color(1, 1, 1, Mathf.PingPong(Time.time * 5, 1));
            yield return WaitSecond.EndOfFrame;
        }
    }
    public delegate void OnCallbackCrazyTime();
    public OnCallbackCrazyTime onCallbackCrazyTime;
    private Vector2 crazyScorePos;


    #endregion

    #region 설정 보상화면 추가.
    public void SetToggle()
    {
        // Listeners are removed first, so calling SetToggle again does not add duplicates.
        btnStageBack.onValueChanged.RemoveAllListeners();
        btnCam.onValueChanged.RemoveAllListeners();
        btnCam.onValueChanged.AddListener(TurnCameraDance);
        btnStageBack.onValueChanged.AddListener(TurnBackground);

        // Setting isOn after the listeners are attached fires them only when the value changes.
        // The two SetTurn calls below apply the saved state either way.
        btnCam.isOn = GameConfiguration.Instance.IngameCamMove;
        btnStageBack.isOn = GameConfiguration.Instance.IngameBg;
        SetTurnBackground(btnStageBack.isOn);
        SetTurnCameraDance(btnCam.isOn);
    }
    public Toggle btnCam;
    public Toggle btnStageBack;
    public void SetTurnCameraDance(bool pIsOn)
    {
        if(pIsOn)
        {
            // Goes through GetStageCam, so the camera controller may be looked up in the scene
            // here.
            GetStageCam.StartDance();
        }
        else
        {
            GetStageCam.StopPVPCamera();
        }
    }
    #endregion
    [SerializeField]
    private GameLib.StageCameraController stageCamera;
    private void TurnCameraDance(bool pIsOn)
    {
        // Saves the choice in GameConfiguration, which SetToggle reads back to restore the
        // toggles.
        GameConfiguration.Instance.IngameCamMove = pIsOn;
        SetTurnCameraDance(pIsOn);
    }
    private void TurnBackground(bool pIsOn)
    {
        GameConfiguration.Instance.IngameBg = pIsOn;
        SetTurnBackground(pIsOn);
    }
    public GameObject stageBackground;
    public GameObject stageEmptyBackground;

    public GameObject throwingPrefab;
    public GameObject throwingRoot;
    public GameObject throwingToObj;
    public GameObject panelRight;
    public GameObject rewardUI;
    public GameObject rewardChangeEft;
    public GameObject objCrazyTime;
    public GameObject objCrazyImpact;

    public GameObject eff_hit_hp;

    public GameObject[] throwingBallPool;

    public Story_Prop_Display_Boss bossDisplayUI;
    public Story_Prop_CameraEffect bossCameraEft;

    public Slider timeSlider;

    public Image imgScore;
    public Image imgReward;
    public Text txtRemainTime;
    public Text txtStageLabel;
    public Text txtAddScore;
    public Text txtScore;

    private ScoreBattleStage stage;
    /// <summary>
    /// Balls still in flight; ThrowingTo raises and lowers it, and InitFx resets it to zero.
    /// </summary>
    private int throwingAmount;

    public AvatarThumb avatarThumb;

    private ThumbInfo enemyInfo;
    private ThumbInfo bossInfo;

    private string rewardGem;

    /// <summary>
    /// The running total, compared against crazyScore through RawValue.
    /// </summary>
    private ShieldFloat totalScore;
    private ShieldFloat crazyScore;
}
