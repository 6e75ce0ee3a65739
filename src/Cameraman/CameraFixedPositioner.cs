/*
 * Places the camera exactly at the target's position and leaves rotation and field of view alone.
 */
using UnityEngine;

namespace Cameraman
{
	[Inspector.Descriptor(Name = "Fixed Positioner", Description = "Simply follow a target.")]
	[AddComponentMenu("")]
	public class CameraFixedPositioner : CameraPositioner
	{
		[Inspector.Inspect]
		[Inspector.CreateDerived]
		public CameraTarget target;

		public override CameraTransform Process(CameraTransform transform)
		{
			// Without a target, the transform passes through unchanged.
			if (target != null)
			{
				transform.position = target.GetPosition();
			}
			return transform;
		}
	}
}
