// Stand-in for Unity Ads (UnityEngine.Advertisements): an ad that is ready once initialised and plays to the end at once.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        private static bool s_initialized;

        public static bool isInitialized { get { return s_initialized; } }

        public static void Initialize(string gameId, bool testMode)
        {
            s_initialized = true;
        }

        public static bool IsReady(string placementId)
        {
            return s_initialized;
        }

        // The ad "plays" at once and reports through the options' callback.
        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
            if (options != null && options.resultCallback != null)
            {
                options.resultCallback(result);
            }
        }
    }
}
