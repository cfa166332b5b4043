// Stand-in for the game engine: the per-frame tick of the state-only players (Animation,
// AudioSource). Each registers while it plays; at the start of every frame (EngineHost.BeforeFrame,
// after Time has advanced) its time moves on, and it drops out when it stops or is destroyed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class FrameClock
    {
        internal interface ITicking
        {
            // Advances by the frame's time; false once it has nothing more to play.
            bool Tick();
        }

        private static readonly List<ITicking> players = new List<ITicking>();

        static FrameClock()
        {
            EngineHost.BeforeFrame += Tick;
        }

        internal static void Add(ITicking player)
        {
            if (!players.Contains(player)) players.Add(player);
        }

        private static void Tick()
        {
            foreach (ITicking p in players.ToArray())
            {
                bool keep;
                try
                {
                    keep = (Object)p != null && p.Tick();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    keep = false;
                }
                if (!keep) players.Remove(p);
            }
        }
    }
}
