/*
 * Drops a fence below the road and lets it fall on any collision, playing the crate sound only for
 * the player.
 */
using UnityEngine;

public class FenceBehaviour : MonoBehaviour {
  void OnCollisionEnter(Collision col) {
    if (col.transform.CompareTag("Player")) {
      GameManager.instance.PlayCrashCrate();
    }

    this.transform.position =
        new Vector3(this.transform.position.x, -0.3f, this.transform.position.z);
    rigidbody.useGravity = true;
  }
}
