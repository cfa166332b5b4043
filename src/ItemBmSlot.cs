/*
 * Draws one quest row: its mission text, the reward slots defined for its mission id and number,
 * and a progress bar that enables the claim button once the goal is reached. A click on claim
 * gathers the reward lists of the RewardBase slots that are active. If there are any, a
 * PopObtainSelect popup lets the player choose, and that choice is passed on; otherwise an empty
 * selection is sent at once. In both cases the mission id, number and selection go to the callback
 * set by SetRecvCallback.
 */
using System.Collections.Generic;
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ItemBmSlot : ScrollItem
{
    MainUIBmQuest.OnRecvRewardCallBack onRecvRewardCallback;

    public Sprite sprDisable;
    public Sprite sprAble;

    public Sprite sprComp;
    public Sprite sprNotComp;

    private Color colorComp = Color.white;
     /// <summary>
     /// Title background tint while the goal is unmet; completed rows use white.
     /// </summary>
     private Color colorNotComp = new Color(0f, 173f/255f, 1f);

    public Text             txtTitle;
    public Text             txtProgress;
    public Image            imgBg, imgTitleBg;
    public Image            imgGet;
    public Button           btnGet;
    public Slider           progress;
    public GameObject objClear;

    [SerializeField] RewardBase[]   rewardBases;

    public void SetRecvCallback(MainUIBmQuest.OnRecvRewardCallBack callback)
    {
        onRecvRewardCallback = callback;
    }

    public void OnUpdate(SpecialInQuery pParam)
    {
        UpdateTitle(pParam.mission_id, pParam.to_num);
        UpdateObtainList(pParam.mission_id, pParam.mission_no);
        UpdateProgress(pParam.num, pParam.to_num);

        btnGet.onClick.RemoveAllListeners();
        // The delegate captures pParam, so a click reports the entry from the most recent OnUpdate
        // call.
        btnGet.onClick.AddListener(delegate
        {
            List<GameLib.EventBoxParam> sboxParamList = new List<GameLib.EventBoxParam>();

            // Only slots left active by UpdateObtainList contribute; slots beyond the mission's
            // obtain list were hidden there.
            for (int rewardBaseIdx = 0; rewardBaseIdx < rewardBases.Length; rewardBaseIdx++)
            {
                if (rewardBases[rewardBaseIdx].isActiveAndEnabled == false)
                    continue;

                sboxParamList.AddRange(rewardBases[rewardBaseIdx].sboxParamList);
            }

            if (sboxParamList.Count > 0)
            {
                var popUp_obtainSelect = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopObtainSelect>();
                popUp_obtainSelect.Init(sboxParamList,
                                        delegate (List<SelectSbox> pSboxList)
                                        {
                                            OnGet(pParam.mission_id, pParam.mission_no, pSboxList);
                                        }
                                        );
            }
            else
                OnGet(pParam.mission_id, pParam.mission_no, new List<SelectSbox>());
        });

        // The clear overlay depends only on complete being "y", separately from the progress test
        // below.
        objClear.SetActive(pParam.complete.Equals("y"));
    }



    void UpdateProgress(int now, int goal)
    {
        // Progress is clamped to the goal, so 12 of 10 shows 10/10, a full bar and an enabled
        // claim button.
        if (now > goal)
            now = goal;
        bool progressOver = (now == goal);
        progress.value = (float)now / (float)goal;
        txtProgress.text = string.Format("{0:N0}/{1:N0}", now, goal);
        // Disabling the Button component stops clicks, while imgGet, imgBg and the title tint
        // below show the reached or unreached state.
        btnGet.enabled = progressOver;

        imgGet.sprite = progressOver ? sprAble : sprDisable;
        imgBg.sprite = progressOver ? sprComp : sprNotComp;
        imgTitleBg.color = progressOver ? colorComp : colorNotComp;
    }

    void UpdateTitle(string questId, int toNum)
    {
        var param = NetTable.GetMissionTxtParam(questId);
        // A missing text entry shows a fixed placeholder; otherwise des is formatted with the goal
        // count as argument {0}.
        txtTitle.text = (param == null) ? "Mission Txt Null" : string.Format(param.des, toNum);
    }

    void OnGet( string          pID,
                int             pNum,
                List<SelectSbox> pSboxList)
    {
        if (onRecvRewardCallback != null)
            onRecvRewardCallback(pID, pNum, pSboxList);
    }

    void UpdateObtainList(string pID, int pNum)
    {
        BmQuestParam    missionParam = null;
        // Linear search for the first table entry matching both mission id and number; with no
        // match, the reward slots keep their previous state.
        for(int paramIdx = 0; paramIdx < NetTable.bmQuestList.Count; paramIdx++)
        {
            BmQuestParam param = NetTable.bmQuestList[paramIdx];
            if (param.mission_id.Equals(pID) == false)
                continue;
            if (param.mission_no != pNum)
                continue;

            missionParam = param;
            break;
        }

        if (missionParam == null)
            return;

        GameLib.BmQuestParam.Obtain[]   obtainingData = missionParam.GetObtainList();

        for(int dataIdx = 0; dataIdx < rewardBases.Length; dataIdx ++)
        {
            // Slots pair with obtain entries by position: with 4 slots and 2 entries, slots 0 and
            // 1 show rewards and slots 2 and 3 are hidden. Entries beyond the slot count are not
            // shown.
            bool    active = (dataIdx < obtainingData.Length);

            rewardBases[dataIdx].gameObject.SetActive(active);
            if (active == false)
                continue;

            rewardBases[dataIdx].UpdateReward(obtainingData[dataIdx]);
        }
    }
}
