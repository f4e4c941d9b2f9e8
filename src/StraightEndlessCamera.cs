using UnityEngine;

/// <summary>
/// Race camera: follows the player car from behind and above, and shakes for a moment on a hard
/// landing.
/// </summary>
public class StraightEndlessCamera : SingletonBehaviour<StraightEndlessCamera> {
	public Rigidbody target;
	public Vector3 offset = new Vector3(0f, 3.5f, -7f);

	private float shake;

	private void LateUpdate() {
		if (target == null) return;
		Vector3 position = target.position + offset;
		// The shake's size shrinks by one unit per second.
		if (shake > 0) {
			position += Random.onUnitSphere * shake;
			shake -= Time.deltaTime;
		}
		transform.position = position;
		transform.LookAt(target.position + Vector3.forward * 5f);
	}

	public void Shake(float amount) {
		shake = amount;
	}
}
