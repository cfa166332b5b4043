/*
 * Drives the on-screen layer of a club stage: it wires the chat function buttons, lays out the
 * player rank bars, slides the panel groups in and out, switches the stage background and plays
 * timed effects and a vote countdown. Ready must be called with the ClubStage before any member
 * that reads club, such as SHOW_INPUTPANNEL, SHOW_DO_VOTEMSG, BEGIN_MUSICTIMER or
 * SHOW_OWN_DASHMSG, because club is null until then. The effect coroutines turn a GameObject on,
 * wait for an animation, a timer or a touch state to end, then turn it off. SHOW_DO_VOTEMSG and
 * HIDE_ALL_VOTEMSG share voteMsgSerial, so hiding the vote messages also ends a running countdown.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using GameLib;

public class ClubUI : MonoBehaviour
{
    [Header("[Function Btns]")]
    public Button btnFunEmot;
    public Button btnFunMacro;
    public Button btnFunHotChat;

    [Header("[TIme]")]
    public Slider timeSlider;
    public Text txtRemainTime;

    [Header("[Stage Background]")]
    public Text txtStageLabel;
    public GameObject stageBackground;
    public GameObject stageEmptyBackground;

    [Header("[Vote]")]
    public GameObject voteSpr;
    public GameObject voteCountDown;
    public GameObject voteWaitObj;
    public GameObject parthnerSpr;


    [Header("[FX]")]
    public GameObject prtimeObj;
    public GameObject logoFxObj;
    public GameObject gogoFxObj;
    public GameObject parthnerFxObj;
    public GameObject dantimeFxObj;
    public GameObject coupleTimeSpr;

    public GameObject flowerText;

    public GameObject[] coupleFX;
    public MeshRenderer flowerRender;
    public Texture[] flowerTextTexture;

    [Header("[ClubUI Panels]")]
    public RectTransform panel_Players;
    public RectTransform panel_Functions;
    public RectTransform panel_FunctionExt;
    public Toggle btnCam;
    public Toggle btnStageBack;

    [Header("System Refer")]
    public Camera uiCam;
    public Canvas root;
    public PVPStage_RankPanel[] panel_PlayerRanks;
    public PVPStage_TeamScorePanel panel_TeamScore;

    ClubStage club;
    public StageCameraController stageCamera;
    /// <summary>
    /// HIDE_ALL_VOTEMSG increments this counter. Each SHOW_DO_VOTEMSG copies it at start and stops
    /// updating as soon as the two differ.
    /// </summary>
    private int voteMsgSerial;

    /// <summary>
    /// Looks up the first StageCameraController in the scene only when the field is empty, then
    /// caches it. If the scene has none, the field stays null and callers such as
    /// SetTurnCameraDance would throw.
    /// </summary>
    public StageCameraController GetStageCam
    {
        get
        {
            if (stageCamera == null)
            {
                stageCamera = GameObject.FindObjectOfType<StageCameraController>();
            }
            return stageCamera;
        }
    }

    public void Ready(ClubStage pStage)
    {
        club = pStage;
    }

    /// <summary>
    /// Each button's listeners are cleared before one is added, so calling InitUI again does not
    /// stack duplicate handlers.
    /// </summary>
    public IEnumerator InitUI(int pCntPlayer)
    {
        // 이모티콘, 매크로, 핫챗 기능
        btnFunEmot.onClick.RemoveAllListeners();
        btnFunEmot.onClick.AddListener(delegate 
        {
            UISceneController.Instance.chatRefer.OpenChatPopup<ChatEmoticon>(ChatPopBase.PopAlign.Center);
        });	

        btnFunHotChat.onClick.RemoveAllListeners();
        btnFunHotChat.onClick.AddListener(delegate
        {
            UISceneController.Instance.chatRefer.OpenHotChat();
        });	

        btnFunMacro.onClick.RemoveAllListeners();
        btnFunMacro.onClick.AddListener(delegate
        {
            UISceneController.Instance.chatRefer.OpenChatPopup<ChatMacro>(ChatPopBase.PopAlign.Center);
        });

        // Player Bar 설정.
        for (int iLoop = 0; iLoop < panel_PlayerRanks.Length; iLoop++)
        {
            // With 4 panels and 2 players, panel 0 takes panel 2's position and panel 1 takes
            // panel 3's, so the bars in use fill the last slots and panels 2 and 3 are hidden. The
            // index read is never below the one being written, so only positions not yet moved are
            // copied. It stays inside the array only while pCntPlayer is at most the panel count.
            if (iLoop + 1 <= pCntPlayer)
            {
                panel_PlayerRanks[iLoop].transform.position = panel_PlayerRanks[iLoop + panel_PlayerRanks.Length - pCntPlayer].transform.position;
            }
            else
            {
                panel_PlayerRanks[iLoop].transform.gameObject.SetActive(false);
            }
        }

        panel_TeamScore.Hide();

                // UI Group 숨긴다.
                StartCoroutine(HideUI());
        yield break;
    }

    public void ShowIntro()
    {
        UISceneController.Instance.chatRefer.ShowChatWindow(ChatRefer.WINDOW_TYPE.MAIN_SMALL, ChatWindowBase.AnchorAndPivot.LeftTop, new Vector2(0f, -100f), new Vector2(300f, 200f));
        panel_Functions.anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// Moves the three panels from y 200 down to 0 in steps of 10, one step per frame: 21 frames,
    /// ending exactly at 0.
    /// </summary>
    public IEnumerator ShowUI()
    {
        int iPosY = 200;

        UISceneController.Instance.chatRefer.ShowChatWindow(ChatRefer.WINDOW_TYPE.MAIN_SMALL, ChatWindowBase.AnchorAndPivot.LeftTop, new Vector2(0f, -100f), new Vector2(300f, 200f));

        while (iPosY >= 0)
        {
            panel_Players.anchoredPosition = new Vector2(0f, iPosY);
            panel_Functions.anchoredPosition = new Vector2(0f, iPosY);
            panel_FunctionExt.anchoredPosition = new Vector2(0f, iPosY);

            yield return WaitSecond.EndOfFrame;
            iPosY -= 10;
        }
        yield return 0;
    }

    /// <summary>
    /// Moves the panels upward from y 0 in steps of 10 per frame. The loop stops before 300, so the
    /// last position set is 290, after 30 frames.
    /// </summary>
    public IEnumerator HideUI()
    {
        int iPosY = 0;
        UISceneController.Instance.chatRefer.HideChatWindow();
        while (iPosY < 300)
        {
            panel_Players.anchoredPosition = new Vector2(0f, iPosY);
            panel_Functions.anchoredPosition = new Vector2(0f, iPosY);
            panel_FunctionExt.anchoredPosition = new Vector2(0f, iPosY);
            yield return WaitSecond.EndOfFrame;
            iPosY += 10;
        }

        yield return 0;
    }

    public void SetTurnCameraDance(bool pIsOn)
    {
        if (pIsOn)
        {
            this.GetStageCam.StartDance();
        }
        else
        {
            this.GetStageCam.StopPVPCamera();
        }
    }

    /// <summary>
    /// Exactly one of the two background objects is active at a time, and the label text comes from
    /// the UI text table key that matches the state.
    /// </summary>
    public void SetTurnBackground(bool pIsOn)
    {
        stageBackground.SetActive(pIsOn);
        stageEmptyBackground.SetActive(!pIsOn);
        txtStageLabel.text = NetTable.GetUITxt(pIsOn ? "TOGGLE_BTN_STAGE_BACKGROUND_ON" : "TOGGLE_BTN_STAGE_BACKGROUND_OFF");
    }
    private void TurnCameraDance(bool pIsOn)
    {
    }

    /// <summary>
    /// Listener for the background toggle: it stores the choice in the game configuration, then
    /// applies it on screen.
    /// </summary>
    private void TurnBackground(bool pIsOn)
    {
        GameLib.GameConfiguration.Instance.IngameBg = pIsOn;
        this.SetTurnBackground(pIsOn);
    }

    /// <summary>
    /// The camera toggle is simply hidden. The listener is bound before isOn is set, so if the
    /// stored value differs, setting isOn fires TurnBackground, which writes the same value back.
    /// The explicit SetTurnBackground call covers the case where isOn does not change and no event
    /// fires.
    /// </summary>
    public void SetToggle()
    {
        btnCam.gameObject.SetActive(false);

        btnStageBack.onValueChanged.RemoveAllListeners();
        btnStageBack.onValueChanged.AddListener(TurnBackground);

        btnStageBack.isOn = GameLib.GameConfiguration.Instance.IngameBg;
        SetTurnBackground(btnStageBack.isOn);
    }

    // 클럽버튼을 비활성화 해서 스테이지 배경 버튼을 비활성화 시킨다.
    // 닉네임 박스처럼 마이 폼에 따라 비활성화 되기 때문에 처리를 위한 함수.
    public void ActivateStageBackBtn(bool pActivate)
    {
        btnStageBack.gameObject.SetActive(pActivate);
    }

    /// <summary>
    /// Shows or hides the parent object of each touch note key, not the key itself.
    /// </summary>
    public void SHOW_INPUTPANNEL(bool pIsActivate)
    {
        for (int pLoop = 0; pLoop < club.musicStation.prop_TouchNoteKeys.Length; pLoop++)
        {
            club.musicStation.prop_TouchNoteKeys[pLoop].transform.parent.gameObject.SetActive(pIsActivate);
        }
    }

    /// <summary>
    /// Timing uses realtimeSinceStartup, so the countdown ignores time scale. With pWaitForTime 5
    /// the text starts at "5". At 1.2 s elapsed the remaining 3.8 rounds up to 4, differs from the
    /// stored 5 and plays the countdown sound once, so the sound plays at each whole-second change.
    /// </summary>
    public IEnumerator SHOW_DO_VOTEMSG(float pWaitForTime)
    {
        float pPrvTime = Time.realtimeSinceStartup;
        float pWaitTime = pWaitForTime;
        int pPrvSec = (int)pWaitForTime;
        float pRemainTime = 0;
        int pRemainSec = 0;
        int pSerial = voteMsgSerial;

        Text pText = voteCountDown.GetComponent<Text>();
        pText.text = string.Format("{0}", (int)pWaitTime);

        voteSpr.SetActive(true);
        voteCountDown.SetActive(true);
        yield return WaitSecond.EndOfFrame;

        while (true)
        {
            // A cancelled countdown exits without touching any object and leaves them as
            // HIDE_ALL_VOTEMSG set them.
            if (pSerial != voteMsgSerial)
            {
                yield break;
            }
            // On timeout only the vote sprite and the countdown are hidden; voteWaitObj is not
            // touched here.
            if ((Time.realtimeSinceStartup - pPrvTime) > pWaitTime)
            {
                voteSpr.SetActive(false);
                voteCountDown.SetActive(false);
                yield break;
            }

            pRemainTime = pWaitTime - (Time.realtimeSinceStartup - pPrvTime);
            pRemainSec = Mathf.CeilToInt(pRemainTime);
            pText.text = string.Format("{0}", pRemainSec);
            if (pPrvSec != pRemainSec)
            {
                club.PlaySFX(ClubStage.STAGE_SFX.limit_countDown);
                pPrvSec = pRemainSec;
            }
            yield return WaitSecond.EndOfFrame;
        }
    }

    public void HIDE_ALL_VOTEMSG()
    {
        // This stops coroutines started by name only; a running SHOW_DO_VOTEMSG countdown ends
        // when it sees the serial change.
        StopCoroutine("ShowAlertVoteMsg");
        voteMsgSerial++;
        voteSpr.SetActive(false);
        // voteWaitObj is hidden only here, since the countdown never changes it.
        voteWaitObj.SetActive(false);
        voteCountDown.SetActive(false);
    }


    /// <summary>
    /// Updates once per second. With a total of 200 s and the player at 50 s, the slider is 0.75
    /// and the text reads "02:30". The loop ends once the player's time reaches the track length.
    /// </summary>
    public IEnumerator BEGIN_MUSICTIMER()
    {

        float pCurMusTime;
        float pTotMusTime;
        float pRemainTime;

        pCurMusTime = club.musicStation.musicPlayer.time;
        pTotMusTime = club.musicStation.musicInfo.time;

        pRemainTime = pTotMusTime - pCurMusTime;
        while (pRemainTime > 0)
        {
            pCurMusTime = club.musicStation.musicPlayer.time;
            pRemainTime = pTotMusTime - pCurMusTime;

            timeSlider.value = 1f - ((float)pCurMusTime / (float)pTotMusTime);
            txtRemainTime.text = string.Format("{0:00}:{1:00}", (int)(pRemainTime / 60.0f), (int)(pRemainTime % 60.0f));
            yield return WaitSecond.Get(1f);
        }
    }

    public IEnumerator SHOW_CLUB_LOGO()
    {
        Animation pAni;

        // Logo effect
        // CLUB CLUB CLUB 탁~ 이펙트
        logoFxObj.SetActive(true);
        pAni = logoFxObj.GetComponentInChildren<Animation>();
        while (pAni.isPlaying)
        {
            yield return WaitSecond.EndOfFrame;
        }
        logoFxObj.SetActive(false);

        yield break;
    }

    public IEnumerator SHOW_OWN_DASHMSG(int pDashIdx)
    {
        int pMyLineNum;

        // Returns at once unless tempo touch input exists and is active.
        if (this.club.musicStation.prop_TouchTempo == null
            || !this.club.musicStation.prop_TouchTempo.IsTouchActivate())
        {
            yield break;
        }

        pMyLineNum = this.club.GetPlayerIdx(club.myPlayer.user_seq);
        // The message shows only when the dash index matches the local player's line; an index
        // below zero means the player was not found.
        if (pMyLineNum < 0 || pMyLineNum != pDashIdx)
        {
            yield break;
        }

        // "Gogo!!!"
        gogoFxObj.SetActive(true);

        // Gogo stays visible for as long as tempo touch input stays active.
        while (this.club.musicStation.prop_TouchTempo.IsTouchActivate())
        {
            yield return WaitSecond.EndOfFrame;
        }
        gogoFxObj.SetActive(false);
        yield break;
    }

    public IEnumerator SHOW_FLOWERFX_TEXT()
    {
        int pRandIdx;
        // The text appears 3.2 s after the start and stays for 2.8 s, so the coroutine runs 6 s in
        // total.
        yield return WaitSecond.Get(3.2f);

        // Random.Range with int arguments excludes the upper bound, so every texture in
        // flowerTextTexture can be picked. An array of one element makes Range(0,1) return 0.
        pRandIdx = UnityEngine.Random.Range(0, flowerTextTexture.Length);
        flowerRender.material.mainTexture = flowerTextTexture[pRandIdx];
        flowerText.SetActive(true);
        yield return WaitSecond.Get(2.8f);
        flowerText.SetActive(false);

        yield break;
    }

    public IEnumerator SHOW_PARTHNERSTATE_MSG()
    {
        Animation pAni;

        // Activated before the child Animation is fetched, for the same reason as the logo effect.
        parthnerFxObj.SetActive(true);
        // Wow!!
        pAni = parthnerFxObj.GetComponentInChildren<Animation>();
        while (pAni.isPlaying)
        {
            yield return WaitSecond.EndOfFrame;
        }
        parthnerFxObj.SetActive(false);
    }

    public void SHOW_PARTHNERCHOICE_MSG(bool pIsActivate)
    {
        parthnerSpr.SetActive(pIsActivate);
    }

    public IEnumerator SHOW_FX_COUPLECOMPLETE()
    {
        // The couple effects are skipped whenever DynamicEnvironment.isQualityTypeCheck returns
        // true; otherwise every coupleFX object shows for 2 s.
        if (DynamicEnvironment.isQualityTypeCheck())
        {
            yield break;
        }

        for (int pLoop1 = 0; pLoop1 < coupleFX.Length; pLoop1++)
        {
            coupleFX[pLoop1].SetActive(true);
        }

        yield return WaitSecond.Get(2f);

        for (int pLoop2 = 0; pLoop2 < coupleFX.Length; pLoop2++)
        {
            coupleFX[pLoop2].SetActive(false);
        }

        yield break;
    }

    public IEnumerator SHOW_DANCETIME_MSG()
    {
        Animation pAni;

        // DANCE TIME!!
        dantimeFxObj.SetActive(true);
        pAni = dantimeFxObj.GetComponentInChildren<Animation>();
        while (pAni.isPlaying)
        {
            yield return WaitSecond.EndOfFrame;
        }
        dantimeFxObj.SetActive(false);
    }

    public IEnumerator SHOW_COUPLETIME_MSG()
    {
        RectTransform pRect;

        // Couple이 있는 경우
        coupleTimeSpr.SetActive(true);
        pRect = coupleTimeSpr.GetComponent<RectTransform>();
        // Slides the sprite to x of -300 times its local x scale and y of -130 over 0.3 s with a
        // spring ease. After holding for 3 s it slides back to x 0, and the 0.6 s wait covers that
        // 0.3 s return before the sprite is turned off.
        LeanTween.move(pRect, new Vector3(-300f * pRect.localScale.x, -130f, 0), 0.3f).setEase(LeanTweenType.easeSpring);

        // 얼마간의 대기를 가진뒤
        yield return WaitSecond.Get(3f);
        LeanTween.move(pRect, new Vector2(0f, -130f), 0.3f).setEase(LeanTweenType.easeSpring);
        yield return WaitSecond.Get(0.6f);
        // 사라진다.
        coupleTimeSpr.SetActive(false);
    }
}
