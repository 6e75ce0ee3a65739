/*
 * Sets the field of view to a fixed inspector value, replacing whatever came in.
 */
using UnityEngine;

namespace Cameraman
{
	[Inspector.Descriptor(Name = "Fixed Field of View")]
	[AddComponentMenu("")]
	public class CameraFixedFieldOfView : CameraFieldOfView
	{
		/// <summary>
		/// In degrees, limited to 0–360 in the inspector.
		/// </summary>
		[Inspector.Inspect]
		[Inspector.RangeValue(0.0f, 360.0f)]
		public float fieldOfView = 60f;

		public override CameraTransform Process(CameraTransform transform)
		{
			transform.fieldOfView = fieldOfView;
			return transform;
		}
	}
}
