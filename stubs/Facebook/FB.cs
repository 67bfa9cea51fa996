// Stand-in for the Facebook SDK for Unity (Facebook.Unity): src only imports the namespace; FB.Init answers initialised.
using System;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static void Init(Action onInitComplete = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }
    }
}
