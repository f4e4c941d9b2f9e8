/*
 * Spins about local x, one turn per second of game time.
 */
using UnityEngine;

public class WheelBehaviour : MonoBehaviour {

	void Update () {
		transform.localRotation = Quaternion.Euler(360f * Time.time, 0, 0);
	}
}
