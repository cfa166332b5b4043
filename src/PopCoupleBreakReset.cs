/*
 * A confirmation popup for a server-side couple-break reset: cancel closes it, and confirm sends
 * ReqCoupleBreakResest. On success, the optional callback set through SetResetCompleteListener
 * runs first, then the profile refresh event is sent and the popup closes. A ruby shortage offers
 * the ruby store instead; any other error shows the server's text for that code.
 */
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class PopCoupleBreakReset : UIBasePopup
{
    System.Action onResetCompleteCallback;

    public Button btnConfirm;                       // 리셋(헤어짐) 버튼
    public Button btnCancel;                        // 취소 버튼

    public void SetResetCompleteListener(System.Action pCallback)
    {
        onResetCompleteCallback = pCallback;
    }

    public override void OnEnter()
    {
        SetInteraction();
    }



    private void SetInteraction()
    {
        // 취소버튼
        btnCancel.onClick.RemoveAllListeners();
        // ClosePopup is bound as a method group, so it targets the PopupManager instance that
        // exists when OnEnter runs.
        btnCancel.onClick.AddListener(PopupManager.Instance.ClosePopup);

        // 초기화 버튼
        btnConfirm.onClick.RemoveAllListeners();
        btnConfirm.onClick.AddListener(OnBuy);
    }

    private void OnBuy()
    {
        UISceneController.Instance.TCPLoader(true);

        NetManager.ReqCoupleBreakResest((pError) =>
        {
			UISceneController.Instance.TCPLoader(false);
			
			if (pError == NetManager.ErrorCode.ERROR_OK)
			{
				// The listener is optional; when none was set, the reset still refreshes the
				// profile and closes.
				if( null != onResetCompleteCallback )
					onResetCompleteCallback();

				CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);

				PopupManager.Instance.ClosePopup();
			}
			else if(pError == NetManager.ErrorCode.ERROR_DIVORCE_INITIALIZE_RUBY_LACK)
			{
				// The popup stays open here, so the user can return to it if the store is
				// declined.
				ShowChargePopup();
			}
			else
			{
				UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), string.Format(NetTable.GetSystemTxt(pError.ToString()))), null);
			}
        });
    }
    
    public void ShowChargePopup()
    {
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700.0f, 400.0f), NetTable.GetUITxt("ruby_lack")),
            (AlertBox.UserSelect userSelect) =>
            {
                if (userSelect == AlertBox.UserSelect.Ok)
                {
                    // The popup is closed before the store opens, so the store is not stacked over
                    // it.
                    PopupManager.Instance.ClosePopup();
                    UISceneController.Instance.SpwanStoreIAP(UIStore.IAP.RUBY);
                }
            });
    }
}
