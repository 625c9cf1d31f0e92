// Stand-in for the ad network (rewarded, interstitial and banner ads): always has an ad ready,
// and every rewarded ad is reported as watched to the end.
using System;
using UnityEngine;

public static class AdNetwork
{
    public static bool IsRewardedReady()
    {
        return true;
    }

    public static void ShowRewarded(Action<bool> watched)
    {
        Debug.Log("[ad] rewarded shown, watched");
        if (watched != null)
            watched(true);
    }

    public static void ShowInterstitial()
    {
        Debug.Log("[ad] interstitial shown");
    }

    public static void ShowBanner(bool show)
    {
        Debug.Log(show ? "[ad] banner shown" : "[ad] banner closed");
    }
}
