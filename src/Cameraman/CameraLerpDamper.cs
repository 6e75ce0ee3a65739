/*
 * Moves a fixed fraction of the remaining gap on each call. With strength 5 and delta 0.02, t is
 * 0.1, so each call closes 10% of the gap; at t of 1 or more it lands on the target.
 */
using UnityEngine;

namespace Cameraman
{
	[Inspector.Descriptor(Name = "Lerp Damper")]
	[AddComponentMenu("")]
    public class CameraLerpDamper : CameraDamper
    {
		[Inspector.Inspect]
		public float strength = 5;

		public override Vector3 Process(Vector3 from, Vector3 to, float delta)
        {
            return Vector3.Lerp(from, to, strength * delta);
        }

		public override Quaternion Process(Quaternion from, Quaternion to, float delta)
        {
            return Quaternion.Lerp(from, to, strength * delta);
        }
    }
}
