/*
 * Offsets the camera position by smooth noise sampled along time. Each axis reads Perlin noise on
 * a different line of the noise plane, recentred from about 0..1 to about -0.5..0.5, then masked
 * by axes and scaled by intensity.
 */
using UnityEngine;
using Inspector;

namespace Cameraman
{
	/// <summary>
	/// Shake the camera using a perlin noise.
	/// </summary>
	[Descriptor(Name = "Perlin Shaker")]
	[AddComponentMenu("")]
	public class CameraPerlinShaker : CameraShaker
	{
		/// <summary>
		/// The shaking frequency.
		/// </summary>
		[Inspect]
		[RangeValue(0f, 100f)]
		public float frequency = .5f;
		/// <summary>
		/// The shaking intensity.
		/// </summary>
		[Inspect]
		[RangeValue(0f, 100f)]
		public float intensity = .5f;
		/// <summary>
		/// On which axes the shaky should be applied.
		/// </summary>
		[Inspect]
		public Vector3 axes = Vector3.one;
		
		public override CameraTransform Process(CameraTransform transform)
		{
			float perlin = Time.time * frequency;
			Vector3 shifting =
				new Vector3
				(
					(Mathf.PerlinNoise(0f, perlin) - .5f) * axes.x,
					(Mathf.PerlinNoise(perlin, 0f) - .5f) * axes.y,
					(Mathf.PerlinNoise(perlin, perlin) - .5f) * axes.z
				) * intensity;
			// The shift is rotated by the camera rotation, so its x, y and z follow the camera's
			// right, up and forward; for example, intensity 0.5 gives at most about 0.25 units per
			// axis.
			transform.position += transform.rotation * shifting;
			
			return transform;
		}
	}
}
