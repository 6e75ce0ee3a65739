/*
 * Damps position and rotation toward their targets with one reach time. It uses a velocity that is
 * kept across calls and shared by both overloads.
 */
using UnityEngine;

namespace Cameraman
{
	[AddComponentMenu("")]
	[Inspector.Descriptor(Name = "Smooth Damper")]
    public class CameraSmoothDamper : CameraDamper
    {
        Vector3 velocity = new Vector3();
		[Inspector.Inspect]
		public float reachTime = 5.0f;

		public override Vector3 Process(Vector3 from, Vector3 to, float delta)
        {
            // Maximum speed is unbounded, so only reachTime, roughly the seconds needed to arrive,
            // limits the motion.
            return Vector3.SmoothDamp(from, to, ref velocity, reachTime, float.MaxValue, delta);
        }

		public override Quaternion Process(Quaternion from, Quaternion to, float delta)
        {
            // Rotations are damped one Euler angle at a time, and each angle takes the short way
            // around 360 degrees.
            float newX = Mathf.SmoothDampAngle(from.eulerAngles.x, to.eulerAngles.x, ref velocity.x, reachTime, float.MaxValue, delta);
            float newY = Mathf.SmoothDampAngle(from.eulerAngles.y, to.eulerAngles.y, ref velocity.y, reachTime, float.MaxValue, delta);
            float newZ = Mathf.SmoothDampAngle(from.eulerAngles.z, to.eulerAngles.z, ref velocity.z, reachTime, float.MaxValue, delta);
            return Quaternion.Euler(newX, newY, newZ);
        }
    }
}
