using System;
using System.Reflection;
using UnityEngine;

// Host wiring for the single-player stages' way in from the lobby.
public static partial class Scenes
{
    private static void RegisterStages()
    {
        // The shared sprite table: its content-mark row (NEW, HOT) is indexed by the lists' marks, the
        // reward backgrounds by slot kind, ...: every row gets room for every index asked for.
        EngineHost.RegisterPrefab("UI/common/SprRefer", root =>
        {
            SprRefer refer = root.AddComponent<SprRefer>();
            foreach (FieldInfo f in typeof(SprRefer).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                if (f.FieldType == typeof(Sprite[])) f.SetValue(refer, new Sprite[Math.Max(32, Enum.GetValues(typeof(SprRefer.CONTENT_MARK)).Length)]);
        });
    }
}
