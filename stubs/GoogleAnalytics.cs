// Stand-in for the analytics plugin: it prints each hit.
using UnityEngine;

public static class GoogleAnalytics
{
    public static class Client
    {
        public static void SendScreenHit(string screen) { Debug.Log("Analytics: screen " + screen); }

        public static void SendEventHit(string category, string action, string label, int value)
        {
            Debug.Log("Analytics: event " + category + "/" + action);
        }
    }
}
