/*
 * Turns emission of the listed particle systems on while the main camera is within distance of
 * this object and off otherwise, starting disabled.
 */
using UnityEngine;
using Inspector;

[AdvancedInspector]
public class SelfActivateFX : MonoBehaviour {
	[Inspect()]
	[ReadOnly()]
	public bool enabled;
	[Inspect()]
	public ParticleSystem[] systems;
	
	private GameObject cameraGO;
	[Inspect()]
	public float distance;
	private float sqrdistance;
	
	void Start() {
		Disable();
		// Squared once so Update can compare against SqrMagnitude without a square root; a
		// distance of 5 gives 25.
		sqrdistance = distance*distance;
		
	}
	
	void Update () {
		if (cameraGO == null || !cameraGO) {
			if (Camera.main != null) {
				cameraGO = Camera.main.gameObject;
			}
		}
		else if(Vector3.SqrMagnitude(this.transform.position-cameraGO.transform.position) < sqrdistance) {
			Enable();
		}
		else {
			Disable();
		}
	}
	
	void Disable () {
		enabled = false;
		foreach (ParticleSystem s in systems) {
			s.enableEmission = false;
		}
	}
	
	void Enable () {
		enabled = true;
		foreach(ParticleSystem s in systems) {
			s.enableEmission = true;
		}
	}
}
