using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Row of the bonus-quest list: shows progress, reward and a move or claim button, and locks quests
/// other than the current one.
/// </summary>
public class ItemBonusQuestSlot : ScrollItem
{
    //리워드를 받는 버튼이 클릭되었을 때 호출되는 콜백
    private PopBonusQuest.OnRewardActionCallback onRewardActionCallback;

    public Image imgAction;             //누를 수 있는 버튼의 스프라이트를 셋팅할 이미지객체
    public Text txtTip;                 //설명 텍스트 객체
    public Text txtAction;              //이동 및 보상받기 버튼의 텍스트 객체
    public Text txtCount;               //미션에 대한 몇개 진행했는지 객체
    public Button btnAction;            //누를 수 있는 버튼 객체
    public Slider sliderCount;          //미션에 대한 몇개 진행했는지를 나타내는 슬라이드바
    public GameObject objLock;          //미션클리어를 수행할 수 없는 상태인지 나타내는 객체
    public GameObject objComplete;      //미션클리어를 받아간것에 대한 객체
    public GameObject objArrow;         //이동할 수 있는 미션인 경우 화살표가 떠다는 객체

    [SerializeField]
    private RewardBase rewardBase;      //보상이미지

    private GuideMissionParam quest;

    //보상 버튼 콜백을 설정하는 메소드
    public void SetConfirmListener(PopBonusQuest.OnRewardActionCallback pCallback)
    {
        onRewardActionCallback = pCallback;
    }

    //업데이트 메소드
    public void OnUpdate(NewbieQuestInfo pQuest, bool pIsShowArrow, bool pIsNowQuest)
    {
        // When the quest id has no table entry the row is blanked and locked, and no click
        // listener is attached.
        quest = NetTable.GetGuideMissionParam(pQuest.quest_id);
        if (quest == null)
        {
            SetEmptyReward();
        }
        else
        {
            GameLib.MissionTxtParam missionTxtParam = GameLib.NetTable.GetMissionTxtParam(quest.mission_id);
            //퀘스트 설명 텍스트 셋팅
            txtTip.text = missionTxtParam == null ? string.Empty : string.Format(missionTxtParam.des, pQuest.to_num);

            //퀘스트의 보상이미지 및 완료, 퀘스트 이동 유무를 체크하여 셋팅해줍니다.
            UpdateQuest(pQuest, pIsNowQuest);

            //보상받기 버튼이벤트를 클릭했을 경우 호출되는 메소드 입니다.
            btnAction.onClick.RemoveAllListeners();
            btnAction.onClick.AddListener(()=> 
            {
                if(onRewardActionCallback!=null)
                {
                    // The first argument is true when success is "y", which is the claim case;
                    // otherwise the callback moves to the quest. The log is sent only for claims.
                    onRewardActionCallback(pQuest.success.Equals("y"), quest);

                    //보너스 퀘스트 클릭로그
                    if (pQuest.success.Equals("y"))
                    {
                        BonusQuestLog(pQuest.quest_type, pQuest.quest_id);
                    }
                }
            });
        }

        //화살표 유무 결정
        objArrow.SetActive(pIsShowArrow);
    }

    //퀘스트의 보상이미지 및 완료, 퀘스트 이동 유무를 체크하여 셋팅해줍니다.
    private void UpdateQuest(NewbieQuestInfo pQuest, bool pIsNowQuest)
    {
        bool isRecieve = pQuest.success.Equals("y"), isComplete = pQuest.complete.Equals("y");
        bool isLock;
        // A completed quest is never locked; an unfinished one is locked unless it is the current
        // quest.
        if(isComplete)
        {
            isLock = false;
        }
        else
        {
            isLock = !pIsNowQuest;
        }

        // Completed gives the complete label in gray, success "y" the receive label in blue, and
        // otherwise the move label in purple.
        txtAction.text = isComplete == true ? NetTable.GetUITxt("guidemission_pop_reward_complete"): (isRecieve == false ? NetTable.GetUITxt("guidemission_pop_reward_move") : NetTable.GetUITxt("guidemission_pop_reward_receive"));
        imgAction.sprite = isComplete == true ? SprRefer.Instance.GetButtonBg(SprRefer.BUTTON_BG.GRAY) : (isRecieve == false ? SprRefer.Instance.GetButtonBg(SprRefer.BUTTON_BG.PUPPLE) : SprRefer.Instance.GetButtonBg(SprRefer.BUTTON_BG.BLUE));
        objLock.SetActive(isLock);
        objComplete.SetActive(isComplete);
        // A completed row keeps its button visible but not clickable. A locked row hides the
        // button and the slider instead.
        btnAction.interactable = (false == isComplete);
        btnAction.gameObject.SetActive(!isLock);

        //진행상태
        txtCount.text = string.Format(NetTable.GetUITxt("common_exp1"), pQuest.num, pQuest.to_num);
        // For example, num 3 and to_num 5 give 0.6.
        sliderCount.value = (float)pQuest.num / (float)pQuest.to_num;
        sliderCount.gameObject.SetActive(!isLock);

        //보상 이미지 셋팅
        rewardBase.UpdateReward(quest);
    }

    private void GetCostumeView(ref Sprite pSpr, ref string pObjectKey)
    {
        GameLib.UIHelper.PartsCostume costumeType;
        string costumeID = UIHelper.GetCostumeID(quest.reward_id, out costumeType);
        GameLib.BaseCostumeParam cParam = GameLib.BaseCostumeParam.GetCostumeParam(costumeType, costumeID);

        pObjectKey = cParam.itemName;
        pSpr = GameLib.ResourceManager.LoadSpriteICO(cParam.iconPath);
    }

    private void SetEmptyReward()
    {
        txtTip.text = string.Empty;
        objLock.SetActive(true);
        objComplete.SetActive(false);
        btnAction.gameObject.SetActive(false);
    }

    //보너스 퀘스트 클릭로그 
    public void BonusQuestLog(int userType, string missionId)
    {
        if (userType == 0)
        {
            FirebaseLogEvnet.Instance.FirebaseLogEvent("USER_QUEST", "MISSION_TYPE", missionId.ToString());
        }
        else
        {
            FirebaseLogEvnet.Instance.FirebaseLogEvent("USER_QUEST", "MISSION_TYPE", missionId.ToString());
        }
    }
}
