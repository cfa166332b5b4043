using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Writes log lines to a file under the persistent data folder. A log writes nothing until Begin
/// opens its file; End closes it.
/// </summary>
public class LogSystem
{
    private static LogSystem instance;
    private StreamWriter writer;

    public static LogSystem Instance
    {
        get { return instance ?? (instance = new LogSystem()); }
    }

    public LogSystem() { }

    public LogSystem(string pFileName, string pHeader)
    {
        Begin(pFileName, pHeader);
    }

    public void Begin(string pFileName, string pHeader)
    {
        End();
        writer = new StreamWriter(Path.Combine(Application.persistentDataPath, pFileName), true);
        if (pHeader.Length > 0) writer.WriteLine(pHeader);
    }

    public void Write(object pMsg)
    {
        if (writer == null) return;
        writer.WriteLine("{0:yyyy-MM-dd HH:mm:ss} {1}", DateTime.Now, pMsg);
        writer.Flush();
    }

    public void Write(string pMsg, params object[] pArgs)
    {
        Write((object)string.Format(pMsg, pArgs));
    }

    public void End()
    {
        if (writer == null) return;
        writer.Close();
        writer = null;
    }
}
