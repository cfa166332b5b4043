// Stand-in for the Facebook SDK for Unity (namespace Facebook.Unity): the members src/ uses. Init completes locally
// and calls its callback; app events and log-out are only written to the log. Nothing here signs anyone in.
namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void ActivateApp()
        {
            UnityEngine.Debug.Log("[Facebook] ActivateApp");
        }

        public static void LogOut()
        {
            UnityEngine.Debug.Log("[Facebook] LogOut");
        }
    }
}
