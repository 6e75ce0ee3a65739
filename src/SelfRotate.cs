/*
 * Each frame, rotates the transform locally by Speed degrees per second around VectorRot.
 */
using UnityEngine;

public class SelfRotate : MonoBehaviour {
	
	public float Speed;
	public Vector3 VectorRot;
	
	void Update ()
	{
		transform.localRotation *= Quaternion.AngleAxis(Speed * Time.deltaTime, VectorRot);
	}
	
}
