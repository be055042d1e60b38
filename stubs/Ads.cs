// Stand-ins for the two ad SDKs, Unity Ads and AppLovin: they show no ads and only print what was
// asked of them.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static void Initialize(string gameId, bool testMode) { Debug.Log("Unity Ads: initialise " + gameId); }
        public static void Show() { Debug.Log("Unity Ads: show interstitial (no ad here)"); }
    }
}

public static class AppLovin
{
    static readonly HashSet<string> preloaded = new HashSet<string>();

    public static void InitializeSdk() { Debug.Log("AppLovin: initialise"); }

    public static void PreloadInterstitial(string zoneId)
    {
        preloaded.Add(zoneId);
        Debug.Log("AppLovin: preload interstitial " + zoneId);
    }

    public static bool HasPreloadedInterstitial(string zoneId) { return preloaded.Contains(zoneId); }

    public static void ShowInterstitialForZoneId(string zoneId)
    {
        preloaded.Remove(zoneId);
        Debug.Log("AppLovin: show interstitial " + zoneId + " (no ad here)");
    }
}
