/*
 * Instantiates the analytics prefab and initializes GameAnalytics only once, since the static
 * field blocks later Awake calls.
 */
using GameAnalyticsSDK;
using UnityEngine;

public class AnalyticsController : MonoBehaviour
{
    static GameObject GAInstance;
    [SerializeField] GameObject GameAnalyticsPrefab;

    private void Awake()
    {
        if(GAInstance == null)
        {
            GAInstance = Instantiate(GameAnalyticsPrefab);
            GameAnalytics.Initialize();
        }
    }
}
