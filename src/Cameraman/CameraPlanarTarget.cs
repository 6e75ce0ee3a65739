/*
 * Projects a target onto the plane through planeReference's position whose normal is that
 * reference's forward axis. Offset is then applied in world space or rotated by this target's
 * orientation. Orientation is the reference's orientation.
 */
using UnityEngine;
using Inspector;

namespace Cameraman
{
	/// <summary>
	/// Project a point on a planar surface defined by the reference target.
	/// </summary>
	[Descriptor(Name = "Planar Target", Description = "Projection of a target on a place defined by another target.")]
	[AddComponentMenu("")]
	public class CameraPlanarTarget : CameraTarget
	{
		/// <summary>
		/// The position to project.
		/// </summary>
		[Inspect]
		[CreateDerived]
		public CameraTarget target;

		/// <summary>
		/// The reference target which defines the plane to project on.
		/// </summary>
		[CreateDerived]
		[Inspect]
		public CameraTarget planeReference;

		/// <summary>
		/// World or target space ?
		/// </summary>
		[Inspect]
		public Space space;
		
		/// <summary>
		/// Applies an offset.
		/// </summary>
		[Inspect]
		public Vector3 offset = Vector3.zero;
		
		public override Vector3 GetPosition()
		{
			if (target == null || planeReference == null)
				return Vector3.zero;
			
			// Project from each side. The way the math is designed, we have to inverse-project sometimes.
			Vector3 normal = planeReference.GetOrientation() * Vector3.forward;
			// The ray from the target runs along the plane's normal, so where it meets the plane
			// is the target's perpendicular projection.
			Plane plane = new Plane(normal, planeReference.GetPosition());
			Ray ray = new Ray(target.GetPosition(), normal);
			Ray rayInverse = new Ray(ray.origin, -ray.direction);
			
			Vector3 result;
			float enter;
			// Plane.Raycast only finds hits ahead of the ray, so the code casts along the normal
			// and then against it to reach the plane from either side; for example, a plane
			// through the origin facing +z and a target at (1,2,5) miss forward but hit at
			// distance 5 backward, giving (1,2,0) before offset.
			if (plane.Raycast(ray, out enter))
				result = ray.origin + ray.direction * enter;
			else if (plane.Raycast(rayInverse, out enter))
				result = rayInverse.origin + rayInverse.direction * enter;
			else
				result = Vector3.zero;
			
			// World space.
			if (space == Space.World)
				return result + offset;
			// ...Target space.
			else
				return GetOrientation() * offset + result;
		}
		
		public override Quaternion GetOrientation()
		{
			if (planeReference == null)
				return Quaternion.identity;
			
			return planeReference.GetOrientation();
		}
	}
}
