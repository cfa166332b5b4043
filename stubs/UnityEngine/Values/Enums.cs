// Stand-in for the game engine: the engine enums that the scripts use. Numeric values follow the
// engine where scripts could store or compare them.
namespace UnityEngine
{
    /// <summary>
    /// Only two keys are named, so another key code cast to KeyCode prints as its number, where
    /// Unity prints the key's name (32 gives "Space").
    /// </summary>
    public enum KeyCode
    {
        Return = 13,
        Escape = 27,
    }

    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
    }

    public enum FilterMode
    {
        Bilinear = 1,
        Trilinear = 2,
    }


    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1,
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    // Values for Screen.sleepTimeout.
    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        Depth = 3,
    }

    public enum FullScreenMovieControlMode
    {
        Hidden = 3,
    }

    public enum FullScreenMovieScalingMode
    {
        AspectFit = 1,
    }

    public enum ParticleSystemSimulationSpace
    {
        Local = 0,
        World = 1,
    }
}
