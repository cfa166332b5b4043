/*
 * Base row for one achievement in the quest list. Subclasses supply the id, category icon, cleared
 * and claimable state and the click action, and override the OnUpdate and SetListenner overloads
 * for their data type; the base versions do nothing. The protected helpers turn that state into
 * the reward button, title, description, reward display and progress bar.
 */
using UnityEngine;
using UnityEngine.UI;

using GameLib;
using static GameLib.NetData;
using static GameLib.UIHelper;

public abstract class ItemAchieve : ScrollItem
{
	public GameObject	objClear;
	public Image		sprCate;
	public Sprite[]		sprReferBtn;
  public Button btnReward;
  public Text txtTitle;
  public Text txtDesc;
  public Text txtProgress;
  public Slider progress;
	
  [SerializeField]	protected RewardBase rewardBase;
  
  // caching
  private Image _btnCachcing;
  /// <summary>
  /// Filled on the first UpdateRewardBtn call to avoid repeated component lookups.
  /// </summary>
  private Text _btnLocaleText;
  
	protected abstract void RewardBtnAction();
  
	protected abstract void UpdateCateICO(string pCate);
  
	protected abstract bool IsRewardAble();
  
	protected abstract bool IsCleared();
  
  protected abstract string GetID();

  public virtual void OnUpdate(AchievePeriod pData, bool bForceUpdate = false) {}

	public virtual void OnUpdate(AchievePermanent pData, bool bForceUpdate = false) {}

	
	public virtual void SetListenner(ItemAchievePeriod.OnCallbackPeriodReward pCallback) {}
	
	public virtual void SetListenner(ItemAchievePermanent.OnCallbackPermanentReward pCallback) {}
	
	protected void UpdateRewardBtn()
	{
    bool complete = IsCleared();
    // The button shows the active sprite (index 0) only when claimable and not yet cleared;
    // otherwise it shows index 1.
    bool active = IsRewardAble() && !complete;
    
    // caching
    if (_btnCachcing == null) {
      _btnCachcing = btnReward.GetComponent<Image>();
    }
    if (_btnLocaleText == null) {
      _btnLocaleText = btnReward.GetComponentInChildren<Text>();
    }
    
    _btnCachcing.sprite = active ? sprReferBtn[0] : sprReferBtn[1];
    _btnLocaleText.text = NetTable.GetUITxt(complete ? "reward_complete" : "quest_reward_button");
    
    objClear.SetActive(complete);
	}
	
	protected void UpdateTxt(string pQid, long pToNum, int pPhase)
	{
		MissionTxtParam _param = NetTable.GetMissionTxtParam(pQid);
		//---제목
		txtTitle.text  = _param.title;
		
		//---설명
		if(pQid == "gr02")
		{
			string _itemName = NetTable.GetObjTxtTitle(pToNum.ToString());
			txtDesc.text 	 = string.Format(_param.des, _itemName, pPhase);
		}
		else
		{
			txtDesc.text = string.Format(_param.des, pToNum, pPhase);
		}	
	}
  
	protected void UpdateReward(string pQ_Id, int pNo = 1)
	{
    QuestParam __param = NetTable.GetQuestParam(pQ_Id, pNo);
		// If no quest parameters are found for the id and step, the reward display keeps its
		// previous content.
		if(__param != null) rewardBase.UpdateReward(__param);
	}
  
	protected void UpdateProgress(string pQid, long pNowNum, long pToNum)
	{
		//--- 퀘스트 진행도
		if(pQid == "gr02")
		{
      // For "gr02" progress becomes 1/1 when claimable and 0/1 otherwise, whatever counts were
      // passed in.
      pNowNum = IsRewardAble() ? 1 : 0; 
      pToNum  = 1;
		}
		
		// Example: 3 of 10 gives a slider value of 0.3 and the text "3/10", with thousands
		// separators for large counts.
		progress.value   = (float)pNowNum / (float)pToNum;
		txtProgress.text = string.Format("{0:N0}/{1:N0}",pNowNum, pToNum);
	}
  
	public void OnCleared()
	{
  	objClear.SetActive(true);
    // Removing the click listeners means the button no longer responds once the row is marked
    // cleared.
    btnReward.onClick.RemoveAllListeners();
	}
}
