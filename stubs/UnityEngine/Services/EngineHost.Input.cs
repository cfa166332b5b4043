// Stand-in for the game engine: the host's feed of keys and touches into Input, a part of
// EngineHost. Each call takes effect at the start of the next frame (EngineHost.Step).
namespace UnityEngine
{
    public static partial class EngineHost
    {
        // The key goes down: GetKeyDown is true for the next frame, GetKey until ReleaseKey.
        public static void PressKey(KeyCode key) { InputState.Key(key, true); }

        // The key comes up: GetKeyUp is true for the next frame. PressKey then ReleaseKey before a
        // frame gives a tap that shows Down and Up in the same frame.
        public static void ReleaseKey(KeyCode key) { InputState.Key(key, false); }

        // A finger touches the screen at a pixel position (origin bottom left).
        public static void TouchBegin(int fingerId, Vector2 position) { InputState.TouchBegin(fingerId, position); }

        // The finger moves; the frame sees the deltaPosition.
        public static void TouchMove(int fingerId, Vector2 position) { InputState.TouchMove(fingerId, position); }

        // The finger lifts; the frame still sees the touch, and it is gone the frame after.
        public static void TouchEnd(int fingerId, Vector2 position) { InputState.TouchEnd(fingerId, position); }
    }
}
