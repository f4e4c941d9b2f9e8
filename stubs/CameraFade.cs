// Stand-in for the screen fade plugin: it draws nothing.
using UnityEngine;

public static class CameraFade
{
    public static void StartAlphaFade(Color color, bool inout, float duration, float delay) { }
}
