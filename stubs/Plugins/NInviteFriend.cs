// Stand-in for the native invite/share-sheet plugin: this device has no share sheet; opening it is only logged.
using UnityEngine;

public class NInviteFriend : MonoBehaviour
{
    public void Open()
    {
        Debug.Log("[Native] invite friends: no share sheet on this device");
    }
}
