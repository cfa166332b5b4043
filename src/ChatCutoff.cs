/*
 * Lets the user edit two block lists, nicknames and words, in a popup with one tab per list.
 * OnEnter copies both lists and the toggle flag from GameConfiguration into working fields, wires
 * the buttons, and forces the nickname tab. Every later add or remove changes only those copies
 * and redraws the grid. The copies are written back through SaveCutoffList only in OnLeave, so
 * edits made while the popup is open are not in the configuration until it is left. Each add is
 * checked for empty text, an exact duplicate in the active list and the MAX_ALLOW_BAN limit, and
 * each failed check shows an alert.
 */
using static FilterHelper;

using GameLib;

using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

//=====================================================================
// Comment : 고객님 설정(차단 유저, 단어)
//=====================================================================

public class ChatCutoff : ChatPopBase
{
    /// <summary>
    /// The values double as tab indexes: SetInteraction and UpdateTab cast a button's position in
    /// btnTab to GridTab, so btnTab, imgTabHighlight and this enum must stay in the same order.
    /// </summary>
    public enum GridTab
    {
        NICKNAME = 0,
        MESSAGE,
    }

    public ChatRefer chatRefer;                 // 채팅 컨트롤러

    public Button[] btnTab;                     // 탭 버튼 옵션
    /// <summary>
    /// Index 0 is drawn on the selected tab and index 1 on every other tab.
    /// </summary>
    public Sprite[] sprActiveAndNot;            // 활성/비활성 탭 버튼 Sprite
    public Image[] imgTabHighlight;             // 선택된 탭 하이라이트

    public Toggle togSignMessage;               // 낯선 사람 차단 Toggle
    public NInputFieldCtrl nInputField;         // 차단 목록 추가 InputField
    public Button btnResister;                  // 차단 목록 추가 버튼

    public Button btnClose;                     // 팝업 닫기 버튼

    public ExtendScrollChatCutoff extendGrid;   // 차단 목록 Grid
    public Text txtInfoMent;

    private GridTab gridTab = GridTab.NICKNAME;

    /// <summary>
    /// bSignMsg and both lists are working copies loaded in InitCutoffList and written back only by
    /// SaveCutoffList.
    /// </summary>
    private bool bSignMsg = false;
    private List<string> cutoffNickList = null;
    private List<string> cutoffMsgList = null;

    public override void OnEnter()
    {
        gameObject.SetActive(true);

        InitCutoffList();
        gridTab = GridTab.NICKNAME;

        nInputField.text = string.Empty;

        SetInteraction();
        // Forced because gridTab was just set to NICKNAME, so without bEnforce UpdateTab would
        // return early and the tab sprites, texts and grid would keep what the popup last showed.
        UpdateTab(gridTab, true);
    }

    private void InitCutoffList()
    {
        bSignMsg = GameConfiguration.Instance.AllowBanUser;
        togSignMessage.isOn = bSignMsg;

        // New lists are built so that edits do not touch the configuration's own collections until
        // they are saved.
        cutoffNickList = new List<string>(GameConfiguration.Instance.BanUserList);
        cutoffMsgList = new List<string>(GameConfiguration.Instance.BanWordList);
    }

    private void SetInteraction()
    {
        extendGrid.SetOnClickListener(OnRemove);

        for (int i = 0; i < btnTab.Length; i++)
        {
            // A per-iteration copy is needed because a for loop shares one variable across
            // iterations; capturing i would make every button see its final value, btnTab.Length.
            int idx = i;
            // Listeners are cleared first because OnEnter runs on each opening, and without this
            // each visit would stack another handler.
            btnTab[idx].onClick.RemoveAllListeners();
            btnTab[idx].onClick.AddListener(() => { UpdateTab((GridTab)idx); });
        }

        togSignMessage.onValueChanged.RemoveAllListeners();
        // The toggle only updates the field; the value reaches the configuration when
        // SaveCutoffList runs.
        togSignMessage.onValueChanged.AddListener((isActive) => { bSignMsg = isActive; });

        btnResister.onClick.RemoveAllListeners();
        btnResister.onClick.AddListener(() => { OnResister(); });

        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(() => { chatRefer.ClosePopup(); });
    }

    //=====================================================================
    // Comment : "추가"버튼 콜백함수
    //=====================================================================
    private void OnResister()
    {
        string strText = nInputField.text;

        // 닉네임일 때
        if(gridTab == GridTab.NICKNAME)
        {
            // NULL 검사
            if(string.IsNullOrEmpty(strText))
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f)
                    , GameLib.NetTable.GetUITxt("chatting_reject_empty_error_01"), 32));
                return;
            }

            // 중복 검사
            else if (IsEqualCutoffList(strText, FilterHelper.CutoffType.NICKNAME) != FilterHelper.CutoffType.NONE)
            {
                // The duplicate test is exact, case-sensitive string equality against the active
                // tab's list only, so "Abc" is refused when "Abc" is listed but accepted when only
                // "abc" is.
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f)
                    , GameLib.NetTable.GetUITxt("chatting_reject_empty_error_02"), 32));    
                return;
            }

            // 갯수 초과일 때
            if(cutoffNickList.Count >= GameConfiguration.MAX_ALLOW_BAN)
            {
                // The test uses >=, so once Count equals MAX_ALLOW_BAN this add is refused and the
                // list cannot grow past the limit through this method.
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f)
                    , GameLib.NetTable.GetUITxt("chatting_reject_pop_id_03"), 32));
                return;
            }

            cutoffNickList.Add(strText);
        }

        // 메세지일 때
        else
        {
            // NULL 검사
            if(string.IsNullOrEmpty(strText))
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f)
                    , GameLib.NetTable.GetUITxt("chatting_reject_empty_error_01"), 32));
                return;
            }
			//중복 검사
			else if (IsEqualCutoffList(strText, FilterHelper.CutoffType.MESSAGE) != FilterHelper.CutoffType.NONE)
			{
				UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f)
					, GameLib.NetTable.GetUITxt("chatting_reject_empty_error_02"), 32));
				return;
			}



			// 갯수 초과일 때
			if (cutoffMsgList.Count >= GameConfiguration.MAX_ALLOW_BAN)
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f)
                     , GameLib.NetTable.GetUITxt("chatting_reject_pop_id_03"), 32));
                return;
            }

            cutoffMsgList.Add(strText);
        }

        // The input is cleared only on a successful add; each failed check returns earlier and
        // leaves the text in place for correcting.
        nInputField.text = string.Empty;
        // Passing false keeps the scroll position, unlike a tab switch, which scrolls back up.
        UpdateGrid(false);
    }

    //=====================================================================
    // Comment : 아이템 버튼 콜백 액션 (클릭시 리스트에서 제거한다)
    //=====================================================================
    private void OnRemove(string pRemoveStr)
    {
        // Called with the string of the clicked grid row; List.Remove deletes its first match in
        // the active tab's list and returns false when it is absent, in which case the grid is
        // left as it is.
        bool bReturn;

        switch (gridTab)
        {
            case GridTab.NICKNAME:
                bReturn = cutoffNickList.Remove(pRemoveStr);
                break;
            case GridTab.MESSAGE:
                bReturn = cutoffMsgList.Remove(pRemoveStr);
                break;
            default:
                return;
        }

        if (bReturn == false)
            return;

        UpdateGrid(false);
    }

    //=====================================================================
    // Comment : 탭 UI를 갱신한다.
    //=====================================================================
    private void UpdateTab(GridTab pGridTab, bool bEnforce = false)
    {
        // Clicking the tab that is already selected does nothing; OnEnter passes bEnforce to
        // redraw anyway.
        if (gridTab == pGridTab && bEnforce == false)
            return;

        gridTab = pGridTab;

        // Switching tabs drops any half-typed text so it is not registered to the other list.
        nInputField.text = string.Empty;

        // 탭 목록 UI 갱신
        for (int i = 0; i < btnTab.Length; i++)
        {
            // Because i is cast to GridTab, the selected tab is the button whose index equals the
            // enum value.
            btnTab[i].GetComponent<Image>().sprite = sprActiveAndNot[(gridTab == (GridTab)i) ? 0 : 1];
            imgTabHighlight[i].enabled = (gridTab == (GridTab)i) ? true : false;
        }

        // 닉네임 또는 메시지 텍스트
        if (gridTab == GridTab.NICKNAME)
        {
            // The toggle bound to bSignMsg is shown only on the message tab.
            togSignMessage.gameObject.SetActive(false);

            nInputField.Hint = GameLib.NetTable.GetUITxt("chatting_reject_pop_id_01");
            txtInfoMent.text = GameLib.NetTable.GetUITxt("chatting_reject_pop_id_02");
        }
        else
        {
            togSignMessage.gameObject.SetActive(true);

            nInputField.Hint = GameLib.NetTable.GetUITxt("chatting_reject_pop_msg_01");
            txtInfoMent.text = GameLib.NetTable.GetUITxt("chatting_reject_pop_msg_02");
        }

        // 리스트 UI 갱신
        UpdateGrid(true);
    }

    //=====================================================================
    // Comment : 금지단어 체크 함수
    //=====================================================================
    private CutoffType IsEqualCutoffList(string pUserCutoffStr, FilterHelper.CutoffType filterTarget = FilterHelper.CutoffType.NONE)
    {
        // Returns which list holds an exact match, or NONE. NICKNAME searches only the nickname
        // list and returns from the first block; MESSAGE skips that block and searches only the
        // word list. With NONE the first block also runs and returns, so the word list is searched
        // only when MESSAGE is passed. Empty input returns NONE.
        int i;

        if (string.IsNullOrEmpty(pUserCutoffStr) == false && filterTarget != FilterHelper.CutoffType.MESSAGE)
        {
            for (i = 0; i < cutoffNickList.Count; ++i)
            {
                if (pUserCutoffStr.Equals(cutoffNickList[i]))
                {
                    return CutoffType.NICKNAME;
                }
            }

            return CutoffType.NONE;
        }

        if (string.IsNullOrEmpty(pUserCutoffStr) == false && filterTarget != FilterHelper.CutoffType.NICKNAME)
        {
            for (i = 0; i < cutoffMsgList.Count; ++i)
            {
                if (pUserCutoffStr.Equals(cutoffMsgList[i]))
                {
                    return CutoffType.MESSAGE;
                }
            }
        }

        return CutoffType.NONE;
    }

    //=====================================================================
    // Comment : 리스트를 저장함.
    //=====================================================================
    private void SaveCutoffList()
    {
        // The configuration takes the flag, then the words, then the nicknames;
        // FilterHelper.SetUserBanLists is called afterwards, so it runs once the new lists are
        // stored.
        GameConfiguration.Instance.SaveCustomBan(bSignMsg, cutoffMsgList, cutoffNickList);
        FilterHelper.SetUserBanLists();
    }

    //=====================================================================
    // Comment : 리스트를 갱신
    //=====================================================================
    private void UpdateGrid(bool pScrollUp = true)
    {
        // The grid is given the active tab's list object itself, the same one OnResister and
        // OnRemove change.
        extendGrid.SetCondition(gridTab, (gridTab == GridTab.NICKNAME) ? cutoffNickList : cutoffMsgList);
        extendGrid.UpdateGrid(pScrollUp);
    }

    public override void OnLeave()
    {
        // Saves on every exit, whether or not anything changed, before hiding the popup.
        SaveCutoffList();

        gameObject.SetActive(false);
    }
}
