// Stand-in for Everyplay, gameplay recording: it says that it is supported, keeps the recording's
// state and the last recording's metadata, and prints what it would show.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Everyplay
{
    private static bool recording, paused;
    private static Dictionary<string, object> current;
    private static string lastRecording;
    private static int recordings;

    public static bool IsSupported() { return true; }
    public static bool IsRecordingSupported() { return true; }
    public static bool IsRecording() { return recording; }
    public static bool IsPaused() { return paused; }

    public static void StartRecording()
    {
        recording = true;
        paused = false;
        current = new Dictionary<string, object>();
        Debug.Log("Everyplay: recording");
    }

    public static void SetMetadata(string key, object value) { if (current != null) current[key] = value; }

    public static void StopRecording()
    {
        if (!recording) return;
        recording = paused = false;
        recordings++;
        // No video is kept: the recording is only this line of text with its number and metadata,
        // unlike the real plugin, which records the screen.
        lastRecording = "recording " + recordings + " (" + string.Join(", ", current.Select(m => m.Key + ": " + m.Value)) + ")";
        Debug.Log("Everyplay: stopped " + lastRecording);
    }

    public static void PauseRecording() { if (recording) { paused = true; Debug.Log("Everyplay: recording paused"); } }

    public static void ResumeRecording() { if (paused) { paused = false; Debug.Log("Everyplay: recording resumed"); } }

    public static void PlayLastRecording() { Debug.Log("Everyplay: playing " + (lastRecording ?? "nothing")); }

    public static void ShowSharingModal() { Debug.Log("Everyplay: share " + (lastRecording ?? "nothing")); }

    public static void Show() { Debug.Log("Everyplay: " + recordings + " recordings"); }
}
