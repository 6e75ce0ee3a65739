/*
 * Projects a target onto the line through lineReference's position along its forward axis. The
 * result then gets offset, either in world space or rotated by this target's orientation.
 * Orientation is lineReference's orientation with offset applied as Euler degrees, so in Self
 * space, offset both turns the frame and is moved through it.
 */
using UnityEngine;
using Inspector;

namespace Cameraman
{
	/// <summary>
	/// Project a point on a straight line from a reference point orientation.
	/// </summary>
	[Descriptor(Name = "Linear Target", Description = "The camera stick to a line, projection from the target.")]
	[AddComponentMenu("")]
	public class CameraLinearTarget : CameraTarget
	{
		/// <summary>
		/// The position that will be projected on the line.
		/// </summary>
		[CreateDerived]
		[Inspect]
		public CameraTarget target;
		
		/// <summary>
		/// The reference for the line, the forward direction/axis should be used.
		/// </summary>
		[Inspect]
		[CreateDerived]
		public CameraTarget lineReference;

		/// <summary>
		/// The space of the offset, world or camera target.
		/// </summary>
		[Inspect]
		public Space space;
		
		/// <summary>
		/// Applies an offset before returning the position.
		/// </summary>
		[Inspect]
		public Vector3 offset = Vector3.zero;
		
		public override Vector3 GetPosition()
		{
			if (target == null || lineReference == null)
				return Vector3.zero;
			
			// Get direction.
			Vector3 direction = lineReference.GetOrientation() * Vector3.forward;
			
			// Project on the line.
			Vector3 referencePosition = lineReference.GetPosition();
			// Vector3.Project keeps only the component along direction, so the result is the
			// closest point on the unbounded line; for example, a reference at the origin facing
			// +z and a target at (3,1,7) give (0,0,7).
			Vector3 result = Vector3.Project(target.GetPosition() - referencePosition, direction) + referencePosition;
			
			// World space.
			if (space == Space.World)
				return result + offset;
			// ...Target space.
			else
				return GetOrientation() * offset + result;
		}
		
		public override Quaternion GetOrientation()
		{
			return Quaternion.Euler(offset) * lineReference.GetOrientation();
		}
	}
}
