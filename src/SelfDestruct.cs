/*
 * Returns this object to the pool once delay seconds have passed since it was last enabled.
 */
using UnityEngine;
using Inspector;

[AdvancedInspector]
public class SelfDestruct : MonoBehaviour {
	[Inspect()]
	public float delay = 10.0f;
	private float timer;

	void OnEnable () {
		this.timer = this.delay;
	}
	
	void Update () {
		this.timer -= Time.deltaTime;
		if (this.timer <= 0) {
			ObjectPoolController.Destroy(this.gameObject);
		}
	}
}
