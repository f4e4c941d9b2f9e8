/*
 * Empty MonoBehaviour; its Start and Update do nothing.
 */
using UnityEngine;

public class PlayerStats : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
