/*
 * Adds a random offset, within a sphere of radius intensity, to the camera position. A new offset
 * is chosen once more than frequency seconds have passed, and between picks the same offset is
 * applied every frame.
 */
using UnityEngine;
using Inspector;

namespace Cameraman
{
	/// <summary>
	/// Shake the camera using random values.
	/// </summary>
	[Descriptor(Name = "Random Shaker")]
	[AddComponentMenu("")]
	public class CameraRandomShaker : CameraShaker
	{
		/// <summary>
		/// Shaking delay.
		/// </summary>
		float delay = 0f;
		/// <summary>
		/// Known offset.
		/// </summary>
		Vector3 offset;
		
		/// <summary>
		/// The shaking frequency.
		/// </summary>
		[Inspect]
		[RangeValue(0f, 100f)]
		public float frequency = .5f;
		/// <summary>
		/// The shaking intensity.
		/// </summary>
		[RangeValue(0f, 100f)]
		[Inspect]
		public float intensity = .5f;
		
		public override CameraTransform Process(CameraTransform transform)
		{
			delay += Time.deltaTime;

			// frequency is compared against elapsed seconds, so it works as an interval; for
			// example, 0.5 gives about two new offsets per second. Before the first pick the
			// offset is zero.
			if (delay > frequency)
			{
				delay = 0f;
				offset = Random.insideUnitSphere * intensity;
			}
			
			transform.position += offset;
			
			return transform;
		}
	}
}
