// Stand-in for Prime31's AdMob plugin, banner and full-screen ads: it prints what it would show.
using UnityEngine;

namespace Prime31
{
    public static class AdMob
    {
        public static void showInterstitial(string placement) { Debug.Log("AdMob: full-screen ad " + placement); }

        public static void createBanner(string placement) { Debug.Log("AdMob: banner " + placement); }

        public static void destroyBanner() { Debug.Log("AdMob: banner removed"); }
    }
}
