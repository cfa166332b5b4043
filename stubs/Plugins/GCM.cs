// Stand-in for the native push/app-integrity plugin (push token, local alarms, package hash and signature).
// The push token is made once per data folder and kept in a file there; the package hash is the host setting
// GCM.PackageHash, else empty; this device has no signing certificate and no installer to vouch for the package.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GCM : MonoBehaviour
{
    /// <summary>Host setting: the package hash RequestHash reports (32 hex digits); empty when unset.</summary>
    public static string PackageHash { get; set; }

    private const string TOKEN_FILE = "push_token.txt";

    private string receiver;
    private string token;
    private bool isCompleteToken;
    private readonly List<string> alarms = new List<string>();

    public void Init(string pReceiver)
    {
        receiver = pReceiver;
    }

    /// <summary>Asks for the push token; it is ready (IsCompleteToken) from the next frame.</summary>
    public void RequestToken()
    {
        NativeDevice.Later(this, () =>
        {
            token = LoadOrMakeToken();
            isCompleteToken = true;
        });
    }

    public string Token
    {
        get { return token; }
    }

    public bool IsCompleteToken
    {
        get { return isCompleteToken; }
    }

    public string RequestHash()
    {
        return PackageHash ?? string.Empty;
    }

    public string RequestSignature()
    {
        return string.Empty;
    }

    /// <summary>No store installer vouches for this package, so it is never reported genuine.</summary>
    public bool CheckGenuine()
    {
        return false;
    }

    public void OnRequestAlram(string pTitle, string pDesc, int pDelay)
    {
        alarms.Add(pTitle);
        Debug.Log(string.Format("[Native] local alarm in {0}s: {1} / {2}", pDelay, pTitle, pDesc));
    }

    public void RemoveAlram()
    {
        alarms.Clear();
    }

    private static string LoadOrMakeToken()
    {
        // the engine's data folder: EngineHost.DataPath, or ./data when the host set none
        string folder = string.IsNullOrEmpty(EngineHost.DataPath) ? Path.Combine(Environment.CurrentDirectory, "data") : EngineHost.DataPath;
        string path = Path.Combine(folder, TOKEN_FILE);
        if (File.Exists(path))
        {
            string stored = File.ReadAllText(path).Trim();
            if (stored.Length > 0)
                return stored;
        }

        string made = MakeToken();
        Directory.CreateDirectory(folder);
        File.WriteAllText(path, made);
        return made;
    }

    private static string MakeToken()
    {
        return Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
    }
}
