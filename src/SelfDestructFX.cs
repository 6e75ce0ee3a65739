/*
 * Returns this object to the pool on the first frame in which none of its child particle systems
 * are playing.
 */
using UnityEngine;

public class SelfDestructFX : MonoBehaviour {
	private ParticleSystem[] particles;
	// Use this for initialization
	void Start () {
		particles = this.gameObject.GetComponentsInChildren<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update () {
		bool playing = false;
		for(int i = 0; i < particles.Length; i++) {
			// Destroyed systems are skipped, so they count as not playing.
			if (particles[i]) {
				if (particles[i].isPlaying) {
					playing = true;
				}
			}
		}
		if (!playing) {
			ObjectPoolController.Destroy(this.gameObject);
		}
	}
}
