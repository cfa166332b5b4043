// Stand-in for the game engine: LayerMask, a bit mask of the 32 layers, and the layer-name table.
// The engine reads layer names from project settings, which this project lacks: the built-in
// names are set, and a name first asked for by NameToLayer takes the next free user layer (8..31),
// so the same name always gives the same layer within a run.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private int m_Mask;

        private static readonly object sync = new object();
        private static readonly string[] names = CreateNames();

        private static string[] CreateNames()
        {
            var n = new string[32];
            n[0] = "Default";
            n[1] = "TransparentFX";
            n[2] = "Ignore Raycast";
            n[4] = "Water";
            n[5] = "UI";
            return n;
        }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer > 31) return string.Empty;
            lock (sync) return names[layer] ?? string.Empty;
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (sync)
            {
                for (int i = 0; i < 32; i++)
                    if (names[i] == layerName) return i;
                for (int i = 8; i < 32; i++)
                {
                    if (names[i] == null)
                    {
                        names[i] = layerName;
                        return i;
                    }
                }
                return -1;
            }
        }

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException("layerNames");
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
