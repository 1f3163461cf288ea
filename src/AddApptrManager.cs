/*
 * Keeps the first AddApptrManager as the shared Instance and destroys the game object of any later
 * copy. It passes banner, interstitial and rewarded-video requests straight on to the Ads class.
 */
using UnityEngine;
using AdNetwork;

public class AddApptrManager : MonoBehaviour
{
    public static AddApptrManager Instance;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    internal void ShowBanner()
    {
        Ads.ShowBanner();
    }

    internal void ShowInterstitial()
    {
        Ads.ShowInterstitial();
    }

    internal bool IsRewardedVideoReady()
    {
        return Ads.IsRewardedVideoReady();
    }

    /// <summary>
    /// The callback runs only once the video has played.
    /// </summary>
    internal void ShowRewardedVideo(System.Action onRewarded)
    {
        Ads.ShowRewardedVideo(onRewarded);
    }
}
