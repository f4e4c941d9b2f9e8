/*
 * Holds one car's serializable menu setup: name, multiplier, cost, paint materials with the
 * selected index, scene transform and lock state.
 */
using UnityEngine;

[System.Serializable]
public class CarsSetup {
	public string name = string.Empty;
	public int multiplier = 1;
	public int cost = 0;
	public Material[] materials;
	public int materialIdx = 0;
	public Transform car;
	public bool isLocked = true;
}
