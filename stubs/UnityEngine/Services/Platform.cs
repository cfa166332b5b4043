// Stand-in for the game engine: platform services with nothing behind them here. Handheld's movie
// is not played (the call returns at once); Caching has no cache to clean; GL, GUI and Graphics draw
// nothing (GUI.Button is never pressed).
namespace UnityEngine
{
    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("Handheld.PlayFullScreenMovie: " + path + " (not played)");
            return true;
        }
    }

    public static class Caching
    {
        public static bool CleanCache() { return true; }
    }

    public static class GL
    {
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public class GUI
    {
        public static bool Button(Rect position, string text) { return false; }
    }

    public class Graphics
    {
        public static void SetRenderTarget(RenderTexture rt) { RenderTexture.active = rt; }
        public static void DrawTexture(Rect screenRect, Texture texture) { }
    }
}
