// Constructor of AlertBox.AlertParam, a partial class of src/AlertBox.cs that callers build with 3 to 8
// arguments; written from those callers. IntroGameServer passes the arguments after the size by these
// names. The presets in AlertBox.cs show the defaults: font size 32 and the two system button keys.
using UnityEngine;

public partial class AlertBox
{
    public partial class AlertParam
    {
        public AlertParam(AlertType pAlertType, Vector2 pSize, string mContent, int mCancelTxtSize = 32, string mCancelBtnResName = "message_btn_confirm", string mOkBtnResName = "message_btn_cancel", string mOkClickedMethodName = "", string mHintTxt = "")
        {
            alertType = pAlertType;
            Size = pSize;
            contents = mContent;
            fontSize = mCancelTxtSize;
            confirmTxtKey = mCancelBtnResName;
            cancelTxtKey = mOkBtnResName;
            inputTxt = mOkClickedMethodName;
            hintTxt = mHintTxt;
        }
    }
}
