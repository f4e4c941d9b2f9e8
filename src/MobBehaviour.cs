using UnityEngine;

/// <summary>
/// A vehicle on the road that the player can wreck. Die lets it fall, as a wrecked police car does.
/// </summary>
public class MobBehaviour : MonoBehaviour {
	public bool killed;

	public void Die() {
		killed = true;
		rigidbody.constraints = RigidbodyConstraints.None;
		rigidbody.useGravity = true;
	}
}
