/*
 * Keeps one static defence flag. Init runs a single time: it starts the device checker and sets
 * the flag from its virtual-device callback. setDefenceMode can override the flag at any time, and
 * GetDefendMsg turns it into an "(E)" marker or an empty string.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class MusicStation_Defender
{
    static bool  _isDenfenceOn;
    public static bool isDenfenceOn {
        get { return _isDenfenceOn; }
        private set { _isDenfenceOn = value; }
    }

    static bool _isInit;
    static bool IsInit {
        get { return _isInit; }
        set { _isInit = value; }
    }

    public static void Init()
    {
        if (IsInit) {return;}

		SingletonWithMono<NPluginController>.Instance.NDeviceChecker.Init (true, true, true);
        // The flag stays false until this callback reports, and each later report overwrites it.
        SingletonWithMono<NPluginController>.Instance.NDeviceChecker.IsVirtualDevice(
            ( pOn ) => 
            {
                isDenfenceOn = pOn;
            }
        );

        // Set right after registering, so a repeated Init returns early even before the callback
        // has answered.
        IsInit = true;
    }

    public static void setDefenceMode(bool pMode)
    {
        isDenfenceOn = pMode;
    }

    public static string GetDefendMsg()
    {
        return isDenfenceOn ? "(E)" : string.Empty;
    }
}
