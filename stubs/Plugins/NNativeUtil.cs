// Stand-in for the native utility plugin's store-review popup: there is no store page here, so the popup answers
// "n" (not reviewed) to OnCallbackReview on the receiver object, one frame later, as UnitySendMessage would.
using UnityEngine;

public class NNativeUtil : MonoBehaviour
{
    public void OpenReviewPopup(string pReceiver)
    {
        NativeDevice.SendMessageLater(this, pReceiver, "OnCallbackReview", "n");
    }
}
