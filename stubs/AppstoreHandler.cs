// Stand-in for the store page plugin: it prints what it would open.
using UnityEngine;

public class AppstoreHandler
{
    public static readonly AppstoreHandler Instance = new AppstoreHandler();

    public void openAppInStore(string appId) { Debug.Log("Store page: " + appId); }
}
