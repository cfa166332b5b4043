/*
 * Groups a list of quest entries into category tabs by mission_id and shows the selected
 * category's entries in a scroll grid with a live countdown. InitData stores the list and runs
 * Initialize, which builds the parallel categoryList and remainTimeList, starts the countdown
 * coroutine, sets up the buttons and forces tab 0. Picking a tab swaps the top background and
 * button sprites and refills the grid. Claiming a reward sends a request, marks the matching entry
 * complete and rebuilds the grid and alerts. nowTab indexes both parallel lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;

public class MainUIBmQuest : UIBaseState
{
    #region Delegates
    public delegate void OnRecvRewardCallBack(string pID, int pNum, List<SelectSbox> pSboxList);
    #endregion

    #region Constants
    /// <summary>
    /// Both keys are filled with a mission_id to build icon names, one for the tab buttons and one
    /// for the top background.
    /// </summary>
    private readonly string btnPrefixKey = "preferential_inquiry_paymentq{0}";
    private readonly string topPrefixKey = "bg_preferential_inquiry_payment{0}";
    #endregion

    #region Static
    #endregion

    #region Public Variables
    public Sprite sprOn;
    public Sprite sprOff;
    public Button[] btnCategories;
    public Image[] imgBtns;
    public GameObject[] objAlerts;
    public Image imgTopBg;
    public Text txtRemainTime;
    public UIBaseState preveState;
    public ExtendScrollBm grid;
    #endregion

    #region Protected Variables
    #endregion

    #region Private Variables
    private List<string> categoryList = new List<string>();
    private List<DateTime> remainTimeList = new List<DateTime>();
    /// <summary>
    /// Holds the reference passed to InitData, and OnGetReward changes entries in it in place.
    /// </summary>
    private List<SpecialInQuery> bmQuestList;
    /// <summary>
    /// Starts at 0 and always indexes categoryList and remainTimeList together.
    /// </summary>
    private int nowTab;
    #endregion

    #region Unity Functions
    protected override void OnDisable()
    {
        // The coroutine is stopped by name, matching the string-based StartCoroutine in
        // Initialize.
        StopCoroutine("UpdateRemainTime");
    }
    #endregion

    #region Public Functions
    public override void OnEnter()
    {
        gameObject.SetActive(true);
        preve = preveState;
    }

    public override void OnLeave()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Must run before any tab, grid or alert update, because those read bmQuestList and
    /// categoryList.
    /// </summary>
    public void InitData(List<SpecialInQuery> pList)
    {
        bmQuestList = pList;
        Initialize();
    }
    #endregion

    #region Protected Functions
    #endregion

    #region Private Functions
    private void Initialize()
    {
        // Categories keep first-seen order, and each deadline comes from the first entry of its
        // category. For ids A, B, A this gives [A, B], and the third entry's remain_sec is
        // ignored.
        categoryList.Clear();
        remainTimeList.Clear();
        for(int i = 0; i < bmQuestList.Count; i++)
        {
            if(!categoryList.Contains(bmQuestList[i].mission_id))
            {
                categoryList.Add(bmQuestList[i].mission_id);
                // Each deadline is stored as an absolute server time, so the countdown only
                // subtracts the current ServerTime.
                remainTimeList.Add(NetManager.ServerTime.AddSeconds(bmQuestList[i].remain_sec));
            }
        }
        StartCoroutine("UpdateRemainTime");
        UpdateBtns();
        // enForce is needed because nowTab may already be 0, and without it the grid would not
        // refresh.
        UpdateTab(0, true);
    }
    private void UpdateBtns()
    {
        for(int i = 0; i < btnCategories.Length; i++)
        {
            // 버튼 활성화 업데이트
            int _cnt = i;
            // Buttons beyond the category count are hidden. With 5 buttons and 3 categories,
            // buttons 3 and 4 are hidden.
            bool _enableState = _cnt < categoryList.Count;
            btnCategories[i].gameObject.SetActive(_enableState);

            if(_enableState == false)
            {
                continue;
            }

            // 버튼 클릭 연결
            btnCategories[_cnt].onClick.RemoveAllListeners();
            btnCategories[_cnt].onClick.AddListener(() => UpdateTab(_cnt));
            MissionTxtParam _txtParam = NetTable.GetMissionTxtParam(categoryList[i]);
            RecursiveFinder.FindChildComponent<Text>(btnCategories[_cnt].transform).text = (_txtParam == null) ? string.Empty : _txtParam.title;
        }

        // 버튼 이미지 생성
        for(int i = 0; i < imgBtns.Length; i++)
        {
            bool _hasInfo = (i < categoryList.Count);
            if(_hasInfo)
            {
                string _iconName = UIHelper.GetIconPath(UIHelper.ICO.bmQuest, string.Format(btnPrefixKey, categoryList[i]));
                imgBtns[i].sprite = ResourceManager.LoadSpriteICO(_iconName);
            }
        }
    }
    private void UpdateAlert()
    {
        for(int i = 0; i < objAlerts.Length; i++)
        {
            objAlerts[i].SetActive(false);
        }

        // An alert shows only for a category that has an entry with complete "n" and success "y".
        for(int i = 0; i < bmQuestList.Count; i++)
        {
            if(!bmQuestList[i].complete.Equals("n"))
            {
                continue;
            }

            if(bmQuestList[i].success.Equals("y"))
            {
                string _missionID = bmQuestList[i].mission_id;
                int _idx = categoryList.IndexOf(_missionID);
                if(_idx != -1)
                {
                    objAlerts[_idx].SetActive(true);
                }
            }
        }
    }
    private void UpdateTab(int idx, bool enForce = false)
    {
        // Reselecting the current tab does nothing unless forced, and an index with no category is
        // ignored.
        if(nowTab == idx && !enForce)
        {
            return;
        }

        if(idx >= categoryList.Count)
        {
            return;
        }

        nowTab = idx;
        UpdateTopBg();
        UpdateBtnBg();
        UpdateGrid();
    }
    private void UpdateTopBg()
    {
        string _iconName = UIHelper.GetIconPath(UIHelper.ICO.bmQuest, string.Format(topPrefixKey, categoryList[nowTab]));
        imgTopBg.sprite = ResourceManager.LoadSpriteICO(_iconName);
    }
    private void UpdateBtnBg()
    {
        for(int i = 0; i < btnCategories.Length; i++)
        {
            // Hidden buttons are skipped, and only the button at nowTab gets sprOn.
            if(!btnCategories[i].gameObject.activeInHierarchy)
            {
                continue;
            }
            btnCategories[i].GetComponent<Image>().sprite = (nowTab != i) ? sprOff : sprOn;
        }
    }
    private void UpdateGrid()
    {
        string _missionID = categoryList[nowTab];
        List<SpecialInQuery> _list = new List<SpecialInQuery>();
        for(int _cnt = 0; _cnt < bmQuestList.Count; _cnt++)
        {
            if(bmQuestList[_cnt].mission_id.Equals(_missionID))
            {
                _list.Add(bmQuestList[_cnt]);
            }
        }
        // Init runs after SetCondition so it uses the filtered entries and the reward callback.
        // UpdateAlert then rechecks every category, not just this one.
        grid.SetCondition(_list, OnGetReward);
        grid.Init();
        UpdateAlert();
    }

    private void OnGetReward(string pID, int pNum, List<SelectSbox> pSboxList)
    {
        // The loader stays up for the request and is hidden first in the callback, on both success
        // and error.
        UISceneController.Instance.TCPLoader(true);
        NetManager.SpecialAchieveReward(pID, pNum, pSboxList, (errCode, recvList) =>
        {
            UISceneController.Instance.TCPLoader(false);

            if(errCode == NetManager.ErrorCode.NoError)
            {
                PopGetItem _getItem = PopupManager.Instance.OpenPopup<PopGetItem>();
                _getItem.SetItem(recvList);
                SpecialInQuery nowData = null;

                // The first entry that matches both the id and the number is marked complete
                // locally. UpdateGrid then redraws it and recomputes the alerts.
                for(int i = 0; i < bmQuestList.Count; i++)
                {
                    if(bmQuestList[i].mission_id.Equals(pID) &&
                       bmQuestList[i].mission_no == pNum)
                    {
                        nowData = bmQuestList[i];
                        break;
                    }
                }

                if(nowData != null)
                {
                    nowData.complete = "y";
                    UpdateGrid();
                }

                // The profile refresh event is sent only after a successful claim.
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
            }
            else
            {
                // The error message is looked up with the error code's name as the key.
                UISceneController.Instance.AlertBox(
                    new AlertBox.AlertParam(
                        AlertBox.AlertType.CONFIRM,
                        new Vector2(700f, 400f),
                        NetTable.GetSystemTxt(errCode.ToString())));
            }
        });
    }

    private IEnumerator UpdateRemainTime()
    {
        string dStr = NetTable.GetUITxt("mailbox_period_day");
        string tStr = NetTable.GetUITxt("mailbox_period_time");

        // The text refreshes every frame until the object becomes inactive. With 1 day, 2 hours
        // and 30 minutes left, the day text is formatted with 1 and the time text with 2 and 30.
        while(gameObject.activeInHierarchy)
        {
            // This guard covers an empty category list, where nowTab 0 has no deadline to read.
            if(nowTab >= remainTimeList.Count)
            {
                yield return WaitSecond.EndOfFrame;
                continue;
            }
            DateTime curTime = remainTimeList[nowTab];
            TimeSpan restTime = curTime - NetManager.ServerTime;

            txtRemainTime.text = string.Format("{0} {1}", string.Format(dStr, restTime.Days),
                                                          string.Format(tStr, restTime.Hours, restTime.Minutes));
            yield return WaitSecond.EndOfFrame;
        }
    }
    #endregion
}
