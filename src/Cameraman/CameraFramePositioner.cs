/*
 * Places the camera so a set of targets fits in front of it, changing only its position. It
 * averages the targets' positions and projects each target onto a plane through that average,
 * facing the direction target. It then takes the extents of the projections in the direction's
 * rotated frame and backs the camera away from the center of those extents along the direction's
 * forward axis. Rotation and field of view pass through from the incoming transform.
 */
using UnityEngine;
using Inspector;

namespace Cameraman
{
	/// <summary>
	/// A camera that position itself relatively to a few targets, 
	/// so all targets are on all the screen space.
	/// </summary>
	[AddComponentMenu("")]
	[Descriptor(Name = "Frame Positioner", Description = "The camera moves out to frame all targets.")]
	public class CameraFramePositioner : CameraPositioner
	{
		/// <summary>
		/// Targets that should be framed by the camera.
		/// </summary>
		[Inspect]
		[CreateDerived]
		public CameraTarget[] frameTargets;

		/// <summary>
		/// Direction from which the camera comes.
		/// </summary>
		[CreateDerived]
		[Inspect]
		public CameraTarget direction;
		
		/// <summary>
		/// The offset of the camera.
		/// </summary>
		[Inspect]
		public float offset = 5f;
		
		public override CameraTransform Process(CameraTransform transform)
		{
			// With no targets the average below would divide by zero, and without a direction
			// there is no plane, so the transform is returned untouched.
			if (frameTargets == null || frameTargets.Length == 0 || direction == null)
				return transform;
			
			Vector3 middle = Vector3.zero;
			for (int i = 0; i < frameTargets.Length; i++)
				middle += frameTargets[i].GetPosition();
			middle /= frameTargets.Length;
			
			Quaternion ori = direction.GetOrientation();
			// The inverse rotation turns projected points into the direction's frame, so their x
			// and y can be compared as extents across the view.
			Quaternion oriInv = Quaternion.Inverse(ori);
			Vector3 forward = ori * Vector3.forward;
			// Create plane referential.
			Vector3 right = Vector3.Cross(Vector3.up, forward);
			// Right and up span the plane perpendicular to forward that the targets are projected
			// onto.
			Vector3 up = Vector3.Cross(right, forward);
			
			float xMin = float.MaxValue;
			float xMax = float.MinValue;
			float yMin = float.MaxValue;
			float yMax = float.MinValue;
			// Project all target positions.
			for (int i = 0; i < frameTargets.Length; i++)
			{
				// Projecting onto the plane through middle removes each target's depth along
				// forward before the point is rotated into the direction's frame.
				Vector3 pos = oriInv * Math3D.PointPlaneProjection(middle, middle + right, middle + up, frameTargets[i].GetPosition());
					
				if (xMin > pos.x)
					xMin = pos.x;
				if (xMax < pos.x)
					xMax = pos.x;
				if (yMin > pos.y)
					yMin = pos.y;
				if (yMax < pos.y)
					yMax = pos.y;
			}
			
			// Only the larger horizontal extent sets the depth; for example, projected x values
			// from -3 to 2 give a distance of 3.
			float distance;
			if (Mathf.Abs(xMin) > Mathf.Abs(xMax))
				distance = Mathf.Abs(xMin);
			else
				distance = Mathf.Abs(xMax);
				
			// The midpoint of the extents, at the depth of the targets' average, is rotated back to
			// world orientation.
			Vector3 center = ori * new Vector3((xMin + xMax) * .5f, (yMin + yMax) * .5f, (oriInv * middle).z);
				
			// Find the depth based on the camera FOV.
			transform.position = center - forward * (distance / Mathf.Tan(transform.fieldOfView * 0.5f * Mathf.Deg2Rad) + offset);
			
			return transform;
		}
	}
}
