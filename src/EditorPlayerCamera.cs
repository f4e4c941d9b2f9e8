/*
 * Every late update, in the editor too, holds the camera 12 units above the target, looking at it.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EditorPlayerCamera : MonoBehaviour {

    public Transform target;

    void LateUpdate () {
        if (target != null) {
            transform.position = target.position + Vector3.up*12;

            transform.LookAt(target);
        }
    }
}
