/*
 * Moves strength times delta of the way on each call, for example 5 × 0.02 = 0.1. For positions,
 * Vector3.Slerp treats them as vectors from the origin and blends both direction and length.
 */
using UnityEngine;

namespace Cameraman
{
	[AddComponentMenu("")]
	[Inspector.Descriptor(Name = "Slerp Damper")]
    public class CameraSlerpDamper : CameraDamper
    {
		[Inspector.Inspect]
		public float strength = 5.0f;

		public override Vector3 Process(Vector3 from, Vector3 to, float delta)
        {
            return Vector3.Slerp(from, to, strength * delta);
        }

		public override Quaternion Process(Quaternion from, Quaternion to, float delta)
        {
            return Quaternion.Slerp(from, to, strength * delta);
        }
    }
}
