/*
 * Shows the result of an auto-clear run in a scrolling grid. InitData passes the grid the
 * per-story results with an added total row and the bonus totals from plusReward, then starts the
 * grid animation. While the animation runs, a tap on either button skips it; once it is done, a
 * tap closes the popup. Back navigation is turned off while the popup is open.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using GameLib;

public class PopAutoClearResult : UIBasePopup
{
    public delegate void OnCloseCallBack();
    private OnCloseCallBack onCloseCallBack = null;

    public Button btnConfirm;
    public Button btnClose;

    public ExtendScrollAutoClear grid;

    public PopAutoClearResult() : base()
    {

    }

    public override void OnEnter()
    {
        SetInteraction();

        // OnLeave turns back navigation on again after it runs the close callback and
        // base.OnLeave.
        UISceneController.Instance.IsAllowMoveBack = false;
    }

    public override void OnLeave()
    {
        if (onCloseCallBack != null)
            onCloseCallBack();
        base.OnLeave();

        UISceneController.Instance.IsAllowMoveBack = true;
    }

    void SetInteraction()
    {
        btnConfirm.onClick.RemoveAllListeners();
        // The confirm and close buttons act the same: the first tap during the animation skips to
        // its end, and the next tap closes.
        btnConfirm.onClick.AddListener(() =>
        {
            // 탭으로 Skip
            if (false == grid.IsCompleteAnimation())
            {
                grid.SkipAnimation();
                return;
            }

            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        });

        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(() =>
        {
            // 탭으로 Skip
            if ( false == grid.IsCompleteAnimation() )
            {
                grid.SkipAnimation();
                return;
            }

            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        });
    }

    public void InitData(int clearCount, NetData.ImmediateGameResult resultList, PopAutoClearResult.OnCloseCallBack callback)
    {
        // The grid gets the story list with the total row appended, plus the separate plusReward
        // totals; Init runs before StartAnimation.
        grid.SetCondition(
            GetTotalResultList(resultList),
            resultList.plusReward.TotalDen,
            resultList.plusReward.TotalExp,
            resultList.plusReward.TotalSP
         );
        grid.Init();

        onCloseCallBack = callback;

        grid.StartAnimation();
    }

    List<NetData.ImmediateGameResult.StoryHistory> GetTotalResultList(NetData.ImmediateGameResult pResult)
    {
        // Exp, den and sp are summed over all stories, and den includes fever_den; for example,
        // den 10 with fever 5 plus den 20 with fever 0 gives 35.
        int iTotExp = 0;
        int iTotDen = 0;
        int iTotSP = 0;
        for (int i = 0; i < pResult.story_histories.Count; ++i)
        {
            iTotExp += pResult.story_histories[i].base_reward.exp;
            iTotDen += pResult.story_histories[i].base_reward.den + pResult.story_histories[i].base_reward.fever_den;
            iTotSP += pResult.story_histories[i].base_reward.sp;
        }

        //토탈 리스트
        NetData.ImmediateGameResult.StoryHistory hisTotal = new NetData.ImmediateGameResult.StoryHistory();
        hisTotal.ex_reward = new List<NetData.ObtainObj>();
        hisTotal.base_reward = new NetData.GameResult.BaseReward();
        hisTotal.after = new NetData.GameResult.LevelResult();
        hisTotal.before = new NetData.GameResult.LevelResult();
        // The total row takes before from the first story and after from the last, so at least one
        // story history is required.
        hisTotal.before = pResult.story_histories[0].before;
        hisTotal.after = pResult.story_histories[pResult.story_histories.Count - 1].after;
        hisTotal.base_reward.exp = iTotExp;
        hisTotal.base_reward.den = iTotDen;
        hisTotal.base_reward.sp = iTotSP;

        // The row is added to pResult's own list, which is then returned, so the caller's result
        // also ends with the total row.
        pResult.story_histories.Add(hisTotal);

        return pResult.story_histories;
    }
}
