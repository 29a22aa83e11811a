// Stand-in for the ads service (UnityEngine.Advertisements): no ad network is reached; showing an
// ad prints one line and reports the video as finished through resultCallback.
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
        public static void Initialize(string gameId, bool testMode) => Engine.Say("[ads] initialize");

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Engine.Say("[ads] show " + placementId);
            showOptions?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
