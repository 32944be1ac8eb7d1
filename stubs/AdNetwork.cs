// Stand-in for the ad network's SDK: it shows no ad. It keeps whether a full-screen ad is loaded and logs each
// request, so the game's ad calls run without the network.
using UnityEngine;

public static class AdNetwork
{
    public static bool isFullScreenAdLoaded;

    public static void LoadFullScreenAd()
    {
        isFullScreenAdLoaded = true;
        Debug.Log("Ads: full-screen ad loaded");
    }

    public static void ShowFullScreenAd()
    {
        Debug.Log(isFullScreenAdLoaded ? "Ads: full-screen ad shown" : "Ads: no full-screen ad loaded to show");
        isFullScreenAdLoaded = false;
    }
}
