/*
 * Damps each axis separately toward a target, each with its own reach time. It works for positions
 * and for the Euler angles of rotations. One velocity vector is kept across calls, and both
 * overloads read and write it.
 */
using UnityEngine;

namespace Cameraman
{
	[Inspector.Descriptor(Name = "Axis Smooth Damper")]
    [AddComponentMenu("")]
    public class CameraAxisSmoothDamper : CameraDamper
    {
		/// <summary>
		/// Per-axis rate of change carried between calls, which SmoothDamp needs to continue the
		/// motion smoothly.
		/// </summary>
		Vector3 velocity = new Vector3();
		[Inspector.Inspect]
		[Inspector.Descriptor(Name = "X Axis Reach Time")]
		public float xReachTime = 0.25f;
		[Inspector.Descriptor(Name = "Y Axis Reach Time")]
		[Inspector.Inspect]
		public float yReachTime = 0.25f;
		[Inspector.Descriptor(Name = "Z Axis Reach Time")]
		[Inspector.Inspect]
		public float zReachTime = 0.25f;

		public override Vector3 Process(Vector3 from, Vector3 to, float delta)
		{
			float newX = Mathf.SmoothDamp(from.x, to.x, ref velocity.x, xReachTime, float.MaxValue, delta);
			float newY = Mathf.SmoothDamp(from.y, to.y, ref velocity.y, yReachTime, float.MaxValue, delta);
			float newZ = Mathf.SmoothDamp(from.z, to.z, ref velocity.z, zReachTime, float.MaxValue, delta);
			return new Vector3(newX, newY, newZ);
		}
		
		public override Quaternion Process(Quaternion from, Quaternion to, float delta)
		{
			// SmoothDampAngle takes the short way around 360 degrees, so going from 350 to 10
			// moves 20 degrees, not 340.
			float newX = Mathf.SmoothDampAngle(from.eulerAngles.x, to.eulerAngles.x, ref velocity.x, xReachTime, float.MaxValue, delta);
			float newY = Mathf.SmoothDampAngle(from.eulerAngles.y, to.eulerAngles.y, ref velocity.y, yReachTime, float.MaxValue, delta);
			float newZ = Mathf.SmoothDampAngle(from.eulerAngles.z, to.eulerAngles.z, ref velocity.z, zReachTime, float.MaxValue, delta);
			return Quaternion.Euler(newX, newY, newZ);
		}
    }
}
