// Stand-in for the Chartboost SDK (ChartboostSDK): never initialised; an ad is available after a cache call and a show uses it up.
using System;
using System.Collections.Generic;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation();

        private CBLocation() { }
    }

    public static class Chartboost
    {
        // Raised when a rewarded video has been watched to the end.
        public static event Action<CBLocation> didCompleteRewardedVideo;

        private static readonly HashSet<CBLocation> s_interstitials = new HashSet<CBLocation>();
        private static readonly HashSet<CBLocation> s_rewardedVideos = new HashSet<CBLocation>();

        // Nothing in the game starts the SDK, so the stand-in stays uninitialised.
        public static bool isInitialized()
        {
            return false;
        }

        public static void cacheInterstitial(CBLocation location)
        {
            s_interstitials.Add(location);
        }

        public static bool hasInterstitial(CBLocation location)
        {
            return s_interstitials.Contains(location);
        }

        public static void showInterstitial(CBLocation location)
        {
            s_interstitials.Remove(location);
        }

        public static void cacheRewardedVideo(CBLocation location)
        {
            s_rewardedVideos.Add(location);
        }

        public static bool hasRewardedVideo(CBLocation location)
        {
            return s_rewardedVideos.Contains(location);
        }

        // The video plays to the end at once.
        public static void showRewardedVideo(CBLocation location)
        {
            if (s_rewardedVideos.Remove(location) && didCompleteRewardedVideo != null)
            {
                didCompleteRewardedVideo(location);
            }
        }
    }
}
