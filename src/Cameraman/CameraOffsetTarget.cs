/*
 * Shifts another target by offset, either along world axes or, in Self space, rotated into the
 * target's orientation. Its orientation is the target's.
 */
using UnityEngine;
using Inspector;

namespace Cameraman
{
	/// <summary>
	/// Applies an offset to a target.
	/// </summary>
	[AddComponentMenu("")]
	[Descriptor(Name = "Offset Target")]
	public class CameraOffsetTarget : CameraTarget
	{
		/// <summary>
		/// Target to offset.
		/// </summary>
		[Inspect]
		[CreateDerived]
		public CameraTarget target;
		
		/// <summary>
		/// World or target space offset ?
		/// </summary>
		[Inspect]
		public Space space;
		/// <summary>
		/// The offset to add.
		/// </summary>
		[Inspect]
		public Vector3 offset = Vector3.zero;
		
		public override Vector3 GetPosition()
		{
			if (target == null)
				return Vector3.zero;
			
			// For example, offset (0,0,2) with a target yawed 90 degrees adds (2,0,0) in Self
			// space and (0,0,2) in World space.
			Quaternion ori = Quaternion.identity;
			if (space == Space.Self)
				ori = target.GetOrientation();
			
			return target.GetPosition() + ori * offset;
		}
		
		public override Quaternion GetOrientation()
		{
			if (target == null)
				return Quaternion.identity;
			
			return target.GetOrientation();
		}
	}
}
