// Stand-in for the ad network behind AddApptrManager (banner, interstitial and rewarded video): no ad
// service here, so it logs what it shows, says a rewarded video is ready, and calls the reward back
// once the video has played.
using System;

namespace AdNetwork
{
    public static class Ads
    {
        public static void ShowBanner() { Console.WriteLine("[ads] banner shown"); }

        public static void ShowInterstitial() { Console.WriteLine("[ads] interstitial shown"); }

        public static bool IsRewardedVideoReady() { return true; }

        public static void ShowRewardedVideo(Action onRewarded)
        {
            Console.WriteLine("[ads] rewarded video played");
            onRewarded();
        }
    }
}
