/*
 * Keeps the first instance alive across scene loads with screen sleep disabled; any later copy
 * destroys itself at once.
 */
using UnityEngine;

public class KeepMeAlive : MonoBehaviour {
	
	private static bool objectCreated = false;

	void Awake(){
		if(!objectCreated){
			objectCreated = true;
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			DontDestroyOnLoad(this.gameObject);
		} else{
			DestroyImmediate(this.gameObject);
		}
	}
}
