using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Trigger beside the player car: isPolice while a police car that is not dead is in it.
/// </summary>
public class Sensor : MonoBehaviour {
	private List<PoliceBehaviour> police = new List<PoliceBehaviour>();

	public bool isPolice {
		get {
			// A destroyed police car compares equal to null.
			police.RemoveAll(p => p == null);
			return police.Exists(p => !p.dead);
		}
	}

	private void OnTriggerEnter(Collider other) {
		PoliceBehaviour car = other.GetComponent<PoliceBehaviour>();
		if (other.CompareTag("Police") && car != null && !police.Contains(car)) {
			police.Add(car);
		}
	}

	private void OnTriggerExit(Collider other) {
		police.Remove(other.GetComponent<PoliceBehaviour>());
	}
}
