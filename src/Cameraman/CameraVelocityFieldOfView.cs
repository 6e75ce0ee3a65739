/*
 * Widens the field of view as the camera moves faster. It measures speed from the change in
 * position since the previous call and smooths toward the chosen angle.
 */
using UnityEngine;

namespace Cameraman
{
	[Inspector.Descriptor(Name = "Velocity Field of View")]
	[AddComponentMenu("")]
	public class CameraVelocityFieldOfView : CameraFieldOfView
	{
		[SerializeField]
		float minVelocity = 0f;
		[SerializeField]
		float maxVelocity = 5f;
		[Inspector.RangeValue(0.0f, 360.0f)]
		[Inspector.Inspect]
		public float minFieldOfView = 60f;
		[Inspector.RangeValue(0.0f, 360.0f)]
		[Inspector.Inspect]
		public float maxFieldOfView = 90f;
		[Inspector.RangeValue(0.0f, 4.0f)]
		[Inspector.Inspect]
		public float smooth = 0.25f;

		float velocity = 0f;
		Vector3 previous = Vector3.zero;

		[Inspector.Inspect]
		public float MinVelocity
		{
			get
			{
				return minVelocity;
			}
			set
			{
				// Keeps the minimum between 0 and the maximum; the maximum's setter keeps it at or
				// above the minimum.
				minVelocity = Mathf.Clamp(value, 0.0f, MaxVelocity);
			}
		}

		[Inspector.Inspect]
		public float MaxVelocity
		{
			get
			{
				return maxVelocity;
			}
			set
			{
				maxVelocity = Mathf.Clamp(value, MinVelocity, float.MaxValue);
			}
		}

		public override CameraTransform Process(CameraTransform transform)
		{
			// Maps speed to 0..1 between the velocity limits. For example, moving 0.1 in 0.02 s is
			// 5 units/s, which gives 1 with limits 0 and 5, so the target angle is maxFieldOfView.
			float speed = (((Vector3.Magnitude(transform.position - previous) / Time.deltaTime) - MinVelocity) / (MaxVelocity - MinVelocity));
			float blend = Mathf.Clamp(speed, 0f, 1f);
			transform.fieldOfView = Mathf.SmoothDamp(transform.fieldOfView, Mathf.Lerp(minFieldOfView, maxFieldOfView, blend), ref velocity, smooth);
			previous = transform.position;
			return transform;
		}
	}
}
