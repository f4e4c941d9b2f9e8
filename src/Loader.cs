/*
 * Stretches the splash texture over the whole screen on Awake, then loads scene 1 in Start.
 */
using UnityEngine;

public class Loader : MonoBehaviour {
    public GUITexture splashScreen;

    void Awake () {
        splashScreen.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
    }

	void Start () {
		Application.LoadLevel(1);
    }
}
