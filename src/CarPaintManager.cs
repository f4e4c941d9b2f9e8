/*
 * Toggles the menu's paint view: entering hides the listed objects, prepares paints, moves the
 * menu camera and shows the paint panel, and leaving re-enables the objects and reverses the
 * camera and panel.
 */
using UnityEngine;

public class CarPaintManager : MonoBehaviour {

	public GameObject[] stuffToDisable;
	public GameObject paints;
	
	public void EnterPaints() {
		for ( int i = 0 ; i < stuffToDisable.Length ; i++ ) {
			stuffToDisable[i].SetActive(false);
		}
		MenuController.instance.PreparePaints();
		MenuController.instance.menuCamera.EnterPaints();
		paints.SetActive(true);
	}
	
	public void LeavePaints() {
		for ( int i = 0 ; i < stuffToDisable.Length ; i++ ) {
			stuffToDisable[i].SetActive(true);
		}
		MenuController.instance.menuCamera.LeavePaints();
		paints.SetActive(false);	
	}
}
