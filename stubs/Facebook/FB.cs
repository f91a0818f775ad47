// Stand-in for the Facebook SDK for Unity (Facebook.Unity, an outside SDK, not in this repo): FB.Init
// completes at once; app activations are printed as `[Facebook] ...`.
namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            System.Console.Out.WriteLine("[Facebook] SDK initialized");
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void ActivateApp()
        {
            System.Console.Out.WriteLine("[Facebook] app activated");
        }
    }
}
