using System;
using System.Reflection;
using UnityEngine;

// Host wiring for the single-player stages' way in from the lobby.
public static partial class Scenes
{
    private static void RegisterStages()
    {
        // The shared sprite table: its rows (content marks NEW, HOT; money icons; ...) have room for every index asked for.
        EngineHost.RegisterPrefab("UI/common/SprRefer", root => SpriteRows(root.AddComponent<SprRefer>()));
    }
}
