// Stand-in for Unity Ads (UnityEngine.Advertisements): an ad shown finishes at once; a test can make the next
// ads be skipped or fail by setting Advertisement.TestResult.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }
        // Set only by tests: what every ad shown from now on ends with.
        public static ShowResult TestResult { get; set; } = ShowResult.Finished;

        public static void Initialize(string appId, bool testMode = false)
        {
            isInitialized = true;
            Debug.Log("Unity Ads initialized (game " + appId + (testMode ? ", test mode)" : ")"));
        }

        public static void Show(string zoneId = null, ShowOptions options = null)
        {
            if (!isInitialized)
            {
                Debug.LogWarning("Unity Ads: not ready to show " + (zoneId ?? "default zone"));
                if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Failed);
                return;
            }
            ShowResult result = TestResult;
            Debug.Log("Unity Ads: ad in " + (zoneId ?? "default zone") + " " + result);
            if (options != null && options.resultCallback != null) options.resultCallback(result);
        }
    }
}
