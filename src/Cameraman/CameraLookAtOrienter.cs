/*
 * Aims the camera at the target from its current position, keeping world up, then applies an Euler
 * offset.
 */
using UnityEngine;

namespace Cameraman
{
	[AddComponentMenu("")]
	[Inspector.Descriptor(Name = "Look At Orienter", Description = "Simply look at a target.")]
	public class CameraLookAtOrienter : CameraOrienter
	{
		[Inspector.CreateDerived]
		[Inspector.Inspect]
		public CameraTarget target;
		[Inspector.Inspect]
		public Vector3 eulerOffset;
		
		public override CameraTransform Process(CameraTransform transform)
		{
			// Look at the target.
			if (target != null)
			{
				// The offset is multiplied on the left, so it turns about world axes rather than
				// the camera's own axes.
				transform.rotation = Quaternion.Euler(eulerOffset) * Quaternion.LookRotation(target.GetPosition() - transform.position, Vector3.up);
			}
			return transform;
		}
	}
}
