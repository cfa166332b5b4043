// Stand-in for the native camera/photo-album picker plugin: this device has neither, so the picker closes with no
// picture; the game's callback hears "no change" (false) one frame later and no image path is set.
using UnityEngine;

public class NProfileManager : MonoBehaviour
{
    public delegate void OnCompleteChange(bool pIsChanged);

    /// <summary>The callback of the last picker; the game also calls it after its own upload.</summary>
    public OnCompleteChange callback;

    /// <summary>Path of the picked image; empty, as nothing can be picked here.</summary>
    public string imgPath = string.Empty;

    public void OpenCamera(MonoBehaviour pReceiver, OnCompleteChange pCallback, string pCallbackMethodName)
    {
        Open(pCallback);
    }

    public void OpenAlbum(MonoBehaviour pReceiver, OnCompleteChange pCallback, string pCallbackMethodName)
    {
        Open(pCallback);
    }

    private void Open(OnCompleteChange pCallback)
    {
        callback = pCallback;
        NativeDevice.Later(this, () =>
        {
            if (pCallback != null)
                pCallback(false);
        });
    }
}
