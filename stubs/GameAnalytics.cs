// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK), an analytics service that cannot be reached
// here: it logs each event it is sent.
using System;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Start, Fail }

    public static class GameAnalytics
    {
        public static void Initialize() { Console.WriteLine("[analytics] initialized"); }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Console.WriteLine("[analytics] progression " + progressionStatus + " " + progression01);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Console.WriteLine("[analytics] design " + eventName + " " + eventValue);
        }
    }
}
