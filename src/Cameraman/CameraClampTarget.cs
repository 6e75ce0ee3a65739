/*
 * Wraps another target and limits chosen components. Positions are clamped per axis to the min and
 * max pairs. Orientations are clamped on their Euler angles with the same pairs, then rebuilt as a
 * quaternion. The Axis flags choose which components are limited, and the HasX, HasY and HasZ
 * checks are named by the Inspect attributes on the limit fields.
 */
using UnityEngine;
using Inspector;

namespace Cameraman
{
	/// <summary>
	/// Clamp the axi of a target.
	/// </summary>
	[AddComponentMenu("")]
	[Descriptor(Name = "Clamp Target")]
	public class CameraClampTarget : CameraTarget
	{
		/// <summary>
		/// The target to clamp.
		/// </summary>
		[Inspect]
		[CreateDerived]
		public CameraTarget target;
		
		/// <summary>
		/// Axes to clamp.
		/// </summary>
		[Inspect]
		[Enum(true)]
		public Axis axis;
		
		/// <summary>
		/// X axis minimum value.
		/// </summary>
		[Inspect("HasX")]
		public float minX;
		/// <summary>
		/// X axis maximum value.
		/// </summary>
		[Inspect("HasX")]
		public float maxX;
		/// <summary>
		/// Y axis minimum value.
		/// </summary>
		[Inspect("HasY")]
		public float minY;
		/// <summary>
		/// Y axis maximum value.
		/// </summary>
		[Inspect("HasY")]
		public float maxY;
		/// <summary>
		/// Z axis minimum value.
		/// </summary>
		[Inspect("HasZ")]
		public float minZ;
		/// <summary>
		/// Z axis maximum value.
		/// </summary>
		[Inspect("HasZ")]
		public float maxZ;
		
		/// <summary>
		/// Check if the target has X.
		/// </summary>
		public bool HasX() { return (axis & Axis.X) == Axis.X; }
		/// <summary>
		/// Check if the target has Y.
		/// </summary>
		public bool HasY() { return (axis & Axis.Y) == Axis.Y; }
		/// <summary>
		/// Check if the target has Z.
		/// </summary>
		public bool HasZ() { return (axis & Axis.Z) == Axis.Z; }

		public override Vector3 GetPosition()
		{
			if (target == null)
				return Vector3.zero;
			
			Vector3 pos = target.GetPosition();
			// Unflagged axes pass through unchanged; for example, minX -5, maxX 5 and a target at
			// x 8 give 5.
			if (HasX())
				pos.x = Mathf.Clamp(pos.x, minX, maxX);
			if (HasY())
				pos.y = Mathf.Clamp(pos.y, minY, maxY);
			if (HasZ())
				pos.z = Mathf.Clamp(pos.z, minZ, maxZ);
			
			return pos;
		}
		
		public override Quaternion GetOrientation()
		{
			if (target == null)
				return Quaternion.identity;
			
			// eulerAngles returns values in 0 to 360, so each is read as -180 to 180 before the same
			// limits serve here as degrees; for example, a yaw of -10 degrees reads as 350, and
			// clamping it to -30..30 keeps -10.
			Vector3 euler = target.GetOrientation().eulerAngles;
			if (HasX())
				euler.x = Mathf.Clamp(Mathf.DeltaAngle(0f, euler.x), minX, maxX);
			if (HasY())
				euler.y = Mathf.Clamp(Mathf.DeltaAngle(0f, euler.y), minY, maxY);
			if (HasZ())
				euler.z = Mathf.Clamp(Mathf.DeltaAngle(0f, euler.z), minZ, maxZ);
			
			return Quaternion.Euler(euler);
		}
	}
}
