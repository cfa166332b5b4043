using System;
using System.Reflection;
using UnityEngine;

// Host wiring for the single-player stages' way in from the lobby.
public static partial class Scenes
{
    private static void RegisterStages()
    {
        // The shared sprite table: its content-mark row (NEW, HOT) is indexed by the lists' marks.
        EngineHost.RegisterPrefab("UI/common/SprRefer", root => typeof(SprRefer).GetField("markSprite", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(root.AddComponent<SprRefer>(), new Sprite[Enum.GetValues(typeof(SprRefer.CONTENT_MARK)).Length]));
    }
}
