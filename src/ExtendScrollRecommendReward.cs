/*
 * Drives a scrolling list of recommendation rewards. SetCondition supplies the rows and status
 * records and sizes the grid, and each visible row is filled by matching its rcm_no to a status's
 * rcmd_no. A row's claim callback sends the reward request behind a loading indicator. A
 * successful reply refreshes the profile, shows the obtained items and asks the parent category to
 * rebuild its grid, while RemoveList drops rows and reinitialises the scroll.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GameLib;
using static GameLib.NetData;
public class ExtendScrollRecommendReward : ScrollLimitedController
{
  public ElementRecommendReward parentCategory;
  private ElementRecommendReward.RecommendCategory nowCategory;
  private List<RecommendRewardItemParam> nowShowList;
  private List<RecommendStatus> recQuestStatus;
  [MethodImpl(MethodImplOptions.NoInlining)]
  public void SetCondition(ElementRecommendReward.RecommendCategory pFindCategory, List<RecommendRewardItemParam> rewardList, List<RecommendStatus> pRecQuestStatus)
  {
    this.nowCategory = pFindCategory;
    this.nowShowList = rewardList;
    this.recQuestStatus = pRecQuestStatus;
    // The grid shows one cell per reward entry, so this count must be recalculated whenever the
    // list changes.
    this.gridMaxAmount = this.nowShowList.Count;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void RemoveList(int pIndex)
  {
    var pIndexCopy = pIndex;
    // Every entry whose rcm_no equals pIndex is removed; if none matched, the method returns and
    // the grid is not rebuilt.
    if (this.nowShowList.RemoveAll(x => x.rcm_no == pIndexCopy) <= 0)
      return;
    this.SetCondition(this.nowCategory, this.nowShowList, this.recQuestStatus);
    this.Init(true);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  protected override void OnUpdateItemControll(int itemIdx, UnityEngine.GameObject obj)
  {
    ItemFriendRecommendReward rewardItem = obj.GetComponent<ItemFriendRecommendReward>();
    RecommendStatus recommendStatus = null;
    // The loop does not stop at the first match, so if several statuses share an rcmd_no the last
    // one wins; with no match the row receives null.
    for (int index = 0; index < this.recQuestStatus.Count; ++index)
    {
      RecommendStatus recQuestStatus = this.recQuestStatus[index];
      if (recQuestStatus.rcmd_no == this.nowShowList[itemIdx].rcm_no)
        recommendStatus = recQuestStatus;
    }
    rewardItem.OnUpdate(this.nowShowList[itemIdx], recommendStatus);
    // The claim listener is set on every refresh, so the cell always routes its request back to
    // this controller.
    rewardItem.SetListenner(new ItemFriendRecommendReward.OnCallbackRequestReward(this.OnRequestRecommendReward));
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void OnRequestRecommendReward(int pItemIdx, List<SelectSbox> pSboxList)
  {
    UISceneController.Instance.TCPLoader(true);
    NetManager.RequestGetRecommendReward(pItemIdx, pSboxList, (err, recList) =>
    {
      // The loader is hidden before the result is handled, on success and on error alike.
      UISceneController.Instance.TCPLoader(false);
      this.OnResult(err, recList, () => {});
    });
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void OnResult(NetManager.ErrorCode pResult, List<ObtainObj> pReward, Action pClosePopCallback)
  {
    if (pResult == NetManager.ErrorCode.OK)
    {
      CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
      PopGetItem popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopGetItem>();
      popup.SetItem(pReward);
      popup.SetCompleteListener(() => pClosePopCallback());
      this.parentCategory.UpdateRewardGrid();
    }
    else
      UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new UnityEngine.Vector2(700f, 500f), NetTable.GetSystemTxt(pResult.ToString())));
  }
}
