/*
 * Bends world geometry by writing a shared offset and distance into every loaded material that
 * uses one of the listed bending shaders. Awake sets the static instance and the list, and Start
 * fills the list and applies the starting values. Update, unless dynamic curvature is disabled,
 * drifts offset.x toward a random target and pushes it to _QOffset.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
public class CurvatureManager : MonoBehaviour {
	public static volatile CurvatureManager instance;
	public CurveParameters Parameters;
	public Vector4 offset = Vector4.zero;
	public Vector4 DEBUG_offset = Vector4.zero;

	public System.Random _rand = new System.Random();

	List<Material> materials;
	public float nextChangeTimer = 0f;
	public float nextHorizontalCurve = 0f;
	float horizontalStartPosition = 0f;
	public float currentSpeed = 0f;
	public bool DEBUG_UpdateCurve = false;


	public bool DisableDinamicCurvature;

	[Serializable]
	public class CurveParameters {
		public float MaxHorizontal = 30.0f;
		public float MinHorizontal = -30.0f;
		public float ChangeCurveSpeed = 1.0f;
		public float Distance = 30f;
	}


	void Awake(){
		materials = new List<Material>();
		instance = this;
	}

	void Start () {
		// Get all materials with this custom shader
		Material[] allMaterials = (Material[]) Resources.FindObjectsOfTypeAll(typeof(Material));
		foreach (Material material in allMaterials){
			if (material.shader.name == "Custom/Curved lightmapped" ||
				material.shader.name == "QuantumTheory/CubeMapBendSpecLMCut" ||
				material.shader.name == "Custom/CubeMapBendSpecLMCut-opt" ||
				material.shader.name == "Custom/bend lm spec" ||
				material.shader.name == "Custom/bend lm spec map" ||
				material.shader.name == "Custom/bend ambient" ||
				material.shader.name == "Custom/bend lm fix" ||
				material.shader.name == "Custom/Bend additive" ||
				material.shader.name == "Custom/Bend multiply" ||
				material.shader.name == "Custom/bend unlit" ||
				material.shader.name == "Custom/bend spec" ||
				material.shader.name == "Custom/CubeMapBendSpecLMCut-opt" ||
				material.shader.name == "Custom/bend lm spec lmPower") 
			{
				materials.Add(material);
			}
		}
		SetCurve (offset);
		SetDistance (Parameters.Distance);
		// Matching the target to offset.x makes the first Update pick a new target.
		nextHorizontalCurve = offset.x;
	}
	
	void Update () {
		if (!DisableDinamicCurvature) {
			// A new target is chosen only once offset.x sits exactly on the old one: half a limit
			// up or down, capped. With limits 30/-30 from 0, upward picks give 15 then 30; another
			// upward pick stays 30, nothing moves and the next frame picks again.
			if (nextHorizontalCurve == offset.x) {
				if (_rand.NextDouble() > 0.5f) {
					nextHorizontalCurve += Parameters.MaxHorizontal * 0.5f;
					if (nextHorizontalCurve > Parameters.MaxHorizontal){
						nextHorizontalCurve = Parameters.MaxHorizontal;
					}
				} else {
					nextHorizontalCurve += Parameters.MinHorizontal * 0.5f;
					if (nextHorizontalCurve < Parameters.MinHorizontal){
						nextHorizontalCurve = Parameters.MinHorizontal;
					}
				}
				if (nextHorizontalCurve < offset.x) {
					horizontalStartPosition = -1f;
				} else {
					horizontalStartPosition = 1f;
				}
			}

			if (nextHorizontalCurve != offset.x) {
				float factor = Time.deltaTime * Parameters.ChangeCurveSpeed;
				// Lerp(a, a + dir, t) is a + dir·t, so offset.x moves ChangeCurveSpeed units per
				// second (1/60 s at speed 1 is about 0.017), and the checks below stop it exactly
				// on the target.
				offset.x = Mathf.Lerp (offset.x, offset.x + horizontalStartPosition, factor);

				if (horizontalStartPosition == -1) {
					if (offset.x < nextHorizontalCurve){
						offset.x = nextHorizontalCurve;
					}
				} else {
					if (offset.x > nextHorizontalCurve){
						offset.x = nextHorizontalCurve;
					}
				}
				SetCurve (offset);
			}

			// Rewritten each frame so edits to Parameters.Distance reach the materials.
			SetDistance (Parameters.Distance);
		}
	}


	float GetHorizontalCurve() {
		return (float) _rand.NextDouble () * (Parameters.MaxHorizontal - Parameters.MinHorizontal) + Parameters.MinHorizontal;
	}

	void SetCurve(Vector4 value) {
		foreach (Material material in materials) {
			material.SetVector ("_QOffset", value);
		}
	}

	void SetDistance(float value) {
		foreach (Material material in materials) {
			material.SetFloat ("_Dist", value);
		}
	}
}
