/*
 * Shows a popup that explains score-battle marks, places the player's avatar in it for previews,
 * and switches between a mark-info page and a couple-bonus page. On entry it fills the guide text,
 * wires the tab, dropdown, preview and close buttons, parents the avatar, and forces the mark-info
 * page on. Picking a difficulty in the dropdown goes through UpdateData, which swaps mark sprites
 * and reward texts and then returns to the mark-info page. On leave the avatar exits common mode
 * and is destroyed, and the camera callback gets false.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using GameLib;

public class PopScoreMarkInfo : UIBasePopup
{
    /// <summary>
    /// Tab values double as indices: button i selects (PageTab)i, and UpdatePageTab uses the value
    /// to index imgPageTab, txtPageTab and objPage.
    /// </summary>
    public enum PageTab
    {
        MARK_INFO,
        COUPLE_BONUS,
    }




    // ---------------------------------------------------------------------
    // Varibles
    // ---------------------------------------------------------------------
    private MainUIScoreBattle.OnAvatarAndCamControl onAvatarAndCamControl;
    public Text txtInfoMent;                // 설명 멘트

    public Button btnClose;                    // 닫기 버튼
    public GameObject avatarContainer;        // 아바타 들어갈 컨테이너
    public AvatarBackground avatarBg;           // 아바타 배경

    public DropdownControllable customDropdown;             // 난이도 선택 드롭다운
    public Sprite[] dropdownColor;
    public Sprite[] sprHardMarks, sprNormalMarks, sprEasyMarks;

    public Button[] btnShowMark;
    public Button[] btnPageTab;             // 마크정보, 커플마크 보너스
    public Image[] imgPageTab;
    public Image[] imgModeMarks;            // 토탈 마크 3종
    public Image[] imgMark1s, imgMark2s;    // 마크 1,2번
    public Text[] txtPageTab;
    public Text[] txtModeMarks;             // 토탈 마크 획득점수 3개
    public Text[] txtBonusCPs;              // 보너스 포인트 10개(최대10개 이므로..)

    /// <summary>
    /// Indexed with the same i as imgPageTab, so it must be at least as long as imgPageTab.
    /// </summary>
    public GameObject[] objPage;            // PageTab갯수와 동일

    

    private GameLib.AvatarController userAvatar;
    PageTab nowPageTab;
    UIHelper.ScoreBattleRankMode curRankMode;
    /// <summary>
    /// Show-mark button i previews with rankLimit[i], so only the first four buttons have a limit.
    /// </summary>
    readonly int[] rankLimit = new int[] { 1, 10, 50, 100 };


    // ---------------------------------------------------------------------
    // Basic Function
    // ---------------------------------------------------------------------
    public override void OnEnter()
    {
        // Guide keys run scorebattle_guide1 to scorebattle_guide4 and are joined with line breaks
        // below.
        string[] strArr = new string[4];
        for (int i = 0; i < strArr.Length; i++)
        {
            strArr[i] = NetTable.GetUITxt("scorebattle_guide" + (i + 1));
        }

        // nowPageTab starts as MARK_INFO, so the unforced UpdatePageTab inside UpdateData returns
        // early on the first entry, and the forced call after this is what actually draws the
        // page.
        SetInteraction();

        txtInfoMent.text = string.Format("{0}\n{1}\n{2}\n{3}", strArr);
        ShowAvatar();
        UpdatePageTab(PageTab.MARK_INFO, true);
    }


    /// <summary>
    /// Invokes the callback with true at once, and OnLeave later invokes it with false.
    /// </summary>
    public void InitCallback(MainUIScoreBattle.OnAvatarAndCamControl pCallback)
    {
        onAvatarAndCamControl = pCallback;
        if (onAvatarAndCamControl != null)
        {
            onAvatarAndCamControl.Invoke(true);
        }
    }


    void SetInteraction()
    {
        for (int i = 0; i < btnPageTab.Length; i++)
        {
           int idx = i;
            btnPageTab[idx].onClick.RemoveAllListeners();
            // Copying i into idx gives each lambda its own index instead of the loop's final
            // value.
            btnPageTab[idx].onClick.AddListener(() => UpdatePageTab((PageTab)idx));
        }

        List<DropdownControllable.OptionData> options = new List<DropdownControllable.OptionData>();
        customDropdown.ClearOptions();
        // Adds modes 0 to 2 in enum order, labelled with the enum name, so dropdownColor needs at
        // least three sprites and a dropdown index maps straight back to a mode.
        for (int i = 0; i <= 2; i++)
        {
            options.Add(new DropdownControllable.OptionData(new List<string>() { ((UIHelper.ScoreBattleRankMode)i).ToString() }, dropdownColor[i]));
        }
        customDropdown.AddOptions(options);


        // The listener is only added after value is set, so this initial assignment cannot reach
        // ScrollbarCallback.
        customDropdown.onValueChanged.RemoveAllListeners();
        UpdateData(DynamicEnvironment.ToScoreBTMode);
        customDropdown.value = ((int)curRankMode);
        customDropdown.onValueChanged.AddListener(ScrollbarCallback);



        for (int i = 0; i < btnShowMark.Length; i++)
        {
            int idx = i;
            btnShowMark[idx].onClick.RemoveAllListeners();
            // curRankMode is read at click time, so the preview follows the latest dropdown
            // choice.
            btnShowMark[idx].onClick.AddListener(() => userAvatar.SetPreviewScoreMark(UIHelper.GetScoreRankModeToString(curRankMode), rankLimit[idx]));
        }

        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(() => { SingletonWithMono<PopupManager>.Instance.ClosePopup(); });
    }


    void UpdateData(UIHelper.ScoreBattleRankMode pMode)
    {
        curRankMode = pMode;
        var targetSpr = GetMode_TargetSprite(curRankMode);

        for (int i = 0; i < imgModeMarks.Length; i++)
        {
            // A mode with no sprite array, or a short array, leaves the image empty instead of
            // throwing.
            imgModeMarks[i].sprite = (targetSpr == null || i >= targetSpr.Length) ? null : targetSpr[i];
            if (i < txtModeMarks.Length)
            {
                // Rank types are offset by one, so image 0 shows the reward for type 1.
                txtModeMarks[i].text = UIHelper.GetScoreMarkRewardToString(curRankMode, (UIHelper.ScoreBattleRankType)(i + 1));
            }
        }
        // When the couple-bonus page is open, a mode change switches back to mark info.
        UpdatePageTab(PageTab.MARK_INFO, false);
    }

    /// <summary>
    /// Any mode other than these three yields null, which callers treat as no sprite.
    /// </summary>
    Sprite[] GetMode_TargetSprite(UIHelper.ScoreBattleRankMode pMode)
    {
        // 해당 모드에 따른 마크 종류
        return (pMode == UIHelper.ScoreBattleRankMode.NORMAL) ? sprNormalMarks : (pMode == UIHelper.ScoreBattleRankMode.HARD) ? sprHardMarks : (pMode == UIHelper.ScoreBattleRankMode.EASY) ? sprEasyMarks : null;

    }






    void ShowAvatar()
    {
        userAvatar = NetManager.MyAvatar;
        userAvatar.transform.parent = avatarContainer.transform;
        // The avatar itself is reparented, not a copy, and OnLeave destroys its gameObject.
        userAvatar.transform.localPosition = new Vector3(0, 0, -200);
        userAvatar.transform.localScale = new Vector3(230, 230, 230);
        userAvatar.transform.localRotation = Quaternion.AngleAxis(180, new Vector3(0, 1, 0));

        userAvatar.Show();
        userAvatar.HideVehicle();

        // 점수전과 다를게 없다.
        userAvatar.ReadyCommonMode(false);

        avatarBg.SetData(NetManager.user.deco.r, true, true);
    }



    void UpdatePageTab(PageTab pChangeTab, bool bEnforce = false )
    {
        // Only a forced call redraws a tab that is already selected.
        if(bEnforce == false)
        {
            if (nowPageTab == pChangeTab)
                return;
        }
        nowPageTab = pChangeTab;

        int idx = ((int)nowPageTab);
        for (int i = 0; i < imgPageTab.Length; i++)
        {
            var isON = (idx == i);
            imgPageTab[i].color = !isON ? Color.gray : Color.white;
            txtPageTab[i].color = !isON ? Color.gray : Color.white;
            // 비선택 상태면
            // 크기가 돋보이게 , 순서를 맨앞으로 이동
            if (!isON)
            {
                // Moving unselected tabs to the front of the sibling list makes Unity draw them
                // first, so the selected tab is drawn on top.
                imgPageTab[i].transform.SetAsFirstSibling();
            }

            // 해당 오브젝트 덜그락 덜그락
            objPage[i].SetActive(isON);
        }


        // 커플마크 보너스 정보
        if (nowPageTab == PageTab.COUPLE_BONUS)
        {
            // The page stays hidden unless both mark arrays match the bonus text count.
            objPage[idx].SetActive(imgMark1s.Length == txtBonusCPs.Length && imgMark2s.Length == txtBonusCPs.Length);
            for (int i = 0; i < txtBonusCPs.Length; i++)
            {
                var targetSpr = GetMode_TargetSprite(curRankMode);

                // Slot i pairs sprites i % 2 and i / 2 + 1, for example i=0 gives 0 and 1, i=3
                // gives 1 and 2, and i=4 gives 0 and 3. Reward types add one to each.
                var mark1 = i % 2;
                var mark2 = i / 2 + 1;

                imgMark1s[i].sprite = (targetSpr == null || mark1 >= targetSpr.Length) ? null : targetSpr[mark1];
                imgMark2s[i].sprite = (targetSpr == null || mark2 >= targetSpr.Length) ? null : targetSpr[mark2];

                txtBonusCPs[i].text = string.Format(NetTable.GetUITxt("score_benefit_cp"), UIHelper.GetScoreMarkRewardCP(curRankMode, (UIHelper.ScoreBattleRankType)(mark1 + 1), (UIHelper.ScoreBattleRankType)(mark2 + 1)));
            }
        }
    }



 
    

    public override void OnLeave()
    {
        // 모드를 해제 한다.
        if (userAvatar != null)
        {
            // Common mode is exited before the object is destroyed, while the avatar still exists.
            userAvatar.ExitCommonMode();
            DestroyImmediate(userAvatar.gameObject);
        }

        if(onAvatarAndCamControl != null)
        {
            onAvatarAndCamControl.Invoke(false);
        }
        base.OnLeave();
    }





    // ---------------------------------------------------------------------
    // Call Back
    // ---------------------------------------------------------------------
    void ScrollbarCallback(int pValue)
    {
        // The dropdown index casts directly to a mode because options were added in enum order.
        UpdateData((UIHelper.ScoreBattleRankMode)pValue);
    }
}
