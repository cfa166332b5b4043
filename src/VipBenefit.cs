/*
 * Shows one VIP level's benefit page and keeps the 1-based level in nowVipLv in step with
 * gridVipInfo's 0-based page, whether the change comes from the prev and next buttons or from a
 * swipe.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using GameLib;

public class VipBenefit : UIBehaviour
{
  [SerializeField] public Button btnPrev = null;
  [SerializeField] public Button btnNext = null;
  [SerializeField] public Text txtVipBenefit = null;
  [SerializeField] public ExtendScrollVipInfo gridVipInfo = null;

  private int nowVipLv = 1;

  public void InitData(int pLev)
  {
    // Set first, because InitGrid opens the grid at this level's page.
    nowVipLv = pLev;

    SetBtns();
    InitGrid();
    UpdateText();
  }

  private void SetBtns()
  {
    // Clearing the listeners keeps repeated InitData calls from stacking handlers.
    btnPrev.onClick.RemoveAllListeners();
    btnPrev.onClick.AddListener(() => OnPrev());

    btnNext.onClick.RemoveAllListeners();
    btnNext.onClick.AddListener(() => OnNext());
  }

  private void InitGrid()
  {
    gridVipInfo.SetCondition();
    gridVipInfo.Init(ScrollRectFlip.Flip.Horizontal, nowVipLv - 1);
    gridVipInfo.SetFlipBeginCallBack(OnFlipBegin);
  }

  private void OnPrev()
  {
    // Level 1 is the lowest page; the next button likewise stops at MaxVipLv.
    if (nowVipLv - 1 == 0)
      return;

    --nowVipLv;
    UpdateText();

    MovePage();
  }

  private void OnNext()
  {
    if (nowVipLv == VipHelper.MaxVipLv())
      return;

    ++nowVipLv;
    UpdateText();

    MovePage();
  }

  private void MovePage()
  {
    gridVipInfo.MoveGridItems(nowVipLv - 1, false);
  }

  private void UpdateText()
  {
    txtVipBenefit.text = string.Format(NetTable.GetUITxt("vip_benefit"), VipHelper.GetVipName(nowVipLv), VipHelper.GetVipNameIdx(nowVipLv));
  }

  private void OnFlipBegin(int targetIdx)
  {
    // Page indices are 0-based, so page 2 is level 3; an unchanged level skips the text refresh.
    if (nowVipLv == targetIdx + 1)
      return;

    nowVipLv = targetIdx + 1;

    UpdateText();
  }
}
