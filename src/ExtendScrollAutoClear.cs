/*
 * Reveals a list of story results one row at a time in a scrolling grid. It scrolls the content so
 * the newest row stays visible, and between rows it shows level-up and new-episode popups. Call
 * SetCondition first to reset the state and size the grid, then StartAnimation to run the reveal;
 * SkipAnimation cuts it short and shows every row at once. showIdx and isComplete are shared with
 * OnUpdateItemControll, which decides which rows are drawn. viewEftLv and viewEftEpi record the
 * levels and episodes whose popup has closed, so each popup plays only once.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using static GameLib.NetData;
using GameLib;

public class ExtendScrollAutoClear : ScrollLimitedController
{
    /// <summary>
    /// Popup for the level-up and episode-open effects. It is moved to another parent while it
    /// shows and moved back when it closes.
    /// </summary>
    public Story_Result_Popup sfxResult;

    /// <summary>
    /// Rows to reveal. After SetCondition this is never null.
    /// </summary>
    List<ImmediateGameResult.StoryHistory> resultList;
    /// <summary>
    /// Number of rows revealed so far. Rows with a lower index are drawn.
    /// </summary>
    int showIdx;
    /// <summary>
    /// Once true, every row is drawn in its finished state.
    /// </summary>
    bool isComplete;
    List<int> viewEftLv = new List<int>();
    List<int> viewEftEpi = new List<int>();

    /// <summary>
    /// These bonus values are passed only to the last row's item.
    /// </summary>
    int bonusDn;
    int bonusExp;
    int bonusSp;

    Coroutine autoClearRoutine;
    Coroutine sfxRoutine;

    protected override void OnDisable()
    {
        LeanTween.cancel(gameObject);

        StopCoroutine(AutoClearSfx());

        StopCoroutine("ShowSfx");
        sfxResult.gameObject.SetActive(false);
    }

    /// <summary>
    /// A null list becomes an empty one, so the grid size is 0 and nothing is revealed.
    /// </summary>
    public void SetCondition(List<ImmediateGameResult.StoryHistory> pList , int pBonusDn, int pBonusExp, int pBonusSp)
    {
        viewEftEpi.Clear();
        viewEftLv.Clear();

        isComplete = false;

        bonusDn = pBonusDn;
        bonusExp = pBonusExp;
        bonusSp = pBonusSp;

        sfxResult.gameObject.SetActive(false);

        showIdx = 0;
        
        resultList = pList != null ? pList : new List<ImmediateGameResult.StoryHistory>();
        this.gridMaxAmount = resultList.Count;
    }

    public bool IsCompleteAnimation()
    {
        return isComplete;
    }

	public void StartAnimation()
	{
        autoClearRoutine = StartCoroutine(AutoClearSfx());
	}

    /// <summary>
    /// Stops the reveal and any popup, then plays the popups of all unrevealed rows in one ShowSfx
    /// call. A flag is true if any remaining row changed; the level and episode come from the last
    /// row. For example, if rows 3 to 5 remain, only row 4 goes from level 7 to 8, and row 5 ends
    /// at level 8, one level-up popup for 8 is shown.
    /// </summary>
    public void SkipAnimation()
    {
        if (autoClearRoutine != null) StopCoroutine(autoClearRoutine);
        if (sfxRoutine != null) StopCoroutine(sfxRoutine);
        sfxResult.gameObject.SetActive(false);

        StopCoroutine("ShowSfx");

        // This must be set before UpdateItems so that every row is drawn as completed.
        isComplete = true;


        bool bLvUp = false;
        int pLv = 0;
        bool bEpiOpen = false;
        int pEpi = 0;

        for (int i = showIdx; i < resultList.Count; i++)
        {
            if (!bLvUp)
                bLvUp = resultList[i].before.lvl < resultList[i].after.lvl;

            pLv = resultList[i].after.lvl;

            if (!bEpiOpen)
                bEpiOpen = resultList[i].before.episode < resultList[i].after.episode;

            pEpi = resultList[i].after.episode;
        }
        
        sfxRoutine = StartCoroutine(ShowSfx(bLvUp, pLv, bEpiOpen, pEpi));
        showIdx = resultList.Count;

        UpdateItems();
        UISceneController.Instance.IsAllowMoveBack = true;
    }

    /// <summary>
    /// Each step waits 0.15 s, reveals one more row, tweens the content, waits another 0.15 s, and
    /// then plays that row's popups before moving on. The check after the first wait ends the loop
    /// once SkipAnimation has set isComplete.
    /// </summary>
    IEnumerator AutoClearSfx()
    {
        isComplete = false;

        var rect = gameObject.GetComponent<RectTransform>();
        var pos = rect.anchoredPosition;

        // viewHeight is the visible height of the parent viewport. Content only scrolls once the revealed
        // rows are taller than it.
        float viewHeight = transform.parent.GetComponent<RectTransform>().sizeDelta.y;
        float posY = 0;

        UpdateScrollValue(1f);

        for (int i = 0; i < resultList.Count; i++)
        {
            yield return WaitSecond.Get(0.15f);

            if (isComplete)
                yield break;

            showIdx++;


            UpdateItems();

            // Total height of the revealed rows.
            posY = gridItemScale.y * showIdx;
            if (posY > viewHeight)
            {
                // For rows 40 high, 6 shown and viewHeight of 200, posY is 240 and the content moves to y =
                // 37. This keeps the newest row just inside the bottom edge.
                pos.y = posY - viewHeight - 3;
                LeanTween.move(rect, pos, 0.15f);
            }
            else
                LeanTween.move(rect, new Vector2(0, 0.01f), 0.15f);

            yield return WaitSecond.Get(0.15f);

            bool lastIdx = i+1 == resultList.Count;

            if (!lastIdx)
            {

                var bLvUp = resultList[i].before.lvl < resultList[i].after.lvl;
                var bEpiOpen = resultList[i].before.episode < resultList[i].after.episode;

                sfxRoutine = StartCoroutine(ShowSfx(bLvUp, resultList[i].after.lvl, bEpiOpen, resultList[i].after.episode));
                // Waits for ShowSfx to finish, so the next row is revealed only after each popup
                // has closed.
                yield return sfxRoutine;
            }
        }

        isComplete = true;
        UISceneController.Instance.IsAllowMoveBack = true;
    }

    /// <summary>
    /// Plays the level-up popup and then the episode popup. Each plays only if its flag is set and
    /// its value is not yet recorded. The value is recorded in the close callback, so a popup
    /// interrupted before it closes is not marked as seen.
    /// </summary>
    IEnumerator ShowSfx(bool bLvUp, int pLv, bool bEpiOpen, int pEpi)
    {
        if (bLvUp)
        {
            if (!viewEftLv.Contains(pLv))
            {
                bool bShowSfx = true;
                SetParentsSfx(bShowSfx);

                sfxResult.Show(Story_Result_Popup.STORYMODE_RESULT_POPUP_STATE.LEVEL_UP, pLv, () =>
                {
                    SetParentsSfx(false);
                    bShowSfx = false;
                    viewEftLv.Add(pLv);
                });

                while (bShowSfx == true) yield return WaitSecond.EndOfFrame;

                yield return WaitSecond.Get(0.5f);
            }
        }

        if (bEpiOpen)
        {
            if (!viewEftEpi.Contains(pEpi))
            {
                bool bShowSfx = true;
                SetParentsSfx(bShowSfx);

                sfxResult.Show(Story_Result_Popup.STORYMODE_RESULT_POPUP_STATE.NEW_EPISODE_OPEN, pEpi, () =>
                {
                    SetParentsSfx(false);
                    bShowSfx = false;
                    viewEftEpi.Add(pEpi);
                });

                while (bShowSfx == true) yield return WaitSecond.EndOfFrame;
            }
        }
    }

    /// <summary>
    /// For 5 rows with showIdx 3, rows 0 to 2 are shown and filled while rows 3 and 4 are hidden;
    /// once isComplete is set, all rows are shown.
    /// </summary>
    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        if (isComplete || itemIdx < showIdx)
        {
            obj.SetActive(true);

            // An item under an inactive parent stays inactive in the hierarchy and is not filled.
            if (obj.activeInHierarchy)
            {
                bool lastIdx = itemIdx + 1 == resultList.Count;

                // The last row gets index -1 and the bonus values.
                if (lastIdx)
                {
                    var item = obj.GetComponent<ItemAutoClear>();
                    item.OnUpdate(-1, resultList[itemIdx], isComplete, bonusDn, bonusExp, bonusSp);
                }
                else
                {
                    var item = obj.GetComponent<ItemAutoClear>();
                    item.OnUpdate(itemIdx, resultList[itemIdx], isComplete);
                }
            }
        }
        else
        {
            obj.SetActive(false);
        }
    }

    /// <summary>
    /// While a popup shows, it is moved to the scene root with a null parent; when it closes, it
    /// goes back under this scroll's grandparent. The scale is reset because reparenting keeps the
    /// world transform.
    /// </summary>
    void SetParentsSfx(bool pShow)
    {
        Transform parnets = pShow ? null : transform.parent.parent;
        sfxResult.transform.SetParent(parnets);
        sfxResult.transform.localScale = Vector3.one;
    }

}
