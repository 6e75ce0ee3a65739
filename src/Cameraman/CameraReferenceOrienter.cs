/*
 * Copies the target's orientation onto the camera, turned by an Euler offset about world axes;
 * without a target, the rotation is unchanged.
 */
using UnityEngine;

namespace Cameraman
{
	[Inspector.Descriptor(Name = "Reference Orienter", Description = "Take the orientation of a target.")]
	[AddComponentMenu("")]
	public class CameraReferenceOrienter : CameraOrienter
	{
		[Inspector.CreateDerived]
		[Inspector.Inspect]
		public CameraTarget target;
		[Inspector.Inspect]
		public Vector3 eulerOffset;

		public override CameraTransform Process(CameraTransform transform)
		{
			if (target != null)
			{
				transform.rotation = Quaternion.Euler(eulerOffset) * target.GetOrientation();
			}
			return transform;
		}
	}
}
