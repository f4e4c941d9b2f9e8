/*
 * Each time it is enabled, hides both layout objects and then activates one chosen by the main
 * camera's aspect ratio.
 */
using UnityEngine;

public class AspectSwitch : MonoBehaviour {

  public GameObject iPhoneSize;
  public GameObject iPadSize;

	// Use this for initialization
	void Start () {

  }

	// Update is called once per frame
	void Update () {
	}

  void OnEnable() {
    
    // Both are cleared first so that only one layout stays active after re-enabling.
    iPhoneSize.SetActive( false );
    iPadSize.SetActive( false );
    
    // 16:9 = 1.77..
    // 4:3 = 1.33..

    if (Camera.main.aspect >= 1.7) {
      Debug.Log("16:9");
      iPhoneSize.SetActive(true);
    } else if (Camera.main.aspect >= 1.5) {
      Debug.Log("3:2");
      iPadSize.SetActive(true);
    } else {
      Debug.Log("4:3");
      iPadSize.SetActive(true);
    }

  }
}
