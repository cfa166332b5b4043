// Stand-in for the native runtime-permission plugin: on this device every permission is granted; the answer comes
// back one frame later.
using System;
using UnityEngine;

public class NPermission : MonoBehaviour
{
    public void DoCheckPermission(string pReceiver, Action<bool> pCallback)
    {
        NativeDevice.Later(this, () =>
        {
            if (pCallback != null)
                pCallback(true);
        });
    }
}
