// Stand-in for the game engine: UnityEngine.Time, advanced once per frame by EngineHost.Step.
// Real time here is the sum of the frames' unscaled steps, so a host may run faster than the clock.
using System;

namespace UnityEngine
{
    public static class Time
    {
        static float s_TimeScale = 1f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float smoothDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; private set; }
        public static float fixedTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float unscaledStep)
        {
            if (unscaledStep < 0f || float.IsNaN(unscaledStep)) unscaledStep = 0f;
            frameCount++;
            unscaledDeltaTime = unscaledStep;
            unscaledTime += unscaledStep;
            deltaTime = unscaledStep * s_TimeScale;
            time += deltaTime;
            smoothDeltaTime = frameCount == 1 ? deltaTime : smoothDeltaTime + (deltaTime - smoothDeltaTime) * 0.2f;
            fixedTime = time;
        }
    }
}
