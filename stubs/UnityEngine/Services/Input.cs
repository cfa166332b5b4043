// Stand-in for the game engine: Input and Touch. There is no device: keys and touches come only
// from the host (EngineHost.PressKey, ReleaseKey, TouchBegin, TouchMove, TouchEnd), take effect at the
// start of the next frame and last for that frame as the engine's per-frame states do.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public static class Input
    {
        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetKey(KeyCode key) { return InputState.IsHeld(key); }
        public static bool GetKeyDown(KeyCode key) { return InputState.WentDown(key); }
        public static bool GetKeyUp(KeyCode key) { return InputState.WentUp(key); }

        public static int touchCount { get { return InputState.Touches().Length; } }

        public static Touch GetTouch(int index)
        {
            Touch[] t = InputState.Touches();
            if (index < 0 || index >= t.Length) throw new System.ArgumentException("Index out of bounds.");
            return t[index];
        }
    }

    // The input seen by this frame, and the host's events waiting for the next one.
    internal static class InputState
    {
        private struct KeyEvent
        {
            public KeyCode key;
            public bool down;
        }

        private class Finger
        {
            public int id;
            public Vector2 position;
            public Vector2 lastPosition;
            public bool began;
            public bool ended;
            public bool gone;
        }

        private static readonly object sync = new object();
        private static readonly List<KeyEvent> pendingKeys = new List<KeyEvent>();
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static readonly List<Finger> fingers = new List<Finger>();
        private static readonly List<Finger> pendingFingers = new List<Finger>();
        private static Touch[] touches = new Touch[0];

        static InputState()
        {
            EngineHost.BeforeFrame += BeginFrame;
        }

        internal static void Key(KeyCode key, bool isDown)
        {
            lock (sync) pendingKeys.Add(new KeyEvent { key = key, down = isDown });
        }

        internal static void TouchBegin(int id, Vector2 position)
        {
            lock (sync)
            {
                pendingFingers.RemoveAll(f => f.id == id);
                pendingFingers.Add(new Finger { id = id, position = position, lastPosition = position, began = true });
            }
        }

        internal static void TouchMove(int id, Vector2 position)
        {
            lock (sync)
            {
                Finger f = Find(pendingFingers, id) ?? Find(fingers, id);
                if (f != null) f.position = position;
            }
        }

        internal static void TouchEnd(int id, Vector2 position)
        {
            lock (sync)
            {
                Finger f = Find(pendingFingers, id) ?? Find(fingers, id);
                if (f != null)
                {
                    f.position = position;
                    f.ended = true;
                }
            }
        }

        private static Finger Find(List<Finger> list, int id)
        {
            foreach (Finger f in list) if (f.id == id) return f;
            return null;
        }

        // Turns what the host sent since the last frame into this frame's states.
        private static void BeginFrame()
        {
            lock (sync)
            {
                down.Clear();
                up.Clear();
                foreach (KeyEvent e in pendingKeys)
                {
                    if (e.down)
                    {
                        if (held.Add(e.key)) down.Add(e.key);
                    }
                    else if (held.Remove(e.key))
                    {
                        up.Add(e.key);
                    }
                }
                pendingKeys.Clear();

                // Fingers whose Ended phase was seen are gone; new ones join.
                fingers.RemoveAll(f => f.gone);
                foreach (Finger f in fingers) f.began = false;
                fingers.AddRange(pendingFingers);
                pendingFingers.Clear();

                var list = new List<Touch>();
                foreach (Finger f in fingers)
                {
                    list.Add(new Touch
                    {
                        position = f.position,
                        deltaPosition = f.began ? Vector2.zero : f.position - f.lastPosition,
                    });
                    f.lastPosition = f.position;
                    // A touch that began and ended before one frame shows as begun now, ended next;
                    // the frame after its end it is gone.
                    if (f.ended && !f.began) f.gone = true;
                }
                touches = list.ToArray();
            }
        }

        internal static bool IsHeld(KeyCode key) { lock (sync) return held.Contains(key); }
        internal static bool WentDown(KeyCode key) { lock (sync) return down.Contains(key); }
        internal static bool WentUp(KeyCode key) { lock (sync) return up.Contains(key); }
        internal static Touch[] Touches() { lock (sync) return touches; }
    }
}
