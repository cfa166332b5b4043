/*
 * Drives one couple-mission entry whose heart tabs each stand for one step of the mission. SetSlot
 * stores the mission data and the reward callback, resets the toggles, and lets SetInteractive
 * pick a starting tab. UpdateSlot then shows either the finished state or the selected step's
 * rewards and progress. Pressing the get button may first show a confirm alert for buff rewards
 * and then a selection popup for event boxes, and at the end hands the tab index and the chosen
 * boxes to the stored callback. The field tabIdx is the shared state that all of these read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class ItemCoupleMissionBtn : MonoBehaviour
{
    public ToggleGroup togGroup;
    public Toggle[] togHeartTab;
    public Image[] imgHeartTab;
    public Text[] txtHeartCnts;
    public Sprite[] sprHeartOnAndOff;

    public Text txtTitle;
    public Text txtDesc;
    public Text txtCompleteMent;
    public Text txtProgress;
    public Image imgHeartSign;
    public Image imgGet;

    public Button btnGet;
    public Slider progress;

    public GameObject objBeforeClear;
    public GameObject objAfterClear;
    public GameObject[] objNotObtains;
    public RewardBase[] rewardBases;

    public delegate void OnRecvRewardCallBack(int pNum, List<NetData.SelectSbox> pSboxList);

    /// <summary>
    /// Mission state set by SetSlot; every later step reads it.
    /// </summary>
    private MainUICoupleMission.MissionData missionData;
    /// <summary>
    /// Index of the heart tab currently shown, which is also the step index passed to the reward
    /// callback.
    /// </summary>
    private int tabIdx;
    private MainUIMissionEvent.OnRecvRewardCallBack getRewardCallback;

    public void SetSlot(MainUICoupleMission.MissionData pMissionData, Sprite[] pSprHeartOnAndOff, MainUIMissionEvent.OnRecvRewardCallBack pCallback)
    {
        missionData = pMissionData;
        getRewardCallback = pCallback;

        // Every toggle is re-enabled and set to an instant transition so SetAllTogglesOff resets
        // the visuals right away before the tabs are rebuilt.
        for (int i = 0; i < togHeartTab.Length; i++)
        {
            togHeartTab[i].enabled = true;
            togHeartTab[i].toggleTransition = Toggle.ToggleTransition.None;
        }

        togGroup.SetAllTogglesOff();

        bool isWithComplete = missionData.IsAllGetReward() || missionData.IsWithComplete();
        SetInteractive(isWithComplete, pSprHeartOnAndOff);

        UpdateTitle(missionData.mission_txtParam);
    }

    private void SetInteractive(bool pComplete, Sprite[] pSprHeartOnAndOff)
    {
        int tabOn = -1;
        int lastIdx = -1;

        for (int i = 0; i < togHeartTab.Length; i++)
        {
            int heartIdx = i;
            // Heart i maps to mission step i + 1; a negative index means that step does not exist,
            // so its tab is hidden.
            int cmIdx = missionData.GetCoupleMissionIdx(heartIdx + 1);
            bool active = cmIdx > -1;

            togHeartTab[heartIdx].gameObject.SetActive(active);

            if (!active)
                continue;

            // Once the mission is complete, the tabs are disabled so the user cannot switch
            // between them.
            togHeartTab[heartIdx].enabled = pComplete ? false : true;
            if (togHeartTab[i].toggleTransition != Toggle.ToggleTransition.Fade)
                togHeartTab[i].toggleTransition = Toggle.ToggleTransition.Fade;

            // Sprite 0 marks a cleared heart and sprite 1 marks any other status.
            imgHeartTab[heartIdx].sprite = sprHeartOnAndOff[missionData.GetMissionSuccess(heartIdx, true) == RewardHelper.RewardStatus.CLEAR ? 0 : 1];
            txtHeartCnts[heartIdx].text = string.Format(NetTable.GetUITxt("couple_mission_des5"), missionData.missionNumList[heartIdx].to_num);

            togHeartTab[heartIdx].onValueChanged.RemoveAllListeners();
            // heartIdx is a fresh copy on each pass, so each listener targets its own tab; the tab
            // only reacts when it is turned on.
            togHeartTab[heartIdx].onValueChanged.AddListener((pActive) => { if (pActive) UpdateTab(heartIdx, false, pSprHeartOnAndOff); });

            RewardHelper.RewardStatus heartStatus = missionData.GetMissionComplete(heartIdx, true);
            // The first heart still in progress becomes the starting tab.
            if (heartStatus == RewardHelper.RewardStatus.ING && tabOn == -1)
            {
                tabOn = heartIdx;
                continue;
            }

            if (heartStatus != RewardHelper.RewardStatus.CLEAR)
                continue;

            // Holds the first cleared heart, used only when no heart is in progress.
            if (lastIdx == -1)
                lastIdx = heartIdx;
        }

        // For statuses CLEAR, ING, ING the result is 1; if all are CLEAR it is 0; if none match,
        // Max(0, -1) gives 0.
        tabIdx = tabOn >= 0 ? tabOn : Mathf.Max(0, lastIdx);

        // Switching the toggle on fires its listener, but UpdateTab ignores it because tabIdx
        // already matches, so the forced call below does the refresh.
        if (!pComplete && !togHeartTab[tabIdx].isOn)
            togHeartTab[tabIdx].isOn = true;

        UpdateTab(tabIdx, true, pSprHeartOnAndOff);
    }

    private void UpdateTab(int idx, bool bEnforce, Sprite[] pSprHeartOnAndOff)
    {
        // Selecting the tab that is already shown does nothing unless the call is forced.
        if (idx == tabIdx && !bEnforce)
            return;

        if (tabIdx != -1)
        {
            tabIdx = idx;
            UpdateSlot(pSprHeartOnAndOff);
        }
    }

    private void UpdateMissionEvtObtainList(NetData.ObtainObj[] pObtains)
    {
        for (int i = 0; i < rewardBases.Length; i++)
        {
            // Reward slots past the number of obtains are hidden; for example, 2 rewards in 4
            // slots leave slots 2 and 3 hidden.
            bool active = i < pObtains.Length ? true : false;
            rewardBases[i].gameObject.SetActive(active);

            if (active)
            {
                rewardBases[i].UpdateReward(pObtains[i]);
                // 불가능한 조각인 경우 Not 오브젝트를 활성화 시킨다
                objNotObtains[i].gameObject.SetActive(UIHelper.IsImpossibleCoupleMaterial(pObtains[i].type));
            }
        }
    }

    // 미션 하나의 상태에 따른 UI 갱신 (현재 달성정도, 보상 수령 가능여부 등)
    public void UpdateSlot(Sprite[] pSprHeartOnAndOff)
    {
        // Clears the old listener so a press cannot grant the rewards of a tab shown earlier.
        btnGet.onClick.RemoveAllListeners();

        // 클리어를 했는지
        bool bCompleteClear = missionData.IsAllGetReward() || missionData.IsWithComplete();

        objBeforeClear.SetActive(!bCompleteClear);
        objAfterClear.SetActive(bCompleteClear);

        if (bCompleteClear)
        {
            bool withCompleted = missionData.IsWithComplete();
            // Sprite 0 is shown when the mission was completed together, and sprite 1 is shown
            // otherwise.
            imgHeartSign.sprite = pSprHeartOnAndOff[withCompleted ? 0 : 1];
            txtCompleteMent.text = NetTable.GetUITxt(withCompleted ? "couple_mission_des13" : "couple_mission_des12");
        }
        else
        {
            // The obtains are captured by the button's listener, so a press checks the rewards of
            // this tab.
            NetData.ObtainObj[] obtains = missionData.cmTableList[tabIdx].GetObtainList();
            UpdateMissionEvtObtainList(obtains);
            UpdateProgress(missionData.GetCurrentNum(tabIdx), missionData.GetToNum(tabIdx));

            btnGet.onClick.AddListener(() =>
            {
                OnGetItemCheck(obtains);
            });
        }
    }

    #region OnClickEvent

    private void OnGetItemCheck(NetData.ObtainObj[] pObtains)
    {
        // 보상에 붙어있는 스피드UP 체크
        bool isCheckAlert = false;

        // Stops at the first reward that is a buff item or an event box holding one.
        for (int i = 0, cnt = pObtains.Length; i < cnt; i++)
        {
            if (ShopHelper.IsBuffItem(pObtains[i].id))
            {
                isCheckAlert = true;
                break;
            }
            else if(ShopHelper.IsEBoxContainBuffItem(pObtains[i].type, pObtains[i].id))
            {
                isCheckAlert = true;
                break;
            }
        }

        if (isCheckAlert)
        {
            // Only OK goes on to claim the reward; any other choice leaves it unclaimed.
            UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_selectable_700_400.SetContentsByUIKey("couple_mission_des21"), (pSelect) =>
            {
                if (pSelect == AlertBox.UserSelect.OK)
                    OnGet();
            });
        }
        else
        {
            OnGet();
        }
    }

    private void OnGet()
    {
        List<EventBoxParam> eboxList = new List<EventBoxParam>();

        for (int i = 0; i < rewardBases.Length; i++)
        {
            // Only the slots shown for the current step add their box options.
            if (!rewardBases[i].isActiveAndEnabled)
                continue;

            eboxList.AddRange(rewardBases[i].sboxParamList);
        }

        // If any reward needs a choice, the popup collects it first; otherwise the callback
        // receives an empty selection.
        if (eboxList.Count > 0)
        {
            PopObtainSelect pop = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopObtainSelect>();
            pop.Init(eboxList, (pSboxList) => { OnGet(getRewardCallback, tabIdx, pSboxList); });
        }
        else
        {
            OnGet(getRewardCallback, tabIdx, new List<NetData.SelectSbox>());
        }
    }

    #endregion

    #region CallBackCheckTool

    private void UpdateTitle(MissionTxtParam pTxtParam)
    {
        // Shows a placeholder when the mission has no text data.
        txtTitle.text = pTxtParam == null ? "Mission Txt Null" : pTxtParam.title;
        txtDesc.text = pTxtParam == null ? "Mission Txt Null" : pTxtParam.des;
    }

    private void UpdateProgress(int now, int goal)
    {
        // The bar is capped at the goal while the label shows the raw count: with now 7 and goal
        // 5, the value is 1 and the text shows 7 and 5.
        int cnt = now > goal ? goal : now;
        progress.value = (float)cnt / (float)goal;
        txtProgress.text = string.Format(NetTable.GetUITxt("missionevent_reward_count"), now, goal);

        // The button only works when the goal is reached and the step's reward can still be taken;
        // it is yellow then and red otherwise.
        bool bPossible = cnt != goal ? false : missionData.IsPossibleTargetReward(tabIdx);
        btnGet.enabled = bPossible;
        imgGet.sprite = SprRefer.Instance.GetButtonBg(bPossible == false ? SprRefer.BUTTON_BG.RED : SprRefer.BUTTON_BG.YELLOW);
    }

    private void OnGet(MainUIMissionEvent.OnRecvRewardCallBack pCallback, int pNum, List<NetData.SelectSbox> pSboxList)
    {
        // Nothing happens when no callback was given in SetSlot.
        if (pCallback != null)
            pCallback(pNum, pSboxList);
    }

#endregion
}
