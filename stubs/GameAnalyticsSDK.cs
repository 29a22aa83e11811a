// Stand-in for the analytics SDK (GameAnalyticsSDK): no service is reached; each event is printed
// as one line for the person at the host. The prefab's component keeps itself across scenes.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined, Start, Complete, Fail }

    public class GameAnalytics : MonoBehaviour
    {
        void Awake() => DontDestroyOnLoad(gameObject);

        public static void Initialize() => Engine.Say("[analytics] initialize");

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01) =>
            Engine.Say("[analytics] progression " + status + " " + progression01);

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, int score) =>
            Engine.Say("[analytics] progression " + status + " " + progression01 + " score " + score);

        public static void NewDesignEvent(string eventName) => Engine.Say("[analytics] design " + eventName);
    }
}
