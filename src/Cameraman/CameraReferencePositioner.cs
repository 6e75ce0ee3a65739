/*
 * Sets the camera position to a target's position, then rotates that position about the world
 * origin by a reference's orientation. Either one may be missing: without a target the incoming
 * position is kept, and without a reference it is left unrotated.
 */
using UnityEngine;
using Inspector;

namespace Cameraman
{
	/// <summary>
	/// Camera positioner that uses one target, and transform its local space by another.
	/// </summary>
	[Descriptor(Name = "Reference Positioner", Description = "Take a target and apply it to the local space of another.")]
	[AddComponentMenu("")]
	public class CameraReferencePositioner : CameraPositioner
	{
		/// <summary>
		/// The position target.
		/// </summary>
		[Inspect]
		[CreateDerived]
		public CameraTarget target;
		/// <summary>
		/// The reference orientation.
		/// </summary>
		[Inspect]
		[CreateDerived]
		public CameraTarget reference;
		
		public override CameraTransform Process(CameraTransform transform)
		{
			if (target != null)
				transform.position = target.GetPosition();
			// The rotation pivots on the world origin, not on the reference's position; for
			// example, a target at (0,0,1) with a reference yawed 90 degrees gives (1,0,0).
			if (reference != null)
				transform.position = reference.GetOrientation() * transform.position;
			
			return transform;
		}
	}
}
