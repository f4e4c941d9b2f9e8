/*
 * On the first trigger contact from a Player, Mob or Police collider, blasts each child rigidbody
 * away from just above the obstacle; player contact also plays the crash sound.
 */
using UnityEngine;

public class ObstacleBehaviour : MonoBehaviour {

	private bool exploaded;

	void OnTriggerEnter (Collider other) {
		if (!exploaded && other.CompareTag("Player")) { GameManager.instance.PlayCrashCrate(); }
		if (!exploaded) {
			if (other.tag == "Player" || other.tag == "Mob" || other.tag == "Police") {
				exploaded = true;
				foreach (Transform child in transform) {
					child.rigidbody.AddExplosionForce(500, transform.position + Vector3.up * 0.3f, 5);
				}
			}
		}
	}

}
