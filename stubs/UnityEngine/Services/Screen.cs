// Stand-in for the game engine: Screen. A portrait phone screen of 720x1280 pixels unless the host
// sets another size (EngineHost.SetScreenSize).
namespace UnityEngine
{
    public static class Screen
    {
        private static int screenWidth = 720;
        private static int screenHeight = 1280;
        private static int sleep = SleepTimeout.SystemSetting;

        public static int width { get { return screenWidth; } }
        public static int height { get { return screenHeight; } }

        // Seconds before the screen dims, or a SleepTimeout value; kept only.
        public static int sleepTimeout
        {
            get { return sleep; }
            set { sleep = value; }
        }

        internal static void SetSize(int w, int h)
        {
            screenWidth = w;
            screenHeight = h;
        }
    }
}
