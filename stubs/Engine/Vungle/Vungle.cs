// Stand-in for the Vungle ads SDK (global Vungle, AdFinishedEventArgs): an ad is always available and is watched to the end at once.
using System;

public class AdFinishedEventArgs
{
    public bool IsCompletedView;
}

public static class Vungle
{
    public static event Action<AdFinishedEventArgs> onAdFinishedEvent;

    public static bool isAdvertAvailable()
    {
        return true;
    }

    public static void playAd(bool incentivized, string user, int orientation)
    {
        if (onAdFinishedEvent != null)
        {
            onAdFinishedEvent(new AdFinishedEventArgs { IsCompletedView = true });
        }
    }
}
