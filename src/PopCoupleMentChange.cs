/*
 * Edits a couple message through a popup. A caller invokes Init with the current text and a
 * callback. On confirm, unchanged text just closes the popup; changed text is sent to the server
 * behind a loader. On success, the new text goes to the callback and the popup closes; on failure,
 * an alert is shown. Init must run before confirm, because OnCoupleMentChange calls Equals on the
 * stored original text. Each time input completes, the text is passed through a banned-word
 * filter.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopCoupleMentChange : GameLib.UIBasePopup
{
    public delegate void OnRefreshCoupleMentCallback(string pName);

    private OnRefreshCoupleMentCallback onRefreshCoupleMentCallback;

    public Button btnConfirm;
    public Button btnCancel;
    public NInputFieldCtrl inputMent;

    private string orginMent;
    
    public override void OnEnter()
    {
        SetInteraction();
    }

    private void SetInteraction()
    {
        btnConfirm.onClick.RemoveAllListeners();
        btnConfirm.onClick.AddListener(OnCoupleMentChange);
        
        btnCancel.onClick.RemoveAllListeners();
        btnCancel.onClick.AddListener(()=>SingletonWithMono<PopupManager>.Instance.ClosePopup());

        // Completed input is routed to OnChangeInputTextProc, which swaps in the filtered version.
        inputMent.SetCompleteTextListenner(OnChangeInputTextProc);
    }
    
    public void Init(string pOriginMent, OnRefreshCoupleMentCallback pCallback)
    {
        orginMent = pOriginMent;
        
        inputMent.text = pOriginMent;
        
        onRefreshCoupleMentCallback = pCallback;
    }

    private void OnCoupleMentChange()
    {
        string pChangeMent = inputMent.text;

        // Matching text skips the server request entirely.
        if (orginMent.Equals(pChangeMent))
        {
            SingletonWithMono<PopupManager>.Instance.ClosePopup();
            return;
        }

        // The loader stays up until the response arrives. The response handler hides it before
        // checking any error code.
        UISceneController.Instance.TCPLoader(true);
        GameLib.NetManager.UpdateMentCouple(pChangeMent, (errorCode) =>
        {
            UISceneController.Instance.TCPLoader(false);

            switch (errorCode)
            {
                case GameLib.NetManager.ErrorCode.NONE:
                    // The callback is optional, so a null one is skipped.
                    onRefreshCoupleMentCallback?.Invoke(pChangeMent);
                    SingletonWithMono<PopupManager>.Instance.ClosePopup();
                    break;
                // For this error, the popup closes only after the user answers the alert. It then
                // dispatches REFRESH_COUPLE_INFO with Category.NOT.
                case GameLib.NetManager.ErrorCode.ERROR_COUPLE_NOT_ALEADY2:
                    UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsBySystemKey(errorCode.ToString()), (AlertBox.UserSelect pSelect) =>
                    {
                        SingletonWithMono<PopupManager>.Instance.ClosePopup();
                            
                        CustomEventManager.DispatchEvent(CustomEvt.REFRESH_COUPLE_INFO, new object[]
                        {
                            MainUICouple.Category.NOT,
                        });
                    });
                    break;
                // For other errors, an alert is shown using the error code's name as its system
                // key. The popup stays open, so the user can edit the text and confirm again.
                default:
                    UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsBySystemKey(errorCode.ToString()), null);
                    break;
            }
        });
    }

    private void OnChangeInputTextProc(string msg)
    {
        // The filtered text is written back into the field, so confirm sends the filtered version.
        inputMent.text = FilterHelper.ReplaceBanword(msg, FilterHelper.FilterType.CHAT);
    }
}
