// Stand-in for the game engine: the UI's end-of-frame update. After LateUpdate the engine lays out
// the UI (layout groups) and then rebuilds the meshes of the graphics marked dirty; here both run
// on EngineHost.AfterFrame.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    internal static class CanvasUpdate
    {
        private static readonly List<Graphic> s_DirtyGraphics = new List<Graphic>();
        private static readonly List<LayoutGroup> s_LayoutGroups = new List<LayoutGroup>();
        private static bool s_Hooked;

        private static void Hook()
        {
            if (s_Hooked) return;
            s_Hooked = true;
            EngineHost.AfterFrame += Run;
        }

        public static void RegisterGraphic(Graphic graphic)
        {
            Hook();
            if (!s_DirtyGraphics.Contains(graphic)) s_DirtyGraphics.Add(graphic);
        }

        public static void RegisterLayoutGroup(LayoutGroup group)
        {
            Hook();
            if (!s_LayoutGroups.Contains(group)) s_LayoutGroups.Add(group);
        }

        public static void UnregisterLayoutGroup(LayoutGroup group)
        {
            s_LayoutGroups.RemoveAll(x => ReferenceEquals(x, group));
        }

        private static void Run()
        {
            LayoutNow();
            if (s_DirtyGraphics.Count == 0) return;
            var list = s_DirtyGraphics.ToArray();
            s_DirtyGraphics.Clear();
            foreach (var g in list)
            {
                if (g == null || !g.IsActive()) continue;
                try { g.Rebuild(); }
                catch (System.Exception e) { Debug.LogException(e); }
            }
        }

        // Lays out every active layout group whose rect or children changed since its last layout.
        public static void LayoutNow()
        {
            if (s_LayoutGroups.Count > 0)
            {
                // Inner groups first, so an outer group sees the sizes its children were given.
                var groups = s_LayoutGroups.ToArray();
                System.Array.Sort(groups, (a, b) => Depth(b).CompareTo(Depth(a)));
                foreach (var g in groups)
                {
                    if (g == null) { s_LayoutGroups.RemoveAll(x => ReferenceEquals(x, g)); continue; }
                    if (!g.IsActive()) continue;
                    try { g.LayoutIfChanged(); }
                    catch (System.Exception e) { Debug.LogException(e); }
                }
            }
        }

        private static int Depth(Component c)
        {
            int d = 0;
            if (c == null) return d;
            for (var t = c.transform; t != null; t = t.parent) d++;
            return d;
        }
    }
}
