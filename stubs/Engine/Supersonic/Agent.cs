// Stand-in for the Supersonic ads SDK (Supersonic.Agent): nothing in the game starts it, so no video is ever available.
namespace Supersonic
{
    public static class Agent
    {
        public static bool isRewardedVideoAvailable()
        {
            return false;
        }

        // With no video available there is nothing to play.
        public static void showRewardedVideo() { }
    }
}
