// Stand-in for Unity Ads: Show shows no real ad and reports its result (Finished unless a test sets resultForTests).
namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public System.Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        // The result every Show reports; a test sets Skipped or Failed and puts Finished back.
        public static ShowResult resultForTests = ShowResult.Finished;

        private static bool initialized;

        public static void Initialize(string gameId)
        {
            initialized = true;
        }

        public static bool IsReady()
        {
            return initialized;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = resultForTests;
            Debug.Log("[ads] Unity Ads stand-in showed no ad for \"" + placementId + "\" (result: " + result + ")");
            if (options != null && options.resultCallback != null)
                options.resultCallback(result);
        }
    }
}
