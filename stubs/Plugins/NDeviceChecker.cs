// Stand-in for the native device-integrity plugin (rooting, emulator and running-cheat-app checks): this device is not
// rooted and not virtual; the running-app check looks for a running process named like one of hackTools. Answers
// come back one frame later.
using System;
using System.Collections.Generic;
using UnityEngine;

public class NDeviceChecker : MonoBehaviour
{
    /// <summary>Package names of cheat tools, filled by the game from its table.</summary>
    public List<string> hackTools = new List<string>();

    private bool checkRooting, checkVirtual, checkRunningApp;

    public void Init(bool pRooting, bool pVirtual, bool pRunningApp)
    {
        checkRooting = pRooting;
        checkVirtual = pVirtual;
        checkRunningApp = pRunningApp;
    }

    public void IsRootingDevice(Action<bool> pCallback)
    {
        NativeDevice.Later(this, () => pCallback(false));
    }

    public void IsVirtualDevice(Action<bool> pCallback)
    {
        NativeDevice.Later(this, () => pCallback(false));
    }

    public void CheckRunningApp(Action<bool> pCallback)
    {
        bool found = checkRunningApp && IsAnyRunning();
        NativeDevice.Later(this, () => pCallback(found));
    }

    private bool IsAnyRunning()
    {
        if (hackTools == null || hackTools.Count == 0)
            return false;
        try
        {
            foreach (System.Diagnostics.Process p in System.Diagnostics.Process.GetProcesses())
            {
                string name;
                try { name = p.ProcessName; }
                catch (Exception) { continue; }
                if (hackTools.Contains(name))
                    return true;
            }
        }
        catch (Exception)
        {
        }
        return false;
    }
}
