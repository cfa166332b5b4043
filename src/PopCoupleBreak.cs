/*
 * Runs a three-step confirmation for ending a couple relationship: each confirm press moves
 * breakState from the nickname warning to a final warning to a text-entry step. UpdateBreakState
 * then swaps the caution text, and it shows the input field only at the last step. At that step
 * the text saved by OnInputComplete must equal a localized phrase: a match sends the break
 * request, and anything else shows an alert and closes the popup. OnEnter resets the text and
 * state before wiring the buttons, so every opening starts at the first step.
 */
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class PopCoupleBreak : UIBasePopup
{
    public Button btnConfirm;
    public Button btnCancel;

    public Text txtMent;
    public Text txtCaution;

    public AvatarThumb avatarThumb;
    public NInputFieldCtrl inputField;

    // 이혼 진행 상태
    BREAK_STATE breakState;
    /// <summary>
    /// Steps in the order the confirm button walks through them; the popup never moves backwards
    /// between steps.
    /// </summary>
    enum BREAK_STATE
    {
        NICKNAME_CAUTION,    // 닉네임 입력 주의
        ONEMORE_CAUTION,    // 마지막 확인 주의
        INPUT_CAUTION,      // 입력창 주의
    };

    // 입력창 오픈에 따른 주의문구 위치 조정
    readonly float cautionPy_inputOff = -259.0f;
    /// <summary>
    /// When the input field is visible, the caution text moves up from y -259 to -166.5 and grows
    /// from 30 to 141 high.
    /// </summary>
    readonly float cautionPy_inputOn = -166.5f;
    readonly float cautionH_inputOff = 30.0f;
    readonly float cautionH_inputOn = 141.0f;

    // 유저 입력 커플 닉네임 저장 변수
    string userInputMsg;

    public override void OnEnter()
    {
        // Clearing both the field and the saved text means text from an earlier opening cannot
        // pass the check at the last step. It also keeps userInputMsg non-null for the Equals call
        // there.
        inputField.text = userInputMsg = string.Empty;

        breakState = BREAK_STATE.NICKNAME_CAUTION;
        
        // 인터렉션 설정
        SetInteraction();
    }

    public void SetAvatarThumb(string sex, string hair, string face, GameLib.NetData.Photo photo) 
    {
        avatarThumb.SetData(sex, hair, face, photo);
    }

    // 버튼 터치 이벤트 및 기타 인터렉션 설정
    private void SetInteraction()
    {
        // 이혼 확인
        btnConfirm.onClick.RemoveAllListeners();
        // Listeners are removed first because OnEnter runs on every opening; otherwise handlers
        // would stack and one press would advance several steps.
        btnConfirm.onClick.AddListener(() =>
        {
            if (breakState == BREAK_STATE.NICKNAME_CAUTION)
            {
                breakState = BREAK_STATE.ONEMORE_CAUTION;
                UpdateBreakState();
            }
            else if (breakState == BREAK_STATE.ONEMORE_CAUTION)
            {
                breakState = BREAK_STATE.INPUT_CAUTION;
                UpdateBreakState();
            }
            else if (breakState == BREAK_STATE.INPUT_CAUTION)
            {				
				// The comparison is exact and case-sensitive against the localized phrase. Only
				// text saved through the completion callback is checked.
				if (userInputMsg.Equals(NetTable.GetUITxt("out_warning4")))
				{
					// 헤어지기 로직
					OnClickCoupleBreakBtn();
				}
				else
				{
					// On a mismatch the alert is shown and the popup is closed, so the user has to
					// reopen it and go through all three steps again.
					UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), NetTable.GetUITxt("out_miss")), null);
					PopupManager.Instance.ClosePopup();
					
					return;
				}
            }
        });

        // 이혼 취소
        btnCancel.onClick.RemoveAllListeners();
        btnCancel.onClick.AddListener(() =>
        {
            PopupManager.Instance.ClosePopup();
        });



        // Range with int bounds excludes the upper bound, so randNum is 1 to 5 and picks one of
        // five message keys. Keys 6 and 7 are used by the later caution steps.
        int randNum = UnityEngine.Random.Range(1, 6);

        string keyTxt = string.Format("couple_parting_msg{0}", randNum);

        txtMent.text = string.Format(NetTable.GetUITxt(keyTxt));
        // Draws the first step now, since only confirm presses call UpdateBreakState afterwards.
        UpdateBreakState();
        inputField.SetCompleteTextListenner(OnInputComplete);
        inputField.Hint = NetTable.GetUITxt("out_word");
    }

    // 커플 종료 상태 업데이트 (if InputCaution -> VisibleInputField)
    private void UpdateBreakState()
    {
        bool isInputFieldOpen = (breakState == BREAK_STATE.INPUT_CAUTION);

        inputField.gameObject.SetActive(isInputFieldOpen);


        if (breakState == BREAK_STATE.NICKNAME_CAUTION)
        {
            txtCaution.text = string.Format(NetTable.GetUITxt("couple_parting_msg"), NetManager.coupleUser.nickname);
        }
        else if (breakState == BREAK_STATE.ONEMORE_CAUTION)
        {
            txtCaution.text = NetTable.GetUITxt("couple_parting_msg6");
        }
        else if (breakState == BREAK_STATE.INPUT_CAUTION)
        {
            txtCaution.text = NetTable.GetUITxt("couple_parting_msg7");
        }

        RectTransform rTr = txtCaution.GetComponent<RectTransform>();
        rTr.anchoredPosition = rTr.anchoredPosition.SetY(isInputFieldOpen ? cautionPy_inputOn : cautionPy_inputOff);
        rTr.sizeDelta = rTr.sizeDelta.SetY(isInputFieldOpen ? cautionH_inputOn : cautionH_inputOff);
    }

    // 커플 해지 버튼 이벤트
    private void OnClickCoupleBreakBtn()
    {
        // The partner's id is read before the request, so the chat notice names the couple being
        // broken whatever coupleUser holds when the callback runs.
        long coupleSeq = NetManager.coupleUser.user_seq;

        // The loader is shown while waiting for the reply and is hidden first in the callback on
        // every outcome.
        UISceneController.Instance.TCPLoader(true);
        NetManager.CoupleBreak((GameLib.NetManager.ErrorCode errorCode) =>
        {
            UISceneController.Instance.TCPLoader(false);

            if (errorCode == NetManager.ErrorCode.ERROR_OK)
            {
                // On success the chat server is told about the break, couple views are refreshed
                // with Category.NOT, and the popup closes.
                UISceneController.Instance.chatRefer.SendCoupleBreakToServer(coupleSeq);
                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_COUPLE_INFO, MainUICouple.Category.NOT);
                PopupManager.Instance.ClosePopup();
            }
            else
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), NetTable.GetSystemTxt(errorCode.ToString())), (AlertBox.UserSelect pSelect) =>
                {
                    if (pSelect == AlertBox.UserSelect.Ok)
                    {
                        // This error code gets the same refresh and close as a success once the
                        // user accepts the alert. Any other error leaves the popup open at the
                        // input step.
                        if(errorCode == NetManager.ErrorCode.ERROR_COUPLE_NOT_ALEADY3)
                        {
                            CustomEventManager.DispatchEvent(CustomEvt.REFRESH_COUPLE_INFO, MainUICouple.Category.NOT);
                            PopupManager.Instance.ClosePopup();
                        }
                    }
                });
            }
        });
    }

    // 유저가 입력한 닉네임 콜백 (완료 시)
    private void OnInputComplete(string pMsg)
    {
        userInputMsg = pMsg;
    }
}
