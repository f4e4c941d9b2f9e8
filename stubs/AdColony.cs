// Stand-in for AdColony, rewarded video: a video is available and ends watched, unless a test
// says that there is none. It plays nothing; it tells how the video ended at once.
using System;
using UnityEngine;

public enum ADCVideoZoneType { Interstitial, Rewarded }

public static class AdColony
{
    /// <summary>Set by a test's own call: no video to show.</summary>
    public static bool noVideo;

    /// <summary>Told whether the video was watched to its end.</summary>
    public static Action<bool> OnVideoFinished;

    public static bool IsVideoAvailable(string zoneId) { return !noVideo; }

    public static void ShowVideoAd(string zoneId)
    {
        Debug.Log("AdColony: video in zone " + zoneId + (noVideo ? " not available" : " watched"));
        if (OnVideoFinished != null) OnVideoFinished(!noVideo);
    }
}
