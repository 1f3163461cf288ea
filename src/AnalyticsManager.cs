/*
 * Sends gameplay events to GameAnalytics through one static instance that other scripts reach via
 * Instance. Awake keeps the first instance, destroys the game objects of later duplicates and
 * initializes the SDK. GameStarted and GameFinished log progression and design events built from
 * the selected skyline and the difficulty levels held by ShopManager and FireworksManager.
 */
using UnityEngine;

using GameAnalyticsSDK;


public class AnalyticsManager : MonoBehaviour 
{
    public static AnalyticsManager Instance;

    void Awake ()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        GameAnalytics.Initialize();
    }

    public void GameStarted ()
    {
        Debug.Log("gameAnalytic game Started");

        GameAnalytics.NewProgressionEvent (GAProgressionStatus.Start, "Game Started");

        GameAnalytics.NewDesignEvent("Skyline:"+ShopManager.Instance.GetSelectedSkyline(), 1.0F);
    }

     public void GameFinished ()
    {
        Debug.Log("gameAnalytic game Finished "+FireworksManager.Instance.diffLevel+" "+FireworksManager.Instance.matchHighestDiffLevel);

        //progression
        GameAnalytics.NewProgressionEvent (GAProgressionStatus.Fail, "Level"+FireworksManager.Instance.diffLevel);

        //design
        GameAnalytics.NewDesignEvent("HighestMatchDiff:"+FireworksManager.Instance.matchHighestDiffLevel, 1.0F);
    }

}
